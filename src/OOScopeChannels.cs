/*
 * Gathers an oscilloscope's real, math and reference channel lists, its time channel, its trigger
 * settings and its acquisition mode into one object. It presents the three channel lists as one
 * flat list: real channels first, then math, then reference. The constructor builds the parts in
 * dependency order. It subscribes a few shared handler delegates, so that value changes across the
 * parts come out as this class's EventConfig, EventPlot, EventColor, EventEnabled and channel
 * add/remove events. Drawing order is kept in each channel's ZetOrder, where 0 is the front.
 * SetDatCfg and DoEventDevice push data and instrument state to every part; SaveSettings and
 * LoadSettings persist them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Instrumentation
{
    public partial class OOScopeChannels : OOBat
    {
        public OOScopeRealChannels RealChannels;
        public OOScopeMathChannels MathChannels;
        public OOScopeRefChannels RefChannels;
        /// <summary>
        /// Not included in Count or reachable through the indexers; it gets the draw objects, the
        /// time base and the log data through its own members.
        /// </summary>
        public OOAnaChannels IntChannels;

        /// <summary>
        /// Raised at the end of SetDatCfg and by DoEventData.
        /// </summary>
        public event SimpleEvent EventData;
        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null delegate to invoke; every raise_ method below
        /// follows this pattern.
        /// </summary>
        protected void raise_EventData()
        {
            SimpleEvent k = null;

            k = EventData;
            if (k != null)
            {
                k();
            }
        }

        /// <summary>
        /// Raised after every BringToFront or SendToBack that changes ZetOrder values.
        /// </summary>
        public event SimpleEvent EventOrder;
        protected void raise_EventOrder()
        {
            SimpleEvent k = null;

            k = EventOrder;
            if (k != null)
            {
                k();
            }
        }

        /// <summary>
        /// Raised first in DoEventEnabledChanged, before disabled channels are moved to the back.
        /// </summary>
        public event SimpleEvent EventEnabled;
        protected void raise_EventEnabled()
        {
            SimpleEvent k = null;

            k = EventEnabled;
            if (k != null)
            {
                k();
            }
        }

        /// <summary>
        /// Carries the channel object, raised only after OnChannelAdd has wired the channel's
        /// events and applied the current styles.
        /// </summary>
        public event SimpleEventObject EventChannelAdd;
        protected void raise_EventChannelAdd(object value0)
        {
            SimpleEventObject k = null;

            k = EventChannelAdd;
            if (k != null)
            {
                k(value0);
            }
        }

        /// <summary>
        /// Carries the channel object after it has been moved to the back of the drawing order.
        /// </summary>
        public event SimpleEventObject EventChannelRemove;
        protected void raise_EventChannelRemove(object value0)
        {
            SimpleEventObject k = null;

            k = EventChannelRemove;
            if (k != null)
            {
                k(value0);
            }
        }

        public event SimpleEvent EventColor;
        protected void raise_EventColor()
        {
            SimpleEvent k = null;

            k = EventColor;
            if (k != null)
            {
                k();
            }
        }

        /// <summary>
        /// Raised by DoEventConfigChanged after the DivMode flags have been refreshed.
        /// </summary>
        public event SimpleEvent EventConfig;
        protected void raise_EventConfig()
        {
            SimpleEvent k = null;

            k = EventConfig;
            if (k != null)
            {
                k();
            }
        }

        /// <summary>
        /// Raised when the time channel's offset or range changes, or when any channel's own
        /// EventConfig fires.
        /// </summary>
        public event SimpleEvent EventPlot;
        protected void raise_EventPlot()
        {
            SimpleEvent k = null;

            k = EventPlot;
            if (k != null)
            {
                k();
            }
        }

        /// <summary>
        /// These three stay null when no form was passed to the constructor, because they are only
        /// created when DrawStyle exists.
        /// </summary>
        public OODraw DrawBack;
        public OODraw DrawAxis;
        public OODraw DrawText;
        /// <summary>
        /// Passed into every channel list, some trigger values and the acquisition mode. It is also
        /// returned by the name indexer even though it is not counted.
        /// </summary>
        public OOScopeChannelTime ChannelTime;

        /// <summary>
        /// Trigger holds the same value objects that are kept in the fields below. This lets
        /// SetDatCfg, SaveSettings and LoadSettings reach each value directly.
        /// </summary>
        public OOScopeTrigger Trigger;
        public OOScopeValueTriggerLevel TriggerLevel;
        public OOScopeValueTriggerChannel TriggerChannel;
        public OOScopeValueTriggerFilter TriggerFilter;
        public OOScopeValueTriggerType TriggerType;
        public OOScopeValueTriggerHoldOff TriggerHoldOff;
        public OOScopeValueTriggerCond TriggerCond;
        public OOScopeValueTriggerHyst TriggerHyst;

        public OOScopeValueTriggerCond2 TriggerCond2;
        public OOScopeValueTriggerLength TriggerLength;
        public OOScopeValueTriggerMode TriggerMode;

        public OOScopeValueAcqMode AcqMode;

        /// <summary>
        /// Set to true by every DoEventConfigChanged call.
        /// </summary>
        public bool CfgChange;
        /// <summary>
        /// Kept so that channels added later can receive the same configuration in OnChannelAdd.
        /// </summary>
        public OOScopeDatCfg pDatCfg;

        public int alpha;

        public OODrawStyle DrawStyle;

        public OOScopeFftConfig FftConfig;

        public Form frmMain;

        public bool MathEditorAuto;

        /// <summary>
        /// Preset 0 is added first and preset 1 second. Index 1 (Division) switches the matching
        /// DivMode flags on in DoEventConfigChanged and OnChannelAdd.
        /// </summary>
        public OOValue oOffsetStyle, oTimePosStyle;

        public string SzNotes;

        public bool DigitalNoise;

        /// <summary>
        /// Each handler is stored in a field once, so that one delegate instance is subscribed to
        /// every source.
        /// </summary>
        private SimpleEvent pEventColor;
        private SimpleEvent pEventConfig;
        private SimpleEvent pEventPlot;
        private SimpleEventString pEventChannelAdd;
        private SimpleEventString pEventChannelRemove;

        /// <summary>
        /// The parts are built in dependency order. Each channel list takes the time channel, and
        /// the math and reference lists take the lists built before them. AcqMode feeds
        /// TriggerMode, and TriggerChannel feeds most of the later trigger values.
        /// </summary>
        public OOScopeChannels(Form frmMain, System.Int32 nCh, OOBatWrk wrk)
        {
            // Becomes true only as the last step of the try block. If any step throws, the finally
            // block disposes the base object before the exception propagates.
            bool fDispose = false;

            try
            {
                this.frmMain = frmMain;
                alpha = 20;
                iRangeStyle = TRangeStyle.PerDivision;
            fMyTheme = false;

            pEventConfig = this.DoEventConfigChanged;
            pEventPlot = this.DoEventPlot;
            pEventColor = this.DoEventColor;
            pEventChannelAdd = this.OnChannelAdd;
            pEventChannelRemove = this.OnChannelRemove;

            oOffsetStyle = new OOValue();
            oOffsetStyle.szTip = "osc.offset.style";
            oOffsetStyle.PresetAdd("Voltage");
            oOffsetStyle.PresetAdd("Division");

            oTimePosStyle = new OOValue();
            oTimePosStyle.szTip = "osc.timepos.style";
            oTimePosStyle.PresetAdd("Time");
            oTimePosStyle.PresetAdd("Division");

            // Without a form, DrawStyle stays null. The null DrawStyle reaches ChannelTime and the
            // lists, and it skips the colour objects below.
            if (frmMain != null)
            {
                DrawStyle = new OODrawStyle("osc");
            }

            FftConfig = new OOScopeFftConfig();

            ChannelTime = new OOScopeChannelTime(DrawStyle);
            RealChannels = new OOScopeRealChannels(ChannelTime, DrawStyle);
            MathChannels = new OOScopeMathChannels(ChannelTime, DrawStyle, RealChannels);
            RefChannels = new OOScopeRefChannels(DrawStyle, ChannelTime, RealChannels, MathChannels);

            IntChannels = new OOAnaChannels("osc", wrk);

            // All three lists share the same add and remove handlers. The handlers look the
            // channel up by name through this class's indexer, so they do not need to know which
            // list raised the event.
            RealChannels.EventAdd += pEventChannelAdd;
            RealChannels.EventRemove += pEventChannelRemove;

            MathChannels.EventAdd += pEventChannelAdd;
            MathChannels.EventRemove += pEventChannelRemove;

            RefChannels.EventAdd += pEventChannelAdd;
            RefChannels.EventRemove += pEventChannelRemove;

            Trigger = new OOScopeTrigger();

            // AcqMode is built from the time channel's time base and position and must exist
            // before TriggerMode, which takes it as its argument.
            AcqMode = new OOScopeValueAcqMode(ChannelTime.TimeBase, ChannelTime.TimePosition);
            Trigger.AcqMode = AcqMode;


            TriggerMode = new OOScopeValueTriggerMode(AcqMode);
            Trigger.Mode = TriggerMode;



            if (DrawStyle != null)
            {
                Color color;
                {
                    color = SystemColors.Window;

                    DrawBack = new OODraw(DrawStyle, color, false);
                    DrawBack.szCfg = "osc.colors.background";
                    DrawBack.EventColor += pEventColor;

                    color = SystemColors.WindowFrame;

                    DrawAxis = new OODraw(DrawStyle, color, false);
                    DrawAxis.szCfg = "osc.colors.axis";
                    DrawAxis.EventColor += pEventColor;

                    // DrawText is not new: it is the time channel's own text drawer, so a colour
                    // change here also reaches the time channel.
                    DrawText = ChannelTime.DrawText; DrawText.szCfg = "osc.colors.text";
                    DrawText.EventColor += pEventColor;
                }
            }

            // Assigned after the block above, so without a DrawStyle the IntChannels gets null
            // draw objects. ConnectEventColor is called only after all four are set.
            IntChannels.DrawStyle = DrawStyle;
            IntChannels.DrawBack = DrawBack;
            IntChannels.DrawFore = DrawText;
            IntChannels.DrawGrid = DrawAxis;

            IntChannels.TimeBase = ChannelTime.Range;
            IntChannels.TimePosition = ChannelTime.Offset;
            IntChannels.ConnectEventColor();


            // Each trigger value is created after the values it takes as arguments, and it is
            // attached to Trigger right away.
            TriggerChannel = new OOScopeValueTriggerChannel(TriggerMode, RealChannels);
            Trigger.Channel = TriggerChannel;

            TriggerType = new OOScopeValueTriggerType(TriggerChannel);
            Trigger.Type = TriggerType;

            TriggerFilter = new OOScopeValueTriggerFilter(TriggerType, TriggerChannel);
            Trigger.Filter = TriggerFilter;

            TriggerLevel = new OOScopeValueTriggerLevel(TriggerChannel);
            Trigger.Level = TriggerLevel;

            TriggerHoldOff = new OOScopeValueTriggerHoldOff(ChannelTime, TriggerType, TriggerChannel);
            Trigger.HoldOff = TriggerHoldOff;

            TriggerCond = new OOScopeValueTriggerCond(TriggerType);
            Trigger.Cond = TriggerCond;

            TriggerHyst = new OOScopeValueTriggerHyst(TriggerType, TriggerChannel, TriggerLevel);
            Trigger.Hyst = TriggerHyst;

            TriggerCond2 = new OOScopeValueTriggerCond2(TriggerType);
            Trigger.Cond2 = TriggerCond2;

            TriggerLength = new OOScopeValueTriggerLength(TriggerType, ChannelTime);
            Trigger.Length = TriggerLength;

            // Called only after every Trigger member has been assigned.
            Trigger.Init();


            // Most value objects report to the config handler. The time offset and range also
            // report to the plot handler below, so a change there raises both EventConfig and
            // EventPlot.
            IntChannels.EventConfig += pEventConfig;
            IntChannels.EventColor += pEventColor;

            oOffsetStyle.Event += pEventConfig;
            oTimePosStyle.Event += pEventConfig;

            ChannelTime.Offset.Event += pEventConfig;
            ChannelTime.Range.Event += pEventConfig;

            AcqMode.Event += pEventConfig;

            TriggerMode.Event += pEventConfig;
            TriggerChannel.Event += pEventConfig;
            TriggerLevel.Event += pEventConfig;
            TriggerType.Event += pEventConfig;
            TriggerHoldOff.Event += pEventConfig;
            TriggerCond.Event += pEventConfig;
            TriggerHyst.Event += pEventConfig;
            TriggerCond2.Event += pEventConfig;
            TriggerLength.Event += pEventConfig;
            TriggerFilter.Event += pEventConfig;

            ChannelTime.Offset.Event += pEventPlot;
            ChannelTime.Range.Event += pEventPlot;

            // Goes through the ColorTheme setter, which returns at once when DrawStyle is null.
            ColorTheme = TColorTheme.System;

            Name = "Channels"; LName = Name;
            Alias = "Channels";

            // Registers the same "Count" name that get_Value answers.
            BAddCmd("Count");

                fDispose = true;
            }
            finally
            {
                if (!fDispose)
                {
                    base.Dispose(true);
                }
            }
        }


        /// <summary>
        /// Only "Count", as matched by SzEq, gives a number; every other name gives NaN.
        /// </summary>
        public override double get_Value(string sz)
        {
            double f = 0;

            if (SzEq(sz, "Count"))
            {
                f = Count;
            }
            else
            {
                f = Double.NaN;
            }

            return f;
        }

        public override int BCount
        {
            get { return this.Count; }
        }

        /// <summary>
        /// Sums the three lists and skips any list that is null. IntChannels and the time channel
        /// are not included, so this is the upper bound for the integer indexer.
        /// </summary>
        public Int32 Count
        {
            get
            {
                Int32 c = 0;

                if (RealChannels != null)
                {
                    c += RealChannels.Count;
                }
                if (MathChannels != null)
                {
                    c += MathChannels.Count;
                }
                if (RefChannels != null)
                {
                    c += RefChannels.Count;
                }

                return c;
            }
        }

        /// <summary>
        /// Pushes one data configuration to every part and then raises EventData. A null
        /// configuration is passed on as null, and IntChannels then gets a null log pointer.
        /// </summary>
        public unsafe void SetDatCfg(OOScopeDatCfg pDatCfg)
        {
            // Without a RealChannels list nothing is stored or forwarded, and pDatCfg keeps its
            // old value.
            if (RealChannels == null) { return; }
            this.pDatCfg = pDatCfg;

            if (pDatCfg != null)
            {
                // The FFT sample count follows the configuration's Size only when a configuration
                // is given; with null it keeps its last value.
                FftConfig.Samples = pDatCfg.Size;
            }

            RealChannels.SetDatCfg(pDatCfg);

            // Each real channel re-runs DoEnabled after the list has the new configuration.
            for (int i = 0; i < RealChannels.Count; i++)
            {
                ((OOScopeChannelReal)RealChannels[i]).DoEnabled();
            }

            MathChannels.SetDatCfg(pDatCfg);

            _DATLOG* pLog;

            if (pDatCfg != null) { pLog = pDatCfg.pLogDat; } else { pLog = null; }

            IntChannels.SetData(pLog);

            ChannelTime.SetDatCfg(pDatCfg);
            AcqMode.SetDatCfg(pDatCfg);

            TriggerMode.SetDatCfg(pDatCfg);
            TriggerLevel.SetDatCfg(pDatCfg);
            TriggerType.SetDatCfg(pDatCfg);
            TriggerHoldOff.SetDatCfg(pDatCfg);
            TriggerCond.SetDatCfg(pDatCfg);
            TriggerHyst.SetDatCfg(pDatCfg);
            TriggerCond2.SetDatCfg(pDatCfg);
            TriggerLength.SetDatCfg(pDatCfg);
            TriggerFilter.SetDatCfg(pDatCfg);

            TriggerChannel.SetDatCfg(pDatCfg);

            raise_EventData();
        }

        public override OOBat get_B(string sz)
        {
            OOBat p = this[sz];
            return p;
        }

        public override OOBat get_B(int i)
        {
            OOBat p = this[i];
            return p;
        }

        /// <summary>
        /// Searches the real, math and reference lists in that order and returns the first match.
        /// After those, it checks the time channel's Name or LName. Returns null when nothing
        /// matches.
        /// </summary>
        public OOScopeChannel this[string sz]
        {
            get
            {
                OOScopeChannel p = null;

                p = null;

                if (RealChannels != null)
                {
                    p = RealChannels[sz];
                }
                if (p != null) { return p; }


                if (MathChannels != null)
                {
                    p = MathChannels[sz];
                }
                if (p != null) { return p; }


                if (RefChannels != null)
                {
                    p = RefChannels[sz];
                }
                if (p != null) { return p; }


                if ((ChannelTime != null) && (ChannelTime.Name == sz) || (ChannelTime.LName == sz))
                {
                    p = ChannelTime;
                }

                return p;
            }
        }

        /// <summary>
        /// Maps a flat index onto the three lists. For example, with 4 real, 2 math and 1 reference
        /// channel: 5 becomes 5-4=1, which is MathChannels[1]. Then 6 becomes 6-4-2=0, which is
        /// RefChannels[0]. A negative index or 7 gives null.
        /// </summary>
        public OOScopeChannel this[int i]
        {
            get
            {
                OOScopeChannel p;

                if (i < 0) { p = null; }
                else if (i < RealChannels.Count) { p = RealChannels[i]; }
                else
                {
                    i -= RealChannels.Count;

                    if (i < MathChannels.Count) { p = MathChannels[i]; }
                    else
                    {
                        i -= MathChannels.Count;

                        if (i < RefChannels.Count) { p = RefChannels[i]; }
                        else { p = null; }
                    }
                }

                return p;
            }
        }

        /// <summary>
        /// The inverse of the integer indexer. It adds the sizes of the lists before the one
        /// holding the channel. Returns -1 when the channel is in none of them.
        /// </summary>
        public int IndexOf(OOScopeChannel o)
        {
            int i, ri, iRef, iMath;
            i = 0; ri = -1;

            if (RealChannels != null)
            {
                ri = RealChannels.IndexOf(o);
                if (ri >= 0) { return i + ri; }

                i += RealChannels.Count;
            }

            if (MathChannels != null)
            {
                iMath = MathChannels.IndexOf(o);
                if (iMath >= 0) { return i + iMath; }

                i += MathChannels.Count;
            }

            if (RefChannels != null)
            {
                iRef = RefChannels.IndexOf(o);
                if (iRef >= 0) { return i + iRef; }

                i += RefChannels.Count;
            }

            return -1;
        }

        /// <summary>
        /// Handles a channel added to any list. It places the channel at the back (Count-1, since
        /// the new channel is already counted) and wires its events. It gives the channel the
        /// current offset style, configuration and range style, announces it, and then moves it to
        /// the front.
        /// </summary>
        private void OnChannelAdd(string sz)
        {
            OOScopeChannel o = null;

            o = this[sz];
            if (o == null) { return; }

            o.ZetOrder = Count - 1;

            // Only real channels report configuration changes to the config handler; every channel
            // type reports to the plot handler below.
            if (o.GetType() == typeof(OOScopeChannelReal))
            {
                o.EventConfig += pEventConfig;
            }
            

            byte bT;

            if (oOffsetStyle.Index == 1)
            {
                bT = 1;
            }
            else
            {
                bT = 0;
            }

            if (bT > 0) { o.Offset.DivMode = true; } else { o.Offset.DivMode = false; }

            o.EventConfig += pEventPlot;
            o.EventEnabled += DoEventEnabledChanged;
            o.EventColor += pEventColor;

            // Hands over the stored configuration, which may still be null if SetDatCfg has not
            // run.
            o.SetDatCfg(pDatCfg);
            o.Range.Style = (TValueStyle)iRangeStyle;

            raise_EventChannelAdd(o);

            // BringToFront also sets Enabled, so a channel that is added disabled ends up enabled.
            BringToFront(o);

        }

        /// <summary>
        /// The channel must still be found by name here. It is moved to the back first, so the
        /// remaining channels close the gap in the ZetOrder values before listeners hear of the
        /// removal.
        /// </summary>
        private void OnChannelRemove(string sz)
        {
            OOScopeChannel o = null;

            o = this[sz];
            if (o == null) { return; }

            SendToBack(o);

            raise_EventChannelRemove(o);
        }

        /// <summary>
        /// Every channel in front of the target moves back by one, and the target gets 0. For
        /// example, orders [0,1,2] with idx 2 become [1,2,0]. Channels behind the target keep their
        /// values. An index out of range or a channel already at 0 does nothing, and no EventOrder
        /// is raised.
        /// </summary>
        public void BringToFront(int idx)
        {
            int i;

            if ((idx < 0) || (idx >= Count)) { return; }

            if (this[idx].ZetOrder == 0) { return; }

            for (i = 0; i < Count; i++)
            {
                if (this[i].ZetOrder < this[idx].ZetOrder)
                {
                    this[i].ZetOrder++;
                }
            }

            this[idx].ZetOrder = 0;

            raise_EventOrder();
        }

        public void BringToFront(string sz)
        {
            OOScopeChannel o = null;

            o = this[sz];
            if (o == null) { return; }

            // Enables a disabled channel before moving it, so the front channel is visible.
            if (!o.Enabled) { o.Enabled = true; }

            int i = IndexOf(o);

            if ((i < 0) || (i >= Count)) { return; }

            BringToFront(i);
        }

        /// <summary>
        /// With a channel that is not in the lists, IndexOf gives -1, which the integer overload
        /// ignores, although the channel may still have been enabled.
        /// </summary>
        public void BringToFront(OOScopeChannel p)
        {
            if (!p.Enabled) { p.Enabled = true; }
            BringToFront(IndexOf(p));
        }

        /// <summary>
        /// Every channel behind the target moves forward by one, and the target gets Count-1. For
        /// example, orders [0,1,2] with idx 0 become [2,0,1].
        /// </summary>
        public void SendToBack(int idx)
        {
            int i;

            if ((idx < 0) || (idx >= Count)) { return; }

            for (i = 0; i < Count; i++)
            {
                if (this[i].ZetOrder > this[idx].ZetOrder)
                {
                    this[i].ZetOrder--;
                }
            }

            this[idx].ZetOrder = Count - 1;

            raise_EventOrder();
        }

        public void SendToBack(OOScopeChannel p)
        {
            SendToBack(IndexOf(p));
        }

        /// <summary>
        /// Only clears Enabled. For channels wired in OnChannelAdd, that fires
        /// DoEventEnabledChanged, which sends disabled channels to the back.
        /// </summary>
        public void Disable(string sz)
        {
            OOScopeChannel o = null;

            o = this[sz];
            if (o == null) { return; }

            o.Enabled = false;
        }

        public OOScopeChannel FrontChannel
        {
            get
            {
                OOScopeChannel o;
                int i;

                i = FrontChannelIndex;

                if (i >= 0) { o = this[i]; }
                else { o = null; }

                return o;
            }
        }

        /// <summary>
        /// Returns the lowest index whose ZetOrder is 0 and that is enabled, or -1 if there is
        /// none, for example when the front channel is disabled.
        /// </summary>
        public int FrontChannelIndex
        {
            get
            {
                int i;

                for (i = 0; i < Count; i++)
                {
                    if (this[i].ZetOrder == 0 && this[i].Enabled) { break; }
                }

                if (i >= Count) { return -1; }

                return i;
            }
        }

        /// <summary>
        /// An empty string means no enabled channel is at the front; FrontChannelText does the same
        /// with LName.
        /// </summary>
        public string FrontChannelName
        {
            get
            {
                OOScopeChannel o;

                o = FrontChannel;

                if (o != null) { return o.Name; }

                return "";
            }
        }

        public string FrontChannelText
        {
            get
            {
                OOScopeChannel o;

                o = FrontChannel;

                if (o != null) { return o.LName; }

                return "";
            }
        }

        /// <summary>
        /// Slot k holds the channel whose ZetOrder is k, so the array runs from front to back.
        /// </summary>
        public OOScopeChannel[] ChannelOrder
        {
            get
            {
                int i, iChannel;

                OOScopeChannel[] rgP = null;

                rgP = new OOScopeChannel[Count];

                for (i = 0; i < Count; i++) { rgP[i] = null; }

                for (iChannel = 0; iChannel < Count; iChannel++)
                {
                    rgP[this[iChannel].ZetOrder] = this[iChannel];
                }

                return rgP;
            }
        }

        /// <summary>
        /// Same layout as ChannelOrder but with flat indices; slots that no channel claims stay -1.
        /// </summary>
        public int[] ChannelOrderIndex
        {
            get
            {
                int i, iChannel;

                int[] rgi = null;

                rgi = new int[Count];

                for (i = 0; i < Count; i++) { rgi[i] = -1; }

                for (iChannel = 0; iChannel < Count; iChannel++)
                {
                    rgi[this[iChannel].ZetOrder] = iChannel;
                }

                return rgi;
            }
        }

        /// <summary>
        /// Recomputes every channel's offset DivMode and the time position's DivMode from the two
        /// style selectors. It then raises EventConfig, so that any config change re-applies the
        /// styles.
        /// </summary>
        public void DoEventConfigChanged()
        {
            CfgChange = true;

            int i;

            for (i = 0; i < Count; i++)
            {
                byte bT;

                if (oOffsetStyle.Index == 1)
                {
                    bT = 1;
                }
                else
                {
                    bT = 0;
                }

                if (bT > 0) { this[i].Offset.DivMode = true; } else { this[i].Offset.DivMode = false; }
            }

            byte bT2;

            if (oTimePosStyle.Index == 1)
            {
                bT2 = 1;
            }
            else
            {
                bT2 = 0;
            }

            if (bT2 > 0) { ChannelTime.TimePosition.DivMode = true; } else { ChannelTime.TimePosition.DivMode = false; }

            raise_EventConfig();
        }

        public void DoEventPlot()
        {
            raise_EventPlot();
        }

        public void DoEventData()
        {
            raise_EventData();
        }

        /// <summary>
        /// Walks the channels in index order and sends each disabled one to the back. As a result,
        /// enabled channels end up in front of all disabled ones.
        /// </summary>
        private void DoEventEnabledChanged()
        {
            raise_EventEnabled();

            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Enabled)
                {
                    SendToBack(i);
                }
            }
        }

        /// <summary>
        /// Raises EventColor once on every path. fMyTheme is true while the ColorTheme setter
        /// assigns colours, and in that case theme detection is skipped. Otherwise the current
        /// colours are compared with each table row. A full match whose index also equals
        /// IntChannels' theme becomes the active theme; anything else becomes Custom.
        /// </summary>
        public void DoEventColor()
        {
            if (DrawStyle == null) return;
            if (fMyTheme != true)
            {
                int j;

                for (j = 0; j < 5; j++)
                {
                    if (DrawBack.Color == rgColorTheme[j, 0] && DrawText.Color == rgColorTheme[j, 1] && DrawAxis.Color == rgColorTheme[j, 2])
                    {
                        int i;
                        bool fChannels = true;

                        // Only the first four channels, and only as many as exist, are compared
                        // with columns 3 onward. With no channels, the background, text and axis
                        // colours alone decide the match.
                        for (i = 0; (i < Count) && (i < 4); i++)
                        {
                            if (this[i].Color != rgColorTheme[j, i + 3]) { fChannels = false; }
                        }

                        if (!fChannels) continue;

                        if ((int)IntChannels.ColorTheme == j)
                        {
                            iColorTheme = (TColorTheme)j;
                            raise_EventColor();
                            return;
                        }
                    }
                }

                iColorTheme = TColorTheme.Custom;
            }
            
            raise_EventColor();
        }

        public TOffsetStyle OffsetStyle
        {
            get { return (TOffsetStyle)oOffsetStyle.Index; }
            set { oOffsetStyle.Index = (int)value; }
        }

        public TTimePosStyle TimePosStyle
        {
            get { return (TTimePosStyle)oTimePosStyle.Index; }
            set { oTimePosStyle.Index = (int)value; }
        }

        /// <summary>
        /// Also applied to each new channel in OnChannelAdd, so channels added later take the
        /// current style.
        /// </summary>
        private TRangeStyle iRangeStyle;
        public TRangeStyle RangeStyle
        {
            get { return iRangeStyle; }
            set
            {
                iRangeStyle = value;
                for (Int32 i = 0; i < Count; i++)
                {
                    this[i].Range.Style = (TValueStyle)iRangeStyle;
                }
            }
        }

        /// <summary>
        /// Stored only on the time channel's Range. The cast relies on TRangeStyle and TValueStyle
        /// sharing numeric values.
        /// </summary>
        public TRangeStyle TimeBaseStyle
        {
            get { return (TRangeStyle)(ChannelTime.Range.Style); }
            set { ChannelTime.Range.Style = (TValueStyle)value; }
        }

        private TColorTheme iColorTheme;
        /// <summary>
        /// While true, colour events caused by the setter do not re-detect the theme or overwrite
        /// iColorTheme.
        /// </summary>
        bool fMyTheme;
        public TColorTheme ColorTheme
        {
            // Does nothing without a DrawStyle. For values 0 to 4, it copies the matching table
            // row into the background, text and axis drawers and into the first four channels. It
            // then refreshes the style and calls DoEventColor, which re-detects the theme. A value
            // outside the table changes only IntChannels and the stored theme before that
            // detection.
            set
            {
                if (DrawStyle == null) return;
                fMyTheme = true;
                IntChannels.ColorTheme = value;
                fMyTheme = false;

                iColorTheme = value;

                int i;

                if ((int)value >= 0 && (int)value < 5)
                {
                    fMyTheme = true;
                    DrawBack.Color = rgColorTheme[(int)value, 0];
                    DrawText.Color = rgColorTheme[(int)value, 1];
                    DrawAxis.Color = rgColorTheme[(int)value, 2];

                    for (i = 0; (i < Count) && (i < 4); i++)
                    {
                        this[i].Color = rgColorTheme[(int)value, i + 3];
                    }
                    fMyTheme = false;
                }

                DrawStyle.DoEventStyle();
                DoEventColor();
            }

            get { return iColorTheme; }
        }

        /// <summary>
        /// One row per theme, indexed by the TColorTheme value. Columns 0 to 2 are background, text
        /// and axis; columns 3 onward are the colours for the first channels in flat order.
        /// </summary>
        static Color[,] rgColorTheme = { 
                                           { SystemColors.Window, SystemColors.WindowText, SystemColors.WindowFrame, Color.DarkOrange, Color.Blue, Color.DeepPink, Color.Green, Color.DarkRed }, 
                                           { Color.White, Color.Black, Color.Gray, Color.DarkOrange, Color.Blue, Color.DeepPink, Color.Green, Color.DarkRed }, 
                                           { Color.Black, Color.White, Color.Crimson, Color.Yellow, Color.Aqua, Color.Magenta, Color.Lime, Color.Red }, 
                                           { Color.Gainsboro, Color.Black, Color.DimGray, Color.Peru, Color.MidnightBlue, Color.Crimson, Color.ForestGreen, Color.Fuchsia }, 
                                           { Color.DarkGreen, Color.Yellow, Color.LimeGreen, Color.Gold, Color.Cyan, Color.HotPink, Color.Lime, Color.Tomato } 
                                       };

        /// <summary>
        /// Writes styles, every part, the channel order, trigger and acquisition values, colours
        /// and FFT choices under keys that start with szKey.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            Int32 i;
            OOScopeChannel[] rgo = null;
            string[] rgz = null;

            cfg.Set(szKey + ".range.style", (int)RangeStyle);
            cfg.Set(szKey + ".offset.style", oOffsetStyle.Index);
            cfg.Set(szKey + ".timepos.style", oTimePosStyle.Index);
            cfg.Set(szKey + ".timebase.style", (int)TimeBaseStyle);

            Utils.frmLoader.AddLog("  channels");

            RealChannels.SaveSettings(cfg, szKey);
            MathChannels.SaveSettings(cfg, szKey);
            RefChannels.SaveSettings(cfg, szKey);

            IntChannels.SaveSettings(cfg, szKey);
            ChannelTime.SaveSettings(cfg, szKey);
            cfg.Set(szKey + ".uselog", UseLog);
            cfg.Set(szKey + ".LogUseScopeClock", LogUseScopeClock);

            // The order is stored as channel names from front to back, taken from ChannelOrder.
            rgo = ChannelOrder;
            rgz = new string[rgo.Length];

            for (i = 0; i < rgz.Length; i++)
            {
                rgz[i] = rgo[i].Name;
            }

            cfg.SetArray(szKey + ".channelorder", rgz);

            Utils.frmLoader.AddLog(", acquisition");

            TriggerChannel.SaveSettings(cfg, szKey);
            TriggerLevel.SaveSettings(cfg, szKey);
            TriggerFilter.SaveSettings(cfg, szKey);
            TriggerType.SaveSettings(cfg, szKey);
            TriggerHoldOff.SaveSettings(cfg, szKey);
            TriggerCond.SaveSettings(cfg, szKey);
            TriggerHyst.SaveSettings(cfg, szKey);
            TriggerCond2.SaveSettings(cfg, szKey);
            TriggerLength.SaveSettings(cfg, szKey);
            TriggerMode.SaveSettings(cfg, szKey);

            AcqMode.SaveSettings(cfg, szKey);

            Utils.frmLoader.AddLog(", design");

            // Colours and the theme are saved only when a form created a DrawStyle.
            if (DrawStyle != null)
            {
                DrawBack.SaveSettings(cfg, szKey + ".background");
                DrawAxis.SaveSettings(cfg, szKey + ".axis");
                DrawText.SaveSettings(cfg, szKey + ".text");

                DrawStyle.SaveSettings(cfg, szKey);
                cfg.Set(szKey + ".color.theme", (int)ColorTheme);
            }

            cfg.Set(szKey + ".fft.window", FftConfig.Window.Index);
            if (FftConfig.Filter != null)
            {
                cfg.Set(szKey + ".fft.filter", FftConfig.Filter.Index);
            }

            cfg.Set(szKey + ".math.editor.auto", MathEditorAuto);

            cfg.Set(szKey + ".digitalnoise", DigitalNoise);
        }

        /// <summary>
        /// Reads design, channel and acquisition values from the sources chosen by
        /// Utils.WhichSettings, which may differ. The default range and time base style depend on
        /// whether a DrawStyle exists.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            AppSettings cfgDsgn = null;
            AppSettings cfgData = null;
            AppSettings cfgChnl = null;

            Int32 i;

            cfgData = Utils.WhichSettings(cfg, "osc.load.acqutisition", true);
            cfgDsgn = Utils.WhichSettings(cfg, "osc.load.design", true);
            cfgChnl = Utils.WhichSettings(cfg, "osc.load.channels", true);
            string[] rgz = null;
            rgz = null;

            Utils.frmLoader.AddLog("  design");

            if (DrawStyle != null)
            {
                RangeStyle = (TRangeStyle)cfgDsgn.Get(szKey + ".range.style", (int)TRangeStyle.PerDivision);
            }
            else
            {
                RangeStyle = (TRangeStyle)cfgDsgn.Get(szKey + ".range.style", (int)TRangeStyle.Full);
            }

            oOffsetStyle.Index = cfgDsgn.Get(szKey + ".offset.style", 0);
            oTimePosStyle.Index = cfgDsgn.Get(szKey + ".timepos.style", 0);

            if (DrawStyle != null)
            {
                TimeBaseStyle = (TRangeStyle)cfgDsgn.Get(szKey + ".timebase.style", (int)TRangeStyle.PerDivision);
            }
            else
            {
                TimeBaseStyle = (TRangeStyle)cfgDsgn.Get(szKey + ".timebase.style", (int)TRangeStyle.Full);
            }
            if (DrawStyle != null)
            {
                // The theme is applied first and the individual drawer colours are loaded after
                // it, so stored colours take priority. DoEventColor at the end re-detects which
                // theme, if any, they match.
                ColorTheme = (TColorTheme)cfgDsgn.Get(szKey + ".color.theme", 0);

                DrawBack.LoadSettings(cfgDsgn, szKey + ".background");
                DrawAxis.LoadSettings(cfgDsgn, szKey + ".axis");
                DrawText.LoadSettings(cfgDsgn, szKey + ".text");

                DrawStyle.LoadSettings(cfgDsgn, szKey);
            }

            FftConfig.Window.Index = cfgDsgn.Get(szKey + ".fft.window", 3);
            if (FftConfig.Filter != null)
            {
                FftConfig.Filter.Index = cfgDsgn.Get(szKey + ".fft.filter", -1);
            }

            MathEditorAuto = cfgDsgn.Get(szKey + ".math.editor.auto", false);

            Utils.frmLoader.AddLog(", channels");

            RealChannels.LoadSettings(cfgChnl, szKey, cfgData, cfgDsgn);
            MathChannels.LoadSettings(cfgChnl, szKey, cfgData, cfgDsgn);
            RefChannels.LoadSettings(cfgChnl, szKey, cfgData, cfgDsgn);

            IntChannels.LoadSettings(cfgChnl, szKey, cfgDsgn);
            UseLog = cfgData.Get(szKey + ".uselog", false);
            LogUseScopeClock = cfgData.Get(szKey + ".LogUseScopeClock", true);

            ChannelTime.LoadSettings(cfgChnl, szKey, cfgData, cfgDsgn);

            // Names are applied from the back of the saved list to its front, so the first name
            // ends up in front. For example, saved [CH2, CH1, M1] brings M1, then CH1, then CH2
            // forward, giving CH2 order 0. Names that are not found and disabled channels are
            // skipped.
            rgz = cfgDsgn.GetArray(szKey + ".channelorder");
            if (rgz != null)
            {
                for (i = rgz.Length - 1; i >= 0; i--)
                {
                    if ((this[rgz[i]] != null) && (this[rgz[i]].Enabled))
                        BringToFront(rgz[i]);
                }
            }

            Utils.frmLoader.AddLog(", acquisition");

            TriggerChannel.LoadSettings(cfgData, szKey);
            TriggerLevel.LoadSettings(cfgData, szKey);
            TriggerType.LoadSettings(cfgData, szKey);
            TriggerFilter.LoadSettings(cfgData, szKey);
            TriggerHoldOff.LoadSettings(cfgData, szKey);
            TriggerCond.LoadSettings(cfgData, szKey);
            TriggerHyst.LoadSettings(cfgData, szKey);
            TriggerCond2.LoadSettings(cfgData, szKey);
            TriggerLength.LoadSettings(cfgData, szKey);
            TriggerMode.LoadSettings(cfgData, szKey);

            AcqMode.LoadSettings(cfgData, szKey);

            DigitalNoise = cfgData.Get(szKey + ".digitalnoise", true);

            DoEventColor();
        }

        /// <summary>
        /// Adapts to the connected instrument. It resizes the real channel list to the device's
        /// analog input count, refreshes each channel's attenuation, and rebuilds the trigger type
        /// and mode choices from the device's trigger flags.
        /// </summary>
        public unsafe void DoEventDevice()
        {
            Int32 i;
            string sz = "", szn = "";

            // Removes the last channel or adds one until the count matches; each change fires the
            // list's add or remove event.
            while (OOControl.instinfo->nAin < this.RealChannels.Count) { this.RealChannels[this.RealChannels.Count - 1].Remove(); }
            while (OOControl.instinfo->nAin > this.RealChannels.Count) { this.RealChannels.Add(); }

            for (i = 0; i < this.RealChannels.Count; i++) { ((OOScopeChannelReal)this.RealChannels[i]).OnEventAttenuation(); }

            // The current selection text is saved so that it can be restored after the presets are
            // rebuilt.
            sz = this.TriggerType.Text;

            // Events are blocked while the presets are cleared and rebuilt. DoEventPreset and
            // DoEventMinMax run once afterwards.
            TriggerType.BlockEvents = true;

            TriggerType.PresetClear();
            if (OOControl.instinfo->fTrigEdge != 0) { TriggerType.PresetAdd(OOScopeValueTriggerType.szSimple); TriggerType.PresetAdd(OOScopeValueTriggerType.szEdge); }
            if (OOControl.instinfo->fTrigPulse != 0) { TriggerType.PresetAdd(OOScopeValueTriggerType.szPulse); }
            if (OOControl.instinfo->fTrigTrans != 0) { TriggerType.PresetAdd(OOScopeValueTriggerType.szTrans); }

            TriggerType.BlockEvents = false;

            TriggerType.DoEventPreset();
            TriggerType.DoEventMinMax();
            TriggerType.Text = sz;
            TriggerType.DoEnabled();

            szn = this.TriggerMode.Text;

            TriggerMode.BlockEvents = true;
            TriggerMode.PresetClear();
            // Normal and Auto are offered only with edge triggering; None is always offered.
            if (OOControl.instinfo->fTrigEdge != 0) { TriggerMode.PresetAdd(OOScopeValueTriggerMode.szNormal); TriggerMode.PresetAdd(OOScopeValueTriggerMode.szAuto); }
            TriggerMode.PresetAdd(OOScopeValueTriggerMode.szNone); 
            TriggerMode.BlockEvents = false;

            TriggerMode.DoEventPreset();
            TriggerMode.DoEventMinMax();
            TriggerMode.Text = szn;

            TriggerMode.DoEnabled();

            this.TriggerChannel.OnEventDevice();
        }

        private bool iUseLog;
        private bool iLogUseScopeClock;

        /// <summary>
        /// The getter forces the value to false when a connected device reports no log support. If
        /// the value was true, that goes through the setter and raises a config change.
        /// </summary>
        public unsafe bool UseLog
        {
            get
            {
                if (OOControl.IsConnected && OOControl.instinfo->fLog == 0) { UseLog = false; }
                return iUseLog;
            }
            set
            {
                // Assigning the current value again does nothing; only a real change calls
                // DoEventConfigChanged.
                if (iUseLog == value) return;

                iUseLog = value;
                DoEventConfigChanged();
            }
        }

        public bool LogUseScopeClock
        {
            get { return iLogUseScopeClock; }
            set
            {
                if (iLogUseScopeClock == value) return;

                iLogUseScopeClock = value;
                DoEventConfigChanged();
            }
        }

        /// <summary>
        /// When disposing, the channels are released first, and base disposal runs even if
        /// ReleaseChannels throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    ReleaseChannels();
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
