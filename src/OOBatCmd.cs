/*
 * Builds and evaluates expression trees for the script language. Decode splits a line into tokens,
 * expanding defines and keeping quoted text whole. It then makes a node from each token, recording
 * its bracket depth (Level) and argument position (Index), and links the nodes left to right with
 * AddN by depth and operator priority; the root's tree is then checked against each operator's
 * operand limits. At run time Data and SzData walk the tree: Data returns a number or NaN, and any
 * text made along the way is parked in szData for the SzData read that follows. Text and Tip
 * rebuild source and hint strings for display and error messages.
 */
namespace Instrumentation {
    using System;
    using System.ComponentModel;
    using System.Resources;
    using System.Windows.Forms;
    using System.Text;
    using System.Media;
    using Instrumentation;


    public partial class OOBatCmd : IDisposable {
        public OOBatCmd(OOBatContext ctx, int Level, int Index, string srcFile, int srcLine) {
            this.ctx = ctx;
            this.Level = Level;
            this.Index = Index;
            this.srcFile = srcFile;
            this.srcLine = srcLine;
            // value stays NaN unless Decode stores a parsed number. N has 64 operand slots filled
            // from index 0, so the first null ends the list.
            this.value = Double.NaN;
            this.N = (OOBatCmd[])Array.CreateInstance(typeof(OOBatCmd), 64);
        }

        /// <summary>
        /// Parent node, or null for the root; Replace and AddN set it whenever they move a node
        /// into another node's N.
        /// </summary>
        public OOBatCmd NP;
        public OOBatCmd[] N;
        /// <summary>
        /// Level is the bracket depth and Index the comma-separated argument number within that
        /// depth. Decode sets both, and AddN and Text compare them.
        /// </summary>
        public int Level;
        public int Index;
        public OOBatContext ctx;
        public TOp op;
        public double value;
        public string szValue;
        public OOBatVar bVar;
        public OOBat bParam;
        public string szParamCmd;
        public bool fParamDataLength;
        public bool fParamDataIndex;
        public bool fParamDataLabel;
        public string szCustom;
        public OOBatFunc Func;
        public int srcLine;
        public string srcFile;

        public int NCount {
            get {
                // Counts operands up to the first empty slot, which relies on N being packed from
                // the start.
                int iIndex = 0;

                while (iIndex < N.Length && N[iIndex] != null) {
                    ++iIndex;
                }
                return iIndex;
            }
        }

        public bool Replace(OOBatCmd cold, OOBatCmd cnew) {
            // Puts cnew in cold's slot and then hangs cold under cnew through AddN, so cnew steps
            // in between this node and cold. Returns false when cold is not an operand of this
            // node.
            for (int i = 0; i < N.Length && N[i] != null; ++i) {
                if (N[i] == cold) {
                    N[i] = cnew;
                    cnew.NP = this;
                    cold.NP = null;
                    return cnew.AddN(cold);
                }
            }
            return false;
        }

        /// <summary>
        /// Attaches c, the next node in source order, relative to this, the node before it. The
        /// call climbs toward the root while c is shallower, belongs to a later argument, or has a
        /// higher priority value (a lower value binds tighter), or an equal one once this holds an
        /// operand, so equal operators group from the left. Otherwise c becomes an operand of
        /// this. False means no place was found, which Decode reports as a syntax error.
        /// </summary>
        public bool AddN(OOBatCmd c) {
            if (Level > c.Level || (Level == c.Level && Index < c.Index) || (Level == c.Level && (TOps.Priority[(int)op] < TOps.Priority[(int)c.op] || (TOps.Priority[(int)op] == TOps.Priority[(int)c.op] && N[0] != null)))) {
                if (this.NP != null) {
                    // Same bracket and argument as this, or this closes a bracket before an
                    // operator written after its first operand: c steps in between this and its
                    // parent and takes this as its operand. That happens when the parent is
                    // shallower or binds looser than c (a higher priority value).
                    if ((Level == c.Level && Index == c.Index) || (Level > c.Level && TOps.Fix[(int)c.op] == 1)) {
                        if (NP.Level < c.Level || (NP.Level == c.Level && TOps.Priority[(int)NP.op] > TOps.Priority[(int)c.op])) {
                            return NP.Replace(this, c);
                        }
                    }
                    return NP.AddN(c);
                }
                // This is the root and c takes operands, so c becomes the new root with this node
                // as its operand.
                if (TOps.Max[(int)c.op] > 0) {
                    return c.AddN(this);
                }
            } else {
                // A plain operand takes no operands of its own, so c is handed up to the parent.
                if (op == TOp.None && NP != null) {
                    return NP.AddN(c);
                }
                int iIndex = 0;

                while (iIndex < N.Length && N[iIndex] != null) {
                    ++iIndex;
                }
                // Room is left below this operator's maximum, so c takes the first free slot.
                if (iIndex < TOps.Max[(int)op]) {
                    N[iIndex] = c;
                    c.NP = this;
                    return true;
                }
                // All slots are full. The last operand moves under c and c takes its slot, so c
                // binds to the nearer operand.
                if (TOps.Max[(int)op] != 0 && TOps.Max[(int)c.op] != 0) {
                    return this.Replace(N[TOps.Max[(int)op] - 1], c);
                }
            }
            return false;
        }

