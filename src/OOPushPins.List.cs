namespace Instrumentation
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class OOPushPins
    {
        /// <summary>
        /// Adds a pin at (ddX, ddY) of pnlPlot, the place the plot menu was opened at; at most
        /// 16 pins, the number LoadSettings restores.
        /// </summary>
        public void mnuPushPin_Click(object o, EventArgs e)
        {
            if (pnlPlot == null || PushPinsCount() >= 16)
                return;
            PushPin pin = new PushPin(pnlPlot, ds);
            this.rgPushPins.Add(pin);
            pin.SetLocation(new Point(ddX, ddY), true);
        }

        /// <summary>
        /// Pins deleted from their own menu dispose themselves; they are dropped here.
        /// </summary>
        public int PushPinsCount()
        {
            for (int i = this.rgPushPins.Count - 1; i >= 0; i--)
            {
                if (this.rgPushPins[i] == null || this.rgPushPins[i].IsDisposed)
                    this.rgPushPins.RemoveAt(i);
            }
            return this.rgPushPins.Count;
        }

        public void PushPinsClear()
        {
            while (this.rgPushPins.Count > 0)
            {
                PushPin pin = this.rgPushPins[0];
                this.rgPushPins.RemoveAt(0);
                if (pin != null && !pin.IsDisposed)
                    pin.Dispose();
            }
        }

        void Destroy()
        {
            PushPinsClear();
            if (mnuPushPin != null)
            {
                mnuPushPin.Click -= mnuPushPin_Click;
                mnuPushPin.Dispose();
                mnuPushPin = null;
            }
            if (mnuPushPinDel != null)
            {
                mnuPushPinDel.Click -= mnuPushPinDel_Click;
                mnuPushPinDel.Dispose();
                mnuPushPinDel = null;
            }
            pnlPlot = null;
            pnlPlots = null;
        }
    }
}
