/*
 * Runs the spectrum's captures on the device's scope inputs and hands each finished capture to the
 * traces. Acquire takes the inputs as OOControl.MasterOsc, resets every trace's averaging and
 * sends the setup through Configure. A timer then polls FDinstOscSts; once a capture is complete,
 * LoadCapture gives each trace its scaled samples, and the capture is either re-armed or the run
 * ends. The unmanaged blocks pdatosc, pcfgosc and pstsosc are shared by Configure, OnTimer and
 * LoadCapture, and DisposeMembers frees them. A settings change only sets fcfgchange, and the next
 * timer tick reconfigures.
 */
using System;
using System.Drawing;

using static Module1;

namespace Instrumentation
{
    public partial class OOSpectrumChannels {
        void DisposeMembers() {
            Channel = null;
        }
    }

    public partial class OOSpectrumConfig {
        /// <summary>
        /// The device's analog-in limits under the names this class reads: buffer size, widest
        /// range and highest sample rate.
        /// </summary>
        public static class instinfo {
            public static class ADC {
                /// <summary>
                /// When the device reports no buffer size (zero or less), 8192 samples are used
                /// instead.
                /// </summary>
                public static unsafe int buffer { get { return OOControl.instinfo->cOscBuffer > 0 ? OOControl.instinfo->cOscBuffer : 8192; } }
                public static unsafe double maxrange { get { return OOControl.instinfo->vin_RngMax; } }
                public static unsafe double maxspeed { get { return OOControl.instinfo->hzOscClock; } }
            }
        }

        void ReleaseResources() {
            wrk = null;
        }
    }

    /// <summary>
    /// Acquisition: the spectrum drives the scope inputs through FDinstOscCfg/FDinstOscSts, as
    /// OOScopeControl does, and shares the device with it through OOControl.MasterOsc.
    /// </summary>
    public unsafe partial class OOSpectrum {
        int cSamplesAlloc;

        public bool Running {
            get {
                return fRunning;
            }
        }

        /// <summary>One capture, then Done.</summary>
        public void Single() {
            fRun = false;
            Acquire();
        }

        /// <summary>Captures again after each one until Stop.</summary>
        public void Start() {
            fRun = true;
            Acquire();
        }

        public void Stop(bool fStatus) {
            if (tmrRun != null) tmrRun.Stop();
            if (!fRunning) return;
            fRunning = false;
            // Only the current master sends the empty configuration, so stopping never disturbs an
            // instrument that has since taken the inputs.
            if (OOControl.MasterOsc == (object)this) FDinstOscCfg(1, (_CFGOSC*)null, 0);
            if (fStatus) DoEventStatus("Stop");
        }

        void Acquire() {
            // Becoming master of the scope inputs tells the other instruments to let go.
            bool fChange = OOControl.MasterOsc != (object)this;
            OOControl.MasterOsc = this;
            if (fChange) OOControl.DoEventMaster(this);
            // A CAvg of zero makes each trace's next Compute start its average over.
            for (int i = 0; i < Channel.Length; i++) Channel[i].CAvg = 0;
            if (!Configure()) {
                fRunning = false;
                DoEventStatus("Error");
                return;
            }
            fRunning = true;
            DoEventStatus("Running");
            // The timer starts only after fRunning is set, because OnTimer returns at once while
            // it is false.
            if (tmrRun != null) tmrRun.Start();
        }

