/*
 * Shows the open device's configuration in a property grid and applies it to the device on
 * request. DevInit picks an adapter over OOControl.cfginst that matches the device check that
 * passes. Apply calls OOControl.DeviceConfig. The grid owns the adapter: it is disposed when
 * DevInit replaces it and when the form is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def FrmSelectTriggers
    /// <summary>
    /// Device settings: the open device's configuration (trigger pins, watchdog, clock pin,
    /// outputs) in a property grid over OOControl.cfginst; Apply sends it to the device.
    /// </summary>
    public partial class FrmSelectTriggers : Form
    {
        private PropertyGrid pgd;
        private Panel pnlBottom;
        private Button btnApply;
        private Button btnOk;
        private IContainer components = null;

        public FrmSelectTriggers()
        {
            // A failure in construction disposes the partly built form before the exception
            // reaches the caller.
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        /// <summary>
        /// The configuration adapter of the open device's model, or none.
        /// </summary>
        public unsafe void DevInit()
        {
            // The old adapter is removed from the grid before it is disposed, so the grid never
            // shows a disposed object.
            IDisposable cfg = pgd.SelectedObject as IDisposable;
            pgd.SelectedObject = null;
            if (cfg != null) cfg.Dispose();
            // The first device check that passes chooses the adapter; when none passes, the grid
            // stays empty and Apply is disabled.
            if (OOControl.IsEE) pgd.SelectedObject = new OODvcConfigEEEx(OOControl.cfginst);
            else if (OOControl.IsIM1) pgd.SelectedObject = new OODvcConfigIM1Ex(OOControl.cfginst);
            else if (OOControl.IsAE1) pgd.SelectedObject = new OODvcConfigAE1Ex(OOControl.cfginst);
            btnApply.Enabled = pgd.SelectedObject != null;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // DeviceConfig returning false is reported, and the dialog stays open.
            if (!OOControl.DeviceConfig())
                Utils.ShowWarning(this, "The device settings could not be applied.");
        }

        /// <summary>
        /// btnOk is also the CancelButton, so pressing Escape closes the form the same way as
        /// Close, with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgd = new PropertyGrid();
            this.pnlBottom = new Panel();
            this.btnApply = new Button();
            this.btnOk = new Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgd
            // 
            this.pgd.Dock = DockStyle.Fill;
            this.pgd.Name = "pgd";
            this.pgd.ToolbarVisible = false;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnApply);
            this.pnlBottom.Controls.Add(this.btnOk);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Height = 36;
            // 
            // btnApply
            // 
            this.btnApply.Location = new Point(216, 6);
            this.btnApply.Size = new Size(75, 23);
            this.btnApply.Name = "btnApply";
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(297, 6);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "Close";
            // 
            // FrmSelectTriggers
            // 
            this.CancelButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 300);
            this.Controls.Add(this.pgd);
            this.Controls.Add(this.pnlBottom);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmSelectTriggers";
            this.Text = "Device Settings";
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Disposes whatever adapter DevInit last placed in the grid.
                    IDisposable cfg = pgd.SelectedObject as IDisposable;
                    if (cfg != null) cfg.Dispose();
                    if (components != null) components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
    /// end FrmSelectTriggers
}
