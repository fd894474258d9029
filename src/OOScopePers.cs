/*
 * Holds per-channel hit counts for a four-channel scope persistence view, each an 800-by-400 grid,
 * and renders them into color-mapped bitmaps. Clear either wipes the counts at once or only
 * records a pending request, and a wipe sets fDoBmps so that DoBmps redraws. DoBmps scales each
 * count against its channel's DataMax. SaveSettings and LoadSettings move view settings, counters
 * and the raw grids through AppSettings under a key prefix, and raw data is restored only when the
 * stored grid size is 800 by 400.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation {
    public partial class OOScopePers : IDisposable {

        public event SimpleEvent EventAcq;

        /// <summary>
        /// Indexed [column, row]; row 0 is drawn at the bottom of the bitmap.
        /// </summary>
        public uint[][,] Data = new uint[4][,];
        /// <summary>
        /// Per-channel normalization peak; a zero makes DoBmps leave that channel's bitmap blank.
        /// </summary>
        public uint[] DataMax = new uint[4];
        public int cPers;
        /// <summary>
        /// Count of filled columns; DoBmps draws only columns below it.
        /// </summary>
        public int xPers;
        static public int xxPers;
        static public int yPers;
        public bool Enabled;

        public float[] ChRange = new float[4];
        public float[] ChOffset = new float[4];
        public float TimePos;
        public float TimeBase;
        public Bitmap[] Bmps = new Bitmap[4];
        public Bitmap BmpPalette;
        public bool fDoBmps;
        public long tickFirst, tickLast;

        private bool fClear;

        static OOScopePers() {
            yPers = 400;
            xxPers = 800;
        }

        /// <summary>
        /// Copying to a local keeps an unsubscribe between the null check and the call from causing
        /// a null invocation.
        /// </summary>
        protected void raise_EventAcq() {
            SimpleEvent handler = EventAcq;
            if (handler != null) {
                handler();
            }
        }

        public OOScopePers() {
            for (int i = 0; i < Data.Length; i++) {
                Data[i] = new uint[800, 400];
                Bmps[i] = new Bitmap(800, 400);
            }
            cPers = 0;

            // A 169-row palette strip in which d rises from 0 to about 0.662 at the last row
            // (0.666*168/169), so the first HSL2RGB argument falls while the second rises.
            BmpPalette = new Bitmap(4, 169);
            for (int i = 0; i < BmpPalette.Height; i++) {
                float d = (float)(0.666 * i / BmpPalette.Height);
                System.Drawing.Color c = Utils.HSL2RGB(0.999 - d, d, 1, 0.5);
                BmpPalette.SetPixel(0, i, c);
                BmpPalette.SetPixel(1, i, c);
                BmpPalette.SetPixel(2, i, c);
                BmpPalette.SetPixel(3, i, c);
            }
        }
        /// <summary>
        /// The immediate wipe happens only when fnow is set and the instance is Enabled; otherwise
        /// the request is only recorded in fClear and the counts stay.
        /// </summary>
        public void Clear(bool fnow) {
            if (fnow && Enabled) {
                fClear = false;
                cPers = 0;
                for (int i = 0; i < Data.Length; i++) {
                    Array.Clear(Data[i], 0, Data[i].Length);
                    DataMax[i] = 0;

                }
                // Both ticks are set to now, so the recorded span restarts at zero.
                tickFirst = tickLast = DateTime.Now.Ticks;
                fDoBmps = true;
            } else {
                fClear = true;
            }
        }
        public void DoBmps() {
            float d;
            int x, y;
            // The flag is cleared first, so one call renders once per request.
            if (!fDoBmps) return;
            fDoBmps = false;
            for (int c = 0; c < Bmps.Length; c++) {
                Graphics gr = Graphics.FromImage(Bmps[c]);
                System.Drawing.Color cb = Color.Transparent;
                gr.Clear(cb);
                // The bitmap is cleared to transparent before this check, so a channel with no
                // peak shows as empty.
                if (DataMax[c] == 0) continue;

                for (x = 0; x < xPers; x++) {
                    for (y = 0; y < 400; y++) {
                        d = Data[c][x, y];
                        if (d > 0) {
                            // Example: a count of 50 with DataMax 200 gives 0.25, scaled to
                            // 0.1665, so HSL2RGB receives 0.4995 and 0.4995; counts above the peak
                            // clamp to 1.
                            d = (float)(d / (float)DataMax[c]);
                            if (d > 1) d = 1;
                            d = (float)(d * 0.666);
                            Color col = Utils.HSL2RGB(0.333 + d, 0.666 - d, 1, 0.5);
                            // Flips the vertical axis: y=0 lands on pixel row 399.
                            Bmps[c].SetPixel(x, 400 - y - 1, col);
                        }
                    }
                }
            }
        }

        public void SaveSettings(AppSettings cfg, string szKey) {
            // With SaveData at zero nothing is written, not even the view settings.
            if (cfg.SaveData == 0) return;
            for (int ch = 0; ch < ChOffset.Length; ch++) {
                cfg.Set(szKey + ".persistence.offset" + ch, (double)ChOffset[ch]);
                cfg.Set(szKey + ".persistence.range" + ch, (double)ChRange[ch]);
                cfg.Set(szKey + ".persistence.datamax" + ch, (long)DataMax[ch]);
            }

            cfg.Set(szKey + ".persistence.timepos", (double)TimePos);
            cfg.Set(szKey + ".persistence.timebase", (double)TimeBase);

            // A disabled instance stores count 0, so a later load skips the raw grids.
            cfg.Set(szKey + ".persistence.count", Enabled ? cPers : 0);
            cfg.Set(szKey + ".persistence.nx", 800);
            cfg.Set(szKey + ".persistence.cx", xPers);
            cfg.Set(szKey + ".persistence.cy", 400);
            cfg.Set(szKey + ".persistence.tickfirst", tickFirst);
            cfg.Set(szKey + ".persistence.ticklast", tickLast);

            // Null is passed when there are no accumulated grids to store.
            uint[][,] datap = (Enabled && cPers > 0) ? Data : null;
            cfg.SetBinPers(szKey + ".persistence.data", datap);
        }

        public void LoadSettings(AppSettings cfg, string szKey) {
            for (int ch = 0; ch < ChOffset.Length; ch++) {
                ChOffset[ch] = (float)cfg.Get(szKey + ".persistence.offset" + ch, 0.0);
                ChRange[ch] = (float)cfg.Get(szKey + ".persistence.range" + ch, 1.0);
                DataMax[ch] = (UInt32)cfg.Get(szKey + ".persistence.datamax" + ch, 0L);
            }
            TimePos = (float)cfg.Get(szKey + ".persistence.timepos", 0.0);
            TimeBase = (float)cfg.Get(szKey + ".persistence.timebase", 1.0);

            cPers = 0;
            // If the stored size differs, cPers stays 0 and xPers keeps its old value, so no grid
            // data is read.
            if (cfg.Get(szKey + ".persistence.nx", 0) == 800 && 400 == cfg.Get(szKey + ".persistence.cy", 0)) {
                cPers = cfg.Get(szKey + ".persistence.count", 0);
                xPers = cfg.Get(szKey + ".persistence.cx", 0);

                tickFirst = cfg.Get(szKey + ".persistence.tickfirst", 0L);
                tickLast = cfg.Get(szKey + ".persistence.ticklast", 0L);
            }

            if (cPers != 0 && xPers != 0) {
                cfg.GetBinPers(szKey + ".persistence.data", Data);
                fDoBmps = true;
            }
            // Leaves a clear request pending after every load.
            fClear = true;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                ReleaseManaged();
            }
        }
        /// <summary>
        /// Managed resources are released through the virtual overload, and finalization is then
        /// suppressed.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
