/*
 * Computes a scope channel's samples from other channels. In Simple mode it applies one of four
 * arithmetic operations to two source channels; in Custom mode it evaluates a decoded expression
 * tree. SetMath, the CustomFunction setter and the MathMode event all lead to OnMathMode, which
 * recomputes the buffer through DoMath and then raises a configuration event. DoMath sizes its
 * unmanaged buffer from pDatCfg, so it does nothing but notify listeners until SetDatCfg has
 * supplied a configuration. DataSample computes the same value for one row of per-channel samples,
 * and the settings methods persist the sources, operation, expression text and mode.
 */
using System;
using System.Collections.Generic;

namespace Instrumentation
{
    public unsafe class OOScopeChannelMath : OOScopeChannel
    {
        public OOScopeChannel pChannelA = null;
        public OOScopeChannel pChannelB = null;
        /// <summary>
        /// Simple-mode operation: 0 adds, 1 subtracts B from A, 2 multiplies and 3 divides A by B;
        /// DataSample yields 0 for any other value.
        /// </summary>
        public int iOp;

        /// <summary>
        /// Collection used for the default sources (entries 0 and 1), for finding saved source
        /// names again, and as the input that custom expressions evaluate against.
        /// </summary>
        public OOScopeRGChannel RGChannel;

        /// <summary>
        /// Index 0 selects Simple mode (two sources and iOp); any other index selects Custom mode
        /// (CustomFunction).
        /// </summary>
        public OOValue MathMode;
        OOScopeMathNode iCustomFunction;

        /// <summary>
        /// Names follow the one-based index, so iCh 0 gives "M1" and "Math 1".
        /// </summary>
        public OOScopeChannelMath(OOScopeChannelTime ChannelTime, int iCh, OODrawStyle DrawStyle, System.Drawing.Color col, OOScopeRGChannel RGChannel)
            : base(ChannelTime, iCh, "M" + (iCh + 1), "Math " + (iCh + 1), DrawStyle, col)
        {
            this.RGChannel = RGChannel;

            IsMath = true;

            Range = new OOScopeValueRange(-1);
            Range.szDef = "1 V/div";
            Range.szTip = "osc.math.range";
            Offset = new OOScopeValueOffset(-1, Range);
            Offset.szDef = "0 V";
            Offset.szTip = "osc.math.offset";

            MathMode = new OOValue("osc.channel.math.mode");
            MathMode.Name = "Math Mode";
            MathMode.PresetAdd("Simple");
            MathMode.PresetAdd("Custom");
            MathMode.Event += OnMathMode;

            InitEventConfig();

            // Assigning null installs the decoded default "C1+C2", so Custom mode has a function
            // before any settings are loaded.
            CustomFunction = null;
            // Defaults to the first two entries of RGChannel with operation 0, that is A + B.
            SetMath(RGChannel[0], RGChannel[1], 0);
        }

        public override void Remove()
        {
            base.Remove();
        }

        /// <summary>
        /// Stores the configuration and recomputes the samples against its size. Only then does it
        /// pass the configuration to Range and Offset and announce new data.
        /// </summary>
        public override void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            this.pDatCfg = pDatCfg;

            DoMath();

            if (Range != null)
                Range.SetDatCfg(pDatCfg);
            if (Offset != null)
                Offset.SetDatCfg(pDatCfg);

            raise_EventData();
        }

        /// <summary>
        /// Any change of sources or operation recomputes at once. In Simple mode a null source
        /// makes DoMath keep the previous buffer.
        /// </summary>
        public void SetMath(OOScopeChannel pChannelA, OOScopeChannel pChannelB, int iOp)
        {
            this.pChannelA = pChannelA;
            this.pChannelB = pChannelB;
            this.iOp = iOp;
            OnMathMode();
        }

        public OOScopeMathNode CustomFunction
        {
            get { return iCustomFunction; }
            set
            {
                object o = null;

                // Decode returns object, so its result is type-checked before the cast.
                if (value == null)
                {
                    o = OOScopeMathNode.Decode("C1+C2");
                    if (o != null && o.GetType() == typeof(OOScopeMathNode))
                        value = (OOScopeMathNode)o;
                }

                // If decoding the default also fails, the previous function stays, so this setter
                // never clears a function once one is set.
                if (value != null)
                    iCustomFunction = value;

                // Recomputes even when the same function is assigned again.
                OnMathMode();
            }
        }

        /// <summary>
        /// A sample mode change only reports a configuration change; the samples are not recomputed
        /// here.
        /// </summary>
        public override void OnEventSampleMode()
        {
            raise_EventConfig();
        }

