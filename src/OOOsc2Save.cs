/*
 * Holds the scope model, main form, views and magnifier objects that the save and export logic
 * works with, along with its dialogs, menu items and an export timer. The constructor stores these
 * four collaborators and hooks the timer's Tick to DoExportTmr, but sets no interval and does not
 * start the timer. Disposal follows the standard pattern, releasing the dialogs.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    public partial class OOOsc2Save : IDisposable
    {
        private OOScopeControl Model;
        private Form frmMain;
        private FrmOsc2Views Views;
        private OOMagMags MagMags;

        private FrmOsc2Save frmExport;
        private OpenFileDialog frmOpen;
        private SaveFileDialog frmSave;

        private SaveFileDialog frmSavePrj;

        public ToolStripMenuItem mnuToolAdvanced;
        public ToolStripMenuItem mnuViewStatus;
        public ToolStripMenuItem mnuToolChannels;
        public ToolStripMenuItem mnuToolView;
        public ToolStripMenuItem mnuHelpTips;

        public FrmOsc2Record frmRecord;

        /// <summary>
        /// Each tick runs DoExportTmr once the timer is started.
        /// </summary>
        public Timer tmrExport;
        public string szfExport;


        public OOOsc2Save(OOScopeControl Model,
                          Form frmMain,
                          OOMagMags MagMags,
                          FrmOsc2Views Views)
        {
            this.Model = Model;
            this.frmMain = frmMain;
            this.Views = Views;
            this.MagMags = MagMags;


            this.tmrExport = new Timer();
            this.tmrExport.Tick += new EventHandler(this.DoExportTmr);

        }

        /// <summary>
        /// Both save dialogs pass their CancelEventArgs to one shared helper, which can therefore
        /// cancel the close.
        /// </summary>
        private void frmSave_FileOk(object sender, CancelEventArgs e)
        {
            Utils.dlgSaveFileOk(sender, e);
        }

        private void frmSavePrj_FileOk(object sender, CancelEventArgs e)
        {
            Utils.dlgSaveFileOk(sender, e);
        }

        /// <summary>
        /// Nothing is released when disposing is false.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseDialogs();
                return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already cleaned up, so finalization is unnecessary.
            GC.SuppressFinalize(this);
        }

    }
}
