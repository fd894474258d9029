/*
 * Implements a marker table for a spectrum plot. Each grid row is one marker, and a nested control
 * per row draws that marker on the plot panel, owns a label and a context menu, and keeps the
 * row's cells in step with its frequency and magnitude. The row cells are the marker's storage:
 * Type, Reference, Trace, Link, Checked and Track read and write cell text such as "M3" or "T1".
 * Setting Frequency or Magnitude goes through Set. SetFrequency and SetMagnitude then move markers
 * linked to this one and refresh delta markers that use it as reference. The outer control builds
 * the toolbar and grid, limits how many rows can be added, rebuilds the reference and link choices
 * from the row count, and saves and loads every marker under a key prefix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
	public partial class UCSpectrumMarkers : UserControl
	{
		partial class UCSpectrumMarker : UserControl
		{
			public Label			lbl;
			public DataGridView		dgv;
			public DataGridViewTextBoxColumn		colNumber;
			public DataGridViewButtonColumn			colCheck;
			public DataGridViewComboBoxColumn		colType;
			public DataGridViewComboBoxColumn		colRef;
			public DataGridViewComboBoxColumn		colTrace;
			public DataGridViewTextBoxColumn		colStimulus;
			public DataGridViewButtonColumn			colTrack;
			public DataGridViewComboBoxColumn		colLink;
			public DataGridViewTextBoxColumn		colResponse;
			public ContextMenuStrip					ctx;
			/// <summary>
			/// The grid row this marker is bound to. The indexer below expects each row's Tag to
			/// hold its marker, so sibling markers are reached through the grid rather than a
			/// separate list.
			/// </summary>
			public DataGridViewRow					Row;
			Control						pnlPlot;
			OOSpectrum					Ctrl;
			Timer						tmr;
			Timer						tmrCfg;
			Timer						tmrMove;
			/// <summary>
			/// Each handler attached in the constructor to the spectrum object or to the shared
			/// grid is kept here as the exact delegate instance that was attached.
			/// </summary>
			SimpleEvent					pEventStyle;
			SimpleEvent					pEventConfig;
			SimpleEvent					pEventStatus;
			DataGridViewCellEventHandler		pCellValidated;
			DataGridViewCellValidatingEventHandler	pCellValidating;
			DataGridViewCellEventHandler		pCellValueChanged;
			EventHandler						pCurrentCellDirtyStateChanged;
			EventHandler						pSelectionChanged;

			public DockStyle					ArrowDock;
			/// <summary>
			/// An X of -1 means no mouse press is in progress; the constructor and OnMouseUp2 reset
			/// it to this value.
			/// </summary>
			protected Point						pDown;
			public bool							fDirty;
			public bool							fMyMove;
			/// <summary>
			/// While true, SetFrequency leaves Track on. Propagation copies it to followers for the
			/// length of one update and then clears it on them.
			/// </summary>
			public bool							fAutoPeak;
			/// <summary>
			/// Offset from the linked marker, recomputed whenever this marker's frequency is set.
			/// Example: the target is at 100 MHz and this marker at 101 MHz, giving 1 MHz; when the
			/// target moves to 200 MHz, this marker is set to 201 MHz.
			/// </summary>
			public double						LinkFrequency;
			public double						iFrequency;
			/// <summary>
			/// Re-entrancy counter for the Frequency setter, which ignores writes while it is above
			/// zero. This stops a linked marker's update from setting this marker again.
			/// </summary>
			public int							fFrequencyLoop;
			public double						LinkMagnitude;
			public double						iMagnitude;
			/// <summary>
			/// Re-entrancy counter for the Magnitude setter, which works the same way as
			/// fFrequencyLoop.
			/// </summary>
			public int							fMagnitudeLoop;

			/// <summary>
			/// The marker starts as a hidden, transparent 16x16 control, with a label added to the
			/// plot panel. Any exception during setup disposes the partly built control and
			/// rethrows.
			/// </summary>
			public UCSpectrumMarker(DataGridView dgv,Control pnlPlot,OOSpectrum Ctrl,DataGridViewRow Row)
			{
				ToolStripMenuItem	mnu,mnuSearch,mnuMove;
				ToolStripMenuItem	mnuPeak,mnuMin,mnuUp,mnuDown,mnuLeft,mnuRight;
				ToolStripMenuItem	mnuMoveUp,mnuMoveDown,mnuMoveLeft,mnuMoveRight;
				ToolStripMenuItem	mnuRemove;
 try {
				this.dgv        		= dgv;
				this.pnlPlot			= pnlPlot;
				this.Ctrl			    = Ctrl;
				this.Row			    = Row;
				pnlPlot.Resize  		+= new EventHandler(PnlPlotResize);
				Cursor					= Cursors.Hand;
				this.Size       		= new Size(16,16);
				TabStop         		= true;
				Visible					= false;
				BackColor				= Color.Transparent;
				lbl						= new Label();
				lbl.AutoSize    		= true;
				lbl.Padding     		= Padding.Empty;
				lbl.Cursor      		= Cursors.Hand;
				lbl.TextAlign   		= System.Drawing.ContentAlignment.MiddleCenter;
				lbl.Visible     		= false;
				// The label can grow with its text but is never smaller than the 16x16 marker.
				lbl.MinimumSize 		= this.Size;
				lbl.BorderStyle 		= BorderStyle.FixedSingle;
				pnlPlot.Controls.Add(lbl);

				// These styles give transparent, user-painted, double-buffered drawing. Selectable
				// lets the marker take focus, so keys reach ProcessDialogKey.
				SetStyle(ControlStyles.ResizeRedraw          ,false);
				SetStyle(ControlStyles.Opaque                ,false);
				SetStyle(ControlStyles.UserPaint             ,true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer ,true);
				SetStyle(ControlStyles.DoubleBuffer          ,false);
				SetStyle(ControlStyles.SupportsTransparentBackColor	,true);
				SetStyle(ControlStyles.AllPaintingInWmPaint	,true);
				SetStyle(ControlStyles.Selectable			,true);

				ctx = new ContextMenuStrip();
				ctx.Opening					+= new System.ComponentModel.CancelEventHandler(OnCtxOpening);
				ContextMenuStrip			= ctx;
				// The control and its label share one menu, so a right-click on either opens the
				// same actions.
				lbl.ContextMenuStrip		= ctx;

				// The first item is made from the label's text as it is at this point, and it has
				// no click handler.
				ctx.Items.Add(lbl.Text);

				mnuSearch = new ToolStripMenuItem("Search");
				ctx.Items.Add(mnuSearch);
				// All six search entries go through the single OnSearchClicked handler.
				// ShortcutKeyDisplayString only shows text: ShortcutKeys is not set, so the menu
				// binds no keys.
				mnuSearch.DropDownItemClicked	+= new ToolStripItemClickedEventHandler(OnSearchClicked);
				mnuPeak = new ToolStripMenuItem("Peak",Utils.imgList["peakmax"]);
				mnuPeak.ShortcutKeyDisplayString ="Page Up";
				mnuPeak.ShowShortcutKeys = true;
				mnuSearch.DropDownItems.Add(mnuPeak);
				mnuMin = new ToolStripMenuItem("Peak Minimum",Utils.imgList["peakmin"]);
				mnuMin.ShortcutKeyDisplayString = "Page Down";
				mnuMin.ShowShortcutKeys = true;
				mnuSearch.DropDownItems.Add(mnuMin);
				mnuUp = new ToolStripMenuItem("Peak Higher",Utils.imgList["peakup"]);
				mnuUp.ShortcutKeyDisplayString = "Ctrl+Up";
				mnuUp.ShowShortcutKeys = true;
				mnuSearch.DropDownItems.Add(mnuUp);
				mnuDown = new ToolStripMenuItem("Peak Lower",Utils.imgList["peakdown"]);
				mnuDown.ShortcutKeyDisplayString = "Ctrl+Down";
				mnuDown.ShowShortcutKeys = true;
				mnuSearch.DropDownItems.Add(mnuDown);
				mnuLeft = new ToolStripMenuItem("Peak Left",Utils.imgList["peakleft"]);
				mnuLeft.ShortcutKeyDisplayString = "Ctrl+Left";
				mnuLeft.ShowShortcutKeys = true;
				mnuSearch.DropDownItems.Add(mnuLeft);
				mnuRight = new ToolStripMenuItem("Peak Right",Utils.imgList["peakright"]);
				mnuRight.ShortcutKeyDisplayString = "Ctrl+Right";
				mnuRight.ShowShortcutKeys = true;
				mnuSearch.DropDownItems.Add(mnuRight);

				mnuMove = new ToolStripMenuItem("Move");
				ctx.Items.Add(mnuMove);
				mnuMove.DropDownItemClicked	+= new ToolStripItemClickedEventHandler(OnMoveClicked);
				mnuMove.DropDownOpening		+= new System.EventHandler(OnMoveOpening);
				mnuMoveUp = new ToolStripMenuItem("Up",Utils.imgList["up"]);
				mnuMove.DropDownItems.Add(mnuMoveUp);
				mnuMoveDown = new ToolStripMenuItem("Down",Utils.imgList["down"]);
				mnuMove.DropDownItems.Add(mnuMoveDown);
				mnuMoveLeft = new ToolStripMenuItem("Left",Utils.imgList["left"]);
				mnuMove.DropDownItems.Add(mnuMoveLeft);
				mnuMoveRight = new ToolStripMenuItem("Right",Utils.imgList["right"]);
				mnuMove.DropDownItems.Add(mnuMoveRight);

				mnu = new ToolStripMenuItem("Copy");
				ctx.Items.Add(mnu);
				// The three frequency targets and the reference-level target are all handled by
				// OnCopyClicked; the separator is also a drop-down item.
				mnu.DropDownItemClicked		+= new ToolStripItemClickedEventHandler(OnCopyClicked);
				mnu.DropDownItems.Add(new ToolStripMenuItem("Marker to Start Frequency"));
				mnu.DropDownItems.Add(new ToolStripMenuItem("Marker to Stop Frequency"));
				mnu.DropDownItems.Add(new ToolStripMenuItem("Marker to Center Frequency"));
				mnu.DropDownItems.Add(new ToolStripSeparator());
				mnu.DropDownItems.Add(new ToolStripMenuItem("Marker to Reference Level"));

				mnuRemove = new ToolStripMenuItem("Remove");
				ctx.Items.Add(mnuRemove);
				mnuRemove.Click				+= new EventHandler(OnRemoveClick);
				mnuRemove.ShortcutKeyDisplayString = "Del";
				mnuRemove.ShowShortcutKeys = true;

				pDown.X					= -1;

				// A Windows Forms Timer is created disabled, so none of these three timers runs
				// until code elsewhere starts it.
				tmr                     = new Timer();
				tmr.Interval            = 100;
				tmr.Tick                += new EventHandler(OnTimer);

				tmrCfg					= new Timer();
				tmrCfg.Interval			= 1;
				tmrCfg.Tick				+= new EventHandler(OnTimerCfg);

				tmrMove					= new Timer();
				tmrMove.Interval		= 1;
				tmrMove.Tick			+= new EventHandler(OnTimerMove);

				// Sets the initial layout with null arguments, so PnlPlotResize must accept nulls.
				PnlPlotResize(null,null);
				// The same mouse handlers go on both the marker and its label, so a press or drag
				// acts the same on either.
				MouseDown  += new MouseEventHandler(OnMouseDown2);
				MouseDoubleClick += new MouseEventHandler(OnMouseDoubleClick2);
				MouseUp    += new MouseEventHandler(OnMouseUp2);
				MouseMove  += new MouseEventHandler(OnMouseMove2);
				MouseEnter += new EventHandler(OnMouseEnter2);
				MouseLeave += new EventHandler(OnMouseLeave2);
				lbl.MouseDown  += new MouseEventHandler(OnMouseDown2);
				lbl.MouseDoubleClick += new MouseEventHandler(OnMouseDoubleClick2);
				lbl.MouseUp    += new MouseEventHandler(OnMouseUp2);
				lbl.MouseMove  += new MouseEventHandler(OnMouseMove2);
				lbl.MouseEnter += new EventHandler(OnMouseEnter2);
				lbl.MouseLeave += new EventHandler(OnMouseLeave2);

				pEventStyle		= new SimpleEvent(OnEventStyle);
				Ctrl.Conf.DrawStyle.EventStyle
								+= pEventStyle;
				pEventConfig	= new SimpleEvent(OnEventConfig);
				Ctrl.EventConfig
								+= pEventConfig;
				pEventStatus	= new SimpleEvent(OnEventStatus);
				Ctrl.EventStatus+= pEventStatus;

				// Every marker subscribes to the same shared grid, so each grid event runs these
				// handlers once for each marker.
				pCellValidated		= new DataGridViewCellEventHandler(dgv_CellValidated);
				dgv.CellValidated	+= pCellValidated;
				pCellValidating		= new DataGridViewCellValidatingEventHandler(dgv_CellValidating);
				dgv.CellValidating	+= pCellValidating;
				pCellValueChanged	= new DataGridViewCellEventHandler(dgv_CellValueChanged);
				dgv.CellValueChanged+= pCellValueChanged;
				pCurrentCellDirtyStateChanged	= new System.EventHandler(dgv_CurrentCellDirtyStateChanged);
				dgv.CurrentCellDirtyStateChanged+= pCurrentCellDirtyStateChanged;
				pSelectionChanged	= new System.EventHandler(dgv_SelectionChanged);
				dgv.SelectionChanged+= pSelectionChanged;
} catch { base.Dispose(true); throw; }
			}

			protected override void OnLostFocus(EventArgs e)
			{
				base.OnLostFocus(e);
				UpdateFocus();
			}

			protected void OnMouseUp2(object o,MouseEventArgs e)
			{
				pDown.X				= -1;
			}

			/// <summary>
			/// Returns whatever Move reports and never calls the base method, so keys that Move
			/// does not handle get no default dialog processing here.
			/// </summary>
			protected override bool ProcessDialogKey(Keys kk)
			{
				bool rv= Move(kk);
				return rv;
			}

			/// <summary>
			/// The row's current position, which shifts when a row above it is removed; the
			/// reference and link numbers are based on it.
			/// </summary>
			public int Index
			{
				get {
					int index = Row.Index;
					return index;
				}
			}
			/// <summary>
			/// True when the first selected cell lies in this row. The grid has MultiSelect off, so
			/// there is at most one selected row.
			/// </summary>
			public bool Selected
			{
				get {
					bool rv;
					if(dgv.SelectedCells.Count == 0)rv=false;
					else rv	= (dgv.SelectedCells[0].RowIndex == Index);
					return rv;
				}
			}
			/// <summary>
			/// Shows the marker only when Checked is on and the grid's Tag is null. It writes the
			/// number text into the row and sets each cell's style and read-only state. Example:
			/// Index 2, Type 1 (Delta), Reference 0 gives "3d1"; a Normal marker at Index 2 gives
			/// "3".
			/// </summary>
			public void UpdateName()
			{
				string s;
				// The column fields stay null until they are assigned, and the method does nothing
				// before then.
				if(colNumber == null)return;
				if(Checked && dgv.Tag == null)
				{
					Visible             = true;
					lbl.Visible			= true;
				}else
				{
					Visible             = false;
					lbl.Visible			= false;
				}

				int r = Reference;
				if(Type == 1 && r != Index)s = (Index+1)+"d"+(r+1);
				else s						= ""+(Index+1);
				Row.Cells[colNumber.Index].Value	= s;

				// The placeholder new row gets an empty header; real rows repeat their number text
				// in the header.
				if(Row.IsNewRow)s = "";
					else s						= (string)Row.Cells[colNumber.Index].Value;
				Row.HeaderCell.Value				= s;

				int t = Type;
				bool ro = Row.IsNewRow;

				DataGridViewComboBoxCell Cti = (DataGridViewComboBoxCell)Row.Cells[colType.Index];
				// On a real row a null Style restores the grid default. On the new row the fore
				// color equals the background, so its text is drawn invisibly.
				if(!ro)Cti.Style				= null;
				else
				{
					Cti.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Cti.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				Cti.DisplayStyle				=	ro ? 
					DataGridViewComboBoxDisplayStyle.Nothing : 
					DataGridViewComboBoxDisplayStyle.DropDownButton;
				Cti.ReadOnly					=	ro;


				DataGridViewComboBoxCell Crf = (DataGridViewComboBoxCell)Row.Cells[colRef.Index];
				// The reference cell can be edited only on a real Delta row (t == 1).
				if(!ro && t == 1)Crf.Style		= null;
				else
				{
					Crf.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Crf.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				// The drop-down button also needs AllowUserToAddRows, which AllowAdd turns on only
				// in edit mode while there is room, so the arrows appear only while editing.
				Crf.DisplayStyle				= (!ro && t == 1 && dgv.AllowUserToAddRows) ? 
									DataGridViewComboBoxDisplayStyle.DropDownButton : 
									DataGridViewComboBoxDisplayStyle.Nothing;
				Crf.ReadOnly					= (!ro && t == 1) ? false : true;


				DataGridViewComboBoxCell Ctc = (DataGridViewComboBoxCell)Row.Cells[colTrace.Index];
				if(!ro)Ctc.Style				= null;
				else
				{
					Ctc.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Ctc.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				Ctc.DisplayStyle				= (!ro && dgv.AllowUserToAddRows) ? 
									DataGridViewComboBoxDisplayStyle.DropDownButton : 
									DataGridViewComboBoxDisplayStyle.Nothing;
				Ctc.ReadOnly					= ro;


				DataGridViewButtonCell	Cd5 = (DataGridViewButtonCell)Row.Cells[colTrack.Index];
				if(!ro)Cd5.Style				= null;
				else
				{
					Cd5.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Cd5.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				Cd5.FlatStyle					= ro ? FlatStyle.Flat : FlatStyle.Standard;
				Cd5.ReadOnly					= ro;

				DataGridViewComboBoxCell	Cv = (DataGridViewComboBoxCell)Row.Cells[colLink.Index];
				if(!ro)Cv.Style					= null;
				else
				{
					Cv.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Cv.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				Cv.DisplayStyle					= (!ro && dgv.AllowUserToAddRows) ? 
									DataGridViewComboBoxDisplayStyle.DropDownButton : 
									DataGridViewComboBoxDisplayStyle.Nothing;
				Cv.ReadOnly						= ro;


				DataGridViewTextBoxCell Ct = (DataGridViewTextBoxCell)Row.Cells[colResponse.Index];
				if(!ro)Ct.Style					= null;
				else
				{
					Ct.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Ct.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				// Amplitude can be typed only for Fixed markers (Type 2), whose magnitude is not
				// read from a trace.
				Ct.ReadOnly						= (!ro && t == 2) ? false : true;

				DataGridViewCell Cs = Row.Cells[colStimulus.Index];
				if(!ro)Cs.Style					= null;
				else
				{
					Cs.Style.ForeColor			= dgv.DefaultCellStyle.BackColor;
					Cs.Style.SelectionForeColor = dgv.DefaultCellStyle.SelectionBackColor;
				}
				Cs.ReadOnly						= ro;
			}

			void dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
			{
				// Combo, check-box and button cells are committed as soon as they become dirty, so
				// CellValueChanged fires on the click or choice rather than when the cell is left.
				// The exact type check means subclasses of these cells are not matched.
				if((dgv.CurrentCell != null && dgv.CurrentCell.GetType() == typeof(DataGridViewComboBoxCell)) ||
				   (dgv.CurrentCell != null && dgv.CurrentCell.GetType() == typeof(DataGridViewCheckBoxCell)) ||
				   (dgv.CurrentCell != null && dgv.CurrentCell.GetType() == typeof(DataGridViewButtonCell)))
				{
					dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}

			/// <summary>
			/// Null when the trace column is missing or no trace is chosen; otherwise it is the
			/// spectrum channel at the parsed trace index.
			/// </summary>
			public OOSpectrumChannel Channel
			{
				get {
					if(colTrace == null)return null;
					int i = Trace;
					if(i < 0)return null;
					return Ctrl.Channel[i];
				}
			}
			public int Reference
			{
				get {
					// Parses text such as "M3": the first character is dropped and 1 is
					// subtracted, giving 2. An empty cell gives -1.
					if(colRef == null || Row.Cells[colRef.Index].Value == null)return -1;
					return Convert.ToInt32(Row.Cells[colRef.Index].Value.ToString().Substring(1))-1;
				}
                set {
					// Values outside the Ref list are ignored. UpdateCount keeps that list at one
					// entry per real row.
					if(colRef == null || value < 0 || value >= colRef.Items.Count)return;
					Row.Cells[colRef.Index].Value	= "M"+(value+1);
                }
			}
			/// <summary>
			/// Returns the value's position in the Type list (0 Normal, 1 Delta, 2 Fixed), or -1
			/// when the cell is empty or its value is not in the list.
			/// </summary>
			public int Type
			{
				get {
					if(colType == null || Row.Cells[colType.Index].Value == null)return -1;
					return colType.Items.IndexOf(Row.Cells[colType.Index].Value);
				}
                set {
					if(colType == null || value < 0 || value >= colType.Items.Count)return;
					Row.Cells[colType.Index].Value	= colType.Items[value];
                }
			}

			public int Trace
			{
				get {
					if(colTrace == null || Row.Cells[colTrace.Index].Value == null)return -1;
					// Parses text such as "T1" into trace index 0, the same way Reference parses
					// "M" entries.
					return Convert.ToInt32(Row.Cells[colTrace.Index].Value.ToString().Substring(1))-1;
				}
				set{
					if(colTrace == null || value < 0 || value >= colTrace.Items.Count)return;
					Row.Cells[colTrace.Index].Value	= "T"+(value+1);
				}
			}

			public int Link
			{
				get {
					if(colLink == null || Row.Cells[colLink.Index].Value == null)return -1;
					// Item 0 is "OFF", so the index is moved down by one: "OFF" becomes -1 and
					// "M1" becomes 0.
					return colLink.Items.IndexOf(Row.Cells[colLink.Index].Value)-1;
				}
				set{
					// Item 0 is "OFF", so values from -1 up to Items.Count-2 are valid; others are
					// ignored.
					if(colLink == null || value < -1 || value >= colLink.Items.Count-1)return;
					Row.Cells[colLink.Index].Value	= colLink.Items[value+1];
				}
			}

			/// <summary>
			/// Stored as "ON" or "OFF" text in a button cell; an empty cell reads as off.
			/// </summary>
			public bool Checked
			{
				get {
					if(colCheck == null || Row.Cells[colCheck.Index].Value == null)return false;
					return (Row.Cells[colCheck.Index].Value == "ON");
				}
				set {
					if(colCheck == null)return;
					Row.Cells[colCheck.Index].Value	= (value) ? "ON" : "OFF";
				}
			}
			public bool Track
			{
				get {
					if(colTrack == null || Row.Cells[colTrack.Index].Value == null)return false;
					return (Row.Cells[colTrack.Index].Value == "ON");
				}
				set {
					if(colTrack == null)return;
					Row.Cells[colTrack.Index].Value	= (value) ? "ON" : "OFF";
				}
			}
			[System.Runtime.CompilerServices.IndexerName("Marker")]
			public UCSpectrumMarker this[int i]
			{
				// Returns the marker attached to row i, or null when that row has no Tag; markers
				// use this to reach their siblings.
				get {
					UCSpectrumMarker uc	= ((UCSpectrumMarker)(dgv.Rows[i].Tag));
					return uc;
				}
			}

			/// <summary>
			/// Clamps to ±1e9 Hz and snaps to a step grid when MoveStep is not at index 0 and the
			/// marker is not Fixed. Then it stores the value, recomputes the link offset, refreshes
			/// the cell and updates dependent markers.
			/// </summary>
			public void SetFrequency(double hz)
			{
				UCSpectrumMarker uc;
				OOSpectrumChannel ch=null;

				// A manual move turns peak tracking off, unless the call comes through an
				// auto-peak path that set fAutoPeak.
				if(!fAutoPeak && Track)Track = false;

				if(hz < -1e9)hz			= 	-1e9;
				if(hz > 1e9)hz			= 	 1e9;

				if (Ctrl.Conf.MoveStep.Index != 0 && Type != 2)
				{
					ch = Channel;
					// The step is the channel resolution when the channel holds data, otherwise
					// the configured RBW. Example: a 10 kHz step and 1,234,567 Hz gives
					// Round(123.4567) = 123, so 1,230,000 Hz.
					if(ch != null && ch.NMag != 0) hz = ch.Resolution * Math.Round(hz / ch.Resolution);
					else hz = Ctrl.Conf.RBW * Math.Round(hz / Ctrl.Conf.RBW);
				}

				iFrequency = hz;

				int l = Link;
				if(l >= 0)LinkFrequency	= Frequency - this[l].Frequency;
				UpdateFrequency();

				// Followers are markers whose Link points at this one; they are moved through
				// their Frequency setter so they keep their own offset.
				for(int i=0;i < dgv.RowCount; ++i)
				{
					if(dgv.Rows[i].IsNewRow)continue;
					if(i == Index)continue;
					uc					= this[i];
					if(uc == null)continue;
					if(uc.Link == Index)
					{
						uc.fAutoPeak	= fAutoPeak;
						uc.Frequency	= Frequency+uc.LinkFrequency;
						uc.fAutoPeak	= false;
					}
					// Delta markers that reference this one keep their own frequency and only
					// redraw their difference text.
					if(uc.Type != 1)continue;			// ignore if not delta marker

					int r				= uc.Reference;
					if(r == Index && r >= 0)
					{
						uc.fAutoPeak	= fAutoPeak;
						uc.UpdateFrequency();
						uc.fAutoPeak	= false;
					}
				}
			}

			/// <summary>
			/// A Delta marker with another reference shows its difference from that reference; a
			/// reference index outside the grid gives 0. Example: 101 MHz against 100 MHz formats 1
			/// MHz.
			/// </summary>
			string FrequencyText
			{
				get {
					if(colType == null || Row.Cells[colType.Index].Value == null)return "";
					if(colRef == null || Row.Cells[colRef.Index].Value == null)return "";
					// compute frequency
					double hz	= Frequency;
					if(Type==1)
					{
						int r	= Reference;
						if(r != Index) {
							if(r < 0 || r >= dgv.RowCount)hz	= 0;
							else hz	-= this[r].Frequency;
						}
					}
					OOSpectrumChannel ch = Channel;
					if(ch != null)
					{
						double res = ch.Resolution; // RBW
						// With a positive channel resolution, the precision argument is a
						// thousandth of it; otherwise NiceValue gets 9.
						if(!double.IsNaN(res) && res > 0)
						{
							return Utils.NiceValue(hz, res/1000, "Hz");
						}
					}
					return "" + Utils.NiceValue(hz, 9, "Hz");
				}
			}

			/// <summary>
			/// Writes nothing until both the type and reference cells hold values.
			/// </summary>
			public void UpdateFrequency()
			{
				if(colType == null || Row.Cells[colType.Index].Value == null)return;
				if(colRef == null || Row.Cells[colRef.Index].Value == null)return;
				// set value
				Row.Cells[colStimulus.Index].Value	= FrequencyText ;
			}

			/// <summary>
			/// Clamps to ±1000 dB and then updates links and delta markers the same way as
			/// SetFrequency. Unlike SetFrequency, it returns early while the type or reference cell
			/// is empty.
			/// </summary>
			public void SetMagnitude(double db)
			{
				UCSpectrumMarker uc=null;

				if(colType == null || Row.Cells[colType.Index].Value == null)return;
				if(colRef == null || Row.Cells[colRef.Index].Value == null)return;

				if(db < -1000)db		= -1000;
				if(db >  1000)db		=  1000;

				iMagnitude				= db;

				int l = Link;
				if(l >= 0)LinkMagnitude	= Magnitude - this[l].Magnitude;

				UpdateMagnitude();

				for(int i=0;i < dgv.RowCount; ++i)
				{
					if(dgv.Rows[i].IsNewRow)continue;
					if(i == Index)continue;
					uc					= this[i];
					if(uc == null)continue;
					if(uc != null && uc.Link == Index)
					{
						uc.fAutoPeak	= fAutoPeak;
						uc.Magnitude	= Magnitude+uc.LinkMagnitude;
						uc.fAutoPeak	= false;
					}
					if(uc.Type != 1)continue;			// ignore if not delta marker

					int r		= uc.Reference;
					if(r == Index && r >= 0)
					{
						uc.fAutoPeak	= fAutoPeak;
						uc.UpdateMagnitude();
						uc.fAutoPeak	= false;
					}
				}
			}

			/// <summary>
			/// Delta text is the difference rounded to three places. Example: -20.1234 dB against
			/// -40 dB gives "19.877 dB". Other types are formatted by Conf.M2T, and NaN gives an
			/// empty string.
			/// </summary>
			public string MagnitudeText
			{
				get {
					if(colType == null || Row.Cells[colType.Index].Value == null)return "";
					if(colRef == null || Row.Cells[colRef.Index].Value == null)return "";
					// compute magnitude
					double db	= Magnitude;
					if(Type==1)
					{
						int r	= Reference;
						if(r != Index) {
							if(r < 0 || r >= dgv.RowCount)db	= 0;
							else db	-= this[r].Magnitude;
							return ""+Math.Round(db,3) + " dB";
						}
					}
					if(double.IsNaN(db))return "";
					else return Ctrl.Conf.M2T(db);
				}
			}
            /// <summary>
            /// The setter passes the current Magnitude to Set, and the loop counter blocks nested
            /// writes.
            /// </summary>
            public double Frequency
            {
                get {
					return iFrequency;
				}
				set {
					if(fFrequencyLoop > 0)return;
					++fFrequencyLoop;
					Set(value,Magnitude);
					--fFrequencyLoop;
				}
			}
			public double Magnitude
			{
				// For any type except Fixed, when the channel has data, the value is read from the
				// trace at the current frequency and cached in iMagnitude. Fixed markers return
				// the stored value. NaN is returned while the type or trace cell is empty.
				get {
					if(colType == null || Row.Cells[colType.Index].Value == null)return double.NaN;
					if(colTrace == null || Row.Cells[colTrace.Index].Value == null)return double.NaN;

					// marker is connected to a trace
					if(Type != 2)
					{
						// go fetch data
						OOSpectrumChannel ch = Channel;
						if(ch != null && ch.NMag != 0)
						{
							// update magnitude with actual data 
							iMagnitude	= ch.Hz2M(Frequency);
						}
					}
					return iMagnitude;
				}
				// The setter passes the current Frequency to Set, guarded by fMagnitudeLoop.
				set {
					if(fMagnitudeLoop > 0)return;
					++fMagnitudeLoop;
					Set(Frequency,value);
					--fMagnitudeLoop;
				}
			}
			public void UpdateMagnitude()
			{
				if(colType == null || Row.Cells[colType.Index].Value == null)return;
				if(colRef == null || Row.Cells[colRef.Index].Value == null)return;
				// get magnitude
				Row.Cells[colResponse.Index].Value	= MagnitudeText;
			}

			/// <summary>
			/// Keys are the prefix, the row index and a dot. Example: prefix "markers" and Index 2
			/// give "markers2.type".
			/// </summary>
			public void SaveSettings(AppSettings cfg,string szKey)
			{
				szKey	+= Index+".";
				cfg.Set(szKey+"checked",Checked);
				cfg.Set(szKey+"reference",Reference);
				cfg.Set(szKey+"type",Type);
				cfg.Set(szKey+"trace",Trace);
				cfg.Set(szKey+"Frequency",Frequency);
				cfg.Set(szKey+"Magnitude",Magnitude);
				cfg.Set(szKey+"Track",Track);
				cfg.Set(szKey+"Link",Link);
			}
			/// <summary>
			/// Defaults: the first marker is Normal and the others are Delta to M1, at the center
			/// frequency. Frequency is loaded before Magnitude because the Magnitude setter passes
			/// the current Frequency. OnEventConfig then refreshes the marker.
			/// </summary>
			public void LoadSettings(AppSettings cfg,string szKey)
			{
				szKey					+= Index+".";
				Checked					= cfg.Get(szKey+"checked",true);
				Type					= cfg.Get(szKey+"type",(Index==0)?0:1);
				Reference				= cfg.Get(szKey+"reference",0);
				Trace					= cfg.Get(szKey+"trace",0);
				Frequency				= cfg.Get(szKey+"Frequency",Ctrl.Conf.FreqCenter.Value);
				Magnitude				= cfg.Get(szKey+"Magnitude",Ctrl.Conf.Y2M(50,100));
				Track					= cfg.Get(szKey+"Track",false);
				Link					= cfg.Get(szKey+"Link",-1);
				OnEventConfig();
			}

			/// <summary>
			/// Disposes the menu, label and timers that the marker created, then the base control.
			/// </summary>
			protected override void Dispose(bool a_)
			{
				if(a_){
					try {
						if( ctx!=null )	{ ctx.Dispose(); ctx = null; }
						if( lbl!=null )	{ lbl.Dispose(); lbl = null; }
						if( tmr!=null ) { tmr.Dispose(); tmr = null; }
						if( tmrCfg!=null ) { tmrCfg.Dispose(); tmrCfg = null; }
						if( tmrMove!=null ) { tmrMove.Dispose(); tmrMove = null; }
					} finally { base.Dispose(true); }
				} else base.Dispose(false);
			}
		}

		ToolStripButton				btnEdit;
		public ToolStrip	toolStrip2;
		public DataGridView	dgv;
		ToolStripButton				btnSearchUp;
		ToolStripButton				btnSearchDown;
		ToolStripButton				btnSearchLeft;
		ToolStripButton				btnSearchRight;
		ToolStripDropDownButton		toolStripDropDownButton1;
		ToolStripMenuItem	btnMoveRight;
		ToolStripMenuItem	btnMoveLeft;
		ToolStripMenuItem	btnMoveUp;
		ToolStripMenuItem	btnMoveDown;
        ToolStripSeparator toolStripSeparator1;
		ToolStripButton btnPeak;
		ToolStripButton btnMin;
        ToolStripSeparator toolStripSeparator2;
		ContextMenuStrip			ctxSettings;
		ToolStripDropDownButton		mnuSettings;
		ToolStripButton				btnMinus;
		ToolStripButton				btnPlus;
		ToolStripDropDownButton		mnuEdits;
		ToolStripMenuItem			btnAdd;
		ToolStripMenuItem			btnRem;
		ToolStripMenuItem			btnClear;
		DataGridViewTextBoxColumn	colNumber;
		DataGridViewButtonColumn	colCheck;
		DataGridViewComboBoxColumn	colType;
		DataGridViewComboBoxColumn	colRef;
		DataGridViewComboBoxColumn	colTrace;
		DataGridViewButtonColumn	colTrack;
		DataGridViewComboBoxColumn	colLink;
		DataGridViewTextBoxColumn	colStimulus;
        ToolStripButton btnHide;
		DataGridViewTextBoxColumn	colResponse;
		ToolStripMenuItem btnAdd100;
		IContainer				components	= null;

		Point			pAdd;
		OOSpectrum		Ctrl;
		Control			pnlPlot;

		/// <summary>
		/// These delegates are kept so Dispose can detach the exact handlers it attached.
		/// </summary>
		EventHandler	pEventPlotResize;
		SimpleEvent		pEventStatus;
		SimpleEvent		pEventConfig;

		/// <summary>
		/// Builds the designer layout, sets icons, fills the settings drop-down from Conf, applies
		/// the configuration and the initial edit state, and only then subscribes to the panel and
		/// spectrum events. Any exception disposes the control and rethrows.
		/// </summary>
		public UCSpectrumMarkers(OOSpectrum Ctrl,Control pnlPlot)
		{
try {
			this.Ctrl				= Ctrl;
			this.pnlPlot			= pnlPlot;

			InitializeComponent();

			btnEdit.Image			= Utils.imgList["edit"];
			btnPeak.Image			= Utils.imgList["peakmax"];
			btnMin.Image			= Utils.imgList["peakmin"];
			btnSearchUp.Image		= Utils.imgList["peakup"];
			btnSearchDown.Image		= Utils.imgList["peakdown"];
			btnSearchLeft.Image		= Utils.imgList["peakleft"];
			btnSearchRight.Image	= Utils.imgList["peakright"];
			btnMoveUp.Image			= Utils.imgList["up"];
			btnMoveDown.Image		= Utils.imgList["down"];
			btnMoveLeft.Image		= Utils.imgList["left"];
			btnMoveRight.Image		= Utils.imgList["right"];

			mnuEdits.Image			= Utils.imgList["options"];
			mnuSettings.Image		= Utils.imgList["options"];
			// Each settings entry is built from a Conf setting: search limits, threshold,
			// excursion and move step.
			mnuSettings.DropDownItems.Add(new OOTSLogic(Ctrl.Conf.SearchLimits));
			mnuSettings.DropDownItems.Add(new UCTSCboLbl(Ctrl.Conf.SearchThr,200,4));
			mnuSettings.DropDownItems.Add(new UCTSCboLbl(Ctrl.Conf.SearchExcursion,200,4));
			mnuSettings.DropDownItems.Add(new ToolStripSeparator());
			mnuSettings.DropDownItems.Add(new UCTSCboLbl(Ctrl.Conf.MoveStep,200,4));

			Utils.Helper.Add(dgv,"spectrum.markers");
			
			Dock					= DockStyle.Fill;
			// Adding is off before the grid first binds (in OnEventConfig): else Mono rebuilds its new-row
			// line there while AllowAdd turns adding off, and keeps it, so every loaded row is put before
			// it at one index, and an editor stays over the second row's number.
			dgv.AllowUserToAddRows	= false;
			OnEventConfig();
			// Applies the edit button's state once at start, with null arguments.
			btnEdit_CheckedChanged(null,null);
			pEventPlotResize		= new EventHandler(OnPlotResize);
			pnlPlot.Resize			+= pEventPlotResize;
			pEventStatus			= new SimpleEvent(OnEventStatus);
			Ctrl.EventStatus		+= pEventStatus;
			pEventConfig			= new SimpleEvent(OnEventConfig);
			Ctrl.EventConfig		+= pEventConfig;
			btnAdd100.Visible=Utils.AttilaTheHun;
} catch { base.Dispose(true); throw; }

		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCSpectrumMarkers));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.btnEdit = new System.Windows.Forms.ToolStripButton();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.mnuEdits = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.btnRem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnClear = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.btnPeak = new System.Windows.Forms.ToolStripButton();
			this.btnMin = new System.Windows.Forms.ToolStripButton();
			this.btnSearchUp = new System.Windows.Forms.ToolStripButton();
			this.btnSearchDown = new System.Windows.Forms.ToolStripButton();
			this.btnSearchLeft = new System.Windows.Forms.ToolStripButton();
			this.btnSearchRight = new System.Windows.Forms.ToolStripButton();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnMoveUp = new System.Windows.Forms.ToolStripMenuItem();
			this.btnMoveDown = new System.Windows.Forms.ToolStripMenuItem();
			this.btnMoveRight = new System.Windows.Forms.ToolStripMenuItem();
			this.btnMoveLeft = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuSettings = new System.Windows.Forms.ToolStripDropDownButton();
			this.ctxSettings = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.btnHide = new System.Windows.Forms.ToolStripButton();
			this.dgv = new System.Windows.Forms.DataGridView();
			this.colNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colCheck = new System.Windows.Forms.DataGridViewButtonColumn();
			this.colType = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colRef = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colTrace = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colTrack = new System.Windows.Forms.DataGridViewButtonColumn();
			this.colLink = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colStimulus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colResponse = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnAdd100 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
			this.SuspendLayout();
			// 
			// btnEdit
			// 
			this.btnEdit.CheckOnClick = true;
			this.btnEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnEdit.Image")));
			this.btnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(47, 22);
			this.btnEdit.Text = "Edit";
			this.btnEdit.ToolTipText = "Edit markers";
			this.btnEdit.CheckedChanged += new System.EventHandler(this.btnEdit_CheckedChanged);
			// 
			// toolStrip2
			// 
			this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnEdit,
            this.mnuEdits,
            this.toolStripSeparator1,
            this.btnPeak,
            this.btnMin,
            this.btnSearchUp,
            this.btnSearchDown,
            this.btnSearchLeft,
            this.btnSearchRight,
            this.toolStripDropDownButton1,
            this.toolStripSeparator2,
            this.mnuSettings,
            this.btnHide});
			this.toolStrip2.Location = new System.Drawing.Point(0, 0);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(760, 25);
			this.toolStrip2.Stretch = true;
			this.toolStrip2.TabIndex = 4;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// mnuEdits
			// 
			this.mnuEdits.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.mnuEdits.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnRem,
            this.btnClear,
            this.btnAdd100});
			this.mnuEdits.Image = ((System.Drawing.Image)(resources.GetObject("mnuEdits.Image")));
			this.mnuEdits.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuEdits.Name = "mnuEdits";
			this.mnuEdits.Size = new System.Drawing.Size(29, 22);
			this.mnuEdits.Text = "Edit";
			this.mnuEdits.Visible = false;
			// 
			// btnAdd
			// 
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(152, 22);
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRem
			// 
			this.btnRem.Name = "btnRem";
			this.btnRem.Size = new System.Drawing.Size(152, 22);
			this.btnRem.Text = "Remove";
			this.btnRem.ShortcutKeyDisplayString = "Del";
			this.btnRem.ShowShortcutKeys = true;
			this.btnRem.Click += new System.EventHandler(this.btnRem_Click);
			// 
			// btnClear
			// 
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(152, 22);
			this.btnClear.Text = "Remove All";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// btnPeak
			// 
			this.btnPeak.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPeak.Image = ((System.Drawing.Image)(resources.GetObject("btnPeak.Image")));
			this.btnPeak.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPeak.Name = "btnPeak";
            this.btnPeak.Size = new System.Drawing.Size(23, 22);
			this.btnPeak.ToolTipText = "Peak (Page Up)";
			this.btnPeak.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnMin
			// 
			this.btnMin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnMin.Image = ((System.Drawing.Image)(resources.GetObject("btnMin.Image")));
			this.btnMin.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnMin.Name = "btnMin";
            this.btnMin.Size = new System.Drawing.Size(23, 22);
			this.btnMin.ToolTipText = "Minimum (Page Down)";
			this.btnMin.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnSearchUp
			// 
			this.btnSearchUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSearchUp.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchUp.Image")));
			this.btnSearchUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSearchUp.Name = "btnSearchUp";
			this.btnSearchUp.Size = new System.Drawing.Size(23, 22);
			this.btnSearchUp.ToolTipText = "Peak Higher (Ctrl+Up)";
			this.btnSearchUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnSearchDown
			// 
			this.btnSearchDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSearchDown.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchDown.Image")));
			this.btnSearchDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSearchDown.Name = "btnSearchDown";
			this.btnSearchDown.Size = new System.Drawing.Size(23, 22);
			this.btnSearchDown.ToolTipText = "Peak Lower (Ctrl+Down)";
			this.btnSearchDown.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnSearchLeft
			// 
			this.btnSearchLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSearchLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchLeft.Image")));
			this.btnSearchLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSearchLeft.Name = "btnSearchLeft";
            this.btnSearchLeft.Size = new System.Drawing.Size(23, 22);
			this.btnSearchLeft.Text = "3";
			this.btnSearchLeft.ToolTipText = "Peak Left (Ctrl+Left)";
			this.btnSearchLeft.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnSearchRight
			// 
			this.btnSearchRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSearchRight.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchRight.Image")));
			this.btnSearchRight.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSearchRight.Name = "btnSearchRight";
			this.btnSearchRight.Size = new System.Drawing.Size(23, 22);
			this.btnSearchRight.ToolTipText = "Peak Right (Ctrl+Right)";
			this.btnSearchRight.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMoveUp,
            this.btnMoveDown,
            this.btnMoveRight,
            this.btnMoveLeft});
			this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
			this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size = new System.Drawing.Size(50, 22);
			this.toolStripDropDownButton1.Text = "Move";
			this.toolStripDropDownButton1.DropDownOpening += new System.EventHandler(this.toolStripDropDownButton1_DropDownOpening);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(105, 22);
			this.btnMoveUp.Text = "Up";
			this.btnMoveUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(105, 22);
			this.btnMoveDown.Text = "Down";
			this.btnMoveDown.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnMoveRight
			// 
			this.btnMoveRight.Name = "btnMoveRight";
			this.btnMoveRight.Size = new System.Drawing.Size(105, 22);
			this.btnMoveRight.Text = "Right";
			this.btnMoveRight.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnMoveLeft
			// 
			this.btnMoveLeft.Name = "btnMoveLeft";
			this.btnMoveLeft.Size = new System.Drawing.Size(105, 22);
			this.btnMoveLeft.Text = "Left";
			this.btnMoveLeft.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// mnuSettings
			// 
			this.mnuSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.mnuSettings.DropDown = this.ctxSettings;
			this.mnuSettings.Image = ((System.Drawing.Image)(resources.GetObject("mnuSettings.Image")));
			this.mnuSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuSettings.Name = "mnuSettings";
			this.mnuSettings.Size = new System.Drawing.Size(62, 22);
			this.mnuSettings.Text = "Settings";
			// 
			// ctxSettings
			// 
			this.ctxSettings.Name = "ctxSettings";
			this.ctxSettings.OwnerItem = this.mnuSettings;
			this.ctxSettings.Size = new System.Drawing.Size(61, 4);
			this.ctxSettings.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.ctxSettings_Closing);
			// 
			// btnHide
			// 
			this.btnHide.CheckOnClick = true;
			this.btnHide.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnHide.Image = ((System.Drawing.Image)(resources.GetObject("btnHide.Image")));
			this.btnHide.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnHide.Name = "btnHide";
			this.btnHide.Size = new System.Drawing.Size(53, 22);
			this.btnHide.Text = "Hide All";
			this.btnHide.CheckedChanged += new System.EventHandler(this.btnHide_CheckedChanged);
			// 
			// dgv
			// 
            this.dgv.AllowUserToResizeRows = false;
			this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colNumber,
            this.colCheck,
            this.colType,
            this.colRef,
            this.colTrace,
            this.colTrack,
            this.colLink,
            this.colStimulus,
            this.colResponse});
			this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgv.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgv.Location = new System.Drawing.Point(0, 25);
			this.dgv.MultiSelect = false;
			this.dgv.Name = "dgv";
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv.RowHeadersWidth = 60;
            this.dgv.ShowCellErrors = false;
			this.dgv.ShowRowErrors = false;
			this.dgv.Size = new System.Drawing.Size(760, 127);
			this.dgv.TabIndex = 5;
			this.dgv.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dgv_UserDeletingRow);
			this.dgv.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellDoubleClick);
			this.dgv.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgv_RowsAdded);
			this.dgv.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgv_CellPainting);
			this.dgv.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgv_DefaultValuesNeeded);
			this.dgv.CurrentCellChanged += new System.EventHandler(this.dgv_CurrentCellChanged);
			this.dgv.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgv_DataError);
			this.dgv.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgv_RowsRemoved);
			this.dgv.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellContentClick);
			// 
			// colNumber
			// 
			this.colNumber.FillWeight = 50F;
			this.colNumber.HeaderText = "Num";
			this.colNumber.Name = "colNumber";
			this.colNumber.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colCheck
			// 
			this.colCheck.FillWeight = 50F;
			this.colCheck.HeaderText = "Show";
			this.colCheck.Name = "colCheck";
			this.colCheck.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colCheck.ToolTipText = "Show marker";
			// 
			// colType
			// 
			this.colType.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
			this.colType.FillWeight = 80F;
			this.colType.HeaderText = "Type";
			this.colType.Items.AddRange(new object[] {
            "Normal",
            "Delta",
            "Fixed"});
			this.colType.Name = "colType";
			this.colType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// colRef
			// 
			this.colRef.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
			this.colRef.FillWeight = 50F;
			this.colRef.HeaderText = "Ref";
			this.colRef.Name = "colRef";
			this.colRef.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colRef.ToolTipText = "Reference marker";
			// 
			// colTrace
			// 
			this.colTrace.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
			this.colTrace.FillWeight = 50F;
			this.colTrace.HeaderText = "Trace";
			this.colTrace.Name = "colTrace";
			this.colTrace.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colTrace.ToolTipText = "Trace";
			// 
			// colTrack
			// 
			this.colTrack.FillWeight = 50F;
			this.colTrack.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.colTrack.HeaderText = "Peak Track";
			this.colTrack.Name = "colTrack";
			this.colTrack.ReadOnly = true;
			this.colTrack.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colTrack.ToolTipText = "Peak Track";
			// 
			// colLink
			// 
			this.colLink.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
			this.colLink.FillWeight = 50F;
			this.colLink.HeaderText = "Link to";
			this.colLink.MinimumWidth = 10;
			this.colLink.Name = "colLink";
			this.colLink.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// colStimulus
			// 
			this.colStimulus.HeaderText = "Frequency";
			this.colStimulus.Name = "colStimulus";
			this.colStimulus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colResponse
			// 
			this.colResponse.HeaderText = "Amplitude";
			this.colResponse.Name = "colResponse";
			this.colResponse.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// btnAdd100
			// 
			this.btnAdd100.Name = "btnAdd100";
			this.btnAdd100.Size = new System.Drawing.Size(152, 22);
			this.btnAdd100.Text = "Add 100";
			this.btnAdd100.Click += new System.EventHandler(this.btnAdd100_Click);
			// 
			// UCSpectrumMarkers
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgv);
			this.Controls.Add(this.toolStrip2);
			this.Name = "UCSpectrumMarkers";
			this.Size = new System.Drawing.Size(760, 152);
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Counts real rows, leaving out the new-row placeholder, and allows adding below a limit
		/// of 1000 or 100 depending on Utils.AttilaTheHun. User adding is turned on only in edit
		/// mode. Example: with adding on and RowCount 101 the count is 100, which is not below 100,
		/// so adding is turned off.
		/// </summary>
		public bool AllowAdd()
		{
			bool rv;
			int i = dgv.RowCount;
			if(dgv.AllowUserToAddRows)i--;
			rv = (i < (Utils.AttilaTheHun ? 1000 : 100));
			if(rv && btnEdit.Checked) {
				dgv.AllowUserToAddRows=true;
			} else {
				dgv.AllowUserToAddRows=false;
			}
			btnAdd.Enabled	= rv;
			return rv;
		}

		/// <summary>
		/// The saved count leaves out the new-row placeholder, and each real row's marker writes
		/// its own keys.
		/// </summary>
		public void SaveSettings(AppSettings cfg,string szKey)
		{
			int n = dgv.RowCount;
			if(dgv.AllowUserToAddRows)n--;
			cfg.Set(szKey+".count",n);
			for(int i = 0; i < dgv.RowCount; ++i)
			{
				if(dgv.Rows[i].IsNewRow)continue;
				((UCSpectrumMarker)dgv.Rows[i].Tag).SaveSettings(cfg,szKey);
			}
		}

		public void LoadSettings(AppSettings cfg,string szKey)
		{
			// The count is kept between 1 and 100, whatever limit AllowAdd uses. The rows are
			// added to any rows already present.
			int n = cfg.Get(szKey+".count",1);
			if(n < 1)n = 1;
			if(n > 100)n = 100;
			dgv.Rows.Add(n);
			// Every real row, old or new, must already hold its marker in Tag, and each loads by
			// its own index.
			for(int i = 0; i < dgv.RowCount; ++i)
			{
				if(dgv.Rows[i].IsNewRow)continue;
				((UCSpectrumMarker)dgv.Rows[i].Tag).LoadSettings(cfg,szKey);
			}
			// Reapplies the edit state, which also decides whether the new-row placeholder is
			// shown.
			btnEdit_CheckedChanged(null,null);
		}

		/// <summary>
		/// Empty handler; the constructor attaches it to the panel's Resize event and Dispose
		/// removes it.
		/// </summary>
		void OnPlotResize(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rebuilds the choice lists from the real rows. Example: three rows give Ref M1, M2, M3
		/// and Link OFF, M1, M2, M3. It then renames each marker and reapplies the add limit.
		/// </summary>
		void UpdateCount()
		{
			colRef.Items.Clear();
			colLink.Items.Clear();
			colLink.Items.Add("OFF");
			for(int i=0;i < dgv.RowCount; ++i)
			{
				if(dgv.Rows[i].IsNewRow)continue;
				colRef.Items.Add("M"+(i+1));
				colLink.Items.Add("M"+(i+1));
				if(dgv.Rows[i].Tag == null)continue;
				((UCSpectrumMarker)dgv.Rows[i].Tag).UpdateName();
			}
			AllowAdd();
		}

		/// <summary>
		/// Detaches the handlers from the plot panel and the spectrum object, so those objects no
		/// longer hold or call this control once it is disposed.
		/// </summary>
		protected override void Dispose(bool a_)
			{
				if(a_){
					try {
						if( ctxSettings!=null )	{ ctxSettings.Dispose(); ctxSettings = null; }
						if( pEventPlotResize!=null )	{ pnlPlot.Resize-=pEventPlotResize; pEventPlotResize = null; }
						if( pEventStatus!=null )	{ Ctrl.EventStatus-=pEventStatus; pEventStatus = null; }
						if( pEventConfig!=null )	{ Ctrl.EventConfig-=pEventConfig; pEventConfig = null; }
						if( components!=null )	{ components.Dispose(); components = null; }
					} finally { base.Dispose(true); }
				} else base.Dispose(false);
			}
	}
}
