/*
 * Holds the settings of a waveform generator channel in sweep mode and keeps a native _CFGAWG
 * block in step with them. The constructor allocates and zeroes the block and a sweep buffer,
 * builds twelve value controls plus an OOAwgTWRR control, hooks OnEventConfig to each one's Event
 * and calls it once. OnEventConfig copies the values into the block, turning Sweep into a
 * frequency glide and Damp into an amplitude glide around midpoint values, then raises EventConfig
 * so listeners can use the updated block. SaveSettings and LoadSettings persist the same values
 * under one key prefix, and Dispose frees the native memory and the controls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOAwgSweep : OOBat
    {
        /// <summary>
        /// Handlers of the public EventConfig; these are called after the native block has been
        /// rewritten.
        /// </summary>
        private SimpleEvent pEventConfigHandlers;

        /// <summary>
        /// Native configuration block owned by this object: allocated in the constructor, rewritten
        /// by OnEventConfig, and freed and set to null in FreeResources.
        /// </summary>
        public unsafe _CFGAWG* pcfgawg;

        /// <summary>
        /// When null, the Sweep and Damp switches get the short labels "ON"/"OFF" instead of "Sweep
        /// On"/"Damp On".
        /// </summary>
        public OODrawStyle DrawStyle;

        public OOValue Type, Frequency, Amplitude, Offset, Symmetry, Phase;
        public OOLogic Sweep;
        public OOValue SweepFrequency, SweepTime;
        public OOLogic Damp;
        public OOValue DampAmplitude, DampTime;
        public OOAwgTWRR twrr;

        public int Channel;

        public unsafe OOAwgSweep(int Channel, OODrawStyle DrawStyle)
        {
            // Stays false until the constructor finishes, so the finally block can tell whether an
            // exception left the object half built.
            bool __fcompleted = false;

            try
            {
                this.Channel = Channel;
                this.DrawStyle = DrawStyle;
                Name = "Sweep";
                LName = Name;

                // The 228-byte block is zeroed, and its size and version fields are set, before
                // anything else is written into it.
                pcfgawg = (_CFGAWG*)Module1.@new(228);
                Module1.memset(pcfgawg, 0, 228);
                pcfgawg->cbSize = 228;
                pcfgawg->idxver = 2;
                // The carrier node is always on; the sweep and damp nodes follow their switches.
                pcfgawg->pcfgawgnOut.fEnabled = 1;
                // 1 << 16 doubles at 8 bytes each is 524288 bytes; the address is kept in the
                // block's int field rgSweept, which is where FreeResources reads it back from.
                var buffsweep = (double*)Module1.@new((1 << 16) * sizeof(double)); // 512kB
                pcfgawg->rgSweept = (int)buffsweep;
                pcfgawg->cSweepSamples = 1;
                pcfgawg->nSweepDir = 0;
                // One delegate instance is subscribed to every control, so each change leads to
                // the same full recompute in OnEventConfig.
                pEventConfig = OnEventConfig;

                // The preset order here fixes Type.Index (Sine 0, Square 1, ...), and
                // OnEventConfig turns that index into FUNCAWG by adding one, so reordering these
                // calls changes which waveform is sent.
                Type = new OOValue(TValueStyle.Preset, "", "awg.sweep.type", szSine); Type.Name = "Standard"; Type.LName = Type.Name; Type.PresetAdd(szSine); Type.PresetAdd(szSquare); Type.PresetAdd(szTriangle); Type.PresetAdd(szRampUp); Type.PresetAdd(szRampDown);  Type.PresetAdd(szNoise);
                Frequency = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "awg.sweep.frequency", "20 kHz"); Frequency.Name = "Frequency"; Frequency.LName = Frequency.Name; Frequency.MinMax(0.0001, 2e6, 0.0001); Frequency.Value = 20e3;
                Amplitude = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", "awg.sweep.amplitude", "3.3 V"); Amplitude.Name = "Amplitude"; Amplitude.LName = Amplitude.Name; Amplitude.Precision = 0.001; Amplitude.MinMax(0, 5, 0.05); Amplitude.Value = 3.3;
                Offset = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", "awg.sweep.offset", "0 V"); Offset.Name = "Offset"; Offset.LName = Offset.Name; Offset.Precision = 0.001; Offset.MinMax(-5, 5, 0.1); Offset.Value = 0;
                Symmetry = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "%", "awg.sweep.symmetry", "50 %"); Symmetry.Name = "Symmetry"; Symmetry.LName = Symmetry.Name; Symmetry.MinMax(10, 100, 10, 0.001); Symmetry.Value = 50;
                Phase = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "deg", "awg.sweep.phase", "0 deg"); Phase.Name = "Phase"; Phase.LName = Phase.Name; Phase.MinMax(0, 345, 15, 0.001); Phase.Value = 0;

                // Sweep starts checked, so a new object begins in frequency-sweep mode; Damp below
                // starts unchecked.
                Sweep = new OOLogic("awg.sweep.sweep.enabled", true); Sweep.Name = "Sweep"; Sweep.LName = Sweep.Name; if (DrawStyle != null) { Sweep.TextOn = "Sweep On"; Sweep.TextOff = "Sweep Off"; } else { Sweep.TextOn = "ON"; Sweep.TextOff = "OFF"; } Sweep.Checked = true;
                SweepFrequency = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "awg.sweep.sweep.frequency", "1 kHz"); SweepFrequency.Name = "SweepFrequency"; SweepFrequency.LName = SweepFrequency.Name; SweepFrequency.MinMax(0.0001, 2e6, 0.0001); SweepFrequency.Value = 1000;
                // The sweep and damp times are limited to between 1 µs and one day (86400 s).
                SweepTime = new OOValue(TValueStyle.Full, "s", "awg.sweep.sweep.time", "1 ms"); SweepTime.Name = "SweepTime"; SweepTime.LName = SweepTime.Name; SweepTime.MinMax(1e-6, 1 * 24 * 60 * 60, 1e-6); SweepTime.Value = 1e-3;
                Damp = new OOLogic("awg.sweep.damp.enabled", false); Damp.Name = "Damp"; Damp.LName = Damp.Name; if (DrawStyle != null) { Damp.TextOn = "Damp On"; Damp.TextOff = "Damp Off"; } else { Damp.TextOn = "ON"; Damp.TextOff = "OFF"; }
                DampAmplitude = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", "awg.sweep.damp.amplitude", "1 V"); DampAmplitude.Name = "DampAmplitude"; DampAmplitude.LName = DampAmplitude.Name; DampAmplitude.Precision = 0.001; DampAmplitude.MinMax(0, 5, 0.05); DampAmplitude.Value = 1;
                DampTime = new OOValue(TValueStyle.Full, "s", "awg.sweep.damp.time", "0.5 ms"); DampTime.Name = "DampTime"; DampTime.LName = DampTime.Name; DampTime.MinMax(1e-6, 1 * 24 * 60 * 60, 1e-6); DampTime.Value = 500e-6;

                twrr = new OOAwgTWRR("sweep");
                Type.Event += pEventConfig;
                Frequency.Event += pEventConfig;
                Amplitude.Event += pEventConfig;
                Offset.Event += pEventConfig;
                Symmetry.Event += pEventConfig;
                Phase.Event += pEventConfig;
                Sweep.Event += pEventConfig;
                SweepFrequency.Event += pEventConfig;
                SweepTime.Event += pEventConfig;
                Damp.Event += pEventConfig;
                DampAmplitude.Event += pEventConfig;
                DampTime.Event += pEventConfig;
                twrr.Event += pEventConfig;
                // The BAdd calls register the controls with the base class in this order, with
                // twrr first.
                BAdd(twrr);
                BAdd(Type);
                BAdd(Frequency);
                BAdd(Amplitude);
                BAdd(Offset);
                BAdd(Symmetry);
                BAdd(Phase);
                BAdd(Sweep);
                BAdd(SweepFrequency);
                BAdd(SweepTime);
                BAdd(Damp);
                BAdd(DampAmplitude);
                BAdd(DampTime);

                // Runs the recompute once so the native block holds the defaults above before any
                // control changes.
                OnEventConfig();
                __fcompleted = true;
            }
            finally
            {
                // If any step threw, base.Dispose(true) runs before the exception leaves the
                // constructor.
                if (!__fcompleted) base.Dispose(true);
            }
        }
        /// <summary>
        /// Cached handler pointing at OnEventConfig; it is set before any control subscribes to it.
        /// </summary>
        private SimpleEvent pEventConfig;
        public event SimpleEvent EventConfig {
            // Synchronized add and remove lock on this instance, so concurrent subscribers do not
            // lose each other's handlers when combining delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pEventConfigHandlers = (SimpleEvent)System.Delegate.Combine(pEventConfigHandlers, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pEventConfigHandlers = (SimpleEvent)System.Delegate.Remove(pEventConfigHandlers, value); }
        }
        protected void raise_EventConfig()
        {
            SimpleEvent __ev = null;

            // The handler list is copied to a local first, so a concurrent remove cannot turn it
            // null between the check and the call.
            __ev = pEventConfigHandlers;
            if ((__ev != null))
            {
                __ev();
            }

        }
        /// <summary>
        /// Guard against re-entry: while OnEventConfig is running, any nested call, for instance
        /// from a control whose Event fires during the update, returns at once.
        /// </summary>
        protected bool feventbusy = false;
        private static string szSine = "Sine", szTriangle = "Triangle", szSquare = "Square", szRampUp = "Ramp-Up", szRampDown = "Ramp-Down", szNoise = "Noise";
        private unsafe void OnEventConfig()
        {
            if (feventbusy)
                return;
            feventbusy = true;

            // The sweep and damp inputs are only editable while their switch is on.
            SweepFrequency.Enabled = Sweep.Checked;
            SweepTime.Enabled = Sweep.Checked;
            DampAmplitude.Enabled = Damp.Checked;
            DampTime.Enabled = Damp.Checked;

            pcfgawg->trigrsc = twrr.trigsrc;
            pcfgawg->cSweepSamples = 1;
            // For example, Type index 0 (Sine) gives FUNCAWG 1.
            pcfgawg->funct = (FUNCAWG)(Type.Index + 1);
            pcfgawg->hz = Frequency.Value;
            pcfgawg->vpp = Amplitude.Value;
            pcfgawg->voffset = Offset.Value;
            // The block takes fractions: Symmetry 50 % gives 0.5, and Phase 90 deg gives 0.25.
            pcfgawg->percentsym = Symmetry.Value / 100;
            pcfgawg->degphasenorm = Phase.Value / 360;
            // These neutral defaults are written on every pass; the sweep and damp branches below
            // overwrite them only when those modes are on.
            pcfgawg->percentstepsym = 0.5;
            pcfgawg->percentampsymdn = 0.5;
            pcfgawg->percentsweepphase = 0;
            pcfgawg->percentstepphase = 0;
            pcfgawg->nFrequencyDir = (Sweep.Checked ? 1 : 0);
            if (pcfgawg->nFrequencyDir != 0)
            {
                double f1 = Frequency.Value;
                double f2 = SweepFrequency.Value;
                // The carrier is centred on the midpoint m, and k picks the direction of travel.
                // With the defaults f1 = 20 kHz and f2 = 1 kHz: m = 10500, k = 20, so step mode 5
                // is chosen with depth (20000 - 10500) / 10500 ≈ 0.905.
                double m = (f1 + f2) / 2, k = f1 / f2;

                pcfgawg->hz = m;
                if (k < 1)
                {
                    pcfgawg->nStepDir = 4;
                    pcfgawg->percentstepsym = 1;
                    pcfgawg->fmComponentDepth = (f2 - m) / m;
                }
                else
                {
                    pcfgawg->nStepDir = 5;
                    pcfgawg->percentstepsym = 0;
                    pcfgawg->fmComponentDepth = (f1 - m) / m;
                }
                // The step rate is the inverse of the sweep time, so 1 ms gives 1000 Hz.
                pcfgawg->hzStepRate = 1 / SweepTime.Value;
            }
            pcfgawg->fampmod = Damp.Checked ? 1 : 0;
            if (pcfgawg->fampmod != 0)
            {
                double a0, a1, av, kup, kdn;

                a1 = Amplitude.Value;
                a0 = DampAmplitude.Value;
                // av is the mean of the two magnitudes, and it takes the sign of whichever
                // amplitude is larger in size when that one is negative. kdn and kup are each end
                // expressed as a fraction of av, minus 1. If both amplitudes are 0, av is 0 and
                // these ratios come out NaN in double arithmetic.
                av = (Math.Abs(a1) + Math.Abs(a0)) / 2;
                if ((Math.Abs(a1) >= Math.Abs(a0) && a1 < 0) || (Math.Abs(a1) <= Math.Abs(a0) && a0 < 0))
                {
                    av = -av;
                }
                kdn = a1 / av - 1;
                kup = a0 / av - 1;
                pcfgawg->vpp = av;
                // Example: a1 = 3.3 and a0 = 1 give av = 2.15, kdn ≈ 0.535 and kup ≈ -0.535. Since
                // a1 ≥ a0, mode 5 is chosen with depth 0.535 and phase 0. A negative av swaps
                // which mode goes with which ordering.
                if (av > 0)
                {
                    if (a1 < a0)
                    {
                        pcfgawg->nampmod = 4;
                        pcfgawg->percentampsymdn = 1;
                        pcfgawg->percentslidedepth = Math.Abs(kup - kdn) / 2;
                        pcfgawg->percentslidephase = kup - pcfgawg->percentslidedepth;
                    }
                    else
                    {
                        pcfgawg->nampmod = 5;
                        pcfgawg->percentampsymdn = 0;
                        pcfgawg->percentslidedepth = Math.Abs(kdn - kup) / 2;
                        pcfgawg->percentslidephase = kdn - pcfgawg->percentslidedepth;
                    }

                }
                else
                {
                    if (a1 < a0)
                    {
                        pcfgawg->nampmod = 5;
                        pcfgawg->percentampsymdn = 0;
                        pcfgawg->percentslidedepth = Math.Abs(kdn - kup) / 2;
                        pcfgawg->percentslidephase = kdn - pcfgawg->percentslidedepth;
                    }
                    else
                    {
                        pcfgawg->nampmod = 4;
                        pcfgawg->percentampsymdn = 1;
                        pcfgawg->percentslidedepth = Math.Abs(kup - kdn) / 2;
                        pcfgawg->percentslidephase = kup - pcfgawg->percentslidedepth;
                    }
                }
                {
                    // The modulation rate is the inverse of the damp time: 0.5 ms gives 2000 Hz.
                    pcfgawg->hzAmpModulationRate = 1 / DampTime.Value;
                }
            }

            // Only when the OOAwgTWRR control is neither Slave nor AutoRun is its run time
            // replaced by the computed RunTime; otherwise the value set there is kept.
            if (!twrr.Slave && !twrr.AutoRun)
            {
                twrr.RunTime.Value = RunTime;
            }
            pcfgawg->secRunLength = twrr.RunTime.Value;
            pcfgawg->nReps = (int)twrr.Replay.Value;
            pcfgawg->secPreDelay = twrr.DelayTime.Value;

            // The flag is cleared before listeners are told, so a listener that changes a control
            // triggers a fresh recompute.
            feventbusy = false;

            raise_EventConfig();
        }
        /// <summary>
        /// Returns the length of one full cycle. With either mode on, this is the longer of the
        /// active sweep and damp times (the defaults give 1 ms). With both off, it is one carrier
        /// period, for example 1 / 20 kHz = 50 µs.
        /// </summary>
        public double RunTime
        {
            get
            {
                double Time;
                if (Sweep.Checked || Damp.Checked)
                {
                    double TimeSweep, TimeDamp;

                    if (Damp.Checked)
                        TimeDamp = DampTime.Value;
                    else
                        TimeDamp = 0;
                    if (Sweep.Checked)
                        TimeSweep = SweepTime.Value;
                    else
                        TimeSweep = 0;
                    Time = Math.Max(TimeSweep, TimeDamp);
                }
                else
                {
                    Time = 1 / Frequency.Value;
                }
                return Time;
            }
        }
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            // Each key is the prefix plus ".sweep." plus a leaf name; for example, szKey "awg"
            // gives "awg.sweep.type", which is the same string the constructor passes. twrr
            // receives the bare "awg.sweep." prefix.
            szKey += ".sweep.";
            Type.SaveSettings(cfg, szKey + "type");
            Frequency.SaveSettings(cfg, szKey + "frequency");
            Amplitude.SaveSettings(cfg, szKey + "amplitude");
            Offset.SaveSettings(cfg, szKey + "offset");
            Symmetry.SaveSettings(cfg, szKey + "symmetry");
            Phase.SaveSettings(cfg, szKey + "phase");
            Sweep.SaveSettings(cfg, szKey + "sweep.enabled");
            SweepFrequency.SaveSettings(cfg, szKey + "sweep.frequency");
            SweepTime.SaveSettings(cfg, szKey + "sweep.time");
            Damp.SaveSettings(cfg, szKey + "damp.enabled");
            DampAmplitude.SaveSettings(cfg, szKey + "damp.amplitude");
            DampTime.SaveSettings(cfg, szKey + "damp.time");
            twrr.SaveSettings(cfg, szKey);
        }
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            // Uses the same key layout as SaveSettings, so the two must list the same leaf names.
            szKey += ".sweep.";
            Type.LoadSettings(cfg, szKey + "type");
            Frequency.LoadSettings(cfg, szKey + "frequency");
            Amplitude.LoadSettings(cfg, szKey + "amplitude");
            Offset.LoadSettings(cfg, szKey + "offset");
            Symmetry.LoadSettings(cfg, szKey + "symmetry");
            Phase.LoadSettings(cfg, szKey + "phase");
            Sweep.LoadSettings(cfg, szKey + "sweep.enabled");
            SweepFrequency.LoadSettings(cfg, szKey + "sweep.frequency");
            SweepTime.LoadSettings(cfg, szKey + "sweep.time");
            Damp.LoadSettings(cfg, szKey + "damp.enabled");
            DampAmplitude.LoadSettings(cfg, szKey + "damp.amplitude");
            DampTime.LoadSettings(cfg, szKey + "damp.time");
            twrr.LoadSettings(cfg, szKey);
        }
        /// <summary>
        /// Frees the native block and its sweep buffer, and the values this object built.
        /// </summary>
        private unsafe void FreeResources()
        {
            // The sweep buffer is freed first because its address is read from the block. Nulling
            // pcfgawg makes a second call skip this step.
            if (pcfgawg != null)
            {
                Module1.delete((void*)pcfgawg->rgSweept);
                Module1.delete(pcfgawg);
                pcfgawg = null;
            }
            // Sweep and Damp are OOLogic, and they sit in this OOValue array together with the
            // OOValue controls. Null entries are skipped, so the array also covers controls that
            // were never created.
            OOValue[] rgValue = new OOValue[] { Type, Frequency, Amplitude, Offset, Symmetry, Phase, Sweep, SweepFrequency, SweepTime, Damp, DampAmplitude, DampTime };
            for (int i = 0; i < rgValue.Length; i++)
            {
                if (rgValue[i] != null)
                    rgValue[i].Dispose();
            }
            if (twrr != null)
                twrr.Dispose();
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The base object is disposed even if FreeResources() throws.
            if (disposing)
            {
                try
                {
                    FreeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // When not disposing, managed controls are left alone and only the base class is
                // told.
                base.Dispose(false);
            }
        }
    }
}
