/*
 * Holds one node of a parsed math expression tree and can evaluate it, print it and build it from
 * text. Decode runs a recursive descent parser (DecodeSum, DecodeProduct, DecodeUnary, DecodeAtom)
 * that shares one position index and links nodes through NP, N1 and N2. The Data indexer then
 * walks the tree for a given X, and Text walks it to rebuild the expression. Leaves carry a
 * constant in value or a source in valCh, and operator nodes carry op. Level rises by one for each
 * pair of parentheses and tells Text where to put them back.
 */
using System;

namespace Instrumentation
{
	public class OOAwgMathNode
	{
		/// <summary>
		/// Display names indexed by (int)op, so their order must match TMathNodeOp, because the
		/// parser casts the index of a matched name back to the operator. Operators before Min are
		/// treated as infix, Min through Atan2 as two-argument functions, and the rest as
		/// one-argument functions.
		/// </summary>
		public static string[] opsz = new string[] {
			" ", "+", "-", "*", "/", "Min", "Max", "Pow", "Rem", "Log", "Atan2",
			"Abs", "Sqr", "Sqrt", "Ln", "Lg", "Lb", "Sign", "Round", "Floor", "Ceil", "Trunc",
			"Sin", "Cos", "Tan", "Sinh", "Cosh", "Tanh", "Asin", "Acos", "Atan"};

		public TMathNodeOp op;			// mathematical operator

		public OOAwgMathNode NP;		// parent node
		/// <summary>
		/// Infix and two-argument nodes use both operands; one-argument functions read only N2, so
		/// N1 stays null for them.
		/// </summary>
		public OOAwgMathNode N1;		// first operand node
		public OOAwgMathNode N2;		// second operand node

		/// <summary>
		/// Named constants that the parser accepts and that Text prints back by name when a leaf
		/// equals one of them exactly.
		/// </summary>
		static public double Ln2 = Math.Log(2);
		static public double Ln10 = Math.Log(10);
		static public double Phi = (1 + Math.Sqrt(5)) / 2;

		/// <summary>
		/// Parenthesis depth at which the node was parsed; a child on a different level than its
		/// parent is wrapped in parentheses by Text.
		/// </summary>
		public int Level;		// node level
		
		public double value;	// Value if there is no node
		public int valCh;		// channel reference if there is no node, -1=None, -2=Time, -3=Random, 0..=Channel

		public OOAwgMathNode(int level)
		{
			Level = level;
			// NaN means no constant, so the indexer and Text fall through to valCh; -1 there
			// evaluates to 0 and prints as Error.
			value = double.NaN;
			valCh = -1;
		}

