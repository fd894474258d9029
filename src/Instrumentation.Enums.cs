/*
 * Declares the enumerations of the Instrumentation namespace, each as a set of named integer
 * constants with explicit values, so the declaration order of members never changes their numbers.
 * Several enums share names and numbers with each other, so a plain integer cast between them
 * keeps the name for the members they have in common. A new field of any of these types starts at
 * 0, the member each enum gives value 0.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace Instrumentation
{
	/// <summary>
	/// Values 0 to 6 are all used; value 6 belongs to the member named _.
	/// </summary>
	public enum TColorMode {
		Custom = 2,
		_ = 6,
		Custom_Random_Foreground = 5,
		Custom_Random_Background = 4,
		Custom_Reset = 3,
		Alternating = 1,
		Uniform = 0,
	}
	/// <summary>
	/// The names and values 0 to 5 match TPwrColorTheme exactly, so casting one to the other by
	/// number keeps the name.
	/// </summary>
	public enum TColorTheme {
		Custom = 5,
		Green = 4,
		Gray = 3,
		Black = 2,
		White = 1,
		System = 0,
	}
	public enum TDigPlotStyle {
		Ramp = 1,
		Vertical = 0,
	}
	public enum TDrawOpt {
		HighQuality = 4,
		Quality = 3,
		Balanced = 2,
		Speed = 1,
		HighSpeed = 0,
	}
	/// <summary>
	/// Error is value 0, so an uninitialised TError reads as Error.
	/// </summary>
	public enum TError {
		Error = 0,
		Message = 2,
		Warning = 1,
	}
	/// <summary>
	/// TSpectrumWindow has the same windows at 0 to 6 and adds Kaiser at 7, so only a cast from
	/// this enum to that one always lands on a named member.
	/// </summary>
	public enum TFftWindow {
		Flat_Top = 6,
		Blackman_Harris = 5,
		Cosine = 4,
		Hann = 3,
		Hamming = 2,
		Triangular = 1,
		Rectangular = 0,
	}
	/// <summary>
	/// The values have gaps and include -1 for None, so an integer cast can give an unnamed value;
	/// Enum.IsDefined tells these apart.
	/// </summary>
	public enum TFileType {
		BatchData = 108,
		BodeData = 107,
		AnalyzerData = 104,
		ScopeData = 101,
		Impedance = 13,
		Spectrum = 12,
		Batch = 9,
		Bode = 7,
		Workspace = 0,
		None = -1,
		Patterns = 5,
		Analyzer = 4,
		WaveGen = 2,
		Scope = 1,
	}
	public enum TIM1ScopeTest {
		C2_Test = 4,
		C1_Test = 3,
		C2Ramp = 2,
		C1_Ramp = 1,
		Normal = 0,
	}
	/// <summary>
	/// Signal and None are both 0, so they compare equal, and ToString on 0 may return either name.
	/// </summary>
	public enum TIntType {
		UART = 5,
		I2C = 4,
		SPI = 3,
		Parallel = 2,
		Bus = 1,
		Signal = 0,
		/// <summary>
		/// A plain single signal: the same value as Signal, the name OOAnaChannel tests for.
		/// </summary>
		None = 0,
	}
	public enum TLog {
		Error = 1,
		Info = 3,
		Echo = 0,
		Cmd = 5,
		Cls = 4,
		Warning = 2,
	}
	/// <summary>
	/// Operators with the same name as in TOp carry different numbers here, for example Abs is 11
	/// here and 12 in TOp, so converting between the two needs the name, not a cast.
	/// </summary>
	public enum TMathNodeOp {
		Floor = 19,
		Round = 18,
		Abs = 11,
		Max = 6,
		Min = 5,
		None = 0,
		Atan = 30,
		Acos = 29,
		Asin = 28,
		Tanh = 27,
		Cosh = 26,
		Sinh = 25,
		Tan = 24,
		Cos = 23,
		Sin = 22,
		Trunc = 21,
		Ceil = 20,
		Sign = 17,
		Lb = 16,
		Lg = 15,
		Ln = 14,
		Sqrt = 13,
		Sqr = 12,
		Atan2 = 10,
		Log = 9,
		Rem = 8,
		Pow = 7,
		Div = 4,
		Mul = 3,
		Sub = 2,
		Add = 1,
	}
	public enum TNoisePlotStyle {
		Band = 1,
		Line = 0,
	}
	public enum TNumberFormat {
		EnglishUS = 1,
		System = 0,
	}
	public enum TOffsetStyle {
		Voltage = 0,
		Division = 1,
	}
	/// <summary>
	/// Each value from 0 to 97 is used exactly once.
	/// </summary>
	public enum TOp {
		IsNumber = 83,
		Source = 82,
		Time = 80,
		Date = 79,
		Ticks = 78,
		AppendLine = 68,
		Max = 57,
		Min = 56,
		Floor = 21,
		Round = 20,
		Abs = 12,
		Negate = 7,
		Exit = 6,
		None = 0,
		Custom = 1,
		END = 95,
		AssShiftRight = 94,
		AssShiftLeft = 93,
		AssBitOR = 92,
		AssBitXOR = 91,
		AssBitAND = 90,
		ShiftRight = 89,
		ShiftLeft = 88,
		BitOR = 87,
		BitXOR = 86,
		BitAND = 85,
		BitInvert = 84,
		ToText = 81,
		Rand = 77,
		Phi = 76,
		Ln10 = 75,
		Ln2 = 74,
		E = 73,
		PI = 72,
		ExecWait = 71,
		Exec = 70,
		Errors = 69,
		Append = 67,
		CD = 65,
		DirDelete = 64,
		DirMake = 63,
		FileDelete = 62,
		FileMove = 61,
		FileCopy = 60,
		IsDir = 59,
		Atan2 = 55,
		Log = 54,
		Pow = 53,
		Or = 52,
		And = 51,
		MoreEq = 50,
		LessEq = 49,
		More = 48,
		Less = 47,
		NotEq = 46,
		Eq = 45,
		Mod = 44,
		Div = 43,
		Mul = 42,
		Sub = 41,
		AssMod = 39,
		AssDiv = 38,
		AssMul = 37,
		AssSub = 36,
		AssAdd = 35,
		Assign = 34,
		Sleep = 33,
		Atan = 32,
		Acos = 31,
		Asin = 30,
		Tanh = 29,
		Cosh = 28,
		Sinh = 27,
		Tan = 26,
		Cos = 25,
		Sin = 24,
		Trunc = 23,
		Ceil = 22,
		Sign = 19,
		Lb = 18,
		Lg = 17,
		Ln = 16,
		Exp = 15,
		Sqrt = 14,
		Sqr = 13,
		PostDec = 11,
		PostInc = 10,
		PreDec = 9,
		PreInc = 8,
		Return = 5,
		Echo = 4,
		FuncDef = 3,
		Function = 2,
		Write = 66,
		IsFile = 58,
		Add = 40,
		/// <summary>
		/// Format and Line come after END, with the first free values.
		/// </summary>
		Format = 96,
		Line = 97,
	}
	public enum TPatFormat {
		Vector = 3,
		Hexadecimal = 2,
		Decimal = 1,
		Binary = 0,
		DecimalTwos = 6,
		DecimalOnes = 5,
		DecimalSigned = 4,
	}
	public enum TPatOutput {
		TS = 3,
		OS = 2,
		OD = 1,
		PP = 0,
	}
	public enum TPlotStyle {
		Dots = 2,
		Lines = 1,
		Curve = 0,
	}
	public enum TPresetStep {
		Step359 = 8,
		Step10 = 7,
		StepNone = 6,
		Step13 = 5,
		Step013 = 4,
		Step124 = 3,
		Step125 = 2,
		Step1 = 1,
		StepSmall = 0,
	}
	/// <summary>
	/// V is 0, so a default TPwrCh is V.
	/// </summary>
	public enum TPwrCh {
		A = 1,
		V = 0,
		W = 2,
	}
	public enum TPwrColorTheme {
		Custom = 5,
		Green = 4,
		Gray = 3,
		Black = 2,
		White = 1,
		System = 0,
	}
	/// <summary>
	/// Error is 0, so an uninitialised status reads as Error, not Stop.
	/// </summary>
	public enum TPwrSts {
		Run = 2,
		Error = 0,
		Stop = 1,
	}
	public enum TRangeStyle {
		PlusMinus = 1,
		PerDivision = 0,
		Full = 2,
	}
	public enum TSpectrumWindow {
		Kaiser = 7,
		Flat_Top = 6,
		Blackman_Harris = 5,
		Cosine = 4,
		Hann = 3,
		Hamming = 2,
		Triangular = 1,
		Rectangular = 0,
	}
	public enum TTab {
		Insert_5_spaces = 5,
		Insert_4_spaces = 4,
		Insert_3_spaces = 3,
		Insert_2_spaces = 2,
		Insert_1_space = 1,
		Keep_tabs = 0,
	}
	public enum TTimePosStyle {
		Time = 0,
		Division = 1,
	}
	public enum TTrigFilter {
		Average = 1,
		Decimate = 0,
	}
	/// <summary>
	/// Shared names carry the same numbers as in TTrigPinEE and TTrigPinIM1. Values 2 and 3 are
	/// unused in all three, and only this enum has the External values 11 to 13.
	/// </summary>
	public enum TTrigPinAE1 {
		External_3 = 13,
		External_2 = 12,
		External_1 = 11,
		Board_ON = 1,
		Patterns = 6,
		Analyzer = 5,
		WaveGen_4 = 10,
		WaveGen_3 = 9,
		WaveGen_2 = 8,
		WaveGen_1 = 7,
		Oscilloscope = 4,
		Input = 0,
	}
	public enum TTrigPinEE {
		Board_ON = 1,
		Patterns = 6,
		Analyzer = 5,
		WaveGen_4 = 10,
		WaveGen_3 = 9,
		WaveGen_2 = 8,
		WaveGen_1 = 7,
		Oscilloscope = 4,
		Input = 0,
	}
	/// <summary>
	/// WaveGen_3 and WaveGen_4 are absent here, so casting 9 or 10 gives an unnamed value.
	/// </summary>
	public enum TTrigPinIM1 {
		Board_ON = 1,
		Patterns = 6,
		Analyzer = 5,
		WaveGen_2 = 8,
		WaveGen_1 = 7,
		Oscilloscope = 4,
		Input = 0,
	}
	public enum TUpdateMode {
		Beta_Enabled = 2,
		Enabled = 1,
		Disabled = 0,
	}
	/// <summary>
	/// Values 0 to 2 match TRangeStyle by name. Preset at -1 and None at 3 exist only here.
	/// </summary>
	public enum TValueStyle {
		None = 3,
		PlusMinus = 1,
		PerDivision = 0,
		Preset = -1,
		Full = 2,
	}
	/// <summary>
	/// This is the only enum declared internal, so it cannot be used outside this assembly.
	/// </summary>
	internal enum TXYMode {
		Full = 3,
		Visible = 2,
		SelectionRectangle = 1,
		SelectionTime = 0,
	}
	/// <summary>
	/// Yes is 0, so default(TYesNoAsk) is Yes, not Ask.
	/// </summary>
	public enum TYesNoAsk {
		Ask = 2,
		No = 1,
		Yes = 0,
	}
}
