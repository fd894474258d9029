/*
 * Gathers the plot, markers, measure, time and zoom components in public fields. The empty
 * constructor leaves them null until a caller assigns them. Dispose calls ReleaseResources only on
 * the disposing path.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCSpectrumMags : IDisposable
    {
        public UCSpectrumPlot plot;
        public UCSpectrumMagMarkers markers;
        public UCSpectrumMagMeasure measure;
        public UCSpectrumMagTime time;
        public UCSpectrumMagZooms zoom;

        public UCSpectrumMags()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
