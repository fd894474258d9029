/*
 * Runs an impedance view on top of OOBat. The constructor allocates five zeroed native structs,
 * sets up colours, the State presets, the configuration and a channel list whose entry 0 is the
 * live channel, then subscribes to configuration and device events. Channel and the Channels
 * preset list stay index-aligned through ChannelAdd, ChannelAdd2 and ChannelRem. DoMeasure tracks
 * the best step and Goertzel gives per-row tone components. DoScale picks automatic plot tops, and
 * SaveCompesate copies the live channel into a compensation slot. Settings and channel data go to
 * AppSettings under "imp." keys and are read back in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Instrumentation{
	public partial class OOImpedance : OOBat{
		/// <summary>
		/// Each event has a backing field whose add and remove are synchronized on the instance.
		/// The raise method copies the field into a local first, so a remove after the null check
		/// cannot make the call hit null.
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
			if (EventStatus != null){
				EventStatus();
			}
		}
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
			if (EventConfig != null){
				EventConfig();
			}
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
			if (EventHL != null){
				EventHL();
			}
		}
		private SimpleEvent _EventChannel;
		public event SimpleEvent EventChannel
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _EventChannel = (SimpleEvent)Delegate.Combine(_EventChannel, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _EventChannel = (SimpleEvent)Delegate.Remove(_EventChannel, value); }
		}
		protected void raise_EventChannel(){
			SimpleEvent EventChannel = _EventChannel;
			if (EventChannel != null){
				EventChannel();
			}
		}
		public HelpHover helpHover;
		public unsafe OOImpedance() {
			bool constructed = false;
			try{
				System.Drawing.Color colorBack;
				System.Drawing.Color colorAxis;
				System.Drawing.Color colorText;
				_CFGAWG* cfgawg;
				// Each native block is allocated, zeroed, then given its byte size in the first
				// int and version 2 before any other field is set.
				cfgawg = pcfgawg = (_CFGAWG*)Module1.@new(228u);
				Module1.memset((void*)cfgawg, 0, 228u);
				*(int*)cfgawg = 228;
				*(int*)&cfgawg->version = 2;
				_STSAWG* stsawg;
				stsawg = pstsawg = (_STSAWG*)Module1.@new(49u);
				Module1.memset((void*)stsawg, 0, 49u);
				*(int*)stsawg = 49;
				*(int*)&stsawg->version = 2;
				_STSOSC* stsosc;
				stsosc = pstsosc = (_STSOSC*)Module1.@new(329u);
				Module1.memset((void*)stsosc, 0, 329u);
				*(int*)stsosc = 329;
				*(int*)&stsosc->version = 2;
				_CFGOSC* cfgosc;
				cfgosc = pcfgosc = (_CFGOSC*)Module1.@new(426u);
				Module1.memset((void*)cfgosc, 0, 426u);
				*(int*)cfgosc = 426;
				*(int*)&cfgosc->version = 2;
				_DATOSC* datosc;
				datosc = pdatosc = (_DATOSC*)Module1.@new(268u);
				Module1.memset((void*)datosc, 0, 268u);
				*(int*)datosc = 268;
				*(int*)&datosc->version = 2;
				AutoMinHz = 10.0;
				AutoMaxHz = 1000000.0;
				cfgawg->awgenable[1] = 1;
				cfgawg->waveform[1] = 1;
				cfgawg->offset[1] = 0.5;
				// Goertzel fills a 2x2 result from Data's rows, so Data must not hold more than
				// two rows.
				Data = new double[2][];
				THD = new double[2];
				DrawStyle = new OODrawStyle("imp");
				colorBack = System.Drawing.SystemColors.Window;
				DrawBack = new OODraw(DrawStyle, colorBack, false);
				colorAxis = System.Drawing.SystemColors.WindowFrame;
				DrawAxis = new OODraw(DrawStyle, colorAxis, false);
				colorText = System.Drawing.SystemColors.WindowText;
				DrawText = new OODraw(DrawStyle, colorText, false);
				// Preset order fixes the state indexes: Ready 0, Config 1, Busy 2, Running 3, Done
				// 4, Stop 5, Error 6.
				State = new OOValue();
				State.ReadOnly = true;
				State.Name = "State";
				State.LName = State.Name;
				State.PresetAdd("Ready");
				State.PresetAdd("Config");
				State.PresetAdd("Busy");
				State.PresetAdd("Running");
				State.PresetAdd("Done");
				State.PresetAdd("Stop");
				State.PresetAdd("Error");
				Conf = new OOImpConfig(DrawStyle);
				// XHL of -1 lets the first DoHL with any other x raise EventHL. IBest of -1 means
				// no best step has been chosen yet.
				XHL = -1.0;
				iSettle = 10;
				IBest = -1;
				tmrRun = new System.Windows.Forms.Timer();
				tmrRun.Tick += new EventHandler(OnTimer);
				pEventConfig = new SimpleEvent(this.OnEventConfig);
				pEventView = new SimpleEvent(this.OnEventView);
				pEventColor = new SimpleEvent(this.DoEventColor);
				DrawBack.EventColor +=  pEventColor;
				DrawText.EventColor +=  pEventColor;
				DrawAxis.EventColor +=  pEventColor;
				// Channels starts with the single preset "Current", which matches Channel0 at
				// index 0 of Channel.
				Channels = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "imp.channels", "Current");
				Channels.Name = "Show:";
				Channels.PresetClear();
				Channels.PresetAdd("Current");
				Channel = new System.ComponentModel.BindingList<OOImpChannel>();
				Channel0 = new OOImpChannel(Conf);
				Channel.Add(Channel0);
				Channels.Event += new SimpleEvent(OnEventConfig);
				Conf.EventConfig += new SimpleEvent(OnEventConfig);
				Conf.EventView += new SimpleEvent(OnEventView);
				pEventMaster = new SimpleEventObject(OnEventMaster);
				// The static OOControl events keep references to this instance through these
				// delegates.
				OOControl.EventMaster +=  pEventMaster;
				pEventDevice = new SimpleEvent(OnEventDevice);
				OOControl.EventDevice +=  pEventDevice;
				// Both handlers run once here, so the view starts in step with the device and the
				// configuration.
				OnEventDevice();
				OnEventConfig();
				constructed = true;
			}finally{
				// If any step above throws, base.Dispose(true) runs before the exception leaves
				// the constructor.
				if(!(constructed)){
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Adds a snapshot of the live channel, a matching preset named from "Current and ", and
		/// selects it by setting Index to Max.
		/// </summary>
		public void ChannelAdd() {
			OOImpChannel ch1;
			ch1 = Channel0.Clone();
			Channel.Add(ch1);
			Channels.PresetAdd(Channels.GetFreePreset("Current and "));
			Channels.Index = (int)(Channels.Max);
		}
		public void ChannelAdd2() {
			Channel.Add(new OOImpChannel(Conf));
			Channels.PresetAdd(Channels.GetFreePreset("Current and "));
			Channels.Index = (int)(Channels.Max);
		}
		/// <summary>
		/// Index 0 (the live channel) is never removed. The preset and the channel go at the same
		/// index so the two lists stay aligned.
		/// </summary>
		public void ChannelRem(int i) {
			if(i <= 0){
				return;
			}
			Channels.PresetRemove(i);
			Channel.RemoveAt(i);
		}
		/// <summary>
		/// Plot column x of w to Hz: across the sweep in sweep mode, else the single frequency.
		/// </summary>
		public double X2Hz(double x, double w) {
			double result = Conf.PlotMode.Checked ? Conf.X2Hz(x, w) : StepHz(0);
			return result;
		}
		/// <summary>
		/// Themes 0..4 copy their row of rgColorTheme into the colours (slot 7 is not used);
		/// Custom keeps the colours.
		/// </summary>
		public TColorTheme ColorTheme{
			get{
				TColorTheme result = iColorTheme;
				return result;
			}
			set{
				iColorTheme = value;
				int t = (int)value;
				if(t >= 0 && t < 5){
					// Column 5 goes to Draws[3] and column 6 to Draws[2]. fMyTheme is true only
					// while these colours are assigned.
					fMyTheme = true;
					DrawBack.Color = rgColorTheme[t, 0];
					DrawText.Color = rgColorTheme[t, 1];
					DrawAxis.Color = rgColorTheme[t, 2];
					Conf.Draws[0].Color = rgColorTheme[t, 3];
					Conf.Draws[1].Color = rgColorTheme[t, 4];
					Conf.Draws[3].Color = rgColorTheme[t, 5];
					Conf.Draws[2].Color = rgColorTheme[t, 6];
					fMyTheme = false;
				}
				DoEventColor();
				DrawStyle.DoEventStyle();
			}
		}
		private SimpleEvent pEventConfig;
		private SimpleEvent pEventColor;
		private SimpleEvent pEventView;
		/// <summary>
		/// Runs at most once while fDoneScale stays true. For each of the two scales that exists
		/// and has Top at its SpecialValue, it finds the largest plot value of the live channel and
		/// the selected extra channel. It reads up to CStep points and skips points whose FMP[0]
		/// entry is not positive. When Range is disabled, absolute values are used. Since m starts
		/// at 0, all-negative signed data gives 0.
		/// </summary>
		public void DoScale() {
			if(fDoneScale){
				return;
			}
			int k;
			k = 0;
			while(k < 2){
				double m;
				m = 0.0;
				OOImpScale s;
				s = Conf.Scale[k];
				if((s == null || s.Top.Value != s.Top.SpecialValue)){
					k += 1;
					continue;
				}
				bool fRange;
				fRange = ! s.Range.Enabled;
				int j;
				OOImpChannel c;
				j = 0;
				while(j < 2){
					c = GetCh(j);
					if(c == null){
						j += 1;
						continue;
					}
					int i;
					i = 0;
					while((c.Plot[k] != null && i < c.CStep && i < c.FMP[k].Length)){
						if(c.FMP[0][i] <= 0.0){
							i += 1;
							continue;
						}
						if(fRange){
							m = Math.Max(m, Math.Abs(c.Plot[k][i]));
						}else{
							m = Math.Max(m, c.Plot[k][i]);
						}
						i += 1;
					}
					j += 1;
				}
				// With min 0 the peak is rounded by Utils.Find125; otherwise it is raised to a
				// multiple of small, so m 7.3 with small 2 gives ceil(3.65)*2 = 8. An infinite
				// result falls back to max.
				if(s.min == 0.0){
					m = Utils.Find125(m);
				}else{
					m = s.small * Math.Ceiling(m / s.small);
				}
				if(Double.IsInfinity(m)){
					m = s.max;
				}
				s.AutoMax = m;
				s.OnEventTop();
				k += 1;
			}
			fDoneScale = true;
		}
		public void SaveCompesate() {
			// fComp picks compensation slot 1 to 3, and 0 means none is pending.
			if(Conf.fComp == 0){
				return;
			}
			int k;
			k = Conf.fComp;
			Conf.RefRes.Comp[k - 1].Prepare(Channel0.FMP[0].Length);
			int j;
			j = 0;
			// Copies live rows 0, 5 and 6 into compensation rows 0, 1 and 2.
			while(j < 3){
				int i;
				i = j;
				if(i != 0){
					i += 4;
				}
				Channel0.FMP[i].CopyTo(Conf.RefRes.Comp[k - 1][j], 0);
				j += 1;
			}
			double b;
			double a;
			int d;
			// In sweep mode the slot records the configured start, stop and scale index; otherwise
			// it records fixed values of 10, 1e6 and 1.
			if(Conf.PlotMode.Checked){
				b = Conf.FreqStart.Value;
			}else{
				b = 10.0;
			}
			Conf.RefRes.Comp[k - 1].F1 = b;
			if(Conf.PlotMode.Checked){
				a = Conf.FreqStop.Value;
			}else{
				a = 1e+06;
			}
			Conf.RefRes.Comp[k - 1].F2 = a;
			if(Conf.PlotMode.Checked){
				d = Conf.FreqScale.Index;
			}else{
				d = 1;
			}
			Conf.RefRes.Comp[k - 1].Log = d;
			Conf.RefRes.Comp[k - 1].Steps = Channel0.FMP[0].Length;
			Conf.RefRes.Comp[k - 1].Amp = Conf.Amplitude.Value;
			Conf.RefRes.Comp[k - 1].Off = Conf.Offset.Value;
			int c;
			int h;
			int g;
			// Each of the three compensation controls is enabled when its slot has row 0 and that
			// row's first value is nonzero.
			if(Conf.RefRes.Comp[0][0] != null && Conf.RefRes.Comp[0][0][0] != 0.0){
				c = 1;
			}else{
				c = 0;
			}
			((OOValue)Conf.CompShort).Enabled = c != 0;
			if(Conf.RefRes.Comp[1][0] != null && Conf.RefRes.Comp[1][0][0] != 0.0){
				h = 1;
			}else{
				h = 0;
			}
			((OOValue)Conf.CompOpen).Enabled = h != 0;
			if(Conf.RefRes.Comp[2][0] != null && Conf.RefRes.Comp[2][0][0] != 0.0){
				g = 1;
			}else{
				g = 0;
			}
			((OOValue)Conf.CompLoad).Enabled = g != 0;
			if(k == 3){
				Conf.RefRes.Comp.LRes = Conf.LRes.Value;
				Conf.RefRes.Comp.LCap = Conf.LCap.Value;
			}
			// Clearing fComp makes later calls return at once until a slot is requested again.
			Conf.fComp = 0;
		}
		public int Settle {
			get{
				int result = iSettle;
				return result;
			}
			set{
				// Clamped to 0..10000; writing iSettle directly skips this clamp, as iMinPeriod
				// does for the 4..512 range below.
				if(value < 0){
					value = 0;
				}
				if(value > 10000){
					value = 10000;
				}
				iSettle = value;
			}
		}
		public int MinPeriod {
			get{
				int result = iMinPeriod;
				return result;
			}
			set{
				if(value < 4){
					value = 4;
				}
				if(value > 512){
					value = 512;
				}
				iMinPeriod = value;
			}
		}
		public int iMinPeriod;
		public double hzTarget;
		public int IBest;
		public double ABest;
		public int RCL;
		public DateTime TBest;
		public bool FOver1;
		public bool FOver2;
		public int FSearch;
		public bool FSearch2;
		public double AmpMin;
		public double AutoRCL;
		public void DoEventStatus() {
			DoEventStatus(State.Text);
		}
		/// <summary>
		/// Records step i as IBest when none is chosen yet, or when it beats the current best for
		/// the impedance type. Type 0 needs a larger |FMP[2]|, type 1 needs FMP[2] closer to pi/4
		/// and type 2 closer to -pi/4. Other types never replace a chosen best. Example, type 1: a
		/// best of 0.70 is off by 0.085, so a new 0.80 (off by 0.015) replaces it.
		/// </summary>
		private void DoMeasure(int i) {
			RCL = Conf.TypeImp.Index;
			if(i == IBest){
				return;
			}
			if(IBest >= 0 && !((RCL == 0 && Math.Abs(Channel0.FMP[2][i]) > Math.Abs(Channel0.FMP[2][IBest])) || (RCL == 1 && Math.Abs(Channel0.FMP[2][i] - 0.7853981633974483) < Math.Abs(Channel0.FMP[2][IBest] - 0.7853981633974483)) || (RCL == 2 && Math.Abs(Channel0.FMP[2][i] + 0.7853981633974483) < Math.Abs(Channel0.FMP[2][IBest] + 0.7853981633974483)))){
				return;
			}
			IBest = i;
		}
		public unsafe double[,] Goertzel(int harm) {
			int i;
			double s2;
			double[,] result = null;
			double n;
			double s;
			double c;
			double[,] mem;
			double k;
			double sin;
			k = Data[0].Length;
			// Phase step per sample is 2*pi*harm*frequency[0]/fsamp. Every row is run over
			// Data[0].Length samples, so each row and Window must be at least that long.
			c = (2.0 * harm * 3.141592653589793 * pcfgawg->frequency[0]) / pdatosc->fsamp;
			result = new double[2, 2];
			i = 0;
			while(i < Data.Length){
				s = 2.0 * Math.Cos(c);
				sin = Math.Sin(c);
				s2 = 0.0;
				n = 0.0;
				int j;
				j = 0;
				// Goertzel recurrence on windowed samples: s0 = x*w + 2cos(c)*s1 - s2, with s2 and
				// n holding the last two states.
				while(j < k){
					double s0;
					s0 = (Data[i][j] * Window[j]) + (s * s2) - n;
					n = s2;
					s2 = s0;
					j += 1;
				}
				// Column 0 is cos(c)*last - previous and column 1 is sin(c)*last, the two
				// components of the tone at that frequency.
				result[i, 0] = ((0.5 * s) * s2) - n;
				result[i, 1] = sin * s2;
				i += 1;
			}
			mem = result;
			return mem;
		}
		public void DoHL(double x) {
			if(x == XHL){
				return;
			}
			XHL = x;
			raise_EventHL();
		}
		/// <summary>
		/// Only i 0 selects the live channel. Any other i returns the channel chosen in Channels,
		/// or null when the selection is 0 or out of range.
		/// </summary>
		public OOImpChannel GetCh(int i) {
			OOImpChannel result = null;
			if(i == 0){
				result = Channel0;
			}else if(Channels.Index <= 0 || Channels.Index >= Channel.Count){
				result = null;
			}else{
				result = Channel[(int)(Channels.Index)];
			}
			return result;
		}
		public override void SaveSettings(AppSettings cfg) {
			Utils.frmLoader.AddLog("   settings");
			cfg.Set("imp.Settle", Settle);
			cfg.Set("imp.MinPeriod", MinPeriod);
			Conf.SaveSettings(cfg);
			Utils.frmLoader.AddLog("  design");
			cfg.Set("imp.color.theme", (int)ColorTheme);
			DrawStyle.SaveSettings(cfg);
			DrawBack.SaveSettings(cfg);
			DrawText.SaveSettings(cfg);
			DrawAxis.SaveSettings(cfg);
			Utils.frmLoader.AddLog(Environment.NewLine);
			int i;
			int j;
			// With SaveData 0 the count is stored as 0 and no channel data or selection is
			// written. Channel keys run "imp.channel0", "imp.channel1" and so on.
			if(cfg.SaveData != 0){
				j = Channel.Count;
			}else{
				j = 0;
			}
			cfg.Set("imp.channel.count", j);
			if(cfg.SaveData != 0){
				Utils.frmLoader.AddLog("  data ");
				i = 0;
				while(i < Channel.Count){
					Channel[i].SaveData(cfg, "imp.channel" + i);
					i += 1;
				}
				Conf.SaveData(cfg, "imp.comp");
				Utils.frmLoader.AddLog(Environment.NewLine);
				Channels.SaveSettings(cfg);
			}
		}
		public override void LoadSettings(AppSettings cfg) {
			// Drops every extra channel so loading starts from the live channel alone.
			while(Channel.Count > 1){
				ChannelRem(1);
			}
			AppSettings cfg2;
			cfg2 =  null;
			AppSettings cfg3;
			cfg3 =  null;
			cfg2 = Utils.WhichSettings(cfg, "imp.load.design", true);
			Utils.frmLoader.AddLog(" design,");
			Settle = cfg2.Get("imp.Settle", 10);
			MinPeriod = cfg2.Get("imp.MinPeriod", 4);
			DrawStyle.LoadSettings(cfg2);
			// The theme is applied after DrawStyle loads but before the three draw objects load
			// their own settings.
			ColorTheme = (TColorTheme)(cfg2.Get("imp.color.theme", 0));
			DrawBack.LoadSettings(cfg2);
			DrawText.LoadSettings(cfg2);
			DrawAxis.LoadSettings(cfg2);
			cfg3 = Utils.WhichSettings(cfg, "imp.load.channels", true);
			Utils.frmLoader.AddLog(" settings,");
			Conf.LoadSettings(cfg3);
			cfg2 = Utils.WhichSettings(cfg, "imp.load.data", true);
			int ifin;
			int i;
			ifin = cfg2.Get("imp.channel.count", 0);
			// The stored count is clamped to 1..32. Channel 0 loads into the existing live
			// channel, and each later one is created with ChannelAdd2 before its data loads.
			if(ifin < 1){
				ifin = 1;
			}
			if(ifin > 32){
				ifin = 32;
			}
			Utils.frmLoader.AddLog(" data ");
			i = 0;
			while(i < ifin){
				if(i > 0){
					ChannelAdd2();
				}
				Channel[i].LoadData(cfg2, "imp.channel" + i);
				i += 1;
			}
			Channels.LoadSettings(cfg2);
			Conf.LoadData(cfg2, "imp.comp");
			Utils.frmLoader.AddLog(Environment.NewLine);
			DoEventStatus("Ready");
			DrawStyle.DoEventStyle();
		}
		public double[][] Data;
		public int DataPeriod;
		public double DataAmp;
		public double[] DataW;
		public double[] Window;
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a) {
			// With a false argument only the base runs; with true, the base still runs even if
			// ReleaseResources throws.
			if(!(a)){
				base.Dispose(false);
				return;
			}
			try{
				ReleaseResources();
			}finally{
				base.Dispose(true);
			}
		}
		public OOValue State;
		public System.Windows.Forms.Timer tmrRun;
		private unsafe _CFGAWG* pcfgawg;
		private unsafe _STSAWG* pstsawg;
		private unsafe _STSOSC* pstsosc;
		private unsafe _CFGOSC* pcfgosc;
		private unsafe _DATOSC* pdatosc;
		public double XHL;
		private int iAcqSamples;
		public int iSettle;
		public static System.Drawing.Color[,] rgColorTheme;
		private TColorTheme iColorTheme;
		private SimpleEvent pEventDevice;
		private bool fAuto;
		private bool fRun;
		private bool fcfgchange;
		private SimpleEventObject pEventMaster;
		private double AutoMinHz;
		private double AutoMaxHz;
		private bool fDoneScale;
		public OODrawStyle DrawStyle;
		public OODraw DrawBack;
		public OODraw DrawAxis;
		public OODraw DrawText;
		public bool fMyTheme;
		public double[] THD;
		public System.ComponentModel.BindingList<OOImpChannel> Channel;
		public OOValue Channels;
		public OOImpChannel Channel0;
		public OOImpConfig Conf;
		/// <summary>
		/// Five themes of eight colours each: background, text, axis, then the plot colours. Row 0
		/// follows the system colours.
		/// </summary>
		static OOImpedance() {
			System.Drawing.Color[,] mem;
			mem = new System.Drawing.Color[5, 8];
			mem[0, 0] = System.Drawing.SystemColors.Window;
			mem[0, 1] = System.Drawing.SystemColors.WindowText;
			mem[0, 2] = System.Drawing.SystemColors.WindowFrame;
			mem[0, 3] = System.Drawing.Color.DarkOrange;
			mem[0, 4] = System.Drawing.Color.Blue;
			mem[0, 5] = System.Drawing.Color.DeepPink;
			mem[0, 6] = System.Drawing.Color.Green;
			mem[0, 7] = System.Drawing.Color.DarkRed;
			mem[1, 0] = System.Drawing.Color.White;
			mem[1, 1] = System.Drawing.Color.Black;
			mem[1, 2] = System.Drawing.Color.Gray;
			mem[1, 3] = System.Drawing.Color.DarkOrange;
			mem[1, 4] = System.Drawing.Color.Blue;
			mem[1, 5] = System.Drawing.Color.DeepPink;
			mem[1, 6] = System.Drawing.Color.Green;
			mem[1, 7] = System.Drawing.Color.DarkRed;
			mem[2, 0] = System.Drawing.Color.Black;
			mem[2, 1] = System.Drawing.Color.White;
			mem[2, 2] = System.Drawing.Color.Crimson;
			mem[2, 3] = System.Drawing.Color.Yellow;
			mem[2, 4] = System.Drawing.Color.Aqua;
			mem[2, 5] = System.Drawing.Color.Magenta;
			mem[2, 6] = System.Drawing.Color.Lime;
			mem[2, 7] = System.Drawing.Color.Red;
			mem[3, 0] = System.Drawing.Color.Gainsboro;
			mem[3, 1] = System.Drawing.Color.Black;
			mem[3, 2] = System.Drawing.Color.DimGray;
			mem[3, 3] = System.Drawing.Color.Peru;
			mem[3, 4] = System.Drawing.Color.MidnightBlue;
			mem[3, 5] = System.Drawing.Color.Crimson;
			mem[3, 6] = System.Drawing.Color.ForestGreen;
			mem[3, 7] = System.Drawing.Color.Fuchsia;
			mem[4, 0] = System.Drawing.Color.DarkGreen;
			mem[4, 1] = System.Drawing.Color.Yellow;
			mem[4, 2] = System.Drawing.Color.LimeGreen;
			mem[4, 3] = System.Drawing.Color.Gold;
			mem[4, 4] = System.Drawing.Color.Cyan;
			mem[4, 5] = System.Drawing.Color.HotPink;
			mem[4, 6] = System.Drawing.Color.Lime;
			mem[4, 7] = System.Drawing.Color.Tomato;
			rgColorTheme = mem;
		}
	}
}
