/*
 * Builds and runs one logic analyzer window around a single OOAnaCtrl model. The constructor
 * creates the model first and then hands it to the zoom helper, the capture bar, the page tabs and
 * the docked views, so they all share one model and one OODigView. The model's status event drives
 * the status bar, and the view bar's Options and Export buttons open the option pages and write a
 * text file. Settings are loaded at the end of construction and saved on closing. Dispose unhooks
 * from the model first and disposes the model only after every control that refers to it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The logic analyzer window, built like FrmOsc2 and FrmAwg: it owns the model
    /// OOAnaCtrl(this, null, idx), the capture bar (UCAnaTrigger), the page tabs (UCAnaPages), the
    /// view bar (UCDigToolbar) and a dock manager holding the signal document (UCAnaDoc) and the
    /// data and events views; UCAnaMags names these for the zoom windows.
    /// </summary>
    public partial class FrmAna : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileNew;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuView;
        private ToolStripMenuItem mnuViewData;
        private ToolStripMenuItem mnuViewEvents;
        private ToolStripMenuItem mnuViewZoom;
        private ToolStripMenuItem mnuWindow;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private Panel pnlCenter;

        // Each window keeps its captures under its own number in the temporary settings.
        private static int cInst;

        public OOAnaCtrl ctrl;
        public UCAnaMags mags;
        public UCAnaTrigger ucTrigger;
        public UCAnaPages ucPages;
        public UCDigToolbar tsToolbar;
        /// <summary>
        /// The visibility handler indexes and counts this collection, and it saves and loads its
        /// own settings under the form's key.
        /// </summary>
        public FrmAnaZooms zooms;
        private UCDockManager ucDockManager;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        /// <summary>
        /// The handler is kept in a field so that Dispose can remove the same delegate that was
        /// added to the model's event.
        /// </summary>
        private SimpleEvent pEventStatus;
        /// <summary>
        /// Holds the last state other than minimized. The resize handler records it, and the Window
        /// menu uses it to restore the window. It starts as Normal.
        /// </summary>
        public FormWindowState fWindowState = FormWindowState.Normal;

        /// <summary>
        /// File &gt; New raises this event with no arguments. If nothing is subscribed, the menu
        /// item does nothing.
        /// </summary>
        public event SimpleEvent EventNew;

        /// <summary>
        /// szPre is put in front of the caption, while szText alone names this window's entry in
        /// the shared Window menu.
        /// </summary>
        public FrmAna(string szPre, string szText)
        {
            // Stays false if any step throws, so the finally block disposes the half-built form
            // before the exception leaves the constructor.
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // The Window menu shows the shared list of windows. This window's entry and its
                // Main Window item are added to that list here and removed again in Dispose.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuHelp = new MenuHelp(this, helpHover, "ana");
                menuStrip1.Items.Add(mnuHelp);
                // The form is set as frmHelp while its parts are created, and it is reset to null
                // after the settings load.
                Utils.Helper.frmHelp = this;

                // cInst++ gives each window its own number: the first window gets 0 and the next
                // gets 1.
                ctrl = new OOAnaCtrl(this, null, cInst++);

                mags = new UCAnaMags(this);
                mags.ctrl = ctrl;
                // The view is built over the model's channels and shared by the document, the data
                // view and the events view created below. Dispose disposes it separately, after
                // the dock manager.
                mags.view = new OODigView(ctrl.Channels, 0);

                ucTrigger = new UCAnaTrigger(ctrl);
                ucPages = new UCAnaPages(ctrl);
                tsToolbar = new UCDigToolbar(true);
                tsToolbar.btnOptions.Click += new EventHandler(btnOptions_Click);
                tsToolbar.btnExport.Click += new EventHandler(btnExport_Click);

                ucDockManager = new UCDockManager(this, false);
                pnlCenter.Controls.Add(ucDockManager);
                // plotMain fills the dock manager. The data and events views each receive the
                // window's menu entry, their own View menu item and their toolbar button.
                mags.plotMain = new UCAnaDoc(ctrl, mags.view);
                ucDockManager.Add(mags.plotMain, DockStyle.Fill);
                mags.magData = new UCAnaMagData(ctrl, mags.view, ucDockManager, mnuW, mnuViewData, tsToolbar.btnData);
                mags.magEvents = new UCAnaMagEvents(ctrl, mags.view, ucDockManager, mnuW, mnuViewEvents, tsToolbar.btnEvents);
                zooms = new FrmAnaZooms(mags, tsToolbar.btnZoom, mnuViewZoom, mnuW);

                // docked top to bottom: menu, view bar, capture bar, pages, document
                this.Controls.Add(ucPages);
                this.Controls.Add(ucTrigger);
                this.Controls.Add(tsToolbar);
                // WinForms docks controls from the end of the collection first. Moving pnlCenter
                // to index 0 makes the Fill panel lay out last and take the space left over.
                // Moving the status and menu strips to the end lets them claim the bottom and top
                // edges before the bars.
                this.Controls.SetChildIndex(pnlCenter, 0);
                this.Controls.SetChildIndex(stsStrip, this.Controls.Count - 1);
                this.Controls.SetChildIndex(menuStrip1, this.Controls.Count - 1);

                pEventStatus = new SimpleEvent(OnEventStatus);
                ctrl.EventStatus += pEventStatus;

                // Settings load only after every part exists, because LoadSettings passes them to
                // the model, the views, the dock manager and the zoom windows. OnEventStatus then
                // shows whatever status the loaded model reports.
                LoadSettings(Utils.cfgLast, "ana");
                OnEventStatus();
                Utils.Helper.frmHelp = null;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    // Only the form itself is disposed here; the override below is not run.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Designer layout at 1000 by 700 pixels. Only File &gt; New and File &gt; Close get Click
        /// handlers here; the View items are handed to other objects in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewZoom = new System.Windows.Forms.ToolStripMenuItem();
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
            this.mnuView,
            this.mnuWindow});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1000, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileNew,
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "&File";
            // 
            // mnuFileNew
            // 
            this.mnuFileNew.Name = "mnuFileNew";
            this.mnuFileNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.mnuFileNew.Text = "&New";
            this.mnuFileNew.Click += new System.EventHandler(this.mnuFileNew_Click);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Text = "&Close";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewData,
            this.mnuViewEvents,
            this.mnuViewZoom});
            this.mnuView.Name = "mnuView";
            this.mnuView.Text = "&View";
            // 
            // mnuViewData
            // 
            this.mnuViewData.Name = "mnuViewData";
            this.mnuViewData.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuViewData.Text = "&Data";
            // 
            // mnuViewEvents
            // 
            this.mnuViewEvents.Name = "mnuViewEvents";
            this.mnuViewEvents.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.mnuViewEvents.Text = "&Events";
            // 
            // mnuViewZoom
            // 
            this.mnuViewZoom.Name = "mnuViewZoom";
            this.mnuViewZoom.Text = "&Zoom";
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
            this.stsStrip.Location = new System.Drawing.Point(0, 678);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(1000, 22);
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
            this.pnlCenter.Size = new System.Drawing.Size(1000, 654);
            this.pnlCenter.TabIndex = 2;
            // 
            // FrmAna
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmAna";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAna_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmAna_FormClosed);
            this.VisibleChanged += new System.EventHandler(this.FrmAna_VisibleChanged);
            this.Resize += new System.EventHandler(this.FrmAna_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The status bar shows the capture's state.
        /// </summary>
        private void OnEventStatus()
        {
            // SzStatus is read each time the model raises EventStatus, and once after the
            // constructor loads the settings.
            helpHover.Status = ctrl.SzStatus;
        }

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // A window that was maximized before minimizing comes back maximized. If fWindowState
            // holds Minimized, Normal is used instead.
            if (WindowState == FormWindowState.Minimized)
                WindowState = fWindowState == FormWindowState.Minimized ? FormWindowState.Normal : fWindowState;
            Show();
            Activate();
        }

        private void mnuFileNew_Click(object sender, EventArgs e)
        {
            if (EventNew != null) EventNew();
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The analyzer's pages of src/Option.cs, one tab each; edits apply at once.
        /// </summary>
        private void btnOptions_Click(object sender, EventArgs e)
        {
            // The five page names pair by position with the five option objects: General with
            // OOAnaAcq, Display with OOAnaDisplay, and the three color pages with the channel
            // color objects. The dialog is modal and is disposed when it closes.
            using (FrmOptions frm = new FrmOptions("Logic - Options", new string[] { "General", "Display", "Colors", "Alternating", "Signals" },
                new object[] { new OOAnaAcq(ctrl), new OOAnaDisplay(ctrl), new OODigColor(ctrl.Channels), new OODigColori(ctrl.Channels), new OODigColors(ctrl.Channels) }))
                frm.ShowDialog(this);
        }

        /// <summary>
        /// Writes the document's samples, a time column and one per signal or bus, as the scope's
        /// export writes a view.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            // ToText with the invariant culture returns null when the document has nothing to
            // export, and that case is reported as a warning.
            OOHeaderData hd = mags.plotMain.ToText(CultureInfo.InvariantCulture);
            if (hd == null)
            {
                Utils.ShowWarning(this, "There is no acquisition data to export.");
                return;
            }
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // The filter comes from the scope's save class. OverwritePrompt is turned off, and
                // the Utils FileOk hook is attached instead.
                dlg.Filter = OOOsc2Save.szDataFilter;
                dlg.DefaultExt = "csv";
                dlg.OverwritePrompt = false;
                dlg.FileOk += Utils.dlgSaveFileOk;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    // Filter index 2 selects tab separators, and any other index selects commas.
                    // Numbers always use the invariant culture, so decimals are written with
                    // periods. A write failure is shown as a warning instead of escaping as an
                    // exception.
                    File.WriteAllText(dlg.FileName, OOOsc2Save.HeaderDataText(hd, true, true, true, dlg.FilterIndex == 2 ? "\t" : ",", CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    Utils.ShowWarning(this, "Failed to save the data." + Environment.NewLine + ex.Message);
                }
            }
        }

        /// <summary>
        /// Ctrl+P opens the options, as the Options button's help says.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The key is checked before the base handler, so the shortcut works whichever child
            // control has focus. Returning true stops further handling.
            if (keyData == (Keys.Control | Keys.P))
            {
                tsToolbar.btnOptions.PerformClick();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void FrmAna_Resize(object sender, EventArgs e)
        {
            // Minimized is never stored here, so fWindowState keeps Normal or Maximized for the
            // Window menu to restore.
            if (WindowState != FormWindowState.Minimized)
                fWindowState = WindowState;
        }

        /// <summary>
        /// The zoom windows follow the main window.
        /// </summary>
        private void FrmAna_VisibleChanged(object sender, EventArgs e)
        {
            // zooms is null until the constructor creates it and again after Dispose clears it.
            // Disposed zoom windows are skipped rather than removed.
            for (int i = 0; zooms != null && i < zooms.Count; i++)
                if (!zooms[i].IsDisposed)
                    zooms[i].Visible = Visible;
        }

        private void FrmAna_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The capture stops and the window's settings are kept for the next start.
            if (ctrl != null)
                ctrl.Stop();
            // When cfgLast is null, nothing is saved.
            if (ctrl != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "ana");
        }

        private void FrmAna_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Writes the window placement, the model, the zoom helper, the dock layout and the
            // zoom windows, all under szKey.
            Utils.SaveConfigWindow(this, cfg, szKey);
            ctrl.SaveSettings(cfg, szKey);
            mags.SaveSettings(cfg, szKey);
            ucDockManager.SaveSettings(cfg, szKey);
            zooms.SaveSettings(cfg, szKey);
        }

        /// <summary>
        /// The last settings may first ask which parts to load (FrmAnaAsk), or load the defaults
        /// instead; a cancelled question keeps the settings the window started with.
        /// </summary>
        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // Only the startup load from the last-session settings under "ana" may ask or switch
            // to the defaults. A call with any other settings object or key loads it as given.
            if (cfg == Utils.cfgLast && szKey == "ana")
            {
                if (Utils.cfgLast.Get("ana.load.ask", false))
                {
                    using (FrmAnaAsk frm = new FrmAnaAsk(Utils.cfgLast))
                    {
                        if (DialogResult.OK != frm.ShowDialog(Utils.MainWindow))
                            return;
                    }
                }
                // cfg is replaced here, so both the model's settings and the location settings
                // chosen below come from the defaults.
                if (Utils.cfgLast.Get("ana.load.default", false))
                    cfg = Utils.cfgDefault;
            }
            // apsub is chosen from cfg and the location option. It supplies the placement, the
            // views, the dock layout and the zoom windows, while the model reads cfg itself.
            AppSettings apsub = Utils.WhichSettings(cfg, "ana.load.location", true);
            // The fallback size scales with pdpi: at 1.5 it is 1500 by 1050.
            Size sz = new Size((int)(Utils.pdpi * 1000), (int)(Utils.pdpi * 700));
            Utils.LoadConfigWindow(this, apsub, szKey, sz);
            ctrl.LoadSettings(cfg, szKey);
            mags.LoadSettings(apsub, szKey);
            ucDockManager.LoadSettings(apsub, szKey);
            zooms.LoadSettings(apsub, szKey);
        }

        /// <summary>
        /// Saves under the fixed key "ana".
        /// </summary>
        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, "ana");
        }

        /// <summary>
        /// Loads under the fixed key "ana", so the startup question and the default switch apply
        /// when cfg is the last-session settings.
        /// </summary>
        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "ana");
        }

        /// <summary>
        /// Detaches from the model, then disposes the zoom windows, the views, the dock manager,
        /// the main view, the bars, the model and the Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (ctrl != null)
                        ctrl.EventStatus -= pEventStatus;
                    if (zooms != null)
                        zooms.Dispose();
                    zooms = null;
                    // The view is read before mags is cleared, because in this class only mags
                    // holds it. It is disposed after the dock manager and the views that draw it.
                    OODigView view = mags != null ? mags.view : null;
                    if (mags != null)
                        mags.Dispose();
                    mags = null;
                    if (ucDockManager != null)
                        ucDockManager.Dispose();
                    ucDockManager = null;
                    if (view != null)
                        view.Dispose();
                    // The bars let go of the model as they are disposed, so they go before it.
                    for (int i = Controls.Count - 1; i >= 0; i--)
                        Controls[i].Dispose();
                    if (ctrl != null)
                        ctrl.Dispose();
                    ctrl = null;
                    // The entry lives in the shared Window list, so it is removed from that list
                    // before it is disposed.
                    if (mnuW != null)
                    {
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
                    // Runs in finally, so the form is released even if disposing one of the parts
                    // throws.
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
