/*
 * Lists the devices the engine reports and lets the user open, close or calibrate one through
 * OOControl. The constructor keeps the caller's device-record buffer and fills the list at once.
 * FillList refills that buffer through Module1.FDinstEnum on every call, so each button handler
 * calls it again after changing the connection. This keeps the State column and the Close and
 * Calibrate buttons in step with OOControl.IsConnected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def FrmDeviceManager
    /// <summary>
    /// The device manager: the devices the engine enumerates, with the instance that holds each,
    /// and Open, Close and Calibrate of the selected one.
    /// </summary>
    public partial class FrmDeviceManager : Form
    {
        /// <summary>
        /// Caller's buffer: this class reads and refills it but never frees it.
        /// </summary>
        unsafe _DEVINFOS* pdevinfo16;
        private ListView lvw;
        private ColumnHeader colName;
        private ColumnHeader colSN;
        private ColumnHeader colState;
        private Panel pnlBottom;
        private Button btnOpen;
        private Button btnClose;
        private Button btnCalib;
        private Button btnOk;
        private IContainer components = null;

        /// <summary>
        /// pdevinfo16 holds room for 16 device records, which the enumeration fills.
        /// </summary>
        public unsafe FrmDeviceManager(_DEVINFOS* pdevinfo16)
        {
            // Set last in the try, so a throw from InitializeComponent, the icon or FillList
            // leaves it false and the finally disposes the half-built form before the exception
            // leaves.
            bool fSuccess = false;
            try
            {
                this.pdevinfo16 = pdevinfo16;
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                FillList();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        /// <summary>
        /// Lists the enumerated devices: the open one, one another running instance holds
        /// (OOProcess's records), or a free one.
        /// </summary>
        public unsafe void FillList()
        {
            // Taken once before the loop, so every row is checked against the same list of other
            // instances.
            List<ProcInfo> rgpi = OOProcess.Others();
            // The 16 passed here must match the room the caller gave pdevinfo16; the returned
            // count bounds the loop, so zero devices leave the list empty.
            int c = Module1.FDinstEnum(pdevinfo16, 16);
            lvw.Items.Clear();
            for (int i = 0; i < c; i++)
            {
                _DINSTINFO* pdi = &pdevinfo16[i].dinstinfo;
                string szSN = new string(pdi->szSerial);
                string szState = "Free";
                // This instance's own connection is checked first, so a serial it has open shows
                // Open even if another instance's record names it too.
                if (OOControl.IsConnected && OOControl.DeviceSN == szSN)
                    szState = "Open";
                else if (rgpi.Exists(pi => pi.device == szSN))
                    szState = "Used by another instance";
                ListViewItem lvi = new ListViewItem(new string[] { new string(pdi->szDeviceName), szSN, szState });
                lvw.Items.Add(lvi);
            }
            // Selecting the first row keeps Open usable after each refill, since btnOpen_Click
            // returns when nothing is selected.
            if (lvw.Items.Count > 0)
                lvw.Items[0].Selected = true;
            btnClose.Enabled = OOControl.IsConnected;
            btnCalib.Enabled = OOControl.IsConnected;
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (lvw.SelectedItems.Count == 0)
                return;
            // Any current connection is closed before starting again.
            if (OOControl.IsConnected)
                OOControl.DeviceClose();
            OOControl.DeviceStart(true);
            FillList();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            OOControl.DeviceClose();
            FillList();
        }

        private void btnCalib_Click(object sender, EventArgs e)
        {
            // The using disposes the calibration dialog once ShowDialog returns.
            using (FrmCalib frm = new FrmCalib())
                frm.ShowDialog(this);
        }

        private void InitializeComponent()
        {
            this.lvw = new ListView();
            this.colName = new ColumnHeader();
            this.colSN = new ColumnHeader();
            this.colState = new ColumnHeader();
            this.pnlBottom = new Panel();
            this.btnOpen = new Button();
            this.btnClose = new Button();
            this.btnCalib = new Button();
            this.btnOk = new Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvw
            // 
            this.lvw.Columns.AddRange(new ColumnHeader[] { this.colName, this.colSN, this.colState });
            this.lvw.Dock = DockStyle.Fill;
            this.lvw.FullRowSelect = true;
            this.lvw.HideSelection = false;
            this.lvw.MultiSelect = false;
            this.lvw.Name = "lvw";
            this.lvw.View = View.Details;
            this.colName.Text = "Device";
            this.colName.Width = 120;
            this.colSN.Text = "Serial";
            this.colSN.Width = 100;
            this.colState.Text = "State";
            this.colState.Width = 160;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnOpen);
            this.pnlBottom.Controls.Add(this.btnClose);
            this.pnlBottom.Controls.Add(this.btnCalib);
            this.pnlBottom.Controls.Add(this.btnOk);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Height = 36;
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new Point(6, 6);
            this.btnOpen.Size = new Size(75, 23);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new Point(87, 6);
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.Name = "btnClose";
            this.btnClose.Text = "Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnCalib
            // 
            this.btnCalib.Location = new Point(168, 6);
            this.btnCalib.Size = new Size(75, 23);
            this.btnCalib.Name = "btnCalib";
            this.btnCalib.Text = "Calibrate";
            this.btnCalib.Click += new EventHandler(this.btnCalib_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(317, 6);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            // 
            // FrmDeviceManager
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(398, 200);
            this.Controls.Add(this.lvw);
            this.Controls.Add(this.pnlBottom);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmDeviceManager";
            this.Text = "Device Manager";
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // The finally disposes the base form even if disposing components throws.
            if (disposing)
            {
                try
                {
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
    /// end FrmDeviceManager
}
