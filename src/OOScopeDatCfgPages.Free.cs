namespace Instrumentation
{
    using System;

    public partial class OOScopeDatCfgPages
    {
        /// <summary>
        /// Unhooks from the live buffer and disposes every kept capture; the presets are left to
        /// the base.
        /// </summary>
        private void ReleaseCaptures()
        {
            if (this.Buffer != null)
            {
                this.Buffer.Event -= new SimpleEvent(this.Update);
            }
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
            }
            this.Buffer = null;
            this.pChannels = null;
        }
    }
}
