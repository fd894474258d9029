/*
 * A user control whose only content is a context menu with Save and Copy items. The menu and items
 * are public fields, so the owner can attach handlers and show the menu. The menu is created
 * inside the components container, so disposing the control also disposes the menu.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Instrumentation
{
    public class UCOsc2Mnu : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;
        public ContextMenuStrip mnuContext;
        public ToolStripMenuItem mnuSave;
        public ToolStripMenuItem mnuCopy;

        public UCOsc2Mnu() {
            // If InitializeComponent throws, the partly built control is disposed before the
            // exception propagates, because the caller never gets a reference it could release.
            bool initialized = false;
            try {
                InitializeComponent();
                initialized = true;
            } finally {
                if (!initialized) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // base.Dispose sits in finally, so the control is still released if disposing
                // components throws.
                try {
                    if( components != null )
                        components.Dispose();
                } finally {
                    base.Dispose( disposing );
                }
            } else {
                base.Dispose( disposing );
            }
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ToolStripItem[] toolStripItems1=null;
			this.components = new System.ComponentModel.Container();
			this.mnuContext = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuContext.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuContext
			// 
            toolStripItems1=new System.Windows.Forms.ToolStripItem[] {
            this.mnuSave,
            this.mnuCopy};
            this.mnuContext.Items.AddRange(toolStripItems1);
            this.mnuContext.Name="contextMenuStrip1";
            this.mnuContext.Size=new System.Drawing.Size(153, 70);
			// 
			// mnuSave
			// 
			this.mnuSave.Name = "mnuSave";
			this.mnuSave.Size = new System.Drawing.Size(152, 22);
			this.mnuSave.Text = "Save";
			// 
			// mnuCopy
			// 
			this.mnuCopy.Name = "mnuCopy";
			this.mnuCopy.Size = new System.Drawing.Size(152, 22);
			this.mnuCopy.Text = "Copy";
            this.AutoScaleDimensions=new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            this.Name="UCOsc2Mnu";
            this.mnuContext.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
