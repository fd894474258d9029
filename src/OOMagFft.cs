/*
 * Wraps the FFT spectrum plot as a bottom-docked window. Show builds an OOPlotFft from the view
 * and menu item. The settings methods save and restore that plot's own settings after the base
 * class's, but only while Enable is set and the plot exists.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagFft : OOMag
    {
        public OOMagFft(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            bool bException = true;
            try
            {
                szCfgMag = "spectrum";
                dockStyle = DockStyle.Bottom;
                // Sets no second placement, unlike the right-docked windows, which use "XY" with
                // Top.
                dockStyle2 = DockStyle.None;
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
            mnuW.Text = "&FFT View";
            ucDock = new OOPlotFft(pView,mnuW);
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
            // Keys nest under the window menu's name: with szKey "osc" and mnuWindow.Name "w1",
            // the plot writes under "osc.view.w1.spectrum". The cast matches the type that Show
            // assigns to ucDock.
            if(Enable && ucDock != null)
                ((OOPlotFft)ucDock).SaveSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag);
        }
        public override void LoadSettings(Instrumentation.AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            if(Enable && ucDock != null)
                ((OOPlotFft)ucDock).LoadSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag);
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
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
