/*
 * Implements a momentary push button. Its output value is pressed while the left mouse button,
 * Space or Enter is held, and it is released only once none of them are. The flags m_fMousePush,
 * m_fKeyPushSpace and m_fKeyPushEnter record which inputs are down, and each release handler
 * checks the other two before calling SetOValue(false, true). SetOValue swaps the pressed and
 * unpressed image and raises EventOValueChanged with 1 or 0, only on an actual change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class UCSDIOPushButton : UserControl
	{
		private SimpleEventObjectLong m_pSimpleEventOValueChanged;

		private SimpleEventLong m_pSimpleEventCurrentControl;

		private UCSDIOBitCtrl m_pUCSDIOBitCtrl;

		private bool m_fOValue;

		private bool m_fMousePush;

		private bool m_fKeyPushSpace;

		private bool m_fKeyPushEnter;

		private ImageList imageList1;

		private IContainer components;

		public event SimpleEventObjectLong EventOValueChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Synchronized accessors lock on the instance, so concurrent subscribes and
				// unsubscribes can't overwrite each other's result.
				m_pSimpleEventOValueChanged = (SimpleEventObjectLong)Delegate.Combine(m_pSimpleEventOValueChanged, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_pSimpleEventOValueChanged = (SimpleEventObjectLong)Delegate.Remove(m_pSimpleEventOValueChanged, value);
			}
		}

		protected void raise_EventOValueChanged(object value0, int value1) 
		{
			SimpleEventObjectLong pSimpleEventOValueChanged = null;
			// Copying the field to a local before the null test means a handler removed in between
			// can't turn the call into a null call.
			pSimpleEventOValueChanged = m_pSimpleEventOValueChanged;

			if (pSimpleEventOValueChanged != null)
			{
				pSimpleEventOValueChanged(value0,value1);
			}
		}

		public event SimpleEventLong EventCurrentControl
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_pSimpleEventCurrentControl = (SimpleEventLong)Delegate.Combine(m_pSimpleEventCurrentControl, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_pSimpleEventCurrentControl = (SimpleEventLong)Delegate.Remove(m_pSimpleEventCurrentControl, value);
			}
		}

		protected void raise_EventCurrentControl(int value0) 
		{
			SimpleEventLong pSimpleEventCurrentControl = null;
			pSimpleEventCurrentControl = m_pSimpleEventCurrentControl;

			if (pSimpleEventCurrentControl != null)
			{
				pSimpleEventCurrentControl(value0);
			}
		}

		public void SetOValue([MarshalAs(UnmanagedType.U1)] bool fOValue, [MarshalAs(UnmanagedType.U1)] bool fApplyToControl)
		{
			if (m_fOValue != fOValue)
			{
				m_fOValue = fOValue;
                int lValue;

				// With fApplyToControl false, the value changes and the event is raised, but the
				// image is left as it is.
				if (fApplyToControl)
				{
                    int lImage;

					if (m_fOValue)
					{
                        lImage = 1;
					}
					else
					{
                        lImage = 0;
					}
					BackgroundImage = imageList1.Images[lImage];
				}

				if (m_fOValue)
				{
					lValue = 1;
				}
				else
				{
					lValue = 0;
				}
				raise_EventOValueChanged(this, lValue);
			}
		}

		public UCSDIOPushButton(UCSDIOBitCtrl pUCSDIOBitCtrl)
		{
            bool fConstructed = false;

			try 
			{
				m_pUCSDIOBitCtrl = pUCSDIOBitCtrl;
				InitializeComponent();

				// Starting from true forces the following SetOValue(false, true) through its
				// change check, so the unpressed image is set.
				m_fOValue = true;
				m_fMousePush = false;
				m_fKeyPushSpace = false;
				m_fKeyPushEnter = false;
				SetOValue(false, true);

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
			componentResourceManager = new ComponentResourceManager(typeof(UCSDIOPushButton));
			imageList1 = new ImageList(components);

			SuspendLayout();
			imageList1.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imageList1.ImageStream");

			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "DIGITAL-Button-unpressed-B.jpg");

			imageList1.Images.SetKeyName(1, "DIGITAL-Button-pressed-B.jpg");
			AutoScaleMode = AutoScaleMode.None;
			DoubleBuffered = true;
			Margin = new Padding(0);
			Name = "UCSDIOPushButton";
			Size = new Size(43, 43);

			KeyUp+=new KeyEventHandler(UCSDIOPushButton_KeyUp);
			MouseDown+=new MouseEventHandler(UCSDIOPushButton_MouseDown);
			MouseUp+=new MouseEventHandler(UCSDIOPushButton_MouseUp);
			KeyDown+=new KeyEventHandler(UCSDIOPushButton_KeyDown);
			ResumeLayout(false);
		}

		void UCSDIOPushButton_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				if (! m_fOValue)
				{
					SetOValue(true, true);
				}
				// The owning bit control is notified on every left press, even if a key already
				// holds the button down.
				m_pUCSDIOBitCtrl.RaiseEventCurrentBitChanged();
				m_fMousePush = true;
			}
		}

		void UCSDIOPushButton_MouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// Example: hold Space, then press and release the mouse. MouseUp sees
				// m_fKeyPushSpace set and leaves the button pressed until Space is released.
				if (m_fOValue && m_fMousePush && (! m_fKeyPushSpace) && (! m_fKeyPushEnter))
				{
					SetOValue(false, true);
				}
				m_fMousePush = false;
			}
		}

		void UCSDIOPushButton_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space)
			{
				m_fKeyPushSpace = true;
				if (! m_fOValue)
				{
					SetOValue(true, true);
				}
			}
			// Space and Enter are tracked separately, so either key alone keeps the button down.
			if (e.KeyCode == Keys.Return)
			{
				m_fKeyPushEnter = true;
				if (! m_fOValue)
				{
					SetOValue(true, true);
				}
			}
		}

		void UCSDIOPushButton_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space)
			{
				m_fKeyPushSpace = false;
				// Releasing a key lifts the button only when neither the mouse nor the other key
				// still holds it.
				if (m_fOValue && (! m_fMousePush) && (! m_fKeyPushEnter))
				{
					SetOValue(false, true);
				}
			}
			if (e.KeyCode == Keys.Return)
			{
				m_fKeyPushEnter = false;
				if (m_fOValue && (! m_fMousePush) && (! m_fKeyPushSpace))
				{
					SetOValue(false, true);
				}
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The components container, which owns the image list, is disposed first. The
					// finally makes sure the base control is disposed even if that throws.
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
