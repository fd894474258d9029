using System;

namespace Instrumentation
{
    /// <summary>
    /// The channel list of a plot: add, remove, reorder and the history length of its channels.
    /// </summary>
    public partial class OOPwrView
    {
        // Rank of the channel drawn last; BringToFront gives the next one.
        private int iFront;

        public int Count
        {
            get { return rgChannel.Count; }
        }

        /// <summary>
        /// Out-of-range indexes give null.
        /// </summary>
        public OOPwrChannel this[int i]
        {
            get { return (i >= 0 && i < rgChannel.Count) ? rgChannel[i] : null; }
        }

        /// <summary>
        /// Samples held per channel: the history time at the acquisition interval.
        /// </summary>
        public int HistorySize
        {
            get
            {
                double s = ArchiveTime != null ? ArchiveTime.Value : pAcq.ArchiveTime;
                return (int)Math.Round(s * 1000.0 / pAcq.AcqInterval) + 1;
            }
        }

        public void Add(int idxChannel, int idxNode, int idxChannel2, int idxNode2, int idxOpAddSubMul, string szUnits)
        {
            OOPwrChannel ch = new OOPwrChannel(pAcq, idxChannel, idxNode, idxChannel2, idxNode2, idxOpAddSubMul, szUnits);
            ch.Run = Run;
            ch.AutoScale = iAutoScale;
            ch.idx = ++iFront;
            ch.Alloc(HistorySize);
            rgChannel.Add(ch);
            raise_EventChannels();
        }

        public void Remove(OOPwrChannel ch)
        {
            if (ch == null)
            {
                return;
            }
            rgChannel.Remove(ch);
            ch.Dispose();
            raise_EventChannels();
        }

        /// <summary>
        /// Removes the selected channels.
        /// </summary>
        public void Remove()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].Selected)
                {
                    OOPwrChannel ch = this[i];
                    rgChannel.RemoveAt(i);
                    ch.Dispose();
                }
            }
            raise_EventChannels();
        }

        /// <summary>
        /// Swaps two channels in the list; the caller raises EventChannels once after its swaps.
        /// </summary>
        public void Switch(int i, int j)
        {
            if (this[i] == null || this[j] == null)
            {
                return;
            }
            OOPwrChannel ch = rgChannel[i];
            rgChannel[i] = rgChannel[j];
            rgChannel[j] = ch;
        }

        /// <summary>
        /// Channel i is drawn over the others.
        /// </summary>
        public void BringToFront(int i)
        {
            if (this[i] != null)
            {
                this[i].idx = ++iFront;
            }
        }

        public void Clear()
        {
            while (rgChannel.Count > 0)
            {
                OOPwrChannel ch = rgChannel[rgChannel.Count - 1];
                rgChannel.RemoveAt(rgChannel.Count - 1);
                ch.Dispose();
            }
            raise_EventChannels();
        }

        /// <summary>
        /// The history time or the acquisition interval changed: each channel's ring is sized
        /// again, keeping its newest samples.
        /// </summary>
        private void OnEventTime()
        {
            int c = HistorySize;
            for (int i = 0; i < Count; i++)
            {
                this[i].Alloc(c);
            }
            raise_EventChannels();
        }

        private void DisposeManaged()
        {
            if (pEventAcq != null)
            {
                pAcq.EventAcq -= pEventAcq;
                pEventAcq = null;
            }
            if (pEventConfig != null)
            {
                pAcq.EventConfig -= pEventConfig;
                pEventConfig = null;
            }
            while (rgChannel.Count > 0)
            {
                OOPwrChannel ch = rgChannel[rgChannel.Count - 1];
                rgChannel.RemoveAt(rgChannel.Count - 1);
                ch.Dispose();
            }
        }
    }
}
