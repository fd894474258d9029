/*
 * Couples a combo box, a slider and a label to one OOValueMinMax. SetValue swaps the bound value,
 * moving the event hooks from the old value to the new one. The value's events then drive DoEvent,
 * DoEventMinMax and DoEventEnabled, which copy position, range and enabled state onto the slider.
 * TrackScroll carries user moves back to the value. DoSize splits the width between box and
 * slider, and Destroy unhooks everything through SetValue(null).
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOCboTrack
    {
        /// <summary>
        /// Binds the box to p and the slider to p's Track (0..1000 between p's Minimum and
        /// Maximum). Passing null unbinds both.
        /// </summary>
        public void SetValue(OOValueMinMax p)
        {
            // The handlers must come off the old value before pValue is replaced, because
            // afterwards nothing refers to the old value's Track.
            if (pValue != null)
            {
                if (pValue.Track != null)
                {
                    pValue.Track.Event -= pEvent;
                    pValue.Track.EventMinMax -= pEventMinMax;
                }
                pValue.EventEnabled -= pEventEnabled;
            }
            pValue = p;
            cbo.SetValue(p);
            if (pValue == null)
            {
                lbl.Text = "";
                return;
            }
            lbl.Text = pValue.Alias0;
            pValue.Tip(track);
            pValue.Track.Event += pEvent;
            pValue.Track.EventMinMax += pEventMinMax;
            pValue.EventEnabled += pEventEnabled;
            // DoEventMinMax ends by calling DoEvent, so the slider gets its range before its
            // position and the position is clamped into the new range.
            DoEventEnabled();
            DoEventMinMax();
        }

        private void DoEvent()
        {
            if (pValue == null || pValue.Track == null)
            {
                return;
            }
            // The value is rounded and then clamped to the slider's range. For example, 1234.6
            // with Maximum 1000 gives 1000, and -3.2 with Minimum 0 gives 0.
            int i = (int)Math.Round(pValue.Track.Value);
            i = Math.Max(track.Minimum, Math.Min(track.Maximum, i));
            // Assigning only on a change skips a redundant set when the value repeats.
            if (track.Value != i)
            {
                track.Value = i;
            }
        }

        private void DoEventMinMax()
        {
            if (pValue == null || pValue.Track == null)
            {
                return;
            }
            // A NaN limit falls back to 0 for the minimum and 1000 for the maximum. An inverted
            // pair collapses to a single point at min.
            int min = double.IsNaN(pValue.Track.Min) ? 0 : (int)pValue.Track.Min;
            int max = double.IsNaN(pValue.Track.Max) ? 1000 : (int)pValue.Track.Max;
            if (max < min)
            {
                max = min;
            }
            // Lowering Minimum first keeps Minimum <= Maximum at every step. For example, with an
            // old range of 500..1000 and a new one of 0..200, Minimum becomes 0, then Maximum 200,
            // then Minimum 0, so the Maximum assignment never meets a Minimum above it.
            track.Minimum = Math.Min(track.Minimum, min);
            track.Maximum = max;
            track.Minimum = min;
            // About ten ticks across the range, and never fewer than one unit apart: 0..1000 gives
            // 100, and 0..5 gives 1.
            track.TickFrequency = Math.Max(1, (max - min) / 10);
            DoEvent();
        }

        private void DoEventEnabled()
        {
            if (pValue != null)
            {
                track.Enabled = pValue.Enabled && !pValue.ReadOnly;
            }
        }

        /// <summary>
        /// TrackBar2 repeats Scroll without a move, so only a new position is passed on.
        /// </summary>
        private void TrackScroll(object sender, EventArgs e)
        {
            if (pValue == null || pValue.Track == null)
            {
                return;
            }
            // Comparing the rounded value keeps a fractional value that already maps to this
            // position, such as 412.4 at position 412, from being overwritten.
            if ((int)Math.Round(pValue.Track.Value) != track.Value)
            {
                pValue.Track.Value = track.Value;
            }
        }

        private void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
            {
                // The font is applied before DoSize, so the layout is redone for the new style.
                Font = DrawStyle.Font;
            }
            DoSize();
        }

        /// <summary>
        /// The slider takes trackWidth pixels, at most half the width. Below trackWidthL pixels it
        /// is hidden and the box takes the whole width.
        /// </summary>
        private void DoSize()
        {
            // With Width 300, trackWidth 100 and SplitterWidth 4, w is 100 and the splitter sits
            // at 196.
            int w = Math.Min(trackWidth, Width / 2);
            if (w < trackWidthL || Width - w - SplitterWidth <= 0)
            {
                Panel2Collapsed = true;
                return;
            }
            Panel2Collapsed = false;
            int d = Width - w - SplitterWidth;
            if (SplitterDistance != d)
            {
                SplitterDistance = d;
            }
        }

        private void Destroy()
        {
            if (track != null)
            {
                track.Scroll -= TrackScroll;
            }
            if (DrawStyle != null && EventDrawStyle != null)
            {
                DrawStyle.EventStyle -= EventDrawStyle;
            }
            // SetValue(null) removes the value's handlers and clears the label.
            SetValue(null);
            DrawStyle = null;
        }
    }
}
