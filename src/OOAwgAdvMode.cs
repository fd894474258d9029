/*
 * A drop-down button that picks where one modulation node gets its waveform, by TypeMode.Index: 0
 * standard, 1 custom (the node's own preset list), 2 player (the control's shared player list).
 * Clicking the button opens a context menu. The menu's mode items change the index, and the other
 * items act on the list of the current mode. OnTypeMode is subscribed to the node's mode events,
 * the node's custom preset event and the player's preset event, and it re-derives the menu state
 * through OnTypeModeDo. Before custom or player mode is taken, CheckCustomPlay checks the
 * control's other nodes. Dispose removes the subscriptions.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOAwgAdvMode : Button
    {
        /// <summary>
        /// Owner of the shared Player and of Advanced.Nodes, which CheckCustomPlay scans.
        /// </summary>
        protected OOAwgControl AwgControl;
        protected OOAwgModNode Node;
        protected ContextMenuStrip Mnu;
        protected ToolStripButton Standard;
        protected ToolStripButton Custom;
        protected ToolStripButton Play;
        protected ToolStripButton Edit;
        protected ToolStripButton File;
        protected ToolStripButton Remove;
        protected ToolStripButton Clear;
        /// <summary>
        /// The only public menu item; no click handler is attached to it in this class.
        /// </summary>
        public ToolStripButton Save;
        /// <summary>
        /// Both delegates point at OnTypeMode. Each is kept so that Dispose can remove it from
        /// exactly the events it was added to.
        /// </summary>
        protected SimpleEvent pEventTypeMode;
        protected SimpleEvent pEventTypeModeEnabled;
        public event SimpleEvent EventPlayFileOpen;
        protected ToolTip tip;

        /// <summary>
        /// Items must exist before OnTypeModeDo runs at the end, because it sets their Checked and
        /// Enabled states. If any step throws, the half-built button is disposed before the
        /// exception is rethrown.
        /// </summary>
        public OOAwgAdvMode(OOAwgControl AwgControl, OOAwgModNode Node)
        {
            try
            {
                this.AwgControl = AwgControl;
                this.Node = Node;

                ImageAlign = ContentAlignment.MiddleRight;
                TextImageRelation = TextImageRelation.Overlay;
                Image = Utils.imgList["menudropdown"];

                Margin = new Padding(0);
                Dock = DockStyle.Fill;


                tip = new ToolTip();
                tip.IsBalloon = true;

                Mnu = new ContextMenuStrip();
                Standard = new ToolStripButton("Standard", null, OnStandardClick);
                Mnu.Items.Add(Standard);
                Custom = new ToolStripButton("Custom", null, OnCustomClick);
                Mnu.Items.Add(Custom);
                Play = new ToolStripButton("Player", null, OnPlayClick);
                Mnu.Items.Add(Play);
                Mnu.Items.Add(new ToolStripSeparator());
                Edit = new ToolStripButton("Edit", Utils.imgList["editinfo"], OnEditClick);
                Mnu.Items.Add(Edit);
                File = new ToolStripButton("Open File", Utils.imgList["open"], OnFileClick);
                Mnu.Items.Add(File);
                Remove = new ToolStripButton("Remove", Utils.imgList["delete"], OnRemoveClick);
                Mnu.Items.Add(Remove);
                Clear = new ToolStripButton("Clear list", Utils.imgList["clear"], OnClearClick);
                Mnu.Items.Add(Clear);
                Save = new ToolStripButton("Save to File", Utils.imgList["save"]);
                Mnu.Items.Add(Save);

                Click += OnThisClick;
                pEventTypeMode = OnTypeMode;
                Node.TypeMode.Event += pEventTypeMode;
                pEventTypeModeEnabled = OnTypeMode;
                Node.TypeMode.EventEnabled += pEventTypeModeEnabled;
                Node.Custom.EventPreset += pEventTypeMode;
                AwgControl.Player.EventPreset += pEventTypeMode;

                OnTypeModeDo();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Refreshes the menu, then guides the user when the chosen mode has nothing to play. If
        /// the mode is enabled and custom mode has an empty preset list, or player mode has an
        /// empty player list, and the AWG window is showing, the menu drops open under the button
        /// with a balloon hint for 5 s. Any other index or a non-empty list turns the hint off.
        /// </summary>
        public void OnTypeMode()
        {
            OnTypeModeDo();

            if (Node.TypeMode.Enabled)
            {
                if (Node.TypeMode.Index == 1 && Node.Custom.Preset.Count == 0)
                {
                    if (AwgControl.ucAwg != null && AwgControl.frmAwgs != null && AwgControl.frmAwgs.Visible)
                    {
                        Point pt = new Point(0, Height);
                        Mnu.Show(this, pt);
                        tip.Active = true;
                        tip.Show("Press Edit or File to create custom waveform.", this, Width, Height, 5000);
                    }
                }
                else if (Node.TypeMode.Index == 2 && AwgControl.Player.Preset.Count == 0)
                {
                    if (AwgControl.ucAwg != null && AwgControl.frmAwgs != null && AwgControl.frmAwgs.Visible)
                    {
                        Point pt = new Point(0, Height);
                        Mnu.Show(this, pt);
                        tip.Active = true;
                        tip.Show("Press File to open a file to play.", this, Width, Height, 5000);
                    }
                }
                else
                    tip.Active = false;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so fsave is (custom and own list non-empty) or (player
        /// and player list non-empty). Example: Index 2 with 3 player entries enables Remove and
        /// Clear, while Save stays off because Save also needs custom mode. The whole button is
        /// disabled while the node's Enabled box is unchecked.
        /// </summary>
        public void OnTypeModeDo()
        {
            bool fcustom = Node.TypeMode.Index == 1;
            bool fplay = Node.TypeMode.Index == 2;
            bool fsave = fcustom && Node.Custom.Preset.Count > 0 || fplay && AwgControl.Player.Preset.Count > 0;

            Text = Node.TypeMode.Text;
            Enabled = Node.Enabled.Checked;
            Standard.Checked = Node.TypeMode.Index == 0;
            Custom.Checked = fcustom;
            Play.Checked = fplay;
            Edit.Enabled = fcustom;
            File.Enabled = fcustom || fplay;
            Remove.Enabled = fsave;
            Clear.Enabled = fsave;
            Save.Enabled = fcustom && fsave;
        }

        public void OnThisClick(object o, EventArgs e)
        {
            // (0, Height) places the menu just under the button's bottom-left corner.
            Point pt = new Point(0, Height);
            Mnu.Show(this, pt);
        }
        public void OnStandardClick(object o, EventArgs e)
        {
            Node.TypeMode.Index = 0;
        }

        /// <summary>
        /// Returns false to veto the mode change. The player rule lets only one node in player
        /// mode. An enabled rival blocks the change with a hint, but only while this button is
        /// Visible; when hidden, the rival is skipped and true can be returned. A disabled rival is
        /// quietly reset to standard.
        /// </summary>
        private unsafe bool CheckCustomPlay(bool fplay)
        {
            int i;

            if (fplay)
            {
                for (i = 0; i < AwgControl.Advanced.Nodes.Length; i++)
                {
                    // Example: this node asks for player while node 2 is enabled in mode 2. The
                    // hint shows, false is returned and this node's index is left unchanged.
                    if (AwgControl.Advanced.Nodes[i] != Node && AwgControl.Advanced.Nodes[i].TypeMode.Index == 2)
                    {
                        if (!AwgControl.Advanced.Nodes[i].Enabled.Checked)
                            AwgControl.Advanced.Nodes[i].TypeMode.Index = 0;
                        else
                            if (Visible)
                        {
                            tip.Active = true;
                            tip.Show("Only the carrier or one of the modulators " + Environment.NewLine + "can be in player mode.", this, Width, Height, 5000);

                            return false;
                        }
                    }
                }
            }

            // Skipped when this node is the carrier; the loop starts at 1, so node 0 is never
            // counted. fPoD is a flag of the device, the same for every channel.
            if (AwgControl.Advanced.Carrier != Node && OOControl.instinfo->fPoD)
            {
                for (i = 1; i < AwgControl.Advanced.Nodes.Length; i++)
                {
                    // Any non-standard mode counts here, so a modulator already in custom mode
                    // also blocks another modulator from entering custom or player.
                    if (AwgControl.Advanced.Nodes[i] != Node && AwgControl.Advanced.Nodes[i].TypeMode.Index != 0)
                    {
                        if (!AwgControl.Advanced.Nodes[i].Enabled.Checked)
                            AwgControl.Advanced.Nodes[i].TypeMode.Index = 0;
                        else
                            if (Visible)
                        {
                            tip.Active = true;
                            tip.Show("Only one modulator can be " + Environment.NewLine + "in custom or player mode.", this, Width, Height, 5000);

                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Passing false applies only the one-modulator rule, not the player check.
        /// </summary>
        public void OnCustomClick(object o, EventArgs e)
        {
            if (!CheckCustomPlay(false))
                return;

            Node.TypeMode.Index = 1;
        }
        /// <summary>
        /// Runs both checks: the single-player rule, and then the one-modulator rule.
        /// </summary>
        public void OnPlayClick(object o, EventArgs e)
        {
            if (!CheckCustomPlay(true))
                return;

            Node.TypeMode.Index = 2;
        }
        /// <summary>
        /// Opens the custom waveform editor on the node's selected waveform, or on a new one when
        /// the list is empty.
        /// </summary>
        public void OnEditClick(object o, EventArgs e)
        {
            FrmAwgEdit.Edit(AwgControl, Node.Custom);
        }

        /// <summary>
        /// In custom mode a waveform is read from a file into the node's list; a file that cannot
        /// be used is refused with a message. In player mode the channel panel opens the file
        /// for the player (EventPlayFileOpen).
        /// </summary>
        public void OnFileClick(object o, EventArgs e)
        {
            if (Node.TypeMode.Index == 1)
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = "Comma Separated Values (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*";
                    dlg.Title = "AWG - Open custom waveform";
                    // A cancelled dialog leaves the list unchanged. The containing form owns the
                    // dialog and the message box.
                    if (dlg.ShowDialog(FindForm()) != DialogResult.OK)
                        return;
                    // A null return means the file was added. Any other value is the text shown in
                    // the warning, titled with the file's name.
                    string szErr = Node.Custom.PresetAddFile(dlg.FileName);
                    if (szErr != null)
                        MessageBox.Show(FindForm(), szErr, "AWG - " + Path.GetFileName(dlg.FileName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else if (Node.TypeMode.Index == 2)
            {
                // The handler is copied to a local so that a handler removed after the null check
                // cannot cause a call through null.
                SimpleEvent ev = EventPlayFileOpen;
                if (ev != null)
                    ev();
            }
        }

        /// <summary>
        /// Custom mode removes the selected entry only when its index lies in 0..Max, so a negative
        /// index removes nothing. Player mode removes the entry named by the player's current text.
        /// Standard mode does nothing.
        /// </summary>
        public void OnRemoveClick(object o, EventArgs e)
        {
            if (Node.TypeMode.Index == 1)
            {
                if (Node.Custom.Index >= 0 && Node.Custom.Index <= Node.Custom.Max)
                    Node.Custom.PresetRemove(Node.Custom.Index);
            }
            else if (Node.TypeMode.Index == 2)
                AwgControl.Player.PresetRemove(AwgControl.Player.Text);
        }
        /// <summary>
        /// Empties only the list of the current mode; in standard mode the click has no effect.
        /// </summary>
        public void OnClearClick(object o, EventArgs e)
        {
            if (Node.TypeMode.Index == 1)
            {
                Node.Custom.PresetClear();
            }
            else if (Node.TypeMode.Index == 2)
            {
                AwgControl.Player.PresetClear();
            }
        }

        /// <summary>
        /// Unhooks from the node and the player so they stop calling into a disposed button.
        /// Nulling each delegate makes a second Dispose skip the removal, and finally still
        /// disposes the base if a removal throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (pEventTypeMode != null)
                    {
                        Node.TypeMode.Event -= pEventTypeMode;
                        Node.Custom.EventPreset -= pEventTypeMode;
                        AwgControl.Player.EventPreset -= pEventTypeMode;
                        pEventTypeMode = null;
                    }
                    if (pEventTypeModeEnabled != null)
                    {
                        Node.TypeMode.EventEnabled -= pEventTypeModeEnabled;
                        pEventTypeModeEnabled = null;
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
