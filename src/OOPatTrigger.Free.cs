using System;

namespace Instrumentation
{
    public partial class OOPatTrigger
    {
        /// <summary>
        /// Frees the trigger values. Repeat and Mode listen to Run, so they are unhooked from it
        /// before any of them goes.
        /// </summary>
        void FreeValues()
        {
            if (Run != null)
            {
                if (Repeat != null)
                    Run.Event -= new SimpleEvent(Repeat.OnConfig);
                if (Mode != null)
                    Run.Event -= new SimpleEvent(Mode.OnConfig);
            }
            if (Repeat != null) { Repeat.Dispose(); Repeat = null; }
            if (Mode != null) { Mode.Dispose(); Mode = null; }
            if (Run != null) { Run.Dispose(); Run = null; }
            if (Wait != null) { Wait.Dispose(); Wait = null; }
            if (Source != null) { Source.Dispose(); Source = null; }
        }
    }
}
