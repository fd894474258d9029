using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        void FrmOsc2View_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (tsTools2 != null)
                tsTools2.RemoveWindow(this);
        }
        void FrmOsc2View_Activated(object sender, EventArgs e)
        {
            if (tsTools2 != null)
                tsTools2.SetWindow(this);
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
        /// Only runs for main-form parents with a desktop manager, and only for the first three
        /// views in Stick.
        /// </summary>
        void FrmOsc2View_VisibleChanged(object sender, EventArgs e)
        {
            MainForm mF = frmParent as MainForm;
            if (mF == null)
                return;
            if (mF.desktopManager == null)
                return;
            int pos = Stick.IndexOf(this);
            if (pos < 0 || pos > 2)
                return;
            switch (pos)
            {
                // Hiding view 0 or 1 shows its partner: the other of the pair when ucD2 is
                // visible, otherwise view 2. With fewer than three views in Stick, these indexes
                // throw.
                case 0:
                    if (!Visible)
                    {
                        if (mF.desktopManager.ucD2.Visible)
                            Stick[1].Visible = true;
                        else
                            Stick[2].Visible = true;
                    }
                    break;
                case 1:
                    if (!Visible)
                    {
                        if (mF.desktopManager.ucD2.Visible)
                            Stick[0].Visible = true;
                        else
                            Stick[2].Visible = true;
                     }
                    break;
                case 2:
                    if (!Visible)
                    {
                        // When view 2 hides and views 0 and 1 are hidden too, the help forms are
                        // shown again so some window stays visible; the dock's active content, or
                        // pSelect when there is only one help form, is left out.
                        if (!Stick[0].Visible && !Stick[1].Visible)
                        {
                            int n = FormHelp.fFormHelp.Count;
                            if (n > 1)
                            {
                                foreach (Form frm in FormHelp.fFormHelp)
                                    if (frm != Stick[1].ucDockManager.Dock.ActiveContent as Form)
                                        frm.Visible = true;
                            }
                            else if (n == 1)
                            {
                                foreach (Form frm in FormHelp.fFormHelp)
                                    if (frm != pSelect)
                                        frm.Visible = true;
                            }
                        }
                    }
                    else if (pnlCenter.Visible)
                    {
                        // When view 2 becomes visible with its centre panel showing, the other
                        // help forms are hidden, but only if one of them is visible or there is
                        // just one.
                        int n = FormHelp.fFormHelp.Count;
                        bool any = false;
                        if (n > 1)
                        {
                            foreach (Form frm in FormHelp.fFormHelp)
                            {
                                if (frm == this)
                                    continue;
                                if (frm.Visible)
                                    any = true;
                            }
                        }
                        else if (n == 1)
                        {
                            any = true;
                        }
                        if (any)
                            foreach (Form frm in FormHelp.fFormHelp)
                            {
                                if (frm == this)
                                    continue;
                                if (frm.Visible)
                                    frm.Visible = false;
                            }
                    }
                    break;
            }

        }
 
        void OnEventActive()
        {
            // Brings this view forward when its selection is activated in the main plot.
            Focus();
        }

    }
}
