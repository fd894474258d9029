using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public class DataGridView2 : DataGridView
    {
        public DataGridView2()
        {
            // The vertical bar is kept visible at all times; the grid's own visibility changes are
            // undone in the handler.
            VerticalScrollBar.Visible = true;
            VerticalScrollBar.VisibleChanged += VerticalScrollBar_VisibleChanged;
        }

        /// <summary>
        /// Mono's grid hides the bar again on each paint, and showing it again paints the grid
        /// again, so there the bar is left to the grid.
        /// </summary>
        static readonly bool fMono = Type.GetType("Mono.Runtime") != null;

        private void VerticalScrollBar_VisibleChanged(object sender, EventArgs e)
        {
            // When the grid hides the bar, it is placed down the right edge, starting 1 pixel from
            // the top, and shown again in front of the cells.
            if (Visible && !VerticalScrollBar.Visible && !fMono)
            {
                int w = VerticalScrollBar.Width;
                VerticalScrollBar.Location = new System.Drawing.Point(ClientRectangle.Width - w, 1);
                VerticalScrollBar.Size = new System.Drawing.Size(w, ClientRectangle.Height - 1);
                VerticalScrollBar.Show();
                VerticalScrollBar.BringToFront();
            }
        }

        // Will only 'miss" the first event occurrence, so normally won't matter.
        public void DoVerticalScrollBar()
        {
            // Applies the placement once directly, for the case where no VisibleChanged event has
            // been raised yet.
            VerticalScrollBar_VisibleChanged(null, null);
        }

        public ScrollBar VerticalScrollBar2
        {
            get { return VerticalScrollBar; }
        }

        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            bool result;
            // Refuses to move the current cell onto a hidden cell. Negative indexes still go to
            // the base, so the current cell can be cleared.
            if (columnIndex >= 0 && rowIndex >= 0 && columnIndex < ColumnCount && rowIndex < RowCount && !Rows[rowIndex].Cells[columnIndex].Visible)
                result = false;
            else
                result = base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            return result;
        }
    }
}
