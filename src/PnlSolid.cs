/*
 * A panel that only fills itself with its BackColor, using optimized double buffering and allowing
 * a transparent BackColor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	public class PnlSolid : Panel
	{
		public PnlSolid()
		{
			base.SetStyle(ControlStyles.ResizeRedraw, false);
			base.SetStyle(ControlStyles.Opaque, false);
			base.SetStyle(ControlStyles.UserPaint, true);
			base.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			base.SetStyle(ControlStyles.DoubleBuffer, false);
			base.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			base.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>
		/// Clears the whole surface and does not call base.OnPaint, so Paint event handlers are
		/// never raised.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Color backColor = base.BackColor;
			e.Graphics.Clear(backColor);
		}
	}
}
