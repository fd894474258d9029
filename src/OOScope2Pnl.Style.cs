/*
 * Two tool-strip button types share one pattern. Each takes the draw style's font when the style
 * changes. On teardown, each detaches its style, logic and click handlers and drops both sources.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOTSButton
    {
        void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
                this.Font = DrawStyle.Font;
        }

        void DestroyStuff()
        {
            // Each unhook runs only when both the source and the handler exist, so teardown also
            // works on a partly built button.
            if (DrawStyle != null && EventDrawStyle != null)
                DrawStyle.EventStyle -= EventDrawStyle;
            if (pLogic != null && EventDoEvent != null)
                pLogic.Event -= EventDoEvent;
            this.Click -= OnEventClick;
            DrawStyle = null;
            pLogic = null;
        }
    }

    public partial class OOTSBtn
    {
        void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
                this.Font = DrawStyle.Font;
            // The stored width is applied again after each style change.
            this.Width = width;
        }

        void DestroyStuff()
        {
            if (DrawStyle != null && EventDrawStyle != null)
                DrawStyle.EventStyle -= EventDrawStyle;
            if (pLogic != null && EventDoEvent != null)
                pLogic.Event -= EventDoEvent;
            this.Click -= OnEventClick;
            DrawStyle = null;
            pLogic = null;
        }
    }
}
