using System;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOAnaChannels
    {
        /// <summary>
        /// Removes and frees every channel; the time base, position and pens may belong to the
        /// instrument that hosts these channels and are left to it.
        /// </summary>
        unsafe void Destroy()
        {
            if (Show != null)
            {
                Show.EventShow -= new SimpleEvent(Show_Event);
                Show.Dispose();
                Show = null;
            }
            Clear();
            pdat = null;
            dataEvent = null;
            sioEvent = null;
        }
    }

    public partial class OOAnaTrigger
    {
        void Destroy()
        {
            if (Clock != null) { Clock.Event -= pEvent; Clock.Dispose(); Clock = null; }
            if (Scan != null) { Scan.Event -= pEvent; Scan.Dispose(); Scan = null; }
            if (Source != null) { Source.Event -= pEvent; Source.Dispose(); Source = null; }
            if (Mode != null) { Mode.Event -= pEvent; Mode.Dispose(); Mode = null; }
            if (Analyzer != null) { Analyzer.Dispose(); Analyzer = null; }
            triggerEvent = null;
        }
    }

    public partial class OOAnaBuffers
    {
        /// <summary>
        /// Frees the 57-byte header block; the sample data it points to belongs to whoever
        /// filled it.
        /// </summary>
        unsafe void Destroy()
        {
            if (pdat != null)
            {
                Marshal.FreeHGlobal((IntPtr)pdat);
                pdat = null;
            }
            channels = null;
            cfgTemp = null;
        }
    }
}
