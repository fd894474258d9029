using System;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def FrmMainFeedback
    public partial class FrmMainFeedback : Form
    {
        public FrmMainFeedback()
        {
            this.Text = "Feedback";
        }
    }
    /// end FrmMainFeedback
}
