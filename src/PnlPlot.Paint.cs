using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class PnlPlot
	{
		/// <summary>
		/// Set by Update, cleared once the plot has been drawn into the buffer again.
		/// </summary>
		private bool fUpdate = true;

		/// <summary>
		/// Asks for a redraw. The timer collects the requests, so a burst of updates is drawn once.
		/// </summary>
		public new void Update()
		{
			this.fUpdate = true;
			this.tickUpdate = Environment.TickCount;
			if (this.tmrPlot != null && !this.tmrPlot.Enabled)
			{
				this.tmrPlot.Start();
			}
		}

		private void OnEventTimer(object sender, EventArgs e)
		{
			this.tmrPlot.Stop();
			base.Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.fResize = true;
			this.Update();
		}

		/// <summary>
		/// Draws through drawMethod into the buffer, then copies the buffer to the screen. Without
		/// persistence the buffer is cleared to the back colour first; with persistence the draw
		/// method covers the old picture itself. A paint with no pending update only copies the
		/// buffer again.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Size size = base.ClientSize;
			if (size.Width <= 0 || size.Height <= 0)
			{
				return;
			}
			if (this.fResize || this.gBuffer == null)
			{
				if (this.gBuffer != null)
				{
					this.gBuffer.Dispose();
					this.gBuffer = null;
				}
				this.context.MaximumBuffer = new Size(size.Width + 1, size.Height + 1);
				this.gBuffer = this.context.Allocate(e.Graphics, new Rectangle(0, 0, size.Width, size.Height));
				this.fResize = false;
				this.fClear = true;
				this.fUpdate = true;
			}
			if (this.fUpdate)
			{
				Graphics g = this.gBuffer.Graphics;
				if (this.fClear || !this.Persistence || this.PersistenceDisable)
				{
					this.bClear.Color = this.BackColor;
					g.FillRectangle(this.bClear, 0, 0, size.Width, size.Height);
					this.fClear = false;
				}
				// The buffer's graphics lives on between paints: a transform a draw method set
				// (the rulers move their origin) must not add up.
				g.ResetTransform();
				if (this.DrawStyle != null)
				{
					this.DrawStyle.Apply(g);
				}
				if (this.drawMethod != null)
				{
					this.drawMethod(g, size);
				}
				this.fUpdate = false;
				this.tickLastDraw = Environment.TickCount;
			}
			this.gBuffer.Render(e.Graphics);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.tmrPlot != null)
					{
						this.tmrPlot.Stop();
						this.tmrPlot.Tick -= this.pEventTimer;
						this.tmrPlot.Dispose();
						this.tmrPlot = null;
					}
					if (this.DrawStyle != null)
					{
						this.DrawStyle.EventStyle -= this.pEventUpdate;
					}
					if (this.gBuffer != null)
					{
						this.gBuffer.Dispose();
						this.gBuffer = null;
					}
					if (this.bClear != null)
					{
						this.bClear.Dispose();
						this.bClear = null;
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
