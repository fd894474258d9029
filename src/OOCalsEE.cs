/*
 * Describes one instrument's calibration data as a fixed-layout native block of floats, with each
 * calibrated quantity wrapped in an OOCalsRVGO that points straight at its own floats. The
 * constructor allocates and zeroes a working block (pcal) and a second block (pcalOrg), each cbcal
 * bytes. It hands both to the base class through vcal and vcalOrg, then builds the groups, and
 * every item points into pcal only. List relabels the groups and returns them in display order,
 * choosing among the AWG variants from the instrument info. Dispose frees both blocks, after which
 * the items' pointers are no longer valid.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;

    public partial class OOCalsEE : OOCals
    {
        /// <summary>
        /// Working copy of the calibration block; every item built in the constructor reads and
        /// writes floats at byte offsets inside it.
        /// </summary>
        public unsafe _CALIBDEE* pcal;
        /// <summary>
        /// Block of the same size as pcal, zeroed at construction; no item in this class points
        /// into it.
        /// </summary>
        public unsafe _CALIBDEE* pcalOrg;
        public OOCalsRVGOs Pwr335V;
        public OOCalsRVGOs PwrPosV;
        public OOCalsRVGOs PwrNegV;
        public OOCalsRVGOs Pwr335A;
        public OOCalsRVGOs PwrPosA;
        public OOCalsRVGOs PwrNegA;
        public OOCalsRVGOs Vmtr;
        public OOCalsRVGOs[] Ref;
        public OOCalsRVGOs Osc;
        public OOCalsRVGOs[] AwgCst;
        /// <summary>
        /// AwgCD and AwgE address the same three floats per channel at 0xD8 + 12·channel, and List
        /// shows only one of the two sets.
        /// </summary>
        public OOCalsRVGOs[] AwgCD;
        public OOCalsRVGOs[] AwgE;

        public unsafe OOCalsEE() : base()
        {
            bool argOK = false;
            try
            {
                this.CalibName = "Calritor EExplorer Calibration";
                this.cbcal = 264;
                // The size 0x108 equals cbcal (264), and the offsets used below fill it exactly:
                // scope channels 0x00–0x5F, supply outputs 0x60–0x87, voltmeters 0x88–0xA7, supply
                // meters 0xA8–0xD7, AWG 0xD8–0xEF, references 0xF0–0xFF and AWG constants
                // 0x100–0x107.
                _CALIBDEE* pcalOrg2 = (_CALIBDEE*) Module1.@new(0x108);
                this.pcalOrg = pcalOrg2;
                this.vcalOrg = (void*) pcalOrg2;
                _CALIBDEE* pcal2 = (_CALIBDEE*) Module1.@new(0x108);
                this.pcal = pcal2;
                this.vcal = (void*) pcal2;
                // Both blocks start all-zero, so every calibration float reads 0.0 until something
                // writes it.
                Module1.memset(this.pcalOrg, 0, (uint) this.cbcal);
                Module1.memset(this.pcal, 0, (uint) this.cbcal);
                // In each group, the third constructor argument matches the number of items filled
                // in below: 3 here, 2 for each ± supply group, 1 for the VCC ammeter.
                this.Pwr335V = new OOCalsRVGOs(0, "Fixed Power Supply 5/3.3V Voltmeter", 3, 3);
                this.Pwr335V[0] = new OOCalsRVGO(0, "VCC 3.3V", "Fixed Power Supply at 3.3V", 1, 3.3, 0.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0x60), null, null, null);
                this.Pwr335V[1] = new OOCalsRVGO(0, "VCC 5V", "Fixed Power Supply at 5V", 1, 5.0, 0.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 100), null, null, null);
                // Where an item takes two float pointers, the first points 4 bytes above the
                // second; for the VCC voltmeter these are 0xAC and 0xA8.
                this.Pwr335V[2] = new OOCalsRVGO(0, "VCC vmeter", "Voltmeter of Fixed Power Supply 5/3.3V", 2, 0.0, 5.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0xac), (float*) ((byte*) pcal2 + 0xa8), null, null);
                this.PwrPosV = new OOCalsRVGOs(0, "Positive Power Supply Voltage & Voltmeter", 2, 3);
                this.PwrPosV[0] = new OOCalsRVGO(0, "VP+ voltage", "Positive Power Supply Voltage", 2, 2.0, 7.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0x6c), (float*) ((byte*) pcal2 + 0x68), null, null);
                this.PwrPosV[1] = new OOCalsRVGO(0, "VP+ vmeter", "Voltmeter of Positive Power Supply", 2, 0.0, 9.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0xbc), (float*) ((byte*) pcal2 + 0xb8), null, null);
                this.PwrNegV = new OOCalsRVGOs(0, "Negative Power Supply Voltage & Voltmeter", 2, 3);
                this.PwrNegV[0] = new OOCalsRVGO(0, "VP- voltage", "Negative Power Supply Voltage", 2, -2.0, -7.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0x74), (float*) ((byte*) pcal2 + 0x70), null, null);
                this.PwrNegV[1] = new OOCalsRVGO(0, "VP- vmeter", "Voltmeter of Negative Power Supply", 2, 0.0, -9.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0xcc), (float*) ((byte*) pcal2 + 200), null, null);
                this.Pwr335A = new OOCalsRVGOs(0, "Fixed Power Supply 5/3.3V Ammeter", 1, 2);
                this.Pwr335A[0] = new OOCalsRVGO(0, "VCC ammeter", "Ammeter of Fixed Power Supply 5/3.3V", 2, 0.0, 1.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0xb4), (float*) ((byte*) pcal2 + 0xb0), null, null);
                this.PwrPosA = new OOCalsRVGOs(0, "Positive Power Supply Current & Ammeter", 2, 3);
                this.PwrPosA[0] = new OOCalsRVGO(0, "VP+ current", "Positive Power Supply Current", 2, 0.2, 1.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0x7c), (float*) ((byte*) pcal2 + 120), null, null);
                this.PwrPosA[1] = new OOCalsRVGO(0, "VP+ ammeter", "Ammeter of Positive Power Supply", 2, 0.0, 1.2, 0.0, 0.0, (float*) ((byte*) pcal2 + 0xc4), (float*) ((byte*) pcal2 + 0xc0), null, null);
                this.PwrNegA = new OOCalsRVGOs(0, "Negative Power Supply Current & Ammeter", 2, 3);
                this.PwrNegA[0] = new OOCalsRVGO(0, "VP- current", "Negative Power Supply Current", 2, -0.2, -1.0, 0.0, 0.0, (float*) ((byte*) pcal2 + 0x84), (float*) ((byte*) pcal2 + 0x80), null, null);
                this.PwrNegA[1] = new OOCalsRVGO(0, "VP- ammeter", "Ammeter of Negative Power Supply", 2, 0.0, -1.2, 0.0, 0.0, (float*) ((byte*) pcal2 + 0xd4), (float*) ((byte*) pcal2 + 0xd0), null, null);
                this.Ref = new OOCalsRVGOs[2];
                int Cnt = 0;
                while (Cnt < this.Ref.Length)
                {
                    this.Ref[Cnt] = new OOCalsRVGOs(0, "Reference Voltage " + (Cnt + 1), 1, 3);
                    this.Ref[Cnt].Index = Cnt;
                    // Each reference uses 8 bytes from 0xF0, so VRef 1 gets 0xF4/0xF0 and VRef 2
                    // gets 0xFC/0xF8. The field pcal here holds the same address as pcal2.
                    this.Ref[Cnt][0] = new OOCalsRVGO(0, "VRef " + (Cnt + 1), "Reference Voltage " + (Cnt + 1), 3, 0.0, 10.0, 0.0, 0.0, (float*) ((byte*) pcal + 240 + (Cnt * 8) + 4), (float*) ((byte*) pcal + 240 + (Cnt * 8)), null, null);
                    Cnt++;
                }
                this.AwgCst = new OOCalsRVGOs[2];
                Cnt = 0;
                while (Cnt < this.AwgCst.Length)
                {
                    this.AwgCst[Cnt] = new OOCalsRVGOs(4, "Arbitrary Waveform Generator " + (Cnt + 1) + " Constant", 1, 1);
                    this.AwgCst[Cnt].Index = Cnt;
                    // One float per channel, at 0x100 and 0x104, which are the last 8 bytes of the
                    // block.
                    this.AwgCst[Cnt][0] = new OOCalsRVGO(4, "AWG CST " + (Cnt + 1), "Analog Waveform Generator Constant Channel " + (Cnt + 1), 1, 0.0, 0.0, 0.0, 0.0, (float*) ((byte*) pcal + (0x100 + (Cnt * 4))), null, null, null);
                    Cnt++;
                }
                this.AwgCD = new OOCalsRVGOs[2];
                Cnt = 0;
                while (Cnt < this.AwgCD.Length)
                {
                    this.AwgCD[Cnt] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (Cnt + 1), 1, 5);
                    this.AwgCD[Cnt].Index = Cnt;
                    // Three floats per channel, spaced 12 bytes apart and passed in the order +8,
                    // +0, +4. Channel 1 gets 0xE0, 0xD8 and 0xDC, and channel 2 gets 0xEC, 0xE4
                    // and 0xE8.
                    this.AwgCD[Cnt][0] = new OOCalsRVGO(1, "AWG " + (Cnt + 1), "Analog Waveform Generator Channel " + (Cnt + 1), 5, 0.0, 5.0, 5.0, 0.0, (float*) ((byte*) pcal + (0xd8 + (Cnt * 12)) + 8), (float*) ((byte*) pcal + (0xd8 + (Cnt * 12))), (float*) ((byte*) pcal + (0xd8 + (Cnt * 12)) + 4), null);
                    Cnt++;
                }
                this.AwgE = new OOCalsRVGOs[2];
                Cnt = 0;
                while (Cnt < this.AwgE.Length)
                {
                    this.AwgE[Cnt] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (Cnt + 1), 1, 3);
                    this.AwgE[Cnt].Index = Cnt;
                    // These are the same three floats as AwgCD for this channel, so editing
                    // through either group changes the same stored values; only the numeric
                    // arguments differ.
                    this.AwgE[Cnt][0] = new OOCalsRVGO(1, "AWG " + (Cnt + 1), "Analog Waveform Generator Channel " + (Cnt + 1), 3, 0.0, 10.0, 0.0, 0.0, (float*) ((byte*) pcal + (0xd8 + (Cnt * 12)) + 8), (float*) ((byte*) pcal + (0xd8 + (Cnt * 12))), (float*) ((byte*) pcal + (0xd8 + (Cnt * 12)) + 4), null);
                    Cnt++;
                }
                this.Vmtr = new OOCalsRVGOs(2, "Voltmeters", 4, 1);
                Cnt = 0;
                while (Cnt < 4)
                {
                    // Each voltmeter uses 8 bytes from 0x88, so VMTR 1 gets 0x8C/0x88 and VMTR 4
                    // gets 0xA4/0xA0.
                    this.Vmtr[Cnt] = new OOCalsRVGO(2, "VMTR " + (Cnt + 1), "Voltmeter " + (Cnt + 1), 3, 0.0, 10.0, 0.0, 0.0, (float*) ((byte*) pcal + (0x88 + (Cnt * 8)) + 4), (float*) ((byte*) pcal + (0x88 + (Cnt * 8))), null, null);
                    Cnt++;
                }
                this.Osc = new OOCalsRVGOs(3, "Oscilloscope", 8, 1);
                Cnt = 0;
                while (Cnt < 4)
                {
                    // Items alternate by gain: Osc[2·n] is channel n+1 at low gain and Osc[2·n+1]
                    // is the same channel at high gain. Each channel owns 24 bytes from n·0x18,
                    // with low gain at +8, +0, +4 and high gain at +20, +12, +16, so channel 4
                    // ends at 0x5F.
                    this.Osc[Cnt * 2] = new OOCalsRVGO(3, "Scope " + (Cnt + 1) + " LG", "Oscilloscope Channel " + (Cnt + 1) + " (Low Gain)", 5, 0.0, 1.2, 10.0, 0.0, (float*) ((byte*) pcal + ((Cnt * 0x18) + 8)), (float*) ((byte*) pcal + (Cnt * 0x18)), (float*) ((byte*) pcal + (Cnt * 0x18) + 4), null);
                    this.Osc[(Cnt * 2) + 1] = new OOCalsRVGO(3, "Scope " + (Cnt + 1) + " HG", "Oscilloscope Channel " + (Cnt + 1) + " (High Gain)", 5, 0.0, 0.2, 10.0, 0.0, (float*) ((byte*) pcal + ((Cnt * 0x18) + 20)), (float*) ((byte*) pcal + ((Cnt * 0x18) + 12)), (float*) ((byte*) pcal + ((Cnt * 0x18) + 12) + 4), null);
                    Cnt++;
                }
                // This is set only after every group is built, so the finally block can tell a
                // finished constructor from one that threw.
                argOK = true;
            }
            finally
            {
                if (!argOK)
                {
                    // base.Dispose is called non-virtually here, so this class's Dispose override
                    // and FreeCalibration do not run on this path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Frees both calibration blocks and clears the base class's view of them.
        /// </summary>
        private unsafe void FreeCalibration()
        {
            // Items built in the constructor still hold pointers into pcal, and nothing here
            // detaches them.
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
                    // The finally makes the base cleanup run even if freeing the blocks throws.
                    this.FreeCalibration();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // With argDisposing false only the base runs; the blocks are freed only on the
                // disposing path.
                base.Dispose(false);
            }
        }

        public override unsafe OOCalsRVGOs[] List
        {
            get
            {
                BindingList<OOCalsRVGOs> SobOrg;
                OOCalsRVGOs[] List;
                // The labels are reassigned on every read, so any other Lbl set on these groups is
                // overwritten each time List is read.
                this.Pwr335V.Lbl = "Vcc";
                this.PwrPosV.Lbl = "VP+";
                this.PwrNegV.Lbl = "VP-";
                this.Pwr335A.Lbl = "Vcc";
                this.PwrPosA.Lbl = "VP+";
                this.PwrNegA.Lbl = "VP-";
                this.Ref[0].Lbl = "Vref 1";
                this.Ref[1].Lbl = "Vref 2";
                this.AwgCst[0].Lbl = "AWG 1";
                this.AwgCst[1].Lbl = "AWG 2";
                this.AwgCD[0].Lbl = "AWG 1";
                this.AwgCD[1].Lbl = "AWG 2";
                this.AwgE[0].Lbl = "AWG 1";
                this.AwgE[1].Lbl = "AWG 2";
                this.Vmtr.Lbl = "Vmtr x";
                this.Osc.Lbl = "Scope x DC";
                SobOrg = new BindingList<OOCalsRVGOs>();
                SobOrg.Add(this.Pwr335V);
                SobOrg.Add(this.PwrPosV);
                SobOrg.Add(this.PwrNegV);
                SobOrg.Add(this.Pwr335A);
                SobOrg.Add(this.PwrPosA);
                SobOrg.Add(this.PwrNegA);
                SobOrg.Add(this.Ref[0]);
                SobOrg.Add(this.Ref[1]);
                SobOrg.Add(this.Vmtr);
                // Reads an int at byte 0x158 of dinstinfo, and only the value exactly 2 adds the
                // AWG constant groups. With a null dinstinfo neither this branch nor the AwgE
                // branch applies, so AwgCD is used.
                if ((this.dinstinfo != null) && (*((int*) ((byte*) this.dinstinfo + 0x158)) == 2))
                {
                    SobOrg.Add(this.AwgCst[0]);
                    SobOrg.Add(this.AwgCst[1]);
                }
                // Value 2 gives AwgCst and then AwgCD, for 14 groups in all. Value 4 or more gives
                // AwgE, for 12 groups. Value 3 or a null dinstinfo gives AwgCD, also 12 groups.
                if ((this.dinstinfo != null) && (*((int*) ((byte*) this.dinstinfo + 0x158)) >= 4))
                {
                    SobOrg.Add(this.AwgE[0]);
                    SobOrg.Add(this.AwgE[1]);
                }
                else
                {
                    SobOrg.Add(this.AwgCD[0]);
                    SobOrg.Add(this.AwgCD[1]);
                }
                SobOrg.Add(this.Osc);
                // Count - 1 + 1 is just Count. A new array is built on every read, but the groups
                // in it are the same instances held in the fields.
                List = new OOCalsRVGOs[SobOrg.Count - 1 + 1];
                SobOrg.CopyTo(List, 0);
                OOCalsRVGOs[] List2 = List;
                return List2;
            }
        }
    }
}
