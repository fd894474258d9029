/*
 * Draws a track bar with the visual-style renderers when the system supports them, and leaves
 * painting to the native control when it does not. OnSystemColorsChanged picks the paint mode.
 * OnPaint computes the track and thumb rectangles from Value, Minimum and Maximum, and two flags
 * kept by the mouse handlers choose the hot or pressed thumb look. Value and mouse handlers
 * repaint, and move and key handlers raise Scroll, only while visual styles are supported.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;

namespace Instrumentation
{
    public class TrackBar2 : TrackBar
    {
        /// <summary>
        /// Hot lasts the whole time the mouse is over the control, and pressed lasts from mouse
        /// down to mouse up; neither flag checks the thumb's position.
        /// </summary>
        private bool ThumbHot, ThumbDown;
        private Rectangle TrackRect, ThumbRect;

        public TrackBar2()
        {
            LargeChange = 1;

            // A null argument applies the paint styles without calling the base handler.
            OnSystemColorsChanged(null);
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            if (e != null)
                base.OnSystemColorsChanged(e);

            if (VisualStyleRenderer.IsSupported)
            {
                // Own painting with double buffering is turned on only here; without visual styles
                // these styles are turned off so the native control draws itself.
                SetStyle(ControlStyles.UserPaint |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.DoubleBuffer,
                    true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.EnableNotifyMessage, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                UpdateStyles();
            }
            else
            {
                SetStyle(ControlStyles.UserPaint |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.DoubleBuffer,
                    false);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.EnableNotifyMessage, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                UpdateStyles();
            }
        }

        /// <summary>
        /// With visual styles the control paints itself: the track, the ticks and the thumb,
        /// drawn hot under the mouse, pressed while held and disabled when the control is.
        /// Without them the native control paints.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!VisualStyleRenderer.IsSupported)
            {
                base.OnPaint(e);
                return;
            }

            Graphics g = e.Graphics;
            bool fH = Orientation == Orientation.Horizontal;
            // Disabled wins over pressed, and pressed wins over hot.
            TrackBarThumbState ts = !Enabled ? TrackBarThumbState.Disabled :
                ThumbDown ? TrackBarThumbState.Pressed :
                ThumbHot ? TrackBarThumbState.Hot : TrackBarThumbState.Normal;
            Size szThumb = fH ? TrackBarRenderer.GetBottomPointingThumbSize(g, ts) : TrackBarRenderer.GetRightPointingThumbSize(g, ts);
            // Range is at least 1, so Minimum equal to Maximum does not divide by zero; with 0 to
            // 10 and TickFrequency 2, cTicks is 10 / 2 + 1 = 6.
            int range = Math.Max(1, Maximum - Minimum);
            int cTicks = range / Math.Max(1, TickFrequency) + 1;

            using (SolidBrush b = new SolidBrush(BackColor))
                g.FillRectangle(b, ClientRectangle);

            if (fH)
            {
                // The track is inset by half a thumb on each side so the thumb's center reaches
                // both ends; Width 200 and thumb width 11 give a track starting at 5 and 189 wide.
                TrackRect = new Rectangle(szThumb.Width / 2, Height / 2 - 2, Math.Max(1, Width - szThumb.Width), 4);
                // The long cast keeps the product from overflowing on wide ranges; Value 5 of 0 to
                // 10 on that track gives x = 5 + 5 * 189 / 10 - 5 = 94.
                int x = TrackRect.Left + (int)((long)(Value - Minimum) * TrackRect.Width / range) - szThumb.Width / 2;
                ThumbRect = new Rectangle(x, (Height - szThumb.Height) / 2, szThumb.Width, szThumb.Height);
                TrackBarRenderer.DrawHorizontalTrack(g, TrackRect);
                // Ticks take a 4-pixel band under the thumb and are left out when that band would
                // fall outside the control.
                if (TickStyle != TickStyle.None && ThumbRect.Bottom + 4 <= Height)
                    TrackBarRenderer.DrawHorizontalTicks(g, new Rectangle(TrackRect.Left, ThumbRect.Bottom, TrackRect.Width, 4), cTicks, EdgeStyle.Raised);
                TrackBarRenderer.DrawBottomPointingThumb(g, ThumbRect, ts);
            }
            else
            {
                // Vertical bars have their maximum at the top.
                TrackRect = new Rectangle(Width / 2 - 2, szThumb.Height / 2, 4, Math.Max(1, Height - szThumb.Height));
                // A Value at Minimum puts the thumb's center on the track's bottom.
                int y = TrackRect.Bottom - (int)((long)(Value - Minimum) * TrackRect.Height / range) - szThumb.Height / 2;
                ThumbRect = new Rectangle((Width - szThumb.Width) / 2, y, szThumb.Width, szThumb.Height);
                TrackBarRenderer.DrawVerticalTrack(g, TrackRect);
                if (TickStyle != TickStyle.None && ThumbRect.Right + 4 <= Width)
                    TrackBarRenderer.DrawVerticalTicks(g, new Rectangle(ThumbRect.Right, TrackRect.Top, 4, TrackRect.Height), cTicks, EdgeStyle.Raised);
                TrackBarRenderer.DrawRightPointingThumb(g, ThumbRect, ts);
            }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            // The thumb position is set only in OnPaint, so a value change needs a repaint.
            if (VisualStyleRenderer.IsSupported)
                Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if (VisualStyleRenderer.IsSupported)
            {
                ThumbHot = true;

                // A disabled thumb looks the same whether hot or not, so no repaint is needed
                // then.
                if (Enabled)
                    Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (VisualStyleRenderer.IsSupported)
            {
                ThumbHot = false;

                if (Enabled)
                    Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (VisualStyleRenderer.IsSupported && Enabled)
            {
                // Every move while enabled repaints and raises Scroll, with or without a button
                // held.
                Invalidate();
                OnScroll(new EventArgs());
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Scroll is raised on both key down and key up.
            if (VisualStyleRenderer.IsSupported && Enabled)
                OnScroll(new EventArgs());
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (VisualStyleRenderer.IsSupported && Enabled)
                OnScroll(new EventArgs());
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (VisualStyleRenderer.IsSupported)
            {
                ThumbDown = true;

                if (Enabled)
                    Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (VisualStyleRenderer.IsSupported)
            {
                ThumbDown = false;

                if (Enabled)
                    Invalidate();
            }
        }
    }
}
