/*
 * Stacks all spectrum setting groups into one right-docked panel: range, frequency and level
 * groups, an Add Trace button, then one channel group per entry of Ctrl.Channel, each in the next
 * row of a self-sizing table. Every group's EventSize goes to the same OnEventSize handler, and
 * the panel follows Ctrl.Conf.DrawStyle through OnEventStyle. A context menu for adding traces is
 * attached to the panel, and the button's MouseDown goes to btnAdd_MouseDown. If construction
 * throws, the panel is disposed and the exception propagates.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Instrumentation
{
    // class to combine all FFT channel controls
    public partial class UCSpectrumChannels : Panel
    {
        public Panel pnlLogo;
        public TableLayoutPanel2 tlp;

        private OOSpectrum Ctrl;

        /// <summary>
        /// pEventSize is created first so each group can subscribe to it as soon as it is built.
        /// </summary>
        private SimpleEvent pEventStyle, pEventSize;
        private Button btnAdd;
        private ContextMenuStrip ctxAdd;
        /// <summary>
        /// Preset value shown in the add menu through a combo labelled Reference.
        /// </summary>
        private OOValue Ref;
        private bool fmyeventsize;

        public UCSpectrumChannels(OOSpectrum Ctrl)
        {
            UCSpectrumChannel ucC;
            UCSpectrumLevel ucL;
            UCSpectrumFreq ucF;

            ucF = null;
            ucL = null;
            ucC = null;

            var succeeded = false;
            try
            {
                this.Ctrl = Ctrl;
                Dock = DockStyle.Right;
                pEventSize = OnEventSize;

                tlp = new TableLayoutPanel2();
                tlp.Dock = DockStyle.Top;
                tlp.AutoSize = true;
                tlp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                // With AddRows, each Controls.Add without a cell position takes the next free row,
                // so the order of the Add calls below is the top-to-bottom order: range,
                // frequency, level, Add Trace, then the channels.
                tlp.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
                Controls.Add(tlp);

                var ucrange = new UCSpectrumRange(Ctrl);
                ucrange.EventSize += pEventSize;
                tlp.Controls.Add(ucrange);

                ucF = new UCSpectrumFreq(Ctrl);
                ucF.EventSize += pEventSize;
                tlp.Controls.Add(ucF);

                ucL = new UCSpectrumLevel(Ctrl);
                ucL.EventSize += pEventSize;
                tlp.Controls.Add(ucL);

                // The logo panel is created only when Utils.NoLogo is false; otherwise pnlLogo
                // stays null.
                if (!Utils.NoLogo)
                {
                    pnlLogo = new Panel();
                    Controls.Add(pnlLogo);
                    pnlLogo.AutoSize = false;
                    pnlLogo.Cursor = Cursors.Hand;
                    pnlLogo.Dock = DockStyle.Bottom;
                    pnlLogo.BackgroundImage = Utils.imgList.AdiLogo;
                    pnlLogo.BackgroundImageLayout = ImageLayout.Zoom;
                    pnlLogo.Height = 100;
                    pnlLogo.Click += pnlLogo_Click;
                }

                btnAdd = new Button();
                btnAdd.Text = "Add Trace";
                btnAdd.Dock = DockStyle.Top;
                btnAdd.Image = Utils.imgList["plus"];
                btnAdd.ImageAlign = ContentAlignment.MiddleLeft;
                btnAdd.TextAlign = ContentAlignment.MiddleLeft;
                btnAdd.TextImageRelation = TextImageRelation.ImageBeforeText;
                btnAdd.MouseDown += btnAdd_MouseDown;
                btnAdd.AutoSize = true;
                btnAdd.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                btnAdd.Padding = new Padding(3);
                tlp.Controls.Add(btnAdd);

                ctxAdd = new ContextMenuStrip();

                ctxAdd.ShowImageMargin = false;
                ctxAdd.ShowCheckMargin = false;
                // Item positions are 0 normal trace, 1 math trace, 2 separator, 3 reference combo,
                // 4 reference trace; the index-based lines below refer to these.
                ctxAdd.Items.Add("Add Normal Trace");
                ctxAdd.Items.Add("Add Math Trace");
                ctxAdd.Items[1].Visible = false;
                ctxAdd.Items.Add(new ToolStripSeparator());

                Ref = new OOValue(TValueStyle.Preset, "");
                Ref.Name = "Reference";
                ctxAdd.Items.Add(new UCTSCboLbl(Ref, 160, 3.0));
                ctxAdd.Items.Add("Add Reference Trace");
                // Index 1 is the math trace item, which is therefore both hidden and disabled.
                ctxAdd.Items[1].Enabled = false;
                ctxAdd.Opening += ctxAdd_Opening;
                ctxAdd.ItemClicked += ctxAdd_ItimeClicked;

                // Assigning the menu as the panel's ContextMenuStrip opens it on a right-click
                // over the panel.
                ContextMenuStrip = ctxAdd;

                // Channel groups get indices 0 to Channel.Length - 1; with three channels, groups
                // 0, 1 and 2 follow the Add Trace button, and only group 0 has its close button
                // disabled.
                for (int d = 0; d < Ctrl.Channel.Length; d++)
                {
                    ucC = new UCSpectrumChannel(Ctrl, d);
                    ucC.EventSize += pEventSize;
                    tlp.Controls.Add(ucC);
                }

                pEventStyle = OnEventStyle;

                Ctrl.Conf.DrawStyle.EventStyle += pEventStyle;

                // Both handlers are called once so style and size apply before either event is
                // first raised.
                OnEventStyle();
                OnEventSize();
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        // prevent from auto scroll
        protected override Point ScrollToControl(Control c)
        {
            // Returning DisplayRectangle.Location keeps the current scroll offset, so giving focus
            // to a child leaves the panel where it is.
            Point po;

            var pe = DisplayRectangle;

            po = pe.Location;

            return po;
        }

        /// <summary>
        /// Runs DisposeChannels first; the finally block makes Panel's own disposal happen even if
        /// that cleanup throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    DisposeChannels();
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
