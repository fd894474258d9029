/*
 * A dialog listing digital I/O pins that can be added as signals to a channel set, marking pins
 * already in use. Toolbar buttons give quick selection presets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class FrmPatAdd : Form
	{
		// Fields
		private Button btnOk;
		private Button btnCancel;
		private ListBox lst;
		private ToolStrip ts;
		private ToolStripLabel mnuSelect;
		private ToolStripButton mnuAll;
		private ToolStripButton mnuNone;
		private ToolStripButton mnuUnused;
		private ToolStripButton toolStripButton1;
		private IContainer components;
		private OODigChannels channels;
		private int idxInsert;

		// Methods
		public unsafe FrmPatAdd(OODigChannels channels, int idxInsert)
		{
			this.channels = channels;
			this.idxInsert = idxInsert;
			this.InitializeComponent();
			base.Icon = Utils.imgList.DigiIcon;
			this.mnuAll.Image = Utils.imgList["checked"];
			this.mnuNone.Image = Utils.imgList["unchecked"];
			this.mnuUnused.Image = Utils.imgList["intermediate"];
			// The pin count is one unmanaged byte from dinstinfo. An exact type comparison means
			// only OOPatChannels itself, not a subclass, reads the first offset.
			int num = (channels.GetType() == typeof(OOPatChannels)) ? ((byte*) ((void*) OOControl.dinstinfo))[0x857] : ((byte*) ((void*) OOControl.dinstinfo))[0x858];
			num--;
			// Pins are listed from highest down to zero, so row i holds pin count-1-i. With a
			// count of 4 the rows are DIO 3, DIO 2, DIO 1, DIO 0. A count of 0 adds no rows.
			while (num >= 0)
			{
				// A zero FreePins entry means the pin is free. Any other value adds the "(used)"
				// suffix, which mnuUnused_Click matches on.
				if (channels.FreePins[num] == 0)
				{
					this.lst.Items.Add("DIO " + num);
				}
				else
				{
					this.lst.Items.Add(("DIO " + num) + " (used)");
				}
				num--;
			}
		}

		private void FrmPatAdd_Shown(object sender, EventArgs e)
		{
		}

		private void InitializeComponent()
		{
			ToolStripItem[] toolStripItems;
			ComponentResourceManager manager = new ComponentResourceManager(typeof(FrmPatAdd));
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.lst = new ListBox();
			this.ts = new ToolStrip();
			this.mnuSelect = new ToolStripLabel();
			this.mnuAll = new ToolStripButton();
			this.mnuNone = new ToolStripButton();
			this.mnuUnused = new ToolStripButton();
			this.ts.SuspendLayout();
			base.SuspendLayout();
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnOk.AutoSize = true;
			this.btnOk.Location = new Point(12, 0x10f);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(60, 0x17);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "Add";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(0x9f, 0x10f);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(60, 0x17);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.lst.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
			this.lst.FormattingEnabled = true;
			this.lst.IntegralHeight = false;
			this.lst.Location = new Point(12, 0x1c);
			this.lst.Name = "lst";
			this.lst.ScrollAlwaysVisible = true;
			this.lst.SelectionMode = SelectionMode.MultiExtended;
			this.lst.Size = new Size(0xcf, 0xed);
			this.lst.TabIndex = 5;
			this.ts.GripStyle = ToolStripGripStyle.Hidden;
			toolStripItems = new ToolStripItem[] { this.mnuSelect, this.mnuAll, this.mnuNone, this.mnuUnused };
			this.ts.Items.AddRange(toolStripItems);
			this.ts.Location = new Point(0, 0);
			this.ts.Name = "ts";
			this.ts.Size = new Size(0xe7, 0x19);
			this.ts.TabIndex = 6;
			this.ts.Text = "ts";
			this.mnuSelect.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.mnuSelect.Image = (Image) manager.GetObject("mnuSelect.Image");
			this.mnuSelect.ImageTransparentColor = Color.Magenta;
			this.mnuSelect.Name = "mnuSelect";
			this.mnuSelect.Size = new Size(0x29, 0x16);
			this.mnuSelect.Text = "Select:";
			this.mnuAll.Image = (Image) manager.GetObject("mnuAll.Image");
			this.mnuAll.ImageTransparentColor = Color.Magenta;
			this.mnuAll.Name = "mnuAll";
			this.mnuAll.Size = new Size(0x29, 0x16);
			this.mnuAll.Text = "All";
			this.mnuAll.Click += new EventHandler(this.mnuAll_Click);
			this.mnuNone.Image = (Image) manager.GetObject("mnuNone.Image");
			this.mnuNone.ImageTransparentColor = Color.Magenta;
			this.mnuNone.Name = "mnuNone";
			this.mnuNone.Size = new Size(0x38, 0x16);
			this.mnuNone.Text = "None";
			this.mnuNone.Click += new EventHandler(this.mnuNone_Click);
			this.mnuUnused.Image = (Image) manager.GetObject("mnuUnused.Image");
			this.mnuUnused.ImageTransparentColor = Color.Magenta;
			this.mnuUnused.Name = "mnuUnused";
			this.mnuUnused.Size = new Size(0x43, 0x16);
			this.mnuUnused.Text = "Unused";
			this.mnuUnused.Click += new EventHandler(this.mnuUnused_Click);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.btnCancel;
			base.ClientSize = new Size(0xe7, 0x132);
			base.Controls.Add(this.ts);
			base.Controls.Add(this.lst);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOk);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.Name = "FrmPatAdd";
			base.SizeGripStyle = SizeGripStyle.Show;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Add Signals";
			base.Shown += new EventHandler(this.FrmPatAdd_Shown);
			this.ts.ResumeLayout(false);
			this.ts.PerformLayout();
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

		/// <summary>
		/// Replaces the selection with every row lacking the "(used)" suffix. The MultiExtended
		/// mode lets all of them stay selected together.
		/// </summary>
		private void mnuUnused_Click(object sender, EventArgs e)
		{
			this.lst.ClearSelected();
			int num = 0;
			while (num < this.lst.Items.Count)
			{
				if (!this.lst.Items[num].ToString().EndsWith("(used)"))
				{
					this.lst.SetSelected(num, true);
				}
				num++;
			}
		}
	}
}
