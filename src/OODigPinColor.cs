using System;
using System.ComponentModel;
using System.Drawing;

namespace Instrumentation
{
    /// <summary>
    /// One colour of a signal, a bus or a bus pin in the options' colour list (OODigColors): its
    /// background, or with alt its foreground. The category is the channel, so a bus's pins are
    /// listed under it; a change repaints the views.
    /// </summary>
    public class OODigPinColor : PropertyDescriptor
    {
        private OODigChannels channels;
        private OODigChannel channel;
        private OODigPin pin;
        private bool alt;

        public OODigPinColor(OODigChannels channels, OODigChannel channel, OODigPin pin, bool alt)
            : base((pin == channel ? channel.Name : channel.Name + " " + pin.Name) + (alt ? " foreground" : " background"), null)
        {
            this.channels = channels;
            this.channel = channel;
            this.pin = pin;
            this.alt = alt;
        }

        public override string Category { get { return channel.Name; } }

        public override Type ComponentType { get { return typeof(ICustomTypeDescriptor); } }

        public override bool IsReadOnly { get { return false; } }

        public override Type PropertyType { get { return typeof(Color); } }

        public override bool CanResetValue(object component) { return false; }

        public override void ResetValue(object component) { }

        public override bool ShouldSerializeValue(object component) { return false; }

        public override object GetValue(object component)
        {
            return alt ? pin.ForeColor : pin.BackColor;
        }

        public override void SetValue(object component, object value)
        {
            if (alt)
                pin.ForeColor = (Color)value;
            else
                pin.BackColor = (Color)value;
            channels.DoEventColor();
        }
    }
}
