using System;
#pragma warning disable 1591
namespace Instrumentation
{
    /// <summary>
    /// Class container for phase and magnitude bode plots.
    /// </summary>
    public partial class UCBodeMags : IDisposable
    {
        public UCBodePlot bodePlot;
        public UCBodeMagTime magTime;
        public UCBodeMagFFT magFFT;
        public UCBodeMagNyquist magNyquist;
        public UCBodeMagNichols magNichols;
        public UCBodeMagRX magRX;

        public UCBodeMags()
        {
        }


        /// <summary>
        /// Virtual so a subclass can release its own resources and then call this one.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Clean runs only when Dispose is called explicitly; with disposing false the chart
            // views are left untouched.
            if (disposing)
            {
                //Cleans Up
                Clean();
            }
        }

        //Do dispose
        public void Dispose()
        {
            this.Dispose(true);
            //This is done so that when we call .dispose(..) 
            //protected dispose(true) is called
            //then we shouldn't finalize but just return;
            GC.SuppressFinalize(this);
        }
    }
}
