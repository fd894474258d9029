using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Instrumentation
{
	// Controller class for Pattern Instrument
	//
	// Defines UI components, and controls them
	public partial class OOPatCtrl : OOBat
	{
		public event SimpleEvent EventConfig; //Design compongent refresnment (trigger, channels)
		public event SimpleEvent EventPreview;//Design preview refresment (time base, time position)
		public event SimpleEvent EventStatus;		// status/device update

		// design
		public OOPatTimeMode TimeMode;	// design, time mode
		public OOPatTrigger Trigger;		// parameter, source
		public Form frm;
		public OOPatChannels Channels;
		public HelpHover helpHover;            // context sensitive help manager

		public bool Running;
		public OOValue State;				// status readoput, show device state

		public unsafe _DATNUM* pdat;
		public OOBatWrk wrk; // worker for script executions

		SimpleEvent pEventConfig;
		SimpleEvent pEventPreview;
		SimpleEvent pEventView;

		unsafe _CFGNUM* pcfg;
		unsafe _STSNUM* psts;

		Timer tmrCfg;
		Timer tmrSts;
		bool fConfigChanged;
		int iScroll;
		public int Scroll // scroll position in channels
		{
			get { return iScroll; }
			set
			{
				// An unchanged value returns early, so no redundant preview refresh happens.
				if (iScroll == value)
					return;
				iScroll = value;
				OnEventPreview();
			}
		}

		SimpleEvent pEventDevice;  // event function for local configure event

		SimpleEventObject pEventMaster;  // event function for local configure event
		bool fMyChange;             // there are internal update operations in process

		// allocate a zeroed block of unmanaged memory
		static unsafe void* AllocZero(int cb)
		{
			byte* pb = (byte*)Marshal.AllocHGlobal(cb).ToPointer();
			for (int i = 0; i < cb; i++)
				pb[i] = 0;
			return pb;
		}

		// ctor

		unsafe public OOPatCtrl(Form frm, OOBatWrk wrk)
		{
			// Stays true until the constructor finishes, so a partial build is released in the
			// finally block.
			bool fException = true;

			try
			{
				this.frm = frm;
				this.wrk = wrk;

				Name = "Patterns";
				LName = Name;

				psts = (_STSNUM*)AllocZero(sizeof(_STSNUM));
				psts->cb = (int)sizeof(_STSNUM);
				psts->bStatusVersion = 2;

				pcfg = (_CFGNUM*)AllocZero(sizeof(_CFGNUM));
				pcfg->cb = (int)sizeof(_CFGNUM);
				pcfg->bConfigVersion = 2;

				// The data buffers and the timers exist only when there is a form. A script-only
				// instance has neither.
				if (frm != null)
				{
					pdat = (_DATNUM*)AllocZero(sizeof(_DATNUM));
					pdat->cb = (int)sizeof(_DATNUM);
					pdat->bDataVersion = 2;
					pdat->cchDataAlloc = 4000;
					pdat->sbData = (sbyte*)AllocZero((int)(pdat->cchDataAlloc * sizeof(uint)));
					pdat->rgibChannel = (sbyte**)AllocZero((int)(pdat->cchDataAlloc * sizeof(uint)));
					pdat->prglgibFail = (uint*)AllocZero((int)(pdat->cchDataAlloc * sizeof(uint)));
				}

				pEventConfig = OnEventConfig;
				pEventView = DoEventView;
				pEventPreview = OnEventPreview;

				State = new OOValue();
				State.ReadOnly = true;
				State.Name = "State";
				State.LName = State.Name;
				State.PresetAdd("Ready");
				State.PresetAdd("Busy");
				State.PresetAdd("Armed");
				State.PresetAdd("Config");
				State.PresetAdd("Running");
				State.PresetAdd("Waiting");
				State.PresetAdd("Done");
				State.PresetAdd("Stop");
				State.PresetAdd("Error");

				Trigger = new OOPatTrigger();
				Trigger.Source.Event += pEventConfig;
				Trigger.Wait.Event += pEventConfig;
				Trigger.Run.Event += pEventConfig;
				Trigger.Repeat.Event += pEventConfig;
				Trigger.Mode.Event += pEventConfig;

				Channels = new OOPatChannels(wrk, pdat);
				Channels.EventConfig += pEventConfig;
				Channels.EventView += pEventView;

                TimeMode = new OOPatTimeMode();
				TimeMode.Event += pEventPreview;
				Channels.TimePosition.Event += pEventPreview;
				Channels.TimeBase.Event += pEventPreview;

				if (frm != null)
				{
					// set timers
					tmrCfg = new Timer();
					tmrSts = new Timer();
					tmrCfg.Interval = 100;
					tmrSts.Interval = 500;
				}
				else
				{
					// Without a form, Repeat defaults to 1.
					Trigger.Repeat.szDef = "1";
				}

				BAdd(Channels);
				BAdd(Trigger);
				BAddCmd("Run");
				BAddCmd("Stop");
				BAddCmd("Wait");
				BAddCmd("State");

				// add events from other instruments / controlles
				pEventDevice = OnEventDevice;
				OOControl.EventDevice += pEventDevice;

				pEventMaster = OnEventMaster;
				OOControl.EventMaster += pEventMaster;

				if (tmrCfg != null)
					tmrCfg.Tick += new EventHandler(OnTimerConfig);
				if (tmrSts != null)
					tmrSts.Tick += new EventHandler(OnTimerStatus);

				// Syncs with the current device and takes an initial status reading, starting from
				// status 0 ("Ready").
				OnEventDevice();
				psts->bStatus = 0;
				OnTimerStatus(null, null);
				fException = false;
			}
			finally
			{
				if (fException) // if we are leaving with an exception, 
					base.Dispose(true); // release: otherwise it is the caller's responsibility
			}
		}

		// called when pushing the RUN button
		public void RunStop()
		{
			if (Running)
				Stop(true);
			else
				Run();
		}

		// run the instrument
		public void Run()
		{
			if (OOControl.StopAll)
				return;

			// Other instruments are only notified when ownership of the device actually changes
			// hands.
			bool fEvent = OOControl.MasterDsg != this;
			OOControl.MasterDsg = this;
			if (fEvent)
				OOControl.DoEventMaster(this);    // let other isntruments/controllers know we have taken the device

			Running = true;  // turn on device
			fConfigChanged = true;
			// The pending delayed config is cancelled and applied right away, so the device starts
			// now instead of after 100 ms.
			if (tmrCfg != null)
				tmrCfg.Stop();

			OnTimerConfig(null, null);
		}

		unsafe public void Stop([MarshalAs(UnmanagedType.U1)] bool fUserInput)
		{
			if (OOControl.StopAll)
				return;

			// Only a user stop claims the device. An internal stop leaves the current owner as it
			// is.
			if (fUserInput)
			{
				bool fEvent = OOControl.MasterDsg != this;
				OOControl.MasterDsg = this;
				if (fEvent)
					OOControl.DoEventMaster(this);
			}

			Running = false;  // turn off device
			fConfigChanged = true;
			if (tmrCfg != null)  //reset timers
				tmrCfg.Stop();
			OnTimerConfig(null, null);             // start/stop acquisition
			// Set after the config is applied, so the state shows "Stop" rather than whatever the
			// device reported.
			if (fUserInput)
				psts->bStatus = 10;  // mark state To Stop by user
			DoEventStatus();
		}


		public void DoEventView()
		{
			SimpleEvent ev = EventPreview;
			if (ev != null)
				ev();
		}
		public unsafe void DoEventStatus()
		{
			// Maps device status codes to the State presets. Codes 5 and 8, and any unknown code,
			// show as "Error".
			switch (psts->bStatus)
			{
			case 0:
				State.Text = "Ready"; break;
			case 1:
				State.Text = "Armed";
				break;
			case 2:
				State.Text = "Done";
				break;
			case 3:
			case 6:
				State.Text = "Running";
				break;
			case 4:
				State.Text = "Config";
				break;
			case 7:
				State.Text = "Waiting";
				break;
			case 9:
				State.Text = "Busy";
				break;
			case 10:
				State.Text = "Stop";
				break;
			case 5:
			case 8:
			default:
				State.Text = "Error";
				break;
			}
			// update any local GUI
			SimpleEvent ev = EventStatus;
			if (ev != null)
				ev();
		}

		// called when some if the design parameters have changed.
		// Informs the control about change
		void OnEventConfig()
		{
			fConfigChanged = true;
			OnEventPreview();
		}

		/// <summary>
		/// Picks a count and divider whose product is about dDevFreq/dFreq. With fDiv, count is
		/// kept to 31 bits and div takes the rest. Otherwise div is the smallest that keeps count
		/// within 2^15. For example, 100 MHz at 1 kHz gives a ratio of 100000, so div =
		/// ceil(100000/32768) = 4 and count = 25000.
		/// </summary>
		unsafe void GetCountDiv(double dFreq, [MarshalAs(UnmanagedType.U1)] bool fDiv /* true: find count (high: 31bit */,
			uint* count, uint* div)
		{
			double dDevFreq = OOControl.instinfo->freqGenMultFreq;
			// A device frequency of zero falls back to 100 MHz.
			if (0 == dDevFreq)
				dDevFreq = 100000000;

			*count = 0; // unused, infinite
			if (fDiv)
			{
				*count = (uint)Math.Ceiling(dDevFreq / dFreq / Math.Pow(2, 31));
				*div = (uint)Math.Round(dDevFreq / dFreq / *count);
			}
			else
			{
				*div = (uint)Math.Ceiling(dDevFreq / dFreq / Math.Pow(2, 15));
				*count = (uint)Math.Round(dDevFreq / dFreq / *div);
			}
		}

		// called when some of the values in the "view" has changed: scope preview
		void OnEventPreview()
		{
			// Setting TimePosition and TimeBase below raises this same handler again, so this flag
			// stops the recursion.
			if (fMyChange)
				return;

			fMyChange = true;

			double fullTime;
			OOPatChannel Ch = null;
		
			// update time scale in "view" depending on time mode
			bool fConf = ((OOValue)TimeMode).Value == 0;
			Channels.TimeBase.Enabled = !fConf;
			Channels.TimePosition.Enabled = !fConf;

			if (fConf)
			{  // Configure (Auto) mode
				Channels.TimePosition.VValue = 0;
				fullTime = 0;

				for (int ichannel = 0; ichannel < Channels.Count; ichannel++)
				{
					Ch = Channels[ichannel];

					// Constant patterns have no period, so they do not affect the span.
					if (SzEqSw(((OOValue)Ch.PatType).Text, "Constant"))
						continue; 
					// Each channel's span is one period times the number of steps in its pattern.
					// For example, a 4-pin Binary Counter at 1 kHz takes 1 ms * 2^4 = 16 ms.
					double time = 1 / ((OOValue)Ch.Freq).Value;
					if (((OOValue)Ch.PatType).Text == "Random")
					{
						time *= 10;
					}
					else if (((OOValue)Ch.PatType).Text == "Custom")
					{
						time *= ((OOValue)Ch.BufferSize).Value;
					}
					else if (((OOValue)Ch.PatType).Text == "Binary Counter")
					{
						time *= Math.Pow(2, Ch.Pins.Count);
					}
					else if (((OOValue)Ch.PatType).Text == "Gray Counter")
					{
						time *= Math.Pow(2, Ch.Pins.Count);
					}
					else if (((OOValue)Ch.PatType).Text == "Johnson Counter")
					{
						time *= 2.0 * Ch.Pins.Count;
					}
					else if (((OOValue)Ch.PatType).Text == "Walking 1")
					{
						time *= Ch.Pins.Count;
					}
					else if (((OOValue)Ch.PatType).Text == "Walking 0")
					{
						time *= Ch.Pins.Count;
					}

					// The longest channel sets the preview span.
					if (time > fullTime)
						fullTime = time;
				}

				// A nonzero Run time replaces the computed span. The Wait time is always added on
				// top.
				if (((OOValue)Trigger.Run).Value != 0) 
					fullTime = ((OOValue)Trigger.Run).Value;

				fullTime += ((OOValue)Trigger.Wait).Value;

				Channels.TimeBase.Value = Utils.Find125(fullTime);
			}

			fMyChange = false;            // okay, no more internal update operation in progress

			// With a form, the device config is pushed after the 100 ms timer, so a burst of edits
			// is merged into one update. Without a form, it is applied at once.
			if (tmrCfg != null)
				tmrCfg.Start();				// do the refresh operation after a short while (100ms)
			else
				OnTimerConfig(null, null);
		}

		// control has a chance to act every 500 ms
		public unsafe void OnTimerStatus(object o, EventArgs e)
		{
			sbyte oldStatus = psts->bStatus;

			if (null == OOControl.MasterDsg)
				OOControl.MasterDsg = this;

			// Once preempted, the status reads 9 ("Busy") and polling stops until Run or Stop
			// takes the device back.
			if (OOControl.StopAll // other instrument has set a stop-all state
				|| OOControl.MasterDsg != this // or another instrument has taken the device
				)
			{ // we have been preempted
				psts->bStatus = 9;    // tell the instrument we won't run any instrument
				if (tmrSts != null)
					tmrSts.Stop();        // and we stop polling
			}
			else
			{
				// A zero return from the status read is reported as status 8, which shows as
				// "Error".
				if (Module1.FDinstNumSts(1, psts) == 0)
					psts->bStatus = 8;

				if (Channels.SioPins != (uint)psts->prgIOstate[(uint)OODIO.trigOut & 1])
				{
					Channels.SioPins = (uint)psts->prgIOstate[(uint)OODIO.trigOut & 1];
					SimpleEvent ev = EventPreview;
					if (ev != null)
						ev();  // architecture: change in status must lead to a call to DoEventStatus or to an event
				}
			}

			// Statuses 0, 2, 8 and 9 (Ready, Done, Error, Busy) mean the device is no longer
			// running, so Running is cleared and polling stops.
			if (Running && (2 == psts->bStatus || 0 == psts->bStatus || 8 == psts->bStatus || 9 == psts->bStatus))
			{
				if (tmrSts != null)
					tmrSts.Stop();
				Running = false;
			}

			// Listeners are only told about a status change when the code actually changed.
			if (oldStatus != psts->bStatus) // something has changed
				DoEventStatus();
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			Utils.frmLoader.AddLog(" design,");
			((OOValue)TimeMode).SaveSettings(cfg, szKey + ".time.mode");
			Channels.TimePosition.SaveSettings(cfg, szKey + ".time.position");
			Channels.TimeBase.SaveSettings(cfg, szKey + ".time.base");
			((OOValue)Trigger.Source).SaveSettings(cfg, szKey + ".Trigger.source");
			((OOValue)Trigger.Wait).SaveSettings(cfg, szKey + ".trigger.wait");
			((OOValue)Trigger.Run).SaveSettings(cfg, szKey + ".trigger.run");
			((OOValue)Trigger.Repeat).SaveSettings(cfg, szKey + ".trigger.repeat");
			((OOValue)Trigger.Mode).SaveSettings(cfg, szKey + ".trigger.mode");
			Utils.frmLoader.AddLog(" channels,");
			((OODigChannels)Channels).SaveSettings(cfg, szKey + ".channels");
		}

		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			// Design and channel settings may come from different settings sources, chosen by
			// these keys.
			AppSettings cfgDesign = Utils.WhichSettings(cfg, "pat.load.design", true);
			AppSettings cfgChannels = Utils.WhichSettings(cfg, "pat.load.channels", true);

			Utils.frmLoader.AddLog(" design,");
			((OOValue)TimeMode).LoadSettings(cfgDesign, szKey + ".time.mode");
			Channels.TimeBase.LoadSettings(cfgDesign, szKey + ".time.base");
			Channels.TimePosition.LoadSettings(cfgDesign, szKey + ".time.position");
			((OOValue)Trigger.Source).LoadSettings(cfgDesign, szKey + ".trigger.source");
			((OOValue)Trigger.Wait).LoadSettings(cfgDesign, szKey + ".trigger.wait");
			((OOValue)Trigger.Run).LoadSettings(cfgDesign, szKey + ".trigger.run");
			((OOValue)Trigger.Repeat).LoadSettings(cfgDesign, szKey + ".trigger.repeat");
			((OOValue)Trigger.Mode).LoadSettings(cfgDesign, szKey + ".trigger.mode");
			Utils.frmLoader.AddLog(" channels,");
			// Channels also get the design settings to go with their own.
			Channels.LoadSettings(cfgChannels, szKey + ".channels", cfgDesign);
		}

		#region "scripting"

		public override string get_Text(string sz)
		{
			
				// Each command acts only when the worker is executing. Otherwise it just returns
				// its value.
				if (SzEq(sz, "Run"))
				{
					if (wrk.Execute)
						Run();
				}
				else if (SzEq(sz, "Stop"))
				{
					if (wrk.Execute)
						Stop(true);
				}
				else if (SzEq(sz, "Wait"))
				{
					if (wrk.Execute)
						while (!wrk.Cancel && Running)
						{
							OnTimerStatus(null, null);
							System.Threading.Thread.Sleep(1);
						}
				}
				else if (SzEq(sz, "State"))
				{
					if (wrk.Execute)
						OnTimerStatus(null, null);
					return State.Text;
				}

				// Commands other than State return "1".
				return "1";
			
		}
		#endregion

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing)
		{
			// Resources are released before the base dispose, and the base dispose runs even if
			// the release throws.
			if (fDisposing)
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
