using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class FrmDock3 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.Panel pnlCenter;
		public System.Windows.Forms.Panel pnlTab;
		public System.Windows.Forms.TabControl tab;

        private ToolStrip tsHeader;
        private ToolStripButton tsbLock;
        private ToolStripButton tsbClose;
		private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuWindow;

        private SimpleEvent pEventTitle;
        private ToolStripLabel tslTitle;
        private ToolStripMenuItem mnuOwner;
        private SimpleEvent pEventLeave;
        private SimpleEventObject pEventEnter;

		public UCDockManager mgr;

        public UCDock2 dragPage = null;

		public bool fDock = false;
		private bool fMyJob;

		public DateTime minimized;

		/// <summary>
		/// fFloat hides the tab control. fDock is stored for the dock manager to read.
		/// </summary>
		public FrmDock3(UCDockManager mgr, bool fFloat, bool fDock)
		{
			try
			{
				this.mgr = mgr;
                this.fDock = fDock;
                // The header strip is created before InitializeComponent, because that method
                // configures tsHeader but never creates it.
                tsHeader = new ToolStrip2();

				InitializeComponent();
                // Every dock window shares the same window-list drop-down from OOControl.
                mnuWindow.DropDown = OOControl.ctxWindows;
                Stick.Add(this);

                this.Icon = Utils.imgList.DigiIcon;
                tsbClose.Image = Utils.imgList["close"];
                tsbLock.Image = Utils.imgList["pushpin"];

                tsHeader.Visible = false;
				this.Dock = DockStyle.Fill;

				tsHeader.Font = this.Font;

				if (fFloat)
				{
					tab.Visible = false;
				}

                this.pEventTitle = new SimpleEvent(this.OnEventTitle);
				this.pEventLeave = new SimpleEvent(this.OnEventLeave);
                this.pEventEnter = new SimpleEventObject(this.OnEventEnter);

				this.GotFocus += new EventHandler(this.FrmDock_GotFocus);
				this.LostFocus += new EventHandler(this.FrmDock_LostFocus);
			}
			catch
			{
				// A failed construction disposes the form before rethrowing.
				base.Dispose(true);
				throw;
			}
		}

		private void FrmDock_LostFocus(object sender, EventArgs e)
		{

		}

		void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmDock3));
			this.tab = new TabControl();
			this.pnlCenter = new Panel();
			this.pnlTab = new Panel();
			this.tsbClose = new ToolStripButton();
			this.tsbLock = new ToolStripButton();
			this.tslTitle = new ToolStripLabel();
			this.menuStrip1 = new MenuStrip();
			this.mnuWindow = new ToolStripMenuItem();
			this.mnuOwner = new ToolStripMenuItem();
			this.tsHeader.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			//
			//tab
			//
			this.tab.Alignment = TabAlignment.Bottom;
			this.tab.AllowDrop = true;
			this.tab.Dock = DockStyle.Fill;
			this.tab.HotTrack = true;
			this.tab.Location = new Point(2, 44);
			this.tab.Margin = new Padding(0);
			this.tab.Name = "tab";
			this.tab.Padding = new Point(0, 0);
			this.tab.SelectedIndex = 0;
			this.tab.Size = new Size(607, 382);
			this.tab.TabIndex = 0;
			this.tab.Selected += new TabControlEventHandler(this.tab_Selected);
			this.tab.DragOver += new DragEventHandler(this.FrmDock_DragOver);
			this.tab.ControlAdded += new ControlEventHandler(this.tab_ControlAdded);
			this.tab.MouseClick += new MouseEventHandler(this.tab_MouseClick);
			this.tab.MouseDown += new MouseEventHandler(this.tab_MouseDown);
			//
			//pnlCenter
			//
			this.pnlCenter.Dock = DockStyle.Fill;
			this.pnlCenter.Location = new Point(2, 44);
			this.pnlCenter.Name = "pnlCenter";
			this.pnlCenter.Size = new Size(607, 382);
			this.pnlCenter.TabIndex = 7;
			this.pnlCenter.ControlRemoved += new ControlEventHandler(this.pnlCenter_ControlRemoved);
			//
			//pnlTab
			//
			this.pnlTab.Dock = DockStyle.Fill;
			this.pnlTab.Location = new Point(2, 44);
			this.pnlTab.Name = "pnlTab";
			this.pnlTab.Size = new Size(607, 382);
			this.pnlTab.TabIndex = 8;
			this.pnlTab.ControlAdded += new ControlEventHandler(this.pnlTab_ControlAdded);
			this.pnlTab.ControlRemoved += new ControlEventHandler(this.pnlTab_ControlRemoved);
			//
			//tsHeader
			//
			this.tsHeader.AutoSize = false;
			this.tsHeader.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tsHeader.CanOverflow = false;
			this.tsHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tsHeader.GripMargin = new Padding(0);
			this.tsHeader.GripStyle = ToolStripGripStyle.Hidden;
			this.tsHeader.ImageScalingSize = new Size(18, 18);
			this.tsHeader.Items.AddRange(new ToolStripItem[] { this.tsbClose, this.tsbLock, this.tslTitle });
			this.tsHeader.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.tsHeader.Location = new Point(2, 26);
			this.tsHeader.Name = "tsHeader";
			this.tsHeader.Padding = new Padding(0);
			this.tsHeader.Size = new Size(607, 18);
			this.tsHeader.TabIndex = 0;
			this.tsHeader.Text = "toolStrip1";
            this.tsHeader.Resize += new EventHandler(this.tsHeader_Resize);
			this.tsHeader.MouseDown += new MouseEventHandler(this.strHeader_MouseDown);
			//
			//tsbClose
			//
			this.tsbClose.Alignment = ToolStripItemAlignment.Right;
			this.tsbClose.AutoSize = false;
			this.tsbClose.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbClose.Image = ((Image)(resources.GetObject("tsbClose.Image")));
			this.tsbClose.ImageTransparentColor = Color.Magenta;
			this.tsbClose.Margin = new Padding(0);
			this.tsbClose.Name = "tsbClose";
			this.tsbClose.Size = new Size(18, 18);
			this.tsbClose.Text = "X";
			this.tsbClose.ToolTipText = "Close";
			this.tsbClose.Click += new EventHandler(this.CloseClick);
			//
			//tsbLock
			//
			this.tsbLock.Alignment = ToolStripItemAlignment.Right;
			this.tsbLock.AutoSize = false;
			this.tsbLock.CheckOnClick = true;
			this.tsbLock.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbLock.Image = ((Image)(resources.GetObject("tsbLock.Image")));
			this.tsbLock.ImageTransparentColor = Color.Magenta;
			this.tsbLock.Margin = new Padding(0);
			this.tsbLock.Name = "tsbLock";
			this.tsbLock.Size = new Size(18, 18);
			this.tsbLock.Text = "Lock";
			this.tsbLock.ToolTipText = "Lock window and do not allow moving";
			//
			//tslTitle
			//
			this.tslTitle.AutoSize = false;
			this.tslTitle.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tslTitle.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.tslTitle.Margin = new Padding(0);
			this.tslTitle.Name = "tslTitle";
			this.tslTitle.Size = new Size(30, 18);
			this.tslTitle.Text = "Title";
			this.tslTitle.TextAlign = ContentAlignment.MiddleLeft;
			this.tslTitle.MouseDown += new MouseEventHandler(this.strHeader_MouseDown);
			//
			//menuStrip1
			//
			this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.mnuWindow, this.mnuOwner });
			this.menuStrip1.Location = new Point(2, 2);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(607, 24);
			this.menuStrip1.TabIndex = 9;
			this.menuStrip1.Text = "menuStrip1";
			//
			//mnuWindow
			//
			this.mnuWindow.Name = "mnuWindow";
			this.mnuWindow.Size = new Size(63, 20);
			this.mnuWindow.Text = "&Window";
			//
			//mnuOwner
			//
			this.mnuOwner.Name = "mnuOwner";
			this.mnuOwner.Size = new Size(86, 20);
			this.mnuOwner.Text = "Show Owner";
			this.mnuOwner.Click += new EventHandler(this.mnuOwner_Click);
			//
			//FrmDock3
			//
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.ClientSize = new Size(611, 428);
			this.Controls.Add(this.tab);
			this.Controls.Add(this.pnlCenter);
			this.Controls.Add(this.pnlTab);
			this.Controls.Add(this.tsHeader);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "FrmDock3";
			this.Padding = new Padding(2);
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Dock window";
			this.ParentChanged += new EventHandler(this.FrmDock_ParentChanged);
			this.Shown += new EventHandler(this.FrmDock3_Enter);
			this.Activated += new EventHandler(this.FrmDock_GotFocus);
			this.Enter += new EventHandler(this.FrmDock3_Enter);
			this.VisibleChanged += new EventHandler(this.FrmDock3_VisibleChanged);
			this.DragDrop += new DragEventHandler(this.FrmDock_DragDrop);
			this.FormClosed += new FormClosedEventHandler(this.FrmDock3_FormClosed);
			this.Click += new EventHandler(this.FrmDock3_Enter);
			this.DockChanged += new EventHandler(this.FrmDock_DockChanged);
			this.GiveFeedback += new GiveFeedbackEventHandler(this.FrmDock_GiveFeedback);
			this.QueryContinueDrag += new QueryContinueDragEventHandler(this.FrmDock_QueryContinueDrag);
			this.FormClosing += new FormClosingEventHandler(this.FrmDock_FormClosing);
			this.Resize += new EventHandler(this.FrmDock3_Resize);
			this.DragOver += new DragEventHandler(this.FrmDock_DragOver);
			this.tsHeader.ResumeLayout(false);
			this.tsHeader.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void FrmDock3_FormClosed(object sender, FormClosedEventArgs e)
		{
			
		}

        private void FrmDock3_VisibleChanged(object sender, EventArgs e)
		{
            
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					// Resources are released before base disposal. The finally block makes sure
					// base disposal still runs if that release throws.
					ReleaseResources();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
				base.Dispose(disposing);
		}



	}

	/// <summary>
	/// A text entry that belongs to a vertical position y and optionally to a panel. n counts lines
	/// and starts at 1.
	/// </summary>
	public class HT
	{
		public int x, y;
		public int n;
		public string txt;
        public Control pnl;
        public HT(Control pnl, int x, int y, string txt)
        {
            this.pnl = pnl;

            n = 1;
            this.x = x;
            this.y = y;
            this.txt = txt;
        }

        public HT(Control pnl, int y, string txt)
        {
            this.pnl = pnl;

            n = 1;
            this.y = y;
            this.txt = txt;
        }
        public HT(int y, string txt)
		{
			n = 1;
			this.y = y;
			this.txt = txt;
		}

		/// <summary>
		/// Top edge assuming 18 px per line plus an 8 px margin. For y = 100 and n = 2 this gives
		/// 100 - 36 - 8 = 56.
		/// </summary>
		public int top { get { return y - n * 18 - 8; } }
	}
}
