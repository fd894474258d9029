/*
 * Opens a zoom window on one indexed sub-view of an analyzer. The constructor builds its own
 * UCAnaMags that shares the parent's controller, but with a new OODigView over the parent's
 * channels at idx. It docks a main plot plus event and data panels, adds an entry to the shared
 * window menu, and creates the FrmAnaSelect overlay that links the parent plot to this zoom.
 * Settings live under the suffix ".zoom" plus the view index and cover the view's left and width
 * and the window placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmAnaZoom : Form
    {
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuWindow;
        private ToolStripMenuItem mnuData;
        private ToolStripMenuItem mnuEvents;
        private ToolStripMenuItem toolStripMenuItem1;
        private System.ComponentModel.Container components;

        public UCAnaMags mags0;
        public UCDockManager ucdock;
        public UCAnaMags mags;
        public ToolStripMenuItem mnuW;
        public ToolStripMenuItem mnu;
        public UCDigToolbar tsToolbar;
        public FormWindowState fWindowState;
        public FrmAnaSelect frmSelect;

        public FrmAnaZoom (UCAnaMags mags0, int idx):base()
        {
            try
            {
                this.mags0 = mags0;

                InitializeComponent();
                Stick.Add(this);
                Utils.Helper.Add(this, (ToolStripLabel)null, mags0.frm);

                mags = new UCAnaMags(this);
                mags.ctrl = mags0.ctrl;
                mags.view = new OODigView(mags0.view.channels, idx);

                Icon = Utils.imgList.DigiIcon;
                // With index 2 the form is named "Zoom2" and titled "<parent title> - Zoom2".
                Name = "Zoom"+mags.view.Index;
                mnuW = new System.Windows.Forms.ToolStripMenuItem(Name);
                mnuW.Name = Name;
                Text = mags0.frm.Text + " - " + Name;

                // The Window menu uses the shared OOControl.ctxWindows, so every window lists its
                // entries in one place.
                mnuWindow.DropDown = OOControl.ctxWindows;
                // This item, under the zoom's name, goes into the shared list; its "Zoom Window"
                // child calls OnWindowMnuClick.
                mnuW = new System.Windows.Forms.ToolStripMenuItem(Name);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new System.Windows.Forms.ToolStripMenuItem("Zoom Window", null, new EventHandler(OnWindowMnuClick));
                mnuW.DropDownItems.Add(mnu);

                ucdock = new UCDockManager(this, false);
                Controls.Add(ucdock);
                ucdock.BringToFront();
                mags.plotMain = new UCAnaDoc(mags.ctrl, mags.view);
                ucdock.Add(mags.plotMain, DockStyle.Fill);
                // The events and data panels take mnuW as their window-menu parent and the form's
                // own Events and Data menu items as their toggles.
                mags.magEvents = new UCAnaMagEvents(mags.ctrl, mags.view, ucdock, mnuW, null, mnuEvents);
                mags.magData = new UCAnaMagData(mags.ctrl, mags.view, ucdock, mnuW, null, mnuData);
                mnuData.Image = Utils.imgList["data"];
                mnuEvents.Image = Utils.imgList["events"];

                // The overlay is created only after mags.view and mags.ctrl are set, because its
                // constructor subscribes to their events.
                frmSelect = new FrmAnaSelect(mags0, mags);

                mags.view.EventActive += new SimpleEventObject(OnEventActive);
                Utils.Helper.frmHelp = null;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuWindow,
            this.toolStripMenuItem1,
            this.mnuData,
            this.mnuEvents});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(784, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.Resize += new System.EventHandler(this.menuStrip1_Resize);
            // 
            // mnuWindow
            // 
            this.mnuWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(63, 20);
            this.mnuWindow.Text = "&Window";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItem1.Enabled = false;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(22, 20);
            this.toolStripMenuItem1.Text = "|";
            // 
            // mnuData
            // 
            this.mnuData.Name = "mnuData";
            this.mnuData.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuData.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuData.Size = new System.Drawing.Size(43, 20);
            this.mnuData.Text = "&Data";
            // 
            // mnuEvents
            // 
            this.mnuEvents.Name = "mnuEvents";
            this.mnuEvents.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuEvents.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.mnuEvents.Size = new System.Drawing.Size(53, 20);
            this.mnuEvents.Text = "&Events";
            // 
            // FrmAnaZoom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 362);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmAnaZoom";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Analyzer Zoom";
            this.Shown += new System.EventHandler(this.FrmAnaZoom_Shown);
            this.Activated += new System.EventHandler(this.FrmAnaZoom_Activated);
            this.Resize += new System.EventHandler(this.FrmAnaZoom_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // With szKey "app" and index 1, values go under "app.zoom1", for example
            // "app.zoom1.left".
            szKey += ".zoom" + mags.view.Index;
            mags.SaveSettings(cfg, szKey);
            cfg.Set(szKey + ".left", mags.view.Left);
            cfg.Set(szKey + ".width", mags.view.Width);
            Utils.SaveConfigWindow(this, cfg, szKey);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            szKey += ".zoom" + mags.view.Index; 
            mags.LoadSettings(cfg, szKey);
            // The default left is 0.2 × index − 0.1 with width 0.1: index 1 starts at 0.1 and
            // index 3 at 0.5, so default zooms sit 0.2 apart without overlapping.
            mags.view.LeftWidth(cfg.Get(szKey + ".left", 0.2 * mags.view.Index - 0.1), cfg.Get(szKey + ".width", 0.1));
            // The default window size is 600×400 scaled by Utils.pdpi; a factor of 1.5 gives
            // 900×600.
            Size s = new Size((int)(Utils.pdpi * 600), (int)(Utils.pdpi * 400));
            Utils.LoadConfigWindow(this, cfg, szKey, s);
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes the base disposal run even if ReleaseResources throws.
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
