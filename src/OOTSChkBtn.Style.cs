/*
 * Sets the hosted button's font from the draw style when both exist, and on teardown detaches the
 * style handler and drops the style.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OOTSChkBtn
    {
        void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
                btn.Font = DrawStyle.Font;
        }

        void Destroy()
        {
            if (DrawStyle != null && pEventDrawStyle != null)
                DrawStyle.EventStyle -= pEventDrawStyle;
            DrawStyle = null;
        }
    }
}
