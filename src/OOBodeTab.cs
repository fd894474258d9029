/*
 * Holds the results of a frequency sweep for several channels: magnitude, phase, R and X per step,
 * plus one ImpIdx/ImpMag pair per channel. Two frequency ranges are kept:
 * BodeFreqStart/BodeFreqStop describe the stored sweep, and FreqStart/FreqStop describe the
 * plotted axis. I2X and X2I translate between sweep step and screen column through logarithmic
 * frequency. MagAtX and PhaseAtX build on X2I to interpolate a value at any column. SaveSettings
 * and LoadSettings round-trip the whole table through AppSettings under one key prefix.
 */
using System;
using System.Collections.Generic;

namespace Instrumentation
{
    public partial class OOBodeTab : IDisposable
    {
        /// <summary>
        /// Frequency span of the plotted axis, read through .Value by I2X and X2I as the
        /// screen-side range.
        /// </summary>
        public OOValue FreqStart;
        public OOValue FreqStop;

        /// <summary>
        /// Frequency span of the stored sweep; it may run in either direction, because the mapping
        /// code always takes Math.Min and Math.Max of the pair.
        /// </summary>
        public double BodeFreqStart, BodeFreqStop;
        /// <summary>
        /// NSteps is the length of each per-channel array; CSteps is how many of those steps hold
        /// data, and interpolation past it returns NaN.
        /// </summary>
        public Int32 NSteps, CSteps;
        /// <summary>
        /// Each array is indexed [channel][step].
        /// </summary>
        public double[][] BodeMag, BodePhase, BodeR, BodeX;
        public Int32[] ImpIdx;
        public double[] ImpMag;

        public OOBodeTab(OOValue FreqStart, OOValue FreqStop)
        {
            this.FreqStart = FreqStart;
            this.FreqStop = FreqStop;
        }

        public void Clear()
        {
            // Resets the step count and fills every data cell with NaN while keeping the arrays
            // allocated, so the table can be refilled without reallocation.
            CSteps = 0;
            if (BodeMag != null)
            for (int c = 0; c < BodeMag.Length; c++)
            {
                if (BodeMag[c] != null)
                for (int i = 0; i < BodeMag[c].Length; i++)
                {
                    BodeMag[c][i] = Double.NaN;
                }
            }
            if (BodePhase != null)
            for (int c = 0; c < BodePhase.Length; c++)
            {
                if (BodePhase[c] != null)
                for (int i = 0; i < BodePhase[c].Length; i++)
                {
                    BodePhase[c][i] = Double.NaN;
                }
            }
            if (BodeR != null)
            for (int c = 0; c < BodeR.Length; c++)
            {
                if (BodeR[c] != null)
                for (int i = 0; i < BodeR[c].Length; i++)
                {
                    BodeR[c][i] = Double.NaN;
                }
                if (BodeX[c] != null)
                for (int i = 0; i < BodeX[c].Length; i++)
                {
                    BodeX[c][i] = Double.NaN;
                }
                // Assumes BodeX, ImpIdx and ImpMag have at least as many entries as BodeR, since
                // this loop uses BodeR's length for all of them.
                ImpIdx[c] = -1;
                ImpMag[c] = Double.NaN;
            }
        }

        public OOBodeTab Clone()
        {
            // Requires BodeMag to be non-null; its length sets the channel count of the copy.
            OOBodeTab Copy = new OOBodeTab(FreqStart, FreqStop);
            Copy.BodeFreqStart = this.BodeFreqStart;
            Copy.BodeFreqStop = this.BodeFreqStop;
            // Prepare must allocate the copy's arrays before the CopyTo calls below, which write
            // into existing arrays of matching size.
            Copy.Prepare(BodeMag.Length, NSteps);
            Copy.CSteps = this.CSteps;
            Copy.NSteps = this.NSteps;
            for(int c = 0; c < BodeMag.Length; c++)
            {
                this.BodeMag[c].CopyTo(Copy.BodeMag[c], 0);
                BodePhase[c].CopyTo(Copy.BodePhase[c], 0);
                BodeR[c].CopyTo(Copy.BodeR[c], 0);
                BodeX[c].CopyTo(Copy.BodeX[c], 0);
            }
            ImpIdx.CopyTo(Copy.ImpIdx, 0);
            ImpMag.CopyTo(Copy.ImpMag, 0);
           
            return Copy;
        }

        public double X2Hz(double x, double w, double s, double e)
        {
            // Logarithmic map from column x in [0, w-1] to a frequency in [s, e]; e.g. s=10,
            // e=1000, w=101, x=50 gives 1000*10^((0.5-1)*2) = 100 Hz, with x=0 giving s and x=w-1
            // giving e.
            double hz = e * Math.Pow(10, 1.0 * (1.0 * x / (w - 1) - 1) * Math.Log10(e / s));
            return hz;
        }

        public double Hz2X(double hz, double w, double s, double e)
        {
            // Inverse of X2Hz: with the same s=10, e=1000, w=101, hz=100 gives 100*(1 + (-1)/2) =
            // 50.
            double x = ((w - 1) * (1 + Math.Log10(hz / e) / Math.Log10(e / s)));
            return x;
        }

