/*
 * Wraps the measurements table as a right-docked window. Show builds an OOPlotMeasure from the
 * scope control, dock manager, view and menu item. Shown fills its grid from the last-used
 * settings and adds default measures when the grid is empty. SaveSettings and LoadSettings pass
 * the grid's settings under the window's key after the base class's.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public class OOMagMeasure : OOMag
    {
        protected OOScopeControl ctrl;
        public OOMagMeasure(OOScopeControl ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, ToolStripMenuItem mnu, ToolStripButton btn) : base(dockmanager, mnuWindow, pView, mnu, btn)
        {
            bool bException = true;
            try
            {
                this.ctrl = ctrl;
                szCfgMag = "measure";
                dockStyle = DockStyle.Right;
                szDockStye = "Measure Data Cursor Audio Current Events";
                szDockStye2 = "XY";
                dockStyle2 = DockStyle.Top;
                bException = false;
            }
            finally
            {
                if (bException)
                    base.Dispose(true);
            }
        }
        protected override void Show()
        {
            mnuW.Text = "&Measurements";
            ucDock = new OOPlotMeasure(ctrl, dockmanager, pView,mnuW);
        }
        protected override void Shown()
        {
            if (!IsConfigLoad && ucDock != null && ((OOPlotMeasure)ucDock).ucMeasure != null && ((OOPlotMeasure)ucDock).ucMeasure.dgv != null)
            {
                string mode;
                // Views without Top use a separate key: "osc.view.measurements" for the top view
                // and "osc.view.measurementsz" otherwise.
                if (pView.Top)
                    mode = "";
                else
                    mode = "z";
                ((OOPlotMeasure)ucDock).ucMeasure.LoadSettings(Utils.cfgLast, "osc.view.measurements" + mode);
                // If the load leaves no rows, AddMeasures is called with Point.Empty so the table
                // does not open empty.
                if (((OOPlotMeasure)ucDock).ucMeasure.dgv.Rows.Count == 0)
                    ((OOPlotMeasure)ucDock).ucMeasure.AddMeasures(Point.Empty);
            }
        }
        /// <summary>
        /// Nothing is saved on hide, so Utils.cfgLast is not updated from this window here.
        /// </summary>
        protected override void Hide()
        {
        }
        public override void SaveSettings(Instrumentation.AppSettings cfg, string szKe)
        {
            base.SaveSettings(cfg, szKe);
            // With szKe "osc" and mnuWindow.Name "w1", the grid is stored under
            // "osc.view.w1.measure".
            if (ucDock != null)
                ((OOPlotMeasure)ucDock).ucMeasure.SaveSettings(cfg, szKe + ".view." + mnuWindow.Name + "." + szCfgMag);
        }
        public override void LoadSettings(Instrumentation.AppSettings cfg, string szKe)
        {
            base.LoadSettings(cfg, szKe);
            if (ucDock != null)
                ((OOPlotMeasure)ucDock).ucMeasure.LoadSettings(cfg, szKe + ".view." + mnuWindow.Name + "." + szCfgMag);
        }   
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {

                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
