/*
 * Keeps the flow panel's channel buttons matched to the model's channel list: an added channel
 * gets a new UCOsc2ActiveChannel at its list position, and a removed one loses and disposes its
 * button. The list's font follows the draw style. ReleaseResources and Cleanup remove the handlers
 * the two controls hooked on the model and the channel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2ActiveChannelList
    {
        /// <summary>
        /// One button per channel follows the status box, in channel order.
        /// </summary>
        void ChannelAdd(object o)
        {
            OOScopeChannel pChannel = o as OOScopeChannel;
            if (pChannel == null)
                return;
            UCOsc2ActiveChannel uc = new UCOsc2ActiveChannel(pModel, pChannel);
            flp.Controls.Add(uc);
            // Slot 0 belongs to the status box, so channel index 2 goes to child index 3; when
            // that slot is past the end, the new button stays last.
            int idx = pModel.pChannels.IndexOf(pChannel);
            if (idx >= 0 && idx + 1 < flp.Controls.Count)
                flp.Controls.SetChildIndex(uc, idx + 1);
        }

        void ChannelRemove(object o)
        {
            // Walking backwards lets RemoveAt run without skipping controls; every button for that
            // channel is removed and disposed.
            for (int i = flp.Controls.Count - 1; i >= 0; i--)
            {
                UCOsc2ActiveChannel uc = flp.Controls[i] as UCOsc2ActiveChannel;
                if (uc == null || uc.pChannel != o)
                    continue;
                flp.Controls.RemoveAt(i);
                uc.Dispose();
            }
        }

        void OnEventStyle()
        {
            // The buttons keep their bold face but follow the plot font size.
            Font = new Font(pModel.pChannels.DrawStyle.Font, FontStyle.Bold);
            PerformLayout();
        }

        void ReleaseResources()
        {
            if (pModel != null)
            {
                pModel.pChannels.EventChannelAdd -= ChannelAdd;
                pModel.pChannels.EventChannelRemove -= ChannelRemove;
                if (pEventStyle != null)
                    pModel.pChannels.DrawStyle.EventStyle -= pEventStyle;
            }
            // Cleared so a later call does not try to unhook from the model again.
            pModel = null;
            if (components != null)
                components.Dispose();
        }
    }

    public partial class UCOsc2ActiveChannel
    {
        void Cleanup()
        {
            if (pModel != null && pEventColor != null)
                pModel.pChannels.EventColor -= pEventColor;
            if (pChannel != null)
            {
                // A new delegate for the same method and target equals the one added, so this
                // removes the original handler.
                pChannel.EventOrder -= new SimpleEvent(this.UCColor);
                pChannel.EventEnabled -= new SimpleEvent(this.UCColor);
            }
            pChannel = null;
            pModel = null;
            if (components != null)
                components.Dispose();
        }
    }
}
