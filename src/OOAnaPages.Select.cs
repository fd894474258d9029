using System;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOAnaBuffers
    {
        /// <summary>
        /// A capture picked from the history is read back from the temporary settings into the
        /// live block and shown. The block keeps its own sample block and size; before the first
        /// capture (settings just loaded) it gets one of the size the capture had. NextDone and
        /// the loading of settings show theirs themselves (fUpdate).
        /// </summary>
        protected override unsafe void Update()
        {
            if (fUpdate || pdat == null || Index < 0 || Index > Max)
                return;
            string szKey = "ana" + InstIdx + ".buffer" + ((iFirst + Index) % Count);
            byte[] rgb = new byte[sizeof(_DATLOG)];
            if (!cfgTemp.GetBin(szKey, rgb))
                return;
            int cAlloc = pdat->cdwDataAlloc;
            uint* rgdw = pdat->rgdwData;
            Marshal.Copy(rgb, 0, (IntPtr)pdat, sizeof(_DATLOG));
            if (rgdw == null)
            {
                cAlloc = pdat->cdwDataAlloc;
                rgdw = (cAlloc > 0) ? (uint*)Module1.@new((long)cAlloc * 4) : null;
            }
            pdat->cdwDataAlloc = cAlloc;
            pdat->rgdwData = rgdw;
            if (rgdw == null)
                return;
            int c = Math.Min(pdat->countSamples * (((pdat->flagTrg & 1) != 0) ? 2 : 1), cAlloc);
            int[] rg = new int[Math.Max(0, c)];
            cfgTemp.GetBin(szKey + ".data", rg);
            Marshal.Copy(rg, 0, (IntPtr)rgdw, rg.Length);
            channels.SetData(pdat);
        }
    }

    public partial class OOAnaPages
    {
        /// <summary>
        /// Page 0 shows the live buffer with the time it was captured with; a kept page is read
        /// back from the temporary settings with its own time base and position.
        /// </summary>
        protected override unsafe void Update()
        {
            if (Buffers == null || Index < 0 || Index > Max)
                return;
            fmychange = true;
            try
            {
                if (Index == 0)
                {
                    // Settings kept without their captures leave the time as it was loaded.
                    if (Buffers.Max >= 0)
                    {
                        channels.TimeBase.Value = Buffers.TimeBase;
                        channels.TimePosition.VValue = Buffers.TimePosition;
                    }
                    channels.SetData(Buffers.pdat);
                    return;
                }
                string szR = "ana" + Buffers.InstIdx + ".page" + rgID[Index];
                byte[] rgb = new byte[sizeof(_DATLOG)];
                if (!Buffers.cfgTemp.GetBin(szR, rgb))
                    return;
                Module1.delete(pdat->data);
                Marshal.Copy(rgb, 0, (IntPtr)pdat, sizeof(_DATLOG));
                int cb = pdat->npoints * 4 * ((pdat->fmask & 1) != 0 ? 2 : 1);
                pdat->data = (cb > 0) ? (byte*)Module1.@new((long)cb) : null;
                byte[] rgData = new byte[Math.Max(0, cb)];
                Buffers.cfgTemp.GetBin(szR + ".data", rgData);
                if (cb > 0)
                    Marshal.Copy(rgData, 0, (IntPtr)pdat->data, cb);
                channels.TimeBase.Value = Buffers.cfgTemp.Get(szR + ".time.base", channels.TimeBase.Value);
                channels.TimePosition.VValue = Buffers.cfgTemp.Get(szR + ".time.position", channels.TimePosition.VValue);
                channels.SetData(pdat);
            }
            finally
            {
                fmychange = false;
            }
        }
    }
}
