using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class ToolStripComboBox2 : IMessageFilter
    {
        /// <summary>
        /// Binds the box to v, as ComboBox2.SetValue does. Passing null unbinds it.
        /// </summary>
        public void SetValue(OOValue v)
        {
            if (Value != null)
            {
                Value.Event -= pEvent;
                Value.EventMinMax -= pEventMinMax;
                Value.EventEnabled -= pEventEnabled;
                Application.RemoveMessageFilter(this);
            }
            Value = v;
            if (Value == null)
                return;

            Application.AddMessageFilter(this);
            Value.Tip(this);
            Value.Event += pEvent;
            Value.EventMinMax += pEventMinMax;
            Value.EventEnabled += pEventEnabled;
            DropDownStyle = (Value.Style == TValueStyle.Preset || Value.ReadOnly) ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            if (Value.TextWidth > 0)
                DropDownWidth = Value.TextWidth;
            DoEventEnabled();
            DoEventMinMax();
        }

        /// <summary>
        /// Shows the value's text: its entry in the list, or the text itself when no entry matches.
        /// </summary>
        public void DoEvent()
        {
            if (Value == null)
                return;

            fMyChange = true;
            fMyIndexChange = true;
            try
            {
                int i;
                string sz = Value.Text;
                if (Value.Style == TValueStyle.Preset)
                    i = (Value.Index >= 0 && Value.Index < Items.Count) ? Value.Index : -1;
                else
                    i = ComboBox.FindStringExact(sz);
                if (SelectedIndex != i)
                    SelectedIndex = i;
                if (i < 0 && DropDownStyle != ComboBoxStyle.DropDownList && Text != sz)
                    Text = sz;
            }
            finally
            {
                fMyIndexChange = false;
                fMyChange = false;
            }
            Dirty(false);
        }

        /// <summary>
        /// Fills the list again from the value's presets and shows the value.
        /// </summary>
        public void DoEventMinMax()
        {
            if (Value == null)
                return;

            fMyChange = true;
            fMyIndexChange = true;
            try
            {
                BeginUpdate();
                Items.Clear();
                foreach (string sz in Value.Preset)
                    Items.Add(sz);
                EndUpdate();
            }
            finally
            {
                fMyIndexChange = false;
                fMyChange = false;
            }
            DoEvent();
        }

        public void DoEventEnabled()
        {
            bool f = iExtraEnabled && (Value == null || (Value.Enabled && !Value.ReadOnly));
            if (Enabled != f)
                Enabled = f;
        }

        /// <summary>
        /// Hands the chosen entry or the typed text to the value and shows what the value made of
        /// it. Text the value can't read is dropped and the value's own text comes back.
        /// </summary>
        protected void CboSetGet()
        {
            if (Value == null || fMyChange)
                return;

            try
            {
                if (!fdirty && SelectedIndex >= 0)
                {
                    if (Value.Style == TValueStyle.Preset)
                        Value.Index = SelectedIndex;
                    else
                        Value.Text = (string)Items[SelectedIndex];
                }
                else if (fdirty)
                    Value.Text = Text;
            }
            catch (Exception)
            {
            }
            DoEvent();
        }

        protected override void OnTextUpdate(EventArgs e)
        {
            base.OnTextUpdate(e);
            if (!fMyChange)
                Dirty(true);
        }

        /// <summary>
        /// A typed value has no entry of its own: before a step (Down when fDown, else Up) the list
        /// is set, unseen, on the entry next to the value against the step, so the step lands on
        /// the next entry in the step's direction.
        /// </summary>
        void StepFrom(bool fDown)
        {
            if (Value == null || SelectedIndex >= 0 || DroppedDown || Value.Style == TValueStyle.Preset)
                return;

            float f = Value.FindIndex;
            fMyChange = true;
            fMyIndexChange = true;
            SelectedIndex = (int)(fDown ? Math.Floor(f) : Math.Ceiling(f));
            fMyIndexChange = false;
            fMyChange = false;
        }

        /// <summary>
        /// The hosted box steps on Up, Down (WM_KEYDOWN) and the wheel (WM_MOUSEWHEEL) before its
        /// host hears of them, so the step from a typed value is prepared here, as the message
        /// comes.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (!ComboBox.IsHandleCreated || m.HWnd != ComboBox.Handle)
                return false;
            if (m.Msg == 0x100 && ((Keys)(int)m.WParam == Keys.Down || (Keys)(int)m.WParam == Keys.Up))
                StepFrom((Keys)(int)m.WParam == Keys.Down);
            else if (m.Msg == 0x20A)
                StepFrom((int)m.WParam < 0);
            return false;
        }

        /// <summary>
        /// Enter applies the typed text and Escape drops it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter)
            {
                CboSetGet();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape && fdirty)
            {
                DoEvent();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lets go of the bound value's events.
        /// </summary>
        void Cleanup()
        {
            SetValue(null);
        }
    }
}
