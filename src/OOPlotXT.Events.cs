using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
  public partial class OOPlotXT
  {
    #region Channels
    /// <summary>
    /// Each channel gets an arrow on the plot marking its zero level; the arrow keeps the channel
    /// in its Tag-free pChannel field so it can be found again on remove.
    /// </summary>
    protected void ChannelAdd(object o)
    {
      OOScopeChannel pChannel = o as OOScopeChannel;
      if (pChannel == null || rgArrow == null)
        return;
      for (int i = 0; i < rgArrow.Count; i++)
        if (rgArrow[i].pChannel == pChannel)
          return;
      var arrow = new OOOsc2Arrow(pView, OOOsc2ArrowType.Channel, pChannel);
      pnlPlot.Controls.Add(arrow);
      rgArrow.Add(arrow);
      OnUpdate();
    }

    protected void ChannelRemove(object o)
    {
      OOScopeChannel pChannel = o as OOScopeChannel;
      if (pChannel == null || rgArrow == null)
        return;
      for (int i = rgArrow.Count - 1; i >= 0; i--)
      {
        if (rgArrow[i].pChannel != pChannel)
          continue;
        OOOsc2Arrow arrow = rgArrow[i];
        rgArrow.RemoveAt(i);
        pnlPlot.Controls.Remove(arrow);
        arrow.Dispose();
      }
      OnUpdate();
    }
    #endregion

    #region Events
    /// <summary>
    /// A page or buffer change shows other data; the tab name can be edited only on a stored
    /// page, not on the live acquisition (page 0).
    /// </summary>
    protected void DoEventPageChange()
    {
      if (Ctrl == null)
        return;
      btnPageName.Enabled = Ctrl.pDatCfgPages.Enabled && Ctrl.pDatCfgPages.Index > 0;
      OnUpdate();
    }

    /// <summary>
    /// The acquisition state is shown in the top strip.
    /// </summary>
    protected void OnEventState()
    {
      DoRedraw(pnlTop);
    }

    protected void OnPageName(object o, EventArgs e)
    {
      if (Ctrl == null || Ctrl.pDatCfgPages.Index <= 0)
        return;
      using (FrmOsc2PageName frm = new FrmOsc2PageName(Ctrl, Ctrl.pDatCfgPages.Index))
      {
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog(FindForm());
      }
      OnUpdate();
    }

    /// <summary>
    /// Brings the trigger point back to the middle of the screen.
    /// </summary>
    protected void OnTriggerPoint(object o, EventArgs e)
    {
      OOScopeChannelTime ct = pView.pChannels.ChannelTime;
      if (ct.Offset.Enabled)
        ct.Offset.VValue = 0;
    }
    #endregion

    #region Dispose
    protected void DisposeResources()
    {
      if (Ctrl != null)
      {
        if (pEventChannelAdd != null) Ctrl.pChannels.EventChannelAdd -= pEventChannelAdd;
        if (pEventChannelRemove != null) Ctrl.pChannels.EventChannelRemove -= pEventChannelRemove;
        if (pEventPageChange != null)
        {
          Ctrl.pDatCfgPages.Event -= pEventPageChange;
          Ctrl.DatCfgBuffers.Event -= pEventPageChange;
        }
        if (pEventState != null) Ctrl.EventState -= pEventState;
      }
      if (ViewMode != null && pEventHighLight != null)
        ViewMode.EventHighLight -= pEventHighLight;
      if (rgArrow != null)
      {
        while (rgArrow.Count > 0)
        {
          OOOsc2Arrow arrow = rgArrow[0];
          rgArrow.RemoveAt(0);
          arrow.Dispose();
        }
        rgArrow = null;
      }
      if (tip != null) { tip.Dispose(); tip = null; }
      if (tip2 != null) { tip2.Dispose(); tip2 = null; }
    }
    #endregion
  }
}
