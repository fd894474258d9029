/*
 * A selection is a rectangle inside the visible view, held as fractions: pLoc and pSize lie in
 * 0..1 and scale the visible view's virtual range. Virtual indices follow pVisible, while sample
 * indices are clamped to the bounds of the full view. SetLocSize normalises the rectangle, passes
 * its horizontal part to viewDig and raises EventView. A zoom on viewDig feeds viewDig's Left and
 * Width back in. The selection also updates whenever the visible view does, and it drops that
 * subscription on dispose.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
	public class OOScopeViewOnSelection : OOScopeViewOn
	{
		public event SimpleEvent EventStyle;
		public event SimpleEventObject EventActivate;
		public double ScrX;
		public double ScaleX;
		public double ScrY;
		public double ScaleY;
		public OOScopeViewOnVisible pVisible;
		public OOScopeViewOnFull pFull;

		private OOSelectionStyle iStyle;
		private bool fActive;

		public OOScopeViewOnSelection(OOScopeViewOnVisible pVisible, OODigView viewDig)
			: base(pVisible.ChannelTime, viewDig)
		{
			this.pVisible = pVisible;
			pFull = pVisible.pFull;
			ViewOnFull = pFull;
			pLoc.X = 0;
			pLoc.Y = 0;
			pSize.Width  = 1;
			pSize.Height = 1;
			pVisible.EventView += pEventUpdate;
			if(viewDig != null) viewDig.EventZoom += new SimpleEvent(viewDig_EventZoom);

			return;
		}

		private void OnDispose()
		{
			if(pVisible != null) pVisible.EventView -= pEventUpdate;
			pVisible = null;
			pFull = null;

			return;
		}

		public void viewDig_EventZoom()
		{
			// Only the horizontal part comes from viewDig; the vertical part is kept. When nothing
			// moved, it returns without calling LeftWidth or raising EventView.
			PointF pLoc = new PointF((float)viewDig.Left, this.pLoc.Y);
			SizeF pSize = new SizeF((float)viewDig.Width, this.pSize.Height);

			if(pLoc.X == this.pLoc.X && pSize.Width == this.pSize.Width)
			{
				return;
			}

			SetLocSize(pLoc, pSize);

			return;
		}

		public OOSelectionStyle Style
		{
			get { return iStyle; }
			set
			{
				iStyle = value;
				if(EventStyle != null) EventStyle(); 
			}
		}
		public void SetLocSize(PointF pLoc, SizeF pSize)
		{
			// Equal inputs return before any clamping or events.
			if(pLoc == this.pLoc && pSize == this.pSize)
			{
				return;
			}

			// Size is clamped to 0.01..1 first. The location is then kept inside the unit square;
			// for example, X 0.8 with width 0.3 becomes X 0.7.
			if(pSize.Width < 0.01)
			{
				pSize.Width = 0.01f;
			}
			if(pSize.Height < 0.01)
			{
				pSize.Height = 0.01f;
			}
			if(pSize.Width > 1)
			{
				pSize.Width = 1f;
			}
			if(pSize.Height > 1)
			{
				pSize.Height = 1;
			}

			if(pLoc.X < 0)
			{
				pLoc.X = 0f;
			}
			if(pLoc.Y < 0)
			{
				pLoc.Y = 0;
			}

			if(pLoc.X + pSize.Width > 1)
			{
				pLoc.X = (float)(1 - pSize.Width);
			}
			if(pLoc.Y + pSize.Height > 1)
			{
				pLoc.Y = (float)(1 - pSize.Height);
			}

			this.pLoc = pLoc;
			this.pSize = pSize;

			if(viewDig != null) viewDig.LeftWidth(pLoc.X, pSize.Width);
			Update();

			return;
		}

		public override void Update()
		{
			base.Update();

			return;
		}

		public bool Active
		{ 
			get
			{
				bool Active = fActive;

				return Active;
			}
			set
			{
				// EventActivate fires only on a real change and passes this selection.
				if(fActive != value)
				{
					fActive = value;
					if(EventActivate != null) EventActivate(this);
				}
			}
		}

		public override double Zoom
		{
			get
			{
				// Compounds with the visible zoom: a visible zoom of 0.5 and a width of 0.2 give
				// 0.1.
				double Zoom = pVisible.Zoom * pSize.Width;

				return Zoom;
			}
		}

		public override double SampleLastUp
		{ 
			get
			{
				// Pads the last index by 3 samples, truncates it, and clamps it into the full
				// view.
				int iSampleLast = (int)(SampleLast + 3);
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
				// Not inclusive, unlike SampleRange. It is clamped to 0 and to the full range.
				int SampleRange = (int)(SampleLastUp - SampleFirst);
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
		public override double SampleFirst
		{ 
			get
			{
				double SampleFirst = VirtualFirst;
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
				double SampleLast = VirtualLast;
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
				// The inclusive count between the clamped ends, capped at the full range.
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

		public override double VirtualFirst
		{ 
			get
			{
				double VirtualFirst;

				// For example, a visible range of 1000 starting at 200, with X 0.25 and width 0.5,
				// gives first 450, range 500 and last 950. VirtualLast is first plus range, with
				// no -1.
				VirtualFirst = pVisible.VirtualFirst + pLoc.X * pVisible.VirtualRange;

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
				double VirtualRange = pSize.Width * pVisible.VirtualRange;

				return VirtualRange;
			}
		}

		public override double XW2Idx(double x, int w)
		{
			// A linear map across pixel width w, and IdxW2X is its inverse. With the values above
			// and w 500, x 100 gives index 550.
			double XW2Idx = x / w * VirtualRange + VirtualFirst;

			return XW2Idx;
		}
		public override double IdxW2X(double idx, int w)
		{
			double IdxW2X = (idx - VirtualFirst) / VirtualRange * w;

			return IdxW2X;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDispose)

		{
			if(fDispose)
			{
				try
				{ OnDispose(); }
				finally
				{ base.Dispose(true); }
			}
			else
			{ base.Dispose(false); }

			return;
		}

	}
}
