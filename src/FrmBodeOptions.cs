/*
 * Options dialog for an OOBode analyzer. Three property grids edit wrapper objects built around
 * the same OOBode instance, and the configuration page writes its startup-load choices straight
 * into Utils.cfgLast. The form subscribes to the analyzer's DrawStyle.EventStyle so that any style
 * change refreshes the grids, and it removes that handler on dispose. The fmychange flag makes the
 * ItemCheck handlers ignore check states that the code sets itself.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmBodeOptions : Form
    {
        private OOBode Bode;

        /// <summary>
        /// Keeps the delegate instance so that DisposeManaged can remove exactly the handler that
        /// was added.
        /// </summary>
        private SimpleEvent pEventDisplay;

        /// <summary>
        /// True while code sets check boxes, so the ItemCheck handlers neither write those values
        /// back nor re-enter each other.
        /// </summary>
        private bool fmychange;

        public Button btnCfgRestore;

        private TabControl tabControl1;

        private TabPage tabDisplay;

        private PropertyGrid pgdDisplay;

        private ContextMenuStrip cms;

        private ToolStripMenuItem mnuReset;

        private TabPage tabColors;

        private PropertyGrid pgdColors;

        private TabPage tabConfig;

        public Button btnCfgSave;

        private GroupBox groupBox5;

        private CheckedListBox lstCfgLoad;

        private CheckedListBox lstCfgSave;

        public CheckBox chkCfgAsk;

        private Button btnOk;

        private Button btnHelp;

        private TabPage tabGeneral;

        private PropertyGrid pgdGeneral;

        private IContainer components;

        public FrmBodeOptions(OOBode Bode)
        {
            // Becomes true only after every step succeeds; if any step throws, the finally
            // disposes the form through the base class before the exception propagates.
            bool ExceptionTest = false;
            try
            {
                this.Bode = Bode;
                Utils.Helper.CloseIf();
                this.InitializeComponent();
                base.Icon = Utils.imgList.FentetorIcon;
                this.pgdGeneral.SelectedObject = new OOBodePropGeneral(Bode);
                this.pgdDisplay.SelectedObject = new OOBodePropDisplay(Bode);
                this.pgdColors.SelectedObject = new OOBodePropColors(Bode);
                // Setting Checked raises chkCfgAsk_CheckedChanged when the value changes, which
                // writes the same value back to cfgLast.
                this.chkCfgAsk.Checked = Utils.cfgLast.Get("bode.load.ask", false);
                this.pgdColors.ExpandAllGridItems();
                // Subscribes only after the grids have their objects, so OnEventDisplay always has
                // content to refresh.
                this.pEventDisplay = this.OnEventDisplay;
                Bode.DrawStyle.EventStyle += this.pEventDisplay;
                this.LoadSettings(Utils.cfgLast);
                ExceptionTest = true;
            }
            finally
            {
                if (!ExceptionTest)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Removing the stored delegate stops the analyzer's event from calling into, and holding
        /// on to, this form.
        /// </summary>
        private void DisposeManaged()
        {
            if (this.Bode != null)
            {
                this.Bode.DrawStyle.EventStyle -= this.pEventDisplay;
            }
            this.Bode = null;
            if (this.components != null)
            {
                this.components.Dispose();
            }
            Utils.DelIco(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Base disposal runs in the finally even if the managed cleanup throws.
                try
                {
                    this.DisposeManaged();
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

        /* ---------------------------------------------------------------- */
        static readonly string[] rgszCfgSave = { "bode.load.design", "bode.load.settings", "bode.load.view", "bode.load.data", "bode.load.location" };

        /// <summary>
        /// The configuration page shows what is loaded at start: the defaults or last time's
        /// settings, and which parts of them.
        /// </summary>
        private void LoadSettings(AppSettings cfg)
        {
            this.fmychange = true;
            bool fDef = cfg.Get("bode.load.default", false);
            // Exactly one of the two load items is checked; if the key is missing, the "last time"
            // item is checked.
            this.lstCfgLoad.SetItemChecked(0, fDef);
            this.lstCfgLoad.SetItemChecked(1, !fDef);
            for (int i = 0; i < rgszCfgSave.Length; i++)
            {
                // Item i of lstCfgSave maps to key rgszCfgSave[i], so both orders must match; a
                // missing key reads as checked.
                this.lstCfgSave.SetItemChecked(i, cfg.Get(rgszCfgSave[i], true));
            }
            this.fmychange = false;
        }

        /// <summary>
        /// The two load choices exclude each other, so exactly one stays checked.
        /// </summary>
        private void lstCfgLoad_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this.fmychange)
            {
                return;
            }
            this.fmychange = true;
            // Sets the other item to the opposite state: checking item 0 unchecks item 1, and
            // unchecking item 1 checks item 0.
            this.lstCfgLoad.SetItemChecked(e.Index == 0 ? 1 : 0, e.NewValue != CheckState.Checked);
            // Stores whether item 0 ends up checked, e.g. item 1 becoming Unchecked stores true.
            Utils.cfgLast.Set("bode.load.default", e.Index == 0 ? e.NewValue == CheckState.Checked : e.NewValue != CheckState.Checked);
            this.fmychange = false;
        }

        private void lstCfgSave_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this.fmychange)
            {
                return;
            }
            // ItemCheck fires before the state changes, so NewValue rather than the list's current
            // state gives the value to store.
            Utils.cfgLast.Set(rgszCfgSave[e.Index], e.NewValue == CheckState.Checked);
        }

        private void chkCfgAsk_CheckedChanged(object sender, System.EventArgs e)
        {
            Utils.cfgLast.Set("bode.load.ask", this.chkCfgAsk.Checked);
        }

        /// <summary>
        /// A change of style or colour elsewhere is shown on the pages.
        /// </summary>
        private void OnEventDisplay()
        {
            this.pgdGeneral.Refresh();
            this.pgdDisplay.Refresh();
            this.pgdColors.Refresh();
        }

        /// <summary>
        /// Reset sets the selected property of the grid the menu was opened on back to its
        /// default.
        /// </summary>
        private void mnuReset_Click(object sender, System.EventArgs e)
        {
            // All three grids share cms, so SourceControl tells which grid was right-clicked.
            PropertyGrid pgd = this.cms.SourceControl as PropertyGrid;
            if (pgd == null || pgd.SelectedGridItem == null)
            {
                return;
            }
            pgd.ResetSelectedProperty();
            // Raises the style event so OnEventDisplay and the analyzer's other listeners pick up
            // the reset value.
            Bode.DrawStyle.DoEventStyle();
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            Utils.Helper.Show("bode.options");
        }

        private void FrmBodeOptions_Shown(object sender, System.EventArgs e)
        {
            this.pgdGeneral.Refresh();
        }

        /// <summary>
        /// The Close button is both AcceptButton and CancelButton and returns DialogResult.OK, so
        /// Enter and Esc both close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.btnCfgRestore = new Button();
            this.tabControl1 = new TabControl();
            this.tabGeneral = new TabPage();
            this.pgdGeneral = new PropertyGrid();
            this.cms = new ContextMenuStrip(this.components);
            this.mnuReset = new ToolStripMenuItem();
            this.tabDisplay = new TabPage();
            this.pgdDisplay = new PropertyGrid();
            this.tabColors = new TabPage();
            this.pgdColors = new PropertyGrid();
            this.tabConfig = new TabPage();
            this.btnCfgSave = new Button();
            this.groupBox5 = new GroupBox();
            this.lstCfgLoad = new CheckedListBox();
            this.lstCfgSave = new CheckedListBox();
            this.chkCfgAsk = new CheckBox();
            this.btnOk = new Button();
            this.btnHelp = new Button();
            this.tabControl1.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.cms.SuspendLayout();
            this.tabDisplay.SuspendLayout();
            this.tabColors.SuspendLayout();
            this.tabConfig.SuspendLayout();
            this.groupBox5.SuspendLayout();
            base.SuspendLayout();
            this.btnCfgRestore.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            this.btnCfgRestore.Location = new Point(8, 211);
            this.btnCfgRestore.Name = "btnCfgRestore";
            this.btnCfgRestore.Size = new Size(296, 23);
            this.btnCfgRestore.TabIndex = 12;
            this.btnCfgRestore.Text = "Load factory default";
            this.btnCfgRestore.UseVisualStyleBackColor = true;
            this.tabControl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.tabControl1.Controls.Add(this.tabGeneral);
            this.tabControl1.Controls.Add(this.tabDisplay);
            this.tabControl1.Controls.Add(this.tabColors);
            this.tabControl1.Controls.Add(this.tabConfig);
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Margin = new Padding(0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(331, 278);
            this.tabControl1.TabIndex = 20;
            this.tabGeneral.Controls.Add(this.pgdGeneral);
            this.tabGeneral.Location = new Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Size = new Size(323, 252);
            this.tabGeneral.TabIndex = 4;
            this.tabGeneral.Text = "General";
            this.tabGeneral.UseVisualStyleBackColor = true;
            this.pgdGeneral.ContextMenuStrip = this.cms;
            this.pgdGeneral.Dock = DockStyle.Fill;
            this.pgdGeneral.Location = new Point(0, 0);
            this.pgdGeneral.Name = "pgdGeneral";
            this.pgdGeneral.PropertySort = PropertySort.NoSort;
            this.pgdGeneral.Size = new Size(323, 252);
            this.pgdGeneral.TabIndex = 12;
            this.pgdGeneral.ToolbarVisible = false;
            this.cms.Items.AddRange(new ToolStripItem[]
            {
                this.mnuReset
            });
            this.cms.Name = "cms";
            this.cms.Size = new Size(103, 26);
            this.mnuReset.Name = "mnuReset";
            this.mnuReset.Size = new Size(102, 22);
            this.mnuReset.Text = "Reset";
            this.mnuReset.Click += this.mnuReset_Click;
            this.tabDisplay.Controls.Add(this.pgdDisplay);
            this.tabDisplay.Location = new Point(4, 22);
            this.tabDisplay.Name = "tabDisplay";
            this.tabDisplay.Padding = new Padding(3);
            this.tabDisplay.Size = new Size(323, 252);
            this.tabDisplay.TabIndex = 1;
            this.tabDisplay.Text = "Display";
            this.tabDisplay.UseVisualStyleBackColor = true;
            this.pgdDisplay.ContextMenuStrip = this.cms;
            this.pgdDisplay.Dock = DockStyle.Fill;
            this.pgdDisplay.Location = new Point(3, 3);
            this.pgdDisplay.Name = "pgdDisplay";
            this.pgdDisplay.PropertySort = PropertySort.NoSort;
            this.pgdDisplay.Size = new Size(317, 246);
            this.pgdDisplay.TabIndex = 11;
            this.pgdDisplay.ToolbarVisible = false;
            this.tabColors.Controls.Add(this.pgdColors);
            this.tabColors.Location = new Point(4, 22);
            this.tabColors.Name = "tabColors";
            this.tabColors.Size = new Size(323, 252);
            this.tabColors.TabIndex = 3;
            this.tabColors.Text = "Colors";
            this.tabColors.UseVisualStyleBackColor = true;
            this.pgdColors.ContextMenuStrip = this.cms;
            this.pgdColors.Dock = DockStyle.Fill;
            this.pgdColors.Location = new Point(0, 0);
            this.pgdColors.Name = "pgdColors";
            this.pgdColors.PropertySort = PropertySort.NoSort;
            this.pgdColors.Size = new Size(323, 252);
            this.pgdColors.TabIndex = 12;
            this.pgdColors.ToolbarVisible = false;
            this.tabConfig.Controls.Add(this.btnCfgRestore);
            this.tabConfig.Controls.Add(this.btnCfgSave);
            this.tabConfig.Controls.Add(this.groupBox5);
            this.tabConfig.Location = new Point(4, 22);
            this.tabConfig.Name = "tabConfig";
            this.tabConfig.Size = new Size(323, 252);
            this.tabConfig.TabIndex = 2;
            this.tabConfig.Text = "Configuration";
            this.tabConfig.UseVisualStyleBackColor = true;
            this.btnCfgSave.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            this.btnCfgSave.Location = new Point(8, 182);
            this.btnCfgSave.Name = "btnCfgSave";
            this.btnCfgSave.Size = new Size(296, 23);
            this.btnCfgSave.TabIndex = 11;
            this.btnCfgSave.Text = "Save current settings as default";
            this.btnCfgSave.UseVisualStyleBackColor = true;
            this.groupBox5.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            this.groupBox5.Controls.Add(this.lstCfgLoad);
            this.groupBox5.Controls.Add(this.lstCfgSave);
            this.groupBox5.Controls.Add(this.chkCfgAsk);
            this.groupBox5.Location = new Point(8, 3);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(296, 173);
            this.groupBox5.TabIndex = 13;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Configuration management";
            this.lstCfgLoad.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            this.lstCfgLoad.CheckOnClick = true;
            this.lstCfgLoad.FormattingEnabled = true;
            this.lstCfgLoad.Items.AddRange(new object[]
            {
                "Load default settings",
                "Load settings from last time"
            });
            this.lstCfgLoad.Location = new Point(23, 44);
            this.lstCfgLoad.Name = "lstCfgLoad";
            this.lstCfgLoad.Size = new Size(267, 34);
            this.lstCfgLoad.TabIndex = 12;
            this.lstCfgLoad.ItemCheck += new ItemCheckEventHandler(this.lstCfgLoad_ItemCheck);
            this.lstCfgSave.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            this.lstCfgSave.CheckOnClick = true;
            this.lstCfgSave.FormattingEnabled = true;
            this.lstCfgSave.Items.AddRange(new object[]
            {
                "Design (graphic, color... settings)",
                "Settings (frequency, amplitude, offset, ...)",
                "Views",
                "Data",
                "Location and size"
            });
            this.lstCfgSave.Location = new Point(23, 84);
            this.lstCfgSave.Name = "lstCfgSave";
            this.lstCfgSave.Size = new Size(267, 79);
            this.lstCfgSave.TabIndex = 11;
            this.lstCfgSave.ItemCheck += new ItemCheckEventHandler(this.lstCfgSave_ItemCheck);
            this.chkCfgAsk.AutoSize = true;
            this.chkCfgAsk.Location = new Point(11, 21);
            this.chkCfgAsk.Name = "chkCfgAsk";
            this.chkCfgAsk.Size = new Size(182, 17);
            this.chkCfgAsk.TabIndex = 8;
            this.chkCfgAsk.Text = "Ask on each startup what to load";
            this.chkCfgAsk.UseVisualStyleBackColor = true;
            this.chkCfgAsk.CheckedChanged += new System.EventHandler(this.chkCfgAsk_CheckedChanged);
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(9, 282);
            this.btnOk.Margin = new Padding(0);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(90, 25);
            this.btnOk.TabIndex = 21;
            this.btnOk.Tag = "";
            this.btnOk.Text = "Close";
            this.btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnHelp.Location = new Point(102, 282);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(75, 25);
            this.btnHelp.TabIndex = 22;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            base.AcceptButton = this.btnOk;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.btnOk;
            base.ClientSize = new Size(334, 316);
            base.Controls.Add(this.btnHelp);
            base.Controls.Add(this.tabControl1);
            base.Controls.Add(this.btnOk);
            base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FrmBodeOptions";
            base.SizeGripStyle = SizeGripStyle.Show;
            base.StartPosition = FormStartPosition.CenterParent;
            Text = "Network Analyzer - Options";
            this.Shown += new System.EventHandler(this.FrmBodeOptions_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.cms.ResumeLayout(false);
            this.tabDisplay.ResumeLayout(false);
            this.tabColors.ResumeLayout(false);
            this.tabConfig.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
