/*
 * Wraps the persistence plot as a bottom-docked window. Show builds an OOPlotPers from the scope
 * control alone and sets the menu text. The settings methods and the other lifecycle hooks add
 * nothing to the base class.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagPers : OOMag
    {
        protected OOScopeControl ctrl;
        public OOMagPers(OOScopeControl ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            bool bException = true;
            try
            {
                this.ctrl = ctrl;
                // szCfgMag keeps the capital P here, while the other windows' names are
                // lower-case.
                szCfgMag = "Persistence";
                dockStyle = DockStyle.Bottom;
                szDockStye = "Spectrum Histogram Persistence";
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
            mnuW.Text = "&Persistence View";
            // Unlike the other plots, OOPlotPers receives neither the view, the dock manager nor
            // the menu item.
            ucDock = new OOPlotPers(ctrl);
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
                    // The control reference is dropped first, and the finally block makes sure
                    // base.Dispose still runs.
                    ctrl = null;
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
