/*
 * Keeps a grid of oscilloscope measurements, each row holding a view mode, a channel name and a
 * measurement label, and turns those three strings into value text read from the matching channel
 * view of pView. DoUpdate walks every row through MeasureText and also paints the first cell in
 * the channel's text colour. AddMeasure and LoadSettings both end with DoUpdate, so new rows show
 * a value at once. The same three cells are what SaveSettings writes, what LoadSettings reads back
 * and what DoHL hands to the view's highlight, with the label converted by ScriptName. The user
 * controls row order by dragging, with the up and down buttons, and with the Insert and Delete
 * keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The measurement list. Each row names its measurement: the channel ("" for the time
    /// measurements), the view mode (S selection, V visible, F full) and the measurement as
    /// FrmOsc2MeasureAdd lists it; the value column is refreshed from the channel views.
    /// </summary>
    public partial class UCOsc2Measurements
    {
        /// <summary>
        /// These are column indices into the grid; column 0 holds no text and only shows the
        /// colour. Rows are inserted with cells in column order, so the mode comes before the
        /// channel even though ColCh is the larger index.
        /// </summary>
        public const int ColCh = 2, ColMode = 1, ColWhat = 3, ColValue = 4;

        /* ---------------------------------------------------------------- */
        // values
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The name the model's channel view knows a measurement by, e.g. "Peak to Peak" is
        /// "Pk2Pk" and "Rise Time Min." is "MinRiseTime".
        /// </summary>
        public static string ScriptName(string szWhat)
        {
            // Null passes straight through, so DoHL can hand on the label of any row without
            // checking it first.
            if (szWhat == null) return null;
            string sz = szWhat;
            string pre = "";
            // A trailing " Avg.", " Min." or " Max." (five characters) is cut off and becomes a
            // prefix, then the spaces are dropped. For example "Rise Time Min." gives "Min" +
            // "RiseTime" = "MinRiseTime", and "Frequency Avg." gives "AvgFrequency".
            if (sz.EndsWith(" Avg.")) { pre = "Avg"; sz = sz.Substring(0, sz.Length - 5); }
            else if (sz.EndsWith(" Min.")) { pre = "Min"; sz = sz.Substring(0, sz.Length - 5); }
            else if (sz.EndsWith(" Max.")) { pre = "Max"; sz = sz.Substring(0, sz.Length - 5); }
            sz = sz.Replace(" ", "");
            if (sz == "PeaktoPeak") sz = "Pk2Pk";
            // The two limits leave before any prefix is joined on, so "Limit Low" always maps to
            // "LimitLow".
            if (sz == "LimitLow" || sz == "LimitHigh") return sz;
            return pre + sz;
        }

        /// <summary>
        /// The value text of a measurement, or "" when it cannot be taken.
        /// </summary>
        public static string MeasureText(OOScopeView pView, string szCh, string szMode, string szWhat)
        {
            // An empty string, never null, is the result whenever no value can be read, so callers
            // can put it straight into a cell and compare it with Equals.
            if (pView == null || szWhat == null)
                return "";
            // The mode letter picks the view mode. The time precision prec is read once here and
            // used both by the time rows and by the channel's period, width and edge times.
            OOScopeViewMode vm = pView[szMode];
            OOScopeChannels chs = pView.pChannels;
            OOScopeChannelTime ct = chs.ChannelTime;
            OOScopeViewOn vo = vm.ViewOn;
            double prec = ct.Precision;
            // An empty channel means a time-axis measurement, answered from the visible range vo
            // and the time base; a label not listed below gives "".
            if (string.IsNullOrEmpty(szCh))
            {
                switch (szWhat)
                {
                    case "Date": return chs.pDatCfg != null ? chs.pDatCfg.SzTime : "";
                    // The second argument scales with the rate: a 1 MHz sample rate passes 100 Hz.
                    case "Sample frequency": return Utils.NiceValue(ct.TimeBase.RealFreq, ct.TimeBase.RealFreq / 10000, "Hz");
                    // Sample positions are rounded to whole samples and printed in the current
                    // culture.
                    case "Sample first": return Math.Round(vo.SampleFirst).ToString(CultureInfo.CurrentCulture);
                    case "Sample last": return Math.Round(vo.SampleLast).ToString(CultureInfo.CurrentCulture);
                    case "Sample range": return Math.Round(vo.SampleRange).ToString(CultureInfo.CurrentCulture);
                    // "Left", "Right" and "Delta" share their cases with the time first, last and
                    // range rows, so both spellings give the same text.
                    case "Time first":
                    case "Left": return Utils.NiceValue(vo.TimeFirst, prec / 10, "s");
                    case "Time last":
                    case "Right": return Utils.NiceValue(vo.TimeLast, prec / 10, "s");
                    case "Time range":
                    case "Delta": return Utils.NiceValue(vo.TimeRange, prec / 10, "s");
                    // A zero range gives "" so that nothing is divided by zero. For example, a 2
                    // ms range shows 500 Hz, with 0.05 Hz passed as the second argument.
                    case "1/Delta": return vo.TimeRange != 0 ? Utils.NiceValue(1 / vo.TimeRange, Math.Abs(1 / vo.TimeRange) / 10000, "Hz") : "";
                }
                return "";
            }
            OOScopeChannelView cv = vm[szCh];
            // A channel that this mode does not show, or one that holds no data, gives "".
            if (cv == null || !cv.pChannel.IsData)
                return "";
            string u = cv.pChannel.Units;
            // vprec is a ten-thousandth of the channel range, so a 10 V range gives 0.001 V; only
            // "Resolution" replaces it, with a hundredth of the channel precision.
            double vprec = cv.pChannel.Range.Value / 10000;
            double d;
            // Level measurements only set d and then go through the NaN check and NiceValue in the
            // channel's units. Ratios, counts, frequencies and times return at once through their
            // own formatters.
            switch (szWhat)
            {
                case "Maximum": d = cv.Maximum; break;
                case "Minimum": d = cv.Minimum; break;
                case "Average": d = cv.Average; break;
                case "Peak to Peak": d = cv.Peak2Peak; break;
                case "High": d = cv.High; break;
                case "Low": d = cv.Low; break;
                case "Middle": d = cv.Middle; break;
                case "Amplitude": d = cv.Amplitude; break;
                case "DC RMS": d = cv.DCRMS; break;
                case "AC RMS": d = cv.ACRMS; break;
                case "Overshoot": return Percent(cv.Overshoot);
                case "Rise Overshoot": return Percent(cv.RiseOvershoot);
                case "Fall Overshoot": return Percent(cv.FallOvershoot);
                case "Cycles": return cv.Cycles.ToString(CultureInfo.CurrentCulture);
                case "Frequency Avg.": return Freq(cv.Frequency);
                case "Frequency Min.": return Freq(cv.MinFrequency);
                case "Frequency Max.": return Freq(cv.MaxFrequency);
                case "Period Avg.": return Time(cv.Period, prec);
                case "Period Min.": return Time(cv.MinPeriod, prec);
                case "Period Max.": return Time(cv.MaxPeriod, prec);
                case "Pos Duty Avg.": return Duty(cv.PosDuty);
                case "Pos Duty Min.": return Duty(cv.MinPosDuty);
                case "Pos Duty Max.": return Duty(cv.MaxPosDuty);
                case "Neg Duty Avg.": return Duty(cv.NegDuty);
                case "Neg Duty Min.": return Duty(cv.MinNegDuty);
                case "Neg Duty Max.": return Duty(cv.MaxNegDuty);
                case "Pos Width Avg.": return Time(cv.PosWidth, prec);
                case "Pos Width Min.": return Time(cv.MinPosWidth, prec);
                case "Pos Width Max.": return Time(cv.MaxPosWidth, prec);
                case "Neg Width Avg.": return Time(cv.NegWidth, prec);
                case "Neg Width Min.": return Time(cv.MinNegWidth, prec);
                case "Neg Width Max.": return Time(cv.MaxNegWidth, prec);
                case "Rise Time Avg.": return Time(cv.RiseTime, prec);
                case "Rise Time Min.": return Time(cv.MinRiseTime, prec);
                case "Rise Time Max.": return Time(cv.MaxRiseTime, prec);
                case "Fall Time Avg.": return Time(cv.FallTime, prec);
                case "Fall Time Min.": return Time(cv.MinFallTime, prec);
                case "Fall Time Max.": return Time(cv.MaxFallTime, prec);
                case "Offset": d = cv.PhyOffset; break;
                case "Range": d = cv.PhyRange; break;
                case "Limit Low": d = cv.LimitLow; break;
                case "Limit High": d = cv.LimitHigh; break;
                case "Resolution": d = cv.pChannel.Precision; vprec = d / 100; break;
                case "Top": d = cv.LevelTop; break;
                case "Bottom": d = cv.LevelBottom; break;
                case "Vertical Delta": d = cv.LevelVertical; break;
                case "Left": d = cv.LevelLeft; break;
                case "Right": d = cv.LevelRight; break;
                case "Horizontal Delta": d = cv.LevelHorizontal; break;
                default:
                    // Anything else goes to the model by its script name.
                    string sz = cv.get_Measure(ScriptName(szWhat));
                    return sz ?? "";
            }
            // A NaN or infinite reading shows as an empty cell rather than as a number.
            if (double.IsNaN(d) || double.IsInfinity(d)) return "";
            return Utils.NiceValue(d, vprec, u);
        }

        /// <summary>
        /// The fraction is shown as a percentage: 0.125 becomes 12.5 %, with 0.01 as the second
        /// argument.
        /// </summary>
        static string Percent(double d)
        {
            return (double.IsNaN(d) || double.IsInfinity(d)) ? "" : Utils.NiceValue(100 * d, 0.01, "%");
        }

        static string Duty(double d)
        {
            // The duty is a fraction of the period, as the overshoots are.
            return (double.IsNaN(d) || double.IsInfinity(d)) ? "" : Utils.NiceValue(100 * d, 0.01, "%");
        }

        /// <summary>
        /// A zero frequency is also shown as empty. A 50 kHz reading passes 0.5 Hz as the second
        /// argument.
        /// </summary>
        static string Freq(double d)
        {
            return (double.IsNaN(d) || double.IsInfinity(d) || d == 0) ? "" : Utils.NiceValue(d, Math.Abs(d) / 100000, "Hz");
        }

        /// <summary>
        /// Times use a tenth of the time precision, the same scale as the time-axis rows.
        /// </summary>
        static string Time(double d, double prec)
        {
            return (double.IsNaN(d) || double.IsInfinity(d)) ? "" : Utils.NiceValue(d, prec / 10, "s");
        }

        /// <summary>
        /// Refreshes the value column and the channel colour of every row.
        /// </summary>
        public void DoUpdate()
        {
            // Called before the grid or the view exists, this does nothing.
            if (dgv == null || pView == null)
                return;
            for (int r = 0; r < dgv.Rows.Count; r++)
            {
                DataGridViewRow row = dgv.Rows[r];
                string szCh = (string)row.Cells[ColCh].Value;
                // A row with no channel, or one whose channel is not found, takes the text colour
                // of the channels collection itself.
                OOScopeChannel c = string.IsNullOrEmpty(szCh) ? null : pView.pChannels[szCh];
                Color col = c != null ? c.DrawText.color : pView.pChannels.DrawText.color;
                // Both the back colour and the selection colour are set, so the colour still shows
                // while the row is selected.
                row.Cells[0].Style.BackColor = col;
                row.Cells[0].Style.SelectionBackColor = col;
                string sz = MeasureText(pView, szCh, (string)row.Cells[ColMode].Value, (string)row.Cells[ColWhat].Value);
                // The cell is written only when its text changed, so a refresh leaves unchanged
                // cells alone and raises no cell-change events for them.
                if (!Equals(row.Cells[ColValue].Value, sz))
                    row.Cells[ColValue].Value = sz;
            }
        }

        /// <summary>
        /// Adds one row; idx below 0 appends.
        /// </summary>
        public int AddMeasure(int idx, string szCh, string szMode, string szWhat)
        {
            // An index past the end also appends; the returned index is where the row actually
            // landed.
            if (idx < 0 || idx > dgv.Rows.Count)
                idx = dgv.Rows.Count;
            // The cells follow the column order: colour, mode, channel, measurement, value.
            dgv.Rows.Insert(idx, "", szMode, szCh, szWhat, "");
            DoUpdate();
            return idx;
        }

        /// <summary>
        /// The add window opens at p (screen), or beside the list when p is empty.
        /// </summary>
        public void AddMeasures(Point p)
        {
            AddMeasures(p, -1);
        }

        void AddMeasures(Point p, int idxInsert)
        {
            // Only one add window is kept: an open one is closed before the new one replaces it in
            // frmAdd. idxInsert is -1 from the button and the current row's index from the Insert
            // key.
            if (frmAdd != null && !frmAdd.IsDisposed)
                frmAdd.Close();
            frmAdd = new FrmOsc2MeasureAdd(pView, dgv, idxInsert);
            frmAdd.Owner = FindForm();
            // Point.Empty means no position was given, so the window opens at this control's
            // top-right corner in screen coordinates.
            if (p == Point.Empty)
                p = PointToScreen(new Point(Width, 0));
            frmAdd.Location = p;
            frmAdd.Show();
        }

        /* ---------------------------------------------------------------- */
        // settings
        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // The keys are szKey + ".count" and szKey + row + ".channel", ".mode" or ".what", for
            // example "m.count" and "m0.what". Values are not stored because DoUpdate recomputes
            // them.
            cfg.Set(szKey + ".count", dgv.Rows.Count);
            for (int r = 0; r < dgv.Rows.Count; r++)
            {
                cfg.Set(szKey + r + ".channel", (string)dgv.Rows[r].Cells[ColCh].Value ?? "");
                cfg.Set(szKey + r + ".mode", (string)dgv.Rows[r].Cells[ColMode].Value ?? "");
                cfg.Set(szKey + r + ".what", (string)dgv.Rows[r].Cells[ColWhat].Value ?? "");
            }
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // The default of -1 marks that nothing was stored, which is different from a stored
            // empty list (0).
            int c = cfg.Get(szKey + ".count", -1);
            // With nothing stored the current list is kept.
            if (c < 0)
                return;
            dgv.Rows.Clear();
            // At most 256 rows are read whatever count says, and rows with an empty measurement
            // are skipped. The loaded list can therefore be shorter than the stored count.
            for (int r = 0; r < c && r < 256; r++)
            {
                string szWhat = cfg.Get(szKey + r + ".what", "");
                if (szWhat == "") continue;
                // A missing mode falls back to V when pView.Top is set and to S otherwise.
                dgv.Rows.Add("", cfg.Get(szKey + r + ".mode", pView.Top ? "V" : "S"), cfg.Get(szKey + r + ".channel", ""), szWhat, "");
            }
            DoUpdate();
        }

        /* ---------------------------------------------------------------- */
        // grid
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The plot marks where the selected measurement is taken while the mouse is on the list.
        /// </summary>
        void DoHL(bool f)
        {
            // With f true the current row is highlighted. With f false, or when there is no
            // current row, the highlight is cleared in all three modes, since the mode of the last
            // highlight is not remembered.
            if (pView == null)
                return;
            DataGridViewRow row = f ? dgv.CurrentRow : null;
            if (row == null)
            {
                pView.DoHighLight("F", "", null);
                pView.DoHighLight("V", "", null);
                pView.DoHighLight("S", "", null);
                return;
            }
            pView.DoHighLight((string)row.Cells[ColMode].Value, (string)row.Cells[ColCh].Value, ScriptName((string)row.Cells[ColWhat].Value));
        }

        void dgv_SelectionChanged(object sender, EventArgs e)
        {
            // A selection change only highlights while the pointer is over the grid, so selections
            // changed while the mouse is elsewhere leave the plot alone.
            if (dgv.ClientRectangle.Contains(dgv.PointToClient(Control.MousePosition)))
                DoHL(true);
        }

        void dgv_MouseEnter(object sender, EventArgs e)
        {
            DoHL(true);
        }

        void dgv_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right click selects the row under it first.
            if (e.Button == MouseButtons.Right && e.RowIndex >= 0 && !dgv.Rows[e.RowIndex].Selected)
            {
                // The clicked row becomes the only selection and the current row, so Remove and
                // the other row actions work on it.
                dgv.ClearSelection();
                dgv.Rows[e.RowIndex].Selected = true;
                dgv.CurrentCell = dgv.Rows[e.RowIndex].Cells[ColWhat];
            }
        }

        void dgv_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                btnRemove_Click(sender, e);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Insert)
            {
                // Insert opens the add window with the current row as the place to insert, or -1
                // to append when there is no current row.
                AddMeasures(Point.Empty, dgv.CurrentRow != null ? dgv.CurrentRow.Index : -1);
                e.Handled = true;
            }
        }

        // A row dragged with the mouse moves to where it is dropped.
        void DoDgvDown(object sender, MouseEventArgs e)
        {
            // Only a left press on a row starts a drag; pDgvRow of -1 (a right press, or the
            // header, where HitTest gives -1) turns dragging off.
            DataGridView.HitTestInfo hti = dgv.HitTest(e.X, e.Y);
            pDgv = e.Location;
            pDgvRow = e.Button == MouseButtons.Left ? hti.RowIndex : -1;
            fAnyOrder = false;
        }

        void DoDgvMove(object sender, MouseEventArgs e)
        {
            if (pDgvRow < 0 || e.Button != MouseButtons.Left)
                return;
            // Nothing moves until the pointer has travelled the system drag height vertically, so
            // a plain click does not reorder. Once past that, fAnyOrder keeps moves working even
            // back inside the band.
            if (!fAnyOrder && Math.Abs(e.Y - pDgv.Y) < SystemInformation.DragSize.Height)
                return;
            fAnyOrder = true;
            int r = dgv.HitTest(e.X, e.Y).RowIndex;
            if (r < 0 || r == pDgvRow)
                return;
            // The row follows the pointer one target at a time, and pDgvRow keeps track of where
            // the dragged row now sits.
            MoveRow(pDgvRow, r);
            pDgvRow = r;
        }

        void DoDgvUp(object sender, MouseEventArgs e)
        {
            pDgvRow = -1;
            fAnyOrder = false;
        }

        void MoveRow(int from, int to)
        {
            // Out-of-range indices are ignored, so Up on the first row and Down on the last do
            // nothing.
            if (from < 0 || from >= dgv.Rows.Count || to < 0 || to >= dgv.Rows.Count || from == to)
                return;
            // The same row object is inserted again with its cells. It is then made the only
            // selection and the current row, so repeated Up or Down presses keep moving it.
            DataGridViewRow row = dgv.Rows[from];
            dgv.Rows.RemoveAt(from);
            dgv.Rows.Insert(to, row);
            dgv.ClearSelection();
            row.Selected = true;
            dgv.CurrentCell = row.Cells[ColWhat];
        }

        /* ---------------------------------------------------------------- */
        // buttons
        /* ---------------------------------------------------------------- */

        void btnAdd_Click(object sender, EventArgs e)
        {
            AddMeasures(Point.Empty);
        }

        void btnRemove_Click(object sender, EventArgs e)
        {
            // The selection is walked from its end because each removal shrinks SelectedRows.
            // DoHL(false) then clears any highlight left by the removed rows.
            for (int i = dgv.SelectedRows.Count - 1; i >= 0; i--)
                dgv.Rows.Remove(dgv.SelectedRows[i]);
            DoHL(false);
        }

        void btnUp_Click(object sender, EventArgs e)
        {
            if (dgv.CurrentRow != null)
                MoveRow(dgv.CurrentRow.Index, dgv.CurrentRow.Index - 1);
        }

        void btnDown_Click(object sender, EventArgs e)
        {
            if (dgv.CurrentRow != null)
                MoveRow(dgv.CurrentRow.Index, dgv.CurrentRow.Index + 1);
        }

        /// <summary>
        /// The rows of a removed channel go with it.
        /// </summary>
        void OnEventChannelRemove(object o)
        {
            OOScopeChannel c = o as OOScopeChannel;
            if (c == null) return;
            // Rows are matched on the channel's name and deleted from the bottom up, so the
            // indices still to visit stay valid.
            for (int r = dgv.Rows.Count - 1; r >= 0; r--)
                if ((string)dgv.Rows[r].Cells[ColCh].Value == c.Name)
                    dgv.Rows.RemoveAt(r);
        }

        void Cleanup()
        {
            if (frmAdd != null)
            {
                frmAdd.Dispose();
                frmAdd = null;
            }
            // The stored channel-remove handler is unhooked before pView is dropped.
            if (pView != null && EventChannelRemove != null)
                pView.pChannels.EventChannelRemove -= EventChannelRemove;
            if (components != null)
                components.Dispose();
            pView = null;
            ctrl = null;
        }
    }
}
