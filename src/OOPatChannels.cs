/*
 * Manages a list of pattern channels, which are single pins or buses, over a shared native
 * `_DATNUM` data block. Every channel added through `Insert` receives that same pointer via the
 * `Inserted` hook, and `SetData` replaces it across all channels. `DoEventConfig` rebuilds per-pin
 * usage counts in `FreePins`, which `CanAddPins` later reads to warn about pins that other
 * channels already hold. Channels are created by several factory methods or rebuilt from
 * `AppSettings` keys, and disposal clears the data pointer before the base class is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public class OOPatChannels : OODigChannels
    {
        /// <summary>
        /// Native block shared with every channel, and null until data is attached; `TimeOfSample`
        /// and `DataInfo` read only element 0's `sc` field.
        /// </summary>
        unsafe public _DATNUM* pdat;

        unsafe public OOPatChannels(OOBatWrk wrk, _DATNUM* pdat)
            : base("pat", wrk)
        {
            this.pdat = pdat;
            Show = new OODigShow("pat");
            this.BFunction = new String[1] { "Add( [Signal|Bus] , name1,*name2... )" };
        }

        unsafe void ReleaseData()
        {
            // Only clears the pointer and does not free the block.
            pdat = null;
        }

        /// <summary>
        /// Returns -1 when the user cancels or closes the dialog; otherwise it passes the possibly
        /// edited `rg` on to the base check.
        /// </summary>
        public override int CanAddPins(int[] rg, OODigChannel ch)
        {
            int i, j, k, pin;
            String sz = "";
            int cPin = 0;
            // Gathers in-range pins whose `FreePins` count is nonzero and that `ch` does not
            // already hold, for example "DIO 3, 5" with `cPin` set to 2.
            for (i = 0; i < rg.Length; i++) {
                pin = rg[i];
                if (pin < 0 || pin >= FreePins.Length)
                    continue;
                if (FreePins[pin] == 0)
                    continue;
                if (ch != null && ch.ContainsPin(pin))
                    continue;
                if (sz == "")
                    sz = "DIO ";
                else
                    sz += ", ";
                sz += pin;
                cPin += 1;
            }
            if (sz != "") {
                DialogResult res = MessageBox.Show(
                    "The following DIO " + (cPin > 1 ? "pins are" : "pin is") + " already in use: " + Environment.NewLine +
                    sz + Environment.NewLine +
                    "Do you want to redefine " + (cPin > 1 ? "these?" : "this?"), "Pins in use", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                // Yes takes the pin away from every other channel by setting it to -1, while No
                // keeps the other channel's pin and marks the requested entry -2 instead.
                if (res != DialogResult.Yes && res != DialogResult.No)
                    return -1;
                for (i = 0; i < rg.Length; i++) {
                    pin = rg[i];
                    // Entries already negative, from earlier marking or as invalid input, are
                    // skipped.
                    if (pin < 0)
                        continue;
                    for (k = 0; k < Count; k++) {
                        OODigChannel ct = this[k];
                        if (ct == ch)
                            continue;
                        // Bus channels keep their pins in `Pins`; single channels use `Pin`.
                        if (ct.Pins != null) {
                            for (j = 0; j < ct.Pins.Count; j++) {
                                if (ct.Pins[j].Pin == pin) {
                                    if (res == DialogResult.Yes)
                                        ct.Pins[j].Pin = -1;
                                    else
                                        rg[i] = -2;
                                }
                            }
                        } else if (ct.Pin == pin) {
                            if (res == DialogResult.Yes)
                                ct.Pin = -1;
                            else
                                rg[i] = -2;
                        }
                    }
                }
            }
            return base.CanAddPins(rg, ch);
        }

        unsafe public override double TimeOfSample(double i)
        {
            if (pdat == null) return 0;
            // Worked example: with `sc` = 100 and `TimeBase.Value` = 1, sample 50 maps to
            // `TimePosition.VValue` + 0.5.
            return TimePosition.VValue + TimeBase.Value * i / pdat[0].sc;
        }

        public unsafe override bool DataInfo(double* hzBase, double* zoom, double *vf, double *vr, int *sc, int *sf, int *sr)
        {
            // Output pointers are left unwritten when no data is attached.
            if (pdat == null) return false;
            *sc = pdat[0].sc;
            *hzBase = OOControl.instinfo->dwf[0].hzbase;
            *zoom = 1;
            *vf = 0;
            *sf = 0;
            *vr = *sc;
            *sr = (int)*vr;
            return true;
        }

        [System.Runtime.CompilerServices.IndexerName("Pats")]
        public new OOPatChannel this[int i] { get { return (OOPatChannel)get_Item(i); } }


        /// <summary>
        /// Builds a channel with a free name and the default colors but does not insert it.
        /// </summary>
        public override OODigChannel NewChannel()
        {
            OOPatChannel ch = null;
            ch = new OOPatChannel(gv);
            ch.Name = GetFreeName("NONAME");
            ch.BackColor = DrawBack.Color;
            ch.ForeColor = DrawFore.Color;
            return ch;
        }


        public override OODigChannel Insert(int i, int l)
        {
            OOPatChannel ch = null;
            ch = new OOPatChannel(gv);
            ch.Pin = l;
            // Pin 3 yields "DIO3" when `gv` is set and "DIO 3" otherwise; a negative pin yields
            // "ND".
            ch.Name = "DIO" + (gv != null ? "" : " ") + (l < 0 ? "ND" : l.ToString());
            ch.BackColor = DrawBack.Color;
            ch.ForeColor = DrawFore.Color;
            return Insert(i, ch);
        }

        public override OODigChannel InsertBus(int i)
        {
            OOPatChannel ch = null;
            ch = new OOPatChannel(gv);
            ch.MakeBus();
            ch.Name = GetFreeName("Bus");
            ch.BackColor = DrawBack.Color;
            ch.ForeColor = DrawFore.Color;
            return Insert(i, ch);
        }

        /// <summary>
        /// The bus must be made before the channel is named and inserted; `HasData` is given the
        /// same name as the channel.
        /// </summary>
        public void Add(TIntType type, String szname)
        {
            OOPatChannel ch = null;
            ch = new OOPatChannel(gv);
            if (type == TIntType.Bus) {
                ch.MakeBus();
            }
            ch.Name = szname;
            ch.HasData = szname;
            ch.Number.Name = "InitialValue";
            ch.BufferSize.Name = "BufferSize";
            Insert(-1, ch);
        }

        /// <summary>
        /// Every insertion path ends here, so new channels share the current data block.
        /// </summary>
        protected unsafe override void Inserted(OODigChannel p)
        {
            ((OOPatChannel)p).SetData(pdat);
        }

        public unsafe void SetData(_DATNUM* pdat)
        {
            this.pdat = pdat;
            for (int i = 0; i < rgChannels.Count; i++) {
                this[i].SetData(pdat);
            }
        }

        /// <summary>
        /// Despite its name, `FreePins` holds how many channels use each pin after this runs, so a
        /// nonzero entry means the pin is taken.
        /// </summary>
        public override void DoEventConfig()
        {
            Array.Clear(FreePins, 0, FreePins.Length);
            for (int i = 0; i < rgChannels.Count; i++) {
                OODigChannel ch = rgChannels[i];
                if (ch.Pins != null) {
                    for (int j = 0; j < ch.Pins.Count; j++) {
                        if (ch.Pins[j].Pin >= 0) {
                            ++FreePins[ch.Pins[j].Pin];
                        }
                    }
                } else if (ch.Pin >= 0) {
                    ++FreePins[ch.Pin];
                }
            }
            raise_EventConfig();
        }

        public override void CloneSelected(int ch)
        {
            // A negative `ch` does nothing; otherwise channel `ch` is copied onto every other
            // selected channel of the same bus/single kind.
            for (int i = 0; ch >= 0 && i < rgChannels.Count; i++) {
                if (i != ch && this[i].Selected && this[i].IsGroup == this[ch].IsGroup)
                    this[i].Clone(this[ch]);
            }
        }

        public void EventDevice()
        {
            for (int i = 0; i < rgChannels.Count; i++) {
                ((OOPatChannel)rgChannels[i]).EventDevice();
            }
            // The view is refreshed only once a draw style exists.
            if (DrawStyle != null) {
                DoEventView();
            }
        }

        public override void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgStyle)
        {
            OOPatChannel ch = null;
            // Existing channels are discarded first, then `count` channels are read from keys
            // `szKey.0`, `szKey.1`, and so on.
            Clear();
            int l = cfg.Get(szKey + ".count", 0);
            for (int i = 0; i < l; i++) {
                ch = new OOPatChannel(gv);
                // Bus structure has to exist before the channel loads its own settings.
                if (cfg.Get(szKey + "." + i + ".isgroup", false))
                    ch.MakeBus();
                ch.LoadSettings(cfg, szKey + "." + i);
                Insert(-1, ch);
            }
            base.LoadSettings(cfg, szKey, cfgStyle);
        }

        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            // Uses the same settings store for style.
            LoadSettings(cfg, szKey, cfg);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                // The `finally` block guarantees `base.Dispose(true)` runs even if `ReleaseData`
                // throws.
                try {
                    ReleaseData();
                }
                finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

    }
}
