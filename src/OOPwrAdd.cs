/*
 * Hosts a UCPwrAdd user control as a tool strip item. Its close handler hides the drop-down button
 * that owns it, and disposal calls Destroy before releasing the base control host.
 */
namespace Instrumentation
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class OOPwrAdd : ToolStripControlHost
    {
        private UCPwrAdd uc;

        private void OnCloseClick(object o, EventArgs e)
        {
            if (base.OwnerItem != null)
            {
                // This is an exact type match, so an owner of a class derived from
                // ToolStripDropDownButton is left open.
                if (base.OwnerItem.GetType() == typeof(ToolStripDropDownButton))
                {
                    var oTS = (ToolStripDropDownButton) base.OwnerItem;
                    oTS.HideDropDown();
                }
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    // The finally block makes sure the base dispose runs even if Destroy throws.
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
