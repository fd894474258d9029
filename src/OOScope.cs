/*
 * Defines oscilloscope channels that read samples from unmanaged buffers and map between sample
 * values and screen pixels. OOScopeChannel holds the display settings: range, offset, sample mode,
 * noise band, units and draw styles. It reads samples through raw pointers into the data block and
 * config block held by the attached OOScopeDatCfg, and bounds-checks each read against an int
 * stored in that block. Changes to settings come back to the owner as the EventConfig, EventData,
 * EventColor, EventOrder and EventRemove events. OOScopeChannelTime replaces sample reads with
 * computed times, so a sample index is converted to seconds through the time range and offset.
 */
using System;
using System.Drawing;
namespace Instrumentation
{
    public abstract partial class OOScopeChannel : OOBat
    {
        public event SimpleEvent EventConfig;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed by another thread
        /// between the null check and the call cannot make the call fail; the same pattern is used
        /// by every raise method below.
        /// </summary>
        protected void raise_EventConfig()
        {
            SimpleEvent handler = null;
            handler = EventConfig;
            if (handler != null) {
                handler();
            }
        }

        public event SimpleEvent EventData;
        protected void raise_EventData()
        {
            SimpleEvent handler = null;
            handler = EventData;
            if (handler != null) {
                handler();
            }
        }

        public event SimpleEventString EventRemove;
        protected void raise_EventRemove(string value0)
        {
            SimpleEventString handler = null;
            handler = EventRemove;
            if (handler != null) {
                handler(value0);
            }
        }

        public event SimpleEvent EventColor;
        protected void raise_EventColor()
        {
            SimpleEvent handler = null;
            handler = EventColor;
            if (handler != null) {
                handler();
            }
        }

        public event SimpleEvent EventOrder;
        protected void raise_EventOrder()
        {
            SimpleEvent handler = null;
            handler = EventOrder;
            if (handler != null) {
                handler();
            }
        }

