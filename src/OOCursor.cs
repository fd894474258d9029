/*
 * A LinkLabel acts as a scope cursor and owns one ruler panel on pnlPlot, plus a second ruler on
 * pnlPlot2 when that panel is given. Mouse down, up and move events from the label and from each
 * ruler all go to the same three handlers, so pressing on any of them drives the same cursor.
 * Resizes of either plot panel, and style changes on the draw style, feed back into layout through
 * PnlPlotResize and OnEventStyle. Releasing the mouse clears the press state and raises
 * EventClick.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    /// <summary>
    /// OOCursor is a scope cursor with a ruler hosted on pnlPlot.
    /// </summary>
    public partial class OOCursor : LinkLabel
    {
        public PnlSolid pnlRuler, pnlRuler2;
        public double dPos;
        public event SimpleEventObject EventMove;
        public event SimpleEventObject EventClick;

        public OOCursor rulerPair;
        public bool Moved;

        Control pnlPlot, pnlPlot2, pnlSide;
        int nRuler;
        OODrawStyle ds;
        Timer tmr;

        SimpleEvent pEventStyle;

        bool fVertical;

        public Point pDown;
        public double dPos2;

        public OOCursor(Control pnlPlot, Control pnlPlot2, Control pnlSide, OODrawStyle ds, int nRuler, bool fVertical, string szKey)
        {
            this.pnlPlot = pnlPlot;
            this.pnlPlot2 = pnlPlot2;
            this.pnlSide = pnlSide;
            this.nRuler = nRuler;
            this.ds = ds;
            this.fVertical = fVertical;

            // The position starts at -1, not 0, until something else sets it.
            dPos = -1;

            pnlPlot.Resize += new EventHandler(PnlPlotResize);
            if (pnlPlot2 != null) pnlPlot2.Resize += new EventHandler(PnlPlotResize);

            this.TextAlign = ContentAlignment.MiddleCenter;
            this.Cursor = Cursors.Hand;
            this.BorderStyle = BorderStyle.None;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.AutoSize = true;
            this.LinkBehavior = LinkBehavior.HoverUnderline;
            this.LinkColor = System.Drawing.SystemColors.ControlText;
            this.TabStop = true;
            // Together with TabStop, the Selectable style lets the label take keyboard focus.
            this.SetStyle(ControlStyles.Selectable, true);

            tmr = new Timer();
            tmr.Interval = 10;
            tmr.Tick += OnTimer;

            pnlRuler = new PnlSolid();
            pnlRuler.Visible = false;
            // The first ruler's hover cursor follows the orientation: vertical cursors get
            // NoMoveVert and horizontal ones NoMoveHoriz.
            pnlRuler.Cursor = (fVertical ? Cursors.NoMoveVert : Cursors.NoMoveHoriz);
            // The rulers are children of the plot panels, so their bounds are measured in each
            // plot panel's coordinates.
            pnlPlot.Controls.Add(pnlRuler);
            pnlRuler.MouseDown += new MouseEventHandler(OnMouseDown2);
            pnlRuler.MouseUp += new MouseEventHandler(OnMouseUp2);
            pnlRuler.MouseMove += new MouseEventHandler(OnMouseMove2);

            if (pnlPlot2 != null) {
                pnlRuler2 = new PnlSolid();
                pnlRuler2.Visible = false;
                pnlRuler2.Cursor = Cursors.NoMoveHoriz;
                pnlPlot2.Controls.Add(pnlRuler2);
                pnlRuler2.MouseDown += new MouseEventHandler(OnMouseDown2);
                pnlRuler2.MouseUp += new MouseEventHandler(OnMouseUp2);
                pnlRuler2.MouseMove += new MouseEventHandler(OnMouseMove2);
            }

            dPos2 = 0;
            // These are the same two values OnMouseUp2 resets, so a new cursor starts in the
            // released state.
            pDown.X = -1;

            Utils.Helper.Add2(this, szKey);
            Utils.Helper.Add2(pnlRuler, szKey);
            if (pnlRuler2 != null) Utils.Helper.Add2(pnlRuler2, szKey);

            // The resize handler is run once here so the layout is applied before any real Resize
            // event arrives.
            PnlPlotResize(null, null);

            // The label itself uses the same handlers as the rulers, so a press on the label and a
            // press on a ruler behave alike.
            MouseDown += new MouseEventHandler(OnMouseDown2);
            MouseUp += new MouseEventHandler(OnMouseUp2);
            MouseMove += new MouseEventHandler(OnMouseMove2);

            // The delegate is kept in a field so that the exact instance added to ds.EventStyle is
            // still available later.
            pEventStyle = OnEventStyle;
            ds.EventStyle += pEventStyle;
        }

        public bool FVisible {
            // After Visible changes, the resize layout is run again.
            set {
                Visible = value;
                PnlPlotResize(null, null);
            }
        }

        /// <summary>
        /// This handler is shared by the label and both rulers. It clears dPos2 and pDown before
        /// raising EventClick with this cursor as the sender.
        /// </summary>
        protected void OnMouseUp2(Object o, MouseEventArgs e)
        {
            dPos2 = 0;
            pDown.X = -1;
            if (EventClick != null) EventClick(this);
        }


        protected override void Dispose(bool disposing)
        {
            // DestroyStuff runs only on the disposing path. The finally block makes sure base
            // disposal still happens if DestroyStuff throws.
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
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
