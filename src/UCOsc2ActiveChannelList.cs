using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2ActiveChannelList : UserControl
    {
        // my well-constructed model, minus a few things
        OOScopeControl pModel;
        // reusable control stuff
        SimpleEvent pEventStyle;
        // our status box
        public UCOsc2Status pStatus;
        // our wrap panel
        public FlowLayoutPanel flp;
        private System.ComponentModel.IContainer components;

        public UCOsc2ActiveChannelList(OOScopeControl pModel)
        {
            // Set true only as the last step, so the finally block can tell whether any step in
            // between threw.
            bool fConstructed = false;
            try
            {
                // save our model
                this.pModel = pModel;

                // init the control and set the name so the graphics draw correctly
                InitializeComponent();

                // add our status box
                pStatus = new UCOsc2Status(pModel);
                flp.Controls.Add(pStatus);

                // tie into channel stuff
                pModel.pChannels.EventChannelAdd += ChannelAdd;
                // Handlers are attached before the replay below. Channels that exist now come
                // through the loop, and later ones through the event.
                pModel.pChannels.EventChannelRemove += ChannelRemove;
                //  So get events for any channels that were already instantiated.
                for (int i = 0; i < pModel.pChannels.Count; i++)
                    ChannelAdd(pModel.pChannels[i]);

                // color event
                pModel.pChannels.DrawStyle.EventStyle += pEventStyle = new SimpleEvent(OnEventStyle);

                // acquire the standard pointer
                Cursor = Cursors.Default;
                fConstructed = true;
            }
            finally
            {
                // This runs only when construction threw. It disposes the base control and the
                // exception still propagates.
                if (!fConstructed)
                    base.Dispose(true);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.flp = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flp
            // 
            this.flp.AutoSize = true;
            this.flp.BackColor = System.Drawing.Color.Transparent;
            this.flp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flp.Location = new System.Drawing.Point(0, 0);
            this.flp.Name = "flp";
            this.flp.Size = new System.Drawing.Size(150, 22);
            this.flp.TabIndex = 0;
            // 
            // UCOsc2ActiveChannelList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.flp);
            this.Margin = new System.Windows.Forms.Padding(50, 0, 0, 0);
            this.Name = "UCOsc2ActiveChannelList";
            this.Size = new System.Drawing.Size(150, 22);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #region Destructor

        /// <summary>
        /// ReleaseResources runs only on an explicit dispose. The finally makes base.Dispose run
        /// even if the release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    ReleaseResources();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
