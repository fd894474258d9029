/*
 * Keeps a grid of digital channels and a plot panel in step. DoRows builds one grid row per
 * channel, plus one per pin of an expanded bus, and stores the channel and pin index in hidden
 * cells that RowCh, RowPin and RowItem read back. The plot, the value columns, the hot-track tips
 * and the pattern parameter editors are all placed from those rows' display rectangles. Channel
 * and controller events rebuild the rows or start timers that redraw, and grid events (selection,
 * drag, edit, row height) write back into the channels. fRows marks rebuilds so the grid events
 * they raise are not fed back, and ReleaseResources detaches every handler and disposes the
 * timers, menus and tooltips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// The digital document: the grid lists the channels (a bus may be expanded into its pins),
    /// the plot beside it draws each grid row's signal over the view's samples, row for row.
    /// Grid columns: 0 channel index and 1 pin index (hidden, -1 for the channel row itself),
    /// 2 expand mark, 3 name, 4 edit, 5 DIO; then Type, Output, Idle and three parameters for
    /// patterns, or Trigger, X1, X2 and Value for the analyzer and the scope; the last column
    /// keeps room for the scroll bar. Hidden channels stay as thin rows under the one before.
    /// </summary>
    public partial class UCDigDoc {
	/// <summary>
	/// Columns 6 to 9 carry two layouts: the pattern set when ctrlPat is set, the trigger and
	/// cursor set when anaChannels is set.
	/// </summary>
	const int ColCh = 0, ColPin = 1, ColCtrl = 2, ColName = 3, ColEdit = 4, ColDio = 5;
	// analyzer and scope
	const int ColTrig = 6, ColX1 = 7, ColX2 = 8, ColVal = 9;
	// patterns
	const int ColType = 6, ColOutput = 7, ColIdle = 8, ColParam = 9;
	/// <summary>
	/// Height in pixels of a hidden row. Drawing, hot track, the parameter editors and the
	/// row-height handler all treat a row this short or shorter as hidden.
	/// </summary>
	const int hHidden = 4;

	/// <summary>
	/// Plot drag state set in MouseDown: 0 none, 1 left button, 4 right button.
	/// </summary>
	int fsMouse;
	/// <summary>
	/// True while the rows are rebuilt or the pattern combos refilled, so the row-height, selection
	/// and value-changed handlers return without touching the channels.
	/// </summary>
	bool fRows;
	/// <summary>
	/// True while a grid selection is copied into the channels, so the view event that copy raises
	/// only redraws instead of rebuilding the rows.
	/// </summary>
	bool fSelecting;
	/// <summary>
	/// One parameter editor per grid row from row 1 on; each editor's Tag holds its row index.
	/// </summary>
	List<UCPatDocTlpRow> rgParamRow = new List<UCPatDocTlpRow>();
	/// <summary>
	/// Every value that got pattern handlers, so UnhookValues can detach them before the rows are
	/// rebuilt.
	/// </summary>
	List<OOValue> rgHooked = new List<OOValue>();
	/// <summary>
	/// Interpreter menu, built on first use by ShowIntMenu.
	/// </summary>
	ContextMenuStrip ctxInt;

	/* ---------------------------------------------------------------- */
	// rows
	/* ---------------------------------------------------------------- */

	int RowCh(int r) {
	    // Row 0 is the hidden spacer, so it yields -1, as do out-of-range rows and cells that do
	    // not hold an int.
	    if (r < 1 || r >= dgv.Rows.Count) return -1;
	    object o = dgv.Rows[r].Cells[ColCh].Value;
	    return o is int ? (int)o : -1;
	}

	/// <summary>
	/// A channel row also yields -1 here, so callers that need a valid row check RowCh first.
	/// </summary>
	int RowPin(int r) {
	    if (r < 1 || r >= dgv.Rows.Count) return -1;
	    object o = dgv.Rows[r].Cells[ColPin].Value;
	    return o is int ? (int)o : -1;
	}

	/// <summary>
	/// Returns the channel itself for a channel row and the pin object for a pin row, or null when
	/// an index no longer fits the channels. Example: a row holding channel 2 and pin 1 gives
	/// channels.rgChannels[2].Pins[1].
	/// </summary>
	OODigPin RowItem(int r) {
	    int ch = RowCh(r);
	    if (ch < 0 || ch >= channels.Count) return null;
	    OODigChannel c = channels.rgChannels[ch];
	    int p = RowPin(r);
	    if (p < 0) return c;
	    return (c.Pins != null && p < c.Pins.Count) ? c.Pins[p] : null;
	}

	/// <summary>
	/// Rebuilds the rows from the channels; row 0 stays as the hidden spacer.
	/// </summary>
	void DoRows() {
	    // Set before any row is removed or added, so the grid events raised by the rebuild are
	    // ignored by their handlers.
	    fRows = true;
	    try {
		dgv.SuspendLayout();
		// Mono's grid moves the current cell out of each removed row and fails on it: none is current.
		dgv.CurrentCell = null;
		// Removes from the end and stops at one row, so the spacer row 0 always stays.
		while (dgv.Rows.Count > 1)
		    dgv.Rows.RemoveAt(dgv.Rows.Count - 1);
		// Detached before AddRow hooks again, so each value carries one handler per kind after a
		// rebuild.
		UnhookValues();
		// Example: a signal, then a bus with three pins that is expanded, give row 1 (0, -1), row
		// 2 (1, -1) and rows 3 to 5 (1, 0..2).
		for (int c = 0; c < channels.Count; c++) {
		    OODigChannel chn = channels.rgChannels[c];
		    AddRow(c, -1, chn);
		    if (chn.IsGroup && chn.Expanded && chn.Pins != null)
			for (int p = 0; p < chn.Pins.Count; p++)
			    AddRow(c, p, chn.Pins[p]);
		}
		dgv.ResumeLayout();
		// Built after the rows, so each editor's Tag refers to the new row indexes.
		DoParamRows();
		// The add button shows in an empty list.
		if (channels.Count == 0) {
		    // The button joins the grid's controls only once and spans the area under the headers.
		    if (btnAddHint.Parent != dgv) dgv.Controls.Add(btnAddHint);
		    btnAddHint.Top = dgv.ColumnHeadersHeight;
		    btnAddHint.Width = dgv.ClientSize.Width;
		    btnAddHint.Visible = true;
		} else
		    btnAddHint.Visible = false;
	    } finally {
		// The flag is cleared even when the rebuild throws.
		fRows = false;
	    }
	    // Runs after fRows is cleared, because the values and the plot read the new rows.
	    DoValues();
	    Redraw();
	}

	/// <summary>
	/// p is -1 for a channel row; pin is then the channel itself.
	/// </summary>
	void AddRow(int c, int p, OODigPin pin) {
	    OODigChannel chn = channels.rgChannels[c];
	    int r = dgv.Rows.Add();
	    DataGridViewRow row = dgv.Rows[r];
	    row.Cells[ColCh].Value = c;
	    row.Cells[ColPin].Value = p;
	    // Pin rows are indented by three spaces under their bus.
	    row.Cells[ColName].Value = (p >= 0 ? "   " : "") + pin.Name;
	    // The DIO cell shows a device pin for a single signal or a bus pin, and stays blank for a
	    // bus row or a pin below 0.
	    row.Cells[ColDio].Value = (p >= 0 || !chn.IsGroup) && pin.Pin >= 0 ? pin.Pin.ToString() : "";
	    row.Cells[ColCtrl].Value = this.imgCtrl;
	    if (ColEdit < dgv.Columns.Count) row.Cells[ColEdit].Value = this.imgCtrl;
	    // A height of zero or less takes the template height. A hidden pin gets hHidden, and any
	    // other pin at least hHidden, so a stored height of 2 becomes 4.
	    int h = pin.Height > 0 ? pin.Height : dgv.RowTemplate.Height;
	    row.Height = pin.Hide ? hHidden : Math.Max(hHidden, h);
	    // A colour is applied only when it is set and not fully transparent; otherwise the grid's
	    // default stays.
	    if (pin.BackColor != Color.Empty && pin.BackColor.A != 0) {
		row.DefaultCellStyle.BackColor = pin.BackColor;
	    }
	    if (pin.ForeColor != Color.Empty && pin.ForeColor.A != 0)
		row.DefaultCellStyle.ForeColor = pin.ForeColor;
	    // With a pattern controller, channel rows get their type, output and idle combos filled
	    // and hooked, and pin rows get those cells read-only.
	    if (this.ctrlPat != null && p < 0) {
		OOPatChannel pc = chn as OOPatChannel;
		if (pc != null) {
		    SetCombo(row.Cells[ColType], pc.PatType);
		    SetCombo(row.Cells[ColOutput], pc.Output);
		    SetCombo(row.Cells[ColIdle], pc.Idle);
		    HookValue(pc.PatType, this.pEventType);
		    HookValue(pc.Output, this.pEventOutput);
		    HookValue(pc.Idle, this.pEventIdle);
		}
	    } else if (this.ctrlPat != null) {
		for (int i = ColType; i <= ColIdle; i++) row.Cells[i].ReadOnly = true;
	    }
	    // The trigger mark is set only for the analyzer and only when the trigger column exists.
	    if (this.anaChannels != null && ColTrig < dgv.Columns.Count)
		row.Cells[ColTrig].Value = TrigImage(chn, p);
	    // The selection comes from the model; fRows keeps dgv_SelectionChanged from copying it
	    // back.
	    row.Selected = pin.Selected;
	}

	/// <summary>
	/// Refills the combo from the value's presets and appends the current text when the presets
	/// lack it, so the cell's value is always one of its items. A non-combo cell or a null value is
	/// left as it is.
	/// </summary>
	static void SetCombo(DataGridViewCell cell, OOValue v) {
	    DataGridViewComboBoxCell cbo = cell as DataGridViewComboBoxCell;
	    if (cbo == null || v == null) return;
	    cbo.Items.Clear();
	    for (int i = 0; i < v.Preset.Count; i++) cbo.Items.Add(v.Preset[i]);
	    string sz = v.Text;
	    if (!cbo.Items.Contains(sz)) cbo.Items.Add(sz);
	    cbo.Value = sz;
	}

	void HookValue(OOValue v, SimpleEventObject h) {
	    if (v == null || h == null) return;
	    // Removing first means a handler is attached at most once, even if the same value is
	    // hooked twice.
	    v.EventObject -= h;
	    v.EventObject += h;
	    // A value can be listed once per handler; UnhookValues removes all three handlers from
	    // each entry either way.
	    rgHooked.Add(v);
	}

	void UnhookValues() {
	    foreach (OOValue v in rgHooked) {
		v.EventObject -= this.pEventType;
		v.EventObject -= this.pEventOutput;
		v.EventObject -= this.pEventIdle;
	    }
	    rgHooked.Clear();
	}

	/// <summary>
	/// The trigger mark of a row: the pin's condition, "mixed" for a bus with conditions.
	/// </summary>
	Image TrigImage(OODigChannel chn, int p) {
	    // imgCtrl is the fallback mark when there are no trigger images or no analyzer.
	    if (rgTrig == null || this.anaChannels == null) return this.imgCtrl;
	    int[] rg = this.anaChannels.Triggers;
	    // A single signal or a bus pin looks up its device pin in Triggers, and a condition
	    // outside 0..5 falls back to imgCtrl.
	    if (p >= 0 || !chn.IsGroup) {
		int pin = p >= 0 ? chn.Pins[p].Pin : chn.Pin;
		if (pin < 0 || pin >= rg.Length) return this.imgCtrl;
		int t = rg[pin];
		return (t >= 0 && t < 6) ? rgTrig[t] : this.imgCtrl;
	    }
	    if (chn.Pins == null) return this.imgCtrl;
	    // For a bus row, pins without a usable device pin count as condition 0. Example:
	    // conditions 1, 1, 2 return rgTrig[6] at the third pin; 1, 1, 1 return rgTrig[1]; all 0,
	    // or no pins, return rgTrig[0].
	    int tAll = -1;
	    for (int i = 0; i < chn.Pins.Count; i++) {
		int pin = chn.Pins[i].Pin;
		int t = (pin >= 0 && pin < rg.Length) ? rg[pin] : 0;
		if (tAll < 0) tAll = t;
		else if (tAll != t) return rgTrig[6];
	    }
	    return (tAll > 0 && tAll < 6) ? rgTrig[tAll] : rgTrig[0];
	}

	/// <summary>
	/// The X1, X2 and Value columns: the signals at the cursors and the live pin states.
	/// </summary>
	unsafe void DoValues() {
	    // Only the analyzer has these columns, and nothing is written when the Value column does
	    // not exist.
	    if (this.anaChannels == null || dgv.Columns.Count <= ColVal) return;
	    double hz, zoom, vf, vr; int sc, sf, sr;
	    // DataInfo gives the view's first sample vf and its sample span vr. When it reports no
	    // data the cursor cells are blank.
	    bool fData = view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr);
	    int w = Math.Max(1, pnlPlot.Width);
	    for (int r = 1; r < dgv.Rows.Count; r++) {
		int ch = RowCh(r), p = RowPin(r);
		if (ch < 0) continue;
		OODigChannel chn = channels.rgChannels[ch];
		for (int k = 0; k < 2; k++) {
		    string sz = "";
		    // A cursor's dPos is scaled across the view's span to a sample. Example: vf 1000, vr
		    // 500, dPos 0.2 give sample 1100. A negative dPos leaves the cell blank.
		    if (fData && rgCursor != null && k < rgCursor.Length && rgCursor[k].dPos >= 0)
			sz = chn.Data((int)Math.Round(vf + rgCursor[k].dPos * vr), p);
		    dgv.Rows[r].Cells[k == 0 ? ColX1 : ColX2].Value = sz;
		}
		// The current value is the live pin state the device reports.
		string szVal = "";
		// Only a single signal or a bus pin shows a live state; a bus row stays blank.
		if (p >= 0 || !chn.IsGroup) {
		    int pin = p >= 0 ? chn.Pins[p].Pin : chn.Pin;
		    // Only pins 0..31 fit the 32-bit masks, and only pins with their SioPins bit set show
		    // their dwSio bit. Example: pin 3 with SioPins and dwSio both 8 shows "1".
		    if (pin >= 0 && pin < 32 && ((this.anaChannels.SioPins >> pin) & 1) != 0)
			szVal = ((this.anaChannels.dwSio >> pin) & 1).ToString();
		}
		dgv.Rows[r].Cells[ColVal].Value = szVal;
	    }
	}

	/* ---------------------------------------------------------------- */
	// events of the channels and the controllers
	/* ---------------------------------------------------------------- */

	void OnEventChannelAdd(int ch, int pin) {
	    // Any added channel rebuilds all rows, because the row indexes after it shift.
	    DoRows();
	}

	void OnEventChannelRem(int ch, int pin) {
	    // A removed channel also rebuilds all rows, for the same reason.
	    DoRows();
	}

	/// <summary>
	/// Expanded, hidden, heights or order changed: the rows are rebuilt.
	/// </summary>
	void OnEventView() {
	    // a selection made in the grid keeps its rows (a rebuild would end the edit it starts)
	    if (fSelecting) { Redraw(); return; }
	    // Any other view change rebuilds, since expansion, hiding, heights or order change which
	    // rows exist.
	    DoRows();
	}

	/// <summary>
	/// Which optional columns show (channels.Show).
	/// </summary>
	void OnEventShow() {
	    // The Show entries match the col array by position: the first entry switches the edit
	    // column, the second DIO, and so on. Extra columns with no entry keep their visibility.
	    OOLogic[] rg = this.channels.Show != null ? this.channels.Show.Show : null;
	    if (rg == null) return;
	    int[] col;
	    if (this.ctrlPat != null)
		col = new int[] { ColEdit, ColDio, ColType, ColOutput, ColIdle, ColParam, ColParam + 1, ColParam + 2 };
	    else if (this.anaChannels != null)
		col = new int[] { ColEdit, ColDio, ColTrig, ColX1, ColX2, ColVal };
	    else
		col = new int[] { ColEdit, ColDio };
	    // The last column is the scroll-bar filler and is never switched here.
	    for (int i = 0; i < col.Length && i < rg.Length; i++)
		if (col[i] < dgv.Columns.Count - 1)
		    dgv.Columns[col[i]].Visible = rg[i].Checked && rg[i].Enabled;
	    // The grid always shows the expand mark and the name.
	    dgv.Columns[ColCtrl].Visible = true;
	    dgv.Columns[ColName].Visible = true;
	    // Changed visibility moves the parameter columns, so the editors are placed again and the
	    // plot redrawn.
	    spl_Resize(null, null);
	}

	void OnEventPreview() {
	    // Preview events only start tmrView, so a burst of them ends in one OnTimerView.
	    if (tmrView != null && !tmrView.Enabled) tmrView.Start();
	}

	void OnTimerView(object o, EventArgs e) {
	    // Stopped first, so each start gives a single refresh.
	    tmrView.Stop();
	    DoValues();
	    Redraw();
	}

	void Redraw() {
	    DoRedraw(pnlPlot);
	    DoRedraw(pnlTop);
	    DoRedraw(pnlBottom);
	}

	/// <summary>
	/// Update paints any pending region now; Invalidate then queues a full repaint with the new
	/// state.
	/// </summary>
	static void DoRedraw(PnlPlot p) {
	    if (p == null || p.IsDisposed) return;
	    p.Update();
	    p.Invalidate();
	}

	void OnEventColor() {
	    this.pnlPlot.BackColor = this.channels.DrawBack.color;
	    this.dgv.DefaultCellStyle.SelectionBackColor = this.channels.SelectionBackColor;
	    this.dgv.DefaultCellStyle.SelectionForeColor = this.channels.SelectionForeColor;
	    this.dgv.Font = this.channels.DrawStyle.Font;
	    // The rows take the signals' own colours again (options, theme), then the plot redraws.
	    DoRows();
	}

	/// <summary>
	/// The status box shows the controller's state.
	/// </summary>
	void OnEventStatus() {
	    if (this.lblSts == null) return;
	    // The pattern controller's state wins when both controllers are set.
	    OOValue st = this.ctrlPat != null ? this.ctrlPat.State : (this.ctrlAna != null ? this.ctrlAna.State : null);
	    if (st == null) return;
	    string sz = st.Text;
	    // The label, its colour and the beep change only when the state text differs from the last
	    // one.
	    if (sz != this.szPrevState) {
		this.lblSts.Text = sz;
		// The colour follows the state text; any text not listed gets the system control colour.
		this.lblSts.BackColor = (sz == "Armed" || sz == "Config" || sz == "Waiting") ? Color.Gold :
		    (sz == "Triggered" || sz == "Running" || sz == "Done" || sz == "Trig'd") ? Color.LightGreen :
		    (sz == "Error") ? Color.Tomato : SystemColors.Control;
		// A new trigger beeps when the plot style asks for it.
		if (this.wrkBeep != null && this.channels.DrawStyle.TriggerBeep && sz == "Done" && !this.wrkBeep.IsBusy)
		    this.wrkBeep.RunWorkerAsync();
		this.szPrevState = sz;
	    }
	    // tmrStatus_Tick calls back into this method, so while the timer runs the state is polled
	    // even without status events.
	    if (this.tmrStatus != null && !this.tmrStatus.Enabled) this.tmrStatus.Start();
	}

	void tmrStatus_Tick(object o, EventArgs e) {
	    OnEventStatus();
	}

	void wrkBeep_DoWork(object o, DoWorkEventArgs e) {
	    // Runs on the background worker's thread, so the UI does not wait for the sound.
	    System.Media.SystemSounds.Beep.Play();
	}

	void OnEventSio() {
	    // Live pin states go through the same timer as previews, so the Value column refreshes in
	    // OnTimerView.
	    if (tmrView != null && !tmrView.Enabled) tmrView.Start();
	}

	void tmrEdit_Tick(object o, EventArgs e) {
	    tmrEdit.Stop();
	    // The preview strip is invalidated with its child controls.
	    if (this.tsPrev != null) this.tsPrev.Invalidate(true);
	    Redraw();
	}

	// a pattern's type, output or idle changed
	void OnEventType(object o) {
	    // A type change refills the combos and restarts the preview.
	    UpdatePatCells();
	    OnEventPreview();
	}

	void OnEventOutput(object o) {
	    // An output change does the same.
	    UpdatePatCells();
	    OnEventPreview();
	}

	void OnEventOutputPreset(object o) {
	    // Only the combos change for a new output preset; no preview is started.
	    UpdatePatCells();
	}

	void OnEventIdle(object o) {
	    // An idle change also only refills the combos.
	    UpdatePatCells();
	}

	void UpdatePatCells() {
	    if (this.ctrlPat == null) return;
	    // called from within DoRows too (an edit ends when the rows go): the flag is given back
	    bool fWas = fRows;
	    fRows = true;
	    for (int r = 1; r < dgv.Rows.Count; r++) {
		// Only channel rows carry pattern combos.
		if (RowPin(r) >= 0) continue;
		OOPatChannel pc = RowItem(r) as OOPatChannel;
		if (pc == null) continue;
		SetCombo(dgv.Rows[r].Cells[ColType], pc.PatType);
		SetCombo(dgv.Rows[r].Cells[ColOutput], pc.Output);
		SetCombo(dgv.Rows[r].Cells[ColIdle], pc.Idle);
	    }
	    fRows = fWas;
	}

	/* ---------------------------------------------------------------- */
	// pattern parameter rows: one row of parameter editors per channel row, over the
	// parameter columns
	/* ---------------------------------------------------------------- */

	void DoParamRows() {
	    // Only pattern documents with a parameter panel have editors.
	    if (this.ctrlPat == null || this.pnlParam == null) return;
	    this.pnlParam.SuspendLayout();
	    // The old editors are removed and disposed before new ones are made for the new rows.
	    foreach (UCPatDocTlpRow tr in rgParamRow) {
		this.pnlParam.Controls.Remove(tr);
		tr.Dispose();
	    }
	    rgParamRow.Clear();
	    for (int r = 1; r < dgv.Rows.Count; r++) {
		// Every row gets an editor, pin rows with a null channel, so the editors stay aligned with
		// the rows.
		OOPatChannel pc = RowPin(r) < 0 ? RowItem(r) as OOPatChannel : null;
		UCPatDocTlpRow tr = new UCPatDocTlpRow(this.ctrlPat, pc);
		tr.Dock = DockStyle.None;
		// The row index in Tag is read by PlaceParamRows and OnParamFocus.
		tr.Tag = r;
		// Focus entering an editor selects its grid row through OnParamFocus.
		tr.Enter += pEventParamFocus;
		AdjustWidth(tr);
		this.pnlParam.Controls.Add(tr);
		rgParamRow.Add(tr);
	    }
	    this.pnlParam.ResumeLayout();
	    PlaceParamRows();
	}

	void PlaceParamRows() {
	    // Puts pnlParamScroll over the visible parameter columns and each editor over its row.
	    if (this.ctrlPat == null || this.pnlParamScroll == null) return;
	    // The editors cover the parameter columns, from the first visible one to the right edge.
	    // where the grid shows the first of them (Mono's scrolling offset does not follow its drawing)
	    int x = -1;
	    int w = 0;
	    // Example: the first parameter column visible at 60 px, the second hidden, the third
	    // visible at 80 px give x from the first column and a width of 140.
	    for (int c = ColParam; c < ColParam + 3 && c < dgv.Columns.Count; c++)
		if (dgv.Columns[c].Visible) {
		    if (x < 0) x = dgv.GetColumnDisplayRectangle(c, false).X;
		    w += dgv.Columns[c].Width;
		}
	    // With no parameter column visible the whole panel is hidden.
	    this.pnlParamScroll.Visible = w > 0;
	    this.pnlParamScroll.Left = dgv.Left + Math.Max(0, x);
	    this.pnlParamScroll.Top = dgv.Top + dgv.ColumnHeadersHeight;
	    this.pnlParamScroll.Width = w;
	    // The panel fills the grid's client area below the headers.
	    this.pnlParamScroll.Height = Math.Max(0, dgv.ClientSize.Height - dgv.ColumnHeadersHeight);
	    this.pnlParam.Width = w;
	    this.pnlParam.Height = this.pnlParamScroll.Height;
	    if (this.trTop != null) AdjustWidth(this.trTop);
	    for (int i = 0; i < rgParamRow.Count; i++) {
		int r = (int)rgParamRow[i].Tag;
		// A row index beyond the grid gives an empty rectangle; a row not on screen gives a zero
		// height, and either hides its editor.
		Rectangle rc = r < dgv.Rows.Count ? dgv.GetRowDisplayRectangle(r, false) : Rectangle.Empty;
		rgParamRow[i].Visible = rc.Height > hHidden;
		// Tops are measured from below the headers, the panel's own top.
		rgParamRow[i].SetBounds(0, rc.Top - dgv.ColumnHeadersHeight, w, rc.Height);
		AdjustWidth(rgParamRow[i]);
	    }
	}

	void OnParamFocus(object o, EventArgs e) {
	    // The channel whose parameter got the focus becomes the selected row.
	    Control c = o as Control;
	    while (c != null && !(c is UCPatDocTlpRow)) c = c.Parent;
	    UCPatDocTlpRow tr = c as UCPatDocTlpRow;
	    if (tr == null || tr.Tag == null) return;
	    int r = (int)tr.Tag;
	    // Row 0 and a row that is already selected are left alone.
	    if (r <= 0 || r >= dgv.Rows.Count || dgv.Rows[r].Selected) return;
	    dgv.ClearSelection();
	    dgv.Rows[r].Selected = true;
	}

	/* ---------------------------------------------------------------- */
	// drawing
	/* ---------------------------------------------------------------- */

	/// <summary>
	/// The time ruler over (or, for the scope, along) the plot.
	/// </summary>
	void DrawTop(Graphics g, Size s) {
	    // Draws the time ruler, then the data time text beside the status label.
	    int w = s.Width, h = s.Height;
	    OODrawStyle ds = this.channels.DrawStyle;
	    g.Clear(SystemColors.Control);
	    // The ruler is drawn here only for the scope or when there is no bottom panel.
	    if (this.scopeChannels != null || this.pnlBottom == null) {
		// Only the ruler strip below the tool strip height carries the ruler.
		int y0 = this.ctrlPat != null ? 0 : Math.Max(0, h - this.dgv.ColumnHeadersHeight);
		g.TranslateTransform(0, y0);
		Utils.DrawRuler(g, 1, w, h - y0, ds.PlotFont, this.channels.DrawFore.brush, view.TimeOf(0, w), view.TimeOf(w, w), "s");
		g.ResetTransform();
	    }
	    // The data time is drawn just right of the status label, with the plot font.
	    string sz = this.channels.DataTime();
	    if (!string.IsNullOrEmpty(sz) && this.lblSts != null)
		Utils.DrawString(g, sz, ds.PlotFont, this.channels.DrawFore.brush, this.lblSts.Right + 6, 2);
	}

	void DrawBottom(Graphics g, Size s) {
	    g.Clear(SystemColors.Control);
	    // a pattern preview starts at the time position (OOPatChannels.TimeOfSample), not around it
	    double dt = this.ctrlPat != null ? this.channels.TimeBase.VValue / 2 : 0;
	    Utils.DrawRuler(g, 1, s.Width, s.Height, this.channels.DrawStyle.PlotFont, this.channels.DrawFore.brush,
		view.TimeOf(0, s.Width) + dt, view.TimeOf(s.Width, s.Width) + dt, "s");
	}

	/// <summary>
	/// Every grid row is drawn at its own height: a signal as a line between its low and high
	/// level (Z at mid level), a bus as value boxes labelled where there is room.
	/// </summary>
	unsafe void DrawPlot(Graphics g, Size s) {
	    int w = s.Width, h = s.Height;
	    g.Clear(this.channels.DrawBack.color);
	    double hz, zoom, vf, vr; int sc, sf, sr;
	    // vr must be positive, because every x position divides by it.
	    bool fData = view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr) && vr > 0;
	    int yHead = dgv.ColumnHeadersHeight;
	    using (Pen penGrid = new Pen(this.channels.DrawGrid.color)) {
		// Nine vertical grid lines split the plot into tenths.
		for (int i = 1; i < 10; i++)
		    g.DrawLine(penGrid, w * i / 10, 0, w * i / 10, h);
		for (int r = 1; r < dgv.Rows.Count; r++) {
		    // Row rectangles are in grid coordinates, so subtracting the header height lines each
		    // plot strip up with its row as the grid scrolls.
		    Rectangle rc = dgv.GetRowDisplayRectangle(r, false);
		    // A row that is not on screen has a zero height and is skipped.
		    if (rc.Height == 0) continue;
		    int y0 = rc.Top - yHead, y1 = rc.Bottom - yHead;
		    OODigPin pin = RowItem(r);
		    if (pin == null) continue;
		    // A selected row gets a translucent tint (alpha 48) of the selection colour.
		    if (dgv.Rows[r].Selected)
			using (SolidBrush b = new SolidBrush(Color.FromArgb(48, this.channels.SelectionBackColor)))
			    g.FillRectangle(b, 0, y0, w, y1 - y0);
		    g.DrawLine(penGrid, 0, y1 - 1, w, y1 - 1);
		    // Hidden and thin rows, and rows with no data, keep their tint and separator line but
		    // get no signal.
		    if (!fData || pin.Hide || y1 - y0 <= hHidden) continue;
		    OODigChannel chn = this.channels.rgChannels[RowCh(r)];
		    // The row's own foreground colour wins over the plot's default when it is set and not
		    // transparent.
		    Color c = (pin.ForeColor != Color.Empty && pin.ForeColor.A != 0) ? pin.ForeColor : this.channels.DrawFore.color;
		    using (Pen pen = new Pen(c, (float)Math.Max(1, this.channels.DrawStyle.LineWidth))) {
			int p = RowPin(r);
			// A bus channel row draws value boxes; a single signal or a bus pin draws a line. Both
			// keep 3 px above and 4 px below.
			if (p >= 0 || !chn.IsGroup)
			    DrawSignal(g, pen, chn, p, y0 + 3, y1 - 4, w, vf, vr, sf, sr);
			else
			    DrawBus(g, pen, chn, y0 + 3, y1 - 4, w, vf, vr, sf, sr);
		    }
		}
	    }
	}

	unsafe void DrawSignal(Graphics g, Pen pen, OODigChannel chn, int p, int yHi, int yLo, int w, double vf, double vr, int sf, int sr) {
	    // A sample's x is (i - vf) / vr * w. Example: vf 100, vr 200, w 400 put sample 150 at x
	    // 100.
	    if (sr <= 0) return;
	    List<PointF> rg = new List<PointF>();
	    float yMid = (yHi + yLo) / 2f;
	    float yPrev = float.NaN;
	    for (int i = sf; i < sf + sr; i++) {
		uint d, m;
		// Samples with no data are skipped, and the line joins across them.
		if (!chn.DataMask(i, p, &d, &m)) continue;
		// A set mask bit draws at mid level; otherwise the data decides high or low.
		float y = m != 0 ? yMid : (d != 0 ? yHi : yLo);
		float x = (float)((i - vf) / vr * w);
		// On a level change a point at the new x with the old level is added first, which draws a
		// vertical step.
		if (!float.IsNaN(yPrev) && y != yPrev)
		    rg.Add(new PointF(x, yPrev));
		rg.Add(new PointF(x, y));
		yPrev = y;
	    }
	    if (rg.Count == 0) return;
	    // The last value holds to the end of its sample.
	    float xEnd = (float)((sf + sr - vf) / vr * w);
	    rg.Add(new PointF(Math.Min(w, xEnd), yPrev));
	    if (rg.Count > 1) g.DrawLines(pen, rg.ToArray());
	}

	unsafe void DrawBus(Graphics g, Pen pen, OODigChannel chn, int yHi, int yLo, int w, double vf, double vr, int sf, int sr) {
	    // Each box spans one run of equal data and mask.
	    if (sr <= 0) return;
	    float yMid = (yHi + yLo) / 2f;
	    Font f = this.channels.DrawStyle.PlotFont;
	    int iStart = -1;
	    uint dPrev = 0, mPrev = 0;
	    using (SolidBrush br = new SolidBrush(pen.Color)) {
		// The loop runs one past the last sample, so the last box is closed.
		for (int i = sf; i <= sf + sr; i++) {
		    uint d = 0, m = 0;
		    // At i == sf + sr fOk is false, which forces the open box to close.
		    bool fOk = i < sf + sr && chn.DataMask(i, &d, &m);
		    // A box closes when the value or mask changes, or when the data is missing.
		    if (iStart >= 0 && (!fOk || d != dPrev || m != mPrev)) {
			// A box from the first to the last sample of the value, with slanted ends.
			float x0 = (float)((iStart - vf) / vr * w), x1 = (float)((i - vf) / vr * w);
			// The slant is at most 3 px and at most half the box width. Example: x0 10 and x1 14
			// give a slant of 2.
			float e = Math.Min(3, (x1 - x0) / 2);
			g.DrawLines(pen, new PointF[] { new PointF(x0, yMid), new PointF(x0 + e, yHi), new PointF(x1 - e, yHi), new PointF(x1, yMid), new PointF(x1 - e, yLo), new PointF(x0 + e, yLo), new PointF(x0, yMid) });
			string sz = chn.Data2Text(dPrev, mPrev);
			if (!string.IsNullOrEmpty(sz)) {
			    SizeF szf = g.MeasureString(sz, f);
			    // The label is drawn only when it fits between the two slants.
			    if (szf.Width < x1 - x0 - 2 * e) {
				// The label is centred, kept between the slants and never starts left of x0.
				float xt = Math.Max(x0 + e, Math.Min((x0 + x1 - szf.Width) / 2, x1 - e - szf.Width));
				g.DrawString(sz, f, br, Math.Max(xt, 0), yMid - szf.Height / 2);
			    }
			}
			iStart = -1;
		    }
		    // A box is closed before the next one starts, so the same sample that ends one value
		    // begins the next.
		    if (fOk && iStart < 0) {
			iStart = i;
			dPrev = d;
			mPrev = m;
		    }
		}
	    }
	}

	/* ---------------------------------------------------------------- */
	// highlight (measurements and events of the view)
	/* ---------------------------------------------------------------- */

	void DoHL() {
	    // Nothing is shown without highlight panels, while the control is hidden, or while lockHL
	    // is visible.
	    if (this.rgpnlHL == null || !Visible || (lockHL != null && lockHL.Visible)) return;
	    // Earlier highlights and tips are cleared before the new ones are placed.
	    HideHL();
	    int w = pnlPlot.Width, h = pnlPlot.Height;
	    for (int i = 0; i < view.HLP.Length && i < rgpnlHL.Length; i++) {
		// Positions are fractions of the plot; an X outside 0..1 is off the plot and skipped.
		if (view.HLP[i].X < 0 || view.HLP[i].X > 1) continue;
		double x = view.HLP[i].X * w, y = view.HLP[i].Y * h;
		// Each highlight is at least 2 px wide and high.
		double dx = Math.Max(2, view.HLS[i].Width * w), dy = Math.Max(2, view.HLS[i].Height * h);
		rgpnlHL[i].Location = new Point((int)x, (int)y);
		rgpnlHL[i].Size = new Size((int)dx, (int)dy);
		rgpnlHL[i].BackColor = this.channels.SelectionBackColor;
		rgpnlHL[i].Visible = true;
	    }
	    for (int j = 0; j < view.HLText.Length && j < rgTipHL.Length; j++) {
		if (string.IsNullOrEmpty(view.HLText[j]) || view.HLPoint[j].X < 0 || view.HLPoint[j].X > 1) continue;
		// The tip's Y is clamped into the plot.
		double v = Math.Max(0, Math.Min(1, view.HLPoint[j].Y)) * h;
		rgTipHL[j].Active = true;
		rgTipHL[j].Show(view.HLText[j], pnlPlot, (int)(view.HLPoint[j].X * w), (int)v, timeoutHL);
	    }
	    // countHL restarts, so OnTimerHL hides the highlights timeoutHL after the last update.
	    countHL = 0;
	    if (tmrHL != null) tmrHL.Start();
	}

	void HideHL() {
	    if (this.rgpnlHL != null)
		for (int i = 0; i < rgpnlHL.Length; i++) rgpnlHL[i].Visible = false;
	    if (this.rgTipHL != null)
		for (int i = 0; i < rgTipHL.Length; i++) { rgTipHL[i].Hide(pnlPlot); rgTipHL[i].Active = false; }
	    if (tmrHL != null) tmrHL.Stop();
	}

	void OnTimerHL(object o, EventArgs e) {
	    // Example: an interval of 100 and a timeoutHL of 3000 hide everything on the 30th tick.
	    countHL += tmrHL.Interval;
	    if (countHL >= timeoutHL) HideHL();
	}

	void OnHotTrackCheckedChanged(object o, EventArgs e) {
	    // Turning hot track off removes its tips at once.
	    if (!chkHotTrack.Checked) HideHL();
	}

	/// <summary>
	/// Hot track: the values of the rows at the mouse column.
	/// </summary>
	unsafe void DoHotTrack(int x) {
	    double hz, zoom, vf, vr; int sc, sf, sr;
	    if (rgTipHL == null || !view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr) || vr <= 0) return;
	    // The sample under the mouse is vf + x / width * vr, floored. Example: vf 0, vr 1000,
	    // width 500, x 125 give sample 250.
	    int i = (int)Math.Floor(vf + 1.0 * x / Math.Max(1, pnlPlot.Width) * vr);
	    int k = 0;
	    // One tip per visible row that has text at that sample, up to the number of tooltips.
	    for (int r = 1; r < dgv.Rows.Count && k < rgTipHL.Length; r++) {
		Rectangle rc = dgv.GetRowDisplayRectangle(r, false);
		if (rc.Height <= hHidden) continue;
		int ch = RowCh(r);
		if (ch < 0) continue;
		string sz = channels.rgChannels[ch].Data(i, RowPin(r));
		if (string.IsNullOrEmpty(sz)) continue;
		rgTipHL[k].Active = true;
		rgTipHL[k].Show(sz, pnlPlot, x + 6, rc.Top - dgv.ColumnHeadersHeight, timeoutHL);
		k++;
	    }
	    countHL = 0;
	    if (tmrHL != null) tmrHL.Start();
	}

	/* ---------------------------------------------------------------- */
	// plot mouse: left drag moves the time position, right drag the time base; a zoom view
	// moves or sizes its part of the acquisition instead
	/* ---------------------------------------------------------------- */

	void MouseDown(object o, MouseEventArgs e) {
	    dX = e.X;
	    dY = e.Y;
	    // Any button other than left or right gives state 0, so that drag does nothing.
	    fsMouse = e.Button == MouseButtons.Left ? 1 : (e.Button == MouseButtons.Right ? 4 : 0);
	    pMouseDown = e.Location;
	    // The plot takes the focus on a press.
	    if (o is Control && ((Control)o).CanFocus) ((Control)o).Focus();
	    // A right press on the plot hands its position to pushPins.
	    if (pushPins != null && e.Button == MouseButtons.Right && o == pnlPlot) {
		pushPins.pnlPlot = pnlPlot;
		pushPins.ddX = e.X;
		pushPins.ddY = e.Y;
	    }
	}

	void MouseUp(object o, MouseEventArgs e) {
	    // A right click without a drag opens the view menu.
	    if (fsMouse == 4 && o == pnlPlot && Math.Abs(e.X - pMouseDown.X) < 3 && mnuContext != null)
		mnuContext.Show(pnlPlot, e.Location);
	    fsMouse = 0;
	}

	void MouseMove(object o, MouseEventArgs e) {
	    // With no button held the drag state resets and hot track follows the mouse.
	    if (fsMouse == 0 || e.Button == MouseButtons.None) {
		fsMouse = 0;
		if (o == pnlPlot && chkHotTrack != null && chkHotTrack.Checked) DoHotTrack(e.X);
		return;
	    }
	    // dx is positive when the mouse moves left, and dX moves on so each move adds only its own
	    // step.
	    double dx = dX - e.X;
	    dX = e.X;
	    int w = Math.Max(1, pnlPlot.Width);
	    // In a zoom view a left drag moves the part and a right drag sizes it. Example: a 50 px
	    // left drag on a 500 px plot with view.Width 0.2 adds 0.02 to Left.
	    if (view.Index > 0) {
		if (fsMouse == 1) view.Left += dx / w * view.Width;
		else view.Width += dx / w * view.Width;
		return;
	    }
	    // Without a time base or a time position the drag changes nothing.
	    if (this.channels.TimeBase == null || this.channels.TimePosition == null) return;
	    // Example: a 100 px left drag on a 500 px plot with a 10 ms time base moves the time
	    // position 2 ms later.
	    if (fsMouse == 1 && this.channels.TimePosition.Enabled)
		this.channels.TimePosition.VValue += dx / w * this.channels.TimeBase.VValue;
	    else if (fsMouse == 4 && this.channels.TimeBase.Enabled && Math.Abs(e.X - pMouseDown.X) > 2)
		this.channels.TimeBase.Value += dx / w * this.channels.TimeBase.Value;
	}

	void MouseLeave(object o, EventArgs e) {
	    // Leaving the plot clears the hot-track tips.
	    if (chkHotTrack != null && chkHotTrack.Checked) HideHL();
	}

	void rgRulers_EventMove(object o) {
	    // A moving ruler refreshes only the cursor columns; a click also redraws.
	    DoValues();
	}

	void rgRulers_EventClick(object o) {
	    DoValues();
	    Redraw();
	}

	void mnuContext_Closing(object o, ToolStripDropDownClosingEventArgs e) {
	    // A click on the hot-track item does not close the menu, so it can be toggled while the
	    // menu stays open.
	    if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && chkHotTrack != null && chkHotTrack.Selected)
		e.Cancel = true;
	}

	/* ---------------------------------------------------------------- */
	// layout
	/* ---------------------------------------------------------------- */

	/// <summary>
	/// Keeps the plot beside the grid rows. In the scope the plot lines up with the analog
	/// plot above it: it starts wpnlLeft from the left of the whole panel and leaves the right
	/// ruler's width free.
	/// </summary>
	public void spl_Resize(object o, EventArgs e) {
	    // Nothing is laid out until the splitter exists.
	    if (this.spl == null) return;
	    if (this.pnlPlotBig != null) {
		// 22 px scaled by the screen dpi: 33 px at 144 dpi.
		int wRight = 22 * Utils.dpi / 96;
		// The left edge is shifted back by the splitter's first panel, so the plot starts wpnlLeft
		// from the splitter's left. Example: a splitter 800 wide, Panel2 600 and wpnlLeft 50 give
		// x -150 and a width of 728.
		this.pnlPlotBig.SetBounds(this.spl.Panel2.Width - this.spl.Width + this.wpnlLeft, 0,
		    Math.Max(1, this.spl.Width - this.wpnlLeft - wRight), this.spl.Panel2.Height);
	    }
	    if (this.pnlPlotScroll != null && this.pnlPlot != null) {
		// The plot fills the client area of its scroll panel, at least 1 px high.
		this.pnlPlot.Width = this.pnlPlotScroll.ClientSize.Width;
		this.pnlPlot.Height = Math.Max(1, this.pnlPlotScroll.ClientSize.Height);
	    }
	    // Resizes can move the columns, so the editors are placed again before the redraw.
	    PlaceParamRows();
	    Redraw();
	}

	void dgv_Resize(object o, EventArgs e) {
	    // A resized grid needs the same layout as a moved splitter.
	    spl_Resize(null, null);
	}

	void dgv_Scroll(object o, ScrollEventArgs e) {
	    // Scrolling moves the rows, so the editors and the plot follow.
	    PlaceParamRows();
	    Redraw();
	}

	void VerticalScrollBar_VisibleChanged(object o, EventArgs e) {
	    // The filler column stands in for the scroll bar, so the rows keep their width either way.
	    DataGridViewColumn cVS = dgv.Columns[dgv.Columns.Count - 1];
	    // The filler column shows only while the grid's scroll bar is hidden.
	    cVS.Visible = !dgv.VerticalScrollBar2.Visible;
	    spl_Resize(null, null);
	}

	void dgv_ColumnWidthChanged(object o, DataGridViewColumnEventArgs e) {
	    // A column width change moves or resizes the parameter columns.
	    PlaceParamRows();
	}

	void dgv_RowHeightChanged(object o, DataGridViewRowEventArgs e) {
	    // Heights set by DoRows are not written back to the pins.
	    if (fRows) return;
	    OODigPin pin = RowItem(e.Row.Index);
	    // A row dragged thin counts as hidden; otherwise its height is kept.
	    if (pin != null && !pin.Hide && e.Row.Height > hHidden) pin.Height = e.Row.Height;
	    // The editors and the plot follow the new row height.
	    PlaceParamRows();
	    Redraw();
	}

	/* ---------------------------------------------------------------- */
	// grid
	/* ---------------------------------------------------------------- */

	void dgv_CellPainting(object o, DataGridViewCellPaintingEventArgs e) {
	    // Only the expand-mark cells of real rows are painted here.
	    if (e.ColumnIndex != ColCtrl || e.RowIndex < 1) return;
	    // The expand mark of a bus: a boxed plus or minus.
	    e.PaintBackground(e.ClipBounds, true);
	    OODigPin pin = RowItem(e.RowIndex);
	    OODigChannel chn = pin as OODigChannel;
	    // The mark is drawn only on bus channel rows taller than hHidden + 4.
	    if (chn != null && chn.IsGroup && RowPin(e.RowIndex) < 0 && e.CellBounds.Height > hHidden + 4) {
		int s = 8;
		// An 8-pixel box, centred, 6 px below the cell's top; the minus is always drawn, and the
		// vertical stroke that makes it a plus only while collapsed.
		int x = e.CellBounds.Left + (e.CellBounds.Width - s) / 2, y = e.CellBounds.Top + 6;
		using (Pen pen = new Pen(e.CellStyle.ForeColor)) {
		    e.Graphics.DrawRectangle(pen, x, y, s, s);
		    e.Graphics.DrawLine(pen, x + 2, y + s / 2, x + s - 2, y + s / 2);
		    if (!chn.Expanded) e.Graphics.DrawLine(pen, x + s / 2, y + 2, x + s / 2, y + s - 2);
		}
	    }
	    // Marked handled on every such cell, so the default cell content is never painted over the
	    // mark.
	    e.Handled = true;
	}

	void dgv_CellClick(object o, DataGridViewCellEventArgs e) {
	    if (e.ColumnIndex == ColCtrl && e.RowIndex == -1) {
		// The header mark expands or collapses all buses.
		bool f = false;
		// If any bus is collapsed all buses expand, otherwise all collapse.
		foreach (OODigChannel c in channels.rgChannels) if (c.IsGroup && !c.Expanded) f = true;
		foreach (OODigChannel c in channels.rgChannels) if (c.IsGroup) c.Expanded = f;
		return;
	    }
	    if (e.RowIndex < 1) return;
	    int ch = RowCh(e.RowIndex), p = RowPin(e.RowIndex);
	    if (ch < 0) return;
	    OODigChannel chn = channels.rgChannels[ch];
	    Rectangle rc = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
	    // Menus and dialogs open at the screen point just below the clicked cell.
	    Point pt = dgv.PointToScreen(new Point(rc.Left, rc.Bottom));
	    if (e.ColumnIndex == ColCtrl && p < 0 && chn.IsGroup)
		chn.Expanded = !chn.Expanded;
	    else if (e.ColumnIndex == ColEdit)
		DoEditParam(ch, pt);
	    else if (this.anaChannels != null && e.ColumnIndex == ColTrig && this.ctrlPat == null) {
		// The row is remembered for the trigger menu handlers.
		chCtx = ch;
		pinCtx = p;
		if (p < 0 && chn.IsGroup) {
		    // A bus takes a value to trigger on.
		    ctxTrigger2.Items.Clear();
		    ctxTrigger2.Items.Add("Don't Care (X)", rgTrig[0]);
		    OOAnaChannel ac = chn as OOAnaChannel;
		    if (ac != null && ac.TriggerValue != null) {
			cboTriggerValue.SetValue(ac.TriggerValue);
			ctxTrigger2.Items.Add(cboTriggerValue);
			ctxTrigger2.Items.Add("Set Value");
		    }
		    ctxTrigger2.Show(pt);
		} else if ((p >= 0 ? chn.Pins[p].Pin : chn.Pin) >= 0)
		    ctxTrigger.Show(pt);
		else {
		    // A signal without a device pin gets only a notice.
		    ctxTriggerNot.Items[0].Text = "No trigger on a signal without a pin.";
		    ctxTriggerNot.Show(pt);
		}
	    }
	}

	void dgv_CellMouseDown(object o, DataGridViewCellMouseEventArgs e) {
	    if (e.RowIndex < 1) return;
	    // The row under a press becomes the context row, and a right press selects only that row
	    // unless it is already selected.
	    chCtx = RowCh(e.RowIndex);
	    pinCtx = RowPin(e.RowIndex);
	    if (e.Button == MouseButtons.Right && !dgv.Rows[e.RowIndex].Selected) {
		dgv.ClearSelection();
		dgv.Rows[e.RowIndex].Selected = true;
	    }
	}

	void dgv_MouseDown(object o, MouseEventArgs e) {
	    pCtx = e.Location;
	    DataGridView.HitTestInfo hti = dgv.HitTest(e.X, e.Y);
	    if (e.Button == MouseButtons.Right) {
		// A right click outside the rows clears the context row, so inserts go to the end.
		if (hti.RowIndex < 1) { chCtx = -1; pinCtx = -1; }
		ctx.Show(dgv, e.Location);
		return;
	    }
	    // A drag can start only with a left press on a row's name cell.
	    dragstart = (e.Button == MouseButtons.Left && hti.RowIndex > 0 && hti.ColumnIndex == ColName) ? hti.RowIndex : -1;
	    pMouseDown = e.Location;
	}

	void dgv_MouseMove(object o, MouseEventArgs e) {
	    if (dragstart < 1 || e.Button != MouseButtons.Left) return;
	    // The drag begins once the mouse moves past the system's drag height.
	    if (Math.Abs(e.Y - pMouseDown.Y) < SystemInformation.DragSize.Height) return;
	    int r = dragstart;
	    dragstart = -1;
	    // The dragged data is the row index as an int.
	    dgv.DoDragDrop(r, DragDropEffects.Move | DragDropEffects.Copy);
	}

	void dgv_MouseUp(object o, MouseEventArgs e) {
	    dragstart = -1;
	}

	void dgv_DragOver(object o, DragEventArgs e) {
	    if (!e.Data.GetDataPresent(typeof(int))) {
		e.Effect = DragDropEffects.None;
		return;
	    }
	    // KeyState bit 8 is the Ctrl key, which turns the move into a copy.
	    e.Effect = (e.KeyState & 8) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
	    Point p = dgv.PointToClient(new Point(e.X, e.Y));
	    dragover = dgv.HitTest(p.X, p.Y).RowIndex;
	}

	/// <summary>
	/// The selected rows move (or, with Ctrl, are copied) before the row they are dropped on.
	/// </summary>
	void dgv_DragDrop(object o, DragEventArgs e) {
	    if (!e.Data.GetDataPresent(typeof(int))) return;
	    Point p = dgv.PointToClient(new Point(e.X, e.Y));
	    int r = dgv.HitTest(p.X, p.Y).RowIndex;
	    // Dropping on a pin row targets its channel; dropping on the headers, the spacer or below
	    // the rows appends at the end.
	    int idx = r >= 1 ? RowCh(r) : channels.Count;
	    if (idx < 0) idx = channels.Count;
	    // The channels are both the source and the target, with the copy flag from the Ctrl key.
	    OODigChannels.DragDrop(channels, channels, null, idx, (e.KeyState & 8) != 0);
	    dragover = -1;
	}

	void dgv_SelectionChanged(object o, EventArgs e) {
	    if (fRows) return;
	    fSelecting = true;
	    try {
	    // The model's selection is rebuilt from the grid's selected rows, each with its pin or -1.
	    channels.ClearSelection();
	    foreach (DataGridViewRow row in dgv.SelectedRows) {
		int ch = RowCh(row.Index);
		if (ch >= 0) channels.Select(ch, RowPin(row.Index), true);
	    }
	    } finally { fSelecting = false; }
	    Redraw();
	}

	void dgv_PreviewKeyDown(object o, PreviewKeyDownEventArgs e) {
	    if (e.KeyCode == Keys.Delete) {
		// Shift+Delete clears all channels; Delete removes only the selection.
		if (e.Shift) channels.Clear();
		else channels.RemSelected();
	    }
	}

	void dgv_CellBeginEdit(object o, DataGridViewCellCancelEventArgs e) {
	    // Only the pattern combos of channel rows can be edited.
	    if (this.ctrlPat == null || e.RowIndex < 1 || RowPin(e.RowIndex) >= 0 ||
		(e.ColumnIndex != ColType && e.ColumnIndex != ColOutput && e.ColumnIndex != ColIdle))
		e.Cancel = true;
	}

	void dgv_EditingControlShowing(object o, DataGridViewEditingControlShowingEventArgs e) {
	    ComboBox cbo = e.Control as ComboBox;
	    // The drop-down is at least 120 px wide, so long presets stay readable.
	    if (cbo != null) cbo.DropDownWidth = Math.Max(cbo.DropDownWidth, 120);
	}

	void dgv_CellValueChanged(object o, DataGridViewCellEventArgs e) {
	    // Refills are ignored, and only pattern channel rows carry values back.
	    if (fRows || this.ctrlPat == null || e.RowIndex < 1 || RowPin(e.RowIndex) >= 0) return;
	    OOPatChannel pc = RowItem(e.RowIndex) as OOPatChannel;
	    if (pc == null) return;
	    string sz = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string;
	    if (sz == null) return;
	    if (e.ColumnIndex == ColType) pc.PatType.Text = sz;
	    else if (e.ColumnIndex == ColOutput) pc.Output.Text = sz;
	    else if (e.ColumnIndex == ColIdle) pc.Idle.Text = sz;
	}

	void dgv_CellEndEdit(object o, DataGridViewCellEventArgs e) {
	    // After an edit the combos are refilled from the values, so each cell shows the text its
	    // value holds.
	    UpdatePatCells();
	}

	void dgv_DataError(object o, DataGridViewDataErrorEventArgs e) {
	    // A value the combo does not list is shown as it is.
	    e.ThrowException = false;
	}

	/* ---------------------------------------------------------------- */
	// menus
	/* ---------------------------------------------------------------- */

	void OnTsToolOpening(object o, EventArgs e) {
	    // Items are enabled from the current selection each time the menu opens.
	    bool fSel = channels.AnySelected;
	    bool fSelGroup = channels.SelectedCount(true) > 0;
	    if (ts.mnuRemove != null) ts.mnuRemove.Enabled = fSel;
	    if (ts.mnuClear != null) ts.mnuClear.Enabled = channels.Count > 0;
	    // Editing a bus needs exactly one selection across both selection counts.
	    if (ts.mnuEditGroup != null) ts.mnuEditGroup.Enabled = channels.SelectedCount(true) + channels.SelectedCount(false) == 1;
	    if (ts.mnuEditParam != null) ts.mnuEditParam.Enabled = fSel;
	    if (ts.mnuEditClone != null) ts.mnuEditClone.Enabled = fSel;
	    if (ts.mnuColor != null) ts.mnuColor.Enabled = fSel;
	    if (ts.mnuHide != null) ts.mnuHide.Enabled = fSel;
	    if (ts.mnuUnhide != null) ts.mnuUnhide.Enabled = fSel;
	    if (ts.mnuAddSignal != null) ts.mnuAddSignal.Enabled = channels.CanAdd();
	    if (ts.mnuAddBus != null) ts.mnuAddBus.Enabled = channels.CanAdd();
	    // Creating a bus needs room to add, and either a selection or no selected bus.
	    if (ts.mnuCreateBus != null) ts.mnuCreateBus.Enabled = channels.CanAdd() && (fSel || !fSelGroup);
	}

	int IdxInsert {
	    get {
		// Insert before the channel the menu was opened on, else at the end.
		return (chCtx >= 0 && chCtx < channels.Count) ? chCtx : -1;
	    }
	}

	void OnCtxItemClicked(object o, EventArgs e) {
	    Point pt = Control.MousePosition;
	    if (o == mnuInsertSignals || o == ts.mnuAddSignal)
		ShowDialog(new FrmPatAdd(channels, o == mnuInsertSignals ? IdxInsert : -1), pt);
	    else if (o == mnuInsertBus || o == ts.mnuAddBus)
		ShowDialog(new FrmPatGroup(channels, null, o == mnuInsertBus ? IdxInsert : -1), pt);
	    else if (o == mnuCreateBus || o == ts.mnuCreateBus) {
		// The new bus is inserted at the context row, then its dialog opens at its index.
		OODigChannel c = channels.InsertBus(IdxInsert);
		if (c != null) DoEditGroup(channels.rgChannels.IndexOf(c), pt);
	    }
	    else if (o == mnuInsertInt || o == ts.mnuAddInt)
		ShowIntMenu(pt);
	    else if (o == mnuEditParam || o == ts.mnuEditParam)
		DoEditParam(FirstSelected(), pt);
	    else if (o == mnuEditGroup || o == ts.mnuEditGroup)
		DoEditGroup(FirstSelected(), pt);
	    else if (o == mnuEditClone || o == ts.mnuEditClone)
		channels.CloneSelected(FirstSelected());
	    else if (o == mnuBackColor || o == ts.mnuBackColor || o == mnuForeColor || o == ts.mnuForeColor) {
		bool fFore = o == mnuForeColor || o == ts.mnuForeColor;
		using (ColorDialog dlg = new ColorDialog()) {
		    dlg.FullOpen = true;
		    // The colour is applied only on OK, and DoRows brings it into the rows.
		    if (dlg.ShowDialog(FindForm()) == DialogResult.OK) {
			channels.ColorSelected(dlg.Color, fFore);
			DoRows();
		    }
		}
	    }
	    else if (o == mnuRemove || o == ts.mnuRemove)
		channels.RemSelected();
	    else if (o == ts.mnuClear)
		channels.Clear();
	    else if (o == mnuHide || o == ts.mnuHide) {
		// Hiding and unhiding rebuild the rows, so hidden rows become thin.
		channels.HideSelected(true);
		DoRows();
	    }
	    else if (o == mnuUnhide || o == ts.mnuUnhide) {
		channels.HideSelected(false);
		DoRows();
	    }
	    else if (o == ts.mnuUnhideAll)
		channels.HideAll(false);
	}

	int FirstSelected() {
	    // The context row comes first; otherwise the first channel that is selected or has a
	    // selected pin, else -1.
	    if (chCtx >= 0 && chCtx < channels.Count) return chCtx;
	    for (int i = 0; i < channels.Count; i++)
		if (channels.rgChannels[i].Selected || channels.rgChannels[i].AnySelected) return i;
	    return -1;
	}

	void ShowDialog(Form frm, Point pt) {
	    // The dialog is disposed once its modal run ends.
	    using (frm) {
		SetWindowPosition(frm, pt);
		frm.ShowDialog(FindForm());
	    }
	}

	/// <summary>
	/// An interpreter is picked from the kinds the analyzer decodes.
	/// </summary>
	void ShowIntMenu(Point pt) {
	    OOAnaChannels ac = this.anaChannels;
	    if (ac == null) return;
	    // Built once: every TIntType but Signal and Bus, each item's Tag holding its kind.
	    if (ctxInt == null) {
		ctxInt = new ContextMenuStrip();
		foreach (TIntType t in Enum.GetValues(typeof(TIntType)))
		    if (t != TIntType.Signal && t != TIntType.Bus)
			ctxInt.Items.Add(t.ToString()).Tag = t;
		ctxInt.ItemClicked += delegate (object s, ToolStripItemClickedEventArgs ev) {
		    TIntType t = (TIntType)ev.ClickedItem.Tag;
		    // A click adds an interpreter of that kind under a free name.
		    this.anaChannels.Add(t, this.anaChannels.GetFreeName(t.ToString()));
		};
	    }
	    ctxInt.Show(pt);
	}

	void DoEditGroup(int ch, Point p) {
	    if (ch < 0 || ch >= channels.Count) return;
	    ShowDialog(new FrmPatGroup(channels, channels.rgChannels[ch], -1), p);
	}

	void btnAddHint_Click(object o, EventArgs e) {
	    // The context row is cleared, so the add dialog appends at the end.
	    chCtx = -1;
	    OnCtxItemClicked(mnuInsertSignals, e);
	}

	// the trigger menus of the analyzer and the scope
	void OnCtxTriggerItimeClicked(object o, ToolStripItemClickedEventArgs e) {
	    // The clicked item's position is the condition applied to the selection.
	    int it = ctxTrigger.Items.IndexOf(e.ClickedItem);
	    if (it < 0 || this.anaChannels == null) return;
	    this.anaChannels.TriggerSelected(it);
	    // Rows are rebuilt to refresh the trigger marks.
	    DoRows();
	}

	void OnCtxTrigger2ItimeClicked(object o, ToolStripItemClickedEventArgs e) {
	    if (this.anaChannels == null || chCtx < 0 || chCtx >= channels.Count) return;
	    OODigChannel chn = channels.rgChannels[chCtx];
	    int[] rg = this.anaChannels.Triggers;
	    int idx = ctxTrigger2.Items.IndexOf(e.ClickedItem);
	    // A click on the value box does nothing, so the menu stays open for typing.
	    if (e.ClickedItem == cboTriggerValue) return;
	    ctxTrigger2.Close();
	    if (chn.Pins == null) return;
	    OOAnaChannel ac = chn as OOAnaChannel;
	    // Bit i of the trigger value belongs to the bus's pin i. Example: value 5 on a 3-pin bus
	    // sets pins 0 and 2 to 2 and pin 1 to 1.
	    uint v = (ac != null && ac.TriggerValue != null) ? (uint)ac.TriggerValue.Value : 0;
	    for (int i = 0; i < chn.Pins.Count; i++) {
		int pin = chn.Pins[i].Pin;
		if (pin < 0 || pin >= rg.Length) continue;
		// "Don't care" clears the pins, a value sets each pin low (1) or high (2).
		rg[pin] = idx == 0 ? 0 : (((v >> i) & 1) != 0 ? 2 : 1);
	    }
	    // The changed conditions are announced once, after all pins are set.
	    this.anaChannels.DoEventConfig();
	}

	void OnCtxTriggerNotItimeClicked(object o, ToolStripItemClickedEventArgs e) {
	    ctxTriggerNot.Close();
	}

	/* ---------------------------------------------------------------- */
	// data as text
	/* ---------------------------------------------------------------- */

	/// <summary>
	/// A time column and one column per channel of the samples shown: a signal as 0/1, a bus
	/// as its value.
	/// </summary>
	public override unsafe OOHeaderData ToText(CultureInfo culture) {
	    double hz, zoom, vf, vr; int sc, sf, sr;
	    // Returns null when there is no data, no sample range or no channel.
	    if (!view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr) || sr <= 0 || channels.Count == 0) return null;
	    // One time column plus one column per channel, one header row, and sr data rows.
	    OOHeaderData hd = new OOHeaderData(channels.Count + 1, 1, sr);
	    if (culture != null) { hd.Culture = culture; hd.szListSeparator = culture.TextInfo.ListSeparator; }
	    hd.HasLabel = 1;
	    hd.Header[0, 0] = "Time (s)";
	    for (int c = 0; c < channels.Count; c++) hd.Header[c + 1, 0] = channels.rgChannels[c].Name;
	    for (int i = 0; i < sr; i++) {
		hd.Data[0, i] = view.TimeOfSample(sf + i);
		for (int c = 0; c < channels.Count; c++) {
		    uint d, m;
		    // Each cell holds the whole channel's data word, or NaN where DataMask reports no
		    // data.
		    hd.Data[c + 1, i] = channels.rgChannels[c].DataMask(sf + i, &d, &m) ? d : double.NaN;
		}
	    }
	    hd.CommentsAdd();
	    hd.Range = sr;
	    return hd;
	}

	/* ---------------------------------------------------------------- */

	void ReleaseResources() {
	    // Timers are stopped before they are disposed, so none ticks on a released control.
	    if (tmrView != null) { tmrView.Stop(); tmrView.Dispose(); tmrView = null; }
	    if (tmrHL != null) { tmrHL.Stop(); tmrHL.Dispose(); tmrHL = null; }
	    if (tmrStatus != null) { tmrStatus.Stop(); tmrStatus.Dispose(); tmrStatus = null; }
	    if (tmrEdit != null) { tmrEdit.Stop(); tmrEdit.Dispose(); tmrEdit = null; }
	    // The pattern value handlers are detached first, then every channel, controller and view
	    // event.
	    UnhookValues();
	    if (channels != null) {
		channels.DrawStyle.EventStyle -= pEventColor;
		channels.EventColor -= pEventColor;
		channels.EventAdd -= pEventAdd;
		channels.EventRem -= pEventRem;
		channels.EventView -= pEventView;
		if (channels.Show != null) channels.Show.EventShow -= pEventShow;
	    }
	    if (ctrlPat != null) {
		ctrlPat.EventPreview -= pEventPreview;
		if (pEventStatus != null) ctrlPat.EventStatus -= pEventStatus;
	    }
	    if (ctrlAna != null) {
		ctrlAna.EventPreview -= pEventPreview;
		if (pEventStatus != null) ctrlAna.EventStatus -= pEventStatus;
		ctrlAna.EventConfig -= pEventView;
		if (view != null) view.EventZoom -= pEventPreview;
	    }
	    if (scopeChannels != null) scopeChannels.EventConfig -= pEventView;
	    if (anaChannels != null) {
		anaChannels.EventData -= pEventPreview;
		anaChannels.EventView -= pEventPreview;
		if (pEventSio != null) anaChannels.EventSio -= pEventSio;
	    }
	    if (view != null && pEventHighLight != null) view.EventHighLight -= pEventHighLight;
	    if (pushPins != null) { pushPins.Dispose(); pushPins = null; }
	    if (rgTipHL != null) { foreach (ToolTip t in rgTipHL) t.Dispose(); rgTipHL = null; }
	    if (tip != null) { tip.Dispose(); tip = null; }
	    if (ctx != null) { ctx.Dispose(); ctx = null; }
	    if (ctxInt != null) { ctxInt.Dispose(); ctxInt = null; }
	    if (ctxTrigger != null) { ctxTrigger.Dispose(); ctxTrigger = null; }
	    if (ctxTrigger2 != null) { ctxTrigger2.Dispose(); ctxTrigger2 = null; }
	    if (ctxTriggerNot != null) { ctxTriggerNot.Dispose(); ctxTriggerNot = null; }
	    if (mnuContext != null) { mnuContext.Dispose(); mnuContext = null; }
	    // The trigger images are disposed one by one, skipping any empty slot.
	    if (rgTrig != null) { foreach (Bitmap b in rgTrig) if (b != null) b.Dispose(); rgTrig = null; }
	    rgCursor = null;
	}
    }
}
