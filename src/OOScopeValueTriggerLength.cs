/*
 * Holds the trigger pulse length in seconds, from 100 ns to 3600 s with 25 ns precision, stored as
 * a double at byte 370 of the config block. It is enabled only for trigger types other than Simple
 * and Edge. Place2 and Place4 map the length to a horizontal pixel position measured leftward from
 * the time-position marker.
 */
using System;

namespace Instrumentation;

public class OOScopeValueTriggerLength : OOScopeValue
{
	private OOScopeValueTriggerType TrigType;

	private OOScopeChannelTime ChannelTime;

	public OOScopeValueTriggerLength(OOScopeValueTriggerType TrigType, OOScopeChannelTime ChannelTime)
		: base(TValueStyle.Full, "s")
	{
		bool fConstructed = false;
		try
		{
			this.TrigType = TrigType;
			this.ChannelTime = ChannelTime;
			szCfg = "osc.trigger.length";
			szTip = szCfg;
			szDef = "1 us";
			Name = "Length";
			LName = Name;
			Precision = 25E-09;
			Min = 1E-07;
			Max = 3600.0;
			Small = Min;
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
			*(double*)((byte*)pDatCfg.pCfgCur + 370) = base.Value;
		}
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			base.Value = *(double*)((byte*)pDatCfg.pCfgCur + 370);
		}
		// Enabled is re-evaluated after the stored value is taken, so a set fMyCfgCur leaves the
		// loaded value disabled.
		DoEnabled();
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		base.SaveSettings(cfg, szKey + ".trigger.length");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.length");
	}

	public override void Place4(int w, double x)
	{
		double num = ChannelTime.TimePosition.Place2(w) - x;
		// The pixel distance left of the time-position marker, as a fraction of the width, is
		// multiplied by the time base. With x 400, the marker at 500, w 1000 and a 1 ms time base,
		// the result is 100 us.
		base.Value = num / (double)w * ChannelTime.TimeBase.Value;
	}

	public override double Place2(int w)
	{
		// Example: 100 us on a 1 ms time base with w 1000 is 100 px, so the result is the marker
		// position minus 100.
		double num = base.Value / ChannelTime.TimeBase.Value * (double)w;
		double num2 = ChannelTime.TimePosition.Place2(w);
		double num3 = num2 - num;
		return num3;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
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
