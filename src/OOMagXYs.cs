/*
 * Keeps a list of XY scope views, up to Max of them, each an OOMagXY with its own numeric Index. A
 * menu or button click adds a view with the lowest free index, and Add puts every view under one
 * shared "XY Views" submenu. Saving records the list of indices plus each view's settings. Loading
 * turns off all current views, re-creates one per stored index and then restores each one's
 * settings, with IsConfigLoad raised throughout.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Instrumentation {
	public partial class OOMagXYs : IDisposable {

        public int Max;

        OOScopeView pView;

        UCDockManager dockmanager;
        ToolStripMenuItem mnu;

        BindingList<OOMagXY> rgXYView;
        ToolStripMenuItem mnuWindow;
        ToolStripMenuItem mnuW;
        Boolean IsConfigLoad;

		public OOMagXYs(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) {
            
            this.dockmanager = dockmanager;
            this.mnuWindow = mnuWindow;
            this.pView = pView;

            // Allows 64 views when Utils.AttilaTheHun is set and 4 otherwise.
            Max = Utils.AttilaTheHun ? 64 : 4;
            IsConfigLoad = false;
            rgXYView = new BindingList<OOMagXY>();
            
            if (mnu != null) {
                mnu.Click += new EventHandler(mnu_Click);
            }
            if (btn != null) {
                btn.Click += new EventHandler(mnu_Click);
            }
		}

        /// <summary>
        /// Returns the first view whose dock name is a prefix of sz, or null; every listed view's
        /// ucDock is read.
        /// </summary>
        public OOMagXY this[String sz] {
            get {
                for (Int32 i = 0; i < Count; i++) {
                    if (sz.StartsWith(this[i].ucDock.Name)) {
                        return this[i];
                    }
                }
                return null;
            }
        }

        public OOMagXY this[Int32 n] {
            get {
                // Out-of-range positions give null rather than an exception.
                if (n < 0 || n >= Count) {
                    return null;
                }
                return rgXYView[n];
            }
        }

        public Int32 Count {
            get {
                return rgXYView.Count;
            }
        }

        /// <summary>
        /// When full, the warning is shown only if pView.Top is set, but the click never adds a
        /// view. Otherwise it finds the smallest unused index, restarting the scan after each hit:
        /// with indices {0,2,1} the candidate goes 0→1→2→3 and 3 is added.
        /// </summary>
        public void mnu_Click(object sender, EventArgs e) {
            if (Count >= Max) {
                if (pView.Top) {
                    Utils.ShowWarning(dockmanager.frmParent, "Up to " + Max + " XY views are allowed.");
                }
            }
            else {
                Int32 i;
                Int32 idxNew = 0;
                i = 0;
                while (i < Count) {
                    if (this[i].Index == idxNew) {
                        idxNew++;
                        i = 0;
                    }
                    else {
                        i++;
                    }
                }
                Add(idxNew);
            }
        }

        /// <summary>
        /// Does nothing once Max views exist. The submenu is created on the first add and shared by
        /// all later views. The view gets the current IsConfigLoad before Enable is set, so its
        /// Show can tell whether a load is under way; the flag is then cleared on the view.
        /// </summary>
        public void Add(Int32 idx) {
            
            OOMagXY xyscp = null;
            if (Count >= Max) {
            }
            else {
                if (mnuW == null) {
                    mnuW = new ToolStripMenuItem("&XY Views");
                    mnuWindow.DropDownItems.Add(mnuW);
                }
                xyscp = new OOMagXY(dockmanager, mnuW, pView, idx);
                xyscp.IsConfigLoad = IsConfigLoad;
                rgXYView.Add(xyscp);
                xyscp.EventClose += new SimpleEventObject(DoEventClose);
                xyscp.Enable = true;
                xyscp.IsConfigLoad = false;
            }
        }

        public void SaveSettings(AppSettings cfg, String szKey) {
            Int32 i;

            int[] rg;
            rg = null;
            rg = new int[Count];
            for (i = 0; i < Count; i++) {
                rg[i] = this[i].Index;
                // The view with pView.Index 0 uses the caller's prefix unchanged; the others add
                // ".view." and the window menu name, and loading mirrors this.
                if (pView.Index == 0) {
                    this[i].SaveSettings(cfg, szKey);
                }
                else {
                    this[i].SaveSettings(cfg, szKey + ".view." + mnuWindow.Name);
                }
            }
            cfg.SetArray(szKey + ".view." + mnuWindow.Name + ".enabled", rg);
        }

        public void LoadSettings(AppSettings cfg, String szKey) {
            Int32 i, j;

            // remove all
            while (Count != 0) {
                this[0].Enable = false;
            }

            int[] rg;
            rg = cfg.GetArrayInt(szKey + ".view." + mnuWindow.Name + ".enabled");
            // With no stored list the method returns, leaving no views open.
            if (rg == null) {
                return;
            }
            IsConfigLoad = true;
            for (j = 0; j < rg.Length; j++) {
                // Add still enforces Max, so a stored list longer than Max yields only Max views.
                Add(rg[j]);
            }
            for (i = 0; i < Count; i++) {
                if (pView.Index == 0) {
                    this[i].LoadSettings(cfg, szKey);
                }
                else {
                    this[i].LoadSettings(cfg, szKey + ".view." + mnuWindow.Name);
                }
            }

            IsConfigLoad = false;
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                DisposeManaged();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
