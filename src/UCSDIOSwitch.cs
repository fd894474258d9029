/*
 * Implements a vertical three-position switch whose output is 1, Z (stored as 2) or 0. The control
 * type chooses which of these values are allowed and which background image is shown. Every change
 * goes through SetOValue, whether it comes from a click, a thumb drag, the arrow keys or the keys
 * 0, 1 and Z. SetOValue rejects disallowed or unchanged values, moves the thumb and raises
 * EventOValueChanged. RgSlots and LSlotY spread the allowed values evenly down the control, and
 * LValueAt maps a y position back to the nearest of them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCSDIOSwitch : UserControl
	{
		private SimpleEventObjectLong m_pSimpleEventOValueChanged;

		private int m_lCtrlType;

		private bool m_fDragSlider;

		private ValueType m_pDragRectMinSize;

		private int m_lDragValue;

		private UCSDIOBitCtrl m_pUCSDIOBitCtrl;

		private ImageList imageList1;

		private Panel panelSlider;

		private int m_lOValue;

		private IContainer components;

		public event SimpleEventObjectLong EventOValueChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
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
			pSimpleEventOValueChanged = m_pSimpleEventOValueChanged;

			if (pSimpleEventOValueChanged != null)
			{
				pSimpleEventOValueChanged(value0,value1);
			}
		}

		public void SetOValue(int lOValue)
		{
			if (m_lOValue != lOValue)
			{
				if (FAllowedValue(lOValue))
				{
					m_lOValue = lOValue;
					SetSliderPosition(m_lOValue);
					raise_EventOValueChanged(this, m_lOValue);
				}
			}
		}

		public UCSDIOSwitch(UCSDIOBitCtrl pUCSDIOBitCtrl, int lCtrlType)
		{
            bool fConstructed = false;

			try 
			{
				m_lCtrlType = lCtrlType;
				m_pUCSDIOBitCtrl = pUCSDIOBitCtrl;
				m_fDragSlider = false;
				m_pDragRectMinSize = null;
				InitializeComponent();

                int lIndex;
				int lInitialValue = 0;
				lIndex = m_lCtrlType;
				// Types 2 to 5 select images 0 to 3. Any other type keeps the default background
				// and allows all three values.
				lIndex = lIndex - 2;

				switch (lIndex)
				{
					case 0:
						BackgroundImage = imageList1.Images[0];
						break;

					case 1:
						BackgroundImage = imageList1.Images[1];
						break;

					case 2:
						BackgroundImage = imageList1.Images[2];
						break;

					case 3:
						BackgroundImage = imageList1.Images[3];
                        // Type 5 does not allow 0, so it starts at Z instead.
                        lInitialValue = 2;
						break;
				}
                // −1 matches no value, so the initial SetOValue passes the change check and places
                // the thumb.
                m_lOValue = -1;
                SetOValue(lInitialValue);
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

		[return: MarshalAs(UnmanagedType.U1)]
		bool FAllowedValue(int lValue)
		{
			bool fAllowed = true;

			// Type 3 forbids Z, type 4 forbids 1 and type 5 forbids 0. Every other type accepts
			// all three values.
			switch (m_lCtrlType)
			{
				case 3:
					if (lValue == 2)
					{
						fAllowed = false;
					}
					break;

				case 4:
					if (lValue == 1)
					{
						fAllowed = false;
					}
					break;

				case 5:
					if (lValue == 0)
					{
						fAllowed = false;
					}
					break;
			}
            bool fResult = fAllowed;
            
			return fResult;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessCmdKey(ref Message msg, Keys k)
		{
			bool fHandled = false;

			if (k == Keys.Up)
			{
				int lNewValue, lUpperLimit;

				fHandled = true;
				lUpperLimit = FAllowedValue(1) ? 1 : 2;

				if (m_lOValue != lUpperLimit)
				{
					// Up steps 0 to Z to 1 via (v + 2) mod 3, and takes one more step when it
					// lands on a forbidden value. Example: type 3 at 0 first gives 2, which is
					// forbidden, and then 1.
					lNewValue = (m_lOValue + 3 - 1) % 3;
					if (lNewValue != (FAllowedValue(0) ? 0 : 2))
					{
						if (FAllowedValue(lNewValue))
						{
							SetOValue(lNewValue);
						}
						else
						{
							lNewValue = (lNewValue + 3 - 1) % 3;
							if (FAllowedValue(lNewValue))
							{
								SetOValue(lNewValue);
							}
						}
					}
				}
			}

			if (k == Keys.Down)
			{
				int lNewValue, lLowerLimit;

				fHandled = true;
				lLowerLimit = FAllowedValue(0) ? 0 : 2;

				if (m_lOValue != lLowerLimit)
				{
					// Down steps the other way, 1 to Z to 0, via (v + 1) mod 3. Example: type 5 at
					// 1 gives 2, which is allowed, so the switch goes to Z.
					lNewValue = (m_lOValue + 1) % 3;
					if (lNewValue != (FAllowedValue(1) ? 1 : 2))
					{
						if (FAllowedValue(lNewValue))
						{
							SetOValue(lNewValue);
						}
						else
						{
							lNewValue = (lNewValue + 1) % 3;
							if (FAllowedValue(lNewValue))
							{
								SetOValue(lNewValue);
							}
						}
					}
				}
			}

			// The direct keys leave fHandled false, so the key still goes on to the base handling.
			if (k == Keys.D0)
			{
				if (FAllowedValue(0))
				{
					SetOValue(0);
				}
			}
			if (k == Keys.D1)
			{
				if (FAllowedValue(1))
				{
					SetOValue(1);
				}
			}
			if (k == Keys.Z)
			{
				if (FAllowedValue(2))
				{
					SetOValue(2);
				}
			}
            
			return fHandled || base.ProcessCmdKey(ref msg, k);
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
			componentResourceManager = new ComponentResourceManager(typeof(UCSDIOSwitch));
			imageList1 = new ImageList(components);
			panelSlider = new Panel();

			SuspendLayout();
			imageList1.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imageList1.ImageStream");

			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "DIGITAL-Switch Background-1Z0-B.jpg");

			imageList1.Images.SetKeyName(1, "DIGITAL-Switch Background-10-B.jpg");

			imageList1.Images.SetKeyName(2, "DIGITAL-Switch Background-Z0-B.jpg");

			imageList1.Images.SetKeyName(3, "DIGITAL-Switch Background-1Z-B.jpg");
			panelSlider.BackgroundImage = (Image)componentResourceManager.GetObject("panelSlider.BackgroundImage");
			panelSlider.Location = new Point(5, 20);
			panelSlider.Name = "panelSlider";
			panelSlider.Size = new Size(18, 14);
			panelSlider.TabIndex = 0;

			panelSlider.MouseMove+=new MouseEventHandler(PanelSlider_MouseMove);
			panelSlider.MouseDown+=new MouseEventHandler(PanelSlider_MouseDown);
			panelSlider.MouseUp+=new MouseEventHandler(PanelSlider_MouseUp);
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.Transparent;
			BackgroundImage = (Image)componentResourceManager.GetObject("$this.BackgroundImage");
			Controls.Add(panelSlider);
			DoubleBuffered = true;
			Name = "UCSDIOSwitch";
			Size = new Size(42, 52);

			MouseDown+=new MouseEventHandler(UCSDIOSwitch_MouseDown);
			ResumeLayout(false);
		}

		// the allowed values from top to bottom: 1, Z (2), 0
		int[] RgSlots()
		{
			int[] rg = { 1, 2, 0 };
			return Array.FindAll(rg, FAllowedValue);
		}

		int LSlotY(int i, int c)
		{
			int yMax = Height - panelSlider.Height - 4;
			// Fewer than two slots puts the thumb at the top and avoids dividing by zero. At
			// height 52, three slots get y 5, 19 and 34 (5 + 29 / 2 in integer division gives 19).
			return c < 2 ? 5 : 5 + i * (yMax - 5) / (c - 1);
		}

		void SetSliderPosition(int lOValue)
		{
			int[] rg = RgSlots();
			int i = Array.IndexOf(rg, lOValue);
			// A value with no slot leaves the thumb where it is.
			if (i >= 0)
				panelSlider.Top = LSlotY(i, rg.Length);
		}

		// the value whose slot is nearest to y (the middle of the thumb)
		int LValueAt(int y)
		{
			int[] rg = RgSlots();
			int iBest = 0;
			// With slots at 5, 19 and 34, the thumb middles are 12, 26 and 41, so y 30 picks the
			// middle slot. Ties keep the upper slot because the test is strict.
			for (int i = 1; i < rg.Length; i++)
				if (Math.Abs(LSlotY(i, rg.Length) + panelSlider.Height / 2 - y) < Math.Abs(LSlotY(iBest, rg.Length) + panelSlider.Height / 2 - y))
					iBest = i;
			return rg[iBest];
		}

		void UCSDIOSwitch_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				SetOValue(LValueAt(e.Y));
				Focus();
			}
		}

		void PanelSlider_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				m_fDragSlider = true;
				m_lDragValue = m_lOValue;
				Focus();
			}
		}

		void PanelSlider_MouseMove(object sender, MouseEventArgs e)
		{
			// e.Y is relative to the thumb, so adding its Top gives a position in the switch's own
			// coordinates.
			if (m_fDragSlider)
				SetOValue(LValueAt(panelSlider.Top + e.Y));
		}

		void PanelSlider_MouseUp(object sender, MouseEventArgs e)
		{
			m_fDragSlider = false;
			m_pDragRectMinSize = null;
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
