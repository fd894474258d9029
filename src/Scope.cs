/*
 * Models oscilloscope settings as values that mirror fields of a native config block: channel
 * range and offset, and the time base and time position. Update writes a value into the block at
 * pDatCfg.pCfgCur, SetDatCfg loads it back, and Real reads the measured counterpart from
 * pDatCfg.pDat, falling back to the set value when there is none. An offset is bound to a range:
 * the range's event recomputes the offset's precision, and in div mode the offset is held in
 * divisions of range/10. The time classes reuse range and offset with channel -1, which skips the
 * per-channel fields and writes fixed offsets instead. Place4 and Place2 convert an offset between
 * value and pixel height.
 */
using System;

namespace Instrumentation
{
    public class OOScopeValueRange : OOScopeValue
    {
        public int iCh;

        public OOScopeValueRange(int iCh)
            : base(TValueStyle.PerDivision, "V")
        {
            // Range
            this.iCh = iCh;

	        // With Utils.AttilaTheHun false and a real channel, the range is limited to 0.01 to
	        // 40; otherwise it is limited to 1e-8 to 10000. Small equals Min, and Precision is a
	        // tenth of it.
	        Max = !Utils.AttilaTheHun && iCh >= 0 ? 40:10000;
			Min = !Utils.AttilaTheHun && iCh >= 0 ? 0.01:0.00000001;
            Small = Min;
            Precision =Small/10;            
            Name="Range";
            LName=Name;
            dVal=10;
        }

        public override unsafe void Place4(int height, double y)
        {
        }

        public override unsafe double Place2(int height)
        {
            return 0;
        }

        protected override unsafe void Update()
        {
            // The per-channel stride is 0x45 bytes, so for channel 1 the double is written at
            // 8+69+8 = 85. Channel -1 writes nothing.
            if( pDatCfg != null && pDatCfg.pCfgCur != null && iCh >= 0 )
            {
                //CFGOSC1
                *(double*)((int)pDatCfg.pCfgCur+8+iCh*0x45+8) = Value;
            }
        }

        public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            base.SetDatCfg(pDatCfg);

            // Reads back the same double that Update writes.
            if( pDatCfg != null && pDatCfg.pCfgCur != null && iCh >= 0 )
            {
                //CFGOSC1
                VValue = *(double*)((int)pDatCfg.pCfgCur + 8 + iCh * 0x45 + 8);            
            }
        }