        /// <summary>
        /// Time channel this channel is plotted against; the constructor creates UnitsValue only
        /// when this is non-null.
        /// </summary>
        public OOScopeChannel ChannelTime;
        public OODraw DrawPlot;
        public OODraw DrawText;
        public OOScopeValueOffset Offset;
        public OOScopeValueRange Range;
        public double TriggerLevel;
        public int iCh;
        public int cData;
        /// <summary>
        /// Unmanaged sample buffer read by the int indexer; it is only read when pDatCfg and its
        /// data block are present and the index is in range.
        /// </summary>
        public unsafe double* rgData;
        public unsafe double* rgMin;
        public unsafe double* rgMax;
        public OOScopeDatCfg pDatCfg;
        public OODrawStyle DrawStyle;
        public bool IsReal;
        public bool IsMath;
        public bool IsRef;
        public bool IsTime;
        /// <summary>
        /// Rounding step passed to Utils.NiceValue by get_Data; math and reference channels
        /// recompute it from the range in DoEventConfig.
        /// </summary>
        public double Precision;
        public OOValue SampleMode;
        public OOLogic ShowNoise;
        public OOValue UnitsValue;
        public OOValue Attenuation;
        protected int iZetOrder;
        /// <summary>
        /// If any step below throws, fOk stays false and the finally block disposes the base
        /// object, so a half-built channel does not keep its resources. Range and Offset are not
        /// created here and must be assigned before InitEventConfig is called.
        /// </summary>
        public unsafe OOScopeChannel(OOScopeChannel ChannelTime, int iCh, string szName, string Text, OODrawStyle DrawStyle, Color col) : base()
        {
            bool fOk = false;
            try {
                this.ChannelTime = ChannelTime;
                this.iCh = iCh;
                // Sets the order through the property, so a change from the default 0 raises
                // EventOrder (to no subscribers yet).
                this.ZetOrder = -1;
                this.Name = szName;
                this.LName = Text;
                this.Alias = this.Name;
                this.DrawStyle = DrawStyle;
                this.IsReal = false;
                this.IsMath = false;
                this.IsRef = false;
                this.IsTime = false;
                this.Precision = 0.001;
                this.cData = 0;
                this.rgData = null;
                this.rgMin = null;
                this.rgMax = null;
                // The preset order fixes the index meaning: Decimate is 0, Average is 1, Min/Max
                // is 2, so the default "Average" matches the default index 1 used by LoadSettings.
                this.SampleMode = new OOValue(TValueStyle.Preset, "", "osc.channel.sample.mode", "Average");
                this.SampleMode.Name = "Sample Mode";
                this.SampleMode.PresetAdd("Decimate");
                this.SampleMode.PresetAdd("Average");
                this.SampleMode.PresetAdd("Min/Max");
                this.ShowNoise = new OOLogic("osc.channel.show.noise", true);
                this.ShowNoise.Name = "Show Noise Band";
                if (ChannelTime != null) {
                    this.UnitsValue = new OOValue(TValueStyle.None, "", "osc.channel.units", "V");
                    this.UnitsValue.Name = "Units";
                    this.UnitsValue.SpecialText = "V";
                    this.UnitsValue.PresetAdd("V");
                    this.UnitsValue.PresetAdd("A");
                    this.UnitsValue.PresetAdd("W");
                }
                if (DrawStyle != null) {
                    this.DrawText = new OODraw(DrawStyle, col, false);
                    this.DrawPlot = new OODraw(DrawStyle, col, true);
                    this.DrawText.szCfg = "osc.channels." + this.Name + ".text";
                    this.DrawPlot.szCfg = "osc.channels." + this.Name + ".plot";
                    this.DrawText.EventColor += new SimpleEvent(this.DoEventColor);
                }
                this.SampleMode.Event += new SimpleEvent(this.OnEventSampleMode);
                this.ShowNoise.Event += new SimpleEvent(this.OnEventShowNoise);
                // Without UnitsValue there is nothing more to subscribe; fOk is set before the
                // early return so the finally block does not dispose.
                if (this.UnitsValue == null) {
                    fOk = true;
                    return;
                }
                this.UnitsValue.Event += new SimpleEvent(this.OnEventUnits);
                fOk = true;
            }
            finally {
                if (!fOk) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Must run after Range and Offset are assigned: it gives them config keys built from the
        /// channel name, routes their change events to DoEventConfig and registers them as
        /// sub-values through BAdd. Each call adds another subscription to each event.
        /// </summary>
        public void InitEventConfig()
        {
            if (this.Range != null) {
                this.Range.szCfg = "osc.channels." + this.Name + ".range";
            }
            if (this.Offset != null) {
                this.Offset.szCfg = "osc.channels." + this.Name + ".offset";
            }
            if (this.Offset != null) {
                this.Offset.Event += new SimpleEvent(this.DoEventConfig);
            }
            if (this.Range != null) {
                this.Range.Event += new SimpleEvent(this.DoEventConfig);
            }
            this.BAdd(this.Range);
            this.BAdd(this.Offset);
        }

        public void DoEventConfig()
        {
            // Only math and reference channels derive Precision from the range, as one
            // ten-thousandth of it; for example a range of 10 gives 0.001.
            if (this.IsMath || this.IsRef) {
                if (this.Range != null) {
                    this.Precision = ((OOValue)this.Range).Value / 10000.0;
                }
            }
            this.raise_EventConfig();
        }

        /// <summary>
        /// Stores the data config, passes it on to Range and Offset, and only then raises
        /// EventData, so listeners see the sub-values already updated.
        /// </summary>
        public virtual void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            this.pDatCfg = pDatCfg;
            if (this.Range != null) {
                this.Range.SetDatCfg(pDatCfg);
            }
            if (this.Offset != null) {
                this.Offset.SetDatCfg(pDatCfg);
            }
            this.raise_EventData();
        }

        public Color Color
        {
            set
            {
                if (this.DrawText != null) {
                    this.DrawText.Color = value;
                }
                if (this.DrawPlot != null) {
                    this.DrawPlot.Color = value;
                }
            }
            get
            {
                // Reports the text colour; a channel without draw objects reports Transparent.
                Color b__ = default(Color);
                if (this.DrawText != null) {
                    b__ = this.DrawText.Color;
                }
                else {
                    b__ = Color.Transparent;
                }
                return b__;
            }
        }

        public void DoEventColor()
        {
            this.raise_EventColor();
        }

        public override bool Enabled
        {
            set
            {
                // Setting the same value again does nothing; a real change raises EventEnabled and
                // then goes through DoEventConfig, so EventConfig follows.
                if (this.fEnabled == value) {
                    return;
                }
                this.fEnabled = value;
                this.raise_EventEnabled();
                this.DoEventConfig();
            }
        }

        public int ZetOrder
        {
            get
            {
                int b__ = 0;
                b__ = this.iZetOrder;
                return b__;
            }
            set
            {
                if (value != this.iZetOrder) {
                    this.iZetOrder = value;
                    this.raise_EventOrder();
                }
            }
        }

        /// <summary>
        /// Rounds the raw sample to Precision with Utils.NiceValue; out-of-range indices read as
        /// 0.0 through the indexer.
        /// </summary>
        public virtual double get_Data(int i)
        {
            double b__ = 0;
            b__ = Utils.NiceValue(this[i], this.Precision);
            return b__;
        }

        /// <summary>
        /// The base channel has no digital samples, so it always returns NaN; OOScopeChannelTime
        /// overrides it.
        /// </summary>
        public virtual double get_DigData(int i)
        {
            double b__ = 0;
            b__ = double.NaN;
            return b__;
        }

        [System.Runtime.CompilerServices.IndexerName("RawData")]
        public virtual unsafe double this[double i]
        {
            // Interpolates linearly between the two neighbouring samples. For example, at i = 2.25
            // with sample 2 = 1.0 and sample 3 = 3.0, the result is 1.0 + (3.0 - 1.0) * 0.25 =
            // 1.5. Each neighbour goes through the bounds-checked int indexer, so an edge index
            // reads 0.0 for the missing neighbour.
            get
            {
                double m0 = 0;
                double m1 = 0;
                m0 = this[((int)(i))];
                m1 = this[((int)(i + 1.0))];
                return m0 + (m1 - m0) * (i - Math.Floor(i));
            }
        }

        [System.Runtime.CompilerServices.IndexerName("RawData")]
        public virtual unsafe double this[int i]
        {
            get
            {
                double b__ = 0;
                // Real channels need one extra condition before reading: a nonzero int at a fixed
                // offset in the data block. Otherwise both branches read rgData only when the
                // index is below the same int that ValidSamples returns, and return 0.0 outside
                // it.
                if (this.IsReal) {
                    if ((this.pDatCfg != null && this.pDatCfg.pDat != null) && ((*(int*)((IntPtr)this.pDatCfg.pDat + 60)) != 0) && (this.rgData != null) && (i >= 0) && (i < (*(int*)((IntPtr)this.pDatCfg.pDat + 36)))) {
                        b__ = *(double*)(rgData + i);
                    }
                    else {
                        b__ = 0.0;
                    }
                }
                else if ((this.pDatCfg != null) && (this.pDatCfg.pDat != null) && (this.rgData != null) && (i >= 0) && (i < *(int*)((IntPtr)this.pDatCfg.pDat + 36))) {
                    b__ = *(double*)(rgData + i);
                }
                else {
                    b__ = 0.0;
                }
                return b__;
            }
        }

        /// <summary>
        /// Does nothing here; it is left for derived channels to react to a sample mode change.
        /// </summary>
        public virtual void OnEventSampleMode()
        {
        }

        public virtual void OnEventShowNoise()
        {
            this.raise_EventConfig();
        }

        /// <summary>
        /// Maps TAcqFilter numerically onto the SampleMode preset index, so enum values follow the
        /// Decimate, Average, Min/Max order set in the constructor.
        /// </summary>
        public virtual TAcqFilter AcqFilter
        {
            set
            {
                this.SampleMode.Index = ((int)(value));
            }
            get
            {
                TAcqFilter b__ = 0;
                b__ = ((TAcqFilter)(this.SampleMode.Index));
                return b__;
            }
        }

        /// <summary>
        /// Returns AcqFilter unchanged here; derived classes may override it.
        /// </summary>
        public virtual TAcqFilter AcqFilterReal
        {
            get
            {
                TAcqFilter b__ = 0;
                b__ = AcqFilter;
                return b__;
            }
        }

        /// <summary>
        /// Converts a pixel row y in a plot of height h to a value, with sy scaling and py shifting
        /// the vertical position. Only Offset is checked for null, and Range is used directly.
        /// </summary>
        public double YH2V(double y, int h, double sy, double py)
        {
            double b__ = 0;
            if (this.Offset != null) {
                b__ = ((OOValue)this.Range).Value * (0.5 - py - 1.0 * y / h * sy) - this.Offset.VValue;
            }
            else {
                b__ = 0.0;
            }
            return b__;
        }

        /// <summary>
        /// Converts pixel row y to a value with no extra scale or shift. For example, with Range
        /// 10, h = 100, y = 25 and offset 0, the result is 10 * (0.5 - 0.25) = 2.5, so row 0 is the
        /// top of the range.
        /// </summary>
        public double YH2V(double y, int h)
        {
            double b__ = 0;
            if (this.Offset != null) {
                b__ = ((OOValue)this.Range).Value * (0.5 - 1.0 * y / h) - this.Offset.VValue;
            }
            else {
                b__ = 0.0;
            }
            return b__;
        }

        public double VH2Y(double v, int h, double sy, double py)
        {
            double b__ = 0;
            if (this.Offset != null) {
                b__ = 1.0 * (0.5 - py - (v + this.Offset.VValue) / ((OOValue)this.Range).Value) * h / sy;
            }
            else {
                b__ = 0.0;
            }
            return b__;
        }

        /// <summary>
        /// Inverse of the two-argument YH2V: a value of 2.5 with Range 10, h = 100 and offset 0
        /// gives 100 * (0.5 - 0.25) = 25.
        /// </summary>
        public double VH2Y(double v, int h)
        {
            double b__ = 0;
            if (this.Offset != null) {
                b__ = 1.0 * h * (0.5 - (v + this.Offset.VValue) / ((OOValue)this.Range).Value);
            }
            else {
                b__ = 0.0;
            }
            return b__;
        }

        /// <summary>
        /// Only raises EventRemove with the channel name; the subscribers do the actual removal.
        /// </summary>
        public virtual void Remove()
        {
            this.raise_EventRemove(this.Name);
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            // Every key is scoped as "<szKey>.channel.<Name>.", so channels are told apart by
            // their Name.
            szKey = szKey + ".channel." + this.Name;
            cfg.Set(szKey + ".enabled", this.Enabled);
            cfg.Set(szKey + ".shownoise", this.MinMaxDisplay);
            cfg.Set(szKey + ".filter", this.SampleMode.Index);
            cfg.Set(szKey + ".trigger.level", this.TriggerLevel);
            if (this.Offset != null) {
                ((OOValue)this.Offset).SaveSettings(cfg, szKey + ".offset");
            }
            if (this.Range != null) {
                ((OOValue)this.Range).SaveSettings(cfg, szKey + ".range");
            }
            if (this.DrawPlot != null) {
                this.DrawPlot.SaveSettings(cfg, szKey + ".plot");
            }
            if (this.DrawText != null) {
                this.DrawText.SaveSettings(cfg, szKey + ".text");
            }
        }

        /// <summary>
        /// Plain values come from cfgValue and draw styles from cfgStyle. Setting Enabled can raise
        /// EventEnabled and EventConfig while loading.
        /// </summary>
        public virtual void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            szKey = szKey + ".channel." + this.Name;
            this.SampleMode.Index = cfgValue.Get(szKey + ".filter", 1);
            this.Enabled = cfgValue.Get(szKey + ".enabled", true);
            this.MinMaxDisplay = cfgValue.Get(szKey + ".shownoise", true);
            this.TriggerLevel = cfgValue.Get(szKey + ".trigger.level", 0.0);
            if (this.Range != null) {
                ((OOValue)this.Range).LoadSettings(cfgValue, szKey + ".range");
            }
            if (this.Offset != null) {
                ((OOValue)this.Offset).LoadSettings(cfgValue, szKey + ".offset");
                // Runs only after Range and Offset have both been loaded.
                this.Offset.OnRange();
            }
            if (this.DrawPlot != null) {
                this.DrawPlot.LoadSettings(cfgStyle, szKey + ".plot");
            }
            if (this.DrawText != null) {
                this.DrawText.LoadSettings(cfgStyle, szKey + ".text");
            }
        }

