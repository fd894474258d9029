/*
 * Builds a document control for a channel view: a split container whose left side holds a channel
 * grid and a tool strip, and whose right side holds plot panels drawn through delegate callbacks.
 * The constructor adds parts according to which collaborators are non-null. A pattern controller
 * adds type, output, idle and parameter columns plus a parameter panel. An analyzer controller
 * adds trigger and cursor-value columns, two paired cursors, hot-track highlighting and a status
 * label. A scope channel set places the plots inside a right-anchored panel. Handlers are then
 * subscribed to channel, controller and view events. Existing channels and view, show and status
 * state are replayed last so the control starts in step with its model. SaveSettings and
 * LoadSettings store the splitter, column widths by fixed grid index, push pins and cursor
 * positions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation {
    public partial class UCDigDoc : UCDock2 {
	/// <summary>
	/// Tool strip created in the constructor and placed in the grid side of the splitter; outside
	/// pattern mode its height is added to the top plot panel's height, and in pattern mode it sets
	/// where the parameter panel starts.
	/// </summary>
	public UCDigTools ts;
	public OOPatCtrl ctrlPat;
	public OOAnaCtrl ctrlAna;
	/// <summary>
	/// Taken from the analyzer controller's channels, but replaced by the scope's IntChannels when
	/// a scope channel set is also given; when non-null it adds the trigger and value columns and
	/// the push pins.
	/// </summary>
	public OOAnaChannels anaChannels;
	public OOScopeChannels scopeChannels;
	/// <summary>
	/// Copied from the view in the constructor; its DrawStyle is shared by every plot panel and
	/// cursor, and its add, remove, view, color and show events drive the grid.
	/// </summary>
	public OODigChannels channels;
	/// <summary>
	/// Handler delegates kept in fields after being subscribed in the constructor to channel,
	/// controller and view events.
	/// </summary>
	public SimpleEvent pEventShow;
	public SimpleEvent pEventPreview;
	public SimpleEvent pEventStatus;
	public SimpleEvent pEventHighLight;
	public SimpleEvent pEventView;
	public SimpleEvent pEventSio;
	public SimpleEventInt2 pEventAdd;
	public SimpleEventInt2 pEventRem;

	public SplitContainer spl;
	public DataGridView2 dgv;
	public Panel pnlParam;
	public UCPnlNoAutoScroll pnlParamScroll;
	public Panel pnlPlotScroll;
	public PnlPlot pnlPlot;
	public PnlPlot pnlTop;
	public PnlPlot pnlBottom;
	public ToolStripMenuItem mnuInsertSignals;
	public ToolStripMenuItem mnuInsertBus;
	public ToolStripMenuItem mnuInsertInt;
	public ToolStripMenuItem mnuCreateBus;
	public ToolStripMenuItem mnuEditParam;
	public ToolStripMenuItem mnuEditGroup;
	public ToolStripMenuItem mnuColor;
	public ToolStripMenuItem mnuBackColor;
	public ToolStripMenuItem mnuForeColor;
	public ToolStripMenuItem mnuEditClone;
	public ToolStripMenuItem mnuHide;
	public ToolStripMenuItem mnuUnhide;
	public ToolStripMenuItem mnuRemove;

	public EventHandler pEventParamFocus;

	/// <summary>
	/// Copy of the grid's default cell style with a Control back color.
	/// </summary>
	public DataGridViewCellStyle cssRo;
	/// <summary>
	/// A 16x16 bitmap cleared to transparent, used as the default image of the control, edit and
	/// trigger image columns so that cells without their own image draw blank.
	/// </summary>
	public Image imgCtrl;

	// Context menu
	public ContextMenuStrip ctx;
	/// <summary>
	/// Mouse and drag handlers subscribed to the grid in the constructor.
	/// </summary>
	public MouseEventHandler pEventMouseDown;
	public MouseEventHandler pEventMouseUp;
	public MouseEventHandler pEventMouseMove;
	public DragEventHandler pEventDragOver;
	public DragEventHandler pEventDragDrop;
	/// <summary>
	/// One click handler shared by every context-menu and tool-strip command, so OnCtxItemClicked
	/// has to tell them apart by sender.
	/// </summary>
	public EventHandler pEventClick;

	public Label lblSts;

	public int chCtx;
	public int pinCtx;
	public Point pCtx;

	/// <summary>
	/// Set to -1 in the constructor, like dragover.
	/// </summary>
	public int dragstart;
	public Point pMouseDown;
	public int dragover;

	public bool fMyScroll;
	public SimpleEvent pEventColor;

	public double dX;
	public double dY;
	public double idX;
	public double idY;
	public double ddX;
	public double ddY;

	public bool fEventView;

	public double tOffset;
	public double vPress;

	public ToolTip tip;
	public Button btnAddHint;

	public UCPatPreview tsPrev;
	public UCPatDocTlpRow trTop;

	public SimpleEventObject pEventType;
	public SimpleEventObject pEventOutput;
	public SimpleEventObject pEventOutputPreset;
	public SimpleEventObject pEventIdle;

	/// <summary>
	/// Ticks every 10 ms and runs OnTimerView; it is created but not started here.
	/// </summary>
	public Timer tmrView;
	public Timer tmrEdit;
	public Timer tmrStatus;
	public OODigView view;

	public ContextMenuStrip ctxTrigger;
	public ContextMenuStrip ctxTriggerNot;
	public ContextMenuStrip ctxTrigger2;
	public OOTSCombo cboTriggerValue;

	/// <summary>
	/// Two cursors, each pointing to the other through rulerPair; created only when an analyzer
	/// controller is present, otherwise null, which SaveSettings and LoadSettings check for.
	/// </summary>
	public OOCursor[] rgCursor;
	/// <summary>
	/// Seven trigger images; the first six are in the same order as the items of the primary
	/// trigger menu, and the seventh has no matching item in that menu.
	/// </summary>
	public Bitmap[] rgTrig;
	public BackgroundWorker wrkBeep;

	public ToolStrip tstrip;
	public ToolStripMenuItem chkHotTrack;

	/// <summary>
	/// Eight highlight panels that start hidden and are added to the plot panel, with sixteen
	/// tooltips alongside them in rgTipHL.
	/// </summary>
	public PnlSolid[] rgpnlHL;
	public ToolTip[] rgTipHL;

	/// <summary>
	/// Ticks every 200 ms and runs OnTimerHL; it exists only when an analyzer controller is
	/// present.
	/// </summary>
	public Timer tmrHL;
	protected static double gridX = 60;
	protected string szPrevState;
	public LockHL lockHL;
	public ToolStripDropDownButton splBtn;
	public OOPushPins pushPins;
	public int wpnlLeft;
	public Panel pnlPlotBig;
	protected static int timeoutHL = 20000;
	protected int countHL;
	protected Point pHL;
	public double pRulerPos;
	public double pRulerId;

	/// <summary>
	/// Builds the whole control; any of ctrlPat, ctrlAna and scopeChannels may be null, while view
	/// must not be, since its channels are read at once.
	/// </summary>
	public UCDigDoc(OOPatCtrl ctrlPat, OOAnaCtrl ctrlAna,
		OOScopeChannels scopeChannels, OODigView view) : base("Main") {
	    // If any step throws, the catch disposes the base control and rethrows, so a half-built
	    // control is not left holding its child controls.
	    try {
		// OnInit
		DataGridViewComboBoxColumn cType;
		DataGridViewComboBoxColumn cOutput;
		DataGridViewComboBoxColumn cPreset;
		DataGridViewImageColumn cCtrl;
		DataGridViewTextBoxColumn cName;
		DataGridViewImageColumn cEdit;
		DataGridViewTextBoxColumn cDio;
		DataGridViewTextBoxColumn cParam;
		DataGridViewImageColumn cTrig;
		DataGridViewTextBoxColumn cValX;
		DataGridViewTextBoxColumn cVal;
		DataGridViewTextBoxColumn cChannel;
		DataGridViewTextBoxColumn cPin;
		DataGridViewTextBoxColumn cVS;

		this.ctrlPat = ctrlPat;
		this.ctrlAna = ctrlAna;
		this.scopeChannels = scopeChannels;
		this.view = view;
		this.channels = view.channels;

		// With both an analyzer and a scope given, the scope's IntChannels assignment runs second
		// and wins.
		if (ctrlAna != null)
		    this.anaChannels = ctrlAna.Channels;
		if (scopeChannels != null)
		    this.anaChannels = scopeChannels.IntChannels;

		// init images
		imgCtrl = new Bitmap(16, 16);
		// Graphics is disposed by the using block once the bitmap is cleared.
		using (Graphics g = Graphics.FromImage(imgCtrl)) {
		    g.Clear(Color.Transparent);
		}

		// create context menu
		pEventMouseDown = new MouseEventHandler(dgv_MouseDown);
		// Delegates are stored before the grid exists and attached to it further down.
		pEventMouseUp = new MouseEventHandler(dgv_MouseUp);
		pEventMouseMove = new MouseEventHandler(dgv_MouseMove);
		pEventDragOver = new DragEventHandler(dgv_DragOver);
		pEventDragDrop = new DragEventHandler(dgv_DragDrop);

		pEventParamFocus = new EventHandler(OnParamFocus);

		pEventType = new SimpleEventObject(OnEventType);
		pEventOutput = new SimpleEventObject(OnEventOutput);
		pEventOutputPreset = new SimpleEventObject(OnEventOutputPreset);
		pEventIdle = new SimpleEventObject(OnEventIdle);

		// anaog context
		if (this.ctrlAna != null || scopeChannels != null) {
		    // Trigger images, menus, the options strip and highlight parts are created only for
		    // analyzer or scope documents, so they stay null in pattern-only mode.
		    rgTrig = new Bitmap[7];
		    rgTrig[0] = new Bitmap(Utils.imgList["digx"]);
		    rgTrig[1] = new Bitmap(Utils.imgList["dig0"]);
		    rgTrig[2] = new Bitmap(Utils.imgList["dig1"]);
		    rgTrig[3] = new Bitmap(Utils.imgList["digrise"]);
		    rgTrig[4] = new Bitmap(Utils.imgList["digfall"]);
		    rgTrig[5] = new Bitmap(Utils.imgList["digany"]);
		    rgTrig[6] = new Bitmap(Utils.imgList["digm"]);

		    cboTriggerValue = new OOTSCombo(null, null, 120);

		    // trigger secondary
		    ctxTrigger2 = new ContextMenuStrip();
		    // The secondary trigger menu starts with no items.
		    ctxTrigger2.ItemClicked += new ToolStripItemClickedEventHandler(OnCtxTrigger2ItimeClicked);

		    // trigger primary
		    ctxTrigger = new ContextMenuStrip();
		    // Item order matters: the clicked item's position lines up with the first six images
		    // in rgTrig.
		    ctxTrigger.Items.Add("Don't Care (X)", Utils.imgList["digx"]);
		    ctxTrigger.Items.Add("Low (0)", Utils.imgList["dig0"]);
		    ctxTrigger.Items.Add("High (1)", Utils.imgList["dig1"]);
		    ctxTrigger.Items.Add("Rising Edge (R)", Utils.imgList["digrise"]);
		    ctxTrigger.Items.Add("Falling Edge (F)", Utils.imgList["digfall"]);
		    ctxTrigger.Items.Add("Any Edge (E)", Utils.imgList["digany"]);
		    ctxTrigger.ItemClicked += new ToolStripItemClickedEventHandler(OnCtxTriggerItimeClicked);

		    // trigger not
		    ctxTriggerNot = new ContextMenuStrip();
		    // Holds a single item with empty text.
		    ctxTriggerNot.Items.Add("");
		    ctxTriggerNot.ItemClicked += new ToolStripItemClickedEventHandler(OnCtxTriggerNotItimeClicked);

		    // The options strip docks right with flow layout and is capped at 100x22, so it stays
		    // a single small button; its drop-down is mnuContext.
		    tstrip = new ToolStrip();
		    mnuContext = new ContextMenuStrip();
		    mnuContext.Name = "View Options";
		    // mnuContext is created only on this path; the hot-track item and push-pin items
		    // further down are added to it only under conditions that imply it exists.
		    mnuContext.Closing += new ToolStripDropDownClosingEventHandler(mnuContext_Closing);

		    tstrip.Padding = Padding.Empty;
		    tstrip.Margin = Padding.Empty;
		    tstrip.Dock = DockStyle.Right;
		    tstrip.AutoSize = true;
		    tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
		    tstrip.Cursor = Cursors.Hand;
		    tstrip.MaximumSize = new Size(100, 22);

		    splBtn = new ToolStripDropDownButton(Utils.imgList["Options"]);
		    tstrip.Items.Add(splBtn);
		    splBtn.Padding = Padding.Empty;
		    splBtn.Margin = Padding.Empty;
		    splBtn.DropDown = mnuContext;

		    // init tir
		    rgpnlHL = new PnlSolid[8];
		    for (int i = 0; i < rgpnlHL.Length; i++) {
			rgpnlHL[i] = new PnlSolid();
			rgpnlHL[i].Visible = false;
		    }

		    // Sixteen tooltips, twice the number of highlight panels.
		    rgTipHL = new ToolTip[16];
		    for (int i = 0; i < rgTipHL.Length; i++) {
			rgTipHL[i] = new ToolTip();
		    }
		}

		// HotTrack is a check item in the options menu; its checked state is saved and restored by
		// the settings methods.
		if (this.ctrlAna != null) {
		    chkHotTrack = new ToolStripMenuItem("HotTrack");
		    chkHotTrack.CheckOnClick = true;
		    chkHotTrack.ToolTipText = "Enable/Disable HotTrack";
		    chkHotTrack.CheckedChanged += new EventHandler(OnHotTrackCheckedChanged);
		    mnuContext.Items.Add(chkHotTrack);

		    tmrHL = new Timer();
		    tmrHL.Interval = 200;
		    tmrHL.Tick += new EventHandler(OnTimerHL);

		    lockHL = new LockHL();
		    lockHL.Visible = false;
		}

		// center group
		this.spl = new SplitContainer();
		// Panel1 (grid side) is fixed, so resizing the window only changes the plot side; the
		// starting distance of 280 is overwritten by LoadSettings.
		this.Controls.Add(this.spl);
		this.spl.Dock = DockStyle.Fill;
		this.spl.BackColor = SystemColors.Control;
		this.spl.BorderStyle = BorderStyle.FixedSingle;
		this.spl.FixedPanel = FixedPanel.Panel1;
		this.spl.SplitterDistance = 280;

		// create data grid
		this.dgv = new DataGridView2();
		// The grid fills Panel1; later the tool strip is added to the same panel.
		this.spl.Panel1.Controls.Add(this.dgv);

		this.dgv.AutoGenerateColumns = false;
		this.dgv.AllowDrop = true;
		this.dgv.AllowUserToAddRows = false;
		this.dgv.AllowUserToDeleteRows = false;
		this.dgv.AllowUserToResizeColumns = true;
		this.dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		this.dgv.BackgroundColor = SystemColors.Control;
		this.dgv.BorderStyle = BorderStyle.None;
		this.dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
		this.dgv.ColumnHeadersVisible = true;
		// Header height scales with screen DPI: at 96 dpi it is 24 px, at 144 dpi 24*144/96 = 36
		// px.
		this.dgv.ColumnHeadersHeight = 24 * Utils.dpi / 96;
		this.dgv.DefaultCellStyle.Padding = new Padding(2);
		this.dgv.Dock = DockStyle.Fill;
		// EditOnEnter opens an editor as soon as a cell is entered, so the combo columns drop down
		// without a second click.
		this.dgv.EditMode = DataGridViewEditMode.EditOnEnter;

		this.dgv.Location = new Point(0, 0);
		this.dgv.Margin = new Padding(0);

		this.dgv.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
		this.dgv.RowHeadersWidth = 12;
		this.dgv.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
		this.dgv.RowTemplate.Height = 24;
		// Only a vertical scroll bar; columns fill the width instead of scrolling horizontally.
		this.dgv.ScrollBars = ScrollBars.Vertical;
		this.dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		this.dgv.Size = new Size(120, 178);

		this.dgv.MouseDown += pEventMouseDown;
		this.dgv.MouseUp += pEventMouseUp;
		this.dgv.MouseMove += pEventMouseMove;

		this.dgv.ColumnWidthChanged += new DataGridViewColumnEventHandler(dgv_ColumnWidthChanged);
		this.dgv.RowHeightChanged += new DataGridViewRowEventHandler(dgv_RowHeightChanged);
		this.dgv.DragOver += pEventDragOver;
		this.dgv.DragDrop += pEventDragDrop;
		this.dgv.CellPainting += new DataGridViewCellPaintingEventHandler(dgv_CellPainting);
		this.dgv.CellClick += new DataGridViewCellEventHandler(dgv_CellClick);
		this.dgv.CellMouseDown += new DataGridViewCellMouseEventHandler(dgv_CellMouseDown);
		this.dgv.SelectionChanged += new EventHandler(dgv_SelectionChanged);
		this.dgv.PreviewKeyDown += new PreviewKeyDownEventHandler(dgv_PreviewKeyDown);

		this.dgv.Resize += new EventHandler(dgv_Resize);
		this.dgv.Scroll += new ScrollEventHandler(dgv_Scroll);

		this.dgv.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
		this.dgv.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgv_CellBeginEdit);
		this.dgv.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dgv_EditingControlShowing);
		this.dgv.CellEndEdit += new DataGridViewCellEventHandler(dgv_CellEndEdit);
		this.dgv.DataError += new DataGridViewDataErrorEventHandler(dgv_DataError);
		// Uses the grid's own VerticalScrollBar2 so a handler can react when the scroll bar
		// appears or disappears.
		this.dgv.VerticalScrollBar2.VisibleChanged += new EventHandler(VerticalScrollBar_VisibleChanged);

		this.cssRo = new DataGridViewCellStyle(this.dgv.DefaultCellStyle);
		this.cssRo.BackColor = SystemColors.Control;

		// Alternate rows get a darker back color.
		this.dgv.AlternatingRowsDefaultCellStyle.BackColor = SystemColors.ControlDark;

		// Column order is fixed and later code indexes by it: 0 Channel, 1 Pin, 2 control, 3 Name,
		// 4 Edit, 5 DIO; mode-specific columns start at 6 and the spacer column is added last.
		cChannel = new DataGridViewTextBoxColumn();
		this.dgv.Columns.Add(cChannel);
		cChannel.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cChannel.HeaderText = "Channel";
		cChannel.SortMode = DataGridViewColumnSortMode.NotSortable;
		cChannel.Visible = false;

		cPin = new DataGridViewTextBoxColumn();
		this.dgv.Columns.Add(cPin);
		cPin.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cPin.HeaderText = "Pin";
		cPin.SortMode = DataGridViewColumnSortMode.NotSortable;
		cPin.Visible = false;

		// Narrow, non-resizable image column whose header tooltip offers expand or collapse of all
		// rows.
		cCtrl = new DataGridViewImageColumn();
		this.dgv.Columns.Add(cCtrl);
		cCtrl.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cCtrl.HeaderText = "+";
		cCtrl.SortMode = DataGridViewColumnSortMode.NotSortable;
		cCtrl.ReadOnly = true;
		cCtrl.Width = 16;
		cCtrl.Image = this.imgCtrl;
		cCtrl.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
		cCtrl.Resizable = DataGridViewTriState.False;
		cCtrl.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		cCtrl.HeaderCell.ToolTipText = "Expand/Collase all";

		cName = new DataGridViewTextBoxColumn();
		this.dgv.Columns.Add(cName);
		cName.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cName.HeaderText = "Name";
		cName.SortMode = DataGridViewColumnSortMode.NotSortable;
		cName.ReadOnly = true;
		cName.Width = 60;
		cName.FillWeight = 100;
		cName.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
		cName.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);

		cEdit = new DataGridViewImageColumn();
		this.dgv.Columns.Add(cEdit);
		cEdit.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cEdit.HeaderText = "";
		cEdit.HeaderCell.ToolTipText = "Edit";
		cEdit.SortMode = DataGridViewColumnSortMode.NotSortable;
		cEdit.ImageLayout = DataGridViewImageCellLayout.Zoom;
		cEdit.Width = 20;
		cEdit.Image = this.imgCtrl;
		cEdit.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
		cEdit.Resizable = DataGridViewTriState.False;
		cEdit.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);

		cDio = new DataGridViewTextBoxColumn();
		this.dgv.Columns.Add(cDio);
		cDio.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cDio.HeaderText = "DIO";
		cDio.HeaderCell.ToolTipText = "Digital IO pin number";
		cDio.SortMode = DataGridViewColumnSortMode.NotSortable;
		cDio.ReadOnly = true;
		cDio.Width = 30;
		cDio.FillWeight = 50;
		cDio.Visible = false;
		cDio.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;
		cDio.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);

		// Pattern mode adds Type, Output and Idle at indices 6, 7 and 8, then three parameter
		// columns at 9 to 11, all hidden at first.
		if (this.ctrlPat != null) {
		    cType = new DataGridViewComboBoxColumn();
		    this.dgv.Columns.Add(cType);
		    cType.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		    cType.HeaderText = "Type";
		    cType.HeaderCell.ToolTipText = "Signal type";
		    cType.SortMode = DataGridViewColumnSortMode.NotSortable;
		    cType.Width = 100;
		    cType.Visible = false;
		    cType.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
		    cType.FlatStyle = FlatStyle.Popup;
		    cType.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
		    cType.DefaultCellStyle.Padding = new Padding(1, 0, 1, 0);
		    cType.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		    cType.DropDownWidth = 140;

		    cOutput = new DataGridViewComboBoxColumn();
		    this.dgv.Columns.Add(cOutput);
		    cOutput.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		    cOutput.HeaderText = "Output";
		    cOutput.HeaderCell.ToolTipText = "Output";
		    cOutput.SortMode = DataGridViewColumnSortMode.NotSortable;
		    cOutput.Width = 45;
		    cOutput.Visible = false;
		    cOutput.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
		    cOutput.FlatStyle = FlatStyle.Popup;
		    cOutput.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
		    cOutput.DefaultCellStyle.Padding = new Padding(1, 0, 1, 0);
		    cOutput.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		    cOutput.DropDownWidth = 30;

		    cPreset = new DataGridViewComboBoxColumn();
		    this.dgv.Columns.Add(cPreset);
		    cPreset.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		    cPreset.HeaderText = "Idle";
		    cPreset.HeaderCell.ToolTipText = "Output while idle (not running)";
		    cPreset.SortMode = DataGridViewColumnSortMode.NotSortable;
		    cPreset.Width = 100;
		    cPreset.Visible = false;
		    cPreset.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
		    cPreset.FlatStyle = FlatStyle.Popup;
		    cPreset.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
		    cPreset.DefaultCellStyle.Padding = new Padding(1, 0, 1, 0);
		    cPreset.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		    cPreset.DropDownWidth = 120;

		    // The three parameter columns are read-only in the grid and fill spare width;
		    // AdjustWidth copies their widths starting at index 9.
		    for (int i = 0; i < 3; i++) {
			cParam = new DataGridViewTextBoxColumn();
			this.dgv.Columns.Add(cParam);
			cParam.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			cParam.HeaderText = "Parameter " + (i + 1);
			cParam.HeaderCell.ToolTipText = "Parameter " + (i + 1);
			cParam.SortMode = DataGridViewColumnSortMode.NotSortable;
			cParam.Width = 100;
			cParam.FillWeight = 100;

			cParam.Visible = false;
			cParam.ReadOnly = true;
			cParam.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		    }
		}

		// Trigger, two cursor-value columns and the current value follow; without a pattern
		// controller they land at 6, 7, 8 and 9, the indices used by the analyzer and scope
		// settings keys.
		if (this.anaChannels != null) {
		    cTrig = new DataGridViewImageColumn();
		    this.dgv.Columns.Add(cTrig);
		    cTrig.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		    cTrig.HeaderText = "Trigger";
		    cTrig.HeaderCell.ToolTipText = "Trigger";
		    cTrig.SortMode = DataGridViewColumnSortMode.NotSortable;
		    cTrig.Width = 25;
		    cTrig.FillWeight = 50;
		    cTrig.Image = imgCtrl;
		    cTrig.Visible = false;
		    cTrig.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
		    cTrig.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);

		    // One value column per cursor, headed "X 1" and "X 2" to match the two cursors.
		    for (int i = 0; i < 2; ++i) {
			cValX = new DataGridViewTextBoxColumn();
			this.dgv.Columns.Add(cValX);
			cValX.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			cValX.HeaderText = "X " + (i + 1);
			cValX.HeaderCell.ToolTipText = "Value at X " + (i + 1) + " cursor";
			cValX.SortMode = DataGridViewColumnSortMode.NotSortable;
			cValX.Width = 50;
			cValX.FillWeight = 50;
			cValX.Visible = false;
			cValX.ReadOnly = true;
			cValX.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		    }
		    cVal = new DataGridViewTextBoxColumn();
		    this.dgv.Columns.Add(cVal);
		    cVal.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		    cVal.HeaderText = "Value";
		    cVal.HeaderCell.ToolTipText = "Current signal value";
		    cVal.SortMode = DataGridViewColumnSortMode.NotSortable;
		    cVal.Width = 50;
		    cVal.FillWeight = 50;
		    cVal.Visible = false;
		    cVal.ReadOnly = true;
		    cVal.HeaderCell.Style.Padding = new Padding(0, 0, 1, 0);
		}

		// Last column, sized to the vertical scroll bar's width and kept visible.
		cVS = new DataGridViewTextBoxColumn();
		this.dgv.Columns.Add(cVS);
		cVS.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		cVS.SortMode = DataGridViewColumnSortMode.NotSortable;
		cVS.Width = this.dgv.VerticalScrollBar2.Width;
		cVS.Visible = true;
		cVS.ReadOnly = true;

		// A first row is added whose colors, selected or not, match the grid background; it is
		// then made read-only and hidden.
		this.dgv.Rows.Add(1);
		this.dgv.Rows[0].DefaultCellStyle.BackColor = this.dgv.BackColor;
		this.dgv.Rows[0].DefaultCellStyle.SelectionBackColor = this.dgv.BackColor;
		this.dgv.Rows[0].HeaderCell.Style.BackColor = this.dgv.BackColor;
		this.dgv.Rows[0].HeaderCell.Style.SelectionBackColor = this.dgv.BackColor;
		this.dgv.Rows[0].ReadOnly = true;

		this.dgv.Rows[0].Visible = false;
		// finish datagrid

		if (scopeChannels != null) {
		    // Scope layout: plots go into a panel anchored to the right and bottom instead of
		    // straight into Panel2.
		    this.pnlPlotBig = new PanelNoAutoScroll();
		    spl.Panel2.Controls.Add(pnlPlotBig);
		    this.pnlPlotBig.Top = 0;
		    // Left and width come from the split container width minus wpnlLeft, with 22 px taken
		    // off at 96 dpi (33 px at 144 dpi).
		    this.pnlPlotBig.Left = spl.Panel2.Width - spl.Width - this.wpnlLeft;
		    this.pnlPlotBig.Width = spl.Width - this.wpnlLeft - 22 * Utils.dpi / 96;
		    this.pnlPlotBig.Height = spl.Height;
		    this.pnlPlotBig.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;

		    this.pnlPlotScroll = new Panel();
		    this.pnlPlotBig.Controls.Add(this.pnlPlotScroll);

		    // In scope mode there is no bottom panel, so pnlBottom stays null and later code
		    // checks for it.
		    this.pnlTop = new PnlPlot(new DrawMethod(DrawTop), channels.DrawStyle);
		    this.pnlPlotBig.Controls.Add(this.pnlTop);

		    // Both resize and splitter moves go to spl_Resize; spl_SplitterMoved passes null
		    // arguments.
		    spl.Resize += new EventHandler(spl_Resize);
		    spl.SplitterMoved += new SplitterEventHandler(spl_SplitterMoved);
		}
		else {
		    // create plot group (bottom most)
		    this.pnlPlotScroll = new Panel();
		    // Non-scope layout: scroll area, top and bottom panels all go straight into Panel2.
		    spl.Panel2.Controls.Add(this.pnlPlotScroll);

		    this.pnlTop = new PnlPlot(new DrawMethod(DrawTop), channels.DrawStyle);
		    spl.Panel2.Controls.Add(this.pnlTop);

		    this.pnlBottom = new PnlPlot(new DrawMethod(DrawBottom), channels.DrawStyle);
		    spl.Panel2.Controls.Add(this.pnlBottom);
		}

		// create plot (center most)
		this.pnlPlotScroll.Dock = DockStyle.Fill;
		// The main plot lives inside the scroll panel, which fills whatever the top and bottom
		// panels leave.
		this.pnlPlot = new PnlPlot(new DrawMethod(DrawPlot), channels.DrawStyle);
		this.pnlPlotScroll.Controls.Add(this.pnlPlot);
		this.pnlPlot.Name = "intplot";

		// create tools strip/pattern preview group
		if (ctrlPat != null) {
		    // Pattern preview is added to the plot side only when a pattern controller is given.
		    this.tsPrev = new UCPatPreview(ctrlPat);
		    spl.Panel2.Controls.Add(this.tsPrev);
		}

		// The tool strip is told whether this is a non-pattern document.
		this.ts = new UCDigTools(ctrlPat == null, channels);
		spl.Panel1.Controls.Add(this.ts);

		// The hint button is set up with its click handler but is not placed in any container in
		// this constructor.
		this.btnAddHint = new Button();
		this.btnAddHint.TextImageRelation = TextImageRelation.ImageBeforeText;
		this.btnAddHint.Image = Utils.imgList["plus"];
		this.btnAddHint.Text = "Click to Add signals.";
		this.btnAddHint.Click += new EventHandler(btnAddHint_Click);
		this.btnAddHint.Dock = DockStyle.Top;
		this.btnAddHint.AutoSize = false;
		this.btnAddHint.Height = 36;

		if (ctrlAna != null || ctrlPat != null) {
		    // Status label, status timer and balloon tooltip are created only for the first view
		    // (Index 0) of a pattern or analyzer document.
		    if (view.Index == 0) {
			// create label status
			this.lblSts = new Label();
			this.lblSts.AutoSize = false;
			// 100x22 px at 96 dpi, 150x33 px at 144 dpi.
			this.lblSts.Size = new Size(Utils.dpi * 100 / 96, Utils.dpi * 22 / 96);
			this.lblSts.BorderStyle = BorderStyle.FixedSingle;
			this.lblSts.Location = new Point(2, 0);
			this.lblSts.TextAlign = ContentAlignment.MiddleCenter;
			this.lblSts.Cursor = Cursors.Default;

			// The help key depends on whether this is a pattern or analyzer document.
			if (ctrlPat != null)
			    Utils.Helper.Add(this.lblSts, "pat.status");
			else
			    Utils.Helper.Add(this.lblSts, "ana.status");

			// The label sits at (2, 0) inside the top plot panel.
			this.pnlTop.Controls.Add(this.lblSts);

			// Ticks once a second into tmrStatus_Tick; not started here.
			tmrStatus = new Timer();
			tmrStatus.Interval = 1000;
			tmrStatus.Tick += new EventHandler(tmrStatus_Tick);

			tip = new ToolTip();
			tip.IsBalloon = true;
		    }
		}

		// No interval is set, so it keeps the Windows Forms default of 100 ms.
		if (ctrlPat != null) {
		    tmrEdit = new Timer();
		    tmrEdit.Tick += new EventHandler(tmrEdit_Tick);
		}

		// Push pins need both channel data and the options menu, so pattern-only documents get
		// none.
		if (this.anaChannels != null && this.mnuContext != null) {
		    this.pushPins = new OOPushPins(pnlPlot, channels.DrawStyle);
		    this.mnuContext.Items.Add(this.pushPins.mnuPushPin);
		    this.mnuContext.Items.Add(this.pushPins.mnuPushPinDel);
		}

		// Help keys pick pattern, first analyzer view ("plot") or other views ("zoom").
		if (ctrlPat != null)
		    Utils.Helper.Add(this.pnlTop, "pat.plot.top");
		else if (view.Index == 0)
		    Utils.Helper.Add(this.pnlTop, "ana.plot.top");
		else
		    Utils.Helper.Add(this.pnlTop, "ana.zoom.top");

		if (ctrlPat != null)
		    Utils.Helper.Add(this.pnlPlot, "pat.plot.plot");
		else if (view.Index == 0)
		    Utils.Helper.Add(this.pnlPlot, "ana.plot.plot");
		else
		    Utils.Helper.Add(this.pnlPlot, "ana.zoom.plot");

		if (ctrlPat != null)
		    Utils.Helper.Add(this.dgv, "pat.grid");
		else
		    Utils.Helper.Add(this.dgv, "ana.grid");

		// Only the non-scope layout has a bottom panel; it shares the top panel's mouse handlers
		// and horizontal-resize cursor.
		if (this.pnlBottom != null) {
		    // setup bottom
		    if (ctrlPat != null)
			Utils.Helper.Add(this.pnlBottom, "pat.plot.bottom");
		    else if (view.Index == 0)
			Utils.Helper.Add(this.pnlBottom, "ana.plot.bottom");
		    else
			Utils.Helper.Add(this.pnlBottom, "ana.zoom.bottom");

		    this.pnlBottom.Dock = DockStyle.Bottom;
		    // 22 px high at 96 dpi.
		    this.pnlBottom.Size = new Size(20, Utils.dpi * 22 / 96);

		    this.pnlBottom.MouseMove += new MouseEventHandler(MouseMove);
		    this.pnlBottom.MouseDown += new MouseEventHandler(MouseDown);
		    this.pnlBottom.MouseUp += new MouseEventHandler(MouseUp);
		    this.pnlBottom.MouseLeave += new EventHandler(MouseLeave);
		    this.pnlBottom.Cursor = Cursors.SizeWE;
		}

		// setup top
		this.pnlTop.Dock = DockStyle.Top;
		// Outside pattern mode the top panel also covers the tool strip's height, so plot rows
		// line up with grid rows under the header.
		int hts;
		if (ctrlPat != null)
		    hts = 0;
		else
		    hts = ts.Height;
		// With a 24 px header and, say, a 25 px tool strip, a non-pattern top panel is 49 px high.
		this.pnlTop.Size = new Size(20, this.dgv.ColumnHeadersHeight + hts);
		this.pnlTop.Padding = new Padding(0, 0, 0, 0);

		this.pnlTop.MouseMove += new MouseEventHandler(MouseMove);
		this.pnlTop.MouseDown += new MouseEventHandler(MouseDown);
		this.pnlTop.MouseUp += new MouseEventHandler(MouseUp);
		this.pnlTop.MouseLeave += new EventHandler(MouseLeave);
		this.pnlTop.Cursor = Cursors.SizeWE;

		// setup plot
		// force filled to top
		this.pnlPlot.Dock = DockStyle.None;
		// The plot is not docked: anchoring keeps its width following the scroll panel, while its
		// height is left for other code to set, so it can grow past the visible area and scroll.
		this.pnlPlot.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.pnlPlot.Location = Point.Empty;
		this.pnlPlot.Width = this.pnlPlotScroll.Width;

		// Top, bottom and plot panels all route mouse input to the same MouseMove, MouseDown,
		// MouseUp and MouseLeave handlers.
		this.pnlPlot.MouseMove += new MouseEventHandler(MouseMove);
		this.pnlPlot.MouseDown += new MouseEventHandler(MouseDown);
		this.pnlPlot.MouseUp += new MouseEventHandler(MouseUp);
		this.pnlPlot.MouseLeave += new EventHandler(MouseLeave);
		this.pnlPlot.Cursor = Cursors.Arrow;

		// create cursors, but not if digital scope
		if (this.ctrlAna != null) {
		    // Only analyzer documents get cursors, so rgCursor stays null for pattern and
		    // scope-only documents.
		    rgCursor = new OOCursor[2];
		    var rgRulerMove = new SimpleEventObject(rgRulers_EventMove);
		    var rgRulerClick = new SimpleEventObject(rgRulers_EventClick);

		    // Both cursors draw on the plot and use the bottom panel; the numbers 1 and 2 tell
		    // them apart.
		    rgCursor[0] = new OOCursor(this.pnlPlot, null, this.pnlBottom, this.channels.DrawStyle, 1, false, "ana.cursor");
		    rgCursor[1] = new OOCursor(this.pnlPlot, null, this.pnlBottom, this.channels.DrawStyle, 2, false, "ana.cursor");
		    // Each cursor is given the other as its pair.
		    rgCursor[0].rulerPair = rgCursor[1];
		    rgCursor[1].rulerPair = rgCursor[0];

		    // Cursors are added to the bottom panel only when it exists; both share one move and
		    // one click handler.
		    for (int i = 0; i < rgCursor.Length; i++) {
			if (this.pnlBottom != null)
			    this.pnlBottom.Controls.Add(rgCursor[i]);
			rgCursor[i].EventMove += rgRulerMove;
			rgCursor[i].EventClick += rgRulerClick;
		    }

		    // add tstrip here rather than the top, to place it above the bottom rulers
		    this.pnlTop.Controls.Add(this.tstrip);
		}

		// add pnlHL
		if (this.rgpnlHL != null)
		    this.pnlPlot.Controls.AddRange(this.rgpnlHL);

		// create plot updater
		tmrView = new Timer();
		// Interval is 10 ms.
		tmrView.Tick += new EventHandler(OnTimerView);
		tmrView.Interval = 10;

		// register events
		pEventColor = new SimpleEvent(OnEventColor);
		// Both style changes and channel color changes go to the same OnEventColor handler.
		channels.DrawStyle.EventStyle += pEventColor;
		channels.EventColor += pEventColor;

		// Add and remove events carry two integers; the constructor later calls
		// OnEventChannelAdd(i, -1) directly.
		pEventAdd = new SimpleEventInt2(OnEventChannelAdd);
		channels.EventAdd += pEventAdd;

		pEventRem = new SimpleEventInt2(OnEventChannelRem);
		channels.EventRem += pEventRem;

		pEventView = new SimpleEvent(OnEventView);
		channels.EventView += pEventView;

		// register addtool events
		if (this.ts.mnuAdd != null)
		    this.ts.mnuAdd.DropDownOpening += new EventHandler(OnTsToolOpening);
		// Each tool-strip menu may be null depending on the tool strip's mode, so each is checked
		// before its opening handler is attached.
		if (this.ts.mnuRem != null)
		    this.ts.mnuRem.DropDownOpening += new EventHandler(OnTsToolOpening);
		if (this.ts.mnuEdit != null)
		    this.ts.mnuEdit.DropDownOpening += new EventHandler(OnTsToolOpening);

		this.pEventShow = new SimpleEvent(OnEventShow);
		this.channels.Show.EventShow += this.pEventShow;

		// register global events
		this.pEventPreview = new SimpleEvent(this.OnEventPreview);
		// Pattern controllers feed both preview and status.
		if (this.ctrlPat != null) {
		    this.ctrlPat.EventPreview += this.pEventPreview;
		    this.pEventStatus = new SimpleEvent(this.OnEventStatus);
		    this.ctrlPat.EventStatus += this.pEventStatus;
		}
		// Analyzer: preview for every view, status only for the first view, and a beep worker.
		if (this.ctrlAna != null) {
		    this.ctrlAna.EventPreview += this.pEventPreview;
		    if (view.Index == 0) {
			this.pEventStatus = new SimpleEvent(this.OnEventStatus);
			this.ctrlAna.EventStatus += this.pEventStatus;
		    }

		    this.wrkBeep = new BackgroundWorker();
		    this.wrkBeep.DoWork += new DoWorkEventHandler(wrkBeep_DoWork);

		    // Zoom views (Index other than 0) also redraw on the view's zoom event, using the same
		    // preview handler.
		    if (view.Index != 0)
			view.EventZoom += this.pEventPreview;
		    // Config changes on the analyzer or scope go to the view handler.
		    this.ctrlAna.EventConfig += this.pEventView;
		}

		if (this.scopeChannels != null) {
		    this.scopeChannels.EventConfig += this.pEventView;
		}

		// New data and channel view changes both redraw through the preview handler; serial
		// changes go to OnEventSio.
		if (this.anaChannels != null) {
		    this.anaChannels.EventData += this.pEventPreview;
		    this.anaChannels.EventView += this.pEventPreview;
		    this.pEventSio = new SimpleEvent(OnEventSio);
		    this.anaChannels.EventSio += this.pEventSio;
		}

		// step 3: register OODigView event HighLight
		this.pEventHighLight = new SimpleEvent(this.DoHL);
		// View highlight events call DoHL.
		this.view.EventHighLight += this.pEventHighLight;

		// init context menu
		this.ctx = new ContextMenuStrip();

		// Context menu contents depend on mode: Insert Interpreter only outside pattern mode, Edit
		// Parameters and Clone Parameters only in pattern mode.
		this.mnuInsertSignals = new ToolStripMenuItem("Insert Signals", Utils.imgList["addsignal"]);
		this.ctx.Items.Add(this.mnuInsertSignals);

		this.mnuInsertBus = new ToolStripMenuItem("Insert Bus", Utils.imgList["addbus"]);
		this.ctx.Items.Add(this.mnuInsertBus);

		if (this.ctrlPat == null) {
		    this.mnuInsertInt = new ToolStripMenuItem("Insert Interpreter", Utils.imgList["addint"]);
		    this.ctx.Items.Add(this.mnuInsertInt);
		}

		this.mnuCreateBus = new ToolStripMenuItem("Create Bus");
		this.ctx.Items.Add(this.mnuCreateBus);

		this.ctx.Items.Add(new ToolStripSeparator());

		if (this.ctrlPat != null) {
		    this.mnuEditParam = new ToolStripMenuItem("Edit Parameters", Utils.imgList["edit"]);
		    this.ctx.Items.Add(this.mnuEditParam);
		}

		this.mnuEditGroup = new ToolStripMenuItem("Edit Properties");
		this.ctx.Items.Add(this.mnuEditGroup);

		if (this.ctrlPat != null) {
		    this.mnuEditClone = new ToolStripMenuItem("Clone Parameters");
		    this.ctx.Items.Add(this.mnuEditClone);
		}

		this.mnuColor = new ToolStripMenuItem("Color", Utils.imgList["color"]);
		this.ctx.Items.Add(this.mnuColor);

		this.mnuBackColor = new ToolStripMenuItem("Background");
		this.mnuColor.DropDownItems.Add(this.mnuBackColor);

		this.mnuForeColor = new ToolStripMenuItem("Foreground");
		this.mnuColor.DropDownItems.Add(this.mnuForeColor);

		this.ctx.Items.Add(new ToolStripSeparator());

		this.mnuHide = new ToolStripMenuItem("Hide");
		this.ctx.Items.Add(this.mnuHide);

		this.mnuUnhide = new ToolStripMenuItem("UnHide");
		this.ctx.Items.Add(this.mnuUnhide);

		this.ctx.Items.Add(new ToolStripSeparator());

		this.mnuRemove = new ToolStripMenuItem("Remove Selected", Utils.imgList["delete"]);
		this.ctx.Items.Add(this.mnuRemove);

		// Every context item and its tool-strip counterpart share pEventClick; tool-strip items
		// may be null and are checked, and Clear and UnHide All exist only on the tool strip.
		this.pEventClick = new EventHandler(OnCtxItemClicked);
		this.mnuInsertSignals.Click += this.pEventClick;
		if (this.ts.mnuAddSignal != null)
		    this.ts.mnuAddSignal.Click += this.pEventClick;

		this.mnuInsertBus.Click += this.pEventClick;
		if (this.ts.mnuAddBus != null)
		    this.ts.mnuAddBus.Click += this.pEventClick;

		if (this.mnuInsertInt != null)
		    this.mnuInsertInt.Click += this.pEventClick;
		if (this.ts.mnuAddInt != null)
		    this.ts.mnuAddInt.Click += this.pEventClick;

		this.mnuCreateBus.Click += this.pEventClick;
		if (this.ts.mnuCreateBus != null)
		    this.ts.mnuCreateBus.Click += this.pEventClick;

		if (this.mnuEditParam != null)
		    this.mnuEditParam.Click += this.pEventClick;
		if (this.ts.mnuEditParam != null)
		    this.ts.mnuEditParam.Click += this.pEventClick;

		this.mnuEditGroup.Click += this.pEventClick;
		if (this.ts.mnuEditGroup != null)
		    this.ts.mnuEditGroup.Click += this.pEventClick;

		this.mnuBackColor.Click += this.pEventClick;
		if (this.ts.mnuBackColor != null)
		    this.ts.mnuBackColor.Click += this.pEventClick;

		this.mnuForeColor.Click += this.pEventClick;
		if (this.ts.mnuForeColor != null)
		    this.ts.mnuForeColor.Click += this.pEventClick;

		if (this.mnuEditClone != null)
		    this.mnuEditClone.Click += this.pEventClick;
		if (this.ts.mnuEditClone != null)
		    this.ts.mnuEditClone.Click += this.pEventClick;

		this.mnuRemove.Click += this.pEventClick;
		if (this.ts.mnuRemove != null)
		    this.ts.mnuRemove.Click += this.pEventClick;
		if (this.ts.mnuClear != null)
		    this.ts.mnuClear.Click += this.pEventClick;

		this.mnuHide.Click += this.pEventClick;
		if (this.ts.mnuHide != null)
		    this.ts.mnuHide.Click += this.pEventClick;

		this.mnuUnhide.Click += this.pEventClick;
		if (this.ts.mnuUnhide != null)
		    this.ts.mnuUnhide.Click += this.pEventClick;

		if (this.ts.mnuUnhideAll != null)
		    this.ts.mnuUnhideAll.Click += this.pEventClick;

		// drag and drop
		this.dragstart = -1;
		// Both drag markers start at -1.
		this.dragover = -1;

		// pattern parameters
		if (this.ctrlPat != null) {
		    // substract whatever is above the grid, tool strip
		    this.pnlParamScroll = new UCPnlNoAutoScroll();
		    // Pattern mode only: a scroll panel holding the parameter panel is laid over the grid,
		    // below the tool strip and header, and brought to the front.
		    this.pnlParam = new Panel();
		    spl.Panel1.Controls.Add(this.pnlParamScroll);
		    this.pnlParamScroll.Controls.Add(this.pnlParam);
		    // PlaceParamRows sets its place over the parameter columns from the left
		    this.pnlParamScroll.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		    // Starts right under the tool strip and column header; the 100x100 sizes are
		    // placeholders until later layout code sets them.
		    this.pnlParamScroll.Top = this.ts.Height + this.dgv.ColumnHeadersHeight;
		    this.pnlParamScroll.Width = 100;
		    this.pnlParamScroll.Height = 100;
		    this.pnlParamScroll.BringToFront();
		    this.pnlParam.Width = 100;
		    this.pnlParam.Height = 100;
		    this.pnlParam.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

		    // A 10 px row is added as the first control of the parameter panel.
		    this.trTop = new UCPatDocTlpRow(null, null);
		    this.trTop.Height = 10;
		    this.pnlParam.Controls.Add(this.trTop);
		}

		// init channel events in the right order%
		for (int i = 0; i < channels.Count; i++) {
		    // Existing channels are replayed in index order; -1 is passed as the second argument.
		    this.OnEventChannelAdd(i, -1);
		}

		// init all settings / bypass regular events
		this.OnEventView();
		// View, show and status handlers run once directly so the control starts matching the
		// model without waiting for the first events.
		this.OnEventShow();
		this.OnEventStatus();
	    }
	    catch {
		// Only the base Dispose runs here, so this class's ReleaseResources is skipped; throw;
		// keeps the original exception and stack.
		base.Dispose(true);
		throw;
	    }
	}

	/// <summary>
	/// Pattern parameter editing falls back to group editing unless a subclass overrides it.
	/// </summary>
	protected virtual void DoEditParam(int ch, Point p) {
	    DoEditGroup(ch, p);
	}

	/// <summary>
	/// Show a form at point p making sure it's fully visible
	/// </summary>
	protected static void SetWindowPosition(Form f, Point p) {
	    // If the form would run past the right edge it is moved to the left of p; past the bottom
	    // it goes above p with 22 px more; then it is clamped to the left and top edges. Example:
	    // work area 0..1920 by 0..1040, p=(1800,1000), form 300x200 gives X 1500 and Y
	    // 1000-222=778.
	    Screen s;
	    // find screen which our window is most inside of
	    s = Screen.FromPoint(p);
	    // find working area for that screen
	    Rectangle w = s.WorkingArea;
	    if ((p.X + f.Width) > w.Right)
		p.X = p.X - f.Width;
	    if ((p.Y + f.Height) > w.Bottom)
		p.Y = p.Y - (f.Height + 22);
	    if (p.X < w.Left)
		p.X = w.Left;
	    if (p.Y < w.Top)
		p.Y = w.Top;
	    f.StartPosition = FormStartPosition.Manual;
	    f.Location = p;
	}

	/// <summary>
	/// Splitter moves use the same layout path as a resize; spl_Resize must accept null sender and
	/// args.
	/// </summary>
	protected void spl_SplitterMoved(object o, SplitterEventArgs e) {
	    spl_Resize(null, null);
	}

	/// <summary>
	/// Copies grid widths into the row's column styles starting at grid column 9, the first
	/// parameter column in pattern mode; hidden columns get width 0 so the row lines up with what
	/// is shown.
	/// </summary>
	protected void AdjustWidth(UCPatDocTlpRow tr) {
	    int i = 9;
	    for (int j = 0; j < tr.ColumnStyles.Count && i < dgv.Columns.Count; j++) {
		// The loop stops at whichever runs out first; with three column styles, columns 9, 10 and
		// 11 are copied.
		if (!dgv.Columns[i].Visible)
		    tr.ColumnStyles[j].Width = 0;
		else
		    tr.ColumnStyles[j].Width = dgv.Columns[i].Width;
		i++;
	    }
	}

	/// <summary>
	/// Uses the current culture for the text form.
	/// </summary>
	public override OOHeaderData ToText() {
	    OOHeaderData headerData = ToText(CultureInfo.CurrentCulture);
	    return headerData;
	}

	 /// <summary>
	 /// Writes under szKey + ".main"; each block reads grid columns by fixed index, so it depends
	 /// on the column order set up in the constructor.
	 /// </summary>
	 public void SaveSettings(AppSettings cfg, string szKey) {

            szKey = szKey + ".main";
            
            // Pattern mode: indices 6 to 11 are Type, Output, Idle and the three parameter
            // columns.
            if (ctrlPat != null) {
                cfg.Set(szKey + ".splitter.distance", spl.SplitterDistance);
                cfg.Set(szKey + ".width.name", dgv.Columns[3].Width);
                cfg.Set(szKey + ".width.dio", dgv.Columns[5].Width);
                cfg.Set(szKey + ".width.type", dgv.Columns[6].Width);
                cfg.Set(szKey + ".width.output", dgv.Columns[7].Width);
                cfg.Set(szKey + ".width.idle", dgv.Columns[8].Width);
                cfg.Set(szKey + ".width.param1", dgv.Columns[9].Width);
                cfg.Set(szKey + ".width.param2", dgv.Columns[10].Width);
                cfg.Set(szKey + ".width.param3", dgv.Columns[11].Width);
            }
            // Analyzer mode: indices 6 to 9 are Trigger, X 1, X 2 and Value, stored under trig,
            // x1, x2 and sts; chkHotTrack exists whenever ctrlAna is non-null.
            if (ctrlAna != null) {
                cfg.Set(szKey + ".splitter.distance", spl.SplitterDistance);
                cfg.Set(szKey + ".width.name", dgv.Columns[3].Width);
                cfg.Set(szKey + ".width.dio", dgv.Columns[5].Width);
                cfg.Set(szKey + ".width.trig", dgv.Columns[6].Width);
                cfg.Set(szKey + ".width.x1", dgv.Columns[7].Width);
                cfg.Set(szKey + ".width.x2", dgv.Columns[8].Width);
                cfg.Set(szKey + ".width.sts", dgv.Columns[9].Width);
                cfg.Set(szKey + ".hottrack", chkHotTrack.Checked);
            }
	    // Scope mode uses the same keys as analyzer mode; when more than one block runs, the last
	    // write of the shared keys is what stays.
	    if (scopeChannels !=null) {
		cfg.Set(szKey + ".splitter.distance", spl.SplitterDistance);
		cfg.Set(szKey + ".width.name", dgv.Columns[3].Width);
		cfg.Set(szKey + ".width.dio", dgv.Columns[5].Width);
		cfg.Set(szKey + ".width.trig", dgv.Columns[6].Width);
		cfg.Set(szKey + ".width.x1", dgv.Columns[7].Width);
		cfg.Set(szKey + ".width.x2", dgv.Columns[8].Width);
		cfg.Set(szKey + ".width.sts", dgv.Columns[9].Width);
	    }

	    // Push pins save under a ".pushpin" sub-key.
	    if (this.pushPins !=null)
		this.pushPins.SaveSettings(cfg, szKey+".pushpin");
	    
	    // Cursor positions are saved as ".ruler0" and ".ruler1".
	    if (rgCursor != null) {
		for (int i = 0; i < rgCursor.Length; ++i) {
		    cfg.Set(szKey + ".ruler" + i, this.rgCursor[i].dPos);
		}
	    }
        }

	 /// <summary>
	 /// Mirror of SaveSettings with per-mode defaults; it uses the same indices and keys, so both
	 /// must change together if columns are reordered.
	 /// </summary>
	 public void LoadSettings(AppSettings cfg, string szKey) {

            szKey = szKey + ".main";

            // Pattern defaults: splitter 290, name 80, DIO 35, type 80, output 45, idle 45,
            // parameters 100 each.
            if (ctrlPat != null) {
                spl.SplitterDistance = cfg.Get(szKey + ".splitter.distance", 290);
                dgv.Columns[3].Width = cfg.Get(szKey + ".width.name", 80);
                dgv.Columns[5].Width = cfg.Get(szKey + ".width.dio", 35);
                dgv.Columns[6].Width = cfg.Get(szKey + ".width.type", 80);
                dgv.Columns[7].Width = cfg.Get(szKey + ".width.output", 45);
                dgv.Columns[8].Width = cfg.Get(szKey + ".width.idle", 45);
                dgv.Columns[9].Width = cfg.Get(szKey + ".width.param1", 100);
                dgv.Columns[10].Width = cfg.Get(szKey + ".width.param2", 100);
                dgv.Columns[11].Width = cfg.Get(szKey + ".width.param3", 100);
            }
            // Analyzer defaults: splitter 230, name 80, DIO 35, and 30 for trigger, X 1, X 2 and
            // value; HotTrack defaults to off.
            if (ctrlAna != null) {
                spl.SplitterDistance = cfg.Get(szKey + ".splitter.distance", 230);
                dgv.Columns[3].Width = cfg.Get(szKey + ".width.name", 80);
                dgv.Columns[5].Width = cfg.Get(szKey + ".width.dio", 35);
                dgv.Columns[6].Width = cfg.Get(szKey + ".width.trig", 30);
                dgv.Columns[7].Width = cfg.Get(szKey + ".width.x1", 30);
                dgv.Columns[8].Width = cfg.Get(szKey + ".width.x2", 30);
                dgv.Columns[9].Width = cfg.Get(szKey + ".width.sts", 30);
                chkHotTrack.Checked = cfg.Get(szKey + ".hottrack", false);
            }
	    // Scope defaults are narrower: splitter 180, name 60, DIO 30, trigger 25.
	    if (scopeChannels !=null) {
                spl.SplitterDistance = cfg.Get(szKey + ".splitter.distance", 180);
                dgv.Columns[3].Width = cfg.Get(szKey + ".width.name", 60);
                dgv.Columns[5].Width = cfg.Get(szKey + ".width.dio", 30);
                dgv.Columns[6].Width = cfg.Get(szKey + ".width.trig", 25);
                dgv.Columns[7].Width = cfg.Get(szKey + ".width.x1", 30);
                dgv.Columns[8].Width = cfg.Get(szKey + ".width.x2", 30);
                dgv.Columns[9].Width = cfg.Get(szKey + ".width.sts", 30);
            }
	    if (this.pushPins != null)
		this.pushPins.LoadSettings(cfg, szKey+".pushpin");

	    // A missing ruler key loads as -1.0.
	    if (rgCursor != null) {
		for (int i = 0; i < rgCursor.Length; ++i) {
		    // PnlPlotResize is called after each position is set so the cursor is placed from the
		    // new dPos.
		    rgCursor[i].dPos = cfg.Get(szKey + ".ruler" + i, -1.0);
		    rgCursor[i].PnlPlotResize(null,null);
		}
	    }
        }
	 
	/// <summary>
	/// Managed disposal releases this class's resources first; the base call sits in finally so it
	/// still runs if ReleaseResources throws.
	/// </summary>
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
	    if (disposing) {
		try {
		    this.ReleaseResources();
		}
		finally {

		    base.Dispose(true);
		}
	    }
	    else {
		// Finalizer path: only the base is told to dispose, without touching managed resources
		// here.
		base.Dispose(false);
	    }
	}
    }

}
