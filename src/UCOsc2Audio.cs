/*
 * Plays a scope channel through the sound card. The toolbar picks the channel and volume, and its
 * channel list is rebuilt whenever channels are added or removed. Each OnData call encodes the
 * chosen channel's current samples as an in-memory mono 16-bit PCM WAV and hands it to a
 * SoundPlayer. The player and its stream are kept as fields and replaced on the next acquisition.
 * Settings are stored by channel name and volume index, and Dispose stops playback before
 * unhooking the channel events.
 */
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Listens to a channel: while Play is on, each new acquisition of the chosen channel is sent
    /// to the sound card as 16-bit audio, scaled so the channel's full range is full volume times
    /// the volume setting. Audio rates above 96 kHz are brought down to 48 kHz by taking every
    /// n-th sample; slower acquisitions play at their own rate (at least 8 kHz).
    /// </summary>
    public partial class UCOsc2Audio : UserControl
    {
        private OOScopeControl Ctrl;
        private OOScopeView pView;
        private ToolStrip ts;
        private ToolStripLabel lblChannel;
        private ToolStripComboBox cboChannel;
        private ToolStripButton btnPlay;
        private ToolStripLabel lblVolume;
        private ToolStripComboBox cboVolume;
        private Label lblInfo;
        /// <summary>
        /// Created on the first play; ms holds the WAV that the player reads and is kept until the
        /// next acquisition replaces it.
        /// </summary>
        private SoundPlayer player;
        private MemoryStream ms;
        /// <summary>
        /// One instance serves both the add and the remove event so Dispose can unhook it.
        /// </summary>
        private SimpleEventObject pEventChannel;

        public UCOsc2Audio(OOScopeControl Ctrl, OOScopeView pView)
        {
            bool fSuccess = false;
            try
            {
                this.Ctrl = Ctrl;
                this.pView = pView;
                Dock = DockStyle.Fill;

                ts = new ToolStrip();
                ts.GripStyle = ToolStripGripStyle.Hidden;
                lblChannel = new ToolStripLabel("Channel:");
                cboChannel = new ToolStripComboBox();
                cboChannel.DropDownStyle = ComboBoxStyle.DropDownList;
                cboChannel.AutoSize = false;
                cboChannel.Width = 70;
                btnPlay = new ToolStripButton("Play", Utils.imgList["run24"]);
                btnPlay.CheckOnClick = true;
                btnPlay.CheckedChanged += new EventHandler(OnPlayChanged);
                lblVolume = new ToolStripLabel("Volume:");
                cboVolume = new ToolStripComboBox();
                cboVolume.DropDownStyle = ComboBoxStyle.DropDownList;
                cboVolume.AutoSize = false;
                cboVolume.Width = 60;
                cboVolume.Items.AddRange(new object[] { "10 %", "25 %", "50 %", "75 %", "100 %" });
                // Starts at 50 %.
                cboVolume.SelectedIndex = 2;
                ts.Items.AddRange(new ToolStripItem[] { btnPlay, lblChannel, cboChannel, lblVolume, cboVolume });

                lblInfo = new Label();
                lblInfo.Dock = DockStyle.Fill;
                lblInfo.TextAlign = ContentAlignment.MiddleCenter;
                Controls.Add(lblInfo);
                Controls.Add(ts);

                Utils.Helper.Add(this, "osc.view.audio");
                pEventChannel = new SimpleEventObject(OnChannels);
                pView.pChannels.EventChannelAdd += pEventChannel;
                pView.pChannels.EventChannelRemove += pEventChannel;
                // Passing null leaves no channel out of the first list.
                OnChannels(null);
                DoInfo();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        void OnChannels(object o)
        {
            // The selection is remembered by name and restored if that channel is still listed;
            // otherwise the first entry is chosen.
            string sz = cboChannel.SelectedItem as string;
            cboChannel.Items.Clear();
            for (int i = 0; i < pView.pChannels.Count; i++)
            {
                OOScopeChannel c = pView.pChannels[i];
                // Only real, math and reference channels are offered, other than the one passed
                // with the event.
                if (c != o && (c.IsReal || c.IsMath || c.IsRef))
                    cboChannel.Items.Add(c.Name);
            }
            if (sz != null && cboChannel.Items.Contains(sz)) cboChannel.SelectedItem = sz;
            else if (cboChannel.Items.Count > 0) cboChannel.SelectedIndex = 0;
        }

        void OnPlayChanged(object o, EventArgs e)
        {
            // Unchecking stops the sound at once; checking plays the latest acquisition without
            // waiting for a new one.
            if (!btnPlay.Checked && player != null)
                player.Stop();
            DoInfo();
            if (btnPlay.Checked)
                OnData();
        }

        double Volume
        {
            get
            {
                string sz = cboVolume.SelectedItem as string;
                double d;
                // "25 %" parses as 25 and gives 0.25; any item that does not parse counts as 50 %.
                if (sz == null || !double.TryParse(sz.Replace("%", "").Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                    d = 50;
                return d / 100;
            }
        }

        void DoInfo()
        {
            lblInfo.Text = btnPlay.Checked ? "Playing each acquisition" : "Press Play to listen to the channel";
        }

        /// <summary>
        /// A new acquisition: played when Play is on.
        /// </summary>
        public void OnData()
        {
            if (!btnPlay.Checked || Ctrl == null)
                return;
            OOScopeChannel c = pView.pChannels[cboChannel.SelectedItem as string ?? ""];
            if (c == null || !c.IsData)
                return;
            double hz = pView.pChannels.ChannelTime.TimeBase.RealFreq;
            int n = c.ValidSamples;
            // Fewer than two samples, or no positive sample rate, gives nothing to play.
            if (n < 2 || hz <= 0)
                return;
            // The smallest step that brings the rate to 96 kHz or less: 100 kHz gives step 2 and
            // 50 kHz, 1 MHz gives step 11 and about 90909 Hz. A 2 kHz acquisition still plays at
            // 8000 Hz.
            int step = 1;
            while (hz / step > 96000) step++;
            int rate = (int)Math.Max(8000, Math.Round(hz / step));
            int cnt = n / step;
            // The centre is the negated channel offset, and half the range maps to 32767 times the
            // volume. Example: range 2, offset 0 and volume 0.5 give k = 16383.5, so a sample of 1
            // becomes 16383. A range of zero or less counts as 1.
            double mid = -c.Offset.VValue, half = c.Range.Value / 2;
            if (half <= 0) half = 1;
            double k = 32767 * Volume / half;
            // A 44-byte header followed by two bytes per sample.
            byte[] wav = new byte[44 + 2 * cnt];
            using (MemoryStream m = new MemoryStream(wav))
            using (BinaryWriter bw = new BinaryWriter(m))
            {
                // A standard RIFF header for one-channel 16-bit PCM at the chosen rate: the chunk
                // size, a 16-byte format block, format 1, one channel, rate * 2 bytes per second,
                // 2-byte blocks, then the data size. BinaryWriter writes these numbers
                // little-endian, as WAV requires.
                bw.Write(new char[] { 'R', 'I', 'F', 'F' });
                bw.Write(36 + 2 * cnt);
                bw.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                bw.Write(16);
                bw.Write((short)1);
                bw.Write((short)1);
                bw.Write(rate);
                bw.Write(rate * 2);
                bw.Write((short)2);
                bw.Write((short)16);
                bw.Write(new char[] { 'd', 'a', 't', 'a' });
                bw.Write(2 * cnt);
                for (int i = 0; i < cnt; i++)
                {
                    double v = (c[i * step] - mid) * k;
                    // Values are clamped before the cast so the conversion to short always stays
                    // within its range.
                    if (v > 32767) v = 32767;
                    if (v < -32768) v = -32768;
                    bw.Write((short)v);
                }
            }
            try
            {
                if (player == null) player = new SoundPlayer();
                // The previous acquisition's stream is released before the new one replaces it.
                if (ms != null) ms.Dispose();
                ms = new MemoryStream(wav);
                player.Stream = ms;
                player.Play();
                // Example: 45454 samples at 90909 Hz are reported as about 0.5 s.
                lblInfo.Text = "Playing " + c.Name + ": " + Utils.NiceValue(1.0 * cnt / rate, 0.001, "s") + " at " + Utils.NiceValue(rate, 1, "Hz");
            }
            catch (Exception ex)
            {
                lblInfo.Text = "Sound output failed: " + ex.Message;
                // Unchecking Play stops later acquisitions from being played until the user
                // presses Play again.
                btnPlay.Checked = false;
            }
        }

        public void SaveSettings(AppSettings cfg, string szKey)
        {
            // The channel is stored by name and the volume by its list index.
            cfg.Set(szKey + ".channel", cboChannel.SelectedItem as string ?? "");
            cfg.Set(szKey + ".volume", cboVolume.SelectedIndex);
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            string sz = cfg.Get(szKey + ".channel", "");
            // A stored channel that is not listed now leaves the current selection unchanged.
            if (cboChannel.Items.Contains(sz)) cboChannel.SelectedItem = sz;
            int i = cfg.Get(szKey + ".volume", cboVolume.SelectedIndex);
            // A stored index outside the volume list is ignored.
            if (i >= 0 && i < cboVolume.Items.Count) cboVolume.SelectedIndex = i;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The player is stopped before its stream is disposed.
                    if (player != null) { player.Stop(); player.Dispose(); player = null; }
                    if (ms != null) { ms.Dispose(); ms = null; }
                    if (pView != null && pEventChannel != null)
                    {
                        pView.pChannels.EventChannelAdd -= pEventChannel;
                        pView.pChannels.EventChannelRemove -= pEventChannel;
                    }
                    pView = null;
                    Ctrl = null;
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
