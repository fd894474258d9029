/*
 * Builds, once per process, the lookup arrays the script parser and writer read for each operator,
 * indexed by the TOp value cast to int. The static constructor sizes all six arrays alike and
 * fills the text columns with empty strings so no row is null. It then writes each row through
 * Set; rows never set keep priority 0 and zero operand counts. The arrays are public fields, so a
 * change any caller makes to an element is seen by every later reader.
 */
namespace Instrumentation {
    using System;

    /// <summary>
    /// The script's operator table, one row per TOp value: the word or sign the parser matches
    /// (Text), the binding (Priority: a lower value binds tighter, 0 is a plain operand), the
    /// operand counts (Min, Max), the argument help shown in messages (Args) and where the
    /// operator stands when a line is written back (Fix: 0 before its operands, 1 after the
    /// first). The last row stays empty, as GetTop never matches it.
    /// </summary>
    public static class TOps {
        public static string[] Text;
        public static int[] Priority;
        public static int[] Min;
        public static int[] Max;
        public static string[] Args;
        public static int[] Fix;

        /// <summary>
        /// Writes one row across all six arrays at the operator's index. A second Set for the same
        /// operator overwrites the first. An operator whose value lies past the array end throws
        /// while the type initializes, which leaves TOps unusable.
        /// </summary>
        static void Set(TOp op, string szText, int priority, int min, int max, int fix, string szArgs) {
            Text[(int)op] = szText;
            Priority[(int)op] = priority;
            Min[(int)op] = min;
            Max[(int)op] = max;
            Fix[(int)op] = fix;
            Args[(int)op] = szArgs;
        }

