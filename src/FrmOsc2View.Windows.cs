using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        /// <summary>
        /// The open zoom windows in the order they were made.
        /// </summary>
        public static List<FrmOsc2View> Stick = new List<FrmOsc2View>();

        void OnWindowMnuClick(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = fWindowState == FormWindowState.Minimized ? FormWindowState.Normal : fWindowState;
            Show();
            Activate();
        }

        void OnEventActive(object o)
        {
            if (pView != null && pView.pSelection.Active && Visible)
                OnEventActive();
        }
    }

    public partial class FrmOsc2Views
    {
        /// <summary>
        /// A closing zoom window leaves the list, the window menu and the model.
        /// </summary>
        void DoEventClosing(object o, System.ComponentModel.CancelEventArgs e)
        {
            FrmOsc2View view = o as FrmOsc2View;
            if (view == null || e.Cancel || !rgView.Contains(view))
                return;
            rgView.Remove(view);
            view.Closing -= DoEventClosing;
            if (MagMags != null)
                MagMags.Remove(view.rgMag);
            if (mnuWindow != null && view.mnuW != null)
                mnuWindow.DropDownItems.Remove(view.mnuW);
            OOControl.ctxWindows.Items.Remove(view.mnuW);
            OOScopeView v = view.pView;
            // The view's data goes once the window and its plots are gone.
            view.Disposed += delegate
            {
                if (pModel != null)
                    pModel.DelView(v);
                v.Dispose();
            };
        }

        void Cleanup()
        {
            for (int i = 0; i < 128 && Count > 0; i++)
            {
                FrmOsc2View view = rgView[0];
                view.Close();
                // A window that would not close is let go anyway.
                if (rgView.Contains(view))
                {
                    rgView.Remove(view);
                    view.Dispose();
                }
            }
            MagMags = null;
            frmParent = null;
        }
    }
}
