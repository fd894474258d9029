/*
 * Holds a waveform of iSize double samples in memory from Module1, together with a 32 by 32 icon
 * drawn from it and an event that announces updates. Resizing and Clone resample by picking the
 * source sample at the rounded-down index, and DoNorm and DoChop rewrite samples in place. DoImage
 * redraws the icon from the current data. Dispose drops the samples, the icon and all subscribers
 * through FreeData, after which Data is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOAwgBuffer : IDisposable
    {
        private SimpleEvent eventHandler;
        public string RawName;
        public int Index = -1;
        public unsafe double* Data;
        public Bitmap Ico = new Bitmap(32, 32);

        public event SimpleEvent Event
        {
            // Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
            // delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                eventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                eventHandler -= value;
            }
        }

        protected void raise_Event()
        {
            SimpleEvent ev = null;

            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the check and the call cannot leave a null to invoke.
            ev = eventHandler;
            if (null != ev) ev();
        }

        public unsafe OOAwgBuffer(int s)
        {
            iSize = s;
            // Math.Max asks for room for one sample when s is zero or negative, while iSize keeps
            // s as given.
            Data = (double*)Module1.@new((uint)(Math.Max(s, 1) * sizeof(double)));
        }

        public void DoUpdate()
        {
            raise_Event();
        }

        public string Name
        {
            get
            {
                // RawName "Sine" with Index 3 gives "Sine: 3"; Index starts at -1.
                string s = RawName + ": " + Index;
                return s;
            }
        }
        protected int iSize;
        public int Size
        {
            get {
                int s = iSize;
                return s;
            }
            // A new size resamples the data the same way Clone does, so the shape is kept.
            set {
                unsafe
                {
                    if (value == iSize || value <= 0)
                        return;
                    OOAwgBuffer c = Clone(value);
                    Module1.delete(Data);
                    Data = c.Data;
                    // Nulling c.Data before c.Dispose keeps FreeData from deleting the block this
                    // buffer now owns, while c's icon is still freed.
                    c.Data = null;
                    c.Dispose();
                    iSize = value;
                    DoImage();
                }
            }
        }

        /// <summary>
        /// Clips every sample to the -1..1 range the output accepts.
        /// </summary>
        public unsafe void DoChop()
        {
            for (int i = 0; i < iSize; i++)
            {
                if (Data[i] > 1.0)
                    Data[i] = 1.0;
                else if (Data[i] < -1.0)
                    Data[i] = -1.0;
                else if (double.IsNaN(Data[i]))
                    Data[i] = 0.0;
            }
        }

        /// <summary>
        /// Stretches the samples to fill -1..1: min 2 and max 6 give offset -4 and amplitude 2.
        /// A flat buffer is only centred.
        /// </summary>
        public unsafe void DoNorm()
        {
            double dMin = double.MaxValue, dMax = double.MinValue;
            for (int i = 0; i < iSize; i++)
            {
                if (Data[i] < dMin)
                    dMin = Data[i];
                if (Data[i] > dMax)
                    dMax = Data[i];
            }
            // With no samples the scan leaves dMin at MaxValue and dMax at MinValue, so returning
            // here keeps those values out of the maths.
            if (iSize == 0)
                return;
            double dOffset = -(dMin + dMax) / 2.0;
            double dAmplitude = (dMax - dMin) / 2.0;
            // A flat buffer has dMin equal to dMax, so the divisor becomes 1 and the offset alone
            // applies: all samples at 5 become 0.
            if (dAmplitude == 0.0)
                dAmplitude = 1.0;
            for (int i = 0; i < iSize; i++)
                Data[i] = (Data[i] + dOffset) / dAmplitude;
            DoImage();
        }

        /// <summary>
        /// Draws the shape into the 32 by 32 icon shown in the preset lists: +1 at the top, -1 at
        /// the bottom.
        /// </summary>
        public unsafe void DoImage()
        {
            int w = Ico.Width, h = Ico.Height;
            // Takes at most four points per pixel column, 128 for a 32 wide icon, and one point
            // per sample for shorter buffers.
            PointF[] rgpt = new PointF[Math.Min(iSize, 4 * w)];
            for (int i = 0; i < rgpt.Length; i++)
            {
                // The product is taken as a long so large buffers do not overflow: with 1000
                // samples and 128 points, point 64 reads sample 500.
                double d = Data[(long)i * iSize / rgpt.Length];
                if (d > 1.0) d = 1.0;
                if (d < -1.0) d = -1.0;
                // x runs from 1 to w-2, and y maps +1 to 1 and -1 to h-2, which is 30 for a height
                // of 32.
                rgpt[i] = new PointF((float)(1.0 + (w - 3.0) * i / Math.Max(rgpt.Length - 1, 1)), (float)(1.0 + (h - 3.0) * (1.0 - d) / 2.0));
            }
            using (Graphics g = Graphics.FromImage(Ico))
            {
                g.Clear(Color.White);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.DrawLine(Pens.LightGray, 0, h / 2, w, h / 2);
                // DrawLines needs at least two points, so a single-sample buffer shows only the
                // grey centre line.
                if (rgpt.Length > 1)
                    g.DrawLines(Pens.Black, rgpt);
            }
        }

        protected unsafe void FreeData()
        {
            Module1.delete(Data);
            Data = null;
            if (Ico != null)
                Ico.Dispose();
            Ico = null;
            eventHandler = null;
        }

        public unsafe OOAwgBuffer Clone(int ns)
        {
            int n;
            OOAwgBuffer c = null;
            c = new OOAwgBuffer(ns);
            n = 0;
            while (n < ns)
            {
                // With 4 samples cloned to 8, new index 5 reads 5*4/8 = 2, so each old sample
                // appears twice.
                c.Data[n] = Data[(long)n * Size / ns];
                n++;
            }
            OOAwgBuffer ret = c;
            return ret;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.FreeData();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }
}
