/*
 * Lists the scope's channels in a ListBox and rebuilds that list whenever channels are added or
 * removed. The constructor hooks channel add/remove, draw-style and order events on the model's
 * channel collection, builds the list once and selects the first entry.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation
{
public partial class OOOsc2ChannelList : ListBox {

   #region "Attributes"
   OOScopeControl pModel;
   SimpleEventObject pEventChannelAdd;
   SimpleEventObject pEventChannelRemove;
   SimpleEventString pEventAdd;
   SimpleEventString pEventRemove;
   SimpleEvent pEventDrawStyle;
   SimpleEvent pEventEventOrder;
   bool fmyorder;
   #endregion

   public OOOsc2ChannelList(OOScopeControl pModel) {
      this.pModel = pModel;

      this.Dock = DockStyle.Fill;
      this.Margin = Padding.Empty;
      this.IntegralHeight = false;
      this.SelectedValueChanged += DoSelectedIndex;

      this.pEventChannelAdd = this.DoChannelAdded;
      pModel.pChannels.EventChannelAdd += pEventChannelAdd;
      this.pEventChannelRemove = this.DoChannelRemoved;
      pModel.pChannels.EventChannelRemove += pEventChannelRemove;

      this.pEventDrawStyle = this.OnEventDrawStyle;
      pModel.pChannels.DrawStyle.EventStyle += this.pEventDrawStyle;

      this.pEventEventOrder = this.OnChannelOrder;
      pModel.pChannels.EventOrder += this.pEventEventOrder;

      this.OnEventDrawStyle();
      // The string literal binds to the string overload of DoChannelRemoved rather than the Object
      // one, so this rebuilds the list without naming a removed channel.
      this.DoChannelRemoved("");
      // Setting index 0 throws if the rebuild left the list empty.
      this.SelectedIndex = 0;
   }

   #region "Event handling"
   void DoChannelAdded(Object o) {
      // Adding a channel reuses the full rebuild path.
      this.DoChannelRemoved("");
   }

   /// <summary>
   /// The remove channel event causes us to reset the selection list.
   /// </summary>
   void DoChannelRemoved(Object o) {
      string chname;
      // A null sender becomes an empty name, the same as the rebuild call in the constructor.
      if (o != null) chname = ((OOScopeChannel)o).Name;
      else chname = "";
      this.DoChannelRemoved(chname);
   } // DoChannelRemoved
   #endregion


   #region "Cleanup"
   protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing) {                  // only dispose by user code
        try {
            this.Cleanup();
         } finally {
            base.Dispose(true);
         }
      } else {                             // dispose by the compacting garbage collector
         base.Dispose(false);
      }
   }
   #endregion
} // OOOsc2ChannelList
}
