/*
 * Builds the device calibration window: a toolbar, plus three tabs holding the lstParts list, a
 * reference grid (dgvRef) and a parameter grid (dgvCalib), with control events routed to the
 * form's handlers. The Wizard button and a double-click on the list both lead into LaunchCalib.
 * DevInit runs from the Shown event, so device setup happens after the window first appears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    public partial class FrmCalib : System.Windows.Forms.Form {
        #region Windows Form Designer generated code
		private System.Windows.Forms.TabPage tabParts;
		private System.Windows.Forms.ToolStripButton btnSave;
		private System.Windows.Forms.ToolStripButton btnOpen;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.OpenFileDialog dlgOpen;
		private System.Windows.Forms.SaveFileDialog dlgSave;
		private System.Windows.Forms.ListBox lstParts;
		private System.Windows.Forms.ToolStripButton btnWizard;
		private System.Windows.Forms.ToolStripLabel lblDevice;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
		/// <summary>
		/// Labelled "Discard Changes"; its Click goes to btnReset_Click.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem btnDiscard;
		/// <summary>
		/// Labelled "Reset to Zero"; its Click goes to btnResetAll_Click, not btnReset_Click.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem btnReset;
		private System.Windows.Forms.ToolStripButton btnApply;
		private System.Windows.Forms.ToolStripButton btnHelp;
		private ToolStripLabel mnuDevice;
		private DataGridViewTextBoxColumn colAdditive;
		private DataGridViewTextBoxColumn coMGain;
		private DataGridViewTextBoxColumn colMOffset;
		private DataGridViewTextBoxColumn colOther;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DataGridViewTextBoxColumn colVal1;
		private DataGridViewTextBoxColumn colOscLowRef2;
		private DataGridViewTextBoxColumn colVal2;
		private DataGridViewTextBoxColumn colOscLowRef3;
		private DataGridViewTextBoxColumn colVal3;
		private DataGridViewTextBoxColumn colRef4;
		private DataGridViewTextBoxColumn colVal4;
		private DataGridViewTextBoxColumn colRef5;
		private DataGridViewTextBoxColumn colVal5;
		private DataGridViewTextBoxColumn colRef6;
		private DataGridViewTextBoxColumn colVal6;
		private DataGridViewTextBoxColumn colRef7;
		private DataGridViewTextBoxColumn colVal7;
		private ToolStripMenuItem btnFactory;
		private System.Windows.Forms.ToolStrip toolStrip1;
		/// <summary>
		/// Its columns are Additive, Mult. Gain, Mult. Offset and Temperature. CellValidated, not
		/// CellValidating, is wired to dgvCalib_CellValidating.
		/// </summary>
		private System.Windows.Forms.DataGridView dgvCalib;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabCalib;
		private System.Windows.Forms.TabPage tabRef;
		/// <summary>
		/// Holds seven Ref/Val column pairs. Pairs 1 to 3 are read-only and pairs 4 to 7 are
		/// editable. Every column has fill weight 1, so all fourteen share the width equally.
		/// </summary>
		private System.Windows.Forms.DataGridView dgvRef;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Layout is suspended while properties are set and resumed at the end. Each array is built
		/// before its AddRange call, so array order fixes the order of toolbar items, menu entries
		/// and grid columns.
		/// </summary>
		private void InitializeComponent() {
            System.Windows.Forms.DataGridViewColumn[] refColumns;
            System.Windows.Forms.ToolStripItem[] toolStripItems;
            System.ComponentModel.ComponentResourceManager resources=null;
            toolStripItems=null;
            System.Windows.Forms.DataGridViewColumn[] calibColumns;
            System.Windows.Forms.ToolStripItem[] dropDownItems=null;
            calibColumns=null;
            refColumns=null;
            resources=new System.ComponentModel.ComponentResourceManager(typeof(FrmCalib));
			toolStrip1 = new System.Windows.Forms.ToolStrip();
			lblDevice = new System.Windows.Forms.ToolStripLabel();
			mnuDevice = new System.Windows.Forms.ToolStripLabel();
			toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			btnWizard = new System.Windows.Forms.ToolStripButton();
			btnApply = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			btnSave = new System.Windows.Forms.ToolStripButton();
			btnOpen = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			btnDiscard = new System.Windows.Forms.ToolStripMenuItem();
			btnReset = new System.Windows.Forms.ToolStripMenuItem();
			btnFactory = new System.Windows.Forms.ToolStripMenuItem();
			btnHelp = new System.Windows.Forms.ToolStripButton();
			dgvCalib = new System.Windows.Forms.DataGridView();
			colAdditive = new System.Windows.Forms.DataGridViewTextBoxColumn();
			coMGain = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colMOffset = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colOther = new System.Windows.Forms.DataGridViewTextBoxColumn();
			tabControl1 = new System.Windows.Forms.TabControl();
			tabParts = new System.Windows.Forms.TabPage();
			lstParts = new System.Windows.Forms.ListBox();
			tabRef = new System.Windows.Forms.TabPage();
			dgvRef = new System.Windows.Forms.DataGridView();
			tabCalib = new System.Windows.Forms.TabPage();
			dlgOpen = new System.Windows.Forms.OpenFileDialog();
			dlgSave = new System.Windows.Forms.SaveFileDialog();
			dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colOscLowRef2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colOscLowRef3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colRef4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colRef5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colRef6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colRef7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			colVal7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(dgvCalib)).BeginInit();
			tabControl1.SuspendLayout();
			tabParts.SuspendLayout();
			tabRef.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(dgvRef)).BeginInit();
			tabCalib.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStripItems=new System.Windows.Forms.ToolStripItem[] {
            lblDevice,
            mnuDevice,
            toolStripSeparator3,
            btnWizard,
            btnApply,
            toolStripSeparator1,
            btnSave,
            btnOpen,
            toolStripSeparator2,
            toolStripDropDownButton1,
            btnHelp};
            toolStrip1.Items.AddRange(toolStripItems);
            toolStrip1.Location=new System.Drawing.Point(0, 0);
            toolStrip1.Name="toolStrip1";
            toolStrip1.Size=new System.Drawing.Size(611, 25);
            toolStrip1.TabIndex=0;
            toolStrip1.Text="toolStrip1";
            // 
            // lblDevice
            // 
            lblDevice.Name="lblDevice";
            lblDevice.Size=new System.Drawing.Size(45, 22);
            lblDevice.Text="Device:";
            lblDevice.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // mnuDevice
            // 
            mnuDevice.AutoSize = false;
            mnuDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            mnuDevice.Image = (System.Drawing.Image)resources.GetObject("mnuDevice.Image");
            mnuDevice.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            mnuDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            mnuDevice.Name = "mnuDevice";
            mnuDevice.Size = new System.Drawing.Size(120, 22);
            mnuDevice.Text = "not connected";
            mnuDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnWizard
            // 
            btnWizard.Checked = true;
            btnWizard.CheckState = System.Windows.Forms.CheckState.Checked;
            btnWizard.Image = (System.Drawing.Image)resources.GetObject("btnWizard.Image");
            btnWizard.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnWizard.Name = "btnWizard";
            btnWizard.Size = new System.Drawing.Size(63, 22);
            btnWizard.Text = "Wizard";
            this.btnWizard.Click += new System.EventHandler(this.btnWizard_ButtonClick);
            // 
            // btnApply
            // 
            btnApply.Checked = true;
            btnApply.CheckState = System.Windows.Forms.CheckState.Checked;
            btnApply.Image = (System.Drawing.Image)resources.GetObject("btnApply.Image");
            btnApply.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnApply.Name = "btnApply";
            btnApply.Size = new System.Drawing.Size(58, 22);
            btnApply.Text = "Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnSave
            // 
            btnSave.Image = (System.Drawing.Image)resources.GetObject("btnSave.Image");
            btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(51, 22);
            btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnOpen
            // 
            btnOpen.Image = (System.Drawing.Image)resources.GetObject("btnOpen.Image");
            btnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new System.Drawing.Size(56, 22);
            btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripDropDownButton1
            // 
            toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            dropDownItems=new System.Windows.Forms.ToolStripItem[] {
            btnDiscard,
            btnReset,
            btnFactory};
            toolStripDropDownButton1.DropDownItems.AddRange(dropDownItems);
            toolStripDropDownButton1.Image = (System.Drawing.Image)resources.GetObject("toolStripDropDownButton1.Image");
            toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            toolStripDropDownButton1.Size = new System.Drawing.Size(48, 22);
            toolStripDropDownButton1.Text = "Reset";
            // 
            // btnDiscard
            // 
            btnDiscard.Name = "btnDiscard";
            btnDiscard.Size = new System.Drawing.Size(162, 22);
            btnDiscard.Text = "Discard Changes";
            this.btnDiscard.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnReset
            // 
            btnReset.Name = "btnReset";
            btnReset.Size = new System.Drawing.Size(162, 22);
            btnReset.Text = "Reset to Zero";
            this.btnReset.Click += new System.EventHandler(this.btnResetAll_Click);
            // 
            // btnFactory
            // 
            btnFactory.Name = "btnFactory";
            btnFactory.Size = new System.Drawing.Size(162, 22);
            btnFactory.Text = "Load Factory";
            this.btnFactory.Click += new System.EventHandler(this.btnFactory_Click);
            // 
            // btnHelp
            // 
            btnHelp.Image = (System.Drawing.Image)resources.GetObject("btnHelp.Image");
            btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(52, 22);
            btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // dgvCalib
            // 
			dgvCalib.AllowUserToAddRows = false;
			dgvCalib.AllowUserToDeleteRows = false;
			dgvCalib.AllowUserToResizeRows = false;
			dgvCalib.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			dgvCalib.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            calibColumns=new System.Windows.Forms.DataGridViewColumn[] {
            colAdditive,
            coMGain,
            colMOffset,
            colOther};
            dgvCalib.Columns.AddRange(calibColumns);
            dgvCalib.Dock=System.Windows.Forms.DockStyle.Fill;
            dgvCalib.Location=new System.Drawing.Point(3, 3);
            dgvCalib.Name="dgvCalib";
            dgvCalib.RowHeadersWidth=150;
            dgvCalib.Size=new System.Drawing.Size(597, 307);
            dgvCalib.TabIndex=1;
            this.dgvCalib.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCalib_CellValidating);
            // 
            // colAdditive
            // 
            colAdditive.HeaderText = "Additive";
            colAdditive.Name = "colAdditive";
            colAdditive.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // coMGain
            // 
            coMGain.HeaderText = "Mult. Gain";
            coMGain.Name = "coMGain";
            coMGain.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colMOffset
            // 
            colMOffset.HeaderText = "Mult. Offset";
            colMOffset.Name = "colMOffset";
            colMOffset.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colOther
            // 
            colOther.HeaderText = "Temperature";
            colOther.Name = "colOther";
            colOther.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabParts);
            tabControl1.Controls.Add(tabRef);
            tabControl1.Controls.Add(tabCalib);
            tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl1.Location = new System.Drawing.Point(0, 25);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(611, 339);
            tabControl1.TabIndex = 2;
            // 
            // tabParts
            // 
            tabParts.Controls.Add(lstParts);
            tabParts.Location = new System.Drawing.Point(4, 22);
            tabParts.Name = "tabParts";
            tabParts.Size = new System.Drawing.Size(603, 313);
            tabParts.TabIndex = 2;
            tabParts.Text = "Calibration";
            tabParts.UseVisualStyleBackColor = true;
            // 
            // lstParts
            // 
            lstParts.Dock = System.Windows.Forms.DockStyle.Fill;
            lstParts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lstParts.FormattingEnabled = true;
            lstParts.IntegralHeight = false;
            lstParts.ItemHeight = 15;
            lstParts.Location = new System.Drawing.Point(0, 0);
            lstParts.Name = "lstParts";
            lstParts.Size = new System.Drawing.Size(603, 313);
            lstParts.TabIndex = 0;
            this.lstParts.DoubleClick += new System.EventHandler(this.lstParts_DoubleClick);
            // 
            // tabRef
            // 
            tabRef.Controls.Add(dgvRef);
            tabRef.Location = new System.Drawing.Point(4, 22);
            tabRef.Name = "tabRef";
            tabRef.Padding = new System.Windows.Forms.Padding(3);
            tabRef.Size = new System.Drawing.Size(603, 313);
            tabRef.TabIndex = 1;
            tabRef.Text = "References";
            tabRef.UseVisualStyleBackColor = true;
            // 
            // dgvRef
            // 
            dgvRef.AllowUserToAddRows = false;
            dgvRef.AllowUserToDeleteRows = false;
            dgvRef.AllowUserToResizeRows = false;
            dgvRef.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dgvRef.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            refColumns=new System.Windows.Forms.DataGridViewColumn[] {
            dataGridViewTextBoxColumn2,
            colVal1,
            colOscLowRef2,
            colVal2,
            colOscLowRef3,
            colVal3,
            colRef4,
            colVal4,
            colRef5,
            colVal5,
            colRef6,
            colVal6,
            colRef7,
            colVal7};
            dgvRef.Columns.AddRange(refColumns);
            dgvRef.Dock = System.Windows.Forms.DockStyle.Fill;
            dgvRef.Location = new System.Drawing.Point(3, 3);
            dgvRef.Name = "dgvRef";
            dgvRef.RowHeadersWidth = 120;
            dgvRef.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            dgvRef.Size = new System.Drawing.Size(597, 307);
            dgvRef.TabIndex = 2;
            // 
            // tabCalib
            // 
            tabCalib.Controls.Add(dgvCalib);
            tabCalib.Location = new System.Drawing.Point(4, 22);
            tabCalib.Name = "tabCalib";
            tabCalib.Padding = new System.Windows.Forms.Padding(3);
            tabCalib.Size = new System.Drawing.Size(603, 313);
            tabCalib.TabIndex = 0;
            tabCalib.Text = "Parameters";
            tabCalib.UseVisualStyleBackColor = true;
            // 
            // dlgOpen
            // 
            dlgOpen.Filter = "Calibration Backup (*.dcb)|*.dcb";
            // 
            // dlgSave
            // 
            dlgSave.DefaultExt = "dcb";
            dlgSave.Filter = "Calibration Backup (*.dcb)|*.dcb";
            dlgSave.OverwritePrompt = false;
            this.dlgSave.FileOk += new System.ComponentModel.CancelEventHandler(this.dlgSave_FileOk);
            // 
            // dataGridViewTextBoxColumn2
            // 
            dataGridViewTextBoxColumn2.FillWeight = 1F;
            dataGridViewTextBoxColumn2.HeaderText = "Ref 1";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal1
            // 
            colVal1.FillWeight = 1F;
            colVal1.HeaderText = "Val 1";
            colVal1.Name = "colVal1";
            colVal1.ReadOnly = true;
            colVal1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colOscLowRef2
            // 
            colOscLowRef2.FillWeight = 1F;
            colOscLowRef2.HeaderText = "Ref 2";
            colOscLowRef2.Name = "colOscLowRef2";
            colOscLowRef2.ReadOnly = true;
            colOscLowRef2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal2
            // 
            colVal2.FillWeight = 1F;
            colVal2.HeaderText = "Val 2";
            colVal2.Name = "colVal2";
            colVal2.ReadOnly = true;
            colVal2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colOscLowRef3
            // 
            colOscLowRef3.FillWeight = 1F;
            colOscLowRef3.HeaderText = "Ref 3";
            colOscLowRef3.Name = "colOscLowRef3";
            colOscLowRef3.ReadOnly = true;
            colOscLowRef3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal3
            // 
            colVal3.FillWeight = 1F;
            colVal3.HeaderText = "Val 3";
            colVal3.Name = "colVal3";
            colVal3.ReadOnly = true;
            colVal3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colRef4
            // 
            colRef4.FillWeight = 1F;
            colRef4.HeaderText = "Ref 4";
            colRef4.Name = "colRef4";
            colRef4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal4
            // 
            colVal4.FillWeight = 1F;
            colVal4.HeaderText = "Val 4";
            colVal4.Name = "colVal4";
            colVal4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colRef5
            // 
            colRef5.FillWeight = 1F;
            colRef5.HeaderText = "Ref 5";
            colRef5.Name = "colRef5";
            colRef5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal5
            // 
            colVal5.FillWeight = 1F;
            colVal5.HeaderText = "Val 5";
            colVal5.Name = "colVal5";
            colVal5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colRef6
            // 
            colRef6.FillWeight = 1F;
            colRef6.HeaderText = "Ref 6";
            colRef6.Name = "colRef6";
            colRef6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal6
            // 
            colVal6.FillWeight = 1F;
            colVal6.HeaderText = "Val 6";
            colVal6.Name = "colVal6";
            colVal6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colRef7
            // 
            colRef7.FillWeight = 1F;
            colRef7.HeaderText = "Ref 7";
            colRef7.Name = "colRef7";
            colRef7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colVal7
            // 
            colVal7.FillWeight = 1F;
            colVal7.HeaderText = "Val 7";
            colVal7.Name = "colVal7";
            colVal7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // FrmCalib
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(611, 364);
            this.Controls.Add(tabControl1);
            this.Controls.Add(toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCalib";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "WaveForms - Device Calibration";
            this.Shown += new System.EventHandler(this.FrmCalib_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmCalib_FormClosing);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(dgvCalib)).EndInit();
            tabControl1.ResumeLayout(false);
            tabParts.ResumeLayout(false);
            tabRef.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(dgvRef)).EndInit();
            tabCalib.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private OOCals cals;
        private bool justlaunched;
        private Boolean startwithselected;

        private void btnWizard_ButtonClick(object sender, EventArgs e) {
            // Passes -1, a value the lstParts double-click path never sends, because that path
            // only passes indexes of 0 or more.
            LaunchCalib(-1);
        }

        private void lstParts_DoubleClick(object sender, EventArgs e) {
            // SelectedIndex is -1 when nothing is selected, so a double-click on empty space
            // launches nothing.
            if (lstParts.SelectedIndex >= 0) {
                LaunchCalib(lstParts.SelectedIndex);
            }
        }

        /// <summary>
        /// This handler is wired to Shown, not Load, so DevInit runs once the window is visible.
        /// </summary>
        private void FrmCalib_Load(object sender, EventArgs e) {
            DevInit();
        }

        private void btnHelp_Click(object sender, EventArgs e) {
            Instrumentation.Utils.Helper.Show("main.calib");
        }

        /// <summary>
        /// OverwritePrompt is off on dlgSave, so the dialog itself does not ask before overwriting.
        /// </summary>
        private void dlgSave_FileOk(object sender, System.ComponentModel.CancelEventArgs e) {
            Utils.dlgSaveFileOk(sender, e);
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // base.Dispose sits in finally, so the form is still released if disposing
                // components throws.
                try {
                    if( components != null )
                        components.Dispose();
                } finally {
                    base.Dispose( disposing );
                }
            } else {
                base.Dispose( disposing );
            }
        }
    }
}
