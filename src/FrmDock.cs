/*
 * Hosts UCDock2 panels in a form that supports three layouts, chosen at construction: one dock
 * filling pnlCenter, one floating dock in pnlTab, or several docks, each in a page of a
 * bottom-aligned tab control. Add subscribes the form to each dock's title, enter and leave
 * events, and the ControlRemoved handlers of the panels and pages undo those subscriptions when a
 * dock leaves, so the titles and header colours follow the docks present. Presses on the header
 * strip and on tab headers start drags through the UCDockManager unless the lock button is
 * checked, and drag-over, drop and cancel are forwarded to the same manager. The fMyJob flag stops
 * a closing frame from closing its docks a second time. HT is a small record holding a control,
 * coordinates, a count and a text.
 */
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

        /// <summary>
        /// The three handlers are kept as fields so that the same delegate instances can later be
        /// removed in DockRemoved and ReleaseResources.
        /// </summary>
        private SimpleEvent pEventTitle;
        private ToolStripLabel tslTitle;
        private ToolStripMenuItem mnuOwner;
        private SimpleEvent pEventLeave;
        private SimpleEventObject pEventEnter;

		/// <summary>
		/// Set to null by ReleaseResources; every handler here that calls it checks for null first.
		/// </summary>
		public UCDockManager mgr;

        /// <summary>
        /// Set by a left press on a tab header to that page's dock, whether or not the frame is
        /// locked.
        /// </summary>
        public UCDock2 dragPage = null;

		public bool fDock = false;
		/// <summary>
		/// Set once the frame starts closing through CloseEmpty or a user close; both check it
		/// first, so neither runs twice.
		/// </summary>
		private bool fMyJob;
		private bool fFloat;

		/// <summary>
		/// Time of the last resize that left the form minimized; it keeps the DateTime default
		/// until then.
		/// </summary>
		public DateTime minimized;

		public FrmDock3(UCDockManager mgr, bool fFloat, bool fDock)
		{
			try
			{
				this.mgr = mgr;
                this.fDock = fDock;
                this.fFloat = fFloat;
                // Created here, before InitializeComponent, because InitializeComponent configures
                // this strip but never creates it.
                tsHeader = new ToolStrip2();

				InitializeComponent();
                mnuWindow.DropDown = OOControl.ctxWindows;
                Stick.Add(this);

                // These images replace the ones InitializeComponent loaded from resources.
                this.Icon = Utils.imgList.DigiIcon;
                tsbClose.Image = Utils.imgList["close"];
                tsbLock.Image = Utils.imgList["pushpin"];

                // The header stays hidden until Add places a dock outside the document layout.
                tsHeader.Visible = false;
				this.Dock = DockStyle.Fill;

				tsHeader.Font = this.Font;

				// A floating frame never shows the tab control; its dock goes to pnlTab unless
				// fDock is also set.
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
				// If construction fails partway, the half-built form is freed through the base
				// Dispose, which skips ReleaseResources, and the exception is rethrown.
				base.Dispose(true);
				throw;
			}
		}

		private void FrmDock_LostFocus(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Builds the controls and wires their events; Shown, Enter and Click go to FrmDock3_Enter,
		/// and Activated goes to FrmDock_GotFocus, which forwards to the same method.
		/// </summary>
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

		/* ------------------------------------------------------------ */
		// A dock sits in pnlCenter in the document frame (fDock), in pnlTab in a floating frame
		// (fFloat, one dock, no tabs), and in a page of the tab control otherwise.

		public void Add(UCDock2 uc)
		{
			// The subscriptions made here are undone by DockRemoved when the dock leaves its panel
			// or page, or by ReleaseResources on dispose.
			uc.Dock = DockStyle.Fill;
			uc.EventTitle += pEventTitle;
			uc.EventLeave += pEventLeave;
			uc.EventEnter += pEventEnter;

			if (fDock)
			{
				tab.Visible = false;
				pnlTab.Visible = false;
				pnlCenter.Controls.Add(uc);
			}
			else if (fFloat)
			{
				pnlCenter.Visible = false;
				// Adding to pnlTab raises pnlTab_ControlAdded, which hides the tab control and
				// shows pnlTab.
				pnlTab.Controls.Add(uc);
			}
			else
			{
				// Adding the page raises tab_ControlAdded, which selects the page and in turn
				// raises tab_Selected.
				TabPage page = new TabPage(uc.Title);
				pnlCenter.Visible = false;
				pnlTab.Visible = false;
				page.Padding = new Padding(0);
				page.Controls.Add(uc);
				page.ControlRemoved += new ControlEventHandler(this.page_ControlRemoved);
				tab.TabPages.Add(page);
			}
			// Only the document layout goes without the header strip.
			tsHeader.Visible = !fDock;
			OnEventTitle();
		}

		public List<UCDock2> GetDocks()
		{
			// Collects docks in a fixed order: pnlCenter first, then pnlTab, then the tab pages in
			// tab order, taking only the first control of each page and skipping controls of other
			// types.
			List<UCDock2> rguc = new List<UCDock2>();

			foreach (Control ctl in pnlCenter.Controls)
				if (ctl is UCDock2) rguc.Add((UCDock2)ctl);
			foreach (Control ctl in pnlTab.Controls)
				if (ctl is UCDock2) rguc.Add((UCDock2)ctl);
			foreach (TabPage page in tab.TabPages)
				if (page.Controls.Count != 0 && page.Controls[0] is UCDock2) rguc.Add((UCDock2)page.Controls[0]);
			return rguc;
		}

		// The names (szCfg) of the docks, in tab order, as the dock manager saves them.
		public string[] Docks()
		{
			List<UCDock2> rguc = GetDocks();
			string[] rgsz = new string[rguc.Count];

			for (int i = 0; i < rguc.Count; i++)
				rgsz[i] = rguc[i].szCfg;
			return rgsz;
		}

		// The dock shown on top: the selected tab, or the only dock of a document or floating frame.
		public UCDock2 TopUCDock
		{
			get
			{
				// If pnlCenter holds any control, its first control decides the result, and later
				// sources are not tried; the result is null when that control is not a UCDock2.
				if (pnlCenter.Controls.Count != 0) return pnlCenter.Controls[0] as UCDock2;
				if (pnlTab.Controls.Count != 0) return pnlTab.Controls[0] as UCDock2;
				// SelectedTab is not asked of an empty tab control: Mono throws there.
				if (tab.SelectedIndex >= 0 && tab.SelectedIndex < tab.TabCount && tab.TabPages[tab.SelectedIndex].Controls.Count != 0)
					return tab.TabPages[tab.SelectedIndex].Controls[0] as UCDock2;
				return null;
			}
		}

		public string TopDock
		{
			get
			{
				UCDock2 uc = TopUCDock;
				// An empty string means no dock is on top.
				return uc != null ? uc.szCfg : "";
			}
			set
			{
				// Only tab pages are searched; if several match, the last one ends up selected,
				// and if none match, the selection stays as it was.
				foreach (TabPage page in tab.TabPages)
					if (page.Controls.Count != 0 && page.Controls[0] is UCDock2 && ((UCDock2)page.Controls[0]).szCfg == value)
						tab.SelectedTab = page;
			}
		}

		// Closes a floating frame that has lost its dock; the docks' owners are not told again.
		public void CloseEmpty()
		{
			// The flag is set before Close, so FrmDock_FormClosing returns early and does not
			// close the docks.
			if (fMyJob || IsDisposed || Disposing) return;
			fMyJob = true;
			Close();
		}

		private void DockRemoved(UCDock2 uc)
		{
			// The argument is null when the removed control is not a dock; nothing was subscribed
			// for it.
			if (uc == null) return;
			uc.EventTitle -= pEventTitle;
			uc.EventLeave -= pEventLeave;
			uc.EventEnter -= pEventEnter;
			OnEventTitle();
		}

		private void ReleaseResources()
		{
			// Only docks still hosted are unsubscribed here; docks already removed went through
			// DockRemoved.
			foreach (UCDock2 uc in GetDocks())
			{
				uc.EventTitle -= pEventTitle;
				uc.EventLeave -= pEventLeave;
				uc.EventEnter -= pEventEnter;
			}
			if (components != null)
				components.Dispose();
			// Clearing mgr makes the drag, drop and owner-menu handlers do nothing from now on.
			mgr = null;
		}

		/* ------------------------------------------------------------ */

		private void OnEventTitle()
		{
			UCDock2 uc;

			// Each page takes its dock's current title; the header label then shows the top dock's
			// title, or nothing if there is no dock.
			foreach (TabPage page in tab.TabPages)
				if (page.Controls.Count != 0 && page.Controls[0] is UCDock2)
					page.Text = ((UCDock2)page.Controls[0]).Title;
			uc = TopUCDock;
			tslTitle.Text = uc != null ? uc.Title : "";
			// A floating frame also shows the title in its window caption.
			if (fFloat && uc != null)
				this.Text = uc.Title;
		}

		private void OnEventEnter(object o)
		{
			// The header looks active while its dock is entered and switches to the inactive
			// caption colours when the dock leaves.
			tsHeader.BackColor = SystemColors.GradientActiveCaption;
			tslTitle.BackColor = SystemColors.GradientActiveCaption;
		}

		private void OnEventLeave()
		{
			tsHeader.BackColor = SystemColors.GradientInactiveCaption;
			tslTitle.BackColor = SystemColors.GradientInactiveCaption;
		}

		private void page_ControlRemoved(object sender, ControlEventArgs e)
		{
			TabPage page = (TabPage)sender;

			// The index is taken before removal so that the neighbour at the same position can be
			// chosen; an unknown page gives -1, which becomes 0 below.
			int i = tab.TabPages.IndexOf(page);

			// A page lives only as long as its dock; a neighbour comes to the front (Mono shows
			// none by itself when the selected page goes).
			page.ControlRemoved -= new ControlEventHandler(this.page_ControlRemoved);
			tab.TabPages.Remove(page);
			page.Dispose();
			if (tab.TabCount != 0)
			{
				// Going through -1 makes the final assignment a change even when the index stays
				// the same. Example: removing page 2 of 3 leaves 2 pages and selects min(2, 1) =
				// 1; removing page 0 selects the new page 0.
				tab.SelectedIndex = -1;
				tab.SelectedIndex = Math.Min(Math.Max(i, 0), tab.TabCount - 1);
			}
			DockRemoved(e.Control as UCDock2);
		}

		private void tab_Selected(object sender, TabControlEventArgs e)
		{
			UCDock2 uc = TopUCDock;

			OnEventTitle();
			// No enter is sent to the dock while UCDockManager.HotDrag is set.
			if (uc != null && !UCDockManager.HotDrag)
				uc.DoEnter();
		}

		private void tab_ControlAdded(object sender, ControlEventArgs e)
		{
			// A new page comes to the front.
			if (e.Control is TabPage)
				tab.SelectedTab = (TabPage)e.Control;
		}

		private void tab_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			// Finds the tab header under the pointer; pages without a control are ignored.
			for (int i = 0; i < tab.TabCount; i++)
				if (tab.GetTabRect(i).Contains(e.Location) && tab.TabPages[i].Controls.Count != 0)
				{
					dragPage = tab.TabPages[i].Controls[0] as UCDock2;
					// A locked frame lets no dock be dragged away.
					if (dragPage != null && !tsbLock.Checked && mgr != null)
						mgr.BeginDrag(dragPage);
				}
		}

		private void tab_MouseClick(object sender, MouseEventArgs e)
		{
			UCDock2 uc;

			// Only a right click opens the dock's context menu, shown at the click point in tab
			// coordinates.
			if (e.Button != MouseButtons.Right) return;
			for (int i = 0; i < tab.TabCount; i++)
				if (tab.GetTabRect(i).Contains(e.Location) && tab.TabPages[i].Controls.Count != 0)
				{
					uc = tab.TabPages[i].Controls[0] as UCDock2;
					if (uc != null && uc.mnuContext != null)
						uc.mnuContext.Show(tab, e.Location);
				}
		}

		private void pnlCenter_ControlRemoved(object sender, ControlEventArgs e)
		{
			DockRemoved(e.Control as UCDock2);
		}

		private void pnlTab_ControlAdded(object sender, ControlEventArgs e)
		{
			// A dock arriving in pnlTab switches the frame to the single-dock layout.
			tab.Visible = false;
			pnlTab.Visible = true;
			OnEventTitle();
		}

		private void pnlTab_ControlRemoved(object sender, ControlEventArgs e)
		{
			DockRemoved(e.Control as UCDock2);
		}

		private void tsHeader_Resize(object sender, EventArgs e)
		{
			// The title takes what the two buttons leave.
			tslTitle.Width = Math.Max(0, tsHeader.Width - tsbClose.Width - tsbLock.Width - 12);
		}

		private void strHeader_MouseDown(object sender, MouseEventArgs e)
		{
			UCDock2 uc = TopUCDock;

			if (uc == null) return;
			if (e.Button == MouseButtons.Left)
			{
				// A left press focuses the top dock before any drag begins; a right press shows
				// its menu at the screen mouse position.
				uc.DoFocus();
				// Dragging the header moves the dock on top.
				if (!tsbLock.Checked && mgr != null)
					mgr.BeginDrag(uc);
			}
			else if (e.Button == MouseButtons.Right && uc.mnuContext != null)
				uc.mnuContext.Show(Control.MousePosition);
		}

		private void CloseClick(object sender, EventArgs e)
		{
			UCDock2 uc = TopUCDock;

			// Only the dock on top is closed, not the whole frame.
			if (uc != null)
				uc.Close();
		}

		private void mnuOwner_Click(object sender, EventArgs e)
		{
			// The manager's frmParent is used when a manager is set, otherwise the form's Owner; a
			// minimized target is restored before it is activated.
			Form frm = mgr != null ? mgr.frmParent : this.Owner;

			if (frm == null) return;
			if (frm.WindowState == FormWindowState.Minimized)
				frm.WindowState = FormWindowState.Normal;
			frm.Activate();
		}

		private void FrmDock_ParentChanged(object sender, EventArgs e)
		{
			// Docked in the manager the frame is a plain child: no border and no menu of its own.
			if (Parent != null)
			{
				FormBorderStyle = FormBorderStyle.None;
				menuStrip1.Visible = false;
			}
			else
				menuStrip1.Visible = true;
		}

		private void FrmDock3_Enter(object sender, EventArgs e)
		{
			UCDock2 uc = TopUCDock;

			if (uc != null && !UCDockManager.HotDrag)
				uc.DoEnter();
		}

		private void FrmDock_GotFocus(object sender, EventArgs e)
		{
			FrmDock3_Enter(sender, e);
		}

		private void FrmDock_DockChanged(object sender, EventArgs e)
		{
			// While the frame has a parent, it is kept filling that parent whatever Dock is set
			// to.
			if (Parent != null && Dock != DockStyle.Fill)
				Dock = DockStyle.Fill;
		}

		private void FrmDock_DragOver(object sender, DragEventArgs e)
		{
			// The frame keeps no drag state of its own; the manager handles the drag-over and drop
			// events.
			if (mgr != null)
				mgr.DMDragOver(sender, e);
		}

		private void FrmDock_DragDrop(object sender, DragEventArgs e)
		{
			if (mgr != null)
				mgr.DMDragDrop(sender, e);
		}

		private void FrmDock_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			// The standard drag cursors are used.
			e.UseDefaultCursors = true;
		}

		private void FrmDock_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Escape drops nothing and takes the shadows away.
			if (e.EscapePressed)
			{
				e.Action = DragAction.Cancel;
				if (mgr != null)
					mgr.EndDrag();
			}
		}

		private void FrmDock_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing a floating frame by hand closes its docks; the manager's own closes don't.
			if (fMyJob || e.CloseReason != CloseReason.UserClosing)
				return;
			// fMyJob is set before the docks close, so a CloseEmpty reached during this loop
			// returns at once.
			fMyJob = true;
			foreach (UCDock2 uc in GetDocks())
				uc.Close();
		}

		private void FrmDock3_Resize(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Minimized)
				minimized = DateTime.Now;
		}

		protected override void Dispose( bool disposing )
		{
			// The managed path unhooks the docks first; the base Dispose runs in the finally block
			// even if that step throws.
			if( disposing )
			{
				try
				{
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
	/// Holds a control, an x and y position, a count n that starts at 1, and a text; the
	/// constructors without x leave it at 0, and the last constructor also leaves pnl null.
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
		/// top lies 18 pixels per count, plus 8, above y: with y = 100 and n = 1 it is 74; with n =
		/// 2 it is 56.
		/// </summary>
		public int top { get { return y - n * 18 - 8; } }
	}
}
