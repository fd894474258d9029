namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Hosts the channel picker of a plot in the Add drop-down.
    /// </summary>
    public partial class OOPwrAdd
    {
        public OOPwrAdd(OOPwrView View) : base(new UCPwrAdd(View))
        {
            uc = (UCPwrAdd)Control;
            uc.EventClose += OnCloseClick;
        }

        private void Destroy()
        {
            if (uc != null)
            {
                uc.EventClose -= OnCloseClick;
                uc = null;
            }
        }
    }
}