        /// <summary>
        /// Shared handler for the mode preset, source changes and function changes: recompute
        /// first, then report the configuration.
        /// </summary>
        void OnMathMode()
        {
            DoMath();
            DoEventConfig();
        }

        /// <summary>
        /// rgMin and rgMax are released and not reallocated, so after a computation a math channel
        /// carries no min/max envelope.
        /// </summary>
        public void DoMath()
        {
            // Without a configuration there is no sample count, so listeners are notified and any
            // existing buffer is kept.
            if (pDatCfg == null)
            {
                raise_EventData();
                return;
            }

            // Nothing is freed or recomputed unless the active mode has its inputs: both sources
            // in Simple mode, or a function in Custom mode.
            if (((MathMode.Index == 0) && (pChannelA != null) && (pChannelB != null)) || ((MathMode.Index != 0) && (CustomFunction != null)))
            {
                if (rgData != null)
                {
                    Module1.delete(rgData);
                    rgData = null;
                }

                if (rgMin != null)
                {
                    Module1.delete(rgMin);
                    rgMin = null;
                }

                if (rgMax != null)
                {
                    Module1.delete(rgMax);
                    rgMax = null;
                }

                // A size of zero leaves rgData null after the old buffers are freed, but Precision
                // is still updated below.
                if (pDatCfg.Size != 0)
                {
                    // Holds pDatCfg.Size doubles; for example, 1000 samples take 8000 bytes.
                    rgData = (double*)Module1.@new((uint)(sizeof(double) * pDatCfg.Size));
                    if (MathMode.Index != 0)
                    {
                        for (int i = 0; i < pDatCfg.Size; i++)
                        {
                            // Each sample is evaluated from the channel collection and the scope's
                            // time base at index i.
                            rgData[i] = CustomFunction.Data(RGChannel, (OOScopeChannelTime)ChannelTime, i);
                        }
                    }
                    else
                    {
                        // Combines the two source buffers element by element over the same count;
                        // DoOp also covers sources whose buffers are null.
                        DoOp(rgData, pChannelA.rgData, pChannelB.rgData, pDatCfg.Size);
                    }
                }
                // Custom mode derives Precision from the range, so a VValue of 1 gives 0.0001.
                // Simple mode takes the smaller Precision of the two sources.
                if (MathMode.Index != 0)                
                    Precision = Range.VValue / 10000;                
                else
                    Precision = Math.Min(pChannelA.Precision, pChannelB.Precision);
            }

            raise_EventData();
        }

        /// <summary>
        /// In Simple mode rgData is indexed by the sources' channel numbers. For example, with
        /// sources at iCh 0 and 2 and iOp 1 the result is rgData[0] - rgData[2]. When the active
        /// mode lacks its inputs the result is 0.
        /// </summary>
        public double DataSample(double[] rgData, int cDisplay, int idx, double sTime)
        {
            double val;
            if ((MathMode.Index == 0) && (pChannelA != null) && (pChannelB != null))
            {
                switch (iOp)
                {
                    case 0:
                        val = rgData[pChannelA.iCh] + rgData[pChannelB.iCh];
                        break;
                    case 1:
                        val = rgData[pChannelA.iCh] - rgData[pChannelB.iCh];
                        break;
                    case 2:
                        val = rgData[pChannelA.iCh] * rgData[pChannelB.iCh];
                        break;
                    case 3:
                        // Double division does not throw, so a zero divisor gives infinity or NaN.
                        val = rgData[pChannelA.iCh] / rgData[pChannelB.iCh];
                        break;
                    default:
                        val = 0;
                        break;
                }
            }
            else if ((MathMode.Index != 0) && (CustomFunction != null))
            {
                val = CustomFunction.DataSample(rgData, cDisplay, idx, sTime);
            }
            else
            {
                val = 0;
            }

            return val;
        }

        /// <summary>
        /// Writes s results into rg. If only one source has a buffer, it is copied unchanged
        /// whatever iOp is; if neither has one, rg is zero-filled.
        /// </summary>
        unsafe void DoOp(double* rg, double* rga, double* rgb, int s)
        {
            int i;
            if ((rga != null) && (rgb != null))
            {
                for (i = 0; i < s; i++)
                {
                    switch (iOp)
                    {
                        case 0:
                            rg[i] = rga[i] + rgb[i];
                            break;
                        case 1:
                            rg[i] = rga[i] - rgb[i];
                            break;
                        case 2:
                            rg[i] = rga[i] * rgb[i];
                            break;
                        case 3:
                            rg[i] = rga[i] / rgb[i];
                            break;
                    }
                }
            }
            else if (rga != null)
                Module1.memcpy(rg, rga, (uint)(s * sizeof(double)));
            else if (rgb != null)
                Module1.memcpy(rg, rgb, (uint)(s * sizeof(double)));
            else
                Module1.memset(rg, 0, (uint)(s * sizeof(double)));
        }

