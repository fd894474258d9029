/*
 * Holds a formula as a tree of nodes and works with it in three ways. Decode parses typed text
 * into the tree, Text prints a tree back as text, and DataSample, Data, Min and Max evaluate it
 * recursively. Each evaluator starts at the root, asks the children for their values and combines
 * them, and each differs only in where leaves read channel values: a one-sample array, the channel
 * buffers, or the per-channel minimum and maximum arrays. Leaves are constants, channel references
 * or the special inputs x, t and Rand. Operator nodes pick their children by the TMathNodeOp
 * ranges Add..Atan2 (binary) and Abs..Atan (unary).
 */
namespace Instrumentation {
    using System;

    /// <summary>
    /// One node of a formula tree: either a leaf (op None) holding a constant or a channel/input
    /// code, or an operator whose operands are the child nodes.
    /// </summary>
    public class OOScopeMathNode {
        /// <summary>
        /// Display names indexed by the integer value of TMathNodeOp; Text prints opsz[(int)op] and
        /// Name casts an index back to the enum, so this array's order must match the enum's.
        /// </summary>
        public static string[] opsz = new string[] { " ", "+", "-", "*", "/", "Min", "Max", "Pow", "Rem", "Log", "Atan2", "Abs", "Sqr", "Sqrt", "Ln", "Lg", "Lb", "Sign", "Round", "Floor", "Ceil", "Trunc", "Sin", "Cos", "Tan", "Sinh", "Cosh", "Tanh", "Asin", "Acos", "Atan" };
        /// <summary>
        /// None marks a leaf; otherwise the operator applied to N1 and N2.
        /// </summary>
        public TMathNodeOp op;
        /// <summary>
        /// NP is the parent, set by Join and Insert; binary operators use N1 and N2, unary
        /// functions use only N2 and leave N1 null.
        /// </summary>
        public OOScopeMathNode NP, N1, N2;
        /// <summary>
        /// Named constants that Name accepts by name and that Text prints by name when a leaf's
        /// value equals one exactly.
        /// </summary>
        public static double Ln2 = Math.Log(2);
        public static double Ln10 = Math.Log(10);
        public static double Phi = (1 + Math.Sqrt(5)) / 2;
        /// <summary>
        /// Bracket depth at which the node was parsed; Text puts brackets around a child whose
        /// Level differs from its parent's, so brackets come back where they were typed.
        /// </summary>
        public int Level;
        /// <summary>
        /// A non-NaN value makes a leaf a constant and takes precedence over valCh.
        /// </summary>
        public double value;
        /// <summary>
        /// Leaf input code: 0..3 for channels C1..C4, -2 for x, -3 for Rand, -4 for t; the default
        /// -1 matches none of these and evaluates to 0.
        /// </summary>
        public int valCh;
        /// <summary>
        /// One generator shared by all nodes, so a Rand leaf gives a fresh value in [0, 1) on every
        /// evaluation and two evaluations of the same sample differ.
        /// </summary>
        public static Random rnd = new Random();

        /// <summary>
        /// A new node is a leaf with no constant and no input; callers set value, valCh or op
        /// afterwards.
        /// </summary>
        public OOScopeMathNode(int level) {
            this.Level = level;
            this.value = double.NaN;
            this.valCh = -1;
        }

