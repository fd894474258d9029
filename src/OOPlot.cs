/*
 * Builds the dockable scope windows: OODock gives a dock a name, a window menu item and a
 * persistence entry, and OODock1 ties a dock to one OOScopeView by choosing a view mode and
 * subscribing to channel and view events. OONotes shows the channels' notes text, and OOPlot puts
 * together a plot area, four ruler panels, a tool strip with a context menu, and for some
 * configurations a digital side panel, cursors and hot-track highlights. Change events from the
 * channels reach OOPlot through the OODock1 handlers, which call the abstract OnUpdate to redraw.
 * Mouse events from every panel go to the same MouseMove, MouseDown and MouseUp handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    // ***********************************************************************
    // OODock
    // ***********************************************************************
    public abstract partial class OODock : UCDock2
    {
        /// <summary>
        /// Set from the configuration name given to the constructor, so it matches the string that
        /// chooses each dock's layout.
        /// </summary>
        public String Name;	    // for menu item and persistence
        public ToolStripMenuItem mnuPersistence;
        /// <summary>
        /// Window menu item handed in by the owner; subclasses can change it.
        /// </summary>
        protected ToolStripMenuItem mnuW;

        // ********************************************************************
        public OODock(ToolStripMenuItem mnuW, String szCfg)
            : base(szCfg)
        {
            this.mnuW = mnuW;
            this.Name = szCfg;
        }

        /// <summary>
        /// When disposing, DisposeMembers runs first; base.Dispose sits in finally so base cleanup
        /// still happens if DisposeMembers throws. The finalizer path (fDisposing false) goes
        /// straight to the base.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    DisposeMembers();
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }

    // ***********************************************************************
    // OODock1
    // Floating dock with one OOScopeView channel list
    // ***********************************************************************
    public abstract partial class OODock1 : OODock
    {
        /// <summary>
        /// Can be null, in which case the constructor returns before any event is attached and
        /// ViewMode is left unset.
        /// </summary>
        public OOScopeView pView;	// channel view
        public OOScopeViewMode ViewMode;
        /// <summary>
        /// The handlers are kept as fields so the very delegate instances that are attached can
        /// later be removed with -=.
        /// </summary>
        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventConfig;
        protected SimpleEvent pEventSelection;
        protected SimpleEvent pEventVisible;
        protected SimpleEvent pEventColor;

        // ********************************************************************
        public OODock1(OOScopeView pView, ToolStripMenuItem mnuW, String szCfg)
            : base(mnuW, szCfg)
        {
            this.pView = pView;
            if (pView == null)
                return;
            // A top-level view follows the visible range unless this is the "Zoom" dock; every
            // other case follows the selection.
            if (pView.Top && szCfg != "Zoom")
                ViewMode = pView.ViewVisible;
            else
                ViewMode = pView.ViewSelection;
            // events
            pEventSelection = OnUpdateSelection;
            pEventVisible = OnUpdateVisible;
            pEventUpdate = OnUpdate;
            pEventColor = OnEventColor;
            pEventConfig = OnEventConfig;
            // pEventUpdate serves the full-view, data, plot and order events, and pEventColor
            // serves both the style and the color events, so each of these leads to the same
            // handler.
            pView.pChannels.EventConfig += pEventConfig;
            pView.ViewSelection.ViewOn.EventView += pEventSelection;
            pView.ViewVisible.ViewOn.EventView += pEventVisible;
            pView.ViewFull.ViewOn.EventView += pEventUpdate;
            pView.pChannels.DrawStyle.EventStyle += pEventColor;
            pView.pChannels.EventColor += pEventColor;
            pView.pChannels.EventData += pEventUpdate;
            pView.pChannels.EventPlot += pEventUpdate;
            pView.pChannels.EventOrder += pEventUpdate;
        }

        // **********************************************************************
        protected virtual void OnUpdateSelection()
        {
            // Only acts when this dock follows the selection; configuration is applied before the
            // redraw so OnUpdate draws with the new settings.
            if (ViewMode == pView.ViewSelection)
            {
                OnEventConfig();
                OnUpdate();
            }
        }

        // **********************************************************************
        protected virtual void OnUpdateVisible()
        {
            // Visible-range changes only need a redraw, and only for a dock that follows the
            // visible view.
            if (ViewMode == pView.ViewVisible)
            {
                OnUpdate();
            }
        }

        // **********************************************************************
        protected virtual void OnEventColor()
        {
        }

        // **********************************************************************
        protected virtual void OnEventConfig()
        {
        }

        /// <summary>
        /// Called for every data, plot, order and full-view change and from the two view handlers
        /// above; each concrete dock redraws here.
        /// </summary>
        protected abstract void OnUpdate();

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    DisposeMembers();
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }

    // ***********************************************************************
    // OONotes
    // Notes
    // ***********************************************************************
    public partial class OONotes : OODock
    {
        /// <summary>
        /// Holds the notes text, loaded once from the channels when the dock is built.
        /// </summary>
        public TextBox txt;
        protected OOScopeView pView;

        public OONotes(OOScopeView pView, ToolStripMenuItem mnuW)
            : base(mnuW, "Notes")
        {
            this.pView = pView;
            this.Size = new System.Drawing.Size(200, 200);
            txt = new TextBox();
            txt.Dock = DockStyle.Fill;
            txt.Multiline = true;
            txt.ScrollBars = ScrollBars.Vertical;
            txt.BackColor = SystemColors.Info;
            // The text is set before TextChanged is attached, so loading the stored notes does not
            // run OnEventTextChanged.
            txt.Text = pView.pChannels.SzNotes;
            txt.TextChanged += OnEventTextChanged;
            // MaxLength limits what the user can type; text set from code, like the stored notes
            // above, is not cut to it.
            txt.MaxLength = 1024;
            this.Controls.Add(txt);
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    DisposeMembers();
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }

    // ***********************************************************************
    // OOPlot
    // Plot dock
    // ***********************************************************************
    public partial class OOPlot : OODock1
    {
        /// <summary>
        /// Drawn through DrawPlot; the edge panels below hold the rulers and are drawn through the
        /// Draw* callbacks.
        /// </summary>
        public PnlPlot pnlPlot;		// main plot
        public PnlPlot pnlLeft;		// ticks and labels
        public PnlPlot pnlRight;	// ticks and labels
        public PnlPlot pnlTop;		// ticks and labels
        public PnlPlot pnlBottom;	// ticks and labels
        public ToolStrip tstrip;            // tool strip
        public ToolStripDropDownButton splBtn;  // right side tool strip button
        public UCDigDoc pnlAna;             // digital analog side panel
        public OOScopeControl Ctrl;		// ctrl
        /// <summary>
        /// Four rulers, made only for "Main" and "Zoom"; entries 0 and 1 are the bottom pair, 2 and
        /// 3 the right pair.
        /// </summary>
        public OOCursor[] rgCursor;         // cursor rulers
        protected double dX, dY, idX, idY;
        protected double ddX, ddY, ddS;
        protected int fsHV;	                // and nFrameScrollFlag
        protected ToolStripMenuItem chkHotTrack;
        /// <summary>
        /// Eight highlight panels, which caps how many ViewMode highlights DoHL can show at once.
        /// </summary>
        protected PnlSolid[] rgpnlHL;   // array of hot track panels
        protected ToolTip[] rgTipHL;    // tooltips
        protected static double gridX = 60;
        protected static double gridY = 40;
        protected SplitContainer splInt;
        protected Timer tmrHL;
        protected LockHL lockHL;      // lock HL
        protected OOPushPins pushPins; // push pins
        protected static int timeoutHL = 20000;
        protected int countHL;         // time in msec
        protected Point pHL;          // mouse position for ShowPointsX (ms)
        protected bool fContextPlot;   // plot context menu
        protected double pRulerPos, pRulerId; // ruler for time and magnetic field

        // **********************************************************************
        public OOPlot(OOScopeView pView, ToolStripMenuItem mnuW, String szCfg)
            : base(pView, mnuW, szCfg)
        {
            // The constructor needs a non-null pView, because it reads pView.pChannels directly.
            this.Size = new Size(300, 300);
            // Plot Panel
            pnlPlot = new PnlPlot(DrawPlot, pView.pChannels.DrawStyle, true);
            pnlLeft = new PnlPlot(DrawLeft, pView.pChannels.DrawStyle);
            pnlRight = new PnlPlot(DrawRight, pView.pChannels.DrawStyle);
            pnlTop = new PnlPlot(DrawTop, pView.pChannels.DrawStyle);
            pnlBottom = new PnlPlot(DrawBottom, pView.pChannels.DrawStyle);
            // pnlPlot is added before the edge panels; WinForms lays out docked controls from the
            // last added backward, so the Fill panel gets only the space the edges leave.
            pnlPlot.Dock = DockStyle.Fill;
            pnlLeft.Dock = DockStyle.Left;
            pnlRight.Dock = DockStyle.Right;
            pnlTop.Dock = DockStyle.Top;
            pnlBottom.Dock = DockStyle.Bottom;
            pnlPlot.Size = new System.Drawing.Size(20, 20);
            pnlLeft.Size = new System.Drawing.Size(Utils.WRuler, 20);
            // Edge sizes scale 22 pixels at 96 dpi by the screen dpi with integer division, e.g.
            // 144 dpi gives 144 * 22 / 96 = 33 pixels.
            pnlRight.Size = new System.Drawing.Size(Utils.dpi * 22 / 96, 20);
            pnlBottom.Size = new System.Drawing.Size(20, Utils.dpi * 22 / 96);
            pnlTop.Size = new System.Drawing.Size(20, Utils.dpi * 22 / 96);
            // tool strip
            tstrip = new ToolStrip();
            splBtn = new ToolStripDropDownButton(Utils.imgList["Options"]);
            mnuContext = new ContextMenuStrip();
            mnuContext.Closing += mnuContext_Closing;
            mnuContext.Opening += mnuContext_Opening;
            mnuPersistence = new ToolStripMenuItem("Persistence");
            tstrip.Padding = Padding.Empty;
            tstrip.Margin = Padding.Empty;
            tstrip.Dock = DockStyle.Right;
            tstrip.Items.Add(splBtn);
            tstrip.AutoSize = true;
            tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            tstrip.Cursor = Cursors.Hand;
            // tool strip buttons
            splBtn.Padding = Padding.Empty;
            splBtn.Margin = Padding.Empty;
            // The options button opens the same context menu that collects the persistence,
            // hot-track and push-pin items.
            splBtn.DropDown = mnuContext;
            pnlTop.Controls.Add(tstrip);
            // context menu
            mnuContext.Name = "View Options";
            mnuPersistence.CheckOnClick = true;
            mnuPersistence.CheckedChanged += mnuPersistence_CheckedChanged;
            mnuContext.Items.Add(mnuPersistence);
            // events
            pnlPlot.MouseMove += MouseMove;
            pnlPlot.MouseDown += MouseDown;
            pnlPlot.MouseUp += MouseUp;
            pnlLeft.MouseMove += MouseMove;
            pnlLeft.MouseDown += MouseDown;
            pnlLeft.MouseUp += MouseUp;
            pnlRight.MouseMove += MouseMove;
            pnlRight.MouseDown += MouseDown;
            pnlRight.MouseUp += MouseUp;
            pnlBottom.MouseMove += MouseMove;
            pnlBottom.MouseDown += MouseDown;
            pnlBottom.MouseUp += MouseUp;
            pnlTop.MouseMove += MouseMove;
            pnlTop.MouseDown += MouseDown;
            pnlTop.MouseUp += MouseUp;
            // "Main" and "Zoom" put the plot and its top, left and right rulers in the upper half
            // of a horizontal splitter and the digital panel in the lower half, with the bottom
            // ruler outside the splitter so it stays under both.
            if (szCfg == "Main" || szCfg == "Zoom")
            {
                splInt = new SplitContainer();
                splInt.Dock = DockStyle.Fill;
                splInt.Orientation = Orientation.Horizontal;
                splInt.Panel1.Controls.Add(pnlPlot);
                splInt.Panel1.Controls.Add(pnlLeft);
                splInt.Panel1.Controls.Add(pnlTop);
                splInt.Panel1.Controls.Add(pnlRight);
                this.Controls.Add(splInt);
                // Built from the view mode chosen by the base constructor, so that choice must
                // already be made here.
                pnlAna = new UCDigDoc(null, null, pView.pChannels, ViewMode.ViewOn.viewDig);
                splInt.Panel2.Controls.Add(pnlAna);
                this.Controls.Add(pnlBottom);
            }
            else
            {
                this.Controls.Add(pnlPlot);
                this.Controls.Add(pnlLeft);
                this.Controls.Add(pnlRight);
                this.Controls.Add(pnlTop);
                this.Controls.Add(pnlBottom);
            }
            // Hot tracking is set up only for "Main", "Zoom" and "Spectrum"; in other docks
            // chkHotTrack, tmrHL, lockHL, rgpnlHL and rgTipHL stay null.
            if (szCfg == "Main" || szCfg == "Zoom" || szCfg == "Spectrum")
            {
                // hot track
                tmrHL = new Timer();
                // Fires OnTimerHL every 200 ms while the timer runs.
                tmrHL.Interval = 200;
                tmrHL.Tick += new EventHandler(OnTimerHL);
                lockHL = new LockHL();
                if (szCfg == "Main")
                    tstrip.Items.Add(splBtn);
                chkHotTrack = new ToolStripMenuItem("HotTrack");
                chkHotTrack.CheckOnClick = true;
                chkHotTrack.ToolTipText = "Enable/Disable HotTrack";
                chkHotTrack.CheckedChanged +=
                    new EventHandler(OnHotTrackCheckedChanged);
                mnuContext.Items.Add(chkHotTrack);
                // cursors
                if (pnlAna != null)
                {
                    rgCursor = new OOCursor[4];
                    SimpleEventObject pEventRuler = new SimpleEventObject(DoRuler);
                    SimpleEventObject pEventRulerClick = new SimpleEventObject(DoRulerClick);
                    // Each ruler is given both plot panels and the ruler panel it sits on; the
                    // horizontal pair goes on pnlBottom, the vertical pair on pnlRight.
                    rgCursor[0] = new OOCursor(pnlPlot, pnlAna.pnlPlot, pnlBottom, pView.pChannels.DrawStyle, 1, false, "osc.cursor.x");
                    rgCursor[1] = new OOCursor(pnlPlot, pnlAna.pnlPlot, pnlBottom, pView.pChannels.DrawStyle, 2, false, "osc.cursor.x");
                    rgCursor[2] = new OOCursor(pnlPlot, pnlAna.pnlPlot, pnlRight, pView.pChannels.DrawStyle, 1, true, "osc.cursor.y");
                    rgCursor[3] = new OOCursor(pnlPlot, pnlAna.pnlPlot, pnlRight, pView.pChannels.DrawStyle, 2, true, "osc.cursor.y");
                    // rulerPair
                    rgCursor[0].rulerPair = rgCursor[1];
                    rgCursor[1].rulerPair = rgCursor[0];
                    rgCursor[2].rulerPair = rgCursor[3];
                    rgCursor[3].rulerPair = rgCursor[2];
                    // The digital panel shares this same array, so a ruler moved on either side is
                    // the same object.
                    pnlAna.rgCursor = rgCursor;
                    for (int i = 0; i < rgCursor.Length; i++)
                    {
                        if (i < 2)
                            pnlBottom.Controls.Add(rgCursor[i]);
                        else
                            pnlRight.Controls.Add(rgCursor[i]);
                        // All four rulers report through the same two handlers, which receive the
                        // ruler as the event object.
                        rgCursor[i].EventMove += pEventRuler;
                        rgCursor[i].EventClick += pEventRulerClick;
                    }
                    // Mouse events on the digital plot go to the same handlers as the main panels.
                    pnlAna.pnlPlot.MouseMove += MouseMove;
                    pnlAna.pnlPlot.MouseDown += MouseDown;
                    pnlAna.pnlPlot.MouseUp += MouseUp;
                }
                // hot track panels
                rgpnlHL = new PnlSolid[8];
                for (int i = 0; i < rgpnlHL.Length; i++)
                {
                    rgpnlHL[i] = new PnlSolid();
                    rgpnlHL[i].Visible = false;
                }
                // The highlight panels start hidden and are placed inside pnlPlot, so DoHL
                // positions them in pnlPlot coordinates.
                pnlPlot.Controls.AddRange(rgpnlHL);
                // hot track tool tips
                rgTipHL = new ToolTip[16];
                for (int i = 0; i < rgTipHL.Length; i++)
                    rgTipHL[i] = new ToolTip();
            }
            // pushpin context menu
            pushPins = new OOPushPins(pnlPlot, pView.pChannels.DrawStyle);
            mnuContext.Items.Add(pushPins.mnuPushPin);
            mnuContext.Items.Add(pushPins.mnuPushPinDel);
        }

        // **********************************************************************
        public virtual void SaveSettings(AppSettings cfg, String szKey)
        {
            // Each group is written only if this configuration built it; keys are szKey plus a
            // fixed suffix, e.g. ".ruler0" to ".ruler3" for the four rulers.
            if (chkHotTrack != null)
            {
                cfg.Set(szKey + ".hottrack", chkHotTrack.Checked);
            }
            if (rgCursor != null)
            {
                for (int i = 0; i < rgCursor.Length; i++)
                    cfg.Set(szKey + ".ruler" + i, rgCursor[i].dPos);
            }
            if (splInt != null)
            {
                // Stored as a fraction of the splitter height so it carries over to other window
                // sizes, e.g. a distance of 150 in a 300-pixel splitter is saved as 0.5.
                cfg.Set(szKey + ".splitter.digital", (double)splInt.SplitterDistance / splInt.Height);
            }
            pushPins.SaveSettings(cfg, szKey + ".pushpin");
            if (pnlAna != null)
            {
                pnlAna.SaveSettings(cfg, szKey + ".ana");
            }
        }

        // **********************************************************************
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The digital panel layout is redone after the base has resized the dock.
            DoAnaLayout();
        }

        // **********************************************************************
        protected virtual void DrawTop(Graphics g, int w, int h)
        {
        }

        // **********************************************************************
        protected virtual void DrawBottom(Graphics g, int w, int h)
        {
        }

        // **********************************************************************
        protected virtual void DrawLeft(Graphics g, int w, int h)
        {
        }

        // **********************************************************************
        protected virtual void DrawRight(Graphics g, int w, int h)
        {
        }

        // *********************************************************************
        protected virtual void MouseMove(Object o, int x, int y)
        {
            // Any mouse move over a panel may drag the view.
            DoDragView(o, x, y);
        }

        // **********************************************************************
        private double HotTrackX(OOScopeChannelView pc, double x1, double x2, double y, int limit)
        {
            double x = 0.5 * (x1 + x2);
            double x11, x22;
            int w, h;
            h = pnlPlot.Height;
            w = pnlPlot.Width;
            int c1 = 0, c2 = 0, cx, i;
            double oldx1, oldx2; // recoreded values of x1 and x2 in case of crossing
            oldx1 = x11 = x1; oldx2 = x22 = x2;
            // Prevent possibility of infinite loop!
            for (i = 0; i < 100; i++)
            {
                if (Math.Abs(pc.YAtX(x, w, h) - y) < 1)
                    break;
                // Whichever end is farther from y is the one moved, so the bracket narrows toward
                // the side that is closer.
                if (Math.Abs(pc.YAtX(x1, w, h) - y) > Math.Abs(pc.YAtX(x2, w, h) - y))
                {
                    oldx1 = x11; x11 = x1; x1 = .1 * (9 * x1 + 1 * x2); c1++; c2 = 0;
                }
                else
                {
                    oldx2 = x22; x22 = x2; x2 = .1 * (1 * x1 + 9 * x2); c2++; c1 = 0;
                }
                if (c1 > 10)
                {
                    x2 = oldx2; c1 = 0; // crossing, reset
                }
                if (c2 > 10)
                {
                    x1 = oldx1; c2 = 0; // crossing, reset
                }
                x = 0.5 * (x1 + x2);
            }
            double yy;
            yy = pc.YAtX(x, w, h);
            if (Math.Abs(yy - y) > limit)
                x = -1;

            return x;
        }

        // **********************************************************************
        protected void ShowPointsX(double x, int yMouse, String szy)
        {
            // Shortcut to the five-argument overload with fixed false and true flags.
            ShowPointsX(x, yMouse, szy, false, true);
        }

        // **********************************************************************
        protected void DoHL()
        {
            // Does nothing while the dock is hidden or the lock panel is showing; otherwise the
            // old highlights are cleared and the timer restarted before new ones are drawn.
            if (!Visible || (lockHL != null && lockHL.Visible))
                return;
            HideHL();
            StartTimerHL();
            int i;
            int h, w;
            h = pnlPlot.Height;
            w = pnlPlot.Width;
            OODrawStyle ds = pView.pChannels.DrawStyle;
            // At most eight highlights are drawn, one panel each. HLP and HLS give position and
            // size as fractions of the plot, and HLS must have an entry for each HLP index used.
            for (i = 0; i < ViewMode.HLP.Length && i < rgpnlHL.Length; i++)
            {
                // A highlight whose x lies outside 0 to 1 is off the plot and is skipped.
                if (ViewMode.HLP[i].X >= 0 && ViewMode.HLP[i].X <= 1)
                {
                    double x = (double)ViewMode.HLP[i].X * w;
                    double y = (double)ViewMode.HLP[i].Y * h;
                    double wid = (double)ViewMode.HLS[i].Width * w;
                    double hei = (double)ViewMode.HLS[i].Height * h;
                    // A zero width or height becomes one line width, centered on the point, so a
                    // vertical or horizontal line still shows as a thin bar.
                    if (wid == 0)
                    {
                        wid = ds.LineWidth;
                        x -= ds.LineWidth / 2.0;
                    }
                    if (hei == 0)
                    {
                        hei = ds.LineWidth;
                        y -= ds.LineWidth / 2.0;
                    }
                    // A highlight that spans the whole width is inset 10 pixels on each side, e.g.
                    // w = 300 gives x = 10 and width 280; the height case works the same way.
                    if (ViewMode.HLP[i].X == 0 && ViewMode.HLS[i].Width == 1)
                    {
                        x = 10;
                        wid = w - 20;
                    }
                    if (ViewMode.HLP[i].Y == 0 && ViewMode.HLS[i].Height == 1)
                    {
                        y = 10;
                        hei = h - 20;
                    }
                    rgpnlHL[i].Location = new Point((int)x, (int)y);
                    rgpnlHL[i].Size = new Size((int)wid, (int)hei);
                    rgpnlHL[i].Visible = true;
                }
            }
            // Up to 16 tool tips, one for each non-empty text whose x is on the plot; y is clamped
            // to 0 to 1 before scaling, so a tip never goes above or below the panel.
            for (i = 0; i < ViewMode.HLText.Length && i < rgTipHL.Length; i++)
            {
                String tx;
                if (ViewMode.HLText[i] != null && ViewMode.HLText[i] != "" &&
                    ViewMode.HLPoint[i].X >= 0 && ViewMode.HLPoint[i].X <= 1)
                {
                    tx = ViewMode.HLText[i];
                    double hly = ViewMode.HLPoint[i].Y;
                    if (hly < 0) hly = 0;
                    if (hly > 1) hly = 1;
                    hly *= h;
                    // Each tip is shown for 1 ms, activated, then shown again at the same point
                    // for 20000 ms, and the hot-track timer is restarted for each tip shown.
                    rgTipHL[i].Show(tx, pnlPlot,
                        (int)((double)ViewMode.HLPoint[i].X * w), (int)hly, 1);
                    rgTipHL[i].Active = true;
                    rgTipHL[i].Show(tx, pnlPlot,
                        (int)((double)ViewMode.HLPoint[i].X * w), (int)hly, 20000);
                    StartTimerHL();
                }
            }
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    DisposeMembers();
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }
}
