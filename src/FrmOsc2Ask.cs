/*
 * Reads the "osc.load.*" choices from the AppSettings it is given, shows them as check boxes, and
 * writes them back only on OK. The constructor fills the controls using the defaults "ask" off,
 * "default" off and every part on. lstCfgLoad_ItemCheck keeps the two load choices mutually
 * exclusive. chkDontAsk is always the inverse of "osc.load.ask".
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// Asked at start when "osc.load.ask" is set: load the default or the last settings, and which
    /// parts of them (the "osc.load.*" options).
    /// </summary>
    public partial class FrmOsc2Ask : Form {

        AppSettings cfg;
        bool fmychange = false;

        private System.Windows.Forms.CheckedListBox lstCfgSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckedListBox lstCfgLoad;
        public System.Windows.Forms.CheckBox chkDontAsk;
        private System.ComponentModel.Container components = null;

        public FrmOsc2Ask(AppSettings cfg) {
            bool fSuccess = false;
            try {
                this.cfg = cfg;
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;

                // A missing "osc.load.ask" reads as false, so "Don't ask" starts checked.
                chkDontAsk.Checked = !cfg.Get("osc.load.ask", false);
                lstCfgLoad.SetItemChecked(0, cfg.Get("osc.load.default", false));
                // Both items come from the same key, so exactly one of them starts checked.
                lstCfgLoad.SetItemChecked(1, !cfg.Get("osc.load.default", false));

                // The order follows the items: design, channels, data, views, location.
                lstCfgSave.SetItemChecked(0, cfg.Get("osc.load.design", true));
                lstCfgSave.SetItemChecked(1, cfg.Get("osc.load.channels", true));
                lstCfgSave.SetItemChecked(2, cfg.Get("osc.load.acqutisition", true));
                lstCfgSave.SetItemChecked(3, cfg.Get("osc.load.view", true));
                lstCfgSave.SetItemChecked(4, cfg.Get("osc.load.location", true));
                fSuccess = true;
            } finally {
                // If setup throws, the base form is disposed so the half-built window does not
                // keep its resources.
                if (!fSuccess) base.Dispose(true);
            }
        }

        private void InitializeComponent() {
            this.lstCfgSave = new System.Windows.Forms.CheckedListBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.lstCfgLoad = new System.Windows.Forms.CheckedListBox();
            this.chkDontAsk = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lstCfgSave
            // 
            this.lstCfgSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstCfgSave.CheckOnClick = true;
            this.lstCfgSave.FormattingEnabled = true;
            this.lstCfgSave.Items.AddRange(new object[] {
                "Design (graphics, color... settings)",
                "Opened Channels (math, reference, logic)",
                "Acquisition Data",
                "Views",
                "Location and Size"});
            this.lstCfgSave.Location = new System.Drawing.Point(12, 52);
            this.lstCfgSave.Name = "lstCfgSave";
            this.lstCfgSave.Size = new System.Drawing.Size(250, 79);
            this.lstCfgSave.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(190, 167);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(109, 167);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lstCfgLoad
            // 
            this.lstCfgLoad.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstCfgLoad.CheckOnClick = true;
            this.lstCfgLoad.FormattingEnabled = true;
            this.lstCfgLoad.Items.AddRange(new object[] {
                "Load default settings",
                "Load settings from last time"});
            this.lstCfgLoad.Location = new System.Drawing.Point(12, 12);
            this.lstCfgLoad.Name = "lstCfgLoad";
            this.lstCfgLoad.Size = new System.Drawing.Size(250, 34);
            this.lstCfgLoad.TabIndex = 0;
            this.lstCfgLoad.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstCfgLoad_ItemCheck);
            // 
            // chkDontAsk
            // 
            this.chkDontAsk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chkDontAsk.AutoSize = true;
            this.chkDontAsk.Location = new System.Drawing.Point(13, 144);
            this.chkDontAsk.Name = "chkDontAsk";
            this.chkDontAsk.Size = new System.Drawing.Size(182, 17);
            this.chkDontAsk.TabIndex = 2;
            this.chkDontAsk.Text = "Don't ask me this question again.";
            this.chkDontAsk.UseVisualStyleBackColor = true;
            // 
            // FrmOsc2Ask
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(277, 202);
            this.Controls.Add(this.lstCfgSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lstCfgLoad);
            this.Controls.Add(this.chkDontAsk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FrmOsc2Ask";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Starting Oscilloscope";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Only OK writes the choices back, so Cancel leaves cfg untouched.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e) {
            cfg.Set("osc.load.default", lstCfgLoad.GetItemChecked(0));
            cfg.Set("osc.load.design", lstCfgSave.GetItemChecked(0));
            cfg.Set("osc.load.channels", lstCfgSave.GetItemChecked(1));
            cfg.Set("osc.load.acqutisition", lstCfgSave.GetItemChecked(2));
            cfg.Set("osc.load.view", lstCfgSave.GetItemChecked(3));
            cfg.Set("osc.load.location", lstCfgSave.GetItemChecked(4));
            // The box is inverted again, so checking "Don't ask" stores false.
            cfg.Set("osc.load.ask", !chkDontAsk.Checked);
        }

        /// <summary>
        /// Exactly one of default and last stays checked.
        /// </summary>
        private void lstCfgLoad_ItemCheck(object sender, ItemCheckEventArgs e) {
            // SetItemChecked below raises ItemCheck again, and fmychange stops that nested call
            // from flipping the first item back.
            if (fmychange)
                return;
            fmychange = true;
            int other = e.Index == 0 ? 1 : 0;
            // NewValue is the state being applied. Checking item 0 unchecks item 1, and unchecking
            // item 0 checks item 1, so both can never be off.
            lstCfgLoad.SetItemChecked(other, e.NewValue != CheckState.Checked);
            fmychange = false;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    if (this.components != null)
                        this.components.Dispose();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
