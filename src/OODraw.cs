/*
 * Keeps one color and a matching brush and three pens in step with a shared OODrawStyle. Init
 * builds the drawing objects, subscribes Update to the style's EventStyle and applies the first
 * width and color. Update takes pen widths from the style's LineWidth and reapplies the color. The
 * Color setter pushes the color into the brush and pens and raises EventColor. Settings store the
 * color under the key "szCfg.color", and Dispose unsubscribes from the style and frees the drawing
 * objects.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
    public partial class OODraw : IDisposable
    {
        public Color color;
        public Color colorDef;
        public SolidBrush brush;
        public Pen pen;
        public Pen pen2;
        public Pen pen3;

        public OODrawStyle DrawStyle;
        public bool fPlot;
        /// <summary>
        /// Settings key prefix; when it is null or empty, both load and save do nothing.
        /// </summary>
        public string szCfg;
        SimpleEvent pEventStyle;

        public event SimpleEvent EventColor;

        public OODraw(OODrawStyle DrawStyle, Color color,bool fPlot)
        {
            Init(DrawStyle,color, DashStyle.Solid, fPlot, null);
        }

        public OODraw(OODrawStyle DrawStyle, Color color, bool fPlot,string szCfg)
        {
            Init(DrawStyle, color, DashStyle.Solid, fPlot, szCfg);
        }

        public OODraw(OODrawStyle DrawStyle, Color color,DashStyle ds, bool fPlot,string szCfg )
        {
            Init(DrawStyle,color, ds, fPlot, szCfg);
        }

        public void Init(OODrawStyle DrawStyle, Color color, DashStyle ds, bool fPlot, string szCfg)
        {
            this.DrawStyle=DrawStyle;
            this.fPlot = fPlot;
            this.szCfg = szCfg;
            // Fallback that LoadSettings uses when no color is stored.
            colorDef = color;

            brush=new SolidBrush(color);

            pen=new Pen(color);
            pen.DashStyle=ds;
            pen.LineJoin=LineJoin.Bevel;

            pen2=new Pen(color);
            pen2.DashStyle = DashStyle.Dot;
            pen2.LineJoin=LineJoin.Bevel;

            pen3=new Pen(color);
            pen3.DashStyle=DashStyle.Dot;
            pen3.LineJoin=LineJoin.Bevel;

            // Runs after all three pens exist, so the setter can color each one.
            Color = color;

            pEventStyle = new SimpleEvent(Update);
            // Later style changes call Update. The direct call right after it sets the starting
            // widths.
            DrawStyle.EventStyle += pEventStyle;
            Update();
        }

        void Update()
        {
            if (pen!=null)
                pen.Width=(float)DrawStyle.LineWidth;
            if (pen2 != null)
                pen2.Width=(float)(DrawStyle.LineWidth+1);
            if (pen3 != null)
                pen3.Width=(float)DrawStyle.LineWidth;
            // Reapplying the color picks up a changed DrawStyle.Alpha when fPlot is set.
            Color = color;
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // Transparent becomes white, and any other translucent color is made opaque; for
                // example, ARGB(100,255,0,0) becomes (255,255,0,0).
                if (value == Color.Transparent)
                    value = Color.White;

                if (value.A != 255)
                    value = Color.FromArgb(255, value);

                color = value;

                if (pen2 != null)
                    pen2.Color = value;
                if (pen3 != null)
                    pen3.Color = Color.FromArgb(128, value);

                // With fPlot, only the brush and main pen take the style's alpha; for example,
                // Alpha 64 fills at 64, while the getter still returns the opaque color.
                if (fPlot)
                    value = Color.FromArgb(DrawStyle.Alpha, value);

                if (brush != null)
                    brush.Color = value;
                if (pen != null)
                    pen.Color = value;

                // Copied to a local so an unsubscribe between the check and the call cannot null
                // it.
                SimpleEvent e = EventColor;
                if (e != null)
                    e();

            }
        }

        public Color ForeColor
        {
            get
            {
                Color c;
                // Picks a contrasting text color: pure red (brightness 0.5) gives white, and white
                // (1.0) gives black.
                if (Color.GetBrightness() < 0.55)
                    c = Color.White;
                else
                    c = Color.Black;
                return c;
            }
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            if (string.IsNullOrEmpty(szKey))
                return;
            // Saves the opaque color, not the alpha-blended brush color.
            Color c = Color;
            cfg.Set(szKey + ".color", c);
        }

        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, szCfg);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            if (string.IsNullOrEmpty(szKey))
                return;


            // Falls back to the constructor color when the entry is missing.
            Color c = cfg.Get(szKey + ".color", colorDef);

            Color = c;
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, szCfg);
        }

        /// <summary>
        /// Leaves the style's event and frees the brush and pens.
        /// </summary>
        void ReleaseResources()
        {
            // Unsubscribing keeps the style from calling Update on disposed pens.
            if (DrawStyle != null && pEventStyle != null)
                DrawStyle.EventStyle -= pEventStyle;
            pEventStyle = null;
            EventColor = null;
            if (brush != null) { brush.Dispose(); brush = null; }
            if (pen != null) { pen.Dispose(); pen = null; }
            if (pen2 != null) { pen2.Dispose(); pen2 = null; }
            if (pen3 != null) { pen3.Dispose(); pen3 = null; }
        }

        protected virtual void Dispose(bool disposing)
        {
            // When disposing is false, nothing is released.
            if (disposing)
            {
                ReleaseResources();
            }
        }

    public void Dispose()
    {
    Dispose(true);

    // tell the GC that the Finalize process no longer needs
    // to be run for this object.
    GC.SuppressFinalize(this);
    }
    }
}
