/*
 * Builds two Bode-analysis docking views, Nyquist and Nichols, each laid out as a central plot
 * panel framed by four ruler panels and a toolbar in the top strip. Both constructors give each
 * panel a Size-based drawing callback that forwards to a width-and-height overload. They route
 * every panel's mouse events to one shared set of handlers and attach the push-pin menu items to
 * an options drop-down. They subscribe to style, config, status and highlight events on the shared
 * OOBode model, then call the style and update handlers once directly. Disposal runs Release
 * before the base disposal.
 */
using System.Windows.Forms;
using System.Resources;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;

namespace Instrumentation
{
    public partial class UCBodePlotNyquist : OODock
    {
        /// <summary>
        /// Shared model: its DrawStyle goes to every panel and to the push pins, its NyquistGain
        /// feeds the gain combo, and its config, status and highlight events lead to OnUpdate.
        /// </summary>
        public OOBode Bode;
        /// <summary>
        /// Public so UCBodeMagNyquist can save and load these pins under its own settings key.
        /// </summary>
        public OOPushPins pushPins;

        protected ToolStrip tstrip;

        protected SimpleEvent pEventUpdate, pEventStyle;

        protected PnlPlot pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom;

        protected Label lblSts;
        protected double dX, dY, ddX, ddY;

        protected ToolTip tip;

        protected PnlSolid[] rgpnlHL;
        protected ToolTip[] rgTipHL;
        protected ToolStripDropDownButton splBtn;

        protected OOTSCombo cboGain;

        protected double ddrag;

        public UCBodePlotNyquist(OOBode Bode) : base(null, "Nyquist")
        {
            // Becomes true only after the last step; if anything throws first, the finally block
            // disposes the half-built control through the base implementation, which does not run
            // this class's Release.
            bool f = false;
            try
            {
                this.Bode = Bode;

                // Each panel gets a callback matching the PnlPlot signature plus the shared draw
                // style.
                pnlPlot = new PnlPlot(DrawPlot, Bode.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, Bode.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, Bode.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, Bode.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, Bode.DrawStyle);

                Utils.Helper.Add(pnlLeft, "bode.plot.nyquist");
                Utils.Helper.Add(pnlRight, "bode.plot.nyquist");
                Utils.Helper.Add(pnlBottom, "bode.plot.nyquist");
                Utils.Helper.Add(pnlTop, "bode.plot.nyquist");
                Utils.Helper.Add(pnlPlot, "bode.plot.nyquist");

                pnlPlot.Dock = DockStyle.Fill;

                pnlLeft.Dock = DockStyle.Left;
                // The left ruler width comes from Utils.WRuler and the right strip is a fixed 20
                // pixels; the 20 in the other dimension is replaced by the docked height.
                pnlLeft.Size = new Size(Utils.WRuler, 20);

                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(20, 20);

                pnlBottom.Dock = DockStyle.Bottom;
                // Scales a 22-pixel height from 96 dpi with integer arithmetic, so the fraction is
                // dropped: at 120 dpi, 120 * 22 / 96 = 2640 / 96 = 27.
                pnlBottom.Size = new Size(20, Utils.dpi * 22 / 96);

                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, Utils.dpi * 22 / 96);
                pnlTop.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);

                // All five panels share one set of three handlers, and the sender argument is what
                // tells them which panel fired.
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
                // The top and bottom rulers show the horizontal-move cursor and the side rulers
                // the vertical one, while the plot keeps the arrow.
                pnlPlot.Cursor = Cursors.Arrow;
                pnlTop.Cursor = Cursors.NoMoveHoriz;
                pnlBottom.Cursor = Cursors.NoMoveHoriz;
                pnlLeft.Cursor = Cursors.NoMoveVert;
                pnlRight.Cursor = Cursors.NoMoveVert;

                tstrip = new ToolStrip();
                tstrip.Padding = System.Windows.Forms.Padding.Empty;
                tstrip.Margin = System.Windows.Forms.Padding.Empty;
                // Docked right inside pnlTop, the toolbar sits at the right end of the top ruler,
                // and its own arrow cursor replaces the ruler's move cursor over the buttons.
                tstrip.Dock = DockStyle.Right;
                tstrip.AutoSize = true;
                tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
                tstrip.Cursor = Cursors.Arrow;
                pnlTop.Controls.Add(tstrip);

                // Casting null to OODrawStyle selects the constructor overload that takes a draw
                // style, passing none.
                cboGain = new OOTSCombo(Bode.NyquistGain, (OODrawStyle)null);
                tstrip.Items.Add(cboGain);

                mnuContext = new ContextMenuStrip();

                // The options drop-down opens mnuContext, the same menu that receives the push-pin
                // items below, so those items are reached from the toolbar.
                splBtn = new ToolStripDropDownButton(Utils.imgList["Options"]);
                tstrip.Items.Add(splBtn);
                splBtn.Padding = System.Windows.Forms.Padding.Empty;
                splBtn.Margin = System.Windows.Forms.Padding.Empty;
                splBtn.DropDown = mnuContext;

                pushPins = new OOPushPins(pnlPlot, Bode.DrawStyle);

                mnuContext.Items.Add(pushPins.mnuPushPin);
                mnuContext.Items.Add(pushPins.mnuPushPinDel);

