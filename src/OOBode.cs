/*
 * Drives a frequency sweep over two shared device resources, the scope and wavegen channel
 * AwgChannel, which it claims through OOControl and gives up when another instrument takes either.
 * Settings are OOValue objects whose events raise EventConfig or recompute impedance. The sweep is
 * a state machine on a 10 ms timer: StartStep sets the sine, OnTimer waits Settle ms, StartAcquire
 * configures a capture, and OnTimer waits out its length and polls. StoreStep then turns the
 * samples into magnitude, phase, impedance and a spectrum for that step. Device calls use five
 * unmanaged blocks written at fixed offsets plus four sample buffers, all owned here and freed in
 * Dispose; the partial classes below add channel settings, tab arrays and view clean-up.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// The network analyzer's model. A sweep steps the wavegen channel 1 sine logarithmically from
	/// FreqStart to FreqStop; at each step it waits Settle ms, captures at least MinPeriod periods on
	/// every scope channel, and stores each channel's magnitude (dBV) and its phase against channel
	/// 1 in the live tab Tabs[0]. Run repeats the sweep until Stop, or until another instrument
	/// takes the scope or the wavegen channel.
	/// </summary>
	public partial class OOBode : OOBat
	{
		/// <summary>
		/// The accessors lock on the instance; each raise_ method copies the delegate to a local
		/// first, so a handler removed between the null check and the call cannot leave a null to
		/// invoke.
		/// </summary>
		private SimpleEvent _EventStatus;
		public event SimpleEvent EventStatus
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _EventStatus = (SimpleEvent)Delegate.Combine(_EventStatus, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _EventStatus = (SimpleEvent)Delegate.Remove(_EventStatus, value); }
		}
		protected void raise_EventStatus(){
			SimpleEvent EventStatus = _EventStatus;
			if (EventStatus != null) EventStatus();
		}
		/// <summary>
		/// EventConfig follows settings and channel changes, EventHL the hot-track position,
		/// EventImp impedance recomputes, and EventStatus the run state and each stored step.
		/// </summary>
		private SimpleEvent _EventConfig;
		public event SimpleEvent EventConfig
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _EventConfig = (SimpleEvent)Delegate.Combine(_EventConfig, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _EventConfig = (SimpleEvent)Delegate.Remove(_EventConfig, value); }
		}
		protected void raise_EventConfig(){
			SimpleEvent EventConfig = _EventConfig;
			if (EventConfig != null) EventConfig();
		}
		private SimpleEvent _EventHL;
		public event SimpleEvent EventHL
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _EventHL = (SimpleEvent)Delegate.Combine(_EventHL, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _EventHL = (SimpleEvent)Delegate.Remove(_EventHL, value); }
		}
		protected void raise_EventHL(){
			SimpleEvent EventHL = _EventHL;
			if (EventHL != null) EventHL();
		}
		private SimpleEvent _EventImp;
		public event SimpleEvent EventImp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _EventImp = (SimpleEvent)Delegate.Combine(_EventImp, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _EventImp = (SimpleEvent)Delegate.Remove(_EventImp, value); }
		}
		protected void raise_EventImp(){
			SimpleEvent EventImp = _EventImp;
			if (EventImp != null) EventImp();
		}

		/* ---------------------------------------------------------------- */
		public const int AwgChannel = 0;
		/// <summary>
		/// Byte sizes of the unmanaged configuration, status and data blocks allocated in the
		/// constructor; each block's first int is set to its own size.
		/// </summary>
		const int cbCfgAwg = 228, cbStsAwg = 49, cbCfgOsc = 426, cbStsOsc = 329, cbDatOsc = 268;
		/// <summary>
		/// Samples per channel per capture; a power of two, which Spectrum needs to transform them.
		/// </summary>
		const int cSamples = 1024;
		/// <summary>
		/// StartStep writes the step's frequency, offset and amplitude into the part of the wavegen
		/// block that starts at this offset.
		/// </summary>
		const int ibOut = 61;
		/// <summary>
		/// Capture rates are always this clock divided by a whole number.
		/// </summary>
		const double hzClock = 100e6;

		public Form frm;
		public object wrk;
		public OODrawStyle DrawStyle;
		public OODraw DrawBack, DrawAxis, DrawText;
		public OOBodeChannel[] Channel;
		public OOValue FreqStart, FreqStop, Steps, Amplitude, Offset;
		public OOValue MagTop, MagRange, PhaseTop, PhaseRange, NyquistGain;
		public OOValue ImpMode, ImpVI, ImpR, ImpScaleX, ImpScaleR;
		public OOValue State;
		public OOLogic Reference;
		public OOBodeTabs Tabs;
		public TFftWindow Window;
		public int MinPeriod, Settle;
		/// <summary>
		/// -1 until the first hot-track; DoHL raises EventHL only when the value changes.
		/// </summary>
		public double XHL = -1;

		// The last step: its frequency, sample rate and samples per channel, and their spectra.
		public double hzLast, hzAcqLast;
		/// <summary>
		/// Frequency set by the last StartStep; StoreStep copies it to hzLast along with the rate
		/// the device reports, hzAcqLast.
		/// </summary>
		private double hzStep;
		/// <summary>
		/// rgdLast holds the samples per channel, null for a disabled one; rgdFftMag and
		/// rgdFftPhase hold their first n/2 bins in dB and degrees.
		/// </summary>
		public double[][] rgdLast, rgdFftMag, rgdFftPhase;

		private TColorTheme iColorTheme;
		/// <summary>
		/// Rows are indexed by the theme's int value, and the columns give the back, text and axis
		/// colors in the order the ColorTheme setter reads them.
		/// </summary>
		private static readonly Color[,] rgColorTheme = {
			{ SystemColors.Window, SystemColors.WindowText, SystemColors.WindowFrame },
			{ Color.White, Color.Black, Color.Gray },
			{ Color.Black, Color.White, Color.DimGray },
			{ Color.FromArgb(64, 64, 64), Color.White, Color.Gray },
			{ Color.FromArgb(0, 40, 0), Color.LightGreen, Color.DarkGreen },
		};

		/// <summary>
		/// Allocated with Module1.@new in the constructor and freed with Module1.delete in Dispose;
		/// being unmanaged, they are not moved by the garbage collector.
		/// </summary>
		private unsafe byte* pcfgawg, pstsawg, pcfgosc, pstsosc, pdatosc;
		/// <summary>
		/// Four buffers of cSamples doubles; the data block's per-channel pointers are set to them,
		/// and StoreStep copies samples out of them.
		/// </summary>
		private unsafe double*[] rgpData;
		private Timer tmrRun;
		/// <summary>
		/// iStep is the step being measured, tickStep the TickCount when settling or capture began,
		/// and msAcq the capture length in ms.
		/// </summary>
		private int iStep, tickStep, msAcq;
		/// <summary>
		/// fAcquire is false while the sine settles and true while a capture runs; fRunning is true
		/// from Run until Stop.
		/// </summary>
		private bool fAcquire, fRunning;
		private SimpleEventObject pEventMaster;
		private SimpleEvent pEventDevice;

		public unsafe OOBode(Form frm, object wrk)
		{
			bool fSuccess = false;
			try
			{
				this.frm = frm;
				this.wrk = wrk;
				pcfgawg = (byte*)Module1.@new(cbCfgAwg);
				pstsawg = (byte*)Module1.@new(cbStsAwg);
				pcfgosc = (byte*)Module1.@new(cbCfgOsc);
				pstsosc = (byte*)Module1.@new(cbStsOsc);
				pdatosc = (byte*)Module1.@new(cbDatOsc);
				// Each block is zeroed, then its first int is set to its size and its second to 2.
				Module1.memset(pcfgawg, 0, cbCfgAwg); *(int*)pcfgawg = cbCfgAwg; *(int*)(pcfgawg + 4) = 2;
				Module1.memset(pstsawg, 0, cbStsAwg); *(int*)pstsawg = cbStsAwg; *(int*)(pstsawg + 4) = 2;
				Module1.memset(pcfgosc, 0, cbCfgOsc); *(int*)pcfgosc = cbCfgOsc; *(int*)(pcfgosc + 4) = 2;
				Module1.memset(pstsosc, 0, cbStsOsc); *(int*)pstsosc = cbStsOsc; *(int*)(pstsosc + 4) = 2;
				Module1.memset(pdatosc, 0, cbDatOsc); *(int*)pdatosc = cbDatOsc; *(int*)(pdatosc + 4) = 2;
				rgpData = new double*[4];
				_DATOSC* pdat = (_DATOSC*)pdatosc;
				for (int c = 0; c < 4; c++)
				{
					rgpData[c] = (double*)Module1.@new(cSamples * 8);
					pdat->rgdc[c].rgddata = rgpData[c];
				}

				DrawStyle = new OODrawStyle("bode");
				DrawBack = new OODraw(DrawStyle, SystemColors.Window, false, "bode.draw.back");
				DrawAxis = new OODraw(DrawStyle, SystemColors.WindowFrame, false, "bode.draw.axis");
				DrawText = new OODraw(DrawStyle, SystemColors.WindowText, false, "bode.draw.text");

				FreqStart = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "bode.frequency.start", "100 Hz");
				FreqStart.Name = "Start";
				FreqStart.MinMax(1.0, 50e6);
				FreqStart.Value = 100.0;
				FreqStop = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Hz", "bode.frequency.stop", "100 kHz");
				FreqStop.Name = "Stop";
				FreqStop.MinMax(1.0, 50e6);
				FreqStop.Value = 100e3;
				Steps = new OOValue(TValueStyle.Full, TPresetStep.Step125, "", "bode.frequency.steps", "100");
				Steps.Name = "Steps";
				Steps.MinMax(2, 1000, 1, 1);
				Steps.Value = 100;
				Amplitude = new OOValue(TValueStyle.Full, TPresetStep.Step125, "V", "bode.awg.amplitude", "1 V");
				Amplitude.Name = "Amplitude";
				Amplitude.MinMax(0.001, 5);
				Amplitude.Value = 1;
				Offset = new OOValue(TValueStyle.Full, TPresetStep.Step125, "V", "bode.awg.offset", "0 V");
				Offset.Name = "Offset";
				Offset.MinMax(-5, 5, 0.001, 0.001);
				Offset.Value = 0;

				MagTop = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dB", "bode.magnitude.top", "10 dB");
				MagTop.Name = "Top";
				MagTop.MinMax(-200, 200, 10, 1);
				MagTop.Value = 10;
				MagRange = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dB", "bode.magnitude.range", "70 dB");
				MagRange.Name = "Range";
				MagRange.MinMax(1, 400, 10, 1);
				MagRange.Value = 70;
				PhaseTop = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "°", "bode.phase.top", "180 °");
				PhaseTop.Name = "Top";
				PhaseTop.MinMax(-360, 360, 15, 1);
				PhaseTop.Value = 180;
				PhaseRange = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "°", "bode.phase.range", "360 °");
				PhaseRange.Name = "Range";
				PhaseRange.MinMax(1, 720, 15, 1);
				PhaseRange.Value = 360;
				NyquistGain = new OOValue(TValueStyle.Full, TPresetStep.Step125, "X", "bode.nyquist.gain", "1 X");
				NyquistGain.Name = "Gain";
				NyquistGain.MinMax(0.001, 1000);
				NyquistGain.Value = 1;

				ImpMode = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "bode.impedance.mode", "Series");
				ImpMode.Name = "Mode";
				ImpMode.PresetAdd("Series");
				ImpMode.PresetAdd("Parallel");
				ImpVI = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "bode.impedance.input", "R - Z");
				ImpVI.Name = "Input";
				ImpVI.PresetAdd("R - Z");
				ImpVI.PresetAdd("Z - R");
				ImpR = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Ω", "bode.impedance.resistor", "1 kΩ");
				ImpR.Name = "Resistor";
				ImpR.MinMax(1, 1e7);
				ImpR.Value = 1e3;
				ImpScaleX = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Ω", "bode.impedance.scalex", "10 kΩ");
				ImpScaleX.Name = "X scale";
				ImpScaleX.MinMax(1e-3, 1e9);
				ImpScaleX.Value = 1e4;
				ImpScaleR = new OOValue(TValueStyle.Full, TPresetStep.Step125, "Ω", "bode.impedance.scaler", "10 kΩ");
				ImpScaleR.Name = "R scale";
				ImpScaleR.MinMax(1e-3, 1e9);
				ImpScaleR.Value = 1e4;

				State = new OOValue();
				State.ReadOnly = true;
				State.Name = "State";
				State.PresetAdd("Ready");
				State.PresetAdd("Busy");
				State.PresetAdd("Running");
				State.PresetAdd("Stop");
				State.PresetAdd("Error");

				Reference = new OOLogic("bode.reference", true);
				Reference.Name = "Reference";
				// The tab collection is built over the start and stop values.
				Tabs = new OOBodeTabs(FreqStart, FreqStop);

				Window = TFftWindow.Flat_Top;
				MinPeriod = 4;
				Settle = 10;

				Color[] rgColor = { Color.Orange, Color.DodgerBlue, Color.ForestGreen, Color.Magenta };
				Channel = new OOBodeChannel[4];
				for (int c = 0; c < Channel.Length; c++)
					Channel[c] = new OOBodeChannel(this, c, rgColor[c]);

				// One delegate serves every display setting, so each change raises EventConfig.
				SimpleEvent pConfig = new SimpleEvent(raise_EventConfig);
				FreqStart.Event += OnEventFreq;
				FreqStop.Event += OnEventFreq;
				foreach (OOValue v in new OOValue[] { MagTop, MagRange, PhaseTop, PhaseRange, NyquistGain, Reference, Tabs })
					v.Event += pConfig;
				// Any impedance setting change recomputes impedance for every stored step of every
				// tab.
				foreach (OOValue v in new OOValue[] { ImpMode, ImpVI, ImpR, ImpScaleX, ImpScaleR })
					v.Event += new SimpleEvent(DoEventImp);

				tmrRun = new Timer();
				tmrRun.Interval = 10;
				tmrRun.Tick += new EventHandler(OnTimer);
				pEventMaster = new SimpleEventObject(OnEventMaster);
				// OOControl's events are static, so these handlers keep this object referenced
				// until Dispose removes them.
				OOControl.EventMaster += pEventMaster;
				pEventDevice = new SimpleEvent(OnEventDevice);
				OOControl.EventDevice += pEventDevice;
				// Run once so the frequency bounds and the channel enables are in place before any
				// event.
				OnEventFreq();
				OnEventDevice();
				fSuccess = true;
			}
			finally
			{
				if (!fSuccess) base.Dispose(true);
			}
		}

		/* ---------------------------------------------------------------- */
		/// <summary>Start and stop bound each other, so a start above the stop is clamped to it.</summary>
		void OnEventFreq()
		{
			// With Stop at 1 kHz, Start may range over 1 Hz..1 kHz; with Start at 100 Hz, Stop may
			// range over 100 Hz..50 MHz.
			FreqStart.MinMax(1.0, FreqStop.Value);
			FreqStop.MinMax(FreqStart.Value, 50e6);
			raise_EventConfig();
		}

		void DoEventImp()
		{
			// Covers the live tab and every stored one.
			for (int n = 0; n < Tabs.Count; n++) ComputeImpedance(Tabs[n]);
			raise_EventImp();
		}

		/// <summary>Channels exist as far as the device has scope inputs.</summary>
		unsafe void OnEventDevice()
		{
			// The channel count is the first byte of OOControl.instinfo, or 0 when disconnected:
			// with 2, channels 0 and 1 are enabled and 2 and 3 are not.
			int c = OOControl.IsConnected ? *(byte*)OOControl.instinfo : 0;
			for (int i = 0; i < Channel.Length; i++)
				Channel[i].Enabled = i < c;
			raise_EventConfig();
		}

		void OnEventMaster(object o)
		{
			// A notice carrying this model as o is ignored; otherwise a running sweep stops once
			// this model no longer owns both resources.
			if (o != this && fRunning && !IsMaster) Stop();
		}

		bool IsMaster
		{
			// Both the scope and the wavegen channel must be held, and the global StopAll flag
			// must be clear.
			get { return !OOControl.StopAll && OOControl.MasterOsc == (object)this && OOControl.MasterAwgs[AwgChannel] == (object)this; }
		}

		public bool IsRunning { get { return fRunning; } }

		/// <summary>The step being measured.</summary>
		public int StepIndex { get { return iStep; } }

		public TColorTheme ColorTheme
		{
			get { return iColorTheme; }
			set
			{
				// The theme is stored even when it is outside the table; only the colors are then
				// left unchanged, and DoEventStyle runs either way.
				iColorTheme = value;
				int i = (int)value;
				if (i >= 0 && i < rgColorTheme.GetLength(0))
				{
					DrawBack.Color = rgColorTheme[i, 0];
					DrawText.Color = rgColorTheme[i, 1];
					DrawAxis.Color = rgColorTheme[i, 2];
				}
				DrawStyle.DoEventStyle();
			}
		}

		/// <summary>The live tab (0) and, while a snapshot is selected, that snapshot (1).</summary>
		public OOBodeTab Tabz(int n)
		{
			// n = 1 gives null while Tabs.Index is 0, that is, while the live tab is selected.
			if (n == 0) return Tabs[0];
			if (n == 1 && Tabs.Index > 0) return Tabs[Tabs.Index];
			return null;
		}

		/// <summary>Hot-track position in plot pixels; views follow it through EventHL.</summary>
		public void DoHL(double x)
		{
			if (x == XHL) return;
			XHL = x;
			raise_EventHL();
		}

		/* ---------------------------------------------------------------- */
		/// <summary>Frequency of step i of n from s to e, logarithmic.</summary>
		public static double StepHz(int i, int n, double s, double e)
		{
			// For s 100 Hz, e 100 kHz and n 4, the steps are 100 Hz, 1 kHz, 10 kHz and 100 kHz,
			// each a factor of 1000^(1/3) = 10 apart.
			if (n < 2 || s == e) return s;
			return s * Math.Pow(e / s, 1.0 * i / (n - 1));
		}

		public void Run()
		{
			// Both resources are claimed at once, and OOControl.DoEventMaster is called only when
			// this changes an owner.
			bool fChange = OOControl.MasterOsc != (object)this || OOControl.MasterAwgs[AwgChannel] != (object)this;
			OOControl.MasterOsc = this;
			OOControl.MasterAwgs[AwgChannel] = this;
			if (fChange) OOControl.DoEventMaster(this);
			// Claiming is not enough while OOControl.StopAll is set or no device is connected; the
			// state then reads Busy and nothing runs.
			if (!IsMaster || OOControl.IsNotConnected)
			{
				State.Text = "Busy";
				raise_EventStatus();
				return;
			}
			// The live tab keeps the sweep's bounds and step count, which OnTimer compares with
			// the settings at the end of each sweep.
			OOBodeTab t = Tabs[0];
			t.BodeFreqStart = FreqStart.Value;
			t.BodeFreqStop = FreqStop.Value;
			t.Prepare(Channel.Length, (int)Steps.Value);
			t.Clear();
			fRunning = true;
			State.Text = "Running";
			iStep = 0;
			// StartStep sets the first frequency; the 10 ms timer drives every later phase.
			StartStep();
			tmrRun.Start();
			raise_EventStatus();
		}

		public unsafe void Stop()
		{
			tmrRun.Stop();
			// The release calls go out only for a resource this model still owns, so an instrument
			// that has taken it over is left alone.
			if (fRunning && OOControl.MasterAwgs[AwgChannel] == (object)this)
				Module1.FDinstAwgCfg(1, (uint)AwgChannel, (_CFGAWG*)null, 0);
			if (fRunning && OOControl.MasterOsc == (object)this)
				Module1.FDinstOscCfg(1, (_CFGOSC*)null, 0);
			fRunning = false;
			fAcquire = false;
			State.Text = "Stop";
			raise_EventStatus();
		}

		/// <summary>Starts the wavegen at the frequency of the current step.</summary>
		unsafe void StartStep()
		{
			OOBodeTab t = Tabs[0];
			// The frequency comes from the bounds stored in the live tab, not from the settings,
			// so edits made during a sweep wait for the next sweep.
			double hz = StepHz(iStep, t.NSteps, t.BodeFreqStart, t.BodeFreqStop);
			byte* n = pcfgawg + ibOut;
			pcfgawg[8] = 0;                       // no trigger: runs at once, for ever
			*(double*)(pcfgawg + 9) = 0;
			*(double*)(pcfgawg + 25) = 0;
			*(int*)(pcfgawg + 33) = 0;
			*(int*)n = 1;
			n[4] = 1;                             // sine
			*(double*)(n + 5) = hz;
			*(double*)(n + 13) = Offset.Value;
			*(double*)(n + 21) = Amplitude.Value;
			*(double*)(n + 29) = 0;
			*(double*)(n + 37) = 0.5;
			*(int*)(pcfgawg + 114) = 0;            // no FM, no AM
			*(int*)(pcfgawg + 167) = 0;
			// Recorded before the device call, so StartAcquire and StoreStep use the frequency
			// that was asked for.
			hzStep = hz;
			if (Module1.FDinstAwgCfg(1, (uint)AwgChannel, (_CFGAWG*)pcfgawg, 1) == 0)
			{
				Fail();
				return;
			}
			// Starts the settle wait; OnTimer calls StartAcquire once Settle ms have passed.
			tickStep = Environment.TickCount;
			fAcquire = false;
		}

		/// <summary>Captures MinPeriod periods (or more, at whole clock divisions) on every channel.</summary>
		unsafe void StartAcquire()
		{
			// For 1 kHz and MinPeriod 4, hzWant is 1000·1024/4 = 256000, the divider rounds
			// 390.625 up to 391, and the rate is 100 MHz/391 ≈ 255754 Hz, so 1024 samples span
			// about 4.004 periods. Rounding up keeps the rate at or under hzWant, hence at least
			// MinPeriod periods; at 50 MHz the divider is 1 and the rate is the full clock.
			double hzWant = hzStep * cSamples / Math.Max(1, MinPeriod);
			double hz = hzClock / Math.Max(1, Math.Ceiling(hzClock / hzWant));
			// 2.5 times the amplitude's size, never below 0.0025: an amplitude of 1 V gives 2.5.
			double range = 2.5 * Math.Max(0.001, Math.Abs(Amplitude.Value));
			for (int c = 0; c < 4; c++)
			{
				// Four 69-byte channel records start at byte 8; the first int of a record is 1
				// only for an enabled channel.
				byte* ch = pcfgosc + 8 + c * 69;
				*(int*)ch = c < Channel.Length && Channel[c].Enabled ? 1 : 0;
				*(int*)(ch + 4) = 0;
				*(double*)(ch + 8) = range;
				*(double*)(ch + 16) = Offset.Value;
				*(double*)(ch + 24) = 1;
			}
			*(double*)(pcfgosc + 284) = hz;
			pcfgosc[292] = 2;                     // no trigger
			pcfgosc[293] = 0;
			*(int*)(pcfgosc + 294) = 0;
			*(double*)(pcfgosc + 298) = 0;
			*(int*)(pcfgosc + 322) = cSamples;
			*(int*)(pcfgosc + 326) = cSamples;
			*(int*)(pcfgosc + 382) = 0;
			// The data block's header is reset, with cntValid at 0, so OnTimer cannot take an
			// earlier capture for this one.
			_DATOSC* pdat = (_DATOSC*)pdatosc;
			pdat->cSamples = cSamples;
			pdat->cSamplesMinMax = 0;
			pdat->cChannels = 4;
			pdat->cntValid = 0;
			if (Module1.FDinstOscCfg(1, (_CFGOSC*)pcfgosc, 1) == 0)
			{
				Fail();
				return;
			}
			// The capture takes cSamples / hz; the status is asked for once it can be done.
			msAcq = (int)(1000.0 * cSamples / hz);
			// At 255754 Hz, msAcq is 1000·1024/255754 ≈ 4.004, cut to 4 ms; tickStep restarts so
			// OnTimer measures the wait from here.
			tickStep = Environment.TickCount;
			fAcquire = true;
		}

		void Fail()
		{
			// Stop leaves the state at Stop and raises EventStatus; the state is then overwritten
			// with Error and raised again.
			Stop();
			State.Text = "Error";
			raise_EventStatus();
		}

		unsafe void OnTimer(object o, EventArgs e)
		{
			if (!fRunning) return;
			// Losing either resource between ticks ends the sweep here.
			if (!IsMaster)
			{
				Stop();
				return;
			}
			if (!fAcquire)
			{
				// Settle phase: the capture starts on the first tick at least Settle ms after
				// StartStep.
				if (Environment.TickCount - tickStep >= Settle) StartAcquire();
				return;
			}
			// Capture phase: no status is read until msAcq has passed, and after that the status
			// is polled on every tick.
			if (Environment.TickCount - tickStep < msAcq) return;
			_DATOSC* pdat = (_DATOSC*)pdatosc;
			if (Module1.FDinstOscSts(1, (_STSOSC*)pstsosc, pdat) == 0)
			{
				Fail();
				return;
			}
			// Until the status block's state reads 2 and the data holds valid samples, the tick
			// returns and polls again.
			if (((_STSOSC*)pstsosc)->state != 2 || pdat->cntValid <= 0) return;
			StoreStep(pdat);
			iStep++;
			OOBodeTab t = Tabs[0];
			// After the last step, iStep wraps to 0 and the next sweep begins.
			if (iStep >= t.NSteps)
			{
				// Run repeats the sweep, over the last one while the settings are the same.
				if (t.BodeFreqStart != FreqStart.Value || t.BodeFreqStop != FreqStop.Value || t.NSteps != (int)Steps.Value)
				{
					// The arrays are resized, which also clears them, only when start, stop or
					// step count changed; otherwise the new sweep overwrites the old one step by
					// step.
					t.BodeFreqStart = FreqStart.Value;
					t.BodeFreqStop = FreqStop.Value;
					t.Prepare(Channel.Length, (int)Steps.Value);
				}
				iStep = 0;
			}
			// Starts the next step; StoreStep has already raised EventStatus for the step just
			// stored.
			StartStep();
		}

		/// <summary>Stores the magnitude and phase of each channel at the step's frequency.</summary>
		unsafe void StoreStep(_DATOSC* pdat)
		{
			OOBodeTab t = Tabs[0];
			// Fewer valid samples than cSamples shorten every array below, and a length that is
			// not a power of two then gets no spectrum.
			int n = Math.Min(pdat->cntValid, cSamples);
			hzLast = hzStep;
			hzAcqLast = pdat->hzAcq;
			double[] rgw = OOScopeFftConfig.WindowTable((int)Window, n);
			rgdLast = new double[Channel.Length][];
			double[] rgMag = new double[Channel.Length], rgPh = new double[Channel.Length];
			for (int c = 0; c < Channel.Length; c++)
			{
				rgMag[c] = rgPh[c] = double.NaN;
				if (!Channel[c].Enabled) continue;
				double[] rg = new double[n];
				for (int i = 0; i < n; i++) rg[i] = rgpData[c][i];
				rgdLast[c] = rg;
				// f is in cycles per sample: 1000 Hz at 255754 Hz is about 0.00391, some 4 periods
				// across 1024 samples.
				GainPhase(rg, rgw, hzLast / hzAcqLast, out rgMag[c], out rgPh[c]);
			}
			for (int c = 0; c < Channel.Length; c++)
			{
				// Magnitude in dB of volts: 1 V peak gives 0 and 0.1 V gives -20; a NaN for a
				// disabled channel stays NaN, and 0 gives negative infinity.
				t.BodeMag[c][iStep] = 20 * Math.Log10(rgMag[c]);
				// Phase against channel 0, wrapped: channel 0 at -30° and channel 2 at -120° give
				// -90°, and channel 0 always stores 0.
				t.BodePhase[c][iStep] = c == 0 ? 0 : Wrap(rgPh[c] - rgPh[0]);
			}
			// CSteps counts steps holding data and never drops within a tab until Prepare resets
			// it, so a repeated sweep keeps the last sweep's later steps until it reaches them.
			t.CSteps = Math.Max(t.CSteps, iStep + 1);
			// Impedance is updated for this step only; the other steps keep their values.
			ComputeImpedance(t, iStep);
			// The window table is passed on, so the spectrum uses the same window and scaling.
			Spectrum(rgw);
			raise_EventStatus();
		}

		/// <summary>Wraps degrees into (-180, 180].</summary>
		public static double Wrap(double deg)
		{
			// C#'s % keeps the dividend's sign: 540 gives 180, 270 gives -90, -450 gives -90 and
			// -180 gives 180.
			deg = deg % 360;
			if (deg > 180) deg -= 360;
			if (deg <= -180) deg += 360;
			return deg;
		}

		/// <summary>
		/// Amplitude (peak) and phase (degrees, of the cosine) of the component at f cycles per
		/// sample: the windowed single-bin transform, scaled by the window's sum.
		/// </summary>
		public static void GainPhase(double[] rg, double[] rgw, double f, out double amp, out double deg)
		{
			// For samples A·cos(2πfi + φ) with f on the signal's frequency, re sums to about A·cos
			// φ·sw/2 and im to A·sin φ·sw/2, so amp returns A and deg returns φ; A = 1 and φ = 30°
			// give 1 and 30. With no samples sw is 0 and amp is NaN.
			double re = 0, im = 0, sw = 0;
			for (int i = 0; i < rg.Length; i++)
			{
				double a = 2 * Math.PI * f * i;
				re += rgw[i] * rg[i] * Math.Cos(a);
				im -= rgw[i] * rg[i] * Math.Sin(a);
				sw += rgw[i];
			}
			amp = 2 * Math.Sqrt(re * re + im * im) / sw;
			deg = Math.Atan2(im, re) * 180 / Math.PI;
		}

		/// <summary>Spectrum of the last step's samples (radix-2 transform, n a power of two).</summary>
		void Spectrum(double[] rgw)
		{
			rgdFftMag = new double[Channel.Length][];
			rgdFftPhase = new double[Channel.Length][];
			// sw scales every bin the way GainPhase scales its single one, so a sine exactly on a
			// bin reads its peak amplitude in dB.
			double sw = 0;
			foreach (double w in rgw) sw += w;
			for (int c = 0; c < Channel.Length; c++)
			{
				double[] rg = rgdLast[c];
				// Skips disabled channels, which are null, and lengths that are not a power of
				// two: 1024 & 1023 is 0, while 1000 & 999 is not.
				if (rg == null || (rg.Length & (rg.Length - 1)) != 0) continue;
				int n = rg.Length;
				double[] re = new double[n], im = new double[n];
				// The input is real, so the imaginary parts start at zero and only re needs
				// reordering below.
				for (int i = 0; i < n; i++) re[i] = rg[i] * rgw[i];
				// Bit-reversal reorder: j follows i with its bits mirrored, counting up from the
				// top bit with the carry moving down, and the i < j test swaps each pair once. For
				// n 8, i 1 pairs with j 4 and i 3 with j 6.
				for (int i = 1, j = 0; i < n; i++)
				{
					int bit = n >> 1;
					for (; (j & bit) != 0; bit >>= 1) j ^= bit;
					j ^= bit;
					if (i < j) { double x = re[i]; re[i] = re[j]; re[j] = x; }
				}
				// Butterflies in stages of length 2, 4, ... up to n; each one combines p with q
				// half a stage apart, using the twiddle e^(-2πik/len).
				for (int len = 2; len <= n; len <<= 1)
				{
					double a = -2 * Math.PI / len;
					for (int i = 0; i < n; i += len)
						for (int k = 0; k < len / 2; k++)
						{
							double wr = Math.Cos(a * k), wi = Math.Sin(a * k);
							int p = i + k, q = i + k + len / 2;
							double xr = re[q] * wr - im[q] * wi, xi = re[q] * wi + im[q] * wr;
							re[q] = re[p] - xr; im[q] = im[p] - xi;
							re[p] += xr; im[p] += xi;
						}
				}
				// Only bins 0 to n/2 - 1 are kept; bin i lies at i·hzAcqLast/n Hz, about 249.8 Hz
				// apart for 1024 samples at 255754 Hz.
				rgdFftMag[c] = new double[n / 2];
				rgdFftPhase[c] = new double[n / 2];
				for (int i = 0; i < n / 2; i++)
				{
					// An empty bin gives 20·log10(0), that is, negative infinity.
					rgdFftMag[c][i] = 20 * Math.Log10(2 * Math.Sqrt(re[i] * re[i] + im[i] * im[i]) / sw);
					rgdFftPhase[c][i] = Math.Atan2(im[i], re[i]) * 180 / Math.PI;
				}
			}
		}

		/// <summary>
		/// Impedance of each channel against channel 1 through the resistor ImpR: with input "R -
		/// Z" the channel reads Z after the resistor, with "Z - R" it reads the resistor after Z.
		/// Parallel mode gives the parallel equivalent R and X.
		/// </summary>
		public void ComputeImpedance(OOBodeTab t, int i)
		{
			// Needs the impedance arrays and a step inside the tab; channel 0 is the reference and
			// is skipped, so its R and X are never written here.
			if (t == null || t.BodeR == null || i >= t.NSteps) return;
			for (int c = 1; c < t.BodeR.Length; c++)
			{
				// g is the linear ratio of channel c to channel 0 taken from the dB difference (-6
				// dB gives about 0.5), and a is its phase in radians; hr + j·hi is that ratio H.
				double g = Math.Pow(10, (t.BodeMag[c][i] - t.BodeMag[0][i]) / 20), a = t.BodePhase[c][i] * Math.PI / 180;
				double hr = g * Math.Cos(a), hi = g * Math.Sin(a);
				double nr, ni, dr, di;
				// "R - Z" gives Z = R·H / (1 - H) and "Z - R" gives Z = R·(1 - H) / H, written as
				// numerator n over denominator d.
				if (ImpVI.Index == 0) { nr = hr; ni = hi; dr = 1 - hr; di = -hi; }
				else { nr = 1 - hr; ni = -hi; dr = hr; di = hi; }
				// Complex division: the numerator times the conjugate of the denominator, over
				// |d|². With H 0.5 and R 1 kΩ in "R - Z", r is 1000·0.25/0.25 = 1 kΩ and x is 0. H
				// equal to 1 makes d zero and the results infinite or NaN.
				double d = dr * dr + di * di;
				double r = ImpR.Value * (nr * dr + ni * di) / d, x = ImpR.Value * (ni * dr - nr * di) / d;
				if (ImpMode.Index == 1)
				{
					// Series to parallel: Rp = |Z|²/R and Xp = |Z|²/X; r and x both at 1 kΩ give 2
					// kΩ each, and an x of 0 gives an infinite Xp.
					double z2 = r * r + x * x;
					r = z2 / r;
					x = z2 / x;
				}
				t.BodeR[c][i] = r;
				t.BodeX[c][i] = x;
			}
		}

		void ComputeImpedance(OOBodeTab t)
		{
			// Recomputes every stored step of a tab, as needed after an impedance setting changes.
			for (int i = 0; t != null && i < t.CSteps; i++) ComputeImpedance(t, i);
		}

		/* ---------------------------------------------------------------- */
		public void SaveSettings(AppSettings cfg)
		{
			// Each value saves under the key it was given at construction, such as
			// "bode.frequency.start".
			foreach (OOValue v in new OOValue[] { FreqStart, FreqStop, Steps, Amplitude, Offset, MagTop, MagRange, PhaseTop, PhaseRange, NyquistGain, ImpMode, ImpVI, ImpR, ImpScaleX, ImpScaleR, Reference })
				v.SaveSettings(cfg);
			// The window, capture, settle and theme settings go under fixed "bode." keys, which
			// LoadSettings reads back with the constructor's defaults.
			cfg.Set("bode.window", (int)Window);
			cfg.Set("bode.minperiod", MinPeriod);
			cfg.Set("bode.settle", Settle);
			cfg.Set("bode.theme", (int)iColorTheme);
			DrawStyle.SaveSettings(cfg);
			DrawBack.SaveSettings(cfg);
			DrawAxis.SaveSettings(cfg);
			DrawText.SaveSettings(cfg);
			foreach (OOBodeChannel c in Channel) c.SaveSettings(cfg);
			Tabs.SaveSettings(cfg);
		}

		/// <summary>
		/// Design, settings and data load from the saved settings or, where the options leave
		/// that part out, from the defaults.
		/// </summary>
		public void LoadSettings(AppSettings cfg)
		{
			// Three groups load from the store that WhichSettings picks for their option: design
			// (window, timing, colors), settings (values and channels) and data (tabs).
			AppSettings cfg2 = Utils.WhichSettings(cfg, "bode.load.design", true);
			Window = (TFftWindow)cfg2.Get("bode.window", (int)TFftWindow.Flat_Top);
			MinPeriod = cfg2.Get("bode.minperiod", 4);
			Settle = cfg2.Get("bode.settle", 10);
			DrawStyle.LoadSettings(cfg2);
			// The theme is set after DrawStyle loads and before the three colors load, so saved
			// colors override the theme's.
			ColorTheme = (TColorTheme)cfg2.Get("bode.theme", 0);
			DrawBack.LoadSettings(cfg2);
			DrawAxis.LoadSettings(cfg2);
			DrawText.LoadSettings(cfg2);
			cfg2 = Utils.WhichSettings(cfg, "bode.load.settings", true);
			// Stop loads before Start, so a saved start above the current stop is not held back by
			// the old stop bound.
			foreach (OOValue v in new OOValue[] { FreqStop, FreqStart, Steps, Amplitude, Offset, MagTop, MagRange, PhaseTop, PhaseRange, NyquistGain, ImpMode, ImpVI, ImpR, ImpScaleX, ImpScaleR, Reference })
				v.LoadSettings(cfg2);
			foreach (OOBodeChannel c in Channel) c.LoadSettings(cfg2);
			Tabs.LoadSettings(Utils.WhichSettings(cfg, "bode.load.data", true));
			// Reapplies the device's channel enables after the channel settings load, which also
			// raises EventConfig.
			OnEventDevice();
			raise_EventStatus();
		}

		/* ---------------------------------------------------------------- */
		protected override unsafe void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Stop hands back the device if a sweep is still running, before the timer
					// goes.
					if (fRunning) Stop();
					if (tmrRun != null) tmrRun.Dispose();
					tmrRun = null;
					// Removing the static event handlers lets this object be collected; ownership
					// of the scope and the wavegen channel is cleared only where this model still
					// holds it.
					if (pEventMaster != null) OOControl.EventMaster -= pEventMaster;
					if (pEventDevice != null) OOControl.EventDevice -= pEventDevice;
					pEventMaster = null;
					pEventDevice = null;
					if (OOControl.MasterOsc == (object)this) OOControl.MasterOsc = null;
					if (OOControl.MasterAwgs[AwgChannel] == (object)this) OOControl.MasterAwgs[AwgChannel] = null;
					if (Channel != null) foreach (OOBodeChannel c in Channel) c.Dispose();
					Channel = null;
					if (Tabs != null) Tabs.Dispose();
					Tabs = null;
					// Sample buffers are freed before the data block that pointed at them, and
					// every pointer is nulled so a later use finds null rather than freed memory.
					for (int c = 0; rgpData != null && c < rgpData.Length; c++) Module1.delete(rgpData[c]);
					rgpData = null;
					foreach (byte* p in new byte*[] { pcfgawg, pstsawg, pcfgosc, pstsosc, pdatosc })
						if (p != null) Module1.delete(p);
					pcfgawg = pstsawg = pcfgosc = pstsosc = pdatosc = null;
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

	/* ---------------------------------------------------------------- */
	public partial class OOBodeChannel
	{
		/// <summary>
		/// The base gets the show key and shows the first two channels by default, with Checked to
		/// match; Index 0 is named "Channel 1" and "C1".
		/// </summary>
		public OOBodeChannel(OOBode Bode, int Index, Color color)
			: base("bode.channel" + Index + ".show", Index < 2)
		{
			bool fSuccess = false;
			try
			{
				this.Index = Index;
				this.Order = Index;
				Name = "Channel " + (Index + 1);
				LName = "C" + (Index + 1);
				Checked = Index < 2;
				// Each channel draws in its own color on the model's shared DrawStyle.
				Draw = new OODraw(Bode.DrawStyle, color, true);
				Offset = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dB", "bode.channel" + Index + ".offset", "0 dB");
				Offset.Name = "Offset";
				Offset.MinMax(-200, 200, 1, 0.1);
				Offset.Value = 0;
				Gain = new OOValue(TValueStyle.Full, TPresetStep.Step125, "X", "bode.channel" + Index + ".gain", "1 X");
				Gain.Name = "Gain";
				Gain.MinMax(0.001, 1000);
				Gain.Value = 1;
				BodeGain = 1;
				// A change to either setting copies both values into BodeGain and BodeOffset and
				// raises the channel's event.
				Offset.Event += OnEventGain;
				Gain.Event += OnEventGain;
				Update();
				fSuccess = true;
			}
			finally
			{
				if (!fSuccess) base.Dispose(true);
			}
		}

		void OnEventGain()
		{
			BodeGain = Gain.Value;
			BodeOffset = Offset.Value;
			DoEvent();
		}

		void DisposeManaged()
		{
			if (Draw != null) Draw.Dispose();
			Draw = null;
			if (Offset != null) Offset.Dispose();
			if (Gain != null) Gain.Dispose();
			Offset = Gain = null;
		}
	}

	public partial class OOBodeTab
	{
		/// <summary>Sizes every array for c channels of n steps; the arrays start as NaN.</summary>
		public void Prepare(int c, int n)
		{
			// NSteps is the planned step count and CSteps the stored one, reset to 0 here.
			NSteps = n;
			CSteps = 0;
			BodeMag = new double[c][];
			BodePhase = new double[c][];
			BodeR = new double[c][];
			BodeX = new double[c][];
			for (int i = 0; i < c; i++)
			{
				BodeMag[i] = new double[n];
				BodePhase[i] = new double[n];
				BodeR[i] = new double[n];
				BodeX[i] = new double[n];
			}
			// ImpIdx and ImpMag hold one entry per channel.
			ImpIdx = new Int32[c];
			ImpMag = new double[c];
			Clear();
		}

		void DisposeManaged()
		{
			// Only drops the array references; the arrays hold no resources of their own.
			BodeMag = BodePhase = BodeR = BodeX = null;
		}
	}

	public partial class OOBodeTabs
	{
		void DisposeManaged()
		{
			// A null list means nothing to release; otherwise each tab is disposed and the list
			// emptied.
			if (Tabs == null) return;
			foreach (OOBodeTab t in Tabs) t.Dispose();
			Tabs.Clear();
		}
	}

	public partial class UCBodeMags
	{
		void Clean()
		{
			// Disposes the five views and the plot, then nulls the fields so a second call does
			// nothing.
			foreach (UCMag m in new UCMag[] { magTime, magFFT, magNyquist, magNichols, magRX })
				if (m != null) m.Dispose();
			if (bodePlot != null) bodePlot.Dispose();
			magTime = null; magFFT = null; magNyquist = null; magNichols = null; magRX = null;
			bodePlot = null;
		}
	}
}
