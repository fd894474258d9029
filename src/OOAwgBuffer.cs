using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOAwgBuffer : IDisposable
    {
        private SimpleEvent eventHandler;
        public string RawName;
        public int Index = -1;
        public unsafe double* Data;
        public Bitmap Ico = new Bitmap(32, 32);

        public event SimpleEvent Event
        {
            // Synchronized locks this instance, so concurrent add and remove cannot lose a
            // subscriber.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                eventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                eventHandler -= value;
            }
        }

        protected void raise_Event()
        {
            SimpleEvent ev = null;

            // Copy the delegate first so a concurrent remove cannot null it between the check and
            // the call.
            ev = eventHandler;
            if (null != ev) ev();
        }

        public OOAwgBuffer(int s)
        {
            iSize = s;
        }

        public void DoUpdate()
        {
            raise_Event();
        }

        public string Name
        {
            get
            {
                string s = RawName + ": " + Index;
                return s;
            }
        }
        protected int iSize;
        public int Size
        {
            get {
                int s = iSize;
                return s;
            }
        }

        public unsafe OOAwgBuffer Clone(int ns)
        {
            int n;
            OOAwgBuffer c = null;
            c = new OOAwgBuffer(ns);
            n = 0;
            // An ns of zero or less copies nothing.
            while (n < ns)
            {
                // Picks the nearest lower source sample using integer division, e.g. Size 1000, ns
                // 250 makes n=3 read Data[12].
                c.Data[n] = Data[n * Size / ns];
                n++;
            }
            OOAwgBuffer ret = c;
            return ret;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.mg();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }
}
