using System;
using System.Drawing;

namespace Instrumentation
{
    /// <summary>
    /// The history of one plotted reading: each acquisition appends the reading of node idxNode of
    /// power channel idxChannel (combined with the second channel by +, - or X) to a ring of
    /// samples.
    /// </summary>
    public partial class OOPwrChannel
    {
        /// <summary>
        /// The latest value, in the channel's units.
        /// </summary>
        public string Text
        {
            get
            {
                if (Valid == 0)
                {
                    return "";
                }
                return Utils.NiceValue(rgData[Index], Precision, Ext);
            }
        }

        /// <summary>
        /// The colour of the channel's curve.
        /// </summary>
        public Color Color
        {
            get { return DrawPlot.Color; }
        }

        /// <summary>
        /// The drawer of the channel's colour: solid for volts, dashed for amperes, dotted for
        /// watts (a product of two channels).
        /// </summary>
        private unsafe OODraw GetDraw(bool fPlot)
        {
            OOPwrDraw draw = pAcq.Draw[idxChannel % pAcq.Draw.Length];
            byte analogio = OOControl.instinfo->pwrinfo[idxChannel].node[idxNode].analogio;
            if (idxOpAddSubMul == 2)
            {
                return fPlot ? draw.DrawPlotW : draw.DrawTextW;
            }
            if (analogio == 3)
            {
                return fPlot ? draw.DrawPlotA : draw.DrawTextA;
            }
            return fPlot ? draw.DrawPlotV : draw.DrawTextV;
        }

        /// <summary>
        /// Sizes the ring for c samples. The newest samples are kept.
        /// </summary>
        public void Alloc(int c)
        {
            if (c < 2)
            {
                c = 2;
            }
            if (rgData != null && rgData.Length == c)
            {
                return;
            }
            double[] rg = new double[c];
            int cKeep = Math.Min(Valid, c);
            for (int i = 0; i < cKeep; i++)
            {
                rg[c - cKeep + i] = this[Valid - cKeep + i];
            }
            rgData = rg;
            Valid = cKeep;
            Index = c - 1;
            DoMinMax();
        }

        /// <summary>
        /// Sample i of the history, 0 the oldest of the Valid samples.
        /// </summary>
        public double this[int i]
        {
            get
            {
                return rgData[(Index - Valid + 1 + i + 2 * rgData.Length) % rgData.Length];
            }
        }

        private unsafe double Reading(int ch, int node)
        {
            return pAcq.pstspwr->rgdValue[ch * 16 + node];
        }

        private void OnEventAcq()
        {
            if (rgData == null || (Run != null && !Run.Checked))
            {
                return;
            }
            double v = Reading(idxChannel, idxNode);
            if (idxChannel2 >= 0)
            {
                double v2 = Reading(idxChannel2, idxNode2);
                if (idxOpAddSubMul == 0) v += v2;
                else if (idxOpAddSubMul == 1) v -= v2;
                else if (idxOpAddSubMul == 2) v *= v2;
            }
            Index = (Index + 1) % rgData.Length;
            rgData[Index] = v;
            if (Valid < rgData.Length)
            {
                Valid++;
            }
            DoMinMax();
            raise_EventValue();
        }

        /// <summary>
        /// Min and Max of the history; the auto scale is the 1-2-5 step at or above the largest
        /// magnitude, at least ten steps of the precision.
        /// </summary>
        private void DoMinMax()
        {
            Min = double.NaN;
            Max = double.NaN;
            double a = 0;
            for (int i = 0; i < Valid; i++)
            {
                double v = this[i];
                if (double.IsNaN(Min) || v < Min) Min = v;
                if (double.IsNaN(Max) || v > Max) Max = v;
                a = Math.Max(a, Math.Abs(v));
            }
            iScale = Utils.Find125(Math.Max(a, 10 * Precision));
        }

        private void DisposeManaged()
        {
            if (pEventAcq != null)
            {
                pAcq.EventAcq -= pEventAcq;
                pEventAcq = null;
            }
            if (pEventDevice != null)
            {
                OOControl.EventDevice -= pEventDevice;
                pEventDevice = null;
            }
        }
    }
}