        /// <summary>
        /// Sends the capture: twice the highest frequency of the spectrum as rate, the sample
        /// count from the frequency settings, every input at its range and offset, untriggered.
        /// </summary>
        bool Configure() {
            int n = Conf.NFreqSamples;
            // The rate is twice the top frequency, capped at the device clock; for example 10 kHz
            // asks for 20 kHz. A zero setting or a zero clock gives hz <= 0, and the capture is
            // refused.
            double hz = 2.0 * Conf.FreqSpectum;
            if (hz > OOSpectrumConfig.instinfo.ADC.maxspeed) hz = OOSpectrumConfig.instinfo.ADC.maxspeed;
            if (hz <= 0) return false;
            // At most four inputs are used, matching the four rgdc slots that the loops below
            // walk.
            int cin = Math.Min(4, (int)OOControl.instinfo->vin);

            // Buffers are reallocated only when the sample count changes, at n * 8 bytes each.
            // FreeData nulls all four slots first, so inputs at cin or above keep a null buffer,
            // and LoadCapture skips those.
            if (cSamplesAlloc != n) {
                FreeData();
                for (int ch = 0; ch < cin; ch++)
                    pdatosc->rgdc[ch].rgddata = (double*)@new((long)n * 8);
                cSamplesAlloc = n;
            }
            pdatosc->cSamples = n;
            pdatosc->cSamplesMinMax = 0;
            pdatosc->cChannels = cin;

            pcfgosc->hzAcq = hz;
            pcfgosc->trigmode = 2;
            pcfgosc->trigsrcAcq = 0;
            pcfgosc->acqmode = 0;
            pcfgosc->fRecord = 0;
            pcfgosc->sTrig = 0;
            pcfgosc->nSamples = n;
            pcfgosc->nAcq = n;
            for (int ch = 0; ch < 4; ch++) {
                _CFGOSCCH* pc = &pcfgosc->rgdc[ch];
                // Inputs past cin are disabled but still get their fields filled.
                pc->fEn = (byte)(ch < cin ? 1 : 0);
                pc->fFilter = (int)Conf.Sampling;
                double att = 1, range = 0, offset = 0;
                if (Source != null && ch < Source.Length) {
                    att = Source[ch].Attenuation.Value;
                    range = Source[ch].Range.Value;
                    offset = Source[ch].Offset.Value;
                }
                // Auto range is the widest the input has.
                pc->vrange = range > 0 ? range / att : OOControl.instinfo->vin_RngMax;
                pc->voffset = offset / att;
                pc->vAttenuant = att;
            }
            // The flag is cleared here so OnTimer does not reconfigure a second time for the same
            // change.
            fcfgchange = false;
            // This is the capture's length in seconds, for example 8192 samples at 20 kHz gives
            // 0.4096 s.
            secAcq = n / hz;
            secLeft = secAcq;
            return FDinstOscCfg(1, pcfgosc, 1) != 0;
        }

        void FreeData() {
            for (int ch = 0; ch < 4; ch++) {
                if (pdatosc->rgdc[ch].rgddata != null) delete(pdatosc->rgdc[ch].rgddata);
                pdatosc->rgdc[ch].rgddata = null;
            }
            // Setting this to zero forces the next Configure to allocate again.
            cSamplesAlloc = 0;
        }

        public void OnTimer(object o, EventArgs e) {
            // The next tick counts from the end of this one, as the scope's.
            if (tmrRun != null) tmrRun.Stop();
            if (!fRunning) return;
            // Another instrument has taken the inputs, or everything was told to stop.
            if (OOControl.MasterOsc != (object)this || OOControl.StopAll) {
                fRunning = false;
                DoEventStatus("Busy");
                return;
            }
            try {
                // A pending change drops the capture in progress and reconfigures; the status is
                // not read on this tick.
                if (fcfgchange) {
                    for (int i = 0; i < Channel.Length; i++) Channel[i].CAvg = 0;
                    if (!Configure()) { fRunning = false; DoEventStatus("Error"); }
                    return;
                }
                if (FDinstOscSts(1, pstsosc, pdatosc) == 0) {
                    fRunning = false;
                    DoEventStatus("Error");
                    return;
                }
                // Any other state means the capture is not finished yet, so the next tick checks
                // again.
                if (pstsosc->state != 2) return;

                LoadCapture();
                DoTrack();
                // The capture is re-armed only if no change arrived while traces were processing;
                // otherwise the next tick reconfigures. Single ends here with Done.
                if (fRun && !fcfgchange) {
                    FDinstOscCfg(1, pcfgosc, 1);
                    DoEventStatus("Running");
                } else if (!fRun) {
                    fRunning = false;
                    DoEventStatus("Done");
                }
            } finally {
                if (fRunning && tmrRun != null) tmrRun.Start();
            }
        }

