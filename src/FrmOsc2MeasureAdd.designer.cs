#pragma warning disable 109
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmOsc2MeasureAdd : global::System.Windows.Forms.Form
    {
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblHelp;
        public System.Windows.Forms.ListBox lstMode;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.ListBox cboChannel;
        public System.Windows.Forms.TreeView treeType;
        private System.Windows.Forms.TextBox txtTip;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TextBox txtValue;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton btnAdd;
        private System.ComponentModel.Container components;
        private Instrumentation.OOScopeView pView;
        private System.Windows.Forms.DataGridView dgvSelection;
        private int idxInsert;
        private System.EventHandler EventSelectionChanged;
        private SimpleEventObject EventChannelAdd;
        private SimpleEventObject EventChannelRemove;
        private System.Windows.Forms.TreeNode nodeGlobal;
        private System.Windows.Forms.TreeNode nodeVertical;
        private System.Windows.Forms.TreeNode nodeHorizontal;
        private System.Windows.Forms.TreeNode nodeCursor;
        private System.Windows.Forms.TreeNode nodeTimeCursor;
        private System.Windows.Forms.TreeNode nodeOthers;
        private SimpleEvent pEventStyle;
        public FrmOsc2MeasureAdd(Instrumentation.OOScopeView pView, System.Windows.Forms.DataGridView dgvSelection, int idxInsert)
        {
            bool _b1 = false;
            try
            {
                this.pView = pView;
                this.dgvSelection = dgvSelection;
                this.idxInsert = idxInsert;

                this.InitializeComponent();
                this.Icon = Utils.imgList.DigiIcon;
                this.btnAdd.Image = Utils.imgList["plus"];
                if (idxInsert >= 0)
                {
                    this.Text = "Insert Measurement";
                }

                this.EventSelectionChanged = new System.EventHandler(this.dgv_SelectionChanged);
                this.dgvSelection.SelectionChanged += this.EventSelectionChanged;

                this.cboChannel.Items.Add("Global");
                for (int i = 0; i < this.pView.pChannels.Count; i++)
                {
                    this.cboChannel.Items.Add(this.pView.pChannels[i].LName);
                }
                this.EventChannelAdd = new SimpleEventObject(this.OnEventChannelAdd);
                this.pView.pChannels.EventChannelAdd += this.EventChannelAdd;
                this.EventChannelRemove = new SimpleEventObject(this.OnEventChannelRemove);
                this.pView.pChannels.EventChannelRemove += this.EventChannelRemove;

                this.nodeGlobal = this.NewNode("Time", "");
                this.nodeGlobal.Nodes.Add(this.NewNode("Date", "Date and time of the acquisition."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Sample frequency", "Sample frequency."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Sample first", "Index of the first sample."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Sample last", "Index of the last sample."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Sample range", "Number of samples."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Time first", "Time position of the first sample."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Time last", "Time position of the last sample."));
                this.nodeGlobal.Nodes.Add(this.NewNode("Time range", "Time range of the samples."));

                this.nodeVertical = this.NewNode("Vertical", "Vertical-axis measurements");
                this.nodeVertical.Nodes.Add(this.NewNode("Maximum", "The absolute largest value."));
                this.nodeVertical.Nodes.Add(this.NewNode("Minimum", "The absolute smallest value."));
                this.nodeVertical.Nodes.Add(this.NewNode("Average", "The average of sample values."));
                this.nodeVertical.Nodes.Add(this.NewNode("Peak to Peak", "The difference between the extreme Maximum and Minimum values."));
                this.nodeVertical.Nodes.Add(this.NewNode("High", "Pulse top settled value according to the histogram."));
                this.nodeVertical.Nodes.Add(this.NewNode("Low", "Pulse bottom settled value according to the histogram."));
                this.nodeVertical.Nodes.Add(this.NewNode("Middle", "The middle value of the pulse between top (High) and bottom (Low) settled values."));
                this.nodeVertical.Nodes.Add(this.NewNode("Amplitude", "Half of the difference between the pulse top (High) and bottom (Low) settled values."));
                this.nodeVertical.Nodes.Add(this.NewNode("Overshoot", "(Peak2Peak/2 - Amplitude) / Amplitude"));
                this.nodeVertical.Nodes.Add(this.NewNode("Rise Overshoot", "(Maximum - High) / Amplitude"));
                this.nodeVertical.Nodes.Add(this.NewNode("Fall Overshoot", "(Low - Minimum) / Amplitude"));
                this.nodeVertical.Nodes.Add(this.NewNode("DC RMS", "Direct Current Root Mean Square. The entire power contained within the signal including AC and DC components."));
                this.nodeVertical.Nodes.Add(this.NewNode("AC RMS", "Alternating Current Root Mean Square. The AC RMS is used to characterize AC signals by subtracting out the DC power and leaving only the AC power component."));

                this.nodeHorizontal = this.NewNode("Horizontal", "Horizontal-axis measurements");
                this.nodeHorizontal.Nodes.Add(this.NewNode("Cycles", "Number of full cycles. The low and high logic levels are considered exceeding the Middle value."));
                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Frequency Avg.",
                        "Frequency",
                        "The average frequency of the signal taking the Middle value as threshold level."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Frequency Avg.", 
                        "Average",
                        "The average frequency of the signal taking the Middle value as threshold level."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Frequency Min.",
                        "Minimum",
                        "The minimum frequency of the signal taking the Middle value as threshold level."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Frequency Max.",
                        "Maximum",
                        "The maximum frequency of the signal taking the Middle value as threshold level."
                    ));
                }

                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Period Avg.",
                        "Period",
                        "The average period of the signal taking the Middle value as threshold level."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Period Avg.",
                        "Average",
                        "The average period of the signal taking the Middle value as threshold level."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Period Min.",
                        "Minimum",
                        "The minimum period of the signal taking the Middle value as threshold level."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Period Max.",
                        "Maximum",
                        "The maximum period of the signal taking the Middle value as threshold level."
                    ));
                }

                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Pos Duty Avg.",
                        "Positive Duty",
                        "The average positive duty cycle."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Pos Duty Avg.",
                        "Average",
                        "The average positive duty cycle."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Pos Duty Min.",
                        "Minimum",
                        "The minimum positive duty cycle."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Pos Duty Max.",
                        "Maximum",
                        "The maximum positive duty cycle."
                    ));
                }

                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Neg Duty Avg.",
                        "Negative Duty",
                        "The average negative duty cycle."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Neg Duty Avg.",
                        "Average",
                        "The average negative duty cycle."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Neg Duty Min.",
                        "Minimum",
                        "The minimum negative duty cycle."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Neg Duty Max.",
                        "Maximum",
                        "The maximum negative duty cycle."
                    ));
                }

                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Pos Width Avg.",
                        "Positive Width",
                        "The average positive pulse width."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Pos Width Avg.",
                        "Average",
                        "The average positive pulse width."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Pos Width Min.",
                        "Minimum",
                        "The minimum positive pulse width."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Pos Width Max.",
                        "Maximum",
                        "The maximum positive pulse width."
                    ));
                }

                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Neg Width Avg.",
                        "Negative Width",
                        "The average negative pulse width."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Neg Width Avg.",
                        "Average",
                        "The average negative pulse width."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Neg Width Min.",
                        "Minimum",
                        "The minimum negative pulse width."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Neg Width Max.",
                        "Maximum",
                        "The maximum negative pulse width."
                    ));
                }
                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Rise Time Avg.",
                        "Rise Time",
                        "The average rise time."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Rise Time Avg.",
                        "Average",
                        "The average rise time."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Rise Time Min.",
                        "Minimum",
                        "The minimum rise time."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Rise Time Max.",
                        "Maximum",
                        "The maximum rise time."
                    ));
                }
                {
                    TreeNode _t1 = this.NewNode
                    (
                        "Fall Time Avg.",
                        "Fall Time",
                        "The average fall time."
                    );
                    this.nodeHorizontal.Nodes.Add(_t1);
                    _t1.Nodes.Add(this.NewNode(
                        "Fall Time Avg.",
                        "Average",
                        "The average fall time."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Fall Time Min.",
                        "Minimum",
                        "The minimum fall time."
                    ));
                    _t1.Nodes.Add(this.NewNode(
                        "Fall Time Max.",
                        "Maximum",
                        "The maximum fall time."
                    ));
                }

                this.nodeOthers = this.NewNode("Device", "");
                this.nodeOthers.Nodes.Add(this.NewNode(
                    "Offset", 
                    "The actual physical offset of the device."
                ));
                this.nodeOthers.Nodes.Add(this.NewNode(
                    "Range", 
                    "Acquisition limit relative to the offset."
                ));
                if (Utils.AttilaTheHun)
                {
                    this.nodeOthers.Nodes.Add(this.NewNode(
                        "Gain Index",
                        "Gain value for ADC."
                    ));
                    this.nodeOthers.Nodes.Add(this.NewNode(
                        "Offset Index",
                        "Offset value for DAC."
                    ));
                }
                this.nodeOthers.Nodes.Add(this.NewNode(
                        "Limit Low", 
                        "The low limit of the acquisition."
                ));
                this.nodeOthers.Nodes.Add(this.NewNode(
                        "Limit High", 
                        "The high limit of the acquisition."
                ));
                this.nodeOthers.Nodes.Add(this.NewNode(
                        "Resolution", 
                        "Resolution of the acquisition."
                ));
                this.nodeOthers.Nodes.Add(this.NewNode(
                        "ADC bits", 
                        "The number of bits of the analog-to-digital converter."
                ));
                this.nodeOthers.Nodes.Add(this.NewNode(
                        "Dynamic range",
                        "Dynamic range."
                ));

                this.nodeCursor = this.NewNode("Cursor", "");
                this.nodeCursor.Nodes.Add(this.NewNode(
                    "Top", 
                    "Level on top."
                ));
                this.nodeCursor.Nodes.Add(this.NewNode(
                    "Bottom", 
                    "Level on bottom."
                ));
                this.nodeCursor.Nodes.Add(this.NewNode(
                    "Vertical Delta", 
                    "Vertical level delta."
                ));
                this.nodeCursor.Nodes.Add(this.NewNode(
                    "Left", 
                    "Level on left."
                ));
                this.nodeCursor.Nodes.Add(this.NewNode(
                    "Right", 
                    "Level on right."
                ));
                this.nodeCursor.Nodes.Add(this.NewNode(
                    "Horizontal Delta", 
                    "Horizontal level difference."
                ));

                this.nodeTimeCursor = this.NewNode("Cursor", "");
                this.nodeTimeCursor.Nodes.Add(this.NewNode(
                    "Left", 
                    "Time cursor position on left."
                ));
                this.nodeTimeCursor.Nodes.Add(this.NewNode(
                    "Right", 
                    "Time cursor position on right."
                ));
                this.nodeTimeCursor.Nodes.Add(this.NewNode(
                    "Delta", 
                    "Time cursor position delta."
                ));
                this.nodeTimeCursor.Nodes.Add(this.NewNode(
                    "1/Delta", 
                    "Time cursor position delta in frequency."
                ));

                this.pEventStyle = new SimpleEvent(this.OnEventStyle);
                this.pView.pChannels.DrawStyle.EventStyle += this.pEventStyle;

                int _t2;
                if (this.pView.Top) {
                    _t2 = 1;
                }
                else {
                    _t2 = 0;
                }
                this.lstMode.SelectedIndex = _t2;
                if (this.cboChannel.Items.Count > 1)
                {
                    this.cboChannel.SelectedIndex = 1;
                }

                this.OnEventStyle();
                _b1 = true;
            }
            finally
            {
                if (! _b1)
                {
                    base.Dispose(true);
                }
            }
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Instrumentation.FrmOsc2MeasureAdd));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cboChannel = new System.Windows.Forms.ListBox();
            this.treeType = new System.Windows.Forms.TreeView();
            this.txtTip = new System.Windows.Forms.TextBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.lstMode = new System.Windows.Forms.ListBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblHelp = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Type:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Channel:";
            // 
            // cboChannel
            // 
            this.cboChannel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboChannel.FormattingEnabled = true;
            this.cboChannel.Location = new System.Drawing.Point(0, 13);
            this.cboChannel.Name = "cboChannel";
            this.cboChannel.Size = new System.Drawing.Size(80, 147);
            this.cboChannel.TabIndex = 24;
            this.cboChannel.SelectedIndexChanged += new System.EventHandler(this.cboChannel_SelectedIndexChanged);
            // 
            // treeType
            // 
            this.treeType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeType.HideSelection = false;
            this.treeType.Location = new System.Drawing.Point(0, 13);
            this.treeType.Name = "treeType";
            this.treeType.Size = new System.Drawing.Size(174, 196);
            this.treeType.TabIndex = 26;
            this.treeType.TabStop = false;
            this.treeType.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeType_NodeMouseDoubleClick);
            this.treeType.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeType_AfterSelect);
            // 
            // txtTip
            // 
            this.txtTip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTip.Location = new System.Drawing.Point(0, 25);
            this.txtTip.Multiline = true;
            this.txtTip.Name = "txtTip";
            this.txtTip.ReadOnly = true;
            this.txtTip.Size = new System.Drawing.Size(260, 71);
            this.txtTip.TabIndex = 27;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.panel4);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.txtTip);
            this.splitContainer1.Panel2.Controls.Add(this.toolStrip2);
            this.splitContainer1.Size = new System.Drawing.Size(260, 340);
            this.splitContainer1.SplitterDistance = 238;
            this.splitContainer1.SplitterWidth = 6;
            this.splitContainer1.TabIndex = 28;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.cboChannel);
            this.splitContainer2.Panel1.Controls.Add(this.lstMode);
            this.splitContainer2.Panel1.Controls.Add(this.label2);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.treeType);
            this.splitContainer2.Panel2.Controls.Add(this.label1);
            this.splitContainer2.Size = new System.Drawing.Size(260, 209);
            this.splitContainer2.SplitterDistance = 80;
            this.splitContainer2.SplitterWidth = 6;
            this.splitContainer2.TabIndex = 0;
            // 
            // lstMode
            // 
            this.lstMode.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lstMode.FormattingEnabled = true;
            this.lstMode.Items.AddRange(new object[] {
            "Selection",
            "Visible",
            "Full"});
            this.lstMode.Location = new System.Drawing.Point(0, 166);
            this.lstMode.Name = "lstMode";
            this.lstMode.Size = new System.Drawing.Size(80, 43);
            this.lstMode.TabIndex = 25;
            this.lstMode.SelectedIndexChanged += new System.EventHandler(this.lstMode_SelectedIndexChanged);
            // 
            // panel4
            // 
            this.panel4.AutoSize = true;
            this.panel4.Controls.Add(this.txtValue);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(0, 209);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(260, 29);
            this.panel4.TabIndex = 29;
            // 
            // txtValue
            // 
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtValue.Location = new System.Drawing.Point(56, 6);
            this.txtValue.Name = "txtValue";
            this.txtValue.ReadOnly = true;
            this.txtValue.Size = new System.Drawing.Size(201, 20);
            this.txtValue.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Left;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 29);
            this.label3.TabIndex = 0;
            this.label3.Text = "Value:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd});
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(260, 25);
            this.toolStrip2.Stretch = true;
            this.toolStrip2.TabIndex = 29;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // btnAdd
            // 
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(171, 22);
            this.btnAdd.Text = "Add selected measurement";
            this.btnAdd.ToolTipText = "Add selected measurement";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblHelp});
            this.statusStrip1.Location = new System.Drawing.Point(0, 340);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(260, 22);
            this.statusStrip1.TabIndex = 29;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblHelp
            // 
            this.lblHelp.IsLink = true;
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new System.Drawing.Size(32, 17);
            this.lblHelp.Text = "Help";
            this.lblHelp.ToolTipText = "Open Help";
            this.lblHelp.Click += new System.EventHandler(this.lblHelp_Click);
            // 
            // FrmOsc2MeasureAdd
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 362);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmOsc2MeasureAdd";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Add Measurement";
            this.Deactivate += new System.EventHandler(this.FrmOsc2MeasureAdd_Deactivate);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            this.splitContainer2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private TreeNode NewNode(string szName, string szLegend)
        {
            TreeNode _ret;

            _ret = this.NewNode(szName, szName, szLegend);

            return _ret;

        }
    }
}
