using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
public partial class OOCbo
{
  /// <summary>
  /// The box takes the style's font; without a style it keeps its own.
  /// </summary>
  void OnEventDrawStyle() {
    if(DrawStyle == null || DrawStyle.Font == null)
      return;
    this.Font = DrawStyle.Font;
  }

  void ReleaseResources() {
    if(DrawStyle != null && EventDrawStyle != null)
      DrawStyle.EventStyle -= EventDrawStyle;
    DrawStyle = null;
    SetValue(null);
  }
}

public partial class OOLbx
{
  void OnEventDrawStyle() {
    if(DrawStyle == null || DrawStyle.Font == null)
      return;
    this.Font = DrawStyle.Font;
  }

  /// <summary>
  /// The list shows the value's presets.
  /// </summary>
  void DoEventMinMax() {
    BeginUpdate();
    Items.Clear();
    for(int i = 0; i < Value.Preset.Count; i++)
      Items.Add(Value.Preset[i]);
    EndUpdate();
  }

  /// <summary>
  /// A selection made in the list goes to the value; DoEvent, which shows the value's index,
  /// changes nothing then.
  /// </summary>
  protected override void OnSelectedIndexChanged(EventArgs e) {
    base.OnSelectedIndexChanged(e);
    if(Value != null && SelectedIndex >= 0 && SelectedIndex != Value.Index)
      Value.Index = SelectedIndex;
  }

  void ReleaseResources() {
    if(Value != null) {
      Value.Event -= pEvent;
      Value.EventMinMax -= pEventMinMax;
      Value.EventEnabled -= pEventEnabled;
      Value = null;
    }
    if(DrawStyle != null && EventDrawStyle != null)
      DrawStyle.EventStyle -= EventDrawStyle;
    DrawStyle = null;
    if(tt != null) {
      tt.Dispose();
      tt = null;
    }
  }
}

public partial class OOTsAutoHideLabels
{
  /// <summary>
  /// The labels show only while every item fits on the strip at its full width.
  /// </summary>
  protected void DoAutoHideLabels() {
    if(!Visible)
      return;
    int w = Padding.Horizontal;
    for(int i = 0; i < Items.Count; i++)
      w += Items[i].GetPreferredSize(Size.Empty).Width + Items[i].Margin.Horizontal;
    bool fShow = w <= DisplayRectangle.Width;
    for(int i = 0; i < Items.Count; i++)
      if(Items[i] is ToolStripLabel && Items[i].Available != fShow)
        Items[i].Available = fShow;
  }
}

public partial class OOTsAwgPlot
{
  /// <summary>
  /// A click turns the clicked component on or off; then every entry shows the channel's state.
  /// With a null sender only the entries are brought in line.
  /// </summary>
  void OnChannelClick(object o, EventArgs e) {
    if(Ctrl == null)
      return;
    if(o == mnuFM) Ctrl.ShowFM = !Ctrl.ShowFM;
    else if(o == mnuAM) Ctrl.ShowAM = !Ctrl.ShowAM;
    else if(o == mnuCarrier) Ctrl.ShowCarrier = !Ctrl.ShowCarrier;
    else if(o == mnuOutput) Ctrl.ShowOutput = !Ctrl.ShowOutput;
    mnuFM.Checked = Ctrl.ShowFM;
    mnuAM.Checked = Ctrl.ShowAM;
    mnuCarrier.Checked = Ctrl.ShowCarrier;
    mnuOutput.Checked = Ctrl.ShowOutput;
  }

  /// <summary>
  /// Loaded settings may have changed the components since the menu was last shown.
  /// </summary>
  void ComponentsDropDownOpening(object o, EventArgs e) {
    OnChannelClick(null, null);
  }

  void ReleaseResources() {
    if(mnuChannels != null)
      mnuChannels.DropDownOpening -= ComponentsDropDownOpening;
    Ctrl = null;
  }
}

public partial class OOTsAwgPlot2
{
  void ReleaseResources() {
    Ctrl = null;
  }
}

public partial class UCTSCboLbl
{
  /// <summary>
  /// A label and combo for a menu or tool strip, w pixels wide; the label takes w / lblratio.
  /// </summary>
  public UCTSCboLbl(OOValue pValue, int w, double lblratio)
    : base(new OOCboLbl(pValue, null)) {
    try {
      cbo = (OOCboLbl)Control;
      cbo.lblratio = lblratio;
      AutoSize = false;
      Size = new Size(w, cbo.cbo.Height);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// Return belongs to the box; an open menu would take it as a click on this item, the one
  /// under the pointer, and close before the box commits its typed text.
  /// </summary>
  protected override bool ProcessDialogKey(Keys keyData) {
    return false;
  }

  void ReleaseResources() {
    cbo = null;
  }
}

public partial class OOOsc2Button
{
  void OnEventDrawStyle() {
    if(pModel == null || pModel.pChannels.DrawStyle.Font == null)
      return;
    this.Font = pModel.pChannels.DrawStyle.Font;
  }

  void ReleaseResources() {
    if(pModel != null && pEventDrawStyle != null)
      pModel.pChannels.DrawStyle.EventStyle -= pEventDrawStyle;
    pEventDrawStyle = null;
  }
}

public partial class OOOsc2ButtonSingle
{
  void ReleaseResources() {
    if(pModel != null && pEvent != null) {
      pModel.pChannels.EventData -= pEvent;
      pModel.pChannels.ChannelTime.TimePosition.EventEnabled -= pEvent;
    }
    pEvent = null;
  }
}

public partial class OOOsc2ButtonRun
{
  void ReleaseResources() {
    if(pModel != null) {
      if(pEventState != null)
        pModel.EventState -= pEventState;
      if(pEventData != null)
        pModel.pChannels.EventData -= pEventData;
    }
    pEventState = null;
    pEventData = null;
  }
}

public partial class OOBtn
{
  void OnEventDrawStyle() {
    if(DrawStyle == null || DrawStyle.Font == null)
      return;
    this.Font = DrawStyle.Font;
  }

  void ReleaseResources() {
    if(DrawStyle != null && pEventDrawStyle != null)
      DrawStyle.EventStyle -= pEventDrawStyle;
    DrawStyle = null;
  }
}
}
