/*
 * Works out the value of one node of a parsed script expression, and resolves the names that nodes
 * refer to. GetData switches on op and reads its operands N[i] through Data, SzData and LData. A
 * result is a double, or NaN meaning the result is text, and that text waits in szData for the
 * next SzData read. Evaluate gives the text of a plain token, checking a quoted literal, then the
 * function locals, then the globals, then the instrument tree. DecodeBat binds a token to a
 * number, a tree node or a command, and can turn the node into a Custom call whose flags GetData's
 * None and Custom cases then read. Writes, files, programs, calls and sleeps act only while
 * ctx.wrk.Execute is set; otherwise the value is still worked out but nothing is changed.
 */
namespace Instrumentation {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// The evaluating half of OOBatCmd: the number of a node (Data), the text of a plain token
    /// (Evaluate) and the resolving of a dotted name through the script's instrument tree
    /// (DecodeBat).
    /// </summary>
    public partial class OOBatCmd {
        /// <summary>
        /// The text of operand b whose number d was read already: the number, or the text that
        /// waits in b.
        /// </summary>
        private static string SzOf(OOBatCmd b, double d) {
            if (Double.IsNaN(d)) {
                return b.SzData;
            }
            // double.ToString uses the current culture, so 2.5 may come out as "2,5".
            return d.ToString();
        }

        /// <summary>
        /// Text that parses as a number is a number, as with variables.
        /// </summary>
        private static double ParseText(string sz) {
            double d;
            // Null and text that does not parse both give NaN, the marker for text throughout
            // GetData; "12" gives 12, but "12V" gives NaN.
            if (sz != null && Double.TryParse(sz, out d)) {
                return d;
            }
            return Double.NaN;
        }

        /// <summary>
        /// Text made here waits in szData for the following SzData read; NaN tells the caller so.
        /// </summary>
        private double TextResult(string sz) {
            // Text that parses is returned as a number and szData is left as it was, so the caller
            // sees a number. A parameter whose text is "3.5" gives 3.5, while "on" gives NaN with
            // "on" waiting in szData.
            double d = ParseText(sz);
            if (Double.IsNaN(d)) {
                szData = sz;
            }
            return d;
        }

        private double Num(int i) {
            return ThrowData(op, N[i]);
        }

        private static bool FQuoted(string sz) {
            // The literal needs at least two characters, and its first character must be a single
            // or double quote that is repeated at the end: 'a' passes, while 'a" and a lone quote
            // do not.
            return sz != null && sz.Length >= 2 && (sz[0] == '"' || sz[0] == '\'') && sz[sz.Length - 1] == sz[0];
        }

        /// <summary>
        /// Joins the text of the operands from index i on, as Echo does.
        /// </summary>
        private string SzJoin(int i) {
            string sz = "";
            // Operands are joined with no separator, and the first null operand ends the list.
            for (; i < N.Length && N[i] != null; ++i) {
                sz += N[i].SzData;
            }
            return OOBatCmd.SzFormat(sz);
        }

        /// <summary>
        /// A compound assignment: the new value is written to operand 0 while the script
        /// executes, and returned.
        /// </summary>
        private double Store(double d) {
            // When the script is not executing, the variable is not written, but the computed
            // value is still returned to the expression.
            if (ctx.wrk.Execute) {
                N[0].Data = d;
            }
            return d;
        }

