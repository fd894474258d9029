/*
 * Per-item handlers for a set of tool strip items. The style handlers keep a fixed width and
 * follow the draw style's font. Each DestroyStuff detaches what its item subscribed to and drops
 * the references, so a later call finds nothing left to undo. OOTSLogic binds a menu item to a
 * logic value: the value's enabled and checked states flow into the item, and a click flows back
 * into the value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOTSLabel
    {
        /// <summary>
        /// The item keeps its fixed width and takes the style's font; without a style it keeps
        /// its own font.
        /// </summary>
        void OnEventDrawStyle()
        {
            // The width is applied before the style check, so a positive cWidth holds even when no
            // style or font is set.
            if (cWidth > 0)
                this.Width = cWidth;
            if (DrawStyle == null || DrawStyle.Font == null)
                return;
            this.Font = DrawStyle.Font;
        }

        void DestroyStuff()
        {
            // Both references are checked because the handler may not exist or may not be
            // attached; the style is dropped afterwards so the handler is not removed twice.
            if (DrawStyle != null && pEventDrawStyle != null)
                DrawStyle.EventStyle -= pEventDrawStyle;
            DrawStyle = null;
        }
    }

    public partial class OOTSButton2
    {
        void OnEventDrawStyle()
        {
            if (cWidth > 0)
                this.Width = cWidth;
            if (DrawStyle == null || DrawStyle.Font == null)
                return;
            this.Font = DrawStyle.Font;
        }

        void DestroyStuff()
        {
            if (DrawStyle != null && pEventDrawStyle != null)
                DrawStyle.EventStyle -= pEventDrawStyle;
            DrawStyle = null;
        }
    }

    public partial class OOTSCombo
    {
        void OnEventDrawStyle()
        {
            if (cWidth > 0)
                this.Width = cWidth;
            if (DrawStyle == null || DrawStyle.Font == null)
                return;
            this.Font = DrawStyle.Font;
        }

        void DestroyStuff()
        {
            if (DrawStyle != null && EventDrawStyle != null)
                DrawStyle.EventStyle -= EventDrawStyle;
            DrawStyle = null;
        }
    }

    public partial class OOTSCheckBox
    {
        void DestroyStuff()
        {
            // A new delegate for the same method and target compares equal to the one added, so
            // this removes the handler from chk.
            if (chk != null)
                chk.CheckedChanged -= new EventHandler(OnCheckedChanged);
            CheckedChanged = null;
        }
    }

    public partial class UCTSTrack
    {
        /// <summary>
        /// The hosted slider is disposed with the host; here it only lets go of its value.
        /// </summary>
        void DestroyStuff()
        {
            if (track != null)
                track.SetValue(null);
            CheckedChanged = null;
        }
    }

    public partial class OOTSLogic
    {
        /// <summary>
        /// A menu item that shows v as a check mark; a click flips v.
        /// </summary>
        public OOTSLogic(OOLogic v)
        {
            pEventEnabled = new SimpleEvent(OnEventEnabled);
            pEventChecked = new SimpleEvent(OnEventChecked);
            // The item never toggles itself; Checked comes only from the value through
            // OnEventChecked.
            this.CheckOnClick = false;
            SetValue(v);
        }

        void OnEventEnabled()
        {
            if (Value != null)
                this.Enabled = Value.Enabled;
        }

        void OnEventChecked()
        {
            if (Value != null)
                this.Checked = Value.Checked;
        }

        protected override void OnClick(EventArgs e)
        {
            // Click handlers run first. With no value bound the click ends there; otherwise Check
            // runs on the value before Click.
            base.OnClick(e);
            if (Value == null)
                return;
            Value.Check();
            Value.Click();
        }

        void DestroyStuff()
        {
            SetValue(null);
        }
    }
}
