/*
 * Models a logic-analyser channel that is either one signal or a group of pins whose bits are
 * packed into per-sample words. DoInt fills rgdwData and rgdwMask from the raw sample words
 * rgdwVal and rgdwZet, using the pin numbers in Pins and the Bus endianness. Data2Text, Data and
 * DataMask then read either a single pin bit or a packed word for one sample. Insert and the
 * removal methods edit Pins and wire each pin's view and config events back into this channel, so
 * a change to any pin reaches the channel's listeners. Settings round-trip through AppSettings
 * keys under a caller-supplied prefix.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace Instrumentation
{
    public abstract partial class OODigChannel : OODigPin
    {
        private SimpleEventObject eventParam;

        public event SimpleEventObject EventParam
        {
            add
            {
                // Lock-free subscribe: build the combined delegate from a snapshot and swap it in
                // only if the field still holds that snapshot; otherwise retry with the value
                // another thread stored.
                SimpleEventObject simpleEventObject = eventParam;
                SimpleEventObject simpleEventObject2;
                do
                {
                    simpleEventObject2 = simpleEventObject;
                    simpleEventObject = Interlocked.CompareExchange(ref eventParam, (SimpleEventObject)Delegate.Combine(simpleEventObject2, value), simpleEventObject);
                }
                while (simpleEventObject != simpleEventObject2);
            }
            remove
            {
                // Same compare-and-swap retry as add, with Delegate.Remove, so concurrent
                // unsubscribes are not lost.
                SimpleEventObject simpleEventObject = eventParam;
                SimpleEventObject simpleEventObject2;
                do
                {
                    simpleEventObject2 = simpleEventObject;
                    simpleEventObject = Interlocked.CompareExchange(ref eventParam, (SimpleEventObject)Delegate.Remove(simpleEventObject2, value), simpleEventObject);
                }
                while (simpleEventObject != simpleEventObject2);
            }
        }

        protected void raise_EventParam(object value0)
        {
            // Copying the field to a local first means a concurrent removal of the last handler
            // cannot null it between the check and the call.
            SimpleEventObject simpleEventObject = eventParam;
            if (simpleEventObject != null)
            {
                simpleEventObject(value0);
            }
        }

        private SimpleEventObjInt eventPinAdd;

        public event SimpleEventObjInt EventPinAdd
        {
            add
            {
                SimpleEventObjInt simpleEventObjInt = eventPinAdd;
                SimpleEventObjInt simpleEventObjInt2;
                do
                {
                    simpleEventObjInt2 = simpleEventObjInt;
                    simpleEventObjInt = Interlocked.CompareExchange(ref eventPinAdd, (SimpleEventObjInt)Delegate.Combine(simpleEventObjInt2, value), simpleEventObjInt);
                }
                while (simpleEventObjInt != simpleEventObjInt2);
            }
            remove
            {
                SimpleEventObjInt simpleEventObjInt = eventPinAdd;
                SimpleEventObjInt simpleEventObjInt2;
                do
                {
                    simpleEventObjInt2 = simpleEventObjInt;
                    simpleEventObjInt = Interlocked.CompareExchange(ref eventPinAdd, (SimpleEventObjInt)Delegate.Remove(simpleEventObjInt2, value), simpleEventObjInt);
                }
                while (simpleEventObjInt != simpleEventObjInt2);
            }
        }

        protected void raise_EventPinAdd(object value0, int value1)
        {
            SimpleEventObjInt simpleEventObjInt = eventPinAdd;
            if (simpleEventObjInt != null)
            {
                simpleEventObjInt(value0, value1);
            }
        }

        private SimpleEventObjInt eventPinRem;

        public event SimpleEventObjInt EventPinRem
        {
            add
            {
                SimpleEventObjInt simpleEventObjInt = eventPinRem;
                SimpleEventObjInt simpleEventObjInt2;
                do
                {
                    simpleEventObjInt2 = simpleEventObjInt;
                    simpleEventObjInt = Interlocked.CompareExchange(ref eventPinRem, (SimpleEventObjInt)Delegate.Combine(simpleEventObjInt2, value), simpleEventObjInt);
                }
                while (simpleEventObjInt != simpleEventObjInt2);
            }
            remove
            {
                SimpleEventObjInt simpleEventObjInt = eventPinRem;
                SimpleEventObjInt simpleEventObjInt2;
                do
                {
                    simpleEventObjInt2 = simpleEventObjInt;
                    simpleEventObjInt = Interlocked.CompareExchange(ref eventPinRem, (SimpleEventObjInt)Delegate.Remove(simpleEventObjInt2, value), simpleEventObjInt);
                }
                while (simpleEventObjInt != simpleEventObjInt2);
            }
        }

        protected void raise_EventPinRem(object value0, int value1)
        {
            SimpleEventObjInt simpleEventObjInt = eventPinRem;
            if (simpleEventObjInt != null)
            {
                simpleEventObjInt(value0, value1);
            }
        }

        /// <summary>
        /// Member pins of a group channel, in bit order; DoInt, Data and Names index into this
        /// list.
        /// </summary>
        public OODigPins Pins;

        /// <summary>
        /// Signal means the channel is one pin read through Pin; any other value makes it a group
        /// whose value comes from rgdwData.
        /// </summary>
        public TIntType IntType;

        public OODigBus Bus;

        public int cdwDataAlloc;

        /// <summary>
        /// Number of samples in the buffers; every sample index is checked against it.
        /// </summary>
        public int cdwData;

        /// <summary>
        /// Samples up to this count are readable through Data and DataMask, which check it in
        /// addition to cdwData.
        /// </summary>
        public int cdwDataValid;

        public int dwDiv;

        public int dwAfter;

        /// <summary>
        /// One word per sample, where bit n holds the level of pin number n.
        /// </summary>
        public unsafe uint *rgdwVal;

        /// <summary>
        /// One word per sample, laid out like rgdwVal; a set bit is reported as "Z" and takes
        /// precedence over the level bit.
        /// </summary>
        public unsafe uint *rgdwZet;

        public unsafe uint *rgdwNoise;

        /// <summary>
        /// Packed group values built by DoInt, one word per sample, with bit p taken from the p-th
        /// member pin.
        /// </summary>
        public unsafe uint *rgdwData;

        /// <summary>
        /// Packed Z bits built by DoInt alongside rgdwData, with the same bit layout.
        /// </summary>
        public unsafe uint *rgdwMask;

        public uint dwMskPin;

        public uint dwMskData;

        protected bool iExpanded;

        protected bool iAnalogShow;

        protected int iAnalogHeight;

        protected bool iAnalogSelected;

        /// <summary>
        /// Handler attached to every inserted pin's EventConfig; it re-raises this channel's
        /// EventConfig.
        /// </summary>
        protected SimpleEvent pEventConfig;

        /// <summary>
        /// Handler attached to every inserted pin's EventView; it re-raises this channel's
        /// EventView.
        /// </summary>
        protected SimpleEvent pEventView;

        protected OOBatWrk wrk;

        public abstract void MakeBus();

        public abstract string Data2Text(uint v1, uint z1);

        public abstract void DoPinNames();

        public OODigChannel(OOBatWrk wrk)
        {
            // If any step throws, the finally block disposes the partly built object before the
            // exception leaves the constructor.
            bool constructed = false;
            try
            {
                this.wrk = wrk;
                TextOnly = true;
                NoValue = true;
                IntType = TIntType.Signal;
                BAdd(Pin0);
                Bus = new OODigBus();
                // iAnalogHeight starts at 0, so this set goes through the property, changes the
                // value and raises EventView once.
                AnalogHeight = 50;
                iHeight = 26;
                iExpanded = true;
                pEventConfig = new SimpleEvent(DoEventConfig);
                pEventView = new SimpleEvent(DoEventView);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        public override int Pin
        {
            set
            {
                // Group channels have no single pin: the setter ignores the value and the getter
                // reports -1.
                if (IntType == TIntType.Signal)
                {
                    base.Pin = value;
                }

            }
            get
            {
                if (IntType == TIntType.Signal)
                {
                    return base.Pin;
                }

                return -1;
            }
        }

        public int PinCount
        {
            get
            {
                if (Pins != null)
                {
                    return Pins.Count;
                }

                return 0;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("PPin")]
        public OODigPin this[int i]
        {
            get
            {
                // A negative index returns the channel itself, so callers can use -1 for the whole
                // channel and 0.. for member pins; any index at or beyond PinCount gives null.
                if (i < 0)
                {
                    return this;
                }

                if (i < PinCount)
                {
                    return Pins[i];
                }

                return null;
            }
        }

        public bool AnalogSelected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return iAnalogSelected;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // AnalogSelected, AnalogShow, AnalogHeight and Expanded all raise EventView only
                // when the stored value actually changes, so repeated sets of the same value send
                // no notification.
                if (iAnalogSelected != value)
                {
                    iAnalogSelected = value;
                    raise_EventView();
                }

            }
        }

        public bool AnalogShow
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return iAnalogShow;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (iAnalogShow != value)
                {
                    iAnalogShow = value;
                    raise_EventView();
                }

            }
        }

        public int AnalogHeight
        {
            set
            {
                if (iAnalogHeight != value)
                {
                    iAnalogHeight = value;
                    raise_EventView();
                }

            }
            get
            {
                return iAnalogHeight;
            }
        }

        public virtual unsafe void DoInt()
        {
            if (Pins != null)
            {
                // Both output buffers are zeroed first, so a sample whose source buffer is null is
                // left as 0 rather than holding old values.
                if (rgdwData != null)
                {
                    Module1.memset((void *)rgdwData, 0, (uint)(cdwData * 4));
                }

                if (rgdwMask != null)
                {
                    Module1.memset((void *)rgdwMask, 0, (uint)(cdwData * 4));
                }

                // Pin numbers are read once into an array so the inner loops do not call
                // Pins[p].Pin for every sample.
                int count = Pins.Count;
                int[] pinNumbers = new int[count];
                for (int p = 0; p < count; p++)
                {
                    pinNumbers[p] = Pins[p].Pin;
                }

                bool littleEndian = Bus.Endianness == 0;
                for (int sample = 0; sample < cdwData; sample++)
                {
                    if (rgdwVal != null && rgdwData != null)
                    {
                        uint data = 0u;
                        for (int p = 0; p < count; p++)
                        {
                            // Endianness 0 puts the first pin in bit 0; otherwise the first pin
                            // goes to the top bit. For pins [5, 2] and a sample with bit 5 set and
                            // bit 2 clear, little-endian gives 1 and the other order gives 2.
                            int bit = littleEndian ? p : count - p - 1;
                            data |= (rgdwVal[sample] >> pinNumbers[p] & 1u) << bit;
                        }

                        rgdwData[sample] = data;
                    }

                    if (rgdwZet != null && rgdwMask != null)
                    {
                        uint mask = 0u;
                        for (int p = 0; p < count; p++)
                        {
                            int bit = littleEndian ? p : count - p - 1;
                            // The mask word is packed exactly like the data word, so bit p of
                            // rgdwMask marks Z for the pin whose value is bit p of rgdwData.
                            mask |= (rgdwZet[sample] >> pinNumbers[p] & 1u) << bit;
                        }

                        rgdwMask[sample] = mask;
                    }
                }
            }
        }

        public unsafe string Data2Text(int i)
        {
            string result;
            // Out-of-range indexes and missing buffers give an empty string, not an exception.
            if (i >= 0 && i < cdwData)
            {
                if (IntType == TIntType.Signal)
                {
                    if (rgdwVal != null && Pin >= 0)
                    {
                        // The Z bit is checked before the level bit, so a pin that has both set
                        // reads as "Z".
                        if (rgdwZet != null && (rgdwZet[i] >> Pin & 1u) != 0)
                        {
                            result = "Z";
                        }
                        else if ((rgdwVal[i] >> Pin & 1u) != 0)
                        {
                            result = "1";
                        }
                        else
                        {
                            result = "0";
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
                else if (rgdwData != null)
                {
                    uint z;
                    // With no mask buffer the abstract formatter is given 0, meaning no bits are
                    // Z.
                    if (rgdwMask != null)
                    {
                        z = rgdwMask[i];
                    }
                    else
                    {
                        z = 0u;
                    }

                    result = Data2Text(rgdwData[i], z);
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                result = "";
            }

            return result;
        }

        public unsafe string Data(int i, int p)
        {
            string result;
            // A negative pin index formats the whole channel via Data2Text(i); p from 0 upward
            // selects one member pin's bit.
            if (p >= 0)
            {
                if (rgdwVal != null && i >= 0 && i < cdwData && i < cdwDataValid && Pins != null && p < Pins.Count)
                {
                    // p is a position in Pins, while pin is the bit number inside rgdwVal that
                    // this member reads.
                    int pin = Pins[p].Pin;
                    if (pin >= 0)
                    {
                        if (rgdwZet != null && (rgdwZet[i] >> pin & 1u) != 0)
                        {
                            result = "Z";
                        }
                        else if ((rgdwVal[i] >> pin & 1u) != 0)
                        {
                            result = "1";
                        }
                        else
                        {
                            result = "0";
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                result = Data2Text(i);
            }

            return result;
        }

        public string Names(int p, [MarshalAs(UnmanagedType.U1)] bool fName2)
        {
            string result;
            // The negative codes select channel-level labels: -1 and -3 both give the plain name,
            // and -2 gives the name with "(Analog)" on a second line.
            if (p == -1)
            {
                result = Name;
            }
            else if (p == -2)
            {
                result = Name + Environment.NewLine + "(Analog)";
            }
            else if (p == -3)
            {
                result = Name;
            }
            else if (Pins != null && p >= 0 && p < Pins.Count)
            {
                // fName2 prefixes the pin's name with the channel name, for example "Data D3" when
                // the channel is Data and the pin is D3.
                if (fName2)
                {
                    result = Name + " " + Pins[p].Name;
                }
                else
                {
                    result = Pins[p].Name;
                }
            }
            else
            {
                result = "";
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DataMask(int i, uint *d, uint *m)
        {
            *d = 0u;
            *m = 0u;
            // Both outputs are set to 0 before any check, so a false result still leaves defined
            // values.
            bool result;
            if (i >= 0 && i < cdwData && i < cdwDataValid)
            {
                // A signal channel returns just its own pin's bit in d and its Z bit in m; a group
                // returns the whole packed word and mask for the sample.
                if (IntType == TIntType.Signal)
                {
                    if (rgdwVal != null && Pin >= 0)
                    {
                        if (rgdwZet != null)
                        {
                            *m = rgdwZet[i] >> Pin & 1u;
                        }

                        *d = rgdwVal[i] >> Pin & 1u;
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else if (rgdwData != null)
                {
                    *d = rgdwData[i];
                    if (rgdwMask != null)
                    {
                        *m = rgdwMask[i];
                    }

                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DataMask(int i, int ip, uint *d, uint *m)
        {
            bool result;
            // A negative pin index delegates to the whole-channel overload, which also clears the
            // outputs; otherwise the outputs are cleared here.
            if (ip >= 0)
            {
                *d = 0u;
                *m = 0u;
                if (i >= 0 && i < cdwData && i < cdwDataValid && rgdwVal != null && Pins != null && ip < Pins.Count)
                {
                    int pin = Pins[ip].Pin;
                    // Only pin numbers 0 to 31 are accepted, since each fits as a bit position
                    // within one 32-bit sample word.
                    if (pin >= 0 && pin <= 31)
                    {
                        if (rgdwZet != null)
                        {
                            *m = rgdwZet[i] >> pin & 1u;
                        }

                        *d = rgdwVal[i] >> pin & 1u;
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = DataMask(i, d, m);
            }

            return result;
        }

        public bool AnySelected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int index = 0;
                // Pins is checked for null on each pass, so a channel without a pin list reports
                // false.
                while (Pins != null && index < Pins.Count)
                {
                    if (Pins[index].Selected)
                    {
                        return true;
                    }

                    index++;
                }

                return false;
            }
        }

        /// <summary>
        /// These two methods are the targets of pEventConfig and pEventView, turning a pin's
        /// notification into one from this channel.
        /// </summary>
        public void DoEventConfig()
        {
            raise_EventConfig();
        }

        public void DoEventView()
        {
            raise_EventView();
        }

        public bool Expanded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return iExpanded;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (iExpanded != value)
                {
                    iExpanded = value;
                    raise_EventView();
                }

            }
        }

        public bool IsGroup
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return IntType != TIntType.Signal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Insert(int idx, OODigPin p)
        {
            // A negative index means append at the end, for example -1 on a channel with 3 pins
            // becomes 3.
            if (idx < 0)
            {
                idx = Pins.Count;
            }

            bool result;
            // If the pin just before the insert point is Static, it is reused by taking the new
            // pin number instead of growing the list; with 3 pins and idx 3, Pins[2] gets p.Pin
            // when Pins[2] is Static.
            if (idx > 0 && idx <= Pins.Count && Pins[idx - 1].Static)
            {
                Pins[idx - 1].Pin = p.Pin;
                DoEventView();
                result = true;
            }
            else if (!Static)
            {
                // After insertion the pin is marked non-static and subscribed to this channel's
                // handlers, then listeners hear EventPinAdd with the index before EventConfig, and
                // pin names are refreshed last.
                Pins.Insert(idx, p);
                p.Static = false;
                p.EventView += pEventView;
                p.EventConfig += pEventConfig;
                raise_EventPinAdd(this, idx);
                raise_EventConfig();
                DoPinNames();
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Insert(int idx, int pin)
        {
            OODigPin newPin = null;
            bool result;
            // Same Static-pin reuse as the other overload; a negative idx is passed through, and
            // the other overload turns it into an append.
            if (idx > 0 && idx <= Pins.Count && Pins[idx - 1].Static)
            {
                Pins[idx - 1].Pin = pin;
                DoEventView();
                result = true;
            }
            else if (!Static)
            {
                // The new pin takes the channel's colours before the object-based Insert adds it
                // and subscribes to it.
                newPin = new OODigPin();
                newPin.Pin = pin;
                newPin.BackColor = BackColor;
                newPin.ForeColor = ForeColor;
                result = Insert(idx, newPin);
            }
            else
            {
                result = false;
            }

            return result;
        }

        public void RemSelected()
        {
            int index = 0;
            while (Pins != null && index < Pins.Count)
            {
                // The index advances only past unselected pins; after Rem the same index is
                // examined again, so the pin that now sits there is not skipped.
                if (Pins[index].Selected)
                {
                    Rem(index, true);
                }
                else
                {
                    index++;
                }
            }
        }

        public void RemAll()
        {
            if (Pins != null)
            {
                // Removes from the front until the list is empty, each time through Rem with the
                // same flag that RemSelected uses.
                while (Pins.Count != 0)
                {
                    Rem(0, true);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsPin(int l)
        {
            // With a pin list only member pins are searched; without one, the channel's own Pin is
            // compared, which is -1 for a group type.
            if (Pins != null)
            {
                int index = 0;
                while (index < Pins.Count)
                {
                    if (Pins[index].Pin == l)
                    {
                        return true;
                    }

                    index++;
                }
            }
            else if (Pin == l)
            {
                return true;
            }

            return false;
        }

        public void ClearSelection()
        {
            // Clears the selection on the channel and on each of its member pins.
            Selected = false;
            ClearSelectedPins();
        }

        public void ClearSelectedPins()
        {
            int index = 0;
            while (Pins != null && index < Pins.Count)
            {
                Pins[index].Selected = false;
                index++;
            }
        }

        /// <summary>
        /// Empty virtual hook; subclasses may override it, and this class does nothing here.
        /// </summary>
        public virtual void EventDevice()
        {
        }

        public string IntTypeText()
        {
            string result;
            // Maps each known TIntType to a display label, with an empty string for any other
            // value.
            if (IntType == TIntType.Signal)
            {
                result = "Signal";
            }
            else if (IntType == TIntType.Bus)
            {
                result = "Bus";
            }
            else if (IntType == TIntType.Parallel)
            {
                result = "Parallel";
            }
            else if (IntType == TIntType.SPI)
            {
                result = "SPI";
            }
            else if (IntType == TIntType.I2C)
            {
                result = "I2C";
            }
            else if (IntType == TIntType.UART)
            {
                result = "UART";
            }
            else
            {
                result = "";
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanInsert()
        {
            bool result;
            // Only Bus and Parallel groups accept more pins: Bus up to 32 and Parallel up to 34. A
            // Bus with 31 pins returns true and one with 32 returns false; every other type
            // returns false.
            if (IntType == TIntType.Bus && Pins != null && Pins.Count < 32)
            {
                result = true;
            }
            else if (IntType == TIntType.Parallel && Pins != null && Pins.Count < 34)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            // All keys share the szKey prefix, for example "ch1.analog.height", and LoadSettings
            // reads the same names.
            cfg.Set(szKey + ".name", Name);
            base.SaveSettings(cfg, szKey);
            cfg.Set(szKey + ".analog.expanded", Expanded);
            cfg.Set(szKey + ".analog.show", AnalogShow);
            cfg.Set(szKey + ".analog.height", AnalogHeight);
            cfg.Set(szKey + ".analog.selected", AnalogSelected);
            cfg.Set(szKey + ".format", (int)Bus.Format);
            cfg.Set(szKey + ".lsb", Bus.LSB);
            cfg.Set(szKey + ".endianness", Bus.Endianness);
        }

        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgStyle)
        {
            // Name is loaded before the base settings, matching the save order, and a missing name
            // becomes "unnamed".
            Name = cfg.Get(szKey + ".name", "unnamed");
            base.LoadSettings(cfg, szKey, cfgStyle);
            // Each value is set through its property, so every changed value raises EventView on
            // its own before the unconditional DoEventView at the end.
            Expanded = cfg.Get(szKey + ".analog.expanded", true);
            // A missing format key falls back to the TPatFormat with numeric value 1, and missing
            // LSB and endianness default to 0, which DoInt reads as little-endian.
            Bus.Format = (TPatFormat)cfg.Get(szKey + ".format", 1);
            Bus.LSB = cfg.Get(szKey + ".lsb", 0);
            Bus.Endianness = cfg.Get(szKey + ".endianness", 0);
            AnalogShow = cfg.Get(szKey + ".analog.show", false);
            AnalogHeight = cfg.Get(szKey + ".analog.height", 50);
            AnalogSelected = cfg.Get(szKey + ".analog.selected", false);
            DoEventView();
        }

        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            // With no separate style source, the same AppSettings serves as both the value source
            // and the style source.
            LoadSettings(cfg, szKey, cfg);
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                // The cleanup in ReleasePins() runs first, and the finally block makes sure base disposal
                // happens even if that cleanup throws.
                try
                {
                    ReleasePins();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Only disposal with a true argument runs ReleasePins; a false argument just
                // forwards to the base class.
                base.Dispose(false);
            }
        }
    }
}
