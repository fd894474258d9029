using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class FrmPatAdd
	{
		/// <summary>
		/// Adds one signal for every selected line, in the order of the list, before idxInsert
		/// (-1 appends). Lines other channels hold are passed through CanAddPins first, which may
		/// ask whether to take them over; a cancel keeps the dialog open.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			List<int> rgPin = new List<int>();
			for (int i = 0; i < this.lst.SelectedIndices.Count; i++)
			{
				// The item text is "DIO n", with " (used)" after it for a line in use.
				string[] rgsz = this.lst.Items[this.lst.SelectedIndices[i]].ToString().Split(' ');
				int l;
				if (rgsz.Length > 1 && int.TryParse(rgsz[1], out l))
				{
					rgPin.Add(l);
				}
			}
			if (rgPin.Count == 0)
			{
				return;
			}
			if (!this.channels.CanAdd(rgPin.Count, true))
			{
				return;
			}
			int[] rg = rgPin.ToArray();
			if (this.channels.CanAddPins(rg, null) < 0)
			{
				return;
			}
			int idx = this.idxInsert;
			for (int i = 0; i < rg.Length; i++)
			{
				// An entry below -1 is a line the user left with its owner.
				if (rg[i] < 0)
				{
					continue;
				}
				this.channels.Insert(idx, rg[i]);
				if (idx >= 0)
				{
					idx++;
				}
			}
			base.DialogResult = DialogResult.OK;
		}

		private void mnuAll_Click(object sender, EventArgs e)
		{
			int num = 0;
			while (num < this.lst.Items.Count)
			{
				this.lst.SetSelected(num, true);
				num++;
			}
		}

		private void mnuNone_Click(object sender, EventArgs e)
		{
			this.lst.ClearSelected();
		}
	}
}
