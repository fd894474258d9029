/*
 * Binds the strip to one scope channel, copies that channel's settings into the controls, and
 * writes the user's changes back to the channel. SetChannel first detaches the stored handlers
 * pEventEnabled, pEventColor and pEventConfig from the previous channel. It then fills offset,
 * range and the options that fit the channel kind, and attaches the handlers to the new channel.
 * The click and change methods act on pChannel and on the shared channel collection pChannels.
 * Cleanup reverses every subscription and releases the bitmaps, the drop-down and a detached math
 * editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
/// <summary>
/// The channel strip: enable box, name and options on top, offset and range below, the math
/// editor at the bottom for math channels. The strip's padding shows the channel colour.
/// </summary>
public partial class OOOsc2Channel {

   #region "Channel"
   /// <summary>
   /// Binds the strip to a channel (null leaves it empty). Only the options that fit the kind of
   /// channel are shown: time, real, math or reference.
   /// </summary>
   public void SetChannel(OOScopeChannel ch) {
      // The old channel is unsubscribed before the field is replaced; otherwise its events would
      // keep updating controls that now show another channel.
      if (this.pChannel != null) {
         this.pChannel.EventEnabled -= this.pEventEnabled;
         this.pChannel.EventColor -= this.pEventColor;
         this.pChannel.EventConfig -= this.pEventConfig;
      }
      this.pChannel = ch;

      // Each flag is false for a null channel, so the later blocks can test the flags without
      // their own null check.
      bool fTime = ch != null && ch.IsTime;
      bool fReal = ch != null && ch.IsReal;
      bool fMath = ch != null && ch.IsMath;
      bool fRef = ch != null && ch.IsRef;

      this.tlp.Visible = ch != null;
      // An empty strip returns before any handler is attached, so pChannel stays null and every
      // event method below returns at once.
      if (ch == null) {
         this.ctrlOffset.SetValue(null);
         this.ctrlRange.SetValue(null);
         return;
      }

      // For the time channel, TimePosition and TimeBase take the place of Offset and Range when
      // they exist. The cast to OOValue gives both branches of the conditional one type.
      if (fTime) {
         OOScopeChannelTime ct = (OOScopeChannelTime)ch;
         this.ctrlOffset.SetValue(ct.TimePosition != null ? (OOValue)ct.TimePosition : ct.Offset);
         this.ctrlRange.SetValue(ct.TimeBase != null ? (OOValue)ct.TimeBase : ct.Range);
      } else {
         this.ctrlOffset.SetValue(ch.Offset);
         this.ctrlRange.SetValue(ch.Range);
      }

      // A time channel cannot be switched off, so its box is hidden; DoEnabledChanged keeps its
      // offset and range enabled.
      this.chkEnable.Visible = !fTime;
      this.chkEnable.Text = ch.LName;
      this.tslName.Text = "Channel: " + ch.Name + " (" + ch.LName + ")";
      // Optional controls may be null and each block is skipped then. Only math and reference
      // channels get a close button, which matches the test in DoClose.
      if (this.btnClose != null) this.btnClose.Visible = fMath || fRef;

      // colors
      if (this.btnColorBack != null) this.btnColorBack.Visible = fTime;
      if (this.btnColorAxis != null) this.btnColorAxis.Visible = fTime;
      // For the time channel the main colour button edits the collection's text colour, and
      // OnColorClick routes it there.
      this.btnColor.Text = fTime ? "Foreground: " : "Color";
      this.tssNotTime.Visible = !fTime;

      // filter and peak detect
      if (this.cboFilter != null) {
         this.cboFilter.Visible = !fTime;
         // A hidden combo is set to null so it does not keep the value of the previously bound
         // channel.
         this.cboFilter.cbo.SetValue(fTime ? null : ch.SampleMode);
      }
      if (this.cboMinMax != null) {
         this.cboMinMax.Visible = !fTime;
         this.cboMinMax.SetValue(fTime ? null : ch.ShowNoise);
      }
      this.tssNotTimeOrReal.Visible = fMath || fRef;

      // reference
      if (this.lblRefSource != null) {
         this.lblRefSource.Visible = fRef;
         this.btnRefUpdate.Visible = fRef;
         if (fRef) this.lblRefSource.Text = "Source: " + ((OOScopeChannelRef)ch).SrcName;
      }

      // math
      if (this.cboMathMode != null) {
         this.cboMathMode.Visible = fMath;
         this.cboMathUnits.Visible = fMath;
         this.cboMathMode.cbo.SetValue(fMath ? ((OOScopeChannelMath)ch).MathMode : null);
         this.cboMathUnits.cbo.SetValue(fMath ? ch.UnitsValue : null);
      }
      if (this.ctrlMath != null) {
         if (fMath) {
            // The Contains test makes sure the math row and its row style are added only once,
            // even when SetChannel binds several math channels in turn.
            if (!this.tlp.Controls.Contains(this.ctrlMath)) {
               // The math row is one line high, like offset and range (the panel of the math
               // control has no preferred size of its own).
               this.tlp.RowCount = 4;
               // The height uses the same font height plus 10 as the offset and range rows, and
               // DoEventStyle updates RowStyles[3] with that formula.
               this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, this.pChannels.DrawStyle.Font.Height + 10));
               this.tlp.Controls.Add(this.ctrlMath, 0, 3);
               this.ctrlMath.Dock = DockStyle.Fill;
            }
            this.ctrlMath.SetChannel(ch);
         } else if (this.tlp.Controls.Contains(this.ctrlMath)) {
            this.tlp.Controls.Remove(this.ctrlMath);
            // Clearing the editor's channel ends its link to the old math channel. The editor
            // stays alive outside the table, and Cleanup disposes it there.
            this.ctrlMath.SetChannel(null);
         }
      }

      // real channel: attenuation and the demo signal
      OOScopeChannelReal real = ch as OOScopeChannelReal;
      // The test on cboAttenuation also guards the four demo combos, which are used without checks
      // of their own.
      if (this.cboAttenuation != null) {
         this.cboAttenuation.Visible = real != null;
         this.cboAttenuation.cbo.SetValue(real != null ? real.Attenuation : null);
         this.cboDemoType.cbo.SetValue(real != null ? real.DemoType : null);
         this.cboDemoFreq.cbo.SetValue(real != null ? real.DemoFreq : null);
         this.cboDemoNoise.cbo.SetValue(real != null ? real.DemoNoise : null);
         this.cboDemoAmp.cbo.SetValue(real != null ? real.DemoAmp : null);
         this.DoCheckDevice();
      }

      // The handlers are attached only after the controls are filled. The two direct calls then
      // sync colour and enable state once, because the events report only later changes.
      ch.EventEnabled += this.pEventEnabled;
      ch.EventColor += this.pEventColor;
      ch.EventConfig += this.pEventConfig;
      this.DoEventColor();
      this.DoEnabledChanged();
   }
   #endregion

   #region "Event handling"
   /// <summary>
   /// The compare keeps the programmatic Checked change in DoEnabledChanged from writing the same
   /// value back and calling BringToFront again.
   /// </summary>
   void ChkCheckedChanged() {
      if (this.pChannel == null || this.pChannel.IsTime) return;
      if (this.pChannel.Enabled != this.chkEnable.Checked) {
         this.pChannel.Enabled = this.chkEnable.Checked;
         // A channel turned on comes to the front.
         if (this.pChannel.Enabled) this.pChannels.BringToFront(this.pChannel);
      }
   }

   /// <summary>
   /// Mirrors the channel's Enabled state into the box and greys out offset and range. For example,
   /// a disabled real channel gives f = false and both editors are disabled, while a time channel
   /// always gives f = true.
   /// </summary>
   void DoEnabledChanged() {
      if (this.pChannel == null) return;
      if (this.chkEnable.Checked != this.pChannel.Enabled) this.chkEnable.Checked = this.pChannel.Enabled;
      bool f = this.pChannel.IsTime || this.pChannel.Enabled;
      this.ctrlOffset.Enabled = f;
      this.ctrlRange.Enabled = f;
   }

   /// <summary>
   /// Clicking into the offset or range of a channel brings it to the front.
   /// </summary>
   void DoSelect(object o, EventArgs e) {
      // BringToFront is skipped when ZetOrder is already 0, and for disabled channels and the time
      // channel.
      if (this.pChannel != null && !this.pChannel.IsTime && this.pChannel.Enabled && this.pChannel.ZetOrder != 0)
         this.pChannels.BringToFront(this.pChannel);
   }

   /// <summary>
   /// Math and reference channels can be removed from their strip.
   /// </summary>
   void DoClose(object o, EventArgs e) {
      // The channel is kept in a local because SetChannel(null) clears the field and detaches the
      // handlers before Remove runs.
      if (this.pChannel == null || !(this.pChannel.IsMath || this.pChannel.IsRef)) return;
      OOScopeChannel ch = this.pChannel;
      this.SetChannel(null);
      ch.Remove();
   }

   void OnColorClick(object o, EventArgs e) {
      if (this.pChannel == null) return;
      OODraw draw = null;
      // Only for the time channel do the three buttons edit the collection-wide draw styles. In
      // every other case draw stays null and the channel's own Color is edited.
      if (this.pChannel.IsTime) {
         if (o == this.btnColor) draw = this.pChannels.DrawText;
         else if (o == this.btnColorBack) draw = this.pChannels.DrawBack;
         else if (o == this.btnColorAxis) draw = this.pChannels.DrawAxis;
      }
      using (ColorDialog dlg = new ColorDialog()) {
         dlg.FullOpen = true;
         dlg.Color = draw != null ? draw.Color : this.pChannel.Color;
         // A cancelled dialog returns before DoEventColor, so the swatches stay as they were.
         if (dlg.ShowDialog(this.FindForm()) != DialogResult.OK) return;
         if (draw != null) {
            draw.Color = dlg.Color;
            // A collection-wide colour is announced through pChannels.DoEventColor. The closing
            // DoEventColor repaints this strip's swatches in both cases.
            this.pChannels.DoEventColor();
         } else {
            this.pChannel.Color = dlg.Color;
         }
      }
      this.DoEventColor();
   }

   void OnRefUpdateClick(object o, EventArgs e) {
      OOScopeChannelRef rf = this.pChannel as OOScopeChannelRef;
      if (rf != null) rf.RefUpdate();
   }

   /// <summary>
   /// The demo signal settings apply only to the demo device.
   /// </summary>
   void DoCheckDevice() {
      if (this.tslDemo == null) return;
      // The demo combos are visible only for a real channel while OOControl reports a demo device
      // or no connection.
      bool f = this.pChannel != null && this.pChannel.IsReal && (OOControl.IsDemo || OOControl.IsNotConnected);
      this.tslDemo.Visible = f;
      this.cboDemoType.Visible = f;
      this.cboDemoFreq.Visible = f;
      this.cboDemoNoise.Visible = f;
      this.cboDemoAmp.Visible = f;
   }

   void DoEventColor() {
      if (this.pChannel == null) return;
      // The strip's background, which shows through its padding, takes the collection's text
      // colour for the time channel and the channel's own text colour otherwise.
      Color c = this.pChannel.IsTime ? this.pChannels.DrawText.color : this.pChannel.DrawText.color;
      this.BackColor = c;
      // The button images are repainted in place, so tsOpt has to be invalidated to show them.
      FillBitmap(this.bmpColor, c);
      FillBitmap(this.bmpColorBack, this.pChannels.DrawBack.color);
      FillBitmap(this.bmpColorAxis, this.pChannels.DrawAxis.color);
      this.tsOpt.Invalidate();
   }

   /// <summary>
   /// A null bitmap is skipped because the back and axis buttons may not exist.
   /// </summary>
   static void FillBitmap(Bitmap bmp, Color c) {
      if (bmp == null) return;
      using (Graphics g = Graphics.FromImage(bmp)) g.Clear(c);
   }

   void DoEventConfig() {
      if (this.pChannel == null) return;
      // The text uses the same format as in SetChannel, so the two places must be kept alike.
      this.tslName.Text = "Channel: " + this.pChannel.Name + " (" + this.pChannel.LName + ")";
      this.chkEnable.Text = this.pChannel.LName;
      if (this.lblRefSource != null && this.pChannel.IsRef)
         this.lblRefSource.Text = "Source: " + ((OOScopeChannelRef)this.pChannel).SrcName;
   }

   void DoEventStyle() {
      Font f = this.pChannels.DrawStyle.Font;
      this.tsOpt.Font = f;
      this.tsOpt.Height = f.Height + 8;
      // For example, a font height of 13 gives a tool strip of 21 and h = 21 + 2 × 23 +
      // Padding.Vertical. With a vertical padding of 8 this is 75, or 98 with the math row.
      int h = this.tsOpt.Height + 2 * (f.Height + 10) + this.Padding.Vertical;
      if (this.ctrlMath != null && this.tlp.Controls.Contains(this.ctrlMath)) {
         this.tlp.RowStyles[3].Height = f.Height + 10;
         h += f.Height + 10;
      }
      this.Height = h;
      // The owner is told only after the new height is set.
      if (this.EventSize != null) this.EventSize();
   }
   #endregion

   #region "Cleanup"
   void Cleanup() {
      if (this.pChannel != null) {
         this.pChannel.EventEnabled -= this.pEventEnabled;
         this.pChannel.EventColor -= this.pEventColor;
         this.pChannel.EventConfig -= this.pEventConfig;
         this.pChannel = null;
      }
      // The handlers on the collection's TriggerMode and DrawStyle are removed while pChannels is
      // still set, because the field is cleared at the end.
      if (this.pChannels != null) {
         this.pChannels.TriggerMode.EventEnabled -= this.pEventEnable;
         this.pChannels.DrawStyle.EventStyle -= this.pEventStyle;
      }
      if (this.EventCheckDevice != null) OOControl.EventDevice -= this.EventCheckDevice;
      // A math editor inside the table is disposed with the table's controls, so only a detached
      // one needs an explicit Dispose.
      if (this.ctrlMath != null && !this.tlp.Controls.Contains(this.ctrlMath)) this.ctrlMath.Dispose();
      if (this.btnOpt != null) this.btnOpt.DropDown.Dispose();
      if (this.bmpColor != null) this.bmpColor.Dispose();
      if (this.bmpColorBack != null) this.bmpColorBack.Dispose();
      if (this.bmpColorAxis != null) this.bmpColorAxis.Dispose();
      this.pChannels = null;
   }
   #endregion
}
}
