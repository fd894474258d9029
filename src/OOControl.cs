/*
 * Keeps the state of one connected instrument in three static native blocks: a configuration block
 * sent to the device, an info block and a status block. Init zeroes each block and stamps it with
 * its size and a version. Start, stop, pause and resume set one-shot flags in the configuration
 * block and then call DeviceConfig, which hands the block to the device and clears those flags
 * afterwards. StopAll combines a manual flag with Suspend, and changes are announced through
 * EventMaster, but only from foreground threads. Properties read connection, device-type and
 * status fields, and two helpers map trigger sources between display names and byte codes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace Instrumentation
{
    /// def OOControl
    public partial class OOControl
    {
        /// <summary>
        /// MasterAwgs has four slots, matching the four AWG channels configured in DevicePause and
        /// the four AWG trigger codes.
        /// </summary>
        public static object MasterOsc = null;
        public static object[] MasterAwgs = new object[4];
        public static object MasterLana = null;
        public static object MasterDsg = null;
        public static object MasterSio = null;
        public static Form frmMain = null;

        public unsafe static _DINSTINFO* dinstinfo = (_DINSTINFO*)Module1.@new((uint)Marshal.SizeOf(typeof(_DINSTINFO)));
        public unsafe static _CFGDEV* cfginst = (_CFGDEV*)Module1.@new((uint)Marshal.SizeOf(typeof(_CFGDEV)));
        public unsafe static _STSINST* stsinst = (_STSINST*)Module1.@new((uint)Marshal.SizeOf(typeof(_STSINST)));
        /// <summary>
        /// instinfo points at the info field inside dinstinfo, so it reads the same memory and is
        /// not a separate allocation.
        /// </summary>
        public unsafe static _INSTINFO* instinfo = &((_DINSTINFO*)dinstinfo)->info;
        

        public static ContextMenuStrip ctxWindows = new ContextMenuStrip();
        public static bool Suspend = false;
        public static bool NoClose = false;
        private static bool iStopAll = false;
        private static bool prevoff;

        public static unsafe void Init()
        {
            // Each block is zeroed, then cb is set to the block's managed size and ver to 2.
            Module1.memset(cfginst, 0, (uint)Marshal.SizeOf(typeof(_CFGDEV)));
            cfginst->cb = (uint)Marshal.SizeOf(typeof(_CFGDEV));
            cfginst->ver = 2;
            Module1.memset(dinstinfo, 0, (uint)Marshal.SizeOf(typeof(_DINSTINFO)));
            dinstinfo->cb = (uint)Marshal.SizeOf(typeof(_DINSTINFO));
            dinstinfo->ver = 2;
            Module1.memset(stsinst, 0, (uint)Marshal.SizeOf(typeof(_STSINST)));
            stsinst->cb = (uint)Marshal.SizeOf(typeof(_STSINST));
            stsinst->ver = 2;
            for (int i = 0; i < MasterAwgs.Length; i++)
                MasterAwgs[i] = null;
            // fStopClock is left at 1, so the first DeviceConfig call sends it; DeviceConfig then
            // clears it.
            cfginst->fStopClock = 1;
        }

        /************* Event prototypes ****************/
        public static event SimpleEvent EventStatus;
        public static event SimpleEvent EventDevice;
        public static event SimpleEventObject EventMaster;

        protected static void raise_EventStatus()
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            SimpleEvent handler = EventStatus;
            if (handler != null) handler();
        }

        protected static void raise_EventDevice()
        {
            SimpleEvent handler = EventDevice;
            if (handler != null) handler();
        }

        protected static void raise_EventMaster(object value)
        {
            SimpleEventObject handler = EventMaster;
            if (handler != null) handler(value);
        }

        /************* Master control ****************/
        public static void DoEventMaster(object o)
        {
            // A call from a background thread raises nothing, so EventMaster listeners only ever
            // run on foreground threads.
            Thread t = Thread.CurrentThread;
            if (!t.IsBackground) raise_EventMaster(o);
        }

        public static bool StopAll
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // StopAll reads true while Suspend is set, even if iStopAll is false; the setter
                // changes only iStopAll, so setting StopAll to false does not end a suspension.
                return (iStopAll || Suspend);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                iStopAll = value;
            }
        }

        public static unsafe void DeviceStop([MarshalAs(UnmanagedType.U1)]bool freset)
        {
            // Listeners are notified before any reconfiguration. With freset, fStopClock is 1 only
            // when NoClose is set, fNoResetup is 1, and DeviceConfig sends and clears both;
            // fStopClock is then set back to 1 so the next configuration call carries it.
            StopAll = true;
            OOControl.DoEventMaster(null);
            if (freset)
            {
                cfginst->fStopClock = (byte)(OOControl.NoClose ? 1 : 0);
                cfginst->fNoResetup = 1;
                OOControl.DeviceConfig();
                cfginst->fStopClock = 1;
            }
        }

        public static unsafe void DeviceStart([MarshalAs(UnmanagedType.U1)]bool freset)
        {
            if (freset)
            {
                // The stop-clock, resume and no-resetup flags go out together in a single
                // DeviceConfig call. StopAll is cleared only after that, followed by SelectDevice
                // and the EventMaster notification.
                cfginst->fStopClock = 1;
                cfginst->fResume = 1;
                cfginst->fNoResetup = 1;
                OOControl.DeviceConfig();
            }
            StopAll = false;
            SelectDevice();
            OOControl.DoEventMaster(null);
        }

        public static unsafe void DevicePause()
        {
            StopAll = true;
            // Each instrument configuration is called with zero settings, the AWG one for channels
            // 0 to 3, before a single device configuration with fNoResetup set. Unlike DeviceStop,
            // this raises no EventMaster.
            Module1.FDinstOscCfg(1, 0, 0);
            for (int i = 0; i < 4; i++)
                Module1.FDinstAwgCfg(1, (uint)i, 0, 0);
            Module1.FDinstPwrCfg(1, 0);
            Module1.FDinstLogCfg(1, 0, 0);
            Module1.FDinstNumCfg(1, 0, 0);
            Module1.FDinstSioCfg(1, 0);
            cfginst->fNoResetup = 1;
            OOControl.DeviceConfig();
        }

        public static unsafe void DeviceResume()
        {
            // This mirrors DevicePause: the device is configured with resume and no-resetup set,
            // then StopAll is cleared and listeners are notified.
            cfginst->fResume = 1;
            cfginst->fNoResetup = 1;
            OOControl.DeviceConfig();
            StopAll = false;
            OOControl.DoEventMaster(null);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool DeviceConfig()
        {
            // The result is whether FDinstDevCfg returned nonzero. All three one-shot flags are
            // cleared whatever the result, so every caller must set them again before each call.
            bool ret = Module1.FDinstDevCfg(1, cfginst) != 0;
            cfginst->fResume = 0;
            cfginst->fNoResetup = 0;
            cfginst->fStopClock = 0;
            return ret;
        }

        public static unsafe bool IsNotConnected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return dinstinfo->fConnected == 0;
            }
        }

        public static unsafe bool IsDemo
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Negative dev values count as demo, except -31, which IsSoundCard reports
                // instead. For example, dev -3 makes both IsDemo and IsAD2 true, because the type
                // checks compare Math.Abs(dev).
                return (dinstinfo->dev < 0) && (dinstinfo->dev != -31);
            }
        }

        public static unsafe bool IsConnected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return dinstinfo->fConnected != 0;
            }
        }

        public static unsafe string DeviceName
        {
            get
            {
                // new string on a character pointer reads up to the first null character, so the
                // name ends at the field's terminator.
                string sz = new string(dinstinfo->szDeviceName);
                return sz;
            }
        }

        public static unsafe string UserName
        {
            get
            {
                string sz = new string(dinstinfo->szUserName);
                return sz;
            }
        }

        public static unsafe string DeviceSN
        {
            get
            {
                string sz = new string(dinstinfo->szSerial);
                return sz;
            }
        }

        public static unsafe bool IsOff
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return stsinst->fOff != 0;
            }
        }

        public static unsafe bool IsClockOK
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Both the clock flag and the fVioOK flag must be nonzero for this to be true.
                return stsinst->fClkOk != 0 && stsinst->fVioOK != 0;
            }
        }

        public static unsafe bool IsOC
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return stsinst->fOC != 0;
            }
        }

        const int EE = 1;
        const int IM1 = 2;
        const int AD2 = 3;
        const int AE1 = 4;
        const int SOUNDCARD = -31;

        public static unsafe bool IsEE
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Math.Abs(dinstinfo->dev) == EE;
            }
        }

        public static unsafe bool IsAE1
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Math.Abs(dinstinfo->dev) == AE1;
            }
        }

        public static unsafe bool IsIM1
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Math.Abs(dinstinfo->dev) == IM1;
            }
        }

        public static unsafe bool IsAD2
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Math.Abs(dinstinfo->dev) == AD2;
            }
        }

        public static unsafe bool IsReal
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Zero is neither real nor demo: dev 0 makes IsReal, IsDemo and IsSoundCard all
                // false.
                return dinstinfo->dev > 0;
            }
        }

        public static unsafe bool IsSoundCard
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return dinstinfo->dev == SOUNDCARD;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SzEq(string sz1, string sz2)
        {
            // A null or empty string on either side never matches, not even two empty strings.
            // Otherwise spaces are removed and case is ignored, so "board on" equals "Board ON"
            // and "Ext1" equals "Ext 1".
            if (String.IsNullOrEmpty(sz1) || String.IsNullOrEmpty(sz2))
                return false;

            return String.Equals(sz1.Replace(" ", ""), sz2.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
        }

        public static string szTSNone = "None";
        public static string szTSAna = "Analyzer";
        public static string szTSPat = "Patterns";
        public static string szTSScope = "Scope";
        public static string szTSPC = "Board ON";

        public unsafe static byte TrigSrcFromText(string sz)
        {
            // Empty or unmatched text gives 0. The fixed names are checked first, so an AWG
            // labelled "Scope" still maps to 4.
            if (String.IsNullOrEmpty(sz))
                return 0;

            if (SzEq(sz, OOControl.szTSPC))
                return /* tsPC */ 1;

            if (SzEq(sz, OOControl.szTSAna))
                return /* tsAna */ 5;

            if (SzEq(sz, OOControl.szTSPat))
                return /* tsPat */ 6;

            if (SzEq(sz, OOControl.szTSScope))
                return /* tsScope */ 4;

            // A match on either the label or the AWG name counts; for example, the second AWG's
            // label gives 8. Only the first four channels produce a code, and a match on any later
            // channel falls through to the trigger-input loop.
            for (int i = 0; i < instinfo->cAwg; i++)
            {
                if (SzEq(sz, new string(instinfo->rgszAWG[i].szLabel)) || SzEq(sz, new string(instinfo->rgszAWG[i].szAWG)))
                {
                    if (i == 0) return /* tsAWG1 */ 7;
                    if (i == 1) return /* tsAWG2 */ 8;
                    if (i == 2) return /* tsAWG3 */ 9;
                    if (i == 3) return /* tsAWG4 */ 10;
                }
            }

            for (int i = 0; i < instinfo->cTrigIn; i++)
            {
                // For the second input, "External 2", "Ext 2" or "ext2" give 12, but only when
                // cTrigIn is at least 2.
                if (SzEq(sz, "External " + (i + 1)) || SzEq(sz, "Ext " + (i + 1)))
                {
                    if (i == 0) return /* tsExt1 */ 11;
                    if (i == 1) return /* tsExt2 */ 12;
                    if (i == 2) return /* tsExt3 */ 13;
                    if (i == 3) return /* tsExt4 */ 14;
                }
            }

            return 0;
        }

        public static unsafe string TrigSrcToText(byte ts)
        {
            // This is not a full inverse of TrigSrcFromText: AWG codes return only the label,
            // external names do not depend on cTrigIn, and codes 2, 3 and unknown values return
            // null.
            switch (ts)
            {
                case /* tsPC */ 0x01: return OOControl.szTSPC;
                case 0x02:
                case 0x03: return null;
                case /* tsScope */ 0x04: return OOControl.szTSScope;
                case /* tsAna */ 0x05: return OOControl.szTSAna;
                case /* tsPat */ 0x06: return OOControl.szTSPat;
                case /* tsAWG1 */ 0x07: return new string(instinfo->rgszAWG[0].szLabel);
                case /* tsAWG2 */ 0x08: return new string(instinfo->rgszAWG[1].szLabel);
                case /* tsAWG3 */ 0x09: return new string(instinfo->rgszAWG[2].szLabel);
                case /* tsAWG4 */ 0x0A: return new string(instinfo->rgszAWG[3].szLabel);
                case /* tsExt1 */ 0x0B: return "External 1";
                case /* tsExt2 */ 0x0C: return "External 2";
                case /* tsExt3 */ 0x0D: return "External 3";
                case /* tsExt4 */ 0x0E: return "External 4";
                default: return null;
            }
        }
    }
    /// end OOControl
}
