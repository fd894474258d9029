namespace Instrumentation
{
    public partial class UCAnaPlotData
    {
        /// <summary>
        /// The data control goes with the control tree; only the reference is dropped.
        /// </summary>
        void DisposeMembers()
        {
            ucData = null;
        }
    }

    public partial class UCAnaPlotEvents
    {
        void DisposeMembers()
        {
            ucData = null;
        }
    }
}
