using System;

namespace Instrumentation
{
    public partial class OOScopeDatCfgBuffers
    {
        /// <summary>
        /// Sets the number of capture buffers (at least 1). Every buffer shares pCfg and pLogCfg as
        /// its current configuration and gets the present buffer sizes. Existing buffers are kept
        /// in their logical order up to the new count; the captures are cleared, because the "n of
        /// Count" presets no longer match.
        /// </summary>
        public unsafe void Resize(int count)
        {
            int i, n;
            OOScopeDatCfg[] rg;
            if (count < 1)
                count = 1;
            if (count == this.Count)
                return;

            if (this.pChannels != null)
                this.pChannels.SetDatCfg(null);
            rg = new OOScopeDatCfg[count];
            n = Math.Min(count, this.Count);
            for (i = 0; i < n; i++)
                rg[i] = this.get_Item(i);
            for (i = n; i < this.Count; i++)
                this.get_Item(i).Dispose();
            for (i = n; i < count; i++)
            {
                rg[i] = new OOScopeDatCfg(pCfg, pLogCfg);
                rg[i].Config(this.nch, this.size, this.sizeminmax, this.sizelog);
            }
            this.rgDatCfg = rg;
            this.iFirst = 0;
            PresetClear();
            this.Min = 0;
            this.Max = -1;
            if (this.pChannels != null)
                this.pChannels.SetDatCfg(this.Selected);
        }

        /// <summary>
        /// Frees every capture buffer and the two configuration blocks.
        /// </summary>
        private unsafe void Cleanup()
        {
            if (this.rgDatCfg != null)
            {
                for (int i = 0; i < this.rgDatCfg.Length; i++)
                {
                    if (this.rgDatCfg[i] != null)
                        this.rgDatCfg[i].Dispose();
                }
                this.rgDatCfg = null;
            }
            if (pCfg != null)
            {
                Module1.delete(pCfg);
                pCfg = null;
            }
            if (pLogCfg != null)
            {
                Module1.delete(pLogCfg);
                pLogCfg = null;
            }
            this.pChannels = null;
        }
    }
}
