using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
/// <summary>
/// The channel strip on the right of the window: the time base first, then one strip per
/// channel in channel order, the logo at the bottom. It scrolls when the strips do not fit.
/// </summary>
public partial class OOOsc2Channels {
   List<OOOsc2Channel> rgStrip = new List<OOOsc2Channel>();

   void DoChannelAdd(object o) {
      OOScopeChannel ch = o as OOScopeChannel;
      if (ch == null) return;
      for (int i = 0; i < this.rgStrip.Count; i++)
         if (this.rgStrip[i].pChannel == ch) return;
      OOOsc2Channel strip = new OOOsc2Channel(this.pModel.pChannels, ch);
      strip.Dock = DockStyle.None;
      strip.EventSize += this.pEventSize;
      this.rgStrip.Add(strip);
      this.Controls.Add(strip);
      this.OnEventSize();
   }

   void DoChannelRemove(object o) {
      for (int i = this.rgStrip.Count - 1; i >= 0; i--) {
         OOOsc2Channel strip = this.rgStrip[i];
         // A strip closed from its own button has already let go of its channel.
         if (strip.pChannel != o && strip.pChannel != null) continue;
         this.rgStrip.RemoveAt(i);
         strip.EventSize -= this.pEventSize;
         this.Controls.Remove(strip);
         strip.Dispose();
      }
      this.OnEventSize();
   }

   /// <summary>
   /// Lays the strips out top to bottom in channel order, full width.
   /// </summary>
   public void OnEventSize() {
      if (this.fmyeventsize || this.pModel == null) return;
      this.fmyeventsize = true;
      try {
         this.SuspendLayout();
         this.rgStrip.Sort(delegate (OOOsc2Channel a, OOOsc2Channel b) { return Order(a).CompareTo(Order(b)); });
         int w = this.ClientSize.Width;
         if (this.VerticalScroll.Visible) w -= SystemInformation.VerticalScrollBarWidth;
         int y = this.AutoScrollPosition.Y;
         for (int i = 0; i < this.rgStrip.Count; i++) {
            OOOsc2Channel strip = this.rgStrip[i];
            strip.Location = new Point(0, y);
            strip.Width = Math.Max(20, w);
            y += strip.Height;
         }
         this.ResumeLayout(true);
      } finally {
         this.fmyeventsize = false;
      }
   }

   int Order(OOOsc2Channel strip) {
      if (strip.pChannel == null) return int.MaxValue;
      if (strip.pChannel.IsTime) return -1;
      return this.pModel.pChannels.IndexOf(strip.pChannel);
   }

   protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      this.OnEventSize();
   }

   void OnEventStyle() {
      // The strip is as wide as about twenty characters of the plot font.
      Font f = this.pModel.pChannels.DrawStyle.Font;
      this.Width = Math.Max(Utils.dpi * 170 / 96, (int)(f.Size * 96 / 72 * 14));
      this.AutoScroll = true;
      this.BackColor = SystemColors.Control;
      this.OnEventSize();
   }

   void pnlLogo_Click(object o, EventArgs e) {
      Utils.GoToHomePage();
   }

   void Cleanup() {
      if (this.pModel != null) {
         this.pModel.pChannels.EventChannelAdd -= this.pEventChannelAdd;
         this.pModel.pChannels.EventChannelRemove -= this.pEventChannelRemove;
         this.pModel.pChannels.DrawStyle.EventStyle -= this.pEventStyle;
      }
      for (int i = 0; i < this.rgStrip.Count; i++) this.rgStrip[i].EventSize -= this.pEventSize;
      this.rgStrip.Clear();
      this.pModel = null;
   }
} // OOOsc2Channels
}
