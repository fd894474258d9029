using System.Windows.Forms;

namespace Instrumentation {
  public partial class OOMagZoom {
    /// <summary>
    /// The selection box over the main plot goes with the zoom view.
    /// </summary>
    protected override void Hide() {
      if (frmSelect != null) {
        frmSelect.Dispose();
        frmSelect = null;
      }
    }

    void DisposeResources() {
      Hide();
      pnlPlot = null;
      pnlPlotDig = null;
    }
  }
}
