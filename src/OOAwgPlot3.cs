/*
 * Hosts an editor for one waveform whose samples run from -1 at the bottom to +1 at the top. A
 * central plot panel is framed by four ruler panels, each drawn through a PnlPlot callback and all
 * wired to the same three mouse handlers. Pressing on the centre draws straight segments into the
 * samples, dragging on the top or bottom rotates them sideways, and dragging on the left or right
 * shifts or scales them. Every mouse release stores a copy of the buffer in a ring of 16 snapshots
 * that BufferUndo and BufferRedo walk back and forth. The buffer's Event is hooked to OnUpdate,
 * which refreshes the panels.
 */
using System;
using Instrumentation;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOAwgPlot3 : Panel
    {
        public OOAwgBuffer Buffer;
        public OOAwgControl Ctrl;
        public PnlPlot pnlTop;

        /// <summary>
        /// Ring of undo snapshots, written in order and addressed modulo its length.
        /// </summary>
        protected OOAwgBuffer[] rgBuffer;
        /// <summary>
        /// Never exceeds 15, one below the ring size, because one slot always holds the state
        /// before the oldest counted step.
        /// </summary>
        protected int rgCount;//number of undo steps available
        /// <summary>
        /// Ring slot holding the most recently saved snapshot.
        /// </summary>
        protected int rgIndex;
        /// <summary>
        /// How many steps back from rgIndex the buffer currently sits; 0 means nothing has been
        /// undone, so CanRedo is false.
        /// </summary>
        protected int rgIndex2;
        protected SimpleEvent pEventStyle;

        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        protected PnlPlot pnlBottom;
        /// <summary>
        /// Reused between paints and reallocated only when the sample count changes.
        /// </summary>
        protected PointF[] rgPoints;
        /// <summary>
        /// Last mouse position, in the pixels of the panel that took the press; MouseDraw starts
        /// its next segment there and the drag modes measure their deltas from it.
        /// </summary>
        protected double pX;
        protected double pY;
        /// <summary>
        /// MouseDown sets one of these three flags depending on which panel was pressed, choosing
        /// what MouseMove does; MouseUp clears all three.
        /// </summary>
        protected bool fmousecenter;
        protected bool fmousehorizontal;
        protected bool fmousevertical;
        protected Form frmParent;
        /// <summary>
        /// Set when the ring is full and the oldest snapshot gets overwritten, so undo can no
        /// longer return to the opening state; cleared at the end of construction.
        /// </summary>
        public bool BufferDefinitelyChanged;

        public OOAwgPlot3(Form frmParent, OOAwgControl Ctrl, OOAwgBuffer Buffer)
        {
            // f becomes true only after the last step, so if anything before it throws, the
            // finally block disposes the panel before the exception leaves the constructor.
            bool f = false;
            try
            {
                this.Buffer = Buffer;
                this.Ctrl = Ctrl;
                this.frmParent = frmParent;
                this.Dock = DockStyle.Fill;

                // Snapshots are sized from Buffer.Size here, and the memcpy calls later copy
                // Buffer.Size * 8 bytes, so they rely on that size staying the same.
                this.rgBuffer = new OOAwgBuffer[16];
                this.rgCount = 0;
                // Starting rgIndex2 at 1 makes the first BufferSave land in slot 0: rgCount goes 0
                // - 1 = -1 and back to 0, and rgIndex becomes (16 + 0 - 1 + 1) % 16 = 0.
                this.rgIndex2 = 1;
                this.rgIndex = 0;
                for (int i = 0; i < this.rgBuffer.Length; i++)
                    this.rgBuffer[i] = new OOAwgBuffer(Buffer.Size);

                pnlPlot = new PnlPlot(DrawPlot, this.Ctrl.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, this.Ctrl.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, this.Ctrl.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, this.Ctrl.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, this.Ctrl.DrawStyle);

                pnlPlot.Dock = DockStyle.Fill;
                pnlLeft.Dock = DockStyle.Left;
                pnlLeft.Size = new Size(20, 20);
                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(Utils.WRuler-15, 20);
                pnlBottom.Dock = DockStyle.Bottom;
                pnlBottom.Size = new Size(20, 20);
                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, 20);

                // All five panels share the same handlers; MouseDown tells them apart by sender.
                pnlPlot.MouseMove += new MouseEventHandler(MouseMove);
                pnlPlot.MouseDown += new MouseEventHandler(MouseDown);
                pnlPlot.MouseUp += new MouseEventHandler(MouseUp);
                pnlLeft.MouseMove += new MouseEventHandler(MouseMove);
                pnlLeft.MouseDown += new MouseEventHandler(MouseDown);
                pnlLeft.MouseUp += new MouseEventHandler(MouseUp);

                pnlRight.MouseMove += new MouseEventHandler(MouseMove);
                pnlRight.MouseDown += new MouseEventHandler(MouseDown);
                pnlRight.MouseUp += new MouseEventHandler(MouseUp);

                pnlBottom.MouseMove += new MouseEventHandler(MouseMove);
                pnlBottom.MouseDown += new MouseEventHandler(MouseDown);
                pnlBottom.MouseUp += new MouseEventHandler(MouseUp);

                pnlTop.MouseMove += new MouseEventHandler(MouseMove);
                pnlTop.MouseDown += new MouseEventHandler(MouseDown);
                pnlTop.MouseUp += new MouseEventHandler(MouseUp);

                pnlPlot.Cursor = Cursors.Arrow;
                pnlTop.Cursor = Cursors.NoMoveHoriz;
                pnlBottom.Cursor = Cursors.NoMoveHoriz;
                pnlRight.Cursor = Cursors.NoMoveVert;
                pnlLeft.Cursor = Cursors.NoMoveVert;

                Utils.Helper.Add(pnlPlot, "awg.edit.center");
                Utils.Helper.Add(pnlTop, "awg.edit.horizontal");
                Utils.Helper.Add(pnlBottom, "awg.edit.horizontal");
                Utils.Helper.Add(pnlLeft, "awg.edit.vertical");
                Utils.Helper.Add(pnlRight, "awg.edit.vertical");

                // WinForms docks controls in reverse order of addition, so pnlTop, added last,
                // takes the full width first, then pnlBottom, then the side panels take the
                // remaining height and pnlPlot fills the centre; DrawTop and DrawBottom rely on
                // this when they skip the side widths.
                this.Controls.Add(pnlPlot);
                this.Controls.Add(pnlLeft);
                this.Controls.Add(pnlRight);
                this.Controls.Add(pnlBottom);
                this.Controls.Add(pnlTop);

                // The delegate is kept in a field so ReleaseResources can remove the same instance
                // from the style event.
                this.pEventStyle = new SimpleEvent(OnEventStyle);
                this.Ctrl.DrawStyle.EventStyle += this.pEventStyle;

                Buffer.Event += OnUpdate;
                // The initial contents become the base snapshot; with rgCount at 0, CanUndo stays
                // false until the first edit is saved.
                this.BufferSave();
                this.rgCount = 0;
                this.OnEventStyle();
                this.OnUpdate();
                this.BufferDefinitelyChanged = false;
                f = true;
            }
            finally
            {
                if (!f)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Runs when the buffer raises its Event and once at the end of construction, refreshing
        /// every panel that exists.
        /// </summary>
        public void OnUpdate()
        {
            if (this.pnlPlot != null) this.pnlPlot.Update();
            if (this.pnlTop != null) this.pnlTop.Update();
            if (this.pnlBottom != null) this.pnlBottom.Update();
            if (this.pnlLeft != null) this.pnlLeft.Update();
            if (this.pnlRight != null) this.pnlRight.Update();
        }

        /// <summary>
        /// Follows style changes by giving the panels and the host the background colour from
        /// Ctrl.DrawBack.
        /// </summary>
        protected void OnEventStyle()
        {
            if (this.pnlPlot != null) this.pnlPlot.BackColor = this.Ctrl.DrawBack.Color;
            if (this.pnlTop != null) this.pnlTop.BackColor = this.Ctrl.DrawBack.color;
            if (this.pnlBottom != null) this.pnlBottom.BackColor = this.Ctrl.DrawBack.Color;
            if (this.pnlLeft != null) this.pnlLeft.BackColor = this.Ctrl.DrawBack.Color;
            if (this.pnlRight != null) this.pnlRight.BackColor = this.Ctrl.DrawBack.Color; 
            this.BackColor = this.Ctrl.DrawBack.Color;
        }

        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }

        /// <summary>
        /// The grid with the zero line, then the samples across the width: +1 at the top, -1 at
        /// the bottom.
        /// </summary>
        protected unsafe void DrawPlot(Graphics g, int w, int h)
        {
            if (w < 2 || h < 2)
                return;
            Ctrl.DrawStyle.Apply(g);
            // Nine lines each way split the area into tenths; the middle horizontal line, i == 5,
            // uses DrawAxis.pen instead of pen3 to mark the zero level.
            for (int i = 1; i < 10; i++)
            {
                g.DrawLine(Ctrl.DrawAxis.pen3, w * i / 10f, 0, w * i / 10f, h);
                g.DrawLine(i == 5 ? Ctrl.DrawAxis.pen : Ctrl.DrawAxis.pen3, 0, h * i / 10f, w, h * i / 10f);
            }
            int n = Buffer.Size;
            // At least two samples are needed, since the x position divides by n - 1.
            if (n < 2 || Buffer.Data == null)
                return;
            if (rgPoints == null || rgPoints.Length != n)
                rgPoints = new PointF[n];
            for (int i = 0; i < n; i++)
            {
                // Maps +1 to row 0 and -1 to row h - 1; with h = 101 a sample of 0.5 lands at y =
                // 25 and 0 lands at y = 50.
                double y = (1.0 - Buffer.Data[i]) * (h - 1) / 2.0;
                // Samples far outside the range are clamped to between four heights above and four
                // below the panel, so they still draw as lines running off the panel, with bounded
                // coordinates.
                if (y < -4 * h) y = -4 * h;
                if (y > 5 * h) y = 5 * h;
                // The first sample sits at x = 0 and the last at w - 1; with n = 1000 and w = 500,
                // sample 2 sits near x = 1.0.
                rgPoints[i] = new PointF((float)(1.0 * i * (w - 1) / (n - 1)), (float)y);
            }
            g.DrawLines(Ctrl.DrawOutput.pen, rgPoints);
        }

        protected void DrawTop(Graphics g, int w, int h)
        {
            Ctrl.DrawStyle.Apply(g);
            // The top ruler starts at the left edge of the plot, like the bottom one. Its width
            // excludes both side rulers.
            g.TranslateTransform((float)this.pnlLeft.Width, 0f);
            w = w - (this.pnlLeft.Width + this.pnlRight.Width);

            // Mode 3 labels the top ruler from Prefill.mx1 to mx2, modes 0 and 2 label it 0 to 100
            // percent, and any other mode leaves it blank.
            if (Ctrl.Prefill.Mode == 3)
            {
                Utils.DrawRuler(g, 1, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, Ctrl.Prefill.mx1, Ctrl.Prefill.mx2, "");
            }
            else if (Ctrl.Prefill.Mode == 0 || Ctrl.Prefill.Mode == 2)
            {
                Utils.DrawRuler(g, 1, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, 0, 100, "%");
            }
            
            g.ResetTransform();
        }

        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        protected void DrawBottom(Graphics g, int w, int h)
        {
            Ctrl.DrawStyle.Apply(g);
            g.TranslateTransform((float)this.pnlLeft.Width, 0f);
            w = w - (this.pnlLeft.Width + this.pnlRight.Width);

            // The bottom ruler counts samples, from 0 to Buffer.Size, across the same width as the
            // plot.
            Utils.DrawRuler(g, 1, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, 0, Buffer.Size, "");
            
            g.ResetTransform();
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }

        protected void DrawLeft(Graphics g, int w, int h)
        {
        }

        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, int w, int h)
        {
            Ctrl.DrawStyle.Apply(g);
            // The right ruler runs from 100 percent at the top to -100 at the bottom, matching the
            // +1 and -1 limits of DrawPlot, and is drawn 5 pixels in from its left edge.
            g.TranslateTransform(5, 0f);

            Utils.DrawRuler(g, 0, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, 100, -100, "%");
                
            g.ResetTransform();
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }

        #region "Editor"
        /// <summary>
        /// A release on any of the five panels ends the gesture and records the buffer as a new
        /// undo step, whether or not the drag changed it.
        /// </summary>
        protected void MouseUp(object sender, MouseEventArgs e)
        {
            this.fmousecenter = false;
            this.fmousehorizontal = false;
            this.fmousevertical = false;
  
            BufferSave();
            Buffer.DoUpdate();
        }

        protected void MouseDown(object sender, MouseEventArgs e)
        {
            // The press point is kept in the pressed panel's own coordinates; the side and edge
            // modes only use differences from it.
            pX = e.X;
            pY = e.Y;
            
            if (sender == pnlPlot)
            {
                this.fmousecenter = true;
                // With x equal to pX the segment has zero length, so a click sets the single
                // sample under the pointer.
                MouseDraw(pX, pY);
                Buffer.DoUpdate();
            }
            else if (sender == pnlTop || sender == pnlBottom)
            {
                this.fmousehorizontal = true;
                
            }
            else if (sender == pnlRight || sender == pnlLeft)
            {
                this.fmousevertical = true;
                
            }
        }

        protected virtual unsafe void MouseMove(Object o, MouseEventArgs e)
        {
            // MouseDraw must run before pX and pY move on, since it draws from the stored point to
            // the new one.
            if (this.fmousecenter)
            {
                MouseDraw(e.X, e.Y);
                pX = e.X;
                pY = e.Y;
            }
            else if (this.fmousevertical)
            {
                // A full plot height spans 2, from +1 down to -1, so the pixel delta scales by 2 /
                // height; on a 200-pixel plot, dragging up 20 pixels gives dy = 0.2.
                double dy = (pY - e.Y) *2.0f/ this.pnlPlot.Height;
                // With only the left button held, dy is added to every sample; any other button
                // state scales every sample by 1 + dy, so the same drag multiplies by 1.2 and a
                // downward drag shrinks the waveform toward zero.
                if (Control.MouseButtons == MouseButtons.Left)
                {
                    for (int a = 0; a < Buffer.Size; a++)
                    {
                        *((double*)Buffer.Data + a) = *((double*)Buffer.Data + a) + dy;
                    }
                }
                else
                {
                    dy = dy + 1.0f;
                    for (int a = 0; a < Buffer.Size; a++)
                    {
                        *((double*)Buffer.Data + a) = *((double*)Buffer.Data + a) * dy;
                    }
                }
                pX = e.X;
                pY = e.Y;
            }
            else if (this.fmousehorizontal)
            {
                // Horizontal travel is converted to whole samples and truncated toward zero; with
                // 1000 samples on a 500-pixel plot, a drag 3 pixels to the left gives dx = 6.
                int dx = (int)((pX - e.X) * Buffer.Size / this.pnlPlot.Width);
                // A positive dx rotates the samples left one place per step, moving the first to
                // the end; a negative dx rotates right, and zero runs neither loop. Samples wrap
                // around, so none are lost.
                if (dx > 0)
                {
                    while (dx-- != 0)
                    {
                        double t = *Buffer.Data;
                        for (int a = 1; a < Buffer.Size; a++)
                        {
                            *((double*)Buffer.Data + a - 1) = *((double*)Buffer.Data + a);
                        }
                        *((double*)Buffer.Data + Buffer.Size - 1) = t;
                    }
                }
                else
                {
                    while (dx++ != 0)
                    {
                        double t = *((double*)Buffer.Data + Buffer.Size - 1);
                        for (int a = Buffer.Size - 1; a != 0; a--)
                        {
                            *((double*)Buffer.Data + a) = *((double*)Buffer.Data + a - 1);
                        }
                        *Buffer.Data = t;
                    }
                }
                // Because the reference point is reset after every move, travel shorter than one
                // sample between events is not carried over.
                pX = e.X;
                pY = e.Y;
            }
            else
            {
                // Moves with no gesture active change nothing and skip the update.
                return;
            }            
            Buffer.DoUpdate();
        }

        #region "Buffer-Undo/Redo Methods"
        /// <summary>
        /// After undos, the undone steps are dropped from the count and the new snapshot goes into
        /// the slot after the current one, discarding redo history. Example: with rgIndex 2 and
        /// rgCount 2, one undo sets rgIndex2 to 1; a save then makes rgCount 1 + 1 = 2 and rgIndex
        /// (16 + 2 - 1 + 1) % 16 = 2, overwriting slot 2.
        /// </summary>
        public unsafe void BufferSave()
        {
            if (this.rgIndex2 != 0)
                this.rgCount = this.rgCount - this.rgIndex2;

            // At 15 counted steps the ring is full: the count stays put, the write overwrites the
            // oldest slot, and BufferDefinitelyChanged is set.
            if (this.rgCount < this.rgBuffer.Length - 1)
            {
                this.rgCount = this.rgCount + 1;
            }
            else
            {
                this.BufferDefinitelyChanged = true;
            }

            this.rgIndex = (this.rgBuffer.Length + this.rgIndex - this.rgIndex2 + 1) % this.rgBuffer.Length;
            this.rgIndex2 = 0;

            Module1.memcpy(this.rgBuffer[this.rgIndex].Data, Buffer.Data, (uint)(Buffer.Size * 8));
            this.Buffer.DoUpdate();
        }

        /// <summary>
        /// Steps one snapshot further back and copies it into the live buffer; rgIndex stays, so
        /// redo can walk forward again.
        /// </summary>
        public unsafe void BufferUndo()
        {
            if (!this.CanUndo) return;
            this.rgIndex2 = this.rgIndex2 + 1;
            Module1.memcpy(Buffer.Data, this.rgBuffer[(this.rgBuffer.Length + this.rgIndex - this.rgIndex2) % this.rgBuffer.Length].Data, (uint)(Buffer.Size * 8));
            this.Buffer.DoUpdate();
        }

        public unsafe void BufferRedo()
        {
            if (!this.CanRedo) return;
            this.rgIndex2 = this.rgIndex2 - 1;
            Module1.memcpy(Buffer.Data, this.rgBuffer[(this.rgBuffer.Length + this.rgIndex - this.rgIndex2) % this.rgBuffer.Length].Data, (uint)(Buffer.Size * 8));
            this.Buffer.DoUpdate();
        }

        /// <summary>
        /// Undo is allowed while fewer steps are undone than are counted; with rgCount 0 only the
        /// base snapshot exists.
        /// </summary>
        public bool CanUndo { get { return this.rgCount > 0 && this.rgIndex2 < this.rgCount; } }
        public bool CanRedo { get { return this.rgIndex2 > 0; } }

        /// <summary>
        /// 0 and 1 shift every sample by plus or minus 0.01, 2 and 3 rotate by one sample with
        /// wrap-around, and other values change nothing; no snapshot is saved here.
        /// </summary>
        public unsafe void BufferMove(int dir)
        {
            switch (dir)
            {
                case 0:// up
                    for (int i = 0; i < Buffer.Size; i++)
                        *((double*)Buffer.Data + i) = *((double*)Buffer.Data + i) + 0.01;
                    break;

                case 1:// down
                    for (int i = 0; i < Buffer.Size; i++)
                        *((double*)Buffer.Data + i) = *((double*)Buffer.Data + i) - 0.01;
                    break;

                case 2:// left
                    double v1 = *Buffer.Data;
                    for (int i = 1; i < Buffer.Size; i++)
                        *((double*)Buffer.Data + i - 1) = *((double*)Buffer.Data + i);
                    *((double*)Buffer.Data + Buffer.Size - 1) = v1;
                    break;

                case 3:// right
                    double v2 = *((double*)Buffer.Data + Buffer.Size - 1);
                    for (int i = Buffer.Size - 1; i != 0; i--)
                        *((double*)Buffer.Data + i) = *((double*)Buffer.Data + i - 1);
                    *Buffer.Data = v2;
                    break;
            }
            Buffer.DoUpdate();
        }

        #endregion

        /// <summary>
        /// Writes a straight segment from the stored point (pX, pY) to (x, y) into the samples,
        /// filling from the left end toward the right whichever way the mouse moved.
        /// </summary>
        unsafe private void MouseDraw(double x, double y)
        {
            double fn, pos;
            int n;
            // Pos
            pos = (Math.Min(pX, x) / this.pnlPlot.Width) * Buffer.Size;
            // Number of samples
            fn = (Math.Abs(pX - x) / this.pnlPlot.Width) * Buffer.Size;
            // Y1
            double y1, dy;
            // y1 is the value at the left end, with the top row +1 and the bottom -1; dy is the
            // change toward the right end, negated because screen y grows downward. From (100, 50)
            // to (110, 150) on a 200-pixel plot, y1 = 0.5 and dy = -1.0.
            if (x > pX) y1 = pY; else y1 = y;
            y1 = 1.0f - (y1 / this.pnlPlot.Height) * 2.0f;
            // Y2
            if (x > pX) dy = y - pY; else dy = pY - y;
            dy = -(dy / this.pnlPlot.Height) * 2.0f;
            // keep position positiv
            while (pos < 0) pos = pos + Buffer.Size;
            // modify buffer
            for (n = 0; n <= fn; n++)
            {
                // n runs from 0 through floor(fn), so the right end gets y1 + dy; in the example
                // samples 200 to 220 fall evenly from 0.5 to -0.5, and indices past the end wrap
                // to the start.
                double yt;
                // A zero-length segment would divide by zero, so it writes y1 alone.
                if (fn == 0) yt = 0.0f;
                else yt = (dy * n / fn);
                *((double*)Buffer.Data + ((int)pos + n) % Buffer.Size) = y1 + yt;
            }
        }
        #endregion

        /// <summary>
        /// Detaches from the style and the buffer and disposes the undo snapshots.
        /// </summary>
        protected void ReleaseResources()
        {
            if (pEventStyle != null && Ctrl != null && Ctrl.DrawStyle != null)
                Ctrl.DrawStyle.EventStyle -= pEventStyle;
            pEventStyle = null;
            if (Buffer != null)
                Buffer.Event -= OnUpdate;
            for (int i = 0; rgBuffer != null && i < rgBuffer.Length; i++)
            {
                if (rgBuffer[i] != null)
                    rgBuffer[i].Dispose();
            }
            rgBuffer = null;
        }

        /// <summary>
        /// The finally block makes base disposal run even if releasing the subscriptions or
        /// snapshots throws.
        /// </summary>
        protected override void Dispose(bool b)
        {
            if (b)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