        public static string SzFormat(string sz) {
            // Only the two-character escapes \n and \t become a newline and a tab; any other
            // backslash stays as written.
            sz = sz.Replace("\\n", "\n");
            sz = sz.Replace("\\t", "\t");
            return sz;
        }

        public string SzData {
            get {
                int j;
                double d;

                string s, s1 = null, s2 = null, szr = null;
                Exception ex = null;

                s = null;
                s2 = null;
                s1 = null;
                szr = null;
                ex = null;

                StringBuilder szo = null;

                string szl = null;
                string szl2 = null;
                // A text result left by an earlier Data read is returned once and cleared, so the
                // node is not evaluated a second time.
                if (szData != null) {
                    szl2 = szData;
                    szData = null;
                    return szl2;
                }
                switch (op) {
                    case TOp.Echo:
                        szl = "";
                        j = 0;

                        // Each operand's text is joined with no separator and logged with escapes
                        // expanded; Echo itself yields null.
                        while (j < N.Length && N[j] != null) {
                            szl = (szl + N[j].SzData);
                            ++j;
                        }
                        ctx.wrk.LLog(TLog.Echo, OOBatCmd.SzFormat(szl));
                        return null;

                    case TOp.Exit:
                        return N[0] != null ? N[0].SzData : null;

                    case TOp.Assign:
                        // The right side is evaluated once. With Execute off, the value is still
                        // returned but nothing is stored.
                        s1 = N[1].SzData;
                        if (ctx.wrk.Execute) {
                            N[0].SzData = s1;
                        }
                        return s1;

                    case TOp.AssAdd:
                        // Joins the left operand's text with the right one's; for example, "ab" +=
                        // "c" yields "abc".
                        s = (N[0].SzData + N[1].SzData);
                        if (ctx.wrk.Execute) {
                            N[0].SzData = s;
                        }
                        return s;

                    // Two numbers add up; with any text the texts are joined, which Data leaves
                    // waiting in szData.
                    case TOp.Add:
                        d = Data;
                        if (!Double.IsNaN(d)) {
                            return d.ToString();
                        }
                        s = szData;
                        szData = null;
                        return s;

                    case TOp.CD:
                        // Errors from changing the directory are logged rather than thrown. The
                        // current directory is returned in every case, so a failed change yields
                        // the unchanged path.
                        if (N[0] != null && ctx.wrk.Execute) {
                            try {
                                Environment.CurrentDirectory = N[0].SzData;
                            } catch (System.Exception exc1) {
                                ex = exc1;
                                ctx.wrk.LLog(TLog.Error, ex.Message);
                            }
                        }
                        return Environment.CurrentDirectory;

                    case TOp.Date:
                    case TOp.Time:
                        // The operand is a DateTime format string. Without one, Date gives the
                        // short date and Time the long time, both in the current culture.
                        if (N[0] != null) {
                            DateTime dt = System.DateTime.Now;
                            return dt.ToString(N[0].SzData);
                        }
                        if (op == TOp.Date) {
                            DateTime dt2 = System.DateTime.Now;
                            return dt2.ToShortDateString();
                        }
                        DateTime dt3 = System.DateTime.Now;
                        return dt3.ToLongTimeString();

                    case TOp.Format:
                        // N[0] is the format spec and N[1] the number; text in N[1] is rejected.
                        // The number is cast to int for the binary branch, dropping any fraction.
                        s2 = N[0].SzData;
                        d = N[1].Data;
                        if (Double.IsNaN(d)) {
                            throw new System.Exception("Operation " + TOps.Text[(int)op] + " expects number");
                        }
                        szo = new StringBuilder("");
                        int iB = 0;
                        int iRand = (int)d;
                        // Binary spec: b or B plus an optional minimum digit count, capped at 100.
                        // Bits are prepended from the lowest until the count is met and the value
                        // is used up. For example, b8 with 5 gives 00000101, and b with 0 gives 0
                        // because iB is raised to 1.
                        if (s2.Length != 0 && (s2[0] == 'b' || s2[0] == 'B')) {
                            if (!Int32.TryParse(s2.Substring(1), out iB)) {
                                iB = 0;
                            }
                            if (iB == 0 && iRand == 0) {
                                iB = 1;
                            }
                            if (iB > 100) {
                                iB = 100;
                            }
                            for (int k = 0; k < iB || iRand != 0; ++k) {
                                if ((iRand & 1) != 0) {
                                    szo.Insert(0, "1");
                                } else {
                                    szo.Insert(0, "0");
                                }
                                iRand >>= 1;
                            }
                            return szo.ToString();
                        }
                        // X and D are integer-only .NET format specs, so the value is cast to long
                        // first; with SzCmp testing a prefix as in Parse, X4 with 255 gives 00FF.
                        // Any other spec formats the double itself.
                        if (OOBat.SzCmp(s2, "X") || OOBat.SzCmp(s2, "D")) {
                            long iRand2 = (long)d;
                            return iRand2.ToString(s2);
                        }
                        {
                            double d2 = d;
                            return d2.ToString(s2);
                        }

                    case TOp.Line:
                        // The printed number is srcLine plus one, so srcLine 4 prints line: 5.
                        return "file: \"" + srcFile + "\" line: " + (srcLine + 1);
                }
                // Every case not handled above tries, in order, a number as a string, waiting
                // text, a variable's text, and last Evaluate on the raw token.
                double dData;
                dData = Data;
                if (!Double.IsNaN(dData)) {
                    double dValue;
                    dValue = dData;
                    return dValue.ToString();
                } else if (szData != null) {
                    szr = szData;
                    szData = null;
                    return szr;
                } else if (bVar != null) {
                    return bVar.Text;
                }
                return Evaluate(ctx, szValue, this);
            }
            set {
                // Only plain operands can be assigned, so an operator node on the left throws.
                if (op != TOp.None) {
                    throw new System.Exception("ERROR.");
                }
                // A parameter link without a name is dropped, so that DecodeBat resolves the token
                // afresh below.
                if (bParam != null && bParam.Name == null) {
                    bParam = null;
                }
                if (bVar != null) {
                    bVar.Text = value;
                } else if (bParam != null || DecodeBat()) {
                    // szParamCmd holds a sub-command named by the token, and it is passed along
                    // with the value.
                    if (szParamCmd != null) {
                        bParam.set_Text(szParamCmd, value);
                    } else {
                        bParam.Text = value;
                    }
                } else {
                    throw new System.Exception("Assigment error.");
                }
            }
        }

