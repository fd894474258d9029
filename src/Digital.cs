/*
 * Drives a device's static digital I/O from three numbers that share one bus. OE and Value are
 * sent to the device whenever either raises its event, and State is filled by reading the input
 * levels. Writes go through a native 16-byte config block and reads through a native status block;
 * the control owns both and frees them on disposal. One control at a time holds the I/O, recorded
 * in OOControl.MasterSio. Taking or releasing it raises OOControl's master event so other controls
 * refresh their view, and a device event resizes the bus and may send the outputs again.
 */
using System;

namespace Instrumentation
{
    public class OOSioNumber : OOValue
    {
        /// <summary>
        /// Each control passes its one bus to all three of its numbers.
        /// </summary>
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
        /// <summary>
        /// Allocated in the constructor and set back to null in DtorOnly; Write and Read check for
        /// null, so after disposal they do nothing.
        /// </summary>
        unsafe _CFGSIO* pcfg;
        unsafe _STSSIO* psts;
        /// <summary>
        /// The delegates are kept in fields so DtorOnly can remove these exact instances from
        /// OOControl's static events.
        /// </summary>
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

            // Both blocks are zeroed, then their first int is set to the block size, 16, and their
            // second int to 2.
            this.pcfg = (_CFGSIO*)Module1.@new(16);
            Module1.memset(this.pcfg, 0, 16);
            *(int*)this.pcfg = 16;
            *(int*)((byte*)this.pcfg + 4) = 2;

            this.psts = (_STSSIO*)Module1.@new(16);
            Module1.memset(this.psts, 0, 16);
            *(int*)this.psts = 16;
            *(int*)((byte*)this.psts + 4) = 2;

            Bus = new OODigBus();            
            this.OE = new OOSioNumber(Bus, "OE");
            this.Val = new OOSioNumber(Bus, "Value");
            this.State = new OOSioNumber(Bus, "State");

            // State is only filled by Read. Only OE and Val hook pEventConfig, so only they
            // trigger a Write.
            State.ReadOnly = true;

            this.pEventConfig = new SimpleEvent(OnEventConfig);
            
            this.pEventDevice = new SimpleEvent(this.OnEventDevice);
            OOControl.EventDevice += this.pEventDevice;
            this.pEventMaster = new SimpleEventObject(this.OnEventMaster);
            OOControl.EventMaster += this.pEventMaster;

            OE.Event += pEventConfig;
            Val.Event += pEventConfig;

            // Runs after the blocks and numbers exist, because it sets the pin count and, when
            // there is a window, may call Write, which needs pcfg.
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

        /// <summary>
        /// Nothing is stored, and loading resets both outputs to 0 instead of restoring them.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            OE.Value = 0;
            Val.Value = 0;
        }

        public override string get_Text(string sz)
        {
            
                // "Read" returns the input levels only while wrk.Execute is true; otherwise it
                // falls through to "1", as any unknown name does. For example, "Count" with 8 pins
                // returns "8".
                if( SzEq(sz, "Read") )
                {
                    if( wrk.Execute ) return Read().ToString();
                }
                else if( SzEq(sz, "Count") )
                {
                    int c = Bus.PinsCount;
                    return c.ToString();
                }
                return "1";
            
        }

        /// <summary>
        /// Sends output enable and value to the device and takes the static I/O for this
        /// instance; the other instruments are told when it changes hands.
        /// </summary>
        public unsafe void Write()
        {
            // Nothing is sent and ownership does not change while all is stopped or after
            // disposal.
            if (OOControl.StopAll || pcfg == null)
                return;
            pcfg->fsOE = (uint)OE.Value;
            pcfg->fsOut = (uint)Val.Value;
            // Ownership is tested before it is assigned, so the master event fires only when the
            // I/O changes hands, not on every write.
            bool fEvent = OOControl.MasterSio != this;
            OOControl.MasterSio = this;
            if (fEvent)
                OOControl.DoEventMaster(this);
            Module1.FDinstSioCfg(1, pcfg);
        }

        /// <summary>
        /// Reads the levels of the pins into State and returns them.
        /// </summary>
        public unsafe uint Read()
        {
            // A result of 0 can mean disposal, a failed status call or all pins low; on failure
            // State keeps its old value.
            if (psts == null || Module1.FDinstSioSts(1, psts) == 0)
                return 0;
            State.Value = psts->fsIn;
            return psts->fsIn;
        }

        // the bus follows the device's digital lines; the outputs are sent again
        unsafe void OnEventDevice()
        {
            // When nothing is connected the bus has 0 pins.
            Bus.PinsCount = OOControl.IsConnected ? OOControl.dinstinfo->cPatternLines : 0;
            SimpleEvent ev = EventConfig;
            if (ev != null)
                ev();
            // the script's model (no window) sends its outputs with its own commands
            if (frm != null && (OOControl.MasterSio == null || OOControl.MasterSio == this))
                Write();
        }

        // another instrument took the static I/O or gave it back: the view shows it
        void OnEventMaster(object o)
        {
            // Write raises this event with this control as the sender, so the control ignores its
            // own change.
            if (o == this)
                return;
            SimpleEvent ev = EventView;
            if (ev != null)
                ev();
        }

        // unhooks the events, releases the device if this instance holds it and frees the blocks
        unsafe void DtorOnly()
        {
            if (pEventDevice != null)
                OOControl.EventDevice -= pEventDevice;
            pEventDevice = null;
            if (pEventMaster != null)
                OOControl.EventMaster -= pEventMaster;
            pEventMaster = null;
            OE.Event -= pEventConfig;
            Val.Event -= pEventConfig;
            // Passing 0 releases the device's static I/O. The control then clears the holder and
            // notifies the others.
            if (OOControl.MasterSio == this)
            {
                Module1.FDinstSioCfg(1, 0);
                OOControl.MasterSio = null;
                OOControl.DoEventMaster(this);
            }
            if (pcfg != null)
                Module1.delete(pcfg);
            // Set to null after delete so a second call does not free the block again.
            pcfg = null;
            if (psts != null)
                Module1.delete(psts);
            psts = null;
            OE.Dispose();
            Val.Dispose();
            State.Dispose();
            frm = null;
        }

        #region IDisposable Members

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
                    // Runs in finally, so the base disposal happens even if DtorOnly throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #endregion


    }
}
