using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class FrmOsc2Select : System.Windows.Forms.Form
    {
        // main view
        OOScopeView pView;
        // owner window
        Control pnlParent;
        /// <summary>
        /// Drag handles 4 and 5 are placed in this control. Handles 0 to 3 go into pnlParent.
        /// </summary>
        Control pnlParentDig;
        Form frmParent;
        Form frmZoom;
        // click and type directions for moving the view around
        public Point sp;
        /// <summary>
        /// Holds MoveDir flags. Several can be set at once.
        /// </summary>
        public MoveDir move;
        // corner stuff
        private static int nCornerSide = 20;
        /// <summary>
        /// Four entries, each an array of three points, allocated in the constructor.
        /// </summary>
        Point[][] rgpCorner;
        // the drag handles
        PnlSolid[] rgpnlCursor;
        // precalculated for speed
        int nHorizontalSide, nVerticalSide;
        // single corner hack
        bool fOneCorner;
        // events we care about
        EventHandler EventParentLocation, EventParentVisible;
        /// <summary>
        /// These delegates are kept in fields so the same instances can be detached from the model
        /// later.
        /// </summary>
        SimpleEvent EventLocation, EventColor;
        SimpleEventObject EventActive;
        /// <summary>
        /// This is bound to OnEventColor, so plot style changes take the same path as colour
        /// changes.
        /// </summary>
        SimpleEvent EventStyle;
        // timer for keeping it visible when we're inactive
        System.Windows.Forms.Timer tmrVisible;
        // context menu
        ContextMenuStrip ctx;
        ToolStripMenuItem mnuShow;
        ToolStripMenuItem mnuClose;
        private System.ComponentModel.IContainer components;

        #region Constructor
        public FrmOsc2Select(OOScopeView pView, Form frmZoom, Form frmParent, Control pnlParent, Control pnlParentDig)
        {
            // Set true only after every step succeeds. Otherwise the finally block disposes the
            // half-built form.
            bool fConstructed = false;
            try
            {
                // first save all our in parameters
                this.pView = pView;
                this.frmZoom = frmZoom;
                this.frmParent = frmParent;
                this.pnlParent = pnlParent;
                this.pnlParentDig = pnlParentDig;

                // give it our free default tool, basically template the help
                Utils.Helper.Add(this, null, frmParent);

                // allocate a corner array
                rgpCorner = new Point[4][];
                for (int i = 0; i < rgpCorner.Length; i++)
                    rgpCorner[i] = new Point[3];

                // init UI stuff
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                // The menu is attached only when a zoom form exists. Without one, right-click
                // shows no menu.
                if (frmZoom != null)
                    ContextMenuStrip = ctx;

                // inherit double buffered painting
                SetStyle(ControlStyles.ResizeRedraw, true);

                // our parent form will take care of my ownership
                Owner = frmParent;

                // setup help
                this.BackColor = Color.White;
                Utils.Helper.Add(this, "osc.selection");

                // kill flickering in selection
                SetStyle(ControlStyles.ResizeRedraw, true);
                // OptimizedDoubleBuffer is combined with UserPaint and AllPaintingInWmPaint. The
                // older DoubleBuffer flag is switched off so the two are not mixed.
                SetStyle(ControlStyles.Opaque, false);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.DoubleBuffer, false);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);

                // allocate space for the drag handles
                rgpnlCursor = new PnlSolid[6];

                // setup drag handles
                for (int i = 0; i < rgpnlCursor.Length; i++)
                {
                    // There are six handles. Indices 2 and 3 are horizontal bars, pnlParent wide
                    // and 2 pixels high. The rest are vertical bars, 2 pixels wide and pnlParent
                    // high. Handles 4 and 5 also take pnlParent's height, even though they sit in
                    // pnlParentDig.
                    rgpnlCursor[i] = new PnlSolid();
                    // set horizontal drag size
                    if (i >= 2 && i < 4)
                        rgpnlCursor[i].Anchor = AnchorStyles.Left | AnchorStyles.Right;
                    else
                        rgpnlCursor[i].Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
                    // set location for drag handles
                    rgpnlCursor[i].Location = new System.Drawing.Point(0, 0);
                    // set width/height of panel
                    rgpnlCursor[i].Size =
                        (i >= 2 && i < 4) ? new Size(pnlParent.Width, 2) : new Size(2, pnlParent.Height);
                    // set the directional mouse cursor
                    switch (i)
                    {
                        // Handles 0 and 4 mark the west edge and 1 and 5 the east edge, one pair
                        // in each parent. Handle 2 is north and 3 is south.
                        case 0: case 4: rgpnlCursor[i].Cursor = Cursors.PanWest; break;
                        case 1: case 5: rgpnlCursor[i].Cursor = Cursors.PanEast; break;
                        case 2: rgpnlCursor[i].Cursor = Cursors.PanNorth; break;
                        case 3: rgpnlCursor[i].Cursor = Cursors.PanSouth; break;
                    }
                    // we listen for mouse on drag handles
                    rgpnlCursor[i].MouseMove += this.FrmOsc2Select_MouseMove;
                    // Handles share the form's own mouse handlers, so a drag that starts on a
                    // handle goes through the same code as a drag on the form.
                    rgpnlCursor[i].MouseDown += this.FrmOsc2Select_MouseDown;
                    rgpnlCursor[i].MouseUp += this.FrmOsc2Select_MouseUp;
                    // visibility based on what's visible
                    rgpnlCursor[i].Visible = false;
                    // dump the drag handles into the parent
                    if (i < 4)
                        pnlParent.Controls.Add(rgpnlCursor[i]);
                    else
                        pnlParentDig.Controls.Add(rgpnlCursor[i]);
                    // so help works on drag handles, almost looks like sizable borders
                    Utils.Helper.Add(rgpnlCursor[i], "osc.selection");
                }

                // listen for changes on the parent panel
                pnlParent.LocationChanged += EventParentLocation = new EventHandler(OnParentLocation);
                // One delegate is shared by three events. A move of the panel or the form, or a
                // resize of the panel, all end in OnLocation.
                frmParent.LocationChanged += EventParentLocation;
                pnlParent.Resize += EventParentLocation;

                // listen for visiblity changes on the parent window
                frmParent.VisibleChanged += EventParentVisible = new EventHandler(OnParentVisible);

                // track the same event from the model
                pView.pSelection.EventView += EventLocation = new SimpleEvent(OnLocation);

                // channel color changes
                pView.pChannels.EventColor += EventColor = new SimpleEvent(OnEventColor);

                // listen for channel visiblity events, since the parent idea is bogus
                pView.pSelection.EventActivate += EventActive = new SimpleEventObject(OnEventActive);

                // plot style events
                pView.pChannels.DrawStyle.EventStyle += EventStyle = new SimpleEvent(OnEventColor);

                // setup the default colors
                OnEventColor();

                // hide it
                Visible = false;

                // we're done with the default topic
                Utils.Helper.frmHelp = null;
                // Every subscription and handle is in place by this point, so the failure cleanup
                // is skipped.
                fConstructed = true;
            }
            finally
            {
                // clean up on constructor fail
                if (!fConstructed)
                    base.Dispose(true);
            }
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrVisible = new System.Windows.Forms.Timer(this.components);
            this.ctx = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShow = new System.Windows.Forms.ToolStripMenuItem();
            this.ctx.SuspendLayout();
            this.SuspendLayout();
            // 
            // tmrVisible
            // 
            this.tmrVisible.Enabled = true;
            this.tmrVisible.Tick += new System.EventHandler(this.OnParentVisible);
            // 
            // ctx
            // 
            this.ctx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuShow,
            this.mnuClose});
            this.ctx.Name = "ctx";
            this.ctx.Size = new System.Drawing.Size(186, 70);
            // 
            // mnuClose
            // 
            this.mnuClose.Name = "mnuClose";
            this.mnuClose.Size = new System.Drawing.Size(185, 22);
            this.mnuClose.Text = "Close";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // mnuShow
            // 
            this.mnuShow.Name = "mnuShow";
            this.mnuShow.Size = new System.Drawing.Size(185, 22);
            this.mnuShow.Text = "Show Zoom Window";
            this.mnuShow.Click += new System.EventHandler(this.mnuShow_Click);
            // 
            // FrmOsc2Select
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(127, 134);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmOsc2Select";
            this.Opacity = 0.7D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FrmOsc2Select";
            this.TransparencyKey = System.Drawing.Color.Pink;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrmOsc2Select_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmOsc2Select_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmOsc2Select_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmOsc2Select_MouseMove);
            this.ctx.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Each direction is a single bit so they can be combined. For example, N | E = 0x5 is a
        /// corner drag. Move = 0x10 stays apart from the four edges.
        /// </summary>
        public enum MoveDir { None = 0x0, N = 0x1, S = 0x2, E = 0x4, W = 0x8, Move = 0x10 };

        /// <summary>
        /// Adapts the EventHandler signature to the parameterless OnLocation.
        /// </summary>
        private void OnParentLocation(object o, EventArgs e)
        {
            OnLocation();
        }

        /// <summary>
        /// True if any bit of m is set in move. IsMove(N | W) is true when either N or W is set.
        /// </summary>
        private bool IsMove(MoveDir m)
        {
            return ((m & move) != 0) ? true : false;
        }

        #region Destructor

        /// <summary>
        /// ReleaseResources runs only on an explicit dispose. base.Dispose runs on both paths, even
        /// if the release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // do our destruction stuff here
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // call the base destructor
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
