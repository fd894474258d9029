using System;
using System.Drawing;
namespace Instrumentation
{
    public abstract partial class OOScopeChannel
    {
        /// <summary>
        /// EventEnabled belongs to OOBat, so it is raised through the base.
        /// </summary>
        protected void raise_EventEnabled()
        {
            this.DoEventEnabled();
        }

        /// <summary>
        /// Undoes what the constructor and InitEventConfig hooked up, and frees the values and
        /// pens this channel created. Range and Offset belong to the subclass that created them.
        /// </summary>
        private unsafe void ReleaseValues()
        {
            if (this.DrawText != null) {
                this.DrawText.EventColor -= new SimpleEvent(this.DoEventColor);
                this.DrawText.Dispose();
                this.DrawText = null;
            }
            if (this.DrawPlot != null) {
                this.DrawPlot.Dispose();
                this.DrawPlot = null;
            }
            if (this.Offset != null) {
                this.Offset.Event -= new SimpleEvent(this.DoEventConfig);
            }
            if (this.Range != null) {
                this.Range.Event -= new SimpleEvent(this.DoEventConfig);
            }
            if (this.SampleMode != null) {
                this.SampleMode.Event -= new SimpleEvent(this.OnEventSampleMode);
                this.SampleMode.Dispose();
                this.SampleMode = null;
            }
            if (this.ShowNoise != null) {
                this.ShowNoise.Event -= new SimpleEvent(this.OnEventShowNoise);
                this.ShowNoise.Dispose();
                this.ShowNoise = null;
            }
            if (this.UnitsValue != null) {
                this.UnitsValue.Event -= new SimpleEvent(this.OnEventUnits);
                this.UnitsValue.Dispose();
                this.UnitsValue = null;
            }
            this.ChannelTime = null;
            this.pDatCfg = null;
            this.rgData = null;
            this.rgMin = null;
            this.rgMax = null;
        }
    }

    public partial class OOScopeChannelTime
    {
        /// <summary>
        /// The time channel: its range is the time base and its offset the time position, and its
        /// text pen, in the window text colour, is the one the plots use for their labels.
        /// </summary>
        public OOScopeChannelTime(OODrawStyle DrawStyle)
            : base(null, -1, "Time", "Time", DrawStyle, SystemColors.WindowText)
        {
            bool fOk = false;
            try {
                this.IsTime = true;
                this.TimeBase = new OOScopeValueTimeBase();
                this.TimePosition = new OOScopeValueTimePosition(this.TimeBase);
                this.Range = this.TimeBase;
                this.Offset = this.TimePosition;
                this.Precision = 0.000000001;
                InitEventConfig();
                fOk = true;
            }
            finally {
                if (!fOk) {
                    base.Dispose(true);
                }
            }
        }
    }
}
