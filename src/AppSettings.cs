/*
 * Keeps program settings as key/value pairs in the appSettings section of a .NET Configuration
 * object held in conf, and converts fonts, dates, points, sizes, colors, numbers, lists and combo
 * box contents to and from strings. The static OpenLast, OpenDefault and OpenTemp factories point
 * an instance at fixed files under the local application data folder, while the constructor passes
 * its argument straight to Open. Nearly every reader and writer first checks conf and does
 * nothing, or returns a default, null or false, when it is null. Lists are kept as one
 * comma-separated value and numbers as invariant-culture text, so the two formats must agree.
 * Dispose leads to Close through DisposeManaged.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using System.Globalization;
using Microsoft.Win32;
using System.Drawing;

namespace Instrumentation
{
    public partial class AppSettings : IDisposable
    {
        /// <summary>
        /// Invariant culture keeps numbers such as 1.5 as "1.5", never "1,5", so a decimal comma
        /// can never be mistaken for the list separator that GetArray splits on.
        /// </summary>
        public static System.Globalization.CultureInfo Culture = CultureInfo.InvariantCulture;
        
        /// <summary>
        /// Configuration that every reader and writer works on; while it is null, setters return
        /// false or 0 and getters return null or the caller's default.
        /// </summary>
        public System.Configuration.Configuration conf;
        public string szFileName;
        public string szZipDir;
        public int nFiles;
        public int nBytes;
        public int SaveData;

        public String SFileName() { string ret = szFileName; return ret; }
        
        public AppSettings(string szFile)
        {
            // SaveData is 2 for a plain instance, and the Open* factories raise it to 3 after
            // opening.
            SaveData = 2;
            Open(szFile, false);
        }

        void DisposeManaged() {
            Close();
        }

        public static AppSettings OpenLast()
        {
            AppSettings sett = null;
            sett = new AppSettings("");
            // When the first Open returns false, Open runs again on the name held in szFileName
            // with true as the second argument; the same fallback is used in OpenDefault.
            if (!sett.Open(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calritor\\WaveForms\\" + "Last.config", false)) sett.Open(sett.SFileName(),true);
            sett.SaveData = 3;
            return sett;
        }

        public static AppSettings OpenDefault()
        {
            AppSettings sett = null;
            sett = new AppSettings("");
            if (!sett.Open(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calritor\\WaveForms\\" + "Default.config", false)) sett.Open(sett.SFileName(),true);
            sett.SaveData = 3;
            return sett;
        }

        public static AppSettings OpenTemp()
        {
            AppSettings sett = null;
            sett = new AppSettings("");
            // Unlike OpenLast and OpenDefault, Temp.config is opened only once, always with true
            // as the second argument.
            sett.Open(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calritor\\WaveForms\\" + "Temp.config", true);
            sett.SaveData = 3;
            return sett;
        }

        public static AppSettings OpenFactory()
        {
            // Passes null as the file name, where the other factories pass an empty string before
            // calling Open themselves.
            AppSettings sett = new AppSettings(null);
            return sett;
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns zero or less, writing only the cnt bytes
        /// actually read, and returns the total copied; a 10000-byte source takes three reads of
        /// 4096, 4096 and 1808 bytes.
        /// </summary>
        static int CopyStream(Stream source, Stream target)
        {
            int cnt;
            byte[] buffer = null;
            buffer = new byte[4096];
            cnt = 0;
            int total = 0;
            while(true) { 
                cnt = source.Read(buffer, 0, buffer.Length);
                if (cnt <= 0) break;
                target.Write(buffer, 0, cnt);
                total += cnt;
            }
            return total;
        }

        /// <summary>
        /// Reopens the current file with true as the second argument, as the factories do when
        /// their first Open fails.
        /// </summary>
        public void Erase() { Open(szFileName, true); }

        /// <summary>
        /// After Remove, any entry still found under the key has its value blanked to an empty
        /// string.
        /// </summary>
        public void RemoveKey(string szKey) { if (conf == null) return; if (conf.AppSettings.Settings[szKey] != null) conf.AppSettings.Settings.Remove(szKey); if(conf.AppSettings.Settings[szKey]!=null) conf.AppSettings.Settings[szKey].Value = "";  }
        /// <summary>
        /// The key list is copied into an array before the loop, so removals do not disturb the
        /// iteration; matching is a case-insensitive prefix test, so "plot." also removes
        /// "Plot.Color".
        /// </summary>
        public void RemoveKeys(string szKey) { if (conf == null) return; string[] rgkey = conf.AppSettings.Settings.AllKeys; for (int i = 0; i < rgkey.Length; i++) if (rgkey[i].StartsWith(szKey, StringComparison.OrdinalIgnoreCase)) RemoveKey(rgkey[i]); }

        /// <summary>
        /// Returns 0 without writing when conf is null, otherwise 1 after passing the
        /// invariant-culture text to AddValue.
        /// </summary>
        public int Add(String szKey, int i) { if (conf == null) return 0; int o; o = i; AddValue(szKey, o.ToString(Culture)); return 1; }
        /// <summary>
        /// Splits a font into six sibling keys, for example "axis.font.name" and "axis.font.size",
        /// with style, unit and charset stored as integers; with conf null each inner Set returns
        /// false.
        /// </summary>
        public void Set(String szKey, Font fnt)
        {
            Set(szKey + ".font.name", fnt.Name);
            Set(szKey + ".font.size", (double)fnt.Size);
            Set(szKey + ".font.style", (int)fnt.Style);
            Set(szKey + ".font.unit", (int)fnt.Unit);
            Set(szKey + ".font.gdicharset", (int)fnt.GdiCharSet);
            Set(szKey + ".font.gdiverticalfont", fnt.GdiVerticalFont);
        }

        /// <summary>
        /// MarshalAs U1 on these methods makes the bool cross interop as a single byte.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, DateTime st)
        {
            // Stored as seven comma-separated integers from year down to millisecond, the order
            // Get(String, DateTime) expects back.
            int[] rg = null; rg = new int[7]; rg[0] = st.Year; rg[1] = st.Month; rg[2] = st.Day; rg[3] = st.Hour; rg[4] = st.Minute; rg[5] = st.Second; rg[6] = st.Millisecond;
            return SetArray(szKey, rg);
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String key, SizeF p)
        {
            // A size is stored in the same two-value form as a point, Width then Height.
            PointF sz = new PointF(p.Width, p.Height);
            return Set(key, sz);
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String key, Size p)
        {
            Point sz = new Point(p);
            return Set(key, sz);
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, PointF p) { string[] rgs = null; rgs = new string[2]; rgs[0] = p.X.ToString(Culture); rgs[1] = p.Y.ToString(Culture); return SetArray(szKey, rgs); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, Point p) { string[] rgs = null; rgs = new string[2]; rgs[0] = p.X.ToString(Culture); rgs[1] = p.Y.ToString(Culture); return SetArray(szKey, rgs); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, Color c)
        {
            string[] rgsz = null;
            // Named colors are kept by name; others lose alpha and become "R,G,B", so
            // Color.FromArgb(10, 20, 30) is stored as "10,20,30".
            if (c.IsNamedColor) return Set(szKey, c.Name);
            rgsz = new string[3];
            byte b;
            rgsz[0] = c.R.ToString(Culture);
            b = c.G; rgsz[1] = b.ToString(Culture);
            b = c.B; rgsz[2] = b.ToString(Culture);

            return SetArray(szKey, rgsz);
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(string szKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool val) { return Set(szKey, "" + val); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, double val)
        {
            double o;
            o = val;
            return Set(szKey, "" + o.ToString(Culture));
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, long val) { return Set(szKey, "" + val); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, uint val)
        {
            uint o;
            o = val;
            return Set(szKey, o.ToString(Culture));
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, int val) { int o; o = val; return Set(szKey, o.ToString(Culture)); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, ComboBox cbo, int maxitems)
        {
            if (conf == null) return false;
            Set(szKey + ".text", cbo.Text);
            // Old items are removed first so a shorter list does not leave stale entries; at most
            // maxitems items are then passed one by one to AddValue under the ".items" key.
            RemoveKey(szKey + ".items");
            for (int i = 0; i < cbo.Items.Count && i < maxitems; i++) 
            AddValue(szKey + ".items", cbo.Items[i].ToString());
	        return true;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, ComboBox cbo) { return Set(szKey, cbo, 50); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Set(String szKey, String szVal)
        {
            if (conf == null) return false;
            // Updates an existing entry in place and adds one otherwise, so a key never appears
            // twice; false comes back only when conf is null.
            if (conf.AppSettings.Settings[szKey] != null) conf.AppSettings.Settings[szKey].Value = szVal;
            else conf.AppSettings.Settings.Add(szKey, szVal);
            return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetArray(String szKey, int[] rg)
	    {
	        int i;
	        if (conf == null) return false;

	        // The old value is removed before the null and empty checks, so a null or empty array
	        // leaves the key absent yet still returns true.
	        RemoveKey(szKey);

		    if (rg == null) return true;
	        int n = rg.Length; if (n == 0) return true;
	        
		    StringBuilder sb = new StringBuilder();
            for(i=0;i<n;i++)
            {
                string szsep;
                // Separator is left off the last element, so {3, 5, 8} becomes "3,5,8".
                if(i == n-1) szsep = ""; else szsep = ",";
                int o;
                o = rg[i];
                sb.Append(o.ToString(Culture) + szsep);
            }
            return Set(szKey, sb.ToString());
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetArray(String szKey, System.ComponentModel.BindingList<int> rgVal)
	    {
	        int i;
	        if (conf == null) return false;

	        // Each element is passed to AddValue under the same key after the old value is
	        // removed; an empty list leaves the key absent.
	        RemoveKey(szKey);
            for (i = 0; i < rgVal.Count; i++) 
            {
                int o;
                o = rgVal[i];
                AddValue(szKey, o.ToString(Culture));
            }
            return true;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetArray(String szKey, System.ComponentModel.BindingList<double> rgVal)
        {
            int i;
            if (conf == null) return false;

            RemoveKey(szKey);
            for (i = 0; i < rgVal.Count; i++)
            {
                double o;
                o = rgVal[i];
                AddValue(szKey, o.ToString(Culture));
            }
            return true;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetArray(String szKey, System.ComponentModel.BindingList<string> rgszVal)
        {
            int i;
            if (conf == null) return false;
            
            RemoveKey(szKey);
            // A null list behaves like an empty one: the key is removed and true is returned.
            for (i = 0; rgszVal != null && i < rgszVal.Count; i++) AddValue(szKey, rgszVal[i]);
            return true;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetArray(String szKey, String[] rgszVal)
        {
            int i;
            if (conf == null) return false;
            
            RemoveKey(szKey);
            for (i = 0; rgszVal != null && i < rgszVal.Length; i++) AddValue(szKey, rgszVal[i]);
            return true;
        }

        public DateTime Get(String szKey, DateTime stdef)
        {
            int[] rg = GetArrayInt(szKey);
            // Anything but exactly seven integers falls back to stdef; seven values out of range
            // make the DateTime constructor throw.
            if (rg == null || rg.Length != 7) return stdef;
            return new DateTime(rg[0], rg[1], rg[2], rg[3], rg[4], rg[5], rg[6]);
        }
        /// <summary>
        /// The default travels through the PointF overload as Width and Height, then is turned back
        /// into a SizeF.
        /// </summary>
        public SizeF Get(String key, SizeF pdef) { SizeF ret; PointF sz = new PointF(pdef.Width, pdef.Height); sz = Get(key, sz); ret = new SizeF(sz); return ret; }
        public Size Get(String key, Size pdef) { Size ret; Point sz = new Point(pdef); sz = Get(key, sz); ret = new Size(sz); return ret; }
        public String Get(String szKey)
	    {
            if (conf == null) return null;
            KeyValueConfigurationElement el = null;
            el = conf.AppSettings.Settings[szKey];
            // A missing key gives null, but a stored empty string is returned as an empty string.
            if (el == null) return null;
            return el.Value;
        }

        public String Get(String szKey, String szDef)
        {
            // Unlike Get(String), a missing key or null conf yields szDef instead of null.
            if (conf == null) return szDef;
            KeyValueConfigurationElement el = null;
            el = conf.AppSettings.Settings[szKey];
            if (el == null) return szDef;
            return el.Value;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Get(String szKey, ComboBox cbo, int id0None1Dir2File, String szDef)
        {
            string[] rgs = null;
            int i;
            string szTmp = null;

            // Items are cleared even when nothing is stored, so the box ends empty of items when
            // the key or conf is missing.
            cbo.Items.Clear();

            rgs = GetArray(szKey + ".items");
            if (rgs != null)
            {
                if (id0None1Dir2File == 1)
                {
                    // Mode 1 keeps only entries naming existing directories, and all modes skip
                    // duplicates.
                    for (i = 0; i < rgs.Length; i++) { if (!cbo.Items.Contains(rgs[i]) && Directory.Exists(rgs[i])) cbo.Items.Add(rgs[i]); }
                }
                else if (id0None1Dir2File == 2)
                {
                    for (i = 0; i < rgs.Length; i++)
                    {
                        szTmp = rgs[i];
                        // A "US:" prefix is stripped only for the File.Exists test; the item is
                        // added with the prefix kept.
                        if (szTmp.StartsWith("US:")) szTmp = szTmp.Substring(3);
                        if (!cbo.Items.Contains(rgs[i]) && File.Exists(szTmp))
                            cbo.Items.Add(rgs[i]);
                    }
                }
                else
                {
                    for (i = 0; i < rgs.Length; i++) { if (!cbo.Items.Contains(rgs[i])) cbo.Items.Add(rgs[i]); }
                }
            }
            cbo.Text = Get(szKey + ".text", cbo.Text);
            // When the restored text matches no item, SelectedIndex stays negative and szDef
            // replaces it.
            if (cbo.SelectedIndex < 0) cbo.Text = szDef;
            return true;
        }

        /// <summary>
        /// Splits the stored value on commas, so an empty value gives one empty element and any
        /// element that itself contains a comma comes back as two.
        /// </summary>
        public String[] GetArray(String szKey) { if (conf == null) return null; KeyValueConfigurationElement el = null; el = conf.AppSettings.Settings[szKey]; if (el == null) return null; char[] rgch = null; rgch = new char[1]; rgch[0] = ','; return el.Value.Split(rgch); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool DelKeys(String keyStart, String[] rgkey) {
            int i, j;
            if (conf == null) return true;
            // Only non-empty names are removed, each as keyStart joined to the name; true is
            // returned even when conf is null.
            for (i = 0; i < conf.AppSettings.Settings.Count; i++) for (j = 0; j < rgkey.Length; j++) if (rgkey[j]!=null && rgkey[j]!="")conf.AppSettings.Settings.Remove(keyStart + rgkey[j]);
            return true;
        }

        /// <summary>
        /// Only the disposing path does any work, by calling DisposeManaged, which in turn calls
        /// Close.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) { if (disposing) DisposeManaged(); }
	    public void Dispose()    {   Dispose(true);    GC.SuppressFinalize(this);    }
    }
}