        /// <summary>
        /// All keys share the prefix szKey + ".channel." + Name + ".", so szKey "scope" gives keys
        /// such as "scope.channel.M1.operation". Nothing is written once Range or Offset has been
        /// released.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            if ((Offset == null) || (Range == null))
                return;

            cfg.Set(szKey + ".channel." + Name + ".units", Units);

            base.SaveSettings(cfg, szKey);

            szKey = szKey + ".channel." + Name + ".";
            // Sources are stored by Name so LoadSettings can look them up again in RGChannel.
            if (pChannelA != null)
                cfg.Set(szKey + "channela", pChannelA.Name);
            if (pChannelB != null)
                cfg.Set(szKey + "channelb", pChannelB.Name);
            cfg.Set(szKey + "operation", iOp);
            // FNumberFormat is forced on while the expression is turned into text and then
            // restored. LoadSettings sets the same switch around Decode, so the text is written
            // and parsed under one setting.
            bool nf = Utils.FNumberFormat;
            Utils.FNumberFormat = true;
            if (CustomFunction != null)
                cfg.Set(szKey + "custom", CustomFunction.Text);
            Utils.FNumberFormat = nf;
            MathMode.SaveSettings(cfg, szKey + "mode");
        }

        /// <summary>
        /// Restores in a fixed order: units, base settings, sources and operation, the expression,
        /// and the mode last.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            object o;
            OOScopeChannel pA = null;
            OOScopeChannel pB = null;

            o = null;

            if ((Offset == null) || (Range == null))
                return;

            Units = cfg.Get(szKey + ".channel." + Name + ".units", "V");

            base.LoadSettings(cfg, szKey, cfgValue, cfgStyle);

            szKey = szKey + ".channel." + Name + ".";
            // A saved name that matches no channel falls back to the first or second entry, as in
            // the constructor.
            pA = RGChannel[cfg.Get(szKey + "channela", "C1")];
            if (pA == null)
                pA = RGChannel[0];
            pB = RGChannel[cfg.Get(szKey + "channelb", "C2")];
            if (pB == null)
                pB = RGChannel[1];
            int iOp = cfg.Get(szKey + "operation", 0);
            SetMath(pA, pB, iOp);

            bool nf = Utils.FNumberFormat;
            Utils.FNumberFormat = true;
            o = OOScopeMathNode.Decode(cfg.Get(szKey + "custom", "C1+C2"));
            Utils.FNumberFormat = nf;
            // Text that fails to decode assigns null, which the setter replaces with the default
            // "C1+C2".
            if (o != null && o.GetType() == typeof(OOScopeMathNode))
                CustomFunction = (OOScopeMathNode)o;
            else
                CustomFunction = null;

            MathMode.LoadSettings(cfg, szKey + "mode");
        }

        /// <summary>
        /// Handlers are detached before the buffers are freed so a late event cannot compute into
        /// released memory. Range and Offset were created here and are freed here; the rest
        /// belongs to the base.
        /// </summary>
        protected override void Dispose(bool bDis)
        {
            try
            {
                if (bDis)
                {
                    if (MathMode != null)
                    {
                        MathMode.Event -= OnMathMode;
                        MathMode.Dispose();
                        MathMode = null;
                    }

                    if (rgData != null)
                    {
                        Module1.delete(rgData);
                        rgData = null;
                    }

                    if (rgMin != null)
                    {
                        Module1.delete(rgMin);
                        rgMin = null;
                    }

                    if (rgMax != null)
                    {
                        Module1.delete(rgMax);
                        rgMax = null;
                    }

                    if (Offset != null)
                    {
                        Offset.Event -= DoEventConfig;
                        Offset.Dispose();
                        Offset = null;
                    }

                    if (Range != null)
                    {
                        Range.Event -= DoEventConfig;
                        Range.Dispose();
                        Range = null;
                    }

                    // Only the references are dropped; this channel does not dispose the source
                    // channels or the collection.
                    pChannelA = null;
                    pChannelB = null;
                    RGChannel = null;
                    iCustomFunction = null;
                }
            }
            finally
            {
                base.Dispose(bDis);
            }
        }
    }
}
