/*
 * Draws, for each enabled data channel, the share of samples in each level bin as a line whose
 * distance from the left edge is that share, with a level ruler for the front channel and a
 * percentage ruler below. The Scale property decides which share reaches the right edge. Both
 * DrawPlot and DrawBottom read Scale, so the bars and the ruler use the same figure. The base
 * class's pEventUpdate is subscribed to the view's two scale values, so changing either one
 * redraws the plot, and Dispose removes those subscriptions. ToText exports a level column and a
 * percentage column per channel.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
  /// <summary>
  /// Histogram view: for each channel, how often each level occurs among the view's samples.
  /// The level axis runs bottom to top like the time plot; the bars grow from the left. With auto
  /// scale the fullest bin reaches the right edge, in manual scaling the right edge is the fixed
  /// percentage of the view (pView.HistScaleMode / HistFixedScale).
  /// </summary>
  public class OOPlotHist : OOPlot
  {
    public OOPlotHist(OOScopeView pView, ToolStripMenuItem mnuW)
      : base(pView, mnuW, "Histogram")
    {
      Boolean fOK = false;
      try
      {
        Title = "Histogram";
        Utils.Helper.Add(pnlPlot, "osc.view.histogram");
        Utils.Helper.Add(pnlLeft, "osc.view.histogram");
        Utils.Helper.Add(pnlBottom, "osc.view.histogram");

        mnuContext.Items.Add(new ToolStripSeparator());
        var op = new ToolStripMenuItem("Scale:");
        op.DropDownItems.Add(new OOTSCombo(pView.HistScaleMode, null, 120));
        op.DropDownItems.Add(new OOTSCombo(pView.HistFixedScale, null, 120));
        mnuContext.Items.Add(op);
        pView.HistScaleMode.Event += pEventUpdate;
        pView.HistFixedScale.Event += pEventUpdate;
        OnEventColor();
        fOK = true;
      }
      finally
      {
        if (!fOK) base.Dispose(true);
      }
    }

    /// <summary>
    /// Fraction of the samples at the right edge.
    /// </summary>
    double Scale
    {
      get
      {
        // Index 1 is manual scaling. The fixed value is a percentage, so 25 gives 0.25: a bin
        // holding a quarter of the samples reaches the right edge.
        if (pView.HistScaleMode.Index == 1)
          return pView.HistFixedScale.Value / 100;
        double m = 0;
        for (int i = 0; i < pView.pChannels.Count; i++)
        {
          OOScopeChannel c = pView.pChannels[i];
          OOScopeChannelView cv = ViewMode[c.Name];
          // Auto scale takes the fullest bin over all enabled data channels, so every channel
          // shares one horizontal scale.
          if (c.Enabled && c.IsData && cv != null && cv.pHist != null)
            m = Math.Max(m, cv.pHist.Max);
        }
        // With no data the scale is 1 rather than 0, which keeps the divisions in DrawPlot finite.
        return m > 0 ? m : 1;
      }
    }

    protected override void DrawPlot(Graphics g, Int32 w, Int32 h)
    {
      base.DrawPlot(g, w, h);
      if (g == null || h < 2) return;
      // Scale walks all channels, so it is read once per draw rather than once per channel.
      double scale = Scale;
      OODrawStyle pds = pView.pChannels.DrawStyle;
      OOScopeChannel[] cs = pView.pChannels.ChannelOrder;
      for (int n = cs.Length - 1; n >= 0; n--)
      {
        OOScopeChannel c = cs[n];
        if (c == null || !c.Enabled || !c.IsData) continue;
        OOScopeChannelView cv = ViewMode[c.Name];
        if (cv == null || cv.pHist == null) continue;
        double[] d = cv.pHist.Data;
        if (d == null) continue;
        // The bins cover the channel's full range; each is placed at its level on the channel's
        // own vertical scale.
        pds.Points(d.Length);
        for (int i = 0; i < d.Length; i++)
        {
          // Each bin's level is placed using the channel's own vertical scale and position.
          pds.rgp[i].Y = (float)c.VH2Y(cv.pHist.Idx2Volt(i), h, cv.ViewOn.SY, cv.ViewOn.PY);
          // Shares above the scale are clamped to the right edge: with w = 400 and scale 0.2, a
          // bin of 0.05 lands at x = 100 and a bin of 0.3 lands at x = 400.
          pds.rgp[i].X = (float)(w * Math.Min(1.0, d[i] / scale));
        }
        c.PlotAnalog(g, d.Length, 1, false);
      }
    }

    /// <summary>
    /// The ruler shows the front channel's level range in its units, LevelTop at the top and
    /// LevelBottom at the bottom.
    /// </summary>
    protected override void DrawLeft(Graphics g, Int32 w, Int32 h)
    {
      OOScopeChannel c = pView.pChannels.FrontChannel;
      if (c == null) return;
      OOScopeChannelView cv = ViewMode[c.Name];
      if (cv == null) return;
      Utils.DrawRuler(g, 0, w, h, pView.pChannels.DrawStyle.PlotFont, c.DrawText.brush, cv.LevelTop, cv.LevelBottom, c.Units);
    }

    protected override void DrawBottom(Graphics g, Int32 w, Int32 h)
    {
      // As in the spectrum plot, the ruler is shifted past the left panel and narrowed by both
      // side panels. It runs from 0 to 100 * Scale percent, for example 0 to 20 for a scale of
      // 0.2.
      int dxl = pnlLeft.Width;
      g.TranslateTransform(dxl, 0);
      w -= dxl + pnlRight.Width;
      if (w < 2) return;
      Utils.DrawRuler(g, 1, w, h, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush, 0, 100 * Scale, "%");
    }

    protected override void DrawTop(Graphics g, Int32 w, Int32 h)
    {
      // The sample count is rounded for display.
      Utils.DrawString(g, "Histogram of " + Math.Round(ViewMode.ViewOn.SampleRange) + " samples",
        pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush, 2, 2);
    }

    /// <summary>
    /// Level column and one percentage column per channel.
    /// </summary>
    public override OOHeaderData ToText(CultureInfo culture)
    {
      System.Collections.Generic.List<OOScopeChannelView> rg = new System.Collections.Generic.List<OOScopeChannelView>();
      for (int i = 0; i < pView.pChannels.Count; i++)
      {
        OOScopeChannel c = pView.pChannels[i];
        OOScopeChannelView cv = ViewMode[c.Name];
        // Here a channel needs only to be enabled and to have bin data; unlike DrawPlot, IsData is
        // not checked.
        if (c.Enabled && cv != null && cv.pHist != null && cv.pHist.Data != null) rg.Add(cv);
      }
      if (rg.Count == 0) return null;
      // The row count comes from the first channel. The i < d.Length check stops a shorter channel
      // early, so no value is written in its remaining rows.
      int n = rg[0].pHist.Data.Length;
      // Each channel takes two columns, level then percentage, so three channels give six columns.
      OOHeaderData hd = new OOHeaderData(2 * rg.Count, 1, n);
      if (culture != null) { hd.Culture = culture; hd.szListSeparator = culture.TextInfo.ListSeparator; }
      for (int j = 0; j < rg.Count; j++)
      {
        hd.Header[2 * j, 0] = rg[j].pChannel.Name + " (" + rg[j].pChannel.Units + ")";
        hd.Header[2 * j + 1, 0] = rg[j].pChannel.Name + " (%)";
        double[] d = rg[j].pHist.Data;
        for (int i = 0; i < n && i < d.Length; i++)
        {
          hd.Data[2 * j, i] = rg[j].pHist.Idx2Volt(i);
          // Bins hold fractions of the samples and are exported as percentages, so 0.05 becomes 5.
          hd.Data[2 * j + 1, i] = 100 * d[i];
        }
      }
      hd.CommentsAdd();
      hd.Range = n;
      return hd;
    }

    protected override void Dispose(bool fDisposing)
    {
      if (fDisposing)
      {
        try
        {
          // pView's scale values must still exist here, so this plot has to be disposed before the
          // view's DestroyView frees them.
          if (pView != null)
          {
            pView.HistScaleMode.Event -= pEventUpdate;
            pView.HistFixedScale.Event -= pEventUpdate;
          }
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
