using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation {
  /// <summary>
  /// XY view: one channel against another over the samples the mode picks: the selection
  /// rectangle (axes follow the selection's levels), the selected time span, the visible range
  /// or the whole acquisition (axes are the channels' full ranges). The X and Y channels and the
  /// mode are chosen in the options menu.
  /// </summary>
  public partial class OOPlotXY {

    /// <summary>
    /// Opens the options on the X/Y choice, as for a view just added.
    /// </summary>
    public void DoEventOptions() {
      if (splBtn != null && splBtn.Owner != null && splBtn.Owner.Visible)
        splBtn.ShowDropDown();
    }

    /// <summary>
    /// The lists are refilled from the channels each time the options open.
    /// </summary>
    void DoEventSelectOpen(object o, System.ComponentModel.CancelEventArgs e) {
      fmyselect = true;
      ucselect.cboX.Items.Clear();
      ucselect.cboY.Items.Clear();
      for (int i = 0; i < pView.pChannels.Count; i++) {
        OOScopeChannel c = pView.pChannels[i];
        if (c == null || c.IsTime) continue;
        ucselect.cboX.Items.Add(c.Name);
        ucselect.cboY.Items.Add(c.Name);
      }
      if (pChannelX != null) ucselect.cboX.SelectedItem = pChannelX.Name;
      if (pChannelY != null) ucselect.cboY.SelectedItem = pChannelY.Name;
      ucselect.lstMode.SelectedIndex = ModeToList(txymode);
      ucselect.pnlXY.Size = new Size(ucselect.pnlXY.Width, Math.Max(60, Math.Min(200, 16 * (ucselect.cboX.Items.Count + 2))));
      ucselect.lstMode.Height = ucselect.lstMode.PreferredHeight;
      fmyselect = false;
    }
    bool fmyselect;

    // The list shows "Selection rectangle", "Selected time domain", "Visible", "Full".
    static int ModeToList(TXYMode m) {
      switch (m) {
      case TXYMode.SelectionRectangle: return 0;
      case TXYMode.SelectionTime: return 1;
      case TXYMode.Visible: return 2;
      default: return 3;
      }
    }

    static TXYMode ListToMode(int i) {
      switch (i) {
      case 0: return TXYMode.SelectionRectangle;
      case 1: return TXYMode.SelectionTime;
      case 2: return TXYMode.Visible;
      default: return TXYMode.Full;
      }
    }

    void DoEventSelect() {
      if (fmyselect) return;
      if (ucselect.cboX.SelectedItem != null)
        pChannelX = pView.pChannels[(string)ucselect.cboX.SelectedItem];
      if (ucselect.cboY.SelectedItem != null)
        pChannelY = pView.pChannels[(string)ucselect.cboY.SelectedItem];
      if (ucselect.lstMode.SelectedIndex >= 0)
        txymode = ListToMode(ucselect.lstMode.SelectedIndex);
      DoTheDo();
    }

    /// <summary>
    /// A removed X or Y channel is replaced by the first channel left.
    /// </summary>
    void DoEventChannelRemove(object o) {
      OOScopeChannel c = o as OOScopeChannel;
      if (c == null) return;
      OOScopeChannel first = null;
      for (int i = 0; i < pView.pChannels.Count; i++)
        if (pView.pChannels[i] != c && !pView.pChannels[i].IsTime) { first = pView.pChannels[i]; break; }
      if (pChannelX == c) pChannelX = first;
      if (pChannelY == c) pChannelY = first;
      DoTheDo();
    }

    /// <summary>
    /// Applies the choice: the view mode that gives the samples, and the title.
    /// </summary>
    void DoTheDo() {
      switch (txymode) {
      case TXYMode.Full: ViewMode = pView.ViewFull; break;
      case TXYMode.Visible: ViewMode = pView.ViewVisible; break;
      default: ViewMode = pView.ViewSelection; break;
      }
      Title = "XY" + (Index + 1) + ": " + (pChannelX != null ? pChannelX.Name : "-") + " / " + (pChannelY != null ? pChannelY.Name : "-");
      Text = Title;
      OnUpdate();
    }

    /// <summary>
    /// The level span an axis shows for channel c: the selection's levels in rectangle mode,
    /// else the channel's full range.
    /// </summary>
    void AxisOf(OOScopeChannel c, out double lo, out double hi) {
      OOScopeChannelView cv = ViewMode[c.Name];
      if (txymode == TXYMode.SelectionRectangle && cv != null) {
        hi = cv.LevelTop;
        lo = cv.LevelBottom;
      }
      else {
        hi = c.High;
        lo = c.Low;
      }
    }

    protected override void DrawPlot(Graphics g, Int32 w, Int32 h) {
      base.DrawPlot(g, w, h);
      if (g == null || pChannelX == null || pChannelY == null || ViewMode == null) return;
      if (!pChannelX.IsData || !pChannelY.IsData) return;
      OOScopeViewOn vo = ViewMode.ViewOn;
      int first = (int)Math.Round(vo.SampleFirst), last = (int)Math.Round(vo.SampleLast);
      last = Math.Min(last, Math.Min(pChannelX.ValidSamples, pChannelY.ValidSamples) - 1);
      int n = last - first + 1;
      if (n < 1) return;
      double xlo, xhi, ylo, yhi;
      AxisOf(pChannelX, out xlo, out xhi);
      AxisOf(pChannelY, out ylo, out yhi);
      if (xhi == xlo || yhi == ylo) return;
      OODrawStyle pds = pView.pChannels.DrawStyle;
      pds.Points(n);
      for (int i = 0; i < n; i++) {
        pds.rgp[i].X = (float)(w * (pChannelX[first + i] - xlo) / (xhi - xlo));
        pds.rgp[i].Y = (float)(h * (yhi - pChannelY[first + i]) / (yhi - ylo));
      }
      pds.Plot(g, w, h, pChannelY.DrawPlot.pen, pds.rgp, 0, n, pds.XYDots ? TPlotStyle.Dots : TPlotStyle.Lines, false, false, false, false);
    }

    protected override void DrawLeft(Graphics g, Int32 w, Int32 h) {
      if (pChannelY == null) return;
      double lo, hi;
      AxisOf(pChannelY, out lo, out hi);
      Utils.DrawRuler(g, 0, w, h, pView.pChannels.DrawStyle.PlotFont, pChannelY.DrawText.brush, hi, lo, pChannelY.Units);
    }

    protected override void DrawBottom(Graphics g, Int32 w, Int32 h) {
      if (pChannelX == null) return;
      int dxl = pnlLeft.Width;
      g.TranslateTransform(dxl, 0);
      w -= dxl + pnlRight.Width;
      if (w < 2) return;
      double lo, hi;
      AxisOf(pChannelX, out lo, out hi);
      Utils.DrawRuler(g, 1, w, h, pView.pChannels.DrawStyle.PlotFont, pChannelX.DrawText.brush, lo, hi, pChannelX.Units);
    }

    protected override void DrawTop(Graphics g, Int32 w, Int32 h) {
      Utils.DrawString(g, Title, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush, 2, 2);
    }

    /// <summary>
    /// The X and Y samples as two columns.
    /// </summary>
    public override OOHeaderData ToText(CultureInfo culture) {
      if (pChannelX == null || pChannelY == null || ViewMode == null) return null;
      OOScopeViewOn vo = ViewMode.ViewOn;
      int first = (int)Math.Round(vo.SampleFirst), last = (int)Math.Round(vo.SampleLast);
      last = Math.Min(last, Math.Min(pChannelX.ValidSamples, pChannelY.ValidSamples) - 1);
      int n = last - first + 1;
      if (n < 1) return null;
      OOHeaderData hd = new OOHeaderData(2, 1, n);
      if (culture != null) { hd.Culture = culture; hd.szListSeparator = culture.TextInfo.ListSeparator; }
      hd.Header[0, 0] = pChannelX.Name + " (" + pChannelX.Units + ")";
      hd.Header[1, 0] = pChannelY.Name + " (" + pChannelY.Units + ")";
      for (int i = 0; i < n; i++) {
        hd.Data[0, i] = pChannelX[first + i];
        hd.Data[1, i] = pChannelY[first + i];
      }
      hd.CommentsAdd();
      hd.Range = n;
      return hd;
    }
  }
}
