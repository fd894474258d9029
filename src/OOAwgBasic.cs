/*
 * Configures one channel of a basic waveform generator. The constructor allocates a 228-byte
 * native config block and a 524288-byte (65536-double) sample buffer, then builds the preset,
 * numeric and trigger values a user edits. Change events from every one of those values are routed
 * to OnEventConfig. That method recomputes which controls are enabled, switches Symmetry between a
 * percent scale and a Power scale, writes the waveform code and parameters into fixed offsets of
 * the block, and then raises EventConfig. OnEventDeviceConfig, called from there, adjusts the
 * Scope presets and frequency limits from OOControl flags and OOControl.instinfo. Settings are
 * saved and loaded under a ".basic." key prefix, and Dispose frees the native memory and the owned
 * values.
 */
#pragma warning disable 626
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.CSharp;
using System.Drawing;

namespace Instrumentation
{
	public partial class OOAwgBasic : OOBat
	{
		/// <summary>
		/// Preset texts for Type; OnEventConfig compares Type.Text against these, so changing a
		/// string also changes which controls get enabled.
		/// </summary>
		private static string szDC = "DC";

		private static string szSine = "Sine";

		private static string szTriangle = "Triangle";

		private static string szSquare = "Square";

		private static string szRampUp = "Ramp-Up";
		private static string szRampDown = "Ramp-Down";
		private static string szNoise = "Noise";
		private static string szTrapezium = "Trapezium";
		private static string szSinePower = "Sine-Power";

		/// <summary>
		/// Backing delegate for the EventConfig event; its add and remove accessors combine into it
		/// under a lock on this instance.
		/// </summary>
		private SimpleEvent eventConfig;

		/// <summary>
		/// Native block owned by this object; offset 110 holds the address of the sample buffer,
		/// and ReleaseConfig frees both.
		/// </summary>
		public unsafe _CFGAWG* pcfgawg;

		/// <summary>
		/// One delegate instance is shared by every subscription, so all value changes funnel into
		/// OnEventConfig.
		/// </summary>
		private SimpleEvent pEventConfig;

		/// <summary>
		/// Channels below 2 are set by frequency in Hz; higher channels are set by period in
		/// seconds and get narrower amplitude and offset ranges.
		/// </summary>
		private int Channel;

		protected void raise_EventConfig() {
			// Copying to a local first means a handler removed between the null check and the call
			// cannot cause a null invocation.
			SimpleEvent handler = eventConfig;
			if (handler != null)
				handler();
		}

