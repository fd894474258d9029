/*
 * Exposes one channel's average, minimum or maximum level, read live from an unmanaged status
 * structure, as a read-only value with "V" passed to the base. The constructor stores the pointer,
 * the channel index and a selector, and names the value to match the selector. Value dereferences
 * the pointer on every read, so it reflects whatever the structure holds at that moment.
 * Dispose(true) drops the pointer before the base is disposed.
 */
namespace Instrumentation
{
    using System.Runtime.InteropServices;

    public class OOScopeCurrentChannelLevel : OOValue
    {
        /// <summary>
        /// Not owned here: ReleaseStatus only drops this reference and never frees the structure.
        /// </summary>
        private unsafe _STSOSC* Sts;
        private int idx;
        /// <summary>
        /// Selector shared by the constructor and Value: 1 reads rgvMin, 2 reads rgvMax, and any
        /// other number reads rgvAvg.
        /// </summary>
        private int idxAvgMinMax;

        public unsafe OOScopeCurrentChannelLevel(_STSOSC* Sts, int idx, int idxAvgMinMax) : base(TValueStyle.None, "V")
        {
            // If any step throws before the flag is set, the finally block disposes the base, and
            // the exception still propagates to the caller.
            bool flag = false;
            try
            {
                this.Sts = Sts;
                this.idx = idx;
                this.idxAvgMinMax = idxAvgMinMax;
                switch (idxAvgMinMax)
                {
                    case 1:
                        base.Name = "Minimum";
                        break;

                    case 2:
                        base.Name = "Maximum";
                        break;

                    default:
                        base.Name = "Average";
                        break;
                }
                base.ReadOnly = true;
                // The precision is fixed at two hundred-thousandths of the value, whichever array
                // is selected.
                base.Precision = 2E-05;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        private unsafe void ReleaseStatus()
        {
            this.Sts = null;
        }

        public override unsafe double Value
        {
            get
            {
                // Uses the same mapping as the constructor's switch, so the name and the array
                // read always agree. For example, selector 7 is named "Average" and returns
                // rgvAvg[idx].
                switch (this.idxAvgMinMax)
                {
                    case 1:
                        return this.Sts->rgvMin[this.idx];

                    case 2:
                        return this.Sts->rgvMax[this.idx];
                }
                return this.Sts->rgvAvg[this.idx];
            }
        }

        /// <summary>
        /// With true, the pointer is cleared and the finally block still disposes the base if that
        /// throws. With false, only the base is told.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try
                {
                    this.ReleaseStatus();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
