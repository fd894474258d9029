/*
 * Builds and drives an export dialog that previews oscilloscope output in a Data tab (grid plus
 * comments) or an Image tab (picture), with a folder and file chosen in the bottom panel. Tab
 * switches decide which option controls are shown, then call DoFile. Changes to source, data type
 * or the digital/analog choice call DoUpdate, while image type changes, leaving the file box and
 * the form becoming visible call DoFile. The Browse button keeps a most-recent-first folder
 * history.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
 
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmOsc2Save : Form
    {
        /// <summary>
        /// Must be set before the user switches tabs, because the tab handler reads
        /// Views.pModel.pChannels.UseLog.
        /// </summary>
        private FrmOsc2Views Views = null;
        private Form frmMain = null;
        private OOMagMags MagMags = null;
        private OODock dock = null;
        private OOHeaderData data = null;
        private Bitmap bmp = null;
        private Bitmap[] rgBmps = null;
        private Label label1;
        private ComboBox cboDir;
        private Button btnBrowse;
        private SplitContainer splitContainer1;
        private DataGridView dgv;
        public TabControl tab;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private PictureBox pic;
        private FolderBrowserDialog dlgDir;
        private ComboBox cboFile;
        private Label label2;
        public ComboBox cboTypeData;
        private Label label6;
        public ComboBox cboTypeImage;
        private Button btnCopy;
        private Label label7;
        public ComboBox cboDigitalAnalog;
        private TextBox txtImageHeight;
        private TextBox txtImageWidth;
        private CheckBox chkComments;
        private GroupBox boxData;
        private CheckBox chkHeader;
        private ToolTip toolTip1;
        private SplitContainer splComments;
        private TextBox txtComments;
        private CheckBox chkFrequency;
        private Panel panel1;
        private Label label4;
        private Label label5;
        private Button btnCancel;
        private Button btnSave;
        private Label label3;
        public ComboBox cboData;
        private GroupBox boxImage;
        private IContainer components;

        /// <summary>
        /// The data and image type combos share location (3,65), and the two option boxes share
        /// (3,92), so the tab handler keeps only one of each pair visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label4 = new Label();
            this.label5 = new Label();
            this.cboData = new ComboBox();
            this.boxImage = new GroupBox();
            this.txtImageHeight = new TextBox();
            this.txtImageWidth = new TextBox();
            this.label3 = new Label();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.cboDir = new ComboBox();
            this.btnBrowse = new Button();
            this.panel1 = new Panel();
            this.cboFile = new ComboBox();
            this.label2 = new Label();
            this.splitContainer1 = new SplitContainer();
            this.boxData = new GroupBox();
            this.chkFrequency = new CheckBox();
            this.chkComments = new CheckBox();
            this.chkHeader = new CheckBox();
            this.cboDigitalAnalog = new ComboBox();
            this.btnCopy = new Button();
            this.cboTypeImage = new ComboBox();
            this.cboTypeData = new ComboBox();
            this.label6 = new Label();
            this.tab = new TabControl();
            this.tabPage1 = new TabPage();
            this.splComments = new SplitContainer();
            this.txtComments = new TextBox();
            this.dgv = new DataGridView();
            this.label7 = new Label();
            this.tabPage2 = new TabPage();
            this.pic = new PictureBox();
            this.dlgDir = new FolderBrowserDialog();
            this.toolTip1 = new ToolTip(this.components);
            this.boxImage.SuspendLayout();
            this.panel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.boxData.SuspendLayout();
            this.tab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.splComments.Panel1.SuspendLayout();
            this.splComments.Panel2.SuspendLayout();
            this.splComments.SuspendLayout();
            ((ISupportInitialize)(this.dgv)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((ISupportInitialize)(this.pic)).BeginInit();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(9, 48);
            this.label4.Name = "label4";
            this.label4.Size = new Size(41, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Height:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(9, 22);
            this.label5.Name = "label5";
            this.label5.Size = new Size(38, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Width:";
            // 
            // cboData
            // 
            this.cboData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboData.AutoCompleteCustomSource.AddRange(new String[] {
            "Project",
            "Data",
            "Print Screen"});
            this.cboData.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboData.FormattingEnabled = true;
            this.cboData.Location = new Point(3, 25);
            this.cboData.Name = "cboData";
            this.cboData.Size = new Size(174, 21);
            this.cboData.TabIndex = 8;
            this.cboData.SelectedIndexChanged += new EventHandler(this.cboData_SelectedIndexChanged);
            // 
            // boxImage
            // 
            this.boxImage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.boxImage.Controls.Add(this.txtImageHeight);
            this.boxImage.Controls.Add(this.txtImageWidth);
            this.boxImage.Controls.Add(this.label5);
            this.boxImage.Controls.Add(this.label4);
            this.boxImage.Location = new Point(3, 92);
            this.boxImage.Name = "boxImage";
            this.boxImage.Size = new Size(174, 73);
            this.boxImage.TabIndex = 10;
            this.boxImage.TabStop = false;
            this.boxImage.Text = "Image Size";
            this.boxImage.Visible = false;
            // 
            // txtImageHeight
            // 
            this.txtImageHeight.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtImageHeight.Location = new Point(53, 45);
            this.txtImageHeight.Name = "txtImageHeight";
            this.txtImageHeight.ReadOnly = true;
            this.txtImageHeight.Size = new Size(115, 20);
            this.txtImageHeight.TabIndex = 5;
            // 
            // txtImageWidth
            // 
            this.txtImageWidth.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtImageWidth.Location = new Point(53, 19);
            this.txtImageWidth.Name = "txtImageWidth";
            this.txtImageWidth.ReadOnly = true;
            this.txtImageWidth.Size = new Size(115, 20);
            this.txtImageWidth.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(3, 9);
            this.label3.Name = "label3";
            this.label3.Size = new Size(44, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Source:";
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSave.DialogResult = DialogResult.OK;
            this.btnSave.Location = new Point(540, 32);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(621, 32);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(51, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Location:";
            // 
            // cboDir
            // 
            this.cboDir.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboDir.FormattingEnabled = true;
            this.cboDir.Location = new Point(51, 5);
            this.cboDir.Name = "cboDir";
            this.cboDir.Size = new Size(645, 21);
            this.cboDir.TabIndex = 14;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnBrowse.Location = new Point(702, 3);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(75, 23);
            this.btnBrowse.TabIndex = 15;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cboFile);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnBrowse);
            this.panel1.Controls.Add(this.cboDir);
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 496);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(780, 60);
            this.panel1.TabIndex = 16;
            // 
            // cboFile
            // 
            this.cboFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboFile.FormattingEnabled = true;
            this.cboFile.Location = new Point(51, 32);
            this.cboFile.Name = "cboFile";
            this.cboFile.Size = new Size(483, 21);
            this.cboFile.TabIndex = 17;
            this.cboFile.Leave += new EventHandler(this.cboFile_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 37);
            this.label2.Name = "label2";
            this.label2.Size = new Size(26, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "File:";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = SystemColors.ControlDark;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.boxData);
            this.splitContainer1.Panel1.Controls.Add(this.cboDigitalAnalog);
            this.splitContainer1.Panel1.Controls.Add(this.btnCopy);
            this.splitContainer1.Panel1.Controls.Add(this.cboTypeImage);
            this.splitContainer1.Panel1.Controls.Add(this.cboTypeData);
            this.splitContainer1.Panel1.Controls.Add(this.label6);
            this.splitContainer1.Panel1.Controls.Add(this.cboData);
            this.splitContainer1.Panel1.Controls.Add(this.boxImage);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1MinSize = 150;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = SystemColors.Control;
            this.splitContainer1.Panel2.Controls.Add(this.tab);
            this.splitContainer1.Panel2MinSize = 50;
            this.splitContainer1.Size = new Size(780, 496);
            this.splitContainer1.SplitterDistance = 180;
            this.splitContainer1.TabIndex = 17;
            // 
            // boxData
            // 
            this.boxData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.boxData.Controls.Add(this.chkFrequency);
            this.boxData.Controls.Add(this.chkComments);
            this.boxData.Controls.Add(this.chkHeader);
            this.boxData.Location = new Point(3, 92);
            this.boxData.Name = "boxData";
            this.boxData.Size = new Size(174, 89);
            this.boxData.TabIndex = 19;
            this.boxData.TabStop = false;
            this.boxData.Text = "Save Options";
            // 
            // chkFrequency
            // 
            this.chkFrequency.AutoSize = true;
            this.chkFrequency.Checked = true;
            this.chkFrequency.CheckState = CheckState.Checked;
            this.chkFrequency.Location = new Point(6, 65);
            this.chkFrequency.Name = "chkFrequency";
            this.chkFrequency.Size = new Size(52, 17);
            this.chkFrequency.TabIndex = 24;
            this.chkFrequency.Text = "Label";
            this.chkFrequency.UseVisualStyleBackColor = true;
            this.chkFrequency.CheckedChanged += new EventHandler(this.chkFrequency_CheckedChanged);
            // 
            // chkComments
            // 
            this.chkComments.AutoSize = true;
            this.chkComments.Checked = true;
            this.chkComments.CheckState = CheckState.Checked;
            this.chkComments.Location = new Point(6, 19);
            this.chkComments.Name = "chkComments";
            this.chkComments.Size = new Size(75, 17);
            this.chkComments.TabIndex = 17;
            this.chkComments.Text = "Comments";
            this.chkComments.UseVisualStyleBackColor = true;
            this.chkComments.CheckedChanged += new EventHandler(this.chkComments_CheckedChanged);
            // 
            // chkHeader
            // 
            this.chkHeader.AutoSize = true;
            this.chkHeader.Checked = true;
            this.chkHeader.CheckState = CheckState.Checked;
            this.chkHeader.Location = new Point(6, 42);
            this.chkHeader.Name = "chkHeader";
            this.chkHeader.Size = new Size(61, 17);
            this.chkHeader.TabIndex = 18;
            this.chkHeader.Text = "Header";
            this.chkHeader.UseVisualStyleBackColor = true;
            this.chkHeader.CheckedChanged += new EventHandler(this.chkHeader_CheckedChanged);
            // 
            // cboDigitalAnalog
            // 
            this.cboDigitalAnalog.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboDigitalAnalog.AutoCompleteCustomSource.AddRange(new String[] {
            "Analog data",
            "Digital data"});
            this.cboDigitalAnalog.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboDigitalAnalog.DropDownWidth = 240;
            this.cboDigitalAnalog.FormattingEnabled = true;
            this.cboDigitalAnalog.Items.AddRange(new object[] {
            "Analog data",
            "Digital data"});
            this.cboDigitalAnalog.Location = new Point(3, 187);
            this.cboDigitalAnalog.Name = "cboDigitalAnalog";
            this.cboDigitalAnalog.Size = new Size(174, 21);
            this.cboDigitalAnalog.TabIndex = 16;
            this.cboDigitalAnalog.Visible = false;
            this.cboDigitalAnalog.SelectedIndexChanged += new EventHandler(this.cboDigitalAnalog_SelectedIndexChanged);
            // 
            // btnCopy
            // 
            this.btnCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnCopy.Location = new Point(6, 466);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new Size(120, 23);
            this.btnCopy.TabIndex = 14;
            this.btnCopy.Text = "Copy to clipboard";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new EventHandler(this.btnCopy_Click);
            // 
            // cboTypeImage
            // 
            this.cboTypeImage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboTypeImage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTypeImage.DropDownWidth = 240;
            this.cboTypeImage.FormattingEnabled = true;
            this.cboTypeImage.Location = new Point(3, 65);
            this.cboTypeImage.Name = "cboTypeImage";
            this.cboTypeImage.Size = new Size(174, 21);
            this.cboTypeImage.TabIndex = 13;
            this.cboTypeImage.Visible = false;
            this.cboTypeImage.SelectedIndexChanged += new EventHandler(this.cboTypeImage_SelectedIndexChanged);
            // 
            // cboTypeData
            // 
            this.cboTypeData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboTypeData.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTypeData.DropDownWidth = 240;
            this.cboTypeData.FormattingEnabled = true;
            this.cboTypeData.Location = new Point(3, 65);
            this.cboTypeData.Name = "cboTypeData";
            this.cboTypeData.Size = new Size(174, 21);
            this.cboTypeData.TabIndex = 11;
            this.cboTypeData.SelectedIndexChanged += new EventHandler(this.cboTypeData_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(3, 49);
            this.label6.Name = "label6";
            this.label6.Size = new Size(34, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Type:";
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabPage1);
            this.tab.Controls.Add(this.tabPage2);
            this.tab.Dock = DockStyle.Fill;
            this.tab.Location = new Point(0, 0);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new Size(596, 496);
            this.tab.TabIndex = 2;
            this.tab.SelectedIndexChanged += new EventHandler(this.tab_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.splComments);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(588, 470);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Data";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // splComments
            // 
            this.splComments.Dock = DockStyle.Fill;
            this.splComments.FixedPanel = FixedPanel.Panel1;
            this.splComments.Location = new Point(3, 3);
            this.splComments.Name = "splComments";
            this.splComments.Orientation = Orientation.Horizontal;
            // 
            // splComments.Panel1
            // 
            this.splComments.Panel1.Controls.Add(this.txtComments);
            // 
            // splComments.Panel2
            // 
            this.splComments.Panel2.Controls.Add(this.dgv);
            this.splComments.Size = new Size(582, 464);
            this.splComments.SplitterDistance = 74;
            this.splComments.TabIndex = 2;
            // 
            // txtComments
            // 
            this.txtComments.Dock = DockStyle.Fill;
            this.txtComments.Location = new Point(0, 0);
            this.txtComments.Multiline = true;
            this.txtComments.Name = "txtComments";
            this.txtComments.ReadOnly = true;
            this.txtComments.ScrollBars = ScrollBars.Vertical;
            this.txtComments.Size = new Size(582, 74);
            this.txtComments.TabIndex = 2;
            this.txtComments.Text = "1\r\n2\r\n3\r\n4\r\n";
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Dock = DockStyle.Fill;
            this.dgv.Location = new Point(0, 0);
            this.dgv.Name = "dgv";
            this.dgv.ReadOnly = true;
            this.dgv.Size = new Size(582, 386);
            this.dgv.TabIndex = 0;
            this.dgv.VirtualMode = true;
            this.dgv.CellValueNeeded += new DataGridViewCellValueEventHandler(this.dgv_CellValueNeeded);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = DockStyle.Fill;
            this.label7.Location = new Point(3, 3);
            this.label7.Name = "label7";
            this.label7.Size = new Size(255, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Selected Source does not have data but only image.";
            // 
            // tabPage2
            // 
            this.tabPage2.AutoScroll = true;
            this.tabPage2.BackColor = SystemColors.Control;
            this.tabPage2.Controls.Add(this.pic);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(588, 470);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Image";
            // 
            // pic
            // 
            this.pic.BorderStyle = BorderStyle.FixedSingle;
            this.pic.Location = new Point(3, 3);
            this.pic.Name = "pic";
            this.pic.Size = new Size(391, 213);
            this.pic.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pic.TabIndex = 1;
            this.pic.TabStop = false;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 10000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // FrmOsc2Save
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(784, 562);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 400);
            this.Name = "FrmOsc2Save";
            this.Padding = new Padding(0, 0, 4, 6);
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Oscilloscope - Export";
            this.Shown += new EventHandler(this.FrmOsc2Save_Shown);
            this.VisibleChanged += new EventHandler(this.FrmOsc2Save_VisibleChanged);
            this.FormClosing += new FormClosingEventHandler(this.FrmOsc2Save_FormClosing);
            this.boxImage.ResumeLayout(false);
            this.boxImage.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.boxData.ResumeLayout(false);
            this.boxData.PerformLayout();
            this.tab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.splComments.Panel1.ResumeLayout(false);
            this.splComments.Panel1.PerformLayout();
            this.splComments.Panel2.ResumeLayout(false);
            this.splComments.ResumeLayout(false);
            ((ISupportInitialize)(this.dgv)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((ISupportInitialize)(this.pic)).EndInit();
            this.ResumeLayout(false);

        }
        
        #region Form events

        private void tab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab index 0 is the Data page; any other index counts as the Image page.
            var dataRequested = tab.SelectedIndex == 0;
            cboTypeData.Visible = dataRequested;
            boxData.Visible = dataRequested;
            boxImage.Visible = !dataRequested;
            cboTypeImage.Visible = !dataRequested; 
            // The digital/analog chooser appears only on the Data page and only when the channels
            // use logging.
            cboDigitalAnalog.Visible = Views.pModel.pChannels.UseLog && dataRequested;
            DoFile();
        }

        private void cboData_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DoUpdate();
        }

        private void cboTypeData_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DoUpdate();
        }

        private void cboTypeImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DoFile();
        }

        private void cboFile_Leave(object sender, EventArgs e)
        {
            this.DoFile();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (this.dlgDir.ShowDialog(this) == DialogResult.OK)
            {
                // An existing entry is removed first, so re-picking a folder moves it to the top
                // instead of listing it twice.
                if (this.cboDir.Items.Contains(this.dlgDir.SelectedPath) == true)
                {
                    this.cboDir.Items.RemoveAt(this.cboDir.Items.IndexOf(this.dlgDir.SelectedPath));
                }
                this.cboDir.Items.Insert(0, this.dlgDir.SelectedPath);
                // The history is capped at 10 entries. Inserting an 11th new folder drops the last
                // and oldest one.
                if (this.cboDir.Items.Count > 10)
                {
                    this.cboDir.Items.RemoveAt(this.cboDir.Items.Count - 1);
                }
                this.cboDir.SelectedIndex = 0;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {

        }

        private void FrmOsc2Save_VisibleChanged(object sender, EventArgs e)
        {
            // DoFile runs only when the form is shown, not when it is hidden.
            if (this.Visible == true)
            {
                this.DoFile();
            }
        }

        private void FrmOsc2Save_Shown(object sender, EventArgs e)
        {
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Copy();
        }

        #endregion

        private void cboDigitalAnalog_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made while the combo is disabled do not trigger DoUpdate.
            if (cboDigitalAnalog.Enabled)
            {
                DoUpdate();
            }
        }
    }
}
