/*
 * Builds WinForms controls and tool strips that mirror model objects (OOValue, OODrawStyle,
 * OOAwgControl, OOScopeControl). They do this by subscribing delegates to the models' events and
 * calling the same handlers once at construction to pick up the current state. Every constructor
 * here catches a failure, disposes the half-built control and rethrows, so subscriptions made
 * before the failure are released. Every Dispose(true) runs ReleaseResources first and the base
 * dispose in a finally, so the base still runs if releasing throws. The tab controls mirror a
 * value's preset list as tabs and write the selected tab's text back to the value, while MenuHelp
 * adds a help menu with a click-to-identify mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Cryptography;


namespace Instrumentation
{
public partial class OOCbo : ComboBox2
{
  /// <summary>
  /// Margin is assigned after Init because Init resets it to Padding(1); swapping the two lines
  /// would lose the caller's margin.
  /// </summary>
  public OOCbo(OOValue Value, OODrawStyle DrawStyle, DockStyle ds, FlatStyle fs, Padding margin) {
    try {
      Init(Value, DrawStyle, ds, fs);
      this.Margin = margin;
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  public OOCbo(OOValue Value, OODrawStyle DrawStyle, DockStyle ds, FlatStyle fs) {
    try {
      Init(Value, DrawStyle, ds, fs);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// The overloads without a FlatStyle use Flat, and those without a DockStyle also dock to Top.
  /// </summary>
  public OOCbo(OOValue Value, OODrawStyle DrawStyle, DockStyle ds) {
    try {
      Init(Value, DrawStyle, ds, FlatStyle.Flat);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  public OOCbo(OOValue Value, OODrawStyle DrawStyle, Padding margin) {
    try {
      Init(Value, DrawStyle, DockStyle.Top, FlatStyle.Flat);
      this.Margin = margin;
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  public OOCbo(OOValue Value, OODrawStyle DrawStyle) {
    try {
      Init(Value, DrawStyle, DockStyle.Top, FlatStyle.Flat);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// The style handler is subscribed before SetValue, and OnEventDrawStyle is called once at the
  /// end to apply the current style. With a null DrawStyle nothing is subscribed, so
  /// OnEventDrawStyle must then cope without a style.
  /// </summary>
  public void Init(OOValue Value, OODrawStyle DrawStyle, DockStyle ds, FlatStyle fs) {
    this.DrawStyle = DrawStyle;
    this.Dock = ds;
    FlatStyle = fs;
    this.Margin = new Padding(1);

    if(DrawStyle != null) {
      EventDrawStyle = OnEventDrawStyle;
      DrawStyle.EventStyle += EventDrawStyle;
    }

    SetValue(Value);

    OnEventDrawStyle();
  }

  /// <summary>
  /// Kept so the same delegate instance can be unsubscribed from DrawStyle.EventStyle later.
  /// </summary>
  OODrawStyle DrawStyle;
  SimpleEvent EventDrawStyle;

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOLbx : ListBox
{
  OOValue Value;
  OODrawStyle DrawStyle;
  SimpleEvent EventDrawStyle;
  /// <summary>
  /// Each handler is stored in a field so the identical delegate can later be removed from Value's
  /// events.
  /// </summary>
  SimpleEvent pEvent;
  SimpleEvent pEventMinMax;
  SimpleEvent pEventEnabled;
  ToolTip tt;
  protected int prevhi;

  /// <summary>
  /// DrawStyle is dereferenced without a check, so unlike OOCbo this list needs a non-null style.
  /// After subscribing, the handlers run once in the order style, enabled, min/max, selection, so
  /// the control starts in the value's current state.
  /// </summary>
  public OOLbx(OOValue Value, OODrawStyle DrawStyle, DockStyle ds) {
    try {
      this.Value = Value;
      this.DrawStyle = DrawStyle;
      tt = new ToolTip();
      EventDrawStyle = OnEventDrawStyle;
      this.Dock = ds;

      pEvent = DoEvent;
      Value.Event += pEvent;

      pEventMinMax = DoEventMinMax;
      Value.EventMinMax += pEventMinMax;

      pEventEnabled = DoEventEnabled;
      Value.EventEnabled += pEventEnabled;

      DrawStyle.EventStyle += EventDrawStyle;

      OnEventDrawStyle();
      DoEventEnabled();
      DoEventMinMax();
      DoEvent();
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// An index outside 0..Items.Count-1 leaves the selection as it is; for example, Index -1, or
  /// Index 5 with three items, changes nothing.
  /// </summary>
  private void DoEvent() {
    if(Value.Index >= 0 && Value.Index < Items.Count)
      SelectedIndex = Value.Index;
  }

  private void DoEventEnabled() {
    Enabled = Value.Enabled;
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOTsAutoHideLabels : ToolStrip
{
  public OOTsAutoHideLabels() {
    try {
      GripStyle = ToolStripGripStyle.Hidden;
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  void ReleaseResources() {

  }

  /// <summary>
  /// Both overrides let the base run first and then call DoAutoHideLabels, so it sees the new size
  /// or visibility.
  /// </summary>
  protected override void OnResize(EventArgs e) {
    base.OnResize(e);
    DoAutoHideLabels();
  }

  protected override void OnVisibleChanged(EventArgs e) {
    base.OnVisibleChanged(e);
    DoAutoHideLabels();
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public class OOTsAwgTWRR : OOTsAutoHideLabels
{
  /// <summary>
  /// Adds four label/combo pairs (Trig, Wait, Run, Repeat) with combo widths 80, 60, 90 and 60.
  /// Each label carries the tip text of the value its combo edits.
  /// </summary>
  public OOTsAwgTWRR(OOAwgTWRR twrr, OODrawStyle DrawStyle) {
    try {
      ToolStripLabel lblTrig = null;
      ToolStripLabel lblRun = null, lblWait = null, lblRep = null;

      Stretch = true;

      lblTrig = new ToolStripLabel("Trig:");
      Utils.Helper.Add(lblTrig, twrr.TrigSource.szTip);
      Items.Add(lblTrig);

      Items.Add(new OOTSCombo(twrr.TrigSource, DrawStyle, 80));

      lblWait = new ToolStripLabel("Wait:");
      Utils.Helper.Add(lblWait, twrr.DelayTime.szTip);
      Items.Add(lblWait);

      Items.Add(new OOTSCombo(twrr.DelayTime, DrawStyle, 60));

      lblRun = new ToolStripLabel("Run:");
      Utils.Helper.Add(lblRun, twrr.RunTime.szTip);
      Items.Add(lblRun);

      Items.Add(new OOTSCombo(twrr.RunTime, DrawStyle, 90));

      lblRep = new ToolStripLabel("Repeat:");
      Utils.Helper.Add(lblRep, twrr.Replay.szTip);
      Items.Add(lblRep);

      Items.Add(new OOTSCombo(twrr.Replay, DrawStyle, 60));
    }
    catch {
      Dispose(true);

      throw;
    }
  }

  /// <summary>
  /// The loop always reads index 0 and ends only because disposing a ToolStripItem takes it out of
  /// Items; an entry that did not leave the collection would keep the loop running.
  /// </summary>
  private void ReleaseResources() {

    while(Items.Count != 0) {
      var x = Items[0] as IDisposable;
      if(x != null) {
        x.Dispose();
      }
    }
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOTsAwgPlot : OOTsAutoHideLabels
{
  public ToolStripDropDownButton mnuChannels;
  public OOTSCombo cboRange, cboStart;

  public ToolStripMenuItem mnuFM, mnuAM, mnuCarrier, mnuOutput;
  OOAwgControl Ctrl;

  /// <summary>
  /// Builds a Components drop-down whose four menu items share one click handler, then the
  /// preview-mode combo, a separator, and the range and start combos with their labels.
  /// </summary>
  public OOTsAwgPlot(OOAwgControl Ctrl) {
    try {
      ToolStripLabel lblChange, lblShow;
      this.Ctrl = Ctrl;

      mnuChannels = new ToolStripDropDownButton("Components:");
      Items.Add(mnuChannels);
      Utils.Helper.Add(mnuChannels, "awg.preview.components");
      GripStyle = ToolStripGripStyle.Hidden;

      EventHandler mnuHandler = OnChannelClick;

      mnuFM = new ToolStripMenuItem("FM - Frequency Modulation", null, mnuHandler);
      mnuChannels.DropDownItems.Add(mnuFM);

      mnuAM = new ToolStripMenuItem("AM - Amplitude Modulation", null, mnuHandler);
      mnuChannels.DropDownItems.Add(mnuAM);

      mnuCarrier = new ToolStripMenuItem("Carrier", null, mnuHandler);
      mnuChannels.DropDownItems.Add(mnuCarrier);

      mnuOutput = new ToolStripMenuItem("Output", null, mnuHandler);
      mnuChannels.DropDownItems.Add(mnuOutput);
      mnuChannels.DropDownOpening += ComponentsDropDownOpening;

      OOTSCombo cboMode = new OOTSCombo(Ctrl.PreviewMode, Ctrl.DrawStyle, 110);
      Items.Add(cboMode);

      Items.Add(new ToolStripSeparator());

      lblShow = new ToolStripLabel("Show:");
      Ctrl.DisplayRange.Tip(lblShow);
      Items.Add(lblShow);

      cboRange = new OOTSCombo(Ctrl.DisplayRange, Ctrl.DrawStyle, 100);
      Items.Add(cboRange);

      lblChange = new ToolStripLabel("from:");
      Ctrl.DisplayStart.Tip(lblChange);
      Items.Add(lblChange);

      cboStart = new OOTSCombo(Ctrl.DisplayStart, Ctrl.DrawStyle, 80);
      Items.Add(cboStart);

      // Runs the channel click handler once with null sender and args to set the initial state, so
      // that handler must accept nulls.
      OnChannelClick(null, null);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  void OnSaveClick(object o, EventArgs e) {

  }

  void OnEditClick(object o, EventArgs e) {

  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOTsAwgPlot2 : OOTsAutoHideLabels
{
  OOTSCombo mnuPrcR, mnuPrcO, mnuVoltsR, mnuVoltsO;
  ToolStripSeparator mnuSep;
  ToolStripLabel lblPrc;

  OOAwgControl Ctrl;

  /// <summary>
  /// The modulation group (label, range and offset combos, separator) is added only when
  /// DisplayPrcRange is set; otherwise mnuPrcR, mnuPrcO, mnuSep and lblPrc stay null. The volts
  /// group is always added.
  /// </summary>
  public OOTsAwgPlot2(OOAwgControl Ctrl) {
    try {
      ToolStripLabel lblVolt = null;
      this.Ctrl = Ctrl;
      GripStyle = ToolStripGripStyle.Hidden;

      if(Ctrl.DisplayPrcRange != null) {
        lblPrc = new ToolStripLabel("Modulation:");
        Ctrl.DisplayPrcRange.Tip(lblPrc);
        Items.Add(lblPrc);

        mnuPrcR = new OOTSCombo(Ctrl.DisplayPrcRange, Ctrl.DrawStyle, 100);
        Items.Add(mnuPrcR);

        mnuPrcO = new OOTSCombo(Ctrl.DisplayPrcOffset, Ctrl.DrawStyle, 80);
        Items.Add(mnuPrcO);

        mnuSep = new ToolStripSeparator();
        Items.Add(mnuSep);
      }

      lblVolt = new ToolStripLabel("Volts:");
      Ctrl.DisplayVoltRange.Tip(lblVolt);
      Items.Add(lblVolt);

      mnuVoltsR = new OOTSCombo(Ctrl.DisplayVoltRange, Ctrl.DrawStyle, 100);
      Items.Add(mnuVoltsR);

      mnuVoltsO = new OOTSCombo(Ctrl.DisplayVoltOffset, Ctrl.DrawStyle, 80);
      Items.Add(mnuVoltsO);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

/// <summary>
/// Base for owner-drawn single-row tab strips: subclasses draw the tabs themselves and override
/// CloseTab, whose default does nothing.
/// </summary>
public abstract class UCToolPages : TabControl
{
  protected virtual void CloseTab(int i) { }

  protected Bitmap imgClose;
  protected bool FirstClose;
  protected int moveindex, downindex;

  public UCToolPages() {
    try {
      Multiline = false;
      AutoSize = false;
      DrawMode = TabDrawMode.OwnerDrawFixed;
      this.Dock = System.Windows.Forms.DockStyle.Top;
      // With AutoSize off, this fixed 25x25 size and zero tab padding give a compact strip that
      // docks to the top.
      this.Size = new Size(25, 25);
      this.Margin = new Padding(1);
      Padding = new Point(0, 0);

      // The close image is scaled to 12x12 pixels, and subclasses place it using that size.
      imgClose = new Bitmap(Utils.imgList["delete"], 12, 12);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  void ReleaseResources() {

    imgClose = null;

    // As in the tool strips, this loop relies on each disposed TabPage leaving TabPages; otherwise
    // index 0 would be the same page every pass.
    while(TabPages.Count != 0) {
      var x = TabPages[0] as IDisposable;
      if(x != null) {
        x.Dispose();
      }
    }
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }

}

public partial class OOToolPages2 : UCToolPages
{
  protected OOValue pValue;

  /// <summary>
  /// Value and enabled changes both go to DoEvent. The loop then creates one tab per preset that
  /// already exists, because EventPresetAdd reports only later additions.
  /// </summary>
  public OOToolPages2(OOValue pValue) {
    try {
      this.pValue = pValue;

      pValue.EventPresetAdd += DoEventPresetAdd;
      pValue.EventPresetRemove += DoEventPresetRemove;
      pValue.Event += DoEvent;
      pValue.EventEnabled += DoEvent;

      for(int i = 0; i < pValue.Preset.Count; i++)
        DoEventPresetAdd(pValue.Preset[i]);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// Clearing pValue turns the still-subscribed handlers below into no-ops once the control is
  /// disposed.
  /// </summary>
  void ReleaseResources() {
    pValue = null;
  }

  void DoEvent() {

    if(pValue == null)
      return;

    int index = pValue.Index;
    this.Enabled = pValue.Enabled;

    if(index >= 0 && index < TabCount)
      SelectedIndex = index;
  }

  /// <summary>
  /// Visibility follows the tab count: with one preset the strip is hidden, and the second preset
  /// makes it visible.
  /// </summary>
  protected virtual void DoEventPresetAdd(string sz) {
    if(pValue == null)
      return;
    TabPage pg = new TabPage(sz);
    TabPages.Add(pg);
    this.Visible = TabPages.Count > 1 ? true : false;

  }

  /// <summary>
  /// Only the first tab whose text equals sz is removed, so duplicate preset names lose one tab per
  /// call. The strip hides again at one tab or fewer.
  /// </summary>
  protected virtual void DoEventPresetRemove(string sz) {

    if(pValue == null)
      return;

    for(int i = 0; i < TabPages.Count; i++) {
      if(TabPages[i].Text == sz) {
        TabPages.Remove(TabPages[i]);
        if(TabPages.Count <= 1) {
          this.Visible = false;
        }
        break;
      }
    }
  }

  /// <summary>
  /// Selecting a tab, by the user or by DoEvent setting SelectedIndex, writes that tab's text back
  /// into pValue.Text.
  /// </summary>
  protected override void OnSelectedIndexChanged(EventArgs e) {
    base.OnSelectedIndexChanged(e);

    if(pValue == null || SelectedTab == null)
      return;

    pValue.Text = SelectedTab.Text;
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public class UCBodeTabs : OOToolPages2
{
  /// <summary>
  /// Tabs get a fixed 110x20 size so the close image can sit at a known offset from each tab's
  /// right edge. FirstClose false keeps the first tab from being closable.
  /// </summary>
  public UCBodeTabs(OOValue Bode) : base(Bode) {
    try {
      FirstClose = false;
      SizeMode = TabSizeMode.Fixed;
      ItemSize = new Size(110, 20);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// Each tab shows its name and, except the first (the live sweep), the close image.
  /// </summary>
  protected override void OnDrawItem(DrawItemEventArgs e) {
    Rectangle r = GetTabRect(e.Index);
    TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, r, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
    // The 12-pixel image sits 14 pixels in from the right edge and is centred vertically; with the
    // 20-pixel tab height the top offset is (20 - 12) / 2 = 4.
    if(e.Index > 0 || FirstClose)
      e.Graphics.DrawImage(imgClose, r.Right - 14, r.Top + (r.Height - 12) / 2);
  }

  protected override void OnMouseUp(MouseEventArgs e) {
    base.OnMouseUp(e);
    // The hit zone is the last 14 pixels of a tab, matching where OnDrawItem places the image. The
    // loop starts at 1 unless FirstClose, so a click on the first tab's right edge does nothing.
    for(int i = FirstClose ? 0 : 1; i < TabCount; i++) {
      Rectangle r = GetTabRect(i);
      if(r.Contains(e.Location) && e.X >= r.Right - 14) {
        CloseTab(i);
        return;
      }
    }
  }

  /// <summary>
  /// Removes the preset at index i from the value; the tab itself is removed only through
  /// DoEventPresetRemove if pValue raises EventPresetRemove.
  /// </summary>
  protected override void CloseTab(int i) {
    if(pValue != null)
      pValue.PresetRemove(i);
  }

  void ReleaseResources() {

  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class MenuHelp : ToolStripMenuItem
{
  public ToolStripMenuItem mnuHelpHelp, mnuHelpButton, mnuHelpTips, mnuHelpBrowse, mnuHelpDigi, mnuHelpAbout;
  public Form frm;
  public HelpHover help;
  public string szkey;

  /// <summary>
  /// szkey is the help topic used by both Show Help (F1) and the browser command.
  /// </summary>
  public MenuHelp(Form frm, HelpHover help, string szkey)
    : base("&Help") {
    try {
      this.frm = frm;
      this.help = help;
      this.szkey = szkey;

      mnuHelpHelp = new ToolStripMenuItem("Show &Help", Utils.imgList["help"]);
      this.DropDownItems.Add(mnuHelpHelp);
      mnuHelpHelp.ShortcutKeys = Keys.F1;
      mnuHelpHelp.Click += mnuHelpHelp_Click;

      mnuHelpButton = new ToolStripMenuItem("Help &Button", Utils.imgList["question"]);
      this.DropDownItems.Add(mnuHelpButton);
      mnuHelpButton.Click += mnuHelpButton_Click;

      mnuHelpTips = new ToolStripMenuItem("Show &Tips");
      this.DropDownItems.Add(mnuHelpTips);
      // Checked is set before the CheckedChanged handler is attached, so the initial state does
      // not push a value into help.TipActive.
      mnuHelpTips.Checked = true;
      mnuHelpTips.CheckOnClick = true;
      mnuHelpTips.CheckedChanged += mnuHelpTips_CheckedChanged;

      this.DropDownItems.Add(new ToolStripSeparator());

      mnuHelpBrowse = new ToolStripMenuItem("&Open Help in Browser");
      this.DropDownItems.Add(mnuHelpBrowse);
      mnuHelpBrowse.Click += mnuHelpBrowse_Click;

      mnuHelpDigi = new ToolStripMenuItem("&Go to Home Page");
      this.DropDownItems.Add(mnuHelpDigi);
      mnuHelpDigi.Click += mnuHelpDigi_Click;

      this.DropDownItems.Add(new ToolStripSeparator());

      mnuHelpAbout = new ToolStripMenuItem("&About", Utils.imgList["information"]);
      this.DropDownItems.Add(mnuHelpAbout);
      mnuHelpAbout.Click += mnuHelpAbout_Click;
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  void mnuHelpHelp_Click(object sender, EventArgs e) {
    Utils.Helper.Show(szkey);
  }

  /// <summary>
  /// The "?" mode: the cursor turns into a question mark and the next click in the window shows
  /// the help tip of the control under it instead of acting on it.
  /// </summary>
  void mnuHelpButton_Click(object sender, EventArgs e) {
    // The early return stops a second click from adding the MouseDown handler twice. Capturing the
    // mouse routes the next click anywhere over the form to the form's own MouseDown instead of
    // the child under it.
    if(pHelpMouseDown != null)
      return;
    pHelpMouseDown = OnHelpMouseDown;
    frm.MouseDown += pHelpMouseDown;
    frm.Cursor = Cursors.Help;
    frm.Capture = true;
  }

  MouseEventHandler pHelpMouseDown;

  /// <summary>
  /// Help mode ends before the lookup, so any click, even on empty form area, leaves the mode.
  /// </summary>
  void OnHelpMouseDown(object sender, MouseEventArgs e) {
    HelpModeEnd();
    // The deepest visible child under the click.
    Point p = frm.PointToScreen(e.Location);
    Control ctrl = frm;
    Control child;
    while((child = ctrl.GetChildAtPoint(ctrl.PointToClient(p), GetChildAtPointSkip.Invisible)) != null)
      ctrl = child;
    if(ctrl != frm)
      Utils.Helper.ShowTip(frm, ctrl);
  }

  /// <summary>
  /// Safe to call repeatedly: it returns at once when help mode is not active, which lets disposal
  /// call it unconditionally.
  /// </summary>
  void HelpModeEnd() {
    if(pHelpMouseDown == null)
      return;
    frm.MouseDown -= pHelpMouseDown;
    pHelpMouseDown = null;
    frm.Capture = false;
    frm.Cursor = Cursors.Default;
  }

  void mnuHelpTips_CheckedChanged(object sender, EventArgs e) {
    help.TipActive = mnuHelpTips.Checked;
  }

  void mnuHelpBrowse_Click(object sender, EventArgs e) {
    FrmMain2.BrowseHelp(frm, szkey);
  }

  void mnuHelpDigi_Click(object sender, EventArgs e) {
    Utils.GoToHomePage();
  }

  void mnuHelpAbout_Click(object sender, EventArgs e) {
    // The using block disposes the About form after the modal dialog closes.
    using(FrmAbout frmAbout = new FrmAbout())
      frmAbout.ShowDialog(frm);
  }

  void ReleaseResources() {
    HelpModeEnd();
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class UCTSCboLbl : ToolStripControlHost
{
  public OOCboLbl cbo;

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOOsc2Button : Button
{
  protected OOScopeControl pModel;
  protected string text;
  protected SimpleEvent pEventDrawStyle;
  protected Image img32, img24;

  public OOOsc2Button(OOScopeControl pModel) {
    try {
      this.pModel = pModel;
      this.Dock = DockStyle.Fill;
      this.FlatStyle = FlatStyle.Standard;
      this.Margin = new Padding(0);
      this.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      pEventDrawStyle = OnEventDrawStyle;
      pModel.pChannels.DrawStyle.EventStyle += pEventDrawStyle;
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// Image is cleared before OnResize so the new pair is picked up; OnResize keeps a current image
  /// whose height already matches, so an old 24- or 32-pixel image would otherwise stay.
  /// </summary>
  protected void SetImageText(Image img32, Image img24, string txt) {
    this.img32 = img32;
    this.img24 = img24;
    this.Image = null;
    text = txt;
    OnResize(null);
  }

  /// <summary>
  /// Text shows only above 80 pixels of width, and the 24-pixel image is used below 40 pixels of
  /// height with the 32-pixel one otherwise. For example, a 70x36 button shows the 24-pixel image
  /// and no text.
  /// </summary>
  protected override void OnResize(EventArgs e) {
    base.OnResize(e);

    if(this.Width > 80)
      Text = text;
    else
      Text = "";

    if(this.Height < 40)
      this.Image = this.Image == null || this.Image.Height != 24 ? this.img24 : this.Image;
    else
      this.Image = this.Image == null || this.Image.Height != 32 ? this.img32 : this.Image;
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOOsc2ButtonSingle : OOOsc2Button
{
  SimpleEvent pEvent;

  /// <summary>
  /// The same delegate is subscribed to both data and time-position enabled changes, because the
  /// enabled rule depends on both.
  /// </summary>
  public OOOsc2ButtonSingle(OOScopeControl pModel)
    : base(pModel) {
    try {
      pEvent = DoEventData;
      pModel.pChannels.EventData += pEvent;
      pModel.pChannels.ChannelTime.TimePosition.EventEnabled += pEvent;

      SetImageText(Utils.imgList["single32"], Utils.imgList["single24"], "Single");
      Utils.Helper.Add(this, "osc.btn.single");
      DoEventData();
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// Click subscribers run first through the base call, and then the capture is requested.
  /// </summary>
  protected override void OnClick(EventArgs e) {
    base.OnClick(e);
    pModel.Single();
  }

  /// <summary>
  /// Enabled only while the time position is enabled and there is either no data configuration or
  /// its fMyCfgCur flag is false.
  /// </summary>
  protected void DoEventData() {
    this.Enabled = pModel.pChannels.ChannelTime.TimePosition.Enabled && (pModel.pChannels.pDatCfg == null || !pModel.pChannels.pDatCfg.fMyCfgCur);
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}

public partial class OOOsc2ButtonRun : OOOsc2Button
{
  SimpleEvent pEventData;
  SimpleEvent pEventState;

  public OOOsc2ButtonRun(OOScopeControl pModel)
    : base(pModel) {
    try {
      pEventState = DoEventState;
      pModel.EventState += pEventState;

      pEventData = DoEventData;
      pModel.pChannels.EventData += pEventData;

      Utils.Helper.Add(this, "osc.btn.run");
      DoEventState();
      DoEventData();
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// The same button toggles: it stops the model while it is running and starts it otherwise.
  /// </summary>
  protected override void OnClick(EventArgs e) {
    base.OnClick(e);

    if(pModel.IsRunning)
      pModel.Stop();
    else
      pModel.Run();
  }

  /// <summary>
  /// The image and text are replaced only when the label actually changes, so repeated state events
  /// do not reset the image each time.
  /// </summary>
  protected void DoEventState() {
    if(pModel.IsRunning) {
      if(text != "Stop")
        SetImageText(Utils.imgList["stop32"], Utils.imgList["stop24"], "Stop");
    }
    else {
      if(text != "Run")
        SetImageText(Utils.imgList["run32"], Utils.imgList["run24"], "Run");
    }
  }

  /// <summary>
  /// Unlike the Single button, this ignores whether the time position is enabled.
  /// </summary>
  protected void DoEventData() {
    this.Enabled = pModel.pChannels.pDatCfg == null || !pModel.pChannels.pDatCfg.fMyCfgCur;
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose( disposing);
  }
}
public partial class OOBtn : Button
{
  public Image img1; public string text1;
  public Image img2; public string text2;
  protected string text;
  protected OODrawStyle DrawStyle;
  protected SimpleEvent pEventDrawStyle;

  /// <summary>
  /// The first image and text are shown at start; img2 and text2 must be assigned before
  /// SetWhich(false) is used. A null click handler is skipped.
  /// </summary>
  public OOBtn(OODrawStyle DrawStyle, Image img, string txt, EventHandler pEventClick) {
    try {
      this.DrawStyle = DrawStyle;
      img1 = img; text1 = txt;
      this.Dock = DockStyle.Fill;
      this.Margin = new Padding(0);
      this.FlatStyle = FlatStyle.Flat;
      this.TextImageRelation = TextImageRelation.ImageBeforeText;
      this.ImageAlign = ContentAlignment.MiddleLeft;

      if(pEventClick != null)
        this.Click += pEventClick;

      if(DrawStyle != null) {
        pEventDrawStyle = OnEventDrawStyle;
        DrawStyle.EventStyle += pEventDrawStyle;
      }

      SetWhich(true);
    }
    catch {
      Dispose(true);
      throw;
    }
  }

  protected override void OnResize(EventArgs e) {
    // Called with null from SetWhich, in which case the base resize is skipped and only the label
    // is recomputed.
    if(e != null)
      base.OnResize(e);

    // Text is shown only above 60 pixels of width; at 60 or less the button shows just its image.
    if(this.Width > 60)
      Text = text;
    else
      Text = "";
  }

  public void SetWhich(bool fone) {
    if(fone) {
      this.Image = img1;
      text = text1;
    }
    else {
      this.Image = img2;
      text = text2;
    }
    OnResize(null);
  }

  protected override void Dispose(bool disposing) {
    if(disposing)
      try {
        ReleaseResources();
      }
      finally {
        base.Dispose(disposing);
      }
    else
      base.Dispose(disposing);
  }
}
}
