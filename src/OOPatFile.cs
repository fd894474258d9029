/*
 * Loads a delimited text table of unsigned 32-bit samples into per-column arrays, along with a
 * parallel array of Z bits. Open reads and splits the non-blank lines and decides from the first
 * cell whether there is a header line. It sizes the instance by the widest row and fills Data and
 * DataZ through ParseValue. While filling, it records each column's widest value in Bits and
 * derives Mask from it. Dispose only drops the array references.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OOPatFile : System.IDisposable
    {
        public int Columns;
        public bool Headers;
        public int Datas;

        public string[] Header;
        /// <summary>
        /// Data and DataZ are indexed [column, sample]; a set bit in DataZ marks that bit as Z
        /// while the same bit in Data stays 0.
        /// </summary>
        public UInt32[,] Data;
        public UInt32[,] DataZ;
        public UInt32[] Bits;
        public UInt32[] Mask;

        public int FileColumns;
        public int FileDatas;
        public int Start;
        public int Length;

        

        /// <summary>
        /// Allocates every per-column array from Columns and Datas; FileColumns, FileDatas, Start
        /// and Length are left for Open to set.
        /// </summary>
        public OOPatFile(int Columns, int Datas)
        {
            this.Columns = Columns;
            this.Headers = Headers;
            this.Datas = Datas;

            this.Header = new string[Columns];
            this.Bits = new UInt32[Columns];
            this.Mask = new UInt32[Columns];
            this.Data = new UInt32[Columns, Datas];
            this.DataZ = new UInt32[Columns, Datas];
        }


        /// <summary>
        /// Passing null makes the other overload split on comma, semicolon or tab.
        /// </summary>
        public static OOPatFile Open(string szFile)
        {
            OOPatFile pOOPatFile = Open(szFile, null);
            return pOOPatFile;
        }

        /// <summary>
        /// Reads a CSV file: one sample a line, one value a column, the columns split by szSep
        /// (null: comma, semicolon or tab). A first line that is not values holds the column
        /// names. A value is decimal, hex (0x..) or binary (0b.., where Z marks a bit in Z), or Z
        /// alone. A file that cannot be read or parsed throws with a message saying where.
        /// </summary>
        public static OOPatFile Open(string szFile, string szSep)
        {
            char[] rgSep = szSep != null ? szSep.ToCharArray() : new char[] { ',', ';', '\t' };
            System.Collections.Generic.List<string[]> rgRow = new System.Collections.Generic.List<string[]>();
            // Whitespace-only lines are dropped, so they neither count as samples nor affect the
            // header test.
            foreach (string sz in System.IO.File.ReadAllLines(szFile))
                if (sz.Trim().Length != 0)
                    rgRow.Add(sz.Split(rgSep));
            if (rgRow.Count == 0)
                throw new FormatException(szFile + " holds no data.");
            uint v, z;
            int cBits;
            // The header test looks only at the first cell: if it parses as a value, every line is
            // treated as data.
            bool fHeaders = !ParseValue(rgRow[0][0], out v, out z, out cBits);
            int cCol = 0;
            // The column count is the longest row, so cells missing from shorter rows stay 0 with
            // no Z bits.
            foreach (string[] rg in rgRow)
                cCol = Math.Max(cCol, rg.Length);
            int cData = rgRow.Count - (fHeaders ? 1 : 0);
            if (cData == 0)
                throw new FormatException(szFile + " holds no data.");

            OOPatFile f = new OOPatFile(cCol, cData);
            f.Headers = fHeaders;
            f.FileColumns = cCol;
            f.FileDatas = cData;
            f.Start = 0;
            f.Length = cData;
            for (int c = 0; c < cCol; c++)
                f.Header[c] = fHeaders && c < rgRow[0].Length ? rgRow[0][c].Trim() : "Column " + c;
            for (int r = 0; r < cData; r++)
            {
                string[] rg = rgRow[r + (fHeaders ? 1 : 0)];
                for (int c = 0; c < rg.Length; c++)
                {
                    if (!ParseValue(rg[c], out v, out z, out cBits))
                        throw new FormatException(szFile + ", line " + (r + (fHeaders ? 2 : 1)) + ", column " + (c + 1) + ": \"" + rg[c].Trim() + "\" is not a value.");
                    f.Data[c, r] = v;
                    f.DataZ[c, r] = z;
                    // Bits keeps the widest value seen in the column; for example, 5 (3 bits) and
                    // 0x0F (4 bits) give 4.
                    f.Bits[c] = (uint)Math.Max(f.Bits[c], cBits);
                }
            }
            for (int c = 0; c < cCol; c++)
                f.Mask[c] = f.Bits[c] >= 32 ? 0xFFFFFFFF : (1u << (int)f.Bits[c]) - 1;
            return f;
        }

        // one value: decimal, 0x hex, 0b binary with Z bits, or Z; cBits is the width it needs
        static bool ParseValue(string sz, out uint v, out uint z, out int cBits)
        {
            v = 0;
            z = 0;
            cBits = 1;
            sz = sz.Trim();
            if (sz == "Z" || sz == "z")
            {
                z = 1;
                return true;
            }
            if (sz.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // Every hex digit counts toward the width, leading zeros included, so 0x00FF gives
                // 16.
                cBits = 4 * (sz.Length - 2);
                return sz.Length > 2 && uint.TryParse(sz.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out v);
            }
            if (sz.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
            {
                cBits = sz.Length - 2;
                // Capping at 32 digits keeps every bit inside a uint.
                if (cBits < 1 || cBits > 32)
                    return false;
                for (int i = 2; i < sz.Length; i++)
                {
                    // Both values shift before the new bit is set, so the first digit ends up most
                    // significant: 0b1Z0 gives v 4 and z 2.
                    v <<= 1;
                    z <<= 1;
                    if (sz[i] == '1') v |= 1;
                    else if (sz[i] == 'Z' || sz[i] == 'z') z |= 1;
                    else if (sz[i] != '0') return false;
                }
                return true;
            }
            if (!uint.TryParse(sz, out v))
                return false;
            // Finds the smallest width that holds v: for 5, 5>>3 is 0, so the width is 3; a value
            // of 0 keeps width 1.
            for (cBits = 1; cBits < 32 && (v >> cBits) != 0; cBits++) { }
            return true;
        }

        void ReleaseResources()
        {
            Header = null;
            Data = null;
            DataZ = null;
            Bits = null;
            Mask = null;
        }

        /// <summary>
        /// Only managed references are held, so a call with disposing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
