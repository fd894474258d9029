/*
 * Manages saved scope data pages and shows them as presets. Preset 0 is the live buffer, and
 * preset k (for k ≥ 1) maps to rgDatCfg[k-1], so Preset.Count stays one more than Count through
 * Add, Remove and PresetClear. Each Buffer event runs Update, which recomputes whether the buffer
 * is enabled and passes the selected page to the channels. Pages come from cloning the buffer's
 * current capture or from an opened file. They get unique display names through SetPageNameText,
 * are disposed when removed, and are written to settings under keys indexed by page and channel.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    public partial class OOScopeDatCfgPages : OOValue
    {
        /// <summary>
        /// Saved pages in the order they were added; each sits one position below its preset entry.
        /// </summary>
        private BindingList<OOScopeDatCfg> rgDatCfg;
        private OOScopeDatCfgBuffers Buffer;
        private OOScopeChannels pChannels;

        /// <summary>
        /// The "Buffer" preset added here takes index 0 and is never removed by Remove, PresetClear
        /// or DoPageRemove.
        /// </summary>
        public OOScopeDatCfgPages(OOScopeDatCfgBuffers Buffer) : base(TValueStyle.Preset, "")
        {
            // If construction throws before the flag is set, the finally block disposes the base.
            bool flag = false;
            try
            {
                this.Buffer = Buffer;
                this.pChannels = Buffer.pChannels;
                this.rgDatCfg = new BindingList<OOScopeDatCfg>();
                base.PresetAdd("Buffer");
                base.Enabled = false;
                // From here on, every Buffer event reruns Update, so the enable state and the
                // channels' data configuration follow the buffer.
                Buffer.Event += new SimpleEvent(this.Update);
                base.Max = 0.0;
                base.Min = 0.0;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Appends the page and its preset name as given, with no deduplication, and always returns
        /// true. Callers rename the entry afterwards with SetPageNameText.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Add(OOScopeDatCfg p, string name)
        {
            this.rgDatCfg.Add(p);
            base.PresetAdd(name);
            return true;
        }

        /// <summary>
        /// Indexes outside 0..Count-1 are ignored. The page is disposed before it is removed, and
        /// its preset sits at i+1 because of the buffer entry.
        /// </summary>
        public void Remove(int i)
        {
            if ((i >= 0) && (i < this.Count))
            {
                IDisposable disposable = this.rgDatCfg[i];
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                this.rgDatCfg.RemoveAt(i);
                base.PresetRemove(i + 1);
            }
        }

        /// <summary>
        /// Disposes every page, then trims the presets down to the single "Buffer" entry. Does
        /// nothing if the list was never created.
        /// </summary>
        public override void PresetClear()
        {
            if (this.rgDatCfg != null)
            {
                for (int i = 0; i < this.rgDatCfg.Count; i++)
                {
                    IDisposable disposable = this.rgDatCfg[i];
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                this.rgDatCfg.Clear();
                while (base.Preset.Count > 1)
                {
                    base.PresetRemove(1);
                }
            }
        }

        public int Count
        {
            get
            {
                return ((this.rgDatCfg != null) ? this.rgDatCfg.Count : 0);
            }
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing, so callers must check the
        /// result.
        /// </summary>
        public OOScopeDatCfg this[int n]
        {
            get
            {
                return (((n >= 0) && (n < this.Count)) ? this.rgDatCfg[n] : null);
            }
        }

        public void DoEnables()
        {
            // The buffer is enabled only when this value is enabled, the buffer preset (Index 0)
            // is selected, and Buffer.Max is not negative.
            this.Buffer.Enabled = ((base.Enabled && (base.Index == 0)) && (this.Buffer.Max >= 0.0)) ? true : false;
        }

        protected override void Update()
        {
            // The enable state is refreshed first, then the channels are pointed at the newly
            // selected data.
            this.DoEnables();
            this.pChannels.SetDatCfg(this.Selected);
        }

        public OOScopeDatCfg Selected
        {
            get
            {
                // Index 0 gives the buffer's own selection, and 1..Count gives rgDatCfg[Index-1],
                // so Index 3 gives rgDatCfg[2]. Any other index gives null.
                return ((base.Index == 0) ? this.Buffer.Selected : (((base.Index <= 0) || (base.Index > this.rgDatCfg.Count)) ? null : this.rgDatCfg[base.Index - 1]));
            }
        }

        public unsafe void DoPageSave()
        {
            // A page is saved only if the buffer has a selected capture holding at least one valid
            // sample.
            if (((this.Buffer.Selected != null) && (this.Buffer.Selected.pDat != null)) && (this.Buffer.Selected.pDat->cntValid != 0))
            {
                // The clone is added under the placeholder "Tab", and the next call renames that
                // last preset into a unique "Tab (n)" with empty text.
                this.Add(this.Buffer.Selected.Clone(true), "Tab");
                this.SetPageNameText("Tab", "");
            }
        }

        /// <summary>
        /// idx must name a page (1..Count), because the text goes to this[idx-1], which is null for
        /// the buffer entry at 0. Names are trimmed, and an empty or null name becomes "Tab".
        /// </summary>
        public void SetPageNameText(int idx, string szName, string szText)
        {
            if (szName != null)
            {
                szName = szName.Trim();
            }
            if (string.IsNullOrEmpty(szName))
            {
                szName = "Tab";
            }
            if (szName.Length > 20)
            {
                // Names longer than 20 characters are cut to 17 characters plus "...", so the
                // result is exactly 20 characters.
                szName = szName.Substring(0, 0x11) + "...";
            }
            // A "Tab" name always gets a number starting at 1, while other names are numbered only
            // when they clash.
            int num = (szName == "Tab") ? 1 : 0;
            int i = 0;
            while (i < base.Preset.Count)
            {
                // Every other preset is compared with the candidate, and the scan restarts after
                // each clash. For example, with "Tab (1)" and "Tab (2)" already present, the
                // candidate goes from "Tab (1)" to "Tab (2)" and ends as "Tab (3)". Likewise "run"
                // becomes "run (1)" if "run" exists.
                if ((i != idx) && (base.Preset[i] == (szName + ((num != 0) ? (" (" + num.ToString() + ")") : ""))))
                {
                    num++;
                    i = 0;
                }
                else
                {
                    i++;
                }
            }
            szName = szName + ((num != 0) ? (" (" + num.ToString() + ")") : "");
            this[idx - 1].Text = szText;
            base.Preset[idx] = szName;
            // Raised after the name and text are stored, so listeners see the final values.
            base.raise_EventPreset();
        }

        public void SetPageNameText(string szName, string szText)
        {
            // Targets the last preset, which is the page most recently added.
            this.SetPageNameText(base.Preset.Count - 1, szName, szText);
        }

        public string PageName(int i)
        {
            // Out-of-range indexes give "", and index 0 gives the buffer's name.
            return (((i < 0) || (i >= base.Preset.Count)) ? "" : base.Preset[i]);
        }

        public string PageText(int i)
        {
            // The buffer entry (0) and missing pages give "".
            OOScopeDatCfg cfg = null;
            if (i > 0)
            {
                cfg = this[i - 1];
            }
            return ((cfg != null) ? cfg.Text : "");
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool DoPageOpen(OOScopeDatCfg dc, string szf)
        {
            string str;
            if (this.Add(dc, szf) != true)
            {
                return false;
            }
            else
            {
                str = szf;
                if (str.LastIndexOf(@"\") > 0)
                {
                    str = str.Substring(str.LastIndexOf(@"\") + 1);
                }
                this.SetPageNameText(str, szf);
                // Selects the newly opened page, which is the last preset.
                base.Index = base.Preset.Count - 1;
                return true;
            }
        }

        /// <summary>
        /// The scan starts at 1 so the buffer entry can never match. Only the first page whose
        /// preset name equals sz is removed.
        /// </summary>
        public void DoPageRemove(string sz)
        {
            for (int i = 1; i < base.Preset.Count; i++)
            {
                if (base.Preset[i] == sz)
                {
                    this.Remove(i - 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Writes only when cfg.SaveData is nonzero. Page count and selected index go first, then
        /// each page i under keys ending in "." plus i, with per-channel keys ending in "." plus i,
        /// "." and j.
        /// </summary>
        public override unsafe void SaveSettings(AppSettings cfg, string szKey)
        {
            if (cfg.SaveData != 0)
            {
                int count = this.Count;
                cfg.Set(szKey + ".pages.count", count);
                cfg.Set(szKey + ".pages.index", base.Index);
                // The log line lists the saved pages numbered from 1.
                Utils.frmLoader.AddLog("  tab: ");
                for (int i = 0; i < count; i++)
                {
                    Utils.frmLoader.AddLog((i + 1).ToString() + ", ");
                    // The page's name is read at i+1 to skip the buffer entry.
                    cfg.Set((szKey + ".pages.name.") + i.ToString(), base.Preset[i + 1]);
                    cfg.Set((szKey + ".pages.text.") + i.ToString(), this[i].Text);
                    cfg.Set((szKey + ".pages.dc.nch.") + i.ToString(), this[i].NCh);
                    cfg.Set((szKey + ".pages.dc.size.") + i.ToString(), this[i].Size);
                    cfg.Set((szKey + ".pages.dc.sizenoise.") + i.ToString(), this[i].SizeMinMax);
                    // Both configurations are written field by field, pCfg under ".pages.cfg." and
                    // pCfgCur under ".pages.cfgcur.", with enums stored as int.
                    cfg.Set((szKey + ".pages.cfg.acqmode.") + i.ToString(), (int) this[i].pCfg->acqmode);
                    cfg.Set((szKey + ".pages.cfg.filtertrig.") + i.ToString(), this[i].pCfg->fTrigFilter);
                    cfg.Set((szKey + ".pages.cfg.ftrignegative.") + i.ToString(), this[i].pCfg->fTrigNegative);
                    cfg.Set((szKey + ".pages.cfg.ftrigpulsemore.") + i.ToString(), this[i].pCfg->fTrigPulseMore);
                    cfg.Set((szKey + ".pages.cfg.hzacqfreq.") + i.ToString(), this[i].pCfg->hzAcq);
                    cfg.Set((szKey + ".pages.cfg.nacqsamples.") + i.ToString(), this[i].pCfg->nAcq);
                    cfg.Set((szKey + ".pages.cfg.ndisplaysamples.") + i.ToString(), this[i].pCfg->nSamples);
                    cfg.Set((szKey + ".pages.cfg.ntrigchannel.") + i.ToString(), this[i].pCfg->nTrigCh);
                    cfg.Set((szKey + ".pages.cfg.vTrigHyst.") + i.ToString(), this[i].pCfg->vTrigHyst);
                    cfg.Set((szKey + ".pages.cfg.strigholdoff.") + i.ToString(), this[i].pCfg->sTrigHoldOff);
                    cfg.Set((szKey + ".pages.cfg.strigpos.") + i.ToString(), this[i].pCfg->sTrig);
                    cfg.Set((szKey + ".pages.cfg.strigpulselength.") + i.ToString(), this[i].pCfg->sTrigPulseLen);
                    cfg.Set((szKey + ".pages.cfg.trigmode.") + i.ToString(), (int) this[i].pCfg->trigmode);
                    cfg.Set((szKey + ".pages.cfg.trigsrcacq.") + i.ToString(), (int) this[i].pCfg->trigsrcAcq);
                    cfg.Set((szKey + ".pages.cfg.fTrigTypeSimple.") + i.ToString(), (int) this[i].pCfg->fTrigTypeSimple);
                    cfg.Set((szKey + ".pages.cfg.trigtype.") + i.ToString(), (int) this[i].pCfg->trigtype);
                    cfg.Set((szKey + ".pages.cfg.vtriglevel.") + i.ToString(), this[i].pCfg->vTrig);
                    cfg.Set((szKey + ".pages.cfg.vtriglevelh.") + i.ToString(), this[i].pCfg->vTrigH);
                    cfg.Set((szKey + ".pages.cfg.vtriglevell.") + i.ToString(), this[i].pCfg->vTrigL);
                    cfg.Set((szKey + ".pages.cfgcur.acqmode.") + i.ToString(), (int) this[i].pCfgCur->acqmode);
                    cfg.Set((szKey + ".pages.cfgcur.filtertrig.") + i.ToString(), this[i].pCfgCur->fTrigFilter);
                    cfg.Set((szKey + ".pages.cfgcur.ftrignegative.") + i.ToString(), (int)this[i].pCfgCur->fTrigNegative);
                    cfg.Set((szKey + ".pages.cfgcur.ftrigpulsemore.") + i.ToString(), this[i].pCfgCur->fTrigPulseMore);
                    cfg.Set((szKey + ".pages.cfgcur.hzacqfreq.") + i.ToString(), this[i].pCfgCur->hzAcq);
                    cfg.Set((szKey + ".pages.cfgcur.nacqsamples.") + i.ToString(), this[i].pCfgCur->nAcq);
                    cfg.Set((szKey + ".pages.cfgcur.ndisplaysamples.") + i.ToString(), this[i].pCfgCur->nSamples);
                    cfg.Set((szKey + ".pages.cfgcur.ntrigchannel.") + i.ToString(), this[i].pCfgCur->nTrigCh);
                    cfg.Set((szKey + ".pages.cfgcur.vTrigHyst.") + i.ToString(), this[i].pCfgCur->vTrigHyst);
                    cfg.Set((szKey + ".pages.cfgcur.strigholdoff.") + i.ToString(), this[i].pCfgCur->sTrigHoldOff);
                    cfg.Set((szKey + ".pages.cfgcur.strigpos.") + i.ToString(), this[i].pCfgCur->sTrig);
                    cfg.Set((szKey + ".pages.cfgcur.strigpulselength.") + i.ToString(), this[i].pCfgCur->sTrigPulseLen);
                    cfg.Set((szKey + ".pages.cfgcur.trigmode.") + i.ToString(), (int) this[i].pCfgCur->trigmode);
                    cfg.Set((szKey + ".pages.cfgcur.trigsrcacq.") + i.ToString(), (int) this[i].pCfgCur->trigsrcAcq);
                    cfg.Set((szKey + ".pages.cfgcur.fTrigTypeSimple.") + i.ToString(), (int) this[i].pCfgCur->fTrigTypeSimple);
                    cfg.Set((szKey + ".pages.cfgcur.trigtype.") + i.ToString(), (int) this[i].pCfgCur->trigtype);
                    cfg.Set((szKey + ".pages.cfgcur.vtriglevel.") + i.ToString(), this[i].pCfgCur->vTrig);
                    cfg.Set((szKey + ".pages.cfgcur.vtriglevelh.") + i.ToString(), this[i].pCfgCur->vTrigH);
                    cfg.Set((szKey + ".pages.cfgcur.vtriglevell.") + i.ToString(), this[i].pCfgCur->vTrigL);
                    // The capture's own header comes next: acquisition time, valid count,
                    // acquisition rate, trigger position and write index.
                    cfg.Set((szKey + ".pages.timeacq.") + i.ToString(), this[i].pDat->tsAcq);
                    cfg.Set((szKey + ".pages.cntvalid.") + i.ToString(), this[i].pDat->cntValid);
                    cfg.Set((szKey + ".pages.hzacqfreq.") + i.ToString(), this[i].pDat->hzAcq);
                    cfg.Set((szKey + ".pages.strigpos.") + i.ToString(), this[i].pDat->sTrig);
                    cfg.Set((szKey + ".pages.idxwrite.") + i.ToString(), this[i].pDat->idxWrite);
                    // Runs once per channel of the page (NCh).
                    for (int j = 0; j < this[i].NCh; j++)
                    {
                        cfg.Set(((((szKey + ".pages.cfg.fenable.") + i.ToString()) + ".") + j.ToString()), (int) this[i].pCfg->rgdc[j].fEnableCopy);
                        cfg.Set(((((szKey + ".pages.cfg.filter.") + i.ToString()) + ".") + j.ToString()), (int) this[i].pCfg->rgdc[j].fFilter);
                        cfg.Set(((((szKey + ".pages.cfg.voffset.") + i.ToString()) + ".") + j.ToString()), this[i].pCfg->rgdc[j].voffset);
                        cfg.Set(((((szKey + ".pages.cfg.vrange.") + i.ToString()) + ".") + j.ToString()), this[i].pCfg->rgdc[j].vrange);
                        cfg.Set(((((szKey + ".pages.cfgcur.fenable.") + i.ToString()) + ".") + j.ToString()), (int) this[i].pCfgCur->rgdc[j].fEnableCopy);
                        cfg.Set(((((szKey + ".pages.cfgcur.filter.") + i.ToString()) + ".") + j.ToString()), (int) this[i].pCfgCur->rgdc[j].fFilter);
                        cfg.Set(((((szKey + ".pages.cfgcur.voffset.") + i.ToString()) + ".") + j.ToString()), this[i].pCfgCur->rgdc[j].voffset);
                        cfg.Set(((((szKey + ".pages.cfgcur.vrange.") + i.ToString()) + ".") + j.ToString()), this[i].pCfgCur->rgdc[j].vrange);
                        // The sample arrays are written with the capture's lengths: cSamples
                        // entries for data, and cSamplesMinMax entries each for max and min.
                        cfg.SetArray(((((szKey + ".pages.rgddata.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].rgddata, this[i].pDat->cSamples);
                        cfg.SetArray(((((szKey + ".pages.rgdmax.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].rgdmax, this[i].pDat->cSamplesMinMax);
                        cfg.SetArray(((((szKey + ".pages.rgdmin.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].rgdmin, this[i].pDat->cSamplesMinMax);
                        cfg.Set(((((szKey + ".pages.doffset.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].doffset);
                        cfg.Set(((((szKey + ".pages.drange.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].drange);
                        cfg.Set(((((szKey + ".pages.dprecision.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].dPrecision);
                        cfg.Set(((((szKey + ".pages.lgain.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].lgain);
                        cfg.Set(((((szKey + ".pages.loffset.") + i.ToString()) + ".") + j.ToString()), this[i].pDat->rgdc[j].loffset);
                    }

                    // The log configuration block is written only when the page has one.
                    if (this[i].pLogCfg != null)
                    {
                        cfg.Set(szKey + ".logcfg.cSampleAfterTrig." + i.ToString(), this[i].pLogCfg->cSampleAfterTrig);
                        cfg.Set(szKey + ".logcfg.dwDiv." + i.ToString(), this[i].pLogCfg->dwDiv);
                        cfg.Set(szCfg + ".logcfg.fDoNoise", (int) this[i].pLogCfg->fDoNoise);
                    }

                    // The log data block is written only when present, and its data array is
                    // written with cdwDataAlloc entries.
                    if (this[i].pLogDat != null)
                    {
                        cfg.Set(szCfg + ".logdat.cdwDataAlloc." + i.ToString(), this[i].pLogDat->cdwDataAlloc);
                        cfg.Set(szCfg + ".logdat.info.cdwData." + i.ToString(), this[i].pLogDat->cdwData);
                        cfg.Set(szCfg + ".logdat.info.cdwDataValid." + i.ToString(), this[i].pLogDat->cdwDataValid);
                        cfg.Set(szCfg + ".logdat.info.dwDiv." + i.ToString(), this[i].pLogDat->dwDiv);
                        cfg.Set(szCfg + ".logdat.info.dwAfter." + i.ToString(), this[i].pLogDat->dwAfter);
                        cfg.Set(szCfg + ".logdat.info.fNoise." + i.ToString(), (int) this[i].pLogDat->fNoise);
                        cfg.Set(szCfg + ".logdat.info.hzBase." + i.ToString(), this[i].pLogDat->hzBase);
                        cfg.SetArray(szCfg + ".logdat.rgdwData." + i.ToString(), this[i].pLogDat->rgdwData, this[i].pLogDat->cdwDataAlloc);
                    }
                }

                // Ends the log line of page numbers begun above.
                Utils.frmLoader.AddLog(Environment.NewLine);
            }
        }

        /// <summary>
        /// Dispose(true) runs ReleaseCaptures() first; the finally block ensures the base class is
        /// still disposed if ReleaseCaptures() throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try
                {
                    this.ReleaseCaptures();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // With false, captures are not released and only the base is told.
                base.Dispose(false);
            }
        }
    }
}
