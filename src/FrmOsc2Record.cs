/*
 * Writes every new acquisition to a text file while recording is on. Recording is true exactly
 * while sw is open. DoStart opens the file, saves the file name and count to Utils.cfgLast,
 * attaches OnData to ChannelTime.EventData and runs the model. OnData appends one block of rows
 * per acquisition and, once the count is reached, stops the model and calls DoStop. DoStop
 * detaches OnData and closes the file. The Record button toggles between the two, and closing the
 * window only hides it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Records acquisitions to a text file: while recording, every new acquisition of the scope
    /// is appended as a block of rows (acquisition number, time, one column per enabled channel).
    /// Recording ends after the set number of acquisitions, or on Stop when the count is 0.
    /// </summary>
    public partial class FrmOsc2Record : Form
    {
        private OOScopeControl pModel;
        private StreamWriter sw;
        private int cAcq;
        private SimpleEvent pEventData;

        private Label lblFile;
        private TextBox txtFile;
        private Button btnBrowse;
        private Label lblCount;
        private NumericUpDown numCount;
        private Label lblSts;
        private Button btnRecord;
        private Button btnClose;
        private SaveFileDialog dlgSave;
        private IContainer components = null;

        public FrmOsc2Record(OOScopeControl pModel, Form frmOwner)
        {
            bool fSuccess = false;
            try
            {
                this.pModel = pModel;
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                Text = (frmOwner != null ? frmOwner.Text + " - " : "") + "Record";
                txtFile.Text = Utils.cfgLast.Get("osc.record.file", Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "scope_record.csv"));
                // The stored count is clamped to 0–1000000, matching numCount.Maximum, because
                // setting Value outside the range would throw.
                numCount.Value = Math.Max(0, Math.Min(1000000, Utils.cfgLast.Get("osc.record.count", 10)));
                // A single delegate instance is kept, so the same object is attached in DoStart
                // and removed in DoStop.
                pEventData = new SimpleEvent(OnData);
                DoStatus();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        private void InitializeComponent()
        {
            this.lblFile = new Label();
            this.txtFile = new TextBox();
            this.btnBrowse = new Button();
            this.lblCount = new Label();
            this.numCount = new NumericUpDown();
            this.lblSts = new Label();
            this.btnRecord = new Button();
            this.btnClose = new Button();
            this.dlgSave = new SaveFileDialog();
            ((ISupportInitialize)(this.numCount)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new Point(9, 15);
            this.lblFile.Text = "File:";
            // 
            // txtFile
            // 
            this.txtFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFile.Location = new Point(90, 12);
            this.txtFile.Size = new Size(220, 20);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnBrowse.Location = new Point(316, 10);
            this.btnBrowse.Size = new Size(60, 23);
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // lblCount
            // 
            this.lblCount.AutoSize = true;
            this.lblCount.Location = new Point(9, 44);
            this.lblCount.Text = "Acquisitions:";
            // 
            // numCount
            // 
            this.numCount.Location = new Point(90, 41);
            this.numCount.Maximum = 1000000;
            this.numCount.Size = new Size(90, 20);
            this.numCount.LostFocus += new EventHandler(Utils.NumTyped);
            // 
            // lblSts
            // 
            this.lblSts.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblSts.Location = new Point(186, 44);
            this.lblSts.Size = new Size(190, 16);
            this.lblSts.Text = "0 = until stopped";
            // 
            // btnRecord
            // 
            this.btnRecord.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRecord.Location = new Point(220, 76);
            this.btnRecord.Size = new Size(75, 23);
            this.btnRecord.Text = "Record";
            this.btnRecord.UseVisualStyleBackColor = true;
            this.btnRecord.Click += new EventHandler(this.btnRecord_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(301, 76);
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // dlgSave
            // 
            this.dlgSave.Filter = OOOsc2Save.szDataFilter;
            this.dlgSave.DefaultExt = "csv";
            // 
            // FrmOsc2Record
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(388, 111);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblCount);
            this.Controls.Add(this.numCount);
            this.Controls.Add(this.lblSts);
            this.Controls.Add(this.btnRecord);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmOsc2Record";
            this.FormClosing += new FormClosingEventHandler(this.FrmOsc2Record_FormClosing);
            ((ISupportInitialize)(this.numCount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public bool Recording
        {
            get { return sw != null; }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The Path methods throw ArgumentException on a malformed path; the dialog then simply
            // opens with its previous values.
            try { dlgSave.FileName = Path.GetFileName(txtFile.Text); dlgSave.InitialDirectory = Path.GetDirectoryName(txtFile.Text); }
            catch (ArgumentException) { }
            if (dlgSave.ShowDialog(this) == DialogResult.OK)
                txtFile.Text = dlgSave.FileName;
        }

        private void btnRecord_Click(object sender, EventArgs e)
        {
            if (Recording)
                DoStop();
            else
                DoStart();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void DoStart()
        {
            try
            {
                // Passing false to the writer overwrites an existing file instead of appending to
                // it.
                sw = new StreamWriter(txtFile.Text, false);
            }
            catch (Exception ex)
            {
                sw = null;
                Utils.ShowWarning(this, "Failed to create " + txtFile.Text + Environment.NewLine + ex.Message);
                return;
            }
            Utils.cfgLast.Set("osc.record.file", txtFile.Text);
            Utils.cfgLast.Set("osc.record.count", (int)numCount.Value);
            cAcq = 0;
            // The inputs are locked while recording, so the file and count cannot change partway
            // through.
            txtFile.Enabled = btnBrowse.Enabled = numCount.Enabled = false;
            pModel.pChannels.ChannelTime.EventData += pEventData;
            DoStatus();
            // The capture runs repeatedly from the live buffer while recording.
            pModel.pDatCfgPages.Index = 0;
            pModel.Run();
        }

        private void DoStop()
        {
            // The handler is removed before the writer is closed, so OnData cannot write to a
            // disposed stream.
            pModel.pChannels.ChannelTime.EventData -= pEventData;
            if (sw != null)
            {
                sw.Dispose();
                sw = null;
            }
            txtFile.Enabled = btnBrowse.Enabled = numCount.Enabled = true;
            DoStatus();
        }

        /// <summary>
        /// A new acquisition arrived: its samples are appended, headed by the column names on the
        /// first one.
        /// </summary>
        private void OnData()
        {
            if (sw == null || !pModel.pChannels.ChannelTime.IsData)
                return;
            // The full acquisition is taken rather than the visible range, and the invariant
            // culture keeps the decimal point as '.'.
            OOHeaderData hd = OOPlot.ViewData(pModel.rgView[0].ViewFull, CultureInfo.InvariantCulture);
            if (hd == null)
                return;
            cAcq++;
            // For example, a name ending in ".txt" gives tab-separated columns, while
            // "scope_record.csv" or any other name gives commas.
            string sep = txtFile.Text.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? "\t" : ",";
            // The header comments and column names are written only before the first block, as
            // "#key" lines followed by one title row.
            if (cAcq == 1)
            {
                foreach (var kv in hd.Comments)
                    sw.WriteLine("#" + kv.Key + sep + kv.Value);
                sw.Write("Acquisition");
                for (int c = 0; c < hd.Columns; c++)
                    sw.Write(sep + hd.Header[c, 0]);
                sw.WriteLine();
            }
            for (int r = 0; r < hd.Datas; r++)
            {
                // Each row starts with the acquisition number, so the blocks can be told apart in
                // the file.
                sw.Write(cAcq.ToString(CultureInfo.InvariantCulture));
                for (int c = 0; c < hd.Columns; c++)
                    sw.Write(sep + hd.Data[c, r].ToString("G10", CultureInfo.InvariantCulture));
                sw.WriteLine();
            }
            hd.Dispose();
            DoStatus();
            // A count of 0 never ends the recording here. With a count of 10, the tenth block
            // stops the model and closes the file.
            if (numCount.Value > 0 && cAcq >= numCount.Value)
            {
                pModel.Stop();
                DoStop();
            }
        }

        private void DoStatus()
        {
            // The button text follows Recording, and the label shows progress, the final total, or
            // the hint for 0.
            btnRecord.Text = Recording ? "Stop" : "Record";
            if (Recording)
                lblSts.Text = "Recorded: " + cAcq + (numCount.Value > 0 ? " of " + numCount.Value : "");
            else if (cAcq > 0)
                lblSts.Text = "Done: " + cAcq + " acquisitions";
            else
                lblSts.Text = "0 = until stopped";
        }

        private void FrmOsc2Record_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closed by the user, the window only hides so a running record goes on.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // A recording still running is stopped, which detaches OnData from the model
                    // and closes the file before the form goes away.
                    if (Recording) DoStop();
                    if (components != null) components.Dispose();
                    if (dlgSave != null) dlgSave.Dispose();
                    pModel = null;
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
}
