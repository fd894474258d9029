/*
 * Panel whose ScrollToControl returns the current display location, so giving a child focus leaves
 * the scroll position unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;

namespace Instrumentation
{
	public class UCPnlNoAutoScroll : Panel
	{
		public UCPnlNoAutoScroll() {
		}
		protected override Point ScrollToControl(Control c) {
			Point p;
            Rectangle r = DisplayRectangle;
			p = r.Location;
			return p;
		}
	}
}
