/*
 * Coordinates four waveform-generator channels (OOAwgControl) as one scripting node named "AWG".
 * It gives them one shared set of drawing pens and a table of five color themes, and keeps the
 * State and Sync values. The constructor builds the pens (only when an owner form is given), the
 * channels and the command list, and subscribes to channel events and to the static OOControl
 * device and master events. A change of selection or Sync mode goes through OnEventMode: it picks
 * a master channel, pushes master and auto settings to every channel through SlaveAuto, copies the
 * master's configuration with OnEventConfigZero, then restarts or stops the channels. The
 * fmychange flag keeps OnEventConfigZero from re-entering while that configuration is being
 * propagated.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public partial class OOAwgControls : OOBat
    {
        /// <summary>
        /// Invocation lists for the three public events; the synchronized add/remove accessors lock
        /// on this instance while combining or removing delegates.
        /// </summary>
        private SimpleEvent evStatus;
        private SimpleEvent evColor;
        private SimpleEvent evChannel;
        /// <summary>
        /// Holds exactly four channels, created in the constructor; ReleaseResources sets entries
        /// to null, which is why most loops test each entry before use.
        /// </summary>
        public OOAwgControl[] AwgControl;
        /// <summary>
        /// DrawStyle and the seven pens exist only when an owner form was passed; otherwise they
        /// stay null, and the color, theme and settings code checks DrawStyle before touching any
        /// pen.
        /// </summary>
        public OODrawStyle DrawStyle;
        public OODraw DrawBack;
        public OODraw DrawAxis;
        public OODraw DrawText;
        public OODraw DrawCarrier;
        public OODraw DrawAM;
        public OODraw DrawFM;
        public OODraw DrawOutput;
        public OOLogic EnableOutput;
        /// <summary>
        /// Read by LoadSettings (defaults 100 for TmsSts and 500 for TmsCfg) and written back by
        /// SaveSettings.
        /// </summary>
        public int TmsSts;
        public int TmsCfg;
        public Form frmOwner;
        /// <summary>
        /// Sync presets by index: 0 Independent, 1 Synchronized, 2 Auto sync. State presets: 0
        /// Stopped, 1 Running, set by OnEventStatus.
        /// </summary>
        public OOValue Sync;
        public OOValue State;
        public OOBatWrk wrk;
        /// <summary>
        /// Index into AwgControl of the master channel, or -1 for none; chosen by OnEventMode,
        /// saved under ".master" and revalidated after loading.
        /// </summary>
        private int Master;
        /// <summary>
        /// True only while the ColorTheme setter writes the seven pen colors, so the per-pen color
        /// events it triggers do not recompute the theme before all seven are set.
        /// </summary>
        private bool fMyTheme;
        /// <summary>
        /// A row index 0–4 of rgColorTheme, or Custom when the current pen colors match no row.
        /// </summary>
        private TAwgColorTheme iColorTheme;
        /// <summary>
        /// Five themes by seven colors; the ColorTheme setter reads the columns in the order
        /// background, text, axis, carrier, AM, FM, output.
        /// </summary>
        private static Color[,] rgColorTheme;
        /// <summary>
        /// Handlers are kept in fields so ReleaseResources can remove the same delegate instances;
        /// while subscribed, the static OOControl events keep this object reachable.
        /// </summary>
        private SimpleEvent pEventDevice;
        private SimpleEventObject pEventMaster;
        private SimpleEvent pEventColor;
        /// <summary>
        /// Set while configuration is being pushed to channels; OnEventConfigZero returns at once
        /// when it is set, so channel events raised by WrrSet or SlaveAuto do not recurse into it.
        /// </summary>
        private bool fmychange;

        /// <summary>
        /// Raised by OnEventStatus after State has been updated to match Running.
        /// </summary>
        public event SimpleEvent EventStatus
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.evStatus = (SimpleEvent)Delegate.Combine(this.evStatus, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.evStatus = (SimpleEvent)Delegate.Remove(this.evStatus, value);
            }
        }

        [SpecialName]
        protected void raise_EventStatus()
        {
            this.evStatus?.Invoke();
        }

        /// <summary>
        /// Raised by OnEventColor after iColorTheme has been recomputed from the pen colors.
        /// </summary>
        public event SimpleEvent EventColor
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.evColor = (SimpleEvent)Delegate.Combine(this.evColor, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.evColor = (SimpleEvent)Delegate.Remove(this.evColor, value);
            }
        }

        [SpecialName]
        protected void raise_EventColor()
        {
            this.evColor?.Invoke();
        }

        /// <summary>
        /// Raised by EventSelected after the Sync mode has been re-applied for the new selection.
        /// </summary>
        public event SimpleEvent EventChannel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.evChannel = (SimpleEvent)Delegate.Combine(this.evChannel, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.evChannel = (SimpleEvent)Delegate.Remove(this.evChannel, value);
            }
        }

        [SpecialName]
        protected void raise_EventChannel()
        {
            this.evChannel?.Invoke();
        }

        public OOAwgControls(Form frmOwner, OOBatWrk wrk)
        {
            // flag becomes true only after the last step; if any step throws, the finally block
            // disposes the base before the exception propagates.
            bool flag = false;
            try
            {
                this.wrk = wrk;
                this.frmOwner = frmOwner;
                this.fMyTheme = false;
                // Without an owner form, no pens or style are made, the channels receive a null
                // DrawStyle, and pEventColor stays null.
                if (frmOwner != null)
                {
                    this.DrawStyle = new OODrawStyle("awg");
                    Color window = SystemColors.Window;
                    this.DrawBack = new OODraw(this.DrawStyle, window, true);
                    Color windowFrame = SystemColors.WindowFrame;
                    this.DrawAxis = new OODraw(this.DrawStyle, windowFrame, true);
                    Color windowText = SystemColors.WindowText;
                    this.DrawText = new OODraw(this.DrawStyle, windowText, true);
                    Color red = Color.Red;
                    this.DrawCarrier = new OODraw(this.DrawStyle, red, true);
                    Color green = Color.Green;
                    this.DrawAM = new OODraw(this.DrawStyle, green, true);
                    Color blue = Color.Blue;
                    this.DrawFM = new OODraw(this.DrawStyle, blue, true);
                    Color orange = Color.Orange;
                    this.DrawOutput = new OODraw(this.DrawStyle, orange, true);
                    this.pEventColor = new SimpleEvent(this.OnEventColor);
                }
                this.State = new OOValue();
                this.State.ReadOnly = true;
                this.State.Name = "State";
                this.State.LName = this.State.Name;
                this.State.PresetAdd("Stopped");
                this.State.PresetAdd("Running");
                // Stored under "awg.mode" with "Independent" as the default; Sync starts disabled
                // and is enabled by EventSelected only when two or more channels are selected.
                this.Sync = new OOValue(TValueStyle.Preset, "", "awg.mode", "Independent");
                this.Sync.Name = "Synchronization";
                this.Sync.LName = this.Sync.Name;
                this.Sync.Alias = "Sync";
                this.Sync.PresetAdd("Independent");
                this.Sync.PresetAdd("Synchronized");
                this.Sync.PresetAdd("Auto sync.");
                this.Sync.Enabled = false;
                // Any mode change goes through OnEventMode, which picks the master and restarts or
                // stops the channels.
                this.Sync.Event += new SimpleEvent(OnEventMode);
                this.AwgControl = new OOAwgControl[4];
                for (int i = 0; i < this.AwgControl.Length; i++)
                {
                    // All channels receive the same pen objects, so changing one pen's color
                    // changes it on every channel.
                    this.AwgControl[i] = new OOAwgControl(frmOwner, i, this.DrawStyle, wrk);
                    this.AwgControl[i].DrawBack = this.DrawBack;
                    this.AwgControl[i].DrawAxis = this.DrawAxis;
                    this.AwgControl[i].DrawText = this.DrawText;
                    this.AwgControl[i].DrawCarrier = this.DrawCarrier;
                    this.AwgControl[i].DrawAM = this.DrawAM;
                    this.AwgControl[i].DrawFM = this.DrawFM;
                    this.AwgControl[i].DrawOutput = this.DrawOutput;
                    // EventSelected re-applies the Sync mode when a channel's selection changes.
                    // The status and config events keep State and the master's settings current
                    // across the group.
                    this.AwgControl[i].EventSelected += new SimpleEvent(EventSelected);
                    this.AwgControl[i].EventStatus += new SimpleEvent(OnEventStatus);
                    this.AwgControl[i].EventConfigNull += new SimpleEvent(OnEventConfigNull);
                    this.AwgControl[i].EventConfigZero += new SimpleEvent(OnEventConfigZero);
                }
                // Group-wide output switch; OnEventEnableOutput copies its Checked state into each
                // channel's own EnableOutput.
                this.EnableOutput = new OOLogic("awg.enableoutput", false);
                this.BAdd(this.EnableOutput);
                this.EnableOutput.Name = "Enable";
                this.EnableOutput.TextOn = "Enabled All";
                this.EnableOutput.TextOff = "Disabled All";
                this.pEventDevice = new SimpleEvent(this.OnEventDevice);
                // Device changes rebuild the child list in OnEventDevice; master changes are
                // checked in OnEventMaster.
                OOControl.EventDevice += this.pEventDevice;
                this.pEventMaster = new SimpleEventObject(this.OnEventMaster);
                OOControl.EventMaster += this.pEventMaster;
                this.EnableOutput.Event += new SimpleEvent(this.OnEventEnableOutput);
                this.Name = "AWG";
                this.LName = "WaveGen";
                this.BAdd(this.Sync);
                // These command names are answered by get_Text, and "Count" also by get_Value.
                this.BAddCmd("Run");
                this.BAddCmd("Stop");
                this.BAddCmd("Wait");
                this.BAddCmd("State");
                this.BAddCmd("Count");
                // Every pen that exists reports its color changes to OnEventColor, which
                // recognises the theme; all are skipped on a headless instance.
                if (this.DrawBack != null)
                {
                    this.DrawBack.EventColor += this.pEventColor;
                }
                if (this.DrawAxis != null)
                {
                    this.DrawAxis.EventColor += this.pEventColor;
                }
                if (this.DrawText != null)
                {
                    this.DrawText.EventColor += this.pEventColor;
                }
                if (this.DrawCarrier != null)
                {
                    this.DrawCarrier.EventColor += this.pEventColor;
                }
                if (this.DrawFM != null)
                {
                    this.DrawFM.EventColor += this.pEventColor;
                }
                if (this.DrawAM != null)
                {
                    this.DrawAM.EventColor += this.pEventColor;
                }
                if (this.DrawOutput != null)
                {
                    this.DrawOutput.EventColor += this.pEventColor;
                }
                // Fills the child list at once when a device is already connected.
                this.OnEventDevice();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public void OnEventEnableOutput()
        {
            // Skips channels already released, so this is harmless after ReleaseResources has run.
            for (int i = 0; (this.AwgControl != null) && (i < this.AwgControl.Length); i++)
            {
                if (this.AwgControl[i] != null)
                {
                    this.AwgControl[i].EnableOutput.Checked = this.EnableOutput.Checked;
                }
            }
        }

        public void DoEventEnabled()
        {
            for (int i = 0; (this.AwgControl != null) && (i < this.AwgControl.Length); i++)
            {
                if (this.AwgControl[i] != null)
                {
                    this.AwgControl[i].DoEventEnabled();
                }
            }
        }

        /// <summary>
        /// Compares the seven pen colors against each theme row in turn; the first row that matches
        /// in all seven sets iColorTheme, otherwise it becomes Custom. For example, White, Black,
        /// Gray, DarkRed, Green, Blue and DarkOrange for background, text, axis, carrier, AM, FM
        /// and output match row 1. Color equality in System.Drawing also compares how a color is
        /// named, so an ARGB-equal but unnamed color does not match.
        /// </summary>
        public void OnEventColor()
        {
            if (this.DrawStyle != null)
            {
                // While the ColorTheme setter is writing pens, the per-pen events are ignored; the
                // setter calls this method itself afterwards.
                if (!this.fMyTheme)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (((((this.DrawBack.Color == rgColorTheme[i, 0]) && (this.DrawText.Color == rgColorTheme[i, 1])) && ((this.DrawAxis.Color == rgColorTheme[i, 2]) && (this.DrawCarrier.Color == rgColorTheme[i, 3]))) && (((this.DrawAM.Color == rgColorTheme[i, 4]) && (this.DrawFM.Color == rgColorTheme[i, 5])) && (this.DrawOutput.Color == rgColorTheme[i, 6]))))
                        {
                            this.iColorTheme = (TAwgColorTheme)i;
                            this.raise_EventColor();
                            return;
                        }
                    }
                    this.iColorTheme = TAwgColorTheme.Custom;
                    this.raise_EventColor();
                }
            }
        }

        /// <summary>
        /// The getter returns the last value recognised or set. The setter stores the value, writes
        /// the row's seven colors for 0–4, then calls OnEventColor to recognise the theme again and
        /// DoEventStyle to redraw. Setting Custom leaves the colors alone, and OnEventColor turns
        /// it back into a row index if the current colors happen to match one.
        /// </summary>
        public TAwgColorTheme ColorTheme
        {
            get
            {
                return this.iColorTheme;
            }
            set
            {
                // On an instance without pens the assignment is ignored entirely, so iColorTheme
                // keeps its old value.
                if (this.DrawStyle != null)
                {
                    this.iColorTheme = value;
                    int num = (int)value;
                    if ((num >= 0) && (num < 5))
                    {
                        this.fMyTheme = true;
                        this.DrawBack.Color = rgColorTheme[num, 0];
                        this.DrawText.Color = rgColorTheme[num, 1];
                        this.DrawAxis.Color = rgColorTheme[num, 2];
                        this.DrawCarrier.Color = rgColorTheme[num, 3];
                        this.DrawAM.Color = rgColorTheme[num, 4];
                        this.DrawFM.Color = rgColorTheme[num, 5];
                        this.DrawOutput.Color = rgColorTheme[num, 6];
                        this.fMyTheme = false;
                    }
                    this.OnEventColor();
                    this.DrawStyle.DoEventStyle();
                }
            }
        }

        public void EventSelected()
        {
            byte num;
            // Sync is meaningful only for two or more selected channels; with a single selected
            // channel it is disabled, and OnEventMode then clears Master.
            if (this.Selected > 1)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            this.Sync.Enabled = num != 0;
            this.OnEventMode();
            this.raise_EventChannel();
        }

        /// <summary>
        /// Counts the non-null channels whose Selected is true; for example, channels 0 and 2
        /// selected gives 2.
        /// </summary>
        public int Selected
        {
            get
            {
                int num;
                int ret = 0;
                for (num = 0; num < this.AwgControl.Length; num++)
                {
                    if ((this.AwgControl[num] != null) && this.AwgControl[num].Selected)
                    {
                        ret++;
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Applies the master's settings to every selected channel, but only in Synchronized or
        /// Auto sync mode with a valid master. It passes WrrSet the master's trigger source plus
        /// three values read from the master's pcfgawg block.
        /// </summary>
        public unsafe void OnEventConfigZero()
        {
            int idx;
            int num2;
            double num6;
            string str;
            // A headless instance (no owner form) never propagates; fmychange stays set until the
            // end so that events raised by WrrSet do not re-enter.
            if (!this.fmychange && (this.frmOwner != null))
            {
                this.fmychange = true;
                if ((((this.Master >= 0) && (this.Master < this.AwgControl.Length)) && ((this.AwgControl[this.Master] != null) && this.Sync.Enabled)) && (this.Sync.Index > 0))
                {
                    double num4;
                    // Reads two doubles and an int straight out of the master's pcfgawg memory at
                    // fixed byte offsets 9, 0x19 and 0x21; these offsets must match that block's
                    // layout.
                    double num5 = *((double*)((byte*)this.AwgControl[this.Master].pcfgawg + 9));
                    double num7 = *((double*)((byte*)this.AwgControl[this.Master].pcfgawg + 0x19));
                    int num8 = *((int*)((byte*)this.AwgControl[this.Master].pcfgawg + 0x21));
                    str = this.AwgControl[this.Master].wrrs[this.AwgControl[this.Master].Mode.Index].TrigSource.Text;
                    num4 = 0.0;
                    num2 = 0;
                    // First pass: num4 becomes the largest 1 / MinFreq(false) over the selected
                    // channels, starting from 0. For example, MinFreq values of 1000 and 250 give
                    // max(0.001, 0.004) = 0.004.
                    while (num2 < this.AwgControl.Length)
                    {
                        if (this.AwgControl[num2].Selected)
                        {
                            num4 = Math.Max(num4, 1.0 / this.AwgControl[num2].MinFreq(false));
                        }
                        num2++;
                    }
                    for (idx = 0; idx < this.AwgControl.Length; idx++)
                    {
                        if ((this.AwgControl[idx] != null) && this.AwgControl[idx].Selected)
                        {
                            // Auto sync (index 2) sends every channel the common num4, so all use
                            // the value needed by the slowest one; Synchronized sends the master's
                            // own value.
                            if (this.Sync.Index == 2)
                            {
                                num6 = num4;
                            }
                            else
                            {
                                num6 = num7;
                            }
                            this.AwgControl[idx].WrrSet(str, num5, num6, num8);
                            // Non-master channels in preview mode 0 take the master's display
                            // window, so their previews line up with the master's.
                            if ((this.AwgControl[idx].PreviewMode.Index == 0) && (idx != this.Master))
                            {
                                this.AwgControl[idx].DisplayStart.Value = this.AwgControl[this.Master].DisplayStart.Value;
                                this.AwgControl[idx].DisplayRange.Value = this.AwgControl[this.Master].DisplayRange.Value;
                            }
                        }
                    }
                }
                this.fmychange = false;
            }
        }

        /// <summary>
        /// Runs the selected channels in one of three ways. If Sync is disabled, each one runs from
        /// the highest index down. In Independent mode, each runs with byte 8 of its pcfgawg block
        /// temporarily forced to 1. In Synchronized or Auto sync mode, the master runs last.
        /// </summary>
        public unsafe void Start()
        {
            int num;
            int master;
            if (!this.Sync.Enabled)
            {
                for (master = this.AwgControl.Length - 1; master >= 0; master--)
                {
                    if ((this.AwgControl[master] != null) && this.AwgControl[master].Selected)
                    {
                        this.AwgControl[master].Run();
                    }
                }
            }
            else if (this.Sync.Index == 0)
            {
                num = 0;
                for (master = this.AwgControl.Length - 1; master >= 0; master--)
                {
                    if ((this.AwgControl[master] != null) && this.AwgControl[master].Selected)
                    {
                        // Byte 8 is saved, set to 1 if it was 0 just for the Run call, then
                        // restored; num counts how many channels were forced. A selected channel
                        // whose pcfgawg is null is not run on this path.
                        byte num3 = 0;
                        if (this.AwgControl[master].pcfgawg != null)
                        {
                            num3 = *((byte*)this.AwgControl[master].pcfgawg + 8);
                            if (*((byte*)this.AwgControl[master].pcfgawg + 8) == 0)
                            {
                                *((sbyte*)((byte*)this.AwgControl[master].pcfgawg + 8)) = 1;
                                num++;
                            }
                            this.AwgControl[master].Run();
                            *((byte*)this.AwgControl[master].pcfgawg + 8) = num3;
                        }
                    }
                }
                // If any channel was forced, one device-wide flag is set and DeviceConfig is
                // called once after all channels have run. For example, channels 3 and 1 both
                // forced gives num = 2 and a single DeviceConfig call.
                if (num != 0)
                {
                    *((sbyte*)((byte*)OOControl.cfginst + 12)) = 1;
                    OOControl.DeviceConfig();
                }
            }
            else
            {
                // Every selected non-master channel is started first; the master is started only
                // after them.
                for (master = 0; master < this.AwgControl.Length; master++)
                {
                    if (((this.AwgControl[master] != null) && this.AwgControl[master].Selected) && (master != this.Master))
                    {
                        this.AwgControl[master].Run();
                    }
                }
                if (((this.Master >= 0) && (this.Master < this.AwgControl.Length)) && ((this.AwgControl[this.Master] != null) && this.AwgControl[this.Master].Selected))
                {
                    this.AwgControl[this.Master].Run();
                }
            }
        }

        public void Stop([MarshalAs(UnmanagedType.U1)] bool fUserInput)
        {
            // In a synced mode the master is stopped first. The loop below then stops every
            // selected channel, the master included.
            if (((this.Master >= 0) && (this.Master < this.AwgControl.Length)) && (((this.AwgControl[this.Master] != null) && this.AwgControl[this.Master].Selected) && (this.Sync.Enabled && (this.Sync.Index > 0))))
            {
                this.AwgControl[this.Master].Stop(fUserInput);
            }
            for (int i = 0; i < this.AwgControl.Length; i++)
            {
                if ((this.AwgControl[i] != null) && this.AwgControl[i].Selected)
                {
                    this.AwgControl[i].Stop(fUserInput);
                }
            }
        }

        public bool Running
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Returns true at the first selected channel that reports Running, and false if
                // none does or none is selected.
                for (int i = 0; i < this.AwgControl.Length; i++)
                {
                    if ((this.AwgControl[i] != null) && this.AwgControl[i].Selected)
                    {
                        // A channel with no tmrSts has OnTimerStatus(null, null) called before its
                        // Running value is read.
                        if (this.AwgControl[i].tmrSts == null)
                        {
                            this.AwgControl[i].OnTimerStatus(null, null);
                        }
                        if (this.AwgControl[i].Running)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// When the whole synced group is running and a channel raises this event, Start runs the
        /// channels again in synced order.
        /// </summary>
        private void OnEventConfigNull()
        {
            if ((this.Sync.Enabled && this.Running) && (this.Sync.Index > 0))
            {
                this.Start();
            }
        }

        /// <summary>
        /// Sets State to 1 (Running) if any selected channel runs, otherwise 0, then notifies
        /// EventStatus listeners.
        /// </summary>
        public void OnEventStatus()
        {
            int num;
            if (this.Running)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            this.State.Index = num;
            this.raise_EventStatus();
        }

        /// <summary>
        /// Re-applies the Sync mode. First it keeps or picks a master, then tells every channel its
        /// master and auto flag through SlaveAuto, then copies the master's configuration. Finally
        /// it restarts the group if every selected channel was running, and otherwise stops it in
        /// synced modes.
        /// </summary>
        protected void OnEventMode()
        {
            int num;
            // Held during the SlaveAuto calls so that config events they raise are ignored; it is
            // cleared before the explicit OnEventConfigZero call below.
            this.fmychange = true;
            if (!this.Sync.Enabled)
            {
                // Master is cleared only when Sync is disabled; in Independent mode it keeps its
                // previous value, though the channels still receive -1 below.
                this.Master = -1;
            }
            else if (this.Sync.Index > 0)
            {
                // The current master is kept only if it is still in range, selected, and the same
                // object as OOControl.MasterAwgs at its index. Otherwise the loop below takes the
                // lowest-index selected channel that matches its MasterAwgs entry, or leaves -1 if
                // none does.
                if ((this.Master < 0) || (this.Master >= this.AwgControl.Length) || (this.AwgControl[this.Master] == null) || !this.AwgControl[this.Master].Selected || (OOControl.MasterAwgs[this.Master] != this.AwgControl[this.Master]))
                {
                    this.Master = -1;
                }
                for (num = 0; (this.Master < 0) && (num < this.AwgControl.Length); num++)
                {
                    if (((this.AwgControl[num] != null) && this.AwgControl[num].Selected) && (OOControl.MasterAwgs[num] == this.AwgControl[num]))
                    {
                        this.Master = num;
                    }
                }
            }
            // flag stays true only if no selected channel is stopped. For example, channels 0 and
            // 2 selected with only 0 running gives false.
            bool flag = true;
            for (num = 0; num < this.AwgControl.Length; num++)
            {
                if ((this.AwgControl[num] != null) && this.AwgControl[num].Selected && !this.AwgControl[num].Running)
                {
                    flag = false;
                }
                if (this.AwgControl[num] != null)
                {
                    int master;
                    byte num2;
                    // Example: Auto sync with Master 0 calls SlaveAuto(0, true) on every channel;
                    // Independent calls SlaveAuto(-1, false).
                    if (this.Sync.Enabled && (this.Sync.Index == 2))
                    {
                        num2 = 1;
                    }
                    else
                    {
                        num2 = 0;
                    }
                    if (this.Sync.Enabled && (this.Sync.Index > 0))
                    {
                        master = this.Master;
                    }
                    else
                    {
                        master = -1;
                    }
                    this.AwgControl[num].SlaveAuto(master, num2 != 0);
                }
            }
            // With no channel selected, nothing is restarted even though the check above found no
            // stopped one.
            if (this.Selected == 0)
            {
                flag = false;
            }
            this.fmychange = false;
            this.OnEventConfigZero();
            if (flag)
            {
                this.Start();
            }
            else if (this.Sync.Enabled && (this.Sync.Index > 0))
            {
                this.Stop(false);
            }
        }

        /// <summary>
        /// Writes the times, then the theme, pens and style (only when pens exist), then each
        /// channel under szKey plus its index (for example "awg0" to "awg3"), then Sync and Master.
        /// </summary>
        public override void SaveSettings(AppSettings cfg, string szKey)
        {
            Utils.frmLoader.AddLog("  design " + Environment.NewLine);
            cfg.Set(szKey + ".cfg.time", this.TmsCfg);
            cfg.Set(szKey + ".sts.time", this.TmsSts);
            if (this.DrawStyle != null)
            {
                cfg.Set(szKey + ".colortheme", (int)this.ColorTheme);
                this.DrawBack.SaveSettings(cfg, szKey + ".background");
                this.DrawText.SaveSettings(cfg, szKey + ".text");
                this.DrawAxis.SaveSettings(cfg, szKey + ".axis");
                this.DrawCarrier.SaveSettings(cfg, szKey + ".carrier");
                this.DrawAM.SaveSettings(cfg, szKey + ".am");
                this.DrawFM.SaveSettings(cfg, szKey + ".fm");
                this.DrawOutput.SaveSettings(cfg, szKey + ".output");
                this.DrawStyle.SaveSettings(cfg, szKey);
            }
            for (int i = 0; i < this.AwgControl.Length; i++)
            {
                if (this.AwgControl[i] != null)
                {
                    this.AwgControl[i].SaveSettings(cfg, szKey + i.ToString());
                }
            }
            this.Sync.SaveSettings(cfg, szKey + ".mode");
            cfg.Set(szKey + ".master", this.Master);
        }

        public override void SaveSettings(AppSettings cfg)
        {
            this.SaveSettings(cfg, "awg");
        }

        /// <summary>
        /// Design and channel settings may come from different sources chosen by WhichSettings. The
        /// theme is applied before the individual pen colors load on top of it. Master is read last
        /// and then revalidated by OnEventMode.
        /// </summary>
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
            AppSettings s = null;
            int num;
            AppSettings cfg2 = null;
            if (this.DrawStyle != null)
            {
                s = Utils.WhichSettings(cfg, "awg.load.design", true);
                Utils.frmLoader.AddLog(" design, ");
                // A missing key gives theme 0.
                ColorTheme = (TAwgColorTheme)s.Get(szKey + ".colortheme", 0);
                this.DrawBack.LoadSettings(s, szKey + ".background");
                this.DrawText.LoadSettings(s, szKey + ".text");
                this.DrawAxis.LoadSettings(s, szKey + ".axis");
                this.DrawCarrier.LoadSettings(s, szKey + ".carrier");
                this.DrawAM.LoadSettings(s, szKey + ".am");
                this.DrawFM.LoadSettings(s, szKey + ".fm");
                this.DrawOutput.LoadSettings(s, szKey + ".output");
                this.DrawStyle.LoadSettings(s, szKey);
            }
            cfg2 = Utils.WhichSettings(cfg, "awg.load.channels", true);
            Utils.frmLoader.AddLog(" settings, ");
            this.TmsCfg = cfg2.Get(szKey + ".cfg.time", 500);
            this.TmsSts = cfg2.Get(szKey + ".sts.time", 100);
            this.Sync.LoadSettings(cfg2, szKey + ".mode");
            Utils.frmLoader.AddLog(Environment.NewLine);
            for (num = 0; num < this.AwgControl.Length; num++)
            {
                if (this.AwgControl[num] != null)
                {
                    this.AwgControl[num].LoadSettings(cfg2, szKey + num);
                }
            }
            // -1 means no stored master; OnEventMode below discards a stored index that is out of
            // range, not selected, or no longer registered in OOControl.MasterAwgs.
            this.Master = cfg2.Get(szKey + ".master", -1);
            this.OnEventMode();
        }

        public override void LoadSettings(AppSettings cfg)
        {
            this.LoadSettings(cfg, "awg");
        }

        /// <summary>
        /// When a device is connected, rebuilds the child list from the first N channels. N is byte
        /// 1 of OOControl.instinfo (the same value get_Value reports as Count), capped at 4 and at
        /// the array length; for example, N = 2 adds channels 0 and 1. When no device is connected,
        /// the list is left as it is.
        /// </summary>
        private unsafe void OnEventDevice()
        {
            if (this.AwgControl != null)
            {
                if (OOControl.IsConnected)
                {
                    this.BClear();
                    for (int i = 0; ((i < *((byte*)OOControl.instinfo + 1)) && (i < 4)) && (i < this.AwgControl.Length); i++)
                    {
                        this.BAdd(this.AwgControl[i]);
                    }
                }
            }
        }

        /// <summary>
        /// While the group runs in a synced mode, any selected channel that no longer equals
        /// OOControl.MasterAwgs at its index causes one OnEventMode call, which picks a new master
        /// and restarts or stops the group.
        /// </summary>
        private void OnEventMaster(object o)
        {
            if (this.Running && (this.Sync.Enabled && (this.Sync.Index > 0)))
            {
                for (int i = 0; i < this.AwgControl.Length; i++)
                {
                    if ((this.AwgControl[i] != null) && (this.AwgControl[i].Selected && (OOControl.MasterAwgs[i] != this.AwgControl[i])))
                    {
                        this.OnEventMode();
                        break;
                    }
                }
            }
        }

        [SpecialName]
        public override unsafe double get_Value(string sz)
        {
            // "Count" reads the same byte as OnEventDevice; every other name yields NaN.
            if (OOBat.SzEq(sz, "Count"))
            {
                return *((byte*)OOControl.instinfo + 1);
            }
            return double.NaN;
        }

        public override string get_Text(string sz)
        {
            
                string str;
                // Run, Stop and Wait act only when wrk.Execute is set. Wait polls every
                // millisecond on the calling thread until no selected channel runs or wrk.Cancel
                // is set. "State" returns the state text; every other name, including the three
                // commands, returns "1".
                if (OOBat.SzEq(sz, "Run"))
                {
                    if (this.wrk.Execute)
                    {
                        this.Start();
                    }
                }
                else if (OOBat.SzEq(sz, "Stop"))
                {
                    if (this.wrk.Execute)
                    {
                        this.Stop(true);
                    }
                }
                else if (OOBat.SzEq(sz, "Wait"))
                {
                    if (this.wrk.Execute)
                    {
                        while (!this.wrk.Cancel && this.Running)
                        {
                            Thread.Sleep(1);
                        }
                    }
                }
                else if (OOBat.SzEq(sz, "State"))
                {
                    return this.State.Text;
                }
                str = "1";
                return str;
            
        }

        /// <summary>
        /// Detaches from the static device events and disposes the channels and the objects built
        /// by the constructor.
        /// </summary>
        private void ReleaseResources()
        {
            // The static event handlers are removed before the channels are disposed, so a device
            // or master event cannot reach the channels after they have been disposed and set to
            // null.
            if (this.pEventDevice != null)
            {
                OOControl.EventDevice -= this.pEventDevice;
                this.pEventDevice = null;
            }
            if (this.pEventMaster != null)
            {
                OOControl.EventMaster -= this.pEventMaster;
                this.pEventMaster = null;
            }
            for (int i = 0; (this.AwgControl != null) && (i < this.AwgControl.Length); i++)
            {
                if (this.AwgControl[i] != null)
                {
                    this.AwgControl[i].Dispose();
                    this.AwgControl[i] = null;
                }
            }
            // Each pen is detached from OnEventColor before it is disposed; entries left null on a
            // headless instance are skipped.
            OODraw[] rgDraw = new OODraw[] { this.DrawBack, this.DrawAxis, this.DrawText, this.DrawCarrier, this.DrawAM, this.DrawFM, this.DrawOutput };
            for (int i = 0; i < rgDraw.Length; i++)
            {
                if (rgDraw[i] != null)
                {
                    if (this.pEventColor != null)
                    {
                        rgDraw[i].EventColor -= this.pEventColor;
                    }
                    rgDraw[i].Dispose();
                }
            }
            if (this.DrawStyle != null)
            {
                this.DrawStyle.Dispose();
            }
            if (this.EnableOutput != null)
            {
                this.EnableOutput.Dispose();
            }
            if (this.Sync != null)
            {
                this.Sync.Dispose();
            }
            if (this.State != null)
            {
                this.State.Dispose();
            }
        }

        /// <summary>
        /// With a true argument, the managed release runs inside try, so base.Dispose(true) still
        /// runs if ReleaseResources throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a)
            {
                try
                {
                    this.ReleaseResources();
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

        /// <summary>
        /// Row 0 holds the same seven colors the constructor gives the pens, so a fresh instance is
        /// recognised as theme 0. Rows 1 to 4 are the alternative themes selectable through
        /// ColorTheme.
        /// </summary>
        static OOAwgControls()
        {
            Color[,] colorArray = new Color[5, 7];
            Color window = SystemColors.Window;
            colorArray[0, 0] = window;
            Color windowText = SystemColors.WindowText;
            colorArray[0, 1] = windowText;
            Color windowFrame = SystemColors.WindowFrame;
            colorArray[0, 2] = windowFrame;
            Color red = Color.Red;
            colorArray[0, 3] = red;
            Color green = Color.Green;
            colorArray[0, 4] = green;
            Color blue = Color.Blue;
            colorArray[0, 5] = blue;
            Color orange = Color.Orange;
            colorArray[0, 6] = orange;
            Color white = Color.White;
            colorArray[1, 0] = white;
            Color black = Color.Black;
            colorArray[1, 1] = black;
            Color gray = Color.Gray;
            colorArray[1, 2] = gray;
            Color darkRed = Color.DarkRed;
            colorArray[1, 3] = darkRed;
            colorArray[1, 4] = green;
            colorArray[1, 5] = blue;
            Color darkOrange = Color.DarkOrange;
            colorArray[1, 6] = darkOrange;
            Color color9 = Color.Black;
            colorArray[2, 0] = color9;
            Color color10 = Color.White;
            colorArray[2, 1] = color10;
            Color crimson = Color.Crimson;
            colorArray[2, 2] = crimson;
            Color color12 = Color.Red;
            colorArray[2, 3] = color12;
            Color lime = Color.Lime;
            colorArray[2, 4] = lime;
            Color aqua = Color.Aqua;
            colorArray[2, 5] = aqua;
            Color yellow = Color.Yellow;
            colorArray[2, 6] = yellow;
            Color gainsboro = Color.Gainsboro;
            colorArray[3, 0] = gainsboro;
            Color color15 = Color.Black;
            colorArray[3, 1] = color15;
            Color dimGray = Color.DimGray;
            colorArray[3, 2] = dimGray;
            Color peru = Color.Peru;
            colorArray[3, 3] = peru;
            Color midnightBlue = Color.MidnightBlue;
            colorArray[3, 4] = midnightBlue;
            colorArray[3, 5] = crimson;
            Color forestGreen = Color.ForestGreen;
            colorArray[3, 6] = forestGreen;
            Color darkGreen = Color.DarkGreen;
            colorArray[4, 0] = darkGreen;
            Color color20 = Color.Yellow;
            colorArray[4, 1] = color20;
            Color limeGreen = Color.LimeGreen;
            colorArray[4, 2] = limeGreen;
            Color gold = Color.Gold;
            colorArray[4, 3] = gold;
            Color cyan = Color.Cyan;
            colorArray[4, 4] = cyan;
            Color hotPink = Color.HotPink;
            colorArray[4, 5] = hotPink;
            Color color21 = Color.Lime;
            colorArray[4, 6] = color21;
            OOAwgControls.rgColorTheme = colorArray;
        }
    }
}
