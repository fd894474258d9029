/*
 * Describes a 0x80-byte calibration block for two AWG channels and two scope channels at two gains
 * each, plus a positive and a negative supply. Its AWG and scope floats from 0x00 to 0x5F use the
 * same offsets as in OOCalsIM1. Each item here also gets a pointer to one signed byte stored after
 * the floats. The constructor allocates and zeroes a working block (pcal) and a second block
 * (pcalOrg), hands both to the base through vcal and vcalOrg, and points every item into pcal.
 * List returns the AWG, scope and supply groups, and Dispose frees both blocks.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;

    public partial class OOCalsIM2 : OOCals
    {
        public unsafe _CALIBAD2* pcal;
        /// <summary>
        /// This block is the same size as pcal and zeroed, but no item here points into it.
        /// </summary>
        public unsafe _CALIBAD2* pcalOrg;
        public OOCalsRVGOs[] Awg;
        public OOCalsRVGOs[] AwgOff;
        public OOCalsRVGOs[] AwgGain;
        public OOCalsRVGOs Osc;
        public OOCalsRVGOs[] Pwr;

        public unsafe OOCalsIM2() : base()
        {
            bool argOK = false;
            try
            {
                this.CalibName = "Calritor Analog Discovery 2 Calibration";
                this.cbcal = 0x80;
                _CALIBAD2* pcalOrg2 = (_CALIBAD2*) Module1.@new(0x80);
                this.pcalOrg = pcalOrg2;
                this.vcalOrg = (void*) pcalOrg2;
                _CALIBAD2* pcal2 = (_CALIBAD2*) Module1.@new(0x80);
                this.pcal = pcal2;
                this.vcal = (void*) pcal2;
                Module1.memset(this.pcalOrg, 0, (uint) this.cbcal);
                Module1.memset(this.pcal, 0, (uint) this.cbcal);
                this.Awg = new OOCalsRVGOs[4];
                int imod2 = 0;
                while (imod2 < 2)
                {
                    // Awg is interleaved: index 2·n holds generator n+1 at low gain and index
                    // 2·n+1 the same generator at high gain.
                    this.Awg[imod2 * 2] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (imod2 + 1) + " LG", 1, 5);
                    this.Awg[(imod2 * 2) + 1] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (imod2 + 1) + " HG", 1, 5);
                    this.Awg[imod2 * 2].Index = imod2;
                    this.Awg[(imod2 * 2) + 1].Index = imod2;
                    this.Awg[imod2 * 2].Lbl = "AWG " + (imod2 + 1);
                    this.Awg[(imod2 * 2) + 1].Lbl = "AWG " + (imod2 + 1);
                    // Besides its three floats at n·0x18, each generator has two bytes from 0x70.
                    // Generator 1 uses 0x70 for low gain and 0x71 for high gain, and generator 2
                    // uses 0x72 and 0x73.
                    this.Awg[imod2 * 2][0] = new OOCalsRVGO(1, "AWG " + (imod2 + 1) + " LG", "Arbitrary Waveform Generator " + (imod2 + 1) + " LG", 5, 0.0, 1.0, 5.0, 0.0, (float*) ((byte*) pcal + ((imod2 * 0x18) + 8)), (float*) ((byte*) pcal + (imod2 * 0x18)), (float*) ((byte*) pcal + (imod2 * 0x18) + 4), (sbyte*) ((byte*) pcal + (0x70 + (imod2 * 2))));
                    this.Awg[(imod2 * 2) + 1][0] = new OOCalsRVGO(1, "AWG " + (imod2 + 1) + " HG", "Arbitrary Waveform Generator " + (imod2 + 1) + " HG", 5, 0.0, 5.0, 5.0, 0.0, (float*) ((byte*) pcal + ((imod2 * 0x18) + 20)), (float*) ((byte*) pcal + ((imod2 * 0x18) + 12)), (float*) ((byte*) pcal + ((imod2 * 0x18) + 12) + 4), (sbyte*) ((byte*) pcal + (0x70 + (imod2 * 2)) + 1));
                    imod2++;
                }
                this.Osc = new OOCalsRVGOs(3, "Oscilloscope", 4, 2);
                this.Osc.Lbl = "Scope X";
                imod2 = 0;
                while (imod2 < 2)
                {
                    int coc = 0;
                    // The index coc·2 + channel groups items by gain, and the floats sit at 0x30 +
                    // 0x18·channel + 12·coc. The byte pointer 0x74 + 2·channel + coc gives 0x74
                    // and 0x75 for scope 1, and 0x76 and 0x77 for scope 2.
                    this.Osc[((coc * 2) + imod2)] = new OOCalsRVGO(3, "Scope " + (imod2 + 1) + " Gain " + (coc + 1), "Oscilloscope Channel " + (imod2 + 1) + " Gain " + (coc + 1), 5, 0.0, 5.0, 5.0, 0.0, (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 8), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12))), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 4), (sbyte*) ((byte*) pcal + (0x74 + (imod2 * 2)) + coc));
                    coc++;
                    this.Osc[((coc * 2) + imod2)] = new OOCalsRVGO(3, "Scope " + (imod2 + 1) + " Gain " + (coc + 1), "Oscilloscope Channel " + (imod2 + 1) + " Gain " + (coc + 1), 5, 0.0, 2.0, 5.0, 0.0, (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 8), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12))), (float*) ((byte*) pcal + (0x30 + (imod2 * 0x18) + (coc * 12)) + 4), (sbyte*) ((byte*) pcal + (0x74 + (imod2 * 2)) + coc));
                    imod2++;
                }
                this.Pwr = new OOCalsRVGOs[2];
                imod2 = 0;
                while (imod2 < this.Pwr.Length)
                {
                    string Nam;
                    if (imod2 == 0)
                    {
                        Nam = "Positive";
                    }
                    else
                    {
                        Nam = "Negative";
                    }
                    // Each supply group holds one item, and the branches on imod2 pick the
                    // positive values for index 0 and the negative ones for index 1.
                    this.Pwr[imod2] = new OOCalsRVGOs(0, Nam + " Supply", 1, 2);
                    if (imod2 == 0)
                    {
                        this.Pwr[imod2].Lbl = "V+";
                    }
                    else
                    {
                        this.Pwr[imod2].Lbl = "V-";
                    }
                    this.Pwr[imod2].Index = imod2;
                    // These ints widen to double when passed to the item: 1 and 4 for the positive
                    // supply, -1 and -4 for the negative one.
                    int Min;
                    if (imod2 == 0)
                    {
                        Min = 1;
                    }
                    else
                    {
                        Min = -1;
                    }
                    int Max;
                    if (imod2 == 0)
                    {
                        Max = 4;
                    }
                    else
                    {
                        Max = -4;
                    }
                    if (imod2 == 0)
                    {
                        Nam = "Positive";
                    }
                    else
                    {
                        Nam = "Negative";
                    }
                    string Sign;
                    if (imod2 == 0)
                    {
                        Sign = "+";
                    }
                    else
                    {
                        Sign = "-";
                    }
                    // Each supply uses 8 bytes from 0x60, with pointers at +4 and then +0, plus
                    // one byte from 0x78, so Pwr[1] uses 0x6C, 0x68 and 0x79. The supply floats
                    // fill 0x60–0x6F, between the scope floats and the AWG bytes.
                    this.Pwr[imod2][0] = new OOCalsRVGO(0, "V" + Sign, Nam + " Supply", 2, Min, Max, 0.0, 0.0, (float*) ((byte*) pcal + (0x60 + (imod2 * 8)) + 4), (float*) ((byte*) pcal + (0x60 + (imod2 * 8))), null, (sbyte*) ((byte*) pcal + (120 + imod2)));
                    imod2++;
                }
                // This is reached only when every group is built; otherwise the finally runs base
                // cleanup before the exception propagates.
                argOK = true;
            }
            finally
            {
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
                // Returns seven groups in fixed order: the four AWG groups, the scope group, then
                // the positive and negative supplies. The array is new on each read, but the
                // groups in it are the same instances.
                SobOrg = new BindingList<OOCalsRVGOs>();
                SobOrg.Add(this.Awg[0]);
                SobOrg.Add(this.Awg[1]);
                SobOrg.Add(this.Awg[2]);
                SobOrg.Add(this.Awg[3]);
                SobOrg.Add(this.Osc);
                SobOrg.Add(this.Pwr[0]);
                SobOrg.Add(this.Pwr[1]);
                List = new OOCalsRVGOs[SobOrg.Count - 1 + 1];
                SobOrg.CopyTo(List, 0);
                OOCalsRVGOs[] List2 = List;
                return List2;
            }
        }
    }
}
