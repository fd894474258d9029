/*
 * Provides two WinForms user controls for one 8-bit channel of a digital I/O panel.
 * UCSDIOChannelBits hosts eight UCSDIOBitCtrl children in a one-row table and keeps the channel's
 * input byte and two output bytes. UCSDIOChannel7SegDisplay shows one byte on a UCSDIO7SegDisplay
 * child. Bit position p (0 to 7, left to right) is stored at byte bit 7 - p, so position 0 is the
 * most significant bit. Output changes flow up from a bit control through OnEventOValueBitChanged
 * into SetOValue, which updates both output bytes and raises EventOValueChanged with them; input
 * values flow down through SetIValue to each child.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Instrumentation;

namespace Instrumentation {
	public class UCSDIOChannelBits : UserControl {	
		private SimpleEventObjectLongLong m_evOValueChanged;
		
		/// <summary>
		/// Add and remove are synchronized on this instance. Each raise method copies the delegate
		/// to a local first, so a concurrent removal cannot null it between the check and the call.
		/// </summary>
		public event SimpleEventObjectLongLong EventOValueChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_evOValueChanged = (SimpleEventObjectLongLong)Delegate.Combine(m_evOValueChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_evOValueChanged = (SimpleEventObjectLongLong)Delegate.Remove(m_evOValueChanged, value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventOValueChanged(object value0, int value1, int value2) {
			SimpleEventObjectLongLong ev = null;
			ev = m_evOValueChanged;
			if (ev != null) {
				ev(value0, value1, value2);
			}
		}
		private SimpleEventObject m_evConfigurationChanged;
		
		public event SimpleEventObject EventConfigurationChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_evConfigurationChanged = (SimpleEventObject)Delegate.Combine(m_evConfigurationChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_evConfigurationChanged = (SimpleEventObject)Delegate.Remove(m_evConfigurationChanged, value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventConfigurationChanged(object value0) {
			SimpleEventObject ev = null;
			ev = m_evConfigurationChanged;
			if (ev != null) {
				ev(value0);
			}
		}
		private SimpleEventObjectString m_evCurrentHelpChangedOnChannel;
		
		public event SimpleEventObjectString EventCurrentHelpChangedOnChannel {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_evCurrentHelpChangedOnChannel = (SimpleEventObjectString)Delegate.Combine(m_evCurrentHelpChangedOnChannel, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_evCurrentHelpChangedOnChannel = (SimpleEventObjectString)Delegate.Remove(m_evCurrentHelpChangedOnChannel, value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventCurrentHelpChangedOnChannel(object value0, string value1) {
			SimpleEventObjectString ev = null;
			ev = m_evCurrentHelpChangedOnChannel;
			if (ev != null) {
				ev(value0, value1);
			}
		}
		
		/// <summary>
		/// Returns the type recorded for position lIdxBit by SetBitType or by a child's
		/// configuration event; a position outside 0 to 7 throws from the array index.
		/// </summary>
		public int LBitType(int lIdxBit){
			int l;
			l = rglBitType[lIdxBit];
			return l;
		}
		
		/// <summary>
		/// Bit controls by position; the same objects sit in tableLayoutPanelBits at the same child
		/// index.
		/// </summary>
		UCSDIOBitCtrl[] rgpBitCtrls;
		
		/// <summary>
		/// Bit type per position, kept in step with rgpBitCtrls and used to pick help keys.
		/// </summary>
		int[] rglBitType;
		
		System.Windows.Forms.ImageList bkImageList;
		
		byte m_bIValue;
		
		/// <summary>
		/// The two output bytes together hold a 2-bit output value per position: bit 0 of the value
		/// goes in m_bOValue1, bit 1 in m_bOValue2.
		/// </summary>
		byte m_bOValue1;
		
		byte m_bOValue2;
		
		System.Windows.Forms.TableLayoutPanel tableLayoutPanelBits;
		
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Looks the child up by panel index rather than through rgpBitCtrls. This works because
		/// SetBitType puts each control at a child index equal to its position. Positions outside 0
		/// to 7 are ignored.
		/// </summary>
		private void SetBitIValue(int lPos){
			UCSDIOBitCtrl pUCSDIOBitCtrl = null;
			pUCSDIOBitCtrl = null;
			if (lPos >= 0 && lPos < 8){
				pUCSDIOBitCtrl = (UCSDIOBitCtrl) (this.tableLayoutPanelBits.Controls[lPos]);
			}
			if (pUCSDIOBitCtrl != null){
				pUCSDIOBitCtrl.SetBitIValue(this.FBitIValue(lPos));
			}
		}
		
		/// <summary>
		/// Stores the whole input byte, then pushes each position's bit to its control; for
		/// example, 0x80 sets only position 0.
		/// </summary>
		public void SetIValue(byte bIValue){
			m_bIValue = bIValue;
			for (int i = 0; i < 8; ++i){
				SetBitIValue(i);
			}
		}
		
		/// <summary>
		/// Splits lValue into its two low bits and writes them at bit 7 - lPos of the two output
		/// bytes; for example, lPos 2 and lValue 2 clear bit 5 of m_bOValue1 and set bit 5 of
		/// m_bOValue2. fApplyToControl is false when the change came from the bit control itself,
		/// so the value is not sent back to it. The event is raised in both cases.
		/// </summary>
		public void SetOValue(int lPos, int lValue, [MarshalAs(UnmanagedType.U1)] bool fApplyToControl){
			UCSDIOBitCtrl pUCSDIOBitCtrl = null;
			int lOValue1 = 0;
			int lOValue2 = 0;
			lOValue1 = Utils.LGetBit(((uint) (lValue)), 0);
			lOValue2 = Utils.LGetBit(((uint) (lValue)), 1);
			m_bOValue1 = ((byte) (Utils.DWSetBit(((uint) (m_bOValue1)), lOValue1, (7 - lPos))));
			m_bOValue2 = ((byte) (Utils.DWSetBit(((uint) (m_bOValue2)), lOValue2, (7 - lPos))));
			if (fApplyToControl){
				pUCSDIOBitCtrl = null;
				if (lPos >= 0 && lPos < 8){
					pUCSDIOBitCtrl = rgpBitCtrls[lPos];
				}
				if (pUCSDIOBitCtrl != null){
					pUCSDIOBitCtrl.SetBitOValue(lValue, true);
				}
			}
			raise_EventOValueChanged(this, this.m_bOValue1, this.m_bOValue2);
		}
		
		public int LOValue(int lPos){
			int lOValue = 0;
			int lBit1 = 0;
			int lBit2 = 0;
			// Both bytes are read at bit 7 - lPos, as in SetOValue and the FBit getters.
			lBit1 = Utils.LGetBit(m_bOValue1, (7 - lPos));
			lBit2 = Utils.LGetBit(m_bOValue2, (7 - lPos));
			// A set second bit wins, so the result is 0, 1 or 2 and never 3: both bits set reads
			// back as 2.
			if (lBit2 != 0){
				lBit1 = 0;
			}
			lOValue = ((lBit2 << 1) 
						+ lBit1);
			return lOValue;
		}
		
		public byte BOValue1(){
			byte bOValue = ((byte) (this.m_bOValue1));
			return bOValue;
		}
		
		public byte BOValue2(){
			byte bOValue = ((byte) (this.m_bOValue2));
			return bOValue;
		}
		
		/// <summary>
		/// Builds an output-enable byte in bit order, where rgpBitCtrls[7 - i] is the control for
		/// byte bit i. Only positions whose control type is nonzero can be enabled, and they are
		/// enabled (1) when their m_bOValue2 bit is 0. For example, a nonzero-type control at
		/// position 0 with m_bOValue2 = 0x00 gives 0x80.
		/// </summary>
		public byte BOEValue(){
			int i = 0;
			byte bOEValue = 0;
			byte bOEValueRet = 0;
			bOEValue = 0;
			for (i = 0; i < 8; ++i){
				if (rgpBitCtrls[(7 - i)].LCtrlType() != 0){
					int lBit = Utils.LGetBit(m_bOValue2, i);
					int lDir = (lBit==0)?1:0;
					bOEValue = ((byte) (Utils.DWSetBit(((uint) (bOEValue)), lDir, i)));
				}
			}
			bOEValueRet = bOEValue;
			return bOEValueRet;
		}
		
		public byte BIValue(){
			byte bIValue = ((byte) (this.m_bIValue));
			return bIValue;
		}
		
		/// <summary>
		/// Returns the child index of o in the bit panel, which equals its position, or -1 for null
		/// or for an object not in the panel.
		/// </summary>
		public int LObjectOrder(object o){
			int lOrder = -1;
			if (o != null){
				lOrder = this.tableLayoutPanelBits.Controls.IndexOf(((Control) (o)));
			}
			int lOrderRet = lOrder;
			return lOrderRet;
		}
		
		/// <summary>
		/// Each FBit getter reads position lPos at byte bit 7 - lPos and returns true for a set
		/// bit.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool FBitIValue(int lPos){
			int lBit = 0;
			lBit = Utils.LGetBit(m_bIValue, (7 - lPos));
			bool fValue = ((lBit == 0)==false);
			return fValue;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public bool FBitOValue1(int lPos){
			int lBit = 0;
			lBit = Utils.LGetBit(m_bOValue1, (7 - lPos));
			bool fValue = ((lBit == 0)==false);
			return fValue;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public bool FBitOValue2(int lPos){
			int lBit = 0;
			lBit = Utils.LGetBit(m_bOValue2, (7 - lPos));
			bool fValue = ((lBit == 0)==false);
			return fValue;
		}
		
		/// <summary>
		/// Replaces a raw output byte without updating the bit controls or raising
		/// EventOValueChanged.
		/// </summary>
		public void SetOValue1(byte bOValue1){
			m_bOValue1 = bOValue1;
		}
		
		public void SetOValue2(byte bOValue2){
			m_bOValue2 = bOValue2;
		}
		
		public int LIdxChannel(){
			int l = m_lIdxChannel;
			return l;
		}
		
		/// <summary>
		/// Maps a bit type to a help key; any type not listed gives an empty string.
		/// </summary>
		private string SGetHelpString(int lBitType){
			string sHelp = null;
			sHelp = "";
			switch (lBitType){
				case ((int) (UCSDIOBitCtrl.LBitTypes.kDIOBitTypeLED)):
					sHelp = "sio.devices.bitio.led";
					break;
				case ((int) (UCSDIOBitCtrl.LBitTypes.kDIOBitTypePushButton)):
					sHelp = "sio.devices.bitio.pushb";
					break;
				case ((int) (UCSDIOBitCtrl.LBitTypes.kDIOBitTypeSwitchTristate)):
					sHelp = "sio.devices.bitio.switchts";
					break;
				case ((int) (UCSDIOBitCtrl.LBitTypes.kDIOBitTypeSwitchPushPull)):
					sHelp = "sio.devices.bitio.switchpp";
					break;
				case ((int) (UCSDIOBitCtrl.LBitTypes.kDIOBitTypeSwitchOpenDrain)):
					sHelp = "sio.devices.bitio.switchod";
					break;
				case ((int) (UCSDIOBitCtrl.LBitTypes.kDIOBitTypeSwitchOpenSource)):
					sHelp = "sio.devices.bitio.switchos";
					break;
			}
			string sHelpRet = sHelp;
			return sHelpRet;
		}
		
		int m_lIdxChannel;
		
		/// <summary>
		/// Records the new type for the sending control, and setting i to 8 ends the loop after the
		/// match. The configuration event is raised even when o is not one of the bit controls.
		/// </summary>
		private void OnEventBitsConfigurationChanged(object o, int lBitType){
			int i = 0;
			for (i = 0; i < 8; ++i){
				if (o == this.rgpBitCtrls[i]){
					rglBitType[i] = lBitType;
					i = 8;
				}
			}
			this.raise_EventConfigurationChanged(o);
		}
		
		/// <summary>
		/// Negative values and senders not in the panel are ignored. Others are stored with
		/// fApplyToControl false, since the sending control already shows the value.
		/// </summary>
		private void OnEventOValueBitChanged(object o, int lOValue){
			int lPos = 0;
			if (lOValue >= 0){
				lPos = LObjectOrder(o);
				if (lPos >= 0){
					SetOValue(lPos, lOValue, false);
				}
			}
		}
		
		/// <summary>
		/// Raises the help event with this channel as sender and the help key for the sending bit's
		/// type; nothing is raised for an unknown sender.
		/// </summary>
		private void OnEventCurrentBitChanged(object o){
			int i = 0;
			for (i = 0; i < 8; ++i){
				if (o == this.rgpBitCtrls[i]){
					this.raise_EventCurrentHelpChangedOnChannel(this, this.SGetHelpString(this.rglBitType[i]));
					i = 8;
				}
			}
		}
		
		/// <summary>
		/// The arrays must exist before SetBitType runs, and InitializeComponent must run first to
		/// create the panel. If anything throws, initializing stays true and the finally block
		/// disposes the control before the exception propagates.
		/// </summary>
		public UCSDIOChannelBits(int lIdxChannel){
			int i;
			string sBackGround = null;
			int lBGIdx;
			System.ComponentModel.ComponentResourceManager resources = null;
			bool initializing = true;
			try {
				this.m_lIdxChannel = lIdxChannel;
				
				rgpBitCtrls =  new UCSDIOBitCtrl[8];
				rglBitType = new int[8];
				InitializeComponent();
				// Channel 0 maps to 3 and the bits 31-24 image, and channel 2 maps to 1 and 15-8;
				// channel 3 and any other index fall to the default 7-0 image.
				lBGIdx = (3 - m_lIdxChannel);
				switch(lBGIdx){
					case 1:
						sBackGround = "CHANNEL-Digital IO BG 15-8.jpg";
						break;
					case 2:
						sBackGround = "CHANNEL-Digital IO BG 23-16.jpg";
						break;
					case 3:
						sBackGround = "CHANNEL-Digital IO BG 31-24.jpg";
						break;
					default:
						sBackGround = "CHANNEL-Digital IO BG 7-0.jpg";
						break;
				}
				resources = new System.ComponentModel.ComponentResourceManager(typeof(UCSDIOChannelBits));
				this.BackgroundImage =((System.Drawing.Image) (resources.GetObject(sBackGround)));
				
				// Every position starts as type 0 with a fresh control, so all eight rgpBitCtrls
				// entries are set before BOEValue or SetOValue read them.
				for (i = 0; i < 8; ++i){
					rgpBitCtrls[i] = null;
					this.SetBitType(i, 0);
				}
				this.SetIValue(0);
				this.m_bIValue = 0;
				initializing = false;
			} finally {
				if (initializing){
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// Replaces the control at lPos, which must be 0 to 7 or the arrays throw. The old control
		/// is taken out of the panel, and a new one is placed in column lPos at child index lPos.
		/// Its three events are wired to this channel before its type is set.
		/// </summary>
		public void SetBitType(int lPos, int lType){
			UCSDIOBitCtrl pUCSDIOBitCtrl = null;
			
			rglBitType[lPos] = lType;
			if (rgpBitCtrls[lPos] != null){
				this.tableLayoutPanelBits.Controls.Remove(this.rgpBitCtrls[lPos]);
			}
			pUCSDIOBitCtrl = new UCSDIOBitCtrl(this, 0);
			if (pUCSDIOBitCtrl != null){
				rgpBitCtrls[lPos] = pUCSDIOBitCtrl;
				this.tableLayoutPanelBits.Controls.Add(pUCSDIOBitCtrl, lPos, 0);
				// the panel order is the bit order (LObjectOrder, SetBitIValue)
				this.tableLayoutPanelBits.Controls.SetChildIndex(pUCSDIOBitCtrl, lPos);
				pUCSDIOBitCtrl.EventOValueChanged += new SimpleEventObjectLong(this.OnEventOValueBitChanged);
				pUCSDIOBitCtrl.EventBitsConfigurationChanged += new SimpleEventObjectLong(this.OnEventBitsConfigurationChanged);
				pUCSDIOBitCtrl.EventCurrentBitChanged += new SimpleEventObject(this.OnEventCurrentBitChanged);
				pUCSDIOBitCtrl.SetCtrlType(lType);
			}
		}
		
		/// <summary>
		/// Drops the references to the bit controls, then disposes the background image and the
		/// designer container.
		/// </summary>
		private void ReleaseResources(){
			int i = 0;
			for (i = 0; i < 8; ++i){
				if (rgpBitCtrls[i] != null){
					rgpBitCtrls[i] = null;
				}
			}
			if (this.BackgroundImage != null){
				this.BackgroundImage.Dispose();
			}
			if (components != null){
				components.Dispose();
			}
		}
		
		/// <summary>
		/// Lays out an 8-column, one-row table filling the 490 by 90 control, one column per bit
		/// position.
		/// </summary>
		private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		this.tableLayoutPanelBits = new System.Windows.Forms.TableLayoutPanel();
		this.bkImageList = new System.Windows.Forms.ImageList(this.components);
		this.SuspendLayout();
		// 
		// tableLayoutPanelBits
		// 
		this.tableLayoutPanelBits.BackColor = System.Drawing.Color.Transparent;
		this.tableLayoutPanelBits.ColumnCount = 8;
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.51912F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.51912F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.51912F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.51912F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.51912F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.44263F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.44263F));
		this.tableLayoutPanelBits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.51912F));
		this.tableLayoutPanelBits.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanelBits.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanelBits.Name = "tableLayoutPanelBits";
		this.tableLayoutPanelBits.RowCount = 1;
		this.tableLayoutPanelBits.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 91F));
		this.tableLayoutPanelBits.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 91F));
		this.tableLayoutPanelBits.Size = new System.Drawing.Size(490, 90);
		this.tableLayoutPanelBits.TabIndex = 0;
		// 
		// bkImageList
		// 
		this.bkImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
		this.bkImageList.ImageSize = new System.Drawing.Size(16, 16);
		this.bkImageList.TransparentColor = System.Drawing.Color.Transparent;
		// 
		// UCSDIOChannelBits
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		this.BackColor = System.Drawing.Color.Transparent;
		this.Controls.Add(this.tableLayoutPanelBits);
		this.DoubleBuffered = true;
		this.Margin = new System.Windows.Forms.Padding(0);
		this.Name = "UCSDIOChannelBits";
		this.Size = new System.Drawing.Size(490, 90);
		this.ResumeLayout(false);
		
	}
		
		/// <summary>
		/// With disposing true, base.Dispose(true) runs even if ReleaseResources throws; the
		/// finalizer path only calls the base.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing){
			if (disposing){
				try {
					ReleaseResources();
				} finally {
					base.Dispose(true);
				}
			}
			else{
				base.Dispose(false);
			}
		}
	}

	/// <summary>
	/// Shows one channel byte on a seven-segment display placed inside panelDisplay, with a legend
	/// image chosen per channel.
	/// </summary>
	public class UCSDIOChannel7SegDisplay : UserControl {
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		System.Windows.Forms.Panel panelDisplay;
		System.Windows.Forms.PictureBox pictureBoxLegend;
		
		UCSDIO7SegDisplay m_pUCSDIO7SegDisplay;
		
		byte m_bValue;
		
		int m_lIdxChannel;
		
		/// <summary>
		/// Keeps the byte even when the display child is missing, so BValue returns the last value
		/// set.
		/// </summary>
		public void SetValue(byte bValue){
			m_bValue = ((byte) (bValue));
			if (m_pUCSDIO7SegDisplay != null){
				m_pUCSDIO7SegDisplay.SetValue(bValue);
			}
		}
		
		public byte BValue(){
			byte bValue = ((byte) (m_bValue));
			return bValue;
		}
		
		public int LIdxChannel(){
			int l = m_lIdxChannel;
			return l;
		}
		
		public UCSDIOChannel7SegDisplay(int lIdxChannel){
			string sLegend = null;
			int lDisplayIdx;
			System.ComponentModel.ComponentResourceManager resources = null;
			bool initializing = true;
			try {
				m_lIdxChannel = lIdxChannel;
				InitializeComponent();
				// Same mapping as UCSDIOChannelBits: channel 0 gets the 31-24 legend, channel 2
				// gets 15-8, and channel 3 or any other index gets 7-0.
				lDisplayIdx = (3 - m_lIdxChannel);
				switch(lDisplayIdx){
					case 1:
						sLegend = "SSD-Legend-15-8.jpg";
						break;
					case 2:
						sLegend = "SSD-Legend-23-16.jpg";
						break;
					case 3:
						sLegend = "SSD-Legend-31-24.jpg";
						break;
					default:
						sLegend = "SSD-Legend-7-0.jpg";
						break;
				}
				resources = new System.ComponentModel.ComponentResourceManager(typeof(UCSDIOChannel7SegDisplay));
				this.pictureBoxLegend.Image =((System.Drawing.Image) (resources.GetObject(sLegend)));
				// The display child is created after InitializeComponent because panelDisplay must
				// exist to host it.
				m_pUCSDIO7SegDisplay = new UCSDIO7SegDisplay();
				this.panelDisplay.Controls.Add(this.m_pUCSDIO7SegDisplay);
				initializing = false;
			} finally {
				if (initializing){
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// Disposes the legend image loaded in the constructor and the designer container.
		/// </summary>
		private void ReleaseResources(){
			if (this.pictureBoxLegend != null && this.pictureBoxLegend.Image != null){
				this.pictureBoxLegend.Image.Dispose();
			}
			if (components != null){
				components.Dispose();
			}
		}
		
		private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCSDIOChannel7SegDisplay));
		this.panelDisplay = new System.Windows.Forms.Panel();
		this.pictureBoxLegend = new System.Windows.Forms.PictureBox();
		((System.ComponentModel.ISupportInitialize)(this.pictureBoxLegend)).BeginInit();
		this.SuspendLayout();
		// 
		// panelDisplay
		// 
		this.panelDisplay.Location = new System.Drawing.Point(181, 10);
		this.panelDisplay.Margin = new System.Windows.Forms.Padding(0);
		this.panelDisplay.Name = "panelDisplay";
		this.panelDisplay.Size = new System.Drawing.Size(59, 72);
		this.panelDisplay.TabIndex = 0;
		// 
		// pictureBoxLegend
		// 
		this.pictureBoxLegend.Location = new System.Drawing.Point(273, 5);
		this.pictureBoxLegend.Name = "pictureBoxLegend";
		this.pictureBoxLegend.Size = new System.Drawing.Size(73, 77);
		this.pictureBoxLegend.TabIndex = 1;
		this.pictureBoxLegend.TabStop = false;
		// 
		// UCSDIOChannel7SegDisplay
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		this.BackColor = System.Drawing.Color.Transparent;
		this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
		this.Controls.Add(this.panelDisplay);
		this.Controls.Add(this.pictureBoxLegend);
		this.DoubleBuffered = true;
		this.Margin = new System.Windows.Forms.Padding(0);
		this.Name = "UCSDIOChannel7SegDisplay";
		this.Size = new System.Drawing.Size(490, 90);
		((System.ComponentModel.ISupportInitialize)(this.pictureBoxLegend)).EndInit();
		this.ResumeLayout(false);
		
	}
		
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing){
			if (disposing){
				try {
					ReleaseResources();
				} finally {
					base.Dispose(true);
				}
			}
			else{
				base.Dispose(false);
			}
		}
	}
}
