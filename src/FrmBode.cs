/*
 * Builds the window around a frequency sweep model, OOBode, and keeps the controls and the model
 * in step. The constructor creates the model first, binds tool strip combos to its values, docks a
 * plot and five views, subscribes to the model's status event and loads settings. After that, each
 * status event rewrites the run button and the status text. Closing saves the window, model, dock
 * and view settings under the key "bode". Dispose unhooks the status handler before anything else,
 * then tears down views, dock, tabs, model and the shared Window menu entry.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// The network analyzer window, built like FrmOsc2 and FrmAwg: it owns the model OOBode(this,
	/// null), a dock manager with the Bode plot and the views of UCBodeMags, the snapshot tabs, and
	/// a tool bar with Run/Stop, the sweep settings and Snapshot.
	/// </summary>
	public partial class FrmBode : Form
	{
		private System.ComponentModel.IContainer components;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem mnuFile, mnuFileExit, mnuView, mnuSettings, mnuSettingsOptions, mnuWindow;
		private ToolStripMenuItem mnuViewTime, mnuViewFFT, mnuViewNyquist, mnuViewNichols, mnuViewRX;
		private ToolStrip tsMain, tsView;
		private StatusStrip stsStrip;
		private ToolStripStatusLabel lblSts;
		private Panel pnlCenter;

		public OOBode Bode;
		public UCBodeMags Mags;
		public UCBodeTabs tsTabs;
		private UCDockManager ucDockManager;
		private OOTSChkBtn btnRun;
		private ToolStripButton btnSnapshot;
		private ToolStripMenuItem mnu, mnuW;
		private MenuHelp mnuHelp;
		private HelpHover helpHover;
		private SimpleEvent pEventStatus;

		public FrmBode(string szPre, string szText)
		{
			// fSuccess becomes true only as the try block's last step, so the finally block
			// disposes the base form whenever any earlier step throws.
			bool fSuccess = false;
			try
			{
				this.Text = szPre + szText;
				this.InitializeComponent();

				// The Window drop-down is the shared ctxWindows list; this form adds its own
				// entry, with a "Main Window" item that brings it forward, and Dispose removes
				// that entry again.
				mnuWindow.DropDown = OOControl.ctxWindows;
				mnuW = new ToolStripMenuItem(szText);
				OOControl.ctxWindows.Items.Add(mnuW);
				mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
				mnuW.DropDownItems.Add(mnu);
				Stick.Add(this);

				// Helper.frmHelp points at this form during construction and is reset to null at
				// the end of the constructor.
				helpHover = Utils.Helper.Add(this, this.lblSts, null);
				Icon = Utils.imgList.DigiIcon;
				mnuFileExit.Image = Utils.imgList["delete"];
				mnuSettingsOptions.Image = Utils.imgList["options"];
				mnuHelp = new MenuHelp(this, helpHover, "bode");
				menuStrip1.Items.Add(mnuHelp);
				Utils.Helper.frmHelp = this;

				// The model must exist before the tool strips are built, because every button and
				// combo below reads its values and its DrawStyle.
				Bode = new OOBode(this, null);

				// tool bar: run, sweep, snapshot
				btnRun = new OOTSChkBtn(Bode.DrawStyle);
				btnRun.btn.Click += new EventHandler(OnRunClick);
				tsMain.Items.Add(btnRun);
				Utils.Helper.Add(btnRun.btn, "Run the sweep repeatedly, or stop it.");
				tsMain.Items.Add(new ToolStripSeparator());
				// Each value gets a label from its Name followed by a combo bound to that value,
				// with width argument 80.
				foreach (OOValue v in new OOValue[] { Bode.FreqStart, Bode.FreqStop, Bode.Steps, Bode.Amplitude, Bode.Offset })
				{
					tsMain.Items.Add(new ToolStripLabel(v.Name + ":"));
					tsMain.Items.Add(new OOTSCombo(v, Bode.DrawStyle, 80));
				}
				tsMain.Items.Add(new ToolStripSeparator());
				btnSnapshot = new ToolStripButton("Snapshot", null, OnSnapshotClick);
				tsMain.Items.Add(btnSnapshot);
				Utils.Helper.Add(btnSnapshot, "Keep the sweep shown as a snapshot tab.");

				// views and scales
				tsView.Items.Add(new ToolStripLabel("Magnitude"));
				foreach (OOValue v in new OOValue[] { Bode.MagTop, Bode.MagRange })
				{
					tsView.Items.Add(new ToolStripLabel(v.Name + ":"));
					tsView.Items.Add(new OOTSCombo(v, Bode.DrawStyle, 60));
				}
				tsView.Items.Add(new ToolStripLabel("Phase"));
				foreach (OOValue v in new OOValue[] { Bode.PhaseTop, Bode.PhaseRange })
				{
					tsView.Items.Add(new ToolStripLabel(v.Name + ":"));
					tsView.Items.Add(new OOTSCombo(v, Bode.DrawStyle, 60));
				}
				tsView.Items.Add(new ToolStripSeparator());
				// These five buttons are passed to the views below by index, in the order of rgsz:
				// index 0, "Time", goes to magTime and index 4, "Impedance", goes to magRX.
				ToolStripButton[] rgbtn = new ToolStripButton[5];
				string[] rgsz = { "Time", "FFT", "Nyquist", "Nichols", "Impedance" };
				for (int i = 0; i < rgbtn.Length; i++)
				{
					rgbtn[i] = new ToolStripButton(rgsz[i]);
					tsView.Items.Add(rgbtn[i]);
				}

				ucDockManager = new UCDockManager(this, false);
				pnlCenter.Controls.Add(ucDockManager);
				tsTabs = new UCBodeTabs(Bode.Tabs);
				pnlCenter.Controls.Add(tsTabs);

				Mags = new UCBodeMags();
				Mags.bodePlot = new UCBodePlot(Bode);
				// The Bode plot fills the dock, and each view receives the dock manager, the
				// Window menu, its own View menu item and its button.
				ucDockManager.Add(Mags.bodePlot, DockStyle.Fill);
				Mags.magTime = new UCBodeMagTime(Bode, ucDockManager, mnuWindow, mnuViewTime, rgbtn[0]);
				Mags.magFFT = new UCBodeMagFFT(Bode, ucDockManager, mnuWindow, mnuViewFFT, rgbtn[1]);
				Mags.magNyquist = new UCBodeMagNyquist(Bode, ucDockManager, mnuWindow, mnuViewNyquist, rgbtn[2]);
				Mags.magNichols = new UCBodeMagNichols(Bode, ucDockManager, mnuWindow, mnuViewNichols, rgbtn[3]);
				Mags.magRX = new UCBodeMagRX(Bode, ucDockManager, mnuWindow, mnuViewRX, rgbtn[4]);

				// The delegate is kept in a field so that Dispose can remove this same instance
				// from EventStatus.
				pEventStatus = new SimpleEvent(OnEventStatus);
				Bode.EventStatus += pEventStatus;

				// Settings load only after all views exist, because LoadSettings passes them their
				// settings. The direct OnEventStatus call shows the initial state before the model
				// raises any event.
				LoadSettings(Utils.cfgLast, "bode");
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
			this.mnuFile = new System.Windows.Forms.ToolStripMenuItem("&File");
			this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem("&Close");
			this.mnuView = new System.Windows.Forms.ToolStripMenuItem("&View");
			this.mnuViewTime = new System.Windows.Forms.ToolStripMenuItem("&Time");
			this.mnuViewFFT = new System.Windows.Forms.ToolStripMenuItem("&FFT");
			this.mnuViewNyquist = new System.Windows.Forms.ToolStripMenuItem("&Nyquist");
			this.mnuViewNichols = new System.Windows.Forms.ToolStripMenuItem("N&ichols");
			this.mnuViewRX = new System.Windows.Forms.ToolStripMenuItem("&Impedance");
			this.mnuSettings = new System.Windows.Forms.ToolStripMenuItem("&Settings");
			this.mnuSettingsOptions = new System.Windows.Forms.ToolStripMenuItem("O&ptions");
			this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem("&Window");
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.tsView = new System.Windows.Forms.ToolStrip();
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
			this.mnuSettings,
			this.mnuWindow});
			this.menuStrip1.Name = "menuStrip1";
			this.mnuFile.DropDownItems.Add(this.mnuFileExit);
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuViewTime,
			this.mnuViewFFT,
			this.mnuViewNyquist,
			this.mnuViewNichols,
			this.mnuViewRX});
			this.mnuSettings.DropDownItems.Add(this.mnuSettingsOptions);
			this.mnuSettingsOptions.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P;
			this.mnuSettingsOptions.Click += new System.EventHandler(this.mnuOptions_Click);
			this.mnuWindow.Name = "Window";
			// 
			// tsMain, tsView
			// 
			this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsMain.Name = "tsMain";
			this.tsView.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsView.Name = "tsView";
			// 
			// stsStrip
			// 
			this.stsStrip.Items.Add(this.lblSts);
			this.stsStrip.Name = "stsStrip";
			this.lblSts.Name = "lblSts";
			this.lblSts.Spring = true;
			this.lblSts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlCenter
			// 
			this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlCenter.Name = "pnlCenter";
			// 
			// FrmBode
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1000, 700);
			this.Controls.Add(this.pnlCenter);
			this.Controls.Add(this.stsStrip);
			this.Controls.Add(this.tsView);
			this.Controls.Add(this.tsMain);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "FrmBode";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmBode_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmBode_FormClosed);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.stsStrip.ResumeLayout(false);
			this.stsStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/* ---------------------------------------------------------------- */

		/// <summary>The run button and the status bar show the state and the sweep's progress.</summary>
		private void OnEventStatus()
		{
			// While running, the step shown is StepIndex + 1, so index 4 of 50 reads "step 5 of
			// 50". When stopped, it shows CSteps of tab 0 instead. The frequency is appended only
			// while running and when hzLast is above zero.
			bool fRun = Bode.IsRunning;
			btnRun.btn.Text = fRun ? "Stop" : "Run";
			btnRun.btn.Image = Utils.imgList[fRun ? "stop16" : "run16"];
			OOBodeTab t = Bode.Tabs[0];
			string sz = Bode.State.Text;
			if (t != null && t.NSteps > 0)
				sz += "   step " + (fRun ? Bode.StepIndex + 1 : t.CSteps) + " of " + t.NSteps;
			if (fRun && Bode.hzLast > 0)
				sz += "   " + Utils.NiceValue(Bode.hzLast, Bode.hzLast / 1000, "Hz");
			helpHover.Status = sz;
		}

		public void OnRunClick(object sender, EventArgs e)
		{
			// The single button toggles the sweep, choosing by IsRunning rather than by the
			// button's text.
			if (Bode.IsRunning)
				Bode.Stop();
			else
				Bode.Run();
		}

		public void OnSnapshotClick(object sender, EventArgs e)
		{
			Bode.Tabs.Snapshot();
		}

		private void OnWindowMnuClick(object sender, EventArgs e)
		{
			// The form is restored from minimized first, because Show and Activate alone leave it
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

		private void FrmBode_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Settings are saved only when the model exists and a last-used configuration is
			// present.
			if (Bode != null && Utils.cfgLast != null)
				SaveSettings(Utils.cfgLast, "bode");
		}

		private void FrmBode_FormClosed(object sender, FormClosedEventArgs e)
		{
			Utils.DelIco(this);
		}

		/* ---------------------------------------------------------------- */

		public void SaveSettings(AppSettings cfg, string szKey)
		{
			// Save order is the window, then the model, then the dock layout, then each of the
			// five views under the same key.
			Utils.SaveConfigWindow(this, cfg, szKey);
			Bode.SaveSettings(cfg);
			ucDockManager.SaveSettings(cfg, szKey);
			foreach (UCMag m in new UCMag[] { Mags.magTime, Mags.magFFT, Mags.magNyquist, Mags.magNichols, Mags.magRX })
				m.SaveSettings(cfg, szKey);
		}

		public void SaveSettings(AppSettings cfg)
		{
			SaveSettings(cfg, "bode");
		}

		/// <summary>
		/// At start the options may choose the default settings instead of last time's; location
		/// and views load only where the options keep them.
		/// </summary>
		public void LoadSettings(AppSettings cfg, string szKey)
		{
			// The defaults replace the last-used settings only when loading from cfgLast with
			// "bode.load.default" set; any other cfg passed in loads as given.
			if (cfg == Utils.cfgLast && Utils.cfgLast.Get("bode.load.default", false))
				cfg = Utils.cfgDefault;
			AppSettings apsub = Utils.WhichSettings(cfg, "bode.load.location", true);
			// The fallback size is 1000 by 700 scaled by pdpi, so a pdpi of 1.5 gives 1500 by
			// 1050.
			Size sz = new Size((int)(Utils.pdpi * 1000), (int)(Utils.pdpi * 700));
			Utils.LoadConfigWindow(this, apsub, szKey, sz);
			Bode.LoadSettings(cfg);
			apsub = Utils.WhichSettings(cfg, "bode.load.view", true);
			// The views load before the dock layout, and both use the subset chosen by
			// "bode.load.view".
			foreach (UCMag m in new UCMag[] { Mags.magTime, Mags.magFFT, Mags.magNyquist, Mags.magNichols, Mags.magRX })
				m.LoadSettings(apsub, szKey);
			ucDockManager.LoadSettings(apsub, szKey);
		}

		public void LoadSettings(AppSettings cfg)
		{
			LoadSettings(cfg, "bode");
		}

		/// <summary>
		/// Settings > Options opens FrmBodeOptions over the model; its configuration buttons save
		/// the settings as the default and load the factory ones.
		/// </summary>
		private void mnuOptions_Click(object sender, EventArgs e)
		{
			// Both option buttons act on the model only: Save writes its settings to cfgDefault
			// and Restore loads cfgFactory, leaving the window and view settings unchanged. The
			// using block disposes the dialog once ShowDialog returns.
			using (FrmBodeOptions frm = new FrmBodeOptions(Bode))
			{
				frm.btnCfgSave.Click += delegate { Bode.SaveSettings(Utils.cfgDefault); };
				frm.btnCfgRestore.Click += delegate { Bode.LoadSettings(Utils.cfgFactory); };
				frm.ShowDialog(this);
			}
		}

		/// <summary>
		/// Detaches from the model, then disposes the views, the dock manager, the model and the
		/// Window menu entry.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The status handler is removed first, so the model raises no status callback
					// into controls that are being disposed. Each field is set to null after
					// disposal so a repeated Dispose skips it, and base.Dispose runs in finally
					// even if a step throws.
					if (Bode != null)
						Bode.EventStatus -= pEventStatus;
					if (Mags != null)
						Mags.Dispose();
					Mags = null;
					if (ucDockManager != null)
						ucDockManager.Dispose();
					ucDockManager = null;
					pnlCenter.Controls.Clear();
					if (tsTabs != null)
						tsTabs.Dispose();
					tsTabs = null;
					if (Bode != null)
						Bode.Dispose();
					Bode = null;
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
