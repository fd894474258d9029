/*
 * The note editor writes its text straight to the label it is bound to, and PushPin places a pin
 * image and its note label on a plot. The pin's place is kept as a fraction of the plot in pLoc,
 * so a parent resize can put the pin back at the same relative spot. The user can drag the pin and
 * the label, open the editor, auto-hide the note and delete the pin. fDoMove and pMove are shared
 * by the label drag and the pin drag, and the context menu serves both.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class PushPinNotes
    {
        /// <summary>
        /// The note text is edited here and shown at once on the pin's label.
        /// </summary>
        void OnTxtTextChanged(object o, EventArgs e)
        {
            // lbl is null while no pin is bound, so text set during that time reaches no label.
            if (lbl != null)
                lbl.Text = txt.Text;
        }

        void Cleanup()
        {
            if (txt != null)
                txt.TextChanged -= OnTxtTextChanged;
            // The label is only let go here; the pin that owns it disposes it in its own Cleanup.
            lbl = null;
        }
    }

    /// <summary>
    /// The pin marks a point of the plot; pLoc keeps it as a fraction of the plot so it follows a
    /// resize. Its note label sits NoteOffset away from the pin and can be dragged on its own.
    /// </summary>
    public partial class PushPin
    {
        /// <summary>
        /// Puts the pin tip at pt (plot pixels). fUser marks a move by the user, which also
        /// stores the new place as a fraction of the plot.
        /// </summary>
        public void SetLocation(Point pt, bool fUser)
        {
            if (Parent == null)
                return;
            // The width and height checks keep the division from being by zero. For example, a tip
            // at (150, 50) on a 300 by 200 plot stores (0.5, 0.25). Moves made by code leave pLoc
            // as it was, so rounding never drifts the stored place.
            if (fUser && Parent.Width > 0 && Parent.Height > 0)
                pLoc = new PointF((float)(1.0 * pt.X / Parent.Width), (float)(1.0 * pt.Y / Parent.Height));
            // The tip of the pin image is its bottom left corner.
            Location = new Point(pt.X, pt.Y - Height);
            PlaceLabel();
        }

        void PlaceLabel()
        {
            if (lbl == null)
                return;
            // The label's top left corner sits NoteOffset away from the pin tip, which is the
            // bottom left corner of the pin image.
            lbl.Location = new Point(Left + NoteOffset.X, Top + Height + NoteOffset.Y);
            lbl.BringToFront();
            // The pin comes to the front last, so it is drawn above its own note.
            BringToFront();
        }

        void OnParentLocation(object o, EventArgs e)
        {
            if (Parent == null)
                return;
            // For example, pLoc (0.5, 0.25) on a parent resized to 400 by 300 gives a tip at (200,
            // 75). Passing false keeps pLoc as it is.
            SetLocation(new Point((int)(pLoc.X * Parent.Width), (int)(pLoc.Y * Parent.Height)), false);
        }

        void OnMnuClick(object o, ToolStripItemClickedEventArgs e)
        {
            // Menu items are matched by their shown text, so renaming an item stops its action.
            if (e.ClickedItem.Text == "Delete")
            {
                mnuContext.Close();
                Dispose();
            }
            else if (e.ClickedItem.Text == "Edit")
            {
                mnuContext.Close();
                OnLblDoubleClick(null, null);
            }
        }

        /// <summary>
        /// Opens the note editor over the label.
        /// </summary>
        void OnLblDoubleClick(object o, EventArgs e)
        {
            if (lbl == null || Notes == null)
                return;
            // The text is set while Notes is bound to no label, so OnTxtTextChanged writes
            // nowhere. Without this step, a label edited earlier would take this pin's text.
            Notes.lbl = null;
            Notes.txt.Text = lbl.Text;
            Notes.lbl = lbl;
            Notes.Location = lbl.PointToScreen(Point.Empty);
            Notes.Show(FindForm());
            Notes.txt.Focus();
            Notes.txt.SelectAll();
        }

        void OnFormVisibleChanged(object o, EventArgs e)
        {
            // Only the hiding of the editor is acted on; showing it does nothing here.
            if (Notes.Visible || lbl == null)
                return;
            // Editing finished: the label keeps the text and, with auto size, fits it.
            lbl.Text = Notes.txt.Text;
            OnAutoSizeChecked(null, null);
        }

        void OnAutoSizeChecked(object o, EventArgs e)
        {
            if (lbl != null)
                lbl.AutoSize = mnuAutoSize.Checked;
        }

        void OnAutoHideChecked(object o, EventArgs e)
        {
            if (mnuAutoHide.Checked)
                tmrHide.Start();
            else
            {
                tmrHide.Stop();
                if (lbl != null) lbl.Visible = true;
            }
        }

        void OnTmrHideTick(object o, EventArgs e)
        {
            // The timer works as a one-shot: each tick stops it, and it is restarted only while
            // the mouse is still over the pin or the note.
            tmrHide.Stop();
            if (!mnuAutoHide.Checked || lbl == null)
                return;
            // The note stays while the mouse rests on the pin or on the note.
            Point p = Control.MousePosition;
            if (RectangleToScreen(ClientRectangle).Contains(p) || lbl.RectangleToScreen(lbl.ClientRectangle).Contains(p))
            {
                tmrHide.Start();
                return;
            }
            lbl.Visible = false;
        }

        void OnLblMouseEnter(object o, EventArgs e)
        {
            // Entering cancels a pending hide.
            tmrHide.Stop();
            if (lbl != null && !lbl.Visible)
            {
                lbl.Visible = true;
                PlaceLabel();
            }
        }

        void OnLblMouseLeave(object o, EventArgs e)
        {
            if (mnuAutoHide.Checked)
                tmrHide.Start();
        }

        void LblMouseDown(object o, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                mnuContext.Show(lbl, e.Location);
                return;
            }
            // Lock blocks only dragging; the right button still opens the menu.
            if (e.Button != MouseButtons.Left || mnuLock.Checked)
                return;
            fDoMove = true;
            pMove = Control.MousePosition;
            // The label drag is absolute. pMove stays at the press point, and each move adds the
            // whole mouse travel since then to the offset saved here. For example, offset (10, 5)
            // with the mouse moved by (20, -3) gives (30, 2).
            pLblMove = NoteOffset;
        }

        void LblMouseMove(object o, MouseEventArgs e)
        {
            if (!fDoMove || e.Button != MouseButtons.Left)
                return;
            Point p = Control.MousePosition;
            NoteOffset = new Point(pLblMove.X + p.X - pMove.X, pLblMove.Y + p.Y - pMove.Y);
            PlaceLabel();
        }

        void LblMouseUp(object o, MouseEventArgs e)
        {
            fDoMove = false;
        }

        // The pin itself is dragged the same way, moving its place on the plot.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                mnuContext.Show(this, e.Location);
                return;
            }
            if (e.Button != MouseButtons.Left || mnuLock.Checked)
                return;
            fDoMove = true;
            pMove = Control.MousePosition;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!fDoMove || e.Button != MouseButtons.Left || Parent == null)
                return;
            Point p = Control.MousePosition;
            // The pin drag is incremental. Each move adds the travel since the last event to the
            // current tip and then advances pMove.
            Point tip = new Point(Left + p.X - pMove.X, Top + Height + p.Y - pMove.Y);
            pMove = p;
            // The tip is clamped to 0 through the parent's width and height, so the pin stays on
            // the plot.
            if (tip.X < 0) tip.X = 0;
            if (tip.Y < 0) tip.Y = 0;
            if (tip.X > Parent.Width) tip.X = Parent.Width;
            if (tip.Y > Parent.Height) tip.Y = Parent.Height;
            SetLocation(tip, true);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            fDoMove = false;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // The pin reuses the label's handlers, so hovering over either one behaves alike.
            OnLblMouseEnter(this, e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            OnLblMouseLeave(this, e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            OnLblDoubleClick(this, e);
        }

        void OnEventDrawStyle()
        {
            if (lbl != null)
                lbl.Font = DrawStyle.PlotFont;
            if (Notes != null)
                Notes.txt.Font = DrawStyle.PlotFont;
        }

        void Cleanup()
        {
            if (tmrHide != null)
            {
                tmrHide.Stop();
                tmrHide.Dispose();
                tmrHide = null;
            }
            // The handlers stored when they were hooked are the ones removed, because unhooking
            // needs the same delegate.
            if (DrawStyle != null && pEventDrawStyle != null)
                DrawStyle.EventStyle -= pEventDrawStyle;
            // This must run while Parent is still set, or the resize handler stays attached to the
            // plot.
            if (Parent != null && pEventParentLocation != null)
                Parent.Resize -= pEventParentLocation;
            if (Notes != null)
            {
                Notes.VisibleChanged -= OnFormVisibleChanged;
                Notes.Dispose();
                Notes = null;
            }
            if (lbl != null)
            {
                lbl.Dispose();
                lbl = null;
            }
            if (mnuContext != null)
            {
                mnuContext.Dispose();
                mnuContext = null;
            }
        }
    }
}
