/*
 * Builds the main time-domain plot. Its constructor sets panel cursors and help ids, places the
 * active-channel list in the top panel, adds context-menu options and five marker arrows, then
 * adds every existing channel and subscribes to channel add and remove, page and buffer changes,
 * state changes and highlight events. Drawing renders the channels in ChannelOrder over the base
 * plot and writes the front channel name and an acquisition summary at the top. It also draws a
 * time ruler at the bottom and a value ruler for the front channel at the left.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace Instrumentation
{
  public partial class OOPlotXT : OOPlot
  {
    /// <summary>
    /// DrawTop returns early while this is null and places the title text just right of it.
    /// </summary>
    protected UCOsc2ActiveChannelList pActiveChannelList;

    protected ToolTip tip, tip2;

    protected OOTSCombo chkPlotThick;
    protected OOTSCombo chkOffsetStyle;
    protected OOTSCombo chkTimePosStyle;
    /// <summary>
    /// Holds the marker arrows in insertion order: time, trigger, trigger high, trigger low,
    /// trigger length. Each one is also a child control of pnlPlot.
    /// </summary>
    protected BindingList<OOOsc2Arrow> rgArrow;

    /// <summary>
    /// Each handler is kept in a field as the exact delegate instance passed to += in the
    /// constructor.
    /// </summary>
    protected SimpleEventObject pEventChannelAdd;
    protected SimpleEventObject pEventChannelRemove;
    protected SimpleEvent pEventPageChange;
    protected SimpleEvent pEventState;
    protected SimpleEvent pEventHighLight;

    protected ToolStripButton btnClose;
    protected ToolStripMenuItem btnPageName;
    protected ToolStripMenuItem btnTrigger;

    protected double tOffsetX;
    protected double tOffsetY;
    protected double vPress;

    #region Creators & Destructors

    public OOPlotXT(OOScopeControl Ctrl, OOScopeView pView)
      : base(pView, null, "Main")
    {
      this.Ctrl = Ctrl;

      Title = "Main time view";
      Text = "Main time view";
      this.Dock = DockStyle.Fill;

      // The side panels get vertical resize cursors and the top and bottom panels get horizontal
      // ones, matching the axis each panel runs along.
      pnlPlot.Cursor = Cursors.Arrow;
      pnlLeft.Cursor = Cursors.SizeNS;
      pnlRight.Cursor = Cursors.SizeNS;
      pnlBottom.Cursor = Cursors.SizeWE;
      pnlTop.Cursor = Cursors.SizeWE;

      tip = new ToolTip();
      tip.IsBalloon = true;
      tip2 = new ToolTip();
      tip2.IsBalloon = true;

      Utils.Helper.Add(pnlLeft, "osc.view.main.left");
      Utils.Helper.Add(pnlRight, "osc.view.main.right");
      Utils.Helper.Add(pnlBottom, "osc.view.main.top");
      Utils.Helper.Add(pnlTop, "osc.view.main.top");
      Utils.Helper.Add(pnlPlot, "osc.view.main.center");

      //Controls
      pActiveChannelList = new UCOsc2ActiveChannelList(Ctrl);
      // Offset horizontally by Utils.WRuler inside the top panel; DrawTop lays out the title
      // relative to this position.
      pActiveChannelList.Location = new Point(Utils.WRuler, 0);
      pnlTop.Controls.Add(pActiveChannelList);

      //Options menu
      mnuContext.Items.Add(new ToolStripSeparator());
      var op = new ToolStripMenuItem("Plot Thickness:");
      // Each OOTSCombo is built over an option object of Ctrl.pChannels, so the chosen values are
      // held on the shared channel set.
      this.chkPlotThick = new OOTSCombo(Ctrl.pChannels.DrawStyle.oLineWidth, null, 100);
      op.DropDownItems.Add(this.chkPlotThick);
      mnuContext.Items.Add(op);

      var btnChkOffsetStyle = new ToolStripMenuItem("Offset Units:");
      this.chkOffsetStyle = new OOTSCombo(Ctrl.pChannels.oOffsetStyle, null, 100);
      btnChkOffsetStyle.DropDownItems.Add(this.chkOffsetStyle);
      mnuContext.Items.Add(btnChkOffsetStyle);
      
      var btnChkTimePosStyle = new ToolStripMenuItem("Time Position Units:");
      this.chkTimePosStyle = new OOTSCombo(Ctrl.pChannels.oTimePosStyle, null, 100);
      btnChkTimePosStyle.DropDownItems.Add(this.chkTimePosStyle);
      mnuContext.Items.Add(btnChkTimePosStyle);

      this.btnPageName = new ToolStripMenuItem("Edit Tab Name", null, OnPageName);
      this.btnPageName.Enabled = false;
      mnuContext.Items.Add(this.btnPageName);

      this.btnTrigger = new ToolStripMenuItem("Trigger Point", null, OnTriggerPoint);
      mnuContext.Items.Add(this.btnTrigger);

      //Arrows
      rgArrow = new BindingList<OOOsc2Arrow>();
      /* The order is important */
      var p_time = new OOOsc2Arrow(pView, OOOsc2ArrowType.Time, null);
      // Each arrow is added to pnlPlot so it appears over the plot, and to rgArrow so the list
      // keeps the fixed order.
      pnlPlot.Controls.Add(p_time);
      rgArrow.Add(p_time);
      var p_trig = new OOOsc2Arrow(pView, OOOsc2ArrowType.Trig, null);
      pnlPlot.Controls.Add(p_trig);
      rgArrow.Add(p_trig);
      var p_trig_high = new OOOsc2Arrow(pView, OOOsc2ArrowType.TrigHigh, null);
      pnlPlot.Controls.Add(p_trig_high);
      rgArrow.Add(p_trig_high);
      var p_trig_low = new OOOsc2Arrow(pView, OOOsc2ArrowType.TrigLow, null);
      pnlPlot.Controls.Add(p_trig_low);
      rgArrow.Add(p_trig_low);
      var p_trig_length = new OOOsc2Arrow(pView, OOOsc2ArrowType.TrigLength, null);
      pnlPlot.Controls.Add(p_trig_length);
      rgArrow.Add(p_trig_length);

      // Channels that exist before construction are added here, because the EventChannelAdd
      // subscription below only covers channels added afterwards.
      for (int i = 0; i < Ctrl.pChannels.Count; i++)
        ChannelAdd(Ctrl.pChannels[i]);

      Utils.Helper.Add(pnlLeft, "osc.view.main.left");
      Utils.Helper.Add(pnlRight, "osc.view.main.right");
      Utils.Helper.Add(pnlBottom, "osc.view.main.top");
      Utils.Helper.Add(pnlTop, "osc.view.main.top");
      Utils.Helper.Add(pnlPlot, "osc.view.main.center");
      
      // Handlers are attached only after the arrows and the existing channels are in place.
      pEventHighLight = DoHL;
      ViewMode.EventHighLight += pEventHighLight;
      pEventChannelAdd = ChannelAdd;
      Ctrl.pChannels.EventChannelAdd += pEventChannelAdd;
      pEventChannelRemove = ChannelRemove;
      Ctrl.pChannels.EventChannelRemove += pEventChannelRemove;
      
      pEventPageChange = DoEventPageChange;
      // Page configuration and buffer configuration changes share the single handler
      // DoEventPageChange.
      Ctrl.pDatCfgPages.Event += pEventPageChange;
      Ctrl.DatCfgBuffers.Event += pEventPageChange;
      
      pEventState = OnEventState;
      Ctrl.EventState += pEventState;

      // OnEventColor runs last, after every child control and subscription has been set up.
      OnEventColor();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DisposeResources();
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

    #region Drawing
    protected override void DrawPlot(Graphics g, Int32 w, Int32 h)
    {
      // Base drawing runs first, then the four-argument overload draws the channels over it in
      // ChannelOrder.
      base.DrawPlot(g,w,h);
      DrawPlot(g, w, h, pView.pChannels.ChannelOrder);
    }

    protected override unsafe void DrawTop(Graphics g, Int32 w, Int32 h)
    {
      double dTime, dmTime;

      if (pActiveChannelList == null)
        return;

      if (pView.pChannels.FrontChannel != null)
        Utils.DrawString(g, pView.pChannels.FrontChannel.Name,
         pView.pChannels.DrawStyle.PlotFont, pView.pChannels.FrontChannel.DrawText.brush, 10, 0);

      string szTitle = "";
      // The sample and frequency summary is built only when a data config with data exists;
      // otherwise only the zoom text can appear. The period is 1 / RealFreq, so 1e6 Hz gives 1e-6
      // s.
      if (pView.pChannels.pDatCfg != null && pView.pChannels.pDatCfg.pDat != null)
      {
        szTitle += pView.pChannels.pDatCfg.SzTime + " - ";
        szTitle += Math.Round(pView.ViewFull.ViewOn.SampleRange) + " Samples at ";
        dmTime = pView.pChannels.ChannelTime.TimeBase.RealFreq;
        szTitle += Utils.NiceValue2(dmTime, 2, "Hz") + " / " + Utils.NiceValue2(1 / dmTime, 2, "s");
      }

      // A zoom below 1 becomes a negative factor, for example 0.25 becomes -4, which is below 1
      // and so is always shown. A zoom above 1 is shown only past 1.001, so exactly 1 shows
      // nothing.
      dTime = pView.pVisible.Zoom;
      if (dTime < 1)
        dTime = -1 / dTime;
      if (dTime > 1.001 || dTime < 1)
        szTitle += " Zoom: " + Utils.NiceValue(dTime, 2, "X") + "  ";

      Point p = pActiveChannelList.Location;
      // The title starts 6 pixels right of the active-channel list and 2 pixels down.
      Utils.DrawString(g, szTitle, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawAxis.brush, p.X + pActiveChannelList.Width + 6, 2);
    }

    protected override void DrawBottom(Graphics g, Int32 w, Int32 h)
    {
      double dTime;

      double off = pView.pChannels.ChannelTime.Range.Value;
      dTime = pView.pChannels.ChannelTime.Offset.VValue;

      int dxl = pnlLeft.Width;
      // Translating by the left panel width and taking both side widths off w limits the ruler to
      // the span under the plot. With offset 0 and range 1 s, the window runs from -0.5 to 0.5 s.
      g.TranslateTransform(dxl, 0);
      w -= dxl + pnlRight.Width;

      Utils.DrawRuler(
        g,
        1, w, h,
        pView.pChannels.DrawStyle.PlotFont,
        pView.pChannels.DrawText.brush,
        true,
        (dTime - (off / 2)),
        (dTime + (off / 2)),
        "s"
        );
    }

    /// <summary>
    /// The first pair of bounds comes from the channel's displayed offset and range. The second
    /// pair uses the real offset and range only for a real channel with a nonzero real range;
    /// otherwise it repeats the displayed values. Example: offset 1, range 4 gives bounds 1 and -3.
    /// A null channel draws nothing.
    /// </summary>
    protected void DrawLeft(Graphics g, Int32 w, Int32 h, OOScopeChannel pChannel)
    {
      double dOff = 0, dffOff = 0;

      if (pChannel != null)
      {
        double off;
        double dRng;

        dffOff = pChannel.Offset.VValue;
        off = pChannel.Range.Value;
        dRng = off;
        dOff = dffOff;

        // A zero real range would give two equal bounds, so the displayed values are kept in that
        // case.
        if (pChannel.IsReal && pChannel.Range.Real != 0)
        {
          dOff = pChannel.Offset.Real;
          dRng = pChannel.Range.Real;
        }

        Utils.DrawRuler(
          g,
          0, w, h,
          pView.pChannels.DrawStyle.PlotFont,
          pChannel.DrawText.brush,
          -dffOff + (off / 2),
          -dffOff - (off / 2),
          -dOff + (dRng / 2),
          -dOff - (dRng / 2),
          pChannel.Range.Type
          );
      }
    }

    protected override void DrawLeft(Graphics g, Int32 w, Int32 h)
    {
      // The front channel may be null, in which case the overload draws nothing.
      DrawLeft(g, w, h, pView.pChannels.FrontChannel);
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Adds two spaces for each character s is short of l; a zero or negative shortfall leaves s
    /// unchanged.
    /// </summary>
    protected String SzFill(String s, Int32 l)
    {
      Int32 i;
      Int32 ll = l - s.Length;

      for (i = 0; i < ll * 2; i++)
        s = s + " ";

      return s;
    }
    #endregion

    #region Save/Load
    /// <summary>
    /// Only the base settings are saved and loaded, because this plot adds no keys of its own.
    /// </summary>
    public override void SaveSettings(AppSettings cfg, string szKey)
    {
      base.SaveSettings(cfg, szKey);
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
      base.LoadSettings(cfg, szKey);
    }

    #endregion

  } /* class OOPlotXT <Main Buffer> */
} /* namespace Instrumentation */