        public bool LData {
            get {
                double d = Data;
                string sz = null;
                if (Double.IsNaN(d)) {
                    sz = SzData;
                    // Text is false only when it is null, empty or "false"; a number is false only
                    // at 0.
                    d = (string.IsNullOrEmpty(sz) || OOBat.SzEq(sz, "false")? 0 : 1);
                }
                return d != 0;
            }
        }

        private double ThrowData(string sz, OOBatCmd b) {
            // Returns b's number, or throws "<sz> expects number" when b yields text.
            double d = b.Data;

            if (Double.IsNaN(d)) {
                throw new System.Exception(sz + " expects number");
            }
            return d;
        }

        private double ThrowData(TOp op, OOBatCmd b) {
            double d = b.Data;

            if (Double.IsNaN(d)) {
                // ThrowData(op) always throws, so the return below is reached only with a number.
                this.ThrowData(op);
            }
            return d;
        }

        private void ThrowData(TOp op) {
            throw new System.Exception("\"" + TOps.Text[(int)op] + "\" expects number");
        }

        /// <summary>
        /// The node's number, or NaN when its result is text; text a getter has already made waits
        /// in szData for the SzData read that follows, so nothing runs twice.
        /// </summary>
        public double Data {
            get {
                return GetData();
            }
            set {
                // A nameless parameter link is re-resolved with DecodeBat before the write.
                if (bParam != null && bParam.Name == null) {
                    bParam = null;
                    DecodeBat();
                }
                // An indexed custom parameter writes a single element, with N[0]'s number cast to
                // int as the index.
                if (op == TOp.Custom && bParam != null && fParamDataIndex) {
                    bParam.set_BData((int)N[0].Data, value);
                } else {
                    if (op != TOp.None) {
                        throw new System.Exception("ERROR.");
                    }
                    if (bVar != null) {
                        bVar.Number = value;
                    } else if (bParam != null || DecodeBat()) {
                        if (szParamCmd != null) {
                            bParam.set_Value(szParamCmd, value);
                        } else {
                            bParam.Value = value;
                        }
                    } else {
                        throw new System.Exception("Assigment error.");
                    }
                }
            }
        }

