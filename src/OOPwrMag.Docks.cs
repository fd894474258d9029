using System;
using System.Windows.Forms;

namespace Instrumentation {
	/// <summary>
	/// Removing the plot docks: one closed by the user, or all of them.
	/// </summary>
	public partial class OOPwrMag {

		/// <summary>
		/// Closes every plot dock.
		/// </summary>
		public void Clear() {
			while(Count > 0)
				this[Count - 1].Dispose();
		}

		/// <summary>
		/// A dock went (closed or disposed): it leaves the list and the Window menu.
		/// </summary>
		void OnDockClose(object o, EventArgs e) {
			OOPwrDock dock = o as OOPwrDock;
			if(dock == null)
				return;
			dock.Disposed -= OnDockClose;
			dock.EventSave -= pEventSave;
			rgDock.Remove(dock);
			if(mnuWindow != null && dock.mnuW != null)
				mnuWindow.DropDownItems.Remove(dock.mnuW);
			if(EventClose != null)
				EventClose(dock);
		}

		void DisposeManaged() {
			Clear();
		}
	}
}
