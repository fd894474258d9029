using System;

namespace Instrumentation
{
    public partial class OOAnaChannel
    {
        /// <summary>
        /// Points the channel at a capture: the sample words and counts come from the log data
        /// block (with noise on, the noise words follow the cdwData sample words), and the decoded
        /// words and their masks get buffers of the block's allocated size. A null block leaves
        /// the channel without data. The interpreter then runs on the new samples.
        /// </summary>
        public unsafe void SetData(_DATLOG* pdat)
        {
            this.pdat = pdat;
            if (pdat == null || pdat->rgdwData == null)
            {
                cdwData = 0;
                cdwDataValid = 0;
                rgdwVal = null;
                rgdwNoise = null;
                DoInt();
                raise_EventView();
                return;
            }
            cdwData = pdat->cdwData;
            cdwDataValid = pdat->cdwDataValid;
            dwDiv = pdat->dwDiv;
            dwAfter = pdat->dwAfter;
            rgdwVal = pdat->rgdwData;
            rgdwNoise = ((pdat->fNoise & 1) != 0) ? rgdwVal + cdwData : null;
            int cAlloc = Math.Max(pdat->cdwDataAlloc, cdwData);
            if (rgdwData == null || cdwDataAlloc < cAlloc)
            {
                FreeData();
                cdwDataAlloc = cAlloc;
                if (cAlloc > 0)
                {
                    rgdwData = (uint*)Module1.@new((uint)(cAlloc * 4));
                    rgdwMask = (uint*)Module1.@new((uint)(cAlloc * 4));
                }
            }
            DoInt();
            raise_EventView();
        }

        unsafe void FreeData()
        {
            if (rgdwData != null) { Module1.delete(rgdwData); rgdwData = null; }
            if (rgdwMask != null) { Module1.delete(rgdwMask); rgdwMask = null; }
            cdwDataAlloc = 0;
        }

        /// <summary>
        /// Sets the number of data lines of the parallel interpreter; the data pins come before
        /// the clock and enable pins, which stay the last two entries.
        /// </summary>
        public void ParallelCount(int n)
        {
            if (n < 0) n = 0;
            while (Parallel.Count - 2 > n)
            {
                OODigPin p = Parallel[Parallel.Count - 3];
                Parallel.RemoveAt(Parallel.Count - 3);
                p.EventView -= pEventView;
                p.EventConfig -= pEventConfig;
                p.Dispose();
            }
            while (Parallel.Count - 2 < n)
            {
                OODigPin p = new OODigPin();
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.EventView += pEventView;
                p.EventConfig += pEventConfig;
                Parallel.Insert(Parallel.Count - 2, p);
            }
            DoPinNames();
        }

        /// <summary>
        /// Removes and frees every bus pin.
        /// </summary>
        public void BussClear()
        {
            while (Buss.Count != 0)
            {
                OODigPin p = Buss[0];
                Buss.RemoveAt(0);
                p.EventView -= pEventView;
                p.EventConfig -= pEventConfig;
                p.Dispose();
            }
        }

        /// <summary>
        /// Unhooks and frees the pins of every interpreter, its values and the decode buffers;
        /// the sample words belong to the capture.
        /// </summary>
        unsafe void DestroyChannel()
        {
            OODigPins[] rgPins = new OODigPins[] { Buss, Parallel, Spi, I2C, Uart };
            for (int k = 0; k < rgPins.Length; k++)
            {
                if (rgPins[k] == null) continue;
                for (int i = 0; i < rgPins[k].Count; i++)
                {
                    rgPins[k][i].EventView -= pEventView;
                    rgPins[k][i].EventConfig -= pEventConfig;
                    rgPins[k][i].Dispose();
                }
                rgPins[k].Dispose();
            }
            Pins = null;
            Buss = Parallel = Spi = I2C = Uart = null;
            if (TriggerValue != null) { TriggerValue.Dispose(); TriggerValue = null; }
            if (UartRate != null) { UartRate.Dispose(); UartRate = null; }
            FreeData();
            pdat = null;
            rgdwVal = null;
            rgdwNoise = null;
        }
    }
}
