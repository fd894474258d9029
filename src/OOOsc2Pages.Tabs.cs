/*
 * Keeps the tabs in step with the page presets of pValue.pDatCfgPages in both directions. Preset
 * events rebuild the tab list through BindingListSync and then select the model's current index
 * through DoEvent. A tab chosen by the user stops the acquisition and writes the index back to the
 * model. The flag fmychange marks changes made by this code, so OnSelectedIndexChanged ignores
 * them. Every tab after the first draws a close mark, and a press and release on the same mark
 * removes that page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// One tab per page preset: tab 0 is the live buffer, the others kept acquisitions. The strip
    /// shows once there is a kept page; a kept page's tab carries a close mark.
    /// </summary>
    public partial class OOOsc2Pages {
        /// <summary>
        /// Set to true only around changes this code makes to the tabs or the selection, and
        /// cleared right after them.
        /// </summary>
        bool fmychange;

        void DoEventPreset() {
            // Adding or removing tabs can move SelectedIndex. The flag keeps those moves from
            // stopping the acquisition.
            fmychange = true;
            BindingListSync();
            fmychange = false;
            // The selection is set after the sync, so that a newly added tab already exists when
            // the model's index points to it.
            DoEvent();
        }

        void BindingListSync() {
            var rg = pValue.pDatCfgPages.Preset;
            // Tabs are removed from the end or appended, and then every tab is relabelled.
            // Removing a page in the middle therefore shifts names onto the existing tabs.
            while (TabCount > rg.Count)
                TabPages.RemoveAt(TabCount - 1);
            while (TabCount < rg.Count)
                TabPages.Add(new TabPage());
            for (int i = 0; i < TabCount; i++) {
                // Room is left after the name for the close mark.
                TabPages[i].Text = rg[i] + (i > 0 ? "     " : "");
                TabPages[i].ToolTipText = i > 0 ? pValue.pDatCfgPages.PageText(i) : "";
            }
            // With only the live buffer there is nothing to switch to, so the strip is hidden.
            Visible = rg.Count > 1;
        }

        void DoEventPresetAdd(string sz) {
            DoEventPreset();
        }

        void DoEventPresetRemove(string sz) {
            DoEventPreset();
        }

        void DoEvent() {
            int idx = pValue.pDatCfgPages.Index;
            // An index of -1, one beyond the tabs, or one that is already selected changes
            // nothing.
            if (idx < 0 || idx >= TabCount || idx == SelectedIndex) return;
            fmychange = true;
            SelectedIndex = idx;
            fmychange = false;
        }

        /// <summary>
        /// A tab picked by the user stops the acquisition and shows that page.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e) {
            base.OnSelectedIndexChanged(e);
            if (fmychange || pValue == null || SelectedIndex < 0) return;
            // Stop runs before the index is set, so the page is switched with the acquisition
            // halted.
            pValue.Stop();
            pValue.pDatCfgPages.Index = SelectedIndex;
        }

        protected override void CloseTab(int i) {
            if (pValue == null || i < 1) return;
            // Tab i removes page i - 1, so tab 1 maps to 0, and the i < 1 test keeps the live
            // buffer from being closed.
            pValue.pDatCfgPages.Remove(i - 1);
        }

        Rectangle CloseRect(int i) {
            Rectangle r = GetTabRect(i);
            // The mark sits 4 px inside the tab's right edge and is centred vertically. For
            // example, a right edge of 120 and an image width of 12 put it at x = 104.
            return new Rectangle(r.Right - imgClose.Width - 4, r.Top + (r.Height - imgClose.Height) / 2, imgClose.Width, imgClose.Height);
        }

        protected override void OnDrawItem(DrawItemEventArgs e) {
            base.OnDrawItem(e);
            if (e.Index < 0 || e.Index >= TabCount) return;
            Rectangle r = e.Bounds;
            bool fSel = e.Index == SelectedIndex;
            using (SolidBrush b = new SolidBrush(fSel ? SystemColors.Window : SystemColors.Control))
                e.Graphics.FillRectangle(b, r);
            string sz = TabPages[e.Index].Text.TrimEnd();
            // For kept pages, the text box is narrowed by the mark's width plus 6, so EndEllipsis
            // cuts the name before the mark.
            TextRenderer.DrawText(e.Graphics, sz, Font, new Rectangle(r.Left + 2, r.Top, r.Width - (e.Index > 0 ? imgClose.Width + 6 : 2), r.Height),
                SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (e.Index > 0 && imgClose != null)
                e.Graphics.DrawImage(imgClose, CloseRect(e.Index));
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            downindex = -1;
            // Tab 0 is skipped because it has no mark. downindex remembers which mark the press
            // hit, and -1 means none.
            for (int i = 1; i < TabCount; i++)
                if (CloseRect(i).Contains(e.Location)) downindex = i;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            // A tab closes only when the left button was pressed and released on the same mark.
            // downindex is reset so that a later release cannot reuse it, and TabCount is checked
            // again in case the tabs changed in between.
            int i = downindex;
            downindex = -1;
            if (i > 0 && i < TabCount && e.Button == MouseButtons.Left && CloseRect(i).Contains(e.Location))
                CloseTab(i);
        }

        void UnhookValue() {
            // Once pValue is null, OnSelectedIndexChanged and CloseTab both return at once.
            if (pValue == null) return;
            pValue.pDatCfgPages.EventPreset -= pEventPreset;
            pValue.pDatCfgPages.EventPresetAdd -= pEventPresetAdd;
            pValue.pDatCfgPages.EventPresetRemove -= pEventPresetRemove;
            pValue.pDatCfgPages.Event -= pEvent;
            pValue = null;
        }
    }
}
