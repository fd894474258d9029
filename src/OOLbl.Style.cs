namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOLbl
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

        private void Destroy()
        {
            if (DrawStyle != null && pEventDrawStyle != null)
            {
                DrawStyle.EventStyle -= pEventDrawStyle;
            }
            if (Draw != null && pEventDrawStyle != null)
            {
                Draw.EventColor -= pEventDrawStyle;
            }
            DrawStyle = null;
            Draw = null;
        }
    }
}
