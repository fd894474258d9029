using System;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public abstract partial class OODigChannel
    {
        /// <summary>
        /// Removes pin idx of the group. A static slot keeps its place and only loses its pin
        /// number, the mirror of Insert reusing it. The pin is freed when fdel is set.
        /// </summary>
        public void Rem(int idx, [MarshalAs(UnmanagedType.U1)] bool fdel)
        {
            if (Pins == null || idx < 0 || idx >= Pins.Count)
            {
                return;
            }

            OODigPin p = Pins[idx];
            if (p.Static)
            {
                p.Pin = -1;
                DoEventView();
                return;
            }

            Pins.RemoveAt(idx);
            p.EventView -= pEventView;
            p.EventConfig -= pEventConfig;
            raise_EventPinRem(this, idx);
            raise_EventConfig();
            DoPinNames();
            if (fdel)
            {
                p.Dispose();
            }
        }

        /// <summary>
        /// Unhooks and frees the pins still in the group, and drops the bus format.
        /// </summary>
        private void ReleasePins()
        {
            if (Pins != null)
            {
                for (int i = 0; i < Pins.Count; i++)
                {
                    Pins[i].EventView -= pEventView;
                    Pins[i].EventConfig -= pEventConfig;
                    Pins[i].Dispose();
                }
                Pins = null;
            }
            Bus = null;
        }
    }
}
