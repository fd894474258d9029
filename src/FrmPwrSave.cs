/*
 * Builds a modal export dialog in code and writes a plot's channel history to a CSV file. Init
 * must run with the plot before the dialog is shown, because it fills the check list so that item
 * i stands for dock.View[i], and Save reads the checks by that same index. The dialog closes with
 * OK only when the write succeeds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// Export of a plot's history: the channels to write, then a CSV file with a time column
	/// (seconds, the newest sample at 0) and one column per channel.
	/// </summary>
	public partial class FrmPwrSave : Form
	{
		private Form frmMain;
		private OOPwrMag PwrMag;
		private OOPwrDock dock;
		private CheckedListBox lst;
		private Button btnSave, btnCancel;
		private SaveFileDialog dlgSave;

		public FrmPwrSave(Form frmMain, OOPwrMag PwrMag)
		{
			bool fSuccess = false;
			try
			{
				this.frmMain = frmMain;
				this.PwrMag = PwrMag;
				Text = "Export";
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MinimizeBox = false;
				MaximizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				ClientSize = new Size(280, 240);
				lst = new CheckedListBox();
				lst.CheckOnClick = true;
				lst.Dock = DockStyle.Fill;
				btnSave = new Button();
				btnSave.Text = "Save...";
				btnSave.Click += OnSaveClick;
				btnCancel = new Button();
				btnCancel.Text = "Cancel";
				btnCancel.DialogResult = DialogResult.Cancel;
				FlowLayoutPanel pnl = new FlowLayoutPanel();
				pnl.FlowDirection = FlowDirection.RightToLeft;
				pnl.Dock = DockStyle.Bottom;
				pnl.Height = 32;
				pnl.Controls.Add(btnCancel);
				pnl.Controls.Add(btnSave);
				Controls.Add(lst);
				Controls.Add(pnl);
				AcceptButton = btnSave;
				CancelButton = btnCancel;
				fSuccess = true;
			}
			finally
			{
				// If building the controls throws, the half-made form is disposed before the
				// exception leaves the constructor.
				if (!fSuccess) base.Dispose(true);
			}
		}

		/// <summary>
		/// Lists the channels of the plot, all checked.
		/// </summary>
		public void Init(OOPwrDock dock)
		{
			this.dock = dock;
			Text = "Export " + dock.Title;
			lst.Items.Clear();
			for (int i = 0; i < dock.View.Count; i++)
			{
				lst.Items.Add(dock.View[i].Label + " (" + dock.View[i].Ext + ")", true);
			}
		}

		private void OnSaveClick(object o, EventArgs e)
		{
			if (dlgSave == null)
			{
				// The file dialog is made on the first click and then kept, so the saved folder
				// sets InitialDirectory only on that first click.
				dlgSave = new SaveFileDialog();
				dlgSave.Filter = "Comma separated values (*.csv)|*.csv|All files (*.*)|*.*";
				dlgSave.DefaultExt = "csv";
				dlgSave.OverwritePrompt = false;
				dlgSave.FileOk += new CancelEventHandler(Utils.dlgSaveFileOk);
				dlgSave.InitialDirectory = Utils.cfgLast.Get("pwr.data.dir", "");
			}
			if (dlgSave.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			Utils.cfgLast.Set("pwr.data.dir", Path.GetDirectoryName(dlgSave.FileName));
			try
			{
				Save(dlgSave.FileName);
				// Setting DialogResult on the modal form closes it with OK; a failed write leaves
				// it open with a warning instead.
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				Utils.ShowWarning(this, "Failed to save the data." + Environment.NewLine + ex.Message);
			}
		}

		/// <summary>
		/// Writes the checked channels' history to szFile. Rows run from the oldest sample to the
		/// newest; a channel with a shorter history has empty cells at the top.
		/// </summary>
		public void Save(string szFile)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			StringBuilder sb = new StringBuilder();
			int c = 0;
			sb.Append("Time (s)");
			for (int i = 0; i < dock.View.Count; i++)
			{
				if (!lst.GetItemChecked(i)) continue;
				OOPwrChannel ch = dock.View[i];
				sb.Append("," + ch.Label + " (" + ch.Ext + ")");
				// The row count is the longest history among the checked channels; with none
				// checked it stays 0 and only the header line is written.
				c = Math.Max(c, ch.Valid);
			}
			sb.AppendLine();
			// AcqInterval divided by 1000 gives the sample spacing in seconds, the unit named in
			// the header.
			double dt = PwrMag.pAcq.AcqInterval / 1000.0;
			for (int k = 0; k < c; k++)
			{
				// Times count back from the newest row: with c = 3 and dt = 0.5, the rows read -1,
				// -0.5 and 0.
				sb.Append((-(c - 1 - k) * dt).ToString(ci));
				for (int i = 0; i < dock.View.Count; i++)
				{
					if (!lst.GetItemChecked(i)) continue;
					OOPwrChannel ch = dock.View[i];
					// j lines every channel up on its newest sample: with c = 3 and Valid = 2,
					// rows k = 0, 1, 2 give j = -1, 0, 1, so only the first cell is empty.
					int j = ch.Valid - c + k;
					sb.Append(",");
					if (j >= 0) sb.Append(ch[j].ToString(ci));
				}
				sb.AppendLine();
			}
			File.WriteAllText(szFile, sb.ToString());
		}
	}
}