		public unsafe OOAwgBasic(int Channel, OODrawStyle DrawStyle) {
			// The flag is set only after every step succeeded; otherwise the finally block
			// disposes the base part.
			bool flag = false;
			try {
				this.Channel = Channel;
				this.DrawStyle = DrawStyle;
				CustomCount = 0;
				Name = "Basic";
				LName = Name;
				this.pcfgawg = (_CFGAWG*)Module1.@new(228u);
				Module1.memset((void*)pcfgawg, 0, 228u);
				// The block is zeroed first, then its first int is stamped with its own size, 228.
				byte* cfg = (byte*)pcfgawg;
				*(int*)cfg = 228;
				*(int*)(cfg + 4) = 2;
				*(int*)(cfg + 61) = 1;
				*(sbyte*)(cfg + 8) = 0;
				// The sample buffer holds 65536 doubles and is used for Custom waveforms.
				double* ptr = (double*)Module1.@new(524288u);
				*(int*)(cfg + 110) = (int)ptr;
				*(int*)(cfg + 53) = 0;
				pEventConfig = new SimpleEvent(OnEventConfig);
				TypeMode = new OOValue(TValueStyle.Preset, TPresetStep.Step1, "", "awg.basic.typemode", "Standard");
				TypeMode.Name = "Type";
				TypeMode.LName = TypeMode.Name;
				TypeMode.PresetAdd("Standard");
				TypeMode.PresetAdd("Custom");
				// Player mode is offered only for non-Solid draw styles, giving TypeMode indexes 0
				// Standard, 1 Custom and 2 Player.
				if (DrawStyle != OODrawStyle.Solid) TypeMode.PresetAdd("Player");
				Type = new OOValue(TValueStyle.Preset, TPresetStep.Step1, "", "awg.basic.type", szSine);
				Type.Name = "Standard";
				Type.LName = Type.Name;
				Type.PresetAdd(szDC);
				Type.PresetAdd(szSine);
				Type.PresetAdd(szSquare);
				Type.PresetAdd(szTriangle);
				Type.PresetAdd(szRampUp);
				Type.PresetAdd(szRampDown);
				Type.PresetAdd(szNoise);
				Type.PresetAdd(szTrapezium);
				Type.PresetAdd(szSinePower);
				Type.Value = 0d;
				Custom = new OOValueAwg("awg.basic.custom");
				// Channels below 2 get a frequency node; other channels get a "Period" node in
				// seconds, and OnEventConfig inverts it before writing.
				if (Channel < 2) {
					Frequency = new OOAwgBasicNode("Frequency", TValueStyle.Full, TPresetStep.Step125, "Hz",
						0.0001, 2E+06, 0d, "awg.basic.frequency");
					Frequency.Value.LName = Frequency.Value.Name;
					Frequency.Max.Value = 2E+07;
					Frequency.Min.Value = 0.0001;
					Frequency.Value.Value = 2E+03;
					Frequency.Max.szDef = "100 MHz";
					Frequency.Min.szDef = "0 Hz";
					Frequency.Value.szDef = "1 kHz";
				} else {
					double d;
					if (Utils.AttilaTheHun) {
						d = 0.0001;
					} else {
						d = 0.01;
					}
					this.Frequency = new OOAwgBasicNode("Period", TValueStyle.Full, TPresetStep.Step125, "s",
						d, 3.6E+03, 0d, "awg.basic.period");
					this.Frequency.Max.szDef = "100 hr";
					this.Frequency.Min.szDef = "0 s";
					this.Frequency.Value.szDef = "1 s";
				}
				if (Channel < 2) {
					double d2;
					// When Utils.AttilaTheHun is set, every range here is widened: amplitude to
					// ±12 V instead of ±10 V, or ±6 V instead of ±4.5 V.
					if (Utils.AttilaTheHun) {
						d2 = 12d;
					} else {
						d2 = 10d;
					}
					this.Amplitude = new OOAwgBasicNode("Amplitude", TValueStyle.Full, TPresetStep.Step1, "V",
						-d2, d2, 0.05, "awg.basic.amplitude");
				} else {
					double d2;
					if (Utils.AttilaTheHun) {
						d2 = 6d;
					} else {
						d2 = 4.5;
					}

					this.Amplitude = new OOAwgBasicNode("Amplitude", TValueStyle.Full, TPresetStep.Step1, "V",
						-d2, d2, 0.05, "awg.basic.amplitude");
				}
				this.Amplitude.Value.LName = this.Amplitude.Value.Name;
				this.Amplitude.Value.Precision = 0.001;
				this.Amplitude.Max.Precision = this.Amplitude.Value.Precision;
				this.Amplitude.Min.Precision = this.Amplitude.Value.Precision;
				if (Channel < 2) {
					this.Amplitude.Max.szDef = "15 V";
					if (DrawStyle != OODrawStyle.Solid) {
						this.Amplitude.Min.szDef = "0 V";
					} else {
						this.Amplitude.Min.szDef = "-15 V";
					}
					this.Amplitude.Value.szDef = "1 V";
					this.Amplitude.Value.Value = 1d;
				} else {
					if (DrawStyle != OODrawStyle.Solid) {
						this.Amplitude.Max.szDef = "4.5 V";
					} else {
						this.Amplitude.Max.szDef = "15 V";
					}
					if (DrawStyle != OODrawStyle.Solid) {
						this.Amplitude.Min.szDef = "0 V";
					} else {
						this.Amplitude.Min.szDef = "-15 V";
					}
					this.Amplitude.Value.szDef = "1 V";
					this.Amplitude.Value.Value = 1d;
				}
				if (Channel < 2) {
					int num;
					if (Utils.AttilaTheHun) {
						num = 12;
					} else {
						num = 10;
					}
					int num2;
					if (Utils.AttilaTheHun) {
						num2 = -12;
					} else {
						num2 = -10;
					}
					this.Offset = new OOAwgBasicNode("Offset", TValueStyle.Full, TPresetStep.Step1, "V", num2,
						num, 0.1, "awg.basic.offset");
				} else {
					int num;
					if (Utils.AttilaTheHun) {
						num = 12;
					} else {
						num = 9;
					}
					// On channels 2 and up, offset cannot go negative: its range is 0 to 9 V, or 0
					// to 12 V.
					this.Offset = new OOAwgBasicNode("Offset", TValueStyle.Full, TPresetStep.Step1, "V", 0,
						num, 0.1, "awg.basic.offset");
				}
				this.Offset.Value.LName = this.Offset.Value.Name;
				this.Offset.Value.Precision = 0.001;
				this.Offset.Max.Precision = this.Offset.Value.Precision;
				this.Offset.Min.Precision = this.Offset.Value.Precision;
				if (Channel < 2) {
					this.Offset.Max.szDef = "15 V";
					this.Offset.Min.szDef = "-15 V";
					this.Offset.Value.szDef = "0 V";
				} else {
					this.Offset.Max.szDef = "15 V";
					this.Offset.Min.szDef = "0 V";
					this.Offset.Value.szDef = "1 V";
				}
				this.Symmetry = new OOAwgBasicNode("Symmetry", TValueStyle.Full, TPresetStep.StepSmall, "%", 0d,
					100d, 10d, "awg.basic.symmetry");
				this.Symmetry.Value.LName = this.Symmetry.Value.Name;
				this.Symmetry.Value.Precision = 0.001;
				this.Symmetry.Max.Precision = this.Symmetry.Value.Precision;
				this.Symmetry.Min.Precision = this.Symmetry.Value.Precision;
				this.Symmetry.Max.szDef = "100 %";
				this.Symmetry.Min.szDef = "0 %";
				this.Symmetry.Value.szDef = "50 %";
				this.Phase = new OOAwgBasicNode("Phase", TValueStyle.Full, TPresetStep.StepSmall, "deg", 0d,
					360d, 15d, "awg.basic.phase");
				this.Phase.Value.LName = this.Phase.Value.Name;
				this.Phase.Value.Precision = 0.001;
				this.Phase.Max.Precision = this.Phase.Value.Precision;
				this.Phase.Min.Precision = this.Phase.Value.Precision;
				this.Phase.Max.szDef = "360 deg";
				this.Phase.Min.szDef = "0 deg";
				this.Phase.Value.szDef = "0 deg";
				twrr = new OOAwgTWRR("basic");
				BAdd(twrr);
				BAdd(TypeMode);
				BAdd(Type);
				BAdd(Custom);
				BAdd(Frequency.Value);
				BAdd(Amplitude.Value);
				BAdd(Offset.Value);
				BAdd(Symmetry.Value);
				BAdd(Phase.Value);
				// Subscriptions are made only after Type.Value was set above, so that earlier
				// assignment does not trigger a config write.
				Type.Event += pEventConfig;
				Frequency.EventConfig += pEventConfig;
				Amplitude.EventConfig += pEventConfig;
				Offset.EventConfig += pEventConfig;
				Symmetry.EventConfig += pEventConfig;
				Phase.EventConfig += pEventConfig;
				if (Custom != null) {
					Custom.Event += pEventConfig;
				}
				if (Custom != null) {
					Custom.EventMinMax += pEventConfig;
				}
				TypeMode.Event += pEventConfig;
				twrr.Event += pEventConfig;
				// One explicit call fills the native block with the initial values before any user
				// change.
				OnEventConfig();
				flag = true;
			} finally {
				if (!flag) {
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Re-raises the enabled event on each of the five numeric values, skipping any node or
		/// value that does not exist.
		/// </summary>
		public void DoEventEnabled() {
			if (Frequency != null && Frequency.Value != null)
				Frequency.Value.DoEventEnabled();
			if (Amplitude != null && Amplitude.Value != null)
				Amplitude.Value.DoEventEnabled();
			if (Offset != null && Offset.Value != null)
				Offset.Value.DoEventEnabled();
			if (Symmetry != null && Symmetry.Value != null)
				Symmetry.Value.DoEventEnabled();
			if (Phase != null && Phase.Value != null)
				Phase.Value.DoEventEnabled();
		}

	public unsafe void OnEventConfig()
	{
		// Nothing is written while twrr is null.
		if (twrr == null)
		{
		}
		else
		{
			byte* cfg = (byte*)pcfgawg;
			*(cfg + 8) = twrr.trigsrc;
			*(double*)(cfg + 9) = twrr.DelayTime.Value;
			*(double*)(cfg + 25) = twrr.RunTime.Value;
			*(int*)(cfg + 33) = (int)twrr.Replay.Value;
			// Symmetry is enabled only in Standard mode and only for shapes other than DC, Noise
			// and Scope. Phase follows the same rule but is also enabled in Custom mode.
			Symmetry.Value.Enabled = (TypeMode.Index == 0 && !Type.Text.Equals(szDC) &&
			                          !Type.Text.Equals(szNoise) && !Type.Text.StartsWith("Scope"));
			Phase.Value.Enabled = (TypeMode.Index == 0 && !Type.Text.Equals(szDC) && !Type.Text.Equals(szNoise) &&
			                       !Type.Text.StartsWith("Scope") || TypeMode.Index == 1);
			// Frequency is disabled only for Standard DC or Scope, and Amplitude only for Standard
			// DC.
			Frequency.Value.Enabled = (TypeMode.Index != 0 || (!Type.Text.Equals(szDC) && !Type.Text.StartsWith("Scope")));
			Amplitude.Value.Enabled = (TypeMode.Index != 0 || !Type.Text.Equals(szDC));
			if (TypeMode.Index == 0 && Type.Text.Equals(szSinePower))
			{
				if (Symmetry.Name != "Power")
				{
					// Old-scale values are captured before MinMax changes the range, then mapped
					// with x*2-100; for example 50% becomes 0 and 75% becomes 50.
					double @value = Symmetry.Min.Value;
					double @value2 = Symmetry.Max.Value;
					double @value3 = Symmetry.Value.Value;
					Symmetry.Name = "Power";
					Symmetry.Type = "";
					Symmetry.MinMax(-100.0, 100.0, 10.0);
					Symmetry.Slider.DoEventMinMax();
					Symmetry.Min.Value = @value * 2.0 - 100.0;
					Symmetry.Max.Value = @value2 * 2.0 - 100.0;
					Symmetry.Value.Value = @value3 * 2.0 - 100.0;
				}
			}
			else if (Symmetry.Name != "Symmetry")
			{
				// This is the reverse mapping, x/2+50: a power of 0 returns to 50% and -100
				// returns to 0%.
				double value4 = Symmetry.Min.Value;
				double value5 = Symmetry.Max.Value;
				double value6 = Symmetry.Value.Value;
				Symmetry.Name = "Symmetry";
				Symmetry.Type = "%";
				Symmetry.MinMax(0.0, 100.0, 10.0);
				Symmetry.Slider.DoEventMinMax();
				Symmetry.Min.Value = value4 / 2.0 + 50.0;
				Symmetry.Max.Value = value5 / 2.0 + 50.0;
				Symmetry.Value.Value = value6 / 2.0 + 50.0;
			}
			// The waveform code goes to offset 65: 31 for Player, 30 for Custom, 20 to 23 for
			// Scope1 to Scope4 (for example "Scope3" gives 3+20-1=22), and otherwise the Type
			// preset index.
			if (TypeMode.Index == 2)
			{
				*(sbyte*)(cfg + 65) = 31;
			}
			else if (TypeMode.Index == 1)
			{
				*(sbyte*)(cfg + 65) = 30;
				// With a valid selected entry, Size doubles (Size*8 bytes) are copied into the
				// sample buffer and the count goes to offset 106. Otherwise Custom.Size doubles of
				// the buffer are zeroed.
				if (Custom != null && Custom.Preset.Count != 0 && Custom.Index >= 0 && Custom.Index < Custom.Preset.Count)
				{
					*(int*)(cfg + 106) = Custom.Buffer[Custom.Index].Size;
					Module1.memcpy((void*)*(uint*)(cfg + 110), (void*)Custom.Buffer[Custom.Index].Data, (uint)(*(int*)(cfg + 106) * 8));
				}
				else
				{
					*(int*)(cfg + 106) = Custom.Size;
					Module1.memset((void*)*(uint*)(cfg + 110), 0, (uint)(*(int*)(cfg + 106) * 8));
				}
			}
			else if (Type.Text.StartsWith("Scope"))
			{
				*(sbyte*)(cfg + 65) = (sbyte)(Convert.ToInt32(Type.Text.Substring(5)) + 20 - 1);
			}
			else
			{
				*(sbyte*)(cfg + 65) = (sbyte)Type.Index;
			}
			// Runs before the numeric values are written, so any range change it makes to
			// Frequency is already applied when Frequency.Value.Value is read.
			OnEventDeviceConfig();
			// Period channels write the reciprocal; for example a 2 s period is stored as 0.5.
			if (Channel < 2)
			{
				*(double*)(cfg + 66) = Frequency.Value.Value;
			}
			else
			{
				*(double*)(cfg + 66) = 1.0 / Frequency.Value.Value;
			}
			*(double*)(cfg + 82) = Amplitude.Value.Value;
			*(double*)(cfg + 74) = Offset.Value.Value;
			*(double*)(cfg + 98) = Symmetry.Value.Value / Symmetry.Max.Max;
			*(double*)(cfg + 90) = Phase.Value.Value / 360.0;
			raise_EventConfig();
		}
	}

	public unsafe void OnEventDeviceConfig()
	{
		int i;
		// Scope1 to Scope4 are added to Type when either OOControl flag is set and removed
		// otherwise; the Contains checks keep repeated calls from adding duplicates.
		if (OOControl.IsEE||OOControl.IsAE1)
		{
			for (int j = 0; j < 4; j++)
			{
				if (!Type.Preset.Contains("Scope" + (j + 1)))
				{
					Type.PresetAdd("Scope" + (j + 1));
				}
			}
		}
		else
		{
			for (i = 0; i < 4; i++)
			{
				if (Type.Preset.Contains("Scope" + (i + 1)))
				{
					Type.PresetRemove("Scope" + (i + 1));
				}
			}
		}
		// The maximum frequency is read as a double at byte 193 of OOControl.instinfo.
		double maxFrequency = *(double*)((byte*)OOControl.instinfo + 193);
		if (Utils.AttilaTheHun)
		{
			Frequency.MinMax(1E-07, maxFrequency);
		}
		else if (Channel < 2)
		{
			if (TypeMode.Index == 2)
			{
				// Player mode is capped at 200 kHz or the device maximum, whichever is lower.
				// Standard Noise keeps the full maximum, and other shapes get one tenth; for
				// example a 50 MHz maximum gives 5 MHz.
				Frequency.MinMax(0.01, Math.Min(200000.0, maxFrequency));
			}
			else if (TypeMode.Index == 0 && Type.Text.Equals(szNoise))
			{
				if (maxFrequency < 200000.0)
				{
					Frequency.MinMax(0.0001, maxFrequency);
				}
				else
				{
					Frequency.MinMax(0.0001, maxFrequency);
				}
			}
			else
			{
				Frequency.MinMax(0.0001, maxFrequency / 10.0);
			}
		}
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		// Keys take the form prefix + ".basic." + name, for example "awg1.basic.frequency"; twrr
		// receives the bare prefix and appends its own names.
		szKey += ".basic.";
		Type.SaveSettings(cfg, szKey + "type");
		if (Custom != null)
		{
			Custom.SaveSettings(cfg, szKey + "custom");
		}
		Frequency.SaveSettings(cfg, szKey + "frequency");
		Amplitude.SaveSettings(cfg, szKey + "amplitude");
		Offset.SaveSettings(cfg, szKey + "offset");
		Symmetry.SaveSettings(cfg, szKey + "symmetry");
		Phase.SaveSettings(cfg, szKey + "phase");
		TypeMode.SaveSettings(cfg, szKey + "typemode");
		twrr.SaveSettings(cfg, szKey);
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		Utils.frmLoader.AddLog(".");
		szKey += ".basic.";
		if (Custom != null)
		{
			Custom.LoadSettings(cfg, szKey + "custom");
			// TypeMode is restored only when Custom.Max is not at or below zero, or when cfg.Get
			// for the typemode key returns non-null. If Custom is null, TypeMode is never loaded.
			if (!(Custom.Max <= 0.0) || cfg.Get(szKey + "typemode", TypeMode.szDef) != null)
			{
				TypeMode.LoadSettings(cfg, szKey + "typemode");
			}
		}
		Type.LoadSettings(cfg, szKey + "type");
		Frequency.LoadSettings(cfg, szKey + "frequency");
		Amplitude.LoadSettings(cfg, szKey + "amplitude");
		Offset.LoadSettings(cfg, szKey + "offset");
		Symmetry.LoadSettings(cfg, szKey + "symmetry");
		Phase.LoadSettings(cfg, szKey + "phase");
		twrr.LoadSettings(cfg, szKey);
	}

		/// <summary>
		/// Frees the native block and its custom sample buffer, and the values this object built.
		/// </summary>
		private unsafe void ReleaseConfig()
		{
			if (pcfgawg != null)
			{
				// The sample buffer is freed first because its address is read from inside the
				// block. Nulling pcfgawg makes a second call skip this step.
				Module1.delete(*(void**)((byte*)pcfgawg + 110));
				Module1.delete((void*)pcfgawg);
				pcfgawg = null;
			}
			OOAwgBasicNode[] rgNode = new OOAwgBasicNode[] { Frequency, Amplitude, Offset, Symmetry, Phase };
			for (int i = 0; i < rgNode.Length; i++)
			{
				if (rgNode[i] != null)
					rgNode[i].Dispose();
			}
			if (Custom != null)
				Custom.Dispose();
			if (twrr != null)
				twrr.Dispose();
			if (Type != null)
				Type.Dispose();
			if (TypeMode != null)
				TypeMode.Dispose();
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the disposing path releases the native block and the owned values. The finally
			// block makes sure base disposal still runs if ReleaseConfig throws.
			if (disposing)
			{
				try
				{
					ReleaseConfig();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}

		public OOAwgTWRR twrr;

		public OOAwgBasicNode Frequency;

		public OOAwgBasicNode Amplitude;

		public OOAwgBasicNode Offset;

		public OOAwgBasicNode Symmetry;

		public OOAwgBasicNode Phase;

		public OOValue Type;

		public OODrawStyle DrawStyle;

		public OOValueAwg Custom;

		public OOValue TypeMode;

		public int CustomCount;

		public event SimpleEvent EventConfig
		{
			// Synchronized accessors lock on the instance, so concurrent add and remove calls
			// cannot lose a combined delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				eventConfig = (SimpleEvent)Delegate.Combine(eventConfig, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				eventConfig = (SimpleEvent)Delegate.Remove(eventConfig, value);
			}
		}
	}
}
