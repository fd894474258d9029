/*
 * Wraps each scope channel in an OOBat node whose length, time axis and values follow the visible
 * sample window of a shared OOScopeViewOn, and collects those nodes in OOScopeViewMode.
 * Channel_Add inserts each wrapper at its channel's position, so the wrapper list stays
 * index-aligned with OOScopeChannels and with the Data, Measure, Histogram and FFT category lists.
 * HitTest uses the same views, widening a pixel tolerance step by step until an enabled trace
 * passes near the cursor. DoHighLight fills the shared marker and label arrays for a sample
 * selection, then raises EventHighLight.
 */
using System;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOScopeChannelView2 : OOBat
    {
        /// <summary>
        /// Hides the base member named View; this inner OOScopeChannelView is what
        /// OOScopeViewMode's indexers and category lists hand out.
        /// </summary>
        public new OOScopeChannelView View;
        public OOScopeChannelTime pTime;
        public OOScopeChannel pChannel;
        public OOScopeViewOn ViewOn;
        public OOScopeChannelView2(OOScopeChannelTime pTime, OOScopeChannel pChannel, OOScopeViewOn ViewOn, OOScopeFftView FftView)
        {
            this.pTime = pTime;
            this.pChannel = pChannel;
            this.ViewOn = ViewOn;
            this.Name = pChannel.Name;
            this.Alias = pChannel.Alias;
            this.HasData = pChannel.Name + " (V)";
            this.HasLabel = "Time (s)";
            this.NoValue = true;
            this.BFunction = new string[2] { "Save( file_path,*first_sample,*sample_count )", "SaveBinary( file_path,*append,*first_sample,*sample_count )" };
            this.View = new OOScopeChannelView(pTime, pChannel, ViewOn, FftView);
        }
        /// <summary>
        /// Cleanup runs inside try so that base.Dispose(true) still runs from finally if Cleanup
        /// throws; the finalizer path skips Cleanup.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    this.Cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }

            }
            else
                base.Dispose(false);
        }
        /// <summary>
        /// Row count is the visible window width in samples, rounded, so a SampleRange of 99.6
        /// gives 100 rows.
        /// </summary>
        public override int BLength
        {
            get
            {
                return (int)Math.Round(this.ViewOn.SampleRange);
            }
        }
        /// <summary>
        /// Row i's time uses the unrounded SampleFirst + i, passed as a double to TimeOf.
        /// </summary>
        public override double this[int i]
        {
            get
            {
                return this.pTime.TimeOf(this.ViewOn.SampleFirst + i);
            }
        }
        /// <summary>
        /// Adds the rounded window start to the row and returns NaN outside 0..round(SampleLast).
        /// With SampleFirst 10.4 and SampleLast 12.6, rows 0 to 3 read samples 10 to 13, and row 4
        /// maps to 14 and yields NaN.
        /// </summary>
        public override double get_BData(int i)
        {
            i += (int)Math.Round(this.ViewOn.SampleFirst);
            if (i >= 0 && i <= Math.Round(this.ViewOn.SampleLast))
                return this.pChannel[i];
            else
                return double.NaN;
        }
    }

    /// <summary>
    /// Every category name except Measure gets a Save entry.
    /// </summary>
    public class OOScopeViewWhat : OOBat
    {
        public OOScopeViewWhat(string szName)
        {
            this.Name = szName;
            this.NoValue = true;
            if (szName != "Measure")
                this.BFunction = new string[] { "Save( file_path,*first_sample,*sample_count )" };
        }
    }

    public partial class OOScopeViewMode : OOBat
    {
        public OOScopeChannels pChannels;
        public OOScopeViewOn ViewOn;
        public OOScopeFftView FftView;
        public event SimpleEvent EventHighLight;
        /// <summary>
        /// HLP and HLS hold 8 marker positions and sizes, and HLPoint and HLText hold 4 label
        /// anchors and texts; DoHighLight fills only the first entries.
        /// </summary>
        public PointF[] HLP;
        public SizeF[] HLS;
        public PointF[] HLPoint;
        public string[] HLText;
        public OOScopeViewWhat whatData;
        public OOScopeViewWhat whatMeasure;
        public OOScopeViewWhat whatSpectrum;
        public OOScopeViewWhat whatHistogram;
        /// <summary>
        /// Same order as pChannels, so an index from pChannels.IndexOf selects the matching
        /// wrapper.
        /// </summary>
        private System.ComponentModel.BindingList<OOScopeChannelView2> rgChannelView;
        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void raise_EventHighLight()
        {
            SimpleEvent handler = this.EventHighLight;
            if (handler != null)
                handler();
        }
        /// <summary>
        /// FftView is created before the FFT category and the channel views receive it. Existing
        /// channels are added before the add and remove events are subscribed, so later changes
        /// arrive only through the handlers.
        /// </summary>
        public OOScopeViewMode(OOScopeChannels pChannels, OOScopeViewOn ViewOn)
        {
            int i;
            this.pChannels = pChannels;
            this.ViewOn = ViewOn;
            this.Name = "Acq";
            this.NoValue = true;
            this.HLP = new PointF[8];
            this.HLS = new SizeF[8];
            this.HLPoint = new PointF[4];
            this.HLText = new string[4];
            this.FftView = new OOScopeFftView(pChannels.FftConfig, ViewOn);
            this.whatData = new OOScopeViewWhat("Data");
            this.whatMeasure = new OOScopeViewWhat("Measure");
            this.whatSpectrum = new OOScopeViewWhat("FFT");
            this.whatHistogram = new OOScopeViewWhat("Histogram");
            this.whatData.BAdd(null);
            this.whatMeasure.BAdd(null);
            this.whatSpectrum.BAdd(this.FftView);
            this.whatHistogram.BAdd(null);
            rgChannelView = new System.ComponentModel.BindingList<OOScopeChannelView2>();
            for (i = 0; i < pChannels.Count; i++)
                this.Channel_Add(pChannels[i]);
            pChannels.EventChannelAdd += new SimpleEventObject(Channel_Add);
            pChannels.EventChannelRemove += new SimpleEventObject(Channel_Remove);
        }
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    this.Cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }

            }
            else
                base.Dispose(false);
        }
        public int Count
        {
            get
            {
                return this.rgChannelView.Count;
            }
        }
        /// <summary>
        /// Resolves the name to a channel and then to its index; an index outside the list gives
        /// null.
        /// </summary>
        public OOScopeChannelView2 get_View2(string sz)
        {
            return get_View2(pChannels.IndexOf(pChannels[sz]));
        }
        public OOScopeChannelView2 get_View2(int i)
        {
            if (i < 0 || i >= this.Count)
                return null;
            return this.rgChannelView[i];
        }
        public OOScopeChannelView this[string sz]
        {
            get
            {
                OOScopeChannelView2 view = get_View2(sz);
                if (view != null)
                    return view.View;
                return null;
            }
        }
        public OOScopeChannelView this[int i]
        {
            get
            {
                OOScopeChannelView2 view = get_View2(i);
                if (view != null)
                    return view.View;
                return null;
            }
        }
        public void Channel_Add(object o)
        {
            OOScopeChannelView2 view = null;
            OOScopeChannel pChannel = (OOScopeChannel)o;
            // Reference channels use their own RefTime; all others share ChannelTime.
            OOScopeChannelTime pTime = this.pChannels.ChannelTime;
            if (pChannel.IsRef)
                pTime = ((OOScopeChannelRef)pChannel).RefTime;

            view = new OOScopeChannelView2(pTime, (OOScopeChannel)o, this.ViewOn, this.FftView);
            // Inserting at the channel's own position keeps rgChannelView and the four category
            // lists aligned with pChannels, which must already contain the channel.
            int iPos = this.pChannels.IndexOf(pChannel);
            this.rgChannelView.Insert(iPos, view);
            whatData.Child.Insert(iPos, view);
            whatMeasure.Child.Insert(iPos, view.View);
            whatHistogram.Child.Insert(iPos, view.View.pHist);
            whatSpectrum.Child.Insert(iPos, view.View.Fft);
        }
        /// <summary>
        /// Tolerance xz grows from 1 to ra - 1, and each step tries every channel in ChannelOrder.
        /// A trace that matches at a smaller tolerance therefore wins, and ties go to the earlier
        /// channel in ChannelOrder. When ra is 1 or less, no step runs and the result is null.
        /// </summary>
        public OOScopeChannelView HitTest(int w, int h, int x, int y, int ra, bool fAll)
        {
            int i;
            double yH, xz;
            double V, Vm, Vp, VH, VHm, VHp;
            OOScopeChannelView pViewIn = null;
            OOScopeChannel[] rgChannel = null;
            rgChannel = pChannels.ChannelOrder;
            for (xz = 1; xz < ra; xz += 1)
                for (i = 0; i < rgChannel.Length; i++)
                {
                    pViewIn = this[rgChannel[i].Name];
                    if (pViewIn == null || !pViewIn.pChannel.Enabled)
                        continue;

                    if (pViewIn.rgpTime != null)
                    {
                        double dxm = x - xz;
                        double dxp = x + xz;
                        double dy = y;
                        double dyp = dy + xz;
                        double dym = dy - xz;
                        double iy = -1, ixm = -1, ixp = -1;
                        int ix, iLow, iHigh;
                        VH = -1;
                        VHm = -1;
                        VHp = -1;
                        // Finds the first screen segment whose X span contains x and interpolates
                        // its Y into VH; the channel is skipped when no segment contains x.
                        for (ix = 1; ix < pViewIn.rgpTime.Length; ix++)
                            if (pViewIn.rgpTime[ix - 1].X <= x && pViewIn.rgpTime[ix].X >= x)
                            {
                                iy = ix;
                                VH = pViewIn.rgpTime[ix - 1].Y + ((double)x - pViewIn.rgpTime[ix - 1].X) * ((double)pViewIn.rgpTime[ix].Y - pViewIn.rgpTime[ix - 1].Y) / ((double)pViewIn.rgpTime[ix].X - pViewIn.rgpTime[ix - 1].X);
                                break;
                            }
                        if (iy < 0)
                            continue;

                        // Searches leftward starting at the segment at x, and the next loop
                        // rightward, for the segments at x - xz and x + xz.
                        for (iLow = (int)iy; iLow > 0; iLow--)
                            if (pViewIn.rgpTime[iLow - 1].X <= dxm && pViewIn.rgpTime[iLow].X >= dxm)
                            {
                                ixm = iLow;
                                VHm = pViewIn.rgpTime[iLow - 1].Y + (dxm - pViewIn.rgpTime[iLow - 1].X) * ((double)pViewIn.rgpTime[iLow].Y - pViewIn.rgpTime[iLow - 1].Y) / ((double)pViewIn.rgpTime[iLow].X - pViewIn.rgpTime[iLow - 1].X);
                                break;
                            }
                        for (iHigh = (int)iy; iHigh < pViewIn.rgpTime.Length; iHigh++)
                            if (pViewIn.rgpTime[iHigh - 1].X <= dxp && pViewIn.rgpTime[iHigh].X >= dxp)
                            {
                                ixp = iHigh;
                                VHp = pViewIn.rgpTime[iHigh - 1].Y + (dxp - pViewIn.rgpTime[iHigh - 1].X) * ((double)pViewIn.rgpTime[iHigh].Y - pViewIn.rgpTime[iHigh - 1].Y) / ((double)pViewIn.rgpTime[iHigh].X - pViewIn.rgpTime[iHigh - 1].X);
                                break;
                            }
                        // Both x - xz and x + xz must land on the trace, or this channel cannot
                        // match at this tolerance.
                        if (ixm < 0 || ixp < 0)
                            continue;

                        // A hit occurs when the trace at x - xz and x + xz lies on opposite sides
                        // of y: y 50 with VHm 45 and VHp 55 gives -25. With fAll, a hit also
                        // occurs when VH lies strictly between y - xz and y + xz: xz 2 and VH 51
                        // give (52 - 51) * (48 - 51) = -3.
                        if (1.0 * (VHm - dy) * (VHp - dy) < 0 || fAll && 1.0 * (dyp - VH) * (dym - VH) < 0)
                            return pViewIn;
                    }
                    else
                    {
                        // Without screen points, the cursor and its ±xz neighbours are converted
                        // to fractional sample indices and channel values.
                        double dx = pViewIn.ViewOn.XW2Idx(x, w);
                        double dxm = pViewIn.ViewOn.XW2Idx(x - xz, w);
                        double dxp = pViewIn.ViewOn.XW2Idx(x + xz, w);
                        yH = pViewIn.pChannel.YH2V((double)y, h, pViewIn.ViewOn.SY, pViewIn.ViewOn.PY);
                        double dyp = pViewIn.pChannel.YH2V(y + xz, h, pViewIn.ViewOn.SY, pViewIn.ViewOn.PY);
                        double dym = pViewIn.pChannel.YH2V(y - xz, h, pViewIn.ViewOn.SY, pViewIn.ViewOn.PY);
                        if (dx < 100000 && yH < 100000 && dx > -100000 && yH > -100000)
                        {
                            V = pViewIn.pChannel[dx];
                            Vm = pViewIn.pChannel[dxm];
                            Vp = pViewIn.pChannel[dxp];
                            // These are the same sign-of-product tests in value units; since only
                            // the sign is used, it does not matter whether values grow up or down
                            // on screen.
                            if (1.0 * (Vm - yH) * (Vp - yH) < 0 || fAll && 1.0 * (dyp - V) * (dym - V) < 0)
                                return pViewIn;
                        }
                    }
                }
            return null;
        }

        /// <summary>
        /// Puts every marker back to X = -1 with zero size and clears every label.
        /// </summary>
        private void DoHLClear()
        {
            int i;
            for (i = 0; i < this.HLP.Length; i++)
            {
                this.HLP[i].X = -1;
                this.HLP[i].Y = 0;
                this.HLS[i].Width = 0;
                this.HLS[i].Height = 0;
            }
            for (i = 0; i < this.HLText.Length; i++)
            {
                this.HLPoint[i].X = -1;
                this.HLPoint[i].Y = 0;
                this.HLText[i] = null;
            }
        }

        /// <summary>
        /// A negative sf leaves everything cleared, yet EventHighLight is raised in every case.
        /// With sf 100 and sl 100, the label is one line, 'Select Data Sample: 100 | ' followed by
        /// the time. With sl 200, a 'First:' line and a 'Last: 200 | ' line are added, along with a
        /// second marker.
        /// </summary>
        public void DoHighLight(int sf, int sl)
        {
            this.DoHLClear();
            if (sf >= 0)
            {
                this.HLP[0].X = (float)this.ViewOn.IdxW2X(sf, 1);
                this.HLP[0].Y = 0;
                this.HLS[0].Width = 0;
                this.HLS[0].Height = 1;

                this.HLText[0] = "Select Data Sample: ";
                if (sl > sf)
                    this.HLText[0] += Environment.NewLine + "First: ";
                // Times come from the shared ChannelTime even for reference channels, formatted
                // with one tenth of its precision.
                this.HLText[0] += sf + " | " + Utils.NiceValue(this.pChannels.ChannelTime.TimeOf(sf), this.pChannels.ChannelTime.Precision / 10, "s");
                this.HLPoint[0].X = this.HLP[0].X;
                this.HLPoint[0].Y = 0;

                if (sl > sf)
                {
                    this.HLText[0] += Environment.NewLine + "Last: " + sl + " | " + Utils.NiceValue(this.pChannels.ChannelTime.TimeOf(sl), this.pChannels.ChannelTime.Precision / 10, "s");
                    this.HLP[1].X = (float)this.ViewOn.IdxW2X(sl, 1);
                    this.HLP[1].Y = 0;
                    this.HLS[1].Width = 0;
                    this.HLS[1].Height = 1;
                }
            }
            raise_EventHighLight();
        }


    }

}
