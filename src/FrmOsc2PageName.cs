/*
 * A dialog that edits the name and description text of one scope configuration page. The
 * constructor loads both from pDatCfgPages. The values are written back when the form closes. Name
 * is capped at 16 characters.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class FrmOsc2PageName : Form
	{
		// Fields
		private Button btnOk;
		private IContainer components;
		private Label label1;
		public TextBox txtDesc;
		public TextBox txtName;
		private Label label2;
		private OOScopeControl pModel;
		private int idxPage;

		// Methods
		public FrmOsc2PageName(OOScopeControl pModel, int idxPage)
		{
			this.pModel = pModel;
			this.idxPage = idxPage;
			this.InitializeComponent();
			base.Icon = Utils.imgList.DigiIcon;
			this.txtName.Text = pModel.pDatCfgPages.PageName(idxPage);
			this.txtDesc.Text = pModel.pDatCfgPages.PageText(idxPage);
		}

		/// <summary>
		/// Saves on every close path, including Escape and the title-bar close. The only button
		/// carries DialogResult.Cancel and is also the CancelButton, so there is no discarding
		/// exit.
		/// </summary>
		private void FrmOsc2PageName_FormClosing(object sender, FormClosingEventArgs e)
		{
			this.pModel.pDatCfgPages.SetPageNameText(this.idxPage, this.txtName.Text, this.txtDesc.Text);
		}

		private void InitializeComponent()
		{
			this.btnOk = new Button();
			this.label1 = new Label();
			this.txtName = new TextBox();
			this.txtDesc = new TextBox();
			this.label2 = new Label();
			base.SuspendLayout();
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnOk.DialogResult = DialogResult.Cancel;
			this.btnOk.Location = new Point(12, 0x6f);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(0x3f, 0x17);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(9, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(0x26, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Name:";
			this.txtName.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
			this.txtName.Location = new Point(0x51, 6);
			this.txtName.MaxLength = 0x10;
			this.txtName.Name = "txtName";
			this.txtName.Size = new Size(0xd3, 20);
			this.txtName.TabIndex = 2;
			this.txtDesc.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.txtDesc.Location = new Point(0x51, 0x20);
			this.txtDesc.MaxLength = 0x200;
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.Size = new Size(0xd3, 0x66);
			this.txtDesc.TabIndex = 4;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(9, 0x20);
			this.label2.Name = "label2";
			this.label2.Size = new Size(0x3f, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Description:";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.btnOk;
			base.ClientSize = new Size(0x130, 0x92);
			base.Controls.Add(this.txtDesc);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.txtName);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.btnOk);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmOsc2PageName";
			base.SizeGripStyle = SizeGripStyle.Show;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Tab Description";
			base.FormClosing += new FormClosingEventHandler(this.FrmOsc2PageName_FormClosing);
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
