/*
 * Builds a one-row trigger and acquisition panel for the oscilloscope model. Column 0 holds a
 * split container with the single and run buttons. Columns 1 to 5 hold three-row sub-tables with
 * action buttons and labelled combo boxes, each built from a model channel setting. The
 * constructor also builds a context menu tree for adding math, reference and digital channels, and
 * subscribes handlers to model events. It then calls DoSelectedIndex, OnSaveEnabled and
 * OnDigConfig once, so the initial state matches the model. Dispose calls ReleaseModel before base
 * disposal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;

namespace Instrumentation {
	public partial class OOOsc2Trigger : TableLayoutPanel2 {
		public OOBtn btnSave;
        public OOBtn btnChannel;
        public OOBtn btnAuto;
	    public ContextMenuStrip mnuChannel, mnuMath, mnuRef;
        public ToolStripMenuItem btnMath, btnRef, btnDig, btnDig1, btnDig2, btnDig3;
        public Button btnDigTrig;

		public OOScopeControl pModel;

        public OOOsc2ChannelList channelList;
        public OOOsc2Channel channel;
		public OOOsc2Channels tsChannels;
		public OOCboLbl cboTriggerMode;
		OOCboLbl cboChannel, cboType;
        OOOsc2ButtonSingle btnSingle;
        OOOsc2ButtonRun btnRun;

		SimpleEvent pEventDrawStyle;
		SimpleEvent pEventEnabled;
		SimpleEvent pEventTriggerChannel;
        SimpleEvent pEventDigConfig;
        SimpleEvent pEventTriggerChannelEnabled;
        SplitContainer splRun;

        public OOOsc2Trigger(OOScopeControl pModel) {
			this.pModel = pModel;
			CellBorderStyle = TableLayoutPanelCellBorderStyle.InsetDouble;

			ColumnCount = 6;
            // rgw holds eight widths while ColumnCount is 6, so the last two styles apply only
            // once the column count grows, which Compact reports as ColumnCount > 6. Percent
            // styles share the width in proportion. The first six weights sum to 56, so column 0
            // gets 8/56, about 14%.
            for (int a = 0; a < rgw.Length; a++) ColumnStyles.Add(new ColumnStyle(SizeType.Percent, rgw[a]));
            Dock = DockStyle.Top;
            RowCount = 1;
            RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

            //			
            // triggerLayoutPanel
            //			
            Size = new Size(800, 80);

            // The fixed 1-pixel splitter and zero minimum sizes let both halves shrink freely.
            // Horizontal orientation stacks Panel1 above Panel2, which puts the single button on
            // top and the run button below.
            splRun = new SplitContainer { Dock = DockStyle.Fill, SplitterWidth = 1, IsSplitterFixed = true, Panel1MinSize = 0, Panel2MinSize = 0, Orientation = Orientation.Horizontal};
            btnSingle = new OOOsc2ButtonSingle(pModel);
            splRun.Panel1.Controls.Add(btnSingle);
            btnRun = new OOOsc2ButtonRun(pModel);
            splRun.Panel2.Controls.Add(btnRun);
            splRun.Margin = new Padding(0);
            Controls.Add(splRun, 0, 0);

            // Five sub-tables go into columns a+1, so column 0 stays with splRun. The three
            // 33.3333% rows split each cell's height evenly.
            rgtlp = new TableLayoutPanel2[5];
            for (int a = 0; a < rgtlp.Length; a++) {
                rgtlp[a] = new TableLayoutPanel2 {
                    Dock = DockStyle.Fill,
                    ColumnCount = 1,
                    Margin = new System.Windows.Forms.Padding(0, 2, 0, 0),
                    MinimumSize = new Size(40, 40),
                    RowCount = 3,
                    Size = new Size(40, 40),
                    TabIndex = 0,
                };
                rgtlp[a].ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
                for (int b = 0; b < rgtlp[a].RowCount; b++) rgtlp[a].RowStyles.Add(new RowStyle(SizeType.Percent, 33.3333f));
                Controls.Add(rgtlp[a], a + 1, 0);
            }

            // These three buttons are added without a cell position, so they flow into rows 0, 1
            // and 2 in the order they are added.
            btnAuto = new OOBtn(pModel.pChannels.DrawStyle, Utils.imgList["wizard"], "AutoSet", new EventHandler(OnAutoClick));
            rgtlp[0].Controls.Add(btnAuto);
            btnChannel = new OOBtn(pModel.pChannels.DrawStyle, Utils.imgList["addchannel"], "Add Channel", new EventHandler(OnChannelClick));
            rgtlp[0].Controls.Add(btnChannel);
			btnSave = new OOBtn(pModel.pChannels.DrawStyle, Utils.imgList["addtab"], "Add Tab", new EventHandler(OnSaveClick));
            rgtlp[0].Controls.Add(btnSave);
            Utils.Helper.Add(btnAuto, "osc.btn.auto");
            Utils.Helper.Add(btnChannel, "osc.btn.channel");
            Utils.Helper.Add(btnSave, "osc.btn.page");

            // mnuChannel calls OnRefInit through its Opening handler, so the reference submenu is
            // prepared each time the menu opens.
            mnuChannel = new ContextMenuStrip();
            mnuChannel.Opening += mnuChannel_Opening;
            mnuMath = new ContextMenuStrip();
            mnuMath.ItemClicked +=new ToolStripItemClickedEventHandler(OnMathMnuClick);
            mnuMath.Items.Add("Simple");
            mnuMath.Items.Add("Custom");
            mnuRef = new ContextMenuStrip();
            mnuRef.ItemClicked += new ToolStripItemClickedEventHandler(OnRefMnuClick);

            // Math and Reference each open their own strip, whose ItemClicked handler receives the
            // chosen entry. The three Digital entries share OnDigClick.
            btnMath = new ToolStripMenuItem("Add Mathematic Channel", Utils.imgList["math"]);
            mnuChannel.Items.Add(btnMath);
            btnMath.DropDown = mnuMath;

            btnRef = new ToolStripMenuItem("Add Reference Channel", Utils.imgList["ref"]);
            mnuChannel.Items.Add(btnRef);
            btnRef.DropDown = mnuRef;

            btnDig = new ToolStripMenuItem("Add Digital", Utils.imgList["digital"]);
            mnuChannel.Items.Add(btnDig);
            btnDig1 = new ToolStripMenuItem("Signals", Utils.imgList["addsignal"], OnDigClick);
            btnDig.DropDownItems.Add(btnDig1);
            btnDig2 = new ToolStripMenuItem("Bus", Utils.imgList["addbus"], OnDigClick);
            btnDig.DropDownItems.Add(btnDig2);
            btnDig3 = new ToolStripMenuItem("Interpreter", Utils.imgList["addint"], OnDigClick);
            btnDig.DropDownItems.Add(btnDig3);
            // Unlike the buttons, each combo box is placed at an explicit column 0 row n. Column 1
            // holds buffers, trigger mode and acquisition mode.
            rgtlp[1].Controls.Add(new OOCboLbl(pModel.DatCfgBuffers, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0)), 0, 0);
            cboTriggerMode = new OOCboLbl(pModel.pChannels.TriggerMode, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0));
            rgtlp[1].Controls.Add(cboTriggerMode, 0, 1);
            rgtlp[1].Controls.Add(new OOCboLbl(pModel.pChannels.AcqMode, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0)), 0, 2);

            cboChannel = new OOCboLbl(pModel.pChannels.TriggerChannel, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0));
            rgtlp[2].Controls.Add(cboChannel, 0, 0);
            cboType = new OOCboLbl(pModel.pChannels.TriggerType, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0));
            rgtlp[2].Controls.Add(cboType, 0, 1);
            rgtlp[2].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerFilter, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0)), 0, 2);

            rgtlp[3].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerCond, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0)), 0, 0);
            rgtlp[3].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerLevel, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0)), 0, 1);
            rgtlp[3].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerHyst, pModel.pChannels.DrawStyle, new Padding(0, 1, 1, 0)), 0, 2);

            // Column 4 uses a top padding of 2 instead of 1.
            rgtlp[4].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerCond2, pModel.pChannels.DrawStyle, new Padding(0, 2, 1, 0)), 0, 0);
            rgtlp[4].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerLength, pModel.pChannels.DrawStyle, new Padding(0, 2, 1, 0)), 0, 1);
            rgtlp[4].Controls.Add(new OOCboLbl(pModel.pChannels.TriggerHoldOff, pModel.pChannels.DrawStyle, new Padding(0, 2, 1, 0)), 0, 2);

            btnDigTrig = new Button();
            btnDigTrig.Click += OnDigTrig;
            btnDigTrig.Dock = DockStyle.Fill;
            btnDigTrig.Margin = new Padding(0);
            btnDigTrig.TextAlign = ContentAlignment.TopCenter;

            // Selection changes in the channel list are routed to DoSelectedIndex. The channel
            // strip uses mnuChannel as its context menu, so right-clicking it raises the Opening
            // handler.
            channelList = new OOOsc2ChannelList(pModel);
            channelList.SelectedIndexChanged += new EventHandler(DoSelectedIndex);
            channel = new OOOsc2Channel(pModel.pChannels, null);
			tsChannels = new OOOsc2Channels(pModel);
			tsChannels.ContextMenuStrip = mnuChannel;

            // One pEventEnabled delegate listens to three sources (buffer enabling, page changes,
            // time-channel data), so any of them re-runs OnSaveEnabled.
            pEventDrawStyle = new SimpleEvent(OnDrawStyle);
			pModel.pChannels.DrawStyle.EventStyle +=pEventDrawStyle;
            pEventEnabled = new SimpleEvent(OnSaveEnabled);
            pModel.DatCfgBuffers.EventEnabled += pEventEnabled;
            pModel.pDatCfgPages.Event += pEventEnabled;
            pModel.pChannels.ChannelTime.EventData += pEventEnabled;
			pEventTriggerChannel = new SimpleEvent(OnTriggerChannel);
			pModel.pChannels.TriggerChannel.Event += pEventTriggerChannel;
            pEventDigConfig = new SimpleEvent(OnDigConfig);
            pModel.pChannels.EventConfig += pEventDigConfig;
			pEventTriggerChannelEnabled = new SimpleEvent(OnTriggerChannelEnabled);
			pModel.pChannels.TriggerChannel.EventEnabled += pEventTriggerChannelEnabled;
        
			// These calls run after every subscription is in place. DoSelectedIndex gets null
			// sender and arguments because no real event triggered it.
			DoSelectedIndex(null,null);
			OnSaveEnabled();
            OnDigConfig();
		}
		void mnuChannel_Opening(object o, System.ComponentModel.CancelEventArgs e) {
            OnRefInit();
        }
        /// <summary>
        /// Compact is derived from the column count rather than stored, so it reads true only while
        /// more than the six initial columns exist.
        /// </summary>
        public bool Compact { get { return ColumnCount > 6; } set { SetCompact(value); } }

        /// <summary>
        /// The finally block makes base disposal run even if ReleaseModel throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    ReleaseModel();
		        }
                finally {
                    base.Dispose(disposing);
                }
            }
            else base.Dispose(disposing);
        }

        static int[] rgw = new int[] { 8, 8, 10, 10, 10, 10, 4, 10 };

        /// <summary>
        /// Index a holds the sub-table in layout column a+1.
        /// </summary>
        TableLayoutPanel2[] rgtlp;
        int rgwtot;
    }
}
