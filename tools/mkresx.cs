// Writes the .resx files that hold the resources the designer code reads through
// ComponentResourceManager.GetObject. The art is missing, so every image, icon and image list entry
// is a blank (transparent) placeholder of the right kind. Run with Mono:
//   mcs tools/mkresx.cs -r:System.Windows.Forms -r:System.Drawing -out:/tmp/mkresx.exe
//   mono /tmp/mkresx.exe src src
// The first argument is the source folder to scan, the second the folder for <Class>.resx.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// Serializes as an ImageListStreamer whose Data is built here; Mono cannot serialize its own.
/// </summary>
[Serializable]
class ImageListData : ISerializable
{
    /// <summary>
    /// Raw bytes that become the ImageListStreamer's "Data" value: "MSFt" followed by the
    /// run-length pairs that ImageList builds.
    /// </summary>
    public byte[] data;
    public void GetObjectData(SerializationInfo info, StreamingContext ctx)
    {
        // SetType makes BinaryFormatter record ImageListStreamer as the type, so the resource
        // reader rebuilds an ImageListStreamer from "Data" and never needs ImageListData.
        info.SetType(typeof(ImageListStreamer));
        info.AddValue("Data", data);
    }
}

class MkResx
{
    /// <summary>
    /// One resource key the designer code reads: szName is the key, szKind picks the payload, and
    /// c, cx, cy are set only for "list" entries (image count and image size).
    /// </summary>
    class Entry { public string szName, szKind; public int c, cx, cy; }

    /// <summary>
    /// Returns a complete BMP file, file header included, because the image list stream embeds
    /// whole bitmap files.
    /// </summary>
    static byte[] Bmp(Bitmap b)
    {
        MemoryStream ms = new MemoryStream();
        b.Save(ms, ImageFormat.Bmp);
        return ms.ToArray();
    }

    /// <summary>
    /// The image list stream: "MSFt", then run-length pairs (count, byte) of the list header, the
    /// strip of images (4 a row) and its mask. The mask is all set and the back color is none, so
    /// every pixel is transparent.
    /// </summary>
    static byte[] ImageList(int c, int cx, int cy)
    {
        // Rounds up to whole rows of 4: c = 5 gives 2 rows, an 8 by 2 image grid. c is always at
        // least 1 here, because Main sets it to a key index plus one or to 1.
        int rows = (c + 3) / 4;
        Bitmap strip = new Bitmap(4 * cx, rows * cy, PixelFormat.Format24bppRgb);
        using (Graphics g = Graphics.FromImage(strip)) g.Clear(Color.Black);
        Bitmap mask = new Bitmap(4 * cx, rows * cy, PixelFormat.Format24bppRgb);
        using (Graphics g = Graphics.FromImage(mask)) g.Clear(Color.White);

        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // Header fields in order: two fixed words, the count twice, 4 (the images per strip row),
        // cx, cy, an all-ones back color, a flags word, then four shorts of -1.
        w.Write((ushort)0x4C49); w.Write((ushort)0x101);
        w.Write((ushort)c); w.Write((ushort)c); w.Write((ushort)4);
        w.Write((ushort)cx); w.Write((ushort)cy);
        w.Write(0xFFFFFFFFu);
        w.Write((ushort)0x21);
        for (int i = 0; i < 4; i++) w.Write((short)-1);
        w.Write(Bmp(strip));
        w.Write(Bmp(mask));
        w.Flush();
        byte[] raw = ms.ToArray();

        MemoryStream o = new MemoryStream();
        o.Write(Encoding.ASCII.GetBytes("MSFt"), 0, 4);
        // Each run of equal bytes becomes a pair (length, byte), with the length capped at 255 so
        // it fits in one byte. Bytes 00 00 00 07 give (3, 00) (1, 07).
        for (int i = 0; i < raw.Length; )
        {
            int n = 1;
            while (i + n < raw.Length && raw[i + n] == raw[i] && n < 255) n++;
            o.WriteByte((byte)n);
            o.WriteByte(raw[i]);
            i += n;
        }
        ImageListData d = new ImageListData();
        d.data = o.ToArray();
        return Serialize(d);
    }

    static byte[] Serialize(object o)
    {
        MemoryStream ms = new MemoryStream();
        new BinaryFormatter().Serialize(ms, o);
        return ms.ToArray();
    }

