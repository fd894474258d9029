/*
 * Keeps a frozen copy of another channel's waveform so it can be shown beside live data.
 * SetChannel copies the source's acquisition configuration and sample buffers into memory this
 * channel owns, and points its own time base, RefTime, at that copy. FreeData releases the copy,
 * and SetChannel, LoadSettings and Dispose call it before replacing or dropping data. SetDatCfg is
 * empty, so new acquisitions leave the stored samples alone. SaveSettings and LoadSettings store
 * the samples themselves, not just the source name.
 */
using System;

namespace Instrumentation
{
    unsafe public class OOScopeChannelRef : OOScopeChannel
    {
        public int iOp;

        /// <summary>
        /// Name of the channel last copied; RefUpdate copies from it again.
        /// </summary>
        public string SrcName;

        /// <summary>
        /// A separate time base, so the reference keeps the timing of its copy while the scope's
        /// time base moves on.
        /// </summary>
        public OOScopeChannelTime RefTime;
        public OOScopeViewOnFull ViewOnFull;
        public OOScopeViewOnVisible ViewOnVisible;

        /// <summary>
        /// Collections searched by SetChannel, real channels first.
        /// </summary>
        public OOScopeRGChannel RealChannels;
        public OOScopeRGChannel MathChannels;

        /// <summary>
        /// Passes no time base to the base class and sets ChannelTime here instead. Names follow
        /// the one-based index, so iCh 0 gives "R1" and "Ref 1".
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
            // Changes to the reference's own time position or time base reach listeners as
            // configuration events.
            RefTime.EventConfig += DoEventConfig;

            // The view chain is built on RefTime, not on the scope's time base.
            ViewOnFull = new OOScopeViewOnFull(RefTime, null);
            ViewOnVisible = new OOScopeViewOnVisible(ViewOnFull, null);

            // Sample mode cannot be changed on a stored copy.
            SampleMode.Enabled = false;

            InitEventConfig();
        }

        public override void OnEventSampleMode()
        {
            raise_EventConfig();
        }

