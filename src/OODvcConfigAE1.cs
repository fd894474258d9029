/*
 * Exposes configuration fields of a native _CFGDEV record as properties. Their DisplayName,
 * Description and DefaultValue attributes are the metadata a PropertyGrid shows. Each property
 * reads or writes a single byte at a fixed offset from pcfg, so edits take effect directly in the
 * pointed-to record. Flags are stored inverted, with 0 meaning enabled, and trigger pins are
 * stored as raw TTrigPinAE1 values.
 */
namespace Instrumentation {
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    
    public class OODvcConfigAE1 : IDisposable {
        
        /// <summary>
        /// Held as given and never checked; it must stay non-null and valid for as long as any
        /// property is used.
        /// </summary>
        public unsafe _CFGDEV* pcfg;
        
        public unsafe OODvcConfigAE1(_CFGDEV* pcfg) {
            this.pcfg = pcfg;
        }
        
        [DisplayName("Overcurrent protection")]
        [Description("Stop the device on overcurrent, at 600mA. When disabled depending on the USB connection the device can consume up to 1A current.")]
        [DefaultValue(true)]
        public unsafe bool OverCurrent {
            get {
                // Byte 19 equal to 0 reads as true; any nonzero byte, for example 1 or 255, reads
                // as false.
                bool b = (*(((byte*)(pcfg)) + 19) == 0);
                return b;
            }
            // Writes 0 for true and 1 for false, so reading and writing back turns any nonzero
            // byte into 1.
            set {
                *(((sbyte*)(pcfg)) + 19) = ((sbyte)((value ? 0 : 1)));
            }
        }
        
        [DisplayName("Watchdog")]
        [Description("Disabling the watchdog keeps the device outputs enabled after it is disconnected from the PC.")]
        [DefaultValue(true)]
        public unsafe bool Watchdog {
            get {
                // Offset 13 follows the same inverted 0-means-true rule as the other flags.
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
                // Offset 20, with the same inverted encoding.
                bool b = (*(((byte*)(pcfg)) + 20) == 0);
                return b;
            }
            set {
                *(((sbyte*)(pcfg)) + 20) = ((sbyte)((value ? 0 : 1)));
            }
        }
        
        [DisplayName("Trigger pin T3")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinAE1.Input)]
        public unsafe TTrigPinAE1 T3 {
            get {
                // The cast does not check the range, so a byte with no named TTrigPinAE1 member
                // comes back as an unnamed enum value.
                TTrigPinAE1 d = ((TTrigPinAE1)((*(((byte*)(pcfg)) + 10))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 10) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T2")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinAE1.Input)]
        public unsafe TTrigPinAE1 T2 {
            get {
                TTrigPinAE1 d = ((TTrigPinAE1)((*(((byte*)(pcfg)) + 9))));
                return d;
            }
            set {
                *(((sbyte*)(pcfg)) + 9) = ((sbyte)(value));
            }
        }
        
        [DisplayName("Trigger pin T1")]
        [Description("Select the trigger pin to be input or be driven by an instrument\'s trigger signal.")]
        [DefaultValue(TTrigPinAE1.Input)]
        public unsafe TTrigPinAE1 T1 {
            get {
                TTrigPinAE1 d = ((TTrigPinAE1)((*(((byte*)(pcfg)) + 8))));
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
        /// Dispose leaves pcfg and the record untouched; the memory is not released here.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
