/************************************************************/
/*                                                          */
/*    OOMagMag.cs                                    */
/*                                                          */
/************************************************************/
/*  File Description:       
*/
/*  This file encloses the views of an Oscilloscope
    instance. This allows multiple Oscilloscope instances.

    This class encapsulates user interface controls
    that must be separate by an instance.
*/
/************************************************************/
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Instrumentation
{
    public partial class OOMagMag : IDisposable
    {
        /// <summary>
        /// Stores the instance name and owning form; every panel field below starts out null and is
        /// assigned from outside, so every member of this class checks for null before using a
        /// panel.
        /// </summary>
        public OOMagMag(string Name, System.Windows.Forms.Form frm)
        {
            //Track properties
            this.Name = Name;
            this.frm = frm;
        }

        /// <summary>
        /// Instance name; it is matched by the OOMagMags string indexer and is part of the key
        /// under which this instance's dock layout is saved.
        /// </summary>
        public string Name;
        public OOPlotXT dockTime;
        public OOMagZoom magZoom;
        public OOMagXYs magXYs;
        public OOMagHist magHist;
        public OOMagFft magFft;
        public OOMagMeasure magMeasure;
        public OOMagCursor magCursor;
        public OOMagCurrent magCurrent;
        public OOMagData magData;
        public OOMagDigEvents magDigEvents;
        public OOMagAudio magAudio;
        public OOMagNotes magNotes;
        public OOMagPers magPers;
        public System.Windows.Forms.Form frm;

        /// <summary>
        /// Resolves a view name to its dock. Example: "XY2" goes only to magXYs and returns null
        /// there if no match is found, without checking the other panels. Any other name is
        /// compared to each panel dock's Name or Title in a fixed order, and the first match wins.
        /// The argument must not be null, because StartsWith is called on it.
        /// </summary>
        public OODock this[string sz]
        {
            get
            {
                // This is an exact match, so it returns dockTime even when that field is null.
                if (sz == "Time") return dockTime;
                else if (sz.StartsWith("XY"))
                {
                    if (magXYs != null)
                    {
                        OOMagXY plot = magXYs[sz];
                        if (plot != null) return plot.ucDock;
                    }
                }
                else
                {
                    // The order of these tests decides which dock is returned when two panels
                    // share a Name or Title.
                    if (magZoom != null && magZoom.ucDock != null && (magZoom.ucDock.Name == sz || magZoom.ucDock.Title == sz)) return magZoom.ucDock;
                    else if (magFft != null && magFft.ucDock != null && (magFft.ucDock.Name == sz || magFft.ucDock.Title == sz)) return magFft.ucDock;
                    else if (magHist != null && magHist.ucDock != null && (magHist.ucDock.Name == sz || magHist.ucDock.Title == sz)) return magHist.ucDock;
                    else if (magPers != null && magPers.ucDock != null && (magPers.ucDock.Name == sz || magPers.ucDock.Title == sz)) return magPers.ucDock;
                    else if (magMeasure != null && magMeasure.ucDock != null && (magMeasure.ucDock.Name == sz || magMeasure.ucDock.Title == sz)) return magMeasure.ucDock;
                    else if (magData != null && magData.ucDock != null && (magData.ucDock.Name == sz || magData.ucDock.Title == sz)) return magData.ucDock;
                    else if (magDigEvents != null && magDigEvents.ucDock != null && (magDigEvents.ucDock.Name == sz || magDigEvents.ucDock.Title == sz)) return magDigEvents.ucDock;
                }
                // Also reached when an XY name has no plot, so callers must handle a null result.
                return null;
            }
        }

        /// <summary>
        /// Each panel that exists writes its own settings under the same szKey. Only the main time
        /// plot and the dock layout get keys of their own.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            if (magZoom != null) magZoom.SaveSettings(cfg, szKey);
            if (magXYs != null) magXYs.SaveSettings(cfg, szKey);
            if (magHist != null) magHist.SaveSettings(cfg, szKey);
            if (magPers != null) magPers.SaveSettings(cfg, szKey);
            if (magFft != null) magFft.SaveSettings(cfg, szKey);
            if (magMeasure != null) magMeasure.SaveSettings(cfg, szKey);
            if (magCursor != null) magCursor.SaveSettings(cfg, szKey);
            if (magData != null) magData.SaveSettings(cfg, szKey);
            if (magDigEvents != null) magDigEvents.SaveSettings(cfg, szKey);
            if (magCurrent != null) magCurrent.SaveSettings(cfg, szKey);
            if (magAudio != null) magAudio.SaveSettings(cfg, szKey);
            if (magNotes != null) magNotes.SaveSettings(cfg, szKey);
            if (dockTime != null) 
            {
                // The persistence menu state is written separately from dockTime's own settings,
                // so LoadSettings can restore the checkbox.
                cfg.Set(szKey + ".view.maintime.persistence", dockTime.mnuPersistence.Checked);
                dockTime.SaveSettings(cfg, szKey + ".view.maintime");
            }
            // The layout key includes Name. For example, szKey "scope" and Name "A" give
            // "scope.A", so two instances with different names keep separate layouts.
            if (magZoom != null && magZoom.dockmanager != null)
                magZoom.dockmanager.SaveSettings(cfg, szKey + "." + Name);
        }
        /// <summary>
        /// This mirrors SaveSettings in the same order and with the same keys. Panel settings come
        /// from cfg, and only the dock layout comes from cfgLoc.
        /// </summary>
        public void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgLoc)
        {
            if (magZoom != null) magZoom.LoadSettings(cfg, szKey);
            if (magXYs != null) magXYs.LoadSettings(cfg, szKey);
            if (magHist != null) magHist.LoadSettings(cfg, szKey);
            if (magPers != null) magPers.LoadSettings(cfg, szKey);
            if (magFft != null) magFft.LoadSettings(cfg, szKey);
            if (magMeasure != null) magMeasure.LoadSettings(cfg, szKey);
            if (magCursor != null) magCursor.LoadSettings(cfg, szKey);
            if (magData != null) magData.LoadSettings(cfg, szKey);
            if (magDigEvents != null) magDigEvents.LoadSettings(cfg, szKey);
            if (magCurrent != null) magCurrent.LoadSettings(cfg, szKey);
            if (magAudio != null) magAudio.LoadSettings(cfg, szKey);
            if (magNotes != null) magNotes.LoadSettings(cfg, szKey);
            if (dockTime != null)
            {
                // The flag defaults to false when the key is absent, as it is in a config that was
                // never saved.
                dockTime.mnuPersistence.Checked = cfg.Get(szKey + ".view.maintime.persistence", false);
                dockTime.LoadSettings(cfg, szKey + ".view.maintime");
            }
            // When cfgLoc is null, restoring the layout is skipped and the current docking is
            // kept.
            if (cfgLoc != null && magZoom != null && magZoom.dockmanager != null)
                magZoom.dockmanager.LoadSettings(cfgLoc, szKey + "." + Name);
        }

        // IDispose
        protected virtual void Dispose(bool fDisposing)
        {
            // Cleanup through ReleaseResources only runs on an explicit dispose.
            if (fDisposing)
                this.ReleaseResources();
        }// Dispose
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool fDisposing) above.
            Dispose(true);
            // Cleanup has already run, so the object does not need finalization.
            GC.SuppressFinalize(this);
        }// Dispose
    }//OOMagMag

    public partial class OOMagMags : IDisposable
    {
        /// <summary>
        /// Holds the instances in the order they were added. The list is created in the
        /// constructor, so the null checks below only matter if the field is later cleared.
        /// </summary>
        private BindingList<OOMagMag> rgMagMag;

        public OOMagMags()
        {
            rgMagMag = new BindingList<OOMagMag>();
        }

        /// <summary>
        /// Returns 0 instead of throwing when the list is absent, which lets the loops below run
        /// zero times.
        /// </summary>
        public int Count
        {
            get
            {
                if (rgMagMag != null) return rgMagMag.Count;
                return 0;
            }
        }

        /// <summary>
        /// A linear scan that returns the first instance whose Name equals sz. If two instances
        /// share a name, the later one cannot be found by name.
        /// </summary>
        public OOMagMag this[string sz]
        {
            get
            {
                for (int c = 0; c < Count; c++)
                    if (this[c] != null && this[c].Name == sz)
                        return this[c];
                return null;
            }
        }
        /// <summary>
        /// An index outside 0..Count-1 returns null rather than throwing.
        /// </summary>
        public OOMagMag this[int i]
        {
            get
            {
                if (i >= 0 && i < Count)
                    return rgMagMag[i];
                return null;
            }
        }
        /// <summary>
        /// The list does not check for duplicate instances or names.
        /// </summary>
        public void Add(OOMagMag m)
        {
            if (rgMagMag != null) rgMagMag.Add(m);
        }
        /// <summary>
        /// Removes the first occurrence of the instance and does nothing if it is not present.
        /// </summary>
        public void Remove(OOMagMag m)
        {
            if (rgMagMag != null) rgMagMag.Remove(m);
        }

        /// <summary>
        /// Every instance receives the same szKey. Only each instance's dock layout key adds its
        /// Name.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            for (int c = 0; c < Count; c++)
                this[c].SaveSettings(cfg, szKey);
        }
        /// <summary>
        /// Loads instances in list order, handing each one both configs.
        /// </summary>
        public void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgLoc)
        {
            for (int c = 0; c < Count; c++)
                this[c].LoadSettings(cfg, szKey, cfgLoc);
        }

        // IDispose
        protected virtual void Dispose(bool fDisposing)
        {
            // Only an explicit dispose runs ReleaseResources for the collection.
            if (fDisposing)
                this.ReleaseResources();
        }// Dispose
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool fDisposing) above.
            Dispose(true);
            // This prevents the finalizer from running again for cleanup that has already been
            // done.
            GC.SuppressFinalize(this);
        }// Dispose
    }//OOMagMags

}//Instrumentation
