using System;

namespace Instrumentation
{
    /// <summary>
    /// Value shown on the static I/O panel; each instance is tied to the shared digital bus passed
    /// in.
    /// </summary>
    public class OOSioNumber : OOValue
    {
        public OOSioNumber(OODigBus Bus, string sz)
            : base(TValueStyle.Full, TPresetStep.StepNone, "")
        {
            Name = sz;
            SetBus(Bus);
        }
    }

    public partial class OOSioCtrl : OOBat
    {
        public OOSioNumber OE;
        public OOSioNumber Val;
        public OOSioNumber State;
        private OODigBus Bus;
        unsafe _CFGSIO* pcfg;
        unsafe _STSSIO* psts;
        SimpleEvent pEventDevice;
        SimpleEventObject pEventMaster;
        System.Windows.Forms.Form frm;
        OOBatWrk wrk;
        SimpleEvent pEventConfig;

        public event SimpleEvent EventConfig;
        public event SimpleEvent EventView;

        public unsafe OOSioCtrl(System.Windows.Forms.Form frm, OOBatWrk wrk)
        {
            //StaticIO
            this.frm = frm;
            this.wrk = wrk;

            this.Name = "StaticIO";
            this.LName = this.Name;

            // Config and status records are 16 native bytes each, zeroed, then stamped with their
            // size at offset 0 and the value 2 at offset 4 before any field is used.
            this.pcfg = (_CFGSIO*)Utils.Instance.@new(16);
            Utils.Instance.memset(this.pcfg, 0, 16);
            *(int*)this.pcfg = 16;
            *(int*)((int)this.pcfg + 4) = 2;

            this.psts = (_STSSIO*)Utils.Instance.@new(16);
            Utils.Instance.memset(this.psts, 0, 16);
            *(int*)this.psts = 16;
            *(int*)((int)this.psts + 4) = 2;

            Bus = new OODigBus();            
            this.OE = new OOSioNumber(Bus, "OE");
            this.Val = new OOSioNumber(Bus, "Value");
            this.State = new OOSioNumber(Bus, "State");

            State.ReadOnly = true;

            // The config handler is one delegate instance so the same object is attached to both
            // OE and Val.
            this.pEventConfig = new SimpleEvent(OnEventConfig);
            
            this.pEventDevice = new SimpleEvent(this.OnEventDevice);
            OOControl.EventDevice += this.pEventDevice;
            this.pEventMaster = new SimpleEventObject(this.OnEventMaster);
            OOControl.EventMaster += this.pEventMaster;

            // Only OE and Val push changes to the device; State is read-only and has no handler.
            OE.Event += pEventConfig;
            Val.Event += pEventConfig;

            // Called once here so the panel starts in step with the device before its values are
            // registered.
            OnEventDevice();

            BAdd(OE);
            BAdd(Val);
            BAdd(State);

            BAddCmd("Read");
            BAddCmd("Count");
        }        

        public void OnEventConfig()
        {
            Write();
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
        }

        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            // Saved settings are ignored: outputs always come back as 0 on load.
            OE.Value = 0;
            Val.Value = 0;
        }

        public override string get_Text(string sz)
        {
            
                if( SzEq(sz, "Read") )
                {
                    // When the worker is not executing, Read is skipped and the getter falls
                    // through to "1".
                    if( wrk.Execute ) return Read().ToString();
                }
                else if( SzEq(sz, "Count") )
                {
                    int c = Bus.PinsCount;
                    return c.ToString();
                }
                // Any other key, including an unknown one, answers "1".
                return "1";
            
        }

        #region IDisposable Members

        /// <summary>
        /// Managed teardown runs first; base disposal still runs if it throws.
        /// </summary>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try
                {
                    DtorOnly();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #endregion


    }
}
