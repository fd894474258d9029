using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Instrumentation {
  /// <summary>
  /// Zoom plot that follows the view selection: it draws the channel traces and rulers, and
  /// overlays highlight panels and tooltips whenever the view raises its highlight event.
  /// </summary>
  public class OOPlotZoom: OOPlot {
    /// <summary>
    /// Holds the delegate subscribed in the constructor so that UnSetEvent can remove the same
    /// instance from ViewMode.EventHighLight.
    /// </summary>
    private SimpleEvent pEventHighLight;

    public OOPlotZoom(OOScopeView pView, ToolStripMenuItem mnuW) :
      base(pView, mnuW, "Zoom") {
      // fOK becomes true only after every setup step succeeds; if any step throws, the finally
      // block disposes the base so a half-built plot does not stay subscribed or keep its
      // controls.
      Boolean fOK = false;
      try {
        ViewMode = pView.ViewSelection;
        // The left panel is widened to the ruler width plus 15 pixels so the level ruler drawn by
        // DrawLeft fits beside the plot.
        System.Drawing.Size size = new System.Drawing.Size(Utils.WRuler + 15, Utils.WRuler + 15);
        pnlLeft.Size = size;

        Utils.Helper.Add(pnlPlot, "osc.view.zoom");
        Utils.Helper.Add(pnlLeft, "osc.view.zoom");
        Utils.Helper.Add(pnlRight, "osc.view.zoom");
        Utils.Helper.Add(pnlTop, "osc.view.zoom");
        Utils.Helper.Add(pnlBottom, "osc.view.zoom");

        pnlPlot.Cursor = Cursors.NoMove2D;
        pnlLeft.Cursor = Cursors.NoMoveVert;
        pnlRight.Cursor = Cursors.NoMoveVert;
        pnlBottom.Cursor = Cursors.NoMoveHoriz;
        pnlTop.Cursor = Cursors.NoMoveHoriz;

        pEventHighLight = new SimpleEvent(DoHL);
        ViewMode.EventHighLight += pEventHighLight;
        OnEventColor();
        OnEventConfig();
        fOK = true;
      } finally {
        if(!fOK) base.Dispose(true);
      }
    }

    /// <summary>
    /// Places the highlight panels and tooltips from normalized view coordinates, where 0..1 spans
    /// the plot panel; for example, with w = 400, an HLP X of 0.25 and an HLS width of 0.5 give a
    /// panel at x = 100 that is 200 pixels wide.
    /// </summary>
    protected void DoHL() {
      int i, j;
      double v;
      int w;
      OODrawStyle pds = null;
      double dx, dy, x, y;
      int h;
      string sz = null;

      if(!Visible) return;
      // Leaves the current highlights untouched while the lock panel is shown.
      if(lockHL != null && lockHL.Visible) return;

      // Old highlights are hidden before new ones are placed, and the timer is restarted so the
      // new set gets a full display period.
      HideHL();
      StartTimerHL();

      h = pnlPlot.Height;
      w = pnlPlot.Width;

      pds = pView.pChannels.DrawStyle;

      // Bounded by both arrays, so extra highlight entries beyond the available panels are
      // ignored; entries whose X lies outside 0..1 are skipped as off-plot.
      for(i = 0; i < ViewMode.HLP.Length && i < rgpnlHL.Length; i++) {
        if(ViewMode.HLP[i].X < 0 || ViewMode.HLP[i].X > 1) continue;
        x = ViewMode.HLP[i].X * w;
        y = ViewMode.HLP[i].Y * h;
        dx = ViewMode.HLS[i].Width * w;
        dy = ViewMode.HLS[i].Height * h;
        // A zero extent becomes one line width, centred on the point: with a LineWidth of 3, dx
        // becomes 3 and x moves back by 1.5 pixels so the thin bar straddles the trace.
        if(dx == 0) {
          dx = pds.LineWidth;
          x -= pds.LineWidth / 2.0;
        }
        if(dy == 0) {
          dy = pds.LineWidth;
          y -= pds.LineWidth / 2.0;
        }

        // A highlight spanning the whole axis is inset by 10 pixels on each side; with w = 400 it
        // is placed at x = 10 and is 380 pixels wide.
        if(ViewMode.HLP[i].X == 0 && ViewMode.HLS[i].Width == 1) {
          x = 10;
          dx = w - 20;
        }
        if(ViewMode.HLP[i].Y == 0 && ViewMode.HLS[i].Height == 1) {
          y = 10;
          dy = h - 20;
        }

        rgpnlHL[i].Location = new System.Drawing.Point((Int32)x, (Int32)y);
        rgpnlHL[i].Size = new System.Drawing.Size((Int32)dx, (Int32)dy);
        rgpnlHL[i].Visible = true;
      }

      // Tooltips are skipped when their text is empty or their X lies outside 0..1; Y is clamped
      // to 0..1 instead, so a tip above or below the plot is pinned to its edge.
      for(j = 0; j < ViewMode.HLText.Length && j < rgTipHL.Length; j++) {
        if(string.IsNullOrEmpty(ViewMode.HLText[j]) ||
          ViewMode.HLPoint[j].X < 0 || ViewMode.HLPoint[j].X > 1) continue;

        sz = ViewMode.HLText[j];
        v = ViewMode.HLPoint[j].Y;
        if(v < 0) v = 0;
        if(v > 1) v = 1;
        v *= h;

        // The tip is first shown for 1 ms, then marked active and shown again with a 20000 ms
        // duration at the same pixel position.
        rgTipHL[j].Show(sz, pnlPlot, (Int32)(ViewMode.HLPoint[j].X * w), (Int32)v, 1);
        rgTipHL[j].Active = true;
        rgTipHL[j].Show(sz, pnlPlot, (Int32)(ViewMode.HLPoint[j].X * w), (Int32)v, 20000);
        StartTimerHL();
      }
    }

    // The zoom view draws the channels over the selection, with its time and level rulers.
    protected override void DrawPlot(Graphics g, Int32 w, Int32 h) {
      base.DrawPlot(g, w, h);
      DrawPlot(g, w, h, pView.pChannels.ChannelOrder);
    }

    /// <summary>
    /// The ruler is shifted right by the left panel's width and narrowed by both side panels so its
    /// ticks line up with the plot area; below 2 pixels of width nothing is drawn.
    /// </summary>
    protected override void DrawBottom(Graphics g, Int32 w, Int32 h) {
      int dxl = pnlLeft.Width;
      g.TranslateTransform(dxl, 0);
      w -= dxl + pnlRight.Width;
      if(w < 2) return;
      Utils.DrawRuler(g, 1, w, h, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush,
        ViewMode.ViewOn.TimeFirst, ViewMode.ViewOn.TimeLast, "s");
    }

    /// <summary>
    /// Draws the level ruler for the front channel from LevelTop down to LevelBottom in that
    /// channel's units; nothing is drawn when there is no front channel or it has no view in
    /// ViewMode.
    /// </summary>
    protected override void DrawLeft(Graphics g, Int32 w, Int32 h) {
      OOScopeChannel c = pView.pChannels.FrontChannel;
      if(c == null) return;
      OOScopeChannelView cv = ViewMode[c.Name];
      if(cv == null) return;
      Utils.DrawRuler(g, 0, w, h, pView.pChannels.DrawStyle.PlotFont, c.DrawText.brush, cv.LevelTop, cv.LevelBottom, c.Units);
    }

    public override void SaveSettings(AppSettings cfg, string szKey) {
      base.SaveSettings(cfg, szKey);
    }

    public override void LoadSettings(AppSettings cfg, string szKey) {
      base.LoadSettings(cfg, szKey);
    }

    /// <summary>
    /// On explicit disposal the unsubscribe runs inside try so the base disposal still happens if
    /// removing the handler throws.
    /// </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      if(fDisposing) {
        try {
          UnSetEvent();
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }

    private void UnSetEvent() {
      ViewMode.EventHighLight -= pEventHighLight;
    }
  }

  public partial class OOPlotXY: OOPlot {
    private OOScopeChannel pChannelX, pChannelY;
    private Label lblRemoved;
    private Form frmParent;
    private SimpleEventObject EventChannelRemove;
    private TXYMode txymode;
    private int Index;
    private UCOsc2XYSelect ucselect;
    private System.Windows.Forms.ToolStripControlHost tsXY;
    private System.Windows.Forms.ToolStripControlHost tsMode;

    /// <summary>
    /// The title is one-based: Index 0 gives "XY#1".
    /// </summary>
    public OOPlotXY(Form frmParent, OOScopeView pView, ToolStripMenuItem mnuW, int Index) :
      base(pView, mnuW, "XY#" + (Index + 1).ToString()) {
      Boolean fOK = false;
      try {
        mnuContext.Items.Add(new System.Windows.Forms.ToolStripSeparator());
        this.frmParent = frmParent;
        this.Index = Index;
        // The initial mode depends on pView.Top: Visible when it is set, SelectionRectangle
        // otherwise; LoadSettings uses the same rule as its default.
        if(pView.Top) {
          txymode = TXYMode.Visible;
        } else {
          txymode = TXYMode.SelectionRectangle;
        }

        // The selector's XY panel and mode list are hosted directly inside the context menu, and
        // both raise DoEventSelect when changed.
        ucselect = new UCOsc2XYSelect();
        tsXY = new System.Windows.Forms.ToolStripControlHost(ucselect.pnlXY);
        mnuContext.Items.Add(tsXY);
        tsMode = new System.Windows.Forms.ToolStripControlHost(ucselect.lstMode);
        mnuContext.Items.Add(tsMode);

        mnuContext.Opening += new System.ComponentModel.CancelEventHandler(DoEventSelectOpen);

        pnlTop.Controls.Add(tstrip);
        Utils.Helper.Add(splBtn, "osc.view.xy.select");

        // The first two channels in pView.pChannels are the default X and Y axes until settings
        // are loaded.
        pChannelX = pView.pChannels[0];
        pChannelY = pView.pChannels[1];

        ucselect.EventXY += new SimpleEvent(DoEventSelect);
        ucselect.EventMode += new SimpleEvent(DoEventSelect);

        EventChannelRemove = new SimpleEventObject(DoEventChannelRemove);
        pView.pChannels.EventChannelRemove += EventChannelRemove;
        OnEventColor();
        fOK = true;
      } finally {
        if(!fOK) base.Dispose(true);
      }
    }

    /// <summary>
    /// Keys are grouped per XY plot: with szKey "osc" and Index 2 they become
    /// "osc.view.xy.2.channelx" and so on; a missing channel is stored as the name "none". The base
    /// saves under the same extended key.
    /// </summary>
    public override void SaveSettings(AppSettings cfg, string szKey) {
      string sz;
      szKey += ".view.xy." + Index;
      if(pChannelX != null) sz = pChannelX.Name; else sz = "none";
      cfg.Set(szKey + ".channelx", sz);
      if(pChannelY != null) sz = pChannelY.Name; else sz = "none";
      cfg.Set(szKey + ".channely", sz);
      cfg.Set(szKey + ".txymode", (int)txymode);

      base.SaveSettings(cfg, szKey);
    }

    /// <summary>
    /// Channels are looked up by their stored names, with defaults "C1" and "C2"; the mode falls
    /// back to the Top-based default when no stored value exists. DoTheDo runs only after the base
    /// settings are loaded.
    /// </summary>
    public override void LoadSettings(AppSettings cfg, string szKey) {
      szKey += ".view.xy." + Index;
      pChannelX = pView.pChannels[cfg.Get(szKey + ".channelx", "C1")];
      pChannelY = pView.pChannels[cfg.Get(szKey + ".channely", "C2")];
      if(pView.Top) txymode = TXYMode.Visible;
      else txymode = TXYMode.SelectionRectangle;
      txymode = (TXYMode)cfg.Get(szKey + ".txymode", (int)txymode);

      base.LoadSettings(cfg, szKey);

      DoTheDo();
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      if(fDisposing) {
        try {
          UnSetEvent();
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }

    private void UnSetEvent() {
      pView.pChannels.EventChannelRemove -= EventChannelRemove;
    }
  }

  /// <summary>
  /// Plot of the spectrum window: it draws the window envelope and, for each enabled channel with
  /// an FFT size, its time-domain samples multiplied by that envelope. It has no menu item and
  /// hides its tool strip, and it redraws on FftView.EventUpdate.
  /// </summary>
  public class OOPlotFftWindow: OOPlot {
    public OOPlotFftWindow(OOScopeView pView) :
      base(pView, null, "SpectrumWindow") {
      Boolean fOK = false;
      try {
        tstrip.Visible = false;

        Utils.Helper.Add(pnlLeft, "osc.view.fftwindow");
        Utils.Helper.Add(pnlRight, "osc.view.fftwindow");
        Utils.Helper.Add(pnlPlot, "osc.view.fftwindow");
        Utils.Helper.Add(pnlTop, "osc.view.fftwindow");
        Utils.Helper.Add(pnlBottom, "osc.view.fftwindow");

        ViewMode.FftView.EventUpdate += pEventUpdate;
        OnEventColor();
        fOK = true;
      } finally {
        if(!fOK) base.Dispose(true);
      }
    }

    private void UnSetEvent() {
      ViewMode.FftView.EventUpdate -= pEventUpdate;
    }

    protected override void OnUpdate() {
      base.OnUpdate();
    }

    protected override unsafe void DrawPlot(Graphics g, Int32 w, Int32 h) {
      int i;
      int n;
      OODrawStyle pds = null;
      double d;
      double[] g1 = null;
      double fMax;

      base.DrawPlot(g, w, h);
      if(g == null) return;

      OOScopeChannelView cv = null;

      // nFullSample is SampleRange minus 1, with a minimum of 1, and is the x divisor, so sample i
      // lands at w·i/nFullSample; for example, a SampleRange of 101 with w = 500 gives 5 pixels
      // per sample.
      if(pView.pFull.SampleRange <= 0) return;

      cv = ViewMode[0];
      if(cv == null) return;

      int nFirstSample = (int)cv.ViewOn.SampleFirst;
      int nFullSample = (int)(cv.ViewOn.SampleRange - 1);
      if(nFullSample < 1) nFullSample = 1;
      int nViewSample = (int)cv.ViewOn.SampleRangeUp;
      if(nViewSample < 2) return;

      int nTotalSample = pView.pChannels[0].Samples;

      if(nTotalSample < 2) return;
      pds = pView.pChannels.DrawStyle;
      pds.Points(nTotalSample);


      g1 = ViewMode.FftView.Envelope;
      // The envelope must have exactly one entry per channel sample, and its maximum must be
      // positive, because every point is divided by fMax.
      if(g1 == null || g1.Length != nTotalSample) return;
      fMax = ViewMode.FftView.WindowMax;
      if(fMax <= 0) return;

      for(i = 0; i < nViewSample; i++) {
        pds.rgp[i].X = (float)(1.0 * w * i / nFullSample);
        // The envelope fills the upper half of the plot: g1 equal to fMax maps to Y = 0, and g1
        // equal to 0 maps to h/2; with h = 200 and a ratio of 0.5, Y is 50.
        pds.rgp[i].Y = (float)(h * (1 - g1[i + nFirstSample] / fMax) / 2);
      }
      pds.PlotAnalog(g, pView.pChannels.DrawText.pen, pView.pChannels.DrawText.brush, nViewSample, 1.0 * w / nFullSample, false);

      OOScopeChannel[] cs = pView.pChannels.ChannelOrder;
      if(cs == null) return;
      // Channels are walked from the end of ChannelOrder, so the first channel in the order is
      // drawn last, over the others.
      for(n = cs.Length - 1; n >= 0; n--) {
        OOScopeChannel c = cs[n];
        // Disabled channels, reference channels, and channels without data or with an FFT size of
        // 0 are not drawn.
        if(c == null || !c.Enabled || c.IsRef || c.rgData == null ||
          c.pDatCfg == null || c.pDatCfg.pDat == null || c.pDatCfg.pDat->FFTSize == 0) continue;

        cv = ViewMode[c.Name];
        if(cv == null) continue;

        d = c.Range.Value;
        // y1 is the channel value at the vertical centre of the selection, and d becomes the value
        // span the selection covers; a non-positive span is skipped to avoid dividing by it.
        double y1 = c.Offset.VValue + d * (ViewMode.ViewOn.pLoc.Y + ViewMode.ViewOn.pSize.Height / 2.0 - 0.5);
        d *= ViewMode.ViewOn.pSize.Height;
        if(d <= 0) continue;

        double fMean = cv.Fft.Comp.Mean;

        for(i = 0; i < nViewSample; i++) {
          pds.rgp[i].X = (float)(1.0 * w * i / nFullSample);
          // Each sample has the FFT mean removed and is scaled by the normalized window value, so
          // the trace tapers where the window does; it is then offset by y1 and divided by d to
          // give a fraction of the plot height.
          pds.rgp[i].Y = (float)(h * (0.5 - (y1 + (c.rgData[i + nFirstSample] - fMean) * g1[i + nFirstSample] / fMax) / d));
        }
        c.PlotAnalog(g, nViewSample, 1.0 * w / nFullSample, false);
      }
    }

    /// <summary>
    /// The level ruler uses the front channel's range type as its unit label; nothing is drawn if
    /// that channel has no view.
    /// </summary>
    protected override void DrawLeft(Graphics g, Int32 w, Int32 h) {
      OOScopeChannelView cv = null;

      cv = ViewMode[pView.pChannels.FrontChannelName];
      if(cv == null) return;
      Utils.DrawRuler(g, 0, w, h, pView.pChannels.DrawStyle.PlotFont,
        (Brush)cv.pChannel.DrawText.brush,
        (double)cv.LevelTop, (double)cv.LevelBottom, cv.pChannel.Range.Type);
    }

    protected override void DrawTop(Graphics g, Int32 w, Int32 h) {
      Utils.DrawString(g, "Window function and windowed time domain waveforms", pView.pChannels.DrawStyle.PlotFont,
        (Brush)pView.pChannels.DrawText.brush, 2, 2);
    }

    /// <summary>
    /// Before the subtraction, dX and dY hold the previous mouse position, so afterwards they are
    /// the previous minus the current position. On the top or bottom panel, flag 1 pans and flag 4
    /// zooms: with a plot 500 pixels wide, a 50-pixel leftward drag at zoom 2 adds 5 to FftPos, and
    /// with flag 4 it lowers FftZoom by 0.2.
    /// </summary>
    protected override void MouseMove(Object o, Int32 x, Int32 y) {
      dX -= x;
      dY -= y;
      if(o == pnlTop || o == pnlBottom) {
        if((fsHV & 1) != 0) {
          ViewMode.FftView.FftPos.Value +=
            ((double)dX) / pnlPlot.Width / ViewMode.FftView.FftZoom.Value * 100;
        }
        if((fsHV & 4) != 0) {
          ViewMode.FftView.FftZoom.Value -=
            ((double)dX) / pnlPlot.Width * ViewMode.FftView.FftZoom.Value;
        }
      }
      // The current position is stored for the next call's difference.
      dX = x;
      dY = y;
    }

    /// <summary>
    /// Unsubscribing inside try ensures the base disposal still runs if removing the FftView
    /// handler throws.
    /// </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      if(fDisposing) {
        try {
          UnSetEvent();
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }
  }
}
