/*
 * Hosts the zoom-time plot docked on the left. When a plot panel has been assigned from outside,
 * it also opens a selection form owned by the parent form. pnlPlot must be set before Show for
 * that form to appear. Settings go straight to the base class.
 */
using System.Windows.Forms;

namespace Instrumentation {
  public partial class OOMagZoom : OOMag {
    public Control pnlPlot;
    public Control pnlPlotDig;
    Form frmSelect;
    #region Creators & Destructors
    public OOMagZoom(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView,
          ToolStripMenuItem mnu, ToolStripButton btn)
      : base(dockmanager, mnuWindow, pView, mnu, btn) {
      szCfgMag = "zoom";

      // Both dock choices are Left, so this panel has a single dock side.
      dockStyle = dockStyle2 = DockStyle.Left;
      szDockStye = "Zoom";
      szDockStye2 = "Main";
    }
    
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          DisposeResources();
        }
        finally {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    #endregion

    protected override void Show() {
      mnuW.Text = "&Zoom Time";
      ucDock = new OOPlotZoom(pView, mnuW);

      // Only pnlPlot gates the selection form; pnlPlotDig is passed on even when null.
      if(pnlPlot != null) {
        frmSelect = new FrmOsc2Select(pView, null, dockmanager.frmParent, pnlPlot, pnlPlotDig);
        // Showing with the parent form as owner keeps the selection form above it and ties it to
        // that form's lifetime.
        frmSelect.Show(dockmanager.frmParent);
      }
    }

    public override void SaveSettings(AppSettings cfg, string szKey)
    {
      base.SaveSettings(cfg, szKey);
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
      base.LoadSettings(cfg, szKey);

    }
    
   
  }
}
