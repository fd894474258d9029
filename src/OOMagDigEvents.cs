/*
 * Wraps the digital-events plot as a right-docked window over one scope view. Show builds an
 * OOPlotDigEvents with the dock manager, view and menu item, while Shown, Hide and the settings
 * methods leave all work to the base class.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagDigEvents : OOMag
    {
        public OOMagDigEvents(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            bool bException = true;
            try
            {
                // Stored under the name "events" with the same right-docked group string as the
                // other right-hand windows, and with "XY" at the top as the second placement.
                szCfgMag = "events";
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
            mnuW.Text = "&Digital Events";
            ucDock = new OOPlotDigEvents(dockmanager, pView, mnuW);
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
                // This class has nothing of its own to release, so base.Dispose runs for both
                // values of disposing.
                try
                {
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
