/*
 * Wraps a CheckBox around an OOLogic and an OODrawStyle, with an optional OODraw. Every
 * constructor calls Init, which attaches the tip and subscribes DoEvent to the logic's Event and
 * EventClick. Init also subscribes the style handler to the style and, when Draw is already set,
 * to its EventColor. It then pushes the current style and logic state into the control. User
 * changes flow back to Logic through OnEventCheckedChanged. The constructors differ only in the
 * alignment, sizing and margins they apply after Init.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public partial class OOChk : CheckBox
    {
        private OOLogic Logic;
        private OODrawStyle DrawStyle;
        private SimpleEvent EventDrawStyle;
        private SimpleEvent EventDoEvent;
        private OODraw Draw;

        public OOChk(OOLogic Logic, OODrawStyle DrawStyle, OODraw Draw, ContentAlignment checkAlign, bool ffill)
        {
            try
            {
                // Draw is stored before Init so Init can subscribe to its EventColor; the other
                // constructors leave Draw null and skip that subscription.
                this.Draw = Draw;

                Init(Logic, DrawStyle, false);
                CheckAlign = checkAlign;
                TextAlign = ContentAlignment.MiddleLeft;
                AutoSize = false;
                Dock = DockStyle.Fill;
                // Margins set here replace the uniform margin of 3 that Init assigns.
                Padding margin = new Padding(0,0,5,0);
                Margin = margin;
                Padding padding = new Padding(0, 0, 0, 0);
                this.Padding = padding;
            }
            catch (System.Exception ex)
            {
                // A failed Init disposes the base CheckBox directly, without Destroy, and
                // rethrows.
                base.Dispose(true);
                throw;
            }
        }
       

        public OOChk(OOLogic Logic, OODrawStyle DrawStyle, ContentAlignment  checkAlign, bool ffill)
        {
            try
            {
                Init(Logic, DrawStyle, false);
                CheckAlign = checkAlign;
                TextAlign = ContentAlignment.TopLeft;
                AutoSize = false;
                Dock = DockStyle.Fill;
                Padding margin = new Padding(3, 0, 0, 0);
                Margin = margin;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        public OOChk(OOLogic Logic, OODrawStyle DrawStyle, ContentAlignment checkAlign)
        {
            try
            {
                Init(Logic, DrawStyle, false);
                CheckAlign = checkAlign;
                TextAlign = ContentAlignment.TopLeft;
                AutoSize = false;
                Dock = DockStyle.Fill;
                Padding margin = new Padding(3, 0, 0, 0);
                Margin = margin;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }
        public OOChk(OOLogic Logic, OODrawStyle DrawStyle)
        {
            try
            {
                Init(Logic, DrawStyle, false);
                // The plain constructors size the box to its content instead of filling the cell.
                AutoSize = true;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        public OOChk(OOLogic Logic, OODrawStyle DrawStyle, bool fbutton, Padding margin)
        {
            try
            {
                Init(Logic, DrawStyle, fbutton);
                AutoSize = true;
                this.Margin = margin;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        public OOChk(OOLogic Logic, OODrawStyle DrawStyle, bool fbutton)
        {
            try
            {
                Init(Logic, DrawStyle, fbutton);
                AutoSize = true;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        private void Init(OOLogic Logic, OODrawStyle DrawStyle, bool fbutton)
        {
            this.DrawStyle = DrawStyle;
            this.Logic = Logic;
            Logic.Tip(this);
             
                
			
            // fbutton turns the box into a toggle button docked to the top instead of a plain
            // check box.
            if (fbutton)
            {
				Dock = DockStyle.Top;
                Appearance = Appearance.Button;
            }
            Padding margin = new Padding(3);
            Margin = margin;

            if (DrawStyle != null)
            {
                EventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += EventDrawStyle;
            }

            if (Draw != null)
            {
                Draw.EventColor += EventDrawStyle;
            }

            // One delegate serves both logic events, so a state change and a click refresh the
            // control the same way.
            EventDoEvent = new SimpleEvent(DoEvent);
            Logic.Event += EventDoEvent;
            Logic.EventClick += EventDoEvent;
            CheckedChanged += OnEventCheckedChanged;
            Color a = SystemColors.Control;
            BackColor = a;
            // Style and logic state are applied at the end, after all subscriptions, so the
            // control starts in step with Logic.
            OnEventDrawStyle();
            DoEvent();
        }


        private void OnEventCheckedChanged(object o, EventArgs e)
        {
            // An indeterminate box sets Logic.Indeterminate; otherwise Logic.Checked copies
            // Checked. Example: unchecking the box writes Logic.Checked = false.
            if (CheckState == System.Windows.Forms.CheckState.Indeterminate)
            {
                Logic.Indeterminate = true;
            }
            else
            {
                Logic.Checked = Checked;
            }
        }

        protected override void Dispose(bool _disposing)
        {
            // The base disposal in finally runs even when Destroy throws; the finalizer path calls
            // only the base.
            if (_disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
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
