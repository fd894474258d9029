/*
 * Provides a base class for a panel that is switched on and off from a menu item, a toolbar button
 * or saved settings. The Enable property does all the work: subclasses build their dock in Show
 * and tear it down in Hide, while the base class manages the Window menu entry, registration with
 * the dock manager and the close event. Toggling, closing, disposing and loading settings all go
 * through Enable, so they follow the same path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Instrumentation {
    public abstract partial class UCMag : IDisposable {
        private SimpleEventObject eventClose;
        public UCDock2          ucDock;
        /// <summary>
        /// Used both as the text of the Window menu entry and as the middle part of the settings
        /// key.
        /// </summary>
        public string           szCfgMag;
        public string           szCfgDock;

        public bool             IsConfigLoad;

        public UCDockManager    dockmanager;

        protected ToolStripMenuItem mnu;
        protected ToolStripMenuItem mnuWindow, mnuW;
        protected DockStyle         dockStyle, dockStyle2;
        /// <summary>
        /// Handed unchanged to the dock manager along with the matching DockStyle values when the
        /// dock is registered.
        /// </summary>
        protected string            szDockStye, szDockStye2;

        protected abstract void Show();
        protected abstract void Hide();
        

        /// <summary>
        /// Both accessors are synchronized on this instance, so concurrent subscribe and
        /// unsubscribe calls cannot lose a handler.
        /// </summary>
        public event SimpleEventObject EventClose {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                eventClose = (SimpleEventObject)Delegate.Combine(eventClose, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                eventClose = (SimpleEventObject)Delegate.Remove(eventClose, value);
            }
        }

        protected void OnEventClose(object value) {
            // The local copy keeps a handler removed on another thread from turning the checked
            // delegate into null before the call.
            SimpleEventObject handler = eventClose;
            if (handler != null) handler(value);
        }

        public UCMag(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn) {
            this.dockmanager    = dockmanager;
            this.mnu            = mnu;
            this.mnuWindow      = mnuWindow;

            this.IsConfigLoad   = false;
            this.dockStyle      = DockStyle.Right;
            this.dockStyle      = DockStyle.None;

            if (mnu != null) mnu.Click += this.mnu_Click;
            if (btn != null) btn.Click += this.btn_Click;
        }

        public bool Enable {
            get {
                // The panel counts as enabled exactly when a dock exists, so Show must set ucDock
                // for enabling to succeed.
                return ucDock != null;
            }
            set {
                // Show or Hide runs only on a real change. The base builds the Window menu entry
                // before Show, hands the dock Show made to the dock manager, and undoes both on Hide.
                if (value == Enable) return;
                if (value) {
                    mnuW = new ToolStripMenuItem(szCfgMag);
                    mnuW.Click += this.mnuWindow_Click;
                    if (mnuWindow != null) mnuWindow.DropDownItems.Add(mnuW);
                    Show();
                    if (ucDock == null) {
                        if (mnuWindow != null) mnuWindow.DropDownItems.Remove(mnuW);
                        mnuW.Dispose();
                        mnuW = null;
                        return;
                    }
                    // A dock closed or disposed by its window turns the panel off.
                    ucDock.Disposed += this.mnuDockClose;
                    dockmanager.Add(ucDock, szDockStye, szDockStye2, dockStyle, dockStyle2);
                    Shown();
                }
                else {
                    Hide();
                    UCDock2 uc = ucDock;
                    // ucDock is cleared before the dock is closed, so any re-entrant Enable =
                    // false reads false and returns at once.
                    ucDock = null;
                    uc.Disposed -= this.mnuDockClose;
                    uc.Close();
                    // Close may already have disposed the dock; Dispose is called only when it has
                    // not.
                    if (!uc.IsDisposed && !uc.Disposing) uc.Dispose();
                    if (mnuWindow != null) mnuWindow.DropDownItems.Remove(mnuW);
                    mnuW.Dispose();
                    mnuW = null;
                    OnEventClose(this);
                }
            }
        }

        private void mnu_Click(object sender, EventArgs e) {
            // Clicks on a disabled menu item are ignored.
            if (mnu.Enabled) Enable = !Enable;
        }
        public void btn_Click(object sender, EventArgs e) {
            this.Enable = !this.Enable;
        }
        private void mnuDockClose(object sender, EventArgs e) {
            Enable = false;
        }

        private void mnuWindow_Click(object sender, EventArgs e) {
            if (ucDock != null) {
                ucDock.DoFocus();
            }
        }

 

        public void Close() {
            Enable = false;
        }

    
        /// <summary>
        /// Runs after the new dock has been registered with the dock manager.
        /// </summary>
        protected virtual void Shown() {
          
        }

        public virtual void SaveSettings(AppSettings cfg, string szKey) {
            if (szCfgMag == null) return;

            // For example, szKey "main" and szCfgMag "Scope" give the key "main.Scope.enabled".
            cfg.Set(szKey + "." + szCfgMag + ".enabled", Enable);
        }

        public virtual void LoadSettings(AppSettings cfg, string szKey) {
            // IsConfigLoad stays true while Enable runs Show, so overrides can tell a settings
            // load apart from a user click. When the key is missing, the default false turns the
            // panel off.
            IsConfigLoad = true;
            Enable = cfg.Get(szKey + "." + szCfgMag + ".enabled", false);

            IsConfigLoad = false;
        }
        
        /// <summary>
        /// Only the explicit Dispose path closes the panel; when disposing is false, nothing is
        /// done.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                Close();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
