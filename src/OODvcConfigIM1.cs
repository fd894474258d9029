/*
 * Wraps a native _CFGDEV record for PropertyGrid editing in the same way as the AE1 class:
 * overcurrent at offset 19, watchdog at 13, audio at 20, with each stored inverted so that 0 means
 * enabled. It exposes only trigger pins T1 and T2, at offsets 8 and 9, typed as TTrigPinIM1.
 * Setters write straight into the record through pcfg.
 */
namespace Instrumentation {
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    
    public class OODvcConfigIM1 : IDisposable {
        
        /// <summary>
        /// Not checked for null; it must point at a valid record for as long as any accessor is
        /// used.
        /// </summary>
        public unsafe _CFGDEV* pcfg;
        
        public unsafe OODvcConfigIM1(_CFGDEV* pcfg) {
            this.pcfg = pcfg;
        }
        
        /// <summary>
        /// The default here is false, unlike the AE1 class. The attribute only tells the grid what
        /// counts as the default; it writes nothing to the record.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Overcurrent protection")]
        [Description("Stop the device on overcurrent, at 600mA. When disabled depending on the USB connection the device can consume up to 1A current.")]
        public unsafe bool OverCurrent {
            get {
                // Byte 19 equal to 0 reads as true, so a zeroed record reports protection as
                // enabled.
                bool b = (*(((byte*)(pcfg)) + 19) == 0);
                return b;
            }
            // Writes 0 for true and 1 for false, the reverse of a plain bool-to-byte mapping.
            set {
                *(((sbyte*)(pcfg)) + 19) = ((sbyte)((value ? 0 : 1)));
            }
        }
        
        [DisplayName("Watchdog")]
        [Description("Disabling the watchdog keeps the device outputs enabled after it is disconnected from the PC.")]
        [DefaultValue(true)]
        public unsafe bool Watchdog {
            get {
                bool b = (*(((byte*)(pcfg)) + 13) == 0);
                return b;
            }
            set {
                *(((sbyte*)(pcfg)) + 13) = ((sbyte)((value ? 0 : 1)));
            }
        }
        
        [DisplayName("Audio output")]
        [Description("Enable or disable audio output.")]
        [DefaultValue(true)]
        public unsafe bool Audio {
            get {
                bool b = (*(((byte*)(pcfg)) + 20) == 0);
                return b;
            }
            set {
                *(((sbyte*)(pcfg)) + 20) = ((sbyte)((value ? 0 : 1)));
            }
        }
        
        [DisplayName("Trigger pin T2")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinIM1.Input)]
        public unsafe TTrigPinIM1 T2 {
            get {
                // A raw byte cast with no range check; unnamed values pass through unchanged.
                TTrigPinIM1 d = ((TTrigPinIM1)((*(((byte*)(pcfg)) + 9))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 9) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T1")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinIM1.Input)]
        public unsafe TTrigPinIM1 T1 {
            get {
                TTrigPinIM1 d = ((TTrigPinIM1)((*(((byte*)(pcfg)) + 8))));
                return d;
            }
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
        /// Leaves the record behind pcfg as it is; nothing here frees it.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
