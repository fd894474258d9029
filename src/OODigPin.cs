/*
 * Holds one digital pin channel: the pin number lives in the Pin0 value, alongside display state
 * such as selection, hidden flag, row height, colours and edit-panel settings. The Selected, Hide
 * and Height setters ignore same-value assignments and otherwise raise EventView so views redraw.
 * The Value setter raises EventPin on every write. Settings are saved under szKey plus a fixed
 * suffix per field. LoadSettings writes the fields directly and raises EventView once at the end.
 * DoClone copies another pin through the setters, so the usual events fire.
 */
using System.Drawing;

namespace Instrumentation {
    public class OODigPin : OOBat {
        public event SimpleEvent EventView;
        public event SimpleEvent EventConfig;
        public event SimpleEventObject EventPin;

        public OOValue Pin0;
        public Color ForeColor;
        public Color BackColor;
        public bool EditData;
        public bool Static;
        public bool MarkDrag = false, MarkDrop = false;

        protected bool iSelected;
        protected bool iHide;

        protected int iHeight;
        protected bool iEditSelected;
        protected int iEditHeight;

        /// <summary>
        /// Default pin is named "DIO" with pin number -1 and Static left false; if setup fails, the
        /// partly built object is disposed and the exception rethrown.
        /// </summary>
        public OODigPin() {
            try {
                Init("DIO", -1);
            } catch {
                Dispose();
                throw;
            }
        }
        /// <summary>
        /// Static is set before Init, so the pin is marked static even though Init does not touch
        /// that flag.
        /// </summary>
        public OODigPin(string sz, int i) {
            try {
                Static = true;
                Init(sz, i);
            } catch {
                Dispose();
                throw;
            }
        }

        private void Init(string sz, int i) {
            NoValue = false;
            Name = sz;
            iHeight = 22;
            // iSelected is already false at this point, so the setter returns early and raises no
            // EventView.
            Selected = false;
            ForeColor = SystemColors.WindowText;
            BackColor = SystemColors.Window;
            iEditHeight = 36;
            Pin0 = new OOValue(TValueStyle.None, "");
            Pin0.Name = "Pin";
            // Written straight to Pin0 rather than through Value, so EventPin is not raised during
            // construction.
            Pin0.Value = i;
        }


        protected void raise_EventView() {
            if (EventView != null) EventView();
        }

        protected void raise_EventConfig() {
            if (EventConfig != null) EventConfig();
        }

        protected override void Dispose(bool a) {
            if (a) {
                try {

                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

        public override double Value {
            get {
                return Pin0.Value;
            }
            // EventPin fires on every assignment, even when the number is unchanged, with this pin
            // as the sender.
            set {
                Pin0.Value = value;
                if (EventPin != null) EventPin(this);
            }
        }
        public virtual int Pin {
            // Truncates toward zero: a stored 3.9 reads as 3, and -1.5 reads as -1.
            get { return((int)Value);}
            set { Value = value;}
        }

        public bool Selected {
            set {
                if (iSelected == value) return;
                iSelected = value;
                if (EventView != null) EventView();
            }
            get {
                return( iSelected);
            }
        }
        public bool Hide {
            set {
                if (iHide == value) return;
                iHide = value;
                if (EventView != null) EventView();
            }
            get {
                return( iHide);
            }
        }

        public int Height {
            get { return (iHeight); }
            set {
                if (iHeight == value) return;
                iHeight = value;
                if (EventView != null) EventView();
            }
        }

        public override void SaveSettings(AppSettings cfg, string szKey) {
            cfg.Set(szKey + ".hide", iHide);
            cfg.Set(szKey + ".pin", Pin0.Value);
            cfg.Set(szKey + ".selected", iSelected);
            cfg.Set(szKey + ".height", iHeight);
            cfg.Set(szKey + ".fore.color", ForeColor);
            cfg.Set(szKey + ".back.color", BackColor);
            cfg.Set(szKey + ".edit.selected", iEditSelected);
            cfg.Set(szKey + ".edit.data",EditData);
            cfg.Set(szKey + ".edit.height", iEditHeight);
        }

        /// <summary>
        /// Flags and sizes come from cfg, but both colours come from cfgStyle. A missing key falls
        /// back to its default, such as pin -1 or height 26. Fields bypass the setters, so EventPin
        /// never fires here, and a single EventView is raised at the end.
        /// </summary>
        public virtual void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgStyle) {
            iHide = cfg.Get(szKey + ".hide", false);
            Pin0.Value = cfg.Get(szKey + ".pin", -1);
            iSelected = cfg.Get(szKey + ".selected", false);
            iHeight = cfg.Get(szKey + ".height", 26);
            ForeColor = cfgStyle.Get(szKey + ".fore.color", SystemColors.WindowText);
            BackColor = cfgStyle.Get(szKey + ".back.color", SystemColors.Window);
            iEditSelected = cfg.Get(szKey + ".edit.selected", false);
            EditData = cfg.Get(szKey + ".edit.data",false);
            iEditHeight = cfg.Get(szKey + ".edit.height", 36);
            if (EventView!=null) EventView();
        }
        public override void LoadSettings(AppSettings cfg, string szKey) {
            // The same store supplies both settings and style colours.
            LoadSettings(cfg, szKey, cfg);
        }

        /// <summary>
        /// Unlike Selected and Height, the edit-panel properties raise no event when they change.
        /// </summary>
        public bool EditSelected {
            set {
                if (iEditSelected == value) return;
                iEditSelected = value;
            }
            get {
                return( iEditSelected);
            }
        }
        public int EditHeight {
            get { return (iEditHeight); }
            set {
                if (iEditHeight == value) return;
                iEditHeight = value;
            }
        }

        /// <summary>
        /// Because values go through the setters, EventPin and EventView may fire during the copy.
        /// The copy is always marked Selected, whatever the source's state. Static is copied only
        /// when fStatic is true.
        /// </summary>
        public virtual void DoClone(OODigPin p, bool fStatic) {
            Name = p.Name;
            Pin = p.Pin;
            ForeColor = p.ForeColor;
            BackColor = p.BackColor;
            Selected = true;
            Height = p.Height;
            EditSelected = p.EditSelected;
            EditHeight = p.EditHeight;
            EditData = p.EditData;
            Hide = p.Hide;
            if (fStatic) Static = p.Static;
        }
    }
}
