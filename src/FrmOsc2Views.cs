/*
 * Manages a capped list of extra scope view windows. Toolbar or menu clicks ask pModel for a new
 * view, wrap it in a FrmOsc2View, register its mag set with MagMags, add its item to the window
 * menu and hook its Closing event. Settings persistence saves the Index of each open view, then
 * recreates views from those indexes and has each load its own settings.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Instrumentation {
	public partial class FrmOsc2Views: IDisposable {
		public int Max;
		public OOScopeControl pModel;
		BindingList<FrmOsc2View> rgView;
		System.Windows.Forms.Form frmParent;
		System.Windows.Forms.ToolStripMenuItem mnuWindow;
		OOMagMags MagMags;

		public FrmOsc2Views(OOMagMags MagMags, OOScopeControl pModel, System.Windows.Forms.Form frmParent, System.Windows.Forms.ToolStripButton btn, System.Windows.Forms.ToolStripMenuItem mnu, System.Windows.Forms.ToolStripMenuItem mnuWindow) {
			this.MagMags = MagMags;
			this.pModel = pModel;
			this.frmParent = frmParent;
			this.mnuWindow = mnuWindow;
			// The cap is 64 when Utils.AttilaTheHun is true and 4 otherwise; Add and DoEventClick
			// stop adding once Count reaches it.
			this.Max = Utils.AttilaTheHun? 64: 4;
			this.rgView = new BindingList<FrmOsc2View>();

			if (btn != null)
				btn.Click += DoEventClick;
			if(mnu != null)
				mnu.Click += DoEventClick;
		}
        public int Count {
            get { return rgView.Count; }
        }
        /// <summary>
        /// Linear search comparing sz with the decimal text of each view's pView.Index, so "3"
        /// matches Index 3; returns null when nothing matches.
        /// </summary>
        public FrmOsc2View this[string sz] {
            get {
                for (int i = 0; i < Count; i++) {
                    if (this[i] != null && this[i].pView != null && this[i].pView.Index.ToString() == sz)
                        return this[i];
                }
                return null;
            }
        }
		public FrmOsc2View this[int i] {
			get {
				// An out-of-range index gives null instead of throwing.
				return i < 0 || i >= Count? null: rgView[i];
			}
		}
		public void Add(OOScopeView v, string sz) {
			FrmOsc2View view = null;
			if (Count >= Max)
				return;
			// Reuses the plot panels of MagMags[0], so MagMags must already hold an entry.
			view = new FrmOsc2View(pModel, v, frmParent, MagMags[0].dockTime.pnlPlot, MagMags[0].dockTime.pnlAna.pnlPlot);
			MagMags.Add(view.rgMag);
			this.mnuWindow.DropDownItems.Add(view.mnuW);
			view.Closing += DoEventClosing;
            rgView.Add(view);
			if (this.frmParent.Visible) view.Show();
			// The text picks one mag and fakes a click on it; any other text, including "",
			// activates none.
			if(sz == "Time") view.rgMag.magZoom.btn_Click(null, null);
			else if (sz == "XY") view.rgMag.magXYs.mnu_Click(null, null);
			else if (sz == "Histogram") view.rgMag.magHist.btn_Click(null, null);
			else if (sz == "FFT") view.rgMag.magFft.btn_Click(null, null);
			else if (sz == "Measure") view.rgMag.magMeasure.btn_Click(null, null);
			else if (sz == "Data") view.rgMag.magData.btn_Click(null, null);
            else if (sz == "Cursor") view.rgMag.magCursor.btn_Click(null, null);
		}
		/// <summary>
		/// Unlike Add, warns the user at the cap; a null e passes "Zoom".
		/// </summary>
		public void DoEventClick(object o, System.Windows.Forms.ToolStripItemClickedEventArgs e) {
			if (Count >= Max) {
				Utils.ShowWarning(frmParent, "Up to " + Max + " selection views are allowed.");
				return;
			}
			Add(pModel.NewView(), e == null ? "Zoom" : e.ClickedItem.Text);
		}
		public void DoEventClick(object o, System.EventArgs e) {
			// Comparing Count before and after shows whether a view was added, so last-used
			// settings load only into a new view.
			int before = Count;
			DoEventClick(null, (System.Windows.Forms.ToolStripItemClickedEventArgs)null);
			if (Count > before)
				this[Count - 1].LoadSettings(Utils.cfgLast, "osc");
		}
		public void SaveSettings(AppSettings cfg, string szKey) {
			int i;
			int[] opened = null;

			opened = new int[Count];
			for (i = 0; i < Count; i++)
				opened[i] = this[i].pView.Index;
			cfg.SetArray(szKey + ".views.opened", opened);

			for (i = 0; i < Count; i++) {
				Utils.frmLoader.AddLog(opened[i] + ", ");
				this[i].SaveSettings(cfg, szKey);
			}
		}
		public void LoadSettings(AppSettings cfg, string szKey) {
			int i;
			int[] opened = null;

			// Skipped entirely when "osc.load.view" is false (default true).
			if (!cfg.Get("osc.load.view", true)) return;

			// Always closes the first view; the loop ends when Count reaches 0 or after 128
			// passes.
			for (i = 0; i < 128 && Count > 0; i++)
				rgView[0].Close();

			opened = cfg.GetArrayInt(szKey + ".views.opened");
			if (opened != null && opened.Length > 0) {
				for (i = 0; i < opened.Length; i++) {
					Utils.frmLoader.AddLog(", " + opened[i]);
					Add(pModel.NewView(opened[i]), "");
				}

				// Per-view settings load only after all saved views exist.
				for (i = 0; i < Count; i++)
					this[i].LoadSettings(cfg, szKey);
			}
		}

    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
      // Cleanup runs only on explicit Dispose, not from a finalizer.
      if (disposing) {
        this.Cleanup();
      }
    }
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize((System.Object)this);
    }
  }
}
