/*
 * Holds the persisted model for a Bode plot: per-channel settings, and a list of result tabs that
 * is kept index-aligned with a preset name list. A channel enables its offset and gain controls
 * only while it is both checked and enabled. Tab 0 is the permanent main tab, and snapshots clone
 * it into extra tabs. Removal, clearing, saving and loading all rely on Tabs and the preset list
 * matching by index, with keys built from "bode.channel" or "bode.tab" plus the index.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OOBodeChannel: OOLogic
    {
        public OOValue Offset;
        public OODraw Draw;

        public int Index;
        public OOValue Gain;
        public double BodeGain;
        public double BodeOffset;
        public int Order;
        public bool Over;

        /// <summary>
        /// Recomputes the dependent controls' state, e.g. Checked true but Enabled false disables
        /// both Offset and Gain; null checks let either be unset.
        /// </summary>
        protected override void Update()
        {
            bool f = (Checked && Enabled);
            if (Offset != null) Offset.Enabled = f;
            if (Gain != null) Gain.Enabled = f;
        }

        public override bool Enabled
        {
            set
            {
                // Base is set first so Update reads the new Enabled value.
                base.Enabled = value;
                Update();
                return;
            }
        }

        public override void SaveSettings(AppSettings cfg)
        {
            string sz = null;
            // With Index 2 the prefix is "bode.channel2", giving keys such as "bode.channel2.show"
            // and the draw prefix "bode.channel2draw".
            sz = ("bode.channel" + Index);
            cfg.Set(sz + ".show", Checked);
            cfg.Set(sz + ".order", Order);
            Draw.SaveSettings(cfg, sz + "draw");
            Offset.SaveSettings(cfg);
            Gain.SaveSettings(cfg);
        }

        public override void LoadSettings(AppSettings cfg)
        {
            string sz = null;
            sz = ("bode.channel" + Index);
            Checked = cfg.Get(sz + ".show", Checked);
            // Defaults Order to Index, so a channel absent from the config keeps its natural
            // position.
            Order = cfg.Get(sz + ".order", Index);
            Draw.LoadSettings(cfg, sz + "draw");
            Offset.LoadSettings(cfg);
            Gain.LoadSettings(cfg);
        }

        /// <summary>
        /// The finally block runs base disposal even if DisposeManaged throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeManaged();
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

    public partial class OOBodeTabs : OOValue
    {
        public BindingList<OOBodeTab> Tabs;
        public OOValue FreqStart;
        public OOValue FreqStop;

        /// <summary>
        /// Flag f stays false if any step throws, and the finally block then disposes the base
        /// object. Success leaves one main tab at index 0, paired with the preset "Main".
        /// </summary>
        public OOBodeTabs(OOValue FreqStart, OOValue FreqStop)
        {
            bool f = false;

            try
            {
                this.FreqStart = FreqStart;
                this.FreqStop = FreqStop;

                Max = -1;

                Tabs = new BindingList<OOBodeTab>();
                Tabs.Add(new OOBodeTab(FreqStart, FreqStop));

                PresetAdd("Main");

                f = true;
            }
            finally
            {
                if (!f)
                    base.Dispose(true);
            }
        }

        public OOBodeTab NewTab()
        {
            OOBodeTab t = new OOBodeTab(FreqStart, FreqStop);
            return t;
        }

        /// <summary>
        /// The tab is appended before its preset, so both lists grow in step. An empty name gets a
        /// free name built from the prefix "Snapshot ".
        /// </summary>
        public void AddTab(OOBodeTab t, string sz)
        {
            Tabs.Add(t);

            if (string.IsNullOrEmpty(sz))
                sz = GetFreePreset("Snapshot ");
            else
                sz = GetFreePreset2(sz);

            PresetAdd2(sz);
        }

        public void Snapshot()
        {
            // There is nothing to copy when no tab exists, or when the main tab has no steps
            // (CSteps 0).
            if (Count == 0)
                return;

            if (Tabs[0].CSteps == 0)
                return;

            AddTab(Tabs[0].Clone(), "");
        }

        public override void PresetRemove(string sz)
        {
            int i = Preset.IndexOf(sz);

            // Since i > 0 is required, the main tab is never removed, and unknown names (IndexOf
            // returns -1) are ignored. The tab is disposed before it leaves the list.
            if (i > 0 && i < Count)
            {
                Tabs[i].Dispose();
                Tabs.RemoveAt(i);
                base.PresetRemove(sz);
            }
        }

        public override void PresetRemove(int i)
        {
            if (i < 0 || i > rgPreset.Count)
                return;

            // Delegates by name, so the main-tab protection above also applies here.
            PresetRemove(rgPreset[i]);
        }

        public override void PresetClear()
        {
            // this is rather complicated, as we may NOT remove
            // the MAIN tab, and it would not work in a loop anyway!

            for (int i = 0; i < 100; i++)
            {
                // Each pass removes the last tab, and the loop stops once only the main tab
                // remains.
                if (Count <= 1)
                    break;

                PresetRemove(Count - 1);
            }
        }

        public int Count
        {
            get
            {
                if (rgPreset == null)
                    return 0;

                return rgPreset.Count;
            }
        }

        public OOBodeTab this[int i]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (i < 0 || i >= Count)
                    return null;

                return Tabs[i];
            }
        }

        public override void SaveSettings(AppSettings cfg)
        {
            // The tab count is written first, so LoadSettings knows how many indexed entries to
            // read.
            cfg.Set("bode.tabs", Count);

            for (int i = 0; i < Count; i++)
            {
                this[i].SaveSettings("bode.tab" + i, cfg);
                cfg.Set("bode.tab" + i + ".name", Preset[i]);
            }
        }

        public override void LoadSettings(AppSettings cfg)
        {
            OOBodeTab t = null;

            // Resets to the main tab alone with its steps cleared, so a config with zero tabs
            // leaves one empty main tab.
            PresetClear();
            Tabs[0].CSteps = 0;
            Tabs[0].NSteps = 0;

            string szPreset;
            int cTabs = cfg.Get("bode.tabs", 0);

            for (int i = 0; i < cTabs; i++)
            {
                t = null;

                // Entry 0 loads into the existing main tab, and its name is not read because the
                // "Main" preset already exists.
                if (i == 0)
                    t = this.Tabs[0];
                else
                    t = NewTab();

                if (t == null)
                    continue;

                t.LoadSettings("bode.tab" + i, cfg);

                if (i != 0)
                {
                    szPreset = cfg.Get("bode.tab" + i + ".name", "");

                    AddTab(t, szPreset);
                }
            }
        }

        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeManaged();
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
