/*
 * A toolbar combo box tied to an OOValue, with handler delegates for value, range and enabled
 * changes and an extra flag for its enabled state. Selection changes and loss of focus both run
 * CboSetGet, except that selection changes are skipped while fMyIndexChange is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    [System.ComponentModel.DesignerCategory("Code")] // Otherwise it keeps popping up a WinForm designer tab and moving code when clicking in code.
    public partial class ToolStripComboBox2 : ToolStripComboBox
    {
        public OOValue Value;
        public SimpleEvent pEvent;
        public SimpleEvent pEventMinMax;
        public SimpleEvent pEventEnabled;
        public bool iExtraEnabled;

        protected bool fMyIndexChange;
        protected bool fdirty;
        bool fMyChange;

        public ToolStripComboBox2()
        {
            // The handlers are created once and kept, so the same delegate objects can be attached
            // and detached.
            iExtraEnabled = true;
            pEvent = DoEvent;
            pEventMinMax = DoEventMinMax;
            pEventEnabled = DoEventEnabled;
        }

        public bool ExtraEnabled
        {
            get { return iExtraEnabled; }
            set
            {
                iExtraEnabled = value;
                DoEventEnabled();
                // Setting the flag reruns the enabled and range updates so the control reflects it
                // at once.
                DoEventMinMax();
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (fMyIndexChange)
                return;
            CboSetGet();
        }

        private void Dirty(bool f)
        {
            // A DropDownList has no typed text, so it is never marked dirty. Colors swap only when
            // the state changes, so a dirty box shows inverted colors and a clean one swaps them
            // back.
            if (DropDownStyle == ComboBoxStyle.DropDownList)
                f = false;
            if (fdirty == f)
                return;
            fdirty = f;
            Color clrTemp = ForeColor;
            ForeColor = BackColor;
            BackColor = clrTemp;
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            CboSetGet();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { Cleanup(); }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }
    }
}
