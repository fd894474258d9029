/*
 * Builds the analyzer's two-row control panel in a seven-column table. Run and Single buttons span
 * both rows, followed by label-and-combo pairs for time position and base, buffer and add-tab,
 * clock and scan, and trigger mode and source, plus a trigger button. Most children are built with
 * the channels' draw style. The panel subscribes to draw-style, status, configuration, page and
 * buffer-preset events, and calls OnDrawStyle and OnEventStatus once at the end of construction.
 * OnEventConfig sets the trigger button's text and whether it can be clicked, based on the
 * selected page and the trigger settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCAnaTrigger : TableLayoutPanel2
	{
		public OOCboLbl	cboAuto;

		OOAnaCtrl		ctrl;

		OOBtn		btnSingle;
		OOBtn		btnRun;
		OOMagicCboLbl		cboPosition;
		OOMagicCboLbl		cboBase;
		OOCboLbl		cboBuffer;
		OOBtn		btnAddTab;
		OOCboLbl		cboClock;
		OOCboLbl		cboScan;
		OOCboLbl		cboSource;
		Button		btnTrigger;
		SimpleEvent	pEventDrawStyle;

		public int rh;

		public UCAnaTrigger(OOAnaCtrl ctrl)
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
				ColumnCount = 7;
				for (int i = 0; i < ColumnCount; i++)
				{ ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20)); }
				RowCount = 2;
				RowStyles.Add(new RowStyle(SizeType.Percent, 50));
				RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			
				this.Size = new Size(800, 60);

				// single button
				btnSingle = new OOBtn(ctrl.Channels.DrawStyle, Utils.imgList["single24"], "Single", OnSingleClick);
				Controls.Add(btnSingle, 0, 0);
				// A row span of 2 lets the button fill both rows of its column.
				this.SetRowSpan(btnSingle, 2);

				// run button
				btnRun = new OOBtn(ctrl.Channels.DrawStyle, Utils.imgList["run24"], "Run", OnRunClick);
				Controls.Add(btnRun, 1, 0);
				this.SetRowSpan(btnRun, 2);

				btnRun.img2 = Utils.imgList["stop24"];
				btnRun.text2 = "Stop";
				btnRun.FlatStyle = FlatStyle.Standard;
				btnRun.ImageAlign = ContentAlignment.MiddleLeft;
				btnRun.TextAlign = ContentAlignment.MiddleCenter;

				btnSingle.FlatStyle = FlatStyle.Standard;
				btnSingle.ImageAlign = ContentAlignment.MiddleLeft;
				btnSingle.TextAlign = ContentAlignment.MiddleCenter;

				// time position and time base controls
				cboPosition = new OOMagicCboLbl(ctrl.Channels.TimePosition, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboPosition, 2, 0);
				cboBase = new OOMagicCboLbl(ctrl.Channels.TimeBase, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboBase, 2, 1);
				cboPosition.cboratio += 1;
				cboBase.cboratio += 1;

				// buffer control
				cboBuffer = new OOCboLbl(ctrl.Buffers, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboBuffer, 3, 0);
				btnAddTab = new OOBtn(ctrl.Channels.DrawStyle, Utils.imgList["addtab"], "Add Tab", OnAddTabClick);
				Controls.Add(btnAddTab, 3, 1);
				btnAddTab.Margin = new Padding(3, 0, 0, 0);

				// clock control
				cboClock = new OOCboLbl(ctrl.Trigger.Clock, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboClock, 4, 0);
				cboScan = new OOCboLbl(ctrl.Trigger.Scan, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboScan, 4, 1);

				// trigger control
				cboAuto = new OOCboLbl(ctrl.Trigger.Mode, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboAuto, 5, 0);
				cboSource = new OOCboLbl(ctrl.Trigger.Source, ctrl.Channels.DrawStyle, new Padding(3, 0, 0, 0));
				Controls.Add(cboSource, 5, 1);

				btnTrigger = new Button();
				// The trigger button is added without a cell, so the table places it in a free
				// cell; column 6 is the only column left open by the placements above.
				Controls.Add(btnTrigger);
				this.SetRowSpan(btnTrigger, 2);
				btnTrigger.Click += OnTriggerClick;
				btnTrigger.Margin = new Padding(3, 0, 0, 0);
				btnTrigger.Dock = DockStyle.Fill;

				Utils.Helper.Add(btnSingle, "ana.btn.single");
				Utils.Helper.Add(btnRun, "ana.btn.run");
				Utils.Helper.Add(btnAddTab, "ana.btn.addtab");
				Utils.Helper.Add(btnTrigger, "ana.btn.trigger");

				this.pEventDrawStyle = OnDrawStyle;
				ctrl.Channels.DrawStyle.EventStyle += this.pEventDrawStyle;

				ctrl.EventStatus += OnEventStatus;
				ctrl.EventConfig += OnEventConfig;
				ctrl.Pages.Event += OnEventPages;
				// Buffer preset changes go to the same handler as page changes.
				ctrl.Buffers.EventPreset += OnEventPages;

				// These calls set the look and the run state before any subscribed event has
				// fired.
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

		void OnEventConfig()
		{
			// The trigger can only be edited on page 0; on any other page the button reads plain
			// "Trigger" and is disabled.
			if (this.ctrl.Pages.Index == 0)
			{
				// The mode is checked before the source, so with mode index 2 and source index 1
				// the text names the mode rather than the source.
				if (this.ctrl.Trigger.Mode.Index == 2)
				{
					btnTrigger.Text = "Trigger Mode is None";
					btnTrigger.Enabled = false;
				}
				else if (this.ctrl.Trigger.Source.Index != 0)
				{
					btnTrigger.Text = "Trigger Source is not Analyzer";
					btnTrigger.Enabled = false;
				}
				else
				{
					// The button is enabled only with page 0, a mode index other than 2 and source
					// index 0, and it then shows the channels' trigger description.
					btnTrigger.Text = "Trigger: " + this.ctrl.Channels.TriggerText();
					btnTrigger.Enabled = true;
				}
			}
			else
			{
				btnTrigger.Text = "Trigger";
				btnTrigger.Enabled = false;
			}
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
