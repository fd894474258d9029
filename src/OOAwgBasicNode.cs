/*
 * Keeps four linked values for one parameter: a lower bound, an upper bound, the value itself, and
 * a 0 to 1000 slider position that shows where the value sits between the bounds. Changing either
 * bound pushes the other bound apart if needed, resets the value's range and moves the slider.
 * Moving the slider sets a rounded value, and a value change moves the slider and raises
 * EventConfig. Settings are saved and loaded under dotted sub-keys, and disposing releases all
 * four values.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OOAwgBasicNode : IDisposable
    {
        public event SimpleEvent EventConfig;
        public OOValue Max;
        public OOValue Min;
        public OOValue Value;
        public OOValue Slider;
        public string Name;
        bool iChecked;
        /// <summary>
        /// True only while DoSlider writes the slider, so OnEventSlider skips that echo and does
        /// not overwrite Value.
        /// </summary>
        protected bool fMyEvent;

        /// <summary>
        /// Max and Min start at the two ends of the given range, while Value gets that range but no
        /// start value. The slider is set once all handlers are wired.
        /// </summary>
        public OOAwgBasicNode(string Name, TValueStyle style, TPresetStep Step, string type, double min, double max, double small, string szCfg)
        {
            this.Name = Name;
            Max = new OOValue(style, Step, type, szCfg + ".max", "");
            Max.Name = Name;
            Max.MinMax(min, max, small);
            Max.Value = max;
            Min = new OOValue(style, Step, type, szCfg + ".min", "");
            Min.Name = Name;
            Min.MinMax(min, max, small);
            Min.Value = min;
            Value = new OOValue(style, Step, type, szCfg + ".value", "");
            Value.Name = Name;
            Value.MinMax(min, max, small);
            Slider = new OOValue(style, TPresetStep.StepSmall, type, szCfg + ".track", "");
            Slider.Name = Name;
            Slider.MinMax(0, 1000, 1);
            Max.Event += new SimpleEvent(OnEventMax);
            Min.Event += new SimpleEvent(OnEventMin);
            Value.Event += new SimpleEvent(OnEventValue);
            Slider.Event += new SimpleEvent(OnEventSlider);
            DoSlider();
        }

        public void MinMax(double min, double max, double small)
        {
            Min.MinMax(min, max, small);
            Max.MinMax(min, max, small);
        }

        public void MinMax(double min, double max)
        {
            // Uses min as the small step, so MinMax(1, 100) gets a step of 1.
            MinMax(min, max, min);
        }

        public string Type
        {
            get
            {
                return Value.Type;
            }
            set
            {
                Min.Type = value;
                Max.Type = value;
                Value.Type = value;
            }
        }

        public TPresetStep Step
        {
            set
            {
                Min.Step = value;
                Max.Step = value;
                Value.Step = value;
            }
        }

        protected void OnEventMax()
        {
            // A Max equal to the value's current lower bound is moved one small step above it. For
            // example, with Value.Min 0 and Small 0.1, a Max of 0 becomes 0.1.
            if (Max.Value == Value.Min)
            {
                Max.Value = Value.Min + Value.Small;
            }
            // Keeps Min strictly below Max by lowering Min one small step under it.
            if (Min.Value >= Max.Value)
            {
                Min.Value = Max.Value - Value.Small;
            }
            // Value's range follows the two bounds and keeps its small step.
            Value.MinMax(Min.Value, Max.Value, Value.Small);
            DoSlider();
        }

        protected void OnEventMin()
        {
            // Mirrors OnEventMax: a Min equal to the value's upper bound drops one small step, and
            // Max is raised if it is no longer above Min.
            if (Min.Value == Value.Max)
            {
                Min.Value = Value.Max - Value.Small;
            }
            if (Max.Value <= Min.Value)
            {
                Max.Value = Min.Value + Value.Small;
            }
            Value.MinMax(Min.Value, Max.Value, Value.Small);
            DoSlider();
        }

        protected void OnEventValue()
        {
            DoSlider();
            if (EventConfig != null)
            {
                EventConfig();
            }
        }

        protected void DoSlider()
        {
            fMyEvent = true;
            // Scales the value's place between the bounds to the slider range. For example, bounds
            // 0 to 10 and value 2.5 give 250 of 1000.
            Slider.Value = (Value.Value - Min.Value) / (Max.Value - Min.Value) * Slider.Max;
            fMyEvent = false;
        }

        protected void OnEventSlider()
        {
            if (fMyEvent)
            {
                return;
            }
            // Reverses DoSlider: slider 250 of 1000 with bounds 0 to 10 gives 2.5, which
            // NiceValueN then rounds.
            double val = Min.Value + (Max.Value - Min.Value) * Slider.Value / Slider.Max;
            Value.Value = Utils.NiceValueN(val);
        }

        public bool Checked
        {
            get
            {
                return iChecked;
            }
            set
            {
                // An unchanged value returns early, so DoEventEnabled runs only on a real change.
                if (value == iChecked)
                {
                    return;
                }
                iChecked = value;
                Value.DoEventEnabled();
            }
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Each entry key is the given key, a dot, and a suffix such as "enabled" or "min".
            szKey += ".";
            cfg.Set(szKey + "enabled", Value.Enabled);
            cfg.Set(szKey + "checked", Checked);
            Min.SaveSettings(cfg, szKey + "min");
            Max.SaveSettings(cfg, szKey + "max");
            Value.SaveSettings(cfg, szKey + "value");
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            szKey += ".";
            Value.Enabled = cfg.Get(szKey + "enabled", true);
            // Checked defaults to true except for nodes named "Phase" or "Symmetry".
            Checked = cfg.Get(szKey + "checked", Name != "Phase" && Name != "Symmetry");
            Min.LoadSettings(cfg, szKey + "min");
            Max.LoadSettings(cfg, szKey + "max");
            Value.LoadSettings(cfg, szKey + "value");
        }
        /// <summary>
        /// Disposes the four values this node built.
        /// </summary>
        protected void DestroyNode()
        {
            if (Max != null)
                Max.Dispose();
            if (Min != null)
                Min.Dispose();
            if (Value != null)
                Value.Dispose();
            if (Slider != null)
                Slider.Dispose();
            // Setting the fields to null makes a second call skip each Dispose through the null
            // checks.
            Max = Min = Value = Slider = null;
        }

        protected virtual void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                DestroyNode();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
