/*
 * A voltmeter window shows one grid row per channel of an OOMtrCtrl and draws each channel's
 * readings as a line in its History cell. The constructor builds the menus and the tool bar,
 * creates the controller over the grid and subscribes to its update, colour, style and scale
 * events. These events repaint the history column, restyle the grid or refresh the scale button,
 * and Dispose removes the handlers and the window's Window-menu entry. Settings are saved on
 * closing under a key prefix. LoadSettings needs MtrCtrl and the grid rows, so it can only run
 * after the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The voltmeter window, built like FrmOsc2 and FrmPwr: it owns the grid of OOMtrCtrl, one row
    /// per voltmeter of the device (name, value, min, max, history, colour). The tool bar sets the
    /// history time, auto or full scale of the history, and clears min and max.
    /// </summary>
    public partial class FrmMtr : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuSettings;
        private ToolStripMenuItem mnuOptions;
        private ToolStripMenuItem mnuWindow;
        private ToolStrip tsMain;
        private DataGridView dgv;
        private DataGridViewTextBoxColumn colName, colValue, colMin, colMax, colHistory, colColor;

        /// <summary>
        /// This field is set once in the constructor and set to null in Dispose, which is why the
        /// closing handler checks it.
        /// </summary>
        public OOMtrCtrl MtrCtrl;
        private OOTSCombo cboTime;
        private ToolStripButton btnScale;
        private ToolStripButton btnClear;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        /// <summary>
        /// The delegates are kept in fields so that Dispose can unsubscribe the same instances.
        /// </summary>
        private SimpleEvent pEventUpdate;
        private SimpleEvent pEventStyle;
        private SimpleEvent pEventScale;
        /// <summary>
        /// This is the last state that was not minimized, recorded by FrmMtr_Resize, so a window
        /// that was maximized comes back maximized from the Window menu.
        /// </summary>
        private FormWindowState fWindowState;

        public FrmMtr(string szPre, string szText)
        {
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                mnuWindow.DropDown = OOControl.ctxWindows;
                // Each window adds its own entry to the shared Windows menu, and Dispose removes
                // that entry again.
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                helpHover = Utils.Helper.Add(this, null, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuOptions.Image = Utils.imgList["options"];
                mnuHelp = new MenuHelp(this, helpHover, "mtr");
                menuStrip1.Items.Add(mnuHelp);

                // The controller must exist before the tool bar is built, because the combo box
                // and the scale button read its ArchiveTime, DrawStyle and PlotScale.
                MtrCtrl = new OOMtrCtrl(dgv);

                tsMain.Items.Add(new ToolStripLabel("History:"));
                cboTime = new OOTSCombo(MtrCtrl.ArchiveTime, MtrCtrl.DrawStyle, 80);
                tsMain.Items.Add(cboTime);
                btnScale = new ToolStripButton(MtrCtrl.PlotScale.TextOff, null, OnScaleClick);
                btnScale.DisplayStyle = ToolStripItemDisplayStyle.Text;
                tsMain.Items.Add(btnScale);
                btnClear = new ToolStripButton("Clear", Utils.imgList["delete"], OnClearClick);
                tsMain.Items.Add(btnClear);
                btnClear.ToolTipText = "Clear the minimum and maximum of every voltmeter.";

                pEventUpdate = new SimpleEvent(OnEventUpdate);
                MtrCtrl.EventUpdate += pEventUpdate;
                // A colour change shares the update handler, because the pen colour is read from
                // the Color cell at paint time, so a redraw is all it needs.
                MtrCtrl.EventColor += pEventUpdate;
                pEventStyle = new SimpleEvent(OnEventStyle);
                MtrCtrl.DrawStyle.EventStyle += pEventStyle;
                pEventScale = new SimpleEvent(OnEventScale);
                MtrCtrl.PlotScale.Event += pEventScale;

                // These handlers are called once by hand so the grid and the button match the
                // current style and scale before any event fires.
                OnEventStyle();
                OnEventScale();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.mnuFile = new ToolStripMenuItem();
            this.mnuFileExit = new ToolStripMenuItem();
            this.mnuSettings = new ToolStripMenuItem();
            this.mnuOptions = new ToolStripMenuItem();
            this.mnuWindow = new ToolStripMenuItem();
            this.tsMain = new ToolStrip();
            this.dgv = new DataGridView();
            this.colName = new DataGridViewTextBoxColumn();
            this.colValue = new DataGridViewTextBoxColumn();
            this.colMin = new DataGridViewTextBoxColumn();
            this.colMax = new DataGridViewTextBoxColumn();
            this.colHistory = new DataGridViewTextBoxColumn();
            this.colColor = new DataGridViewTextBoxColumn();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.mnuFile,
            this.mnuSettings,
            this.mnuWindow});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "&File";
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Text = "&Close";
            this.mnuFileExit.Click += new EventHandler(this.mnuFileExit_Click);
            // 
            // mnuSettings
            // 
            this.mnuSettings.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuOptions});
            this.mnuSettings.Name = "mnuSettings";
            this.mnuSettings.Text = "&Settings";
            this.mnuOptions.Name = "mnuOptions";
            this.mnuOptions.ShortcutKeys = Keys.Control | Keys.P;
            this.mnuOptions.Text = "&Options";
            this.mnuOptions.Click += new EventHandler(this.mnuOptions_Click);
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Text = "&Window";
            // 
            // tsMain
            // 
            this.tsMain.GripStyle = ToolStripGripStyle.Hidden;
            this.tsMain.Name = "tsMain";
            // 
            // dgv: the colour page (OOMtrPropColor) reads each row's name from column 0 and its
            // colour from colColor.
            // 
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colValue.HeaderText = "Value";
            this.colValue.Name = "colValue";
            this.colMin.HeaderText = "Min";
            this.colMin.Name = "colMin";
            this.colMax.HeaderText = "Max";
            this.colMax.Name = "colMax";
            this.colHistory.HeaderText = "History";
            this.colHistory.Name = "colHistory";
            this.colHistory.FillWeight = 250F;
            this.colColor.HeaderText = "Color";
            this.colColor.Name = "colColor";
            this.colColor.FillWeight = 30F;
            this.dgv.Columns.AddRange(new DataGridViewColumn[] {
            this.colName,
            this.colValue,
            this.colMin,
            this.colMax,
            this.colHistory,
            this.colColor});
            foreach (DataGridViewColumn col in this.dgv.Columns)
            {
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.ReadOnly = true;
            this.dgv.RowHeadersWidth = 20;
            this.dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv.Dock = DockStyle.Fill;
            this.dgv.Name = "dgv";
            this.dgv.RowTemplate.Height = 40;
            this.dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgv.CellPainting += new DataGridViewCellPaintingEventHandler(this.dgv_CellPainting);
            // 
            // FrmMtr
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(620, 260);
            this.Controls.Add(this.dgv);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmMtr";
            this.FormClosing += new FormClosingEventHandler(this.FrmMtr_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.FrmMtr_FormClosed);
            this.Resize += new EventHandler(this.FrmMtr_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// The History column draws the ring of readings of the row's voltmeter, the newest at the
        /// right, over the device's range (full scale) or the readings' min to max (auto scale).
        /// </summary>
        private void dgv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only History cells of rows backed by a channel are drawn here. Header cells (row
            // -1), other columns and rows beyond rgChannel fall through to the default painting.
            if (e.RowIndex < 0 || e.ColumnIndex != colHistory.Index || e.RowIndex >= MtrCtrl.rgChannel.Count)
            {
                return;
            }
            // After the background is painted, every path sets e.Handled, so the cell's default
            // content is never drawn over the plot.
            e.PaintBackground(e.ClipBounds, false);
            MtrChannel mtr = MtrCtrl.rgChannel[e.RowIndex];
            Rectangle r = e.CellBounds;
            // The plot rectangle is inset by 2 px at each side and 3 px at top and bottom.
            r.Inflate(-2, -3);
            double min = 0, max = 0;
            mtr.Scale(MtrCtrl.PlotScale.Checked, ref min, ref max);
            // A line needs at least two points, and min == max would divide by zero below, so such
            // cells are left blank.
            if (mtr.Valid < 2 || min == max || double.IsNaN(min) || double.IsNaN(max))
            {
                e.Handled = true;
                return;
            }
            PointF[] rgpt = new PointF[mtr.Valid];
            int c = mtr.Data.Length;
            // Ring example: with c = 10, Index = 2 and Valid = 4, k = 0..3 reads slots 9, 0, 1, 2,
            // and the last of these, at Index, is the newest.
            for (int k = 0; k < mtr.Valid; k++)
            {
                // k = 0 is the oldest kept reading.
                double v = mtr.Data[(mtr.Index - (mtr.Valid - 1 - k) + c) % c];
                // v is mapped linearly, with min at the bottom and max at the top, and the next
                // line clamps values outside min..max to the cell's edges.
                double y = r.Bottom - (v - min) / (max - min) * r.Height;
                y = Math.Max(r.Top, Math.Min(r.Bottom, y));
                // The newest point sits at r.Right, and each older one is a fixed step of r.Width
                // / (c - 1) to the left. For example, a width of 90 with c = 10 gives 10 px steps,
                // so a ring holding 4 readings spans only the right 30 px.
                rgpt[k] = new PointF((float)(r.Right - (double)(mtr.Valid - 1 - k) * r.Width / (c - 1)), (float)y);
            }
            // The pen takes the BackColor of the row's Color cell, the same value SaveSettings
            // stores, so recolouring that cell recolours the line.
            using (Pen pen = new Pen(dgv.Rows[e.RowIndex].Cells[colColor.Index].Style.BackColor, (float)MtrCtrl.DrawStyle.LineWidth))
            {
                e.Graphics.DrawLines(pen, rgpt);
            }
            e.Handled = true;
        }

        private void OnEventUpdate()
        {
            // Only the History column is invalidated, because it is the only one painted here.
            dgv.InvalidateColumn(colHistory.Index);
        }

        private void OnEventStyle()
        {
            Font f = MtrCtrl.DrawStyle.Font;
            // A null font leaves the grid's current font unchanged.
            if (f != null)
            {
                dgv.DefaultCellStyle.Font = f;
            }
            dgv.DefaultCellStyle.BackColor = MtrCtrl.DrawBack.Color;
            dgv.DefaultCellStyle.ForeColor = MtrCtrl.DrawText.Color;
            dgv.BackgroundColor = MtrCtrl.DrawBack.Color;
            dgv.GridColor = MtrCtrl.DrawAxis.Color;
            dgv.Invalidate();
        }

        private void OnEventScale()
        {
            btnScale.Text = MtrCtrl.PlotScale.Text;
            btnScale.Checked = MtrCtrl.PlotScale.Checked;
        }

        private void OnScaleClick(object sender, EventArgs e)
        {
            MtrCtrl.PlotScale.Check();
        }

        private void OnClearClick(object sender, EventArgs e)
        {
            MtrCtrl.Clear();
        }

        /// <summary>
        /// The voltmeter's pages of src/OOMtr.cs, one tab each; edits apply at once.
        /// </summary>
        private void mnuOptions_Click(object sender, EventArgs e)
        {
            // Each page object gets the controller. The Colors page also gets the grid, because
            // the channel colours live in its Color cells.
            using (FrmOptions frm = new FrmOptions("Voltmeter - Options", new string[] { "General", "Display", "Colors" },
                new object[] { new OOMtrProp(MtrCtrl), new OOMtrPropDisplay(MtrCtrl), new OOMtrPropColors(MtrCtrl, dgv) }))
                frm.ShowDialog(this);
        }

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // A minimized window returns to the state recorded by FrmMtr_Resize, or to Normal if
            // that state is Minimized.
            if (WindowState == FormWindowState.Minimized)
                WindowState = fWindowState == FormWindowState.Minimized ? FormWindowState.Normal : fWindowState;
            Show();
            Activate();
        }

        private void FrmMtr_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
                fWindowState = WindowState;
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmMtr_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The save is skipped when there is no controller or no settings object.
            if (MtrCtrl != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "mtr");
        }

        private void FrmMtr_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mnuW != null)
                {
                    OOControl.ctxWindows.Items.Remove(mnuW);
                    mnuW = null;
                }
                // The handlers are removed before MtrCtrl.Dispose, so the controller's events no
                // longer call into this form.
                if (MtrCtrl != null)
                {
                    MtrCtrl.EventUpdate -= pEventUpdate;
                    MtrCtrl.EventColor -= pEventUpdate;
                    MtrCtrl.DrawStyle.EventStyle -= pEventStyle;
                    MtrCtrl.PlotScale.Event -= pEventScale;
                    MtrCtrl.Dispose();
                    MtrCtrl = null;
                }
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            Utils.SaveConfigWindow(this, cfg, szKey);
            cfg.Set(szKey + ".acquisition.interval", MtrCtrl.AcqInterval);
            cfg.Set(szKey + ".archivetime", (int)MtrCtrl.ArchiveTime.Value);
            cfg.Set(szKey + ".autoscale", MtrCtrl.PlotScale.Checked);
            cfg.Set(szKey + ".colortheme", (int)MtrCtrl.ColorTheme);
            MtrCtrl.DrawStyle.SaveSettings(cfg);
            MtrCtrl.DrawBack.SaveSettings(cfg);
            MtrCtrl.DrawAxis.SaveSettings(cfg);
            MtrCtrl.DrawText.SaveSettings(cfg);
            // One ARGB integer is stored per row, in row order. LoadSettings applies them back
            // only when the count still matches.
            int[] rgcolor = new int[dgv.Rows.Count];
            for (int i = 0; i < rgcolor.Length; i++)
                rgcolor[i] = dgv.Rows[i].Cells[colColor.Index].Style.BackColor.ToArgb();
            cfg.SetArray(szKey + ".colors", rgcolor);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // The default size is 620 x 300 scaled by Utils.pdpi: at 1.5 it becomes 930 x 450.
            Utils.LoadConfigWindow(this, cfg, szKey, new Size((int)(Utils.pdpi * 620), (int)(Utils.pdpi * 300)));
            MtrCtrl.DrawStyle.LoadSettings(cfg);
            MtrCtrl.DrawBack.LoadSettings(cfg);
            MtrCtrl.DrawAxis.LoadSettings(cfg);
            MtrCtrl.DrawText.LoadSettings(cfg);
            MtrCtrl.ColorTheme = (TColorTheme)cfg.Get(szKey + ".colortheme", 0);
            int[] rgcolor = cfg.GetArrayInt(szKey + ".colors");
            // Stored colours are used only for the Custom theme and only when there is exactly one
            // per row; otherwise the cells keep their current colours.
            if (MtrCtrl.ColorTheme == TColorTheme.Custom && rgcolor != null && rgcolor.Length == dgv.Rows.Count)
            {
                for (int i = 0; i < rgcolor.Length; i++)
                    dgv.Rows[i].Cells[colColor.Index].Style.BackColor = Color.FromArgb(rgcolor[i]);
                // This raises EventColor, which this form handles by redrawing the history lines
                // with the new colours.
                MtrCtrl.DoEventColor();
            }
            MtrCtrl.PlotScale.Checked = cfg.Get(szKey + ".autoscale", false);
            MtrCtrl.ArchiveTime.Value = cfg.Get(szKey + ".archivetime", 60);
            MtrCtrl.AcqInterval = cfg.Get(szKey + ".acquisition.interval", 1000);
            // Raising the style event last makes OnEventStyle apply the loaded font and colours in
            // one pass.
            MtrCtrl.DrawStyle.DoEventStyle();
        }

        public void SaveSettings(AppSettings cfg)
        {
            // These overloads use the fixed "mtr" prefix, the same one FrmMtr_FormClosing saves
            // under.
            SaveSettings(cfg, "mtr");
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "mtr");
        }
    }
}
