using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// The plot of a history dock and the handlers of its channel list.
    /// </summary>
    public partial class OOPwrDock {

        /// <summary>
        /// Draws ten by ten divisions and each plotted channel's history, the newest sample at the
        /// right edge and the history time across the width. A channel reads +Scale at the top
        /// and -Scale (bipolar) or 0 at the bottom; an all-negative channel reads -Scale at the
        /// top, as the ruler on the right shows.
        /// </summary>
        protected void DrawPlot(Graphics g, int w, int h) {
            g.FillRectangle(pAcq.DrawBack.brush, 0, 0, w, h);
            pAcq.DrawAxis.pen.Width = (float)pAcq.DrawStyle.GridWidth;
            for (int i = 0; i <= 10; i++) {
                float x = (w - 1) * i / 10f;
                float y = (h - 1) * i / 10f;
                g.DrawLine(pAcq.DrawAxis.pen, x, 0, x, h - 1);
                g.DrawLine(pAcq.DrawAxis.pen, 0, y, w - 1, y);
            }
            // Channels brought to front are drawn last.
            OOPwrChannel[] rg = new OOPwrChannel[View.Count];
            int[] rgidx = new int[View.Count];
            for (int i = 0; i < View.Count; i++) {
                rg[i] = View[i];
                rgidx[i] = View[i].idx;
            }
            Array.Sort(rgidx, rg);
            foreach (OOPwrChannel ch in rg) {
                if (!ch.Display || ch.Valid < 2 || ch.rgData == null)
                    continue;
                double top = ch.Invert ? -ch.Scale : ch.Scale;
                double bottom = ch.Bipolar ? -ch.Scale : 0.0;
                if (top == bottom)
                    continue;
                int c = ch.rgData.Length;
                if (rgPoints == null || rgPoints.Length != ch.Valid)
                    rgPoints = new PointF[ch.Valid];
                for (int i = 0; i < ch.Valid; i++) {
                    double v = ch[i];
                    double y = (h - 1) * (top - v) / (top - bottom);
                    y = Math.Max(-1, Math.Min(h, y));
                    rgPoints[i] = new PointF((float)((w - 1) * (1.0 - (double)(ch.Valid - 1 - i) / (c - 1))), (float)y);
                }
                g.DrawLines(ch.DrawPlot.pen, rgPoints);
            }
        }

        /// <summary>
        /// The Plot column shows or hides a channel.
        /// </summary>
        private void OnCellValueChanged(object o, DataGridViewCellEventArgs e) {
            if (fmyselect || e.RowIndex < 0 || e.ColumnIndex != dgvDisplay.Index || View[e.RowIndex] == null)
                return;
            object v = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            View[e.RowIndex].Display = v != null && v.Equals(dgvDisplay.TrueValue);
            OnConfig();
        }

        /// <summary>
        /// While a cell is edited the edit is committed each tick, so a click in the Plot column
        /// takes effect at once.
        /// </summary>
        private void TmrEditTick(object o, EventArgs e) {
            if (dgv.IsCurrentCellDirty)
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// A row dragged up or down the list moves its channel.
        /// </summary>
        private void DoDgvDown(object o, MouseEventArgs e) {
            pDgv = e.Location;
            pDgvRow = dgv.HitTest(e.X, e.Y).RowIndex;
        }

        private void DoDgvMove(object o, MouseEventArgs e) {
            if (e.Button != MouseButtons.Left || pDgvRow < 0)
                return;
            int row = dgv.HitTest(e.X, e.Y).RowIndex;
            if (row < 0 || row == pDgvRow)
                return;
            View.Switch(pDgvRow, row);
            View[pDgvRow].Selected = false;
            View[row].Selected = true;
            pDgvRow = row;
            View.DoEventChannels();
        }

        private void DoDgvUp(object o, MouseEventArgs e) {
            pDgvRow = -1;
        }

        private void OnEventStyle() {
            Font f = pAcq.DrawStyle.Font;
            if (f != null) {
                ts.Font = f;
                dgv.Font = f;
            }
            pnlPlot.BackColor = pAcq.DrawBack.Color;
            pnlTop.BackColor = pAcq.DrawBack.Color;
            pnlBottom.BackColor = pAcq.DrawBack.Color;
            pnlLeft.BackColor = pAcq.DrawBack.Color;
            pnlRight.BackColor = pAcq.DrawBack.Color;
            OnEventChannels();
            OnConfig();
        }

        private void ReleaseResources() {
            // The grid goes after the view: its selection and value events must not reach the
            // released channels.
            dgv.SelectionChanged -= new EventHandler(SelectionChanged);
            dgv.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
            if (tmrEdit != null) {
                tmrEdit.Stop();
                tmrEdit.Dispose();
                tmrEdit = null;
            }
            if (pAcq != null) {
                pAcq.EventAcq -= pEventUpdate;
                pAcq.EventConfig -= pEventConfig;
                pAcq.DrawStyle.EventStyle -= pEventStyle;
            }
            if (View != null) {
                View.Dispose();
            }
        }
    }
}
