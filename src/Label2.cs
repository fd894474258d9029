/*
 * A Label that turns on double buffering to cut flicker during frequent redraws.
 */
using System.Windows.Forms;

namespace Instrumentation
{
	public class Label2 : Label
	{
		public Label2()
		{
			base.DoubleBuffered = true;
		}
	}
}
