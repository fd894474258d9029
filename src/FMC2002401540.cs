/*
 * Presents a scope's per-channel current readings as a tree of OOBat nodes that all read one
 * shared unmanaged status block. OOScopeCurrent is the root, and CheckDevice grows or shrinks its
 * children to match the device's channel count. Each child gets the block pointer and its own
 * index, and in turn creates average, minimum and maximum level nodes with selectors 0, 1 and 2.
 * The block must stay valid while any node reads it, and disposal nulls the pointers.
 */
using System;

namespace Instrumentation {
    public partial class OOScopeCurrentChannel : OOBat {
        public OOScopeCurrentChannelLevel Avg;
        public OOScopeCurrentChannelLevel Min;
        public OOScopeCurrentChannelLevel Max;
        protected unsafe _STSOSC* Sts;
        protected int idx;

        public unsafe OOScopeCurrentChannel(_STSOSC* Sts, int idx) {
            try
            {
                this.Sts = Sts;
                this.idx = idx;
                // Names are one-based, so index 0 gives "C1".
                this.Name = "C" + (idx + 1).ToString();

                this.Avg = new OOScopeCurrentChannelLevel(Sts, idx, 0);
                this.BAdd(this.Avg);

                this.Min = new OOScopeCurrentChannelLevel(Sts, idx, 1);
                this.BAdd(this.Min);

                this.Max = new OOScopeCurrentChannelLevel(Sts, idx, 2);
                this.BAdd(this.Max);
            }
            catch { base.Dispose(true); throw; }
        }

        public unsafe double MinimumLimit {
            get {
                // Reads one double from an array at byte offset 169. The maximum array starts 32
                // bytes later (169 + 4 × 8 = 201), so each array holds four values, one per
                // channel.
                double MinimumLimit = ((double*)((Byte*)Sts + 169))[idx];
                return MinimumLimit;
            }
        }
        public unsafe double MaximumLimit {
            get {
                double MaximumLimit = ((double*)((Byte*)Sts + 201))[idx];
                return MaximumLimit;
            }
        }
        /// <summary>
        /// Only drops the link to the shared status block; the levels are the base's children.
        /// </summary>
        unsafe void DropLinks() {
            this.Sts = null;
            this.Avg = null;
            this.Min = null;
            this.Max = null;
        }

        protected override void Dispose(bool fDisposing) {
            if (fDisposing) {
                try {
                    this.DropLinks();
                } finally { base.Dispose(true); }
            } else
                base.Dispose(fDisposing);
        }
    }

    public class OOScopeCurrent : OOBat {
        unsafe _STSOSC* Sts;
        public unsafe OOScopeCurrent(_STSOSC* Sts) {
            try
            {
                this.Sts = Sts;
                this.Name = "CurrentLevel";
            }
            catch { base.Dispose(true); throw; }
        }

        /// <summary>
        /// One child per analog-in channel of the device, named C1, C2, ... with the average,
        /// minimum and maximum levels read from the status block.
        /// </summary>
        public unsafe void CheckDevice() {
            int cCh = *(byte*)OOControl.instinfo;
            // With a device count of 2 and four children, the loop below removes indices 3 and
            // then 2.
            if (cCh > 4) cCh = 4;
            while (BCount > cCh) {
                OOBat o = get_B(BCount - 1);
                BRem(o);
                o.Dispose();
            }
            while (BCount < cCh) {
                // The new child's index equals its position, so the indices stay contiguous from
                // 0.
                BAdd(new OOScopeCurrentChannel(Sts, BCount));
            }
        }

        unsafe void ReleaseChannels() {
            // Removes children from the end, matching the order CheckDevice uses.
            while (BCount > 0) {
                OOBat o = get_B(BCount - 1);
                BRem(o);
                o.Dispose();
            }
            this.Sts = null;
        }

        protected override void Dispose(bool fDisposing) {
            if (fDisposing) {
                try {
                    this.ReleaseChannels();
                } finally { base.Dispose(true); }
            } else
                base.Dispose(fDisposing);
        }
    }
}
