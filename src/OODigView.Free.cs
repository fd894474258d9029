using System;

namespace Instrumentation
{
    public partial class OODigView
    {
        /// <summary>
        /// Drops the listeners and the link to the channels; the channels belong to the
        /// instrument.
        /// </summary>
        private void DropListeners()
        {
            this.EventHighLight = null;
            this.EventZoom = null;
            this.EventActive = null;
            this.channels = null;
        }
    }
}
