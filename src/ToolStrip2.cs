/*
 * Lets a click on the strip of an inactive window act on its button at once, instead of only
 * activating the window.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public class ToolStrip2 : ToolStrip
    {
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;

        public ToolStrip2()
        {

        }
        // ********************** No active mouse capturing when hitting toolstrip buttons.

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // MA_ACTIVATEANDEAT would discard the click after activating; MA_ACTIVATE keeps it.
            if (m.Msg == WM_MOUSEACTIVATE)
                if (m.Result == (IntPtr)MA_ACTIVATEANDEAT)
                    m.Result = (IntPtr)MA_ACTIVATE;
        }
    }
}
