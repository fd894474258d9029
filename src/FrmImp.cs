/*
 * Builds the impedance analyzer window around one OOImpedance model. The constructor adds the
 * window to the shared OOControl.ctxWindows menu and builds both tool bars from the model's
 * OOImpConfig items. It then places the plot in the dock manager, subscribes to the model's status
 * and config events, and last restores saved settings. From then on the model drives the view:
 * EventConfig switches which frequency controls show, and EventStatus rewrites the run button and
 * status text. Closing saves settings under "imp". Dispose unsubscribes before disposing plot,
 * dock manager and model.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The impedance analyzer window, built like FrmOsc2 and FrmAwg: it owns the model
    /// OOImpedance and a dock manager with the plot (UCImpMagPlot). The tool bars hold Run/Stop,
    /// the OOImpConfig settings (sweep or single frequency, amplitude, offset, reference
    /// resistor, average), the compensation and the snapshots.
    /// </summary>
    public partial class FrmImp : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileOptions;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuView;
        private ToolStripMenuItem mnuViewPlot;
        private ToolStripMenuItem mnuWindow;
        private ToolStrip tsMain;
        private ToolStrip tsMore;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private Panel pnlCenter;

        /// <summary>
        /// Created in the constructor and set to null in Dispose; FrmImp_FormClosing checks it
        /// before saving.
        /// </summary>
        public OOImpedance Imp;
        private UCDockManager ucDockManager;
        private UCImpMagPlot magPlot;
        private OOTSChkBtn btnRun;
        private OOTSCheckBox chkSweep;
        /// <summary>
        /// The sweep and single-frequency controls sit on the bar together; OnEventConfig shows
        /// exactly one group.
        /// </summary>
        private ToolStripItem[] rgSweep;
        private ToolStripItem[] rgSingle;
        private ToolStripDropDownButton btnComp;
        private ToolStripButton btnSnapshot;
        private ToolStripButton btnSnapshotRem;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        /// <summary>
        /// Kept in fields so Dispose removes the same delegate instances that were added.
        /// </summary>
        private SimpleEvent pEventStatus;
        private SimpleEvent pEventConfig;

        public FrmImp(string szPre, string szText)
        {
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // Every window shares one Window drop-down. mnuW is this window's entry in it, and
                // Dispose removes it again.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuHelp = new MenuHelp(this, helpHover, "imp");
                menuStrip1.Items.Add(mnuHelp);
                // Helper.frmHelp points at this form only while the constructor builds its help
                // items, and is reset to null at the end.
                Utils.Helper.frmHelp = this;

                Imp = new OOImpedance();
                OOImpConfig cf = Imp.Conf;
                ucDockManager = new UCDockManager(this, false);
                pnlCenter.Controls.Add(ucDockManager);

                // tool bar: run, the sweep or the single frequency, the generator, the resistor
                btnRun = new OOTSChkBtn(Imp.DrawStyle);
                btnRun.btn.Click += new EventHandler(OnRunClick);
                tsMain.Items.Add(btnRun);
                Utils.Helper.Add(btnRun.btn, "Run or stop the measurement.");
                tsMain.Items.Add(new ToolStripSeparator());
                chkSweep = new OOTSCheckBox("Sweep");
                // Pushes the checkbox into the model. This guard and the matching one in
                // OnEventConfig stop the two from setting each other back and forth.
                chkSweep.CheckedChanged += delegate { if (cf.PlotMode.Checked != chkSweep.Checked) cf.PlotMode.Checked = chkSweep.Checked; };
                tsMain.Items.Add(chkSweep);
                rgSweep = new ToolStripItem[] { new UCTSCboLbl(cf.FreqStart, 130, 2.6), new UCTSCboLbl(cf.FreqStop, 130, 2.8), new UCTSCboLbl(cf.Steps, 110, 2.2), new UCTSCboLbl(cf.FreqScale, 160, 3.5) };
                tsMain.Items.AddRange(rgSweep);
                rgSingle = new ToolStripItem[] { new UCTSCboLbl(cf.Freq, 190, 2.3), new UCTSCboLbl(cf.Rate, 200, 1.8) };
                tsMain.Items.AddRange(rgSingle);
                tsMain.Items.Add(new ToolStripSeparator());
                tsMain.Items.Add(new ToolStripLabel(cf.PlotAverage.Name + ":"));
                tsMain.Items.Add(new OOTSBtn(cf.PlotAverage, Imp.DrawStyle, 60));
                tsMain.Items.Add(new ToolStripLabel("Auto type:"));
                tsMain.Items.Add(new OOTSBtn(cf.TypeAuto, Imp.DrawStyle, 40));

                tsMore.Items.Add(new UCTSCboLbl(cf.Amplitude, 170, 2.0));
                tsMore.Items.Add(new UCTSCboLbl(cf.Offset, 140, 2.6));
                tsMore.Items.Add(new UCTSCboLbl(cf.RefRes, 160, 2.1));
                tsMore.Items.Add(new ToolStripSeparator());
                // compensation: a sweep is taken as short, open or load; the checks apply them
                btnComp = new ToolStripDropDownButton("Compensation");
                // The numbers 1 to 3 index the names OnEventStatus shows in its compensation text.
                btnComp.DropDownItems.Add(new ToolStripMenuItem("Take Short", null, delegate { DoCompensate(1); }));
                btnComp.DropDownItems.Add(new ToolStripMenuItem("Take Open", null, delegate { DoCompensate(2); }));
                btnComp.DropDownItems.Add(new ToolStripMenuItem("Take Load", null, delegate { DoCompensate(3); }));
                btnComp.DropDownItems.Add(new UCTSCboLbl(cf.LRes, 160, 2));
                btnComp.DropDownItems.Add(new UCTSCboLbl(cf.LCap, 160, 2));
                btnComp.DropDownItems.Add(new ToolStripSeparator());
                btnComp.DropDownItems.Add(new OOTSLogic(cf.CompShort));
                btnComp.DropDownItems.Add(new OOTSLogic(cf.CompOpen));
                btnComp.DropDownItems.Add(new OOTSLogic(cf.CompLoad));
                tsMore.Items.Add(btnComp);
                Utils.Helper.Add(btnComp, "Take a sweep as short, open or load compensation, and apply them.");
                tsMore.Items.Add(new ToolStripSeparator());
                btnSnapshot = new ToolStripButton("Snapshot", null, delegate { Imp.ChannelAdd(); });
                tsMore.Items.Add(btnSnapshot);
                Utils.Helper.Add(btnSnapshot, "Keep the current results beside the next ones.");
                // Removes the channel at Imp.Channels.Index; OnEventConfig enables this button
                // only when that index is above 0.
                btnSnapshotRem = new ToolStripButton("Remove", null, delegate { Imp.ChannelRem(Imp.Channels.Index); });
                tsMore.Items.Add(btnSnapshotRem);
                Utils.Helper.Add(btnSnapshotRem, "Remove the snapshot shown.");

                magPlot = new UCImpMagPlot(Imp, ucDockManager, mnuW, mnuViewPlot, null);
                magPlot.Enable = true;

                // Subscribed only after every control exists, so a handler never meets a missing
                // tool bar item.
                pEventStatus = new SimpleEvent(OnEventStatus);
                Imp.EventStatus += pEventStatus;
                pEventConfig = new SimpleEvent(OnEventConfig);
                Imp.EventConfig += pEventConfig;

                // Settings load after all controls and subscriptions exist. OnEventConfig is then
                // called directly, so the view matches the loaded config even if nothing raised
                // the event.
                LoadSettings(Utils.cfgLast, "imp");
                OnEventConfig();
                Utils.Helper.frmHelp = null;
                fSuccess = true;
            }
            finally
            {
                // A failed build disposes the half-built form before the exception leaves the
                // constructor.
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
            this.mnuFileOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewPlot = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.tsMore = new System.Windows.Forms.ToolStrip();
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
            this.mnuFileOptions,
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "&File";
            // 
            // mnuFileOptions
            // 
            this.mnuFileOptions.Name = "mnuFileOptions";
            this.mnuFileOptions.Text = "&Options";
            this.mnuFileOptions.Click += new System.EventHandler(this.mnuFileOptions_Click);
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
            this.mnuViewPlot});
            this.mnuView.Name = "mnuView";
            this.mnuView.Text = "&View";
            // 
            // mnuViewPlot
            // 
            this.mnuViewPlot.Name = "mnuViewPlot";
            this.mnuViewPlot.Text = "Impedance";
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "Window";
            this.mnuWindow.Text = "&Window";
            // 
            // tsMain
            // 
            this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMain.Location = new System.Drawing.Point(0, 24);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1000, 25);
            this.tsMain.TabIndex = 1;
            // 
            // tsMore
            // 
            this.tsMore.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMore.Location = new System.Drawing.Point(0, 49);
            this.tsMore.Name = "tsMore";
            this.tsMore.Size = new System.Drawing.Size(1000, 25);
            this.tsMore.TabIndex = 4;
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
            this.pnlCenter.Location = new System.Drawing.Point(0, 74);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(1000, 604);
            this.pnlCenter.TabIndex = 2;
            // 
            // FrmImp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.tsMore);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmImp";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmImp_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmImp_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The run button and the status bar show the state and the step.
        /// </summary>
        private void OnEventStatus()
        {
            bool fRun = Imp.Running;
            btnRun.btn.Text = fRun ? "Stop" : "Run";
            btnRun.btn.Image = Utils.imgList[fRun ? "stop16" : "run16"];
            OOImpChannel c = Imp.Channel0;
            string sz = Imp.State.Text;
            // The step text needs both a first frequency array and a positive CStep. IStep counts
            // from zero, so IStep 4 with 50 entries reads "step 5 of 50".
            if (c.FMP[0] != null && c.CStep > 0)
                sz += ",  step " + (c.IStep + 1) + " of " + c.FMP[0].Length;
            // fComp 1, 2 or 3 picks short, open or load; the check keeps index 0 from being used.
            if (Imp.Conf.fComp != 0)
                sz += ",  taking " + new string[] { "", "short", "open", "load" }[Imp.Conf.fComp] + " compensation";
            helpHover.Status = sz;
        }

        /// <summary>
        /// Sweep mode shows Start, Stop, Steps and Scale; single mode the frequency and the rate.
        /// </summary>
        private void OnEventConfig()
        {
            // The model is the source of truth: the checkbox follows it and is written only when
            // it differs.
            bool fSweep = Imp.Conf.PlotMode.Checked;
            if (chkSweep.Checked != fSweep)
                chkSweep.Checked = fSweep;
            foreach (ToolStripItem item in rgSweep)
                item.Visible = fSweep;
            foreach (ToolStripItem item in rgSingle)
                item.Visible = !fSweep;
            // Index 0 can't be removed; Remove is enabled only when the index shown is above 0.
            btnSnapshotRem.Enabled = Imp.Channels.Index > 0;
            // Every config change also refreshes the run button and status line.
            OnEventStatus();
        }

        private void OnRunClick(object sender, EventArgs e)
        {
            if (Imp.Running)
                Imp.Stop();
            else
                Imp.Run();
        }

        /// <summary>
        /// The next whole sweep is kept as compensation k (1 short, 2 open, 3 load).
        /// </summary>
        private void DoCompensate(int k)
        {
            // The mode is set before Run, so the sweep that starts is the one taken as
            // compensation. If a run is already going, only the flag changes.
            Imp.Conf.fComp = k;
            if (!Imp.Running)
                Imp.Run();
            // Called directly so the "taking ... compensation" text shows even when Run was not
            // called.
            OnEventStatus();
        }

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // A minimized window is restored before it is shown and brought to the front.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Show();
            Activate();
        }

        private void mnuFileOptions_Click(object sender, EventArgs e)
        {
            // The dialog edits three property views of the same model, and the using disposes it
            // after ShowDialog returns.
            using (FrmOptions frm = new FrmOptions("Impedance Analyzer - Options", new string[] { "General", "Display", "Colors" },
                new object[] { new OOImpedancePropGeneral(Imp), new OOImpedancePropDisplay(Imp), new OOImpedancePropColors(Imp) }))
                frm.ShowDialog(this);
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmImp_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Imp is null once Dispose has run. Settings are saved only while the model exists and
            // a settings store is loaded.
            if (Imp != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "imp");
        }

        private void FrmImp_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Saved under the same key that LoadSettings reads: the window, then the model, the
            // dock layout and the plot.
            Utils.SaveConfigWindow(this, cfg, szKey);
            Imp.SaveSettings(cfg);
            ucDockManager.SaveSettings(cfg, szKey);
            magPlot.SaveSettings(cfg, szKey);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // Window position and dock layout come from the settings that "imp.load.location"
            // selects, while the model and plot read the full cfg.
            AppSettings apsub = Utils.WhichSettings(cfg, "imp.load.location", true);
            // The default size is 1000 by 700 scaled by Utils.pdpi; a pdpi of 1.5 gives 1500 by
            // 1050.
            Size sz = new Size((int)(Utils.pdpi * 1000), (int)(Utils.pdpi * 700));
            Utils.LoadConfigWindow(this, apsub, szKey, sz);
            Imp.LoadSettings(cfg);
            // Raised after loading, so listeners, including OnEventConfig here, see the loaded
            // config.
            Imp.OnEventConfig();
            ucDockManager.LoadSettings(apsub, szKey);
            // The plot is on unless it was closed when the window was saved.
            bool fPlot = cfg.Get(szKey + ".rx.enabled", true);
            magPlot.LoadSettings(cfg, szKey);
            if (fPlot && !magPlot.Enable)
                magPlot.Enable = true;
        }

        public void SaveSettings(AppSettings cfg)
        {
            // Both one-argument overloads use the "imp" key, as the constructor and FormClosing
            // do.
            SaveSettings(cfg, "imp");
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "imp");
        }

        /// <summary>
        /// Detaches from the model, then disposes the plot, the dock manager, the model and the
        /// Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Unsubscribing first stops the model from calling handlers that touch
                    // controls being disposed below.
                    if (Imp != null)
                    {
                        Imp.EventStatus -= pEventStatus;
                        Imp.EventConfig -= pEventConfig;
                    }
                    if (magPlot != null)
                        magPlot.Dispose();
                    magPlot = null;
                    if (ucDockManager != null)
                        ucDockManager.Dispose();
                    ucDockManager = null;
                    // Cleared after the plot and dock manager are disposed, so the panel keeps no
                    // references to them.
                    pnlCenter.Controls.Clear();
                    if (Imp != null)
                        Imp.Dispose();
                    Imp = null;
                    if (mnuW != null)
                    {
                        OOControl.ctxWindows.Items.Remove(mnuW);
                        mnuW.Dispose();
                    }
                    mnuW = null;
                    // The compensation drop-down and the items it holds are disposed here.
                    btnComp.DropDown.Dispose();
                    if (helpHover != null)
                        helpHover.Dispose();
                    helpHover = null;
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // The base form is disposed even if one of the steps above throws.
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
