/*
 * Base for views that map a window of sample indices onto drawing space. Subclasses supply the
 * sample and virtual index ranges. This class turns those ranges into times through
 * ChannelTime.TimeOf and exposes the view's location and size as PX, PY, SX and SY. Update raises
 * EventView. pEventUpdate keeps one delegate to Update, so subclasses can subscribe it and later
 * remove that same instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
	public abstract partial class OOScopeViewOn : OOBat
	{
		public event SimpleEvent EventView;
		public PointF pLoc;
		public SizeF pSize;
		public OOScopeChannelTime ChannelTime;
		public OOScopeViewOn ViewOnFull;
		public OODigView viewDig;
		protected SimpleEvent pEventUpdate;

		public abstract double SampleFirst
		{
			get;
		}
		public abstract double SampleLast
		{
			get;
		}
		public abstract double SampleLastUp
		{
			get;
		}
		public abstract double SampleRangeUp
		{
			get;
		}
		public abstract double VirtualFirst
		{
			get;
		}
		public abstract double VirtualLast
		{
			get;
		}
		public abstract double VirtualRange
		{
			get;
		}

		public OOScopeViewOn(OOScopeChannelTime ChannelTime, OODigView viewDig)
		{
			this.viewDig = viewDig;
			this.ChannelTime = ChannelTime;
			// Refers to the view itself by default; the derived views point it at their full view.
			ViewOnFull = this;
			pEventUpdate = new SimpleEvent(Update);

			return;
		}

		public virtual void Update()
		{
			if(EventView != null)
			{
				EventView();
			}

			return;
		}

		public double TimeFirst
		{ 
			get
			{
				double TimeFirst = ChannelTime.TimeOf(VirtualFirst);

				return TimeFirst;
			}
		}
		public double TimeLast
		{ 
			get
			{
				// Uses one past VirtualLast, so TimeRange covers whole samples: for virtual
				// indices 0 to 99 the span runs from TimeOf(0) to TimeOf(100).
				double TimeLast = ChannelTime.TimeOf(VirtualLast + 1);

				return TimeLast;
			}
		}
		public double TimeRange
		{ 
			get
			{
				double TimeRange = TimeLast - TimeFirst;

				return TimeRange;
			}
		}

		public virtual double Zoom
		{
			get
			{
				double Zoom = 1;

				return Zoom;
			}
		}

		public virtual double SampleWrite
		{
			get
			{
				double SampleWrite = ChannelTime.IdxWrite;

				return SampleWrite;
			}
		}
		public virtual double SampleRange
		{
			get
			{
				double SampleRange = ChannelTime.ValidSamples;

				return SampleRange;
			}
		}
		/// <summary>
		/// These base mappings return 0; the visible and selection views supply real mappings.
		/// </summary>
		public virtual double XW2Idx(double x, int w)
		{
			double XW2Idx = 0;

			return XW2Idx;
		}
		public virtual double IdxW2X(double idx, int w)
		{
			double IdxW2X = 0;

			return IdxW2X;
		}

		public double SX
		{
			get
			{
				double SX;

				// SX is 0 when there is no channel time or range. Otherwise the width is scaled by
				// Range.Real over Range.Value; for example, Real 0.5, Value 1 and width 1 give
				// 0.5.
				if(ChannelTime == null || ChannelTime.Range == null)
				{
					SX = 0;
				}
				else
				{
					SX = ChannelTime.Range.Real / ChannelTime.Range.Value * pSize.Width;
				}

				return SX;
			}
		}
		public double SY
		{
			get
			{
				double SY = pSize.Height;

				return SY;
			}
		}
		public double PX
		{
			get
			{
				double PX = pLoc.X;

				return PX;
			}
		}
		public double PY
		{
			get
			{
				double PY = pLoc.Y;

				return PY;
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
