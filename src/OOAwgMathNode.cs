using System;

namespace Instrumentation
{
	public class OOAwgMathNode
	{
		/// <summary>
		/// Indexed by (int)op in Text, so this order must match TMathNodeOp. Slot 0 belongs to
		/// None.
		/// </summary>
		public static string[] opsz = new string[] {
			" ", "+", "-", "*", "/", "Min", "Max", "Pow", "Rem", "Log", "Atan2",
			"Abs", "Sqr", "Sqrt", "Ln", "Lg", "Lb", "Sign", "Round", "Floor", "Ceil", "Trunc",
			"Sin", "Cos", "Tan", "Sinh", "Cosh", "Tanh", "Asin", "Acos", "Atan"};

		public TMathNodeOp op;			// mathematical operator

		public OOAwgMathNode NP;		// parent node
		public OOAwgMathNode N1;		// first operand node
		public OOAwgMathNode N2;		// second operand node

		static public double Ln2 = Math.Log(2);
		static public double Ln10 = Math.Log(10);
		static public double Phi = (1 + Math.Sqrt(5)) / 2;

		public int Level;		// node level
		
		public double value;	// Value if there is no node
		/// <summary>
		/// Read only while value is NaN, because a constant always takes priority.
		/// </summary>
		public int valCh;		// channel reference if there is no node, -1=None, -2=Time, -3=Random, 0..=Channel

		public OOAwgMathNode(int level)
		{
			Level = level;
			// NaN means "no constant", so valCh decides what the leaf yields.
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
				if (op == TMathNodeOp.None)
				{
					// Leaf order: a constant wins, then X, then Rand. None (-1) and any channel
					// number return 0 here.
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
					// IEEE remainder rounds the quotient to nearest, so the result can be
					// negative: Rem(5, 3) = 5 - 2*3 = -1.
					return Math.IEEERemainder(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Log)
				{	// Log
					// N2 is the base, so Log(8, 2) = 3.
					return Math.Log(N1[i], N2[i]);
				}
				else  if (op == TMathNodeOp.Atan2)
				{	// Atan2
					return Math.Atan2(N1[i], N2[i]);
				}
				else if (op == TMathNodeOp.Abs)
				{	// Abs
					// One-argument functions read only N2. N1 may stay null for them.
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
					return 0;
				}
			}
		}

		// static function to insert a new node before an existing node (branch operation)
		static void Insert(OOAwgMathNode t, OOAwgMathNode n)
		{
			// n takes t's place under t's parent and t becomes n's first operand. n.N2 is left as
			// it was.
			n.N1 = t;
			n.NP = t.NP;
			if (t.NP != null)
			{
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
						// Exact double comparison, so only values equal to these constants print
						// as names.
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
					// Relies on enum order: from Min onward ops print as a name before their
					// operands. Min..Atan2 take two operands in parentheses; later ops take one.
					if (op >= TMathNodeOp.Min)
					{
						s += opsz[(int)op] + " ";
						if (op <= TMathNodeOp.Atan2)
							s += "( ";
					}
					if (op <= TMathNodeOp.Atan2)
					{
						// A child on a different Level is wrapped in parentheses to keep its
						// grouping.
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
		/// One generator shared by all nodes. Every Rand leaf draws a new value on each evaluation.
		/// </summary>
		static public Random rnd = new Random();
	}
}