        /// <summary>
        /// With a copy held, the filter is read from the raw configuration block at an offset that
        /// depends on iCh. Without one, it falls back to the AcqFilter value recorded by
        /// SetChannel.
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
        /// Empty, so configurations handed to every channel do not replace the copy.
        /// </summary>
        public override void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
        }

        /// <summary>
        /// Copies again from the same source; if that source is gone or has no data, the old copy
        /// stays.
        /// </summary>
        public void RefUpdate()
        {
            SetChannel(SrcName);
        }

        /// <summary>
        /// The source name and units are always written. Configuration, precision and samples are
        /// written only while a copy is held, and min and max only if they exist.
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

        /// <summary>
        /// Copies the present waveform of the real or math channel called name: its own copy of
        /// the acquisition (configuration and time data, which RefTime then shows) and of the
        /// channel's samples, with the source's scale, units and precision. A name that matches
        /// no channel, or a channel without data, leaves the reference as it was.
        /// </summary>
        public void SetChannel(string name)
        {
            OOScopeChannel src = null;
            if (RealChannels != null)
                src = RealChannels[name];
            if (src == null && MathChannels != null)
                src = MathChannels[name];
            if (src == null || src.pDatCfg == null || src.rgData == null)
                return;
            // If cloning fails, the call returns before anything has been freed.
            OOScopeDatCfg dc = src.pDatCfg.Clone(false);
            if (dc == null)
                return;

            // Old buffers are freed only once the new configuration exists, so a failed call
            // leaves the previous reference intact.
            FreeData();
            pDatCfg = dc;
            SrcName = src.Name;
            // The main samples use Size and the envelope uses SizeMinMax, the same counts that
            // SaveSettings writes.
            rgData = CopyData(src.rgData, dc.Size);
            if (src.rgMin != null)
                rgMin = CopyData(src.rgMin, dc.SizeMinMax);
            if (src.rgMax != null)
                rgMax = CopyData(src.rgMax, dc.SizeMinMax);
            Precision = src.Precision;
            Units = src.Units;
            Range.Value = src.Range.Value;
            Offset.VValue = src.Offset.VValue;
            AcqFilter = src.AcqFilterReal;
            RefTime.SetDatCfg(pDatCfg);
            raise_EventData();
            DoEventConfig();
        }

        /// <summary>
        /// Returns a new buffer of n doubles that the caller owns; for example, n = 500 copies 4000
        /// bytes. For zero or negative n it returns null without reading rg.
        /// </summary>
        static double* CopyData(double* rg, int n)
        {
            if (n <= 0)
                return null;
            double* p = (double*)Module1.@new((uint)(n * sizeof(double)));
            Module1.memcpy(p, rg, (uint)(n * sizeof(double)));
            return p;
        }

        /// <summary>
        /// Frees the copied samples and the copy of the acquisition.
        /// </summary>
        void FreeData()
        {
            // RefTime is detached first so it no longer refers to the configuration disposed
            // below.
            if (RefTime != null)
                RefTime.SetDatCfg(null);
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
            if (pDatCfg != null)
            {
                pDatCfg.Dispose();
                pDatCfg = null;
            }
        }

        /// <summary>
        /// Reads back what SaveSettings wrote: the copy of the acquisition and the samples.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            // FreeData runs first, so if the saved configuration cannot be read the channel ends
            // with no data, though SrcName and units are still restored.
            string szCh = szKey + ".channel." + Name;
            FreeData();
            SrcName = cfg.Get(szCh + ".source", "");
            OOScopeDatCfg dc = new OOScopeDatCfg(null);
            if (dc.LoadSettings(cfg, szCh + ".datcfg"))
            {
                pDatCfg = dc;
                Precision = cfg.Get(szCh + ".precision", Precision);
                rgData = (double*)Module1.@new((uint)(pDatCfg.Size * sizeof(double)));
                // Zero-filled first, so any entries that LoadArray does not set read as 0.
                Module1.memset(rgData, 0, (uint)(pDatCfg.Size * sizeof(double)));
                OOScopeDatCfg.LoadArray(cfg, szCh + ".data", rgData, pDatCfg.Size);
                // The min and max buffers are created only when their keys exist and the envelope
                // size is positive; otherwise they stay null.
                if (cfg.GetArray(szCh + ".mindata") != null && pDatCfg.SizeMinMax > 0)
                {
                    rgMin = (double*)Module1.@new((uint)(pDatCfg.SizeMinMax * sizeof(double)));
                    OOScopeDatCfg.LoadArray(cfg, szCh + ".mindata", rgMin, pDatCfg.SizeMinMax);
                }
                if (cfg.GetArray(szCh + ".maxdata") != null && pDatCfg.SizeMinMax > 0)
                {
                    rgMax = (double*)Module1.@new((uint)(pDatCfg.SizeMinMax * sizeof(double)));
                    OOScopeDatCfg.LoadArray(cfg, szCh + ".maxdata", rgMax, pDatCfg.SizeMinMax);
                }
                RefTime.SetDatCfg(pDatCfg);
            }
            else
            {
                // The unused configuration is disposed when loading it fails.
                dc.Dispose();
            }
            Units = cfg.Get(szCh + ".units", "V");
            base.LoadSettings(cfg, szKey, cfgValue, cfgStyle);
            raise_EventData();
        }

        protected override void Dispose(bool bDis)
        {
            try
            {
                if (bDis)
                {
                    // Detached before FreeData and before RefTime is disposed, so later RefTime
                    // events no longer reach this channel.
                    if (RefTime != null)
                        RefTime.EventConfig -= DoEventConfig;
                    FreeData();
                    // The views are disposed before RefTime, on which they were built.
                    if (ViewOnVisible != null)
                    {
                        ViewOnVisible.Dispose();
                        ViewOnVisible = null;
                    }
                    if (ViewOnFull != null)
                    {
                        ViewOnFull.Dispose();
                        ViewOnFull = null;
                    }
                    if (RefTime != null)
                    {
                        RefTime.Dispose();
                        RefTime = null;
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
                    RealChannels = null;
                    MathChannels = null;
                }
            }
            finally
            {
                base.Dispose(bDis);
            }
        }
    }
}
