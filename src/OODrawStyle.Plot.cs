using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
    public partial class OODrawStyle
    {
        /// <summary>
        /// The style of the models built without a window (script mode): they have no drawing
        /// style, so their DrawStyle equals this.
        /// </summary>
        public static readonly OODrawStyle Solid = null;

        /// <summary>
        /// The colour that text and frames are drawn in; black on the light themes.
        /// </summary>
        public Color ColorBlack = Color.Black;

        /// <summary>
        /// Defaults before LoadSettings: the font set of the "other instruments" branch, a line
        /// width of 1 picked from 1..5, and the Balanced optimization.
        /// </summary>
        private void Init(string szCfg)
        {
            this.szCfg = szCfg;
            this.pEvent = new SimpleEvent(this.RaiseEventStyle);

            this.oLineWidth = new OOValue(TValueStyle.Full, TPresetStep.Step1, "", null, "1");
            this.oLineWidth.Name = "LineWidth";
            this.oLineWidth.Precision = 0.5;
            this.oLineWidth.MinMax(1, 5, 1);
            this.oLineWidth.ValueUser = 1;
            this.oLineWidth.Value = 1;
            this.oLineWidth.Event += this.pEvent;

            this.iFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular);
            this.iPlotFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            this.FontBold = new Font(this.iFont, FontStyle.Bold);
            this.PlotFontBold = new Font(this.iPlotFont, FontStyle.Bold);
            this.PlotFontNotBold = new Font(this.iPlotFont, FontStyle.Regular);

            this.iTransparency = 0.1;
            this.iZoomTransparency = 0.5;
            this.iPersistence = 10;
            this.iGridWidth = 1;
            this.iPlotStyle = TPlotStyle.Curve;
            this.iDigPlotStyle = TDigPlotStyle.Ramp;
            this.iXYDots = true;
            this.iNoisePlotStyle = TNoisePlotStyle.Band;
            this.PushPinAutoSize = true;
            this.PushPinAutoHide = false;
            this.path = new GraphicsPath();
            this.Optimization = TDrawOpt.Balanced;
        }

        /// <summary>
        /// Makes the shared point arrays hold at least c points; they only grow.
        /// </summary>
        public void Points(int c)
        {
            if (c < 1)
                c = 1;
            if (this.rgp != null && this.rgp.Length >= c)
                return;
            this.rgp = new PointF[c];
            this.rgp1 = new PointF[c];
            this.rgp2 = new PointF[c];
            this.rgpi = new Point[c];
        }

        /// <summary>
        /// Draws the first range points of rgp, filled in by the caller. sx is the distance in
        /// pixels between samples: once samples are 8 pixels or more apart each one is marked.
        /// </summary>
        public PointF[] PlotAnalog(Graphics g, Pen pen, SolidBrush brush, int range, double sx, bool fsecond)
        {
            if (this.rgp == null)
                return null;
            if (range > this.rgp.Length)
                range = this.rgp.Length;
            return this.Plot(g, 0, 0, pen, this.rgp, 0, range, this.PlotStyle, sx >= 8, fsecond, false, true);
        }

        /// <summary>
        /// Draws rgPoints[start .. start + range) in the given style. Curve falls back to lines
        /// unless fcurve is set; fflat draws steps (each sample held until the next); cross marks
        /// each sample; fsecond draws a secondary trace with a dashed line. When w and h are given,
        /// points are kept within a margin of one plot size around the plot, since GDI+ fails on
        /// far-away coordinates.
        /// </summary>
        public PointF[] Plot(Graphics g, double w, double h, Pen pen, PointF[] rgPoints, int start, int range, TPlotStyle fPlotStyle, bool cross, bool fsecond, bool fflat, bool fcurve)
        {
            if (g == null || pen == null || rgPoints == null)
                return rgPoints;
            if (start < 0)
                start = 0;
            if (start + range > rgPoints.Length)
                range = rgPoints.Length - start;
            if (range <= 0)
                return rgPoints;

            PointF[] rg = new PointF[fflat ? 2 * range - 1 : range];
            float yMin = (h > 0) ? (float)-h : -1e6f, yMax = (h > 0) ? (float)(2 * h) : 1e6f;
            float xMin = (w > 0) ? (float)-w : -1e6f, xMax = (w > 0) ? (float)(2 * w) : 1e6f;
            int j = 0;
            for (int i = 0; i < range; i++)
            {
                PointF p = rgPoints[start + i];
                if (float.IsNaN(p.Y))
                    p.Y = (j > 0) ? rg[j - 1].Y : 0;
                p.X = Math.Max(xMin, Math.Min(xMax, p.X));
                p.Y = Math.Max(yMin, Math.Min(yMax, p.Y));
                if (fflat && j > 0)
                {
                    rg[j] = new PointF(p.X, rg[j - 1].Y);
                    j++;
                }
                rg[j++] = p;
            }

            DashStyle dsOld = pen.DashStyle;
            if (fsecond)
                pen.DashStyle = DashStyle.Dash;
            try
            {
                if (fPlotStyle == TPlotStyle.Dots || rg.Length == 1)
                {
                    using (SolidBrush br = new SolidBrush(pen.Color))
                    {
                        float r = Math.Max(1f, pen.Width);
                        for (int i = 0; i < range; i++)
                        {
                            PointF p = rg[fflat ? 2 * i : i];
                            g.FillRectangle(br, p.X - r / 2, p.Y - r / 2, r, r);
                        }
                    }
                }
                else if (fPlotStyle == TPlotStyle.Curve && fcurve && !fflat && rg.Length > 2)
                    g.DrawCurve(pen, rg, (float)CurveTension);
                else
                    g.DrawLines(pen, rg);

                if (cross)
                {
                    float r = 2 + pen.Width;
                    for (int i = 0; i < range; i++)
                    {
                        PointF p = rg[fflat ? 2 * i : i];
                        g.DrawLine(pen, p.X - r, p.Y, p.X + r, p.Y);
                        g.DrawLine(pen, p.X, p.Y - r, p.X, p.Y + r);
                    }
                }
            }
            finally
            {
                pen.DashStyle = dsOld;
            }
            return rgPoints;
        }

        /// <summary>
        /// Draws the band between the minimum and maximum traces: filled with brush in the Band
        /// noise style, as two lines in the Line style.
        /// </summary>
        public void PlotMinMax(Graphics g, double w, double h, Pen pen, SolidBrush brush, PointF[] rgMin, PointF[] rgMax, int range, bool cross, bool fsecond)
        {
            if (g == null || rgMin == null || rgMax == null)
                return;
            range = Math.Min(range, Math.Min(rgMin.Length, rgMax.Length));
            if (range < 2)
                return;

            if (this.NoisePlotStyle == TNoisePlotStyle.Band && brush != null)
            {
                float yMin = (h > 0) ? (float)-h : -1e6f, yMax = (h > 0) ? (float)(2 * h) : 1e6f;
                PointF[] rg = new PointF[2 * range];
                for (int i = 0; i < range; i++)
                {
                    rg[i] = rgMax[i];
                    rg[2 * range - 1 - i] = rgMin[i];
                }
                for (int i = 0; i < rg.Length; i++)
                {
                    if (float.IsNaN(rg[i].Y))
                        rg[i].Y = 0;
                    rg[i].Y = Math.Max(yMin, Math.Min(yMax, rg[i].Y));
                }
                g.FillPolygon(brush, rg);
                if (pen != null)
                    g.DrawPolygon(pen, rg);
            }
            else if (pen != null)
            {
                this.Plot(g, w, h, pen, rgMin, 0, range, TPlotStyle.Lines, cross, fsecond, false, false);
                this.Plot(g, w, h, pen, rgMax, 0, range, TPlotStyle.Lines, cross, fsecond, false, false);
            }
        }

        private void DisposeManaged()
        {
            if (this.oLineWidth != null)
            {
                this.oLineWidth.Event -= this.pEvent;
                this.oLineWidth.Dispose();
                this.oLineWidth = null;
            }
            if (this.path != null)
            {
                this.path.Dispose();
                this.path = null;
            }
            this.EventStyle = null;
        }
    }
}
