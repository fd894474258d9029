/*
 * A Panel overrides ScrollToControl to return its current DisplayRectangle location, so a child
 * control getting focus does not scroll the panel.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public class PanelNoAutoScroll : Panel
    {
        public PanelNoAutoScroll()
        { }

        private void DestroyStuff()
        { }

        /// <summary>
        /// Returning the current location means the scroll position stays the same.
        /// </summary>
        protected override Point ScrollToControl(Control c)
        {
            return this.DisplayRectangle.Location;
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
