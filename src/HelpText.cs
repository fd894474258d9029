using System;
using System.ComponentModel;
using System.Drawing;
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
        SimpleEventObject2 pHover;

        /// <summary>
        /// The help texts are looked up by key in rgHelp; no table ships with the program, so
        /// every key reads as its own text.
        /// </summary>
        public HelpText()
        {
            pHelp = new HelpProvider();
            HelpHovers = new BindingList<HelpHover>();
            rgHelp = new KeyValueConfigurationCollection();
            pFrmDisposed = new EventHandler(OnFrmDisposed);
            pHelpEvent = new HelpEventHandler(OnHelpRequested);
            pHover = new SimpleEventObject2(OnHover);
        }

        /* ---- registration ----------------------------------------------------------------- */

        /// <summary>
        /// Gives a window its hover help: controls added while it is frmHelp show their tips and
        /// write their text to lblSts; a window with a parent uses the parent's status label.
        /// </summary>
        public HelpHover Add(Form frm, ToolStripLabel lblSts, Form frmParent)
        {
            HelpHover hover = new HelpHover(frm, lblSts, this[frmParent]);
            HelpHovers.Add(hover);
            hover.EventObject2 += pHover;
            if (frm != null)
            {
                frm.Disposed += pFrmDisposed;
                frm.HelpRequested += pHelpEvent;
            }
            return hover;
        }

        /// <summary>
        /// sz is a help key (or the text itself): F1 and the "?" button on c show its text, and
        /// hovering shows it as a tip and in the status bar of frmHelp.
        /// </summary>
        public void Add(Control c, string sz)
        {
            if (c == null)
                return;
            pHelp.SetHelpKeyword(c, sz);
            HelpHover hover = this[frmHelp];
            if (hover != null)
                hover.AddCtrl(c, this[sz]);
        }

        public void Add(ToolStripItem c, string sz)
        {
            if (c == null)
                return;
            c.ToolTipText = this[sz];
            HelpHover hover = this[frmHelp];
            if (hover != null)
                hover.AddCtrl(c, c.ToolTipText);
        }

        /// <summary>
        /// As Add, for things dragged with the left button (cursors): the tip says so.
        /// </summary>
        public void Add2(Control c, string sz)
        {
            if (c == null)
                return;
            pHelp.SetHelpKeyword(c, sz);
            HelpHover hover = this[frmHelp];
            if (hover != null)
                hover.AddCtrl(c, szDragLeft + this[sz]);
        }

        /* ---- showing ---------------------------------------------------------------------- */

        public void ShowTip(Form frm, Control ctrl, string sz, double s)
        {
            HelpHover hover = this[frm];
            if (hover != null && ctrl != null)
                hover.ShowTip(ctrl, sz, s);
        }

        /// <summary>
        /// Opens the help window at the key's text.
        /// </summary>
        public void Show(string szKey)
        {
            HelpIndex = szKey;
            if (Help == null || Help.IsDisposed)
                Help = new FrmHelp();
            Help.ShowTopic(szKey, this[szKey]);
            if (!Help.Visible)
                Help.Show();
            Help.BringToFront();
        }

        /// <summary>
        /// Closes the help window if it is open, as before a modal dialog.
        /// </summary>
        public void CloseIf()
        {
            if (Help != null && !Help.IsDisposed && Help.Visible)
                Help.Close();
        }

        /// <summary>
        /// Hovering a control writes its help text to the status bar.
        /// </summary>
        void OnHover(object o1, object o2)
        {
            HelpHover hover = o1 as HelpHover;
            Control c = o2 as Control;
            if (hover == null || c == null)
                return;
            string szKey = pHelp.GetHelpKeyword(c);
            if (szKey != null)
                hover.DoEventCtrlString(c, this[szKey]);
        }

        /// <summary>
        /// F1 or the "?" button: shows the tip of the control under the pointer, or of the
        /// nearest parent that has one.
        /// </summary>
        void OnHelpRequested(object sender, HelpEventArgs e)
        {
            Form frm = sender as Form;
            if (frm == null)
                return;
            Control c = frm;
            Point pt = frm.PointToClient(e.MousePos);
            while (true)
            {
                Control child = c.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible);
                if (child == null)
                    break;
                pt = child.PointToClient(c.PointToScreen(pt));
                c = child;
            }
            while (c != null && c != frm && string.IsNullOrEmpty(pHelp.GetHelpKeyword(c)))
                c = c.Parent;
            if (c == null || c == frm)
                return;
            ShowTip(frm, c);
            e.Handled = true;
        }

        void OnFrmDisposed(object sender, EventArgs e)
        {
            Form frm = sender as Form;
            HelpHover hover = this[frm];
            if (frm == null)
                return;
            frm.Disposed -= pFrmDisposed;
            frm.HelpRequested -= pHelpEvent;
            if (frmHelp == frm)
                frmHelp = null;
            if (hover != null)
            {
                hover.EventObject2 -= pHover;
                HelpHovers.Remove(hover);
                hover.Dispose();
            }
        }
    }
    /// end HelpText
}
