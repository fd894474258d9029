/*
 * An index trackbar is bound to an OOValue in the same way as UCTrack, but keeps its value private
 * and limits its size to 400 by 22 while filling its container. The handler delegates are assigned
 * before SetValue binds the value, and both step sizes are 1.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;

namespace Instrumentation
{
    public partial class UCTrackIndex : TrackBar2
    {
        OOValue pValue;

        public SimpleEvent pEvent, pEventMinMax, pEventEnabled;

        public UCTrackIndex(OOValue p)
        {
            this.Margin = new Padding(0);
            this.Padding = new Padding(0);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MaximumSize = new Size(400, 22);
            SmallChange = 1;
            LargeChange = 1;

            pEvent = DoEvent;
            // Using += on these null fields is the same as assigning them.
            pEventMinMax += DoEventMinMax;
            pEventEnabled += DoEventEnabled;

            SetValue(p);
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
