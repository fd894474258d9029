/*
 * Draws a spectrum analyzer's plots on panels that call back into this code. UCSpectrumPlot builds
 * five docked PnlPlot panels: the plot area, left, bottom and top rulers, and a right margin. It
 * subscribes to Ctrl's configuration, colour, status and highlight events so each change triggers
 * a repaint. A zoom view also gets a FrmSpectrumSelect box whose Pos and Siz, fractions of the
 * main plot, View turns into a scaled full-plot size and an offset that every draw and ruler
 * method shares. UCSpectrumPlotTime draws the captured samples over time in the same way. Each
 * Cleanup undoes the constructor's subscriptions and sets Ctrl to null, after which the draw
 * callbacks do nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// The spectrum plot: the main plot (Index -1, docked as Fill) or a zoom view (Index 0 and up)
    /// that shows the part of the main plot its FrmSpectrumSelect box covers. Traces are drawn
    /// back to front by their order, over a grid of ten frequency and level divisions.
    /// </summary>
    public partial class UCSpectrumPlot {
        public int Index;

        /// <summary>
        /// The base constructor takes the same title text as the one assigned inside the body.
        /// </summary>
        public UCSpectrumPlot(OOSpectrum Ctrl, int Index, Control pnlMain)
          : base(null, Index < 0 ? "Spectrum" : "Zoom " + (Index + 1)) {
            // fSuccess becomes true only after the last step, so if anything throws, the finally
            // block disposes the partly built control instead of leaving it half wired.
            bool fSuccess = false;
            try {
                this.Ctrl = Ctrl;
                this.Index = Index;
                Title = Index < 0 ? "Spectrum" : "Zoom " + (Index + 1);

                // Each panel gets its own draw callback and the shared DrawStyle; only the plot,
                // left and bottom panels are passed to Utils.Helper under "spectrum.plot".
                pnlPlot = new PnlPlot(DrawPlot, Ctrl.Conf.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, Ctrl.Conf.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, Ctrl.Conf.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, Ctrl.Conf.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, Ctrl.Conf.DrawStyle);
                Utils.Helper.Add(pnlPlot, "spectrum.plot");
                Utils.Helper.Add(pnlLeft, "spectrum.plot");
                Utils.Helper.Add(pnlBottom, "spectrum.plot");

                pnlPlot.Dock = DockStyle.Fill;
                pnlLeft.Dock = DockStyle.Left;
                pnlLeft.Size = new Size(Utils.WRuler, 20);
                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(20, 20);
                pnlBottom.Dock = DockStyle.Bottom;
                // The top and bottom strips are 22 pixels at 96 dpi and scale in integer steps,
                // e.g. 144 dpi gives 144 * 22 / 96 = 33 pixels.
                pnlBottom.Size = new Size(20, Utils.dpi * 22 / 96);
                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, Utils.dpi * 22 / 96);

                // All five panels share one set of mouse handlers, which check the sender against
                // pnlPlot themselves.
                foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlBottom, pnlTop }) {
                    p.MouseMove += new MouseEventHandler(MouseMove);
                    p.MouseDown += new MouseEventHandler(MouseDown);
                    p.MouseUp += new MouseEventHandler(MouseUp);
                }
                // Leaving the plot clears the hot-track highlight only while Hot Track is checked;
                // otherwise the timer hides it.
                pnlPlot.MouseLeave += delegate { if (chkHotTrack.Checked) HideHL(); };

                // WinForms docks the last added control first, so pnlTop and pnlBottom take the
                // full width, the side panels fit between them, and the plot fills the rest; this
                // is why DrawBottom shifts its labels right by pnlLeft.Width.
                Controls.Add(pnlPlot);
                Controls.Add(pnlLeft);
                Controls.Add(pnlRight);
                Controls.Add(pnlBottom);
                Controls.Add(pnlTop);

                // CheckOnClick makes the menu item toggle itself; MouseMove and the MouseLeave
                // handler read its Checked state.
                chkHotTrack = new ToolStripMenuItem("Hot Track");
                chkHotTrack.CheckOnClick = true;
                mnuMarker = new ToolStripMenuItem("Markers");
                pnlPlot.ContextMenuStrip = new ContextMenuStrip();
                pnlPlot.ContextMenuStrip.Items.Add(chkHotTrack);
                pushPins = new OOPushPins(pnlPlot, Ctrl.Conf.DrawStyle);
                pnlPlot.ContextMenuStrip.Items.Add(pushPins.mnuPushPin);
                pnlPlot.ContextMenuStrip.Items.Add(pushPins.mnuPushPinDel);

                // highlight rectangles and texts of the measurements
                rgpnlHL = new PnlSolid[8];
                // Eight overlay panels are created hidden as children of the plot; HideHL hides
                // them all again.
                for (int i = 0; i < rgpnlHL.Length; i++) {
                    rgpnlHL[i] = new PnlSolid();
                    rgpnlHL[i].Visible = false;
                    pnlPlot.Controls.Add(rgpnlHL[i]);
                }
                // Animation and fading are off on the four tooltips.
                rgTipHL = new ToolTip[4];
                for (int i = 0; i < rgTipHL.Length; i++) {
                    rgTipHL[i] = new ToolTip();
                    rgTipHL[i].UseAnimation = false;
                    rgTipHL[i].UseFading = false;
                }
                // The timer ticks every 500 ms, and OnTimerHL adds up these ticks to hide the
                // highlight after timeoutHL.
                tmrHL = new System.Windows.Forms.Timer();
                tmrHL.Interval = 500;
                tmrHL.Tick += OnTimerHL;

                // Only zoom views (Index 0 and up) with a main panel get a Selection; on the main
                // plot Selection stays null, so View returns the whole plot and DoDrag does
                // nothing.
                if (Index >= 0 && pnlMain != null) {
                    Selection = new FrmSpectrumSelect(Ctrl, Index, pnlMain);
                    // Moving or resizing the box redraws this view through OnUpdate, and its Close
                    // menu item closes the view.
                    Selection.EventZoom += OnUpdate;
                    Selection.mnuClose.Click += delegate { Close(); };
                    // Mono draws no see-through windows: the box would hide the plot it marks.
                    if (Type.GetType("Mono.Runtime") == null) Selection.Show();
                }

                // The handlers are kept in fields so Cleanup removes exactly these delegates;
                // pEventStyle serves both style and colour changes, and configuration and status
                // changes both just redraw.
                pEventUpdate = OnUpdate;
                pEventStyle = OnEventStyle;
                pEventStatus = OnUpdate;
                pEventHighLight = DoHL;
                Ctrl.Conf.DrawStyle.EventStyle += pEventStyle;
                Ctrl.EventColor += pEventStyle;
                Ctrl.EventConfig += pEventUpdate;
                Ctrl.EventStatus += pEventStatus;
                Ctrl.EventHighLight += pEventHighLight;

                // Runs last because it colours the highlight panels and redraws, which needs every
                // panel and rgpnlHL to exist.
                OnEventStyle();
                fSuccess = true;
            } finally {
                // base.Dispose(true) is called directly, so any Dispose override on this class
                // does not run for a failed construction.
                if (!fSuccess) base.Dispose(true);
            }
        }

        /// <summary>
        /// Applies the configured background and text colours to all five panels, then redraws.
        /// </summary>
        protected void OnEventStyle() {
            Color c = Ctrl.Conf.DrawBack.Color;
            foreach (Control p in new Control[] { pnlPlot, pnlLeft, pnlRight, pnlBottom, pnlTop }) {
                p.BackColor = c;
                p.ForeColor = Ctrl.Conf.DrawText.Color;
            }
            // The highlight overlays use the text colour at alpha 160 of 255, so the traces under
            // them stay partly visible.
            for (int i = 0; i < rgpnlHL.Length; i++) rgpnlHL[i].BackColor = Color.FromArgb(160, Ctrl.Conf.DrawText.Color);
            OnUpdate();
        }

        /* ---- coordinates ---- */

        /// <summary>Full-plot width and height and the offset of the shown part (zoom views show a part).</summary>
        void View(int w, int h, out double W, out double H, out double ox, out double oy) {
            // Example: a 400-pixel zoom view with Siz.Width 0.25 and Pos.X 0.5 gives W = 1600 and
            // ox = 800, so its left edge shows the main plot's midpoint; without a Selection the
            // view is the whole plot at zero offset.
            W = w; H = h; ox = 0; oy = 0;
            if (Selection == null) return;
            W = w / Selection.Siz.Width;
            H = h / Selection.Siz.Height;
            ox = W * Selection.Pos.X;
            oy = H * Selection.Pos.Y;
        }

        /// <summary>Level grid: ten divisions, or one per 10 dB when the range allows.</summary>
        int LevelDivs {
            get {
                // Without a fixed magnitude range the grid always has ten divisions.
                if (!Ctrl.Conf.MagRange.Enabled) return 10;
                double r = Ctrl.Conf.MagRange.Value;
                // Only a whole multiple of 10 dB between 20 and 200 gets one division per 10 dB:
                // 60 gives 6 divisions, while 65 or 250 fall back to 10; the 1e-9 tolerance
                // absorbs rounding in r / 10.
                return (r >= 20 && r <= 200 && Math.Abs(r / 10 - Math.Round(r / 10)) < 1e-9) ? (int)Math.Round(r / 10) : 10;
            }
        }

        /// <summary>Level in display units at the fraction f (0 top, 1 bottom) of the full height.</summary>
        double F2U(double f) {
            OOSpectrumConfig c = Ctrl.Conf;
            // Unit indexes 0 and 1 are scaled linearly from MagTop at the top down to zero at the
            // bottom, e.g. MagTop 2 at f = 0.25 gives 1.5.
            if (c.MagUnits.Index <= 1) return c.MagTop.Value * (1 - f);
            // Other units span MagRange below MagTop, e.g. top -10 with range 100 gives -60 at mid
            // height; f is a full-plot fraction, so zoom callers add the offset first.
            return c.MagTop.Value - f * c.MagRange.Value;
        }

        /* ---- drawing ---- */

        protected void DrawPlot(Graphics g, int w, int h) {
            // Panels under 2 pixels and a control already cleaned up (Ctrl null) draw nothing.
            if (w < 2 || h < 2 || Ctrl == null) return;
            OOSpectrumConfig c = Ctrl.Conf;
            double W, H, ox, oy;
            View(w, h, out W, out H, out ox, out oy);
            g.Clear(c.DrawBack.Color);

            using (Pen pg = c.DrawStyle.DSPen(c.DrawAxis.Color, c.DrawStyle.GridWidth)) {
                pg.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                // A linear scale, or a start frequency of zero or below (which has no logarithm),
                // gets ten even lines across the visible panel, so zoom views show ten divisions
                // of their own width.
                if (c.FreqScale.Index == 0 || c.FreqStart.Value <= 0) {
                    for (int i = 0; i <= 10; i++) {
                        float x = (float)(w * i / 10.0);
                        g.DrawLine(pg, x, 0, x, h);
                    }
                } else {
                    // Log grid: lines at 1 to 9 times each decade from the decade holding
                    // FreqStart; e.g. start 20 and stop 2000 begin at d = 10 and draw 20..90,
                    // 100..900, 1000 and 2000, each placed by Hz2X on the full width W and shifted
                    // by ox.
                    double d = Math.Pow(10, Math.Floor(Math.Log10(c.FreqStart.Value)));
                    for (; d <= c.FreqStop.Value; d *= 10)
                        for (int m = 1; m < 10; m++) {
                            double hz = d * m;
                            if (hz < c.FreqStart.Value || hz > c.FreqStop.Value) continue;
                            float x = (float)(c.Hz2X(hz, W) - ox);
                            g.DrawLine(pg, x, 0, x, h);
                        }
                }
                int n = LevelDivs;
                // n divisions need n + 1 lines, the last one on the bottom edge.
                for (int i = 0; i <= n; i++) {
                    float y = (float)(h * i / (double)n);
                    g.DrawLine(pg, 0, y, w, y);
                }
            }

            // DrawStyle.Apply is called on the Graphics after the grid and before the traces.
            c.DrawStyle.Apply(g);
            string szOver = null;
            // Channels are drawn from the last display order to the first, so ChannelOrder(0) ends
            // up on top.
            for (int o = Ctrl.Channel.Length - 1; o >= 0; o--) {
                OOSpectrumChannel ch = Ctrl.Channel[Ctrl.ChannelOrder(o)];
                // Unchecked or disabled channels, and traces without data or with fewer than two
                // points, are skipped and also left out of the over-range list.
                if (!ch.Checked || !ch.Enabled || ch.DMag == null || ch.NMag < 2) continue;
                PointF[] rg = new PointF[ch.DMag.Length];
                int cnt = 0;
                for (int k = 0; k < ch.DMag.Length; k++) {
                    double x = ch.I2X(k, W) - ox;
                    double y = c.M2Y(ch.DMag[k], H) - oy;
                    // NaN points and infinite x are dropped, so a trace bridges straight across
                    // them; an infinite y is clamped below like any other level.
                    if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x)) continue;
                    // Levels are clamped to about ten view heights above or below, so a very high
                    // or low point still draws as a line running off the edge.
                    if (y > 10 * h + 10) y = 10 * h + 10;
                    if (y < -10 * h - 10) y = -10 * h - 10;
                    // Points more than about ten view widths outside the shown part are dropped,
                    // so a deep zoom draws only points near its window.
                    if (x < -10 * w - 10 || x > 11 * w + 10) continue;
                    rg[cnt++] = new PointF((float)x, (float)y);
                }
                if (cnt > 1) {
                    // DrawLines needs at least two points; the array is trimmed to the points
                    // actually kept.
                    if (cnt != rg.Length) Array.Resize(ref rg, cnt);
                    g.DrawLines(ch.Draw.pen, rg);
                }
                // Names of drawn over-range channels are joined as "A, B".
                if (ch.Over) szOver = (szOver == null ? "" : szOver + ", ") + ch.Name;
            }
            if (szOver != null) {
                // The warning is drawn in red at the plot's top-left corner over the traces.
                using (Brush b = new SolidBrush(Color.Red))
                    g.DrawString("Over range: " + szOver, c.DrawStyle.PlotFont, b, 4, 4);
            }
        }

        protected void DrawTop(Graphics g, int w, int h) {
            if (Ctrl == null) return;
            OOSpectrumConfig c = Ctrl.Conf;
            g.Clear(c.DrawBack.Color);
            // The top line starts with the state text, and the frequency and RBW fields are
            // appended after it.
            string sz = Ctrl.State.Text;
            // the frequency labels as FreqLabel asks: auto follows the mode
            int lbl = c.FreqLabel.Index;
            // FreqLabel 0 means automatic: frequency mode 0 shows center and span (1), any other
            // mode shows start and stop (2); index 3 adds nothing here.
            if (lbl == 0) lbl = c.FreqMode.Index == 0 ? 1 : 2;
            if (lbl == 1)
                sz += "    Center: " + Utils.NiceValue(c.FreqCenter.Value, c.RBW / 10, "Hz") + "    Span: " + Utils.NiceValue(c.FreqSpan.Value, c.RBW / 10, "Hz");
            else if (lbl == 2)
                sz += "    Start: " + Utils.NiceValue(c.FreqStart.Value, c.RBW / 10, "Hz") + "    Stop: " + Utils.NiceValue(c.FreqStop.Value, c.RBW / 10, "Hz");
            // The frequencies above are formatted with a tenth of RBW as NiceValue's second
            // argument, and RBW itself with a hundredth of it.
            sz += "    RBW: " + Utils.NiceValue(c.RBW, c.RBW / 100, "Hz");
            // The text starts at Utils.WRuler, the left ruler's width, so it lines up with the
            // plot's left edge.
            using (Brush b = new SolidBrush(c.DrawText.Color))
                g.DrawString(sz, c.DrawStyle.Font, b, Utils.WRuler, 3);
        }

        protected void DrawBottom(Graphics g, int w, int h) {
            if (Ctrl == null) return;
            OOSpectrumConfig c = Ctrl.Conf;
            g.Clear(c.DrawBack.Color);
            // Frequency labels along the bottom appear only for FreqLabel 3 or automatic (0).
            if (c.FreqLabel.Index != 3 && c.FreqLabel.Index != 0) return;
            double W, H, ox, oy;
            // The bottom panel spans the whole width under the left ruler, so positions come from
            // the plot panel's size and are shifted right by dx.
            int wp = pnlPlot.Width;
            View(wp, pnlPlot.Height, out W, out H, out ox, out oy);
            int dx = pnlLeft.Width;
            // hzStep is a tenth of the visible span, worked out from the full-plot coordinates at
            // both edges of the visible part.
            double hzStep = Math.Abs(c.X2Hz(wp + ox, W) - c.X2Hz(ox, W)) / 10;
            using (Brush b = new SolidBrush(c.DrawText.Color)) {
                // A plot under 450 pixels wide gets labels at divisions 0, 5 and 10; a wider one
                // gets six labels, every second division.
                for (int i = 0; i <= 10; i += wp < 450 ? 5 : 2) {
                    double x = wp * i / 10.0;
                    double hz = c.X2Hz(x + ox, W);
                    // The second NiceValue argument is a hundredth of a division, never below
                    // 1e-6.
                    string sz = Utils.NiceValue(hz, Math.Max(hzStep / 100, 1e-6), "Hz");
                    SizeF s = g.MeasureString(sz, c.DrawStyle.Font);
                    float fx = (float)(dx + x - s.Width / 2);
                    // Labels are clamped inside the panel, so the first and last ones never hang
                    // off the edges.
                    fx = Math.Max(0, Math.Min(w - s.Width, fx));
                    g.DrawString(sz, c.DrawStyle.Font, b, fx, 2);
                }
            }
        }

        protected void DrawLeft(Graphics g, int w, int h) {
            if (Ctrl == null) return;
            OOSpectrumConfig c = Ctrl.Conf;
            g.Clear(c.DrawBack.Color);
            double W, H, ox, oy;
            // The ruler uses the plot's size and zoom, not its own, so its labels match the plot's
            // grid lines.
            View(pnlPlot.Width, pnlPlot.Height, out W, out H, out ox, out oy);
            int n = LevelDivs;
            // every line that has room for its label
            int step = Math.Max(1, (int)Math.Ceiling(c.DrawStyle.Font.Height * 1.3 * n / Math.Max(1.0, pnlPlot.Height)));
            using (Brush b = new SolidBrush(c.DrawText.Color)) {
                for (int i = 0; i <= n; i += step) {
                    double y = pnlPlot.Height * i / (double)n;
                    // y + oy over H turns the ruler position into a full-plot fraction, so zoom
                    // views label their own part of the level range.
                    double u = F2U((y + oy) / H);
                    // A fixed range prints the level rounded to three decimals; otherwise
                    // NiceValue gets a thousandth of MagTop as its second argument, never below
                    // 1e-9.
                    string sz = c.MagRange.Enabled ? Math.Round(u, 3) + " " + c.Units
                        : Utils.NiceValue(u, Math.Max(1e-9, c.MagTop.Value / 1000), c.Units);
                    SizeF s = g.MeasureString(sz, c.DrawStyle.Font);
                    float fy = (float)(y - s.Height / 2);
                    // Labels are kept inside the panel, so the top and bottom ones are not cut in
                    // half.
                    fy = Math.Max(0, Math.Min(h - s.Height, fy));
                    g.DrawString(sz, c.DrawStyle.Font, b, Math.Max(0, w - s.Width - 2), fy);
                }
            }
        }

        /// <summary>
        /// The right panel is only a blank margin in the background colour.
        /// </summary>
        protected void DrawRight(Graphics g, int w, int h) {
            if (Ctrl == null) return;
            g.Clear(Ctrl.Conf.DrawBack.Color);
        }

        /* ---- mouse ---- */

        protected new void MouseMove(object o, MouseEventArgs e) {
            // Any move over the plot first goes to DoDrag, which ignores it unless a left drag
            // began in a zoom view.
            if (o == pnlPlot) DoDrag(e);
            if (o != pnlPlot || chkHotTrack == null || !chkHotTrack.Checked) return;
            // Each move over the plot rebuilds the hot-track highlight: it clears the previous
            // one, calls ShowPointsX with the pointer position and a new empty list, then restarts
            // the hide countdown.
            HideHL();
            ShowPointsX(new BindingList<HT>(), e.X, e.Y);
            StartTimerHL();
        }

        /// <summary>In a zoom view a left drag moves the part shown, as dragging its box on the main plot does.</summary>
        protected new void MouseDown(object o, MouseEventArgs e) {
            // Only a left press on the plot panel starts anything.
            if (o != pnlPlot || e.Button != MouseButtons.Left) return;
            HideHL();
            // Only zoom views record a drag anchor; ddrag and ddrag2 hold the last pointer
            // position.
            if (Selection != null) { ddrag = e.X; ddrag2 = e.Y; }
        }

        protected new void MouseUp(object o, MouseEventArgs e) {
            // A release on any panel ends the drag; a negative ddrag makes DoDrag ignore later
            // moves.
            ddrag = -1; ddrag2 = -1;
        }

        void DoDrag(MouseEventArgs e) {
            // Nothing moves without a zoom box, an active left drag and a plot at least 2 pixels
            // in each direction.
            if (Selection == null || ddrag < 0 || e.Button != MouseButtons.Left || pnlPlot.Width < 2 || pnlPlot.Height < 2) return;
            PointF p = Selection.Pos;
            // The pointer's move since the last event is scaled by the box size over the plot size
            // and subtracted, so the content follows the pointer while the box on the main plot
            // moves the opposite way.
            p.X -= (float)((e.X - ddrag) / pnlPlot.Width * Selection.Siz.Width);
            p.Y -= (float)((e.Y - ddrag2) / pnlPlot.Height * Selection.Siz.Height);
            // The anchor moves to the current point, so each event applies only the latest step.
            ddrag = e.X; ddrag2 = e.Y;
            // The size stays as it is; SetLocSize is given the new position only.
            Selection.SetLocSize(p, Selection.Siz);
        }

        /* ---- highlight ---- */

        protected void HideHL() {
            // Every member is checked for null because this can run during construction
            // (MouseLeave) and after Cleanup has released the timer and tooltips.
            if (rgpnlHL != null)
                for (int i = 0; i < rgpnlHL.Length; i++) rgpnlHL[i].Visible = false;
            if (rgTipHL != null)
                for (int i = 0; i < rgTipHL.Length; i++) { rgTipHL[i].Active = false; rgTipHL[i].Hide(pnlPlot); }
            if (tmrHL != null) tmrHL.Stop();
        }

        protected void StartTimerHL() {
            // Restarting the count at zero means the highlight stays up for timeoutHL after the
            // latest mouse move, not after the first.
            countHL = 0;
            if (tmrHL != null) tmrHL.Start();
        }

        void OnTimerHL(object o, EventArgs e) {
            // Time is counted in whole timer intervals (500 ms), and HideHL also stops the timer.
            countHL += tmrHL.Interval;
            if (countHL >= timeoutHL) HideHL();
        }

        void Cleanup() {
            // Removes the same delegates the constructor added; pEventHighLight is removed here as
            // well.
            if (Ctrl != null) {
                Ctrl.Conf.DrawStyle.EventStyle -= pEventStyle;
                Ctrl.EventColor -= pEventStyle;
                Ctrl.EventConfig -= pEventUpdate;
                Ctrl.EventStatus -= pEventStatus;
                Ctrl.EventHighLight -= pEventHighLight;
            }
            if (tmrHL != null) { tmrHL.Stop(); tmrHL.Dispose(); tmrHL = null; }
            // The zoom box is unsubscribed before it is disposed, so it can no longer call
            // OnUpdate on this view.
            if (Selection != null) { Selection.EventZoom -= OnUpdate; Selection.Dispose(); Selection = null; }
            if (pushPins != null) { pushPins.Dispose(); pushPins = null; }
            for (int i = 0; rgTipHL != null && i < rgTipHL.Length; i++) rgTipHL[i].Dispose();
            rgTipHL = null;
            // Ctrl is set to null last; every draw method returns early on a null Ctrl, so
            // repaints after cleanup draw nothing.
            Ctrl = null;
        }
    }

    /// <summary>The time view: the captured samples of each shown trace over the capture length.</summary>
    public partial class UCSpectrumPlotTime {
        protected void OnUpdate() {
            // Refreshes the plot, the rulers and the top line; the blank right margin is left out.
            if (pnlPlot != null) pnlPlot.Update();
            if (pnlLeft != null) pnlLeft.Update();
            if (pnlBottom != null) pnlBottom.Update();
            if (pnlTop != null) pnlTop.Update();
        }

        /// <summary>
        /// Same colour update as the spectrum view, without highlight overlays.
        /// </summary>
        protected void OnEventStyle() {
            foreach (Control p in new Control[] { pnlPlot, pnlLeft, pnlRight, pnlBottom, pnlTop }) {
                p.BackColor = Ctrl.Conf.DrawBack.Color;
                p.ForeColor = Ctrl.Conf.DrawText.Color;
            }
            OnUpdate();
        }

        /// <summary>The vertical full scale: twice the largest sample of the shown traces, to 1-2-5.</summary>
        double Range {
            get {
                double r = 0;
                for (int i = 0; i < Ctrl.Channel.Length; i++) {
                    OOSpectrumChannel ch = Ctrl.Channel[i];
                    if (!ch.Checked || !ch.Enabled || ch.DTime == null) continue;
                    // Every stored sample of each shown trace counts, up to NTime.
                    for (int k = 0; k < ch.NTime; k++) r = Math.Max(r, Math.Abs(ch.DTime[k]));
                }
                // r is the peak-to-peak full scale centred on zero: the largest magnitude plus 10
                // % headroom, passed through Find125 and doubled; if Find125 gave 1, for example,
                // the plot would span -1 to 1; with no samples the scale is 1.
                return r > 0 ? 2 * Utils.Find125(r * 1.1) : 1;
            }
        }

        /// <summary>The longest capture of the shown traces, in seconds.</summary>
        double Length {
            get {
                double s = 0;
                for (int i = 0; i < Ctrl.Channel.Length; i++) {
                    OOSpectrumChannel ch = Ctrl.Channel[i];
                    // Capture length is sample count over sample rate, e.g. 1000 samples at 10 kHz
                    // give 0.1 s; channels with no rate are ignored, and 0 means nothing to show.
                    if (ch.Checked && ch.Enabled && ch.DTime != null && ch.FreqTime > 0) s = Math.Max(s, ch.NTime / ch.FreqTime);
                }
                return s;
            }
        }

        protected void DrawPlot(Graphics g, int w, int h) {
            if (Ctrl == null || w < 2 || h < 2) return;
            OOSpectrumConfig c = Ctrl.Conf;
            g.Clear(c.DrawBack.Color);
            using (Pen pg = c.DrawStyle.DSPen(c.DrawAxis.Color, c.DrawStyle.GridWidth)) {
                pg.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                // Lines sit at (w - 1) * i / 10, so the last one falls on the last pixel column
                // rather than just outside it.
                for (int i = 0; i <= 10; i++) g.DrawLine(pg, (float)((w - 1) * i / 10.0), 0, (float)((w - 1) * i / 10.0), h);
                for (int i = 0; i <= 10; i++) g.DrawLine(pg, 0, (float)((h - 1) * i / 10.0), w, (float)((h - 1) * i / 10.0));
            }
            c.DrawStyle.Apply(g);
            double r = Range, s = Length;
            // The grid is still drawn when no trace has a length; only the traces are skipped.
            if (s <= 0) return;
            for (int o = Ctrl.Channel.Length - 1; o >= 0; o--) {
                OOSpectrumChannel ch = Ctrl.Channel[Ctrl.ChannelOrder(o)];
                if (!ch.Checked || !ch.Enabled || ch.DTime == null || ch.NTime < 2) continue;
                PointF[] rg = new PointF[ch.NTime];
                for (int k = 0; k < ch.NTime; k++) {
                    // A sample of r / 2 maps to the top row, zero to the middle and -r / 2 to the
                    // bottom row.
                    double y = (0.5 - ch.DTime[k] / r) * (h - 1);
                    // x is the sample's time over the longest capture, so shorter captures end
                    // before the right edge; y is clamped to between one height above and one
                    // below the panel.
                    rg[k] = new PointF((float)(k / ch.FreqTime / s * (w - 1)), (float)Math.Max(-h, Math.Min(2 * h, y)));
                }
                g.DrawLines(ch.Draw.pen, rg);
            }
        }

        protected void DrawTop(Graphics g, int w, int h) {
            g.Clear(Ctrl.Conf.DrawBack.Color);
            using (Brush b = new SolidBrush(Ctrl.Conf.DrawText.Color))
                g.DrawString("Time    " + Utils.NiceValue(Length / 10, Length / 1000 + 1e-12, "s") + "/div", Ctrl.Conf.DrawStyle.Font, b, Utils.WRuler, 3);
        }

        protected void DrawBottom(Graphics g, int w, int h) {
            g.Clear(Ctrl.Conf.DrawBack.Color);
            double s = Length;
            if (s <= 0) return;
            int wp = pnlPlot.Width, dx = pnlLeft.Width;
            using (Brush b = new SolidBrush(Ctrl.Conf.DrawText.Color)) {
                // Labels at the start, middle and end of the capture, shifted right by the left
                // ruler's width because the bottom panel spans it.
                for (int i = 0; i <= 10; i += 5) {
                    string sz = Utils.NiceValue(s * i / 10, s / 100, "s");
                    SizeF sf = g.MeasureString(sz, Ctrl.Conf.DrawStyle.Font);
                    float fx = Math.Max(0, Math.Min(w - sf.Width, (float)(dx + (wp - 1) * i / 10.0 - sf.Width / 2)));
                    g.DrawString(sz, Ctrl.Conf.DrawStyle.Font, b, fx, 2);
                }
            }
        }

        protected void DrawLeft(Graphics g, int w, int h) {
            g.Clear(Ctrl.Conf.DrawBack.Color);
            double r = Range;
            int hp = pnlPlot.Height;
            using (Brush b = new SolidBrush(Ctrl.Conf.DrawText.Color)) {
                // Labels on every second division, from +r / 2 at the top to -r / 2 at the bottom.
                for (int i = 0; i <= 10; i += 2) {
                    string sz = Utils.NiceValue(r / 2 - r * i / 10, r / 1000, "V");
                    SizeF sf = g.MeasureString(sz, Ctrl.Conf.DrawStyle.Font);
                    float fy = Math.Max(0, Math.Min(h - sf.Height, (float)((hp - 1) * i / 10.0 - sf.Height / 2)));
                    g.DrawString(sz, Ctrl.Conf.DrawStyle.Font, b, Math.Max(0, w - sf.Width - 2), fy);
                }
            }
        }

        protected void DrawRight(Graphics g, int w, int h) {
            g.Clear(Ctrl.Conf.DrawBack.Color);
        }

        /// <summary>
        /// The time view reacts to no mouse input; its handlers are empty.
        /// </summary>
        protected new void MouseMove(object o, MouseEventArgs e) {
        }

        protected new void MouseDown(object o, MouseEventArgs e) {
        }

        protected new void MouseUp(object o, MouseEventArgs e) {
        }

        /// <summary>
        /// Like the spectrum view's cleanup, but with no highlight event, timer or zoom box to
        /// release.
        /// </summary>
        void Cleanup() {
            if (Ctrl != null) {
                Ctrl.Conf.DrawStyle.EventStyle -= pEventStyle;
                Ctrl.EventColor -= pEventStyle;
                Ctrl.EventConfig -= pEventUpdate;
                Ctrl.EventStatus -= pEventStatus;
            }
            Ctrl = null;
        }
    }

    public partial class UCSpectrumMeasure {
        /// <summary>
        /// Drops the reference to ucMeasure.
        /// </summary>
        void Cleanup() {
            ucMeasure = null;
        }
    }

    public partial class UCSpectrumPlotMarkers {
        /// <summary>
        /// Drops the reference to ucMarkers.
        /// </summary>
        void Cleanup() {
            ucMarkers = null;
        }
    }
}
