/*
 * Binds five Bode plot views (time, FFT, impedance, Nyquist and Nichols) into the window and menu
 * framework that UCMag provides. Each constructor stores the OOBode model and fills inherited
 * fields: a settings key segment, two dock-name strings and two DockStyle values, all read by the
 * base. Show sets the window menu text and builds a fresh plot control into ucDock, while Hide
 * does nothing here. The impedance, Nyquist and Nichols wrappers extend settings save and load
 * with the push pins of their live plot, and every wrapper clears its model reference in Release
 * before base disposal.
 */
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Instrumentation
{
    public class UCBodeMagTime : UCMag
    {
        /// <summary>
        /// Model handed to each plot control that Show creates; Release clears it.
        /// </summary>
        protected OOBode ctrl;

        public UCBodeMagTime(OOBode ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn) : base(dockmanager, mnuWindow, mnu, btn)
        {
            // If a step throws before f becomes true, the base disposal runs directly, bypassing
            // this class's override and its Release.
            bool f = false;
            try
            {
                this.ctrl = ctrl;
                // Key segment for this view; the time and FFT wrappers add no push-pin settings
                // under it.
                szCfgMag = "time";
                szDockStye = "Nyquist";
                szDockStye2 = "FFT";
                dockStyle2 = DockStyle.Top;
                dockStyle = DockStyle.Right;
                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }
        private void Release()
        {
            ctrl = null;
        }
        protected override void Show()
        {
            mnuW.Text = "Time";
            // A new plot control is built each time Show runs, using the model stored at
            // construction.
            ucDock = new UCBodePlotTime(ctrl);
        }
        /// <summary>
        /// Left empty, so hiding the view tears nothing down at this level.
        /// </summary>
        protected override void Hide()
        {
        }
        /// <summary>
        /// Release runs before base disposal, and the finally block keeps base disposal running
        /// even if Release throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try {
                    Release();
                }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }
    public class UCBodeMagFFT : UCMag
    {
        protected OOBode ctrl;

        public UCBodeMagFFT(OOBode ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn) : base(dockmanager, mnuWindow, mnu, btn)
        {
            bool f = false;
            try
            {
                this.ctrl = ctrl;
                szCfgMag = "fft";
                szDockStye = "Nichols";
                szDockStye2 = "Time";
                // Bottom here, while the other four wrappers set dockStyle2 to Top.
                dockStyle2 = DockStyle.Bottom;
                dockStyle = DockStyle.Right;
                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }
        private void Release()
        {
            ctrl = null;
        }
        protected override void Show()
        {
            mnuW.Text = "FFT";
            ucDock = new UCBodePlotFFT(ctrl);
        }
        protected override void Hide()
        {
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try {
                    Release();
                }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }

    public class UCBodeMagRX : UCMag
    {
        protected OOBode ctrl;

        public UCBodeMagRX(OOBode ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn) : base(dockmanager, mnuWindow, mnu, btn)
        {
            bool f = false;
            try
            {
                this.ctrl = ctrl;
                szCfgMag = "rx";
                szDockStye = "Time";
                // Holds two names separated by a space, unlike the single name in szDockStye.
                szDockStye2 = "FFT Nichols";
                dockStyle2 = DockStyle.Top;
                dockStyle = DockStyle.Right;
                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }
        private void Release()
        {
            ctrl = null;
        }
        protected override void Show()
        {
            // The menu reads Impedance while the settings segment is rx.
            mnuW.Text = "Impedance";
            ucDock = new UCBodePlotRX(ctrl);
        }
        protected override void Hide()
        {
        }

        /// <summary>
        /// Base settings are written first; pins follow only when the view is enabled and its plot
        /// exists, under szKey + ".rx.pushpins", so szKey "bode" gives "bode.rx.pushpins".
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
            // Casting through object moves the type check to run time; if ucDock is not a
            // UCBodePlotRX, the cast throws InvalidCastException.
            if (Enable && ucDock != null)
                ((UCBodePlotRX)(object)ucDock).pushPins.SaveSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }

        /// <summary>
        /// Pins are restored only if Show has already built the plot when this runs; otherwise only
        /// the base settings load.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            if (Enable && ucDock != null)
                ((UCBodePlotRX)(object)ucDock).pushPins.LoadSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try {
                    Release();
                }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }

    public class UCBodeMagNyquist : UCMag
    {
        protected OOBode ctrl;

        public UCBodeMagNyquist(OOBode ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn) : base(dockmanager, mnuWindow, mnu, btn)
        {
            bool f = false;
            try
            {
                this.ctrl = ctrl;
                // Forms the pin key "<szKey>.nyquist.pushpins" in the settings overrides below.
                szCfgMag = "nyquist";
                szDockStye = "Time";
                szDockStye2 = "FFT Nichols";
                dockStyle2 = DockStyle.Top;
                dockStyle = DockStyle.Right;
                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }
        private void Release()
        {
            ctrl = null;
        }
        protected override void Show()
        {
            mnuW.Text = "Nyquist";
            ucDock = new UCBodePlotNyquist(ctrl);
        }
        protected override void Hide()
        {
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
            // Same pattern as the impedance wrapper, but the cast targets UCBodePlotNyquist, whose
            // public pushPins field is reached here.
            if (Enable && ucDock != null)
                ((UCBodePlotNyquist)(object)ucDock).pushPins.SaveSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }

        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            // With no plot built yet, the saved pins stay in the settings and are not applied.
            if (Enable && ucDock != null)
                ((UCBodePlotNyquist)(object)ucDock).pushPins.LoadSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try {
                    Release();
                }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }

    public class UCBodeMagNichols : UCMag
    {
        protected OOBode ctrl;

        public UCBodeMagNichols(OOBode ctrl, UCDockManager dockmanager, ToolStripMenuItem mnuWindow, ToolStripMenuItem mnu, ToolStripItem btn) : base(dockmanager, mnuWindow, mnu, btn)
        {
            bool f = false;
            try
            {
                this.ctrl = ctrl;
                // Forms the pin key "<szKey>.nichols.pushpins", for example
                // "bode.nichols.pushpins" when szKey is "bode".
                szCfgMag = "nichols";
                szDockStye = "FFT";
                szDockStye2 = "Time Nyquist";
                dockStyle2 = DockStyle.Top;
                dockStyle = DockStyle.Right;
                f = true;
            }
            finally
            {
                if (!f) base.Dispose(true);
            }
        }
        private void Release()
        {
            ctrl = null;
        }
        protected override void Show()
        {
            mnuW.Text = "Nichols";
            ucDock = new UCBodePlotNichols(ctrl);
        }
        protected override void Hide()
        {
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            base.SaveSettings(cfg, szKey);
            // Pins are written only for an enabled view whose UCBodePlotNichols already exists;
            // the cast throws if ucDock holds another type.
            if (Enable && ucDock != null)
                ((UCBodePlotNichols)(object)ucDock).pushPins.SaveSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }

        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            base.LoadSettings(cfg, szKey);
            // Runs after the base load, so base settings are in place before the pins are read.
            if (Enable && ucDock != null)
                ((UCBodePlotNichols)(object)ucDock).pushPins.LoadSettings(cfg, szKey + "." + szCfgMag + ".pushpins");
        }
        /// <summary>
        /// Release clears the model before base disposal; the finalizer path calls only the base.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try { Release(); }
                finally { base.Dispose(a); }
            }
            else
            {
                base.Dispose(a);
            }
        }
    }
}
