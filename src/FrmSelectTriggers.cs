using System;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def FrmSelectTriggers
    public partial class FrmSelectTriggers : Form
    {
    }
    /// end FrmSelectTriggers
}
