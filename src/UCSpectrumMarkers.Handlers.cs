/*
 * Keeps a spectrum plot's marker glyphs in step with a marker table. Each grid row carries a small
 * control in its Tag, drawn on the plot panel; the control is created when a row without one
 * appears and disposed once its row has left the grid. Table edits, menu commands, keys, drags and
 * new data all end by setting the marker's frequency or level and calling Place, which maps them
 * to plot pixels. Search scans the marker's trace bins inside the shown span and refines most hits
 * with ExactPeak. Three one-shot timers defer placing, config refresh and drag following, and the
 * grid's Tag is the hide-all flag that Place reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// The marker table's handlers and each marker's: add, remove, peak and minimum search, search
	/// up/down/left/right, move, copy to the frequency or level settings, edit in the table.
	/// </summary>
	public partial class UCSpectrumMarkers
	{
		partial class UCSpectrumMarker
		{
			/// <summary>The marker glyph: an arrow over the point, filled while selected.</summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				OOSpectrumChannel ch = Channel;
				// With no trace, the glyph takes the plot's text colour.
				Color c = ch != null ? ch.Draw.Color : Ctrl.Conf.DrawText.Color;
				// A triangle with its apex at the bottom centre, so the apex points at the
				// marker's point once Place sets Location.
				Point[] rg = { new Point(1, 1), new Point(Width - 2, 1), new Point(Width / 2, Height - 1) };
				if(Selected || Focused)
					using(Brush b = new SolidBrush(c)) e.Graphics.FillPolygon(b, rg);
				using(Pen p = new Pen(c, 2)) e.Graphics.DrawPolygon(p, rg);
			}

			/// <summary>Puts the glyph on the marker's point and the label above it.</summary>
			public void Place()
			{
				// The column fields are assigned only after construction in dgv_RowsAdded, and a
				// removed row has no grid, so placing waits for both.
				if(colType == null || Row.DataGridView == null) return;
				double m = Magnitude;
				// A glyph is shown only when its row is checked, the grid's hide-all Tag is clear,
				// the row is a real row and a level exists.
				bool f = Checked && dgv.Tag == null && !Row.IsNewRow && !double.IsNaN(m);
				double x = 0, y = 0;
				if(f) {
					x = Ctrl.Conf.Hz2X(Frequency, pnlPlot.Width);
					y = Ctrl.Conf.M2Y(m, pnlPlot.Height);
					// An off-panel frequency hides the glyph, but the level is clamped instead:
					// with a glyph height of 10, a y of -30 becomes 10, so the glyph stays inside
					// the panel.
					f = x >= 0 && x < pnlPlot.Width;
					y = Math.Max(Height, Math.Min(pnlPlot.Height, y));
				}
				Visible = f;
				lbl.Visible = f;
				if(!f) return;
				lbl.Text = (string)Row.Cells[colNumber.Index].Value;
				Location = new Point((int)x - Width / 2, (int)y - Height);
				// The label sits above the glyph; if that would cross the panel's top (ly below
				// 0), it moves to 2 pixels under the point.
				int ly = (int)y - Height - lbl.Height;
				lbl.Location = new Point((int)x - lbl.Width / 2, ly < 0 ? (int)y + 2 : ly);
				Invalidate();
			}

			void Set(double hz, double db)
			{
				SetFrequency(hz);
				// A Type 2 marker keeps the level it is given; any other type reads its level
				// again at the new frequency.
				if(Type == 2) SetMagnitude(db);
				else UpdateMagnitude();
				Place();
			}

			/// <summary>
			/// Searches the marker's trace over the shown span: 0 peak, 1 minimum, 2 the next
			/// peak higher, 3 the next lower, 4 the nearest peak left, 5 right. Peaks are local
			/// maxima above the search threshold when search limits are on.
			/// </summary>
			public void Search(int kind)
			{
				OOSpectrumChannel ch = Channel;
				// Peak tests look at neighbours, so fewer than two bins gives nothing to search.
				if(ch == null || ch.DMag == null || ch.NMag < 2) return;
				double[] d = ch.DMag;
				// The span may be set with start above stop. Ceiling and floor keep only whole
				// bins inside it, so a span of bins 10.3 to 50.7 scans 11 through 50.
				int i0 = Math.Max(0, (int)Math.Ceiling(ch.Hz2I(Math.Min(Ctrl.Conf.FreqStart.Value, Ctrl.Conf.FreqStop.Value))));
				int i1 = Math.Min(d.Length - 1, (int)Math.Floor(ch.Hz2I(Math.Max(Ctrl.Conf.FreqStart.Value, Ctrl.Conf.FreqStop.Value))));
				// Without search limits every local maximum counts and no excursion is needed.
				double thr = Ctrl.Conf.SearchLimits.Checked ? ch.SearchThr : double.MinValue;
				double ex = Ctrl.Conf.SearchLimits.Checked ? Ctrl.Conf.SearchExcursion.Value : 0;
				double cur = Magnitude, hz = Frequency;
				int best = -1, lo = -1;
				for(int n = i0; n <= i1; n++) {
					// Left walks down from i1 and right walks up from i0. Together with lo only
					// tracking bins beyond the marker, the first peak that qualifies is the
					// nearest on that side.
					int i = kind == 4 ? i0 + i1 - n : n;
					if(kind == 1) {
						if(best < 0 || d[i] < d[best]) best = i;
						continue;
					}
					// Left and right go out from the marker: lo is the lowest bin on the way
					if(kind >= 4 && (kind == 4 ? ch.I2Hz(i) < hz - ch.Resolution / 2 : ch.I2Hz(i) > hz + ch.Resolution / 2) && (lo < 0 || d[i] < d[lo])) lo = i;
					// The bin must be strictly above its left neighbour but only at least its
					// right one, so a flat top counts once, at its leftmost bin. The end bins
					// compare one side only.
					bool fPeak = (i == 0 || d[i] > d[i - 1]) && (i == d.Length - 1 || d[i] >= d[i + 1]);
					if(!fPeak || d[i] < thr) continue;
					switch(kind) {
						case 0: if(best < 0 || d[i] > d[best]) best = i; break;
						// Next higher is the lowest peak still above the marker's level. The 1e-9
						// margin keeps the marker's own peak from qualifying; case 3 mirrors this
						// downwards.
						case 2: if(d[i] > cur + 1e-9 && (best < 0 || d[i] < d[best])) best = i; break;
						case 3: if(d[i] < cur - 1e-9 && (best < 0 || d[i] > d[best])) best = i; break;
						case 4:
						case 5:
							// the next peak rises the excursion above lo, and its exact place stays on its own
							// hill: pulled up onto a higher one (the marker's own peak), it is a shoulder of that
							if(best >= 0 || lo < 0 || d[i] - d[lo] < ex) break;
							// For example, with lo at -80 dB and an excursion of 6, a peak at -73
							// dB passes. If its refined place rounds to a higher bin, best stays
							// -1 and the walk goes on to the next peak.
							double p = i, m = 0;
							ch.ExactPeak(i, ref p, ref m);
							if(d[(int)Math.Round(p)] <= d[i]) best = i;
							break;
					}
				}
				// With nothing found the marker stays where it is. btnAdd100_Click relies on this
				// to detect that no lower peak is left.
				if(best < 0) return;
				// pm is filled by ExactPeak, but a fixed marker takes the bin's own level d[best].
				double pi = best, pm = d[best];
				if(kind != 1) ch.ExactPeak(best, ref pi, ref pm);
				Frequency = ch.I2Hz(pi);
				if(Type == 2) Magnitude = d[best];
			}

			/// <summary>One step: a pixel or a bin in frequency; in level a tenth of a division for fixed markers.</summary>
			public void MoveBy(int dx, int dy)
			{
				OOSpectrumChannel ch = Channel;
				double step;
				// A non-zero MoveStep steps one bin. Otherwise one pixel of span is used: 1 MHz
				// over a 1001-pixel panel gives 1 kHz. Math.Max keeps a panel of width 1 or less
				// from dividing by zero.
				if(Ctrl.Conf.MoveStep.Index != 0 && ch != null && ch.NMag > 1) step = ch.Resolution;
				else step = Math.Abs(Ctrl.Conf.FreqStop.Value - Ctrl.Conf.FreqStart.Value) / Math.Max(1, pnlPlot.Width - 1);
				if(dx != 0) Frequency = Frequency + dx * step;
				// Level moves in screen pixels: the level is converted to y, dy is subtracted (y
				// grows downwards, so positive dy goes up) and the result is converted back. Only
				// fixed markers move in level.
				if(dy != 0 && Type == 2) Magnitude = Ctrl.Conf.Y2M(Ctrl.Conf.M2Y(Magnitude, pnlPlot.Height) - dy, pnlPlot.Height);
			}

			bool Move(Keys kk)
			{
				// Masking drops the modifiers, which the arrow cases then test themselves.
				// Returning true tells the caller the key was used.
				switch(kk & Keys.KeyCode) {
					case Keys.PageUp:   Search(0); return true;
					case Keys.PageDown: Search(1); return true;
					case Keys.Delete:   OnRemoveClick(null, null); return true;
					case Keys.Left:     if((kk & Keys.Control) != 0) Search(4); else MoveBy(-1, 0); return true;
					case Keys.Right:    if((kk & Keys.Control) != 0) Search(5); else MoveBy(1, 0); return true;
					case Keys.Up:       if((kk & Keys.Control) != 0) Search(2); else MoveBy(0, 1); return true;
					case Keys.Down:     if((kk & Keys.Control) != 0) Search(3); else MoveBy(0, -1); return true;
				}
				return false;
			}

			void OnCtxOpening(object o, System.ComponentModel.CancelEventArgs e)
			{
				// The first menu item is titled with the marker's 1-based row number.
				ctx.Items[0].Text = "Marker " + (Index + 1);
			}

			void OnSearchClicked(object o, ToolStripItemClickedEventArgs e)
			{
				// The submenu item's position is used directly as the Search kind, so the items
				// must stay in kind order 0 to 5.
				Search(((ToolStripMenuItem)o).DropDownItems.IndexOf(e.ClickedItem));
			}

			void OnMoveOpening(object o, EventArgs e)
			{
				ToolStripMenuItem mnu = (ToolStripMenuItem)o;
				mnu.DropDownItems[0].Enabled = Type == 2;
				mnu.DropDownItems[1].Enabled = Type == 2;
			}

			void OnMoveClicked(object o, ToolStripItemClickedEventArgs e)
			{
				int i = ((ToolStripMenuItem)o).DropDownItems.IndexOf(e.ClickedItem);
				// Item positions map to directions: 0 up, 1 down, 2 left, 3 right.
				MoveBy(i == 2 ? -1 : i == 3 ? 1 : 0, i == 0 ? 1 : i == 1 ? -1 : 0);
			}

			void OnCopyClicked(object o, ToolStripItemClickedEventArgs e)
			{
				// Positions 0 to 2 copy the frequency to start, stop or centre. Position 4 copies
				// the level, converted to display units, to the top of the scale, unless it is
				// NaN.
				switch(((ToolStripMenuItem)o).DropDownItems.IndexOf(e.ClickedItem)) {
					case 0: Ctrl.Conf.SetFreqStart(Frequency); break;
					case 1: Ctrl.Conf.SetFreqStop(Frequency); break;
					case 2: Ctrl.Conf.SetFreqCenter(Frequency); break;
					case 4: if(!double.IsNaN(Magnitude)) Ctrl.Conf.MagTop.Value = Ctrl.Conf.M2U(Magnitude); break;
				}
			}

			void OnRemoveClick(object o, EventArgs e)
			{
				// The new-row line cannot be removed; removing a real row leads dgv_RowsRemoved to
				// dispose this glyph.
				if(!Row.IsNewRow && Row.DataGridView != null) dgv.Rows.Remove(Row);
			}

			void OnTimer(object o, EventArgs e)
			{
				// Stopping at the first tick makes the timer one-shot: each Start yields one
				// deferred Place.
				tmr.Stop();
				Place();
			}

			void OnTimerCfg(object o, EventArgs e)
			{
				tmrCfg.Stop();
				// The row may have left the grid before the deferred refresh fires.
				if(Row.DataGridView == null) return;
				UpdateName();
				UpdateFrequency();
				UpdateMagnitude();
				OnEventStyle();
				Place();
			}

			void OnTimerMove(object o, EventArgs e)
			{
				tmrMove.Stop();
				// The drag reads the cursor when the timer fires, not at each mouse event. x gives
				// the frequency, and y gives the level for fixed markers only.
				Point pt = pnlPlot.PointToClient(Cursor.Position);
				Frequency = Ctrl.Conf.X2Hz(pt.X, pnlPlot.Width);
				if(Type == 2) Magnitude = Ctrl.Conf.Y2M(pt.Y, pnlPlot.Height);
			}

			void PnlPlotResize(object o, EventArgs e)
			{
				// Resizes only start the timer; placing happens in OnTimer.
				if(tmr != null) tmr.Start();
			}

			void OnMouseDown2(object o, MouseEventArgs e)
			{
				// A press selects this marker's row at its stimulus cell. A left press also
				// records where a drag starts.
				Focus();
				if(Row.DataGridView != null && colStimulus != null) dgv.CurrentCell = Row.Cells[colStimulus.Index];
				if(e.Button == MouseButtons.Left) pDown = e.Location;
			}

			void OnMouseMove2(object o, MouseEventArgs e)
			{
				// A negative pDown.X means no left press has been recorded, so no drag follows.
				if(pDown.X < 0 || e.Button != MouseButtons.Left) return;
				tmrMove.Start();
			}

			void OnMouseDoubleClick2(object o, MouseEventArgs e)
			{
				Search(0);
			}

			void OnMouseEnter2(object o, EventArgs e)
			{
				lbl.BorderStyle = BorderStyle.Fixed3D;
			}

			void OnMouseLeave2(object o, EventArgs e)
			{
				lbl.BorderStyle = BorderStyle.FixedSingle;
			}

			public void OnEventStyle()
			{
				if(lbl == null) return;
				OOSpectrumChannel ch = Channel;
				// The label takes the plot's background and font and its trace's colour, falling
				// back to the text colour as the glyph does.
				lbl.BackColor = Ctrl.Conf.DrawBack.Color;
				lbl.ForeColor = ch != null ? ch.Draw.Color : Ctrl.Conf.DrawText.Color;
				lbl.Font = Ctrl.Conf.DrawStyle.PlotFont;
				Invalidate();
			}

			void OnEventConfig()
			{
				// Config changes are coalesced through tmrCfg into one OnTimerCfg refresh.
				if(tmrCfg != null) tmrCfg.Start();
			}

			/// <summary>New data: a tracking marker follows the peak; every marker reads its level again.</summary>
			void OnEventStatus()
			{
				if(Row.DataGridView == null || Row.IsNewRow) return;
				if(Track) {
					// fAutoPeak is raised only for the length of this search.
					fAutoPeak = true;
					Search(0);
					fAutoPeak = false;
				}
				UpdateMagnitude();
				Place();
			}

			bool IsMine(int row, int col)
			{
				// Only events on this row, when it is a real row still in the grid, and on a real
				// column belong to this marker.
				return Row.DataGridView != null && row == Index && !Row.IsNewRow && col >= 0;
			}

			void dgv_CellValidating(object o, DataGridViewCellValidatingEventArgs e)
			{
				if(!IsMine(e.RowIndex, e.ColumnIndex)) return;
				if(e.ColumnIndex != colStimulus.Index && e.ColumnIndex != colResponse.Index) return;
				string sz = Convert.ToString(e.FormattedValue);
				// Empty text passes; text that does not parse cancels validation and keeps the
				// editor open.
				if(sz.Length != 0 && double.IsNaN(Utils.ParseValue(sz))) e.Cancel = true;
			}

			void dgv_CellValidated(object o, DataGridViewCellEventArgs e)
			{
				// fDirty makes each typed edit apply once.
				if(!IsMine(e.RowIndex, e.ColumnIndex) || !fDirty) return;
				fDirty = false;
				string sz = Convert.ToString(Row.Cells[e.ColumnIndex].Value);
				double v = Utils.ParseValue(sz);
				if(double.IsNaN(v)) return;
				if(e.ColumnIndex == colStimulus.Index) {
					// A Type 1 stimulus is typed as an offset from its reference marker: with the
					// reference at 10 MHz, typing 1M gives 11 MHz. A self-reference or an
					// out-of-range reference leaves the value absolute.
					if(Type == 1 && Reference != Index && Reference >= 0 && Reference < dgv.RowCount) v += this[Reference].Frequency;
					Frequency = v;
				} else if(e.ColumnIndex == colResponse.Index && Type == 2) Magnitude = Ctrl.Conf.U2M(v);
			}

			void dgv_CellValueChanged(object o, DataGridViewCellEventArgs e)
			{
				// fMyMove is raised while SetDefaults writes cells, so those writes do not come
				// back as edits.
				if(!IsMine(e.RowIndex, e.ColumnIndex) || fMyMove) return;
				if(e.ColumnIndex == colStimulus.Index || e.ColumnIndex == colResponse.Index) {
					// Mono raises CellValidated before it stores a typed value, and keeps showing the old text
					// in the open editor when a move sets the value: the editor's own text is the typed one
					if(!dgv.IsCurrentCellInEditMode || dgv.CurrentCell != Row.Cells[e.ColumnIndex]) return;
					// The editor text matching the stored value means the typed value has landed,
					// so it is applied now. Otherwise RefreshEdit shows the value a move has set.
					fDirty = Equals(dgv.CurrentCell.EditedFormattedValue, dgv.CurrentCell.Value);
					if(fDirty) dgv_CellValidated(o, e); else dgv.RefreshEdit();
					return;
				}
				// Number cells carry no setting; any other column change refreshes the marker.
				if(e.ColumnIndex == colNumber.Index) return;
				OnEventConfig();
			}

			void dgv_SelectionChanged(object o, EventArgs e)
			{
				UpdateFocus();
			}

			public void UpdateFocus()
			{
				if(lbl == null) return;
				lbl.BorderStyle = (Selected || Focused) ? BorderStyle.Fixed3D : BorderStyle.FixedSingle;
				Invalidate();
			}
		}

		UCSpectrumMarker Current
		{
			get {
				// With no current row, or only the new-row line current, the first real row's
				// marker is used.
				if(dgv.CurrentRow == null || dgv.CurrentRow.IsNewRow) {
					for(int i = 0; i < dgv.RowCount; i++)
						if(!dgv.Rows[i].IsNewRow) return (UCSpectrumMarker)dgv.Rows[i].Tag;
					return null;
				}
				return (UCSpectrumMarker)dgv.CurrentRow.Tag;
			}
		}

		/// <summary>The trace list names every trace; the markers follow the new settings.</summary>
		void OnEventConfig()
		{
			// The list is rebuilt only when the trace count changes, naming traces T1 to Tn.
			if(colTrace.Items.Count != Ctrl.Channel.Length) {
				colTrace.Items.Clear();
				for(int i = 0; i < Ctrl.Channel.Length; i++) colTrace.Items.Add("T" + (i + 1));
			}
		}

		void OnEventStatus()
		{
		}

		/// <summary>Each new row gets its marker on the plot.</summary>
		void dgv_RowsAdded(object o, DataGridViewRowsAddedEventArgs e)
		{
			// Every row without its marker: Mono reports a wrong first index when the new-row line is off.
			for(int i = 0; i < dgv.RowCount; i++) {
				// Rows already carrying a marker are skipped, so the full scan adds each marker
				// once.
				DataGridViewRow row = dgv.Rows[i];
				if(row.Tag != null) continue;
				UCSpectrumMarker uc = new UCSpectrumMarker(dgv, pnlPlot, Ctrl, row);
				// Place and IsMine read these column fields, so they are set before the marker is
				// placed.
				uc.colNumber = colNumber; uc.colCheck = colCheck; uc.colType = colType; uc.colRef = colRef;
				uc.colTrace = colTrace; uc.colStimulus = colStimulus; uc.colTrack = colTrack;
				uc.colLink = colLink; uc.colResponse = colResponse;
				row.Tag = uc;
				pnlPlot.Controls.Add(uc);
				uc.BringToFront();
				uc.lbl.BringToFront();
				// Rows added from code, as in AddMarker, arrive with empty cells and get their
				// defaults here.
				if(!row.IsNewRow && row.Cells[colType.Index].Value == null) SetDefaults(uc, row.Index);
			}
			UpdateCount();
		}

		void SetDefaults(UCSpectrumMarker uc, int idx)
		{
			uc.fMyMove = true;
			uc.Checked = true;
			uc.Track = false;
			uc.Type = 0;
			uc.Row.Cells[colRef.Index].Value = "M" + (idx + 1);
			uc.Row.Cells[colLink.Index].Value = "OFF";
			int t = 0;
			// The trace is the first trace that is both enabled and checked, otherwise the first
			// trace.
			for(int i = 0; i < Ctrl.Channel.Length; i++)
				if(Ctrl.Channel[i].Enabled && Ctrl.Channel[i].Checked) { t = i; break; }
			uc.Trace = t;
			uc.fMyMove = false;
		}

		void dgv_RowsRemoved(object o, DataGridViewRowsRemovedEventArgs e)
		{
			// The walk runs backwards because glyphs are removed from the same collection it
			// indexes.
			for(int i = pnlPlot.Controls.Count - 1; i >= 0; i--) {
				UCSpectrumMarker uc = pnlPlot.Controls[i] as UCSpectrumMarker;
				if(uc == null || uc.Row.DataGridView != null) continue;
				pnlPlot.Controls.Remove(uc);
				uc.Dispose();
			}
			UpdateCount();
		}

		void dgv_UserDeletingRow(object o, DataGridViewRowCancelEventArgs e)
		{
			e.Cancel = e.Row.IsNewRow;
		}

		void dgv_DefaultValuesNeeded(object o, DataGridViewRowEventArgs e)
		{
			e.Row.Cells[colCheck.Index].Value = "ON";
			e.Row.Cells[colType.Index].Value = colType.Items[0];
			e.Row.Cells[colRef.Index].Value = "M" + (e.Row.Index + 1);
			e.Row.Cells[colTrace.Index].Value = "T1";
			e.Row.Cells[colTrack.Index].Value = "OFF";
			e.Row.Cells[colLink.Index].Value = "OFF";
		}

		void dgv_DataError(object o, DataGridViewDataErrorEventArgs e)
		{
			// Bad cell values are dropped quietly instead of raising an exception.
			e.ThrowException = false;
		}

		/// <summary>The Show and Track buttons toggle.</summary>
		void dgv_CellContentClick(object o, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex < 0 || dgv.Rows[e.RowIndex].IsNewRow) return;
			UCSpectrumMarker uc = (UCSpectrumMarker)dgv.Rows[e.RowIndex].Tag;
			if(uc == null) return;
			// These columns toggle on click, which is why colTrack stays read-only in edit mode.
			if(e.ColumnIndex == colCheck.Index) uc.Checked = !uc.Checked;
			else if(e.ColumnIndex == colTrack.Index) uc.Track = !uc.Track;
		}

		void dgv_CellDoubleClick(object o, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex < 0 || e.ColumnIndex != colNumber.Index || dgv.Rows[e.RowIndex].IsNewRow) return;
			UCSpectrumMarker uc = (UCSpectrumMarker)dgv.Rows[e.RowIndex].Tag;
			if(uc != null) uc.Search(0);
		}

		/// <summary>The marker number shows in its trace's colour.</summary>
		void dgv_CellPainting(object o, DataGridViewCellPaintingEventArgs e)
		{
			if(e.RowIndex < 0 || e.ColumnIndex != colNumber.Index) return;
			UCSpectrumMarker uc = dgv.Rows[e.RowIndex].Tag as UCSpectrumMarker;
			if(uc != null && uc.Channel != null) e.CellStyle.ForeColor = uc.Channel.Draw.Color;
		}

		void dgv_CurrentCellChanged(object o, EventArgs e)
		{
			// Focus moved, so every glyph redraws its selected state.
			for(int i = 0; i < dgv.RowCount; i++) {
				UCSpectrumMarker uc = dgv.Rows[i].Tag as UCSpectrumMarker;
				if(uc != null) uc.UpdateFocus();
			}
		}

		/// <summary>A new marker on the highest peak of the first shown trace.</summary>
		void btnAdd_Click(object o, EventArgs e)
		{
			AddMarker();
		}

		UCSpectrumMarker AddMarker()
		{
			if(!AllowAdd()) return null;
			int i = dgv.Rows.Add();
			// dgv_RowsAdded runs inside Rows.Add and sets the Tag, so the marker exists by now.
			UCSpectrumMarker uc = (UCSpectrumMarker)dgv.Rows[i].Tag;
			if(uc == null) return null;
			// Search(0) finds the highest peak wherever it starts; the centre frequency remains
			// only if no peak is found.
			uc.Frequency = Ctrl.Conf.FreqCenter.Value;
			uc.Search(0);
			uc.OnEventStyle();
			uc.Place();
			dgv.CurrentCell = dgv.Rows[i].Cells[colStimulus.Index];
			return uc;
		}

		/// <summary>Markers on the peaks, from the highest down.</summary>
		void btnAdd100_Click(object o, EventArgs e)
		{
			UCSpectrumMarker last = null;
			// Each new marker starts on the previous one and steps to the next lower peak. When
			// the frequency is unchanged, no lower peak is left, so the duplicate is removed and
			// adding stops; at most 100 markers are added.
			for(int n = 0; n < 100; n++) {
				UCSpectrumMarker uc = AddMarker();
				if(uc == null) break;
				if(last != null) {
					uc.Frequency = last.Frequency;
					uc.Search(3);
					if(uc.Frequency == last.Frequency) { dgv.Rows.Remove(uc.Row); break; }
				}
				last = uc;
			}
		}

		void btnRem_Click(object o, EventArgs e)
		{
			if(dgv.CurrentRow != null && !dgv.CurrentRow.IsNewRow) dgv.Rows.Remove(dgv.CurrentRow);
		}

		void btnClear_Click(object o, EventArgs e)
		{
			// Removing from the end keeps the lower indices valid.
			for(int i = dgv.RowCount - 1; i >= 0; i--)
				if(!dgv.Rows[i].IsNewRow) dgv.Rows.RemoveAt(i);
		}

		/// <summary>Edit mode shows the edit menu and the new-row line, and opens the cells to editing.</summary>
		void btnEdit_CheckedChanged(object o, EventArgs e)
		{
			mnuEdits.Visible = btnEdit.Checked;
			dgv.ReadOnly = !btnEdit.Checked;
			// Track toggles only through clicks, even in edit mode.
			colTrack.ReadOnly = true;
			UpdateCount();
			// Mono keeps the new-row line as a plain row when adding rows is turned off.
			if(!dgv.AllowUserToAddRows)
				for(int i = dgv.RowCount - 1; i >= 0; i--)
					if(dgv.Rows[i].Tag == null || dgv.Rows[i].Cells[colType.Index].Value == null) dgv.Rows.RemoveAt(i);
		}

		void btnHide_CheckedChanged(object o, EventArgs e)
		{
			// A non-null grid Tag hides every glyph; Place checks it.
			dgv.Tag = btnHide.Checked ? (object)true : null;
			UpdateCount();
			for(int i = 0; i < dgv.RowCount; i++) {
				UCSpectrumMarker uc = dgv.Rows[i].Tag as UCSpectrumMarker;
				if(uc != null) uc.Place();
			}
		}

		/// <summary>The search and move buttons act on the selected marker.</summary>
		void btnUp_Click(object o, EventArgs e)
		{
			UCSpectrumMarker uc = Current;
			if(uc == null) return;
			if(o == btnPeak) uc.Search(0);
			else if(o == btnMin) uc.Search(1);
			else if(o == btnSearchUp) uc.Search(2);
			else if(o == btnSearchDown) uc.Search(3);
			else if(o == btnSearchLeft) uc.Search(4);
			else if(o == btnSearchRight) uc.Search(5);
			else if(o == btnMoveUp) uc.MoveBy(0, 1);
			else if(o == btnMoveDown) uc.MoveBy(0, -1);
			else if(o == btnMoveLeft) uc.MoveBy(-1, 0);
			else if(o == btnMoveRight) uc.MoveBy(1, 0);
		}

		void toolStripDropDownButton1_DropDownOpening(object o, EventArgs e)
		{
			UCSpectrumMarker uc = Current;
			// Left and right apply to any marker, up and down only to a fixed one.
			btnMoveLeft.Enabled = btnMoveRight.Enabled = uc != null;
			btnMoveUp.Enabled = btnMoveDown.Enabled = uc != null && uc.Type == 2;
		}

		void ctxSettings_Closing(object o, ToolStripDropDownClosingEventArgs e)
		{
			// The settings menu stays open while its items are clicked.
			if(e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) e.Cancel = true;
		}
	}
}
