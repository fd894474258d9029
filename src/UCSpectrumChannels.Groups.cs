/*
 * Drives the spectrum side strip and its groups. The channels strip sizes itself to a fixed scaled
 * width and offers an add menu that opens the first closed trace, either reading input 1 or
 * holding a copy of another trace's data. Each group answers style events by recolouring its
 * swatches and resizing to the font, then raises a size event that the strip answers by laying
 * itself out again. The channel, frequency and level groups copy model state into their controls
 * and write user changes back to Ctrl. Each Dispose... method unhooks the handlers it registered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCSpectrumChannels
    {
        /// <summary>The strip is as wide as its widest group; the groups of closed traces are hidden.</summary>
        private void OnEventSize()
        {
            // fmyeventsize blocks re-entry, since the layout done here can raise the size event
            // again while it is running.
            if (fmyeventsize || tlp == null) return;
            fmyeventsize = true;
            // The width is 200 pixels at 96 dpi scaled to the screen's dpi (250 at 120 dpi), plus
            // room for the vertical scroll bar.
            Width = Utils.dpi * 200 / 96 + SystemInformation.VerticalScrollBarWidth;
            AutoScroll = true;
            tlp.PerformLayout();
            fmyeventsize = false;
        }

        private void OnEventStyle()
        {
            BackColor = SystemColors.Control;
            Invalidate(true);
        }

        private void pnlLogo_Click(object o, EventArgs e)
        {
            Utils.GoToHomePage();
        }

        private void btnAdd_MouseDown(object o, MouseEventArgs e)
        {
            // The menu opens just below the button, on mouse down.
            ctxAdd.Show(btnAdd, new Point(0, btnAdd.Height));
        }

        /// <summary>The reference list offers the traces that hold data.</summary>
        private void ctxAdd_Opening(object o, System.ComponentModel.CancelEventArgs e)
        {
            // Rebuilding the presets would lose the typed text, so it is saved and put back
            // afterwards.
            string sz = Ref.Text;
            Ref.PresetClear();
            for (int i = 0; i < Ctrl.Channel.Length; i++)
                if (Ctrl.Channel[i].Enabled && Ctrl.Channel[i].DMag != null)
                    Ref.PresetAdd(Ctrl.Channel[i].Name);
            Ref.Text = sz;
            // Item 0 (a new trace) needs a free trace; item 4 (a reference) also needs at least
            // one trace with data to copy.
            bool fFree = FreeTrace() >= 0;
            ctxAdd.Items[0].Enabled = fFree;
            ctxAdd.Items[4].Enabled = fFree && Ref.Preset.Count != 0;
        }

        /// <summary>The first closed trace, or -1 when every trace is in use.</summary>
        private int FreeTrace()
        {
            for (int i = 0; i < Ctrl.Channel.Length; i++)
                if (!Ctrl.Channel[i].Enabled) return i;
            return -1;
        }

        /// <summary>
        /// A normal trace reads input 1; a reference trace holds a copy of the chosen trace's data.
        /// </summary>
        private void ctxAdd_ItimeClicked(object o, ToolStripItemClickedEventArgs e)
        {
            int idx = ctxAdd.Items.IndexOf(e.ClickedItem);
            // Only items 0 and 4 add a trace; other menu items are left alone here.
            if (idx != 0 && idx != 4) return;
            int i = FreeTrace();
            if (i < 0) return;
            OOSpectrumChannel ch = Ctrl.Channel[i];
            if (idx == 0)
            {
                ch.Channel.Text = "1";
            }
            else
            {
                OOSpectrumChannel src = null;
                for (int j = 0; j < Ctrl.Channel.Length; j++)
                    if (Ctrl.Channel[j].Name == Ref.Text && Ctrl.Channel[j].DMag != null) src = Ctrl.Channel[j];
                // If no trace matches, the free trace stays closed.
                if (src == null) return;
                ch.Channel.Text = "Hold";
                ch.CopyData(src);
            }
            // The trace is switched on only after its source is set, then brought to the front,
            // and the menu is closed.
            ch.Checked = true;
            ch.Enabled = true;
            Ctrl.BringToFront(i);
            ctxAdd.Close();
        }

        private void DisposeChannels()
        {
            // The style handler is removed before Ctrl is dropped.
            if (Ctrl != null && pEventStyle != null) Ctrl.Conf.DrawStyle.EventStyle -= pEventStyle;
            ctxAdd.Dispose();
            Ctrl = null;
        }
    }

    public abstract partial class UCSpectrumGroup
    {
        /// <summary>The group is as tall as its header and rows, a row per setting at the font's height.</summary>
        protected virtual void DoEventStyle()
        {
            if (tlp == null) return;
            Font f = Ctrl.Conf.DrawStyle.Font;
            tsOpt.Height = f.Height + 8;
            // The header is 8 pixels taller than the font, and every control after the first adds
            // a row 10 pixels taller. With a font 13 pixels high and 4 controls: 21 + 3 × 23 = 90,
            // plus the padding.
            Height = tsOpt.Height + (tlp.Controls.Count - 1) * (f.Height + 10) + Padding.Vertical;
            RaiseEventSize();
        }

        private void ctxOpt_Closing(object o, ToolStripDropDownClosingEventArgs e)
        {
            // A click on a combo box inside the menu keeps it open.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) e.Cancel = true;
        }

        protected static Color PickColor(IWin32Window owner, Color c)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = c;
                // On cancel the colour passed in is returned unchanged.
                return dlg.ShowDialog(owner) == DialogResult.OK ? dlg.Color : c;
            }
        }

        protected static void Swatch(Bitmap bmp, Color c)
        {
            if (bmp == null) return;
            // The whole bitmap is filled with one colour; a null bitmap is skipped.
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(c);
        }

        private void DisposeGroup()
        {
            // The same delegate was hooked to both the style and the colour events, so it is
            // removed from both.
            if (Ctrl != null && pEventStyle != null)
            {
                Ctrl.Conf.DrawStyle.EventStyle -= pEventStyle;
                Ctrl.EventColor -= pEventStyle;
            }
            if (ctxOpt != null) ctxOpt.Dispose();
        }
    }

    public partial class UCSpectrumChannel
    {
        protected override void DoEventStyle()
        {
            OOSpectrumChannel ch = Ctrl.Channel[Index];
            Swatch(bmpColor, ch.Draw.Color);
            // The check box text is drawn in the trace colour as well.
            chkEnable.chk.ForeColor = ch.Draw.Color;
            base.DoEventStyle();
        }

        /// <summary>A closed trace hides its group; an open one shows it.</summary>
        private void DoEventEnabled()
        {
            // Visibility follows Enabled, and the size event lets the strip lay itself out again
            // without the hidden group.
            Visible = Ctrl.Channel[Index].Enabled;
            RaiseEventSize();
        }

        private void DoEventChecked()
        {
            // The box is set only when it differs, so the box and the model do not keep feeding
            // each other through ChkCheckedChanged.
            if (chkEnable.Checked != Ctrl.Channel[Index].Checked)
                chkEnable.Checked = Ctrl.Channel[Index].Checked;
        }

        protected override void ChkCheckedChanged()
        {
            Ctrl.Channel[Index].Checked = chkEnable.Checked;
        }

        private void DoEventAverage()
        {
            cboAverageSize.Visible = Ctrl.Channel[Index].AverageSize.Enabled;
        }

        private void DoClose(object o, EventArgs e)
        {
            // Closing only clears Enabled, which makes the trace free again for FreeTrace.
            Ctrl.Channel[Index].Enabled = false;
        }

        /// <summary>Choosing the trace's source brings the trace to the front.</summary>
        private void DoSelect(object o, EventArgs e)
        {
            Ctrl.BringToFront(Index);
        }

        protected override void OnColorClick(object o, EventArgs e)
        {
            OOSpectrumChannel ch = Ctrl.Channel[Index];
            ch.Draw.Color = PickColor(FindForm(), ch.Draw.Color);
            // Raising the style event afterwards makes every listener redraw with the new colour.
            Ctrl.Conf.DrawStyle.DoEventStyle();
        }

        private void DisposeChannel()
        {
            if (Ctrl == null) return;
            Ctrl.Channel[Index].Event -= pEventChecked;
            Ctrl.Channel[Index].EventEnabled -= pEventEnabled;
            Ctrl.Channel[Index].Average.Event -= pEventAverage;
        }
    }

    public partial class UCSpectrumFreq
    {
        /// <summary>Center/Span shows center and span in the two rows, Start/Stop the start and stop.</summary>
        private void DoEventFreqMode()
        {
            // FreqMode index 0 is Center/Span; the same two boxes show either pair.
            bool fCenter = Ctrl.Conf.FreqMode.Index == 0;
            cboStart.SetValue(fCenter ? Ctrl.Conf.FreqCenter : Ctrl.Conf.FreqStart);
            cboStop.SetValue(fCenter ? Ctrl.Conf.FreqSpan : Ctrl.Conf.FreqStop);
        }

        private void DoEventFreqTrack()
        {
            // The tracking choice is enabled only when there is more than one preset to pick from.
            cboTrack.Enabled = Ctrl.Conf.FreqTrack.Preset.Count > 1;
        }

        private void DisposeFreq()
        {
            if (Ctrl == null) return;
            Ctrl.Conf.FreqMode.Event -= DoEventFreqMode;
            Ctrl.Conf.FreqTrack.Event -= DoEventFreqTrack;
            Ctrl = null;
        }
    }

    public partial class UCSpectrumLevel
    {
        protected override void DoEventStyle()
        {
            Swatch(bmpColor, Ctrl.Conf.DrawText.Color);
            Swatch(bmpColorBack, Ctrl.Conf.DrawBack.Color);
            Swatch(bmpColorAxis, Ctrl.Conf.DrawAxis.Color);
            base.DoEventStyle();
        }

        private void OnAutoScaleClick(object o, EventArgs e)
        {
            Ctrl.AutoScale();
        }

        private void OnMagRefEnabled()
        {
            cboMagRef.Enabled = Ctrl.Conf.MagRef.Enabled;
        }

        protected override void OnColorClick(object o, EventArgs e)
        {
            // The sender decides which draw setting changes: the back button, the axis button, or
            // otherwise the text.
            OODraw d = o == btnColorBack ? Ctrl.Conf.DrawBack : o == btnColorAxis ? Ctrl.Conf.DrawAxis : Ctrl.Conf.DrawText;
            d.Color = PickColor(FindForm(), d.Color);
            Ctrl.Conf.DrawStyle.DoEventStyle();
        }

        private void DisposeLevel()
        {
            if (Ctrl != null) Ctrl.Conf.MagRef.EventEnabled -= OnMagRefEnabled;
        }
    }
}
