/*
 * Shows one digital I/O bit as a control the user can switch between a large LED, a push button
 * and four switch kinds, through the right-click menu or SetCtrlType. SetCtrlType swaps the child
 * in the lower panel and adds a small input LED in the header for every type except the LED. It
 * also pulls this bit's stored input and output values from the UCSDIOChannelBits object, using
 * this control's position. Output changes flow from the child's EventOValueChanged into
 * SetBitOValue and out through this control's own EventOValueChanged, while input values arrive
 * through SetBitIValue. Type changes raise EventBitsConfigurationChanged, and mouse presses and
 * type changes raise EventCurrentBitChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Resources;

namespace Instrumentation {
//*************************************************************************
//   UCSDIOBitCtrl GUI element
//
// implements a simple bit control object
//
//*************************************************************************

    public class UCSDIOBitCtrl : UserControl
    {
        /// <summary>The control types under the names the channel panel uses (FDIOCTRLTPECONSTS).</summary>
        public enum LBitTypes
        {
            /// <summary>
            /// Each member equals an FDIOCTRLTPECONSTS value, so casting between the two keeps the
            /// number; this class's own methods compare int codes against FDIOCTRLTPECONSTS rather
            /// than using this enum.
            /// </summary>
            kDIOBitTypeLED = FDIOCTRLTPECONSTS.ctrlBitLed,
            kDIOBitTypePushButton = FDIOCTRLTPECONSTS.ctrlPushBut,
            kDIOBitTypeSwitchTristate = FDIOCTRLTPECONSTS.ctrl0Z1,
            kDIOBitTypeSwitchPushPull = FDIOCTRLTPECONSTS.ctrl01,
            kDIOBitTypeSwitchOpenDrain = FDIOCTRLTPECONSTS.ctrl0Z,
            kDIOBitTypeSwitchOpenSource = FDIOCTRLTPECONSTS.ctrlZ1,
        }

        /// <summary>
        /// Channel object that holds the stored input and output bits, looked up by
        /// LObjectOrder(this); when null, SetCtrlType builds the child but syncs no values.
        /// </summary>
        private UCSDIOChannelBits m_pUCSDIOChannelBits;
        /// <summary>
        /// Current control type as an FDIOCTRLTPECONSTS code; it is the int default 0 until the
        /// constructor's SetCtrlType call replaces it.
        /// </summary>
        private int m_lCtrlType;
        private Panel panelMain;
        /// <summary>
        /// Last output value passed to SetBitOValue, whether or not it was applied to the child.
        /// </summary>
        private int m_lOValue;
        /// <summary>
        /// The child currently in panelMain; SetBitOValue and SetBitIValue cast it to the class
        /// that matches m_lCtrlType.
        /// </summary>
        private UserControl pUCOutput;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem ledToolStripMenuItem;
        private ToolStripMenuItem pushButtonToolStripMenuItem;
        private ToolStripMenuItem switch0Z1ToolStripMenuItem;
        private ToolStripMenuItem switch01ToolStripMenuItem;
        private ToolStripMenuItem switch0ZToolStripMenuItem;
        private ToolStripMenuItem switchZ1ToolStripMenuItem;
        /// <summary>
        /// Small input indicator in panelLed for push button and switch types; set to null for the
        /// LED type.
        /// </summary>
        private UCSDIOSmallLed pSmallLed;
        private bool m_fIValue;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panelLed;
        /// <summary>
        /// Container that owns the context menu, released in Dispose.
        /// </summary>
        private IContainer components;

//  UCSDIOBitCtrl constructor

        public UCSDIOBitCtrl(UCSDIOChannelBits pUCSDIOChannelBits, int lCtrlType)
        {
            // If InitializeComponent or SetCtrlType throws, _success stays false and the finally
            // block disposes the half-built control before the exception leaves the constructor.
            bool _success = false;
            try
            {
                m_pUCSDIOChannelBits = pUCSDIOChannelBits;
                InitializeComponent();

                // m_lCtrlType still holds 0 here, so the switch cases treat this first call as
                // coming from old type 0 and apply their default output instead of forwarding a
                // previous one.
                this.SetCtrlType( lCtrlType);

                _success = true;
            }
            finally
            {
                if (!_success) base.Dispose(true);
            }
        }


// *** Events Handling ***

        public event SimpleEventObjectLong EventOValueChanged;
        protected void raise_EventOValueChanged(Object value0, int value1)
        {
            // Copying the delegate to a local before the null check keeps a handler removed in
            // between from causing a null call; the other two raise methods do the same.
            SimpleEventObjectLong handler = EventOValueChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public event SimpleEventObjectLong EventBitsConfigurationChanged;
        protected void raise_EventBitsConfigurationChanged(Object value0, int value1)
        {
            SimpleEventObjectLong handler = EventBitsConfigurationChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public event SimpleEventObject EventCurrentBitChanged;
        protected void raise_EventCurrentBitChanged(Object value0 )
        {
            SimpleEventObject handler = EventCurrentBitChanged;
            if (handler != null)
            {
                handler(value0);
            }
        }

        /// <summary>
        /// Adds a new small LED to the header cell and centres it from the current sizes, e.g. a
        /// 16x16 panel and a 10x10 LED give location (3,3).
        /// </summary>
        private void CreateSmallLed()
        {
            this.pSmallLed = new UCSDIOSmallLed();
            if (pSmallLed != null)
            {
                this.panelLed.Controls.Add(this.pSmallLed);
                Point pt = new Point((this.panelLed.Width - this.pSmallLed.Width) / 2, (this.panelLed.Height - this.pSmallLed.Height) / 2);
                this.pSmallLed.Location = pt;
            }
        }

        /// <summary>
        /// Announces this bit as the current one, passing itself; used by the mouse handlers and at
        /// the end of SetCtrlType.
        /// </summary>
        public void RaiseEventCurrentBitChanged()
        {
            raise_EventCurrentBitChanged(this);
        }

        /// <summary>
        /// Rebuilds the control for a new type: it clears both panels and the menu checks, adds the
        /// matching child, and syncs input and output from the channel object.
        /// </summary>
        public void SetCtrlType(int lCtrlType)
        {
            // The old type decides whether an existing switch output can be carried over to the
            // new switch kind.
            int lOldCtrlType = this.m_lCtrlType;

            UCSDIOBitLed pUCBitLed = null;
            UCSDIOPushButton pUCPushButton = null;
            UCSDIOSwitch pUCSwitch1 = null;
            UCSDIOSwitch pUCSwitch2 = null;
            UCSDIOSwitch pUCSwitch3 = null;
            UCSDIOSwitch pUCSwitch4 = null;

            m_lCtrlType = lCtrlType;

            // Only the child at index 0 is removed from each panel, which matches the single
            // control each case adds.
            if (this.panelMain.Controls.Count > 0)
                this.panelMain.Controls.RemoveAt(0);
            if (this.panelLed.Controls.Count > 0)
                this.panelLed.Controls.RemoveAt(0);

            // All six items are cleared before the chosen one is checked, so the toggle
            // CheckOnClick makes on a click never leaves two items checked.
            ledToolStripMenuItem.Checked = false;
            pushButtonToolStripMenuItem.Checked = false;
            switch0Z1ToolStripMenuItem.Checked = false;
            switch01ToolStripMenuItem.Checked = false;
            switch0ZToolStripMenuItem.Checked = false;
            switchZ1ToolStripMenuItem.Checked = false;

            // A code that matches no case leaves both panels empty, but both events at the end are
            // still raised.
            switch (this.m_lCtrlType)
            {
                case (int)FDIOCTRLTPECONSTS.ctrlBitLed:
                    pUCBitLed = new UCSDIOBitLed(this);
                    if (pUCBitLed != null)
                    {
                        this.panelMain.Controls.Add(pUCBitLed);
                        Point pt = new Point((this.panelMain.Width - pUCBitLed.Width) / 2, (this.panelMain.Height - pUCBitLed.Height) / 2);
                        pUCBitLed.Location = pt;
                    }
                    this.pUCOutput = pUCBitLed;
                    // The LED type shows input on the large LED, so the reference to the removed
                    // small LED is dropped.
                    this.pSmallLed = null;
                    
                    ledToolStripMenuItem.Checked = true;
                
                    if (pUCBitLed != null && this.m_pUCSDIOChannelBits != null)
                    {
                        // The stored input is fetched by this control's position so the new LED
                        // shows the current state at once.
                        bool fIValue = this.m_pUCSDIOChannelBits.FBitIValue(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                        this.SetBitIValue(fIValue);
                    }
                    break;
                case (int)FDIOCTRLTPECONSTS.ctrlPushBut:
                    CreateSmallLed();
                    pUCPushButton = new UCSDIOPushButton(this);
                    if (pUCPushButton != null)
                    {
                        this.panelMain.Controls.Add(pUCPushButton);
                        Point pt = new Point((this.panelMain.Width - pUCPushButton.Width) / 2, (this.panelMain.Height - pUCPushButton.Height) / 2);
                        pUCPushButton.Location = pt;
                        // Routes the child's output changes through OnEventOValueChanged, which
                        // records them and re-raises them from this control.
                        pUCPushButton.EventOValueChanged += new SimpleEventObjectLong(OnEventOValueChanged);
                    }

                    pushButtonToolStripMenuItem.Checked = true;

                    this.pUCOutput = pUCPushButton;
                    if (pUCPushButton != null && this.m_pUCSDIOChannelBits != null)
                    {
                        // A new push button always starts with input false and output 0; the call
                        // applies the output to the button and raises EventOValueChanged.
                        this.SetBitIValue(false);
                        this.SetBitOValue(0, true);
                    }
                    break;
                case (int)FDIOCTRLTPECONSTS.ctrl0Z1:
                    CreateSmallLed();
                    pUCSwitch1 = new UCSDIOSwitch(this, (int)FDIOCTRLTPECONSTS.ctrl0Z1);
                    if (pUCSwitch1 != null)
                    {
                        this.panelMain.Controls.Add(pUCSwitch1);
                        Point pt = new Point((this.panelMain.Width - pUCSwitch1.Width) / 2, (this.panelMain.Height - pUCSwitch1.Height) / 2);
                        pUCSwitch1.Location = pt;
                        pUCSwitch1.EventOValueChanged += new SimpleEventObjectLong(OnEventOValueChanged);
                    }
                    switch0Z1ToolStripMenuItem.Checked = true;
                    this.pUCOutput = pUCSwitch1;
                    if (pUCSwitch1 != null && this.m_pUCSDIOChannelBits != null )
                    {
                        bool fInputValue =  this.m_pUCSDIOChannelBits.FBitIValue(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                        this.SetBitIValue(fInputValue);

                        // Old types 0 and 1, which include the constructor's first call, get the
                        // fixed default output 2.
                        if (lOldCtrlType == 0 || lOldCtrlType == 1)    // old type was LED or PUSH button 
                        {
                            this.SetBitOValue(2, true);   // Z
                        }
                        else
                        {
                            bool fO1 = this.m_pUCSDIOChannelBits.FBitOValue1(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                            bool fO2 = this.m_pUCSDIOChannelBits.FBitOValue2(this.m_pUCSDIOChannelBits.LObjectOrder(this));

                            // Packs the two stored output bits into one value, second bit as
                            // weight 2: fO1 true and fO2 false give 1; both true give 3.
                            int llO = (fO2 ? 1 : 0) * 2 + (fO1 ? 1 : 0) * 1;    // oldvalue

                            // Both codes come from LSwitchOutput; if either type is not a switch
                            // it returns -1, and the output is left as it is with no event raised.
                            int lSwitchOutputOld = this.LSwitchOutput(lOldCtrlType);
                            int lSwitchOutputCurrent = this.LSwitchOutput(m_lCtrlType);
                            if (lSwitchOutputOld != -1 && lSwitchOutputCurrent != -1)
                            {
                                // Forward the value from the old switch type to the new one.

                                int lbbO = Utils.LReplaceValueOnOutputChange(lSwitchOutputOld, lSwitchOutputCurrent, llO);
                                // A result of -1 means no mapping exists for this value, so
                                // nothing is applied.
                                if (lbbO != -1)
                                {
                                    this.SetBitOValue(lbbO, true);
                                }
                            }
                        }
                    }
                    break;
                // Same steps as the three-state case, except that the default output after an LED
                // or push button is 0 instead of 2.
                case (int)FDIOCTRLTPECONSTS.ctrl01:
                    CreateSmallLed();
                    pUCSwitch2 = new UCSDIOSwitch(this, (int)FDIOCTRLTPECONSTS.ctrl01);
                    if (pUCSwitch2 != null)
                    {
                        this.panelMain.Controls.Add(pUCSwitch2);
                        Point pt = new Point((this.panelMain.Width - pUCSwitch2.Width) / 2, (this.panelMain.Height - pUCSwitch2.Height) / 2);
                        pUCSwitch2.Location = pt;
                        pUCSwitch2.EventOValueChanged += new SimpleEventObjectLong(OnEventOValueChanged);
                    }

                    switch01ToolStripMenuItem.Checked = true;
                    this.pUCOutput = pUCSwitch2;
                    if (pUCSwitch2 != null && this.m_pUCSDIOChannelBits != null)
                    {
                        bool fInputValue =  this.m_pUCSDIOChannelBits.FBitIValue(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                        this.SetBitIValue(fInputValue);

                        if (lOldCtrlType == 0 || lOldCtrlType == 1) // old type was LED or PUSH button           
                        {
                            this.SetBitOValue(0, true);   // O
                        }
                        else
                        {
                            bool fO1 = this.m_pUCSDIOChannelBits.FBitOValue1(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                            bool fO2 = this.m_pUCSDIOChannelBits.FBitOValue2(this.m_pUCSDIOChannelBits.LObjectOrder(this));

                            int llO = (fO2 ? 1 : 0) * 2 + (fO1 ? 1 : 0) * 1;    // oldvalue

                            int lSwitchOutputOld = this.LSwitchOutput(lOldCtrlType);
                            int lSwitchOutputCurrent = this.LSwitchOutput(m_lCtrlType);
                            if (lSwitchOutputOld != -1 && lSwitchOutputCurrent != -1)
                            {
                                // Forward the value from the old switch type to the new one.

                                int lbbO = Utils.LReplaceValueOnOutputChange(lSwitchOutputOld, lSwitchOutputCurrent, llO);
                                if (lbbO != -1)
                                {
                                    this.SetBitOValue(lbbO, true);
                                }
                            }
                        }
                    }
                    break;
                // Same steps as the three-state case, with default output 2 after an LED or push
                // button.
                case (int)FDIOCTRLTPECONSTS.ctrl0Z:
                    CreateSmallLed();
                    pUCSwitch3 = new UCSDIOSwitch(this, (int)FDIOCTRLTPECONSTS.ctrl0Z);
                    if (pUCSwitch3 != null)
                    {
                        this.panelMain.Controls.Add(pUCSwitch3);
                        Point pt = new Point((this.panelMain.Width - pUCSwitch3.Width) / 2, (this.panelMain.Height - pUCSwitch3.Height) / 2);
                        pUCSwitch3.Location = pt;
                        pUCSwitch3.EventOValueChanged += new SimpleEventObjectLong(OnEventOValueChanged);
                    }

                    switch0ZToolStripMenuItem.Checked = true;
                    this.pUCOutput = pUCSwitch3;
                    if (pUCSwitch3 != null && this.m_pUCSDIOChannelBits != null)
                    {
                        bool fInputValue =  this.m_pUCSDIOChannelBits.FBitIValue(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                        this.SetBitIValue(fInputValue);

                        if (lOldCtrlType == 0 || lOldCtrlType == 1) // old type was LED or PUSH button           
                        {
                            this.SetBitOValue(2, true);   // Z
                        }
                        else
                        {
                            bool fO1 = this.m_pUCSDIOChannelBits.FBitOValue1(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                            bool fO2 = this.m_pUCSDIOChannelBits.FBitOValue2(this.m_pUCSDIOChannelBits.LObjectOrder(this));

                            int llO = (fO2 ? 1 : 0) * 2 + (fO1 ? 1 : 0) * 1;    

                            int lSwitchOutputOld = this.LSwitchOutput(lOldCtrlType);
                            int lSwitchOutputCurrent = this.LSwitchOutput(m_lCtrlType);
                            if (lSwitchOutputOld != -1 && lSwitchOutputCurrent != -1)
                            {
                                // Forward the value from the old switch type to the new one.
                                int lbbO = Utils.LReplaceValueOnOutputChange(lSwitchOutputOld, lSwitchOutputCurrent, llO);
                                if (lbbO != -1)
                                {
                                    this.SetBitOValue(lbbO, true);
                                }
                            }
                        }
                    }
                    break;
                // Same steps as the three-state case, with default output 2 after an LED or push
                // button.
                case (int)FDIOCTRLTPECONSTS.ctrlZ1:
                    CreateSmallLed();
                    pUCSwitch4 = new UCSDIOSwitch(this, (int)FDIOCTRLTPECONSTS.ctrlZ1);
                    if (pUCSwitch4 != null)
                    {
                        this.panelMain.Controls.Add(pUCSwitch4);
                        Point pt = new Point((this.panelMain.Width - pUCSwitch4.Width) / 2, (this.panelMain.Height - pUCSwitch4.Height) / 2);
                        pUCSwitch4.Location = pt;
                        pUCSwitch4.EventOValueChanged += new SimpleEventObjectLong(OnEventOValueChanged);
                    }
                    switchZ1ToolStripMenuItem.Checked = true;
                    this.pUCOutput = pUCSwitch4;
                    if (pUCSwitch4 != null && this.m_pUCSDIOChannelBits != null)
                    {
                        bool fInputValue =  this.m_pUCSDIOChannelBits.FBitIValue(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                        this.SetBitIValue(fInputValue);
                        if (lOldCtrlType == 0 || lOldCtrlType == 1) // old type was LED or PUSH button           
                        {
                            this.SetBitOValue(2, true);   // Z
                        }
                        else
                        {
                            bool fO1 = this.m_pUCSDIOChannelBits.FBitOValue1(this.m_pUCSDIOChannelBits.LObjectOrder(this));
                            bool fO2 = this.m_pUCSDIOChannelBits.FBitOValue2(this.m_pUCSDIOChannelBits.LObjectOrder(this));

                            int llO = (fO2 ? 1 : 0) * 2 + (fO1 ? 1 : 0) * 1;    // oldvalue

                            int lSwitchOutputOld = this.LSwitchOutput(lOldCtrlType);
                            int lSwitchOutputCurrent = this.LSwitchOutput(m_lCtrlType);
                            if (lSwitchOutputOld != -1 && lSwitchOutputCurrent != -1)
                            {
                                // Forward the value from the old switch type to the new one.

                                int lbbO = Utils.LReplaceValueOnOutputChange(lSwitchOutputOld, lSwitchOutputCurrent, llO);
                                if (lbbO != -1)
                                {
                                    this.SetBitOValue(lbbO, true);
                                }
                            }
                        }
                    }
                    break;
            }
            // Both events fire after every call, even when the type did not change or matched no
            // case; the configuration event carries the requested code.
            this.raise_EventBitsConfigurationChanged(this, lCtrlType);

            this.RaiseEventCurrentBitChanged();
        }

        public int LCtrlType()
        {
            return this.m_lCtrlType;
        }

        /// <summary>
        /// Maps each of the four switch types to the code Utils.LReplaceValueOnOutputChange expects
        /// (three-state 3, push-pull 0, open-drain 1, open-source 2); the LED, the push button and
        /// unknown codes give -1.
        /// </summary>
        public int LSwitchOutput(Int32 lCtrlType)
        {
            int lSwitchOutput = -1;
            switch (lCtrlType)
            {
                case (int)FDIOCTRLTPECONSTS.ctrl0Z1:
                    lSwitchOutput = 0x03;
                    break;
                case (int)FDIOCTRLTPECONSTS.ctrl01:
                    lSwitchOutput = 0x00;
                    break;
                case (int)FDIOCTRLTPECONSTS.ctrl0Z:
                    lSwitchOutput = 0x01;
                    break;
                case (int)FDIOCTRLTPECONSTS.ctrlZ1:
                    lSwitchOutput = 0x02;
                    break;
            }
            return lSwitchOutput;
        }

        /// <summary>
        /// Stores the output value and, when fApplyToControl is true, shows it on the current child
        /// before raising EventOValueChanged with the stored value.
        /// </summary>
        public void SetBitOValue(int lOValue, [MarshalAs(UnmanagedType.U1)] bool fApplyToControl)
        {
            UCSDIOPushButton pUCPushButton = null;
            UCSDIOSwitch pUCSwitch = null;
            this.m_lOValue = lOValue;
            if (fApplyToControl == true)
            {
                switch (m_lCtrlType)
                {
                    // The LED type has no output to show, so only the stored value and the event
                    // change.
                    case (int)FDIOCTRLTPECONSTS.ctrlBitLed:
                        break;
                    case (int)FDIOCTRLTPECONSTS.ctrlPushBut:
                        pUCPushButton = (UCSDIOPushButton)this.pUCOutput;
                        if (pUCPushButton != null)
                        {
                            // The push button takes a bool, so any nonzero value, e.g. 2, shows as
                            // pressed.
                            pUCPushButton.SetOValue(lOValue != 0, true);
                        };
                        break;
                    case (int)FDIOCTRLTPECONSTS.ctrl0Z1:
                    case (int)FDIOCTRLTPECONSTS.ctrl01:
                    case (int)FDIOCTRLTPECONSTS.ctrl0Z:
                    case (int)FDIOCTRLTPECONSTS.ctrlZ1:
                        pUCSwitch = (UCSDIOSwitch)this.pUCOutput;
                        if (pUCSwitch != null)
                        {
                            pUCSwitch.SetOValue(lOValue);
                        }
                        break;
                }
            }
            // Raised on every call, including when fApplyToControl is false or the type is the
            // LED.
            raise_EventOValueChanged(this, m_lOValue);
        }

        /// <summary>
        /// A child reports a user change here; a null sender or a negative value is ignored, and
        /// fApplyToControl is false because the child already shows the value.
        /// </summary>
        private void OnEventOValueChanged(Object o, int lOValue)
        {
            if (o != null)
            {
                if (lOValue >= 0)
                    this.SetBitOValue(lOValue, false);
            }
        }

        /// <summary>
        /// Stores the input value and shows it on the large LED for the LED type, or on the small
        /// LED for every other known type.
        /// </summary>
        public void SetBitIValue([MarshalAs(UnmanagedType.U1)] bool fIValue)
        {
            UCSDIOBitLed pUCBitLed = null;

            this.m_fIValue = fIValue;
            switch (m_lCtrlType)
            {
                case (int)FDIOCTRLTPECONSTS.ctrlBitLed:
                    pUCBitLed = (UCSDIOBitLed)this.pUCOutput;
                    if (pUCBitLed != null)
                    {
                        pUCBitLed.SetIValue(this.m_fIValue);
                    }
                    break;
                case (int)FDIOCTRLTPECONSTS.ctrlPushBut:
                case (int)FDIOCTRLTPECONSTS.ctrl0Z1:
                case (int)FDIOCTRLTPECONSTS.ctrl01:
                case (int)FDIOCTRLTPECONSTS.ctrl0Z:
                case (int)FDIOCTRLTPECONSTS.ctrlZ1:
                    if (pSmallLed != null)
                    {
                        this.pSmallLed.SetIValue(this.m_fIValue);
                    }
                    break;
            }
        }

        /// <summary>
        /// Lays out a 61x90 control as a 22-pixel header row, with panelLed in the right column of
        /// about 34 percent, above a 68-pixel row holding panelMain, and attaches the six-item type
        /// menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelLed = new System.Windows.Forms.Panel();
            this.panelMain = new System.Windows.Forms.Panel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pushButtonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switch01ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switch0Z1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchZ1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switch0ZToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.panelMain, 0, 1);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(61, 90);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65.57377F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 34.42623F));
            this.tableLayoutPanel1.Controls.Add(this.panelLed, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(61, 22);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel1_MouseDown);
            // 
            // panelLed
            // 
            this.panelLed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLed.Location = new System.Drawing.Point(42, 3);
            this.panelLed.Name = "panelLed";
            this.panelLed.Size = new System.Drawing.Size(16, 16);
            this.panelLed.TabIndex = 0;
            this.panelLed.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelLed_MouseDown);
            // 
            // panelMain
            // 
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(3, 25);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(55, 62);
            this.panelMain.TabIndex = 1;
            this.panelMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelMain_MouseDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ledToolStripMenuItem,
            this.pushButtonToolStripMenuItem,
            this.switch01ToolStripMenuItem,
            this.switch0Z1ToolStripMenuItem,
            this.switchZ1ToolStripMenuItem,
            this.switch0ZToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(181, 158);
            // 
            // ledToolStripMenuItem
            // 
            this.ledToolStripMenuItem.CheckOnClick = true;
            this.ledToolStripMenuItem.Name = "ledToolStripMenuItem";
            this.ledToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.ledToolStripMenuItem.Text = "&LED";
            this.ledToolStripMenuItem.Click += new System.EventHandler(this.LedToolStripMenuItem_Click);
            // 
            // pushButtonToolStripMenuItem
            // 
            this.pushButtonToolStripMenuItem.CheckOnClick = true;
            this.pushButtonToolStripMenuItem.Name = "pushButtonToolStripMenuItem";
            this.pushButtonToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.pushButtonToolStripMenuItem.Text = "&Push Button";
            this.pushButtonToolStripMenuItem.Click += new System.EventHandler(this.PushButtonToolStripMenuItem_Click);
            // 
            // switch01ToolStripMenuItem
            // 
            this.switch01ToolStripMenuItem.CheckOnClick = true;
            this.switch01ToolStripMenuItem.Name = "switch01ToolStripMenuItem";
            this.switch01ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.switch01ToolStripMenuItem.Text = "Push/Pull Switch";
            this.switch01ToolStripMenuItem.Click += new System.EventHandler(this.Switch01ToolStripMenuItem_Click);
            // 
            // switch0Z1ToolStripMenuItem
            // 
            this.switch0Z1ToolStripMenuItem.CheckOnClick = true;
            this.switch0Z1ToolStripMenuItem.Name = "switch0Z1ToolStripMenuItem";
            this.switch0Z1ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.switch0Z1ToolStripMenuItem.Text = "Three-State Switch";
            this.switch0Z1ToolStripMenuItem.Click += new System.EventHandler(this.Switch0Z1ToolStripMenuItem_Click);
            // 
            // switchZ1ToolStripMenuItem
            // 
            this.switchZ1ToolStripMenuItem.CheckOnClick = true;
            this.switchZ1ToolStripMenuItem.Name = "switchZ1ToolStripMenuItem";
            this.switchZ1ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.switchZ1ToolStripMenuItem.Text = "Open Source Switch";
            this.switchZ1ToolStripMenuItem.Click += new System.EventHandler(this.SwitchZ1ToolStripMenuItem_Click);
            // 
            // switch0ZToolStripMenuItem
            // 
            this.switch0ZToolStripMenuItem.CheckOnClick = true;
            this.switch0ZToolStripMenuItem.Name = "switch0ZToolStripMenuItem";
            this.switch0ZToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.switch0ZToolStripMenuItem.Text = "Open Drain Switch";
            this.switch0ZToolStripMenuItem.Click += new System.EventHandler(this.Switch0ZToolStripMenuItem_Click);
            // 
            // UCSDIOBitCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.DoubleBuffered = true;
            this.Name = "UCSDIOBitCtrl";
            this.Size = new System.Drawing.Size(61, 90);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UCSDIOBitCtrl_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.UCSDIOBitCtrl_MouseDown);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each menu item sets its type through SetCtrlType, which also fixes the check marks and
        /// raises the events.
        /// </summary>
        private void LedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetCtrlType((int)FDIOCTRLTPECONSTS.ctrlBitLed);
        }

        private void PushButtonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetCtrlType((int)FDIOCTRLTPECONSTS.ctrlPushBut);
        }

        private void Switch0Z1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl0Z1);
        }

        private void Switch01ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl01);
        }

        private void Switch0ZToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl0Z);
        }

        private void SwitchZ1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetCtrlType((int)FDIOCTRLTPECONSTS.ctrlZ1);
        }

        /// <summary>
        /// A press on the control or on any of its panels marks this bit as current for
        /// EventCurrentBitChanged listeners.
        /// </summary>
        private void UCSDIOBitCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            this.RaiseEventCurrentBitChanged();
        }

        private void UCSDIOBitCtrl_MouseClick(object sender, MouseEventArgs e)
        {
            this.RaiseEventCurrentBitChanged();
        }

        private void panelMain_MouseDown(object sender, MouseEventArgs e)
        {
            this.RaiseEventCurrentBitChanged();
        }

        private void panelLed_MouseDown(object sender, MouseEventArgs e)
        {
            this.RaiseEventCurrentBitChanged();
        }

        private void tableLayoutPanel1_MouseDown(object sender, MouseEventArgs e)
        {
            this.RaiseEventCurrentBitChanged();
        }

        /// <summary>
        /// With disposing true, the components container is released first, and the finally block
        /// makes sure the base class is disposed even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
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
    }        //class UCSDIOBitCtrl
}         //namespace Instrumentation
