/*
 * Hosts one plot window for the power acquisition. The left side of a splitter holds a channel
 * grid, and the right side holds a plot ringed by four ruler panels, with a toolbar to add,
 * remove, reorder, hold and export channels. The constructor builds and wires every control, then
 * subscribes to the view's channel and run events and to the acquisition's data, config and style
 * events. Channel-list changes rebuild the grid rows, and data updates refresh the value cells and
 * repaint the panels. Grid selection and toolbar actions flow back into the view, and SaveSettings
 * and LoadSettings persist the channel list and toggles under a key prefix built from Index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation {
    public partial class OOPwrDock : UCDock2 {
        /// <summary>
        /// Acquisition source whose data, config and style events drive this dock; its DrawStyle is
        /// shared by all five plot panels and the history combo.
        /// </summary>
        protected OOPwrAcq pAcq;
        /// <summary>
        /// Channel list shown in the grid; row i mirrors View[i], so the code indexes both with the
        /// same i and relies on the row count matching View.Count.
        /// </summary>
        public OOPwrView View;
        /// <summary>
        /// Delegate instances attached to pAcq's and DrawStyle's events in the constructor, held in
        /// fields so the same instances stay reachable.
        /// </summary>
        protected SimpleEvent pEventUpdate, pEventConfig, pEventStyle;
        protected ToolStrip ts;
        protected OOPwrAdd pwradd;
        protected ToolStripButton btnRun, btnRemove, btnUp, btnDown, btnSave, btnMinMax;
        protected ToolStripDropDownButton btnShow;
        protected ToolStripButton btnMin, btnMax, btnAutoScale;
        public ToolStripMenuItem mnuW;
        public ToolStripDropDownButton btnAdd;
        protected DataGridView dgv;
        protected DataGridViewTextBoxColumn dgvName, dgvValue, dgvScale, dgvMin, dgvMax;
        protected DataGridViewCheckBoxColumn dgvDisplay;
        protected DataGridViewTextBoxColumn dgvColor;
        protected SplitContainer split;
        protected OOTSCombo cboTime;
        protected PnlPlot pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom;
        protected PointF[] rgPoints;
        protected Timer tmrEdit;
        private Point pDgv;
        private int pDgvRow;
        /// <summary>
        /// True while OnEventChannels rewrites rows, so SelectionChanged ignores the selection
        /// changes that this causes instead of writing them back into the view.
        /// </summary>
        private Boolean fmyselect;
        /// <summary>
        /// Dock number; it appears in the base key, the title and the settings section prefix
        /// "pwr.view.&lt;Index&gt;.".
        /// </summary>
        public int Index;
        /// <summary>
        /// When set, the next paint of the Add button opens its drop-down once and clears the flag
        /// again (see OnVisibleChanged).
        /// </summary>
        public Boolean fShowAdd;
        /// <summary>
        /// Raised with this dock as the argument when Export is clicked; it starts as an empty
        /// delegate, so raising it needs no null check.
        /// </summary>
        public event SimpleEventObject EventSave = delegate { };

        /// <summary>
        /// idx feeds the base key, the title and the settings section. If anything throws before
        /// fDone is set, the finally block disposes the partly built dock and the exception still
        /// propagates.
        /// </summary>
        public OOPwrDock(OOPwrAcq pAcq, int idx)
            : base("pwr.plot" + idx) {
            Boolean fDone = false;
            try {
                Title = "Plot: " + idx;
                Text = Title;
                this.Name = Title;
                this.pAcq = pAcq;
                this.Index = idx;
                mnuW = new ToolStripMenuItem(Title);
                this.fShowAdd = false;

                View = new OOPwrView(pAcq, this.Name);

                ts = new OOTsAutoHideLabels();
                split = new SplitContainer();
                btnSave = new ToolStripButton("Export", Utils.imgList["export"], DoEventSave);
                btnAdd = new ToolStripDropDownButton("Add", Utils.imgList["plus"]);
                btnRun = new ToolStripButton(Utils.imgList["pause"]);
                btnRemove = new ToolStripButton(Utils.imgList["delete"]);
                btnUp = new ToolStripButton(Utils.imgList["up"]);
                btnDown = new ToolStripButton(Utils.imgList["down"]);
                btnShow = new ToolStripDropDownButton("Show");
                btnMin = new ToolStripButton("Min");
                btnMax = new ToolStripButton("Max");
                btnAutoScale = new ToolStripButton("Auto Scale");
                pwradd = new OOPwrAdd(View);
                dgv = new DataGridView();
                dgvName = new DataGridViewTextBoxColumn();
                dgvValue = new DataGridViewTextBoxColumn();
                dgvDisplay = new DataGridViewCheckBoxColumn();
                dgvScale = new DataGridViewTextBoxColumn();
                dgvColor = new DataGridViewTextBoxColumn();
                dgvMin = new DataGridViewTextBoxColumn();
                dgvMax = new DataGridViewTextBoxColumn();
                // Each panel gets its own draw callback and the shared DrawStyle; all five forward
                // mouse-downs to MouseDown, so a click anywhere on the plot activates the dock.
                pnlPlot = new PnlPlot(DrawPlot, pAcq.DrawStyle);
                pnlTop = new PnlPlot(DrawTop, pAcq.DrawStyle);
                pnlBottom = new PnlPlot(DrawBottom, pAcq.DrawStyle);
                pnlLeft = new PnlPlot(DrawLeft, pAcq.DrawStyle);
                pnlRight = new PnlPlot(DrawRight, pAcq.DrawStyle);
                pnlPlot.MouseDown += new MouseEventHandler(MouseDown);
                pnlTop.MouseDown += new MouseEventHandler(MouseDown);
                pnlBottom.MouseDown += new MouseEventHandler(MouseDown);
                pnlLeft.MouseDown += new MouseEventHandler(MouseDown);
                pnlRight.MouseDown += new MouseEventHandler(MouseDown);
                tmrEdit = new Timer();
                cboTime = new OOTSCombo(View.ArchiveTime, pAcq.DrawStyle, 80);

                this.Size = new Size(800, 400);
                tmrEdit.Tick += new EventHandler(TmrEditTick);
                Controls.Add(split);
                Controls.Add(ts);
                split.Panel1.Controls.Add(dgv);
                // WinForms docks controls starting from the last one added, so pnlTop and
                // pnlBottom take full-width strips first, then the side rulers, and pnlPlot fills
                // the remaining space; DrawBottom offsets its origin by the left ruler width for
                // this reason.
                split.Panel2.Controls.Add(pnlPlot);
                split.Panel2.Controls.Add(pnlLeft);
                split.Panel2.Controls.Add(pnlRight);
                split.Panel2.Controls.Add(pnlBottom);
                split.Panel2.Controls.Add(pnlTop);
                split.Dock = DockStyle.Fill;
                split.FixedPanel = FixedPanel.Panel1;
                // Same value that LoadSettings uses as its default when no splitter setting is
                // stored.
                split.SplitterDistance = 320;
                split.BackColor = SystemColors.ControlDark;
                split.Panel1.BackColor = SystemColors.Control;
                split.Panel2.BackColor = SystemColors.Control;
                ts.BackColor = SystemColors.MenuBar;
                ts.GripStyle = ToolStripGripStyle.Hidden;
                ts.Items.Add(btnAdd);
                ts.Items.Add(btnRemove);
                ts.Items.Add(btnUp);
                ts.Items.Add(btnDown);
                ts.Items.Add(btnShow);
                btnRun.Text = "Hold";
                btnRun.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                btnRun.Image = Utils.imgList["pause"];
                btnShow.DropDownItems.Add(btnMin);
                btnShow.DropDownItems.Add(btnMax);
                ts.Items.Add(new ToolStripSeparator());
                ts.Items.Add(new ToolStripLabel("History:"));
                ts.Items.Add(cboTime);
                ts.Items.Add(btnRun);
                ts.Items.Add(btnSave);
                btnMin.DisplayStyle = ToolStripItemDisplayStyle.Text;
                btnMin.CheckOnClick = true;
                btnMin.CheckedChanged += new EventHandler(OnMinMaxChecked);
                btnMax.DisplayStyle = ToolStripItemDisplayStyle.Text;
                btnMax.CheckOnClick = true;
                btnMax.CheckedChanged += new EventHandler(OnMinMaxChecked);
                ts.Items.Add(btnAutoScale);
                btnAutoScale.DisplayStyle = ToolStripItemDisplayStyle.Text;
                btnAutoScale.CheckOnClick = true;
                btnAutoScale.CheckedChanged += new EventHandler(OnAutoScaleChecked);
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToDeleteRows = false;
                dgv.AllowUserToResizeRows = false;
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                // This column order fixes the cell indexes used elsewhere: 0 Name, 1 Value, 2 Min,
                // 3 Max, 4 Scale, 5 Display, 6 Color.
                dgv.Columns.AddRange(new DataGridViewColumn[] {
                    this.dgvName,
                    this.dgvValue,
                    this.dgvMin,
                    this.dgvMax,
                    this.dgvScale,
                    this.dgvDisplay,
                    this.dgvColor});
                dgv.Dock = DockStyle.Fill;
                dgv.Location = new System.Drawing.Point(0, 0);
                dgv.Name = "dgv";
                dgv.RowHeadersVisible = false;
                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dgv.TabIndex = 0;
                dgv.CellBeginEdit += new DataGridViewCellCancelEventHandler(OnCellBeginEdit);
                dgv.CellEndEdit += new DataGridViewCellEventHandler(OnCellEndEdit);
                dgv.CellValueChanged += new DataGridViewCellEventHandler(OnCellValueChanged);
                dgv.SelectionChanged += new EventHandler(SelectionChanged);
                dgv.KeyDown += new KeyEventHandler(dgv_KeyDown);
                dgv.MouseDown += new MouseEventHandler(DoDgvDown);
                dgv.MouseUp += new MouseEventHandler(DoDgvUp);
                dgv.MouseMove += new MouseEventHandler(DoDgvMove);
                dgvName.FillWeight = 100F;
                dgvName.Width = 100;
                dgvName.HeaderText = "Name";
                dgvName.Name = "dgvName";
                dgvName.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvName.ReadOnly = true;
                dgvName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgvValue.FillWeight = 100F;
                dgvValue.Width = 100;
                dgvValue.HeaderText = "Value";
                dgvValue.Name = "dgvValue";
                dgvValue.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvValue.ReadOnly = true;
                dgvValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgvMin.FillWeight = 100F;
                dgvMin.Width = 100;
                dgvMin.HeaderText = "Min";
                dgvMin.Name = "dgvMin";
                dgvMin.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvMin.ReadOnly = true;
                dgvMin.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgvMax.FillWeight = 100F;
                dgvMax.Width = 100;
                dgvMax.HeaderText = "Max";
                dgvMax.Name = "dgvMax";
                dgvMax.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvMax.ReadOnly = true;
                dgvMax.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgvScale.FillWeight = 100F;
                dgvScale.Width = 100;
                dgvScale.HeaderText = "Scale";
                dgvScale.Name = "dgvScale";
                dgvScale.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvScale.ReadOnly = true;
                dgvScale.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                // Hidden, yet OnUpdate and OnEventChannels still write cell 4, so showing the
                // column needs no other change.
                dgvScale.Visible = false;
                dgvDisplay.FillWeight = 20F;
                dgvDisplay.Width = 20;
                dgvDisplay.HeaderText = "Plot";
                dgvDisplay.Name = "dgvDisplay";
                dgvDisplay.Resizable = DataGridViewTriState.True;
                dgvDisplay.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvDisplay.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                // Indeterminate counts as true; OnEventChannels and LoadSettings write these exact
                // TrueValue and FalseValue objects into the cells.
                dgvDisplay.TrueValue = true;
                dgvDisplay.IndeterminateValue = true;
                dgvDisplay.FalseValue = false;
                dgvColor.FillWeight = 20F;
                dgvColor.Width = 20;
                dgvColor.HeaderText = "Color";
                dgvColor.Name = "dgvColor";
                dgvColor.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvColor.ReadOnly = true;
                dgvColor.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                btnRun.Click += new EventHandler(OnRunClick);
                btnRemove.Click += new EventHandler(OnRemoveClick);
                btnAdd.DropDownItems.Add(pwradd);
                pnlPlot.Dock = DockStyle.Fill;
                pnlLeft.Dock = DockStyle.Left;
                pnlLeft.Size = new Size(10, 10);
                pnlRight.Dock = DockStyle.Right;
                // The right ruler width comes from Utils.WRuler; DrawBottom subtracts it from the
                // usable ruler width.
                pnlRight.Size = new Size(Utils.WRuler, Utils.WRuler);
                pnlBottom.Dock = DockStyle.Bottom;
                pnlBottom.Size = new Size(20, 20);
                pnlTop.Dock = DockStyle.Top;
                pnlTop.Size = new Size(20, 20);
                Utils.Helper.Add(pnlPlot, "pwr.plot");
                Utils.Helper.Add(pnlLeft, "pwr.plot");
                Utils.Helper.Add(pnlRight, "pwr.plot");
                Utils.Helper.Add(pnlTop, "pwr.plot");
                Utils.Helper.Add(pnlBottom, "pwr.plot");
                Utils.Helper.Add(dgv, "pwr.plot.list");
                pEventUpdate = new SimpleEvent(OnUpdate);
                pEventConfig = new SimpleEvent(OnConfig);
                pEventStyle = new SimpleEvent(OnEventStyle);
                // View events rebuild the grid and sync the Hold button; acquisition events
                // refresh values, repaint and restyle.
                View.Run.Event += new SimpleEvent(OnEventRun);
                View.EventChannels += new SimpleEvent(OnEventChannels);
                pAcq.EventAcq += pEventUpdate;
                pAcq.EventConfig += pEventConfig;
                pAcq.DrawStyle.EventStyle += pEventStyle;
                btnUp.Click += new EventHandler(OnUpClick);
                btnDown.Click += new EventHandler(OnDownClick);
                mnuW.Click += new EventHandler(OnMenuClick);
                btnAdd.Paint += new PaintEventHandler(OnVisibleChanged);
                // Initial sync: apply the style, fill value cells, and push the toggles' unchecked
                // start state into column visibility and View.AutoScale.
                OnEventStyle();
                OnUpdate();
                OnMinMaxChecked(null, null);
                OnAutoScaleChecked(null, null);
                fDone = true;
            } finally {
                if (!fDone)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Delete in the grid acts exactly like the Remove button.
        /// </summary>
        private void dgv_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Delete)
                OnRemoveClick(null, null);
        }

        /// <summary>
        /// Shared by all five panels: clicking the plot focuses the dock and runs the base class's
        /// enter handling.
        /// </summary>
        protected void MouseDown(Object sender, MouseEventArgs e) {
            this.Focus();
            DoEnter();
        }

        /// <summary>
        /// Copies each channel's live text, Min, Max and Scale into cells 1 to 4 of its row,
        /// formatted with the channel's precision and unit, then repaints through OnConfig. Rows
        /// for every channel must already exist; a null channel leaves its row's cells as they
        /// were.
        /// </summary>
        protected void OnUpdate() {
            OOPwrChannel pChannel = null;
            for (int i = 0; i < View.Count; i++) {
                pChannel = View[i];
                if (pChannel != null) {
                    dgv.Rows[i].Cells[1].Value = pChannel.Text;
                    dgv.Rows[i].Cells[2].Value = Utils.NiceValue(pChannel.Min, pChannel.Precision, pChannel.Ext);
                    dgv.Rows[i].Cells[3].Value = Utils.NiceValue(pChannel.Max, pChannel.Precision, pChannel.Ext);
                    dgv.Rows[i].Cells[4].Value = Utils.NiceValue(pChannel.Scale, pChannel.Precision, pChannel.Ext);
                }
            }
            OnConfig();
        }

        /// <summary>
        /// Calls Update on each ruler and plot panel, skipping any that is null.
        /// </summary>
        protected void OnConfig() {
            if (pnlPlot != null)
                pnlPlot.Update();
            if (pnlTop != null)
                pnlTop.Update();
            if (pnlBottom != null)
                pnlBottom.Update();
            if (pnlLeft != null)
                pnlLeft.Update();
            if (pnlRight != null)
                pnlRight.Update();
        }

        /// <summary>
        /// Hooked to the Add button's Paint event rather than to a visibility change: the first
        /// paint after fShowAdd is set opens the drop-down, and clearing the flag first keeps later
        /// paints from reopening it.
        /// </summary>
        private void OnVisibleChanged(Object o, PaintEventArgs e) {
            if (this.fShowAdd) {
                this.fShowAdd = false;
                btnAdd.ShowDropDown();
            }
        }

        private void DoEventSave(Object sender, EventArgs e) {
            EventSave(this);
        }

        /// <summary>
        /// Moves every selected channel up one place, keeping the selection as a block. Example:
        /// selected rows {0,1,3,4} stay at 0 and 1, while 3 swaps with 2 and then 4 swaps with 3,
        /// giving 0,1,2,3.
        /// </summary>
        private void OnUpClick(object sender, EventArgs e) {
            DataGridViewSelectedRowCollection pRows = null;
            int[] indexes = null;
            pRows = this.dgv.SelectedRows;
            if ((pRows == null) || (pRows.Count == 0))
                return;
            indexes = new int[pRows.Count];
            for (int i = 0; i < pRows.Count; i++)
                indexes[i] = pRows[i].Index;
            Array.Sort(indexes);
            // n counts the selected rows already packed against the top; these cannot move, and
            // skipping them keeps a swap from pulling an unselected row into the block.
            int n = 0;
            for (int i = 0; i < indexes.Length; i++) {
                if (indexes[i] == n)
                    n++;
                else
                    break;
            }
            // Ascending order lets adjacent selected rows move together, because each swap fills
            // the slot that the previous one vacated.
            for (int i = n; i < indexes.Length; i++) {
                int k = indexes[i];
                if (k > 0) {
                    View.Switch(k, k - 1);
                }
            }
            // Called once after all swaps rather than after each one.
            View.DoEventChannels();
        }

        /// <summary>
        /// Mirror of OnUpClick for moving down. Example with five rows and selection {1,3,4}: rows
        /// 4 and 3 are already packed at the bottom and are skipped, i1 stops at 0, and only row 1
        /// swaps with row 2. If every selected row is packed at the bottom, i1 ends at -1 and
        /// nothing moves.
        /// </summary>
        private void OnDownClick(object sender, EventArgs e) {
            DataGridViewSelectedRowCollection pRows = null;
            int[] indexes = null;
            pRows = this.dgv.SelectedRows;
            if ((pRows == null) || (pRows.Count == 0))
                return;
            indexes = new int[pRows.Count];
            for (int i = 0; i < pRows.Count; i++)
                indexes[i] = pRows[i].Index;
            Array.Sort(indexes);
            int n = this.dgv.Rows.Count - 1;
            int i1;
            for (i1 = indexes.Length - 1; i1 >= 0; i1--) {
                if (indexes[i1] == n)
                    n--;
                else
                    break;
            }
            // Descending order so a block of adjacent selected rows moves down together without
            // overtaking itself.
            for (int i = i1; i >= 0; i--) {
                int k = indexes[i];
                if (k < this.dgv.Rows.Count - 1) {
                    View.Switch(k, k + 1);
                }
            }
            View.DoEventChannels();
        }

        /// <summary>
        /// The Hold button appears checked exactly while the view's Run is unchecked.
        /// </summary>
        private void OnEventRun() {
            btnRun.Checked = (View.Run.Checked == false ? true : false);
        }

        /// <summary>
        /// Rebuilds the grid from the view: labels, values, display flags, colours, dash style and
        /// selection, with fmyselect suppressing SelectionChanged for the whole pass.
        /// </summary>
        private void OnEventChannels() {
            if (this.dgv == null)
                return;
            fmyselect = true;
            // Extra rows are trimmed from the end and missing rows added in one call, so the row
            // count equals View.Count before any row is indexed.
            while (this.dgv.Rows.Count > View.Count)
                this.dgv.Rows.RemoveAt(this.dgv.Rows.Count - 1);
            if (this.dgv.Rows.Count < View.Count)
                this.dgv.Rows.Add(View.Count - this.dgv.Rows.Count);
            for (int i = 0; i < View.Count; i++) {
                this.dgv.Rows[i].Cells[0].ToolTipText = View[i].Name;
                this.dgv.Rows[i].Cells[1].ToolTipText = View[i].Name;
                this.dgv.Rows[i].Cells[0].Value = View[i].Label;
                this.dgv.Rows[i].Cells[1].Value = View[i].Text;
                this.dgv.Rows[i].Cells[2].Value = Utils.NiceValue(View[i].Min, View[i].Precision, View[i].Ext);
                this.dgv.Rows[i].Cells[3].Value = Utils.NiceValue(View[i].Max, View[i].Precision, View[i].Ext);
                this.dgv.Rows[i].Cells[4].Value = Utils.NiceValue(View[i].Scale, View[i].Precision, View[i].Ext);
                // The Plot checkbox cell also takes the channel colour as its background,
                // including when selected.
                this.dgv.Rows[i].Cells[5].Value = (View[i].Display ? this.dgvDisplay.TrueValue : this.dgvDisplay.FalseValue);
                Color c;
                c = View[i].Color;
                this.dgv.Rows[i].Cells[5].Style.BackColor = c;
                c = View[i].Color;
                this.dgv.Rows[i].Cells[5].Style.SelectionBackColor = c;
                c = SystemColors.HighlightText;
                this.dgv.Rows[i].Cells[6].Style.ForeColor = c;
                c = View[i].Color;
                this.dgv.Rows[i].Cells[6].Style.BackColor = c;
                c = View[i].Color;
                this.dgv.Rows[i].Cells[6].Style.SelectionBackColor = c;
                // The Color cell names the pen's dash style; any style other than Dash or Dot
                // shows empty text over the channel colour.
                if (View[i].DrawPlot.pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Dash)
                    this.dgv.Rows[i].Cells[6].Value = "Dash";
                else if (View[i].DrawPlot.pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Dot)
                    this.dgv.Rows[i].Cells[6].Value = "Dot";
                else
                    this.dgv.Rows[i].Cells[6].Value = "";
                // Mirrors the view's selection onto the row; fmyselect keeps this from echoing
                // back into the view.
                this.dgv.Rows[i].Selected = View[i].Selected;
            }
            fmyselect = false;
        }

        /// <summary>
        /// Only toggles the view's run state; the button's checked look follows through OnEventRun.
        /// </summary>
        private void OnRunClick(object o, EventArgs e) {
            this.View.Run.Check();
        }

        private void OnRemoveClick(object o, EventArgs e) {
            this.View.Remove();
        }

        /// <summary>
        /// Each column is visible only while its Show item is checked; the constructor calls this
        /// with nulls to hide both at start.
        /// </summary>
        private void OnMinMaxChecked(object sender, EventArgs e) {
            dgvMin.Visible = btnMin.Checked;
            dgvMax.Visible = btnMax.Checked;
        }

        /// <summary>
        /// Pushes the toggle into the view; the constructor call sets AutoScale to false at start.
        /// </summary>
        private void OnAutoScaleChecked(object sender, EventArgs e) {
            View.AutoScale = btnAutoScale.Checked;
        }

        protected void DrawPlot(Graphics g, Size s) {
            DrawPlot(g, s.Width, s.Height);
        }

        protected void DrawTop(Graphics g, int w, int h) {
        }

        protected void DrawTop(Graphics g, Size s) {
            DrawTop(g, s.Width, s.Height);
        }

        /// <summary>
        /// Draws the time ruler under the plot. The origin moves right by the left ruler width plus
        /// 20, and the width shrinks by both ruler widths. spanus is 0.1 from 600 pixels up, 0.2
        /// from 300 to 599, and 0.5 below 300. For example, an 800-wide panel with lw 10 and rw 50
        /// leaves 740, which gives 0.1.
        /// </summary>
        protected void DrawBottom(Graphics g, int w, int h) {
            int lw = this.pnlLeft.Width;
            int rw = this.pnlRight.Width;
            Double spanus = 0.1;
            g.TranslateTransform(lw + 20, 0);
            w -= (lw + rw);
            if (w < 600)
                spanus = 0.2;
            if (w < 300)
                spanus = 0.5;
            // View.ArchiveTime.Value goes to the ruler with unit "s".
            Utils.DrawRuler(g, 1, w, this.pAcq.DrawStyle.PlotFont, pAcq.DrawText.brush, View.ArchiveTime.Value, 0.0, "s", spanus, 0.0, 0.9);
            // Resets the transform so later drawing on the same Graphics is not offset.
            g.ResetTransform();
        }

        protected void DrawBottom(Graphics g, Size s) {
            DrawBottom(g, s.Width, s.Height);
        }

        protected void DrawLeft(Graphics g, int w, int h) {
        }

        protected void DrawLeft(Graphics g, Size s) {
            DrawLeft(g, s.Width, s.Height);
        }

        /// <summary>
        /// The right ruler follows one channel: View[0] if it is displayed, otherwise the first
        /// displayed channel; if none is displayed, nothing is drawn.
        /// </summary>
        protected void DrawRight(Graphics g, int w, int h) {
            OOPwrChannel pChannel = null;
            pChannel = View[0];
            if ((pChannel != null) && (!pChannel.Display))
                pChannel = null;
            for (int i = 0; (pChannel == null) && (i < View.Count); i++)
                if (View[i].Display)
                    pChannel = View[i];
            if (pChannel == null)
                return;
            g.TranslateTransform(10.0f, -2);
            Double min;
            Double max;
            // Example with Scale 10: bipolar and not inverted passes min 10 and max -10; unipolar
            // and inverted passes min -10 and max 0.
            max = (pChannel.Bipolar ? -pChannel.Scale : 0.0);
            min = (pChannel.Invert ? -pChannel.Scale : +pChannel.Scale);
            Utils.DrawRuler(g, 0, w, h, pAcq.DrawStyle.PlotFont, pChannel.DrawText.brush, min, max, pChannel.Ext);
            g.ResetTransform();
        }

        protected void DrawRight(Graphics g, Size s) {
            DrawRight(g, s.Width, s.Height);
        }

        /// <summary>
        /// tmrEdit runs only between the start and end of a cell edit, so TmrEditTick fires only
        /// while a cell is being edited.
        /// </summary>
        private void OnCellBeginEdit(object o, DataGridViewCellCancelEventArgs e) {
            tmrEdit.Start();
        }

        private void OnCellEndEdit(object o, DataGridViewCellEventArgs e) {
            tmrEdit.Stop();
        }

        /// <summary>
        /// Writes the grid selection into the view's Selected flags. For each selected displayed
        /// row it calls BringToFront with the index of the first entry in SelectedRows, not with i;
        /// it then refreshes cells and repaints.
        /// </summary>
        private void SelectionChanged(Object o, EventArgs e) {
            if (fmyselect)
                return;
            for (int i = 0; i < dgv.Rows.Count; i++) {
                if (this.dgv.Rows[i].Selected) {
                    View[i].Selected = dgv.Rows[i].Selected;
                    if (View[i].Display)
                        View.BringToFront(this.dgv.SelectedRows[0].Index);
                } else
                    View[i].Selected = false;
            }
            OnUpdate();
        }

        private void OnMenuClick(Object o, EventArgs e) {
            DoFocus();
        }

        /// <summary>
        /// Saves the channel list as parallel arrays, one element per channel, under
        /// "pwr.view.&lt;Index&gt;.". The arrays are sized by the grid's row count but filled from
        /// View, so the two counts are expected to match.
        /// </summary>
        public void SaveSettings(AppSettings cfg) {
            int[] indexlist = null;
            int[] indexlist2 = null;
            int[] nodelist = null;
            int[] node2list = null;
            int[] ondislist = null;
            int[] opascmullist = null;
            string[] unilist = null;
            indexlist = new int[this.dgv.Rows.Count];
            indexlist2 = new int[this.dgv.Rows.Count];
            nodelist = new int[this.dgv.Rows.Count];
            node2list = new int[this.dgv.Rows.Count];
            ondislist = new int[this.dgv.Rows.Count];
            opascmullist = new int[this.dgv.Rows.Count];
            unilist = new string[this.dgv.Rows.Count];
            for (int i = 0; i < View.Count; i++) {
                indexlist[i] = View[i].idxChannel;
                nodelist[i] = View[i].idxNode;
                indexlist2[i] = View[i].idxChannel2;
                node2list[i] = View[i].idxNode2;
                // Display is stored as 1 or 0 because the array setter takes ints.
                ondislist[i] = (View[i].Display ? 1 : 0);
                opascmullist[i] = View[i].idxOpAddSubMul;
                unilist[i] = View[i].Ext;
            }
            string section = "";
            section = "pwr.view." + Index + ".";
            cfg.Set(section + "splitter", split.SplitterDistance);
            // Removes the keys that LoadSettings falls back to when no node1 list exists, so a
            // saved configuration always loads through the node1 path.
            cfg.RemoveKey(section + "channels.type");
            cfg.RemoveKey(section + "channels.index");
            cfg.RemoveKey(section + "channels.type2");
            cfg.RemoveKey(section + "channels.index2");
            cfg.SetArray(section + "channels.index1", indexlist);
            cfg.SetArray(section + "channels.node1", nodelist);
            cfg.SetArray(section + "channels.index2", indexlist2);
            cfg.SetArray(section + "channels.node2", node2list);
            cfg.SetArray(section + "channels.display", ondislist);
            cfg.SetArray(section + "channels.operation", opascmullist);
            cfg.SetArray(section + "channels.units", unilist);
            cfg.Set(section + "autoset", btnAutoScale.Checked);
            cfg.Set(section + "min", btnMin.Checked);
            cfg.Set(section + "max", btnMax.Checked);
            View.ArchiveTime.SaveSettings(cfg, section + "history");
        }

        /// <summary>
        /// Clears the view and rebuilds it from the saved section; missing toggles default to
        /// unchecked and the splitter to 320.
        /// </summary>
        public void LoadSettings(AppSettings cfg) {
            string section = null;
            int i = 0;
            int[] indexlist = null;
            int[] indexlist2 = null;
            int[] nodelist = null;
            int[] node2list = null;
            int[] ondislist = null;
            int[] opascmullist = null;
            string[] unilist = null;
            View.Clear();
            section = "pwr.view." + Index + ".";
            split.SplitterDistance = cfg.Get(section + "splitter", 320);
            btnAutoScale.Checked = cfg.Get(section + "autoset", false);
            btnMin.Checked = cfg.Get(section + "min", false);
            btnMax.Checked = cfg.Get(section + "max", false);
            View.ArchiveTime.LoadSettings(cfg, section + "history");
            indexlist = cfg.GetArrayInt(section + "channels.index1");
            indexlist2 = cfg.GetArrayInt(section + "channels.index2");
            nodelist = cfg.GetArrayInt(section + "channels.node1");
            node2list = cfg.GetArrayInt(section + "channels.node2");
            ondislist = cfg.GetArrayInt(section + "channels.display");
            opascmullist = cfg.GetArrayInt(section + "channels.operation");
            unilist = cfg.GetArray(section + "channels.units");
            // Fallback for configurations without a node1 list: it reads channels.index,
            // channels.type and channels.type2. A type of 0 adds 5 to its index, and types 1, 2
            // and 3 set the unit to "V", "A" and "W". Example: types {0,1} with indexes {2,3}
            // become indexes {7,3} with units {null,"V"}.
            if (nodelist == null) {
                indexlist = cfg.GetArrayInt(section + "channels.index");
                node2list = cfg.GetArrayInt(section + "channels.type2");
                nodelist = cfg.GetArrayInt(section + "channels.type");
                if (nodelist != null) {
                    unilist = new string[nodelist.Length];
                    for (i = 0; (nodelist != null) && (indexlist != null) && (i < nodelist.Length) && (i < indexlist.Length); i++) {
                        if (nodelist[i] == 0)
                            indexlist[i] += 5;
                        if (nodelist[i] == 1)
                            unilist[i] = "V";
                        if (nodelist[i] == 2)
                            unilist[i] = "A";
                        if (nodelist[i] == 3)
                            unilist[i] = "W";
                    }
                    // Negative second indexes are skipped, so they stay negative and unchanged;
                    // other entries whose type2 is 0 get 5 added.
                    for (i = 0; (node2list != null) && (indexlist2 != null) && (i < node2list.Length) && (i < indexlist2.Length); i++) {
                        if (indexlist2[i] < 0)
                            continue;
                        if (node2list[i] == 0)
                            indexlist2[i] += 5;
                    }
                }
            }
            // Channels are added only when the node and index lists are both non-empty and equal
            // in length; otherwise the view stays empty.
            if ((nodelist != null) && (indexlist != null) && (nodelist.Length != 0) && (indexlist.Length != 0) && (nodelist.Length == indexlist.Length)) {
                for (i = 0; i < indexlist.Length; i++) {
                    int type;
                    string unit;
                    // Defaults when a list is absent: empty unit, operation 1, and second index
                    // -1.
                    if (unilist != null)
                        unit = unilist[i];
                    else
                        unit = "";
                    if (opascmullist != null)
                        type = opascmullist[i];
                    else
                        type = 1;
                    int index2 = ((indexlist2 != null) && (i < indexlist2.Length)) ? indexlist2[i] : -1;
                    // Without a node2 list, the second node repeats the first.
                    if (node2list != null)
                        View.Add(indexlist[i], nodelist[i], index2, node2list[i], type, unit);
                    else
                        View.Add(indexlist[i], nodelist[i], index2, nodelist[i], type, unit);
                }
                // Display flags apply only when their count equals the grid's row count; each cell
                // write raises CellValueChanged, which is hooked to OnCellValueChanged.
                if (ondislist != null) {
                    if (ondislist.Length == this.dgv.Rows.Count) {
                        for (i = 0; i < ondislist.Length; i++) {
                            this.dgv.Rows[i].Cells[this.dgvDisplay.Index].Value = (ondislist[i] != 0 ? this.dgvDisplay.TrueValue : this.dgvDisplay.FalseValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// base.Dispose sits in a finally block, so the base control is disposed even if
        /// ReleaseResources throws.
        /// </summary>
        protected override void Dispose(Boolean fDisposing) {
            if (fDisposing) {
                try {
                    ReleaseResources();
                } finally {
                    base.Dispose(fDisposing);
                }
            } else
                base.Dispose(fDisposing);
        }

    }
}
