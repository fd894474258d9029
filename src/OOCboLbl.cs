/*
 * Builds a fixed two-pane row: a label on the left and a ComboBox2 filling the right, bound to one
 * OOValue and optionally to an OODrawStyle. Both constructors funnel into Init. Init lays out the
 * container, picks lblratio from the style's configuration prefix, and creates and docks the
 * children. It then wires the enabled, style and resize handlers, and only after that calls
 * SetValue. Dispose runs Destroy before the base disposal.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public partial class OOCboLbl : SplitContainer
    {
        private OOValue pValue;
        public Label lbl;
        public ComboBox2 cbo;
        public double lblratio;
        public OODrawStyle DrawStyle;
        public SimpleEvent EventDrawStyle;
        public SimpleEvent pEventEnabled;

        public OOCboLbl(OOValue pValue, OODrawStyle DrawStyle, Padding margin)
        {
            // If Init throws, the base Dispose runs directly, skipping this class's Destroy, and
            // the original exception is rethrown with its stack intact.
            try
            {
                Init(pValue, DrawStyle, margin);
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }

        public OOCboLbl(OOValue pValue, OODrawStyle DrawStyle)
        {
            try
            {
                Init(pValue, DrawStyle, Padding.Empty);
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        private void Init(OOValue pValue, OODrawStyle DrawStyle, Padding margin)
        {
            this.DrawStyle = DrawStyle;
            Margin = margin;

            Padding padding = new Padding(0);
            Padding = padding;
            Dock = DockStyle.Fill;
            // Panel1 keeps its width when the container resizes and the splitter cannot be
            // dragged. Zero minimum sizes let any splitter distance be set without an exception.
            FixedPanel = FixedPanel.Panel1;
            SplitterWidth = 1;
            IsSplitterFixed = true;
            Panel1MinSize = 0;
            Panel2MinSize = 0;

            lblratio = 2.2;

            // Example: an szCfg starting with "pat" or "ana" sets 2.0; "osc", any other prefix or
            // a null DrawStyle leaves 2.2.
            if (DrawStyle != null)
            {
                if (DrawStyle.szCfg.StartsWith("osc"))
                {
                    lblratio = 2.2;
                }
                else if (DrawStyle.szCfg.StartsWith("pat") || DrawStyle.szCfg.StartsWith("ana"))
                {
                    lblratio = 2.0;
                }
            }

            cbo = new ComboBox2();
            lbl = new Label();
            Panel1.Controls.Add(lbl);
            Panel2.Controls.Add(cbo);
            cbo.Dock = DockStyle.Fill;
            cbo.FlatStyle = FlatStyle.Popup;
            lbl.AutoSize = false;
            lbl.Dock = DockStyle.Fill;

            Padding a = new Padding(0, 0, 0, 0);
            lbl.Padding = a;
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            // pEventEnabled is null until here, so after this line it holds only DoEventEnabled.
            pEventEnabled += new SimpleEvent(DoEventEnabled);
            if (DrawStyle != null)
            {
                EventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += EventDrawStyle;
            }
            this.Resize += DoResize;
            SetValue(pValue);
        }

        protected override void Dispose(bool _disposing)
        {
            // Destroy sits in try so the base disposal in finally still runs if it throws; the
            // finalizer path skips Destroy.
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
