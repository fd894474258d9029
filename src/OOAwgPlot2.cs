/*
 * Builds a second waveform view: a panel split into a plot area and four docked rulers wired to
 * shared mouse handlers, with a translucent selection panel laid over the plot area. The selection
 * keeps its start and length as fractions of its parent's width and lays itself out again whenever
 * the parent resizes, so it stays over the same span. The constructor subscribes to the control's
 * style event, applies the style and runs an update before returning; mouse up clears every drag
 * flag and Dispose runs Destroy before base disposal.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    /// <summary>
    /// Translucent overlay marking a span of its parent, held as fractions of the parent's width
    /// rather than pixels.
    /// </summary>
    public class PnlAwgSelection : Panel
    {
        /// <summary>
        /// Left edge as a fraction of parent width; MoveResize caps it at 1.
        /// </summary>
        public double Start;
        /// <summary>
        /// Width as a fraction of parent width; MoveResize trims it so Start + Length does not pass
        /// 1.
        /// </summary>
        public double Length;

        /// <summary>
        /// Uses the menu highlight colour at alpha 64; if setting it throws, the panel disposes
        /// itself before the exception leaves the constructor.
        /// </summary>
        public PnlAwgSelection()
        {
			bool b = false;
            try
            {
                this.BackColor = Color.FromArgb(64, SystemColors.MenuHighlight);

                b = true;
            }
            finally
            {
                if (!b)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Needs a parent. E.g. parent 400, x 300, w 200 gives Start 0.75 and Length 0.5, trimmed
        /// to 0.25 so the span ends at the right edge; the new bounds apply at once.
        /// </summary>
        public void MoveResize(int x, int w)
        {
            Start = 1.0 * x / Parent.Width;
            Length = 1.0 * w / Parent.Width;

            if (Start > 1.0)
                Start = 1.0;
            if (Start + Length > 1.0)
                Length = 1 - Start;

            ParentResize(null, null);
        }

        /// <summary>
        /// Hooks the new parent's Resize and lays out right away so the overlay matches it
        /// immediately.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (Parent == null)
                return;

            Parent.Resize += new EventHandler(ParentResize);
            base.OnParentChanged(e);

            ParentResize(null, null);
        }

        /// <summary>
        /// Turns the fractions back into pixels at full parent height; casts truncate, e.g. width
        /// 333 and Start 0.5 give x 166.
        /// </summary>
        void ParentResize(object o, EventArgs e)
        {
            if (Parent == null)
                return;

            Location = new Point((int)(Parent.Width * Start), 0);
            Size = new Size((int)(Parent.Width * Length), Parent.Height);
        }
    }

    public partial class OOAwgPlot2 : Panel
    {
        public Instrumentation.OOHeaderData phd;
        public OOAwgControl Ctrl;
        public PnlAwgSelection Selection;
        public OOAwgBuffer AwgBuffer;

        protected SimpleEvent pEventStyle;

        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        protected PnlPlot pnlTop;
        protected PnlPlot pnlBottom;

        protected PointF[] rgPoints;

        protected double dX, dY;

        /// <summary>
        /// Drag state flags; MouseUp clears all four.
        /// </summary>
        protected bool fselection;
        protected bool fmousecenter;
        protected bool fmousevertical;
        protected bool fmousehorizontal;

        protected System.Windows.Forms.Form frmParent;

        /// <summary>
        /// Fills its parent and builds five PnlPlot panels drawn by this class's Draw methods with
        /// the control's draw style; if any step throws, the panel disposes itself before the
        /// exception leaves the constructor.
        /// </summary>
        public OOAwgPlot2(Form frmParent, OOAwgControl Ctrl, OOAwgBuffer AwgBuffer)
        {
			bool b = false;
            try
            {
                this.Ctrl = Ctrl;
                this.AwgBuffer = AwgBuffer;
                this.frmParent = frmParent;

                this.Dock = DockStyle.Fill;

                pnlPlot = new PnlPlot(DrawPlot, Ctrl.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, Ctrl.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, Ctrl.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, Ctrl.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, Ctrl.DrawStyle);

                pnlPlot.Dock = DockStyle.Fill;
                pnlLeft.Dock = DockStyle.Left;
                // Left ruler width follows screen DPI: 70 pixels at 96 dpi, e.g. 105 at 144 dpi.
                pnlLeft.Size = new Size(Utils.dpi * 70 / 96, 20);
                pnlRight.Dock = DockStyle.Right;
                // The right ruler is 15 pixels narrower than the standard ruler width.
                pnlRight.Size = new Size(Utils.WRuler - 15, 20);
                pnlBottom.Dock = DockStyle.Bottom;
                pnlBottom.Size = new Size(20, 20);
                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, 20);

                // All five panels share the same three mouse handlers.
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
                pnlLeft.Cursor = Cursors.NoMoveVert;
                pnlRight.Cursor = Cursors.NoMoveVert;
                pnlBottom.Cursor = Cursors.NoMoveHoriz;
                pnlTop.Cursor = Cursors.NoMoveHoriz;

                Utils.Helper.Add(pnlPlot, "awg.file.center");
                Utils.Helper.Add(pnlTop, "awg.file.horizontal");
                Utils.Helper.Add(pnlBottom, "awg.file.horizontal");
                Utils.Helper.Add(pnlLeft, "awg.file.vertical");
                Utils.Helper.Add(pnlRight, "awg.file.vertical");

                // WinForms docks in reverse order of addition, so top and bottom take the full
                // width, the side rulers fit between them, and the plot, added first, fills what
                // remains.
                this.Controls.Add(pnlPlot);
                this.Controls.Add(pnlLeft);
                this.Controls.Add(pnlRight);
                this.Controls.Add(pnlBottom);
                this.Controls.Add(pnlTop);

                // The selection sits inside the plot area, so its fractions are of the plot's
                // width, not the whole view.
                Selection = new PnlAwgSelection();
                pnlPlot.Controls.Add(Selection);

                Selection.Click += new EventHandler(SelectionClick);
                Selection.Cursor = Cursors.Cross;

                Utils.Helper.Add(Selection, "awg.file.select");

                // Subscribes to style changes, then applies the current style and runs one update
                // so the view starts in step with the control.
                pEventStyle = new SimpleEvent(OnEventStyle);
                Ctrl.DrawStyle.EventStyle += pEventStyle;

                OnEventStyle();
                OnUpdate();

                b = true;
            }
            finally
            {
                if (!b)
                {
                    base.Dispose(true);
                }
            }
        }

        protected void MouseUp(object sender, MouseEventArgs e)
        {
            fmousecenter = false;
            fselection = false;
            fmousehorizontal = false;
            fmousevertical = false;
        }

        /// <summary>
        /// On explicit disposal Destroy runs first and the base panel is still disposed if it
        /// throws; with a false argument only the base disposal runs.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try
                {
                    Destroy();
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
