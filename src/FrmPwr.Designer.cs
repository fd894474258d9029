using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation {

   public partial class FrmPwr : Form {

      private System.Windows.Forms.ToolStripMenuItem mnuViewAdjP;
      private System.Windows.Forms.ToolStripMenuItem mnuViewAdjN;
      private System.Windows.Forms.ToolStripMenuItem mnuView533;
      private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem restoreDefaultsToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
      private System.Windows.Forms.ToolStripMenuItem mnuWindow;
      private System.Windows.Forms.Panel ContentPanel;
      private System.Windows.Forms.ToolStripMenuItem mnuViewCustom;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
      private System.Windows.Forms.ToolStripMenuItem mnuViewRef;
      private System.Windows.Forms.ToolStripMenuItem mnuViewVmtr;
      private System.Windows.Forms.ToolStripMenuItem mnuFileSave;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
      private System.Windows.Forms.StatusStrip stsStrip;
      private System.Windows.Forms.ToolStripStatusLabel lblSts;
      private ToolStripMenuItem mnuViewStatus;
      private System.Windows.Forms.Timer tmr;
      private TableLayoutPanel tlp;
      private TableLayoutPanel tlpR;
      private TableLayoutPanel tlpV;
      private TableLayoutPanel tlpP;
      private TableLayoutPanel tlpF;
      private TableLayoutPanel tlpN;
      private TableLayoutPanel tlpM;
      private Panel tsAdjP;
      private Panel tsVmtr;
      private Panel tsRef;
      private Panel tsAdjF;
      private Panel tsAdjN;
      private Label lblP;
      private Label lblV;
      private Label lblR;
      private Label lblF;
      private Label lblN;
      private ToolStripMenuItem mnuTrackBars;
      private Panel pnlTop;
      private Button btnPlot;
      private ToolStripMenuItem mnuOffReadings;
      private ToolStripMenuItem exitToolStripMenuItem;
      private MenuStrip menuStrip1;
      private ToolStripMenuItem toolStripMenuItem1;
      private ToolStripMenuItem viewToolStripMenuItem;
      
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components;

      private UCDockManager ucDockManager;
      private OOPwrAcq           PwrAcq;
      private OOPwrMag           PwrMag;
      private OOPwrSave          PwrSave;
      private SimpleEvent        pEventDevice;
      private HelpHover          helpHover;
      
      private OOChk              chkAdjOn;
      private OOChk              chkAdjFOn;
      private OOChk              chkAdjPOn;
      private OOChk              chkAdjNOn;
      private OOChk              chkRef1On;
      private OOChk              chkRef2On;

      private OOPwrValue[]       txtVmtr;
      private OOLbl[]            lblVmtr;

      private OOPwrRadio2        chkAdjF1;
      private OOPwrRadio2        chkAdjF2;

      private OOPwrValue2        cboAdjFV2;
      private OOPwrValue2        cboAdjFA2;

      private OOMagicCbo         cboAdjPA;
      private OOMagicCbo         cboAdjPV;
      private OOPwrValue2        cboAdjPA2;
      private OOPwrValue2        cboAdjPV2;

      private OOMagicCbo         cboAdjNA;
      private OOMagicCbo         cboAdjNV;
      private OOPwrValue2        cboAdjNA2;
      private OOPwrValue2        cboAdjNV2;

      private OOMagicCbo         cboAdjDA;
      private OOMagicCbo         cboAdjDV;

      private OOMagicCbo         cboRef1;
      private OOMagicCbo         cboRef2;

      private OOLbl              lblRef1;
      private OOLbl              lblRef2;

      private ToolStripMenuItem mnu;
      private ToolStripMenuItem mnuW;
      private MenuHelp          mnuHelp;
      private FormWindowState fWindowState;
      #region Windows Form Designer generated code

      /// <summary>
      /// Initializes the form.
      /// </summary>
      public FrmPwr(string szPre, string szText) {
         int i;
         Graphics grfx = null;
         Bitmap   bmp  = null;
         bool success = false;
         try {
            this.InitializeComponent();
            this.Text = szPre + szText;

            mnuWindow.DropDown = OOControl.ctxWindows;
            mnuW = new ToolStripMenuItem(szText);
            OOControl.ctxWindows.Items.Add(mnuW);

            mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
            mnuW.DropDownItems.Add(mnu);
            Stick.Add(this);
		   
            helpHover = Utils.Helper.Add(this, this.lblSts, null);

            Icon                      =  Utils.imgList.VelroVia;
            mnuFileSave.Image         =  Utils.imgList["export"];
            exitToolStripMenuItem.Image =  Utils.imgList["delete"];
            optionsToolStripMenuItem.Image =  Utils.imgList["options"];
            mnuHelp = new MenuHelp(this, helpHover, "pwr");
            menuStrip1.Items.Add(mnuHelp);

            PwrAcq = new OOPwrAcq("pwr", null);
            ucDockManager = new UCDockManager(this, false);

            this.ContentPanel.Controls.Add(ucDockManager);
            bmp = new Bitmap(300, 60, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            grfx = Graphics.FromImage(bmp);
            grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            grfx.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            grfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            grfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            Color cBack = SystemColors.Control;
            grfx.Clear(cBack);

            Utils.DrawString(grfx, "Use the Add Plot button to create plots.",
               SystemFonts.DialogFont, SystemBrushes.ControlText, 10, 10);
		   
            ucDockManager.BackgroundImageLayout = ImageLayout.None;
            ucDockManager.BackgroundImage       = bmp;

            this.PwrMag = new OOPwrMag(this, ucDockManager, this.PwrAcq, mnuW);

            this.tlpM.Controls.Add(new OOLbl(PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjP ].DrawTextV), 0, 1);
            this.tlpM.Controls.Add(new OOLbl(PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjN ].DrawTextV), 0, 2);
            this.tlpM.Controls.Add(new OOLbl(PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjD ].DrawTextV), 0, 3);
            this.tlpM.Controls.Add(new OOLbl(PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjRef1].DrawTextV), 0, 4);
            this.tlpM.Controls.Add(new OOLbl(PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjRef2].DrawTextV), 0, 5);

            this.chkAdjPOn = new OOChk(PwrAcq.AdjPOn, PwrAcq.DrawStyle, null, ContentAlignment.MiddleLeft, true);
            this.tlpM.Controls.Add(this.chkAdjPOn, 1, 1);
            this.chkAdjNOn = new OOChk(PwrAcq.AdjNOn, PwrAcq.DrawStyle, null, ContentAlignment.MiddleLeft, true);
            this.tlpM.Controls.Add(this.chkAdjNOn, 1, 2);
            this.chkAdjFOn = new OOChk(PwrAcq.AdjDOn, PwrAcq.DrawStyle, null, ContentAlignment.MiddleLeft, true);
            this.tlpM.Controls.Add(this.chkAdjFOn, 1, 3);
            this.chkRef1On = new OOChk(PwrAcq.Ref1On, PwrAcq.DrawStyle, null, ContentAlignment.MiddleLeft, true);
            this.tlpM.Controls.Add(this.chkRef1On, 1, 4);
            this.chkRef2On = new OOChk(PwrAcq.Ref2On, PwrAcq.DrawStyle, null, ContentAlignment.MiddleLeft, true);
            this.tlpM.Controls.Add(this.chkRef2On, 1, 5);

            txtVmtr = new OOPwrValue[4];
            lblVmtr = new OOLbl     [4];
            for(i = 0; i < this.txtVmtr.Length; i++) {
               lblVmtr[i] = new OOLbl((i+1).ToString(), ContentAlignment.MiddleCenter, PwrAcq.DrawStyle);
               tlpV.Controls.Add(lblVmtr[i], 0, i*2);
               txtVmtr[i] = new OOPwrValue(PwrAcq, i + (int) ADParam.Vmtr1, 0);
               tlpV.Controls.Add(txtVmtr[i], 1, i*2);
            }

            this.cboAdjPV = new OOMagicCbo(PwrAcq.AdjPV, PwrAcq.DrawStyle, 1);
            tlpP.Controls.Add(this.cboAdjPV, 0, 0);
            this.cboAdjPA = new OOMagicCbo(PwrAcq.AdjPA, PwrAcq.DrawStyle, 1);
            tlpP.Controls.Add(this.cboAdjPA, 1, 0);
            this.cboAdjPV2 = new OOPwrValue2(PwrAcq, 1, 1);
            tlpP.Controls.Add(this.cboAdjPV2, 0, 1);
            this.cboAdjPA2 = new OOPwrValue2(PwrAcq, 1, 2);
            tlpP.Controls.Add(this.cboAdjPA2, 1, 1);


            this.cboAdjNV = new OOMagicCbo(PwrAcq.AdjNV, PwrAcq.DrawStyle, 1);
            tlpN.Controls.Add(this.cboAdjNV, 0, 0);
            this.cboAdjNA = new OOMagicCbo(PwrAcq.AdjNA, PwrAcq.DrawStyle, 1);
            tlpN.Controls.Add(this.cboAdjNA, 1, 0);
            this.cboAdjNV2 = new OOPwrValue2(PwrAcq, 2, 1);
            tlpN.Controls.Add(this.cboAdjNV2, 0, 1);
            this.cboAdjNA2 = new OOPwrValue2(PwrAcq, 2, 2);
            tlpN.Controls.Add(this.cboAdjNA2, 1, 1);

            this.cboAdjDV = new OOMagicCbo(PwrAcq.AdjDV, PwrAcq.DrawStyle, 1);
            this.cboAdjDA = new OOMagicCbo(PwrAcq.AdjDA, PwrAcq.DrawStyle, 1);
            this.chkAdjF1 = new OOPwrRadio2(PwrAcq.Adj533V, PwrAcq.DrawStyle, false);
            tlpF.Controls.Add(this.chkAdjF1, 0, 0);
            this.chkAdjF2 = new OOPwrRadio2(PwrAcq.Adj533V, PwrAcq.DrawStyle, true);
            tlpF.Controls.Add(this.chkAdjF2, 1, 0);
            this.cboAdjFV2 = new OOPwrValue2(PwrAcq, 0, 1);
            tlpF.Controls.Add(this.cboAdjFV2, 0, 1);
            this.cboAdjFA2 = new OOPwrValue2(PwrAcq, 0, 2);
            tlpF.Controls.Add(this.cboAdjFA2, 1, 1);

            this.lblRef1 = new OOLbl("Vref 1", ContentAlignment.MiddleLeft, PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjRef1].DrawTextV);
            tlpR.Controls.Add(this.lblRef1, 0, 0);
            this.lblRef2 = new OOLbl("Vref 2", ContentAlignment.MiddleLeft, PwrAcq.DrawStyle, PwrAcq.Draw[(int)ADDraws.AdjRef2].DrawTextV);
            tlpR.Controls.Add(this.lblRef2, 0, 1);
            this.cboRef1 = new OOMagicCbo(PwrAcq.Ref1, PwrAcq.DrawStyle, 1);
            tlpR.Controls.Add(this.cboRef1, 1, 0);
            this.cboRef2 = new OOMagicCbo(PwrAcq.Ref2, PwrAcq.DrawStyle, 1);
            tlpR.Controls.Add(this.cboRef2, 1, 1);

            this.chkAdjOn = new OOChk(PwrAcq.AdjOn, PwrAcq.DrawStyle, true);
            tlpM.Controls.Add(chkAdjOn, 0, 0);
            tlpM.SetColumnSpan(chkAdjOn, 2);

            Utils.Helper.Add(btnPlot, "Add new plot (Ctrl+D)");
            
            this.chkAdjOn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.chkAdjOn.Dock = DockStyle.Fill;
            this.chkAdjOn.Image = Utils.imgList["power"];
            chkAdjOn.ImageAlign = ContentAlignment.MiddleLeft;
            chkAdjOn.TextAlign  = ContentAlignment.MiddleLeft;
            chkAdjOn.BackColor  = System.Drawing.SystemColors.Control;
            chkAdjOn.Margin   = new Padding(0,0,0,0);
            chkAdjOn.Padding   = new Padding(0,0,0,0);
            chkAdjFOn.ImageAlign = ContentAlignment.MiddleRight;
            chkAdjFOn.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            chkAdjFOn.BackColor = System.Drawing.SystemColors.AppWorkspace;
            chkAdjPOn.ImageAlign = ContentAlignment.MiddleRight;
            chkAdjPOn.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            chkAdjPOn.BackColor = System.Drawing.SystemColors.AppWorkspace;
            chkAdjNOn.ImageAlign = ContentAlignment.MiddleRight;
            chkAdjNOn.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            chkAdjNOn.BackColor = System.Drawing.SystemColors.AppWorkspace;
            chkRef1On.BackColor = System.Drawing.SystemColors.AppWorkspace;
            chkRef2On.BackColor = System.Drawing.SystemColors.AppWorkspace;

            this.lblRef1.Margin  = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.lblRef2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            lblRef1.Padding      = new Padding(3, 0, 0, 0);
            lblRef2.Padding      = new Padding(3, 0, 0, 0);
            cboRef1.Margin       = new Padding(0, 2, 0, 0);
            this.cboRef2.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.PwrSave = new OOPwrSave(this, PwrMag);
            PwrAcq.Run.Checked  = true;
            pEventDevice        = new SimpleEvent(OnDevice);
            OOControl.EventDevice += pEventDevice;

            this.PwrAcq.EventColor += new SimpleEvent(this.OnDrawStyle);
            this.PwrAcq.DrawStyle.EventStyle  += new SimpleEvent(this.OnDrawStyle);
            this.PwrAcq.EventConfig += new SimpleEvent(this.OnEventConfig);
            this.PwrAcq.EventAcq    += new SimpleEvent(this.OnEventAcq);

            this.viewToolStripMenuItem.DropDown.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.OnDropDownClosing);
            this.OnDrawStyle();
            this.OnDevice();
            Utils.Helper.frmHelp = null;            
            success = true;
         } finally {
            if(!success) {
               base.Dispose(true);
            }
         }
      }
      
      /// <summary> 
      /// Required for Windows Form Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewAdjP = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewAdjN = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView533 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewVmtr = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewRef = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewCustom = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuOffReadings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrackBars = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.ContentPanel = new System.Windows.Forms.Panel();
            this.tlp = new System.Windows.Forms.TableLayoutPanel();
            this.tsVmtr = new System.Windows.Forms.Panel();
            this.tlpV = new System.Windows.Forms.TableLayoutPanel();
            this.lblV = new System.Windows.Forms.Label();
            this.tsAdjN = new System.Windows.Forms.Panel();
            this.tlpN = new System.Windows.Forms.TableLayoutPanel();
            this.lblN = new System.Windows.Forms.Label();
            this.tsRef = new System.Windows.Forms.Panel();
            this.tlpR = new System.Windows.Forms.TableLayoutPanel();
            this.lblR = new System.Windows.Forms.Label();
            this.tsAdjF = new System.Windows.Forms.Panel();
            this.tlpF = new System.Windows.Forms.TableLayoutPanel();
            this.lblF = new System.Windows.Forms.Label();
            this.tsAdjP = new System.Windows.Forms.Panel();
            this.tlpP = new System.Windows.Forms.TableLayoutPanel();
            this.lblP = new System.Windows.Forms.Label();
            this.tlpM = new System.Windows.Forms.TableLayoutPanel();
            this.btnPlot = new System.Windows.Forms.Button();
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.lblSts = new System.Windows.Forms.ToolStripStatusLabel();
            this.tmr = new System.Windows.Forms.Timer(this.components);
            this.pnlTop = new System.Windows.Forms.Panel();
            this.menuStrip1.SuspendLayout();
            this.tlp.SuspendLayout();
            this.tsVmtr.SuspendLayout();
            this.tsAdjN.SuspendLayout();
            this.tsRef.SuspendLayout();
            this.tsAdjF.SuspendLayout();
            this.tsAdjP.SuspendLayout();
            this.tlpM.SuspendLayout();
            this.stsStrip.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.viewToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.mnuWindow});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(655, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileSave,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.toolStripMenuItem1.Text = "&File";
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.mnuFileSave.Size = new System.Drawing.Size(147, 22);
            this.mnuFileSave.Text = "Export";
            this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(144, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = "Alt+F4";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewAdjP,
            this.mnuViewAdjN,
            this.mnuView533,
            this.mnuViewVmtr,
            this.mnuViewRef,
            this.toolStripMenuItem2,
            this.mnuViewCustom,
            this.toolStripSeparator2,
            this.mnuOffReadings,
            this.mnuTrackBars,
            this.mnuViewStatus});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // mnuViewAdjP
            // 
            this.mnuViewAdjP.Checked = true;
            this.mnuViewAdjP.CheckOnClick = true;
            this.mnuViewAdjP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewAdjP.Name = "mnuViewAdjP";
            this.mnuViewAdjP.Size = new System.Drawing.Size(237, 22);
            this.mnuViewAdjP.Text = "&Positive Power Supply";
            this.mnuViewAdjP.Visible = false;
            this.mnuViewAdjP.EnabledChanged += new System.EventHandler(this.mnuViewAdjP_CheckedChanged);
            this.mnuViewAdjP.CheckedChanged += new System.EventHandler(this.mnuViewAdjP_CheckedChanged);
            // 
            // mnuViewAdjN
            // 
            this.mnuViewAdjN.Checked = true;
            this.mnuViewAdjN.CheckOnClick = true;
            this.mnuViewAdjN.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewAdjN.Name = "mnuViewAdjN";
            this.mnuViewAdjN.Size = new System.Drawing.Size(237, 22);
            this.mnuViewAdjN.Text = "&Negative Power Supply";
            this.mnuViewAdjN.Visible = false;
            this.mnuViewAdjN.EnabledChanged += new System.EventHandler(this.mnuViewAdjN_CheckedChanged);
            this.mnuViewAdjN.CheckedChanged += new System.EventHandler(this.mnuViewAdjN_CheckedChanged);
            // 
            // mnuView533
            // 
            this.mnuView533.Checked = true;
            this.mnuView533.CheckOnClick = true;
            this.mnuView533.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuView533.Name = "mnuView533";
            this.mnuView533.Size = new System.Drawing.Size(237, 22);
            this.mnuView533.Text = "&Fixed Power Supply (3.3/5 V)";
            this.mnuView533.Visible = false;
            this.mnuView533.EnabledChanged += new System.EventHandler(this.mnuView533_CheckedChanged);
            this.mnuView533.CheckedChanged += new System.EventHandler(this.mnuView533_CheckedChanged);
            // 
            // mnuViewVmtr
            // 
            this.mnuViewVmtr.Checked = true;
            this.mnuViewVmtr.CheckOnClick = true;
            this.mnuViewVmtr.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewVmtr.Name = "mnuViewVmtr";
            this.mnuViewVmtr.Size = new System.Drawing.Size(237, 22);
            this.mnuViewVmtr.Text = "&Voltmeters";
            this.mnuViewVmtr.Visible = false;
            this.mnuViewVmtr.EnabledChanged += new System.EventHandler(this.mnuViewVmtr_CheckedChanged);
            this.mnuViewVmtr.CheckedChanged += new System.EventHandler(this.mnuViewVmtr_CheckedChanged);
            // 
            // mnuViewRef
            // 
            this.mnuViewRef.Checked = true;
            this.mnuViewRef.CheckOnClick = true;
            this.mnuViewRef.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewRef.Name = "mnuViewRef";
            this.mnuViewRef.Size = new System.Drawing.Size(237, 22);
            this.mnuViewRef.Text = "&Reference Voltages";
            this.mnuViewRef.Visible = false;
            this.mnuViewRef.EnabledChanged += new System.EventHandler(this.mnuViewRef1_CheckedChanged);
            this.mnuViewRef.CheckedChanged += new System.EventHandler(this.mnuViewRef1_CheckedChanged);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(234, 6);
            this.toolStripMenuItem2.Visible = false;
            // 
            // mnuViewCustom
            // 
            this.mnuViewCustom.Name = "mnuViewCustom";
            this.mnuViewCustom.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuViewCustom.Size = new System.Drawing.Size(237, 22);
            this.mnuViewCustom.Text = "A&dd Plot";
            this.mnuViewCustom.Click += new System.EventHandler(this.mnuViewCustom_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(234, 6);
            // 
            // mnuOffReadings
            // 
            this.mnuOffReadings.CheckOnClick = true;
            this.mnuOffReadings.Name = "mnuOffReadings";
            this.mnuOffReadings.Size = new System.Drawing.Size(237, 22);
            this.mnuOffReadings.Text = "&Show Inactive Supply Readings";
            this.mnuOffReadings.Click += new System.EventHandler(this.mnuOffReadings_Click);
            // 
            // mnuTrackBars
            // 
            this.mnuTrackBars.Checked = true;
            this.mnuTrackBars.CheckOnClick = true;
            this.mnuTrackBars.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuTrackBars.Name = "mnuTrackBars";
            this.mnuTrackBars.Size = new System.Drawing.Size(237, 22);
            this.mnuTrackBars.Text = "&TrackBars";
            this.mnuTrackBars.CheckedChanged += new System.EventHandler(this.mnuTrackBars_CheckedChanged);
            // 
            // mnuViewStatus
            // 
            this.mnuViewStatus.Checked = true;
            this.mnuViewStatus.CheckOnClick = true;
            this.mnuViewStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewStatus.Name = "mnuViewStatus";
            this.mnuViewStatus.Size = new System.Drawing.Size(237, 22);
            this.mnuViewStatus.Text = "Status &Bar";
            this.mnuViewStatus.CheckedChanged += new System.EventHandler(this.mnuViewStatus_CheckedChanged);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.restoreDefaultsToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.settingsToolStripMenuItem.Text = "&Settings";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.optionsToolStripMenuItem.Text = "&Options";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // restoreDefaultsToolStripMenuItem
            // 
            this.restoreDefaultsToolStripMenuItem.Name = "restoreDefaultsToolStripMenuItem";
            this.restoreDefaultsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.restoreDefaultsToolStripMenuItem.Text = "Load &Defaults";
            this.restoreDefaultsToolStripMenuItem.Click += new System.EventHandler(this.mnuLoadDefault_Click);
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(63, 20);
            this.mnuWindow.Text = "&Window";
            // 
            // ContentPanel
            // 
            this.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ContentPanel.Location = new System.Drawing.Point(0, 178);
            this.ContentPanel.Name = "ContentPanel";
            this.ContentPanel.Size = new System.Drawing.Size(655, 199);
            this.ContentPanel.TabIndex = 3;
            // 
            // tlp
            // 
            this.tlp.ColumnCount = 4;
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 131F));
            this.tlp.Controls.Add(this.tsVmtr, 3, 0);
            this.tlp.Controls.Add(this.tsAdjN, 1, 1);
            this.tlp.Controls.Add(this.tsRef, 2, 1);
            this.tlp.Controls.Add(this.tsAdjF, 2, 0);
            this.tlp.Controls.Add(this.tsAdjP, 1, 0);
            this.tlp.Controls.Add(this.tlpM, 0, 0);
            this.tlp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlp.Location = new System.Drawing.Point(0, 0);
            this.tlp.Name = "tlp";
            this.tlp.RowCount = 2;
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp.Size = new System.Drawing.Size(655, 154);
            this.tlp.TabIndex = 36;
            this.tlp.Resize += new System.EventHandler(this.tlp_Resize);
            // 
            // tsVmtr
            // 
            this.tsVmtr.BackColor = System.Drawing.SystemColors.Menu;
            this.tsVmtr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsVmtr.Controls.Add(this.tlpV);
            this.tsVmtr.Controls.Add(this.lblV);
            this.tsVmtr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsVmtr.ForeColor = System.Drawing.SystemColors.MenuText;
            this.tsVmtr.Location = new System.Drawing.Point(527, 3);
            this.tsVmtr.Name = "tsVmtr";
            this.tsVmtr.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.tlp.SetRowSpan(this.tsVmtr, 2);
            this.tsVmtr.Size = new System.Drawing.Size(125, 148);
            this.tsVmtr.TabIndex = 10;
            // 
            // tlpV
            // 
            this.tlpV.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.tlpV.ColumnCount = 2;
            this.tlpV.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpV.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpV.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tlpV.Location = new System.Drawing.Point(6, 18);
            this.tlpV.Name = "tlpV";
            this.tlpV.RowCount = 8;
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19F));
            this.tlpV.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6F));
            this.tlpV.Size = new System.Drawing.Size(117, 128);
            this.tlpV.TabIndex = 1;
            // 
            // lblV
            // 
            this.lblV.AutoSize = true;
            this.lblV.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblV.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblV.Location = new System.Drawing.Point(6, 0);
            this.lblV.Name = "lblV";
            this.lblV.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.lblV.Size = new System.Drawing.Size(75, 18);
            this.lblV.TabIndex = 39;
            this.lblV.Text = "VoltMeters";
            this.lblV.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsAdjN
            // 
            this.tsAdjN.BackColor = System.Drawing.Color.Orange;
            this.tsAdjN.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsAdjN.Controls.Add(this.tlpN);
            this.tsAdjN.Controls.Add(this.lblN);
            this.tsAdjN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsAdjN.ForeColor = System.Drawing.SystemColors.MenuText;
            this.tsAdjN.Location = new System.Drawing.Point(143, 78);
            this.tsAdjN.Margin = new System.Windows.Forms.Padding(3, 1, 0, 3);
            this.tsAdjN.Name = "tsAdjN";
            this.tsAdjN.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.tsAdjN.Size = new System.Drawing.Size(189, 73);
            this.tsAdjN.TabIndex = 8;
            // 
            // tlpN
            // 
            this.tlpN.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.tlpN.ColumnCount = 2;
            this.tlpN.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpN.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpN.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpN.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tlpN.Location = new System.Drawing.Point(6, 18);
            this.tlpN.Name = "tlpN";
            this.tlpN.RowCount = 2;
            this.tlpN.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpN.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpN.Size = new System.Drawing.Size(181, 53);
            this.tlpN.TabIndex = 1;
            // 
            // lblN
            // 
            this.lblN.AutoSize = true;
            this.lblN.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblN.Location = new System.Drawing.Point(6, 0);
            this.lblN.Name = "lblN";
            this.lblN.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.lblN.Size = new System.Drawing.Size(170, 18);
            this.lblN.TabIndex = 39;
            this.lblN.Text = "Negative Adjustable (VP-)";
            this.lblN.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsRef
            // 
            this.tsRef.BackColor = System.Drawing.SystemColors.Menu;
            this.tsRef.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsRef.Controls.Add(this.tlpR);
            this.tsRef.Controls.Add(this.lblR);
            this.tsRef.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsRef.ForeColor = System.Drawing.SystemColors.MenuText;
            this.tsRef.Location = new System.Drawing.Point(335, 78);
            this.tsRef.Margin = new System.Windows.Forms.Padding(3, 1, 0, 3);
            this.tsRef.Name = "tsRef";
            this.tsRef.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.tsRef.Size = new System.Drawing.Size(189, 73);
            this.tsRef.TabIndex = 9;
            // 
            // tlpR
            // 
            this.tlpR.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.tlpR.ColumnCount = 2;
            this.tlpR.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpR.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpR.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tlpR.Location = new System.Drawing.Point(6, 18);
            this.tlpR.Name = "tlpR";
            this.tlpR.RowCount = 2;
            this.tlpR.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpR.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpR.Size = new System.Drawing.Size(181, 53);
            this.tlpR.TabIndex = 2;
            // 
            // lblR
            // 
            this.lblR.AutoSize = true;
            this.lblR.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblR.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblR.Location = new System.Drawing.Point(6, 0);
            this.lblR.Name = "lblR";
            this.lblR.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.lblR.Size = new System.Drawing.Size(132, 18);
            this.lblR.TabIndex = 39;
            this.lblR.Text = "Reference Voltages";
            this.lblR.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsAdjF
            // 
            this.tsAdjF.BackColor = System.Drawing.SystemColors.Menu;
            this.tsAdjF.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsAdjF.Controls.Add(this.tlpF);
            this.tsAdjF.Controls.Add(this.lblF);
            this.tsAdjF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsAdjF.ForeColor = System.Drawing.SystemColors.MenuText;
            this.tsAdjF.Location = new System.Drawing.Point(335, 3);
            this.tsAdjF.Margin = new System.Windows.Forms.Padding(3, 3, 0, 1);
            this.tsAdjF.Name = "tsAdjF";
            this.tsAdjF.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.tsAdjF.Size = new System.Drawing.Size(189, 73);
            this.tsAdjF.TabIndex = 8;
            // 
            // tlpF
            // 
            this.tlpF.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.tlpF.ColumnCount = 3;
            this.tlpF.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpF.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpF.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpF.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tlpF.Location = new System.Drawing.Point(6, 18);
            this.tlpF.Name = "tlpF";
            this.tlpF.RowCount = 2;
            this.tlpF.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpF.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpF.Size = new System.Drawing.Size(181, 53);
            this.tlpF.TabIndex = 1;
            // 
            // lblF
            // 
            this.lblF.AutoSize = true;
            this.lblF.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblF.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblF.Location = new System.Drawing.Point(6, 0);
            this.lblF.Name = "lblF";
            this.lblF.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.lblF.Size = new System.Drawing.Size(125, 18);
            this.lblF.TabIndex = 39;
            this.lblF.Text = "Fixed Supply (Vcc)";
            this.lblF.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsAdjP
            // 
            this.tsAdjP.BackColor = System.Drawing.Color.MediumTurquoise;
            this.tsAdjP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsAdjP.Controls.Add(this.tlpP);
            this.tsAdjP.Controls.Add(this.lblP);
            this.tsAdjP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsAdjP.ForeColor = System.Drawing.SystemColors.MenuText;
            this.tsAdjP.Location = new System.Drawing.Point(143, 3);
            this.tsAdjP.Margin = new System.Windows.Forms.Padding(3, 3, 0, 1);
            this.tsAdjP.Name = "tsAdjP";
            this.tsAdjP.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.tsAdjP.Size = new System.Drawing.Size(189, 73);
            this.tsAdjP.TabIndex = 7;
            // 
            // tlpP
            // 
            this.tlpP.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.tlpP.ColumnCount = 2;
            this.tlpP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpP.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tlpP.Location = new System.Drawing.Point(6, 18);
            this.tlpP.Name = "tlpP";
            this.tlpP.RowCount = 2;
            this.tlpP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpP.Size = new System.Drawing.Size(181, 53);
            this.tlpP.TabIndex = 0;
            // 
            // lblP
            // 
            this.lblP.AutoSize = true;
            this.lblP.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblP.Location = new System.Drawing.Point(6, 0);
            this.lblP.Name = "lblP";
            this.lblP.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.lblP.Size = new System.Drawing.Size(167, 18);
            this.lblP.TabIndex = 38;
            this.lblP.Text = "Positive Adjustable (VP+)";
            this.lblP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tlpM
            // 
            this.tlpM.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.tlpM.ColumnCount = 2;
            this.tlpM.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.tlpM.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 88F));
            this.tlpM.Controls.Add(this.btnPlot, 1, 6);
            this.tlpM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpM.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tlpM.Location = new System.Drawing.Point(3, 3);
            this.tlpM.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.tlpM.Name = "tlpM";
            this.tlpM.RowCount = 7;
            this.tlp.SetRowSpan(this.tlpM, 2);
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 24.5F));
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpM.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 13F));
            this.tlpM.Size = new System.Drawing.Size(137, 148);
            this.tlpM.TabIndex = 0;
            // 
            // btnPlot
            // 
            this.btnPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnPlot.Location = new System.Drawing.Point(16, 126);
            this.btnPlot.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.btnPlot.Name = "btnPlot";
            this.btnPlot.Size = new System.Drawing.Size(121, 22);
            this.btnPlot.TabIndex = 0;
            this.btnPlot.Text = "Add Plot";
            this.btnPlot.UseVisualStyleBackColor = true;
            this.btnPlot.Click += new System.EventHandler(this.OnViewClick);
            // 
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSts});
            this.stsStrip.Location = new System.Drawing.Point(0, 377);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(655, 22);
            this.stsStrip.TabIndex = 35;
            this.stsStrip.Text = "statusStrip1";
            // 
            // lblSts
            // 
            this.lblSts.Name = "lblSts";
            this.lblSts.Size = new System.Drawing.Size(640, 17);
            this.lblSts.Spring = true;
            this.lblSts.Text = "Ready";
            this.lblSts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tmr
            // 
            this.tmr.Enabled = true;
            this.tmr.Interval = 1000;
            this.tmr.Tick += new System.EventHandler(this.tmr_Tick);
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.tlp);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 24);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(655, 154);
            this.pnlTop.TabIndex = 37;
            // 
            // FrmPwr
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(650, 300);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(655, 399);
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "FrmPwr";
            this.Text = "Power Supplies and Voltmeters";
            this.Shown += new System.EventHandler(this.FrmPwr_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmPwr_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmPwr_FormClosing);
            this.Resize += new System.EventHandler(this.FrmPwr_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tlp.ResumeLayout(false);
            this.tsVmtr.ResumeLayout(false);
            this.tsVmtr.PerformLayout();
            this.tsAdjN.ResumeLayout(false);
            this.tsAdjN.PerformLayout();
            this.tsRef.ResumeLayout(false);
            this.tsRef.PerformLayout();
            this.tsAdjF.ResumeLayout(false);
            this.tsAdjF.PerformLayout();
            this.tsAdjP.ResumeLayout(false);
            this.tsAdjP.PerformLayout();
            this.tlpM.ResumeLayout(false);
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
      }

      #endregion

        private void voltMeterToolStripMenuItem_CheckedChanged(object sender, EventArgs e) {

        }

      private void mnuViewAdjP_CheckedChanged(object sender, EventArgs e) {

      }

      private void mnuViewAdjN_CheckedChanged(object sender, EventArgs e) {

      }

      private void mnuView533_CheckedChanged(object sender, EventArgs e) {

      }

      private void mnuViewVmtr_CheckedChanged(object sender, EventArgs e) {

      }

      private void mnuViewRef1_CheckedChanged(object sender, EventArgs e) {

      }
      
      private void FrmPwr_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {

      }
      protected override void Dispose(bool disposing) {
        if(disposing) {
            try {      
                this.UnstickAll();
            } finally {
                base.Dispose(disposing);
            }
         } else {
            base.Dispose(disposing);
         }
      }
      
   }

}