        private double GetData() {
            double d, d1;
            string sz;
            int i;

            // Cleared first, so text left by an earlier evaluation of this node cannot pass for
            // this result; only the cases that make text set it again.
            szData = null;
            switch (op) {
                case TOp.None:
                    // A numeric token that DecodeBat already read (value) wins, then a variable,
                    // then a bound tree node.
                    if (!Double.IsNaN(value)) {
                        return value;
                    }
                    if (bVar != null) {
                        return bVar.Number;
                    }
                    // A bound node whose Name is null is dropped, and the token is resolved again
                    // through DecodeBat, which may bind another node or none.
                    if (bParam != null && bParam.Name == null) {
                        bParam = null;
                        DecodeBat();
                    }
                    if (bParam != null) {
                        if (fParamDataLength) {
                            return bParam.BLength;
                        }
                        // A command runs once: its number, else its text.
                        if (szParamCmd != null) {
                            // The command is asked for a number first, and its text is used only
                            // when that number is NaN.
                            d = bParam.get_Value(szParamCmd);
                            if (!Double.IsNaN(d)) {
                                return d;
                            }
                            return TextResult(bParam.get_Text(szParamCmd));
                        }
                        // A TextOnly node is never asked for a number, so its text is used even
                        // when it looks numeric.
                        if (!bParam.TextOnly) {
                            d = bParam.Value;
                            if (!Double.IsNaN(d)) {
                                return d;
                            }
                        }
                        return TextResult(bParam.Text);
                    }
                    // Only the number inside a quoted literal is read here, and szData stays null:
                    // "42" in quotes gives 42, while "abc" in quotes gives NaN.
                    if (FQuoted(szValue)) {
                        return ParseText(szValue.Substring(1, szValue.Length - 2));
                    }
                    return Double.NaN;

                case TOp.Custom:
                    // The index is operand 0 cast to int, which truncates toward zero, so Y[2.7]
                    // reads entry 2.
                    if (fParamDataIndex) {
                        return bParam.get_BData((int)Num(0));
                    }
                    if (fParamDataLabel) {
                        return bParam[(int)Num(0)];
                    }
                    // Outside execution a custom function is not called; the node gives NaN.
                    if (!ctx.wrk.Execute) {
                        return Double.NaN;
                    }
                    {
                        // Every operand up to NCount is handed over as text, whatever its value.
                        string[] rg = new string[NCount];
                        for (i = 0; i < rg.Length; ++i) {
                            rg[i] = N[i].SzData;
                        }
                        d = bParam.BFunc(ctx.wrk, szCustom, rg);
                        // a function the build has done already (Add) gives no number
                        return Double.IsNaN(d) ? 0 : d;
                    }

                case TOp.Function: {
                    // The arguments are read in the caller's scope, then the function's variables
                    // are kept aside for the call, so a function may call itself.
                    string[] rg = new string[Func.CParam];
                    // SzOf passes a numeric argument as its number text. The loop stops at the
                    // first null operand, so the parameters after it are set to null.
                    for (i = 0; i < rg.Length && N[i] != null; ++i) {
                        rg[i] = SzOf(N[i], N[i].Data);
                    }
                    sz = null;
                    // Push and Pop sit in try/finally, so the caller's locals come back even when
                    // the body throws. sz is passed by ref and afterwards becomes the call's
                    // result through TextResult.
                    Func.Locals.Push();
                    try {
                        for (i = 0; i < rg.Length; ++i) {
                            Func.Locals.set_Text(i, rg[i]);
                        }
                        Func.RaiseEvent(Func.Start + 1, ref sz);
                    } finally {
                        Func.Locals.Pop();
                    }
                    return TextResult(sz);
                }

                case TOp.FuncDef:
                    // A definition evaluates to 1; its body is not run here.
                    return 1;

                case TOp.Return:
                case TOp.ToText:
                    // With no operand the result is NaN and szData stays null. Return keeps a
                    // number, while ToText always gives text: ToText(5) sets szData to "5" and
                    // returns NaN.
                    if (N[0] == null) {
                        return Double.NaN;
                    }
                    d = N[0].Data;
                    if (op == TOp.Return && !Double.IsNaN(d)) {
                        return d;
                    }
                    szData = SzOf(N[0], d);
                    return Double.NaN;

                case TOp.Sleep:
                    // The deadline is measured in wall-clock time from DateTime.Now. A negative
                    // value ends the wait at once, and the number of seconds is returned even when
                    // Stop cut the wait short.
                    d = Num(0);
                    if (ctx.wrk.Execute) {
                        // Seconds, in steps of 1 ms so that Stop ends the wait.
                        DateTime t = DateTime.Now.AddSeconds(d);
                        while (!ctx.wrk.wrk.CancellationPending && DateTime.Now < t) {
                            Thread.Sleep(1);
                        }
                    }
                    return d;

                case TOp.Negate:
                    // This is a logical not: it gives 1 when the operand is false and 0 otherwise.
                    return N[0].LData ? 0 : 1;
                case TOp.PreInc:
                    return Store(Num(0) + 1);
                case TOp.PreDec:
                    return Store(Num(0) - 1);
                // The old value is returned: with x at 4, the result is 4 and x becomes 5.
                case TOp.PostInc:
                    d = Num(0);
                    Store(d + 1);
                    return d;
                case TOp.PostDec:
                    d = Num(0);
                    Store(d - 1);
                    return d;
                case TOp.BitInvert:
                    // The cast truncates first, so ~(long)2.9 is ~2, which is -3.
                    return ~(long)Num(0);

                case TOp.Abs: return Math.Abs(Num(0));
                case TOp.Sqr: d = Num(0); return d * d;
                case TOp.Sqrt: return Math.Sqrt(Num(0));
                case TOp.Exp: return Math.Exp(Num(0));
                case TOp.Ln: return Math.Log(Num(0));
                case TOp.Lg: return Math.Log10(Num(0));
                case TOp.Lb: return Math.Log(Num(0), 2);
                case TOp.Sign: return Math.Sign(Num(0));
                // Midpoints round away from zero, so 2.5 gives 3, not the banker's 2. Math.Round
                // throws when the digit count is outside 0..15.
                case TOp.Round:
                    if (N[1] != null) {
                        return Math.Round(Num(0), (int)Num(1), MidpointRounding.AwayFromZero);
                    }
                    return Math.Round(Num(0), MidpointRounding.AwayFromZero);
                case TOp.Floor: return Math.Floor(Num(0));
                case TOp.Ceil: return Math.Ceiling(Num(0));
                case TOp.Trunc: return Math.Truncate(Num(0));
                case TOp.Sin: return Math.Sin(Num(0));
                case TOp.Cos: return Math.Cos(Num(0));
                case TOp.Tan: return Math.Tan(Num(0));
                case TOp.Sinh: return Math.Sinh(Num(0));
                case TOp.Cosh: return Math.Cosh(Num(0));
                case TOp.Tanh: return Math.Tanh(Num(0));
                case TOp.Asin: return Math.Asin(Num(0));
                case TOp.Acos: return Math.Acos(Num(0));
                case TOp.Atan: return Math.Atan(Num(0));
                case TOp.Atan2: return Math.Atan2(Num(0), Num(1));
                case TOp.Pow: return Math.Pow(Num(0), Num(1));
                case TOp.Log: return Math.Log(Num(0), Num(1));
                case TOp.Min:
                case TOp.Max:
                    // The operands are read up to the first null one; a NaN operand makes Math.Min
                    // or Math.Max give NaN.
                    d = Num(0);
                    for (i = 1; i < N.Length && N[i] != null; ++i) {
                        d1 = Num(i);
                        d = (op == TOp.Min) ? Math.Min(d, d1) : Math.Max(d, d1);
                    }
                    return d;
                case TOp.Rand:
                    // One unseeded Random is made on first use and then shared by every Rand node
                    // of the context; Rand(10) gives a value r with 0 <= r < 10.
                    if (ctx.rnd == null) {
                        ctx.rnd = new Random();
                    }
                    return ctx.rnd.NextDouble() * (N[0] != null ? Num(0) : 1);
                case TOp.PI: return Math.PI;
                case TOp.E: return Math.E;
                case TOp.Ln2: return Math.Log(2);
                case TOp.Ln10: return Math.Log(10);
                case TOp.Phi: return (1 + Math.Sqrt(5)) / 2;

                // A sum of two numbers; otherwise the two texts joined.
                case TOp.Add:
                    // The left text is fetched before N[1] is read. Examples: 2+3 gives 5, "a"+3
                    // gives "a3", and 2+"b" gives "2b" (as NaN with the text in szData).
                    d = N[0].Data;
                    sz = Double.IsNaN(d) ? N[0].SzData : null;
                    d1 = N[1].Data;
                    if (sz == null && !Double.IsNaN(d1)) {
                        return d + d1;
                    }
                    szData = (sz != null ? sz : d.ToString()) + SzOf(N[1], d1);
                    return Double.NaN;
                case TOp.Sub:
                    // With one operand this is a unary minus.
                    if (N[1] == null) {
                        return -Num(0);
                    }
                    return Num(0) - Num(1);
                case TOp.Mul: return Num(0) * Num(1);
                // This is double arithmetic: 1/0 gives Infinity, and 0/0 or x%0 give NaN, with no
                // exception.
                case TOp.Div: return Num(0) / Num(1);
                case TOp.Mod: return Num(0) % Num(1);
                // C# masks a long shift count to its low 6 bits, so a shift by 64 leaves the value
                // unchanged.
                case TOp.ShiftLeft: return (long)Num(0) << (int)Num(1);
                case TOp.ShiftRight: return (long)Num(0) >> (int)Num(1);
                case TOp.BitAND: return (long)Num(0) & (long)Num(1);
                case TOp.BitXOR: return (long)Num(0) ^ (long)Num(1);
                case TOp.BitOR: return (long)Num(0) | (long)Num(1);
                // && and || stop early, so N[1] is not evaluated when N[0] alone decides the
                // result.
                case TOp.And: return (N[0].LData && N[1].LData) ? 1 : 0;
                case TOp.Or: return (N[0].LData || N[1].LData) ? 1 : 0;

                // Two numbers compare as numbers, anything else as text, ignoring case.
                case TOp.Eq:
                case TOp.NotEq:
                case TOp.Less:
                case TOp.More:
                case TOp.LessEq:
                case TOp.MoreEq: {
                    int cmp;
                    d = N[0].Data;
                    sz = Double.IsNaN(d) ? N[0].SzData : null;
                    d1 = N[1].Data;
                    // 10 and 9 compare as numbers. "abc" and "ABC" are equal. 10 against "9x"
                    // compares "10" with "9x" as text and comes out less.
                    if (sz == null && !Double.IsNaN(d1)) {
                        cmp = d.CompareTo(d1);
                    } else {
                        cmp = String.Compare(sz != null ? sz : d.ToString(), SzOf(N[1], d1), StringComparison.OrdinalIgnoreCase);
                    }
                    switch (op) {
                        case TOp.Eq: return cmp == 0 ? 1 : 0;
                        case TOp.NotEq: return cmp != 0 ? 1 : 0;
                        case TOp.Less: return cmp < 0 ? 1 : 0;
                        case TOp.More: return cmp > 0 ? 1 : 0;
                        case TOp.LessEq: return cmp <= 0 ? 1 : 0;
                        default: return cmp >= 0 ? 1 : 0;
                    }
                }

                // A number is stored as a number; text is left to SzData.
                case TOp.Assign:
                    // When N[1] is text, d is NaN, nothing is written here, and NaN is returned.
                    d = N[1].Data;
                    if (!Double.IsNaN(d) && ctx.wrk.Execute) {
                        N[0].Data = d;
                    }
                    return d;
                case TOp.AssAdd:
                    d = N[0].Data;
                    if (Double.IsNaN(d)) {
                        // text: SzData joins
                        return Double.NaN;
                    }
                    d1 = N[1].Data;
                    if (Double.IsNaN(d1)) {
                        // the text waits in N[1] for SzData, which joins
                        return Double.NaN;
                    }
                    // With x at 2, x += 3 stores 5 and returns 5.
                    return Store(d + d1);
                case TOp.AssSub: return Store(Num(0) - Num(1));
                case TOp.AssMul: return Store(Num(0) * Num(1));
                case TOp.AssDiv: return Store(Num(0) / Num(1));
                case TOp.AssMod: return Store(Num(0) % Num(1));
                case TOp.AssBitAND: return Store((long)Num(0) & (long)Num(1));
                case TOp.AssBitXOR: return Store((long)Num(0) ^ (long)Num(1));
                case TOp.AssBitOR: return Store((long)Num(0) | (long)Num(1));
                case TOp.AssShiftLeft: return Store((long)Num(0) << (int)Num(1));
                case TOp.AssShiftRight: return Store((long)Num(0) >> (int)Num(1));

                case TOp.IsNumber:
                    d = N[0].Data;
                    // The text that N[0] left waiting is cleared, so a later SzData read does not
                    // pick it up.
                    if (Double.IsNaN(d)) {
                        N[0].szData = null;
                        return 0;
                    }
                    return 1;
                case TOp.Source:
                    // The script's source file name is returned as text.
                    szData = srcFile;
                    return Double.NaN;
                case TOp.Errors:
                    return ctx.wrk.Errors;
                case TOp.Ticks:
                    // DateTime.Ticks counts 100 ns units of local time since the year 1.
                    return DateTime.Now.Ticks;

                // Files, folders and programs act only while the script executes; 1 is success.
                case TOp.Write:
                case TOp.Append:
                case TOp.AppendLine:
                    // The path and text are read even when the script is not executing.
                    // WriteAllText replaces the file's contents, while AppendAllText adds to the
                    // end and creates the file if needed.
                    sz = N[0].SzData;
                    {
                        string szText = SzJoin(1);
                        if (op == TOp.AppendLine) {
                            szText += Environment.NewLine;
                        }
                        if (ctx.wrk.Execute) {
                            if (op == TOp.Write) {
                                File.WriteAllText(sz, szText);
                            } else {
                                File.AppendAllText(sz, szText);
                            }
                        }
                    }
                    return 1;
                case TOp.IsFile:
                    return File.Exists(N[0].SzData) ? 1 : 0;
                case TOp.IsDir:
                    return Directory.Exists(N[0].SzData) ? 1 : 0;
                case TOp.FileCopy:
                case TOp.FileMove:
                    sz = N[0].SzData;
                    {
                        string szTo = N[1].SzData;
                        if (ctx.wrk.Execute) {
                            if (op == TOp.FileCopy) {
                                // Copy overwrites an existing target. The two-argument Move throws
                                // when the target already exists.
                                File.Copy(sz, szTo, true);
                            } else {
                                File.Move(sz, szTo);
                            }
                        }
                    }
                    return 1;
                case TOp.FileDelete:
                    sz = N[0].SzData;
                    if (ctx.wrk.Execute) {
                        File.Delete(sz);
                    }
                    return 1;
                case TOp.DirMake:
                    sz = N[0].SzData;
                    if (ctx.wrk.Execute) {
                        Directory.CreateDirectory(sz);
                    }
                    return 1;
                case TOp.DirDelete:
                    sz = N[0].SzData;
                    if (ctx.wrk.Execute) {
                        // The delete is recursive: the folder goes with everything in it.
                        Directory.Delete(sz, true);
                    }
                    return 1;
                case TOp.Exec:
                case TOp.ExecWait:
                    sz = N[0].SzData;
                    {
                        // Process.Start may return null when no new process is started; that case
                        // counts as success.
                        string szArgs = (N[1] != null) ? N[1].SzData : "";
                        if (!ctx.wrk.Execute) {
                            return 1;
                        }
                        using (Process p = Process.Start(sz, szArgs)) {
                            if (op == TOp.Exec || p == null) {
                                return 1;
                            }
                            // ExecWait gives the program's exit code; Stop ends the wait.
                            while (!p.WaitForExit(10)) {
                                if (ctx.wrk.wrk.CancellationPending) {
                                    return Double.NaN;
                                }
                            }
                            return p.ExitCode;
                        }
                    }
            }
            // Echo, Exit, Date, Time, Format, Line and CD give text, made by SzData.
            return Double.NaN;
        }

