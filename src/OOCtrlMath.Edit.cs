using System;
using System.Windows.Forms;

namespace Instrumentation {
   public partial class OOCtrlMath {
      protected TextBox txtFormula;
      protected ToolTip tipFormula;

      /// <summary>
      /// Shows and edits the given channel; only a math channel is configured here, any other
      /// channel (or null) leaves the control without one.
      /// </summary>
      public void SetChannel(OOScopeChannel pChannel) {
         if (this.pChannelMath != null) this.pChannelMath.EventConfig -= this.pEventConfig;
         this.pChannel = pChannel;
         this.pChannelMath = pChannel as OOScopeChannelMath;
         if (this.pChannelMath != null) this.pChannelMath.EventConfig += this.pEventConfig;
         OnEventConfig();
      }

      /// <summary>
      /// Simple mode shows the operand and operator combos set to the channel's math; custom mode
      /// shows the formula on the button that opens it for editing.
      /// </summary>
      protected void OnEventConfig() {
         OOScopeChannelMath p = this.pChannelMath;
         if (p == null || p.MathMode == null) return;
         // The channel is detached while the combos are set, so their change events do not send
         // a half-set math back to it.
         this.pChannelMath = null;
         try {
            bool fCustom = p.MathMode.Index != 0;
            this.tlp.Visible = !fCustom;
            this.btnMode.Visible = fCustom && (this.txtFormula == null || !this.txtFormula.Visible);
            if (fCustom) {
               this.btnMode.Text = p.CustomFunction != null ? p.CustomFunction.Text : "";
            } else {
               if (p.pChannelA != null) this.rgCbo[0].SelectedItem = p.pChannelA.Name;
               if (p.iOp >= 0 && p.iOp < this.rgCbo[1].Items.Count) this.rgCbo[1].SelectedIndex = p.iOp;
               if (p.pChannelB != null) this.rgCbo[2].SelectedItem = p.pChannelB.Name;
            }
         } finally {
            this.pChannelMath = p;
         }
      }

      protected void OnDrawStyle() {
         if (this.pChannels.DrawStyle == null || this.pChannels.DrawStyle.Font == null) return;
         this.Font = this.pChannels.DrawStyle.Font;
      }

      /// <summary>
      /// Opens the formula for editing in place of the button; Enter applies it, Escape or
      /// leaving the box without a change closes it.
      /// </summary>
      protected void DoModeClick(Object o, EventArgs e) {
         if (this.pChannelMath == null) return;
         if (this.txtFormula == null) {
            this.txtFormula = new TextBox();
            this.txtFormula.Dock = DockStyle.Fill;
            this.txtFormula.Margin = new Padding(0);
            this.txtFormula.KeyDown += this.DoFormulaKey;
            this.txtFormula.Leave += this.DoFormulaLeave;
            this.Controls.Add(this.txtFormula);
         }
         this.txtFormula.Text = this.btnMode.Text.Trim();
         this.btnMode.Visible = false;
         this.txtFormula.Visible = true;
         this.txtFormula.Focus();
         this.txtFormula.SelectAll();
      }

      protected void DoFormulaKey(Object o, KeyEventArgs e) {
         if (e.KeyCode == Keys.Enter) {
            e.SuppressKeyPress = true;
            ApplyFormula();
         } else if (e.KeyCode == Keys.Escape) {
            e.SuppressKeyPress = true;
            CloseFormula();
         }
      }

      protected void DoFormulaLeave(Object o, EventArgs e) {
         if (this.txtFormula.Visible) ApplyFormula();
      }

      /// <summary>
      /// A formula that does not decode is refused: the box stays open with the reason shown,
      /// and the channel keeps its formula.
      /// </summary>
      protected void ApplyFormula() {
         if (this.pChannelMath == null) { CloseFormula(); return; }
         object node = OOScopeMathNode.Decode(this.txtFormula.Text);
         if (node is OOScopeMathNode) {
            CloseFormula();
            this.pChannelMath.CustomFunction = (OOScopeMathNode)node;
         } else {
            if (this.tipFormula == null) this.tipFormula = new ToolTip();
            this.tipFormula.Show(node as string, this.txtFormula, 0, this.txtFormula.Height, 4000);
            this.txtFormula.BackColor = System.Drawing.Color.MistyRose;
         }
      }

      protected void CloseFormula() {
         if (this.txtFormula == null) return;
         this.txtFormula.BackColor = System.Drawing.SystemColors.Window;
         this.txtFormula.Visible = false;
         OnEventConfig();
      }

      /// <summary>
      /// Unhooks from the channel and the draw style.
      /// </summary>
      protected void Cleanup() {
         if (this.pChannelMath != null) this.pChannelMath.EventConfig -= this.pEventConfig;
         if (this.pChannels != null && this.pChannels.DrawStyle != null) this.pChannels.DrawStyle.EventStyle -= this.pEventDrawStyle;
         if (this.tipFormula != null) { this.tipFormula.Dispose(); this.tipFormula = null; }
         this.pChannelMath = null;
         this.pChannel = null;
      }
   }
}
