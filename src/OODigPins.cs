/*
 * Keeps an ordered list of OODigPin channels in the inherited Child list and offers typed access
 * to it. It also provides a script function, Set, which assigns pin numbers by position; BFunction
 * advertises that signature.
 */
namespace Instrumentation {
    public class OODigPins : OOBat {

        public OODigPins() {
            try {
                Name = "Pins";
                Child = new System.ComponentModel.BindingList<OOBat>();
                BFunction = new string[1] { "Set( pin0,pin1... )" };
            }catch {
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool a) {
            if (a) {
                try {

                }finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

        public int Count { get { return (Child.Count); } }

        public OODigPin this[int i] { 
            get {
                // Each child is cast, so an item of another OOBat type makes this throw
                // InvalidCastException.
                return((OODigPin)Child[i]);
            }
        }

        public void Insert(int i, OODigPin p) {
            Child.Insert(i, p);
        }
        public void Add(OODigPin p) {
            Child.Add(p);
        }
        public void Remove(OODigPin p) {
            Child.Remove(p);
        }
        public void RemoveAt(int i) {
            Child.RemoveAt(i);
        }
        public int IndexOf(OODigPin p) {
            return( Child.IndexOf(p));
        }            

        /// <summary>
        /// Returns 1 on success and 0 after logging an error. Pins beyond the supplied arguments
        /// get -1: with three pins and arguments "5","7", the pins become 5, 7 and -1. Parsed
        /// numbers are truncated, so "2.7" sets pin 2. An unparsable argument stops the loop with
        /// the earlier pins already changed.
        /// </summary>
        public override double BFunc(OOBatWrk wrk, string szCustom, string[] rg) {
            if (SzEq(szCustom, "set")) {
                // Too many arguments are rejected before any pin is modified.
                if (rg.Length > Count) {
                    wrk.LLog(TLog.Error, "Too many parameters.");
                    return (0);
                }
                for (int i = 0; i < Count; i++) {
                    double v = -1;
                    if (i < rg.Length && !double.TryParse(rg[i], out v)) {
                        wrk.LLog(TLog.Error, "Wrong parameter.");
                        return (0);
                    }
                    this[i].Pin = (int)v;
                }
            } else {
                wrk.LLog(TLog.Error, "Unknown function.");
                return (0);
            }

            return (1);
        }
    }
}
