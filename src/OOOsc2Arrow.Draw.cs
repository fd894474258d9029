/*
 * Maps a scope setting (time offset, trigger length, level, hysteresis or channel offset) to a
 * pixel along one plot edge, and back again while the arrow is dragged. Place gives the pixel for
 * the current value, and UCMove positions the control there, setting dOri when it is clamped.
 * OnPaint uses dOri to choose the triangle. A drag writes through SetPlace, so the arrow follows
 * the value rather than the mouse directly. The handlers that DestroyStuff removes are what keep
 * position, visibility and colour current.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// Placing, drawing and dragging of the arrow. Time and trigger-length arrows sit on the top
    /// edge of the plot and point down; trigger and hysteresis arrows sit on the right edge,
    /// channel arrows on the left edge. An arrow whose place lies off the plot is held at the edge
    /// and turned to point out of it.
    /// </summary>
	public partial class OOOsc2Arrow {
        /// <summary>
        /// Set on a left press. Cleared when a move arrives without the left button or the parent,
        /// or when the pointer leaves with the button up.
        /// </summary>
        bool fDrag;

        bool IsHorizontal {
            // These two types move along x. All others move along y.
            get { return type == OOOsc2ArrowType.Time || type == OOOsc2ArrowType.TrigLength; }
        }

        /// <summary>
        /// Place of the arrow tip on the plot axis it moves along, in pixels.
        /// </summary>
        double Place(int w, int h) {
            // Returns NaN or infinity only if a Place2 call does; UCMove handles that case.
            OOScopeChannels chs = pView.pChannels;
            switch (type) {
            case OOOsc2ArrowType.Time: {
                    OOScopeChannelTime ct = chs.ChannelTime;
                    // A zero range would divide by zero, so the arrow is centred instead.
                    if (ct.Range.Value == 0) return w / 2.0;
                    // The trigger instant (time 0) inside the shown span offset +/- range/2.
                    return w * (0.5 - ct.Offset.VValue / ct.Range.Value);
                }
            case OOOsc2ArrowType.TrigLength:
                return chs.TriggerLength.Place2(w);
            case OOOsc2ArrowType.Trig:
                return chs.TriggerLevel.Place2(h);
            case OOOsc2ArrowType.TrigHigh:
                return chs.TriggerHyst.Place2(h, true);
            case OOOsc2ArrowType.TrigLow:
                return chs.TriggerHyst.Place2(h, false);
            default:
                if (pChannel == null || pChannel.Offset == null) return h / 2.0;
                // A channel without an offset sits in the middle of the height.
                return pChannel.Offset.Place2(h);
            }
        }

        /// <summary>
        /// Inverse of Place. Only enabled settings are written, so dragging a disabled arrow
        /// changes nothing.
        /// </summary>
        void SetPlace(int w, int h, double d) {
            OOScopeChannels chs = pView.pChannels;
            switch (type) {
            case OOOsc2ArrowType.Time: {
                    OOScopeChannelTime ct = chs.ChannelTime;
                    if (w > 0 && ct.Offset.Enabled)
                        ct.Offset.VValue = (0.5 - d / w) * ct.Range.Value;
                    break;
                }
            case OOOsc2ArrowType.TrigLength:
                if (chs.TriggerLength.Enabled) chs.TriggerLength.Place4(w, d);
                break;
            case OOOsc2ArrowType.Trig:
                if (chs.TriggerLevel.Enabled) chs.TriggerLevel.Place4(h, d);
                break;
            case OOOsc2ArrowType.TrigHigh:
                // Hysteresis takes the pixel truncated to an int.
                if (chs.TriggerHyst.Enabled) chs.TriggerHyst.Place4(h, (int)d, true);
                break;
            case OOOsc2ArrowType.TrigLow:
                if (chs.TriggerHyst.Enabled) chs.TriggerHyst.Place4(h, (int)d, false);
                break;
            default:
                if (pChannel != null && pChannel.Offset != null && pChannel.Offset.Enabled)
                    pChannel.Offset.Place4(h, d);
                break;
            }
        }

        Color ArrowColor {
            get {
                OOScopeChannels chs = pView.pChannels;
                // Channel arrows use their channel's colour, and time arrows the shared text
                // colour. Trigger arrows follow the trigger channel, or the shared colour when
                // there is none.
                if (type == OOOsc2ArrowType.Channel && pChannel != null)
                    return pChannel.DrawText.color;
                if (type == OOOsc2ArrowType.Time || type == OOOsc2ArrowType.TrigLength)
                    return chs.DrawText.color;
                OOScopeChannel ch = chs.TriggerChannel.Channel;
                return ch != null ? ch.DrawText.color : chs.DrawText.color;
            }
        }

        void UCMove() {
            if (Parent == null || pView == null) return;
            int w = Parent.ClientSize.Width;
            int h = Parent.ClientSize.Height;
            double d = Place(w, h);
            // A NaN or infinite place becomes -1e6, so it is treated as below zero and the arrow
            // is held at the start edge.
            if (double.IsNaN(d) || double.IsInfinity(d)) d = -1e6;
            DockStyle dNew = DockStyle.None;
            if (IsHorizontal) {
                if (d < 0) { d = 0; dNew = DockStyle.Left; }
                else if (d > w) { d = w; dNew = DockStyle.Right; }
                // The control is centred on the tip: d 200 with Width 16 gives x 192.
                Location = new Point((int)Math.Round(d) - Width / 2, 0);
            }
            else {
                if (d < 0) { d = 0; dNew = DockStyle.Top; }
                else if (d > h) { d = h; dNew = DockStyle.Bottom; }
                // Channel arrows sit at the left edge and the others at the right edge.
                int x = type == OOOsc2ArrowType.Channel ? 0 : w - Width;
                Location = new Point(x, (int)Math.Round(d) - Height / 2);
            }
            // A redraw is needed only when the pointing direction changes, because a plain move is
            // done through Location.
            if (dNew != dOri) {
                dOri = dNew;
                Invalidate();
            }
        }

        void UCMoveDraw() {
            UCMove();
            Invalidate();
        }

        void UCEnabledChange() {
            OOScopeChannels chs = pView.pChannels;
            bool f;
            switch (type) {
            // The time arrow is always shown.
            case OOOsc2ArrowType.Time: f = true; break;
            case OOOsc2ArrowType.TrigLength: f = chs.TriggerLength.Enabled; break;
            case OOOsc2ArrowType.Trig: f = chs.TriggerLevel.Enabled; break;
            case OOOsc2ArrowType.TrigHigh:
            case OOOsc2ArrowType.TrigLow: f = chs.TriggerHyst.Enabled; break;
            default: f = pChannel != null && pChannel.Enabled; break;
            }
            if (Visible != f) Visible = f;
            UCMoveDraw();
        }

        void UCZetOrder() {
            // The front channel's arrow is drawn above the others.
            if (pChannel != null && pChannel.ZetOrder == 0)
                BringToFront();
            Invalidate();
        }

        void OnEventStyle() {
            // A 16-pixel size scaled to the screen dpi: 16 at 96 dpi and 24 at 144 dpi. A channel
            // arrow is 9/4 as wide, 36 by 16 at 96 dpi.
            int s = Utils.dpi * 16 / 96;
            Size = new Size(type == OOOsc2ArrowType.Channel ? s * 9 / 4 : s, s);
            Font = pView.pChannels.DrawStyle.Font;
            UCMoveDraw();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float w = Width - 1, h = Height - 1;
            // The tip points in the direction the value lies; an arrow held at an edge points out.
            DockStyle dir;
            if (dOri != DockStyle.None) dir = dOri;
            else if (IsHorizontal) dir = DockStyle.Bottom;
            else if (type == OOOsc2ArrowType.Channel) dir = DockStyle.Right;
            else dir = DockStyle.Left;
            // a is how far the tip reaches along x: the height for a channel arrow and the full
            // width for the others.
            float a = type == OOOsc2ArrowType.Channel ? h : w;
            switch (dir) {
            // rgp is refilled on every paint with the two base corners and the tip for the chosen
            // direction.
            case DockStyle.Bottom: rgp[0] = new PointF(0, 0); rgp[1] = new PointF(w, 0); rgp[2] = new PointF(w / 2, h); break;
            case DockStyle.Top: rgp[0] = new PointF(0, h); rgp[1] = new PointF(w, h); rgp[2] = new PointF(w / 2, 0); break;
            case DockStyle.Left: rgp[0] = new PointF(w, 0); rgp[1] = new PointF(w, h); rgp[2] = new PointF(w - a, h / 2); break;
            default: rgp[0] = new PointF(0, 0); rgp[1] = new PointF(0, h); rgp[2] = new PointF(a, h / 2); break;
            }
            Color c = ArrowColor;
            if (type == OOOsc2ArrowType.TrigHigh || type == OOOsc2ArrowType.TrigLow) {
                // Hysteresis marks are outlined only, so they read apart from the level arrow.
                using (Pen pen = new Pen(c, 2)) g.DrawPolygon(pen, rgp);
            }
            else {
                using (SolidBrush b = new SolidBrush(c)) g.FillPolygon(b, rgp);
            }
            if (type == OOOsc2ArrowType.Channel && pChannel != null) {
                // The channel name sits in the body of the wide arrow.
                using (SolidBrush b = new SolidBrush(pView.pChannels.DrawBack.color))
                using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center })
                    g.DrawString(pChannel.Name, Font, b, new RectangleF(1, 0, w - h / 2, h + 1), sf);
            }
            else if (type == OOOsc2ArrowType.Trig) {
                // Text is drawn in the background colour so it reads on the filled arrow. "T" is
                // right-aligned.
                using (SolidBrush b = new SolidBrush(pView.pChannels.DrawBack.color))
                using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
                    g.DrawString("T", Font, b, new RectangleF(0, 0, w, h + 1), sf);
            }
        }

        void OOOsc2Arrow_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Left) return;
            fDrag = true;
            // tOffset keeps where on the arrow it was grabbed, so the arrow does not jump.
            if (IsHorizontal) tOffset = e.X - Width / 2.0;
            else tOffset = e.Y - Height / 2.0;
            if (CanFocus) Focus();
            // A channel arrow also brings its channel to the front.
            if (pChannel != null && pChannel.ZetOrder != 0)
                pView.pChannels.BringToFront(pChannel);
        }

        void OOOsc2Arrow_MouseMove(object sender, MouseEventArgs e) {
            if (!fDrag || e.Button != MouseButtons.Left || Parent == null) {
                fDrag = false;
                return;
            }
            // e.Location is in arrow coordinates, while places are in parent coordinates, so the
            // point goes through screen coordinates.
            Point p = Parent.PointToClient(PointToScreen(e.Location));
            int w = Parent.ClientSize.Width;
            int h = Parent.ClientSize.Height;
            if (IsHorizontal) {
                double x = p.X - tOffset;
                // The place is clamped to the plot, 0..w or 0..h.
                if (x < 0) x = 0;
                if (x > w) x = w;
                SetPlace(w, h, x);
            }
            else {
                double y = p.Y - tOffset;
                if (y < 0) y = 0;
                if (y > h) y = h;
                py = (int)y;
                // The arrow is not moved here. It follows once the written value raises the Event
                // that pEventMove is hooked to.
                SetPlace(w, h, y);
            }
        }

        void OOOsc2Arrow_MouseLeave(object sender, EventArgs e) {
            // A drag that leaves the arrow with the button still down goes on.
            if (Control.MouseButtons != MouseButtons.Left)
                fDrag = false;
        }

        /// <summary>
        /// Keeps the parent whose Resize is hooked, so it can be unhooked after Parent has changed
        /// or become null.
        /// </summary>
        Control parentPrev;
        void OOOsc2Arrow_ParentChanged(object sender, EventArgs e) {
            if (parentPrev != null)
                parentPrev.Resize -= Parent_Resize;
            parentPrev = Parent;
            if (Parent != null) {
                Parent.Resize += Parent_Resize;
                // A new parent repositions the arrow at once for its size.
                UCMove();
            }
        }

        void DestroyStuff() {
            // The parent's Resize is unhooked before the pView check, so this happens even when no
            // view is set.
            if (parentPrev != null) {
                parentPrev.Resize -= Parent_Resize;
                parentPrev = null;
            }
            if (pView == null) return;
            OOScopeChannels chs = pView.pChannels;
            // Each branch removes the handlers for its arrow type; the shared colour and style
            // handlers come off afterwards.
            if (type == OOOsc2ArrowType.Time) {
                chs.ChannelTime.Offset.Event -= pEventMove;
                chs.ChannelTime.Range.Event -= pEventMove;
                chs.TriggerMode.Event -= pEventMoveDraw;
            }
            else if (type == OOOsc2ArrowType.Trig) {
                chs.TriggerLevel.Event -= pEventMove;
                chs.TriggerChannel.Event -= pEventMoveDraw;
                chs.TriggerLevel.EventEnabled -= pEventEnabled;
            }
            else if (type == OOOsc2ArrowType.TrigLow || type == OOOsc2ArrowType.TrigHigh) {
                chs.TriggerLevel.Event -= pEventMove;
                chs.TriggerHyst.Event -= pEventMove;
                chs.TriggerChannel.Event -= pEventMoveDraw;
                chs.TriggerHyst.EventEnabled -= pEventEnabled;
            }
            else if (type == OOOsc2ArrowType.TrigLength) {
                chs.ChannelTime.TimeBase.Event -= pEventMove;
                chs.ChannelTime.TimePosition.Event -= pEventMove;
                chs.TriggerLength.Event -= pEventMoveDraw;
                chs.TriggerLength.EventEnabled -= pEventEnabled;
            }
            else if (pChannel != null) {
                pChannel.Offset.Event -= pEventMove;
                pChannel.Range.Event -= pEventMove;
                pChannel.EventEnabled -= pEventEnabled;
                pChannel.EventOrder -= pEventOrder;
            }
            chs.EventColor -= pEventMoveDraw;
            chs.DrawStyle.EventStyle -= pEventStyle;
            pChannel = null;
            // With pView null, later UCMove calls return early.
            pView = null;
        }
    }
}
