/*
 * Shows the scope's acquisition status in a bordered label, updated by a one-second timer and by
 * the model's EventState, while workBeep runs workBeep_DoWork off the UI thread. The constructor
 * calls tmrStatus_Tick once so the label is current before the first tick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2Status: UserControl
    {
        OOScopeControl pModel;
        private BackgroundWorker workBeep;
        ACQ2 prevStatus;

        private Label lbl;
        private System.Windows.Forms.Timer tmrStatus;
        private IContainer components;
        public UCOsc2Status(OOScopeControl pModel)
        {
            try
            {
                this.pModel = pModel;
                InitializeComponent();
                Utils.Helper.Add(this.lbl, "osc.status");

                pModel.EventState += new SimpleEvent(DoEventState);
                tmrStatus_Tick(null, null);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// components holds the timer, created with it as container, so disposing it also stops and
        /// frees the timer.
        /// </summary>
        private void Cleanup()
        {
            if (this.components != null)
                this.components.Dispose();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl = new Label();
            this.tmrStatus = new System.Windows.Forms.Timer(this.components);
            this.workBeep = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            this.lbl.Cursor = System.Windows.Forms.Cursors.Default;
            this.lbl.Dock = DockStyle.Fill;
            this.lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl.Location = new System.Drawing.Point(0, 0);
            this.lbl.Margin = new System.Windows.Forms.Padding(0);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(90, 20);
            this.lbl.TabIndex = 0;
            this.lbl.Text = "Ready";
            this.lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Timer
            // 
            this.tmrStatus.Interval = 1000;
            this.tmrStatus.Tick += new System.EventHandler(this.tmrStatus_Tick);
            // 
            // UCOsc2Status
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lbl);
            this.Margin = new System.Windows.Forms.Padding(5, 1, 0, 0);
            this.Name = "UCOsc2Status";
            this.Size = new System.Drawing.Size(90, 20);
            this.ResumeLayout(false);
            this.workBeep.DoWork += new System.ComponentModel.DoWorkEventHandler(this.workBeep_DoWork);

        }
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
