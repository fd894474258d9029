/*
 * Toolbar and menu items keep their look in step with an optional OODrawStyle. When a style is
 * given, they add a style handler to its EventStyle and then call that handler once. The
 * value-bound items attach to an OOValue or OOLogic through SetValue. The hosted items wrap a
 * CheckBox or a UCTrack, exposing the checkbox change as a parameterless event and passing values
 * through to the track. Each item disposes by running DestroyStuff before base disposal.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace Instrumentation
{
    public partial class OOTSLabel : ToolStripLabel
    {
        OODrawStyle DrawStyle;
        SimpleEvent pEventDrawStyle;

        int cWidth;

        public OOTSLabel(String sz, OODrawStyle DrawStyle, int cWidth)
            : base(sz)
        {
             // Both constructors forward to Init. This one passes a null tip, so no tip is
             // registered.
             Init(sz, DrawStyle, cWidth, null);
        }
        public OOTSLabel(String sz, OODrawStyle DrawStyle, int cWidth, string szTip)
            : base(sz)
        {
            Init(sz, DrawStyle, cWidth, szTip);
        }
        private void Init(String sz, OODrawStyle DrawStyle, int cWidth, string szTip)
        {
            this.DrawStyle = DrawStyle;
            this.cWidth = cWidth;

            // A tip is registered only when it is non-null and non-empty.
            if (!string.IsNullOrEmpty(szTip))
                Utils.Helper.Add(this, szTip);

            this.AutoSize = false;
            this.TextAlign = ContentAlignment.MiddleLeft;

            // DrawStyle is optional. When it is null nothing is subscribed, but OnEventDrawStyle
            // is still called below with DrawStyle null.
            if (DrawStyle != null) {
                pEventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += pEventDrawStyle;
            }
            OnEventDrawStyle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    public partial class OOTSButton2 : ToolStripButton
    {
        OODrawStyle DrawStyle;
        SimpleEvent pEventDrawStyle;

        int cWidth;
        string szOn, szOff;
        Image imgOn, imgOff;

        public OOTSButton2(string szOn, string szOff, Image imgOn, Image imgOff, OODrawStyle DrawStyle, int cWidth)
            : base(szOff, imgOff)
        {
            this.DrawStyle = DrawStyle;
            this.cWidth = cWidth;

            this.szOn = szOn;
            this.szOff = szOff;
            this.imgOn = imgOn;
            this.imgOff = imgOff;

            this.AutoSize = false;
            this.TextAlign = ContentAlignment.MiddleLeft;
            this.ImageAlign = ContentAlignment.MiddleLeft;
            // CheckOnClick makes each click invert Checked, which leads to OnCheckedChanged.
            this.CheckOnClick = true;

            if (DrawStyle != null) {
                pEventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += pEventDrawStyle;
            }
            OnEventDrawStyle();
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            // Text and image are swapped before the base call raises CheckedChanged, so listeners
            // already see the new state.
            this.Text = (this.Checked ? szOn : szOff);
            this.Image = (this.Checked ? imgOn : imgOff);
            base.OnCheckedChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    public partial class OOTSCombo : ToolStripComboBox2
    {
        OODrawStyle DrawStyle;
        SimpleEvent EventDrawStyle;

        int cWidth;

        public OOTSCombo(OOValue pValue, OODrawStyle DrawStyle, int cWidth)
        {
            Init(pValue, DrawStyle, cWidth);
        }
        public OOTSCombo(OOValue pValue, OODrawStyle DrawStyle)
        {
            // Without an explicit width, the combo is 60 wide.
            Init(pValue, DrawStyle, 60);
        }

        public void Init(OOValue pValue, OODrawStyle DrawStyle, int cWidth)
        {
            this.DrawStyle = DrawStyle;
            this.cWidth = cWidth;
            this.AutoSize = false;
            this.Width = cWidth;

            if (DrawStyle != null) EventDrawStyle = new SimpleEvent(OnEventDrawStyle);
            if (DrawStyle != null) DrawStyle.EventStyle += EventDrawStyle;
            OnEventDrawStyle();

            // The value is bound last, after the width and style are in place.
            SetValue(pValue);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    public partial class OOTSCheckBox : ToolStripControlHost
    {
        public event SimpleEvent CheckedChanged;
        public CheckBox chk;

        public OOTSCheckBox(string szText) : base(new CheckBox()) {

            // chk is the same CheckBox instance created in the base constructor call.
            chk = Control as CheckBox;
            chk.Text = szText;
            this.AutoSize = true;
            chk.AutoSize = true;
            chk.CheckedChanged += new EventHandler(OnCheckedChanged);
        }

        public bool Checked {
            get { return chk.Checked; }
            set { chk.Checked = value; }
        }

        /// <summary>
        /// CheckBox raises CheckedChanged for code changes too, so setting Checked also fires this
        /// event.
        /// </summary>
        void OnCheckedChanged(Object o, EventArgs e) {
            if (CheckedChanged != null) CheckedChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    public partial class UCTSTrack : ToolStripControlHost
    {
        public event SimpleEvent CheckedChanged;
        public UCTrack track;

        public UCTSTrack(OOValue p) : base(new UCTrack(p)) {

            track = Control as UCTrack;
            // The hosted track is capped at 200 by 22.
            track.MaximumSize = new Size(200, 22);
        }

        public void SetValue(OOValue p) {
            track.SetValue(p);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    public partial class OOTSLogic : ToolStripMenuItem
    {
        public SimpleEvent pEventEnabled;
        public SimpleEvent pEventChecked;

        public OOLogic Value;

        /// <summary>
        /// Handlers are first removed from the previous value, then added to the new one. Passing
        /// the same value twice therefore leaves one subscription, not two. If a handler field is
        /// null, adding it is a no-op.
        /// </summary>
        public void SetValue(OOLogic v)
        {
            if (Value != null) {
                if (pEventEnabled != null) Value.EventEnabled -= pEventEnabled;
                if (pEventChecked != null) Value.Event -= pEventChecked;
            }

            Value = v;

            // Text is cleared first, so a null value leaves a blank item that holds no
            // subscriptions.
            this.Text = "";
            if (Value == null) return;

            this.Text = v.Name;
            Value.Tip(this);

            Value.EventEnabled += pEventEnabled;
            Value.Event += pEventChecked;

            // Both handlers run right away so the item shows the new value's state without waiting
            // for its events.
            OnEventEnabled();
            OnEventChecked();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
