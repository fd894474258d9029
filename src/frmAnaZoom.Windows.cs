using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmAnaZoom
    {
        void OnWindowMnuClick(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = fWindowState == FormWindowState.Minimized ? FormWindowState.Normal : fWindowState;
            Show();
            Activate();
        }

        /// <summary>
        /// The zoom whose view turns active comes forward.
        /// </summary>
        void OnEventActive(object o)
        {
            if (mags != null && mags.view != null && mags.view.Active && Visible && !ContainsFocus)
                BringToFront();
        }

        /// <summary>
        /// A zoom window opens as the active view; its marker follows by its own timer.
        /// </summary>
        void FrmAnaZoom_Shown(object sender, EventArgs e)
        {
            FrmAnaZoom_Activated(sender, e);
        }

        /// <summary>
        /// The active zoom window's view is the active one.
        /// </summary>
        void FrmAnaZoom_Activated(object sender, EventArgs e)
        {
            if (mags != null && mags.view != null)
                mags.view.Active = true;
        }

        void FrmAnaZoom_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
                fWindowState = WindowState;
        }

        /// <summary>
        /// The menu strip handles its own overflow.
        /// </summary>
        void menuStrip1_Resize(object sender, EventArgs e)
        {
            menuStrip1.PerformLayout();
        }

        /// <summary>
        /// The marker, the views, the document and this window's own view go; the main
        /// window's controller stays.
        /// </summary>
        void ReleaseResources()
        {
            if (frmSelect != null)
            {
                frmSelect.Dispose();
                frmSelect = null;
            }
            if (mags != null)
            {
                OODigView view = mags.view;
                if (view != null)
                    view.EventActive -= new SimpleEventObject(OnEventActive);
                mags.Dispose();
                mags = null;
                if (ucdock != null)
                {
                    ucdock.Dispose();
                    ucdock = null;
                }
                if (view != null)
                    view.Dispose();
            }
            if (mnuW != null)
            {
                OOControl.ctxWindows.Items.Remove(mnuW);
                mnuW.Dispose();
                mnuW = null;
            }
            if (components != null)
                components.Dispose();
            mags0 = null;
        }
    }

    public partial class FrmAnaZooms
    {
        /// <summary>
        /// One view is active at a time: the main one or a zoom.
        /// </summary>
        void DoEventActive(object o)
        {
            OODigView view = o as OODigView;
            if (view == null || !view.Active)
                return;
            if (mags0.view != view)
                mags0.view.Active = false;
            for (int i = 0; i < Count; i++)
                if (this[i].mags != null && this[i].mags.view != view)
                    this[i].mags.view.Active = false;
        }

        /// <summary>
        /// A closing zoom leaves the list and the window menu.
        /// </summary>
        void DoEventClosing(object o, CancelEventArgs e)
        {
            FrmAnaZoom zoom = o as FrmAnaZoom;
            if (zoom == null || e.Cancel || !rgZoom.Contains(zoom))
                return;
            rgZoom.Remove(zoom);
            zoom.Closing -= pEventClosing;
            if (zoom.mags != null && zoom.mags.view != null)
                zoom.mags.view.EventActive -= pEventActive;
            if (mnuWindow != null && zoom.mnuW != null)
                mnuWindow.DropDownItems.Remove(zoom.mnuW);
        }

        void DisposeZooms()
        {
            for (int i = 0; i < 128 && Count != 0; i++)
            {
                FrmAnaZoom zoom = rgZoom[0];
                zoom.Close();
                // A window that would not close is let go anyway.
                if (rgZoom.Contains(zoom))
                {
                    rgZoom.Remove(zoom);
                    zoom.Dispose();
                }
            }
            if (mags0 != null && mags0.view != null)
                mags0.view.EventActive -= pEventActive;
            mags0 = null;
        }
    }
}
