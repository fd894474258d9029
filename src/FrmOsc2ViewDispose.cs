/*
 * Tears down the view's helpers and saves or restores its per-view settings. Dispose releases the
 * tool group, the selection form and the dock manager, with the base dispose in a finally so that
 * a failing step still disposes the form. Both settings methods build their keys from the given
 * prefix plus ".view." and the view index, so they must be called with the same prefix.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (rgMag != null)
                        rgMag.Dispose();
                    rgMag = null;
                    if (pSelect != null)
                    {
                        // The selection form gets one last Timer_Tick with boUpdLv cleared before
                        // it is disposed, the reverse of the visibility handler, which sets it
                        // true before ticking.
                        pSelect.boUpdLv = false;
                        pSelect.Timer_Tick(this, null);
                        pSelect.Dispose();
                    }
                    pSelect = null;
                    if (ucDockManager != null)
                        ucDockManager.Dispose();
                    ucDockManager = null;
                    pnlCenter.Controls.Clear();
                    if (this.components != null)
                        this.components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            Utils.SaveConfigWindow(this, cfg, szKey + ".view." + pView.Index);
            cfg.Set(szKey + ".view." + pView.Index + ".selection.location", pView.pSelection.pLoc);
            cfg.Set(szKey + ".view." + pView.Index + ".selection.size", pView.pSelection.pSize);
            rgMag.SaveSettings(cfg, szKey);
        }
        public void LoadSettings(AppSettings cfg, string szKey)
        {
            AppSettings apsub = null;
            // Window placement comes from the settings set Utils.WhichSettings picks for
            // "osc.load.location", which is also passed to rgMag; the selection rectangle is read
            // from cfg itself.
            apsub = Utils.WhichSettings(cfg, "osc.load.location", true);
            // The default size scales 600x400 by Utils.pdpi, so at a pdpi of 1.5 it becomes
            // 900x600.
            Size sz = new Size((int)(Utils.pdpi * 600), (int)(Utils.pdpi * 400));
            Utils.LoadConfigWindow(this, apsub, szKey + ".view." + pView.Index, sz);
            SizeF sf = new SizeF(0.2F, 0.2F);
            PointF pf = new PointF((float)(0.1 * pView.Index), (float)(0.1 * pView.Index));
            sf = cfg.Get(szKey + ".view." + pView.Index + ".selection.size", sf);
            pf = cfg.Get(szKey + ".view." + pView.Index + ".selection.location", pf);
            pView.pSelection.SetLocSize(pf, sf);
            rgMag.LoadSettings(cfg, szKey, apsub);
            // With every tool off and no XY plots, zoom is switched on so the view does not open
            // empty.
            if (!rgMag.magZoom.Enable && !rgMag.magHist.Enable &&
                !rgMag.magMeasure.Enable && !rgMag.magData.Enable &&
                !rgMag.magCursor.Enable && !rgMag.magFft.Enable &&
                rgMag.magXYs.Count == 0)
                rgMag.magZoom.Enable = true;

        }

    }
}
