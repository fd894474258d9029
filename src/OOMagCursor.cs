/*
 * Wraps the cursor plot as a right-docked window over one scope view. Show builds an OOPlotCursor
 * from the dock manager, view and menu item, and configuration is left entirely to the base class.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagCursor : OOMag
    {
        public OOMagCursor(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            // Set to false only at the end of the try; any earlier throw makes the finally block
            // dispose the base part before the exception propagates.
            bool bException = true;
            try
            {
                szCfgMag = "cursor";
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
            mnuW.Text = "&Cursor";
            ucDock = new OOPlotCursor(dockmanager, pView, mnuW);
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
                }
                finally
                {
                    // This class has no fields of its own to release, so disposing just forwards
                    // to the base, and the else branch does the same when disposing is false.
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
