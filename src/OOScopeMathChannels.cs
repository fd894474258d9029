/*
 * A collection of math channels. It creates each one wired to the scope's time base and to the
 * real channels. It saves the set as a list of channel indexes followed by each channel's own
 * settings. LoadSettings clears the collection and rebuilds it from that list.
 */
using System;

namespace Instrumentation
{
    public class OOScopeMathChannels : OOScopeRGChannel
    {
        OOScopeRGChannel RealChannels;
        OOScopeChannelTime ChannelTime;

        public OOScopeMathChannels(OOScopeChannelTime ChannelTime, OODrawStyle DrawStyle, OOScopeRGChannel RealChannels)
            : base(DrawStyle)
        {
            this.ChannelTime = ChannelTime;
            this.RealChannels = RealChannels;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    RealChannels = null;
                    ChannelTime = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }


        /// <summary>
        /// Creates math channel ic and colours it by index: 0 to 3 have fixed colours and any other
        /// index is red. It then sets Simple or Custom mode, adds the channel, and hands it the
        /// current configuration so its samples are computed at once.
        /// </summary>
        public OOScopeChannelMath Add(int ic, bool fcustom)
        {
            System.Drawing.Color col;
            OOScopeChannelMath ch = null;

            col = System.Drawing.Color.Red;
            switch (ic)
            {
                case 0:
                    col = System.Drawing.Color.OrangeRed;
                    break;
                case 1:
                    col = System.Drawing.Color.SteelBlue;
                    break;
                case 2:
                    col = System.Drawing.Color.Crimson;
                    break;
                case 3:
                    col = System.Drawing.Color.SeaGreen;
                    break;
            }

            ch = new OOScopeChannelMath(ChannelTime, ic, DrawStyle, col, RealChannels);
            ch.MathMode.Index = fcustom ? 1 : 0;

            Add(ch);
            // Called after Add, so the channel is already in the collection when its data event
            // fires.
            ch.SetDatCfg(ChannelTime.pDatCfg);

            return ch;
        }

        public void Add()
        {
            Add(false);
        }

        public OOScopeChannelMath Add(bool fcustom)
        {
            OOScopeChannelMath ch = null;

            // FreeNumber supplies the index, which serves as both the channel number and the
            // colour choice.
            ch = Add(FreeNumber, fcustom);

            return ch;
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            int[] rgCh = null;

            // Saves channel indexes; for example, channels M1 and M3 give [0, 2].
            rgCh = new int[Count];
            for (int i = 0; i < Count; i++)
                rgCh[i] = this[i].iCh;
            cfg.SetArray(szKey + ".channel.math.list", rgCh);

            for (int i = 0; i < Count; i++)
            {
                Utils.frmLoader.AddLog(" " + this[i].Name);
                ((OOScopeChannelMath)this[i]).SaveSettings(cfg, szKey);
            }
        }

        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            int[] rgCh = null;

            // Existing channels are removed first, so with no saved list the collection ends up
            // empty.
            RemoveAll();

            rgCh = cfg.GetArrayInt(szKey + ".channel.math.list");
            if (rgCh == null)
                return;

            for (int i = 0; i < rgCh.Length; i++)
            {
                // Each channel is created with its saved index in Simple mode; its own
                // LoadSettings then restores the mode.
                Add(rgCh[i], false);
                if (this[i] != null)
                {
                    Utils.frmLoader.AddLog(" " + this[i].Name);
                    ((OOScopeChannelMath)this[i]).LoadSettings(cfg, szKey, cfgValue, cfgStyle);
                }
            }
        }
    }
}
