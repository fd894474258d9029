/*
 * Provides a Panel that fills its parent and reports its life to listeners: setting Title raises
 * EventTitle, Close detaches the panel and then raises EventClose, and DoLeave raises EventLeave.
 * DoFocus makes the panel visible by selecting every enclosing tab page and restoring a minimized
 * top-level form and its owner, then raises EventEnter through DoEnter. The two virtual ToText
 * overloads return null here.
 */
using System.Windows.Forms;

namespace Instrumentation {
    public class UCDock2 : Panel {

        public event SimpleEventObject EventEnter;
        public event SimpleEventObject EventClose;
        public event SimpleEvent EventTitle;
        public event SimpleEvent EventLeave;

        public string TitlePlus;
        public string szCfg;
        public ContextMenuStrip mnuContext;

        private string szTitle;

        // Where UCDockManager.Add was asked to place the dock, kept so the manager can place it
        // again when a restored layout leaves it out.
        public string szDockStyle, szDockStyle2;
        public DockStyle dockStyle, dockStyle2;

        public UCDock2(string szCfg) {

            bool _b1 = false;

            try {

                this.szCfg = szCfg;

                // Going through the Title setter also fires EventTitle, but no handler can be
                // attached during construction, so nothing is raised yet.
                this.Title = szCfg;

                this.Text = szCfg;

                this.Dock = DockStyle.Fill;

                _b1 = true;

            }
            finally {
                // If any step above throws, _b1 stays false and the panel is disposed before the
                // exception leaves the constructor.
                if (! _b1) {
                    base.Dispose(true);
                }
            }

        }

        public void Close() {

            // Detaching comes first, so EventClose handlers already see the panel out of its
            // container.
            this.Parent = null;

            if (this.EventClose != null) {
                this.EventClose(this);
            }

        }

        public string Title {
            get {
                return this.szTitle;
            }
            set {
                this.szTitle = value;
                if (this.EventTitle != null) {
                    this.EventTitle();
                }
            }
        }

        public void DoLeave() {

            if (this.EventLeave != null) {
                this.EventLeave();
            }

        }

        public void DoFocus(bool ff) {

            Control _ctl1;
            Form _fllw;
            TabPage _fllwp = null;
            Form _fmOwner;
            TabControl _t1 = null;

            _fllw = null;
            _fmOwner = null;

            _ctl1 = this;

            // Walks from this panel up to the root, selecting each TabPage in its parent
            // TabControl, so nested tabs all switch to show the panel. The type check is exact, so
            // subclasses of TabPage or TabControl are skipped.
            while(_ctl1 != null) {

                if (typeof(TabPage) == _ctl1.GetType()) {

                    _fllwp = (TabPage)_ctl1;

                    if (!(_fllwp.Parent == null)) {
                        if (typeof(TabControl) == _fllwp.Parent.GetType()) {

                            _t1 = (TabControl)_fllwp.Parent;

                            _t1.SelectedTab = _fllwp;

                        }
                    }


                }

                _ctl1 = _ctl1.Parent;

            }


            // Only a top-level Form is restored; the owner is checked too, one level up only.
            if (!(this.TopLevelControl == null) 
              && typeof(Form).IsAssignableFrom(this.TopLevelControl.GetType())) {

                _fllw = (Form)this.TopLevelControl;

                if (_fllw.WindowState == FormWindowState.Minimized) {
                     _fllw.WindowState = FormWindowState.Normal;
                }

                if (!(_fllw.Owner == null)) {

                    _fmOwner = _fllw.Owner;

                    if (_fmOwner.WindowState == FormWindowState.Minimized) {
                         _fmOwner.WindowState = FormWindowState.Normal;
                    }

                }

            }

            // With ff false, the panel is made visible and EventEnter still fires, but keyboard
            // focus is not moved.
            if (ff) {
                this.Focus();
            }


            this.DoEnter();

        }

        public void DoFocus() {

            this.DoFocus(true);

        }

        public void DoEnter() {

            if (this.EventEnter != null) {
                this.EventEnter(this);
            }

        }

        /// <summary>
        /// Both ToText overloads return null unless a subclass overrides them.
        /// </summary>
        public virtual OOHeaderData ToText(System.Globalization.CultureInfo culture) {

            OOHeaderData _ret = null;

            return _ret;

        }

        public virtual OOHeaderData ToText() {

            OOHeaderData _ret = null;

            return _ret;

        }

    } // class UCDock2

}
