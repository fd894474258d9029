/*
 * Builds and runs one wavegen window around a single OOAwgControls model. The number of channel
 * docks follows the connected device: OnEventDevice creates or disposes docks and shows or hides
 * the matching select boxes. It runs on every device change, and once during construction before
 * the settings load. The check boxes and the model stay in step in both directions, and fMySelect
 * keeps updates made by the model from being written back. The model's status and channel events
 * refresh the run button and the status text. Dispose unhooks all three event handlers before
 * tearing the parts down.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The wavegen window, built like FrmOsc2 and FrmPwr: it owns the model OOAwgControls(this,
    /// null) and a dock manager with one OOAwgDock (hosting UCAwg) per channel the device reports.
    /// The tool bar enables all outputs, selects the channels, picks the synchronization and runs
    /// or stops the selected channels together.
    /// </summary>
    public partial class FrmAwg : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuWindow;
        private ToolStrip tsMain;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private Panel pnlCenter;

        /// <summary>
        /// Created once in the constructor; the tool bar controls, the docks and the settings all
        /// read through it.
        /// </summary>
        public OOAwgControls AwgControls;
        private UCDockManager ucDockManager;
        /// <summary>
        /// Sized to the model's channel count. An entry is null while its channel has no dock, and
        /// every loop over the array checks for that.
        /// </summary>
        private OOAwgDock[] rgDock;
        /// <summary>
        /// Has one select box per model channel. All boxes are created up front, and the boxes for
        /// channels the device lacks are hidden.
        /// </summary>
        private OOTSCheckBox[] rgchkSelect;
        private OOTSBtn btnEnable;
        private OOTSCombo cboSync;
        private OOTSChkBtn btnRun;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        private SimpleEvent pEventDevice;
        private SimpleEvent pEventStatus;
        private SimpleEvent pEventChannel;
        /// <summary>
        /// True while OnEventChannel sets the boxes, so the CheckedChanged events that this
        /// triggers do not write back to the model.
        /// </summary>
        private bool fMySelect;

        public FrmAwg(string szPre, string szText)
        {
            // Stays false if any step throws, so the finally block disposes the half-built form.
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // This window's entry joins the shared Window list and is removed from it in
                // Dispose.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuHelp = new MenuHelp(this, helpHover, "awg");
                menuStrip1.Items.Add(mnuHelp);
                Utils.Helper.frmHelp = this;

                AwgControls = new OOAwgControls(this, null);
                ucDockManager = new UCDockManager(this, false);
                pnlCenter.Controls.Add(ucDockManager);

                // tool bar
                btnEnable = new OOTSBtn(AwgControls.EnableOutput, AwgControls.DrawStyle, 90);
                tsMain.Items.Add(btnEnable);
                Utils.Helper.Add(btnEnable, "Enable or disable the output of every channel.");
                tsMain.Items.Add(new ToolStripSeparator());
                rgchkSelect = new OOTSCheckBox[AwgControls.AwgControl.Length];
                for (int i = 0; i < rgchkSelect.Length; i++)
                {
                    rgchkSelect[i] = new OOTSCheckBox(AwgControls.AwgControl[i].szPin);
                    // ch copies i so each handler keeps its own channel. If the handlers captured
                    // i, they would all see the final loop value.
                    int ch = i;
                    rgchkSelect[i].CheckedChanged += delegate { OnSelectChanged(ch); };
                    tsMain.Items.Add(rgchkSelect[i]);
                }
                tsMain.Items.Add(new ToolStripSeparator());
                tsMain.Items.Add(new ToolStripLabel("Sync:"));
                cboSync = new OOTSCombo(AwgControls.Sync, AwgControls.DrawStyle, 110);
                tsMain.Items.Add(cboSync);
                btnRun = new OOTSChkBtn(AwgControls.DrawStyle);
                btnRun.btn.Click += new EventHandler(OnRunClick);
                tsMain.Items.Add(btnRun);
                Utils.Helper.Add(btnRun.btn, "Run or stop the selected channels together.");

                // The docks start empty, and the OnEventDevice call below fills the slots for the
                // channels that are present.
                rgDock = new OOAwgDock[AwgControls.AwgControl.Length];

                pEventDevice = new SimpleEvent(OnEventDevice);
                OOControl.EventDevice += pEventDevice;
                pEventStatus = new SimpleEvent(OnEventStatus);
                AwgControls.EventStatus += pEventStatus;
                pEventChannel = new SimpleEvent(OnEventChannel);
                AwgControls.EventChannel += pEventChannel;

                // The docks must exist before LoadSettings runs, because it restores the preview
                // width only for docks that are not null.
                OnEventDevice();
                LoadSettings(Utils.cfgLast, "awg");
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
            this.tsMain = new System.Windows.Forms.ToolStrip();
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
            // tsMain
            // 
            this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMain.Location = new System.Drawing.Point(0, 24);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(900, 25);
            this.tsMain.TabIndex = 1;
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
            this.pnlCenter.Location = new System.Drawing.Point(0, 49);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(900, 529);
            this.pnlCenter.TabIndex = 2;
            // 
            // FrmAwg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmAwg";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAwg_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmAwg_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// One dock per channel the device reports (byte 1 of instinfo, at most 4), stacked top to
        /// bottom; the docks of channels the device lacks are closed. The channel check boxes
        /// follow.
        /// </summary>
        private unsafe void OnEventDevice()
        {
            // Reads the channel count only while connected and clamps it to the number of slots;
            // when disconnected, c is 0 and every dock is closed. For example, with 2 reported and
            // 4 slots, docks 0 and 1 exist and boxes 2 and 3 are hidden.
            int c = OOControl.IsConnected ? Math.Min(*((byte*)OOControl.instinfo + 1), rgDock.Length) : 0;
            for (int i = 0; i < rgDock.Length; i++)
            {
                if (i < c && rgDock[i] == null)
                {
                    rgDock[i] = new OOAwgDock(AwgControls.AwgControl[i]);
                    int ch = i;
                    // Clears the slot only if it still holds a disposed dock. A dock disposed
                    // elsewhere therefore frees its slot, so the next device event can create it
                    // again.
                    rgDock[i].Disposed += delegate { if (ch < rgDock.Length && rgDock[ch] != null && rgDock[ch].IsDisposed) rgDock[ch] = null; };
                    mnuW.DropDownItems.Add(rgDock[i].mnuW);
                    // Channel 0 fills the dock manager. Each later channel docks at the bottom
                    // under a key built from i - 1, so channel 1 uses awg.plot.channel.0.
                    if (i == 0)
                        ucDockManager.Add(rgDock[i], DockStyle.Fill);
                    else
                        ucDockManager.Add(rgDock[i], "", "awg.plot.channel." + (i - 1), DockStyle.Bottom, DockStyle.Bottom);
                }
                else if (i >= c && rgDock[i] != null)
                {
                    // The slot is cleared before Dispose, so the Disposed handler finds it null
                    // and leaves it alone.
                    OOAwgDock dock = rgDock[i];
                    rgDock[i] = null;
                    dock.Dispose();
                }
                rgchkSelect[i].Visible = i < c;
            }
            // After the docks change, the boxes and the status are refreshed.
            OnEventChannel();
        }

        /// <summary>
        /// The check boxes show which channels are selected.
        /// </summary>
        private void OnEventChannel()
        {
            fMySelect = true;
            for (int i = 0; i < rgchkSelect.Length; i++)
            {
                // Only boxes that differ from the model are set, which avoids needless
                // CheckedChanged events.
                if (rgchkSelect[i].Checked != AwgControls.AwgControl[i].Selected)
                    rgchkSelect[i].Checked = AwgControls.AwgControl[i].Selected;
            }
            fMySelect = false;
            OnEventStatus();
        }

        private void OnSelectChanged(int ch)
        {
            // Ignores changes that OnEventChannel makes itself.
            if (fMySelect)
                return;
            AwgControls.AwgControl[ch].Selected = rgchkSelect[ch].Checked;
            // A channel the device lacks cannot be selected: the box follows the model.
            OnEventChannel();
        }

        /// <summary>
        /// The run button and the status bar show the state of the selected channels.
        /// </summary>
        private void OnEventStatus()
        {
            // Running decides between Stop and Run. The button is disabled when Selected is 0.
            bool fRun = AwgControls.Running;
            btnRun.btn.Text = fRun ? "Stop" : "Run";
            btnRun.btn.Image = Utils.imgList[fRun ? "stop16" : "run16"];
            btnRun.Enabled = AwgControls.Selected != 0;
            string sz = "";
            // Lists only channels that have a dock, as pin and state pairs joined by a comma and
            // two spaces.
            for (int i = 0; i < rgDock.Length; i++)
            {
                if (rgDock[i] == null)
                    continue;
                if (sz.Length != 0)
                    sz += ",  ";
                sz += AwgControls.AwgControl[i].szPin + ": " + AwgControls.AwgControl[i].State.Text;
            }
            helpHover.Status = sz;
        }

        private void OnRunClick(object sender, EventArgs e)
        {
            // Calls Stop(true) when running and Start otherwise. The status is refreshed right
            // away rather than waiting for the model's event.
            if (AwgControls.Running)
                AwgControls.Stop(true);
            else
                AwgControls.Start();
            OnEventStatus();
        }

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // Unlike the analyzer window, a minimized window always comes back as Normal.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Show();
            Activate();
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmAwg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A window already closed by the main window is asked again when the program exits.
            if (AwgControls != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "awg");
        }

        private void FrmAwg_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Writes the window placement, the model and the dock layout under szKey, then each
            // open dock's preview width.
            Utils.SaveConfigWindow(this, cfg, szKey);
            AwgControls.SaveSettings(cfg, szKey);
            ucDockManager.SaveSettings(cfg, szKey);
            for (int i = 0; i < rgDock.Length; i++)
            {
                if (rgDock[i] == null)
                    continue;
                // the width of the preview, kept when the window is resized
                SplitContainer spl = rgDock[i].ucawg.splMain;
                // The width is measured from the right edge. For example, a 600-pixel splitter at
                // distance 450 stores 150.
                rgDock[i].ucawg.previewwidth = spl.Width - spl.SplitterDistance;
                // The key is szKey followed directly by the channel number, for example
                // awg0.previewwidth.
                cfg.Set(szKey + i + ".previewwidth", rgDock[i].ucawg.previewwidth);
            }
        }

        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, "awg");
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // apsub, chosen from cfg and the location option, supplies the placement, the dock
            // layout and the preview widths, while the model reads cfg itself.
            AppSettings apsub = Utils.WhichSettings(cfg, "awg.load.location", true);
            // At pdpi 1.25 the fallback size is 1125 by 750.
            Size sz = new Size((int)(Utils.pdpi * 900), (int)(Utils.pdpi * 600));
            Utils.LoadConfigWindow(this, apsub, szKey, sz);
            AwgControls.LoadSettings(cfg, szKey);
            ucDockManager.LoadSettings(apsub, szKey);
            for (int i = 0; i < rgDock.Length; i++)
            {
                if (rgDock[i] == null)
                    continue;
                SplitContainer spl = rgDock[i].ucawg.splMain;
                // Reads 0 when nothing is stored, and the check below then leaves the splitter
                // where it is.
                rgDock[i].ucawg.previewwidth = apsub.Get(szKey + i + ".previewwidth", 0);
                int d = spl.Width - rgDock[i].ucawg.previewwidth;
                // Restores the distance only if it lies strictly between the two panels' minimum
                // sizes. For example, with width 600, a stored 150 and minimums of 25, d is 450,
                // which is inside 25 and 575.
                if (rgDock[i].ucawg.previewwidth > 0 && d > spl.Panel1MinSize && d < spl.Width - spl.Panel2MinSize)
                    spl.SplitterDistance = d;
            }
            // Brings the boxes in line with the selection the model has just loaded.
            OnEventChannel();
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "awg");
        }

        /// <summary>
        /// Detaches from the device and the model, then disposes the docks, the dock manager, the
        /// model and the Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // EventDevice is a static event on OOControl, so it must be unhooked or the
                    // event would keep referring to this closed window.
                    if (pEventDevice != null)
                        OOControl.EventDevice -= pEventDevice;
                    pEventDevice = null;
                    if (AwgControls != null)
                    {
                        AwgControls.EventStatus -= pEventStatus;
                        AwgControls.EventChannel -= pEventChannel;
                    }
                    for (int i = 0; rgDock != null && i < rgDock.Length; i++)
                    {
                        // Each slot is cleared before Dispose, so the dock's Disposed handler
                        // leaves it alone.
                        OOAwgDock dock = rgDock[i];
                        rgDock[i] = null;
                        if (dock != null)
                            dock.Dispose();
                    }
                    if (ucDockManager != null)
                        ucDockManager.Dispose();
                    ucDockManager = null;
                    // The center panel is emptied after its dock manager is disposed and before
                    // the model is disposed.
                    pnlCenter.Controls.Clear();
                    if (AwgControls != null)
                        AwgControls.Dispose();
                    AwgControls = null;
                    if (mnuW != null)
                    {
                        // The entry lives in the shared Window list, so it is removed from that
                        // list before it is disposed.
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
