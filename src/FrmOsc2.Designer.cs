using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmOsc2 : Form
    {
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem mnuViewView;
        private ToolStripMenuItem mnuFileOpen;
        private ToolStripMenuItem mnuViewCurrent;
        private global::System.Windows.Forms.FlowLayoutPanel pnlBottomFlow;
        private ToolStripMenuItem mnuWindow;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem mnuViewMeasure;
        private System.Windows.Forms.ToolTip tippp;
        private ToolStripMenuItem loadDefaultsToolStripMenuItem;
        private ToolStripMenuItem mnuSettingsOptions;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem mnuFileSave;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem mnuViewXY;
        private ToolStripMenuItem mnuViewSpectrum;
        private ToolStripMenuItem mnuViewHistogram;
        private ToolStripMenuItem toolStripMenuItem1;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem mnuViewZoom;
        private ToolStripMenuItem mnuViewCursor;
        private ToolStripMenuItem mnuViewData;
        private ToolStripMenuItem mnuFileExport;
        private ToolStripMenuItem mnuFileSaveProject;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mnuEditSingle;
        private ToolStripMenuItem mnuEditRun;
        private ToolStripMenuItem mnuEditStop;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripMenuItem pagesNextToolStripMenuItem;
        private ToolStripMenuItem mnuEditPageNext;
        private ToolStripMenuItem mnuEditPagePrevious;
        private ToolStripMenuItem mnuEditBufferPrevious;
        private ToolStripMenuItem mnuEditBufferNext;
        private ToolStripMenuItem mnuToolChannels;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem mnuRecord;
        private ToolStripMenuItem mnuViewAudio;
        private ToolStripMenuItem mnuFileNew;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mnuChannelShow;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem mnuChannelHide;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private ToolStripMenuItem mnuViewStatus;
        private ToolStripMenuItem mnuEdit;
        private ToolStripMenuItem mnuCopyText;
        private ToolStripMenuItem mnuCopyImage;
        private ToolStripMenuItem mnuCopyWindow;
        private ToolStripMenuItem mnuToolView;
        private ToolStripMenuItem mnuToolAdvanced;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem mnuAddTab;
        private ToolStripMenuItem mnuAddRef;
        private ToolStripMenuItem mnuAddMath;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem mnuEditBufferClear;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem mnuEditPageClear;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem mnuTopDock;
        private System.Windows.Forms.Panel pnlCenter;
        private System.Windows.Forms.Panel pnlMain;
        private ToolStripMenuItem mnuViewNotes;
        public OOScopeControl pModel;
        public UCDockManager ucDockManager;
        public FrmOsc2Views pFrmOsc2Views;
        public OOMagMags MagMags;
        public OOOsc2Save pSave;
        public OOToolStripTools tsTools;
        public OOOsc2Trigger tsTrigger;
        public OOOsc2Pages tsPages;
        private ToolStripMenuItem btnAuto;
        private ToolStripMenuItem mnuAddDig;
        private ToolStripMenuItem mnuViewEvents;
        private ToolStripMenuItem mnuViewPers;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem mnuViewAnalyzer;
        private ToolStripMenuItem btnAddSignal;
        private ToolStripMenuItem btnAddBus;
        private ToolStripMenuItem btnAddInt;
        private System.Windows.Forms.Timer tmrWarning;
        public ToolStripMenuItem mnu;
        public ToolStripMenuItem mnuW;
        public MenuHelp mnuHelp;
        public SimpleEvent pEventDevice;
        public FrmOsc2(string szPre, string szText)
        {
            OOMagMag mag = null;
            OOScopeView n = null;
            bool bDone = false;
            try
            {
                this.InitializeComponent();
                this.Text = szPre + szText;
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnuW.Name = "Window";
                mnu = new ToolStripMenuItem("Main Window", null, new EventHandler(this.OnWindowMnuClick));
                mnuW.DropDownItems.Add(mnu);
                mnuWindow.Name = "Window";
                Stick.Add(this);
                this.pModel = new OOScopeControl(this, null);
                this.pModel.helpHover = Utils.Helper.Add(this, this.lblSts, null);
                this.pModel.helpHover.Status = "Ready";
                Utils.Helper.pHelp.SetShowHelp(this, true);
                this.Icon = Utils.imgList.DigiIcon;
                this.mnuHelp = new MenuHelp(this, this.pModel.helpHover, "osc");
                this.menuStrip1.Items.Add(this.mnuHelp);
                this.mnuEditSingle.Image = Utils.imgList["single24"];
                this.mnuEditRun.Image = Utils.imgList["run24"];
                this.mnuEditStop.Image = Utils.imgList["stop24"];
                this.mnuRecord.Image = Utils.imgList["record"];
                this.mnuFileNew.Image = Utils.imgList["new"];
                this.btnAuto.Image = Utils.imgList["wizard"];
                this.mnuAddTab.Image = Utils.imgList["addtab"];
                this.mnuAddRef.Image = Utils.imgList["ref"];
                this.mnuAddMath.Image = Utils.imgList["math"];
                this.mnuAddDig.Image = Utils.imgList["digital"];
                this.btnAddSignal.Image = Utils.imgList["addsignal"];
                this.btnAddBus.Image = Utils.imgList["addbus"];
                this.btnAddInt.Image = Utils.imgList["addint"];
                mnuToolAdvanced.Image = Utils.imgList["protect"];
                mnuFileExport.Image = Utils.imgList["export"];
                mnuFileSave.Image = Utils.imgList["save"];
                mnuFileSaveProject.Image = Utils.imgList["saveproject"];
                this.mnuFileOpen.Image = Utils.imgList["open"];
                this.mnuViewCurrent.Image = Utils.imgList["current"];
                this.mnuSettingsOptions.Image = Utils.imgList["options"];
                this.mnuViewCursor.Image = Utils.imgList["cursor"];
                this.mnuViewHistogram.Image = Utils.imgList["histogram"];
                this.mnuViewPers.Image = Utils.imgList["persistence"];
                this.mnuViewMeasure.Image = Utils.imgList["measure"];
                this.mnuViewXY.Image = Utils.imgList["xy"];
                this.mnuViewZoom.Image = Utils.imgList["time"];
                this.mnuViewView.Image = Utils.imgList["zoom"];
                this.mnuViewSpectrum.Image = Utils.imgList["fft"];
                this.mnuViewData.Image = Utils.imgList["Data"];
                this.mnuViewEvents.Image = Utils.imgList["Events"];
                this.mnuViewAudio.Image = Utils.imgList["Audio"];
                this.exitToolStripMenuItem.Image = Utils.imgList["delete"];
                this.mnuCopyText.Image = Utils.imgList["copy"];
                this.mnuCopyImage.Image = Utils.imgList["copy2"];
                this.mnuCopyWindow.Image = Utils.imgList["screen"];
                this.ucDockManager = new UCDockManager(this, true);
                this.ucDockManager.EventTopDock += new SimpleEvent(this.OnEventTopDock);
                this.tsTools = new OOToolStripTools(this);
                if (this.tsTools != null)
                {
                    this.Controls.Add(this.tsTools);
                    if (this.tsTools.btnOptions != null)
                    {
                        this.tsTools.btnOptions.Click += new EventHandler(this.mnuOptions_Click);
                    }
                    if (this.tsTools.btnOptions != null)
                    {
                        this.tsTools.btnAnalyzer.Click += new EventHandler(this.mnuViewAnalyzer_Click);
                    }
                    if (this.tsTools.btnOptions != null)
                    {
                        this.tsTools.btnExport.Click += new EventHandler(this.mnuFileExport_Click);
                    }
                }
                this.tsTrigger = new OOOsc2Trigger(this.pModel);
                Utils.Helper.frmHelp = this;
                this.mnuAddRef.DropDown = this.tsTrigger.mnuRef;
                this.mnuAddMath.DropDown = this.tsTrigger.mnuMath;
                this.pnlMain.Controls.Add(this.tsTrigger.tsChannels);
                this.tsPages = new OOOsc2Pages(this.pModel);
                this.pnlMain.Controls.Add(this.tsPages);
                this.pnlMain.Controls.Add(this.tsTrigger);
                this.MagMags = new OOMagMags();
                n = this.pModel.rgView[0];
                n.pSelection.EventActivate += new SimpleEventObject(this.OnEventActive);
                mag = new OOMagMag("Main", this);
                this.MagMags.Add(mag);
                if (this.ucDockManager != null)
                {
                    mag.magZoom = new OOMagZoom(this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewZoom, this.tsTools.btnTime);
                    mag.magXYs = new OOMagXYs(this.ucDockManager, this.mnuW, this.pModel.rgView[0], mnuViewXY, this.tsTools.btnXY);
                    mag.magHist = new OOMagHist(this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewHistogram, this.tsTools.btnHist);
                    mag.magPers = new OOMagPers(this.pModel, this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewPers, this.tsTools.btnPers);
                    mag.magFft = new OOMagFft(this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewSpectrum, this.tsTools.btnFft);
                    mag.magMeasure = new OOMagMeasure(this.pModel, this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewMeasure, this.tsTools.btnMeasure);
                    mag.magData = new OOMagData(this.ucDockManager, this.mnuW, this.pModel, this.pModel.rgView[0], this.mnuViewData, this.tsTools.btnData);
                    mag.magDigEvents = new OOMagDigEvents(this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewEvents, this.tsTools.btnDigEvents);
                    mag.magCursor = new OOMagCursor(this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewCursor, this.tsTools.btnSelection);
                    mag.magCurrent = new OOMagCurrent(this.ucDockManager, this.mnuW, this.pModel, this.mnuViewCurrent, this.tsTools.btnCurrent);
                    mag.magAudio = new OOMagAudio(this.ucDockManager, this.mnuW, this.pModel, this.pModel.rgView[0], this.mnuViewAudio, this.tsTools.btnAudio);
                    mag.magNotes = new OOMagNotes(this.ucDockManager, this.mnuW, this.pModel.rgView[0], this.mnuViewNotes, null);
                    mag.dockTime = new OOPlotXT(this.pModel, n);
                    if (mag.dockTime != null)
                    {
                        mag.magZoom.pnlPlot = mag.dockTime.pnlPlot;
                        if (mag.dockTime.pnlAna != null)
                        {
                            mag.magZoom.pnlPlotDig = mag.dockTime.pnlAna.pnlPlot;
                        }
                    }
                }
                if (this.MagMags[0].dockTime != null)
                {
                    this.pFrmOsc2Views = new FrmOsc2Views(MagMags, pModel, this, this.tsTools.btnView, mnuViewView, mnuW);
                }
                this.pSave = new OOOsc2Save(this.pModel, this, this.MagMags, this.pFrmOsc2Views);
                this.pSave.mnuToolAdvanced = this.mnuToolAdvanced;
                this.pSave.mnuViewStatus = this.mnuViewStatus;
                this.pSave.mnuToolChannels = this.mnuToolChannels;
                this.pSave.mnuToolView = this.mnuToolView;
                this.pSave.mnuHelpTips = this.mnuHelp.mnuHelpTips;
                if (((this.ucDockManager != null) && (this.MagMags[0] != null)) && (this.MagMags[0].dockTime != null))
                {
                    this.pnlCenter.Controls.Add(this.ucDockManager);
                    this.ucDockManager.Add(this.MagMags[0].dockTime, DockStyle.Fill);
                }
                this.menuStrip1.SendToBack();
                this.KeyPreview = true;
                this.pModel.pChannels.DrawStyle.EventStyle += new SimpleEvent(this.OnEventStyle);
                this.pModel.pChannels.EventChannelAdd += new SimpleEventObject(this.OnChannelAdd);
                this.pModel.pChannels.EventChannelRemove += new SimpleEventObject(this.OnChannelRemove);
                this.pModel.pChannels.EventConfig += new SimpleEvent(this.OnEventConfig);
                OnChannelRemove(null);
                OnEventStyle();
                Utils.Helper.frmHelp = null;
                this.viewToolStripMenuItem.DropDown.Closing += new ToolStripDropDownClosingEventHandler(this.OnViewClosing);
                this.pEventDevice = new SimpleEvent(this.OnEventDevice);
                OOControl.EventDevice += this.pEventDevice;
                OnEventDevice();
                bDone = true;
            }
            finally
            {
                if (!bDone)
                {
                    base.Dispose(true);
                }
            }
        }
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileSaveProject = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyText = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyImage = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditSingle = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditRun = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditStop = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAuto = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuRecord = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditBufferNext = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditBufferPrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuEditBufferClear = new System.Windows.Forms.ToolStripMenuItem();
            this.pagesNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditPageNext = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditPagePrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuEditPageClear = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuChannelShow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChannelHide = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAddTab = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddRef = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddMath = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddDig = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAddSignal = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAddBus = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAddInt = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewPers = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewXY = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewHistogram = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewSpectrum = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewMeasure = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewCurrent = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewAudio = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewNotes = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewAnalyzer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewCursor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuToolAdvanced = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolChannels = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSettingsOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.loadDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTopDock = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.tippp = new System.Windows.Forms.ToolTip(this.components);
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.lblSts = new System.Windows.Forms.ToolStripStatusLabel();
            this.pnlCenter = new System.Windows.Forms.Panel();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.tmrWarning = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.stsStrip.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.mnuEdit,
            this.toolStripMenuItem1,
            this.viewToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.mnuWindow});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(784, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            mnuFileNew,
            this.toolStripSeparator6,
            this.mnuFileOpen,
            this.toolStripSeparator2,
            this.mnuFileSaveProject,
            this.mnuFileSave,
            this.mnuFileExport,
            this.toolStripSeparator3,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // mnuFileNew
            // 
            mnuFileNew.Name = "mnuFileNew";
            mnuFileNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            mnuFileNew.Size = new System.Drawing.Size(228, 22);
            mnuFileNew.Text = "&New Oscilloscope";
            mnuFileNew.Click += new System.EventHandler(this.mnuFileNew_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(225, 6);
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.mnuFileOpen.Size = new System.Drawing.Size(228, 22);
            this.mnuFileOpen.Text = "&Open";
            this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(225, 6);
            // 
            // mnuFileSaveProject
            // 
            this.mnuFileSaveProject.Name = "mnuFileSaveProject";
            this.mnuFileSaveProject.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.mnuFileSaveProject.Size = new System.Drawing.Size(228, 22);
            this.mnuFileSaveProject.Text = "Save Project";
            this.mnuFileSaveProject.Click += new System.EventHandler(this.mnuFileSaveProject_Click);
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.ShortcutKeyDisplayString = "";
            this.mnuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.mnuFileSave.Size = new System.Drawing.Size(228, 22);
            this.mnuFileSave.Text = "&Save Acquisition Data";
            this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
            // 
            // mnuFileExport
            // 
            this.mnuFileExport.Name = "mnuFileExport";
            this.mnuFileExport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.mnuFileExport.Size = new System.Drawing.Size(228, 22);
            this.mnuFileExport.Text = "&Export";
            this.mnuFileExport.Click += new System.EventHandler(this.mnuFileExport_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(225, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.exitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // mnuEdit
            // 
            this.mnuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCopyText,
            this.mnuCopyImage,
            this.mnuCopyWindow});
            this.mnuEdit.Name = "mnuEdit";
            this.mnuEdit.Size = new System.Drawing.Size(39, 20);
            this.mnuEdit.Text = "&Edit";
            // 
            // mnuCopyText
            // 
            this.mnuCopyText.Name = "mnuCopyText";
            this.mnuCopyText.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.C)));
            this.mnuCopyText.Size = new System.Drawing.Size(256, 22);
            this.mnuCopyText.Text = "Copy as &Text";
            this.mnuCopyText.Click += new System.EventHandler(this.mnuCopyText_Click);
            // 
            // mnuCopyImage
            // 
            this.mnuCopyImage.Name = "mnuCopyImage";
            this.mnuCopyImage.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.C)));
            this.mnuCopyImage.Size = new System.Drawing.Size(256, 22);
            this.mnuCopyImage.Text = "Copy as &Image";
            this.mnuCopyImage.Click += new System.EventHandler(this.mnuCopyImage_Click);
            // 
            // mnuCopyWindow
            // 
            this.mnuCopyWindow.Name = "mnuCopyWindow";
            this.mnuCopyWindow.ShortcutKeyDisplayString = "Alt+PrtSc";
            this.mnuCopyWindow.Size = new System.Drawing.Size(256, 22);
            this.mnuCopyWindow.Text = "Copy &Window as Image";
            this.mnuCopyWindow.Click += new System.EventHandler(this.mnuCopyWindow_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditSingle,
            this.mnuEditRun,
            this.mnuEditStop,
            this.btnAuto,
            this.toolStripSeparator7,
            this.mnuRecord,
            this.toolStripMenuItem3,
            this.toolStripMenuItem5,
            this.pagesNextToolStripMenuItem,
            this.toolStripMenuItem4,
            this.mnuChannelShow,
            this.mnuChannelHide,
            this.toolStripMenuItem8,
            this.mnuAddTab,
            this.mnuAddRef,
            this.mnuAddMath,
            this.mnuAddDig});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(59, 20);
            this.toolStripMenuItem1.Text = "&Control";
            // 
            // mnuEditSingle
            // 
            this.mnuEditSingle.Name = "mnuEditSingle";
            this.mnuEditSingle.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.mnuEditSingle.Size = new System.Drawing.Size(210, 22);
            this.mnuEditSingle.Text = "Singl&e";
            this.mnuEditSingle.Click += new System.EventHandler(this.mnuEditSingle_Click);
            // 
            // mnuEditRun
            // 
            this.mnuEditRun.Name = "mnuEditRun";
            this.mnuEditRun.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mnuEditRun.Size = new System.Drawing.Size(210, 22);
            this.mnuEditRun.Text = "&Run";
            this.mnuEditRun.Click += new System.EventHandler(this.mnuEditRun_Click);
            // 
            // mnuEditStop
            // 
            this.mnuEditStop.Name = "mnuEditStop";
            this.mnuEditStop.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.mnuEditStop.Size = new System.Drawing.Size(210, 22);
            this.mnuEditStop.Text = "&Stop";
            this.mnuEditStop.Click += new System.EventHandler(this.mnuEditStop_Click);
            // 
            // btnAuto
            // 
            this.btnAuto.Name = "btnAuto";
            this.btnAuto.Size = new System.Drawing.Size(210, 22);
            this.btnAuto.Text = "AutoSet";
            this.btnAuto.Click += new System.EventHandler(this.btnAuto_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuRecord
            // 
            this.mnuRecord.Name = "mnuRecord";
            this.mnuRecord.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.mnuRecord.Size = new System.Drawing.Size(210, 22);
            this.mnuRecord.Text = "Re&cord";
            this.mnuRecord.Click += new System.EventHandler(this.mnuRecord_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(207, 6);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditBufferNext,
            this.mnuEditBufferPrevious,
            this.toolStripSeparator4,
            this.mnuEditBufferClear});
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItem5.Text = "&Buffer";
            // 
            // mnuEditBufferNext
            // 
            this.mnuEditBufferNext.Name = "mnuEditBufferNext";
            this.mnuEditBufferNext.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Back)));
            this.mnuEditBufferNext.Size = new System.Drawing.Size(164, 22);
            this.mnuEditBufferNext.Text = "&Next";
            this.mnuEditBufferNext.Click += new System.EventHandler(this.mnuEditBufferNext_Click);
            // 
            // mnuEditBufferPrevious
            // 
            this.mnuEditBufferPrevious.Name = "mnuEditBufferPrevious";
            this.mnuEditBufferPrevious.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.RButton)));
            this.mnuEditBufferPrevious.Size = new System.Drawing.Size(164, 22);
            this.mnuEditBufferPrevious.Text = "&Previous";
            this.mnuEditBufferPrevious.Click += new System.EventHandler(this.mnuEditBufferPrevious_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(161, 6);
            // 
            // mnuEditBufferClear
            // 
            this.mnuEditBufferClear.Name = "mnuEditBufferClear";
            this.mnuEditBufferClear.Size = new System.Drawing.Size(164, 22);
            this.mnuEditBufferClear.Text = "&Clear";
            this.mnuEditBufferClear.Click += new System.EventHandler(this.mnuEditBufferClear_Click);
            // 
            // pagesNextToolStripMenuItem
            // 
            this.pagesNextToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditPageNext,
            this.mnuEditPagePrevious,
            this.toolStripSeparator8,
            this.mnuEditPageClear});
            this.pagesNextToolStripMenuItem.Name = "pagesNextToolStripMenuItem";
            this.pagesNextToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.pagesNextToolStripMenuItem.Text = "&Pages";
            // 
            // mnuEditPageNext
            // 
            this.mnuEditPageNext.Name = "mnuEditPageNext";
            this.mnuEditPageNext.ShortcutKeys = ((System.Windows.Forms.Keys)(((((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.LButton) 
            | System.Windows.Forms.Keys.RButton)));
            this.mnuEditPageNext.Size = new System.Drawing.Size(169, 22);
            this.mnuEditPageNext.Text = "&Next";
            this.mnuEditPageNext.Click += new System.EventHandler(this.mnuEditPageNext_Click);
            // 
            // mnuEditPagePrevious
            // 
            this.mnuEditPagePrevious.Name = "mnuEditPagePrevious";
            this.mnuEditPagePrevious.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.LButton)));
            this.mnuEditPagePrevious.Size = new System.Drawing.Size(169, 22);
            this.mnuEditPagePrevious.Text = "&Previous";
            this.mnuEditPagePrevious.Click += new System.EventHandler(this.mnuEditPagePrevious_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(166, 6);
            // 
            // mnuEditPageClear
            // 
            this.mnuEditPageClear.Name = "mnuEditPageClear";
            this.mnuEditPageClear.Size = new System.Drawing.Size(169, 22);
            this.mnuEditPageClear.Text = "&Clear";
            this.mnuEditPageClear.Click += new System.EventHandler(this.mnuEditPageClear_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuChannelShow
            // 
            this.mnuChannelShow.Name = "mnuChannelShow";
            this.mnuChannelShow.ShortcutKeyDisplayString = "Alt+#";
            this.mnuChannelShow.Size = new System.Drawing.Size(210, 22);
            this.mnuChannelShow.Text = "Show &Channel";
            this.mnuChannelShow.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuChannelShow_DropDownItemClicked);
            // 
            // mnuChannelHide
            // 
            this.mnuChannelHide.Name = "mnuChannelHide";
            this.mnuChannelHide.ShortcutKeyDisplayString = "Ctrl+#";
            this.mnuChannelHide.Size = new System.Drawing.Size(210, 22);
            this.mnuChannelHide.Text = "&Hide Channel";
            this.mnuChannelHide.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuChannelHide_DropDownItemClicked);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuAddTab
            // 
            this.mnuAddTab.Name = "mnuAddTab";
            this.mnuAddTab.Size = new System.Drawing.Size(210, 22);
            this.mnuAddTab.Text = "Add &Tab";
            this.mnuAddTab.Click += new System.EventHandler(this.mnuAddTab_Click);
            // 
            // mnuAddRef
            // 
            this.mnuAddRef.Name = "mnuAddRef";
            this.mnuAddRef.Size = new System.Drawing.Size(210, 22);
            this.mnuAddRef.Text = "&Add Reference Channel";
            this.mnuAddRef.DropDownOpening += new System.EventHandler(this.mnuAddRef_DropDownOpening);
            this.mnuAddRef.Click += new System.EventHandler(this.mnuAddRef_Click);
            // 
            // mnuAddMath
            // 
            this.mnuAddMath.Name = "mnuAddMath";
            this.mnuAddMath.Size = new System.Drawing.Size(210, 22);
            this.mnuAddMath.Text = "Add &Mathematic Channel";
            this.mnuAddMath.Click += new System.EventHandler(this.mnuAddMath_Click);
            // 
            // mnuAddDig
            // 
            this.mnuAddDig.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddSignal,
            this.btnAddBus,
            this.btnAddInt});
            this.mnuAddDig.Name = "mnuAddDig";
            this.mnuAddDig.Size = new System.Drawing.Size(210, 22);
            this.mnuAddDig.Text = "Add &Digital";
            // 
            // btnAddSignal
            // 
            this.btnAddSignal.Name = "btnAddSignal";
            this.btnAddSignal.Size = new System.Drawing.Size(129, 22);
            this.btnAddSignal.Text = "Signals";
            this.btnAddSignal.Click += new System.EventHandler(this.btnAddSignal_Click);
            // 
            // btnAddBus
            // 
            this.btnAddBus.Name = "btnAddBus";
            this.btnAddBus.Size = new System.Drawing.Size(129, 22);
            this.btnAddBus.Text = "Bus";
            this.btnAddBus.Click += new System.EventHandler(this.btnAddBus_Click);
            // 
            // btnAddInt
            // 
            this.btnAddInt.Name = "btnAddInt";
            this.btnAddInt.Size = new System.Drawing.Size(129, 22);
            this.btnAddInt.Text = "Interpreter";
            this.btnAddInt.Click += new System.EventHandler(this.btnAddInt_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewPers,
            this.mnuViewXY,
            this.mnuViewHistogram,
            this.mnuViewSpectrum,
            this.mnuViewData,
            this.mnuViewMeasure,
            this.mnuViewCurrent,
            this.mnuViewAudio,
            this.mnuViewNotes,
            this.toolStripSeparator10,
            this.mnuViewAnalyzer,
            this.mnuViewEvents,
            this.toolStripSeparator1,
            this.mnuViewView,
            this.mnuViewZoom,
            this.mnuViewCursor,
            this.toolStripMenuItem6,
            this.mnuToolAdvanced,
            this.mnuToolView,
            this.mnuToolChannels,
            this.mnuViewStatus});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // mnuViewPers
            // 
            this.mnuViewPers.Name = "mnuViewPers";
            this.mnuViewPers.Size = new System.Drawing.Size(286, 22);
            this.mnuViewPers.Text = "Persistence View";
            // 
            // mnuViewXY
            // 
            this.mnuViewXY.Name = "mnuViewXY";
            this.mnuViewXY.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.mnuViewXY.Size = new System.Drawing.Size(286, 22);
            this.mnuViewXY.Text = "Add &XY View";
            // 
            // mnuViewHistogram
            // 
            this.mnuViewHistogram.Name = "mnuViewHistogram";
            this.mnuViewHistogram.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
            this.mnuViewHistogram.Size = new System.Drawing.Size(286, 22);
            this.mnuViewHistogram.Text = "&Histogram View";
            // 
            // mnuViewSpectrum
            // 
            this.mnuViewSpectrum.Name = "mnuViewSpectrum";
            this.mnuViewSpectrum.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.mnuViewSpectrum.Size = new System.Drawing.Size(286, 22);
            this.mnuViewSpectrum.Text = "&FFT View";
            // 
            // mnuViewData
            // 
            this.mnuViewData.Name = "mnuViewData";
            this.mnuViewData.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuViewData.Size = new System.Drawing.Size(286, 22);
            this.mnuViewData.Text = "&Data View";
            // 
            // mnuViewMeasure
            // 
            this.mnuViewMeasure.Name = "mnuViewMeasure";
            this.mnuViewMeasure.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.mnuViewMeasure.Size = new System.Drawing.Size(286, 22);
            this.mnuViewMeasure.Text = "&Measurements";
            // 
            // mnuViewCurrent
            // 
            this.mnuViewCurrent.Name = "mnuViewCurrent";
            this.mnuViewCurrent.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.mnuViewCurrent.Size = new System.Drawing.Size(286, 22);
            this.mnuViewCurrent.Text = "Current &Levels";
            // 
            // mnuViewAudio
            // 
            this.mnuViewAudio.Name = "mnuViewAudio";
            this.mnuViewAudio.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.mnuViewAudio.Size = new System.Drawing.Size(286, 22);
            this.mnuViewAudio.Text = "Aud&io";
            // 
            // mnuViewNotes
            // 
            this.mnuViewNotes.Name = "mnuViewNotes";
            this.mnuViewNotes.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.mnuViewNotes.Size = new System.Drawing.Size(286, 22);
            this.mnuViewNotes.Text = "&Notes";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(283, 6);
            // 
            // mnuViewAnalyzer
            // 
            this.mnuViewAnalyzer.Name = "mnuViewAnalyzer";
            this.mnuViewAnalyzer.Size = new System.Drawing.Size(286, 22);
            this.mnuViewAnalyzer.Text = "Enable Digital Channels (Logic Analyzer)";
            this.mnuViewAnalyzer.Click += new System.EventHandler(this.mnuViewAnalyzer_Click);
            // 
            // mnuViewEvents
            // 
            this.mnuViewEvents.Name = "mnuViewEvents";
            this.mnuViewEvents.Size = new System.Drawing.Size(286, 22);
            this.mnuViewEvents.Text = "Events";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(283, 6);
            // 
            // mnuViewView
            // 
            this.mnuViewView.Name = "mnuViewView";
            this.mnuViewView.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.mnuViewView.Size = new System.Drawing.Size(286, 22);
            this.mnuViewView.Text = "Add &Zoom View";
            // 
            // mnuViewZoom
            // 
            this.mnuViewZoom.Name = "mnuViewZoom";
            this.mnuViewZoom.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.mnuViewZoom.Size = new System.Drawing.Size(286, 22);
            this.mnuViewZoom.Text = "Zoom &Time";
            // 
            // mnuViewCursor
            // 
            this.mnuViewCursor.Name = "mnuViewCursor";
            this.mnuViewCursor.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
            this.mnuViewCursor.Size = new System.Drawing.Size(286, 22);
            this.mnuViewCursor.Text = "C&ursor";
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(283, 6);
            // 
            // mnuToolAdvanced
            // 
            this.mnuToolAdvanced.Checked = true;
            this.mnuToolAdvanced.CheckOnClick = true;
            this.mnuToolAdvanced.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuToolAdvanced.Name = "mnuToolAdvanced";
            this.mnuToolAdvanced.Size = new System.Drawing.Size(286, 22);
            this.mnuToolAdvanced.Text = "&Advanced Trigger";
            this.mnuToolAdvanced.CheckedChanged += new System.EventHandler(this.mnuToolAdvanced_CheckedChanged);
            // 
            // mnuToolView
            // 
            this.mnuToolView.Checked = true;
            this.mnuToolView.CheckOnClick = true;
            this.mnuToolView.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuToolView.Name = "mnuToolView";
            this.mnuToolView.Size = new System.Drawing.Size(286, 22);
            this.mnuToolView.Text = "View &Toolbar";
            this.mnuToolView.CheckedChanged += new System.EventHandler(this.mnuToolView_CheckedChanged);
            // 
            // mnuToolChannels
            // 
            this.mnuToolChannels.Checked = true;
            this.mnuToolChannels.CheckOnClick = true;
            this.mnuToolChannels.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuToolChannels.Name = "mnuToolChannels";
            this.mnuToolChannels.Size = new System.Drawing.Size(286, 22);
            this.mnuToolChannels.Text = "&Channels Toolbar";
            this.mnuToolChannels.CheckedChanged += new System.EventHandler(this.mnuToolChannels_CheckedChanged);
            // 
            // mnuViewStatus
            // 
            this.mnuViewStatus.Checked = true;
            this.mnuViewStatus.CheckOnClick = true;
            this.mnuViewStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewStatus.Name = "mnuViewStatus";
            this.mnuViewStatus.Size = new System.Drawing.Size(286, 22);
            this.mnuViewStatus.Text = "Status &Bar";
            this.mnuViewStatus.CheckedChanged += new System.EventHandler(this.mnuViewStatus_CheckedChanged);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSettingsOptions,
            this.loadDefaultsToolStripMenuItem,
            this.toolStripSeparator9,
            this.mnuTopDock});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "&Settings";
            // 
            // mnuSettingsOptions
            // 
            this.mnuSettingsOptions.Name = "mnuSettingsOptions";
            this.mnuSettingsOptions.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnuSettingsOptions.Size = new System.Drawing.Size(157, 22);
            this.mnuSettingsOptions.Text = "O&ptions";
            this.mnuSettingsOptions.Click += new System.EventHandler(this.mnuOptions_Click);
            // 
            // loadDefaultsToolStripMenuItem
            // 
            this.loadDefaultsToolStripMenuItem.Name = "loadDefaultsToolStripMenuItem";
            this.loadDefaultsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.loadDefaultsToolStripMenuItem.Text = "Load &Defaults";
            this.loadDefaultsToolStripMenuItem.Click += new System.EventHandler(this.loadDefaultsToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(154, 6);
            // 
            // mnuTopDock
            // 
            this.mnuTopDock.Name = "mnuTopDock";
            this.mnuTopDock.Size = new System.Drawing.Size(157, 22);
            this.mnuTopDock.Text = "Dock";
            this.mnuTopDock.Click += new System.EventHandler(this.mnuTopDock_Click);
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(63, 20);
            this.mnuWindow.Text = "&Window";
            // 
            // tippp
            // 
            this.tippp.IsBalloon = true;
            this.tippp.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.tippp.ToolTipTitle = "Info";
            // 
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSts});
            this.stsStrip.Location = new System.Drawing.Point(0, 540);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(784, 22);
            this.stsStrip.TabIndex = 3;
            this.stsStrip.Text = "statusStrip1";
            // 
            // lblSts
            // 
            this.lblSts.Name = "lblSts";
            this.lblSts.Size = new System.Drawing.Size(769, 17);
            this.lblSts.Spring = true;
            this.lblSts.Text = "Ready";
            this.lblSts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlCenter
            // 
            this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCenter.Location = new System.Drawing.Point(0, 0);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(784, 516);
            this.pnlCenter.TabIndex = 8;
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlCenter);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 24);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(784, 516);
            this.pnlMain.TabIndex = 10;
            this.pnlMain.Resize += new System.EventHandler(this.pnlMain_Resize);
            // 
            // tmrWarning
            // 
            this.tmrWarning.Enabled = true;
            this.tmrWarning.Interval = 1000;
            this.tmrWarning.Tick += new System.EventHandler(this.tmrWarning_Tick);
            // 
            // FrmOsc2
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(300, 200);
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmOsc2";
            this.Text = "Oscilloscope";
            this.Shown += new System.EventHandler(this.FrmOsc2_Shown);
            this.Activated += new System.EventHandler(this.FrmOsc2_Activated);
            this.VisibleChanged += new System.EventHandler(this.FrmOsc2_VisibleChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FrmOsc2_DragDrop);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmOsc2_FormClosed);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmOsc2_KeyPress);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmOsc2_FormClosing);
            this.Resize += new System.EventHandler(this.FrmOsc2_Resize);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.FrmOsc2_DragOver);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public event SimpleEvent EventNew;
        protected void raise_EventNew()
        {
            SimpleEvent event2 = null;
            event2 = this.EventNew;
            if (event2 != null)
            {
                event2();
            }
        }

        private void FrmOsc2_Activated(object sender, EventArgs e)
        {
        }

        private FormWindowState fWindowState;

        public void SaveSettings(AppSettings cfg2, string szKey)
        {
            this.pSave.SaveSettings(cfg2, szKey);
        }

        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, "osc");
        }

        public void LoadSettings(AppSettings cfg2, string szKey)
        {
            bool bVisible;
            menuStrip1.Focus();
            if (cfg2 == Utils.cfgLast && szKey == "osc")
            {
                if (Utils.cfgLast.Get("osc.load.ask", false))
                {
                    FrmOsc2Ask fSettings = new FrmOsc2Ask(Utils.cfgLast);
                    bVisible = Utils.frmLoader.Visible;
                    if (bVisible) { Utils.frmLoader.Visible = false; }
                    if (DialogResult.OK != fSettings.ShowDialog(Utils.MainWindow))
                    {
                        Close();
                        return;
                    }
                    if (bVisible) { Utils.frmLoader.Visible = true; }
                }
                if (Utils.cfgLast.Get("osc.load.default", false))
                {
                    cfg2 = Utils.cfgDefault;
                }
            }

            this.pSave.LoadSettings(cfg2, szKey);
            mnuViewAnalyzer.Checked = this.pModel.pChannels.UseLog;
            fLoaded = true;
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "osc");
        }

        private void mnuEnableAdvanced_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void FrmOsc2_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void mnuFileExport_Click(object sender, EventArgs e)
        {
            this.pSave.DoExport("Main");
        }

        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            pSave.DoSave();
        }

        private void mnuFileSaveProject_Click(object sender, EventArgs e)
        {
            this.pSave.DoSaveProject();
        }

        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            pSave.DoOpen(null);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void mnuEditSingle_Click(object sender, EventArgs e)
        {
            pModel.pDatCfgPages.Index = 0;
            pModel.Single();
        }

        private void mnuEditRun_Click(object sender, EventArgs e)
        {
            pModel.pDatCfgPages.Index = 0;
            pModel.Run();
        }

        private void mnuEditStop_Click(object sender, EventArgs e)
        {
            pModel.pDatCfgPages.Index = 0;
            pModel.Stop();
        }

        private void mnuEditBufferNext_Click(object sender, EventArgs e)
        {
            if (pModel.DatCfgBuffers.Enabled)
            {
                pModel.DatCfgBuffers.Value++;
            }
        }

        private void mnuEditBufferPrevious_Click(object sender, EventArgs e)
        {
            if (pModel.DatCfgBuffers.Enabled)
            {
                pModel.DatCfgBuffers.Value--;
            }
        }

        private void mnuEditBufferClear_Click(object sender, EventArgs e)
        {
            if (pModel.DatCfgBuffers.Enabled)
            {
                pModel.DatCfgBuffers.PresetClear();
                // The pages' own update (protected): buffer enables and the channels' data.
                pModel.pDatCfgPages.DoEnables();
                pModel.pChannels.SetDatCfg(pModel.pDatCfgPages.Selected);
            }
        }

        private void mnuEditPageNext_Click(object sender, EventArgs e)
        {
            pModel.Stop();
            if (pModel.pDatCfgPages.Enabled)
            {
                double value = pModel.pDatCfgPages.Value;
                pModel.pDatCfgPages.Value = value + 1.0;
            }
        }

        private void mnuEditPagePrevious_Click(object sender, EventArgs e)
        {
            pModel.Stop();
            if (pModel.pDatCfgPages.Enabled)
            {
                double value = pModel.pDatCfgPages.Value;
                pModel.pDatCfgPages.Value = value - 1.0;
            }
        }

        private void mnuEditPageClear_Click(object sender, EventArgs e)
        {
            pModel.Stop();
            if (pModel.pDatCfgPages.Enabled)
            {
                pModel.pDatCfgPages.PresetClear();
            }
        }

        private void OnChannelAdd(object o)
        {
            OnChannelRemove(null);
        }

        private void mnuTopDock_Click(object sender, EventArgs e)
        {
        }

        private void FrmOsc2_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
