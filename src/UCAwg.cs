/*
 * Builds the per-channel AWG panel: a split view whose left side holds a toolbar and the Basic,
 * Sweep and Advanced mode tabs, and whose right side holds a waveform plot. The constructor takes
 * an OOAwgControl that holds the channel's settings and registers itself on it as ucAwg. It then
 * creates editor controls bound to that object's parameters and subscribes handlers to its change
 * events. The Sweep and Advanced tabs are dropped when the matching part of the settings is null,
 * and extra toolbar combos appear only for channel 2 and above. Once everything exists, each
 * handler runs once to sync the controls; disposal calls ReleaseResources before the base control
 * is disposed.
 */
namespace Instrumentation
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	/*****************************
	 * 
	 * Awg instrument user control
	 *
	 *****************************/

	/// <summary>
	/// AWG user control
	/// </summary>
	public partial class UCAwg : UserControl
	{
		/// <summary>
		/// Parent AWG control god object
		/// 
		/// This object stores all instrument specific data and options
		/// and provide route the events to the devices.
		/// </summary>
		public OOAwgControl AwgControl;

		/// <summary>
		/// Preview on/off button.
		/// </summary>
		public OOTSButton btnPreview;

		/// <summary>
		/// Previewwidth for this channel is saved/loaded
		/// </summary>
		public int previewwidth = 0;

		private bool dgvBasicTypeDummyEvent = true;
		private bool dgvBasicCustomDummyEvent = true;

		/// <summary>
		/// UC components.
		/// </summary>
		public OOCbo cboAdvancedCarrierAmplitude;
		/// <summary>
		/// These combos and the three type combos are assigned only in the constructor's Advanced
		/// block, so they stay null when AwgControl.Advanced is null.
		/// </summary>
		public OOCbo cboAdvancedAMAmplitude;
		public OOCbo cboAdvancedFMAmplitude;
		public OOCbo cboAdvancedCarrierFreq;
		public OOCbo cboAdvancedAMFreq;
		public OOCbo cboAdvancedFMFreq;
		public OOCbo AdvTypeCarrier;
		public OOCbo AdvTypeFM;
		public OOCbo AdvTypeAM;
		/// <summary>
		/// One channel combo per advanced node, in AdvNodes order (carrier, FM, AM); all three are
		/// bound to the same AwgControl.Player.Channel parameter.
		/// </summary>
		public OOCbo[] AdvPlayerChannel;

		/// <summary>
		/// Taken from AwgControl.frmAwgs in the constructor.
		/// </summary>
		public Form frmParent;

		/// <summary>
		/// Refs
		/// </summary>
		public OOAwgAdvMode[] AdvNodes;
		/// <summary>
		/// Both player controls are created only when AwgControl.Player is not null, otherwise they
		/// stay null.
		/// </summary>
		public OOLbx lbxBscPlayer;
		public OOTSCombo cboBscPlayerChannel;
		public OOTSChkBtn btnRun;
		public OOTSBtn btnEnable;
		/// <summary>
		/// Five sliders in the order frequency, amplitude, offset, symmetry, phase, placed in
		/// tlpBasic columns 1 to 5.
		/// </summary>
		public UCAwgSlider[] rgBasicSlider;

		/// <summary>
		/// Events
		/// </summary>
		private SimpleEvent pEventBasicTypeMode;
		/// <summary>
		/// Each field keeps the delegate the constructor subscribes; fields for Custom, Advanced,
		/// the node file-open event and Player stay null when that part is absent.
		/// </summary>
		private SimpleEvent pEventBasicCustom;
		private SimpleEvent pEventBasicCustomMinMax;
		private SimpleEvent pEventCarrierType;
		private SimpleEvent pEventFMType;
		private SimpleEvent pEventAMType;
		private SimpleEvent pEventAdvanced;
		private SimpleEvent pEventPreview;
		private SimpleEvent pEventAdvancedAMChecked;
		private SimpleEvent pEventAdvancedFMChecked;
		private SimpleEvent pEventBasicType;
		private SimpleEvent pEventEventStatus;
		private SimpleEvent pEventEventMode;
		private SimpleEvent pEventEventEnabled;
		private SimpleEvent pEventAdvPlayFileOpen;
		private SimpleEvent pEventConfig;
		private SimpleEvent pEventStyle;
		private SimpleEvent pEventPlayer;

		/// <summary>
		/// Ref
		/// </summary>
		private OOAwgPlot awgplot;


		/// <summary>
		/// Time Window Range Rotator controls for the Basic and sweep mode params.
		/// </summary>
		private OOTsAwgTWRR tsBasicTWRR;
		/// <summary>
		/// Null when the matching Sweep or Advanced settings are null, because they are only built
		/// inside those branches.
		/// </summary>
		private OOTsAwgTWRR tsSweepTWRR;
		private OOTsAwgTWRR tsAdvTWRR;

		/// <summary>
		/// Created by the constructor, not by InitializeComponent, which only configures them.
		/// </summary>
		private TableLayoutPanel2 tlpBasic;
		private TableLayoutPanel2 tlpSweep;
		private TableLayoutPanel2 tlpAdvanced;
		private TableLayoutPanel2 tlpAM;
		private TableLayoutPanel2 tlpFM;
		private TableLayoutPanel2 tlpCarrier;
		private TableLayoutPanel2 tableLayoutPanel13;

		private System.Windows.Forms.ToolTip toolTip2;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TabPage tabPlay;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripButton btnBscPlayAdd;
		private System.Windows.Forms.ToolStripButton btnBscRemove;
		private System.Windows.Forms.OpenFileDialog dlgOpen;
		private System.Windows.Forms.Panel pnlBscPlayer;
		private System.Windows.Forms.ToolStripButton btnBscRem;
		private System.Windows.Forms.ToolStripDropDownButton mnuOptions;
		private System.Windows.Forms.TextBox txtBscPlayer;
		private System.Windows.Forms.CheckBox chkCarrier;
		private System.Windows.Forms.SaveFileDialog dlgSave;
		public System.Windows.Forms.SplitContainer splMain;
		private System.Windows.Forms.TabControl tabModes;
		private System.Windows.Forms.TabPage tabBasic;
		private System.Windows.Forms.TabControl tabBasicType;
		private System.Windows.Forms.TabPage tabBasicStd;
		private System.Windows.Forms.DataGridView dgvBasicType;
		private System.Windows.Forms.DataGridViewImageColumn colBasicType;
		private System.Windows.Forms.TabPage tabBasicEdit;
		private System.Windows.Forms.DataGridView dgvBscCustom;
		private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton btnBscEdit;
		private System.Windows.Forms.ToolStripButton btnBscFile;
		private System.Windows.Forms.ToolStripButton btnBscSave;
		private System.Windows.Forms.TabPage tabSweep;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.TabPage tabAdvanced;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox chkModAM;
		private System.Windows.Forms.CheckBox chkModFM;
		private System.Windows.Forms.ToolStrip tsMain;
		/// <summary>
		/// Container that owns the two tooltips created in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private bool fmybasiccustomchange;



		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="AwgControl">The control passed by the main form.</param>
		public UCAwg(OOAwgControl AwgControl)
		{
			this.AwgControl = AwgControl;
			this.frmParent = AwgControl.frmAwgs;
			// Register this component for constant setting invalidation
			AwgControl.ucAwg = this;

			// This seemed necessary for the azure style
			tlpBasic = new TableLayoutPanel2();
			tlpSweep = new TableLayoutPanel2();
			tlpAdvanced = new TableLayoutPanel2();
			tlpAM = new TableLayoutPanel2();
			tlpFM = new TableLayoutPanel2();
			tlpCarrier = new TableLayoutPanel2();
			tableLayoutPanel13 = new TableLayoutPanel2();

			// Must run after the seven TableLayoutPanel2 fields above are created:
			// InitializeComponent calls SuspendLayout and adds styles and children on them but
			// never assigns them, so calling it first would dereference null fields.
			InitializeComponent();
			// Replaces the designer's resource image with the shared one from Utils.imgList.
			mnuOptions.Image = Utils.imgList["options"];

			// Fill the Dock because the Outer form will be sized only
			this.Dock = DockStyle.Fill;

			/**********
			 * Run/stop
			 **********/
			btnEnable = new OOTSBtn(AwgControl.EnableOutput, AwgControl.DrawStyle, 70);
			// Indexes 0 and 1 place Enable and Run ahead of mnuOptions, the only item
			// InitializeComponent put on tsMain; items added later with Add land after it.
			tsMain.Items.Insert(0, btnEnable);
			btnRun = new OOTSChkBtn(AwgControl.DrawStyle);
			tsMain.Items.Insert(1, btnRun);
			// The run button wraps an inner btn; its Click goes straight to btnStart_Click, which
			// starts the channel.
			btnRun.btn.Click += new System.EventHandler(btnStart_Click);

			/**********
			 * Basic mode
			 **********/
			tsBasicTWRR = new OOTsAwgTWRR(AwgControl.Basic.twrr, AwgControl.DrawStyle);
			tabBasic.Controls.Add(tsBasicTWRR);	// in the top of the tabpage

			// Basic type list box

			for (int i = 0; i < AwgControl.Basic.Type.Preset.Count; i++)
			{
				// Row i shows the image keyed by preset name i, with that name as tooltip, so a
				// grid row index equals an index into Basic.Type.Preset; an empty preset list
				// leaves the grid without rows.
				dgvBasicType.Rows.Add(Utils.imgList[AwgControl.Basic.Type.Preset[i]]);
				dgvBasicType.Rows[i].Cells[0].ToolTipText = AwgControl.Basic.Type.Preset[i];
			}

			/**********
			 * Basic parameters sliders
			 **********/
			rgBasicSlider = new UCAwgSlider[5];
			rgBasicSlider[0] = new UCAwgSlider(AwgControl.Basic.Frequency, AwgControl.Basic.DrawStyle);
			rgBasicSlider[1] = new UCAwgSlider(AwgControl.Basic.Amplitude, AwgControl.Basic.DrawStyle);
			rgBasicSlider[2] = new UCAwgSlider(AwgControl.Basic.Offset, AwgControl.Basic.DrawStyle);
			rgBasicSlider[3] = new UCAwgSlider(AwgControl.Basic.Symmetry, AwgControl.Basic.DrawStyle);
			rgBasicSlider[4] = new UCAwgSlider(AwgControl.Basic.Phase, AwgControl.Basic.DrawStyle);

			// Column 0 already holds tabBasicType from InitializeComponent, so the sliders fill
			// columns 1 to 5 of the six-column table.
			tlpBasic.Controls.Add(rgBasicSlider[0].tlp, 1, 0);
			tlpBasic.Controls.Add(rgBasicSlider[1].tlp, 2, 0);
			tlpBasic.Controls.Add(rgBasicSlider[2].tlp, 3, 0);
			tlpBasic.Controls.Add(rgBasicSlider[3].tlp, 4, 0);
			tlpBasic.Controls.Add(rgBasicSlider[4].tlp, 5, 0);

			pEventBasicTypeMode = new SimpleEvent(OnBasicTypeMode);
			
            // OnBasicTypeMode runs whenever the basic type mode changes.
            AwgControl.Basic.TypeMode.Event += pEventBasicTypeMode;

			// Custom waveform events are hooked only when the channel has a custom setting.
			if (AwgControl.Basic.Custom != null)
			{
				pEventBasicCustom = new SimpleEvent(OnBasicCustom);
                AwgControl.Basic.Custom.Event += pEventBasicCustom;
				pEventBasicCustomMinMax = new SimpleEvent(OnBasicCustomMinMax);
                AwgControl.Basic.Custom.EventMinMax += pEventBasicCustomMinMax;
			}
			/****************
			 * Pwg controls  *
			 ****************/

			if (AwgControl.Channel >= 2) // pwg channels only
			{
				// Channels numbered 2 and up get a mode combo, a "Limit:" label and a limit combo,
				// appended after mnuOptions.
				tsMain.Items.Add(new OOTSCombo(AwgControl.PwgMode, AwgControl.DrawStyle, 140));
				tsMain.Items.Add(new ToolStripLabel("Limit:"));
				tsMain.Items.Add(new OOTSCombo(AwgControl.PwgLimit, AwgControl.DrawStyle, 80));
			}

			/****************
			 * Sweep
			 ***************/
			if (AwgControl.Sweep != null)
			{
				tsSweepTWRR = new OOTsAwgTWRR(AwgControl.Sweep.twrr, AwgControl.DrawStyle);
				tabSweep.Controls.Add(tsSweepTWRR);	// in the top of the tabpage

				// Column 1 holds the start values in rows 0 to 5, beside the designer labels Type,
				// Frequency, Amplitude, Offset, Symmetry and Phase in column 0. Columns 3 and 5
				// hold the sweep and damp targets beside the "to" and "in" labels, so row 1 reads:
				// Frequency [start] to [SweepFrequency] in [SweepTime].
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.Type, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard, new Padding(3, 6, 3, 3)), 1, 0);

				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.Frequency, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 1, 1);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.Amplitude, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 1, 2);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.Offset, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 1, 3);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.Symmetry, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 1, 4);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.Phase, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 1, 5);

				tlpSweep.Controls.Add(new OOChk(AwgControl.Sweep.Sweep, AwgControl.DrawStyle, true, new Padding(3, 6, 3, 3)), 3, 0);
				tlpSweep.Controls.Add(new OOChk(AwgControl.Sweep.Damp, AwgControl.DrawStyle, true, new Padding(3, 6, 3, 3)), 5, 0);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.SweepFrequency, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 3, 1);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.SweepTime, AwgControl.DrawStyle, new Padding(3, 3, 3, 3)), 5, 1);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.DampAmplitude, AwgControl.DrawStyle, new Padding(3,3,3,3)), 3, 2);
				tlpSweep.Controls.Add(new OOCbo(AwgControl.Sweep.DampTime, AwgControl.DrawStyle, new Padding(3,3,3,3)), 5, 2);
			}
			else
			{
				// Without a sweep tab, every tab header is shrunk to one pixel so the header strip
				// is barely visible, then the tab page is removed.
				tabModes.SizeMode = TabSizeMode.Fixed;
				tabModes.ItemSize = new Size(1, 1);
				tabModes.TabPages.Remove(tabSweep);
			}

			/**********
			 * Advanced
			 **********/
			if (AwgControl.Advanced != null)
			{
				tsAdvTWRR = new OOTsAwgTWRR(AwgControl.Advanced.twrr, AwgControl.DrawStyle);
				tabAdvanced.Controls.Add(tsAdvTWRR);	// in the top of the tabpage

				// Index 0 is the carrier, 1 FM and 2 AM; AdvPlayerChannel and the save handlers
				// below use the same order.
				AdvNodes = new OOAwgAdvMode[3];
				AdvPlayerChannel = new OOCbo[3];

				/**********
				 * Carrier
				 **********/
				AdvNodes[0] = new OOAwgAdvMode(AwgControl, AwgControl.Advanced.Carrier);
				// Each of the three column tables is filled the same way: row 0 node, 1 type
				// combo, 2 player channel, then frequency, amplitude, offset, symmetry and phase
				// in rows 3 to 7, matching their eight rows.
				tlpCarrier.Controls.Add(AdvNodes[0], 0, 0);
				AdvTypeCarrier = new OOCbo(AwgControl.Advanced.Carrier.Type, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard);
				tlpCarrier.Controls.Add(AdvTypeCarrier, 0, 1);
				// Advanced player channel controller
				AdvPlayerChannel[0] = new OOCbo(AwgControl.Player.Channel, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard);
				tlpCarrier.Controls.Add(AdvPlayerChannel[0], 0, 2);
				// Panels for the parameters of the carrier
				cboAdvancedCarrierFreq = new OOCbo(AwgControl.Advanced.Carrier.Frequency, AwgControl.DrawStyle);
				tlpCarrier.Controls.Add(cboAdvancedCarrierFreq, 0, 3);

				cboAdvancedCarrierAmplitude = new OOCbo(AwgControl.Advanced.Carrier.Amplitude, AwgControl.DrawStyle);
				tlpCarrier.Controls.Add(cboAdvancedCarrierAmplitude, 0, 4);

				tlpCarrier.Controls.Add(new OOCbo(AwgControl.Advanced.Carrier.Offset, AwgControl.DrawStyle), 0, 5);
				tlpCarrier.Controls.Add(new OOCbo(AwgControl.Advanced.Carrier.Symmetry, AwgControl.DrawStyle), 0, 6);
				tlpCarrier.Controls.Add(new OOCbo(AwgControl.Advanced.Carrier.Phase, AwgControl.DrawStyle), 0, 7);

				/**********
				 * FM
				 **********/
				AdvNodes[1] = new OOAwgAdvMode(AwgControl, AwgControl.Advanced.FM);
				tlpFM.Controls.Add(AdvNodes[1], 0, 0);
				AdvTypeFM = new OOCbo(AwgControl.Advanced.FM.Type, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard);
				tlpFM.Controls.Add(AdvTypeFM, 0, 1);
				// Advanced player channel controller
				AdvPlayerChannel[1] = new OOCbo(AwgControl.Player.Channel, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard);
				tlpFM.Controls.Add(AdvPlayerChannel[1], 0, 2);
				// Panels for the parameters of the FM
				cboAdvancedFMFreq = new OOCbo(AwgControl.Advanced.FM.Frequency, AwgControl.DrawStyle);
				tlpFM.Controls.Add(cboAdvancedFMFreq, 0, 3);

				cboAdvancedFMAmplitude = new OOCbo(AwgControl.Advanced.FM.Amplitude, AwgControl.DrawStyle);
				tlpFM.Controls.Add(cboAdvancedFMAmplitude, 0, 4);

				tlpFM.Controls.Add(new OOCbo(AwgControl.Advanced.FM.Offset, AwgControl.DrawStyle), 0, 5);
				tlpFM.Controls.Add(new OOCbo(AwgControl.Advanced.FM.Symmetry, AwgControl.DrawStyle), 0, 6);
				tlpFM.Controls.Add(new OOCbo(AwgControl.Advanced.FM.Phase, AwgControl.DrawStyle), 0, 7);

				/**********
				 * AM
				 **********/
				AdvNodes[2] = new OOAwgAdvMode(AwgControl, AwgControl.Advanced.AM);
				tlpAM.Controls.Add(AdvNodes[2], 0, 0);
				AdvTypeAM = new OOCbo(AwgControl.Advanced.AM.Type, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard);
				tlpAM.Controls.Add(AdvTypeAM, 0, 1);
				// Advanced player channel controller
				AdvPlayerChannel[2] = new OOCbo(AwgControl.Player.Channel, AwgControl.DrawStyle, DockStyle.Fill, FlatStyle.Standard);
				tlpAM.Controls.Add(AdvPlayerChannel[2], 0, 2);
				// Panels for the parameters of the AM
				cboAdvancedAMFreq = new OOCbo(AwgControl.Advanced.AM.Frequency, AwgControl.DrawStyle);
				tlpAM.Controls.Add(cboAdvancedAMFreq, 0, 3);

				cboAdvancedAMAmplitude = new OOCbo(AwgControl.Advanced.AM.Amplitude, AwgControl.DrawStyle);
				tlpAM.Controls.Add(cboAdvancedAMAmplitude, 0, 4);

				tlpAM.Controls.Add(new OOCbo(AwgControl.Advanced.AM.Offset, AwgControl.DrawStyle), 0, 5);
				tlpAM.Controls.Add(new OOCbo(AwgControl.Advanced.AM.Symmetry, AwgControl.DrawStyle), 0, 6);
				tlpAM.Controls.Add(new OOCbo(AwgControl.Advanced.AM.Phase, AwgControl.DrawStyle), 0, 7);

				pEventCarrierType = new SimpleEvent(OnCarrierType);
                // The carrier refreshes only on type mode; FM and AM also refresh through the same
                // handler when their Enabled flag changes.
                AwgControl.Advanced.Carrier.TypeMode.Event += pEventCarrierType;
				pEventFMType = new SimpleEvent(OnFMType);
                AwgControl.Advanced.FM.TypeMode.Event += pEventFMType;
                AwgControl.Advanced.FM.Enabled.Event += pEventFMType;
				pEventAMType = new SimpleEvent(OnAMType);
                AwgControl.Advanced.AM.TypeMode.Event += pEventAMType;
                AwgControl.Advanced.AM.Enabled.Event += pEventAMType;
				pEventAdvanced = new SimpleEvent(OnAdvanced);
				// A change of the advanced configuration as a whole triggers OnAdvanced.
				AwgControl.Advanced.EventConfig += pEventAdvanced;

				// save handlers for the advanced nodes
				AdvNodes[0].Save.Click += new System.EventHandler(OnSaveCarrier);
				AdvNodes[1].Save.Click += new System.EventHandler(OnSaveFM);
				AdvNodes[2].Save.Click += new System.EventHandler(OnSaveAM);
			}
			else
			{
				// Without advanced settings the tab is removed and AdvNodes stays null, which the
				// later AdvNodes checks rely on.
				tabModes.TabPages.Remove(tabAdvanced);
			}

			/**********
			 * Preview
			 **********/
			btnPreview = new OOTSButton(AwgControl.IsPreview, AwgControl.DrawStyle);
			btnPreview.BackColor = System.Drawing.SystemColors.Control; // required for the azure style
			// Right alignment keeps the preview button at the far end of tsMain, apart from the
			// left-packed items.
			btnPreview.Alignment = ToolStripItemAlignment.Right;
			pEventPreview = new SimpleEvent(OnPreview);
            AwgControl.IsPreview.Event += pEventPreview;
			tsMain.Items.Add(btnPreview);

			/**********
			 * Basic mode buttons
			 **********/
			btnBscEdit.Image = Utils.imgList["editinfo"];
			// The designer's resource images on these buttons are replaced by the shared
			// Utils.imgList entries.
			btnBscFile.Image = Utils.imgList["open"];
			btnBscRem.Image = Utils.imgList["delete"];
			btnBscPlayAdd.Image = Utils.imgList["open"];
			btnBscRemove.Image = Utils.imgList["delete"];

			btnBscSave.Image = Utils.imgList["save"];


			if (AwgControl.Advanced != null)
			{
				pEventAdvancedAMChecked = new SimpleEvent(OnAdvancedAMChecked);
                // The AM and FM Enabled events now have two subscribers each; with a default
                // event, an AM Enabled change runs OnAMType before OnAdvancedAMChecked, in
                // subscription order.
                AwgControl.Advanced.AM.Enabled.Event += pEventAdvancedAMChecked;
				pEventAdvancedFMChecked = new SimpleEvent(OnAdvancedFMChecked);
                AwgControl.Advanced.FM.Enabled.Event += pEventAdvancedFMChecked;
			}

			pEventBasicType = new SimpleEvent(OnBasicType);
            AwgControl.Basic.Type.Event += pEventBasicType;

			/**********
			 * Sync controls
			 **********/
			pEventEventStatus = new SimpleEvent(OnEventStatus);
			// Status, mode and mode-enabled changes of the channel each have a handler that keeps
			// the toolbar in step.
			AwgControl.EventStatus += pEventEventStatus;
			pEventEventMode = new SimpleEvent(OnEventMode);
			AwgControl.Mode.Event += pEventEventMode;
			pEventEventEnabled = new SimpleEvent(OnEventEnabled);
			AwgControl.Mode.EventEnabled += pEventEventEnabled;

			/*************
			 * Player file open event
			 *************/
			if (AdvNodes != null)
			{
				// AdvNodes is non-null exactly when Advanced was non-null; one handler serves the
				// file-open event of all three nodes.
				pEventAdvPlayFileOpen = new SimpleEvent(OnAdvPlayFileOpen);
				AdvNodes[0].EventPlayFileOpen += pEventAdvPlayFileOpen;
				AdvNodes[1].EventPlayFileOpen += pEventAdvPlayFileOpen;
				AdvNodes[2].EventPlayFileOpen += pEventAdvPlayFileOpen;
			}

			/**********
			 * Player setup
			 **********/
			if (AwgControl.Player != null)
			{
				pEventPlayer = new SimpleEvent(OnPlayerEvent);
                AwgControl.Player.Event += pEventPlayer;

				// The channel combo is appended to toolStrip2 after the designer's Add and Remove
				// buttons.
				cboBscPlayerChannel = new OOTSCombo(AwgControl.Player.Channel, AwgControl.DrawStyle, 100);
				toolStrip2.Items.Add(cboBscPlayerChannel);

				lbxBscPlayer = new OOLbx(AwgControl.Player, AwgControl.DrawStyle, DockStyle.Fill);
				pnlBscPlayer.Controls.Add(lbxBscPlayer);
				// at least two rows high: a list shorter than one row cannot scroll its selection into view
				lbxBscPlayer.MinimumSize = new Size(0, 2 * lbxBscPlayer.ItemHeight);
			}

			/**********
			 * Plot
			 **********/
			awgplot = new OOAwgPlot(AwgControl);
			// The plot fills splMain.Panel2; since splMain fixes Panel1, resizing the control
			// gives all extra width to the plot.
			splMain.Panel2.Controls.Add(awgplot);

			// Helpers
			Utils.Helper.Add(awgplot, "awg.preview");
			// Helper entries take either a lookup key such as "awg.preview" or plain help text.
			Utils.Helper.Add(tabPlay, "awg.basic.player");
			Utils.Helper.Add(tabModes, "awg.mode");
			Utils.Helper.Add(btnPreview, "Show or hide preview.");
			Utils.Helper.Add(btnRun.btn, "Run or Stop this channel.");
			Utils.Helper.Add(tabBasicType, "awg.basic.typemode");
			Utils.Helper.Add(dgvBasicType, "awg.basic.standard.list");
			Utils.Helper.Add(dgvBscCustom, "awg.basic.custom.list");
			Utils.Helper.Add(btnBscEdit, "awg.basic.custom.edit");
			Utils.Helper.Add(btnBscFile, "awg.basic.custom.file");
			Utils.Helper.Add(btnBscRem, "awg.basic.custom.remove");
			Utils.Helper.Add(lbxBscPlayer, "awg.basic.player.list");
			Utils.Helper.Add(btnBscPlayAdd, "awg.basic.player.add");
			Utils.Helper.Add(btnBscRemove, "awg.basic.player.remove");
			Utils.Helper.Add(cboBscPlayerChannel, "awg.basic.player.channel");

			if (AdvNodes != null)
			{
				Utils.Helper.Add(AdvNodes[0], "awg.advanced.carrier.typemode");
				Utils.Helper.Add(AdvNodes[1], "awg.advanced.fm.typemode");
				Utils.Helper.Add(AdvNodes[2], "awg.advanced.am.typemode");
			}

			pEventConfig = new SimpleEvent(OnEventConfig);
			// Whole-configuration changes and draw-style changes each get a handler kept in a
			// field.
			AwgControl.EventConfig += pEventConfig;

			pEventStyle = new SimpleEvent(OnEventStyle);
            AwgControl.DrawStyle.EventStyle += pEventStyle;

			/*************
			 * Menu
			 *************/
			mnuOptions.DropDownItems.Add(new UCTSCboLbl(AwgControl.IdleOutput, 200, 5.0));
			// The options menu gets idle-output and repeat-trigger editors, each 200 wide.
			mnuOptions.DropDownItems.Add(new UCTSCboLbl(AwgControl.RepeatTrigger, 200, 5.0));

			/*************
			 * Initalize GUI
			 *************/
			OnBasicTypeMode();
			OnBasicCustom();
			OnBasicCustomMinMax();
			OnCarrierType();
			OnFMType();
			OnAMType();
			OnAdvanced();
			OnPreview();
			OnAdvancedAMChecked();
			OnAdvancedFMChecked();
			OnBasicType();
			OnEventStatus();
			OnEventMode();
			OnEventEnabled();
			OnPlayerEvent();
			OnEventStyle();
		}

		/// <summary>
		/// Configures the designer layout: splMain's fixed 460-pixel left panel holds tsMain and
		/// tabModes (Basic, Sweep, Advanced), the Basic tab nests Standard, Custom and Player
		/// sub-tabs, and the file dialogs get their filters. It relies on the TableLayoutPanel2
		/// fields already existing.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCAwg));
			this.splMain = new System.Windows.Forms.SplitContainer();
			this.tabModes = new System.Windows.Forms.TabControl();
			this.tabBasic = new System.Windows.Forms.TabPage();
			this.tabBasicType = new System.Windows.Forms.TabControl();
			this.tabBasicStd = new System.Windows.Forms.TabPage();
			this.dgvBasicType = new System.Windows.Forms.DataGridView();
			this.colBasicType = new System.Windows.Forms.DataGridViewImageColumn();
			this.tabBasicEdit = new System.Windows.Forms.TabPage();
			this.dgvBscCustom = new System.Windows.Forms.DataGridView();
			this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnBscEdit = new System.Windows.Forms.ToolStripButton();
			this.btnBscFile = new System.Windows.Forms.ToolStripButton();
			this.btnBscRem = new System.Windows.Forms.ToolStripButton();
			this.btnBscSave = new System.Windows.Forms.ToolStripButton();
			this.tabPlay = new System.Windows.Forms.TabPage();
			this.pnlBscPlayer = new System.Windows.Forms.Panel();
			this.txtBscPlayer = new System.Windows.Forms.TextBox();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.btnBscPlayAdd = new System.Windows.Forms.ToolStripButton();
			this.btnBscRemove = new System.Windows.Forms.ToolStripButton();
			this.tabSweep = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label22 = new System.Windows.Forms.Label();
			this.tabAdvanced = new System.Windows.Forms.TabPage();
			this.label9 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.chkModFM = new System.Windows.Forms.CheckBox();
			this.chkModAM = new System.Windows.Forms.CheckBox();
			this.chkCarrier = new System.Windows.Forms.CheckBox();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.mnuOptions = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			this.splMain.Panel1.SuspendLayout();
			this.splMain.SuspendLayout();
			this.tabModes.SuspendLayout();
			this.tabBasic.SuspendLayout();
			this.tlpBasic.SuspendLayout();
			this.tabBasicType.SuspendLayout();
			this.tabBasicStd.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvBasicType)).BeginInit();
			this.tabBasicEdit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvBscCustom)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.tabPlay.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.tabSweep.SuspendLayout();
			this.tlpSweep.SuspendLayout();
			this.tabAdvanced.SuspendLayout();
			this.tlpAdvanced.SuspendLayout();
			this.tableLayoutPanel13.SuspendLayout();
			this.tsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// splMain
			// 
			this.splMain.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splMain.Location = new System.Drawing.Point(0, 0);
			this.splMain.Name = "splMain";
			// 
			// splMain.Panel1
			// 
			this.splMain.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.splMain.Panel1.Controls.Add(this.tabModes);
			this.splMain.Panel1.Controls.Add(this.tsMain);
			// 
			// splMain.Panel2
			// 
			this.splMain.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splMain.Size = new System.Drawing.Size(860, 400);
			this.splMain.SplitterDistance = 460;
			this.splMain.SplitterWidth = 6;
			this.splMain.TabIndex = 31;
			// 
			// tabModes
			// 
			this.tabModes.Controls.Add(this.tabBasic);
			this.tabModes.Controls.Add(this.tabSweep);
			this.tabModes.Controls.Add(this.tabAdvanced);
			this.tabModes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabModes.Location = new System.Drawing.Point(0, 25);
			this.tabModes.Name = "tabModes";
			this.tabModes.SelectedIndex = 0;
			this.tabModes.Size = new System.Drawing.Size(460, 375);
			this.tabModes.TabIndex = 37;
			this.tabModes.SelectedIndexChanged += new System.EventHandler(this.tabModes_SelectedIndexChanged);
			// 
			// tabBasic
			// 
			this.tabBasic.AutoScroll = true;
			this.tabBasic.AutoScrollMinSize = new System.Drawing.Size(300, 200);
			this.tabBasic.BackColor = System.Drawing.SystemColors.Control;
			this.tabBasic.Controls.Add(this.tlpBasic);
			this.tabBasic.Location = new System.Drawing.Point(4, 22);
			this.tabBasic.Name = "tabBasic";
			this.tabBasic.Size = new System.Drawing.Size(452, 349);
			this.tabBasic.TabIndex = 3;
			this.tabBasic.Text = "Basic";
			// 
			// tlpBasic
			// 
			this.tlpBasic.BackColor = System.Drawing.SystemColors.Control;
			this.tlpBasic.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.InsetDouble;
			this.tlpBasic.ColumnCount = 6;
			this.tlpBasic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.5F));
			this.tlpBasic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.5F));
			this.tlpBasic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.5F));
			this.tlpBasic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.5F));
			this.tlpBasic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.5F));
			this.tlpBasic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 17.5F));
			this.tlpBasic.Controls.Add(this.tabBasicType, 0, 0);
			this.tlpBasic.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpBasic.Location = new System.Drawing.Point(0, 0);
			this.tlpBasic.MaximumSize = new System.Drawing.Size(600, 600);
			this.tlpBasic.Name = "tlpBasic";
			this.tlpBasic.RowCount = 1;
			this.tlpBasic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpBasic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 346F));
			this.tlpBasic.Size = new System.Drawing.Size(452, 349);
			this.tlpBasic.TabIndex = 13;
			// 
			// tabBasicType
			// 
			this.tabBasicType.Controls.Add(this.tabBasicStd);
			this.tabBasicType.Controls.Add(this.tabBasicEdit);
			this.tabBasicType.Controls.Add(this.tabPlay);
			this.tabBasicType.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabBasicType.Location = new System.Drawing.Point(4, 3);
			this.tabBasicType.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this.tabBasicType.Multiline = true;
			this.tabBasicType.Name = "tabBasicType";
			this.tabBasicType.SelectedIndex = 0;
			this.tabBasicType.Size = new System.Drawing.Size(69, 343);
			this.tabBasicType.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
			this.tabBasicType.TabIndex = 1;
			this.tabBasicType.SelectedIndexChanged += new System.EventHandler(this.tabBasicType_SelectedIndexChanged);
			// 
			// tabBasicStd
			// 
			this.tabBasicStd.Controls.Add(this.dgvBasicType);
			this.tabBasicStd.Location = new System.Drawing.Point(4, 58);
			this.tabBasicStd.Name = "tabBasicStd";
			this.tabBasicStd.Size = new System.Drawing.Size(61, 281);
			this.tabBasicStd.TabIndex = 0;
			this.tabBasicStd.Text = "Standard";
			this.tabBasicStd.UseVisualStyleBackColor = true;
			// 
			// dgvBasicType
			// 
			this.dgvBasicType.AllowUserToAddRows = false;
			this.dgvBasicType.AllowUserToDeleteRows = false;
			this.dgvBasicType.AllowUserToResizeColumns = false;
			this.dgvBasicType.AllowUserToResizeRows = false;
			this.dgvBasicType.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dgvBasicType.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvBasicType.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgvBasicType.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvBasicType.ColumnHeadersVisible = false;
			this.dgvBasicType.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colBasicType});
			this.dgvBasicType.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvBasicType.Location = new System.Drawing.Point(0, 0);
			this.dgvBasicType.Margin = new System.Windows.Forms.Padding(0);
			this.dgvBasicType.MultiSelect = false;
			this.dgvBasicType.Name = "dgvBasicType";
			this.dgvBasicType.ReadOnly = true;
			this.dgvBasicType.RowHeadersVisible = false;
			this.dgvBasicType.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dgvBasicType.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvBasicType.Size = new System.Drawing.Size(61, 281);
			this.dgvBasicType.TabIndex = 0;
			this.dgvBasicType.SelectionChanged += new System.EventHandler(this.dgvBasicType_SelectionChanged);
			this.dgvBasicType.VisibleChanged += new System.EventHandler(this.dgvBasicType_VisibleChanged);
			// 
			// colBasicType
			// 
			this.colBasicType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colBasicType.HeaderText = "Column1";
			this.colBasicType.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
			this.colBasicType.MinimumWidth = 10;
			this.colBasicType.Name = "colBasicType";
			this.colBasicType.ReadOnly = true;
			this.colBasicType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// tabBasicEdit
			// 
			this.tabBasicEdit.Controls.Add(this.dgvBscCustom);
			this.tabBasicEdit.Controls.Add(this.toolStrip1);
			this.tabBasicEdit.Location = new System.Drawing.Point(4, 58);
			this.tabBasicEdit.Name = "tabBasicEdit";
			this.tabBasicEdit.Size = new System.Drawing.Size(61, 281);
			this.tabBasicEdit.TabIndex = 1;
			this.tabBasicEdit.Text = "Custom";
			this.tabBasicEdit.UseVisualStyleBackColor = true;
			// 
			// dgvBscCustom
			// 
			this.dgvBscCustom.AllowUserToAddRows = false;
			this.dgvBscCustom.AllowUserToDeleteRows = false;
			this.dgvBscCustom.AllowUserToResizeColumns = false;
			this.dgvBscCustom.AllowUserToResizeRows = false;
			this.dgvBscCustom.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dgvBscCustom.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvBscCustom.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgvBscCustom.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvBscCustom.ColumnHeadersVisible = false;
			this.dgvBscCustom.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.dataGridViewImageColumn1});
			this.dgvBscCustom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvBscCustom.Location = new System.Drawing.Point(0, 92);
			this.dgvBscCustom.Margin = new System.Windows.Forms.Padding(0);
			this.dgvBscCustom.MultiSelect = false;
			this.dgvBscCustom.Name = "dgvBscCustom";
			this.dgvBscCustom.ReadOnly = true;
			this.dgvBscCustom.RowHeadersVisible = false;
			this.dgvBscCustom.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dgvBscCustom.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvBscCustom.Size = new System.Drawing.Size(61, 189);
			this.dgvBscCustom.TabIndex = 1;
			this.dgvBscCustom.SelectionChanged += new System.EventHandler(this.dgvBscCustom_SelectionChanged);
			this.dgvBscCustom.VisibleChanged += new System.EventHandler(this.dgvBscCustom_VisibleChanged);
			// 
			// dataGridViewImageColumn1
			// 
			this.dataGridViewImageColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewImageColumn1.HeaderText = "Column1";
			this.dataGridViewImageColumn1.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
			this.dataGridViewImageColumn1.MinimumWidth = 10;
			this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
			this.dataGridViewImageColumn1.ReadOnly = true;
			this.dataGridViewImageColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnBscEdit,
			this.btnBscFile,
			this.btnBscRem,
			this.btnBscSave});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(61, 92);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnBscEdit
			// 
			this.btnBscEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnBscEdit.Image")));
			this.btnBscEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBscEdit.Name = "btnBscEdit";
			this.btnBscEdit.Size = new System.Drawing.Size(47, 20);
			this.btnBscEdit.Text = "Edit";
			this.btnBscEdit.Click += new System.EventHandler(this.btnBscEdit_Click);
			// 
			// btnBscFile
			// 
			this.btnBscFile.Image = ((System.Drawing.Image)(resources.GetObject("btnBscFile.Image")));
			this.btnBscFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBscFile.Name = "btnBscFile";
			this.btnBscFile.Size = new System.Drawing.Size(45, 20);
			this.btnBscFile.Text = "File";
			this.btnBscFile.Click += new System.EventHandler(this.btnBscFile_Click);
			// 
			// btnBscRem
			// 
			this.btnBscRem.Image = ((System.Drawing.Image)(resources.GetObject("btnBscRem.Image")));
			this.btnBscRem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBscRem.Name = "btnBscRem";
			this.btnBscRem.Size = new System.Drawing.Size(70, 20);
			this.btnBscRem.Text = "Remove";
			this.btnBscRem.Click += new System.EventHandler(this.btnBscRem_Click);
			// 
			// btnBscSave
			// 
			this.btnBscSave.Image = ((System.Drawing.Image)(resources.GetObject("btnBscSave.Image")));
			this.btnBscSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBscSave.Name = "btnBscSave";
			this.btnBscSave.Size = new System.Drawing.Size(60, 20);
			this.btnBscSave.Text = "Export";
			this.btnBscSave.Click += new System.EventHandler(this.btnBscSave_Click);
			// 
			// tabPlay
			// 
			this.tabPlay.Controls.Add(this.pnlBscPlayer);
			this.tabPlay.Controls.Add(this.txtBscPlayer);
			this.tabPlay.Controls.Add(this.toolStrip2);
			this.tabPlay.Location = new System.Drawing.Point(4, 58);
			this.tabPlay.Name = "tabPlay";
			this.tabPlay.Size = new System.Drawing.Size(61, 281);
			this.tabPlay.TabIndex = 2;
			this.tabPlay.Text = "Player";
			this.tabPlay.UseVisualStyleBackColor = true;
			// 
			// pnlBscPlayer
			// 
			this.pnlBscPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBscPlayer.Location = new System.Drawing.Point(0, 95);
			this.pnlBscPlayer.Name = "pnlBscPlayer";
			this.pnlBscPlayer.Size = new System.Drawing.Size(61, 186);
			this.pnlBscPlayer.TabIndex = 3;
			// 
			// txtBscPlayer
			// 
			this.txtBscPlayer.Dock = System.Windows.Forms.DockStyle.Top;
			this.txtBscPlayer.Location = new System.Drawing.Point(0, 46);
			this.txtBscPlayer.Multiline = true;
			this.txtBscPlayer.Name = "txtBscPlayer";
			this.txtBscPlayer.ReadOnly = true;
			this.txtBscPlayer.Size = new System.Drawing.Size(61, 49);
			this.txtBscPlayer.TabIndex = 0;
			// 
			// toolStrip2
			// 
			this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnBscPlayAdd,
			this.btnBscRemove});
			this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStrip2.Location = new System.Drawing.Point(0, 0);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(61, 46);
			this.toolStrip2.TabIndex = 2;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// btnBscPlayAdd
			// 
			this.btnBscPlayAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnBscPlayAdd.Image")));
			this.btnBscPlayAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBscPlayAdd.Name = "btnBscPlayAdd";
			this.btnBscPlayAdd.Size = new System.Drawing.Size(49, 20);
			this.btnBscPlayAdd.Text = "Add";
			this.btnBscPlayAdd.Click += new System.EventHandler(this.btnBscPlayAdd_Click);
			// 
			// btnBscRemove
			// 
			this.btnBscRemove.Image = ((System.Drawing.Image)(resources.GetObject("btnBscRemove.Image")));
			this.btnBscRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBscRemove.Name = "btnBscRemove";
			this.btnBscRemove.Size = new System.Drawing.Size(70, 20);
			this.btnBscRemove.Text = "Remove";
			this.btnBscRemove.Click += new System.EventHandler(this.btnBscRemove_Click);
			// 
			// tabSweep
			// 
			this.tabSweep.AutoScroll = true;
			this.tabSweep.AutoScrollMinSize = new System.Drawing.Size(340, 220);
			this.tabSweep.BackColor = System.Drawing.SystemColors.Control;
			this.tabSweep.Controls.Add(this.tlpSweep);
			this.tabSweep.Location = new System.Drawing.Point(4, 22);
			this.tabSweep.Name = "tabSweep";
			this.tabSweep.Size = new System.Drawing.Size(452, 349);
			this.tabSweep.TabIndex = 2;
			this.tabSweep.Text = "Sweep";
			// 
			// tlpSweep
			// 
			this.tlpSweep.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.InsetDouble;
			this.tlpSweep.ColumnCount = 6;
			this.tlpSweep.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpSweep.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.4F));
			this.tlpSweep.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpSweep.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.4F));
			this.tlpSweep.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpSweep.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.2F));
			this.tlpSweep.Controls.Add(this.label4, 0, 1);
			this.tlpSweep.Controls.Add(this.label17, 0, 2);
			this.tlpSweep.Controls.Add(this.label2, 0, 5);
			this.tlpSweep.Controls.Add(this.label3, 0, 4);
			this.tlpSweep.Controls.Add(this.label15, 0, 3);
			this.tlpSweep.Controls.Add(this.label1, 0, 0);
			this.tlpSweep.Controls.Add(this.label19, 2, 1);
			this.tlpSweep.Controls.Add(this.label20, 2, 2);
			this.tlpSweep.Controls.Add(this.label21, 4, 1);
			this.tlpSweep.Controls.Add(this.label22, 4, 2);
			this.tlpSweep.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpSweep.Location = new System.Drawing.Point(0, 0);
			this.tlpSweep.Margin = new System.Windows.Forms.Padding(0);
			this.tlpSweep.MaximumSize = new System.Drawing.Size(600, 400);
			this.tlpSweep.Name = "tlpSweep";
			this.tlpSweep.RowCount = 6;
			this.tlpSweep.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpSweep.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpSweep.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpSweep.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpSweep.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpSweep.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpSweep.Size = new System.Drawing.Size(452, 349);
			this.tlpSweep.TabIndex = 65;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label4.Location = new System.Drawing.Point(6, 27);
			this.label4.Name = "label4";
			this.label4.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label4.Size = new System.Drawing.Size(57, 61);
			this.label4.TabIndex = 27;
			this.label4.Text = "Frequency";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label17.Location = new System.Drawing.Point(6, 91);
			this.label17.Name = "label17";
			this.label17.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label17.Size = new System.Drawing.Size(57, 61);
			this.label17.TabIndex = 26;
			this.label17.Text = "Amplitude";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label2.Location = new System.Drawing.Point(6, 283);
			this.label2.Name = "label2";
			this.label2.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label2.Size = new System.Drawing.Size(57, 63);
			this.label2.TabIndex = 24;
			this.label2.Text = "Phase";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label3.Location = new System.Drawing.Point(6, 219);
			this.label3.Name = "label3";
			this.label3.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label3.Size = new System.Drawing.Size(57, 61);
			this.label3.TabIndex = 23;
			this.label3.Text = "Symmetry";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label15.Location = new System.Drawing.Point(6, 155);
			this.label15.Name = "label15";
			this.label15.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label15.Size = new System.Drawing.Size(57, 61);
			this.label15.TabIndex = 21;
			this.label15.Text = "Offset";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(6, 3);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label1.Size = new System.Drawing.Size(57, 21);
			this.label1.TabIndex = 15;
			this.label1.Text = "Type";
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label19.Location = new System.Drawing.Point(183, 27);
			this.label19.Name = "label19";
			this.label19.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label19.Size = new System.Drawing.Size(16, 61);
			this.label19.TabIndex = 28;
			this.label19.Text = "to";
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label20.Location = new System.Drawing.Point(183, 91);
			this.label20.Name = "label20";
			this.label20.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label20.Size = new System.Drawing.Size(16, 61);
			this.label20.TabIndex = 29;
			this.label20.Text = "to";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label21.Location = new System.Drawing.Point(319, 27);
			this.label21.Name = "label21";
			this.label21.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label21.Size = new System.Drawing.Size(15, 61);
			this.label21.TabIndex = 30;
			this.label21.Text = "in";
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label22.Location = new System.Drawing.Point(319, 91);
			this.label22.Name = "label22";
			this.label22.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.label22.Size = new System.Drawing.Size(15, 61);
			this.label22.TabIndex = 31;
			this.label22.Text = "in";
			// 
			// tabAdvanced
			// 
			this.tabAdvanced.AutoScroll = true;
			this.tabAdvanced.AutoScrollMinSize = new System.Drawing.Size(320, 240);
			this.tabAdvanced.BackColor = System.Drawing.SystemColors.Control;
			this.tabAdvanced.Controls.Add(this.tlpAdvanced);
			this.tabAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tabAdvanced.Name = "tabAdvanced";
			this.tabAdvanced.Size = new System.Drawing.Size(452, 349);
			this.tabAdvanced.TabIndex = 4;
			this.tabAdvanced.Text = "Advanced";
			// 
			// tlpAdvanced
			// 
			this.tlpAdvanced.BackColor = System.Drawing.SystemColors.Control;
			this.tlpAdvanced.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.InsetDouble;
			this.tlpAdvanced.ColumnCount = 4;
			this.tlpAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tlpAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.tlpAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.tlpAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.tlpAdvanced.Controls.Add(this.tlpAM, 3, 1);
			this.tlpAdvanced.Controls.Add(this.tableLayoutPanel13, 0, 1);
			this.tlpAdvanced.Controls.Add(this.tlpFM, 2, 1);
			this.tlpAdvanced.Controls.Add(this.chkModFM, 2, 0);
			this.tlpAdvanced.Controls.Add(this.tlpCarrier, 1, 1);
			this.tlpAdvanced.Controls.Add(this.chkModAM, 3, 0);
			this.tlpAdvanced.Controls.Add(this.chkCarrier, 1, 0);
			this.tlpAdvanced.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpAdvanced.Location = new System.Drawing.Point(0, 0);
			this.tlpAdvanced.Margin = new System.Windows.Forms.Padding(0);
			this.tlpAdvanced.MaximumSize = new System.Drawing.Size(600, 400);
			this.tlpAdvanced.Name = "tlpAdvanced";
			this.tlpAdvanced.RowCount = 2;
			this.tlpAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpAdvanced.Size = new System.Drawing.Size(452, 349);
			this.tlpAdvanced.TabIndex = 2;
			// 
			// tlpAM
			// 
			this.tlpAM.ColumnCount = 1;
			this.tlpAM.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpAM.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpAM.Location = new System.Drawing.Point(331, 26);
			this.tlpAM.Margin = new System.Windows.Forms.Padding(1);
			this.tlpAM.Name = "tlpAM";
			this.tlpAM.RowCount = 8;
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpAM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpAM.Size = new System.Drawing.Size(117, 319);
			this.tlpAM.TabIndex = 1;
			// 
			// tableLayoutPanel13
			// 
			this.tableLayoutPanel13.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel13.ColumnCount = 1;
			this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel13.Controls.Add(this.label9, 0, 6);
			this.tableLayoutPanel13.Controls.Add(this.label5, 0, 1);
			this.tableLayoutPanel13.Controls.Add(this.label8, 0, 5);
			this.tableLayoutPanel13.Controls.Add(this.label7, 0, 2);
			this.tableLayoutPanel13.Controls.Add(this.label10, 0, 4);
			this.tableLayoutPanel13.Controls.Add(this.label6, 0, 3);
			this.tableLayoutPanel13.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel13.Location = new System.Drawing.Point(4, 26);
			this.tableLayoutPanel13.Margin = new System.Windows.Forms.Padding(1);
			this.tableLayoutPanel13.Name = "tableLayoutPanel13";
			this.tableLayoutPanel13.RowCount = 7;
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel13.Size = new System.Drawing.Size(78, 319);
			this.tableLayoutPanel13.TabIndex = 1;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label9.Location = new System.Drawing.Point(3, 266);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(72, 53);
			this.label9.TabIndex = 19;
			this.label9.Text = "Phase";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label5.Location = new System.Drawing.Point(3, 20);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 50);
			this.label5.TabIndex = 14;
			this.label5.Text = "Type";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label8.Location = new System.Drawing.Point(3, 217);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 49);
			this.label8.TabIndex = 18;
			this.label8.Text = "Symmetry";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label7.Location = new System.Drawing.Point(3, 70);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 49);
			this.label7.TabIndex = 17;
			this.label7.Text = "Frequency";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label10.Location = new System.Drawing.Point(3, 168);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(72, 49);
			this.label10.TabIndex = 16;
			this.label10.Text = "Offset";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label6.Location = new System.Drawing.Point(3, 119);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(72, 49);
			this.label6.TabIndex = 15;
			this.label6.Text = "Amplitude/ Index";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tlpFM
			// 
			this.tlpFM.ColumnCount = 1;
			this.tlpFM.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpFM.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpFM.Location = new System.Drawing.Point(209, 26);
			this.tlpFM.Margin = new System.Windows.Forms.Padding(1);
			this.tlpFM.Name = "tlpFM";
			this.tlpFM.RowCount = 8;
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpFM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpFM.Size = new System.Drawing.Size(117, 319);
			this.tlpFM.TabIndex = 1;
			// 
			// chkModFM
			// 
			this.chkModFM.AutoSize = true;
			this.chkModFM.Checked = true;
			this.chkModFM.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkModFM.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chkModFM.Location = new System.Drawing.Point(209, 4);
			this.chkModFM.Margin = new System.Windows.Forms.Padding(1);
			this.chkModFM.Name = "chkModFM";
			this.chkModFM.Size = new System.Drawing.Size(117, 17);
			this.chkModFM.TabIndex = 34;
			this.chkModFM.Text = "FM";
			this.chkModFM.CheckedChanged += new System.EventHandler(this.chkModFM_CheckedChanged);
			// 
			// tlpCarrier
			// 
			this.tlpCarrier.ColumnCount = 1;
			this.tlpCarrier.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpCarrier.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpCarrier.Location = new System.Drawing.Point(87, 26);
			this.tlpCarrier.Margin = new System.Windows.Forms.Padding(1);
			this.tlpCarrier.Name = "tlpCarrier";
			this.tlpCarrier.RowCount = 8;
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpCarrier.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tlpCarrier.Size = new System.Drawing.Size(117, 319);
			this.tlpCarrier.TabIndex = 1;
			// 
			// chkModAM
			// 
			this.chkModAM.AutoSize = true;
			this.chkModAM.Checked = true;
			this.chkModAM.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkModAM.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chkModAM.Location = new System.Drawing.Point(331, 4);
			this.chkModAM.Margin = new System.Windows.Forms.Padding(1);
			this.chkModAM.Name = "chkModAM";
			this.chkModAM.Size = new System.Drawing.Size(117, 17);
			this.chkModAM.TabIndex = 34;
			this.chkModAM.Text = "AM";
			this.chkModAM.CheckedChanged += new System.EventHandler(this.chkModAM_CheckedChanged);
			// 
			// chkCarrier
			// 
			this.chkCarrier.AutoSize = true;
			this.chkCarrier.Checked = true;
			this.chkCarrier.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCarrier.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chkCarrier.Location = new System.Drawing.Point(87, 4);
			this.chkCarrier.Margin = new System.Windows.Forms.Padding(1);
			this.chkCarrier.Name = "chkCarrier";
			this.chkCarrier.Size = new System.Drawing.Size(117, 17);
			this.chkCarrier.TabIndex = 35;
			this.chkCarrier.Text = "Carrier";
			this.chkCarrier.CheckedChanged += new System.EventHandler(this.chkCarrier_CheckedChanged);
			// 
			// tsMain
			// 
			this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuOptions});
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(460, 25);
			this.tsMain.Stretch = true;
			this.tsMain.TabIndex = 0;
			// 
			// mnuOptions
			// 
			this.mnuOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.mnuOptions.Image = ((System.Drawing.Image)(resources.GetObject("mnuOptions.Image")));
			this.mnuOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuOptions.Name = "mnuOptions";
			this.mnuOptions.Size = new System.Drawing.Size(29, 22);
			this.mnuOptions.Text = "Channel properties";
			// 
			// toolTip2
			// 
			this.toolTip2.IsBalloon = true;
			// 
			// toolTip1
			// 
			this.toolTip1.IsBalloon = true;
			// 
			// dlgOpen
			// 
			this.dlgOpen.Filter = "All supported (wav,csv)|*.wav;*.csv|Comma Separated Values (*.csv)|*.csv|Waveform audio format (*.wav)|*.wav";
			this.dlgOpen.Title = "AWG - Open file";
			// 
			// dlgSave
			// 
			this.dlgSave.Filter = "Comma Separated Values (*.csv)|*.csv|Tab Delimited Values (*.txt)|*.txt|US - Comma Separated Values (*.csv)|*.csv|US - Tab Delimited Values (*.txt)|*.txt";
			// 
			// UCAwg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splMain);
			this.Name = "UCAwg";
			this.Size = new System.Drawing.Size(860, 400);
			this.splMain.Panel1.ResumeLayout(false);
			this.splMain.Panel1.PerformLayout();
			this.splMain.ResumeLayout(false);
			this.tabModes.ResumeLayout(false);
			this.tabBasic.ResumeLayout(false);
			this.tlpBasic.ResumeLayout(false);
			this.tabBasicType.ResumeLayout(false);
			this.tabBasicStd.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvBasicType)).EndInit();
			this.tabBasicEdit.ResumeLayout(false);
			this.tabBasicEdit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvBscCustom)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.tabPlay.ResumeLayout(false);
			this.tabPlay.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.tabSweep.ResumeLayout(false);
			this.tlpSweep.ResumeLayout(false);
			this.tlpSweep.PerformLayout();
			this.tabAdvanced.ResumeLayout(false);
			this.tlpAdvanced.ResumeLayout(false);
			this.tlpAdvanced.PerformLayout();
			this.tableLayoutPanel13.ResumeLayout(false);
			this.tableLayoutPanel13.PerformLayout();
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The run button click only forwards to AwgControl.Start.
		/// </summary>
		private void btnStart_Click(object sender, EventArgs e)
		{
			AwgControl.Start();
		}

		/// <summary>
		/// Call back function for menu item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mnuShowPreview_CheckedChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// When disposing, ReleaseResources runs first and the base disposal runs in finally, so
		/// the base control is disposed even if releasing throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Runs only on explicit disposal; during finalization managed objects may
					// already be finalized, so it is skipped.
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// Finalizer path: only the base class cleanup runs.
				base.Dispose(false);
			}
		}
	}
}
