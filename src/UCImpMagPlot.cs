/*
 * Shows an impedance controller's plot as a dockable magnitude panel built on UCMag. The
 * constructor keeps the controller and sets the settings-key fragment and two dock styles. Show
 * builds the UCImpPlot bound to that controller, and saving or loading settings adds the plot's
 * push pins on top of the base settings. Disposal drops the controller reference before the base
 * class disposes.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    public class UCImpMagPlot:UCMag
    {
        protected OOImpedance ctrl;
        public UCImpMagPlot(OOImpedance ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn)
            : base(dockmanager, mnuWindow, mnu, btn)
        {
            // If any setup step throws, the partly built control is disposed and then the
            // exception is rethrown.
            try
            {
                this.ctrl = ctrl;

                // This fragment becomes part of the push-pin settings key: a key of "main" gives
                // "main.rx.pushpins".
                szCfgMag = "rx";
                szDockStye = "Time";
                szDockStye2 = "FFT Nichols";

                dockStyle2 = DockStyle.Top;
                dockStyle = DockStyle.Right;
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        private void ReleaseControl()
        {
            ctrl = null;
        }

        protected override void Show()
        {
            mnuW.Text = "Impedance";
            // The plot is created here and not in the constructor, so ucDock stays null, and push
            // pins are skipped, until Show has run.
            ucDock = new UCImpPlot(ctrl);
        }

        protected override void Hide()
        {
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
            // Push pins are saved only when the panel is enabled and its plot exists; otherwise
            // only the base settings are written.
            if (Enable && ucDock!=null)
                (ucDock as UCImpPlot).pushPins.SaveSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }

        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            if (Enable && ucDock != null)
                (ucDock as UCImpPlot).pushPins.LoadSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes the base disposal run even if releasing the controller
            // throws.
            if (disposing)
            {
                try
                {
                    ReleaseControl();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
