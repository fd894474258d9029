using System;

namespace Instrumentation
{
    public partial class OOScopeFftConfig
    {
        /// <summary>
        /// Bit-reversed index of every point of the Size2-point transform, the order the in-place
        /// radix-2 transform takes its input in.
        /// </summary>
        private void InitRevTable()
        {
            int n = iSize;
            int bits = 0;
            if (n < 2)
            {
                RevTable = new int[0];
                return;
            }
            while ((1 << bits) < n) bits++;
            RevTable = new int[n];
            for (int i = 0; i < n; i++)
            {
                int r = 0;
                for (int b = 0; b < bits; b++)
                {
                    if ((i & (1 << b)) != 0) r |= 1 << (bits - 1 - b);
                }
                RevTable[i] = r;
            }
        }

        /// <summary>
        /// The twiddle factors cos and sin of 2*pi*k/Size2 for the first half turn, and in
        /// EquTable the weights of the selected window over the Size2 input points: Rectangular,
        /// Triangular, Hamming, Hann, Cosine, Blackman-Harris or Flat Top, in the order of the
        /// Window presets.
        /// </summary>
        private void InitCosSinTable()
        {
            int n = iSize;
            if (n < 2)
            {
                CosTable = new double[0];
                SinTable = new double[0];
                EquTable = new double[0];
                return;
            }
            CosTable = new double[n / 2];
            SinTable = new double[n / 2];
            for (int k = 0; k < n / 2; k++)
            {
                CosTable[k] = Math.Cos(2 * Math.PI * k / n);
                SinTable[k] = Math.Sin(2 * Math.PI * k / n);
            }
            EquTable = WindowTable(Window.Index, n);
        }

        /// <summary>
        /// The n weights of window iWindow (the TFftWindow values, in the order of the Window
        /// presets), symmetric over the n points.
        /// </summary>
        public static double[] WindowTable(int iWindow, int n)
        {
            double[] rg = new double[n];
            for (int k = 0; k < n; k++)
            {
                double x = 2 * Math.PI * k / (n - 1);
                double w;
                switch (iWindow)
                {
                    case 0: w = 1; break;
                    case 1: w = 1 - Math.Abs(2.0 * k / (n - 1) - 1); break;
                    case 2: w = 0.54 - 0.46 * Math.Cos(x); break;
                    case 3: w = 0.5 - 0.5 * Math.Cos(x); break;
                    case 4: w = Math.Sin(Math.PI * k / (n - 1)); break;
                    case 5: w = 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x); break;
                    case 6: w = 0.21557895 - 0.41663158 * Math.Cos(x) + 0.277263158 * Math.Cos(2 * x) - 0.083578947 * Math.Cos(3 * x) + 0.006947368 * Math.Cos(4 * x); break;
                    default: w = 1; break;
                }
                rg[k] = w;
            }
            return rg;
        }

        private void DisposeLock()
        {
            if (Window != null)
            {
                Window.Event -= Update;
                Window.Dispose();
                Window = null;
            }
            if (Filter != null)
            {
                Filter.Event -= Update;
                Filter.Dispose();
                Filter = null;
            }
            EventUpdate = null;
            RevTable = null;
            SinTable = null;
            CosTable = null;
            EquTable = null;
        }
    }
}
