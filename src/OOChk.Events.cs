namespace Instrumentation
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public partial class OOChk
    {
        /// <summary>
        /// The style's font, and with a Draw its colour as background and the matching text colour.
        /// </summary>
        private void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
            {
                Font = DrawStyle.Font;
            }
            if (Draw != null)
            {
                BackColor = Draw.Color;
                ForeColor = Draw.ForeColor;
            }
        }

        /// <summary>
        /// Shows Logic: its text (the on, off or in-between text) and its state.
        /// </summary>
        private void DoEvent()
        {
            if (Logic == null)
            {
                return;
            }
            Text = Logic.Text;
            CheckState cs = Logic.Indeterminate ? CheckState.Indeterminate : (Logic.Checked ? CheckState.Checked : CheckState.Unchecked);
            if (CheckState != cs)
            {
                CheckState = cs;
            }
            Enabled = Logic.Enabled;
        }

        private void Destroy()
        {
            CheckedChanged -= OnEventCheckedChanged;
            if (Logic != null && EventDoEvent != null)
            {
                Logic.Event -= EventDoEvent;
                Logic.EventClick -= EventDoEvent;
            }
            if (DrawStyle != null && EventDrawStyle != null)
            {
                DrawStyle.EventStyle -= EventDrawStyle;
            }
            if (Draw != null && EventDrawStyle != null)
            {
                Draw.EventColor -= EventDrawStyle;
            }
            Logic = null;
            DrawStyle = null;
            Draw = null;
        }
    }
}
