using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The samples of a view, one row per sample the view shows: its number, its time and the
    /// value of each shown channel (a signal's level, a bus's or an interpreter's word). The grid
    /// and what it follows are UCAnaGrid's.
    /// </summary>
    public partial class UCAnaData : UCAnaGrid
    {
        int sFirst;
        int[] rgChannel = new int[0];

        public UCAnaData(OODigView view)
            : base(view)
        {
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            DoRows();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// One column per shown channel after Sample and Time; one row per sample of the view.
        /// </summary>
        protected override unsafe void DoRows()
        {
            double hz, zoom, vf, vr;
            int sc, sf, sr;
            int c = 0;

            for (int i = 0; channels != null && i < channels.Count; i++)
                if (!channels.rgChannels[i].Hide)
                    c++;
            rgChannel = new int[c];
            c = 0;
            for (int i = 0; channels != null && i < channels.Count; i++)
                if (!channels.rgChannels[i].Hide)
                    rgChannel[c++] = i;

            dgv.RowCount = 0;
            dgv.Columns.Clear();
            dgv.Columns.Add("Sample", "Sample");
            dgv.Columns.Add("Time", "Time (s)");
            for (int i = 0; i < rgChannel.Length; i++)
                dgv.Columns.Add("c" + i, channels.rgChannels[rgChannel[i]].Name);
            for (int i = 0; i < dgv.Columns.Count; i++)
                dgv.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;

            sFirst = 0;
            if (view != null && view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr) && sr > 0)
            {
                sFirst = sf;
                dgv.RowCount = sr;
            }
            dgv.Invalidate();
        }

        protected override unsafe void dgv_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || view == null || channels == null)
                return;
            int i = sFirst + e.RowIndex;
            if (e.ColumnIndex == 0)
                e.Value = i;
            else if (e.ColumnIndex == 1)
                e.Value = view.TimeOfSample(i).ToString("G9", CultureInfo.CurrentCulture);
            else if (e.ColumnIndex - 2 < rgChannel.Length && rgChannel[e.ColumnIndex - 2] < channels.Count)
            {
                OODigChannel chn = channels.rgChannels[rgChannel[e.ColumnIndex - 2]];
                uint d, m;
                if (!chn.DataMask(i, &d, &m))
                    e.Value = "";
                else if (!chn.IsGroup)
                    e.Value = m != 0 ? "Z" : (d != 0 ? "1" : "0");
                else
                    e.Value = chn.Data2Text(d, m);
            }
        }
    }
}