        public string Tip {
            get {
                // Plain operands show their token. Operators show their name plus the argument
                // hint from TOps.Args, and this string appears in the errors from Decode and
                // CheckTree.
                if (op == TOp.None) {
                    return szValue;
                }
                string sz = TOps.Text[(int)op];
                if (!string.IsNullOrEmpty(TOps.Args[(int)op])) {
                    sz = (sz + " (" + TOps.Args[(int)op] + ")");
                }
                return sz;
            }
        }

        public string Text {
            get {
                if (op == TOp.None) {
                    return szValue;
                }
                string sz = "";
                // Fix 0 writes the name before all operands, and Fix 1 writes it after the first
                // operand further down. FuncDef rebuilds its header from the first CParam local
                // names.
                if (TOps.Fix[(int)op] == 0) {
                    if (TOp.FuncDef == op) {
                        sz += ("function " + Func.Name + " (");
                        for (int i = 0; i < Func.CParam; ++i) {
                            if (i != 0) {
                                sz = (sz + ", ");
                            }
                            sz = (sz + Func.Locals[i].Key);
                        }
                        sz += ")";
                    } else if (TOp.Function == op) {
                        sz = (sz + Func.Name + " ");
                    } else if (TOp.Custom == op) {
                        sz = (sz + szCustom + " ");
                    } else {
                        sz = (sz + TOps.Text[(int)op] + " ");
                    }
                }
                // Brackets are rebuilt from Level. One opens before the first operand when it sits
                // deeper than this node and closes after the last operand if that one is deeper
                // too, and a deeper operand after a shallower one gets its own pair. A comma goes
                // between operands whose Index grows, so f with operands 1 and 2 at Level 1, Index
                // 0 and 1 prints f (1, 2).
                for (int j = 0; j < N.Length && N[j] != null; ++j) {
                    if (j == 0 && N[j].Level > Level) {
                        sz += "(";
                    }
                    if (j > 0 && N[j].Index > N[j - 1].Index) {
                        sz = (sz + ", ");
                    }
                    if (j > 0 && N[j].Level > N[j - 1].Level) {
                        sz += "(";
                    }
                    sz = (sz + N[j].Text);
                    if (j == 0 && TOps.Fix[(int)op] == 1) {
                        if (TOp.Custom == op) {
                            sz = (sz + szCustom + " ");
                        } else {
                            sz = (sz + TOps.Text[(int)op] + " ");
                        }
                    }
                    if (j + 1 == N.Length || N[j + 1] == null) {
                        if (N[j].Level > Level) {
                            sz += ")";
                        }
                    }
                    if (j > 0 && N[j].Level > N[j - 1].Level) {
                        sz += ")";
                    }
                }
                return sz;
            }
        }

        public static void BLAdd(BindingList<string> rgsz, string s) {
            // Pieces are trimmed, empty ones are dropped, and and/or become && and ||, so later
            // passes see one spelling.
            s = s.Trim();
            if (!string.IsNullOrEmpty(s)) {
                if (OOBat.SzEq(s, "and")) {
                    s = "&&";
                } else if (OOBat.SzEq(s, "or")) {
                    s = "||";
                }
                rgsz.Add(s);
            }
        }

