/*
 * Builds the side-panel groups of a spectrum display: one abstract base panel and four concrete
 * groups, for a trace channel, the frequency settings, the frequency range and the level scale.
 * The base constructor lays out a one-column table whose first auto-sized row holds a toolstrip
 * with an enable checkbox. Depending on Index, it also adds an options drop-down with color items.
 * Each derived constructor then adds its own rows of value controls and menu items, passing -3 for
 * range, -2 for level, -1 for frequency, or a channel number into Ctrl.Channel. Each constructor
 * disposes the panel if it throws, and each Dispose override runs its own cleanup before chaining
 * to its base.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public abstract partial class UCSpectrumGroup : Panel
    {
        /// <summary>
        /// Position in Ctrl.Channel for channel groups; the negative values -1, -2 and -3 mark the
        /// frequency, level and range groups and decide which option items the base constructor
        /// creates.
        /// </summary>
        public Int32 Index;
        public OOSpectrum Ctrl;

        /// <summary>
        /// Raised through RaiseEventSize; UCSpectrumChannels subscribes its own size handler to
        /// this event on every group it creates.
        /// </summary>
        public event SimpleEvent EventSize;

        protected TableLayoutPanel tlp;
        protected ToolStrip tsOpt;
        protected OOTSCheckBox chkEnable;

        protected ToolStripDropDownButton btnOpt;
        protected ContextMenuStrip ctxOpt;
        protected ToolStripMenuItem btnColor, btnColorBack, btnColorAxis;

        /// <summary>
        /// Small 4x4 bitmaps used as the images of the color menu items; they stay null for groups
        /// whose Index gets no color items.
        /// </summary>
        protected Bitmap bmpColor, bmpColorBack, bmpColorAxis;

        /// <summary>
        /// One delegate instance bound to DoEventStyle, subscribed to both the draw-style event and
        /// the color event of Ctrl.
        /// </summary>
        protected SimpleEvent pEventStyle;

        protected void RaiseEventSize()
        {
            // Copies the event to a local so the null check and the call use the same handler list
            // even if a subscriber is removed in between.
            SimpleEvent handler = EventSize;
            if (handler != null)
                handler();
        }

        public UCSpectrumGroup(OOSpectrum Ctrl, Int32 Index)
        {
            // Set only after every step succeeds; if anything throws, the finally block disposes
            // the partly built panel and the exception still propagates to the caller.
            var succeeded = false;
            try
            {
                this.Ctrl = Ctrl;
                this.Index = Index;
                Margin = Padding.Empty;
                Padding = new Padding(3);

                Dock = DockStyle.Top;

                tlp = new TableLayoutPanel();
                tlp.Dock = DockStyle.Fill;
                tlp.ColumnCount = 1;
				tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                // A default RowStyle is auto-size, so row 0 takes the toolstrip's fixed height of
                // 18 and derived classes add percent rows below it.
                tlp.RowStyles.Add(new RowStyle());

                tlp.BackColor = SystemColors.Control;
                tlp.AutoSize = false;
                Controls.Add(tlp);

                tsOpt = new ToolStrip();
                tsOpt.Dock = DockStyle.Top;
                tsOpt.GripStyle = ToolStripGripStyle.Hidden;
                tsOpt.Padding = Padding.Empty;
                tsOpt.Margin = Padding.Empty;
                tsOpt.CanOverflow = true;
                tsOpt.AutoSize = false;
                tsOpt.Height = 18;
                tlp.Controls.Add(tsOpt, 0, 0);

                // chkEnable starts checked; its change routes to the virtual ChkCheckedChanged,
                // which does nothing here unless a derived class overrides it.
                chkEnable = new OOTSCheckBox("");
                chkEnable.Margin = Padding.Empty;
                chkEnable.BackColor = Color.Transparent;
                chkEnable.Checked = true;
                chkEnable.CheckedChanged += () => { ChkCheckedChanged(); };
                tsOpt.Items.Add(chkEnable);



                // Only the range group (Index -3) skips this block, so ctxOpt and btnOpt stay null
                // for it and code for that group must not use them.
                if(Index >= -2)
                {
                    ctxOpt = new ContextMenuStrip();
                    ctxOpt.Closing += ctxOpt_Closing;

                    btnOpt = new ToolStripDropDownButton(Utils.imgList["Options"]);
                    btnOpt.Alignment = ToolStripItemAlignment.Right;
                    btnOpt.Margin = Padding.Empty;
                    btnOpt.DropDownDirection = ToolStripDropDownDirection.Left;
                    btnOpt.DropDown = ctxOpt;
                    tsOpt.Items.Add(btnOpt);

                    // Color items exist for channels and the level group; the frequency group (-1)
                    // gets an options menu without them.
                    if (Index == -2 || Index >= 0)
                    {
                        bmpColor = new Bitmap(4, 4);
                        btnColor = new ToolStripMenuItem("Color", bmpColor);
                        btnColor.Click += OnColorClick;
                        ctxOpt.Items.Add(btnColor);

                        // For the level group the single color item is renamed Foreground and
                        // followed by Background and Grid; all three share OnColorClick, so an
                        // override must tell them apart by the sender.
                        if (Index == -2)
                        {
                            btnColor.Text = "Foreground";
                            bmpColorBack = new Bitmap(4, 4);
                            btnColorBack = new ToolStripMenuItem("Background", bmpColorBack);
                            btnColorBack.Click += OnColorClick;
                            ctxOpt.Items.Add(btnColorBack);

                            bmpColorAxis = new Bitmap(4, 4);
                            btnColorAxis = new ToolStripMenuItem("Grid", bmpColorAxis);
                            btnColorAxis.Click += OnColorClick;
                            ctxOpt.Items.Add(btnColorAxis);
                        }
                    }
                }

                pEventStyle = DoEventStyle;
                Ctrl.Conf.DrawStyle.EventStyle += pEventStyle;
                Ctrl.EventColor += pEventStyle;
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Empty hooks for derived classes; the base wires every color item to OnColorClick and the
        /// checkbox to ChkCheckedChanged.
        /// </summary>
        protected virtual void OnColorClick(object o, EventArgs e)
        {
        }

        protected virtual void ChkCheckedChanged()
        {
        }

        /// <summary>
        /// DisposeGroup runs only when disposing managed state; the finally block makes Panel's own
        /// disposal happen even if DisposeGroup throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeGroup();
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
    }

    public partial class UCSpectrumChannel : UCSpectrumGroup
    {
        /// <summary>
        /// Delegates for DoEventEnabled, DoEventAverage and DoEventChecked, subscribed to events of
        /// the channel at Ctrl.Channel[Index].
        /// </summary>
        protected SimpleEvent pEventEnabled, pEventAverage, pEventChecked;

        protected ToolStripButton btnClose;
        protected OOCboLbl cboChannel;
        protected UCTSCboLbl cboAverageSize;

        /// <summary>
        /// Index must be a valid position of at least 0 in Ctrl.Channel; for such an Index the base
        /// has already created ctxOpt with its Color item, which the inserts below rely on.
        /// </summary>
        public UCSpectrumChannel(OOSpectrum Ctrl, Int32 Index) : base(Ctrl, Index)
        {
            var succeeded = false;
            try
            {
                // Every insert goes to position 0, so the items end up in reverse order of these
                // calls: Window, WindowBeta, separator, Average, AverageSize, separator, and then
                // the base's Color item.
                ctxOpt.Items.Insert(0, new ToolStripSeparator());

                cboAverageSize = new UCTSCboLbl(Ctrl.Channel[Index].AverageSize, 180, 3.0);
                ctxOpt.Items.Insert(0, cboAverageSize);

                ctxOpt.Items.Insert(0, new UCTSCboLbl(Ctrl.Channel[Index].Average, 180, 3.0));

                ctxOpt.Items.Insert(0, new ToolStripSeparator());

                ctxOpt.Items.Insert(0, new UCTSCboLbl(Ctrl.Channel[Index].WindowBeta, 180, 3.0));
                ctxOpt.Items.Insert(0, new UCTSCboLbl(Ctrl.Channel[Index].Window, 180, 3.0));

                btnClose = new ToolStripButton(Utils.imgList["delete"]);
                btnClose.Click += DoClose;
                btnClose.Alignment = ToolStripItemAlignment.Right;
                btnClose.Margin = Padding.Empty;
                // The first channel (Index 0) cannot be closed; every other channel's close button
                // is enabled.
                btnClose.Enabled = Index != 0;
                // Inserting at 0 puts the button before chkEnable in the item list, while its
                // right alignment still draws it at the right end of the strip.
                tsOpt.Items.Insert(0, btnClose);

                // Row 1, just below the auto-size toolstrip row, holds the channel selector.
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));

                cboChannel = new OOCboLbl(Ctrl.Channel[Index].Channel, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboChannel, 0, 1);

                ((ButtonBase)chkEnable.chk).Text = Ctrl.Channel[Index].Name;

                pEventChecked = DoEventChecked;
                Ctrl.Channel[Index].Event += pEventChecked;
                pEventEnabled = DoEventEnabled;
                Ctrl.Channel[Index].EventEnabled += pEventEnabled;
                pEventAverage = DoEventAverage;
                Ctrl.Channel[Index].Average.Event += pEventAverage;

                cboChannel.cbo.Enter += DoSelect;

                // The three handlers are called once directly after subscribing, so they run even
                // before the channel raises its first event.
                DoEventStyle();
                DoEventEnabled();
                DoEventChecked();
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Runs DisposeChannel and then the group's Dispose, which in turn runs DisposeGroup; each
        /// finally block keeps the chain going if a step throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeChannel();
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
    }

    public partial class UCSpectrumFreq : UCSpectrumGroup
    {
        protected OOCboLbl cboStart, cboStop, cboTrack;

        /// <summary>
        /// Hides the base Ctrl field with a field of the same type; the constructor assigns both,
        /// and code in this class that names Ctrl uses this one.
        /// </summary>
        protected new OOSpectrum Ctrl;

        /// <summary>
        /// Index -1 gives an options menu without color items, so the Add calls below fill the menu
        /// from its top.
        /// </summary>
        public UCSpectrumFreq(OOSpectrum Ctrl) : base(Ctrl, -1)
        {
            var succeeded = false;
            try
            {
                this.Ctrl = Ctrl;

                // Three equal percent rows below the auto-size toolstrip row, used as rows 1 to 3
                // for start, stop and track.
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));

                cboStart = new OOCboLbl(Ctrl.Conf.FreqStart, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboStart, 0, 1);

                cboStop = new OOCboLbl(Ctrl.Conf.FreqStop, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboStop, 0, 2);

                cboTrack = new OOCboLbl(Ctrl.Conf.FreqTrack, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboTrack, 0, 3);

                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqMode, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqScale, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqLabel, 180, 3.0));

                ctxOpt.Items.Add(new ToolStripSeparator());

                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.Algorithm, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqKeep, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqRBW, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqPoints, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.FreqSamples, 180, 3.0));
                ctxOpt.Items.Add(new OOTSLogic(Ctrl.Conf.CutDC));

                ctxOpt.Items.Add(new ToolStripSeparator());

                ctxOpt.Items.Add(new OOTSLogic(Ctrl.Conf.TrackLimits));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.TrackMax, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.TrackMin, 180, 3.0));
                ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Conf.TrackThr, 180, 3.0));

                ((ButtonBase)chkEnable.chk).Text = "Frequency";

                Ctrl.Conf.FreqMode.Event += DoEventFreqMode;
                Ctrl.Conf.FreqTrack.Event += DoEventFreqTrack;

                // Called once here so the FreqMode handler runs before the first FreqMode event
                // arrives.
                DoEventFreqMode();
                DoEventStyle();

                Utils.Helper.frmHelp = Ctrl.helpHover.frm;
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Runs DisposeFreq, then the group's Dispose and DisposeGroup, with Panel's disposal
        /// reached even if a step throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeFreq();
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
    }

    public class UCSpectrumRange : UCSpectrumGroup
    {
        /// <summary>
        /// Hidden Ctrl, as in UCSpectrumFreq; DisposeRange clears only this field, while the base
        /// field keeps its reference.
        /// </summary>
        protected new OOSpectrum Ctrl;

        /// <summary>
        /// Index -3 means the base created no ctxOpt and no options button, so this group adds
        /// nothing to a menu; its only extra row holds the FreqLimit combo.
        /// </summary>
        public UCSpectrumRange(OOSpectrum Ctrl) : base(Ctrl, -3)
        {
            var succeeded = false;
            try
            {
                this.Ctrl = Ctrl;

                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));

                tlp.Controls.Add(new OOCbo(Ctrl.Conf.FreqLimit, Ctrl.Conf.DrawStyle), 0, 1);
                
                ((ButtonBase)chkEnable.chk).Text = "Frequency Range";
               
                DoEventStyle();

                Utils.Helper.frmHelp = Ctrl.helpHover.frm;
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        private void DisposeRange()
        {
            Ctrl = null;
        }

        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeRange();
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
    }

    public partial class UCSpectrumLevel : UCSpectrumGroup
    {
        protected OOCboLbl cboUnits, cboTop, cboRange;
        protected OOCboLbl cboMagRef;

        /// <summary>
        /// Index -2 gives a menu that already holds the Foreground, Background and Grid color items
        /// before the code below runs.
        /// </summary>
        public UCSpectrumLevel(OOSpectrum Ctrl) : base(Ctrl, -2)
        {
            var succeeded = false;
            try
            {
                // Four equal percent rows, used as rows 1 to 4 for units, reference, top and
                // range.
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
                tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));

                cboUnits = new OOCboLbl(Ctrl.Conf.MagUnits, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboUnits, 0, 1);

                cboMagRef = new OOCboLbl(Ctrl.Conf.MagRef, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboMagRef, 0, 2);

                cboTop = new OOCboLbl(Ctrl.Conf.MagTop, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboTop, 0, 3);

                cboRange = new OOCboLbl(Ctrl.Conf.MagRange, Ctrl.Conf.DrawStyle);
                tlp.Controls.Add(cboRange, 0, 4);

                // add auto scale item

                ctxOpt.Items.Insert(0, new ToolStripSeparator());
                var mnu = new ToolStripMenuItem("Auto Scale");
                mnu.Click += OnAutoScaleClick;
                mnu.Image = Utils.imgList["stretchvertical"];
                // After both inserts at position 0 the menu begins with Auto Scale, then the
                // separator, then the three color items.
                ctxOpt.Items.Insert(0, mnu);

                // add sources to level/scale controls

                for (var a = 0; Ctrl.Source != null && a < Ctrl.Source.Length;a ++)
                {
                    // For each source, five items are appended at the end of the menu: a
                    // separator, the source name, and its Attenuation, Range and Offset values;
                    // two sources add ten items. The loop condition rechecks Source for null, so a
                    // null array adds none.
                    ctxOpt.Items.Add(new ToolStripSeparator());
                    ctxOpt.Items.Add(new ToolStripLabel(Ctrl.Source[a].Name));
                    ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Source[a].Attenuation, 180, 3.5));
                    ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Source[a].Range, 180, 3.5));
                    ctxOpt.Items.Add(new UCTSCboLbl(Ctrl.Source[a].Offset, 180, 3.5));
                }

                // OnMagRefEnabled is subscribed here and also called once below, so it runs before
                // the first EventEnabled event.
                Ctrl.Conf.MagRef.EventEnabled += OnMagRefEnabled;

                ((ButtonBase)chkEnable.chk).Text = "Level";

                OnMagRefEnabled();
                DoEventStyle();
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Runs DisposeLevel, then the group's Dispose and DisposeGroup, with Panel's disposal
        /// reached even if a step throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeLevel();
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
    }
}
