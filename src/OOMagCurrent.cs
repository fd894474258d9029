/*
 * Wraps the current-levels plot as a right-docked window of the scope. The constructor stores the
 * control and the dock placement, Show builds an OOPlotCurrent from that control, and the settings
 * calls pass straight to the base class with nothing added.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagCurrent : OOMag
    {
        protected OOScopeControl Ctrl;
        /// <summary>
        /// The base always gets Ctrl.rgView[0] as its view, and that argument is read before the
        /// try block, so a null Ctrl throws without reaching the Dispose fallback.
        /// </summary>
        public OOMagCurrent(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeControl Ctrl, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, Ctrl.rgView[0], mnu, btn)
        {
            bool bException = true;
            try
            {
                this.Ctrl = Ctrl;
                szCfgMag = "current";
                dockStyle = DockStyle.Right;
                szDockStye = "Measure Data Cursor Audio Current Events";
                szDockStye2 = "XY";
                dockStyle2 = DockStyle.Top;
                bException = false;
            }
            finally
            {
                if (bException)
                    base.Dispose(true);
            }
        }
        protected override void Show()
        {
            mnuW.Text = "Current &Levels";
            ucDock = new OOPlotCurrent(dockmanager, Ctrl, mnuW);
        }
        protected override void Hide()
        {
        }
        public override void SaveSettings(Instrumentation.AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
        }
        public override void LoadSettings(Instrumentation.AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Drops the reference to the control; base.Dispose sits in the finally block,
                    // so it runs even if this step throws.
                    Ctrl = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
