/*
 * Wraps an audio plot panel as one of the scope view's docked windows. The constructor sets the
 * configuration name and dock placement, and Show builds an OOPlotAudio and hands it to the base
 * class through ucDock. Shown and Hide reload and store the panel's own settings in Utils.cfgLast
 * unless a configuration load is under way. SaveSettings and LoadSettings add the panel's settings
 * under the caller's key after the base class's.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOMagAudio : OOMag
    {
        protected OOScopeControl Ctrl;
        /// <summary>
        /// Kept beside ucDock so the settings calls can reach its inner pAudio member without a
        /// cast.
        /// </summary>
        protected OOPlotAudio pAudio;
        public OOMagAudio(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeControl Ctrl, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            // Cleared only after every assignment succeeds; if one throws, the finally block
            // disposes the base part before the exception leaves the constructor.
            bool bException = true;
            try
            {
                this.Ctrl = Ctrl;
                szCfgMag = "audio";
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
            mnuW.Text = "&Audio";
            pAudio = new OOPlotAudio(dockmanager, Ctrl, pView, mnuW);
            ucDock = pAudio;
        }
        protected override void Shown()
        {
            // Skipped while IsConfigLoad is set, and whenever any object in the ucDock, pAudio,
            // pAudio.pAudio chain is null.
            if (!IsConfigLoad && ucDock != null && pAudio != null && pAudio.pAudio != null)
                pAudio.pAudio.LoadSettings(Utils.cfgLast, "osc.view.audio");
        }
        protected override void Hide()
        {
            if (!IsConfigLoad && ucDock != null && pAudio != null && pAudio.pAudio != null)
                pAudio.pAudio.SaveSettings(Utils.cfgLast, "osc.view.audio");
        }
        public override void SaveSettings(Instrumentation.AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
            // With szKey "osc" this writes under "osc.view.audio", the same key that Shown and
            // Hide use with Utils.cfgLast.
            if (ucDock != null && pAudio != null && pAudio.pAudio != null)
                pAudio.pAudio.SaveSettings(cfg, szKey+".view.audio");
        }
        public override void LoadSettings(Instrumentation.AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            if (ucDock != null && pAudio != null && pAudio.pAudio != null)
                pAudio.pAudio.LoadSettings(cfg, szKey + ".view.audio");
        }        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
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
