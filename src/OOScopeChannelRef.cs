using System;

namespace Instrumentation
{
    /// <summary>
    /// A stored waveform copy with its own time base (RefTime) and views, decoupled from the live
    /// acquisition.
    /// </summary>
    unsafe public class OOScopeChannelRef : OOScopeChannel
    {
        public int iOp;

        public string SrcName;

        public OOScopeChannelTime RefTime;
        public OOScopeViewOnFull ViewOnFull;
        public OOScopeViewOnVisible ViewOnVisible;

        public OOScopeRGChannel RealChannels;
        public OOScopeRGChannel MathChannels;

        /// <summary>
        /// The base receives no time base; the shared ChannelTime is set afterwards, while RefTime
        /// drives this channel's own display.
        /// </summary>
        public OOScopeChannelRef(int iCh, OODrawStyle DrawStyle, System.Drawing.Color col, OOScopeChannelTime ChannelTime, OOScopeRGChannel RealChannels, OOScopeRGChannel MathChannels)
            : base(null, iCh, "R" + (iCh + 1), "Ref " + (iCh + 1), DrawStyle, col)
        {
            this.ChannelTime = ChannelTime;
            this.RealChannels = RealChannels;
            this.MathChannels = MathChannels;

            iOp = 0;
            IsRef = true;

            Range = new OOScopeValueRange(-1);
            Range.szDef = "1 V/div";
            Range.szTip = "osc.ref.range";
            Offset = new OOScopeValueOffset(-1, Range);
            Offset.szDef = "0 V";
            Offset.szTip = "osc.ref.offset";

            RefTime = new OOScopeChannelTime(DrawStyle);
            RefTime.TimePosition.Name = "Time Position";
            RefTime.TimeBase.Name = "Time Base";
            // A change to the reference time base reconfigures this channel.
            RefTime.EventConfig += DoEventConfig;

            ViewOnFull = new OOScopeViewOnFull(RefTime, null);
            ViewOnVisible = new OOScopeViewOnVisible(ViewOnFull, null);

            // Sample mode is disabled because a stored copy is not acquired.
            SampleMode.Enabled = false;

            InitEventConfig();
        }

        public override void OnEventSampleMode()
        {
            _EventConfig();
        }

        /// <summary>
        /// Reads the filter from the stored raw configuration: 8 header bytes plus 69 bytes per
        /// channel, field at offset 4; e.g. channel 1 reads at byte 81.
        /// </summary>
        public override TAcqFilter AcqFilterReal
        {
            get
            {
                if (pDatCfg != null && pDatCfg.pCfg != null)
                    return (TAcqFilter)(*(Int32*)((byte*)pDatCfg.pCfg + 8 + iCh * 69 + 4));
                else
                    return AcqFilter;
            }
        }

        /// <summary>
        /// Left empty so live configuration changes never overwrite the stored copy.
        /// </summary>
        public override void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
        }

        /// <summary>
        /// Recopies the waveform from the channel named SrcName.
        /// </summary>
        public void RefUpdate()
        {
            SetChannel(SrcName);
        }

        /// <summary>
        /// Data arrays are saved only when a stored configuration exists; min and max arrays use
        /// SizeMinMax, not Size.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            cfg.Set(szKey + ".channel." + Name + ".source", SrcName);

            if (pDatCfg != null)
            {
                pDatCfg.SaveSettings(cfg, szKey + ".channel." + Name + ".datcfg");
                cfg.Set(szKey + ".channel." + Name + ".precision", Precision);
                cfg.SetArray(szKey + ".channel." + Name + ".data", rgData, pDatCfg.Size);
                if (rgMin != null)
                    cfg.SetArray(szKey + ".channel." + Name + ".mindata", rgMin, pDatCfg.SizeMinMax);
                if (rgMax != null)
                    cfg.SetArray(szKey + ".channel." + Name + ".maxdata", rgMax, pDatCfg.SizeMinMax);
            }
            cfg.Set(szKey + ".channel." + Name + ".units", Units);

            base.SaveSettings(cfg, szKey);
        }

        protected override void Dispose(bool bDis)
        {
            try
            {
                if (bDis)
                {
                    if (Offset != null)
                    {
                        Offset.Enabled = true;
                        Offset.EventConfig = null;
                        Offset.EventData = null;
                        Offset.Dispose(true);
                        Offset = null;
                    }

                    if (Range != null)
                    {
                        Range.Enabled = false;
                        Range.Event = null;
                        Range.EventConfig = null;
                        Range.EventData = null;
                        Range.Dispose(true);
                        Range = null;
                    }

                    if (SampleMode != null)
                    {
                        SampleMode.Enabled = false;
                        SampleMode.Free = false;
                        SampleMode.Event = null;
                        SampleMode.EventConfig = null;
                        SampleMode.EventData = null;
                        SampleMode.Dispose();
                    }

                    if (Enabled != null)
                    {
                        Enabled.Enabled = false;
                        Enabled.Free = false;
                        Enabled.Event = null;
                        Enabled.EventConfig = null;
                        Enabled.EventData = null;
                        Enabled.Dispose();
                        Enabled = null;
                    }
                }
            }
            finally
            {
                base.Dispose(bDis);
            }
        }
    }
}
