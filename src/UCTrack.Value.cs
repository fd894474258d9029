using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCTrack
    {
        /// <summary>
        /// The slider position last shown for the value; Scroll repeats at this position are not
        /// passed on.
        /// </summary>
        int iPos = -1;

        /// <summary>
        /// Binds the slider to p: one step per preset entry, the lowest value at the left. Passing
        /// null unbinds it.
        /// </summary>
        public void SetValue(OOValue p)
        {
            if (pValue != null)
            {
                pValue.Event -= pEvent;
                pValue.EventMinMax -= pEventMinMax;
                pValue.EventEnabled -= pEventEnabled;
            }
            pValue = p;
            if (pValue == null)
                return;

            pValue.Tip(this);
            pValue.Event += pEvent;
            pValue.EventMinMax += pEventMinMax;
            pValue.EventEnabled += pEventEnabled;
            DoEventEnabled();
            DoEventMinMax();
        }

        /// <summary>
        /// A generated list runs from Max down to Min, so its first entry goes to the right end.
        /// Preset lists and reversed lists are shown in list order.
        /// </summary>
        bool Ascending
        {
            get { return pValue.Style == TValueStyle.Preset || pValue.ReversePresets; }
        }

        public void DoEventMinMax()
        {
            if (pValue == null)
                return;
            int c = pValue.Preset.Count;
            Minimum = 0;
            Maximum = Math.Max(0, c - 1);
            DoEvent();
        }

        /// <summary>
        /// A value between two entries shows at the nearer one.
        /// </summary>
        public void DoEvent()
        {
            if (pValue == null)
                return;
            int c = pValue.Preset.Count;
            if (c == 0)
                return;
            int i = (int)Math.Round(pValue.FindIndex);
            if (i < 0) i = 0;
            if (i > c - 1) i = c - 1;
            iPos = Ascending ? i : c - 1 - i;
            if (iPos < Minimum) iPos = Minimum;
            if (iPos > Maximum) iPos = Maximum;
            if (Value != iPos)
                Value = iPos;
        }

        public void DoEventEnabled()
        {
            if (pValue != null)
                Enabled = pValue.Enabled && !pValue.ReadOnly;
        }

        protected override void OnScroll(EventArgs e)
        {
            base.OnScroll(e);
            if (pValue == null || Value == iPos)
                return;
            int c = pValue.Preset.Count;
            if (c == 0)
                return;
            int i = Ascending ? Value : c - 1 - Value;
            iPos = Value;
            if (pValue.Style == TValueStyle.Preset)
                pValue.Index = i;
            else
                pValue.Text = pValue.Preset[i];
        }

        void DestroyStuff()
        {
            SetValue(null);
        }
    }
}
