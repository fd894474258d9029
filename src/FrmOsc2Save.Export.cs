/*
 * Builds the export dialog for one chosen view: its data goes to a CSV or tab-delimited table, its
 * picture to a PNG, JPEG, BMP or GIF file, or either one to the clipboard. Select rebuilds the
 * list of open views, keeping rgDock and cboData in step. DoUpdate then takes a text table and a
 * bitmap from the chosen view, fills the grid preview, and calls DoFile to fix the file name's
 * extension. When the dialog closes with OK, FormClosing writes the file and stores the choices in
 * cfgLast; any failure keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The export dialog: the source is one of the open views; its data goes to a text table, its
    /// picture to an image file, or either to the clipboard.
    /// </summary>
    public partial class FrmOsc2Save
    {
        /// <summary>
        /// Runs parallel to cboData.Items: entry i in the combo box is dock i here, which is how
        /// DoUpdate maps the selected index back to a view.
        /// </summary>
        private List<OODock> rgDock = new List<OODock>();
        /// <summary>
        /// Set while Select rebuilds both lists, so DoUpdate does nothing for selection changes
        /// made during the rebuild.
        /// </summary>
        private bool fmychange;

        public FrmOsc2Save(FrmOsc2Views Views, Form frmMain, OOMagMags MagMags)
        {
            // If anything throws before fSuccess is set, the finally block disposes the half-built
            // form and the exception still reaches the caller.
            bool fSuccess = false;
            try
            {
                this.Views = Views;
                this.frmMain = frmMain;
                this.MagMags = MagMags;
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                this.cboTypeData.Items.AddRange(new object[] {
                    "Comma Separated Values (*.csv)",
                    "Tab Delimited Values (*.txt)"});
                this.cboTypeImage.Items.AddRange(new object[] {
                    "Portable Network Graphics (*.png)",
                    "JPEG (*.jpg)",
                    "Bitmap (*.bmp)",
                    "GIF (*.gif)"});
                // Stored indexes are clamped to the combo boxes' ranges, so a stale value cannot
                // throw: a saved 5 for the data type becomes 1 and a saved -2 becomes 0.
                this.cboTypeData.SelectedIndex = Math.Min(1, Math.Max(0, Utils.cfgLast.Get("osc.export.type.data", 0)));
                this.cboTypeImage.SelectedIndex = Math.Min(3, Math.Max(0, Utils.cfgLast.Get("osc.export.type.image", 0)));
                this.cboDigitalAnalog.SelectedIndex = 0;
                // Loads the folder history into cboDir, passing the Documents folder path as the
                // default.
                Utils.cfgLast.Get("osc.export.dir", this.cboDir, 1, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
                this.chkHeader.Checked = Utils.cfgLast.Get("osc.export.header", true);
                this.chkComments.Checked = Utils.cfgLast.Get("osc.export.comments", true);
                this.chkFrequency.Checked = Utils.cfgLast.Get("osc.export.label", true);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        /// <summary>
        /// Lists the open views and selects the one named sz (by name or title).
        /// </summary>
        public void Select(string sz)
        {
            this.fmychange = true;
            this.rgDock.Clear();
            this.cboData.Items.Clear();
            for (int i = 0; this.MagMags != null && i < this.MagMags.Count; i++)
            {
                OOMagMag m = this.MagMags[i];
                if (m == null) continue;
                // Views of the window named "Main" get no prefix; a window named "B" gives entries
                // such as "B - " followed by the view's title.
                string pre = m.Name == "Main" ? "" : m.Name + " - ";
                // Views are listed in this order: the time view first, then the fixed set in array
                // order, then each XY view. Null entries are skipped.
                AddDock(pre, m.dockTime);
                OOMag[] rg = { m.magZoom, m.magFft, m.magHist, m.magPers, m.magMeasure, m.magData, m.magCursor, m.magDigEvents, m.magCurrent, m.magAudio, m.magNotes };
                for (int j = 0; j < rg.Length; j++)
                    if (rg[j] != null) AddDock(pre, rg[j].ucDock);
                if (m.magXYs != null)
                    for (int j = 0; j < m.magXYs.Count; j++)
                        AddDock(pre, m.magXYs[j].ucDock);
            }
            // When no dock's Name or Title equals sz, the first entry (index 0) is selected.
            int idx = 0;
            for (int i = 0; i < this.rgDock.Count; i++)
                if (this.rgDock[i].Name == sz || this.rgDock[i].Title == sz) { idx = i; break; }
            // Cleared before the selection is set, because DoUpdate returns at once while the flag
            // is on.
            this.fmychange = false;
            if (this.cboData.Items.Count > 0)
            {
                // DoUpdate is called directly when the index already equals idx or the list is
                // empty (in which case it clears the preview); otherwise only the new index is
                // assigned.
                if (this.cboData.SelectedIndex == idx) DoUpdate();
                else this.cboData.SelectedIndex = idx;
            }
            else
                DoUpdate();
        }

        void AddDock(string pre, OODock dock)
        {
            // Null and disposed docks are left out of both lists, so the two lists always have the
            // same length.
            if (dock == null || dock.IsDisposed) return;
            this.rgDock.Add(dock);
            // The entry shows the Title when it is not empty and the Name otherwise.
            this.cboData.Items.Add(pre + (string.IsNullOrEmpty(dock.Title) ? dock.Name : dock.Title));
        }

        /// <summary>
        /// Takes the data and the picture of the selected view.
        /// </summary>
        private void DoUpdate()
        {
            // Ignored while Select is rebuilding the lists.
            if (this.fmychange) return;
            int idx = this.cboData.SelectedIndex;
            // An index out of range, such as -1 when nothing is selected, leaves no source; the
            // preview is then cleared.
            this.dock = (idx >= 0 && idx < this.rgDock.Count) ? this.rgDock[idx] : null;
            if (this.data != null) { this.data.Dispose(); this.data = null; }
            // pic.Image is detached before the old bitmap is disposed, so the picture box never
            // holds a disposed image.
            if (this.bmp != null) { this.pic.Image = null; this.bmp.Dispose(); this.bmp = null; }
            if (this.dock != null)
            {
                this.data = this.dock.ToText(CultureInfo.InvariantCulture);
                // A Bitmap needs a positive size, so a collapsed 0×0 view is captured as a 1×1
                // picture.
                int w = Math.Max(1, this.dock.Width), h = Math.Max(1, this.dock.Height);
                this.bmp = new Bitmap(w, h);
                this.dock.DrawToBitmap(this.bmp, new Rectangle(0, 0, w, h));
            }
            this.pic.Image = this.bmp;
            this.txtImageWidth.Text = this.bmp != null ? this.bmp.Width.ToString() : "";
            this.txtImageHeight.Text = this.bmp != null ? this.bmp.Height.ToString() : "";

            // the data preview
            bool fData = this.data != null;
            // The comments and grid panel shows only when there is data; label7 takes its place
            // otherwise.
            this.splComments.Visible = fData;
            this.label7.Visible = !fData;
            this.dgv.Rows.Clear();
            this.dgv.Columns.Clear();
            if (fData)
            {
                // When FirstColumn is 1, the label column gets no grid column; the data's columns
                // start at the second one.
                int c0 = FirstColumn;
                for (int c = c0; c < this.data.Columns; c++)
                {
                    DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                    col.HeaderText = this.chkHeader.Checked ? this.data.Header[c, 0] : "";
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                    this.dgv.Columns.Add(col);
                }
                // No cell values are written here; dgv_CellValueNeeded formats them from data when
                // they are needed.
                this.dgv.RowCount = this.data.Datas;
                this.txtComments.Text = this.data.Comment;
                this.splComments.Panel1Collapsed = !this.chkComments.Checked;
            }
            DoFile();
        }

        /// <summary>
        /// Is 1 only when the data has a label column (HasLabel nonzero) and chkFrequency is
        /// unchecked. The grid's columns, headers and cells are all shifted by this value.
        /// </summary>
        int FirstColumn
        {
            get { return (this.data != null && this.data.HasLabel != 0 && !this.chkFrequency.Checked) ? 1 : 0; }
        }

        /// <summary>
        /// The file name follows the source and the chosen type.
        /// </summary>
        private void DoFile()
        {
            string szExt;
            // Tab 0 is the data export; any other tab exports the image.
            if (this.tab.SelectedIndex == 0)
                szExt = this.cboTypeData.SelectedIndex == 1 ? ".txt" : ".csv";
            else
                switch (this.cboTypeImage.SelectedIndex)
                {
                    case 1: szExt = ".jpg"; break;
                    case 2: szExt = ".bmp"; break;
                    case 3: szExt = ".gif"; break;
                    default: szExt = ".png"; break;
                }
            string sz = this.cboFile.Text;
            // A default name is built only when the box is empty; a name the user typed keeps its
            // stem and only its extension is replaced.
            if (string.IsNullOrEmpty(sz))
            {
                // For a dock named "A B#1" this gives "scope_A B#1", which becomes "scope_A_B_1"
                // after the replacements below.
                sz = "scope";
                if (this.dock != null)
                    sz += "_" + (string.IsNullOrEmpty(this.dock.Name) ? "view" : this.dock.Name);
                foreach (char ch in Path.GetInvalidFileNameChars())
                    sz = sz.Replace(ch, '_');
                sz = sz.Replace(' ', '_').Replace('#', '_');
            }
            // GetFileNameWithoutExtension drops the old extension and any folder part: "trace.csv"
            // becomes "trace.png" when PNG is chosen.
            this.cboFile.Text = Path.GetFileNameWithoutExtension(sz) + szExt;
        }

        private string DataText()
        {
            if (this.data == null) return null;
            // The separator follows the same index as DoFile's extension: index 1 is a tab (.txt),
            // anything else is a comma (.csv).
            string sep = this.cboTypeData.SelectedIndex == 1 ? "\t" : ",";
            return OOOsc2Save.HeaderDataText(this.data, this.chkHeader.Checked, this.chkComments.Checked,
                this.chkFrequency.Checked, sep, CultureInfo.InvariantCulture);
        }

        private void Copy()
        {
            if (this.tab.SelectedIndex == 0)
            {
                string sz = DataText();
                // Nothing is placed on the clipboard when there is no data or the text is empty.
                if (!string.IsNullOrEmpty(sz)) Clipboard.SetText(sz);
            }
            else if (this.bmp != null)
                Clipboard.SetImage(this.bmp);
        }

        /// <summary>
        /// Save writes the file when the dialog closes; a failure keeps it open.
        /// </summary>
        private void FrmOsc2Save_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close writes anything; any other close goes through untouched.
            if (this.DialogResult != DialogResult.OK)
                return;
            string szFile;
            try
            {
                // Path.Combine throws ArgumentException for invalid path characters; the dialog
                // then stays open so the name can be corrected.
                szFile = Path.Combine(this.cboDir.Text, this.cboFile.Text);
            }
            catch (ArgumentException)
            {
                Utils.ShowWarning(this, "The file name is not valid.");
                e.Cancel = true;
                return;
            }
            // Declining the replace prompt cancels the close, leaving the dialog open so another
            // name can be chosen.
            if (File.Exists(szFile) && MessageBox.Show(this, szFile + " already exists." + Environment.NewLine + "Do you want to replace it?",
                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            try
            {
                if (this.tab.SelectedIndex == 0)
                {
                    string sz = DataText();
                    if (sz == null)
                    {
                        Utils.ShowWarning(this, "The selected source has no data.");
                        e.Cancel = true;
                        return;
                    }
                    // File.WriteAllText writes UTF-8 without a byte order mark.
                    File.WriteAllText(szFile, sz);
                }
                else if (this.bmp != null)
                {
                    ImageFormat f;
                    // Maps the index to the same format as DoFile's extensions, so the file's
                    // contents match its extension.
                    switch (this.cboTypeImage.SelectedIndex)
                    {
                        case 1: f = ImageFormat.Jpeg; break;
                        case 2: f = ImageFormat.Bmp; break;
                        case 3: f = ImageFormat.Gif; break;
                        default: f = ImageFormat.Png; break;
                    }
                    this.bmp.Save(szFile, f);
                }
            }
            catch (Exception ex)
            {
                // Any failure while writing is reported and cancels the close; the settings below
                // are not saved.
                Utils.ShowWarning(this, "Failed to save " + szFile + Environment.NewLine + ex.Message);
                e.Cancel = true;
                return;
            }
            // The folder goes first in the history list.
            string szDir = this.cboDir.Text;
            // Removes the folder first so it appears only once, at the top.
            if (this.cboDir.Items.Contains(szDir)) this.cboDir.Items.Remove(szDir);
            this.cboDir.Items.Insert(0, szDir);
            this.cboDir.Text = szDir;
            Utils.cfgLast.Set("osc.export.dir", this.cboDir, 10);
            // These are stored only after a successful write, so a failed or cancelled export
            // leaves the saved choices unchanged.
            Utils.cfgLast.Set("osc.export.type.data", this.cboTypeData.SelectedIndex);
            Utils.cfgLast.Set("osc.export.type.image", this.cboTypeImage.SelectedIndex);
            Utils.cfgLast.Set("osc.export.header", this.chkHeader.Checked);
            Utils.cfgLast.Set("osc.export.comments", this.chkComments.Checked);
            Utils.cfgLast.Set("osc.export.label", this.chkFrequency.Checked);
        }

        private void chkFrequency_CheckedChanged(object sender, EventArgs e)
        {
            // The header and label options change the grid's columns, so the whole preview is
            // rebuilt.
            DoUpdate();
        }

        private void chkComments_CheckedChanged(object sender, EventArgs e)
        {
            // Only collapses or shows the comments panel; nothing else in the preview depends on
            // this option.
            this.splComments.Panel1Collapsed = !this.chkComments.Checked;
        }

        private void chkHeader_CheckedChanged(object sender, EventArgs e)
        {
            DoUpdate();
        }

        private void dgv_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (this.data == null) return;
            // Shifts the grid column by FirstColumn: with the label column hidden, grid column 0
            // reads data column 1.
            int c = e.ColumnIndex + FirstColumn;
            if (c < this.data.Columns && e.RowIndex < this.data.Datas)
                e.Value = this.data.Data[c, e.RowIndex].ToString("G10", CultureInfo.InvariantCulture);
        }
    }
}
