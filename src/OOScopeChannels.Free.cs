/*
 * Tears down the channel collection so that whatever listens to or depends on something is freed
 * before it. It first detaches the shared add and remove handlers from the real, math and
 * reference lists, then disposes those lists. After that it frees the internal channels, the
 * trigger and acquisition values, the time channel, the style values and the pens. Every field is
 * set to null once freed, so a repeated call touches no freed object.
 */
using System;

namespace Instrumentation
{
    public partial class OOScopeChannels
    {
        /// <summary>
        /// Unhooks the channel lists and frees what the constructor built, the lists that depend
        /// on others first: references, math, then real channels, then the trigger values, the
        /// time channel and the pens.
        /// </summary>
        private void ReleaseChannels()
        {
            if (RealChannels != null)
            {
                // All three lists are unhooked before any of them is disposed, so freeing one list
                // cannot call back into this object through the add or remove handlers.
                RealChannels.EventAdd -= pEventChannelAdd;
                RealChannels.EventRemove -= pEventChannelRemove;
            }
            if (MathChannels != null)
            {
                MathChannels.EventAdd -= pEventChannelAdd;
                MathChannels.EventRemove -= pEventChannelRemove;
            }
            if (RefChannels != null)
            {
                RefChannels.EventAdd -= pEventChannelAdd;
                RefChannels.EventRemove -= pEventChannelRemove;
            }
            if (RefChannels != null) { RefChannels.Dispose(); RefChannels = null; }
            if (MathChannels != null) { MathChannels.Dispose(); MathChannels = null; }
            if (RealChannels != null) { RealChannels.Dispose(); RealChannels = null; }
            if (IntChannels != null)
            {
                // For the same reason, the config and color events of IntChannels are removed
                // before it is disposed.
                IntChannels.EventConfig -= pEventConfig;
                IntChannels.EventColor -= pEventColor;
                IntChannels.Dispose();
                IntChannels = null;
            }

            // Each trigger value is unhooked from pEventConfig and then disposed. TriggerCond
            // hooks TriggerType and its TriggerChannel, and TriggerLevel hooks TriggerChannel, so
            // both are freed before the values they listen to.
            if (Trigger != null) { Trigger.Dispose(); Trigger = null; }
            if (TriggerLength != null) { TriggerLength.Event -= pEventConfig; TriggerLength.Dispose(); TriggerLength = null; }
            if (TriggerCond2 != null) { TriggerCond2.Event -= pEventConfig; TriggerCond2.Dispose(); TriggerCond2 = null; }
            if (TriggerHyst != null) { TriggerHyst.Event -= pEventConfig; TriggerHyst.Dispose(); TriggerHyst = null; }
            if (TriggerCond != null) { TriggerCond.Event -= pEventConfig; TriggerCond.Dispose(); TriggerCond = null; }
            if (TriggerHoldOff != null) { TriggerHoldOff.Event -= pEventConfig; TriggerHoldOff.Dispose(); TriggerHoldOff = null; }
            if (TriggerLevel != null) { TriggerLevel.Event -= pEventConfig; TriggerLevel.Dispose(); TriggerLevel = null; }
            if (TriggerFilter != null) { TriggerFilter.Event -= pEventConfig; TriggerFilter.Dispose(); TriggerFilter = null; }
            if (TriggerType != null) { TriggerType.Event -= pEventConfig; TriggerType.Dispose(); TriggerType = null; }
            if (TriggerChannel != null) { TriggerChannel.Event -= pEventConfig; TriggerChannel.Dispose(); TriggerChannel = null; }
            if (TriggerMode != null) { TriggerMode.Event -= pEventConfig; TriggerMode.Dispose(); TriggerMode = null; }
            if (AcqMode != null) { AcqMode.Event -= pEventConfig; AcqMode.Dispose(); AcqMode = null; }

            if (ChannelTime != null)
            {
                // Offset and Range each carry both the config handler and the plot handler, so
                // four removals are needed before the two values and the channel are disposed.
                ChannelTime.Offset.Event -= pEventConfig;
                ChannelTime.Range.Event -= pEventConfig;
                ChannelTime.Offset.Event -= pEventPlot;
                ChannelTime.Range.Event -= pEventPlot;
                ChannelTime.Range.Dispose();
                ChannelTime.Offset.Dispose();
                ChannelTime.Dispose();
                ChannelTime = null;
            }
            if (oOffsetStyle != null) { oOffsetStyle.Event -= pEventConfig; oOffsetStyle.Dispose(); oOffsetStyle = null; }
            if (oTimePosStyle != null) { oTimePosStyle.Event -= pEventConfig; oTimePosStyle.Dispose(); oTimePosStyle = null; }
            if (FftConfig != null) { FftConfig.Dispose(); FftConfig = null; }

            // The text pen is the time channel's, freed with it.
            if (DrawBack != null) { DrawBack.EventColor -= pEventColor; DrawBack.Dispose(); DrawBack = null; }
            if (DrawAxis != null) { DrawAxis.EventColor -= pEventColor; DrawAxis.Dispose(); DrawAxis = null; }
            DrawText = null;
            if (DrawStyle != null) { DrawStyle.Dispose(); DrawStyle = null; }
            // pDatCfg and frmMain are only dropped, not disposed.
            pDatCfg = null;
            frmMain = null;
        }
    }
}
