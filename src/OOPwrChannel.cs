/*
 * Represents one plotted power measurement: either a single node of an instrument channel, or two
 * nodes combined by addition, subtraction or multiplication. Construction stores the channel and
 * node indexes, then subscribes to the acquisition's EventAcq and the static
 * OOControl.EventDevice. OnDevice reads the device description through unsafe pointers to derive
 * the name, label, units, precision and value range. The range in turn drives the AbsMax, Bipolar
 * and Invert flags and the fixed Scale used when auto-scaling is off.
 */
using System;
using System.Linq;

namespace Instrumentation
{
    public partial class OOPwrChannel : IDisposable
    {
        public event SimpleEvent EventValue;
        protected void raise_EventValue()
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // handler list.
            var value_ = EventValue;
            if (value_ == null) return;
            value_();
        }

        public double[] rgData;

        public OOLogic Run;
        public Int32 idxChannel;
        public Int32 idxChannel2;
        public Int32 idxNode;
        public Int32 idxNode2;
        public string Name;
        public string Label;
        public Int32 idxOpAddSubMul;
        /// <summary>
        /// Valid, Max, Min and Index are not written in this code.
        /// </summary>
        public Int32 Valid;
        public Double Max;
        public Double Min;
        public Int32 Index;
        public Boolean Display;
        public Boolean AutoScale;
        public Boolean Selected;
        public String Ext;
        public OODraw DrawText;
        public OODraw DrawPlot;

        public int idx;
        public OOPwrChannel(OOPwrAcq pAcq, int idxChannel, int idxNode, int idxChannel2, int idxNode2, int idxOpAddSubMul, string szUnits)
        {
            Init(pAcq, idxChannel, idxNode, idxChannel2, idxNode2, idxOpAddSubMul, szUnits);
        }
        public OOPwrChannel(OOPwrAcq pAcq, int idxChannel, int idxNode)
        {
            Init(pAcq, idxChannel, idxNode, -1, -1, -1, null);
        }

        /// <summary>
        /// Linear search over the first cNodes entries for the first node whose analogio matches;
        /// it returns null when none matches.
        /// </summary>
        private unsafe _PWRINFONODE* GetNode(_PWRINFO* ppwrch, Byte analogio)
        {
            _PWRINFONODE* node;
            for (int i = 0; ; i++)
            {
                if (i >= ppwrch->cNodes)
                {
                    node = null;
                    break;
                }
                if (ppwrch->node[i].analogio != analogio)
                {
                    continue;
                }
                node = &ppwrch->node[i];
                break;
            }
            return node;
        }

        private unsafe void Init(OOPwrAcq pAcq, int idxChannel, int idxNode, int idxChannel2, int idxNode2, int idxOpAddSubMul, string szUnits)
        {
            // The indexes must be stored before OnDevice runs at the end of Init, because OnDevice
            // reads them.
            this.idxChannel = idxChannel;
            this.idxNode = idxNode;
            this.idxChannel2 = idxChannel2;
            this.idxNode2 = idxNode2;

            this.pAcq = pAcq;
            this.idxOpAddSubMul = idxOpAddSubMul;
            // Units given here are kept only for combined channels; OnDevice replaces Ext with the
            // node's own units when there is no second channel.
            this.Ext = szUnits;

            AutoScale = true;
            Display = true;
            Selected = false;  
         
            // Two draw objects: GetDraw(false) for text, GetDraw(true) for the plot.
            DrawText = GetDraw(false);
            DrawPlot = GetDraw(true);

            idx = -1;
            // Handler delegates are kept in fields, so the same instances are the ones attached to
            // the events.
            pEventAcq = new SimpleEvent(OnEventAcq);
            pAcq.EventAcq += pEventAcq;
            pEventDevice = new SimpleEvent(OnDevice);
            OOControl.EventDevice += pEventDevice;
            // Runs once at construction to fill in the device-derived fields before any device
            // event arrives.
            OnDevice();
        }

