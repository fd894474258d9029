using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Application-wide helpers and globals: images, help, the loader window, the settings
    /// stores, number formatting, rulers, dialogs and bit and memory helpers.
    /// </summary>
    public static partial class Utils
    {
        /* ---- globals ---------------------------------------------------------------------- */

        public static UCImgList imgList;
        public static HelpText Helper;
        public static FrmLoader frmLoader;
        /// <summary>
        /// Owner for dialogs shown by the instruments; the main window.
        /// </summary>
        public static Form MainWindow;

        /// <summary>
        /// "No limits" mode: raises instrument caps (views, markers, channels, ranges).
        /// </summary>
        public static bool AttilaTheHun = false;
        public static bool NoLogo = false;

        /// <summary>
        /// Settings stores (AppSettings.OpenLast, OpenDefault, OpenTemp, OpenFactory), opened by
        /// the start-up before any window is built, because Stick's static constructor already
        /// reads cfgLast.
        /// </summary>
        public static AppSettings cfgLast;
        public static AppSettings cfgDefault;
        public static AppSettings cfgTemp;
        public static AppSettings cfgFactory;

        /// <summary>
        /// Screen resolution in dots per inch, pdpi = dpi / 96 and the width of a side ruler
        /// panel. The start-up sets them from the screen; these are the values at 96 dpi.
        /// </summary>
        public static int dpi = 96;
        public static double pdpi = 1.0;
        public static int WRuler = 60;

        public static Random Rnd = new Random();

        /// <summary>
        /// The home page address; none is known, so GoToHomePage says so.
        /// </summary>
        public static string szHomePage = "";

        /* ---- settings --------------------------------------------------------------------- */

        /// <summary>
        /// Picks the store a part of an instrument loads from. When the part is switched off in
        /// the load options (key in cfgLast, e.g. "osc.load.channels") the temporary store is
        /// used, which leaves the part at its defaults or current state.
        /// </summary>
        public static AppSettings WhichSettings(AppSettings cfg, string szKey, bool fDef)
        {
            if (!cfgLast.Get(szKey, fDef))
                return cfgTemp;
            return cfg;
        }

        /// <summary>
        /// Saves the window's normal bounds and state under key.location, key.size and
        /// key.state.
        /// </summary>
        public static void SaveConfigWindow(Form frm, AppSettings cfg, string szKey)
        {
            if (frm == null || cfg == null)
                return;
            Rectangle rc = frm.WindowState == FormWindowState.Normal ? frm.Bounds : frm.RestoreBounds;
            cfg.Set(szKey + ".location", rc.Location);
            cfg.Set(szKey + ".size", rc.Size);
            cfg.Set(szKey + ".state", frm.WindowState == FormWindowState.Maximized ? 1 : 0);
        }

        /// <summary>
        /// Restores what SaveConfigWindow wrote; a window without saved bounds gets szDef and
        /// keeps its position. A saved position that lies on no screen is not used.
        /// </summary>
        public static void LoadConfigWindow(Form frm, AppSettings cfg, string szKey, Size szDef)
        {
            if (frm == null || cfg == null)
                return;
            Size sz = cfg.Get(szKey + ".size", szDef);
            if (sz.Width <= 0 || sz.Height <= 0)
                sz = szDef;
            frm.Size = sz;
            if (cfg.Get(szKey + ".location") != null)
            {
                Point pt = cfg.Get(szKey + ".location", frm.Location);
                Rectangle rc = new Rectangle(pt, sz);
                bool fOnScreen = false;
                foreach (Screen scr in Screen.AllScreens)
                    if (scr.WorkingArea.IntersectsWith(rc))
                        fOnScreen = true;
                if (fOnScreen)
                {
                    frm.StartPosition = FormStartPosition.Manual;
                    frm.Location = pt;
                }
            }
            if (cfg.Get(szKey + ".state", 0) == 1)
                frm.WindowState = FormWindowState.Maximized;
        }

        /* ---- number format ---------------------------------------------------------------- */

        /// <summary>
        /// True: numbers are written and read in the English (US) format, as when settings and
        /// formulas are saved; false: in the system format.
        /// </summary>
        public static bool FNumberFormat = false;

        public static CultureInfo NumberFormat
        {
            get { return FNumberFormat ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture; }
        }

        static string[] rgszPrefix = { "p", "n", "u", "m", "", "k", "M", "G", "T" };

        /// <summary>
        /// The power of 1000 in which a value is shown: 1500 gives 1 (k), 0.002 gives -1 (m).
        /// Zero gives 0; the result stays within the prefixes p..T.
        /// </summary>
        public static double FindScale(double value)
        {
            double a = Math.Abs(value);
            if (a == 0 || double.IsNaN(a) || double.IsInfinity(a))
                return 0;
            // The small margin keeps 999.9999999 from dropping one scale through rounding.
            double p3 = Math.Floor(Math.Log10(a) / 3 + 1e-9);
            return Math.Max(-4, Math.Min(4, p3));
        }

        /// <summary>
        /// Units shown without metric prefixes.
        /// </summary>
        static bool FNoPrefix(string szUnit)
        {
            return szUnit == "%" || szUnit.StartsWith("dB") || szUnit.StartsWith("\u00B0");
        }

        /// <summary>
        /// Scales v for display: returns the scaled number and sets szUnit to the prefix and unit.
        /// Seconds of a minute or more are shown in minutes or hours.
        /// </summary>
        static double ScaleValue(double v, ref string szUnit, out double mul)
        {
            if (szUnit == null)
                szUnit = "";
            if ((szUnit == "s" || szUnit == "sec") && Math.Abs(v) >= 60 && !double.IsInfinity(v))
            {
                mul = Math.Abs(v) >= 3600 ? 3600 : 60;
                szUnit = mul == 3600 ? "hr" : "min";
                return v / mul;
            }
            if (FNoPrefix(szUnit))
            {
                mul = 1;
                return v;
            }
            double p3 = FindScale(v);
            mul = Math.Pow(1000, p3);
            szUnit = rgszPrefix[(int)p3 + 4] + szUnit;
            return v / mul;
        }

        /// <summary>
        /// Formats v with a metric prefix and unit, with up to cDec decimals; fTrim drops trailing
        /// zeros.
        /// </summary>
        static string SzValue(double v, double prec, int cDecDef, bool fTrim, string szUnit, CultureInfo ci)
        {
            if (ci == null)
                ci = NumberFormat;
            if (szUnit == null)
                szUnit = "";
            if (double.IsNaN(v) || double.IsInfinity(v))
                return v.ToString(ci) + " " + szUnit;
            string szU = szUnit;
            double mul;
            double d = ScaleValue(v, ref szU, out mul);
            int cDec = cDecDef;
            if (prec > 0 && !double.IsInfinity(prec))
                cDec = (int)Math.Ceiling(-Math.Log10(prec / mul) - 1e-9);
            cDec = Math.Max(0, Math.Min(cDec, 9));
            d = Math.Round(d, cDec);
            // Rounding can carry into the next scale, e.g. 999.9996 with 3 decimals gives 1 k.
            if (Math.Abs(d) >= 1000 && mul != 60 && mul != 3600 && FindScale(d * mul) > FindScale(v))
                return SzValue(d * mul, prec, cDecDef, fTrim, szUnit, ci);
            if (d == 0)
                d = 0; // no "-0"
            string szFmt = "0";
            if (cDec > 0)
                szFmt += "." + new string(fTrim ? '#' : '0', cDec);
            return d.ToString(szFmt, ci) + " " + szU;
        }

        /// <summary>
        /// Formats v with a metric prefix and unit, to the resolution prec: NiceValue(0.0012345,
        /// 1e-6, "V") gives "1.235 mV".
        /// </summary>
        public static string NiceValue(double v, double prec, string szUnit)
        {
            return SzValue(v, Math.Abs(prec), 3, false, szUnit, null);
        }

        /// <summary>
        /// Rounds v to the decade of prec: NiceValue(1.23456, 0.002) gives 1.235.
        /// </summary>
        public static double NiceValue(double v, double prec)
        {
            prec = Math.Abs(prec);
            if (prec == 0 || double.IsNaN(prec) || double.IsInfinity(prec) || double.IsNaN(v) || double.IsInfinity(v))
                return v;
            double p = Math.Pow(10, Math.Floor(Math.Log10(prec)));
            if (p >= 1)
                return Math.Round(v / p) * p;
            // Rounding to decimals avoids results like 1.2350000000000001.
            return Math.Round(v, Math.Min(15, (int)Math.Round(-Math.Log10(p))));
        }

        /// <summary>
        /// The text of an OOValue, whose value is the full span of the screen: three decimals in
        /// the value's own scale, trailing zeros dropped; PerDivision shows a tenth of it (10
        /// divisions) with "/div", PlusMinus half of it with a leading "±". A null culture means
        /// NumberFormat.
        /// </summary>
        public static string NiceValue(double v, TValueStyle style, string szExt, CultureInfo ci)
        {
            if (style == TValueStyle.PerDivision)
                v /= 10;
            else if (style == TValueStyle.PlusMinus)
                v /= 2;
            string sz = SzValue(v, 0, 3, true, szExt, ci);
            if (style == TValueStyle.PerDivision)
                sz += "/div";
            else if (style == TValueStyle.PlusMinus)
                sz = "\u00B1" + sz;
            return sz.TrimEnd();
        }

        /// <summary>
        /// Formats v with a metric prefix and unit and at most cDec decimals, trailing zeros
        /// dropped: NiceValue2(1e8, 2, "Hz") gives "100 MHz".
        /// </summary>
        public static string NiceValue2(double v, int cDec, string szUnit)
        {
            return SzValue(v, 0, cDec, true, szUnit, null);
        }

        /// <summary>
        /// Rounds v to cDigits significant digits: NiceValueN(1234.5, 3) gives 1230.
        /// </summary>
        public static double NiceValueN(double v, int cDigits)
        {
            if (v == 0 || double.IsNaN(v) || double.IsInfinity(v))
                return v;
            double p = Math.Floor(Math.Log10(Math.Abs(v))) + 1 - cDigits;
            if (p >= 0)
                return Math.Round(v / Math.Pow(10, p)) * Math.Pow(10, p);
            return Math.Round(v, Math.Min(15, (int)-p));
        }

        public static double NiceValueN(double v)
        {
            return NiceValueN(v, 3);
        }

        /// <summary>
        /// The smallest value of the 1-2-5 series (..., 0.5, 1, 2, 5, 10, ...) not below |v|,
        /// with the sign of v: 3.3 gives 5, -0.4 gives -0.5.
        /// </summary>
        public static double Find125(double v)
        {
            double a = Math.Abs(v);
            if (a == 0 || double.IsNaN(a) || double.IsInfinity(a))
                return v;
            double p = Math.Pow(10, Math.Floor(Math.Log10(a)));
            double m = a / p;
            // The margin keeps values that are already in the series (up to rounding) in place.
            if (m <= 1 * (1 + 1e-9)) m = 1;
            else if (m <= 2 * (1 + 1e-9)) m = 2;
            else if (m <= 5 * (1 + 1e-9)) m = 5;
            else m = 10;
            return Math.Sign(v) * m * p;
        }

        /// <summary>
        /// Find125 for times: above 50 s the series runs in minutes, above 50 min in hours, so
        /// 55 s gives 1 min and 100 min gives 2 hours.
        /// </summary>
        public static double Find125Time(double v)
        {
            double a = Math.Abs(v);
            if (a > 50 * 60)
                return Find125(v / 3600) * 3600;
            if (a > 50)
                return Find125(v / 60) * 60;
            return Find125(v);
        }

        /// <summary>
        /// Reads the leading number of a text such as "1.5 kHz", "-3 dB" or "12 @ 5 kHz" with
        /// its metric prefix; NaN when the text starts with no number.
        /// </summary>
        public static double ParseValue(string sz)
        {
            if (string.IsNullOrEmpty(sz))
                return double.NaN;
            string s = sz.Trim();
            string szDec = NumberFormat.NumberFormat.NumberDecimalSeparator;
            int i = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
                sb.Append(s[i++]);
            bool fDigit = false, fFrac = false;
            for (; i < s.Length; i++)
            {
                if (char.IsDigit(s[i]))
                {
                    sb.Append(s[i]);
                    fDigit = true;
                }
                else if (!fFrac && (s[i] == '.' || string.CompareOrdinal(s, i, szDec, 0, szDec.Length) == 0))
                {
                    sb.Append('.');
                    fFrac = true;
                    i += (s[i] == '.' ? 1 : szDec.Length) - 1;
                }
                else if ((s[i] == 'e' || s[i] == 'E') && fDigit && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < s.Length && char.IsDigit(s[i + 2]))))
                {
                    sb.Append('E').Append(s[++i]);
                    while (i + 1 < s.Length && char.IsDigit(s[i + 1]))
                        sb.Append(s[++i]);
                }
                else
                    break;
            }
            double d;
            if (!fDigit || !double.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return double.NaN;
            string szRest = s.Substring(i).TrimStart();
            if (szRest.StartsWith("min"))
                return d * 60;
            if (szRest.StartsWith("hr") || szRest == "h")
                return d * 3600;
            // A prefix counts only when a unit follows it ("5 ms") or it stands alone ("10k").
            if (szRest.Length >= 1 && (szRest.Length == 1 || char.IsLetter(szRest[1]) || szRest[1] == '%' || szRest[1] == '\u00B0'))
            {
                int k = "pnu\u00B5mkKMGT".IndexOf(szRest[0]);
                double[] rgMul = { 1e-12, 1e-9, 1e-6, 1e-6, 1e-3, 1e3, 1e3, 1e6, 1e9, 1e12 };
                if (k >= 0 && !(szRest[0] == 'm' && szRest.Length == 1))
                    d *= rgMul[k];
            }
            return d;
        }

        /// <summary>
        /// Sets an up-down control to v, kept within its limits.
        /// </summary>
        public static void NumValue(NumericUpDown num, double v)
        {
            if (num == null || double.IsNaN(v))
                return;
            decimal d;
            if (v >= (double)num.Maximum)
                d = num.Maximum;
            else if (v <= (double)num.Minimum)
                d = num.Minimum;
            else
                d = (decimal)v;
            num.Value = d;
        }

        /// <summary>
        /// Takes the number typed into an up-down control (sender), as .NET does when the box
        /// loses the focus; text that is no number gives back the last good value. Mono takes it
        /// only on Return, and a Value read misses the first edit after the box set its text.
        /// </summary>
        public static void NumTyped(object sender, EventArgs e)
        {
            typeof(UpDownBase).GetMethod("ValidateEditText", System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic).Invoke(sender, null);
        }

        /// <summary>
        /// Samples shown of a capture of n samples; the same steps as the scope's.
        /// </summary>
        public static int DisplaySamples(int n)
        {
            return OOScopeDatCfg.get_DisplaySamples(n);
        }

        /// <summary>
        /// The acquisition time stamp as date and time with milliseconds.
        /// </summary>
        public static string SFormatSystemTime(_SYSTEMTIME st)
        {
            DateTime dt = st;
            return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /* ---- drawing ---------------------------------------------------------------------- */

        public static void DrawString(Graphics g, string sz, Font fnt, Brush br, float x, float y)
        {
            g.DrawString(sz, fnt, br, x, y);
        }

        /// <summary>
        /// Text of a ruler label: the value to a tenth of the step, trailing zeros dropped.
        /// </summary>
        static string SzRuler(double v, double step, string szUnit)
        {
            // A label reads to a tenth of a division, so a range that is off by a sample still
            // reads -5 ms, 0 s, 5 ms.
            v = NiceValue(v, Math.Abs(step) / 10);
            if (Math.Abs(v) < Math.Abs(step) * 1e-6)
                v = 0;
            return SzValue(v, Math.Abs(step) / 1000, 3, true, szUnit, null).TrimEnd();
        }

        /// <summary>
        /// Draws labels at the given fractions f (0..1) of the ruler: dir 0 is a vertical ruler of
        /// height h (f = 0 at the top, labels only, the plot's grid marks the levels), dir 1 a
        /// horizontal ruler of width w (f = 0 at the left) with a tick over each label. Label i
        /// sits at rgf[i] and reads rgv[i]. Labels that would overlap the previous one are
        /// skipped.
        /// </summary>
        static void DrawTicks(Graphics g, int dir, int w, int h, Font fnt, Brush br, double[] rgf, double[] rgv, double step, string szUnit, bool fMinor)
        {
            int cTick = 3 * dpi / 96;
            using (Pen pen = new Pen(br))
            {
                float last = float.MinValue;
                for (int i = 0; i < rgf.Length; i++)
                {
                    string sz = SzRuler(rgv[i], step, szUnit);
                    SizeF s = g.MeasureString(sz, fnt);
                    if (dir == 0)
                    {
                        float y = (float)(rgf[i] * h);
                        float yt = Math.Max(0, Math.Min(h - s.Height, y - s.Height / 2));
                        if (yt >= last)
                        {
                            g.DrawString(sz, fnt, br, 2, yt);
                            last = yt + s.Height;
                        }
                    }
                    else
                    {
                        float x = (float)(rgf[i] * w);
                        g.DrawLine(pen, x, 0, x, cTick);
                        if (fMinor && i + 1 < rgf.Length)
                            for (int j = 1; j < 5; j++)
                            {
                                float xm = (float)((rgf[i] + (rgf[i + 1] - rgf[i]) * j / 5) * w);
                                g.DrawLine(pen, xm, 0, xm, cTick / 2 + 1);
                            }
                        float xt = Math.Max(0, Math.Min(w - s.Width, x - s.Width / 2));
                        if (xt >= last)
                        {
                            g.DrawString(sz, fnt, br, xt, cTick);
                            last = xt + s.Width + 4;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ten divisions; ticks follow tick from..to, labels read label from..to.
        /// </summary>
        static void DrawRuler10(Graphics g, int dir, int w, int h, Font fnt, Brush br, double dTickFrom, double dTickTo, double dFrom, double dTo, string szUnit, bool fMinor)
        {
            double[] rgf = new double[11];
            double[] rgv = new double[11];
            for (int i = 0; i <= 10; i++)
            {
                rgf[i] = i / 10.0;
                // The tick value at this division, mapped onto the label range.
                double t = dTickFrom + (dTickTo - dTickFrom) * i / 10.0;
                rgv[i] = dTickTo == dTickFrom ? dFrom : dFrom + (dTo - dFrom) * (t - dTickFrom) / (dTickTo - dTickFrom);
            }
            DrawTicks(g, dir, w, h, fnt, br, rgf, rgv, (dTo - dFrom) / 10, szUnit, fMinor);
        }

        /// <summary>
        /// A ruler of ten divisions reading dFrom at the top (dir 0) or left (dir 1) to dTo.
        /// </summary>
        public static void DrawRuler(Graphics g, int dir, int w, int h, Font fnt, Brush br, double dFrom, double dTo, string szUnit)
        {
            DrawRuler10(g, dir, w, h, fnt, br, dFrom, dTo, dFrom, dTo, szUnit, false);
        }

        /// <summary>
        /// As above; fMinor adds four minor ticks in each division of a horizontal ruler.
        /// </summary>
        public static void DrawRuler(Graphics g, int dir, int w, int h, Font fnt, Brush br, bool fMinor, double dFrom, double dTo, string szUnit)
        {
            DrawRuler10(g, dir, w, h, fnt, br, dFrom, dTo, dFrom, dTo, szUnit, fMinor);
        }

        /// <summary>
        /// Ticks placed by the display range dTickFrom..dTickTo, labelled from the real range
        /// dFrom..dTo.
        /// </summary>
        public static void DrawRuler(Graphics g, int dir, int w, int h, Font fnt, Brush br, double dTickFrom, double dTickTo, double dFrom, double dTo, string szUnit)
        {
            DrawRuler10(g, dir, w, h, fnt, br, dTickFrom, dTickTo, dFrom, dTo, szUnit, false);
        }

        /// <summary>
        /// A horizontal (or vertical) ruler with a tick every dSpan of the length, from the
        /// fraction fStart to fEnd; the label at fraction f reads dFrom + (dTo - dFrom) * f.
        /// </summary>
        public static void DrawRuler(Graphics g, int dir, int w, Font fnt, Brush br, double dFrom, double dTo, string szUnit, double dSpan, double fStart, double fEnd)
        {
            if (dSpan <= 0)
                return;
            int n = (int)Math.Floor((fEnd - fStart) / dSpan + 1e-9) + 1;
            if (n <= 0)
                return;
            double[] rgf = new double[n];
            double[] rgv = new double[n];
            for (int i = 0; i < n; i++)
            {
                rgf[i] = fStart + dSpan * i;
                rgv[i] = dFrom + (dTo - dFrom) * rgf[i];
            }
            DrawTicks(g, dir, w, w, fnt, br, rgf, rgv, (dTo - dFrom) * dSpan, szUnit, false);
        }

        /// <summary>
        /// Hue, saturation and lightness (0..1) to an opaque colour.
        /// </summary>
        public static Color HSL2RGB(double h, double s, double l)
        {
            return HSL2RGB(h, s, 1.0, l);
        }

        /// <summary>
        /// Hue, saturation, alpha and lightness (0..1) to a colour: the callers pass alpha 1 and
        /// lightness 0.5 for full colours.
        /// </summary>
        public static Color HSL2RGB(double h, double s, double a, double l)
        {
            h = h - Math.Floor(h);
            s = Math.Max(0, Math.Min(1, s));
            l = Math.Max(0, Math.Min(1, l));
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            double p = 2 * l - q;
            double r = Hue2RGB(p, q, h + 1.0 / 3);
            double gr = Hue2RGB(p, q, h);
            double b = Hue2RGB(p, q, h - 1.0 / 3);
            int ia = (int)Math.Round(255 * Math.Max(0, Math.Min(1, a)));
            return Color.FromArgb(ia, (int)Math.Round(255 * r), (int)Math.Round(255 * gr), (int)Math.Round(255 * b));
        }

        static double Hue2RGB(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 1.0 / 2) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        /* ---- dialogs and windows ---------------------------------------------------------- */

        public static void ShowWarning(IWin32Window owner, string sz)
        {
            MessageBox.Show(owner, sz, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Detaches the form's icon when it closes: the icons are shared by every window, so the
        /// form must not take one with it.
        /// </summary>
        public static void DelIco(Form frm)
        {
            if (frm != null && !frm.IsDisposed)
                frm.Icon = null;
        }

        /// <summary>
        /// FileOk of the save dialogs, which have OverwritePrompt off: asks before replacing an
        /// existing file and keeps the dialog open on No.
        /// </summary>
        public static void dlgSaveFileOk(object sender, CancelEventArgs e)
        {
            FileDialog dlg = sender as FileDialog;
            if (dlg == null || string.IsNullOrEmpty(dlg.FileName) || !File.Exists(dlg.FileName))
                return;
            if (DialogResult.Yes != MessageBox.Show(Path.GetFileName(dlg.FileName) + " already exists." + Environment.NewLine + "Do you want to replace it?", "Confirm Save As", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                e.Cancel = true;
        }

        /// <summary>
        /// Opens the home page in the browser.
        /// </summary>
        public static void GoToHomePage()
        {
            if (string.IsNullOrEmpty(szHomePage))
            {
                ShowWarning(MainWindow, "The home page address is not known.");
                return;
            }
            Process.Start(szHomePage);
        }

        /* ---- bits ------------------------------------------------------------------------- */

        public static int LGetBit(uint dw, int iPos)
        {
            return (int)((dw >> iPos) & 1);
        }

        /// <summary>
        /// dw with bit iPos set to lVal (0 or not 0).
        /// </summary>
        public static uint DWSetBit(uint dw, int lVal, int iPos)
        {
            if (lVal != 0)
                return dw | (1u << iPos);
            return dw & ~(1u << iPos);
        }

        /// <summary>
        /// Carries a switch value (0 low, 1 high, 2 Z) over to another output kind (0 push-pull
        /// 0/1, 1 open drain 0/Z, 2 open source Z/1, 3 three-state 0/Z/1) at the same level: a
        /// released open drain (Z) reads high, a released open source low. Returns -1 when the
        /// new kind cannot show the value (a floating Z on push-pull).
        /// </summary>
        public static int LReplaceValueOnOutputChange(int lOutputOld, int lOutputNew, int lValue)
        {
            int v = lValue & 3;
            if (v == 3)
                v = 2;
            int lLevel = v != 2 ? v : (lOutputOld == 1 ? 1 : lOutputOld == 2 ? 0 : -1);
            switch (lOutputNew)
            {
                case 3: return v;
                case 0: return lLevel;
                case 1: return lLevel == 0 ? 0 : 2;
                case 2: return lLevel == 1 ? 1 : 2;
            }
            return -1;
        }

        /// <summary>
        /// With fSwap, the low cb bits of dw in reverse order (MSB first); otherwise dw.
        /// </summary>
        public static uint xtal(bool fSwap, int cb, uint dw)
        {
            if (!fSwap)
                return dw;
            uint r = 0;
            for (int i = 0; i < cb && i < 32; i++)
                if ((dw & (1u << i)) != 0)
                    r |= 1u << (cb - 1 - i);
            return r;
        }

        /* ---- memory ----------------------------------------------------------------------- */

        public static unsafe void memset(void* p, int v, int cb)
        {
            Module1.memset(p, v, cb);
        }

        public static unsafe void memcpy(void* pDst, void* pSrc, int cb)
        {
            Module1.memcpy(pDst, pSrc, cb);
        }
    }
}
