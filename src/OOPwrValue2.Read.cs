namespace Instrumentation
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The read-back of a supply: the value, and the indicator lit while the supply is on (its
    /// enable node reads 1). An inactive supply shows no value unless the window shows inactive
    /// readings.
    /// </summary>
    public partial class OOPwrValue2
    {
        private unsafe void OnEventValue()
        {
            double v = Power.pstspwr->rgdValue[idxChannel * 16 + idxNode];
            bool fOn = Power.pstspwr->rgdValue[idxChannel * 16] != 0;
            string ext = new string(OOControl.instinfo->pwrinfo[idxChannel].node[idxNode].ext);
            txt.Text = (fOn || Power.InactiveReadings) ? Utils.NiceValue(v, 0.001, ext) : "";
            led.BackColor = fOn ? Color.LimeGreen : SystemColors.ControlDark;
        }

        private void OnEventDrawStyle()
        {
            if (Power.DrawStyle.Font != null)
            {
                txt.Font = Power.DrawStyle.Font;
            }
            txt.ForeColor = Power.Draw[idxChannel % Power.Draw.Length].Color;
            led.Width = txt.Height;
            led.Height = txt.Height;
        }

        private void Destroy()
        {
            if (Power == null)
            {
                return;
            }
            Power.EventAcq -= pEventAcq;
            Power.DrawStyle.EventStyle -= pEventStyle;
            Power = null;
        }
    }
}
