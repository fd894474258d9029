/*
 * Defines the draggable thumb of UCSDIOSlider as a 17 × 34 panel that shows a background image on
 * a transparent back colour. Its mouse events are handled by the slider that creates it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class UCSDIOSliderSlider : Panel
	{
		private Container components;

        public UCSDIOSliderSlider()
		{
            bool fConstructed = false;

			try 
			{
				InitializeComponent();

				// Optimized double buffering, with all painting done in WM_PAINT, reduces flicker
				// while the thumb moves. The older DoubleBuffer style is turned off.
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				SetStyle(ControlStyles.DoubleBuffer, false);
				SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);

				fConstructed = true;
			}
			finally
			{
				if (! fConstructed)
				{
					base.Dispose(true);
				}
			}
		}

		void DisposeComponents()
		{
			if (components != null)
			{
				IDisposable disposable = components;

				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = null;
			componentResourceManager = new ComponentResourceManager(typeof(UCSDIOSliderSlider));

			SuspendLayout();

			BackColor = Color.Transparent;
			BackgroundImage = (Image)componentResourceManager.GetObject("$this.BackgroundImage");
			Name = "UCSDIOSliderSlider";
			Size = new Size(17, 34);
			ResumeLayout(false);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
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
