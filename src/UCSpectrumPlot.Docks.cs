/*
 * Implements the dock panels of the spectrum display. The shown part of UCSpectrumPlot keeps
 * channel checkboxes in step with the controller, places highlight rectangles and tooltips from
 * fractional coordinates scaled to the plot panel, and builds hot-track tooltips for a cursor
 * column, mapping through the zoom selection when one is set. UCSpectrumMeasure and
 * UCSpectrumPlotMarkers each wrap one child control and pass settings straight to it.
 * UCSpectrumPlotTime builds a plot panel ringed by four ruler panels, wires the same mouse
 * handlers to all five, subscribes to the controller's style, color, config and status events, and
 * calls the handlers once so the panels start out current.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Instrumentation;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Xml.Serialization;

namespace Instrumentation {
    public partial class UCSpectrumPlot : OODock {
        public OOSpectrum Ctrl;
        public OOPushPins pushPins;
        public ToolStripMenuItem chkHotTrack, mnuMarker;
        public PnlPlot pnlPlot;
        public SimpleEvent pEventHighLight;
        public FrmSpectrumSelect Selection;

        protected ToolStrip tstrip;
        protected SimpleEvent pEventUpdate, pEventStyle, pEventStatus;
        protected SimpleEvent pEventPreset;
        protected PnlPlot pnlLeft, pnlRight, pnlTop, pnlBottom;
        protected TableLayoutPanel2 pnlChannels;
        protected PointF[] rgPoints = null;
        protected Label lblSts;

        protected double dX = 0, dY = 0, ddX = 0, ddY = 0;
        protected ToolTip tip = null;
        /// <summary>
        /// DoHL fills these by index and stops at the shorter of each array and the controller's
        /// matching list.
        /// </summary>
        protected PnlSolid[] rgpnlHL = null;
        protected ToolTip[] rgTipHL = null;
        protected ToolStripDropDownButton splBtn;
        protected LockHL lockHL = null;
        protected System.Windows.Forms.Timer tmrHL = null;

        protected OOCursor[] rgCursor = null;
        private double ddrag = -1, ddrag2 = -1;

        /// <summary>
        /// Static, so every plot instance shares these values.
        /// </summary>
        protected static double gridX = 60, gridY = 40;
        private static int timeoutHL = 20000;
        private int countHL = 0;
        private Point pHL;
        protected double pRulerPos = 5000;
        protected double pRulerId = 0;

        /// <summary>
        /// Each checkbox's TabIndex serves as its channel number, so a checkbox with TabIndex 2
        /// mirrors Ctrl.Channel[2]; other control types in pnlChannels are skipped.
        /// </summary>
        public void OnUpdate() {
            CheckBox chkBox = null;
            int i = 0;
            // The null check sits in the loop condition, so a missing channel panel goes straight
            // to the repaint.
            while (pnlChannels != null && i < pnlChannels.Controls.Count) {
                if (pnlChannels.Controls[i].GetType() != typeof(CheckBox)) {
                    ++i;
                    continue;
                }

                chkBox = (CheckBox)pnlChannels.Controls[i];
                int n = chkBox.TabIndex;

                chkBox.Checked = Ctrl.Channel[n].Checked;
                chkBox.Visible = Ctrl.Channel[n].Enabled;

                ++i;
            }

            // Update makes each existing panel paint its invalidated regions now instead of
            // waiting for the message loop.
            if (pnlPlot != null) pnlPlot.Update();
            if (pnlTop != null) pnlTop.Update();
            if (pnlBottom != null) pnlBottom.Update();
            if (pnlLeft != null) pnlLeft.Update();
            if (pnlRight != null) pnlRight.Update();
        }

        /// <summary>
        /// Adapters from the Size-based paint callback signature to the width and height overloads.
        /// </summary>
        protected void DrawPlot(Graphics g, Size s) { DrawPlot(g, s.Width, s.Height); }
        protected void DrawTop(Graphics g, Size s) { DrawTop(g, s.Width, s.Height); }
        protected void DrawBottom(Graphics g, Size s) { DrawBottom(g, s.Width, s.Height); }
        protected void DrawLeft(Graphics g, Size s) { DrawLeft(g, s.Width, s.Height); }
        protected void DrawRight(Graphics g, Size s) { DrawRight(g, s.Width, s.Height); }

        /// <summary>
        /// Appends two spaces per missing character, so SzFill("ab", 5) adds 6 spaces; a string
        /// already at or over l comes back unchanged.
        /// </summary>
        private string SzFill(string s, int l) {
            int n = l - s.Length;
            for (int i = 0; i < n * 2; ++i)
                s += " ";
            return s;
        }

        /// <summary>
        /// rgHT may already hold entries for other panels; the sorting and merging below treat
        /// entries as neighbours only when they share a panel.
        /// </summary>
        private void ShowPointsX(System.ComponentModel.BindingList<HT> rgHT, double x, int y) {
            int n, i, j;
            double dVal;
            OOSpectrumChannel ch = null;
            double dht = pnlPlot.Height, dwt = pnlPlot.Width;
            double dy;
            HT hOld;

            for (j = 0; j < Ctrl.Channel.Length; j++) {
                ch = Ctrl.Channel[j];
                if (!(ch.Checked && ch.Enabled)) continue;

                dVal = ch.X2M(x, dwt);
                if (Selection != null) {
                    // With a selection, the panel shows a window of the full range: the virtual
                    // width is dwt/Siz.Width and x is shifted by the window's start. For example,
                    // dwt 1000, Pos.X 0.2 and Siz.Width 0.1 give (x + 2000) over 10000, so x = 500
                    // lands at 0.25, the middle of the 0.2 to 0.3 window.
                    dVal = ch.X2M(dwt * Selection.Pos.X / Selection.Siz.Width + x, dwt / Selection.Siz.Width);
                }
                // A channel with no value at this x gets no tooltip.
                if (double.IsNaN(dVal)) continue;
                dy = Ctrl.Conf.M2Y(dVal, dht) ;
                if (Selection != null) {
                    // The same mapping for y: the value is placed on a height of dht/Siz.Height
                    // and then shifted up by the window's top offset.
                    dy = Ctrl.Conf.M2Y(dVal, dht / Selection.Siz.Height) - dht * Selection.Pos.Y / Selection.Siz.Height;
                }
                // Labels count from 1, so Ctrl.Channel[0] appears as "C1".
                rgHT.Add(new HT(pnlPlot, (int)(x + 2), (int)dy, "C" + (j + 1) + ": " + Ctrl.Conf.M2T(dVal)));
            }

            // Starting at index 1, plot-panel entries with y outside 0..dht are removed, and
            // same-panel neighbours out of y order are swapped; each swap restarts the scan from
            // the front, giving a simple bubble sort into ascending y.
            for (i = 1; i < rgHT.Count; ++i) {
                if (rgHT[i].pnl == pnlPlot) {
                    if (rgHT[i].y < 0 || rgHT[i].y > dht) { // check if points are expanded out of area
                        rgHT.RemoveAt(i);
                        --i;
                        continue;
                    }
                }
                if (rgHT[i].pnl == rgHT[i - 1].pnl && rgHT[i].y < rgHT[i - 1].y) {// sort points by y position
                    hOld = rgHT[i];
                    rgHT[i] = rgHT[i - 1];
                    rgHT[i - 1] = hOld;
                    i = 0;
                }
            }

            for (i = 1; i < rgHT.Count; ++i) {
                // An entry whose top lies above the previous entry's y would overlap it, so its
                // text joins the previous tooltip on a new line, n counts the merged lines, and
                // the scan restarts.
                if (rgHT[i].pnl == rgHT[i - 1].pnl && rgHT[i].top < rgHT[i - 1].y) {
                    rgHT[i - 1].txt += Environment.NewLine + rgHT[i].txt;
                    rgHT[i - 1].n++;
                    rgHT.RemoveAt(i);
                    i = 0;
                }
            }

            // At most rgTipHL.Length tooltips are shown and any extra entries are dropped. Each
            // tip is shown for 1 ms, activated, then shown again for 20000 ms at the entry's x and
            // top.
            for (n = 0; n < rgHT.Count && n < rgTipHL.Length; ++n) {
                rgTipHL[n].Show(rgHT[n].txt, rgHT[n].pnl, rgHT[n].x, rgHT[n].top, 1);
                rgTipHL[n].Active = true;
                rgTipHL[n].Show(rgHT[n].txt, rgHT[n].pnl, rgHT[n].x, rgHT[n].top, 20000);
            }
        }

        protected void DoHL() {
            int j, n;
            double dTop;
            double dht, dwt;
            OODrawStyle ds = null;
            double dx, dy, sy, sx;
            string s;

            // Nothing is placed while this control is hidden or while lockHL is visible.
            if (!Visible || (lockHL != null && lockHL.Visible)) {
                return;
            }

            // Old highlights are hidden and the timer is restarted before new ones are placed.
            HideHL();
            StartTimerHL();
            dht = pnlPlot.Height; dwt = pnlPlot.Width;
            ds = Ctrl.Conf.DrawStyle;

            for (j = 0; j < Ctrl.HLP.Length && j < rgpnlHL.Length; ++j) {
                // Positions are fractions of the panel; an X outside 0..1, NaN included, fails
                // this test and that slot is skipped.
                if (!(Ctrl.HLP[j].X >= 0 && Ctrl.HLP[j].X <= 1)) continue;

                dx = Ctrl.HLP[j].X * dwt; dy = Ctrl.HLP[j].Y * dht;
                sx = Ctrl.HLS[j].Width * dwt; sy = Ctrl.HLS[j].Height * dht;

                // A zero width or height becomes a line of the draw style's width, centred by
                // moving back half a width: with LineWidth 2, a vertical line at x 100 becomes a
                // panel from 99 to 101.
                if (sx == 0) { sx = ds.LineWidth; dx -= ds.LineWidth / 2.0; }
                if (sy == 0) { sy = ds.LineWidth; dy -= ds.LineWidth / 2.0; }

                // A highlight spanning the whole axis from 0 is inset 10 pixels on each side, so
                // on a 500-pixel panel it runs from 10 to 490.
                if (Ctrl.HLP[j].X == 0 && Ctrl.HLS[j].Width == 1) { dx = 10; sx = dwt - 20; }
                if (Ctrl.HLP[j].Y == 0 && Ctrl.HLS[j].Height == 1) { dy = 10; sy = dht - 20; }

                Point p = new Point((int)dx, (int)dy);
                rgpnlHL[j].Location = p;
                Size sz = new Size((int)sx, (int)sy);
                rgpnlHL[j].Size = sz;
                rgpnlHL[j].Visible = true;
            }

            for (n = 0; n < Ctrl.HLText.Length && n < rgTipHL.Length; ++n) {
                // Empty text, or an X outside 0..1, skips that tip.
                if (string.IsNullOrEmpty(Ctrl.HLText[n])) continue;
                if (!(Ctrl.HLPoint[n].X >= 0 && Ctrl.HLPoint[n].X <= 1)) continue;
                
                s = Ctrl.HLText[n];

                // Y is clamped to 0..1 before scaling, so a point above or below the plot still
                // gets its tip at the edge.
                dTop = Ctrl.HLPoint[n].Y; if (dTop < 0) dTop = 0; if (dTop > 1) dTop = 1;
                dTop = dTop * dht;

                rgTipHL[n].Show(s, pnlPlot, (int)(Ctrl.HLPoint[n].X * dwt), (int)dTop, 1);
                rgTipHL[n].Active = true;
                rgTipHL[n].Show(s, pnlPlot, (int)(Ctrl.HLPoint[n].X * dwt), (int)dTop, 20000);
                // The timer is restarted for each tip that is shown.
                StartTimerHL();
            }
        }
        /// <summary>
        /// Cleanup runs before the base dispose, which sits in finally so it still happens if
        /// Cleanup throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }

    public partial class UCSpectrumMeasure : OODock {
        public UCSpectrumMeasurements ucMeasure;

        /// <summary>
        /// Wraps one UCSpectrumMeasurements control built from the same controller and plot panel;
        /// if building it throws, the base is disposed before the exception propagates.
        /// </summary>
        public UCSpectrumMeasure(OOSpectrum Ctrl, Control pnlPlot)
          : base(null, "Measurements") {
            bool fCatch = false;
            try {
                ucMeasure = new UCSpectrumMeasurements(Ctrl, pnlPlot);
                Controls.Add(ucMeasure);
                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Settings go straight to the child under the given key and are skipped while no child
        /// exists.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szKey) {
            if (ucMeasure != null) ucMeasure.SaveSettings(cfg, szKey);
        }

        public void LoadSettings(AppSettings cfg, string szKey) {
            if (ucMeasure != null) ucMeasure.LoadSettings(cfg, szKey);
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }

    public partial class UCSpectrumPlotMarkers : OODock {
        public UCSpectrumMarkers ucMarkers;

        /// <summary>
        /// Same shape as UCSpectrumMeasure, wrapping a UCSpectrumMarkers child.
        /// </summary>
        public UCSpectrumPlotMarkers(OOSpectrum Ctrl, Control pnlPlot)
          : base(null, "Markers") {
            bool fCatch = false;
            try {
                ucMarkers = new UCSpectrumMarkers(Ctrl, pnlPlot);
                Controls.Add(ucMarkers);
                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }
		
        public void SaveSettings(AppSettings cfg, string szKey) {
            if (ucMarkers != null) ucMarkers.SaveSettings(cfg, szKey);
        }

        public void LoadSettings(AppSettings cfg, string szKey) {
            if (ucMarkers != null) ucMarkers.LoadSettings(cfg, szKey);
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }

    public partial class UCSpectrumPlotTime : OODock {
        public OOSpectrum Ctrl;
        protected SimpleEvent pEventUpdate, pEventStyle, pEventStatus;
        protected PnlPlot pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom;
        protected Label lblSts;

        protected double dX = 0, dY = 0, ddX = 0, ddY = 0;
        protected ToolTip tip = null;
        protected PnlSolid[] rgpnlHL = null;
        protected ToolTip[] rgTipHL = null;
        protected ToolStripDropDownButton splBtn;
        protected LockHL lockHL = null;
        protected System.Windows.Forms.Timer tmrHL = null;

        public UCSpectrumPlotTime(OOSpectrum Ctrl)
          : base(null, "Time") {
            bool fCatch = false;
            try {
                this.Ctrl = Ctrl;

                // Each panel gets its own paint callback, but all five share the controller's draw
                // style object.
                pnlPlot = new PnlPlot(DrawPlot, Ctrl.Conf.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, Ctrl.Conf.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, Ctrl.Conf.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, Ctrl.Conf.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, Ctrl.Conf.DrawStyle);
                // All five panels register with Utils.Helper under the same "spectrum.time" key.
                Utils.Helper.Add(pnlLeft, "spectrum.time");
                Utils.Helper.Add(pnlRight, "spectrum.time");
                Utils.Helper.Add(pnlBottom, "spectrum.time");
                Utils.Helper.Add(pnlTop, "spectrum.time");
                Utils.Helper.Add(pnlPlot, "spectrum.time");

                pnlPlot.Dock = DockStyle.Fill;

                pnlLeft.Dock = DockStyle.Left;
                // The left ruler's width comes from Utils.WRuler; the right ruler is a fixed 20
                // pixels.
                pnlLeft.Size = new Size(Utils.WRuler, 20);
                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(20, 20);
                pnlBottom.Dock = DockStyle.Bottom;
                // Top and bottom rulers scale 22 pixels by Utils.dpi with integer division: 96 dpi
                // gives 22, and 144 dpi gives 33.
                pnlBottom.Size = new Size(20, Utils.dpi * 22 / 96);

                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, Utils.dpi * 22 / 96);
                pnlTop.Padding = new Padding(0, 0, 0, 0);

                // Every panel shares the same three handlers, so any per-panel behaviour has to
                // come from the sender argument.
                pnlPlot.MouseMove += new MouseEventHandler(MouseMove);
                pnlPlot.MouseDown += new MouseEventHandler(MouseDown);
                pnlPlot.MouseUp += new MouseEventHandler(MouseUp);
                pnlLeft.MouseMove += new MouseEventHandler(MouseMove);
                pnlLeft.MouseDown += new MouseEventHandler(MouseDown);
                pnlLeft.MouseUp += new MouseEventHandler(MouseUp);
                pnlRight.MouseMove += new MouseEventHandler(MouseMove);
                pnlRight.MouseDown += new MouseEventHandler(MouseDown);
                pnlRight.MouseUp += new MouseEventHandler(MouseUp);
                pnlBottom.MouseMove += new MouseEventHandler(MouseMove);
                pnlBottom.MouseDown += new MouseEventHandler(MouseDown);
                pnlBottom.MouseUp += new MouseEventHandler(MouseUp);
                pnlTop.MouseMove += new MouseEventHandler(MouseMove);
                pnlTop.MouseDown += new MouseEventHandler(MouseDown);
                pnlTop.MouseUp += new MouseEventHandler(MouseUp);

                pnlPlot.Cursor = Cursors.Arrow;

                // pnlPlot is added first; WinForms lays out docked controls from the end of the
                // collection backward, so the four edge panels claim their strips and the Fill
                // panel takes the space left over.
                Controls.Add(pnlPlot);
                Controls.Add(pnlLeft);
                Controls.Add(pnlRight);
                Controls.Add(pnlBottom);
                Controls.Add(pnlTop);

                // The delegates are kept in fields so the exact instances attached below can be
                // referred to again, for example to detach them.
                pEventUpdate = OnUpdate;
                pEventStyle = OnEventStyle;
                pEventStatus = OnEventStatus;

                Ctrl.Conf.DrawStyle.EventStyle += pEventStyle;
                Ctrl.EventColor += pEventStyle;
                Ctrl.EventConfig += pEventUpdate;
                Ctrl.EventStatus += pEventStatus;

                // Runs the handlers once so the panels show the current style and status without
                // waiting for an event; OnEventStatus itself calls OnUpdate, so OnUpdate runs
                // twice here.
                OnEventStyle();
                OnEventStatus();
                OnUpdate();

                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// A status change is handled as a full update.
        /// </summary>
        protected void OnEventStatus() {
            OnUpdate();
        }

        protected void DrawPlot(Graphics g, Size s) { DrawPlot(g, s.Width, s.Height); }
        protected void DrawTop(Graphics g, Size s) { DrawTop(g, s.Width, s.Height); }
        protected void DrawBottom(Graphics g, Size s) { DrawBottom(g, s.Width, s.Height); }
        protected void DrawLeft(Graphics g, Size s) { DrawLeft(g, s.Width, s.Height); }
        protected void DrawRight(Graphics g, Size s) { DrawRight(g, s.Width, s.Height); }
        
        /// <summary>
        /// Cleanup runs before the base dispose, which is in finally so it still happens if Cleanup
        /// throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }
}