        private static void CheckTree(OOBatCmd b) {
            int i = 0;

            // Children are checked first; then this node's operand count must lie within TOps.Min
            // and TOps.Max for its op.
            while (i < b.N.Length && b.N[i] != null) {
                OOBatCmd.CheckTree(b.N[i]);
                ++i;
            }
            if (i < TOps.Min[(int)b.op] || i > TOps.Max[(int)b.op]) {
                throw new System.Exception("Parameter error " + b.Tip + "");
            }
        }

        public static int GetTop(string sz) {
            // The first and last entries of TOps.Text are skipped. A result of 0 means no
            // operator, and Decode then treats the token as a function, number or name.
            for (int i = 1; i < TOps.Text.Length - 1; ++i) {
                if (OOBat.SzEq(sz, TOps.Text[i])) {
                    return i;
                }
            }
            return 0;
        }

        public static double Parse(string sz) {
            if (string.IsNullOrEmpty(sz)) {
                return Double.NaN;
            }
            int nBase = 10;
            // The prefixes 0x and h select hex and b selects binary. Each digit is upper-cased,
            // looked up in szNumbers and must be below the base: 0x1F gives 1*16+15 = 31 and b101
            // gives 5, while bad holds a, which is no binary digit, so it is NaN and stays a name.
            // A bare prefix leaves no digits and gives 0.
            if (OOBat.SzCmp(sz, "0x")) {
                sz = sz.Substring(2);
                nBase = 0x10;
            } else if (OOBat.SzCmp(sz, "h")) {
                sz = sz.Substring(1);
                nBase = 0x10;
            } else if (OOBat.SzCmp(sz, "b")) {
                sz = sz.Substring(1);
                nBase = 2;
            }
            if (nBase == 10) {
                double d = 0;

                // Decimal text with a comma is never a number; otherwise TryParse follows the
                // current culture.
                if (sz.Contains(",")) {
                    return Double.NaN;
                }
                if (Double.TryParse(sz, out d)) {
                    return d;
                }
            } else {
                long ret = 0;

                for (int i = 0; i < sz.Length; ++i) {
                    int nDigit = OOBatCmd.szNumbers.IndexOf(char.ToUpper(sz[i]));

                    if (nDigit < 0 || nDigit >= nBase) {
                        return Double.NaN;
                    }
                    ret *= nBase;
                    ret += nDigit;
                }
                return ret;
            }
            return Double.NaN;
        }

