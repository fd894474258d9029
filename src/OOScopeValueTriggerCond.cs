/*
 * Holds the trigger-condition choice as a two-entry preset. Update writes 0 or 1 as an int at byte
 * 350 of the block pCfgCur points to, and SetDatCfg reads that int back into Index. The preset
 * list switches between the pulse and edge lists according to the trigger type, and enabling
 * follows the trigger channel.
 */
using System;
using System.ComponentModel;

namespace Instrumentation;

public partial class OOScopeValueTriggerCond : OOScopeValue
{
	private OOScopeValueTriggerType pTrigType;

	private BindingList<string> rgEdge;

	private BindingList<string> rgPulse;

	private void DoEventTriggerCond()
	{
		// The Pulse type selects rgPulse and every other type text falls back to rgEdge;
		// raise_EventMinMax then signals that the list has changed.
		if (pTrigType.Text == OOScopeValueTriggerType.szPulse)
		{
			rgPreset = rgPulse;
		}
		else
		{
			rgPreset = rgEdge;
		}
		raise_EventMinMax();
	}

	protected override unsafe void Update()
	{
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero && !pDatCfg.fMyCfgCur)
		{
			// Any nonzero Index is stored as 1.
			bool num = Index != 0;
			*(int*)((byte*)pDatCfg.pCfgCur + 350) = (num ? 1 : 0);
		}
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			bool value = *(int*)((byte*)pDatCfg.pCfgCur + 350) != 0;
			if (value)
			{
				Index = 1;
			}
			else
			{
				Index = 0;
			}
		}
		DoEnabled();
	}

	private void DoEnabled()
	{
		if (pTrigType.TriggerChannel.Enabled && pTrigType.TriggerChannel.Channel != null && (pDatCfg == null || !pDatCfg.fMyCfgCur))
		{
			base.Enabled = true;
		}
		else
		{
			base.Enabled = false;
		}
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		base.SaveSettings(cfg, szKey + ".trigger.condition");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.condition");
	}

	protected override void Dispose(bool disposing)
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
