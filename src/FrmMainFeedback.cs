/*
 * A small dialog collects free text and uploads it as one new text file under a folder URL taken
 * from the last settings. The Send button calls Send, which checks the text and the address,
 * builds a time-stamped file name and uploads it through WebClient. The box is cleared only when
 * the upload succeeds, and only then does the click handler close the form. Cancel closes the form
 * through CancelButton without sending.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def FrmMainFeedback
    /// <summary>
    /// Feedback: the text written is sent, as one file, to the feedback address of the settings
    /// (main.feedback.address, a URL of a folder such as file:///home/me/feedback/).
    /// </summary>
    public partial class FrmMainFeedback : Form
    {
        private TextBox txt;
        private Panel pnlBottom;
        private Button btnSend;
        private Button btnCancel;
        private IContainer components = null;

        public FrmMainFeedback()
        {
            // fSuccess stays false if InitializeComponent or the icon lookup throws, so the
            // finally block disposes the half-built form before the exception leaves the
            // constructor.
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        /// <summary>
        /// Sends the text; returns false, having said why, when there is no text or no address
        /// or the sending fails.
        /// </summary>
        public bool Send()
        {
            string szAddress = Utils.cfgLast.Get("main.feedback.address", "");
            // The text is checked before the address, so an empty box is reported even when no
            // address is set.
            if (txt.Text.Trim().Length == 0)
            {
                Utils.ShowWarning(this, "Write your feedback first.");
                return false;
            }
            if (szAddress.Length == 0)
            {
                Utils.ShowWarning(this, "No feedback address is set (main.feedback.address).");
                return false;
            }
            try
            {
                // Trimming trailing slashes and then adding one makes the base a folder, so the
                // name is appended and does not replace the last segment: a/b and a/b/ both
                // resolve to a/b/feedback-yyyyMMdd-HHmmss-fff.txt. The millisecond part keeps two
                // sends in the same second apart, and a malformed address throws
                // UriFormatException, which is caught below.
                Uri uri = new Uri(new Uri(szAddress.TrimEnd('/') + "/"), "feedback-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
                using (WebClient wc = new WebClient())
                    wc.UploadString(uri, txt.Text);
            }
            catch (Exception e) when (e is WebException || e is UriFormatException)
            {
                // Only web and URI errors become a warning; any other exception propagates to the
                // caller.
                Utils.ShowWarning(this, "The feedback could not be sent: " + e.Message);
                return false;
            }
            // A failed send returns before this line, so the text stays for another try.
            txt.Clear();
            return true;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // The form stays open when Send returns false, so the user can correct the text or try
            // again.
            if (Send())
                Close();
        }

        private void InitializeComponent()
        {
            this.txt = new TextBox();
            this.pnlBottom = new Panel();
            this.btnSend = new Button();
            this.btnCancel = new Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // txt
            // 
            this.txt.Dock = DockStyle.Fill;
            this.txt.Multiline = true;
            this.txt.Name = "txt";
            this.txt.ScrollBars = ScrollBars.Vertical;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnSend);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Height = 36;
            // 
            // btnSend
            // 
            this.btnSend.Location = new Point(216, 6);
            this.btnSend.Size = new Size(75, 23);
            this.btnSend.Name = "btnSend";
            this.btnSend.Text = "Send";
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 6);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // FrmMainFeedback
            // 
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 240);
            this.Controls.Add(this.txt);
            this.Controls.Add(this.pnlBottom);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmMainFeedback";
            this.Text = "Feedback";
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null) components.Dispose();
                }
                finally
                {
                    // The finally block disposes the base form even if disposing the components
                    // throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
    /// end FrmMainFeedback
}