                // WinForms docks controls in reverse order of addition: pnlTop and pnlBottom,
                // added last, take the full width first, the side rulers fill the height between
                // them, and pnlPlot, added first with Fill, gets the remaining space.
                Controls.Add(pnlPlot);
                Controls.Add(pnlLeft);
                Controls.Add(pnlRight);
                Controls.Add(pnlBottom);
                Controls.Add(pnlTop);

                pEventUpdate = new SimpleEvent(OnUpdate);
                pEventStyle = new SimpleEvent(OnEventStyle);
                // One update delegate serves config, status and highlight changes, so all three
                // end in OnUpdate.
                Bode.DrawStyle.EventStyle += pEventStyle;
                Bode.EventConfig += pEventUpdate;
                Bode.EventStatus += pEventUpdate;
                Bode.EventHL += pEventUpdate;

                // Direct calls bring the new view in line with the current style and data without
                // waiting for the first event.
                OnEventStyle();
                OnUpdate();

                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }

        /// <summary>
        /// Adapter from the PnlPlot callback signature to the width/height overload; the four below
        /// do the same for their rulers.
        /// </summary>
        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }
        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }
        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }
        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }
        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }
        /// <summary>
        /// When disposing, Release runs first and the finally block keeps base disposal running
        /// even if Release throws; the finalizer path skips Release.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try { Release(); }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }

    public partial class UCBodePlotNichols : OODock
    {
        public OOBode Bode;
        public OOPushPins pushPins;

        protected ToolStrip tstrip;

        protected SimpleEvent pEventUpdate, pEventStyle;

        protected PnlPlot pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom;

        protected Label lblSts;
        protected double dX, dY, ddX, ddY;

        protected ToolTip tip;

        protected PnlSolid[] rgpnlHL;
        protected ToolTip[] rgTipHL;
        protected ToolStripDropDownButton splBtn;
       
        protected LockHL lockHL;
        protected System.Windows.Forms.Timer tmrHL;

        protected double ddrag;

        public UCBodePlotNichols(OOBode Bode) : base(null, "Nichols")
        {
            // Same guard as the Nyquist constructor: a failure before the last step disposes
            // through the base only.
            bool f = false;
            try
            {
                this.Bode = Bode;

                pnlPlot = new PnlPlot(DrawPlot, Bode.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, Bode.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, Bode.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, Bode.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, Bode.DrawStyle);

                Utils.Helper.Add(pnlLeft, "bode.plot.nichols");
                Utils.Helper.Add(pnlRight, "bode.plot.nichols");
                Utils.Helper.Add(pnlBottom, "bode.plot.nichols");
                Utils.Helper.Add(pnlTop, "bode.plot.nichols");
                Utils.Helper.Add(pnlPlot, "bode.plot.nichols");

                pnlPlot.Dock = DockStyle.Fill;

                pnlLeft.Dock = DockStyle.Left;
                pnlLeft.Size = new Size(Utils.WRuler, 20);

                pnlRight.Dock = DockStyle.Right;
                pnlRight.Size = new Size(20, 20);

                pnlBottom.Dock = DockStyle.Bottom;
                pnlBottom.Size = new Size(20, Utils.dpi * 22 / 96);

                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, Utils.dpi * 22 / 96);
                pnlTop.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);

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
                pnlLeft.Cursor = Cursors.NoMoveVert;
                pnlRight.Cursor = Cursors.NoMoveVert;

                tstrip = new ToolStrip();
                tstrip.Padding = System.Windows.Forms.Padding.Empty;
                tstrip.Margin = System.Windows.Forms.Padding.Empty;
                tstrip.Dock = DockStyle.Right;
                tstrip.AutoSize = true;
                tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
                tstrip.Cursor = Cursors.Arrow;
                pnlTop.Controls.Add(tstrip);

                // No gain combo is added in this view, so the options button is the toolbar's only
                // item.
                mnuContext = new ContextMenuStrip();

                splBtn = new ToolStripDropDownButton(Utils.imgList["Options"]);
                tstrip.Items.Add(splBtn);
                splBtn.Padding = System.Windows.Forms.Padding.Empty;
                splBtn.Margin = System.Windows.Forms.Padding.Empty;
                splBtn.DropDown = mnuContext;

                pushPins = new OOPushPins(pnlPlot, Bode.DrawStyle);

                mnuContext.Items.Add(pushPins.mnuPushPin);
                mnuContext.Items.Add(pushPins.mnuPushPinDel);

                Controls.Add(pnlPlot);
                Controls.Add(pnlLeft);
                Controls.Add(pnlRight);
                Controls.Add(pnlBottom);
                Controls.Add(pnlTop);

                pEventUpdate = new SimpleEvent(OnUpdate);
                pEventStyle = new SimpleEvent(OnEventStyle);
                Bode.DrawStyle.EventStyle += pEventStyle;
                Bode.EventConfig += pEventUpdate;
                Bode.EventStatus += pEventUpdate;
                Bode.EventHL += pEventUpdate;

                OnEventStyle();
                // OnEventStatus only forwards to OnUpdate, so construction runs OnUpdate twice in
                // succession.
                OnEventStatus();
                OnUpdate();

                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }
        /// <summary>
        /// Forwards to OnUpdate.
        /// </summary>
        protected void OnEventStatus()
        {
            OnUpdate();
        }
        /// <summary>
        /// Adapter from the PnlPlot callback signature; the four below cover the rulers.
        /// </summary>
        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }
        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }
        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }
        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }
        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }
        /// <summary>
        /// Release runs before base disposal only when disposing; the finally block keeps base
        /// disposal running if Release throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try { Release(); }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }
}
