/*
 * Describes a 0x60-byte calibration block holding two AWG channels and two scope channels, each at
 * two gains, with three floats per item. The constructor allocates and zeroes a working block
 * (pcal) and a second block (pcalOrg), hands both to the base through vcal and vcalOrg, and points
 * every item into pcal. List returns the four AWG groups and the scope group, and Dispose frees
 * both blocks.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;

    public partial class OOCalsIM1 : OOCals
    {
        public unsafe _CALIBIM1* pcal;
        /// <summary>
        /// This block is the same size as pcal and zeroed, but no item here points into it.
        /// </summary>
        public unsafe _CALIBIM1* pcalOrg;
        public OOCalsRVGOs[] Awg;
        public OOCalsRVGOs[] AwgOff;
        public OOCalsRVGOs[] AwgGain;
        public OOCalsRVGOs Osc;

        public unsafe OOCalsIM1() : base()
        {
            bool argOK = false;
            try
            {
                this.CalibName = "Calritor Discovery Calibration";
                this.cbcal = 0x60;
                _CALIBIM1* pcalOrg2 = (_CALIBIM1*) Module1.@new(0x60);
                this.pcalOrg = pcalOrg2;
                this.vcalOrg = (void*) pcalOrg2;
                _CALIBIM1* pcal2 = (_CALIBIM1*) Module1.@new(0x60);
                this.pcal = pcal2;
                this.vcal = (void*) pcal2;
                Module1.memset(this.pcalOrg, 0, (uint) this.cbcal);
                Module1.memset(this.pcal, 0, (uint) this.cbcal);
                this.Awg = new OOCalsRVGOs[4];
                int imod2 = 0;
                while (imod2 < 2)
                {
                    // Awg is interleaved: Awg[2·n] is generator n+1 at low gain and Awg[2·n+1] the
                    // same generator at high gain, and both share the same Lbl and Index n.
                    this.Awg[imod2 * 2] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (imod2 + 1) + " LG", 1, 5);
                    this.Awg[(imod2 * 2) + 1] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (imod2 + 1) + " HG", 1, 5);
                    this.Awg[imod2 * 2].Lbl = "AWG " + (imod2 + 1);
                    this.Awg[(imod2 * 2) + 1].Lbl = "AWG " + (imod2 + 1);
                    this.Awg[imod2 * 2].Index = imod2;
                    this.Awg[(imod2 * 2) + 1].Index = imod2;
                    // Generator n owns 24 bytes from n·0x18, with low gain at +8, +0, +4 and high
                    // gain at +20, +12, +16, so generator 2 ends at 0x2F.
                    this.Awg[imod2 * 2][0] = new OOCalsRVGO(1, "AWG " + (imod2 + 1) + " LG", "Arbitrary Waveform Generator " + (imod2 + 1) + " LG", 5, 0.0, 1.0, 5.0, 0.0, (float*) ((byte*) pcal + ((imod2 * 0x18) + 8)), (float*) ((byte*) pcal + (imod2 * 0x18)), (float*) ((byte*) pcal + (imod2 * 0x18) + 4), null);
                    this.Awg[(imod2 * 2) + 1][0] = new OOCalsRVGO(1, "AWG " + (imod2 + 1) + " HG", "Arbitrary Waveform Generator " + (imod2 + 1) + " HG", 5, 0.0, 5.0, 5.0, 0.0, (float*) ((byte*) pcal + ((imod2 * 0x18) + 20)), (float*) ((byte*) pcal + ((imod2 * 0x18) + 12)), (float*) ((byte*) pcal + ((imod2 * 0x18) + 12) + 4), null);
                    imod2++;
                }
                this.Osc = new OOCalsRVGOs(3, "Oscilloscope", 4, 2);
                this.Osc.Lbl = "Scope X";
                imod2 = 0;
                while (imod2 < 2)
                {
                    int coc = 0;
                    // Scope items are ordered by gain, not by channel: index coc·2 + channel gives
                    // Osc[0] = Scope 1 Gain 1, Osc[1] = Scope 2 Gain 1, Osc[2] = Scope 1 Gain 2
                    // and Osc[3] = Scope 2 Gain 2. Each channel owns 24 bytes from 0x30 +
                    // 0x18·channel, with gain 2 starting 12 bytes after gain 1. The last float is
                    // at 0x5C, so the block is filled exactly.
                    this.Osc[((coc * 2) + imod2)] = new OOCalsRVGO(3, "Scope " + (imod2 + 1) + " Gain " + (coc + 1), "Oscilloscope Channel " + (imod2 + 1) + " Gain " + (coc + 1), 5, 0.0, 5.0, 5.0, 0.0, (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 8), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12))), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 4), null);
                    coc++;
                    this.Osc[((coc * 2) + imod2)] = new OOCalsRVGO(3, "Scope " + (imod2 + 1) + " Gain " + (coc + 1), "Oscilloscope Channel " + (imod2 + 1) + " Gain " + (coc + 1), 5, 0.0, 2.0, 5.0, 0.0, (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 8), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12))), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 4), null);
                    imod2++;
                }
                argOK = true;
            }
            finally
            {
                // argOK is false only when an exception left the try, and then base cleanup runs
                // before the exception propagates.
                if (!argOK)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Frees both calibration blocks and clears the base class's view of them.
        /// </summary>
        private unsafe void FreeCalibration()
        {
            Module1.delete(pcal);
            Module1.delete(pcalOrg);
            pcal = null;
            pcalOrg = null;
            vcal = null;
            vcalOrg = null;
        }

        protected override void Dispose(bool argDisposing)
        {
            if (argDisposing)
            {
                try
                {
                    // Frees the blocks first; the finally still runs the base cleanup if that
                    // throws.
                    this.FreeCalibration();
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

        public override unsafe OOCalsRVGOs[] List
        {
            get
            {
                BindingList<OOCalsRVGOs> SobOrg;
                OOCalsRVGOs[] List;
                // A new five-element array is built on each read, but its groups are the instances
                // held in the fields.
                SobOrg = new BindingList<OOCalsRVGOs>();
                SobOrg.Add(this.Awg[0]);
                SobOrg.Add(this.Awg[1]);
                SobOrg.Add(this.Awg[2]);
                SobOrg.Add(this.Awg[3]);
                SobOrg.Add(this.Osc);
                List = new OOCalsRVGOs[SobOrg.Count - 1 + 1];
                SobOrg.CopyTo(List, 0);
                OOCalsRVGOs[] List2 = List;
                return List2;
            }
        }
    }
}
