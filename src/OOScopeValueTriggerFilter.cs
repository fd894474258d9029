/*
 * Holds the trigger sample mode, Decimate (Index 0) or Average (Index 1), stored as an int at byte
 * 342 of the config block. It listens to both the trigger channel and the trigger type. It is
 * enabled only for non-Simple types on an enabled channel, and while the type's Index is 0 it
 * follows the channel's own acquisition filter.
 */
using System;

namespace Instrumentation;

public class OOScopeValueTriggerFilter : OOScopeValue
{
	private OOScopeValueTriggerChannel TriggerChannel;

	private OOScopeValueTriggerType TrigType;

	public OOScopeValueTriggerFilter(OOScopeValueTriggerType TrigType, OOScopeValueTriggerChannel TriggerChannel)
		: base(TValueStyle.Preset, "")
	{
		bool fConstructed = false;
		try
		{
			this.TriggerChannel = TriggerChannel;
			this.TrigType = TrigType;
			szCfg = "osc.trigger.filter";
			szTip = szCfg;
			szDef = "Average";
			Name = "Sample";
			LName = Name;
			PresetAdd("Decimate");
			PresetAdd("Average");
			TriggerChannel.Event += DoEnabled;
			TriggerChannel.EventEnabled += DoEnabled;
			TriggerChannel.EventChannelConfig += DoEnabled;
			TrigType.Event += DoEnabled;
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

	protected override unsafe void Update()
	{
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero && !pDatCfg.fMyCfgCur)
		{
			*(int*)((byte*)pDatCfg.pCfgCur + 342) = Index;
		}
		// Running DoEnabled again after a write lets a type Index of 0 pull Index back to the
		// channel's filter.
		DoEnabled();
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			// Unlike Update, this read does not call DoEnabled, so Enabled keeps its previous
			// state until another event arrives.
			Index = *(int*)((byte*)pDatCfg.pCfgCur + 342);
		}
	}

	private void DoEnabled()
	{
		if (TriggerChannel != null && TrigType != null && TriggerChannel.Enabled && TrigType.Enabled && TrigType.Text != OOScopeValueTriggerType.szSimple && (pDatCfg == null || !pDatCfg.fMyCfgCur))
		{
			base.Enabled = true;
		}
		else
		{
			base.Enabled = false;
		}
		if (TrigType.Index == 0 && TriggerChannel != null && TriggerChannel.Channel != null)
		{
			// Average on the channel gives Index 1 and any other filter gives 0, which matches the
			// order the presets were added.
			int index = ((TriggerChannel.Channel.AcqFilter == TAcqFilter.Average) ? 1 : 0);
			Index = index;
		}
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		base.SaveSettings(cfg, szKey + ".trigger.filter");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.filter");
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				TriggerChannel = null;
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
