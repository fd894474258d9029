/*
 * Models one named node of a command tree: a node answers to its Alias, Name or LName, holds child
 * nodes, command words and function usage strings, and resolves typed text against them either
 * exactly (AreYou, IsYourCommand) or by prefix for completion (CanBeYou, CanBeYourCommand). Values
 * and text go through virtual members (get_Value, set_Text, get_BData, BLength) that this class
 * leaves as stubs returning NaN or 0, or throwing. BFunc's "write" points an OOBatWrk at this node
 * so DoWrite can store later data lines from the recorded index, and "read" echoes stored data
 * through the same worker's log. Reset and LoadSettings walk the children recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Instrumentation {
	public partial class OOBat: IDisposable {
    /// <summary>
    /// Raised by the Enabled setter only when the value actually changes, and unconditionally by
    /// DoEventEnabled.
    /// </summary>
    public event SimpleEvent EventEnabled;
    public string Name;
    public string LName;
    public string Alias;
    public BindingList<OOBat> Child;
    public BindingList<string> Cmd;
    public bool TextOnly;

		/// <summary>
		/// HasData and HasLabel are only tested for null here: non-null adds the Y/length and X
		/// names to the lookups and help, and HasData also gates BFunc and the length value.
		/// </summary>
		public string HasData;
		public string HasLabel;
		/// <summary>
		/// Function usage strings; lookups match when an entry starts with the typed text, and the
		/// matching entry is quoted in parameter error messages.
		/// </summary>
		public string[] BFunction;

    public bool NoValue;
		/// <summary>
		/// Characters that may follow a name for SzEqSw to still count it as a match.
		/// </summary>
		public static char[] rgsep;
		/// <summary>
		/// Preset makes set_Value add 1 to a number before storing it.
		/// </summary>
		protected TValueStyle fStyle;

		static OOBat() {
			rgsep = new char[] { ' ', '(', ')', '[', ']', '{', '}', ',', ':' };
		}

		public OOBat() {
			NoValue = true;
			fEnabled = true;
			fStyle = TValueStyle.None;
		}

		/// <summary>
		/// Returns the first function whose usage string starts with sz, ignoring case, so "re"
		/// finds an entry beginning "read"; null when nothing matches or BFunction is null.
		/// </summary>
		public string IsYourFunc(string sz) {
			int i;

			for (i = 0; BFunction != null && i < BFunction.Length; i++) {
				if (SzCmp(BFunction[i], sz)) return BFunction[i];
			}
			return null;
		}
		/// <summary>
		/// Exact, case-insensitive resolution in fixed order: data names, label name, commands,
		/// then function prefix. The canonical spelling is returned, so "LENGTH" gives "Length";
		/// null means unknown.
		/// </summary>
		public string IsYourCommand(string sz) {
			int i;
			string s;

			if (HasData != null) {
				if (SzEq(sz, "Y")) return "Y";
				if (SzEq(sz, "length")) return "Length";
			}
			if (HasLabel != null) {
				if (SzEq(sz, "X")) return "X";
			}
			for (i = 0; Cmd != null && i < Cmd.Count; i++) {
				if (SzEq(sz, Cmd[i])) return Cmd[i];
			}
			s = IsYourFunc(sz);
			return s;
		}
		/// <summary>
		/// True only on a whole, case-insensitive match of Alias, Name or LName; empty text never
		/// matches.
		/// </summary>
		public bool AreYou(string sz) {
			if (string.IsNullOrEmpty(sz)) return false;

			if (SzEq(sz, Alias)) return true;
			if (SzEq(sz, Name)) return true;
			if (SzEq(sz, LName)) return true;
			return false;
		}
		public string CanBeYourFunc(string sz) {
			int i;

			for (i = 0; BFunction != null && i < BFunction.Length; i++) {
				if (SzCmp(BFunction[i], sz)) return BFunction[i];
			}
			return null;
		}
		/// <summary>
		/// Completion counterpart of IsYourCommand: sz only needs to be a prefix, so "le" yields
		/// "Length", and the data name is offered as "Y[]".
		/// </summary>
		public string CanBeYourCommand(string sz) {
			int i;
			string s;

			if (HasData != null) {
				if (SzCmp("Y", sz)) return "Y[]";
				if (SzCmp("length", sz)) return "Length";
			}
			if (HasLabel != null) {
				if (SzCmp("X", sz)) return "X";
			}
			for (i = 0; Cmd != null && i < Cmd.Count; i++) {
				if (SzCmp(Cmd[i], sz)) return Cmd[i];
			}
			s = CanBeYourFunc(sz);
			return s;
		}
		/// <summary>
		/// Prefix match against the names, e.g. "Vol" against Name "Voltage"; whichever name
		/// matched, the result is Alias0.
		/// </summary>
		public string CanBeYou(string sz) {
			if (string.IsNullOrEmpty(sz)) return null;

			if (Alias != null && SzCmp(Alias, sz)) return Alias0;
			if (SzCmp(Name, sz)) return Alias0;
			if (SzCmp(LName, sz)) return Alias0;
			return null;
		}
    public virtual OOBat get_B(int i) {
			if (Child != null && i >= 0 && i < Child.Count) return Child[i];
			return null;
		}

    /// <summary>
    /// First child, skipping null slots, whose names match sz exactly via AreYou; null if none.
    /// </summary>
    public virtual OOBat get_B(string sz) {
			OOBat c;
			int i;

			if (Child != null) {
				for (i = 0; i < Child.Count; i++) {
					if (Child[i] == null) continue;
					if (Child[i].AreYou(sz)) {
						c = Child[i];
						return c;
					}
				}
			}
			return null;
		}

		public virtual int BCount {
			get {
				if (Child == null)
					return 0;
				return Child.Count;
			}
		}

		/// <summary>
		/// Creates the list on first use; a null child is returned without being added.
		/// </summary>
		public OOBat BAdd(OOBat c) {
			if (Child == null) Child = new BindingList<OOBat>();
			if (c != null) Child.Add(c);

			return c;
		}

		public void BRem(OOBat c) {
			if (Child == null) return;

			if (c != null) Child.Remove(c);
		}

		public void BClear() {
			if (Child == null) return;
			Child.Clear();
		}

		public virtual void set_Text(string szk, string sz) {
			throw new Exception("Not available.");
		}

    /// <summary>
    /// Numeric text from get_Value in the current culture; TextOnly nodes return null.
    /// </summary>
    public virtual string get_Text(string szk) {
			if (!TextOnly) {
				double d;
				d = get_Value(szk);
				return d.ToString();
			}
			return null;
		}
		/// <summary>
		/// Reading Text returns the help listing; the base setter throws.
		/// </summary>
		public virtual string Text {
			get {
				string s;
				s = BHelp();
				return s;
			}
	    set {
				throw new Exception("Not available.");
			}
		}

    /// <summary>
    /// Numbers are stored as text through set_Text, which throws in this class; with Preset style
    /// 2.5 is passed on as "3.5".
    /// </summary>
    public virtual void set_Value(string szk, double d) {
			if (fStyle == TValueStyle.Preset) {
				d += 1;
			}
			set_Text(szk, d.ToString());
		}
    /// <summary>
    /// Only "length" is answered here, and only for data nodes; any other key gives NaN.
    /// </summary>
    public virtual double get_Value(string szk) {
			if (HasData != null && SzEq(szk, "length")) return BLength;

      return Double.NaN;
		}
    public virtual double Value {
			get {
        double d = Double.NaN;
				return d;
			}
      // Assigns through Text, whose base setter throws.
      set {
				Text = value.ToString();
			}
		}

		/// <summary>
		/// Builds one section per kind of member. Each list is written as "a, b, " and cut by two
		/// characters to drop the last separator; functions instead go one per line behind a tab,
		/// and the final Trim removes surrounding blanks.
		/// </summary>
		public virtual string BHelp() {
			string s=null;
			int i;

			s = "";

			if (BCount != 0) {
				s += "Available childs: ";
				for (i = 0; i < BCount; i++) {
					s += get_B(i).Alias0 + ", ";
				}
				s = s.Substring(0, s.Length - 2);
				s += Environment.NewLine;
			}
			if (Cmd != null) {
				s += "Available commands: ";
				for (i = 0; i < Cmd.Count; i++) {
					s += Cmd[i] + ", ";
				}
				s = s.Substring(0, s.Length - 2);
				s += Environment.NewLine;
			}

			if (HasData != null || HasLabel != null) {
				s += "Available data: ";
				if (HasData != null)
					s += "Y[], ";

				if (HasLabel != null)
					s += "X[], ";

				if (HasData != null)
					s += "Length";
			}
			if (BFunction != null) {
				s += "Available functions: ";
				for (i = 0; i < BFunction.Length; i++) {
					s += Environment.NewLine + "\t" + BFunction[i];
				}
			}
			return s.Trim();
		}

    public static bool SzEq(string sz1, string sz2) {
			if (string.IsNullOrEmpty(sz1) || string.IsNullOrEmpty(sz2))
				return false;

			return string.Equals(sz1, sz2, StringComparison.OrdinalIgnoreCase);
		}
    /// <summary>
    /// True when sz1 starts with sz2, so arguments are (full name, typed prefix); null or empty on
    /// either side gives false.
    /// </summary>
    public static bool SzCmp(string sz1, string sz2) {
			if (string.IsNullOrEmpty(sz1) || string.IsNullOrEmpty(sz2))
				return false;

			return sz1.StartsWith(sz2, StringComparison.OrdinalIgnoreCase);

		}
    /// <summary>
    /// Case-insensitive substring test with the same empty-input rule.
    /// </summary>
    public static bool SzCont(string sz1, string sz2) {
			if (string.IsNullOrEmpty(sz1) || string.IsNullOrEmpty(sz2))
				return false;

			return (sz1.IndexOf(sz2, StringComparison.OrdinalIgnoreCase) >= 0);

		}
    public static bool SzEqSw(string sz1, string sz2) {
			if (string.IsNullOrEmpty(sz1) || string.IsNullOrEmpty(sz2))
				return false;

			if (sz1.Equals(sz2, StringComparison.OrdinalIgnoreCase))
				return true;

			// A prefix only counts when the next character in sz1 is a separator, so "write(3)"
			// matches "write" but "writer" does not.
			if (sz1.StartsWith(sz2, StringComparison.OrdinalIgnoreCase) && sz1.Length > sz2.Length && Array.IndexOf(rgsep, sz1[sz2.Length]) >= 0)
				return true;

			return false;
		}

		public void BAddCmd(string s) {
			if (Cmd == null) Cmd = new BindingList<string>();
			Cmd.Add(s);
		}
		
		/// <summary>
		/// Preferred display name: Alias, else LName, else Name, else empty.
		/// </summary>
		public string Alias0 {
			get {
				if (!string.IsNullOrEmpty(Alias)) return Alias;
				if (!string.IsNullOrEmpty(LName)) return LName;
				if (!string.IsNullOrEmpty(Name)) return Name;
				return "";
			}
		}

		protected bool fEnabled;
		public virtual bool Enabled {
			get { return fEnabled; }
			set {
				if (fEnabled == value) return;
				fEnabled = value;
				if (EventEnabled != null) EventEnabled();
			}
		}
		public void DoEventEnabled() {
			if (EventEnabled != null) EventEnabled();
		}

		public string NiceName {
			get {
				if (!string.IsNullOrEmpty(LName)) return LName;
				if (!string.IsNullOrEmpty(Name)) return Name;
				if (!string.IsNullOrEmpty(Alias0)) return Alias0;
				return "MOOTODO";
			}
		}

    /// <summary>
    /// Data storage hooks; this class keeps nothing and reads NaN.
    /// </summary>
    public virtual void set_BData(int i, double d) {
		}
    public virtual double get_BData(int i) {
      double d = Double.NaN;
			return d;
		}

    [System.Runtime.CompilerServices.IndexerName("BLabel")]
    public virtual double this [int i] {
			get {
        double d = Double.NaN;
				return d;
			}
		}

    /// <summary>
    /// Index in BFunction of the first prefix match, or -1.
    /// </summary>
    public int BFuncIndex(string szCustom) {
			int i;

			for (i = 0; BFunction != null && i < BFunction.Length; i++) {
				if (SzCmp(BFunction[i], szCustom)) return i;
			}
			return -1;
		}
    /// <summary>
    /// Returns 1 when "write" or "read" (exact names) was handled and NaN otherwise, including on
    /// nodes without data.
    /// </summary>
    public virtual double BFunc(OOBatWrk wrk, string szCustom, string[] rg) {
			int i, c1, c2;
			StringBuilder sb = null;
			int x;
      double d = Double.NaN;

			if (HasData != null) {
				x = BFuncIndex(szCustom);
				if (SzEq(szCustom, "write")) {
					int ci = -1;

					if (rg != null) {
						// At most one argument, and it must parse as an integer; a negative index
						// falls back to 0.
						if (rg.Length > 1 || (rg.Length > 0 && !Int32.TryParse(rg[0], out ci))) {
							throw new Exception("Parameter error. Function usage: " + BFunction[x]);
						}
					}

					if (ci < 0) ci = 0;
					// Following data lines go to this object through DoWrite, starting at the given index
					// (0 by default).
					wrk.WriteBat = this;
					wrk.WriteIndex = ci;
					d = 1;
				}
				else if (SzEq(szCustom, "read")) {
					c1 = -1;
					c2 = -1;
					if (rg != null) {
						// Arguments are start and count, both integers; missing or negative ones
						// default to 0 and BLength, so "read 2 3" reads items 2, 3 and 4.
						if (rg.Length > 2 || (rg.Length > 0 && !Int32.TryParse(rg[0], out c1)) || (rg.Length > 1 && !Int32.TryParse(rg[1], out c2))) {
							throw new Exception("Parameter error. Function usage: " + BFunction[x]);
						}
					}

					if (c1 < 0) c1 = 0;
					if (c2 < 0) c2 = BLength;

					// With BLength 10, start 7 and count 3 pass but count 4 throws.
					if (c1 + c2 > BLength) throw new Exception("Parameter error. Function usage: " + BFunction[x]);

					sb = new StringBuilder();
					for (i = 0; i < c2; i++) {
						// Values are joined by the worker's SaveSeparator and sent to its log as
						// one echo line.
						if (i != 0) sb.Append(wrk.SaveSeparator);
						sb.Append(get_BData(c1 + i).ToString());
					}
					wrk.LLog(TLog.Echo, sb.ToString());
					d = 1;
				}
			}
			return d;

		}

		/// <summary>
		/// Stores one line of values from wrk.WriteIndex on: with separator ";" and WriteIndex 2,
		/// "1.5;2" sets items 2 and 3. Empty fields are dropped, a line that would pass BLength is
		/// rejected before any store, and values parse in the current culture; a bad value throws
		/// after earlier ones were stored. WriteIndex is not advanced here.
		/// </summary>
		public void DoWrite(OOBatWrk wrk, string sz) {
			int i;
			string[] rgs;
			int x, c;
      string[] rgf = null;

			rgs = null;
			rgf = new string[1]; rgf[0] = wrk.SaveSeparator;
			rgs = sz.Split(rgf, StringSplitOptions.RemoveEmptyEntries);
			x = wrk.WriteIndex;
			c = rgs.Length;
			int il = BFuncIndex("write");

			if (x + c > BLength) throw new Exception("Received " + c + " of values but " + BLength + "expected . Function usage: " + BFunction[il]);

			for (i = 0; i < c; i++) {
				double dIn = 0;
				if (!double.TryParse(rgs[i], out dIn)) throw new Exception("Data error at index " + i + " (" + rgs[i] + ") . Function usage: " + BFunction[il]);

				set_BData(x + i, dIn);
			}
		}
    public virtual int BLength {
			get {
				int i = 0;
				return i;
			}
			set {
			}
		}
    /// <summary>
    /// Splits sz on a sequence of keywords: the text must start with rgf[0], and each next keyword
    /// is searched after the previous one. "set a to b" with {"set","to"} yields {"a","b"}; null
    /// when the first keyword is absent, and a later keyword not found leaves the rest as one
    /// piece.
    /// </summary>
    public static string[] SzScanf(string sz, string[] rgf) {
			int i, j, k;
			BindingList<string> l = null;
			string[] rg = null;

			sz = sz.Trim();
			if (!SzCmp(sz, rgf[0])) return null;

			l = new BindingList<string>();
			i = 0;
			for (j = 0; i < sz.Length && j < rgf.Length; j++) {
				k = -1;
				if (j < rgf.Length -1) k = sz.IndexOf(rgf[j + 1], i+1, StringComparison.OrdinalIgnoreCase);
				if (k < 0) k = sz.Length;

				i += rgf[j].Length;
				if (i >= sz.Length) break;
				l.Add(sz.Substring(i, k - i).Trim());

				i = k;
			}
			rg = new string[l.Count];
			l.CopyTo(rg, 0);

			return rg;
		}

    /// <summary>
    /// The base only forwards the reset to each child.
    /// </summary>
    public virtual void Reset() {
			int i;

			for (i = 0; Child != null && i < Child.Count; i++) {
				Child[i].Reset();
			}
		}
    public virtual void SaveSettings(AppSettings cfg, string szKey) {
		}
    public virtual void SaveSettings(AppSettings cfg) {
		}
    /// <summary>
    /// Both LoadSettings overloads only forward to the children; the SaveSettings overloads do
    /// nothing in this class.
    /// </summary>
    public virtual void LoadSettings(AppSettings cfg, string szKey) {
			int i;

			for (i = 0; Child != null && i < Child.Count; i++) {
				Child[i].LoadSettings(cfg, szKey);
			}
		}
    public virtual void LoadSettings(AppSettings cfg) {
			int i;

			for (i = 0; Child != null && i < Child.Count; i++) {
				Child[i].LoadSettings(cfg);
			}
		}

    /// <summary>
    /// Drops the tree's references. Children are not disposed here: each owner disposes the
    /// members it created.
    /// </summary>
    private void ReleaseManaged() {
      Child = null;
      Cmd = null;
      EventEnabled = null;
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) ReleaseManaged();
    }
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