        public static OOBatCmd Decode(OOBatContext ctx, string sz, string srcFile, int srcLine) {
            // letter and outerlen point at the token and node being worked on and are -1 outside
            // their passes; the catch uses them to show where decoding failed.
            int letter = -1;
            int outerlen = -1;
            if (string.IsNullOrEmpty(sz)) {
                return null;
            }
            BindingList<string> brgs = new BindingList<string>();
            int Level = 0;
            // Argument counter for each bracket depth, up to 128 levels.
            int[] rgN = new int[128];
            BindingList<OOBatCmd> rgszcmds = new BindingList<OOBatCmd>();

            letter = -1;
            OOBatCmd parsed = null;
            try {
                BindingList<string> inexp = new BindingList<string>();
                // First pass, splitting into tokens. Quoted text is one token with its quotes.
                // Otherwise the text up to the next separator or operator is one token and that
                // character another, and an operator takes two characters when the next one is in
                // szop, so a+=1 gives a, +=, 1.
                for (int i = 0; i < sz.Length;) {
                    int opIndex, sepIndex, quoteIndex;
                    int nSzLen = 1;

                    opIndex = sz.IndexOfAny(OOBatCmd.rgop, i);
                    sepIndex = sz.IndexOfAny(OOBat.rgsep, i);
                    quoteIndex = sz.IndexOfAny(OOBatCmd.rgqu, i);
                    if (opIndex < 0) {
                        opIndex = sz.Length;
                    }
                    if (sepIndex < 0) {
                        sepIndex = sz.Length;
                    }
                    if (quoteIndex >= 0 && quoteIndex < opIndex && quoteIndex < sepIndex) {
                        // we found quote, add everyting before quote
                        OOBatCmd.BLAdd(brgs, sz.Substring(i, quoteIndex - i));
                        i = quoteIndex;

                        // find end of quote
                        quoteIndex = sz.IndexOf(sz[quoteIndex], i + 1);
                        if (quoteIndex < 0) {
                            throw new System.Exception("Quotation not closed.");
                        }

                        // add everything in quotes
                        OOBatCmd.BLAdd(brgs, sz.Substring(i, quoteIndex - i + 1));
                        i = quoteIndex + 1;
                    } else {
                        // we didn't find quote, detect operator and separators
                        // add string till first op / separator (and op)
                        if (sepIndex < opIndex) {
                            opIndex = sepIndex;
                        } else if (opIndex + 1 < sz.Length) {
                            char cLookUp = sz[opIndex + 1];

                            if (OOBatCmd.szop.Contains(cLookUp.ToString())) {
                                ++nSzLen;
                            }
                        }
                        string szBwd = sz.Substring(i, opIndex - i);

                        // A define name is replaced in sz by its value, and scanning resumes at
                        // the same spot, so the value is split as well. Each expanded key is
                        // recorded, and meeting a recorded key again throws.
                        if (ctx.Funcs[szBwd] != null) {
                            OOBatDef def = ctx.Funcs[szBwd];
                            if (inexp.Contains(def.key)) {
                                throw new System.Exception("Recursive definition not allowed.");
                            }
                            inexp.Add(def.key);
                            sz = sz.Substring(0, i) + def.value + sz.Substring(opIndex);
                        } else {
                            OOBatCmd.BLAdd(brgs, szBwd);
                            i = opIndex;
                            if (i < sz.Length) {
                                OOBatCmd.BLAdd(brgs, sz.Substring(i, nSzLen));
                                i += nSzLen;
                            }
                        }
                    }
                }
                letter = 0;
                // Second pass, making nodes. A comma moves to the next argument at this depth, an
                // opening bracket goes one level deeper with a fresh count, and a closing bracket
                // comes back out. Each other token becomes an operator, a function call or an
                // operand.
                while (letter < brgs.Count) {
                    OOBatCmd obj;

                    if (brgs[letter] == ",") {
                        rgN[Level]++;
                        ++letter;
                        continue;
                    } else if (brgs[letter] == "(" || brgs[letter] == "[") {
                        Level++;
                        rgN[Level] = 0;
                        ++letter;
                        continue;
                    } else if (brgs[letter] == ")" || brgs[letter] == "]") {
                        --Level;
                        ++letter;
                        continue;
                    }
                    int t = OOBatCmd.GetTop(brgs[letter]);

                    if (t > 0) {
                        obj = new OOBatCmd(ctx, Level, rgN[Level], srcFile, srcLine);
                        obj.op = (TOp)t;
                        rgszcmds.Add(obj);
                    } else {
                        OOBatFunc func = ctx.Funcs.get_Item(brgs[letter]);

                        if (func != null) {
                            obj = new OOBatCmd(ctx, Level, rgN[Level], srcFile, srcLine);
                            obj.op = TOp.Function;
                            obj.Func = func;
                            rgszcmds.Add(obj);
                        } else {
                            double d2 = Double.NaN;
                            obj = new OOBatCmd(ctx, Level, rgN[Level], srcFile, srcLine);
                            OOBatVar var = null;
                            obj.szValue = brgs[letter];
                            // Quoted text stays in szValue with its quotes and a NaN value. Other
                            // tokens are tried as a number, then as a local, a global and
                            // DecodeBat, in that order.
                            if (obj.szValue.StartsWith("\"") || obj.szValue.StartsWith("'")) {
                            } else if (Double.IsNaN(d2 = OOBatCmd.Parse(brgs[letter]))) {
                                // find local variables
                                if (ctx.Funcs.Locals != null && (var = ctx.Funcs.Locals[brgs[letter]]) != null) {
                                    obj.bVar = var;
                                } else if ((var = ctx.Funcs.Globals[brgs[letter]]) != null) {
                                    obj.bVar = var;
                                } else if (obj.DecodeBat()) {
                                } else {
                                    throw new System.Exception("Unknown identifier: \"" + obj.szValue + "\"");
                                }
                            } else {
                                obj.value = d2;
                            }
                            rgszcmds.Add(obj);
                        }
                    }
                    ++letter;
                }
                if (Level > 0) {
                    throw new System.Exception("More parantheses opened than closed.");
                } else if (Level < 0) {
                    throw new System.Exception("More parantheses closed than opened.");
                }
                letter = -1;
                OOBatCmd b = null, ret = null;

                outerlen = 0;
                // Third pass: each node is attached by AddN called on the node just before it, not
                // on the root, so AddN climbs from there.
                while (outerlen < rgszcmds.Count) {
                    b = rgszcmds[outerlen];
                    if (ret == null) {
                        ret = b;
                    } else {
                        // A ++ or -- directly after an operand in the same bracket and argument is
                        // moved two places along TOp.
                        if (b.op == TOp.PreInc || b.op == TOp.PreDec) {
                            if (ret != null && ret.op == TOp.None && ret.Index == b.Index && ret.Level == b.Level) {
                                b.op += 2;
                            }
                        }
                        if (!ret.AddN(b)) {
                            throw new System.Exception("");
                        }
                        ret = b;
                    }
                    ++outerlen;
                }
                outerlen = -1;
                if (ret != null) {
                    // Climbs from the last node placed up to the root.
                    while (ret.NP != null) {
                        ret = ret.NP;
                    }
                }
                OOBatCmd.CheckTree(ret);
                string szTxt = ret.Text;
                parsed = ret;
            } catch (System.Exception exc1) {
                Exception ex = exc1;

                // The rethrown message adds context. While linking, that is the failing node's
                // Tip; while building nodes, it is the tokens read so far followed by ?, so an
                // unknown y in x + y gives its message, a line break, then x + ?.
                sz = "";
                if (outerlen >= 0 && outerlen < rgszcmds.Count) {
                    sz = (sz + rgszcmds[outerlen].Tip);
                } else if (letter >= 0 && letter < brgs.Count) {
                    for (int j = 0; j < letter; ++j) {
                        sz = (sz + brgs[j] + " ");
                    }
                    if (!string.IsNullOrEmpty(sz)) {
                        sz += "?";
                    }
                }
                if (string.IsNullOrEmpty(sz)) {
                    sz = ex.Message;
                } else if (!string.IsNullOrEmpty(ex.Message)) {
                    sz = (ex.Message + System.Environment.NewLine + sz);
                }
                throw new System.Exception(sz);
            }
            return parsed;
        }
        /// <summary>
        /// Disposes the operand nodes and drops the links into the script's state.
        /// </summary>
        private void DisposeManaged() {
            for (int i = 0; N != null && i < N.Length && N[i] != null; ++i) {
                N[i].Dispose();
                N[i] = null;
            }
            NP = null;
            bVar = null;
            bParam = null;
            Func = null;
        }

