/*
 * Lets the user pick measurements for the list hosted by the parent of dgvSelection. The channel
 * combo decides which groups the kind tree shows, and each change of channel, mode or tree
 * selection refreshes txtValue through MeasureText. Add passes the channel, the mode and the
 * node's Name to AddMeasure, moving idxInsert on after each insert. Channel add/remove events
 * rebuild the combo, style events reset the fonts, and Dispose detaches those handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Picks measurements for the measurement list: a channel (or "Global" for the time
    /// measurements), the view mode and the kind from the tree. Add puts the selected kind, or
    /// every kind of a selected group, into the list at idxInsert or at its end.
    /// </summary>
    public partial class FrmOsc2MeasureAdd
    {
        private TreeNode NewNode(string szName, string szText, string szLegend)
        {
            // The Name carries the kind key that Add and DoValue pass on; the tooltip fills txtTip
            // when the node is selected.
            TreeNode node = new TreeNode(szText);
            node.Name = szName;
            node.ToolTipText = szLegend;
            return node;
        }

        bool IsGlobal
        {
            // Index 0 is the "Global" item that OnEventChannelRemove puts first; -1, with nothing
            // selected, also counts as global.
            get { return this.cboChannel.SelectedIndex <= 0; }
        }

        string SzChannel
        {
            get
            {
                // The combo is one ahead of pChannels because of "Global", so SelectedIndex 2
                // gives pChannels[1]; an index outside pChannels gives "".
                int i = this.cboChannel.SelectedIndex - 1;
                return (i >= 0 && i < this.pView.pChannels.Count) ? this.pView.pChannels[i].Name : "";
            }
        }

        string SzMode
        {
            get
            {
                // Index 0 gives "S", 1 gives "V", and anything else, including -1 with no
                // selection, gives "F".
                switch (this.lstMode.SelectedIndex)
                {
                    case 0: return "S";
                    case 1: return "V";
                    default: return "F";
                }
            }
        }

        /// <summary>
        /// The tree shows the time measurements for Global, the level, time, device and cursor
        /// measurements for a channel.
        /// </summary>
        private void cboChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.treeType.BeginUpdate();
            this.treeType.Nodes.Clear();
            if (this.IsGlobal)
            {
                this.treeType.Nodes.Add(this.nodeGlobal);
                this.treeType.Nodes.Add(this.nodeTimeCursor);
            }
            else
            {
                this.treeType.Nodes.Add(this.nodeVertical);
                this.treeType.Nodes.Add(this.nodeHorizontal);
                this.treeType.Nodes.Add(this.nodeOthers);
                this.treeType.Nodes.Add(this.nodeCursor);
            }
            this.treeType.ExpandAll();
            this.treeType.EndUpdate();
            // Clearing the tree can drop the selected node, so the value box is refreshed from the
            // new state.
            DoValue();
        }

        private void lstMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            DoValue();
        }

        private void treeType_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.txtTip.Text = e.Node != null ? e.Node.ToolTipText : "";
            DoValue();
        }

        private void treeType_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only a leaf is added on a double-click; a node with children is left to expand or
            // collapse.
            if (e.Node != null && e.Node.Nodes.Count == 0)
                Add(e.Node);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (this.treeType.SelectedNode != null)
                Add(this.treeType.SelectedNode);
        }

        /// <summary>
        /// A group adds every kind under it; a kind that also heads a group adds just itself.
        /// </summary>
        private void Add(TreeNode node)
        {
            UCOsc2Measurements uc = this.dgvSelection.Parent as UCOsc2Measurements;
            if (uc == null)
                return;
            // Only a top-level node with children counts as a group, and each child is added in
            // turn. A child that heads its own group has a Parent, so it adds just itself.
            if (node.Nodes.Count != 0 && node.Parent == null)
            {
                foreach (TreeNode n in node.Nodes)
                    Add(n);
                return;
            }
            // Global measurements get an empty channel name.
            int idx = uc.AddMeasure(this.idxInsert, this.IsGlobal ? "" : this.SzChannel, this.SzMode, node.Name);
            // A negative idxInsert appends and stays negative. Otherwise the next add goes after
            // the row just inserted, so a group keeps its order: an insert at 3 that returns 3
            // moves idxInsert to 4.
            if (this.idxInsert >= 0)
                this.idxInsert = idx + 1;
        }

        private void DoValue()
        {
            TreeNode node = this.treeType.SelectedNode;
            // A group, like no selection, has no single value to show.
            if (node == null || (node.Nodes.Count != 0 && node.Parent == null))
            {
                this.txtValue.Text = "";
                return;
            }
            this.txtValue.Text = UCOsc2Measurements.MeasureText(this.pView, this.IsGlobal ? "" : this.SzChannel, this.SzMode, node.Name);
        }

        /// <summary>
        /// In insert mode the insert place follows the row picked in the list.
        /// </summary>
        private void dgv_SelectionChanged(object sender, EventArgs e)
        {
            if (this.idxInsert >= 0 && this.dgvSelection.CurrentRow != null)
                this.idxInsert = this.dgvSelection.CurrentRow.Index;
        }

        private void OnEventChannelAdd(object o)
        {
            // Passing null leaves out no channel, so every channel is listed again.
            OnEventChannelRemove(null);
        }

        /// <summary>
        /// The channel list is rebuilt from the channels; a removed channel is left out.
        /// </summary>
        private void OnEventChannelRemove(object o)
        {
            int sel = this.cboChannel.SelectedIndex;
            this.cboChannel.Items.Clear();
            this.cboChannel.Items.Add("Global");
            for (int i = 0; i < this.pView.pChannels.Count; i++)
                if (this.pView.pChannels[i] != o)
                    this.cboChannel.Items.Add(this.pView.pChannels[i].LName);
            // The old index is kept but clamped to the last item. With index 3 of Global plus
            // three channels, removing one leaves three items, so sel becomes 2. Changing
            // SelectedIndex refills the tree through cboChannel_SelectedIndexChanged.
            if (sel >= this.cboChannel.Items.Count) sel = this.cboChannel.Items.Count - 1;
            this.cboChannel.SelectedIndex = sel;
        }

        private void OnEventStyle()
        {
            Font f = this.pView.pChannels.DrawStyle.Font;
            this.treeType.Font = f;
            this.cboChannel.Font = f;
            this.lstMode.Font = f;
            // The mode list is resized to fit the new font.
            this.lstMode.Height = this.lstMode.PreferredHeight;
        }

        private void lblHelp_Click(object sender, EventArgs e)
        {
            Utils.Helper.Show("osc.view.measure.add");
        }

        /// <summary>
        /// The window closes when the user goes elsewhere.
        /// </summary>
        private void FrmOsc2MeasureAdd_Deactivate(object sender, EventArgs e)
        {
            // A form that is already disposed or hidden is not closed a second time.
            if (!this.IsDisposed && this.Visible)
                this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.dgvSelection != null && this.EventSelectionChanged != null)
                        this.dgvSelection.SelectionChanged -= this.EventSelectionChanged;
                    if (this.pView != null)
                    {
                        this.pView.pChannels.EventChannelAdd -= this.EventChannelAdd;
                        this.pView.pChannels.EventChannelRemove -= this.EventChannelRemove;
                        this.pView.pChannels.DrawStyle.EventStyle -= this.pEventStyle;
                    }
                    if (this.components != null)
                        this.components.Dispose();
                    this.pView = null;
                    this.dgvSelection = null;
                }
                finally
                {
                    // Running the base Dispose in finally releases the form even if detaching a
                    // handler throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