    /// <summary>
    /// Used for every plain image key, always 16 by 16, whatever size the form shows it at.
    /// </summary>
    static byte[] Png(int cx, int cy)
    {
        Bitmap b = new Bitmap(cx, cy, PixelFormat.Format32bppArgb);
        using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Transparent);
        MemoryStream ms = new MemoryStream();
        b.Save(ms, ImageFormat.Png);
        return ms.ToArray();
    }

    /// <summary>
    /// An icon with a 16 and a 32 pixel image, both fully transparent (alpha 0, AND mask set).
    /// </summary>
    static byte[] Ico()
    {
        int[] rgcx = { 16, 32 };
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // ICO header: reserved 0, type 1 (icon), then the number of images.
        w.Write((ushort)0); w.Write((ushort)1); w.Write((ushort)rgcx.Length);
        // The first image starts after the 6-byte header and one 16-byte directory entry per
        // image: 6 + 16 * 2 = 38.
        int offset = 6 + 16 * rgcx.Length;
        List<byte[]> rgimg = new List<byte[]>();
        foreach (int cx in rgcx)
        {
            MemoryStream mi = new MemoryStream();
            BinaryWriter wi = new BinaryWriter(mi);
            // BITMAPINFOHEADER of 40 bytes. The height is twice the width because an ICO image
            // stacks the color bitmap and the AND mask.
            wi.Write(40); wi.Write(cx); wi.Write(cx * 2); wi.Write((ushort)1); wi.Write((ushort)32);
            wi.Write(0); wi.Write(0); wi.Write(0); wi.Write(0); wi.Write(0); wi.Write(0);
            // All-zero BGRA pixels, so alpha is 0 everywhere.
            wi.Write(new byte[cx * cx * 4]);
            // Mask rows are 1 bit per pixel, padded to 4 bytes: both 16 and 32 pixels give 4-byte
            // rows.
            int cbMaskRow = ((cx + 31) / 32) * 4;
            byte[] rgmask = new byte[cbMaskRow * cx];
            for (int i = 0; i < rgmask.Length; i++) rgmask[i] = 0xFF;
            wi.Write(rgmask);
            wi.Flush();
            rgimg.Add(mi.ToArray());
        }
        for (int i = 0; i < rgcx.Length; i++)
        {
            // Directory entry for the image: width and height as single bytes, then 0 colors and a
            // reserved 0. The images are 1128 and 4264 bytes, at offsets 38 and 1166.
            w.Write((byte)rgcx[i]); w.Write((byte)rgcx[i]); w.Write((byte)0); w.Write((byte)0);
            w.Write((ushort)1); w.Write((ushort)32);
            w.Write(rgimg[i].Length); w.Write(offset);
            offset += rgimg[i].Length;
        }
        foreach (byte[] rg in rgimg) w.Write(rg);
        w.Flush();
        return ms.ToArray();
    }

    static Size ListSize(string szList)
    {
        // Fixed sizes for two list names. "imgList2412" must be tested before the pattern, which
        // would read it as 2412 by 2412.
        if (szList == "imgInst") return new Size(73, 51);
        if (szList == "imgList2412") return new Size(24, 12);
        Match m = Regex.Match(szList, @"^imgList(\d+)$");
        // "imgList32" gives 32 by 32. Any name that matches neither rule gets 16 by 16.
        if (m.Success) { int n = int.Parse(m.Groups[1].Value); return new Size(n, n); }
        return new Size(16, 16);
    }

    static void Main(string[] args)
    {
        string szSrc = args[0], szOut = args[1];
        // class -> entries, in the order the code reads them
        SortedDictionary<string, List<Entry>> rgcls = new SortedDictionary<string, List<Entry>>(StringComparer.Ordinal);
        // Captures the class name after an optional global:: and Instrumentation. prefix. The
        // GetObject reads that follow are filed under this class.
        Regex reMgr = new Regex(@"ComponentResourceManager\(typeof\((?:global::)?(?:Instrumentation\.)?(\w+)\)\)");
        // Group 1 is the cast type (with or without extra parentheses), and group 2 is the
        // resource key passed to GetObject.
        Regex reGet = new Regex(@"\(\s*\(?\s*(?:global::)?([\w\.]+)\s*\)?\s*\(?\s*\w+\.GetObject\(""([^""]+)""\)");
        // Captures the image list field and a key index. The highest index plus one is taken as
        // the list's image count.
        Regex reKey = new Regex(@"(\w+)\.Images\.SetKeyName\((\d+),");

        string[] rgfile = Directory.GetFiles(szSrc, "*.cs");
        // Ordinal sorting makes the scan order, and with it the entry order, the same on every
        // run.
        Array.Sort(rgfile, StringComparer.Ordinal);
        foreach (string szFile in rgfile)
        {
            // Resets for each file. A GetObject line that comes before any
            // ComponentResourceManager line in the file is ignored.
            string szCls = null;
            Dictionary<string, int> rgcount = new Dictionary<string, int>();
            List<Entry> rgList = new List<Entry>();
            foreach (string szLine in File.ReadAllLines(szFile))
            {
                Match m = reMgr.Match(szLine);
                if (m.Success)
                {
                    szCls = m.Groups[1].Value;
                    if (!rgcls.ContainsKey(szCls)) rgcls[szCls] = new List<Entry>();
                }
                m = reKey.Match(szLine);
                if (m.Success)
                {
                    // SetKeyName(4, ...) gives 5. Only a larger value replaces the one already
                    // stored, so the order of the calls does not matter.
                    int n = int.Parse(m.Groups[2].Value) + 1;
                    int prev;
                    if (!rgcount.TryGetValue(m.Groups[1].Value, out prev) || prev < n) rgcount[m.Groups[1].Value] = n;
                }
                m = reGet.Match(szLine);
                if (m.Success && szCls != null)
                {
                    string szType = m.Groups[1].Value;
                    Entry e = new Entry();
                    e.szName = m.Groups[2].Value;
                    // The kind is decided by the end of the cast type name, so namespace-qualified
                    // and short forms match alike. Anything unrecognized becomes a bitmap.
                    if (szType.EndsWith("ImageListStreamer")) { e.szKind = "list"; rgList.Add(e); }
                    else if (szType.EndsWith("Icon")) e.szKind = "icon";
                    else if (szType.EndsWith("Encoding")) e.szKind = "encoding";
                    else if (szType.EndsWith("WebHeaderCollection")) e.szKind = "headers";
                    else if (szType.EndsWith("NameValueCollection")) e.szKind = "query";
                    else e.szKind = "image";
                    // A key read twice is stored once, and the first kind seen is kept.
                    if (!rgcls[szCls].Exists(x => x.szName == e.szName)) rgcls[szCls].Add(e);
                }
            }
            // Sizes and counts are filled in after the whole file is read, since the SetKeyName
            // calls come after the GetObject that loads the stream.
            foreach (Entry e in rgList)
            {
                // The list field is the part before the first dot: "imgList16.ImageStream" gives
                // "imgList16".
                string szList = e.szName.Substring(0, e.szName.IndexOf('.'));
                Size s = ListSize(szList);
                e.cx = s.Width; e.cy = s.Height;
                // Counts are per file, so a list only matches SetKeyName calls in its own file. A
                // list with none gets 1 image.
                e.c = rgcount.ContainsKey(szList) ? rgcount[szList] : 1;
            }
        }

        // FrmAbout reads its icon in a static field initializer that the scan above does not see.
        Action<string, string, string> extra = (szCls, szName, szKind) => {
            // Unlike the scan, this adds without checking for a key that is already there.
            if (!rgcls.ContainsKey(szCls)) rgcls[szCls] = new List<Entry>();
            Entry e = new Entry(); e.szName = szName; e.szKind = szKind;
            rgcls[szCls].Add(e);
        };
        extra("FrmAbout", "$this.Icon", "icon");

        // SortedDictionary gives one output file per class in ordinal order. A class whose code
        // makes a manager but reads nothing still gets a file holding only the headers.
        foreach (KeyValuePair<string, List<Entry>> kv in rgcls)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n");
            sb.Append("  <resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>\n");
            sb.Append("  <resheader name=\"version\"><value>2.0</value></resheader>\n");
            sb.Append("  <resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n");
            sb.Append("  <resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n");
            foreach (Entry e in kv.Value)
            {
                string szType = null, szMime;
                byte[] rg;
                switch (e.szKind)
                {
                    // Binary-serialized payloads carry their own type, so szType stays null and no
                    // type attribute is written.
                    case "list":
                        rg = ImageList(e.c, e.cx, e.cy);
                        szMime = "application/x-microsoft.net.object.binary.base64";
                        break;
                    case "icon":
                        // Byte-array payloads need the type attribute so the reader builds an Icon
                        // or Bitmap from the bytes.
                        rg = Ico();
                        szType = "System.Drawing.Icon, System.Drawing";
                        szMime = "application/x-microsoft.net.object.bytearray.base64";
                        break;
                    case "encoding":
                        rg = Serialize(new UTF8Encoding(false));
                        szMime = "application/x-microsoft.net.object.binary.base64";
                        break;
                    case "headers":
                        rg = Serialize(new System.Net.WebHeaderCollection());
                        szMime = "application/x-microsoft.net.object.binary.base64";
                        break;
                    case "query":
                        rg = Serialize(new System.Collections.Specialized.NameValueCollection());
                        szMime = "application/x-microsoft.net.object.binary.base64";
                        break;
                    default:
                        rg = Png(16, 16);
                        szType = "System.Drawing.Bitmap, System.Drawing";
                        szMime = "application/x-microsoft.net.object.bytearray.base64";
                        break;
                }
                // The key goes into an XML attribute, so it is escaped. The type and mimetype
                // values are constants.
                sb.Append("  <data name=\"" + System.Security.SecurityElement.Escape(e.szName) + "\"");
                if (szType != null) sb.Append(" type=\"" + szType + "\"");
                sb.Append(" mimetype=\"" + szMime + "\">\n    <value>");
                sb.Append(Convert.ToBase64String(rg));
                sb.Append("</value>\n  </data>\n");
            }
            sb.Append("</root>\n");
            // Overwrites any existing <Class>.resx in the output folder.
            File.WriteAllText(Path.Combine(szOut, kv.Key + ".resx"), sb.ToString());
            Console.WriteLine(kv.Key + ".resx: " + kv.Value.Count);
        }
    }
}
