using System;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Indexes into the analyzer's column flags (OODigShow.Show). The "Current value" column shows
    /// the live pin levels, which only the status poll brings in, so the poll timer keeps running
    /// while that column is shown.
    /// </summary>
    public enum ECUSTastos
    {
        CUSTastosACQConfig = 5,
    }

    //---------------------------------------------------------+
    //                                                         |
    //------------------------------------[OOAnaCtrl: device side]
    public partial class OOAnaCtrl
    {
        // device states in _STSLOG.state
        private const byte STS_ARMED = 1;
        private const byte STS_DONE = 2;
        private const byte STS_TRIG = 3;
        private const byte STS_CONFIG = 4;
        private const byte STS_PREFILL = 5;

        /// <summary>
        /// The State value follows the ACQ2 order of its presets; a change is told to the
        /// EventStatus listeners.
        /// </summary>
        void GoStatus(ACQ2 acq)
        {
            if (acqStatus == acq)
                return;

            acqStatus = acq;
            if (State != null)
                State.Index = (int)acq;

            if (EventStatus != null) this.EventStatus();
        }

        /// <summary>
        /// The capture in memory: the live buffer's sample block is (re)allocated for n words
        /// when its size changes, and the samples it held are dropped. The block sits in the
        /// header's 4-byte slot, so it comes from the allocator that stays below 2 GB.
        /// </summary>
        unsafe void SetBufferSize(Int32 n)
        {
            _DATLOG* p = Buffers.pdat;

            if (p->rgdwData == null || p->cdwDataAlloc != n)
            {
                Module1.delete(p->rgdwData);
                p->rgdwData = (n > 0) ? (UInt32*)Module1.@new((long)n * 4) : null;
                p->cdwDataAlloc = n;
                p->cdwData = 0;
                p->cdwDataValid = 0;
            }
            pdat = p;
        }

        /// <summary>
        /// Talks to the device when this instance is the analyzer's master. ACQ.None polls: the
        /// status is read (with the live pin levels), a finished capture is read into the live
        /// buffer and added to the history (NextDone), a scan shows its samples on every poll, and
        /// a repeated capture is armed again. Single, Repeated and Stop start or stop a capture; a
        /// changed configuration restarts a running one. Any other instance goes idle and shows
        /// Busy.
        /// </summary>
        public unsafe void DoState(ACQ acq)
        {
            ACQ acqRun;
            Boolean fCfg;

            if (OOControl.MasterLana != this || OOControl.StopAll)
            {
                GoState(ACQ.None);
                GoStatus(ACQ2.Busy);
                return;
            }

            if (acq == ACQ.None)
            {
                if (Module1.FDinstLogSts(1, psts, null) == 0)
                {
                    GoState(ACQ.Stop);
                    GoStatus(ACQ2.Error);
                    return;
                }

                Channels.SioPins = (UInt32)psts->fsSioPins;
                Channels.dwSio = (UInt32)psts->fsSio;
                Channels.dwSioChange = (UInt32)psts->fsSioChange;
                Channels.DoEventSio();

                if (!IsRunning)
                    return;

                if (psts->state == STS_CONFIG || psts->state == STS_PREFILL)
                    GoStatus(ACQ2.Config);
                else if (psts->state == STS_ARMED)
                {
                    GoStatus(ACQ2.Armed);
                    // WarningNoTrigger counts how long the capture has waited for its trigger.
                    if (tmrCfg != null)
                        WarningNoTrigger += tmrCfg.Interval;
                }
                else if (psts->state == STS_TRIG || psts->state == STS_DONE)
                {
                    WarningNoTrigger = 0;
                    if (acqState == ACQ.Continous)
                        GoStatus(ACQ2.Scan);
                    else if (psts->fAuto != 0)
                        GoStatus(ACQ2.Auto);
                    else
                        GoStatus(ACQ2.Trig);
                }

                // Data is read only for the configuration the capture ran with; after a change
                // the capture is started again below.
                if (!fConfigChanged)
                {
                    if (acqState == ACQ.Continous)
                    {
                        Module1.FDinstLogSts(1, psts, pdat);
                        Channels.SetData(pdat);
                    }
                    else if (psts->state == STS_DONE)
                    {
                        Module1.FDinstLogSts(1, psts, pdat);
                        Buffers.NextDone();
                        if (acqState == ACQ.Single)
                        {
                            GoState(ACQ.None);
                            GoStatus(ACQ2.Done);
                            return;
                        }
                    }
                }
            }

            if (acq == ACQ.Stop)
            {
                if (Module1.FDinstLogCfg(1, pcfg, 0) == 0)
                {
                    GoState(ACQ.Stop);
                    GoStatus(ACQ2.Error);
                    return;
                }
                // A scan keeps what it showed last as a capture of the history.
                if (acqState == ACQ.Continous)
                    Buffers.NextDone();
                GoState(ACQ.None);
                GoStatus(ACQ2.Stop);
                return;
            }

            if (acq != ACQ.None
            ||  (IsRunning && fConfigChanged)
            ||  (acqState == ACQ.Repeated && psts->state == STS_DONE))
            {
                acqRun = (acq != ACQ.None) ? acq : acqState;
                fCfg = (acq != ACQ.None) || fConfigChanged;
                if (fCfg)
                {
                    DoConfig(acqRun != ACQ.Single);
                    // A repeated capture in a scan mode (shift or screen) runs as a continuous
                    // scan, and the other way round.
                    if (acqRun != ACQ.Single)
                        acqRun = (pcfg->cmMode != 0) ? ACQ.Continous : ACQ.Repeated;
                }
                GoState(acqRun);
                GoStatus(ACQ2.Config);
                // Without a change the device keeps its configuration and is only armed again.
                if (Module1.FDinstLogCfg(1, fCfg ? pcfg : null, 1) == 0)
                {
                    GoState(ACQ.Stop);
                    GoStatus(ACQ2.Error);
                    return;
                }
                fConfigChanged = false;
            }
        }

        /// <summary>
        /// Follows the connected device: the trigger sources, the channels, the time limits and
        /// the enabled controls are rebuilt, and the next capture sends a new configuration.
        /// cConfigReloads counts these reloads.
        /// </summary>
        unsafe void OnEventDevice()
        {
            psts->cConfigReloads++;
            Trigger.Source.OnEventDevice();
            Channels.EventDevice();
            DoTime();
            DoEnables();
            fConfigChanged = true;
            DoEventView();
        }

        /// <summary>
        /// Another instrument took the analyzer, or every instrument was stopped: a capture of
        /// this instance is over and it shows Busy. When the device is free for it again it
        /// shows Ready.
        /// </summary>
        void OnEventMaster(object o)
        {
            if (o == this)
                return;

            if (OOControl.StopAll || (OOControl.MasterLana != null && OOControl.MasterLana != this))
            {
                GoState(ACQ.None);
                GoStatus(ACQ2.Busy);
            }
            else if (!IsRunning)
                GoStatus(ACQ2.Ready);
        }

        /// <summary>
        /// Stops the timer and a capture of this instance, gives the analyzer back, unhooks the
        /// shared events, and frees the objects and device blocks the constructor built
        /// (including the live buffer's sample block and the time values the channels host).
        /// </summary>
        unsafe void ReleaseResources()
        {
            if (tmrCfg != null)
            {
                tmrCfg.Enabled = false;
                tmrCfg.Tick -= new EventHandler(OnTimerConfig);
                tmrCfg.Dispose();
                tmrCfg = null;
            }
            if (pEventDevice != null)
            {
                OOControl.EventDevice -= pEventDevice;
                pEventDevice = null;
            }
            if (pEventMaster != null)
            {
                OOControl.EventMaster -= pEventMaster;
                pEventMaster = null;
            }
            if (OOControl.MasterLana == (object)this)
            {
                if (IsRunning && OOControl.IsConnected && pcfg != null)
                    Module1.FDinstLogCfg(1, pcfg, 0);
                OOControl.MasterLana = null;
            }

            if (Channels != null)
            {
                Channels.EventConfig -= pEventConfig;
                Channels.EventView -= pEventView;
                if (Channels.TimePosition != null)
                    Channels.TimePosition.Event -= pEventConfig;
                if (Channels.TimeBase != null)
                    Channels.TimeBase.Event -= pEventConfig;
            }
            if (Trigger != null)
                Trigger.Event -= pEventConfig;

            if (Pages != null)
            {
                Pages.Event -= new SimpleEvent(this.DoEnables);
                Pages.Dispose();
                Pages = null;
            }
            if (Buffers != null)
            {
                if (Buffers.pdat != null)
                {
                    Module1.delete(Buffers.pdat->rgdwData);
                    Buffers.pdat->rgdwData = null;
                }
                Buffers.Dispose();
                Buffers = null;
            }
            pdat = null;
            if (Trigger != null)
            {
                Trigger.Dispose();
                Trigger = null;
            }
            if (Channels != null)
            {
                OOValue timePosition = Channels.TimePosition;
                OOValue timeBase = Channels.TimeBase;
                Channels.Dispose();
                Channels = null;
                if (timePosition != null) timePosition.Dispose();
                if (timeBase != null) timeBase.Dispose();
            }
            if (State != null)
            {
                State.Dispose();
                State = null;
            }
            if (pcfg != null)
            {
                Module1.delete(pcfg);
                pcfg = null;
            }
            if (psts != null)
            {
                Module1.delete(psts);
                psts = null;
            }
            frm = null;
        }
    }
}
