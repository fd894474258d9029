/*
 * Presents one state of an OOLogic as a radio button. With fNegate false the button is checked
 * when Logic.Checked is true; with fNegate true it is checked when Logic.Checked is false. A click
 * calls Logic.Check only when it would move Logic toward the state this button stands for.
 * Logic.Event feeds back through OnEventLogic to update Checked. The constructor ends with
 * OnEventLogic so the initial check mark matches Logic.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOPwrRadio2 : RadioButton
    {
        public OOLogic Logic;
        public bool fNegate;
        public bool fUseNegate;
        public OODrawStyle DrawStyle;
        private SimpleEvent pEventLogic;
        private SimpleEvent pEventStyle;

        public OOPwrRadio2(OOLogic Logic, OODrawStyle DrawStyle, bool fNegate)
        {
            try
            {
                fUseNegate = true;
                this.fNegate = fNegate;
                this.Logic = Logic;
                this.DrawStyle = DrawStyle;

                string b;

                // The negated radio carries the Off text and the other the On text, so each label
                // names the state that clicking it selects.
                if (fNegate)
                {
                    b = Logic.TextOff;
                }
                else
                {
                    b = Logic.TextOn;
                }

                Text = b;
                AutoSize = false;
                Dock = DockStyle.Fill;

                if (fUseNegate)
                {
                    string a;

                    if (fNegate)
                    {
                        a = Logic.TextOff;
                    }
                    else
                    {
                        a = Logic.TextOn;
                    }

                    Text = a;
                }

                // Logic and DrawStyle are dereferenced without checks, so a null for either ends
                // in the base dispose and rethrow below.
                Logic.Tip(this);
                Click += OnEventClick;
                pEventLogic = new SimpleEvent(OnEventLogic);
                Logic.Event += pEventLogic;
                pEventStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += pEventStyle;
                OnEventLogic();
            }
            catch(System.Exception ex)
            {
                // On failure the base RadioButton is disposed without Destroy and the exception is
                // rethrown unchanged.
                base.Dispose(true);          
                throw;
            }
        }

        protected void OnEventClick(object o, EventArgs e)
        {
            // Toggles Logic only when the click should change its state. Example: with fNegate
            // true and Logic.Checked true, clicking the Off radio calls Check(); clicking it again
            // after the state changes does nothing.
            if ((!fUseNegate) || (fNegate && Logic.Checked) || ((!fNegate) && (!Logic.Checked)))
            {
                Logic.Check();
            }
        }

        protected void OnEventLogic()
        {
            string a;

            if (fUseNegate)
            {
                // Example: fNegate true with Logic.Checked false gives Checked true; fNegate false
                // with Logic.Checked false gives Checked false.
                Checked = (fNegate && !Logic.Checked) || (!fNegate && Logic.Checked);
            }
            else
            {
                Checked = Logic.Checked;
                if (Logic.Checked)
                {
                    a = Logic.TextOn;
                }
                else
                {
                    a = Logic.TextOff;
                }

                Text = a;
            }
        }

        protected override void Dispose(bool _disposing)
        {
            // The base disposal in finally runs even if Destroy throws.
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
