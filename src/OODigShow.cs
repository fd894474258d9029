/*
 * Builds the on/off display switches for a view chosen by szKey and relays any change to them
 * through EventShow. The keys "ana" and "osc" both get six switches, stored under "ana.show.*"
 * keys. The key "pat" gets eight. Each switch's Event and EventEnabled both forward to
 * DoEventShow.
 */
namespace Instrumentation {
    public class OODigShow : OOBat {
        public event SimpleEvent EventShow;
        public OOLogic[] Show= null;

        public OODigShow(string szKey) {
            try {
                if (szKey == "ana" || szKey == "osc") {
                    Show = new OOLogic[6];
                    Show[0] = new OOLogic("ana.show.edit", true); Show[0].Name = "Edit";
                    Show[1] = new OOLogic("ana.show.dio", true); Show[1].Name = "DIO";
                    Show[2] = new OOLogic("ana.show.trigger", true); Show[2].Name = "Trigger";
                    Show[3] = new OOLogic("ana.show.X1", false); Show[3].Name = "X1";
                    Show[4] = new OOLogic("ana.show.X2", false); Show[4].Name = "X2";
                    Show[5] = new OOLogic("ana.show.sts", false); Show[5].Name = "Current value";
                }
                else if (szKey == "pat") {
                    Show = new OOLogic[8];
                    Show[0] = new OOLogic("pat.show.edit", true); Show[0].Name = "Edit";
                    Show[1] = new OOLogic("pat.show.dio", true); Show[1].Name = "DIO";
                    Show[2] = new OOLogic("pat.show.type", true); Show[2].Name = "Type";
                    Show[3] = new OOLogic("pat.show.output", true); Show[3].Name = "Output";
                    Show[4] = new OOLogic("pat.show.idle", false); Show[4].Name = "Idle";
                    // Fills slots 5 to 7 with switches named "Parameter 1" to "Parameter 3",
                    // stored under keys "pat.show.param1" to "pat.show.param3".
                    for(int i=0; i<3; i++) {
                        Show[i+5] = new OOLogic("pat.show.param" + (i + 1).ToString(), false); Show[i+5].Name = "Parameter " + (i + 1).ToString();
                    }
                }
                // Any other szKey leaves Show null, so this loop throws and the constructor
                // disposes the object and rethrows.
                for(int i=0; i<Show.Length; i++) {
                    Show[i].Event += new SimpleEvent(DoEventShow);
                    Show[i].EventEnabled += new SimpleEvent(DoEventShow);
                }
            }catch {
                Dispose();
                throw;
            }
        }

        public void DoEventShow() {
            if (EventShow != null) {
                EventShow();
            }
        }

        /// <summary>
        /// Each switch is saved under its display Name, so a rename changes its key, for example
        /// szKey + ".show.Current value".
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey) {
            for (int i = 0; i < Show.Length; i++) {
                Show[i].SaveSettings(cfg, szKey + ".show." +  Show[i].Name);
            }
        }
        /// <summary>
        /// Must build keys exactly as SaveSettings does so that saved values are found again.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey) {
            for (int i = 0; i < Show.Length; i++) {
                Show[i].LoadSettings(cfg, szKey + ".show." + Show[i].Name);
            }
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
    }
}
