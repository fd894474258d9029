/*
 * Keeps a slider and an OOValue in step in both directions. SetValue swaps the subscriptions, and
 * each change of the value's range, enabled state or index is mapped onto Minimum, Maximum,
 * Enabled and Value. A user scroll writes the position back to the value's Index.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCTrackIndex
    {
        /// <summary>
        /// Binds the slider to p. Its position is p's whole-number value (Index) over p's range, or
        /// over the list for a Preset style value. Passing null unbinds it.
        /// </summary>
        public void SetValue(OOValue p)
        {
            // Detaches from the previous value first, so an old binding cannot keep moving this
            // slider.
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
            // Range is applied before position, and DoEventMinMax ends in DoEvent, so the new
            // index is clamped against the new range.
            DoEventEnabled();
            DoEventMinMax();
        }

        void DoEventMinMax()
        {
            if (pValue == null)
                return;
            double min = pValue.Min, max = pValue.Max;
            // A Preset value, or one with no numeric limits, scrolls over list positions 0 to
            // Count - 1; an empty list gives -1, which iMax raises back to 0.
            if (pValue.Style == TValueStyle.Preset || double.IsNaN(min) || double.IsNaN(max))
            {
                min = 0;
                max = pValue.Preset.Count - 1;
            }
            // Only whole numbers inside the limits are used, e.g. 0.5 to 9.7 gives 1 to 9; iMax is
            // never below iMin.
            int iMin = (int)Math.Ceiling(min);
            int iMax = Math.Max(iMin, (int)Math.Floor(max));
            // When the new range lies wholly above the current Maximum, Maximum is raised first;
            // in either order Minimum never exceeds Maximum between the two assignments.
            if (Maximum < iMin)
            {
                Maximum = iMax;
                Minimum = iMin;
            }
            else
            {
                Minimum = iMin;
                Maximum = iMax;
            }
            DoEvent();
        }

        void DoEvent()
        {
            if (pValue == null)
                return;
            // An out-of-range index is pinned to the nearest end, and Value is written only when
            // it differs.
            int i = pValue.Index;
            if (i < Minimum) i = Minimum;
            if (i > Maximum) i = Maximum;
            if (Value != i)
                Value = i;
        }

        void DoEventEnabled()
        {
            if (pValue != null)
                Enabled = pValue.Enabled && !pValue.ReadOnly;
        }

        protected override void OnScroll(EventArgs e)
        {
            base.OnScroll(e);
            // The index is written only when it differs, so the value's own change event, which
            // comes back through DoEvent, finds nothing to update.
            if (pValue == null || Value == pValue.Index)
                return;
            pValue.Index = Value;
        }

        void DestroyStuff()
        {
            // Unbinding removes this control's handlers from the value's events.
            SetValue(null);
        }
    }
}
