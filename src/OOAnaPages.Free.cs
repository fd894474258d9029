using System;

namespace Instrumentation
{
    public partial class OOAnaPages
    {
        /// <summary>
        /// Unhooks the time handlers and frees the header block and the page shown. The saved pages stay in the
        /// buffers' cfgTemp.
        /// </summary>
        unsafe void ReleaseResources()
        {
            if (channels != null)
            {
                if (channels.TimeBase != null)
                    channels.TimeBase.Event -= new SimpleEvent(OnTime);
                if (channels.TimePosition != null)
                    channels.TimePosition.Event -= new SimpleEvent(OnTime);
                channels = null;
            }
            if (pdat != null)
            {
                Module1.delete(pdat->data);
                Module1.delete(pdat);
                pdat = null;
            }
            rgID = null;
            Buffers = null;
        }
    }
}
