/*
 * Holds the teardown of several scope values that listen to other values, and the construction of
 * the trigger condition. Each value hooks its sources' events when it is built and must remove
 * exactly those handlers when freed, then drop the references. The trigger condition is built from
 * the trigger type and watches both the type and its trigger channel.
 */
using System;
using System.ComponentModel;

namespace Instrumentation
{
	public partial class OOScopeValueAcqMode
	{
		private void OnDispose()
		{
			// A new SimpleEvent on the same method compares equal to the one that was added, so
			// this removes the original subscription.
			if(ValueTimeBase != null) ValueTimeBase.Event -= new SimpleEvent(Update);
			if(MinimalScan != null)
			{
				MinimalScan.Event -= new SimpleEvent(Update);
				MinimalScan.EventEnabled -= new SimpleEvent(Update);
				// MinimalScan is disposed here, while ValueTimeBase and TimePosition are only
				// dropped.
				MinimalScan.Dispose();
				MinimalScan = null;
			}
			ValueTimeBase = null;
			TimePosition = null;

			return;
		}
	}

	public partial class OOScopeValueOffset
	{
		/// <summary>
		/// Unhooks from the range this offset follows.
		/// </summary>
		private void DtorOnly()
		{
			if (pRange != null)
				pRange.Event -= new SimpleEvent(OnRange);
			pRange = null;
		}
	}

	public partial class OOScopeValueTriggerCond
	{
		/// <summary>
		/// The condition offers Rising/Falling for the edge types and Positive/Negative for a
		/// pulse, swapping its list when the trigger type changes; written to the configuration as
		/// 0 or 1.
		/// </summary>
		public OOScopeValueTriggerCond(OOScopeValueTriggerType pTrigType)
			: base(TValueStyle.Preset, "")
		{
			bool fConstructed = false;
			try
			{
				this.pTrigType = pTrigType;
				szCfg = "osc.trigger.condition";
				szTip = szCfg;
				szDef = "Rising";
				Name = "Cond.";
				LName = "Condition";
				// Min 0, Max 1 and a step of 1 give two positions, matching the two entries in
				// each list.
				Min = 0.0;
				Max = 1.0;
				Small = 1.0;
				rgEdge = new BindingList<string>();
				rgEdge.Add("Rising");
				rgEdge.Add("Falling");
				rgPulse = new BindingList<string>();
				rgPulse.Add("Positive");
				rgPulse.Add("Negative");
				// The edge list is only the starting choice. The calls below bring the list and
				// the enabled state in line with the current trigger type and channel before first
				// use.
				rgPreset = rgEdge;
				pTrigType.Event += DoEventTriggerCond;
				pTrigType.TriggerChannel.Event += DoEnabled;
				pTrigType.TriggerChannel.EventEnabled += DoEnabled;
				DoEventTriggerCond();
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

		private void raise_EventMinMax()
		{
			DoEventMinMax();
		}

		private void ReleaseReferences()
		{
			if (pTrigType != null)
			{
				pTrigType.Event -= DoEventTriggerCond;
				if (pTrigType.TriggerChannel != null)
				{
					pTrigType.TriggerChannel.Event -= DoEnabled;
					pTrigType.TriggerChannel.EventEnabled -= DoEnabled;
				}
			}
			pTrigType = null;
		}
	}

	public partial class OOScopeValueTriggerLevel
	{
		private void raise_Event()
		{
			DoEvent();
		}

		private void ReleaseReferences()
		{
			// The level follows the channel's offset and range through pEventLevel, and the
			// trigger channel through two handlers; all four are removed here.
			if (Channel != null)
			{
				if (Channel.Offset != null)
					Channel.Offset.Event -= pEventLevel;
				if (Channel.Range != null)
					Channel.Range.Event -= pEventLevel;
			}
			if (TriggerChannel != null)
			{
				TriggerChannel.Event -= DoTriggerChannel;
				TriggerChannel.EventEnabled -= DoEnabled;
			}
			Channel = null;
			TriggerChannel = null;
		}
	}
}

namespace Instrumentation
{
	public partial class OOScopeValueTriggerType
	{
		/// <summary>
		/// EventEnabled belongs to OOBat, so it is raised through the base.
		/// </summary>
		private void raise_EventEnabled()
		{
			DoEventEnabled();
		}
	}
}
