/*
 * A TableLayoutPanel with double buffering turned on to cut redraw flicker.
 */
using System.Windows.Forms;

namespace Instrumentation
{
	public class TableLayoutPanel2 : TableLayoutPanel
	{
		public TableLayoutPanel2()
		{
			base.DoubleBuffered = true;
		}
	}
}
