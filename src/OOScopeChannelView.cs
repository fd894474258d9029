/*
 * Derives waveform measurements for one sampled channel over the sample window of a view. These
 * cover levels, mean, RMS, histogram-based high and low levels, and a cycle scan in Period that
 * yields frequency, duty, pulse widths and 10%–90% rise and fall times. Each measurement is cached
 * in a NaN-initialised field and computed on first read. Update clears the caches and runs on the
 * channel's data event and the view's view event, so the next read after a change recomputes. The
 * getters call one another: Period needs Middle and Amplitude, which need High and Low, which need
 * Average and Peak2Peak. get_Measure serves the values under the command names registered in the
 * constructor.
 */
using System;

namespace Instrumentation
{
    /// <summary>
    /// Binds a channel to one view (full, visible or selection) and holds that view's measurement
    /// caches. For a reference channel, the constructor swaps the passed view for the reference's
    /// own view of the same kind.
    /// </summary>
    public class OOScopeChannelView:OOBat
    {
        /// <summary>
        /// Supplies TimeBase.RealFreq, which Period divides its sample counts by to get times, and
        /// TimeOf, used by the Min/Max width getters.
        /// </summary>
        public OOScopeChannelTime pTime;
        public OOScopeChannel pChannel;
        /// <summary>
        /// The view whose SampleFirst, SampleLast and SampleRange bound every measurement. For a
        /// reference channel the constructor replaces the passed view with one belonging to the
        /// reference.
        /// </summary>
        public OOScopeViewOn ViewOn;

        /// <summary>
        /// Histogram over the same view as the sample-based measurements; High and Low read its
        /// bins.
        /// </summary>
        public OOScopeChannelHistogram pHist;
        /// <summary>
        /// Created only for real or math channels and null otherwise, which is why Dispose checks
        /// it.
        /// </summary>
        public OOScopeChannelFft Fft;
        /// <summary>
        /// Set whenever the view in use is a selection. For a reference channel it is a new
        /// selection that mirrors ViewOnOrg.
        /// </summary>
        public OOScopeViewOnSelection ViewOnSelection;
        public OOScopeFftView FftView;

        /// <summary>
        /// When non-null, YAtX interpolates on these points instead of reading the channel. They
        /// are searched as consecutive pairs with ascending X.
        /// </summary>
        public System.Drawing.PointF[] rgpTime = null;

        /// <summary>
        /// True when the first transition confirmed by Period went above the upper threshold.
        /// Cycles are then bounded by crossings in that direction, and dDuty is the fraction spent
        /// on that side; PosDuty and NegDuty switch on it.
        /// </summary>
        public bool CyclesPositive;
        /// <summary>
        /// Scan positions written by Period, in units of its loop index with fractional parts from
        /// interpolation, and -1 when none was found. CyclesFirst2 is the first counted boundary,
        /// while CyclesFirst and CyclesLast bound the most recent cycle.
        /// </summary>
        public double CyclesFirst2;
        public double CyclesFirst;
        public double CyclesLast;
        /// <summary>
        /// Start and end positions of the shortest and longest cycle; their lengths are compared
        /// modulo the full record length.
        /// </summary>
        public double PeriodMinFirst;
        public double PeriodMinLast;
        public double PeriodMaxFirst;
        public double PeriodMaxLast;
        /// <summary>
        /// Start and end positions of the cycles with the smallest and largest duty ratio.
        /// </summary>
        public double DutyMinFirst;
        public double DutyMinLast;
        public double DutyMaxFirst;
        public double DutyMaxLast;
        /// <summary>
        /// For pulses, First2 is the start of the first one, First and Last bound the latest one,
        /// and the Min/Max pairs bound the shortest and longest.
        /// </summary>
        public double PosWidthFirst2;
        public double PosWidthFirst;
        public double PosWidthLast;
        public double PosWidthMinFirst;
        public double PosWidthMinLast;
        public double PosWidthMaxFirst;
        public double PosWidthMaxLast;
        public double NegWidthFirst2;
        public double NegWidthFirst;
        public double NegWidthLast;
        public double NegWidthMinFirst;
        public double NegWidthMinLast;
        public double NegWidthMaxFirst;
        public double NegWidthMaxLast;
        /// <summary>
        /// Same layout for rise and fall edges. Each edge runs from where the signal left one
        /// threshold to its interpolated crossing of the other.
        /// </summary>
        public double RiseFirst2;
        public double RiseFirst;
        public double RiseLast;
        public double RiseMinFirst;
        public double RiseMinLast;
        public double RiseMaxFirst;
        public double RiseMaxLast;
        public double FallFirst2;
        public double FallFirst;
        public double FallLast;
        public double FallMinFirst;
        public double FallMinLast;
        public double FallMaxFirst;
        public double FallMaxLast;
        /// <summary>
        /// Sample indices of the first and last occurrence of the extreme values found by Maximum
        /// and Minimum; equal values extend the Last index.
        /// </summary>
        public double MaxFirst;
        public double MaxLast;
        public double MinFirst;
        public double MinLast;
        /// <summary>
        /// Counts of edges and pulses from the latest Period scan; Update zeroes them.
        /// </summary>
        public int nRise = 0;
        public int nFall = 0;
        public int nPosWidth = 0;
        public int nNegWidth = 0;

        /// <summary>
        /// Measurement caches, where NaN means not computed since the last Update. Each getter
        /// recomputes while its cache is NaN, so a result that is itself NaN is retried on every
        /// read.
        /// </summary>
        private double dAvg = double.NaN;
        private double dMin = double.NaN;
        private double dMax = double.NaN;
        private double dPk2Pk = double.NaN;
        private double dHigh = double.NaN;
        private double dLow = double.NaN;
        private double dMiddle = double.NaN;
        private double dAmplitude = double.NaN;
        private double dACRMS = double.NaN;
        private double dDCRMS = double.NaN;

        /// <summary>
        /// Set by Period: true when no cycle was counted or when cycles average fewer than ten
        /// samples.
        /// </summary>
        private bool FrequencyNotSure = false;
        private double dFrequency = double.NaN;
        private double dPeriod = double.NaN;
        private double dPeriodMin = double.NaN;
        private double dPeriodMax = double.NaN;
        private double dDuty = double.NaN;
        private double dDutyMin = double.NaN;
        private double dDutyMax = double.NaN;
        /// <summary>
        /// Pulse widths summed in samples during the scan, then turned into mean times.
        /// </summary>
        private double tPosWidth;
        private double tNegWidth;
        /// <summary>
        /// A double so that NaN can mean not scanned. Period sets it to 0 before scanning, and
        /// Cycles reports a remaining NaN as 0.
        /// </summary>
        private double nCycles = double.NaN;

        /// <summary>
        /// Set by Minimum, Maximum, High and Low. Minimum and Maximum raise them when the value
        /// comes within two Precision steps of a channel limit; High and Low raise them when the
        /// outermost two histogram bins on their side are occupied.
        /// </summary>
        private bool NotSureMaximum = false;
        private bool NotSureMinimum = false;
        private bool NotSureHigh = false;
        private bool NotSureLow = false;

