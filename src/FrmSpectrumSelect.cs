/*
 * A borderless, 70%-opaque owned form that marks a rectangle over pnlMain and lets the user drag
 * or resize it with the mouse. Its place is kept in Pos and Siz as fractions of pnlMain's size;
 * SetLocSize clamps these to the unit square, then calls OnLocation and raises EventZoom. Mouse
 * moves without the left button sort the pointer into MoveDir flags and set the cursor; moves with
 * it turn those flags into new bounds, and TransmitPos turns the form's bounds back into
 * fractions. Moves and size changes of pnlMain and its top-level form, and style changes of the
 * spectrum, re-place or recolour the box, and Dispose unhooks those handlers. Every close request
 * is cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class FrmSpectrumSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ContextMenuStrip ctx;
		public System.Windows.Forms.ToolStripMenuItem mnuShow;
		public System.Windows.Forms.ToolStripMenuItem mnuClose;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Pointer distance in pixels below which UpdateCursor treats a corner as near.
		/// </summary>
		private static int nCornerSide = 20;

		/// <summary>
		/// Raised by SetLocSize after each accepted change; cleared on dispose.
		/// </summary>
		public event SimpleEvent EventZoom;
		/// <summary>
		/// Top-left corner as fractions of pnlMain's width and height; Siz holds the size the same
		/// way.
		/// </summary>
		public PointF Pos;
		public SizeF Siz;

        protected void OnLocation(Point p, Size s)
        {
            // Converts pixels to fractions of pnlMain: position (50, 20) and size 100x40 in a
            // 500x200 panel give Pos (0.1, 0.1) and Siz (0.2, 0.2).
            if (pnlMain == null || Ctrl == null) return;
            PointF pFrac = Point.Empty;
            SizeF fracSize = Size.Empty;

            pFrac.X = (float)p.X / (float)pnlMain.Width;
            pFrac.Y = (float)p.Y / (float)pnlMain.Height;
            fracSize.Width = (float)s.Width / (float)pnlMain.Width;
            fracSize.Height = (float)s.Height / (float)pnlMain.Height;

            SetLocSize(pFrac, fracSize);
        }
		public void SetLocSize(PointF pf, SizeF sf)
		{
			// An unchanged value returns without placing the box or raising EventZoom.
			if (pf == this.Pos && sf == this.Siz) return;

            // Size is held between 0.01 and 1, position at 0 or more, and the box is pulled back
            // so that it ends inside 1: X 0.95 with width 0.1 becomes 0.9.
            if (sf.Width < 0.01) sf.Width = 0.01f;
            if (sf.Height < 0.01) sf.Height = 0.01f;
            if (sf.Width > 1) sf.Width = 1;
            if (sf.Height > 1) sf.Height = 1;
            if (pf.X < 0) pf.X = 0;
            if (pf.Y < 0) pf.Y = 0;
            if ((double)pf.X + sf.Width > 1) pf.X = (float)(1 - sf.Width);
            if ((double)pf.Y + sf.Height > 1) pf.Y = (float)(1 - sf.Height);

            this.Pos = pf;
            this.Siz = sf;
            // The clamped values are stored before OnLocation and EventZoom see them.
            this.OnLocation();
            if (EventZoom != null) EventZoom();
		}
		public FrmSpectrumSelect(OOSpectrum Ctrl, int Index, Control pnlMain)
		{
			try 
			{
				this.Ctrl = Ctrl;
				this.pnlMain=pnlMain;
				this.Index=Index;
				InitializeComponent();
				SetStyle(ControlStyles.ResizeRedraw,true);
				// The box is owned by pnlMain's top-level form.
				this.Owner = (Form)pnlMain.TopLevelControl;

				this.BackColor = Color.White;
                
                Utils.Helper.Add(this, "spectrum.selection");

				// Each new selection starts offset by Index, with a 0.1 square size: Index 2 gives
				// Pos (0.2, 0.2).
				this.Pos = new PointF((float)(0.1*Index),(float)(0.1*Index));
                this.Siz = new SizeF((float)0.1, (float)0.1);

				this.SetStyle(ControlStyles.ResizeRedraw, true);
				this.SetStyle(ControlStyles.Opaque, false);
				this.SetStyle(ControlStyles.UserPaint, true);
				this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				this.SetStyle(ControlStyles.DoubleBuffer, false);
				this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				
				// Four triples of points, all zero here; UpdateCursor reads them to find nearby
				// corners.
				rgpCorner = new Point[4][];
				for (int i = 0; i < rgpCorner.Length; i++) rgpCorner[i] = new Point[3];

                frmMain = (Form)pnlMain.TopLevelControl;
                // One shared handler covers frame moves, frame visibility, panel moves and panel
                // resizes, so Dispose can remove the same delegate from each.
                pEventParentLocation = new EventHandler(this.OnParentLocation);
                frmMain.LocationChanged += pEventParentLocation;
                pnlMain.LocationChanged += pEventParentLocation;
                pnlMain.Resize += pEventParentLocation;
                frmMain.VisibleChanged += pEventParentLocation;
                pEventColor = new SimpleEvent(this.OnEventColor);
                Ctrl.Conf.DrawStyle.EventStyle += pEventColor;
                // The colour is set once now and again on every style change.
                this.OnEventColor();

                // The box starts hidden.
                this.Visible = false;
			}
			catch 
			{
				base.Dispose(true);
				throw;
			}

		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ctx = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuShow = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuClose = new System.Windows.Forms.ToolStripMenuItem();
			this.ctx.SuspendLayout();
			this.SuspendLayout();
			//
			//ctx
			//
			this.ctx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuShow,
			this.mnuClose});
			this.ctx.Name = "ctx";
			this.ctx.Size = new System.Drawing.Size(186, 48);
			//
			//mnuShow
			//
			this.mnuShow.Name = "mnuShow";
			this.mnuShow.Size = new System.Drawing.Size(185, 22);
			this.mnuShow.Text = "Show Zoom Window";
			//
			//mnuClose
			//
			this.mnuClose.Name = "mnuClose";
			this.mnuClose.Size = new System.Drawing.Size(185, 22);
			this.mnuClose.Text = "Close";
			//
			//FrmSpectrumSelect
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(32, 32);
			this.ContextMenuStrip = this.ctx;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FrmSpectrumSelect";
			this.Opacity = 0.7;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "FrmSpectrumSelect";
			this.TransparencyKey = System.Drawing.Color.Pink;
			this.Deactivate += new System.EventHandler(this.FrmSpectrumSelect_Deactivate);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrmAnaSelect_MouseUp);
			this.Activated += new System.EventHandler(this.FrmSpectrumSelect_Activated);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmAnaSelect_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAnaSelect_FormClosing);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmAnaSelect_MouseMove);
			this.ctx.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public enum MoveDir
		{
			/// <summary>
			/// Bit flags (N 1, S 2, E 4, W 8, Move 16) that combine, so a left-edge hit can read W
			/// | Move.
			/// </summary>
			None = 0, Move = 16, N = 1, E = 4, W = 8, S = 2
		}

        private void OnParentLocation(object o, EventArgs e)
        {
            OnLocation();
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try 
				{
					EventZoom = null;
                    if (Ctrl != null)
                    {
                        // The pnlMain and style handlers are removed only inside the Ctrl check,
                        // and the frame handlers only when frmMain is set.
                        pnlMain.LocationChanged -= pEventParentLocation;
                        pnlMain.Resize -= pEventParentLocation;
                        if (pEventColor != null) Ctrl.Conf.DrawStyle.EventStyle -= pEventColor;
                    }
                    if (frmMain != null)
                    {
                        frmMain.LocationChanged -= pEventParentLocation;
                        frmMain.VisibleChanged -= pEventParentLocation;
                    }
				}
				finally 
				{
					base.Dispose( disposing );
				}
			}
            else
                base.Dispose(disposing);

		}


		private bool IsMove(MoveDir m)
		{
			// True when any bit of m is set in move, so IsMove(N | S) tests either side.
			if ((m & move) == 0) return false;
			return true;
		}

		/// <summary>
		/// Widths in pixels of the top/bottom and left/right grab bands; they are 0 until
		/// UpdateCursor first sets them.
		/// </summary>
		private int nHorizontalSide;
		private int nVerticalSide;
		private bool fOneCorner;
		/// <summary>
		/// When fOneCorner is set, the cursor is the diagonal one and the bands keep their values.
		/// Otherwise both bands reset to 3, become the corner distance n when the pointer is within
		/// nCornerSide of a corner whose sides are active (n = 10 gives 10, n = -5 gives 3 after
		/// the floor), and the side flags pick the cursor: vertical and horizontal together give
		/// SizeAll, one alone gives its resize cursor, none gives the default.
		/// </summary>
		public void UpdateCursor()
		{
			if (fOneCorner)
			{
				Cursor = Cursors.SizeNWSE;
				return;
			}
			nHorizontalSide = nVerticalSide = 3;
			Point sp = Cursor.Position;
			int n;
			if (IsMove(MoveDir.E) && IsMove(MoveDir.S) && (n =  Math.Min(rgpCorner[0][2].X - sp.X, rgpCorner[0][2].Y - sp.Y)) < nCornerSide) nHorizontalSide = nVerticalSide = n;
			if (IsMove(MoveDir.E) && IsMove(MoveDir.N) && (n =  Math.Min(rgpCorner[1][1].X - sp.X, sp.Y - rgpCorner[1][1].Y)) < nCornerSide) nHorizontalSide = nVerticalSide = n;
			if (IsMove(MoveDir.W) && IsMove(MoveDir.N) && (n =  Math.Min(sp.X - rgpCorner[2][0].X, sp.Y - rgpCorner[2][0].Y)) < nCornerSide) nHorizontalSide = nVerticalSide = n;
			if (IsMove(MoveDir.W) && IsMove(MoveDir.S) && (n =  Math.Min(sp.X - rgpCorner[3][1].X, rgpCorner[3][1].Y - sp.Y)) < nCornerSide) nHorizontalSide = nVerticalSide = n;

			nHorizontalSide = Math.Max(nHorizontalSide, 3);
			nVerticalSide = Math.Max(nVerticalSide, 3);
			bool f = IsMove(MoveDir.N) || IsMove(MoveDir.S);
			bool s = IsMove(MoveDir.E) || IsMove(MoveDir.W);
			Cursor = (f && s) ? Cursors.SizeAll : f ? Cursors.SizeNS : s ? Cursors.SizeWE : Cursors.Default; 
		}

		/// <summary>
		/// Last pointer position used as the drag origin; MouseDown stores it in screen
		/// coordinates.
		/// </summary>
		public Point sp;
		public MoveDir move;
		private void FrmAnaSelect_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			// A press inside a grab band records the point and activates the form; a press in the
			// interior records it and refreshes the cursor.
			if (e.X < nVerticalSide || e.X > Width - nVerticalSide || e.Y < nHorizontalSide || e.Y > Height - nHorizontalSide)
			{
				sp = PointToScreen(new Point(e.X, e.Y));
				Activate();
				return;
			}

			sp = PointToScreen(new Point(e.X, e.Y));
			UpdateCursor();
		}

		private void FrmAnaSelect_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				// Without the left button the pointer is only classified: a side band sets that
				// side, plus Move when the point lies strictly between the other two bands; a
				// point in both bands, a corner, loses both sides; and the interior gives Move
				// alone.
				move = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).X < nVerticalSide ? MoveDir.W : MoveDir.None;
				if ((move & MoveDir.W) !=0 && new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).Y < nHorizontalSide) move &= ~MoveDir.W;
				if ((move & MoveDir.W) !=0 && e.Y >= Height-nHorizontalSide) move &= ~MoveDir.W;
				if ((move & MoveDir.W) !=0 && e.Y > nHorizontalSide && e.Y < Height-nHorizontalSide) move |= MoveDir.Move;
				if (e.X >= nVerticalSide && e.X < Width-nVerticalSide && e.Y >= nHorizontalSide && e.Y < Height - nHorizontalSide) move = MoveDir.Move;

				move |= new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).X >= Width-nVerticalSide ? MoveDir.E : MoveDir.None;
				if ((move & MoveDir.E) !=0 && new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).Y < nHorizontalSide) move &= ~MoveDir.E;
				if ((move & MoveDir.E) !=0 && e.Y >= Height-nHorizontalSide) move &= ~MoveDir.E;
				if ((move & MoveDir.E) !=0 && e.Y > nHorizontalSide && e.Y < Height-nHorizontalSide) move |= MoveDir.Move;

				move |= new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).Y < nHorizontalSide ? MoveDir.N : MoveDir.None; 
				if ((move & MoveDir.N) !=0 && new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).X < nVerticalSide) move &= ~MoveDir.N;
				if ((move & MoveDir.N) !=0 && e.X >= (Width-nVerticalSide)) move &= ~MoveDir.N;
				if ((move & MoveDir.N) !=0 && e.X > nVerticalSide && e.X < Width-nVerticalSide) move |= MoveDir.Move;

				move |= new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).Y >= Height-nHorizontalSide ? MoveDir.S : MoveDir.None;
				if ((move & MoveDir.S) !=0 && new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).X < nVerticalSide) move &= ~MoveDir.S;
				if ((move & MoveDir.S) !=0 && e.X >= Width-nVerticalSide) move &= ~MoveDir.S;
				if ((move & MoveDir.S) !=0 && e.X > nVerticalSide && e.X < Width-nVerticalSide) move |= MoveDir.Move;

				UpdateCursor();
				return;
			}


			// The position as it stood before this step is passed on as fractions first; the new
			// bounds are applied only at the end.
			TransmitPos();
			bool f_Changed = false;
			Rectangle newRect = new Rectangle(Left, Top, Width, Height);
			// Any state with Move, including a side band, drags the whole box by the screen delta;
			// the step is corrected against the client rectangle of pnlMain's top-level form.
			if (IsMove(MoveDir.Move))
			{
				int dx = MousePosition.X - sp.X;
				int dy = MousePosition.Y - sp.Y;
				sp = MousePosition;
				int dx2 = 0, dy2 = 0;
				if (newRect.Right + dx > ((Form)pnlMain.TopLevelControl).ClientRectangle.Right) dx2 = ((Form)pnlMain.TopLevelControl).ClientRectangle.Right - newRect.Right;
				if (newRect.Left + dx < ((Form)pnlMain.TopLevelControl).ClientRectangle.Left) dx2 = newRect.Left + dx;
				if (newRect.Bottom + dy > ((Form)pnlMain.TopLevelControl).ClientRectangle.Bottom) dy2 = ((Form)pnlMain.TopLevelControl).ClientRectangle.Bottom - newRect.Bottom;
				if (newRect.Top + dy < ((Form)pnlMain.TopLevelControl).ClientRectangle.Top) dy2 = newRect.Top + dy;
				newRect.Offset(dx + dx2, dy + dy2);
				f_Changed = true;
			}
			else
			{
				// Otherwise the flagged sides move by the pointer delta, with pa as the top-left
				// corner and pb one past the bottom-right corner.
				Point pa = new Point(Left, Top);
				Point pb = new Point(Left + Width + 1, Top + Height + 1);
				int dx = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).X - sp.X;
				int dy = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, 0).Y - sp.Y;
				if (IsMove(MoveDir.W)) pa.X += dx;
				if (IsMove(MoveDir.E)) pb.X += dx;
				if (IsMove(MoveDir.S)) pb.Y += dy;
				if (IsMove(MoveDir.N)) pa.Y += dy;
				// The box is kept at least 40 pixels wide and high by pulling back the side being
				// dragged: dragging W to pa.X 100 with pb.X 130 sets pa.X to 90.
				if (pa.X > pb.X-40) if (IsMove(MoveDir.W)) pa.X = pb.X - 40; else pb.X = pa.X + 40;
				if (pa.Y > pb.Y-40) if (IsMove(MoveDir.N)) pa.Y = pb.Y - 40; else pb.Y = pa.Y + 40;
				// Both corners are then held inside the top-level form's client rectangle.
				if (pa.X < ((Form)pnlMain.TopLevelControl).ClientRectangle.Left) pa.X = ((Form)pnlMain.TopLevelControl).ClientRectangle.Left;
				if (pb.X > ((Form)pnlMain.TopLevelControl).ClientRectangle.Right) pb.X = ((Form)pnlMain.TopLevelControl).ClientRectangle.Right;
				if (pa.Y < ((Form)pnlMain.TopLevelControl).ClientRectangle.Top) pa.Y = ((Form)pnlMain.TopLevelControl).ClientRectangle.Top;
				if (pb.Y > ((Form)pnlMain.TopLevelControl).ClientRectangle.Bottom) pb.Y = ((Form)pnlMain.TopLevelControl).ClientRectangle.Bottom;
				newRect = new Rectangle(pa.X, pa.Y, pb.X - pa.X, pb.Y - pa.Y);
				// Here sp is stored in client coordinates.
				sp = new Point(e.X, e.Y);
				f_Changed = true;
			}
			if (f_Changed)
				SetDesktopBounds(newRect.Left, newRect.Top, newRect.Width, newRect.Height);
		}
		public void TransmitPos()
		{
			// The position is measured in the panel's client area (OnLocation places the box from
			// it), then divided by the panel size to get fractions.
			Point p = pnlMain.PointToClient(Location);
            SetLocSize(new PointF((float)p.X / (float)pnlMain.Width, (float)p.Y / (float)pnlMain.Height),
				new SizeF((float)Width / (float)pnlMain.Width, (float)Height / (float)pnlMain.Height));
		}

	                            
		private void FrmAnaSelect_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{			
			UpdateCursor();
		}

		private void FrmAnaSelect_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Close never removes the box; the request is always cancelled.
			e.Cancel=true;
		}

		private void FrmSpectrumSelect_Activated(object sender, System.EventArgs e)
		{
			// Activation marks the box as focused and repaints it.
			fFocus2 = true;
			Invalidate();
		}

		private bool fFocus2;
		/// <summary>
		/// True after activation or while the form has focus; setting it repaints the box.
		/// </summary>
		public bool Focus2 { get { return fFocus2 || Focused; } set { fFocus2 = value; Invalidate(); } }


		private void FrmSpectrumSelect_Deactivate(object sender, System.EventArgs e)
		{
		}

		private void OnEventColor()
        {
            // A black ColorBlack gives a light yellow box; any other colour gives a light
            // grey-blue one.
            if (this.Ctrl.Conf.DrawStyle.ColorBlack == Color.Black)
                this.BackColor = Color.LightYellow;
            else
                this.BackColor = Color.FromArgb(240,240,245);
            // Before the handle exists, as during construction, no repaint is requested.
            if (this.IsHandleCreated) Invalidate();
        }

        private void OnLocationChanged(object o, System.EventArgs e)
        {
            OnLocation();
        }
		/// <summary>
		/// pnlMain's top-level form, whose move and visibility events re-place the box.
		/// </summary>
		public Form frmMain;
		public OOSpectrum Ctrl = null;
		public Control pnlMain = null;
		public int Index;
		public EventHandler pEventParentLocation;
		public SimpleEvent pEventLocation = null;
		public SimpleEvent pEventColor = null;
		public SimpleEventObject pEventActive = null;
		public Point[][] rgpCorner;
	}
}