        public override unsafe double Real
        {
            get
            {                
                // The measured block uses a stride of 0x34: for channel 2 the double is at
                // 0x3c+0x68+0x0c = 176.
                if( pDatCfg != null && pDatCfg.pDat != null && iCh >= 0 )
                {
                    return *(double*)((int)pDatCfg.pDat + 0x3c + iCh * (0x34) + 0x0c);
                }
                else return Value;
            }
        }
    }

    public partial class OOScopeValueOffset : OOScopeValue
    {
        public OOScopeValueRange pRange;
        public int iCh;
        private string iiType;

        public OOScopeValueOffset(int iCh, OOScopeValueRange pRange)
            : base(TValueStyle.Full, "V")
        {
            // Position            
            this.pRange = pRange;
            this.iCh = iCh;
            // iiType keeps the unit type, which is restored when div mode is switched off.
            this.iiType = iType;

            Min = !Utils.AttilaTheHun && iCh >= 0 ? -20 : -10000;
            Max = !Utils.AttilaTheHun && iCh >= 0 ? 20 : 10000;
            Small = !Utils.AttilaTheHun && iCh >= 0 ? 0.01 : 0.000000001;

            Precision =Small/10;                        
            Name = "Offset";
            LName = Name;
            
            // The range's event keeps the precision in step with the range, and the call just
            // after it sets the precision for the current range.
            pRange.Event += new SimpleEvent(OnRange);
            OnRange();            
        }

        /// <summary>
        /// These hold the volt limits while div mode replaces them with ±20 in steps of 0.1.
        /// </summary>
        bool iDivMode;
        double RealMin, RealMax, RealSmall;

        public bool DivMode
        {
            get { return iDivMode; }
            set
            {
                if (value == iDivMode)
                    return;

                iDivMode = value;
                base.Type = value ? "div" : iiType;

                // One division is range/10. With a range of 5 V, an offset of 1 V becomes 1/0.5 =
                // 2 div, and leaving div mode turns it back into 2*0.5 = 1 V. OnRange runs first,
                // while the flag is already false, so it restores the volt precision.
                if (value)
                {
                    Precision = 0.001;                    
                    Value = Value / (pRange.Value / 10);
                }
                else
                {
                    OnRange();
                    Value = Value * (pRange.Value / 10);
                }                

                if (value)
                {
                    RealMin = Min;
                    RealMax = Max;
                    RealSmall = Small;
                    MinMax(-20, 20, 0.1);
                }
                else MinMax(RealMin, RealMax, RealSmall);
            }
        }

        public override string Type
        {
            // The type is always recorded, but it reaches the base only outside div mode, so "div"
            // stays shown until div mode ends.
            set
            {
                if( value==iiType )
                    return;
                
                iiType = value;
                if( DivMode )
                    return;

                base.Type=value;                
            }
        }

        public void OnRange()
        {
            // In div mode the same number of divisions stands for a different voltage after a
            // range change, so Update rewrites the stored volts.
            if (DivMode)
            {
                Update();
                return;
            }

            // Channel -1 uses Utils.Find125 of range/10000 with a floor of 1e-10; channels use
            // Utils.Find125 of range/1000. Small then becomes ten times the precision.
            if (iCh==-1)
            {
                Precision=Utils.Find125(pRange.Value/10000);
                if( Precision<1E-10 )
                    Precision=1E-10;
            }
            else
            {
                Precision=Utils.Find125(pRange.Value/1000);
            }            
            MinMax(Min, Max, Precision*10);
        }

        public override unsafe void Place4(int height, double y)
        {
            // The middle of the height is 0 and the top edge is plus half the range, rounded to 1%
            // of the height. For example, with height 200 and y 50 the factor is 0.5-0.25 = 0.25,
            // so a range of 8 V gives 2 V, and div mode gives 2.5 div.
            if (DivMode)
                Value = 10*(0.5 - Math.Round(100 * y / height) / 100);
            else
                Value = pRange.Value*(0.5 - Math.Round(100 * y / height) / 100);
        }

        public override unsafe double Place2(int height)
        {
            // Inverse of Place4: a value of 2 with a range of 8 and height 200 gives
            // 200*(0.5-0.25) = 50.
            if (DivMode)
                return height * (0.5 - Value  / 10);
            else
                return height * (0.5 - Value / pRange.Value);
        }

        protected override unsafe void Update()
        {
            // VValue is in volts even in div mode. It is stored negated at +16 beside the range,
            // and SetDatCfg negates it back.
            if( pDatCfg != null && pDatCfg.pCfgCur != null && iCh >= 0 )
            {
                // Here we save it inverse
                *(double*)((int)pDatCfg.pCfgCur + 8 + iCh * 0x45 + 16) = -VValue;                            
            }
        }        

        public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            base.SetDatCfg(pDatCfg);

            if( pDatCfg != null && pDatCfg.pCfgCur != null && iCh >= 0 )
            {
               VValue = -*(double*)((int)pDatCfg.pCfgCur + 8 + iCh * 0x45 + 16);                
            }
        }
        
        public override unsafe double Real
        {
            get
            {
                // The measured offset is also stored negated. It uses the same 52-byte stride as
                // the range, at +0x14.
                if( pDatCfg != null && pDatCfg.pDat != null && iCh >= 0 )
                    return -*(double*)((int)pDatCfg.pDat + 0x3c + iCh * 52 + 0x14);
                else return VValue;
            }
        }

        public override double VValue
        {
            get
            {
                // Value holds divisions in div mode. With range 5, a Value of 2 gives a VValue of
                // 2*5/10 = 1 V, and setting a VValue of 1 stores 2.
                return DivMode ? (Value*pRange.Value/10) : Value;
            }
            set
            {
                if (DivMode)
                    value = value/(pRange.Value/10);
                Value = value;
            }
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

    public class OOScopeValueTimeBase : OOScopeValueRange
    {
        /// <summary>
        /// Channel -1 makes the inherited range code skip its per-channel fields. The limits run
        /// from 1e-7 to 36000, and the value starts at the minimum.
        /// </summary>
        public OOScopeValueTimeBase()
            : base(-1)
        {
            Type="s";
            Min=0.0000001;
            Max=36000;
            Small=0.0000001;
            Precision=Small;
            Name="Base";
            LName=Name;
            Value=Small;
            szDef = "1 ms/div";
            szTip = "osc.time.base";
        }

        public override unsafe void Place4(int height, double y)
        {
        }

        public override unsafe double Place2(int height)
        {
            return 0;
        }        

        protected override unsafe void Update()
        {
            // Stores the int at 0x142 divided by the time base, the quotient Freq also computes.
            // An int of 1000 with a VValue of 0.001 stores 1,000,000.
            if( pDatCfg != null && pDatCfg.pCfgCur != null )
            {
                //CFGOSC1
                *(double*)((int)pDatCfg.pCfgCur + 0x11c) = *(int*)((int)pDatCfg.pCfgCur + 0x142) / VValue;
            }
        }

        public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            base.SetDatCfg(pDatCfg);
            // Skipped when the int at 0x142 is 0. A stored 0 is first filled from the current
            // value; otherwise the value is rebuilt by the inverse division, so 1000/1,000,000
            // gives 0.001.
            if( pDatCfg != null && pDatCfg.pCfgCur != null && *(int*)((int)pDatCfg.pCfgCur + 0x142) != 0 )
            {
                //CFGOSC1
                if( *(double*)((int)pDatCfg.pCfgCur + 0x11c) == 0 ) 
                    Update();
                else VValue = *(int*)((int)pDatCfg.pCfgCur + 0x142) / *(double*)((int)pDatCfg.pCfgCur + 0x11c);                
            }
        }

        public override unsafe double Real
        {
            get
            {
                // Divides by RealFreq, so it follows the measured quotient when one exists; it is
                // 0 when the int at 0x142 is 0.
                if( pDatCfg != null && pDatCfg.pCfgCur != null && *(int*)((int)pDatCfg.pCfgCur + 0x142) != 0 )
                    return *(int*)((int)pDatCfg.pCfgCur + 0x142) / RealFreq;
                else return 0;
            }
        }

        public unsafe double Freq
        {
            get
            {
                if( pDatCfg != null && pDatCfg.pCfgCur != null  )
                    return *(int*)((int)pDatCfg.pCfgCur + 0x142) / Value;                
                else return 0;
            }
        }

        public unsafe double RealFreq
        {
            get
            {
                // Uses the measured double at 0x14 when it is non-zero. Otherwise it takes the
                // smaller of Freq and the double at OOControl.instinfo+21.
                if( pDatCfg != null && pDatCfg.pDat != null && *(double*)((int)pDatCfg.pDat + 0x14) != 0 )
                    return *(double*)((int)pDatCfg.pDat + 0x14);
                else return Math.Min(Freq, *(double*)((int)OOControl.instinfo+21));
            }
        }
    }
    
    public class OOScopeValueTimePosition : OOScopeValueOffset
    {
        OOScopeValueTimeBase TimeBase;

        /// <summary>
        /// The time base takes the place of the range, so OnRange gives precision from
        /// Utils.Find125 of base/10000 with a floor of 1e-10. The limits set here then replace the
        /// ones set by the offset constructor.
        /// </summary>
        public OOScopeValueTimePosition(OOScopeValueTimeBase TimeBase)
            : base(-1, TimeBase)
        {
            // Position
            this.TimeBase = TimeBase;
            
            Type="s";
            Min=-36000;
            Max=36000;
            Small=0.000000001;
            Precision=Small;
            Name="Pos.";
            LName="Position";
            szDef = "0 s";
            szTip = "osc.time.position";
        }

        private unsafe void DtorOnly()
        {
            TimeBase = null;
        }

        
        
        protected override unsafe void Update()
        {
            // Unlike a channel offset, the position is stored without negation at 0x12a, and
            // SetDatCfg reads it back unchanged.
            if( pDatCfg != null && pDatCfg.pCfgCur != null )
            {
                //CFGOSC1
                *(double*)((int)pDatCfg.pCfgCur + 0x12a) = VValue;
            }
        }

        public override unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            base.SetDatCfg(pDatCfg);
            if( pDatCfg != null && pDatCfg.pCfgCur != null )
            {
                //CFGOSC1
                VValue = *(double*)((int)pDatCfg.pCfgCur + 0x12a);
            }
        }

        public override unsafe double Real
        {
            get
            {
                // Reports the measured double at 0x1c only when the double at 0x14 is non-zero;
                // otherwise it reports the set position.
                if( pDatCfg != null && pDatCfg.pDat != null && *(double*)((int)pDatCfg.pDat + 0x14) != 0 )
                    return *(double*)((int)pDatCfg.pDat + 0x1c);
                else return VValue;
            }
        }

        public override double DigReal
        {
            get
            {
                double rv = Real;
                return rv;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// This DtorOnly is the private one of this class, which drops TimeBase. base.Dispose(true)
        /// then runs OOScopeValueOffset's own disposal.
        /// </summary>
        protected unsafe override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a)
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
