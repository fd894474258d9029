/*
 * Holds the settings behind a pattern generator's controls and behind its prefill tool. Each
 * setting is an OOValue with a config key and either a preset list or a numeric range.
 * OOValueMinMax wraps a value with Minimum and Maximum bounds and a Track slider mapped 0..1000
 * between them. It keeps Minimum at or below Maximum and keeps the slider in step with the value.
 * Most other classes take a sibling setting in their constructor, subscribe to its Event, and
 * rebuild their presets, range or Enabled state from it in a handler the constructor also calls
 * once. Dispose overrides drop sibling references before disposing the base.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public partial class OOValueMinMax : OOValue
	{
		/// <summary>
		/// The upper bound, stored under the key szCfg + ".max"; its range is set by MinMax, and
		/// OnEventMax keeps it at or above Minimum.
		/// </summary>
		public OOValue Maximum;
		/// <summary>
		/// The lower bound, stored under szCfg + ".min"; it spans from min to half of max, as
		/// MinMax sets it.
		/// </summary>
		public OOValue Minimum;
		/// <summary>
		/// Slider position from 0 to 1000, where 0 is Minimum and 1000 is Maximum; it is not saved,
		/// because DoTrack recomputes it from the other three values.
		/// </summary>
		public OOValue Track;
		/// <summary>
		/// Re-entry guard. It is true while DoTrack writes Track or OnEventTrack writes Value, so
		/// the echo of either write is not fed back into the other.
		/// </summary>
		protected bool fMyEvent;

		public OOValueMinMax(string Name, TValueStyle style, TPresetStep step, string type, double min, double max, double small, string szCfg, string szDef) : base(style, step, type, szCfg + ".value", szDef)
		{
			// Becomes true only after the last step; if any step throws, the finally block
			// disposes the base part. Every constructor in this file uses the same pattern.
			bool flag = false;
			try
			{
				this.Name = Name;
				Maximum = new OOValue(style, step, type, szCfg + ".max", "");
				Minimum = new OOValue(style, step, type, szCfg + ".min", "");
				Track = new OOValue(style, TPresetStep.StepSmall, type, szCfg + ".track", "");
				Maximum.Name = Name;
				Minimum.Name = Name;
				Track.Name = Name;
				// The 0..1000 range here must match the 1000.0 scale used in DoTrack and
				// OnEventTrack.
				Track.MinMax(0.0, 1000.0, 1.0);
				// These setters run after the sub-values exist, so the Type and Step overrides
				// pass the values on to Minimum and Maximum.
				Style = style;
				Step = step;
				Type = type;
				// This goes through the three-argument overload, which passes min as the step.
				// When min is 0, the four-argument version falls back to a step of 1.
				MinMax(min, max, small);
				// The bounds start at the range ends, overriding whatever MinMax kept from their
				// earlier user values.
				Minimum.Value = min;
				Maximum.Value = max;
				// Handlers are attached only after the initial values are set, so the assignments
				// above cannot call them.
				Maximum.Event += OnEventMax;
				Minimum.Event += OnEventMin;
				Track.Event += OnEventTrack;
				DoTrack();
				// Enforces Maximum >= Minimum once and then places the slider again.
				OnEventMin();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					// On failure only the base part is disposed here.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Track gets no bus because it holds only a 0..1000 slider position.
		/// </summary>
		public override void SetBus(OODigBus Bus)
		{
			base.SetBus(Bus);
			Minimum.SetBus(Bus);
			Maximum.SetBus(Bus);
		}

		public override void MinMax(double min, double max, double small, double prec)
		{
			double value;
			int flag;
			int flag2;
			double num;
			double num2;
			// A zero step falls back to min, and then to 1 if min is also 0. For example,
			// MinMax(0, 100, 0, p) uses a step of 1.
			if (small == 0.0)
			{
				small = min;
			}
			if (small == 0.0)
			{
				small = 1.0;
			}
			if (Minimum != null && Maximum != null)
			{
				// Each sub-value's user value is remembered, along with whether it sat at its own
				// range end, so both can be put back after the ranges change.
				double value2 = ValueUser;
				num2 = Minimum.ValueUser;
				num = Maximum.ValueUser;
				flag = ((Minimum.Value == Minimum.Min) ? 1 : 0);
				flag2 = ((Maximum.Value == Maximum.Max) ? 1 : 0);
				// Minimum spans min..max(min, max/2) and Maximum spans min(2*min, max)..max. For
				// example, min 0.1 and max 25e6 give Minimum 0.1..12.5e6 and Maximum 0.2..25e6.
				Minimum.MinMax(min, Math.Max(min, max / 2.0), small, prec);
				Maximum.MinMax(Math.Min(min * 2.0, max), max, small, prec);
				// A bound that was pinned at its end stays pinned at the new end; otherwise its
				// earlier user value is assigned again.
				if (flag == 0)
				{
					Minimum.Value = num2;
				}
				else
				{
					Minimum.Value = Minimum.Min;
				}
				if (flag2 == 0)
				{
					Maximum.Value = num;
				}
				else
				{
					Maximum.Value = Maximum.Max;
				}
				base.MinMax(min, max, small, prec);
				OnEventMinMax();
				// The user value read before the change is assigned back, so a range change does
				// not lose the user's setting.
				Value = value2;
			}
			else
			{
				// This branch runs when the sub-values are null, as they are after ReleaseValues;
				// only this value's own range changes.
				value = ValueUser;
				base.MinMax(min, max, small, prec);
				OnEventMinMax();
				Value = value;
			}
		}

		public override void MinMax(double min, double max, double small)
		{
			// Passes min as the step, just as the two-argument overload below does, and keeps the
			// current Precision.
			MinMax(min, max, min, Precision);
		}

		public override void MinMax(double min, double max)
		{
			MinMax(min, max, min);
		}

		public override string Type
		{
			set
			{
				// The null checks skip the bounds once ReleaseValues has cleared them. Track is
				// left out, so it keeps the StepSmall step it was created with.
				if (Minimum != null)
				{
					Minimum.Type = value;
				}
				if (Maximum != null)
				{
					Maximum.Type = value;
				}
				base.Type = value;
			}
		}

		public override TPresetStep Step
		{
			set
			{
				if (Minimum != null)
				{
					Minimum.Step = value;
				}
				if (Maximum != null)
				{
					Maximum.Step = value;
				}
				base.Step = value;
			}
		}

        /// <summary>
        /// For this class an update means only placing the slider again.
        /// </summary>
        protected override void Update()
		{
			DoTrack();
		}

		public void Clone(OOValueMinMax p)
		{
			// The bounds are copied before the value. p's bounds are read whenever this object's
			// bounds exist, so p must have them too.
			if (Minimum != null)
			{
				Minimum.Value = p.Minimum.Value;
			}
			if (Maximum != null)
			{
				Maximum.Value = p.Maximum.Value;
			}
			Value = p.Value;
			ValueUser = p.ValueUser;
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			// For example, szKey "ch" writes "ch.enabled", then the bounds under "ch.min" and
			// "ch.max", the value under "ch.value", and the user value under "ch.value.user".
			szKey += ".";
			cfg.Set(szKey + "enabled", Enabled);
			if (Minimum != null)
			{
				Minimum.SaveSettings(cfg, szKey + "min");
			}
			if (Maximum != null)
			{
				Maximum.SaveSettings(cfg, szKey + "max");
			}
			base.SaveSettings(cfg, szKey + "value");
			cfg.Set(szKey + "value.user", ValueUser);
		}

		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			szKey += ".";
			// Loads in the same order and under the same keys that SaveSettings writes; enabled
			// defaults to true.
			Enabled = cfg.Get(szKey + "enabled", true);
			if (Minimum != null)
			{
				Minimum.LoadSettings(cfg, szKey + "min");
			}
			if (Maximum != null)
			{
				Maximum.LoadSettings(cfg, szKey + "max");
			}
			base.LoadSettings(cfg, szKey + "value");
			// A missing user value defaults to the value just loaded, and Value is then set from
			// it so the stored user choice wins.
			ValueUser = cfg.Get(szKey + "value.user", Value);
			Value = ValueUser;
		}

		/// <summary>
		/// Puts the slider (Track, 0..1000) where the value lies between Minimum and Maximum. A
		/// value outside that span leaves the slider at the nearer end.
		/// </summary>
		protected void DoTrack()
		{
			if (Track == null || Minimum == null || Maximum == null || fMyEvent)
			{
				return;
			}
			// For example, Minimum 10, Maximum 30 and Value 15 give (15 - 10) * 1000 / 20 = 250. A
			// zero or negative span puts the slider at 0.
			double span = Maximum.Value - Minimum.Value;
			double pos = (span > 0.0) ? ((Value - Minimum.Value) * 1000.0 / span) : 0.0;
			// Setting the guard makes OnEventTrack ignore the Track change this write may raise.
			fMyEvent = true;
			try
			{
				Track.Value = pos;
			}
			finally
			{
				fMyEvent = false;
			}
		}

		/// <summary>
		/// The slider moved: the value takes the same place between Minimum and Maximum.
		/// </summary>
		private void OnEventTrack()
		{
			// Skipped while DoTrack is writing Track. For example, Track 250 with bounds 10..30
			// gives 10 + 20 * 250 / 1000 = 15.
			if (fMyEvent)
			{
				return;
			}
			fMyEvent = true;
			try
			{
				Value = Minimum.Value + (Maximum.Value - Minimum.Value) * Track.Value / 1000.0;
			}
			finally
			{
				fMyEvent = false;
			}
		}

		/// <summary>
		/// The slider's lower end moved. Maximum is kept at or above it, and the slider is placed
		/// again.
		/// </summary>
		private void OnEventMin()
		{
			// If raising Maximum raises OnEventMax, its check is already false, so the two
			// handlers do not bounce back and forth.
			if (Maximum.Value < Minimum.Value)
			{
				Maximum.Value = Minimum.Value;
			}
			DoTrack();
		}

		/// <summary>
		/// The slider's upper end moved. Minimum is kept at or below it, and the slider is placed
		/// again.
		/// </summary>
		private void OnEventMax()
		{
			if (Minimum.Value > Maximum.Value)
			{
				Minimum.Value = Maximum.Value;
			}
			DoTrack();
		}

		/// <summary>
		/// After a new range, the slider is placed against the new Minimum and Maximum.
		/// </summary>
		private void OnEventMinMax()
		{
			DoTrack();
		}

		/// <summary>
		/// Unhooks and disposes the three values this object created.
		/// </summary>
		private void ReleaseValues()
		{
			// Each handler is detached before its value is disposed, and each field is set to null
			// so the null checks elsewhere skip it.
			if (Maximum != null)
			{
				Maximum.Event -= OnEventMax;
				Maximum.Dispose();
				Maximum = null;
			}
			if (Minimum != null)
			{
				Minimum.Event -= OnEventMin;
				Minimum.Dispose();
				Minimum = null;
			}
			if (Track != null)
			{
				Track.Event -= OnEventTrack;
				Track.Dispose();
				Track = null;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finally block makes sure the base is disposed even if releasing a sub-value
				// throws.
				try
				{
					ReleaseValues();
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

	public class OOPatType : OOValue
	{
		/// <summary>
		/// Starts with the four types Constant, Clock, Random and Custom, with Constant as the
		/// default.
		/// </summary>
		public OOPatType() : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.type", "Constant")
		{
			bool flag = false;
			try
			{
				Name = "Type";
				PresetAdd("Constant");
				PresetAdd("Clock");
				PresetAdd("Random");
				PresetAdd("Custom");
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Clears the list and rebuilds it with the counter and walking types used in bus mode.
		/// OOPreType.MakeBus, by contrast, only appends.
		/// </summary>
		public virtual void MakeBus()
		{
			PresetClear();
			PresetAdd("Constant");
			PresetAdd("Constant Number");
			PresetAdd("Clock");
			PresetAdd("Random");
			PresetAdd("Custom");
			PresetAdd("Binary Counter");
			PresetAdd("Gray Counter");
			PresetAdd("Johnson Counter");
			PresetAdd("Walking 1");
			PresetAdd("Walking 0");
		}
	}

	public class OOPatOutput : OOValue
	{
		/// <summary>
		/// Its type text decides whether TS is offered.
		/// </summary>
		public OOPatType PatType;
		/// <summary>
		/// Remembers whether TS was the selection, so that when a type allows TS again the choice
		/// goes back to it. It starts true to match the default "TS".
		/// </summary>
		private bool fLastTS;

		public OOPatOutput(OOPatType PatType) : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.output", "TS")
		{
			bool flag = false;
			try
			{
				this.PatType = PatType;
				Name = "Output";
				// The three fixed outputs take indexes 0..2; TS, when present, is index 3.
				Max = -1.0;
				PresetAdd("PP");
				PresetAdd("OD");
				PresetAdd("OS");
				fLastTS = true;
				PatType.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatType = null;
		}

		private void OnConfig()
		{
			int flag;
			// The index from before the list changes, used after the edits to detect a TS
			// selection that has just been removed.
			int num = Index;
			// TS is allowed only for Constant, Constant Number, Random and Custom.
			if (!(PatType.Text == "Constant") && !(PatType.Text == "Constant Number") && !(PatType.Text == "Random") && !(PatType.Text == "Custom"))
			{
				flag = 0;
			}
			else
			{
				flag = 1;
			}
			bool flag2;
			bool flag3 = flag != 0;
			if (flag3)
			{
				flag2 = fLastTS;
				PresetAdd("TS");
				if (flag2)
				{
					Index = 3;
				}
			}
			else
			{
				PresetRemove("TS");
			}
			// For example, switching to Clock with TS selected removes TS. The old index 3 is then
			// >= 3 entries, so the selection falls back to index 0 (PP).
			if (num > 2 && num >= Preset.Count)
			{
				Index = 0;
			}
		}

		protected override void Update()
		{
			// The selection is recorded only while Max is 3, which is when TS is offered. Changes
			// made while TS is absent, such as the fallback to PP, leave fLastTS as it was.
			if (Max == 3.0)
			{
				int flag;
				if (Index == 3)
				{
					flag = 1;
				}
				else
				{
					flag = 0;
				}
				fLastTS = flag != 0;
			}
			base.Update();
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatIdle : OOValue
	{
		public OOPatType PatType;

		/// <summary>
		/// Four idle choices, with "Initial value" as the default.
		/// </summary>
		public OOPatIdle(OOPatType PatType) : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.idle", "Initial value")
		{
			bool flag = false;
			try
			{
				this.PatType = PatType;
				Name = "Idle";
				PresetAdd("Initial value");
				PresetAdd("Low");
				PresetAdd("Tri-state");
				PresetAdd("High");
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatType = null;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatValue : OOValueMinMax
	{
		public OOPatOutput Output;

		/// <summary>
		/// A 0..1 Preset value whose entries are 0, Z and 1, filtered by output type; Z is the
		/// starting text.
		/// </summary>
		public OOPatValue(OOPatOutput Output) : base("Value", TValueStyle.Preset, TPresetStep.StepNone, "", 0.0, 1.0, 1.0, "pat.value", "0")
		{
			bool flag = false;
			try
			{
				this.Output = Output;
				// With precision 1, the value and both bounds move in whole steps.
				Precision = 1.0;
				base.Minimum.Precision = 1.0;
				base.Maximum.Precision = 1.0;
				TextUser = "Z";
				// The preset list is rebuilt each time Output raises Event.
				Output.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			Output = null;
		}

		public void OnConfig()
		{
			string text = null;
			// The user's last choice, saved before the list is rebuilt.
			text = TextUser;
			Style = TValueStyle.Preset;
			Max = -1.0;
			// Output indexes 0..3 are PP, OD, OS and TS. PP offers 0 and 1, OD offers 0 and Z, OS
			// offers Z and 1, and TS offers all three.
			if (Output.Index == 0 || Output.Index == 1 || Output.Index == 3)
			{
				PresetAdd("0");
			}
			if (Output.Index == 2 || Output.Index == 1 || Output.Index == 3)
			{
				PresetAdd("Z");
			}
			if (Output.Index == 0 || Output.Index == 2 || Output.Index == 3)
			{
				PresetAdd("1");
			}
			// When "1" is no longer offered, Z is shown. base.Text skips the override below, so
			// TextUser is not overwritten, and the next line puts the user's choice back for when
			// 1 returns.
			if (text == "1" && !base.Preset.Contains("1"))
			{
				base.Text = "Z";
			}
			else
			{
				base.Text = text;
			}
			TextUser = text;
		}

		public override string Text
		{
			set
			{
				// Any non-empty text set from outside is remembered as the user's choice that
				// OnConfig restores.
				if (!string.IsNullOrEmpty(value))
				{
					TextUser = value;
				}
				base.Text = value;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatNumber : OOValueMinMax
	{
        public OOPatNumber(OODigBus Bus)
			: base("Initial Value", TValueStyle.Full, TPresetStep.Step013, "", 0.0, 0.0, 1.0, "pat.value", "0")
		{
			bool flag = false;
			try
			{
				base.TextWidth = 250;
				base.Minimum.TextWidth = 250;
				base.Maximum.TextWidth = 250;
				SetBus(Bus);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}
	}

	public unsafe class OOPatFreq : OOValueMinMax
	{
		private OOPatType PatType;

		/// <summary>
		/// Range is 0.1 Hz up to the device maximum read from OOControl.instinfo; the default is 1
		/// kHz.
		/// </summary>
		public OOPatFreq(OOPatType PatType) : base("Frequency", TValueStyle.Full, TPresetStep.Step125, "Hz", 0.1, OOControl.instinfo->PatternFrequencyMax, 0.1, "pat.freq", "1kHz")
		{
			bool flag = false;
			try
			{
				this.PatType = PatType;
				PatType.Event += OnConfig;
				// Starting at 1000 Hz before OnConfig narrows the range.
				ValueUser = 1000.0;
				Value = 1000.0;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatType = null;
		}

		public void OnConfig()
		{
			double value;
			// A limit of zero falls back to 100 MHz at the top or 0.1 Hz at the bottom. The lower
			// limit is then passed through Utils.Find125.
			double num = OOControl.instinfo->PatternFrequencyMax;
			value = OOControl.instinfo->PatternFrequencyMin;
			if (num == 0.0)
			{
				num = 100000000.0;
			}
			if (value == 0.0)
			{
				value = 0.1;
			}
			value = Utils.Find125(value);
			// The base frequency is shared with both bounds and read by OOPatDuty and OOPatPhase
			// for their step sizes.
			bFreq = num;
			Minimum.bFreq = num;
			Maximum.bFreq = num;
			// The integer cast drops any fraction. For Clock the upper limit is halved, so 100e6
			// gives 50e6, and an odd value is rounded down.
			int num2 = (int)bFreq;
			if (PatType.Text == "Clock")
			{
				num2 /= 2;
			}
			// The two-argument overload makes the lower limit also the step.
			MinMax(value, num2);
			// Only preset slots 1 and 2 are checked, and only when more than two presets exist.
			// Each relabel is followed by DoEventMinMax.
			if (Preset.Count > 2)
			{
				if (Preset[1] == " 20 MHz")
				{
					Preset[1] = " 25 MHz";
					DoEventMinMax();
				}
				if (Preset[2] == " 20 MHz")
				{
					Preset[2] = " 25 MHz";
					DoEventMinMax();
				}
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatDuty : OOValueMinMax
	{
		private OOPatFreq Freq;

		/// <summary>
		/// Percent range 0..100 with a default of 50%. The step and precision are recomputed from
		/// the frequency whenever it changes.
		/// </summary>
		public OOPatDuty(OOPatFreq Freq) : base("Duty", TValueStyle.Full, TPresetStep.StepSmall, "%", 0.0, 100.0, 5.0, "pat.duty", "50%")
		{
			bool flag = false;
			try
			{
				this.Freq = Freq;
				Freq.Event += OnConfig;
				ValueUser = 50.0;
				Value = 50.0;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			Freq = null;
		}

		public void OnConfig()
		{
			double min;
			int num;
			// This equals 100 * Value / bFreq, the percentage the frequency is of bFreq. For
			// example, 1 MHz at a bFreq of 100 MHz gives 1. It is used as the precision, floored
			// at 0.01.
			double num2 = 100.0 / (Freq.bFreq / Freq.Value);
			min = num2;
			if (num2 < 0.01)
			{
				num2 = 0.01;
			}
			// The step is 5 when the basic step is below 1 or divides 5 to within 0.01; for
			// example, 2.5 gives |5 - 2.5 * 2| = 0.
			double num3 = Math.Abs(5.0 - (min * Math.Round(5.0 / min)));
			if (min < 1.0 || num3 < 0.01)
			{
				min = 5.0;
			}
			else if (min < 10.0)
			{
				// The step becomes the basic step times num, starting from num = max(1, 4/step).
				// For example, 3 tries 3, 6, 9 and 12, and stops at 12 because 12 exceeds 10.
				double num4 = min;
				num = (int)Math.Max(1.0, 4.0 / min);
				while (min <= 10.0)
				{
					min = num4 * num;
					num3 = Math.Abs(num - (min * Math.Round(num / min)));
					if (num3 < 0.01)
					{
						break;
					}
					num++;
				}
			}
			// The four-argument form uses the computed step directly, with the precision floored
			// at 0.01.
			MinMax(0.0, 100.0, min, num2);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatPhase : OOValueMinMax
	{
		private OOPatFreq Freq;

		public OOPatPhase(OOPatFreq Freq) : base("Phase", TValueStyle.Full, TPresetStep.StepSmall, "deg", 0.0, 360.0, 15.0, "pat.phase", "0 deg")
		{
			bool flag = false;
			try
			{
				this.Freq = Freq;
				Freq.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			Freq = null;
		}

		public void OnConfig()
		{
			double min;
			int num;
			// This equals 360 * Value / bFreq. It mirrors OOPatDuty with 18 in place of 5 and 36
			// in place of 10.
			double num2 = 360.0 / (Freq.bFreq / Freq.Value);
			min = num2;
			if (num2 < 0.01)
			{
				num2 = 0.01;
			}
			// Math.Round rounds halves to even, so a basic step of 36 gives round(0.5) = 0 and |18
			// - 0| = 18. The step then stays 36. A basic step of 9 gives |18 - 18| = 0, so the
			// step becomes 18.
			double num3 = Math.Abs(18.0 - (min * Math.Round(18.0 / min)));
			if (min < 1.0 || num3 < 0.01)
			{
				min = 18.0;
			}
			else if (min < 36.0)
			{
				double num4 = min;
				// Multiples of the basic step are tried from max(1, 15/step) until one reaches 36.
				// For example, 25.2 tries 25.2 and then 50.4, which becomes the step.
				num = (int)Math.Max(1.0, 15.0 / min);
				while (min < 36.0)
				{
					min = num4 * num;
					num3 = Math.Abs(num - (min * Math.Round(num / min)));
					if (num3 < 0.01)
					{
						break;
					}
					num++;
				}
			}
			MinMax(0.0, 360.0, min, num2);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatShowStart : OOValue
	{
		private OOPatSize PatSize;

		public OOPatShowStart(OOPatSize PatSize) : base(TValueStyle.Full, TPresetStep.Step125, "", "pat.edit.show.start", "0")
		{
			bool flag = false;
			try
			{
				this.PatSize = PatSize;
				Name = "Start";
				Precision = 1.0;
				// Start of the shown window: whole samples from 0 to size - 1.
				MinMax(0.0, 1023.0, 1.0);
				PatSize.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatSize = null;
		}

		private void OnConfig()
		{
			// A pattern size of 1024 gives a start range of 0..1023.
			MinMax(0.0, PatSize.Value - 1.0, 1.0);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatShowLength : OOValue
	{
		private OOPatSize PatSize;

		public OOPatShowLength(OOPatSize PatSize) : base(TValueStyle.Full, TPresetStep.Step125, "", "pat.edit.show.length", "1024")
		{
			bool flag = false;
			try
			{
				this.PatSize = PatSize;
				Name = "Length";
				Precision = 1.0;
				// Length of the shown window: at least 10, at most the pattern size.
				MinMax(10.0, 1024.0, 1.0);
				ValueUser = 1024.0;
				Value = 1024.0;
				PatSize.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatSize = null;
		}

		private void OnConfig()
		{
			int flag;
			// A length at its maximum follows the size. For example, 1024 with the size cut to 512
			// becomes 512; any other length keeps its value after MinMax.
			if (Value == Max)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool flag2 = flag != 0;
			MinMax(10.0, PatSize.Value, 1.0);
			if (flag2)
			{
				Value = Max;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatWalkDir : OOValueMinMax
	{
		public OOPatType PatType;

		/// <summary>
		/// The direction of the Walking patterns, chosen by name like the prefill shift direction.
		/// </summary>
		public OOPatWalkDir(OOPatType PatType) : base("Direction", TValueStyle.Preset, TPresetStep.StepNone, "", 0.0, 1.0, 1.0, "pat.walk.dir", "Right")
		{
			bool flag = false;
			try
			{
				this.PatType = PatType;
				Max = -1.0;
				PresetAdd("Right");
				PresetAdd("Left");
				ValueUser = 0.0;
				Value = 0.0;
				PatType.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatType = null;
		}

		private void OnConfig()
		{
			// Enabled only when OOBat.SzCmp of the type text and "Walking" is true.
			Enabled = OOBat.SzCmp(PatType.Text, "Walking");
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPatWalkLen : OOValueMinMax
	{
		public OOPatType PatType;

		public OOPatWalkLen(OOPatType PatType) : base("Length", TValueStyle.Full, TPresetStep.StepSmall, "", 0.0, 1.0, 1.0, "pat.walk.len", "1")
		{
			bool flag = false;
			try
			{
				this.PatType = PatType;
				Precision = 1.0;
				PatType.Event += OnConfig;
				// OnConfig runs before the value is set to 1 inside the 0..1 range.
				OnConfig();
				ValueUser = 1.0;
				Value = 1.0;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatType = null;
		}

		private void OnConfig()
		{
			Enabled = OOBat.SzCmp(PatType.Text, "Walking");
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	/// <summary>
	/// The number of samples in a Custom pattern. Its range follows the buffer the output type
	/// allows (OOPatChannel.DoPatOutput), and the prefill and view ranges follow its value.
	/// </summary>
	public class OOPatSize : OOValue
	{
		public OOPatSize() : base(TValueStyle.Full, TPresetStep.Step124, "", "pat.buffersize", "1024")
		{
			bool flag = false;
			try
			{
				Name = "Size";
				Precision = 1.0;
				// Whole samples from 1 to 1024, starting at 1024.
				MinMax(1.0, 1024.0, 1.0);
				ValueUser = 1024.0;
				Value = 1024.0;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public void Clone(OOPatSize p)
		{
			// Value is copied before ValueUser.
			Value = p.Value;
			ValueUser = p.ValueUser;
		}
	}

	public class OOPreType : OOValue
	{
		/// <summary>
		/// Three prefill types; Pulse is the default.
		/// </summary>
		public OOPreType() : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.prefill.type", "Pulse")
		{
			bool flag = false;
			try
			{
				Name = "Type";
				PresetAdd("Constant");
				PresetAdd("Pulse");
				PresetAdd("Random");
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public virtual void MakeBus()
		{
			// Appends the bus-only types without clearing, so the three basic types keep indexes
			// 0..2.
			PresetAdd("Constant Number");
			PresetAdd("Binary Counter");
			PresetAdd("Gray Counter");
			PresetAdd("Johnson Counter");
			PresetAdd("Shift Value");
			PresetAdd("Rotate Value");
		}
	}

	public class OOPreNumber : OOValue
	{
		public int MaxNumber;
		public OOPreType PreType;

		public OOPreNumber(OODigBus Bus, OOPreType PreType) : base(TValueStyle.Full, TPresetStep.Step125, "", "pat.prefill.number", "0")
		{
			bool flag = false;
			try
			{
				this.PreType = PreType;
				Name = "Value";
				SetBus(Bus);
				PreType.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PreType = null;
		}

		private void OnConfig()
		{
			// The number is disabled only for Johnson Counter.
			Enabled = PreType.Text != "Johnson Counter";
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPreRandInit : OOValue
	{
		public int MaxNumber;

		public OOPreRandInit() : base(TValueStyle.Full, TPresetStep.Step125, "", "pat.prefill.random.init", "0")
		{
			bool flag = false;
			try
			{
				Precision = 1.0;
				Name = "Init";
				// A value of 0 is paired with the special text Random; the range is 0..1000 in
				// whole steps.
				SpecialText = "Random";
				SpecialValue = 0.0;
				MinMax(0.0, 1000.0, 1.0);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}
	}

	public class OOPreOutput : OOValue
	{
		public OOPatOutput Output;
		public OOPreType PreType;

		public OOPreOutput(OOPatOutput Output, OOPreType PreType) : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.prefill.number.output", "PP")
		{
			bool flag = false;
			try
			{
				this.PreType = PreType;
				this.Output = Output;
				Name = "Output";
				Max = -1.0;
				// PP, OD and OS take indexes 0..2; TS is appended as index 3 only for the Random
				// prefill type.
				PresetAdd("PP");
				PresetAdd("OD");
				PresetAdd("OS");
				Output.Event += OnConfig;
				PreType.Event += OnPreType;
				EnableLoad = true;
				OnPreType();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			Output = null;
			PreType = null;
		}

		private void OnPreType()
		{
			if (PreType.Text == "Random")
			{
				// The Max checks make the add happen only when three entries exist and the removal
				// only when four exist.
				if (Max == 2.0)
				{
					PresetAdd("TS");
				}
			}
			else if (Max == 3.0)
			{
				PresetRemove("TS");
			}
			// Runs after the list edit, so mirroring the pattern output sees the current list.
			OnConfig();
		}

		private void OnConfig()
		{
			int flag;
			// The user can choose only when the pattern output is TS and the prefill type is not
			// Constant. Otherwise the choice follows the pattern output's text.
			if (Output.Text == "TS" && PreType.Text != "Constant")
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			Enabled = flag != 0;
			if (Output.Text != "TS")
			{
				Text = Output.Text;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPreShiftDir : OOValue
	{
		public OOPreType PreType;

		public OOPreShiftDir(OOPreType PreType) : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.prefill.shift.dir", "Right")
		{
			bool flag = false;
			try
			{
				this.PreType = PreType;
				Name = "Dir.";
				Max = -1.0;
				PresetAdd("Right");
				PresetAdd("Left");
				PreType.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PreType = null;
		}

		private void OnConfig()
		{
			int flag;
			// Enabled for the types that start with Shift or Rotate, such as Shift Value and
			// Rotate Value.
			if (!PreType.Text.StartsWith("Shift") && !PreType.Text.StartsWith("Rotate"))
			{
				flag = 0;
			}
			else
			{
				flag = 1;
			}
			Enabled = flag != 0;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPreConstant : OOValue
	{
		public OOPatOutput Output;

		public OOPreConstant(OOPatOutput Output) : base(TValueStyle.Preset, TPresetStep.StepNone, "", "pat.prefill.constant", "Z")
		{
			bool flag = false;
			try
			{
				this.Output = Output;
				Name = "Value";
				Output.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			Output = null;
		}

		private void OnConfig()
		{
			string text = null;
			// The text is saved before PresetClear and set again afterwards, so a value still
			// offered survives the rebuild.
			text = Text;
			PresetClear();
			// Output indexes 0..3 are PP, OD, OS and TS. PP offers 0 and 1, OD offers 0 and Z, OS
			// offers 1 and Z, and TS offers all three, in the order 0, 1, Z.
			if (Output.Index == 0 || Output.Index == 1 || Output.Index == 3)
			{
				PresetAdd("0");
			}
			if (Output.Index == 0 || Output.Index == 2 || Output.Index == 3)
			{
				PresetAdd("1");
			}
			if (Output.Index == 1 || Output.Index == 2 || Output.Index == 3)
			{
				PresetAdd("Z");
			}
			Text = text;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPreStart : OOValue
	{
		private OOPatSize PatSize;

		public OOPreStart(OOPatSize PatSize) : base(TValueStyle.Full, TPresetStep.Step013, "", "pat.prefill.start", "0")
		{
			bool flag = false;
			try
			{
				this.PatSize = PatSize;
				Name = "Start";
				Precision = 1.0;
				MinMax(0.0, 1023.0, 1.0);
				PatSize.Event += OnConfig;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatSize = null;
		}

		private void OnConfig()
		{
			// The prefill start runs from 0 to size - 1, like the view start.
			MinMax(0.0, PatSize.Value - 1.0, 1.0);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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

	public class OOPreLength : OOValue
	{
		public OOPatSize PatSize;
		public OOPreStart PreStart;

		public OOPreLength(OOPatSize PatSize, OOPreStart PreStart) : base(TValueStyle.Full, TPresetStep.Step124, "", "pat.prefill.length", "1024")
		{
			bool flag = false;
			try
			{
				this.PatSize = PatSize;
				this.PreStart = PreStart;
				Name = "Length";
				Precision = 1.0;
				MinMax(1.0, 1024.0, 1.0);
				Value = 1024.0;
				ValueUser = 1024.0;
				Value = 1024.0;
				PatSize.Event += OnConfig;
				PreStart.Event += OnPreStart;
				OnConfig();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseReferences()
		{
			PatSize = null;
			PreStart = null;
		}

		private void OnConfig()
		{
			int flag;
			// A length at its maximum follows the size, as in OOPatShowLength, but here the lower
			// limit is 1.
			if (Value == Max)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool flag2 = flag != 0;
			MinMax(1.0, PatSize.Value, 1.0);
			if (flag2)
			{
				Value = Max;
			}
		}

		protected override void Update()
		{
			// Keeps Start + Length within Max by moving Start. For example, Max 1024 and a length
			// of 1000 with Start 100 move Start to 24. OnPreStart, if raised, then finds the sum
			// equal to Max and does nothing.
			if (PreStart != null && PreStart.Value + Value > Max)
			{
				PreStart.Value = Max - Value;
			}
		}

		private void OnPreStart()
		{
			// The other direction: moving Start shrinks the length instead. For example, Start 100
			// with Max 1024 cuts a length of 1024 to 924.
			if (PreStart != null && PreStart.Value + Value > Max)
			{
				Value = Max - PreStart.Value;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseReferences();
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
