using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The marker over the main plot: it covers the part of the plot the zoom window shows
    /// (the zoom view's Left and Width, fractions of the plot's width). Dragging it moves that
    /// part, dragging its left or right edge sizes it.
    /// </summary>
    public partial class FrmAnaSelect
    {
        // width of the edges that size the marker, in pixels
        private const int nEdge = 6;
        // what the press drags: 0 none, 1 the marker, 2 the left edge, 3 the right edge
        private int drag;
        private double leftDown, widthDown;

        /// <summary>
        /// Mono's windows keep neither opacity nor a transparent colour, so there the marker
        /// would hide the plot under it and stays hidden.
        /// </summary>
        static readonly bool fShaped = Type.GetType("Mono.Runtime") == null;

        private void OnLocation()
        {
            if (IsDisposed || mags0 == null || mags0.plotMain == null)
                return;
            Control pnl = mags0.plotMain.pnlPlotScroll;
            int w = mags0.plotMain.pnlPlot.Width;
            Rectangle rc = new Rectangle((int)Math.Round(mags.view.Left * w), 0,
                Math.Max(4, (int)Math.Round(mags.view.Width * w)), pnl.ClientSize.Height);
            Rectangle rcScreen = pnl.RectangleToScreen(rc);
            if (Bounds != rcScreen)
                SetBounds(rcScreen.X, rcScreen.Y, rcScreen.Width, rcScreen.Height);
        }

        /// <summary>
        /// Shown while the main window and the zoom window are shown.
        /// </summary>
        private void OnParentVisible(object o, EventArgs e)
        {
            if (IsDisposed || mags0 == null || mags == null)
                return;
            bool f = fShaped && mags0.frm.Visible && mags0.frm.WindowState != FormWindowState.Minimized &&
                mags.frm.Visible && mags.frm.WindowState != FormWindowState.Minimized;
            if (Visible != f)
            {
                Visible = f;
                if (f)
                    OnLocation();
            }
        }

        /// <summary>
        /// The marker takes the plot's text colour, the selection colour while its view is
        /// active.
        /// </summary>
        private void OnEventColor()
        {
            OOAnaChannels channels = mags.ctrl.Channels;
            BackColor = mags.view.Active ? channels.SelectionBackColor : channels.DrawFore.color;
            if (IsHandleCreated)
                Invalidate();
        }

        private void OnEventActive(object o)
        {
            OnEventColor();
            if (mags.view.Active && Visible)
                BringToFront();
        }

        private void FrmAnaSelect_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            drag = e.X < nEdge ? 2 : e.X > Width - nEdge ? 3 : 1;
            xDown = Control.MousePosition.X;
            leftDown = mags.view.Left;
            widthDown = mags.view.Width;
            mags.view.Active = true;
        }

        private void FrmAnaSelect_MouseMove(object sender, MouseEventArgs e)
        {
            if (drag == 0)
            {
                Cursor = (e.X < nEdge || e.X > Width - nEdge) ? Cursors.SizeWE : Cursors.SizeAll;
                return;
            }
            double d = (double)(Control.MousePosition.X - xDown) / Math.Max(1, mags0.plotMain.pnlPlot.Width);
            if (drag == 1)
                mags.view.Left = leftDown + d;
            else if (drag == 2)
                mags.view.LeftWidth(leftDown + d, widthDown - d);
            else
                mags.view.LeftWidth(leftDown, widthDown + d);
        }

        private void FrmAnaSelect_MouseUp(object sender, MouseEventArgs e)
        {
            drag = 0;
        }

        /// <summary>
        /// The user cannot close the marker; it goes with its zoom window.
        /// </summary>
        private void FrmAnaSelect_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
        }

        private void mnuShow_Click(object sender, EventArgs e)
        {
            Form frm = mags.frm;
            if (frm.WindowState == FormWindowState.Minimized)
                frm.WindowState = FormWindowState.Normal;
            frm.Show();
            frm.Activate();
        }

        private void mnuClose_Click(object sender, EventArgs e)
        {
            mags.frm.Close();
        }
    }
}