		[System.Runtime.CompilerServices.IndexerName("Data")]
		public double this[double i]
		{
			// returns the result of the evaluated expression
			// i = X value
			get
			{
				// On a leaf a constant wins over valCh. Example: for 2*X+1 at i = 3 the Mul node
				// gives 2*3 = 6 and the Add node gives 6+1 = 7.
				if (op == TMathNodeOp.None)
				{
					if (!double.IsNaN(value))
						return value;
					else if (valCh == -2)
						return i;
					else if (valCh == -3)
						return rnd.NextDouble();
					else
						return 0;
				}
				else if (op == TMathNodeOp.Add)
				{	// +
					return N1[i] + N2[i];
				}
				else if (op == TMathNodeOp.Sub)
				{	// -
					return N1[i] - N2[i];
				}
				else if (op == TMathNodeOp.Mul)
				{	// * 
					return N1[i] * N2[i];
				}
				else if (op == TMathNodeOp.Div)
				{	// /
					return N1[i] / N2[i];
				}
				else  if (op == TMathNodeOp.Min)
				{	// Min
					return Math.Min(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Max)
				{	// Max
					return Math.Max(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Pow)
				{	// Pow
					return Math.Pow(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Rem)
				{	// Rem
					// IEEERemainder rounds the quotient to the nearest integer, so Rem(5, 3) is 5
					// - 2*3 = -1, not 2.
					return Math.IEEERemainder(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Log)
				{	// Log
					// Log(a, b) is the logarithm of a to base b: Log(8, 2) = 3.
					return Math.Log(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Atan2)
				{	// Atan2
					return Math.Atan2(N1[i], N2[i]);
				}
				else if (op == TMathNodeOp.Abs)
				{	// Abs
					// From here on each function takes one operand, held in N2.
					return Math.Abs(N2[i]);
				}
				else if (op == TMathNodeOp.Sqr)
				{	// Sqr
					return Math.Pow(N2[i], 2);
				}
				else if (op == TMathNodeOp.Sqrt)
				{	// Sqrt
					return Math.Sqrt(N2[i]);
				}
				else if (op == TMathNodeOp.Ln)
				{	// Ln
					return Math.Log(N2[i]);
				}
				else if (op == TMathNodeOp.Lg)
				{	// Lg
					return Math.Log10(N2[i]);
				}
				else if (op == TMathNodeOp.Lb)
				{	// Lb
					return Math.Log(N2[i], 2);
				}
				else if (op == TMathNodeOp.Sign)
				{	// Sign
					return Math.Sign(N2[i]);
				}
				else if (op == TMathNodeOp.Round)
				{	// Round
					return Math.Round(N2[i]);
				}
				else if (op == TMathNodeOp.Floor)
				{	// Floor
					return Math.Floor(N2[i]);
				}
				else if (op == TMathNodeOp.Ceil)
				{	// Ceil
					return Math.Ceiling(N2[i]);
				}
				else if (op == TMathNodeOp.Trunc)
				{	// Trunc
					return Math.Truncate(N2[i]);
				}
				else if (op == TMathNodeOp.Sin)
				{	// Sin
					return Math.Sin(N2[i]);
				}
				else if (op == TMathNodeOp.Cos)
				{	// Cos
					return Math.Cos(N2[i]);
				}
				else if (op == TMathNodeOp.Tan)
				{	// Tan
					return Math.Tan(N2[i]);
				}
				else if (op == TMathNodeOp.Sinh)
				{	// Sinh
					return Math.Sinh(N2[i]);
				}
				else if (op == TMathNodeOp.Cosh)
				{	// Cosh
					return Math.Cosh(N2[i]);
				}
				else if (op == TMathNodeOp.Tanh)
				{	// Tanh
					return Math.Tanh(N2[i]);
				}
				else if (op == TMathNodeOp.Asin)
				{	// Asin
					return Math.Asin(N2[i]);
				}
				else if (op == TMathNodeOp.Acos)
				{	// Acos
					return Math.Acos(N2[i]);
				}
				else if (op == TMathNodeOp.Atan)
				{	// Atan
					return Math.Atan(N2[i]);
				}
				else
				{
					// An op with no case here evaluates to 0.
					return 0;
				}
			}
		}

		// static function to insert a new node before an existing node (branch operation)
		static void Insert(OOAwgMathNode t, OOAwgMathNode n)
		{
			// n takes t's place under t's parent and holds t as its first operand; n.N2 is not
			// touched here.
			n.N1 = t;
			n.NP = t.NP;
			if (t.NP != null)
			{
				// Only the parent link that pointed at t is redirected to n.
				if (t.NP.N1 == t)
					t.NP.N1 = n;
				else if (t.NP.N2 == t)
					t.NP.N2 = n;
			}
			t.NP = n;
		}

		// textual output of the equation
		public string Text
		{
			get
			{
				string s = null;
				if (op == TMathNodeOp.None)
				{
					if (!double.IsNaN(value))
					{	// constant value or pi/e
						// Only exact equality maps back to a name, so a leaf folded to -PI prints
						// as a plain number.
						if (value == Math.PI)
							return "PI ";
						else if (value == Math.E)
							return "E ";
						else if (value == Ln2)
							return "Ln2";
						else if (value == Ln10)
							return "Ln10";
						else if (value == Phi)
							return "Phi";
						else
							return value.ToString(Utils.NumberFormat);
					}
					else if (valCh == -2)
						return "X";	// time X reference
					else if (valCh == -3)
						return "Rand";	// random
					else
						return "Error";
				}
				else
				{	// op node
					s = "";
					// Function ops print their name first, and two-argument ones also open a
					// parenthesis that the last step closes. Example: Min of 1 and X prints as
					// 'Min ( 1,X) ' when the list separator is ','.
					if (op >= TMathNodeOp.Min)
					{
						s += opsz[(int)op] + " ";
						if (op <= TMathNodeOp.Atan2)
							s += "( ";
					}
					if (op <= TMathNodeOp.Atan2)
					{
						// An operand on another Level came from parentheses in the source, so they
						// are written back. Example: (1+2)*X prints as '( 1+ 2) * X'.
						if (N1.Level != Level)
						{	
							s += "( ";
						}
						s += N1.Text;
						if (N1.Level != Level)
						{
							s += ") ";
						}
						if (op >= TMathNodeOp.Min)
							s += Utils.NumberFormat.TextInfo.ListSeparator;
						else
						{
							s += opsz[(int)op] + " ";
						}
					}
					// One-argument functions come straight here, so Sin(X) prints as 'Sin ( X) '
					// because its operand sits one level deeper.
					if (N2.Level != Level)
					{	
						s += "( ";
					}
					s += N2.Text;
					if (N2.Level != Level)
					{
						s += ") ";
					}
					if (op >= TMathNodeOp.Min && op <= TMathNodeOp.Atan2)
						s += ") ";
				}
				return s;
			}
		}

		/// <summary>
		/// Shared by all nodes and used by the Rand leaf.
		/// </summary>
		static public Random rnd = new Random();

		/// <summary>
		/// Parses the text that Text writes back into a tree. Each pair of parentheses raises the
		/// Level of what it holds, so Text puts the parentheses back. Two-argument functions take
		/// "( a" + list separator + "b )" and keep their arguments on their own level; the other
		/// functions take one operand. Numbers use Utils.NumberFormat. Returns the root node, or
		/// the error text when the expression is not valid.
		/// </summary>
		public static object Decode(string sz)
		{
			// i is the cursor that all Decode methods share through ref; each one advances it past
			// what it consumed.
			int i = 0;
			if (sz == null || sz.Trim().Length == 0)
				return "The expression is empty.";
			try
			{
				// Parsing starts on level 0 and stops at the first character no rule can take.
				// Anything left after spaces is an error, so '1 2' fails at the 2.
				OOAwgMathNode n = DecodeSum(sz, ref i, 0);
				SkipSpace(sz, ref i);
				if (i < sz.Length)
					throw new FormatException("Unexpected '" + sz[i] + "' at position " + (i + 1) + ".");
				return n;
			}
			catch (FormatException e)
			{
				// Only a FormatException becomes a message; any other exception propagates.
				return e.Message;
			}
		}

		static void SkipSpace(string sz, ref int i)
		{
			while (i < sz.Length && char.IsWhiteSpace(sz[i]))
				i++;
		}

		/// <summary>
		/// Builds an operator node on the given level and sets the children's parent links; n1 may
		/// be null, n2 may not.
		/// </summary>
		static OOAwgMathNode Join(TMathNodeOp op, OOAwgMathNode n1, OOAwgMathNode n2, int level)
		{
			OOAwgMathNode n = new OOAwgMathNode(level);
			n.op = op;
			n.N1 = n1;
			n.N2 = n2;
			if (n1 != null)
				n1.NP = n;
			n2.NP = n;
			return n;
		}

		// sum := product { (+|-) product }
		static OOAwgMathNode DecodeSum(string sz, ref int i, int level)
		{
			// The loop builds a left-leaning tree, so 5-2-1 becomes (5-2)-1 = 2.
			OOAwgMathNode n = DecodeProduct(sz, ref i, level);
			while (true)
			{
				SkipSpace(sz, ref i);
				if (i >= sz.Length || (sz[i] != '+' && sz[i] != '-'))
					return n;
				TMathNodeOp op = sz[i] == '+' ? TMathNodeOp.Add : TMathNodeOp.Sub;
				i++;
				n = Join(op, n, DecodeProduct(sz, ref i, level), level);
			}
		}

		// product := unary { (*|/) unary }
		static OOAwgMathNode DecodeProduct(string sz, ref int i, int level)
		{
			// Each product is parsed whole before the sum looks for the next sign, so * and / bind
			// tighter than + and -.
			OOAwgMathNode n = DecodeUnary(sz, ref i, level);
			while (true)
			{
				SkipSpace(sz, ref i);
				if (i >= sz.Length || (sz[i] != '*' && sz[i] != '/'))
					return n;
				TMathNodeOp op = sz[i] == '*' ? TMathNodeOp.Mul : TMathNodeOp.Div;
				i++;
				n = Join(op, n, DecodeUnary(sz, ref i, level), level);
			}
		}

		// unary := [+|-] unary | atom ; a minus before a constant negates it, otherwise it is 0 - x
		static OOAwgMathNode DecodeUnary(string sz, ref int i, int level)
		{
			SkipSpace(sz, ref i);
			if (i < sz.Length && sz[i] == '+')
			{
				i++;
				return DecodeUnary(sz, ref i, level);
			}
			if (i < sz.Length && sz[i] == '-')
			{
				i++;
				OOAwgMathNode n = DecodeUnary(sz, ref i, level);
				// A constant on the same level is negated in place, so -2 becomes one leaf holding
				// -2. -(2) has Level+1 and -X has no constant, so those become 0 - x, which keeps
				// the parentheses for Text.
				if (n.op == TMathNodeOp.None && !double.IsNaN(n.value) && n.Level == level)
				{
					n.value = -n.value;
					return n;
				}
				OOAwgMathNode zero = new OOAwgMathNode(level);
				zero.value = 0;
				return Join(TMathNodeOp.Sub, zero, n, level);
			}
			return DecodeAtom(sz, ref i, level);
		}

		// atom := ( sum ) | number | constant | X | Rand | function
		static OOAwgMathNode DecodeAtom(string sz, ref int i, int level)
		{
			SkipSpace(sz, ref i);
			if (i >= sz.Length)
				throw new FormatException("An operand is missing at the end.");
			char c = sz[i];
			// A parenthesis parses a whole sum one level deeper and then requires the closing one.
			if (c == '(')
			{
				i++;
				OOAwgMathNode n = DecodeSum(sz, ref i, level + 1);
				Expect(sz, ref i, ")");
				return n;
			}
			string szDec = Utils.NumberFormat.NumberFormat.NumberDecimalSeparator;
			// The scan accepts digits and any number of decimal separators, and TryParse then
			// rejects a run such as 1.2.3 when '.' is the separator.
			if (char.IsDigit(c) || sz.Substring(i).StartsWith(szDec))
			{
				int start = i;
				while (i < sz.Length && (char.IsDigit(sz[i]) || sz.Substring(i).StartsWith(szDec)))
					i += char.IsDigit(sz[i]) ? 1 : szDec.Length;
				// exponent: e, an optional sign and digits
				if (i < sz.Length && (sz[i] == 'e' || sz[i] == 'E'))
				{
					int j = i + 1;
					if (j < sz.Length && (sz[j] == '+' || sz[j] == '-'))
						j++;
					// An e not followed by digits is left in place, so 2E ends the number at 2 and
					// the E then fails as unexpected.
					if (j < sz.Length && char.IsDigit(sz[j]))
					{
						i = j;
						while (i < sz.Length && char.IsDigit(sz[i]))
							i++;
					}
				}
				double d;
				if (!double.TryParse(sz.Substring(start, i - start), System.Globalization.NumberStyles.Float, Utils.NumberFormat, out d))
					throw new FormatException("'" + sz.Substring(start, i - start) + "' is not a number.");
				OOAwgMathNode n = new OOAwgMathNode(level);
				n.value = d;
				return n;
			}
			if (char.IsLetter(c))
			{
				int start = i;
				// A name is a letter followed by letters or digits, so Ln10 is read as one name.
				while (i < sz.Length && char.IsLetterOrDigit(sz[i]))
					i++;
				string szName = sz.Substring(start, i - start);
				OOAwgMathNode n = new OOAwgMathNode(level);
				// Only names from Min on are tried, and case is ignored.
				for (int op = (int)TMathNodeOp.Min; op < opsz.Length; op++)
				{
					if (!string.Equals(szName, opsz[op], StringComparison.OrdinalIgnoreCase))
						continue;
					n.op = (TMathNodeOp)op;
					if (n.op <= TMathNodeOp.Atan2)
					{
						Expect(sz, ref i, "(");
						// Both arguments stay on the caller's level because Text writes the
						// function's parentheses itself.
						n.N1 = DecodeSum(sz, ref i, level);
						SkipSpace(sz, ref i);
						string szSep = Utils.NumberFormat.TextInfo.ListSeparator;
						// The list separator of Utils.NumberFormat is tried first, then ',' or
						// ';', so Min(1;2) is accepted whatever the format.
						if (sz.Substring(i).StartsWith(szSep))
							i += szSep.Length;
						else if (i < sz.Length && (sz[i] == ',' || sz[i] == ';'))
							i++;
						else
							throw new FormatException(opsz[op] + " needs two operands separated by '" + szSep + "'.");
						n.N2 = DecodeSum(sz, ref i, level);
						Expect(sz, ref i, ")");
						n.N1.NP = n;
					}
					else
					{
						// A one-argument function takes only the next unary operand, so Sin X*2
						// reads as (Sin X)*2, and Sin(X*2) needs the parentheses.
						n.N2 = DecodeUnary(sz, ref i, level);
					}
					n.N2.NP = n;
					return n;
				}
				if (string.Equals(szName, "X", StringComparison.OrdinalIgnoreCase))
					n.valCh = -2;
				else if (string.Equals(szName, "Rand", StringComparison.OrdinalIgnoreCase))
					n.valCh = -3;
				else if (string.Equals(szName, "PI", StringComparison.OrdinalIgnoreCase))
					n.value = Math.PI;
				else if (string.Equals(szName, "E", StringComparison.OrdinalIgnoreCase))
					n.value = Math.E;
				else if (string.Equals(szName, "Ln2", StringComparison.OrdinalIgnoreCase))
					n.value = Ln2;
				else if (string.Equals(szName, "Ln10", StringComparison.OrdinalIgnoreCase))
					n.value = Ln10;
				else if (string.Equals(szName, "Phi", StringComparison.OrdinalIgnoreCase))
					n.value = Phi;
				else
					throw new FormatException("'" + szName + "' is not known.");
				return n;
			}
			throw new FormatException("Unexpected '" + c + "' at position " + (i + 1) + ".");
		}

		static void Expect(string sz, ref int i, string szWhat)
		{
			SkipSpace(sz, ref i);
			// At the end of the text the substring is empty, so a missing token throws here too.
			if (!sz.Substring(i).StartsWith(szWhat))
				throw new FormatException("'" + szWhat + "' expected at position " + (i + 1) + ".");
			i += szWhat.Length;
		}
	}
}
