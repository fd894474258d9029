/*
 * Keeps the list of acquisition buffers as presets of a value. Entry 0 is the live PC buffer, and
 * each later entry is a stored page. rgID maps each preset index to a page ID, and a page's data
 * lives in Buffers.cfgTemp under keys of the form "ana{InstIdx}.page{id}". AddTab snapshots the
 * current buffer into a new page. OnTime writes time changes either to Buffers (index 0) or to the
 * selected page's entry. Save and Load copy page entries between cfgTemp and a settings store,
 * keeping rgID aligned with the presets.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Instrumentation
{
    //---------------------------------------------------------+
    //                                                         |
    //-----------------------------------------------[OOAnaPages]
    public partial class OOAnaPages : OOValue
    {
        unsafe _DATLOG *pdat;
        OOAnaBuffers Buffers;
        OOAnaChannels channels;

        /// <summary>
        /// rgID[i] is the page ID of preset i. PresetAdd and PresetRemove change both lists
        /// together so they stay aligned.
        /// </summary>
        BindingList<Int32> rgID;
        public bool fmychange = false;

        public unsafe OOAnaPages(OOAnaBuffers Buffers) : base(TValueStyle.Preset, "", "ana.pages", "Buffer")
        {
            try
            {
                this.Buffers = Buffers;
                this.channels = Buffers.channels;
                rgID = new BindingList<Int32>();

                pdat = (_DATLOG *)Module1.@new((int)sizeof(_DATLOG));
                Module1.memset((IntPtr)pdat, (int)0, (int)sizeof(_DATLOG));
                pdat->cb = (Int32)sizeof(_DATLOG);
                pdat->idxcur = 2;

                // Starts with only the live buffer entry, which has ID 0.
                Min = 0;
                Max = -1;
                PresetAdd(0, "Buffer");
                channels.TimeBase.Event += new SimpleEvent(OnTime);
                channels.TimePosition.Event += new SimpleEvent(OnTime);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        public unsafe new Int32 Size
        {
            get
            {
                Int32 size;

                size = pdat->npoints;
                return size;
            }
        }

        public void OnTime()
        {
            String szR;

            if (fmychange)
                return;

            // Index 0 updates the live buffer's times. A stored page instead gets its saved time
            // base and position rewritten.
            if (Index == 0) // PC memory
            {
                Buffers.TimeBase = channels.TimeBase.Value;
                Buffers.TimePosition = channels.TimePosition.VValue;
            }
            else if (Index <= Max)
            {
                szR = "ana" + Buffers.InstIdx + ".page" + rgID[Index];
                Buffers.cfgTemp.Set(szR + ".time.base", channels.TimeBase.Value);
                Buffers.cfgTemp.Set(szR + ".time.position", channels.TimePosition.VValue);
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Desc")]
        public String this[Int32 i]
        {
            get 
            {
                // Index 0 has fixed text. Other descriptions are read from the page's cfgTemp
                // entry, empty if absent.
                if (i == 0)
                    return "Acquisition PC Buffer";

                return Buffers.cfgTemp.Get("ana" + Buffers.InstIdx + ".page" + rgID[i] + ".description", "");
            }
            set
            {
                Buffers.cfgTemp.Set("ana" + Buffers.InstIdx + ".page" + rgID[i] + ".description", value);
            }
        }

        unsafe public void Add(OOAnaPage p, String szName, String szDesc)
        {
            String szR;
            Int32 idx = 0;

            // Finds the smallest unused ID by restarting the scan after each hit. Example: IDs
            // {0,1,3} give 0 hit, 1 hit, then 2 is free.
            for (int i = 0; i < rgID.Count; i++)
            {
                if (idx == rgID[i])
                {
                    idx++;
                    i = -1;
                }
            }

            szR = "ana" + Buffers.InstIdx + ".page" + idx;
            Buffers.cfgTemp.Set(szR + ".time.base", p.TimeBase);
            Buffers.cfgTemp.Set(szR + ".time.position", p.TimePosition);
            Buffers.cfgTemp.Set(szR + ".description", szDesc);
            Buffers.cfgTemp.SetBin(szR, (Byte *)p.pdat, (Int32)sizeof(_DATLOG));
            // Data size is npoints * 4 bytes, doubled when bit 0 of fmask is set. For example,
            // 1000 points with the bit set is 8000 bytes.
            Buffers.cfgTemp.SetBin(szR + ".data", p.pdat->data, p.pdat->npoints * 4 * ((p.pdat->fmask & 1) != 0 ? 2 : 1));

            PresetAdd(idx, szName);
        }

        void PresetAdd(Int32 id, String szName)
        {
            rgID.Add(id);
            PresetAdd2(szName);
        }

        public unsafe void AddTab()
        {
            OOAnaPage p;

            p = new OOAnaPage(Buffers.pdat);
            p.TimeBase = Buffers.TimeBase;
            p.TimePosition = Buffers.TimePosition;
    
            Add(p, GetFreePreset("Tab "), Utils.SFormatSystemTime(p.pdat->time));
        }

        public override void PresetRemove(Int32 i)
        {
            // Index 0, the live buffer, can never be removed.
            if (i > 0)
            {
                rgID.RemoveAt(i);
                base.PresetRemove(i);
            }
        }
        public override void PresetClear()
        {
            if (Preset == null || Preset.Count < 1)
                return;

            // Selection moves to the live buffer before the stored pages are removed.
            Index = 0;
            while (Preset.Count > 1)
                PresetRemove(1);
        }
        
        public Boolean CopySettings(AppSettings cfgSrc, String szSrc, AppSettings cfgDest, String szDest)
        {
            cfgDest.Set(szDest + ".time.base", cfgSrc.Get(szSrc + ".time.base", 0.0));
            cfgDest.Set(szDest + ".time.position", cfgSrc.Get(szSrc + ".time.position", 0.0));
            cfgDest.Set(szDest + ".description", cfgSrc.Get(szSrc + ".description", ""));

            // Succeeds only if both the header blob and the data blob are copied.
            return (AppSettings.CopyBin(cfgSrc, szSrc, cfgDest, szDest) && AppSettings.CopyBin(cfgSrc, szSrc + ".data", cfgDest, szDest + ".data"));
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            int i;

            // Nothing is written when the store does not save data.
            if (cfg.SaveData == 0) return;

            // The ID array includes the live buffer's 0 at position 0, which the loops here and in
            // LoadSettings skip.
            cfg.SetArray(szKey + ".pages", rgID);

            for (i = 1; i < Preset.Count; i++)
            {
                CopySettings(Buffers.cfgTemp, "ana" + Buffers.InstIdx + ".page" + rgID[i], cfg, szKey + ".page" + rgID[i]);
                cfg.Set(szKey + ".page" + rgID[i] + ".name", Preset[i]);
            }

            base.SaveSettings(cfg, szKey + ".pages.selected");
        }
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            int i;
            int[] rg;
            String szName;

            PresetClear();

            rg = cfg.GetArrayInt(szKey + ".pages");

            for (i = 1; rg != null && i < rg.Length; i++)
            {
                // A page is listed only when its blobs are copied successfully, so pages with
                // missing data are dropped.
                if (CopySettings(cfg, szKey + ".page" + rg[i], Buffers.cfgTemp, "ana" + Buffers.InstIdx + ".page" + rg[i]))
                {
                    szName = cfg.Get(szKey + ".page" + rg[i] + ".name", "");
                    PresetAdd(rg[i], szName);
                }
            }

            // The selected index is restored after all pages exist.
            base.LoadSettings(cfg, szKey + ".pages.selected");
            Update();
        }
        protected override void Dispose(Boolean a)
        {
            if (!a)
            {
                base.Dispose(a);
                return;
            }

            // ReleaseResources runs only when disposing, and base.Dispose runs even if it throws.
            try
            {
                ReleaseResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
    }
}
