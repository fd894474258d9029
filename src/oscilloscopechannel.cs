/*
 * Models the real (acquired) scope channels and the collection that creates them. Each
 * OOScopeChannelReal owns its range, offset, attenuation and demo-signal values, and writes them
 * into its own slot rgdc[iCh] of the current configuration held by pDatCfg. SetDatCfg binds that
 * slot and the channel's sample buffers, and the value events then push later edits into the slot
 * and raise config events. OOScopeRealChannels picks a free channel number and a colour for each
 * new channel, and passes settings load and save on to every channel in turn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace Instrumentation
{
    public partial class OOScopeChannelReal : OOScopeChannel
    {
        public OOValue DemoType;
        public OOValue DemoFreq;
        public OOValue DemoNoise;
        public OOValue DemoAmp;
        public OOValue Attenuation;

        /// <summary>
        /// If any step throws, the finally block disposes the partly built channel through the base
        /// class.
        /// </summary>
        public OOScopeChannelReal(OOScopeChannelTime ChannelTime, int iCh, OODrawStyle DrawStyle, Color col) :
            base(ChannelTime, iCh, "C" + (iCh + 1).ToString(), "Channel " + (iCh + 1).ToString(), DrawStyle, col)
        { bool fSucceeded = false; try {
            this.IsReal = true;
            Range = new OOScopeValueRange(iCh);
            Range.szDef = "1 V/div"; ;
            Range.szTip = "osc.range";
                Offset = new OOScopeValueOffset(iCh, Range);
                // Spreads the default offsets per channel: iCh 0 gives (31%8)-4 = 3 V, iCh 1 gives
                // 1 V, iCh 2 gives -1 V and iCh 3 gives -3 V.
                if (DrawStyle != null) Offset.szDef = ((31 - iCh * 2) % 8 - 4).ToString() + " V";
                else Offset.szDef = "0 V";
                Offset.szTip = "osc.offset";
                string szType;
                if (iCh == 0) szType = "Sine";
                else if (iCh == 1) szType = "Rectangle";
                else if (iCh == 2) szType = "Triangle";
                else szType = "Burst";
                
                DemoType = new OOValue(TValueStyle.Preset, "", "osc.demo.type", szType);
                DemoType.Name = "Type";
                DemoType.PresetAdd("DC");
                DemoType.PresetAdd("Sine");
                DemoType.PresetAdd("Rectangle");
                DemoType.PresetAdd("Triangle");
                DemoType.PresetAdd("Burst");
                DemoType.Index = 0;

                // Integer division sets the default frequency, so iCh 2 gets 1000/3 = 333 Hz.
                DemoFreq = new OOValue(TValueStyle.Full, "Hz", "osc.demo.frequency", (1000/(iCh + 1)).ToString() + " Hz");
                DemoFreq.Name = "Frequency";
                DemoFreq.MinMax(0.01, 1000000.0, 0.01);
                DemoFreq.Value = 1000 / (iCh + 1);

                DemoNoise = new OOValue(TValueStyle.Full, "%", "osc.demo.noise", "2 %");
                DemoNoise.Name = "Noise";
                DemoNoise.MinMax(0, 100.0, 1.0);
                DemoNoise.Value = 11;

                DemoAmp = new OOValue(TValueStyle.Full, "V", "osc.demo.amplitude", "1 V");
                DemoAmp.Name = "Amplitude";
                DemoAmp.MinMax(0.01, 10.0, 0.01);
                DemoAmp.Value = 1;

                Attenuation = new OOValue(TValueStyle.Full, TPresetStep.StepNone, "X", "osc.attenuation", "1 X");
                Attenuation.Name = "Attenuation";
                Attenuation.MinMax(0.001, 1000.0, 0.001, 0.001);
                Attenuation.Value = 1.0;
                Attenuation.PresetAdd(10.0);
                Attenuation.PresetAdd(1.0);

                // One delegate is shared by the four demo values, so a change to any of them runs
                // OnDemo.
                SimpleEvent del = new SimpleEvent(OnDemo);
                DemoType.Event += del;
                DemoFreq.Event += del;
                DemoNoise.Event += del;
                DemoAmp.Event += del;
                Attenuation.Event += new SimpleEvent(OnEventAttenuation);
                AcqFilter = TAcqFilter.Average;
            InitEventConfig();
            // Pushes the demo values into the configuration, if one is already bound.
            OnDemo();
            fSucceeded = true; } finally { if(!fSucceeded) base.Dispose(true); }}
        /// <summary>
        /// Falls back to 1.0 while Attenuation is still null, so the limit math stays finite.
        /// </summary>
        public double Att { get { return Attenuation != null ? Attenuation.Value : 1.0; } }
        /// <summary>
        /// Rescales the offset and range limits by the probe attenuation and stores the attenuation
        /// in this channel's config slot. The smallest range step is RangeMin/2^(bits-1), snapped
        /// by Utils.Find125. For example, RangeMin 1 with 8 bits gives 1/128. A config event is
        /// raised even when no config is bound.
        /// </summary>
        unsafe public void OnEventAttenuation()
        {
            string uniCut = null;
            if (OOControl.IsSoundCard) uniCut = "%"; else uniCut = "V";
            Offset.Type = uniCut;
            Range.Type = uniCut;

            double maxRange = OOControl.instinfo->RangeMin;
            maxRange = maxRange / Math.Pow(2, OOControl.instinfo->bits - 1);
            maxRange = Utils.Find125(maxRange);
            double amplifierScale = 1;
            // The amplifierScale factor of 10 widens the offset limits and the range maximum, but
            // not the range minimum.
            if (Utils.AttilaTheHun)
                amplifierScale = 10;
            Offset.MinMax(amplifierScale * Att * OOControl.instinfo->OffsetMin, amplifierScale * Att * OOControl.instinfo->OffsetMax, Att * maxRange);
            Range.MinMax(Att * maxRange, amplifierScale * Att * OOControl.instinfo->RangeMax);
            if (pDatCfg != null && pDatCfg.pCfgCur != null)
            {
                pDatCfg.pCfgCur->rgdc[iCh].vAttenuant = Att;
            }
            raise_EventConfig();
        }
        /// <summary>
        /// A null config, or one without current or data blocks, clears the sample count and the
        /// buffers. Offset and Range are bound before the offset is copied in. The stored vOffset
        /// is negated into Offset.VValue.
        /// </summary>
        public unsafe override void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            this.pDatCfg = pDatCfg;
            if (pDatCfg != null && pDatCfg.pCfgCur != null && pDatCfg.pDat != null)
            {
                cData = pDatCfg.pDat->cSamples;
                rgData = pDatCfg.pDat->rgdc[iCh].rgData;
                rgMin = pDatCfg.pDat->rgdc[iCh].rgMin;
                rgMax = pDatCfg.pDat->rgdc[iCh].rgMax;
                Precision = pDatCfg.pDat->rgdc[iCh].discoveryPrecision;
                AcqFilter = (TAcqFilter)pDatCfg.pCfgCur->rgdc[iCh].eFilt;
            }
            else { cData = 0; rgData = rgMin = rgMax = null; }
            // NaN marks that there is no stored offset, so VValue is left unchanged.
            double vOffset = double.NaN;
            if (pDatCfg != null && pDatCfg.pCfgCur != null && iCh >= 0)
                vOffset = pDatCfg.pCfgCur->rgdc[iCh].vOffset;
            if (Offset != null) Offset.SetDatCfg(pDatCfg);
            if (Range != null) Range.SetDatCfg(pDatCfg);
            if (Offset != null && !double.IsNaN(vOffset))
                Offset.VValue = -vOffset;
            raise_EventData();
        }
        /// <summary>
        /// Does nothing when no config is bound. Otherwise the channel is enabled only if a current
        /// config exists and its fEn byte is non-zero.
        /// </summary>
        unsafe public void DoEnabled()
        {
            bool f;
            if (pDatCfg != null)
            {
                f = pDatCfg.pCfgCur != null && pDatCfg.pCfgCur->rgdc[iCh].fEn != 0;
                Enabled = (bool)f;
            }
        }
        /// <summary>
        /// Writes the flag back into the config as 1 or 0 before the base class updates its own
        /// state.
        /// </summary>
        public unsafe override bool Enabled
        {
            set
            {
                if (pDatCfg != null && pDatCfg.pCfgCur != null)
                    pDatCfg.pCfgCur->rgdc[iCh].fEn = (byte)(value ? 0x01 : 0x00);
                base.Enabled = value;
            }
        }
        /// <summary>
        /// Copies the demo settings into the slot and raises a config event, but only when a
        /// current config exists. The unchecked sbyte cast wraps any Index above 127.
        /// </summary>
        public unsafe void OnDemo()
        {
            if (pDatCfg != null && pDatCfg.pCfgCur != null)
            {
                pDatCfg.pCfgCur->rgdc[iCh].bDemoType = unchecked((sbyte)DemoType.Index);
                pDatCfg.pCfgCur->rgdc[iCh].dDemoFreq = DemoFreq.Value;
                pDatCfg.pCfgCur->rgdc[iCh].dDemoNoisePercent = DemoNoise.Value;
                pDatCfg.pCfgCur->rgdc[iCh].dDemoAmp = DemoAmp.Value;
                raise_EventConfig();
            }
        }
        /// <summary>
        /// Stores the sample-mode index as the filter only for channels 0 to 3, but always raises
        /// the config event.
        /// </summary>
        unsafe public override void OnEventSampleMode()
        {
            if (pDatCfg != null && pDatCfg.pCfgCur != null && iCh >= 0 && iCh < 4)
            {
                pDatCfg.pCfgCur->rgdc[iCh].eFilt = SampleMode.Index;
            }
            raise_EventConfig();
        }
        /// <summary>
        /// Reads the filter from pCfg, not pCfgCur. Without a config it returns the AcqFilter
        /// property.
        /// </summary>
        public unsafe override TAcqFilter AcqFilterReal
        {
            get
            {
                TAcqFilter Filter;
                if (pDatCfg != null && pDatCfg.pCfg != null)
                {
                    Filter = (TAcqFilter)pDatCfg.pCfg->rgdc[iCh].eFilt;
                }
                else
                {
                    Filter = AcqFilter;
                }
                return Filter;
            }
        }
        /// <summary>
        /// Keys are the caller's key, then the channel Name, then the value suffix. The base
        /// settings are saved last.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            Attenuation.SaveSettings(cfg, szKey + "." + this.Name + ".attenuation");
            DemoType.SaveSettings(cfg, szKey + "." + this.Name + ".demo.type");
            DemoFreq.SaveSettings(cfg, szKey + "." + this.Name + ".demo.frequency");
            DemoNoise.SaveSettings(cfg, szKey + "." + this.Name + ".demo.noise");
            DemoAmp.SaveSettings(cfg, szKey + "." + this.Name + ".demo.amplitude");
            base.SaveSettings(cfg, szKey);
        }
        public unsafe override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            Attenuation.LoadSettings(cfg, szKey + "." + this.Name + ".attenuation");
            DemoType.LoadSettings(cfg, szKey + "." + this.Name + ".demo.type");
            DemoFreq.LoadSettings(cfg, szKey + "." + this.Name + ".demo.frequency");
            DemoNoise.LoadSettings(cfg, szKey + "." + this.Name + ".demo.noise");
            DemoAmp.LoadSettings(cfg, szKey + "." + this.Name + ".demo.amplitude");
            // The default offset is reset from the first byte of instinfo before base.LoadSettings
            // runs. The value 4 gives the same spread as the constructor. The value 2 gives 2 V
            // for iCh 0 and -2 V for iCh 1.
            if (DrawStyle != null)
            {
                if (*(byte*)OOControl.instinfo == 4) Offset.szDef = ((31 - iCh * 2) % 8 - 4).ToString() + " V";
                else if (*(byte*)OOControl.instinfo == 2) Offset.szDef = ((7 - iCh * 4) % 8 - 5).ToString() + " V";
            }
            base.LoadSettings(cfg, szKey, cfgValue, cfgStyle);
        }
        /// <summary>
        /// The member cleanup is wrapped so that base.Dispose(true) runs even if it throws.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        { if (fDisposing) { try {
            DisposeMembers();
            } finally { base.Dispose(true); }} else base.Dispose(false); }
    }
    [DefaultMember("Item")]
    public class OOScopeRealChannels : OOScopeRGChannel
    {
        private OOScopeChannelTime ChannelTime;
        /// <summary>
        /// If base construction succeeds but a later step throws, the collection is disposed.
        /// </summary>
        public OOScopeRealChannels(OOScopeChannelTime ChannelTime, OODrawStyle DrawStyle) : base (DrawStyle)
        { bool fSucceeded = false; try {
            this.ChannelTime = ChannelTime;
            fSucceeded = true; } finally { if(!fSucceeded) base.Dispose(true); }}
        private void DisposeMembers()
        { ChannelTime = null; }
        public int Count { get { int n = rgChannel.Count; return n; } }
        /// <summary>
        /// Takes the next free channel number. Numbers 0 to 3 get fixed colours, and any higher
        /// number stays red.
        /// </summary>
        public void Add()
        {
            Color col;
            int i;
            OOScopeChannelReal Ch = null;
            i = FreeNumber;
            col = Color.Red;
            switch (i)
            {
                case 0:
                    col = Color.DarkOrange;
                    break;
                case 1:
                    col = Color.Blue;
                    break;
                case 2:
                    col = Color.DeepPink;
                    break;
                case 3:
                    col = Color.Green;
                    break;
            }
            Ch = new OOScopeChannelReal(ChannelTime, i, DrawStyle, col);
            this.Add(Ch);
        }
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            // Each channel builds its own keys under szKey, so one key is shared by all channels.
            for(int i = 0; i < Count; i++) this[i].SaveSettings(cfg, szKey);
        }
        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            for(int i = 0; i < Count; i++) this[i].LoadSettings(cfg, szKey, cfgValue, cfgStyle);
        }
        /// <summary>
        /// ChannelTime is dropped before base disposal, and the base disposal always runs.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        { if (fDisposing) { try {
            DisposeMembers();
            } finally { base.Dispose(true); }} else base.Dispose(false); }
    }
}
