/*
 * Builds the pattern generator's one-row panel: a Run button followed by trigger source, wait,
 * run, repeat and mode controls, built with the channels' draw style. It subscribes to draw-style
 * and status events and keeps the delegates in fields so OnDispose can remove the same instances.
 * Both handlers are called once at the end of construction. OnDrawStyle sizes the panel from the
 * font, and OnEventStatus picks the Run button's face from the controller's running state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCPatTrigger : TableLayoutPanel2
	{
		OOPatCtrl	ctrl;

		OOBtn		btnRun;
		OOCboLbl		cboTriggerSource;
		OOMagicCboLbl		cboTriggerWait;
		OOMagicCboLbl		cboTriggerRun;
		OOMagicCboLbl		cboTriggerRepeat;
		OOCbo		cboTriggerMode;

		OOCboLbl		cboScaleMode;
		OOMagicCboLbl		cboScalePos;
		OOMagicCboLbl		cboScaleBase;

		SimpleEvent	pEventDrawStyle;
		SimpleEvent	pEventStatus;

		int rh;

		public UCPatTrigger(OOPatCtrl ctrl)
		{
			// fDone turns true only at the end; any exception before that disposes the partly
			// built panel in the finally block.
			bool fDone = false;
			try
			{
				this.ctrl = ctrl;
				this.Dock = DockStyle.Top;
				this.Padding = new Padding(3, 3, 0, 0);

				CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
				ColumnCount = 6;
				for (int i = 0; i < ColumnCount; i++)
				{ ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20)); }
				RowCount = 1;
				RowStyles.Add(new RowStyle(SizeType.Percent, 100));

				this.Size = new Size(800, 60);
			
				// run button
				btnRun = new OOBtn(ctrl.Channels.DrawStyle, Utils.imgList["run16"], "Run", OnRunClick);
				Controls.Add(btnRun, 0, 0);
				this.SetRowSpan(btnRun, 2);

				btnRun.img2 = Utils.imgList["stop16"];
				btnRun.text2 = "Stop";
				btnRun.FlatStyle = FlatStyle.Standard;
				btnRun.ImageAlign = ContentAlignment.MiddleLeft;
				btnRun.TextAlign = ContentAlignment.MiddleCenter;

				// trigger source combobox
				cboTriggerSource = new OOCboLbl(ctrl.Trigger.Source, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboTriggerSource, 1, 0);

				// trigger wait combobox
				cboTriggerWait = new OOMagicCboLbl(ctrl.Trigger.Wait, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboTriggerWait, 2, 0);

				// trigger run combobox
				cboTriggerRun = new OOMagicCboLbl(ctrl.Trigger.Run, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboTriggerRun, 3, 0);
				
				// trigger repeat combobox
				cboTriggerRepeat = new OOMagicCboLbl(ctrl.Trigger.Repeat, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboTriggerRepeat, 4, 0);

				// trigger mode combobox
				cboTriggerMode = new OOCbo(ctrl.Trigger.Mode, ctrl.Channels.DrawStyle, DockStyle.Fill, FlatStyle.Popup, new Padding(3, 0, 0, 0));
				Controls.Add(cboTriggerMode, 5, 0);

				cboTriggerRun.cboratio += 0.5f;
				cboTriggerRepeat.cboratio += 0.5f;

				Utils.Helper.Add(btnRun, "pat.btn.run");

				this.pEventDrawStyle = OnDrawStyle;
				ctrl.Channels.DrawStyle.EventStyle += this.pEventDrawStyle;
				this.pEventStatus = OnEventStatus;
				ctrl.EventStatus += this.pEventStatus;

				OnDrawStyle();
				OnEventStatus();
				fDone = true;
			}
			finally
			{
				if (!fDone)
					base.Dispose(true);
			}
		}

		// the rows follow the font: the labels above, the combo boxes below
		void OnDrawStyle()
		{
			System.Drawing.Font f = ctrl.Channels.DrawStyle.Font;
			// A null font leaves both the height and rh unchanged.
			if (f == null)
				return;
			rh = f.Height + 8;
			// With Padding.Vertical equal to 3 (top 3, bottom 0) and Utils.dpi at 96, a 15-pixel
			// font gives rh 23 and Height max(50, 49) = 50, while a 20-pixel font gives rh 28 and
			// Height 59.
			Height = System.Math.Max(Utils.dpi * 50 / 96, 2 * rh + Padding.Vertical);
			btnRun.Font = f;
		}

		// the button shows Stop while the generator runs
		void OnEventStatus()
		{
			btnRun.SetWhich(!ctrl.Running);
		}

		void OnRunClick(object o, System.EventArgs e)
		{
			ctrl.RunStop();
			// Refreshing here updates the button right after RunStop, whether or not EventStatus
			// fires during the call.
			OnEventStatus();
		}

		void OnDispose()
		{
			// ctrl is cleared at the end of this method, so a second Dispose skips the unhooking.
			if (ctrl == null)
				return;
			// Channels is checked because the draw-style handler is removed through it; the status
			// handler needs only ctrl.
			if (pEventDrawStyle != null && ctrl.Channels != null)
				ctrl.Channels.DrawStyle.EventStyle -= pEventDrawStyle;
			if (pEventStatus != null)
				ctrl.EventStatus -= pEventStatus;
			// Clearing the delegates and ctrl drops this panel's references to the controller
			// after unhooking.
			pEventDrawStyle = null;
			pEventStatus = null;
			ctrl = null;
		}

		/// <summary>
		/// OnDispose runs first, and the finally still reaches the base disposal if it throws.
		/// </summary>
		protected override void Dispose(bool d)
		{
			if (d)
			{
				try
				{
					OnDispose();
				}
				finally { base.Dispose(true); }
			}
			else
				base.Dispose(false);
		}
	}
}
