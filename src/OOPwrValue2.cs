/*
 * Shows a value for one channel and node of an OOPwrAcq inside an auto-sizing panel. A read-only
 * text box is docked left and a bordered label is docked right. The panel subscribes to the
 * acquisition's EventAcq and its draw style's EventStyle and calls both handlers once at the end,
 * so the first display does not wait for an event.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms; // in particular TextBox

    public partial class OOPwrValue2 : Panel
    {
        public int idxChannel;
        public int idxNode;
        public OOPwrAcq Power;

        public TextBox txt;
        public Label led;
        
        private SimpleEvent pEventAcq;
        private SimpleEvent pEventStyle;

        public OOPwrValue2(OOPwrAcq Power, int idxChannel, int idxNode)
        {
            try
            {
                this.Power = Power;
                this.idxChannel = idxChannel;
                this.idxNode = idxNode;

                txt = new TextBox();
                txt.TextAlign = HorizontalAlignment.Left;
                txt.BorderStyle = BorderStyle.FixedSingle;
                txt.Dock = DockStyle.Left;
                txt.ReadOnly = true;
                Padding margin = new Padding(0);
                txt.Margin = margin;

                led = new Label();
                led.Dock = DockStyle.Right;
                led.Text = "";
                margin = new Padding(0);
                led.Margin = margin;
                // Zoom scales any background image to fit the label while keeping its aspect
                // ratio.
                led.BackgroundImageLayout = ImageLayout.Zoom;
                led.BorderStyle = BorderStyle.FixedSingle;

                Dock = DockStyle.Left;
                margin = new Padding(3, 3, 0, 0);
                Margin = margin;
                Padding padding = new Padding(0);
                Padding = padding;
                Controls.Add(txt);
                Controls.Add(led);
                // AutoSize lets the panel grow to fit the extents of its two children.
                AutoSize = true;

                pEventAcq = new SimpleEvent(OnEventValue);
                Power.EventAcq += pEventAcq;
                pEventStyle = new SimpleEvent(OnEventDrawStyle);
                // Power and Power.DrawStyle are dereferenced without checks, so a null for either
                // sends the constructor into its dispose-and-rethrow path.
                Power.DrawStyle.EventStyle += pEventStyle;
                OnEventDrawStyle();
                OnEventValue();
            }
            catch (System.Exception ex)
            {
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool _disposing)
        {
            // The base disposal happens in finally even if Destroy throws.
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
