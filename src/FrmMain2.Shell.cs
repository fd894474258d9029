using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net;
using Mono.Options;

namespace Instrumentation
{
    public partial class FrmMain2
    {
        /// <summary>
        /// The caption given by the designer; the device name is added to it while connected.
        /// </summary>
        string szTitle;
        /// <summary>
        /// The workspace files named on the command line.
        /// </summary>
        List<string> rgszStartFiles;

        /* ---------------------------------------------------------------- */
        /* start and end                                                    */
        /* ---------------------------------------------------------------- */

        private void FrmMain2_Shown(object sender, EventArgs e)
        {
            // Every argument that is no option names a workspace to open.
            rgszStartFiles = new OptionSet().Parse(args != null ? args : new string[0]);

            // The device is started as DeviceStart does it: the first configuration resumes the
            // clock that Init marked stopped, then the device is opened.
            if (OOControl.IsNotConnected)
                OOControl.DeviceStart(true);

            Items = new OOInstItems(tsAnalog, tsDigital, btnMore, mnuInstruments, mnuTary, toolStripSeparator8, mnuTrayMore);
            AddInstruments();

            pEventPower = new PowerModeChangedEventHandler(PowerEvent);
            SystemEvents.PowerModeChanged += pEventPower;

            tmrStatus_Tick(null, null);
            tmrStatus.Start();

            // The workspaces named on the command line, else the windows of the last session.
            if (rgszStartFiles.Count == 0)
                Items.LoadSettings(Utils.cfgLast, false);
            Utils.frmLoader.Hide();
            for (int i = 0; i < rgszStartFiles.Count; i++)
                OpenWorkspace(rgszStartFiles[i]);
        }

        private void FrmMain2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The open windows are the next start's; a window that refuses to close keeps the
            // program running.
            if (Items != null)
                Items.SaveSettings(Utils.cfgLast, false);
            if (Items != null && !Items.CloseAll())
            {
                e.Cancel = true;
                return;
            }
            tmrStatus.Stop();
            Stick.SaveSettings(Utils.cfgLast);
            Utils.cfgLast.Save();
            if (pEventPower != null)
            {
                SystemEvents.PowerModeChanged -= pEventPower;
                pEventPower = null;
            }
            tray.Visible = false;
        }

        /// <summary>
        /// The form's Dispose runs this before the base class; the designer components (tray icon,
        /// timer, tool tip) are released here.
        /// </summary>
        private void DisposeManaged()
        {
            if (pEventPower != null)
            {
                SystemEvents.PowerModeChanged -= pEventPower;
                pEventPower = null;
            }
            if (frmFeedback != null) frmFeedback.Dispose();
            if (frmDeviceSettings != null) frmDeviceSettings.Dispose();
            unsafe
            {
                if (pdevinfo16 != null) Module1.delete(pdevinfo16);
                pdevinfo16 = null;
            }
            if (components != null) components.Dispose();
        }

        /* ---------------------------------------------------------------- */
        /* device status                                                    */
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Shows the device state in the status bar, the title and the tray. They are rewritten only
        /// when the state differs from the last tick; the first tick always writes them.
        /// </summary>
        private void tmrStatus_Tick(object sender, EventArgs e)
        {
            bool fNC = OOControl.IsNotConnected;
            bool fON = !OOControl.IsOff;
            bool fClockOK = OOControl.IsClockOK;

            if (!ftmrStatus || fNC != prevNC || fON != prevON || fClockOK != prevClockOK)
            {
                ftmrStatus = true;
                prevNC = fNC;
                prevON = fON;
                prevClockOK = fClockOK;

                if (fNC)
                {
                    lblSts.Text = "Not Connected";
                    mnuTrayCon.Text = "Connected to: none";
                    Text = szTitle;
                }
                else
                {
                    string szDevice = OOControl.DeviceName + " SN:" + OOControl.DeviceSN;
                    string sz = "Connected to " + szDevice;
                    if (!fON) sz += "  |  Device is OFF";
                    else if (!fClockOK) sz += "  |  Clock or Vio failure";
                    lblSts.Text = sz;
                    mnuTrayCon.Text = "Connected to: " + szDevice;
                    Text = szTitle + " - " + szDevice;
                }
                tray.Text = Text;
                mnuTrayTitle.Text = Text;
            }
            UpdateTitle();
        }

        /* ---------------------------------------------------------------- */
        /* window, tray, menu                                               */
        /* ---------------------------------------------------------------- */

        private void FrmMain2_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Alt pressed and released alone shows or hides the menu bar; any other key in between
        /// (an Alt shortcut) cancels that.
        /// </summary>
        private void FrmMain2_KeyDown(object sender, KeyEventArgs e)
        {
            fAlt = (e.KeyCode == Keys.Menu);
        }

        private void FrmMain2_KeyUp(object sender, KeyEventArgs e)
        {
            if (fAlt && e.KeyCode == Keys.Menu)
                mnuStrip.Visible = !mnuStrip.Visible;
            fAlt = false;
        }