        public unsafe void OnDevice()
        {
            _PWRINFO* pwrch, pwrch2;
            _PWRINFONODE* node, node2;
            double max, min;
            // Indexes are used without range checks against the device tables.
            pwrch = &OOControl.instinfo->pwrinfo[idxChannel];
            node = &pwrch->node[idxNode];
            pwrch2 = null;
            node2 = null;
            if(idxChannel2 >= 0)
            {
                pwrch2 = &OOControl.instinfo->pwrinfo[idxChannel2];
                node2 = &pwrch2->node[idxNode2];
                if (node2 == null)
                {
                    return;
                }
            }
            min = node->Min;
            max = node->Max;

            if(idxChannel2 < 0)
            {
                Ext = new String(node->ext);
            }

            // Precision is chosen only from the first node's analogio: 2 gives 0.01, 3 gives
            // 0.002, anything else 0.0002.
            if (node->analogio == 2)
            {
                Precision = 0.01;
            }
            else if (node->analogio == 3)
            {
                Precision = 0.002;
            }
            else
            {
                Precision = 0.0002;
            }

            Name = new String(pwrch->name);
            Label = new String(pwrch->label);
            // Meter-type channels take their label from the node name instead of the channel
            // label.
            if (Label == "VMTR" || Label == "AMTR")
            {
                Label = new String(node->name);
            }

            if(pwrch2 != null)
            {
                Name += " " + new String(node->name);
                if (idxOpAddSubMul == 0) // +
                {
                    Name += " + ";
                    Label += " + ";
                    // The range is taken over all four end-point combinations so it stays correct
                    // whatever the signs; for multiplication with [-2,3] and [-1,4] the products
                    // 12, 2, -3 and -8 give max 12 and min -8.
                    max = Math.Max(Math.Max(node->Max + node2->Max, node->Min + node2->Min), Math.Max(node->Max + node2->Min, node->Min + node2->Max));
                    min = Math.Min(Math.Min(node->Max + node2->Max, node->Min + node2->Min), Math.Min(node->Max + node2->Min, node->Min + node2->Max));
                }
                else if (idxOpAddSubMul == 1) // -
                {
                    Name += " - ";
                    Label += " - ";
                    max = Math.Max(Math.Max(node->Max - node2->Max, node->Min - node2->Min), Math.Max(node->Max - node2->Min, node->Min - node2->Max));
                    min = Math.Min(Math.Min(node->Max - node2->Max, node->Min - node2->Min), Math.Min(node->Max - node2->Min, node->Min - node2->Max));
                }
                else if (idxOpAddSubMul == 2) // *
                {
                    Name += " X ";
                    Label += " X ";
                    max = Math.Max(Math.Max(node->Max * node2->Max, node->Min * node2->Min), Math.Max(node->Max * node2->Min, node->Min * node2->Max));
                    min = Math.Min(Math.Min(node->Max * node2->Max, node->Min * node2->Min), Math.Min(node->Max * node2->Min, node->Min * node2->Max));
                }
                Name += new String(pwrch2->name);
                Name += " " + new String(node2->name);
                string label2 = new String(pwrch2->label);
                if (label2 == "VMTR" || label2 == "AMTR")
                {
                    Label += new String(node2->name);
                }
                else
                {
                    Label += label2;
                }
            }
            // AbsMax is the larger magnitude of the two range ends; e.g. [-8,12] gives 12.
            AbsMax = Math.Max(Math.Abs(min), Math.Abs(max));

            // Bipolar means the range crosses zero; Invert means it is entirely at or below zero,
            // e.g. [-5,0] gives Invert true and Bipolar false.
            Bipolar = min < 0 && max > 0;
            Invert = min < 0 && max <= 0;
        }

        /// <summary>
        /// With auto-scaling on, iScale is used, and it is assigned outside this file; otherwise
        /// the fixed device magnitude AbsMax is used.
        /// </summary>
        public double Scale { get { return AutoScale? iScale : AbsMax; } }
        public double Precision;
        public double AbsMax;
        public bool Invert;
        public bool Bipolar;
        public OOPwrAcq pAcq;
        private double iScale;
        private SimpleEvent pEventAcq;
        private SimpleEvent pEventDevice;



        protected virtual void Dispose(Boolean fDisposing)
        {
            // Managed cleanup lives in DisposeManaged, which runs only on an explicit Dispose.
            if (fDisposing)
            {
                DisposeManaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
  
    }
}
