/*
 * A value whose updates are suppressed until an OOScopeDatCfg is attached through SetDatCfg;
 * disposing it drops that reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOScopeValue : OOValue
    {
        protected OOScopeDatCfg pDatCfg;

        public OOScopeValue(TValueStyle Style, string Type) : base(Style, Type)
        {
        }

        private void ReleaseDatCfg()
        {
            this.pDatCfg = null;
        }

        /// <summary>
        /// Passing null detaches the configuration, which makes UpdateBase a no-op again.
        /// </summary>
        public virtual void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            this.pDatCfg = pDatCfg;
        }

        protected override void UpdateBase()
        {
            // Until a configuration is attached, update requests are ignored.
            if (this.pDatCfg != null)
            {
                this.Update();
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                // The finally block ensures base disposal runs even if releasing the configuration
                // throws.
                try
                {
                    this.ReleaseDatCfg();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
