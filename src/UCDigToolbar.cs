/*
 * Builds a grip-less toolbar docked at the top. When fAna is true it gets Export, Data, Events,
 * Zoom, Options and Help buttons separated into groups, and each is registered with Utils.Helper.
 * When fAna is false the toolbar stays empty and every button field stays null. Help is the only
 * button given a click handler here, and it opens a help topic.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
	public partial class UCDigToolbar : OOTsAutoHideLabels
	{
		public ToolStripButton btnExport;
		public ToolStripButton btnData;
		public ToolStripButton btnEvents;
		public ToolStripButton btnZoom;
		public ToolStripButton btnOptions;
		public ToolStripButton btnHelp;

		public UCDigToolbar(bool fAna)
		{
			bool fDone = false;
			try
			{
				this.Dock = DockStyle.Top;
				GripStyle = ToolStripGripStyle.Hidden;

				// The button fields are assigned only in this branch, so code that uses them must
				// allow for null when fAna was false.
				if (fAna)
				{
					btnExport = new ToolStripButton("Export", Utils.imgList["export"]);
					Items.Add(btnExport);
                    Utils.Helper.Add(btnExport, "ana.view.btn.export");

					btnData = new ToolStripButton("Data", Utils.imgList["data"]);
					Items.Add(btnData);
                    Utils.Helper.Add(btnData, "ana.view.btn.data");

					btnEvents = new ToolStripButton("Events", Utils.imgList["events"]);
					Items.Add(btnEvents);
                    Utils.Helper.Add(btnEvents, "ana.view.btn.events");

					Items.Add(new ToolStripSeparator());

					btnZoom = new ToolStripButton("Zoom", Utils.imgList["Zoom"]);
					Items.Add(btnZoom);
                    Utils.Helper.Add(btnZoom, "ana.view.btn.zoom");

					Items.Add(new ToolStripSeparator());

					btnOptions = new ToolStripButton("Options", Utils.imgList["Options"]);
					Items.Add(btnOptions);
                    // Options and Help register plain sentences with Utils.Helper instead of the
                    // dotted keys used for the other buttons.
                    Utils.Helper.Add(btnOptions, "Open options (Ctrl+P).");

					Items.Add(new ToolStripSeparator());

					btnHelp = new ToolStripButton("Help", Utils.imgList["Help"]);
					Items.Add(btnHelp);
                    Utils.Helper.Add(btnHelp, "Show help (F1).");
					btnHelp.Click += OnHelp;
				}
				fDone = true;
			}
			finally
			{
				if (!fDone)
					base.Dispose(true);
			}
		}

		private void OnHelp(object o, EventArgs e)
		{
			Utils.Helper.Show("ana.ana");
		}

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
				finally
				{ base.Dispose(true); }
			}
			else
				base.Dispose(false);
		}
	}
}
