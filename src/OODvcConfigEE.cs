/*
 * Maps fields of a native _CFGDEV record to PropertyGrid-ready properties, like the AE1 class, by
 * reading and writing single bytes at fixed offsets from pcfg. This variant has no overcurrent or
 * audio flags. It adds a clock pin at offset 14 and a fourth trigger pin at offset 11, and its
 * trigger pins use TTrigPinEE. The watchdog flag uses the inverted encoding, where 0 means
 * enabled.
 */
namespace Instrumentation {
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    
    public class OODvcConfigEE : IDisposable {
        
        /// <summary>
        /// Used without a null check; every accessor dereferences it directly.
        /// </summary>
        public unsafe _CFGDEV* pcfg;
        
        public unsafe OODvcConfigEE(_CFGDEV* pcfg) {
            this.pcfg = pcfg;
        }
        
        [DisplayName("Watchdog")]
        [Description("Disabling the watchdog keeps the device outputs enabled after it is disconnected from the PC.")]
        [DefaultValue(true)]
        public unsafe bool Watchdog {
            get {
                // Byte 13 equal to 0 reads as true; any other value reads as false.
                bool b = (*(((byte*)(pcfg)) + 13) == 0);
                return b;
            }
            // Stores 0 for true and 1 for false.
            set {
                *(((sbyte*)(pcfg)) + 13) = ((sbyte)((value ? 0 : 1)));
            }
        }
        
        [DisplayName("Clock pin")]
        [Description("Select the clock pin function.")]
        [DefaultValue(TClkPin.Input)]
        public unsafe TClkPin ClkPin {
            get {
                // Offset 14 holds the raw TClkPin value; values without a named member are not
                // rejected.
                TClkPin d = ((TClkPin)((*(((byte*)(pcfg)) + 14))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 14) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T4")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinEE.Input)]
        public unsafe TTrigPinEE T4 {
            get {
                // Offset 11 sits just after T1 to T3 at offsets 8 to 10, so the four pins take
                // four consecutive bytes.
                TTrigPinEE d = ((TTrigPinEE)((*(((byte*)(pcfg)) + 11))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 11) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T3")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinEE.Input)]
        public unsafe TTrigPinEE T3 {
            get {
                TTrigPinEE d = ((TTrigPinEE)((*(((byte*)(pcfg)) + 10))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 10) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T2")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinEE.Input)]
        public unsafe TTrigPinEE T2 {
            get {
                TTrigPinEE d = ((TTrigPinEE)((*(((byte*)(pcfg)) + 9))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 9) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T1")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinEE.Input)]
        public unsafe TTrigPinEE T1 {
            get {
                TTrigPinEE d = ((TTrigPinEE)((*(((byte*)(pcfg)) + 8))));
                return d;
            }
            // The enum is narrowed to sbyte before it is stored, so only its low 8 bits reach the
            // record.
            set {
                *(((sbyte*)(pcfg)) + 8) = ((sbyte)(value));
            }
        }
        
        void DisposeManaged() {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a) {
            if (a) {
                this.DisposeManaged();
            }
        }
        
        /// <summary>
        /// Does not free or clear pcfg; the caller keeps ownership of the record.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
