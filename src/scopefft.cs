/*
 * Holds the settings of a scope FFT display and turns them into per-channel spectrum and histogram
 * data. OOScopeFftView keeps the user controls for zoom, position, frequency axis, magnitude unit,
 * scaling and averaging. Any change to them ends in Update2, which raises EventUpdate. Each
 * OOScopeChannelFft listens to that event and to its channel's EventData, and passes both to its
 * OOScopeChannelFftComp, which clears its results and rebuilds them on the next read through DoIf.
 * OOScopeChannelHistogram uses the same stale-flag pattern: an event only marks it stale, and Do
 * rebuilds the bins when Data or Max is read.
 */
using System;
using System.Drawing;

namespace Instrumentation
{
	public partial class OOScopeFftView : OOBat
	{
		/// <summary>
		/// Raised by Update2 after any setting change; OOScopeChannelFft subscribes to it to reset
		/// its averaging and recompute.
		/// </summary>
		public event SimpleEvent EventUpdate;
		public OOScopeFftConfig FftConfig;
		public OOScopeViewOn ViewOn;
		public OOValue FftZoom, FftPos;
		public OOValue Scaling, ManualScale, ManualScaleRange, Average, AverageSize;
		public bool Components;
		public bool ShowWindow, ConfigPanel;
		public double WindowMax;
		public OOValue LogHzs, dB;

		/// <summary>
		/// Backing field for CutDc; the setter calls Update only when the value actually changes.
		/// </summary>
		bool iCutDc;
		bool iFilter;
		/// <summary>
		/// Filled by InitEnvelope when Envelope is read while Done is false; Update clears Done so
		/// the next read rebuilds it.
		/// </summary>
		double[] rgEnvelope;
		bool Done;

		protected void raise_EventUpdate()
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot cause a null call.
			SimpleEvent handler = EventUpdate;
			if( handler != null ) handler();
		}

		//	constructor destructor

		public OOScopeFftView(OOScopeFftConfig FftConfig, OOScopeViewOn ViewOn)
		{
			// Each control below gets a range and default value, and its Event is hooked so that
			// any change refreshes the enable states and notifies listeners.
			this.FftConfig = FftConfig; this.ViewOn = ViewOn;
			Name = "Config";

			FftZoom = new OOValue(TValueStyle.Full, TPresetStep.Step125, "X", "osc.fft.zoom", "1");
			FftZoom.Name = "Zoom"; FftZoom.Precision = 0.001;
			FftZoom.MinMax(1, 100, 1);
			FftZoom.Value = 1;
			FftZoom.Event += Update2;

			FftPos = new OOValue(TValueStyle.Full, TPresetStep.Step125, "%", "osc.fft.position", "0 %");
			FftPos.Name = "Position"; FftPos.Precision = 0.001;
			FftPos.MinMax(0, 99, 1); FftZoom.Value = 0;
			FftPos.Event += Update2;

			LogHzs = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "osc.fft.loghz", "Linear");
			LogHzs.Name = "Horizontal";
			LogHzs.PresetAdd("Linear");
			LogHzs.PresetAdd("Log 1 decade");
			LogHzs.PresetAdd("Log 2 decade");
			LogHzs.PresetAdd("Log 3 decade");
			LogHzs.PresetAdd("Log 4 decade");
			LogHzs.PresetAdd("Log 5 decade");
			LogHzs.Event += Update2;

			ManualScale = new OOValue(TValueStyle.Full, TPresetStep.Step1, "dBV", "osc.fft.manualscale", "30 dBV");
			ManualScale.Name = "Top";
			ManualScale.MinMax(-190, 50, 10, 1);
			ManualScale.Value = 20;
			ManualScale.Event += Update2;

