/*
 * Three dockable plot views, a time view, an FFT view split into magnitude and phase panes, and an
 * impedance view, display data from a shared OOBode object. Each constructor builds PnlPlot panels
 * with a drawing callback, registers them with Utils.Helper, docks rulers around a filling plot
 * area, and routes their mouse events to shared MouseMove, MouseDown and MouseUp handlers. Each
 * constructor then subscribes to OOBode events and calls its style and update handlers once, so
 * the view is drawn before any event fires. Dispose removes every one of those subscriptions
 * before base disposal.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCBodePlotTime : OODock
    {
        /// <summary>
        /// The OOBode instance this view draws; its DrawStyle is passed to every panel, and its
        /// events drive the redraws.
        /// </summary>
        public OOBode Bode;
        /// <summary>
        /// The handlers are kept as delegate instances in fields so that the same objects added to
        /// the OOBode events in the constructor are the ones removed in Dispose.
        /// </summary>
        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventStyle;
        protected SimpleEvent pEventStatus;
        /// <summary>
        /// pnlPlot fills the centre, and the four others form a ruler frame around it; each paints
        /// through its own callback given at construction.
        /// </summary>
        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        protected PnlPlot pnlTop;
        protected PnlPlot pnlBottom;
        protected Label lblSts;

        protected double dX;
        protected double dY;
        protected double ddX;
        protected double ddY;

        protected ToolTip tip;

        protected PnlSolid[] rgpnlHL;
        protected ToolTip[] rgTipHL;
        protected ToolStripDropDownButton splBtn;

        protected LockHL lockHL;

        protected System.Windows.Forms.Timer tmrHL;

        /// <summary>
        /// Build order matters: the panels are created and wired first, the OOBode subscriptions
        /// come next, and the initial refresh runs last, so the handlers see fully built panels.
        /// </summary>
        public UCBodePlotTime(OOBode Bode) : base(null, "Time")
        {
            this.Bode = Bode;

            // Each PnlPlot gets a (Graphics, Size) callback, which forwards to the matching
            // width/height drawing method, plus the shared DrawStyle.
            pnlPlot = new PnlPlot(DrawPlot, Bode.DrawStyle);
            pnlTop = new PnlPlot(DrawTop, Bode.DrawStyle);
            pnlBottom = new PnlPlot(DrawBottom, Bode.DrawStyle);
            pnlLeft = new PnlPlot(DrawLeft, Bode.DrawStyle);
            pnlRight = new PnlPlot(DrawRight, Bode.DrawStyle);

            // All five panels of the time view are registered with Utils.Helper under the same
            // key.
            Utils.Helper.Add(pnlLeft, "bode.plot.time");
            Utils.Helper.Add(pnlRight, "bode.plot.time");
            Utils.Helper.Add(pnlBottom, "bode.plot.time");
            Utils.Helper.Add(pnlTop, "bode.plot.time");
            Utils.Helper.Add(pnlPlot, "bode.plot.time");

            // The plot area takes whatever space the four docked rulers leave.
            pnlPlot.Dock = DockStyle.Fill;
            pnlLeft.Dock = DockStyle.Left;
            // The left ruler is Utils.WRuler pixels wide, and the right margin is a fixed 20
            // pixels.
            pnlLeft.Size = new Size(Utils.WRuler, 20);
            pnlRight.Dock = DockStyle.Right;
            pnlRight.Size = new Size(20, 20);
            pnlBottom.Dock = DockStyle.Bottom;
            // The top and bottom ruler heights scale 22 pixels by Utils.dpi/96 in integer
            // arithmetic, multiplying before dividing so little precision is lost. At 144 dpi this
            // gives 3168/96 = 33, and at 120 dpi it gives 2640/96 = 27, because 27.5 is truncated.
            pnlBottom.Size = new Size(20, 22 * Utils.dpi / 96);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Size = new Size(20, 22 * Utils.dpi / 96);
            pnlTop.Padding = new Padding(0, 0, 0, 0);

            //event processing
            pnlPlot.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            // Every subscription here must be matched by a removal in Dispose. The same three
            // handlers serve all five panels, so they can tell panels apart only through their
            // sender argument.
            pnlPlot.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlPlot.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlLeft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlRight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlTop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);

            // Only the plot area gets an explicit arrow cursor; the rulers keep whatever PnlPlot
            // sets by default.
            pnlPlot.Cursor = Cursors.Arrow;

            // WinForms docks controls in reverse z-order, so the last-added pnlTop and pnlBottom
            // claim full-width strips first. The side rulers then span only the remaining height,
            // and pnlPlot, added first, fills what is left.
            this.Controls.Add(pnlPlot);
            this.Controls.Add(pnlLeft);
            this.Controls.Add(pnlRight);
            this.Controls.Add(pnlBottom);
            this.Controls.Add(pnlTop);

            // OnUpdate and OnEventStyle are members of this class that sit outside this file.
            pEventUpdate = new SimpleEvent(OnUpdate);
            pEventStyle = new SimpleEvent(this.OnEventStyle);
            pEventStatus = new SimpleEvent(this.OnEventStatus);

            // These subscriptions make the OOBode events hold references to this control, and they
            // stay in place until Dispose removes them.
            Bode.DrawStyle.EventStyle += pEventStyle;
            Bode.EventConfig += pEventUpdate;
            Bode.EventStatus += pEventStatus;

            // OnEventStatus itself calls OnUpdate, so OnUpdate runs twice during construction.
            OnEventStyle();
            OnEventStatus();
            OnUpdate();
        }

        /// <summary>
        /// A status change from OOBode is handled exactly like a configuration change: the whole
        /// view is refreshed.
        /// </summary>
        protected void OnEventStatus()
        {
            OnUpdate();
        }

        /// <summary>
        /// This and the following adapters unpack the panel size so the three-argument drawing
        /// overloads of the same name receive width and height separately.
        /// </summary>
        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }

        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }

        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }

        /// <summary>
        /// This follows the standard dispose pattern: subscriptions are undone only when disposing
        /// is true, and base disposal runs in both branches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Removing a freshly created delegate works because delegate equality compares
                    // target and method, so each line removes the handler added in the
                    // constructor.
                    pnlPlot.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlPlot.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlPlot.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlLeft.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlLeft.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlLeft.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlRight.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlRight.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlRight.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlBottom.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlBottom.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlBottom.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlTop.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlTop.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlTop.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    // Without these removals, OOBode would keep this disposed control reachable
                    // and would keep invoking its handlers on later events.
                    Bode.DrawStyle.EventStyle -= pEventStyle;
                    Bode.EventConfig -= pEventUpdate;
                    Bode.EventStatus -= pEventStatus;
                }
                finally
                {
                    // The finally block makes sure the base control is disposed even if an
                    // unsubscription throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path other managed objects may already be finalized, so no
                // event removal is attempted.
                base.Dispose(false);
            }
        }
    }

    public partial class UCBodePlotFFT : OODock
    {
        public OOBode Bode;
        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventStyle;
        protected SimpleEvent pEventStatus;
        /// <summary>
        /// A horizontal splitter stacks the magnitude pane, made of pnlPlot and its rulers, above
        /// the phase pane, made of pnlPlot2 and its rulers.
        /// </summary>
        protected SplitContainer spl;
        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        /// <summary>
        /// The second-pane panels mirror the first, with their own callbacks; pnlTop and pnlBottom
        /// are shared and sit outside the splitter.
        /// </summary>
        protected PnlPlot pnlPlot2;
        protected PnlPlot pnlLeft2;
        protected PnlPlot pnlRight2;
        protected PnlPlot pnlTop;
        protected PnlPlot pnlBottom;
        protected Label lblSts;

        protected double dX;
        protected double dY;
        protected double ddX;
        protected double ddY;

        protected ToolTip tip;

        protected PnlSolid[] rgpnlHL;
        protected ToolTip[] rgTipHL;
        protected ToolStripDropDownButton splBtn;

        protected LockHL lockHL;

        protected System.Windows.Forms.Timer tmrHL;

        /// <summary>
        /// Construction follows the same order as the time view, with three extra panels and a
        /// SplitContainer between the outer frame and the plots.
        /// </summary>
        public UCBodePlotFFT(OOBode Bode) : base(null, "FFT")
        {
            this.Bode = Bode;

            // The splitter is created before any panel so that its Panel1 and Panel2 exist when
            // the panels are placed into them.
            spl = new SplitContainer();

            pnlPlot = new PnlPlot(DrawPlot, Bode.DrawStyle);
            pnlPlot2 = new PnlPlot(DrawPlot2, Bode.DrawStyle);
            pnlTop = new PnlPlot(DrawTop, Bode.DrawStyle);
            pnlBottom = new PnlPlot(DrawBottom, Bode.DrawStyle);
            pnlLeft = new PnlPlot(DrawLeft, Bode.DrawStyle);
            pnlRight = new PnlPlot(DrawRight, Bode.DrawStyle);
            pnlLeft2 = new PnlPlot(DrawLeft2, Bode.DrawStyle);
            pnlRight2 = new PnlPlot(DrawRight2, Bode.DrawStyle);

            // Help keys follow the pane each panel borders: the top ruler goes with the magnitude
            // key and the bottom ruler with the phase key.
            Utils.Helper.Add(pnlLeft, "bode.plot.fft.mag");
            Utils.Helper.Add(pnlRight, "bode.plot.fft.mag");
            Utils.Helper.Add(pnlLeft2, "bode.plot.fft.phase");
            Utils.Helper.Add(pnlRight2, "bode.plot.fft.phase");
            Utils.Helper.Add(pnlBottom, "bode.plot.fft.phase");
            Utils.Helper.Add(pnlTop, "bode.plot.fft.mag");
            Utils.Helper.Add(pnlPlot, "bode.plot.fft.mag");
            Utils.Helper.Add(pnlPlot2, "bode.plot.fft.phase");

            spl.Dock = DockStyle.Fill;
            // Orientation.Horizontal gives a horizontal splitter bar, so Panel1 is the upper pane
            // and Panel2 the lower one.
            spl.Orientation = Orientation.Horizontal;

            pnlPlot.Dock = DockStyle.Fill;
            pnlPlot2.Dock = DockStyle.Fill;
            pnlLeft.Dock = DockStyle.Left;
            pnlLeft.Size = new Size(Utils.WRuler, 20);
            pnlRight.Dock = DockStyle.Right;
            pnlRight.Size = new Size(20, 20);
            // The phase pane's rulers use the same widths as the magnitude pane's, so the two plot
            // areas line up horizontally.
            pnlLeft2.Dock = DockStyle.Left;
            pnlLeft2.Size = new Size(Utils.WRuler, 20);
            pnlRight2.Dock = DockStyle.Right;
            pnlRight2.Size = new Size(20, 20);
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Size = new Size(20, 22 * Utils.dpi / 96);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Size = new Size(20, 22 * Utils.dpi / 96);
            pnlTop.Padding = new Padding(0, 0, 0, 0);

            //event processing
            pnlPlot.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            // The mouse handlers are wired to all eight panels, including those inside the
            // splitter, and Dispose undoes each of these subscriptions.
            pnlPlot.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlPlot.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlLeft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlRight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlPlot2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlPlot2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlPlot2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlLeft2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlLeft2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlLeft2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlRight2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlRight2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlRight2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlTop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);

            // Only the magnitude plot gets an explicit arrow cursor; pnlPlot2 keeps its default.
            pnlPlot.Cursor = Cursors.Arrow;

            // The splitter is added before pnlBottom and pnlTop, so those two dock first and take
            // full-width strips, and the splitter fills the middle.
            this.Controls.Add(this.spl);

            // Inside each pane the Fill plot is added first, so the side rulers added after it
            // dock first and the plot takes the remaining width.
            this.spl.Panel1.Controls.Add(pnlPlot);
            this.spl.Panel1.Controls.Add(pnlLeft);
            this.spl.Panel1.Controls.Add(pnlRight);

            // The phase pane repeats the magnitude pane's layout, with the second set of panels.
            this.spl.Panel2.Controls.Add(pnlPlot2);
            this.spl.Panel2.Controls.Add(pnlLeft2);
            this.spl.Panel2.Controls.Add(pnlRight2);

            // The shared rulers frame both panes: the top one sits above magnitude and the bottom
            // one below phase.
            this.Controls.Add(pnlBottom);
            this.Controls.Add(pnlTop);

            pEventUpdate = new SimpleEvent(OnUpdate);
            pEventStyle = new SimpleEvent(this.OnEventStyle);
            pEventStatus = new SimpleEvent(this.OnEventStatus);

            Bode.DrawStyle.EventStyle += pEventStyle;
            Bode.EventConfig += pEventUpdate;
            Bode.EventStatus += pEventStatus;

            OnEventStyle();
            OnEventStatus();
            // As in the time view, OnUpdate runs twice here because OnEventStatus also calls it.
            OnUpdate();
        }

        /// <summary>
        /// A status change from OOBode triggers a full refresh of both panes.
        /// </summary>
        protected void OnEventStatus()
        {
            OnUpdate();
        }

        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }

        /// <summary>
        /// Adapter for the phase plot area, forwarding to the three-argument DrawPlot2.
        /// </summary>
        protected void DrawPlot2(Graphics g, Size s)
        {
            DrawPlot2(g, s.Width, s.Height);
        }

        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }

        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }

        /// <summary>
        /// The adapters for the phase pane's rulers have the same shape as the magnitude ones,
        /// forwarding to DrawLeft2 and DrawRight2.
        /// </summary>
        protected void DrawLeft2(Graphics g, Size s)
        {
            DrawLeft2(g, s.Width, s.Height);
        }

        protected void DrawRight2(Graphics g, Size s)
        {
            DrawRight2(g, s.Width, s.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The removals are grouped in the same three blocks as the constructor's
                    // subscriptions: magnitude pane, phase pane, then the shared rulers.
                    pnlPlot.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlPlot.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlPlot.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlLeft.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlLeft.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlLeft.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlRight.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlRight.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlRight.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);

                    pnlPlot2.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlPlot2.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlPlot2.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlLeft2.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlLeft2.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlLeft2.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlRight2.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlRight2.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlRight2.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);

                    pnlBottom.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlBottom.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlBottom.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlTop.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlTop.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlTop.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    Bode.DrawStyle.EventStyle -= pEventStyle;
                    Bode.EventConfig -= pEventUpdate;
                    Bode.EventStatus -= pEventStatus;
                }
                finally
                {
                    // Base disposal runs even if an unsubscription throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path leaves event lists untouched and only disposes the base.
                base.Dispose(false);
            }
        }
    }

    public partial class UCBodePlotRX : OODock
    {
        public OOBode Bode;
        /// <summary>
        /// Push pins are attached to the plot area, and their two menu items are placed in the
        /// options drop-down.
        /// </summary>
        public OOPushPins pushPins;
        /// <summary>
        /// A small tool strip docked inside the top ruler holds the options button.
        /// </summary>
        protected ToolStrip tstrip;
        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventStyle;
        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        protected PnlPlot pnlTop;
        protected PnlPlot pnlBottom;
        protected Label lblSts;

        protected double dX;
        protected double dY;
        protected double ddX;
        protected double ddY;

        protected ToolTip tip;

        protected PnlSolid[] rgpnlHL;
        protected ToolTip[] rgTipHL;
        protected ToolStripDropDownButton splBtn;

        /// <summary>
        /// Each combo is built from one OOBode impedance setting and placed in its own column of
        /// the settings row.
        /// </summary>
        protected OOCboLbl cboMode;
        protected OOCboLbl cboInput;
        protected OOCboLbl cboRes;
        protected OOCboLbl cboScaleR;
        protected OOCboLbl cboScaleX;
        /// <summary>
        /// tlp lays out the five combos in one row, and tlpp is the 24-pixel strip that hosts it
        /// above the plot.
        /// </summary>
        protected TableLayoutPanel2 tlp;
        protected Panel tlpp;
        protected double ddrag;

        /// <summary>
        /// Unlike the other two views, this one adds a settings row and an options menu before the
        /// plot panels, and it routes four OOBode events to one update handler.
        /// </summary>
        public UCBodePlotRX(OOBode Bode) : base(null, "Impedance")
        {
            this.Bode = Bode;

            // The host panel fixes the row height at 24 pixels, and tlp fills it.
            tlpp = new Panel();
            tlpp.Dock = DockStyle.Top;
            tlpp.Visible = true;
            tlpp.Height = 24;

            // tlp gets a 700-pixel maximum width; at that width the five equal columns would be
            // 140 pixels each.
            tlp = new TableLayoutPanel2();
            tlpp.Controls.Add(tlp);
            tlp.Dock = DockStyle.Fill;
            tlp.MaximumSize = new Size(700, 100);
            tlp.Height = 24;
            // All five columns get the same 10 percent style, so they share the row width equally.
            tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));

            // Each OOCboLbl receives its OOBode setting, the shared DrawStyle and 1-pixel padding.
            cboMode = new OOCboLbl(Bode.ImpMode, Bode.DrawStyle, new Padding(1));
            tlp.Controls.Add(cboMode, 0, 0);
            cboInput = new OOCboLbl(Bode.ImpVI, Bode.DrawStyle, new Padding(1));
            tlp.Controls.Add(cboInput, 1, 0);
            cboRes = new OOCboLbl(Bode.ImpR, Bode.DrawStyle, new Padding(1));
            tlp.Controls.Add(cboRes, 2, 0);
            // In column order, X scale comes before R scale, which differs from the order of the
            // field declarations.
            cboScaleX = new OOCboLbl(Bode.ImpScaleX, Bode.DrawStyle, new Padding(1));
            tlp.Controls.Add(cboScaleX, 3, 0);
            cboScaleR = new OOCboLbl(Bode.ImpScaleR, Bode.DrawStyle, new Padding(1));
            tlp.Controls.Add(cboScaleR, 4, 0);

            pnlPlot = new PnlPlot(DrawPlot, Bode.DrawStyle);
            pnlTop = new PnlPlot(DrawTop, Bode.DrawStyle);
            pnlBottom = new PnlPlot(DrawBottom, Bode.DrawStyle);
            pnlLeft = new PnlPlot(DrawLeft, Bode.DrawStyle);
            pnlRight = new PnlPlot(DrawRight, Bode.DrawStyle);

            Utils.Helper.Add(pnlLeft, "bode.plot.rx");
            Utils.Helper.Add(pnlRight, "bode.plot.rx");
            Utils.Helper.Add(pnlBottom, "bode.plot.rx");
            Utils.Helper.Add(pnlTop, "bode.plot.rx");
            Utils.Helper.Add(pnlPlot, "bode.plot.rx");

            // The layout matches the time view except for the right ruler's width.
            pnlPlot.Dock = DockStyle.Fill;
            pnlLeft.Dock = DockStyle.Left;
            pnlLeft.Size = new Size(Utils.WRuler, 20);
            pnlRight.Dock = DockStyle.Right;
            pnlRight.Size = new Size(20, 20);

            // This later assignment wins, so the right ruler is Utils.WRuler wide like the left
            // one rather than 20 pixels.
            pnlRight.Size = new Size(Utils.WRuler, 20);

            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Size = new Size(20, 22 * Utils.dpi / 96);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Size = new Size(20, 22 * Utils.dpi / 96);
            // With zero padding, the tool strip docked inside pnlTop can sit flush against its
            // right edge.
            pnlTop.Padding = new Padding(0, 0, 0, 0);

            //event processing
            pnlPlot.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlPlot.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlPlot.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlLeft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlRight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            pnlTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            pnlTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            pnlTop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);

            // The move cursors signal the drag direction: horizontal over the top and bottom
            // rulers and vertical over the side rulers.
            pnlPlot.Cursor = Cursors.Arrow;
            pnlTop.Cursor = Cursors.NoMoveHoriz;
            pnlBottom.Cursor = Cursors.NoMoveHoriz;
            pnlLeft.Cursor = Cursors.NoMoveVert;
            pnlRight.Cursor = Cursors.NoMoveVert;

            // With AutoSize on and a right dock, the strip takes only the width its flow-laid-out
            // items need inside pnlTop.
            this.tstrip = new ToolStrip();
            this.tstrip.Padding = Padding.Empty;
            this.tstrip.Margin = Padding.Empty;
            this.tstrip.Dock = DockStyle.Right;
            this.tstrip.AutoSize = true;
            this.tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            this.tstrip.Cursor = Cursors.Arrow;

            pnlTop.Controls.Add(this.tstrip);

            // A new ContextMenuStrip is assigned to mnuContext and used as the options button's
            // drop-down, so items added to it appear under that button.
            this.mnuContext = new ContextMenuStrip();
            this.splBtn = new System.Windows.Forms.ToolStripDropDownButton(Utils.imgList["Options"]);
            this.tstrip.Items.Add(this.splBtn);
            this.splBtn.Padding = Padding.Empty;
            this.splBtn.Margin = Padding.Empty;
            this.splBtn.DropDown = this.mnuContext;

            // OOPushPins is created here, before its two menu items are added to the drop-down.
            pushPins = new OOPushPins(pnlPlot, Bode.DrawStyle);
            this.mnuContext.Items.Add(pushPins.mnuPushPin);
            this.mnuContext.Items.Add(pushPins.mnuPushPinDel);

            // tlpp is added last, so it docks first and sits above pnlTop, which then takes the
            // next full-width strip.
            this.Controls.Add(pnlPlot);
            this.Controls.Add(pnlLeft);
            this.Controls.Add(pnlRight);
            this.Controls.Add(pnlBottom);
            this.Controls.Add(pnlTop);
            this.Controls.Add(tlpp);

            // This view has no separate status handler; status changes go straight to OnUpdate.
            pEventUpdate = new SimpleEvent(OnUpdate);
            pEventStyle = new SimpleEvent(this.OnEventStyle);
            Bode.DrawStyle.EventStyle += pEventStyle;
            Bode.EventConfig += pEventUpdate;
            // A single update delegate is attached to four OOBode events, so a change to the
            // configuration, status, the item named HL or the impedance settings each redraws the
            // view.
            Bode.EventStatus += pEventUpdate;
            Bode.EventHL += pEventUpdate;
            Bode.EventImp += pEventUpdate;

            // Unlike the other views, OnUpdate runs only once during construction.
            OnEventStyle();
            OnUpdate();
        }

        /// <summary>
        /// Adapter for the impedance plot area; the ruler adapters below have the same shape.
        /// </summary>
        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }

        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }

        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }

        /// <summary>
        /// Removes the OOBode subscriptions and the mouse subscriptions on the child panels, then
        /// always runs base disposal through the finally block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    pnlPlot.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlPlot.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlPlot.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlLeft.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlLeft.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlLeft.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlRight.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlRight.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlRight.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlBottom.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlBottom.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlBottom.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    pnlTop.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.MouseMove);
                    pnlTop.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.MouseDown);
                    pnlTop.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.MouseUp);
                    Bode.DrawStyle.EventStyle -= pEventStyle;
                    Bode.EventConfig -= pEventUpdate;
                    // Because the one delegate was added to four separate events, each needs its
                    // own removal.
                    Bode.EventStatus -= pEventUpdate;
                    Bode.EventHL -= pEventUpdate;
                    Bode.EventImp -= pEventUpdate;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // No event removal happens on the finalizer path.
                base.Dispose(false);
            }
        }
    }
}
