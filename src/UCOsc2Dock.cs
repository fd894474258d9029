/*
 * A dockable frame for a panel: a title strip with close and float buttons sits above a fill panel
 * for the hosted content, with thin splitter panels on the right and bottom edges for resizing
 * with the mouse. The constructor receives a bottom flow panel and two tab controls and remembers
 * the bottom panel as the container to return to when the float button is unchecked. DockParent
 * reports where the control currently sits, and SizeBottom, SizeWindow, DockState, Docked and
 * TitlePlus read or apply size, placement and title according to that location. A splitter drag
 * sets a direction flag on mouse down, mouse moves read it, and mouse up clears it.
 */
namespace Instrumentation
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Threading;

    public partial class UCOsc2Dock : global::System.Windows.Forms.UserControl
    {
        private global::System.Windows.Forms.Form frmParent;
        private global::System.Windows.Forms.TabControl tabLeft;
        private global::System.Windows.Forms.TabControl tabRight;
        private global::System.Windows.Forms.FlowLayoutPanel pnlBottom;
        private global::System.Windows.Forms.TabPage tab;
        private FrmOsc2Dock frmDock;
        private global::System.Windows.Forms.Panel splitRight;
        private global::System.Windows.Forms.Panel splitRightBottom;
        private global::System.Windows.Forms.Panel splitBottom;
        private global::System.Windows.Forms.Panel splitBottomRight;
        public global::System.Windows.Forms.Panel pnlFill;
        /// <summary>
        /// Container the control returns to when the float button is unchecked; the constructor
        /// sets it to the bottom panel.
        /// </summary>
        private object parentDock;
        /// <summary>
        /// Size kept for the bottom panel while the control is elsewhere; 300 by 300 until set.
        /// </summary>
        private global::System.Drawing.Size sizeBottom;
        /// <summary>
        /// Size for a floating window while no floating form exists; 400 by 400 until set.
        /// </summary>
        private global::System.Drawing.Size sizeWindow;
        public global::System.Windows.Forms.ToolStrip toolStrip1;
        public global::System.Windows.Forms.ToolStripButton btnClose;
        public global::System.Windows.Forms.ToolStripLabel lblTitle;
        public global::System.Windows.Forms.ToolStripButton btnDock;
        private global::System.ComponentModel.Container components;
        /// <summary>
        /// Add and remove are Synchronized, so they lock on the instance and concurrent
        /// subscriptions cannot lose a handler.
        /// </summary>
        public event global::System.EventHandler Closed
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.closedHandler = (global::System.EventHandler)Delegate.Combine(this.closedHandler, value); }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.closedHandler = (global::System.EventHandler)Delegate.Remove(this.closedHandler, value); }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        protected void raise_Closed(object value0, global::System.EventArgs value1)
        {
            // Copies the delegate to a local so a handler removed on another thread between the
            // null check and the call cannot leave a null to invoke.
            global::System.EventHandler handler = this.closedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        private global::System.EventHandler closedHandler;
        /// <summary>
        /// Resize direction as bit flags: 1 moves the bottom edge, 2 the right edge, 3 both, and 0
        /// means no drag is in progress.
        /// </summary>
        private int sizeDir;
        /// <summary>
        /// Pointer position at mouse down, in the coordinates of the splitter panel that was
        /// pressed.
        /// </summary>
        private int stX;
        private int stY;

        public UCOsc2Dock(string szTitle, global::System.Windows.Forms.Form frmParent, global::System.Windows.Forms.TabControl tabLeft, global::System.Windows.Forms.TabControl tabRight, global::System.Windows.Forms.FlowLayoutPanel pnlBottom)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // The bottom panel becomes the home container before any property can read
                // parentDock.
                this.parentDock = pnlBottom;
                this.sizeBottom = new global::System.Drawing.Size(300, 300);
                this.sizeWindow = new global::System.Drawing.Size(400, 400);
                this.lblTitle.Text = szTitle;
                this.frmParent = frmParent;
                this.tabLeft = tabLeft;
                this.tabRight = tabRight;
                this.pnlBottom = pnlBottom;
                this.Text = szTitle;
                initialized = true;
            }
            finally
            {
                // Releases the partly built control if InitializeComponent or the assignments
                // throw.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UCOsc2Dock));
            this.toolStrip1 = new global::System.Windows.Forms.ToolStrip();
            this.btnClose = new global::System.Windows.Forms.ToolStripButton();
            this.lblTitle = new global::System.Windows.Forms.ToolStripLabel();
            this.btnDock = new global::System.Windows.Forms.ToolStripButton();
            this.splitRight = new global::System.Windows.Forms.Panel();
            this.splitRightBottom = new global::System.Windows.Forms.Panel();
            this.splitBottom = new global::System.Windows.Forms.Panel();
            this.splitBottomRight = new global::System.Windows.Forms.Panel();
            this.pnlFill = new global::System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.splitRight.SuspendLayout();
            this.splitBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.GripStyle = global::System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[]
            {
                this.btnClose,
                this.lblTitle,
                this.btnDock
            });
            this.toolStrip1.Location = new global::System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new global::System.Drawing.Size(284, 20);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.toolStrip1_MouseMove);
            // 
            // btnClose
            // 
            this.btnClose.Alignment = global::System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnClose.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnClose.Image = ((global::System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageTransparentColor = global::System.Drawing.Color.Magenta;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new global::System.Drawing.Size(23, 17);
            this.btnClose.Text = "X";
            this.btnClose.ToolTipText = "Close";
            this.btnClose.Click += new global::System.EventHandler(this.btnClose_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new global::System.Drawing.Size(30, 17);
            this.lblTitle.Text = "Title";
            // 
            // btnDock
            // 
            this.btnDock.Alignment = global::System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnDock.CheckOnClick = true;
            this.btnDock.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDock.Image = ((global::System.Drawing.Image)(resources.GetObject("btnDock.Image")));
            this.btnDock.ImageTransparentColor = global::System.Drawing.Color.Magenta;
            this.btnDock.Name = "btnDock";
            this.btnDock.Size = new global::System.Drawing.Size(23, 17);
            this.btnDock.Text = "O";
            this.btnDock.ToolTipText = "Window";
            this.btnDock.CheckedChanged += new global::System.EventHandler(this.btnDock_CheckedChanged);
            // 
            // splitRight
            // 
            this.splitRight.Controls.Add(this.splitRightBottom);
            this.splitRight.Cursor = global::System.Windows.Forms.Cursors.SizeWE;
            this.splitRight.Dock = global::System.Windows.Forms.DockStyle.Right;
            this.splitRight.Location = new global::System.Drawing.Point(278, 20);
            this.splitRight.Name = "splitRight";
            this.splitRight.Size = new global::System.Drawing.Size(6, 142);
            this.splitRight.TabIndex = 5;
            this.splitRight.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseMove);
            this.splitRight.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseDown);
            this.splitRight.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseUp);
            // 
            // splitRightBottom
            // 
            this.splitRightBottom.Cursor = global::System.Windows.Forms.Cursors.SizeNWSE;
            this.splitRightBottom.Dock = global::System.Windows.Forms.DockStyle.Bottom;
            this.splitRightBottom.Location = new global::System.Drawing.Point(0, 130);
            this.splitRightBottom.Name = "splitRightBottom";
            this.splitRightBottom.Size = new global::System.Drawing.Size(6, 12);
            this.splitRightBottom.TabIndex = 4;
            this.splitRightBottom.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseMove);
            this.splitRightBottom.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseDown);
            this.splitRightBottom.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseUp);
            // 
            // splitBottom
            // 
            this.splitBottom.Controls.Add(this.splitBottomRight);
            this.splitBottom.Cursor = global::System.Windows.Forms.Cursors.SizeNS;
            this.splitBottom.Dock = global::System.Windows.Forms.DockStyle.Bottom;
            this.splitBottom.Location = new global::System.Drawing.Point(0, 162);
            this.splitBottom.Name = "splitBottom";
            this.splitBottom.Size = new global::System.Drawing.Size(284, 6);
            this.splitBottom.TabIndex = 4;
            this.splitBottom.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseMove);
            this.splitBottom.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseDown);
            this.splitBottom.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseUp);
            // 
            // splitBottomRight
            // 
            this.splitBottomRight.Cursor = global::System.Windows.Forms.Cursors.SizeNWSE;
            this.splitBottomRight.Dock = global::System.Windows.Forms.DockStyle.Right;
            this.splitBottomRight.Location = new global::System.Drawing.Point(266, 0);
            this.splitBottomRight.Name = "splitBottomRight";
            this.splitBottomRight.Size = new global::System.Drawing.Size(18, 6);
            this.splitBottomRight.TabIndex = 3;
            this.splitBottomRight.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseMove);
            this.splitBottomRight.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseDown);
            this.splitBottomRight.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.split_MouseUp);
            // 
            // pnlFill
            // 
            this.pnlFill.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlFill.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new global::System.Drawing.Point(0, 20);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new global::System.Drawing.Size(278, 142);
            this.pnlFill.TabIndex = 6;
            // 
            // UCOsc2Dock
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.splitRight);
            this.Controls.Add(this.splitBottom);
            this.Controls.Add(this.toolStrip1);
            this.Name = "UCOsc2Dock";
            this.Size = new global::System.Drawing.Size(284, 168);
            this.DockChanged += new global::System.EventHandler(this.UCOsc2Dock_DockChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitRight.ResumeLayout(false);
            this.splitBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        private void btnClose_Click(object sender, global::System.EventArgs e)
        {
            this.CloseIt();
        }

        public void CloseIt()
        {
            // Closed is raised before DockParent is cleared, so handlers still find the control in
            // its current container.
            this.raise_Closed(this, global::System.EventArgs.Empty);
            this.DockParent = null;
        }

        private void FrmOsc2Dock_Minimize(object sender, global::System.EventArgs e)
        {
            // Unchecking the float button raises CheckedChanged, which sends the control back to
            // parentDock.
            this.btnDock.Checked = false;
        }
        private void btnDock_CheckedChanged(object sender, global::System.EventArgs e)
        {
            // Checked means floating, and a new FrmOsc2Dock becomes the parent; unchecked returns
            // the control to the remembered container.
            if (this.btnDock.Checked)
            {
                this.DockParent = new FrmOsc2Dock();
            }
            else
            {
                this.DockParent = this.parentDock;
            }
        }
        private void toolStrip1_MouseMove(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            // A left-button drag on the title strip, while not floating, starts a drag-drop with
            // this control as the data and Move as the only effect; DoDragDrop does not return
            // until the drop ends.
            if (this.frmDock == null && e.Button == global::System.Windows.Forms.MouseButtons.Left)
            {
                this.DoDragDrop(this, global::System.Windows.Forms.DragDropEffects.Move);
            }
        }

        public object DockParent
        {
            get
            {
                // A floating form wins. Otherwise a held tab page is looked up in the right tab
                // control before the left one, and with no tab page the bottom panel's control
                // list is searched. Null means none of these holds the control.
                if (this.frmDock != null)
                {
                    return this.frmDock;
                }
                if (this.tab != null)
                {
                    if (this.tabRight.TabPages.Contains(this.tab))
                    {
                        return this.tabRight;
                    }
                    if (this.tabLeft.TabPages.Contains(this.tab))
                    {
                        return this.tabLeft;
                    }
                }
                else
                {
                    if (this.pnlBottom.Controls.Contains(this))
                    {
                        return this.pnlBottom;
                    }
                }
                return null;
            }
        }
        private void split_MouseDown(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == global::System.Windows.Forms.MouseButtons.Left)
            {
                this.stX = e.X;
                this.stY = e.Y;
                // The corner panels are neither splitBottom nor splitRight, so they get 3 and
                // resize both ways.
                if (sender == this.splitBottom)
                {
                    this.sizeDir = 1;
                }
                else
                {
                    if (sender == this.splitRight)
                    {
                        this.sizeDir = 2;
                    }
                    else
                    {
                        this.sizeDir = 3;
                    }
                }
                // Layout of the bottom panel is held off during the drag so it does not reflow on
                // every mouse move.
                this.pnlBottom.SuspendLayout();
            }
        }
        private void split_MouseUp(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == global::System.Windows.Forms.MouseButtons.Left)
            {
                this.sizeDir = 0;
                // Resumes with an immediate layout so the bottom panel reflows once for the final
                // size.
                this.pnlBottom.ResumeLayout(true);
            }
        }
        private void split_MouseMove(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            int width;
            // With sizeDir 0 both tests fail, so hovering over a splitter does nothing. Each
            // splitter is docked to the edge it resizes and moves with it, so e.Y minus stY is the
            // distance gone since the last resize. Example: Height 168, stY 3, e.Y 13 gives 178;
            // e.Y -80 would give 85, which is raised to 100.
            if ((this.sizeDir & 1) != 0)
            {
                int height = this.Height + e.Y - this.stY;
                if (height < 100)
                {
                    height = 100;
                }
                this.Height = height;
            }
            // Width follows the same rule with X and the same 100-pixel floor; for sizeDir 3 both
            // blocks run.
            if ((this.sizeDir & 2) != 0)
            {
                width = this.Width + e.X - this.stX;
                if (width < 100)
                {
                    width = 100;
                }
                this.Width = width;
            }
        }
        private void UCOsc2Dock_DockChanged(object sender, global::System.EventArgs e)
        {
            // A fill-docked control takes its size from its parent, so the resize splitters are
            // hidden.
            if (this.Dock == global::System.Windows.Forms.DockStyle.Fill)
            {
                this.splitBottom.Visible = false;
                this.splitRight.Visible = false;
            }
            else
            {
                this.splitBottom.Visible = true;
                this.splitRight.Visible = true;
            }
        }
        public global::System.Drawing.Size SizeBottom
        {
            get
            {
                global::System.Drawing.Size result;
                // In the bottom panel the live size is the bottom size; anywhere else the stored
                // value is read or updated, ready for the return.
                if (this.DockParent == this.pnlBottom)
                {
                    result = this.Size;
                }
                else
                {
                    result = this.sizeBottom;
                }
                return result;
            }
            set
            {
                if (this.DockParent == this.pnlBottom)
                {
                    this.Size = value;
                }
                else
                {
                    this.sizeBottom = value;
                }
            }
        }
        public global::System.Drawing.Size SizeWindow
        {
            get
            {
                global::System.Drawing.Size result;
                // While floating, the size is read from the form and written to it; otherwise only
                // the stored value changes.
                if (this.frmDock != null)
                {
                    result = this.frmDock.SizeWindow;
                }
                else
                {
                    result = this.sizeWindow;
                }
                return result;
            }
            set
            {
                if (this.frmDock != null)
                {
                    this.frmDock.Size = value;
                }
                else
                {
                    this.sizeWindow = value;
                }
            }
        }
        public string DockState
        {
            get
            {
                string result;
                // Reads parentDock, the remembered home, not the control's current location.
                if (this.parentDock == this.tabLeft)
                {
                    result = "Left";
                }
                else if (this.parentDock == this.tabRight)
                {
                    result = "Right";
                }
                else
                {
                    result = "Bottom";
                }
                return result;
            }
            set
            {
                // "Left" and "Right" are matched exactly and case-sensitively; any other string,
                // null included, selects the bottom panel.
                if (value == "Left")
                {
                    this.DockParent = this.tabLeft;
                }
                else if (value == "Right")
                {
                    this.DockParent = this.tabRight;
                }
                else
                {
                    this.DockParent = this.pnlBottom;
                }
            }
        }

        public bool Docked
        {
            [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // The inverse of the float button. Setting it changes Checked, which raises
                // CheckedChanged only when the value differs and so moves the control.
                return !this.btnDock.Checked;
            }
            [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.btnDock.Checked = !value;
            }
        }

        public string TitlePlus
        {
            set
            {
                // Example: Text "Scope" and value "CH1" give " (CH1)". A floating form is titled
                // "Scope (CH1)", in the bottom panel the label reads "Scope (CH1)", and in any
                // other parent the label reads just " (CH1)".
                value = string.Concat(string.Concat(" (", value), ")");
                if (this.frmDock != null)
                {
                    this.frmDock.Text = string.Concat(this.Text, value);
                }
                else
                {
                    // Tests the direct Parent by reference, not DockParent.
                    if (object.ReferenceEquals(this.Parent, this.pnlBottom))
                    {
                        this.lblTitle.Text = string.Concat(this.Text, value);
                    }
                    else
                    {
                        this.lblTitle.Text = value;
                    }
                }
            }
        }
        protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // Base disposal runs even if disposing the container throws.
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
