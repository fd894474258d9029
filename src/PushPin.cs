/*
 * Provides a pushpin marker on a parent control with a movable note label beside it, the tool
 * window used to edit the note, and a small flag panel. PushPin puts its label in the parent's
 * controls and hooks the parent's Resize and the draw style's change event. It builds a context
 * menu whose lock, auto-size and auto-hide items start from the draw style's settings. Each pin
 * creates one notes form, which is hidden rather than closed when the user dismisses it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class PushPinNotes : Form
    {
        public TextBox txt;
        public Label lbl;
        public PushPinNotes()
        {
            // Manual placement leaves positioning to the caller; the form starts at 64 by 32 and
            // can grow to at most 316 by 230.
            StartPosition = FormStartPosition.Manual;
            Opacity = 0.9;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            
            ClientSize = new Size(64, 32);
            MaximumSize = new Size(316, 230);
            Padding = Padding.Empty;
            MinimizeBox = false;
            MaximizeBox = false;
            
            txt = new TextBox();
            txt.Multiline = true;
            txt.Dock = DockStyle.Fill;
            txt.BorderStyle = BorderStyle.None;
            txt.Padding = Padding.Empty;
            txt.Margin = Padding.Empty;
            txt.TextChanged += OnTxtTextChanged;
            txt.MaxLength = 512;
            Controls.Add(txt);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // A close by the user, or one with no stated reason, becomes a hide, so the form and
            // its text survive; other reasons, such as shutdown or the owner closing, go ahead.
            if (e.CloseReason == CloseReason.None || e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // User click somewhere else? Hide.
            Hide();
        }

        protected override bool ProcessDialogKey(Keys k)
        {
            bool result;
            if (k == Keys.Escape)
            {
                Hide();
                result = true;
            }
            else
            {
                // Only Control plus A with no other modifier matches: Ctrl+Shift+A leaves A|Shift
                // after the mask and is not taken; the key still goes on to the base handling.
                if ((k & Keys.Control) == Keys.Control && (k & ~Keys.Control) == Keys.A)
                    txt.SelectAll();
                result = base.ProcessDialogKey(k);
            }
            return result;
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { Cleanup(); }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }

    /// <summary>
    /// A 16 by 16 transparent panel with the red flag image stretched over it.
    /// </summary>
    public class LockHL : Panel
    {
        public LockHL()
        {
            BackColor = Color.Transparent;
            BackgroundImage = Utils.imgList["flagred"];
            BackgroundImageLayout = ImageLayout.Stretch;
            Size = new Size(16, 16);
        }
    }

    public partial class PushPin : Panel
    {
        public ContextMenuStrip mnuContext;
        public PushPinNotes Notes;
        public EventHandler pEventParentLocation;
        public bool fDoMove;
        public PointF pLoc;               // Location at push pin.
        public Point pMove;               // movement of mouse down since push pin location down.
        public Point pLblMove;            // movement of note label since mouse down.
        public Label lbl;
        public Point NoteOffset;          // default location of note relative to push pin upper left corner.
        public OODrawStyle DrawStyle;
        public SimpleEvent pEventDrawStyle;

        public ToolStripMenuItem mnuLock;
        public ToolStripMenuItem mnuAutoSize;
        public ToolStripMenuItem mnuAutoHide;
        public Timer tmrHide;

        public PushPin(Control pnlParent, OODrawStyle DrawStyle)
        {
            this.DrawStyle = DrawStyle;
            // Parent is set first because the constructor subscribes to its Resize event and adds
            // the note label to its controls, so pnlParent must not be null.
            this.Parent = pnlParent;
            BackColor = Color.Transparent;
            BackgroundImage = Utils.imgList["pushpin"];
            BackgroundImageLayout = ImageLayout.Stretch;
            MinimumSize = new Size(16, 16);
            Size = new Size(16, 16);
            this.Cursor = Cursors.Hand;
            
            // Puts the note's default spot 16 pixels right of and 16 above the pin's upper left
            // corner, just past the pin's 16-pixel width.
            NoteOffset = new Point(16, -16);

            mnuContext = new ContextMenuStrip();
            mnuContext.ItemClicked += OnMnuClick;
            mnuContext.MouseEnter += OnLblMouseEnter;
            mnuContext.MouseLeave += OnLblMouseLeave;

            // The first item is a disabled title; Delete and Edit are plain items handled through
            // ItemClicked.
            mnuContext.Items.Add("PushPin");
            mnuContext.Items[0].Enabled = false;
            mnuContext.Items.Add("Delete");
            mnuContext.Items.Add("Edit");

            mnuLock = new ToolStripMenuItem("Lock");
            mnuContext.Items.Add(mnuLock);
            mnuLock.CheckOnClick = true;

            mnuAutoSize = new ToolStripMenuItem("Auto size");
            mnuContext.Items.Add(mnuAutoSize);
            mnuAutoSize.CheckOnClick = true;
            mnuAutoSize.CheckedChanged += OnAutoSizeChecked;

            mnuAutoHide = new ToolStripMenuItem("Auto hide");
            mnuContext.Items.Add(mnuAutoHide);
            mnuAutoHide.CheckOnClick = true;
            mnuAutoHide.CheckedChanged += OnAutoHideChecked;

            tmrHide = new Timer();
            tmrHide.Interval = 2000;            // 2 seconds
            tmrHide.Tick += OnTmrHideTick;

            // The handler is kept in a field so the same delegate object is at hand to detach from
            // Parent.Resize; the draw style handler below is kept the same way.
            pEventParentLocation = OnParentLocation;
            Parent.Resize += pEventParentLocation;

            lbl = new Label();
            lbl.BackColor = Color.Transparent;
            lbl.AutoSize = false;
            lbl.DoubleClick += OnLblDoubleClick;
            lbl.Dock = DockStyle.None;
            lbl.Size = new Size(60, 20);
            lbl.Text = "Note...";
            lbl.BorderStyle = BorderStyle.None;
            lbl.MouseMove += LblMouseMove;
            lbl.MouseDown += LblMouseDown;
            lbl.MouseUp += LblMouseUp;
            lbl.MouseEnter += OnLblMouseEnter;
            lbl.MouseLeave += OnLblMouseLeave;
            lbl.Cursor = Cursors.Hand;
            lbl.MinimumSize = new Size(32, 16);
            lbl.Padding = new Padding(1);
            lbl.Font = DrawStyle.PlotFont;

            lbl.MaximumSize = new Size(300, 200);
            // The label belongs to the parent rather than to the pin, so it can be drawn outside
            // the pin's 16 by 16 area.
            Parent.Controls.Add(lbl);

            Notes = new PushPinNotes();
            Notes.VisibleChanged += OnFormVisibleChanged;
            pEventDrawStyle = OnEventDrawStyle;
            DrawStyle.EventStyle += pEventDrawStyle;
            Notes.txt.Font = DrawStyle.PlotFont;
            // These are set after their CheckedChanged handlers are attached, so a true setting in
            // the draw style runs the same handlers as a user click; false leaves them unfired
            // because the items start unchecked.
            mnuAutoSize.Checked = DrawStyle.PushPinAutoSize;
            mnuAutoHide.Checked = DrawStyle.PushPinAutoHide;
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup runs inside try so base disposal still happens if it throws.
                try { Cleanup(); }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }
}
