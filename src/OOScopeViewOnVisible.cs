/*
 * The visible view is the window of the full buffer shown at the current horizontal range and
 * offset. Zoom is Range.Real over Range.Value. The virtual window is ChannelTime.Display divided
 * by Zoom, centred, then shifted by the offset difference converted to samples. EventView is
 * raised again when the full view updates or when the offset or range changes. Those handlers are
 * removed on dispose, using the stored pEventUpdate.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class OOScopeViewOnVisible : OOScopeViewOn
	{
		public OOScopeViewOnFull pFull;

		public OOScopeViewOnVisible(OOScopeViewOnFull pFull, OODigView viewDig)
			:
			base(pFull.ChannelTime, viewDig)
		{
			ViewOnFull = pFull;
			this.pFull = pFull;
			pFull.EventView += pEventUpdate;
			ChannelTime.Offset.Event += pEventUpdate;
			ChannelTime.Range.Event += pEventUpdate;
			pSize.Width = 1f;
			pSize.Height = 1f;

			return;
		}

		private void OnDispose()
		{
			if(pFull != null) pFull.EventView -= pEventUpdate;
			if(ChannelTime != null) ChannelTime.Offset.Event -= pEventUpdate;
			if(ChannelTime != null) ChannelTime.Range.Event -= pEventUpdate;
			pFull = null;

			return;
		}

		public override void Update()
		{
			base.Update();

			return;
		}

		public override double Zoom
		{
			get
			{
				double Zoom;

				double dblHoriSize = ChannelTime.Range.Real;
				double dblHoriFullSize = ChannelTime.Range.Value;

				// Falls back to 1 when either value is not positive, which also keeps the
				// divisions by Zoom below finite.
				if(dblHoriSize <= 0 || dblHoriFullSize <= 0)
				{
					Zoom = 1;
				}
				else
				{
					Zoom = dblHoriSize / dblHoriFullSize;
				}

				return Zoom;
			}
		}

		public override double SampleFirst
		{ 
			get
			{
				// The sample ends are the virtual ends plus one, clamped to the full view.
				double SampleFirst = VirtualFirst + 1;
				if(SampleFirst < pFull.SampleFirst)
				{
					SampleFirst = pFull.SampleFirst;
				}
				if(SampleFirst > pFull.SampleLast)
				{
					SampleFirst = pFull.SampleLast;
				}

				return SampleFirst;
			}
		}
		public override double SampleLast
		{ 
			get
			{
				double SampleLast = VirtualLast + 1;
				if(SampleLast < pFull.SampleFirst)
				{
					SampleLast = pFull.SampleFirst;
				}
				if(SampleLast > pFull.SampleLast)
				{
					SampleLast = pFull.SampleLast;
				}

				return SampleLast;
			}
		}
		public override double SampleRange
		{ 
			get
			{
				double SampleRange = SampleLast - SampleFirst + 1;
				if(SampleRange < 0)
				{
					SampleRange = 0;
				}
				if(SampleRange > pFull.SampleRange)
				{
					SampleRange = pFull.SampleRange;
				}

				return SampleRange;
			}
		}
		public override double SampleLastUp
		{ 
			get
			{
				// Pads the last index by 5 samples before clamping.
				int iSampleLast = (int)(SampleLast + 5);
				if(iSampleLast < pFull.SampleFirst)
				{
					iSampleLast = (int)pFull.SampleFirst;
				}
				if(iSampleLast > pFull.SampleLast)
				{
					iSampleLast = (int)pFull.SampleLast;
				}

				return iSampleLast;
			}
		}
		public override double SampleRangeUp
		{ 
			get
			{
				// Adding 1.5 makes the count inclusive before truncation: last 300 and first 250.4
				// give 51.
				int SampleRange = (int)(SampleLastUp - SampleFirst + 1.5);
				if(SampleRange < 0)
				{
					SampleRange = 0;
				}
				if(SampleRange > pFull.SampleRange)
				{
					SampleRange = (int)pFull.SampleRange;
				}

				return SampleRange;
			}
		}

		public override double VirtualFirst
		{ 
			get
			{
				double VirtualFirst;

				// Centres Display / Zoom samples and then adds the offset difference in samples.
				// For example, Display 1000 and Zoom 2 give 250..750, and an offset difference of
				// 0.001 s at Freq 1e6 adds 500.
				VirtualFirst = 1.0 * ChannelTime.Display / 2 * (1 - 1 / Zoom) + (ChannelTime.Offset.VValue - ChannelTime.Offset.Real) * ChannelTime.TimeBase.Freq / Zoom;

				return VirtualFirst;
			}
		}
		public override double VirtualLast
		{ 
			get
			{
				double VirtualLast;

				VirtualLast = VirtualFirst + VirtualRange;

				return VirtualLast;
			}
		}
		public override double VirtualRange
		{ 
			get
			{
				double VirtualRange;

				VirtualRange = ChannelTime.Display / Zoom;

				return VirtualRange;
			}
		}

		public override double XW2Idx(double x, int w)
		{
			// Display / Zoom here is the same value as VirtualRange.
			double XW2Idx = x / w * ChannelTime.Display / Zoom + VirtualFirst;

			return XW2Idx;
		}
		public override double IdxW2X(double idx, int w)
		{
			double IdxW2X = (idx - VirtualFirst) / ChannelTime.Display * Zoom * w;

			return IdxW2X;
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
