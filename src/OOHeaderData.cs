/*
 * Holds a numeric table with one column per channel: header text, a unit scale per column, and
 * Data indexed [column, row]. Start and Range select a window of rows; each change recomputes
 * every column's minimum and maximum over that window and, in Auto mode, an offset and amplitude
 * that map the window onto -1..1, then raises EventUpdate. Open parses a separated text file into
 * this layout, Comment writes the "#key" lines back, and DoBuffer resamples the selected column's
 * window into a caller's buffer.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Globalization;


namespace Instrumentation {
        public partial class OOHeaderData: IDisposable {
                public Dictionary<string, string> Comments;
  public int Columns, Headers, Datas;
	public string[,] Header;
	public double[] Scale;
	public double[,] Data;
	public double[,] MinMax;
	public double[] Offset;
	public double[] Amplitude;
	/// <summary>
	/// First row and row count of the window. Both are 0 after construction, so until Range is set
	/// DoMinMax leaves each minimum at double.MaxValue and maximum at double.MinValue.
	/// </summary>
	int iStart, iRange;
	public event SimpleEvent EventUpdate;
	/// <summary>
	/// Column that DoBuffer reads.
	/// </summary>
	public int Selected;
	/// <summary>
	/// When set, DoBuffer clamps its output to -1..1.
	/// </summary>
	public bool CorrectLimit;
	public int FileColumns;
	public int FileDatas;
	public CultureInfo Culture;
	public string szListSeparator;
	public string szEndSeparator;
	public int HasLabel;
	bool fAuto;

	public OOHeaderData(int Columns, int Headers, int Datas) {
		this.Columns = Columns;
		this.Headers = Headers;
		this.Datas = Datas;

                Comments=new Dictionary<string, string>();
    Culture = CultureInfo.CurrentCulture;
    szListSeparator = Culture.TextInfo.ListSeparator;
    szEndSeparator = Environment.NewLine;

		Header = new string[Columns, Headers];
		Scale = new double[Columns];
		Data = new double[Columns, Datas];
		MinMax = new double[Columns, 2];
		Offset = new double[Columns];
		Amplitude = new double[Columns];

		fAuto = true;
	}

	/// <summary>
	/// One "#key&lt;separator&gt;value" line per comment, the shape Open reads back.
	/// </summary>
	public string Comment {
		get {
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> c in Comments) {
				sb.Append("#");
				sb.Append(c.Key);
				sb.Append(szListSeparator);
				sb.Append(c.Value);
				sb.Append(szEndSeparator);
			}
			string s;
			s=sb.ToString();
			return s;
		}
	}
	/// <summary>
	/// Dictionary.Add throws on an existing key, so a second call, or a table already holding these
	/// keys, fails.
	/// </summary>
	public void CommentsAdd() {
		Comments.Add("Device Name", OOControl.DeviceName);
		Comments.Add("Serial Number", OOControl.DeviceSN);
		Comments.Add("Software Version", "2.9.4");
	}

	public int Start {
		get {
			int i;

			i = iStart;
			return i;
		}
		// Clamped to 0..Datas-1, and the range shrinks to fit: with 100 rows and Range 50, Start
		// 80 leaves Range 20.
		set {
			if (value == iStart) return;

			if (value < 0) value = 0;
			if (value >= Datas - 1) value = Datas - 1;
			iStart = value;
			if (iStart + iRange > Datas) iRange = Datas - iStart;

			DoMMOA();
			if (EventUpdate != null) EventUpdate();
		}
	}

	public void DoEventUpdate() {
		if (EventUpdate != null) EventUpdate();
	}
	public int Range {
		get {
			int i;

			i = iRange;
			return i;
		}
		// Clamped to 1..Datas, and Start moves back to fit: with 100 rows and Start 80, Range 50
		// moves Start to 50.
		set {
			if (value == iRange) return;

			if (value < 1) value = 1;
			if (value > Datas) value = Datas;
			iRange = value;
			if (iStart + iRange > Datas) iStart = Datas - Range;

			DoMMOA();
			if (EventUpdate != null) EventUpdate();
		}
	}
	[System.Runtime.CompilerServices.IndexerName("DataSz")]
	public string this[int c, int r] {
		get {
			string sz;

			// Formatted with the table's Culture.
			sz = Data[c, r].ToString(Culture);
			return sz;
		}
	}

	/// <summary>
	/// Checks are case-sensitive and run in this order, so "(min" is tested before "(m": "Time
	/// (min)" gives 60 while "U (mV)" gives 0.001, and "(M" and "(m" differ. No match gives 1.
	/// </summary>
	public static double FindScale(string sz) {
		double d;

		if (sz.IndexOf("(h") >= 0)
			d = 3600.0;
		else if (sz.IndexOf("(min") >= 0)
			d = 60.0;
                else if (sz.IndexOf("(G") >= 0)
			d = 1000000000.0;
                else if (sz.IndexOf("(M") >= 0)
			d = 1000000.0;
		else if (sz.IndexOf("(k") >= 0)
			d = 1000.0;
		else if (sz.IndexOf("(m") >= 0)
			d = 0.001;
		else if (sz.IndexOf("(u") >= 0)
			d = 0.000001;
		else if (sz.IndexOf("(n") >= 0)
			d = 0.000000001;
		else
			d = 1.0;
		return d;
	}

	public static OOHeaderData Open(string szFile) {
		OOHeaderData od;
		od = Open(szFile, null, null);
		return od;
	}

	/// <summary>
	/// Reads a table in the layout this class writes: "#key&lt;separator&gt;value" comment lines,
	/// then header lines (those before the first all-number line), then one line per sample. A
	/// null culture means the current one; a null separator is found in the first table line (the
	/// culture's list separator, tab, ';' or ','). Scale holds each column's unit scale (FindScale
	/// of its last header line); Data keeps the numbers as written. A missing cell reads as 0.
	/// </summary>
	public static OOHeaderData Open(string szFile, CultureInfo Culture, string szListSeparator) {
		string[] rgLines;
		List<string[]> rgHead = new List<string[]>();
		List<double[]> rgData = new List<double[]>();
		Dictionary<string, string> rgComments = new Dictionary<string, string>();
		int cColumns = 0;

		if (Culture == null) Culture = CultureInfo.CurrentCulture;
		rgLines = System.IO.File.ReadAllLines(szFile);

		// Only the first table line is examined, taking the first candidate separator it contains.
		foreach (string szLine in rgLines) {
			string sz = szLine.Trim();
			if (sz.Length == 0 || sz[0] == '#') continue;
			if (szListSeparator == null) {
				foreach (string s in new string[] { Culture.TextInfo.ListSeparator, "\t", ";", "," }) {
					if (sz.Contains(s)) { szListSeparator = s; break; }
				}
			}
			break;
		}
		if (szListSeparator == null) szListSeparator = Culture.TextInfo.ListSeparator;

		foreach (string szLine in rgLines) {
			string sz = szLine.Trim();
			if (sz.Length == 0) continue;
			// The key runs to the first separator; a later duplicate key replaces the earlier
			// value.
			if (sz[0] == '#') {
				int k = sz.IndexOf(szListSeparator, 1);
				string szKey = (k < 0) ? sz.Substring(1) : sz.Substring(1, k - 1);
				string szVal = (k < 0) ? "" : sz.Substring(k + szListSeparator.Length);
				rgComments[szKey.Trim()] = szVal.Trim();
				continue;
			}
			string[] rgs = sz.Split(new string[] { szListSeparator }, StringSplitOptions.None);
			double[] rgd = new double[rgs.Length];
			bool fNumbers = true;
			// Quotes are stripped before parsing; the first cell that is not a number marks the
			// whole line as text.
			for (int i = 0; i < rgs.Length; i++) {
				string s = rgs[i].Trim().Trim('"');
				if (s.Length == 0) { rgd[i] = 0; continue; }
				if (!double.TryParse(s, NumberStyles.Float, Culture, out rgd[i])) { fNumbers = false; break; }
			}
			// The column count is the widest line, headers included; shorter lines are padded with
			// "" or 0 below.
			if (rgs.Length > cColumns) cColumns = rgs.Length;
			// Text lines count as headers only before the first number line; afterward they throw.
			if (fNumbers) rgData.Add(rgd);
			else if (rgData.Count == 0) {
				for (int i = 0; i < rgs.Length; i++) rgs[i] = rgs[i].Trim().Trim('"');
				rgHead.Add(rgs);
			}
			else throw new Exception("Data error in line: " + sz);
		}
		if (cColumns == 0 || rgData.Count == 0) throw new Exception("No data in file: " + szFile);

		OOHeaderData od = new OOHeaderData(cColumns, rgHead.Count, rgData.Count);
		od.Culture = Culture;
		od.szListSeparator = szListSeparator;
		od.FileColumns = cColumns;
		od.FileDatas = rgData.Count;
		foreach (KeyValuePair<string, string> c in rgComments) od.Comments[c.Key] = c.Value;
		for (int c = 0; c < cColumns; c++) {
			for (int h = 0; h < rgHead.Count; h++)
				od.Header[c, h] = (c < rgHead[h].Length) ? rgHead[h][c] : "";
			od.Scale[c] = (rgHead.Count > 0) ? FindScale(od.Header[c, rgHead.Count - 1]) : 1.0;
			for (int r = 0; r < rgData.Count; r++)
				od.Data[c, r] = (c < rgData[r].Length) ? rgData[r][c] : 0.0;
		}
		// Range is 0 here and Datas is at least 1, so this assignment always runs the first
		// min/max pass with Start 0.
		od.Range = od.Datas;
		od.DoMMOA();
		return od;
	}

	/// <summary>
	/// Counts overlapping occurrences, since each search resumes one character after the last match
	/// start: "aaa" holds "aa" twice.
	/// </summary>
	public static int CountOf(string szText, string szWhat) {
		int c = 0;

		for (int i = 0; i < szText.Length; i++) {
			i = szText.IndexOf(szWhat, i);
			if (i >= 0)
				c++;
			else
				break;
		}
		return c;
	}

	public void DoMMOA() {
		DoMinMax();
		// With Auto off, Offset and Amplitude keep their earlier values while MinMax follows the
		// window.
		if (Auto) {
			DoOffset();
			DoAmplitude();
		}
	}
	public bool Auto {
		get {
			bool f;

			f = fAuto;
			return f;
		}
		set {
			if (fAuto == value) return;

			fAuto = value;
			DoMMOA();

			DoEventUpdate();
		}
	}

	public void DoMinMax() {
		double dMin, dMax;

		for (int i = 0; i < Columns; i++) {
			dMax = double.MinValue;
			dMin = double.MaxValue;
			for (int j = 0; j < iRange; j++) {
				if (Data[i, j + iStart] > dMax)
					dMax = Data[i, j + iStart];
				if (Data[i, j + iStart] < dMin)
					dMin = Data[i, j + iStart];
			}
			MinMax[i, 0] = dMin;
			MinMax[i, 1] = dMax;
		}
	}

	public void DoOffset() {
		for (int i = 0; i < Columns; i++) {
			// Negative midpoint; with min 2 and max 6 the offset is -4 and the amplitude 2, so (x
			// + offset) / amplitude maps 2 to -1 and 6 to 1.
			Offset[i] = -(MinMax[i, 0] + MinMax[i, 1]) / 2.0;
		}
	}
	public void DoAmplitude() {
		for (int i = 0; i < Columns; i++) {
			Amplitude[i] = (MinMax[i, 1] - MinMax[i, 0]) / 2.0;
		}
	}

	/// <summary>
	/// pd must point to at least size doubles. Point x1 reads row Start + x1 * Range / size in
	/// integer arithmetic, so with Start 10, Range 50 and size 100, points 0 and 1 both read row 10
	/// and point 3 reads row 11.
	/// </summary>
	public unsafe void DoBuffer(double* pd, int size) {
		double dOffset, dAmplitude;
                double dOut;
		int k, y, z;

		dOffset = Offset[Selected];
		dAmplitude = Amplitude[Selected];
		// A flat window would divide by zero; its values come out as value plus offset instead,
		// which is 0 under Auto.
		if(dAmplitude == 0.0)
			dAmplitude = 1.0;

		dOut = 0.0;
		z = Start;
		y = Range;
		k = 0;
		for (int x1 = 0; x1 < size; x1++) {
                    k = (int)(z + (x1 * y / size));
                    dOut = (Data[Selected, k] + dOffset) / dAmplitude;
                if (CorrectLimit) {
                    if (dOut > 1) dOut = 1;
                    if (dOut < -1) dOut = -1;
		}
                    pd[x1] = dOut;
		}
	}

  /// <summary>
  /// Drops subscribers and comments; the data arrays stay allocated.
  /// </summary>
  void ReleaseManaged() {
    EventUpdate = null;
    if (Comments != null) Comments.Clear();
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
