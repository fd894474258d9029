/*
 * Wraps the histogram plot as a bottom-docked window, and Show builds an OOPlotHist. The settings
 * methods also store the view's histogram scale mode and fixed scale value, under keys tied to the
 * window menu and the name "histogram".
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagHist : OOMag
    {
        public OOMagHist(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            bool bException = true;
            try
            {
                // No second dock group or placement is set here, so whatever the base class holds
                // for those fields stays.
                szCfgMag = "histogram";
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
            mnuW.Text = "&Histogram View";
            ucDock = new OOPlotHist(pView, mnuW);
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
            // Unlike the FFT wrapper, this does not check ucDock or Enable: the scaling belongs to
            // pView and is written even when the panel was never built. With szKey "osc" and
            // mnuWindow.Name "w1", the mode goes to "osc.view.w1.histogram.scaling.mode".
            pView.HistScaleMode.SaveSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".scaling.mode");
            pView.HistFixedScale.SaveSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".scaling.value");
        }
        public override void LoadSettings(Instrumentation.AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            pView.HistScaleMode.LoadSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".scaling.mode");
            pView.HistFixedScale.LoadSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".scaling.value");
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
