/*
 * Holds the trigger hysteresis in volts, from 0 to 20 in 1 mV steps, stored as a double at byte
 * 386 of the config block. For the Simple trigger type it is set to one hundredth of the trigger
 * channel's range. It is enabled only for other types, on an enabled channel that has a channel
 * set. Place2 and Place4 convert between the value and a vertical pixel position measured from the
 * trigger level line.
 */
using System;

namespace Instrumentation;

public class OOScopeValueTriggerHyst : OOScopeValue
{
	private OOScopeValueTriggerChannel TriggerChannel;

	private OOScopeValueTriggerLevel TriggerLevel;

	private OOScopeValueTriggerType TrigType;

	public OOScopeValueTriggerHyst(OOScopeValueTriggerType TrigType, OOScopeValueTriggerChannel TriggerChannel, OOScopeValueTriggerLevel TriggerLevel)
		: base(TValueStyle.Full, "V")
	{
		bool fConstructed = false;
		try
		{
			this.TriggerChannel = TriggerChannel;
			this.TriggerLevel = TriggerLevel;
			this.TrigType = TrigType;
			szCfg = "osc.trigger.hysteresis";
			szTip = szCfg;
			szDef = "10 mV";
			Name = "Hyst.";
			LName = "Hysteresis";
			Min = 0.0;
			Max = 20.0;
			Small = 0.001;
			Precision = 0.001;
			TriggerChannel.Event += DoSomething;
			TriggerChannel.EventEnabled += DoSomething;
			TriggerChannel.EventChannelConfig += DoSomething;
			TrigType.Event += DoSomething;
			DoSomething();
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

	protected void DoSomething()
	{
		if (TrigType.Text == OOScopeValueTriggerType.szSimple && TriggerChannel.Channel != null)
		{
			// For example, a range of 2 V gives 20 mV.
			base.Value = TriggerChannel.Channel.Range.Value / 100.0;
		}
		DoEnabled();
	}

	protected override unsafe void Update()
	{
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero && !pDatCfg.fMyCfgCur)
		{
			*(double*)((byte*)pDatCfg.pCfgCur + 386) = base.Value;
		}
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		DoEnabled();
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			base.Value = *(double*)((byte*)pDatCfg.pCfgCur + 386);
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

	public void Place4(int h, int y, bool fHigh)
	{
		if (TriggerChannel.Channel != null)
		{
			double num = (double)y - TriggerLevel.Place2(h);
			if (fHigh)
			{
				num = 0.0 - num;
			}
			// This is the inverse of Place2: the pixel distance from the level line, sign-flipped
			// for the high side, becomes a fraction of the height times the range. With y 160, the
			// level line at 200, h 400, a 1 V range and fHigh, the result is 0.1 V.
			base.Value = num / (double)h * TriggerChannel.Channel.Range.Value;
		}
	}

	public double Place2(int h, bool fHigh)
	{
		double result;
		if (TriggerChannel.Channel == null)
		{
			result = 0.0;
		}
		else
		{
			// Example: 0.1 V on a 1 V range with h 400 is 40 px, so with the level line at 200 the
			// high line is at 160 and the low line at 240.
			double num = base.Value / TriggerChannel.Channel.Range.Value * (double)h;
			double num2 = TriggerLevel.Place2(h);
			double num3 = (fHigh ? (num2 - num) : (num2 + num));
			result = num3;
		}
		return result;
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		base.SaveSettings(cfg, szKey + ".trigger.hysteresis");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.hysteresis");
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				TriggerChannel = null;
				TriggerLevel = null;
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
