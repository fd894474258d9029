/*
 * Holds the trigger type choice among the Simple, Edge, Pulse and Trans. texts, which the other
 * trigger values compare against to decide their own enabling. Update encodes the choice as two
 * ints in the config block: byte 402 holds 1 for Simple, and byte 346 holds 1 for Pulse, 2 for
 * Trans. and 0 otherwise. SetDatCfg decodes them back.
 */
using System;
using System.ComponentModel;

namespace Instrumentation;

public partial class OOScopeValueTriggerType : OOScopeValue
{
	public static string szSimple = "Simple";

	public static string szEdge = "Edge";

	public static string szPulse = "Pulse";

	public static string szTrans = "Trans.";

	public bool Advanced;

	public OOScopeValueTriggerChannel TriggerChannel;

	/// <summary>
	/// Preset returns the base rgPreset list directly, and the constructor adds no entries, so
	/// DoEnabled keeps the value disabled until entries are added.
	/// </summary>
	public override BindingList<string> Preset => rgPreset;

	public OOScopeValueTriggerType(OOScopeValueTriggerChannel TriggerChannel)
		: base(TValueStyle.Preset, "")
	{
		bool fConstructed = false;
		try
		{
			this.TriggerChannel = TriggerChannel;
			szCfg = "osc.trigger.type";
			szTip = szCfg;
			szDef = "Simple";
			Advanced = true;
			Name = "Type";
			LName = Name;
			Min = 0.0;
			Max = -1.0;
			Small = 1.0;
			TriggerChannel.Event += DoEnabled;
			TriggerChannel.EventEnabled += DoEnabled;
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
		if (pDatCfg == null || (IntPtr)pDatCfg.pCfgCur == IntPtr.Zero || pDatCfg.fMyCfgCur)
		{
			return;
		}
		*(int*)((byte*)pDatCfg.pCfgCur + 402) = ((base.Text == szSimple) ? 1 : 0);
		if (base.Text == szPulse)
		{
			*(int*)((byte*)pDatCfg.pCfgCur + 346) = 1;
		}
		else if (base.Text == szTrans)
		{
			*(int*)((byte*)pDatCfg.pCfgCur + 346) = 2;
		}
		else
		{
			*(int*)((byte*)pDatCfg.pCfgCur + 346) = 0;
		}
	}

	public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
	{
		base.SetDatCfg(pDatCfg);
		if (pDatCfg != null && (IntPtr)pDatCfg.pCfgCur != IntPtr.Zero)
		{
			// A nonzero flag at byte 402 means Simple regardless of byte 346, and any value at
			// byte 346 other than 1 or 2 reads as Edge.
			if (*(int*)((byte*)pDatCfg.pCfgCur + 402) != 0)
			{
				base.Text = szSimple;
			}
			else
			{
				switch (*(int*)((byte*)pDatCfg.pCfgCur + 346))
				{
				case 1:
					base.Text = szPulse;
					break;
				case 2:
					base.Text = szTrans;
					break;
				default:
					base.Text = szEdge;
					break;
				}
			}
		}
		DoEnabled();
	}

	public void DoEnabled()
	{
		// The previous state is captured so it can be compared with the recomputed one.
		bool enabled = Enabled;
		if (Advanced && Preset.Count > 0 && TriggerChannel.Enabled && TriggerChannel.Channel != null && (pDatCfg == null || !pDatCfg.fMyCfgCur))
		{
			base.Enabled = true;
		}
		else
		{
			base.Enabled = false;
		}
		// When Advanced is false, EventEnabled is raised only if Enabled did not change.
		if (!Advanced && enabled == Enabled)
		{
			raise_EventEnabled();
		}
	}

	public override void SaveSettings(AppSettings cfg, string szKey)
	{
		base.SaveSettings(cfg, szKey + ".trigger.type");
	}

	public override void LoadSettings(AppSettings cfg, string szKey)
	{
		base.LoadSettings(cfg, szKey + ".trigger.type");
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				TriggerChannel = null;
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
