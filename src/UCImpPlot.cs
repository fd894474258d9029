/*
 * Builds the impedance dock: a row of four selectors, five PnlPlot panels that each paint through
 * one Draw method, and an options menu with hot track and push pins. The control has no plot state
 * of its own; every Draw method reads ctrl, and ctrl's config, status and hot-track events, plus
 * its style event, all end in OnUpdate repainting the five panels. Mouse moves hand ctrl a 0..1
 * position through DoHL. IndexHL turns that position into a step, which DrawPlot marks and DrawTop
 * prints. The rulers and the bottom labels use pnlPlot's size so their rows and ticks line up with
 * the grid. Dispose unhooks the handlers from ctrl before releasing the base dock.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The impedance plot that UCImpMagPlot docks: a selector row (quantities, type, series or
    /// parallel, snapshot shown), the two quantities of Conf.Scale over frequency (left and right
    /// ruler), the live sweep and the chosen snapshot, and hot track: the step under the mouse
    /// is marked and its values are shown in the top ruler.
    /// </summary>
    public partial class UCImpPlot : OODock
    {
        /// <summary>
        /// Source of every drawn value and style; set to null in Dispose after its events are
        /// unhooked.
        /// </summary>
        public OOImpedance ctrl;
        public OOPushPins pushPins;
        protected ToolStrip tstrip;
        protected ToolStripDropDownButton splBtn;
        /// <summary>
        /// While unchecked, mouse moves are ignored and the hot-track position is cleared.
        /// </summary>
        protected ToolStripMenuItem chkHotTrack;
        /// <summary>
        /// Each handler is kept as one delegate instance so Dispose can remove exactly what the
        /// constructor added.
        /// </summary>
        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventStyle;
        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        protected PnlPlot pnlTop;
        protected PnlPlot pnlBottom;
        protected OOCboLbl cboMode;
        protected OOCboLbl cboType;
        protected OOCboLbl cboApprox;
        protected OOCboLbl cboShow;
        protected TableLayoutPanel2 tlp;
        protected Panel tlpp;

        public UCImpPlot(OOImpedance ctrl) : base(null, "Impedance")
        {
            // Stays false if any step throws, so the finally block disposes the partly built
            // control.
            bool fSuccess = false;
            try
            {
                this.ctrl = ctrl;

                tlpp = new Panel();
                tlpp.Dock = DockStyle.Top;
                tlpp.Height = 24;
                tlp = new TableLayoutPanel2();
                tlpp.Controls.Add(tlp);
                tlp.Dock = DockStyle.Fill;
                // Caps the selector row at 700 px so the four selectors don't stretch across a
                // wide dock.
                tlp.MaximumSize = new Size(700, 100);
                tlp.Height = 24;
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                // Four equal percent columns, one for each selector added below.
                for (int i = 0; i < 4; i++)
                    tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
                cboMode = new OOCboLbl(ctrl.Conf.ReImMode, ctrl.DrawStyle, new Padding(1));
                tlp.Controls.Add(cboMode, 0, 0);
                cboType = new OOCboLbl(ctrl.Conf.TypeImp, ctrl.DrawStyle, new Padding(1));
                tlp.Controls.Add(cboType, 1, 0);
                cboApprox = new OOCboLbl(ctrl.Conf.Approx, ctrl.DrawStyle, new Padding(1));
                tlp.Controls.Add(cboApprox, 2, 0);
                cboShow = new OOCboLbl(ctrl.Channels, ctrl.DrawStyle, new Padding(1));
                tlp.Controls.Add(cboShow, 3, 0);

                pnlPlot = new PnlPlot(DrawPlot, ctrl.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, ctrl.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, ctrl.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, ctrl.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, ctrl.DrawStyle);
                pnlPlot.Dock = DockStyle.Fill;
                pnlLeft.Dock = DockStyle.Left;
                pnlLeft.Size = new Size(Utils.WRuler, 20);
                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(Utils.WRuler, 20);
                pnlBottom.Dock = DockStyle.Bottom;
                // 22 px at 96 dpi, scaled with the screen; at 144 dpi this gives 33 px.
                pnlBottom.Size = new Size(20, 22 * Utils.dpi / 96);
                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, 22 * Utils.dpi / 96);
                Utils.Helper.Add(pnlPlot, "imp.plot");

                pnlPlot.MouseMove += new MouseEventHandler(this.MouseMove);
                pnlPlot.MouseDown += new MouseEventHandler(this.MouseDown);
                pnlPlot.MouseLeave += new EventHandler(this.MouseLeave);

                tstrip = new ToolStrip();
                tstrip.Padding = Padding.Empty;
                tstrip.Margin = Padding.Empty;
                tstrip.Dock = DockStyle.Right;
                tstrip.AutoSize = true;
                tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
                tstrip.GripStyle = ToolStripGripStyle.Hidden;
                // Docked right inside the top panel, so the options button sits at the right end
                // of the value line.
                pnlTop.Controls.Add(tstrip);
                mnuContext = new ContextMenuStrip();
                splBtn = new ToolStripDropDownButton(Utils.imgList["Options"]);
                splBtn.Padding = Padding.Empty;
                splBtn.Margin = Padding.Empty;
                splBtn.DropDown = mnuContext;
                tstrip.Items.Add(splBtn);
                chkHotTrack = new ToolStripMenuItem("Hot track");
                chkHotTrack.CheckOnClick = true;
                chkHotTrack.Checked = true;
                // -1 means no hot-track position; IndexHL returns -1 whenever ctrl.XHL is
                // negative.
                chkHotTrack.CheckedChanged += delegate { if (!chkHotTrack.Checked) ctrl.DoHL(-1); };
                mnuContext.Items.Add(chkHotTrack);
                pushPins = new OOPushPins(pnlPlot, ctrl.DrawStyle);
                pushPins.pnlPlots[0] = pnlPlot;
                mnuContext.Items.Add(pushPins.mnuPushPin);
                mnuContext.Items.Add(pushPins.mnuPushPinDel);

                // Docking takes the last added control first: the selector row gets the very top
                // and pnlTop sits under it. The bottom and the two side rulers follow, and
                // pnlPlot, added first, fills the rest, so the rulers span exactly the plot's
                // height.
                this.Controls.Add(pnlPlot);
                this.Controls.Add(pnlLeft);
                this.Controls.Add(pnlRight);
                this.Controls.Add(pnlBottom);
                this.Controls.Add(pnlTop);
                this.Controls.Add(tlpp);

                pEventUpdate = new SimpleEvent(OnUpdate);
                pEventStyle = new SimpleEvent(OnEventStyle);
                ctrl.DrawStyle.EventStyle += pEventStyle;
                ctrl.EventConfig += pEventUpdate;
                ctrl.EventStatus += pEventUpdate;
                ctrl.EventHL += pEventUpdate;
                // Applies the current colours once and paints, since no style event has fired yet.
                OnEventStyle();
                fSuccess = true;
            }
            finally
            {
                // Only a failed construction releases the base here; after success the control's
                // own Dispose does it.
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /* ---------------------------------------------------------------- */

        protected void DrawPlot(Graphics g, Size s) { DrawPlot(g, s.Width, s.Height); }
        /// <summary>
        /// These overloads adapt PnlPlot's (Graphics, Size) callback to the width and height that
        /// the drawing code uses.
        /// </summary>
        protected void DrawTop(Graphics g, Size s) { DrawTop(g, s.Width, s.Height); }
        protected void DrawBottom(Graphics g, Size s) { DrawBottom(g, s.Width, s.Height); }
        protected void DrawLeft(Graphics g, Size s) { DrawLeft(g, s.Width, s.Height); }
        protected void DrawRight(Graphics g, Size s) { DrawRight(g, s.Width, s.Height); }

        void OnEventStyle()
        {
            // All panels and the tool strip take the background colour, so the dock reads as one
            // surface.
            Color c = ctrl.DrawBack.color;
            pnlPlot.BackColor = c;
            pnlLeft.BackColor = c;
            pnlRight.BackColor = c;
            pnlTop.BackColor = c;
            pnlBottom.BackColor = c;
            tstrip.BackColor = c;
            OnUpdate();
        }

        void OnUpdate()
        {
            // Panels already disposed are skipped, so an event arriving during teardown does not
            // touch them.
            foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom })
                if (p != null && !p.IsDisposed)
                    p.Update();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// X of step i of c: by frequency across the sweep, or by index in a single-frequency run.
        /// </summary>
        double StepX(OOImpChannel c, int i, int w)
        {
            // In plot mode (a sweep) x follows the step's frequency; otherwise steps are spread
            // evenly by index. Example: five steps and w = 101 put step 2 at 2 * 100 / 4 = 50. A
            // single step sits at 0, which also avoids dividing by zero.
            int n = c.FMP[0].Length;
            if (ctrl.Conf.PlotMode.Checked)
                return ctrl.Conf.Hz2X(c.FMP[0][i], w);
            return (n > 1) ? 1.0 * i * (w - 1) / (n - 1) : 0;
        }

        /// <summary>
        /// The grid: ten rows, and a column at each frequency tick of the bottom ruler.
        /// </summary>
        protected void DrawPlot(Graphics g, int w, int h)
        {
            // Sizes under 2 px leave nothing to draw, and StepX divides by w - 1.
            if (g == null || w < 2 || h < 2)
                return;
            ctrl.DrawStyle.Apply(g);
            g.Clear(ctrl.DrawBack.color);
            Pen pen = ctrl.DrawAxis.pen;
            // Nine inner lines at tenths of the height (h = 200 gives 20, 40 … 180); the border
            // rectangle gives the outer edges.
            for (int i = 1; i < 10; i++)
            {
                float y = (float)(1.0 * h * i / 10);
                g.DrawLine(pen, 0, y, w, y);
            }
            // Ticks is empty in a single-frequency run, so that grid has no vertical lines.
            foreach (double hz in Ticks())
            {
                float x = (float)ctrl.Conf.Hz2X(hz, w);
                g.DrawLine(pen, x, 0, x, h);
            }
            g.DrawRectangle(pen, 0, 0, w - 1, h - 1);

            // The snapshot first, dashed, so the live sweep draws over it.
            for (int j = 1; j >= 0; j--)
            {
                OOImpChannel c = ctrl.GetCh(j);
                // Channels with no frequency array or no measured step are left out.
                if (c == null || c.FMP[0] == null || c.CStep == 0)
                    continue;
                // Only measured steps are drawn, and never more than the array holds.
                int n = Math.Min(c.CStep, c.FMP[0].Length);
                for (int k = 0; k < 2; k++)
                {
                    OOImpScale s = ctrl.Conf.Scale[k];
                    if (s == null || c.Plot[k] == null)
                        continue;
                    PointF[] rgp = new PointF[n];
                    for (int i = 0; i < n; i++)
                    {
                        rgp[i].X = (float)StepX(c, i, w);
                        double y = ctrl.Conf.V2Y(s, c.Plot[k][i], h);
                        // Both NaN and infinite results become float.NaN, so one value marks a
                        // point that has no place on the plot.
                        rgp[i].Y = (double.IsNaN(y) || double.IsInfinity(y)) ? float.NaN : (float)y;
                    }
                    Pen p = s.Draw.pen;
                    if (j == 1)
                    {
                        // The scale's pen is shared with the live sweep, so the dash goes on a
                        // copy; only that copy is disposed below.
                        p = (Pen)p.Clone();
                        p.DashStyle = DashStyle.Dash;
                    }
                    ctrl.DrawStyle.Plot(g, w, h, p, rgp, 0, n, false);
                    if (j == 1)
                        p.Dispose();
                }
            }

            // Hot track: a line at the step under the mouse and a mark on each quantity.
            int iHL = IndexHL(w);
            if (iHL >= 0)
            {
                OOImpChannel c = ctrl.Channel0;
                float x = (float)StepX(c, iHL, w);
                // A vertical line across the whole height at the hot-track step.
                g.DrawLine(ctrl.DrawText.pen, x, 0, x, h);
                for (int k = 0; k < 2; k++)
                {
                    OOImpScale s = ctrl.Conf.Scale[k];
                    double y = ctrl.Conf.V2Y(s, c.Plot[k][iHL], h);
                    // Marks more than one plot height above or below are skipped; with h = 200
                    // only y from -200 to 400 is drawn.
                    if (double.IsNaN(y) || y < -h || y > 2 * h)
                        continue;
                    g.FillEllipse(s.Draw.brush, x - 4, (float)y - 4, 8, 8);
                }
            }
        }

        /// <summary>
        /// The measured step of Channel0 nearest the hot-track position, or -1.
        /// </summary>
        int IndexHL(int w)
        {
            OOImpChannel c = ctrl.Channel0;
            // No hot-track position, no frequency array, no measured step or a width too small to
            // map gives -1.
            if (ctrl.XHL < 0 || c.FMP[0] == null || c.CStep == 0 || w < 2)
                return -1;
            // The 0..1 position is scaled to a pixel the same way StepX places steps; XHL 0.5 with
            // w = 401 gives pixel 200.
            double hz = ctrl.X2Hz(ctrl.XHL * (w - 1), w);
            int i = (int)c.Hz2I(hz, ctrl.XHL);
            // In sweep mode a negative index from Hz2I falls back to the last measured step.
            if (i < 0 && ctrl.Conf.PlotMode.Checked)
                i = c.CStep - 1;
            // Any index outside the measured steps, or past the array length, gives -1.
            if (i < 0 || i >= Math.Min(c.CStep, c.FMP[0].Length))
                return -1;
            // The step left of the mouse may be nearer than the first one at or above it.
            if (i > 0 && Math.Abs(StepX(c, i - 1, w) - ctrl.XHL * (w - 1)) < Math.Abs(StepX(c, i, w) - ctrl.XHL * (w - 1)))
                i--;
            // Example: steps at pixels 100 and 140 with the mouse at 110 give distances 10 and 30,
            // so the step at 100 is returned.
            return i;
        }

        /// <summary>
        /// Frequency ticks: each 1, 2, 5 of every decade on a logarithmic sweep, ten steps on a
        /// linear one, none in a single-frequency run.
        /// </summary>
        System.Collections.Generic.List<double> Ticks()
        {
            System.Collections.Generic.List<double> rg = new System.Collections.Generic.List<double>();
            OOImpConfig cf = ctrl.Conf;
            // A single-frequency run has no frequency axis, so DrawPlot draws no vertical lines
            // and DrawBottom shows one frequency.
            if (!cf.PlotMode.Checked)
                return rg;
            double s = cf.FreqStart.Value, e = cf.FreqStop.Value;
            // Index 0 gives eleven evenly spaced ticks including both ends; 100 Hz to 1100 Hz
            // gives 100, 200 … 1100.
            if (cf.FreqScale.Index == 0)
            {
                for (int i = 0; i <= 10; i++)
                    rg.Add(s + i * (e - s) / 10);
                return rg;
            }
            // Starts at the decade at or below the start frequency. Example: 20 Hz to 20 kHz
            // starts at 10 and keeps 20, 50, 100, 200, 500 … 10000, 20000; 50000 is above the stop
            // and is dropped.
            for (double d = Math.Pow(10, Math.Floor(Math.Log10(s))); d <= e; d *= 10)
                foreach (double m in new double[] { 1, 2, 5 })
                    if (d * m >= s && d * m <= e)
                        rg.Add(d * m);
            return rg;
        }

        protected void DrawBottom(Graphics g, int w, int h)
        {
            g.Clear(ctrl.DrawBack.color);
            Font font = ctrl.DrawStyle.PlotFont;
            // The bottom panel spans the full width under the left ruler, so labels are shifted by
            // the ruler width to line up with the plot.
            int x0 = pnlLeft.Width;
            if (!ctrl.Conf.PlotMode.Checked)
            {
                g.DrawString(Utils.NiceValue2(ctrl.StepHz(0), 3, "Hz"), font, ctrl.DrawText.brush, x0, 2);
                return;
            }
            float xPrev = -1000;
            foreach (double hz in Ticks())
            {
                string sz = Utils.NiceValue2(hz, 3, "Hz");
                SizeF siz = g.MeasureString(sz, font);
                // Each label is centred on its tick, using pnlPlot's width just as DrawPlot does
                // for the grid lines.
                float x = (float)(x0 + ctrl.Conf.Hz2X(hz, pnlPlot.Width) - siz.Width / 2);
                // A label starting less than 4 px after the previous one ends is skipped; if the
                // previous label ends at 120, one starting at 122 is dropped.
                if (x < xPrev + 4)
                    continue;
                g.DrawString(sz, font, ctrl.DrawText.brush, x, 2);
                xPrev = x + siz.Width;
            }
        }

        protected void DrawLeft(Graphics g, int w, int h)
        {
            DrawRuler(g, w, ctrl.Conf.Scale[0], true);
        }

        protected void DrawRight(Graphics g, int w, int h)
        {
            DrawRuler(g, w, ctrl.Conf.Scale[1], false);
        }

        /// <summary>
        /// The values of the ten grid rows in the scale's colour, the scale's name at the top.
        /// </summary>
        void DrawRuler(Graphics g, int w, OOImpScale s, bool fLeft)
        {
            g.Clear(ctrl.DrawBack.color);
            if (s == null)
                return;
            Font font = ctrl.DrawStyle.PlotFont;
            // The plot's height and its offset from the ruler put each label on the matching grid
            // row.
            int h = pnlPlot.Height;
            int y0 = pnlPlot.Top - pnlLeft.Top;
            StringFormat sf = new StringFormat();
            // The left ruler aligns its text against the plot (far side) and the right ruler
            // against its near side.
            sf.Alignment = fLeft ? StringAlignment.Far : StringAlignment.Near;
            // Eleven labels, from the top edge to the bottom edge; the top one shows the scale's
            // name instead of a value.
            for (int i = 0; i <= 10; i++)
            {
                double v = ctrl.Conf.Y2V(s, 1.0 * h * i / 10, h);
                string sz = (i == 0) ? s.Name : ctrl.Conf.V2T(s, v);
                float y = y0 + (float)(1.0 * h * i / 10) - font.Height / 2;
                // Keeps the end labels inside the ruler. With h = 200 and a 12 px font, the top
                // label moves from -6 to 0 and the bottom one from 194 to 188.
                y = Math.Max(y0, Math.Min(y0 + h - font.Height, y));
                g.DrawString(sz, font, s.Draw.brush, new RectangleF(2, y, w - 4, font.Height + 2), sf);
            }
            sf.Dispose();
        }

        /// <summary>
        /// The state, and with hot track the values of the step under the mouse.
        /// </summary>
        protected void DrawTop(Graphics g, int w, int h)
        {
            g.Clear(ctrl.DrawBack.color);
            Font font = ctrl.DrawStyle.PlotFont;
            string sz = ctrl.State.Text;
            // Uses the plot's width so the index matches the step that DrawPlot marks.
            int iHL = IndexHL(pnlPlot.Width);
            OOImpChannel c = ctrl.Channel0;
            if (iHL >= 0)
            {
                // With a hot-track step, the state text is replaced by that step's frequency and
                // both quantities.
                sz = Utils.NiceValue2(c.FMP[0][iHL], 3, "Hz");
                for (int k = 0; k < 2; k++)
                {
                    OOImpScale s = ctrl.Conf.Scale[k];
                    sz += "   " + s.Name + ": " + ctrl.Conf.V2T(s, c.Plot[k][iHL]);
                }
            }
            // Starts at the left ruler's width, level with the plot's left edge.
            g.DrawString(sz, font, ctrl.DrawText.brush, pnlLeft.Width, 2);
        }

        /* ---------------------------------------------------------------- */

        protected void MouseMove(object o, MouseEventArgs e)
        {
            // The mouse x becomes a 0..1 fraction, clamped to the ends; with a 401 px plot, x =
            // 100 gives 0.25. A width of 1 or less is skipped because it would divide by zero.
            if (chkHotTrack.Checked && pnlPlot.Width > 1)
                ctrl.DoHL(Math.Max(0.0, Math.Min(1.0, 1.0 * e.X / (pnlPlot.Width - 1))));
        }

        protected void MouseLeave(object o, EventArgs e)
        {
            ctrl.DoHL(-1);
        }

        protected void MouseDown(object o, MouseEventArgs e)
        {
            // Only the right button opens the menu; other buttons do nothing here.
            if (e.Button != MouseButtons.Right)
                return;
            // The plot menu opens where the mouse is, so an added push pin lands there.
            pushPins.pnlPlot = pnlPlot;
            pushPins.ddX = e.X;
            pushPins.ddY = e.Y;
            // Delete is offered only while at least one push pin exists.
            pushPins.mnuPushPinDel.Enabled = pushPins.PushPinsCount() > 0;
            mnuContext.Show(pnlPlot, e.Location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block releases the base dock even if removing a handler throws.
                try
                {
                    if (ctrl != null)
                    {
                        // The same instances added in the constructor are removed, so ctrl no
                        // longer calls into a disposed control.
                        ctrl.DrawStyle.EventStyle -= pEventStyle;
                        ctrl.EventConfig -= pEventUpdate;
                        ctrl.EventStatus -= pEventUpdate;
                        ctrl.EventHL -= pEventUpdate;
                    }
                    if (pushPins != null)
                        pushPins.Dispose();
                    pushPins = null;
                    ctrl = null;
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
