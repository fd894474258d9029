/*
 * The full view covers the whole buffer. Sample indices run from 0 to ValidSamples - 1, and
 * virtual indices run from 0 to Samples - 1. Every channel-configuration event refreshes it. A
 * data event refreshes it only when the valid-sample count or the time base's Real value has
 * changed since the previous data event.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class OOScopeViewOnFull : OOScopeViewOn
	{
		protected SimpleEvent pEventData;
		protected int iSmlpRange;
		protected double iTimeBase;

		public OOScopeViewOnFull(OOScopeChannelTime ChannelTime, OODigView viewDig)
			: base(ChannelTime, viewDig)
		{
			ChannelTime.EventConfig += pEventUpdate;
			pEventData = new SimpleEvent(this.OnData);
			ChannelTime.EventData += pEventData;

			return;
		}
	
		private void OnData()
		{
			// Compares with the values cached on the previous call and then refreshes the cache.
			// The cache starts at zero, so the first data event with samples or a nonzero time
			// base raises EventView.
			if(iSmlpRange != SampleRange || iTimeBase != ChannelTime.TimeBase.Real)
			{
				Update();
			}
			iSmlpRange = (int)SampleRange;
			iTimeBase = ChannelTime.TimeBase.Real;

			return;
		}
		public override void Update()
		{
			base.Update();

			return;
		}

		public override double SampleFirst
		{ 
			get
			{
				double SampleFirst = 0;

				return SampleFirst;
			}
		}
		public override double SampleLast
		{ 
			get
			{
				// With 1000 valid samples this gives 0 to 999. With none, SampleLast is -1.
				double SampleLast = SampleFirst + SampleRange - 1;

				return SampleLast;
			}
		}
		public override double SampleRange
		{ 
			get
			{
				double SampleRange = ChannelTime.ValidSamples;

				return SampleRange;
			}
		}
		public override double SampleLastUp
		{ 
			get
			{
				double SampleLastUp = SampleLast;

				return SampleLastUp;
			}
		}
		public override double SampleRangeUp
		{ 
			get
			{
				double SampleRangeUp = SampleRange;

				return SampleRangeUp;
			}
		}
		public override double VirtualFirst
		{ 
			get
			{
				double VirtualFirst = 0;

				return VirtualFirst;
			}
		}
		public override double VirtualLast
		{ 
			get
			{
				// The virtual span is the full buffer size (Samples), which can be larger than the
				// valid count.
				double VirtualLast = ChannelTime.Samples - 1;

				return VirtualLast;
			}
		}
		public override double VirtualRange
		{ 
			get
			{
				double VirtualRange = ChannelTime.Samples;

				return VirtualRange;
			}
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