			ManualScaleRange = new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "dB", "osc.fft.manualscalerange", "150 dB");
			ManualScaleRange.Name = "Range";
			ManualScaleRange.MinMax(1, 200, 10, 1);
			ManualScaleRange.Value = 100;
			ManualScaleRange.Event += Update2;
			ManualScaleRange.EnableLoad = true;

			// UpdatedB, Update2 and LimitHigh test these positions by number: 0 fixed, 1 auto, 2
			// manual.
			Scaling = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "osc.fft.autoscale", "Manual scaling");
			Scaling.Name = "Scaling";
			Scaling.PresetAdd("Fixed scale"); // 0
			Scaling.PresetAdd("Auto scale"); // 1
			Scaling.PresetAdd("Manual scaling"); // 2
			Scaling.Event += Update2;

			Average = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "osc.fft.average", "Disabled");
			Average.Name = "Averaging";
			Average.PresetAdd("Disabled");
			Average.PresetAdd("Peak-hold");
			Average.PresetAdd("Linear");
			Average.PresetAdd("Exponential");
			// Averaging goes through UpdateAverage instead of Update2, because switching between
			// linear and exponential changes what AverageSize means.
			Average.Event += UpdateAverage;

			AverageSize = new OOValue(TValueStyle.Full, TPresetStep.Step124, "", "osc.fft.averagesize", "16");
			AverageSize.Name = ""; AverageSize.Enabled = false;
			// A value of 0 is shown as "infinite" rather than as a number.
			AverageSize.SpecialValue = 0;
			AverageSize.SpecialText = "infinite";
			AverageSize.MinMax(2, 64, 1, 1);
			AverageSize.Value = 16;
			AverageSize.Event += Update2;

			// The preset order is the index read by UpdatedB, Units and LimitHigh: 0 volts RMS, 1
			// dBV, 2 dBu, 3 dBFS. Index 3 exists only when the Utils flag is set.
			dB = new OOValue(TValueStyle.Preset, TPresetStep.Step125, "", "osc.fft.db", "dBV (1V RMS)");
			dB.Name = "Magnitude"; dB.TextWidth = 120;
			dB.PresetAdd("Voltage (RMS)");
			dB.PresetAdd("dBV (1V RMS)");
			dB.PresetAdd("dBu (775mV RMS)")	;
			if( Utils.AttilaTheHun )
				dB.PresetAdd("dBFS");
			dB.Event += UpdatedB;

			// The view's redraw event and the FFT configuration's event both go to Update. The
			// config delegate is kept in pEventConfig so the same instance can be unsubscribed
			// later.
			BAdd(dB); BAdd(FftConfig.Window);
			ViewOn.EventView += Update;
			pEventConfig = new SimpleEvent(Update);
			FftConfig.EventUpdate += pEventConfig;
			// Sets the initial enabled state of ManualScale and ManualScaleRange from the defaults
			// above.
			Update();
		}

		//	events

		public void UpdatedB()
		{
			// ManualScale.Type records the unit its current value is in. Converting only on a
			// mismatch means a repeated event for the same unit leaves the value alone.
			if( (dB.Index == 0 && ManualScale.Type != "V")
				|| (dB.Index == 1 && ManualScale.Type != "dBV")
				|| (dB.Index == 2 && ManualScale.Type != "dBu")
				|| (dB.Index == 3 && ManualScale.Type != "dBFS") )
			{
				// The old value is first turned into a peak voltage. For example, 20 dBV gives
				// 10^(20/20)·√2 ≈ 14.14. A value already in "V" is used as it stands.
				double val = ManualScale.Value;
				if( ManualScale.Type == "dBV" )
					val = Math.Pow(10, val / 20) * Math.Sqrt(2);
				else if( ManualScale.Type == "dBu" )
					val = Math.Pow(10, val / 20) * 0.775 * Math.Sqrt(2);
				else if( ManualScale.Type == "dBFS" )
					val = Math.Pow(10, val / 20);

				// Voltage mode has no dB range, so the range control is zeroed and disabled. The
				// top is then given in volts with a 1 mV step.
				if( dB.Index == 0 )
				{
					ManualScaleRange.Enabled = false;
					ManualScaleRange.MinMax(0, 200, 10, 1);
					ManualScaleRange.Value = 0;
					ManualScale.Type = "V";
					ManualScale.Step = TPresetStep.Step125;
					ManualScale.MinMax(0.001, 20, 0.001, 0.001);
					// val is the peak voltage here; the top is in RMS volts like the plotted data.
					// Keep this expression in step with the reverse conversions below if either
					// side changes.
					ManualScale.Value = val / Math.Sqrt(2);
				}
				else if( dB.Index == 1 )
				{
					ManualScaleRange.MinMax(1, 200, 10, 1);
					ManualScaleRange.Enabled = true;
					// Between dBV and dBu the number is kept and only the unit label changes. A
					// value coming from V or dBFS is recomputed, and Math.Max(1, …) clamps
					// magnitudes below 1 to 0 dB, so val = 10 gives 20 dBV.
					if( ManualScale.Type != "dBu" && ManualScale.Type != "dBV" )
					{
						ManualScale.Step = TPresetStep.StepSmall;
						ManualScale.MinMax(-190, 50, 10, 1);
						ManualScale.Value = 20 * Math.Log10(Math.Max(1, Math.Abs(val)));
					}
					ManualScale.Type = "dBV";
				}
				else if( dB.Index == 2 )
				{
					ManualScaleRange.MinMax(1, 200, 10, 1);
					ManualScaleRange.Enabled = true;
					if( ManualScale.Type != "dBu" && ManualScale.Type != "dBV" )
					{
						ManualScale.Step = TPresetStep.StepSmall;
						ManualScale.MinMax(-190, 50, 10, 1);
						ManualScale.Value = 20 * Math.Log10(Math.Max(1, Math.Abs(val / 0.775)));
					}
					ManualScale.Type = "dBu";
				}
				else {
					// dBFS is recomputed every time, because the condition above never lets it
					// keep a dBV or dBu number.
					ManualScale.Type = "dBFS";
					ManualScale.Step = TPresetStep.StepSmall;
					ManualScale.MinMax(-190, 50, 10, 1);
					ManualScale.Value = 20 * Math.Log10(Math.Max(1, Math.Abs(val)));
				}
				// The range control uses the same unit label as the top, so both show a consistent
				// unit.
				ManualScaleRange.Type = ManualScale.Type;
			}
			Update2();
		}
		public void UpdateAverage()
		{
			// Only Linear (2) and Exponential (3) use a size. Disabled and Peak-hold turn the
			// control off.
			byte fAverage = (byte)((Average.Index >= 2)?1:0);
			AverageSize.Enabled = fAverage!=0;

			// A Max below 1 means the control still holds an exponential factor, so it is turned
			// back into a sample count. For example, 0.675 gives ceil(64 − 0.675·64/0.9) = 16.
			if( Average.Index == 2 && AverageSize.Max < 1 ) {
				double tmp = AverageSize.Value;
				AverageSize.SpecialText = "infinite";
				AverageSize.Step = TPresetStep.Step124;
				AverageSize.MinMax(2, 64, 1, 1);
				AverageSize.Value = Math.Ceiling(64 - tmp*64/0.9);
			} else if( Average.Index == 3 && AverageSize.Max > 1 ) {
				double tmp = AverageSize.Value;
				AverageSize.SpecialText=null;
				AverageSize.Step = TPresetStep.Step1;
				AverageSize.MinMax(0.01, 0.9, 0.01, 0.01);
				AverageSize.Value = 0.9 * (64 - tmp) / 64;
			}

			Update2();
		}
		public void Update()
		{
			// Update marks the envelope stale and sets fCfgChange, so the next data frame runs
			// Update2 again after the new configuration has taken effect.
			Done = false; fCfgChange = true;
			Update2();
		}

		SimpleEvent pEventConfig;
		bool fCfgChange;
		public void OnEventData()
		{
			// The flag is consumed once, so only the first data frame after a configuration change
			// causes an extra refresh.
			if( fCfgChange ) { fCfgChange = false; Done = false; Update2(); }
		}

		public void Update2()
		{
			bool fEnabled;
			// The top value can only be edited in Manual scaling. The range is editable in every
			// dB unit but not in Voltage mode.
			fEnabled = (Scaling.Index == 2);
			ManualScale.Enabled = fEnabled;
			bool fEnable2;
			fEnable2 = DB >= 1;
			ManualScaleRange.Enabled = fEnable2;
			raise_EventUpdate();
		}

		//	properties

		public double[] Envelope
		{ get { if( !Done ) InitEnvelope(); return rgEnvelope; } }
		public bool CutDc
		{ get { return iCutDc; } set { if( value == iCutDc ) return; iCutDc = value; Update(); } }
		public int DB
		{ get { return dB.Index; } }
		/// <summary>
		/// Gives the unit label for the current dB index, falling back to "V" for Voltage mode.
		/// </summary>
		public string Units { get { return (DB==1?"dBV":(DB==2?"dBu":(DB==3?"dBFS":"V"))); } }

		//	methods

		public double X2XP(double x, double w)
		{
			// Converts a pixel column x in a plot of width w into a fraction of MaxFreq; Hz2X is
			// its inverse.
			switch( LogHzs.Index )
			{
			// Linear axis: zoom divides the span and Position shifts its start. With zoom 2 and
			// position 10 %, x = w gives 0.5 + 0.1 = 0.6.
			case 0: return x/w/FftZoom.Value + FftPos.Value/100;
			// Log axis with n = LogHzs.Index decades: the right edge is 1/zoom/(1−pos). With n =
			// 3, zoom 1 and position 0, x = 0 gives 0.001 and x = w gives 1.
			default: return Math.Pow(10, 1*(1*x/w-1)*LogHzs.Index) / FftZoom.Value / (1-FftPos.Value/100);
			}
		}
		public double X2Hz(double x, double w)
		{
			return X2XP(x, w) * MaxFreq;
		}
		public double Hz2X(double hz, double w)
		{
			switch( LogHzs.Index )
			{
			case 0: return w*FftZoom.Value*(hz/MaxFreq-FftPos.Value/100);
			// Solves the log branch of X2XP for x, so Hz2X(X2Hz(x, w), w) returns x.
			default: return w * (Math.Log10(hz*FftZoom.Value*(1-FftPos.Value/100)/MaxFreq)/LogHzs.Index+1);
			}
		}

		/// <summary>
		/// The highest frequency shown on the axis. Combined with Idx2Hz this gives a bin spacing
		/// of RealFreq / Samples.
		/// </summary>
		public double MaxFreq
		{ get { return ViewOn.ChannelTime.TimeBase.RealFreq * FftConfig.Size2 / (double)FftConfig.Samples / 2.0; } }

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			FftPos.SaveSettings(cfg, szKey+".position");
			FftZoom.SaveSettings(cfg, szKey+".zoom");
			LogHzs.SaveSettings(cfg, szKey+".horizontal");
			dB.SaveSettings(cfg, szKey+".vertical");
			Scaling.SaveSettings(cfg, szKey+".scaling");
			ManualScale.SaveSettings(cfg, szKey+".manualscale");
			ManualScaleRange.SaveSettings(cfg, szKey+".manualscalerange");
			Average.SaveSettings(cfg, szKey+".average");
			AverageSize.SaveSettings(cfg, szKey+".averagesize");
			cfg.Set(szKey+".cutdc", CutDc);
			cfg.Set(szKey+".showwindow", ShowWindow);
			cfg.Set(szKey+".components", Components);
			cfg.Set(szKey+".configpanel", ConfigPanel);
		}
		/// <summary>
		/// Uses the same keys as SaveSettings. The load order differs: dB and ManualScaleRange are
		/// read before Scaling and ManualScale.
		/// </summary>
		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			FftPos.LoadSettings(cfg, szKey+".position");
			FftZoom.LoadSettings(cfg, szKey+".zoom");
			LogHzs.LoadSettings(cfg, szKey+".horizontal");
			dB.LoadSettings(cfg, szKey+".vertical");
			ManualScaleRange.LoadSettings(cfg, szKey+".manualscalerange");
			Scaling.LoadSettings(cfg, szKey+".scaling");
			ManualScale.LoadSettings(cfg, szKey+".manualscale");
			Average.LoadSettings(cfg, szKey+".average");
			AverageSize.LoadSettings(cfg, szKey+".averagesize");
			CutDc = cfg.Get(szKey+".cutdc", false);
			ShowWindow = cfg.Get(szKey+".showwindow", false);
			Components = cfg.Get(szKey+".components", false);
			ConfigPanel = cfg.Get(szKey+".configpanel", false);
		}

		//	members

		protected override void Dispose(bool fDisposing)
		{
			// Cleanup runs inside try so that base.Dispose still runs in the finally block if
			// Cleanup throws.
			if( fDisposing )
			{
				try
				{
					Cleanup();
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

	public partial class OOScopeChannelFftComp : OOBat
	{
		/// <summary>
		/// Computes one channel's FFT result lazily. rgData holds the magnitudes that Data and VAtX
		/// read, and rgComponents holds up to cntComponents bin indices that the component
		/// accessors return.
		/// </summary>
		public OOScopeFftView FftView;
		public OOScopeChannel pChannel;
		public double Max, MaxNice, Mean;
		public double[] rgData, rgDataAvg, rgDataAvg2;
		/// <summary>
		/// Averaging counters. OnEventUpdate zeroes them so that a settings change restarts the
		/// average.
		/// </summary>
		public Int32 NAverage, CAverage;
		double[] rgReal;
		double[] rgImag;
		const int cntComponents = 32;
		Int32[] rgComponents;
		Int32 iComponentsCount;
		bool Done;

		public OOScopeChannelFftComp(OOScopeChannel pChannel, OOScopeFftView FftView)
		{
			this.pChannel = pChannel; this.FftView = FftView;
			iComponentsCount = 0;
			rgComponents = new int[cntComponents];
			MaxNice = 0;
			Name="Components";
			NoValue = true;
			HasData = "VV";
			HasLabel = "Hz";
		}

		public void OnEventUpdate()
		{
			// Any view setting change restarts averaging and then treats the change as a new data
			// frame.
			NAverage=0; CAverage=0;
			OnEventData();
		}
		public void OnEventData()
		{
			Done = false; Max = 0; MaxNice = 0; iComponentsCount = 0;
			// When averaging is on, every frame is computed at once so that the average
			// accumulates even if nothing reads Data. Otherwise the work waits for the first read.
			if( FftView.Average.Index != 0 )
				DoIf();
		}

		public bool DoIf()
		{
			// DoIf returns Done after the attempt, so callers get false and fall back to null or
			// NaN when Do could not produce data.
			if( !Done ) Do();
			return Done;
		}

		public double Idx2Hz(int i)
		{
			// Equals i · RealFreq / Samples, because the Size2 and the factor 2 in MaxFreq cancel.
			// Returns 0 when the channel has no time base.
			return pChannel.ChannelTime!=null?(i * FftView.MaxFreq * 2 / (double)FftView.FftConfig.Size2):(0);
		}

		//	properties

		public double[] Data
		{ get { return DoIf()?rgData:null; } }
		public Int32 ComponentsCount
		{ get { DoIf(); return iComponentsCount; } }
		/// <summary>
		/// An index outside the found components yields bin 0 rather than throwing.
		/// </summary>
		public Int32 Components(int i)
		{ DoIf(); return i>=0 && i<iComponentsCount?rgComponents[i]:0; }
		public double ComponentsFreq(int i)
		{ return Idx2Hz(Components(i)); }
		public double ComponentsAmpl(int i)
		{ return DoIf()?rgData[Components(i)]:Double.NaN; }

		/// <summary>
		/// Each component is one point with an amplitude, read here, and a frequency, read through
		/// the indexer.
		/// </summary>
		public override Double get_BData(int i)
		{
			return i>=0 && i<ComponentsCount ? ComponentsAmpl(i) : Double.NaN;
		}
		public override Double this[int i]
		{
			get { return i>=0 && i<ComponentsCount ? ComponentsFreq(i) : Double.NaN; }
		}
		public override int BLength
		{
			get { return ComponentsCount; }
		}

		//	members

		protected override void Dispose(bool fDisposing)
		{
			if( fDisposing )
			{
				try
				{
					Cleanup();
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

	public partial class OOScopeChannelFft : OOBat
	{
		//	members

		public event SimpleEvent EventUpdate;
		/// <summary>
		/// Owns its Comp, which does the computation. This class forwards events to it and maps its
		/// data for display.
		/// </summary>
		public OOScopeChannelFftComp Comp;
		public OOScopeFftView FftView;
		public OOScopeChannel pChannel;
		private SimpleEvent pEventData, pEventUpdate;

		protected void raise_EventUpdate()
		{
			SimpleEvent handler = EventUpdate;
			if( handler != null ) handler();
		}

		//	constructors destructors

		public OOScopeChannelFft(OOScopeChannel pChannel, OOScopeFftView FftView)
		{
			this.pChannel = pChannel; this.FftView = FftView;
			Comp = new OOScopeChannelFftComp(pChannel, FftView);
			Name = pChannel.Name; Alias = Name;
			NoValue = true;
			HasData = "V"; HasLabel = "Hz";

			BAdd(Comp);

			BFunction = new string[] {
				"Save( file_path,*first_sample,*sample_range )"
			};

			// The delegates are kept in fields so the same instances can be unsubscribed. Data
			// events and view updates both reach Comp before listeners are notified.
			pEventData = new SimpleEvent(OnEventData);
			pChannel.EventData += pEventData;
			pEventUpdate = new SimpleEvent(OnEventUpdate);
			FftView.EventUpdate += pEventUpdate;
		}

		private void OnEventUpdate()
		{
			Comp.OnEventUpdate();
			raise_EventUpdate();
		}
		private void OnEventData()
		{
			Comp.OnEventData();
			raise_EventUpdate();
		}

		//	properties

		public Double[] Data
		{
			get { return Comp.Data; }
		}
		public double LimitHigh
		{
			get {
				// Returns the top of the magnitude axis: the auto-scale peak, the manual top, 0
				// for dBFS, or a fixed value derived from the channel range.
				if( Comp.FftView.Scaling.Index==1 ) return Comp.MaxNice;
				if( Comp.FftView.Scaling.Index==2 ) return Comp.FftView.ManualScale.Value;
				if( Comp.FftView.DB==3 ) return 0;
				// v is the peak voltage of the visible channel window, range value times half the
				// view height.
				double v = Math.Max(
						Math.Abs(((OOValue)Comp.pChannel.Range).Value*Comp.FftView.ViewOn.pSize.Height/2),
						Math.Abs(((OOValue)Comp.pChannel.Range).Value*Comp.FftView.ViewOn.pSize.Height/2)
						);
				switch( Comp.FftView.DB )
				{
				// Fixed scale conversions from peak volts: v = 14.14 gives 10 V RMS, 20 dBV, or
				// 20·log10(10/0.775) ≈ 22.2 dBu.
				case 0: return v/Math.Sqrt(2);
				case 1: return 20*Math.Log10(Math.Max(1, Math.Abs(v)/Math.Sqrt(2)));
				case 2: return 20*Math.Log10(Math.Max(1, Math.Abs(v)/0.775/Math.Sqrt(2)));
				default: return v;
				}
			}
		}
		public double LimitLow
		{
			// Voltage plots start at 0. dB plots extend ManualScaleRange decibels below the top.
			get { return Comp.FftView.DB==0?0:(LimitHigh-Comp.FftView.ManualScaleRange.Value); }
		}

		//	methods

		public double Idx2Hz(int i)
		{
			return Comp.Idx2Hz(i);
		}
		public double VAtX(double x, double w)
		{
			if( !Comp.DoIf() || Comp.rgData == null || Comp.rgData.Length == 0 ) return Double.NaN;

			// Maps the pixels on either side of x to bins, to find how many bins one pixel column
			// covers.
			int idx1 = (int)(Comp.rgData.Length * Comp.FftView.X2XP(x-1, w)),
				idx2 = (int)(Comp.rgData.Length * Comp.FftView.X2XP(x+1, w));
			if( idx1 < 0 ) idx1 = 0; if( idx1 > Comp.rgData.Length - 1 ) idx1 = Comp.rgData.Length - 1;
			if( idx2 < 0 ) idx2 = 0; if( idx2 > Comp.rgData.Length - 1 ) idx2 = Comp.rgData.Length - 1;

			double v = Double.NaN;
			// When zoomed in far enough that both neighbours fall in one bin, the value is
			// interpolated between adjacent bins. For example, a = 10.25 gives d[10] +
			// 0.25·(d[11]−d[10]). The clamp to Length−2 keeps a+1 inside the array.
			if( idx1 == idx2 )
			{
				double a = Comp.rgData.Length * Comp.FftView.X2XP(x, w);
				if( a < 0 ) a = 0; if( a > Comp.rgData.Length-2 ) a = Comp.rgData.Length-2;
				v = Comp.rgData[(int)a] + (Comp.rgData[(int)(a+1.0)]-Comp.rgData[(int)a]) * (a - Math.Floor(a));
			}
			else
			{
				// When a pixel spans several bins, their maximum is taken so that a narrow peak
				// still shows.
				v = Double.MinValue;
				for( int i = idx1; i <= idx2; ++i )
					v = Math.Max(v, Comp.rgData[i]);
			}
			return v;
		}

		public override Double get_BData(int i)
		{
			// Magnitudes are rounded to the channel's precision for display and export.
			return Comp.DoIf() && i >= 0 && i < Comp.rgData.Length ? Utils.NiceValue(Comp.rgData[i], Comp.pChannel.Precision) : Double.NaN;
		}
		public override Double this[int i]
		{
			// Frequencies are rounded to a tenth of the bin spacing, Idx2Hz(1)/10.
			get { return Utils.NiceValue(Idx2Hz(i), Idx2Hz(1)/10); }
		}
		public override int BLength
		{
			get { return Comp.DoIf() ? Comp.rgData.Length : 0; }
		}
		public String Units
		{
			// Voltage mode uses the channel's own range unit; dB modes use the view's unit label.
			get { return FftView.DB == 0 ? pChannel.Range.Type : FftView.Units; }
		}

		//	members

		protected override void Dispose(bool fDisposing)
		{
			if( fDisposing )
			{
				try
				{
					Cleanup();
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
	public partial class OOScopeChannelHistogram : OOBat
	{
		//	members

		public double[] rgData;
		/// <summary>
		/// The number of bins, set to 1024; it is only used when rgData is first allocated.
		/// </summary>
		public int Size;
		public OOScopeChannel pChannel;
		double dMax;
		bool fDone;
		OOScopeViewOn ViewOn;
		SimpleEvent pEventUpdate;

		//	constructors destructors

		public OOScopeChannelHistogram(OOScopeChannel pChannel, OOScopeViewOn ViewOn)
		{
			this.pChannel = pChannel; this.ViewOn = ViewOn;
			Size = 1024;
			Name = pChannel.Name; Alias = Name;
			NoValue = true;
			HasData = "%"; HasLabel = "V";
			BFunction = new string[] {
				"Save( file_path,*first_sample,*sample_range )"
			};
			// A single delegate for both view and data events, kept in a field so it can be
			// unsubscribed. Both only mark the histogram stale.
			pEventUpdate = new SimpleEvent(Update);
			this.ViewOn.EventView += pEventUpdate;
			this.pChannel.EventData += pEventUpdate;
			Update();
		}

		//	events

		private void Update()
		{
			fDone = false;
		}

		//	properties

		public Double[] Data
		{
			// Returns null when Do could not finish, for example with no channel data or an empty
			// sample range.
			get { if( !fDone ) Do(); return (!fDone)?null:rgData; }
		}
		public Double Max
		{
			get { if( !fDone ) Do(); return dMax; }
		}

		//	implementation

		unsafe void Do()
		{
			if( fDone ) return;
			dMax=0;
			// These early returns leave fDone false, so every later access tries again.
			if( pChannel == null || pChannel.rgData == null || ViewOn == null ) return;

			//		1.	REALLOCATE (IF NEEDED) REI.DATA

			if( rgData == null ) rgData = new double[Size];

			//		2.	MEASURE

			//			a.	CORE

			int first = (int)ViewOn.SampleFirst, last = (int)ViewOn.SampleLast,
				cnt = (int)ViewOn.SampleRange,
				rgLen = rgData.Length;
			// cnt is the divisor for normalising, so an empty range exits before the bins are
			// cleared.
			if( cnt <= 0 ) return;

			for( int i = 0; i < rgLen; ++i )
				rgData[i] = 0;

			// range is half of the channel's full range, so values from −range−offset to
			// +range−offset span all bins.
			double offset = pChannel.Offset.Real, range = pChannel.Range.Real / 2;
			int idx;
			for( int k = first; k < last; ++k )
			{
				// Rounds to the nearest bin. With 1024 bins, a full range of 10 and offset 0, 0 V
				// maps to bin 512 and 2.5 V to bin 768. Values outside the range pile into the end
				// bins.
				idx = (int)(0.5+((pChannel.rgData[k] + offset) / range + 1) * rgLen / 2);
				if( idx < 0 ) idx = 0;
				if( idx > rgLen-1 ) idx = rgLen-1;
				rgData[idx]++;
			}
			// Each bin becomes the fraction of the visible samples that fell into it.
			for( int k = 0; k < rgLen; ++k )
				rgData[k] /= cnt;

			//			c.	VERIFICATION

			for( int k = 0; rgData!=null && k < rgData.Length; ++k )
			{
				// dMax is the largest fraction, which Max returns for scaling the plot.
				if( rgData[k] > dMax ) dMax = rgData[k];
			}

			//		3.	DONE

			fDone = true;
		}

		/// <summary>
		/// The inverse of the binning in Do: bin 768 of 1024 with range 10 and offset 0 gives
		/// (1.5−1)·5 = 2.5 V. Reading Data first makes sure the bins exist.
		/// </summary>
		public double Idx2Volt(int idx)
		{
			return Data == null ? 0 : (((((((double)idx / rgData.Length) * 2) - 1)* pChannel.Range.Real / 2) - pChannel.Offset.Real));
		}

		public int Volt2Idx(double dVolt)
		{
			if( Data == null ) return 0;
			// Uses the same mapping and rounding as Do, clamped to a valid bin.
			int idx = (int)(0.5+(((dVolt + pChannel.Offset.Real) / pChannel.Range.Real * 2) + 1) * rgData.Length / 2);
			if( idx < 0 ) idx = 0;
			if( idx >= rgData.Length ) idx = rgData.Length - 1;
			return idx;
		}

		public double VirtualFirst
		{
			get
			{
				// The first bin index visible in the view. It combines the channel's low-limit
				// shift with the part of the range hidden below the view window, using pLoc.Y and
				// pSize.Height.
				double pv = ((double)(pChannel.Low - pChannel.RealLow) / pChannel.Range.Real) * rgData.Length +
					(double)((OOValue)pChannel.Range).Value / pChannel.Range.Real * rgData.Length * (1 - ViewOn.pLoc.Y - ViewOn.pSize.Height);
				return pv;
			}
		}

		public double VirtualLast
		{
			get { return VirtualFirst + VirtualRange; }
		}

		public double VirtualRange
		{
			// The number of bins covered by the view height, scaled by the ratio of the range
			// value to the real range.
			get { return (double)((OOValue)pChannel.Range).Value / pChannel.Range.Real * rgData.Length * ViewOn.pSize.Height; }
		}

		public Int32 SampleFirst
		{
			get
			{
				if( rgData == null )
					return 0;
				Int32 i;
				i = (int)VirtualFirst;
				if( i < 0 ) i = 0; if( i > rgData.Length ) i = rgData.Length;
				return i;
			}
		}

		public Int32 SampleLast
		{
			get
			{
				Int32 i;
				// The +1 includes the bin that is only partly visible at the top. Both ends are
				// clamped to 0 … Length.
				i = (int)(VirtualLast + 1);
				if( i < 0 ) i = 0; if( i > rgData.Length ) i = rgData.Length;
				return i;
			}
		}

		public Int32 SampleRange
		{ get { return rgData == null ? 0 : SampleLast - SampleFirst; } }

		public override Double get_BData(int i)
		{
			// Reading Data triggers Do when the histogram is stale, so out-of-range or unavailable
			// bins give NaN.
			return Data != null && i >= 0 && i < rgData.Length ? rgData[i] : Double.NaN;
		}
		public override Double this[int i]
		{
			get { return Utils.NiceValue(Idx2Volt(i), pChannel.Precision); }
		}
		public override int BLength
		{
			get { return Data != null ? rgData.Length : 0; }
		}

		//	members

		protected override void Dispose(bool fDisposing)
		{
			if( fDisposing )
			{
				try
				{
					Cleanup();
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
