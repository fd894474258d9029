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
            itemOsc = Items.Add("Scope", "inst.osc", tsAnalog, (szPre, szText) => { FrmOsc2 frm = new FrmOsc2(szPre, szText); frm.LoadSettings(Utils.cfgLast); frm.EventNew += delegate { Items.New(itemOsc); }; return frm; });
            Items.Add("Wavegen", "inst.awg", tsAnalog, (szPre, szText) => new FrmAwg(szPre, szText));
            Items.Add("Script", null, null, (szPre, szText) => new FrmBat(szPre, szText));
        }
    }
}
