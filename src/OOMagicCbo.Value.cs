namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOMagicCbo
    {
        /// <summary>
        /// Binds the box and the (hidden) slider to v. Passing null unbinds both.
        /// </summary>
        public void SetValue(OOValue v)
        {
            Value = v;
            cbo.SetValue(v);
            track.SetValue(v);
            DoSize();
        }

        /// <summary>
        /// Shows or hides the slider beside the box.
        /// </summary>
        public bool TrackVisible
        {
            get { return fTrackVisible; }
            set
            {
                fTrackVisible = value;
                track.Visible = value;
                DoSize();
            }
        }

        private bool fTrackVisible;

        private void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
            {
                Font = DrawStyle.Font;
            }
            DoSize();
        }

        /// <summary>
        /// A box docked left takes the whole width, or half of it while the slider is shown, or
        /// more to show its widest entry beside the arrow. A widened box shows its text from the
        /// start, not from where a narrower box had scrolled it.
        /// </summary>
        private void DoSize()
        {
            if (cbo == null || track == null)
            {
                return;
            }
            if (idxAnyHorizontalVertical == 1)
            {
                int w = Math.Min(Math.Max(fTrackVisible ? Width / 2 : Width, cbo.WidthForItems()), Width);
                if (cbo.Width != w)
                {
                    cbo.Width = w;
                    cbo.Select(0, 0);
                }
            }
        }

        private void Destroy()
        {
            if (DrawStyle != null && pEventDrawStyle != null)
            {
                DrawStyle.EventStyle -= pEventDrawStyle;
            }
            if (cbo != null)
            {
                cbo.SetValue(null);
            }
            if (track != null)
            {
                track.SetValue(null);
            }
            Value = null;
            DrawStyle = null;
        }
    }
}
