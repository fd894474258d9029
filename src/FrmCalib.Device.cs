using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The calibration window of the open device: its parts (Calibration), their measure points
    /// (References) and the calibration parameters (Parameters), read, written and reset through
    /// the OOCals model of the device.
    /// </summary>
    public partial class FrmCalib
    {
        public FrmCalib()
        {
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                // Mono raises CellValidated before the typed text reaches the cell; the end of
                // the edit comes after it.
                dgvCalib.CellEndEdit += new DataGridViewCellEventHandler(dgvCalib_CellValidating);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        /// <summary>
        /// The wizard (idx -1) takes every part, a double-click the part picked: the measure
        /// points of its entries, each reference beside its expected value, in References.
        /// </summary>
        private void LaunchCalib(int idx)
        {
            if (cals == null)
                return;
            OOCalsRVGOs[] rg = cals.List;
            dgvRef.Rows.Clear();
            for (int i = 0; i < rg.Length; i++)
            {
                if (idx >= 0 && i != idx)
                    continue;
                for (int j = 0; j < rg[i].Count; j++)
                {
                    OOCalsRVGO c = rg[i][j];
                    DataGridViewRow row = dgvRef.Rows[dgvRef.Rows.Add()];
                    row.HeaderCell.Value = c.SName;
                    for (int k = 0; k < c.Count && 2 * k + 1 < dgvRef.Columns.Count; k++)
                    {
                        row.Cells[2 * k].Value = c[k].Reference;
                        row.Cells[2 * k + 1].Value = c[k].Value;
                    }
                }
            }
            tabControl1.SelectedTab = tabRef;
        }

        /// <summary>
        /// Builds the calibration model of the open device and reads its calibration.
        /// </summary>
        private void DevInit()
        {
            if (cals != null)
            {
                cals.Dispose();
                cals = null;
            }
            lstParts.Items.Clear();
            dgvCalib.Rows.Clear();
            dgvRef.Rows.Clear();
            mnuDevice.Text = "not connected";
            if (OOControl.IsNotConnected)
                return;
            mnuDevice.Text = OOControl.DeviceName + " " + OOControl.DeviceSN;
            if (OOControl.IsEE) cals = new OOCalsEE();
            else if (OOControl.IsIM1) cals = new OOCalsIM1();
            else if (OOControl.IsAD2) cals = new OOCalsIM2();
            else if (OOControl.IsAE1) cals = new OOCalsAE1();
            if (cals == null)
                return;
            OOCalsRVGOs[] rg = cals.List;
            for (int i = 0; i < rg.Length; i++)
                lstParts.Items.Add(rg[i].Name);
            cals.EventChange += new SimpleEvent(FillParams);
            if (!cals.CalibInit())
                Utils.ShowWarning(this, "The calibration of the device could not be read.");
        }

        /// <summary>
        /// Cells hold text, so that whatever is typed reaches dgvCalib_CellValidating.
        /// </summary>
        static unsafe string Cell(float* p)
        {
            return (p == null) ? null : (*p).ToString(Utils.NumberFormat);
        }

        /// <summary>
        /// One row per calibrated entry: additive, gain and offset corrections and the
        /// temperature, which the block keeps doubled.
        /// </summary>
        private unsafe void FillParams()
        {
            dgvCalib.Rows.Clear();
            OOCalsRVGO[] rg = cals.CalibList;
            for (int i = 0; i < rg.Length; i++)
            {
                DataGridViewRow row = dgvCalib.Rows[dgvCalib.Rows.Add(Cell(rg[i].padd), Cell(rg[i].pgain), Cell(rg[i].poffset), (rg[i].ptemp == null) ? null : (*rg[i].ptemp / 2.0).ToString(Utils.NumberFormat))];
                row.HeaderCell.Value = rg[i].SName;
                row.Tag = rg[i];
                row.Cells[0].ReadOnly = rg[i].padd == null;
                row.Cells[1].ReadOnly = rg[i].pgain == null;
                row.Cells[2].ReadOnly = rg[i].poffset == null;
                row.Cells[3].ReadOnly = rg[i].ptemp == null;
            }
        }

        private unsafe void btnApply_Click(object sender, EventArgs e)
        {
            if (cals == null)
                return;
            cals.Compute();
            if (!cals.CalibWrite(false, 1))
            {
                Utils.ShowWarning(this, "The calibration could not be written to the device.");
                return;
            }
            // What is applied is what closing the window leaves in the device.
            Module1.memcpy(cals.vcalOrg, cals.vcal, (uint)cals.cbcal);
            cals.fChange = false;
        }

        /// <summary>
        /// A backup holds the model's calibration name, the block size and the block.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (cals != null && DialogResult.OK == dlgSave.ShowDialog(this))
                SaveBackup(dlgSave.FileName);
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (cals != null && DialogResult.OK == dlgOpen.ShowDialog(this))
                OpenBackup(dlgOpen.FileName);
        }

        public unsafe void SaveBackup(string szFile)
        {
            byte[] rgb = new byte[cals.cbcal];
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)cals.vcal, rgb, 0, rgb.Length);
            using (BinaryWriter bw = new BinaryWriter(File.Create(szFile)))
            {
                bw.Write(cals.CalibName);
                bw.Write(rgb.Length);
                bw.Write(rgb);
            }
        }

        /// <summary>
        /// Loads a backup into the parameters; Apply writes them to the device.
        /// </summary>
        public unsafe void OpenBackup(string szFile)
        {
            byte[] rgb = null;
            try
            {
                using (BinaryReader br = new BinaryReader(File.OpenRead(szFile)))
                {
                    if (br.ReadString() == cals.CalibName && br.ReadInt32() == cals.cbcal)
                        rgb = br.ReadBytes(cals.cbcal);
                }
            }
            catch (IOException)
            {
            }
            if (rgb == null || rgb.Length != cals.cbcal)
            {
                Utils.ShowWarning(this, szFile + " is no calibration backup of this device.");
                return;
            }
            System.Runtime.InteropServices.Marshal.Copy(rgb, 0, (IntPtr)cals.vcal, rgb.Length);
            cals.Change();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            if (cals != null) cals.CalibDiscard();
        }

        private void btnResetAll_Click(object sender, EventArgs e)
        {
            if (cals != null) cals.CalibReset();
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
            if (cals != null && !cals.CalibRead(2))
                Utils.ShowWarning(this, "The factory calibration could not be read.");
        }

        /// <summary>
        /// Writes a value typed in a parameter cell to the block; a text that is no number is
        /// refused and the cell shows the value again.
        /// </summary>
        private unsafe void dgvCalib_CellValidating(object sender, DataGridViewCellEventArgs e)
        {
            OOCalsRVGO c = dgvCalib.Rows[e.RowIndex].Tag as OOCalsRVGO;
            DataGridViewCell cell = dgvCalib.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (c == null || cell.ReadOnly)
                return;
            float* p = (e.ColumnIndex == 0) ? c.padd : (e.ColumnIndex == 1) ? c.pgain : c.poffset;
            double v;
            if (!double.TryParse(cell.Value as string, NumberStyles.Float, Utils.NumberFormat, out v))
            {
                cell.Value = (e.ColumnIndex == 3) ? (*c.ptemp / 2.0).ToString(Utils.NumberFormat) : Cell(p);
                Utils.ShowWarning(this, "The value must be a number.");
                return;
            }
            if (e.ColumnIndex == 3)
            {
                if (*c.ptemp != (sbyte)Math.Round(v * 2)) cals.fChange = true;
                *c.ptemp = (sbyte)Math.Round(v * 2);
            }
            else
            {
                if (*p != (float)v) cals.fChange = true;
                *p = (float)v;
            }
        }

        /// <summary>
        /// Changes not applied are applied or dropped as the user says; the device is left with
        /// the calibration last applied.
        /// </summary>
        private void FrmCalib_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cals == null)
                return;
            if (cals.fChange)
            {
                DialogResult dr = MessageBox.Show(this, "Apply the calibration changes?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (dr == DialogResult.Yes)
                    btnApply_Click(null, null);
            }
            cals.CalibWrite(true, 0);
            cals.Dispose();
            cals = null;
        }
    }
}
