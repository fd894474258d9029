using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The voltmeters of the device's power table in the grid, one row each (name, value, min,
    /// max, history, colour), read at each acquisition tick.
    /// </summary>
    public unsafe partial class OOMtrCtrl
    {
        public List<MtrChannel> rgChannel = new List<MtrChannel>();

        private Timer tmrAcq;
        private _STSPWR* pstspwr;

        /// <summary>
        /// The channel list follows the device: each node of a power channel labelled VMTR or AMTR
        /// is a meter.
        /// </summary>
        public void OnDevice()
        {
            if (tmrAcq == null)
            {
                tmrAcq = new Timer();
                tmrAcq.Interval = iAcqInterval;
                tmrAcq.Tick += new EventHandler(OnTimerAcq);
                pstspwr = (_STSPWR*)Module1.@new(sizeof(_STSPWR));
                Module1.memset(pstspwr, 0, sizeof(_STSPWR));
                pstspwr->cb = sizeof(_STSPWR);
                pstspwr->ver = 2;
            }
            rgChannel.Clear();
            dgv.Rows.Clear();
            if (!OOControl.IsNotConnected)
            {
                _INSTINFO* pi = OOControl.instinfo;
                for (int ch = 0; ch < pi->cPwr; ch++)
                {
                    _PWRINFO* p = &pi->pwrinfo[ch];
                    string szLabel = new string(p->label);
                    if (szLabel != "VMTR" && szLabel != "AMTR")
                    {
                        continue;
                    }
                    for (int node = 0; node < p->cNodes; node++)
                    {
                        MtrChannel mtr = new MtrChannel(ch, node);
                        int i = dgv.Rows.Add();
                        Color c = rgColorTheme[(int)iColorTheme % 5, 3 + rgChannel.Count % 5];
                        dgv.Rows[i].Cells[0].Value = new string(p->node[node].name);
                        dgv.Rows[i].HeaderCell.Style.BackColor = c;
                        dgv.Rows[i].Cells["colColor"].Style.BackColor = c;
                        dgv.Rows[i].Cells["colColor"].Style.SelectionBackColor = c;
                        rgChannel.Add(mtr);
                    }
                }
            }
            DoHistory();
            Clear();
            tmrAcq.Enabled = rgChannel.Count > 0;
            DoUpdate();
        }

        /// <summary>
        /// Reads every meter; the grid shows the value, the min and max since the last Clear, and
        /// the history.
        /// </summary>
        private void OnTimerAcq(object sender, EventArgs e)
        {
            if (OOControl.StopAll || OOControl.IsNotConnected)
            {
                return;
            }
            if (Module1.FDinstPwrSts(1, pstspwr) == 0)
            {
                return;
            }
            for (int i = 0; i < rgChannel.Count; i++)
            {
                MtrChannel mtr = rgChannel[i];
                mtr.Value = pstspwr->rgdValue[mtr.idxChannel * 16 + mtr.idxNode];
                double min = 0, max = 0;
                // Scale also gives the channel's display step.
                mtr.Scale(false, ref min, ref max);
                double prec = mtr.Precision / 10;
                dgv.Rows[i].Cells["colValue"].Value = Utils.NiceValue(mtr.Value, prec, mtr.szUnits);
                dgv.Rows[i].Cells["colMin"].Value = Utils.NiceValue(mtr.Min, prec, mtr.szUnits);
                dgv.Rows[i].Cells["colMax"].Value = Utils.NiceValue(mtr.Max, prec, mtr.szUnits);
            }
            DoUpdate();
        }

        /// <summary>
        /// Min and max start again from the latest reading.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < rgChannel.Count; i++)
            {
                rgChannel[i].Clear();
            }
            DoUpdate();
        }

        /// <summary>
        /// The history holds the history time at the acquisition interval; changing either starts
        /// it again.
        /// </summary>
        public void DoHistory()
        {
            int c = (int)Math.Round(ArchiveTime.Value * 1000.0 / iAcqInterval);
            if (c < 2)
            {
                c = 2;
            }
            for (int i = 0; i < rgChannel.Count; i++)
            {
                rgChannel[i].Data = new double[c];
                rgChannel[i].Index = 0;
                rgChannel[i].Valid = 0;
            }
            if (tmrAcq != null)
            {
                tmrAcq.Interval = iAcqInterval;
            }
            DoUpdate();
        }

        /// <summary>
        /// Themes 0 to 4 copy their row of rgColorTheme into the grid, text and background colours
        /// and the meters' colours; Custom keeps the colours.
        /// </summary>
        private void SetColorTheme(TColorTheme value)
        {
            iColorTheme = value;
            int n = (int)value;
            if (n >= 0 && n < 5)
            {
                fMyTheme = true;
                DrawBack.Color = rgColorTheme[n, 0];
                DrawText.Color = rgColorTheme[n, 1];
                DrawAxis.Color = rgColorTheme[n, 2];
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    Color c = rgColorTheme[n, 3 + i % 5];
                    dgv.Rows[i].HeaderCell.Style.BackColor = c;
                    dgv.Rows[i].Cells["colColor"].Style.BackColor = c;
                    dgv.Rows[i].Cells["colColor"].Style.SelectionBackColor = c;
                }
                fMyTheme = false;
            }
            DoEventColor();
            DrawStyle.DoEventStyle();
        }

        /// <summary>
        /// A colour changed: the theme is the row that matches every colour, else Custom.
        /// </summary>
        public void DoEventColor()
        {
            if (!fMyTheme)
            {
                iColorTheme = TColorTheme.Custom;
                for (int t = 0; t < 5; t++)
                {
                    bool f = DrawBack.Color == rgColorTheme[t, 0] && DrawText.Color == rgColorTheme[t, 1] && DrawAxis.Color == rgColorTheme[t, 2];
                    for (int i = 0; f && i < dgv.Rows.Count; i++)
                    {
                        f = dgv.Rows[i].Cells["colColor"].Style.BackColor == rgColorTheme[t, 3 + i % 5];
                    }
                    if (f)
                    {
                        iColorTheme = (TColorTheme)t;
                        break;
                    }
                }
            }
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                dgv.Rows[i].Cells["colColor"].Style.SelectionBackColor = dgv.Rows[i].Cells["colColor"].Style.BackColor;
            }
            if (EventColor != null) EventColor();
            DoUpdate();
        }

        private void Destroy()
        {
            if (tmrAcq != null)
            {
                tmrAcq.Stop();
                tmrAcq.Dispose();
                tmrAcq = null;
            }
            if (pEventDevice != null)
            {
                OOControl.EventDevice -= pEventDevice;
                pEventDevice = null;
            }
            if (pstspwr != null)
            {
                Module1.delete(pstspwr);
                pstspwr = null;
            }
        }
    }
}
