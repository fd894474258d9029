using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def Program
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            FrmMain2 f = Start(args);
            Application.Run(f);

            // The main window saved cfgLast as it closed; the stores and the loader are let go.
            Utils.cfgLast.Dispose();
            Utils.cfgDefault.Dispose();
            Utils.cfgTemp.Dispose();
            Utils.frmLoader.Dispose();
        }

        /// <summary>
        /// Everything before the message loop. The order matters: the splash first, then the
        /// settings (Stick's static constructor reads Utils.cfgLast, so they must exist before any
        /// form calls Stick.Add), the screen metrics, the image list and the help, then the device
        /// blocks, and only then the main window.
        /// </summary>
        public static FrmMain2 Start(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Utils.frmLoader = new FrmLoader();

            Utils.cfgLast = AppSettings.OpenLast();
            Utils.cfgDefault = AppSettings.OpenDefault();
            Utils.cfgTemp = AppSettings.OpenTemp();
            Utils.cfgFactory = AppSettings.OpenFactory();

            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                Utils.dpi = (int)g.DpiX;
            Utils.pdpi = Utils.dpi / 96.0;
            // Ruler strips scale with the screen dpi like the other plot borders: 60 px at 96 dpi.
            Utils.WRuler = Utils.dpi * 60 / 96;

            Utils.imgList = new UCImgList();
            Utils.Helper = new HelpText();

            OOControl.Init();

            FrmMain2 f = new FrmMain2();
            f.Startup(args);
            OOControl.frmMain = Stick.frmMain = Utils.MainWindow = f;
            return f;
        }
    }
    /// end Program
}
