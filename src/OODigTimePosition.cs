/*
 * Holds a time position linked to a base time value, shown either in seconds or, in DivMode, in
 * divisions of Base/10 each. Whenever Base raises its event, OnRange runs. In seconds mode,
 * OnRange recomputes the step from Base and the instrument's minimum frequency. MinMax records the
 * limits in seconds, and OnRange reapplies them when leaving DivMode.
 */
using System;

namespace Instrumentation {
    public class OODigTimePosition : OOValue {
        public OOValue Base;

        public OODigTimePosition(string szKey, OOValue Base) {
            try {
                this.Base = Base;
                Init(TValueStyle.Full, TPresetStep.Step125, "", szKey + ".time.position", "0 s");
                Name = "Position";
                Type = "s";
                // Pattern views start at 0; other views allow positions down to -36000 s.
                MinMax(szKey == "pat" ? 0 : -36000, 36000, 0.00000001);
                Precision = 0.00000001;

                Base.Event += OnRange;
            } catch {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// In seconds mode, both the step and the precision are Find125 of Base/10000. That value
        /// is raised to at least one period of the minimum analog output frequency for "pat." keys,
        /// or of the minimum input frequency otherwise.
        /// </summary>
        public unsafe void OnRange() {
            if(DivMode) {
                Update();
            } else {
                double Small = Utils.Find125(Base.Value / 10000.0);
                if (szCfg.StartsWith("pat.")) {
                    Small = Math.Max(Small, 1.0 / OOControl.instinfo->minAnalogOutFrequency);
                } else {
                    Small = Math.Max(Small, 1.0 / OOControl.instinfo->minAnalogInFrequency);
                }
                base.MinMax(RealMin, RealMax, Small, Small);
            }
        }

        /// <summary>
        /// Maps y from 0 at the top to height at the bottom onto +0.5 to -0.5, rounded to
        /// hundredths. For example, height 200 and y 50 give 0.25, which is 2.5 divisions, or 0.25
        /// ms when Base is 1 ms.
        /// </summary>
        public override void Place4(int height, double y) {
            if (DivMode) {
                Value = 10.0 * (0.5 - Math.Round(100 * y / height) / 100);
            } else {
                Value = Base.Value * (0.5 - Math.Round(100 * y / height) / 100);
            }
        }

        public override double VValue {
            get {
                // Always reported in seconds: in DivMode, 4 divisions with Base 0.001 give 0.0004
                // s.
                return DivMode ? Value * Base.Value / 10.0 : Value;
            }
            set {
                if (DivMode) {
                    value = value / (Base.Value / 10.0);
                }
                Value = value;
            }
        }

        private string iiType;

        public bool DivMode {
            set {
                if (value == iDivMode) return;
                iDivMode = value;
                base.Type = value ? "div" : iiType;
                // The current value is converted before the range changes. For example, 0.0005 s
                // with Base 0.001 becomes 5 divisions.
                double v = value ? Value / Base.Value * 10.0 : Value*Base.Value / 10.0;
                if (value) {
                    base.MinMax(-20, 20, 0.1, 0.1);
                }else {
                    OnRange();
                }
                Value = v;
            }
            get {
                return( iDivMode);
            }
        }

        /// <summary>
        /// The unit is remembered so that leaving DivMode restores it; while DivMode is on, the
        /// displayed type stays "div".
        /// </summary>
        public override string Type {
            set {
                if (iiType == value) return;
                iiType = value;
                if (DivMode) return;
                base.Type=value;
            }
        }

        private bool iDivMode;
        private double RealMin;
        private double RealMax;
        private double RealSmall;
        private double RealPrec;

        public override void MinMax(double min, double max, double small, double prec) {
            RealMin = min;
            RealMax = max;
            RealSmall = small;
            RealPrec = prec;
            if (!DivMode) OnRange();
        }

        protected override void Dispose(bool a) {
            if (a) {
                try {

                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
