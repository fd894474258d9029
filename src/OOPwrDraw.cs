/*
 * Bundles six OODraw pens for one power channel: a text pen and a plot pen each for V, A and W,
 * all sharing one color and told apart by dash style (solid, dash, dot). Setting Color repaints
 * all six and raises EventColor. Load and save go pen by pen, each under the settings key built in
 * the constructor.
 */
namespace Instrumentation
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;

    public class OOPwrDraw
    {
        private SimpleEvent evColor;
        public OODraw DrawTextV;
        public OODraw DrawTextA;
        public OODraw DrawTextW;
        public OODraw DrawPlotV;
        public OODraw DrawPlotA;
        public OODraw DrawPlotW;
        /// <summary>
        /// Channel index built into every pen's settings key.
        /// </summary>
        public int idx;

        public event SimpleEvent EventColor
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.evColor = (SimpleEvent)Delegate.Combine(this.evColor, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.evColor = (SimpleEvent)Delegate.Remove(this.evColor, value);
            }
        }

        [SpecialName]
        protected void raise_EventColor()
        {
            this.evColor?.Invoke();
        }

        /// <summary>
        /// Builds keys from idx; for example, idx 2 gives "pwr.draw.text.va2.v" through
        /// "pwr.draw.plot.va2.w". The boolean argument is false for the three text pens and true
        /// for the three plot pens.
        /// </summary>
        public OOPwrDraw(int idx, OODrawStyle DrawStyle, Color Color)
        {
            this.idx = idx;
            this.DrawTextV = new OODraw(DrawStyle, Color, DashStyle.Solid, false, "pwr.draw.text.va" + idx.ToString() + ".v");
            this.DrawTextA = new OODraw(DrawStyle, Color, DashStyle.Dash, false, "pwr.draw.text.va" + idx.ToString() + ".a");
            this.DrawTextW = new OODraw(DrawStyle, Color, DashStyle.Dot, false, "pwr.draw.text.va" + idx.ToString() + ".w");
            this.DrawPlotV = new OODraw(DrawStyle, Color, DashStyle.Solid, true, "pwr.draw.plot.va" + idx.ToString() + ".v");
            this.DrawPlotA = new OODraw(DrawStyle, Color, DashStyle.Dash, true, "pwr.draw.plot.va" + idx.ToString() + ".a");
            this.DrawPlotW = new OODraw(DrawStyle, Color, DashStyle.Dot, true, "pwr.draw.plot.va" + idx.ToString() + ".w");
        }

        /// <summary>
        /// The getter reports only the text V pen; a pen changed on its own afterwards can differ
        /// from it. The setter writes all six before raising EventColor, so listeners see a
        /// consistent set.
        /// </summary>
        public Color Color
        {
            get
            {
                return this.DrawTextV.Color;
            }
            set
            {
                this.DrawTextV.Color = value;
                this.DrawTextA.Color = value;
                this.DrawTextW.Color = value;
                this.DrawPlotV.Color = value;
                this.DrawPlotA.Color = value;
                this.DrawPlotW.Color = value;
                this.raise_EventColor();
            }
        }

        /// <summary>
        /// Takes no key, because each pen saves and loads under the key it was given at
        /// construction.
        /// </summary>
        public void SaveSettings(AppSettings cfg)
        {
            this.DrawTextV.SaveSettings(cfg);
            this.DrawTextA.SaveSettings(cfg);
            this.DrawTextW.SaveSettings(cfg);
            this.DrawPlotV.SaveSettings(cfg);
            this.DrawPlotA.SaveSettings(cfg);
            this.DrawPlotW.SaveSettings(cfg);
        }

        public void LoadSettings(AppSettings cfg)
        {
            this.DrawTextV.LoadSettings(cfg);
            this.DrawTextA.LoadSettings(cfg);
            this.DrawTextW.LoadSettings(cfg);
            this.DrawPlotV.LoadSettings(cfg);
            this.DrawPlotA.LoadSettings(cfg);
            this.DrawPlotW.LoadSettings(cfg);
        }
    }
}
