/*
 * Holds the display settings for a group of digital pins (format, endianness, LSB position, pin
 * count and output type) and turns raw pin states into text. Each property setter stores a new
 * value and raises Event only when the value actually changes, so subscribers hear about every
 * real setting change. The static ToText takes per-pin value, high-impedance and mask words and
 * first decides whether they can be shown as a number for the given output type. It then hands off
 * to a private overload that writes them in the chosen notation, using the LSB position as a
 * power-of-two scaling exponent.
 */
using System;

namespace Instrumentation
{
    public class OODigBus
    {
        /// <summary>
        /// Stored as an int, but the Vector formatting treats only 1 as the alternate order; any
        /// other value counts as 0.
        /// </summary>
        private int iEndianness;

        /// <summary>
        /// Power-of-two position of bit 0: positive values add zeros below it, negative values put
        /// that many bits after the point.
        /// </summary>
        private int iLSB;

        private TPatFormat iFormat;

        private int iPinsCount;

        private TPatOutput iOutput;

        public event SimpleEvent Event;

        protected void raise_Event()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var hp = Event;
            if (hp != null)
                hp();
        }

        public OODigBus()
        {
            // No handler can be attached yet inside the constructor, so these assignments notify
            // nobody.
            Endianness = 0;
            LSB = 0;
            Format = TPatFormat.Decimal;
        }

        public TPatFormat Format
        {
            get { return iFormat; }
            set
            {
                if (iFormat == value)
                    return;

                iFormat = value;
                raise_Event();
            }
        }

        public int Endianness
        {
            get { return iEndianness; }
            set
            {
                if (iEndianness == value)
                    return;

                iEndianness = value;
                raise_Event();
            }
        }

        public int LSB
        {
            get
            {
                // Vector output has no binary point, so the getter reports 0 while iLSB keeps the
                // stored value for when the format changes back.
                return Format == TPatFormat.Vector ? 0 : iLSB;
            }

            set
            {
                // Keeps LSB at -32 or above and LSB + PinsCount at 32 or below; with 8 pins, 30
                // becomes 24 and -40 becomes -32. The clamp runs only here, so a later PinsCount
                // change does not revisit iLSB.
                if (value < -32)
                    value = -32;
                
                if (value > (32 - PinsCount))
                    value = 32 - PinsCount;

                if (iLSB == value)
                    return;

                iLSB = value;
                raise_Event();
            }
        }

        public int PinsCount
        {
            get { return iPinsCount; }
            set
            {
                if (iPinsCount == value)
                    return;

                iPinsCount = value;
                raise_Event();
            }
        }

        public TPatOutput Output
        {
            get { return iOutput; }
            set
            {
                if (iOutput == value)
                    return;

                iOutput = value;
                raise_Event();
            }
        }

        /// <summary>
        /// v1 marks pins at 1, z1 pins at Z and m1 the pins that belong to the bus; cb is the pin
        /// count, end the endianness and lsb the scaling exponent.
        /// </summary>
        public static string ToText(uint v1, uint z1, uint m1, TPatOutput ot,
            TPatFormat f, int cb, int end, int lsb)
        {
            string rtn;

            // Confines both words to the mask and clears value bits of Z pins, so no pin is both Z
            // and 1.
            z1 = z1 & m1;
            v1 = v1 & ~z1 & m1;

            // A single pin is shown as Z, 1 or 0 whatever the format; Vector and Binary print each
            // pin, so they accept any mix of states.
            if (cb <= 1)
            {
                if (z1 != 0)
                    rtn = "Z";
                else if ((m1 & v1) != 0)
                    rtn = "1";
                else
                    rtn = "0";
            }
            else if (f == TPatFormat.Vector || f == TPatFormat.Binary)
                rtn = ToText(v1, z1, m1, f, cb, end, lsb);
            else if ((ot == TPatOutput.PP || ot == TPatOutput.TS) && z1 == 0 ||
                ot == TPatOutput.OS && (v1 ^ z1) == m1 ||
                ot == TPatOutput.OD && v1 == 0)
            {
                // Numeric formats get here only when the pins form a number for the output type:
                // PP or TS with no Z pin, OS with every pin 1 or Z, or OD with no pin at 1. For OD
                // the Z mask is formatted as the value. Any other mix yields "?".
                rtn = ToText(ot == TPatOutput.OD ? z1 : v1, 0, m1, f, cb, end, lsb);
                switch (ot)
                {
                    case TPatOutput.OS:
                        rtn += " (OS)";
                        break;
                    case TPatOutput.OD:
                        rtn += " (OD)";
                        break;
                }
            }
            else
                rtn = "?";

            return rtn;
        }