        /// <summary>
        /// Evaluates the tree for a single sample, where rgData holds one value per channel, x is
        /// idx / cDisplay and t is the given sTime.
        /// </summary>
        public double DataSample(double[] rgData, int cDisplay, int idx, double sTime) {
            if (op == TMathNodeOp.None) {
                if (!double.IsNaN(value))
                    return value;

                // Position across the display, e.g. idx 50 of cDisplay 200 gives 0.25.
                if (valCh == -2)
                    return (1.0 * idx / cDisplay);

                if (valCh == -3)
                    return rnd.NextDouble();

                if (valCh == -4)
                    return sTime;

                // A channel index outside rgData, or a null rgData, reads as 0 rather than
                // throwing.
                if (valCh >= 0 && rgData != null && valCh < rgData.Length)
                    return rgData[valCh];

                return 0;
            }
            else if (N2 != null && (N1 != null || op < TMathNodeOp.Add || op > TMathNodeOp.Atan2)) {
                switch (op) {
                    case TMathNodeOp.Add:
                        return N1.DataSample(rgData, cDisplay, idx, sTime) + N2.DataSample(rgData, cDisplay, idx, sTime);

                    case TMathNodeOp.Sub:
                        return N1.DataSample(rgData, cDisplay, idx, sTime) - N2.DataSample(rgData, cDisplay, idx, sTime);

                    case TMathNodeOp.Mul:
                        return N1.DataSample(rgData, cDisplay, idx, sTime) * N2.DataSample(rgData, cDisplay, idx, sTime);

                    case TMathNodeOp.Div:
                        // Division follows IEEE arithmetic, so a zero divisor yields an infinity
                        // or NaN instead of an exception.
                        return N1.DataSample(rgData, cDisplay, idx, sTime) / N2.DataSample(rgData, cDisplay, idx, sTime);

                    case TMathNodeOp.Min:
                        return Math.Min(N1.DataSample(rgData, cDisplay, idx, sTime), N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Max:
                        return Math.Max(N1.DataSample(rgData, cDisplay, idx, sTime), N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Pow:
                        return Math.Pow(N1.DataSample(rgData, cDisplay, idx, sTime), N2.DataSample(rgData, cDisplay, idx, sTime));

                    // Math.IEEERemainder rounds the quotient to the nearest integer, so Rem(5; 3)
                    // is 5 - 3 * 2 = -1, not 2.
                    case TMathNodeOp.Rem:
                        return Math.IEEERemainder(N1.DataSample(rgData, cDisplay, idx, sTime), N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Log:
                        // Math.Log(a, b) takes b as the base: Log(8; 2) is 3.
                        return Math.Log(N1.DataSample(rgData, cDisplay, idx, sTime), N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Atan2:
                        return Math.Atan2(N1.DataSample(rgData, cDisplay, idx, sTime), N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Abs:
                        return Math.Abs(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Sqr:
                        return Math.Pow(N2.DataSample(rgData, cDisplay, idx, sTime), 2);

                    case TMathNodeOp.Sqrt:
                        return Math.Sqrt(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Ln:
                        return Math.Log(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Lg:
                        return Math.Log10(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Lb:
                        return Math.Log(N2.DataSample(rgData, cDisplay, idx, sTime), 2);

                    case TMathNodeOp.Sign:
                        return Math.Sign(N2.DataSample(rgData, cDisplay, idx, sTime));

                    // Math.Round with no mode rounds halves to the even neighbour, so 2.5 gives 2
                    // and 3.5 gives 4.
                    case TMathNodeOp.Round:
                        return Math.Round(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Floor:
                        return Math.Floor(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Ceil:
                        return Math.Ceiling(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Trunc:
                        return Math.Truncate(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Sin:
                        return Math.Sin(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Cos:
                        return Math.Cos(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Tan:
                        return Math.Tan(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Sinh:
                        return Math.Sinh(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Cosh:
                        return Math.Cosh(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Tanh:
                        return Math.Tanh(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Asin:
                        return Math.Asin(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Acos:
                        return Math.Acos(N2.DataSample(rgData, cDisplay, idx, sTime));

                    case TMathNodeOp.Atan:
                        return Math.Atan(N2.DataSample(rgData, cDisplay, idx, sTime));
                }
            }
            return 0;
        }

        /// <summary>
        /// Same recursion as DataSample but reads sample i from the channel buffers in rgc, with
        /// time from ct.
        /// </summary>
        public double Data(OOScopeRGChannel rgc, OOScopeChannelTime ct, int i) {
            if (op == TMathNodeOp.None) {
                if (!double.IsNaN(value))
                    return value;

                // x divides i by the first channel's Display count, e.g. i 250 with Display 500
                // gives 0.5; with no first channel it falls through to later tests.
                if (valCh == -2 && rgc != null && rgc.Count > 0 && rgc[0] != null)
                    return (1.0 * i / rgc[0].Display);

                if (valCh == -3)
                    return rnd.NextDouble();

                // Time of sample i as ct reports it; ct is used without a null test.
                if (valCh == -4)
                    return ct.TimeOf(i);

                // rgc[valCh][i] reads sample i of that channel; a missing or null channel reads as
                // 0.
                if (valCh >= 0 && rgc != null && valCh < rgc.Count && rgc[valCh] != null)
                    return rgc[valCh][i];

                return 0;
            }
            else if (N2 != null && (N1 != null || op < TMathNodeOp.Add || op > TMathNodeOp.Atan2)) {
                switch (op) {
                    case TMathNodeOp.Add:
                        return N1.Data(rgc, ct, i) + N2.Data(rgc, ct, i);

                    case TMathNodeOp.Sub:
                        return N1.Data(rgc, ct, i) - N2.Data(rgc, ct, i);

                    case TMathNodeOp.Mul:
                        return N1.Data(rgc, ct, i) * N2.Data(rgc, ct, i);

                    case TMathNodeOp.Div:
                        return N1.Data(rgc, ct, i) / N2.Data(rgc, ct, i);

                    case TMathNodeOp.Min:
                        return Math.Min(N1.Data(rgc, ct, i), N2.Data(rgc, ct, i));

                    case TMathNodeOp.Max:
                        return Math.Max(N1.Data(rgc, ct, i), N2.Data(rgc, ct, i));

                    case TMathNodeOp.Pow:
                        return Math.Pow(N1.Data(rgc, ct, i), N2.Data(rgc, ct, i));

                    case TMathNodeOp.Rem:
                        return Math.IEEERemainder(N1.Data(rgc, ct, i), N2.Data(rgc, ct, i));

                    case TMathNodeOp.Log:
                        return Math.Log(N1.Data(rgc, ct, i), N2.Data(rgc, ct, i));

                    case TMathNodeOp.Atan2:
                        return Math.Atan2(N1.Data(rgc, ct, i), N2.Data(rgc, ct, i));

                    case TMathNodeOp.Abs:
                        return Math.Abs(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Sqr:
                        return Math.Pow(N2.Data(rgc, ct, i), 2);

                    case TMathNodeOp.Sqrt:
                        return Math.Sqrt(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Ln:
                        return Math.Log(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Lg:
                        return Math.Log10(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Lb:
                        return Math.Log(N2.Data(rgc, ct, i), 2);

                    case TMathNodeOp.Sign:
                        return Math.Sign(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Round:
                        return Math.Round(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Floor:
                        return Math.Floor(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Ceil:
                        return Math.Ceiling(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Trunc:
                        return Math.Truncate(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Sin:
                        return Math.Sin(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Cos:
                        return Math.Cos(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Tan:
                        return Math.Tan(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Sinh:
                        return Math.Sinh(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Cosh:
                        return Math.Cosh(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Tanh:
                        return Math.Tanh(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Asin:
                        return Math.Asin(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Acos:
                        return Math.Acos(N2.Data(rgc, ct, i));

                    case TMathNodeOp.Atan:
                        return Math.Atan(N2.Data(rgc, ct, i));
                }
            }
            return 0;
        }

        /// <summary>
        /// Evaluates the tree over the per-channel minimum arrays (rgMin) at min/max index i; each
        /// channel leaf contributes its minimum and operators combine these values as they stand.
        /// </summary>
        public unsafe double Min(OOScopeRGChannel rgc, OOScopeChannelTime ct, int i) {
            if (op == TMathNodeOp.None) {
                if (!double.IsNaN(value))
                    return value;

                if (valCh == -2)
                    return 1.0 * i / rgc[0].DisplayMinMax;

                if (valCh == -3)
                    return rnd.NextDouble();

                // Scales i from the min/max index range to a display sample index before asking
                // for its time; i 10 with Display 1000 and DisplayMinMax 100 asks for sample 100.
                if (valCh == -4)
                    return ct.TimeOf(i * rgc[0].Display / rgc[0].DisplayMinMax);

                // A channel with no rgMin array reads as 0.
                if (valCh >= 0 && valCh < rgc.Count && rgc[valCh] != null && rgc[valCh].rgMin != null)
                    return rgc[valCh].rgMin[i];

                return 0;
            }
            else if (N2 != null && (N1 != null || op < TMathNodeOp.Add || op > TMathNodeOp.Atan2)) {
                switch (op) {
                    case TMathNodeOp.Add:
                        return N1.Min(rgc, ct, i) + N2.Min(rgc, ct, i);

                    case TMathNodeOp.Sub:
                        return N1.Min(rgc, ct, i) - N2.Min(rgc, ct, i);

                    case TMathNodeOp.Mul:
                        return N1.Min(rgc, ct, i) * N2.Min(rgc, ct, i);

                    case TMathNodeOp.Div:
                        return N1.Min(rgc, ct, i) / N2.Min(rgc, ct, i);

                    case TMathNodeOp.Min:
                        return Math.Min(N1.Min(rgc, ct, i), N2.Min(rgc, ct, i));

                    case TMathNodeOp.Max:
                        return Math.Max(N1.Min(rgc, ct, i), N2.Min(rgc, ct, i));

                    case TMathNodeOp.Pow:
                        return Math.Pow(N1.Min(rgc, ct, i), N2.Min(rgc, ct, i));

                    case TMathNodeOp.Rem:
                        return Math.IEEERemainder(N1.Min(rgc, ct, i), N2.Min(rgc, ct, i));

                    case TMathNodeOp.Log:
                        return Math.Log(N1.Min(rgc, ct, i), N2.Min(rgc, ct, i));

                    case TMathNodeOp.Atan2:
                        return Math.Atan2(N1.Min(rgc, ct, i), N2.Min(rgc, ct, i));

                    case TMathNodeOp.Abs:
                        return Math.Abs(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Sqr:
                        return Math.Pow(N2.Min(rgc, ct, i), 2);

                    case TMathNodeOp.Sqrt:
                        return Math.Sqrt(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Ln:
                        return Math.Log(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Lg:
                        return Math.Log10(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Lb:
                        return Math.Log(N2.Min(rgc, ct, i), 2);

                    case TMathNodeOp.Sign:
                        return Math.Sign(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Round:
                        return Math.Round(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Floor:
                        return Math.Floor(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Ceil:
                        return Math.Ceiling(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Trunc:
                        return Math.Truncate(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Sin:
                        return Math.Sin(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Cos:
                        return Math.Cos(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Tan:
                        return Math.Tan(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Sinh:
                        return Math.Sinh(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Cosh:
                        return Math.Cosh(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Tanh:
                        return Math.Tanh(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Asin:
                        return Math.Asin(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Acos:
                        return Math.Acos(N2.Min(rgc, ct, i));

                    case TMathNodeOp.Atan:
                        return Math.Atan(N2.Min(rgc, ct, i));
                }
            }
            return 0;
        }

        /// <summary>
        /// Mirror of Min that reads each channel's rgMax array; x and t are derived exactly as in
        /// Min.
        /// </summary>
        public unsafe double Max(OOScopeRGChannel rgc, OOScopeChannelTime ct, int i) {
            if (op == TMathNodeOp.None) {
                if (!double.IsNaN(value))
                    return value;

                if (valCh == -2)
                    return 1.0 * i / rgc[0].DisplayMinMax;

                if (valCh == -3)
                    return rnd.NextDouble();

                if (valCh == -4)
                    return ct.TimeOf(i * rgc[0].Display / rgc[0].DisplayMinMax);

                // A channel with no rgMax array reads as 0.
                if (valCh >= 0 && valCh < rgc.Count && rgc[valCh] != null && rgc[valCh].rgMax != null)
                    return rgc[valCh].rgMax[i];

                return 0;
            }
            else if (N2 != null && (N1 != null || op < TMathNodeOp.Add || op > TMathNodeOp.Atan2)) {
                switch (op) {
                    case TMathNodeOp.Add:
                        return N1.Max(rgc, ct, i) + N2.Max(rgc, ct, i);

                    case TMathNodeOp.Sub:
                        return N1.Max(rgc, ct, i) - N2.Max(rgc, ct, i);

                    case TMathNodeOp.Mul:
                        return N1.Max(rgc, ct, i) * N2.Max(rgc, ct, i);

                    case TMathNodeOp.Div:
                        return N1.Max(rgc, ct, i) / N2.Max(rgc, ct, i);

                    case TMathNodeOp.Min:
                        return Math.Min(N1.Max(rgc, ct, i), N2.Max(rgc, ct, i));

                    case TMathNodeOp.Max:
                        return Math.Max(N1.Max(rgc, ct, i), N2.Max(rgc, ct, i));

                    case TMathNodeOp.Pow:
                        return Math.Pow(N1.Max(rgc, ct, i), N2.Max(rgc, ct, i));

                    case TMathNodeOp.Rem:
                        return Math.IEEERemainder(N1.Max(rgc, ct, i), N2.Max(rgc, ct, i));

                    case TMathNodeOp.Log:
                        return Math.Log(N1.Max(rgc, ct, i), N2.Max(rgc, ct, i));

                    case TMathNodeOp.Atan2:
                        return Math.Atan2(N1.Max(rgc, ct, i), N2.Max(rgc, ct, i));

                    case TMathNodeOp.Abs:
                        return Math.Abs(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Sqr:
                        return Math.Pow(N2.Max(rgc, ct, i), 2);

                    case TMathNodeOp.Sqrt:
                        return Math.Sqrt(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Ln:
                        return Math.Log(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Lg:
                        return Math.Log10(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Lb:
                        return Math.Log(N2.Max(rgc, ct, i), 2);

                    case TMathNodeOp.Sign:
                        return Math.Sign(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Round:
                        return Math.Round(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Floor:
                        return Math.Floor(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Ceil:
                        return Math.Ceiling(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Trunc:
                        return Math.Truncate(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Sin:
                        return Math.Sin(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Cos:
                        return Math.Cos(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Tan:
                        return Math.Tan(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Sinh:
                        return Math.Sinh(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Cosh:
                        return Math.Cosh(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Tanh:
                        return Math.Tanh(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Asin:
                        return Math.Asin(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Acos:
                        return Math.Acos(N2.Max(rgc, ct, i));

                    case TMathNodeOp.Atan:
                        return Math.Atan(N2.Max(rgc, ct, i));
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds the formula text from the tree, expecting N2 on every operator and N1 on binary
        /// ones, as Join builds them. For example, Decode of "(C1+C2)*2" gives an Add node at level
        /// 1 under a Mul at level 0, so the Add prints as "( C1 + C2 ) " and the whole as "( C1 +
        /// C2 ) * 2".
        /// </summary>
        public string Text {
            get {
                string sz = null;

                if (op == TMathNodeOp.None) {
                    // Constants print by name only on an exact match, so a typed 3.14159 prints as
                    // a number, not PI.
                    if (!double.IsNaN(value))
                        return value == Math.PI ? "PI " : value == Math.E ? "E " : value == Ln2 ? "Ln2" : value == Ln10 ? "Ln10" : value == Phi ? "Phi" : value.ToString(Utils.NumberFormat);

                    // Channel codes 0..3 print as C1..C4.
                    return valCh == -2 ? "x" : valCh == -3 ? "Rand" : valCh == -4 ? "t" : "C" + (valCh + 1) + " ";
                }
                else {
                    sz = "";
                    // Functions print their name first; binary functions also open the bracket
                    // that encloses both operands.
                    if (op >= TMathNodeOp.Min) {
                        sz += opsz[(int)(op)] + " ";
                        if (op < TMathNodeOp.Abs)
                            sz += "( ";
                    }

                    // Binary operators and binary functions print N1 first; unary functions print
                    // only N2.
                    if (op < TMathNodeOp.Abs) {
                        // A child at another level was bracketed when typed, so it is bracketed
                        // again here.
                        if (N1.Level != this.Level)
                            sz += "( ";
                        sz += N1.Text;
                        if (N1.Level != this.Level)
                            sz += ") ";
                        // Function operands are separated by the culture's list separator, and
                        // infix operators print their symbol between operands. With ';' as
                        // separator, Max(C1;2) prints as "Max ( C1 ;2) ".
                        if (op >= TMathNodeOp.Min)
                            sz += Utils.NumberFormat.TextInfo.ListSeparator;
                        else
                            sz += opsz[(int)(op)] + " ";
                    }
                    // N2 is printed for every operator, bracketed under the same level rule as N1.
                    if (this.N2.Level != this.Level)
                        sz += "( ";
                    sz += this.N2.Text;
                    if (this.N2.Level != this.Level)
                        sz += ") ";
                    // Closes the bracket opened after a binary function's name.
                    if (op >= TMathNodeOp.Min && op < TMathNodeOp.Abs)
                        sz += ") ";
                }
                return sz;
            }
        }

        /// <summary>
        /// Parses a formula as Text writes it, or as typed: + - * / with the usual precedence,
        /// brackets, unary minus, numbers in Utils.NumberFormat, the names C1..C4 (channels), x
        /// (position), t (time), Rand, PI, E, Ln2, Ln10, Phi, the binary functions Min, Max, Pow,
        /// Rem, Log and Atan2 written "Max ( a ; b )" (the list separator, ';' or ',' between the
        /// operands), and the unary functions Abs .. Atan written before their operand. Level is
        /// the bracket depth, so Text writes the brackets back where they were. Returns the root
        /// node, or for a formula that cannot be read a string that says why; it never throws.
        /// </summary>
        public static object Decode(string sz) {
            // Blank input is rejected before parsing, so the reader never starts on an empty
            // formula.
            if (sz == null || sz.Trim().Length == 0)
                return "The formula is empty.";
            MathReader rd = new MathReader(sz);
            // Parsing starts at level 0; a null result means a Fail call has already stored the
            // reason in szError.
            OOScopeMathNode n = rd.Sum(0);
            if (n == null)
                return rd.szError;
            // A formula that parses but leaves text behind is rejected, e.g. "2e" reads the number
            // 2 and then reports the unexpected 'e' at position 2.
            rd.Skip();
            if (rd.i < sz.Length)
                return "Unexpected '" + sz.Substring(rd.i) + "' at position " + (rd.i + 1) + ".";
            return n;
        }

        /// <summary>
        /// Recursive descent parser over one string; every method advances the shared cursor i, and
        /// a method that fails returns null, which each caller passes up unchanged.
        /// </summary>
        private class MathReader {
            public string sz;
            /// <summary>
            /// Cursor into sz; after a successful parse Decode compares it with the length to find
            /// trailing text.
            /// </summary>
            public int i;
            /// <summary>
            /// The first error reported; stays null while parsing succeeds.
            /// </summary>
            public string szError;
            private System.Globalization.CultureInfo ci;

            /// <summary>
            /// Numbers and separators are read in Utils.NumberFormat, falling back to the invariant
            /// culture when that is null.
            /// </summary>
            public MathReader(string sz) {
                this.sz = sz;
                this.i = 0;
                this.ci = Utils.NumberFormat;
                if (this.ci == null)
                    this.ci = System.Globalization.CultureInfo.InvariantCulture;
            }

            /// <summary>
            /// Whitespace is allowed between all tokens because Take and Primary call this before
            /// looking at a character.
            /// </summary>
            public void Skip() {
                while (i < sz.Length && char.IsWhiteSpace(sz[i]))
                    i++;
            }

            /// <summary>
            /// Consumes c only when it is the next non-blank character; otherwise leaves the cursor
            /// after the skipped whitespace and returns false.
            /// </summary>
            private bool Take(char c) {
                Skip();
                if (i < sz.Length && sz[i] == c) {
                    i++;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Keeps only the first message, so the innermost reason reaches Decode even if outer
            /// callers fail too.
            /// </summary>
            private OOScopeMathNode Fail(string szWhy) {
                if (szError == null)
                    szError = szWhy;
                return null;
            }

            /// <summary>
            /// Creates an operator node at the given level and points both children's NP at it; a
            /// null child is stored as is so callers can detect the failed operand.
            /// </summary>
            private static OOScopeMathNode Join(TMathNodeOp op, OOScopeMathNode n1, OOScopeMathNode n2, int level) {
                OOScopeMathNode n = new OOScopeMathNode(level);
                n.op = op;
                n.N1 = n1;
                n.N2 = n2;
                if (n1 != null)
                    n1.NP = n;
                if (n2 != null)
                    n2.NP = n;
                return n;
            }

            // sum := product { ('+' | '-') product }
            public OOScopeMathNode Sum(int level) {
                // Left-associative: "a-b-c" builds Sub(Sub(a, b), c).
                OOScopeMathNode n = Product(level);
                while (n != null) {
                    if (Take('+'))
                        n = Join(TMathNodeOp.Add, n, Product(level), level);
                    else if (Take('-'))
                        n = Join(TMathNodeOp.Sub, n, Product(level), level);
                    else
                        break;
                    // A failed right operand leaves N2 null; the error is already recorded, so the
                    // partial node is dropped.
                    if (n.N2 == null)
                        return null;
                }
                return n;
            }

            // product := unary { ('*' | '/') unary }
            private OOScopeMathNode Product(int level) {
                // Binds tighter than Sum because Sum asks Product for each operand, so "1+2*3"
                // groups as 1 + (2 * 3).
                OOScopeMathNode n = Unary(level);
                while (n != null) {
                    if (Take('*'))
                        n = Join(TMathNodeOp.Mul, n, Unary(level), level);
                    else if (Take('/'))
                        n = Join(TMathNodeOp.Div, n, Unary(level), level);
                    else
                        break;
                    if (n.N2 == null)
                        return null;
                }
                return n;
            }

            // unary := '-' unary | '+' unary | primary; a negated constant stays a constant, any
            // other negation is written as ( 0 - a ) one level deeper.
            private OOScopeMathNode Unary(int level) {
                // The operand is parsed one level deeper so the generated ( 0 - a ) prints with
                // brackets; "--2" parses 2 two levels down, folds it to -2 and then back to 2 at
                // the caller's level.
                if (Take('-')) {
                    OOScopeMathNode a = Unary(level + 1);
                    if (a == null)
                        return null;
                    // Folding a constant moves it back to the caller's level, so "-2" prints as a
                    // plain number, not in brackets.
                    if (a.op == TMathNodeOp.None && !double.IsNaN(a.value)) {
                        a.value = -a.value;
                        a.Level = level;
                        return a;
                    }
                    // The zero and the Sub node share a's level, so Text adds no brackets inside
                    // the ( 0 - a ).
                    OOScopeMathNode zero = new OOScopeMathNode(level + 1);
                    zero.value = 0;
                    return Join(TMathNodeOp.Sub, zero, a, level + 1);
                }
                // A leading '+' is dropped and changes nothing.
                if (Take('+'))
                    return Unary(level);
                return Primary(level);
            }

            /// <summary>
            /// Reads one value: a bracketed sum, a number, or a name; any other character is an
            /// error.
            /// </summary>
            private OOScopeMathNode Primary(int level) {
                Skip();
                if (i >= sz.Length)
                    return Fail("The formula ends where a value is expected.");
                char c = sz[i];
                // The inner sum is parsed one level deeper, which is what makes Text bracket it
                // again.
                if (c == '(') {
                    i++;
                    // An error inside the brackets is returned without adding the missing-')'
                    // message.
                    OOScopeMathNode n = Sum(level + 1);
                    if (n == null)
                        return null;
                    if (!Take(')'))
                        return Fail("A ')' is missing at position " + (i + 1) + ".");
                    return n;
                }
                // A number may start with a digit, with '.', or with the culture's decimal
                // separator, e.g. ",5" where ',' is that separator.
                if (char.IsDigit(c) || c == '.' || sz.Substring(i).StartsWith(ci.NumberFormat.NumberDecimalSeparator))
                    return Number(level);
                if (char.IsLetter(c) || c == '_')
                    return Name(level);
                return Fail("Unexpected '" + c + "' at position " + (i + 1) + ".");
            }

            /// <summary>
            /// Scans the longest run that looks like a number, then parses it in the reader's
            /// culture and, if that fails, in the invariant culture.
            /// </summary>
            private OOScopeMathNode Number(int level) {
                string szDec = ci.NumberFormat.NumberDecimalSeparator;
                int iFirst = i;
                while (i < sz.Length && char.IsDigit(sz[i]))
                    i++;
                // The culture's decimal separator is tried first; a '.' is also accepted when the
                // culture uses another separator.
                if (string.Compare(sz, i, szDec, 0, szDec.Length) == 0 && i + szDec.Length <= sz.Length) {
                    i += szDec.Length;
                    while (i < sz.Length && char.IsDigit(sz[i]))
                        i++;
                }
                else if (i < sz.Length && sz[i] == '.' && szDec != ".") {
                    i++;
                    while (i < sz.Length && char.IsDigit(sz[i]))
                        i++;
                }
                // An exponent is taken only when digits follow the 'e' and an optional sign;
                // otherwise the 'e' is left for the caller.
                if (i < sz.Length && (sz[i] == 'e' || sz[i] == 'E')) {
                    int iE = i + 1;
                    if (iE < sz.Length && (sz[iE] == '+' || sz[iE] == '-'))
                        iE++;
                    if (iE < sz.Length && char.IsDigit(sz[iE])) {
                        i = iE;
                        while (i < sz.Length && char.IsDigit(sz[i]))
                            i++;
                    }
                }
                string szNum = sz.Substring(iFirst, i - iFirst);
                double d;
                // A lone separator such as "." scans but parses in neither culture and fails here.
                if (!double.TryParse(szNum, System.Globalization.NumberStyles.Float, ci, out d)
                    && !double.TryParse(szNum, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                    return Fail("'" + szNum + "' is not a number.");
                OOScopeMathNode n = new OOScopeMathNode(level);
                n.value = d;
                return n;
            }

            /// <summary>
            /// Reads a word of letters, digits and underscores and resolves it in order: channel,
            /// special input, constant, then function.
            /// </summary>
            private OOScopeMathNode Name(int level) {
                int iFirst = i;
                while (i < sz.Length && (char.IsLetterOrDigit(sz[i]) || sz[i] == '_'))
                    i++;
                string szName = sz.Substring(iFirst, i - iFirst);
                OOScopeMathNode n = new OOScopeMathNode(level);

                // "C" or "c" followed only by digits is a channel; words like "Cos" fail the
                // integer parse and fall through to the later tests.
                if (szName.Length >= 2 && (szName[0] == 'C' || szName[0] == 'c')) {
                    int iCh;
                    if (int.TryParse(szName.Substring(1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out iCh)) {
                        // Only channels 1 to 4 exist, e.g. "C5" is an error, and "C1" is stored as
                        // index 0.
                        if (iCh < 1 || iCh > 4)
                            return Fail("There is no channel " + szName + ".");
                        n.valCh = iCh - 1;
                        return n;
                    }
                }
                // Names are compared with OOBat.SzEq against the spellings Text prints.
                if (OOBat.SzEq(szName, "x")) { n.valCh = -2; return n; }
                if (OOBat.SzEq(szName, "Rand")) { n.valCh = -3; return n; }
                if (OOBat.SzEq(szName, "t")) { n.valCh = -4; return n; }
                if (OOBat.SzEq(szName, "PI")) { n.value = Math.PI; return n; }
                if (OOBat.SzEq(szName, "E")) { n.value = Math.E; return n; }
                if (OOBat.SzEq(szName, "Ln2")) { n.value = Ln2; return n; }
                if (OOBat.SzEq(szName, "Ln10")) { n.value = Ln10; return n; }
                if (OOBat.SzEq(szName, "Phi")) { n.value = Phi; return n; }

                // Only function names are searched, starting at the Min entry, since operator
                // symbols are not letters and never reach Name.
                for (int iOp = (int)TMathNodeOp.Min; iOp < opsz.Length; iOp++) {
                    if (!OOBat.SzEq(szName, opsz[iOp]))
                        continue;
                    TMathNodeOp op = (TMathNodeOp)iOp;
                    // Binary functions are the ops before Abs; from Abs on they take one operand.
                    if (op < TMathNodeOp.Abs) {
                        // Binary function: both operands inside one pair of brackets, at the
                        // function's own level, as Text writes them.
                        if (!Take('('))
                            return Fail("A '(' is expected after " + szName + ".");
                        // Operands are parsed at the function's own level, so Text puts no extra
                        // brackets around them inside the function's bracket.
                        OOScopeMathNode a = Sum(level);
                        if (a == null)
                            return null;
                        if (!TakeSeparator())
                            return Fail(szName + " takes two values separated by '" + ci.TextInfo.ListSeparator + "'.");
                        OOScopeMathNode b = Sum(level);
                        if (b == null)
                            return null;
                        if (!Take(')'))
                            return Fail("A ')' is missing after the values of " + szName + ".");
                        return Join(op, a, b, level);
                    }
                    // Unary function: applies to the value that follows it.
                    OOScopeMathNode arg = Unary(level);
                    // The operand is a single unary term, so "Sin C1 * 2" is (Sin C1) * 2, while
                    // "Sin (C1*2)" applies Sin to the whole product.
                    if (arg == null)
                        return null;
                    return Join(op, null, arg, level);
                }
                // The position is that of the word's first character, counted from 1.
                return Fail("Unknown name '" + szName + "' at position " + (iFirst + 1) + ".");
            }

            /// <summary>
            /// Accepts the culture's list separator, or ';' or ',' as fallbacks, so formulas typed
            /// under either convention parse.
            /// </summary>
            private bool TakeSeparator() {
                Skip();
                string szSep = ci.TextInfo.ListSeparator;
                if (!string.IsNullOrEmpty(szSep) && string.Compare(sz, i, szSep, 0, szSep.Length) == 0) {
                    i += szSep.Length;
                    return true;
                }
                return Take(';') || Take(',');
            }
        }

        /// <summary>
        /// Puts n between t and t's parent: t becomes n's N1 and n takes t's place as N1 or N2 of
        /// that parent. n's N2 is left unchanged.
        /// </summary>
        private static void Insert(OOScopeMathNode t, OOScopeMathNode n) {
            n.N1 = t;
            n.NP = t.NP;
            if (t.NP != null) {
                if (t.NP.N1 == t)
                    t.NP.N1 = n;
                else if (t.NP.N2 == t)
                    t.NP.N2 = n;
            }
            t.NP = n;
        }
    }
}
