using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    /// <summary>
    /// Layout, dragging and cleanup of the cursor. dPos is the cursor place as a fraction of the
    /// plot: of its width for a time cursor, of its height for a level cursor (fVertical).
    /// </summary>
    public partial class OOCursor
    {
        bool fMovePending;

        /// <summary>
        /// Places the label on the side strip and the rulers across the plots. A cursor not
        /// placed yet (dPos below 0) waits at its end of the strip with no ruler: cursor 1 at the
        /// start, cursor 2 at the end.
        /// </summary>
        public void PnlPlotResize(Object o, EventArgs e)
        {
            if (pnlPlot == null || pnlSide == null || IsDisposed)
                return;
            int w = pnlPlot.Width;
            int h = pnlPlot.Height;
            Text = (fVertical ? "Y" : "X") + nRuler;
            bool fPlaced = dPos >= 0;
            double d = fPlaced ? Math.Min(1, dPos) : (nRuler == 1 ? 0 : 1);
            Point p;
            if (!fVertical)
            {
                int x = (int)Math.Round(d * w);
                p = MapPoint(pnlPlot, pnlSide, new Point(x, 0));
                int left = p.X - Width / 2;
                if (left < 0) left = 0;
                if (left > pnlSide.Width - Width) left = pnlSide.Width - Width;
                Location = new Point(left, Math.Max(0, (pnlSide.Height - Height) / 2));
                pnlRuler.Location = new Point(x, 0);
                pnlRuler.Size = new Size(1, h);
                if (pnlRuler2 != null)
                {
                    pnlRuler2.Location = new Point(x, 0);
                    pnlRuler2.Size = new Size(1, pnlPlot2.Height);
                }
            }
            else
            {
                int y = (int)Math.Round(d * h);
                p = MapPoint(pnlPlot, pnlSide, new Point(0, y));
                int top = p.Y - Height / 2;
                if (top < 0) top = 0;
                if (top > pnlSide.Height - Height) top = pnlSide.Height - Height;
                Location = new Point(0, top);
                pnlRuler.Location = new Point(0, y);
                pnlRuler.Size = new Size(w, 1);
            }
            pnlRuler.Visible = Visible && fPlaced;
            // The second plot is the digital one; only a time cursor crosses it.
            if (pnlRuler2 != null)
                pnlRuler2.Visible = Visible && fPlaced && !fVertical;
            if (pnlRuler.Visible) pnlRuler.BringToFront();
        }

        /// <summary>
        /// Maps a point of one control to another through their positions in the common
        /// parents, so no window handle is needed while the controls are still being built.
        /// </summary>
        static Point MapPoint(Control from, Control to, Point p)
        {
            for (Control c = from; c != null; c = c.Parent)
            {
                if (c.Parent == null) break;
                p.Offset(c.Left, c.Top);
            }
            for (Control c = to; c != null; c = c.Parent)
            {
                if (c.Parent == null) break;
                p.Offset(-c.Left, -c.Top);
            }
            return p;
        }

        /// <summary>
        /// Left button starts a drag; the right button takes the cursor off the plot again.
        /// </summary>
        protected void OnMouseDown2(Object o, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                dPos = -1;
                PnlPlotResize(null, null);
                if (EventMove != null) EventMove(this);
                return;
            }
            if (e.Button != MouseButtons.Left)
                return;
            pDown = Control.MousePosition;
            dPos2 = dPos;
            Moved = false;
            if (CanFocus) Focus();
        }

        protected void OnMouseMove2(Object o, MouseEventArgs e)
        {
            if (pDown.X == -1 || e.Button != MouseButtons.Left || pnlPlot == null)
                return;
            Point p = pnlPlot.PointToClient(Control.MousePosition);
            double d;
            if (fVertical)
                d = pnlPlot.Height > 0 ? 1.0 * p.Y / pnlPlot.Height : 0;
            else
                d = pnlPlot.Width > 0 ? 1.0 * p.X / pnlPlot.Width : 0;
            if (d < 0) d = 0;
            if (d > 1) d = 1;
            if (d == dPos)
                return;
            dPos = d;
            Moved = true;
            PnlPlotResize(null, null);
            // The move event is raised from the timer, so a fast drag redraws the views once per
            // tick instead of once per mouse message.
            fMovePending = true;
            if (!tmr.Enabled) tmr.Start();
        }

        void OnTimer(Object o, EventArgs e)
        {
            tmr.Stop();
            if (!fMovePending)
                return;
            fMovePending = false;
            if (EventMove != null) EventMove(this);
        }

        void OnEventStyle()
        {
            Font = ds.Font;
            // The rulers take the label's text colour so they read as part of the same cursor.
            Color c = SystemColors.ControlDarkDark;
            pnlRuler.BackColor = c;
            if (pnlRuler2 != null) pnlRuler2.BackColor = c;
            PnlPlotResize(null, null);
        }

        void DestroyStuff()
        {
            if (tmr != null)
            {
                tmr.Stop();
                tmr.Dispose();
                tmr = null;
            }
            if (ds != null && pEventStyle != null)
                ds.EventStyle -= pEventStyle;
            if (pnlPlot != null)
                pnlPlot.Resize -= PnlPlotResize;
            if (pnlPlot2 != null)
                pnlPlot2.Resize -= PnlPlotResize;
            if (pnlRuler != null)
            {
                pnlRuler.Dispose();
                pnlRuler = null;
            }
            if (pnlRuler2 != null)
            {
                pnlRuler2.Dispose();
                pnlRuler2 = null;
            }
            rulerPair = null;
            ds = null;
        }
    }
}
