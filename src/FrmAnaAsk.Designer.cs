namespace Instrumentation {
    partial class FrmAnaAsk {

        private System.Windows.Forms.CheckedListBox lstCfgSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckedListBox lstCfgLoad;
        public System.Windows.Forms.CheckBox chkDontAsk;
        private System.ComponentModel.Container components = null;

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
                "Opened Channels (signals, bus)",
                "Acquisition Data",
                "Location and Size"});
            this.lstCfgSave.Location = new System.Drawing.Point(12, 52);
            this.lstCfgSave.Name = "lstCfgSave";
            this.lstCfgSave.Size = new System.Drawing.Size(250, 64);
            this.lstCfgSave.TabIndex = 32;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(190, 152);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 31;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(109, 152);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 30;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.button1_Click);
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
            this.lstCfgLoad.TabIndex = 29;
            this.lstCfgLoad.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstCfgLoad_ItemCheck);
            // 
            // chkDontAsk
            // 
            this.chkDontAsk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chkDontAsk.AutoSize = true;
            this.chkDontAsk.Location = new System.Drawing.Point(13, 129);
            this.chkDontAsk.Name = "chkDontAsk";
            this.chkDontAsk.Size = new System.Drawing.Size(182, 17);
            this.chkDontAsk.TabIndex = 28;
            this.chkDontAsk.Text = "Don't ask me this question again.";
            this.chkDontAsk.UseVisualStyleBackColor = true;
            // 
            // FrmAnaAsk
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(277, 187);
            this.Controls.Add(this.lstCfgSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lstCfgLoad);
            this.Controls.Add(this.chkDontAsk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FrmAnaAsk";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Starting Analyzer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
