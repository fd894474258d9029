/*
 * Builds a fixed two-pane row: a ComboBox2 on the left and a TrackBar2 filling the right, bound to
 * an OOValueMinMax and an OODrawStyle. Init configures the container and docks both children. It
 * hooks the track's Scroll and the value, min-max, enabled and style handlers, then calls SetValue
 * and applies the style once. Every resize reruns DoSize.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOCboTrack : SplitContainer
    {
        private OOValueMinMax pValue;
        private Label lbl;
        public ComboBox2 cbo;
        public TrackBar2 track;
        public int trackWidth;
        public int trackWidthL;
        public OODrawStyle DrawStyle;
        public SimpleEvent EventDrawStyle;
        public SimpleEvent pEvent;
        public SimpleEvent pEventMinMax;
        public SimpleEvent pEventEnabled;

        public OOCboTrack(OOValueMinMax p, OODrawStyle DrawStyle, Padding margin)
        {
            try
            {
                // On failure the half-built control is disposed through the base class, bypassing
                // Destroy, and the exception is rethrown.
                Init(p, DrawStyle, margin);
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }

        public OOCboTrack(OOValueMinMax p, OODrawStyle DrawStyle)
        {
            try
            {
                Init(p, DrawStyle, Padding.Empty);
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        private void Init(OOValueMinMax p, OODrawStyle DrawStyle, Padding margin)
        {
            this.DrawStyle = DrawStyle;
            trackWidth = 160;
            trackWidthL = 30;

            cbo = new ComboBox2();
            
            lbl = new Label();
            track = new TrackBar2();

            Margin = margin;

            Padding padding = new Padding(0);
            Padding = padding;
            Dock = DockStyle.Fill;
            AutoSize = false;
            FixedPanel = FixedPanel.Panel1;
            Panel1MinSize = 0;
            Panel2MinSize = 0;
            SplitterWidth = 1;
            IsSplitterFixed = true;
            Panel1.Controls.Add(cbo);
            Panel2.Controls.Add(track);
            cbo.Dock = DockStyle.Fill;
            cbo.FlatStyle = FlatStyle.Popup;
            track.Dock = DockStyle.Fill;
            track.AutoSize = true;
            track.Scroll += TrackScroll;
            // SmallChange and LargeChange of 1 make arrow keys and page clicks both move the track
            // by one step.
            track.SmallChange = 1;
            track.LargeChange = 1;

            pEvent = new SimpleEvent(DoEvent);
            pEventMinMax += new SimpleEvent(DoEventMinMax);
            pEventEnabled += new SimpleEvent(DoEventEnabled);
            EventDrawStyle = new SimpleEvent(OnEventDrawStyle);
            // DrawStyle is dereferenced without a null check, so a null style makes Init throw;
            // the constructor then disposes and rethrows.
            DrawStyle.EventStyle += EventDrawStyle;

            SetValue(p);
            // The style is applied right after SetValue, so the controls start styled instead of
            // waiting for the first EventStyle.
            OnEventDrawStyle();
        }

        protected override void OnResize(EventArgs e)
        {
            // Base handling runs first, so layout and Resize subscribers see the new size before
            // DoSize runs.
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
