/*
 * Hosts a waveform plot made of a central plot panel and four ruler panels, repaints them when
 * asked, and shows the control's state text in a colour-coded label. The bottom and left rulers
 * take their scales from the control's display start, range and offset values. A mouse press
 * records the pointer and a flag naming where the drag began. Mouse moves then turn the pixel step
 * into changes of those display values: the left button moves an offset or start, the right button
 * scales a range. Mouse up clears the flag, and Dispose runs Destroy before the base panel is
 * disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOAwgPlot : Panel
    {
        /// <summary>
        /// Source of every display value, state and draw style read here; OnUpdate does nothing
        /// while it is null.
        /// </summary>
        public OOAwgControl Ctrl;

        public OOTsAwgPlot2 TsAwgPlot2;

        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventStyle;
        protected SimpleEvent pEventStatus;

        protected PnlPlot pnlPlot;
        protected PnlPlot pnlLeft;
        protected PnlPlot pnlRight;
        protected PnlPlot pnlTop;
        protected PnlPlot pnlBottom;

        protected PointF[] rgPoints;

        protected OOTsAwgPlot TsAwgPlot;

        protected Label lblSts;

        /// <summary>
        /// Last pointer position seen by MouseDown or MouseMove, used by MouseMove to get the step
        /// since the previous event.
        /// </summary>
        protected double dX, dY;

        /// <summary>
        /// Where the current drag began: 0 none, 1 plot, top or bottom (time axis), 2 left ruler, 4
        /// right ruler; MouseMove acts only while it is non-zero.
        /// </summary>
        protected int fsCLR;

        protected ToolTip tip;

        /// <summary>
        /// Repaints each sub-panel that exists, then sets the left ruler to 20 pixels in mode index
        /// 0, where DrawLeft draws no ruler, and to Utils.WRuler in any other mode.
        /// </summary>
        protected void OnUpdate()
        {
            if (Ctrl == null)
                return;

            if (pnlPlot != null)
                pnlPlot.Update();
            if (pnlTop != null)
                pnlTop.Update();
            if (pnlBottom != null)
                pnlBottom.Update();
            if (pnlLeft != null)
                pnlLeft.Update();
            if (pnlRight != null)
                pnlRight.Update();

            if (Ctrl.Mode.Index == 0)
            {
                if (pnlLeft.Width != 20)
                {
                    pnlLeft.Width = 20;

                    // Keeps the status label's left edge at the ruler's right edge, changed only
                    // when the width actually changes.
                    Point point = new Point(pnlLeft.Width, 0);
                    lblSts.Location = point;
                }
            }
            else
                if (pnlLeft.Width != Utils.WRuler)
            {
                pnlLeft.Width = Utils.WRuler;

                Point point = new Point(pnlLeft.Width, 0);
                lblSts.Location = point;
            }
        }

        /// <summary>
        /// Firebrick for Disabled, Ready, Done and Stop, gold for Config and Armed, dark orange for
        /// Waiting, forest green for Running, and plain red for Busy or any other text; the label
        /// lives on the top panel, so that panel is repainted.
        /// </summary>
        protected void OnEventStatus()
        {
            if (Ctrl.State.Text == "Disabled")
                lblSts.ForeColor = Color.Firebrick;
            else if (Ctrl.State.Text == "Ready")
                lblSts.ForeColor = Color.Firebrick;
            else if (Ctrl.State.Text == "Config")
                lblSts.ForeColor = Color.Gold;
            else if (Ctrl.State.Text == "Armed")
                lblSts.ForeColor = Color.Gold;
            else if (Ctrl.State.Text == "Waiting")
                lblSts.ForeColor = Color.DarkOrange;
            else if (Ctrl.State.Text == "Running")
                lblSts.ForeColor = Color.ForestGreen;
            else if (Ctrl.State.Text == "Done")
                lblSts.ForeColor = Color.Firebrick;
            else if (Ctrl.State.Text == "Stop")
                lblSts.ForeColor = Color.Firebrick;
            else if (Ctrl.State.Text == "Busy")
                lblSts.ForeColor = Color.Red;
            else
                lblSts.ForeColor = Color.Red;

            lblSts.Text = Ctrl.State.Text;

            pnlTop.Update();
        }


        /// <summary>
        /// The Size overloads only unpack width and height for the drawing methods that take them
        /// separately.
        /// </summary>
        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }

        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        /// <summary>
        /// Draws the time ruler under the plot area alone: the origin moves past the left ruler and
        /// the width loses both side rulers, so ticks line up with plot pixels. E.g. start 0 and
        /// range 0.001 label 0 to 0.001 s.
        /// </summary>
        protected void DrawBottom(Graphics g, int w, int h)
        {
            Ctrl.DrawStyle.Apply(g);

            g.TranslateTransform(pnlLeft.Width, 0);
            w -= (pnlLeft.Width + pnlRight.Width);

            Utils.DrawRuler(g, 1, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, Ctrl.DisplayStart.Value, Ctrl.DisplayStart.Value + Ctrl.DisplayRange.Value, "s");

            // Clears the shift so later drawing on the same Graphics starts at the panel origin.
            g.ResetTransform();
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }

        /// <summary>
        /// The cursor offers vertical dragging only while the percent range can be changed; the
        /// ruler itself is skipped in mode index 0.
        /// </summary>
        protected void DrawLeft(Graphics g, int w, int h)
        {
            if (Ctrl.DisplayPrcRange == null || !Ctrl.DisplayPrcRange.Enabled)
            {
                if (pnlLeft.Cursor != Cursors.Default)
                    pnlLeft.Cursor = Cursors.Default;
            }
            else if (pnlLeft.Cursor != Cursors.NoMoveVert)
                pnlLeft.Cursor = Cursors.NoMoveVert;

            if (Ctrl.Mode.Index != 0)
            {
                Ctrl.DrawStyle.Apply(g);
                // The ruler runs from range minus offset to minus range minus offset; e.g. range
                // 100 and offset 20 give 80 to -120.
                Utils.DrawRuler(g, 0, w, h, Ctrl.DrawStyle.PlotFont, Ctrl.DrawText.brush, Ctrl.DisplayPrcRange.Value - Ctrl.DisplayPrcOffset.Value, -Ctrl.DisplayPrcRange.Value - Ctrl.DisplayPrcOffset.Value, "%");
            }
        }

        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }
		
        protected void MouseUp(object sender, MouseEventArgs e)
        {
            fsCLR = 0;
        }

        /// <summary>
        /// Stores the press point for MouseMove and sets fsCLR from the sending panel; a press on
        /// the bottom ruler also shows the nearest grid line and its time.
        /// </summary>
        unsafe protected void MouseDown(object o, MouseEventArgs e)
        {
            String s = null;

            fsCLR = 0;
            dX = e.X;
            dY = e.Y;

            if (o == pnlBottom)
            {
                // Rounds the pointer position in the plot to the nearest tenth; e.g. left ruler
                // 70, plot 500, X 320 gives 10 * 250 / 500 + 0.5 = 5.5, truncated to 5.
                int i = (int)(10.0 * ((e.X - pnlLeft.Width) / (double)pnlPlot.Width) + 0.5);

                s = "Vertical grid ";

                // Indices below 1 read as left and above 9 as right; the rest show their number.
                if (i < 1)
                    s += "left";
                else if (i > 9)
                    s += "right";
                else
                    s += Math.Floor((double)i);

                s += Environment.NewLine;
                // Time at that grid line: start plus i tenths of the range.
                double d = Ctrl.DisplayStart.Value + Ctrl.DisplayRange.Value * i / 10;

                s += Utils.NiceValue(d, 2 / OOControl.instinfo->dSmpMaxAwg, "s");

                // The tooltip is shown for 1 ms while inactive, then shown again active for five
                // seconds at the grid line's x position.
                tip.Active = false;
                tip.Show(s, pnlBottom, pnlLeft.Width + pnlPlot.Width * i / 10, 0, 1);
                tip.Active = true;
                tip.Show(s, pnlBottom, pnlLeft.Width + pnlPlot.Width * i / 10, 0, 5000);
            }

            // Top and bottom share the plot's flag, so dragging them pans or zooms time the same
            // way.
            if (o == pnlPlot || o == pnlTop || o == pnlBottom)
                fsCLR = 1;
            else if (o == pnlLeft)
                fsCLR = 2;
            else if (o == pnlRight)
                fsCLR = 4;
        }

        /// <summary>
        /// The step is old minus new, positive when the pointer moves left or up, and is scaled by
        /// panel size to a fraction of the current range. E.g. a left drag 50 pixels right on a 500
        /// pixel plot with range 10 gives dX -50 and adds -1 to DisplayStart.
        /// </summary>
        protected virtual void MouseMove(object o, MouseEventArgs e)
        {
            if (fsCLR == 0 || Ctrl == null)
                return;

            dX -= e.X;
            dY -= e.Y;

            if (e.Button == MouseButtons.Left)
            {
                if (fsCLR == 1)
                {
                    if (Ctrl.DisplayStart != null && Ctrl.DisplayStart.Enabled)
                        Ctrl.DisplayStart.Value += (dX / pnlPlot.Width * Ctrl.DisplayRange.Value);
                }
                else if (fsCLR == 2)
                {
                    if (Ctrl.DisplayPrcRange != null && Ctrl.DisplayPrcRange.Enabled)
                        Ctrl.DisplayPrcOffset.Value += (dY / pnlPlot.Height * Ctrl.DisplayPrcRange.Value);
                }
                else if (fsCLR == 4)
                {
                    if (Ctrl.DisplayVoltOffset != null && Ctrl.DisplayVoltOffset.Enabled)
                        Ctrl.DisplayVoltOffset.Value -= (dY / pnlPlot.Height * Ctrl.DisplayVoltRange.Value);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (fsCLR == 1)
                {
                    // Right drags scale the range by 1 plus the step fraction: moving left or up
                    // grows it, right or down shrinks it.
                    if (Ctrl.DisplayRange != null && Ctrl.DisplayRange.Enabled)
                        Ctrl.DisplayRange.Value += (dX / pnlPlot.Width * Ctrl.DisplayRange.Value);
                }
                else if (fsCLR == 2)
                {
                    if (Ctrl.DisplayPrcRange != null && Ctrl.DisplayPrcRange.Enabled)
                        Ctrl.DisplayPrcRange.Value += (dY / pnlPlot.Height * Ctrl.DisplayPrcRange.Value);
                }
                else if (fsCLR == 4)
                {
                    if (Ctrl.DisplayVoltRange != null && Ctrl.DisplayVoltRange.Enabled)
                        Ctrl.DisplayVoltRange.Value += (dY / pnlPlot.Height * Ctrl.DisplayVoltRange.Value);
                }
            }

            // Saves the current point so the next move measures only its own step.
            dX = e.X;
            dY = e.Y;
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
