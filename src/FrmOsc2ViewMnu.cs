using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        /// <summary>
        /// The menu strip handles its own overflow.
        /// </summary>
        void tsTools_Resize(object sender, EventArgs e)
        {
            tsTools.PerformLayout();
        }
    }
}
