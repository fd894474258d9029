/*
 * Keeps named script variables in a BindingList and finds them by name with a linear scan using
 * OOBat.SzEq, or by position with a bounds check that returns null instead of throwing. The
 * index-based Number and Text accessors pass reads and writes through to the matching OOBatVar. A
 * bad index reads as NaN or null, and a write to a bad index is ignored. Push and Pop are passed
 * to every variable in list order. GetBat walks a dotted path from batTop through nested OOBat
 * objects and can split off a trailing command name.
 */
namespace Instrumentation {
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    
    /// <summary>
    /// Ordered list of script variables for batTop. Keys are unique under OOBat.SzEq because only
    /// Add inserts; Reset clears the values and Clear, at each build, the whole list.
    /// </summary>
    public class OOBatVars : IDisposable {
        
        /// <summary>
        /// The root OOBat that GetBat starts its walk from.
        /// </summary>
        public OOBat batTop;
        
        /// <summary>
        /// Created once in the constructor; index order is insertion order because Add only
        /// appends.
        /// </summary>
        BindingList<OOBatVar> rg;
        
        public OOBatVars(OOBat batTop) {
            this.batTop = batTop;
            this.rg = new BindingList<OOBatVar>();
        }
        
        /// <summary>
        /// Returns null for a null or empty key, or for a key already present under SzEq. For
        /// example, Add("x") twice returns null the second time and keeps the first variable.
        /// </summary>
        public OOBatVar Add(string szKey) {
            OOBatVar a = null;
            OOBatVar b;
            if (((string.IsNullOrEmpty(szKey) || (this[szKey] != null)) 
                        == false)) {
                a = new OOBatVar(szKey);
                this.rg.Add(a);
                b = a;
            }
            else {
                b = null;
            }
            return b;
        }
        
        public int Count {
            get {
                int a;
                if ((this.rg == null)) {
                    a = 0;
                }
                else {
                    a = this.rg.Count;
                }
                return a;
            }
        }
        
        /// <summary>
        /// Scans from index 0 and returns the first match, or null. Because Add calls this for each
        /// new key, adding n variables costs on the order of n squared comparisons.
        /// </summary>
        public OOBatVar this[string sz] {
            get {
                int a = 0;
                for (
                ; (a < this.rg.Count); 
                a = (a + 1)) {
                    if (OOBat.SzEq(this.rg[a].szKey, sz)) {
                        return this.rg[a];
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// An out-of-range index yields null rather than an exception; every get_/set_ accessor
        /// below depends on this.
        /// </summary>
        public OOBatVar this[int i] {
            get {
                OOBatVar a;
                if (((i < 0) 
                            || (i >= this.rg.Count))) {
                    a = null;
                }
                else {
                    a = this.rg[i];
                }
                return a;
            }
        }
        
        /// <summary>
        /// NaN marks a missing variable, so callers must test with double.IsNaN, not with ==.
        /// </summary>
        public double get_Number(int i) {
            OOBatVar o = null;
            o = this[i];
            double d;
            if (((o != null) 
                        == false)) {
                d = double.NaN;
            }
            else {
                d = o.Number;
            }
            return d;
        }

        /// <summary>
        /// A write to an index outside 0..Count-1 is dropped without an error.
        /// </summary>
        public void set_Number(int i, double d) {
            OOBatVar o = null;
            o = this[i];
            if (((o != null) 
                        == false)) {
            }
            else {
                o.Number = d;
            }
        }
        
        /// <summary>
        /// Returns null both for a bad index and for a variable whose Text is null.
        /// </summary>
        public string get_Text(int i) {
            OOBatVar o = null;
            o = this[i];
            string sz;
            if ((o != null)) {
                sz = o.Text;
            }
            else {
                sz = null;
            }
            return sz;
        }
        
        public void set_Text(int i, string value) {
            OOBatVar o = null;
            o = this[i];
            if ((o != null)) {
                o.Text = value;
            }
        }
        
        /// <summary>
        /// Removes every variable.
        /// </summary>
        public void Clear() {
            this.rg.Clear();
        }
        
        /// <summary>
        /// Nulls each variable's Text but keeps every entry and its position, unlike Clear.
        /// </summary>
        public void Reset() {
            int a = 0;
            for (
            ; (a < this.rg.Count); 
            ) {
                this.rg[a].Text = null;
                a = (a + 1);
            }
        }
        
        /// <summary>
        /// szCmd is reset to null first. Example: for "a.b.run", c becomes batTop.get_B("a") and
        /// then .get_B("b"). If that OOBat's IsYourCommand("run") is non-null, szCmd becomes "run"
        /// and the "b" OOBat is returned; otherwise "run" is resolved with get_B too. A null at any
        /// step ends the loop and returns null.
        /// </summary>
        public OOBat GetBat(string sz, ref string szCmd) {
            int a;
            OOBat c;
            string[] rsz;
            char[] rc = null;
            rsz = null;
            szCmd = null;
            OOBat b0;
            if (string.IsNullOrEmpty(sz)) {
                b0 = null;
            }
            else {
                rc = new char[1];
                rc[0] = '.';
                rsz = sz.Split(rc);
                c = this.batTop;
                for (
                a = 0; 
                ((c != null) 
                            && (a < rsz.Length)); 
                a = (a + 1)) {
                    if (((a == (rsz.Length - 1)) 
                                && (c.IsYourCommand(rsz[a]) != null))) {
                        szCmd = rsz[a];
                    }
                    else {
                        c = c.get_B(rsz[a]);
                    }
                }
                b0 = c;
            }
            return b0;
        }
        
        public void Push() {
            int a = 0;
            for (
            ; (a < this.rg.Count); 
            a = (a + 1)) {
                this.rg[a].Push();
            }
        }
        
        public void Pop() {
            int a = 0;
            for (
            ; (a < this.rg.Count); 
            a = (a + 1)) {
                this.rg[a].Pop();
            }
        }
        
        void DisposeManaged() {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a) {
            if (a) {
                this.DisposeManaged();
            }
        }
        
        /// <summary>
        /// Calls Dispose(true) and suppresses finalization; overriding Dispose(bool) is the hook
        /// for subclasses.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
