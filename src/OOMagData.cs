/*
 * Wraps the data plot as a right-docked window. It stores the scope control at construction and
 * passes it, with the view and menu item, to a new OOPlotData in Show. It adds nothing to the base
 * class's Shown, Hide or settings handling.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagData : OOMag
    {
        /// <summary>
        /// This field is private, unlike the protected control field in the other wrappers, so
        /// subclasses cannot reach it.
        /// </summary>
        OOScopeControl Ctrl;
        public OOMagData(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeControl Ctrl, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            bool bException = true;
            try
            {
                this.Ctrl = Ctrl;
                // szCfgMag names this window "data". The dock fields place it on the right, and
                // the second pair is set to "XY" and Top.
                szCfgMag = "data";
                dockStyle = DockStyle.Right;
                szDockStye = "Measure Data Cursor Audio Current Events";
                szDockStye2 = "XY";
                dockStyle2= DockStyle.Top;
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
            mnuW.Text = "&Data";
            ucDock = new OOPlotData(dockmanager, Ctrl, pView, mnuW);
        }
        protected override void Shown()
        {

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
                    // Cleared before base.Dispose, which sits in the finally block so it runs even
                    // if this step fails.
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
