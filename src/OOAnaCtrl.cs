/*
 * Drives one analyzer instance: it owns the channels, trigger, buffers and pages objects and a
 * read-only State value, and routes their change events into OnEventConfig. OnEventConfig may
 * convert the time units through DoTime, recomputes control enables through DoEnables, then raises
 * EventConfig and EventPreview. DoConfig turns the current channel, trigger and time-base choices
 * into the unmanaged _CFGLOG block. Run, Single and Stop make this instance the master and pass
 * acquisition states to DoState. The batch commands Run, Stop, Wait and State are served by
 * get_Text. Settings are saved and loaded in the order design, channels, buffers, pages.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Instrumentation
{
    //---------------------------------------------------------+
    //                                                         |
    //------------------------------------------------[OOAnaCtrl]
    public partial class OOAnaCtrl : OOBat
    {
        //------[Publics]
        public AppSettings cfgTemp;
        /// <summary>
        /// Raised at the end of OnEventConfig, DoEnables and LoadSettings.
        /// </summary>
        public event SimpleEvent EventConfig;
        public event SimpleEvent EventPreview;
        public event SimpleEvent EventStatus;
        //------[Objects]
        public OOAnaPages Pages;
        public OOAnaBuffers Buffers;
        public OOAnaTrigger Trigger;
        public OOValue State;
        public OOAnaChannels Channels;
        public System.Windows.Forms.Form frm;
        public HelpHover helpHover;
        public OOBatWrk wrk;    //batch execute object
        //------[Protecteds]
        public ACQ acqState;
        /// <summary>
        /// Status shown through SzStatus. Its values line up with the State presets added in the
        /// constructor.
        /// </summary>
        public ACQ2 acqStatus;
        public Int32 InstIdx;
        //------[Privates]
        public int WarningNoTrigger = 0;    //when was the trigger warning printed
        /// <summary>
        /// One delegate instance is kept here and reused for every config-related subscription made
        /// in the constructor.
        /// </summary>
        SimpleEvent pEventConfig;
        SimpleEvent pEventPreview;
        SimpleEvent pEventView;
        unsafe _CFGLOG *pcfg;
        unsafe _STSLOG *psts;
        unsafe _DATLOG *pdat;

        System.Windows.Forms.Timer tmrCfg; //timers
        /// <summary>
        /// Set after each handled configuration change in OnEventConfig.
        /// </summary>
        Boolean fConfigChanged;
        SimpleEvent pEventDevice;
        SimpleEventObject pEventMaster;

        /// <summary>
        /// Re-entry guard for OnEventConfig. DoTime changes TimeBase and TimePosition, and their
        /// events call OnEventConfig again.
        /// </summary>
        Boolean fMyChange = false;

        public unsafe OOAnaCtrl(Form frm, OOBatWrk wrk, int idx)
        {
            OOBat b;

            try
            {
                this.frm = frm;
                this.wrk = wrk;
                this.InstIdx = idx;

                Name = "Analyzer";
                LName = Name;

                // Both unmanaged blocks are zeroed and then stamped with their size and version 2
                // before any use.
                pcfg = (_CFGLOG *)Module1.@new((int)sizeof(_CFGLOG));
                Module1.memset((IntPtr)pcfg, (int)0, (int)sizeof(_CFGLOG));
                pcfg->cb = (Int32)sizeof(_CFGLOG);
                pcfg->dwver = 2;

                psts = (_STSLOG *)Module1.@new((int)sizeof(_STSLOG));
                Module1.memset((IntPtr)psts, (int)0, (int)sizeof(_STSLOG));
                psts->cb = (Int32)sizeof(_STSLOG);
                psts->dwver = 2;

                this.cfgTemp = Utils.cfgTemp.OpenSub("ana" + idx, true);

                this.State = new OOValue();
                this.State.ReadOnly = true;
                this.State.Name = "State";
                this.State.LName = this.State.Name;
                //match enum ACQ2 defined in OOassistDwfd.cs
                this.State.PresetAdd("Ready");
                this.State.PresetAdd("Busy");
                this.State.PresetAdd("Armed");
                this.State.PresetAdd("Config");
                this.State.PresetAdd("Trig'd");
                this.State.PresetAdd("Auto");
                this.State.PresetAdd("Done");
                this.State.PresetAdd("Scan");
                this.State.PresetAdd("Stop");
                this.State.PresetAdd("Error");

                // Construction order matters. Trigger and Buffers take Channels, and Pages takes
                // Buffers.
                this.Channels = new OOAnaChannels("ana", wrk);
                this.Trigger = new OOAnaTrigger(Channels);
                this.Buffers = new OOAnaBuffers(Channels, cfgTemp, InstIdx);
                this.Pages = new OOAnaPages(Buffers);

                // The config timer exists only when a form is supplied, so every later timer
                // access checks tmrCfg for null.
                if (frm != null)
                {
                    this.tmrCfg = new System.Windows.Forms.Timer();
                    this.tmrCfg.Interval = 100;
                }

                this.pEventConfig       = new SimpleEvent(OnEventConfig);
                this.pEventView         = new SimpleEvent (DoEventView);

                this.Channels.EventConfig += this.pEventConfig;
                this.Channels.EventView +=   this.pEventView;
                this.Channels.TimePosition.Event +=   this.pEventConfig;
                this.Channels.TimeBase.Event +=   this.pEventConfig;
                this.Trigger.Event +=   this.pEventConfig;
                this.Pages.Event += new SimpleEvent(this.DoEnables);

                this.pEventDevice = new SimpleEvent(OnEventDevice);
                OOControl.EventDevice += this.pEventDevice;
                this.pEventMaster = new SimpleEventObject(OnEventMaster);
                OOControl.EventMaster += this.pEventMaster;
                if (tmrCfg != null)
                {
                    tmrCfg.Tick += new EventHandler(OnTimerConfig);
                }

                // Runs once after all handlers are wired, and the reload counter is then reset to
                // zero.
                OnEventDevice();
                psts->cConfigReloads = 0;

                // Builds the batch object tree: Channels, a "Time" group holding position and
                // base, Trigger, and the four batch commands.
                BAdd(Channels);

                b = new OOBat();
                b.Name = "Time";
                b.BAdd(Channels.TimePosition);
                b.BAdd(Channels.TimeBase);
                BAdd(b);
                BAdd(Trigger);
                BAddCmd("Run");
                BAddCmd("Stop");
                BAddCmd("Wait");
                BAddCmd("State");
            }
            catch
            {
                // A failed construction releases the base object before the exception propagates.
                base.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Toggles acquisition: a running instance is stopped, and any other is started in repeated
        /// mode.
        /// </summary>
        public void RunStop()
        {
            if (IsRunning)
                Stop();
            else
                Run();
        }
        /// <summary>
        /// Switches the view to the live PC buffer (page 0) and claims master status, notifying
        /// others only when the master actually changes.
        /// </summary>
        public void Single()
        {
            Pages.Index = 0;

            if (OOControl.MasterLana != this)
            {
                OOControl.MasterLana = this;
                OOControl.DoEventMaster(this);
            }
            DoState(ACQ.Single);
        }
        
        //issue repeated acquisition command
        public void Run()
        {
            Pages.Index = 0;

            if (OOControl.MasterLana != this)
            {
                OOControl.MasterLana = this;
                OOControl.DoEventMaster(this);
            }
            // A running acquisition is stopped first so the repeated request starts from a stopped
            // state.
            if (this.IsRunning)
            {
                DoState(ACQ.Stop);
            }
            DoState(ACQ.Repeated);
        }
        public void Stop()
        {
            // Does nothing when already stopped, so the page selection is left alone in that case.
            if (IsRunning)
            {
                Pages.Index = 0;

                DoState(ACQ.Stop);
            }
        }

        public void DoEventView()
        {
            if (EventPreview != null) EventPreview();
        }

        void OnEventConfig() // preset was changed, config need to be updated
        {
            // Skips events raised before Pages exists (during construction) and events caused by
            // this method's own changes.
            if (Pages       == null
            ||  fMyChange   == true)
                return;

            fMyChange = true;

            // The first instance to see a configuration change becomes master when none is set.
            // Non-master instances, or any instance while StopAll is set, show Busy.
            if (OOControl.MasterLana == null)
                OOControl.MasterLana = this;
            if (OOControl.StopAll 
            ||  OOControl.MasterLana != this)
                GoStatus(ACQ2.Busy);
            else if (IsRunning == false)
                GoStatus(ACQ2.Ready);

            if (tmrCfg != null && Channels.Show.Show[(int)ECUSTastos.CUSTastosACQConfig].Checked)
            {
                tmrCfg.Enabled = true;
            }
            // Unit conversion is needed when the clock choice and the time-base units disagree:
            // internal clock (index 0) but non-second units, or an external clock with seconds.
            if ((Trigger.Clock.Index == 0) != (Channels.TimeBase.Type == "s"))
                DoTime();

            DoEnables();

            // The guard is cleared before EventConfig is raised, so handlers of that event can
            // trigger a new configuration pass.
            fMyChange = false;

            if (EventConfig != null) EventConfig();
            fConfigChanged = true;
            DoEventView();
        }
        public unsafe void DoEnables()
        {
            Boolean isenabled;

            // Only the live PC buffer (page 0) allows changes to buffers and trigger settings.
            // Viewing a stored page disables them all.
            Buffers.EnablePages = isenabled = (Pages.Index == 0);
            Trigger.Clock.Enabled = 
                isenabled &&   //redundant
                (OOControl.IsEE || (OOControl.IsIM1 && OOControl.dinstinfo->VID == 5));
            // Only devices that offer clock control keep a non-zero clock index. Every other
            // device is forced back to the internal clock.
            if (!(OOControl.IsEE || (OOControl.IsIM1 && OOControl.dinstinfo->VID == 5)))
                Trigger.Clock.Index = 0;
            Trigger.Mode.Enabled = isenabled;
            Trigger.Source.Enabled = 
                isenabled &&
                (Trigger.Mode.Index != 2);
            Trigger.Scan.Enabled = isenabled;
            // Scan is allowed only for long windows: at least 1 s when in seconds, or at least
            // 1000 clocks otherwise.
            if (Channels.TimeBase.Type == "s")
                Trigger.Scan.Enabled = 
                isenabled && Channels.TimeBase.Value >= 1.0;
            else
                Trigger.Scan.Enabled = 
                isenabled && Channels.TimeBase.Value >= 1000;

            if (EventConfig != null) EventConfig();
        }
        /// <summary>
        /// Returns early when the device reports no data channels. Otherwise it rebuilds pcfg from
        /// scratch, so no field from an earlier call survives.
        /// </summary>
        public unsafe void DoConfig(Boolean frun)
        {
            Int32 i;

            Double fr, p, r, lim;
            Int32 cs, n;
            Byte jtrigpc;

            if (OOControl.instinfo->cchdata == 0)
            {
                return;
            }
            SetBufferSize((Int32)OOControl.instinfo->cdatmax);

            Module1.memset((IntPtr)pcfg, (int)0, (int)sizeof(_CFGLOG));
            pcfg->cb = (Int32)sizeof(_CFGLOG);
            pcfg->dwver = 2;

            //first calculate:
            //    the required sampling frequency
            //    the number of samples to sample after the trigger
            fr = (OOControl.instinfo->fsmax != 0.0) ? (Double)OOControl.instinfo->fsmax : (Double)1e8;
            //==[External]==============================
            //analog input trigger source
            for (i = 0; i < OOControl.instinfo->cchdata; i++)
            {
                // Trigger choices are clamped to 0..6. Channels with FreePins zero are skipped.
                // Codes 0 and 6 set no bit. For example, channel 3 with code 5 sets bit 8 (1 << 3)
                // in both jtrige and jtrige2.
                if (Channels.Triggers[i] < 0)
                    Channels.Triggers[i] = 0;
                if (Channels.Triggers[i] > 6)
                    Channels.Triggers[i] = 6;
                if (Channels.FreePins[i] == 0)
                    continue;                          // fixed

                switch(Channels.Triggers[i])
                {
                    case 1: 
                        pcfg->jtrigch |= (1 << (i));
                        break;
                    case 2: 
                        pcfg->jtrigch2 |= (1 << (i));
                        break;
                    case 3: 
                        pcfg->jtrige |= (1 << (i));
                        break;
                    case 4:
                        pcfg->jtrige2 |= (1 << (i));
                        break;
                    case 5:
                        pcfg->jtrige |= (1 << (i));
                        pcfg->jtrige2 |= (1 << (i));
                        break;
                }
            }
            // The acquisition limit is clamped to the range 1 .. 2^31-1 so the cast to UInt32
            // cannot overflow.
            lim = pcfg->pivotT;
            if (lim < 1.0)
                lim = 1.0;
            if (lim > (Math.Pow(2.0, 31.0) - 1))
                lim = (Math.Pow(2.0, 31.0) - 1);
            pcfg->cAcqLim = (UInt32)lim;
            pcfg->dblAutoTimeout = Trigger.AutoTimeout;
            //==[Configuration Mode]======================
            pcfg->cmMode = (frun && Trigger.Scan.Enabled) ? Trigger.Scan.Index : 0;
            pcfg->jtrigmode = (SByte)Trigger.Mode.Index;
            if (pcfg->cmMode == 1 || pcfg->cmMode == 2) // overwrite trigger while scaning
                pcfg->jtrigsr = 0; // use timebase
            else
            {
                pcfg->jtrigsr = (Byte)OOControl.TrigSrcFromText(Trigger.Source.Text);
                // Source code 5 is stored as 3. Code 3 then drops to 0 when no channel has any
                // trigger bit set.
                if ((Byte)pcfg->jtrigsr == 5)
                    pcfg->jtrigsr = 3;
            }
            //==[Switch auto]============================
            if (pcfg->jtrigsr == 3 && pcfg->jtrigch == 0 && pcfg->jtrigch2 == 0 && pcfg->jtrige == 0 && pcfg->jtrige2 == 0)
                pcfg->jtrigsr = 0;

            n = pdat->npoints;
            cs = Utils.DisplaySamples(n);
            // A negative time position of -x asks for 2x of window, so Max(TimeBase, p) widens the
            // capture when the pre-trigger span exceeds the time base. Scan modes ignore position
            // and use cs samples.
            p = -2.0 * Channels.TimePosition.VValue;
            if (pcfg->cmMode != 0)
            {
                p = 0.0;
                n = cs;
            }
            r = fr;
            if (Trigger.Clock.Index != 0)
                r = (Double)1.0;
            // pivotT + 1 is the rate divisor per displayed sample. Example: r = 1e8, time base
            // 1e-3 s, cs = 1000 gives 1e5/1000 = 100, /1.001 = 99.9, minus 1 = 98.9, ceil = 99.
            pcfg->pivotT = Math.Ceiling(r * Math.Max(Channels.TimeBase.VValue, p) / (Double)cs / (Double)1.001 - (Double)1.0);
            // In noise mode the sample count is halved and the divisor recomputed for the smaller
            // display count.
            if (Buffers.Noise && pcfg->pivotT >= 1.0)
            {
                pcfg->jhalf = 1;
                n /= 2;
                cs = Utils.DisplaySamples(n);
                pcfg->pivotT = Math.Ceiling(r * Math.Max(Channels.TimeBase.VValue, p) / (Double)cs / (Double)1.001 - (Double)1.0);
            }
            pcfg->cacq = n;
            // Trigger position converted to samples at the divided rate, offset by n minus half
            // the display samples. cs / 2 is integer division.
            pcfg->pivotT2 = r * Channels.TimePosition.VValue / (pcfg->pivotT + (Double)1.0) + (Double)n - cs / 2;
            jtrigpc = (Trigger.Clock.Index != 0) ? (Byte)1 : (Byte)0;
            pcfg->jtrigpc = jtrigpc;
        }

        /// <summary>
        /// Timer tick only polls the acquisition state.
        /// </summary>
        private void OnTimerConfig(object o, EventArgs e)
        {
            DoState(ACQ.None);  // just update the state
        }

        //---------------[Acquiring States]-------------+
        public Boolean IsRunning
        {
            get
            {
                // Every state except None and Stop counts as running.
                return acqState == ACQ.None || acqState == ACQ.Stop ? false : true;
            }
        }

        void GoState(ACQ acq) // don't call this one from DoState
        {
            // Repeating the current state is ignored, so the timer and EventStatus react only to
            // real changes.
            if (acqState == acq)
                return;

            acqState = acq;
            Buffers.EnableRun = !IsRunning;

            if (tmrCfg != null)
            {
                // The timer stays on while running, or while the ACQ config view is checked.
                // Continuous mode polls at ScanInterval, single or repeated at AcqInterval, and
                // all other states at 1000 ms.
                if (!IsRunning && !Channels.Show.Show[(int)ECUSTastos.CUSTastosACQConfig].Checked)
                    tmrCfg.Enabled = false;
                else
                    tmrCfg.Enabled = true;

                if (acq == ACQ.Continous)
                    tmrCfg.Interval = (int)Trigger.ScanInterval;
                else if (acq == ACQ.Single || acq == ACQ.Repeated)
                    tmrCfg.Interval = (int)Trigger.AcqInterval;
                else
                    tmrCfg.Interval = 1000;
            }

            if (EventStatus != null) this.EventStatus();
        }

        public String SzStatus
        {
            get
            {
                switch (this.acqStatus)
                {
                    case ACQ2.Ready:
                        return "Ready";
                    case ACQ2.Busy:
                        return "Busy";
                    case ACQ2.Armed:
                        return "Armed";
                    case ACQ2.Config:
                        return "Config";
                    case ACQ2.Trig:
                        return "Trig'd";
                    case ACQ2.Auto:
                        return "Auto";
                    case ACQ2.Done:
                        return "Done";
                    case ACQ2.Scan:
                        return "Scan";
                    case ACQ2.Stop:
                        return "Stop";
                    // Any value not listed maps to "Error".
                    default:
                        return "Error";
                }
            }
        }
        /// <summary>
        /// Makes the time-base units match the clock choice and resets the ranges. Internal clock
        /// uses seconds: for example, 1000 clk at fs = 1e8 becomes 1e-5 s. External clock uses
        /// clock counts, multiplying seconds by fs. The old values are read before MinMax and
        /// written back afterward.
        /// </summary>
        public unsafe void DoTime()
        {
            Double fs, tr, tb, pp, tbMax;

            fs = OOControl.instinfo->fsmax != 0.0 ? OOControl.instinfo->fsmax : (Double)1e8;

            if (Trigger.Clock.Index == 0)
            {
                tb = Channels.TimeBase.VValue;
                tr = Channels.TimePosition.VValue;
                if (Channels.TimeBase.Type != "s")
                {
                    tr /= fs;
                    tb /= fs;
                    Channels.TimeBase.Type = "s";
                    Channels.TimePosition.Type = "s";
                }
                
                // Upper limit is display samples of the full device buffer times 2^29, in seconds,
                // halved and passed through Find125Time. The minimum time base is 10 sample
                // periods with a step of one period.
                tbMax = 1.0 * (Double)Utils.DisplaySamples((Int32)OOControl.instinfo->cdatmax) * (int)Math.Pow(2, 29) / fs;
                pp = 1.0 / fs;
                tbMax = Utils.Find125Time(tbMax / 2);
                Channels.TimeBase.MinMax(pp * 10, tbMax, pp * 10, pp);
                Channels.TimeBase.VValue = tb;
                Channels.TimePosition.MinMax(-tbMax, tbMax, pp, pp);
                Channels.TimePosition.VValue  = tr;
            }
            else
            {
                tb = Channels.TimeBase.VValue;
                tr = Channels.TimePosition.VValue;
                if (Channels.TimeBase.Type == "s")
                {
                    tr *= fs;
                    tb *= fs;
                    Channels.TimeBase.Type = "clk";
                    Channels.TimePosition.Type = "clk";
                }

                // Same limit counted in clock ticks, with a step of one clock.
                tbMax = 1.0 * (Double)Utils.DisplaySamples((Int32)OOControl.instinfo->cdatmax) * (int)Math.Pow(2, 29);
                pp = 1.0;
                tbMax = Utils.Find125(tbMax / 2);
                Channels.TimeBase.MinMax(pp * 10, tbMax, pp * 10, pp);
                Channels.TimeBase.VValue = tb;
                Channels.TimePosition.MinMax(-tbMax, tbMax, pp, pp);
                Channels.TimePosition.VValue = tr;
            }
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            Utils.frmLoader.AddLog(" design,");
            Channels.TimeBase.SaveSettings(cfg, szKey + ".time.base");
            // DivMode belongs to TimePosition but is stored under the time.base key. LoadSettings
            // reads the same key.
            cfg.Set(szKey + ".time.base.divmode", ((OODigTimePosition)Channels.TimePosition).DivMode);
            Channels.TimePosition.SaveSettings(cfg, szKey + ".time.position");
            Trigger.Clock.SaveSettings(cfg, szKey + ".trigger.clock");
            Trigger.Scan.SaveSettings(cfg, szKey + ".trigger.scan");
            Trigger.Source.SaveSettings(cfg, szKey + ".trigger.source");
            Trigger.Mode.SaveSettings(cfg, szKey + ".trigger.mode");
            cfg.Set(szKey + ".trigger.AcqInterval", Trigger.AcqInterval);
            cfg.Set(szKey + ".trigger.ScanInterval", Trigger.ScanInterval);
            cfg.Set(szKey + ".trigger.AutoTimeout", Trigger.AutoTimeout);

            Utils.frmLoader.AddLog(" channels,");
            Channels.SaveSettings(cfg, szKey + ".channels");

            Utils.frmLoader.AddLog(" buffers,");
            Buffers.SaveSettings(cfg, szKey);

            Utils.frmLoader.AddLog(" pages,");
            Pages.SaveSettings(cfg, szKey);
        }
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            AppSettings cfgDes = null, cfgCha=null, cfgDat=null;

            cfgDat = null;
            // Each section (design, channels, data) comes from the source chosen by
            // Utils.WhichSettings for that section.
            cfgDes = Utils.WhichSettings(cfg, "ana.load.design", true);
            cfgCha = Utils.WhichSettings(cfg, "ana.load.channels", true);
            cfgDat = Utils.WhichSettings(cfg, "ana.load.data", true);

            Utils.frmLoader.AddLog(" design,");
            // Style is read from cfg itself, not cfgDes. It defaults to per-division without a
            // batch worker and to full with one.
            Channels.TimeBase.Style = (TValueStyle)cfg.Get(szKey + ".time.position.style", wrk == null ? (int)TValueStyle.PerDivision : (int)TValueStyle.Full);
            Channels.TimeBase.LoadSettings(cfgDes, szKey + ".time.base");
            ((OODigTimePosition)Channels.TimePosition).DivMode = cfg.Get(szKey + ".time.base.divmode", false);
            Channels.TimePosition.LoadSettings(cfgDes, szKey + ".time.position");
            Trigger.Clock.LoadSettings(cfgDes, szKey + ".trigger.clock");
            Trigger.Scan.LoadSettings(cfgDes, szKey + ".trigger.scan");
            Trigger.Source.LoadSettings(cfgDes, szKey + ".trigger.source");
            Trigger.Mode.LoadSettings(cfgDes, szKey + ".trigger.mode");
            Trigger.AcqInterval = cfgDes.Get(szKey + ".trigger.AcqInterval", (Int32)10);
            Trigger.ScanInterval = cfgDes.Get(szKey + ".trigger.ScanInterval", (Int32)10);
            Trigger.AutoTimeout = cfgDes.Get(szKey + ".trigger.AutoTimeout", (Double)2.0);

            Utils.frmLoader.AddLog(" channels,");
            Channels.LoadSettings(cfgCha, szKey + ".channels", cfgDes);

            Utils.frmLoader.AddLog(" buffers,");
            Buffers.LoadSettings(cfgDat, szKey);

            Utils.frmLoader.AddLog(" pages,");
            Pages.LoadSettings(cfgDat, szKey);

            // Listeners are notified once everything, including pages, has been restored.
            if (EventPreview != null) EventPreview();
            if (EventConfig != null) EventConfig();
        }

        //---------------[Batch Object - Text]-------------+
        public override string get_Text(string sz)
        {
            
                // Commands act only when wrk.Execute is set. The batch "Run" performs a single
                // acquisition through Single.
                if (OOBat.SzEq(sz, "Run"))          { if (wrk.Execute) Single(); }
                else if (OOBat.SzEq(sz, "Stop"))    { if (wrk.Execute) Stop();  }
                else if (OOBat.SzEq(sz, "Wait"))    
                { 
                    if (wrk.Execute) 
                    { 
                        // Polls the state every 1 ms until acquisition ends or the worker cancels,
                        // blocking the calling thread.
                        while (!wrk.Cancel && IsRunning) 
                        { 
                            DoState(ACQ.None); 
                            System.Threading.Thread.Sleep(1); 
                        } 
                    } 
                }
                else if (OOBat.SzEq(sz, "State")) 
                {
                    if (wrk.Execute) 
                        DoState(ACQ.None);
                    return State.Text; 
                }

                // Commands other than State return "1".
                return "1";
            
        }
        protected override void Dispose(Boolean a)
        {
            // The finalizer path only calls the base. The disposing path releases resources and
            // still reaches base.Dispose if the release throws.
            if (!a)
            {
                base.Dispose(a);
                return;
            }

            try
            {
                ReleaseResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
    }
}
