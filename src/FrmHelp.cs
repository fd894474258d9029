/*
 * Shows one help topic as read-only text: ShowTopic sets the title and the text, and closing the
 * window passes it to Utils.DelIco.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The help window: shows the text of one help key, opened through HelpText.Show.
    /// </summary>
    public partial class FrmHelp : Form
    {
        private TextBox txtHelp;

        public FrmHelp()
        {
            // Set last in the try, so any throw disposes the half-built form in the finally.
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Shows the text of szKey, with the key in the title.
        /// </summary>
        public void ShowTopic(string szKey, string szText)
        {
            Text = "Help - " + szKey;
            // Two passes turn both CRLF and bare LF into Environment.NewLine: "a\r\nb\nc" first
            // becomes "a\nb\nc", then each \n is replaced. Null text shows as empty.
            txtHelp.Text = (szText ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            // Puts the caret at the start with nothing selected.
            txtHelp.Select(0, 0);
        }

        private void FrmHelp_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        private void InitializeComponent()
        {
            this.txtHelp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // txtHelp
            //
            this.txtHelp.BackColor = System.Drawing.SystemColors.Window;
            this.txtHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtHelp.Multiline = true;
            this.txtHelp.Name = "txtHelp";
            this.txtHelp.ReadOnly = true;
            this.txtHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtHelp.TabIndex = 0;
            //
            // FrmHelp
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.txtHelp);
            this.Name = "FrmHelp";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Help";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmHelp_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
