using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmMain2
    {
        /// <summary>
        /// The instruments of the main window, one Items.Add line each, in the order they show:
        /// Analog (tsAnalog), Digital (tsDigital), then More Instruments (null). For example
        /// Items.Add("Scope", "inst.osc", tsAnalog, (szPre, szText) => { FrmOsc2 frm = new FrmOsc2(szPre, szText); frm.LoadSettings(Utils.cfgLast); return frm; });
        /// </summary>
        private void AddInstruments()
        {
            OOInstItems.OOInstItem itemOsc = null;
            OOInstItems.OOInstItem itemAna = null;
            itemOsc = Items.Add("Scope", "inst.osc", tsAnalog, (szPre, szText) => { FrmOsc2 frm = new FrmOsc2(szPre, szText); frm.LoadSettings(Utils.cfgLast); frm.EventNew += delegate { Items.New(itemOsc); }; return frm; });
            Items.Add("Wavegen", "inst.awg", tsAnalog, (szPre, szText) => new FrmAwg(szPre, szText));
            Items.Add("Supplies", "inst.pwr", tsAnalog, (szPre, szText) => { FrmPwr frm = new FrmPwr(szPre, szText); frm.LoadSettings(Utils.cfgLast); return frm; });
            itemAna = Items.Add("Logic", "inst.lana", tsDigital, (szPre, szText) => { FrmAna frm = new FrmAna(szPre, szText); frm.EventNew += delegate { Items.New(itemAna); }; return frm; });
            Items.Add("Patterns", "inst.dsg", tsDigital, (szPre, szText) => new FrmPat(szPre, szText));
            Items.Add("Static I/O", "inst.sio", tsDigital, (szPre, szText) => new FrmSio(szPre, szText));
            Items.Add("Voltmeter", "inst.mtr", null, (szPre, szText) => { FrmMtr frm = new FrmMtr(szPre, szText); frm.LoadSettings(Utils.cfgLast, "mtr"); return frm; });
            Items.Add("Spectrum", "inst.spectrum", null, (szPre, szText) => { FrmSpectrum frm = new FrmSpectrum(szPre, szText); frm.LoadSettings(Utils.cfgLast); return frm; });
            Items.Add("Network", "inst.bode", null, (szPre, szText) => new FrmBode(szPre, szText));
            Items.Add("Impedance", "inst.imp", null, (szPre, szText) => new FrmImp(szPre, szText));
            Items.Add("Script", null, null, (szPre, szText) => new FrmBat(szPre, szText));
        }
    }
}
