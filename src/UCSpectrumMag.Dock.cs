/*
 * Keeps a list of zoom views whose size is capped by Max, and the attached menu item and toolbar
 * button add a new view at the lowest free index. Add creates the shared "Zoom Views" submenu the
 * first time it runs, wires the close event and enables the view. SaveSettings and LoadSettings
 * store and restore the view indices and each view's own settings under keys built from szKey.
 * IsConfigLoad is true only while LoadSettings rebuilds the views.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCSpectrumMagZooms : IDisposable
    {
        /// <summary>
        /// The cap is 64 when Utils.AttilaTheHun is set and 4 otherwise, and both mnu_Click and Add
        /// check it.
        /// </summary>
        public int Max;
        UCDockManager dockmanager;
        ToolStripMenuItem mnu;
        BindingList<UCSpectrumMagZoom> rgZoom;
        ToolStripMenuItem mnuWindow;
        ToolStripMenuItem mnuW;
        bool IsConfigLoad;

        OOSpectrum Ctrl;
        Control pnlMain;

        public UCSpectrumMagZooms(
            OOSpectrum Ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu,
                ToolStripButton btn, Control pnlMain)
        {
            this.Ctrl = Ctrl;
            this.dockmanager = dockmanager;
            this.mnuWindow = mnuWindow;
            this.pnlMain = pnlMain;

            this.Max = Utils.AttilaTheHun ? 64 : 4;

            this.IsConfigLoad = false;
            this.rgZoom = new BindingList<UCSpectrumMagZoom>();

            if (mnu != null)
                mnu.Click += new EventHandler(this.mnu_Click);

            if (btn != null)
                btn.Click += new EventHandler(mnu_Click);
        }

        /// <summary>
        /// Returns the first view whose dock Name or Title is a prefix of sz, or null if none
        /// matches, so an earlier view with a short title shadows later views.
        /// </summary>
        public UCSpectrumMagZoom this[string sz]
        {
            get
            {
                for (int n = 0; n < this.Count; n++)
                    if (sz.StartsWith(this[n].ucDock.Name) || sz.StartsWith(this[n].ucDock.Title))
                        return this[n];

                return null;
            }
        }

        public UCSpectrumMagZoom this[int n]
        {
            get
            {
                // An out-of-range index gives null instead of throwing.
                if (n < 0 || (n >= this.Count))
                    return null;

                return this.rgZoom[n];
            }
        }

        public int Count
        {
            get
            {
                int count = this.rgZoom.Count;

                return count;
            }
        }

        public void mnu_Click(object sender, EventArgs e)
        {
            if (this.Count >= this.Max)
            {
                Utils.ShowWarning(this.dockmanager.frmParent, "Up to " + this.Max + " Zoom views are allowed.");
                return;
            }

            // Finds the smallest unused Index by restarting the scan (q = -1 becomes 0) each time
            // id is taken, e.g. indices {0,2,1} give id 0, then 1, then 2, and finally 3.
            int id = 0;
            for (int q = 0; q < this.Count; q++)
            {
                if (this[q].Index == id)
                {
                    id++;
                    q = -1;
                }
            }

            this.Add(id);
        }

        public void Add(int idx)
        {
            UCSpectrumMagZoom ucmag = null;

            // Unlike mnu_Click, Add returns silently at the cap, so saved entries beyond Max are
            // skipped during LoadSettings.
            if (this.Count >= this.Max)
                return;

            if (this.mnuW == null)
            {
                this.mnuW = new ToolStripMenuItem("&Zoom Views");
                this.mnuWindow.DropDownItems.Add(this.mnuW);
            }

            ucmag = new UCSpectrumMagZoom(this.Ctrl, this.dockmanager, this.mnuW, idx, this.pnlMain);

            // The flag is copied in before Enable is set and reset afterwards, so the view sees it
            // as true only across that step.
            ucmag.IsConfigLoad = this.IsConfigLoad;
            rgZoom.Add(ucmag);

            ucmag.EventClose += new SimpleEventObject(DoEventClose);

            ucmag.Enable = true;

            ucmag.IsConfigLoad = false;
        }
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            int[] rg = null;

            rg = new int[this.Count];

            int n;

            // Settings keys follow list position n, not Index, e.g. szKey "x" gives "x.zoom0",
            // "x.zoom1" and the index array "x.zooms".
            for (n = 0; n < this.Count; n++)
            {
                rg[n] = this[n].Index;

                this[n].SaveSettings(cfg, szKey + ".zoom" + n);
            }

            cfg.SetArray(szKey + ".zooms", rg);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            // The loop ends only once disabling each view removes it from the list.
            while (this.Count != 0)
                this[0].Enable = false;

            int n;
            int[] rg = cfg.GetArrayInt(szKey + ".zooms");
            if (rg == null)
                return;

            this.IsConfigLoad = true;
            for (n = 0; n < rg.Length; n++)
                this.Add(rg[n]);

            // Settings are applied after every Add, matched by position to the keys SaveSettings
            // wrote.
            for (n = 0; n < this.Count; n++)
                this[n].LoadSettings(cfg, szKey + ".zoom" + n);

            this.IsConfigLoad = false;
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