        /// <summary>
        /// The text of a plain token that holds no number: a quoted literal without its quotes, a
        /// variable, or an instrument's value or command. An unknown name is refused.
        /// </summary>
        public static string Evaluate(OOBatContext ctx, string sz, OOBatCmd b) {
            OOBatVar var = null;

            if (sz == null) {
                return null;
            }
            // Locals are checked before globals, so a function's variable hides a global of the
            // same name.
            if (FQuoted(sz)) {
                return sz.Substring(1, sz.Length - 2);
            }
            if (ctx.Funcs != null) {
                if (ctx.Funcs.Locals != null) {
                    var = ctx.Funcs.Locals[sz];
                }
                if (var == null) {
                    var = ctx.Funcs.Globals[sz];
                }
                if (var != null) {
                    return var.Text;
                }
            }
            // When DecodeBat succeeds without binding a node, the token was a number with a unit,
            // and its parsed value is returned as text.
            if (b != null && (b.bParam != null || b.DecodeBat())) {
                if (b.bParam == null) {
                    return b.value.ToString();
                }
                if (b.fParamDataLength) {
                    return b.bParam.BLength.ToString();
                }
                if (b.szParamCmd != null) {
                    return b.bParam.get_Text(b.szParamCmd);
                }
                return b.bParam.Text;
            }
            // Anything that is not a literal, a variable or a tree name ends the evaluation with
            // this exception.
            throw new System.Exception("Unknown identifier: \"" + sz + "\"");
        }

