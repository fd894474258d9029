/*
 * A dialog that edits the name and description of one OOAnaPages entry. Name is limited to 20
 * characters and description to 512. OK writes both back and raises DoEventPreset. Cancel closes
 * without writing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class FrmAnaPageName : Form
	{
		// Fields
		public TextBox txtDesc;
		private Label label2;
		public TextBox txtName;
		private Label label1;
		private Button btnOk;
		private Button btnCancel;
		private IContainer components;
		private OOAnaPages pages;
		private int idx;

		// Methods
		public FrmAnaPageName(OOAnaPages pages, int idx)
		{
			this.pages = pages;
			this.idx = idx;
			this.InitializeComponent();
			base.Icon = Utils.imgList.DigiIcon;
			this.txtName.Text = pages.Preset[idx];
			this.txtDesc.Text = pages[idx];
		}

		/// <summary>
		/// Both values are written before DoEventPreset fires, so listeners read the new text. The
		/// button's DialogResult then closes the form.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			this.pages.Preset[this.idx] = this.txtName.Text;
			this.pages[this.idx] = this.txtDesc.Text;
			this.pages.DoEventPreset();
		}

		private void InitializeComponent()
		{
			this.txtDesc = new TextBox();
			this.label2 = new Label();
			this.txtName = new TextBox();
			this.label1 = new Label();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			base.SuspendLayout();
			this.txtDesc.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.txtDesc.Location = new Point(0x51, 0x22);
			this.txtDesc.MaxLength = 0x200;
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.Size = new Size(0xd3, 100);
			this.txtDesc.TabIndex = 9;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(9, 0x22);
			this.label2.Name = "label2";
			this.label2.Size = new Size(0x3f, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "Description:";
			this.txtName.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
			this.txtName.Location = new Point(0x51, 8);
			this.txtName.MaxLength = 20;
			this.txtName.Name = "txtName";
			this.txtName.Size = new Size(0xd3, 20);
			this.txtName.TabIndex = 7;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(9, 11);
			this.label1.Name = "label1";
			this.label1.Size = new Size(0x26, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Name:";
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(12, 0x6f);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(0x3f, 0x17);
			this.btnOk.TabIndex = 5;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(0x51, 0x6f);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(0x3f, 0x17);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			base.AcceptButton = this.btnOk;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.btnCancel;
			base.ClientSize = new Size(0x130, 0x92);
			base.Controls.Add(this.txtDesc);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.txtName);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.btnOk);
			base.Controls.Add(this.btnCancel);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.Name = "FrmAnaPageName";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Tab Name";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
