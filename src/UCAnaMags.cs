/*
 * Groups a form with up to three optional panels (a main plot, an events panel and a data panel),
 * looks up a panel by title, and passes settings saving and loading to whichever panels are set.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCAnaMags : IDisposable
    {
        public UCDigDoc plotMain;
        public UCAnaMagEvents magEvents;
        public UCAnaMagData magData;
        public Form frm;
        public OODigView view;
        public OOAnaCtrl ctrl;

        /// <summary>
        /// Only the form is stored, so the panel fields stay null until assigned.
        /// </summary>
        public UCAnaMags(Form frm)
        {
            this.frm = frm;
            
            return;
        }

        /// <summary>
        /// The key "Time" returns the main plot whether or not it is set; other keys are matched
        /// against the events title, then the data title, and the first match wins; null if neither
        /// matches.
        /// </summary>
        public UCDock2 this[string sz]
        {
            get
            {
                if (sz == "Time")
                    return plotMain;

                if (magEvents != null && magEvents.ucDock != null && magEvents.ucDock.Title == sz)
                    return magEvents.ucDock;

                if (magData != null && magData.ucDock != null && magData!=null && magData.ucDock.Title == sz)
                    return magData.ucDock;

                return null;
            }
        }


        /// <summary>
        /// Panels that are null are skipped, and every present panel gets the same key.
        /// </summary>
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            if (plotMain != null)
                plotMain.SaveSettings(cfg, szKey);

            if (magEvents != null)
                magEvents.SaveSettings(cfg, szKey);

            if (magData != null)
                magData.SaveSettings(cfg, szKey);

            return;
        }
        /// <summary>
        /// Uses the same order and null skipping as SaveSettings.
        /// </summary>
        public void LoadSettings(AppSettings cfg,string szKey)
        {
            if (plotMain != null)
                plotMain.LoadSettings(cfg, szKey);

            if (magEvents != null)
                magEvents.LoadSettings(cfg, szKey);

            if (magData != null)
                magData.LoadSettings(cfg, szKey);

            return;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManaged();
            }
        }

        /// <summary>
        /// Finalization is suppressed because managed cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
