using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        /// <summary>
        /// Returns the tools to the tray only when the strip has no overflow and is at least as
        /// wide as its preferred size.
        /// </summary>
        void tsTools_Resize(object sender, EventArgs e)
        {
            if (tsTools2 == null)
                return;
            int n = tsTools.Width;
            bool a = tsTools2.isOverflow(tsTools);
            int p = tsTools2.PreferredSize(tsTools);
            if (a || p < n)
                return;
            tsTools2.PopToolTray();
        }
    }
}
