/*
 * Manages a capped set of zoom windows tied to one main magnifier control. Zooms are created from
 * a button or menu click, each numbered with the lowest free view index and listed under the
 * Window menu. Each new zoom's view gets the same active handler as the main view, and each zoom's
 * Closing event gets one shared handler. Settings store the zoom indices as an array, so loading
 * can recreate the same zooms before each zoom loads its own settings.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Media;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace Instrumentation
{
    public partial class FrmAnaZooms : IDisposable
    {
        public int Max;
        public BindingList<FrmAnaZoom> rgZoom;

        ToolStripMenuItem mnuWindow;
        UCAnaMags mags0;

        SimpleEventObject pEventActive;
        CancelEventHandler pEventClosing;

        public FrmAnaZooms(
            UCAnaMags mags0,
            ToolStripButton btn,
            ToolStripMenuItem mnu,
            ToolStripMenuItem mnuWindow)
        {
            this.mags0 = mags0;
            this.mnuWindow = mnuWindow;

            // The cap is 64 when Utils.AttilaTheHun is set, otherwise 4.
            this.Max = ((Utils.AttilaTheHun) ? 64 : 4);
            this.rgZoom = new BindingList<FrmAnaZoom>();

            if (btn != null) btn.Click += DoEventClick;
            if (mnu != null) mnu.Click += DoEventClick;

            // The delegates are kept in fields so the same instances are attached to the main view
            // and to every zoom.
            this.pEventActive = DoEventActive;
            this.pEventClosing = DoEventClosing;

            this.mags0.view.EventActive += pEventActive;

        }

        public int Count
        {
            get { return rgZoom.Count; }
        }
        public FrmAnaZoom this[int i]
        {
            get
            {
                // An out-of-range index gives null instead of throwing.
                if (i < 0 || i >= Count) return null;
                return rgZoom[i];
            }
        }
        public int IndexOf(string sz)
        {
            OODigView view = null;
            for (int i = 0; i < Count; i++)
            {
                view = this[i].mags.view;

                int idx = view.Index;

                // For view index 3, this matches "3", "Zoom3" or "Zoom 3"; the result is the list
                // position, not the view index.
                if ((idx.ToString() == sz) ||
                    ("Zoom" + view.Index == sz) ||
                    ("Zoom " + view.Index == sz)
                    )
                    return i;
            }
            return -1;
        }

        public void Add(int idx)
        {
            FrmAnaZoom zoom = null;

            // At the cap this returns silently; only DoEventClick warns the user.
            if (Count >= Max) return;


            zoom = new FrmAnaZoom(mags0, idx);


            this.mnuWindow.DropDownItems.Add(zoom.mnuW);

            this.rgZoom.Add(zoom);


            zoom.mags.view.EventActive += pEventActive;
            zoom.Closing += pEventClosing;

            zoom.LoadSettings(Utils.cfgLast, "ana");

            // A new zoom is shown only while the main plot's top-level window is visible.
            if (this.mags0.plotMain.TopLevelControl.Visible)
                zoom.Show();
        }
        public void Add()
        {
            int idx = 1;
            for (int i = 0; i < Count; i++)
            {
                if (this[i].mags.view.Index == idx)
                {
                    // Finding the candidate index restarts the scan, so the result is the lowest
                    // unused index: with zooms 1 and 3, idx becomes 2 and Add(2) runs.
                    i = -1;
                    idx++;
                }
            }
            Add(idx);
        }

        public void DoEventClick(object o, EventArgs e)
        {
            if (Count >= Max)
            {
                Utils.ShowWarning(this.mags0.frm, "Up to " + Max + " zoom views are allowed.");
                return;
            }

            Add();
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            int i = 0;
            int[] rg = null;

            rg = new int[this.Count];
            for (i = 0; i < Count; i++) rg[i] = this[i].mags.view.Index;

            // Indices are saved in list order, and LoadSettings recreates zooms in that order.
            cfg.SetArray(szKey + ".zooms", rg);


            for (i = 0; i < Count; i++)
            {
                Utils.frmLoader.AddLog( rg[i] + ", ");
                this[i].SaveSettings(cfg, szKey);       
            }
        }
        public void LoadSettings(AppSettings cfg, string szKey)
        {
            int idx = 1;
            int[] rg = null;

            // not doing any loading, if the setting is false
            if (cfg.Get("ana.load.zoom", true) == false) return;

            // make sure all items from the last instance is removed
            for (int i = 0; i < 128 && Count != 0; i++)
                rgZoom[0].Close();

            rg = cfg.GetArrayInt(szKey + ".zooms");

            // When nothing is saved, the zoom list stays as it was after the close loop.
            if (rg == null || rg.Length == 0) return;
            for (int i = 0; i < rg.Length; i++)
            {
            Utils.frmLoader.AddLog(", " + rg[i]);
            Add(rg[i]);
            }
            // Per-zoom settings from cfg are applied after all zooms exist, on top of what Add
            // loaded from Utils.cfgLast.
            for (int i = 0; i < this.Count; i++)
                this[i].LoadSettings(cfg, szKey);
            
        }
        protected virtual void Dispose(bool disposing)
        {
            // When disposing is false, nothing is released.
            if (disposing)
            {
                this.DisposeZooms();
                return;
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
