/*
 * Dock window providers for analog magnetization data: the abstract base keeps the analog control
 * and view. The two subclasses each set a configuration key, dock on the right with the shared
 * "Data Events" dock style, and in Show rename the window menu item and create the matching dock
 * panel. Hide does nothing in either.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    // ********************************************************************
    // UCAnaMag
    // Analog magnetization plots
    // ********************************************************************
    public abstract class UCAnaMag : UCMag
    {
        /// <summary>
        /// Stored here only to be passed to the dock panel that Show creates.
        /// </summary>
        protected OOAnaCtrl ctrl;
        protected OODigView view;

        public UCAnaMag(OOAnaCtrl ctrl, OODigView view, UCDockManager dockmanager,
            ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn)
            : base(dockmanager, mnuWindow, mnu, btn)
        {
            this.ctrl = ctrl;
            this.view = view;
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    // Drops the reference to ctrl before base cleanup; view is left as it is.
                    ctrl = null;
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }

    // ********************************************************************
    // UCAnaMagData
    // Analog magnetization data plots
    // ********************************************************************
    public class UCAnaMagData : UCAnaMag
    {
        public UCAnaMagData(OOAnaCtrl ctrl, OODigView view, UCDockManager dockmanager,
            ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn)
            : base(ctrl, view, dockmanager, mnuWindow, mnu, btn)
        {
            // Configuration key for this dock; the events dock uses "events".
            szCfgMag = "data";
            dockStyle = DockStyle.Right;
            // Both subclasses use the same dock style string, so the data and events panels share
            // one docking setting.
            szDockStye = "Data Events";
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }

        // **********************************************************
        protected override void Show()
        {
            // Each Show creates a new UCAnaPlotData from the stored control and view and points
            // the window menu item at "Data".
            this.mnuW.Text = "Data";
            this.ucDock = new UCAnaPlotData(ctrl, view);
        }

        // **********************************************************
        protected override void Hide()
        {
        }
    }

    // ********************************************************************
    // UCAnaMagEvents
    // Analog magnetization events plots
    // ********************************************************************
    public class UCAnaMagEvents : UCAnaMag
    {
        public UCAnaMagEvents(OOAnaCtrl ctrl, OODigView view, UCDockManager dockmanager,
            ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn)
            : base(ctrl, view, dockmanager, mnuWindow, mnu, btn)
        {
            szCfgMag = "events";
            dockStyle = DockStyle.Right;
            szDockStye = "Data Events";
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }

        // **********************************************************
        protected override void Show()
        {
            // Same as the data dock, but the menu item says "Events" and the panel is a
            // UCAnaPlotEvents.
            this.mnuW.Text = "Events";
            this.ucDock = new UCAnaPlotEvents(ctrl, view);
        }

        // **********************************************************
        protected override void Hide()
        {
        }
    };
}
