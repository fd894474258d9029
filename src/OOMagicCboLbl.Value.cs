namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOMagicCboLbl
    {
        /// <summary>
        /// The slider position last shown for the value; Scroll repeats at this position are not
        /// passed on.
        /// </summary>
        private int iPos = -1;

        /// <summary>
        /// Binds the label, the box and the slider to p. The slider has one step per preset entry,
        /// the lowest value at the left. Passing null unbinds them.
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
            cbo.SetValue(p);
            if (pValue == null)
            {
                lbl.Text = "";
                return;
            }
            lbl.Text = pValue.Alias0;
            pValue.Tip(lbl);
            pValue.Tip(track);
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
        private bool Ascending
        {
            get { return pValue.Style == TValueStyle.Preset || pValue.ReversePresets; }
        }

        private void DoEvent()
        {
            if (pValue == null)
            {
                return;
            }
            int c = pValue.Preset.Count;
            if (c == 0)
            {
                return;
            }
            int i = (int)Math.Round(pValue.FindIndex);
            i = Math.Max(0, Math.Min(c - 1, i));
            iPos = Ascending ? i : c - 1 - i;
            iPos = Math.Max(track.Minimum, Math.Min(track.Maximum, iPos));
            if (track.Value != iPos)
            {
                track.Value = iPos;
            }
        }

        private void DoEventMinMax()
        {
            if (pValue == null)
            {
                return;
            }
            track.Minimum = 0;
            track.Maximum = Math.Max(0, pValue.Preset.Count - 1);
            DoEvent();
        }

        private void DoEventEnabled()
        {
            if (pValue != null)
            {
                lbl.Enabled = pValue.Enabled;
                track.Enabled = pValue.Enabled && !pValue.ReadOnly;
            }
        }

        private void TrackScroll(object sender, EventArgs e)
        {
            if (pValue == null || track.Value == iPos)
            {
                return;
            }
            int c = pValue.Preset.Count;
            if (c == 0)
            {
                return;
            }
            int i = Ascending ? track.Value : c - 1 - track.Value;
            iPos = track.Value;
            if (pValue.Style == TValueStyle.Preset)
            {
                pValue.Index = i;
            }
            else
            {
                pValue.Text = pValue.Preset[i];
            }
        }

        private void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
            {
                Font = DrawStyle.Font;
            }
            DoSize();
        }

        /// <summary>
        /// The label takes the width divided by lblratio (or lblWidth when set) and the box the
        /// width divided by cboratio, or more to show its widest entry beside the arrow. The slider
        /// takes the rest up to trackWidth, the box any excess; with less than trackWidthL left
        /// the label gives way down to its text, and if that isn't enough the slider is hidden.
        /// A widened box shows its text from the start, not from where a narrower box had
        /// scrolled it.
        /// </summary>
        private void DoSize()
        {
            if (split == null || Width <= 2 * SplitterWidth)
            {
                return;
            }
            int wl = (lblWidth > 0) ? lblWidth : (int)(Width / lblratio);
            int wc = Math.Max((int)(Width / cboratio), cbo.WidthForItems());
            int wt = Width - wl - wc - SplitterWidth;
            if (wt > trackWidth)
            {
                wc += wt - trackWidth;
                wt = trackWidth;
            }
            if (wt < trackWidthL)
            {
                int d = Math.Max(0, Math.Min(trackWidthL - wt, wl - TextRenderer.MeasureText(lbl.Text, lbl.Font).Width));
                wl -= d;
                wt += d;
            }
            if (wt < trackWidthL)
            {
                Panel2Collapsed = true;
            }
            else
            {
                Panel2Collapsed = false;
                int d = Math.Max(0, Math.Min(wl + wc + split.SplitterWidth, Width - SplitterWidth));
                if (SplitterDistance != d)
                {
                    SplitterDistance = d;
                }
            }
            int dl = Math.Max(0, Math.Min(wl, split.Width - split.SplitterWidth));
            if (split.Width > split.SplitterWidth && split.SplitterDistance != dl)
            {
                split.SplitterDistance = dl;
            }
            cbo.Select(0, 0);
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
            SetValue(null);
            DrawStyle = null;
        }
    }
}
