using System;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// Docking of a view: Show creates ucDock, DoDock hands it to the dock manager and lists it in
    /// the window menu; closing it there (or Enable = false) takes it out again.
    /// </summary>
    public abstract partial class OOMag {
        protected ToolStripButton btn;

        void DoDock() {
            if (ucDock == null) {
                return;
            }
            ucDock.Disposed += new EventHandler(OnDockDisposed);
            if (ucDock.mnuContext != null) {
                ucDock.mnuContext.Items.Add(new ToolStripSeparator());
                ucDock.mnuContext.Items.Add(new ToolStripMenuItem("Close View", null, new EventHandler(mnuDockClose)));
            }
            if (string.IsNullOrEmpty(mnuW.Text)) {
                mnuW.Text = ucDock.Title;
            }
            if (mnuWindow != null && !mnuWindow.DropDownItems.Contains(mnuW)) {
                mnuWindow.DropDownItems.Add(mnuW);
            }
            if (dockmanager != null) {
                dockmanager.Add(ucDock, szDockStye ?? "", szDockStye2 ?? "", dockStyle, dockStyle2);
            }
            DoChecked();
            Shown();
        }

        void DoUndock() {
            OODock dock = ucDock;
            ucDock = null;
            if (dock != null) {
                dock.Disposed -= new EventHandler(OnDockDisposed);
                // Close detaches the dock and lets the manager dispose it.
                if (!dock.IsDisposed) {
                    dock.Close();
                }
                if (!dock.IsDisposed) {
                    dock.Dispose();
                }
            }
            DoClosed();
        }

        /// <summary>
        /// The dock was closed from its frame: the view is off now.
        /// </summary>
        void OnDockDisposed(object sender, EventArgs e) {
            if (sender != ucDock) {
                return;
            }
            ((Control)sender).Disposed -= new EventHandler(OnDockDisposed);
            Hide();
            ucDock = null;
            DoClosed();
        }

        void DoClosed() {
            if (mnuWindow != null && mnuW != null && mnuWindow.DropDownItems.Contains(mnuW)) {
                mnuWindow.DropDownItems.Remove(mnuW);
            }
            DoChecked();
            raise_EventClose(this);
        }

        void DoChecked() {
            if (mnu != null) {
                mnu.Checked = Enable;
            }
            if (btn != null) {
                btn.Checked = Enable;
            }
        }

        void DisposeManaged() {
            Enable = false;
            if (mnu != null) {
                mnu.Click -= new EventHandler(mnu_Click);
            }
            if (btn != null) {
                btn.Click -= new EventHandler(btn_Click);
            }
            if (mnuW != null) {
                mnuW.Click -= new EventHandler(mnuWindow_Click);
                mnuW.Dispose();
                mnuW = null;
            }
            mnu = null;
            btn = null;
            dockmanager = null;
        }
    }
}
