/*
 * Main application window: it lays out analog, digital and "More Instruments" tool strips, a tools
 * panel, a status bar, a hidden menu bar and a tray icon. Toolbar buttons, tray menu items and
 * menu bar entries often share one click handler; for example, btnOpen_Click serves the toolbar,
 * the tray and the File menu. Power suspend and resume are passed on through OOControl.Suspend and
 * OOControl.DoEventMaster. Disposal runs DisposeManaged before the base form cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net;
using System.IO;
using Mono.Options;

namespace Instrumentation
{
    public partial class FrmMain2 : Form
    {
        bool prevON;
        bool prevClockOK;
        bool prevNC;

        string[] args;
        OOInstItems Items;
        HelpHover helpHover;
        /// <summary>
        /// Created together with the main form, so one feedback window instance is kept for the
        /// whole life of this form.
        /// </summary>
        FrmMainFeedback frmFeedback = new FrmMainFeedback();
        public FrmMain2()
        {
            // InitializeComponent lays out the three instrument strips but does not create them.
            tsAnalog = new ToolStrip();
            tsDigital = new ToolStrip();
            tsMore = new ToolStrip();
            // This call has to come after the three strips are created, because
            // InitializeComponent sets their properties and adds them to tableLayoutPanel1; with
            // null fields it would throw a NullReferenceException.
            InitializeComponent();
            // Stores the designer title before UpdateTitle has had any chance to add a suffix to
            // Text.
            szTitle = Text;
            Icon = Utils.imgList.DigiIcon;
            tray.Icon = Utils.imgList.DigiIcon;
            // The Window menu does not get its own drop-down; it shows the shared
            // OOControl.ctxWindows menu.
            mnuWindow.DropDown = OOControl.ctxWindows;
        }

        public static String fdoupdateonexit = "";

		unsafe _DEVINFOS* pdevinfo16 = null;

        /// <summary>
        /// Holds a PowerModeChangedEventHandler delegate; PowerEvent has the matching signature.
        /// </summary>
        private PowerModeChangedEventHandler pEventPower;
        /// <summary>
        /// Only Suspend and Resume are handled, and each sets OOControl.Suspend before it calls
        /// DoEventMaster so that the master handler sees the new state. Any other mode, such as a
        /// status change, is ignored.
        /// </summary>
        private void PowerEvent(object o, PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                OOControl.Suspend = true;
                OOControl.DoEventMaster(this);
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                OOControl.Suspend = false;
                OOControl.DoEventMaster(this);
            }
        }

        /// <summary>
        /// The false path first restores, raises and focuses the window and only then disables the
        /// menu and the form. A disabled control cannot take focus, so focusing after disabling
        /// would do nothing. The true path re-enables first and then raises and focuses. Both paths
        /// leave the window in the Normal state, so a minimized window is restored.
        /// </summary>
        private void MainEnable(bool f)
        {
            if (!f)
            {
				this.WindowState = FormWindowState.Normal;
                     
                this.BringToFront();
                this.Focus();

                mnu.Enabled = false;
                this.Enabled = false;
				this.WindowState = FormWindowState.Normal;
            }
            else
            {
                mnu.Enabled = true;
                this.Enabled = true;

				this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
            }
        }

        /// <summary>
        /// Only saves the command-line arguments in the args field; nothing is parsed here.
        /// </summary>
        public void Startup(string[] args)
        {
            this.args = args;
        }

        bool prevInstall = false;
        bool prevUpdates = false;
        int tmrUpdate = 0;
        bool prevDemoAndDev = false;

        bool ftmrStatus = false;
        /// <summary>
        /// The table has six columns: 5 px, auto, auto, 8 px, auto, 5 px. It has three rows: auto,
        /// 100%, auto. The labels go in row 0, the analog and digital strips in row 1, pnlTools in
        /// column 4 spanning rows 1 and 2, and tsMore in row 2 spanning columns 1 and 2. tmrStatus
        /// is given a 1000 ms interval but is not started. The menu bar starts hidden, and dlgSave
        /// has OverwritePrompt off.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain2));
            this.tsAnalogLbl = new System.Windows.Forms.ToolStrip();
            this.lblAnalog = new System.Windows.Forms.ToolStripLabel();
            this.tsTools = new System.Windows.Forms.ToolStrip();
            this.btnOpenSave = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDevice = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnDeviceManager = new System.Windows.Forms.ToolStripMenuItem();
            this.btnDeviceSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.btnTrigPC = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSettings = new System.Windows.Forms.ToolStripButton();
            this.btnHelp = new System.Windows.Forms.ToolStripButton();
            this.btnFeedback = new System.Windows.Forms.ToolStripButton();
            this.btnUpdate = new System.Windows.Forms.ToolStripButton();
            this.tray = new System.Windows.Forms.NotifyIcon(this.components);
            this.mnuTary = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuTrayTitle = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTraySave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTrayDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayDeviceSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTrayOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayCon = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTrayMore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTrayHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayExit = new System.Windows.Forms.ToolStripMenuItem();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.dlgSave = new System.Windows.Forms.SaveFileDialog();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.tmrStatus = new System.Windows.Forms.Timer(this.components);
            this.tipSysEn = new System.Windows.Forms.ToolTip(this.components);
            this.tsStatus = new System.Windows.Forms.StatusStrip();
            this.lblSts = new System.Windows.Forms.ToolStripStatusLabel();
            this.pbar = new System.Windows.Forms.ToolStripProgressBar();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tsDigitalLbl = new System.Windows.Forms.ToolStrip();
            this.lblDigital = new System.Windows.Forms.ToolStripLabel();
            this.pnlTools = new System.Windows.Forms.Panel();
            this.tsSys = new System.Windows.Forms.ToolStrip();
            this.lblSys = new System.Windows.Forms.ToolStripLabel();
            this.btnSys = new System.Windows.Forms.ToolStripButton();
            this.btnMore = new System.Windows.Forms.ToolStripDropDownButton();
            this.mnuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuInstruments = new System.Windows.Forms.ToolStripMenuItem();
            this.toolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeviceSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFeedback = new System.Windows.Forms.ToolStripMenuItem();
            this.chkShowToolbar = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpBrowse = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpDigi = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCheckUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCheckBeta = new System.Windows.Forms.ToolStripMenuItem();
            this.wc = new System.Net.WebClient();
            this.workUpdate = new System.ComponentModel.BackgroundWorker();
            this.tsAnalogLbl.SuspendLayout();
            this.tsTools.SuspendLayout();
            this.mnuTary.SuspendLayout();
            this.tsStatus.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tsDigitalLbl.SuspendLayout();
            this.pnlTools.SuspendLayout();
            this.tsSys.SuspendLayout();
            this.tsMore.SuspendLayout();
            this.mnuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsAnalogLbl
            // 
            this.tsAnalogLbl.BackColor = System.Drawing.Color.Transparent;
            this.tsAnalogLbl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsAnalogLbl.BackgroundImage")));
            this.tsAnalogLbl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsAnalogLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsAnalogLbl.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsAnalogLbl.ImageScalingSize = new System.Drawing.Size(70, 24);
            this.tsAnalogLbl.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblAnalog});
            this.tsAnalogLbl.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tsAnalogLbl.Location = new System.Drawing.Point(8, 6);
            this.tsAnalogLbl.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.tsAnalogLbl.Name = "tsAnalogLbl";
            this.tsAnalogLbl.Size = new System.Drawing.Size(105, 31);
            this.tsAnalogLbl.TabIndex = 1;
            this.tsAnalogLbl.Text = "toolStrip1";
            // 
            // lblAnalog
            // 
            this.lblAnalog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblAnalog.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAnalog.ForeColor = System.Drawing.Color.Black;
            this.lblAnalog.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblAnalog.Margin = new System.Windows.Forms.Padding(16, 2, 16, 2);
            this.lblAnalog.Name = "lblAnalog";
            this.lblAnalog.Size = new System.Drawing.Size(71, 25);
            this.lblAnalog.Text = "Analog";
            this.lblAnalog.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsTools
            // 
            this.tsTools.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsTools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpenSave,
            this.toolStripSeparator1,
            this.btnDevice,
            this.btnSettings,
            this.btnHelp,
            this.btnFeedback,
            this.btnUpdate});
            this.tsTools.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tsTools.Location = new System.Drawing.Point(0, 0);
            this.tsTools.Margin = new System.Windows.Forms.Padding(3);
            this.tsTools.Name = "tsTools";
            this.tsTools.Size = new System.Drawing.Size(125, 128);
            this.tsTools.TabIndex = 2;
            this.tsTools.Text = "toolStrip2";
            // 
            // btnOpenSave
            // 
            this.btnOpenSave.BackColor = System.Drawing.SystemColors.Control;
            this.btnOpenSave.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpen,
            this.btnSave});
            this.btnOpenSave.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnOpenSave.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenSave.Image")));
            this.btnOpenSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOpenSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenSave.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.btnOpenSave.Name = "btnOpenSave";
            this.btnOpenSave.Size = new System.Drawing.Size(115, 20);
            this.btnOpenSave.Text = "Workspace";
            this.btnOpenSave.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOpenSave.ToolTipText = "Open/Save WaveForms Workspace";
            // 
            // btnOpen
            // 
            this.btnOpen.BackColor = System.Drawing.SystemColors.Control;
            this.btnOpen.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnOpen.Image = ((System.Drawing.Image)(resources.GetObject("btnOpen.Image")));
            this.btnOpen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.ShortcutKeyDisplayString = "Ctrl+O";
            this.btnOpen.Size = new System.Drawing.Size(146, 22);
            this.btnOpen.Text = "Open";
            this.btnOpen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOpen.ToolTipText = "Open WaveForms Workspace (Ctrl+O)";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.SystemColors.Control;
            this.btnSave.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.ShortcutKeyDisplayString = "Ctrl+S";
            this.btnSave.Size = new System.Drawing.Size(146, 22);
            this.btnSave.Text = "Save";
            this.btnSave.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.ToolTipText = "Save WaveForms Workspace  (Ctrl+S)";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(123, 6);
            // 
            // btnDevice
            // 
            this.btnDevice.BackColor = System.Drawing.SystemColors.Control;
            this.btnDevice.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDeviceManager,
            this.btnDeviceSettings,
            this.btnTrigPC});
            this.btnDevice.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnDevice.Image = ((System.Drawing.Image)(resources.GetObject("btnDevice.Image")));
            this.btnDevice.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDevice.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.btnDevice.Name = "btnDevice";
            this.btnDevice.Size = new System.Drawing.Size(115, 20);
            this.btnDevice.Text = "Device";
            this.btnDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDevice.ToolTipText = "Device Manager (Ctrl+M)";
            // 
            // btnDeviceManager
            // 
            this.btnDeviceManager.Name = "btnDeviceManager";
            this.btnDeviceManager.ShortcutKeyDisplayString = "Ctrl+M";
            this.btnDeviceManager.Size = new System.Drawing.Size(208, 22);
            this.btnDeviceManager.Text = "Manager";
            this.btnDeviceManager.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDeviceManager.ToolTipText = "Device Manager (Ctrl+M)";
            this.btnDeviceManager.Click += new System.EventHandler(this.mnuDevice_Click);
            // 
            // btnDeviceSettings
            // 
            this.btnDeviceSettings.Name = "btnDeviceSettings";
            this.btnDeviceSettings.ShortcutKeyDisplayString = "Ctrl+D";
            this.btnDeviceSettings.Size = new System.Drawing.Size(208, 22);
            this.btnDeviceSettings.Text = "Settings";
            this.btnDeviceSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDeviceSettings.ToolTipText = "Device Settings (Ctrl+D)";
            this.btnDeviceSettings.Click += new System.EventHandler(this.mnuDeviceSettings_Click);
            // 
            // btnTrigPC
            // 
            this.btnTrigPC.Name = "btnTrigPC";
            this.btnTrigPC.ShortcutKeyDisplayString = "Ctrl+R";
            this.btnTrigPC.Size = new System.Drawing.Size(208, 22);
            this.btnTrigPC.Text = "Trigger Board ON";
            this.btnTrigPC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTrigPC.ToolTipText = "Trigger Board ON (Ctrl+R)";
            this.btnTrigPC.Click += new System.EventHandler(this.btnTrigPC_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.BackColor = System.Drawing.SystemColors.Control;
            this.btnSettings.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnSettings.Image")));
            this.btnSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSettings.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(115, 20);
            this.btnSettings.Text = "Options";
            this.btnSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSettings.ToolTipText = "Options (Ctrl+P)";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnHelp.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
            this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHelp.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(115, 20);
            this.btnHelp.Text = "Help";
            this.btnHelp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHelp.ToolTipText = "Help (F1)";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnFeedback
            // 
            this.btnFeedback.BackColor = System.Drawing.SystemColors.Control;
            this.btnFeedback.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnFeedback.Image = ((System.Drawing.Image)(resources.GetObject("btnFeedback.Image")));
            this.btnFeedback.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnFeedback.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFeedback.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.btnFeedback.Name = "btnFeedback";
            this.btnFeedback.Size = new System.Drawing.Size(115, 20);
            this.btnFeedback.Text = "Feedback";
            this.btnFeedback.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnFeedback.ToolTipText = "Write a Feedback (Ctrl+F)";
            this.btnFeedback.Click += new System.EventHandler(this.btnFeedback_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColor = System.Drawing.SystemColors.Control;
            this.btnUpdate.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnUpdate.Image = ((System.Drawing.Image)(resources.GetObject("btnUpdate.Image")));
            this.btnUpdate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUpdate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpdate.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(115, 20);
            this.btnUpdate.Text = "Update";
            this.btnUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUpdate.ToolTipText = "Update (F2)";
            this.btnUpdate.Visible = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // tray
            // 
            this.tray.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.tray.BalloonTipTitle = "Calritor WaveForms";
            this.tray.ContextMenuStrip = this.mnuTary;
            this.tray.Text = "Calritor WaveForms";
            this.tray.Visible = true;
            this.tray.Click += new System.EventHandler(this.tray_Click);
            this.tray.DoubleClick += new System.EventHandler(this.tray_DoubleClick);
            // 
            // mnuTary
            // 
            this.mnuTary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayTitle,
            this.mnuTrayCon,
            this.toolStripSeparator7,
            this.toolStripSeparator8,
            this.mnuTrayMore,
            this.toolStripMenuItem1,
            this.mnuTrayHelp,
            this.mnuTrayExit});
            this.mnuTary.Name = "mnuTary";
            this.mnuTary.Size = new System.Drawing.Size(181, 132);
            this.mnuTary.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuTary_ItemClicked);
            // 
            // mnuTrayTitle
            // 
            this.mnuTrayTitle.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayOpen,
            this.mnuTraySave,
            this.toolStripMenuItem4,
            this.mnuTrayDevice,
            this.mnuTrayDeviceSettings,
            this.toolStripMenuItem6,
            this.toolStripSeparator6,
            this.mnuTrayOptions});
            this.mnuTrayTitle.Name = "mnuTrayTitle";
            this.mnuTrayTitle.Size = new System.Drawing.Size(180, 22);
            this.mnuTrayTitle.Text = "Calritor WaveForms";
            // 
            // mnuTrayOpen
            // 
            this.mnuTrayOpen.Name = "mnuTrayOpen";
            this.mnuTrayOpen.Size = new System.Drawing.Size(167, 22);
            this.mnuTrayOpen.Text = "Open Workspace";
            this.mnuTrayOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // mnuTraySave
            // 
            this.mnuTraySave.Name = "mnuTraySave";
            this.mnuTraySave.Size = new System.Drawing.Size(167, 22);
            this.mnuTraySave.Text = "Save Workspace";
            this.mnuTraySave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(164, 6);
            // 
            // mnuTrayDevice
            // 
            this.mnuTrayDevice.Name = "mnuTrayDevice";
            this.mnuTrayDevice.Size = new System.Drawing.Size(167, 22);
            this.mnuTrayDevice.Text = "Device Manager";
            this.mnuTrayDevice.Click += new System.EventHandler(this.mnuDevice_Click);
            // 
            // mnuTrayDeviceSettings
            // 
            this.mnuTrayDeviceSettings.Name = "mnuTrayDeviceSettings";
            this.mnuTrayDeviceSettings.Size = new System.Drawing.Size(167, 22);
            this.mnuTrayDeviceSettings.Text = "Device Settings";
            this.mnuTrayDeviceSettings.Click += new System.EventHandler(this.mnuDeviceSettings_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(167, 22);
            this.toolStripMenuItem6.Text = "Trigger Board ON";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.btnTrigPC_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(164, 6);
            // 
            // mnuTrayOptions
            // 
            this.mnuTrayOptions.Name = "mnuTrayOptions";
            this.mnuTrayOptions.Size = new System.Drawing.Size(167, 22);
            this.mnuTrayOptions.Text = "Options";
            this.mnuTrayOptions.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // mnuTrayCon
            // 
            this.mnuTrayCon.Enabled = false;
            this.mnuTrayCon.Name = "mnuTrayCon";
            this.mnuTrayCon.Size = new System.Drawing.Size(180, 22);
            this.mnuTrayCon.Text = "Connected to:";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(177, 6);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(177, 6);
            // 
            // mnuTrayMore
            // 
            this.mnuTrayMore.Name = "mnuTrayMore";
            this.mnuTrayMore.Size = new System.Drawing.Size(180, 22);
            this.mnuTrayMore.Text = "More Instruments";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(177, 6);
            // 
            // mnuTrayHelp
            // 
            this.mnuTrayHelp.Name = "mnuTrayHelp";
            this.mnuTrayHelp.Size = new System.Drawing.Size(180, 22);
            this.mnuTrayHelp.Text = "Help";
            this.mnuTrayHelp.Click += new System.EventHandler(this.mnuHelpHelp_Click);
            // 
            // mnuTrayExit
            // 
            this.mnuTrayExit.Name = "mnuTrayExit";
            this.mnuTrayExit.Size = new System.Drawing.Size(180, 22);
            this.mnuTrayExit.Text = "Exit";
            // 
            // dlgOpen
            // 
            this.dlgOpen.Filter = "WaveForms Workspace (*.dwfwork)|*.dwfwork*;.diwork;*.dinstprj";
            this.dlgOpen.Title = "Open WaveForms Workspace";
            // 
            // dlgSave
            // 
            this.dlgSave.DefaultExt = "dwfwork";
            this.dlgSave.Filter = "WaveForms Workspace Standard (*.dwfwork)|*.dwfwork|WaveForms Workspace Reduced Si" +
    "ze (*.dwfwork)|*.dwfwork|WaveForms Workspace Minimal Size (*.dwfwork)|*.dwfwork";
            this.dlgSave.OverwritePrompt = false;
            this.dlgSave.Title = "Save WaveForms Workspace";
            this.dlgSave.FileOk += new System.ComponentModel.CancelEventHandler(this.dlgSave_FileOk);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 23);
            // 
            // tmrStatus
            // 
            this.tmrStatus.Interval = 1000;
            this.tmrStatus.Tick += new System.EventHandler(this.tmrStatus_Tick);
            // 
            // tipSysEn
            // 
            this.tipSysEn.IsBalloon = true;
            this.tipSysEn.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.tipSysEn.ToolTipTitle = "Info";
            // 
            // tsStatus
            // 
            this.tsStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSts,
            this.pbar});
            this.tsStatus.Location = new System.Drawing.Point(0, 278);
            this.tsStatus.Name = "tsStatus";
            this.tsStatus.ShowItemToolTips = true;
            this.tsStatus.Size = new System.Drawing.Size(353, 22);
            this.tsStatus.SizingGrip = false;
            this.tsStatus.TabIndex = 3;
            this.tsStatus.Text = "statusStrip1";
            // 
            // lblSts
            // 
            this.lblSts.AutoToolTip = true;
            this.lblSts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblSts.Name = "lblSts";
            this.lblSts.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblSts.Size = new System.Drawing.Size(338, 17);
            this.lblSts.Spring = true;
            this.lblSts.Text = "Not Connected";
            this.lblSts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbar
            // 
            this.pbar.Name = "pbar";
            this.pbar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.pbar.Size = new System.Drawing.Size(100, 19);
            this.pbar.ToolTipText = "Downloading...";
            this.pbar.Visible = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.Controls.Add(this.tsDigitalLbl, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.tsAnalogLbl, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tsAnalog, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.tsDigital, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.pnlTools, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.tsMore, 1, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(353, 278);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // tsDigitalLbl
            // 
            this.tsDigitalLbl.BackColor = System.Drawing.Color.Transparent;
            this.tsDigitalLbl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsDigitalLbl.BackgroundImage")));
            this.tsDigitalLbl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsDigitalLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsDigitalLbl.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsDigitalLbl.ImageScalingSize = new System.Drawing.Size(70, 24);
            this.tsDigitalLbl.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblDigital});
            this.tsDigitalLbl.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tsDigitalLbl.Location = new System.Drawing.Point(119, 6);
            this.tsDigitalLbl.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.tsDigitalLbl.Name = "tsDigitalLbl";
            this.tsDigitalLbl.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.tsDigitalLbl.Size = new System.Drawing.Size(102, 31);
            this.tsDigitalLbl.TabIndex = 4;
            this.tsDigitalLbl.Text = "toolStrip1";
            // 
            // lblDigital
            // 
            this.lblDigital.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblDigital.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDigital.ForeColor = System.Drawing.Color.Black;
            this.lblDigital.Margin = new System.Windows.Forms.Padding(17, 2, 17, 2);
            this.lblDigital.Name = "lblDigital";
            this.lblDigital.Size = new System.Drawing.Size(66, 25);
            this.lblDigital.Tag = " ";
            this.lblDigital.Text = "Digital";
            this.lblDigital.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsAnalog
            // 
            this.tsAnalog.BackColor = System.Drawing.Color.Transparent;
            this.tsAnalog.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsAnalog.BackgroundImage")));
            this.tsAnalog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsAnalog.CanOverflow = false;
            this.tsAnalog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsAnalog.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsAnalog.ImageScalingSize = new System.Drawing.Size(73, 51);
            this.tsAnalog.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.tsAnalog.Location = new System.Drawing.Point(8, 43);
            this.tsAnalog.Margin = new System.Windows.Forms.Padding(3);
            this.tsAnalog.MinimumSize = new System.Drawing.Size(20, 40);
            this.tsAnalog.Name = "tsAnalog";
            this.tsAnalog.Size = new System.Drawing.Size(105, 190);
            this.tsAnalog.TabIndex = 6;
            this.tsAnalog.Text = "toolStrip1";
            // 
            // tsDigital
            // 
            this.tsDigital.BackColor = System.Drawing.Color.Transparent;
            this.tsDigital.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsDigital.BackgroundImage")));
            this.tsDigital.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsDigital.CanOverflow = false;
            this.tsDigital.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsDigital.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsDigital.ImageScalingSize = new System.Drawing.Size(73, 51);
            this.tsDigital.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.tsDigital.Location = new System.Drawing.Point(119, 43);
            this.tsDigital.Margin = new System.Windows.Forms.Padding(3);
            this.tsDigital.MinimumSize = new System.Drawing.Size(20, 40);
            this.tsDigital.Name = "tsDigital";
            this.tsDigital.Size = new System.Drawing.Size(102, 190);
            this.tsDigital.TabIndex = 7;
            this.tsDigital.Text = "toolStrip2";
            // 
            // pnlTools
            // 
            this.pnlTools.Controls.Add(this.tsSys);
            this.pnlTools.Controls.Add(this.tsTools);
            this.pnlTools.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTools.Location = new System.Drawing.Point(235, 43);
            this.pnlTools.Name = "pnlTools";
            this.pnlTools.Padding = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.tableLayoutPanel1.SetRowSpan(this.pnlTools, 2);
            this.pnlTools.Size = new System.Drawing.Size(125, 232);
            this.pnlTools.TabIndex = 8;
            // 
            // tsSys
            // 
            this.tsSys.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tsSys.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsSys.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSys,
            this.btnSys});
            this.tsSys.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tsSys.Location = new System.Drawing.Point(0, 201);
            this.tsSys.Name = "tsSys";
            this.tsSys.Size = new System.Drawing.Size(125, 25);
            this.tsSys.TabIndex = 3;
            this.tsSys.Text = "toolStrip1";
            // 
            // lblSys
            // 
            this.lblSys.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblSys.AutoSize = false;
            this.lblSys.Name = "lblSys";
            this.lblSys.Size = new System.Drawing.Size(123, 15);
            this.lblSys.Text = "System Monitor";
            this.lblSys.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblSys.Visible = false;
            // 
            // btnSys
            // 
            this.btnSys.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSys.Image = ((System.Drawing.Image)(resources.GetObject("btnSys.Image")));
            this.btnSys.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.btnSys.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSys.Name = "btnSys";
            this.btnSys.Size = new System.Drawing.Size(123, 20);
            this.btnSys.Text = "System";
            this.btnSys.Visible = false;
            this.btnSys.Click += new System.EventHandler(this.btnSys_Click);
            // 
            // tsMore
            // 
            this.tsMore.BackColor = System.Drawing.Color.Transparent;
            this.tsMore.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsMore.BackgroundImage")));
            this.tsMore.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsMore.CanOverflow = false;
            this.tableLayoutPanel1.SetColumnSpan(this.tsMore, 2);
            this.tsMore.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsMore.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMore.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.tsMore.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMore});
            this.tsMore.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tsMore.Location = new System.Drawing.Point(8, 242);
            this.tsMore.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.tsMore.Name = "tsMore";
            this.tsMore.Size = new System.Drawing.Size(213, 33);
            this.tsMore.TabIndex = 5;
            this.tsMore.Text = "toolStrip1";
            // 
            // btnMore
            // 
            this.btnMore.BackColor = System.Drawing.Color.Transparent;
            this.btnMore.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.btnMore.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMore.Margin = new System.Windows.Forms.Padding(16, 4, 16, 4);
            this.btnMore.Name = "btnMore";
            this.btnMore.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnMore.Size = new System.Drawing.Size(179, 23);
            this.btnMore.Text = "More Instruments";
            // 
            // mnuStrip
            // 
            this.mnuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.mnuInstruments,
            this.toolToolStripMenuItem,
            this.mnuWindow,
            this.helpToolStripMenuItem});
            this.mnuStrip.Location = new System.Drawing.Point(0, 0);
            this.mnuStrip.Name = "mnuStrip";
            this.mnuStrip.Size = new System.Drawing.Size(353, 24);
            this.mnuStrip.TabIndex = 6;
            this.mnuStrip.Text = "menuStrip1";
            this.mnuStrip.Visible = false;
            this.mnuStrip.Leave += new System.EventHandler(this.mnuStrip_Leave);
            this.mnuStrip.Enter += new System.EventHandler(this.mnuStrip_Enter);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileOpen,
            this.mnuFileSave,
            this.toolStripMenuItem3,
            this.mnuExit});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Alt)));
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control)));
            this.mnuFileOpen.Size = new System.Drawing.Size(207, 22);
            this.mnuFileOpen.Text = "&Open Workspace";
            this.mnuFileOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control)));
            this.mnuFileSave.Size = new System.Drawing.Size(207, 22);
            this.mnuFileSave.Text = "&Save Workspace";
            this.mnuFileSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(204, 6);
            // 
            // mnuExit
            // 
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.ShortcutKeyDisplayString = "Alt+F4";
            this.mnuExit.Size = new System.Drawing.Size(207, 22);
            this.mnuExit.Text = "E&xit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // mnuInstruments
            // 
            this.mnuInstruments.Name = "mnuInstruments";
            this.mnuInstruments.Size = new System.Drawing.Size(82, 20);
            this.mnuInstruments.Text = "&Instruments";
            // 
            // toolToolStripMenuItem
            // 
            this.toolToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDevice,
            this.mnuDeviceSettings,
            this.toolStripMenuItem7,
            this.toolStripSeparator4,
            this.mnuOptions,
            this.mnuFeedback,
            this.chkShowToolbar});
            this.toolToolStripMenuItem.Name = "toolToolStripMenuItem";
            this.toolToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolToolStripMenuItem.Text = "&Tools";
            // 
            // mnuDevice
            // 
            this.mnuDevice.Name = "mnuDevice";
            this.mnuDevice.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.M | System.Windows.Forms.Keys.Control)));
            this.mnuDevice.Size = new System.Drawing.Size(208, 22);
            this.mnuDevice.Text = "Device &Manager";
            this.mnuDevice.Click += new System.EventHandler(this.mnuDevice_Click);
            // 
            // mnuDeviceSettings
            // 
            this.mnuDeviceSettings.Name = "mnuDeviceSettings";
            this.mnuDeviceSettings.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.D | System.Windows.Forms.Keys.Control)));
            this.mnuDeviceSettings.Size = new System.Drawing.Size(208, 22);
            this.mnuDeviceSettings.Text = "&Device Settings";
            this.mnuDeviceSettings.Click += new System.EventHandler(this.mnuDeviceSettings_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Control)));
            this.toolStripMenuItem7.Size = new System.Drawing.Size(208, 22);
            this.toolStripMenuItem7.Text = "T&rigger Board ON";
            this.toolStripMenuItem7.Click += new System.EventHandler(this.btnTrigPC_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuOptions
            // 
            this.mnuOptions.Name = "mnuOptions";
            this.mnuOptions.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)));
            this.mnuOptions.Size = new System.Drawing.Size(208, 22);
            this.mnuOptions.Text = "O&ptions";
            this.mnuOptions.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // mnuFeedback
            // 
            this.mnuFeedback.Name = "mnuFeedback";
            this.mnuFeedback.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control)));
            this.mnuFeedback.Size = new System.Drawing.Size(208, 22);
            this.mnuFeedback.Text = "Write &Feedback";
            this.mnuFeedback.Click += new System.EventHandler(this.btnFeedback_Click);
            // 
            // chkShowToolbar
            // 
            this.chkShowToolbar.Checked = true;
            this.chkShowToolbar.CheckOnClick = true;
            this.chkShowToolbar.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowToolbar.Name = "chkShowToolbar";
            this.chkShowToolbar.Size = new System.Drawing.Size(208, 22);
            this.chkShowToolbar.Text = "Show &Toolbar";
            this.chkShowToolbar.CheckedChanged += new System.EventHandler(this.chkShowToolbar_CheckedChanged);
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(63, 20);
            this.mnuWindow.Text = "&Window";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpHelp,
            this.toolStripSeparator5,
            this.mnuHelpBrowse,
            this.mnuHelpDigi,
            this.toolStripMenuItem2,
            this.mnuHelpAbout,
            this.mnuCheckUpdates,
            this.mnuCheckBeta});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // mnuHelpHelp
            // 
            this.mnuHelpHelp.Name = "mnuHelpHelp";
            this.mnuHelpHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.mnuHelpHelp.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpHelp.Text = "Show &Help";
            this.mnuHelpHelp.Click += new System.EventHandler(this.mnuHelpHelp_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(245, 6);
            // 
            // mnuHelpBrowse
            // 
            this.mnuHelpBrowse.Name = "mnuHelpBrowse";
            this.mnuHelpBrowse.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpBrowse.Text = "&Open Help in Browser";
            this.mnuHelpBrowse.Click += new System.EventHandler(this.mnuHelpBrowse_Click);
            // 
            // mnuHelpDigi
            // 
            this.mnuHelpDigi.Name = "mnuHelpDigi";
            this.mnuHelpDigi.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpDigi.Text = "&Go to Home Page";
            this.mnuHelpDigi.Click += new System.EventHandler(this.mnuHelpDigi_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(245, 6);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpAbout.Text = "&About";
            this.mnuHelpAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // mnuCheckUpdates
            // 
            this.mnuCheckUpdates.Name = "mnuCheckUpdates";
            this.mnuCheckUpdates.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.mnuCheckUpdates.Size = new System.Drawing.Size(248, 22);
            this.mnuCheckUpdates.Text = "Check for &Updates";
            this.mnuCheckUpdates.Click += new System.EventHandler(this.mnuCheckUpdates_Click);
            // 
            // mnuCheckBeta
            // 
            this.mnuCheckBeta.Name = "mnuCheckBeta";
            this.mnuCheckBeta.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F2 | System.Windows.Forms.Keys.Shift)));
            this.mnuCheckBeta.Size = new System.Drawing.Size(248, 22);
            this.mnuCheckBeta.Text = "Check for Beta Updates";
            this.mnuCheckBeta.Click += new System.EventHandler(this.mnuCheckBeta_Click);
            // 
            // wc
            // 
            this.wc.BaseAddress = "";
            this.wc.CachePolicy = null;
            this.wc.Credentials = null;
            this.wc.Encoding = ((System.Text.Encoding)(resources.GetObject("wc.Encoding")));
            this.wc.Headers = ((System.Net.WebHeaderCollection)(resources.GetObject("wc.Headers")));
            this.wc.QueryString = ((System.Collections.Specialized.NameValueCollection)(resources.GetObject("wc.QueryString")));
            this.wc.UseDefaultCredentials = false;
            this.wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(this.wc_DownloadFileCompleted);
            this.wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(this.wc_DownloadProgressChanged);
            // 
            // workUpdate
            // 
            this.workUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.workUpdate_DoWork);
            this.workUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.workUpdate_RunWorkerCompleted);
            // 
            // FrmMain2
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(353, 300);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.tsStatus);
            this.Controls.Add(this.mnuStrip);
            this.KeyPreview = true;
            this.MainMenuStrip = this.mnuStrip;
            this.MaximizeBox = false;
            this.Name = "FrmMain2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Calritor WaveForms";
            this.Shown += new System.EventHandler(this.FrmMain2_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FrmMain2_DragDrop);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FrmMain2_KeyUp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain2_FormClosing);
            this.Resize += new System.EventHandler(this.FrmMain2_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmMain2_KeyDown);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.FrmMain2_DragOver);
            this.tsAnalogLbl.ResumeLayout(false);
            this.tsAnalogLbl.PerformLayout();
            this.tsTools.ResumeLayout(false);
            this.tsTools.PerformLayout();
            this.mnuTary.ResumeLayout(false);
            this.tsStatus.ResumeLayout(false);
            this.tsStatus.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tsDigitalLbl.ResumeLayout(false);
            this.tsDigitalLbl.PerformLayout();
            this.pnlTools.ResumeLayout(false);
            this.pnlTools.PerformLayout();
            this.tsSys.ResumeLayout(false);
            this.tsSys.PerformLayout();
            this.tsMore.ResumeLayout(false);
            this.tsMore.PerformLayout();
            this.mnuStrip.ResumeLayout(false);
            this.mnuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void tray_DoubleClick(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Adds spaces to the right until the length reaches l. A string already that long or
        /// longer comes back unchanged, for example ("ab", 4) gives "ab  " and ("abcde", 4) gives
        /// "abcde". A null sz throws on sz.Length.
        /// </summary>
        private string TextPad(string sz, int l)
        {
            while (sz.Length < l) sz += " ";
            return sz;
        }


        /// <summary>
        /// Keeps the " (NO LIMITS)" suffix in step with Utils.AttilaTheHun and copies the result to
        /// the tray tooltip and the tray title item. The EndsWith checks make repeated calls change
        /// nothing once the state matches. Replace removes every occurrence of the suffix text, not
        /// only the one at the end.
        /// </summary>
        private void UpdateTitle()
        {
            if (Utils.AttilaTheHun)
            {
                if (!Text.EndsWith(" (NO LIMITS)"))
                {
                    Text = Text + " (NO LIMITS)";
                    tray.Text = Text;
                    mnuTrayTitle.Text = Text;
                }
            }
            else
            {
                if (Text.EndsWith(" (NO LIMITS)"))
                {
                    Text = Text.Replace(" (NO LIMITS)", "");
                    tray.Text = Text;
                    mnuTrayTitle.Text = Text;
                }
            }
        }

        private void mnuHelpDigi_Click(object sender, EventArgs e)
        {
            Utils.GoToHomePage();
        }

        private void mnuCheckBeta_Click(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Download progress and completion events of this client are wired in InitializeComponent
		/// to wc_DownloadProgressChanged and wc_DownloadFileCompleted.
		/// </summary>
		WebClient wc;
        String szCrashMe="";
        String szUpdateFile="", szUpdateLink="";
        int cbUpdateSize = 0;
        string szUpdateWhatsNew = "";

        bool fAlt = false;


        /// <summary>
        /// Passes the dialog's CancelEventArgs to Utils.dlgSaveFileOk, so that helper can set
        /// Cancel and keep the dialog open. Because OverwritePrompt is off, the dialog itself asks
        /// nothing before an existing file is chosen.
        /// </summary>
        private void dlgSave_FileOk(object sender, CancelEventArgs e)
        {
            Utils.dlgSaveFileOk(sender, e);
        }

        private void mnuStrip_Enter(object sender, EventArgs e)
        {
        }

        private void mnuStrip_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On the disposing path, base.Dispose(true) sits in finally so the form is still disposed
        /// if DisposeManaged throws. The finalizer path skips DisposeManaged and calls only
        /// base.Dispose(false).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManaged();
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

        long startdownload = 0;

        private FrmSelectTriggers frmDeviceSettings;

        /// <summary>
        /// tray, mnuTary, tmrStatus and tipSysEn are created with this container in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripMenuItem mnu;
        private System.Windows.Forms.NotifyIcon tray;
        private System.Windows.Forms.ContextMenuStrip mnuTary;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayTitle;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayExit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.OpenFileDialog dlgOpen;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.Timer tmrStatus;
        private System.Windows.Forms.ToolTip tipSysEn;
        private System.Windows.Forms.StatusStrip tsStatus;
        private System.Windows.Forms.ToolStripStatusLabel lblSts;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.MenuStrip mnuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuFileOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuFileSave;
        private System.Windows.Forms.ToolStripMenuItem toolToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuDevice;
        private System.Windows.Forms.ToolStripMenuItem mnuOptions;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpBrowse;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpDigi;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
        private System.Windows.Forms.ToolStripMenuItem mnuInstruments;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mnuExit;
        private System.Windows.Forms.ToolStrip tsDigitalLbl;
        private System.Windows.Forms.ToolStripLabel lblDigital;
        private System.ComponentModel.BackgroundWorker workUpdate;
        private System.Windows.Forms.ToolStripButton btnUpdate;
        private System.Windows.Forms.ToolStripProgressBar pbar;
        private System.Windows.Forms.ToolStripMenuItem mnuCheckUpdates;
        private System.Windows.Forms.ToolStripButton btnFeedback;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayCon;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuTraySave;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayDevice;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayOptions;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuDeviceSettings;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayDeviceSettings;
        private System.Windows.Forms.ToolStripDropDownButton btnDevice;
        private System.Windows.Forms.ToolStripMenuItem btnDeviceManager;
        private System.Windows.Forms.ToolStripMenuItem btnDeviceSettings;
        private System.Windows.Forms.ToolStripMenuItem mnuFeedback;
        private System.Windows.Forms.ToolStripMenuItem chkShowToolbar;
        private System.Windows.Forms.ToolStripMenuItem btnTrigPC;
        private System.Windows.Forms.ToolStripDropDownButton btnOpenSave;
        private System.Windows.Forms.ToolStripMenuItem btnOpen;
        private System.Windows.Forms.ToolStripMenuItem btnSave;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem mnuCheckBeta;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayMore;
        private System.Windows.Forms.ToolStripMenuItem mnuWindow;
        private System.Windows.Forms.ToolStrip tsMore;
        private System.Windows.Forms.ToolStripDropDownButton btnMore;
        private System.Windows.Forms.ToolStrip tsAnalog;
        private System.Windows.Forms.ToolStrip tsDigital;
        private System.Windows.Forms.Panel pnlTools;
        private System.Windows.Forms.ToolStrip tsSys;
        private System.Windows.Forms.ToolStripButton btnSys;
        private System.Windows.Forms.ToolStripLabel lblSys;
        private System.Windows.Forms.SaveFileDialog dlgSave;
        private System.Windows.Forms.ToolStrip tsAnalogLbl;
        private System.Windows.Forms.ToolStripLabel lblAnalog;
        private System.Windows.Forms.ToolStrip tsTools;
        private System.Windows.Forms.ToolStripButton btnSettings;
        private System.Windows.Forms.ToolStripButton btnHelp;
    }
}
