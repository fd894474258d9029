/*
 * Builds a row of three controls from nested fixed splitters. The outer left pane holds an inner
 * splitter with a label and a ComboBox2, and the outer right pane holds a TrackBar2. Init picks
 * lblratio from the style's configuration prefix and lays out both splitters. It then hooks the
 * track's Scroll and the value, min-max, enabled and style handlers, calls SetValue and applies
 * the style. Every resize reruns DoSize.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOMagicCboLbl : SplitContainer
    {
        private OOValue pValue;
        private SplitContainer split;
        private Label lbl;
        public ComboBox2 cbo;
        public TrackBar2 track;
        public int lblWidth;
        public int trackWidth;
        public int trackWidthL;
        public double lblratio;
        public double cboratio;
        public OODrawStyle DrawStyle;
        public SimpleEvent EventDrawStyle;
        public SimpleEvent pEvent;
        public SimpleEvent pEventMinMax;
        public SimpleEvent pEventEnabled;

        public OOMagicCboLbl(OOValue p, OODrawStyle DrawStyle, Padding margin)
        {
            try
            {
                Init(p, DrawStyle, margin);
            }
            catch(System.Exception ex)
            {
                // A failed Init disposes through the base class only and rethrows the same
                // exception.
                base.Dispose(true);          
                throw;
            }
        }

        public OOMagicCboLbl(OOValue p, OODrawStyle DrawStyle)
        {
            try
            {
                Init(p, DrawStyle, Padding.Empty);
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }

        private void Init(OOValue p, OODrawStyle DrawStyle, Padding margin)
        {
            this.DrawStyle = DrawStyle;

            // DrawStyle must be non-null here. Example: an szCfg starting with "bode" gives 2.5,
            // "spectrum" or "pat" gives 2.0, "osc" gives 2.2, and anything else, such as "ana",
            // keeps 3.0.
            lblratio = 3.0;
            if(DrawStyle.szCfg.StartsWith("osc"))
            {
                lblratio = 2.2;
            }
            else if (DrawStyle.szCfg.StartsWith("pat"))
            {
                lblratio = 2.0;
            }
            else if (DrawStyle.szCfg.StartsWith("bode"))
            {
                lblratio = 2.5;
            }
            else if (DrawStyle.szCfg.StartsWith("spectrum"))
            {
                lblratio = 2.0;
            }
            cboratio = 3.5;

            trackWidth = 160;
            trackWidthL = 30;
            cbo = new ComboBox2();
            lbl = new Label();
            track = new TrackBar2();
            split = new SplitContainer();

            Margin = margin;
            Padding a;

            Padding padding = new Padding(0);
            Padding = padding;
            Dock = DockStyle.Fill;
            AutoSize = false;
            // The outer Panel1 holding the label and combo keeps its width on resize, and zero
            // minimum sizes let any splitter distance be set.
            FixedPanel = FixedPanel.Panel1;
            Panel1MinSize = 0;
            Panel2MinSize = 0;
            SplitterWidth = 1;
            IsSplitterFixed = true;
            Panel1.Controls.Add(split);
            Panel2.Controls.Add(track);
            split.Dock = DockStyle.Fill;
            // The inner splitter is set up the same way, so the label pane keeps its width and
            // neither splitter can be dragged.
            split.FixedPanel = FixedPanel.Panel1;
            split.SplitterWidth = 1;
            split.IsSplitterFixed = true;
            split.Panel1MinSize = 0;
            split.Panel2MinSize = 0;
            split.Panel1.Controls.Add(lbl);
            split.Panel2.Controls.Add(cbo);
            cbo.Dock = DockStyle.Fill;
            cbo.FlatStyle = FlatStyle.Popup;
            track.Dock = DockStyle.Fill;
            track.AutoSize = true;
            track.Scroll += TrackScroll;
            // Steps of 1 make arrow keys and page clicks each move the track by one.
            track.SmallChange = 1;
            track.LargeChange = 1;
            lbl.AutoSize = false;
            lbl.Dock = DockStyle.Fill;
            // Four pixels of top padding push the label text down inside its pane.
            a = new Padding(0, 4, 0, 0);
            lbl.Padding = a;

            pEvent = new SimpleEvent(DoEvent);
            // These two event fields start null, so each += leaves a delegate holding only its own
            // handler.
            pEventMinMax += new SimpleEvent(DoEventMinMax);
            pEventEnabled += new SimpleEvent(DoEventEnabled);
            EventDrawStyle = new SimpleEvent(OnEventDrawStyle);
            DrawStyle.EventStyle += EventDrawStyle;

            SetValue(p);
            // The style is applied after SetValue, so the new controls start with the current
            // style.
            OnEventDrawStyle();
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
