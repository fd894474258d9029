/*
 * Keeps one record in unmanaged blocks allocated with Module1.@new: a configuration snapshot, a
 * current configuration that may be borrowed from the caller, a data block whose four channel
 * slots point at sample buffers, and a log configuration and log data block. Every field is read
 * and written by byte offset. Init allocates and stamps the blocks. Clear and Prepare reset
 * counters and buffers, and Prepare also copies the current configuration into the snapshots.
 * Clone duplicates everything, using Config to give the clone its buffers before they are filled.
 * SaveSettings writes each field to an AppSettings under a key prefix, and Dispose releases the
 * blocks through FreeBlocks.
 */
#pragma warning disable 809
using System;

namespace Instrumentation
{
    public unsafe partial class OOScopeDatCfg : IDisposable
    {
        /// <summary>
        /// Log configuration block of 69 bytes, owned and freed by this object; Prepare refreshes
        /// it from pLogCfgCur when the two are different blocks.
        /// </summary>
        public _CFGLOG* pLogCfg;
        /// <summary>
        /// Configuration snapshot of 426 bytes: four 69-byte channel slots start at offset 8 and
        /// end at 284 (8 + 4 * 69), followed by the scalar settings that SaveSettings reads.
        /// Prepare overwrites it from pCfgCur.
        /// </summary>
        public _CFGOSC* pCfg;
        /// <summary>
        /// Log data block of 57 bytes: info fields from offset 8, the allocated word count at 49
        /// and the address of the word array at 53.
        /// </summary>
        public _DATLOG* pLogDat;
        /// <summary>
        /// Acquisition data block of 268 bytes; from offset 60 it holds four 52-byte channel slots
        /// (60 + 4 * 52 = 268), each beginning with the addresses of the data, min and max buffers
        /// at +0, +4 and +8.
        /// </summary>
        public _DATOSC* pDat;
        /// <summary>
        /// When this object owns its current configuration, this aliases pLogCfg, so it is never
        /// deleted on its own.
        /// </summary>
        public _CFGLOG* pLogCfgCur;
        public bool fMyCfgCur;
        /// <summary>
        /// Either allocated here or borrowed from the caller, as fMyCfgCur records; Display reads
        /// from this block rather than from pCfg.
        /// </summary>
        public _CFGOSC* pCfgCur;
        /// <summary>
        /// Saved by SaveSettings under the .text key; Clone does not copy it.
        /// </summary>
        string szText;

        /// <summary>
        /// Borrows both current-configuration blocks; a null pCfgCur makes the object allocate its
        /// own and ignore pLogCfgCur.
        /// </summary>
        public OOScopeDatCfg(_CFGOSC* pCfgCur, _CFGLOG* pLogCfgCur)
        {
            Init(pCfgCur, pLogCfgCur);
            return;
        }

        /// <summary>
        /// With a null argument, as Clone uses, the object owns its current configuration; with a
        /// non-null one pLogCfgCur stays null, so Prepare skips the log configuration copy.
        /// </summary>
        public OOScopeDatCfg(_CFGOSC* pCfgCur)
        {
            Init(pCfgCur, null);
            return;
        }