        /// <summary>
        /// Only managed tree links are released, so a false flag does nothing.
        /// </summary>
        protected virtual void Dispose(bool fDisposing) {
            if (fDisposing) {
                this.DisposeManaged();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Syntax templates for the statement keywords, held as display text.
        /// </summary>
        public static string[] rgState;
        /// <summary>
        /// Characters that open a quoted token; the token ends at the next copy of the same
        /// character.
        /// </summary>
        public static char[] rgqu;
        /// <summary>
        /// Characters that may follow an operator character to form a two-character operator.
        /// </summary>
        public static string szop;
        /// <summary>
        /// Characters that start an operator token during splitting.
        /// </summary>
        public static char[] rgop;
        public static string[] rgfstart;
        public static string[] rgfend;
        public static string[] rgfif;
        public static string[] rgfswitch;
        /// <summary>
        /// Text result waiting for the next SzData read, which clears it.
        /// </summary>
        public string szData;
        /// <summary>
        /// Digit values by position, used by Parse for bases up to 16.
        /// </summary>
        public static string szNumbers;

        static OOBatCmd() {
            rgState = (new string[16] {
                "var <name> = *<value>", "if <condition> # end", "elseif <condition>", "else", "end",
                "for <variable> = <first_value> *: <increment> : <last_value> # end", "while <condition> # end",
                "do # until <condition>", "switch <variable> # end", "case <match>", "default",
                "function <name>(arguments) # end", "continue", "break *<level>", "include <file>", "define <name>=<value>"});
            rgqu = new char[8] { '\'', '"', '\0', '\0', '\0', '\0', '\0', '\0' };
            szop = "=!><+-*/%|&";
            rgop = new char[13] { '=', '!', '>', '<', '+', '-', '*', '/', '%', '|', '&', '^', '~' };
            rgfstart = new string[6] { "switch", "function", "if", "while", "for", "do" };
            rgfend = new string[2] { "end", "until" };
            rgfif = new string[2] { "else", "elseif" };
            rgfswitch = new string[2] { "case", "default" };
            szNumbers = "0123456789ABCDEF";
        }
    }
}
