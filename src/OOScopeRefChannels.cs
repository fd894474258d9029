/*
 * A collection of reference channels, each holding a snapshot of a real or math channel.
 * Add(string) makes a reference from a named source that has samples. Add(int) creates an empty
 * reference that LoadSettings fills. The list of indexes and each reference's stored data are
 * saved and restored through SaveSettings and LoadSettings.
 */
namespace Instrumentation
{
    public class OOScopeRefChannels : OOScopeRGChannel
    {
        OOScopeRGChannel RealChannels;
        OOScopeRGChannel MathChannels;
        OOScopeChannelTime ChannelTime;

        public OOScopeRefChannels(OODrawStyle DrawStyle, OOScopeChannelTime ChannelTime, OOScopeRGChannel RealChannels, OOScopeRGChannel MathChannels)
            : base(DrawStyle)
        {
            this.ChannelTime = ChannelTime;
            this.RealChannels = RealChannels;
            this.MathChannels = MathChannels;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    RealChannels = null;
                    MathChannels = null;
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
        /// Adds nothing when the name matches no channel in either collection, or when a matching
        /// channel has zero or fewer samples.
        /// </summary>
        public void Add(string name)
        {
            System.Drawing.Color col;
            int n;
            OOScopeChannelRef ch = null;

            if ((RealChannels[name] == null) && (MathChannels[name] == null)) return;
            if (RealChannels[name] != null)
                if (RealChannels[name].Samples <= 0)
                    return;
            if (MathChannels[name] != null)
                if (MathChannels[name].Samples <= 0)
                    return;

            // The colour is chosen from n - 1, so FreeNumber 1 gives gray, 2 slate blue, 3 medium
            // orchid, 4 olive drab, and any other value gray.
            n = FreeNumber;
            col = System.Drawing.Color.Gray;
            switch (n - 1)
            {
                case 0:
                    col = System.Drawing.Color.Gray;
                    break;
                case 1:
                    col = System.Drawing.Color.SlateBlue;
                    break;
                case 2:
                    col = System.Drawing.Color.MediumOrchid;
                    break;
                case 3:
                    col = System.Drawing.Color.OliveDrab;
                    break;
            }
            ch = new OOScopeChannelRef(n, DrawStyle, col, ChannelTime, RealChannels, MathChannels);
            // The snapshot is taken before the channel joins the collection.
            ch.SetChannel(name);
            Add(ch);
        }

        /// <summary>
        /// Creates a reference with no data, coloured by ic: 1 to 3 have fixed colours and other
        /// values are gray. Its data comes from LoadSettings afterwards.
        /// </summary>
        public void Add(int ic)
        {
            System.Drawing.Color col;
            int n;
            OOScopeChannelRef ch = null;

            col = System.Drawing.Color.Gray;
            n = ic;
            switch (n)
            {
                case 1:
                    col = System.Drawing.Color.FromArgb(255, 0, 128, 192);
                    break;
                case 2:
                    col = System.Drawing.Color.FromArgb(255, 128, 192, 0);
                    break;
                case 3:
                    col = System.Drawing.Color.FromArgb(255, 192, 128, 0);
                    break;
            }
            ch = new OOScopeChannelRef(ic, DrawStyle, col, ChannelTime, RealChannels, MathChannels);
            Add(ch);
        }

        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            int[] rgCh = null;

            // The index list is written first so that LoadSettings knows which references to
            // create before reading their data.
            rgCh = new int[Count];
            for (int i = 0; i < Count; i++)
                rgCh[i] = this[i].iCh;
            cfg.SetArray(szKey + ".channel.ref.list", rgCh);

            for (int i = 0; i < Count; i++)
            {
                Utils.frmLoader.AddLog(" " + this[i].Name);
                ((OOScopeChannelRef)this[i]).SaveSettings(cfg, szKey);
            }
        }

        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle)
        {
            int[] rgCh = null;

            // All references are removed and their stored copies go with them; with no saved list
            // the collection stays empty.
            RemoveAll();

            rgCh = cfg.GetArrayInt(szKey + ".channel.ref.list");
            if (rgCh == null)
                return;

            for (int i = 0; i < rgCh.Length; i++)
            {
                // Each empty reference is created with its saved index and then loads its own
                // configuration and samples.
                Add(rgCh[i]);
                if (this[i] != null)
                {
                    Utils.frmLoader.AddLog(" " + this[i].Name);
                    ((OOScopeChannelRef)this[i]).LoadSettings(cfg, szKey, cfgValue, cfgStyle);
                }

            }
        }
    }
}