        /// <summary>
        /// Each block is zeroed, then stamped with its byte size in the first int and 2 in the
        /// second, so a whole-block memcpy between two instances also carries this header.
        /// </summary>
        void Init(_CFGOSC* pCfgCur, _CFGLOG* pLogCfgCur)
        {
            int i;
            {
                _CFGLOG* pLogCfg = (_CFGLOG*)Module1.@new(69u);
                this.pLogCfg = pLogCfg;
                Module1.memset(this.pLogCfg, 0, 69u);
                *(int*)this.pLogCfg = 69;
                *(int*)((byte*)this.pLogCfg + 4) = 2;
            };
            {
                _DATLOG* pLogDat = (_DATLOG*)Module1.@new(57u);
                this.pLogDat = pLogDat;
                Module1.memset(this.pLogDat, 0, 57u);
                *(int*)this.pLogDat = 57;
                *(int*)((byte*)this.pLogDat + 4) = 2;
            };
            {
                _DATOSC* pDat = (_DATOSC*)Module1.@new(268u);
                this.pDat = pDat;
                Module1.memset(this.pDat, 0, 268u);
                *(int*)this.pDat = 268;
                *(int*)((byte*)this.pDat + 4) = 2;
            };
            // Clear must run after pDat and pLogDat exist, because it does nothing without pDat
            // and skips the log reset without pLogDat; here its main effect is setting each
            // channel's precision to 0.001.
            Clear();
            {
                _CFGOSC* pCfg = (_CFGOSC*)Module1.@new(426u);
                this.pCfg = pCfg;
                Module1.memset(this.pCfg, 0, 426u);
                *(int*)this.pCfg = 426;
                *(int*)((byte*)this.pCfg + 4) = 2;
            };
            // A null pCfgCur makes this object own its current configuration: it allocates pCfgCur
            // itself, and pLogCfgCur points at pLogCfg instead of a separate block. FreeBlocks
            // deletes pCfgCur only in this case, so a block passed in by the caller stays with the caller.
            fMyCfgCur = pCfgCur == null;
            if (fMyCfgCur)
            {
                this.pLogCfgCur = this.pLogCfg;
                {
                    _CFGOSC* pCfgCur1 = (_CFGOSC*)Module1.@new(426u);
                    pCfgCur = pCfgCur1;
                    Module1.memset(pCfgCur1, 0, 426u);
                    *(int*)pCfgCur1 = 426;
                    *(int*)((byte*)pCfgCur1 + 4) = 2;
                };
                this.pCfgCur = pCfgCur;
                // Sets the int at the start of each of the four channel slots, which SaveSettings
                // saves as fenable, to 1 in the owned current configuration; pCfg keeps zeros
                // there until Prepare copies this block into it.
                for (i = 0; i < 4; i = i + 1)
                {
                    *(int*)((byte*)pCfgCur + 8 + i * 69) = 1;
                }
            }
            else
            {
                this.pLogCfgCur = pLogCfgCur;
                this.pCfgCur = pCfgCur;
            };
            return;
        }

        /// <summary>
        /// Config is called with zero counts while every block still exists, before any is deleted;
        /// each pointer is nulled after deletion so the getters return 0 and Clone returns null
        /// afterwards.
        /// </summary>
        void FreeBlocks()
        {
            Config(0, 0, 0, 0);
            if (pDat != null)
            {
                Module1.delete(pDat);
                pDat = null;
            }
            if (pCfg != null)
            {
                Module1.delete(pCfg);
                pCfg = null;
            }
            if (pLogDat != null)
            {
                Module1.delete(pLogDat);
                pLogDat = null;
            }
            if (pLogCfg != null)
            {
                Module1.delete(pLogCfg);
                pLogCfg = null;
            }
            // A borrowed pCfgCur is only dropped, not deleted; pLogCfgCur is not deleted here
            // because it either aliases the already freed pLogCfg or belongs to the caller.
            if (fMyCfgCur && pCfgCur != null)
            {
                Module1.delete(pCfgCur);
                pCfgCur = null;
            }
            pCfgCur = null;
            pLogCfgCur = null;
        }

        /// <summary>
        /// Zeros the values at offsets 36 and 40 and the 16-byte acquisition time at 44, and
        /// restores the per-channel scale values, but leaves the buffer addresses, the counts and
        /// the buffer contents alone; Prepare instead zeros the buffers and sets offset 40 to -1.
        /// </summary>
        public void Clear()
        {
            int i;
            if (pDat == null)
            {
                return;
            }
            *(int*)((byte*)pDat + 36) = 0;
            *(int*)((byte*)pDat + 40) = 0;
            Module1.memset((byte*)pDat + 44, 0, 16u);
            // Offsets 12, 20, 28 and 36 in each slot are the values SaveSettings stores as drange,
            // doffset, dprecision and lgain; loffset at +40 is not reset.
            for (i = 0; i < 4; i = i + 1)
            {
                *(double*)((byte*)pDat + 60 + i * 52 + 28) = 0.001;
                *(double*)((byte*)pDat + 60 + i * 52 + 20) = 0d;
                *(double*)((byte*)pDat + 60 + i * 52 + 12) = 0d;
                *(int*)((byte*)pDat + 60 + i * 52 + 36) = 0;
            }
            if (pLogDat != null)
            {
                // Only the 41 info bytes from offset 8 are zeroed; the allocated count at 49 and
                // the array address at 53 are kept, so the log array stays attached.
                Module1.memset((byte*)pLogDat + 8, 0, 41u);
            }
        }

