/*
 * Two toolbar buttons are each bound to an OOLogic. Their text mirrors pLogic.Text whenever the
 * logic raises Event, and their look follows the draw style. A click calls pLogic.Click and then
 * flips pLogic.Checked. The first button uses a fixed width of 70 and a highlight background; the
 * second takes its width as a parameter and starts checked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOTSButton : ToolStripButton
    {
        OOLogic pLogic;
        OODrawStyle DrawStyle;
        SimpleEvent EventDrawStyle, EventDoEvent;

        public OOTSButton(OOLogic pLogic, OODrawStyle DrawStyle)
        {
            this.DrawStyle = DrawStyle;
            this.pLogic = pLogic;
            this.BackColor = System.Drawing.SystemColors.Highlight;
            this.AutoSize = false;
            this.Width = 70;

            EventDrawStyle = OnEventDrawStyle;
            this.DrawStyle.EventStyle += EventDrawStyle;
            EventDoEvent = DoEvent;
            this.pLogic.Event += EventDoEvent;
            this.Click += OnEventClick;

            // Both handlers run once so the text and style are correct before any event fires.
            OnEventDrawStyle();
            DoEvent();
        }

        private void DoEvent() {
            this.Text = pLogic.Text;
        }

        private void OnEventClick(Object o, EventArgs e) {
            // Click runs while Checked still holds its old value; the flip happens afterwards.
            pLogic.Click();
            pLogic.Checked = (pLogic.Checked ? false : true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try {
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

    public partial class OOTSBtn : ToolStripButton
    {
        OOLogic pLogic;
        OODrawStyle DrawStyle;
        SimpleEvent EventDrawStyle, EventDoEvent;
        int width;

        public OOTSBtn(OOLogic pLogic, OODrawStyle DrawStyle, int width)
        {
            this.DrawStyle = DrawStyle;
            this.pLogic = pLogic;
            this.width = width;
            this.AutoSize = false;
            this.Width = width;
            // This sets the ToolStripButton's own Checked flag; it does not touch pLogic.Checked.
            this.Checked = true;

            EventDrawStyle = OnEventDrawStyle;
            this.DrawStyle.EventStyle += EventDrawStyle;
            EventDoEvent = DoEvent;
            this.pLogic.Event += EventDoEvent;
            this.Click += OnEventClick;
            OnEventDrawStyle();
            DoEvent();
        }

        private void DoEvent()
        {
            this.Text = pLogic.Text;
        }

        private void OnEventClick(Object o, EventArgs e)
        {
            pLogic.Click();
            // The order is the same as in OOTSButton: Click is called first, then Checked is
            // inverted.
            pLogic.Checked = (pLogic.Checked ? false : true);
        }

        protected override void Dispose(bool disposing)
        {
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
