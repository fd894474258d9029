using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        void FrmOsc2View_FormClosed(object sender, FormClosedEventArgs e)
        {
            Stick.Remove(this);
        }
        void FrmOsc2View_Activated(object sender, EventArgs e)
        {
            // The active zoom window's selection is the active one on the main plot.
            if (pView != null && pView.pSelection != null)
                pView.pSelection.Active = true;
        }
        /// <summary>
        /// Maximizes once, only when the active child is something other than the selection window.
        /// </summary>
        void FrmOsc2View_Shown(object sender, EventArgs e)
        {
            foreach (Form child in MdiChildren)
            {
                if (child is FrmOsc2Select || child != ActiveMdiChild)
                    continue;
                Debug.Print("Zoom window temporary Maximized ");
                WindowState = FormWindowState.Maximized;
                Utils.Helper.frmHelp.BringToFront();
                break;
            }
        }
        void FrmOsc2View_Resize(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The selection box follows this window's visibility by itself (FrmOsc2Select), so
        /// nothing else depends on it here.
        /// </summary>
        void FrmOsc2View_VisibleChanged(object sender, EventArgs e)
        {
            if (pSelect != null && !pSelect.IsDisposed)
            {
                pSelect.boUpdLv = true;
                pSelect.Timer_Tick(this, null);
            }
        }

        void OnEventActive()
        {
            // Brings this view forward when its selection is activated in the main plot.
            Focus();
        }

    }
}
