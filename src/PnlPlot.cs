/*
 * A user-drawn plot surface that does its own buffered painting instead of relying on WinForms
 * double buffering. Init stores the draw method and style and takes the shared
 * BufferedGraphicsContext. It sets fResize so a buffer is due, and creates a 1 ms timer wired to
 * OnEventTimer. It also subscribes Update to the style's EventStyle, so style changes trigger a
 * refresh. Both constructors share Init.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public partial class PnlPlot : UserControl
	{
		// Fields
		public bool Persistence;
		public bool PersistenceDisable;
		public Timer tmrPlot;
		protected DrawMethod drawMethod;
		protected BufferedGraphicsContext context;
		protected BufferedGraphics gBuffer;
		protected bool fResize;
		protected OODrawStyle DrawStyle;
		protected double tickLastDraw;
		protected double tickUpdate;
		protected bool fClear;
		protected SolidBrush bClear;
		protected SimpleEvent pEventUpdate;
		protected EventHandler pEventTimer;

		// Methods
		public PnlPlot(DrawMethod drawMethod, OODrawStyle DrawStyle, [MarshalAs(UnmanagedType.U1)] bool Persistence)
		{
			this.Persistence = false;
			this.Init(drawMethod, DrawStyle);
		}

		public PnlPlot(DrawMethod drawMethod, OODrawStyle DrawStyle)
		{
			this.Persistence = false;
			this.Init(drawMethod, DrawStyle);
		}

		private void Init(DrawMethod drawMethod, OODrawStyle DrawStyle)
		{
			this.drawMethod = drawMethod;
			this.DrawStyle = DrawStyle;
			this.PersistenceDisable = false;
			this.context = BufferedGraphicsManager.Current;
			// Opaque white brush used for clearing.
			Color clear = Color.FromArgb(0xff, 0xff, 0xff, 0xff);
			this.bClear = new SolidBrush(clear);
			this.fResize = true;
			this.tmrPlot = new Timer();
			// Not started here. Forms timer ticks run on the UI thread.
			this.tmrPlot.Interval = 1;
			this.TabStop = true;
			base.SetStyle(ControlStyles.ResizeRedraw, false);
			// Opaque with built-in double buffering off, AllPaintingInWmPaint on, and the empty
			// OnPaintBackground: together these leave every pixel to the control's own drawing
			// through the context above.
			base.SetStyle(ControlStyles.Opaque, true);
			base.SetStyle(ControlStyles.UserPaint, true);
			base.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
			base.SetStyle(ControlStyles.DoubleBuffer, false);
			base.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			base.SetStyle(ControlStyles.Selectable, true);
			Size minimumSize = new Size(20, 20);
			base.MinimumSize = minimumSize;
			this.pEventTimer = new EventHandler(this.OnEventTimer);
			this.tmrPlot.Tick += this.pEventTimer;
			this.pEventUpdate = new SimpleEvent(this.Update);
			// The style keeps a reference to this control through this subscription until it is
			// removed.
			DrawStyle.EventStyle += this.pEventUpdate;
		}

		/// <summary>
		/// Left empty so the background is never erased before painting, which avoids flicker.
		/// Painting must therefore cover the whole client area.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
