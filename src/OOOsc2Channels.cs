/*
 * Docks a column of channel panels on the right of the main screen, with an optional logo panel at
 * the bottom. The constructor adds the time channel first, then each indexed channel. After that
 * it subscribes to channel add/remove and draw-style events so that later changes update the
 * column.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation
{
public partial class OOOsc2Channels : Panel {
   /// <summary>
   /// Display a copyright/company logo at the bottom of the main screen.
   /// </summary>
   public Panel pnlLogo;

   #region "Attributes"
   OOScopeControl pModel;
   SimpleEventObject pEventChannelAdd;
   SimpleEventObject pEventChannelRemove;
   SimpleEvent pEventStyle;
   SimpleEvent pEventSize;
   bool fmyeventsize;
   #endregion

   public OOOsc2Channels(OOScopeControl pModel) {
      this.pModel = pModel;

      this.Dock = DockStyle.Right;

      this.pEventSize = this.OnEventSize;
      // The logo panel exists only when Utils.NoLogo is false, so pnlLogo stays null otherwise.
      if (Utils.NoLogo == false) {
         this.pnlLogo = new Panel();
         this.Controls.Add(this.pnlLogo);
         this.pnlLogo.AutoSize = false;
         this.pnlLogo.Cursor = Cursors.Hand;
         this.pnlLogo.Dock = DockStyle.Bottom;
         this.pnlLogo.BackgroundImage = Utils.imgList.ObvaNor;
         this.pnlLogo.BackgroundImageLayout = ImageLayout.Zoom;
         this.pnlLogo.Height = 100;
         this.pnlLogo.Click += this.pnlLogo_Click;
      }

      // The time channel is added before the indexed channels, which loop from 0 to Count - 1.
      this.DoChannelAdd(pModel.pChannels.ChannelTime);
      for (int c = 0; c < pModel.pChannels.Count; c++)
         this.DoChannelAdd(pModel.pChannels[c]);

      // Events are hooked only after the initial fill, so channels already present aren't added a
      // second time by an event.
      this.pEventChannelAdd = this.DoChannelAdd;
      pModel.pChannels.EventChannelAdd += this.pEventChannelAdd;
      this.pEventChannelRemove = this.DoChannelRemove;
      pModel.pChannels.EventChannelRemove += this.pEventChannelRemove;
      this.pEventStyle = this.OnEventStyle;
      this.pModel.pChannels.DrawStyle.EventStyle += this.pEventStyle;

      // Applies the current style once at startup.
      this.OnEventStyle();
   }

   /// <summary>
   /// Returning the current display location leaves the scroll position unchanged, so giving focus
   /// to a child doesn't scroll the panel.
   /// </summary>
   protected override Point ScrollToControl(Control c) {
      Rectangle rct = this.DisplayRectangle;
      Point pt = rct.Location;
      return pt; // indicate everything is right -- no scrollbar
   }

   #region "Cleanup"
   /// <summary>
   /// Cleanup runs inside try so that base disposal happens even if it throws.
   /// </summary>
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
} // OOOsc2Channels
}
