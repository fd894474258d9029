/*
 * Adapts instrument configuration and status for an object tree of named commands. The three Ex
 * classes expose fields of a native _CFGDEV block through pcfg as properties, map byte flags to
 * bool, and carry ComponentModel DefaultValue and DisplayName attributes. OODevice builds a
 * Triggers child holding four trigger values and subscribes to OOControl.EventDevice. On each
 * device event it rebuilds its command list and the visible triggers for the connected instrument,
 * and editing any trigger writes all four trigger sources back into the instrument configuration.
 * Text and Value reads are answered from OOControl's live status fields.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Instrumentation {
    /* ------------------------------------------------------------ */
    //IM1
    public class OODvcConfigIM1Ex : OODvcConfigIM1 {
        /* -------------------------------------------------------- */
        public unsafe OODvcConfigIM1Ex(/* const */ _CFGDEV* pcfg) : base(pcfg) {
        } /* OODvcConfigIM1Ex */

        /* -------------------------------------------------------- */
        private void Release() {
        } /* Release */

        /* -------------------------------------------------------- */
        //Properties
        public unsafe int TEST { get { return pcfg->rsvdTestReady1; } set { pcfg->rsvdTestReady1 = value; } }
        [DefaultValue(TIM1ScopeTest.Normal),DisplayName("Scope Test Pattern")]
        public unsafe TIM1ScopeTest ScopeTestPattern { get { return pcfg->ScopeTestPattern; } set { pcfg->ScopeTestPattern = value; } }

        /// <summary>
        /// The bool maps to a native byte: any nonzero byte reads as true, and writes store exactly
        /// 1 or 0.
        /// </summary>
        [DefaultValue(true), DisplayName("Enable Outputs")]
        public unsafe bool RST_Output { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_Output; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_Output = (byte)(value ? 1 : 0); } }
        [DefaultValue(false), DisplayName("RST Over Current")]
        public unsafe bool RST_OVC { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_OVC; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_OVC = (byte)(value ? 1 : 0); } }

        /* -------------------------------------------------------- */
        private void DisposeCore(bool a) {
            // On explicit disposal Release runs first, and base disposal still happens in the
            // finally block if it throws; on the other path only base.Dispose(false) runs.
            if (a) {
                try {
                    Release();
                } finally {
                    base.Dispose(true);
                } // finally
            } else {
                base.Dispose(false);
            } // if
        } /* DisposeCore */
        /// <summary>
        /// Routes the base dispose pattern through DisposeCore so that this class's release step
        /// runs before the base class's.
        /// </summary>
        protected override /* volatile */ void Dispose([MarshalAs(UnmanagedType.U1)] bool a) { DisposeCore(a); }
    } /* OODvcConfigIM1Ex */

    /* ------------------------------------------------------------ */
    public class OODvcConfigAE1Ex : OODvcConfigAE1 {
        /* -------------------------------------------------------- */
        public unsafe OODvcConfigAE1Ex(/* const */ _CFGDEV* pcfg) : base(pcfg) {
        } /* OODvcConfigAE1Ex */

        /* -------------------------------------------------------- */
        private void Release() {
        } /* Release */

        /* -------------------------------------------------------- */
        [DefaultValue(TIM1ScopeTest.Normal), DisplayName("Scope Test Pattern")]
        public unsafe TIM1ScopeTest ScopeTestPattern { get { return pcfg->ScopeTestPattern; } set { pcfg->ScopeTestPattern = value; } }

        public unsafe int TEST { get { return pcfg->rsvdTestReady1; } set { pcfg->rsvdTestReady1 = value; } }
        [DefaultValue(false), DisplayName("RST Over Current")]
        public unsafe bool RST_OVC { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_OVC; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_OVC = (byte)(value ? 1 : 0); } }

        /* -------------------------------------------------------- */
        private void DisposeCore(bool a) {
            if (a) {
                try {
                    Release();
                } finally {
                    base.Dispose(true);
                } // finally
            } else {
                base.Dispose(false);
            } // if
        } /* DisposeCore */
        protected override /* volatile */ void Dispose([MarshalAs(UnmanagedType.U1)] bool a) { DisposeCore(a); }

        [DefaultValue(true), DisplayName("Enable Outputs")]
        public unsafe bool RST_Output { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_Output; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_Output = (byte)(value ? 1 : 0); } }
    } /* OODvcConfigAE1Ex */
    
    /* ------------------------------------------------------------ */
    //EE
    public class OODvcConfigEEEx : OODvcConfigEE {
        /* -------------------------------------------------------- */
        public unsafe OODvcConfigEEEx(/* const */ _CFGDEV* pcfg) : base(pcfg) {
        } /* OODvcConfigEEEx */

        /* -------------------------------------------------------- */
        private void Release() {
        } /* Release */

        /* -------------------------------------------------------- */
        //Properties
        [DefaultValue(false), DisplayName("RST LED")]
        public unsafe bool RST_LED { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_LED; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_LED = (byte)(value ? 1 : 0); } }
        [DefaultValue(true), DisplayName("Enable Outputs")]
        public unsafe bool RST_Output { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_Output; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_Output = (byte)(value ? 1 : 0); } }
        /// <summary>
        /// Of the three wrappers, only this one exposes RST_LED and RST_Config, and it has no
        /// ScopeTestPattern or RST_OVC.
        /// </summary>
        [DefaultValue(false), DisplayName("RST Config")]
        public unsafe bool RST_Config { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != pcfg->RST_Config; } [param: MarshalAs(UnmanagedType.U1)] set { pcfg->RST_Config = (byte)(value ? 1 : 0); } }

        /* -------------------------------------------------------- */
        private void DisposeCore(bool a) {
            if (a) {
                try {
                    Release();
                } finally {
                    base.Dispose(true);
                } // finally
            } else {
                base.Dispose(false);
            } // if
        } /* DisposeCore */
        protected override /* volatile */ void Dispose([MarshalAs(UnmanagedType.U1)] bool a) { DisposeCore(a); }
    } /* OODvcConfigEEEx */

    /* ------------------------------------------------------------ */
    public class OODeviceTrigs : OOBat {
        /// <summary>
        /// Four slots filled by OODevice; only the first cTrig of them are added as children.
        /// </summary>
        public OOValue[] rgTrig;
        /* -------------------------------------------------------- */
        public OODeviceTrigs() {
            // Success flag: if any step before the end throws, the finally block disposes the
            // partly built object before the exception propagates.
            bool a = false; // success;
            try {
                this.Name = "Triggers";
                //
                rgTrig = new OOValue[4];
                // Count is the only named query here; get_Value answers it with BCount.
                BAddCmd("Count");
                //
                a = true;
            } finally {
                if (!a) base.Dispose(true);
            } // try
        } /* OODeviceTrigs.OODeviceTrigs */

        /* -------------------------------------------------------- */
        public override double get_Value(string sz) {
            
                if (SzEq(sz,"Count")) return BCount;
                // Any other name yields NaN rather than an error.
                return Double.NaN;
             // get
        } /* OODeviceTrigs.this */
    } /* OODeviceTrigs */

    /* ------------------------------------------------------------ */
    public partial class OODevice : OOBat {
        /// <summary>
        /// Stored rather than recreated, so that disposal can detach the exact delegate that was
        /// added to OOControl.EventDevice.
        /// </summary>
        private SimpleEvent pEventDevice;
        private OODeviceTrigs Trigs;
        /* -------------------------------------------------------- */
        public OODevice() {
            bool a = false; // success;
            try {
                this.Name = "Device";
                //
                Trigs = new OODeviceTrigs();
                // Each trigger starts as a preset value named 1 to 4, and all of them share
                // OnEventTrigger, so a change to any trigger rewrites all four sources.
                for (int i=0; i<Trigs.rgTrig.Length; ++i) {
                    Trigs.rgTrig[i] = new OOValue(TValueStyle.Preset, "");
                    Trigs.rgTrig[i].Name = "" + (i+1);
                    Trigs.rgTrig[i].Event += new SimpleEvent(OnEventTrigger);
                } // trigs
                this.BAdd(Trigs);
                this.pEventDevice = new SimpleEvent(OnEventDevice);
                OOControl.EventDevice += this.pEventDevice;
                // Called once directly so the commands and trigger presets match the current
                // device before any device event fires.
                OnEventDevice();
                //
                a = true;
            } finally {
                if (!a) base.Dispose(true);
            } // try
        } /* OODevice.OODevice */

        /* -------------------------------------------------------- */
        private unsafe void OnEventDevice() {
            // Cmd is cleared so that repeated device events rebuild the list instead of appending
            // duplicates.
            if (Cmd != null) Cmd.Clear();
            BAddCmd("Device");
            BAddCmd("Name");
            BAddCmd("SN");
            if (OOControl.IsEE)     BAddCmd("Switch");
            // Voltage, Current and Temperature are listed only for IM1 or AD2 devices, and Switch
            // only for EE, yet get_Text and get_Value still answer these names whatever the
            // device.
            if (OOControl.IsIM1 || OOControl.IsAD2) {
                BAddCmd("Voltage");
                BAddCmd("Current");
                BAddCmd("Temperature");
            } // if (IM1)
            //
            for (int i=0; i<Trigs.rgTrig.Length; ++i) {
                // Presets are rebuilt for each device: Input first, then the trigger sources that
                // PresetAddTriggers supplies.
                Trigs.rgTrig[i].PresetClear();
                Trigs.rgTrig[i].PresetAdd("Input");
                Trigs.rgTrig[i].PresetAddTriggers(0);
            } // for (i)
            // Only the first cTrig triggers become children, so cTrig must not exceed the four
            // slots in rgTrig; the remaining values keep their presets but are not listed.
            Trigs.BClear();
            for (int i = 0; i < OOControl.instinfo->cTrig; ++i) Trigs.BAdd(Trigs.rgTrig[i]);
        } /* OODevice.OnEventDevice */

        /* -------------------------------------------------------- */
        private unsafe void OnEventTrigger() {
            // Trigger i goes to slot 1 + i, so entries 1 to 4 of rgrginstTrigSrc are written and
            // entry 0 is left as is. Each text is converted by TrigSrcFromText; for example, the
            // first trigger's text is stored at index 1.
            for (int i=0; i<Trigs.rgTrig.Length; ++i) OOControl.cfginst->rgrginstTrigSrc[1 + i] = OOControl.TrigSrcFromText(Trigs.rgTrig[i].Text);
        } /* OODevice.OnEventTrigger */

        /* -------------------------------------------------------- */
        public override /* volatile */ unsafe string get_Text(string sz) {
            if (SzEq(sz, "Device")) return OOControl.DeviceName;
            if (SzEq(sz, "Name")) return OOControl.UserName;
            if (SzEq(sz, "SN")) return OOControl.DeviceSN;
            // A nonzero fUSBPower reads as OFF, matching get_Value, which returns 1 for the same
            // state.
            if (SzEq(sz, "Switch")) return (0 != OOControl.stsinst->fUSBPower) ? "OFF" : "ON";
            // Values are rounded for display and given a unit, so a Vusb of 5.01234 becomes "5.012
            // V". Unknown names give an empty string.
            if (SzEq(sz, "Voltage")) return Math.Round((double)OOControl.stsinst->Vusb, 3) + " V";
            if (SzEq(sz, "Current")) return Math.Round((double)OOControl.stsinst->Iusb, 5) + " A";
            if (SzEq(sz, "Temperature")) return Math.Round((double)OOControl.stsinst->Temp, 2) + " C";
            return "";
        } /* OODevice.get_Text */

        /* -------------------------------------------------------- */
        public override unsafe double get_Value(string sz) {
            
                // These are the raw, unrounded status readings; names without a numeric form, such
                // as Device, Name or SN, give NaN.
                if (SzEq(sz, "Switch")) return (0 != OOControl.stsinst->fUSBPower) ? 1 : 0;
                if (SzEq(sz, "Voltage")) return OOControl.stsinst->Vusb;
                if (SzEq(sz, "Current")) return OOControl.stsinst->Iusb;
                if (SzEq(sz, "Temperature")) return OOControl.stsinst->Temp;
                return Double.NaN;
             // get
        } /* OODevice.this */

        /* -------------------------------------------------------- */
        private void UnhookDevice() {
            // The same delegate instance that the constructor attached is detached.
            OOControl.EventDevice -= this.pEventDevice;
        } /* OODevice.UnhookDevice */

        /* -------------------------------------------------------- */
        private void DisposeCore(bool a) {
            // Detaching matters because OOControl.EventDevice would otherwise still invoke
            // OnEventDevice on this object after disposal. The base still disposes in the finally
            // block if the detach throws.
            if (a) {
                try {
                    UnhookDevice();
                } finally {
                    base.Dispose(true);
                } // finally
            } else {
                base.Dispose(false);
            } // if
        } /* DisposeCore */
        protected override /* volatile */ void Dispose([MarshalAs(UnmanagedType.U1)] bool a) { DisposeCore(a); }
    } /* OODevice */
}
