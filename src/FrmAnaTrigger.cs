/*
 * Shows a grid with one row per used pin: the channel names mapped to the pin, the pin number and
 * a trigger choice. The constructor fills the rows from an OOAnaChannels using its FreePins, its
 * channel list and Triggers. GetTrig writes the chosen trigger indexes back into a caller's array.
 * A combo edit is committed as soon as it changes, and the value-changed handler runs once when
 * the form is first shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class FrmAnaTrigger : Form
    {
        private Button btnCancel;
        private TextBox txt;
        private DataGridView dgv;
        private Button btnClear;
        private Button btnOk;
        private ComboBox cboSetAll;
        private ComboBox comboBox1;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colDio;
        private DataGridViewComboBoxColumn colTrig;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Supplies the pin map, the channel names and the starting trigger values; Cleanup drops
        /// the reference.
        /// </summary>
        private OOAnaChannels channels;

        public FrmAnaTrigger(OOAnaChannels channels)
        {
            this.channels = channels;
            InitializeComponent();
            Icon = Utils.imgList.DigiIcon;

            // Rows are added from the highest pin down, and a pin whose FreePins entry is zero
            // gets no row.
            for (int iPin = channels.Triggers.Length - 1; iPin >= 0; iPin--)
            {
                if (channels.FreePins[iPin] == 0)
                    continue;
                string txtSrc = "";
                OODigChannel cpo;
                for (int iChannel = 0; iChannel < channels.Count; iChannel++)
                {
                    cpo = channels[iChannel];
                    if (cpo == null)
                        continue;
                    if (cpo.Pins != null)
                    {
                        for (int i = 0; i < cpo.Pins.Count; i++)
                            if (cpo.Pins[i].Pin == iPin)
                                txtSrc += cpo.Names(i, true) + "  |  ";
                    }
                    else if (cpo.Pin == iPin)
                        txtSrc += cpo.Name + "  |  ";
                }
                // Cuts the last four characters, so the trailing separator leaves only one space:
                // "A  |  B  |  " becomes "A  |  B ".
                txtSrc = txtSrc.Substring(0, txtSrc.Length - 4);

                // Triggers holds indexes into colTrig.Items, so a value of 3 shows Rising Edge;
                // GetTrig maps the chosen item back to its index.
                object[] row = new object[] { txtSrc, iPin, colTrig.Items[channels.Triggers[iPin]] };
                dgv.Rows.Add(row);
            }
            cboSetAll.SelectedIndex = 0;
        }

        private void Cleanup()
        {
            if (components != null)
            {
                components.Dispose();
            }
            channels = null;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.txt = new System.Windows.Forms.TextBox();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.cboSetAll = new System.Windows.Forms.ComboBox();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDio = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTrig = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(296, 303);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 29;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txt
            // 
            this.txt.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txt.Location = new System.Drawing.Point(0, 246);
            this.txt.Multiline = true;
            this.txt.Name = "txt";
            this.txt.ReadOnly = true;
            this.txt.Size = new System.Drawing.Size(383, 51);
            this.txt.TabIndex = 28;
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colDio,
            this.colTrig});
            this.dgv.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(383, 211);
            this.dgv.TabIndex = 27;
            this.dgv.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellValueChanged);
            this.dgv.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgv_CurrentCellDirtyStateChanged);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(163, 218);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 30;
            this.btnClear.Text = "Set all to:";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(0, 304);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 26;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // cboSetAll
            // 
            this.cboSetAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cboSetAll.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSetAll.FormattingEnabled = true;
            this.cboSetAll.Items.AddRange(new object[] {
            "Don\'t care",
            "Low State",
            "High State",
            "Rising Edge",
            "Falling Edge",
            "Any Edge"});
            this.cboSetAll.Location = new System.Drawing.Point(244, 219);
            this.cboSetAll.Name = "cboSetAll";
            this.cboSetAll.Size = new System.Drawing.Size(139, 21);
            this.cboSetAll.TabIndex = 31;
            // 
            // colName
            // 
            this.colName.FillWeight = 107.8811F;
            this.colName.HeaderText = "Signal";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colDio
            // 
            this.colDio.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colDio.FillWeight = 75.70603F;
            this.colDio.HeaderText = "DIO";
            this.colDio.Name = "colDio";
            this.colDio.ReadOnly = true;
            this.colDio.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDio.Width = 40;
            // 
            // colTrig
            // 
            this.colTrig.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colTrig.FillWeight = 66.41286F;
            this.colTrig.HeaderText = "Trigger";
            this.colTrig.Items.AddRange(new object[] {
            "Don\'t Care",
            "Low (0)",
            "High (1)",
            "Rising Edge",
            "Falling Edge",
            "Any Edge"});
            this.colTrig.Name = "colTrig";
            // 
            // FrmAnaTrigger
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(383, 339);
            this.Controls.Add(this.cboSetAll);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txt);
            this.Controls.Add(this.dgv);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAnaTrigger";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Analyzer - Trigger";
            this.Shown += new System.EventHandler(this.FrmAnaTrigger_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAnaTrigger_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits a combo box choice at once, so CellValueChanged fires on selection rather
            // than when the cell is left.
            if (dgv.CurrentCell != null && dgv.CurrentCell.GetType() == typeof(DataGridViewComboBoxCell))
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void GetTrig(int[] trig)
        {
            // Pins without a row end up as 0, the first trigger item; each row then sets its pin,
            // read from the DIO column, to the index of the chosen item.
            System.Array.Clear(trig, 0, trig.Length);
            for (int row = 0; row < dgv.Rows.Count; row++)
                trig[Convert.ToInt32(dgv.Rows[row].Cells[1].Value)] = colTrig.Items.IndexOf(dgv.Rows[row].Cells[2].Value);
        }

        private void FrmAnaTrigger_Shown(object sender, EventArgs e)
        {
            dgv_CellValueChanged(null, null);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { Cleanup(); }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }
}
