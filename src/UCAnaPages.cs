/*
 * Keeps a single-row tab strip in step with the controller's page list. The constructor subscribes
 * to the page list's preset and change events, then calls both handlers once so the tabs match
 * before any event fires. DoEventPreset rebuilds the tabs while fmychange is raised, so the
 * selection changes it causes are not fed back. A selection made by the user stops acquisition and
 * writes the new index into the page list.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
	public partial class UCAnaPages : UCToolPages
	{
		public ToolStripButton btnTabClose;
		public ToolStripMenuItem mnuTabEdit;

		public UCAnaPages(OOAnaCtrl ctrl)
		{
			// fDone is set only after every step succeeds; otherwise the finally block disposes
			// the half-built control before the exception leaves the constructor.
			bool fDone = false;
			try
			{
				this.ctrl = ctrl;
				FirstClose = false;
				this.AutoSize = false;
				this.Dock = DockStyle.Top;
				this.Margin = new Padding(1);
				this.Padding = new System.Drawing.Point(0, 0);

				Alignment = TabAlignment.Top;
				this.AutoSize = false;
				Multiline = false;
				ShowToolTips = true;
				this.Height = 25;
				this.Visible = false;
				// Keeping the delegates in fields holds a reference to the exact instances added
				// to the events.
				pEventPreset = DoEventPreset;
				ctrl.Pages.EventPreset += pEventPreset;
				pEvent = DoEvent;
				ctrl.Pages.Event += pEvent;

				mnuTabEdit = new ToolStripMenuItem("Edit Page Name", null, TabEditClick);

				DoEventPreset();
				DoEvent();
				fDone = true;
			}
			finally
			{
				if (!fDone)
					base.Dispose(true);
			}
		}

		private OOAnaCtrl ctrl;
		private SimpleEvent pEventPreset;
		private SimpleEvent pEvent;

		void DoEventPreset()
		{
			// all changes are generated locally
			this.fmychange = true;

			// adjust preset tabs as needed
			while (TabCount > ctrl.Pages.Preset.Count)
				TabPages.RemoveAt(TabCount - 1);
			while (TabCount < ctrl.Pages.Preset.Count)
				TabPages.Add(new TabPage());

			// setting the tab names/visibility
			for (int i = 0; i < TabPages.Count; i++)
			{
				// Room is left after a kept page's name for its close mark.
				TabPages[i].Text = ctrl.Pages.Preset[i] + (i > 0 ? "          " : "");
				TabPages[i].ToolTipText = ctrl.Pages[i];
			}
			// The strip is shown only with two or more presets; with zero or one it stays hidden.
			this.Visible = ctrl.Pages.Preset.Count > 1;

			// changes made
			this.fmychange = false;
		}

		void DoEventEnabled()
		{
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);

			// do not process generated changes
			if (this.fmychange)
				return;

			if (ctrl != null && ctrl.Pages != null)
			{
				// stop acquisition to apply the changes
				ctrl.Stop();

				// select the page
				ctrl.Pages.Index = this.SelectedIndex;
			}
		}

		private bool fmychange;

		/// <summary>
		/// OnDispose runs first, and the finally still reaches the base disposal if it throws.
		/// </summary>
		protected override void Dispose(bool d)
		{
			if (d)
			{
				try
				{
					OnDispose();
				}
				finally { base.Dispose(true); }
			}
			else
				base.Dispose(false);
		}
	}
}
