/*
 * Holds the length-condition choice among Less, Timeout and More as Index 0 to 2, exchanged with
 * the config block as an int at byte 378. It is enabled only for trigger types other than Simple
 * and Edge, and it checks this again whenever the trigger type raises Event or EventEnabled.
 */
using System;

namespace Instrumentation;

public class OOScopeValueTriggerCond2 : OOScopeValue
{
	private OOScopeValueTriggerType TrigType;

	public OOScopeValueTriggerCond2(OOScopeValueTriggerType TrigType)
		: base(TValueStyle.Preset, "")
	{
		// If any step below throws, the finally block disposes the base before the exception
		// leaves the constructor.
		bool fConstructed = false;
		try
		{
			this.TrigType = TrigType;
			szCfg = "osc.trigger.lcondition";
			szTip = szCfg;
			szDef = "Less";
			Name = "LCond.";
			LName = "LCondition";
			Min = 0.0;
			Max = 2.0;
			Small = 1.0;
			rgPreset.Add("Less");
			rgPreset.Add("Timeout");
			rgPreset.Add("More");
			TrigType.Event += DoEnabled;
			TrigType.EventEnabled += DoEnabled;
			DoEnabled();
			fConstructed = true;
		}
		finally
		{
			if (!fConstructed)
			{
				base.Dispose(true);
			}
		}
	}

	private void DoEnabled()
	{
		// A set pDatCfg.fMyCfgCur disables the value, which matches Update writing nothing in that
		// case.
		if ((pDatCfg == null || !pDatCfg.fMyCfgCur) && TrigType.Text != OOScopeValueTriggerType.szSimple && TrigType.Text != OOScopeValueTriggerType.szEdge && TrigType.Enabled)
		{
			base.Enabled = true;
		}
		else
		{
			base.Enabled = false;
		}
	}

	protected override unsafe void Update()
	{
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero && !pDatCfg.fMyCfgCur)
		{
			*(int*)((byte*)pDatCfg.pCfgCur + 378) = Index;
		}
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			// The stored int becomes Index unchanged, with no mapping to the three presets.
			Index = *(int*)((byte*)pDatCfg.pCfgCur + 378);
		}
		DoEnabled();
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		base.SaveSettings(cfg, szKey + ".trigger.lengthcondition");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.lengthcondition");
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				TrigType = null;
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
