/*
 * UCDigDoc preset for analog input: the constructor passes only the control and the view on to the
 * base and leaves its other two arguments null.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    // ********************************************************************
    // UCAnaDoc
    // Analog input doc
    // ********************************************************************
    public class UCAnaDoc : UCDigDoc
    {
        public UCAnaDoc(OOAnaCtrl ctrl, OODigView view)
            : base(null, ctrl, null, view)
        {			
        }

        /// <summary>
        /// No members of its own to release, so both paths end in base.Dispose.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }
}
