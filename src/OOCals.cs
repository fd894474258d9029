/*
 * Holds a device calibration block for a model subclass that supplies its size cbcal, the working
 * copy vcal, the saved copy vcalOrg and the List of calibration groups. Loads, stores and tests go
 * through Module1.FDinstCalibrate. CalibInit reads the block, then sends a zeroed block to the
 * device, and keeps what was read in vcalOrg so CalibDiscard can restore it. Every edit goes
 * through Change, which sets fChange and raises EventChange so listeners can refresh.
 */
using System;
using System.ComponentModel;

namespace Instrumentation
{
    public abstract partial class OOCals : IDisposable
    {
        public static int catPwr = 0;
        public static int catAwg = 1;
        public static int catVmtr = 2;
        public static int catOsc = 3;
        public static int catAwgCst = 4;

        public int cbcal;
        public unsafe void* vcal;
        public unsafe void* vcalOrg;
        public unsafe _DINSTINFO* dinstinfo;

        /// <summary>
        /// Backing delegate for EventChange; it stays null while nothing is subscribed, which is
        /// why raise_EventChange checks it.
        /// </summary>
        private SimpleEvent pe;
        public string CalibName;
        public bool fChange;

        public event SimpleEvent EventChange
        {
            add
            {
                pe = (SimpleEvent)System.Delegate.Combine(pe, value);
            }
            remove
            {
                pe = (SimpleEvent)System.Delegate.Remove(pe, value);
            }
        }

        protected void raise_EventChange()
        {
            if (pe != null)
                pe();
        }

        abstract public OOCalsRVGOs[] List { get; }
        public unsafe OOCals()
        {
            // Taking a private snapshot means later changes to OOControl.dinstinfo do not reach
            // this object; Dispose frees it.
            this.dinstinfo = (_DINSTINFO*)Module1.@new(sizeof(_DINSTINFO));
            // A copy of the connected device's information, read by the model's List.
            Module1.memcpy(this.dinstinfo, OOControl.dinstinfo, sizeof(_DINSTINFO));
        }

        /// <summary>
        /// Flattens every group into one array, looking only at the first Calibs entries of each
        /// group and leaving out virtual ones.
        /// </summary>
        public OOCalsRVGO[] CalibList
        {
            get
            {
                int i, j;
                BindingList<OOCalsRVGO> lRVGO = new BindingList<OOCalsRVGO>();
                OOCalsRVGOs[] l = List;
                for (i = 0; i < l.Length; i++)
                {
                    int cCalib = l[i].Calibs;
                    for (j = 0; j < cCalib; j++)
                    {
                        if (!l[i][j].Virtual)
                        {
                            lRVGO.Add(l[i][j]);
                        }
                    }
                }
                OOCalsRVGO[] ll = new OOCalsRVGO[lRVGO.Count];
                lRVGO.CopyTo(ll, 0);
                return ll;
            }
        }

        /// <summary>
        /// Unlike CalibList this uses Count, and each virtual entry raises the bound by one, so a
        /// group with Count 3 and one virtual entry at index 1 yields the entries at indexes 0, 2
        /// and 3.
        /// </summary>
        public OOCalsRVGO[] MeasureList
        {
            get
            {
                int i, j, cCalib;
                BindingList<OOCalsRVGO> lRVGO = new BindingList<OOCalsRVGO>();
                OOCalsRVGOs[] l = List;
                for (i = 0; i < l.Length; i++)
                {
                    cCalib = l[i].Count;
                    for (j = 0; j < cCalib; j++)
                    {
                        if (!l[i][j].Virtual)
                        {
                            lRVGO.Add(l[i][j]);
                        }
                        else
                        {
                            cCalib++;
                        }
                    }
                }
                OOCalsRVGO[] ll = new OOCalsRVGO[lRVGO.Count];
                lRVGO.CopyTo(ll, 0);
                return ll;
            }
        }

