/*
 * Docks the measurement-list control for a view and has it rebuild its list on every data update
 * and on every color change.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
  /// <summary>
  /// Measurements view: the measurement list of the view, kept current with the data.
  /// </summary>
  public class OOPlotMeasure : OODock1
  {
    public UCOsc2Measurements ucMeasure;
    protected OOScopeControl Ctrl;
    protected UCDockManager dockmanager;

    /// <summary>
    /// Unlike OOPlotData, this constructor takes the control before the dock manager.
    /// </summary>
    public OOPlotMeasure(OOScopeControl Ctrl, UCDockManager dockmanager, OOScopeView pView, ToolStripMenuItem mnuW)
      : base(pView, mnuW, "Measurements")
    {
      bool fOK = false;
      try
      {
        this.Ctrl = Ctrl;
        this.dockmanager = dockmanager;
        Title = "Measurements";
        ucMeasure = new UCOsc2Measurements(Ctrl, dockmanager, pView);
        Controls.Add(ucMeasure);
        fOK = true;
      }
      finally
      {
        if (!fOK) base.Dispose(true);
      }
    }

    protected override void OnUpdate()
    {
      if (ucMeasure != null)
        ucMeasure.DoUpdate();
    }

    protected override void OnEventColor()
    {
      OnUpdate();
    }

    protected override void Dispose(bool fDisposing)
    {
      if (fDisposing)
      {
        try
        {
          // Ctrl and the dock manager are passed in, not built here, so they are only dropped.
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
