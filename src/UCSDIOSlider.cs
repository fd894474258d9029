/*
 * Draws a horizontal slider for values 0 to 255 over a track image. The output value can be set by
 * dragging the thumb (UCSDIOSliderSlider), clicking the track or the red progress bar, or pressing
 * Left and Right. Every path goes through SetOValue, which range-checks, moves the thumb and
 * raises EventOValueChanged. A separate input value, set by SetIValue, only stretches the progress
 * panel. LValue2X and LX2Value convert between values and pixels using the fixed track ends at X
 * 13 and X 388.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCSDIOSlider : UserControl
	{
		private UCSDIOSliderSlider m_pUCSDIOSliderSlider;

		private SimpleEventObjectLong m_pSimpleEventOValueChanged;

		private bool m_fSlider;

		private bool m_fDragSlider;

		private bool m_fPlotSliderNeeded;

		private ValueType m_pDragRectMinSize;

		private Point m_CurrsorOffset;

		private Panel panelProgress;

		private int m_lOValue;

		private int m_lIValue;

		private Point m_Point0;

		private Point m_Point255;

		/// <summary>
		/// Horizontal distance from the thumb's left edge to its middle, used to centre the thumb
		/// on a value's x position.
		/// </summary>
		private int m_lSliderPanelMiddlePoint;

		private double m_dXPerValue;

		private double m_dValuePerX;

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
				// Values outside 0..255 are ignored silently, as is setting the current value
				// again. In both cases no event is raised.
				if ((lOValue >= 0) && (lOValue < 256))
				{
					m_lOValue = lOValue;
					SetSliderPosition(m_lOValue);
					raise_EventOValueChanged(this, m_lOValue);
				}
			}
		}

		public int LOValue()
		{
			int lValue = m_lOValue;

			return lValue;
		}

		void SetSliderPosition(int lOValue)
		{
			if (m_pUCSDIOSliderSlider != null)
			{
				// Example: value 100 gives ceil(13 + 100 × 375 / 255) = ceil(160.06) = 161, so the
				// thumb's left edge goes to 161 − 7 = 154.
				int lX = LValue2X(lOValue);
				lX = lX - m_lSliderPanelMiddlePoint;
				Point ptLocation = new Point(lX, m_Point0.Y);

				m_pUCSDIOSliderSlider.Location = ptLocation;
				m_pUCSDIOSliderSlider.BringToFront();
			}
		}

		public void SetIValue(int lIValue)
		{
			m_lIValue = lIValue;
			SetProgressPosition(lIValue);
		}

		public int LIValue()
		{
			int lValue = m_lIValue;

			return lValue;
		}

		void SetProgressPosition(int lIValue)
		{
			int lX = LValue2X(lIValue);
			Point ptProgress = panelProgress.Location;

			// The bar starts at X 13 and ends at the value's x. Value 0 gives width 0, and value
			// 100 gives 161 − 13 = 148.
			panelProgress.Width = lX - ptProgress.X;
			if (m_pUCSDIOSliderSlider != null)
			{
				m_pUCSDIOSliderSlider.BringToFront();
			}
		}

		int LValue2X(int lOValue)
		{
            int lResult;
			double dOffset = lOValue * m_dXPerValue;

			int lX = (int)Math.Ceiling(m_Point0.X + dOffset);

			lResult = lX;
			
			return lResult;
		}

		int LX2Value(int lX)
		{
            int lResult;
			double dValue = (lX - m_Point0.X) * m_dValuePerX;

			// Convert.ToInt32 rounds to the nearest integer. For example, x 200 gives (200 − 13) ×
			// 0.68 = 127.16, so 127.
			int lValue = Convert.ToInt32(dValue);
			
			lResult = lValue;

			return lResult;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessCmdKey(ref Message msg, Keys k)
		{
			bool fHandled = false;

			// Arrow keys are consumed even at the ends, where a step past 0 or 255 is simply
			// skipped.
			if (k == Keys.Right)
			{
				fHandled = true;

				int lNext = m_lOValue + 1;
				if (lNext != 256)
				{
					SetOValue(lNext);
				}
			}
			if (k == Keys.Left)
			{
				fHandled = true;

				int lPrevious = m_lOValue - 1;
				if (lPrevious != (- 1))
				{
					SetOValue(lPrevious);
				}
			}
            bool fResult = fHandled || base.ProcessCmdKey(ref msg, k);
            
			return fResult;
		}

		public UCSDIOSlider([MarshalAs(UnmanagedType.U1)] bool fSlider)
		{
            bool fConstructed = false;

			try 
			{
				m_fSlider = fSlider;
				m_fDragSlider = false;
				m_pDragRectMinSize = null;
				m_fPlotSliderNeeded = false;
				InitializeComponent();

				if (m_fSlider)
				{
					m_pUCSDIOSliderSlider = new UCSDIOSliderSlider();
					m_pUCSDIOSliderSlider.MouseMove+=new MouseEventHandler(PanelSlider_MouseMove);
					m_pUCSDIOSliderSlider.MouseDown+=new MouseEventHandler(PanelSlider_MouseDown);
					m_pUCSDIOSliderSlider.MouseUp+=new MouseEventHandler(PanelSlider_MouseUp);

					Controls.Add(m_pUCSDIOSliderSlider);
				}
				else
				{
					m_pUCSDIOSliderSlider = null;
				}
				// The track runs from X 13 to X 388, so 255 steps span 375 pixels. One step is
				// about 1.47 px, and one pixel is 0.68 of a step.
				m_lSliderPanelMiddlePoint = 7;
				m_Point0 = new Point(13, 1);
				m_Point255 = new Point(388, 1);
				m_dXPerValue = ((double)m_Point255.X - (double)m_Point0.X) / 255.0;
				m_dValuePerX = 255.0 / ((double)m_Point255.X - (double)m_Point0.X);

				// −1 lies outside the range, so the first SetOValue with any valid value passes
				// the change check and places the thumb.
				m_lOValue = -1;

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
			componentResourceManager = new ComponentResourceManager(typeof(UCSDIOSlider));
			panelProgress = new Panel();

			SuspendLayout();
			panelProgress.BackColor = Color.FromArgb(235, 29, 36);
			panelProgress.Location = new Point(13, 17);
			panelProgress.Name = "panelProgress";
			panelProgress.Size = new Size(1, 5);
			panelProgress.TabIndex = 1;

			panelProgress.MouseDown+=new MouseEventHandler(PanelProgress_MouseDown);
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.Transparent;
			BackgroundImage = (Image)componentResourceManager.GetObject("$this.BackgroundImage");
			Controls.Add(panelProgress);
			DoubleBuffered = true;
			Name = "UCSDIOSlider";
			Size = new Size(405, 60);

			MouseDown+=new MouseEventHandler(UCSDIOSlider_MouseDown);
			ResumeLayout(false);
		}

		// a press on the thumb starts a drag; the thumb keeps the point where it was taken
		void PanelSlider_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				m_fDragSlider = true;
				m_CurrsorOffset = e.Location;
				// Taking focus lets later arrow keys reach ProcessCmdKey.
				Focus();
			}
		}

		// while dragging, the thumb's middle sets the value, held to the track
		void PanelSlider_MouseMove(object sender, MouseEventArgs e)
		{
			if (m_fDragSlider && m_pUCSDIOSliderSlider != null)
			{
				// e.X is relative to the thumb, so Left + e.X − offset is the thumb's new left
				// edge. Example: with Left 195, grabbed at 5 and now at 15, this gives 195 + 15 −
				// 5 + 7 = 212, which is value 135.
				int lX = m_pUCSDIOSliderSlider.Left + e.X - m_CurrsorOffset.X + m_lSliderPanelMiddlePoint;
				lX = Math.Max(m_Point0.X, Math.Min(m_Point255.X, lX));
				int lValue = LX2Value(lX);
				if (lValue != (- 1))
				{
					SetOValue(lValue);
				}
			}
		}

		void PanelSlider_MouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				m_fDragSlider = false;
				m_pDragRectMinSize = null;
			}
		}

		void UCSDIOSlider_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// Only a control built with a thumb reacts to track clicks. The click is clamped
				// to the track ends before conversion.
				if (m_pUCSDIOSliderSlider != null)
				{
                    int lX, lValue, lXPosMax;
					int lXPosMin = m_Point0.X;
					lXPosMax = m_Point255.X;

					lX = e.X;
					if (lX < lXPosMin)
					{
						lX = lXPosMin;
					}
					if (lX > lXPosMax)
					{
						lX = lXPosMax;
					}
					lValue = LX2Value(lX);
					if (lValue != (- 1))
					{
						SetOValue(lValue);
					}
					Focus();
				}
			}
		}

		void PanelProgress_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// The bar lies over the track, so its click is mapped through screen coordinates
				// into this control's coordinates and then handled like a track click.
				Point ptScreen = panelProgress.PointToScreen(e.Location);
				Point ptClient = PointToClient(ptScreen);

				UCSDIOSlider_MouseDown(this, new MouseEventArgs(e.Button, e.Clicks, ptClient.X, ptClient.Y, e.Delta));
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Disposes the components container only if one has been assigned, and then the
				// base control in the finally.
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
