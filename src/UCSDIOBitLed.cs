/*
 * Shows one bit as an LED. SetIValue swaps the background between the unlit image (index 0) and
 * the lit image (index 1), but only when the value changes. A mouse press on the LED is passed on
 * to the owning UCSDIOBitCtrl through RaiseEventCurrentBitChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class UCSDIOBitLed : UserControl
	{
		private bool m_fIValue;

		private UCSDIOBitCtrl m_pUCSDIOBitCtrl;

		private ImageList imageList1;

		private IContainer components;

		public void SetIValue([MarshalAs(UnmanagedType.U1)] bool fIValue)
		{
			if (fIValue != m_fIValue)
			{
				m_fIValue = fIValue;
                int lImage;

				if (m_fIValue)
				{
                    lImage = 1;
				}
				else
				{
                    lImage = 0;
				}
				BackgroundImage = imageList1.Images[lImage];
			}
		}

		public UCSDIOBitLed(UCSDIOBitCtrl pUCSDIOBitCtrl)
		{
            bool fConstructed = false;

			try
			{
				m_pUCSDIOBitCtrl = pUCSDIOBitCtrl;
				InitializeComponent();

				// Starting from true makes the following SetIValue(false) take the change branch,
				// so the unlit image is loaded at construction.
				m_fIValue = true;
				SetIValue(false);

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

			components = new Container();
			componentResourceManager = new ComponentResourceManager(typeof(UCSDIOBitLed));
			imageList1 = new ImageList(components);

			SuspendLayout();
			imageList1.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imageList1.ImageStream");

			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "DIGITAL-LED unlitB.jpg");

			imageList1.Images.SetKeyName(1, "DIGITAL-LED litB.jpg");
			AutoScaleMode = AutoScaleMode.None;
			DoubleBuffered = true;
			Name = "UCSDIOBitLed";
			Size = new Size(26, 26);

			MouseDown+=new MouseEventHandler(UCSDIOBitLed_MouseDown);
			ResumeLayout(false);
		}

		void UCSDIOBitLed_MouseDown(object sender, MouseEventArgs e)
		{
			// Any mouse button gets here, because the button is not checked.
			m_pUCSDIOBitCtrl.RaiseEventCurrentBitChanged();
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
