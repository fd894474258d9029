using System;
using System.Windows.Forms;

namespace Instrumentation
{
/// <summary>
/// The channel list of the compact trigger bar: row 0 is the time base, the others the channels
/// in list order. Selecting a channel brings it to the front.
/// </summary>
public partial class OOOsc2ChannelList {

   /// <summary>
   /// Rebuilds the rows, leaving out the channel named chname that is being removed.
   /// </summary>
   void DoChannelRemoved(string chname) {
      this.fmyorder = true;
      try {
         int sel = this.SelectedIndex;
         this.BeginUpdate();
         this.Items.Clear();
         this.Items.Add(this.pModel.pChannels.ChannelTime.LName);
         for (int i = 0; i < this.pModel.pChannels.Count; i++) {
            OOScopeChannel ch = this.pModel.pChannels[i];
            // The removed channel is still listed while its event runs, so it keeps its row
            // name out but its place, which keeps rows aligned with channel indexes.
            this.Items.Add(ch.Name == chname ? "" : ch.LName);
         }
         this.EndUpdate();
         if (sel >= this.Items.Count) sel = this.Items.Count - 1;
         if (sel >= 0) this.SelectedIndex = sel;
      } finally {
         this.fmyorder = false;
      }
   }

   void DoSelectedIndex(object o, EventArgs e) {
      if (this.fmyorder || this.pModel == null) return;
      int i = this.SelectedIndex - 1;
      if (i < 0 || i >= this.pModel.pChannels.Count) return;
      OOScopeChannel ch = this.pModel.pChannels[i];
      if (ch.Enabled && ch.ZetOrder != 0) {
         this.fmyorder = true;
         try { this.pModel.pChannels.BringToFront(ch); }
         finally { this.fmyorder = false; }
      }
   }

   /// <summary>
   /// The front channel becomes the selected row.
   /// </summary>
   void OnChannelOrder() {
      if (this.fmyorder) return;
      int i = this.pModel.pChannels.FrontChannelIndex;
      if (i >= 0 && i + 1 < this.Items.Count && this.SelectedIndex != i + 1) this.SelectedIndex = i + 1;
   }

   void OnEventDrawStyle() {
      this.Font = this.pModel.pChannels.DrawStyle.Font;
   }

   void Cleanup() {
      if (this.pModel == null) return;
      this.pModel.pChannels.EventChannelAdd -= this.pEventChannelAdd;
      this.pModel.pChannels.EventChannelRemove -= this.pEventChannelRemove;
      this.pModel.pChannels.DrawStyle.EventStyle -= this.pEventDrawStyle;
      this.pModel.pChannels.EventOrder -= this.pEventEventOrder;
      this.pModel = null;
   }
} // OOOsc2ChannelList
}