        /// <summary>
        /// Resolves szValue through the script's tree (OOBatContext.GetBat): a child gives bParam,
        /// and a last part that is one of its commands gives szParamCmd too. A function of the
        /// child (BFunction) makes this a Custom call with szCustom, Y[i] and X[i] an indexed
        /// read and Length the data length. A token that starts with a digit is read as a number
        /// with its unit and metric prefix, such as 1kHz or 10ms. False when nothing matches.
        /// </summary>
        public bool DecodeBat() {
            string szCmd = null;
            string szNice = "";
            OOBat b;

            // A null or empty token matches nothing.
            if (String.IsNullOrEmpty(szValue)) {
                return false;
            }
            // A leading digit or '.' means a number, possibly with a unit and prefix; only value
            // is set, and bParam stays untouched.
            if (Char.IsDigit(szValue[0]) || szValue[0] == '.') {
                double d = Utils.ParseValue(szValue);
                if (Double.IsNaN(d)) {
                    return false;
                }
                value = d;
                return true;
            }
            // GetBat fills szCmd when the last part of the name is a command of the node it finds.
            b = ctx.GetBat(szValue, ref szCmd, ref szNice);
            if (b == null) {
                return false;
            }
            bParam = b;
            szParamCmd = szCmd;
            // When there is no command, the token stands for the node itself.
            if (szCmd == null) {
                return true;
            }
            // This is the text after the last dot, or the whole token when it has no dot
            // (LastIndexOf gives -1): "a.b.Cmd" gives "Cmd".
            string szLast = szValue.Substring(szValue.LastIndexOf('.') + 1);
            // Y, X and Length get their special meaning only when the node has data or labels;
            // otherwise they fall through to the command check below.
            if (szCmd == "Y" && b.HasData != null) {
                op = TOp.Custom;
                fParamDataIndex = true;
                szCustom = szCmd;
            } else if (szCmd == "X" && b.HasLabel != null) {
                op = TOp.Custom;
                fParamDataLabel = true;
                szCustom = szCmd;
            } else if (szCmd == "Length" && b.HasData != null) {
                fParamDataLength = true;
            } else if (b.Cmd == null || !b.Cmd.Contains(szCmd)) {
                // a function: the name as typed, its arguments follow in brackets
                op = TOp.Custom;
                // The name is taken as it appears in the token (szLast), not as GetBat reported it
                // in szCmd.
                szCustom = szLast;
            }
            return true;
        }
    }
}
