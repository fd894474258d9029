/*
 * Hosts one channel's UCAwg panel in a dockable window whose base key ends in the channel index.
 * The constructor titles it, builds a Window menu item that brings the panel forward, and adds the
 * UCAwg's split container. Dispose with disposing set removes and disposes that menu item and the
 * UCAwg before the base class disposes.
 */
using System.Windows.Forms;
using System;
namespace Instrumentation
{
    public partial class OOAwgDock : UCDock2
    {
        //UI Components
        public UCAwg ucawg;

        //Menu
        public ToolStripMenuItem mnuW;

        protected OOAwgControl AwgControl;

        
        public OOAwgDock(OOAwgControl AwgControl) : base("awg.plot.channel." + AwgControl.Channel)
        {
            try
            {
                // The channel index is zero-based, so channel 0 shows as "Channel 1".
                this.Title = "Channel " + (AwgControl.Channel + 1) + " (" + AwgControl.szPin + ")";
                this.Text = this.Title;
                this.mnuW = new ToolStripMenuItem(this.Title, null, OnMenuClick);

                this.AwgControl = AwgControl;

                //UCAwg
                Utils.Helper.frmHelp = (Form)AwgControl.frmAwgs;
                // Utils.Helper.frmHelp points at the channel's form only while UCAwg is built,
                // then goes back to null.
                this.ucawg = new UCAwg(AwgControl);
                Utils.Helper.frmHelp = null;
                base.Controls.Add(this.ucawg.splMain);
			} catch (Exception)
            {
                // Disposing the partly built dock lets Cleanup release whatever fields were
                // already set before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// The channel's Window menu item brings its panel forward.
        /// </summary>
        private void OnMenuClick(object o, EventArgs e)
        {
            DoFocus();
        }

        /// <summary>
        /// Takes the menu item out of its menu and disposes it and the channel panel.
        /// </summary>
        private void Cleanup()
        {
            if (mnuW != null)
            {
                // Owner is null when the item was never added to a menu.
                if (mnuW.Owner != null)
                    mnuW.Owner.Items.Remove(mnuW);
                mnuW.Dispose();
                mnuW = null;
            }
            if (ucawg != null)
            {
                ucawg.Dispose();
                ucawg = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The finally still disposes the base if Cleanup throws, and the return keeps the base
            // from being disposed twice.
            if (disposing) { try { Cleanup(); } finally { base.Dispose(true); } return; }
            base.Dispose(disposing);
        }
    }
}
