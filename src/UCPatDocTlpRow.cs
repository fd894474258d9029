/*
 * Builds one table row of three parameter editors above a 1-pixel grid-colored line that spans all
 * three columns. When both a controller and a channel are given, one handler is subscribed to the
 * channels' show event and the channel's type event. Focus and clicks on every editor, plus
 * non-right clicks on the row, go to one focus handler. A row that throws during construction
 * disposes itself, and disposing unhooks the row before base disposal.
 */
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCPatDocTlpRow : TableLayoutPanel2
	{
		public OOPatChannel channel;
		public OOPatCtrl ctrl;
		public SimpleEvent pEventType;
		public OOCboTrack[] rgParam;
		public System.EventHandler pEventParamFocus;
		public System.Windows.Forms.Panel pnlGrid;

		/// <summary>
		/// With a null ctrl or channel, rgParam stays null and no events are hooked, yet
		/// OnEventType still runs at the end.
		/// </summary>
		public UCPatDocTlpRow(OOPatCtrl ctrl, OOPatChannel channel)
		{
			bool constructed = false;
			try
			{
				this.ctrl = ctrl;
				this.channel = channel;

				this.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.Margin = new System.Windows.Forms.Padding(0);
				this.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
				{
					base.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.None;
					// Row 0 takes all remaining height for the editors, while row 1 is a fixed
					// 1-pixel line holding pnlGrid.
					base.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100));
					base.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1));
				}
				this.AllowDrop = true;

				// Adds three 100-pixel columns, one per editor, raising ColumnCount alongside so
				// every style has a column.
				for (int i = 0; i < 3; i++)
				{
					base.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100));
					base.ColumnCount = base.ColumnCount + 1;
				}

				this.pnlGrid = new System.Windows.Forms.Panel();
				this.pnlGrid.BackColor = System.Drawing.SystemColors.AppWorkspace;
				this.pnlGrid.Dock = System.Windows.Forms.DockStyle.Fill;
				this.pnlGrid.Margin = new System.Windows.Forms.Padding(0);
				this.Controls.Add(this.pnlGrid, 0, 1);
				base.SetColumnSpan(this.pnlGrid, 3);

				// Kept in a field so the same delegate reference is available for later removal.
				pEventParamFocus = OnParamFocus;
				if ((ctrl != null) && (channel != null))
				{
					pEventType = OnEventType;
					ctrl.Channels.Show.EventShow += pEventType;
					channel.PatType.Event += pEventType;

					this.rgParam = new OOCboTrack[3];
					for (int i = 0; i < this.rgParam.Length; i++)
					{
						this.rgParam[i] = new OOCboTrack(null, ctrl.Channels.DrawStyle, new System.Windows.Forms.Padding(1, 0, 0, 0));
						this.Controls.Add(this.rgParam[i], i, 0);
						this.rgParam[i].Dock = System.Windows.Forms.DockStyle.Fill;

						this.rgParam[i].cbo.GotFocus += pEventParamFocus;
						this.rgParam[i].track.GotFocus += pEventParamFocus;

						this.rgParam[i].cbo.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
						this.rgParam[i].Panel1.Click += pEventParamFocus;
						this.rgParam[i].Panel2.Click += pEventParamFocus;
					}

				}
				OnEventType();
				constructed = true;
			}
			finally
			{
				// If anything above threw, constructed is still false, so the partly built control
				// is released before the exception propagates.
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			// Only a right-button MouseEventArgs skips the focus handler, while null arguments or
			// arguments not exactly of type MouseEventArgs reach it.
			if ((e == null) || (e.GetType() != typeof(System.Windows.Forms.MouseEventArgs)) ||
				(((System.Windows.Forms.MouseEventArgs)e).Button != System.Windows.Forms.MouseButtons.Right))
			{
				OnParamFocus(this, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Placed in a try so that base disposal still runs if unhooking throws.
					UnhookRow();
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
