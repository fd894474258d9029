/*
 * Builds the spectrum view's object tree: a set of trace channels, an optional set of four input
 * sources, and the spectrum object that owns them along with shared config, colour themes and
 * three unmanaged blocks. The OOSpectrum constructor subscribes its handlers to every channel,
 * source and config event and to the static OOControl master and device events. It then calls
 * OnEventDevice and OnEventChannelEnabled so its initial state follows the current device. When a
 * source's attenuation changes, its range and offset limits are recomputed from
 * OOControl.instinfo, and the source's Event then reaches the spectrum as a config change.
 * Settings go through AppSettings keys prefixed "spectrum.", channel order is repaired after
 * loading, and get_Text handles the Run, Stop, Wait and State commands registered in the
 * constructor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using static Module1;
using static Instrumentation.OOSpectrumConfig;

namespace Instrumentation
{
    public partial class OOSpectrumChannels : OOBat {  /// channels
        private OOSpectrumChannel[] Channel;

        public OOSpectrumChannels(OOSpectrumConfig Conf){
            int i;

            try{
                LName = "Traces";
                Name = LName;

                // The constructor creates 20 channels when Utils.AttilaTheHun is set and 10
                // otherwise, and the indexer and Length read this array.
                Channel = new OOSpectrumChannel[Utils.AttilaTheHun ? 20 : 10];

                for(i = 0; i < Channel.Length; i++){
                    Channel[i] = new OOSpectrumChannel(i, Conf);
                    BAdd(Channel[i]);
                }

            }catch{
                // On any failure the partly built object is disposed and the exception rethrown,
                // so the caller never receives a half-wired instance.
                base.Dispose(true); throw;
            }
        }

        public OOSpectrumChannel this[int i]{
            get{
                return Channel[i];
            }
        }

        public int Length{
            get{
                return Channel.Length;
            }
        }

        /// <summary>
        /// Members are disposed only on an explicit Dispose; the finally block runs base disposal
        /// even if member disposal throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                try {
                    DisposeMembers();
                } finally { base.Dispose(true); }
            } else base.Dispose(false);
        }
    }

    public class OOSpectrumSource : OOBat {  /// channel
        public event SimpleEvent Event;

        /// <summary>
        /// Each of the three values is named and keyed by Index + 1, so Index 0 gives "Channel 1"
        /// and keys such as "spectrum.channel1.range".
        /// </summary>
        public OOValue Offset;
        public OOValue Range;
        public OOValue Attenuation;

        public int Index;

        public OOSpectrumSource(int Index){
            try {
                this.Index = Index;

                Name = "Channel " + (Index + 1);

                Attenuation = new OOValue(TValueStyle.Full, TPresetStep.StepNone, "X","spectrum.channel" + (Index + 1) + ".attenuation", "1 X");
                Attenuation.Name = "Attenuation";
                // Attenuation accepts 0.001 to 1000, starts at 1 and offers presets 10 and 1.
                Attenuation.MinMax(0.001, 1000, 0.001, 0.001);
                Attenuation.Value = 1;
                Attenuation.PresetAdd(10);
                Attenuation.PresetAdd(1);

                Range = new OOValue(TValueStyle.Full, TPresetStep.Step125, "V", "spectrum.channel" + (Index + 1) + ".range", "Auto");
                Range.SpecialValue = 0;
                Range.SpecialText = "Auto";
                Range.Name = "Range";
                // These range and offset limits are only initial values; OnEventAttenuation
                // replaces them with limits taken from the device.
                Range.MinMax(0.001, 1000, 0.001, 0.001);

                Offset = new OOValue(TValueStyle.Full, TPresetStep.Step125, "V", "spectrum.channel" + (Index + 1) + ".offset", "0V");
                Offset.Name = "Offset";
                Offset.MinMax(0.001, 1000, 0.001, 0.001);

                // Attenuation changes recompute the limits before notifying, while offset and
                // range changes notify straight away.
                Attenuation.Event += OnEventAttenuation;

                Offset.Event += OnEventConfig;
                Range.Event += OnEventConfig;

                BAdd(Attenuation);
                BAdd(Range);
                BAdd(Offset);
            }catch{
                Dispose(true); throw;
            }
        }

        unsafe public void OnEventDevice(){
            // Index is zero-based, so a device reporting vin = 2 enables only indexes 0 and 1.
            Enabled = Index < OOControl.instinfo->vin;

            Attenuation.Enabled = Enabled;

            Range.Enabled = Enabled;
            Offset.Enabled = Enabled;

            // The limits are recomputed even when the source is disabled, so they are already
            // current when the device enables it.
            OnEventAttenuation();
        }

        unsafe public void OnEventAttenuation(){
            double Lvl, Div;
            Lvl = Attenuation.Value;
            Div = OOControl.instinfo->vin_div;
            // Div is the voltage of one ADC step, vin_div / 2^(adc_res - 1), snapped by Find125;
            // for example, vin_div 10 and adc_res 12 give 10 / 2048 ≈ 0.0049 before snapping.
            Div = Div / Math.Pow(2, OOControl.instinfo->adc_res - 1);
            Div = Utils.Find125(Div);
            // All limits scale with the attenuation Lvl, and Lvl * Div is both the smallest range
            // and the step for range and offset.
            Range.MinMax(Lvl * Div, Lvl * OOControl.instinfo->vin_RngMax, Lvl * Div);
            Offset.MinMax(Lvl * OOControl.instinfo->vin_OfsMin, Lvl * OOControl.instinfo->vin_OfsMax, Lvl * Div);
            OnEventConfig();
        }

        public void OnEventConfig(){
            Event?.Invoke();
        }

        public override void SaveSettings(AppSettings cfg, string sz){
            // The trailing dot makes each key the prefix followed by ".attenuation", ".range" or
            // ".offset".
            sz += ".";
            Attenuation.SaveSettings(cfg, sz + "attenuation");
            Range.SaveSettings(cfg, sz + "range");
            Offset.SaveSettings(cfg, sz + "offset");
        }

        public override void LoadSettings(AppSettings cfg, string sz){
            sz += ".";
            Attenuation.LoadSettings(cfg, sz + "attenuation");
            Range.LoadSettings(cfg, sz + "range");
            Offset.LoadSettings(cfg, sz + "offset");
        }
    }

    public class OOSpectrumSources : OOBat {  /// channels
        public OOSpectrumSource[] Source;

        public OOSpectrumSources() {
            int i;

            try{
                Name = "Channels";

                Source = new OOSpectrumSource[4];
                for(i = 0; i < Source.Length; i++) {
                    Source[i] = new OOSpectrumSource(i);
                    BAdd(Source[i]);
                }
            }catch{
                // On failure this calls Dispose() rather than base.Dispose(true) before
                // rethrowing.
                Dispose(); throw;
            }
        }

        public OOSpectrumSource this[int i]{
            get{
                return Source[i];
            }
        }

        public int Length{
            get{
                return Source.Length;
            }
        }
    }

    public partial class OOSpectrum : OOBat { /// controls
        public event SimpleEvent EventStatus;
        public event SimpleEvent EventConfig;
        public event SimpleEvent EventColor;
        public event SimpleEvent EventHighLight;

        public OOSpectrumConfig Conf;
        public OOSpectrumChannels Channel;
        public OOSpectrumSources Source;

        /// <summary>
        /// HLP and HLS hold eight highlight rectangles, and HLPoint and HLText hold four labelled
        /// points; DoHLClear marks each entry as empty with X = -1 and a zero size or null text.
        /// </summary>
        public PointF[] HLP;
        public SizeF[] HLS;

        public PointF[] HLPoint;
        public String[] HLText;
        public HelpHover helpHover;

        /// <summary>
        /// Row 0 follows the system colours, and channels take trace colours from columns 3 to 6 by
        /// i % 4, so channels 0 and 4 share a colour.
        /// </summary>
        public static Color[,] rgColorTheme = {
            {SystemColors.Window, SystemColors.WindowText, SystemColors.WindowFrame, Color.DarkOrange, Color.Blue, Color.DeepPink, Color.Green, Color.DarkRed},
            {Color.White, Color.Black, Color.Gray, Color.DarkOrange, Color.Blue, Color.DeepPink, Color.Green, Color.DarkRed},
            {Color.Black, Color.White, Color.Crimson, Color.Yellow, Color.Aqua, Color.Magenta, Color.Lime, Color.Red},
            {Color.Gainsboro, Color.Black, Color.DimGray, Color.Peru, Color.MidnightBlue, Color.Crimson, Color.ForestGreen, Color.Fuchsia},
            {Color.DarkGreen, Color.Yellow, Color.LimeGreen, Color.Gold, Color.Cyan, Color.HotPink, Color.Lime, Color.Tomato},};
        public bool fMyTheme;

        public OOValue State;

        public unsafe _CFGOSC* pcfgosc;
        unsafe _STSOSC* pstsosc;
        unsafe _DATOSC* pdatosc;

        System.Windows.Forms.Timer tmrRun;

        TColorTheme iColorTheme;

        SimpleEvent pEventConfig, pEventColor, pEventView;
        bool fRun, fcfgchange;
        SimpleEventObject pEventMaster;
        SimpleEvent pEventDevice;
        int iMinPeriod;
        OOBatWrk wrk;
        bool fConfigChange, fTrack;
        public bool fRunning;

        public double secLeft, secAcq;

        unsafe public OOSpectrum(OOBatWrk wrk){
            int i;

            try {
                this.wrk = wrk;

                LName = "Spectrum";
                Name = LName;

                // Each unmanaged block is allocated with @new, zeroed, and stamped with its own
                // byte size in cb and version 2 before use.
                pstsosc = (_STSOSC*)@new(0x149);
                memset(pstsosc, 0, 0x149);
                pstsosc->cb = 0x149; pstsosc->ver = 2;

                pcfgosc = (_CFGOSC*)@new(0x1AA);
                memset(pcfgosc, 0, 0x1AA);
                pcfgosc->cb = 0x1AA; pcfgosc->ver = 2;

                pdatosc = (_DATOSC*)@new(0x10C);
                memset(pdatosc, 0, 0x10C);
                pdatosc->cb = 0x10C; pdatosc->ver = 2;

                State = new OOValue();
                State.ReadOnly = true;
                State.Name = "State";
                State.LName = State.Name;
                // Preset order fixes the State indexes from Ready (0) to Error (6); DoEventStatus
                // selects a state by its text.
                State.PresetAdd("Ready"); // 0
                State.PresetAdd("Config"); // 1
                State.PresetAdd("Busy"); // 2
                State.PresetAdd("Running");
                State.PresetAdd("Done");
                State.PresetAdd("Stop");
                State.PresetAdd("Error");

                HLP = new PointF[8];
                HLS = new SizeF[8];
                HLPoint = new PointF[4];
                HLText = new string[4];

                Conf = new OOSpectrumConfig(wrk);

                // Each handler delegate is created once, so every subscription below shares one
                // instance.
                pEventConfig = OnEventConfig;
                pEventView = OnEventView;
                pEventColor = DoEventColor;

                // Sources exist only with a worker or when Utils.AttilaTheHun is set, which is why
                // every Source loop also checks for null.
                if(Utils.AttilaTheHun || wrk!= null)
                    Source = new OOSpectrumSources();

                Channel = new OOSpectrumChannels(Conf);

                // The timer exists only when there is no worker; with a worker, Rate reads as 0,
                // and the Wait and State commands call OnTimer directly.
                if(wrk == null) {
                    tmrRun = new System.Windows.Forms.Timer();
                    tmrRun.Tick += OnTimer;
                }

                Conf.DrawBack.EventColor += pEventColor;
                Conf.DrawText.EventColor += pEventColor;
                Conf.DrawAxis.EventColor += pEventColor;

                for(i = 0; i < Channel.Length; i++){
                    // With a worker, channels are named "1", "2" and so on; FreqTrack lists these
                    // names and DoTrack matches against them.
                    if(wrk != null) Channel[i].Name = (i + 1).ToString();
                    // Default colours come from the system-colour row, while ColorTheme sets the
                    // current colour separately.
                    Channel[i].Draw.colorDef = rgColorTheme[0, i % 4 + 3];
                    Channel[i].EventConfig += pEventConfig;
                    Channel[i].Event += pEventView;
                    Channel[i].Draw.EventColor += pEventColor;

                    Channel[i].EventEnabled += OnEventChannelEnabled;
                }

                Conf.EventConfig += pEventConfig;
                Conf.EventView += pEventView;

                for(i = 0; Source != null && i < Source.Length; i++) {
                    Source[i].Event += pEventConfig;
                    if(wrk != null) Source[i].Name = (i + 1).ToString();
                }

                pEventMaster = OnEventMaster;
                OOControl.EventMaster += pEventMaster;

                pEventDevice = OnEventDevice;
                OOControl.EventDevice += pEventDevice;

                // Runs the device handler once at construction, so the view matches the current
                // device without waiting for a device event.
                OnEventDevice();

                BAdd(Channel);
                BAdd(Conf);
                BAdd(Source);

                BAddCmd("Run");
                BAddCmd("Stop");
                BAddCmd("Wait");
                BAddCmd("State");

                OnEventChannelEnabled();

            }catch{
                base.Dispose(true); throw;
            }
        }

        /// <summary>
        /// Rebuilds the FreqTrack list with "Disabled" at index 0 followed by the name of each
        /// enabled channel, and writes the previous text back after the rebuild.
        /// </summary>
        void OnEventChannelEnabled() {
            int i;
            String sz = null;

            sz = Conf.FreqTrack.Text;

            Conf.FreqTrack.PresetClear();
            Conf.FreqTrack.PresetAdd("Disabled");

            for(i = 0; i < Channel.Length; i++) {
                if(!Channel[i].Enabled) continue;
                Conf.FreqTrack.PresetAdd(Channel[i].Name);
            }

            Conf.FreqTrack.Text = sz;

            DoEventColor();

        }

        /// <summary>
        /// Finds the extremes of DMag from bin 1 onward across checked, enabled channels that hold
        /// data; if no channel qualifies, min stays above max and nothing changes.
        /// </summary>
        public void AutoScale() {
            double min, max;
            OOSpectrumChannel ch = null;
            int i;

            min = Double.MaxValue;
            max = Double.MinValue;

            for(i = 0; i < Channel.Length; i++) {
                ch = Channel[i];

                if(ch.DMag == null || !ch.Checked || !ch.Enabled) continue;
                for(int j = 1; j < ch.DMag.Length; j++){
                    min = Math.Min(min, ch.DMag[j]);
                    max = Math.Max(max, ch.DMag[j]);
                }
            }

            if(min > max) return;

            min = Conf.M2U(min);
            max = Conf.M2U(max);

            // Index 0 or 1 sets only the top, snapped to 1-2-5. Otherwise the span becomes the
            // range: max -20 and min -80 give span 60, top -14 rounded up to -10, and range 72
            // rounded up to 80.
            if(Conf.MagUnits.Index <= 1){
                Conf.MagTop.Value = Utils.Find125(max);
            } else{
                min = max - min;
                max += min * 0.1;
                min *= 1.2;
                if(min < 10){
                    min = Math.Ceiling(min);
                    max = Math.Ceiling(max);
                } else {
                    min = Math.Ceiling(min / 10) * 10;
                    max = Math.Ceiling(max / 10) * 10;
                }
                Conf.MagTop.Value = max;
                Conf.MagRange.Value = min;
            }
        }

        /// <summary>
        /// Order 0 is the front. Channels ahead of c move back one place and c takes 0; orders
        /// [2,0,1] with c = 0 become [0,1,2].
        /// </summary>
        public void BringToFront(int c){
            int i;

            if(c < 0 || c >= Channel.Length || Channel[c].Order == 0) return;
            // CheckOrder runs first, so the shift always works on a valid permutation.
            CheckOrder();
            for(i = 0; i < Channel.Length; i++) {
                if(Channel[i].Order < Channel[c].Order)
                    Channel[i].Order++;
            }
            Channel[c].Order= 0;

            EventStatus?.Invoke();
        }

        public void SendToBack(int c){
            int i, tot = Channel.Length ;

            // This mirrors BringToFront: channels behind c move forward one place, and c takes the
            // last order, tot - 1.
            if(c < 0 || c >= tot || Channel[c].Order == tot - 1) return;
            CheckOrder();
            for(i = 0; i < Channel.Length; i++) {
                if(Channel[i].Order > Channel[c].Order)
                    Channel[i].Order--;
            }
            Channel[c].Order = tot - 1;

            EventStatus?.Invoke();
        }

        /// <summary>
        /// An order outside 0..n-1 sets tot to -1 and ends the loop. Any total other than n(n-1)/2,
        /// which is 45 for 10 channels, resets every order to its channel index.
        /// </summary>
        public void CheckOrder() {
            int i, tot = 0;
            for(i = 0; tot >= 0 && i < Channel.Length; i++) {
                int o = Channel[i].Order;
                tot += o;
                if(o < 0 || o >= Channel.Length) tot = -1;
            }
            if(tot != Channel.Length * (Channel.Length - 1) / 2) {
                for(i = 0; i < Channel.Length; i++)
                    Channel[i].Order = i;
            }
        }

        /// <summary>
        /// Returns the index of the channel with order c, or 0 when no channel has it.
        /// </summary>
        public int ChannelOrder(int c){
            int i;

            for(i = 0; i < Channel.Length; i++)
                if(Channel[i].Order == c) return i;

            return 0;
        }

        public TColorTheme ColorTheme{
            get{
                return iColorTheme;
            }
            set{
                // A theme row gives back, text, grid and the four trace colours; Custom keeps the
                // colours as they are.
                iColorTheme = value;
                int t = (int)value;
                // Values beyond the table's rows are stored but change no colours.
                if(t < 0 || t >= rgColorTheme.GetLength(0)) return;
                Conf.DrawBack.Color = rgColorTheme[t, 0];
                Conf.DrawText.Color = rgColorTheme[t, 1];
                Conf.DrawAxis.Color = rgColorTheme[t, 2];
                for(int i = 0; i < Channel.Length; i++)
                    Channel[i].Draw.Color = rgColorTheme[t, i % 4 + 3];
                Conf.DrawStyle.DoEventStyle();
            }
        }

        /// <summary>
        /// Centres the view on the peak bin of the channel named in FreqTrack. With limits on, the
        /// search covers only the bins for TrackMinHz to TrackMaxHz, and a peak below TrackThr
        /// resets start and stop to those limits instead. With limits off, tthr stays at
        /// Double.MinValue.
        /// </summary>
        void DoTrack() { /// track
            OOSpectrumChannel oc = null;
            int i, j, first, last;
            double[] d = null;

            oc = null;

            if(!Conf.FreqTrack.Enabled || Conf.FreqTrack.Index == 0) return;

            for(j = 0; j < Channel.Length; j++){
                if(Conf.FreqTrack.Text != Channel[j].Name) continue;
                oc = Channel[j];
                break;
            }

            if(oc == null) return;

            d = oc.DMag;
            if(d == null) return;

            int imax;
            double max = Double.MinValue, tmin, tmax, tthr = Double.MinValue;

            first = 0;
            last = d.Length - 1;

            tmin = Conf.TrackMinHz;
            tmax = Conf.TrackMaxHz;

            if(Conf.TrackLimits.Checked) {
                first = (int)Math.Ceiling(oc.Hz2I(tmin));
                first = Math.Max(first, 0);
                last = Math.Min(last, (int)oc.Hz2I(tmax) + 1);
                tthr = oc.TrackThr;
            }

            imax = -1;

            for(i = first; i <= last; i++) {
                // Because equal values are not skipped, the last of several equal peaks is chosen.
                if(max > d[i]) continue;
                max = d[i];
                imax = i;
            }

            if(max < tthr) {
                if(Conf.TrackLimits.Checked) {
                    Conf.SetFreqStartStop(Utils.NiceValueN(tmin, 3), Utils.NiceValueN(tmax, 3));
                }
            } else
                Conf.SetFreqCenter(Utils.NiceValueN(oc.I2Hz(imax)));
        }

        public void DoEventStatus() {
            DoEventStatus(State.Text);
        }

        /// <summary>
        /// Refreshes the status and restarts acquisition if it is running.
        /// </summary>
        public void Clear() {
            DoEventStatus();
            if(Running) Start();
        }

        public event SimpleEvent EventCheck;
        public int Rate {
            set {
                // The timer interval is clamped to between 10 and 1000 ms, so a requested 5
                // becomes 10.
                if(value < 10) value = 10;
                if(value > 1000) value = 1000;

                if(tmrRun != null)
                    tmrRun.Interval = value;

            }
            get {
                if(tmrRun != null)
                    return tmrRun.Interval;
                else
                    return 0;
            }
        }

        public override void SaveSettings(AppSettings cfg) {
            Utils.frmLoader.AddLog("   settings");
            Conf.SaveSettings(cfg);
            Utils.frmLoader.AddLog("  design");
            cfg.Set("spectrum.color.theme", (int)ColorTheme);

            Conf.DrawStyle.SaveSettings(cfg);
            Conf.DrawBack.SaveSettings(cfg);
            Conf.DrawText.SaveSettings(cfg);
            Conf.DrawAxis.SaveSettings(cfg);

            for(int i = 0; Source != null && i < Source.Length; i++)
                Source[i].SaveSettings(cfg);

            for(int i = 0; i < Channel.Length; i++)
                Channel[i].SaveSettings(cfg);

            cfg.Set("spectrum.rate", Rate);

            Utils.frmLoader.AddLog(Environment.NewLine);
            // Data is written only when SaveData is nonzero, and only for enabled channels, keyed
            // by the zero-based index, as in "spectrum.channel0".
            if(cfg.SaveData != 0){
                Utils.frmLoader.AddLog("  data ");
                for(int i = 0; i < Channel.Length; i++){
                    if(!Channel[i].Enabled) continue;

                    Channel[i].SaveData(cfg, "spectrum.channel" + i);
                }
                Utils.frmLoader.AddLog(Environment.NewLine);
            }
        }

        public override void LoadSettings(AppSettings cfg) {
            int i;

            AppSettings sub = null;
            AppSettings dfg = null;

            // WhichSettings picks a store for each section: channel config and rate come from sub,
            // design from dfg, and data from a third lookup.
            sub = Utils.WhichSettings(cfg, "spectrum.load.channels", true);
            Utils.frmLoader.AddLog(" settings,");
            Conf.LoadSettings(sub);

            Rate = sub.Get("spectrum.rate", 10);

            dfg = Utils.WhichSettings(cfg, "spectrum.load.design", true);
            Utils.frmLoader.AddLog(" design,");
            Conf.DrawStyle.LoadSettings(dfg);
            // The theme is applied before the back, text and axis colours are loaded, so their
            // saved colours override the theme.
            ColorTheme = (TColorTheme)dfg.Get("spectrum.color.theme", 0);
            Conf.DrawBack.LoadSettings(dfg);
            Conf.DrawText.LoadSettings(dfg);
            Conf.DrawAxis.LoadSettings(dfg);

            for(i = 0; Source != null && i < Source.Length; i++)
                Source[i].LoadSettings(cfg);

            for(i = 0; i < Channel.Length; i++)
                Channel[i].LoadSettings(cfg);

            // Loaded orders may be invalid, so they are repaired before the redraw style event
            // fires.
            CheckOrder();
            Conf.DrawStyle.DoEventStyle();

            dfg = Utils.WhichSettings(cfg, "spectrum.load.data", true);
            Utils.frmLoader.AddLog(" data ");
            for(i = 0; i < Channel.Length; i++){
                if(!Channel[i].Enabled) continue;

                Channel[i].LoadData(dfg, "spectrum.channel" + i);
            }

            Utils.frmLoader.AddLog(Environment.NewLine);

            DoEventStatus("Ready");
        }

        void DoHLClear(){
            for(int i = 0; i < HLP.Length; i++) { HLP[i].X = -1; HLP[i].Y =  0; HLS[i].Width = 0; HLS[i].Height = 0; }
            for(int i = 0; i < HLText.Length; i++) { HLPoint[i].X = -1; HLPoint[i].Y = 0; HLText[i] = null; }
        }

        /// <summary>
        /// Each command acts only when wrk.Execute is set. Wait polls OnTimer about once a
        /// millisecond until the run ends or the worker cancels, and then returns the state text.
        /// Unrecognised keys return "1".
        /// </summary>
        public override string get_Text(string szk) {
            
                if(SzEq("Run", szk) || SzEq("Single", szk)) {
                    if(wrk.Execute)
                        this.Single();
                } else if(SzEq("Stop", szk)) {
                    if(wrk.Execute)
                        this.Stop(true);
                } else if(SzEq("Wait", szk)) {
                    if(wrk.Execute)
                        while(!wrk.Cancel && Running) {
                            OnTimer(this, null);
                            System.Threading.Thread.Sleep(1);
                        }
                    return State.Text;
                } else if(SzEq("State", szk)) {
                    if(wrk.Execute)
                        OnTimer(this, null);
                    return State.Text;
                }

                return "1";
            
        }

        /// <summary>
        /// Members are disposed only on an explicit Dispose, and the finally block runs base
        /// disposal even if member disposal throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                try {
                    DisposeMembers();
                } finally { base.Dispose(true); }
            } else base.Dispose(false);
        }
    }
}
