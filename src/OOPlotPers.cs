/*
 * Draws the rulers of a persistence plot. The bottom ruler spans the time window centred on the
 * time offset. The left ruler sets the front channel's displayed offset and range against the
 * offset and range stored per channel in the control's persistence settings. SzFill pads a string
 * with spaces, and ToText gives no header data.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Instrumentation
{
  public partial class OOPlotPers : OOPlot
  {
    protected ToolTip tip, tip2;
    protected ToolStripButton btnClear;

    protected double tOffsetX;
    protected double tOffsetY;
    protected double vPress;

    #region Creators & Destructors

    protected override void Dispose(Boolean disposing)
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
    #region protected void DrawBottom(int w, int h, Graphics g)
    protected override void DrawBottom(Graphics g, Int32 w, Int32 h)
    {
      double dTime;

      // Example: range 0.01 s and offset 0.02 s give a ruler from 0.015 to 0.025 s.
      double off = pView.pChannels.ChannelTime.Range.Value;
      dTime = pView.pChannels.ChannelTime.Offset.VValue;

      int dxl = pnlLeft.Width;
      // Shifting by the left panel width and taking both side panel widths off w lines the ruler
      // up with the plot area between them.
      g.TranslateTransform(dxl, 0);
      w -= dxl + pnlRight.Width;

      Utils.DrawRuler(
        g,
        1, w, h,
        pView.pChannels.DrawStyle.PlotFont,
        pView.pChannels.DrawText.brush,
        (dTime - (off / 2)),
        (dTime + (off / 2)),
        "s"
        );

    }

    protected override void DrawLeft(Graphics g, Int32 w, Int32 h)
    {
      double dOff = 0, dffOff = 0;
      double off;
      OOScopeChannel pChannel = null;

      int ind = pView.pChannels.FrontChannelIndex;

      pChannel = pView.pChannels.FrontChannel;

      // The index check keeps reads inside the ChOffset and ChRange arrays. Nothing is drawn when
      // there is no front channel, when it is not real, or when its index is outside those arrays.
      if (pChannel != null && pChannel.IsReal && ind >= 0 && ind < Ctrl.Pers.ChOffset.Length)
      {
        double dRng;

        dffOff = pChannel.Offset.VValue;
        off = pChannel.Range.Value;
        dOff = Ctrl.Pers.ChOffset[ind];
        dRng = Ctrl.Pers.ChRange[ind];

        // Example: displayed offset 1 and range 4 give first bounds 1 and -3; stored offset 0 and
        // range 2 give second bounds 1 and -1.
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
    #endregion
    #endregion

    #region protected String SzFill(String s,Int32 l)
    /// <summary>
    /// Appends two spaces for each character s is short of l, so "ab" with l 5 gets six spaces.
    /// When s already has l or more characters, it is returned unchanged.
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
    /// Returns null, so this plot contributes no header data.
    /// </summary>
    public override OOHeaderData ToText()
    {
      OOHeaderData ret = null;

      return ret;
    }



    public override void SaveSettings(AppSettings cfg, string szKey)
    {
      base.SaveSettings(cfg, szKey);
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
      base.LoadSettings(cfg, szKey);
    }

    #endregion

  } /* class OOPlotPers <Main Buffer> */
} /* namespace Instrumentation */
