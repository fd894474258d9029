using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Borderless see-through window that the dock manager shows while a dock is dragged: one
    /// marks where the dock would land, the other follows the cursor with the dock's title.
    /// </summary>
    public class FrmDragShadow : Form
    {
        public UCDockManager mgr;

        public FrmDragShadow(UCDockManager mgr)
        {
            bool fSuccess = false;
            try
            {
                this.mgr = mgr;

                this.FormBorderStyle = FormBorderStyle.None;
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.Manual;
                this.BackColor = SystemColors.Highlight;
                this.ForeColor = SystemColors.HighlightText;
                this.Opacity = 0.4;
                this.Size = new Size(140, 22);
                this.Text = "";

                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        // The shadow never takes the focus from the window the drag started in.
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
