/*
 * Holds one instrument setting, either as a double clamped to Min..Max and rounded to Precision,
 * or, in the Preset style, as an index into a list of text entries. Text turns the number into
 * display text through NiceValue or OODigBus.ToText, and parses typed text back through
 * ParseValue, ParseUnit or ParseBus. For numeric styles the Preset getter builds a list of
 * suggested values according to Step and ReversePresets and caches it in rgPreset until MinMax,
 * Step, Style or Type empties it. FindIndex then locates the value in that list. Each change made
 * through the Value setter calls UpdateBase and then raises EventObject and Event. ValueUser keeps
 * the last requested number, so a later range change can bring it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Management;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace Instrumentation
{
    // object which handles a list of entries (collection) or a range of consecutive entries (min/max)
    //  a value is digital or analog, has a type (voltage/current/frequency/phase/),
    //  bit width, endianness
    public unsafe partial class OOValue : OOBat
    {
        /// <summary>
        /// Unit text handed to NiceValue and ParseValue and returned by Type; "s" and "sec" turn on
        /// the time handling in ParseUnit and the 1-2-5 presets.
        /// </summary>
        protected string iType;
        /// <summary>
        /// Culture used for formatting and parsing; null means the current culture. The keyless
        /// LoadSettings and SaveSettings set it to AppSettings.Culture only for the length of the
        /// call.
        /// </summary>
        protected CultureInfo Culture = null;
        /// <summary>
        /// Limits of the value; NaN means no limit on that side. In the Preset style they hold the
        /// index range: Min is 0 and Max is one less than the entry count, which PresetClear,
        /// PresetAdd2 and PresetRemove keep up to date.
        /// </summary>
        public double Min;
        public double Max;
        /// <summary>
        /// Smallest step used to build presets. MinMax never stores zero or a negative value here,
        /// and the Preset getter builds nothing while it is 0.
        /// </summary>
        public double Small;
        /// <summary>
        /// Entry texts. In the Preset style they are the choices and Index selects one; otherwise
        /// they are suggested values that the Preset getter generates on demand.
        /// </summary>
        public BindingList<string> rgPreset;
        /// <summary>
        /// Settings key used by the keyless LoadSettings and SaveSettings; Init also copies it to
        /// szTip, where it serves as the help key.
        /// </summary>
        public string szCfg;
        public string szTip;
        /// <summary>
        /// Default text for the settings load; the keyless load and save both do nothing unless
        /// szCfg and szDef are non-empty.
        /// </summary>
        public string szDef;
        /// <summary>
        /// When SpecialText is set, SpecialValue is shown as SpecialText, skips rounding and
        /// clamping in the Value setter and is the first entry in generated presets.
        /// </summary>
        public double SpecialValue;
        public string SpecialText;
        public int TextWidth = 0;
        /// <summary>
        /// When set, enabling again restores the value held at disabling, and SaveSettings saves
        /// that held value while disabled.
        /// </summary>
        public bool EnableLoad = false;

        /// <summary>
        /// Stored value behind Value; in the Preset style it is the selected entry index.
        /// </summary>
        public double dVal = 0;
        /// <summary>
        /// Rounding step for Value and for generated presets; 0 means no rounding. SetBus sets it
        /// to 1, so bus codes stay whole numbers.
        /// </summary>
        public double Precision = 0;
        /// <summary>
        /// While true, most preset notifications are held back; EventPresetAdd and the events of
        /// the Value setter itself still fire.
        /// </summary>
        public bool BlockEvents;
        public bool ReadOnly = false;
        /// <summary>
        /// Base frequency for values that must be whole divisions of it; NaN turns this off. Both
        /// the Value setter and the 1-2-5 presets snap to bFreq divided by an integer.
        /// </summary>
        public double bFreq = double.NaN;
        /// <summary>
        /// Last number passed to the Value setter before rounding and clamping. MinMax re-applies
        /// it, so a value cut by a narrow range comes back when the range widens again.
        /// </summary>
        public double ValueUser;
        public string TextUser;
        /// <summary>
        /// EventObject and Event fire after each stored value change, EventObject with this object
        /// as its argument.
        /// </summary>
        public event SimpleEventObject EventObject;
        public event SimpleEvent Event;
        /// <summary>
        /// Raised when the limits or the preset list change.
        /// </summary>
        public event SimpleEvent EventMinMax;
        public event SimpleEvent EventPreset;
        public event SimpleEventObject EventPresetObject;
        /// <summary>
        /// EventPresetAdd and EventPresetRemove pass the text of the added or removed entry.
        /// </summary>
        public event SimpleEventString EventPresetAdd;
        public event SimpleEventString EventPresetRemove;
        /// <summary>
        /// Handler that SetBus attaches to Bus.Event, kept so Destroy can detach it.
        /// </summary>
        public SimpleEvent pEventBus;
        /// <summary>
        /// When set, the value is a code on this digital bus: the limits follow its pin count and
        /// the text uses the bus notation.
        /// </summary>
        public OODigBus Bus = null;
        /// <summary>
        /// Passed to OODigBus.ToText by the Text getter; NiceValue passes 0 in its place.
        /// </summary>
        public uint Zet;
        /// <summary>
        /// Reverses the order of generated presets for Step1 and StepSmall; FindIndex then scans
        /// the list from its end.
        /// </summary>
        public bool ReversePresets = false;
        protected double idxMod = 1;
        protected TPresetStep iStep;
        /// <summary>
        /// Value saved when Enabled was last turned off.
        /// </summary>
        public double dValEnabled;

        /// <summary>
        /// Each constructor runs Init inside try/finally and calls base.Dispose(true) if Init
        /// throws, so the base object is disposed before the exception leaves the constructor.
        /// </summary>
        public OOValue(TValueStyle Style, TPresetStep Step, string Type, string szCfg, string szDef)
        {
            bool fSuccess = false;
            try
            {
                Init(Style, Step, Type, szCfg, szDef);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        public OOValue(TValueStyle Style, TPresetStep Step, string Type)
        {
            bool fSuccess = false;
            try
            {
                Init(Style, Step, Type, null, null);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Uses the 1-2-5 preset step.
        /// </summary>
        public OOValue(TValueStyle Style, string Type, string szCfg, string szDef)
        {
            bool fSuccess = false;
            try
            {
                Init(Style, TPresetStep.Step125, Type, szCfg, szDef);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Passes an empty unit, so ParseUnit accepts only a bare number or a lone prefix.
        /// </summary>
        public OOValue(TValueStyle Style, TPresetStep Step, string szCfg, string szDef)
        {
            bool fSuccess = false;
            try
            {
                Init(Style, Step, "", szCfg, szDef);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        public OOValue(TValueStyle Style, string Type)
        {
            bool fSuccess = false;
            try
            {
                Init(Style, TPresetStep.Step125, Type, null, null);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Preset style with the StepSmall step and the current Type. szDef stays null, so the
        /// keyless settings load and save are skipped.
        /// </summary>
        public OOValue(string szCfg)
        {
            bool fSuccess = false;
            try
            {
                Init(TValueStyle.Preset, TPresetStep.StepSmall, Type, szCfg, null);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Same defaults as above, with no settings key.
        /// </summary>
        public OOValue()
        {
            bool fSuccess = false;
            try
            {
                Init(TValueStyle.Preset, TPresetStep.StepSmall, Type, null, null);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Resets limits, value, precision and base frequency for the given style. It can be called
        /// again later, and then it keeps the existing rgPreset list along with its entries.
        /// </summary>
        public void Init(TValueStyle Style, TPresetStep Step, string Type, string szCfg, string szDef)
        {
            this.szCfg = szCfg;
            this.szTip = szCfg;
            this.szDef = szDef;
            // fc is set directly rather than through Style, so no PresetClear runs for the style.
            // The Step setter below still clears presets when the step differs.
            this.fc = Style;
            this.iType = Type;
            this.Step = Step;
            this.Precision = 0;
            this.BlockEvents = false;

            // NaN limits leave the value unclamped until MinMax is called.
            Min = double.NaN;
            Max = double.NaN;
            Small = double.NaN;
            NoValue = false;
            TextOnly = Style == TValueStyle.Preset;

            dVal = 0;
            idxMod = 1;
            if (rgPreset == null)
                rgPreset = new BindingList<string>();
            TextWidth = 0;
            bFreq = double.NaN;
        }

        /// <summary>
        /// Subscribes to the bus so that each bus change re-derives the range, and calls Bus_Event
        /// at once to apply it. Precision is set first, because MinMax stores the current
        /// Precision.
        /// </summary>
        public virtual void SetBus(OODigBus Bus)
        {
            this.Bus = Bus;
            pEventBus = new SimpleEvent(Bus_Event);
            Bus.Event += pEventBus;
            Precision = 1;
            Bus_Event();
        }

        /// <summary>
        /// The range covers every code the pins can hold; 8 pins give 0 to 255 with step 1. MinMax
        /// does not skip this call when nothing changed, because Bus is set, so the value is
        /// clamped again each time.
        /// </summary>
        void Bus_Event()
        {
            MinMax(0, (double)Math.Pow(2, Bus.PinsCount) - 1, 1);
        }

        /// <summary>
        /// Disabling remembers the value, and enabling restores it only when EnableLoad is set.
        /// Setting the current state again returns before any event.
        /// </summary>
        public override bool Enabled 
        {
            set 
            {
                if (fEnabled == value)
                    return;

                fEnabled = value;
                if (!fEnabled)
                    dValEnabled = Value;
                else if (EnableLoad)
                    Value = dValEnabled;
                DoEventEnabled();
            }
        }

        /// <summary>
        /// The style lives in OOBat's field, so OOBat.set_Value sees the Preset style as well.
        /// </summary>
        protected TValueStyle fc
        {
            get { return fStyle; }
            set { fStyle = value; }
        }

        /// <summary>
        /// Changing the style through this property clears the preset list; in the Preset style
        /// that also resets the index range.
        /// </summary>
        public TValueStyle Style
        {
            get { return fc; }
            set { fc = value; PresetClear(); }
        }

        /// <summary>
        /// Sets limits, step and precision, then re-applies ValueUser, so the value is rounded and
        /// clamped to the new range. A step of 0 or less falls back to min, and then to 0.001 if
        /// min is not positive: MinMax(0, 10) gives Small 0.001, and MinMax(2, 10) gives Small 2.
        /// The call returns early when nothing changes and no bus is attached.
        /// </summary>
        public virtual void MinMax(double min, double max, double small, double prec)
        {
            if (small < 0)
                small = 0;

            if (Min == min && Max == max && small == Small && prec == Precision && Bus == null)
                return;

            Min = min;
            Max = max;
            if (small <= 0)
                small = min;

            if (small <= 0)
                small = 0.001;

            Small = small;
            Precision = prec;

            // Generated presets depend on the limits, so they are dropped here and rebuilt on the
            // next Preset read; Preset-style entries are kept.
            if (fc != TValueStyle.Preset)
                rgPreset.Clear();

            // With ValueUser 8 and a new Max of 5, the value becomes 5 while ValueUser stays 8, so
            // widening back to 10 returns the value to 8.
            Value = ValueUser;
            RaiseEvent(EventMinMax);
        }

        /// <summary>
        /// Keeps the current Precision.
        /// </summary>
        public virtual void MinMax(double min, double max, double small)
        {
            MinMax(min, max, small, Precision);
        }

        /// <summary>
        /// Uses min as the step, so MinMax falls back to 0.001 when min is not positive.
        /// </summary>
        public virtual void MinMax(double min, double max)
        {
            MinMax(min, max, min);
        }

        /// <summary>
        /// Changing the step clears the presets, so the next read regenerates them with the new
        /// scheme.
        /// </summary>
        public virtual TPresetStep Step
        {
            get { return iStep; }
            set { 
                if (iStep == value)
                    return;
                iStep = value; 
                PresetClear();
            }
        }

        public override double Value
        {
            get { return dVal; }
            set
            {
                // NaN is turned into 0 before it is recorded in ValueUser.
                if (Double.IsNaN(value))
                    value = 0;
                ValueUser = value;

                // The special value is stored exactly as given, skipping precision, base-frequency
                // snapping and limits.
                if (!string.IsNullOrEmpty(SpecialText) && value == SpecialValue)
                {
                }
                else
                {
                    // Rounds to the nearest multiple: Precision 0.5 turns 1.3 into 1.5.
                    if (Precision != 0)
                        value = Precision * Math.Round(value / Precision);

                    // Values within 100 divisions of bFreq snap to bFreq over a whole divisor. For
                    // bFreq 100e6 and 3e6 the divisor 33.3 rounds to 33, giving about 3.0303e6,
                    // which is then rounded to three decimals at the power-of-1000 scale from
                    // Utils.FindScale. A value of 0 gives an infinite divisor and is left alone.
                    if (!double.IsNaN(bFreq))
                    {
                        double div = (bFreq / value);
                        if (div < 100)
                        {
                            value = bFreq / Math.Round(div);

                            // round like in Text
                            double p3;
                            p3 = Utils.FindScale(value);
                            value = Math.Round(value / Math.Pow(1000, p3), 3) * Math.Pow(1000, p3);
                        }
                    }

                    // Max is applied before Min, so if Min exceeds Max the value ends at Min; an
                    // empty Preset list, with Max -1 and Min 0, gives 0.
                    if (!double.IsNaN(Max) && value > Max)
                        value = Max;
                    if (!double.IsNaN(Min) && value < Min)
                        value = Min;
                }

                // Only a real change stores the value and calls UpdateBase and then DoEvent;
                // ValueUser has been updated either way.
                if (Value != value)
                {
                    dVal = value;
                    UpdateBase();
                    DoEvent();
                }
            }
        }

        /// <summary>
        /// Sets the value from code without replacing ValueUser, so a later MinMax restores the
        /// user's choice rather than this value.
        /// </summary>
        public double ValueProg
        {
            set
            {
                double d = ValueUser;
                Value = value;
                ValueUser = d;
            }
        }

        /// <summary>
        /// VValue, Real and DigReal are virtual views of Value; here they all return Value
        /// unchanged.
        /// </summary>
        public virtual double VValue
        {
            get { return Value; }
            set { Value = value; }
        }

        public virtual double Real { get { return Value; } }
        public virtual double DigReal { get { return Value; } }

        /// <summary>
        /// Value read as an entry index; the cast truncates, so 2.7 gives 2.
        /// </summary>
        public int Index
        {
            get { return (int)Value; }
            set { Value = value; }
        }

        public override string Text
        {
            get
            {
                // In the None style, SpecialText, when set, is shown whatever the value is.
                if (fc == TValueStyle.None && !string.IsNullOrEmpty(SpecialText))
                    return SpecialText;

                // Bus codes are written by OODigBus.ToText with Zet and a mask covering all pins.
                if (Bus != null)
                    return OODigBus.ToText((uint)Value, Zet, (uint)(Math.Pow(2, Bus.PinsCount) - 1), TPatOutput.PP, Bus.Format, Bus.PinsCount, Bus.Endianness, Bus.LSB);

                if (fc == TValueStyle.Preset)
                {
                    // An index outside the list falls through to the empty string below.
                    if (Preset != null && Index >= 0 && Index < Preset.Count)
                        return Preset[Index];
                }
                else if (!string.IsNullOrEmpty(SpecialText) && this.Value == SpecialValue)
                    return SpecialText;
                else
                    return NiceValue(Value, fc, Type, Culture);

                return "";
            }
            set
            {
                double d = 0, p = 0;
                string sz = (value == null) ? "" : value.Trim();

                // Empty text, such as a missing setting with no default, leaves the value as it is.
                if (sz.Length == 0)
                    return;

                // The special text selects the special value in every style.
                if (!string.IsNullOrEmpty(SpecialText) && SzEq(sz, SpecialText))
                {
                    Value = SpecialValue;
                    return;
                }

                // A bus value is read back in the notation the getter writes.
                if (Bus != null)
                {
                    // Unparsable bus text throws, as does an unparsable number further down; empty
                    // text and unknown Preset text do not throw.
                    if (!ParseBus(sz, ref d))
                        throw new Exception("Invalid value: " + sz);
                    Value = d;
                    return;
                }

                // In Preset style the entry is chosen by its text. Text that matches no entry
                // leaves the value as it is, so a saved choice the list no longer offers is skipped.
                if (fc == TValueStyle.Preset)
                {
                    for (int i = 0; i < Preset.Count; i++)
                    {
                        if (SzEq(Preset[i], sz))
                        {
                            Index = i;
                            return;
                        }
                    }
                    return;
                }

                // Type is the expected unit and the style scales the result, so in the PerDivision
                // style "1 V/div" stores 10.
                if (!ParseValue(sz, Type, fc, ref d, ref p, Culture))
                    throw new Exception("Invalid value: " + sz);
                Value = d;
            }
        }

        /// <summary>
        /// Reads a number as NiceValue writes it: an optional sign ("+/-" or "±" for the PlusMinus
        /// style), the number, an optional metric prefix and the unit, and "/div" for PerDivision.
        /// Both '.' and the culture's decimal separator are accepted. prec receives the step of
        /// the last digit given, so "1.25 ms" gives 1.25e-3 and 1e-5.
        /// </summary>
        public static bool ParseValue(string sz, string szExt, TValueStyle style, ref double d, ref double prec, CultureInfo Culture)
        {
            if (string.IsNullOrEmpty(sz))
                return false;

            // The culture's decimal separator is accepted besides '.', and the digits are rebuilt
            // with '.' for an invariant parse; in a culture that uses ',', "2,5 kV" with Type "V"
            // reads as 2500.
            NumberFormatInfo nfi = (Culture != null ? Culture : CultureInfo.CurrentCulture).NumberFormat;
            string szDec = nfi.NumberDecimalSeparator;
            string s = sz.Trim();
            int i = 0, cFrac = 0;
            bool fFrac = false, fDigit = false;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // A plus-minus marker is dropped before the number; only the PlusMinus style doubles
            // the result.
            if (s.StartsWith("+/-") || s.StartsWith("+-"))
                s = s.Substring(s[1] == '/' ? 3 : 2).TrimStart();
            else if (s.StartsWith("\u00B1"))
                s = s.Substring(1).TrimStart();

            // One leading sign is kept for the parse.
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
                sb.Append(s[i++]);

            // Collects digits and at most one decimal separator; a second separator or any other
            // character ends the number. cFrac counts the digits after the separator.
            for (; i < s.Length; i++)
            {
                if (char.IsDigit(s[i]))
                {
                    sb.Append(s[i]);
                    fDigit = true;
                    if (fFrac)
                        cFrac++;
                }
                else if (!fFrac && (s[i] == '.' || string.CompareOrdinal(s, i, szDec, 0, szDec.Length) == 0))
                {
                    sb.Append('.');
                    fFrac = true;
                    // A separator longer than one character is skipped in full.
                    if (s[i] != '.')
                        i += szDec.Length - 1;
                }
                else
                    break;
            }
            // Text with no digit, such as "." or "kV", fails.
            if (!fDigit)
                return false;

            // An exponent counts only when digits follow it, so "2 e" is not read as 2e0.
            int iExp = 0;
            if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
            {
                int j = i + 1;
                if (j < s.Length && (s[j] == '-' || s[j] == '+'))
                    j++;
                if (j < s.Length && char.IsDigit(s[j]))
                {
                    int k = j;
                    while (k < s.Length && char.IsDigit(s[k]))
                        k++;
                    // For "3e-2 V" the digits after 'e' are "-2", so iExp is -2 and reading
                    // resumes at " V".
                    iExp = int.Parse(s.Substring(i + 1, k - i - 1), CultureInfo.InvariantCulture);
                    i = k;
                }
            }

            double dNum;
            if (!double.TryParse(sb.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dNum))
                return false;

            string szRest = s.Substring(i).Trim();
            // A "/div" suffix is dropped in every style; only PerDivision multiplies by 10.
            if (szRest.EndsWith("/div", StringComparison.OrdinalIgnoreCase))
                szRest = szRest.Substring(0, szRest.Length - 4).Trim();

            double dMul;
            if (!ParseUnit(szRest, szExt, out dMul))
                return false;

            // The exponent joins the unit multiplier, so it also scales prec.
            dMul *= Math.Pow(10, iExp);
            // The text of PerDivision is a tenth of the value, that of PlusMinus half of it.
            if (style == TValueStyle.PerDivision)
                dMul *= 10;
            else if (style == TValueStyle.PlusMinus)
                dMul *= 2;
            d = dNum * dMul;
            // prec is the weight of the last typed digit: "2.50 kV" gives 2500 with prec 10.
            prec = Math.Pow(10, -cFrac) * dMul;
            return true;
        }

        /// <summary>
        /// The multiplier of the text after the number: a metric prefix before the unit, the unit
        /// alone, or nothing. Time also reads min, h/hr and day.
        /// </summary>
        static bool ParseUnit(string sz, string szExt, out double dMul)
        {
            // Each prefix letter pairs with the multiplier at the same position. 'u' and the micro
            // sign both give 1e-6, 'k' and 'K' both give 1e3, and case tells 'm' (1e-3) from 'M'
            // (1e6).
            const string szPrefix = "pnum\u00B5kKMGT";
            double[] rgMul = { 1e-12, 1e-9, 1e-6, 1e-3, 1e-6, 1e3, 1e3, 1e6, 1e9, 1e12 };
            // Time words are read only when the unit is seconds.
            bool fTime = (szExt == "s" || szExt == "sec");

            dMul = 1;
            // No unit text means the bare number.
            if (sz.Length == 0)
                return true;

            if (!string.IsNullOrEmpty(szExt))
            {
                if (sz == szExt || SzEq(sz, szExt))
                    return true;
                // Whatever is left before the unit, trimmed, must be a single prefix letter, so
                // "kV" and "k V" both work and "kkV" fails.
                if (sz.EndsWith(szExt) || sz.EndsWith(szExt, StringComparison.OrdinalIgnoreCase))
                {
                    string szp = sz.Substring(0, sz.Length - szExt.Length).Trim();
                    int k = (szp.Length == 1) ? szPrefix.IndexOf(szp[0]) : -1;
                    if (k >= 0)
                    {
                        dMul = rgMul[k];
                        return true;
                    }
                }
            }

            // Words such as "mins" arrive here because the "s" ending left "min", which is no
            // prefix; "mins" gives 60 and "hrs" gives 3600.
            if (fTime)
            {
                string szl = sz.ToLowerInvariant();
                if (szl == "s" || szl == "sec" || szl == "secs") { dMul = 1; return true; }
                if (szl == "min" || szl == "mins") { dMul = 60; return true; }
                if (szl == "h" || szl == "hr" || szl == "hrs" || szl == "hour" || szl == "hours") { dMul = 3600; return true; }
                if (szl == "day" || szl == "days") { dMul = 86400; return true; }
            }

            // A prefix with no unit, as in "10k".
            if (sz.Length == 1 && szPrefix.IndexOf(sz[0]) >= 0)
            {
                dMul = rgMul[szPrefix.IndexOf(sz[0])];
                return true;
            }
            // Anything else fails, including a different unit: "5 A" with Type "V" is rejected.
            return false;
        }

        /// <summary>
        /// Reads a bus code as OODigBus.ToText writes it: "b" binary, "h" or "0x" hexadecimal, "v"
        /// vector, otherwise a decimal number in the bus format, scaled by the bus LSB. A trailing
        /// " (OS)" or " (OD)" is ignored and Z pins read as 0.
        /// </summary>
        bool ParseBus(string sz, ref double d)
        {
            int cb = Bus.PinsCount;
            int lsb = Bus.LSB;
            // Mask of the pin count, capped at 32 bits; 8 pins give 0xFF.
            ulong mask = (cb >= 32) ? 0xFFFFFFFFUL : ((1UL << cb) - 1);
            ulong code = 0;
            int k;

            // An annotation starting at the first " (" is cut off before parsing.
            k = sz.IndexOf(" (");
            if (k > 0)
                sz = sz.Substring(0, k).Trim();
            if (sz.Length == 0)
                return false;

            char c0 = char.ToLowerInvariant(sz[0]);
            // A one-pin bus also reads a bare 0, 1 or Z, with Z as 0.
            if (cb <= 1 && sz.Length == 1 && (c0 == '0' || c0 == '1' || c0 == 'z'))
            {
                d = (c0 == '1') ? 1 : 0;
                return true;
            }

            if (c0 == 'b' || c0 == 'v')
            {
                // Dots and the culture's decimal separator are dropped, and the remaining
                // characters are read as bits, most significant first.
                string s = sz.Substring(1).Replace(".", "").Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "");
                if (s.Length == 0)
                    return false;
                foreach (char c in s)
                {
                    // Each character shifts in one bit; Z reads as 0 and any other character
                    // fails. With LSB 2, "b101100" is 44, which the shift below turns into code
                    // 11.
                    code <<= 1;
                    if (c == '1')
                        code |= 1;
                    else if (c != '0' && c != 'Z' && c != 'z')
                        return false;
                }
                // Binary text carries LSB zeros after the pins; a vector is written in pin order.
                if (c0 == 'b' && lsb > 0)
                    code >>= lsb;
                // Vector text is reordered by Utils.xtal according to the bus endianness.
                if (c0 == 'v')
                    code = Utils.xtal(Bus.Endianness == 1, cb, (uint)(code & mask));
            }
            else if (c0 == 'h' || (sz.Length > 2 && c0 == '0' && (sz[1] == 'x' || sz[1] == 'X')))
            {
                // Hex may carry fractional digits after '.' or the culture separator, each
                // weighing a sixteenth of the one before. The total is scaled by 2 to the power
                // -LSB, so with LSB -2, "h2.8" is 2.5 and gives code 10.
                string s = sz.Substring(c0 == 'h' ? 1 : 2);
                string szDec = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                int p = s.IndexOf(szDec);
                int cSep = szDec.Length;
                if (p < 0) { p = s.IndexOf('.'); cSep = 1; }
                string szWhole = (p < 0) ? s : s.Substring(0, p);
                string szFrac = (p < 0) ? "" : s.Substring(p + cSep);
                double x = 0, f = 1.0 / 16;
                ulong w = 0;
                // An empty whole part, as in "h.8", counts as 0.
                if (szWhole.Length > 0 && !ulong.TryParse(szWhole, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out w))
                    return false;
                x = w;
                foreach (char c in szFrac)
                {
                    int n = Uri.IsHexDigit(c) ? Convert.ToInt32(c.ToString(), 16) : -1;
                    if (n < 0)
                        return false;
                    x += n * f;
                    f /= 16;
                }
                code = (ulong)Math.Round(x * Math.Pow(2, -lsb));
            }
            else
            {
                // Decimal text is tried in the current culture first, then in the invariant
                // culture.
                double x;
                if (!double.TryParse(sz, NumberStyles.Float, CultureInfo.CurrentCulture, out x) &&
                    !double.TryParse(sz, NumberStyles.Float, CultureInfo.InvariantCulture, out x))
                    return false;
                bool fNeg = sz.StartsWith("-");
                // The magnitude is rounded after scaling by the LSB, and a leading '-' is then
                // encoded by the bus format. For 8 pins and "-3", sign-magnitude gives 131, ones'
                // complement gives 252 and any other format gives two's complement 253.
                ulong m = (ulong)Math.Round(Math.Abs(x) * Math.Pow(2, -lsb));
                ulong sign = (cb >= 1) ? (1UL << (cb - 1)) : 0;
                if (!fNeg)
                    code = m;
                else if (Bus.Format == TPatFormat.DecimalSigned)
                    code = sign | m;
                else if (Bus.Format == TPatFormat.DecimalOnes)
                    code = ~m;
                else
                    code = (ulong)(-(long)m);
            }

            // Masking keeps the code within the pins, so d is a non-negative whole number.
            d = code & mask;
            return true;
        }

        /// <summary>
        /// Formats a number for display: bus values go through OODigBus.ToText with Zet 0, and all
        /// other values through Utils.NiceValue. The generated preset texts are made by this same
        /// method.
        /// </summary>
        public virtual string NiceValue(double dValue, TValueStyle style, string szExt, CultureInfo Culture)
        {
            // if part of a bus return the Bin/Dec/Hex expression instead of the NiceValue
            if (Bus != null)
                return OODigBus.ToText((uint)dValue, 0, (uint)(Math.Pow(2, Bus.PinsCount) - 1), TPatOutput.PP, Bus.Format, Bus.PinsCount, Bus.Endianness, Bus.LSB);
            return Utils.NiceValue(dValue, style, szExt, Culture);
        }

        /// <summary>
        /// Returns rgPreset, first filling it when the style is not Preset, the list is empty and
        /// Small is not 0. Generation uses PresetAdd(double), which formats each number, skips
        /// texts already present and raises no events. The list stays cached until MinMax, Step,
        /// Style or Type empties it.
        /// </summary>
        public virtual BindingList<string> Preset
        {
            get
            {
                double dValue;
                if (fc != TValueStyle.Preset && rgPreset.Count == 0 && Small != 0)
                {

                    // The special value, if any, heads the list for every step except StepNone.
                    if (Step != TPresetStep.StepNone && !String.IsNullOrEmpty(SpecialText))
                        PresetAdd(SpecialValue);

                    // Values 3 and 1 in each decade from Max down to Small, then 0 and negatives
                    // toward Min, then Min itself. Max 10, Min 0 and Small 0.01 give 10, 3, 1,
                    // 0.3, 0.1, 0.03, 0.01, 0.
                    if (Step == TPresetStep.Step13)
                    {
                        // min .. max
                        double p1 = 0;
                        int p2;

                        PresetAdd(Max);
                        if (Max != 0)
                            p1 = Math.Floor(Math.Log10(Math.Abs(Max)));
                        else
                            p1 = Math.Floor(Math.Log10(Small));

                        p2 = (int)(Max / Math.Pow(10, p1));
                        if (p2 == 1 && Math.Pow(10, p1) * p2 < Max)
                        {
                            p1 = p1 - 1;
                            p2 = (int)(Max / Math.Pow(10, p1) - 1);
                        }

                        do
                        {
                            p2 = 3;
                            if (Math.Pow(10, p1) * p2 < Max && Math.Pow(10, p1) * p2 >= Small && Math.Pow(10, p1) * p2 >= Min)
                                PresetAdd(Math.Pow(10, p1) * p2);
                            p2 = 1;
                            if (Math.Pow(10, p1) * p2 < Max && Math.Pow(10, p1) * p2 >= Small && Math.Pow(10, p1) * p2 >= Min)
                                PresetAdd(Math.Pow(10, p1) * p2);

                            p1 = p1 - 1;
                            p2 = 3;
                        } while (Math.Pow(10, p1) * p2 >= Small);

                        // 0 is added when the range spans zero.
                        if (Min * Max < 0 && Max != 0)
                            PresetAdd(0);

                        // The negative side climbs back up from the smallest decade, adding -1 and
                        // -3 multiples above Min.
                        if (Min < 0)
                        {
                            p1 = p1 + 1;
                            p2 = (int)(Small / Math.Pow(10, p1));
                            do
                            {
                                p2 = 1;
                                if (1 * Math.Pow(10, p1) * p2 >= Small && p2 < 10 && -1 * Math.Pow(10, p1) * p2 > Min)
                                    PresetAdd(-1 * Math.Pow(10, p1) * p2);
                                p2 = 3;
                                if (1 * Math.Pow(10, p1) * p2 >= Small && p2 < 10 && -1 * Math.Pow(10, p1) * p2 > Min)
                                    PresetAdd(-1 * Math.Pow(10, p1) * p2);

                                p1 = p1 + 1;
                                p2 = 1;
                            } while (-1 * Math.Pow(10, p1) * p2 > Min);
                        }

                        // Min closes the list unless the range is a single point.
                        if (Max != Min)
                            PresetAdd(Min);
                    }

                    // 1, 2, 5 recursion
                    else if (Step == TPresetStep.Step125)
                    {
                        // Starts at Max and steps down, dividing positive values by 3 and doubling
                        // negative ones before Utils.Find125 snaps the result; the special value
                        // is left out.
                        double mp;
                        dValue = Max;
                        mp = 1;
                        while (dValue >= Min)
                        {
                            // On reaching Small or below, the list gets Small and 0, then
                            // continues on the negative side from -Small; each stage stops once
                            // below Min.
                            if (dValue > 0 && dValue <= Small)
                            {
                                dValue = Small;
                                if (String.IsNullOrEmpty(SpecialText) || dValue != SpecialValue)
                                    PresetAdd(dValue);

                                dValue = 0;
                                if (dValue < Min)
                                    break;
                                if (String.IsNullOrEmpty(SpecialText) || dValue != SpecialValue)
                                    PresetAdd(dValue);

                                dValue = -Small;
                                if (dValue < Min)
                                    break;
                            }

                            if (String.IsNullOrEmpty(SpecialText) || dValue != SpecialValue)
                            {
                                PresetAdd(dValue);
                                if (dValue == Min)
                                    break;
                            }

                            // A zero value ends the walk, as when Max is 0.
                            if (dValue == 0)
                                break;

                            if (dValue < 0)
                                dValue = dValue * 2;

                            if (dValue > 0)
                                dValue = dValue / 3;

                            // hack
                            if ((Type == "s" || Type == "sec") && dValue == 40)
                                dValue = 60;
                            if ((Type == "s" || Type == "sec") && dValue == -40)
                                dValue = -60;

                            // Time values of a minute or more are snapped in minutes, and those of
                            // an hour or more in hours, by scaling before and after Find125.
                            if ((Type == "s" || Type == "sec") && Math.Abs(dValue) >= 3600) mp = 3600;
                            else if ((Type == "s" || Type == "sec") && Math.Abs(dValue) >= 60) mp = 60;
                            else mp = 1;

                            dValue = Utils.Find125(dValue / mp ) * mp;

                            // bFreq might result from reversing/reflecting the presets
                            // round dValue to allow integer divisions
                            if (!double.IsNaN(bFreq))
                            {
                                // For bFreq 100e6 and 3e6 the ratio 33.3 is floored to 33, so the
                                // preset becomes 100e6 / 33.
                                double d2 = bFreq / (dValue);
                                if (d2 < 100)
                                {
                                    dValue = (bFreq / Math.Floor(d2));
                                }
                            }

                            // Once a step falls below Min, Min itself is added and the loop
                            // condition ends the walk.
                            if (dValue < Min && Max != Min)
                            {
                                if (String.IsNullOrEmpty(SpecialText) || Min != SpecialValue)
                                    PresetAdd(Min);
                            }
                        }
                    }

                    // recursion by 2^x
                    else if (Step == TPresetStep.Step124)
                    {
                        // Powers of two from the one at or below Max down to Min, with Max first
                        // when it is not a power of two and Min last when no power lands on it:
                        // Max 100 and Min 3 give 100, 64, 32, 16, 8, 4, 3.
                        double dExp;
                        int dPow;
                        dExp = Math.Floor(Math.Log(Max, 2));
                        dPow = (int)Math.Pow(2, dExp);
                        if (Max > dPow)
                            PresetAdd(Max);

                        while (true)
                        {
                            dPow = (int)Math.Pow(2, dExp);
                            if (dPow < Min)
                                dPow = (int)Min;

                            PresetAdd(dPow);
                            if (dPow <= Min)
                                break;
                            dExp = dExp - 1;
                        }
                    }

                    // recursion by 2^x-1
                    else if (Step == TPresetStep.Step359)
                    {
                        // One more than each power of two: Max 100 and Min 2 give 100, 65, 33, 17,
                        // 9, 5, 3, 2.
                        double dExp;
                        int dPow;
                        dExp = Math.Floor(Math.Log(Max - 1, 2));
                        dPow = (int)Math.Pow(2, dExp);
                        if (Max > dPow + 1)
                            PresetAdd(Max);

                        while (true)
                        {
                            dPow = (int)Math.Pow(2, dExp);
                            if (dPow < Min - 1)
                                dPow = (int)(Min - 1);

                            PresetAdd(dPow + 1);
                            if (dPow <= Min - 1)
                                break;
                            dExp = dExp - 1;
                        }
                    }
                    else if (Step == TPresetStep.Step10)
                    {
                        // Powers of ten from Max down, stopping at Min or Small; Max 500, Min 0
                        // and Small 0.01 give 500, 100, 10, 1, 0.1, 0.01. Nothing is built when
                        // Max is NaN or infinite, Min is NaN or Small is infinite.
                        double dExp, dPow;

                        if (!double.IsNaN(this.Max) && !double.IsInfinity(this.Max) && !double.IsNaN(this.Min) && !double.IsInfinity(this.Small))
                        {

                            dExp = Math.Floor(Math.Log(Max, 10));
                            dPow = Math.Round(Math.Pow(10, dExp));
                            if (Max > dPow)
                                PresetAdd(Max);

                            while (true)
                            {
                                dPow = Math.Pow(10, dExp);
                                if (dPow < Min)
                                    dPow = Min;
                                PresetAdd(dPow);
                                if (dPow <= Min || dPow <= Small)
                                    break;
                                dExp = dExp - 1;
                            }
                        }
                    }

                    else if (Step == TPresetStep.Step013)
                    {
                        // One less than each power of two; a value below Min is replaced by Min,
                        // which ends the list. Max 255 and Min 0 give 255, 127, 63, 31, 15, 7, 3,
                        // 1, 0.
                        double dExp, dPow;
                        dExp = Math.Floor(Math.Log(Max + 1, 2));
                        dPow = Math.Pow(2, dExp) - 1;
                        if (Max > dPow)
                            PresetAdd(Max);

                        while (true)
                        {
                            dPow = Math.Pow(2, dExp) - 1;
                            if (dPow < Min)
                                dPow = Min;
                            PresetAdd(dPow);
                            if (dPow == Min)
                                break;
                            dExp = dExp - 1;
                        }
                    }


                    // each value
                    else if (Step == TPresetStep.Step1)
                    {
                        if (ReversePresets)
                        {
                            int pSign;
                            double dExp;
                            int dPow;

                            // Starts from the magnitude of Min and walks down each digit of each
                            // decade to Small, giving every entry Min's sign; 0 follows when the
                            // range touches or spans zero.
                            double p1 = Min;
                            pSign = (p1 < 0) ? -1 : +1;
                            p1 = Math.Abs(p1);
                            dExp = Math.Floor(Math.Log10(p1));

                            dPow = (int)(p1 / Math.Pow(10, dExp));
                            if (Math.Pow(10, dExp) * dPow != p1)
                                PresetAdd(p1 * pSign);

                            if (dPow == 1 && Math.Pow(10, dExp) * dPow * pSign > Min)
                            {
                                dExp = dExp - 1;
                                dPow = (int)(p1 / Math.Pow(10, dExp) - 1);
                            }

                            do
                            {
                                while (dPow > 0 && Math.Pow(10, dExp) * dPow >= Small && Math.Pow(10, dExp) * dPow >= Min)
                                {
                                    PresetAdd(Math.Pow(10, dExp) * dPow * pSign);
                                    dPow = dPow - 1;
                                }

                                dExp = dExp - 1;
                                dPow = 9;
                            } while (Math.Pow(10, dExp) * dPow >= Small);

                            if (Max == 0 || Min * Max < 0 || Min == 0)
                                PresetAdd(0);

                            if (pSign > 0 && Min != Small && Min * Max < 0)
                            {
                                dExp = dExp + 1;
                                dPow = (int)(Small / Math.Pow(10, dExp));
                                do
                                {
                                    while (dPow < 10 && Math.Pow(10, dExp) * dPow < -Min)
                                    {
                                        PresetAdd(Math.Pow(10, dExp) * dPow * -1);
                                        dPow = dPow + 1;
                                    }

                                    dExp = dExp + 1;
                                    dPow = 1;
                                } while (Math.Pow(10, dExp) * dPow < -Min);

                                PresetAdd(Min);
                            }
                        }
                        else
                        {
                            // min .. max
                            double p1 = 0;
                            int p2;
                            // Every digit from 9 down to 1 in each decade until Small, then 0 and
                            // negatives, then Min. Max 20, Min 0 and Small 1 give 20, 10, 9, ...,
                            // 1, 0; the second 20 is dropped as a duplicate text.
                            PresetAdd(Max);
                            if (Max != 0)
                                p1 = Math.Floor(Math.Log10(Math.Abs(Max)));
                            else
                                p1 = Math.Floor(Math.Log10(Small));

                            p2 = (int)(Max / Math.Pow(10, p1));
                            // A Max with leading digit 1 and more behind it restarts one decade
                            // lower, so Max 15 gives 15, 14, 13 and so on down to 1.
                            if (p2 == 1 && Math.Pow(10, p1) * p2 < Max)
                            {
                                p1 = p1 - 1;
                                p2 = (int)(Max / Math.Pow(10, p1) - 1);
                            }

                            do
                            {
                                while (p2 > 0 && Math.Pow(10, p1) * p2 >= Small && Math.Pow(10, p1) * p2 >= Min)
                                {
                                    PresetAdd(Math.Pow(10, p1) * p2);
                                    p2 = p2 - 1;
                                }

                                p1 = p1 - 1;
                                p2 = 9;
                            } while (Math.Pow(10, p1) * p2 >= Small);

                            if (Min * Max < 0 && Max != 0)
                                PresetAdd(0);

                            // Negatives climb from the smallest decade toward Min, taking every
                            // digit of each decade.
                            if (Min < 0)
                            {
                                p1 = p1 + 1;
                                p2 = (int)(Small / Math.Pow(10, p1));
                                do
                                {
                                    while (p2 < 10 && -1 * Math.Pow(10, p1) * p2 > Min)
                                    {
                                        PresetAdd(-1 * Math.Pow(10, p1) * p2);
                                        p2 = p2 + 1;
                                    }

                                    p1 = p1 + 1;
                                    p2 = 1;
                                } while (-1 * Math.Pow(10, p1) * p2 > Min);
                            }

                            if (Max != Min)
                                PresetAdd(Min);
                        }

                    }
                    else if (Step == TPresetStep.StepSmall)
                    {
                        double mp;
                        // Even steps of whichever is larger, a 200th of the range or Small.
                        mp = Math.Max(Math.Abs((Max - Min) / 200), Small);

                        if (Max == Min)
                        {
                            PresetAdd(Min);
                        }
                        else if (ReversePresets)
                        {
                            // Ascending from Min, with Max added when the next step would pass it:
                            // 0 to 1 with step 0.3 gives 0, 0.3, 0.6, 0.9, 1.
                            double p2;
                            p2 = Min;
                            while (p2 <= Max)
                            {
                                PresetAdd(p2);
                                if (p2 + mp > Max && p2 != Max)
                                    PresetAdd(Max);
                                p2 = p2 + mp;
                            }
                        }
                        else
                        {
                            // min .. max
                            double p1 = Max, p2;
                            // Check whether Min is closer to 0 then Max, if so, iterate one more up and add it
                            if (p1 != 0 && Math.Abs(Max) < Math.Abs(Min))
                            {
                                // With Min -1, Max 0.4 and step 0.3, the last grid point from Min
                                // under Max is about 0.2, so the list is 0.4, then 0.2 down to -1.
                                for (p2 = Min; p2 <= Max; p2 = p2 + mp)
                                    p1 = p2;

                                if (Math.Abs(Max - p1) > 0.000000001)
                                    PresetAdd(Max);
                                else
                                    p1 = Max;
                            }

                            // Descending; Min is added when the next step passes it, except when
                            // the current point is zero.
                            for (p2 = p1; p2 >= Min; p2 = p2 - mp)
                            {
                                PresetAdd(p2);
                                if (p2 - mp < Min && p2 != Min && Math.Abs(p2) > 0.000000001)
                                    PresetAdd(Min);
                            }
                        }
                    }
                }

                return rgPreset;
            }
        }

        /// <summary>
        /// Position of Value in Preset as a float: an entry index when Value matches that entry
        /// within 0.1 %, or half a step before it when Value falls between entries. Entries are
        /// parsed back with ParseValue. With presets 10, 5, 2, 1, a Value of 3 gives 1.5, a Value
        /// of 2 gives 2, and a Value above 10 gives -0.5.
        /// </summary>
        public float FindIndex
        {
            get
            {
                double d1 = 0, d2;

                // The Preset style returns the index itself.
                if (fc == TValueStyle.Preset)
                    return Index;

                // The special value sits at position 0.
                if (!string.IsNullOrEmpty(SpecialText) && string.Equals(Text, SpecialText))
                    return 0;

                d1 = 0;
                d2 = 0;
                int i;
                // get the less precise of preset and value, in absolute numbers, ignoringt the sign
                double p = 1;
                if (ReversePresets)
                {
                    // Ascending lists are scanned from the end with the same 0.1 % band, with lo
                    // and hi swapped for negative values so that the band stays around the entry;
                    // a value between entries gives i + 0.5.
                    d1 = Double.MaxValue;
                    double lo = (Value < 0) ? 1.001 : 0.999;
                    double hi = (Value < 0) ? 0.999 : 1.001;

                    for (i = Preset.Count - 1; i >= 0; i--)
                        if (ParseValue(Preset[i], Type, fc, ref d2, ref p, Culture))
                        {
                            if (Value >= d2 * lo && (Value < d1 * lo || i == Preset.Count - 1))
                            {
                                if (Value >= d2 * lo && Value <= d2 * hi)
                                {
                                    return i;
                                }
                                else
                                {
                                    return (float)0.5 + i;
                                }
                            }

                            d1 = d2;
                        }
                        else
                            d1 = double.MinValue;
                }
                else
                {
                    d1 = double.MinValue;
                    for (i = 0; i < Preset.Count; i++)
                        if (ParseValue(Preset[i], Type, fc, ref d2, ref p, Culture))
                        {
                            // Multiplying a negative entry by 1.001 makes it smaller, so negative
                            // values use the two factors the other way round.
                            if (Value < 0)
                            {
                                if (Value >= d2 * 1.001 && (Value < d1 * 1.001 || i == 0))
                                {
                                    if (Value >= d2 * 1.001 && Value <= d2 * 0.999)
                                    {
                                        return i;
                                    }
                                    else
                                    {
                                        return -(float)0.5 + i;
                                    }
                                }
                            }
                            else
                                // 0.1* -- special case for zero, when the user set 9.9 but the value was changed into 10.0 
                                if (Value >= d2 * 0.999 && (Value < d1 * 0.999 || i == 0))
                                {
                                    if (Value >= d2 * 0.999 && Value <= d2 * 1.001)
                                    {
                                        return i;
                                    }
                                    else
                                    {
                                        return -(float)0.5 + i;
                                    }
                                }
                            d1 = d2;
                        }
                        else
                            d1 = double.MaxValue;
                }

                // A value below every entry maps to the last index; an empty list gives -1.
                return Preset.Count - 1;
            }
        }

        /// <summary>
        /// Base hooks: Place4 does nothing and Place2 returns 0.
        /// </summary>
        public virtual void Place4(int height, double y)
        {
        }

        public virtual double Place2(int height)
        {
            double x = 0;
            return x;
        }

        /// <summary>
        /// Called by the Value setter after a new value is stored and before its events; it calls
        /// the Update hook, which is empty here.
        /// </summary>
        protected virtual void UpdateBase()
        {
            Update();
        }

        public void DoEvent()
        {
            // EventObject fires before Event.
            RaiseEvent(EventObject, this);
            RaiseEvent(Event);
        }

        /// <summary>
        /// Raises the range and preset events together, as the Type setter does after emptying the
        /// list.
        /// </summary>
        public void DoEventMinMax()
        {
            RaiseEvent(EventMinMax);
            RaiseEvent(EventPreset);
            RaiseEvent(EventPresetObject, this);
        }

        public void DoEventPreset()
        {
            RaiseEvent(EventPreset);
        }

        protected void raise_EventPreset()
        {
            RaiseEvent(EventPreset);
        }

        /// <summary>
        /// These helpers skip events that have no handlers.
        /// </summary>
        static void RaiseEvent(SimpleEvent ev)
        {
            if (ev != null)
                ev();
        }

        static void RaiseEvent(SimpleEventObject ev, object o)
        {
            if (ev != null)
                ev(o);
        }

        static void RaiseEvent(SimpleEventString ev, string sz)
        {
            if (ev != null)
                ev(sz);
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Adds a text entry unless it is already present, going through PresetAdd2 for the count
        /// and the events.
        /// </summary>
        public virtual void PresetAdd(string sz)
        {
            if (rgPreset.Contains(sz))
                return;

            PresetAdd2(sz);
        }

        /// <summary>
        /// Adds a number as text without events and without touching Max; the Preset getter builds
        /// its lists with it. The special value becomes SpecialText, and other numbers are rounded
        /// to Precision and formatted by NiceValue, so numbers that format alike add only one
        /// entry.
        /// </summary>
        public virtual void PresetAdd(double d)
        {
            string sz = "";
            // hack
            if (!string.IsNullOrEmpty(SpecialText) && d == SpecialValue)
                sz = SpecialText;
            else
            {
                if (Precision != 0 && !double.IsNaN(d))
                    d = Precision * Math.Round(d / Precision);

                sz = NiceValue(d, fc, Type, Culture);
            }
            if (!rgPreset.Contains(sz))
                rgPreset.Add(sz);
        }

        /// <summary>
        /// Appends without a duplicate check and raises Max by one, so in the Preset style Max
        /// stays the last index. EventPresetAdd fires even when BlockEvents is set.
        /// </summary>
        public virtual void PresetAdd2(string sz)
        {
            rgPreset.Add(sz);
            Max++;
            RaiseEvent(EventPresetAdd, sz);
            if (!BlockEvents)
                RaiseEvent(EventMinMax);

            if (fc == TValueStyle.Preset)
            {
                // Re-applying the value clamps the index to the new range. The setter raises
                // nothing when the index stays the same, so the update and events are raised here
                // to show the new entry.
                double d = Value;
                Value = d;
                if (Value == d)
                {
                    UpdateBase();
                    if (!BlockEvents)
                        DoEvent();
                }
            }

            if (!BlockEvents)
                RaiseEvent(EventPreset);
            if (!BlockEvents)
                RaiseEvent(EventPresetObject, this);
        }

        public virtual void PresetRemove(int i)
        {
            // An index outside the list is ignored.
            if (rgPreset != null && i >= 0 && i < rgPreset.Count)
                PresetRemove(rgPreset[i]);
        }

        public virtual void PresetRemove(string sz)
        {
            if (!rgPreset.Contains(sz))
                return;

            rgPreset.Remove(sz);
            // Max drops with the count, and re-applying the value in the Preset style pulls an
            // index past the end back to the last entry: removing the third of three entries while
            // Index is 2 leaves Index 1.
            Max--;
            if (!BlockEvents)
                RaiseEvent(EventPresetRemove, sz);
            if (!BlockEvents)
                RaiseEvent(EventMinMax);

            if (fc == TValueStyle.Preset)
                Value = Value;

            if (!BlockEvents)
                RaiseEvent(EventPreset);
            if (!BlockEvents)
                RaiseEvent(EventPresetObject, this);
        }

        /// <summary>
        /// Empties the list. In the Preset style the index range becomes Min 0 and Max -1, so
        /// re-applying Value clamps the index to 0, and the next PresetAdd2 makes Max 0. For other
        /// styles it only discards the generated list for the Preset getter to rebuild. Preset
        /// events are raised only if entries were removed.
        /// </summary>
        public virtual void PresetClear()
        {
            if (rgPreset == null)
                return;

            bool fNotify = (rgPreset.Count != 0);
            rgPreset.Clear();
            if (fc == TValueStyle.Preset)
            {
                Min = 0;
                Max = -1;
            }
            if (!BlockEvents)
                RaiseEvent(EventMinMax);
            Value = Value;

            if (fNotify && !BlockEvents)
                RaiseEvent(EventPreset);
            if (fNotify && !BlockEvents)
                RaiseEvent(EventPresetObject, this);
        }

        public virtual string Type
        {
            get { return iType; }
            // A new unit empties the list directly rather than through PresetClear, leaving limits
            // and value alone, then raises the range and preset events so the texts are rebuilt
            // with the new unit.
            set { if (iType == value) return; iType = value; Preset.Clear(); DoEventMinMax(); }
        }

        /// <summary>
        /// While disabled with EnableLoad, only the text of the value held at disabling is saved,
        /// so the stored setting is the one that returns on enabling. Otherwise the text is saved,
        /// and for non-Preset styles the number is also saved under the key plus ".real".
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            if (string.IsNullOrEmpty(szKey))
                return;

            if (EnableLoad && !Enabled)
                if (Bus != null)
                    cfg.Set(szKey, Text);
                else
                    cfg.Set(szKey, NiceValue(dValEnabled, fc, Type, Culture));
            else
            {
                cfg.Set(szKey, Text);
                if (fc != TValueStyle.Preset)  // Preset not allowed on value types
                    cfg.Set(szKey + ".real", Value);
            }
        }

        /// <summary>
        /// Keyless save: writes the text under szCfg in AppSettings.Culture, then sets Culture back
        /// to null, which means the current culture.
        /// </summary>
        public override void SaveSettings(AppSettings cfg)
        {
            if (string.IsNullOrEmpty(szCfg) || string.IsNullOrEmpty(szDef))
                return;

            Culture = AppSettings.Culture;
            cfg.Set(szCfg, Text);
            Culture = null;
        }

        /// <summary>
        /// Loads the text first, falling back to szDef. For non-Preset styles the ".real" number
        /// then overrides it, defaulting to the value the text gave, and ValueUser is set to the
        /// clamped result, so a later MinMax re-applies what was loaded.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            if (string.IsNullOrEmpty(szKey))
                return;

            Text = cfg.Get(szKey, szDef);
            if (fc != TValueStyle.Preset)  // Preset not allowed on value types
            {
                Value = cfg.Get(szKey + ".real", Value);
                ValueUser = Value;
            }
        }

        /// <summary>
        /// Keyless load: parses the saved text, or szDef, in AppSettings.Culture, matching the
        /// keyless save.
        /// </summary>
        public override void LoadSettings(AppSettings cfg)
        {
            if (string.IsNullOrEmpty(szCfg) || string.IsNullOrEmpty(szDef))
                return;

            Culture = AppSettings.Culture;
            Text = cfg.Get(szCfg, szDef);
            Culture = null;
        }

        /// <summary>
        /// Registers the control with Utils.Helper under szTip, which Init sets to szCfg; nothing
        /// happens without a key.
        /// </summary>
        public void Tip(Control ctrl)
        {
            if (string.IsNullOrEmpty(szTip))
                return;

            Utils.Helper.Add(ctrl, szTip);
        }

        public void Tip(ToolStripItem ctrl)
        {
            if (string.IsNullOrEmpty(szTip))
                return;

            Utils.Helper.Add(ctrl, szTip);
        }

        /// <summary>
        /// Looks up the help text by szTip, or returns an empty string when there is no key.
        /// </summary>
        public string GetTip()
        {
            if (string.IsNullOrEmpty(szTip))
                return "";
            else
                return Utils.Helper[szTip];
        }

        /// <summary>
        /// Builds a short description: the value text and a disabled mark, then either the options
        /// of a Preset-style list or the limits and SpecialText of a numeric style.
        /// </summary>
        public override string BHelp()
        {
            string sz = null;
            sz = "Value: " + Text + (Enabled ? "" : " (disabled)") + Environment.NewLine;
            if (fc == TValueStyle.Preset)
            {
                sz = sz + "Options: (";
                for (int i = 0; i < Preset.Count; i++)
                    sz = sz + Preset[i] + ", ";

                // Cuts off the last ", " before closing the option list.
                sz = sz.Substring(0, sz.Length - 2) + ")";
            }
            else if (!double.IsNaN(Min) && !double.IsNaN(Max))
            {
                sz = sz + "Min: " + NiceValue(Min, fc, Type, Culture);
                sz = sz + " Max: " + NiceValue(Max, fc, Type, Culture);
                if (!string.IsNullOrEmpty(SpecialText))
                    sz = sz + " or: " + SpecialText;
            }


            return sz;
        }

        // find a unique value in Preset from the list of items sz1, sz2,...
        public string GetFreePreset(string sz)
        {
            if (Preset == null)
                return null;

            int i;
            int iTry = 1;
            // Each hit raises the number and restarts the scan from the first entry, so entry
            // order does not matter: with "Ch1" and "Ch2" present, "Ch" gives "Ch3".
            for (i = 0; i < Preset.Count; i++)
                if (SzEq(Preset[i], sz + iTry))
                {
                    iTry++;
                    i = -1;
                }

            return sz + iTry;
        }

        // find a unique value in Preset from the list of items sz, sz1, sz2,...
        public string GetFreePreset2(string sz)
        {
            if (Preset == null)
                return null;

            int i;
            int iTry = 0;
            // Tries the bare name first: with "Ch" and "Ch1" present, the result is "Ch2".
            for (i = 0; i < Preset.Count; i++)
                if (SzEq(Preset[i], sz + (iTry == 0 ? ("") : (iTry.ToString())) ))
                {
                    iTry++;
                    i = -1;
                }

            return sz + (iTry == 0 ? ("") : (iTry.ToString()));
        }

        // tsExcept : except type
        // add trigger sources
        public unsafe void PresetAddTriggers(byte tsExcept)
        {
            // Adds, in a fixed order, the trigger sources that OOControl.instinfo reports, leaving
            // out the one that matches tsExcept; nothing is added for a sound card. Entries go
            // through PresetAdd(string), so duplicates are skipped and each new entry raises the
            // preset events.
            if (OOControl.IsSoundCard)
                return;

            if (tsExcept != (byte)TTriggerSource.trigsrcScope && OOControl.instinfo->dwAnalogIn != 0)
                PresetAdd(OOControl.szTSScope);

            for (int i = 0; i < OOControl.instinfo->nPattern; i++)
            {
                // Only the first four patterns and the first four external inputs have their own
                // exception code to skip.
                if (i == 0 && tsExcept == (byte)TTriggerSource.trigsrcPattern1) continue;
                if (i == 1 && tsExcept == (byte)TTriggerSource.trigsrcPattern2) continue;
                if (i == 2 && tsExcept == (byte)TTriggerSource.trigsrcPattern3) continue;
                if (i == 3 && tsExcept == (byte)TTriggerSource.trigsrcPattern4) continue;

                // Each pattern's name is read as a null-terminated byte string from rgPattern at
                // an offset computed from i.
                PresetAdd(new string((sbyte*)(OOControl.instinfo->rgPattern + i * 173 + 16)));
            }
            if (tsExcept != (byte)TTriggerSource.trigsrcAnalogIn && OOControl.instinfo->dwDigitalIn != 0)
                PresetAdd(OOControl.szTSAna);
            if (tsExcept != (byte)TTriggerSource.trigsrcDigitalIn && OOControl.instinfo->dwDigitalOut != 0)
                PresetAdd(OOControl.szTSPat);
            if (tsExcept != (byte)TTriggerSource.trigsrcDetectorDigitalIn)
                PresetAdd(OOControl.szTSPC);

            for (int i = 0; i < OOControl.instinfo->nExternal; i++)
            {
                if (i == 0 && tsExcept == (byte)TTriggerSource.trigsrcExternal1) continue;
                if (i == 1 && tsExcept == (byte)TTriggerSource.trigsrcExternal2) continue;
                if (i == 2 && tsExcept == (byte)TTriggerSource.trigsrcExternal3) continue;
                if (i == 3 && tsExcept == (byte)TTriggerSource.trigsrcExternal4) continue;

                // External inputs are named by their 1-based number.
                PresetAdd("External " + (i + 1));
            }
        }

        /// <summary>
        /// Lets go of the bus that SetBus subscribed to.
        /// </summary>
        void Destroy()
        {
            if (Bus != null && pEventBus != null)
                Bus.Event -= pEventBus;
            // Clearing both fields lets a second Destroy call pass without effect.
            pEventBus = null;
            Bus = null;
        }

        /// <summary>
        /// When disposing, detaches from the bus first; base.Dispose(true) runs in finally, so it
        /// still happens if Destroy throws. The non-disposing path skips Destroy and calls
        /// base.Dispose(false) only.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
