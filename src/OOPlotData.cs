/*
 * Docks a grid control that lists the view mode's samples, repaints the grid on each update, and
 * exports the same samples as text through OOPlot.ViewData.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
  /// <summary>
  /// Data view: the samples of the view as a table, one row per sample.
  /// </summary>
  public class OOPlotData : OODock1
  {
    public UCOsc2Data ucData;
    protected OOScopeControl Ctrl;
    protected UCDockManager dockmanager;

    public OOPlotData(UCDockManager dockmanager, OOScopeControl Ctrl, OOScopeView pView, ToolStripMenuItem mnuW)
      : base(pView, mnuW, "Data")
    {
      bool fOK = false;
      try
      {
        this.Ctrl = Ctrl;
        this.dockmanager = dockmanager;
        Title = "Data";
        ucData = new UCOsc2Data(Ctrl, ViewMode);
        Controls.Add(ucData);
        fOK = true;
      }
      finally
      {
        // If building fails, the half-made dock is disposed here before the exception propagates.
        if (!fOK) base.Dispose(true);
      }
    }

    protected override void OnUpdate()
    {
      // Only the grid is repainted; nothing is rebuilt here.
      if (ucData != null)
        ucData.dgv.Invalidate();
    }

    public override OOHeaderData ToText(CultureInfo culture)
    {
      return OOPlot.ViewData(ViewMode, culture);
    }

    public override OOHeaderData ToText()
    {
      return ToText(CultureInfo.CurrentCulture);
    }

    protected override void Dispose(bool fDisposing)
    {
      if (fDisposing)
      {
        try
        {
          // Ctrl and the dock manager are passed in from outside, so they are only dropped, not
          // disposed.
          Ctrl = null;
          dockmanager = null;
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
  }
}
