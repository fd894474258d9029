using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2Status
    {
        /// <summary>
        /// A state change shows at once; the timer keeps the box current in between, because the
        /// device status changes on every poll without an event here.
        /// </summary>
        void DoEventState()
        {
            tmrStatus.Enabled = true;
            tmrStatus_Tick(null, null);
        }

        void tmrStatus_Tick(object sender, EventArgs e)
        {
            if (pModel == null)
                return;
            tmrStatus.Enabled = true;
            ACQ2 sts = pModel.acqStatus;
            lbl.Text = pModel.SzStatus;
            switch (sts)
            {
                case ACQ2.Armed:
                case ACQ2.Config:
                    lbl.BackColor = Color.Gold;
                    break;
                case ACQ2.Trig:
                case ACQ2.Auto:
                case ACQ2.Done:
                case ACQ2.Scan:
                    lbl.BackColor = Color.LightGreen;
                    break;
                case ACQ2.Busy:
                    lbl.BackColor = Color.Orange;
                    break;
                case ACQ2.Ready:
                case ACQ2.Stop:
                    lbl.BackColor = SystemColors.Control;
                    break;
                default:
                    lbl.BackColor = Color.Tomato;
                    break;
            }
            // A new trigger beeps when the plot style asks for it.
            if (sts != prevStatus && (sts == ACQ2.Trig || sts == ACQ2.Done) &&
                pModel.pChannels.DrawStyle.TriggerBeep && !workBeep.IsBusy)
                workBeep.RunWorkerAsync();
            prevStatus = sts;
        }

        void workBeep_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Media.SystemSounds.Beep.Play();
        }
    }
}
