/*
 * Holds the analog side of an instrument capture. OOAnaChannels keeps a list of channels that all
 * point at one native _DATLOG record, a per-pin trigger code table, and turns the record's
 * counters into display windows and sample times. OOAnaTriggers lets scripts clear or set those
 * trigger codes, and OOAnaTrigger groups the clock, run, source and mode values and forwards their
 * change events. OOAnaBuffers keeps a ring of finished captures in a temporary settings store, and
 * saves or loads that ring. NextDone snapshots the record into the ring and then calls
 * OOAnaChannels.SetData, which raises EventData. Every trigger edit ends in DoEventConfig, which
 * recounts pin use into FreePins; TriggerText reads FreePins to skip pins that no channel uses.
 */
using System;
using System.Drawing;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    /*
     * Everything Analog
     */
    public partial class OOAnaChannels : OODigChannels
    {
        /// <summary>
        /// Native capture record shared by the collection and its channels. SetData and Inserted
        /// hand this same pointer to each channel, so every channel reads one record.
        /// </summary>
        unsafe public _DATLOG* pdat;
        /// <summary>
        /// The new indexer hides the base one, so callers get OOAnaChannel without a cast.
        /// IndexerName only sets its metadata name; the cast in the getter throws if an item is not
        /// an OOAnaChannel.
        /// </summary>
        [IndexerName("Anas")]
        public new OOAnaChannel this[int i]
        {
            get
            {
                OOAnaChannel ch = (OOAnaChannel)get_Item(i);
                return ch;
            }
        }
        /// <summary>
        /// One trigger code per pin number (32 entries): 0 don't care, 1 low, 2 high, 3 rising, 4
        /// falling, 5 any edge, matching the labels in TriggerText(int).
        /// </summary>
        public int[] Triggers;
        /// <summary>
        /// Copied from pdat-&gt;idxWrite on each SetData with a non-null record; a null record
        /// leaves the last value.
        /// </summary>
        public uint idxWrite; // Write index for device

        SimpleEvent dataEvent;
        /// <summary>
        /// The explicit accessors combine into the private delegate; raise_EventData calls it only
        /// when at least one handler is attached.
        /// </summary>
        public event SimpleEvent EventData
        {
            add { dataEvent = (SimpleEvent)System.Delegate.Combine(dataEvent, value); }
            remove { dataEvent = (SimpleEvent)System.Delegate.Remove(dataEvent, value); }
        }
        protected void raise_EventData() { if (dataEvent != null) dataEvent(); }

        SimpleEvent sioEvent;
        public event SimpleEvent EventSio
        {
            add { sioEvent = (SimpleEvent)System.Delegate.Combine(sioEvent, value); }
            remove { sioEvent = (SimpleEvent)System.Delegate.Remove(sioEvent, value); }
        }
        protected void raise_EventSio() { if (sioEvent != null) sioEvent(); }
        public uint dwSio;
        public uint dwSioChange;
        public OOBatWrk wrk;
        /// <summary>
        /// Starts with 32 trigger codes all 0 and a show object whose EventShow is forwarded as a
        /// config event through Show_Event. It also stores the usage strings for the script
        /// functions.
        /// </summary>
        public OOAnaChannels(string szKey, OOBatWrk wrk)
            : base(szKey, wrk)
        {
            this.wrk = wrk;
            Triggers = new int[32];
            Show = new OODigShow(szKey);
            BFunction = new string[2];
            BFunction[0] = "Add( [Signal|Bus|Parallel|SPI|I2C|UART] , name1,*name2... )";
            BFunction[1] = "Save( file_path,*first_sample,*sample_count )";
            Show.EventShow += new SimpleEvent(Show_Event);
        }
        /// <summary>
        /// Name is copied into HasData as well. Every type except Signal swaps its Pin0 child for
        /// the Pins collection before any sub-pins are inserted.
        /// </summary>
        public void Add(TIntType type, string szname)
        {
            OOAnaChannel p = new OOAnaChannel(wrk);
            p.Name = szname;
            p.HasData = szname;
            p.TimeBase = TimeBase;
            p.TimePosition = TimePosition;
            p.IntType = type;
            p.DoIntType();
            if (type != TIntType.Signal)
            {
                p.BRem(p.Pin0); p.BAdd(p.Pins);
            }
            // Bus and parallel channels start with 32 undefined sub-pins (pin -1), which are
            // filled in later; a parallel channel's go before its clock and enable pins.
            if (type == TIntType.Bus || type == TIntType.Parallel)
            {
                for (int i = 0; i < 32; i++)
                    p.Insert(type == TIntType.Parallel ? i : -1, -1);
            }
            Insert(-1, p);
        }
        void Show_Event()
        {
            raise_EventConfig();
        }

        public void DoEventSio() { raise_EventSio(); }

        /// <summary>
        /// The pointer is stored first, so any channel inserted later is bound to the same record
        /// through Inserted. EventData is raised even when the pointer is null.
        /// </summary>
        unsafe public void SetData(_DATLOG* pdat)
        {
            this.pdat = pdat;
            for (int i = 0; i < Count; i++)
                this[i].SetData(pdat);
            unsafe
            {
                if (pdat != null)
                    idxWrite = pdat->idxWrite;
            }
            raise_EventData();
        }
        /// <summary>
        /// Puts code it on every pin that is itself selected. When it is 0, it also clears every
        /// pin of a selected channel. The inner loop also visits index -1, and null entries are
        /// skipped. Pin numbers outside 0..31 (such as -1 placeholders) are ignored; e.g. selected
        /// pin 5 with it=3 sets Triggers[5]=3.
        /// </summary>
        public void TriggerSelected(int it)
        {
            for (int i = 0; i < Count; i++)
            {
                for (int j = -1; j < this[i].PinCount; j++)
                {
                    OODigPin p = this[i][j];
                    if (p == null)
                        continue;
                    int l = p.Pin;
                    if (p.Selected || (it == 0 && this[i].Selected))
                    {
                        if (l >= 0 && l < Triggers.Length)
                            Triggers[l] = it;
                    }
                }
            }
            DoEventConfig();
        }
        /// <summary>
        /// Rebuilds FreePins as a use count per pin number: a channel with a Pins list counts each
        /// sub-pin, otherwise its single Pin. Example: two channels both on pin 3 give
        /// FreePins[3]=2. Config is raised before view.
        /// </summary>
        public override void DoEventConfig()
        {
            Array.Clear(FreePins, 0, FreePins.Length);
            for (int i = 0; i < rgChannels.Count; i++)
            {
                if (rgChannels[i].Pins != null)
                {
                    int j;
                    for (j = 0; j < rgChannels[i].Pins.Count; j++)
                    {
                        int l = rgChannels[i].Pins[j].Pin;
                        if (l >= 0 && l < FreePins.Length)
                            FreePins[l]++;
                    }
                }
                else
                {
                    int l = rgChannels[i].Pin;
                    if (l >= 0 && l < FreePins.Length)
                        FreePins[l]++;
                }
            }
            raise_EventConfig();
            raise_EventView();
        }
        /// <summary>
        /// Gets a unique name from the "NONAME" base and the current draw colours; it is not
        /// inserted here.
        /// </summary>
        public override OODigChannel NewChannel()
        {
            OOAnaChannel p = new OOAnaChannel(wrk);
            p.Name = GetFreeName("NONAME");
            OODigChannel res = (OODigChannel)p;
            p.BackColor = DrawBack.Color;
            p.ForeColor = DrawFore.Color;
            return res;
        }
        /// <summary>
        /// Name is "DIO" plus the pin, with a space when wrk is null: pin 7 gives "DIO7" or "DIO
        /// 7", and a negative pin gives "DIOND".
        /// </summary>
        public override OODigChannel Insert(int i, int l)
        {
            OOAnaChannel p = new OOAnaChannel(wrk);
            p.Pin = l;
            p.Name = "DIO" + (wrk == null ? " " : "") +
                (l < 0 ? "ND" : "" + l);
            p.BackColor = DrawBack.Color;
            p.ForeColor = DrawFore.Color;
            return Insert(i, (OODigChannel)p);
        }
        public override OODigChannel InsertBus(int i)
        {
            OOAnaChannel p = new OOAnaChannel(wrk);
            p.MakeBus();
            p.Name = GetFreeName("Bus");
            p.BackColor = DrawBack.Color;
            p.ForeColor = DrawFore.Color;
            return Insert(i, (OODigChannel)p);
        }
        /// <summary>
        /// Binds each newly inserted channel to the current record; assumes every channel in this
        /// collection is an OOAnaChannel.
        /// </summary>
        unsafe protected override void Inserted(OODigChannel p)
        {
            ((OOAnaChannel)p).SetData(pdat);
        }
        public override void CloneSelected(int ch)
        {
        }
        /// <summary>
        /// Builds the trigger expression in two passes over pins from high to low, skipping pins
        /// with FreePins 0. Pass 0 ANDs level codes 1–2 as 0/1; pass 1 ORs edge codes 3–5 inside
        /// parentheses. trig must not be longer than FreePins, or the index check throws.
        /// </summary>
        public string TriggerText(int[] trig)
        {
            string szT = "";
            for (int t = 0; t < 2; t++)
            {
                if (t == 1)
                    szT += " AND (";
                for (int i = trig.Length - 1; i >= 0; i--)
                {
                    if (FreePins[i] == 0)
                        continue;
                    int tr = trig[i];
                    if (t == 0 && tr > 0 && tr <= 2)
                        szT += " AND DIO" + i + "=" + (tr - 1);
                    else if (t == 1 && tr > 2 && tr <= 5)
                    {
                        szT += " OR DIO" + i + "=";
                        if (tr == 3) szT += "Rise";
                        if (tr == 4) szT += "Fall";
                        if (tr == 5) szT += "Edge";
                        szT += "";
                    }
                }
                if (t == 1)
                    szT += " )";
            }
            // Trace: pin 3=2 and pin 1=3 give "AND DIO3=1 AND ( OR DIO1=Rise )", which becomes
            // "DIO3=1 AND ( DIO1=Rise )". With edges only, "AND ( DIO1=Rise )" loses AND, then
            // Substring drops the outer parentheses, giving "DIO1=Rise". With no edges, "AND ( )"
            // is removed.
            szT = szT.Trim().Replace("( OR", "(")
                .Replace("AND ( )", "").Trim();
            if (szT.StartsWith("AND")) szT = szT.Substring(3);
            szT = szT.Trim();
            if (szT.StartsWith("(")) szT = szT.Substring(1, szT.Length - 2);
            szT = szT.Trim();
            if (szT == "") szT = "None";
            return szT;
        }
        public string TriggerText()
        {
            return TriggerText(Triggers);
        }
        /// <summary>
        /// Human label for one trigger code; any code outside 0..5 yields an empty string.
        /// </summary>
        public string TriggerText(int i)
        {
            switch (i)
            {
                case 0:
                    return "Don't care";
                case 1:
                    return "Low (0)";
                case 2:
                    return "High (1)";
                case 3:
                    return "Rising Edge";
                case 4:
                    return "Falling Edge";
                case 5:
                    return "Any Edge";
            }
            return "";
        }
        /// <summary>
        /// Writes results through the pointers and returns false with no record. hzBase is samples
        /// per second, freqTicks/(divTicks+1), in seconds mode with a known tick rate, otherwise
        /// samples per tick; 0 becomes 1. zoom is display samples over the samples covered by
        /// TimeBase.VValue. vf is the fractional first visible sample, centred on TimePosition
        /// relative to trigSample. vr is the visible width. Example: freqTicks 1000000 and divTicks
        /// 9 give hzBase 100000; with 1000 display samples and VValue 0.001, zoom is 10 and vr 100.
        /// sr is limited by the data left after sf, by sc, and by vr+2.
        /// </summary>
        unsafe public override bool DataInfo(double* hzBase, double *zoom, double *vf, double *vr, int* sc, int* sf, int *sr)
        {
            if (pdat == null) return false;
            *sc = (int)pdat->countSamples;
            int dsmp = Utils.DisplaySamples(*sc);
            if (TimeBase.Type=="s" && pdat->freqTicks!=0)
                *hzBase = 1.0 * pdat->freqTicks / (pdat->divTicks + 1);
            else
                *hzBase = 1.0 / (pdat->divTicks + 1);
            if (*hzBase == 0)
                *hzBase = 1;
            *zoom = 1.0 * dsmp / *hzBase / TimeBase.VValue;
            *vf = 1.0 * dsmp / 2 * (1 - 1 / *zoom) + 1.0 * (*hzBase * TimePosition.VValue + *sc - dsmp / 2 - (int)pdat->trigSample);
            *vr = (dsmp / *zoom);
            *sf = (int)Math.Max(0, *vf);
            *sr = (int)Math.Min((double)(uint)(pdat->countData - *sf), Math.Min(1.0 * *sc, *vr + 2));
            return true;
        }
        /// <summary>
        /// A zero year marks a cleared record, which gives an empty string.
        /// </summary>
        unsafe public override string DataTime()
        {
            if (pdat != null && pdat->sysTime.wYear != 0)
                return Utils.SFormatSystemTime(pdat->sysTime);
            return "";
        }
        /// <summary>
        /// Time of a sample relative to the trigger: (i - countSamples + trigSample) samples, times
        /// divTicks+1 ticks, divided by freqTicks in seconds mode. Example: countSamples 1000,
        /// trigSample 500, i 600, divTicks 9 and freqTicks 1000000 give 0.001 s; sample 500 maps to
        /// 0.
        /// </summary>
        unsafe public override double TimeOfSample(double i)
        {
            if (pdat == null) return 0;
            if (TimeBase.Type == "s")
                return 1.0 * (pdat->divTicks + 1) * (1.0 * i - pdat->countSamples + pdat->trigSample) / pdat->freqTicks;
            return 1.0 * (pdat->divTicks + 1) * (1.0 * i - pdat->countSamples + pdat->trigSample);
        }
        /// <summary>
        /// The trigger table is stored beside the base settings under ".triggers".
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
            cfg.SetArray(szKey + ".triggers", Triggers);
        }
        /// <summary>
        /// Recreates channels from the keys szKey.0 .. szKey.(count-1) before the base load runs;
        /// the trigger table is read last.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgStyle)
        {
            Clear();
            int n = cfg.Get(szKey + ".count", 0);
            for (int i = 0; i < n; i++)
            {
                OOAnaChannel ch = new OOAnaChannel(wrk);
                ch.LoadSettings(cfg, szKey + "." + i, cfgStyle);
                Insert(-1, ch);
            }
            base.LoadSettings(cfg, szKey, cfgStyle);
            cfg.GetArray(szKey + ".triggers", Triggers);
        }
        /// <summary>
        /// Uses the same store as the style source.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            LoadSettings(cfg, szKey, cfg);
        }
        /// <summary>
        /// Destroy runs in try so base.Dispose still runs if it throws; the finalizer path
        /// (disposing false) skips Destroy.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }

    /*
     * Trigger pre-settings (Source)
     */
    public class OOAnaTriggerSource : OOValue
    {
        /// <summary>
        /// Preset value stored under "ana.trigger.source" with OOControl.szTSAna as default; the
        /// preset list is filled at once by OnEventDevice.
        /// </summary>
        public OOAnaTriggerSource()
        {
            Init(TValueStyle.Preset, TPresetStep.StepNone, "", "ana.trigger.source", OOControl.szTSAna);
            Name = "Source";
            LName = Name;
            OnEventDevice();
        }
        /// <summary>
        /// Dereferences OOControl.instinfo, which must be non-null. Presets are rebuilt only for an
        /// analog instrument, and the current Text is saved and restored so the selection survives
        /// the rebuild.
        /// </summary>
        unsafe public void OnEventDevice()
        {
            if (OOControl.instinfo->bAnalog != 0)
            {
                string szTemp = Text;
                PresetClear();
                PresetAdd(OOControl.szTSAna);
                PresetAddTriggers(5);
                Text = szTemp;
            }
        }
    }

    /*
     * Trigger configuration (Source, Custom...)
     */
    public class OOAnaTriggers : OOBat
    {
        public OOAnaChannels channels;
        /// <summary>
        /// Script-facing wrapper whose only state is the shared channels object; every change goes
        /// into channels.Triggers.
        /// </summary>
        public OOAnaTriggers(OOAnaChannels channels)
        {
            this.channels = channels;
            Name = "Analyzer";
            NoValue = false;
            TextOnly = true;
            BAddCmd("Clear");
            BFunction = new string[1];
            BFunction[0] = "Set( [None|Low|High|Rise|Fall|Edge] , pin1,*pin2... )";
        }
        /// <summary>
        /// Writes are ignored; reading renders the live trigger table as text.
        /// </summary>
        public override string Text
        {
            set { }
            get
            {
                return channels.TriggerText(channels.Triggers);
            }
        }
        /// <summary>
        /// Only the "Clear" command is handled: it zeros every trigger code, recounts the config
        /// and returns "1". Any other command returns "0".
        /// </summary>
        public override string get_Text(string sz)
        {
            
                if (OOBat.SzEq(sz, "Clear"))
                {
                    for (int i = 0; i < channels.Triggers.Length; i++)
                        channels.Triggers[i] = 0;
                    channels.DoEventConfig();
                }
                else
                    return "0";
                return "1";
            
        }
        /// <summary>
        /// Set maps rg[0] to a code in the same order as TriggerText(int), then applies it to each
        /// following pin number; e.g. Set(Rise, 3, 7) gives Triggers[3]=Triggers[7]=3. An empty rg
        /// throws on rg[0]. At a bad pin, earlier pins stay changed and no config event is raised.
        /// Other function names return 0.
        /// </summary>
        public override double BFunc(OOBatWrk wrk, string szCustom, string[] rg)
        {
            if (OOBat.SzEq(szCustom, "Set"))
            {
                int ic = 0;
                if (OOBat.SzEq(rg[0], "None"))
                    ic = 0;
                else if (OOBat.SzEq(rg[0], "Low"))
                    ic = 1;
                else if (OOBat.SzEq(rg[0], "High"))
                    ic = 2;
                else if (OOBat.SzEq(rg[0], "Rise"))
                    ic = 3;
                else if (OOBat.SzEq(rg[0], "Fall"))
                    ic = 4;
                else if (OOBat.SzEq(rg[0], "Edge"))
                    ic = 5;
                else
                {
                    wrk.LLog(TLog.Error,
                        "Parameter error. Function usage: " + BFunction[0]);
                    return 0;
                }
                for (int i = 1; i < rg.Length; i++)
                {
                    int p;
                    if (!int.TryParse(rg[i], out p) || p < 0 || p >= channels.Triggers.Length)
                    {
                        wrk.LLog(TLog.Error,
                            "Parameter error. Function usage: " + BFunction[0]);
                        return 0;
                    }
                    channels.Triggers[p] = ic;
                }
                channels.DoEventConfig();
                return 1;
            }
            return 0;
        }
    }

    /*
     * Trigger configuration
     */
    public partial class OOAnaTrigger : OOBat
    {
        public OOValue Clock;
        public OOValue Scan;
        public OOAnaTriggerSource Source;
        public OOValue Mode;
        SimpleEvent triggerEvent;
        SimpleEvent pEvent;
        public OOAnaTriggers Analyzer;
        public event SimpleEvent Event
        {
            add { triggerEvent = (SimpleEvent)System.Delegate.Combine(triggerEvent, value); }
            remove { triggerEvent = (SimpleEvent)System.Delegate.Remove(triggerEvent, value); }
        }
        protected void raise_Event() { if (triggerEvent != null) triggerEvent(); }
        /// <summary>
        /// Clock, Scan, Source and Mode all report through OnEvent, which re-raises Event, but only
        /// Clock, Source, Mode and Analyzer become children.
        /// </summary>
        public OOAnaTrigger(OOAnaChannels channels)
        {
            Name = "Trigger";
            Clock = new OOValue(TValueStyle.Preset,TPresetStep.StepNone,"","ana.trigger.clock", "Internal");
            Clock.Name = "Clock";
            Clock.LName = Clock.Name;
            Clock.PresetAdd("Internal");
            Clock.PresetAdd("External");
            Scan = new OOValue(TValueStyle.Preset,TPresetStep.StepNone,"","ana.trigger.scan","Screen");
            Scan.Name = "Run";
            Scan.LName = Scan.Name;
            Scan.PresetAdd("Repeated");
            Scan.PresetAdd("Shift");
            Scan.PresetAdd("Screen");
            Source = new OOAnaTriggerSource();
            Mode = new OOValue(TValueStyle.Preset,TPresetStep.StepNone,"","ana.trigger.mode","Auto");
            Mode.Name = "Mode";
            Mode.LName = Mode.Name;
            Mode.PresetAdd("Normal");
            Mode.PresetAdd("Auto");
            Mode.PresetAdd("None");
            Analyzer = new OOAnaTriggers(channels);
            // One delegate is kept so that the same instance is subscribed to all four values.
            pEvent = new SimpleEvent(OnEvent);
            Clock.Event += pEvent;
            Scan.Event += pEvent;
            Source.Event += pEvent;
            Mode.Event += pEvent;
            BAdd(Clock);
            BAdd(Source);
            BAdd(Mode);
            BAdd(Analyzer);
        }
        public void OnEvent()
        {
            raise_Event();
        }
        int iAutoTimeout = 2000;
        /// <summary>
        /// The value is clamped to 0.1..10 and then cut to an int, so 2.7 is stored as 2.
        /// </summary>
        public double AutoTimeout { 
            get { return iAutoTimeout; } 
            set { 
                if(value<0.1)value=0.1;
                if(value>10)value=10;
                iAutoTimeout = (int)value; 
            } 
        }        
        int iAcqInterval = 10;
        /// <summary>
        /// Clamped to 10..10000 on both set and get, so the getter also repairs a field that is out
        /// of range; 5 becomes 10.
        /// </summary>
        public int AcqInterval
        {
            get
            {
                if (iAcqInterval < 10) iAcqInterval = 10;
                if (iAcqInterval > 10000) iAcqInterval = 10000;
                return iAcqInterval;
            }
            set
            {
                if (value < 10) value = 10;
                if (value > 10000) value = 10000;
                iAcqInterval = value;
            }
        }
        int iScanInterval = 10;
        /// <summary>
        /// Same clamping on set and get, to 1..100.
        /// </summary>
        public int ScanInterval
        {
            get
            {
                if (iScanInterval < 1) iScanInterval = 1;
                if (iScanInterval > 100) iScanInterval = 100;
                return iScanInterval;
            }
            set
            {
                if (value < 1) value = 1;
                if (value > 100) value = 100;
                iScanInterval = value;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }

    /*
     * Buffers in memory
     */
    public partial class OOAnaBuffers : OOValue
    {
        /// <summary>
        /// Unmanaged record allocated in the constructor; NextDone saves it into the ring and
        /// passes it to the channels.
        /// </summary>
        unsafe public _DATLOG* pdat;
        public OOAnaChannels channels;
        public double TimeBase;
        public double TimePosition;
        public int InstIdx;
        public AppSettings cfgTemp;
        /// <summary>
        /// AllocHGlobal memory is not initialised, so the block is zeroed before the header fields
        /// are set. iCount is set directly, which skips the Count setter and its PresetClear.
        /// </summary>
        public unsafe OOAnaBuffers(OOAnaChannels channels, AppSettings cfgTemp, int idx)
            : base(TValueStyle.Preset,TPresetStep.StepNone, "", "ana.buffer" ,"")
        {
            this.channels = channels;
            this.cfgTemp = cfgTemp;
            InstIdx = idx;
            Name = "Buffer";
            LName = Name;
            pdat = (_DATLOG*)Marshal.AllocHGlobal(57);
            byte* pb = (byte*)pdat;
            for (int k = 0; k < 57; k++)
                pb[k] = 0;
            pdat->cbStruct = 57;
            pdat->Version = 2;
            iCount = 16;
            iEnablePages = true;
            iEnableRun = true;
            DoEnabled();
        }
        int iCount = 0;
        /// <summary>
        /// Clamped to 1..1000. Any set also clears the presets, the ring start and the record
        /// counters, so changing Count discards the listed buffers.
        /// </summary>
        public int Count { 
            get { return iCount; } 
            set 
            {
                if (value < 1) value = 1;
                if (value > 1000) value = 1000;
                PresetClear(); 
                iCount = value; 
            } 
        }
        /// <summary>
        /// Reads the record, so pdat must be non-null.
        /// </summary>
        public unsafe int Size { get { return pdat->Size; } }
        int iFirst = 0;
        bool iNoise = false;
        public bool Noise { get { return iNoise; } set { if (iNoise == value) return; iNoise = value; } }
        public bool fUpdate;
        /// <summary>
        /// fUpdate stays true while the list changes. Presets after the selected Index are dropped
        /// first. The new slot is the one after the newest, and the header and data (doubled when
        /// flagTrg bit 0 is set) are stored as "ana&lt;InstIdx&gt;.buffer&lt;slot&gt;". Example
        /// with Count 3: slots 0, 1, 2 fill while adding "1 of 3".."3 of 3"; the next capture
        /// reuses slot (0+2+1)%3=0 and moves iFirst to 1.
        /// </summary>
        unsafe public void NextDone()
        {
            fUpdate = true;
            while (Index < (int)Max)
                PresetRemove((int)Max);
            int i = ((iFirst + (int)Max + 1) % Count);
            string szKey;
            if (pdat != null)
            {
                szKey = "ana" + InstIdx + ".buffer" + i;
                cfgTemp.SetBin(szKey, (byte*)pdat, 57);
                int c = ((pdat->flagTrg & 1) != 0) ? 2 : 1;
                cfgTemp.SetBin(szKey + ".data", (byte*)pdat->rgData, (int)pdat->countSamples * 4 * c);
            }
            if ((int)Max < Count - 1)
                PresetAdd("" + ((int)Max + 2) + " of " + Count);
            else
                iFirst = (iFirst + 1) % Count;
            DoEnabled();
            Value = (int)Max;
            fUpdate = false;
            channels.SetData(pdat);
        }
        /// <summary>
        /// Besides the base clear, resets the ring start and zeroes 41 bytes from countSamples on,
        /// leaving the bytes before it alone.
        /// </summary>
        public override unsafe void PresetClear()
        {
            base.PresetClear();
            iFirst = 0;
            if (pdat != null)
            {
                byte* pb = (byte*)&pdat->countSamples;
                for (int k = 0; k < 41; k++)
                    pb[k] = 0;
            }
            Update();
        }
        public bool iEnablePages = false;
        public bool iEnableRun = false;
        public bool EnablePages { set { iEnablePages = value; DoEnabled(); } }
        public bool EnableRun { set { iEnableRun = value; DoEnabled(); } }
        /// <summary>
        /// Enabled only when both flags are set and at least one buffer exists.
        /// </summary>
        void DoEnabled()
        {
            Enabled = iEnablePages && iEnableRun && Max >= 0;
        }
        /// <summary>
        /// &amp;&amp; stops early, so the data blob is not copied when the header copy fails; false
        /// means either copy failed.
        /// </summary>
        unsafe public bool CopyBuffer(AppSettings cfgSrc, string szSrc, AppSettings cfgDest, string szDest)
        {
            return AppSettings.CopyBin(cfgSrc, szSrc, cfgDest, szDest) &&
                AppSettings.CopyBin(cfgSrc, szSrc + ".data", cfgDest, szDest + ".data");
        }
        /// <summary>
        /// Old blobs are deleted first, so a SaveData of 0 leaves none. SaveData 1 keeps only the
        /// shown buffer, ring slot (iFirst+Index)%Count (Count 3, iFirst 1, Index 2 gives slot 0),
        /// as buffer0 with first 0. Other values copy slots 0..Max as they are and keep iFirst for
        /// the order.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            cfg.DelBin(szKey + ".buffer", "", 0, 1024);
            cfg.DelBin(szKey + ".buffer", ".data", 0, 1024);
            if (cfg.SaveData == 0)
                return;
            cfg.Set(szKey + ".buffer.time.base", TimeBase);
            cfg.Set(szKey + ".buffer.time.position", TimePosition);
            cfg.Set(szKey + ".buffer.count", Count);
            cfg.Set(szKey + ".buffer.size", Size);
            cfg.Set(szKey + ".buffer.noise", Noise);
            cfg.Set(szKey + ".buffer.max", cfg.SaveData == 1 ? Math.Min(0, Max) : Max);
            cfg.Set(szKey + ".buffer.first", cfg.SaveData == 1 ? 0 : iFirst);
            if (cfg.SaveData == 1)
            {
                if (Max >= 0)
                    CopyBuffer(cfgTemp, "ana" + InstIdx + ".buffer" + ((iFirst + Index) % Count), cfg, szKey + ".buffer0");
            }
            else
            {
                for (int i = 0; i <= Max; i++)
                    CopyBuffer(cfgTemp, "ana" + InstIdx + ".buffer" + i, cfg, szKey + ".buffer" + i);
            }
            base.SaveSettings(cfg, szKey + ".buffer.index");
        }
        /// <summary>
        /// Count is set before iFirst because the Count setter calls PresetClear, which resets
        /// iFirst. If any slot copy fails, everything is cleared and loading stops. Slots beyond
        /// Count are not read, and base.LoadSettings restores the selected index.
        /// </summary>
        unsafe public override void LoadSettings(AppSettings cfg, string szKey)
        {
            PresetClear();
            TimeBase = cfg.Get(szKey + ".buffer.time.base", 0.01);
            TimePosition = cfg.Get(szKey + ".buffer.time.position", 0.0);
            Count=cfg.Get(szKey + ".buffer.count", 100);
            Noise = cfg.Get(szKey + ".buffer.noise", true);
            iFirst=cfg.Get(szKey + ".buffer.first",0);
            int mx=cfg.Get(szKey + ".buffer.max",-1);
            fUpdate = true;
            for (int i = 0; i <= mx && i<Count; i++)
            {
                if (!CopyBuffer(cfg, szKey + ".buffer" + (i), cfgTemp, "ana" + InstIdx + ".buffer" + i))
                {
                    PresetClear();
                    fUpdate = false;
                    return;
                }
                PresetAdd("" + (i + 1) + " of " + Count);
            }
            base.LoadSettings(cfg, szKey + ".buffer.index");
            fUpdate = false;
            Update();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
