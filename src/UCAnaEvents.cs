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
    /// view shows, in sample order. The grid and what it follows are UCAnaGrid's.
    /// </summary>
    public partial class UCAnaEvents : UCAnaGrid
    {
        struct DigEvent
        {
            public int Sample;
            public int Channel;
            public string Event;
            public string Value;
        }
        List<DigEvent> rgEvent = new List<DigEvent>();

        public UCAnaEvents(OODigView view)
            : base(view)
        {
            dgv.CellFormatting += new DataGridViewCellFormattingEventHandler(dgv_CellFormatting);
            dgv.Columns.Add("Sample", "Sample");
            dgv.Columns.Add("Time", "Time (s)");
            dgv.Columns.Add("Name", "Name");
            dgv.Columns.Add("Event", "Event");
            dgv.Columns.Add("Value", "Value");
            // In virtual mode the values come from CellValueNeeded; there is nothing to sort.
            for (int c = 0; c < dgv.Columns.Count; c++)
                dgv.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
            DoRows();
        }

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Builds the event list from the samples the view shows. A sample is an event of a
        /// channel when its value differs from the sample before: for a signal its level (Rise,
        /// Fall or Z), for a bus its value, for an interpreter a new decoded word (samples with
        /// no word are left out).
        /// </summary>
        protected override unsafe void DoRows()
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

        protected override void dgv_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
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
    }
}
