/*
 * Handles closing and clean-up for the spectrum magnitude views. A closed zoom view leaves rgZoom,
 * and the last one to go takes its window menu item with it. The mags panel disposes its parts.
 * The selection form places itself over a fractional rectangle of pnlMain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCSpectrumMagZooms
    {
        /// <summary>A zoom view closed: it leaves the list, and the last one takes the Zoom Views menu.</summary>
        void DoEventClose(object o)
        {
            UCSpectrumMagZoom ucmag = o as UCSpectrumMagZoom;
            // Views that are unknown or already removed are ignored, so a second close of the same
            // view does nothing.
            if (ucmag == null || !rgZoom.Contains(ucmag)) return;
            rgZoom.Remove(ucmag);
            ucmag.EventClose -= new SimpleEventObject(DoEventClose);
            if (rgZoom.Count == 0 && mnuW != null)
            {
                mnuWindow.DropDownItems.Remove(mnuW);
                mnuW.Dispose();
                mnuW = null;
            }
        }

        void ReleaseResources()
        {
            while (this.Count != 0)
                this[0].Enable = false;
        }
    }

    public partial class UCSpectrumMags
    {
        void ReleaseResources()
        {
            if (markers != null) markers.Dispose();
            if (measure != null) measure.Dispose();
            if (time != null) time.Dispose();
            if (zoom != null) zoom.Dispose();
            markers = null; measure = null; time = null; zoom = null;
            plot = null;
        }
    }

    public partial class FrmSpectrumSelect
    {
        /// <summary>Places the box over the part Pos/Siz of pnlMain.</summary>
        public void OnLocation()
        {
            if (pnlMain == null || IsDisposed) return;
            int w = pnlMain.ClientSize.Width, h = pnlMain.ClientSize.Height;
            // Pos and Siz are fractions of the panel's client size: Pos.X of 0.25 on a
            // 400-pixel-wide panel puts the box at x = 100. Each side is at least 8 pixels.
            Rectangle rc = new Rectangle((int)Math.Round(Pos.X * w), (int)Math.Round(Pos.Y * h),
                Math.Max(8, (int)Math.Round(Siz.Width * w)), Math.Max(8, (int)Math.Round(Siz.Height * h)));
            Rectangle rcScreen = pnlMain.RectangleToScreen(rc);
            // Bounds are set only when they change, which avoids needless moves and repaints.
            if (Bounds != rcScreen)
                SetBounds(rcScreen.X, rcScreen.Y, rcScreen.Width, rcScreen.Height);
        }
    }
}
