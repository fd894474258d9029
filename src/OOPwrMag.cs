/*
 * Keeps a list of plot docks built on the shared acquisition object and caps how many can exist at
 * Max. AddView creates each dock, registers it with the dock manager and the window menu, and
 * passes its save events on to EventSave subscribers. SaveSettings writes dock names and indexes,
 * then each dock's settings and the layout. LoadSettings reads them back in that order.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation {
	public partial class OOPwrMag : IDisposable {
		public event SimpleEventObject EventClose;
		public event SimpleEventObject EventSave;
		public System.ComponentModel.BindingList<OOPwrDock> rgDock;
		public UCDockManager dockmanager;
		public bool IsConfigLoad;
		public OOPwrAcq pAcq;
		public int Max;
		protected ToolStripMenuItem mnuWindow;
		protected SimpleEventObject pEventSave;
		protected Form frmPwr;

		public OOPwrMag(Form frmPwr, UCDockManager dockmanager, OOPwrAcq pAcq, ToolStripMenuItem mnuWindow) {
			this.frmPwr = frmPwr;
			this.dockmanager = dockmanager;
			this.pAcq = pAcq;
			this.mnuWindow = mnuWindow;
			// Four plots normally, 64 when Utils.AttilaTheHun is set.
			Max = Utils.AttilaTheHun ? 64 : 4;
			IsConfigLoad = false;
			rgDock = new System.ComponentModel.BindingList<OOPwrDock>();
			// Stored once so the same delegate is attached to every dock's EventSave.
			pEventSave = OnEventSave;
		}

		public int Count {
			get {
				return rgDock.Count;
			}
		}

		/// <summary>
		/// Linear search by Title that returns the first match, or null.
		/// </summary>
		public OOPwrDock this[string sz] {
			get {
				for(int i = 0;i < Count;i++)
					if(this[i] != null && this[i].Title == sz)
						return this[i];
				return null;
			}
		}

		public OOPwrDock this[int i] {
			get {
				return( i >= 0 && i < Count ) ? rgDock[i] : null;
			}
		}

		void OnViewClick(object o, EventArgs e) {
			string sz = "View";
			AddView(sz, 0);
		}

		public void AddView(string sz, int idx) {
			OOPwrDock dock = null;
			if(Count >= Max) { 	//up to
				if(!IsConfigLoad)	//IsConfigLoad on errors only, ignore then
					Utils.ShowWarning(frmPwr, "Up to " + Max + " " + "plots are allowed.");
				return;
			}
			// An index below 1 means pick the smallest unused one. Any match restarts the scan
			// with idx+1, so existing indexes 1, 3, 2 yield 4.
			if(idx < 1) {
				idx = 1;
				for(int  i = 0;i < Count;i++)
					if(this[i].Index == idx) {
						idx++;
						i = -1;
					}
			}
			Utils.Helper.frmHelp = frmPwr;
			dock = new OOPwrDock(pAcq, idx);
			Utils.Helper.frmHelp = null;
			dock.Disposed += OnDockClose;
			dock.EventSave += pEventSave;
			rgDock.Add(dock);
			dockmanager.Add(dock, "pwr.plot", "", DockStyle.Bottom, DockStyle.Bottom);
			mnuWindow.DropDownItems.Add(dock.mnuW);
			// Skipped during a configuration load, where LoadSettings then calls each dock's own
			// LoadSettings.
			if(!IsConfigLoad) {
				if(sz == "default") { //no configuration set / no dialog file
					dock.View.Add(1, 1);
					dock.View.Add(1, 2);
					dock.View.Add(2, 1);
					dock.View.Add(2, 2);
					dock.View.Add(0, 1);
					dock.View.Add(0, 2);
				} else 		//from configuration load
					dock.fShowAdd = true;
			}
		}

		void OnEventSave(object o) {
			if(EventSave != null)
				EventSave(o);
		}

		public void SaveSettings(AppSettings cfg) {
			string[] names = null;
			int[] indexes = null;
			names = new string[Count];
			indexes = new int[Count];
			for(int i = 0;i < Count;i++) {
				names[i] = this[i].Name;
				indexes[i] = this[i].Index;
			}
			// These parallel arrays are rejected by LoadSettings unless their lengths match.
			cfg.SetArray("pwr.views.names", names);
			cfg.SetArray("pwr.views.indexes", indexes);
			if(Count != 0)
				Utils.frmLoader.AddLog("  view: ");
			for(int i = 0;i < Count;i++) {
				Utils.frmLoader.AddLog(this[i].Index + ", ");
				this[i].SaveSettings(cfg);
			}
			if(Count != 0)
				Utils.frmLoader.AddLog(Environment.NewLine);
			dockmanager.SaveSettings(cfg, "pwr");
		}

		public void LoadSettings(AppSettings cfg) {
			int i;
			AppSettings set;
			string[] names = null;
			int[] indexes = null;
			set = Utils.WhichSettings(cfg, "pwr.load.view", true);
			names = set.GetArray("pwr.views.names");
			indexes = set.GetArrayInt("pwr.views.indexes");
			// Clears before validating, so a missing or mismatched pair leaves no docks.
			Clear();
			if(names == null || indexes == null || names.Length != indexes.Length)
				return;
			// Suppresses the limit warning and the new-dock setup in AddView until the layout is
			// loaded.
			IsConfigLoad = true;
			for(i = 0;i < names.Length;i++)
				AddView(names[i], indexes[i]);
			if(Count != 0)
				Utils.frmLoader.AddLog("  view: ");
			for(i = 0;i < Count;i++) {
				Utils.frmLoader.AddLog(this[i].Index + ", ");
				this[i].LoadSettings(set);
			}
			if(Count != 0)
				Utils.frmLoader.AddLog(Environment.NewLine);
			set = Utils.WhichSettings(cfg, "pwr.load.location", true);
			dockmanager.LoadSettings(set, "pwr");
			IsConfigLoad = false;
		}

		public void Shown() {
		}

		protected virtual void Dispose(bool disposing) {
			// Managed cleanup runs only through Dispose(), where disposing is true.
			if(disposing)
				DisposeManaged();
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
