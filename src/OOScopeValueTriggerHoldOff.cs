/*
 * Holds the trigger hold-off time in seconds, from 0 to 3600 with 25 ns precision, stored as a
 * double at byte 306 of the config block. Changes to the trigger channel, the time range and the
 * trigger type all go through DoSomething. For the Simple type, DoSomething derives the hold-off
 * from the time range and then re-evaluates Enabled.
 */
using System;

namespace Instrumentation;

public class OOScopeValueTriggerHoldOff : OOScopeValue
{
	private OOScopeValueTriggerChannel TriggerChannel;

	private OOScopeValueTriggerType TrigType;

	private OOScopeChannelTime ChannelTime;

	public OOScopeValueTriggerHoldOff(OOScopeChannelTime ChannelTime, OOScopeValueTriggerType TrigType, OOScopeValueTriggerChannel TriggerChannel)
		: base(TValueStyle.Full, "s")
	{
		bool fConstructed = false;
		try
		{
			this.TriggerChannel = TriggerChannel;
			this.TrigType = TrigType;
			this.ChannelTime = ChannelTime;
			szCfg = "osc.trigger.holdoff";
			szTip = szCfg;
			szDef = "1 us";
			Name = "HoldOff";
			LName = Name;
			Precision = 25E-09;
			Min = 0.0;
			Max = 3600.0;
			Small = 1E-07;
			TriggerChannel.Event += DoSomething;
			TriggerChannel.EventEnabled += DoSomething;
			ChannelTime.Range.Event += DoSomething;
			TrigType.Event += DoSomething;
			// Only the enable state is set here; the Simple-type value is first derived when one
			// of the subscribed events fires.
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
			*(double*)((byte*)pDatCfg.pCfgCur + 306) = base.Value;
		}
	}

	protected void DoSomething()
	{
		if (TrigType.Text == OOScopeValueTriggerType.szSimple)
		{
			// For example, a time range of 1 ms gives a hold-off of 100 us.
			base.Value = ChannelTime.Range.Value / 10.0;
		}
		DoEnabled();
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		// Enabled is decided before the stored value is read, which is the reverse of the order
		// used in OOScopeValueTriggerLength.
		DoEnabled();
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			base.Value = *(double*)((byte*)pDatCfg.pCfgCur + 306);
		}
	}

	private void DoEnabled()
	{
		if (TriggerChannel.Enabled && TriggerChannel.Channel != null && TrigType.Text != OOScopeValueTriggerType.szSimple && (pDatCfg == null || !pDatCfg.fMyCfgCur))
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
		base.SaveSettings(cfg, szKey + ".trigger.holdoff");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.holdoff");
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				TriggerChannel = null;
				TrigType = null;
				ChannelTime = null;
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
