/*
 * Holds the scan mode as a three-entry preset (Repeat, Shift, Screen) and mirrors it into the
 * configuration block reached through pDatCfg. The constructor subscribes Update to the time base
 * and to the MinimalScan threshold, so a change to either recomputes Enabled. SetDatCfg first
 * loads Index from the block and then calls Update, which writes Enabled and Index back when a
 * block is present and fMyCfgCur is false.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class OOScopeValueAcqMode : OOScopeValue
	{
		/// <summary>
		/// These positions match the order of the rgPreset.Add calls below, so the two must stay in
		/// step.
		/// </summary>
		public static int IndexRepeat = 0;
		public static int IndexShift = 1;
		public static int IndexScreen = 2;

		public OOValue MinimalScan;

		protected OOScopeValueTimeBase ValueTimeBase;
		protected OOScopeValueTimePosition TimePosition;

		public OOScopeValueAcqMode(OOScopeValueTimeBase ValueTimeBase, OOScopeValueTimePosition TimePosition)
			: base(TValueStyle.Preset, "")
		{
			this.ValueTimeBase = ValueTimeBase;
			this.TimePosition = TimePosition;
			szCfg = "osc.acq.scan";
			szTip = szCfg;
			szDef = "Screen";
			Name = "Run";
			LName = Name;
			Min = 0;
			Max = 2;
			Small = 1;
			rgPreset.Add("Repeat");
			rgPreset.Add("Shift");
			rgPreset.Add("Screen");

			// Threshold in seconds, limited to 0.1 through 10 in steps of 0.1, starting at 1.
			// While it is enabled, a time base below it disables the scan mode.
			MinimalScan = new OOValue( TValueStyle.Full, "s", "osc.minimalscan", "1 s");
			MinimalScan.MinMax(0.1, 10.0, 0.1);
			MinimalScan.Value = 1.0;

			ValueTimeBase.Event += new SimpleEvent(Update);
			MinimalScan.Event += new SimpleEvent(Update);
			MinimalScan.EventEnabled += new SimpleEvent(Update);

			return;
		}

		protected unsafe override void Update()
		{
			if(MinimalScan.Enabled && ValueTimeBase.Value < MinimalScan.Value)
			{
				Enabled = false;
			}
			else if(pDatCfg == null || pDatCfg.fMyCfgCur == false)
			{
				Enabled = true;
			}
			else
			{
				Enabled = false;
			}

			// Index goes to the same offset that SetDatCfg reads it from, and Enabled is stored as
			// 1 or 0.
			if(pDatCfg !=null && pDatCfg.pCfgCur != null && pDatCfg.fMyCfgCur == false)
			{
				*(int*)((Int64)pDatCfg.pCfgCur + 382) = Enabled ? 1 : 0;
				*(int*)((Int64)pDatCfg.pCfgCur + 294) = Index;
			}
			
			return;
		}
		public unsafe override void SetDatCfg(OOScopeDatCfg pDatCfg)
		{
			base.SetDatCfg(pDatCfg);
			if(pDatCfg != null && pDatCfg.pCfgCur != null)
			{
				Index = *(int *)((Int64)pDatCfg.pCfgCur + 294);
			}
			Update();

			return;
		}
		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			base.SaveSettings(cfg, szKey + ".acq.scan");

			return;
		}
		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			base.LoadSettings(cfg, szKey + ".acq.scan");

			return;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDispose)

		{
			if(fDispose)
			{
				try
				{
					OnDispose();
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

			return;
		}
	}
}
