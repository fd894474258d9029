/*
 * Scripting node named "Control" with no members of its own; if setting its name throws, the base
 * is disposed before rethrowing.
 */
namespace Instrumentation
{
    using System.Runtime.CompilerServices;
    using System.Security;

    public class OOPwrCtrl : OOBat
    {
        public OOPwrCtrl()
        {
            bool flag = false;
            try
            {
                this.Name = "Control";
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }
}