        private void chkShowToolbar_CheckedChanged(object sender, EventArgs e)
        {
            pnlTools.Visible = chkShowToolbar.Checked;
        }

        /// <summary>
        /// A left click on the tray icon brings the main window back; the right button opens the
        /// tray menu.
        /// </summary>
        private void tray_Click(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            if (me != null && me.Button != MouseButtons.Left)
                return;
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
        }

        private void mnuTary_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == mnuTrayExit)
            {
                mnuTary.Close();
                Close();
            }
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /* ---------------------------------------------------------------- */
        /* workspace                                                        */
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Closes the present windows and opens those of the workspace szFile, logging them in
        /// the loader window. A file that is no workspace is refused with a message.
        /// </summary>
        public bool OpenWorkspace(string szFile)
        {
            AppSettings cfg = new AppSettings("");
            try
            {
                if (!cfg.Open(szFile, false) || cfg.Get("main.windows") == null)
                {
                    Utils.ShowWarning(this, szFile + " is not a workspace.");
                    return false;
                }
                if (!Items.CloseAll())
                    return false;
                Utils.frmLoader.Show(this, true, "Opening " + Path.GetFileName(szFile), System.Drawing.ContentAlignment.MiddleCenter);
                Items.LoadSettings(cfg, true);
                Stick.LoadSettings(cfg);
                Utils.frmLoader.Hide();
                return true;
            }
            finally
            {
                cfg.Close();
            }
        }

        /// <summary>
        /// Writes every open instrument window into the workspace szFile. nSaveData is the size
        /// picked in the save dialog: 2 Standard, 1 Reduced, 0 Minimal.
        /// </summary>
        public bool SaveWorkspace(string szFile, int nSaveData)
        {
            AppSettings cfg = new AppSettings("");
            try
            {
                cfg.Open(szFile, true);
                cfg.SaveData = nSaveData;
                Items.SaveSettings(cfg, true);
                Stick.SaveSettings(cfg);
                return cfg.Save();
            }
            finally
            {
                cfg.Close();
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == dlgOpen.ShowDialog(this))
                OpenWorkspace(dlgOpen.FileName);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The filter lists Standard, Reduced and Minimal.
            if (DialogResult.OK == dlgSave.ShowDialog(this))
                SaveWorkspace(dlgSave.FileName, 3 - dlgSave.FilterIndex);
        }

        private void FrmMain2_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            string[] rgsz = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (rgsz != null && rgsz.Length == 1 && File.Exists(rgsz[0]))
                e.Effect = DragDropEffects.Copy;
        }

        private void FrmMain2_DragDrop(object sender, DragEventArgs e)
        {
            string[] rgsz = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (rgsz != null && rgsz.Length == 1)
                OpenWorkspace(rgsz[0]);
        }

        /* ---------------------------------------------------------------- */
        /* device                                                           */
        /* ---------------------------------------------------------------- */

        private unsafe void mnuDevice_Click(object sender, EventArgs e)
        {
            if (pdevinfo16 == null)
                pdevinfo16 = (_DEVINFOS*)Module1.@new(16 * sizeof(_DEVINFOS));
            using (FrmDeviceManager frm = new FrmDeviceManager(pdevinfo16))
                frm.ShowDialog(this);
            tmrStatus_Tick(null, null);
        }

        private void mnuDeviceSettings_Click(object sender, EventArgs e)
        {
            if (frmDeviceSettings == null)
                frmDeviceSettings = new FrmSelectTriggers();
            frmDeviceSettings.DevInit();
            frmDeviceSettings.ShowDialog(this);
        }

        /// <summary>
        /// The PC trigger: a one-shot flag of the device configuration, cleared by the device.
        /// </summary>
        private unsafe void btnTrigPC_Click(object sender, EventArgs e)
        {
            OOControl.cfginst->fTriggerPC = 1;
            OOControl.DeviceConfig();
        }

        /* ---------------------------------------------------------------- */
        /* help                                                             */
        /* ---------------------------------------------------------------- */

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Utils.Helper.Show("main");
        }

        private void mnuHelpHelp_Click(object sender, EventArgs e)
        {
            Utils.Helper.Show("main");
        }


        private void btnAbout_Click(object sender, EventArgs e)
        {
            using (FrmAbout frm = new FrmAbout())
                frm.ShowDialog(this);
        }

        /* ---------------------------------------------------------------- */
        /* handlers whose jobs come with their own issues                   */
        /* ---------------------------------------------------------------- */

        private void mnuHelpBrowse_Click(object sender, EventArgs e)
        {
        }



        private void btnSettings_Click(object sender, EventArgs e)
        {
        }

        private void btnFeedback_Click(object sender, EventArgs e)
        {
        }

        private void btnSys_Click(object sender, EventArgs e)
        {
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
        }

        private void mnuCheckUpdates_Click(object sender, EventArgs e)
        {
        }

        private void workUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void workUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }
    }
}
