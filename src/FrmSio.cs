/*
 * Builds a window that turns the device's digital pin count into one row per byte and keeps the
 * model's output-enable and value words in step with what the user sets in each row. The model
 * raises EventConfig to resize the rows and EventView to make the window re-read the pins at once.
 * Between those events, a 100 ms timer reads every pin and splits the word into bytes for the
 * views, but only while the model holds OOControl.MasterSio. Changing a row's chooser goes through
 * SetMode, which rebuilds that byte's view and writes its outputs through WriteByte. Settings
 * store each byte's view and bit types under keys below "sio", so the rows must exist before
 * LoadSettings runs.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The static I/O window, built like FrmOsc2 and FrmPwr: it owns the model OOSioCtrl(this,
    /// null) and shows one panel per byte of the device's digital pins, each as bits (LED, push
    /// button or switch per bit), a 7-segment display or a slider. Output changes go to the model's
    /// OE and Value; a timer reads the pins while this window owns the static I/O (MasterSio).
    /// </summary>
    public partial class FrmSio : Form
    {
        /// <summary>
        /// View kinds for a byte; their values are the indexes of the chooser's items "Bits",
        /// "7-Segment" and "Slider", so SetMode can take a SelectedIndex as the mode directly.
        /// </summary>
        public const int kBits = 0, k7Seg = 1, kSlider = 2;

        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuWindow;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private FlowLayoutPanel pnlCenter;
        private Timer tmrRead;

        public OOSioCtrl ctrl;
        /// <summary>
        /// Parallel arrays indexed by byte number k: the chooser and the view for byte k, both held
        /// by the same row panel. They start empty so the first device event builds the rows.
        /// </summary>
        public ComboBox[] rgcboMode = new ComboBox[0];
        public Control[] rgctl = new Control[0];
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        private SimpleEvent pEventDevice;
        private SimpleEvent pEventView;

        public FrmSio(string szPre, string szText)
        {
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // The Window menu is the application-wide OOControl.ctxWindows; this window adds
                // its own entry there, which Dispose removes again.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuHelp = new MenuHelp(this, helpHover, "sio");
                menuStrip1.Items.Add(mnuHelp);
                // Utils.Helper.frmHelp points at this form only while the constructor builds its
                // parts and is cleared once the build is done.
                Utils.Helper.frmHelp = this;

                // The model's events are wired before OnEventDevice runs once by hand, so the rows
                // exist when LoadSettings reads each byte's mode.
                ctrl = new OOSioCtrl(this, null);
                pEventDevice = new SimpleEvent(OnEventDevice);
                ctrl.EventConfig += pEventDevice;
                pEventView = new SimpleEvent(OnEventView);
                ctrl.EventView += pEventView;
                OnEventDevice();

                LoadSettings(Utils.cfgLast, "sio");
                tmrRead.Start();
                Utils.Helper.frmHelp = null;
                fSuccess = true;
            }
            finally
            {
                // If any step throws, the base form is disposed here and the exception still
                // leaves the constructor.
                if (!fSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Lays out the menu, the status strip and a top-down, non-wrapping, scrolling panel that
        /// stacks the byte rows; the read timer ticks every 100 ms but only starts at the end of
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.lblSts = new System.Windows.Forms.ToolStripStatusLabel();
            this.pnlCenter = new System.Windows.Forms.FlowLayoutPanel();
            this.tmrRead = new System.Windows.Forms.Timer(this.components);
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
            this.menuStrip1.Size = new System.Drawing.Size(640, 24);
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
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSts});
            this.stsStrip.Location = new System.Drawing.Point(0, 298);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(640, 22);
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
            this.pnlCenter.AutoScroll = true;
            this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCenter.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlCenter.WrapContents = false;
            this.pnlCenter.Location = new System.Drawing.Point(0, 24);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(640, 274);
            this.pnlCenter.TabIndex = 2;
            // 
            // tmrRead
            // 
            this.tmrRead.Interval = 100;
            this.tmrRead.Tick += new System.EventHandler(this.tmrRead_Tick);
            // 
            // FrmSio
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 320);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmSio";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmSio_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmSio_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// One row per byte of the device's digital pins: the view choice and the view, byte 0
        /// first. The panels are numbered as their legends read: panel 3 shows bits 7-0.
        /// </summary>
        private void OnEventDevice()
        {
            // Bytes needed for the pin count, rounded up: 16 pins give (16 + 7) / 8 = 2 rows, 12
            // pins also 2, 0 pins none. When the number of rows is unchanged, the current views
            // and their modes are kept.
            int c = (int.Parse(ctrl.get_Text("Count")) + 7) / 8;
            if (c == rgctl.Length)
                return;
            // Disposing each row panel also disposes the chooser and the view it contains.
            for (int k = 0; k < rgcboMode.Length; k++)
                rgcboMode[k].Parent.Dispose();
            rgcboMode = new ComboBox[c];
            rgctl = new Control[c];
            for (int k = 0; k < c; k++)
            {
                Panel pnl = new Panel();
                pnl.Size = new Size(610, 92);
                ComboBox cbo = new ComboBox();
                cbo.DropDownStyle = ComboBoxStyle.DropDownList;
                cbo.Items.AddRange(new object[] { "Bits", "7-Segment", "Slider" });
                cbo.Location = new Point(4, 4);
                cbo.Width = 100;
                // The index is set before the handler is attached, so this does not call SetMode;
                // the explicit call below builds the first view.
                cbo.SelectedIndex = kBits;
                // A copy per row, so the handler sees this row's index and not the loop variable,
                // which ends at c.
                int idx = k;
                cbo.SelectedIndexChanged += delegate { SetMode(idx, rgcboMode[idx].SelectedIndex); };
                pnl.Controls.Add(cbo);
                pnlCenter.Controls.Add(pnl);
                rgcboMode[k] = cbo;
                SetMode(k, kBits);
            }
        }

        /// <summary>
        /// Shows byte k as bits, a 7-segment display or a slider. Bits start as LEDs (undriven),
        /// the 7-segment display leaves the outputs as they are, the slider drives the byte with its
        /// value.
        /// </summary>
        public void SetMode(int k, int mode)
        {
            // Setting the chooser raises SelectedIndexChanged, whose handler calls SetMode again
            // with the same mode; that call passes this check and builds the view, so returning
            // here keeps it from being built twice.
            if (rgcboMode[k].SelectedIndex != mode)
            {
                rgcboMode[k].SelectedIndex = mode;
                return;
            }
            Control pnl = rgcboMode[k].Parent;
            // The old view is taken off the panel and disposed before the new one goes in at the
            // same spot.
            if (rgctl[k] != null)
            {
                pnl.Controls.Remove(rgctl[k]);
                rgctl[k].Dispose();
            }
            int idx = k;
            if (mode == kBits)
            {
                UCSDIOChannelBits bits = new UCSDIOChannelBits(3 - k);
                // A new output value b1 is written under the view's current enable bits; a
                // configuration change rewrites both enable and value from the view.
                bits.EventOValueChanged += delegate (object o, int b1, int b2) { WriteByte(idx, bits.BOEValue(), b1); };
                bits.EventConfigurationChanged += delegate (object o) { WriteByte(idx, bits.BOEValue(), bits.BOValue1()); };
                rgctl[k] = bits;
                // Clears byte k's enable and value, so a new Bits view starts with nothing driven.
                WriteByte(k, 0, 0);
            }
            else if (mode == k7Seg)
                rgctl[k] = new UCSDIOChannel7SegDisplay(3 - k);
            else
            {
                UCSDIOChannelSlider sld = new UCSDIOChannelSlider(true);
                // Every slider change drives all eight pins of the byte with the slider's value.
                sld.EventOValueChanged += delegate (object o, int v, int v2) { WriteByte(idx, 0xFF, v); };
                rgctl[k] = sld;
                // The slider starts at the byte's current output value: with Val 0x1234 and k = 1,
                // shifting by 8 and keeping the low byte gives 0x12.
                sld.SetOValue((byte)((uint)ctrl.Val.Value >> (8 * k)));
            }
            rgctl[k].Location = new Point(110, 0);
            pnl.Controls.Add(rgctl[k]);
            // Reads the pins at once so the new view shows the inputs without waiting for the next
            // tick.
            tmrRead_Tick(null, null);
        }

        // byte k of output enable and value
        private void WriteByte(int k, int bOE, int bVal)
        {
            // Replaces byte k of both words, leaving the other bytes alone, and keeps value bits
            // only where output is enabled. For k = 1, bOE 0x0F, bVal 0xFF and old Val 0x1234, the
            // mask is 0xFF00 and Val becomes 0x0034 | 0x0F00 = 0x0F34.
            uint mask = 0xFFu << (8 * k);
            uint oe = ((uint)ctrl.OE.Value & ~mask) | (((uint)bOE << (8 * k)) & mask);
            uint val = ((uint)ctrl.Val.Value & ~mask) | (((uint)(bVal & bOE) << (8 * k)) & mask);
            // The value word is written before the enable word.
            ctrl.Val.Value = val;
            ctrl.OE.Value = oe;
        }

        /// <summary>
        /// Reads the pins while this window owns the static I/O and shows each byte on its view.
        /// </summary>
        private void tmrRead_Tick(object sender, EventArgs e)
        {
            // With ctrl null after Dispose, or another owner of the static I/O, nothing is read;
            // the status reads Ready when nobody owns it and Busy when someone else does.
            if (ctrl == null || OOControl.MasterSio != ctrl)
            {
                helpHover.Status = OOControl.MasterSio == null ? "Ready" : "Busy";
                return;
            }
            // One read returns all pins; byte k of the word goes to view k, and each view type
            // takes it through its own setter.
            uint v = ctrl.Read();
            for (int k = 0; k < rgctl.Length; k++)
            {
                byte b = (byte)(v >> (8 * k));
                if (rgctl[k] is UCSDIOChannelBits)
                    ((UCSDIOChannelBits)rgctl[k]).SetIValue(b);
                else if (rgctl[k] is UCSDIOChannel7SegDisplay)
                    ((UCSDIOChannel7SegDisplay)rgctl[k]).SetValue(b);
                else if (rgctl[k] is UCSDIOChannelSlider)
                    ((UCSDIOChannelSlider)rgctl[k]).SetIValue(b);
            }
            helpHover.Status = "Running";
        }

        // another instrument took the static I/O or gave it back
        private void OnEventView()
        {
            // Refreshes the status and the views at once instead of waiting up to 100 ms.
            tmrRead_Tick(null, null);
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

        private void FrmSio_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Settings are saved only while the model still exists and a last-used settings store
            // is present.
            if (ctrl != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "sio");
        }

        private void FrmSio_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            Utils.SaveConfigWindow(this, cfg, szKey);
            ctrl.SaveSettings(cfg, szKey);
            // For each byte the keys read as "sio.byte0.mode" and "sio.byte0.bit3"; bit types are
            // stored only for bytes shown as Bits.
            for (int k = 0; k < rgctl.Length; k++)
            {
                cfg.Set(szKey + ".byte" + k + ".mode", rgcboMode[k].SelectedIndex);
                UCSDIOChannelBits bits = rgctl[k] as UCSDIOChannelBits;
                for (int i = 0; bits != null && i < 8; i++)
                    cfg.Set(szKey + ".byte" + k + ".bit" + i, bits.LBitType(i));
            }
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            AppSettings apsub = Utils.WhichSettings(cfg, "sio.load.location", true);
            // Default size when none is stored, scaled by Utils.pdpi: at 1.5 it is 960 by 480.
            Size sz = new Size((int)(Utils.pdpi * 640), (int)(Utils.pdpi * 320));
            Utils.LoadConfigWindow(this, apsub, szKey, sz);
            // The model loads before the modes are set, so a Slider row starts from the loaded
            // output value, while a Bits row clears its byte through WriteByte.
            ctrl.LoadSettings(cfg, szKey);
            for (int k = 0; k < rgctl.Length; k++)
            {
                // The stored mode is forced into kBits..kSlider: a stored 7 becomes Slider, -1
                // becomes Bits, and a missing key gives Bits.
                SetMode(k, Math.Max(kBits, Math.Min(kSlider, cfg.Get(szKey + ".byte" + k + ".mode", kBits))));
                UCSDIOChannelBits bits = rgctl[k] as UCSDIOChannelBits;
                for (int i = 0; bits != null && i < 8; i++)
                {
                    // A stored 0, or no key, leaves the bit at its view's default type.
                    int type = cfg.Get(szKey + ".byte" + k + ".bit" + i, 0);
                    if (type != 0)
                        bits.SetBitType(i, type);
                }
            }
        }

        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, "sio");
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "sio");
        }

        /// <summary>
        /// Detaches from the model, then disposes the views, the model and the Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The timer stops first so no tick reaches the model while it is being torn
                    // down; the handlers come off before the model is disposed, so its events no
                    // longer reach this form.
                    if (tmrRead != null)
                        tmrRead.Stop();
                    if (ctrl != null)
                    {
                        ctrl.EventConfig -= pEventDevice;
                        ctrl.EventView -= pEventView;
                    }
                    if (ctrl != null)
                        ctrl.Dispose();
                    // A null ctrl is what the timer tick and FormClosing test for.
                    ctrl = null;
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
