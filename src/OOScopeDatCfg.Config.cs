/*
 * Manages the native sample buffers of a capture and restores a saved capture into its raw memory
 * blocks, writing each field at a fixed byte offset. The data block pDat holds a header and four
 * 52-byte channel records whose first three 4-byte slots keep buffer addresses as ints; the logic
 * block pLogDat keeps one word buffer. Config frees and reallocates these buffers through
 * Module1's new and delete. LoadSettings calls Config when the saved sizes differ from the current
 * ones, then fills headers, the configuration blocks through LoadCfg, the sample buffers through
 * LoadArray and the timestamp through LoadTime. Config has to run before the arrays are read,
 * because LoadArray writes into the buffers it allocates.
 */
using System;

namespace Instrumentation
{
    /// <summary>
    /// The buffer part of OOScopeDatCfg: the per-channel sample buffers of the data block and the
    /// logic sample buffer, and the reading back of SaveSettings.
    /// </summary>
    public unsafe partial class OOScopeDatCfg
    {
        /// <summary>
        /// Frees the buffers in place and allocates, for the first n channels, s data samples and
        /// smm minimum and maximum samples (doubles), and sl logic samples (32-bit words). The
        /// buffer addresses go into the 4-byte slots of each 52-byte channel record (+0 data, +4
        /// min, +8 max) and of the log block (+53), the counts into the headers. Config(0, 0, 0, 0)
        /// only frees. The rest of the headers is kept (Clone copies them first), only the valid
        /// counts are limited to the new sizes.
        /// </summary>
        public void Config(int n, int s, int smm, int sl)
        {
            int i, k;
            // The data block has four channel records, so n is held to 0..4; a negative size
            // becomes 0, which allocates no buffer.
            if (n < 0) n = 0;
            if (n > 4) n = 4;
            if (s < 0) s = 0;
            if (smm < 0) smm = 0;
            if (sl < 0) sl = 0;
            if (pDat != null)
            {
                // All four records are freed, not only the first n, and each slot is set to 0
                // after delete, so a smaller n leaves no stale address and a later Config never
                // deletes the same buffer twice.
                for (i = 0; i < 4; i = i + 1)
                {
                    for (k = 0; k < 3; k = k + 1)
                    {
                        void* p = (void*)*(int*)((byte*)pDat + 60 + i * 52 + k * 4);
                        if (p != null)
                        {
                            Module1.delete(p);
                        }
                        *(int*)((byte*)pDat + 60 + i * 52 + k * 4) = 0;
                    }
                }
                *(int*)((byte*)pDat + 8) = s;
                *(int*)((byte*)pDat + 12) = smm;
                *(int*)((byte*)pDat + 16) = n;
                // For example, Config(2, 1000, 100, 0) gives channels 0 and 1 an 8000-byte data
                // buffer and two 800-byte min and max buffers, while records 2 and 3 keep zero
                // slots.
                for (i = 0; i < n; i = i + 1)
                {
                    // A zero size leaves the slot at 0, which the next Config skips and LoadArray
                    // reads as a null buffer.
                    if (s != 0)
                    {
                        *(int*)((byte*)pDat + 60 + i * 52) = (int)NewBuffer((uint)(s * sizeof(double)));
                    }
                    if (smm != 0)
                    {
                        *(int*)((byte*)pDat + 60 + i * 52 + 4) = (int)NewBuffer((uint)(smm * sizeof(double)));
                        *(int*)((byte*)pDat + 60 + i * 52 + 8) = (int)NewBuffer((uint)(smm * sizeof(double)));
                    }
                }
            }
            // The logic block keeps its word count at +49 and the buffer address at +53; sl words
            // take sl * 4 bytes.
            if (pLogDat != null)
            {
                void* p = (void*)*(int*)((byte*)pLogDat + 53);
                if (p != null)
                {
                    Module1.delete(p);
                }
                *(int*)((byte*)pLogDat + 53) = 0;
                *(int*)((byte*)pLogDat + 49) = sl;
                if (sl != 0)
                {
                    *(int*)((byte*)pLogDat + 53) = (int)NewBuffer((uint)(sl * sizeof(uint)));
                }
                // The counts at +8 and +12 (cdwData and cdwDataValid in LoadSettings) are cut to
                // the new allocation, so neither claims more words than the buffer holds.
                if (*(int*)((byte*)pLogDat + 8) > sl)
                {
                    *(int*)((byte*)pLogDat + 8) = sl;
                }
                if (*(int*)((byte*)pLogDat + 12) > sl)
                {
                    *(int*)((byte*)pLogDat + 12) = sl;
                }
            }
            // The valid-sample count at +36 (cntvalid) is limited the same way: 5000 valid samples
            // with s = 1000 become 1000.
            if (pDat != null && *(int*)((byte*)pDat + 36) > s)
            {
                *(int*)((byte*)pDat + 36) = s;
            }
        }

