/*
 * Opens a modal save dialog whenever PwrMag raises its save event, stopping acquisition while the
 * dialog is up. The constructor builds one dialog and subscribes once.
 */
namespace Instrumentation {
	using System;
	using System.Windows.Forms;

	public partial class OOPwrSave : IDisposable {
		Form frmMain;
		OOPwrMag PwrMag;
		FrmPwrSave frm;

		public OOPwrSave (Form frmMain, OOPwrMag PwrMag) {
			this.frmMain = frmMain;
			this.PwrMag = PwrMag;

			frm = new FrmPwrSave (frmMain, PwrMag);

			PwrMag.EventSave += new SimpleEventObject (DoEventSave);
		}

		public void DoEventSave (object o) {

			if (PwrMag.Count == 0)
				return;

			// Remember the run state so it can be restored once the modal dialog closes.
			bool l = PwrMag.pAcq.Run.Checked;

			PwrMag.pAcq.Run.Checked = false;

			frm.Init ((OOPwrDock)o);

			frm.ShowDialog (frmMain);

			// Guarded so a cleared acquisition object doesn't throw.
			if (PwrMag != null && PwrMag.pAcq != null && PwrMag.pAcq.Run != null) {
				PwrMag.pAcq.Run.Checked = l;
			}

		}
		protected virtual void Dispose (bool disposing) {
			if (disposing) {ReleaseDialog();
			}
		}
		public void Dispose () {
			Dispose (true);
			GC.SuppressFinalize (this);
		}
	}
}
