/*
 * Holds the oscilloscope window's event handlers and menu commands, all working on the shared
 * pModel (capture and channels), pSave (files, clipboard text, recording) and MagMags (the plots).
 * Resize records the last non-minimized state in fWindowState, and OnWindowMnuClick restores it.
 * Shown loads the last settings when the host has not loaded any, then brings the menus and
 * channel strip into line. Model events refresh menu enabled and checked states from the device
 * and from pChannels.UseLog. ReleaseResources first detaches from the shared OOControl objects and
 * the model's events, then disposes the helpers, the child controls, the model and the components,
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The handlers and members of the oscilloscope window that its designer part wires.
    /// </summary>
    public partial class FrmOsc2
    {
        // Set once settings have been loaded, by the host or by Shown.
        private bool fLoaded;
        // The no-trigger warning is shown once per waiting period.
        private bool fWarned;

        /* ---------------------------------------------------------------- */
        // window
        /* ---------------------------------------------------------------- */

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // Restores the window to the state it had before it was minimized.
            if (WindowState == FormWindowState.Minimized)
            {
                // fWindowState is only written while the window is not minimized, and the fallback
                // to Normal means a restore never leaves the window minimized.
                WindowState = fWindowState == FormWindowState.Minimized ? FormWindowState.Normal : fWindowState;
            }
            // Show first makes a hidden window visible again, so that Activate can bring it to the
            // front.
            Show();
            Activate();
        }

        private void FrmOsc2_Shown(object sender, EventArgs e)
        {
            // A host that did not load the settings before Show gets the last ones here.
            if (!fLoaded)
            {
                LoadSettings(Utils.cfgLast);
            }
            // The menus are synced to the loaded channel state, and the channel strip is clamped
            // now that the client size is final; pnlMain_Resize ignores its arguments, so nulls
            // are passed.
            OnEventConfig();
            pnlMain_Resize(null, null);
        }

        private void FrmOsc2_VisibleChanged(object sender, EventArgs e)
        {
            // The extra zoom windows follow the main window.
            if (pFrmOsc2Views == null)
            {
                return;
            }
            for (int i = 0; i < pFrmOsc2Views.Count; i++)
            {
                // Entries that are null or already disposed are skipped, so the list may hold
                // closed views.
                if (pFrmOsc2Views[i] != null && !pFrmOsc2Views[i].IsDisposed)
                {
                    pFrmOsc2Views[i].Visible = Visible;
                }
            }
        }

        private void FrmOsc2_Resize(object sender, EventArgs e)
        {
            // The minimized state is never stored, so OnWindowMnuClick always has a state it can
            // restore to.
            if (WindowState != FormWindowState.Minimized)
            {
                fWindowState = WindowState;
            }
        }

        private void FrmOsc2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The capture stops and the window's settings are kept for the next start.
            if (pModel != null)
            {
                pModel.Stop();
            }
            // The settings are saved only after they have been loaded, so a window closed before
            // that cannot overwrite the last settings with its blank start state.
            if (fLoaded && Utils.cfgLast != null)
            {
                SaveSettings(Utils.cfgLast);
            }
        }

        private void FrmOsc2_DragOver(object sender, DragEventArgs e)
        {
            // The effect starts as None, and only a single file that exists gets Copy; folders,
            // several files and other data are refused.
            e.Effect = DragDropEffects.None;
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            string[] rgsz = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (rgsz != null && rgsz.Length == 1 && File.Exists(rgsz[0]))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void FrmOsc2_DragDrop(object sender, DragEventArgs e)
        {
            string[] rgsz = e.Data.GetData(DataFormats.FileDrop) as string[];
            // The existence check is done only in DragOver, and here only the count is checked
            // again before the path goes to pSave.DoOpen.
            if (rgsz == null || rgsz.Length != 1)
            {
                return;
            }
            pSave.DoOpen(rgsz[0]);
        }

        private void mnuFileNew_Click(object sender, EventArgs e)
        {
            raise_EventNew();
        }

        private void ReleaseResources()
        {
            // Unsubscribing from the shared OOControl event and removing mnuW from the shared
            // ctxWindows means the shared objects stop referring to this form.
            if (pEventDevice != null)
            {
                OOControl.EventDevice -= pEventDevice;
                pEventDevice = null;
            }
            if (tmrWarning != null)
            {
                tmrWarning.Stop();
            }
            if (mnuW != null)
            {
                OOControl.ctxWindows.Items.Remove(mnuW);
            }
            if (pModel != null)
            {
                // Removing a newly created delegate works because delegates compare equal when
                // their target and method match.
                pModel.pChannels.DrawStyle.EventStyle -= new SimpleEvent(this.OnEventStyle);
                pModel.pChannels.EventChannelAdd -= new SimpleEventObject(this.OnChannelAdd);
                pModel.pChannels.EventChannelRemove -= new SimpleEventObject(this.OnChannelRemove);
                pModel.pChannels.EventConfig -= new SimpleEvent(this.OnEventConfig);
            }
            if (pSave != null)
            {
                pSave.Dispose();
                pSave = null;
            }
            if (pFrmOsc2Views != null)
            {
                // Each helper is set to null after Dispose, so a second call to ReleaseResources
                // skips it.
                pFrmOsc2Views.Dispose();
                pFrmOsc2Views = null;
            }
            if (MagMags != null)
            {
                MagMags.Dispose();
                MagMags = null;
            }
            if (ucDockManager != null)
            {
                ucDockManager.Dispose();
                ucDockManager = null;
            }
            // The bars, strips and plots let go of the model as they are disposed, so they go
            // before it.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end because disposing a control removes it from Controls,
                // which would shift the indices of a forward loop.
                Controls[i].Dispose();
            }
            if (pModel != null)
            {
                pModel.Dispose();
                pModel = null;
            }
            if (components != null)
            {
                components.Dispose();
            }
        }

        /* ---------------------------------------------------------------- */
        // model events
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The device changed: the run items follow the connection, the logic channels the
        /// device's pins.
        /// </summary>
        private unsafe void OnEventDevice()
        {
            bool fConnected = !OOControl.IsNotConnected;
            mnuEditRun.Enabled = fConnected;
            mnuEditSingle.Enabled = fConnected;
            mnuRecord.Enabled = fConnected;
            // instinfo is a raw pointer, so it is checked for null before fLog is read. The logic
            // items are enabled only when the device is connected and reports a nonzero fLog.
            bool fLog = fConnected && OOControl.instinfo != null && OOControl.instinfo->fLog != 0;
            mnuViewAnalyzer.Enabled = fLog;
            mnuAddDig.Enabled = fLog;
            if (tsTools != null && tsTools.btnAnalyzer != null)
            {
                tsTools.btnAnalyzer.Enabled = fLog;
            }
            // OnEventConfig then sets the checked states from the model, which may now differ from
            // the enabled states.
            OnEventConfig();
        }

        private void OnEventConfig()
        {
            if (pModel == null)
            {
                return;
            }
            // UseLog decides both the Analyzer check mark and whether the event view and the
            // signal, bus and interpreter buttons can be used.
            bool fLog = pModel.pChannels.UseLog;
            mnuViewAnalyzer.Checked = fLog;
            mnuViewEvents.Enabled = fLog;
            btnAddSignal.Enabled = fLog;
            btnAddBus.Enabled = fLog;
            btnAddInt.Enabled = fLog;
            if (tsTools != null)
            {
                if (tsTools.btnAnalyzer != null) tsTools.btnAnalyzer.Checked = fLog;
                if (tsTools.btnDigEvents != null) tsTools.btnDigEvents.Enabled = fLog;
            }
        }

        private void OnEventStyle()
        {
            Font f = pModel.pChannels.DrawStyle.Font;
            menuStrip1.Font = f;
            stsStrip.Font = f;
            if (tsTools != null)
            {
                tsTools.Font = f;
            }
            // The strips can change height with the new font, so the layout is redone.
            PerformLayout();
        }

        /// <summary>
        /// Rebuilds the Show and Hide Channel menus; the first nine channels get Alt+n (show) and
        /// Ctrl+n (hide).
        /// </summary>
        private void OnChannelRemove(object o)
        {
            mnuChannelShow.DropDownItems.Clear();
            mnuChannelHide.DropDownItems.Clear();
            for (int i = 0; i < pModel.pChannels.Count; i++)
            {
                OOScopeChannel ch = pModel.pChannels[i];
                // Null entries and the channel passed in as o are left out of both menus.
                if (ch == null || ch == o)
                {
                    continue;
                }
                ToolStripMenuItem mShow = new ToolStripMenuItem(ch.LName);
                mShow.Tag = ch;
                ToolStripMenuItem mHide = new ToolStripMenuItem(ch.LName);
                mHide.Tag = ch;
                // i is the channel's position in the list, not in the menu, so the keys stay tied
                // to list positions even when entries are skipped. For example, the channel at
                // index 2 gets Alt+3 and Ctrl+3, and index 8 gets Alt+9.
                if (i < 9)
                {
                    mShow.ShortcutKeys = Keys.Alt | (Keys.D1 + i);
                    mHide.ShortcutKeys = Keys.Control | (Keys.D1 + i);
                }
                mnuChannelShow.DropDownItems.Add(mShow);
                mnuChannelHide.DropDownItems.Add(mHide);
            }
        }

        private void mnuChannelShow_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            OOScopeChannel ch = e.ClickedItem.Tag as OOScopeChannel;
            if (ch == null)
            {
                return;
            }
            ch.Enabled = true;
            // The channel is enabled before BringToFront, so a hidden channel is shown on top.
            pModel.pChannels.BringToFront(ch);
        }

        private void mnuChannelHide_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            OOScopeChannel ch = e.ClickedItem.Tag as OOScopeChannel;
            if (ch != null)
            {
                ch.Enabled = false;
            }
        }

        /// <summary>
        /// The selection of the main view was activated: the zoom view showing it comes forward.
        /// </summary>
        private void OnEventActive(object o)
        {
            OOScopeViewOnSelection sel = o as OOScopeViewOnSelection;
            // Only a selection that has just become active counts, and MagMags[0] must exist,
            // since its zoom view is the one focused.
            if (sel == null || !sel.Active || MagMags == null || MagMags[0] == null)
            {
                return;
            }
            OOMagZoom mag = MagMags[0].magZoom;
            if (mag != null && mag.ucDock != null)
            {
                mag.ucDock.DoFocus(false);
            }
        }

        private void OnEventTopDock()
        {
            UCDock2 uc = ucDockManager != null ? ucDockManager.TopUCDock : null;
            // The menu names the top dock panel, or reads just "Dock" when no panel is docked.
            mnuTopDock.Text = uc != null ? "Dock: " + uc.Title : "Dock";
        }

        /// <summary>
        /// The View menu stays open while its check items are toggled.
        /// </summary>
        private void OnViewClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Other close reasons, such as clicking outside the menu or pressing Escape, close the
            // menu as usual.
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                return;
            }
            foreach (ToolStripItem it in viewToolStripMenuItem.DropDownItems)
            {
                ToolStripMenuItem m = it as ToolStripMenuItem;
                // The selected item is the one that was clicked; only check items keep the menu
                // open, so plain commands still close it.
                if (m != null && m.Selected && m.CheckOnClick)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// With Normal trigger and no trigger for five seconds, a balloon on the trigger mode tells
        /// why nothing is shown.
        /// </summary>
        private void tmrWarning_Tick(object sender, EventArgs e)
        {
            if (pModel == null || tsTrigger == null)
            {
                return;
            }
            if (!pModel.IsRunning || pModel.WarningNoTrigger == 0)
            {
                // Clearing fWarned when the capture stops or a trigger arrives lets the next
                // waiting period warn again.
                fWarned = false;
                return;
            }
            // The warning appears once, only after WarningNoTrigger reaches 5000, and only in
            // Normal trigger mode.
            if (fWarned || pModel.WarningNoTrigger < 5000 || pModel.pChannels.TriggerMode.Text != OOScopeValueTriggerMode.szNormal)
            {
                return;
            }
            fWarned = true;
            Control c = tsTrigger.cboTriggerMode;
            // The balloon is placed at the middle of the combo's bottom edge and stays for 5000
            // ms.
            tippp.Show("No trigger event detected." + Environment.NewLine +
                "Check the trigger source, level and condition, or use Auto trigger mode.",
                c, c.Width / 2, c.Height, 5000);
        }

        /* ---------------------------------------------------------------- */
        // control menu
        /* ---------------------------------------------------------------- */

        private void btnAuto_Click(object sender, EventArgs e)
        {
            tsTrigger.OnAutoClick(sender, e);
        }

        private void mnuRecord_Click(object sender, EventArgs e)
        {
            pSave.DoRecord();
        }

        private void mnuAddTab_Click(object sender, EventArgs e)
        {
            tsTrigger.OnSaveClick(sender, e);
        }

        private void mnuAddRef_DropDownOpening(object sender, EventArgs e)
        {
            tsTrigger.OnRefInit();
        }

        private void mnuAddRef_Click(object sender, EventArgs e)
        {
            // The reference list is filled before the drop-down opens. The DropDownOpening handler
            // does the same when the menu is opened by hovering.
            tsTrigger.OnRefInit();
            mnuAddRef.ShowDropDown();
        }

        private void mnuAddMath_Click(object sender, EventArgs e)
        {
            mnuAddMath.ShowDropDown();
        }

        private void btnAddSignal_Click(object sender, EventArgs e)
        {
            DoAddDigital(0);
        }

        private void btnAddBus_Click(object sender, EventArgs e)
        {
            DoAddDigital(1);
        }

        private void btnAddInt_Click(object sender, EventArgs e)
        {
            DoAddDigital(2);
        }

        /// <summary>
        /// Adds logic signals (0), a bus (1) or an interpreter (2) through the digital panel of
        /// the main plot, turning the logic channels on first.
        /// </summary>
        public void DoAddDigital(int i)
        {
            // The whole chain down to the analog panel must exist; otherwise nothing is added and
            // UseLog is left unchanged.
            if (MagMags == null || MagMags[0] == null || MagMags[0].dockTime == null || MagMags[0].dockTime.pnlAna == null)
            {
                return;
            }
            if (!pModel.pChannels.UseLog)
            {
                pModel.pChannels.UseLog = true;
            }
            UCDigTools ts = MagMags[0].dockTime.pnlAna.ts;
            // Any value other than 0 or 1 selects the interpreter item.
            ToolStripMenuItem m = i == 0 ? ts.mnuAddSignal : i == 1 ? ts.mnuAddBus : ts.mnuAddInt;
            if (m != null)
            {
                // PerformClick runs the digital panel's own menu handler, so this path behaves the
                // same as that menu.
                m.PerformClick();
            }
        }

        private void mnuViewAnalyzer_Click(object sender, EventArgs e)
        {
            // The toggle is followed by OnEventConfig so the check marks and buttons match the new
            // state.
            pModel.pChannels.UseLog = !pModel.pChannels.UseLog;
            OnEventConfig();
        }

        /* ---------------------------------------------------------------- */
        // view menu
        /* ---------------------------------------------------------------- */

        private void mnuToolAdvanced_CheckedChanged(object sender, EventArgs e)
        {
            tsTrigger.Advanced = mnuToolAdvanced.Checked;
        }

        private void mnuToolView_CheckedChanged(object sender, EventArgs e)
        {
            tsTools.Visible = mnuToolView.Checked;
        }

        private void mnuToolChannels_CheckedChanged(object sender, EventArgs e)
        {
            // Without the channel strip, the trigger bar shows one channel at a time instead.
            tsTrigger.tsChannels.Visible = mnuToolChannels.Checked;
            tsTrigger.Compact = !mnuToolChannels.Checked;
        }

        private void mnuViewStatus_CheckedChanged(object sender, EventArgs e)
        {
            stsStrip.Visible = mnuViewStatus.Checked;
        }

        /// <summary>
        /// The channel strip takes at most a third of the window width.
        /// </summary>
        private void pnlMain_Resize(object sender, EventArgs e)
        {
            if (tsTrigger == null || tsTrigger.tsChannels == null)
            {
                return;
            }
            // For example, a 900-pixel-wide panel caps the strip at 300; a narrower strip keeps
            // its width, and OnEventSize then lays it out again.
            int wMax = pnlMain.ClientSize.Width / 3;
            if (tsTrigger.tsChannels.Width > wMax)
            {
                tsTrigger.tsChannels.Width = wMax;
            }
            tsTrigger.tsChannels.OnEventSize();
        }

        /* ---------------------------------------------------------------- */
        // edit menu
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Copies the samples shown in the main view: a time column and one column per enabled
        /// channel, separated like the system list separator.
        /// </summary>
        private void mnuCopyText_Click(object sender, EventArgs e)
        {
            // Only the range visible in the main view is copied. Clipboard.SetText rejects null or
            // empty text, so the clipboard is set only when there is data.
            string sz = pSave.DataText(pModel.rgView[0].ViewVisible);
            if (!string.IsNullOrEmpty(sz))
            {
                Clipboard.SetText(sz);
            }
        }

        /// <summary>
        /// Copies the main plot with its rulers as a picture.
        /// </summary>
        private void mnuCopyImage_Click(object sender, EventArgs e)
        {
            Control c = MagMags[0].dockTime;
            // Bitmap cannot have a zero width or height, so a collapsed plot still gets a 1×1
            // image.
            using (Bitmap bmp = new Bitmap(Math.Max(1, c.Width), Math.Max(1, c.Height)))
            {
                c.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                Clipboard.SetImage(bmp);
            }
        }

        private void mnuCopyWindow_Click(object sender, EventArgs e)
        {
            // The form's full bounds are used, so the border and title bar are included in the
            // picture.
            using (Bitmap bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                Clipboard.SetImage(bmp);
            }
        }

        /* ---------------------------------------------------------------- */
        // settings menu
        /* ---------------------------------------------------------------- */

        private void mnuOptions_Click(object sender, EventArgs e)
        {
            // The page titles and property objects are matched by index: General shows
            // acquisition, Display shows display and Colors shows colors.
            using (FrmOptions frm = new FrmOptions("Oscilloscope - Options", new string[] { "General", "Display", "Colors" },
                new object[] { new OOPropAcq(pModel), new OOPropDisplay(pModel), new OOPropColorss(pModel) }))
            {
                frm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Every setting back to the factory value: an empty settings store answers each key with
        /// its default.
        /// </summary>
        private void loadDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The capture is stopped before the reload, and pSave.LoadSettings reads the "osc"
            // keys.
            pModel.Stop();
            pSave.LoadSettings(Utils.cfgFactory, "osc");
            // UseLog can change with the reload, so the Analyzer check mark is set again.
            mnuViewAnalyzer.Checked = pModel.pChannels.UseLog;
        }
    }
}
