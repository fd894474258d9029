using System;
using System.Drawing;

namespace Instrumentation {
    public partial class OOScopePers {

        /// <summary>
        /// Counts one finished capture into the grids: each real channel (up to four) that is
        /// enabled gets one count per sample, in the column of its display position (xPers columns
        /// across the screen, at most 800) and the row of its level on the view's vertical scale
        /// (400 rows, row 0 at the bottom). A pending clear, or a first capture, restarts the
        /// counts and records the ranges, offsets and time base they are drawn against. Nothing
        /// is counted while persistence is off.
        /// </summary>
        public unsafe void Add(OOScopeDatCfg pDatCfg, OOScopeView pView) {
            if (!Enabled || pDatCfg == null || pView == null || pDatCfg.pDat == null) return;
            OOScopeChannels pChannels = pView.pChannels;
            int cValid = *(int*)((byte*)pDatCfg.pDat + 36);
            int cDisplay = pDatCfg.Display;
            if (cValid <= 0 || cDisplay <= 0) return;
            if (cValid > cDisplay) cValid = cDisplay;

            if (fClear || cPers == 0) {
                Clear(true);
                for (int ch = 0; ch < ChRange.Length; ch++) {
                    OOScopeChannel pChannel = pChannels.RealChannels[ch];
                    if (pChannel == null) continue;
                    ChRange[ch] = (float)pChannel.Range.Value;
                    ChOffset[ch] = (float)pChannel.Offset.VValue;
                }
                TimeBase = (float)pChannels.ChannelTime.Range.Value;
                TimePos = (float)pChannels.ChannelTime.Offset.VValue;
                xPers = Math.Min(cDisplay, xxPers);
            }

            for (int ch = 0; ch < Data.Length && ch < pDatCfg.NCh; ch++) {
                OOScopeChannel pChannel = pChannels.RealChannels[ch];
                if (pChannel == null || !pChannel.Enabled || ChRange[ch] == 0) continue;
                double* rg = (double*)*(int*)((byte*)pDatCfg.pDat + 60 + ch * 52);
                if (rg == null) continue;
                uint[,] grid = Data[ch];
                for (int i = 0; i < cValid; i++) {
                    int x = (int)((long)i * xPers / cDisplay);
                    int y = (int)Math.Floor((0.5 + (rg[i] + ChOffset[ch]) / ChRange[ch]) * yPers);
                    if (x < 0 || x >= xPers || y < 0 || y >= yPers) continue;
                    uint c = ++grid[x, y];
                    if (c > DataMax[ch]) DataMax[ch] = c;
                }
            }
            cPers++;
            tickLast = DateTime.Now.Ticks;
            fDoBmps = true;
            raise_EventAcq();
        }

        /// <summary>
        /// The bitmaps are the only managed resources that need an explicit release.
        /// </summary>
        private void ReleaseManaged() {
            for (int i = 0; i < Bmps.Length; i++) {
                if (Bmps[i] != null) {
                    Bmps[i].Dispose();
                    Bmps[i] = null;
                }
            }
            if (BmpPalette != null) {
                BmpPalette.Dispose();
                BmpPalette = null;
            }
            EventAcq = null;
        }
    }
}
