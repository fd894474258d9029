/*
 * Shows a read-only, single-bordered text value for one channel and node of an OOPwrAcq. The
 * constructor subscribes to the acquisition's EventAcq and to its draw style's EventStyle. It then
 * calls both handlers once, so style and value are shown immediately.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms; // in particular TextBox

    public partial class OOPwrValue : TextBox
    {
        public int idxChannel;
        public int idxNode;
        public OOPwrAcq Power;
        private SimpleEvent pEventAcq;
        private SimpleEvent pEventStyle;

        public OOPwrValue(OOPwrAcq Power, int idxChannel, int idxNode)
        {
            try
            {
                this.Power = Power;
                this.idxChannel = idxChannel;
                this.idxNode = idxNode;
                TextAlign = HorizontalAlignment.Left;
                Dock = DockStyle.Fill;
                ReadOnly = true;
                BorderStyle = BorderStyle.FixedSingle;
                Padding margin = new Padding(0, 3, 0, 0);
                Margin = margin;
                pEventAcq = new SimpleEvent(OnEventValue);
                Power.EventAcq += pEventAcq;
                pEventStyle = new SimpleEvent(OnEventDrawStyle);
                // Power and Power.DrawStyle must be non-null; otherwise the constructor disposes
                // the base TextBox and rethrows.
                Power.DrawStyle.EventStyle += pEventStyle;
                OnEventDrawStyle();
                OnEventValue();
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }

        }

        protected override void Dispose(bool _disposing)
        {
            // Destroy runs in try, so the base disposal in finally happens even when it throws.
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
