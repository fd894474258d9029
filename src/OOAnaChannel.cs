/*
 * Turns the raw per-sample pin words of a logic capture into decoded values for one channel, as a
 * plain bus, a clocked parallel bus, SPI, I2C or UART. Each mode keeps its own pin group and
 * settings. DoIntType points Pins at the group for the current IntType, DoPinNames sizes and names
 * the pins and derives dwMskData, and DoInt walks rgdwVal to fill the parallel arrays rgdwData and
 * rgdwMask with one entry per sample. Data2Text then turns a data/mask pair into display text by
 * reading flag bits that DoInt packs into the mask. LoadSettings and DoClone both end in
 * DoIntType, so decoding is redone after a reload or copy, while DataInfo and TimeOfSample map
 * between sample indices and time through the capture record pdat.
 */
using System;
using System.Drawing;
using System.Xml.XPath;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OOAnaChannel : OODigChannel
    {
        /// <summary>
        /// Width in bits of one decoded word: DoPinNames takes it from the pin count for Bus and
        /// Parallel, and DoIntType sets it from SpiBits, 8 or UartBits for the serial modes.
        /// </summary>
        public int IntBits;
        /// <summary>
        /// Display format read by Data2Text; DoPinNames copies it from Bus.Format or from the
        /// current mode's own format field.
        /// </summary>
        public TPatFormat Format;
        /// <summary>
        /// Pin group for plain bus mode; BussAdd inserts at the front, so pins added later take
        /// lower indices.
        /// </summary>
        public OODigPins Buss;

        /// <summary>
        /// Clocked parallel group: data pins sit at indices 0 to Count-3, and Count-2 is taken
        /// everywhere as the data width, leaving out the clock and enable pins.
        /// </summary>
        public OODigPins Parallel;
        public OODigPin ParallelEnable;
        public OODigPin ParallelClock;
        public TPatFormat ParallelFormat;
        /// <summary>
        /// Level (0 or 1) at which the clock counts as active; DoInt latches data on the sample
        /// where the clock leaves this level.
        /// </summary>
        public int ParallelClockActive;
        /// <summary>
        /// Level at which the enable pin lets samples through; samples with enable at the other
        /// level are written with data 0 and mask 0.
        /// </summary>
        public int ParallelEnableActive;
        public OOValue TriggerValue;

        public OODigPins Spi;
        public OODigPin SpiSelect;
        public OODigPin SpiClock;
        public OODigPin SpiData;
        public int SpiSelectActive;
        public int SpiClockActive;
        /// <summary>
        /// Nonzero puts the first received bit in the top bit of the word (MSB first); zero puts it
        /// in bit 0.
        /// </summary>
        public int SpiDir;
        public int SpiBits;
        /// <summary>
        /// Number of clock edges discarded after select becomes active, before the first bit is
        /// taken; it is reloaded at each select release.
        /// </summary>
        public int SpiBitsStart;
        /// <summary>
        /// Number of clock edges discarded after each complete word before the next word starts.
        /// </summary>
        public int SpiBitsStop;
        public TPatFormat SpiFormat;

        public OODigPins I2C;
        public OODigPin I2CClock;
        public OODigPin I2CData;
        public TPatFormat I2CFormat;

        public OODigPins Uart;
        public OODigPin UartData;
        /// <summary>
        /// 0 means no parity bit; 1 to 4 pick the rule DoInt checks the parity bit against: even,
        /// odd, must be 1, must be 0.
        /// </summary>
        public int UartParity;
        public int UartBits;
        public TPatFormat UartFormat;
        /// <summary>
        /// Baud rate in bits per second; DoInt divides the capture sample rate by it to get samples
        /// per bit.
        /// </summary>
        public OOValue UartRate;

        /// <summary>
        /// Left null by the constructor; DataInfo returns false and TimeOfSample returns 0 while
        /// they are null.
        /// </summary>
        public OOValue TimeBase;
        public OOValue TimePosition;

        /// <summary>
        /// Capture record holding the sample rate, divider, total sample count and trigger index
        /// used for UART bit timing and for the time conversions.
        /// </summary>
        private unsafe _DATLOG* pdat;

        /// <summary>
        /// Builds every mode's pin group up front, so switching IntType only changes which group
        /// Pins refers to; each protocol pin gets a default pin number and the view and config
        /// handlers, so edits to it refresh the channel.
        /// </summary>
        public OOAnaChannel(OOBatWrk wrk) : base(wrk)
        {
            // If any step throws before this flag is set, the finally block disposes the base so
            // its resources are released as the exception propagates.
            bool done = false;
            try
            {
                Buss = new OODigPins();
                Parallel = new OODigPins();

                // Pin -1 means unassigned: DoInt treats a negative clock as latch on every enabled
                // sample and a negative enable as always enabled.
                ParallelClock = new OODigPin("CLK", -1);
                Parallel.Add(ParallelClock);
                ParallelEnable = new OODigPin("EN", -1);
                Parallel.Add(ParallelEnable);
                ParallelClock.EventView += pEventView;
                ParallelClock.EventConfig += pEventConfig;
                ParallelEnable.EventView += pEventView;
                ParallelEnable.EventConfig += pEventConfig;

                TriggerValue = new OOValue(TValueStyle.Full, "");
                TriggerValue.SetBus(Bus);

                Spi = new OODigPins();
                // Default pin numbers are 2, 1 and 0 for data, clock and select; LoadSettings and
                // DoClone replace them.
                SpiData = new OODigPin("SDIO", 2);
                Spi.Add(SpiData);
                SpiClock = new OODigPin("SCLK", 1);
                Spi.Add(SpiClock);
                SpiSelect = new OODigPin("CS", 0);
                Spi.Add(SpiSelect);
                SpiData.EventView += pEventView;
                SpiData.EventConfig += pEventConfig;
                SpiClock.EventView += pEventView;
                SpiClock.EventConfig += pEventConfig;
                SpiSelect.EventView += pEventView;
                SpiSelect.EventConfig += pEventConfig;

                // Defaults are select and clock active at level 0, LSB first, 8-bit words in
                // hexadecimal, and no skipped edges.
                SpiSelectActive = 0;
                SpiClockActive = 0;
                SpiDir = 0;
                SpiFormat = TPatFormat.Hexadecimal;
                SpiBits = 8;
                SpiBitsStart = 0;
                SpiBitsStop = 0;

                I2C = new OODigPins();
                I2CClock = new OODigPin("SCL", 1);
                I2C.Add(I2CClock);
                I2CData = new OODigPin("SDA", 0);
                I2C.Add(I2CData);
                I2CClock.EventView += pEventView;
                I2CClock.EventConfig += pEventConfig;
                I2CData.EventView += pEventView;
                I2CData.EventConfig += pEventConfig;
                I2CFormat = TPatFormat.Hexadecimal;

                Uart = new OODigPins();
                UartData = new OODigPin("UART", 0);
                Uart.Add(UartData);
                UartData.EventView += pEventView;
                UartData.EventConfig += pEventConfig;
                UartBits = 8;

                // The rate is limited to 10..10,000,000 and offers the common baud presets; 9600
                // is both the stored default and the starting value.
                UartRate = new OOValue(TValueStyle.Full, TPresetStep.StepNone, "", "ana.uart.rate", "9600");
                UartRate.Name = "Rate";
                UartRate.MinMax(10, 10000000, 1, 1);
                UartRate.PresetAdd(230400);
                UartRate.PresetAdd(115200);
                UartRate.PresetAdd(57600);
                UartRate.PresetAdd(38400);
                UartRate.PresetAdd(28800);
                UartRate.PresetAdd(19200);
                UartRate.PresetAdd(14400);
                UartRate.PresetAdd(9600);
                UartRate.PresetAdd(4800);
                UartRate.PresetAdd(2400);
                UartRate.PresetAdd(1200);
                UartRate.Value = 9600;

                // Names the data column after the channel and labels the axis in seconds;
                // BFunction lists two function signatures, Save and Read, for this channel.
                HasData = Name;
                HasLabel = "Time (s)";
                BFunction = new string[2] { "Save( file_path,*first_sample,*sample_count )", "Read( *first_sample,*sample_count )" };

                // DoPinNames runs only after every group exists, since it decodes and raises
                // EventView.
                EventDevice();
                DoPinNames();
                done = true;
            }
            finally { if (!done) base.Dispose(true); }
        }

        /// <summary>
        /// Switches to plain bus mode over Buss. It neither renames pins nor decodes again;
        /// DoPinNames does that.
        /// </summary>
        public override void MakeBus()
        {
            Pins = Buss;
            IntType = TIntType.Bus;
        }

        public string Decimal2Text(long uData)
        {
            string szBit = "";
            return szBit;
        }

        /// <summary>
        /// Renders one decoded sample. uData is the value and uMask carries the flags DoInt packed:
        /// zero means nothing decoded (X), bit 31 marks a UART break or an I2C error, and bit 30
        /// marks a UART parity error, an SPI skip span or an I2C token. For SPI the low 6 bits
        /// count the bits received.
        /// </summary>
        public override string Data2Text(uint uData, uint uMask)
        {
            string szChr;
            string szData = null;

            szChr = null;
            // Bus mode is tested before the zero-mask case, so a bus sample is formatted by
            // OODigBus.ToText with its own mask.
            if (IntType == TIntType.Bus)
            {
                szChr = OODigBus.ToText(uData, uMask, dwMskData, TPatOutput.PP, Format, IntBits, Bus.Endianness, Bus.LSB);
            }
            else if (uMask == 0)
            {
                szChr = "X";
            }
            else if (IntType == TIntType.UART)
            {
                szData = "";
                // Mask bit 31 on a UART span means the line stayed low for the whole frame.
                if ((uMask & 0x80000000L) != 0)
                {
                    szChr = "BREAK";
                }
                else
                {
                    // The low nibble holds the count of sampled bits, which is nonzero for any
                    // decoded frame. Printable characters from '!' to '}' are also shown as the
                    // character, so 0x41 gives h41[A].
                    if ((uMask & 0x000F) != 0)
                    {
                        szData += "h" + uData.ToString("X2");
                        if (uData >= '!' && uData <= '}')
                        {
                            szData += "[" + Char.ToString((char)uData) + "]";
                        }
                    }
                    // DoInt sets bit 30 when the parity bit fails the UartParity rule.
                    if ((uMask & 0xFFFFFFF0) != 0 && (uMask & 0x40000000) != 0)
                    {
                        szData += " PARITY ERROR";
                    }
                    szChr = szData;
                }
            }
            else if (IntType == TIntType.SPI && (uMask & 0x40000000) != 0)
            {
                // SPI spans of discarded edges (SpiBitsStart/SpiBitsStop) carry bit 30 and show as
                // Skip in every format.
                szChr = "Skip";
            }
            else if (Format == TPatFormat.Binary)
            {
                if (IntType == TIntType.SPI)
                {
                    szChr = "b";

                    // The low 6 bits hold how many bits were clocked in, and bits not yet received
                    // print as U. With IntBits 8 and 5 bits received LSB first, bits 7 to 5 are U,
                    // giving bUUU followed by bits 4..0; MSB first, the low three bits are U
                    // instead.
                    uMask = uMask & 63;
                    for (int i = IntBits - 1; i >= 0; i--)
                    {
                        if ((SpiDir == 0 && i >= uMask) || (SpiDir != 0 && IntBits - i - 1 >= uMask))
                            szChr = szChr + "U";
                        else if ((uData & (1 << i)) == 0)
                            szChr = szChr + "0";
                        else
                            szChr = szChr + "1";
                    }
                }
                else
                {
                    // Non-SPI binary pads to IntBits digits, so 5 with IntBits 4 gives b0101.
                    szChr = "b" + System.Convert.ToString((int)uData, 2).PadLeft(IntBits, '0');
                }
            }
            else if (Format == TPatFormat.Decimal || Format == TPatFormat.DecimalSigned || Format == TPatFormat.DecimalOnes || Format == TPatFormat.DecimalTwos || Format == TPatFormat.Vector)
            {
                // An SPI word cut short by a select release is formatted with only the received
                // bit count and prefixed with "? ".
                if (IntType == TIntType.SPI && (uMask & 63) != IntBits)
                {
                    szChr = ("? ") + OODigBus.ToText(uData, 0, dwMskData, TPatOutput.PP, Format, (int)(uMask & 63), Bus.Endianness, Bus.LSB);
                }
                else
                {
                    szChr = OODigBus.ToText(uData, 0, dwMskData, TPatOutput.PP, Format, IntBits, Bus.Endianness, Bus.LSB);
                }
            }
            else if (Format == TPatFormat.Hexadecimal)
            {
                if (IntType == TIntType.SPI && (uMask & 63) != IntBits)
                {
                    // Hex width is IntBits rounded up to whole nibbles: 8 bits give 2 digits and
                    // 10 bits give 3.
                    szChr = "? h" + System.Convert.ToString((int)uData, 16).ToUpper().PadLeft((IntBits + 3) >> 2, '0');
                }
                else if (IntType == TIntType.I2C)
                {
                    // I2C flags set by DoInt: bit 31 marks an error span, and bit 30 marks a token
                    // coded 1 Start, 2 Stop, 3 ACK, 4 NACK. Bit 29 marks the first byte after a
                    // start, shown as the value above bit 0 plus RD or WR from bit 0.
                    if ((uMask & 0x80000000) != 0)
                    {
                        szChr = "ERROR";
                    }
                    else if ((uMask & 0x40000000) != 0)
                    {
                        if (uData == 1) szChr = "Start";
                        else if (uData == 2) szChr = "Stop";
                        else if (uData == 3) szChr = "ACK";
                        else if (uData == 4) szChr = "NACK";
                        else szChr = "?";
                    }
                    else if ((uMask & 0x20000000) != 0)
                    {
                        if ((uData & 1) != 0) szData = " RD";
                        else szData = " WR";
                        // Example: byte 0xA1 gives h50 RD.
                        szChr = "h" + System.Convert.ToString((long)uData >> 1, 16).ToUpper().PadLeft((IntBits + 3) >> 2, '0') + szData;
                    }
                    else
                    {
                        szChr = "h" + System.Convert.ToString((int)uData, 16).ToUpper().PadLeft((IntBits + 3) >> 2, '0');
                    }
                }
                else
                {
                    szChr = "h" + System.Convert.ToString((int)uData, 16).ToUpper().PadLeft((IntBits + 3) >> 2, '0');
                }
            }
            else
            {
                // Any other format yields an empty string.
                szChr = "";
            }
            return szChr;
        }

        /// <summary>
        /// Recomputes the data width, pin labels and pin mask for the current mode, then decodes
        /// again and raises EventView. SPI, I2C and UART only pick their format here and keep the
        /// IntBits that DoIntType set.
        /// </summary>
        public override void DoPinNames()
        {
            // dwMskPin is rebuilt only from Buss pins; in every other mode it stays 0.
            dwMskPin = 0;

            if (IntType == TIntType.Bus)
            {
                IntBits = Buss.Count;
                Bus.PinsCount = IntBits;
                for (int i = 0; i < Buss.Count; i++)
                {
                    // Labels are bit numbers offset by Bus.LSB. Without wrk they are bracketed and
                    // the end pins get tags: 4 pins, LSB 0, Endianness 0 give [0] LSB, [1], [2],
                    // [3] MSB.
                    if (wrk != null)
                        Buss[i].Name = "" + (i + Bus.LSB) + "";
                    else
                        Buss[i].Name = "[" + (i + Bus.LSB) + "]";

                    // Each assigned pin sets its own bit, so pins 0 and 3 give mask 0x9.
                    if (Buss[i].Pin >= 0) dwMskPin |= 1u << (int)Buss[i].Pin;
                }
                if (wrk == null)
                {
                    if (Buss.Count > 0) Buss[Buss.Count - 1].Name += (Bus.Endianness == 0) ? " MSB" : " LSB";
                    if (Buss.Count > 1) Buss[0].Name += (Bus.Endianness == 0) ? " LSB" : " MSB";
                }
                Format = Bus.Format;
            }
            else if (IntType == TIntType.Parallel)
            {
                int iMax;

                // The data width leaves out the clock and enable pins held at the end of Parallel.
                IntBits = Parallel.Count - 2;
                Bus.PinsCount = IntBits;
                iMax = Parallel.Count - 2;
                for (int i = 0; i < iMax; i++)
                {
                    if (wrk != null)
                        Parallel[i].Name = "" + (i) + "";
                    else
                        Parallel[i].Name = "[" + (i) + "]";
                }
                if (wrk == null)
                {
                    // Parallel labels mark the last data pin MSB and index 0 LSB, matching DoInt,
                    // which puts data pin j into bit j.
                    if (iMax > 0) Parallel[iMax - 1].Name += " MSB";
                    if (iMax > 1) Parallel[0].Name += " LSB";
                }
                // Parallel writes its format into Bus.Format, while Bus mode reads its format from
                // there.
                Format = ParallelFormat;
                Bus.Format = Format;
            }
            else if (IntType == TIntType.SPI)
            {
                Format = SpiFormat;
            }
            else if (IntType == TIntType.I2C)
            {
                Format = I2CFormat;
            }
            else if (IntType == TIntType.UART)
            {
                Format = UartFormat;
            }
            // All-ones mask of IntBits bits: 8 gives 255, and 0 gives 0.
            dwMskData = (uint)((Math.Pow(2.0, IntBits)) - 1);
            // Pin or width changes make the decoded arrays stale, so decoding runs again here
            // before the view is told to refresh.
            DoInt();
            raise_EventView();
        }

        /// <summary>
        /// Selects the active pin group and word width for IntType. Static and IntBits are reset
        /// first, so a mode without a branch is left with no pins and zero width. Bus and Parallel
        /// widths come from their pin counts in DoPinNames, which runs last.
        /// </summary>
        public void DoIntType()
        {
            IntBits = 0;
            Static = false;
            Pins = null;
            if (IntType == TIntType.None)
            {
                // With no protocol the channel is one bit wide, and DoInt falls back to the base
                // decoder.
                IntBits = 1;
            }
            else if (IntType == TIntType.Bus)
            {
                Pins = Buss;
            }
            else if (IntType == TIntType.Parallel)
            {
                Pins = Parallel;
            }
            else if (IntType == TIntType.SPI)
            {
                // The serial protocols set Static; their width comes from SpiBits or UartBits, or
                // is fixed at 8 for I2C bytes.
                Static = true;
                Pins = Spi;
                IntBits = SpiBits;
            }
            else if (IntType == TIntType.I2C)
            {
                Static = true;
                Pins = I2C;
                IntBits = 8;
            }
            else if (IntType == TIntType.UART)
            {
                Static = true;
                Pins = Uart;
                IntBits = UartBits;
            }
            DoPinNames();
        }

        /// <summary>
        /// Fills rgdwData and rgdwMask, one uint per captured sample in rgdwVal, with the decoded
        /// value and mode flags for that sample. Each decoded item is written across the whole span
        /// of samples it covers, so the display can show it as one run.
        /// </summary>
        public override unsafe void DoInt()
        {
            int j, i, iClock, iData, iEnable, iNltChar;
            uint data, mask;

            // Both output arrays are zeroed first, so any sample the decoder never writes reads as
            // mask 0, which Data2Text shows as X.
            if (rgdwData != null) Module1.memset(rgdwData, 0, (uint)(cdwDataAlloc * 4));
            if (rgdwMask != null) Module1.memset(rgdwMask, 0, (uint)(cdwDataAlloc * 4));
            // Without raw samples nothing is decoded, and the arrays stay cleared.
            if (rgdwVal == null || cdwData == 0) return;

            if (IntType == TIntType.None || IntType == TIntType.Bus)
            {
                // Plain and bus channels use the base decoder.
                base.DoInt();
            }
            else if (IntType == TIntType.Parallel) // Parallel 
            {
                int iMax;
                int fsamp;
                bool bclk;
                uint dat = 0;
                bool btmp = false;

                // Without a clock pin, bclk starts true and every enabled sample is latched. With
                // a clock pin, data is latched on the sample where the clock leaves its active
                // level: the previous sample was active and this one is not.
                iMax = Parallel.Count - 2;
                iClock = ParallelClock.Pin;
                iEnable = ParallelEnable.Pin;
                bclk = (iClock < 0) ? true : false;
                for (i = 0; i < cdwData; i++)
                {
                    // fsamp keeps the clock state of the previous enabled sample; bclk is not
                    // updated while enable is inactive.
                    fsamp = bclk ? 1 : 0;
                    if (iEnable < 0 || ((((*(uint*)(rgdwVal + i)) >> iEnable) & 1) == ParallelEnableActive))
                    {
                        if (iClock >= 0)
                        {
                            bclk = ((((*(uint*)(rgdwVal + i)) >> iClock) & 1) == ParallelClockActive) ? true : false;
                        }
                        if (iClock < 0 || (fsamp != 0 && !bclk))
                        {
                            dat = 0;
                            for (j = 0; j < iMax; j++)
                            {
                                // Data pin j becomes bit j, so pins reading 1,0,1 for j=0..2 give
                                // 5.
                                dat |= (((*(uint*)(rgdwVal + i)) >> Parallel[j].Pin) & 1) << j;
                            }
                            // btmp stays set after the first latch, so the last latched value
                            // repeats with mask 1 until enable goes inactive, which clears both to
                            // 0.
                            btmp = true;
                        }
                    }
                    else
                    {
                        btmp = false;
                    }
                    *(int*)(rgdwMask + i) = (btmp ? 1 : 0);
                    *(int*)(rgdwData + i) = (int)(btmp ? dat : 0);
                }
            }
            else if (IntType == TIntType.SPI)
            {
                // Needs clock and data pins; select is optional. j counts the bits of the current
                // word, d collects them, and iNltChar is the first sample of the span not yet
                // written. Mask bit 31 flips after each word or select release, so neighbouring
                // spans differ even when their values repeat.
                int SpiBitsLeft;
                uint d;
                int st;

                iClock = SpiClock.Pin;
                iData = SpiData.Pin;
                iEnable = SpiSelect.Pin;
                if (iClock >= 0 && iData >= 0)
                {
                    d = 0;
                    SpiBitsLeft = SpiBitsStart;
                    mask = 0;
                    j = 0;
                    bool bskip = false;
                    bool spiClock = false;
                    bool btmp = false;
                    // With a select pin, bclk starts false, so samples are ignored until select
                    // has been seen inactive once; without one, decoding starts at once.
                    bool bclk = (iEnable < 0) ? true : false;
                    iNltChar = 0;
                    for (i = 0; i < cdwData; i++)
                    {
                        if (iEnable < 0 || (((*(uint*)(rgdwVal + i)) >> iEnable) & 1) == SpiSelectActive)
                        {
                            if (bclk)
                            {
                                // A bit is sampled when the clock leaves its active level (btmp,
                                // the previous state, active and spiClock not), reading data on
                                // that same sample.
                                spiClock = ((((*(uint*)(rgdwVal + i)) >> iClock) & 1) == SpiClockActive) ? true : false;
                                if (btmp && !spiClock)
                                {
                                    // While SpiBitsLeft is nonzero, the edge is counted down and
                                    // discarded instead of being taken as a bit.
                                    if (SpiBitsLeft != 0)
                                    {
                                        SpiBitsLeft -= 1;
                                        bskip = true;
                                    }
                                    else
                                    {
                                        // MSB first, the first bit lands in bit SpiBits-1; LSB
                                        // first, it lands in bit 0. With SpiBits 8, bits
                                        // 1,0,1,1,0,0,0,0 give 0xB0 MSB first and 0x0D LSB first.
                                        if (SpiDir != 0)
                                        {
                                            if ((((*(uint*)(rgdwVal + i)) >> iData) & 1) != 0) d |= (uint)(1 << (SpiBits - j - 1));
                                        }
                                        else
                                        {
                                            if ((((*(uint*)(rgdwVal + i)) >> iData) & 1) != 0) d |= (uint)(1 << j);
                                        }
                                        j += 1;
                                    }
                                }
                                // On the next rise to the active level after skipped edges, the
                                // samples so far become a Skip span (bit 30) and collection
                                // restarts.
                                if (!btmp && spiClock && bskip)
                                {
                                    bskip = false;
                                    for (st = iNltChar; st < i; st++)
                                    {
                                        rgdwData[st] = 0;
                                        rgdwMask[st] = (uint)(j | 0x40000000);
                                    }
                                    iNltChar = i;
                                    d = 0;
                                    j = (int)d;
                                }
                                // A word is closed on the clock edge that follows its last bit, so
                                // its span runs up to the sample before that edge; SpiBitsStop
                                // then sets how many edges to discard next.
                                if (!btmp && spiClock && j == SpiBits)
                                {
                                    SpiBitsLeft = SpiBitsStop;
                                    for (st = iNltChar; st < i; st++)
                                    {
                                        rgdwData[st] = d;
                                        rgdwMask[st] = (uint)(j | mask);
                                    }
                                    iNltChar = i;
                                    d = 0;
                                    j = (int)d;
                                    if (mask != 0)
                                    {
                                        mask = 0;
                                    }
                                    else
                                    {
                                        mask = 0x80000000;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On a select release, a partial word is written with its bit count j
                            // so Data2Text can flag it, and samples ignored before the first
                            // release are written with count 0. If no bits came but start edges
                            // were to be skipped, the span is marked Skip. The counters then reset
                            // and the next span starts after this sample.
                            if (j != 0 || !bclk)
                            {
                                for (st = iNltChar; st < i; st++)
                                {
                                    rgdwData[st] = d;
                                    rgdwMask[st] = (uint)(j | mask);
                                }
                            }
                            else if (SpiBitsStart != 0)
                            {
                                for (st = iNltChar; st < i; st++)
                                {
                                    rgdwData[st] = 0;
                                    rgdwMask[st] = 0x40000000;
                                }
                            }
                            SpiBitsLeft = SpiBitsStart;
                            bclk = true;
                            iNltChar = i + 1;
                            d = 0;
                            j = (int)d;
                            if (mask != 0)
                            {
                                mask = 0;
                            }
                            else
                            {
                                mask = 0x80000000;
                            }
                        }
                        // btmp keeps the clock state last read, for edge detection on the next
                        // sample.
                        btmp = spiClock;
                    }
                }
            }
            else if (IntType == TIntType.I2C)
            {
                // Needs both pins. bclk and bdat are this sample's clock and data, bbit and bcmd
                // the previous sample's, and bbyte the clock two samples back. iStep is the state:
                // -1 idle, 1 after a start, 2 receiving bits, 3 waiting for the ACK bit. i counts
                // bits, j is the first sample of the unwritten span, and iMask counts bytes since
                // the start, stopping at 255.
                int iStep, iMask, iSample;
                int bclk, bdat, bcmd, bstop, bbit, bbyte, back;
                uint idat;

                iClock = I2CClock.Pin;
                iData = I2CData.Pin;

                if (iClock >= 0 && iData >= 0)
                {
                    idat = mask = 0;
                    i = 0;

                    bclk = bbit = 1;
                    bdat = bbyte = 1;
                    bcmd = back = bstop = 1;
                    j = 0;
                    iStep = -1;
                    iMask = 0;

                    for (iSample = 0; iSample < cdwData; iSample += 1)
                    {
                        bdat = (int)(((*(uint*)(rgdwVal + iSample)) >> iData) & 1);
                        bclk = (int)(((*(uint*)(rgdwVal + iSample)) >> iClock) & 1);

                        // Start condition: the clock is high on both samples while data falls. A
                        // start in state 1 or 3 first marks the unfinished span as an error (bit
                        // 31); otherwise the span up to the start is cleared to 0. The Start token
                        // (idat 1) then waits for the first clock fall.
                        if (bbit != 0 && bclk != 0 && bcmd != 0 && bdat == 0)
                        {
                            if (iStep != 2 && iStep != -1)
                            {
                                for (back = j; back <= iSample; back += 1)
                                {
                                    rgdwData[back] = 0;
                                    rgdwMask[back] = 0x80000000;
                                }
                                j = iSample + 1;
                            }
                            i = 0;
                            mask = 0x40000000;
                            idat = 1;
                            for (back = j; back <= iSample; back += 1)
                            {
                                rgdwData[back] = 0;
                                rgdwMask[back] = 0;
                            }
                            j = iSample + 1;
                            iStep = 1;
                            iMask = 0;
                        }
                        else if (bbyte != 0 && bbit != 0 && bclk != 0 && bcmd == 0 && bdat != 0)
                        {
                            // Stop condition: the clock is high for three samples while data
                            // rises. Unless it follows a finished ACK/NACK (state 2 with no bits)
                            // after at least one byte, the pending span is first marked as an
                            // error. Setting i to 8 writes the Stop token (idat 2) at once, and
                            // the state returns to idle.
                            if (iStep != 2 || i != 0 || iMask == 0)
                            {
                                for (back = j; back <= iSample; back += 1)
                                {
                                    rgdwData[back] = 0;
                                    rgdwMask[back] = 0x80000000;
                                }
                                j = iSample + 1;
                            }
                            i = 8;
                            mask = 0x40000000;
                            idat = 2;
                            iStep = -1;
                        }
                        else if (bbit != 0 && bclk == 0)
                        {
                            // On a clock fall, the bit is taken from bcmd, the data level on the
                            // sample before the fall while the clock was still high. The first
                            // fall after a start sets i to 8, which writes the Start token over
                            // the span since the start.
                            if (iStep == 1)
                            {
                                i = 8;
                                iStep = 2;
                            }
                            else if (iStep == 2)
                            {
                                if (i < 8)
                                {
                                    // Bits arrive MSB first: the k-th bit sets bit 7-k in both
                                    // idat and the per-bit mask, so a full byte has mask 0xFF.
                                    mask |= (uint)(1 << (7 - i));
                                    if (bcmd != 0)
                                        idat |= (uint)(1 << (7 - i));
                                    i += 1;
                                }
                                // After 8 bits, the first byte after a start is flagged with bit
                                // 29 and the second with bit 28. The byte is written below, and
                                // the next fall is the ACK bit.
                                if (i == 8)
                                {
                                    if (iMask == 0)
                                        mask |= 0x20000000;
                                    if (iMask == 1)
                                        mask |= 0x10000000;
                                    iStep = 3;
                                }
                            }
                            else if (iStep == 3)
                            {
                                mask = 0x40000000;
                                // In the ACK slot, data low gives ACK (3) and data high gives NACK
                                // (4), each written as a token span.
                                idat = (uint)((bcmd != 0) ? 4 : 3);
                                i = 8;
                                iStep = 2;
                                if (iMask < 255)
                                    iMask += 1;
                            }
                            else if (iSample != 0)
                            {
                                // Clock activity while idle marks the span as an error.
                                for (back = j; back <= iSample; back += 1)
                                {
                                    rgdwData[back] = 0;
                                    rgdwMask[back] = 0x80000000;
                                }
                                j = iSample + 1;
                            }
                        }
                        // When i reaches 8 an item is complete: idat and mask are written over
                        // j..iSample, the next span starts after this sample, and the accumulators
                        // are cleared.
                        if (i == 8 || iStep == 0)
                        {
                            for (back = j; back <= iSample; back += 1)
                            {
                                rgdwData[back] = idat;
                                rgdwMask[back] = mask;
                            }
                            j = iSample + 1;
                            mask = idat = (uint)(i = 0);
                        }
                        // Shifts the history for the next sample's edge tests.
                        bbyte = bbit;
                        bstop = bcmd;
                        bbit = bclk;
                        bcmd = bdat;
                    }
                }
            }
            else if (IntType == TIntType.UART)
            {
                // Finds each frame at a falling edge of the data line (previous sample high, this
                // one low), samples each data bit at its centre measured from that edge, then
                // checks the whole frame span.
                bool cmd, tmp, btmp;
                int fsamp;
                int icount;
                int Ustart, Udata, Uparity, Upar, Altstart;
                double Ubitlen;

                Udata = UartData.Pin;
                if (Udata >= 0)
                {
                    cmd = false;
                    btmp = false;
                    tmp = false;
                    // Samples per bit are the capture rate dwState/(wFreqDiv+1) divided by the
                    // baud rate; 1,000,000 samples/s at 9600 baud gives about 104.2.
                    Ubitlen = (uint)pdat->dwState / (uint)(pdat->wFreqDiv + 1) / UartRate.Value;
                    iNltChar = 0;
                    for (i = 0; i < cdwData; i++)
                    {
                        fsamp = cmd ? 1 : 0;
                        cmd = (((((*(uint*)(rgdwVal + i)) >> Udata) & 1) == 1) ? true : false);
                        if (fsamp != 0 && !cmd)
                        {
                            Ustart = i;
                            data = mask = 0;
                            Uparity = 0;
                            Upar = 0;
                            btmp = false;
                            for (Uparity = 0; Uparity < UartBits; Uparity++)
                            {
                                // Data bit k is read 1.5+k bit times after the edge, past the
                                // start bit and into the centre of bit k; at 104.2 samples per
                                // bit, bit 0 is at +156 and bit 1 at +260. A bit past the capture
                                // end stops the loop, leaving Uparity at the number of bits read.
                                Altstart = (int)(Ubitlen * (1.5 + Uparity) + i);
                                if (Altstart < cdwData)
                                {
                                    icount = (int)(((*(uint*)(rgdwVal + Altstart)) >> Udata) & 1);
                                    data |= (uint)(icount << Uparity);
                                    if (icount != 0)
                                    {
                                        // Upar tracks the parity of all the ones seen, data and
                                        // parity bit together.
                                        Upar = (Upar + 1) & 1;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (UartParity != 0)
                            {
                                // The parity bit follows the last data bit. Rule 1 fails on an odd
                                // total of ones, rule 2 on an even total, rule 3 if the bit is 0,
                                // and rule 4 if it is 1.
                                Altstart = (int)(Ubitlen * (1.5 + Uparity) + i);
                                Uparity += 1;
                                if (Altstart < cdwData)
                                {
                                    icount = (int)(((*(uint*)(rgdwVal + Altstart)) >> Udata) & 1);
                                    if (icount != 0)
                                    {
                                        Upar = (Upar + 1) & 1;
                                    }
                                    if ((UartParity == 1 && Upar != 0) ||
                                        (UartParity == 2 && Upar != 1) ||
                                        (UartParity == 3 && icount != 1) ||
                                        (UartParity == 4 && icount != 0))
                                    {
                                        btmp = true;
                                    }
                                }
                            }
                            // Uparity now counts the start and data bit times, plus parity if
                            // used, and the frame ends that many bit times after the edge; 8 data
                            // bits without parity end ceil(9*104.17) = 938 samples on.
                            Uparity += 1;
                            Altstart = (int)Math.Ceiling(Ubitlen * Uparity + i);
                            tmp = true;
                            // tmp stays true only if every sample from the edge to the frame end
                            // is low, which marks a break.
                            for (Ustart = i; tmp && Ustart < Altstart && Ustart < cdwData; Ustart += 1)
                            {
                                if (tmp && (((*(uint*)(rgdwVal + Ustart)) >> Udata) & 1) != 0)
                                {
                                    tmp = false;
                                }
                            }
                            if (btmp)
                            {
                                // A parity failure is stored as bit 30 of the mask value, beside
                                // the bit count in the low bits.
                                Uparity |= 1073741824;
                            }
                            // A valid frame fills its span with the data and count, and i is
                            // advanced past the frame, so the next start edge is searched after
                            // it.
                            if (!tmp)
                            {
                                for (; i <= Altstart && i < cdwData; i++)
                                {
                                    rgdwData[i] = data;
                                    rgdwMask[i] = (uint)Uparity;
                                }
                            }
                        }
                        else
                        {
                            // Samples outside a frame get data 0 and mask 0 (X), or bit 31 (BREAK)
                            // while the last frame checked was a break.
                            rgdwData[i] = 0;
                            if (tmp)
                            {
                                rgdwMask[i] = 0x80000000;
                            }
                            else
                            {
                                rgdwMask[i] = 0;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes the base settings, the mode, and only the current mode's pins and options under
        /// szKey; the options of other modes are not written.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);

            cfg.Set((szKey + ".IntType"), (int)IntType);

            if (IntType == TIntType.None)
            {
            }
            else if (IntType == TIntType.Bus)
            {
                // Buss pins are written by index, and LoadSettings reads them back in reverse to
                // keep their order.
                cfg.Set(szKey + ".Buss.Count", Buss.Count);
                for (int i = 0; i < Buss.Count; i++)
                {
                    Buss[i].SaveSettings(cfg, (szKey + ".Buss") + i);
                }
            }
            else if (IntType == TIntType.Parallel)
            {
                // The stored count is the number of data pins, without clock and enable.
                cfg.Set(szKey + ".Parallel.Count", Parallel.Count - 2);
                ParallelEnable.SaveSettings(cfg, szKey + ".ParallelEnable");
                ParallelClock.SaveSettings(cfg, szKey + ".ParallelClock");
                for (int i = 0; i < Parallel.Count - 2; i++)
                {
                    Parallel[i].SaveSettings(cfg, (szKey + ".Parallel") + i);
                }
                cfg.Set(szKey + ".ParallelFormat", (int)ParallelFormat);

                ParallelClock.SaveSettings(cfg, szKey + ".ParallelClock");
                cfg.Set(szKey + ".ParallelClockActive", ParallelClockActive);
                ParallelEnable.SaveSettings(cfg, szKey + ".ParallelEnable");
                cfg.Set(szKey + ".ParallelEnableActive", ParallelEnableActive);
            }
            else if (IntType == TIntType.SPI)
            {
                SpiSelect.SaveSettings(cfg, szKey + ".SpiSelect");
                SpiClock.SaveSettings(cfg, szKey + ".SpiClock");
                SpiData.SaveSettings(cfg, szKey + ".SpiData");
                cfg.Set(szKey + ".SpiSelectActive", SpiSelectActive);
                cfg.Set(szKey + ".SpiClockActive", SpiClockActive);
                cfg.Set(szKey + ".SpiDir", SpiDir);
                cfg.Set(szKey + ".SpiFormat", (int)SpiFormat);
                cfg.Set(szKey + ".SpiBits", SpiBits);
                cfg.Set(szKey + ".SpiBitsStart", SpiBitsStart);
                cfg.Set(szKey + ".SpiBitsStop", SpiBitsStop);
            }
            else if (IntType == TIntType.I2C)
            {
                I2CClock.SaveSettings(cfg, szKey + ".I2CClock");
                I2CData.SaveSettings(cfg, szKey + ".I2CData");
                cfg.Set(szKey + ".I2CFormat", (int)I2CFormat);
            }
            else if (IntType == TIntType.UART)
            {
                UartData.SaveSettings(cfg, szKey + ".Uart");
                cfg.Set(szKey + ".UartParity", UartParity);
                cfg.Set(szKey + ".UartBits", UartBits);
                cfg.Set(szKey + ".UartFormat", (int)UartFormat);
                UartRate.SaveSettings(cfg, szKey + ".UartRate");
            }
        }

        /// <summary>
        /// Reads the mode and that mode's settings, using defaults for missing keys, then DoIntType
        /// rebuilds pins, widths and decoded data. cfgStyle is only passed on to the base.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgStyle)
        {
            int i;
            OODigPin pin = null;

            base.LoadSettings(cfg, szKey, cfgStyle);

            IntType = (TIntType)cfg.Get((szKey + ".IntType"), 0);

            if (IntType == TIntType.None)
            {
            }
            else if (IntType == TIntType.Bus)
            {
                int iCount = cfg.Get(szKey + ".Buss.Count", 0);
                // Rebuilds Buss from scratch. Reading keys from the highest index down, with
                // BussAdd inserting at the front, restores the saved order: keys 2, 1, 0 give [0,
                // 1, 2].
                BussClear();
                for (i = iCount - 1; i >= 0; i--)
                {
                    pin = new OODigPin();
                    pin.LoadSettings(cfg, ((szKey + ".Buss") + i));
                    BussAdd(pin);
                }
            }
            else if (IntType == TIntType.Parallel)
            {
                int iCount = cfg.Get(szKey + ".Parallel.Count", 0);
                ParallelEnable.LoadSettings(cfg, szKey + ".ParallelEnable");
                ParallelClock.LoadSettings(cfg, szKey + ".ParallelClock");
                // The data pins are resized before each one is loaded by index.
                ParallelCount(iCount);
                for (i = iCount-1; i >= 0; i--)
                {
                    Parallel[i].LoadSettings(cfg, ((szKey + ".Parallel") + i));
                }
                ParallelFormat = (TPatFormat)(cfg.Get(szKey + ".ParallelFormat", (int)TPatFormat.Decimal));

                ParallelClock.LoadSettings(cfg, szKey + ".ParallelClock");
                ParallelClockActive = cfg.Get(szKey + ".ParallelClockActive", 0);
                ParallelEnable.LoadSettings(cfg, szKey + ".ParallelEnable");
                ParallelEnableActive = cfg.Get(szKey + ".ParallelEnableActive", 0);
            }
            else if (IntType == TIntType.SPI)
            {
                SpiSelect.LoadSettings(cfg, szKey + ".SpiSelect");
                SpiClock.LoadSettings(cfg, szKey + ".SpiClock");
                SpiData.LoadSettings(cfg, szKey + ".SpiData");
                SpiSelectActive = cfg.Get(szKey + ".SpiSelectActive", 0);
                SpiClockActive = cfg.Get(szKey + ".SpiClockActive", 0);
                SpiDir = cfg.Get(szKey + ".SpiDir", 0);
                SpiFormat = (TPatFormat)(cfg.Get(szKey + ".SpiFormat", (int)TPatFormat.Binary));
                SpiBits = cfg.Get(szKey + ".SpiBits", 8);
                // Clamped to 1..32 because words are built with 32-bit shifts and the bit count
                // must fit the low 6 bits of the mask.
                if (SpiBits < 1) SpiBits = 1;
                if (SpiBits > 32) SpiBits = 32;
                SpiBitsStart = cfg.Get(szKey + ".SpiBitsStart", 0);
                SpiBitsStop = cfg.Get(szKey + ".SpiBitsStop", 0);
            }
            else if (IntType == TIntType.I2C)
            {
                I2CClock.LoadSettings(cfg, szKey + ".I2CClock");
                I2CData.LoadSettings(cfg, szKey + ".I2CData");
            }
            else if (IntType == TIntType.UART)
            {
                UartData.LoadSettings(cfg, szKey + ".Uart");
                UartParity = cfg.Get(szKey + ".UartParity", 0);
                UartBits = cfg.Get(szKey + ".UartBits", 8);
                UartFormat = (TPatFormat)(cfg.Get(szKey + ".UartFormat", (int)TPatFormat.Hexadecimal));
                UartRate.LoadSettings(cfg, szKey + ".UartRate");
            }
            DoIntType();
        }

        /// <summary>
        /// This form uses the same settings store for style.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            LoadSettings(cfg, szKey, cfg);
        }

        /// <summary>
        /// Copies display options, the mode, and every mode's pin group and settings from chd when
        /// it is an OOAnaChannel; for any other pin type only the base clone runs. Either way it
        /// ends in DoIntType to recompute.
        /// </summary>
        public override void DoClone(OODigPin chd, bool fStatic)
        {
            int i;
            OOAnaChannel Channel = null;

            base.DoClone(chd, true);
            if (typeof(OOAnaChannel).IsAssignableFrom(chd.GetType()))
            {
                Channel = (OOAnaChannel)chd;
                AnalogHeight = Channel.AnalogHeight;
                AnalogSelected = Channel.AnalogSelected;
                AnalogShow = Channel.AnalogShow;

                IntType = Channel.IntType;

                Bus.Format = Channel.Bus.Format;
                Bus.Endianness = Channel.Bus.Endianness;
                Bus.LSB = Channel.Bus.LSB;
                // BussAdd inserts at the front, so the new pins take indices 0..n-1, which the
                // next loop clones into from the same source index.
                for (i = 0; i < Channel.Buss.Count; i++)
                {
                    BussAdd(new OODigPin());
                }
                for (i = 0; i < Channel.Buss.Count; i++)
                {
                    Buss[i].DoClone((OODigPin)Channel.Buss[i], true);
                }

                ParallelFormat = Channel.ParallelFormat;
                ParallelClockActive = Channel.ParallelClockActive;
                ParallelEnableActive = Channel.ParallelEnableActive;
                // ParallelCount sizes the data pins first; the loop then runs over the full source
                // count, clock and enable included.
                ParallelCount(Channel.Parallel.Count - 2);
                for (i = 0; i < Channel.Parallel.Count; i++)
                {
                    Parallel[i].DoClone((OODigPin)Channel.Parallel[i], true);
                }

                SpiFormat = Channel.SpiFormat;
                SpiClockActive = Channel.SpiClockActive;
                SpiSelectActive = Channel.SpiSelectActive;
                SpiBits = Channel.SpiBits;
                SpiDir = Channel.SpiDir;
                for (i = 0; i < Channel.Spi.Count; i++)
                {
                    Spi[i].DoClone((OODigPin)Channel.Spi[i], true);
                }

                I2CFormat = Channel.I2CFormat;
                for (i = 0; i < Channel.I2C.Count; i++)
                {
                    I2C[i].DoClone((OODigPin)Channel.I2C[i], true);
                }

                UartFormat = Channel.UartFormat;
                UartBits = Channel.UartBits;
                UartParity = Channel.UartParity;
                // Only the rate value is copied, not its presets or limits.
                UartRate.Value = Channel.UartRate.Value;
                for (i = 0; i < Channel.Uart.Count; i++)
                {
                    Uart[i].DoClone((OODigPin)Channel.Uart[i], true);
                }
            }
            DoIntType();
        }

        /// <summary>
        /// Applies cf as background and cb as foreground to the channel and to each fixed protocol
        /// control pin; the Buss and Parallel data pins are not touched.
        /// </summary>
        public void SetColors(System.Drawing.Color cf, System.Drawing.Color cb)
        {
            BackColor = cf;
            ForeColor = cb;
            ParallelEnable.BackColor = cf; ParallelEnable.ForeColor = cb;
            ParallelClock.BackColor = cf; ParallelClock.ForeColor = cb;
            SpiSelect.BackColor = cf; SpiSelect.ForeColor = cb;
            SpiClock.BackColor = cf; SpiClock.ForeColor = cb;
            SpiData.BackColor = cf; SpiData.ForeColor = cb;
            I2CClock.BackColor = cf; I2CClock.ForeColor = cb;
            I2CData.BackColor = cf; I2CData.ForeColor = cb;
            UartData.BackColor = cf; UartData.ForeColor = cb;
        }

        /// <summary>
        /// Inserts at index 0 and subscribes to the pin's view event, so a change to the pin
        /// refreshes the channel; config events are not hooked here.
        /// </summary>
        public void BussAdd(OODigPin p)
        {
            Buss.Insert(0, p);
            p.EventView += pEventView;
        }

        /// <summary>
        /// Linear search for pin number l in Buss.
        /// </summary>
        public bool BussContainsPin(int l)
        {
            for (int i = 0; i < Buss.Count; i++)
                if (Buss[i].Pin == l) return true;
            return false;
        }

        /// <summary>
        /// The same test over the Parallel data pins only, leaving out clock and enable.
        /// </summary>
        public bool ParallelContainsPin(int l)
        {
            for (int i = 0; i < Parallel.Count - 2; i++)
                if (Parallel[i].Pin == l) return true;
            return false;
        }

        /// <summary>
        /// Works out which stored samples the current time base and position need: sampleFirst gets
        /// the first index and sampleRead the count. Returns false, writing nothing, when the
        /// record or either time value is missing.
        /// </summary>
        public unsafe bool DataInfo(int* sampleFirst, int* sampleRead)
        {
            bool result;
            int iWindow;
            double fCRate;
            double fBitRate;
            double fSampFirst;
            double fSampRead;
            double fSampTotal;

            if (pdat == null || TimeBase == null || TimePosition == null)
            {
                result = false;
            }
            else
            {
                fSampTotal = (uint)pdat->cdwDataTotal;
                iWindow = Utils.DisplaySamples((int)fSampTotal);

                // fBitRate is samples per time unit: dwState/(wFreqDiv+1) per second for a seconds
                // time base, otherwise 1/(wFreqDiv+1). A zero result becomes 1 so it can be
                // divided by.
                if (TimeBase.Type == "s" && pdat->dwState != 0)
                    fBitRate = (uint)pdat->dwState / (uint)(pdat->wFreqDiv + 1);
                else
                    fBitRate = 1.0 / (uint)(pdat->wFreqDiv + 1);
                if (fBitRate == 0) fBitRate = 1;

                // fCRate compares the display width in samples with the time span shown: a
                // 1000-sample window at 1,000,000/s over a 0.001 time base gives 1, so 1000
                // samples are read.
                fCRate = (1.0 * iWindow / fBitRate) / (TimeBase.VValue);

                // The first sample centres the view on TimePosition measured from the trigger:
                // with fCRate 1, position 0, 10000 samples and the trigger at 2000, it is
                // 10000-500-2000 = 7500.
                fSampFirst = (1.0 * iWindow / 2 * (1 - 1 / fCRate) +
                  (fBitRate * (TimePosition.VValue) + fSampTotal - iWindow / 2 - pdat->iSampleTrigger));

                fSampRead = iWindow / fCRate;

                // The start is clamped at 0. The count gets two extra samples and is capped by the
                // total and by a value read from the record at byte offset 12.
                sampleFirst[0] = (int)Math.Max(0, fSampFirst);
                sampleRead[0] = (int)Math.Min((double)*(uint*)((byte*)pdat + 12), Math.Min(1.0 * fSampTotal, fSampRead + 2));

                result = true;
            }
            return result;
        }

        /// <summary>
        /// Inverse of the mapping in DataInfo: sample total-trigger is time 0, and each sample
        /// lasts (wFreqDiv+1)/dwState seconds, or wFreqDiv+1 units when the time base is not
        /// seconds. With divider 0, 1,000,000 samples/s, total 10000 and trigger 2000, sample 8500
        /// gives 0.0005 s.
        /// </summary>
        public unsafe double TimeOfSample(double i)
        {
            double r;
            if (pdat == null || TimeBase == null)
            {
                r = 0;
            }
            else if (TimeBase.Type == "s")
            {
                r = 1.0 * (pdat->wFreqDiv + 1) * (1.0 * (i) - pdat->cdwDataTotal + pdat->iSampleTrigger) / (pdat->dwState);
            }
            else
            {
                r = 1.0 * (pdat->wFreqDiv + 1) * (1.0 * (i) - pdat->cdwDataTotal + pdat->iSampleTrigger);
            }
            return r;
        }

        /// <summary>
        /// When disposing, DestroyChannel runs first and the base is disposed in finally, even if
        /// DestroyChannel throws; the non-disposing path only passes through to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyChannel();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
