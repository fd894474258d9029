using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {

   /// <summary>
   /// The handlers and members of the supplies window that its designer part wires.
   /// </summary>
   public partial class FrmPwr {

      // Set once settings have been loaded, by the host or by Shown.
      private bool fLoaded;

      /* ---------------------------------------------------------------- */
      // window
      /* ---------------------------------------------------------------- */

      private void OnWindowMnuClick(object sender, EventArgs e) {
         if(WindowState == FormWindowState.Minimized) {
            WindowState = fWindowState == FormWindowState.Minimized ? FormWindowState.Normal : fWindowState;
         }
         Show();
         Activate();
      }

      private void FrmPwr_Shown(object sender, EventArgs e) {
         // A host that did not load the settings before Show gets the last ones here.
         if(!fLoaded) {
            LoadSettings(Utils.cfgLast);
         }
         PwrMag.Shown();
      }

      private void FrmPwr_Resize(object sender, EventArgs e) {
         if(WindowState != FormWindowState.Minimized) {
            fWindowState = WindowState;
         }
      }

      private void FrmPwr_FormClosing(object sender, FormClosingEventArgs e) {
         if(fLoaded && Utils.cfgLast != null && PwrAcq != null) {
            SaveSettings(Utils.cfgLast);
         }
      }

      private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
         Close();
      }

      /// <summary>
      /// Lets go of what the window shares with the rest of the program: the device events, the
      /// Window list, the plots and the supplies model (which gives VP+ and VP- back).
      /// </summary>
      private void UnstickAll() {
         if(pEventDevice != null) {
            OOControl.EventDevice -= pEventDevice;
            pEventDevice = null;
         }
         if(mnuW != null) {
            OOControl.ctxWindows.Items.Remove(mnuW);
            mnuW = null;
         }
         tmr.Stop();
         if(PwrSave != null) {
            PwrSave.Dispose();
            PwrSave = null;
         }
         if(PwrMag != null) {
            PwrMag.Dispose();
            PwrMag = null;
         }
         if(ucDockManager != null) {
            ucDockManager.Dispose();
            ucDockManager = null;
         }
         // The readouts let go of the model as they are disposed, so they go before it.
         for(int i = Controls.Count - 1; i >= 0; i--) {
            Controls[i].Dispose();
         }
         if(PwrAcq != null) {
            PwrAcq.Dispose();
            PwrAcq = null;
         }
         if(components != null) {
            components.Dispose();
         }
         Utils.DelIco(this);
      }

      /* ---------------------------------------------------------------- */
      // settings
      /* ---------------------------------------------------------------- */

      public void SaveSettings(AppSettings cfg) {
         Utils.SaveConfigWindow(this, cfg, "pwr");
         PwrAcq.SaveSettings(cfg);
         PwrMag.SaveSettings(cfg);
         cfg.Set("pwr.view.status", mnuViewStatus.Checked);
         cfg.Set("pwr.view.trackbars", mnuTrackBars.Checked);
      }

      public void LoadSettings(AppSettings cfg) {
         fLoaded = true;
         AppSettings apsub = Utils.WhichSettings(cfg, "pwr.load.location", true);
         Utils.LoadConfigWindow(this, apsub, "pwr", new Size((int)(Utils.pdpi * 680), (int)(Utils.pdpi * 440)));
         PwrAcq.LoadSettings(cfg);
         PwrMag.LoadSettings(cfg);
         mnuViewStatus.Checked = apsub.Get("pwr.view.status", true);
         mnuTrackBars.Checked = apsub.Get("pwr.view.trackbars", true);
         mnuTrackBars_CheckedChanged(null, null);
         OnEventConfig();
      }

      private void mnuLoadDefault_Click(object sender, EventArgs e) {
         PwrAcq.LoadSettings(Utils.cfgFactory);
         PwrMag.LoadSettings(Utils.cfgFactory);
         OnEventConfig();
      }

      /// <summary>
      /// The supplies' pages of src/OOPwrAcqProp.cs, one tab each; edits apply at once.
      /// </summary>
      private void optionsToolStripMenuItem_Click(object sender, EventArgs e) {
         using(FrmOptions frm = new FrmOptions("Supplies - Options", new string[] { "General", "Display", "Colors" },
            new object[] { new OOPwrProp(PwrAcq), new OOPwrPropDisplay(PwrAcq), new OOPwrPropColors(PwrAcq) }))
            frm.ShowDialog(this);
      }

      /* ---------------------------------------------------------------- */
      // model events
      /* ---------------------------------------------------------------- */

      /// <summary>
      /// Without a device the supplies cannot be set.
      /// </summary>
      private void OnDevice() {
         bool fConnected = !OOControl.IsNotConnected;
         tlp.Enabled = fConnected;
         btnPlot.Enabled = fConnected;
         mnuViewCustom.Enabled = fConnected;
         if(!fConnected) {
            lblSts.Text = "Device not connected";
         }
      }

      private void OnDrawStyle() {
         Font f = PwrAcq.DrawStyle.Font;
         if(f != null) {
            menuStrip1.Font = f;
            stsStrip.Font = f;
         }
         PerformLayout();
      }

      private void OnEventConfig() {
         mnuOffReadings.Checked = PwrAcq.InactiveReadings;
      }

      /// <summary>
      /// The status bar tells a failed reading.
      /// </summary>
      private void OnEventAcq() {
         if(PwrAcq.Status == TPwrSts.Error) {
            lblSts.Text = "Error reading the supplies";
         }
      }

      /// <summary>
      /// The USB supply of the device, read each second.
      /// </summary>
      private unsafe void tmr_Tick(object sender, EventArgs e) {
         if(OOControl.IsNotConnected || OOControl.stsinst == null || PwrAcq == null) {
            return;
         }
         if(PwrAcq.Status == TPwrSts.Error) {
            return;
         }
         lblSts.Text = "USB: " + Utils.NiceValue(OOControl.stsinst->Vusb, 0.01, "V") + "  " +
            Utils.NiceValue(OOControl.stsinst->Iusb, 0.001, "A") + "  Temperature: " +
            Utils.NiceValue(OOControl.stsinst->Temp, 0.1, "°C");
      }

      /* ---------------------------------------------------------------- */
      // view menu and plots
      /* ---------------------------------------------------------------- */

      /// <summary>
      /// A new plot starts with the read-back of VP+, VP- and Vcc.
      /// </summary>
      private void OnViewClick(object sender, EventArgs e) {
         PwrMag.AddView("default", 0);
      }

      private void mnuViewCustom_Click(object sender, EventArgs e) {
         OnViewClick(sender, e);
      }

      /// <summary>
      /// Exports the plot in front, else the first one.
      /// </summary>
      private void mnuFileSave_Click(object sender, EventArgs e) {
         OOPwrDock dock = ucDockManager.TopUCDock as OOPwrDock;
         if(dock == null) {
            dock = PwrMag[0];
         }
         if(dock == null) {
            Utils.ShowWarning(this, "There is no plot to export. Use Add Plot first.");
            return;
         }
         PwrSave.DoEventSave(dock);
      }

      private void mnuOffReadings_Click(object sender, EventArgs e) {
         PwrAcq.InactiveReadings = mnuOffReadings.Checked;
      }

      /// <summary>
      /// The sliders beside the voltage, current and reference boxes.
      /// </summary>
      private void mnuTrackBars_CheckedChanged(object sender, EventArgs e) {
         foreach(OOMagicCbo cbo in new OOMagicCbo[] { cboAdjPV, cboAdjPA, cboAdjNV, cboAdjNA, cboRef1, cboRef2 }) {
            cbo.TrackVisible = mnuTrackBars.Checked;
         }
      }

      private void mnuViewStatus_CheckedChanged(object sender, EventArgs e) {
         stsStrip.Visible = mnuViewStatus.Checked;
      }

      /// <summary>
      /// The View menu stays open while its check items are toggled.
      /// </summary>
      private void OnDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e) {
         if(e.CloseReason != ToolStripDropDownCloseReason.ItemClicked) {
            return;
         }
         foreach(ToolStripItem it in viewToolStripMenuItem.DropDownItems) {
            ToolStripMenuItem m = it as ToolStripMenuItem;
            if(m != null && m.Selected && m.CheckOnClick) {
               e.Cancel = true;
               return;
            }
         }
      }

      private void tlp_Resize(object sender, EventArgs e) {
      }
   }
}
