/*
 * A trackbar fills its container and is bound to an OOValue through SetValue, stepping by 1 for
 * both small and large changes. The value, min/max and enabled handler delegates are all assigned
 * before SetValue runs, so they already exist when the binding takes place.
 */
using System.Windows.Forms;
using System.Drawing.Design;

namespace Instrumentation
{
    public partial class UCTrack : TrackBar2
    {
        public OOValue pValue;

        public SimpleEvent pEvent;
        public SimpleEvent pEventMinMax;
        public SimpleEvent pEventEnabled;

        public UCTrack(OOValue p)
        {
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AutoSize = true;

            SmallChange = 1;
            LargeChange = 1;

            this.Margin = new Padding(0);
            this.Padding = new Padding(0);

            pEvent = DoEvent;
            // Using += on a field that is still null is the same as a plain assignment.
            pEventMinMax += DoEventMinMax;
            pEventEnabled += this.DoEventEnabled;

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
