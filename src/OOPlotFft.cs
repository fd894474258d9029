/*
 * Draws the spectrum of every enabled data channel as one line across the plot, with a frequency
 * ruler below and a magnitude ruler at the left for the front channel, and exports the bins as a
 * table. The FFT engine is the view mode's FftView, and this plot only reads it. Its options
 * become combo boxes in the context menu, and its EventUpdate triggers OnUpdate. Its settings are
 * saved under the plot's key plus ".fft". Mouse drags on the plot or the rulers change FftView's
 * FftPos and FftZoom values.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
  /// <summary>
  /// Spectrum view: the magnitude of each channel's FFT over the view's samples, from the FFT
  /// engine of the view mode (OOScopeFftView / OOScopeChannelFft). The options menu holds the
  /// window, magnitude units, scaling, averaging and frequency axis; dragging the frequency ruler
  /// pans (left button) or zooms (right button).
  /// </summary>
  public class OOPlotFft : OOPlot
  {
    protected OOScopeFftView FftView;
    protected SimpleEvent pEventFft;

    public OOPlotFft(OOScopeView pView, ToolStripMenuItem mnuW)
      : base(pView, mnuW, "Spectrum")
    {
      Boolean fOK = false;
      try
      {
        Title = "FFT";
        FftView = ViewMode.FftView;

        Utils.Helper.Add(pnlPlot, "osc.view.fft");
        Utils.Helper.Add(pnlLeft, "osc.view.fft");
        Utils.Helper.Add(pnlTop, "osc.view.fft");
        Utils.Helper.Add(pnlBottom, "osc.view.fft");
        pnlBottom.Cursor = Cursors.SizeWE;
        pnlTop.Cursor = Cursors.SizeWE;

        mnuContext.Items.Add(new ToolStripSeparator());
        AddOption("Window:", FftView.FftConfig.Window);
        AddOption("Magnitude:", FftView.dB);
        AddOption("Scaling:", FftView.Scaling);
        AddOption("Top:", FftView.ManualScale);
        AddOption("Range:", FftView.ManualScaleRange);
        AddOption("Averaging:", FftView.Average);
        AddOption("Average size:", FftView.AverageSize);
        AddOption("Frequency axis:", FftView.LogHzs);
        AddOption("Zoom:", FftView.FftZoom);
        AddOption("Position:", FftView.FftPos);

        // The handler is kept in a field so that Dispose can remove the same delegate from
        // FftView.EventUpdate.
        pEventFft = new SimpleEvent(OnUpdate);
        FftView.EventUpdate += pEventFft;
        OnEventColor();
        fOK = true;
      }
      finally
      {
        // If building fails, the base is disposed before the exception propagates, so the partly
        // built plot is released.
        if (!fOK) base.Dispose(true);
      }
    }

    void AddOption(string sz, OOValue v)
    {
      // An option the engine does not provide is null and gets no menu entry.
      if (v == null) return;
      var op = new ToolStripMenuItem(sz);
      op.DropDownItems.Add(new OOTSCombo(v, null, 120));
      mnuContext.Items.Add(op);
    }

    protected override void DrawPlot(Graphics g, Int32 w, Int32 h)
    {
      base.DrawPlot(g, w, h);
      if (g == null || w < 2) return;
      OODrawStyle pds = pView.pChannels.DrawStyle;
      OOScopeChannel[] cs = pView.pChannels.ChannelOrder;
      // Channels are walked backwards through ChannelOrder, so the first channel in that order is
      // drawn last and ends up on top.
      for (int n = cs.Length - 1; n >= 0; n--)
      {
        OOScopeChannel c = cs[n];
        if (c == null || !c.Enabled || !c.IsData) continue;
        OOScopeChannelView cv = ViewMode[c.Name];
        if (cv == null || cv.Fft == null || cv.Fft.Data == null) continue;
        double hi = cv.Fft.LimitHigh, lo = cv.Fft.LimitLow;
        // A flat range would divide by zero and an inverted one would flip the trace, so such a
        // channel is skipped.
        if (hi <= lo) continue;
        // One point per pixel column; VAtX keeps the peak of the bins a column covers.
        pds.Points(w + 1);
        int k = 0;
        for (int x = 0; x <= w; x++)
        {
          double v = cv.Fft.VAtX(x, w);
          // Columns with no value (NaN) are left out, and k counts only the points that were
          // filled, so the trace joins across the gaps.
          if (double.IsNaN(v)) continue;
          pds.rgp[k].X = x;
          // LimitHigh maps to the top and LimitLow to the bottom: with h = 200, hi = 0, lo = -100
          // and v = -25, y = 200 * 25 / 100 = 50.
          pds.rgp[k].Y = (float)(h * (hi - v) / (hi - lo));
          k++;
        }
        // At least two points are needed to draw a line.
        if (k > 1) c.PlotAnalog(g, k, 1, false);
      }
    }

    protected override void DrawBottom(Graphics g, Int32 w, Int32 h)
    {
      // The bottom panel also spans the side panels, so the origin moves right by the left panel's
      // width and the width shrinks by both panels, which lines the ruler up with the plot.
      int dxl = pnlLeft.Width;
      g.TranslateTransform(dxl, 0);
      w -= dxl + pnlRight.Width;
      if (w < 2) return;
      Utils.DrawRuler(g, 1, w, h, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush,
        FftView.X2Hz(0, w), FftView.X2Hz(w, w), "Hz");
    }

    protected override void DrawLeft(Graphics g, Int32 w, Int32 h)
    {
      // Only the front channel gets a magnitude ruler, from LimitHigh at the top to LimitLow at
      // the bottom, in its FFT units.
      OOScopeChannel c = pView.pChannels.FrontChannel;
      if (c == null) return;
      OOScopeChannelView cv = ViewMode[c.Name];
      if (cv == null || cv.Fft == null) return;
      Utils.DrawRuler(g, 0, w, h, pView.pChannels.DrawStyle.PlotFont, c.DrawText.brush,
        cv.Fft.LimitHigh, cv.Fft.LimitLow, cv.Fft.Units);
    }

    protected override void DrawTop(Graphics g, Int32 w, Int32 h)
    {
      string sz = "FFT " + FftView.FftConfig.Window.Text + ", " + FftView.dB.Text;
      // The frequency range is added to the title only when the time channel holds data.
      if (pView.pChannels.ChannelTime.IsData)
        sz += ", 0 - " + Utils.NiceValue(FftView.MaxFreq, FftView.MaxFreq / 1000, "Hz");
      Utils.DrawString(g, sz, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush, 2, 2);
    }

    protected override void MouseMove(Object o, Int32 x, Int32 y)
    {
      // dX and dY hold the previous mouse position, so after the subtraction they are the movement
      // since the last call, positive when the mouse moves left or up.
      dX -= x;
      dY -= y;
      if (o == pnlTop || o == pnlBottom || o == pnlPlot)
      {
        // Dragging across the whole width pans by one screen at the current zoom.
        if ((fsHV & (1 | 16)) != 0)
          FftView.FftPos.Value += dX / Math.Max(1, pnlPlot.Width) / FftView.FftZoom.Value * 100;
        // The zoom step is the dragged fraction of the width times the current zoom, so each step
        // changes the zoom by the same proportion at any zoom level.
        if ((fsHV & 4) != 0)
          FftView.FftZoom.Value -= dX / Math.Max(1, pnlPlot.Width) * FftView.FftZoom.Value;
      }
      // The current position is stored for the next move.
      dX = x;
      dY = y;
    }

    /// <summary>
    /// Frequency column and one magnitude column per channel.
    /// </summary>
    public override OOHeaderData ToText(CultureInfo culture)
    {
      OOScopeChannels chs = pView.pChannels;
      System.Collections.Generic.List<OOScopeChannelFft> rg = new System.Collections.Generic.List<OOScopeChannelFft>();
      for (int i = 0; i < chs.Count; i++)
      {
        OOScopeChannelView cv = ViewMode[chs[i].Name];
        // Only enabled channels with at least one bin are exported.
        if (chs[i].Enabled && cv != null && cv.Fft != null && cv.Fft.BLength > 0) rg.Add(cv.Fft);
      }
      if (rg.Count == 0) return null;
      int n = rg[0].BLength;
      // Rows stop at the shortest bin count so that every row has a value in every column:
      // channels with 1024 and 512 bins give 512 rows and three columns.
      for (int j = 1; j < rg.Count; j++) n = Math.Min(n, rg[j].BLength);
      OOHeaderData hd = new OOHeaderData(rg.Count + 1, 1, n);
      // A culture also sets the list separator used between columns; with null, neither is set.
      if (culture != null) { hd.Culture = culture; hd.szListSeparator = culture.TextInfo.ListSeparator; }
      hd.HasLabel = 1;
      hd.Header[0, 0] = "Frequency (Hz)";
      for (int j = 0; j < rg.Count; j++)
        hd.Header[j + 1, 0] = rg[j].Name + " (" + rg[j].Units + ")";
      for (int i = 0; i < n; i++)
      {
        // The frequency column is taken from the first channel's bins.
        hd.Data[0, i] = rg[0].Idx2Hz(i);
        for (int j = 0; j < rg.Count; j++)
          hd.Data[j + 1, i] = rg[j].get_BData(i);
      }
      hd.CommentsAdd();
      hd.Comments.Add("Window", FftView.FftConfig.Window.Text);
      hd.Range = n;
      return hd;
    }

    public override void SaveSettings(AppSettings cfg, string szKey)
    {
      base.SaveSettings(cfg, szKey);
      // The engine's settings sit under a sub-key, so a key of view1 stores them under view1.fft.
      FftView.SaveSettings(cfg, szKey + ".fft");
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
      base.LoadSettings(cfg, szKey);
      FftView.LoadSettings(cfg, szKey + ".fft");
    }

    protected override void Dispose(bool fDisposing)
    {
      if (fDisposing)
      {
        try
        {
          // FftView belongs to the view mode, which disposes it in its Cleanup; here it is only
          // unhooked and dropped.
          if (FftView != null && pEventFft != null) FftView.EventUpdate -= pEventFft;
          FftView = null;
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
