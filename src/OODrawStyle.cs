/*
 * Holds the drawing settings for one plot view and turns them into GDI+ objects and Graphics
 * state. It creates pens and brushes, copies the rendering-quality fields onto a Graphics through
 * Apply, and hands curve plotting to fuller Plot overloads that the shorter ones fill in with
 * defaults. Most property setters clamp their input and then raise EventStyle so listeners can
 * redraw. SaveSettings and LoadSettings store these values in an AppSettings store under keys
 * built from a prefix, and LoadSettings picks its per-view defaults from that prefix.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
    public partial class OODrawStyle: IDisposable
    {
        public event SimpleEvent EventStyle;

        /// <summary>
        /// Copies the delegate to a local first, so a handler that unsubscribes between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void RaiseEventStyle()
        {
            SimpleEvent handler = this.EventStyle;
            if (handler != null)
                handler();
        }

        public OODrawStyle(string szCfg)
        {
            this.Init(szCfg);
        }

        public OODrawStyle()
        {
            this.Init("");
        }

        /// <summary>
        /// Returns a new Pen on each call, so the caller owns it and must dispose it; the Bevel
        /// join stops sharp corners on steep curve segments from spiking out as long miter points.
        /// </summary>
        public System.Drawing.Pen DSPen(System.Drawing.Color c, double w)
        {
            Pen pen = new System.Drawing.Pen(c, (float)w);

            pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;

            return pen;
        }
        /// <summary>
        /// Uses the current LineWidth, which is read from oLineWidth.Value.
        /// </summary>
        public Pen DSPen(Color c)
        {
            Pen pen = DSPen(c, this.LineWidth);
            return pen;
        }
        /// <summary>
        /// A new brush on each call, which the caller must dispose.
        /// </summary>
        public System.Drawing.SolidBrush DSBrush(Color c)
        {
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(c);

            return brush;
        }

        public bool ZenlatraFeatures
        {
            get
            {
                return this.iZenlatraFeature;
            }
            set
            {
                this.iZenlatraFeature = value;
                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Clamped to 0..0.7, so a value of 1.2 is stored as 0.7; an opaque-to-invisible range is
        /// never reached, which keeps Alpha at 76 or more.
        /// </summary>
        public double Transparency
        {
            get
            {
                return this.iTransparency;
            }
            set
            {
                if (value < 0)
                    value = 0;
                if (value > 0.7)
                    value = 0.7;
                this.iTransparency = value;
                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Clamped to 0.3..0.8 before storing, and the event is raised even when the value is
        /// unchanged.
        /// </summary>
        public double ZoomTransparency
        {
            get
            {
                return this.iZoomTransparency;
            }
            set
            {
                if (value < 0.3)
                    value = 0.3;
                if (value > 0.8)
                    value = 0.8;
                this.iZoomTransparency = value;
                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Derived from Transparency with truncation: 0.1 gives (1 - 0.1) * 255 = 229.5, which
        /// becomes 229, and the upper clamp of 0.7 gives 76.
        /// </summary>
        public int Alpha
        {
            get
            {
                return (int)((1 - this.Transparency) * 255);
            }
        }
        /// <summary>
        /// Unlike most setters here, setting Font or PlotFont raises no EventStyle, so listeners
        /// are not told of a font change unless DoEventStyle is called.
        /// </summary>
        public Font Font
        {
            get
            {
                return this.iFont;
            }
            set
            {
                this.iFont = value;
            }
        }
        public Font PlotFont
        {
            get
            {
                return this.iPlotFont;
            }
            set
            {
                this.iPlotFont = value;
            }
        }
        /// <summary>
        /// Reads iFont directly, so it throws NullReferenceException if no font has been assigned
        /// yet.
        /// </summary>
        public double FontSize
        {
            get
            {
                return this.iFont.Size;
            }
        }
        public TNoisePlotStyle NoisePlotStyle
        {
            get
            {
                return this.iNoisePlotStyle;
            }
            set
            {
                this.iNoisePlotStyle = value;
                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Lets callers raise EventStyle by hand, for example after changing a font or a public
        /// field that has no notifying setter.
        /// </summary>
        public void DoEventStyle()
        {
            this.RaiseEventStyle();
        }
        public double LineWidth
        {
            get
            {
                return this.oLineWidth.Value;
            }
            set
            {
                this.oLineWidth.Value = value;
                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Clamped to 1..4 (0 becomes 1, 7 becomes 4); this is the only setter that returns early
        /// without raising EventStyle when the clamped value equals the stored one.
        /// </summary>
        public double GridWidth
        {
            get
            {
                return this.iGridWidth;
            }
            set
            {
                if (value < 1)
                    value = 1;
                if (value > 4)
                    value = 4;
                if (this.iGridWidth == value)
                    return;

                this.iGridWidth = value;

                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Clamped to 1..60, so the LoadSettings default of 10.0 passes through unchanged.
        /// </summary>
        public double Persistence
        {
            get
            {
                return this.iPersistence;
            }
            set
            {
                if (value < 1)
                    value = 1;
                if (value > 60)
                    value = 60;
                this.iPersistence = value;
                this.RaiseEventStyle();
            }
        }

        /// <summary>
        /// Static, so one value is shared by every instance; changing it affects all views.
        /// </summary>
        public static double CurveTension = 0.5;

        /// <summary>
        /// Copies the five rendering fields onto the Graphics; DoublePixel is not applied here, and
        /// callers read it themselves.
        /// </summary>
        public void Apply(Graphics g)
        {
            g.SmoothingMode = this.SmoothingMode;
            g.CompositingMode = this.CompositingMode;
            g.CompositingQuality = this.CompositingQuality;
            g.TextRenderingHint = this.TextRenderingHint;
            g.PixelOffsetMode = this.PixelOffsetMode;
        }

        public TPlotStyle PlotStyle
        {
            get
            {
                return this.iPlotStyle;
            }
            set
            {
                this.iPlotStyle = value;
                this.RaiseEventStyle();
            }
        }
        public TDigPlotStyle DigPlotStyle
        {
            get
            {
                return this.iDigPlotStyle;
            }
            set
            {
                this.iDigPlotStyle = value;
                this.RaiseEventStyle();
            }
        }
        public bool XYDots
        {
            get
            {
                return this.iXYDots;
            }
            set
            {
                this.iXYDots = value;
                this.RaiseEventStyle();
            }
        }
        /// <summary>
        /// Sets the five rendering fields and DoublePixel as a group, ready for Apply; HighSpeed
        /// and Speed produce identical settings, and only HighQuality turns DoublePixel on.
        /// </summary>
        public TDrawOpt Optimization
        {
            get
            {
                return this.iDrawOpt;
            }
            set
            {
                this.iDrawOpt = value;
                switch (value)
                {
                    case TDrawOpt.HighSpeed:
                        this.SmoothingMode = SmoothingMode.HighSpeed;
                        this.CompositingMode = CompositingMode.SourceOver;
                        this.CompositingQuality = CompositingQuality.HighSpeed;
                        this.TextRenderingHint = TextRenderingHint.SystemDefault;
                        this.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                        this.DoublePixel = false;
                        break;
                    case TDrawOpt.Speed:
                        this.SmoothingMode = SmoothingMode.HighSpeed;
                        this.CompositingMode = CompositingMode.SourceOver;
                        this.CompositingQuality = CompositingQuality.HighSpeed;
                        this.TextRenderingHint = TextRenderingHint.SystemDefault;
                        this.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                        this.DoublePixel = false;
                        break;
                    case TDrawOpt.Balanced:
                        this.SmoothingMode = SmoothingMode.Default;
                        this.CompositingMode = CompositingMode.SourceOver;
                        this.CompositingQuality = CompositingQuality.Default;
                        this.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                        this.PixelOffsetMode = PixelOffsetMode.Default;
                        this.DoublePixel = false;
                        break;
                    case TDrawOpt.Quality:
                        this.SmoothingMode = SmoothingMode.HighQuality;
                        this.CompositingMode = CompositingMode.SourceOver;
                        this.CompositingQuality = CompositingQuality.AssumeLinear;
                        this.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                        this.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        this.DoublePixel = false;
                        break;
                    case TDrawOpt.HighQuality:
                        this.SmoothingMode = SmoothingMode.HighQuality;
                        this.CompositingMode = CompositingMode.SourceOver;
                        this.CompositingQuality = CompositingQuality.HighQuality;
                        this.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                        this.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        this.DoublePixel = true;
                        break;
                    // A value outside the known cases, such as an out-of-range int cast from
                    // settings, is still stored and still raises the event, but the rendering
                    // fields keep their previous values.
                    default:
                        break;
                }
                this.RaiseEventStyle();
            }
        }

        /// <summary>
        /// Writes enums as ints and the rest as their own types; an empty or null key returns
        /// without writing anything. Key names such as attilasfeatures are the stored format, so
        /// renaming them orphans existing settings.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            if (string.IsNullOrEmpty(szKey))
                return;

            cfg.Set(szKey + ".draw.font", this.Font);
            cfg.Set(szKey + ".draw.plotfont", this.PlotFont);
            cfg.Set(szKey + ".draw.triggerbeep", this.TriggerBeep);
            cfg.Set(szKey + ".draw.curve.width", this.LineWidth);
            cfg.Set(szKey + ".draw.grid.width", this.GridWidth);
            cfg.Set(szKey + ".draw.optimization", (int)this.Optimization);
            cfg.Set(szKey + ".draw.plotstyle", (int)this.PlotStyle);
            cfg.Set(szKey + ".draw.digplotstyle", (int)this.DigPlotStyle);
            cfg.Set(szKey + ".draw.xydots", this.XYDots);
            cfg.Set(szKey + ".draw.noiseplotstyle", (int)this.NoisePlotStyle);
            cfg.Set(szKey + ".draw.transparency", this.Transparency);
            cfg.Set(szKey + ".draw.zoomtransparency", this.ZoomTransparency);
            cfg.Set(szKey + ".draw.attilasfeatures", this.ZenlatraFeatures);
            cfg.Set(szKey + ".draw.persistence", this.Persistence);
            cfg.Set(szKey + ".draw.pushpinautosize", this.PushPinAutoSize);
            cfg.Set(szKey + ".draw.pushpinautohide", this.PushPinAutoHide);
        }
        /// <summary>
        /// Uses szCfg as the key prefix, so a view saved and loaded this way always uses the same
        /// keys.
        /// </summary>
        public void SaveSettings(AppSettings cfg)
        {
            this.SaveSettings(cfg, this.szCfg);
        }
        /// <summary>
        /// Because most properties are set through their notifying setters, one load raises
        /// EventStyle many times, and the Transparency, ZoomTransparency, Persistence and GridWidth
        /// clamps also apply to stored values.
        /// </summary>
        public void LoadSettings(AppSettings cfg, string szKey)
        {
            if (string.IsNullOrEmpty(szKey))
                return;

            this.TriggerBeep = cfg.Get(szKey + ".draw.triggerbeep", false);
            this.PushPinAutoSize = cfg.Get(szKey + ".draw.pushpinautosize", true);
            this.PushPinAutoHide = cfg.Get(szKey + ".draw.pushpinautohide", false);
            this.PlotStyle = (TPlotStyle) cfg.Get(szKey + ".draw.plotstyle",  (int)0x0);
            this.XYDots = cfg.Get(szKey + ".draw.xydots", true);
            this.NoisePlotStyle = (TNoisePlotStyle)cfg.Get(szKey + ".draw.noiseplotstyle", (int)0x1);
            this.Transparency = cfg.Get(szKey + ".draw.transparency",  0.1);
            this.ZoomTransparency = cfg.Get(szKey + ".draw.zoomtransparency", 0.5);
            this.Persistence = cfg.Get(szKey + ".draw.persistence", 10.0);
            this.ZenlatraFeatures = cfg.Get(szKey + ".draw.attilasfeatures", false);
            this.GridWidth = cfg.Get(szKey + ".draw.grid.width", 1);
           // The prefix tests run in order and the first match wins; the else branch covers any
           // other prefix. DigPlotStyle is loaded only in the ana, pat and else branches, so for
           // the other prefixes it keeps whatever value it already had.
           if (szKey.StartsWith("mtr"))
            { 
                // This branch and the pwr branch give bold text fonts, 12.0 here and 9.0 there,
                // while the later branches default to 8.25.
                this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 12.0, System.Drawing.FontStyle.Bold);
                this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Bold);
                this.LineWidth = cfg.Get(szKey + ".draw.curve.width",  2.0);
                this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization",  (int)0x3);
            }
            else if (szKey.StartsWith("pwr"))
            { 
                this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 9.0, System.Drawing.FontStyle.Bold);
                this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Bold);
                this.LineWidth = cfg.Get(szKey + ".draw.curve.width",  2.0);
                this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization",  (int)0x3);
            }
            else if (szKey.StartsWith("awg") || szKey.StartsWith("bode")  || szKey.StartsWith("imp"))
            { 
                this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
                this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Bold);
                this.LineWidth = cfg.Get(szKey + ".draw.curve.width",  2.0);
                this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization",  (int)0x3);
            }
           else if (szKey.StartsWith("spectrum"))
           {
               this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
               this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Bold);
               // Same as the branch above except for the thinner 1.0 default line width.
               this.LineWidth = cfg.Get(szKey + ".draw.curve.width", 1.0);
               this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization", (int)0x3);
           }
           else if (szKey.StartsWith("ana"))
            { 
                this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
                this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
                this.LineWidth = cfg.Get(szKey + ".draw.curve.width",  1.0);
                this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization", (int)0x2);
                // The ana and pat branches differ only in the DigPlotStyle default, 0x1 here and
                // 0x0 for pat, and both use a regular rather than bold plot font.
                this.DigPlotStyle = (TDigPlotStyle)cfg.Get(szKey + ".draw.digplotstyle", (int)0x1);
            }
            else if (szKey.StartsWith("pat"))
            { 
                this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
                this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
                this.LineWidth = cfg.Get(szKey + ".draw.curve.width",  1.0);
                this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization", (int)0x2);
                this.DigPlotStyle = (TDigPlotStyle)cfg.Get(szKey + ".draw.digplotstyle", (int)0x0);
            }
            else
            {                
                this.Font = cfg.Get(szKey + ".draw.font", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Regular);
                this.PlotFont = cfg.Get(szKey + ".draw.plotfont", "Microsoft Sans Serif", 8.25, System.Drawing.FontStyle.Bold);
                this.LineWidth = cfg.Get(szKey + ".draw.curve.width",  1.0);
                this.Optimization = (TDrawOpt)cfg.Get(szKey + ".draw.optimization", (int)0x2);
                this.DigPlotStyle = (TDigPlotStyle)cfg.Get(szKey + ".draw.digplotstyle", (int)0x1);
            }
        }

        /// <summary>
        /// Loads with the szCfg prefix, matching the parameterless SaveSettings.
        /// </summary>
        public void LoadSettings(AppSettings cfg)
        {
            this.LoadSettings(cfg, this.szCfg);
        }

        /// <summary>
        /// Passes cross twice, so the cross flag is also used as the fcurve argument of the full
        /// overload.
        /// </summary>
        public PointF[] Plot(System.Drawing.Graphics g, double w, double h, System.Drawing.Pen pen, PointF[] rgPoints, int start, int range, TPlotStyle fPlotStyle, bool cross, bool fsecond, bool fflat)
        {
            return this.Plot(g, w, h, pen, rgPoints, start, range, fPlotStyle, cross, fsecond, fflat, cross);
        }
        /// <summary>
        /// These shorter overloads chain down to the full twelve-argument Plot, filling each
        /// missing flag with false and the style with PlotStyle; for example Plot(g, w, h, pen,
        /// pts, 0, 100, true) reaches it with fsecond false, fflat false and fcurve true.
        /// </summary>
        public PointF[] Plot(System.Drawing.Graphics g, double w, double h, System.Drawing.Pen pen, PointF[] rgPoints, int start, int range, TPlotStyle fPlotStyle, bool cross, bool fsecond)
        {
            return this.Plot(g, w, h, pen, rgPoints, start, range, fPlotStyle, cross, fsecond, false);
        }
        /// <summary>
        /// Unlike the overloads above, this one sets fcurve explicitly and always passes fflat as
        /// false.
        /// </summary>
        public PointF[] Plot(System.Drawing.Graphics g, double w, double h, System.Drawing.Pen pen, PointF[] rgPoints, int start, int range, bool cross, bool fsecond, bool fcurve)
        {
            return this.Plot(g, w, h, pen, rgPoints, start, range, this.PlotStyle, cross, fsecond, false, fcurve);
        }
        public PointF[] Plot(System.Drawing.Graphics g, double w, double h, System.Drawing.Pen pen, PointF[] rgPoints, int start, int range, bool cross, bool fsecond)
        {
            return this.Plot(g, w, h, pen, rgPoints, start, range, this.PlotStyle, cross, fsecond);
        }
        public PointF[] Plot(System.Drawing.Graphics g, double w, double h, System.Drawing.Pen pen, PointF[] rgPoints, int start, int range, bool cross)
        {
            return this.Plot(g, w, h, pen, rgPoints, start, range, this.PlotStyle, cross, false);
        }

        /// <summary>
        /// The overloads without width and height pass 0 for both to the full overload.
        /// </summary>
        public PointF[] Plot(System.Drawing.Graphics g, Pen pen, PointF[] rgPoints, int start, int range, TPlotStyle fPlotStyle, bool cross, bool fsecond, bool fflat)
        {
            return this.Plot(g, 0, 0, pen, rgPoints, start, range, fPlotStyle, cross, fsecond, fflat, cross);
        }
        public PointF[] Plot(System.Drawing.Graphics g, Pen pen, PointF[] rgPoints, int start, int range, TPlotStyle fPlotStyle, bool cross, bool fsecond)
        {
            return this.Plot(g, pen, rgPoints, start, range, fPlotStyle, cross, fsecond, false);
        }
        /// <summary>
        /// The only width-less overload that sets fcurve independently of cross; the others reach
        /// fcurve = cross through the overload above.
        /// </summary>
        public PointF[] Plot(System.Drawing.Graphics g, Pen pen, PointF[] rgPoints, int start, int range, bool cross, bool fsecond, bool fflat, bool fcurve)
        {
            return this.Plot(g, 0, 0, pen, rgPoints, start, range, this.PlotStyle, cross, fsecond, fflat, fcurve);
        }
        public PointF[] Plot(System.Drawing.Graphics g, Pen pen, PointF[] rgPoints, int start, int range, bool cross, bool fsecond, bool fflat)
        {
            return this.Plot(g, pen, rgPoints, start, range, this.PlotStyle, cross, fsecond, fflat);
        }
        public PointF[] Plot(System.Drawing.Graphics g, Pen pen, PointF[] rgPoints, int start, int range, bool cross, bool fsecond)
        {
            return this.Plot(g, pen, rgPoints, start, range, this.PlotStyle, cross, fsecond, false);
        }
        /// <summary>
        /// Resolves in three steps to the full overload with w = 0, h = 0, PlotStyle, fsecond =
        /// false, fflat = false and fcurve = cross.
        /// </summary>
        public PointF[] Plot(System.Drawing.Graphics g, Pen pen, PointF[] rgPoints, int start, int range, bool cross)
        {
            return this.Plot(g, pen, rgPoints, start, range, this.PlotStyle, cross, false);
        }
        /// <summary>
        /// Forwards with width and height 0, as the width-less Plot overloads do.
        /// </summary>
        public void PlotMinMax(System.Drawing.Graphics g, Pen pen, SolidBrush brush, PointF[] rgMin, PointF[] rgMax, int range, bool cross, bool fsecond)
        {
            this.PlotMinMax(g, 0, 0, pen, brush, rgMin, rgMax, range, cross, fsecond);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true, that is when it is called from
        /// Dispose() rather than from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                this.DisposeManaged();
        }
        /// <summary>
        /// SuppressFinalize stops the runtime from finalizing an object whose cleanup has already
        /// run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public GraphicsPath path;
        /// <summary>
        /// These five fields are set together by Optimization and copied onto a Graphics by Apply;
        /// assigning them directly bypasses EventStyle.
        /// </summary>
        public SmoothingMode SmoothingMode;
        public CompositingMode CompositingMode;
        public CompositingQuality CompositingQuality;
        public TextRenderingHint TextRenderingHint;
        public PixelOffsetMode PixelOffsetMode;
        public bool DoublePixel;
        /// <summary>
        /// Backing store for LineWidth, which reads and writes its Value.
        /// </summary>
        public OOValue oLineWidth;
        public Font FontBold;
        public Font PlotFontBold;
        public Font PlotFontNotBold;
        /// <summary>
        /// Key prefix for the parameterless SaveSettings and LoadSettings, whose start also picks
        /// the LoadSettings defaults.
        /// </summary>
        public string szCfg;
        /// <summary>
        /// The two pin flags and TriggerBeep are saved and loaded but are plain fields, so changing
        /// them raises no event.
        /// </summary>
        public bool PushPinAutoSize;
        public bool PushPinAutoHide;
        public bool TrackBars;
        public PointF[] rgp, rgp1, rgp2;
        public Point[] rgpi;
        public bool TriggerBeep;

        private TPlotStyle iPlotStyle;
        private TDigPlotStyle iDigPlotStyle;
        private bool iXYDots;
        private TNoisePlotStyle iNoisePlotStyle;
        private TDrawOpt iDrawOpt;
        private double iTransparency;
        private Font iFont;
        private Font iPlotFont;
        private bool iZenlatraFeature;
        private double iZoomTransparency;

        private double iPersistence;

        private SimpleEvent pEvent;

        private double iGridWidth;

    }
}