        /// <summary>Hands each trace the samples of its source; a trace on Hold keeps its data.</summary>
        void LoadCapture() {
            int n = pdatosc->cSamples, cin = pdatosc->cChannels;
            double hz = pdatosc->hzAcq;
            for (int i = 0; i < Channel.Length; i++) {
                OOSpectrumChannel ch = Channel[i];
                // A source outside the captured inputs, or one without a buffer, is skipped, so
                // that trace keeps its last spectrum.
                int src = ch.Channel.Index - 1;
                if (!ch.Enabled || src < 0 || src >= cin || pdatosc->rgdc[src].rgddata == null) continue;
                double att = (Source != null && src < Source.Length) ? Source[src].Attenuation.Value : 1;
                double[] rg = new double[n];
                double* p = pdatosc->rgdc[src].rgddata;
                // Samples and range are scaled to probe-tip volts; a drange of 2 V through a x10
                // probe becomes 20 V.
                for (int k = 0; k < n; k++) rg[k] = p[k] * att;
                ch.SetData(rg, hz, pdatosc->rgdc[src].drange * att, OOControl.instinfo->adc_res);
            }
        }

        void OnEventConfig() {
            // While running, this flag makes the next tick reconfigure.
            fcfgchange = true;
            // A stopped or held trace is transformed again under the new settings.
            if (!fRunning) {
                // With no capture coming, traces that already hold data are recomputed now and
                // their averaging starts over.
                for (int i = 0; i < Channel.Length; i++) {
                    if (Channel[i].DTime == null) continue;
                    Channel[i].CAvg = 0;
                    Channel[i].Compute();
                }
            }
            EventConfig?.Invoke();
        }

        void OnEventView() {
            EventConfig?.Invoke();
        }

        void DoEventColor() {
            EventColor?.Invoke();
        }

        void OnEventMaster(object o) {
            // The spectrum ignores its own claim and ignores claims made while it is idle.
            if (o == (object)this || !fRunning) return;
            fRunning = false;
            if (tmrRun != null) tmrRun.Stop();
            DoEventStatus("Busy");
        }

        void OnEventDevice() {
            // Nothing is updated while the device reports no analog inputs.
            if (OOControl.instinfo->vin == 0) return;
            Conf.CheckFrequencies();
            Conf.OnEventAlgorithm();
            for (int i = 0; Source != null && i < Source.Length; i++) Source[i].OnEventDevice();
            for (int i = 0; i < Channel.Length; i++) Channel[i].OnEventDevice();
            fcfgchange = true;
        }

        public void DoEventHighLight() {
            EventHighLight?.Invoke();
        }

        public void DoEventStatus(string sz) {
            State.Text = sz;
            EventStatus?.Invoke();
        }

        void DisposeMembers() {
            // Stop runs while this spectrum may still be master, so the device is stopped before
            // the master is released.
            Stop(false);
            if (OOControl.MasterOsc == (object)this) OOControl.MasterOsc = null;
            if (pEventMaster != null) OOControl.EventMaster -= pEventMaster;
            if (pEventDevice != null) OOControl.EventDevice -= pEventDevice;
            if (tmrRun != null) { tmrRun.Tick -= OnTimer; tmrRun.Dispose(); tmrRun = null; }
            // FreeData reads the buffer pointers from pdatosc, so it must run before pdatosc is
            // deleted.
            if (pdatosc != null) { FreeData(); delete(pdatosc); pdatosc = null; }
            if (pcfgosc != null) { delete(pcfgosc); pcfgosc = null; }
            if (pstsosc != null) { delete(pstsosc); pstsosc = null; }
        }
    }
}
