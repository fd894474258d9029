using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    /// <summary>
    /// The selection box over the main plot: a frame window at pView.pSelection (fractions of
    /// pnlParent). Dragging inside moves it, dragging its edges or the edge handles on the plots
    /// sizes it; the zoom views show what it frames.
    /// </summary>
    public partial class FrmOsc2Select
    {
        /// <summary>
        /// Set while a new place is waiting to be applied by Timer_Tick.
        /// </summary>
        public bool boUpdLv;

        // width of the frame drawn, in pixels
        private const int nFrame = 3;

        #region Location
        private void OnLocation()
        {
            boUpdLv = true;
            Timer_Tick(this, null);
        }

        /// <summary>
        /// Applies a pending place: the window over the selection and the handles on its edges.
        /// </summary>
        public void Timer_Tick(object o, EventArgs e)
        {
            if (!boUpdLv || pnlParent == null || IsDisposed)
                return;
            boUpdLv = false;
            int w = pnlParent.ClientSize.Width, h = pnlParent.ClientSize.Height;
            OOScopeViewOnSelection sel = pView.pSelection;
            Rectangle rc = new Rectangle(
                (int)Math.Round(sel.pLoc.X * w), (int)Math.Round(sel.pLoc.Y * h),
                Math.Max(8, (int)Math.Round(sel.pSize.Width * w)), Math.Max(8, (int)Math.Round(sel.pSize.Height * h)));
            Rectangle rcScreen = pnlParent.RectangleToScreen(rc);
            if (Bounds != rcScreen)
                SetBounds(rcScreen.X, rcScreen.Y, rcScreen.Width, rcScreen.Height);
            DoRegion();

            // The handles mark the edges on the plots: 0/1 west and east, 2/3 north and south, 4/5
            // west and east on the digital plot.
            rgpnlCursor[0].SetBounds(rc.Left, 0, 2, h);
            rgpnlCursor[1].SetBounds(rc.Right - 2, 0, 2, h);
            rgpnlCursor[2].SetBounds(0, rc.Top, w, 2);
            rgpnlCursor[3].SetBounds(0, rc.Bottom - 2, w, 2);
            if (pnlParentDig != null)
            {
                int wd = pnlParentDig.ClientSize.Width, hd = pnlParentDig.ClientSize.Height;
                rgpnlCursor[4].SetBounds((int)Math.Round(sel.pLoc.X * wd), 0, 2, hd);
                rgpnlCursor[5].SetBounds((int)Math.Round((sel.pLoc.X + sel.pSize.Width) * wd) - 2, 0, 2, hd);
            }
            OnParentVisible(this, null);
        }

        /// <summary>
        /// Only the frame and its corner marks are part of the window, so the plot shows through.
        /// </summary>
        private void DoRegion()
        {
            int w = Width, h = Height;
            nHorizontalSide = nVerticalSide = Math.Max(nFrame + 2, 6);
            fOneCorner = w < 2 * nCornerSide || h < 2 * nCornerSide;
            Region rg = new Region(new Rectangle(0, 0, w, h));
            rg.Exclude(new Rectangle(nFrame, nFrame, Math.Max(0, w - 2 * nFrame), Math.Max(0, h - 2 * nFrame)));
            // The corners are triangles nCornerSide long, easy to grab.
            int n = Math.Min(nCornerSide, Math.Min(w, h) / 2);
            rgpCorner[0] = new Point[] { new Point(w, h), new Point(w - n, h), new Point(w, h - n) };
            rgpCorner[1] = new Point[] { new Point(w, 0), new Point(w, n), new Point(w - n, 0) };
            rgpCorner[2] = new Point[] { new Point(0, 0), new Point(n, 0), new Point(0, n) };
            rgpCorner[3] = new Point[] { new Point(0, h), new Point(0, h - n), new Point(n, h) };
            for (int i = 0; i < rgpCorner.Length; i++)
                using (System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    p.AddPolygon(rgpCorner[i]);
                    rg.Union(p);
                }
            Region old = Region;
            Region = rg;
            if (old != null) old.Dispose();
        }

        /// <summary>
        /// Mono's window Region only clips the window's painting and does not shape it, so there
        /// the box would hide the plot under it; the handles on the plot's edges show the
        /// selection instead.
        /// </summary>
        static readonly bool fShaped = Type.GetType("Mono.Runtime") == null;

        /// <summary>
        /// Shown while its window is shown and, for a zoom window, while that window is.
        /// </summary>
        private void OnParentVisible(object o, EventArgs e)
        {
            if (IsDisposed || frmParent == null)
                return;
            bool f = frmParent.Visible && frmParent.WindowState != FormWindowState.Minimized &&
                pnlParent.Visible && (frmZoom == null || (frmZoom.Visible && frmZoom.WindowState != FormWindowState.Minimized));
            if (Visible != (f && fShaped))
            {
                Visible = f && fShaped;
                // Shown again, the box is placed before anything else.
                if (f)
                {
                    boUpdLv = true;
                    Timer_Tick(this, null);
                }
            }
            for (int i = 0; i < rgpnlCursor.Length; i++)
                if (rgpnlCursor[i].Visible != f)
                    rgpnlCursor[i].Visible = f;
        }
        #endregion

        #region Colours
        private void OnEventColor()
        {
            // The frame takes the grid colour, brighter while the selection is active.
            OOScopeChannels chs = pView.pChannels;
            Color c = pView.pSelection.Active ? chs.DrawText.color : chs.DrawAxis.color;
            BackColor = c;
            for (int i = 0; i < rgpnlCursor.Length; i++)
                rgpnlCursor[i].BackColor = chs.DrawAxis.color;
            if (IsHandleCreated)
                Invalidate();
        }

        private void OnEventActive(object o)
        {
            OnEventColor();
            if (pView.pSelection.Active && Visible)
                BringToFront();
        }
        #endregion

        #region Mouse
        private void UpdateCursor()
        {
            bool fNS = IsMove(MoveDir.N) || IsMove(MoveDir.S);
            bool fWE = IsMove(MoveDir.E) || IsMove(MoveDir.W);
            if (IsMove(MoveDir.Move)) Cursor = Cursors.SizeAll;
            else if ((IsMove(MoveDir.N) && IsMove(MoveDir.W)) || (IsMove(MoveDir.S) && IsMove(MoveDir.E))) Cursor = Cursors.SizeNWSE;
            else if ((IsMove(MoveDir.N) && IsMove(MoveDir.E)) || (IsMove(MoveDir.S) && IsMove(MoveDir.W))) Cursor = Cursors.SizeNESW;
            else if (fNS) Cursor = Cursors.SizeNS;
            else if (fWE) Cursor = Cursors.SizeWE;
            else Cursor = Cursors.Default;
        }

        /// <summary>
        /// What a press at (x, y) of the frame drags: a corner sizes two edges, an edge one, the
        /// rest moves the box.
        /// </summary>
        private MoveDir HitTest(int x, int y)
        {
            MoveDir m = MoveDir.None;
            int n = fOneCorner ? nHorizontalSide : nCornerSide;
            if (x < nVerticalSide || (x < n && (y < n || y > Height - n))) m |= MoveDir.W;
            if (x > Width - nVerticalSide || (x > Width - n && (y < n || y > Height - n))) m |= MoveDir.E;
            if (y < nHorizontalSide || (y < n && (x < n || x > Width - n))) m |= MoveDir.N;
            if (y > Height - nHorizontalSide || (y > Height - n && (x < n || x > Width - n))) m |= MoveDir.S;
            if (m == MoveDir.None) m = MoveDir.Move;
            return m;
        }

        private void FrmOsc2Select_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            int i = Array.IndexOf(rgpnlCursor, sender);
            if (i == 0 || i == 4) move = MoveDir.W;
            else if (i == 1 || i == 5) move = MoveDir.E;
            else if (i == 2) move = MoveDir.N;
            else if (i == 3) move = MoveDir.S;
            else move = HitTest(e.X, e.Y);
            sp = Control.MousePosition;
            pView.pSelection.Active = true;
            UpdateCursor();
        }

        private void FrmOsc2Select_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                if (sender == this)
                {
                    move = HitTest(e.X, e.Y);
                    UpdateCursor();
                    move = MoveDir.None;
                }
                return;
            }
            if (move == MoveDir.None || pnlParent == null)
                return;
            Point p = Control.MousePosition;
            int dx = p.X - sp.X, dy = p.Y - sp.Y;
            if (dx == 0 && dy == 0)
                return;
            sp = p;
            // The edges move in the parent's pixels, then the box goes back as fractions; the
            // selection keeps it inside the plot.
            float w = Math.Max(1, pnlParent.ClientSize.Width), h = Math.Max(1, pnlParent.ClientSize.Height);
            // A handle on the digital plot moves by that plot's width.
            if (sender == rgpnlCursor[4] || sender == rgpnlCursor[5])
                w = Math.Max(1, pnlParentDig.ClientSize.Width);
            OOScopeViewOnSelection sel = pView.pSelection;
            float l = sel.pLoc.X, t = sel.pLoc.Y, r = l + sel.pSize.Width, b = t + sel.pSize.Height;
            float fx = dx / w, fy = dy / h;
            if (IsMove(MoveDir.Move)) { l += fx; r += fx; t += fy; b += fy; }
            if (IsMove(MoveDir.W)) l = Math.Min(l + fx, r - 0.01f);
            if (IsMove(MoveDir.E)) r = Math.Max(r + fx, l + 0.01f);
            if (IsMove(MoveDir.N)) t = Math.Min(t + fy, b - 0.01f);
            if (IsMove(MoveDir.S)) b = Math.Max(b + fy, t + 0.01f);
            if (IsMove(MoveDir.Move))
            {
                // A moved box keeps its size at the borders.
                float sw = r - l, sh = b - t;
                if (l < 0) { l = 0; r = sw; }
                if (t < 0) { t = 0; b = sh; }
                if (r > 1) { r = 1; l = 1 - sw; }
                if (b > 1) { b = 1; t = 1 - sh; }
            }
            sel.SetLocSize(new PointF(Math.Max(0, l), Math.Max(0, t)), new SizeF(Math.Min(1, r) - Math.Max(0, l), Math.Min(1, b) - Math.Max(0, t)));
        }

        private void FrmOsc2Select_MouseUp(object sender, MouseEventArgs e)
        {
            move = MoveDir.None;
            UpdateCursor();
        }

        /// <summary>
        /// The user cannot close the box; it goes with its view.
        /// </summary>
        private void FrmOsc2Select_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (SolidBrush b = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(b, ClientRectangle);
            }
        }
        #endregion

        #region Menu
        private void mnuShow_Click(object sender, EventArgs e)
        {
            if (frmZoom == null)
                return;
            if (frmZoom.WindowState == FormWindowState.Minimized)
                frmZoom.WindowState = FormWindowState.Normal;
            frmZoom.Show();
            frmZoom.Activate();
        }

        private void mnuClose_Click(object sender, EventArgs e)
        {
            if (frmZoom != null)
                frmZoom.Close();
        }
        #endregion

        private void ReleaseResources()
        {
            if (tmrVisible != null)
                tmrVisible.Stop();
            if (pnlParent != null && EventParentLocation != null)
            {
                pnlParent.LocationChanged -= EventParentLocation;
                pnlParent.Resize -= EventParentLocation;
            }
            if (frmParent != null)
            {
                if (EventParentLocation != null) frmParent.LocationChanged -= EventParentLocation;
                if (EventParentVisible != null) frmParent.VisibleChanged -= EventParentVisible;
            }
            if (pView != null)
            {
                if (EventLocation != null) pView.pSelection.EventView -= EventLocation;
                if (EventColor != null) pView.pChannels.EventColor -= EventColor;
                if (EventActive != null) pView.pSelection.EventActivate -= EventActive;
                if (EventStyle != null) pView.pChannels.DrawStyle.EventStyle -= EventStyle;
            }
            if (rgpnlCursor != null)
            {
                for (int i = 0; i < rgpnlCursor.Length; i++)
                    if (rgpnlCursor[i] != null)
                        rgpnlCursor[i].Dispose();
                rgpnlCursor = null;
            }
            if (components != null)
                components.Dispose();
            pView = null;
            pnlParent = null;
            pnlParentDig = null;
            frmParent = null;
            frmZoom = null;
        }
    }
}
