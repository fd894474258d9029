/*
 * A dock page listing measurements in a read-only, full-row-select grid under a toolbar with Add,
 * Remove, Up and Down buttons. The constructor swaps in images from Utils.imgList, registers help
 * keys and subscribes to the view's channel-removal event. Mouse and key events of the grid and
 * the button clicks go to handlers of this class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2Measurements: UserControl
    {
        OOScopeView pView;
        OOScopeControl ctrl;
        UCDockManager dockmanager;
        SimpleEventObject EventChannelRemove;
        private DataGridViewTextBoxColumn colCCh;
        private DataGridViewTextBoxColumn colMode;
        private DataGridViewTextBoxColumn Ch;
        private DataGridViewTextBoxColumn what;
        private DataGridViewTextBoxColumn Value;
        public DataGridView dgv;
        public ToolStrip toolStrip2;
        private ToolStripButton btnAdd;
        private ToolStripButton btnRemove;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnUp;
        private ToolStripButton btnDown;
        FrmOsc2MeasureAdd frmAdd;
        private System.ComponentModel.Container components;
        public Point pDgv;
        public int pDgvRow;
        public bool fAnyOrder;
        public UCOsc2Measurements(OOScopeControl ctrl, UCDockManager dockmanager, OOScopeView pView)
        {
            try
            {
                this.dockmanager = dockmanager;
                this.pView = pView;
                this.ctrl = ctrl;

                this.InitializeComponent();
                // Set after InitializeComponent so these images replace the designer's resource
                // images.
                this.btnAdd.Image = Utils.imgList["plus"];
                this.btnRemove.Image = Utils.imgList["delete"];
                this.btnUp.Image = Utils.imgList["up"];
                this.btnDown.Image = Utils.imgList["down"];

                this.Dock = DockStyle.Fill;

                this.EventChannelRemove = new SimpleEventObject(this.OnEventChannelRemove);
                pView.pChannels.EventChannelRemove += this.EventChannelRemove;

                Utils.Helper.Add(this.dgv, "osc.view.measure");
                Utils.Helper.Add(this.btnAdd, "osc.view.measure.add");
                Utils.Helper.Add(this.btnRemove, "osc.view.measure.remove");
                Utils.Helper.Add(this.btnUp, "osc.view.measure.up");
                Utils.Helper.Add(this.btnDown, "osc.view.measure.down");
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Columns share the grid width by FillWeight except colCCh, fixed at 8 pixels: Mode about
        /// 30, Ch about 56, Name and Value about 157 each. The toolbar is added after the grid, so
        /// it docks first at the top and the filled grid takes the room below.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCOsc2Measurements));
            this.dgv = new System.Windows.Forms.DataGridView();
            this.colCCh = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Ch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.what = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colCCh,
            this.colMode,
            this.Ch,
            this.what,
            this.Value});
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Location = new System.Drawing.Point(0, 25);
            this.dgv.Name = "dgv";
            this.dgv.ReadOnly = true;
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowHeadersWidth = 20;
            this.dgv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(160, 188);
            this.dgv.TabIndex = 1;
            this.dgv.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DoDgvDown);
            this.dgv.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DoDgvMove);
            this.dgv.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_CellMouseDown);
            this.dgv.Leave += new System.EventHandler(this.dgv_Leave);
            this.dgv.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DoDgvUp);
            this.dgv.MouseLeave += new System.EventHandler(this.dgv_MouseLeave);
            this.dgv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyDown);
            this.dgv.SelectionChanged += new System.EventHandler(this.dgv_SelectionChanged);
            this.dgv.MouseEnter += new System.EventHandler(this.dgv_MouseEnter);
            // 
            // colCCh
            // 
            this.colCCh.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colCCh.FillWeight = 10F;
            this.colCCh.HeaderText = "";
            this.colCCh.Name = "colCCh";
            this.colCCh.ReadOnly = true;
            this.colCCh.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colCCh.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colCCh.Width = 8;
            // 
            // colMode
            // 
            this.colMode.FillWeight = 30.45686F;
            this.colMode.HeaderText = "";
            this.colMode.Name = "colMode";
            this.colMode.ReadOnly = true;
            // 
            // Ch
            // 
            this.Ch.FillWeight = 56.2756F;
            this.Ch.HeaderText = "Ch";
            this.Ch.Name = "Ch";
            this.Ch.ReadOnly = true;
            // 
            // what
            // 
            this.what.FillWeight = 156.6338F;
            this.what.HeaderText = "Name";
            this.what.Name = "what";
            this.what.ReadOnly = true;
            // 
            // Value
            // 
            this.Value.FillWeight = 156.6338F;
            this.Value.HeaderText = "Value";
            this.Value.MinimumWidth = 10;
            this.Value.Name = "Value";
            this.Value.ReadOnly = true;
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnRemove,
            this.toolStripSeparator1,
            this.btnUp,
            this.btnDown});
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(160, 25);
            this.toolStrip2.Stretch = true;
            this.toolStrip2.TabIndex = 2;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // btnAdd
            // 
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(49, 22);
            this.btnAdd.Text = "Add";
            this.btnAdd.ToolTipText = "Add measurements";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRemove.Image = ((System.Drawing.Image)(resources.GetObject("btnRemove.Image")));
            this.btnRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(23, 22);
            this.btnRemove.Text = "Remove";
            this.btnRemove.ToolTipText = "Remove selected measurements (Del)";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(23, 22);
            this.btnUp.Text = "Up";
            this.btnUp.ToolTipText = "Move selected measurements up";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(23, 22);
            this.btnDown.Text = "Down";
            this.btnDown.ToolTipText = "Move selected measurements down";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // UCOsc2Measurements
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Controls.Add(this.toolStrip2);
            this.Name = "UCOsc2Measurements";
            this.Size = new System.Drawing.Size(160, 213);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private void dgv_Leave(object sender, EventArgs e)
        {
        }

        void dgv_MouseLeave(object sender, EventArgs e)
        {
            DoHL(false);
        }
        /// <summary>
        /// Cleanup runs inside try so the base disposal happens even if it throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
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
