/*
 * Lets the radio control follow the draw style's font. In Destroy, it detaches its click, logic
 * and style handlers before dropping both sources.
 */
namespace Instrumentation
{
    using System;

    public partial class OOPwrRadio2
    {
        private void OnEventDrawStyle()
        {
            // A style without a font leaves the current font in place.
            if (DrawStyle.Font != null)
            {
                Font = DrawStyle.Font;
            }
        }

        private void Destroy()
        {
            Click -= OnEventClick;
            if (Logic != null)
            {
                Logic.Event -= pEventLogic;
                Logic = null;
            }
            if (DrawStyle != null)
            {
                DrawStyle.EventStyle -= pEventStyle;
                DrawStyle = null;
            }
        }
    }
}
