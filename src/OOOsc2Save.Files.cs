/*
 * Reads and writes the oscilloscope window's state. Settings are stored under one key in an
 * AppSettings store, in the same order for save and load: window, menu flags, Model, MagMags, then
 * Views. A project is that same settings tree written under "osc" into a file of its own. Sample
 * data goes out as text through HeaderDataText. The file dialogs and the export and record windows
 * are created on first use and kept until ReleaseDialogs. Last-used folders are kept in
 * Utils.cfgLast.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Files of the oscilloscope window: the project (every setting and the acquisitions, in one
    /// packed file), the acquisition data as text, the export dialog, the recorder, and the
    /// window's own settings under the "osc" key.
    /// </summary>
    public partial class OOOsc2Save
    {
        public const string szPrjFilter = "Oscilloscope Project (*.oscprj)|*.oscprj|All files (*.*)|*.*";
        /// <summary>
        /// DoSave chooses the separator from the chosen filter: index 2 writes tabs and any other
        /// index writes commas.
        /// </summary>
        public const string szDataFilter = "Comma Separated Values (*.csv)|*.csv|Tab Delimited Values (*.txt)|*.txt";

        /* ---------------------------------------------------------------- */
        // settings
        /* ---------------------------------------------------------------- */

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            Utils.frmLoader.AddLog("Oscilloscope: settings");
            Utils.SaveConfigWindow(frmMain, cfg, szKey);
            // Keys are szKey plus a suffix, for example "osc.view.tool.advanced". LoadSettings
            // reads the same keys, so the two lists must stay alike.
            cfg.Set(szKey + ".view.tool.advanced", mnuToolAdvanced.Checked);
            cfg.Set(szKey + ".view.tool.view", mnuToolView.Checked);
            cfg.Set(szKey + ".view.tool.channels", mnuToolChannels.Checked);
            cfg.Set(szKey + ".view.status", mnuViewStatus.Checked);
            // mnuHelpTips may be absent. On load, a missing key keeps its current check state.
            if (mnuHelpTips != null)
                cfg.Set(szKey + ".view.helptips", mnuHelpTips.Checked);
            // The model stops the capture first, so the stored data matches the stored settings.
            Model.SaveSettings(cfg, szKey);
            Utils.frmLoader.AddLog("  views: ");
            MagMags.SaveSettings(cfg, szKey);
            if (Views != null)
                Views.SaveSettings(cfg, szKey);
            Utils.frmLoader.AddLog(Environment.NewLine);
        }

        /// <summary>
        /// The location and the views load from the store the load options pick, so a part
        /// switched off keeps its current state.
        /// </summary>
        public void LoadSettings(AppSettings cfg, string szKey)
        {
            AppSettings cfgLoc = Utils.WhichSettings(cfg, "osc.load.location", true);
            AppSettings cfgView = Utils.WhichSettings(cfg, "osc.load.view", true);
            Utils.frmLoader.AddLog("Oscilloscope: settings");
            // The default size is 800×600 scaled by Utils.pdpi, so a pdpi of 1.5 gives 1200×900.
            Utils.LoadConfigWindow(frmMain, cfgLoc, szKey, new System.Drawing.Size((int)(Utils.pdpi * 800), (int)(Utils.pdpi * 600)));
            // A missing key defaults to true, so the toolbars and the status bar show.
            mnuToolAdvanced.Checked = cfgView.Get(szKey + ".view.tool.advanced", true);
            mnuToolView.Checked = cfgView.Get(szKey + ".view.tool.view", true);
            mnuToolChannels.Checked = cfgView.Get(szKey + ".view.tool.channels", true);
            mnuViewStatus.Checked = cfgView.Get(szKey + ".view.status", true);
            if (mnuHelpTips != null)
                mnuHelpTips.Checked = cfgView.Get(szKey + ".view.helptips", mnuHelpTips.Checked);
            // Model and Views read from cfg itself. MagMags gets the view store and the location
            // store.
            Model.LoadSettings(cfg, szKey);
            Utils.frmLoader.AddLog(", views");
            MagMags.LoadSettings(cfgView, szKey, cfgLoc);
            if (Views != null)
                Views.LoadSettings(cfg, szKey);
            Utils.frmLoader.AddLog(Environment.NewLine);
        }

        /* ---------------------------------------------------------------- */
        // project
        /* ---------------------------------------------------------------- */

        public void DoSaveProject()
        {
            // The dialog is kept after first use, so its folder and filter carry over between
            // calls until ReleaseDialogs disposes it.
            if (frmSavePrj == null)
            {
                frmSavePrj = new SaveFileDialog();
                frmSavePrj.Filter = szPrjFilter;
                frmSavePrj.DefaultExt = "oscprj";
                // With the overwrite prompt off, frmSavePrj_FileOk is hooked to FileOk, where its
                // CancelEventArgs can refuse the chosen name.
                frmSavePrj.OverwritePrompt = false;
                frmSavePrj.FileOk += new CancelEventHandler(frmSavePrj_FileOk);
                frmSavePrj.InitialDirectory = Utils.cfgLast.Get("osc.project.dir", "");
            }
            if (frmSavePrj.ShowDialog(frmMain) != DialogResult.OK)
                return;
            // The folder is remembered only after the user confirms.
            Utils.cfgLast.Set("osc.project.dir", Path.GetDirectoryName(frmSavePrj.FileName));
            SaveProject(frmSavePrj.FileName);
        }

        /// <summary>
        /// Writes every setting, the pages and the acquisition into a new project file.
        /// </summary>
        public bool SaveProject(string szFile)
        {
            bool fSuccess = false;
            AppSettings cfg = new AppSettings(null);
            try
            {
                // A failed Open throws, so it reaches the same warning as any other save error.
                if (!cfg.Open(szFile, true))
                    throw new IOException("Cannot create " + szFile);
                cfg.SaveData = 2;
                Cursor.Current = Cursors.WaitCursor;
                SaveSettings(cfg, "osc");
                // fSuccess becomes true only if Save reports success, so any exception leaves
                // false as the result.
                fSuccess = cfg.Save();
            }
            catch (Exception ex)
            {
                Utils.ShowWarning(frmMain, "Failed to save the project." + Environment.NewLine + ex.Message);
            }
            finally
            {
                // The store is closed and the cursor reset whether the save succeeded or failed.
                cfg.Close();
                Cursor.Current = Cursors.Default;
            }
            return fSuccess;
        }

        /// <summary>
        /// Opens a project; with no file given the user picks one.
        /// </summary>
        public void DoOpen(string szFile)
        {
            if (szFile == null)
            {
                if (frmOpen == null)
                {
                    frmOpen = new OpenFileDialog();
                    frmOpen.Filter = szPrjFilter;
                    frmOpen.InitialDirectory = Utils.cfgLast.Get("osc.project.dir", "");
                }
                if (frmOpen.ShowDialog(frmMain) != DialogResult.OK)
                    return;
                szFile = frmOpen.FileName;
                Utils.cfgLast.Set("osc.project.dir", Path.GetDirectoryName(szFile));
            }
            AppSettings cfg = new AppSettings(null);
            try
            {
                // If the file cannot be opened, the method returns after the warning, and finally
                // still closes the store.
                if (!cfg.Open(szFile, false))
                {
                    Utils.ShowWarning(frmMain, "Failed to open the project:" + Environment.NewLine + szFile);
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                // The model is stopped before any setting is loaded.
                Model.Stop();
                LoadSettings(cfg, "osc");
            }
            finally
            {
                cfg.Close();
                Cursor.Current = Cursors.Default;
            }
        }

        /* ---------------------------------------------------------------- */
        // data
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Saves the whole acquisition (every sample of the enabled channels) as a text table.
        /// </summary>
        public void DoSave()
        {
            // The full view of the first view mode covers the whole acquisition. Invariant culture
            // keeps '.' as the decimal mark, so numbers never clash with the comma separator.
            OOHeaderData hd = OOPlot.ViewData(Model.rgView[0].ViewFull, CultureInfo.InvariantCulture);
            // The empty check comes before the dialog, so the user is not asked for a file name
            // needlessly.
            if (hd == null)
            {
                Utils.ShowWarning(frmMain, "There is no acquisition data to save.");
                return;
            }
            if (frmSave == null)
            {
                frmSave = new SaveFileDialog();
                frmSave.Filter = szDataFilter;
                frmSave.DefaultExt = "csv";
                frmSave.OverwritePrompt = false;
                frmSave.FileOk += new CancelEventHandler(frmSave_FileOk);
                frmSave.InitialDirectory = Utils.cfgLast.Get("osc.data.dir", "");
            }
            if (frmSave.ShowDialog(frmMain) != DialogResult.OK)
                return;
            Utils.cfgLast.Set("osc.data.dir", Path.GetDirectoryName(frmSave.FileName));
            // FilterIndex counts from 1, so 2 is the tab-delimited entry.
            string sep = frmSave.FilterIndex == 2 ? "\t" : ",";
            try
            {
                // WriteAllText replaces any existing file. Header, comments and label column are
                // all written.
                File.WriteAllText(frmSave.FileName, HeaderDataText(hd, true, true, true, sep, CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                Utils.ShowWarning(frmMain, "Failed to save the data." + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The samples of a view as tab separated text, for the clipboard.
        /// </summary>
        public string DataText(OOScopeViewMode vm)
        {
            // The current culture formats the numbers the way local applications expect when the
            // text is pasted. Comment lines are left out.
            OOHeaderData hd = OOPlot.ViewData(vm, CultureInfo.CurrentCulture);
            if (hd == null)
                return null;
            return HeaderDataText(hd, true, false, true, "\t", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Writes a table: comment lines (#name, value), the header row, then one row per sample.
        /// fLabel keeps the first (time or frequency) column.
        /// </summary>
        public static string HeaderDataText(OOHeaderData hd, bool fHeader, bool fComments, bool fLabel, string sep, CultureInfo ci)
        {
            StringBuilder sb = new StringBuilder();
            // The first column is skipped only when fLabel is false and hd has a label. For
            // example, fLabel false with HasLabel 1 gives c0 = 1.
            int c0 = (fLabel || hd.HasLabel == 0) ? 0 : 1;
            if (fComments)
            {
                foreach (var kv in hd.Comments)
                    sb.Append("#" + kv.Key + sep + kv.Value + Environment.NewLine);
            }
            if (fHeader)
            {
                for (int c = c0; c < hd.Columns; c++)
                {
                    if (c > c0) sb.Append(sep);
                    // Only the first header row, Header[c, 0], is written.
                    sb.Append(hd.Header[c, 0]);
                }
                sb.Append(Environment.NewLine);
            }
            for (int r = 0; r < hd.Datas; r++)
            {
                for (int c = c0; c < hd.Columns; c++)
                {
                    if (c > c0) sb.Append(sep);
                    // Data is indexed by column first. G10 keeps up to ten significant digits, so
                    // 3.14159265358979 is written as 3.141592654.
                    sb.Append(hd.Data[c, r].ToString("G10", ci));
                }
                sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        /* ---------------------------------------------------------------- */
        // export and record
        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Opens the export dialog on the named view. The dialog opens from a timer tick, after
        /// the menu that asked for it has closed.
        /// </summary>
        public void DoExport(string sz)
        {
            // The view name waits in szfExport until the timer fires.
            szfExport = sz;
            tmrExport.Interval = 10;
            tmrExport.Start();
        }

        void DoExportTmr(object o, EventArgs e)
        {
            // The timer is stopped first so it fires only once, because the modal dialog below
            // keeps the handler busy.
            tmrExport.Stop();
            // The dialog is reused unless it was disposed, and it is built again in that case.
            if (frmExport == null || frmExport.IsDisposed)
                frmExport = new FrmOsc2Save(Views, frmMain, MagMags);
            // The requested view is selected before the dialog shows.
            frmExport.Select(szfExport);
            frmExport.ShowDialog(frmMain);
        }

        public void DoRecord()
        {
            if (frmRecord == null || frmRecord.IsDisposed)
                frmRecord = new FrmOsc2Record(Model, frmMain);
            // The recorder is modeless. Activate brings an open window to the front.
            frmRecord.Show(frmMain);
            frmRecord.Activate();
        }

        void ReleaseDialogs()
        {
            if (tmrExport != null)
            {
                // The timer is stopped before it is disposed, so no pending tick can open the
                // export dialog after release.
                tmrExport.Stop();
                tmrExport.Dispose();
                tmrExport = null;
            }
            if (frmExport != null) { frmExport.Dispose(); frmExport = null; }
            if (frmRecord != null) { frmRecord.Dispose(); frmRecord = null; }
            if (frmOpen != null) { frmOpen.Dispose(); frmOpen = null; }
            if (frmSave != null) { frmSave.Dispose(); frmSave = null; }
            if (frmSavePrj != null) { frmSavePrj.Dispose(); frmSavePrj = null; }
            // Once the references are cleared, these methods need a fresh setup before they can be
            // used again.
            Model = null;
            MagMags = null;
            Views = null;
            frmMain = null;
        }
    }
}
