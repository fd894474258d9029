using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def FrmAbout
    public partial class FrmAbout : Form
    {
        /// <summary>
        /// The application icon, shared by every window through Utils.imgList.DigiIcon.
        /// </summary>
        public static Icon DigiIcon = (Icon)new ComponentResourceManager(typeof(FrmAbout)).GetObject("$this.Icon");

        public FrmAbout()
        {
            this.Text = "About";
            this.Icon = DigiIcon;
        }
    }
    /// end FrmAbout
}
