/*
 * Two small modal dialogs built around an OOAwgMod. One asks for a preset name, and the other
 * shows a preset list whose entries can be removed or cleared. Both return their results through
 * public controls and DialogResult. OK and Cancel set the result and close the form, and Enter and
 * Escape reach them through AcceptButton and CancelButton.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Reflection.Emit;
using System.CodeDom.Compiler;
using System.Drawing;

namespace Instrumentation
{
    /// <summary>
    /// Dialog Window for entering the preset name
    /// </summary>
    public class FrmAwgPresetName : Form {
        private OOAwgMod AwgMod;
        public TextBox txtPresetName;
        Button button1;
        Button button2;
        System.Windows.Forms.Label label1;
        Container components = null;

        /// <summary>
        /// If InitializeComponent or the icon assignment throws, done stays false and the finally
        /// block disposes the half-built form before the exception leaves the constructor.
        /// </summary>
        public FrmAwgPresetName(OOAwgMod AwgMod) {
            bool done = false;
            try {
                this.AwgMod = AwgMod;
                InitializeComponent();
                Icon = Utils.imgList.FentetorIcon;
                done = true;
            }
            finally {
                if (!done)
                    base.Dispose(true);
            }          
        }

        private void InitializeComponent() {
            this.txtPresetName = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtPresetName
            // 
            this.txtPresetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPresetName.Location = new System.Drawing.Point(12, 31);
            this.txtPresetName.Name = "txtPresetName";
            this.txtPresetName.Size = new System.Drawing.Size(165, 20);
            this.txtPresetName.TabIndex = 0;
            this.txtPresetName.TextChanged += new System.EventHandler(this.txtPresetName_TextChanged);
            this.txtPresetName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPresetName_KeyPress);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(12, 57);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(102, 57);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(124, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Specify the preset name:";
            // 
            // FrmAwgPresetName
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(189, 89);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtPresetName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAwgPresetName";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preset Name";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// With disposing false only the base runs; otherwise components and Utils.DelIco come
        /// first, and the finally block makes sure base.Dispose(true) still runs if either of them
        /// throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing) { 
            if (!disposing) {
                base.Dispose(false); 
                return;
            }             
            try {
                if (components != null)
                    components.Dispose();
                Utils.DelIco(this);         
            }
            finally {
                base.Dispose(true);
            }          
        }
        /// <summary>
        /// Control characters pass so Backspace and editing keys keep working; for example '7' or a
        /// space is accepted, while '-' or '.' is swallowed by setting Handled.
        /// </summary>
        private void txtPresetName_KeyPress(object sender, KeyPressEventArgs e) {
            // Only accepts letters, digits, empty spaces
            if (!Char.IsControl(e.KeyChar) && !Char.IsLetter(e.KeyChar) && !Char.IsNumber(e.KeyChar) && !Char.IsSeparator(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// Trim makes a name of only spaces count as empty, so "   " disables OK just as an empty
        /// box does.
        /// </summary>
        private void txtPresetName_TextChanged(object sender, EventArgs e) {
            // A preset needs a name.
            button1.Enabled = txtPresetName.Text.Trim().Length != 0;
        }
    }    
    /// <summary>
    /// Dialog Window for Editing the Preset List
    /// </summary>
    public class FrmAwgPresetEdit : Form{
        private OOAwgMod AwgMod;
        private Button button1;
        private Button button2;
        Button btnRem, btnClr;
        public ListBox lstPreset;
        Container components = null;

        /// <summary>
        /// Same guarded construction as FrmAwgPresetName: a failure before done is set disposes the
        /// form.
        /// </summary>
        public FrmAwgPresetEdit(OOAwgMod AwgMod) {
            bool done = false;
            try {
                this.AwgMod = AwgMod;
                InitializeComponent();
                Icon = Utils.imgList.FentetorIcon;
                done = true;
            } finally {
                if (!done)
                    base.Dispose(true);
            }          
        }

        private void InitializeComponent(){
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.btnRem = new System.Windows.Forms.Button();
            this.btnClr = new System.Windows.Forms.Button();
            this.lstPreset = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(12, 199);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(93, 199);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // btnRem
            // 
            this.btnRem.Location = new System.Drawing.Point(12, 12);
            this.btnRem.Name = "btnRem";
            this.btnRem.Size = new System.Drawing.Size(75, 23);
            this.btnRem.TabIndex = 3;
            this.btnRem.Text = "Remove";
            this.btnRem.UseVisualStyleBackColor = true;
            this.btnRem.Click += new System.EventHandler(this.btnRem_Click);
            // 
            // btnClr
            // 
            this.btnClr.Location = new System.Drawing.Point(93, 12);
            this.btnClr.Name = "btnClr";
            this.btnClr.Size = new System.Drawing.Size(75, 23);
            this.btnClr.TabIndex = 4;
            this.btnClr.Text = "Clear list";
            this.btnClr.UseVisualStyleBackColor = true;
            this.btnClr.Click += new System.EventHandler(this.btnClr_Click);
            // 
            // lstPreset
            // 
            this.lstPreset.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstPreset.FormattingEnabled = true;
            this.lstPreset.Location = new System.Drawing.Point(12, 41);
            this.lstPreset.Name = "lstPreset";
            this.lstPreset.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstPreset.Size = new System.Drawing.Size(156, 147);
            this.lstPreset.TabIndex = 5;
            // 
            // FrmAwgPresetEdit
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(180, 230);
            this.Controls.Add(this.lstPreset);
            this.Controls.Add(this.btnClr);
            this.Controls.Add(this.btnRem);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAwgPresetEdit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preset List Editor";
            this.ResumeLayout(false);
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing) {
            if (!disposing) {
                base.Dispose(false);
                return;
            }

            try {
                if (components != null)
                    components.Dispose();
                Utils.DelIco(this);
            } finally {
                base.Dispose(true);
            }
        }

        private void button1_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// With rows 1 and 3 selected, row 3 goes first and then row 1, so each removal leaves the
        /// lower selected indices where they were.
        /// </summary>
        private void btnRem_Click(object sender, EventArgs e) {
            // Removes every selected entry, from the last one so the indices stay valid.
            for (int i = lstPreset.SelectedIndices.Count - 1; i >= 0; i--)
                lstPreset.Items.RemoveAt(lstPreset.SelectedIndices[i]);
        }

        private void btnClr_Click(object sender, EventArgs e) {
            lstPreset.Items.Clear();
        }
    }    
}
