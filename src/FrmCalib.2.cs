using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The calibration window's own behaviour comes with the calibration job; until then its
    /// designer-wired handlers do nothing.
    /// </summary>
    public partial class FrmCalib
    {
        private void LaunchCalib(int idx)
        {
        }

        private void DevInit()
        {
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
        }

        private void btnResetAll_Click(object sender, EventArgs e)
        {
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
        }

        private void dgvCalib_CellValidating(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void FrmCalib_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
    }
}
