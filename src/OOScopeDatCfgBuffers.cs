/*
 * Keeps a ring of OOScopeDatCfg acquisition buffers as a preset-style value, where each filled
 * buffer becomes a preset labelled 'k of Count' and the selected preset decides which buffer
 * SetDatCfg attaches to the channels. iFirst rotates the ring so that logical index 0 is the
 * oldest kept buffer. Next or Prepare hands out a buffer to fill, and NextDone records it as the
 * newest preset. The class also owns two unmanaged configuration blocks, which get defaults on
 * construction and updates in Config.
 */
using System;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOScopeDatCfgBuffers : OOValue
    {
        /// <summary>
        /// Laid out as a leading size int and a second int, then four per-channel blocks 69 bytes
        /// apart from byte 8, with further fields at fixed offsets.
        /// </summary>
        public unsafe _CFGOSC* pCfg;
        public unsafe _CFGLOG* pLogCfg;
        public OOScopeChannels pChannels;
        OOScopeDatCfg[] rgDatCfg;
        int iFirst;
        /// <summary>
        /// Config compares against these to skip work when nothing changed.
        /// </summary>
        int nch;
        int size;
        int sizeminmax;
        int sizelog;

        /// <summary>
        /// Starts disabled with no presets (Index -1, Max -1); Count is assigned last, after nch
        /// and size, and its setter runs Resize.
        /// </summary>
        public unsafe OOScopeDatCfgBuffers(OOScopeChannels pChannels, int count, int nch, int size)
            : base(TValueStyle.Preset, "", "osc.buffer", "")
        {
            this.Name = "Buffer";
            this.Min = 0;
            this.Max = -1;
            this.Small = 1;
            this.Enabled = false;

            this.iFirst = 0;
            this.Index = -1;
            this.nch = nch;
            this.size = size;
            this.pChannels = pChannels;
            this.sizeminmax = 0;
            this.sizelog = 0;

            int i;
            // Zero-filled right away, so every field not written below starts as zero.
            pCfg = (_CFGOSC*)Module1.@new(426);
            Module1.memset(pCfg, 0, 426);

            *(int*)pCfg = 426;
            *(int*)((long)pCfg + 4) = 2;

            // The value at block offset 16 becomes -3, -1, 1 and 3 for the four channels, and 1000
            // / (i + 1) is integer division, so channel 2 gets 333.
            for (i = 0; i < 4; i++)
            {
                *(double*)((long)pCfg + (i * 69 + 8) + 16) = i * 2 - 3;
                *(double*)((long)pCfg + (i * 69 + 8) + 8) = 10;
                *(int*)((long)pCfg + (i * 69 + 8)) = 1;
                *(double*)((long)pCfg + (i * 69 + 8) + 37) = 1000 / (i + 1);
                *(sbyte*)((long)pCfg + (i * 69 + 8) + 36) = (sbyte)i;
                *(double*)((long)pCfg + (i * 69 + 8) + 61) = 10;
            }
            *(double*)((long)pCfg + 394) = 0;
            *(double*)((long)pCfg + 284) = 8000000;
            *(double*)((long)pCfg + 298) = 0;
            *(int*)((long)pCfg + 294) = 1;
            *(double*)((long)pCfg + 314) = 3;
            *(sbyte*)((long)pCfg + 293) = 2;

            pLogCfg = (_CFGLOG*)Module1.@new(69);
            Module1.memset(pLogCfg, 0, 69);

            *(int*)pLogCfg = 69;
            *(int*)((long)pLogCfg + 4) = 2;

            this.Count = count;
        }
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    this.Cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }

            }
            else
                base.Dispose(false);
        }
        public int Count
        {
            get
            {
                if (this.rgDatCfg == null)
                    return 0;
                return this.rgDatCfg.Length;
            }
            set
            {
                this.Resize(value);
            }
        }
        /// <summary>
        /// Each argument is clamped first: Config(6, 20000, -5, 100) becomes (4, 16384, 0, 100). If
        /// the set is unchanged, the method returns at once. Otherwise the channels are detached
        /// while every buffer is reconfigured, then reattached to Selected.
        /// </summary>
        public unsafe void Config(int n, int s, int smm, int sl)
        {
            if (n < 0)
                n = 0;
            if (n > 4)
                n = 4;
            if (s < 0)
                s = 0;
            if (s > 16384)
                s = 16384;
            if (smm < 0)
                smm = 0;
            if (smm > 2048)
                smm = 2048;
            if (sl < 0)
                sl = 0;
            if (sl > 32768)
                sl = 32768;

            if (this.nch == n && this.size == s && this.sizeminmax == smm && this.sizelog == sl)
                return;

            this.pChannels.SetDatCfg(null);
            this.nch = n;
            this.size = s;
            this.sizeminmax = smm;
            this.sizelog = sl;

            int i;
            for (i = 0; i < this.Count; i++)
                this.rgDatCfg[i].Config(n, s, smm, sl);

            *(int*)((long)pCfg + 326) = this.Size;
            // After Size is written at 326, the double at 284 is scaled by the new display-sample
            // count over the old one at 322, but only when s and the old count are nonzero. For
            // example, 8000000 with counts going from 1000 to 2000 becomes 16000000.
            if (s != 0 && *(int*)((long)pCfg + 322) != 0)
                *(double*)((long)pCfg + 284) = (*(double*)((long)pCfg + 284)) * ((double)(OOScopeDatCfg.get_DisplaySamples(*(int*)((long)pCfg + 326))) / *(int*)((long)pCfg + 322));
            *(int*)((long)pCfg + 322) = OOScopeDatCfg.get_DisplaySamples(*(int*)((long)pCfg + 326));

            this.pChannels.SetDatCfg(this.Selected);
        }
        public int LogSize
        {
            get
            {
                return this.sizelog;
            }
        }
        public int Size
        {
            get
            {
                return this.size;
            }
        }
        public int SizeMinMax
        {
            get
            {
                return this.sizeminmax;
            }
        }
        public int NCh
        {
            get
            {
                return this.nch;
            }
        }
        /// <summary>
        /// Maps logical n to slot (n + iFirst) % Count: with Count 4 and iFirst 3, n 0 gives slot 3
        /// and n 1 gives slot 0.
        /// </summary>
        public OOScopeDatCfg get_Item(int n)
        {
            if (n < 0 || n >= this.Count)
                return null;
            return rgDatCfg[(n + iFirst) % this.Count];
        }
        /// <summary>
        /// Falls back to logical item 0 when Index does not point at a preset, such as the -1 left
        /// by PresetClear.
        /// </summary>
        public OOScopeDatCfg Selected
        {
            get
            {
                if (this.Index < 0 || this.Index >= this.rgPreset.Count)
                    return this.get_Item(0);
                return this.get_Item(this.Index);
            }
        }
        /// <summary>
        /// This getter has side effects. It picks the buffer after the selected one (item 0 when
        /// there are no presets), removes every preset above Index, caps Max at Index and prepares
        /// the buffer. With Index 1 and Count 4, it returns item 2 and removes presets 2 onward.
        /// </summary>
        public OOScopeDatCfg Next
        {
            get
            {
                OOScopeDatCfg pConfig = null;
                pConfig = Preset.Count == 0 ? this.get_Item(0) : this.get_Item((this.Index + 1) % this.Count);

                for (int i = Preset.Count - 1; i > this.Index; i--)
                    this.PresetRemove(i);

                this.Min = 0;
                if (this.Max >= 0)
                    this.Max = this.Index;

                pConfig.Prepare();
                return pConfig;
            }
        }
        /// <summary>
        /// Like Next, but reuses the buffer at Index and keeps the presets above it.
        /// </summary>
        public OOScopeDatCfg Prepare
        {
            get
            {
                OOScopeDatCfg pConfig = null;
                pConfig = Preset.Count == 0 ? this.get_Item(0) : this.get_Item(this.Index % this.Count);

                this.Min = 0;
                if (this.Max >= 0)
                    this.Max = this.Index;

                pConfig.Prepare();
                return pConfig;
            }
        }
        /// <summary>
        /// While buffers remain unused, a preset is added. Once all are used, iFirst advances, so
        /// the newest buffer lands at the last logical index. With Count 3, iFirst 0 and Index 2,
        /// Next filled slot 0; iFirst then becomes 1, and logical 2 maps to slot (2 + 1) % 3 = 0.
        /// The newest preset is selected and attached.
        /// </summary>
        public void NextDone()
        {
            if (this.rgPreset.Count < this.Count)
                this.PresetAdd((this.rgPreset.Count + 1) + " of " + this.Count);
            else
                this.iFirst = (this.iFirst + 1) % this.Count;

            this.Min = 0;
            this.Max = this.rgPreset.Count - 1;
            base.Value = this.rgPreset.Count - 1;
            this.pChannels.SetDatCfg(this.Selected);
        }
        protected override void Update()
        {
        }
        public unsafe int TriggerFilter
        {
            get
            {
                return *(int*)((long)pCfg + 342);
            }
            set
            {
                *(int*)((long)pCfg + 342) = value;
            }
        }
        /// <summary>
        /// Exposed under the name Filter instead of Item. It reads the int 4 bytes into channel i's
        /// block, so i must stay within 0..3.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Filter")]
        public unsafe int this[int i]
        {
            get
            {
                return *(int*)((long)pCfg + ((i) * 69 + 8) + 4);
            }
            set
            {
                *(int*)((long)pCfg + ((i) * 69 + 8) + 4) = value;
            }
        }
        /// <summary>
        /// Also resets the ring origin and selection, and clears logical item 0.
        /// </summary>
        public override void PresetClear()
        {
            base.PresetClear();
            this.iFirst = 0;
            this.Index = -1;
            if (this.Count != 0)
                this.get_Item(0).Clear();
        }

        /// <summary>
        /// SaveData 0 saves nothing. SaveData 1 writes only the selected buffer, as buffer.0 with
        /// index 0 and valid at most 1. Any other value saves every valid buffer in logical order.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            if (cfg.SaveData == 0)
                return;

            int i;
            int count = Count;
            int nch = NCh;
            int size = Size;
            int sizeminmax = SizeMinMax;
            int valid = Preset.Count;
            int sizelog = LogSize;
            int index = Index;

            if (cfg.SaveData == 1)
            {
                index = 0;
                valid = Math.Min(1, valid);
            }

            cfg.Set(szKey + ".buffer.count", count);
            cfg.Set(szKey + ".buffer.channels", nch);
            cfg.Set(szKey + ".buffer.size", size);
            cfg.Set(szKey + ".buffer.sizeminmax", sizeminmax);
            cfg.Set(szKey + ".buffer.sizelog", sizelog);
            cfg.Set(szKey + ".buffer.valid", valid);
            cfg.Set(szKey + ".buffer.index", index);

            Utils.frmLoader.AddLog("  buffer: ");
            if (cfg.SaveData == 1)
            {
                if (valid > 0)
                {
                    Utils.frmLoader.AddLog("1, ");
                    this.get_Item(Index).SaveSettings(cfg, szKey + ".buffer.0");
                }
            }
            else
            {
                for (i = 0; i < valid; i++)
                {
                    Utils.frmLoader.AddLog((i + 1) + ", ");
                    this.get_Item(i).SaveSettings(cfg, szKey + ".buffer." + i);
                }
            }
            Utils.frmLoader.AddLog(Environment.NewLine);
        }
        /// <summary>
        /// Count (16 when absent) is set and presets are cleared before Config, so a changing
        /// Config reattaches the channels to item 0. Presets are then created for as many buffers
        /// as loaded successfully, and Index is restored only if at least one did.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            int i;
            int valid = cfg.Get(szKey + ".buffer.valid", 0);
            int index = cfg.Get(szKey + ".buffer.index", -1);
            int cload = 0;

            this.Count = cfg.Get(szKey + ".buffer.count", 16);
            PresetClear();
            Config(cfg.Get(szKey + ".buffer.channels", 0), cfg.Get(szKey + ".buffer.size", 0), cfg.Get(szKey + ".buffer.sizeminmax", 0), cfg.Get(szKey + ".buffer.sizelog", 0));

            if (valid != 0)
                Utils.frmLoader.AddLog("  buffer: ");
            for (i = 0; i < valid && i < this.Count; i++)
            {
                Utils.frmLoader.AddLog(i + ", ");
                if (this.get_Item(i).LoadSettings(cfg, szKey + ".buffer." + i))
                    cload++;
            }
            if (valid != 0)
                Utils.frmLoader.AddLog(Environment.NewLine);

            if (cload != 0)
            {
                for (i = 0; i < cload; i++)
                    PresetAdd((i + 1) + " of " + this.Count);
                MinMax(0, cload - 1, 1);
                Index = index;
            }
        }
    }
}