        public double I2X(double i, double w)
        {
            double x;
            // When the sweep and the axis collapse to one single frequency, log10(e/s) would be
            // zero, so steps are spread linearly across the width instead.
            if(BodeFreqStart == BodeFreqStop && BodeFreqStart == FreqStart.Value && FreqStart.Value == FreqStop.Value)
            {
                x = 1.0 * i * w / (NSteps - 1);
            }
            else
            {
                // Step i is converted to a frequency on the sweep scale, then placed on the screen
                // scale, so the two ranges need not match.
                x = Hz2X(X2Hz(i, NSteps, Math.Min(BodeFreqStart, BodeFreqStop), Math.Max(BodeFreqStart, BodeFreqStop)), w, Math.Min(FreqStart.Value, FreqStop.Value), Math.Max(FreqStart.Value, FreqStop.Value));
            }
            return x;
        }

        public double X2I(double x, double w)
        {
            double i;
            if (BodeFreqStart == BodeFreqStop && BodeFreqStart == FreqStart.Value && FreqStart.Value == FreqStop.Value)
            {
                i = 1.0 * NSteps * x / (w - 1);
            }
            else
            {
                // Reverse path of I2X: column to frequency on the axis scale, then to a fractional
                // step on the sweep scale.
                i = Hz2X(X2Hz(x, w, Math.Min(FreqStart.Value, FreqStop.Value), Math.Max(FreqStart.Value, FreqStop.Value)), NSteps, Math.Min(BodeFreqStart, BodeFreqStop), Math.Max(BodeFreqStart, BodeFreqStop));
            }
            return i;
        }

        public double MagAtX(int c, double x, double w)
        {
            // n is a fractional step; e.g. n=3.25 interpolates 25% of the way from step 3 to step
            // 4.
            double n = X2I(x, w);
            int i = (int)n;
            int i1 = (int)(n + 1);
            // Returns NaN when the position lies outside the measured data (beyond CSteps or
            // NSteps) or the channel does not exist, so unmeasured regions are not drawn.
            if (double.IsNaN(n) || n < 0 || i1 >= NSteps || i1 >= CSteps || c >= BodeMag.Length)
            {
                return double.NaN;
            }
            i1 = i1 < 0 ? 0 : i1;
            i1 = i1 > NSteps - 1 ? NSteps - 1 : i1;

            double mag = BodeMag[c][i] + (BodeMag[c][i1] - BodeMag[c][i]) * (n - i);
            return mag;
        }
        
        public double PhaseAtX(int c, double x, double w)
        {
            double n = X2I(x, w);
            int i = (int)n;
            int i1 = (int)(n + 1);
            // Same bounds and interpolation as MagAtX, applied to the phase arrays.
            if (double.IsNaN(n) || n < 0 || i1 >= NSteps || i1 >= CSteps || c >= BodePhase.Length)
            {
                return double.NaN;
            }
            i1 = i1 < 0 ? 0 : i1;
            i1 = i1 > NSteps - 1 ? NSteps - 1 : i1;

            double phase = BodePhase[c][i] + (BodePhase[c][i1] - BodePhase[c][i]) * (n - i);
            return phase;
        }

        public void SaveSettings(string szKey, AppSettings cfg)
        {
            cfg.Set(szKey + ".BodeFreqStart", BodeFreqStart);
            cfg.Set(szKey + ".BodeFreqStop", BodeFreqStop);
            cfg.Set(szKey + ".NSteps", NSteps);
            cfg.Set(szKey + ".CSteps", CSteps);

            // Writes 0 channels when no arrays exist; LoadSettings uses this count to size the
            // arrays.
            cfg.Set(szKey + ".channels", BodeMag == null ? 0 : BodeMag.Length);

            for (int c = 0; BodeMag != null && c < BodeMag.Length; c++)
            {
                cfg.SetBin(szKey+".channel"+c + ".BodeMag", BodeMag[c]);
                cfg.SetBin(szKey+".channel"+c + ".BodePhase", BodePhase[c]);
                cfg.SetBin(szKey+".channel"+c + ".BodeR", BodeR[c]);
                cfg.SetBin(szKey+".channel"+c + ".BodeX", BodeX[c]);
            }
            // ImpIdx and ImpMag are stored once, under a key without a channel number.
            cfg.SetBin(szKey + ".channel.ImpIdx", ImpIdx);
            cfg.SetBin(szKey + ".channel.ImpMag", ImpMag);
        }

        public void LoadSettings(string szKey, AppSettings cfg)
        {
            BodeFreqStart = cfg.Get(szKey + ".BodeFreqStart", 0.0);
            BodeFreqStop = cfg.Get(szKey + ".BodeFreqStop", 0.0);
            NSteps = cfg.Get(szKey + ".NSteps", 0);
            Int32 nChannels = cfg.Get(szKey + ".channels", 0);
            // Arrays are allocated before the reads below because GetBin fills the arrays it is
            // given.
            Prepare(nChannels, NSteps);

            for (int c = 0; BodeMag != null && c < BodeMag.Length; c++)
            {
                cfg.GetBin(szKey+".channel"+c + ".BodeMag", BodeMag[c]);
                cfg.GetBin(szKey+".channel"+c + ".BodePhase", BodePhase[c]);
                cfg.GetBin(szKey+".channel"+c + ".BodeR", BodeR[c]);
                cfg.GetBin(szKey+".channel"+c + ".BodeX", BodeX[c]);
            }
            cfg.GetBin(szKey + ".channel.ImpIdx", ImpIdx);
            cfg.GetBin(szKey + ".channel.ImpMag", ImpMag);
            CSteps = cfg.Get(szKey + ".CSteps", 0);
        }

        protected virtual void Dispose(Boolean fDisposing)
        {
            // Managed cleanup lives in DisposeManaged, which runs only on an explicit Dispose.
            if(fDisposing)
            {
                DisposeManaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }        
    }

}
