/*
 * Lets the user pick an X and a Y source from two side-by-side list boxes and a range mode from
 * four fixed choices, and reports these through two events. Both X and Y lists share one selection
 * handler, while a change in the mode list raises EventMode. The event accessors lock on the
 * control, and each raise method copies the delegate under that lock and invokes the copy outside
 * it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class UCOsc2XYSelect : UserControl
    {
        // reusable control stuff
        SimpleEvent pEventXY, pEventMode;
        public SplitContainer pnlXY;
        public ListBox cboX;
        private Label label1;
        public ListBox cboY;
        private Label label2;
        public ListBox lstMode;
        private System.ComponentModel.Container components;

        #region Constructor

        public UCOsc2XYSelect()
        {
            bool fConstructed = false;
            try
            {
                // init the control and set the name so the graphics draw correctly
                InitializeComponent();
                fConstructed = true;
            }
            finally
            {
                if (!fConstructed)
                    base.Dispose(true);
            }
        }

        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlXY = new System.Windows.Forms.SplitContainer();
            this.cboX = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cboY = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lstMode = new System.Windows.Forms.ListBox();
            this.pnlXY.Panel1.SuspendLayout();
            this.pnlXY.Panel2.SuspendLayout();
            this.pnlXY.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlXY
            // 
            this.pnlXY.BackColor = System.Drawing.Color.Transparent;
            this.pnlXY.Location = new System.Drawing.Point(3, 3);
            this.pnlXY.MaximumSize = new System.Drawing.Size(170, 100);
            this.pnlXY.Name = "pnlXY";
            // 
            // pnlXY.Panel1
            // 
            this.pnlXY.Panel1.Controls.Add(this.cboX);
            this.pnlXY.Panel1.Controls.Add(this.label1);
            // 
            // pnlXY.Panel2
            // 
            this.pnlXY.Panel2.Controls.Add(this.cboY);
            this.pnlXY.Panel2.Controls.Add(this.label2);
            this.pnlXY.Size = new System.Drawing.Size(170, 100);
            this.pnlXY.SplitterDistance = 84;
            this.pnlXY.SplitterWidth = 1;
            this.pnlXY.TabIndex = 33;
            // 
            // cboX
            // 
            this.cboX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboX.FormattingEnabled = true;
            this.cboX.IntegralHeight = false;
            this.cboX.Location = new System.Drawing.Point(0, 13);
            this.cboX.Name = "cboX";
            this.cboX.Size = new System.Drawing.Size(84, 87);
            this.cboX.TabIndex = 27;
            this.cboX.SelectedIndexChanged += new System.EventHandler(this.cboXY_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = "X:";
            // 
            // cboY
            // 
            this.cboY.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboY.FormattingEnabled = true;
            this.cboY.IntegralHeight = false;
            this.cboY.Location = new System.Drawing.Point(0, 13);
            this.cboY.Name = "cboY";
            this.cboY.Size = new System.Drawing.Size(85, 87);
            this.cboY.TabIndex = 28;
            this.cboY.SelectedIndexChanged += new System.EventHandler(this.cboXY_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 13);
            this.label2.TabIndex = 26;
            this.label2.Text = "Y:";
            // 
            // lstMode
            // 
            this.lstMode.FormattingEnabled = true;
            this.lstMode.Items.AddRange(new object[] {
            "Selection rectangle",
            "Selected time domain",
            "Visible range in the main time plot",
            "Full acquisition data"});
            this.lstMode.Location = new System.Drawing.Point(3, 109);
            this.lstMode.MaximumSize = new System.Drawing.Size(170, 60);
            this.lstMode.Name = "lstMode";
            this.lstMode.Size = new System.Drawing.Size(170, 56);
            this.lstMode.TabIndex = 34;
            this.lstMode.SelectedIndexChanged += new System.EventHandler(this.lstMode_SelectedIndexChanged);
            // 
            // UCOsc2XYSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lstMode);
            this.Controls.Add(this.pnlXY);
            this.Name = "UCOsc2XYSelect";
            this.Size = new System.Drawing.Size(251, 306);
            this.pnlXY.Panel1.ResumeLayout(false);
            this.pnlXY.Panel1.PerformLayout();
            this.pnlXY.Panel2.ResumeLayout(false);
            this.pnlXY.Panel2.PerformLayout();
            this.pnlXY.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Subscriptions go through the lock so concurrent add and remove calls on the multicast
        /// delegate don't overwrite each other's changes.
        /// </summary>
        public event SimpleEvent EventXY
        {
            add
            {
                lock (this)
                {
                    pEventXY += value;
                }
            }
            remove
            {
                lock (this)
                {
                    pEventXY -= value;
                }
            }
        }

        protected void raise_EventXY()
        {
            // Handlers run on the copy, without the lock held, so adding or removing a handler
            // during a raise doesn't change the call in progress; a null copy means no
            // subscribers.
            SimpleEvent tmp_EventXY = null;
            lock (this)
            {
                tmp_EventXY = pEventXY;
            }

            if (tmp_EventXY != null)
                tmp_EventXY();
        }
        public event SimpleEvent EventMode
        {
            add
            {
                lock (this)
                {
                    pEventMode += value;
                }
            }
            remove
            {
                lock (this)
                {
                    pEventMode -= value;
                }
            }
        }

        protected void raise_EventMode()
        {
            SimpleEvent tmp_EventMode = null;
            lock (this)
            {
                tmp_EventMode = pEventMode;
            }

            if (tmp_EventMode != null)
                tmp_EventMode();
        }
        /// <summary>
        /// Any selection change, including one made from code, fires EventMode with no arguments;
        /// lstMode is public, so handlers can read its SelectedIndex.
        /// </summary>
        private void lstMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            raise_EventMode();
        }

        #region Destructor

        protected override void Dispose(bool disposing)
        {
            // do our destruction stuff here
            if (disposing)
            {
                try
                {
                    // InitializeComponent never assigns components here, so it can be null at
                    // disposal and the check skips it.
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // call the base destructor
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
