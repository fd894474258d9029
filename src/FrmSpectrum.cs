/*
 * Hosts a spectrum analyzer. The constructor creates the model, docks its plot and attaches the
 * marker, measurement, time and zoom views; each view is handed its View menu item, its tool bar
 * button and the Window-menu entry, and most also get the plot surface. The model's EventStatus
 * drives the Run button's text and image and the status line. Settings go to the window, the
 * model, the dock layout and each view, and loading visits the same parts with the dock layout
 * last. Closing stops the model and saves, and Dispose takes the parts down before the model they
 * use.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The spectrum analyzer window, built like FrmOsc2 and FrmAwg: it owns the model
    /// OOSpectrum(null), a dock manager with the spectrum plot docked as Fill, the trace, frequency
    /// and level strip on the right, and the views (markers, measurements, time, zoom) that the
    /// View menu and the tool bar open. Run, Single and Stop call the model.
    /// </summary>
    public partial class FrmSpectrum : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuView;
        private ToolStripMenuItem mnuViewMarkers;
        private ToolStripMenuItem mnuViewMeasure;
        private ToolStripMenuItem mnuViewTime;
        private ToolStripMenuItem mnuViewZoom;
        private ToolStripMenuItem mnuViewOptions;
        private ToolStripMenuItem mnuWindow;
        private ToolStrip tsMain;
        private ToolStripButton btnSingle;
        private ToolStripButton btnRun;
        private ToolStripButton btnMarkers;
        private ToolStripButton btnMeasure;
        private ToolStripButton btnTime;
        private ToolStripButton btnZoom;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private Panel pnlCenter;

        public OOSpectrum Spectrum;
        /// <summary>
        /// Groups the plot and the four views, so Dispose can release them in one call.
        /// </summary>
        public UCSpectrumMags Mags;
        public UCSpectrumChannels ucChannels;
        private UCDockManager ucDockManager;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        private SimpleEvent pEventStatus;

        public FrmSpectrum(string szPre, string szText)
        {
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // The Window menu is shared with the other windows; the entry added here is
                // removed in Dispose.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                btnSingle.Image = Utils.imgList["single24"];
                btnRun.Image = Utils.imgList["run24"];
                btnMarkers.Image = Utils.imgList["cursor"];
                btnMeasure.Image = Utils.imgList["measure"];
                btnTime.Image = Utils.imgList["data"];
                btnZoom.Image = Utils.imgList["plus"];
                mnuViewOptions.Image = Utils.imgList["options"];
                mnuHelp = new MenuHelp(this, helpHover, "spectrum");
                menuStrip1.Items.Add(mnuHelp);
                // Utils.Helper.frmHelp points at this form only while the parts below are built.
                Utils.Helper.frmHelp = this;

                Spectrum = new OOSpectrum(null);
                Spectrum.helpHover = helpHover;
                // The dock manager and the channel strip both sit in pnlCenter; the plot is docked
                // as Fill inside the manager.
                ucDockManager = new UCDockManager(this, false);
                pnlCenter.Controls.Add(ucDockManager);
                ucChannels = new UCSpectrumChannels(Spectrum);
                pnlCenter.Controls.Add(ucChannels);

                Mags = new UCSpectrumMags();
                Mags.plot = new UCSpectrumPlot(Spectrum, -1, null);
                ucDockManager.Add(Mags.plot, DockStyle.Fill);
                // Views that work on the plot get its inner panel pnlPlot; the time view is built
                // without it.
                Control pnlPlot = Mags.plot.pnlPlot;
                Mags.markers = new UCSpectrumMagMarkers(Spectrum, ucDockManager, mnuW, mnuViewMarkers, btnMarkers, pnlPlot);
                Mags.measure = new UCSpectrumMagMeasure(Spectrum, ucDockManager, mnuW, mnuViewMeasure, btnMeasure, pnlPlot);
                Mags.time = new UCSpectrumMagTime(Spectrum, ucDockManager, mnuW, mnuViewTime, btnTime);
                Mags.zoom = new UCSpectrumMagZooms(Spectrum, ucDockManager, mnuW, mnuViewZoom, btnZoom, pnlPlot);

                pEventStatus = new SimpleEvent(OnEventStatus);
                Spectrum.EventStatus += pEventStatus;
                // Called once by hand so the button and the status are right before the first
                // status event arrives.
                OnEventStatus();
                Utils.Helper.frmHelp = null;
                fSuccess = true;
            }
            finally
            {
                // If any step throws, the base form is disposed and the exception still leaves the
                // constructor.
                if (!fSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Builds the menus, tool bar and status strip in code; every tool bar item, separators
        /// included, gets its image before its text. Only Single, Run, Close and Options are wired
        /// here; the other buttons and View items go to the views in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.mnuFile = new ToolStripMenuItem("&File");
            this.mnuFileExit = new ToolStripMenuItem("&Close");
            this.mnuView = new ToolStripMenuItem("&View");
            this.mnuViewMarkers = new ToolStripMenuItem("&Markers");
            this.mnuViewMeasure = new ToolStripMenuItem("M&easurements");
            this.mnuViewTime = new ToolStripMenuItem("&Time");
            this.mnuViewZoom = new ToolStripMenuItem("Add &Zoom");
            this.mnuViewOptions = new ToolStripMenuItem("&Options...");
            this.mnuWindow = new ToolStripMenuItem("&Window");
            this.tsMain = new ToolStrip();
            this.btnSingle = new ToolStripButton("Single");
            this.btnRun = new ToolStripButton("Run");
            this.btnMarkers = new ToolStripButton("Markers");
            this.btnMeasure = new ToolStripButton("Measurements");
            this.btnTime = new ToolStripButton("Time");
            this.btnZoom = new ToolStripButton("Zoom");
            this.stsStrip = new StatusStrip();
            this.lblSts = new ToolStripStatusLabel();
            this.pnlCenter = new Panel();
            this.menuStrip1.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.stsStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.mnuFile, this.mnuView, this.mnuWindow });
            this.mnuFile.DropDownItems.Add(this.mnuFileExit);
            this.mnuFileExit.Click += new EventHandler(this.mnuFileExit_Click);
            this.mnuView.DropDownItems.AddRange(new ToolStripItem[] {
                this.mnuViewMarkers, this.mnuViewMeasure, this.mnuViewTime, this.mnuViewZoom,
                new ToolStripSeparator(), this.mnuViewOptions });
            this.mnuViewOptions.Click += new EventHandler(this.mnuViewOptions_Click);
            this.mnuWindow.Name = "Window";
            // 
            // tsMain
            // 
            this.tsMain.GripStyle = ToolStripGripStyle.Hidden;
            this.tsMain.ImageScalingSize = new Size(24, 24);
            this.tsMain.Items.AddRange(new ToolStripItem[] {
                this.btnSingle, this.btnRun, new ToolStripSeparator(),
                this.btnMarkers, this.btnMeasure, this.btnTime, this.btnZoom });
            foreach (ToolStripItem it in this.tsMain.Items)
                it.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnSingle.Click += new EventHandler(this.btnSingle_Click);
            this.btnRun.Click += new EventHandler(this.btnRun_Click);
            // 
            // stsStrip
            // 
            this.stsStrip.Items.Add(this.lblSts);
            this.lblSts.Spring = true;
            this.lblSts.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlCenter
            // 
            this.pnlCenter.Dock = DockStyle.Fill;
            // 
            // FrmSpectrum
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 650);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmSpectrum";
            this.FormClosing += new FormClosingEventHandler(this.FrmSpectrum_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.FrmSpectrum_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>The Run button reads Stop while the spectrum runs; the status bar shows the state.</summary>
        private void OnEventStatus()
        {
            // Spectrum.Running decides both texts: while it runs the button reads "Stop" with the
            // stop24 image, and the status reads "Spectrum: " followed by the State text.
            bool fRun = Spectrum.Running;
            btnRun.Text = fRun ? "Stop" : "Run";
            btnRun.Image = Utils.imgList[fRun ? "stop24" : "run24"];
            helpHover.Status = "Spectrum: " + Spectrum.State.Text;
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // One button both starts and stops, depending on the model's current state.
            if (Spectrum.Running)
                Spectrum.Stop(true);
            else
                Spectrum.Start();
        }

        private void btnSingle_Click(object sender, EventArgs e)
        {
            Spectrum.Single();
        }

        private void mnuViewOptions_Click(object sender, EventArgs e)
        {
            // Three pages, each a property object over the same model; the dialog is modal and is
            // disposed when it closes.
            using (FrmOptions frm = new FrmOptions("Spectrum - Options", new string[] { "General", "Display", "Colors" },
                new object[] { new OOSpectrumPropGeneral(Spectrum), new OOSpectrumPropDisplay(Spectrum), new OOSpectrumPropColors(Spectrum) }))
                frm.ShowDialog(this);
        }

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Show();
            Activate();
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmSpectrum_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the model before saving, and only while the model exists and a last-used
            // settings store is present.
            if (Spectrum != null && Utils.cfgLast != null)
            {
                Spectrum.Stop(true);
                SaveSettings(Utils.cfgLast, "spectrum");
            }
        }

        private void FrmSpectrum_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Keys start with szKey, and the zoom views use szKey + ".zoom", for example
            // "spectrum.zoom"; the model saves under its own keys.
            Utils.SaveConfigWindow(this, cfg, szKey);
            Spectrum.SaveSettings(cfg);
            ucDockManager.SaveSettings(cfg, szKey);
            Mags.markers.SaveSettings(cfg, szKey);
            Mags.measure.SaveSettings(cfg, szKey);
            Mags.time.SaveSettings(cfg, szKey);
            Mags.zoom.SaveSettings(cfg, szKey + ".zoom");
        }

        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, "spectrum");
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // Layout and views load from the store chosen by the "spectrum.load.design" option,
            // while the model always loads from cfg.
            AppSettings apsub = Utils.WhichSettings(cfg, "spectrum.load.design", true);
            // Default size scaled by Utils.pdpi: at 1.25 it is 1250 by 812.
            Size sz = new Size((int)(Utils.pdpi * 1000), (int)(Utils.pdpi * 650));
            Utils.LoadConfigWindow(this, apsub, szKey, sz);
            Spectrum.LoadSettings(cfg);
            Mags.markers.LoadSettings(apsub, szKey);
            Mags.measure.LoadSettings(apsub, szKey);
            Mags.time.LoadSettings(apsub, szKey);
            Mags.zoom.LoadSettings(apsub, szKey + ".zoom");
            // The dock layout loads after the views it places.
            ucDockManager.LoadSettings(apsub, szKey);
            // Refreshes the button and the status for the loaded state.
            OnEventStatus();
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "spectrum");
        }

        /// <summary>
        /// Detaches from the model, then disposes the views, the dock manager, the strip, the model
        /// and the Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (Spectrum != null)
                    {
                        // Stops the model and detaches the status handler before any part is
                        // disposed, so a status event cannot reach a form in mid-teardown.
                        Spectrum.Stop(false);
                        Spectrum.EventStatus -= pEventStatus;
                    }
                    // Views go before the dock manager that holds them, and all of them before the
                    // model they were built on.
                    if (Mags != null)
                        Mags.Dispose();
                    Mags = null;
                    if (ucDockManager != null)
                        ucDockManager.Dispose();
                    ucDockManager = null;
                    // pnlCenter lets go of its children here, so the base dispose below no longer
                    // reaches them.
                    pnlCenter.Controls.Clear();
                    if (ucChannels != null)
                        ucChannels.Dispose();
                    ucChannels = null;
                    // The model is disposed after everything that uses it.
                    if (Spectrum != null)
                        Spectrum.Dispose();
                    Spectrum = null;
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
