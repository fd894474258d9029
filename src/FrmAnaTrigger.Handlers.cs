using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmAnaTrigger
    {
        /// <summary>
        /// The text below the list shows the condition the rows make.
        /// </summary>
        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            int[] trig = new int[channels.Triggers.Length];
            GetTrig(trig);
            txt.Text = "Trigger: " + channels.TriggerText(trig);
        }

        /// <summary>
        /// Sets every row to the condition picked beside the button.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            int it = Math.Max(0, cboSetAll.SelectedIndex);
            for (int row = 0; row < dgv.Rows.Count; row++)
                dgv.Rows[row].Cells[2].Value = colTrig.Items[it];
            dgv_CellValueChanged(null, null);
        }

        /// <summary>
        /// OK writes the rows into the channels' trigger table.
        /// </summary>
        private void FrmAnaTrigger_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;
            GetTrig(channels.Triggers);
            channels.DoEventConfig();
        }
    }
}
