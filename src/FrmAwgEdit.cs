/*
 * Edits a private copy of one custom waveform in a modal dialog and writes it back only when Save
 * or Save as New is pressed. The constructor makes the copy, or a new buffer filled from the
 * channel's prefill, and hands it to the plot, which keeps the undo history; the buffer's event
 * keeps Undo and Redo enabled to match. BuildGen rebuilds the second strip whenever the fill mode
 * changes, and Generate reads that strip, stores the settings on the prefill, fills the copy and
 * records one undo step. Closing unsaved asks first, and Dispose releases the copy and the text
 * boxes kept off the strip.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// Custom waveform editor. It works on a copy of the selected waveform of a custom list (or a
    /// new one when the list is empty), drawn and edited by OOAwgPlot3: draw with the mouse, drag
    /// the rulers to shift or scale, arrow keys to move, undo and redo. The channel's
    /// OOAwgPrefill fills the copy from a standard shape (mode 0), a constant (1), a list of
    /// values (2) or an expression of X (3). Save writes the copy back, Save as New adds it to the
    /// list under a name asked with FrmAwgPresetName.
    /// </summary>
    public class FrmAwgEdit : Form
    {
        private OOAwgControl Ctrl;
        private OOValueAwg Custom;
        /// <summary>
        /// The working copy, owned by this form and disposed with it; the list sees its samples
        /// only through the two save handlers.
        /// </summary>
        private OOAwgBuffer Buffer;
        /// <summary>
        /// Index into Custom.Buffer of the entry being edited, or -1 when there was no valid
        /// selection; with -1, Save acts as Save as New.
        /// </summary>
        private int idxEdit;
        private OOAwgPlot3 plot;
        private ToolStrip tsMain;
        private ToolStrip tsGen;
        private ToolStripComboBox cboMode;
        private ToolStripButton btnGenerate, btnUndo, btnRedo, btnAuto;
        private ToolStripTextBox txtValues, txtMath, txtX1, txtX2;
        private ToolStripLabel lblMsg;
        private Button btnSave, btnSaveNew, btnCancel;
        private FlowLayoutPanel pnlButtons;
        /// <summary>
        /// Set by either save so that OnFormClosing skips the discard question.
        /// </summary>
        private bool fSaved;

        /// <summary>
        /// Opens the editor as a dialog over the wavegen window.
        /// </summary>
        public static void Edit(OOAwgControl Ctrl, OOValueAwg Custom)
        {
            // Null arguments open nothing.
            if (Ctrl == null || Custom == null)
                return;
            // The using block disposes the form, and with it the copy, once the dialog has closed.
            using (FrmAwgEdit frm = new FrmAwgEdit(Ctrl, Custom))
            {
                frm.ShowDialog(Ctrl.frmAwgs);
            }
        }

        /// <summary>
        /// The copy is made first because the plot and the button states depend on it; if any step
        /// throws, the finally block releases the half-built form.
        /// </summary>
        public unsafe FrmAwgEdit(OOAwgControl Ctrl, OOValueAwg Custom)
        {
            bool fSuccess = false;
            try
            {
                this.Ctrl = Ctrl;
                this.Custom = Custom;
                // An Index outside the list, e.g. 3 in a list of 3 entries, counts as no
                // selection, so a fresh waveform is started.
                idxEdit = (Custom.Index >= 0 && Custom.Index < Custom.Buffer.Count) ? Custom.Index : -1;
                if (idxEdit >= 0)
                {
                    // Cloned at the list's current Size so the copy matches what Save writes back;
                    // the name is carried over so Save as New offers it as the default.
                    Buffer = Custom.Buffer[idxEdit].Clone(Custom.Size);
                    Buffer.RawName = Custom.Buffer[idxEdit].RawName;
                    Text = "Custom waveform - " + Custom.Buffer[idxEdit].Name;
                }
                else
                {
                    // A new copy gets the placeholder name and is filled by Prefill.Generate, the
                    // same call mode 0 uses, whatever mode is selected.
                    Buffer = new OOAwgBuffer(Custom.Size);
                    Buffer.RawName = "Edit";
                    Ctrl.Prefill.Generate(Buffer);
                    Text = "Custom waveform - new";
                }

                Icon = Utils.imgList.FentetorIcon;
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(720, 420);
                MinimumSize = new Size(480, 300);
                // Lets the form see the arrow keys and Ctrl+Z or Ctrl+Y before the focused control
                // does.
                KeyPreview = true;

                tsMain = new ToolStrip();
                tsMain.GripStyle = ToolStripGripStyle.Hidden;
                cboMode = new ToolStripComboBox();
                cboMode.DropDownStyle = ComboBoxStyle.DropDownList;
                cboMode.Items.AddRange(new object[] { "Standard", "Constant", "Values", "Math" });
                // Clamps the stored mode into 0..3, e.g. 5 becomes 3 and -1 becomes 0; the handler
                // is attached only afterwards, so this first selection does not rebuild the strip.
                cboMode.SelectedIndex = Math.Max(0, Math.Min(3, Ctrl.Prefill.Mode));
                cboMode.SelectedIndexChanged += new EventHandler(OnModeChanged);
                tsMain.Items.Add(new ToolStripLabel("Fill:"));
                tsMain.Items.Add(cboMode);
                btnGenerate = new ToolStripButton("Generate", Utils.imgList["wizard"], OnGenerateClick);
                tsMain.Items.Add(btnGenerate);
                tsMain.Items.Add(new ToolStripSeparator());
                btnUndo = new ToolStripButton("Undo", Utils.imgList["undo"], OnUndoClick);
                tsMain.Items.Add(btnUndo);
                btnRedo = new ToolStripButton("Redo", Utils.imgList["redo"], OnRedoClick);
                tsMain.Items.Add(btnRedo);
                lblMsg = new ToolStripLabel();
                lblMsg.ForeColor = Color.Firebrick;
                tsMain.Items.Add(lblMsg);

                tsGen = new ToolStrip();
                tsGen.GripStyle = ToolStripGripStyle.Hidden;

                plot = new OOAwgPlot3(this, Ctrl, Buffer);
                // Every change to the copy refreshes the Undo and Redo buttons; Dispose detaches
                // this handler.
                Buffer.Event += new SimpleEvent(OnBufferEvent);

                btnSave = new Button();
                btnSave.Text = "Save";
                btnSave.AutoSize = true;
                btnSave.Click += new EventHandler(OnSaveClick);
                btnSaveNew = new Button();
                btnSaveNew.Text = "Save as New";
                btnSaveNew.AutoSize = true;
                btnSaveNew.Click += new EventHandler(OnSaveNewClick);
                // Enabled only for an existing entry, because for a new waveform Save already adds
                // it to the list.
                btnSaveNew.Enabled = idxEdit >= 0;
                btnCancel = new Button();
                btnCancel.Text = "Cancel";
                btnCancel.AutoSize = true;
                // Cancel closes with DialogResult.Cancel, which still passes through OnFormClosing
                // and its discard question.
                btnCancel.DialogResult = DialogResult.Cancel;
                CancelButton = btnCancel;
                pnlButtons = new FlowLayoutPanel();
                pnlButtons.FlowDirection = FlowDirection.RightToLeft;
                pnlButtons.Dock = DockStyle.Bottom;
                pnlButtons.AutoSize = true;
                // In a right-to-left flow the first control added sits rightmost, so the row reads
                // Save, Save as New, Cancel from left to right.
                pnlButtons.Controls.Add(btnCancel);
                pnlButtons.Controls.Add(btnSaveNew);
                pnlButtons.Controls.Add(btnSave);

                // The strips are added after the plot so they are docked first and take the top
                // edge, tsMain above tsGen.
                Controls.Add(plot);
                Controls.Add(pnlButtons);
                Controls.Add(tsGen);
                Controls.Add(tsMain);

                Utils.Helper.Add(plot, "awg.edit");
                FormClosing += new FormClosingEventHandler(OnFormClosing);
                KeyDown += new KeyEventHandler(OnKeyDown);
                KeyUp += new KeyEventHandler(OnKeyUp);

                // BuildGen calls plot.OnUpdate, so it must run after the plot exists;
                // OnBufferEvent then sets the first Undo and Redo state.
                BuildGen();
                OnBufferEvent();
                fSuccess = true;
            }
            finally
            {
                // On failure the form's own resources are released before the exception leaves the
                // constructor.
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// The second tool strip holds the settings of the selected fill mode.
        /// </summary>
        private void BuildGen()
        {
            OOAwgPrefill p = Ctrl.Prefill;
            OODrawStyle ds = Ctrl.DrawStyle;
            // Items are taken off one at a time so each can be checked; labels and combos made for
            // the old mode are disposed.
            while (tsGen.Items.Count != 0)
            {
                ToolStripItem it = tsGen.Items[0];
                tsGen.Items.RemoveAt(0);
                // the text boxes are kept for the next time the mode is picked
                if (it != txtValues && it != txtMath && it != txtX1 && it != txtX2 && it != btnAuto)
                    it.Dispose();
            }
            // The mode 0 and 1 combos are bound to the prefill's own values, so their edits go
            // straight into the prefill; a mode outside 0..3 leaves the strip empty.
            switch (p.Mode)
            {
                case 0:
                    tsGen.Items.Add(new OOTSCombo(p.Type, ds, 80));
                    AddValue("From:", p.Start, 60);
                    AddValue("Length:", p.Length, 60);
                    AddValue("Amplitude:", p.Amplitude, 60);
                    AddValue("Offset:", p.Offset, 60);
                    AddValue("Symmetry:", p.Symmetry, 60);
                    AddValue("Phase:", p.Phase, 70);
                    break;
                case 1:
                    AddValue("Value:", p.Value, 80);
                    break;
                case 2:
                    // The box is made only once, so text typed earlier survives a switch to
                    // another mode and back. Its first text joins SomeValues with the culture's
                    // list separator, e.g. "1, -1, 0.5" when that separator is a comma.
                    if (txtValues == null)
                    {
                        txtValues = new ToolStripTextBox();
                        txtValues.AutoSize = false;
                        txtValues.Width = 400;
                        txtValues.ToolTipText = "Values from -1 to 1, each stretched over an equal part of the waveform.";
                        string sep = Utils.NumberFormat.TextInfo.ListSeparator + " ";
                        string[] rgsz = new string[p.SomeValues.Count];
                        for (int i = 0; i < rgsz.Length; i++)
                            rgsz[i] = p.SomeValues[i].ToString(Utils.NumberFormat);
                        txtValues.Text = string.Join(sep, rgsz);
                    }
                    tsGen.Items.Add(new ToolStripLabel("Values:"));
                    tsGen.Items.Add(txtValues);
                    break;
                case 3:
                    if (txtMath == null)
                    {
                        txtMath = new ToolStripTextBox();
                        txtMath.AutoSize = false;
                        txtMath.Width = 300;
                        txtMath.ToolTipText = "Expression of X in percent, e.g. 100 * Sin (2 * PI * X)";
                        // With no stored expression the box starts with a sine example.
                        txtMath.Text = p.Math != null ? p.Math.Text : "100 * Sin (2 * PI * X)";
                        // All three boxes share OnMathChanged, so with Auto on an edit of the X
                        // range regenerates as well.
                        txtMath.TextChanged += new EventHandler(OnMathChanged);
                        txtX1 = new ToolStripTextBox();
                        txtX1.AutoSize = false;
                        txtX1.Width = 50;
                        txtX1.Text = p.mx1.ToString(Utils.NumberFormat);
                        txtX1.TextChanged += new EventHandler(OnMathChanged);
                        txtX2 = new ToolStripTextBox();
                        txtX2.AutoSize = false;
                        txtX2.Width = 50;
                        txtX2.Text = p.mx2.ToString(Utils.NumberFormat);
                        txtX2.TextChanged += new EventHandler(OnMathChanged);
                        btnAuto = new ToolStripButton("Auto");
                        btnAuto.CheckOnClick = true;
                        btnAuto.Checked = p.MathAuto;
                        btnAuto.ToolTipText = "Generate on every change of the expression.";
                        btnAuto.CheckedChanged += new EventHandler(OnAutoChanged);
                    }
                    tsGen.Items.Add(new ToolStripLabel("f(X) ="));
                    tsGen.Items.Add(txtMath);
                    tsGen.Items.Add(new ToolStripLabel("X from"));
                    tsGen.Items.Add(txtX1);
                    tsGen.Items.Add(new ToolStripLabel("to"));
                    tsGen.Items.Add(txtX2);
                    tsGen.Items.Add(btnAuto);
                    break;
            }
            plot.OnUpdate();
        }

        /// <summary>
        /// Adds a label and a combo bound to v; the combo writes into v directly.
        /// </summary>
        private void AddValue(string szLabel, OOValue v, int width)
        {
            tsGen.Items.Add(new ToolStripLabel(szLabel));
            tsGen.Items.Add(new OOTSCombo(v, Ctrl.DrawStyle, width));
        }

        private void OnModeChanged(object sender, EventArgs e)
        {
            // The mode is stored on the channel's prefill, so the next editor opens in it; the old
            // message belonged to the old mode and is cleared.
            Ctrl.Prefill.Mode = cboMode.SelectedIndex;
            lblMsg.Text = "";
            BuildGen();
        }

        private void OnAutoChanged(object sender, EventArgs e)
        {
            Ctrl.Prefill.MathAuto = btnAuto.Checked;
        }

        private void OnMathChanged(object sender, EventArgs e)
        {
            // Automatic fills pass false, so they do not report points that are not finite, though
            // read errors still show.
            if (Ctrl.Prefill.MathAuto)
                Generate(false);
        }

        private void OnGenerateClick(object sender, EventArgs e)
        {
            Generate(true);
        }

        /// <summary>
        /// Fills the copy with the selected mode. A value list or expression that cannot be read
        /// leaves the waveform as it is and shows why; fReport also reports points that are not
        /// finite.
        /// </summary>
        private void Generate(bool fReport)
        {
            OOAwgPrefill p = Ctrl.Prefill;
            lblMsg.Text = "";
            switch (p.Mode)
            {
                case 0:
                    p.Generate(Buffer);
                    break;
                case 1:
                    p.GenerateValue(Buffer);
                    break;
                case 2:
                    {
                        // Splits on the culture's list separator and on ";", tab and space,
                        // dropping empty pieces, so "0.5;; -1" gives "0.5" and "-1".
                        string[] rgsz = txtValues.Text.Split(new string[] { Utils.NumberFormat.TextInfo.ListSeparator, ";", "\t", " " }, StringSplitOptions.RemoveEmptyEntries);
                        System.Collections.Generic.List<double> rgd = new System.Collections.Generic.List<double>();
                        for (int i = 0; i < rgsz.Length; i++)
                        {
                            double d;
                            // The first bad piece stops the fill with SomeValues untouched; text
                            // that parses to NaN or an infinity is refused as well.
                            if (!double.TryParse(rgsz[i], NumberStyles.Float, Utils.NumberFormat, out d) || double.IsNaN(d) || double.IsInfinity(d))
                            {
                                lblMsg.Text = "'" + rgsz[i] + "' is not a number.";
                                return;
                            }
                            rgd.Add(d);
                        }
                        // Text made only of separators leaves nothing to fill with.
                        if (rgd.Count == 0)
                        {
                            lblMsg.Text = "Enter at least one value.";
                            return;
                        }
                        // SomeValues is replaced only after every piece has parsed, so failing
                        // input keeps the old list.
                        p.SomeValues.Clear();
                        for (int i = 0; i < rgd.Count; i++)
                            p.SomeValues.Add(rgd[i]);
                        p.GenerateSomeValues(Buffer);
                    }
                    break;
                case 3:
                    {
                        // Decode returns either a node or a message string; anything other than a
                        // node is shown as that message.
                        object o = OOAwgMathNode.Decode(txtMath.Text);
                        if (!(o is OOAwgMathNode))
                        {
                            lblMsg.Text = (string)o;
                            return;
                        }
                        double x1, x2;
                        // Equal bounds such as 0 and 0 are refused; a reversed range such as 1 to
                        // 0 is accepted.
                        if (!double.TryParse(txtX1.Text, NumberStyles.Float, Utils.NumberFormat, out x1)
                            || !double.TryParse(txtX2.Text, NumberStyles.Float, Utils.NumberFormat, out x2) || x1 == x2)
                        {
                            lblMsg.Text = "X needs two different numbers.";
                            return;
                        }
                        // The expression and range are stored on the prefill only after all three
                        // parse.
                        p.Math = (OOAwgMathNode)o;
                        p.mx1 = x1;
                        p.mx2 = x2;
                        if (!p.GenerateMath(Buffer) && fReport)
                            lblMsg.Text = "Some points are not finite; they were set to 0 or ±100 %.";
                    }
                    break;
            }
            // Every fill that completes ends here as one undo step; the early returns above add
            // none.
            plot.BufferSave();
        }

        private void OnUndoClick(object sender, EventArgs e)
        {
            plot.BufferUndo();
        }

        private void OnRedoClick(object sender, EventArgs e)
        {
            plot.BufferRedo();
        }

        private void OnBufferEvent()
        {
            // Reads the plot's history after each change of the copy.
            btnUndo.Enabled = plot.CanUndo;
            btnRedo.Enabled = plot.CanRedo;
        }

        /// <summary>
        /// Arrow keys move the waveform by 1 % or one sample while the plot has the focus; the
        /// step is stored for undo when the key is released.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed into a text box or either strip are left to that control.
            if (ActiveControl is TextBoxBase || tsGen.ContainsFocus || tsMain.ContainsFocus)
                return;
            // dir is 0 to 3 for up, down, left and right as passed to BufferMove; Ctrl+Z and
            // Ctrl+Y act at once and leave dir at -1.
            int dir = -1;
            if (e.KeyCode == Keys.Up) dir = 0;
            else if (e.KeyCode == Keys.Down) dir = 1;
            else if (e.KeyCode == Keys.Left) dir = 2;
            else if (e.KeyCode == Keys.Right) dir = 3;
            else if (e.Control && e.KeyCode == Keys.Z) plot.BufferUndo();
            else if (e.Control && e.KeyCode == Keys.Y) plot.BufferRedo();
            if (dir < 0)
                return;
            // Auto-repeat moves without saving; OnKeyUp saves once, so holding a key makes a
            // single undo step.
            plot.BufferMove(dir);
            e.Handled = true;
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Uses the same focus test as OnKeyDown, so a release only saves a move that OnKeyDown
            // made.
            if (ActiveControl is TextBoxBase || tsGen.ContainsFocus || tsMain.ContainsFocus)
                return;
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
                plot.BufferSave();
        }

        /// <summary>
        /// Writes the copy back into the waveform it was made from, or adds it when the list was
        /// empty.
        /// </summary>
        private unsafe void OnSaveClick(object sender, EventArgs e)
        {
            // With idxEdit at -1, or an index no longer inside the list, the copy is added as a
            // new entry instead.
            if (idxEdit < 0 || idxEdit >= Custom.Buffer.Count)
            {
                OnSaveNewClick(sender, e);
                return;
            }
            OOAwgBuffer pDst = Custom.Buffer[idxEdit];
            // The target is resized first so the copy of Size doubles fits, e.g. 4096 samples need
            // 4096 × 8 = 32768 bytes.
            if (pDst.Size != Buffer.Size)
                pDst.Size = Buffer.Size;
            Module1.memcpy(pDst.Data, Buffer.Data, (uint)(Buffer.Size * sizeof(double)));
            // The raw samples were overwritten directly, so the target's derived data is rebuilt
            // afterwards.
            pDst.DoChop();
            pDst.DoImage();
            pDst.DoUpdate();
            // Re-selects the edited entry before the event is raised.
            Custom.Index = idxEdit;
            // tells the channel to send the new samples and the lists to redraw the icon
            Custom.DoEvent();
            fSaved = true;
            // fSaved is set before DialogResult, whose assignment closes the dialog, so no discard
            // question appears.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Adds the copy to the list under the name asked for.
        /// </summary>
        private void OnSaveNewClick(object sender, EventArgs e)
        {
            // The limit is checked before a name is asked, so a full list costs no typing.
            if (Custom.Preset.Count >= 16)
            {
                MessageBox.Show(this, "The list already holds 16 custom waveforms. Remove one first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            using (FrmAwgPresetName frm = new FrmAwgPresetName(Ctrl.Advanced))
            {
                // The copy's name is offered; cancelling the name dialog leaves the copy and the
                // list as they were.
                frm.txtPresetName.Text = Buffer.RawName;
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return;
                string sz = frm.txtPresetName.Text.Trim();
                // A blank name falls back to "Edit".
                Buffer.RawName = sz.Length != 0 ? sz : "Edit";
            }
            // A separate clone goes into the list, because the form disposes its own copy when it
            // closes.
            OOAwgBuffer p = Buffer.Clone(Buffer.Size);
            p.RawName = Buffer.RawName;
            p.Index = -1;
            p.DoChop();
            p.DoImage();
            Custom.PresetAdd(p);
            fSaved = true;
            DialogResult = DialogResult.OK;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks only when nothing was saved and the plot reports undo history or a change;
            // answering No keeps the dialog open.
            if (fSaved || !(plot.CanUndo || plot.BufferDefinitelyChanged))
                return;
            if (MessageBox.Show(this, "Discard the changes to the waveform?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                e.Cancel = true;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On the finalizer path only the base class is released.
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                // Detached before the plot and copy are disposed so no late event reaches the
                // disposed buttons.
                if (Buffer != null)
                    Buffer.Event -= new SimpleEvent(OnBufferEvent);
                if (plot != null)
                    plot.Dispose();
                plot = null;
                // Text boxes not on the strip at this moment have no Owner and are not disposed
                // with it; the four math items are made together, so txtMath's Owner stands for
                // all four.
                if (txtValues != null && txtValues.Owner == null)
                    txtValues.Dispose();
                if (txtMath != null && txtMath.Owner == null)
                {
                    txtMath.Dispose();
                    txtX1.Dispose();
                    txtX2.Dispose();
                    btnAuto.Dispose();
                }
                if (Buffer != null)
                    Buffer.Dispose();
                Buffer = null;
                Utils.DelIco(this);
            }
            finally
            {
                base.Dispose(true);
            }
        }
    }
}
