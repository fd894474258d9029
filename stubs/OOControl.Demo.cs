// Stand-in for the device's native engine: opening the device. The real engine enumerates and
// opens a USB device; here the demo device of DemoDevice.cs is opened.
namespace Instrumentation
{
    public partial class OOControl
    {
        /// <summary>
        /// Opens the demo device, which fills dinstinfo (with instinfo) and stsinst, then tells the
        /// instruments about it. Init must have run before.
        /// </summary>
        public static unsafe void SelectDevice()
        {
            DemoDevice.Open(dinstinfo, stsinst);
            // This instance's record says which device it holds; a record taken by another
            // running instance moves to the next free index.
            if (!OOProcess.Update(DeviceSN))
                for (int i = 1; i < 16 && !OOProcess.Update(i, DeviceSN); i++) ;
            raise_EventDevice();
        }

        /// <summary>
        /// Stops the instruments as DeviceStop does, releases the device and tells the
        /// instruments it is gone.
        /// </summary>
        public static unsafe void DeviceClose()
        {
            DeviceStop(true);
            Module1.FDinstClose(1, dinstinfo);
            OOProcess.Update("");
            raise_EventDevice();
        }
    }
}
