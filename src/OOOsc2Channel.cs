/*
 * Builds the panel for one oscilloscope channel: a one-column table with a tool-strip title bar on
 * top and offset and range selectors in the two rows below. The constructor picks which
 * option-menu items to create from the channel's kind. A null channel gets every item, because
 * each kind check also accepts null, while time, real, reference and math channels get only their
 * own subsets. Handlers are stored in fields before they are hooked to events on the shared
 * channel collection, its draw style, its trigger mode and the static device event. SetChannel and
 * DoEventStyle run last, once every control exists.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation {
public partial class OOOsc2Channel : Panel {
      #region "Attributes"
   /// <summary>
   /// Set in the constructor when no channel is given; such a panel builds all the optional
   /// controls at once.
   /// </summary>
   public bool Multiuse;

   protected OOScopeChannels pChannels;
   public OOScopeChannel pChannel;
   protected TableLayoutPanel tlp;
   protected ToolStrip tsOpt;
   protected OOTSCheckBox chkEnable;
   protected ToolStripLabel tslName;
   protected ToolStripButton btnClose;
   protected ToolStripDropDownButton btnOpt;
   protected ToolStripMenuItem btnColor;
   protected ToolStripMenuItem btnColorBack;
   protected ToolStripMenuItem btnColorAxis;
   /// <summary>
   /// Peak-detect selector, created only for null or non-time channels; null otherwise, like every
   /// kind-specific control below.
   /// </summary>
   protected OOTSLogic cboMinMax;
   protected UCTSCboLbl cboFilter;
   protected ToolStripMenuItem btnRefUpdate;
   protected ToolStripLabel lblRefSource;
   protected UCTSCboLbl cboMathMode;
   protected UCTSCboLbl cboMathUnits;
   protected Bitmap bmpColor;
   protected Bitmap bmpColorBack;
   protected Bitmap bmpColorAxis;
   protected ToolStripSeparator tssNotTime;
   protected ToolStripSeparator tssNotTimeOrReal;
   protected ToolStripLabel tslDemo;
   protected UCTSCboLbl cboDemoType;
   protected UCTSCboLbl cboDemoFreq;
   protected UCTSCboLbl cboDemoNoise;
   protected UCTSCboLbl cboDemoAmp;
   protected UCTSCboLbl cboAttenuation;
   /// <summary>
   /// Offset and range selectors sit in table rows 1 and 2 and are always created, whatever the
   /// channel kind.
   /// </summary>
   protected OOCboLbl ctrlOffset;
   protected OOCboLbl ctrlRange;
   /// <summary>
   /// Created only for a null or math channel, with a null channel of its own.
   /// </summary>
   protected OOCtrlMath ctrlMath;
   protected UCTSCboLbl cboRefOffset;
   protected UCTSCboLbl cboRefRange;
   protected SimpleEvent EventCheckDevice; // handler, so we can cleanup the hook

   /// <summary>
   /// Delegates built once in the constructor; of them, the constructor subscribes only
   /// pEventEnable, to the trigger mode, and pEventStyle, to the draw style.
   /// </summary>
   protected SimpleEvent pEventEnabled;
   protected SimpleEvent pEventStyle;
   protected SimpleEvent pEventColor;
   protected SimpleEvent pEventConfig;
   protected SimpleEvent pEventEnable;
   #endregion

   #region "Events for parent"
   /// <summary>
   /// The size may have changed. Let the parent know.
   /// </summary>
   public event SimpleEvent EventSize;
   #endregion

   #region "Construction"
   /// <summary>
   /// pChannel may be null, which makes this a multi-use panel; pChannels must not be null, because
   /// its DrawStyle and TriggerMode are read here.
   /// </summary>
   public OOOsc2Channel(OOScopeChannels pChannels, OOScopeChannel pChannel) {
      this.Multiuse = (pChannel == null);
      this.pChannels = pChannels;

      // Framework
      this.Margin = Padding.Empty;
      this.Padding = new Padding(3);
      this.Dock = System.Windows.Forms.DockStyle.Fill;

      this.tlp = new TableLayoutPanel();

      // Outside is a table to handle an optional bottom control area
      this.tlp.Dock = DockStyle.Fill;
      this.tlp.ColumnCount = 1;
      this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
      // Row 0 sizes to its content for the tool strip, and rows 1 and 2 split the remaining height
      // 50/50 between offset and range.
      this.tlp.RowCount = 3;
      this.tlp.RowStyles.Add(new RowStyle());
      this.tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
      this.tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
      this.tlp.BackColor = SystemColors.Control;

      this.tlp.AutoSize = true;
      this.Controls.Add(this.tlp);

      #region "Title bar (tool strip)"
      this.tsOpt = new ToolStrip();
      this.tsOpt.Dock = DockStyle.Top;
      this.tsOpt.GripStyle = ToolStripGripStyle.Hidden;
      this.tsOpt.Padding = Padding.Empty;
      this.tsOpt.Margin = Padding.Empty;
      this.tsOpt.CanOverflow = true;
      // AutoSize is off so the fixed 18-pixel height holds; CanOverflow moves items that don't fit
      // into the overflow menu instead.
      this.tsOpt.AutoSize = false;
      this.tsOpt.Height = 18;
      this.tlp.Controls.Add(this.tsOpt, 0, 0); // tool strip (config area for this channel)

      this.ctrlOffset = new OOCboLbl(null, pChannels.DrawStyle);
      this.tlp.Controls.Add(this.ctrlOffset, 0, 1); // offset changer

      this.ctrlRange = new OOCboLbl(null, pChannels.DrawStyle);
      this.tlp.Controls.Add(this.ctrlRange, 0, 2); // range changer

      // The combo may be null, so it is checked before hooking; entering either combo runs
      // DoSelect.
      if (this.ctrlOffset.cbo != null) this.ctrlOffset.cbo.Enter += this.DoSelect;
      if (this.ctrlRange.cbo != null) this.ctrlRange.cbo.Enter += this.DoSelect;

      if ((pChannel == null) || pChannel.IsMath) {
         this.ctrlMath = new OOCtrlMath(pChannels, null);
      }

      this.chkEnable = new OOTSCheckBox("");
      this.chkEnable.Margin = Padding.Empty;
      this.chkEnable.CheckedChanged += this.ChkCheckedChanged;
      this.chkEnable.BackColor = Color.Transparent;
      this.tsOpt.Items.Add(this.chkEnable);
      // Only math, reference and multi-use panels get a close button; real and time channels can't
      // be removed from here.
      if ((pChannel == null) || pChannel.IsMath || pChannel.IsRef) {
         this.btnClose = new ToolStripButton(Utils.imgList["delete"]);
         this.btnClose.Click += this.DoClose;
         this.btnClose.Alignment = ToolStripItemAlignment.Right;
         this.btnClose.Margin = Padding.Empty;
         this.tsOpt.Items.Add(this.btnClose);
      }

      // Options
      this.btnOpt = new ToolStripDropDownButton(Utils.imgList["Options"]);
      this.btnOpt.Alignment = ToolStripItemAlignment.Right;
      this.btnOpt.Margin = Padding.Empty;
      // The options menu drops to the left of its right-aligned button.
      this.btnOpt.DropDownDirection = ToolStripDropDownDirection.Left;

      this.tsOpt.Items.Add(this.btnOpt);

      // Name
      this.tslName = new ToolStripLabel("Channel: Name (Text)");
      // Placeholder text at the head of the options menu, set apart from the items below by a
      // separator.
      this.btnOpt.DropDownItems.Add(this.tslName);
      this.btnOpt.DropDownItems.Add(new ToolStripSeparator());

      // channel color:
      this.bmpColor = new Bitmap(4, 4);
      // A 4x4 bitmap acts as the colour swatch shown after the item text.
      this.btnColor = new ToolStripMenuItem("Color", this.bmpColor);
      this.btnColor.TextImageRelation = TextImageRelation.TextBeforeImage;
      this.btnColor.Click += this.OnColorClick;
      this.btnOpt.DropDownItems.Add(this.btnColor);
      // Time (and multi-use) panels relabel the first item as foreground and add background and
      // grid swatches; all three items share OnColorClick.
      if ((pChannel == null) || (pChannel.IsTime)) {
         this.btnColor.Text = "Foreground: ";
         this.bmpColorBack = new Bitmap(4, 4);
         this.btnColorBack = new ToolStripMenuItem("Background", this.bmpColorBack);
         this.btnColorBack.TextImageRelation = TextImageRelation.TextBeforeImage;
         this.btnColorBack.Click += OnColorClick;
         this.btnOpt.DropDownItems.Add(this.btnColorBack);

         this.bmpColorAxis = new Bitmap(4, 4);
         this.btnColorAxis = new ToolStripMenuItem("Grid", this.bmpColorAxis);
         this.btnColorAxis.TextImageRelation = TextImageRelation.TextBeforeImage;
         this.btnColorAxis.Click += OnColorClick;
         this.btnOpt.DropDownItems.Add(this.btnColorAxis);
      }

      // placeholder
      this.tssNotTime = new ToolStripSeparator();
      this.btnOpt.DropDownItems.Add(this.tssNotTime);

      // filter
      if ((pChannel == null) || (!pChannel.IsTime)) {
         this.cboFilter = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboFilter); // filter mode

         // peak detect
         this.cboMinMax = new OOTSLogic(null);
         this.btnOpt.DropDownItems.Add(this.cboMinMax);
      }

      this.tssNotTimeOrReal = new ToolStripSeparator();
      this.btnOpt.DropDownItems.Add(this.tssNotTimeOrReal);

      // reference channel
      if ((pChannel == null) || pChannel.IsRef) {
         this.lblRefSource = new ToolStripLabel("Source: Name");
         this.btnOpt.DropDownItems.Add(this.lblRefSource);

         // update from ref channel
         this.btnRefUpdate = new ToolStripMenuItem("Update Reference");
         this.btnRefUpdate.Click += OnRefUpdateClick;
         this.btnOpt.DropDownItems.Add(this.btnRefUpdate);
      }

      // math channel
      if ((pChannel == null) || pChannel.IsMath) {
         // mode (add, subtract, multiple, divide)
         this.cboMathMode = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboMathMode);

         // units
         this.cboMathUnits = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboMathUnits);
      }

      // demo signal
      if ((pChannel == null) || (pChannel.IsReal)) {
         this.cboAttenuation = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboAttenuation);

         this.tslDemo = new ToolStripLabel("Demo Signal:");
         this.btnOpt.DropDownItems.Add(this.tslDemo);

         this.cboDemoType = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboDemoType);

         this.cboDemoFreq = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboDemoFreq);

         this.cboDemoNoise = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboDemoNoise);

         this.cboDemoAmp = new UCTSCboLbl(null, 180, 4d);
         this.btnOpt.DropDownItems.Add(this.cboDemoAmp);

         this.EventCheckDevice = this.DoCheckDevice;
         // OOControl.EventDevice is static, so this subscription keeps the panel reachable until
         // the same handler is removed.
         OOControl.EventDevice += this.EventCheckDevice;
      }
      #endregion

      #region "Hook events"
      this.pEventEnabled = this.DoEnabledChanged;

      this.pEventStyle = this.DoEventStyle;

      this.pEventColor = this.DoEventColor;

      this.pEventConfig = this.DoEventConfig;

      this.pEventEnable = this.DoEventEnable;
      // The trigger mode's enable event is routed to DoEventEnable.
      this.pChannels.TriggerMode.EventEnabled += this.pEventEnable;

      this.pChannels.DrawStyle.EventStyle += this.pEventStyle;
      Utils.Helper.Add(this.chkEnable, "osc.channel.enable");
      #endregion

      // SetChannel runs only after every control above exists, since it may touch any of them.
      SetChannel(pChannel);
      // Applies the current draw style at once rather than waiting for the next style event.
      this.DoEventStyle();
   }
      #endregion

   #region "Handy Accessors"
   private void DoEventEnable() {
   }
   #endregion

   #region "Cleanup"
   /// <summary>
   /// With disposing true, Cleanup runs inside try so base.Dispose(true) still runs if Cleanup
   /// throws; from the finalizer only the base class is disposed.
   /// </summary>
   protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing) {                  // only dispose by user code
         try {
            this.Cleanup();
         } finally {
            base.Dispose(true);
         }
      } else {                             // dispose by the compacting garbage collector
         base.Dispose(false);
      }
   }
   #endregion
} // OOOsc2Channel
}
