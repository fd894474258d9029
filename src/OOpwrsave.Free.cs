namespace Instrumentation {
	using System;

	public partial class OOPwrSave {
		/// <summary>
		/// Leaves the plots' save event and disposes the export dialog.
		/// </summary>
		void ReleaseDialog() {
			if (PwrMag != null) {
				PwrMag.EventSave -= new SimpleEventObject (DoEventSave);
				PwrMag = null;
			}
			if (frm != null) {
				frm.Dispose ();
				frm = null;
			}
		}
	}
}
