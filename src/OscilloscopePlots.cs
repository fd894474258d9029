/*
 * Defines four dockable panels for an oscilloscope view, all built on OODock1: a digital-events
 * panel hosting a UCAnaEvents control, a cursor table, a current-levels table, and an audio panel
 * hosting UCOsc2Audio. Each constructor builds its child controls inside try/finally and disposes
 * the base when an exception escapes before the last step. The cursor table keeps one row per
 * channel above two fixed rows, Time and 1/T, and follows the channel list's add and remove
 * events. The current-levels table reads statistics through the control's Sts pointer and
 * refreshes on its status and state events. Double-clicking a header cell collapses or restores
 * that row or column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
	public partial class OOPlotDigEvents : OODock1
	{
		public UCAnaEvents ucData;
		protected UCDockManager dockmanager;
		public OOPlotDigEvents(UCDockManager dockmanager, OOScopeView pView, ToolStripMenuItem mnuW):base(pView,mnuW,"Digital Events")
		{
			// The flag is set only as the last step of the try block, so any exception thrown
			// earlier leaves it false and the finally block disposes the partly built panel while
			// the exception keeps propagating.
			bool have_created = false;
			try
			{
				this.dockmanager = dockmanager;
				Title = "Digital Events";

				// The view mode given here selects the digital view for the hosted events control.
				ucData = new UCAnaEvents(ViewMode.ViewOn.viewDig);
				this.Controls.Add(ucData);
				
				have_created = true;
			}
			finally
			{
				if(!have_created)
					base.Dispose(true);
			}
		}
		/// <summary>
		/// Both overrides are empty, so update and color notifications cause no work in this panel
		/// itself.
		/// </summary>
		protected override void OnUpdate()
		{
		}
		protected override void OnEventColor()
		{
		}
		/// <summary>
		/// With disposing true, ReleaseManaged runs first and base.Dispose(true) still runs if it
		/// throws; on the finalizer path only base.Dispose(false) is called.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseManaged ();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
	public partial class OOPlotCursor : OODock1
	{
		protected DataGridView dgv;
		/// <summary>
		/// Column order is fixed: OnUpdate writes cells 0 to 5 by index, and the hide-column
		/// bitmask 0x3F in DoEventClick covers exactly these six.
		/// </summary>
		protected DataGridViewTextBoxColumn[] dgvcs;
		protected UCDockManager dockmanager;
		protected SimpleEventObject pEventChannelAdd;
		protected SimpleEventObject pEventChannelRemove;
		protected ToolStrip ts;
		protected ToolStripButton tsHideRow;
		protected ToolStripButton tsHideColumn;
		protected ToolStripButton tsHideAll;
		private int fsCol;
		public OOPlotCursor(UCDockManager dockmanager, OOScopeView pView, ToolStripMenuItem mnuW):base(pView,mnuW,"Cursors")
		{
			bool have_created = false;
			try
			{
				this.dockmanager = dockmanager;
				ViewMode = pView.ViewSelection;
				dgv = new DataGridView();
				dgvcs = new DataGridViewTextBoxColumn[6];
				for(int i=0;i<dgvcs.Length;i++)
				{
					dgvcs[i] = new DataGridViewTextBoxColumn();
					dgvcs[i].FillWeight = 100;
					dgvcs[i].ReadOnly = true;
					dgvcs[i].SortMode = DataGridViewColumnSortMode.NotSortable;
				}
				dgvcs[0].Name = "Left";
				dgvcs[1].Name = "Right";
				dgvcs[2].Name = "Horizontal Delta";
				dgvcs[3].Name = "Top";
				dgvcs[4].Name = "Bottom";
				dgvcs[5].Name = "Vertical Delta";

				dgv.Dock = DockStyle.Fill;
				Color c = SystemColors.Control;
				dgv.BackColor = c;
				dgv.Columns.AddRange(dgvcs);
				dgv.RowHeadersVisible = true;
				dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				dgv.AllowUserToAddRows = false;
				dgv.AllowUserToDeleteRows = false;
				dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
				dgv.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
				// The grid double-click and all three toolbar buttons share DoEventClick, which
				// tells them apart by comparing the sender.
				dgv.DoubleClick += new EventHandler(DoEventClick);
				dgv.AllowUserToResizeRows = false;
				dgv.RowHeadersWidth = 70;
				// The second assignment of RowHeadersWidthSizeMode replaces the
				// AutoSizeToAllHeaders value set above.
				dgv.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
				
				Utils.Helper.Add(dgv,"osc.view.cursor");
				this.Controls.Add(dgv);

				ts = new ToolStrip();
				this.Controls.Add(ts);
				ts.GripStyle = ToolStripGripStyle.Hidden;
				tsHideAll = new ToolStripButton("Unhide all",null,new EventHandler(DoEventClick));
				ts.Items.Add(tsHideAll);
				tsHideRow = new ToolStripButton("Hide/Unhide Row",null,new EventHandler(DoEventClick));
				ts.Items.Add(tsHideRow);
				tsHideColumn = new ToolStripButton("Hide/Unhide Column",null,new EventHandler(DoEventClick));
				ts.Items.Add(tsHideColumn);

				tsHideAll.DisplayStyle = ToolStripItemDisplayStyle.Text;
				tsHideRow.DisplayStyle = ToolStripItemDisplayStyle.Text;
				tsHideColumn.DisplayStyle = ToolStripItemDisplayStyle.Text;

				// The Time and 1/T rows are added first, and channel rows are inserted above them,
				// so these two rows always stay at the bottom where OnUpdate expects them.
				dgv.Rows.Add();
				dgv.Rows.Add();
				dgv.Rows[0].HeaderCell.Value = "Time";
				dgv.Rows[1].HeaderCell.Value = "1/T";
				// Channels that already exist are added here, before subscribing, so later
				// channels arrive only through the add event.
				for (int i=0; i < pView.pChannels.Count; i++)
					DoEventChannelAdd(pView.pChannels[i]);
				pEventChannelAdd = new SimpleEventObject(this.DoEventChannelAdd);
				pView.pChannels.EventChannelAdd += pEventChannelAdd;
				pEventChannelRemove = new SimpleEventObject(this.DoEventChannelRemove);
				pView.pChannels.EventChannelRemove += pEventChannelRemove;

				OnEventColor();
				OnUpdate();

				have_created = true;
			}
			finally
			{
				if(!have_created)
					base.Dispose(true);
			}
		}
		/// <summary>
		/// Inserts at Count - 2, just above the two fixed rows. Example: with only Time and 1/T
		/// present, the first channel goes to index max(0, 0) = 0; the next goes to index 1.
		/// </summary>
		private void DoEventChannelAdd(object o)
		{
			int l;
			OOScopeChannel pChannel = null;
			pChannel = (OOScopeChannel) o;
			l = Math.Max(0,dgv.Rows.Count - 2);
			dgv.Rows.Insert(l,new DataGridViewRow());
			dgv.Rows[l].HeaderCell.Value = pChannel.Name;
		}
		/// <summary>
		/// Removes only the first row whose header text equals the channel name; if no row matches,
		/// nothing changes.
		/// </summary>
		private void DoEventChannelRemove(object o)
		{
			int index;
			OOScopeChannel pChannel = null;
			pChannel = (OOScopeChannel) o;
			for (index=0;index < dgv.Rows.Count;index++)
			{
				if (dgv.Rows[index].HeaderCell.Value.ToString()==pChannel.Name)
				{
					dgv.Rows.RemoveAt(index);
					break;
				}
			}
		}
		/// <summary>
		/// For each cursor entry in pView[0], finds the row whose header equals its channel name,
		/// shows or hides the row by the channel's Enabled flag, and fills the six columns. The
		/// second NiceValue argument is the matching delta divided by 1000.
		/// </summary>
		protected override void OnUpdate()
		{
			int i,j;
			if (dgv==null)
				return;
			for (i=0;i<pView[0].Count;i++)
			{
				for (j=0;j<dgv.Rows.Count;j++)
				{
					if (dgv.Rows[j].HeaderCell.Value.ToString()==pView[0][i].pChannel.Name)
					{
						dgv.Rows[j].Visible = pView[0][i].pChannel.Enabled;
						dgv.Rows[j].Cells[0].Value = Utils.NiceValue(pView[0][i].LevelLeft,pView[0][i].LevelHorizontal/1000,pView[0][i].pChannel.Range.Type);
						dgv.Rows[j].Cells[1].Value = Utils.NiceValue(pView[0][i].LevelRight,pView[0][i].LevelHorizontal/1000,pView[0][i].pChannel.Range.Type);
						dgv.Rows[j].Cells[2].Value = Utils.NiceValue(pView[0][i].LevelHorizontal,pView[0][i].LevelHorizontal/1000,pView[0][i].pChannel.Range.Type);
						dgv.Rows[j].Cells[3].Value = Utils.NiceValue(pView[0][i].LevelTop,pView[0][i].LevelVertical/1000,pView[0][i].pChannel.Range.Type);
						dgv.Rows[j].Cells[4].Value = Utils.NiceValue(pView[0][i].LevelBottom,pView[0][i].LevelVertical/1000,pView[0][i].pChannel.Range.Type);
						dgv.Rows[j].Cells[5].Value = Utils.NiceValue(pView[0][i].LevelVertical,pView[0][i].LevelVertical/1000,pView[0][i].pChannel.Range.Type);
					}
				}
			}

			// The Time row sits at Count - 2 and the 1/T row at Count - 1. Only the delta column
			// of 1/T is filled, with the reciprocal of the time range. Example: a range of 0.002 s
			// gives 500 Hz.
			j = dgv.Rows.Count - 2;
			dgv.Rows[j].Cells[0].Value = Utils.NiceValue(pView.pSelection.TimeFirst,pView.pSelection.TimeRange/1000,"s");
			dgv.Rows[j].Cells[1].Value = Utils.NiceValue(pView.pSelection.TimeLast,pView.pSelection.TimeRange/1000,"s");
			dgv.Rows[j].Cells[2].Value = Utils.NiceValue(pView.pSelection.TimeRange,pView.pSelection.TimeRange/1000,"s");
			dgv.Rows[j+1].Cells[2].Value = Utils.NiceValue(1/pView.pSelection.TimeRange,2,"Hz");
		}
		private void DoEventClick(object o,EventArgs e)
		{
			int j;
			// For a double-click, the mouse position at the time of handling is converted to grid
			// coordinates and hit-tested. Header cells give -1 for the missing index: -1 for the
			// column on a row header, -1 for the row on a column header, and both -1 on the
			// top-left cell.
			if (o==dgv)
			{
				Point p = Control.MousePosition;
				p = dgv.PointToClient(p);
				DataGridView.HitTestInfo hti = dgv.HitTest(p.X,p.Y);
				HideUnhide(hti.ColumnIndex,hti.RowIndex);
			}
			else if (o==tsHideAll)
			{
				HideUnhide(-1,-1);
			}
			else if (o==tsHideColumn)
			{
				// Builds a bitmask of the columns that hold selected cells, with bit n for column
				// n. A negative column index sets all six bits. Example: cells in columns 0 and 2
				// give 0b101 = 5, not 0x3F, so the else branch runs.
				int h=0;
				for (j=0;j<dgv.SelectedCells.Count;j++)
				{
					if (dgv.SelectedCells[j].ColumnIndex<0)
						h = 0x3F;
					else
						h |= 1<<dgv.SelectedCells[j].ColumnIndex;
				}
				if (h==0x3F)
				{
					int w = dgv.Width - dgv.RowHeadersWidth;
					dgv.Columns[0].Width = w / 6;
					dgv.Columns[1].Width = w / 6;
					dgv.Columns[2].Width = w / 6;
					dgv.Columns[3].Width = w / 6;
					dgv.Columns[4].Width = w / 6;
					dgv.Columns[5].Width = w / 6;
				}
				else
				{
					// h is reused to hold the row of the first selected cell. Only cells in that
					// row toggle their column, so each column flips once even when several rows
					// are selected.
					for (int i = 0; i < dgv.SelectedCells.Count; i++)
					{
						if (i == 0)
							h = dgv.SelectedCells[i].RowIndex;
						if (h == dgv.SelectedCells[i].RowIndex)
							HideUnhide(dgv.SelectedCells[i].ColumnIndex,-1);
					}
				}
			}
			else if (o==tsHideRow)
			{
				// Likewise, only cells in the first selected cell's column toggle their row, so
				// each row flips once.
				int h=0;
				for (j=0;j<dgv.SelectedCells.Count;j++)
				{
					if (j==0)
						h = dgv.SelectedCells[j].ColumnIndex;
					if (h == dgv.SelectedCells[j].ColumnIndex)
						HideUnhide(-1,dgv.SelectedCells[j].RowIndex);
				}
			}
			// Every click path ends with a refresh of the cell values.
			OnUpdate();
		}
		/// <summary>
		/// c = -1 with a valid r toggles that row, r = -1 with a valid c toggles that column, and
		/// both -1 restores everything. Any other pair, such as a click on a body cell, does
		/// nothing. A column narrower than 10 px counts as hidden and gets one sixth of the width
		/// beside the row headers back; otherwise it collapses to 2 px. Rows switch between 4 px
		/// and 22 px, with 5 px as the threshold.
		/// </summary>
		private void HideUnhide(int c,int r)
		{
			if (r==-1 && c>= 0 && c < dgv.Columns.Count)
			{
				if (dgv.Columns[c].Width < 10)
				{
					dgv.Columns[c].Width = (dgv.Width-dgv.RowHeadersWidth)/6;
				}
				else
				{
					dgv.Columns[c].MinimumWidth = 2;
					dgv.Columns[c].Width = 2;
				}
			}
			else if (c==-1 && r>= 0 && r < dgv.Rows.Count)
			{
				if (dgv.Rows[r].Height < 5)
				{
					dgv.Rows[r].Height = 22;
				}
				else
					dgv.Rows[r].Height = 4;
			}
			else if (r==-1 && c==-1)
			{
				int w = dgv.Width - dgv.RowHeadersWidth;
				for (c=0;c<dgv.Columns.Count;c++)
				{
					dgv.Columns[c].Width = w/6;
				}
				for (r=0;r<dgv.Rows.Count;r++)
				{
					dgv.Rows[r].Height = 22;
				}
				dgv.ResumeLayout();
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseManaged ();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
	public partial class OOPlotCurrent : OODock1
	{
		protected System.Windows.Forms.DataGridView dgv;
		protected System.Windows.Forms.DataGridViewTextBoxColumn dgvcAvg;
		protected System.Windows.Forms.DataGridViewTextBoxColumn dgvcMin;
		protected System.Windows.Forms.DataGridViewTextBoxColumn dgvcMax;

		protected UCDockManager dockmanager;
		protected System.Windows.Forms.TextBox lblHelp;
		protected System.Windows.Forms.TextBox lblNoMaster;

		protected OOScopeControl Ctrl;

		protected SimpleEvent pEventStatus;

		/// <summary>
		/// No view is passed to the base; all data comes from Ctrl.
		/// </summary>
		public OOPlotCurrent(UCDockManager dockmanager, OOScopeControl Ctrl, ToolStripMenuItem mnuW):base(null,mnuW,"Current Levels")
		{
			bool have_created = false;
			System.Windows.Forms.DataGridViewColumn[] cc = null;
			try
			{
				this.dockmanager = dockmanager;
				this.Ctrl = Ctrl;
				dgv = new System.Windows.Forms.DataGridView();
				this.dgvcAvg = new System.Windows.Forms.DataGridViewTextBoxColumn();
				this.dgvcMin = new System.Windows.Forms.DataGridViewTextBoxColumn();
				this.dgvcMax = new System.Windows.Forms.DataGridViewTextBoxColumn();

				dgv.Dock = System.Windows.Forms.DockStyle.Fill;
				Color c = SystemColors.Control;
				dgv.BackColor = c;
				cc = new System.Windows.Forms.DataGridViewColumn[3];
				cc[0] = this.dgvcAvg;
				cc[1] = this.dgvcMin;
				cc[2] = this.dgvcMax;
				dgv.Columns.AddRange(cc);
				dgv.RowHeadersVisible = true;
				dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
				dgv.AllowUserToAddRows = false;
				dgv.AllowUserToDeleteRows = false;
				dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
				dgv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
				dgv.DoubleClick += new System.EventHandler(this.DoEventClick);
				dgv.AllowUserToResizeRows = false;
				dgv.RowHeadersWidth = 70;
				dgv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.EnableResizing;
				
				dgvcAvg.Name = "Average";
				dgvcAvg.FillWeight = 100;
				dgvcAvg.ReadOnly = true;
				dgvcAvg.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
				dgvcMin.Name = "Min";
				dgvcMin.FillWeight = 100;
				dgvcMin.ReadOnly = true;
				dgvcMin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
				dgvcMax.Name = "Max";
				dgvcMax.FillWeight = 100;
				dgvcMax.ReadOnly = true;
				dgvcMax.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

				this.Controls.Add(dgv);
				Utils.Helper.Add(dgv,"osc.view.current");

				lblHelp = new System.Windows.Forms.TextBox();
				lblHelp.Text = "To hide or unhide a row or column double click on the header cell." + Environment.NewLine + "To unhide everything double click on the top left header cell.";
				lblHelp.Dock = System.Windows.Forms.DockStyle.Bottom;
				lblHelp.Multiline = true;
				lblHelp.AutoSize = true;
				lblHelp.ReadOnly = true;
				this.Controls.Add(lblHelp);

				lblNoMaster = new System.Windows.Forms.TextBox();
				// This note is shown only while this control is not OOControl.MasterOsc, and at
				// those times the grid is also disabled.
				lblNoMaster.Text = "The current levels are valid in the last used (Single/Run) oscilloscope instrument.";
				lblNoMaster.Dock = System.Windows.Forms.DockStyle.Top;
				lblNoMaster.Multiline = true;
				lblNoMaster.ReadOnly = true;
				lblNoMaster.Visible = false;
				lblNoMaster.Height = 50;
				this.Controls.Add(lblNoMaster);
				// One row per real channel plus a trailing row for the trigger frequency.
				dgv.Rows.Add(this.Ctrl.pChannels.RealChannels.Count+1);

				// One handler object is subscribed to both the status and the state events, so
				// either one triggers a refresh.
				pEventStatus = new SimpleEvent(this.OnUpdate);
				this.Ctrl.EventStatus += pEventStatus;
				this.Ctrl.EventState += pEventStatus;

				OnEventColor();
				OnUpdate();

				have_created = true;
			}
			finally
			{
				if(!have_created)
					base.Dispose(true);
			}
		}
		/// <summary>
		/// Declared unsafe because the statistics are read through the Ctrl.Sts pointer.
		/// </summary>
		unsafe protected override void OnUpdate()
		{
			if (dgv==null)
				return;
			if (Instrumentation.OOControl.MasterOsc!=this.Ctrl)
			{
				lblNoMaster.Visible = true;
				dgv.Enabled = false;
			}
			else
			{
				lblNoMaster.Visible = false;
				dgv.Enabled = true;
			}
			int i;
			// Rows are rebuilt whenever the real channel count has changed, which keeps the row
			// indexes below in step with pSummary indexes.
			if (dgv.Rows.Count!=Ctrl.pChannels.RealChannels.Count+1)
			{
				dgv.Rows.Clear();
				dgv.Rows.Add(Ctrl.pChannels.RealChannels.Count+1);
			}
			for (i=0;i<Ctrl.pChannels.RealChannels.Count;i++)
			{
				dgv.Rows[i].Visible = Ctrl.pChannels.RealChannels[i].Enabled;
				dgv.Rows[i].HeaderCell.Value = Ctrl.pChannels.RealChannels[i].Name;

				// Shrinks the min/max band by r = 0.00005 × (M − m) on each side; a value counts
				// as in range only when it lies strictly inside. Example: m = −1, M = 1 gives r =
				// 0.0001 and the band (−0.9999, 0.9999). r is also passed as the second NiceValue
				// argument.
				double m,M;
				m = Ctrl.Sts->STS.VStsRng.pSummary[i].mMinimum;
				M = Ctrl.Sts->STS.VStsRng.pSummary[i].mMaximum;
				double r = (.005*0.01)*(M-m);
				m = m+r;
				M = M-r;
				// The average column shows pSetRngMinMax[1], prefixed with "? " unless mM1, mM2
				// and that value all lie inside the band. The Min and Max columns show mM1 and
				// mM2, prefixed with "?< " or "?> " when that value falls outside.
				dgv.Rows[i].Cells[0].Value = ((Ctrl.Sts->STS.VStsRng.pSummary[i].mM1<M && Ctrl.Sts->STS.VStsRng.pSummary[i].mM1>m) && (Ctrl.Sts->STS.VStsRng.pSummary[i].mM2<M && Ctrl.Sts->STS.VStsRng.pSummary[i].mM2>m) && (Ctrl.Sts->STS.VStsRng.pSummary[i].pSetRngMinMax[1]<M && Ctrl.Sts->STS.VStsRng.pSummary[i].pSetRngMinMax[1]>m)?"":"? ")+Utils.NiceValue(Ctrl.Sts->STS.VStsRng.pSummary[i].pSetRngMinMax[1],r,Ctrl.pChannels.RealChannels[i].Units);
				dgv.Rows[i].Cells[1].Value = ((Ctrl.Sts->STS.VStsRng.pSummary[i].mM1<M && Ctrl.Sts->STS.VStsRng.pSummary[i].mM1>m)?"":"?< ")+Utils.NiceValue(Ctrl.Sts->STS.VStsRng.pSummary[i].mM1,r,Ctrl.pChannels.RealChannels[i].Units);
				dgv.Rows[i].Cells[2].Value = ((Ctrl.Sts->STS.VStsRng.pSummary[i].mM2<M && Ctrl.Sts->STS.VStsRng.pSummary[i].mM2>m)?"":"?> ")+Utils.NiceValue(Ctrl.Sts->STS.VStsRng.pSummary[i].mM2,r,Ctrl.pChannels.RealChannels[i].Units);
			}
			dgv.Rows[Ctrl.pChannels.RealChannels.Count].HeaderCell.Value = "Trig.";
			// Below 5 Hz a fixed text is shown, from 5 Hz up to 100 Hz the value gets a "? "
			// prefix, and from 100 Hz up it is shown plain. Example: 50 Hz shows as "? " followed
			// by the formatted value.
			if (Ctrl.Sts->STS.VStsRng.dTriggerFrequency<5) 
				dgv.Rows[Ctrl.pChannels.RealChannels.Count].Cells[0].Value = "?< 5Hz";
			else if (Ctrl.Sts->STS.VStsRng.dTriggerFrequency<100) 
				dgv.Rows[Ctrl.pChannels.RealChannels.Count].Cells[0].Value = "? "+Utils.NiceValue(Ctrl.Sts->STS.VStsRng.dTriggerFrequency,2,"Hz");
			else 
				dgv.Rows[Ctrl.pChannels.RealChannels.Count].Cells[0].Value = Utils.NiceValue(Ctrl.Sts->STS.VStsRng.dTriggerFrequency,2,"Hz");
		}

		/// <summary>
		/// Uses the same toggle rules as the cursor panel, except that restored columns get one
		/// third of the full grid width, collapsed columns are 4 px, and the column threshold is 5
		/// px. No refresh follows.
		/// </summary>
		private void DoEventClick(object o,System.EventArgs e)
		{
			int r,c;
			System.Windows.Forms.DataGridView.HitTestInfo hti = null;
				Point p = Control.MousePosition;
				p = dgv.PointToClient(p);
				hti = dgv.HitTest(p.X,p.Y);
				c = hti.ColumnIndex;
				r = hti.RowIndex;

				if (r==-1 && c>= 0 && c < dgv.Columns.Count)
				{
					if (dgv.Columns[c].Width < 5)
					{
						dgv.Columns[c].Width = dgv.Width/3;
					}
					else
					{
						dgv.Columns[c].MinimumWidth = 4;
						dgv.Columns[c].Width = 4;
					}
				}
				else if (c==-1 && r>= 0 && r < dgv.Rows.Count)
				{
					if (dgv.Rows[r].Height < 5)
					{
						dgv.Rows[r].Height = 22;
					}
					else
						dgv.Rows[r].Height = 4;
				}
				else if (r==-1 && c==-1)
				{
					for (c=0;c<dgv.Columns.Count;c++)
					{
						dgv.Columns[c].Width = dgv.Width/3;
					}
					for (r=0;r<dgv.Rows.Count;r++)
					{
						dgv.Rows[r].Height = 22;
					}
				}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseManaged ();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
	public partial class OOPlotAudio : OODock1
	{
		public UCOsc2Audio pAudio;
		protected UCDockManager dockmanager;
		protected OOScopeControl Ctrl;
		public OOPlotAudio(UCDockManager dockmanager, OOScopeControl Ctrl, OOScopeView pView, ToolStripMenuItem mnuW):base(pView,mnuW,"Audio")
		{
			bool have_created = false;
			try
			{
				this.dockmanager = dockmanager;
				this.Ctrl = Ctrl;

				// The audio control receives both the scope control and the view passed to this
				// panel.
				pAudio = new UCOsc2Audio (Ctrl,pView);
				this.Controls.Add(pAudio);

				// As in the other panels, the color and update hooks run once after the child
				// control is added.
				OnEventColor();
				OnUpdate();

				have_created = true;
			}
			finally
			{
				if(!have_created)
					base.Dispose(true);
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseManaged ();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