        /* ---------------------------------------------------------------- */
        static TOps() {
            // The arrays hold every value up to TOp.Line plus one more row. Every operator set
            // below must fall in that range, because Set writes by index without a check.
            int c = (int)TOp.Line + 2;
            Text = new string[c];
            Priority = new int[c];
            Min = new int[c];
            Max = new int[c];
            Args = new string[c];
            Fix = new int[c];
            // Only the string columns need filling, since the int columns start at 0; every row
            // then reads as empty text rather than null.
            for (int i = 0; i < c; i++) {
                Text[i] = "";
                Args[i] = "";
            }

            // operands, calls and statements
            Set(TOp.None, "", 0, 0, 0, 0, "");
            // Custom and Function carry no Text, so no word in this table names them, and they
            // accept from 0 up to 63 operands.
            Set(TOp.Custom, "", 1, 0, 63, 0, "arguments");
            Set(TOp.Function, "", 1, 0, 63, 0, "arguments");
            Set(TOp.FuncDef, "function", 1, 0, 0, 0, "");
            // Priority 14 is the loosest in the table, below even assignment at 13, so a statement
            // binds after every operator inside its arguments.
            Set(TOp.Echo, "Echo", 14, 0, 63, 0, "text, ...");
            // A leading asterisk in Args marks an optional operand and matches Min below Max:
            // Return takes 0 or 1 operands, and Round takes 1 or 2.
            Set(TOp.Return, "Return", 14, 0, 1, 0, "*value");
            Set(TOp.Exit, "Exit", 14, 0, 1, 0, "*text");
            Set(TOp.Sleep, "Sleep", 14, 1, 1, 0, "seconds");

            // unary
            Set(TOp.Negate, "!", 1, 1, 1, 0, "value");
            Set(TOp.PreInc, "++", 1, 1, 1, 0, "variable");
            Set(TOp.PreDec, "--", 1, 1, 1, 0, "variable");
            // PostInc and PostDec share their Text with the prefix forms. Fix 1 writes the sign
            // after the single operand, so x++ and ++x differ only in this column.
            Set(TOp.PostInc, "++", 1, 1, 1, 1, "variable");
            Set(TOp.PostDec, "--", 1, 1, 1, 1, "variable");
            Set(TOp.BitInvert, "~", 1, 1, 1, 0, "value");

            // maths
            Set(TOp.Abs, "Abs", 1, 1, 1, 0, "value");
            Set(TOp.Sqr, "Sqr", 1, 1, 1, 0, "value");
            Set(TOp.Sqrt, "Sqrt", 1, 1, 1, 0, "value");
            Set(TOp.Exp, "Exp", 1, 1, 1, 0, "value");
            Set(TOp.Ln, "Ln", 1, 1, 1, 0, "value");
            Set(TOp.Lg, "Lg", 1, 1, 1, 0, "value");
            Set(TOp.Lb, "Lb", 1, 1, 1, 0, "value");
            Set(TOp.Sign, "Sign", 1, 1, 1, 0, "value");
            Set(TOp.Round, "Round", 1, 1, 2, 0, "value, *digits");
            Set(TOp.Floor, "Floor", 1, 1, 1, 0, "value");
            Set(TOp.Ceil, "Ceil", 1, 1, 1, 0, "value");
            Set(TOp.Trunc, "Trunc", 1, 1, 1, 0, "value");
            Set(TOp.Sin, "Sin", 1, 1, 1, 0, "radians");
            Set(TOp.Cos, "Cos", 1, 1, 1, 0, "radians");
            Set(TOp.Tan, "Tan", 1, 1, 1, 0, "radians");
            Set(TOp.Sinh, "Sinh", 1, 1, 1, 0, "value");
            Set(TOp.Cosh, "Cosh", 1, 1, 1, 0, "value");
            Set(TOp.Tanh, "Tanh", 1, 1, 1, 0, "value");
            Set(TOp.Asin, "Asin", 1, 1, 1, 0, "value");
            Set(TOp.Acos, "Acos", 1, 1, 1, 0, "value");
            Set(TOp.Atan, "Atan", 1, 1, 1, 0, "value");
            Set(TOp.Atan2, "Atan2", 1, 2, 2, 0, "y, x");
            Set(TOp.Pow, "Pow", 1, 2, 2, 0, "base, exponent");
            Set(TOp.Log, "Log", 1, 2, 2, 0, "value, base");
            Set(TOp.Min, "Min", 1, 1, 63, 0, "value, ...");
            Set(TOp.Max, "Max", 1, 1, 63, 0, "value, ...");
            Set(TOp.Rand, "Rand", 1, 0, 1, 0, "*maximum");
            Set(TOp.PI, "PI", 1, 0, 0, 0, "");
            Set(TOp.E, "E", 1, 0, 0, 0, "");
            Set(TOp.Ln2, "Ln2", 1, 0, 0, 0, "");
            Set(TOp.Ln10, "Ln10", 1, 0, 0, 0, "");
            Set(TOp.Phi, "Phi", 1, 0, 0, 0, "");

            // binary, tightest first
            Set(TOp.Mul, "*", 3, 2, 2, 1, "");
            Set(TOp.Div, "/", 3, 2, 2, 1, "");
            Set(TOp.Mod, "%", 3, 2, 2, 1, "");
            Set(TOp.Add, "+", 4, 2, 2, 1, "");
            // Sub alone accepts one or two operands, so the same minus sign also serves with a
            // single operand.
            Set(TOp.Sub, "-", 4, 1, 2, 1, "");
            Set(TOp.ShiftLeft, "<<", 5, 2, 2, 1, "");
            Set(TOp.ShiftRight, ">>", 5, 2, 2, 1, "");
            Set(TOp.Less, "<", 6, 2, 2, 1, "");
            Set(TOp.More, ">", 6, 2, 2, 1, "");
            Set(TOp.LessEq, "<=", 6, 2, 2, 1, "");
            Set(TOp.MoreEq, ">=", 6, 2, 2, 1, "");
            Set(TOp.Eq, "==", 7, 2, 2, 1, "");
            Set(TOp.NotEq, "!=", 7, 2, 2, 1, "");
            Set(TOp.BitAND, "&", 8, 2, 2, 1, "");
            Set(TOp.BitXOR, "^", 9, 2, 2, 1, "");
            Set(TOp.BitOR, "|", 10, 2, 2, 1, "");
            Set(TOp.And, "&&", 11, 2, 2, 1, "");
            Set(TOp.Or, "||", 12, 2, 2, 1, "");

            // assignment
            Set(TOp.Assign, "=", 13, 2, 2, 1, "");
            Set(TOp.AssAdd, "+=", 13, 2, 2, 1, "");
            Set(TOp.AssSub, "-=", 13, 2, 2, 1, "");
            Set(TOp.AssMul, "*=", 13, 2, 2, 1, "");
            Set(TOp.AssDiv, "/=", 13, 2, 2, 1, "");
            Set(TOp.AssMod, "%=", 13, 2, 2, 1, "");
            Set(TOp.AssBitAND, "&=", 13, 2, 2, 1, "");
            Set(TOp.AssBitXOR, "^=", 13, 2, 2, 1, "");
            Set(TOp.AssBitOR, "|=", 13, 2, 2, 1, "");
            Set(TOp.AssShiftLeft, "<<=", 13, 2, 2, 1, "");
            Set(TOp.AssShiftRight, ">>=", 13, 2, 2, 1, "");

            // text, files and folders, programs
            Set(TOp.ToText, "ToText", 1, 1, 1, 0, "value");
            Set(TOp.IsNumber, "IsNumber", 1, 1, 1, 0, "value");
            Set(TOp.Format, "Format", 1, 2, 2, 0, "format, value");
            // Line and Source take no operands and sit at priority 1, so they stand as plain
            // values like PI.
            Set(TOp.Line, "Line", 1, 0, 0, 0, "");
            Set(TOp.Source, "Source", 1, 0, 0, 0, "");
            // Write, Append and AppendLine are statements at priority 14 that need the file and
            // accept up to 62 further texts.
            Set(TOp.Write, "Write", 14, 1, 63, 0, "file, text, ...");
            Set(TOp.Append, "Append", 14, 1, 63, 0, "file, text, ...");
            Set(TOp.AppendLine, "AppendLine", 14, 1, 63, 0, "file, text, ...");
            Set(TOp.IsFile, "IsFile", 1, 1, 1, 0, "path");
            Set(TOp.IsDir, "IsDir", 1, 1, 1, 0, "path");
            Set(TOp.FileCopy, "FileCopy", 1, 2, 2, 0, "source, destination");
            Set(TOp.FileMove, "FileMove", 1, 2, 2, 0, "source, destination");
            Set(TOp.FileDelete, "FileDelete", 1, 1, 1, 0, "path");
            Set(TOp.DirMake, "DirMake", 1, 1, 1, 0, "path");
            Set(TOp.DirDelete, "DirDelete", 1, 1, 1, 0, "path");
            Set(TOp.CD, "CD", 1, 0, 1, 0, "*path");
            Set(TOp.Exec, "Exec", 1, 1, 2, 0, "program, *arguments");
            Set(TOp.ExecWait, "ExecWait", 1, 1, 2, 0, "program, *arguments");
            Set(TOp.Errors, "Errors", 1, 0, 0, 0, "");

            // time
            Set(TOp.Ticks, "Ticks", 1, 0, 0, 0, "");
            Set(TOp.Date, "Date", 1, 0, 1, 0, "*format");
            Set(TOp.Time, "Time", 1, 0, 1, 0, "*format");
        }
    }
}
