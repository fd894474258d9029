/*
 * Holds the spectrum view's settings as OOValue and OOLogic controls and keeps them consistent
 * with each other as the user edits them. The constructor builds each control with its range and
 * presets, then hooks its Event to a handler; the handlers recompute dependent ranges and values
 * (bins, samples, resolution, start/stop against center/span, magnitude units), and many of them
 * end by raising EventConfig or EventView for listeners. Two flags, fmychange and
 * fMyFreqRBWChange, are set around writes made by this class so that handlers reached again
 * through those writes do not recompute in a loop. The remaining methods convert between screen
 * positions, bin indices, frequencies and magnitudes in dBV or the selected unit, and SaveSettings
 * and LoadSettings persist every control.
 */
using System.Runtime.InteropServices;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Spectrum: class for control configuration, frequency and level in units
    /// </summary>
    public partial class OOSpectrumConfig : OOBat
    {
        /// <summary>
        /// Raised through OnEventConfig, which many handlers call as their last step after a
        /// setting changed and its dependent values were recomputed.
        /// </summary>
        public event SimpleEvent EventConfig;
        protected void raise_EventConfig()
        {
            // Copying the delegate to a local before the null test means a handler removed on
            // another thread between the test and the call cannot leave a null to invoke.
            SimpleEvent handler = EventConfig;
            if ((handler != null))
            {
                handler();
            }
        }

        /// <summary>
        /// In this class only FreqLabel and MagRange are wired to OnEventView, so this event marks
        /// changes that alter the view without passing through the frequency or unit handlers.
        /// </summary>
        public event SimpleEvent EventView;
        protected void raise_EventView()
        {
            SimpleEvent handler = EventView;
            if ((handler != null))
            {
                handler();
            }
        }
        /// <summary>
        /// Preset texts are FFT, CZT0, CZT and, when Utils.AttilaTheHun is set, DFT; the handlers
        /// compare Algorithm.Text against "FFT" and "CZT" only, so CZT0 and DFT take the non-CZT
        /// paths and skip the FFT power-of-two snapping.
        /// </summary>
        public OOValue Algorithm;
        /// <summary>
        /// Index 0 (Bins) keeps FreqPoints and recomputes FreqRBW when the range changes; index 1
        /// (Resolution) keeps the RBW and recomputes FreqPoints from it.
        /// </summary>
        public OOValue FreqKeep;
        /// <summary>
        /// Read through FreqLimitz, where 0 means Auto; its style, range and presets are rebuilt by
        /// CheckFrequencies.
        /// </summary>
        public OOValue FreqLimit;
        public OOValue FreqStart;
        public OOValue FreqStop;
        public OOValue FreqCenter;
        public OOValue FreqSpan;
        public OOValue FreqScale;
        /// <summary>
        /// Index 0 is Center/Span and index 1 Start/Stop; the Set* helpers and the start, stop,
        /// center and span handlers branch on it to decide which pair is entered and which is
        /// derived.
        /// </summary>
        public OOValue FreqMode;
        public OOValue FreqRBW;
        /// <summary>
        /// 0 is the Auto special value, resolved by NFreqSamples; outside CZT the count is tied to
        /// the bins as samples = (bins - 1) * 2.
        /// </summary>
        public OOValue FreqSamples;
        public OOValue FreqPoints;
        public OOValue FreqLabel;
        public OOValue FreqTrack;           // do we track the frequency of the signal during measurement for improved accuracy
        public OOLogic CutDC;               // cut 0 and first Bin;
        public OOValue MagUnits;
        public OOValue MagTop;
        public OOValue MagRange;
        public OOValue MagRef;
        public OOValue MoveStep;
        public OOValue TrackThr;
        public OOValue TrackMin;
        public OOValue TrackMax;
        public OOLogic TrackLimits;
        public OOValue SearchThr;
        public OOValue SearchExcursion;
        public OOLogic SearchLimits;
        public OOValue MeasureHarmonics;
        public OOValue MeasureExcursion;
        public OOLogic MeasureAlias;
        /// <summary>
        /// Persisted as its integer value under spectrum.default.window.
        /// </summary>
        public TSpectrumWindow DefWindow;
        public OODrawStyle DrawStyle;
        public OODraw DrawBack;
        public OODraw DrawAxis;
        public OODraw DrawText;
        /// <summary>
        /// Not assigned in the constructor; LoadSettings reads it with Average as the default.
        /// </summary>
        public TTrigFilter Sampling;
        public OOBatWrk wrk;
        /// <summary>
        /// Reentrancy guard for OnEventTrackMin and OnEventTrackMax while one of them writes the
        /// other control.
        /// </summary>
        public bool fmychange;
        /// <summary>
        /// Set while FreqRBW, FreqPoints or FreqSamples are written by this class, so
        /// OnEventFreqRBW ignores those writes and OnEventFreqPoints only syncs the sample count
        /// before returning.
        /// </summary>
        public bool fMyFreqRBWChange;
        /// <summary>
        /// Reference level in volts for the logarithmic units: 1.0 for dBV, 0.775 for dBu,
        /// MagRef.Value / sqrt(2) for dB; recomputed in OnEventMagUnits and used as the 20 *
        /// log10(vref) offset by Y2M, M2Y, M2U and U2M.
        /// </summary>
        public double vref;
        /// <summary>
        /// wrk may be null; it selects several defaults (FreqMode Start/Stop against Center/Span,
        /// MeasureHarmonics 50 and 20 against 10 and 10) and, in CheckFrequencies, the free-valued
        /// FreqLimit.
        /// </summary>
        public OOSpectrumConfig(OOBatWrk wrk)
        {
            // success stays false if any step below throws, so the finally block disposes the base
            // before the exception leaves the constructor.
            bool success = false;
            try
            {
                this.wrk = wrk;

                LName = "Config";
                Name = LName;
                DrawStyle = new OODrawStyle("spectrum");
                DrawBack = new OODraw(DrawStyle, SystemColors.Window, false, "spectrum.draw.back");
                DrawAxis = new OODraw(DrawStyle, SystemColors.WindowFrame, false, "spectrum.draw.grid");
                DrawText = new OODraw(DrawStyle, SystemColors.WindowText, false, "spectrum.draw.fore");
                DefWindow = TSpectrumWindow.Hann;
                CutDC = new OOLogic("spectrum.cutdc", false);      // cut DC in FFT
                CutDC.Name = "Zero offset";

                // ranges
                MagUnits = new OOValue(TValueStyle.Preset, TPresetStep.Step125, "", "spectrum.units", "dBV");
                // Index 2 is dBV in the preset order added below (Vpeak, Vrms, dBV, dBu, dB), the
                // same order the Units property and the switch statements in the conversion
                // methods rely on.
                MagUnits.Index = 2;
                MagUnits.Name = "Units";
                MagUnits.PresetAdd("Vpeak");
                MagUnits.PresetAdd("Vrms");
                MagUnits.PresetAdd("dBV");
                MagUnits.PresetAdd("dBu");
                MagUnits.PresetAdd("dB");

                // Top of the magnitude axis in the current unit; 30 dBV with the 150 dB MagRange
                // below means the plot runs from 30 down to -120 dBV.
                MagTop = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dBV", "spectrum.magnitude.top", "30 dBV");
                MagTop.Value = 30.0;
                MagTop.Name = "Ref";
                MagTop.MinMax(-100.0, 100.0, 10.0, 1.0);

                MagRange = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dBV", "spectrum.magnitude.range", "150 dBV");
                MagRange.Value = 150.0;
                MagRange.Name = "Range";
                MagRange.MinMax(1.0, 200.0, 10.0, 1.0);
                MagRange.EnableLoad = true;
                // Used only in dB units, where vref becomes MagRef / sqrt(2), so the default 1 V
                // gives vref of about 0.707; OnEventMagUnits enables it only while MagUnits index
                // 4 is selected.
                MagRef = new OOValue(TValueStyle.Full, TPresetStep.Step125, "V", "spectrum.magnitude.ref", "1 V");
                MagRef.Enabled = false;
                MagRef.Value = 1.0;
                MagRef.Name = "0dB Pk";
                MagRef.MinMax(1E-06, 1000.0);
                // Matches the default dBV unit.
                vref = 1.0;

                Algorithm = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "spectrum.frequency.algorithm", "FFT");
                Algorithm.Name = "Algorithm";
                Algorithm.PresetAdd("FFT");
                Algorithm.PresetAdd("CZT0");
                Algorithm.PresetAdd("CZT");
                // The same flag also selects the free-valued FreqLimit in CheckFrequencies and the
                // 0.001 Hz Auto step in OnEventFreqMode.
                if (Utils.AttilaTheHun)
                {
                    Algorithm.PresetAdd("DFT");
                }

                FreqKeep = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "spectrum.frequency.keep", "Bins");
                FreqKeep.Name = "Keep";
                FreqKeep.PresetAdd("Bins");
                FreqKeep.PresetAdd("Resolution");

                FreqLimit = new OOValue(TValueStyle.Preset, TPresetStep.Step125, "Hz", "spectrum.frequency.limit", "Auto");
                FreqLimit.Name = "Spec";

                FreqStart = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.frequency.start", "0 Hz");
                FreqStart.Name = "Start";
                FreqStart.MinMax(1.0, 50e6);
                FreqStart.Value = 1000.0;

                FreqStop = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.frequency.stop", "2 MHz");
                FreqStop.Name = "Stop";
                FreqStop.MinMax(1.0, 50e6);
                FreqStop.Value = 10000.0;

                FreqCenter = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.frequency.center", "1 MHz");
                FreqCenter.Name = "Center";
                FreqCenter.MinMax(1.0, 2e6);
                FreqCenter.Value = 1000.0;

                FreqSpan = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.frequency.span", "2 MHz");
                FreqSpan.Name = "Span";
                FreqSpan.MinMax(1.0, 50e6);
                FreqSpan.Value = 2e6;

                FreqRBW = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.frequency.rbw", "1 Hz");
                FreqRBW.Name = "Resolution";
                FreqRBW.MinMax(1.0, 1E5);
                FreqRBW.Value = 1.0;

                // For FFT the bins snap to 2^k + 1, so within the initial 33 to 513 range the
                // reachable counts are 33, 65, 129, 257 and 513; OnEventAlgorithm later widens the
                // maximum to instinfo.ADC.buffer / 2 + 1.
                FreqPoints = new OOValue(TValueStyle.Full, TPresetStep.Step359, "", "spectrum.frequency.points", "1048577"); // max 1048576*2+1
                FreqPoints.Name = "Bins";
                FreqPoints.MinMax(33, 513, 33, 1.0);
                FreqPoints.Value = 513.0;

                // The default 1024 equals (513 - 1) * 2, matching the default bin count; a value
                // of 0 shows as Auto.
                FreqSamples = new OOValue(TValueStyle.Full, TPresetStep.Step124, "", "spectrum.frequency.samples", "1048576"); // max 1048576*2
                FreqSamples.SpecialValue = 0;
                FreqSamples.SpecialText = "Auto";
                FreqSamples.Name = "Samples";
                FreqSamples.MinMax(64, 1024, 64, 1.0);
                FreqSamples.Value = 1024.0;

                FreqScale = new OOValue(TValueStyle.Preset, TPresetStep.Step125, "", "spectrum.frequency.scale", "Linear");
                FreqScale.Name = "Scale";
                FreqScale.PresetAdd("Linear");
                FreqScale.PresetAdd("Logarithmic");

                // The initial text depends on wrk: Start/Stop with a worker, Center/Span without
                // one.
                FreqMode = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "spectrum.frequency.mode", (wrk != null ? "Start/Stop" : "Center/Span"));
                // when radio buttons toggle, index is toggled first loading still old Text value!
                FreqMode.Name = "Mode";
                FreqMode.PresetAdd("Center/Span");
                FreqMode.PresetAdd("Start/Stop");

                FreqLabel = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "spectrum.frequency.label", "Auto");
                FreqLabel.Name = "Labels";
                FreqLabel.PresetAdd("Auto");
                FreqLabel.PresetAdd("Center/Span");
                FreqLabel.PresetAdd("Start/Stop");
                FreqLabel.PresetAdd("Grid");

                FreqTrack = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "spectrum.frequency.track", "Disabled");
                FreqTrack.Name = "Track";

                // 0 displays as Disabled; TrackMinHz and TrackMaxHz substitute the range minimum
                // or maximum for it, and the TrackMin/TrackMax handlers skip the ordering check
                // while either side is 0.
                TrackMin = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.track.min", "Disabled");
                TrackMin.Name = "Minimum";
                TrackMin.SpecialText = "Disabled";
                TrackMin.SpecialValue = 0.0;
                TrackMin.MinMax(1.0, 1E08, 1.0, 1.0);

                TrackMax = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "spectrum.track.max", "Disabled");
                TrackMax.Name = "Maximum";
                TrackMax.SpecialText = "Disabled";
                TrackMax.SpecialValue = 0.0;
                TrackMax.MinMax(1.0, 1E08, 1.0, 1.0);

                // 999 is the Auto marker; OnEventMagUnits writes that exact value back when it
                // rescales the threshold into another unit, so Auto survives unit changes.
                TrackThr = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dB", "spectrum.track.threshold", "Auto");
                TrackThr.Name = "Threshold";
                TrackThr.SpecialText = "Auto";
                TrackThr.SpecialValue = 999.0;
                TrackThr.MinMax(-100.0, 0.0, 10.0, 1.0);

                TrackLimits = new OOLogic("spectrum.track.limits", true);
                TrackLimits.Name = "Track Limits";

                SearchLimits = new OOLogic("spectrum.search.limits", true);
                SearchLimits.Name = "Search Limits";

                // Same Auto marker scheme as TrackThr.
                SearchThr = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dB", "spectrum.search.threshold", "Auto");
                SearchThr.Name = "Threshold";
                SearchThr.SpecialText = "Auto";
                SearchThr.SpecialValue = 999.0;
                SearchThr.MinMax(-100.0, 0.0, 10.0, 1.0);

                SearchExcursion = new OOValue(TValueStyle.Full, TPresetStep.Step1, "dB", "spectrum.search.excursion", "6 dB");
                SearchExcursion.Name = "Excursion";
                SearchExcursion.MinMax(0.0, 100.0, 1.0, 1.0);

                MoveStep = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "spectrum.search.step", "Pixel");
                MoveStep.Name = "Move step";
                MoveStep.PresetAdd("Pixel");
                MoveStep.PresetAdd("Bins");

                // With a worker the text default is 50 and the value 20; without one both are 10.
                MeasureHarmonics = new OOValue(TValueStyle.Full, TPresetStep.Step125, "", "spectrum.measure.harmonics", (this.wrk != null ? "50" : "10"));
                MeasureHarmonics.Name = "Harmonics";
                MeasureHarmonics.MinMax(1.0, 50.0, 1.0, 1.0);
                MeasureHarmonics.Value = (this.wrk != null) ? 20 : 10;

                MeasureExcursion = new OOValue(TValueStyle.Full, TPresetStep.Step1, "dB", "spectrum.measure.excursion", "0 dB");
                MeasureExcursion.Name = "Excursion";
                MeasureExcursion.MinMax(0.0, 100.0, 1.0, 1.0);
                MeasureExcursion.Value = 0.0;

                MeasureAlias = new OOLogic("spectrum.measure.alias", false);
                MeasureAlias.Name = "Search for aliased harmonics";

                // events
                Algorithm.Event += OnEventAlgorithm;
                // Start and stop use different handlers: OnEventStop rebuilds the RBW range from
                // the spectrum limit and then calls OnEventStartStop, which FreqStart uses
                // directly. FreqScale shares OnEventFreqMode with FreqMode because a log scale
                // changes the lower bound of start and stop.
                FreqLimit.Event += OnEventFreqLimit;
                FreqScale.Event += OnEventFreqMode;
                FreqMode.Event += OnEventFreqMode;
                FreqStart.Event += OnEventStartStop;
                FreqStop.Event += OnEventStop;
                FreqCenter.Event += OnEventCenter;
                FreqSpan.Event += OnEventSpan;
                FreqLabel.Event += OnEventView;
                FreqRBW.Event += OnEventFreqRBW;
                FreqPoints.Event += OnEventFreqPoints;
                FreqSamples.Event += OnEventFreqSamples;

                // These settings need no recalculation here and go straight to EventConfig.
                FreqTrack.Event += OnEventConfig;
                CutDC.Event += OnEventConfig;

                TrackMin.Event += OnEventTrackMin;
                TrackMax.Event += OnEventTrackMax;
                TrackThr.Event += OnEventConfig;

                MagTop.Event += OnEventConfig;
                MagRange.Event += OnEventView;
                MagUnits.Event += OnEventMagUnits;
                MagRef.Event += OnEventMagRef;

                TrackLimits.Event += OnEventTrackLimits;
                SearchLimits.Event += OnEventSearchLimits;

                MeasureHarmonics.Event += OnEventConfig;
                MeasureExcursion.Event += OnEventConfig;
                MeasureAlias.Event += OnEventConfig;

                // Only these ten controls are passed to BAdd; the others are reached through their
                // public fields.
                BAdd(Algorithm);
                BAdd(FreqLimit);
                BAdd(FreqStart);
                BAdd(FreqStop);
                BAdd(FreqRBW);
                BAdd(FreqPoints);
                BAdd(FreqSamples);
                BAdd(MagUnits);
                BAdd(MagTop);
                BAdd(MagRef);

                // Reached only when every step above completed.
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Returns 1 when FreqTrack is enabled and its index is above 0, otherwise 0; both operands
        /// of the non-short-circuit &amp; are evaluated.
        /// </summary>
        public int IsFreqTrack
        {
            get
            {
                // is freq track turned on?
                if (FreqTrack.Enabled & (FreqTrack.Index > 0))
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// The Disabled value 0 is replaced by TrackMin.Min, which OnEventFreqMode sets to the
        /// frequency step.
        /// </summary>
        public double TrackMinHz
        {
            get
            {
                double hz = TrackMin.Value;
                if (hz == 0.0)
                    hz = TrackMin.Min;
                return hz;
            }
        }

        /// <summary>
        /// Likewise 0 maps to TrackMax.Max, the frequency limit set in OnEventFreqMode.
        /// </summary>
        public double TrackMaxHz
        {
            get
            {
                double hz = TrackMax.Value;
                if (hz == 0.0)
                    hz = TrackMax.Max;
                return hz;
            }
        }
        /// <summary>
        /// Keeps TrackMin &lt;= TrackMax while both are active: a new minimum above the maximum
        /// raises the maximum to it with ValueProg; otherwise TrackMax is reset from its ValueUser,
        /// so a maximum pushed up earlier can return to the user's setting once the minimum drops.
        /// Example: max 5 kHz and min set to 8 kHz gives max 8 kHz.
        /// </summary>
        public void OnEventTrackMin()
        {
            // fmychange stops OnEventTrackMax, reached if writing TrackMax raises its event, from
            // adjusting TrackMin in return; OnEventConfig still runs either way.
            if (!fmychange)
            {
                fmychange = true;
                // A 0 on either side means Disabled and suspends the ordering check.
                if (TrackMax.Value < TrackMin.Value & TrackMin.Value != 0.0 & TrackMax.Value != 0.0)
                {
                    TrackMax.ValueProg = TrackMin.Value;
                }
                else
                {
                    TrackMax.Value = TrackMax.ValueUser;
                }
                fmychange = false;
            }
            OnEventConfig();
        }
        /// <summary>
        /// Mirror of OnEventTrackMin: a maximum set below the minimum pulls the minimum down to it,
        /// otherwise TrackMin is reset from its ValueUser.
        /// </summary>
        public void OnEventTrackMax()
        {
            if (!fmychange)
            {
                fmychange = true;
                if (TrackMax.Value < TrackMin.Value & TrackMin.Value != 0 & TrackMax.Value != 0)
                {
                    TrackMin.ValueProg = TrackMax.Value;
                }
                else
                {
                    TrackMin.Value = TrackMin.ValueUser;
                }
                fmychange = false;
            }
            OnEventConfig();
        }
        /// <summary>
        /// Enables or disables the three tracking controls together with the checkbox; their values
        /// are left as they are.
        /// </summary>
        public void OnEventTrackLimits()
        {
            bool on = TrackLimits.Checked;
            TrackMin.Enabled = on;
            TrackMax.Enabled = on;
            TrackThr.Enabled = on;
            OnEventConfig();
        }
        /// <summary>
        /// Unlike OnEventTrackLimits, this does not raise EventConfig.
        /// </summary>
        public void OnEventSearchLimits()
        {
            bool on = SearchLimits.Checked;
            SearchThr.Enabled = on;
            SearchExcursion.Enabled = on;
        }

        // frequency part, some shortcuts

        public int NFreqSamples
        {
            // Auto (0) derives the count from the bins: for CZT ceil(FreqSpectum * 2 * (bins - 1)
            // / (FreqSpectum - FreqMin)), e.g. a 10 kHz limit, FreqMin 9 kHz and 513 bins give
            // 10240; otherwise ceil((bins - 1) * 2), e.g. 513 bins give 1024. The result is then
            // raised to at least 16 and capped at instinfo.ADC.buffer, the cap applied last.
            get
            {
                int nfreqsamples;
                double freqmax = FreqSpectum;
                double freqmin = FreqMin;
                nfreqsamples = (int)FreqSamples.Value;          // 0 Auto
                if (nfreqsamples == 0)
                {
                    if (Algorithm.Text == "CZT")
                    {
                        nfreqsamples = (int)Math.Ceiling(freqmax * 2.0 * (FreqPoints.Value - 1.0) / (freqmax - freqmin));
                    }
                    else
                    {
                        nfreqsamples = (int)Math.Ceiling((FreqPoints.Value - 1.0) * 2.0);
                    }
                }
                if (nfreqsamples < 16)
                    nfreqsamples = 16;
                if (nfreqsamples > instinfo.ADC.buffer)
                    nfreqsamples = instinfo.ADC.buffer;
                return nfreqsamples;
            }
        }

        /// <summary>
        /// Lower edge of the center/span window, e.g. center 5500 Hz and span 9000 Hz give 1000 Hz.
        /// </summary>
        public double FreqMin
        {
            get
            {
                double hz;
                hz = FreqCenter.Value - FreqSpan.Value / 2.0;
                return hz;
            }
        }

        public double FreqMax
        {
            get
            {
                double hz;
                hz = FreqCenter.Value + FreqSpan.Value / 2.0;
                return hz;
            }
        }

        /// <summary>
        /// The FreqLimit value when one is set, else with Auto (0) the larger of start and stop,
        /// e.g. start 1000 and stop 10000 give 10000; non-CZT RBW and bins are computed against
        /// this, CZT against FreqSpan.
        /// </summary>
        public double FreqSpectum
        {
            get
            {
                double hz = FreqLimitz;
                if (hz == 0.0)
                {
                    hz = Math.Max(FreqStart.Value, FreqStop.Value);
                }
                return hz;
            }
        }

        /// <summary>
        /// Full style returns the entered value, 0 meaning Auto. Preset style divides SpecialValue,
        /// which CheckFrequencies sets to the top preset frequency, by 10^Index to match the decade
        /// presets built there: SpecialValue 1 MHz and index 2 give 10 kHz.
        /// </summary>
        public double FreqLimitz
        {
            get
            {
                double hz;
                if (FreqLimit.Style == TValueStyle.Full)
                {
                    hz = FreqLimit.Value;
                }
                else
                {
                    hz = FreqLimit.SpecialValue / Math.Pow(10.0, FreqLimit.Index);
                }
                return hz;
            }
        }

        /// <summary>
        /// The sample count is editable only for CZT; otherwise it follows the bins. Both ranges
        /// are reset from the ADC buffer first, because OnEventStop builds the RBW range from the
        /// bin limits and OnEventFreqPoints then re-snaps bins and resolution for the new
        /// algorithm.
        /// </summary>
        public void OnEventAlgorithm()
        {
            bool s = Algorithm.Text == "CZT";
            FreqSamples.Enabled = s;
            FreqSamples.Step = TPresetStep.Step124;
            FreqSamples.MinMax(64, instinfo.ADC.buffer);
            FreqPoints.Step = TPresetStep.Step359;
            FreqPoints.MinMax(33, instinfo.ADC.buffer / 2 + 1);
            OnEventStop();
            OnEventFreqPoints();
        }

        /// <summary>
        /// Outside CZT and with a fixed count, the bins follow the samples as samples / 2 + 1, e.g.
        /// 2048 gives 1025; Auto leaves the bins alone. OnEventFreqMode then recomputes the step,
        /// which depends on NFreqSamples.
        /// </summary>
        public void OnEventFreqSamples()
        {
            if ((Algorithm.Text != "CZT") & FreqSamples.Value != FreqSamples.SpecialValue)
            {
                FreqPoints.Value = FreqSamples.Value / 2.0 + 1.0;
            }
            OnEventFreqMode();
        }

        public void OnEventFreqPoints()
        {
            // FFT needs bins - 1 to be a power of two, so it is rounded to the nearest one in
            // log2: 700 bins give log2(699) of about 9.45, rounded to 9, so 513 bins.
            if (Algorithm.Text == "FFT")
            {
                FreqPoints.Value = Math.Round(Math.Pow(2.0, Math.Round(Math.Log(FreqPoints.Value - 1.0, 2.0)))) + 1.0;
            }
            // During a write made by this class only the sample count is synced, and the method
            // returns before touching FreqRBW again.
            if (fMyFreqRBWChange & (Algorithm.Text != "CZT") & FreqSamples.Value != FreqSamples.SpecialValue)
            {
                FreqSamples.Value = (FreqPoints.Value - 1.0) * 2.0;
            }
            if (fMyFreqRBWChange)
                return;
            // The flag keeps OnEventFreqRBW from turning the rounded RBW written below back into a
            // new bin count.
            fMyFreqRBWChange = true;
            if (Algorithm.Text == "CZT")
            {
                // For CZT, RBW = span / (bins - 1) through Utils.NiceValueN; the user's RBW is
                // saved and restored as ValueUser, which OnEventStartStop later reads in
                // Resolution mode.
                double hzrbw = FreqRBW.ValueUser;
                FreqRBW.Value = Utils.NiceValueN(FreqSpan.Value / (FreqPoints.Value - 1.0));
                FreqRBW.ValueUser = hzrbw;
            }
            else
            {
                // Non-CZT algorithms cover 0 to FreqSpectum, so RBW is FreqSpectum / (bins - 1),
                // e.g. 10 kHz and 513 bins give about 19.5 Hz before rounding.
                double hzrbw = FreqRBW.ValueUser;
                FreqRBW.Value = Utils.NiceValueN(FreqSpectum / (FreqPoints.Value - 1.0));
                FreqRBW.ValueUser = hzrbw;
            }
            // The flag is still set here, so if this write leads back into OnEventFreqPoints, the
            // nested call only syncs the samples and returns.
            if ((Algorithm.Text != "CZT") & FreqSamples.Value != FreqSamples.SpecialValue)
            {
                FreqSamples.Value = (FreqPoints.Value - 1.0) * 2.0;
            }
            fMyFreqRBWChange = false;
            OnEventFreqMode();
        }

        /// <summary>
        /// Turns an entered RBW into a bin count: round(span / RBW) + 1 for CZT, round(FreqSpectum
        /// / RBW) + 1 otherwise, e.g. 10 kHz / 20 Hz gives 501, which OnEventFreqPoints snaps to
        /// 513 for FFT if the write raises the bins event. Writes made while fMyFreqRBWChange is
        /// set are ignored.
        /// </summary>
        public void OnEventFreqRBW()
        {
            if (fMyFreqRBWChange)
                return;
            if (Algorithm.Text == "CZT")
            {
                FreqPoints.Value = Math.Round(FreqSpan.Value / FreqRBW.Value) + 1.0;
            }
            else
            {
                FreqPoints.Value = Math.Round(FreqSpectum / FreqRBW.Value) + 1.0;
            }
        }

        private void OnEventFreqLimit()
        {
            OnEventFreqMode();
        }

        /// <summary>
        /// Rebuilds FreqLimit from instinfo.ADC: a free value from 0.001 Hz to maxspeed / 2, with 0
        /// as Auto, when Utils.AttilaTheHun is set or a worker exists; otherwise a list of four
        /// decade presets.
        /// </summary>
        public void CheckFrequencies()
        {
            if (Utils.AttilaTheHun || this.wrk != null)
            {
                FreqLimit.Style = TValueStyle.Full;
                FreqLimit.SpecialValue = 0.0;
                FreqLimit.SpecialText = "Auto";
                FreqLimit.Name = "Spec";
                FreqLimit.MinMax(0.001, instinfo.ADC.maxspeed / 2.0);
            }
            else
            {
                // The top preset is maxspeed / 2 capped at 10 MHz, and each further one a tenth of
                // the previous; SpecialValue keeps the top so FreqLimitz can recover each limit as
                // SpecialValue / 10^index.
                double hz = instinfo.ADC.maxspeed / 2.0;
                if (hz > 1e7) hz = 1e7;

                FreqLimit.Style = TValueStyle.Preset;
                FreqLimit.PresetClear();
                int n = (int)(instinfo.ADC.buffer / 2);
                FreqLimit.SpecialValue = hz;
                for (int i = 0; i < 4; i++)
                {
                    // The second figure in each label is the limit divided by half the buffer,
                    // times ten: with 1 MHz and a 65536-sample buffer, n is 32768 and band about
                    // 305 Hz.
                    double band = hz / n * 10.0;
                    FreqLimit.PresetAdd(Utils.NiceValue(hz, hz / 1000.0, "Hz") + " to " + Utils.NiceValue(band, band / 1000, "Hz"));
                    hz = hz / 10.0;
                }
            }

            // Applies the new limit to the frequency control ranges.
            OnEventFreqMode();
        }

        // set frequency limits and range
        private void OnEventFreqMode()
        {
            // Derives a step from the frequency limit and uses it as granularity and lower bound
            // for the frequency controls. With Auto the limit becomes FreqLimit.Max and the step a
            // fixed 0.001 Hz or 1 Hz; otherwise step = limit / (NFreqSamples - 1) * 20, e.g. 10
            // kHz and 1024 samples give about 195.5 Hz.
            double freqlim;
            double freqlimz = FreqLimitz;
            bool fauto = freqlimz == 0.0;
            if (fauto)
                freqlimz = FreqLimit.Max;
            double step;

            if (fauto)
            {
                if (Utils.AttilaTheHun)
                    step = 0.001;
                else
                    step = 1.0;
            }
            else
                step = freqlimz / (NFreqSamples - 1) * 20.0;
            freqlim = step;
            // for log scale limit extreme end by the lower limit
            double freqlog;
            // On a log scale start and stop may not reach 0, since X2Hz and Hz2X take log10(stop /
            // start); the step becomes their lowest value instead.
            if (FreqScale.Index == 0)
                freqlog = 0.0;
            else
                freqlog = freqlim;
            // linear start and stop are by the step only
            FreqStart.MinMax(freqlog, freqlimz, freqlim);
            FreqStop.MinMax(freqlog, freqlimz, freqlim);
            double freqmax;
            // For CZT the center stays one step inside the limit and the span cannot go below one
            // step; the other algorithms allow a center up to the limit and a span of 0.
            if (Algorithm.Text == "CZT")
            {
                freqmax = freqlimz - freqlim;
            }
            else
            {
                freqmax = freqlimz;
            }
            FreqCenter.MinMax(freqlim, freqmax);
            double fspanmin;
            if (Algorithm.Text == "CZT")
            {
                fspanmin = freqlim;
            }
            else
            {
                fspanmin = 0.0;
            }
            FreqSpan.MinMax(fspanmin, freqlimz, freqlim);

            // The tracking limits share the range and step of the frequency controls.
            TrackMin.MinMax(freqlim, freqlimz, freqlim);
            TrackMax.MinMax(freqlim, freqlimz, freqlim);
            // OnEventSpan re-clamps center, start and stop into the new ranges in Center/Span mode
            // and returns at once in Start/Stop mode.
            OnEventSpan();
            OnEventConfig();
        }

        // Update RBW range and value when the stop frequency changes.
        private void OnEventStop()
        {
            // Non-CZT only: the RBW limits follow from the bin limits as FreqSpectum / (max bins -
            // 1) to FreqSpectum / (min bins - 1), e.g. 10 kHz with bins 33 to 513 gives about 19.5
            // Hz to 312.5 Hz.
            if (Algorithm.Text != "CZT")
            {
                fMyFreqRBWChange = true;
                double hzrbw = FreqRBW.ValueUser;
                FreqRBW.Precision = 0.0;
                FreqRBW.MinMax(Utils.NiceValueN(FreqSpectum / (FreqPoints.Max - 1.0)), Utils.NiceValueN(FreqSpectum / (FreqPoints.Min - 1.0)));
                FreqRBW.Step = (Algorithm.Text == "FFT") ? TPresetStep.StepNone : TPresetStep.Step125;
                if (Algorithm.Text == "FFT")
                {
                    FreqRBW.PresetClear();
                    // FFT allows only power-of-two bin counts, so RBW becomes a preset list with
                    // one entry per doubling from min bins - 1 to max bins - 1: 32, 64, 128, 256
                    // and 512 give 312.5 Hz down to about 19.5 Hz for a 10 kHz spectrum.
                    for (int i = (int)(FreqPoints.Min - 1.0); i <= FreqPoints.Max - 1.0; i = i << 1)
                    {                                   // 1,2,4,8,...
                        FreqRBW.PresetAdd(Utils.NiceValueN(FreqSpectum / i));
                    }
                    FreqRBW.DoEventMinMax();
                }
                // Bins mode keeps the bin count and recomputes RBW; Resolution mode keeps RBW and
                // recomputes bins as FreqSpectum / RBW + 1 without rounding, then restores the
                // user's RBW.
                if (FreqKeep.Index == 0)
                {
                    FreqRBW.Value = Utils.NiceValueN(FreqSpectum / (FreqPoints.Value - 1.0));
                }
                else
                {
                    FreqPoints.Value = (FreqSpectum / FreqRBW.Value + 1.0);
                    FreqRBW.ValueUser = hzrbw;
                }
                fMyFreqRBWChange = false;
            }
            // Runs for every algorithm, so stop changes also refresh the span-based CZT
            // resolution.
            OnEventStartStop();
        }

        // Rescale with start and stop.
        private void OnEventStartStop()
        {
            // CZT resolves across the span rather than the whole spectrum, so its RBW range and
            // value use FreqSpan; in Resolution mode the bins come from the user's RBW as
            // NiceValueN(span / RBW) + 1.
            if (Algorithm.Text == "CZT")
            {
                fMyFreqRBWChange = true;
                double hzrbw = FreqRBW.ValueUser;
                FreqRBW.Precision = 0.0;
                FreqRBW.MinMax(Utils.NiceValueN(FreqSpan.Value / (FreqPoints.Max - 1.0)), Utils.NiceValueN(FreqSpan.Value / (FreqPoints.Min - 1.0)));
                FreqRBW.Step = TPresetStep.Step125;
                if (FreqKeep.Index == 0)
                {
                    FreqRBW.Value = Utils.NiceValueN(FreqSpan.Value / (FreqPoints.Value - 1.0));
                }
                else
                {
                    FreqPoints.Value = Utils.NiceValueN(FreqSpan.Value / hzrbw) + 1.0;
                    FreqRBW.ValueUser = hzrbw;
                }
                fMyFreqRBWChange = false;
            }
            // In Center/Span mode start and stop are derived and not fed back; this return also
            // skips OnEventConfig.
            if (FreqMode.Index == 0) // Center/Span
                return;
            // Start/Stop mode derives center and span, e.g. 1000 and 10000 Hz give 5500 Hz and
            // 9000 Hz; Math.Abs keeps the span positive if stop is below start.
            FreqCenter.Value = ((FreqStart.Value + FreqStop.Value) / 2.0);
            FreqSpan.Value = Math.Abs(FreqStop.Value - FreqStart.Value);
            OnEventConfig();
        }

        /// <summary>
        /// Center/Span mode only. The user's span is shrunk just enough to keep the window between
        /// 0 and FreqStop.Max: center 300 Hz with a 1000 Hz span gives span 600, start 0, stop 600.
        /// Restoring ValueUser afterwards lets a later move to a roomier center return to the full
        /// 1000 Hz.
        /// </summary>
        private void OnEventCenter()
        {
            if (FreqMode.Index != 0)
                return;
            double hzspan = FreqSpan.ValueUser;
            if ((FreqCenter.Value - hzspan / 2.0) < 0.0)
                FreqSpan.Value = (FreqCenter.Value * 2.0);
            else if ((FreqCenter.Value + hzspan / 2) > FreqStop.Max)
                FreqSpan.Value = ((FreqStop.Max - FreqCenter.Value) * 2);
            else
                FreqSpan.Value = hzspan;
            FreqStart.Value = (FreqCenter.Value - FreqSpan.Value / 2.0);
            FreqStop.Value = (FreqCenter.Value + FreqSpan.Value / 2.0);
            FreqSpan.ValueUser = hzspan;
            OnEventConfig();
        }

        /// <summary>
        /// Counterpart of OnEventCenter: the span is kept and the user's center moved just enough
        /// to fit, e.g. span 1000 Hz with center 300 Hz gives center 500, start 0, stop 1000; the
        /// user's center is restored as ValueUser so it comes back when the span narrows.
        /// </summary>
        private void OnEventSpan()
        {
            if (FreqMode.Index != 0)
                return;
            double hzcenter = FreqCenter.ValueUser;
            if ((hzcenter - FreqSpan.Value / 2.0) < 0.0)
                FreqCenter.Value = (FreqSpan.Value / 2.0);
            else if ((hzcenter + FreqSpan.Value / 2.0) > FreqStop.Max)
                FreqCenter.Value = (FreqStop.Max - FreqSpan.Value / 2.0);
            else
                FreqCenter.Value = hzcenter;
            FreqStart.Value = (FreqCenter.Value - FreqSpan.Value / 2.0);
            FreqStop.Value = (FreqCenter.Value + FreqSpan.Value / 2.0);
            FreqCenter.ValueUser = hzcenter;
            OnEventConfig();
        }

        /// <summary>
        /// Puts the lower edge at hz in either mode. In Center/Span mode the span is kept and the
        /// center set to hz + span / 2 while that stays below FreqSpan.Max; otherwise the span
        /// becomes hz and the center 1.5 * hz, which still puts the lower edge at hz.
        /// </summary>
        public void SetFreqStart(double hz)
        {
            if (FreqMode.Index == 0)
            {
                if ((hz + FreqSpan.Value / 2.0) < FreqSpan.Max) // enough span to center around f1
                {
                    FreqCenter.Value = hz + FreqSpan.Value / 2.0;
                }
                else
                {
                    FreqSpan.Value = hz;
                    FreqCenter.Value = hz + FreqSpan.Value / 2.0;
                }
                return;
            }
            FreqStart.Value = hz;
        }

        /// <summary>
        /// Center/Span mode converts the pair, e.g. 1000 and 3000 Hz give center 2000 and span
        /// 2000, and stores the span as ValueUser so OnEventCenter treats it as the user's choice.
        /// </summary>
        public void SetFreqStartStop(double hzStart, double hzStop)
        {
            if (FreqMode.Index == 0)
            {
                FreqCenter.Value = (hzStart + hzStop) / 2.0;
                FreqSpan.Value = hzStop - hzStart;
                FreqSpan.ValueUser = FreqSpan.Value;
                return;
            }
            FreqStart.Value = hzStart;
            FreqStop.Value = hzStop;
        }

        /// <summary>
        /// In Center/Span mode the span is kept while the lower edge stays above 0; otherwise the
        /// window becomes 0 to hz with center hz / 2.
        /// </summary>
        public void SetFreqStop(double hz)
        {
            if (FreqMode.Index == 0)
            {
                if ((hz - FreqSpan.Value / 2.0) > 0.0)
                {
                    FreqCenter.Value = hz - FreqSpan.Value / 2.0;
                }
                else
                {
                    FreqSpan.Value = hz;
                    FreqCenter.Value = hz / 2.0;
                }
                return;
            }
            FreqStop.Value = hz;
        }

        /// <summary>
        /// In Start/Stop mode both edges move around hz with the current span, e.g. hz 5000 and
        /// span 2000 give 4000 to 6000.
        /// </summary>
        public void SetFreqCenter(double hz)
        {
            if (FreqMode.Index == 0)
            {
                FreqCenter.Value = hz;
                return;
            }
            FreqStart.Value = hz - FreqSpan.Value / 2.0;
            FreqStop.Value = hz + FreqSpan.Value / 2.0;
        }

        /// <summary>
        /// In Start/Stop mode the edges are set around the current center.
        /// </summary>
        public void SetFreqSpan(double hz)
        {
            if (FreqMode.Index == 0)
            {
                FreqSpan.Value = hz;
                return;
            }
            double hzc = FreqCenter.Value;
            FreqStart.Value = hzc - hz / 2.0;
            FreqStop.Value = hzc + hz / 2.0;
        }

        /// <summary>
        /// Unit label by MagUnits index; index 0 yields V rather than the preset text Vpeak, and
        /// OnEventMagUnits compares MagTop.Type against these labels to tell which unit the current
        /// values are in.
        /// </summary>
        public string Units
        {
            get
            {
                string u;
                switch (MagUnits.Index)
                {
                    case 0:
                        u = "V";
                        break;
                    case 1:
                        u = "Vrms";
                        break;
                    case 2:
                        u = "dBV";
                        break;
                    case 3:
                        u = "dBu";
                        break;
                    case 4:
                        u = "dB";
                        break;
                    default:
                        u = "";
                        break;
                }
                return u;
            }
        }

        /// <summary>
        /// A new reference changes vref for dB, so the whole unit conversion runs again.
        /// </summary>
        private void OnEventMagRef()
        {
            OnEventMagUnits();
        }

        // Full preset Text value or not easy because of sqrt and log
        private void OnEventMagUnits()
        {
            // Converts MagTop and the search and tracking thresholds from the unit recorded in
            // MagTop.Type to the selected unit, going through dBV. The user values are read first
            // because the writes below change the displayed values.
            double hzuthr;
            double hzsthr;
            double hzutop;

            double hzurange = MagRange.ValueUser;
            hzutop = MagTop.ValueUser;
            hzsthr = SearchThr.ValueUser;
            hzuthr = TrackThr.ValueUser;

            // from
            if (MagTop.Type == "V")
            {
                // From V peak: dBV = 20 * log10(V / sqrt(2)), e.g. 1.414 V gives 0 dBV.
                hzutop = 20.0 * Math.Log10(hzutop / Math.Sqrt(2.0));
                hzsthr = 20.0 * Math.Log10(hzsthr / Math.Sqrt(2.0));
                hzuthr = 20.0 * Math.Log10(hzuthr / Math.Sqrt(2.0));
            }
            else if (MagTop.Type == "Vrms")
            {
                // From Vrms: dBV = 20 * log10(V), e.g. 1 Vrms gives 0 dBV.
                hzutop = 20.0 * Math.Log10(hzutop);
                hzsthr = 20.0 * Math.Log10(hzsthr);
                hzuthr = 20.0 * Math.Log10(hzuthr);
            }
            else  // unit is logarithmic
            {
                hzutop = hzutop;
                // Logarithmic thresholds are shifted back to dBV with the old vref, before vref is
                // replaced below.
                hzsthr = hzsthr - 20.0 * Math.Log10(vref);
                hzuthr = hzuthr - 20.0 * Math.Log10(vref);
            }
            // to
            vref = 1.0;
            // New reference: 0.775 V for dBu, MagRef / sqrt(2) for dB, 1 V for dBV and the linear
            // units.
            if (MagUnits.Text == "dBu")
            {
                vref = 0.775;
            }
            else if (MagUnits.Text == "dB")
            {
                vref = 1.0 * MagRef.Value / Math.Sqrt(2.0);
            }
            if (MagUnits.Index == 4)
            {
                MagRef.Enabled = true;
            }
            else
            {
                MagRef.Enabled = false;
            }

            // Each branch runs only when the kind of unit changes; moving between dBV, dBu and dB,
            // or reselecting the same linear unit, skips all three, so only vref and the Type
            // labels change. In linear units MagRange is disabled and zeroed, but its user value
            // is kept for the way back.
            if (MagUnits.Index == 0 & MagTop.Type != "V")
            {
                MagRange.Enabled = false;
                MagRange.MinMax(0.0, 200.0, 1.0, 1.0);
                MagRange.Value = 0.0;
                MagRange.ValueUser = hzurange;
                MagTop.Step = TPresetStep.Step125;
                MagTop.MinMax(1e-09, instinfo.ADC.maxrange / 2.0, 1e-09, 1e-09);
                MagTop.Value = 1.0;
                // Top goes from dBV to V peak as 10^(dB / 20) * sqrt(2), e.g. 0 dBV gives about
                // 1.414 V.
                MagTop.Value = Math.Pow(10.0, hzutop / 20.0) * Math.Sqrt(2.0);
                SearchThr.Step = TPresetStep.Step125;
                SearchThr.MinMax(1e-09, instinfo.ADC.maxrange / 2.0, 1e-09, 1e-09);
                // A threshold holding its special Auto value is written back unchanged rather than
                // converted.
                SearchThr.Value = (SearchThr.Value == SearchThr.SpecialValue) ? SearchThr.SpecialValue : Math.Pow(10.0, hzsthr / 20.0) * Math.Sqrt(2.0);
                TrackThr.Step = TPresetStep.Step125;
                TrackThr.MinMax(1e-09, instinfo.ADC.maxrange / 2.0, 1e-09, 1e-09);
                TrackThr.Value = (TrackThr.Value == TrackThr.SpecialValue) ? TrackThr.SpecialValue : Math.Pow(10.0, hzuthr / 20.0) * Math.Sqrt(2.0);
            }
            else if (MagUnits.Index == 1 & MagTop.Type != "Vrms")
            {
                MagRange.Enabled = false;
                MagRange.MinMax(0.0, 200.0, 1.0, 1.0);
                MagRange.Value = 0.0;
                MagRange.ValueUser = hzurange;
                MagTop.Step = TPresetStep.Step125;
                // Vrms ranges are the V peak ranges divided by sqrt(2); 0 dBV becomes 1 Vrms.
                MagTop.MinMax(1e-09, instinfo.ADC.maxrange / 2.0 / Math.Sqrt(2.0), 1e-09, 1e-09);
                MagTop.Value = 1.0;
                MagTop.Value = Math.Pow(10.0, hzutop / 20.0);
                SearchThr.Step = TPresetStep.Step125;
                SearchThr.MinMax(1e-09, instinfo.ADC.maxrange / 2.0 / Math.Sqrt(2.0), 1e-09, 1e-09);
                SearchThr.Value = (SearchThr.Value == SearchThr.SpecialValue) ? SearchThr.SpecialValue : Math.Pow(10.0, hzsthr / 20.0);
                TrackThr.Step = TPresetStep.Step125;
                TrackThr.MinMax(1e-09, instinfo.ADC.maxrange / 2.0 / Math.Sqrt(2.0), 1e-09, 1e-09);
                TrackThr.Value = (TrackThr.Value == TrackThr.SpecialValue) ? TrackThr.SpecialValue : Math.Pow(10.0, hzuthr / 20.0);
            }
            else if (MagUnits.Index >= 2 & !MagTop.Type.StartsWith("dB"))
            {
                // Back in a logarithmic unit, MagRange is re-enabled with its saved user value,
                // and values become dBV plus 20 * log10(vref).
                MagRange.MinMax(1.0, 200.0, 10.0, 1.0);
                MagRange.Enabled = true;
                MagRange.Value = hzurange;
                MagTop.Step = TPresetStep.StepSmall;
                MagTop.MinMax(-100.0, 100.0, 10.0, 1.0);
                MagTop.Value = hzutop + 20.0 * Math.Log10(vref);
                SearchThr.Step = TPresetStep.StepSmall;
                SearchThr.MinMax(-100.0, 0.0, 10.0, 1.0);
                SearchThr.Value = (SearchThr.Value == SearchThr.SpecialValue) ? SearchThr.SpecialValue : hzsthr + 20.0 * Math.Log10(vref);
                TrackThr.Step = TPresetStep.StepSmall;
                TrackThr.MinMax(-100.0, 0.0, 10.0, 1.0);
                TrackThr.Value = (TrackThr.Value == TrackThr.SpecialValue) ? TrackThr.SpecialValue : hzuthr + 20.0 * Math.Log10(vref);
            }
            // The labels are set last, so the next call reads from MagTop.Type the unit the values
            // are now in.
            MagRange.Type = Units;
            MagTop.Type = Units;
            SearchThr.Type = Units;
            TrackThr.Type = Units;
            OnEventConfig();
        }
        /// <summary>
        /// Single point through which the handlers raise EventConfig.
        /// </summary>
        public void OnEventConfig()
        {
            raise_EventConfig();
        }
        public void OnEventView()
        {
            raise_EventView();
        }
        // y relative position on the screen - from the top, from zero, scale to 1
        // from screen position gives y resolution
        public double P2M(double y)
        {
            // With h = 2 the height is normalised, so y runs from 0 at the top to 1 at the bottom
            // of the plot.
            double db;
            db = Y2M(y, 2);
            return db;
        }

        // db, convert from dB to positon
        public double M2P(double db)
        {
            double y;
            y = M2Y(db, 2);
            return y;
        }

        // y, h - 2 to 128, value from graph, phisycal height, result dBV
        public double Y2M(double y, double h)
        {
            // Returns dBV. For dBV, db = MagTop - y * MagRange / (h - 1): top 30, range 150 and h
            // 2 give 30 at y = 0 and -120 at y = 1. dBu and dB add 20 * log10(vref) to bring the
            // unit's axis back to dBV; linear units map y to an amplitude and take its log.
            // Indices outside 0 to 4 give 0.
            double db;
            switch (MagUnits.Index)
            {
                case 0:
                    db = 20.0 * Math.Log10(MagTop.Value * (h - y) / (h - 1.0) / Math.Sqrt(2));
                    break;
                case 1:
                    db = 20.0 * Math.Log10(MagTop.Value * (h - y) / (h - 1.0));
                    break;
                case 2:
                    db = MagTop.Value - y * MagRange.Value / (h - 1.0);
                    break;
                case 3:
                case 4:
                    db = MagTop.Value - y * MagRange.Value / (h - 1.0) + 20.0 * Math.Log10(vref);
                    break;
                default:
                    db = 0.0;
                    break;
            }
            return db;
        }

        // db, h - 2 to 128, from dBV to graph, phisycal height
        public double M2Y(double db, double h)
        {
            // Position of a dBV value, 0 at the top; for dBV, -45 dBV with top 30 and range 150 on
            // h = 2 gives 0.5. Linear units place 10^(db / 20), times sqrt(2) for V peak, as a
            // fraction of MagTop.
            double y;
            switch (MagUnits.Index)
            {
                case 0:
                    y = 1.0 * (1.0 - Math.Pow(10.0, db / 20.0) / MagTop.Value * Math.Sqrt(2.0)) * (h - 1.0);
                    break;
                case 1:
                    y = 1.0 * (1.0 - Math.Pow(10.0, db / 20.0) / MagTop.Value) * (h - 1.0);
                    break;
                case 2:
                    y = 1.0 * (MagTop.Value - db) / MagRange.Value * (h - 1.0);
                    break;
                case 3:
                case 4:
                    y = 1.0 * (MagTop.Value - db + 20.0 * Math.Log10(vref)) / MagRange.Value * (h - 1.0);
                    break;
                default:
                    y = 0.0;
                    break;
            }
            return y;
        }

        // convert between screen horizontal position horizontal screen width
        public double X2Hz(double x, double w)
        {
            // Uses the current start and stop as the axis ends.
            double hz;
            hz = X2Hz(x, w, FreqStart.Value, FreqStop.Value);
            return hz;
        }

        /// <summary>
        /// The linear scale interpolates between s and e; the log scale interpolates in log10, so x
        /// = 0 gives s and x = w - 1 gives e. Example: s 100, e 10000, w 2 and x 0.5 give 10000 *
        /// 10^(-0.5 * 2) = 1000 Hz. The log branch needs s and e above 0.
        /// </summary>
        public double X2Hz(double x, double w, double s, double e)
        {
            double hz;
            if (FreqScale.Index == 0)
                hz = s + x * (e - s) / (w - 1.0);
            else
                hz = e * Math.Pow(10.0, 1.0 * (1.0 * x / (w - 1.0) - 1.0) * Math.Log10(e / s));
            return hz;
        }

        public double Hz2X(double hz, double w)
        {
            double x;
            x = Hz2X(hz, w, FreqStart.Value, FreqStop.Value);
            return x;
        }

        /// <summary>
        /// Inverse of X2Hz: on a log scale 1000 Hz between 100 and 10000 with w 2 gives 1 * (1 +
        /// log10(0.1) / 2) = 0.5.
        /// </summary>
        public double Hz2X(double hz, double w, double s, double e)
        {
            double x;
            // Equal ends would divide by zero, so the point is placed in the middle.
            if (s == e)
                x = w / 2.0;
            else if (FreqScale.Index == 0)
                x = (hz - s) * (w - 1.0) / (e - s);
            else
                x = (w - 1.0) * (1.0 + Math.Log10(hz / e) / Math.Log10(e / s));
            return x;
        }

        // convert magn unit to peak, or peak to default unit

        // v (user input) to 0dBV
        public double M2U(double v)
        {
            // Takes dBV and returns the selected unit: 0 dBV gives about 1.414 for V peak, 1 for
            // Vrms and 0 for dBV, while dBu and dB subtract 20 * log10(vref). Any other index
            // yields 0.
            double vu = 0.0;           // 0.0 for compile
            switch (MagUnits.Index)
            {
                case 0: // V peak
                    vu = Math.Pow(10.0, v / 20.0) * Math.Sqrt(2.0);
                    break;
                case 1:
                    vu = Math.Pow(10.0, v / 20.0);
                    break;
                case 2:
                    vu = v;
                    break;
                case 3:
                case 4:
                    vu = v - 20.0 * Math.Log10(vref);
                    break;
            }
            return vu;
        }

        // 0dBV to input 
        public double U2M(double v)
        {
            // Reverse of M2U, from the selected unit to dBV: 1.414 V peak or 1 Vrms gives 0 dBV.
            double vu = 0.0;
            switch (MagUnits.Index)
            {
                case 0: // V peak
                    vu = 20.0 * Math.Log10(v / Math.Sqrt(2.0));
                    break;
                case 1:
                    vu = 20.0 * Math.Log10(v);
                    break;
                case 2:
                    vu = v;
                    break;
                case 3:
                case 4:
                    vu = v + 20.0 * Math.Log10(vref);
                    break;
            }
            return vu;
        }

        // resolution resolution bandwidth
        public double RBW
        {
            // Unrounded, unlike the NiceValueN values written to FreqRBW: span / (bins - 1) for
            // CZT and FreqSpectum / (bins - 1) otherwise, e.g. 10 kHz / 512 gives about 19.53 Hz.
            get
            {
                double hz;
                if (Algorithm.Text == "CZT")
                {
                    hz = FreqSpan.Value / (FreqPoints.Value - 1.0);
                }
                else
                {
                    hz = FreqSpectum / (FreqPoints.Value - 1.0);
                }
                return hz;
            }
        }

        /// <summary>
        /// MagRange is enabled in the logarithmic units and disabled by OnEventMagUnits for the
        /// linear ones, so dB values print with three fixed decimals while linear amplitudes go
        /// through Utils.NiceValue with a resolution of |v| / 10000, never finer than 1e-6.
        /// </summary>
        public string U2T(double v)
        {
            string t;
            if (MagRange.Enabled)
            {
                t = V2T(v, Units);
            }
            else
            {
                t = Utils.NiceValue(v, Math.Max(1e-06, Math.Abs(v) / 1e+04), Units);
            }
            return t;
        }
        /// <summary>
        /// Appends the unit after a space when one is given; the number uses the current culture's
        /// decimal separator.
        /// </summary>
        public string V2T(double v, string szu)
        {
            string st;
            string su;
            if ((string.IsNullOrEmpty(szu)))
            {
                su = "";
            }
            else
            {
                su = " " + szu;
            }
            double vu = Math.Round(v, 3);     // some correction needs rounding to display 0.000
            st = vu.ToString("0.000") + su;
            return st;
        }

        /// <summary>
        /// Formats a dBV value in the selected unit.
        /// </summary>
        public string M2T(double v)
        {
            string t;
            v = M2U(v);
            t = U2T(v);
            return t;
        }

        // convert between v and i
        // i = 65536		0 
        // i = 32768		0.5 nq
        // i = 0			nq
        public double I2X(double i, int n, double hz0, double hz, double w)
        {                // w window size
            // Maps bin i of n to screen x: the bin's frequency is interpolated between hz0 and hz,
            // then placed on the start/stop axis, e.g. hz0 0, hz 10000, n 512 and i 256 give 5000
            // Hz. With start equal to stop, bins are spread linearly across the width instead.
            double x;
            if (FreqStart.Value == FreqStop.Value)
            {
                x = 1.0 * i * w / n;
            }
            else
            {
                double hz_bin = hz0 + (hz - hz0) * i / n;
                x = Hz2X(hz_bin, w, FreqStart.Value, FreqStop.Value);
            }
            return x;
        }

        // x to i conversion
        public double X2I(double x, double w, int n, double hz0, double hz)
        {                // w window size
            // Inverse of I2X: x to a frequency, then to a fractional bin index; 5000 Hz with hz0
            // 0, hz 10000 and n 512 gives 256.
            x = X2Hz(x, w, FreqStart.Value, FreqStop.Value);
            x = x - hz0;
            x = x / (hz - hz0);
            x = x * n;
            return x;
        }

        // x to i conversion
        public double P2I(double x, int n, double hz0, double hz)
        {
            // Same as X2I with w = 2, so x is a 0 to 1 fraction of the plot width.
            x = X2Hz(x, 2.0, FreqStart.Value, FreqStop.Value);
            x = x - hz0;
            x = x / (hz - hz0);
            x = x * n;
            return x;
        }
        /// <summary>
        /// Fraction-of-width counterpart of I2X; hz is an int here, while hz0 stays double.
        /// </summary>
        public double I2P(double i, int n, double hz0, int hz)
        {
            double x;
            if (FreqStart.Value == FreqStop.Value)
            {
                x = 1.0 * i / n;
            }
            else
            {
                double hz_bin = hz0 + (hz - hz0) * i / n;
                x = Hz2X(hz_bin, 2.0, FreqStart.Value, FreqStop.Value);
            }
            return x;
        }

        //==============================================================
        // Load/Save users preferences
        //==============================================================
        public override void SaveSettings(AppSettings cfg)
        {
            // Writes each control under its own key; DefWindow and Sampling are not controls and
            // are stored as their integer enum values.
            FreqLimit.SaveSettings(cfg);
            CutDC.SaveSettings(cfg);
            MagRef.SaveSettings(cfg);
            MagUnits.SaveSettings(cfg);
            MagTop.SaveSettings(cfg);
            MagRange.SaveSettings(cfg);

            // Spectrum...................
            Algorithm.SaveSettings(cfg);
            FreqKeep.SaveSettings(cfg);
            FreqScale.SaveSettings(cfg);         // 0 linear, 1 log
            FreqMode.SaveSettings(cfg);          // 0 center span. 1 start stop
            FreqStart.SaveSettings(cfg);
            FreqStop.SaveSettings(cfg);
            FreqCenter.SaveSettings(cfg);
            FreqSpan.SaveSettings(cfg);
            FreqLabel.SaveSettings(cfg);
            FreqRBW.SaveSettings(cfg);
            FreqPoints.SaveSettings(cfg);
            FreqSamples.SaveSettings(cfg);       // auto
            FreqTrack.SaveSettings(cfg);
            cfg.Set("spectrum.default.window", (int)this.DefWindow);
            cfg.Set("spectrum.sampling", (int)this.Sampling);
            MoveStep.SaveSettings(cfg);
            TrackMin.SaveSettings(cfg);
            TrackMax.SaveSettings(cfg);
            TrackThr.SaveSettings(cfg);
            SearchThr.SaveSettings(cfg);
            SearchExcursion.SaveSettings(cfg);
            TrackLimits.SaveSettings(cfg);
            SearchLimits.SaveSettings(cfg);
            MeasureHarmonics.SaveSettings(cfg);
            MeasureExcursion.SaveSettings(cfg);
            MeasureAlias.SaveSettings(cfg);
        }

        /// <summary>
        /// Load order matters: FreqLimit and Algorithm come first so that later frequency values
        /// land after the limit and algorithm are set, and MagRef loads before MagUnits, and MagUnits
        /// before MagRange and MagTop, so the unit change sees the reference already in place.
        /// </summary>
        public override void LoadSettings(AppSettings c)
        {
            FreqLimit.LoadSettings(c);
            Algorithm.LoadSettings(c);
            FreqKeep.LoadSettings(c);
            CutDC.LoadSettings(c);
            FreqScale.LoadSettings(c);        // 0 linear, 1 log
            FreqMode.LoadSettings(c);         // 0 center span. 1 start stop
            FreqStart.LoadSettings(c);
            FreqStop.LoadSettings(c);
            FreqCenter.LoadSettings(c);
            FreqSpan.LoadSettings(c);
            FreqLabel.LoadSettings(c);
            FreqRBW.LoadSettings(c);
            FreqPoints.LoadSettings(c);
            FreqSamples.LoadSettings(c);      // auto
            FreqTrack.LoadSettings(c);
            MagRef.LoadSettings(c);
            // MagUnits loads after MagRef and before MagRange and MagTop, so any unit conversion
            // it triggers runs before the saved range and top, written in the new units, are read.
            MagUnits.LoadSettings(c);
            MagRange.LoadSettings(c);
            MagTop.LoadSettings(c);
            // The stored integers are cast back to the enum types, with Hann and Average passed as
            // the defaults.
            this.DefWindow = (TSpectrumWindow)c.Get("spectrum.default.window", (int)TSpectrumWindow.Hann);
            this.Sampling = (TTrigFilter)c.Get("spectrum.sampling", (int)TTrigFilter.Average);
            MoveStep.LoadSettings(c);
            TrackMin.LoadSettings(c);
            TrackMax.LoadSettings(c);
            TrackThr.LoadSettings(c);
            SearchThr.LoadSettings(c);
            SearchExcursion.LoadSettings(c);
            TrackLimits.LoadSettings(c);
            SearchLimits.LoadSettings(c);
            MeasureHarmonics.LoadSettings(c);
            MeasureExcursion.LoadSettings(c);
            MeasureAlias.LoadSettings(c);
        }
        /// <summary>
        /// With a true argument ReleaseResources runs first and the finally block still disposes
        /// the base if it throws; with false only the base is disposed. The bool is marshalled as a
        /// single byte.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(a);
                }
            }
            else
                base.Dispose(a);
        }
    }
}
