using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    /// def HelpText
    public partial class HelpText
    {
        public HelpProvider pHelp;
        public FrmHelp Help;
        public Form frmHelp;
        public BindingList<HelpHover> HelpHovers;

        /// <summary>
        /// Returns the first entry whose form equals frm, or null when frm is null or no entry
        /// matches; the search is linear over HelpHovers.
        /// </summary>
        public HelpHover this[Form frm]
        {
            get
            {
                int i = 0;
                while (frm != null && i < HelpHovers.Count)
                {
                    if (frm.Equals(HelpHovers[i].frm))
                       return HelpHovers[i];
                    i++;
                }
                return null;
            }
        }
        private System.Configuration.KeyValueConfigurationCollection rgHelp;
        public string this[string key]
        {
            get
            {
                KeyValueConfigurationElement elem = null;
                // A missing key yields null from the collection, so the key itself is returned as
                // the text; callers always get a non-null string for a non-null key.
                elem = this.rgHelp[key];
                if (elem != null)
                    return elem.Value;
                else
                    return key;
            }
        }

        public string HelpIndex;
        public bool freshowhelp;

        public void ShowTip(Form frm, Control ctrl, double s)
        {
            // The help keyword set on the control through pHelp is the lookup key, so an
            // unregistered control shows its keyword text unchanged.
            this.ShowTip(frm, ctrl, this[pHelp.GetHelpKeyword(ctrl)], s);
        }

        public void ShowTip(Form frm, Control ctrl, string sz)
        {
            // Explicit text is shown for a fixed duration of 5.
            this.ShowTip(frm, ctrl, sz, 5);
        }

        public void ShowTip(Form frm, Control ctrl)
        {
            // Without text or duration, the control's help keyword text is shown for 10.
            this.ShowTip(frm, ctrl, 10);
        }

        [DllImport("user32.dll")]
        static extern int SendMessage(IntPtr hwnd, int msg, IntPtr wp, IntPtr lp);
        /// <summary>
        /// WM_SYSCOMMAND with SC_CONTEXTHELP puts a window into the Windows "?" context-help mode.
        /// </summary>
        static int WM_SYSCOMMAND = 0x112;
        static int SC_CONTEXTHELP = 0xF180;

        static string szDragLeft = "Drag with Left button: " + Environment.NewLine + "    ";
        static string szDragRight = "Drag with Right button: " + Environment.NewLine + "    ";
        static string szDrag = "Drag with mouse button: " + Environment.NewLine + "    ";
        static string szClickMiddle = "Click with middle mouse button: " + Environment.NewLine + "    ";
        EventHandler pFrmDisposed;
        HelpEventHandler pHelpEvent;
    }
    /// end HelpText
}
