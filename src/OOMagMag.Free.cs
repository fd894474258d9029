/*
 * Tears down a magnifier window and a collection of them. OOMagMag disposes each optional view and
 * then the time dock, nulling every field. OOMagMags empties its list front to back, disposing
 * each entry, and then drops the list.
 */
using System;

namespace Instrumentation
{
    public partial class OOMagMag
    {
        void ReleaseResources()
        {
            // The views close their docks; the main time plot is disposed last.
            if (magZoom != null) { magZoom.Dispose(); magZoom = null; }
            if (magXYs != null) { magXYs.Dispose(); magXYs = null; }
            if (magHist != null) { magHist.Dispose(); magHist = null; }
            if (magPers != null) { magPers.Dispose(); magPers = null; }
            if (magFft != null) { magFft.Dispose(); magFft = null; }
            if (magMeasure != null) { magMeasure.Dispose(); magMeasure = null; }
            if (magCursor != null) { magCursor.Dispose(); magCursor = null; }
            if (magData != null) { magData.Dispose(); magData = null; }
            if (magDigEvents != null) { magDigEvents.Dispose(); magDigEvents = null; }
            if (magCurrent != null) { magCurrent.Dispose(); magCurrent = null; }
            if (magAudio != null) { magAudio.Dispose(); magAudio = null; }
            if (magNotes != null) { magNotes.Dispose(); magNotes = null; }
            if (dockTime != null) { dockTime.Dispose(); dockTime = null; }
            // frm is only released here, not disposed.
            frm = null;
        }
    }

    public partial class OOMagMags
    {
        void ReleaseResources()
        {
            // A second call finds the list null and returns at once.
            if (rgMagMag == null)
                return;
            while (rgMagMag.Count > 0)
            {
                OOMagMag m = rgMagMag[0];
                // Each entry is removed before Dispose, so the loop advances by one every pass,
                // and null entries are skipped.
                rgMagMag.RemoveAt(0);
                if (m != null)
                    m.Dispose();
            }
            rgMagMag = null;
        }
    }
}
