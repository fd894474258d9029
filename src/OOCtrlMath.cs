using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Instrumentation {
   /// <summary>
   /// This class provides the support for adding a math channel.  It is
   /// located at the end of the ListControl.
   /// </summary>
   public partial class OOCtrlMath : Panel {
      #region "Attributes"
      protected Button btnMode;
      protected OOScopeChannel pChannel;
      protected OOScopeChannelMath pChannelMath;
      protected OOScopeChannels pChannels;
      protected ComboBox[] rgCbo;
      protected TableLayoutPanel tlp;
      protected SimpleEvent pEventConfig;
      protected SimpleEvent pEventDrawStyle;
      #endregion

      #region "Construction"
      /// <summary>
      /// This control takes input for a math channel.  It also displays that input when the
      /// property changes.
      /// pChannelMath - freeze this instance of the less generic class so we always get the
      ///	              overloaded update call that takes a channel parm.
      /// </summary>
      /// <param name="pChannels">tells us where to get data</param>
      /// <param name="pChannel">primary output of ctrlOsc2Channel</param>
      public OOCtrlMath(OOScopeChannels pChannels, OOScopeChannel pChannel) {
         this.pChannels = pChannels;

         this.Dock = System.Windows.Forms.DockStyle.Fill;
         this.Padding = new Padding(0);
         this.Margin = new Padding(0);

         this.tlp = new TableLayoutPanel();
         this.rgCbo = new ComboBox[3];
         this.btnMode = new Button();

         this.AutoSize = true;
         this.tlp.Dock = DockStyle.Fill;
         this.tlp.AutoSize = true;
         this.tlp.ColumnCount = 3;
         // Column widths 35/30/35 percent: the operator combo in the middle is a little narrower
         // than the two operand combos.
         for (int c = 0; c < 3; c++) {
            int w;
            if (c == 1) w = 30;
            else w = 35;
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, w));
         }

         this.btnMode.Dock = DockStyle.Fill;
         this.btnMode.Click += DoModeClick;
         this.btnMode.Visible = false;
         Utils.Helper.Add(this.btnMode, "Click to edit channel.");

         for (int c = 0; c < 3; c++) {
            rgCbo[c] = new ComboBox();
            rgCbo[c].Dock = DockStyle.Fill;
            rgCbo[c].SelectedIndexChanged += this.DoComboChange;
            // Losing focus resends the current choice, so the math channel is set again even when
            // the selection did not change.
            rgCbo[c].LostFocus += this.DoComboChange;
            rgCbo[c].DropDownStyle = ComboBoxStyle.DropDownList;
            rgCbo[c].AutoSize = true;
            rgCbo[c].Margin = new Padding(0);
            tlp.Controls.Add(rgCbo[c]);
         }
         string[] sDefault = { "+", "-", "X", "/" };
         this.rgCbo[1].Items.AddRange(sDefault);

         this.Controls.Add(btnMode);
         this.Controls.Add(tlp);

         #region "Load with values"
         // Only real channels are offered as operands; the same names fill both operand combos.
         for (int c = 0; c < this.pChannels.RealChannels.Count; c++)
            this.DoEventChannelAdd(this.pChannels.RealChannels[c]);

         if (this.rgCbo[0].Items.Count > 0) this.rgCbo[0].SelectedIndex = 0;
         // The operator list is never empty, so index 0 is set without a check.
         this.rgCbo[1].SelectedIndex = 0;
         if (this.rgCbo[2].Items.Count > 0) this.rgCbo[2].SelectedIndex = 0;
         // With two or more channels the second operand defaults to the second channel, e.g. ch0 +
         // ch1 rather than ch0 + ch0.
         if (this.rgCbo[2].Items.Count > 1) this.rgCbo[2].SelectedIndex = 1;
         #endregion

         #region "Hook events"
         this.pEventConfig = OnEventConfig;
         this.pEventDrawStyle = OnDrawStyle;
         this.pChannels.DrawStyle.EventStyle += this.pEventDrawStyle;
         #endregion

         // SetChannel runs last, after the combos are filled and the events are hooked.
         SetChannel(pChannel);
      }
      #endregion

      /// <summary>
      /// Handle changes in the combo controls
      /// </summary>
      protected void DoComboChange(Object o, EventArgs e) {
         // While the draw style has no DrawBack the combo changes are ignored, so filling the
         // combos in the constructor never pushes a half-set math setup into the channel.
         if (this.pChannels.DrawBack == null) return; // refuse during deadtime
         if (this.pChannelMath != null) {
            // Operands are looked up by the shown channel name, and the operator is passed as its
            // index into "+", "-", "X", "/" (0 to 3), so that list's order must match what SetMath
            // expects.
            this.pChannelMath.SetMath(this.pChannels[(string)this.rgCbo[0].Text],
                                      this.pChannels[(string)this.rgCbo[2].Text],
                                      this.rgCbo[1].SelectedIndex); // get the combo box value
         }
      }

      #region "Event handling"
      /// <summary>
      /// Update the choices for the combo's menu when we get a new channel.  We don't
      /// add the math channel being configured.
      /// Only care about REAL CHANNEL ADD/REMOVE
      /// </summary>
      protected void DoEventChannelAdd(Object o) {
         OOScopeChannel pCh = null;

         // The math channel being configured is never listed as one of its own operands.
         if (o == this.pChannel) return; // strange --- isn't even a real channel
         pCh = (OOScopeChannel)o;
         this.rgCbo[0].Items.Add(pCh.Name);
         this.rgCbo[2].Items.Add(pCh.Name);
      } // DoEventChannelAdd

      /// <summary>
      /// We don't have to modify our selection because the usage counting done in the
      /// pChannels class will make sure that this channel isn't active.
      /// </summary>
      protected void DoEventChannelRemove(Object o) {
         OOScopeChannel pCh = null;

         pCh = (OOScopeChannel)o;
         // Removing by name drops only the first matching entry, so each name is expected at most
         // once per combo.
         this.rgCbo[0].Items.Remove(pCh.Name);
         this.rgCbo[2].Items.Remove(pCh.Name);
      } // DoEventChannelRemove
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
   } // OOCtrlMath
}
