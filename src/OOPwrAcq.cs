/*
 * Builds a power-supply channel as a tree of settings and readouts: switches with their voltage
 * and current values go under Ctrl, and measured values go under Reading, each reading pointing
 * into an unmanaged status buffer. The constructor allocates two zeroed native buffers and builds
 * the tree. When no worker is passed, it also creates the drawing objects and two WinForms timers.
 * It routes every control event to config handlers, subscribes to OOControl's static device and
 * master events, and checks the device once. The "Sample" command and the acquisition timer both
 * go through tmrAcq_Tick, and Dispose calls ReleaseResources before base disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

namespace Instrumentation {
	public partial class OOPwrAcq: OOBat {
		
		// События для класса
		public event SimpleEvent EventColor;
		public event SimpleEvent EventAcq;
		public event SimpleEvent EventConfig;

		/// <summary>
		/// Copies the delegate to a local first, so a concurrent unsubscribe between the null check
		/// and the call cannot leave a null to invoke.
		/// </summary>
		protected void raise_EventColor() {
			SimpleEvent pe = EventColor;
			if(pe != null) {
 				pe();
			}
		}
		
		protected void raise_EventAcq() {
			SimpleEvent pe = EventAcq;
			if(pe != null) {
 				pe();
			}
		}

		protected void raise_EventConfig() {
			SimpleEvent pe = EventConfig;
			if(pe != null) {
 				pe();
			}
		}

		// Functions
		public unsafe OOPwrAcq(string szKey, OOBatWrk wrk) {

			// This stays true until the last step succeeds, so any exception during construction
			// reaches base.Dispose(true) in the finally block. Only the base disposal runs there,
			// not ReleaseResources.
			bool fThrowing = true;

			// Color locals only used to pass system colors to the background, axis and text
			// painters.
			Color cl, cl2, cl3;

			try {

				// Инициализация
				this.wrk = wrk;
				// Set before any sample is taken.
				fFirstSample = true;

				// Native config buffer: allocated, zeroed, then its first int is set to the
				// allocation size 2057 and the next int to 2.
				pcfgpwr = (_CFGPWR*)Module1.@new(2057);
				Module1.memset(pcfgpwr, 0, 2057);
				*(int*)pcfgpwr = 2057;
				*(int*)((sbyte*)pcfgpwr + 4) = 2;

				// Native status buffer, prepared the same way with size 2061; the OOPwrRead
				// objects below keep raw pointers into it.
				pstspwr = (_STSPWR*)Module1.@new(2061);
				Module1.memset(pstspwr, 0, 2061);
				*(int*)pstspwr = 2061;
				*(int*)((sbyte*)pstspwr + 4) = 2;

				// Инициализация
				iPwrSts = TPwrSts.Stop;
				// Readings start out not shown while inactive; the field is set directly here, so
				// EventAcq is not raised.
				iInactiveReadings = false;
				// Archive time starts at 60, inside the 10..3600 range the ArchiveTime setter
				// enforces.
				iArchiveTime = 60;

				// Индикация напряжений
				if(wrk == null) {

					// Создать
					DrawStyle = new OODrawStyle(szKey); 
					// Drawing objects exist only when wrk is null, so from here on DrawStyle !=
					// null means the same as wrk == null.
					DrawStyle.Optimization = TDrawOpt.HighQuality;
					DrawStyle.LineWidth = 2;
					
					// Скопировать цвета из системы
					cl3 = System.Drawing.SystemColors.Window;
					DrawBack = new OODraw(DrawStyle, cl3, false, szKey + ".background");
					
					cl2 = System.Drawing.SystemColors.WindowFrame;
					DrawAxis = new OODraw(DrawStyle, cl2, false, szKey + ".axis");

					cl = System.Drawing.SystemColors.WindowText;
					DrawText = new OODraw(DrawStyle, cl, false, szKey + ".text");

					// Nine trace painters, channel ch takes column ch + 3 of theme row 0: ch 0
					// gets column 3 (Brown) and ch 8 gets column 11 (Purple).
					Draw = new OOPwrDraw[9];
					for(int ch = 0; ch < Draw.Length; ch++) {
						Draw[ch] = new OOPwrDraw(ch, DrawStyle, rgColorTheme[0, ch + 3]);
					}

					// Left null on the worker path, which later skips hooking color events on
					// Draw.
					pEventColor = OnEventColor;
				}

				// Таймер опроса
                if (DrawStyle != null)
				{
					// Acquisition timer ticks every 1000 ms and starts at once; it is created only
					// on the drawing path.
					tmrAcq = new Timer();
					tmrAcq.Interval = 1000;
					tmrAcq.Tick += tmrAcq_Tick;
					tmrAcq.Enabled = true;

					// Таймер конфигурации
					tmrCfg = new Timer();
					// The config timer gets a 100 ms interval but is not enabled here.
					tmrCfg.Interval = 100;
					tmrCfg.Tick += tmrCfg_Tick;
				}

				// Включение и выкл.
				AdjOn = new OOLogic(szKey + ".all.enabled", false); 
				AdjOn.Name = "All";
				if(DrawStyle == null) {
					// Short ON/OFF texts without drawing, longer captions with it; the switches
					// below follow the same pattern.
					AdjOn.TextOn = "ON"; AdjOn.TextOff = "OFF";
				}
				else {
					AdjOn.TextOn = "Power is ON";
					AdjOn.TextOff = "Power is OFF";
				}

				// The positive, negative, fixed and reference switches default to on without a
				// worker and to off with one; AdjOn above always defaults to off.
				AdjPOn = new OOLogic(szKey + ".positive.enabled", wrk != null? false: true); 
				if(DrawStyle == null) {
					AdjPOn.Name = "VPP";
					AdjPOn.TextOn = "ON"; AdjPOn.TextOff = "OFF"; AdjPOn.TextInd = "Busy";
				}
				else {
					AdjPOn.Name = "VPP";
					// The caption prefix depends on the key: "pwr2" gives "V+ ON", any other key
					// gives "VP+ ON".
					AdjPOn.TextOn = ((szKey == "pwr2")? "V+": "VP+") + " ON";
					AdjPOn.TextOff = ((szKey == "pwr2")? "V+": "VP+") + " OFF";
					AdjPOn.TextInd = ((szKey == "pwr2")? "V+": "VP+") + " Busy";
				}

				AdjNOn = new OOLogic(szKey + ".negative.enabled", wrk != null? false: true); 
				if(DrawStyle == null) {
					AdjNOn.Name = "VPN";
					AdjNOn.TextOn = "ON"; AdjNOn.TextOff = "OFF"; AdjNOn.TextInd = "Busy";
				}
				else {
					AdjNOn.Name = "VPN";
					AdjNOn.TextOn = ((szKey == "pwr2")? "V-": "VP-") + "  ON";
					AdjNOn.TextOff = ((szKey == "pwr2")? "V-": "VP-") + "  OFF";
					AdjNOn.TextInd = ((szKey == "pwr2")? "V-": "VP-") + " Busy";
				}

				AdjDOn = new OOLogic(szKey + ".fixed.enabled", wrk != null? false: true); 
				if(DrawStyle == null) {
					AdjDOn.Name = "VCC";
					AdjDOn.TextOn = "ON"; AdjDOn.TextOff = "OFF";
				}
				else {
					AdjDOn.Name = "VCC"; AdjDOn.TextOn = "Vcc  ON"; AdjDOn.TextOff = "Vcc  OFF";
				}

				Ref1On = new OOLogic(szKey + ".ref1.enabled", wrk != null? false: true); 
				Ref1On.Name = "Ref1";
				if(DrawStyle == null) {
					Ref1On.TextOn = "ON"; Ref1On.TextOff = "OFF";
				}
				else {
					Ref1On.TextOn = "Vref 1  ON"; Ref1On.TextOff = "Vref 1  OFF";
				}
				
				Ref2On = new OOLogic(szKey + ".ref2.enabled", wrk != null? false: true); 
				Ref2On.Name = "Ref2";
				if(DrawStyle == null) {
					Ref2On.TextOn = "ON"; Ref2On.TextOff = "OFF";
				}
				else {
					Ref2On.TextOn = "Vref 2  ON"; Ref2On.TextOff = "Vref 2  OFF";
				}

				Run = new OOLogic(szKey + ".run", true);
				Run.TextOn = "Readings";
				Run.TextOff = "Readings";
				
				// Настроеки напряжения
				AdjPV = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", szKey + ".positive.voltage", "5 V"); 
				// Each value gets its settings key from szKey plus a suffix, so two channels with
				// different keys keep separate settings.
				AdjPV.Precision = 0.002;
				if(DrawStyle == null) AdjPV.Name = "Voltage";
				else AdjPV.Name = "AdjPV";
				AdjPV.Value = 5;
				
				AdjPA = new OOValue(TValueStyle.Full, TPresetStep.Step1, "A", szKey + ".positive.current", "100 mA"); 
				AdjPA.Precision = 0.001;
				if(DrawStyle == null) AdjPA.Name = "Current";
				else AdjPA.Name = "AdjPA";
				// Current limits for the positive and fixed outputs are set with MinMax(0, 1.5,
				// 0.01), and their presets are cleared after the value is set.
				AdjPA.MinMax(0, 1.5, 0.01);
				AdjPA.Value = 0.1;
				AdjPA.Preset.Clear();

				AdjDV = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", szKey + ".digital.voltage", "3.3 V"); 
				AdjDV.Precision = 0.002;
				if(DrawStyle == null) AdjDV.Name = "Voltage";
				else AdjDV.Name = "AdjDV";
				AdjDV.Value = 5;
				
				AdjDA = new OOValue(TValueStyle.Full, TPresetStep.Step1, "A", szKey + ".digital.current", "100 mA"); 
				AdjDA.Precision = 0.001;
				if(DrawStyle == null) AdjDA.Name = "Current";
				else AdjDA.Name = "AdjDA";
				AdjDA.MinMax(0, 1.5, 0.01);
				AdjDA.Value = 0.1;
				AdjDA.Preset.Clear();

				AdjNV = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", szKey + ".negative.voltage", "-5 V"); 
				// Negative-side values reverse their presets and use a negative range,
				// MinMax(-1.5, 0.0, 0.01) for current.
				AdjNV.ReversePresets = true;
				AdjNV.Precision = 0.002;
				if(DrawStyle == null) AdjNV.Name = "Voltage";
				else AdjNV.Name = "AdjNV";
				AdjNV.Value = -5;
				
				AdjNA = new OOValue(TValueStyle.Full, TPresetStep.Step1, "A", szKey + ".negative.current", "-100 mA"); 
				AdjNA.ReversePresets = true;
				AdjNA.Precision = 0.001;
				if(DrawStyle == null) AdjNA.Name = "Current";
				else AdjNA.Name = "AdjNA";
				AdjNA.MinMax(-1.5, 0.0, 0.01);
				AdjNA.Value = -0.1;

				// Vcc selector switch; its captions are "3.3 V" when on and "5 V" when off, and it
				// has its own event handler.
				Adj533V = new OOLogic(szKey + ".fixed.voltageis5", false);
				if(DrawStyle == null) Adj533V.Name = "Voltage";
				else Adj533V.Name = "VccV";
				Adj533V.TextOn = "3.3 V"; Adj533V.TextOff = "5 V";	

				Ref1 = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", szKey + ".ref1.voltage", "1 V");
				Ref1.Precision = 0.005;
				if(DrawStyle == null) Ref1.Name = "Voltage";
				else Ref1.Name = "Ref1";
				Ref1.MinMax(-10, 10, 0.1);
				Ref1.Value = 1.8;
				
				Ref2 = new OOValue(TValueStyle.Full, TPresetStep.Step1, "V", szKey + ".ref2.voltage", "2 V");
				Ref2.Precision = 0.005;
				if(DrawStyle == null) Ref2.Name = "Voltage";
				else Ref2.Name = "Ref2";
				Ref2.MinMax(-10, 10, 0.1);
				Ref2.Value = 2.5;				

				Name = "Voltage";

				// Registers the command that get_Text answers.
				BAddCmd("Sample");
				
				// контекст
				Ctrl = new OOPwrCtrl();
				// Each switch is added to Ctrl and owns the values it enables, so the tree goes
				// Ctrl, then switch, then value.
				BAdd(Ctrl);
				Ctrl.BAdd(AdjOn);
				Ctrl.BAdd(AdjPOn); AdjPOn.BAdd(AdjPV); AdjPOn.BAdd(AdjPA);
				Ctrl.BAdd(AdjNOn); AdjNOn.BAdd(AdjNV); AdjNOn.BAdd(AdjNA);
				Ctrl.BAdd(AdjDOn); AdjDOn.BAdd(Adj533V); AdjDOn.BAdd(AdjDA);
				Ctrl.BAdd(Ref1On); Ref1On.BAdd(Ref1);
				Ctrl.BAdd(Ref2On); Ref2On.BAdd(Ref2);

				// Sample, Проба
				Reading = new OOBat();
				BAdd(Reading);
				Reading.Name = "Reading";
				
				rdVPP = new OOBat();
				rdVPP.Name = "VPP";
					// Each reading gets a pointer at a fixed byte offset into pstspwr; the largest
					// is 1032 plus 8 bytes, or 1040, inside the 2061-byte buffer. The buffer must
					// stay allocated for as long as these readings are used.
					rdVPPV = new OOPwrRead("Voltage", "V", (double*)((byte*)pstspwr + 144));
					rdVPP.BAdd(rdVPPV);
					rdVPPA = new OOPwrRead("Current", "A", (double*)((byte*)pstspwr + 152));
					rdVPP.BAdd(rdVPPA);
				rdVPN = new OOBat();
				rdVPN.Name = "VPN";
					rdVPNV = new OOPwrRead("Voltage", "V", (double*)((byte*)pstspwr + 272));
					rdVPN.BAdd(rdVPNV);
					rdVPNA = new OOPwrRead("Current", "A", (double*)((byte*)pstspwr + 280));
					rdVPN.BAdd(rdVPNA);
				rdVCC = new OOBat();
				rdVCC.Name = "VCC";
					rdVCCV = new OOPwrRead("Voltage", "V", (double*)((byte*)pstspwr + 16));
					rdVCC.BAdd(rdVCCV);
					rdVCCA = new OOPwrRead("Current", "A", (double*)((byte*)pstspwr + 24));
					rdVCC.BAdd(rdVCCA);
				rdVMTR = new OOBat();
				rdVMTR.Name = "Vmtr";
					rdVMTR1 = new OOPwrRead("1", "V", (double*)((byte*)pstspwr + 648));
					rdVMTR.BAdd(rdVMTR1);
					rdVMTR2 = new OOPwrRead("2", "V", (double*)((byte*)pstspwr + 776));
					rdVMTR.BAdd(rdVMTR2);
					rdVMTR3 = new OOPwrRead("3", "V", (double*)((byte*)pstspwr + 904));
					rdVMTR.BAdd(rdVMTR3);
					rdVMTR4 = new OOPwrRead("4", "V", (double*)((byte*)pstspwr + 1032));
					rdVMTR.BAdd(rdVMTR4);
				Reading.BAdd(rdVPP);
				Reading.BAdd(rdVPN);
				Reading.BAdd(rdVCC);
				Reading.BAdd(rdVMTR);

				// Обработчики событий
				pEventConfig = OnEventConfig;
				pEventConfigOn = OnEventConfigOn;
								
				// Обработчики событий
				Run.Event += new SimpleEvent(OnEventRun);
				// Настройка
				AdjPV.Event += pEventConfig;
				// All numeric values share one config handler; AdjPOn and AdjNOn use
				// pEventConfigOn instead, and Adj533V has a handler of its own.
				AdjPA.Event += pEventConfig;
				AdjNV.Event += pEventConfig;
				AdjNA.Event += pEventConfig;
				AdjDV.Event += pEventConfig;
				AdjDA.Event += pEventConfig;
				Ref1.Event += pEventConfig;
				Ref2.Event += pEventConfig;
				Adj533V.Event += OnEventConfigAdj533V;

				AdjOn.Event += pEventConfig;
				AdjPOn.Event += pEventConfigOn;
				AdjNOn.Event += pEventConfigOn;
				AdjDOn.Event += pEventConfig;
				Ref1On.Event += pEventConfig;
				Ref2On.Event += pEventConfig;				

				// Run has two subscribers; the multicast delegate calls OnEventRun first and then
				// the config handler, in the order they were added.
				Run.Event += pEventConfig;

				if(pEventColor != null) {
					for(int ch = 0; ch < Draw.Length; ch++) {
						Draw[ch].EventColor += pEventColor;
					}
				}
				
				// Устройство
				EventDevice = new SimpleEvent(CheckDevice);
				// Subscribing to a static event keeps this object reachable from OOControl until
				// the handler is removed.
				OOControl.EventDevice += EventDevice;

				EventMaster = new SimpleEventObject(OnEventMaster);
				OOControl.EventMaster += EventMaster;

				// Runs the device check once now, so the state matches the device present at
				// creation and does not wait for the first device event.
				CheckDevice();

				// Reached only when every step above succeeded.
				fThrowing = false;
			}
			finally
			{
				if(fThrowing) base.Dispose(true);
			}
		}

		public TPwrColorTheme ColorTheme {
			get { 
				// Casts the stored theme value back to the enum; the setter goes through
				// SetColorTheme.
				return(TPwrColorTheme) (iColorTheme); 
			}
			set {
				SetColorTheme(value);
			}
		}

		public bool InactiveReadings {
			get { 
				return iInactiveReadings; 
			}
			set {
				iInactiveReadings = value;
				// Unlike the constructor and LoadSettings, which set the field directly, this
				// setter raises EventAcq.
				raise_EventAcq();
			}
		}

		public int ArchiveTime {
			get {
				return iArchiveTime;
			}
			set {
				// Clamps to 10..3600; 5 becomes 10 and 7200 becomes 3600. LoadSettings assigns
				// through this setter, so loaded values are clamped too.
				if(value < 10) value = 10;
				if(value > 3600) value = 3600;
				iArchiveTime = value;
			}
		}

		public TPwrSts Status {
			get { 
				return iPwrSts; 
			}
			// Plain assignment, raising no event.
			set { 
				iPwrSts = value; 
			}
		}

		static OOPwrAcq() {
			// Five theme rows of twelve colors each. In row 0, columns 0, 1 and 2 are the Window,
			// WindowText and WindowFrame colors the constructor uses for background, text and
			// axis. Columns 3 to 11 are the nine trace colors, the same in every row.
			Color[,] rgColorTable = new Color[,] {


				{ SystemColors.Window,			SystemColors.WindowText,	SystemColors.WindowFrame,	
				  Color.Brown,					Color.Orange,				Color.SteelBlue,
				  Color.DarkSlateGray,			Color.LightSlateGray,		Color.SeaGreen,
				  Color.OrangeRed,				Color.RoyalBlue,			Color.Purple
				},

				{ Color.White,					Color.Black,				Color.Gray,
				  Color.Brown,					Color.Orange,				Color.SteelBlue,
				  Color.DarkSlateGray,			Color.LightSlateGray,		Color.SeaGreen,
				  Color.OrangeRed,				Color.RoyalBlue,			Color.Purple
				},

				{ Color.Black,					Color.White,				Color.Crimson,
				  Color.Brown,					Color.Orange,				Color.SteelBlue,
				  Color.DarkSlateGray,			Color.LightSlateGray,		Color.SeaGreen,
				  Color.OrangeRed,				Color.RoyalBlue,			Color.Purple
				},

				{ Color.Gainsboro,				Color.Black,				Color.DimGray,
				  Color.Brown,					Color.Orange,				Color.SteelBlue,
				  Color.DarkSlateGray,			Color.LightSlateGray,		Color.SeaGreen,
				  Color.OrangeRed,				Color.RoyalBlue,			Color.Purple
				},
				{ Color.DarkGreen,				Color.Yellow,				Color.LimeGreen,
				  Color.Brown,					Color.Orange,				Color.SteelBlue,
				  Color.DarkSlateGray,			Color.LightSlateGray,		Color.SeaGreen,
				  Color.OrangeRed,				Color.RoyalBlue,			Color.Purple
				}
			};

			rgColorTheme = rgColorTable;
		}

#region Dispose

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDispose) {

			if(fDispose) {
				// ReleaseResources runs first, and base.Dispose(true) still runs if it throws.
				try { ReleaseResources(); }
				finally { base.Dispose(true); }
			}
			else {
				// The finalizer path passes false and skips ReleaseResources.
				base.Dispose(false);
			}
		}

#endregion

#region COMMAND INTERFACE

        /// <summary>
        /// Always returns "1". The "Sample" command, matched with SzEq, triggers one acquisition
        /// only while wrk.Execute is true.
        /// </summary>
        public override string get_Text(string sz) {
			
				// Обработчик команды для OOPWR
				if(wrk.Execute && SzEq(sz, "Sample")) tmrAcq_Tick(null, null);
				return "1";
			
		}

#endregion

#region Save/Load settings
        public override void SaveSettings(AppSettings cfg)
        {
			// Настройка напряжения
			AdjPV.SaveSettings(cfg);
			// Writes the value and switch settings; AdjOn and Run are not among them.
			AdjPA.SaveSettings(cfg);
			AdjNV.SaveSettings(cfg);
			AdjNA.SaveSettings(cfg);
			Adj533V.SaveSettings(cfg);
			AdjDV.SaveSettings(cfg);
			AdjDA.SaveSettings(cfg);
			
			AdjPOn.SaveSettings(cfg);
			AdjNOn.SaveSettings(cfg);
			AdjDOn.SaveSettings(cfg);

			Ref1.SaveSettings(cfg);
			Ref1On.SaveSettings(cfg);
			Ref2.SaveSettings(cfg);
			Ref2On.SaveSettings(cfg);

			cfg.Set("pwr.colortheme",			(int)(ColorTheme));
			// Painter settings exist only on the drawing path, so they are saved only when
			// DrawStyle was created.
			if(DrawStyle != null) {
				for(int ch = 0; ch < Draw.Length; ch++) {
					Draw[ch].SaveSettings(cfg);
				}
				DrawStyle.SaveSettings(cfg);
				DrawBack.SaveSettings(cfg);
				DrawAxis.SaveSettings(cfg);
				DrawText.SaveSettings(cfg);
			}
			cfg.Set("pwr.archivetime",			(int)(ArchiveTime));
			cfg.Set("pwr.acquisition.interval",	AcqInterval);
			cfg.Set("pwr.inactive.readings",	InactiveReadings);
		}

        public override void LoadSettings(AppSettings cfg)
        {
			AppSettings cfg2;

			// Values and switches come from the source Utils.WhichSettings picks for
			// "pwr.load.settings"; painter design uses a separately chosen source below.
			cfg2 = Utils.WhichSettings(cfg, "pwr.load.settings", true);

			AdjPV.LoadSettings(cfg2);
			AdjPA.LoadSettings(cfg2);
			AdjNV.LoadSettings(cfg2);
			AdjNA.LoadSettings(cfg2);
			Adj533V.LoadSettings(cfg2);
			AdjDV.LoadSettings(cfg2);
			AdjDA.LoadSettings(cfg2);

			// The positive switch state is loaded only when no master owns slot 2 or this object
			// is that master; slot 3 does the same for the negative switch.
			if(OOControl.MasterAwgs[2] == null || OOControl.MasterAwgs[2] == this) {
				AdjPOn.LoadSettings(cfg2);
			}

			if(OOControl.MasterAwgs[3] == null || OOControl.MasterAwgs[3] == this) {
				AdjNOn.LoadSettings(cfg2);
			}
			
			AdjDOn.LoadSettings(cfg2);
			
			Ref1.LoadSettings(cfg2);
			Ref1On.LoadSettings(cfg2);
			Ref2.LoadSettings(cfg2);
			Ref2On.LoadSettings(cfg2);

			// Set directly, so loading raises no EventAcq, unlike the InactiveReadings setter.
			iInactiveReadings = cfg2.Get("pwr.inactive.readings", false);
			// Goes through the setter, so the stored value is clamped to 10..3600 with a default
			// of 60.
			ArchiveTime = cfg2.Get("pwr.archivetime", 60);
			AcqInterval = cfg2.Get("pwr.acquisition.interval", 1000);
			if(DrawStyle != null) {
				AppSettings cfg3;

				cfg3 = Utils.WhichSettings(cfg, "pwr.load.design", true);

				DrawStyle.LoadSettings(cfg3);
				DrawBack.LoadSettings(cfg3);
				DrawAxis.LoadSettings(cfg3);
				DrawText.LoadSettings(cfg3);
				for(int ch = 0; ch < Draw.Length; ch++) {
					Draw[ch].LoadSettings(cfg3);
				}
				// Raised once after all painters have loaded, not per painter.
				DrawStyle.DoEventStyle();
			}

		}

#endregion

		private bool fFirstSample;
		private SimpleEvent pEventColor;

		private int iArchiveTime;

		private bool iInactiveReadings;

		private int heck;

		/// <summary>
		/// Native config buffer from Module1.@new, 2057 bytes.
		/// </summary>
		private unsafe _CFGPWR* pcfgpwr;

		private SimpleEvent pEventConfig;
		private SimpleEvent pEventConfigOn;

		private Timer tmrCfg;

		private TPwrSts iPwrSts;

		/// <summary>
		/// Native status buffer, 2061 bytes; the OOPwrRead objects hold pointers into it.
		/// </summary>
		public unsafe _STSPWR* pstspwr;

		private SimpleEvent EventDevice;
		private SimpleEventObject EventMaster;

		private Timer tmrAcq;

		/// <summary>
		/// Filled once by the static constructor and shared by every instance; Draw reads row 0 at
		/// construction.
		/// </summary>
		private static Color[,] rgColorTheme;
		private TPwrColorTheme iColorTheme;

		private bool fMyTheme;

		/// <summary>
		/// Null when a worker was passed to the constructor; every drawing-related step checks it
		/// first.
		/// </summary>
		public OODrawStyle DrawStyle;
		public OOPwrDraw[] Draw;
		public OODraw DrawBack;
		public OODraw DrawAxis;
		public OODraw DrawText;

		public OOPwrCtrl Ctrl;
		public OOBat	Reading;
		public OOBat    rdVPP;
		public OOPwrRead rdVPPV;
		public OOPwrRead rdVPPA;
		public OOBat    rdVPN;
		public OOPwrRead rdVPNV;
		public OOPwrRead rdVPNA;
		public OOBat    rdVCC;
		public OOPwrRead rdVCCV;
		public OOPwrRead rdVCCA;
		public OOBat    rdVMTR;
		public OOPwrRead rdVMTR1;
		public OOPwrRead rdVMTR2;
		public OOPwrRead rdVMTR3;
		public OOPwrRead rdVMTR4;

		public OOValue AdjPV, AdjPA, AdjNV, AdjNA, AdjDV, AdjDA;
		public OOLogic Adj533V, AdjOn, AdjPOn, AdjNOn, AdjDOn, Ref1On, Ref2On;
		public OOValue Ref1, Ref2;
		public OOLogic Run;

		private bool fmyeventchecked;
		/// <summary>
		/// When non-null, suppresses the drawing objects and timers and sets the default switch
		/// states to off; get_Text reads its Execute flag.
		/// </summary>
		private OOBatWrk wrk;
	}
}
