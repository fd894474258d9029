/*
 * Each value this channel owns is detached in turn: its handler is removed, it is disposed, and
 * its field is set to null. Values already null are skipped, so a second call does nothing.
 */
using System;

namespace Instrumentation
{
    public partial class OOScopeChannelReal
    {
        /// <summary>
        /// Unhooks and frees the demo and attenuation values and the range and offset this
        /// channel created; the samples belong to the acquisition buffers.
        /// </summary>
        private void DisposeMembers()
        {
            // One delegate serves all four demo values, because removing a delegate matches it by
            // target and method, so this new instance unhooks the handler added earlier.
            SimpleEvent del = new SimpleEvent(OnDemo);
            if (DemoType != null) { DemoType.Event -= del; DemoType.Dispose(); DemoType = null; }
            if (DemoFreq != null) { DemoFreq.Event -= del; DemoFreq.Dispose(); DemoFreq = null; }
            if (DemoNoise != null) { DemoNoise.Event -= del; DemoNoise.Dispose(); DemoNoise = null; }
            if (DemoAmp != null) { DemoAmp.Event -= del; DemoAmp.Dispose(); DemoAmp = null; }
            if (Attenuation != null)
            {
                Attenuation.Event -= new SimpleEvent(OnEventAttenuation);
                Attenuation.Dispose();
                Attenuation = null;
            }
            if (Offset != null)
            {
                // Offset and Range both feed DoEventConfig, so each must drop its own
                // subscription.
                Offset.Event -= new SimpleEvent(DoEventConfig);
                Offset.Dispose();
                Offset = null;
            }
            if (Range != null)
            {
                Range.Event -= new SimpleEvent(DoEventConfig);
                Range.Dispose();
                Range = null;
            }
        }
    }
}
