/*
 * Hosts script documents in tabs, each a rich text editor whose lines are copied into its OOBatDoc
 * on every user edit, and drives the OOBatCtrl model from the tool bar, function keys and
 * immediate command line. The model answers through five events (log, state, debug break, build
 * and style) that the constructor subscribes and Dispose removes; the state decides which commands
 * are enabled, and a break selects the halted line. Settings round-trip through AppSettings, where
 * the form adds each document's text as UTF-8 bytes with their length. While fMyChange is set,
 * edits made by the form are not taken as the user's.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The script window, built like FrmOsc2 and FrmAwg: it owns the model OOBatCtrl, whose
    /// context holds the instruments in their script form. One tab per document (OOBatDoc) with
    /// its editor; the log and the immediate command line below, with the variables and
    /// functions of the last build. The tool bar builds, runs, stops and steps the selected
    /// document; F9 sets a breakpoint on the caret's line. The Instruments menu shows the
    /// command tree (UCBatMnu); a click writes the name at the caret.
    /// </summary>
    public partial class FrmBat : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileNew;
        private ToolStripMenuItem mnuFileOpen;
        private ToolStripMenuItem mnuFileSave;
        private ToolStripMenuItem mnuFileRename;
        private ToolStripMenuItem mnuFileOptions;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuInstruments;
        private ToolStripMenuItem mnuWindow;
        private ToolStrip tsMain;
        private ToolStripButton btnRun;
        private ToolStripButton btnStop;
        private ToolStripButton btnBuild;
        private ToolStripButton btnStepOver;
        private ToolStripButton btnStepInto;
        private ToolStripButton btnBreakAll;
        private ToolStripButton btnBreak;
        private StatusStrip stsStrip;
        private ToolStripStatusLabel lblSts;
        private SplitContainer splMain;
        private TabControl tabDocs;
        private TabControl tabOut;
        private TextBox txtLog;
        private TextBox txtCmd;
        private ListBox lstVars;

        /// <summary>
        /// Created in the constructor and set to null in Dispose.
        /// </summary>
        public OOBatCtrl Bat;
        private OOTSCombo cboRunMode;
        private ToolStripMenuItem mnu;
        private ToolStripMenuItem mnuW;
        private MenuHelp mnuHelp;
        private HelpHover helpHover;
        /// <summary>
        /// The handlers are kept in fields so Dispose removes the same delegate instances it added.
        /// </summary>
        private SimpleEventIntString pEventLog;
        private SimpleEvent pEventState;
        private SimpleEvent pEventDebug;
        private SimpleEvent pEventBuild;
        private SimpleEvent pEventStyle;
        /// <summary>
        /// True while the form itself changes text colour, selection or tabs, so TextChanged and
        /// SelectedIndexChanged ignore those changes.
        /// </summary>
        private bool fMyChange;

        public FrmBat(string szPre, string szText)
        {
            bool fSuccess = false;
            try
            {
                this.Text = szPre + szText;
                this.InitializeComponent();

                // The Window menu shares the drop-down of all windows; this window adds its own
                // entry and removes it in Dispose.
                mnuWindow.DropDown = OOControl.ctxWindows;
                mnuW = new ToolStripMenuItem(szText);
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Main Window", null, OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                Stick.Add(this);

                // frmHelp points to this form only while the constructor registers its help, and
                // is reset to null near the end.
                helpHover = Utils.Helper.Add(this, this.lblSts, null);
                Icon = Utils.imgList.DigiIcon;
                mnuFileExit.Image = Utils.imgList["delete"];
                mnuFileNew.Image = Utils.imgList["new"];
                mnuFileOpen.Image = Utils.imgList["open"];
                mnuFileSave.Image = Utils.imgList["save"];
                mnuFileOptions.Image = Utils.imgList["options"];
                btnRun.Image = Utils.imgList["run16"];
                btnStop.Image = Utils.imgList["stop16"];
                btnStepOver.Image = Utils.imgList["stepover"];
                btnStepInto.Image = Utils.imgList["stepinto"];
                mnuHelp = new MenuHelp(this, helpHover, "script");
                menuStrip1.Items.Add(mnuHelp);
                Utils.Helper.frmHelp = this;

                // The model is created before the run mode combo, the menu tree and the event
                // hookups, since all of them read Bat.ctx.
                Bat = new OOBatCtrl();

                cboRunMode = new OOTSCombo(Bat.ctx.RunMode, null, 80);
                // Inserted just before the Breakpoint button, after the second separator.
                tsMain.Items.Insert(tsMain.Items.IndexOf(btnBreak), cboRunMode);
                Utils.Helper.Add(cboRunMode, "Debug stops at the breakpoints, Release runs through them.");
                Utils.Helper.Add(btnBreak, "Set or clear a breakpoint on the caret's line (F9).");

                // the instruments' command tree
                for (int i = 0; i < Bat.ctx.batTop.BCount; i++)
                    mnuInstruments.DropDownItems.Add(NewMnu(Bat.ctx.batTop.get_B(i), Bat.ctx.batTop.get_B(i).Alias0));

                pEventLog = new SimpleEventIntString(OnEventLog);
                Bat.ctx.wrk.EventLog += pEventLog;
                pEventState = new SimpleEvent(OnEventState);
                Bat.ctx.State.Event += pEventState;
                pEventDebug = new SimpleEvent(OnEventDebug);
                Bat.ctx.wrk.EventDebug += pEventDebug;
                pEventBuild = new SimpleEvent(OnEventBuild);
                Bat.ctx.wrk.EventBuild += pEventBuild;
                pEventStyle = new SimpleEvent(OnEventStyle);
                Bat.ctx.EventStyle += pEventStyle;

                // Loading builds the tabs after the handlers are attached; OnEventState then sets
                // the first button state.
                LoadSettings(Utils.cfgLast, "bat");
                OnEventState();
                Utils.Helper.frmHelp = null;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    // On failure the form's own resources are released before the exception leaves
                    // the constructor.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Builds the controls by hand in designer style; the Log and Variables pages are local and
        /// owned by tabOut, and splMain is added first so the strips docked later take the edges.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRename = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuInstruments = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnRun = new System.Windows.Forms.ToolStripButton();
            this.btnStop = new System.Windows.Forms.ToolStripButton();
            this.btnBuild = new System.Windows.Forms.ToolStripButton();
            this.btnStepOver = new System.Windows.Forms.ToolStripButton();
            this.btnStepInto = new System.Windows.Forms.ToolStripButton();
            this.btnBreakAll = new System.Windows.Forms.ToolStripButton();
            this.btnBreak = new System.Windows.Forms.ToolStripButton();
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.lblSts = new System.Windows.Forms.ToolStripStatusLabel();
            this.splMain = new System.Windows.Forms.SplitContainer();
            this.tabDocs = new System.Windows.Forms.TabControl();
            this.tabOut = new System.Windows.Forms.TabControl();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.txtCmd = new System.Windows.Forms.TextBox();
            this.lstVars = new System.Windows.Forms.ListBox();
            TabPage tpLog = new TabPage("Log");
            TabPage tpVars = new TabPage("Variables");
            this.menuStrip1.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.stsStrip.SuspendLayout();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.Panel2.SuspendLayout();
            this.splMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuInstruments,
            this.mnuWindow});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(800, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileNew,
            this.mnuFileOpen,
            this.mnuFileSave,
            this.mnuFileRename,
            this.mnuFileOptions,
            new ToolStripSeparator(),
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "&File";
            this.mnuFileNew.Name = "mnuFileNew";
            this.mnuFileNew.Text = "&New Script";
            this.mnuFileNew.Click += new System.EventHandler(this.mnuFileNew_Click);
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Text = "&Open Script...";
            this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.Text = "&Save Script As...";
            this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
            this.mnuFileRename.Name = "mnuFileRename";
            this.mnuFileRename.Text = "&Rename Script...";
            this.mnuFileRename.Click += new System.EventHandler(this.mnuFileRename_Click);
            this.mnuFileOptions.Name = "mnuFileOptions";
            this.mnuFileOptions.Text = "&Options...";
            this.mnuFileOptions.Click += new System.EventHandler(this.mnuFileOptions_Click);
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Text = "&Close";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuInstruments
            // 
            this.mnuInstruments.Name = "mnuInstruments";
            this.mnuInstruments.Text = "&Instruments";
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "Window";
            this.mnuWindow.Text = "&Window";
            // 
            // tsMain
            // 
            this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRun,
            this.btnStop,
            this.btnBuild,
            new ToolStripSeparator(),
            this.btnStepOver,
            this.btnStepInto,
            this.btnBreakAll,
            new ToolStripSeparator(),
            this.btnBreak});
            this.tsMain.Location = new System.Drawing.Point(0, 24);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(800, 25);
            this.tsMain.TabIndex = 1;
            this.btnRun.Name = "btnRun";
            this.btnRun.Text = "Run";
            this.btnRun.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            this.btnStop.Name = "btnStop";
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            this.btnBuild.Name = "btnBuild";
            this.btnBuild.Text = "Build";
            this.btnBuild.Click += new System.EventHandler(this.btnBuild_Click);
            this.btnStepOver.Name = "btnStepOver";
            this.btnStepOver.Text = "Step Over";
            this.btnStepOver.Click += new System.EventHandler(this.btnStepOver_Click);
            this.btnStepInto.Name = "btnStepInto";
            this.btnStepInto.Text = "Step Into";
            this.btnStepInto.Click += new System.EventHandler(this.btnStepInto_Click);
            this.btnBreakAll.Name = "btnBreakAll";
            this.btnBreakAll.Text = "Break All";
            this.btnBreakAll.CheckOnClick = true;
            this.btnBreakAll.CheckedChanged += new System.EventHandler(this.btnBreakAll_CheckedChanged);
            this.btnBreak.Name = "btnBreak";
            this.btnBreak.Text = "Breakpoint";
            this.btnBreak.Click += new System.EventHandler(this.btnBreak_Click);
            // 
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSts});
            this.stsStrip.Location = new System.Drawing.Point(0, 578);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(800, 22);
            this.stsStrip.TabIndex = 3;
            this.lblSts.Name = "lblSts";
            this.lblSts.Spring = true;
            this.lblSts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // splMain: the documents above, the log and the variables below
            // 
            this.splMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splMain.Location = new System.Drawing.Point(0, 49);
            this.splMain.Name = "splMain";
            this.splMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splMain.Size = new System.Drawing.Size(800, 529);
            this.splMain.SplitterDistance = 330;
            this.splMain.TabIndex = 2;
            this.splMain.Panel1.Controls.Add(this.tabDocs);
            this.splMain.Panel2.Controls.Add(this.tabOut);
            this.tabDocs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabDocs.Name = "tabDocs";
            this.tabDocs.SelectedIndexChanged += new System.EventHandler(this.tabDocs_SelectedIndexChanged);
            this.tabOut.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabOut.Name = "tabOut";
            this.tabOut.TabPages.Add(tpLog);
            this.tabOut.TabPages.Add(tpVars);
            tpLog.Controls.Add(this.txtLog);
            tpLog.Controls.Add(this.txtCmd);
            tpVars.Controls.Add(this.lstVars);
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Multiline = true;
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.WordWrap = false;
            this.txtLog.BackColor = System.Drawing.SystemColors.Window;
            this.txtLog.Name = "txtLog";
            this.txtCmd.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtCmd.Name = "txtCmd";
            this.txtCmd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCmd_KeyDown);
            this.lstVars.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstVars.Name = "lstVars";
            // 
            // FrmBat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.splMain);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.KeyPreview = true;
            this.Name = "FrmBat";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmBat_KeyDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmBat_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmBat_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.splMain.Panel1.ResumeLayout(false);
            this.splMain.Panel2.ResumeLayout(false);
            this.splMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// A node of the script tree as a menu: its children and its commands below it. A click
        /// on a value or a command writes the dotted name at the editor's caret.
        /// </summary>
        private ToolStripMenuItem NewMnu(OOBat b, string szPath)
        {
            // The node's Tag holds its dotted path: a root "A" with a child "B" holding command
            // "C" gives "A.B" and "A.B.C".
            UCBatMnu m = new UCBatMnu(b);
            m.Tag = szPath;
            m.Click += new EventHandler(OnMnuBatClick);
            for (int i = 0; i < b.BCount; i++)
            {
                OOBat c = b.get_B(i);
                // Null children are skipped.
                if (c != null)
                    m.DropDownItems.Add(NewMnu(c, szPath + "." + c.Alias0));
            }
            // A node with no Cmd list gets no command items.
            for (int i = 0; b.Cmd != null && i < b.Cmd.Count; i++)
            {
                ToolStripMenuItem mc = new ToolStripMenuItem(b.Cmd[i], null, OnMnuBatClick);
                mc.Tag = szPath + "." + b.Cmd[i];
                m.DropDownItems.Add(mc);
            }
            return m;
        }

        private void OnMnuBatClick(object sender, EventArgs e)
        {
            RichTextBox rtb = Editor;
            ToolStripMenuItem mnuB = (ToolStripMenuItem)sender;
            if (rtb == null)
                return;
            // a node that opens children or commands only opens
            foreach (ToolStripItem it in mnuB.DropDownItems)
            {
                if (it is ToolStripMenuItem)
                    return;
            }
            // Replaces the current selection with the path, or inserts it at the caret when
            // nothing is selected.
            rtb.SelectedText = (string)mnuB.Tag;
            rtb.Focus();
        }

        /* ---- documents ---- */

        /// <summary>
        /// The editor of the selected document.
        /// </summary>
        private RichTextBox Editor
        {
            get
            {
                // Null when no tab is selected or the tab holds no control; otherwise the first
                // control is the editor that AddTab put there.
                if (tabDocs.SelectedTab == null || tabDocs.SelectedTab.Controls.Count == 0)
                    return null;
                return (RichTextBox)tabDocs.SelectedTab.Controls[0];
            }
        }

        /// <summary>
        /// A tab for the document at index i of the model, holding its editor.
        /// </summary>
        private void AddTab(int i, string szText)
        {
            OOBatDoc doc = Bat.Docs[i];
            TabPage tp = new TabPage(doc.Name);
            RichTextBox rtb = new RichTextBox();
            rtb.Dock = DockStyle.Fill;
            rtb.AcceptsTab = true;
            rtb.WordWrap = false;
            rtb.DetectUrls = false;
            // Takes the context's font; OnEventStyle applies later changes to every tab.
            rtb.Font = Bat.ctx.Font;
            // Keeps the selection visible when focus moves to the buttons, so the halted line
            // stays marked.
            rtb.HideSelection = false;
            rtb.Text = szText;
            // The lines are copied once here; the handler attached below is not yet there when
            // Text is set, so the document is not marked unbuilt by loading.
            doc.rgszSrc = rtb.Lines;
            rtb.KeyDown += new KeyEventHandler(Editor_KeyDown);
            rtb.TextChanged += delegate
            {
                // Skips changes made while fMyChange is set, such as the recolouring in
                // PaintLines.
                if (fMyChange)
                    return;
                doc.rgszSrc = rtb.Lines;
                doc.Built = false;
            };
            tp.Controls.Add(rtb);
            tp.Tag = doc;
            // Breakpoint changes in this document repaint this editor, which the delegate
            // captures.
            doc.EventBreak += delegate { PaintLines(rtb, doc); };
            // Tabs are always appended, so a tab's index equals its document's index in Bat.Docs;
            // the rest of the form relies on that.
            tabDocs.TabPages.Add(tp);
        }

        /// <summary>
        /// Tab inserts spaces as the Tabs option asks; with Auto indent a new line starts with the
        /// spaces and tabs that start the line above.
        /// </summary>
        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            RichTextBox rtb = (RichTextBox)sender;
            if (e.KeyCode == Keys.Tab && e.Modifiers == Keys.None && Bat.ctx.Tabs != TTab.Keep_tabs)
            {
                // The number of spaces is the enum's numeric value, e.g. four spaces when that
                // value is 4.
                rtb.SelectedText = new string(' ', (int)Bat.ctx.Tabs);
                e.Handled = e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Enter && e.Modifiers == Keys.None && Bat.ctx.AutoIndent)
            {
                // The caret's line is read before the new line is inserted; an index past the last
                // line gives no indentation.
                int line = rtb.GetLineFromCharIndex(rtb.SelectionStart);
                string sz = line < rtb.Lines.Length ? rtb.Lines[line] : "";
                // The leading part is the length minus the trimmed length: "\t  foo" is 6 long and
                // trims to 3, so "\t  " is copied.
                rtb.SelectedText = "\n" + sz.Substring(0, sz.Length - sz.TrimStart(' ', '\t').Length);
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private void OnEventStyle()
        {
            // Relies on each page's first control being its editor.
            for (int i = 0; i < tabDocs.TabPages.Count; i++)
                tabDocs.TabPages[i].Controls[0].Font = Bat.ctx.Font;
        }

        private void tabDocs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the form fills the tabs, so loading does not overwrite the model's own
            // selection.
            if (fMyChange || tabDocs.SelectedIndex < 0)
                return;
            Bat.Index = tabDocs.SelectedIndex;
            OnEventState();
        }

        private void mnuFileNew_Click(object sender, EventArgs e)
        {
            NewDoc(null, "");
        }

        private void NewDoc(string szName, string szText)
        {
            // The count is taken first; if PresetAdd adds nothing no tab is made, and otherwise
            // the new document is read at index c.
            int c = Bat.Docs.Count;
            Bat.PresetAdd(szName);
            if (Bat.Docs.Count == c)
                return;
            AddTab(c, szText);
            // Selecting the tab raises SelectedIndexChanged, which moves Bat.Index to the new
            // document.
            tabDocs.SelectedIndex = c;
        }

        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Script files (*.txt)|*.txt|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The document is named after the file without its extension and receives the
                // whole text.
                NewDoc(Path.GetFileNameWithoutExtension(dlg.FileName), File.ReadAllText(dlg.FileName));
            }
        }

        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            if (Editor == null)
                return;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Script files (*.txt)|*.txt|All files (*.*)|*.*";
                dlg.FileName = Bat.Doc.Name + ".txt";
                // The dialog's own overwrite prompt is off and the FileOk handler from Utils is
                // attached instead.
                dlg.OverwritePrompt = false;
                dlg.FileOk += Utils.dlgSaveFileOk;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Writes the editor's text, which is the selected document because Bat.Index
                // follows the tab.
                File.WriteAllText(dlg.FileName, Editor.Text);
            }
        }

        private void mnuFileRename_Click(object sender, EventArgs e)
        {
            OOBatDoc doc = Bat.Doc;
            // Renaming is refused while the model is busy.
            if (doc == null || Bat.ctx.IsBusy)
                return;
            string sz = AskName(doc.Name);
            // A cancelled dialog, an empty name or the unchanged name ends here.
            if (String.IsNullOrEmpty(sz) || sz == doc.Name)
                return;
            RenameDoc(sz);
        }

        /// <summary>
        /// Gives the selected document a free name; an include of the old name no longer finds it.
        /// </summary>
        public void RenameDoc(string sz)
        {
            int i = Bat.Index;
            // The free name may differ from the one typed.
            sz = Bat.GetFreeName(sz);
            Bat.Doc.Name = sz;
            // The model's preset list and the tab text are updated at the same index.
            Bat.Preset[i] = sz;
            tabDocs.TabPages[i].Text = sz;
        }

        /// <summary>
        /// A small modal dialog built on the spot; OK gives the trimmed text, Cancel or closing
        /// gives null, and Enter and Escape act on the two buttons.
        /// </summary>
        private string AskName(string szName)
        {
            using (Form frm = new Form())
            {
                TextBox txt = new TextBox();
                Button btnOk = new Button();
                Button btnCancel = new Button();
                frm.Text = "Script Name";
                frm.FormBorderStyle = FormBorderStyle.FixedDialog;
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.MinimizeBox = frm.MaximizeBox = frm.ShowInTaskbar = false;
                frm.ClientSize = new Size(260, 70);
                txt.SetBounds(10, 10, 240, 20);
                txt.Text = szName;
                btnOk.SetBounds(94, 40, 75, 23);
                btnOk.Text = "OK";
                btnOk.DialogResult = DialogResult.OK;
                btnCancel.SetBounds(175, 40, 75, 23);
                btnCancel.Text = "Cancel";
                btnCancel.DialogResult = DialogResult.Cancel;
                frm.Controls.AddRange(new Control[] { txt, btnOk, btnCancel });
                frm.AcceptButton = btnOk;
                frm.CancelButton = btnCancel;
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return null;
                return txt.Text.Trim();
            }
        }

        /* ---- run, stop, step, break ---- */

        /// <summary>
        /// Runs the selected document; at a break it goes on to the next breakpoint.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            // At a break (state 3) the button reads Continue: Break All is cleared and one step is
            // taken, so the script runs until the next breakpoint.
            if (Bat.ctx.State.Index == 3)
            {
                btnBreakAll.Checked = false;
                Bat.StepInto();
                return;
            }
            // Run starts only when nothing is busy.
            if (!Bat.ctx.IsBusy)
                Bat.Run();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Bat.Stop();
        }

        private void btnBuild_Click(object sender, EventArgs e)
        {
            Bat.Build();
        }

        /// <summary>
        /// At a break, goes one line on (over function calls, or into them); stepping keeps Break
        /// All on, so the script halts again on the next line.
        /// </summary>
        private void btnStepOver_Click(object sender, EventArgs e)
        {
            // Setting Checked raises CheckedChanged, which sets Bat.BreakAll before the step is
            // taken.
            btnBreakAll.Checked = true;
            Bat.StepOver();
        }

        private void btnStepInto_Click(object sender, EventArgs e)
        {
            btnBreakAll.Checked = true;
            Bat.StepInto();
        }

        private void btnBreakAll_CheckedChanged(object sender, EventArgs e)
        {
            Bat.BreakAll = btnBreakAll.Checked;
        }

        private void btnBreak_Click(object sender, EventArgs e)
        {
            RichTextBox rtb = Editor;
            if (rtb == null || Bat.Doc == null)
                return;
            // The caret's zero-based line is toggled; the editor is repainted through the
            // document's EventBreak.
            Bat.Doc.BreakLine(rtb.GetLineFromCharIndex(rtb.SelectionStart));
        }

        private void FrmBat_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview routes these keys here from any control; the handlers are called with
            // null arguments, which they never read.
            if (e.KeyCode == Keys.F9)
            {
                btnBreak_Click(null, null);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F5)
            {
                btnRun_Click(null, null);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F10)
            {
                btnStepOver_Click(null, null);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F11)
            {
                btnStepInto_Click(null, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs the line as an immediate command, on the context of the selected document.
        /// </summary>
        private void txtCmd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            // Enter is always swallowed, so the single-line box neither beeps nor inserts
            // anything.
            e.Handled = e.SuppressKeyPress = true;
            if (txtCmd.Text.Trim().Length == 0)
                return;
            // The line is cleared only when Execute returns true, so a failed command stays for
            // editing.
            if (Bat.Execute(txtCmd.Text))
                txtCmd.Clear();
        }

        /* ---- model events ---- */

        private void OnEventLog(int level, string sz)
        {
            // The Cls level clears the log instead of writing text.
            if (level == (int)TLog.Cls)
            {
                txtLog.Clear();
                return;
            }
            // Every "\r\n" becomes "\n" first, so "a\nb\r\nc" turns into three lines without a
            // doubled "\r".
            txtLog.AppendText(sz.Replace("\r\n", "\n").Replace("\n", Environment.NewLine));
        }

        /// <summary>
        /// The buttons follow the state: Ready, Busy, Running or Break.
        /// </summary>
        private void OnEventState()
        {
            // State 1 counts as busy, 3 is a break and 0 is ready; at a break Run stays enabled as
            // Continue and Stop stays enabled.
            int st = Bat.ctx.State.Index;
            bool fBusy = Bat.ctx.IsBusy || st == 1;
            btnRun.Text = (st == 3) ? "Continue" : "Run";
            btnRun.Enabled = !fBusy || st == 3;
            btnStop.Enabled = fBusy;
            btnBuild.Enabled = !fBusy;
            btnStepOver.Enabled = btnStepInto.Enabled = (st == 3);
            mnuFileNew.Enabled = mnuFileOpen.Enabled = mnuFileRename.Enabled = !fBusy;
            txtCmd.Enabled = !fBusy;
            string sz = Bat.Doc != null ? Bat.Doc.Name + ": " : "";
            sz += Bat.ctx.State.Text;
            if (st == 3 && Bat.Doc != null)
                sz += " at line " + (Bat.Doc.iCode + 1);
            helpHover.Status = sz;
            // Leaving a break removes the halted-line selection.
            if (st != 3)
                ShowLine(-1);
            // Returning to ready refreshes the variables list.
            if (st == 0)
                OnEventBuild();
        }

        /// <summary>
        /// Halted at a break: the line is shown in its document.
        /// </summary>
        private void OnEventDebug()
        {
            // The state comes first; at a break it keeps the shown line, which ShowLine then
            // selects after the variables are listed.
            OnEventState();
            OnEventBuild();
            if (Bat.Doc != null)
                ShowLine(Bat.Doc.iCode);
        }

        /// <summary>
        /// The variables and functions of the selected document.
        /// </summary>
        private void OnEventBuild()
        {
            OOBatDoc doc = Bat.Doc;
            lstVars.BeginUpdate();
            lstVars.Items.Clear();
            // Globals show as "key = text" and functions as their name with CParam; with no
            // document the list stays empty.
            for (int i = 0; doc != null && i < doc.Globals.Count; i++)
                lstVars.Items.Add(doc.Globals[i].Key + " = " + doc.Globals[i].Text);
            for (int i = 0; doc != null && i < doc.Funcs.rg.Count; i++)
                lstVars.Items.Add("function " + doc.Funcs.rg[i].Name + " (" + doc.Funcs.rg[i].CParam + ")");
            lstVars.EndUpdate();
        }

        /// <summary>
        /// The line halted at, or -1 for none; PaintLines reads it.
        /// </summary>
        private int iLineShown = -1;

        private void ShowLine(int line)
        {
            RichTextBox rtb = Editor;
            // Stored even without an editor so later paints still use it.
            iLineShown = line;
            if (rtb == null || Bat.Doc == null)
                return;
            PaintLines(rtb, Bat.Doc);
            // Only a real line is scrolled into view; the selection itself is made in PaintLines.
            if (line >= 0)
                rtb.ScrollToCaret();
        }

        /// <summary>
        /// Breakpoint lines in red; the line halted at is selected.
        /// </summary>
        private void PaintLines(RichTextBox rtb, OOBatDoc doc)
        {
            // The user's selection is saved so it can be restored after the recolouring.
            int iStart = rtb.SelectionStart, cSel = rtb.SelectionLength;
            fMyChange = true;
            rtb.SelectAll();
            rtb.SelectionColor = Bat.ctx.ColorText;
            string[] rgsz = rtb.Lines;
            for (int i = 0; i < doc.Break.Count; i++)
            {
                if (doc.Break[i] < 0 || doc.Break[i] >= rgsz.Length)
                    continue;
                rtb.Select(rtb.GetFirstCharIndexFromLine(doc.Break[i]), rgsz[doc.Break[i]].Length);
                rtb.SelectionColor = Color.Red;
            }
            // Only the selected document selects the halted line; any other editor gets its own
            // selection back.
            if (doc == Bat.Doc && iLineShown >= 0 && iLineShown < rgsz.Length)
                rtb.Select(rtb.GetFirstCharIndexFromLine(iLineShown), rgsz[iLineShown].Length);
            else
                rtb.Select(iStart, cSel);
            fMyChange = false;
        }

        /* ---------------------------------------------------------------- */

        private void OnWindowMnuClick(object sender, EventArgs e)
        {
            // A minimized window is restored before it is shown and brought forward.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Show();
            Activate();
        }

        /// <summary>
        /// The script options (OOBatOptions, src/Option.cs); edits apply at once to the context,
        /// and the model saves them with the window.
        /// </summary>
        private void mnuFileOptions_Click(object sender, EventArgs e)
        {
            using (FrmOptions frm = new FrmOptions("Script - Options", new string[] { "General" }, new object[] { new OOBatOptions(Bat) }))
                frm.ShowDialog(this);
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmBat_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Settings are saved on every close, provided the model and the settings object exist.
            if (Bat != null && Utils.cfgLast != null)
                SaveSettings(Utils.cfgLast, "bat");
        }

        private void FrmBat_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.DelIco(this);
        }

        /// <summary>
        /// The model saves the document names, the selection and the breakpoints; the text of
        /// each document is kept as a blob under bat.doc.N.text.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // Window placement and the splitter distance are stored under szKey.
            Utils.SaveConfigWindow(this, cfg, szKey);
            cfg.Set(szKey + ".split", splMain.SplitterDistance);
            Bat.SaveSettings(cfg);
            for (int i = 0; i < tabDocs.TabPages.Count; i++)
            {
                byte[] rgb = Encoding.UTF8.GetBytes(((RichTextBox)tabDocs.TabPages[i].Controls[0]).Text);
                // The byte count is stored next to the blob because LoadSettings needs it to size
                // the read buffer.
                cfg.Set("bat.doc." + i + ".size", rgb.Length);
                cfg.SetBin("bat.doc." + i + ".text", rgb);
            }
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // Location and document data may come from different settings objects, chosen by
            // Utils.WhichSettings with these keys.
            AppSettings apsub = Utils.WhichSettings(cfg, "bat.load.location", true);
            // The default size is scaled by pdpi, e.g. 800 × 600 becomes 1200 × 900 at 1.5.
            Utils.LoadConfigWindow(this, apsub, szKey, new Size((int)(Utils.pdpi * 800), (int)(Utils.pdpi * 600)));
            int d = apsub.Get(szKey + ".split", 0);
            // A stored distance is used only if both panels keep their minimum sizes; the default
            // 0 never passes.
            if (d > splMain.Panel1MinSize && d < splMain.Height - splMain.Panel2MinSize)
                splMain.SplitterDistance = d;
            // Covers the rebuild so clearing and adding tabs neither moves Bat.Index nor marks
            // documents unbuilt.
            fMyChange = true;
            tabDocs.TabPages.Clear();
            Bat.LoadSettings(cfg);
            AppSettings mc = Utils.WhichSettings(cfg, "bat.load.data", true);
            for (int i = 0; i < Bat.Docs.Count; i++)
            {
                string sz = "";
                // Negative sizes count as 0; a size of 0 or a failed read gives an empty document.
                byte[] rgb = new byte[Math.Max(0, mc.Get("bat.doc." + i + ".size", 0))];
                if (rgb.Length != 0 && mc.GetBin("bat.doc." + i + ".text", rgb))
                    sz = Encoding.UTF8.GetString(rgb);
                AddTab(i, sz);
            }
            if (Bat.Index >= 0 && Bat.Index < tabDocs.TabPages.Count)
                tabDocs.SelectedIndex = Bat.Index;
            fMyChange = false;
            // The breakpoints loaded by the model are painted once all tabs exist.
            for (int i = 0; i < Bat.Docs.Count; i++)
                PaintLines((RichTextBox)tabDocs.TabPages[i].Controls[0], Bat.Docs[i]);
        }

        public void SaveSettings(AppSettings cfg)
        {
            SaveSettings(cfg, "bat");
        }

        public void LoadSettings(AppSettings cfg)
        {
            LoadSettings(cfg, "bat");
        }

        /// <summary>
        /// Detaches from the model and disposes it, then the Window menu entry.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (Bat != null)
                    {
                        if (Bat.ctx != null)
                        {
                            // The same delegate instances that the constructor added are removed.
                            Bat.ctx.wrk.EventLog -= pEventLog;
                            Bat.ctx.wrk.EventDebug -= pEventDebug;
                            Bat.ctx.wrk.EventBuild -= pEventBuild;
                            Bat.ctx.State.Event -= pEventState;
                            Bat.ctx.EventStyle -= pEventStyle;
                        }
                        Bat.Dispose();
                    }
                    Bat = null;
                    if (mnuW != null)
                    {
                        OOControl.ctxWindows.Items.Remove(mnuW);
                        mnuW.Dispose();
                    }
                    mnuW = null;
                    // The Instruments drop-down with its generated node menus is disposed here.
                    mnuInstruments.DropDown.Dispose();
                    if (helpHover != null)
                        helpHover.Dispose();
                    helpHover = null;
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
