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
            raise_EventDevice();
        }
    }
}
