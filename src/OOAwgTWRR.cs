/*
 * Groups the run settings of one AWG mode: trigger source, wait time, run time and repeat count,
 * each an OOValue whose key is built from the mode name. A change to any of them goes to OnEvent.
 * OnEvent snaps tiny times to 0, decides which controls are enabled from Slave, AutoRun and sweep
 * mode, and raises Event. SlaveAuto sets the same enabled states from outside without raising
 * Event.
 */
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public partial class OOAwgTWRR : OOBat
	{
		public event SimpleEvent Event;

		public OOValue TrigSource;
		public OOValue DelayTime;	// Wait
		public OOValue RunTime;
		public OOValue Replay;	// Cycles
		public bool Slave;
		public bool AutoRun;
		public byte trigsrc;
		bool fsweep;

		protected void raise_Event()
		{
			// The delegate is copied first so that the null check and the call see the same value.
			SimpleEvent e = Event;
			if (e != null)
				e();
		}

		public unsafe OOAwgTWRR(string szMode)
		{
			bool fHand = true;
			try 
			{
				trigsrc = 0;
				Name = "RunMode";

				TrigSource = new OOValue(TValueStyle.Preset, "", "awg." + szMode + ".trigger", OOControl.szTSNone);
				TrigSource.Name = "Trigger";
				DelayTime = new OOValue(TValueStyle.Full, "s", "awg." + szMode + ".wait", "0 s");
				DelayTime.Name = "Wait";
				DelayTime.LName = DelayTime.Name;
				DelayTime.SpecialValue = 0;
				DelayTime.SpecialText = "none";
				// Wait and run both range from 0 to 86400 s, one day, with the last two bounds
				// derived from the device's minAwgFreq; 0 shows as none or continuous.
				DelayTime.MinMax(0, 86400, 2.0 / OOControl.instinfo->minAwgFreq,
					1.0 / OOControl.instinfo->minAwgFreq);
				RunTime = new OOValue(TValueStyle.Full, "s", "awg." + szMode + ".run", "continuous");
				RunTime.Name = "Run";
				RunTime.LName = RunTime.Name;
				RunTime.SpecialValue = 0;
				RunTime.SpecialText = "continuous";
				RunTime.MinMax(0, 86400, 2.0 / OOControl.instinfo->minAwgFreq,
					1.0 / OOControl.instinfo->minAwgFreq);
				Replay = new OOValue(TValueStyle.Full, "", "awg." + szMode + ".repeat", "infinite");
				Replay.Name = "Repeat";
				Replay.LName = Replay.Name;
				Replay.Precision = 1;
				Replay.SpecialValue = 0;
				Replay.SpecialText = "infinite";
				// Repeat runs from 0, shown as infinite, up to 30000.
				Replay.MinMax(0, 30000, 1);
				fsweep = (szMode == "sweep");

				TrigSource.EnableLoad = true;
				DelayTime.EnableLoad = true;
				RunTime.EnableLoad = true;
				Replay.EnableLoad = true;

				DelayTime.Event += new SimpleEvent(OnEvent);
				RunTime.Event += new SimpleEvent(OnEvent);
				Replay.Event += new SimpleEvent(OnEvent);
				TrigSource.Event += new SimpleEvent(OnEvent);

				BAdd(TrigSource);
				BAdd(DelayTime);
				BAdd(RunTime);
				BAdd(Replay);

				// The trigger presets are filled before OnEvent reads TrigSource.Text.
				OnEventDevice();

				OnEvent();

				fHand = false;
			}
			finally
			{
				if (fHand)
					base.Dispose(true);
			}
		}

		public unsafe void OnEventDevice()
		{
			if (OOControl.instinfo->fGen != 0)
			{
				// The current text is kept and assigned again after the preset list is rebuilt.
				string s = TrigSource.Text;
				TrigSource.PresetClear();
				TrigSource.PresetAdd(OOControl.szTSNone);
				TrigSource.PresetAddTriggers(0);
				TrigSource.Text = s;
			};

		}

		private void OnEvent()
		{
			trigsrc = OOControl.TrigSrcFromText(TrigSource.Text);
			if (trigsrc == 0)
				trigsrc = 0;	// do noting
			// Wait and run times below DelayTime.Small become 0, their special value.
			if (DelayTime.Value < DelayTime.Small)
				DelayTime.Value = 0;
			if (RunTime.Value < DelayTime.Small)
				RunTime.Value = 0;

			DelayTime.Enabled = !Slave;
			// Run time is locked for a slave, in auto run and in sweep mode. Replay is enabled
			// only when RunTime is not 0 (continuous).
			RunTime.Enabled = !Slave && !AutoRun && !fsweep;

			Replay.Enabled = !Slave && RunTime.Value != 0;
			// Raised last so listeners see the updated trigsrc and enabled states.
			raise_Event();
		}

		public void SlaveAuto(
		[MarshalAs(UnmanagedType.U1)]
			bool idxMaster,
			[MarshalAs(UnmanagedType.U1)]
			bool fAuto)
		{
			// idxMaster sets Slave. Unlike OnEvent, this also enables or disables TrigSource and
			// raises no Event.
			Slave = idxMaster;
			AutoRun = fAuto;
			TrigSource.Enabled = !Slave;
			DelayTime.Enabled = !Slave;
			RunTime.Enabled = !Slave && !AutoRun && !fsweep;
			Replay.Enabled = !Slave && RunTime.Value != 0;

		}

		public void Set(string szt, double w, double r, int n)
		{
			TrigSource.Text = szt;
			DelayTime.Value = w;
			RunTime.Value = r;
			Replay.Value = n;
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			// szKey is used as given, with each suffix appended directly.
			TrigSource.SaveSettings(cfg, szKey + "trig");
			DelayTime.SaveSettings(cfg, szKey + "wait");
			RunTime.SaveSettings(cfg, szKey + "run");
			Replay.SaveSettings(cfg, szKey + "repeat");
		}

		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			TrigSource.LoadSettings(cfg, szKey + "trig");
			DelayTime.LoadSettings(cfg, szKey + "wait");
			RunTime.LoadSettings(cfg, szKey + "run");
			Replay.LoadSettings(cfg, szKey + "repeat");
		}

		/// <summary>
		/// Disposes the four values this object built.
		/// </summary>
		void DisposeManaged()
		{
			if (TrigSource != null)
				TrigSource.Dispose();
			if (DelayTime != null)
				DelayTime.Dispose();
			if (RunTime != null)
				RunTime.Dispose();
			if (Replay != null)
				Replay.Dispose();
			// Drops all subscribers.
			Event = null;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a)
		{
			if (a == true)
			{
				try
				{
					DisposeManaged();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