        /// <summary>
        /// Rise and fall sums and extremes, held in samples during the scan (-1 meaning no edge
        /// yet) and divided by TimeBase.RealFreq at the end.
        /// </summary>
        private double tRise;
        private double tRiseMin;
        private double tRiseMax;
        private double tFall;
        private double tFallMin;
        private double tFallMax;
        /// <summary>
        /// The view passed in for a reference channel and null for other channels. Dispose uses
        /// this to tell which views this object created.
        /// </summary>
        private OOScopeViewOn ViewOnOrg;

        /// <summary>
        /// Delegate instances kept so Dispose can detach exactly the handlers that were attached.
        /// </summary>
        SimpleEvent pEventView;
        SimpleEvent pEventData;
        SimpleEvent pEventViewOnOrg;


        /// <summary>
        /// Chooses the view to measure, builds the histogram and, for real or math channels, the
        /// FFT, and registers the measurement names. It then subscribes so that data or view
        /// changes clear the caches. Everything after the reference branch uses this.ViewOn, not
        /// the ViewOn argument.
        /// </summary>
        public OOScopeChannelView(OOScopeChannelTime pTime, OOScopeChannel pChannel, OOScopeViewOn ViewOn,   OOScopeFftView FftView)
        {
            // Stays false if anything below throws, so the finally block releases the base object
            // before the exception leaves the constructor.
            bool done = false;
            try
            {
                this.pTime = pTime;
                this.pChannel = pChannel;
                this.ViewOn = ViewOn;
                this.FftView = FftView;
                // A reference channel is measured over its own views, matched to the kind of view
                // passed in. The type checks are exact, so a subclass of these view types matches
                // none of them and the passed view is kept.
                if(pChannel.IsRef)
                {
                    ViewOnOrg = ViewOn;
                    if(ViewOn.GetType() == typeof(OOScopeViewOnSelection))
                    {
                        // For a selection, a new selection is built on the reference's visible
                        // view. OnViewOnOrg keeps it in step with the original selection and is
                        // run once here to copy the current location and size.
                        ViewOnSelection = new OOScopeViewOnSelection(((OOScopeChannelRef)pChannel).ViewOnVisible, null);
                        this.ViewOn = ViewOnSelection;
                        pEventViewOnOrg = new SimpleEvent(OnViewOnOrg);
                        ViewOnOrg.EventView += pEventViewOnOrg;
                        OnViewOnOrg();
                    }
                    else if(ViewOn.GetType() == typeof(OOScopeViewOnFull))
                    {
                        // Full and visible views are taken directly from the reference channel; no
                        // handler on the original view is attached for them.
                        this.ViewOn = ((OOScopeChannelRef)pChannel).ViewOnFull;
                    }
                    else if(ViewOn.GetType() == typeof(OOScopeViewOnVisible))
                    {
                        this.ViewOn = ((OOScopeChannelRef)pChannel).ViewOnVisible;
                    }
                    // A reference channel gets its own FFT view with the passed configuration,
                    // tied to the view chosen above. Dispose releases it because ViewOnOrg is set.
                    this.FftView = new OOScopeFftView(this.FftView.FftConfig, this.ViewOn);
                }
                else if(ViewOn.GetType() == typeof(OOScopeViewOnSelection))
                {
                    // For other channels the passed selection is used as is and is not released by
                    // this object.
                    ViewOnSelection = (OOScopeViewOnSelection)this.ViewOn;
                }
                // Built on this.ViewOn so High and Low use the same window as the sample-based
                // measurements.
                pHist = new OOScopeChannelHistogram(pChannel, this.ViewOn);

                if (pChannel.IsReal || pChannel.IsMath)
                {
                    this.Fft = new OOScopeChannelFft(pChannel, this.FftView);
                }
                // NoValue, Name and Alias are inherited settings. The names registered below must
                // match the branches in get_Measure, which returns null for any name it lacks.
                Name = pChannel.Name;
                Alias = Name;
                NoValue = true;
                BAddCmd("LimitLow");
                BAddCmd("LimitHigh");
                BAddCmd("Offset");
                BAddCmd("Range");
                BAddCmd("Resolution");
                BAddCmd("Average");
                BAddCmd("Minimum");
                BAddCmd("Maximum");
                BAddCmd("Pk2Pk");
                BAddCmd("Middle");
                BAddCmd("High");
                BAddCmd("Low");
                BAddCmd("Amplitude");
                BAddCmd("DCRMS");
                BAddCmd("ACRMS");
                BAddCmd("Cycles");
                BAddCmd("AvgFrequency"); 
                BAddCmd("MinFrequency");
                BAddCmd("MaxFrequency");
                BAddCmd("AvgPosDuty");
                BAddCmd("MinPosDuty");
                BAddCmd("MaxPosDuty");
                BAddCmd("AvgNegDuty");
                BAddCmd("MinNegDuty");
                BAddCmd("MaxNegDuty");
                BAddCmd("AvgRiseTime");
                BAddCmd("MinRiseTime");
                BAddCmd("MaxRiseTime");
                BAddCmd("AvgFallTime");
                BAddCmd("MinFallTime");
                BAddCmd("MaxFallTime");
                // Any data change clears the caches through OnEventData.
                pEventData = new SimpleEvent(OnEventData);
                this.pChannel.EventData += pEventData;
                // Events from the measured view clear the caches directly.
                pEventView = new SimpleEvent(Update);
                this.ViewOn.EventView += pEventView;
                // The caches are already NaN here; this mainly sets the width markers to -1 as a
                // later refresh would.
                Update();
                done = true;
            }
            finally
            {
                // Calls the base Dispose directly rather than this class's override.
                if (!done)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Returns the screen y at screen x for a w by h plot. It interpolates linearly between the
        /// two rgpTime points that bracket x. With no points, or when no pair brackets x, it reads
        /// the channel at the sample the view maps x to and converts it with the view's SY and PY.
        /// </summary>
        public double YAtX(double x, double w, double h)
        {
            int i;
            double y;

            if (rgpTime != null)
            {
                for (i = 1; i < rgpTime.Length; i++)
                {
                    if (rgpTime[i - 1].X <= x && rgpTime[i].X >= x)
                    {
                        // Example: points (10, 40) and (20, 60) with x = 15 give 40 + 5 * 20 / 10
                        // = 50.
                        y = rgpTime[i - 1].Y + (x - rgpTime[i - 1].X) * ((double)rgpTime[i].Y - (double)rgpTime[i - 1].Y) / ((double)rgpTime[i].X - (double)rgpTime[i - 1].X);
                        return y;
                    }
                }

            }

            // w and h are truncated to int for the view and channel mapping.
            y = pChannel.VH2Y(pChannel[ViewOn.XW2Idx(x, (int)w)], (int)h, ViewOn.SY, ViewOn.PY);
            return y;
          
        }

        /// <summary>
        /// Maps the screen y from YAtX back to a channel value with the inverse conversion, so both
        /// paths of YAtX yield a value.
        /// </summary>
        public double VAtX(double x, double w, double h)
        {
            double v = pChannel.YH2V(YAtX(x, w, h), (int)h, ViewOn.SY, ViewOn.PY);
            return v;
        }


        /// <summary>
        /// Copies the original selection's location and size onto this object's own selection on
        /// the reference channel.
        /// </summary>
        private void OnViewOnOrg()
        {
            ViewOnSelection.SetLocSize(ViewOnOrg.pLoc, ViewOnOrg.pSize);
        }

        public void OnEventData()
        {
            Update();
        }

        /// <summary>
        /// Resets each cache to NaN and the counters to 0 but computes nothing; the getters
        /// recompute lazily. Of the scan markers only the width ones are set to -1 here. The cycle,
        /// duty, rise and fall markers are reset at the start of each Period scan with a non-zero
        /// Amplitude.
        /// </summary>
        public void Update()
        {
            dAvg = double.NaN;
            dMin = double.NaN;
            dMax = double.NaN;
            dPk2Pk = double.NaN;
            dMiddle = double.NaN;
            dHigh = double.NaN;
            dLow = double.NaN;
            dAmplitude = double.NaN;
            dACRMS = double.NaN;
            dDCRMS = double.NaN;
            dFrequency = double.NaN;
            dPeriod = double.NaN;
            dPeriodMin = double.NaN;
            dPeriodMax = double.NaN;
            dDuty = double.NaN;
            dDutyMin = double.NaN;
            dDutyMax = double.NaN;
            nCycles = double.NaN;
            nRise = 0;
            nFall = 0;
            nPosWidth = 0;
            nNegWidth = 0;
            tRise = tRiseMin = tRiseMax = double.NaN;
            tFall = tFallMin = tFallMax = double.NaN;
            tPosWidth = tNegWidth = double.NaN;
            PosWidthMinFirst = PosWidthMinLast = PosWidthMaxFirst = PosWidthMaxLast = -1;
            NegWidthMinFirst = NegWidthMinLast = NegWidthMaxFirst = NegWidthMaxLast = -1;
        }

        /// <summary>
        /// Rounded to the nearest sample, whereas LevelLeft and LevelRight truncate. For a view
        /// SampleFirst of 10.6 this gives 11 while LevelLeft reads sample 10.
        /// </summary>
        public int SampleFirst
	    {
		    get 
		    { 
                int v = (int)Math.Round(ViewOn.SampleFirst);
                return v;
            }
	    }

        public int SampleLast
        {
            get
            {
                int v = (int)Math.Round(ViewOn.SampleLast);
                return v;
 }
        }

        /// <summary>
        /// Window length rounded the same way. Average divides by it, and every lazy getter skips
        /// computing while it is 0.
        /// </summary>
        public int SampleRange
        { get { int v = (int)Math.Round(ViewOn.SampleRange); return v; } }

        /// <summary>
        /// The cast truncates toward zero rather than rounding.
        /// </summary>
        public double LevelLeft
        { get { double v = pChannel.get_Data((int)ViewOn.SampleFirst); return v; } }

        public double LevelRight
        { get { double v = pChannel.get_Data((int)ViewOn.SampleLast); return v; } }

        /// <summary>
        /// Change in level across the window; NaN when either end sample is NaN.
        /// </summary>
        public double LevelHorizontal
        {
            get  
            { 
                double v;
                if (double.IsNaN(LevelRight) || double.IsNaN(LevelLeft))
                {
                    v = double.NaN;
                }
                else
                {
                    v = LevelRight - LevelLeft; 
                }
            return v; 
            }
        }

        /// <summary>
        /// Channel value at the top edge of the view. Example: Range.Value 10, pLoc.Y 0.2 and
        /// Offset.VValue 1 give 10 * 0.3 - 1 = 2.
        /// </summary>
        public double LevelTop
        {
            get
            {
                double v = (pChannel.Range.Value * (0.5 - ViewOn.pLoc.Y) - pChannel.Offset.VValue); return v;
                
            }
        }

        /// <summary>
        /// Top level minus the span the view height covers. With the example above and pSize.Height
        /// 0.5 this is 2 - 5 = -3.
        /// </summary>
        public double LevelBottom
        {
            get
            {
                double v = (LevelTop - LevelVertical);
                return v;
            }
        }

        /// <summary>
        /// Channel span covered by the view height: Range.Value times the view's relative height.
        /// </summary>
        public double LevelVertical
        { get { double v = pChannel.Range.Value * ViewOn.pSize.Height; return v; } }

        /// <summary>
        /// Mean of the window. It is computed only with a non-zero window and loaded data;
        /// otherwise it stays NaN and is retried on the next read.
        /// </summary>
        public unsafe double Average
        {
            get
            {
                int i;
                int end;
                int first;

                if (double.IsNaN(dAvg) && SampleRange != 0 && pChannel.rgData != null)
                {
                    dAvg = 0;
                    // Counts SampleRange samples from SampleFirst, reading indices SampleFirst to
                    // SampleFirst + SampleRange - 1.
                    end = (int)SampleRange;
                    first = SampleFirst;
                    for (i = 0; i < end; i++)
                        dAvg += pChannel.rgData[first + i];
                    dAvg /= 1.0 * end;
                }
                return dAvg;
            }
        }

        /// <summary>
        /// Scans from SampleFirst up to, but not including, SampleLast and records where the
        /// smallest value first and last occurs. The scan starts from double.MaxValue, so an empty
        /// loop returns that value.
        /// </summary>
        public unsafe double Minimum
        {
            get
            {
                int i;
                if (double.IsNaN(dMin) && SampleRange != 0 && pChannel.rgData != null)
                {
                    dMin = double.MaxValue;
                    for (i = SampleFirst; i < SampleLast; i++)
                    {
                        if (pChannel.rgData[i] < dMin)
                        {
                            dMin = pChannel.rgData[i];
                            MinFirst = i;
                            MinLast = i;
                        }
                        else if(pChannel.rgData[i] == dMin)
                        {
                            MinLast = i; 
                        }
                    }
                    // Example: LimitLow -5, Precision 0.01 and a minimum of -4.99 give 0.01 <
                    // 0.02, so the minimum is flagged.
                    NotSureMinimum = (dMin - LimitLow < pChannel.Precision * 2 || LimitHigh - dMin < pChannel.Precision * 2);
                }
                return dMin;
            }
        }

        /// <summary>
        /// Mirror of Minimum. It starts from double.MinValue and records the first and last index
        /// of the largest value.
        /// </summary>
        public unsafe double Maximum
        {
            get
            {
                int i;
                if (double.IsNaN(dMax) && SampleRange != 0 && pChannel.rgData != null)
                {
                    dMax = double.MinValue;
                    for (i = SampleFirst; i < SampleLast; i++)
                    {
                        if (pChannel.rgData[i] > dMax)
                        {
                            dMax = pChannel.rgData[i];
                            MaxFirst = i;
                            MaxLast = i;
                        }
                        else if (pChannel.rgData[i] == dMax)
                        {
                            MaxLast = i;
                        }
                    }
                    NotSureMaximum = (LimitHigh - dMax < pChannel.Precision * 2 || dMax - LimitLow < pChannel.Precision * 2); 
                }
                return dMax;
            }
        }

        /// <summary>
        /// Reading this fills the Maximum and Minimum caches and their position markers as a side
        /// effect.
        /// </summary>
        public double Peak2Peak
        { get { if (double.IsNaN(dPk2Pk)) dPk2Pk = Maximum - Minimum; return dPk2Pk;}}

        /// <summary>
        /// Upper level taken from the histogram. Scanning bins upward from the bin of Average +
        /// Peak2Peak / 10, it keeps a running largest count and ends on the last non-empty bin
        /// whose count reaches a quarter of that running largest. Example bins from the start: 0,
        /// 8, 1, 3, 0, 1. The 8 sets the maximum and qualifies, the 1 fails against 2, the 3
        /// qualifies and the last 1 fails, so bin start+3 is used.
        /// </summary>
        public double High
        {
            get
            {
                int i;
                double[] Data = null;
                double MaxCount=0;
                int v, first=0;
                if (double.IsNaN(dHigh) && pHist.Data!=null)
                {
                    Data = pHist.Data;
                    // Starting a tenth of the peak-to-peak above the mean keeps the scan in the
                    // upper part of the distribution.
                    first = pHist.Volt2Idx(Average + Peak2Peak / 10.0);
                    v = first;
                    MaxCount = 0;
                    // If every bin from the start upward is empty, v stays at the start bin.
                    for (i = first; i < Data.Length; i++)
                    {
                        if (Data[i] != 0)
                        {

                            if (Data[i] >= MaxCount)
                                MaxCount = Data[i];
                            if (Data[i] >= MaxCount / 4)
                                v = i;
                        }
                    }
                    dHigh = pHist.Idx2Volt(v);
                    // Reads the last two bins, so it needs at least two of them.
                    NotSureHigh = (Data[Data.Length - 1] != 0 || Data[Data.Length - 2] != 0);
                }
                return dHigh;
            }
        }

        /// <summary>
        /// Mirror of High. It scans downward from the bin of Average - Peak2Peak / 10 and ends on
        /// the lowest qualifying bin.
        /// </summary>
        public double Low
        {
            get
            {
                int i;
                double[] Data=null;
                double MaxCount=0;
                int v, first=0;
                if (double.IsNaN(dLow) && pHist.Data!=null)
                {
                    Data = pHist.Data;
                    first = pHist.Volt2Idx(Average - Peak2Peak / 10.0);
                    v = first;
                    MaxCount = 0;
                    for (i = first; i >= 0; i--)
                    {

                        if (Data[i] != 0)
                        {
                            if (Data[i] >= MaxCount)
                                MaxCount = Data[i];
                            if (Data[i] >= MaxCount / 4)
                                v = i;
                        }
                    }
                    dLow = pHist.Idx2Volt(v);
                    // Flagged when either of the two lowest bins is occupied.
                    NotSureLow = (Data[0] != 0 || Data[1] != 0);
                }
                return dLow;
            }
        }

        /// <summary>
        /// Midpoint of High and Low; Period uses it as the midline for cycle boundaries.
        /// </summary>
        public double Middle
        {
            get
            {
                if (double.IsNaN(dMiddle))
                    dMiddle = 0.5 * (High + Low);
                return dMiddle;
            }
        }

        /// <summary>
        /// Half of High minus Low, not the full swing. High 5 and Low 1 give Middle 3 and Amplitude
        /// 2.
        /// </summary>
        public double Amplitude
        {
            get
            {
                if (double.IsNaN(dAmplitude))
                    dAmplitude = (High-Low)/2;
                return dAmplitude;
           }
        }

        /// <summary>
        /// Percent by which half the peak-to-peak exceeds Amplitude. Peak2Peak 5 and Amplitude 2
        /// give 100 * 0.5 / 2 = 25. The NaN result for a zero Amplitude avoids the division.
        /// </summary>
        public double Overshoot
        {
            get
            {
               double Amp = Amplitude;
               if (double.IsNaN(Amp) || Amp == 0) return double.NaN;
                   return 100 * ((Peak2Peak)/2 - Amp) / Amp;
            }
        }

        /// <summary>
        /// Excursion of Maximum above High as a percent of Amplitude; FallOvershoot is the same
        /// below Low.
        /// </summary>
        public double RiseOvershoot
        {
            get
            {
                double Amp = Amplitude;
                if (double.IsNaN(Amp) || Amp == 0) return double.NaN;
                return 100 * (Maximum - High) / Amp;
            }
        }
        
        public double FallOvershoot
        {
            get
            {
                double Amp = Amplitude;
                if (double.IsNaN(Amp) || Amp == 0) return double.NaN;
                return 100 * (Low - Minimum) / Amp;
            }
        }

        public double PhyOffset
        {
            get { return pChannel.Offset.Real; }
        }
        public double PhyRange
        {
            get { return pChannel.Range.Real; }
        }
        /// <summary>
        /// Channel limits, against which Minimum and Maximum set their near-limit flags.
        /// </summary>
        public double LimitLow
        { get { return pChannel.RealLow; } }

        public double LimitHigh
        { get { return pChannel.RealHigh; } }

        /// <summary>
        /// Root of the mean square over the window. Samples 1 and 3 give sqrt((1 + 9) / 2), about
        /// 2.24.
        /// </summary>
        public unsafe double DCRMS
        {
            get
            {
                int i;
                if (double.IsNaN(dDCRMS) && SampleRange != 0 && pChannel.rgData != null)
                {
                    dDCRMS = 0;
                    for (i = SampleFirst; i < SampleLast; i++)
                        dDCRMS += Math.Pow(pChannel.rgData[i], 2);
                    dDCRMS /= 1.0 * SampleRange;
                    dDCRMS = Math.Sqrt(dDCRMS);
                }
                return dDCRMS;
            }
        }


        /// <summary>
        /// Same as DCRMS after subtracting Average, which is the population standard deviation.
        /// Samples 1 and 3 with mean 2 give sqrt((1 + 1) / 2) = 1.
        /// </summary>
        public unsafe double ACRMS
        {
            get
            {
                int i;
                // This local hides the field of the same name; the Average getter fills the field.
                double dAvg;

                if (double.IsNaN(dACRMS) && SampleRange != 0 && pChannel.rgData !=null)
                {
                    dAvg = Average;
                    dACRMS = 0;
                    for (i = SampleFirst; i < SampleLast; i++)
                        dACRMS += Math.Pow(pChannel.rgData[i] - dAvg, 2);
                    dACRMS /= 1.0 * (SampleRange);
                    dACRMS = Math.Sqrt(dACRMS);
                }
                return dACRMS;
            }
        }

        /// <summary>
        /// One pass computes the mean period and, as side effects, the cycle count, duty ratios,
        /// pulse widths, rise and fall times and all their markers. Every dependent getter calls it
        /// while its cache is NaN. A transition counts only once the signal passes the 90% or 10%
        /// threshold, but its time is the preceding midline crossing. This gives hysteresis:
        /// wiggles around the midline that never reach a threshold are not counted.
        /// </summary>
        public unsafe double Period
        {
            get
            {
                int i,
                    end,
                    zerobegin,
                    npoints;
                double 
                    YUpCrs,
                    YDownCrs,
                    XDownCrs,
                    XUpCrs,
                    XZero,
                    XEnd,
                    XHalf,
                    PreXZero,
                    PeriodFirst2,
                    PreXZeroTime,
                    YAvg,
                    zeroend,
                    de,
                    tcorrect;
                bool first;
                bool positive=true;
                bool forward=false;
                bool Back;
                bool PreForward;
                // Needs a non-zero window, a defined Middle and data. Otherwise dPeriod stays NaN
                // and the next read tries again.
                if (double.IsNaN(dPeriod) && SampleRange != 0 && !double.IsNaN(Middle) && pChannel.rgData != null)
                {
                    // Set before anything else, so even a flat signal reports zero cycles.
                    nCycles = 0;
                    FrequencyNotSure = true;
                    // With zero Amplitude there is nothing to cross, so dPeriod stays NaN.
                    if (Amplitude != 0)
                    {
                        first = false;
                        YAvg = Middle;
                        // Because Middle ± Amplitude are High and Low, these thresholds sit at 90%
                        // and 10% of the Low-to-High swing. High 5 and Low 1 give 4.6 and 1.4.
                        YUpCrs = YAvg + Amplitude * 4.0 / 5.0; 
                        YDownCrs = YAvg - Amplitude * 4.0 / 5.0;
                        CyclesFirst2 = -1;
                        CyclesFirst = -1;
                        CyclesLast = -1;
                        PeriodMinFirst = -1;
                        PeriodMinLast = -1;
                        PeriodMaxFirst = -1;
                        PeriodMaxLast = -1;
                        DutyMinFirst = -1;
                        DutyMinLast = -1;
                        DutyMaxFirst = -1;
                        DutyMaxLast = -1;
                        PosWidthFirst2 = -1;
                        PosWidthFirst = -1;
                        PosWidthLast = -1;
                        NegWidthFirst2 = -1;
                        NegWidthFirst = -1;
                        NegWidthLast = -1;
                        PosWidthMinFirst = -1;
                        PosWidthMinLast = -1;
                        PosWidthMaxFirst = -1;
                        PosWidthMaxLast = -1;
                        NegWidthMinFirst = -1;
                        NegWidthMinLast = -1;
                        NegWidthMaxFirst = -1;
                        NegWidthMaxLast = -1;
                        nPosWidth = 0;
                        nNegWidth = 0;
                        tPosWidth = 0;
                        tNegWidth = 0;

                        RiseFirst = -1;
                        RiseFirst2 = -1;
                        RiseLast = -1;
                        RiseMinFirst = -1;
                        RiseMinLast = -1;
                        RiseMaxFirst = -1;
                        RiseMaxLast = -1;
                        FallFirst = -1;
                        FallFirst2 = -1;
                        FallLast = -1;
                        FallMinFirst = -1;
                        FallMinLast = -1;
                        FallMaxFirst = -1;
                        FallMaxLast = -1;
                        zeroend = -1;
                        de = -1;
                        nRise = 0;
                        nFall = 0;
                        tRise = 0;
                        tFall = 0;
                        tRiseMin = -1;
                        tRiseMax = -1;
                        tFallMin = -1;
                        tFallMax = -1;
                        dDuty = 0;
                        XHalf = -1;
                        XZero = -1;
                        XEnd = -1;
                        PreXZero = -1;
                        PreForward = false;
                        CyclesPositive = true;
                        // The loop runs i from 0 to end inclusive and reads sample (zerobegin + i)
                        // % npoints.
                        end = (int)SampleLast;
                        // When ViewOn.Zoom exceeds 1 and end exceeds 32, the scan starts at sample
                        // 0; otherwise it starts at the view's SampleWrite position.
                        if (ViewOn.Zoom>1 && end > 32)
                            zerobegin = 0;
                        else
                            zerobegin = (int)ViewOn.SampleWrite;
                        // A non-zero start skips 8 samples and stops the loop 16 iterations
                        // earlier.
                        if (zerobegin != 0)
                        {
                            zerobegin = zerobegin + 8;
                            end = end - 16;
                        }
                        // Length of the full record. Indices wrap modulo this, treating the data
                        // as circular, and each span below is reduced modulo it as well.
                        npoints = (int)ViewOn.ViewOnFull.SampleRange;
                        // Initial side of the midline; positive copies it so only later changes
                        // count as transitions.
                        forward = (pChannel[zerobegin] > YAvg);
                        positive = forward;
                        for (i = 0; i <= end; i++)
                        {
                            // de holds zeroend from the previous sample: where the line from the
                            // last sample beyond a threshold to its successor reaches that
                            // threshold. This is the start of the edge that a flip below closes.
                            de = zeroend;
                            // Above the upper threshold the state is high. zeroend is projected
                            // toward the next sample to where it reaches YUpCrs, and a flat step
                            // keeps i. Only the value from the last sample above the threshold
                            // survives.
                            if (pChannel[(zerobegin + i) % npoints] > YUpCrs)
                            {
                                forward = true; 
                                if(pChannel[(zerobegin + i) % npoints]==pChannel[(zerobegin + i + 1) % npoints])
                                    zeroend = i; 
                                else
                                    zeroend = 1.0 * i + (pChannel[(zerobegin + i) % npoints] - YUpCrs) / (pChannel[(zerobegin + i) % npoints] - pChannel[(zerobegin + i + 1) % npoints]);

                            }
                            else if (pChannel[(zerobegin + i) % npoints] < YDownCrs)
                            {
                                // Mirror for the lower threshold.
                                forward = false;
                                if (pChannel[(zerobegin + i) % npoints] == pChannel[(zerobegin + i + 1) % npoints])
                                    zeroend = i;
                                else
                                    zeroend = 1.0 * i + (pChannel[(zerobegin + i) % npoints] - YDownCrs) / (pChannel[(zerobegin + i) % npoints] - pChannel[(zerobegin + i + 1) % npoints]);
                            }

                            // A state change here is an edge. It is timed only when i is past
                            // SampleFirst and its start de is at or after SampleFirst, so an edge
                            // that began before that point is skipped.
                            if (forward != positive && i > SampleFirst && de >= SampleFirst)
                            {
                                if (forward)
                                {
                                    // Interpolates back from sample i toward i - 1 to where YUpCrs
                                    // is crossed.
                                    XUpCrs = i;
                                    if (pChannel[(zerobegin + i) % npoints] != pChannel[(zerobegin + i - 1) % npoints])
                                        XUpCrs -= (pChannel[(zerobegin + i) % npoints] - YUpCrs) / (pChannel[(zerobegin + i) % npoints] - pChannel[(zerobegin + i - 1) % npoints]);
                                    // Rise time in samples. Example with YDownCrs 1.4, YUpCrs 4.6
                                    // and samples 1, 3, 5 at i = 9, 10, 11: zeroend at 9 is 9 + (1
                                    // - 1.4) / (1 - 3) = 9.2. At i = 11, XUpCrs = 11 - (5 - 4.6) /
                                    // (5 - 3) = 10.8, so tcorrect is 1.6.
                                    tcorrect = XUpCrs - de;


                                    nRise++;
                                    tRise += tcorrect;
                                      // RiseFirst2 keeps the first edge's start, while RiseFirst
                                      // and RiseLast are overwritten by each edge.
                                      if(RiseFirst2<0)
                                         RiseFirst2=de;
                               
        
                                    RiseFirst = de;
                                    RiseLast = XUpCrs;
                                    // -1 means no edge yet, so the first edge always sets both
                                    // extremes.
                                    if (tRiseMin < 0 || tRiseMin > tcorrect)
                                    {
                                        tRiseMin = tcorrect;
                                        RiseMinFirst = de;
                                        RiseMinLast = XUpCrs;
                                    }
                                    if (tRiseMax < 0 || tRiseMax < tcorrect)
                                    {
                                        tRiseMax = tcorrect;
                                        RiseMaxFirst = de;
                                        RiseMaxLast = XUpCrs;
                                    }
                                }
                                else
                                {
                                    // Falls mirror rises, using the lower threshold.
                                    XDownCrs = i;
                                    if (pChannel[(zerobegin + i) % npoints] != pChannel[(zerobegin + i - 1) % npoints])
                                        XDownCrs -= (pChannel[(zerobegin + i) % npoints] - YDownCrs) / (pChannel[(zerobegin + i) % npoints] - pChannel[(zerobegin + i - 1) % npoints]);
                                    tcorrect = XDownCrs - de;

                                    nFall++;
                                    tFall += (XDownCrs - de);
                                    if (FallFirst2 < 0 )
                                        FallFirst2 = de;
                                   

                                    FallFirst = de;
                                    FallLast = XDownCrs;
                                    if (tFallMin < 0 || tFallMin > tcorrect)
                                    {
                                        tFallMin = tcorrect;
                                        FallMinFirst = de;
                                        FallMinLast = XDownCrs;
                                    }
                                    if (tFallMax < 0 || tFallMax < tcorrect)
                                    {
                                        tFallMax = tcorrect;
                                        FallMaxFirst = de;
                                        FallMaxLast = XDownCrs;
                                    }

                                }
                            }
                            // Midline tracking runs before the transition handling, so a
                            // transition in this step uses a crossing found in this same step.
                            if (pChannel[(zerobegin + i) % npoints] >= YAvg)
                                Back = true;
                            else
                                Back = false;
                            // first is reused as the current side of the midline, and each change
                            // records the interpolated crossing in XZero.
                            if (first != Back)
                            {
                                first = Back;
                                XZero = i;
                                if (pChannel[(zerobegin + i) % npoints] != pChannel[(zerobegin + i - 1) % npoints])
                                    XZero -= (pChannel[(zerobegin + i) % npoints] - YAvg) / (pChannel[(zerobegin + i) % npoints] - pChannel[(zerobegin + i - 1) % npoints]);
                                // A crossing in the cycle direction after the first confirmed
                                // transition is held in PreXZero until a threshold confirms it; a
                                // counted cycle clears it.
                                if (PreForward && (first == CyclesPositive) )
                                {
                                    PreXZero = XZero;
                                }
                            }

                            // At the last sample, a held crossing is handled as if its threshold
                            // had been reached, so that cycle still closes.
                            if( i==end && PreXZero>0)
                            {
                                forward = CyclesPositive;
                                XZero = PreXZero;
                            }

                            // A confirmed transition, timed at the latest midline crossing XZero,
                            // which is used only when it lies between SampleFirst and end.
                            if (forward != positive)
                            {
                                positive = forward;
                                if (i > 0 && XZero >= SampleFirst && XZero <= end)
                                {
                                    // Before the first confirmed transition, only the else branch
                                    // below runs. It records the start and the direction that will
                                    // bound cycles.
                                    if (PreForward)
                                    {
                                        // A transition in the cycle direction closes a cycle from
                                        // the previous boundary to XZero.
                                        if (positive == CyclesPositive)
                                        {
                                            PreXZero = -1;
                                            CyclesFirst = CyclesLast;
                                            CyclesLast = XZero;
                                            nCycles++;

                                            // Cycle length modulo npoints, so a cycle across the
                                            // wrap stays positive. With npoints 1000, boundaries
                                            // 990 and 10 give 10 - 990 + 1000 = 20, and boundaries
                                            // 10 and 30 give 1020 - 1000 = 20.
                                            PeriodFirst2 = 1.0 * (CyclesLast - CyclesFirst + npoints) - npoints * Math.Floor(1.0 * (CyclesLast - CyclesFirst + npoints) / npoints);
                                            // Time from the cycle start to the opposite-direction
                                            // crossing XHalf, wrapped the same way. Divided by the
                                            // cycle length, it is the fraction of the cycle on the
                                            // CyclesPositive side.
                                            PreXZeroTime = 1.0 * (XHalf - CyclesFirst + npoints) - npoints * Math.Floor(1.0 * (XHalf - CyclesFirst + npoints) / npoints);

                                            // The stored shortest and longest cycles are compared
                                            // by recomputing their wrapped lengths from their
                                            // markers.
                                            if (PeriodMinLast < 0 || PeriodFirst2 < 1.0 * (PeriodMinLast - PeriodMinFirst + npoints) - npoints * Math.Floor(1.0 * (PeriodMinLast - PeriodMinFirst + npoints) / npoints))
                                            {
                                                PeriodMinFirst = CyclesFirst;
                                                PeriodMinLast = CyclesLast;
                                            }
                                            if (PeriodMaxLast < 0 || PeriodFirst2 > 1.0 * (PeriodMaxLast - PeriodMaxFirst + npoints) - npoints * Math.Floor(1.0 * (PeriodMaxLast - PeriodMaxFirst + npoints) / npoints))
                                            {
                                                PeriodMaxFirst = CyclesFirst;
                                                PeriodMaxLast = CyclesLast;
                                            }
                                            // dDutyMin starts as NaN, and comparisons with NaN are
                                            // false, so the -1 marker is what lets the first cycle
                                            // set it.
                                            if(DutyMinLast<0 || PreXZeroTime/PeriodFirst2<dDutyMin)
                                            {
                                                dDutyMin = PreXZeroTime / PeriodFirst2;
                                                DutyMinFirst = CyclesFirst;
                                                DutyMinLast = CyclesLast;
                                            }
                                            if(DutyMaxLast<0||PreXZeroTime/PeriodFirst2>dDutyMax)
                                            {
                                                dDutyMax = PreXZeroTime / PeriodFirst2;
                                                DutyMaxFirst = CyclesFirst;
                                                DutyMaxLast = CyclesLast;
                                            }
                                            // Summed here and averaged over nCycles after the
                                            // loop.
                                            dDuty = dDuty + PreXZeroTime / PeriodFirst2;
                                        }
                                        else
                                        {
                                            // An opposite-direction transition marks the middle of
                                            // the current cycle for the duty ratio.
                                            XHalf = XZero;
                                        }

  

                                        // The span since the previous transition XEnd is a pulse.
                                        // If the signal has just gone high, it was a low
                                        // (negative) pulse, otherwise a high one. Its wrapped
                                        // length reuses PeriodFirst2.
                                        if (forward)
                                        {
                                            if (NegWidthFirst2 < 0)
                                                NegWidthFirst2 = XEnd;
                                            NegWidthFirst = XEnd;
                                            NegWidthLast = XZero;
                                            PeriodFirst2 = 1.0 * (XZero - XEnd + npoints) - npoints * Math.Floor(1.0 * (XZero - XEnd + npoints) / npoints);
                                            nNegWidth++;
                                            tNegWidth += PeriodFirst2;
                                            if (NegWidthMinLast < 0 || PeriodFirst2 < 1.0 * (NegWidthMinLast - NegWidthMinFirst + npoints) - npoints * Math.Floor(1.0 * (NegWidthMinLast - NegWidthMinFirst + npoints) / npoints))
                                            {
                                                NegWidthMinFirst = XEnd;
                                                NegWidthMinLast = XZero;
                                            }
                                            if (NegWidthMaxLast < 0 || PeriodFirst2 > 1.0 * (NegWidthMaxLast - NegWidthMaxFirst + npoints) - npoints * Math.Floor(1.0 * (NegWidthMaxLast - NegWidthMaxFirst + npoints) / npoints))
                                            {
                                                NegWidthMaxFirst = XEnd;
                                                NegWidthMaxLast = XZero;
                                            }
                                        }
                                        else
                                        {
                                            if (PosWidthFirst2 < 0)
                                                PosWidthFirst2 = XEnd;
                                            PosWidthFirst = XEnd;
                                            PosWidthLast = XZero;
                                            PeriodFirst2 = 1.0 * (XZero - XEnd + npoints) - npoints * Math.Floor(1.0 * (XZero - XEnd + npoints) / npoints);
                                            nPosWidth++;
                                            tPosWidth += PeriodFirst2;
                                            if (PosWidthMinLast < 0 || PeriodFirst2 < 1.0 * (PosWidthMinLast - PosWidthMinFirst + npoints) - npoints * Math.Floor(1.0 * (PosWidthMinLast - PosWidthMinFirst + npoints) / npoints))
                                            {
                                                PosWidthMinFirst = XEnd;
                                                PosWidthMinLast = XZero;
                                            }
                                            if (PosWidthMaxLast < 0 || PeriodFirst2 > 1.0 * (PosWidthMaxLast - PosWidthMaxFirst + npoints) - npoints * Math.Floor(1.0 * (PosWidthMaxLast - PosWidthMaxFirst + npoints) / npoints))
                                            {
                                                PosWidthMaxFirst = XEnd;
                                                PosWidthMaxLast = XZero;
                                            }
                                        }


                                    }
                                    else
                                    {
                                        // The first confirmed transition starts cycle counting and
                                        // fixes CyclesPositive to its direction; no cycle or width
                                        // is counted for it.
                                        CyclesFirst = XZero;
                                        CyclesLast = XZero;
                                        CyclesFirst2 = XZero;
                                        CyclesPositive = positive;
                                        PreForward = true;
                                    }
                                    // Each confirmed transition in range becomes the start of the
                                    // next pulse.
                                    XEnd = XZero;
                                }
                            }


                        }

                        // No cycle, or fewer than ten samples per cycle on average, marks the
                        // frequency as uncertain. For example, 95 samples over 10 cycles gives
                        // 9.5.
                        if (nCycles == 0 || SampleRange / nCycles < 10)
                            FrequencyNotSure = true;
                        else
                            FrequencyNotSure = false;
                        // Mean period from the first to the last boundary over nCycles, divided by
                        // RealFreq. Boundaries 100 and 400 with 3 cycles at RealFreq 1e6 give 300
                        // / 1e6 / 3 = 1e-4. With no cycle both boundaries are equal, so this is 0
                        // / 0 and dPeriod is NaN.
                        dPeriod = (1.0*(CyclesLast - CyclesFirst2 + npoints) - npoints * Math.Floor(1.0 * (CyclesLast - CyclesFirst2 + npoints) / npoints)) / pTime.TimeBase.RealFreq / nCycles;
                        // Same wrap without the added npoints. It gives the same remainder,
                        // because x - n * floor(x / n) is already non-negative.
                        dPeriodMin = (1.0*(PeriodMinLast - PeriodMinFirst) - npoints * Math.Floor(1.0 * (PeriodMinLast - PeriodMinFirst) / npoints)) / pTime.TimeBase.RealFreq;
                        dPeriodMax = (1.0*(PeriodMaxLast - PeriodMaxFirst) - npoints * Math.Floor(1.0 * (PeriodMaxLast - PeriodMaxFirst) / npoints)) / pTime.TimeBase.RealFreq;
                        // The sums in samples become mean times; the extremes below are only
                        // rescaled.
                        if (nRise != 0)
                            tRise = tRise / (pTime.TimeBase.RealFreq * nRise);
                        if (nFall != 0)
                            tFall = tFall / (pTime.TimeBase.RealFreq * nFall);
                        tRiseMin = tRiseMin / pTime.TimeBase.RealFreq;
                        tRiseMax = tRiseMax / pTime.TimeBase.RealFreq;
                        tFallMin = tFallMin / pTime.TimeBase.RealFreq;
                        tFallMax = tFallMax / pTime.TimeBase.RealFreq;
                        if (nPosWidth != 0)
                            tPosWidth = tPosWidth / (pTime.TimeBase.RealFreq * nPosWidth);
                        if (nNegWidth != 0)
                            tNegWidth = tNegWidth / (pTime.TimeBase.RealFreq * nNegWidth);
                        // Without cycles the duty is NaN, so the duty getters repeat the scan on
                        // each read.
                        if (nCycles != 0)
                            dDuty = dDuty / (1.0 * nCycles);
                        else
                            dDuty = double.NaN;



                    }
               }
                return dPeriod;
            }
        }

        /// <summary>
        /// Reciprocal of the mean period; NaN when Period is NaN.
        /// </summary>
        public double Frequency
        {
            get
            {
                return 1 / Period;
            }
        }

        /// <summary>
        /// Runs the scan only if nCycles is still NaN; the unused local just forces the getter.
        /// </summary>
        public int Cycles
        {
            get
            {
                if (double.IsNaN(nCycles))
                {
                    double p = Period;
                }
                return (double.IsNaN(nCycles) ? 0 : (int)nCycles);
            }
        }

        /// <summary>
        /// The Min and Max period getters return what the scan left, rerunning it while dPeriod is
        /// NaN.
        /// </summary>
        public double MinPeriod
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return dPeriodMin;
            }
        }

