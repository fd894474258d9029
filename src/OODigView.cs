/*
 * Keeps a zoom window over a channel set as a Left/Width fraction pair within 0..1. It uses that
 * window to turn the channel set's data range and screen positions into window-relative sample
 * ranges and times. The Left and Width setters and LeftWidth clamp the pair and raise EventZoom
 * only when a stored value actually changes. The Active setter raises EventActive with the view
 * itself as the argument. The highlight arrays hold per-view positions, sizes and labels, and
 * DoHLClear resets them.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OODigView : IDisposable
    {
        public int Index;

        /// <summary>
        /// HLP and HLS are parallel arrays of eight entries each, while HLPoint pairs with HLText
        /// at four entries each.
        /// </summary>
        public PointF[] HLP, HLPoint;

        public SizeF[] HLS;

        public string[] HLText;

        public OODigChannels channels;

        public event SimpleEvent EventHighLight;
		protected void raise_EventHighLight()
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a null invocation.
            SimpleEvent eventHighLight = this.EventHighLight;
            if (eventHighLight != null)
            {
                eventHighLight();
            }
        }

        public event SimpleEvent EventZoom;
		protected void raise_EventZoom()
        {
            SimpleEvent eventZoom = this.EventZoom;
            if (eventZoom != null)
            {
                eventZoom();
            }
        }

        public event SimpleEventObject EventActive;
		protected void raise_EventActive(object value0)
        {
            SimpleEventObject eventActive = this.EventActive;
            if (eventActive != null)
            {
                eventActive(value0);
            }
        }

        private double iLeft;
        private double iWidth;

        private bool iActive;

        /// <summary>
        /// A new view shows the whole range, with Left 0 and Width 1.
        /// </summary>
        public OODigView(OODigChannels channels, int idx)
        {
            this.channels = channels;
            this.Index = idx;
            this.iLeft = 0;
            this.iWidth = 1;

            this.HLP = new PointF[8];
            this.HLS = new SizeF[8];
            this.HLPoint = new PointF[4];
            this.HLText = new string[4];
        }

        private void DoHLClear()
        {
            // An X of -1 marks a slot as empty; the second loop is bounded by HLText.Length and
            // indexes HLPoint with it, so both arrays must keep the same length.
            for (int i = 0; i < this.HLP.Length; i++)
            {
                this.HLP[i].X = -1;
                this.HLP[i].Y = 0;
                this.HLS[i].Width = 0;
                this.HLS[i].Height = 0;
            }
            for (int i = 0; i < this.HLText.Length; i++)
            {
                this.HLPoint[i].X = -1;
                this.HLPoint[i].Y = 0;
                this.HLText[i] = null;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DataInfo(double* hzBase, double* zoom, double* vf, double* vr, int* sc, int* sf, int* sr)
        {
            bool result;
            // On failure false is returned and the outputs keep whatever channels.DataInfo wrote.
            if (!this.channels.DataInfo(hzBase, zoom, vf, vr, sc, sf, sr))
            {
                result = false;
            }
            else
            {
                *vf = *vf + *vr * this.Left;
                *vr = *vr * this.Width;
                // By this point *vf has been shifted by Left times *vr and *vr scaled by Width,
                // and num keeps the unclamped *sr for the index check below. For example, vf 100,
                // vr 1000, Left 0.25 and Width 0.5 give vf 350 and vr 500. With sc 2000 and sr
                // 1000 the clamp is min(1000, 2000, 1652.99, 502.99), so sr becomes 502 and sf
                // becomes 350.
                int num = *sr;
                *sr = (int)Math.Min((double)(*sr), Math.Min((double)(*sc), Math.Min((double)(*sc) - *vf + 2.99, *vr + 2.99)));
                // Views other than index 0 are also limited so the range ends no later than the
                // original *sf plus the original *sr, counted from the shifted start.
                if (this.Index != 0)
                {
                    *sr = (int)Math.Min((double)(*sr), Math.Ceiling((double)(*sf + num) - *vf));
                }
                *sf = (int)Math.Max(0, *vf);
                // A shifted start beyond *sc can drive the clamp negative, so it is floored at
                // zero samples.
                if (*sr < 0)
                {
                    *sr = 0;
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Width is clamped to 0.01..1 first, then l is kept within 0..1-w, and both are stored
        /// before a single EventZoom. Setting Left and then Width separately could clamp Left
        /// against the old width and raise the event twice.
        /// </summary>
        public void LeftWidth(double l, double w)
        {
            if (w < 0.01)
            {
                w = 0.01;
            }
            if (w > 1.0)
            {
                w = 1.0;
            }
            if (w + l > 1.0)
            {
                l = 1.0 - w;
            }
            if (l < 0.0)
            {
                l = 0.0;
            }
            if (l > 1.0 - w)
            {
                l = 1.0 - w;
            }
            if (this.iWidth != w || this.iLeft != l)
            {
                this.iLeft = l;
                this.iWidth = w;
                this.raise_EventZoom();
            }
        }

        public double Left
        {
			get
			{
				double result = this.iLeft;
				return result;
			}
			set
			{
				if (value < 0.0)
				{
					value = 0.0;
				}
				// The bound uses the current Width, so Left + Width never exceeds 1.
				if (value > 1.0 - this.Width)
				{
					value = 1.0 - this.Width;
				}
				if (this.iLeft != value)
				{
					this.iLeft = value;
					this.raise_EventZoom();
				}
			}
        }

        public double Width
        {
			get
			{
				double result = this.iWidth;
				return result;
			}
			set
			{
				if (value < 0.01)
				{
					value = 0.01;
				}
				if (value > 1.0)
				{
					value = 1.0;
				}
				// This goes through the Left setter, which may raise EventZoom before the width
				// change raises it again.
				if (value + this.Left > 1.0)
				{
					this.Left = 1.0 - value;
				}
				if (this.iWidth != value)
				{
					this.iWidth = value;
					this.raise_EventZoom();
				}
			}
        }

        public bool Active
        {
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = this.iActive;
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.iActive != value)
				{
					this.iActive = value;
					this.raise_EventActive(this);
				}
			}
        }

        public double TimeOf(double x, double w)
        {
            double result;
            // The screen fraction x/w is mapped into the window, and the full range spans TimeBase
            // centred on TimePosition; for example, Left 0, Width 1 and x = w/2 give exactly
            // TimePosition.
            double num = this.channels.TimePosition.VValue + this.channels.TimeBase.VValue * (this.Left + x / w * this.Width - 0.5);
            result = num;
            return result;
        }

        public double TimeOfSample(double i)
        {
            double result = this.channels.TimeOfSample(i);
            return result;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            // When called with false, nothing is released here.
            if (a)
            {
                this.DropListeners();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
