using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Instrumentation
{
    /// <summary>
    /// The store behind AppSettings. A name ending in ".config" is a plain settings file, whose
    /// binary blobs and added files live in a folder of the same name beside it (szZipDir). Any
    /// other name is a workspace: a zip holding "settings.config", the blobs under "bin/" and
    /// the added files under "files/", unpacked into a temporary folder (szZipDir) while open
    /// and packed again by Save.
    /// </summary>
    public partial class AppSettings
    {
        const string szZipConfig = "settings.config";
        bool fZip;
        string szConfig;

        /* ---- open, save, close ------------------------------------------------------------ */

        /// <summary>
        /// Paths are written with '\' throughout the program; on other systems they are turned
        /// into the system's separator.
        /// </summary>
        static string SzPath(string sz)
        {
            if (sz == null || Path.DirectorySeparatorChar == '\\')
                return sz;
            return sz.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Opens szFile; fErase starts it empty. Returns false when the name is empty or the file
        /// cannot be read (the name is kept in szFileName, so the caller can erase it).
        /// </summary>
        public bool Open(string szFile, bool fErase)
        {
            bool fSuccess = false;
            Close();
            szFileName = szFile;
            nFiles = 0;
            nBytes = 0;
            if (string.IsNullOrEmpty(szFile))
                return false;
            try
            {
                string szFull = Path.GetFullPath(SzPath(szFile));
                fZip = !szFull.EndsWith(".config", StringComparison.OrdinalIgnoreCase);
                if (fZip)
                {
                    szZipDir = Path.Combine(Path.GetTempPath(), "Instrumentation." + Path.GetRandomFileName());
                    Directory.CreateDirectory(szZipDir);
                    szConfig = Path.Combine(szZipDir, szZipConfig);
                    if (!fErase && File.Exists(szFull))
                        Unzip(szFull);
                }
                else
                {
                    szZipDir = Path.Combine(Path.GetDirectoryName(szFull), Path.GetFileNameWithoutExtension(szFull));
                    szConfig = szFull;
                    if (fErase)
                    {
                        if (File.Exists(szConfig))
                            File.Delete(szConfig);
                        if (Directory.Exists(szZipDir))
                            Directory.Delete(szZipDir, true);
                    }
                    Directory.CreateDirectory(szZipDir);
                }
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = szConfig;
                conf = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                // Reading the keys parses the file, so a damaged file fails here.
                string[] rgkey = conf.AppSettings.Settings.AllKeys;
                fSuccess = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (!fSuccess)
                    conf = null;
            }
            return fSuccess;
        }

        void Unzip(string szZip)
        {
            using (ZipArchive zip = new ZipArchive(File.OpenRead(szZip), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    string szDest = Path.GetFullPath(Path.Combine(szZipDir, SzPath(e.FullName)));
                    // Entries outside the folder are not unpacked.
                    if (!szDest.StartsWith(szZipDir + Path.DirectorySeparatorChar) || e.FullName.EndsWith("/"))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(szDest));
                    using (Stream src = e.Open())
                    using (Stream dst = File.Create(szDest))
                        nBytes += CopyStream(src, dst);
                    nFiles++;
                }
            }
        }

        /// <summary>
        /// Writes the settings file; a workspace is packed into szFileName.
        /// </summary>
        public bool Save()
        {
            if (conf == null)
                return false;
            conf.Save(ConfigurationSaveMode.Modified);
            if (!fZip)
                return true;
            string szFull = Path.GetFullPath(SzPath(szFileName));
            string szTmp = szFull + ".tmp";
            nFiles = 0;
            nBytes = 0;
            using (ZipArchive zip = new ZipArchive(File.Create(szTmp), ZipArchiveMode.Create))
            {
                foreach (string sz in Directory.GetFiles(szZipDir, "*", SearchOption.AllDirectories))
                {
                    string szName = sz.Substring(szZipDir.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    ZipArchiveEntry e = zip.CreateEntry(szName, CompressionLevel.Optimal);
                    using (Stream src = File.OpenRead(sz))
                    using (Stream dst = e.Open())
                        nBytes += CopyStream(src, dst);
                    nFiles++;
                }
            }
            if (File.Exists(szFull))
                File.Delete(szFull);
            File.Move(szTmp, szFull);
            return true;
        }

        /// <summary>
        /// Lets go of the store without saving; a workspace's temporary folder is removed.
        /// </summary>
        public void Close()
        {
            conf = null;
            if (fZip && szZipDir != null && Directory.Exists(szZipDir))
            {
                try { Directory.Delete(szZipDir, true); }
                catch (IOException) { }
            }
            fZip = false;
        }

        /// <summary>
        /// A store of its own inside this one's folder, e.g. the temporary pages of one analyzer.
        /// </summary>
        public AppSettings OpenSub(string szName, bool fErase)
        {
            AppSettings sub = new AppSettings(null);
            sub.SaveData = SaveData;
            if (szZipDir != null)
                sub.Open(Path.Combine(szZipDir, szName + ".config"), fErase);
            return sub;
        }

        /// <summary>
        /// Copies a file into the store's "files" folder and returns its name there as
        /// "\name", the form the callers keep for files that travel with the workspace.
        /// </summary>
        public string AddFile(string szPath)
        {
            string szSrc = SzPath(szPath);
            string szName = Path.GetFileName(szSrc);
            if (szZipDir == null)
                return szPath;
            string szDir = Path.Combine(szZipDir, "files");
            Directory.CreateDirectory(szDir);
            string szDest = Path.Combine(szDir, szName);
            if (File.Exists(szSrc) && !string.Equals(Path.GetFullPath(szSrc), Path.GetFullPath(szDest)))
                File.Copy(szSrc, szDest, true);
            return "\\" + szName;
        }

        /* ---- values ----------------------------------------------------------------------- */

        public int Get(String szKey, int iDef)
        {
            string sz = Get(szKey);
            int i;
            double d;
            if (sz == null)
                return iDef;
            if (int.TryParse(sz, NumberStyles.Integer, Culture, out i))
                return i;
            if (double.TryParse(sz, NumberStyles.Float, Culture, out d) && Math.Abs(d) <= int.MaxValue)
                return (int)Math.Round(d);
            return iDef;
        }

        public long Get(String szKey, long lDef)
        {
            string sz = Get(szKey);
            long l;
            if (sz != null && long.TryParse(sz, NumberStyles.Integer, Culture, out l))
                return l;
            return lDef;
        }

        public bool Get(String szKey, bool fDef)
        {
            string sz = Get(szKey);
            bool f;
            if (sz != null && bool.TryParse(sz.Trim(), out f))
                return f;
            return fDef;
        }

        public double Get(String szKey, double dDef)
        {
            string sz = Get(szKey);
            double d;
            if (sz != null && double.TryParse(sz, NumberStyles.Float, Culture, out d))
                return d;
            return dDef;
        }

        /// <summary>
        /// A colour is read by name or as "R,G,B", the two forms Set writes.
        /// </summary>
        public Color Get(String szKey, Color cDef)
        {
            string[] rgsz = GetArray(szKey);
            byte r, g, b;
            if (rgsz == null)
                return cDef;
            if (rgsz.Length == 3 && byte.TryParse(rgsz[0], NumberStyles.Integer, Culture, out r) && byte.TryParse(rgsz[1], NumberStyles.Integer, Culture, out g) && byte.TryParse(rgsz[2], NumberStyles.Integer, Culture, out b))
                return Color.FromArgb(r, g, b);
            if (rgsz.Length == 1)
            {
                Color c = Color.FromName(rgsz[0].Trim());
                if (c.IsKnownColor)
                    return c;
            }
            return cDef;
        }

        public Point Get(String szKey, Point pDef)
        {
            string[] rgsz = GetArray(szKey);
            int x, y;
            if (rgsz != null && rgsz.Length == 2 && int.TryParse(rgsz[0], NumberStyles.Integer, Culture, out x) && int.TryParse(rgsz[1], NumberStyles.Integer, Culture, out y))
                return new Point(x, y);
            return pDef;
        }

        public PointF Get(String szKey, PointF pDef)
        {
            string[] rgsz = GetArray(szKey);
            float x, y;
            if (rgsz != null && rgsz.Length == 2 && float.TryParse(rgsz[0], NumberStyles.Float, Culture, out x) && float.TryParse(rgsz[1], NumberStyles.Float, Culture, out y))
                return new PointF(x, y);
            return pDef;
        }

        /// <summary>
        /// A font from the six keys Set(key, Font) writes; missing parts take the given name,
        /// size and style.
        /// </summary>
        public Font Get(String szKey, string szName, double dSize, FontStyle style)
        {
            szName = Get(szKey + ".font.name", szName);
            dSize = Get(szKey + ".font.size", dSize);
            style = (FontStyle)Get(szKey + ".font.style", (int)style);
            GraphicsUnit unit = (GraphicsUnit)Get(szKey + ".font.unit", (int)GraphicsUnit.Point);
            byte bCharSet = (byte)Get(szKey + ".font.gdicharset", 1);
            bool fVertical = Get(szKey + ".font.gdiverticalfont", false);
            return new Font(szName, (float)dSize, style, unit, bCharSet, fVertical);
        }

        /* ---- arrays ----------------------------------------------------------------------- */

        /// <summary>
        /// Appends to an existing key, giving a comma-joined value (the Mono store replaces on
        /// Add, so the value is joined here).
        /// </summary>
        void AddValue(string szKey, string szVal)
        {
            KeyValueConfigurationElement el = conf.AppSettings.Settings[szKey];
            if (el == null)
                conf.AppSettings.Settings.Add(szKey, szVal);
            else
                el.Value = el.Value + "," + szVal;
        }

        /// <summary>
        /// Null for a missing key; entries that are not numbers read as 0.
        /// </summary>
        public int[] GetArrayInt(String szKey)
        {
            string[] rgsz = GetArray(szKey);
            if (rgsz == null)
                return null;
            int[] rg = new int[rgsz.Length];
            for (int i = 0; i < rgsz.Length; i++)
                int.TryParse(rgsz[i], NumberStyles.Integer, Culture, out rg[i]);
            return rg;
        }

        public double[] GetArrayDouble(String szKey)
        {
            string[] rgsz = GetArray(szKey);
            if (rgsz == null)
                return null;
            double[] rg = new double[rgsz.Length];
            for (int i = 0; i < rgsz.Length; i++)
                double.TryParse(rgsz[i], NumberStyles.Float, Culture, out rg[i]);
            return rg;
        }

        /// <summary>
        /// Fills rg from the start with the stored numbers; entries beyond the stored ones keep
        /// their values.
        /// </summary>
        public bool GetArray(String szKey, int[] rg)
        {
            int[] rgVal = GetArrayInt(szKey);
            if (rgVal == null || rg == null)
                return false;
            Array.Copy(rgVal, rg, Math.Min(rgVal.Length, rg.Length));
            return true;
        }

        /// <summary>
        /// Replaces the list with the stored numbers; a missing key leaves it as it is.
        /// </summary>
        public bool GetArray(String szKey, BindingList<int> rgVal)
        {
            int[] rg = GetArrayInt(szKey);
            if (rg == null || rgVal == null)
                return false;
            rgVal.Clear();
            for (int i = 0; i < rg.Length; i++)
                rgVal.Add(rg[i]);
            return true;
        }

        public bool GetArray(String szKey, BindingList<double> rgVal)
        {
            double[] rg = GetArrayDouble(szKey);
            if (rg == null || rgVal == null)
                return false;
            rgVal.Clear();
            for (int i = 0; i < rg.Length; i++)
                rgVal.Add(rg[i]);
            return true;
        }

        /// <summary>
        /// Reads n numbers into rg; false when the key is missing or holds fewer.
        /// </summary>
        public unsafe bool GetArray(String szKey, double* rg, int n)
        {
            double[] rgVal = GetArrayDouble(szKey);
            if (rgVal == null || rg == null || rgVal.Length < n)
                return false;
            for (int i = 0; i < n; i++)
                rg[i] = rgVal[i];
            return true;
        }

        public bool SetArray(String szKey, double[] rg)
        {
            if (conf == null)
                return false;
            RemoveKey(szKey);
            if (rg == null || rg.Length == 0)
                return true;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < rg.Length; i++)
                sb.Append((i == 0 ? "" : ",") + rg[i].ToString(Culture));
            return Set(szKey, sb.ToString());
        }

        public unsafe bool SetArray(String szKey, double* rg, int n)
        {
            if (conf == null)
                return false;
            RemoveKey(szKey);
            if (rg == null || n <= 0)
                return true;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < n; i++)
                sb.Append((i == 0 ? "" : ",") + rg[i].ToString(Culture));
            return Set(szKey, sb.ToString());
        }

        public unsafe bool SetArray(String szKey, uint* rg, int n)
        {
            if (conf == null)
                return false;
            RemoveKey(szKey);
            if (rg == null || n <= 0)
                return true;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < n; i++)
                sb.Append((i == 0 ? "" : ",") + rg[i].ToString(Culture));
            return Set(szKey, sb.ToString());
        }

        /* ---- binary blobs ----------------------------------------------------------------- */

        /// <summary>
        /// The file of a blob: "bin/key.bin" in the store's folder; keys ignore case.
        /// </summary>
        string SzBin(string szKey)
        {
            if (conf == null || szZipDir == null)
                return null;
            return Path.Combine(Path.Combine(szZipDir, "bin"), szKey.ToLowerInvariant() + ".bin");
        }

        bool WriteBin(string szKey, byte[] rgb)
        {
            string sz = SzBin(szKey);
            if (sz == null)
                return false;
            if (rgb == null)
            {
                if (File.Exists(sz))
                    File.Delete(sz);
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(sz));
            File.WriteAllBytes(sz, rgb);
            return true;
        }

        byte[] ReadBin(string szKey)
        {
            string sz = SzBin(szKey);
            if (sz == null || !File.Exists(sz))
                return null;
            return File.ReadAllBytes(sz);
        }

        /// <summary>
        /// Stores cb bytes from p under the key; a null pointer removes the blob.
        /// </summary>
        public unsafe bool SetBin(String szKey, void* p, int cb)
        {
            byte[] rgb = null;
            if (p != null && cb >= 0)
            {
                rgb = new byte[cb];
                System.Runtime.InteropServices.Marshal.Copy((IntPtr)p, rgb, 0, cb);
            }
            return WriteBin(szKey, rgb);
        }

        /// <summary>
        /// Stores the array's bytes; a null array removes the blob.
        /// </summary>
        public bool SetBin(String szKey, Array rg)
        {
            byte[] rgb = null;
            if (rg != null)
            {
                rgb = new byte[Buffer.ByteLength(rg)];
                Buffer.BlockCopy(rg, 0, rgb, 0, rgb.Length);
            }
            return WriteBin(szKey, rgb);
        }

        /// <summary>
        /// Fills the array from the start with the stored bytes; false when there is no blob.
        /// </summary>
        public bool GetBin(String szKey, Array rg)
        {
            byte[] rgb = ReadBin(szKey);
            if (rgb == null || rg == null)
                return false;
            Buffer.BlockCopy(rgb, 0, rg, 0, Math.Min(rgb.Length, Buffer.ByteLength(rg)));
            return true;
        }

        /// <summary>
        /// The persistence counts, one [x, y] grid per channel, in one blob.
        /// </summary>
        public bool SetBinPers(String szKey, uint[][,] rg)
        {
            byte[] rgb = null;
            if (rg != null)
            {
                int cb = 0;
                for (int i = 0; i < rg.Length; i++)
                    cb += rg[i] == null ? 0 : Buffer.ByteLength(rg[i]);
                rgb = new byte[cb];
                cb = 0;
                for (int i = 0; i < rg.Length; i++)
                {
                    if (rg[i] == null)
                        continue;
                    Buffer.BlockCopy(rg[i], 0, rgb, cb, Buffer.ByteLength(rg[i]));
                    cb += Buffer.ByteLength(rg[i]);
                }
            }
            return WriteBin(szKey, rgb);
        }

        public bool GetBinPers(String szKey, uint[][,] rg)
        {
            byte[] rgb = ReadBin(szKey);
            if (rgb == null || rg == null)
                return false;
            int cb = 0;
            for (int i = 0; i < rg.Length && cb < rgb.Length; i++)
            {
                if (rg[i] == null)
                    continue;
                int n = Math.Min(Buffer.ByteLength(rg[i]), rgb.Length - cb);
                Buffer.BlockCopy(rgb, cb, rg[i], 0, n);
                cb += n;
            }
            return true;
        }

        /// <summary>
        /// Removes the blobs szPre + i + szPost for i from iFirst up to iLast.
        /// </summary>
        public void DelBin(String szPre, String szPost, int iFirst, int iLast)
        {
            for (int i = iFirst; i <= iLast; i++)
                WriteBin(szPre + i + szPost, null);
        }

        /// <summary>
        /// Copies a blob from one store to another; false when the source has none.
        /// </summary>
        public static bool CopyBin(AppSettings cfgSrc, String szSrc, AppSettings cfgDest, String szDest)
        {
            if (cfgSrc == null || cfgDest == null)
                return false;
            string szFrom = cfgSrc.SzBin(szSrc);
            string szTo = cfgDest.SzBin(szDest);
            if (szFrom == null || szTo == null || !File.Exists(szFrom))
                return false;
            if (string.Equals(szFrom, szTo))
                return true;
            Directory.CreateDirectory(Path.GetDirectoryName(szTo));
            File.Copy(szFrom, szTo, true);
            return true;
        }
    }
}
