/*
 * Drives one waveform-generator channel. The constructor allocates three zeroed native buffers,
 * builds the settings objects and wires their change events; channels 2 and up also get a supply
 * mode and a limit. A change flows through OnEventConfig, which enables the sub-panel matching
 * Mode. It then reaches OnEventConfig1, which points pcfgawg at that panel's configuration buffer
 * and claims the channel in OOControl.MasterAwgs when selected, and then OnEventConfig2, which
 * fits the preview scales and either starts the 100 ms config timer or calls DoConfig directly.
 * Run, Stop and Start mark the configuration changed and call DoConfig at once. DoEventStatus maps
 * the status byte in pstsawg to a State preset.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Instrumentation
{
	public unsafe partial class OOAwgControl : OOBat
	{
		/// <summary>
		/// Builds the channel in a fixed order: buffers, per-channel limits, settings objects,
		/// panels, event wiring, then an initial configuration and status pass. If any step throws,
		/// flag stays false and the finally block disposes the base object before the exception
		/// leaves.
		/// </summary>
		public OOAwgControl(Form frmAwgs, int Channel, OODrawStyle DrawStyle, OOBatWrk wrk)
		{
			bool flag = false;
			try
			{
				this.wrk = wrk;
				this.frmAwgs = frmAwgs;
				this.DrawStyle = DrawStyle;
				this.Channel = Channel;
				// Each native buffer is allocated with Module1.@new and zero-filled, then gets its
				// own byte size in its first int and 2 in its second. The same pattern repeats for
				// pstsawg and pdatawg below.
				play = (_PLAYAWG*)Module1.@new(262164u);
				Module1.memset((void*)play, 0, 262164u);
				*(int*)play = 262164;
				*(int*)((byte*)play + 4) = 2;
				Name = "WaveGen " + (Channel + 1);
				LName = Name;
				Alias = "" + (Channel + 1);
				Enabled = new OOLogic("selected", false);
				BAdd(Enabled);
				Enabled.Name = "Enabled";
				Enabled.TextOn = "ON";
				Enabled.TextOff = "OFF";
				EnableOutput = new OOLogic("awg.enableoutput", false);
				BAdd(EnableOutput);
				if (wrk != null)
				{
					EnableOutput.Name = "EnableOutput";
					EnableOutput.TextOn = "ON";
					EnableOutput.TextOff = "OFF";
				}
				else
				{
					EnableOutput.Name = "Enable";
					EnableOutput.TextOn = "Enabled";
					EnableOutput.TextOff = "Disabled";
				}
				Mode = new OOValue(TValueStyle.Preset, "", "awg" + Channel + ".mode", "Basic");
				Mode.Name = "Mode";
				Mode.LName = Mode.Name;
				// Channel picks the pin label, trigger source number and output span. Channels 0
				// and 1 span -10..10 and channel 2 spans 0..10. Any other channel also spans 0..10
				// but sets OutputNegate.
				if (Channel == 0)
				{
					szPin = "AWG 1";
					trigsrcMy = 7;
					OutputMin = -10.0;
					OutputMax = 10.0;
				}
				else if (Channel == 1)
				{
					szPin = "AWG 2";
					trigsrcMy = 8;
					OutputMin = -10.0;
					OutputMax = 10.0;
				}
				else if (Channel == 2)
				{
					szPin = "VP+";
					trigsrcMy = 9;
					OutputMin = 0.0;
					OutputMax = 10.0;
				}
				else
				{
					OutputNegate = true;
					szPin = "VP-";
					trigsrcMy = 10;
					OutputMin = 0.0;
					OutputMax = 10.0;
				}
				pstsawg = (_STSAWG*)Module1.@new(49u);
				Module1.memset((void*)pstsawg, 0, 49u);
				*(int*)pstsawg = 49;
				*(int*)((byte*)pstsawg + 4) = 2;
				// Right after this buffer is set up, the status byte at offset 8 of pstsawg is
				// cleared to 0, which DoEventStatus shows as Ready.
				pdatawg = (_DATAWG*)Module1.@new(65608u);
				Module1.memset((void*)pdatawg, 0, 65608u);
				*(int*)pdatawg = 65608;
				*(int*)((byte*)pdatawg + 4) = 2;
				*(sbyte*)((byte*)pstsawg + 8) = 0;
				// The two config delegates are kept in fields so the same instances can be added
				// to the events of many objects below.
				pEventConfig = new SimpleEvent(OnEventConfig);
				pEventConfig2 = new SimpleEvent(OnEventConfig2);
				IdleOutput = new OOValue(TValueStyle.Preset, "", "awg.notrundisable", "Initial value");
				IdleOutput.Name = ((wrk != null) ? "IdleOutput" : "Idle Output");
				IdleOutput.PresetAdd("Offset");
				IdleOutput.PresetAdd("Initial value");
				RepeatTrigger = new OOValue(TValueStyle.Preset, "", "awg.repeattrigger", "Repeat: Wait-Run");
				RepeatTrigger.Name = ((wrk != null) ? "RepeatTrigger" : "Repeat Trigger");
				RepeatTrigger.PresetAdd("No");
				RepeatTrigger.PresetAdd("Yes");
				RepeatTrigger.Index = 0;
				IsPreview = new OOLogic("awg.preview.enable", true);
				IsPreview.TextOn = "Preview";
				IsPreview.TextOff = "Preview";
				IsPreview.Checked = true;
				PreviewMode = new OOValue(TValueStyle.Preset, "", "awg.preview.mode", "Auto scale");
				PreviewMode.PresetAdd("Auto scale");
				PreviewMode.PresetAdd("Full scale");
				PreviewMode.PresetAdd("Manual scale");
				// Channels 0 and 1 use a millisecond-scale preview window, the others a
				// second-scale one. The Value set afterwards (0.00125 or 1.25) replaces the value
				// given by the default text.
				DisplayRange = new OOValue(TValueStyle.PerDivision, "s", "awg.preview.range", (Channel < 2) ? "1 ms/div" : "1 s/div");
				DisplayRange.MinMax(0.0000001, 86400.0, 0.0000001);
				DisplayRange.Value = ((Channel < 2) ? 0.00125 : 1.25);
				DisplayStart = new OOValue(TValueStyle.Full, "s", "awg.preview.start", "0 s");
				DisplayStart.MinMax(0.0, 86400.0, 0.0000001);
				DisplayStart.Value = 0.0;
				if (Channel < 2)
				{
					// The percent range and offset exist only for channels 0 and 1, so every later
					// use checks them for null.
					DisplayPrcRange = new OOValue(TValueStyle.PerDivision, "%", "awg.preview.prc.range", "200 %");
					DisplayPrcRange.MinMax(1.0, 200.0, 1.0);
					DisplayPrcRange.Value = 200.0;
					DisplayPrcOffset = new OOValue(TValueStyle.Full, "%", "awg.preview.prc.offset", "0 %");
					DisplayPrcOffset.MinMax(-200.0, 200.0, 1.0);
					DisplayPrcOffset.Value = 0.0;
				}
				// Example: channel 0 gives num = |10 - (-10)| = 20 and num2 = 0, so the volt range
				// is 0.1..20 in steps of 0.1 and the offset is 0 with step 1. Channel 2 gives num
				// = 10 and num2 = 10, so the offset starts at 5 with step 0.5.
				double num = Math.Abs(OutputMax - OutputMin);
				double num2 = Math.Abs(OutputMax + OutputMin);
				DisplayVoltRange = new OOValue(TValueStyle.PerDivision, "V", "awg.preview.volt.range", num + " V");
				DisplayVoltRange.MinMax(num / 200.0, num, num / 200.0);
				DisplayVoltRange.Value = num;
				DisplayVoltOffset = new OOValue(TValueStyle.Full, "V", "awg.preview.volt.offset", num2 / 2.0 + " V");
				DisplayVoltOffset.MinMax(OutputMin, OutputMax, num / 20.0);
				DisplayVoltOffset.Value = num2 / 2.0;
				// Timers exist only when a form is passed. Without them OnEventConfig2 calls
				// OnTimerConfig directly and no periodic status tick is attached.
				if (frmAwgs != null)
				{
					tmrCfg = new Timer();
					tmrSts = new Timer();
					tmrCfg.Interval = 100;
					tmrSts.Interval = 500;
				}
				// The background worker is created for every channel; its DoWork and completion
				// handlers are attached further down.
				tmrPlay = new BackgroundWorker();
				tmrPlay.WorkerSupportsCancellation = true;
				Basic = new OOAwgBasic(Channel, DrawStyle);
				Player = new OOAwgPlayer();
				Prefill = new OOAwgPrefill();
				if (Channel < 2)
				{
					Sweep = new OOAwgSweep(Channel, DrawStyle);
					Advanced = new OOAwgMod(Channel, DrawStyle);
				}
				else
				{
					// pwglast holds the seven values of the supply mode not in use: limit,
					// amplitude min, max and value, and offset min, max and value. OnEventConfig1
					// swaps them in when the mode changes. These entries are the defaults, and
					// LoadSettings restores them when the saved array is missing or of another
					// length.
					pwglast = new double[]
					{
						5.0,
						0.0,
						0.75,
						0.2,
						0.0,
						1.0,
						0.3
					};
					// Scratch array for the swap in OnEventConfig1; it receives the previous
					// pwglast before pwglast is overwritten.
					pwglast2 = new double[7];
					PwgMode = new OOValue(TValueStyle.Preset, "", "awg.pwg.mode", "Voltage supply");
					PwgMode.Name = "Output";
					if (DrawStyle != null)
					{
						PwgMode.PresetAdd("Voltage supply");
						PwgMode.PresetAdd("Current supply");
					}
					else
					{
						PwgMode.PresetAdd("Voltage");
						PwgMode.PresetAdd("Current");
					}
					BAdd(PwgMode);
					PwgLimit = new OOValue(TValueStyle.Full, TPresetStep.Step1, "A", "awg.pwg.limit", "200 mA");
					// The upper limit is 1.8 when Utils.AttilaTheHun is set, otherwise 1.5;
					// OnEventConfig1 reapplies the same bound when switching back to voltage mode.
					PwgLimit.MinMax(0.0, Utils.AttilaTheHun ? 1.8 : 1.5, 0.01);
					PwgLimit.Name = "Limit";
					BAdd(PwgLimit);
				}
				// WrrSet indexes this array by Mode.Index, so it holds one entry per available
				// mode. Channels 0 and 1 get three (Basic, Sweep, Advanced); the others get only
				// Basic's.
				wrrs = new OOAwgTWRR[Channel < 2 ? 3 : 1];
				wrrs[0] = Basic.twrr;
				if (wrrs.Length > 1)
				{
					wrrs[1] = Sweep.twrr;
					wrrs[2] = Advanced.twrr;
				}
				iShowFM = true;
				iShowAM = true;
				iShowCarrier = false;
				iShowOutput = true;
				Mode.PresetAdd("Basic");
				if (Channel < 2)
				{
					Mode.PresetAdd("Sweep");
					Mode.PresetAdd("Advanced");
				}
				// Preview settings feed only OnEventConfig2, which rescales and reconfigures.
				// Mode, player, idle, trigger, panel and supply settings go through OnEventConfig,
				// which also reselects the configuration buffer.
				IsPreview.Event += pEventConfig2;
				PreviewMode.Event += pEventConfig2;
				DisplayRange.Event += pEventConfig2;
				DisplayStart.Event += pEventConfig2;
				if (DisplayPrcRange != null)
				{
					DisplayPrcRange.Event += pEventConfig2;
				}
				if (DisplayPrcOffset != null)
				{
					DisplayPrcOffset.Event += pEventConfig2;
				}
				DisplayVoltRange.Event += pEventConfig2;
				DisplayVoltOffset.Event += pEventConfig2;
				Mode.Event += pEventConfig;
				Player.Event += pEventConfig;
				IdleOutput.Event += pEventConfig;
				RepeatTrigger.Event += pEventConfig;
				Basic.EventConfig += pEventConfig;
				if (Channel < 2)
				{
					Advanced.EventConfig += pEventConfig;
					Sweep.EventConfig += pEventConfig;
				}
				if (PwgMode != null)
				{
					PwgMode.Event += pEventConfig;
					PwgLimit.Event += pEventConfig;
				}
				EnableOutput.Event += OnEventEnableOutput;
				// State is read-only; DoEventStatus sets its Text to one of these presets.
				State = new OOValue();
				State.ReadOnly = true;
				State.Name = "State";
				State.LName = State.Name;
				State.PresetAdd("Ready");
				State.PresetAdd("Busy");
				State.PresetAdd("Armed");
				State.PresetAdd("Waiting");
				State.PresetAdd("Config");
				State.PresetAdd("Running");
				State.PresetAdd("Done");
				State.PresetAdd("Stop");
				State.PresetAdd("Error");
				State.PresetAdd("Disabled");
				// Mode is exposed only when Sweep exists, that is on channels 0 and 1; the other
				// channels have the single Basic mode.
				if (Sweep != null)
				{
					BAdd(Mode);
				}
				BAdd(Basic);
				if (Sweep != null)
				{
					BAdd(Sweep);
				}
				if (Advanced != null)
				{
					BAdd(Advanced);
				}
				BAdd(IdleOutput);
				BAdd(RepeatTrigger);
				// These command names are the ones handled in get_Text.
				BAddCmd("Run");
				BAddCmd("Stop");
				BAddCmd("Wait");
				BAddCmd("State");
				if (tmrCfg != null)
				{
					tmrCfg.Tick += OnTimerConfig;
				}
				if (tmrSts != null)
				{
					tmrSts.Tick += OnTimerStatus;
				}
				tmrPlay.DoWork += OnTimerPlay;
				tmrPlay.RunWorkerCompleted += OnPlayerCompleted;
				// The device and master delegates are stored in fields before being added to the
				// static OOControl events.
				pEventDevice = CheckDevice;
				OOControl.EventDevice += pEventDevice;
				pEventMaster = OnEventMaster;
				OOControl.EventMaster += pEventMaster;
				Enabled.Event += OnEventChecked;
				// Initial pass: check the device, apply the configuration, and publish the status
				// from the zeroed status byte (Ready, or Disabled while output is off).
				CheckDevice();
				OnEventConfig();
				DoEventStatus();
				flag = true;
			}
			finally
			{
				// flag becomes true only after every step above has succeeded.
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Turning output on reapplies the configuration. Turning it off stops the channel only
		/// when this control holds its OOControl.MasterAwgs slot and StopAll is not set.
		/// </summary>
		public void OnEventEnableOutput()
		{
			if (EnableOutput.Checked)
			{
				OnEventConfig();
				return;
			}
			if (!OOControl.StopAll && OOControl.MasterAwgs[Channel] == this)
			{
				Stop(true);
			}
		}

		public void DoEventEnabled()
		{
			if (Basic != null)
			{
				Basic.DoEventEnabled();
			}
		}

		/// <summary>
		/// The Basic, Sweep and Advanced panels are enabled only when Mode.Index is 0, 1 or 2
		/// respectively, so at most one is enabled at a time. The config chain then continues and
		/// EventConfigNull is raised after it.
		/// </summary>
		private void OnEventConfig()
		{
			if (Basic != null)
			{
				Basic.Enabled = Mode.Index == 0;
			}
			if (Sweep != null)
			{
				Sweep.Enabled = Mode.Index == 1;
			}
			if (Advanced != null)
			{
				Advanced.Enabled = Mode.Index == 2;
			}
			OnEventConfig1();
			raise_EventConfigNull();
		}

		/// <summary>
		/// Points pcfgawg at the configuration buffer of the panel chosen by Mode; a Mode.Index
		/// outside 0..2 keeps the previous pointer. Returns early if there is no Basic panel or no
		/// buffer. For supply channels it writes the supply mode index at offset 37 and the limit
		/// at offset 41 of that buffer.
		/// </summary>
		private unsafe void OnEventConfig1()
		{
			if (Basic == null)
			{
				return;
			}
			fConfigChanged = true;
			switch (Mode.Index)
			{
				case 0:
					pcfgawg = Basic.pcfgawg;
					break;
				case 1:
					pcfgawg = Sweep.pcfgawg;
					break;
				case 2:
					pcfgawg = Advanced.pcfgawg;
					break;
			}
			if (pcfgawg == null)
			{
				return;
			}
			if (PwgMode != null)
			{
				// The output span follows the supply mode: index 0 gives 0..10, any other index
				// gives 0..1.5. The preview scales below are derived from this span.
				if (PwgMode.Index == 0)
				{
					OutputMin = 0.0;
					OutputMax = 10.0;
				}
				else
				{
					OutputMin = 0.0;
					OutputMax = 1.5;
				}
				*(int*)((byte*)pcfgawg + 37) = PwgMode.Index;
				// PwgLimit.Type records which mode's units are loaded (A for index 0, V for index
				// 1), so a mismatch means the mode just changed. The Array.Copy must run first,
				// because pwglast is then overwritten with the current values. The units and
				// ranges are switched, and pwglast2, the values last stored for the newly chosen
				// mode, is restored.
				if ((PwgMode.Index == 0 && PwgLimit.Type != "A") || (PwgMode.Index == 1 && PwgLimit.Type != "V"))
				{
					Array.Copy(pwglast, pwglast2, 7);
					pwglast[0] = PwgLimit.Value;
					pwglast[1] = Basic.Amplitude.Min.Value;
					pwglast[2] = Basic.Amplitude.Max.Value;
					pwglast[3] = Basic.Amplitude.Value.Value;
					pwglast[4] = Basic.Offset.Min.Value;
					pwglast[5] = Basic.Offset.Max.Value;
					pwglast[6] = Basic.Offset.Value.Value;
					double num3;
					if (PwgMode.Index == 0)
					{
						PwgLimit.Type = "A";
						PwgLimit.MinMax(0.0, Utils.AttilaTheHun ? 1.8 : 1.5, 0.01);
						Basic.Amplitude.Step = TPresetStep.Step1;
						Basic.Amplitude.Type = "V";
						Basic.Amplitude.MinMax(Utils.AttilaTheHun ? (-6.0) : (-4.5), Utils.AttilaTheHun ? 6.0 : 4.5, 0.05);
						Basic.Offset.Step = TPresetStep.Step1;
						Basic.Offset.Type = "V";
						Basic.Offset.MinMax(0.0, (double)(Utils.AttilaTheHun ? 12 : 9), 0.1);
					}
					else
					{
						PwgLimit.Type = "V";
						PwgLimit.MinMax(0.0, (double)(Utils.AttilaTheHun ? 12 : 9), 0.1);
						Basic.Amplitude.Step = TPresetStep.Step1;
						Basic.Amplitude.Type = "A";
						Basic.Amplitude.MinMax(Utils.AttilaTheHun ? (-1.0) : (-0.75), Utils.AttilaTheHun ? 1.0 : 0.75, 0.01);
						Basic.Offset.Step = TPresetStep.Step1;
						Basic.Offset.Type = "A";
						Basic.Offset.MinMax(0.0, Utils.AttilaTheHun ? 1.8 : 1.5, 0.01);
					}
					PwgLimit.Value = pwglast2[0];
					Basic.Amplitude.Min.Value = pwglast2[1];
					Basic.Amplitude.Max.Value = pwglast2[2];
					Basic.Amplitude.Value.Value = pwglast2[3];
					Basic.Offset.Min.Value = pwglast2[4];
					Basic.Offset.Max.Value = pwglast2[5];
					Basic.Offset.Value.Value = pwglast2[6];
					// Example: with a 0..1.5 span, num3 = 1.5, so the range becomes 0.0075..1.5
					// and is set to 1.5, and the offset steps by 0.075 and is set to 0.75. With a
					// 0..10 span they become 0.05..10, 10 and 5.
					num3 = OutputMax - OutputMin;
					DisplayVoltRange.Type = ((PwgMode.Index == 0) ? "V" : "A");
					DisplayVoltOffset.Type = ((PwgMode.Index == 0) ? "V" : "A");
					DisplayVoltRange.MinMax(num3 / 200.0, num3, num3 / 200.0);
					DisplayVoltOffset.MinMax(OutputMin, OutputMax, num3 / 20.0);
					DisplayVoltRange.Value = DisplayVoltRange.Max;
					DisplayVoltOffset.Value = num3 / 2.0;
				}
				*(double*)((byte*)pcfgawg + 41) = PwgLimit.Value;
			}
			// A selected channel claims its MasterAwgs slot only if the slot is empty, notifies
			// the other controls, then refreshes the preview.
			if (Enabled.Checked)
			{
				if (OOControl.MasterAwgs[Channel] == null)
				{
					OOControl.MasterAwgs[Channel] = this;
					OOControl.DoEventMaster(this);
				}
				OnEventConfig2();
			}
		}

		/// <summary>
		/// Runs only for a selected channel with a configuration buffer, and raises EventConfigZero
		/// first. PreviewMode 0 is auto, 1 full and 2 manual. The volt scales are editable only in
		/// manual, the time scales in full or manual, and the percent scales only in manual with a
		/// non-Basic mode.
		/// </summary>
		private unsafe void OnEventConfig2()
		{
			if (!Enabled.Checked || pcfgawg == null)
			{
				return;
			}
			raise_EventConfigZero();
			if (DisplayPrcRange != null)
			{
				DisplayPrcRange.Enabled = PreviewMode.Index == 2 && Mode.Index != 0;
			}
			if (DisplayPrcOffset != null)
			{
				DisplayPrcOffset.Enabled = PreviewMode.Index == 2 && Mode.Index != 0;
			}
			DisplayVoltRange.Enabled = PreviewMode.Index == 2;
			DisplayVoltOffset.Enabled = PreviewMode.Index == 2;
			DisplayRange.Enabled = PreviewMode.Index != 0;
			DisplayStart.Enabled = PreviewMode.Index != 0;
			// Auto mode sets the window only when there is no master or this channel is the
			// master. It starts at 0 and spans the value at offset 25 if nonzero, else one period
			// of MinFreq(true). The value at offset 9 is added if nonzero, then the result is
			// rounded by Utils.Find125Time. Example: MinFreq 1000 with both fields zero gives
			// 0.001 before rounding.
			if (PreviewMode.Index == 0)
			{
				if (Master < 0 || Master == Channel)
				{
					DisplayStart.Value = 0.0;
					double num = 1.0 / MinFreq(true);
					if (*(double*)((byte*)pcfgawg + 25) != 0.0)
					{
						num = *(double*)((byte*)pcfgawg + 25);
					}
					if (*(double*)((byte*)pcfgawg + 9) != 0.0)
					{
						num += *(double*)((byte*)pcfgawg + 9);
					}
					DisplayRange.Value = Utils.Find125Time(num);
				}
			}
			if (PreviewMode.Index == 0)
			{
				// num2 and num3 start at -1000 and 1000. Each block flagged at offset 167 or 114
				// raises num2 to its center plus |span| and lowers num3 to its center minus
				// |span|. Example: one block with center 0 and span 0.5 gives 0.5 and -0.5, so the
				// range is Find125(50) and the offset 0. With no flagged block num2 < num3 and
				// both percent values stay unchanged.
				if (DisplayPrcRange != null && DisplayPrcOffset != null)
				{
					double num2 = -1000.0;
					double num3 = 1000.0;
					if (*(int*)((byte*)pcfgawg + 167) != 0)
					{
						num2 = Math.Max(num2, *(double*)((byte*)pcfgawg + 180) + Math.Abs(*(double*)((byte*)pcfgawg + 188)));
						num3 = Math.Min(num3, *(double*)((byte*)pcfgawg + 180) - Math.Abs(*(double*)((byte*)pcfgawg + 188)));
					}
					if (*(int*)((byte*)pcfgawg + 114) != 0)
					{
						num2 = Math.Max(num2, *(double*)((byte*)pcfgawg + 127) + Math.Abs(*(double*)((byte*)pcfgawg + 135)));
						num3 = Math.Min(num3, *(double*)((byte*)pcfgawg + 127) - Math.Abs(*(double*)((byte*)pcfgawg + 135)));
					}
					if (num2 >= num3)
					{
						DisplayPrcRange.Value = Utils.Find125(Math.Max(1.0, 100.0 * (num2 - num3) / 2.0));
						DisplayPrcOffset.Value = -100.0 * (num2 + num3) / 2.0;
					}
				}
				// The volt range is twice |value at offset 82|, centered on the value at 74. When
				// the byte at 65 is 0, it instead uses twice the value at offset 225 of
				// OOControl.instinfo, centered on 0. A block flagged at 167 widens it by 1 +
				// |value at 188| + |value at 180|. Example: 2 at offset 82 with no flag gives
				// Find125(4).
				double num4 = Math.Abs(*(double*)((byte*)pcfgawg + 82) * 2.0);
				double value = *(double*)((byte*)pcfgawg + 74);
				if (*((byte*)pcfgawg + 65) == 0)
				{
					num4 = *(double*)((byte*)OOControl.instinfo + 225) * 2.0;
					value = 0.0;
				}
				if (*(int*)((byte*)pcfgawg + 167) != 0)
				{
					num4 *= 1.0 + Math.Abs(*(double*)((byte*)pcfgawg + 188)) + Math.Abs(*(double*)((byte*)pcfgawg + 180));
				}
				DisplayVoltRange.Value = Utils.Find125(1.0 * num4);
				DisplayVoltOffset.Value = value;
			}
			else if (PreviewMode.Index == 1)
			{
				// Full scale puts every preview control at its maximum span with a centered
				// offset.
				if (DisplayPrcRange != null)
				{
					DisplayPrcRange.Value = DisplayPrcRange.Max;
				}
				if (DisplayPrcOffset != null)
				{
					DisplayPrcOffset.Value = 0.0;
				}
				DisplayVoltRange.Value = DisplayVoltRange.Max;
				DisplayVoltOffset.Value = (DisplayVoltOffset.Max + DisplayVoltOffset.Min) / 2.0;
			}
			*(double*)((byte*)pdatawg + 8) = DisplayRange.Value;
			*(double*)((byte*)pdatawg + 16) = DisplayStart.Value;
			// The timer is started, not reset, so changes arriving before its tick are all handled
			// by the single DoConfig in OnTimerConfig. Without a form there is no timer and the
			// configuration is applied immediately.
			if (tmrCfg != null)
			{
				tmrCfg.Start();
				return;
			}
			OnTimerConfig(null, null);
		}

		/// <summary>
		/// Stopping the timer first makes each tick one-shot; the next change must start it again.
		/// </summary>
		private void OnTimerConfig(object o, EventArgs e)
		{
			if (tmrCfg != null)
			{
				tmrCfg.Stop();
			}
			DoConfig();
		}

		/// <summary>
		/// Claims the channel's master slot, notifying the others only if the slot changed hands,
		/// then flips Running; switching to running also turns output on. Any pending timed config
		/// is cancelled and DoConfig runs now. When the flip stops the channel, the status byte
		/// becomes 10, shown as Stop.
		/// </summary>
		public unsafe void Start()
		{
			if (OOControl.StopAll)
			{
				return;
			}
			bool flag = OOControl.MasterAwgs[Channel] != this;
			OOControl.MasterAwgs[Channel] = this;
			if (flag)
			{
				OOControl.DoEventMaster(this);
			}
			Running = !Running;
			if (Running)
			{
				EnableOutput.Checked = true;
			}
			fConfigChanged = true;
			if (tmrCfg != null)
			{
				tmrCfg.Stop();
			}
			DoConfig();
			if (!Running)
			{
				*(sbyte*)((byte*)pstsawg + 8) = 10;
				DoEventStatus();
			}
		}

		/// <summary>
		/// Same as Start except that Running is always set to true instead of flipped.
		/// </summary>
		public void Run()
		{
			if (OOControl.StopAll)
			{
				return;
			}
			bool flag = OOControl.MasterAwgs[Channel] != this;
			OOControl.MasterAwgs[Channel] = this;
			if (flag)
			{
				OOControl.DoEventMaster(this);
			}
			EnableOutput.Checked = true;
			Running = true;
			fConfigChanged = true;
			if (tmrCfg != null)
			{
				tmrCfg.Stop();
			}
			DoConfig();
		}

		/// <summary>
		/// Does nothing while StopAll is set. Only a stop with fUserInput true takes the master
		/// slot and writes status code 10 (Stop). Either kind reconfigures with Running false and
		/// republishes the status.
		/// </summary>
		public unsafe void Stop([MarshalAs(UnmanagedType.U1)] bool fUserInput)
		{
			if (OOControl.StopAll)
			{
				return;
			}
			if (fUserInput)
			{
				bool flag = OOControl.MasterAwgs[Channel] != this;
				OOControl.MasterAwgs[Channel] = this;
				if (flag)
				{
					OOControl.DoEventMaster(this);
				}
			}
			Running = false;
			fConfigChanged = true;
			if (tmrCfg != null)
			{
				tmrCfg.Stop();
			}
			DoConfig();
			if (fUserInput)
			{
				*(sbyte*)((byte*)pstsawg + 8) = 10;
			}
			DoEventStatus();
		}

		/// <summary>
		/// Any status other than 9 (Busy) shows Disabled while output is off. Otherwise codes 3 and
		/// 6 both show Running, and codes 5, 8 and any code above 10 show Error. EventStatus is
		/// raised after State is updated.
		/// </summary>
		public unsafe void DoEventStatus()
		{
			if (*((byte*)pstsawg + 8) != 9 && !EnableOutput.Checked)
			{
				State.Text = "Disabled";
			}
			else
			{
				switch (*((byte*)pstsawg + 8))
				{
					case 0:
						State.Text = "Ready";
						break;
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
					case 5:
					case 8:
						State.Text = "Error";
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
					default:
						State.Text = "Error";
						break;
				}
			}
			raise_EventStatus();
		}

		/// <summary>
		/// Each Show setter acts only on an actual change and then redraws the preview through
		/// OnEventConfig2; the other three follow the same pattern.
		/// </summary>
		public bool ShowFM
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return iShowFM;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (iShowFM == value)
				{
					return;
				}
				iShowFM = value;
				OnEventConfig2();
			}
		}

		public bool ShowAM
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return iShowAM;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (iShowAM == value)
				{
					return;
				}
				iShowAM = value;
				OnEventConfig2();
			}
		}

		public bool ShowCarrier
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return iShowCarrier;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (iShowCarrier == value)
				{
					return;
				}
				iShowCarrier = value;
				OnEventConfig2();
			}
		}

		public bool ShowOutput
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return iShowOutput;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (iShowOutput == value)
				{
					return;
				}
				iShowOutput = value;
				OnEventConfig2();
			}
		}

		/// <summary>
		/// All keys are szKey plus a suffix. Supply and percent keys are written only on channels
		/// that have those controls. Mode and the selection flag are written after the panels.
		/// </summary>
		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			Utils.frmLoader.AddLog("  channel " + szPin + " ");
			if (PwgMode != null)
			{
				PwgMode.SaveSettings(cfg, szKey + ".pwg.mode");
			}
			if (PwgLimit != null)
			{
				PwgLimit.SaveSettings(cfg, szKey + ".pwg.limit");
			}
			if (pwglast != null)
			{
				cfg.SetArray(szKey + ".pwg.othermode", pwglast);
			}
			PreviewMode.SaveSettings(cfg, szKey + ".preview.mode");
			DisplayRange.SaveSettings(cfg, szKey + ".preview.range");
			DisplayStart.SaveSettings(cfg, szKey + ".preview.start");
			if (DisplayPrcRange != null)
			{
				DisplayPrcRange.SaveSettings(cfg, szKey + ".preview.prc.range");
			}
			if (DisplayPrcOffset != null)
			{
				DisplayPrcOffset.SaveSettings(cfg, szKey + ".preview.prc.offset");
			}
			DisplayVoltRange.SaveSettings(cfg, szKey + ".preview.volt.range");
			DisplayVoltOffset.SaveSettings(cfg, szKey + ".preview.volt.offset");
			IsPreview.SaveSettings(cfg, szKey + ".preview.enable");
			cfg.Set(szKey + ".preview.carrier", ShowCarrier);
			cfg.Set(szKey + ".preview.am", ShowAM);
			cfg.Set(szKey + ".preview.fm", ShowFM);
			cfg.Set(szKey + ".preview.output", ShowOutput);
			IdleOutput.SaveSettings(cfg, szKey + ".idleoutput");
			RepeatTrigger.SaveSettings(cfg, szKey + ".repeattrigger");
			if (Player != null)
			{
				Player.SaveSettings(cfg, szKey);
			}
			if (Sweep != null)
			{
				Sweep.SaveSettings(cfg, szKey);
			}
			Basic.SaveSettings(cfg, szKey);
			if (Advanced != null)
			{
				Advanced.SaveSettings(cfg, szKey);
			}
			if (Prefill != null)
			{
				Prefill.SaveSettings(cfg, szKey);
			}
			Mode.SaveSettings(cfg, szKey + ".mode");
			cfg.Set(szKey + ".selected", Enabled.Checked);
			Utils.frmLoader.AddLog("." + Environment.NewLine);
		}

		public override void SaveSettings(AppSettings cfg)
		{
			SaveSettings(cfg, "awg" + Channel);
		}

		/// <summary>
		/// PwgMode is loaded before pwglast and PwgLimit. The panels load before Mode, which
		/// chooses between them. Enabled comes last; through its event and the Selected setter it
		/// can claim or release the master slot.
		/// </summary>
		public void LoadSettings(AppSettings cfg, string szKey, [MarshalAs(UnmanagedType.U1)] bool fselected)
		{
			Utils.frmLoader.AddLog("  channel " + szPin + " ");
			if (PwgMode != null)
			{
				PwgMode.LoadSettings(cfg, szKey + ".pwg.mode");
			}
			if (pwglast != null)
			{
				double[] arrayDouble = cfg.GetArrayDouble(szKey + ".pwg.othermode");
				// The saved array is used only if it has exactly as many entries as pwglast
				// (seven); otherwise the constructor defaults are restored.
				if (arrayDouble != null && arrayDouble.Length == pwglast.Length)
				{
					Array.Copy(arrayDouble, pwglast, pwglast.Length);
				}
				else
				{
					pwglast[0] = 5.0;
					pwglast[1] = 0.0;
					pwglast[2] = 0.75;
					pwglast[3] = 0.2;
					pwglast[4] = 0.0;
					pwglast[5] = 1.0;
					pwglast[6] = 0.3;
				}
			}
			if (PwgLimit != null)
			{
				PwgLimit.LoadSettings(cfg, szKey + ".pwg.limit");
			}
			PreviewMode.LoadSettings(cfg, szKey + ".preview.mode");
			DisplayRange.LoadSettings(cfg, szKey + ".preview.range");
			DisplayStart.LoadSettings(cfg, szKey + ".preview.start");
			if (DisplayPrcRange != null)
			{
				DisplayPrcRange.LoadSettings(cfg, szKey + ".preview.prc.range");
			}
			if (DisplayPrcOffset != null)
			{
				DisplayPrcOffset.LoadSettings(cfg, szKey + ".preview.prc.offset");
			}
			DisplayVoltRange.LoadSettings(cfg, szKey + ".preview.volt.range");
			DisplayVoltOffset.LoadSettings(cfg, szKey + ".preview.volt.offset");
			IsPreview.LoadSettings(cfg, szKey + ".preview.enable");
			ShowCarrier = cfg.Get(szKey + ".preview.carrier", false);
			ShowAM = cfg.Get(szKey + ".preview.am", true);
			ShowFM = cfg.Get(szKey + ".preview.fm", true);
			ShowOutput = cfg.Get(szKey + ".preview.output", true);
			IdleOutput.LoadSettings(cfg, szKey + ".idleoutput");
			RepeatTrigger.LoadSettings(cfg, szKey + ".repeattrigger");
			if (Player != null)
			{
				Player.LoadSettings(cfg, szKey);
			}
			if (Sweep != null)
			{
				Sweep.LoadSettings(cfg, szKey);
			}
			Basic.LoadSettings(cfg, szKey);
			if (Advanced != null)
			{
				Advanced.LoadSettings(cfg, szKey);
			}
			if (Prefill != null)
			{
				Prefill.LoadSettings(cfg, szKey);
			}
			Mode.LoadSettings(cfg, szKey + ".mode");
			if (fselected)
			{
				// When the key is missing, channel 0 defaults to selected and every other channel
				// to not selected.
				Enabled.Checked = cfg.Get(szKey + ".selected", Channel == 0);
			}
			Utils.frmLoader.AddLog("." + Environment.NewLine);
		}

		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			LoadSettings(cfg, szKey, true);
		}

		public override void LoadSettings(AppSettings cfg)
		{
			LoadSettings(cfg, "awg" + Channel);
		}

		/// <summary>
		/// A negative master means none. A channel other than the master is a slave, so
		/// RepeatTrigger stays editable only on the master or when there is none. Every wrr entry
		/// gets the slave flag, and OnEventConfig1 then reapplies the configuration.
		/// </summary>
		public void SlaveAuto(int master, [MarshalAs(UnmanagedType.U1)] bool fAuto)
		{
			Master = master;
			RepeatTrigger.Enabled = Master < 0 || Master == Channel;
			for (int num = 0; num != wrrs.Length; num++)
			{
				wrrs[num].SlaveAuto(Master >= 0 && Master != Channel, fAuto);
			}
			OnEventConfig1();
		}

		/// <summary>
		/// Mode.Index selects the entry; channels 2 and up have one entry, matching their single
		/// Basic mode.
		/// </summary>
		public void WrrSet(string szt, double w, double r, int n)
		{
			wrrs[Mode.Index].Set(szt, w, r, n);
		}

		/// <summary>
		/// Ignores master changes this control announced itself; any other change refreshes the
		/// status through OnTimerStatus.
		/// </summary>
		public void OnEventMaster(object o)
		{
			if (o == this)
			{
				return;
			}
			OnTimerStatus(this, null);
		}

		/// <summary>
		/// Returns the lowest frequency among the value at offset 66 and the values of the blocks
		/// flagged at 114 and 167; with no buffer it returns 0. If the code byte before a value is
		/// 31 it is divided by 64, and if it is 6 with fprev it is divided by 16. A code of 0 at
		/// offset 65 uses Basic.Frequency.Max.Max, inverted when not in Hz. Example: 1000 with code
		/// 31 gives 15.625.
		/// </summary>
		public unsafe double MinFreq([MarshalAs(UnmanagedType.U1)] bool fprev)
		{
			if (pcfgawg == null)
			{
				return 0.0;
			}
			int num = 64;
			double num2 = *(double*)((byte*)pcfgawg + 66);
			if (fprev && *((byte*)pcfgawg + 65) == 6)
			{
				num2 /= 16.0;
			}
			if (*((byte*)pcfgawg + 65) == 31)
			{
				num2 /= (double)num;
			}
			if (*((byte*)pcfgawg + 65) == 0)
			{
				num2 = Basic.Frequency.Max.Max;
				if (Basic.Frequency.Value.Type != "Hz")
				{
					num2 = 1.0 / num2;
				}
			}
			if (*(int*)((byte*)pcfgawg + 114) != 0)
			{
				double num3 = *(double*)((byte*)pcfgawg + 119);
				if (fprev && *((byte*)pcfgawg + 118) == 6)
				{
					num3 /= 16.0;
				}
				if (*((byte*)pcfgawg + 118) == 31)
				{
					num3 /= (double)num;
				}
				if (num3 < num2)
				{
					num2 = num3;
				}
			}
			if (*(int*)((byte*)pcfgawg + 167) != 0)
			{
				double num4 = *(double*)((byte*)pcfgawg + 172);
				if (fprev && *((byte*)pcfgawg + 171) == 6)
				{
					num4 /= 16.0;
				}
				if (*((byte*)pcfgawg + 171) == 31)
				{
					num4 /= (double)num;
				}
				if (*(int*)((byte*)pcfgawg + 167) != 0 && num4 < num2)
				{
					num2 = num4;
				}
			}
			return num2;
		}

		/// <summary>
		/// Goes through Selected so the Mode.Enabled rule and the master-slot handling apply.
		/// </summary>
		public void OnEventChecked()
		{
			Selected = Enabled.Checked;
		}

		/// <summary>
		/// A disabled Mode forces false. If the value differs, the setter only changes
		/// Enabled.Checked; that fires OnEventChecked, which re-enters here with equal values. On
		/// that pass it frees the slot with Module1.FDinstAwgCfg(1, Channel, 0, 0) or claims an
		/// empty one, then raises EventSelected and reapplies the configuration.
		/// </summary>
		public bool Selected
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Enabled.Checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (!Mode.Enabled)
				{
					value = false;
				}
				if (value != Enabled.Checked)
				{
					Enabled.Checked = value;
					return;
				}
				if (!Selected && OOControl.MasterAwgs[Channel] == this)
				{
					Module1.FDinstAwgCfg((byte)1, (uint)Channel, 0u, 0);
					OOControl.MasterAwgs[Channel] = null;
					OOControl.DoEventMaster(this);
				}
				else if (Selected && OOControl.MasterAwgs[Channel] == null)
				{
					OOControl.MasterAwgs[Channel] = this;
					OOControl.DoEventMaster(this);
				}
				raise_EventSelected();
				OnEventConfig1();
			}
		}

		/// <summary>
		/// Commands act only when wrk.Execute is set. Wait polls status every millisecond until
		/// Running clears or wrk.Cancel is set. State refreshes and returns State.Text, and every
		/// other path returns "1".
		/// </summary>
		public override string get_Text(string sz)
		{
			
				if (SzEq(sz, "Run"))
				{
					if (wrk.Execute)
					{
						Run();
					}
				}
				else if (SzEq(sz, "Stop"))
				{
					if (wrk.Execute)
					{
						Stop(true);
					}
				}
				else if (SzEq(sz, "Wait"))
				{
					if (wrk.Execute)
					{
						while (!wrk.Cancel && Running)
						{
							OnTimerStatus(null, null);
							Thread.Sleep(1);
						}
					}
				}
				else if (SzEq(sz, "State"))
				{
					if (wrk.Execute)
					{
						OnTimerStatus(null, null);
					}
					return State.Text;
				}
				return "1";
			
		}

		/// <summary>
		/// The return inside try still runs the finally, so base.Dispose(true) follows
		/// ReleaseResources even when it throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
		{
			if (isDisposing)
			{
				try
				{
					ReleaseResources();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		/// <summary>
		/// Accessors are synchronized. Each raise method copies its handler to a local first so a
		/// concurrent remove cannot null it between the check and the call; the five events below
		/// follow the same pattern.
		/// </summary>
		public event SimpleEvent EventSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				selectedHandler = (SimpleEvent)Delegate.Combine(selectedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				selectedHandler = (SimpleEvent)Delegate.Remove(selectedHandler, value);
			}
		}

		protected void raise_EventSelected()
		{
			SimpleEvent simpleEvent = selectedHandler;
			if (simpleEvent != null)
			{
				simpleEvent();
			}
		}

		public event SimpleEvent EventStatus
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				statusHandler = (SimpleEvent)Delegate.Combine(statusHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				statusHandler = (SimpleEvent)Delegate.Remove(statusHandler, value);
			}
		}

		protected void raise_EventStatus()
		{
			SimpleEvent simpleEvent = statusHandler;
			if (simpleEvent != null)
			{
				simpleEvent();
			}
		}

		public event SimpleEvent EventConfig
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				configHandler = (SimpleEvent)Delegate.Combine(configHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				configHandler = (SimpleEvent)Delegate.Remove(configHandler, value);
			}
		}

		protected void raise_EventConfig()
		{
			SimpleEvent simpleEvent = configHandler;
			if (simpleEvent != null)
			{
				simpleEvent();
			}
		}

		public event SimpleEvent EventConfigNull
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				configNullHandler = (SimpleEvent)Delegate.Combine(configNullHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				configNullHandler = (SimpleEvent)Delegate.Remove(configNullHandler, value);
			}
		}

		protected void raise_EventConfigNull()
		{
			SimpleEvent simpleEvent = configNullHandler;
			if (simpleEvent != null)
			{
				simpleEvent();
			}
		}

		public event SimpleEvent EventPlot
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				plotHandler = (SimpleEvent)Delegate.Combine(plotHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				plotHandler = (SimpleEvent)Delegate.Remove(plotHandler, value);
			}
		}

		protected void raise_EventPlot()
		{
			SimpleEvent simpleEvent = plotHandler;
			if (simpleEvent != null)
			{
				simpleEvent();
			}
		}

		public event SimpleEvent EventConfigZero
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				configZeroHandler = (SimpleEvent)Delegate.Combine(configZeroHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				configZeroHandler = (SimpleEvent)Delegate.Remove(configZeroHandler, value);
			}
		}

		protected void raise_EventConfigZero()
		{
			SimpleEvent simpleEvent = configZeroHandler;
			if (simpleEvent != null)
			{
				simpleEvent();
			}
		}

		private SimpleEvent selectedHandler;

		private SimpleEvent statusHandler;

		private SimpleEvent configHandler;

		private SimpleEvent configNullHandler;

		private SimpleEvent plotHandler;

		private SimpleEvent configZeroHandler;

		public OOAwgBasic Basic;

		public OOAwgSweep Sweep;

		public OOAwgMod Advanced;

		public int Channel;

		public _DATAWG* pdatawg;

		/// <summary>
		/// Not allocated by this class: OnEventConfig1 points it at the chosen panel's buffer, and
		/// it stays null until a panel supplies one.
		/// </summary>
		public _CFGAWG* pcfgawg;

		/// <summary>
		/// Byte 8 holds the status code read by DoEventStatus; Start and Stop write 10 into it.
		/// </summary>
		public _STSAWG* pstsawg;

		public bool Running;

		public string Status;

		public OOAwgPrefill Prefill;

		public OODrawStyle DrawStyle;

		public OODraw DrawBack;

		public OODraw DrawAxis;

		public OODraw DrawText;

		public OODraw DrawCarrier;

		public OODraw DrawAM;

		public OODraw DrawFM;

		public OODraw DrawOutput;

		private bool iShowFM;

		private bool iShowAM;

		private bool iShowCarrier;

		private bool iShowOutput;

		public OOLogic Enabled;

		public OOLogic EnableOutput;

		public OOValue DisplayRange;

		public OOValue DisplayStart;

		public OOLogic IsPreview;

		public OOValue PreviewMode;

		public OOValue IdleOutput;

		public OOValue RepeatTrigger;

		public OOValue DisplayPrcRange;

		public OOValue DisplayPrcOffset;

		public OOValue DisplayVoltRange;

		public OOValue DisplayVoltOffset;

		public OOValue PwgMode;

		public OOValue PwgLimit;

		public int RamBasic;

		public int RamMod;

		public OOAwgPlayer Player;

		private SimpleEvent pEventConfig;

		private SimpleEvent pEventConfig2;

		private Timer tmrCfg;

		private BackgroundWorker tmrPlay;

		/// <summary>
		/// Set to true before every reconfiguration path: OnEventConfig1, Start, Run and Stop.
		/// </summary>
		private bool fConfigChanged;

		public Form frmAwgs;

		public Control ucAwg;

		/// <summary>
		/// Set per channel in the constructor: 7 for channel 0, 8 for channel 1, 9 for channel 2
		/// and 10 otherwise.
		/// </summary>
		public byte trigsrcMy;

		public OOAwgTWRR[] wrrs;

		/// <summary>
		/// Written by SlaveAuto; a negative value means no master.
		/// </summary>
		public int Master;

		public string szPin;

		public double OutputMax;

		public double OutputMin;

		public bool OutputNegate;

		private SimpleEvent pEventDevice;

		private SimpleEventObject pEventMaster;

		public OOValue Mode;

		public OOValue State;

		public Timer tmrSts;

		public OOBatWrk wrk;

		private unsafe _PLAYAWG* play;

		public double[] pwglast;

		public double[] pwglast2;

		private int playerpos;

		private double sPlayFreqMin;

		private double sPlayFreqMax;

		public int PlayerBufferUsage;

		public int PlayerBufferSize;

		public double PlayerBufferTotal;

		public int PlayerBufferCount;

		public int PlayerBufferMin;

		public string PlayerError;
	}
}
