using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The events of the digital channels of a view, one row per event: the edges of a signal,
    /// the value changes of a bus and the words an interpreter decodes, within the samples the
    /// view shows, in sample order. Changes are collected by a short timer so a burst of events
    /// builds the list once.
    /// </summary>
    public partial class UCAnaEvents : UserControl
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

        struct DigEvent
        {
            public int Sample;
            public int Channel;
            public string Event;
            public string Value;
        }
        List<DigEvent> rgEvent = new List<DigEvent>();

        #region Constructor

        public UCAnaEvents(OODigView view)
        {
            bool fConstructed = false;
            try
            {
                this.view = view;
                this.channels = view.channels;
                this.anaChannels = this.channels as OOAnaChannels;

                InitializeComponent();

                dgv.Columns.Add("Sample", "Sample");
                dgv.Columns.Add("Time", "Time (s)");
                dgv.Columns.Add("Name", "Name");
                dgv.Columns.Add("Event", "Event");
                dgv.Columns.Add("Value", "Value");
                // In virtual mode the values come from CellValueNeeded; there is nothing to sort.
                for (int c = 0; c < dgv.Columns.Count; c++)
                    dgv.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;

                // new data, a changed configuration and a zoom all change the events shown
                pEventView = new SimpleEvent(OnView);
                channels.EventView += pEventView;
                channels.EventConfig += pEventView;
                view.EventZoom += pEventView;
                // the time base and position move the samples a view shows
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
            this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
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
            this.dgv.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgv_CellFormatting);
            // 
            // tmrView
            // 
            this.tmrView.Interval = 50;
            this.tmrView.Tick += new System.EventHandler(this.tmrView_Tick);
            // 
            // UCAnaEvents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Name = "UCAnaEvents";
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
        /// Builds the event list from the samples the view shows. A sample is an event of a
        /// channel when its value differs from the sample before: for a signal its level (Rise,
        /// Fall or Z), for a bus its value, for an interpreter a new decoded word (samples with
        /// no word are left out).
        /// </summary>
        unsafe void DoRows()
        {
            double hz, zoom, vf, vr;
            int sc, sf, sr;

            rgEvent.Clear();
            if (view != null && channels != null && view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr) && sr > 0)
            {
                for (int c = 0; c < channels.Count; c++)
                {
                    OODigChannel chn = channels.rgChannels[c];
                    if (chn.Hide)
                        continue;
                    // The sample before the first one shown tells whether that one is an event.
                    int i = Math.Max(0, sf - 1);
                    uint dPrev = 0, mPrev = 0;
                    bool fPrev = false;
                    for (; i < sf + sr; i++)
                    {
                        uint d, m;
                        if (!chn.DataMask(i, &d, &m))
                        {
                            fPrev = false;
                            continue;
                        }
                        if (fPrev && i >= sf && (d != dPrev || m != mPrev))
                        {
                            DigEvent ev = new DigEvent();
                            ev.Sample = i;
                            ev.Channel = c;
                            if (!chn.IsGroup)
                            {
                                ev.Event = m != 0 ? "Z" : (d != 0 ? "Rise" : "Fall");
                                ev.Value = m != 0 ? "Z" : (d != 0 ? "1" : "0");
                            }
                            else if (chn.IntType == TIntType.Bus || m != 0)
                            {
                                ev.Event = chn.IntTypeText();
                                ev.Value = chn.Data2Text(d, m);
                            }
                            else
                                ev.Event = null;
                            if (ev.Event != null)
                                rgEvent.Add(ev);
                        }
                        dPrev = d;
                        mPrev = m;
                        fPrev = true;
                    }
                }
                // in sample order, channels in their list order within a sample
                rgEvent.Sort(delegate (DigEvent a, DigEvent b)
                {
                    if (a.Sample != b.Sample)
                        return a.Sample.CompareTo(b.Sample);
                    return a.Channel.CompareTo(b.Channel);
                });
            }

            if (dgv.RowCount != rgEvent.Count)
                dgv.RowCount = rgEvent.Count;
            dgv.Invalidate();
        }

        private void dgv_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= rgEvent.Count || view == null || channels == null)
                return;
            DigEvent ev = rgEvent[e.RowIndex];
            switch (e.ColumnIndex)
            {
                case 0:
                    e.Value = ev.Sample;
                    break;
                case 1:
                    e.Value = view.TimeOfSample(ev.Sample).ToString("G9", CultureInfo.CurrentCulture);
                    break;
                case 2:
                    e.Value = ev.Channel < channels.Count ? channels.rgChannels[ev.Channel].Name : "";
                    break;
                case 3:
                    e.Value = ev.Event;
                    break;
                case 4:
                    e.Value = ev.Value;
                    break;
            }
        }

        /// <summary>
        /// The name takes its channel's text colour when the channel has one.
        /// </summary>
        private void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex != 2 || e.RowIndex < 0 || e.RowIndex >= rgEvent.Count || channels == null)
                return;
            int c = rgEvent[e.RowIndex].Channel;
            if (c >= channels.Count)
                return;
            Color cf = channels.rgChannels[c].ForeColor;
            if (cf != Color.Empty && cf.A != 0)
                e.CellStyle.ForeColor = cf;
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
            rgEvent.Clear();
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
