using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Instrumentation {
	public partial class OOOsc2Trigger {
        bool fAdvanced = true;

        /// <summary>
        /// The advanced trigger column: second condition, length and hold-off.
        /// </summary>
        public bool Advanced {
            get { return fAdvanced; }
            set {
                fAdvanced = value;
                OnDigConfig();
            }
        }

        /// <summary>
        /// Compact puts the channel list and one channel's settings into the two extra columns,
        /// for use without the channel strip.
        /// </summary>
        void SetCompact(bool f) {
            if (f == Compact) return;
            SuspendLayout();
            if (f) {
                ColumnCount = 8;
                Controls.Add(channelList, 6, 0);
                Controls.Add(channel, 7, 0);
            }
            else {
                Controls.Remove(channelList);
                Controls.Remove(channel);
                ColumnCount = 6;
            }
            ResumeLayout(true);
        }

        /// <summary>
        /// Row 0 of the list is the time base, the others the channels in list order.
        /// </summary>
        void DoSelectedIndex(object o, EventArgs e) {
            int i = channelList.SelectedIndex;
            OOScopeChannel ch = null;
            if (i == 0) ch = pModel.pChannels.ChannelTime;
            else if (i > 0) ch = pModel.pChannels[i - 1];
            channel.SetChannel(ch);
        }

        /// <summary>
        /// AutoSet: time base, ranges and trigger level from an acquisition of the present signals.
        /// </summary>
        public void OnAutoClick(object o, EventArgs e) {
            pModel.pDatCfgPages.Index = 0;
            pModel.AutoSet();
        }

        void OnChannelClick(object o, EventArgs e) {
            OnRefInit();
            mnuChannel.Show(btnChannel, new Point(0, btnChannel.Height));
        }

        /// <summary>
        /// Add Tab: the shown acquisition is kept as a new page.
        /// </summary>
        public void OnSaveClick(object o, EventArgs e) {
            pModel.pDatCfgPages.DoPageSave();
            OnSaveEnabled();
        }

        void OnSaveEnabled() {
            // Only live data (page 0) that holds samples can be kept as a page.
            btnSave.Enabled = pModel.pDatCfgPages.Enabled && pModel.pDatCfgPages.Index == 0 &&
                pModel.pChannels.ChannelTime.IsData;
        }

        void OnMathMnuClick(object o, ToolStripItemClickedEventArgs e) {
            // The channel menu holding this one as a submenu closes with it (Mono leaves it open).
            mnuChannel.Close();
            pModel.pChannels.MathChannels.Add(e.ClickedItem.Text == "Custom");
        }

        /// <summary>
        /// The reference menu lists the channels that hold data to copy.
        /// </summary>
        public void OnRefInit() {
            mnuRef.Items.Clear();
            for (int i = 0; i < pModel.pChannels.Count; i++) {
                OOScopeChannel ch = pModel.pChannels[i];
                if (ch == null || ch.IsRef || !(ch.IsReal || ch.IsMath)) continue;
                ToolStripItem it = mnuRef.Items.Add(ch.Name);
                it.Enabled = ch.Samples > 0 && ch.IsData;
            }
            btnRef.Enabled = mnuRef.Items.Count > 0;
        }

        void OnRefMnuClick(object o, ToolStripItemClickedEventArgs e) {
            mnuChannel.Close();
            pModel.pChannels.RefChannels.Add(e.ClickedItem.Text);
        }

        void OnDigClick(object o, EventArgs e) {
            FrmOsc2 frm = pModel.frmMain as FrmOsc2;
            if (frm == null) return;
            frm.DoAddDigital(o == btnDig1 ? 0 : o == btnDig2 ? 1 : 2);
        }

        /// <summary>
        /// The digital trigger opens the trigger column of the logic channels, where each pin's
        /// condition is set.
        /// </summary>
        void OnDigTrig(object o, EventArgs e) {
            if (!pModel.pChannels.UseLog) pModel.pChannels.UseLog = true;
            OODigShow show = pModel.pChannels.IntChannels.Show;
            if (show != null && show.Show != null && show.Show.Length > 2)
                show.Show[2].Checked = true;
        }

        void OnTriggerChannel() {
            OnDigConfig();
        }

        void OnTriggerChannelEnabled() {
            btnDigTrig.Enabled = pModel.pChannels.TriggerChannel.Enabled;
        }

        /// <summary>
        /// With a digital trigger source the level column gives way to the pin trigger button,
        /// which lists the pins' conditions.
        /// </summary>
        void OnDigConfig() {
            OOScopeChannels chs = pModel.pChannels;
            bool fDig = chs.UseLog && chs.TriggerChannel.Text == OOScopeValueTriggerChannel.szDig;
            SuspendLayout();
            if (fDig) {
                if (Controls.Contains(rgtlp[3])) Controls.Remove(rgtlp[3]);
                if (!Controls.Contains(btnDigTrig)) Controls.Add(btnDigTrig, 4, 0);
                btnDigTrig.Visible = true;
                StringBuilder sb = new StringBuilder("Digital trigger");
                string[] rgsz = { "", "0", "1", "R", "F", "E" };
                int[] rg = chs.IntChannels.Triggers;
                for (int i = 0; rg != null && i < rg.Length; i++) {
                    if (rg[i] <= 0 || rg[i] >= rgsz.Length) continue;
                    sb.Append(Environment.NewLine + "DIO " + i + ": " + rgsz[rg[i]]);
                }
                btnDigTrig.Text = sb.ToString();
                if (!Controls.Contains(rgtlp[4])) Controls.Add(rgtlp[4], 5, 0);
                rgtlp[4].Visible = fAdvanced;
            }
            else {
                if (Controls.Contains(btnDigTrig)) Controls.Remove(btnDigTrig);
                if (!Controls.Contains(rgtlp[3])) Controls.Add(rgtlp[3], 4, 0);
                rgtlp[4].Visible = fAdvanced;
            }
            ResumeLayout(true);
        }

        /// <summary>
        /// Three rows of controls at the plot font, but never lower than the designed 80 px.
        /// </summary>
        void OnDrawStyle() {
            Font f = pModel.pChannels.DrawStyle.Font;
            int h = 3 * (f.Height + 8) + 8;
            Height = Math.Max(Utils.dpi * 80 / 96, h);
            btnDigTrig.Font = f;
        }

        void ReleaseModel() {
            if (pModel == null) return;
            pModel.pChannels.DrawStyle.EventStyle -= pEventDrawStyle;
            pModel.DatCfgBuffers.EventEnabled -= pEventEnabled;
            pModel.pDatCfgPages.Event -= pEventEnabled;
            pModel.pChannels.ChannelTime.EventData -= pEventEnabled;
            pModel.pChannels.TriggerChannel.Event -= pEventTriggerChannel;
            pModel.pChannels.EventConfig -= pEventDigConfig;
            pModel.pChannels.TriggerChannel.EventEnabled -= pEventTriggerChannelEnabled;
            if (!Controls.Contains(channelList)) channelList.Dispose();
            if (!Controls.Contains(channel)) channel.Dispose();
            if (!Controls.Contains(btnDigTrig)) btnDigTrig.Dispose();
            mnuChannel.Dispose();
            mnuMath.Dispose();
            mnuRef.Dispose();
            pModel = null;
        }
    }
}