        /// <summary>
        /// The buffer is zero-filled, so samples not yet read or acquired show as 0.
        /// </summary>
        static void* NewBuffer(uint cb)
        {
            void* p = Module1.@new(cb);
            Module1.memset(p, 0, cb);
            return p;
        }

        /// <summary>
        /// The sample count shown on screen for a buffer of size samples; see get_DisplaySamples.
        /// </summary>
        public static int DisplaySamples(int size)
        {
            // The size-to-display rule lives in get_DisplaySamples; this only forwards to it.
            return get_DisplaySamples(size);
        }

        /// <summary>
        /// Reads back what SaveSettings wrote under szCfg. The buffers are configured to the saved
        /// sizes first. Returns false, leaving the capture cleared, when nothing was saved there.
        /// </summary>
        public bool LoadSettings(AppSettings cfg, string szCfg)
        {
            int i;
            // Missing keys give 0, so a key set with no saved capture ends with s = 0.
            int n = cfg.Get(string.Concat(szCfg, ".nchannel"), 0);
            int s = cfg.Get(string.Concat(szCfg, ".cddataperchannel"), 0);
            int smm = cfg.Get(string.Concat(szCfg, ".cbminmaxperchanel"), 0);
            int sl = cfg.Get(string.Concat(szCfg, ".logdat.cdwDataAlloc"), 0);
            // s of 0 is taken as nothing saved, and the method returns before writing any block.
            if (pDat == null || pCfg == null || s == 0)
            {
                return false;
            }
            // Config runs only when some size differs, so equal sizes keep the current buffers,
            // whose contents the reads below then overwrite entry by entry. The logic count is
            // compared only when a logic block exists.
            if (n != NCh || s != Size || smm != SizeMinMax || (pLogDat != null && sl != *(int*)((byte*)pLogDat + 49)))
            {
                Config(n, s, smm, sl);
            }
            Text = cfg.Get(string.Concat(szCfg, ".text"), "");
            LoadCfg(cfg, szCfg + ".cfg", pCfg);
            // The .cfgcur block is read only when fMyCfgCur is set.
            if (fMyCfgCur)
            {
                LoadCfg(cfg, szCfg + ".cfgcur", pCfgCur);
            }
            *(int*)((byte*)pDat + 36) = cfg.Get(string.Concat(szCfg, ".cntvalid"), 0);
            *(double*)((byte*)pDat + 20) = cfg.Get(string.Concat(szCfg, ".hzacqfreq"), 0.0);
            *(int*)((byte*)pDat + 40) = cfg.Get(string.Concat(szCfg, ".idxwrite"), 0);
            *(double*)((byte*)pDat + 28) = cfg.Get(string.Concat(szCfg, ".strigpos"), 0.0);
            LoadTime(cfg.Get(string.Concat(szCfg, ".timeacq"), DateTime.MinValue));
            // Each channel configuration record is 69 bytes from +8: enable at +0, filter at +4,
            // range at +8, offset at +16; a missing key gives enabled and a range of 10.
            for (i = 0; i < NCh; i = i + 1)
            {
                *(int*)((byte*)pCfg + 8 + i * 69) = cfg.Get(string.Concat(szCfg, ".cfg.fenable.", i), 1);
                *(int*)((byte*)pCfg + 8 + i * 69 + 4) = cfg.Get(string.Concat(szCfg, ".cfg.filter.", i), 0);
                *(double*)((byte*)pCfg + 8 + i * 69 + 16) = cfg.Get(string.Concat(szCfg, ".cfg.voffset.", i), 0.0);
                *(double*)((byte*)pCfg + 8 + i * 69 + 8) = cfg.Get(string.Concat(szCfg, ".cfg.vrange.", i), 10.0);
                if (fMyCfgCur)
                {
                    *(int*)((byte*)pCfgCur + 8 + i * 69) = cfg.Get(string.Concat(szCfg, ".cfgcur.fenable.", i), 1);
                    *(int*)((byte*)pCfgCur + 8 + i * 69 + 4) = cfg.Get(string.Concat(szCfg, ".cfgcur.filter.", i), 0);
                    *(double*)((byte*)pCfgCur + 8 + i * 69 + 16) = cfg.Get(string.Concat(szCfg, ".cfgcur.voffset.", i), 0.0);
                    *(double*)((byte*)pCfgCur + 8 + i * 69 + 8) = cfg.Get(string.Concat(szCfg, ".cfgcur.vrange.", i), 10.0);
                }
                *(double*)((byte*)pDat + 60 + i * 52 + 20) = cfg.Get(string.Concat(szCfg, ".doffset.", i), 0.0);
                *(double*)((byte*)pDat + 60 + i * 52 + 12) = cfg.Get(string.Concat(szCfg, ".drange.", i), 0.0);
                *(double*)((byte*)pDat + 60 + i * 52 + 28) = cfg.Get(string.Concat(szCfg, ".dprecision.", i), 0.001);
                *(int*)((byte*)pDat + 60 + i * 52 + 36) = cfg.Get(string.Concat(szCfg, ".lgain.", i), 0);
                *(int*)((byte*)pDat + 60 + i * 52 + 40) = cfg.Get(string.Concat(szCfg, ".loffset.", i), 0);
                // The data buffer is slot +0, the min buffer +4 and the max buffer +8, the same
                // order Config uses; max is read before min, but each goes to its own slot. The
                // lengths come from Size and SizeMinMax.
                LoadArray(cfg, string.Concat(szCfg, ".rgddata.", i), (double*)*(int*)((byte*)pDat + 60 + i * 52), Size);
                LoadArray(cfg, string.Concat(szCfg, ".rgdmax.", i), (double*)*(int*)((byte*)pDat + 60 + i * 52 + 8), SizeMinMax);
                LoadArray(cfg, string.Concat(szCfg, ".rgdmin.", i), (double*)*(int*)((byte*)pDat + 60 + i * 52 + 4), SizeMinMax);
            }
            // The logic configuration fields sit at unaligned offsets, so each is written with its
            // own width at its own offset.
            if (pLogCfg != null)
            {
                *(double*)((byte*)pLogCfg + 18) = cfg.Get(string.Concat(szCfg, ".logcfg.cSampleAfterTrig"), 0.0);
                *(double*)((byte*)pLogCfg + 10) = cfg.Get(string.Concat(szCfg, ".logcfg.dwDiv"), 0.0);
                *((byte*)pLogCfg + 43) = (byte)cfg.Get(string.Concat(szCfg, ".logcfg.fDoNoise"), 0);
            }
            if (pLogDat != null)
            {
                *(int*)((byte*)pLogDat + 8) = cfg.Get(string.Concat(szCfg, ".logdat.info.cdwData"), 0);
                *(int*)((byte*)pLogDat + 12) = cfg.Get(string.Concat(szCfg, ".logdat.info.cdwDataValid"), 0);
                *(int*)((byte*)pLogDat + 17) = cfg.Get(string.Concat(szCfg, ".logdat.info.dwDiv"), 0);
                *(int*)((byte*)pLogDat + 25) = cfg.Get(string.Concat(szCfg, ".logdat.info.dwAfter"), 0);
                *((byte*)pLogDat + 16) = (byte)cfg.Get(string.Concat(szCfg, ".logdat.info.fNoise"), 0);
                *(int*)((byte*)pLogDat + 21) = cfg.Get(string.Concat(szCfg, ".logdat.info.hzBase"), 0);
                // Logic words are saved as number text, parsed as double and cast to uint; the
                // copy stops at the allocated count at +49, so 3 saved entries into a 2-word
                // buffer write 2.
                string[] rgsz = cfg.GetArray(string.Concat(szCfg, ".logdat.rgdwData"));
                uint* rgdw = (uint*)*(int*)((byte*)pLogDat + 53);
                int cdw = *(int*)((byte*)pLogDat + 49);
                for (i = 0; rgsz != null && rgdw != null && i < rgsz.Length && i < cdw; i = i + 1)
                {
                    double d;
                    // An entry that does not parse leaves its word as it was.
                    if (double.TryParse(rgsz[i], System.Globalization.NumberStyles.Float, AppSettings.Culture, out d))
                    {
                        rgdw[i] = (uint)d;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The .cfg (or .cfgcur) keys of SaveSettings into a configuration block.
        /// </summary>
        static void LoadCfg(AppSettings cfg, string szCfg, _CFGOSC* p)
        {
            // A null block is skipped, so a caller can pass any configuration pointer without
            // checking it.
            if (p == null)
            {
                return;
            }
            *(int*)((byte*)p + 294) = cfg.Get(string.Concat(szCfg, ".acqmode"), 0);
            *(int*)((byte*)p + 342) = cfg.Get(string.Concat(szCfg, ".filtertrig"), 0);
            *(int*)((byte*)p + 350) = cfg.Get(string.Concat(szCfg, ".ftrignegative"), 0);
            *(int*)((byte*)p + 378) = cfg.Get(string.Concat(szCfg, ".ftrigpulsemore"), 0);
            *(double*)((byte*)p + 284) = cfg.Get(string.Concat(szCfg, ".hzacqfreq"), 0.0);
            *(int*)((byte*)p + 326) = cfg.Get(string.Concat(szCfg, ".nacqsamples"), 0);
            *(int*)((byte*)p + 322) = cfg.Get(string.Concat(szCfg, ".ndisplaysamples"), 0);
            *(int*)((byte*)p + 338) = cfg.Get(string.Concat(szCfg, ".ntrigchannel"), 0);
            *(double*)((byte*)p + 386) = cfg.Get(string.Concat(szCfg, ".vTrigHyst"), 0.0);
            *(double*)((byte*)p + 306) = cfg.Get(string.Concat(szCfg, ".strigholdoff"), 0.0);
            *(double*)((byte*)p + 298) = cfg.Get(string.Concat(szCfg, ".strigpos"), 0.0);
            *(double*)((byte*)p + 370) = cfg.Get(string.Concat(szCfg, ".strigpulselength"), 0.0);
            *((byte*)p + 292) = (byte)cfg.Get(string.Concat(szCfg, ".trigmode"), 0);
            *((byte*)p + 293) = (byte)cfg.Get(string.Concat(szCfg, ".trigsrcacq"), 0);
            *(int*)((byte*)p + 346) = cfg.Get(string.Concat(szCfg, ".trigtype"), 0);
            *(double*)((byte*)p + 394) = cfg.Get(string.Concat(szCfg, ".vtriglevel"), 0.0);
            *(double*)((byte*)p + 362) = cfg.Get(string.Concat(szCfg, ".vtriglevelh"), 0.0);
            *(double*)((byte*)p + 354) = cfg.Get(string.Concat(szCfg, ".vtriglevell"), 0.0);
        }

        /// <summary>
        /// Reads a comma-joined array of up to n numbers into rg; missing entries stay as they are.
        /// </summary>
        public static void LoadArray(AppSettings cfg, string szKey, double* rg, int n)
        {
            string[] rgsz = cfg.GetArray(szKey);
            int i;
            // The loop stops at whichever is shortest: the saved entries or n; a missing key or a
            // null buffer reads nothing.
            for (i = 0; rgsz != null && rg != null && i < rgsz.Length && i < n; i = i + 1)
            {
                double d;
                if (double.TryParse(rgsz[i], System.Globalization.NumberStyles.Float, AppSettings.Culture, out d))
                {
                    rg[i] = d;
                }
            }
        }

        /// <summary>
        /// Stores the acquisition time as the SYSTEMTIME at +44 (8 ushorts: year, month, day of
        /// week, day, hour, minute, second, millisecond); DateTime.MinValue leaves it zero, which
        /// means "no time".
        /// </summary>
        void LoadTime(DateTime t)
        {
            // The 16 bytes are cleared first, so a DateTime.MinValue time leaves all eight fields
            // zero.
            ushort* pt = (ushort*)((byte*)pDat + 44);
            Module1.memset(pt, 0, 16u);
            if (t == DateTime.MinValue)
            {
                return;
            }
            pt[0] = (ushort)t.Year;
            pt[1] = (ushort)t.Month;
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, the numbering SYSTEMTIME
            // uses for its day of week.
            pt[2] = (ushort)t.DayOfWeek;
            pt[3] = (ushort)t.Day;
            pt[4] = (ushort)t.Hour;
            pt[5] = (ushort)t.Minute;
            pt[6] = (ushort)t.Second;
            pt[7] = (ushort)t.Millisecond;
        }
    }
}
