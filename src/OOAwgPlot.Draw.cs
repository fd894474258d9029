using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The preview of a wavegen channel: the output computed from the channel's _CFGAWG block over
    /// DisplayStart..DisplayStart+DisplayRange, in volts on the right ruler, and in advanced mode
    /// the AM and FM modulators in percent on the left ruler. The block is read with the raw
    /// offsets that OOAwgControl uses: wait 9, run 25, repeat 33, nodes at 61 (carrier), 114 (FM)
    /// and 167 (AM), each with fEnabled +0, type +4, frequency +5, offset +13, amplitude +21,
    /// phase +29 (cycles), symmetry +37 (fraction), custom count +45 and samples +49.
    /// </summary>
    public partial class OOAwgPlot
    {
        const int NODE_CARRIER = 61;
        const int NODE_FM = 114;
        const int NODE_AM = 167;

        public OOAwgPlot(OOAwgControl Ctrl)
        {
            bool fSuccess = false;
            try
            {
                this.Ctrl = Ctrl;
                this.Dock = DockStyle.Fill;
                tip = new ToolTip();

                pnlPlot = new PnlPlot(DrawPlot, Ctrl.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, Ctrl.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, Ctrl.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, Ctrl.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, Ctrl.DrawStyle);

                pnlPlot.Dock = DockStyle.Fill;
                pnlLeft.Dock = DockStyle.Left;
                pnlLeft.Size = new Size(20, 20);
                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(Utils.WRuler, 20);
                pnlBottom.Dock = DockStyle.Bottom;
                pnlBottom.Size = new Size(20, 20);
                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, 20);

                // The status label sits in the top strip, right of the left ruler.
                lblSts = new Label();
                lblSts.AutoSize = true;
                lblSts.BackColor = Color.Transparent;
                lblSts.Location = new Point(pnlLeft.Width, 0);
                pnlTop.Controls.Add(lblSts);

                PnlPlot[] rgpnl = new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlBottom, pnlTop };
                for (int i = 0; i < rgpnl.Length; i++)
                {
                    rgpnl[i].MouseDown += new MouseEventHandler(MouseDown);
                    rgpnl[i].MouseMove += new MouseEventHandler(MouseMove);
                    rgpnl[i].MouseUp += new MouseEventHandler(MouseUp);
                }
                pnlPlot.Cursor = Cursors.NoMoveHoriz;
                pnlTop.Cursor = Cursors.NoMoveHoriz;
                pnlBottom.Cursor = Cursors.NoMoveHoriz;
                pnlRight.Cursor = Cursors.NoMoveVert;

                TsAwgPlot = new OOTsAwgPlot(Ctrl);
                TsAwgPlot.Dock = DockStyle.Top;
                TsAwgPlot2 = new OOTsAwgPlot2(Ctrl);
                TsAwgPlot2.Dock = DockStyle.Bottom;

                // Docking goes in reverse order of adding: the tool strips first, then the
                // rulers, and the plot fills what is left.
                this.Controls.Add(pnlPlot);
                this.Controls.Add(pnlLeft);
                this.Controls.Add(pnlRight);
                this.Controls.Add(pnlBottom);
                this.Controls.Add(pnlTop);
                this.Controls.Add(TsAwgPlot2);
                this.Controls.Add(TsAwgPlot);

                pEventUpdate = new SimpleEvent(OnUpdate);
                pEventStyle = new SimpleEvent(OnEventStyle);
                pEventStatus = new SimpleEvent(OnEventStatus);
                Ctrl.EventConfigZero += pEventUpdate;
                Ctrl.EventConfig += pEventUpdate;
                Ctrl.EventSelected += pEventUpdate;
                Ctrl.DisplayRange.Event += pEventUpdate;
                Ctrl.DisplayStart.Event += pEventUpdate;
                Ctrl.DisplayVoltRange.Event += pEventUpdate;
                Ctrl.DisplayVoltOffset.Event += pEventUpdate;
                if (Ctrl.DisplayPrcRange != null)
                    Ctrl.DisplayPrcRange.Event += pEventUpdate;
                if (Ctrl.DisplayPrcOffset != null)
                    Ctrl.DisplayPrcOffset.Event += pEventUpdate;
                Ctrl.EventStatus += pEventStatus;
                Ctrl.DrawStyle.EventStyle += pEventStyle;
                Ctrl.DrawBack.EventColor += pEventStyle;

                OnEventStyle();
                OnEventStatus();
                OnUpdate();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        protected void OnEventStyle()
        {
            PnlPlot[] rgpnl = new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlBottom, pnlTop };
            for (int i = 0; i < rgpnl.Length; i++)
            {
                rgpnl[i].BackColor = Ctrl.DrawBack.Color;
                rgpnl[i].Update();
            }
            BackColor = Ctrl.DrawBack.Color;
            if (Ctrl.DrawStyle.Font != null)
                lblSts.Font = Ctrl.DrawStyle.Font;
        }

        protected void Destroy()
        {
            if (Ctrl == null)
                return;
            Ctrl.EventConfigZero -= pEventUpdate;
            Ctrl.EventConfig -= pEventUpdate;
            Ctrl.EventSelected -= pEventUpdate;
            Ctrl.DisplayRange.Event -= pEventUpdate;
            Ctrl.DisplayStart.Event -= pEventUpdate;
            Ctrl.DisplayVoltRange.Event -= pEventUpdate;
            Ctrl.DisplayVoltOffset.Event -= pEventUpdate;
            if (Ctrl.DisplayPrcRange != null)
                Ctrl.DisplayPrcRange.Event -= pEventUpdate;
            if (Ctrl.DisplayPrcOffset != null)
                Ctrl.DisplayPrcOffset.Event -= pEventUpdate;
            Ctrl.EventStatus -= pEventStatus;
            if (Ctrl.DrawStyle != null)
                Ctrl.DrawStyle.EventStyle -= pEventStyle;
            if (Ctrl.DrawBack != null)
                Ctrl.DrawBack.EventColor -= pEventStyle;
            if (tip != null)
                tip.Dispose();
            tip = null;
            Ctrl = null;
        }

        /// <summary>
        /// The top strip: while the player feeds the channel, the fill of the device's play
        /// queue, right aligned (the status label is on the left).
        /// </summary>
        protected void DrawTop(Graphics g, int w, int h)
        {
            if (Ctrl == null || !Ctrl.Running || Ctrl.PlayerBufferSize <= 0)
                return;
            Ctrl.DrawStyle.Apply(g);
            string sz = "Buffer " + (100 * Ctrl.PlayerBufferUsage / Ctrl.PlayerBufferSize) + " %";
            SizeF s = g.MeasureString(sz, Ctrl.DrawStyle.PlotFont);
            g.DrawString(sz, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, w - pnlRight.Width - s.Width, (h - s.Height) / 2);
        }

        /// <summary>
        /// The volt (or ampere, for a current supply) ruler: offset ± range/2.
        /// </summary>
        protected void DrawRight(Graphics g, int w, int h)
        {
            if (Ctrl == null)
                return;
            Ctrl.DrawStyle.Apply(g);
            double top = Ctrl.DisplayVoltOffset.Value + Ctrl.DisplayVoltRange.Value / 2.0;
            double bottom = Ctrl.DisplayVoltOffset.Value - Ctrl.DisplayVoltRange.Value / 2.0;
            g.TranslateTransform(5, 0);
            Utils.DrawRuler(g, 0, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, top, bottom, Ctrl.DisplayVoltRange.Type);
            g.ResetTransform();
        }

        /// <summary>
        /// Grid, then the AM and FM modulators (advanced mode), the carrier and the output, each
        /// when shown. Nothing but the grid is drawn while the channel is not selected or the
        /// preview is off.
        /// </summary>
        protected unsafe void DrawPlot(Graphics g, int w, int h)
        {
            if (Ctrl == null || w < 2 || h < 2)
                return;
            Ctrl.DrawStyle.Apply(g);
            for (int i = 1; i < 10; i++)
            {
                g.DrawLine(Ctrl.DrawAxis.pen3, w * i / 10f, 0, w * i / 10f, h);
                g.DrawLine(Ctrl.DrawAxis.pen3, 0, h * i / 10f, w, h * i / 10f);
            }
            if (!Ctrl.IsPreview.Checked || !Ctrl.Selected || Ctrl.pcfgawg == null)
                return;

            byte* cfg = (byte*)Ctrl.pcfgawg;
            int n = Math.Max(2, Math.Min(4 * w, 8192));
            double t0 = Ctrl.DisplayStart.Value, range = Ctrl.DisplayRange.Value;
            double[] rgOut = new double[n], rgCarrier = new double[n], rgAM = new double[n], rgFM = new double[n];
            Compute(cfg, Ctrl.IdleOutput.Index == 1, t0, range, rgOut, rgCarrier, rgAM, rgFM);

            bool fMod = Ctrl.Mode.Index != 0 && Ctrl.DisplayPrcRange != null;
            if (fMod)
            {
                double top = Ctrl.DisplayPrcRange.Value - Ctrl.DisplayPrcOffset.Value;
                double bottom = -Ctrl.DisplayPrcRange.Value - Ctrl.DisplayPrcOffset.Value;
                if (Ctrl.ShowAM && *(int*)(cfg + NODE_AM) != 0)
                    Plot(g, Ctrl.DrawAM.pen, rgAM, 100.0, top, bottom, w, h);
                if (Ctrl.ShowFM && *(int*)(cfg + NODE_FM) != 0)
                    Plot(g, Ctrl.DrawFM.pen, rgFM, 100.0, top, bottom, w, h);
            }
            double vtop = Ctrl.DisplayVoltOffset.Value + Ctrl.DisplayVoltRange.Value / 2.0;
            double vbottom = Ctrl.DisplayVoltOffset.Value - Ctrl.DisplayVoltRange.Value / 2.0;
            if (fMod && Ctrl.ShowCarrier)
                Plot(g, Ctrl.DrawCarrier.pen, rgCarrier, 1.0, vtop, vbottom, w, h);
            if (Ctrl.ShowOutput || !fMod)
                Plot(g, Ctrl.DrawOutput.pen, rgOut, 1.0, vtop, vbottom, w, h);
        }

        static void Plot(Graphics g, Pen pen, double[] rg, double scale, double top, double bottom, int w, int h)
        {
            if (top == bottom)
                return;
            PointF[] rgpt = new PointF[rg.Length];
            for (int i = 0; i < rg.Length; i++)
            {
                double y = (top - rg[i] * scale) / (top - bottom) * h;
                // keeps GDI+ away from huge coordinates
                if (y < -4 * h) y = -4 * h;
                if (y > 5 * h) y = 5 * h;
                rgpt[i] = new PointF((float)(1.0 * i * (w - 1) / (rg.Length - 1)), (float)y);
            }
            g.DrawLines(pen, rgpt);
        }

        /// <summary>
        /// Fills the output in volts, the carrier alone and the AM and FM modulators (as
        /// fractions) for rg.Length instants spread over t0..t0+range. The channel repeats Wait
        /// then Run (Repeat times, 0 = forever; Run 0 = continuous); outside a run the output is
        /// the idle level: the carrier offset, or with fInitial the output at the start of a run.
        /// Each run starts the phases again.
        /// </summary>
        public static unsafe void Compute(byte* cfg, bool fInitial, double t0, double range, double[] rgOut, double[] rgCarrier, double[] rgAM, double[] rgFM)
        {
            int n = rgOut.Length;
            double wait = *(double*)(cfg + 9);
            double run = *(double*)(cfg + 25);
            int repeat = *(int*)(cfg + 33);
            byte* pc = cfg + NODE_CARRIER;
            bool fCarrier = *(int*)pc != 0;
            double fc = *(double*)(pc + 5), oc = *(double*)(pc + 13), ac = *(double*)(pc + 21);
            double idle = fCarrier ? oc : 0.0;
            if (fInitial && fCarrier)
                idle = oc + ac * (1.0 + Modulation(cfg + NODE_AM, 0)) * Shape(pc, *(double*)(pc + 29), 0);

            Random rnd = new Random(1);
            double tRun = double.NaN;   // local time of the previous instant, to integrate FM
            double phase = 0;           // carrier phase in cycles since the start of the run
            for (int i = 0; i < n; i++)
            {
                double t = t0 + range * i / (n - 1);
                double tl = double.NaN; // local time within the run, NaN while idle
                if (t >= wait)
                {
                    if (run <= 0)
                        tl = t - wait;
                    else
                    {
                        double k = Math.Floor(t / (wait + run));
                        double tc = t - k * (wait + run);
                        if ((repeat == 0 || k < repeat) && tc >= wait)
                            tl = tc - wait;
                    }
                }
                rgAM[i] = Modulation(cfg + NODE_AM, double.IsNaN(tl) ? 0 : tl);
                rgFM[i] = Modulation(cfg + NODE_FM, double.IsNaN(tl) ? 0 : tl);
                if (double.IsNaN(tl) || !fCarrier)
                {
                    rgOut[i] = rgCarrier[i] = idle;
                    tRun = double.NaN;
                    continue;
                }
                // The FM node changes the carrier frequency to f (1 + m). Its phase is the
                // integral of that, summed from the start of the run, or from the previous instant
                // when it lies in the same run.
                if (double.IsNaN(tRun) || tl < tRun)
                {
                    phase = Integrate(cfg, fc, 0, tl);
                }
                else
                {
                    phase += Integrate(cfg, fc, tRun, tl);
                }
                tRun = tl;
                double shape = Shape(pc, phase + *(double*)(pc + 29), tl, rnd);
                rgCarrier[i] = oc + ac * Shape(pc, fc * tl + *(double*)(pc + 29), tl, rnd);
                rgOut[i] = oc + ac * (1.0 + rgAM[i]) * shape;
            }
        }

        /// <summary>
        /// Carrier cycles between ta and tb: f (tb - ta) without FM, otherwise the sum of f (1 + m)
        /// over at most 20000 steps.
        /// </summary>
        static unsafe double Integrate(byte* cfg, double f, double ta, double tb)
        {
            if (*(int*)(cfg + NODE_FM) == 0 || tb <= ta)
                return f * (tb - ta);
            double fm = Math.Max(Math.Abs(*(double*)(cfg + NODE_FM + 5)), Math.Abs(f));
            int k = (int)Math.Min(20000, Math.Max(1, Math.Ceiling((tb - ta) * fm * 32)));
            double dt = (tb - ta) / k, sum = 0;
            for (int j = 0; j < k; j++)
                sum += f * (1.0 + Modulation(cfg + NODE_FM, ta + (j + 0.5) * dt)) * dt;
            return sum;
        }

        /// <summary>
        /// A modulator's value at local time t: offset + amplitude shape, both as fractions of the
        /// carrier. 0 when the node is off.
        /// </summary>
        static unsafe double Modulation(byte* node, double t)
        {
            if (*(int*)node == 0)
                return 0.0;
            double f = *(double*)(node + 5);
            return *(double*)(node + 13) + *(double*)(node + 21) * Shape(node, f * t + *(double*)(node + 29), t);
        }

        static unsafe double Shape(byte* node, double x, double t)
        {
            return Shape(node, x, t, null);
        }

        /// <summary>
        /// The node's shape at x cycles, -1..1, as the device makes it. The symmetry s is the
        /// share of the period spent in the first half: the positive half of a sine, the high part
        /// of a square, the rise of a triangle (which starts at 0 rising). The ramps ignore it.
        /// For Sine-Power s (-1..1) is the power: |sin|^(10^-s). Custom reads the node's samples
        /// across the period, the player one sample per period. Noise needs rnd (0 without it);
        /// the scope inputs give 0 here.
        /// </summary>
        public static unsafe double Shape(byte* node, double x, double t, Random rnd)
        {
            byte type = node[4];
            double sym = *(double*)(node + 37);
            double s = Math.Min(0.999, Math.Max(0.001, sym));
            double f = x - Math.Floor(x);
            switch (type)
            {
                case 1: // Sine
                    return f < s ? Math.Sin(Math.PI * f / s) : -Math.Sin(Math.PI * (f - s) / (1 - s));
                case 2: // Square
                    return f < s ? 1.0 : -1.0;
                case 3: // Triangle
                    return Triangle(f, s);
                case 4: // Ramp-Up
                    return -1.0 + 2.0 * f;
                case 5: // Ramp-Down
                    return 1.0 - 2.0 * f;
                case 6: // Noise
                    return rnd != null ? 2.0 * rnd.NextDouble() - 1.0 : 0.0;
                case 7: // Trapezium: the triangle doubled and clipped
                    return Math.Max(-1.0, Math.Min(1.0, 2.0 * Triangle(f, s)));
                case 8: // Sine-Power
                    {
                        double d = Math.Sin(2 * Math.PI * f);
                        return Math.Sign(d) * Math.Pow(Math.Abs(d), Math.Pow(10, -Math.Max(-1.0, Math.Min(1.0, sym))));
                    }
                case 30: // Custom
                case 31: // Player
                    {
                        int c = *(int*)(node + 45);
                        double* pd = (double*)(long)*(uint*)(node + 49);
                        if (c <= 0 || pd == null)
                            return 0.0;
                        if (type == 30)
                            return pd[Math.Min(c - 1, (int)(f * c))];
                        long i = (long)Math.Floor(x) % c;
                        return pd[i < 0 ? i + c : i];
                    }
                default: // DC and the scope inputs
                    return 0.0;
            }
        }

        static double Triangle(double f, double s)
        {
            double g = f + s / 2;
            g -= Math.Floor(g);
            return g < s ? -1.0 + 2.0 * g / s : 1.0 - 2.0 * (g - s) / (1.0 - s);
        }
    }
}
