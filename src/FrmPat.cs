/*
 * Builds the patterns window around one OOPatCtrl model. An OODigView over the model's channels
 * feeds a UCDigDoc held by a dock manager, and a UCPatTrigger sits beside it in the centre panel.
 * The model's status event updates the status bar text. Settings are loaded at the end of
 * construction and saved when the window closes. Dispose unhooks the event before tearing down the
 * panels, the model and the shared Window menu entry, in that order.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The patterns window, built like FrmOsc2 and FrmPwr: it owns the model OOPatCtrl(this,
    /// null), the run and trigger panel UCPatTrigger above, and the document UCDigDoc in pattern
    /// mode (signals, their patterns and the preview with UCPatPreview) in a dock manager.
    /// </summary>
    public partial class FrmPat : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuWindow;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private Panel pnlCenter;

        public OOPatCtrl ctrl;
        public OODigView view;
        public UCDigDoc doc;
        public UCPatTrigger ucTrigger;
        private UCDockManager ucDockManager;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        private SimpleEvent pEventStatus;

        public FrmPat(string szPre, string szText)
        {
            // If construction throws, the finally block disposes the partly built form and the
            // exception still reaches the caller.
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // The Window menu shows the shared OOControl.ctxWindows. This window adds its own
                // submenu there, whose "Main Window" item brings it forward; Dispose removes that
                // submenu again.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuHelp = new MenuHelp(this, helpHover, "pat");
                menuStrip1.Items.Add(mnuHelp);
                // frmHelp points at this window while the controls are built and is reset to null
                // once the settings are loaded.
                Utils.Helper.frmHelp = this;

                ctrl = new OOPatCtrl(this, null);
                view = new OODigView(ctrl.Channels, 0);
                doc = new UCDigDoc(ctrl, null, null, view);
                ucDockManager = new UCDockManager(this, false);
                pnlCenter.Controls.Add(ucDockManager);
                ucDockManager.Add(doc, DockStyle.Fill);
                ucTrigger = new UCPatTrigger(ctrl);
                pnlCenter.Controls.Add(ucTrigger);

                // The delegate is kept in a field so Dispose can unsubscribe the same instance.
                pEventStatus = new SimpleEvent(OnEventStatus);
                ctrl.EventStatus += pEventStatus;

                LoadSettings(Utils.cfgLast, "pat");
                // Called once so the status bar shows the current state before the first event
                // arrives.
                OnEventStatus();
                Utils.Helper.frmHelp = null;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.lblSts = new System.Windows.Forms.ToolStripStatusLabel();
            this.pnlCenter = new System.Windows.Forms.Panel();
            this.menuStrip1.SuspendLayout();
            this.stsStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuWindow});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(900, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "&File";
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Text = "&Close";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "Window";
            this.mnuWindow.Text = "&Window";
            // 
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSts});
            this.stsStrip.Location = new System.Drawing.Point(0, 578);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(900, 22);
            this.stsStrip.TabIndex = 3;
            // 
            // lblSts
            // 
            this.lblSts.Name = "lblSts";
            this.lblSts.Spring = true;
            this.lblSts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlCenter
            // 
            this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCenter.Location = new System.Drawing.Point(0, 24);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(900, 554);
            this.pnlCenter.TabIndex = 2;
            // 
            // FrmPat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmPat";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmPat_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmPat_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The status bar shows the generator's state.
        /// </summary>
        private void OnEventStatus()
        {
            helpHover.Status = ctrl.State.Text;
        }

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // A minimized window is restored first; otherwise Show and Activate would leave it
            // minimized.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Show();
            Activate();
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmPat_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Settings are saved on every close, but only while the model still exists.
            if (ctrl != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "pat");
        }

        private void FrmPat_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Saves the window placement, the model, the document and the dock layout, all under
            // the same key.
            Utils.SaveConfigWindow(this, cfg, szKey);
            ctrl.SaveSettings(cfg, szKey);
            doc.SaveSettings(cfg, szKey);
            ucDockManager.SaveSettings(cfg, szKey);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // apsub is the settings object that WhichSettings picks for the window placement, dock
            // layout and splitter; the model always reads its settings from cfg.
            AppSettings apsub = Utils.WhichSettings(cfg, "pat.load.location", true);
            // The default size of 900×600 is scaled by pdpi; a pdpi of 1.5 gives 1350×900.
            Size sz = new Size((int)(Utils.pdpi * 900), (int)(Utils.pdpi * 600));
            Utils.LoadConfigWindow(this, apsub, szKey, sz);
            ctrl.LoadSettings(cfg, szKey);
            ucDockManager.LoadSettings(apsub, szKey);
            // the document's splitter is set once the document has the window's size
            if (IsHandleCreated)
                doc.LoadSettings(apsub, szKey);
            else
                Load += delegate { doc.LoadSettings(apsub, szKey); };
        }

        public void SaveSettings(AppSettings cfg)
        {
            // Uses the window's fixed key "pat".
            SaveSettings(cfg, "pat");
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "pat");
        }

        /// <summary>
        /// Detaches from the model, then disposes the panels, the dock manager, the model and the
        /// Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Unsubscribing first means no status event can reach a window that is partly
                    // torn down.
                    if (ctrl != null && pEventStatus != null)
                        ctrl.EventStatus -= pEventStatus;
                    pEventStatus = null;
                    if (ucTrigger != null)
                        ucTrigger.Dispose();
                    ucTrigger = null;
                    if (doc != null)
                        doc.Dispose();
                    doc = null;
                    if (ucDockManager != null)
                        ucDockManager.Dispose();
                    ucDockManager = null;
                    // The panels were disposed just above, so the centre panel's list is emptied
                    // before the model they were built on is disposed.
                    pnlCenter.Controls.Clear();
                    if (ctrl != null)
                        ctrl.Dispose();
                    ctrl = null;
                    if (mnuW != null)
                    {
                        // The submenu is removed from the shared menu before it is disposed, so
                        // that menu holds no disposed item.
                        OOControl.ctxWindows.Items.Remove(mnuW);
                        mnuW.Dispose();
                    }
                    mnuW = null;
                    if (helpHover != null)
                        helpHover.Dispose();
                    helpHover = null;
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // The base class is disposed even when a step above throws.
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
