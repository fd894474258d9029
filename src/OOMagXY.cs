/*
 * Hosts one numbered XY plot panel that can dock right or bottom. The index separates several
 * instances in their config key and is passed on to the plot. Show creates the plot, and Shown
 * calls its DoEventOptions unless a config load is running. Saving and loading go to the plot
 * itself, not to the base class.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
  public class OOMagXY : OOMag
  {
    public Int32 Index = 0;

    #region Creators & Destructors

    // Bottom-Right Dock
    public OOMagXY(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, Int32 Index)
      : base(dockmanager, mnuWindow, pView, null, null)
    {
      this.Index = Index;
      // Index 2 gives the key segment "xy2", so each numbered instance has its own settings.
      szCfgMag = "xy" + Index;
      dockStyle = DockStyle.Right;
      dockStyle2 = DockStyle.Bottom;
      szDockStye = "XY";
      szDockStye2 = "Measure Data Cursor Audio Current";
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
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    #endregion

    protected override void Show()
    {
      ucDock = new OOPlotXY(dockmanager.frmParent, pView, mnuW, Index);
    }

    protected override void Shown()
    {
      // IsConfigLoad is true only around the plot's LoadSettings call below, so DoEventOptions is
      // skipped during that window.
      if (IsConfigLoad)
        return;

      if (ucDock == null)
        return;

      ((OOPlotXY)ucDock).DoEventOptions();
    }

    protected override void Hide()
    {

    }

    #region Save/Load

    public override void SaveSettings(AppSettings cfg, string szKey)
    {
      // Nothing is saved when the plot has not been created, and base SaveSettings is not called
      // here.
      if (ucDock != null)
        ((OOPlotXY)ucDock).SaveSettings(cfg, szKey);
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
      IsConfigLoad = true;
      
      if (ucDock != null)
        ((OOPlotXY)ucDock).LoadSettings(cfg, szKey);

      IsConfigLoad = false;
    }
    #endregion

  }
}
