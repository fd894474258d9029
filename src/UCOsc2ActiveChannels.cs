/*
 * Shows one scope channel as a button-style check box in the channel's text color, checked only
 * while the channel is enabled and front-most (ZetOrder 0). UCColor redraws it on the model's
 * color event and on the channel's order and enable events. The check state follows the channel,
 * and lbl_CheckedChanged undoes clicks that would change it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2ActiveChannel: UserControl
    {
        public OOScopeChannel pChannel;
        private OOScopeControl pModel;
        private SimpleEvent pEventColor;
        private System.Windows.Forms.CheckBox lbl;
        private IContainer components;
        public UCOsc2ActiveChannel(OOScopeControl pModel, OOScopeChannel pChannel)
        {
            try
            {
                this.pModel = pModel;
                this.pChannel = pChannel;
                this.Name = pChannel.Name;
                this.Text = pChannel.Name;
                this.InitializeComponent();
                this.lbl.Text = "" + pChannel.Name;

                Utils.Helper.Add(this.lbl, "osc.activechannel");

                this.pEventColor = new SimpleEvent(this.UCColor);
                pModel.pChannels.EventColor += this.pEventColor;

                pChannel.EventOrder += new SimpleEvent(this.UCColor);
                pChannel.EventEnabled += new SimpleEvent(this.UCColor);

                // Run once so the button shows the channel's state before any event arrives.
                this.UCColor();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        private void InitializeComponent()
        {
            this.lbl = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            this.lbl.Appearance = System.Windows.Forms.Appearance.Button;
            this.lbl.AutoSize = true;
            this.lbl.BackColor = System.Drawing.Color.DarkOrange;
            this.lbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl.Location = new System.Drawing.Point(0, 0);
            this.lbl.Margin = new System.Windows.Forms.Padding(0);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(26, 25);
            this.lbl.TabIndex = 2;
            this.lbl.Text = "1";
            this.lbl.UseVisualStyleBackColor = false;
            this.lbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbl_MouseDown);
            this.lbl.CheckedChanged += new System.EventHandler(this.lbl_CheckedChanged);
            // 
            // UCOsc2ActiveChannel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.lbl);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UCOsc2ActiveChannel";
            this.Size = new System.Drawing.Size(26, 25);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Left click brings the channel to the front; any other button disables it.
        /// </summary>
        private void lbl_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.pChannel == null)
                return;

            if (e.Button == MouseButtons.Left)
            {
                pModel.pChannels.BringToFront(this.pChannel);
            }
            else
            {
                this.pChannel.Enabled = false;
            }
        }
        /// <summary>
        /// Setting lbl.Checked raises lbl_CheckedChanged, which applies the same rule and so leaves
        /// the value as set; the layout pass is held until all changes are made.
        /// </summary>
        private void UCColor()
        {
            if (this.pChannel == null)
                return;

            this.SuspendLayout();

            if (pChannel.ZetOrder == 0 && pChannel.Enabled)
                this.lbl.Checked = true;
            else
                this.lbl.Checked = false;
                                    
            this.lbl.BackColor = pChannel.DrawText.color;

            this.lbl.ForeColor = (pChannel.Enabled?pModel.pChannels.DrawBack:pModel.pChannels.DrawAxis).color;

            this.ResumeLayout(true);
        }
        private void lbl_CheckedChanged(object sender, EventArgs e)
        {
            if (this.pChannel == null)
                return;

            // Stops a click from leaving the button checked when the channel is not the enabled
            // front-most one, or unchecked when it is. The check state is driven by UCColor, not
            // by the user.
            if (this.lbl.Checked == true)
            {
                // Changing Checked here raises this handler once more, where the state now agrees
                // and nothing changes.
                if (pChannel.ZetOrder != 0 || !pChannel.Enabled)
                    this.lbl.Checked = false;
            }
            else if (pChannel.ZetOrder == 0 && pChannel.Enabled)
            {
                this.lbl.Checked = true;
            }
        }
        /// <summary>
        /// Cleanup runs inside try so the base disposal happens even if it throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
