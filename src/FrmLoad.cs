/*
 * Shows a top-most window that opens as a fading splash screen with a picture and start-up text.
 * After its first hide, it becomes a compact progress log with an optional cancel button. Callers
 * use the delegate fields bound in the constructor: ShowLog resets and places the window, AddLog
 * appends text, VisibleLog toggles it, IsVisibleLog and CancelLog report state, and CloseLog ends
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmLoad : Form
    {
        public delegate void AddLogDelegate(string sz);
        public AddLogDelegate AddLog;
        public delegate void ShowLogDelegate(string sz, bool fCancel, Point p, Size s, ContentAlignment ca);
        public ShowLogDelegate ShowLog;
        public delegate void VisibleLogDelegate(bool f);
        public VisibleLogDelegate VisibleLog;
        public delegate bool IsVisibleLogDelegate();
        public IsVisibleLogDelegate IsVisibleLog;
        public delegate void CloseLogDelegate();
        public CloseLogDelegate CloseLog;
        public delegate bool CancelLogDelegate();
        public CancelLogDelegate CancelLog;
        /// <summary>
        /// Only CloseLogMethod sets this. Until then, FrmLoad_FormClosing refuses every close the
        /// user starts, such as Alt+F4.
        /// </summary>
        private bool fClosingFromCode;

        public FrmLoad() { try {
            InitializeComponent();
            AddLog = new AddLogDelegate(AddLogMethod);
            ShowLog = new ShowLogDelegate(ShowLogMethod);
            VisibleLog = new VisibleLogDelegate(VisibleLogMethod);
            IsVisibleLog = new IsVisibleLogDelegate(IsVisibleLogMethod);
            CloseLog = new CloseLogDelegate(CloseLogMethod);
            CancelLog = new CancelLogDelegate(CancelLogMethod);
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return; } }

        private void tmr_Tick(object sender, EventArgs e) {
            // Opacity rises by 0.02 per tick up to 0.9, which takes about 45 ticks of the 20 ms
            // timer. The last steps of 0.01 to full opacity run only while the picture panel
            // shows, so the log layout stays slightly see-through.
            if(Opacity < 0.9) Opacity += 0.02; else if(pnl.Visible && Opacity < 1) Opacity += 0.01;
        }

        private void FrmLoad_FormClosing(object sender, FormClosingEventArgs e) {
            if(e.CloseReason == CloseReason.UserClosing && !fClosingFromCode) e.Cancel = true;
        }

        private void FrmLoad_Shown(object sender, EventArgs e) {
            // The first show starts fading only in the splash layout. Later shows get the timer
            // from VisibleLogMethod.
            if(pnl.Visible) tmr.Start();
        }

        public void AddLogMethod(string sz) { try {
            txt.AppendText(sz);
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return; } }

        public void ShowLogMethod(string sz, bool fCancel, Point p, Size s, ContentAlignment ca) { try {
            txt.Clear();
            ts.Visible = fCancel;
            if(!s.IsEmpty) {
                // An empty size leaves the position alone. TopLeft puts the corner at p, and any
                // other alignment centres the form on the rectangle: p=(100,100) and s=400x300
                // with a 330x170 form give (135,165).
                if(ca == ContentAlignment.TopLeft)
                    Location = p;
                else
                    Location = new Point(p.X + s.Width / 2 - Width / 2, p.Y + s.Height / 2 - Height / 2);
            }
            Text = sz;
            VisibleLogMethod(true);
            this.BringToFront();
            this.Focus();
            // Clearing the check fires chkCancel_CheckedChanged, which enables the button again
            // for the new run.
            chkCancel.Checked = false;
            pbar.Style = ProgressBarStyle.Marquee;
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return; } }

        public void VisibleLogMethod(bool f) { try {
            Visible = f;
            // Opacity restarts at zero on every show or hide, so each show fades in again through
            // tmr_Tick.
            Opacity = 0;
            tmr.Enabled = f;
            pbar.Style = f ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
            // Only the first hide takes this branch, because it docks the text to Fill. It drops
            // the picture panel, shrinks the form to the log layout and brings the process main
            // window forward.
            if(!f && txt.Dock != DockStyle.Fill) {
                pnl.Visible = false;
                txt.Dock = DockStyle.Fill;
                ts.Visible = true;
                Height = 170;
                Width = 330;
                Module1.SetForegroundWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            }
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return; } }

        /// <summary>
        /// This reads the bar style rather than Visible, because VisibleLogMethod sets Marquee
        /// exactly when it shows the form.
        /// </summary>
        public bool IsVisibleLogMethod() { return pbar.Style == ProgressBarStyle.Marquee; }

        public void CloseLogMethod() {
            fClosingFromCode = true;
            Close();
        }

        public bool CancelLogMethod() { try {
            // A pressed cancel counts only while the form is shown. An error is reported in a
            // message box and yields false.
            return chkCancel.Checked && Visible;
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return false; } }

        private void chkCancel_CheckedChanged(object sender, EventArgs e) { try {
            // Once checked, the button disables itself so the user cannot undo a cancel. Only
            // ShowLogMethod unchecks it.
            chkCancel.Enabled = !chkCancel.Checked;
        } catch(Exception ex) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(ex, true))).ToString() + "\n\n" + ex.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return; } }
    }
}
