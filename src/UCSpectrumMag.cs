/*
 * Defines four window hosts for the spectrum view: a measurements pane, a markers pane, a time
 * plot and numbered zoom plots. Each constructor records a config key name in szCfgMag, the names
 * of neighbouring docks and two DockStyle values, and Show then builds the inner dock control into
 * ucDock. For the measurements and markers hosts, the base saves or loads first, then the inner
 * dock uses the key plus "." plus szCfgMag, so the dock's part runs only once ucDock exists. The
 * zoom host writes its selection rectangle, push pins and hot-track state itself instead.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Instrumentation {
#region SpectrumMeasure

    /// <summary>
    /// Hosts a UCSpectrumMeasure dock and hands Ctrl and pnlPlot to it when Show runs.
    /// </summary>
    public class UCSpectrumMagMeasure : UCMag {
        public Control pnlPlot;
        protected OOSpectrum Ctrl;
        /// <summary>
        /// True only while base.LoadSettings runs; Show reads it to decide whether to load
        /// last-used settings itself.
        /// </summary>
        protected bool fLoadSettings;


        public UCSpectrumMagMeasure(OOSpectrum Ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow,
                        ToolStripMenuItem mnu, ToolStripItem btn, Control pnlPlot)
          : base(dockmanager, mnuWindow, mnu, btn) {
            // fCatch becomes true only after every assignment succeeds; if one throws, the finally
            // block disposes the base before the exception leaves the constructor.
            bool fCatch = false;
            try {
                this.Ctrl = Ctrl;
                this.pnlPlot = pnlPlot;
                szCfgMag = "measure";
                szDockStye = "";
                szDockStye2 = "time zoom";
                dockStyle2 = DockStyle.Top;
                dockStyle = DockStyle.Right;
                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// When disposing, Cleanup runs first, and base.Dispose(true) sits in finally so the base
        /// still releases its resources if Cleanup throws; the false path skips Cleanup.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
        private void Cleanup() {
            Ctrl = null;
        }
        protected override void Show() {
            mnuW.Text = ("Measurements");
            ucDock = new UCSpectrumMeasure(Ctrl, pnlPlot);
            // Outside a settings load, the new dock takes its state from Utils.cfgLast under
            // "spectrum.measure"; during LoadSettings this is skipped and the dock is loaded from
            // the given cfg instead.
            if(!fLoadSettings)
                ((UCSpectrumMeasure)ucDock).LoadSettings(Utils.cfgLast, "spectrum." + szCfgMag);
        }

        protected override void Hide() {
        }

        public override void SaveSettings(AppSettings cfg, string szKey) {
            base.SaveSettings(cfg, szKey);
            // With szKey "layout" the dock's values go under "layout.measure"; nothing is written
            // for the dock while ucDock is null.
            if (ucDock != null) ((UCSpectrumMeasure)ucDock).SaveSettings(cfg, szKey + "." + szCfgMag);
        }

        public override void LoadSettings(AppSettings cfg, string szKey) {
            // The flag brackets only the base call, so a Show reached inside it skips the cfgLast
            // load, and the explicit load below runs with the flag already cleared.
            fLoadSettings = true;
            base.LoadSettings(cfg, szKey);
            fLoadSettings = false;
            if (ucDock != null) ((UCSpectrumMeasure)ucDock).LoadSettings(cfg, szKey  + "." + szCfgMag);
        }
    }
#endregion
#region SpectrumMarkers

    /// <summary>
    /// Hosts a UCSpectrumPlotMarkers dock under the config name "markers"; it follows the same
    /// pattern as the measurements host.
    /// </summary>
    public class UCSpectrumMagMarkers : UCMag {
        public Control pnlPlot;
        protected OOSpectrum Ctrl;


        public UCSpectrumMagMarkers(OOSpectrum Ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow,
                        ToolStripMenuItem mnu, ToolStripItem btn, Control pnlPlot)
          : base(dockmanager, mnuWindow, mnu, btn) {
            bool fCatch = false;
            try {
                this.Ctrl = Ctrl;
                this.pnlPlot = pnlPlot;
                szCfgMag = "markers";
                szDockStye = "";
                szDockStye2 = "";
                dockStyle2 = DockStyle.Left;
                dockStyle = DockStyle.Bottom;
                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
        private void Cleanup() {
            Ctrl = null;
        }
        protected override void Show() {
            mnuW.Text = ("Markers");
            ucDock = new UCSpectrumPlotMarkers(Ctrl, pnlPlot);
            // Same rule as the measurements host, using the IsConfigLoad flag set by LoadSettings
            // below and the key "spectrum.markers".
            if(!IsConfigLoad)
                ((UCSpectrumPlotMarkers)ucDock).LoadSettings(Utils.cfgLast, "spectrum." + szCfgMag);
        }

        protected override void Hide() {
        }

        public override void SaveSettings(AppSettings cfg, string szKey) {
            base.SaveSettings(cfg, szKey);
            if (ucDock != null) ((UCSpectrumPlotMarkers)ucDock).SaveSettings(cfg, szKey + "." + szCfgMag);
        }

        public override void LoadSettings(AppSettings cfg, string szKey) {
            IsConfigLoad = true;
            base.LoadSettings(cfg, szKey);
            IsConfigLoad = false;
            if (ucDock != null) ((UCSpectrumPlotMarkers)ucDock).LoadSettings(cfg, szKey + "." + szCfgMag);
        }
    }
#endregion
#region SpectrumTime

    /// <summary>
    /// Has no settings overrides, so only the base saves and loads its state; Show builds the time
    /// plot from Ctrl alone.
    /// </summary>
    public class UCSpectrumMagTime : UCMag {
        protected OOSpectrum Ctrl;
        protected bool fLoadSettings;

        public UCSpectrumMagTime(OOSpectrum Ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow,
                        ToolStripMenuItem mnu, ToolStripItem btn)
          : base(dockmanager, mnuWindow, mnu, btn) {
            bool fCatch = false;
            try {
                this.Ctrl = Ctrl;
                szCfgMag = "time";
                szDockStye = "Zoom Time";
                szDockStye2 = "measure";
                dockStyle2 = DockStyle.Bottom;
                dockStyle = DockStyle.Right;
                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
        private void Cleanup() {
            Ctrl = null;
        }
        protected override void Show() {
            mnuW.Text = ("Time");
            ucDock = new UCSpectrumPlotTime(Ctrl);
        }

        protected override void Hide() {
        }
    }
#endregion
#region SpectrumZoom

    /// <summary>
    /// Derives from OOMag and passes null for the menu item and button, so only the window menu
    /// item is supplied.
    /// </summary>
    public class UCSpectrumMagZoom : OOMag {
        public int Index;
        public OOSpectrum Ctrl;
        public Control pnlMain;

        public UCSpectrumMagZoom(OOSpectrum Ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, int Index, Control pnlMain)
          : base(dockmanager, mnuWindow, null, null, null) {
            bool fCatch = false;
            try {
                this.Ctrl = Ctrl;
                this.Index = Index;
                this.pnlMain = pnlMain;
                // Index 0 gives the key "zoom0", while the menu text set in Shown counts from 1,
                // giving "Zoom 1".
                szCfgMag = "zoom" + Index;
                szDockStye = "Zoom Time";
                szDockStye2 = "measure";
                dockStyle2 = DockStyle.Bottom;
                dockStyle = DockStyle.Right;
                fCatch = true;
            }
            finally {
                if (!fCatch) {
                    base.Dispose(true);
                }
            }
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a) {
            if (a) {
                try {
                    Cleanup();
                }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
        private void Cleanup() {
        }
        protected override void Show() {
            ucDock = new UCSpectrumPlot(Ctrl, Index, pnlMain);
            // The plot's close event is routed through OnEventClose so listeners of this host hear
            // it.
            ucDock.EventClose += this.OnEventClose;
        }
        /// <summary>
        /// Re-raises the close with this host as the sender rather than the inner plot.
        /// </summary>
        public void OnEventClose(object o) {
            raise_EventClose(this);
        }

        protected override void Shown() {
            mnuW.Text = ("Zoom " + (Index + 1));
            // Selection.OnLocation is called only after showing, and only when the dock has been
            // created.
            if (ucDock != null)
                ((UCSpectrumPlot)ucDock).Selection.OnLocation();
        }

        protected override void Hide() {
        }

        public override void SaveSettings(AppSettings cfg, string szKey) {
            UCSpectrumPlot plot = null;
            if (ucDock != null) {
                plot = (UCSpectrumPlot)ucDock;
                // Writes four keys under szKey; LoadSettings reads the same four back, and nothing
                // is written while ucDock is null.
                cfg.Set(szKey + ".position", plot.Selection.Pos);
                cfg.Set(szKey + ".size", plot.Selection.Siz);
                plot.pushPins.SaveSettings(cfg, szKey + ".pushpin");
                cfg.Set(szKey + ".hottrack", plot.chkHotTrack.Checked);
            }
        }

        public override void LoadSettings(AppSettings cfg, string szKey) {
            UCSpectrumPlot plot = null;
            if (ucDock != null) {
                plot = (UCSpectrumPlot)ucDock;
                PointF pos, posDef;
                // Defaults for a missing key: size 0.1 by 0.1, and a position stepped 0.1 per
                // index on both axes, so Index 2 starts at (0.2, 0.2) and zooms do not start on
                // top of each other.
                SizeF size, sizeDef = new SizeF(0.1f, 0.1f);
                size = cfg.Get(szKey + ".size", sizeDef);
                posDef = new PointF((float)(0.1 * Index), (float)(0.1 * Index));
                pos = cfg.Get(szKey + ".position", posDef);
                plot.Selection.SetLocSize(pos, size);
                plot.pushPins.LoadSettings(cfg, szKey + ".pushpin");
                // Hot-track is off when the key is absent.
                plot.chkHotTrack.Checked = cfg.Get(szKey + ".hottrack", false);
            }
        }
    }
#endregion
}
