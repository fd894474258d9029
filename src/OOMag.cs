/*
 * Base class for a scope view window that can be switched on and off from a menu item, a toolbar
 * button or code, with the presence of its dock view (ucDock) standing for the on state. Every
 * switch goes through the Enable property, which calls the subclass's Show or Hide and then docks
 * or undocks. Settings are saved and restored under keys built from a caller's prefix, the window
 * menu's name and szCfgMag, and IsConfigLoad is raised while a restore runs. Close only disables
 * the view, and Dispose passes managed cleanup to DisposeManaged.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation {
    public abstract partial class OOMag : IDisposable {
        
        public event SimpleEventObject EventClose;

        public OODock ucDock;
        
        public String szCfgMag;
        public String szCfgDock;
        public Boolean IsConfigLoad;
        public UCDockManager dockmanager;

        protected ToolStripMenuItem mnu;
        protected ToolStripMenuItem mnuWindow;
        protected ToolStripMenuItem mnuW;

        protected DockStyle dockStyle;
        protected DockStyle dockStyle2;

        protected String szDockStye;
        protected String szDockStye2;

        protected OOScopeView pView;

        public OOMag(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) {
            this.pView = pView;
            this.dockmanager = dockmanager;
            this.mnu = mnu;
            this.mnuWindow = mnuWindow;

            IsConfigLoad = false;
            dockStyle = DockStyle.Right;
            dockStyle = DockStyle.None;

            if (mnu != null) {
                mnu.Click += new EventHandler(mnu_Click);
            }
            if (btn != null) {
                btn.Click += new EventHandler(btn_Click);
            }
            this.btn = btn;
            // The view's own entry in the window menu; Show gives it its text.
            mnuW = new ToolStripMenuItem();
            mnuW.Click += new EventHandler(mnuWindow_Click);
        }

        /// <summary>
        /// On means a dock view exists, so the setter acts only when the requested value differs
        /// from that: turning on calls Show then DoDock, turning off calls Hide then DoUndock.
        /// </summary>
        public Boolean Enable {
            get {
                return ucDock != null;
            }
            set {
                if (value != Enable) {
                    if (value) {
                        Show();
                        DoDock();
                    }
                    else {
                        Hide();
                        DoUndock();
                    }
                }
            }
        }
        /// <summary>
        /// Clicks are ignored while the menu item is disabled; the toolbar button below has no such
        /// check.
        /// </summary>
        void mnu_Click(object sender, EventArgs e) {
            if (mnu.Enabled) {
                Enable = !Enable;
            }
        }

        public void btn_Click(object sender, EventArgs e) {
            Enable = !Enable;
        }

        void mnuDockClose(object sender, EventArgs e) {
            Enable = false;
        }

        /// <summary>
        /// Focuses the open view from its entry in the window menu, and does nothing while the view
        /// is off.
        /// </summary>
        void mnuWindow_Click(object sender, EventArgs e) {
            if (ucDock != null) {
                ucDock.DoFocus();
            }
        }

        public void Close() {
            Enable = false;
        }

        protected abstract void Show();

        protected abstract void Hide();

        /// <summary>
        /// Notifies listeners that the view closed; with no subscribers the null-conditional call
        /// does nothing.
        /// </summary>
        protected
        void raise_EventClose(object value0) {
            EventClose?.Invoke(value0);
        }

        protected virtual void Shown() {
        }

        /// <summary>
        /// Keys take the form prefix.view.menuName.cfgName.suffix; for example, "scope",
        /// "mnuWindow" and "fft" give "scope.view.mnuWindow.fft.enabled". With no szCfgMag nothing
        /// is saved.
        /// </summary>
        public virtual void SaveSettings(AppSettings cfg, String szKey) {
            if (szCfgMag == null) {
                return;
            }
            cfg.Set(szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".enabled", Enable);
            if (ucDock != null) {
                if (ucDock.mnuPersistence != null) {
                    cfg.Set(szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".Persistence", ucDock.mnuPersistence.Checked);
                }
                // Plot views add their own settings under the same key prefix.
                if (typeof(OOPlot).IsAssignableFrom(ucDock.GetType())) {
                    (ucDock as OOPlot).SaveSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag);
                }
            }
        }

        public virtual void LoadSettings(AppSettings cfg, String szKey) {
            IsConfigLoad = true;
            // Enable is restored first because persistence and plot settings can only be applied
            // to a dock view that exists once the view is on. A missing key reads as false, so the
            // view stays off.
            Enable = cfg.Get(szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".enabled", false);
            if (ucDock != null) {
                if (ucDock.mnuPersistence != null) {
                    ucDock.mnuPersistence.Checked = cfg.Get(szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".Persistence", false);
                }
                if (typeof(OOPlot).IsAssignableFrom(ucDock.GetType())) {
                    (ucDock as OOPlot).LoadSettings(cfg, szKey + ".view." + mnuWindow.Name + "." + szCfgMag);
                }
            }
            IsConfigLoad = false;
        }

        /// <summary>
        /// Only the disposing path does work; with false nothing is released.
        /// </summary>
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
