/*
 * Live reading shown as a full-style OOValue: each Value read dereferences preading, rounds to
 * three decimals (for example, 1.23456 becomes 1.235), stores the result in dVal, and returns the
 * base value.
 */
namespace Instrumentation
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Security;

    public class OOPwrRead : OOValue
    {
        /// <summary>
        /// Dereferenced on every Value read, so the memory it points to must stay valid for this
        /// object's lifetime.
        /// </summary>
        public unsafe double* preading;

        public unsafe OOPwrRead(string Name, string Type, double* preading) : base(TValueStyle.Full, Type)
        {
            bool flag = false;
            try
            {
                this.Name = Name;
                this.preading = preading;
                this.Small = 0.001;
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

        public override unsafe double Value
        {
            get
            {
                this.dVal = Math.Round(*this.preading, 3);
                return base.Value;
            }
        }
    }
}
