/*
 * Any change of the choice in cboXY raises EventXY.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2XYSelect
    {
        private void cboXY_SelectedIndexChanged(object sender, EventArgs e)
        {
            raise_EventXY();
        }
    }
}
