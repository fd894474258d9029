using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The samples of a view, one row per sample the view shows: its number, its time and the
    /// value of each shown channel (a signal's level, a bus's or an interpreter's word). Changes
    /// are collected by a short timer so a burst of events builds the list once.
    /// </summary>
    public partial class UCAnaData : UserControl
    {
        public DataGridView dgv;
        private System.Windows.Forms.Timer tmrView;
        private System.ComponentModel.IContainer components;
        OODigView view;
        OODigChannels channels;
        OOAnaChannels anaChannels;
        OOValue timeBase, timePosition;
        SimpleEvent pEventView, pEventColor;
        SimpleEventInt2 pEventAdd, pEventRem;
        int sFirst;
        int[] rgChannel = new int[0];

        #region Constructor

        public UCAnaData(OODigView view)
        {
            bool fConstructed = false;
            try
            {
                this.view = view;
                this.channels = view.channels;
                this.anaChannels = this.channels as OOAnaChannels;

                InitializeComponent();

                pEventView = new SimpleEvent(OnView);
                channels.EventView += pEventView;
                channels.EventConfig += pEventView;
                view.EventZoom += pEventView;
                timeBase = channels.TimeBase;
                timePosition = channels.TimePosition;
                if (timeBase != null)
                    timeBase.Event += pEventView;
                if (timePosition != null)
                    timePosition.Event += pEventView;
                if (anaChannels != null)
                    anaChannels.EventData += pEventView;
                pEventAdd = new SimpleEventInt2(OnChannelAddRem);
                channels.EventAdd += pEventAdd;
                pEventRem = new SimpleEventInt2(OnChannelAddRem);
                channels.EventRem += pEventRem;

                pEventColor = new SimpleEvent(DoEventColor);
                channels.EventColor += pEventColor;
                if (channels.DrawStyle != null)
                    channels.DrawStyle.EventStyle += pEventColor;

                Dock = DockStyle.Fill;

                DoEventColor();
                DoRows();
                fConstructed = true;
            }
            finally
            {
                if (!fConstructed)
                    base.Dispose(true);
            }
        }

        #endregion
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.tmrView = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Name = "dgv";
            this.dgv.ReadOnly = true;
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowTemplate.ReadOnly = true;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(232, 254);
            this.dgv.TabIndex = 0;
            this.dgv.VirtualMode = true;
            this.dgv.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dgv_CellValueNeeded);
            // 
            // tmrView
            // 
            this.tmrView.Interval = 50;
            this.tmrView.Tick += new System.EventHandler(this.tmrView_Tick);
            // 
            // UCAnaData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Name = "UCAnaData";
            this.Size = new System.Drawing.Size(232, 254);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /* ---------------------------------------------------------------- */

        void OnView()
        {
            if (tmrView == null)
                return;
            tmrView.Stop();
            tmrView.Start();
        }

        void OnChannelAddRem(int ch, int pin)
        {
            OnView();
        }

        private void tmrView_Tick(object sender, EventArgs e)
        {
            tmrView.Stop();
            DoRows();
        }

        /// <summary>
        /// One column per shown channel after Sample and Time; one row per sample of the view.
        /// </summary>
        unsafe void DoRows()
        {
            double hz, zoom, vf, vr;
            int sc, sf, sr;
            int c = 0;

            for (int i = 0; channels != null && i < channels.Count; i++)
                if (!channels.rgChannels[i].Hide)
                    c++;
            rgChannel = new int[c];
            c = 0;
            for (int i = 0; channels != null && i < channels.Count; i++)
                if (!channels.rgChannels[i].Hide)
                    rgChannel[c++] = i;

            dgv.RowCount = 0;
            dgv.Columns.Clear();
            dgv.Columns.Add("Sample", "Sample");
            dgv.Columns.Add("Time", "Time (s)");
            for (int i = 0; i < rgChannel.Length; i++)
                dgv.Columns.Add("c" + i, channels.rgChannels[rgChannel[i]].Name);
            for (int i = 0; i < dgv.Columns.Count; i++)
                dgv.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;

            sFirst = 0;
            if (view != null && view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr) && sr > 0)
            {
                sFirst = sf;
                dgv.RowCount = sr;
            }
            dgv.Invalidate();
        }

        private unsafe void dgv_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || view == null || channels == null)
                return;
            int i = sFirst + e.RowIndex;
            if (e.ColumnIndex == 0)
                e.Value = i;
            else if (e.ColumnIndex == 1)
                e.Value = view.TimeOfSample(i).ToString("G9", CultureInfo.CurrentCulture);
            else if (e.ColumnIndex - 2 < rgChannel.Length && rgChannel[e.ColumnIndex - 2] < channels.Count)
            {
                OODigChannel chn = channels.rgChannels[rgChannel[e.ColumnIndex - 2]];
                uint d, m;
                if (!chn.DataMask(i, &d, &m))
                    e.Value = "";
                else if (!chn.IsGroup)
                    e.Value = m != 0 ? "Z" : (d != 0 ? "1" : "0");
                else
                    e.Value = chn.Data2Text(d, m);
            }
        }

        void DoEventColor()
        {
            if (channels == null)
                return;
            if (channels.DrawBack != null)
            {
                dgv.BackgroundColor = channels.DrawBack.color;
                dgv.DefaultCellStyle.BackColor = channels.DrawBack.color;
            }
            if (channels.DrawFore != null)
                dgv.DefaultCellStyle.ForeColor = channels.DrawFore.color;
            if (channels.DrawGrid != null)
                dgv.GridColor = channels.DrawGrid.color;
            dgv.DefaultCellStyle.SelectionBackColor = channels.SelectionBackColor;
            dgv.DefaultCellStyle.SelectionForeColor = channels.SelectionForeColor;
            if (channels.DrawStyle != null)
                dgv.Font = channels.DrawStyle.Font;
            dgv.Invalidate();
        }

        #region Destructor

        void ReleaseResources()
        {
            if (tmrView != null)
            {
                tmrView.Stop();
                tmrView = null;
            }
            if (channels != null)
            {
                channels.EventView -= pEventView;
                channels.EventConfig -= pEventView;
                channels.EventAdd -= pEventAdd;
                channels.EventRem -= pEventRem;
                channels.EventColor -= pEventColor;
                if (channels.DrawStyle != null)
                    channels.DrawStyle.EventStyle -= pEventColor;
            }
            if (anaChannels != null)
                anaChannels.EventData -= pEventView;
            if (timeBase != null)
                timeBase.Event -= pEventView;
            if (timePosition != null)
                timePosition.Event -= pEventView;
            if (view != null)
                view.EventZoom -= pEventView;
            if (components != null)
                components.Dispose();
            view = null;
            channels = null;
            anaChannels = null;
            timeBase = null;
            timePosition = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
