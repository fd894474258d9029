/*
 * Refreshes a supply voltmeter's text from the shared power readings, and follows the supply
 * window's font and per-channel color.
 */
namespace Instrumentation
{
    using System;
    using System.Drawing;

    /// <summary>
    /// The readout of one voltmeter in the supplies window.
    /// </summary>
    public partial class OOPwrValue
    {
        private unsafe void OnEventValue()
        {
            // rgdValue is one flat array with 16 slots per channel, so channel 2, node 3 reads
            // slot 35.
            double v = Power.pstspwr->rgdValue[idxChannel * 16 + idxNode];
            string ext = new string(OOControl.instinfo->pwrinfo[idxChannel].node[idxNode].ext);
            Text = Utils.NiceValue(v, 0.001, ext);
        }

        private void OnEventDrawStyle()
        {
            if (Power.DrawStyle.Font != null)
            {
                Font = Power.DrawStyle.Font;
            }
            // The pen list repeats when there are more channels than pens.
            ForeColor = Power.Draw[idxChannel % Power.Draw.Length].Color;
        }

        private void Destroy()
        {
            // A second call finds Power null and does nothing.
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
