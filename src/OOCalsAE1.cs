/*
 * Sets up the calibration data for one instrument. It allocates two zeroed native calibration
 * records, a working copy and an original copy, and builds groups of calibration entries. Each
 * entry holds pointers to fields of the working record, so values handled through an entry live in
 * native memory rather than in managed fields. The List property hands out a fixed, ordered array
 * of groups. Disposal frees both native records before the base class's own disposal runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Instrumentation {
    public partial class OOCalsAE1 : OOCals {
        /// <summary>
        /// pcal is the record the entries below point into, and pcalOrg is a second record of the
        /// same layout. The constructor also stores both pointers in the base class's vcal and
        /// vcalOrg.
        /// </summary>
        unsafe public _CALIBAE1* pcal, pcalOrg;
        public OOCalsRVGOs[] PwrV;
        public OOCalsRVGOs[] PwrA;
        public OOCalsRVGOs Vmtr;
        public OOCalsRVGOs Amtr;
        public OOCalsRVGOs[] Ref;
        public OOCalsRVGOs[] Awg;
        public OOCalsRVGOs Osc;

        /// <summary>
        /// The local flag turns true only as the last step of the try block. Any exception raised
        /// while allocating or building entries therefore reaches the finally block with the flag
        /// still false, which triggers base.Dispose(true).
        /// </summary>
        unsafe public OOCalsAE1() {
            bool f = false;
            try {
                CalibName = "Calritor Analog Explorer Calibration";
                // cbcal holds the record size in bytes, and the two memset calls below use it.
                cbcal = sizeof(_CALIBAE1);

                pcalOrg = (_CALIBAE1*)Module1.malloc((UInt32)sizeof(_CALIBAE1));
                vcalOrg = pcalOrg;
                pcal = (_CALIBAE1*)Module1.malloc((UInt32)sizeof(_CALIBAE1));
                vcal = pcal;
                // Both records are zeroed so that every field an entry points to starts at 0
                // instead of whatever the allocation held.
                Module1.memset(pcalOrg, 0, (UInt32)cbcal);
                Module1.memset(pcal, 0, (UInt32)cbcal);

                //Voltage Power Supplies
                PwrV = new OOCalsRVGOs[3];
                PwrV[0] = new OOCalsRVGOs(0, "Digital Power Supply Voltage", 2, 3);
                PwrV[0].Lbl = "VCC";
                // Every entry takes field addresses from pcal, never pcalOrg. VCC, VP+ and VP- use
                // slots 1, 2 and 3 of rgCalVSrc and rgCalVMtr.
                PwrV[0][0] = new OOCalsRVGO(0, "VCC voltage", "Digital Power Supply Voltage", 2, 2, 7, 0, 0, &pcal->rgCalVSrc[1].flSetScaleOffset, &pcal->rgCalVSrc[1].flSetScale, null, null);
                PwrV[0][1] = new OOCalsRVGO(0, "VCC vmeter", "Digital Power Supply Voltmeter", 2, 0, 9, 0, 0, &pcal->rgCalVMtr[1].flScaleOffset, &pcal->rgCalVMtr[1].flScale, null, null);
                PwrV[1] = new OOCalsRVGOs(0, "Positive Power Supply Voltage", 2, 3);
                PwrV[1].Lbl = "VP+";
                PwrV[1][0] = new OOCalsRVGO(0, "VP+ voltage", "Positive Power Supply Voltage", 2, 2, 7, 0, 0, &pcal->rgCalVSrc[2].flSetScaleOffset, &pcal->rgCalVSrc[2].flSetScale, null, null);
                PwrV[1][1] = new OOCalsRVGO(0, "VP+ vmeter", "Positive Power Supply Voltmeter", 2, 0, 9, 0, 0, &pcal->rgCalVMtr[2].flScaleOffset, &pcal->rgCalVMtr[2].flScale, null, null);
                PwrV[2] = new OOCalsRVGOs(0, "Negative Power Supply Voltage", 2, 3);
                PwrV[2].Lbl = "VP-";
                // The negative supply passes the positive supply's numeric arguments with the sign
                // flipped, for example -2 and -7 in place of 2 and 7.
                PwrV[2][0] = new OOCalsRVGO(0, "VP- voltage", "Negative Power Supply Voltage", 2, -2, -7, 0, 0, &pcal->rgCalVSrc[3].flSetScaleOffset, &pcal->rgCalVSrc[3].flSetScale, null, null);
                PwrV[2][1] = new OOCalsRVGO(0, "VP- vmeter", "Negative Power Supply Voltmeter", 2, 0, -9, 0, 0, &pcal->rgCalVMtr[3].flScaleOffset, &pcal->rgCalVMtr[3].flScale, null, null);

                //Current Power Supplies
                PwrA = new OOCalsRVGOs[3];
                PwrA[0] = new OOCalsRVGOs(0, "Digital Power Supply Curret", 2, 3);
                PwrA[0].Lbl = "VCC";
                // The current groups reuse the same rgCalVSrc and rgCalVMtr slots as the voltage
                // groups. They bind the get-scale pair of the source and the offset/range pair of
                // the meter instead of the set-scale and scale fields.
                PwrA[0][0] = new OOCalsRVGO(0, "VCC voltage", "Digital Power Supply Curret", 2, 0.2, 1, 0, 0, &pcal->rgCalVSrc[1].flGetScaleOffset, &pcal->rgCalVSrc[1].flGetScale, null, null);
                PwrA[0][1] = new OOCalsRVGO(0, "VCC vmeter", "Digital Power Supply Ammeter", 2, 0, 1.2, 0, 0, &pcal->rgCalVMtr[1].flOffset, &pcal->rgCalVMtr[1].flRange, null, null);
                PwrA[1] = new OOCalsRVGOs(0, "Positive Power Supply Curret", 2, 3);
                PwrA[1].Lbl = "VP+";
                PwrA[1][0] = new OOCalsRVGO(0, "VP+ voltage", "Positive Power Supply Curret", 2, 0.2, 1, 0, 0, &pcal->rgCalVSrc[2].flGetScaleOffset, &pcal->rgCalVSrc[2].flGetScale, null, null);
                PwrA[1][1] = new OOCalsRVGO(0, "VP+ ameter", "Positive Power Supply Ammeter", 2, 0, 1.2, 0, 0, &pcal->rgCalVMtr[2].flOffset, &pcal->rgCalVMtr[2].flRange, null, null);
                PwrA[2] = new OOCalsRVGOs(0, "Negative Power Supply Curret", 2, 3);
                PwrA[2].Lbl = "VP-";
                PwrA[2][0] = new OOCalsRVGO(0, "VP- voltage", "Negative Power Supply Curret", 2, -0.2, -1, 0, 0, &pcal->rgCalVSrc[3].flGetScaleOffset, &pcal->rgCalVSrc[3].flGetScale, null, null);
                PwrA[2][1] = new OOCalsRVGO(0, "VP- ameter", "Negative Power Supply Ammeter", 2, 0, -1.2, 0, 0, &pcal->rgCalVMtr[3].flOffset, &pcal->rgCalVMtr[3].flRange, null, null);

                //Ref
                Ref = new OOCalsRVGOs[2];
                // Each of the two reference groups gets Index i and one entry bound to
                // rgCalVRef[i].
                for(int i = 0; i < Ref.Length; i++) {
                    Ref[i] = new OOCalsRVGOs(0, "Reference Voltage "+(i+1), 1, 3);
                    Ref[i].Index = i;
                    Ref[i][0] = new OOCalsRVGO(0, "VRef "+(i+1), "Reference Voltage "+(i+1), 3, 0, 10, 0, 0, &pcal->rgCalVRef[i].fltScale, &pcal->rgCalVRef[i].fltOffset, null, null);
                }

                //Meters
                Vmtr = new OOCalsRVGOs(2, "Voltmeter", 1, 1);
                // The voltmeter and ammeter entries use slots 0 and 1 of rgCalModelMTR.
                Vmtr[0] = new OOCalsRVGO(2, "VMTR", "Voltmeter", 3, 0, 10, 0, 0, &pcal->rgCalModelMTR[0].flScaleOffset, &pcal->rgCalModelMTR[0].flScale, null, null);
                Amtr = new OOCalsRVGOs(2, "Ammeter", 1, 1);
                Amtr[0] = new OOCalsRVGO(2, "AMTR", "Ammeter", 3, 0, 1, 0, 0, &pcal->rgCalModelMTR[1].flScaleOffset, &pcal->rgCalModelMTR[1].flScale, null, null);
                
                //Awg
                Awg = new OOCalsRVGOs[4];
                // Each pass fills two adjacent slots. For example, i = 1 writes Awg[2] (LG) and
                // Awg[3] (HG), both with Index 1 and label "AWG 2".
                for(int i = 0; i < 2; i++) {
                    Awg[i * 2] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (i + 1) + " LG", 1, 5);
                    Awg[(i * 2) + 1] = new OOCalsRVGOs(1, "Arbitrary Waveform Generator " + (i + 1) + " HG", 1, 5);
                    Awg[i * 2].Index = (i);
                    Awg[(i * 2) + 1].Index = (i);
                    Awg[i * 2].Lbl = "AWG " + (i + 1);
                    Awg[(i * 2) + 1].Lbl = "AWG " + (i + 1);
                    // The LG entry binds the plain offset fields of rgCalAWG[i], while the HG
                    // entry on the next line binds the 2G fields of the same element.
                    Awg[i * 2][0] = new OOCalsRVGO(1, "AWG " + (i + 1) + " LG", "Arbitrary Waveform Generator " + (i + 1) + " LG", 5, 0, 1, 4, 0, &pcal->rgCalAWG[i].flOffset, &pcal->rgCalAWG[i].flOffsetVcc, &pcal->rgCalAWG[i].flOffsetVbd, null);
                    Awg[(i * 2) + 1][0] = new OOCalsRVGO(1, "AWG " + (i + 1) + " HG", "Arbitrary Waveform Generator " + (i + 1) + " HG", 5, 0, 4, 4, 0, &pcal->rgCalAWG[i].flOffset2G, &pcal->rgCalAWG[i].flOffset2GVcc, &pcal->rgCalAWG[i].flOffset2GVbd, null);
                }
                
                //Scope
                Osc = new OOCalsRVGOs(3, "Oscilloscope", 4, 2);
                Osc.Lbl = "Scope X";
                // There are four scope channels, and each one is bound to four fields of its own
                // rgCalScopeAFE element.
                for(int i = 0; i < 4; i++) {
                    Osc[i] = new OOCalsRVGO(3, "Scope " + (i + 1), "Oscilloscope Channel " + (i + 1), 7, 0, 4, 4, 2, &pcal->rgCalScopeAFE[i].flOffset, &pcal->rgCalScopeAFE[i].flOffsetVbd, &pcal->rgCalScopeAFE[i].flOffsetVcc, &pcal->rgCalScopeAFE[i].flScale);
                }

                // This is reached only after every allocation and entry has been created, which
                // keeps the finally block from disposing a fully built object.
                f = true;
            } finally {
                if(!f) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Each call builds a new array containing the three voltage supplies, the three current
        /// supplies, the voltmeter, the ammeter, the four AWG groups and the scope, in that order.
        /// The groups themselves are shared, not copied.
        /// </summary>
        public override OOCalsRVGOs[] List {
            get {
                BindingList<OOCalsRVGOs> list = null;
                OOCalsRVGOs[] ret = null;

                list = new BindingList<OOCalsRVGOs>();
                list.Add(PwrV[0]);
                list.Add(PwrV[1]);
                list.Add(PwrV[2]);
                list.Add(PwrA[0]);
                list.Add(PwrA[1]);
                list.Add(PwrA[2]);
                list.Add(Vmtr);
                list.Add(Amtr);
                list.Add(Awg[0]);
                list.Add(Awg[1]);
                list.Add(Awg[2]);
                list.Add(Awg[3]);
                list.Add(Osc);

                ret = new OOCalsRVGOs[list.Count];
                list.CopyTo(ret, 0);
                return ret;
            }
        }

        /// <summary>
        /// Frees both calibration records and clears the base class's view of them.
        /// </summary>
        private unsafe void FreeCalibration() {
            // The working record is freed first, then the original. Nulling the pointers
            // afterwards leaves them null instead of holding freed addresses.
            Module1.free(pcal);
            Module1.free(pcalOrg);
            pcal = null;
            pcalOrg = null;
            vcal = null;
            vcalOrg = null;
        }

        /// <summary>
        /// When f is true, native memory is released first, and the finally block makes sure
        /// base.Dispose(true) still runs. When f is false, only the base class's disposal runs, and
        /// FreeCalibration is not called.
        /// </summary>
        protected override unsafe void Dispose(Boolean f) {
            if(f) {
                try {
                    // The finally block makes base.Dispose run even if FreeCalibration throws.
                    FreeCalibration();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
