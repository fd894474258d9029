/*
 * Holds a named variable whose value is kept either as a double or as text, with NaN in the number
 * field marking the text form as current and the text field also caching the formatted number.
 * Push saves the current value on a per-variable stack and empties the variable, and Pop restores
 * the latest saved value, so each Pop needs an earlier Push. ExitException carries its string both
 * as the message and in a public field.
 */
using System;
using System.Collections.Generic;

namespace Instrumentation {
    /* ------------------------------------------------------------ */
    public class ExitException : Exception {
        public string szExit;
        public ExitException(string sz) : base(sz) {
            szExit = sz;
        } // constructor
    } // ExitException

    /* ------------------------------------------------------------ */
    /// <summary>
    /// Defines a value by a key name.
    /// </summary>
    public class OOBatVar {
        public string szKey;
        string szValue;
        double dValue;
        System.Collections.Stack stack;

        /* -------------------------------------------------------- */
        public OOBatVar(string szKey) {
            this.szKey = szKey;
            this.dValue = double.NaN;
            this.szValue = null;
        }

        /* -------------------------------------------------------- */
        public string Key {
            get { return szKey; }
        } // Key

        /* -------------------------------------------------------- */
        public double Number {
            get { return dValue; }
            set { dValue = value; szValue = null; }
        } // Number

        /* -------------------------------------------------------- */
        public string Text {
            get {
                if (szValue != null) return szValue;
                // Formats the number once and caches it; the Number setter clears the cache so the
                // text never goes stale. For example, 2.5 yields "2.5" under the current culture.
                if (!Double.IsNaN(dValue))
                    szValue = dValue.ToString();
                return szValue;
            }
            set {
                double d = 0;
                // Numeric text such as "3" is stored as the number 3. Anything else, including
                // null, leaves the number NaN and keeps the raw text.
                if (value != null && Double.TryParse(value, out d)) {
                    dValue = d;
                    szValue = null;
                    return;
                } // if try parse
                //
                dValue = Double.NaN;
                szValue = value;
            }
        } // Text

        /* -------------------------------------------------------- */
        public void Push() {
            if (stack == null) stack = new System.Collections.Stack();
            if (!Double.IsNaN(dValue)) stack.Push(dValue);
            else stack.Push(szValue);
            dValue = Double.NaN;
            szValue = null;
        }

        /* -------------------------------------------------------- */
        public void Pop() {
            object o = null;
            o = stack.Pop();
            // A boxed double goes back through Number, and a string or null goes back through
            // Text.
            if (o != null && o.GetType() == typeof(double))
                Number = (double)o;
            else Text = (string)o;
        }
    }; // OOBatVar
}