        public void Compute()
        {
            int i;
            OOCalsRVGOs[] l = List;
            for (i = 0; i < l.Length; i++)
            {
                l[i].Compute();
            }
        }

        public void Reset()
        {
            int i;
            OOCalsRVGOs[] l = List;
            for (i = 0; i < l.Length; i++)
            {
                l[i].Reset();
            }
        }

        /// <summary>
        /// Fails without touching vcalOrg if either the read or the zeroing call fails.
        /// </summary>
        public virtual unsafe bool CalibInit()
        {
            if (!CalibRead(0))
                return false;
            if (!CalibZero())
                return false;
            Module1.memcpy(vcalOrg, vcal, (UInt32)cbcal);
            // Change raises the event so views show the loaded values, then fChange is cleared
            // because vcal now matches vcalOrg.
            Change();
            fChange = false;
            return true;
        }

        /// <summary>
        /// Builds a temporary all-zero buffer of cbcal bytes and passes it as the source with no
        /// destination, the same pattern CalibWrite uses to store a block.
        /// </summary>
        public unsafe bool CalibZero()
        {
            byte* pb = (byte*)Module1.@new((UInt32)cbcal);
            Module1.memset(pb, 0, (UInt32)cbcal);
            // The double negation reduces to whether FDinstCalibrate returned nonzero; the buffer
            // is freed before returning either way.
            bool fRet = !(false == (Module1.FDinstCalibrate(1, (float*)pb, (float*)0, cbcal, 0) != 0));
            Module1.delete(pb);
            return fRet;
        }

        /// <summary>
        /// A null source with vcal as destination reads the device block into vcal; Change runs
        /// only on success.
        /// </summary>
        public unsafe bool CalibRead(int idTestUserFact)
        {
            if (false == (Module1.FDinstCalibrate(1, (float*)0, (float*)vcal, cbcal, idTestUserFact) != 0))
                return false;
            Change();
            return true;
        }

        /// <summary>
        /// fOrg chooses between writing back the saved block or the edited one.
        /// </summary>
        public unsafe bool CalibWrite(bool fOrg, int idTestUserFact)
        {
            void* pv;
            if (fOrg)
                pv = vcalOrg;
            else
                pv = vcal;

            if (false == (Module1.FDinstCalibrate(1, (float*)pv, (float*)0, cbcal, idTestUserFact) != 0))
                return false;
            Change();
            return true;
        }

        /// <summary>
        /// Sends vcal with id 0, then turns on use of calibration with fsUseCalib; the second call
        /// is skipped if the first fails.
        /// </summary>
        public unsafe bool CalibTest(int fsUseCalib)
        {
            if (false == (Module1.FDinstCalibrate(1, (float*)vcal, (float*)0, cbcal, 0) != 0))
            {
                return false;
            }
            if (false == (Module1.FDinstUseCalibration(1, fsUseCalib) != 0))
            {
                return false;
            }
            return true;

        }

        public unsafe bool CalibDiscard()
        {
            // Restores the block saved by CalibInit; without a prior CalibInit vcalOrg holds
            // whatever the subclass put there.
            Module1.memcpy(vcal, vcalOrg, (UInt32)cbcal);
            Change();
            fChange = false;
            return true;
        }

        public unsafe bool CalibReset()
        {
            // Zeroes only the working copy; the device is unchanged until CalibWrite or CalibTest
            // sends it.
            Module1.memset(vcal, 0, (UInt32)cbcal);
            Change();
            return true;
        }

        public void Change()
        {
            fChange = true;
            raise_EventChange();
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                // Unmanaged memory is freed only on the explicit Dispose path.
                FreeInstInfo();
            }
        }

        /// <summary>
        /// Frees the copy of the device information; the calibration blocks are freed by the model
        /// class that allocated them.
        /// </summary>
        private unsafe void FreeInstInfo()
        {
            Module1.delete(dinstinfo);
            // Clearing the pointer leaves a null rather than a freed address behind.
            dinstinfo = null;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
