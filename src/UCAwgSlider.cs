/*
 * A panel for one parameter node: a check box that shows or hides it, a value combo, max and min
 * combos, and a vertical track bar between Max and Min labels. Data flows both ways. Dragging the
 * bar writes Slider.Value, while the node's slider, range and value events move or re-range the
 * bar, and its enabled event enables the controls. Unchecking the box collapses the panel to its
 * check box. Dispose removes the four delegates the constructor subscribed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCAwgSlider : UserControl
    {
        /// <summary>
        /// The node every control here reads from and writes to.
        /// </summary>
        OOAwgBasicNode Value;

        /// <summary>
        /// Kept so Dispose can remove exactly these handlers.
        /// </summary>
        SimpleEvent pEventSlider;
        SimpleEvent pEventSliderMinMax;
        SimpleEvent pEventEnabled;
        SimpleEvent pEventValue;
        public OOCbo cboValue;
        public OOCbo cboMax;
        public OOCbo cboMin;
        TrackBar scb;
        Label lblMax;
        public CheckBox chk;
        TableLayoutPanel tableLayoutPanel1;
        Label lblMin;
        public TableLayoutPanel tlp;
        private System.ComponentModel.IContainer components;

        //*************************************************************
        //*************************************************************
        //constructors
        public UCAwgSlider(OOAwgBasicNode Value, OODrawStyle DrawStyle)
        {
            try
            {
                this.Value = Value;

                // Both panels are created before InitializeComponent because it fills them but
                // does not create them. Layout of tlp: check box in row 0, value combo in row 1
                // across both columns, max in row 2, bar in row 3, min in row 4, with the label
                // panel in column 0 over rows 2-4.
                tlp = new TableLayoutPanel2();
                tableLayoutPanel1 = new TableLayoutPanel2();
                InitializeComponent();

                this.Dock = DockStyle.Fill;

                cboValue = new OOCbo(Value.Value, DrawStyle, System.Windows.Forms.DockStyle.Top, System.Windows.Forms.FlatStyle.Standard);
                cboValue.Margin = new Padding(0, 0, 0, 4);
                tlp.Controls.Add(cboValue, 0, 1);
                tlp.SetColumnSpan(cboValue, 2);

                cboMax = new OOCbo(Value.Max, DrawStyle);
                cboMax.DefaultBackColor = SystemColors.Control;
                cboMax.Margin = new Padding(0, 0, 0, 4);
                tlp.Controls.Add(cboMax, 1, 2);

                cboMin = new OOCbo(Value.Min, DrawStyle);
                cboMin.DefaultBackColor = SystemColors.Control;
                cboMin.Margin = new Padding(0, 0, 0, 4);
                tlp.Controls.Add(cboMin, 1, 4);

                pEventSlider = new SimpleEvent(OnEventSlider);
                Value.Slider.Event += pEventSlider;
                pEventSliderMinMax = new SimpleEvent(OnEventSliderMinMax);
                Value.Slider.EventMinMax += pEventSliderMinMax;

                pEventEnabled = new SimpleEvent(OnEventEnabled);
                Value.Value.EventEnabled += pEventEnabled;
                pEventValue = new SimpleEvent(OnEventValue);
                Value.Value.Event += pEventValue;

                Value.Slider.Tip(scb);
                Utils.Helper.Add(chk, "Show/hide parameter");

                // When the node's state differs from the designer default (checked), this raises
                // chk_CheckedChanged, which sets visibility now that the combos exist.
                chk.Checked = Value.Checked;
                chk.Text = Value.Name;

                // The range is set before the position, so the position is clamped to the node's
                // range rather than the designer's 0..1000.
                OnEventSliderMinMax();
                OnEventSlider();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Creates only the check box, track bar and labels. Adding tlp to this control raises
        /// tlp.ParentChanged, which runs chk_CheckedChanged before the combos exist; this is why
        /// that handler checks them for null.
        /// </summary>
        private void InitializeComponent()
        {
            this.chk = new System.Windows.Forms.CheckBox();
            this.scb = new System.Windows.Forms.TrackBar();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.tlp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scb)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // chk
            // 
            this.chk.AutoSize = true;
            this.chk.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chk.Checked = true;
            this.chk.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tlp.SetColumnSpan(this.chk, 2);
            this.chk.Dock = System.Windows.Forms.DockStyle.Top;
            this.chk.Location = new System.Drawing.Point(0, 0);
            this.chk.Margin = new System.Windows.Forms.Padding(0);
            this.chk.Name = "chk";
            this.chk.Size = new System.Drawing.Size(85, 17);
            this.chk.TabIndex = 1;
            this.chk.Text = "Amplitude";
            this.chk.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chk.CheckedChanged += new System.EventHandler(this.chk_CheckedChanged);
            // 
            // tlp
            // 
            this.tlp.ColumnCount = 2;
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlp.Controls.Add(this.scb, 1, 3);
            this.tlp.Controls.Add(this.tableLayoutPanel1, 0, 2);
            this.tlp.Controls.Add(this.chk, 0, 0);
            this.tlp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlp.Location = new System.Drawing.Point(0, 0);
            this.tlp.Margin = new System.Windows.Forms.Padding(2);
            this.tlp.Name = "tlp";
            this.tlp.RowCount = 5;
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlp.Size = new System.Drawing.Size(85, 225);
            this.tlp.TabIndex = 0;
            this.tlp.ParentChanged += new System.EventHandler(this.chk_CheckedChanged);
            this.tlp.Resize += new System.EventHandler(this.tlp_Resize);
            // 
            // scb
            // 
            this.scb.AutoSize = false;
            this.scb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scb.Location = new System.Drawing.Point(16, 17);
            this.scb.Margin = new System.Windows.Forms.Padding(0);
            this.scb.Maximum = 1000;
            this.scb.Name = "scb";
            this.scb.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.scb.Size = new System.Drawing.Size(69, 208);
            this.scb.TabIndex = 0;
            this.scb.TickFrequency = 20;
            this.scb.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.scb.Scroll += new System.EventHandler(this.scb_Scroll);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.lblMin, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblMax, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 17);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tlp.SetRowSpan(this.tableLayoutPanel1, 3);
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(16, 208);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblMin.Location = new System.Drawing.Point(0, 169);
            this.lblMin.Margin = new System.Windows.Forms.Padding(0);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(16, 39);
            this.lblMin.TabIndex = 0;
            this.lblMin.Text = "M\r\ni\r\nn\r\n";
            this.lblMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMax
            // 
            this.lblMax.AutoSize = true;
            this.lblMax.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMax.Location = new System.Drawing.Point(0, 0);
            this.lblMax.Margin = new System.Windows.Forms.Padding(0);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(16, 39);
            this.lblMax.TabIndex = 1;
            this.lblMax.Text = "M\r\na\r\nx\r\n";
            this.lblMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UCAwgSlider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlp);
            this.Name = "UCAwgSlider";
            this.Size = new System.Drawing.Size(85, 225);
            this.tlp.ResumeLayout(false);
            this.tlp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scb)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The slider follows the node's 0..1000 track value.
        /// </summary>
        private void OnEventSlider()
        {
            // Rounds, then clamps to the bar's range, because TrackBar.Value throws outside
            // Minimum..Maximum. Example: 1200.4 with a maximum of 1000 becomes 1000. The value is
            // assigned only when it changes.
            int i = (int)Math.Round(Value.Slider.Value);
            if (i < scb.Minimum)
                i = scb.Minimum;
            if (i > scb.Maximum)
                i = scb.Maximum;
            if (scb.Value != i)
                scb.Value = i;
        }

        private void OnEventSliderMinMax()
        {
            // The casts truncate fractional bounds. The position is then re-clamped to the new
            // range.
            scb.Minimum = (int)Value.Slider.Min;
            scb.Maximum = (int)Value.Slider.Max;
            OnEventSlider();
        }

        /// <summary>
        /// The range boxes and the slider are usable only while the value is; the check box shows
        /// the node's Checked state, which LoadSettings may have changed.
        /// </summary>
        private void OnEventEnabled()
        {
            bool f = Value.Value.Enabled;
            scb.Enabled = f;
            if (cboMax != null)
                cboMax.Enabled = f;
            if (cboMin != null)
                cboMin.Enabled = f;
            if (chk.Checked != Value.Checked)
                chk.Checked = Value.Checked;
        }

        private void OnEventValue()
        {
            OnEventSlider();
        }

        /// <summary>
        /// Unchecked, the parameter shrinks to its check box: the range boxes and the slider are
        /// hidden and the column in the parent table becomes as narrow as the check box. Also
        /// called when the panel is put into its table.
        /// </summary>
        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            // Returns early when no node is attached.
            if (Value == null)
                return;
            Value.Checked = chk.Checked;
            scb.Visible = chk.Checked;
            tableLayoutPanel1.Visible = chk.Checked;
            if (cboMax != null)
                cboMax.Visible = chk.Checked;
            if (cboMin != null)
                cboMin.Visible = chk.Checked;
            if (cboValue != null)
                cboValue.Visible = chk.Checked;
            // The column is left alone when tlp is not in a TableLayoutPanel or has no valid
            // column (for example, -1).
            TableLayoutPanel p = tlp.Parent as TableLayoutPanel;
            if (p != null)
            {
                int col = p.GetColumn(tlp);
                if (col >= 0 && col < p.ColumnStyles.Count)
                {
                    if (chk.Checked)
                    {
                        p.ColumnStyles[col].SizeType = SizeType.Percent;
                        p.ColumnStyles[col].Width = 16.5F;
                    }
                    else
                    {
                        p.ColumnStyles[col].SizeType = SizeType.Absolute;
                        // Example: a 17 px check box gives a fixed 21 px column; checked again,
                        // the column goes back to 16.5 percent.
                        p.ColumnStyles[col].Width = chk.Height + 4;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the tick marks about 8 pixels apart.
        /// </summary>
        private void tlp_Resize(object sender, EventArgs e)
        {
            // The height is floored at 1 to avoid dividing by zero. Example: range 0..1000 on a
            // 208 px bar gives 8000 / 208 = 38 in integer division. The outer Max keeps the
            // frequency at least 1 when the bar is taller than 8 pixels per step.
            int h = Math.Max(scb.Height, 1);
            scb.TickFrequency = Math.Max(1, (scb.Maximum - scb.Minimum) * 8 / h);
        }

        private void scb_Scroll(object sender, EventArgs e)
        {
            // Scroll is raised by user moves, not by setting scb.Value in code, so OnEventSlider's
            // assignment does not echo back here.
            Value.Slider.Value = scb.Value;
        }

        /// <summary>
        /// Same unhooking pattern as the subscriptions: each delegate is removed from its event and
        /// nulled, and finally still disposes the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (pEventSlider != null)
                    {
                        Value.Slider.Event -= pEventSlider;
                        pEventSlider = null;
                    }
                    if (pEventSliderMinMax != null)
                    {
                        Value.Slider.EventMinMax -= pEventSliderMinMax;
                        pEventSliderMinMax = null;
                    }
                    if (pEventEnabled != null)
                    {
                        Value.Value.EventEnabled -= pEventEnabled;
                        pEventEnabled = null;
                    }
                    if (pEventValue != null)
                    {
                        Value.Value.Event -= pEventValue;
                        pEventValue = null;
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
