/*
 * Keeps one channel's recent readings in a 60-slot ring buffer with running Min and Max, and reads
 * units text and configured limits from memory at OOControl.instinfo at offsets set by idxChannel
 * and idxNode. The constructor fills szUnits through DoUpdate, each Value assignment records a
 * reading, and Scale derives axis limits from either source.
 */
using System;

namespace Instrumentation
{
    public class MtrChannel
    {
        public int idxChannel;
        public int idxNode;
        public string szUnits;
        public double[] Data;
        public double Min, Max;
        public int Index;
        public int Valid;
        public double Precision;
        double iValue;

        public MtrChannel(int idxChannel, int idxNode)
        {
            this.idxChannel = idxChannel;
            this.idxNode = idxNode;
            iValue = double.NaN;
            Min = Max = double.NaN;
            this.Data = new double[60];
            this.DoUpdate();
        }

        unsafe public void Scale(bool fauto, ref double min, ref double max)
        {
            min = *(double*)((byte*)(void*)OOControl.instinfo + 784 + idxChannel * 1340 + 44 + idxNode * 81 + 65);
            max = *(double*)((byte*)(void*)OOControl.instinfo + 784 + idxChannel * 1340 + 44 + idxNode * 81 + 73);
            int npts = *(int*)((byte*)(void*)OOControl.instinfo + 784 + idxChannel * 1340 + 44 + idxNode * 81 + 61);
            // Precision comes from the configured span per point and is the padding unit below.
            Precision = Utils.Find125((max - min) / npts);

            double temp;
            if (fauto)
            {
                // Both configured limits non-positive reverses the result. Example: Min -2, Max
                // -1.99, Precision 0.01 gives a spread under 0.1, so min becomes -1.94 and max
                // -2.05.
                if (min < 0 && max <= 0)
                {
                    min = Max;
                    max = Min;

                    if (Math.Abs(Max - Min) < Precision * 10)
                    {
                        min = min + Precision * 5;
                        max = max - Precision * 5;
                    }
                }
                else
                {
                    min = Min;
                    max = Max;

                    // Before any reading, Min and Max are NaN and so are both results.
                    if (Math.Abs(Max - Min) < Precision * 10)
                    {
                        min = min - Precision * 5;
                        max = max + Precision * 5;
                    }
                }
            }
            else
            {
                if (min < 0 && max <= 0)
                {
                    temp = min;
                    min = max;
                    max = temp;
                }
            }
        }

        unsafe public void DoUpdate()
        {
            // The characters are copied up to the first zero byte, so szUnits only changes when
            // DoUpdate runs again.
            szUnits = new string((sbyte*)((byte*)(void*)OOControl.instinfo + 784 + idxChannel * 1340 + 44 + idxNode * 81 + 33));
        }

        public double Value
        {
            set
            {
                if (Data == null)
                    return;
                if (Valid < Data.Length)
                    Valid++;
                // Index advances before the write, so the first reading lands in slot 1 and the
                // 60th wraps to slot 0.
                Index++;
                Index %= Data.Length;
                Data[Index] = value;
                // The NaN checks matter only after construction or Clear with no reading yet,
                // because Min and Max then hold NaN.
                Max = Math.Max(value, double.IsNaN(Max) ? value : Max);
                Min = Math.Min(value, double.IsNaN(Min) ? value : Min);
                iValue = value;
            }
            get
            {
                return iValue;
            }
        }

        public void Clear()
        {
            // Index and Data are kept, and Min and Max restart from the last reading.
            Valid = 0;
            Max = iValue;
            Min = iValue;
        }

        public int Size
        {
            get
            {
                return Data.Length;
            }
        }

    }

}
