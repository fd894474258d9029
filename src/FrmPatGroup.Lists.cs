using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The lists of the bus dialog: lstBus2 holds the lines not in the bus, highest first;
    /// lstBus holds the pins of the bus, the last pin at the top. Items read "DIO n " (or
    /// "DIO ND " for a pin with no line), so BusContains can match them by prefix.
    /// </summary>
    public partial class FrmPatGroup
    {
        bool fNumLock;

        /// <summary>
        /// Fills the available list with every line the bus does not hold. Lines other channels
        /// use are marked "(used)". In single signal mode the constructor has filled the list
        /// with the pin choice, which stays as it is.
        /// </summary>
        unsafe void BuildBusList2()
        {
            int iPos;
            byte cChannel;
            string szPin;

            if (chnl != null && chnl.Pins == null)
                return;

            if (channels.GetType() == typeof(OOPatChannels))
                cChannel = *((byte*)OOControl.dinstinfo + 2135);
            else
                cChannel = *((byte*)OOControl.dinstinfo + 2136);

            lstBus2.BeginUpdate();
            lstBus2.Items.Clear();
            for (iPos = cChannel - 1; iPos >= 0; iPos--)
            {
                szPin = string.Format("DIO {0} ", iPos);
                if (BusContains(szPin))
                    continue;
                // A count of 1 on a line the edited bus holds is the bus's own use.
                if (iPos < channels.FreePins.Length && channels.FreePins[iPos] > (chnl != null && chnl.ContainsPin(iPos) ? 1 : 0))
                    szPin += " (used)";
                lstBus2.Items.Add(szPin);
            }
            lstBus2.EndUpdate();

            DoMSB();
            DoButtons();
        }

        /// <summary>
        /// The line of a list item: "DIO n ..." gives n; "DIO ND " and "none" give -1.
        /// </summary>
        static int PinOf(object o)
        {
            int l;
            string[] rgsz = o.ToString().Split(' ');
            if (rgsz.Length > 1 && int.TryParse(rgsz[1], out l))
                return l;
            return -1;
        }

        static string BusText(int l)
        {
            return string.Format("DIO {0} ", l < 0 ? "ND" : l.ToString());
        }

        /// <summary>
        /// The MSB follows the LSB and the pin count; Vector has no binary point, so neither
        /// is editable there.
        /// </summary>
        void DoMSB()
        {
            bool fVector = cboFormat.SelectedIndex == (int)TPatFormat.Vector;
            numLSB.Enabled = !fVector;
            numMSB.Enabled = !fVector;
            fNumLock = true;
            try
            {
                Utils.NumValue(numMSB, (double)numLSB.Value + Math.Max(0, lstBus.Items.Count - 1));
            }
            finally
            {
                fNumLock = false;
            }
        }

        void DoButtons()
        {
            if (chnl != null && chnl.Pins == null)
                return;
            btnBusAdd.Enabled = lstBus2.SelectedItems.Count > 0 && lstBus.Items.Count < 32;
            btnBusRem.Enabled = lstBus.Items.Count > 0;
            btnBusUp.Enabled = lstBus.Items.Count > 1;
            btnBusDown.Enabled = lstBus.Items.Count > 1;
        }

        /// <summary>
        /// Moves the selected available lines into the bus before item idx of lstBus (the top
        /// when idx is negative), in the order they are listed; a bus holds 32 pins at most.
        /// </summary>
        void BusInsert(int idx)
        {
            int iSel;
            List<object> rg = new List<object>();

            if (idx < 0 || idx > lstBus.Items.Count)
                idx = 0;
            for (iSel = 0; iSel < lstBus2.SelectedItems.Count; iSel++)
                rg.Add(lstBus2.SelectedItems[iSel]);

            lstBus.ClearSelected();
            for (iSel = 0; iSel < rg.Count && lstBus.Items.Count < 32; iSel++)
            {
                lstBus.Items.Insert(idx, BusText(PinOf(rg[iSel])));
                lstBus.SetSelected(idx, true);
                idx++;
            }
            BuildBusList2();
        }

        /// <summary>
        /// Moves the selected bus pins as one block so that it starts at item idx.
        /// </summary>
        void BusMove(int idx)
        {
            int iSel;
            List<object> rg = new List<object>();

            if (lstBus.SelectedItems.Count == 0)
                return;
            // Items before idx that move take their place with them.
            int iDest = idx;
            for (iSel = 0; iSel < lstBus.Items.Count; iSel++)
            {
                if (IsBusSelected(iSel))
                {
                    rg.Add(lstBus.Items[iSel]);
                    if (iSel < idx)
                        iDest--;
                }
            }
            for (iSel = lstBus.Items.Count - 1; iSel >= 0; iSel--)
            {
                if (IsBusSelected(iSel))
                    lstBus.Items.RemoveAt(iSel);
            }
            if (iDest < 0)
                iDest = 0;
            if (iDest > lstBus.Items.Count)
                iDest = lstBus.Items.Count;
            lstBus.ClearSelected();
            for (iSel = 0; iSel < rg.Count; iSel++)
            {
                lstBus.Items.Insert(iDest + iSel, rg[iSel]);
                lstBus.SetSelected(iDest + iSel, true);
            }
        }

        /// <summary>
        /// The bus pins in pin order: lstBus shows the last pin first.
        /// </summary>
        int[] BusPins()
        {
            int c = lstBus.Items.Count;
            int[] rg = new int[c];
            for (int i = 0; i < c; i++)
                rg[c - 1 - i] = PinOf(lstBus.Items[i]);
            return rg;
        }

        /// <summary>
        /// OK: applies the pin (single signal) or the pins and format (bus) to the channel, or
        /// inserts a new bus before idxInsert. Pins other channels hold go through CanAddPins,
        /// which may ask to take them over; a cancel keeps the dialog open.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            int i;
            int[] rg;
            bool fBus;
            OODigChannel ch;

            if (chnl != null && chnl.Pins == null)
            {
                // single bit: the last item is "none"
                int l = chnl.Pin;
                if (lstBus2.SelectedIndex >= 0)
                    l = lstBus2.SelectedIndex == lstBus2.Items.Count - 1 ? -1 : PinOf(lstBus2.SelectedItem);
                rg = new int[] { l };
                if (l >= 0 && channels.CanAddPins(rg, chnl) < 0)
                    return;
                chnl.Name = txtName.Text;
                // Below -1 the user left the line with its owner.
                if (rg[0] >= -1)
                    chnl.Pin = rg[0];
                chnl.DoEventView();
            }
            else
            {
                rg = BusPins();
                if (!channels.CanAdd(rg.Length - (chnl != null ? chnl.PinCount : -1), true))
                    return;
                if (channels.CanAddPins(rg, chnl) < 0)
                    return;
                List<int> rgPin = new List<int>();
                for (i = 0; i < rg.Length; i++)
                {
                    if (rg[i] >= -1)
                        rgPin.Add(rg[i]);
                }

                ch = chnl;
                if (ch == null)
                    ch = channels.InsertBus(idxInsert);
                if (ch == null)
                    return;
                ch.Name = txtName.Text;
                ch.AnalogShow = chkAnalog.Checked;
                ch.Bus.Format = (TPatFormat)Math.Max(0, cboFormat.SelectedIndex);
                ch.Bus.Endianness = Math.Max(0, cboEndian.SelectedIndex);

                // The pins keep their objects (colours, names) where they stay. An interpreter
                // keeps its pin slots (data, clock, select...): only their lines change, and a
                // slot left over gets no line.
                fBus = ch.IntType == TIntType.Bus;
                for (i = 0; i < rgPin.Count; i++)
                {
                    if (i < ch.Pins.Count)
                        ch.Pins[i].Pin = rgPin[i];
                    else if (fBus)
                        ch.Insert(-1, rgPin[i]);
                }
                for (i = ch.Pins.Count - 1; i >= rgPin.Count; i--)
                {
                    if (fBus)
                        ch.Rem(i, true);
                    else
                        ch.Pins[i].Pin = -1;
                }

                // PinsCount bounds the LSB, so it is set by DoPinNames before the LSB.
                ch.DoPinNames();
                Utils.NumTyped(numLSB, null);
                ch.Bus.LSB = (int)numLSB.Value;
                ch.DoPinNames();
            }

            channels.DoEventConfig();
            channels.DoEventView();
            DialogResult = DialogResult.OK;
        }

        private void cboFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            DoMSB();
        }

        private void cboEndian_SelectedIndexChanged(object sender, EventArgs e)
        {
            DoMSB();
        }

        private void numMSB_ValueChanged(object sender, EventArgs e)
        {
            if (fNumLock)
                return;
            fNumLock = true;
            try
            {
                Utils.NumValue(numLSB, (double)numMSB.Value - Math.Max(0, lstBus.Items.Count - 1));
            }
            finally
            {
                fNumLock = false;
            }
            DoMSB();
        }

        private void numLSB_ValueChanged(object sender, EventArgs e)
        {
            if (fNumLock)
                return;
            DoMSB();
        }

        private void btnBusAdd_Click(object sender, EventArgs e)
        {
            int idx = -1;
            if (lstBus.SelectedIndices.Count > 0)
                idx = lstBus.SelectedIndices[0];
            BusInsert(idx);
        }

        private void btnBusRem_Click(object sender, EventArgs e)
        {
            int iSel;
            for (iSel = lstBus.Items.Count - 1; iSel >= 0; iSel--)
            {
                if (IsBusSelected(iSel))
                    lstBus.Items.RemoveAt(iSel);
            }
            BuildBusList2();
        }

        private void btnBusUp_Click(object sender, EventArgs e)
        {
            if (lstBus.SelectedIndices.Count == 0)
                return;
            BusMove(lstBus.SelectedIndices[0] - 1);
        }

        private void btnBusDown_Click(object sender, EventArgs e)
        {
            int iSel;
            if (lstBus.SelectedIndices.Count == 0)
                return;
            iSel = lstBus.SelectedIndices[lstBus.SelectedIndices.Count - 1];
            // The block ends one place lower: it starts after the item that follows it.
            BusMove(iSel + 2);
        }

        private void lstBus2_SelectedIndexChanged(object sender, EventArgs e)
        {
            DoButtons();
        }

        /* ---------------------------------------------------------------- */
        // drag and drop: available to selected adds, selected to available removes, a right
        // button drag in the selected list reorders
        /* ---------------------------------------------------------------- */

        private void lstBus2_MouseDown(object sender, MouseEventArgs e)
        {
            if (chnl != null && chnl.Pins == null)
                return;
            int idx = lstBus2.IndexFromPoint(e.Location);
            if (e.Button != MouseButtons.Left || idx < 0 || !lstBus2.GetSelected(idx))
                return;
            DoButtons();
            lstBus2.DoDragDrop(lstBus2, DragDropEffects.Move);
        }

        private void lstBus_MouseDown(object sender, MouseEventArgs e)
        {
            int idx = lstBus.IndexFromPoint(e.Location);
            if (idx < 0)
                return;
            if (e.Button == MouseButtons.Right)
            {
                if (!lstBus.GetSelected(idx))
                {
                    lstBus.ClearSelected();
                    lstBus.SetSelected(idx, true);
                }
                pBusDrag = idx;
                lstBus.DoDragDrop(lstBus, DragDropEffects.Move);
                pBusDrag = -1;
            }
            else if (e.Button == MouseButtons.Left && lstBus.GetSelected(idx))
            {
                pBusDrag = -1;
                lstBus.DoDragDrop(lstBus, DragDropEffects.Move);
            }
        }

        private void lstBus_DragOver(object sender, DragEventArgs e)
        {
            ListBox lb = e.Data.GetData(typeof(ListBox)) as ListBox;
            // Pins are added from the available list; the selected list itself only takes its
            // own right button drag.
            if (lb == lstBus2 || (lb == lstBus && pBusDrag >= 0))
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;
        }

        private void lstBus_DragDrop(object sender, DragEventArgs e)
        {
            ListBox lb = e.Data.GetData(typeof(ListBox)) as ListBox;
            int idx = lstBus.IndexFromPoint(lstBus.PointToClient(new System.Drawing.Point(e.X, e.Y)));
            if (idx < 0)
                idx = lstBus.Items.Count;
            if (lb == lstBus2)
                BusInsert(idx);
            else if (lb == lstBus && pBusDrag >= 0 && idx != pBusDrag)
                BusMove(idx > pBusDrag ? idx + 1 : idx);
        }

        private void lstBus2_DragOver(object sender, DragEventArgs e)
        {
            ListBox lb = e.Data.GetData(typeof(ListBox)) as ListBox;
            if (lb == lstBus && pBusDrag < 0)
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;
        }

        private void lstBus2_DragDrop(object sender, DragEventArgs e)
        {
            ListBox lb = e.Data.GetData(typeof(ListBox)) as ListBox;
            if (lb == lstBus && pBusDrag < 0)
                btnBusRem_Click(null, null);
        }
    }
}