        private static string ToText(uint v1, uint z1, uint m1, TPatFormat f, int cb, int end, int lsb)
        {
            string rtn = null;

            string num = null;
            switch (f)
            {
                case TPatFormat.Binary:
                    {
                        num = "";
                        // Runs only for positive lsb, adding that many zeros below bit 0.
                        for (var i = 0; i < lsb; i++) num = "0" + num;

                        for (var i = 0; i < cb; i++)
                        {
                            // For negative lsb the point goes in just before pin -lsb is added;
                            // cb=4, lsb=-2, v1=0b1011 gives "b10.11".
                            if (lsb != 0 && (i + lsb) == 0)
                                num = "." + num;

                            string pin;

                            if ((z1 & (0x00000001 << i)) != 0)
                                pin = "Z";
                            else if ((v1 & (0x00000001 << i)) != 0)
                                pin = "1";
                            else
                                pin = "0";

                            num = pin + num;
                        }

                        // Runs only when every pin lies after the point, padding with zeros up to
                        // a leading "0."; cb=2, lsb=-3, v1=3 gives "b0.011".
                        for (var i = lsb+cb; i <= 0 ; i++)
                        {
                            if (i == 0)
                                num = "." + num;

                            num = "0" + num;
                        }

                        rtn = "b" + num;
                        break;
                    }

                case TPatFormat.Decimal:
                    if (lsb == 0)
                    {
                        rtn = v1.ToString();
                    }
                    else
                    {
                        // Scales through a double, so v1=5 with lsb=-1 prints 2.5.
                        var x = Math.Pow(2, lsb) * v1;
                        rtn = x.ToString();
                    }

                    break;

                case TPatFormat.Hexadecimal:
                    if (lsb == 0)
                    {
                        var x = v1;
                        rtn = "h" + x.ToString("X");
                    }
                    else if (lsb > 0)
                    {
                        // Widened to 64 bits so bits shifted past bit 31 survive; v1=0xFFFFFFFF
                        // with lsb=4 gives "hFFFFFFFF0".
                        ulong x = v1;
                        x = x << lsb;

                        rtn = "h" + x.ToString("X");
                    }
                    else if (lsb < 0)
                    {
                        long x = v1;
                        // Integer part is the bits above the point.
                        var whole = (x >> -lsb) & 0xFFFFFFFF;
                        rtn = "h" + whole.ToString("X");

                        // Keeps only the fraction bits, then shifts them left to fill whole hex
                        // digits; v1=0x2B, lsb=-3 gives whole 5 and fraction 3 shifted to 6,
                        // printing "h5.6".
                        x = x & ~(-1L << -lsb);
                        x = x << (lsb + 32) % 4;

                        // The separator follows the current culture, so the same bits may print
                        // with a comma.
                        var num4 = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        var fraction = num4;
                        // Emits ceil(-lsb/4) digits, most significant first.
                        for (var count = (-lsb - 1) >> 2; count >= 0; count--)
                        {
                            var digit = (x >> (count << 2)) & 0xf;

                            fraction += digit.ToString("X");
                        }

                        rtn = rtn + fraction;
                    }
                    break;

                case TPatFormat.Vector:
                    {
                        var end2 = new byte();
                        if (end == 1)
                            end2 = 1;
                        else
                            end2 = 0;

                        v1 = Utils.xtal(end2 != 0, cb, v1);

                        var end3 = new byte();
                        if (end == 1)
                            end3 = 1;
                        else
                            end3 = 0;

                        z1 = Utils.xtal(end3 != 0, cb, z1);

                        num = "";
                        // Walks the mask up from bit 0 and stops at its first clear bit, so only
                        // that unbroken low run of pins is printed, highest first; m1=0b0111
                        // prints three pins, and a mask with bit 0 clear prints just "v".
                        for (var i = 1; (m1 & i) != 0; i <<= 1)
                        {
                            string pin;

                            if ((z1 & i) != 0)
                                pin = "Z";
                            else if ((v1 & i) != 0)
                                pin = "1";
                            else
                                pin = "0";

                            num = pin + num;
                        }

                        rtn = "v" + num;

                        break;
                    }

                case TPatFormat.DecimalSigned:
                    {
                        // Sign-magnitude: the top pin is the sign and the rest the magnitude;
                        // cb=4, v1=0b1011 gives -3.
                        var s = (v1 & ((1 << (cb - 1)))) != 0;
                        var value = s ? 0 - (v1 & ((1 << (cb - 1)) - 1)) : (v1 & ((1 << (cb - 1)) - 1));

                        // The "-" prefix is kept only for negative zero (cb=4, v1=0b1000 gives
                        // "-0"), since other negatives already carry their sign.
                        s = s && value == 0;

                        if (lsb == 0)
                        {
                            if (s)
                                rtn = "-" + value;
                            else
                                rtn = value.ToString();
                        }
                        else
                        {
                            var x = Math.Pow(2, lsb) * value;
                            if (s)
                                rtn = "-" + x;
                            else
                                rtn = x.ToString();
                        }

                        break;
                    }

                case TPatFormat.DecimalOnes:
                    {
                        var s = (v1 & ((1 << (cb - 1)))) != 0;
                        // Ones' complement: negative values invert the lower bits; cb=4, v1=0b1100
                        // gives -3 and 0b1111 gives "-0".
                        var value = (int)(s ? ~v1 : v1) & ((1 << (cb - 1)) - 1);
                        if (s)
                            value = 0 - value;

                        s = s && value == 0;

                        if (lsb == 0)
                        {
                            if (s)
                                rtn = "-" + value;
                            else
                                rtn = value.ToString();
                        }
                        else
                        {
                            var x = Math.Pow(2, lsb) * value;
                            if (s)
                                rtn = "-" + x;
                            else
                                rtn = x.ToString();
                        }
                        break;
                    }
                case TPatFormat.DecimalTwos:
                    {
                        var s = (v1 & ((1 << (cb - 1)))) != 0;
                        // Two's complement via -1 minus the inverted lower bits; cb=4, v1=0b1100
                        // gives -4 and 0b1111 gives -1.
                        var value = (int)(s ? ~v1 : v1) & ((1 << (cb - 1)) - 1);
                        if (s)
                            value = -1 - value;

                        if (lsb == 0)
                        {
                            rtn = value.ToString();
                        }
                        else
                        {
                            var x = Math.Pow(2, lsb) * value;
                            rtn = x.ToString();
                        }

                        break;
                    }

                default:
                    rtn = "?";
                    break;
            }
            return rtn;
        }
    }
}
