/*
 * Shows a dock with a trace picker, an Add/Remove toolbar and a two-column grid of measurement
 * names and values. OnUpdate reads each row's value from the chosen trace's MeasureText. It runs
 * when the trace changes, when the list changes, and on the spectrum's status and config events.
 * Selecting a row asks the trace for the same measurement again, then copies the trace's highlight
 * arrays into the spectrum and raises its highlight event. The list of names and the trace index
 * are saved as settings and restored by LoadSettings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The measurements dock: one row per measurement of the chosen trace, read through the
    /// trace's MeasureText (harmonics, THD, SNR, SINAD, ...); the selected row is highlighted on
    /// the plot.
    /// </summary>
    public partial class UCSpectrumMeasurements : UserControl
    {
        /// <summary>
        /// rgszAll sets the order of the Add menu; rgszDef is the starting list and the default
        /// when no list is stored.
        /// </summary>
        public static readonly string[] rgszAll = { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th", "9th", "10th",
            "THD", "SNR", "SINAD", "SFDR", "ENOB", "NF", "NH", "AVG", "Min", "WoSpur", "DC",
            "FS", "DNR", "SNRFS", "SFDRFS", "RBW", "ENBW", "Resolution", "Bins", "Samples", "Bits" };
        public static readonly string[] rgszDef = { "1st", "2nd", "3rd", "THD", "SNR", "SINAD", "SFDR", "ENOB", "NF" };

        OOSpectrum Ctrl;
        Control pnlPlot;
        public ToolStripComboBox cboTrace;
        public DataGridView2 dgv;
        ToolStrip ts;
        ToolStripDropDownButton btnAdd;
        ToolStripButton btnRemove;
        SimpleEvent pEventUpdate;

        public UCSpectrumMeasurements(OOSpectrum Ctrl, Control pnlPlot)
        {
            // If any step throws, the partly built control is disposed before the exception leaves
            // the constructor.
            bool fSuccess = false;
            try
            {
                this.Ctrl = Ctrl;
                this.pnlPlot = pnlPlot;
                Dock = DockStyle.Fill;

                ts = new ToolStrip();
                ts.GripStyle = ToolStripGripStyle.Hidden;
                ts.Items.Add(new ToolStripLabel("Trace:"));
                cboTrace = new ToolStripComboBox();
                cboTrace.DropDownStyle = ComboBoxStyle.DropDownList;
                for (int i = 0; i < Ctrl.Channel.Length; i++) cboTrace.Items.Add(Ctrl.Channel[i].Name);
                // Index 0 is selected before the change handler is attached, so no update runs
                // before the grid exists.
                cboTrace.SelectedIndex = 0;
                cboTrace.SelectedIndexChanged += delegate { OnUpdate(); };
                ts.Items.Add(cboTrace);
                btnAdd = new ToolStripDropDownButton("Add");
                btnAdd.Image = Utils.imgList["plus"];
                foreach (string sz in rgszAll)
                    btnAdd.DropDownItems.Add(sz, null, OnAddClick);
                ts.Items.Add(btnAdd);
                btnRemove = new ToolStripButton("Remove", Utils.imgList["delete"], OnRemoveClick);
                ts.Items.Add(btnRemove);

                dgv = new DataGridView2();
                dgv.Dock = DockStyle.Fill;
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToResizeRows = false;
                dgv.ReadOnly = true;
                dgv.RowHeadersVisible = false;
                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dgv.MultiSelect = false;
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                dgv.Columns.Add("name", "Name");
                dgv.Columns.Add("value", "Value");
                dgv.Columns[0].FillWeight = 30;
                dgv.Columns[1].FillWeight = 70;
                dgv.SelectionChanged += delegate { DoHighLight(); };
                Controls.Add(dgv);
                Controls.Add(ts);

                // The rows are filled before the model events are hooked, so the first event
                // already finds a list to update.
                SetList(rgszDef);

                // The delegate is kept in a field so that the same instance can be removed in
                // Dispose.
                pEventUpdate = OnUpdate;
                Ctrl.EventStatus += pEventUpdate;
                Ctrl.EventConfig += pEventUpdate;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        public OOSpectrumChannel Channel
        {
            get
            {
                int i = cboTrace.SelectedIndex;
                // An index out of range (-1 when nothing is selected) falls back to the first
                // trace.
                return (i >= 0 && i < Ctrl.Channel.Length) ? Ctrl.Channel[i] : Ctrl.Channel[0];
            }
        }

        void SetList(string[] rgsz)
        {
            dgv.Rows.Clear();
            foreach (string sz in rgsz)
                if (sz.Length != 0) dgv.Rows.Add(sz, "");
            OnUpdate();
        }

        void OnAddClick(object o, EventArgs e)
        {
            // The menu item's text is the measurement name; the same name can be added more than
            // once.
            dgv.Rows.Add(((ToolStripItem)o).Text, "");
            OnUpdate();
        }

        void OnRemoveClick(object o, EventArgs e)
        {
            if (dgv.CurrentRow != null) dgv.Rows.Remove(dgv.CurrentRow);
        }

        /// <summary>Each row reads its measurement of the chosen trace.</summary>
        public void OnUpdate()
        {
            if (Ctrl == null) return;
            OOSpectrumChannel ch = Channel;
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                string sz = (string)dgv.Rows[i].Cells[0].Value;
                // A trace without DMag shows empty values.
                string szv = ch.DMag == null ? "" : ch.MeasureText(sz);
                // Only changed cells are written, so a refresh does not redraw unchanged values.
                if (!Equals(dgv.Rows[i].Cells[1].Value, szv)) dgv.Rows[i].Cells[1].Value = szv;
            }
        }

        /// <summary>The selected measurement's marks go to the plot's highlight.</summary>
        void DoHighLight()
        {
            if (Ctrl == null || dgv.CurrentRow == null) return;
            OOSpectrumChannel ch = Channel;
            if (ch.DMag == null) return;
            // The returned text is not used here; the call is made before the trace's HL arrays
            // are copied.
            ch.MeasureText((string)dgv.CurrentRow.Cells[0].Value);
            // Each copy stops at the shorter array, so extra entries in the spectrum's arrays keep
            // their earlier content.
            Array.Copy(ch.HLP, Ctrl.HLP, Math.Min(ch.HLP.Length, Ctrl.HLP.Length));
            Array.Copy(ch.HLS, Ctrl.HLS, Math.Min(ch.HLS.Length, Ctrl.HLS.Length));
            Array.Copy(ch.HLPoint, Ctrl.HLPoint, Math.Min(ch.HLPoint.Length, Ctrl.HLPoint.Length));
            Array.Copy(ch.HLText, Ctrl.HLText, Math.Min(ch.HLText.Length, Ctrl.HLText.Length));
            Ctrl.DoEventHighLight();
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            string sz = "";
            for (int i = 0; i < dgv.Rows.Count; i++)
                sz += (i == 0 ? "" : ",") + dgv.Rows[i].Cells[0].Value;
            cfg.Set(szKey + ".list", sz);
            cfg.Set(szKey + ".trace", cboTrace.SelectedIndex);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            int i = cfg.Get(szKey + ".trace", 0);
            // A stored index that is out of range leaves the current trace selected.
            if (i >= 0 && i < cboTrace.Items.Count) cboTrace.SelectedIndex = i;
            SetList(cfg.Get(szKey + ".list", string.Join(",", rgszDef)).Split(','));
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are unhooked before Ctrl is cleared; after that, OnUpdate and
            // DoHighLight return early.
            if (disposing && Ctrl != null)
            {
                Ctrl.EventStatus -= pEventUpdate;
                Ctrl.EventConfig -= pEventUpdate;
                Ctrl = null;
            }
            base.Dispose(disposing);
        }
    }
}