        /// <summary>
        /// Besides the base reset, it clears the offset to zero; the range keeps its value.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (this.Offset != null) {
                ((OOValue)this.Offset).Value = 0.0;
            }
        }

        /// <summary>
        /// Each pDatCfg-backed count below returns 0 when no data config is attached.
        /// </summary>
        public int Display
        {
            get
            {
                int b__ = 0;
                if (this.pDatCfg != null) {
                    b__ = this.pDatCfg.Display;
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        public int DigDisplay
        {
            get
            {
                int b__ = 0;
                if (this.pDatCfg != null) {
                    b__ = this.pDatCfg.LogDisplay;
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        public int DisplayMinMax
        {
            get
            {
                int b__ = 0;
                if (this.pDatCfg != null) {
                    b__ = this.pDatCfg.DisplayMinMax;
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        public int Samples
        {
            get
            {
                int b__ = 0;
                if (this.pDatCfg != null) {
                    b__ = this.pDatCfg.Size;
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        public int DigSamples
        {
            get
            {
                int b__ = 0;
                if (this.pDatCfg != null) {
                    b__ = this.pDatCfg.LogSize;
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        /// <summary>
        /// Reads the same int from the data block that the int indexer uses as its upper bound.
        /// </summary>
        public unsafe int ValidSamples
        {
            get
            {
                int b__ = 0;
                if ((this.pDatCfg != null) && (this.pDatCfg.pDat != null)) {
                    b__ = *(int*)((IntPtr)this.pDatCfg.pDat + 36);
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        /// <summary>
        /// Returns an int from the data block only when several config fields match, including the
        /// data count equalling a config field; in all other cases it returns 0.
        /// </summary>
        public unsafe int IdxWrite
        {
            get
            {
                int b__ = 0;
                if (((this.pDatCfg != null) && (this.pDatCfg.pDat != null) && (this.pDatCfg.pCfg != null)) && (*(int*)((IntPtr)this.pDatCfg.pCfg + 382) != 0) && ((*(int*)((IntPtr)this.pDatCfg.pCfg + 294)) == 2) && ((*(int*)((IntPtr)this.pDatCfg.pDat + 36)) == *(int*)((IntPtr)this.pDatCfg.pCfg + 322))) {
                    b__ = *(int*)((IntPtr)this.pDatCfg.pDat + 40);
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        /// <summary>
        /// True only when a data block is attached and its valid sample count is positive.
        /// </summary>
        public unsafe bool IsData
        {
            get
            {
                bool b__ = false;
                b__ = (this.pDatCfg != null) && (this.pDatCfg.pDat != null) && ((*(int*)((IntPtr)this.pDatCfg.pDat + 36)) > 0);
                return b__;
            }
        }

        /// <summary>
        /// Backed by the ShowNoise checkbox; it is saved and loaded under the ".shownoise" key.
        /// </summary>
        public bool MinMaxDisplay
        {
            set
            {
                this.ShowNoise.Checked = value;
            }
            get
            {
                bool b__ = false;
                b__ = this.ShowNoise.Checked;
                return b__;
            }
        }

        /// <summary>
        /// Integer division of two data-block ints; a zero divisor, or a missing block, returns 0.
        /// </summary>
        public unsafe int DataPerMinMax
        {
            get
            {
                int b__ = 0;
                if ((this.pDatCfg != null) && (this.pDatCfg.pDat != null) && ((*(int*)((IntPtr)this.pDatCfg.pDat + 12)) != 0)) {
                    b__ = (*(int*)((IntPtr)this.pDatCfg.pDat + 8)) / (*(int*)((IntPtr)this.pDatCfg.pDat + 12));
                }
                else {
                    b__ = 0;
                }
                return b__;
            }
        }

        /// <summary>
        /// Lower edge of the visible band: with Range 10 and offset VValue 1, Low is -5 - 1 = -6
        /// and High is 5 - 1 = 4.
        /// </summary>
        public double Low
        {
            get
            {
                double b__ = 0;
                if (this.Offset != null) {
                    b__ = -((OOValue)this.Range).Value / 2.0 - this.Offset.VValue;
                }
                else {
                    b__ = 0.0;
                }
                return b__;
            }
        }

        public double High
        {
            get
            {
                double b__ = 0;
                if (this.Offset != null) {
                    b__ = ((OOValue)this.Range).Value / 2.0 - this.Offset.VValue;
                }
                else {
                    b__ = 0.0;
                }
                return b__;
            }
        }

        /// <summary>
        /// Same as Low and High, but using the Real values of Range and Offset.
        /// </summary>
        public double RealLow
        {
            get
            {
                double b__ = 0;
                if (this.Offset != null) {
                    b__ = -this.Range.Real / 2.0 - this.Offset.Real;
                }
                else {
                    b__ = 0.0;
                }
                return b__;
            }
        }

        public double RealHigh
        {
            get
            {
                double b__ = 0;
                if (this.Offset != null) {
                    b__ = this.Range.Real / 2.0 - this.Offset.Real;
                }
                else {
                    b__ = 0.0;
                }
                return b__;
            }
        }

        /// <summary>
        /// Copies the units text into the Type of both Range and Offset; if either one is missing,
        /// nothing is done and EventConfig is not raised.
        /// </summary>
        public void OnEventUnits()
        {
            if ((this.Offset != null) && (this.Range != null)) {
                this.Range.Type = this.Units;
                this.Offset.Type = this.Units;
                this.raise_EventConfig();
            }
        }

        public string Units
        {
            // A channel without UnitsValue reports seconds ("s"), and setting Units on it is
            // ignored.
            get
            {
                string b__ = null;
                if (this.UnitsValue != null) {
                    b__ = this.UnitsValue.Text;
                }
                else {
                    b__ = "s";
                }
                return b__;
            }
            set
            {
                if (this.UnitsValue != null) {
                    this.UnitsValue.Text = value;
                }
            }
        }

        /// <summary>
        /// Hands the drawing to DrawStyle with this channel's pen and brush; it requires DrawStyle
        /// and DrawPlot to be present.
        /// </summary>
        public PointF[] PlotAnalog(Graphics g, int range, double sx, bool fsecond)
        {
            PointF[] b__ = null;
            b__ = this.DrawStyle.PlotAnalog(g, this.DrawPlot.pen, this.DrawPlot.brush, range, sx, fsecond);
            return b__;
        }

        public override string Text
        {
            get
            {
                string b__ = null;
                // Builds "Name: sub1: text1, sub2: text2, "; the Substring then drops the last two
                // characters. With no sub-values only "Name: " is built, which trims to "Name".
                b__ = this.NiceName + ": ";
                int m0 = 0;
                for (m0 = 0; m0 < this.BCount; m0++) {
                    b__ = b__ + this.get_B(m0).NiceName + ": " + ((OOValue)this.get_B(m0)).Text + ", ";
                }
                b__ = b__.Substring(0, b__.Length - 2);
                return b__;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The values are released in a try block so the base disposal in finally still runs if
            // the release throws.
            if (disposing) {
                try {
                    this.ReleaseValues();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }
    }

    public partial class OOScopeChannelTime : OOScopeChannel
    {
        /// <summary>
        /// Time scale and position values of the time channel; they receive the data config in
        /// SetDatCfg.
        /// </summary>
        public OOScopeValueTimeBase TimeBase;
        public OOScopeValueTimePosition TimePosition;
        private void ClearTimeValues()
        {
            this.TimeBase = null;
            this.TimePosition = null;
        }

        /// <summary>
        /// Replaces the base version entirely: only TimePosition and TimeBase get the data config,
        /// and Range and Offset are not passed it here. A double from the current config is read
        /// first and written into TimePosition after both SetDatCfg calls, so it is the last value
        /// set there. NaN means nothing was read.
        /// </summary>
        public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            this.pDatCfg = pDatCfg;
            double b__ = double.NaN;
            if ((pDatCfg != null) && (pDatCfg.pCfgCur != null)) {
                b__ = *(double*)((IntPtr)pDatCfg.pCfgCur + 298);
            }
            if (this.TimePosition != null) {
                this.TimePosition.SetDatCfg(pDatCfg);
            }
            if (this.TimeBase != null) {
                this.TimeBase.SetDatCfg(pDatCfg);
            }
            if ((this.TimePosition != null) && (!Double.IsNaN(b__))) {
                ((OOScopeValueOffset)this.TimePosition).VValue = b__;
            }
            // Precision is the reciprocal of a config double; for example 1000 gives 0.001. Zero
            // or a missing config falls back to 1e-9.
            if ((pDatCfg != null) && (pDatCfg.pCfg != null) && (*(double*)((IntPtr)pDatCfg.pCfg + 284) != 0.0)) {
                this.Precision = 1.0 / (*(double*)((IntPtr)pDatCfg.pCfg + 284));
            }
            else {
                this.Precision = 0.000000001;
            }
            this.raise_EventData();
        }

        /// <summary>
        /// Maps a sample index to seconds across the display. For example, with Display 1000,
        /// Range.Real 0.01 and Offset.Real 0, index 250 gives 0.01 * (0.25 - 0.5) = -0.0025, and
        /// index 500 is the centre, giving Offset.Real.
        /// </summary>
        public double TimeOf(double idx)
        {
            double b__ = 0;
            b__ = this.Range.Real * (1.0 * idx / this.Display - 0.5) + this.Offset.Real;
            return b__;
        }

        /// <summary>
        /// Inverse of TimeOf: -0.0025 s with the same settings gives 1000 * (0.5 - 0.25) = 250.
        /// </summary>
        public double IndexOfTime(double sec)
        {
            double b__ = 0;
            b__ = 1.0 * this.Display * (0.5 + (sec - this.Offset.Real) / this.Range.Real);
            return b__;
        }

        public override double get_Data(int i)
        {
            double b__ = 0;
            if (this.Precision != 0.0) {
                // Times are rounded a thousand times finer than Precision, so a precision of 0.001
                // rounds to 1e-6 s.
                b__ = Utils.NiceValue(this.TimeOf(i), this.Precision / 1000.0);
            }
            else {
                b__ = this.TimeOf(i);
            }
            return b__;
        }

        /// <summary>
        /// The time channel has no sample buffer; each index returns its computed time, so the
        /// double indexer interpolates between times.
        /// </summary>
        public override double this[int i]
        {
            get
            {
                double b__ = 0;
                b__ = this.TimeOf(i);
                return b__;
            }
        }

        /// <summary>
        /// Same mapping as TimeOf, using the digital display width and the DigReal values of Range
        /// and Offset.
        /// </summary>
        public double DigTimeOf(double idx)
        {
            double b__ = 0;
            b__ = this.Range.DigReal * (1.0 * idx / this.DigDisplay - 0.5) + this.Offset.DigReal;
            return b__;
        }

        public double DigIndexOfTime(double sec)
        {
            double b__ = 0;
            b__ = 1.0 * this.DigDisplay * (0.5 + (sec - this.Offset.DigReal) / this.Range.DigReal);
            return b__;
        }

        public override double get_DigData(int i)
        {
            double b__ = 0;
            if (this.Precision != 0.0) {
                // Digital times are rounded only ten times finer than Precision.
                b__ = Utils.NiceValue(this.DigTimeOf(i), this.Precision / 10.0);
            }
            else {
                b__ = this.DigTimeOf(i);
            }
            return b__;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    // Drops the time value references before the base disposal, which runs in
                    // finally even if this step throws.
                    this.ClearTimeValues();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }
    }
}
