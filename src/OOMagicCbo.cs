/*
 * Hosts a ComboBox2 and a hidden UCTrack in one panel bound to an OOValue and an optional
 * OODrawStyle. Init docks the combo to the top, or to the left when idxAnyHorizontalVertical is 1.
 * It adds both children, subscribes to style changes, then calls SetValue and applies the style.
 * DoSize reruns whenever the panel gets a new parent or is resized.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOMagicCbo : Panel
    {
        public ComboBox2 cbo;
        private OOValue Value;
        private UCTrack track;
        private OODrawStyle DrawStyle;
        private SimpleEvent pEventDrawStyle;
        private int idxAnyHorizontalVertical;

        public OOMagicCbo(OOValue v, OODrawStyle DrawStyle, int idxAnyHorizontalVertical)
        {
            try
            {
                Init(v, DrawStyle, idxAnyHorizontalVertical);
                Padding margin = new Padding(3, 3, 0, 0);
                Margin = margin;
            }
            catch(System.Exception ex)
            {
                // If Init fails, only the base Dispose runs before the exception is rethrown.
                base.Dispose(true);          
                throw;
            }
        }

        public OOMagicCbo(OOValue v, OODrawStyle DrawStyle, Padding margin)
        {
            try
            {
                Init(v, DrawStyle, 0);
                this.Margin = margin;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        public OOMagicCbo(OOValue v, OODrawStyle DrawStyle)
        {
            try
            {
                Init(v, DrawStyle, 0);
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        private void Init(OOValue v, OODrawStyle DrawStyle, int idxAnyHorizontalVertical)
        {
            this.DrawStyle = DrawStyle;
            this.idxAnyHorizontalVertical = idxAnyHorizontalVertical;

            cbo = new ComboBox2();
            track = new UCTrack(null);

            cbo.Dock = DockStyle.Top;
            Padding a;
            Padding b;
            Padding c;

            Padding margin = new Padding(0);
            cbo.Margin = margin;
            track.Visible = false;
            c = new Padding(0);
            track.Margin = c;

            // Any value other than 1, including the 0 passed by the two shorter constructors,
            // keeps the combo docked to the top.
            if (idxAnyHorizontalVertical == 1)
            {
                cbo.Dock = DockStyle.Left;
            }

            Controls.Add(track);
            // The combo is added last, so it sits behind the track in z-order and is docked first,
            // taking the top or left edge.
            Controls.Add(cbo);
            b = new Padding(1);
            // This margin of 1 remains only with the last constructor; the other two overwrite it
            // afterwards.
            Margin = b;
            a = new Padding(0);
            Padding = a;
            Dock = DockStyle.Fill;

            if (DrawStyle != null)
            {
                pEventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += pEventDrawStyle;
            }

            SetValue(v);
            OnEventDrawStyle();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Sizing runs on a parent change as well as on resize, so the layout is redone once
            // the panel is placed.
            DoSize();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            DoSize();
        }

        protected override void Dispose(bool _disposing)
        {
            if (_disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
