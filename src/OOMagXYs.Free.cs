/*
 * Keeps the XY views of a window in sync with their close events and tears them all down.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation {
	public partial class OOMagXYs {
        /// <summary>
        /// A closed XY view leaves the list; the "XY Views" submenu goes with the last one.
        /// </summary>
        void DoEventClose(object o) {
            OOMagXY xy = o as OOMagXY;
            if (xy == null || !rgXYView.Contains(xy)) {
                return;
            }
            rgXYView.Remove(xy);
            // The close handler is removed before Dispose, so the disposed view no longer calls
            // back into this list.
            xy.EventClose -= new SimpleEventObject(DoEventClose);
            xy.Dispose();
            if (Count == 0 && mnuW != null) {
                if (mnuWindow != null) {
                    mnuWindow.DropDownItems.Remove(mnuW);
                }
                mnuW.Dispose();
                mnuW = null;
            }
        }

        void DisposeManaged() {
            // The loop ends only when Count reaches zero, so it relies on disabling a view
            // removing it from the list, as DoEventClose does.
            while (Count != 0) {
                this[0].Enable = false;
            }
            if (mnuW != null) {
                mnuW.Dispose();
                mnuW = null;
            }
            dockmanager = null;
        }
	}
}
