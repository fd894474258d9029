using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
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
            Utils.FNumberFormat = Utils.cfgLast.Get("main.numberformat", (int)TNumberFormat.System) == (int)TNumberFormat.EnglishUS;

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

            // The workspaces named on the command line, else the windows of the last session;
            // windows are shown only once the splash's own message loop has ended.
            Utils.frmLoader.Hide();
            if (rgszStartFiles.Count == 0)
                Items.LoadSettings(Utils.cfgLast, false);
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
            // An update downloaded is installed now.
            if (fdoupdateonexit.Length != 0)
            {
                try
                {
                    OpenDocument(fdoupdateonexit);
                }
                catch (Win32Exception)
                {
                }
            }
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
            if (frmDeviceSettings != null) frmDeviceSettings.Dispose();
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
        /* options, feedback                                                */
        /* ---------------------------------------------------------------- */

        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (FrmMainOptions frm = new FrmMainOptions())
                frm.ShowDialog(this);
        }

        private void btnFeedback_Click(object sender, EventArgs e)
        {
            frmFeedback.ShowDialog(this);
        }

        /* ---------------------------------------------------------------- */
        /* help                                                             */
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Opens a file as the desktop does. Mono opens no document through the shell; there the
        /// desktop's opener (xdg-open) is started.
        /// </summary>
        static void OpenDocument(string szFile)
        {
            ProcessStartInfo psi = new ProcessStartInfo(szFile);
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                psi = new ProcessStartInfo("xdg-open", "\"" + szFile + "\"") { UseShellExecute = false };
            Process.Start(psi);
        }

        /// <summary>
        /// Writes the help of szKey, as the help window shows it, into a page and opens it
        /// in the system's browser.
        /// </summary>
        internal static void BrowseHelp(IWin32Window owner, string szKey)
        {
            string szFile = Path.Combine(Path.GetTempPath(), "Instrumentation.Help.html");
            File.WriteAllText(szFile, "<html><head><title>Help - " + WebUtility.HtmlEncode(szKey) + "</title></head><body><pre>" + WebUtility.HtmlEncode(Utils.Helper[szKey]) + "</pre></body></html>");
            try
            {
                OpenDocument(szFile);
            }
            catch (Win32Exception)
            {
                Utils.ShowWarning(owner, "No browser could be started on " + szFile + ".");
            }
        }

        private void mnuHelpBrowse_Click(object sender, EventArgs e)
        {
            BrowseHelp(this, "main");
        }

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
        /* system button: no action of its own                              */
        /* ---------------------------------------------------------------- */

        private void btnSys_Click(object sender, EventArgs e)
        {
        }

        /* ---------------------------------------------------------------- */
        /* updates                                                          */
        /* ---------------------------------------------------------------- */

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            mnuCheckUpdates_Click(sender, e);
        }

        /// <summary>
        /// Asks the update address of the settings (main.update.address) for the latest version,
        /// unless updates are disabled in the options or a check or download is under way.
        /// </summary>
        private void mnuCheckUpdates_Click(object sender, EventArgs e)
        {
            if ((TUpdateMode)Utils.cfgLast.Get("main.update.mode", (int)TUpdateMode.Enabled) == TUpdateMode.Disabled)
            {
                Utils.ShowWarning(this, "Updates are disabled in the options.");
                return;
            }
            string szAddress = Utils.cfgLast.Get("main.update.address", "");
            if (szAddress.Length == 0)
            {
                Utils.ShowWarning(this, "No update address is set (main.update.address).");
                return;
            }
            if (workUpdate.IsBusy || wc.IsBusy)
                return;
            workUpdate.RunWorkerAsync(szAddress);
        }

        /// <summary>
        /// The update address names a text of "key=value" lines: version, file (beside the text),
        /// size (bytes) and whatsnew. The result is the version.
        /// </summary>
        private void workUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            Uri uri = new Uri((string)e.Argument);
            string szVersion = null;
            using (WebClient wcInfo = new WebClient())
            {
                foreach (string szLine in wcInfo.DownloadString(uri).Split('\n'))
                {
                    int i = szLine.IndexOf('=');
                    if (i < 0)
                        continue;
                    string szKey = szLine.Substring(0, i).Trim().ToLowerInvariant();
                    string szVal = szLine.Substring(i + 1).Trim();
                    if (szKey == "version") szVersion = szVal;
                    else if (szKey == "file") { szUpdateFile = szVal; szUpdateLink = new Uri(uri, szVal).AbsoluteUri; }
                    else if (szKey == "size") int.TryParse(szVal, out cbUpdateSize);
                    else if (szKey == "whatsnew") szUpdateWhatsNew = szVal.Replace("\\n", Environment.NewLine);
                }
            }
            e.Result = szVersion;
        }

        /// <summary>
        /// True when szLatest names a later version than ver, e.g. 3.10 after 3.9.
        /// </summary>
        public static bool FNewer(string szLatest, Version ver)
        {
            Version verLatest;
            return Version.TryParse(szLatest, out verLatest) && verLatest > ver;
        }

        private void workUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Version ver = typeof(FrmMain2).Assembly.GetName().Version;
            if (e.Error != null)
            {
                Utils.ShowWarning(this, "The update check failed: " + e.Error.Message);
                return;
            }
            string szVersion = (string)e.Result;
            if (!FNewer(szVersion, ver) || string.IsNullOrEmpty(szUpdateFile))
            {
                MessageBox.Show(this, "You have the latest version (" + ver + ").", "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (DialogResult.Yes != MessageBox.Show(this, "Version " + szVersion + " is available." + Environment.NewLine + szUpdateWhatsNew + Environment.NewLine + Environment.NewLine + "Download " + szUpdateFile + "?", "Check for Updates", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                return;
            string szDir = Path.Combine(Path.GetTempPath(), "Instrumentation.Update");
            Directory.CreateDirectory(szDir);
            pbar.Value = 0;
            pbar.Visible = true;
            startdownload = DateTime.Now.Ticks;
            wc.DownloadFileAsync(new Uri(szUpdateLink), Path.Combine(szDir, Path.GetFileName(szUpdateFile)), Path.Combine(szDir, Path.GetFileName(szUpdateFile)));
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            long cb = (e.TotalBytesToReceive > 0) ? e.TotalBytesToReceive : cbUpdateSize;
            if (cb > 0)
                pbar.Value = (int)Math.Min(100, e.BytesReceived * 100 / cb);
        }

        /// <summary>
        /// The file downloaded is the installer run when the program exits.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            pbar.Visible = false;
            if (e.Error != null || e.Cancelled)
            {
                Utils.ShowWarning(this, "The download failed" + ((e.Error != null) ? ": " + e.Error.Message : "."));
                return;
            }
            fdoupdateonexit = (string)e.UserState;
            MessageBox.Show(this, szUpdateFile + " has been downloaded; it is installed when the program exits.", "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
