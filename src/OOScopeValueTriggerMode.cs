/*
 * Holds the trigger mode as a preset value and stores its Index as a single byte in the
 * configuration block. DoEnabled runs when the acquisition mode changes or toggles Enabled, and
 * again after SetDatCfg loads Index. It then calls Update, which writes Index back under the usual
 * guard.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class OOScopeValueTriggerMode : OOScopeValue
	{
		public static string szNormal = "Normal";
		public static string szAuto = "Auto";
		public static string szNone = "None";

		private OOScopeValueAcqMode ValueAcqMode;

		public OOScopeValueTriggerMode(OOScopeValueAcqMode ValueAcqMode)
			: base(TValueStyle.Preset, "")
		{
			this.ValueAcqMode = ValueAcqMode;
			Name = "Mode";
			LName = Name;
			Min = 0;
			Max = -1;
			Small = 1;
			szCfg = "osc.acq.mode";
			szTip = szCfg;
			szDef = "Auto";

			ValueAcqMode.Event += new SimpleEvent(this.DoEnabled);
			ValueAcqMode.EventEnabled += new SimpleEvent(this.DoEnabled);

			return;
		}

		private void OnDispose()
		{
			ValueAcqMode = null;

			return;
		}

		protected unsafe override void Update()
		{
			// The write happens only when a block exists and fMyCfgCur is false, the same guard
			// the other scope values use.
			if(pDatCfg != null && pDatCfg.pCfgCur != null && pDatCfg.fMyCfgCur == false)
			{
				*(sbyte *)((Int64)pDatCfg.pCfgCur + 292) = (sbyte)Index;
			}

			return;
		}
		public unsafe void DoEnabled()
		{
			// With zero or one preset there is nothing to choose, so the value is disabled. Update
			// still runs in that case.
			if(Preset.Count > 1 && (pDatCfg == null || pDatCfg.fMyCfgCur == false))
			{
				Enabled = true;
			}
			else
			{
				Enabled = false;
			}

			Update();

			return;
		}

		public unsafe override void SetDatCfg(OOScopeDatCfg pDatCfg)
		{
			base.SetDatCfg(pDatCfg);
			if(pDatCfg != null && pDatCfg.pCfgCur != null)
			{
				// The byte is read unsigned, while Update writes it as a signed byte.
				Index = *(byte*)((Int64)pDatCfg.pCfgCur + 292);
			}
		
			DoEnabled();

			return;
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			base.SaveSettings(cfg, szKey + ".acq.mode");

			return;
		}
		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			base.LoadSettings(cfg, szKey + ".acq.mode");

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