        /// <summary>
        /// The clone always allocates its own current configuration, even when this object borrows
        /// one. Returns null when pDat, pCfg or pCfgCur is missing, as after Dispose.
        /// </summary>
        public OOScopeDatCfg Clone([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fdata)
        {
            OOScopeDatCfg pAnswer = null;
            int i;
            int cb;
            int ndata;
            if (pDat == null || pCfg == null || pCfgCur == null)
            {
                return null;
            }
            pAnswer = new OOScopeDatCfg(null);
            Module1.memcpy(pAnswer.pCfg, pCfg, 426u);
            Module1.memcpy(pAnswer.pCfgCur, pCfgCur, 426u);
            Module1.memcpy(pAnswer.pDat, pDat, 268u);
            // The whole-block copy also brought over this object's buffer addresses; zeroing them
            // keeps the clone from holding this object's buffers when Config gives it its own.
            for (i = 0; i < 4; i = i + 1)
            {
                *(int*)((byte*)pAnswer.pDat + 60 + i * 52) = 0;
                *(int*)((byte*)pAnswer.pDat + 60 + i * 52 + 4) = 0;
                *(int*)((byte*)pAnswer.pDat + 60 + i * 52 + 8) = 0;
            }
            if (pLogDat != null)
            {
                cb = *(int*)((byte*)pLogDat + 49);
            }
            else
            {
                cb = 0;
            }
            // With fdata false, Config is given a channel count of 0, and the copy loop below runs
            // to whatever channel count the clone has once Config returns.
            ndata = fdata ? NCh : 0;
            pAnswer.Config(ndata, Size, SizeMinMax, cb);
            for (i = 0; i < pAnswer.NCh; i = i + 1)
            {
                // Copy sizes come from this object's Size and SizeMinMax, the values passed to
                // Config: Size 4000 copies 32000 bytes of doubles per channel, and SizeMinMax 200
                // copies 1600 bytes each for min and max.
                Module1.memcpy((void*)*(int*)((byte*)pAnswer.pDat + 60 + i * 52), (void*)*(int*)((byte*)pDat + 60 + i * 52), (uint)(Size * sizeof(double)));
                Module1.memcpy((void*)*(int*)((byte*)pAnswer.pDat + 60 + i * 52 + 4), (void*)*(int*)((byte*)pDat + 60 + i * 52 + 4), (uint)(SizeMinMax * sizeof(double)));
                Module1.memcpy((void*)*(int*)((byte*)pAnswer.pDat + 60 + i * 52 + 8), (void*)*(int*)((byte*)pDat + 60 + i * 52 + 8), (uint)(SizeMinMax * sizeof(double)));
            }
            if (pLogCfg != null)
            {
                Module1.memcpy(pAnswer.pLogCfg, pLogCfg, 69u);
            }
            // Log words are copied only when both sides have an array and the allocated counts
            // match; otherwise the clone's log data is left as Config made it.
            if (pLogDat != null && pAnswer.pLogDat != null && *(int*)((byte*)pAnswer.pLogDat + 53) != 0 && *(int*)((byte*)pLogDat + 53) != 0 && *(int*)((byte*)pLogDat + 49) == *(int*)((byte*)pAnswer.pLogDat + 49))
            {
                Module1.memcpy((byte*)pAnswer.pLogDat + 8, (byte*)pLogDat + 8, 41u);
                Module1.memcpy((void*)*(int*)((byte*)pAnswer.pLogDat + 53), (void*)*(int*)((byte*)pLogDat + 53), (uint)(*(int*)((byte*)pLogDat + 49) * sizeof(int)));
            }
            return pAnswer;
        }

        /// <summary>
        /// Rounds a sample count down to the nearest of 32000, 16000, 8000, 4000, 2000, 1000 or
        /// 500; counts below 500, including zero and negatives, pass through unchanged. For example
        /// 12000 gives 8000, 50000 gives 32000 and 499 gives 499.
        /// </summary>
        public static int get_DisplaySamples(int size)
        {
            int pAnswer;
            if (size >= 32000)
            {
                pAnswer = 32000;
            }
            else
            {
                if (size >= 16000)
                {
                    pAnswer = 16000;
                }
                else
                {
                    if (size >= 8000)
                    {
                        pAnswer = 8000;
                    }
                    else
                    {
                        if (size >= 4000)
                        {
                            pAnswer = 4000;
                        }
                        else
                        {
                            if (size >= 2000)
                            {
                                pAnswer = 2000;
                            }
                            else
                            {
                                if (size >= 1000)
                                {
                                    pAnswer = 1000;
                                }
                                else
                                {
                                    if (size >= 500)
                                    {
                                        pAnswer = 500;
                                    }
                                    else
                                    {
                                        pAnswer = size;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return pAnswer;
        }

        public int LogSize
        {
            get
            {
                if (pLogDat == null)
                {
                    return 0;
                }
                // The int at offset 8 is saved as logdat.info.cdwData and is the first of the info
                // bytes that Clear zeros.
                return *(int*)((byte*)pLogDat + 8);
            }
        }

        public int LogDisplay
        {
            get
            {
                // A LogSize of 3000 gives 2000.
                int NData = get_DisplaySamples(LogSize);
                return NData;
            }
        }

        public int NCh
        {
            get
            {
                if (pDat == null)
                {
                    return 0;
                }
                // Channel count at offset 16; Clone, Prepare and SaveSettings loop to this value
                // over slots of which the data block has room for four.
                return *(int*)((byte*)pDat + 16);
            }
        }

        public int Size
        {
            get
            {
                if (pDat == null)
                {
                    return 0;
                }
                // Doubles per channel data buffer; Prepare zeros this many per channel.
                return *(int*)((byte*)pDat + 8);
            }
        }

        public int SizeMinMax
        {
            get
            {
                if (pDat == null)
                {
                    return 0;
                }
                // Entries in each channel's min and max buffers.
                return *(int*)((byte*)pDat + 12);
            }
        }

        public int Display
        {
            get
            {
                if (pCfgCur == null)
                {
                    return 0;
                }
                // Read from the current configuration, not the pCfg snapshot, so a change to
                // pCfgCur shows here before Prepare copies it.
                return *(int*)((byte*)pCfgCur + 322);
            }
        }

        public int DisplayMinMax
        {
            get
            {
                // Multiplies before the integer division: Display 1000, SizeMinMax 200 and Size
                // 4000 give 200000 / 4000 = 50. A zero Size returns 0 instead of dividing.
                int NDataMinMax = Size == 0 ? 0 : Display * SizeMinMax / Size;
                return NDataMinMax;
            }
        }

        /// <summary>
        /// The snapshot copies are skipped when the current and snapshot pointers are the same
        /// block, as with an owned log configuration; then the data buffers, counters, time and log
        /// word array are reset.
        /// </summary>
        public void Prepare()
        {
            int i;
            if (pCfgCur != null && pCfgCur != pCfg)
            {
                Module1.memcpy(pCfg, pCfgCur, 426u);
            }
            if (pLogCfg != null && pLogCfgCur != null && pLogCfgCur != pLogCfg)
            {
                Module1.memcpy(pLogCfg, pLogCfgCur, 69u);
            }
            if (pDat != null)
            {
                for (i = 0; i < *(int*)((byte*)pDat + 16); i = i + 1)
                {
                    // Channels whose data address is zero are skipped; min and max buffers are not
                    // cleared here.
                    if (*(int*)((byte*)pDat + 60 + i * 52) != 0)
                    {
                        Module1.memset((void*)*(int*)((byte*)pDat + 60 + i * 52), 0, (uint)(*(int*)((byte*)pDat + 8) * sizeof(double)));
                    }
                }
                *(int*)((byte*)pDat + 36) = 0;
                *(int*)((byte*)pDat + 40) = -1;
                Module1.memset((byte*)pDat + 44, 0x00, 16u);
            }
            if (pLogDat != null && pLogCfg != null)
            {
                // Clears cdwDataAlloc four-byte words starting at the address stored at offset 53.
                Module1.memset((void*)*(int*)((byte*)pLogDat + 53), 0x00, (uint)(*(int*)((byte*)pLogDat + 49) * 4));
            }
        }

        /// <summary>
        /// Keys are szCfg plus a suffix, such as szCfg + ".cfg.trigmode"; per-channel keys end with
        /// the channel index, as in ".cfg.vrange.0". pCfg and pDat are read without null checks, so
        /// this needs an undisposed object.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szCfg)
        {
            int i;
            cfg.Set(string.Concat(szCfg, ".text"), Text);
            cfg.Set(string.Concat(szCfg, ".cfg.acqmode"), *(int*)((byte*)pCfg + 294));
            cfg.Set(string.Concat(szCfg, ".cfg.filtertrig"), *(int*)((byte*)pCfg + 342));
            cfg.Set(string.Concat(szCfg, ".cfg.ftrignegative"), *(int*)((byte*)pCfg + 350));
            cfg.Set(string.Concat(szCfg, ".cfg.ftrigpulsemore"), *(int*)((byte*)pCfg + 378));
            cfg.Set(string.Concat(szCfg, ".cfg.hzacqfreq"), *(double*)((byte*)pCfg + 284));
            cfg.Set(string.Concat(szCfg, ".cfg.nacqsamples"), *(int*)((byte*)pCfg + 326));
            cfg.Set(string.Concat(szCfg, ".cfg.ndisplaysamples"), *(int*)((byte*)pCfg + 322));
            cfg.Set(string.Concat(szCfg, ".cfg.ntrigchannel"), *(int*)((byte*)pCfg + 338));
            cfg.Set(string.Concat(szCfg, ".cfg.vTrigHyst"), *(double*)((byte*)pCfg + 386));
            cfg.Set(string.Concat(szCfg, ".cfg.strigholdoff"), *(double*)((byte*)pCfg + 306));
            cfg.Set(string.Concat(szCfg, ".cfg.strigpos"), *(double*)((byte*)pCfg + 298));
            cfg.Set(string.Concat(szCfg, ".cfg.strigpulselength"), *(double*)((byte*)pCfg + 370));
            // Offsets 292 and 293 are single bytes, widened to int before saving.
            cfg.Set(string.Concat(szCfg, ".cfg.trigmode"), (int)*((byte*)pCfg + 292));
            cfg.Set(string.Concat(szCfg, ".cfg.trigsrcacq"), (int)*((byte*)pCfg + 293));
            cfg.Set(string.Concat(szCfg, ".cfg.trigtype"), *(int*)((byte*)pCfg + 346));
            cfg.Set(string.Concat(szCfg, ".cfg.vtriglevel"), *(double*)((byte*)pCfg + 394));
            cfg.Set(string.Concat(szCfg, ".cfg.vtriglevelh"), *(double*)((byte*)pCfg + 362));
            cfg.Set(string.Concat(szCfg, ".cfg.vtriglevell"), *(double*)((byte*)pCfg + 354));
            // The current configuration is saved only when this object owns it; a borrowed one is
            // left to its owner.
            if (fMyCfgCur)
            {
                cfg.Set(string.Concat(szCfg, ".cfgcur.acqmode"), *(int*)((byte*)pCfgCur + 294));
                cfg.Set(string.Concat(szCfg, ".cfgcur.filtertrig"), *(int*)((byte*)pCfgCur + 342));
                cfg.Set(string.Concat(szCfg, ".cfgcur.ftrignegative"), *(int*)((byte*)pCfgCur + 350));
                cfg.Set(string.Concat(szCfg, ".cfgcur.ftrigpulsemore"), *(int*)((byte*)pCfgCur + 378));
                cfg.Set(string.Concat(szCfg, ".cfgcur.hzacqfreq"), *(double*)((byte*)pCfgCur + 284));
                cfg.Set(string.Concat(szCfg, ".cfgcur.nacqsamples"), *(int*)((byte*)pCfgCur + 326));
                cfg.Set(string.Concat(szCfg, ".cfgcur.ndisplaysamples"), *(int*)((byte*)pCfgCur + 322));
                cfg.Set(string.Concat(szCfg, ".cfgcur.ntrigchannel"), *(int*)((byte*)pCfgCur + 338));
                cfg.Set(string.Concat(szCfg, ".cfgcur.vTrigHyst"), *(double*)((byte*)pCfgCur + 386));
                cfg.Set(string.Concat(szCfg, ".cfgcur.strigholdoff"), *(double*)((byte*)pCfgCur + 306));
                cfg.Set(string.Concat(szCfg, ".cfgcur.strigpos"), *(double*)((byte*)pCfgCur + 298));
                cfg.Set(string.Concat(szCfg, ".cfgcur.strigpulselength"), *(double*)((byte*)pCfgCur + 370));
                cfg.Set(string.Concat(szCfg, ".cfgcur.trigmode"), (int)*((byte*)pCfgCur + 292));
                cfg.Set(string.Concat(szCfg, ".cfgcur.trigsrcacq"), (int)*((byte*)pCfgCur + 293));
                cfg.Set(string.Concat(szCfg, ".cfgcur.trigtype"), *(int*)((byte*)pCfgCur + 346));
                cfg.Set(string.Concat(szCfg, ".cfgcur.vtriglevel"), *(double*)((byte*)pCfgCur + 394));
                cfg.Set(string.Concat(szCfg, ".cfgcur.vtriglevelh"), *(double*)((byte*)pCfgCur + 362));
                cfg.Set(string.Concat(szCfg, ".cfgcur.vtriglevell"), *(double*)((byte*)pCfgCur + 354));
            }
            cfg.Set(string.Concat(szCfg, ".nchannel"), *(int*)((byte*)pDat + 16));
            cfg.Set(string.Concat(szCfg, ".cntvalid"), *(int*)((byte*)pDat + 36));
            cfg.Set(string.Concat(szCfg, ".hzacqfreq"), *(double*)((byte*)pDat + 20));
            cfg.Set(string.Concat(szCfg, ".idxwrite"), *(int*)((byte*)pDat + 40));
            // The 16 bytes at offset 44 are saved as one _SYSTEMTIME value.
            cfg.Set(string.Concat(szCfg, ".timeacq"), *(_SYSTEMTIME*)((byte*)pDat + 44));
            cfg.Set(string.Concat(szCfg, ".strigpos"), *(double*)((byte*)pDat + 28));
            cfg.Set(string.Concat(szCfg, ".cddataperchannel"), *(int*)((byte*)pDat + 8));
            cfg.Set(string.Concat(szCfg, ".cbminmaxperchanel"), *(int*)((byte*)pDat + 12));
            for (i = 0; i < NCh; i = i + 1)
            {
                cfg.Set(string.Concat(szCfg, ".cfg.fenable.", i), *(int*)((byte*)pCfg + 8 + i * 69));
                cfg.Set(string.Concat(szCfg, ".cfg.filter.", i), *(int*)((byte*)pCfg + 8 + i * 69 + 4));
                cfg.Set(string.Concat(szCfg, ".cfg.voffset.", i), *(double*)((byte*)pCfg + 8 + i * 69 + 16));
                cfg.Set(string.Concat(szCfg, ".cfg.vrange.", i), *(double*)((byte*)pCfg + 8 + i * 69 + 8));
                if (fMyCfgCur)
                {
                    cfg.Set(string.Concat(szCfg, ".cfgcur.fenable.", i), *(int*)((byte*)pCfgCur + 8 + i * 69));
                    cfg.Set(string.Concat(szCfg, ".cfgcur.filter.", i), *(int*)((byte*)pCfgCur + 8 + i * 69 + 4));
                    cfg.Set(string.Concat(szCfg, ".cfgcur.voffset.", i), *(double*)((byte*)pCfgCur + 8 + i * 69 + 16));
                    cfg.Set(string.Concat(szCfg, ".cfgcur.vrange.", i), *(double*)((byte*)pCfgCur + 8 + i * 69 + 8));
                }
                cfg.Set(string.Concat(szCfg, ".doffset.", i), *(double*)((byte*)pDat + 60 + i * 52 + 20));
                cfg.Set(string.Concat(szCfg, ".drange.", i), *(double*)((byte*)pDat + 60 + i * 52 + 12));
                cfg.Set(string.Concat(szCfg, ".dprecision.", i), *(double*)((byte*)pDat + 60 + i * 52 + 28));
                cfg.Set(string.Concat(szCfg, ".lgain.", i), *(int*)((byte*)pDat + 60 + i * 52 + 36));
                cfg.Set(string.Concat(szCfg, ".loffset.", i), *(int*)((byte*)pDat + 60 + i * 52 + 40));
            }
            if (pLogCfg != null)
            {
                cfg.Set(string.Concat(szCfg, ".logcfg.cSampleAfterTrig"), *(double*)((byte*)pLogCfg + 18));
                cfg.Set(string.Concat(szCfg, ".logcfg.dwDiv"), *(double*)((byte*)pLogCfg + 10));
                cfg.Set(string.Concat(szCfg, ".logcfg.fDoNoise"), (int)*((byte*)pLogCfg + 43));
            }
            // Each array is saved with the count held in the data block: Size doubles for the data
            // buffer, SizeMinMax for max at +8 and min at +4.
            for (i = 0; i < NCh; i = i + 1)
            {
                cfg.SetArray(string.Concat(szCfg, ".rgddata.", i), (double*)*(int*)((byte*)pDat + 60 + i * 52), *(int*)((byte*)pDat + 8));
                cfg.SetArray(string.Concat(szCfg, ".rgdmax.", i), (double*)*(int*)((byte*)pDat + 60 + i * 52 + 8), *(int*)((byte*)pDat + 12));
                cfg.SetArray(string.Concat(szCfg, ".rgdmin.", i), (double*)*(int*)((byte*)pDat + 60 + i * 52 + 4), *(int*)((byte*)pDat + 12));
            }
            if (pLogDat != null)
            {
                cfg.Set(string.Concat(szCfg, ".logdat.cdwDataAlloc"), *(int*)((byte*)pLogDat + 49));
                cfg.Set(string.Concat(szCfg, ".logdat.info.cdwData"), *(int*)((byte*)pLogDat + 8));
                cfg.Set(string.Concat(szCfg, ".logdat.info.cdwDataValid"), *(int*)((byte*)pLogDat + 12));
                cfg.Set(string.Concat(szCfg, ".logdat.info.dwDiv"), *(int*)((byte*)pLogDat + 17));
                cfg.Set(string.Concat(szCfg, ".logdat.info.dwAfter"), *(int*)((byte*)pLogDat + 25));
                cfg.Set(string.Concat(szCfg, ".logdat.info.fNoise"), (int)*((byte*)pLogDat + 16));
                cfg.Set(string.Concat(szCfg, ".logdat.info.hzBase"), *(int*)((byte*)pLogDat + 21));
                // The word array is saved with its allocated count from offset 49, not the valid
                // count at offset 12.
                cfg.SetArray(string.Concat(szCfg, ".logdat.rgdwData"), (uint*)*(int*)((byte*)pLogDat + 53), *(int*)((byte*)pLogDat + 49));
            }
            return;
        }

        public string SzTime
        {
            get
            {
                // A zero first field of the time, the year in a SYSTEMTIME, marks it as unset,
                // which Clear and Prepare both leave behind; the property then returns an empty
                // string.
                if (pDat != null && *(ushort*)((byte*)pDat + 44) != 0)
                {
                    string szAnswer = Utils.SFormatSystemTime(*(_SYSTEMTIME*)((byte*)pDat + 44));
                    return szAnswer;
                }
                else
                {
                    return "";
                }
            }
        }

        public string Text
        {
            get
            {
                string value = szText;
                return value;
            }
            set
            {
                szText = value;
            }
        }
        /// <summary>
        /// Blocks are released only when disposing is true; with false nothing is freed.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                FreeBlocks();
        }
        public void Dispose()
        {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    }
}
#pragma warning restore 809
