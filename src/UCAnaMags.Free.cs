namespace Instrumentation
{
    public partial class UCAnaMags
    {
        /// <summary>
        /// The data and events views close with their docks; the main document, the view and the
        /// controller belong to the window that built them.
        /// </summary>
        void ReleaseManaged()
        {
            if (magEvents != null)
            {
                magEvents.Dispose();
                magEvents = null;
            }
            if (magData != null)
            {
                magData.Dispose();
                magData = null;
            }
            plotMain = null;
            view = null;
            ctrl = null;
            frm = null;
        }
    }
}
