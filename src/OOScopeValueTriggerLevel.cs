/*
 * Holds the trigger level in volts, stored as a double at byte 394 of the config block and
 * mirrored into the selected channel's TriggerLevel. Whenever the trigger channel changes,
 * DoTriggerChannel moves its subscriptions to the new channel's offset and range, takes their
 * limits, and restores that channel's own level. Place2 and Place4 map the level to a vertical
 * pixel position using the channel's range and offset.
 */
using System;

namespace Instrumentation;

public partial class OOScopeValueTriggerLevel : OOScopeValue
{
	private OOScopeValueTriggerChannel TriggerChannel;

	private SimpleEvent pEventLevel;

	private OOScopeChannel Channel;

	public OOScopeValueTriggerLevel(OOScopeValueTriggerChannel TriggerChannel)
		: base(TValueStyle.Full, "V")
	{
		bool fConstructed = false;
		try
		{
			this.TriggerChannel = TriggerChannel;
			szCfg = "osc.trigger.level";
			szTip = szCfg;
			szDef = "0 V";
			Name = "Level";
			LName = Name;
			Min = -20.0;
			Max = 20.0;
			Small = 0.001;
			Precision = 0.001;
			// A single delegate instance is kept so the same handler can later be removed from the
			// previous channel's events.
			pEventLevel = DoTriggerChannelRangeOffset;
			TriggerChannel.Event += DoTriggerChannel;
			TriggerChannel.EventEnabled += DoEnabled;
			DoTriggerChannel();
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

	public void DoTriggerChannel()
	{
		// Handlers are removed from the old channel before Channel is replaced; otherwise that
		// channel's offset and range changes would keep updating this value.
		if (Channel != null)
		{
			if (Channel.Offset != null)
			{
				Channel.Offset.Event -= pEventLevel;
			}
			if (Channel.Range != null)
			{
				Channel.Range.Event -= pEventLevel;
			}
		}
		Channel = TriggerChannel.Channel;
		if (Channel != null)
		{
			if (Channel.Offset != null)
			{
				Channel.Offset.Event += pEventLevel;
			}
			if (Channel.Range != null)
			{
				Channel.Range.Event += pEventLevel;
			}
			// Limits are applied before the channel's saved level is assigned, so the level is set
			// against the new range and offset.
			DoTriggerChannelRangeOffset();
			base.Value = Channel.TriggerLevel;
		}
		DoEnabled();
		DoTriggerChannelRangeOffset();
	}

	public void DoTriggerChannelRangeOffset()
	{
		if (Channel != null && Channel.Range != null)
		{
			Type = Channel.Range.Type;
			MinMax(Channel.Offset.Min, Channel.Offset.Max, Channel.Offset.Small, Channel.Offset.Precision);
			raise_Event();
		}
	}

	public override void Place4(int height, double y)
	{
		if (Channel != null && Channel.Range != null && Channel.Offset != null)
		{
			// The y fraction is rounded to hundredths before scaling. For example, y 100 of height
			// 400 gives 0.25, so with a 1 V range and a 0 V offset the level is 0.25 V.
			base.Value = Channel.Range.Value * (0.5 - Math.Round(100.0 * y / (double)height) / 100.0) - Channel.Offset.VValue;
		}
	}

	public override double Place2(int height)
	{
		double result;
		if (Channel == null || Channel.Range == null || Channel.Offset == null)
		{
			result = 0.0;
		}
		else
		{
			double num = 1.0 * (double)height;
			double num2 = 0.5;
			double num3 = base.Value;
			double num4 = Channel.Offset.VValue;
			double num5 = Channel.Range.Value;
			double num6 = num * (num2 - (num3 + num4) / num5);
			result = num6;
		}
		return result;
	}

	protected override unsafe void Update()
	{
		if (pDatCfg == null || (IntPtr)pDatCfg.pCfgCur == IntPtr.Zero || pDatCfg.fMyCfgCur)
		{
			return;
		}
		*(double*)((byte*)pDatCfg.pCfgCur + 394) = base.Value;
		if (Channel != null)
		{
			// Writing the value back to the channel lets DoTriggerChannel restore this level when
			// that channel is selected again.
			Channel.TriggerLevel = base.Value;
		}
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			base.Value = *(double*)((byte*)pDatCfg.pCfgCur + 394);
		}
	}

	private void DoEnabled()
	{
		if (TriggerChannel.Enabled && TriggerChannel.Channel != null && (pDatCfg == null || !pDatCfg.fMyCfgCur))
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
		base.SaveSettings(cfg, szKey + ".trigger.level");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.level");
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
