/*
 * Fills a virtual-mode grid from the scope view. Data, view and config events only start short
 * timers; each tick stops its timer, sets the row count and column visibility in DoRows and
 * invalidates the grid. The grid then asks for each visible cell through CellValueNeeded. Channel
 * add and remove events add or drop columns that carry their channel in Tag. Selection changes
 * start a 100 ms timer, and its tick sends the selected sample range to the plots as a highlight.
 * ReleaseResources unhooks every handler before the components go.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The sample table: row r is sample SampleFirst + r of the view; columns are the sample
    /// index, its time and one column per channel. Changes are collected by short timers so a
    /// burst of events fills the table once.
    /// </summary>
    public partial class UCOsc2Data
    {
        private void OnData()
        {
            // Each tick stops its timer, so several events within 50 ms end in one refill.
            tmrData.Interval = 50;
            tmrData.Start();
        }

        private void OnView()
        {
            tmrView.Interval = 50;
            tmrView.Start();
        }

        private void OnConfig()
        {
            OnView();
        }

        private void tmrData_Tick(object sender, EventArgs e)
        {
            tmrData.Stop();
            DoRows();
            dgv.Invalidate();
        }

        private void tmrView_Tick(object sender, EventArgs e)
        {
            tmrView.Stop();
            DoRows();
            dgv.Invalidate();
        }

        private void DoRows()
        {
            if (View == null)
                return;
            // One row per sample of the view range, rounded; no data in the time channel gives no
            // rows, and a negative range gives zero.
            int n = View.pChannels.ChannelTime.IsData ? (int)Math.Round(View.ViewOn.SampleRange) : 0;
            if (n < 0) n = 0;
            if (dgv.RowCount != n)
                dgv.RowCount = n;
            // Columns 0 and 1 are the sample index and time; channel columns from 2 on are shown
            // only while their channel is enabled.
            for (int c = 2; c < dgv.Columns.Count; c++)
            {
                OOScopeChannel ch = dgv.Columns[c].Tag as OOScopeChannel;
                if (ch != null)
                    dgv.Columns[c].Visible = ch.Enabled;
            }
        }

        private void dataGridView1_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (View == null)
                return;
            // Row to sample: SampleFirst 1000.4 rounds to 1000, so row 5 shows sample 1005.
            int idx = (int)Math.Round(View.ViewOn.SampleFirst) + e.RowIndex;
            OOScopeChannelTime ct = View.pChannels.ChannelTime;
            if (e.ColumnIndex == 0)
                e.Value = idx;
            else if (e.ColumnIndex == 1)
                e.Value = ct.get_Data(idx).ToString("G9", CultureInfo.CurrentCulture);
            else
            {
                OOScopeChannel ch = dgv.Columns[e.ColumnIndex].Tag as OOScopeChannel;
                if (ch != null)
                    e.Value = ch.get_Data(idx).ToString("G9", CultureInfo.CurrentCulture);
            }
        }

        private void DoEventChannelAdd(object o)
        {
            OOScopeChannel ch = o as OOScopeChannel;
            if (ch == null)
                return;
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = ch.Name;
            col.HeaderText = ch.Name + " (" + ch.Units + ")";
            col.Tag = ch;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.Visible = ch.Enabled;
            // Channel columns follow the channel order after the sample and time columns.
            int idx = View.pChannels.IndexOf(ch);
            // Kept between the first channel column and the end; channel index 1 with three
            // columns present goes to position 3.
            int pos = Math.Max(2, Math.Min(dgv.Columns.Count, idx + 2));
            dgv.Columns.Insert(pos, col);
            // Header colour and text are applied to all channel columns, including the new one.
            DoEventColor();
        }

        private void DoEventChannelRemove(object o)
        {
            // Walking backwards keeps RemoveAt from skipping the next column.
            for (int c = dgv.Columns.Count - 1; c >= 2; c--)
                if (dgv.Columns[c].Tag == o)
                    dgv.Columns.RemoveAt(c);
        }

        private void DoEventColor()
        {
            // Without this the visual style draws the headers and the channel colours would not
            // show.
            dgv.EnableHeadersVisualStyles = false;
            for (int c = 2; c < dgv.Columns.Count; c++)
            {
                OOScopeChannel ch = dgv.Columns[c].Tag as OOScopeChannel;
                if (ch == null) continue;
                dgv.Columns[c].HeaderCell.Style.ForeColor = ch.DrawText.color;
                dgv.Columns[c].HeaderText = ch.Name + " (" + ch.Units + ")";
            }
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            tmrHL.Interval = 100;
            tmrHL.Start();
        }

        private void tmrHL_Tick(object sender, EventArgs e)
        {
            tmrHL.Stop();
            // The highlight is set only while the mouse is over the grid; otherwise it is cleared.
            DoHL(dgv.ClientRectangle.Contains(dgv.PointToClient(Control.MousePosition)));
        }

        /// <summary>
        /// The selected rows are marked on the plots: their first and last sample.
        /// </summary>
        private void DoHL(bool f)
        {
            if (View == null)
                return;
            if (!f || dgv.SelectedRows.Count == 0)
            {
                View.DoHighLight(-1, -1);
                return;
            }
            // Selected rows come in no fixed order, so the range is their minimum and maximum.
            // Rows 3, 7 and 5 with SampleFirst 100 highlight samples 103 to 107.
            int first = int.MaxValue, last = -1;
            foreach (DataGridViewRow r in dgv.SelectedRows)
            {
                first = Math.Min(first, r.Index);
                last = Math.Max(last, r.Index);
            }
            int s0 = (int)Math.Round(View.ViewOn.SampleFirst);
            View.DoHighLight(s0 + first, s0 + last);
        }

        private void ReleaseResources()
        {
            if (View != null)
            {
                View.pChannels.EventData -= pEventData;
                View.ViewOn.EventView -= pEventView;
                View.pChannels.EventConfig -= pEventConfig;
                View.pChannels.EventPlot -= pEventConfig;
                View.pChannels.EventChannelAdd -= pEventAdd;
                View.pChannels.EventChannelRemove -= pEventRemove;
                View.pChannels.EventColor -= pEventColor;
            }
            // The grid clears its selection as it goes, which would start the highlight timer
            // again after the timers are gone.
            dgv.SelectionChanged -= dataGridView1_SelectionChanged;
            if (components != null)
                components.Dispose();
            View = null;
            Ctrl = null;
        }
    }
}
