/*
 * Top-docked toolstrip of view buttons, grouped by separators into export, waveform views,
 * digital, zoom, options and help. Each button is registered with Utils.Helper. In this class only
 * Help gets a Click handler. DoMagic runs on resize and visibility changes, and in a vertical
 * strip it switches buttons between image-only and image-and-text depending on overflow. Dispose
 * empties Items through DisposeItems and clears the owner reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;

namespace Instrumentation
{
	public class OOToolStripTools : ToolStrip {
        public ToolStripButton btnExport, btnTime, btnPers, btnHist, btnFft, btnXY, btnData, btnAnalyzer, btnDigEvents, btnSelection, btnMeasure, btnView, btnOptions, btnCurrent, btnAudio, btnHelp;
		public Form frmOwner;

		public OOToolStripTools(Form frmOwner) {
            Name = "views";
            this.frmOwner = frmOwner;

            Stretch = true;
            Dock = DockStyle.Top;
            GripStyle = ToolStripGripStyle.Hidden;

            //
            //	Exports
            //
            btnExport = new ToolStripButton("Export", Utils.imgList["Export"]);
            Items.Add(btnExport);
            Utils.Helper.Add(btnExport, "osc.view.btn.export");
            Items.Add(new ToolStripSeparator());

            //
            //	Waveforms
            //
            btnPers = new ToolStripButton("Persistence", Utils.imgList["persistence"]);
            Items.Add(btnPers);
            Utils.Helper.Add(btnPers, "osc.view.btn.persistence");

            btnXY = new ToolStripButton("Add XY", Utils.imgList["XY"]);
            Items.Add(btnXY);
            Utils.Helper.Add(btnXY, "osc.view.btn.xy");

            btnHist = new ToolStripButton("Histogram", Utils.imgList["Histogram"]);
            Items.Add(btnHist);
            Utils.Helper.Add(btnHist, "osc.view.btn.histogram");

            btnFft = new ToolStripButton("FFT", Utils.imgList["fft"]);
            Items.Add(btnFft);
            Utils.Helper.Add(btnFft, "osc.view.btn.fft");

            btnData = new ToolStripButton("Data", Utils.imgList["Data"]);
            Items.Add(btnData);
            Utils.Helper.Add(btnData, "osc.view.btn.data");

            btnMeasure = new ToolStripButton("Measure", Utils.imgList["Measure"]);
            Items.Add(btnMeasure);
            Utils.Helper.Add(btnMeasure, "osc.view.btn.measure");

            btnCurrent = new ToolStripButton("Current", Utils.imgList["current"]);
            Items.Add(btnCurrent);
            Utils.Helper.Add(btnCurrent, "osc.view.btn.current");

            btnAudio = new ToolStripButton("Audio", Utils.imgList["audio"]);
            Items.Add(btnAudio);
            Utils.Helper.Add(btnAudio, "osc.view.btn.audio");

            Items.Add(new ToolStripSeparator());

            //
            //	Digital
            //
            btnAnalyzer = new ToolStripButton("Digital", Utils.imgList["digital"]);
            Items.Add(btnAnalyzer);
            Utils.Helper.Add(btnAnalyzer, "osc.view.btn.analyzer");

            btnDigEvents = new ToolStripButton("Events", Utils.imgList["Events"]);
            Items.Add(btnDigEvents);
            Utils.Helper.Add(btnDigEvents, "osc.view.btn.events");
            Items.Add(new ToolStripSeparator());

            //
            //	View
            //
            btnView = new ToolStripButton("Zoom", Utils.imgList["Zoom"]);
            Items.Add(btnView);
            Utils.Helper.Add(btnView, "osc.view.btn.zoom");

            btnTime = new ToolStripButton("Zoom 0", Utils.imgList["XT"]);
            Items.Add(btnTime);
            Utils.Helper.Add(btnTime, "osc.view.btn.time");

            Items.Add(new ToolStripSeparator());

			//
			// Config
			//
			btnOptions = new ToolStripButton("Options",Utils.imgList["Options"]);
            Items.Add(btnOptions);
            // Options and Help register plain sentences with Utils.Helper, unlike the dotted keys
            // used above.
            Utils.Helper.Add(btnOptions,"Open options (Ctrl+P).");

            Items.Add(new ToolStripSeparator());

            btnHelp = new ToolStripButton("Help", Utils.imgList["Help"]);
            Items.Add(btnHelp);
            Utils.Helper.Add(btnHelp, "Show help (F1).");
            btnHelp.Click += OnHelp;
 		}
        /// <summary>
        /// Each pass disposes Items[0], which relies on a disposed ToolStripItem removing itself
        /// from its owner's Items so the count falls. The cap of 100 bounds the loop if an item
        /// stays. The constructor adds 15 buttons and 5 separators, so 20 passes empty the strip.
        /// </summary>
        void DisposeItems() {
            for (int a = 0; Items.Count != 0 && a < 100; a++) {
                IDisposable i = Items[0];
				if(i != null) {
	                i.Dispose();
        		}
			}
			frmOwner = null;
		}
        protected override void OnVisibleChanged(EventArgs e) {
            DoMagic();
            base.OnVisibleChanged(e);
        }
        /// <summary>
        /// The base call runs first, so layout for the new size is done before DoMagic reads the
        /// overflow state.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            DoMagic();
        }
        /// <summary>
        /// Applies only to vertical strips. With no overflow, it scans forward and widens
        /// image-only buttons to image-and-text one at a time. If the overflow button then shows,
        /// it reverts that button and stops. With overflow, it scans backward and narrows
        /// image-and-text buttons until the overflow button disappears. Example: if widening the
        /// seventh button brings up overflow, that button returns to image-only and the first six
        /// keep their text.
        /// </summary>
        public void DoMagic() {
            if (Orientation != System.Windows.Forms.Orientation.Vertical) return;
            if (!OverflowButton.Visible) for (int a = 0; a < Items.Count; a++) {
                    // The exact type comparison skips separators and any subclass of these two
                    // button types.
                    if (Items[a].GetType() != typeof(ToolStripSplitButton) && Items[a].GetType() != typeof(ToolStripButton)) continue;
                    // Items that are hidden without being on the overflow are ignored, but
                    // overflowed items still count.
                    if (!Items[a].Visible && !Items[a].IsOnOverflow) continue;
                    if (Items[a].DisplayStyle != ToolStripItemDisplayStyle.Image) continue;
                    Items[a].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    if (!OverflowButton.Visible) continue;
                    Items[a].DisplayStyle = ToolStripItemDisplayStyle.Image;
                    break;
            } else for (int a = Items.Count - 1; a >= 0 && OverflowButton.Visible; a--) {
                    if (Items[a].GetType() != typeof(ToolStripSplitButton) && Items[a].GetType() != typeof(ToolStripButton)) continue;
                    if (!Items[a].Visible && !Items[a].IsOnOverflow) continue;
                    if (Items[a].DisplayStyle != ToolStripItemDisplayStyle.ImageAndText) continue;
                    Items[a].DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
        }
        void OnHelp(object o, EventArgs e) { Utils.Helper.Show("osc.osc"); }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
					DisposeItems();
		        }
                finally {
                    base.Dispose(disposing);
                }
            }
            else base.Dispose(disposing);
        }
	}
}
