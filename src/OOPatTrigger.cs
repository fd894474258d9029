/*
 * Defines setting values for a trigger group keyed under `pat.trigger.*` and a scale mode under
 * `pat.scale.mode`, plus `OOPatTrigger`, which creates five of them and registers them with
 * `BAdd`. `Repeat` and `Mode` subscribe to `Run`'s `Event` and are enabled only while `Run` is
 * nonzero, because 0 is the special value shown as "Continuous". `Source` rebuilds its preset list
 * in `OnEventDevice`, but only when the instrument's `fWixEnabled` flag is set.
 */
using System;

namespace Instrumentation
{
    public class OOPatTriggerSource : OOValue
    {
        public OOPatTriggerSource()
        {
            Init(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.trigger.source", OOControl.szTSNone);
            this.Name = "Trigger";
            // Fills the preset list once at construction, and callers can repeat the call when the
            // device changes.
            OnEventDevice();
        }

        unsafe public void OnEventDevice()
        {
            string sz = null;
            // With the flag clear, the existing list is left unchanged.
            if (OOControl.instinfo->fWixEnabled != 0) {
                // The current selection is saved and restored so it survives clearing and
                // repopulating the presets.
                sz = Text;
                PresetClear();
                PresetAdd(OOControl.szTSNone);
                PresetAddTriggers(6);
                Text = sz;
            }
        }
    }

    public class OOPatTriggerWait : OOValue
    {
        public OOPatTriggerWait()
        {
            Init(TValueStyle.Full, TPresetStep.Step125, "", "pat.trigger.wait", "None");
            this.Name = "Wait";
            this.Type = "s";
            // A value of 0 is displayed as "None" rather than as a time.
            this.SpecialValue = 0;
            this.SpecialText = "None";
            // The allowed range runs from 20 ns up to 24*60*60 = 86400 s, which is one day.
            MinMax(20.0e-9, 24 * 60 * 60, 20.0e-9, 10.0e-9);
        }
    }

    public class OOPatTriggerRun : OOValue
    {
        public OOPatTriggerRun()
        {
            Init(TValueStyle.Full, TPresetStep.Step125, "", "pat.trigger.run", "Continuous");
            this.Name = "Run";
            this.Type = "s";
            this.SpecialValue = 0;
            // A value of 0 means continuous running, and `Repeat` and `Mode` use that value to
            // disable themselves.
            this.SpecialText = "Continuous";
            MinMax(20.0e-9, 24 * 60 * 60, 20.0e-9, 10.0e-9);
        }
    }

    public class OOPatTriggerRepeat : OOValue
    {
        public OOPatTriggerRun Run;

        public OOPatTriggerRepeat(OOPatTriggerRun Run)
        {
            this.Run = Run;
            Init(TValueStyle.Full, TPresetStep.Step125, "", "pat.trigger.repeat", "0");
            this.Name = "Repeat";
            this.SpecialValue = 0;
            this.SpecialText = "Infinite";
            // Accepts 0 to 0x8000 (32768), with 0 displayed as "Infinite".
            MinMax(0, 0x8000, 1, 1);
            // Calling `OnConfig` right after subscribing makes the initial `Enabled` state match
            // `Run`.
            Run.Event += new SimpleEvent(OnConfig);
            OnConfig();
        }

        void ReleaseRun()
        {
            Run = null;
        }

        public void OnConfig()
        {
            // For example, `Run` = 0 ("Continuous") disables this value, and `Run` = 1e-3 enables
            // it.
            Enabled = Run.Value != 0 ? true : false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    ReleaseRun();
                }
                finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }

    public class OOPatTriggerMode : OOValue
    {
        public OOPatTriggerRun Run;

        public OOPatTriggerMode(OOPatTriggerRun Run)
        {
            this.Run = Run;
            // The default "Wait-Run" is also the first preset added.
            Init(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.trigger.mode", "Wait-Run");
            this.Name = "Mode";
            PresetAdd("Wait-Run");
            PresetAdd("Trigger-Wait-Run");
            // This is the same enable rule as `Repeat`, driven by the same `Run` event.
            Run.Event += new SimpleEvent(OnConfig);
            OnConfig();
        }

        void ReleaseRun()
        {
            Run = null;
        }

        public void OnConfig()
        {
            // The mode only matters when the run is finite, meaning `Run` is nonzero.
            Enabled = Run.Value != 0 ? true : false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    ReleaseRun();
                }
                finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }

    public class OOPatTimeMode : OOValue
    {
        public OOPatTimeMode()
        {
            // Offers "Auto" and "Manual" scale modes, defaulting to "Auto".
            Init(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.scale.mode", "Auto");
            this.Name = "Scale";
            PresetAdd("Auto");
            PresetAdd("Manual");
        }
    }

    public partial class OOPatTrigger : OOBat
    {
        public OOPatTriggerSource Source;
        public OOPatTriggerWait Wait;
        public OOPatTriggerRun Run;
        public OOPatTriggerRepeat Repeat;
        public OOPatTriggerMode Mode;

        public OOPatTrigger()
        {
            this.Name = "Trigger";
            Source = new OOPatTriggerSource();
            Wait = new OOPatTriggerWait();
            // `Run` must exist before `Repeat` and `Mode`, because their constructors subscribe to
            // its event and read `Run.Value`; reordering these lines would throw.
            Run = new OOPatTriggerRun();
            Repeat = new OOPatTriggerRepeat(Run);
            Mode = new OOPatTriggerMode(Run);
            // Values are registered in this order after all five have been constructed.
            BAdd(Source);
            BAdd(Wait);
            BAdd(Run);
            BAdd(Repeat);
            BAdd(Mode);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    // `FreeValues` runs inside `try` so that `base.Dispose(true)` still runs if it
                    // throws.
                    FreeValues();
                }
                finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
