/*
 * Handles teardown and highlighting for the per-channel views of a scope view mode. Each channel
 * gets a view row that sits at the same index in rgChannelView and in the data, measurement,
 * histogram and spectrum nodes, and Channel_Remove keeps those five lists aligned. DoHighLight
 * turns a measurement name into marks stored as unit coordinates in HLP and HLS, plus a tip in
 * HLText and HLPoint, then raises EventHighLight. The other methods release each object's event
 * hooks and the objects it owns, and only drop references to the rest.
 */
using System;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOScopeChannelView2
    {
        /// <summary>
        /// The measurement view was built by this row source, so it is freed here.
        /// </summary>
        private void Cleanup()
        {
            if (this.View != null)
            {
                this.View.Dispose();
                this.View = null;
            }
            // The time source, the channel and the view mode are only dropped, not disposed.
            this.pTime = null;
            this.pChannel = null;
            this.ViewOn = null;
        }
    }

    public partial class OOScopeViewMode
    {
        /// <summary>
        /// Drops the removed channel's view from the list and from the four view nodes, at the
        /// same index Channel_Add inserted it, and frees it.
        /// </summary>
        public void Channel_Remove(object o)
        {
            int i;
            // Views are found by reference to their channel. An unknown channel, or one already
            // removed, finds nothing, and the method returns.
            for (i = 0; i < this.rgChannelView.Count; i++)
            {
                if (this.rgChannelView[i].pChannel == o)
                    break;
            }
            if (i >= this.rgChannelView.Count)
                return;
            OOScopeChannelView2 view = this.rgChannelView[i];
            // The same index is removed from all five lists so they stay aligned: with channels A,
            // B and C, removing B leaves C at index 1 everywhere.
            this.rgChannelView.RemoveAt(i);
            whatData.Child.RemoveAt(i);
            whatMeasure.Child.RemoveAt(i);
            whatHistogram.Child.RemoveAt(i);
            whatSpectrum.Child.RemoveAt(i);
            // The view is disposed only after no list holds it.
            view.Dispose();
        }

        private void Cleanup()
        {
            if (this.pChannels != null)
            {
                // Unhooking first means no channel add or remove arrives while the views are being
                // freed.
                this.pChannels.EventChannelAdd -= new SimpleEventObject(Channel_Add);
                this.pChannels.EventChannelRemove -= new SimpleEventObject(Channel_Remove);
            }
            if (this.rgChannelView != null)
            {
                for (int i = 0; i < this.rgChannelView.Count; i++)
                    this.rgChannelView[i].Dispose();
                this.rgChannelView.Clear();
            }
            // The FFT engine is owned here; OOPlotFft only borrows it.
            if (this.FftView != null)
            {
                this.FftView.Dispose();
                this.FftView = null;
            }
            // Setting the event to null drops every subscriber at once.
            this.EventHighLight = null;
            this.pChannels = null;
            this.ViewOn = null;
        }

        /// <summary>
        /// Marks where a measurement of a channel is taken: a level as a horizontal line across
        /// the plot (two lines for peak-to-peak and amplitude), a time measurement as vertical
        /// lines at the first and last sample it covers; the value is shown as a tip. An unknown
        /// channel or measurement only clears the marks. Listeners are told in every case.
        /// </summary>
        public void DoHighLight(string szChannel, string szType)
        {
            // Old marks are cleared first, so an unknown channel or measurement leaves an empty
            // highlight.
            this.DoHLClear();
            OOScopeChannelView view = this[szChannel];
            if (view != null && szType != null)
            {
                // A NaN level or a negative sample position means not set. Each branch below sets
                // only the values its measurement has.
                double v1 = double.NaN, v2 = double.NaN;
                double x1 = -1, x2 = -1;
                if (SzEq(szType, "Average")) v1 = view.Average;
                else if (SzEq(szType, "Minimum")) { v1 = view.Minimum; x1 = view.MinFirst; x2 = view.MinLast; }
                else if (SzEq(szType, "Maximum")) { v1 = view.Maximum; x1 = view.MaxFirst; x2 = view.MaxLast; }
                else if (SzEq(szType, "Pk2Pk") || SzEq(szType, "Peak2Peak")) { v1 = view.Maximum; v2 = view.Minimum; }
                else if (SzEq(szType, "Middle")) v1 = view.Middle;
                else if (SzEq(szType, "High")) v1 = view.High;
                else if (SzEq(szType, "Low")) v1 = view.Low;
                else if (SzEq(szType, "Amplitude")) { v1 = view.High; v2 = view.Low; }
                else if (SzEq(szType, "LimitLow")) v1 = view.LimitLow;
                else if (SzEq(szType, "LimitHigh")) v1 = view.LimitHigh;
                else if (SzCont(szType, "Frequency") || SzCont(szType, "Period") || SzEq(szType, "Cycles"))
                {
                    double p = view.Period;
                    // Within each time measurement, SzCont on Min and then on Max picks that pair
                    // of sample positions; otherwise the overall first and last are used. Min is
                    // tested first, so a name matching both takes the Min pair.
                    if (SzCont(szType, "Min")) { x1 = view.PeriodMinFirst; x2 = view.PeriodMinLast; }
                    else if (SzCont(szType, "Max")) { x1 = view.PeriodMaxFirst; x2 = view.PeriodMaxLast; }
                    else { x1 = view.CyclesFirst; x2 = view.CyclesLast; }
                }
                else if (SzCont(szType, "PosDuty") || SzCont(szType, "PosWidth"))
                {
                    double p = view.Period;
                    if (SzCont(szType, "Min")) { x1 = view.PosWidthMinFirst; x2 = view.PosWidthMinLast; }
                    else if (SzCont(szType, "Max")) { x1 = view.PosWidthMaxFirst; x2 = view.PosWidthMaxLast; }
                    else { x1 = view.PosWidthFirst; x2 = view.PosWidthLast; }
                }
                else if (SzCont(szType, "NegDuty") || SzCont(szType, "NegWidth"))
                {
                    double p = view.Period;
                    if (SzCont(szType, "Min")) { x1 = view.NegWidthMinFirst; x2 = view.NegWidthMinLast; }
                    else if (SzCont(szType, "Max")) { x1 = view.NegWidthMaxFirst; x2 = view.NegWidthMaxLast; }
                    else { x1 = view.NegWidthFirst; x2 = view.NegWidthLast; }
                }
                else if (SzCont(szType, "Rise"))
                {
                    double p = view.Period;
                    if (SzCont(szType, "Min")) { x1 = view.RiseMinFirst; x2 = view.RiseMinLast; }
                    else if (SzCont(szType, "Max")) { x1 = view.RiseMaxFirst; x2 = view.RiseMaxLast; }
                    else { x1 = view.RiseFirst; x2 = view.RiseLast; }
                }
                else if (SzCont(szType, "Fall"))
                {
                    double p = view.Period;
                    if (SzCont(szType, "Min")) { x1 = view.FallMinFirst; x2 = view.FallMinLast; }
                    else if (SzCont(szType, "Max")) { x1 = view.FallMaxFirst; x2 = view.FallMaxLast; }
                    else { x1 = view.FallFirst; x2 = view.FallLast; }
                }

                int iMark = 0;
                float yText = 0;
                float xText = 0;
                // Level marks are placed first, so HLP[0] holds the first level line, and its
                // height places the tip.
                if (!double.IsNaN(v1))
                {
                    iMark = HLLevel(iMark, view, v1);
                    yText = this.HLP[0].Y;
                }
                if (!double.IsNaN(v2))
                    iMark = HLLevel(iMark, view, v2);
                // Vertical lines are drawn only for pure time measurements. Minimum and Maximum
                // also have a level, so they get one horizontal line, with the tip placed at the x
                // of their first sample.
                if (x1 >= 0 && double.IsNaN(v1))
                {
                    iMark = HLTime(iMark, view, x1);
                    xText = this.HLP[0].X;
                    // A second line is added only when the span ends after it starts.
                    if (x2 > x1)
                        iMark = HLTime(iMark, view, x2);
                }
                else if (x1 >= 0)
                {
                    xText = (float)view.ViewOn.IdxW2X(x1, 1);
                }
                // iMark stays 0 when nothing was placed, for example a time mark outside the view,
                // and then no tip is set.
                if (iMark != 0)
                {
                    string szValue = view.get_Measure(szType);
                    this.HLText[0] = view.pChannel.NiceName + " " + szType + (szValue != null ? ": " + szValue : "");
                    // The tip's x is clamped to the plot, 0 to 1, because IdxW2X can give a value
                    // outside that range.
                    this.HLPoint[0].X = Math.Max(0f, Math.Min(1f, xText));
                    this.HLPoint[0].Y = yText;
                }
            }
            // The event is also raised after only clearing, so a cleared highlight is redrawn.
            raise_EventHighLight();
        }

        /// <summary>
        /// A full-width line at level v in the channel's vertical scale.
        /// </summary>
        private int HLLevel(int i, OOScopeChannelView view, double v)
        {
            // Marks beyond the HLP array are dropped, and the count is returned unchanged.
            if (i >= this.HLP.Length)
                return i;
            this.HLP[i].X = 0;
            // A plot height of 1 gives y as a fraction of the plot height. HLS width 1 and height
            // 0 span the full width.
            this.HLP[i].Y = (float)view.pChannel.VH2Y(v, 1, view.ViewOn.SY, view.ViewOn.PY);
            this.HLS[i].Width = 1;
            this.HLS[i].Height = 0;
            return i + 1;
        }

        /// <summary>
        /// A full-height line at sample idx; samples outside the view are not marked.
        /// </summary>
        private int HLTime(int i, OOScopeChannelView view, double idx)
        {
            // With a width of 1, x is the sample's fraction of the plot width; for example, 0.5 is
            // the middle.
            double x = view.ViewOn.IdxW2X(idx, 1);
            if (i >= this.HLP.Length || x < 0 || x > 1)
                return i;
            this.HLP[i].X = (float)x;
            this.HLP[i].Y = 0;
            this.HLS[i].Width = 0;
            this.HLS[i].Height = 1;
            return i + 1;
        }
    }

    public abstract partial class OOScopeViewOn
    {
        /// <summary>
        /// Drops the links to the time channel and the digital view; the subclasses unhook their
        /// own events.
        /// </summary>
        private void OnDispose()
        {
            EventView = null;
            viewDig = null;
            ViewOnFull = null;
        }
    }

    public partial class OOScopeViewOnFull
    {
        private void OnDispose()
        {
            if (ChannelTime != null)
            {
                // ChannelTime itself is kept; only this view's two handlers are removed.
                ChannelTime.EventConfig -= pEventUpdate;
                ChannelTime.EventData -= pEventData;
            }
        }
    }

    public partial class OOScopeView
    {
        /// <summary>
        /// The selection and its view mode belong to this view; the full and visible modes are
        /// shared with the scope and stay.
        /// </summary>
        private void DestroyView()
        {
            if (HistScaleMode != null)
            {
                // OOPlotHist removes its own handlers from HistScaleMode and HistFixedScale in its
                // Dispose, reading them through pView, so those plots must be disposed before this
                // runs.
                HistScaleMode.Event -= OnEventHistScaleMode;
                HistScaleMode.Dispose();
                HistScaleMode = null;
            }
            if (HistFixedScale != null)
            {
                HistFixedScale.Dispose();
                HistFixedScale = null;
            }
            if (ViewSelection != null)
            {
                ViewSelection.Dispose();
                ViewSelection = null;
            }
            if (pSelection != null)
            {
                // OOScopeViewOn.OnDispose only drops viewDig, so the selection's digital view is
                // disposed here first.
                if (pSelection.viewDig != null)
                    pSelection.viewDig.Dispose();
                pSelection.Dispose();
                pSelection = null;
            }
            ViewFull = null;
            ViewVisible = null;
            pFull = null;
            pVisible = null;
            pChannels = null;
        }
    }
}