        public double MaxPeriod
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return dPeriodMax;
            }
        }

        /// <summary>
        /// The lowest frequency comes from the longest period, and MaxFrequency from the shortest.
        /// </summary>
        public double MinFrequency
        {
            get
            {
                return 1.0 / MaxPeriod;
            }
        }

        public double MaxFrequency
        {
            get
            {
                return 1.0 / MinPeriod;
            }
        }

        /// <summary>
        /// Average fraction of each cycle spent on the side that cycles start on; PosDuty and
        /// NegDuty translate it.
        /// </summary>
        public double Duty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                return dDuty;
            }
        }

        public double PosDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                // When cycles start on falling transitions, dDuty measures the low part, so the
                // high part is its complement: dDuty 0.3 gives PosDuty 0.7.
                if (CyclesPositive)
                    return dDuty;
                else
                    return 1 - dDuty;
            }
        }

        public double NegDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                if (!CyclesPositive)
                    return dDuty;
                else
                    return 1 - dDuty;
            }
        }

        public double MinDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                return dDutyMin;
            }
        }

        public double MaxDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                return dDutyMax;
            }
        }

        /// <summary>
        /// The smallest high fraction is dDutyMin when cycles start rising. Otherwise it is the
        /// complement of the largest low fraction, dDutyMax.
        /// </summary>
        public double MinPosDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                if (CyclesPositive)
                    return dDutyMin;
                else
                    return 1 - dDutyMax;
            }
        }

        public double MaxPosDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                if (CyclesPositive)
                    return dDutyMax;
                else
                    return 1 - dDutyMin;
            }
        }

        public double MinNegDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                if (!CyclesPositive)
                    return dDutyMin;
                else
                    return 1 - dDutyMax;
            }
        }

        public double MaxNegDuty
        {
            get
            {
                if (double.IsNaN(dDuty))
                {
                    double p = Period;
                }
                if (!CyclesPositive)
                    return dDutyMax;
                else
                    return 1 - dDutyMin;
            }
        }

        /// <summary>
        /// Mean high-pulse width in time, from the scan.
        /// </summary>
        public double PosWidth
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tPosWidth;
            }
        }

        /// <summary>
        /// The shortest and longest widths convert their start and end markers with pTime.TimeOf
        /// instead of using the modulo length.
        /// </summary>
        public double MinPosWidth
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                // Time at the end marker minus time at the start marker of the shortest high
                // pulse.
                return pTime.TimeOf(PosWidthMinLast) - pTime.TimeOf(PosWidthMinFirst);
            }
        }

        public double MaxPosWidth
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return pTime.TimeOf(PosWidthMaxLast) - pTime.TimeOf(PosWidthMaxFirst);
            }
        }

        public double NegWidth
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tNegWidth;
            }
        }

        /// <summary>
        /// Low-pulse counterparts of the high-pulse width getters, read from the NegWidth markers.
        /// </summary>
        public double MinNegWidth
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return pTime.TimeOf(NegWidthMinLast) - pTime.TimeOf(NegWidthMinFirst);
            }
        }

        public double MaxNegWidth
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return pTime.TimeOf(NegWidthMaxLast) - pTime.TimeOf(NegWidthMaxFirst);
            }
        }

        /// <summary>
        /// Mean 10%–90% rise time from the scan, already divided by RealFreq.
        /// </summary>
        public double RiseTime
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tRise;
            }
        }

        public double MinRiseTime
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tRiseMin;
            }
        }

        public double MaxRiseTime
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tRiseMax;
            }
        }

        /// <summary>
        /// Mean 90%–10% fall time from the scan, already divided by RealFreq.
        /// </summary>
        public double FallTime
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tFall;
            }
        }

        public double MinFallTime
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tFallMin;
            }
        }

        public double MaxFallTime
        {
            get
            {
                if (double.IsNaN(dPeriod))
                {
                    double p = Period;
                }
                return tFallMax;
            }
        }

        /// <summary>
        /// The value of one of the commands added in the constructor, as text; an unknown name
        /// gives null.
        /// </summary>
        public string get_Measure(string sz)
        {
            // The getters compute lazily, so asking for one value may fill several caches and
            // markers.
            double d;
            if (SzEq(sz, "LimitLow")) d = LimitLow;
            else if (SzEq(sz, "LimitHigh")) d = LimitHigh;
            else if (SzEq(sz, "Offset")) d = PhyOffset;
            else if (SzEq(sz, "Range")) d = PhyRange;
            else if (SzEq(sz, "Resolution")) d = pChannel.Precision;
            else if (SzEq(sz, "Average")) d = Average;
            else if (SzEq(sz, "Minimum")) d = Minimum;
            else if (SzEq(sz, "Maximum")) d = Maximum;
            else if (SzEq(sz, "Pk2Pk")) d = Peak2Peak;
            else if (SzEq(sz, "Middle")) d = Middle;
            else if (SzEq(sz, "High")) d = High;
            else if (SzEq(sz, "Low")) d = Low;
            else if (SzEq(sz, "Amplitude")) d = Amplitude;
            else if (SzEq(sz, "DCRMS")) d = DCRMS;
            else if (SzEq(sz, "ACRMS")) d = ACRMS;
            else if (SzEq(sz, "Cycles")) d = Cycles;
            else if (SzEq(sz, "AvgFrequency")) d = Frequency;
            else if (SzEq(sz, "MinFrequency")) d = MinFrequency;
            else if (SzEq(sz, "MaxFrequency")) d = MaxFrequency;
            else if (SzEq(sz, "AvgPosDuty")) d = PosDuty;
            else if (SzEq(sz, "MinPosDuty")) d = MinPosDuty;
            else if (SzEq(sz, "MaxPosDuty")) d = MaxPosDuty;
            else if (SzEq(sz, "AvgNegDuty")) d = NegDuty;
            else if (SzEq(sz, "MinNegDuty")) d = MinNegDuty;
            else if (SzEq(sz, "MaxNegDuty")) d = MaxNegDuty;
            else if (SzEq(sz, "AvgRiseTime")) d = RiseTime;
            else if (SzEq(sz, "MinRiseTime")) d = MinRiseTime;
            else if (SzEq(sz, "MaxRiseTime")) d = MaxRiseTime;
            else if (SzEq(sz, "AvgFallTime")) d = FallTime;
            else if (SzEq(sz, "MinFallTime")) d = MinFallTime;
            else if (SzEq(sz, "MaxFallTime")) d = MaxFallTime;
            else return null;
            // double.ToString() without a format uses the current culture, so the decimal
            // separator depends on it; NaN and infinities come out as their text names.
            return d.ToString();
        }

        /// <summary>
        /// The method forwards each Text lookup to get_Measure unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        override public string get_Text(string sz)
        {
            return get_Measure(sz);
        }

        /// <summary>
        /// Detaches the handlers first, then releases what this object created, and always finishes
        /// with the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    pChannel.EventData -= pEventData;
                    ViewOn.EventView -= pEventView;
                    // Only for a reference channel does this object use a view other than the one
                    // it was given.
                    if (ViewOnOrg != null && ViewOn != ViewOnOrg)
                    {
                        ViewOnOrg.EventView -= pEventViewOnOrg;
                    }
                    // The FFT view and the selection are this object's own only for a reference
                    // channel; otherwise they belong to the view mode.
                    if (FftView!=null && ViewOnOrg != null) 
                        FftView.Dispose();
                    // The histogram and the FFT are created by this object whenever they exist, so
                    // they are released whenever they are non-null.
                    if (pHist != null)
                        pHist.Dispose();
                    if (Fft != null)
                        Fft.Dispose();
                    if (ViewOnSelection != null && ViewOnOrg != null)
                        ViewOnSelection.Dispose();
                }
                finally
                {
                    // Placed in finally so the base is released even if detaching or a child
                    // Dispose throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // Without disposing, the members are left alone and only the base runs.
                base.Dispose(false);
            }

        }

    }
}
