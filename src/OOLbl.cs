/*
 * Wraps a Label that can follow an OODrawStyle and an OODraw. Init subscribes the style handler to
 * the style. SetValue then attaches the same handler to the draw's EventColor, sets the text and
 * restyles. The constructors afterwards adjust margin, docking or border.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public partial class OOLbl : Label
    {
        private OODrawStyle DrawStyle;
        private SimpleEvent pEventDrawStyle;
        private OODraw Draw;

        public OOLbl(OODrawStyle DrawStyle, OODraw Draw)
        {
            try
            {
                Init("", ContentAlignment.MiddleCenter, DrawStyle, Draw);
                Padding a = new Padding(1, 2, 1, 3);
                Margin = a;
                Dock = DockStyle.Fill;
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }

        public OOLbl(string Text, ContentAlignment Align, OODrawStyle DrawStyle, OODraw Draw)
        {
            try
            {
                Init(Text, Align, DrawStyle, Draw);
                Padding a = new Padding(3, 3, 0, 0);
                Margin = a;
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        public OOLbl(string Text, ContentAlignment Align, OODrawStyle DrawStyle)
        {
            try
            {
                Init(Text, Align, DrawStyle, null);
                // SetValue returns before assigning Text when Draw is null, so constructors
                // without a Draw set Text themselves.
                this.Text = Text;
                Padding a = new Padding(3, 3, 0, 0);
                Margin = a;
                BorderStyle = BorderStyle.FixedSingle;
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }

        public OOLbl(string Text, ContentAlignment Align)
        {
            try
            {
                Init(Text, Align, null, null);
                this.Text = Text;

            }
            catch (System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }
        private void Init(string Text, ContentAlignment Align, OODrawStyle DrawStyle, OODraw Draw)
        {
            this.DrawStyle = DrawStyle;
            // pEventDrawStyle stays null when there is no style, which makes SetValue's later
            // subscribe and unsubscribe steps do nothing.
            if (DrawStyle != null)
            {
                pEventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                DrawStyle.EventStyle += pEventDrawStyle;
            }

            SetValue(Text, Draw);            
            TextAlign = Align;  
            AutoSize = false;
            
            Dock = DockStyle.Fill;
            // This margin of 3 is overwritten by every constructor except the one taking only text
            // and alignment.
            Padding a = new Padding(3);
            Margin = a;
        }

        public void SetValue(string Text, OODraw Draw)
        {
            // The handler moves from the old Draw to the new one, so only the latest Draw's
            // EventColor restyles this label. Example: SetValue("a", d1) then SetValue("b", d2)
            // leaves it hooked to d2 only.
            if (this.Draw != null && pEventDrawStyle != null)
            {
                this.Draw.EventColor -= pEventDrawStyle;
            }

            this.Draw = Draw;
            // A null Draw detaches the handler and returns early, leaving Text and appearance
            // unchanged.
            if (Draw == null)
            {
                return;
            }

            Draw.EventColor += pEventDrawStyle;
            this.Text = Text;
            OnEventDrawStyle();
        }

        protected override void Dispose(bool _disposing)
        {
            // Destroy runs inside try so the base disposal still happens if it throws.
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
