/*
 * Builds the settings tree for an arbitrary-waveform generator's modulation mode and mirrors it
 * into a native configuration block. OOAwgMod allocates a zeroed _CFGAWG in unmanaged memory and
 * creates three OOAwgModNode children: carrier, AM and FM. Each node gets a pointer to its own
 * struct inside that block. Any value change runs the node's OnEventConfig, which enables or
 * disables dependent controls, narrows the frequency range for the device, writes the values into
 * its struct and raises EventConfig. The parent hears that event, copies trigger and timing
 * settings into the block and raises its own EventConfig.
 */
using System;
using System.Runtime.InteropServices;

namespace Instrumentation {
/// <summary>
/// AWG Modulation Node
/// </summary>
public partial class OOAwgModNode: OOBat
{
    /// <summary>
    /// Display strings shared by every node; they double as preset texts, and OnEventConfig
    /// compares Type.Text against them to decide which controls apply.
    /// </summary>
    public static String szSine="Sine";
    public static String szTriangle="Triangle";
    public static String szSquare="Square";
    public static String szRampUp="Ramp-Up";
    public static String szRampDown="Ramp-Down";
    public static String szNoise="Noise";
    public static String szOsc="Scope ";

    /// <summary>
    /// TypeMode presets are added as Standard, Custom, Player, so index 0, 1 and 2 mean those modes
    /// wherever the code branches on TypeMode.Index; changing the order changes every branch.
    /// </summary>
    public OOValue TypeMode;
    public OOValueAwg Custom;
    
    public OOValue Type;
    public OOValue Frequency;
    public OOValue Amplitude;
    public OOValue Offset;
    public OOValue Phase;
    public OOValue Symmetry;

    public event SimpleEvent EventConfig;

    /// <summary>
    /// Kept in a field so the same delegate instance is attached to every value's Event.
    /// </summary>
    private SimpleEvent pEventConfig;
	
    /// <summary>
    /// Points into the parent's native block, which the node writes into but does not free; the
    /// node owns only the pdataCustom buffer it allocates.
    /// </summary>
    public unsafe _CFGAWGNODE* pcfgawgnode;
    /// <summary>
    /// True for the carrier, whose amplitude and offset are in volts; false for AM/FM nodes, whose
    /// amplitude and offset are percentages of the carrier and are divided by 100 when written.
    /// </summary>
    public bool fCarrier;
    public OOLogic Enabled;

    public OODrawStyle DrawStyle;

    /// <summary>
    /// Builds every value under szCfg-prefixed keys and hooks their change events. It then runs
    /// OnEventChecked once so the native struct holds the defaults from the start. If any step
    /// throws, fOk stays false and the finally block disposes the base.
    /// </summary>
    public unsafe OOAwgModNode(_CFGAWGNODE* pcfgawgnode, bool fCarrier,
	    String szCfg, OODrawStyle DrawStyle)
    {
	bool fOk=false;

	try {
	    this.DrawStyle=DrawStyle;
	    this.pcfgawgnode=pcfgawgnode;
	    this.fCarrier=fCarrier;
	    pEventConfig=new SimpleEvent(OnEventConfig);
	    int N;
	    String DefaultFrequency;

	    // allocate sufficient buffer for custom himode
	    this.pcfgawgnode->pdataCustom=(double*)Module1.@new(524288u);

	    if(fCarrier)
		DefaultFrequency="50 kHz";
	    else
		DefaultFrequency="1 kHz";

	    Enabled=new OOLogic(szCfg+".enabled", true);
	    Enabled.TextOn="Enabled";
	    Enabled.TextOff="Disabled";
	    Enabled.Checked=true;

	    // Only modulation nodes put the Enabled switch in the tree; the carrier's starts checked
	    // and is not offered for toggling there.
	    if(!fCarrier) {
		Enabled.Name="Enabled";
		Enabled.LName=Enabled.Name;
		BAdd(Enabled);
	    }

	    TypeMode=new OOValue(TValueStyle.Preset, "",
		    szCfg+".typemode", "Standard");
	    TypeMode.Name="Type";
	    TypeMode.LName=TypeMode.Name;
	    TypeMode.PresetAdd("Standard");
	    TypeMode.PresetAdd("Custom");
	    // Player mode is offered only when a DrawStyle was supplied.
	    if(DrawStyle!=null) {
		TypeMode.PresetAdd("Player");
	    }
	    BAdd(TypeMode);

	    Type=new OOValue(TValueStyle.Preset, "", szCfg+".type", szSine);
	    Type.Name="Standard";
	    Type.LName=Type.Name;
	    Type.PresetAdd(szSine);
	    Type.PresetAdd(szSquare);
	    Type.PresetAdd(szTriangle);
	    Type.PresetAdd(szRampUp);
	    Type.PresetAdd(szRampDown);
	    Type.PresetAdd(szNoise);
	    BAdd(Type);	

	    Custom=new OOValueAwg(szCfg+".custom");
	    BAdd(Custom);

	    Frequency=new OOValue(TValueStyle.Full,
		    TPresetStep.Step125, "Hz", szCfg+".frequency",
		    DefaultFrequency);
	    Frequency.Name="Frequency";
	    Frequency.LName=Frequency.Name;
	    // Numeric default matching DefaultFrequency: 50000 Hz for the carrier, 1000 Hz otherwise;
	    // the parent sets its own value afterwards.
	    if(fCarrier)
		N=50000;
	    else
		N=1000;
	    Frequency.MinMax(0.0001, 2000000, 0.0001);
	    Frequency.Value=N;
	    BAdd(Frequency);

	    if(fCarrier) {
		Amplitude=new OOValue(TValueStyle.Full,
			TPresetStep.Step1, "V", szCfg+".amplitude", "4 V");
		Amplitude.MinMax(0.0, 5.0, 0.05, 0.001);
		Amplitude.Value=3.3;
	    } else {
		Amplitude=new OOValue(TValueStyle.Full,
			TPresetStep.Step1, "%", szCfg+".amplitude", "50 %");
		Amplitude.MinMax(0.0, 200.0, 10, 0.001);
		Amplitude.Value=50.0;
	    }
	    Amplitude.Name="Amplitude";
	    Amplitude.LName=Amplitude.Name;
	    BAdd(Amplitude);

	    if(fCarrier) {
		Offset=new OOValue(TValueStyle.Full,
			TPresetStep.Step1, "V", szCfg+".offset", "0 V");
		Offset.MinMax(-5.0, 5.0, 0.1, 0.001);
		Offset.Value=0.0;
	    } else {
		Offset=new OOValue(TValueStyle.Full,
			TPresetStep.Step1, "%", szCfg+".offset", "0 %");
		Offset.MinMax(-200.0, 200.0, 10, 0.001);
		Offset.Value=0.0;
	    }
	    Offset.Name="Offset";
	    Offset.LName=Offset.Name;
	    BAdd(Offset);

	    Phase=new OOValue(TValueStyle.Full, TPresetStep.StepSmall,
		    "deg", szCfg+".phase", "0 deg");
	    Phase.Name="Phase";
	    Phase.LName=Phase.Name;
	    Phase.MinMax(0.0, 360.0, 15.0, 0.001);
	    Phase.Value=0;
	    BAdd(Phase);

	    Symmetry=new OOValue(TValueStyle.Full, TPresetStep.StepSmall,
		    "%", szCfg+".symmetry", "50 %");
	    Symmetry.Name="Symmetry";
	    Symmetry.LName=Symmetry.Name;
	    Symmetry.MinMax(0.0, 100.0, 10, 0.001);
	    Symmetry.Value=50;
	    BAdd(Symmetry);

	    Type.Event+=pEventConfig;
	    Frequency.Event+=pEventConfig;
	    Amplitude.Event+=pEventConfig;
	    Offset.Event+=pEventConfig;
	    Phase.Event+=pEventConfig;
	    Symmetry.Event+=pEventConfig;
            TypeMode.Event+=pEventConfig;
            Custom.Event+=pEventConfig;
            Custom.EventMinMax+=pEventConfig;
	    // Enabled goes through OnEventChecked rather than pEventConfig; that method only forwards
	    // to OnEventConfig.
	    Enabled.Event+=OnEventChecked;
	    // First push of all values into the native struct, before any EventConfig subscriber
	    // exists.
	    OnEventChecked();

	    fOk=true;
	} finally {
	    if(!fOk)
		base.Dispose(true);
	}
    }

    void OnEventChecked()
    {
	OnEventConfig();
    }

    /// <summary>
    /// Adapts presets and the frequency range to the current device. For AM/FM nodes, Scope1 to
    /// Scope4 are added only when OOControl.IsEE or IsAE1 holds, and removed otherwise; the
    /// Contains checks keep repeated calls from adding duplicates. Frequency limits then follow
    /// dSmpMaxAwg. Example: at 100 MHz, Sine gets a tenth (10 MHz), Standard Noise a quarter (25
    /// MHz), and Player is capped at 200 kHz.
    /// </summary>
    public unsafe void OnEventDeviceConfig() {
        if(!fCarrier) { // AM/FM
            if(OOControl.IsEE || OOControl.IsAE1) {
                for(int i=0; i<4; i++) {
                    if(!Type.Preset.Contains("Scope"+(i+1)))
                        Type.PresetAdd("Scope"+(i+1));
                }
            } else {
                for(int i=0; i<4; i++) {
                    if(Type.Preset.Contains("Scope"+(i+1)))
                        Type.PresetRemove("Scope"+(i+1));
                }
            }
        }
        if(Utils.AttilaTheHun) {
            Frequency.MinMax(0.0000001, OOControl.instinfo->dSmpMaxAwg);
        } else {
            if(TypeMode.Index==2) {
                Frequency.MinMax(0.01, Math.Min(200000, OOControl.instinfo->dSmpMaxAwg), 0.0001);
            } else if(TypeMode.Index==0 && Type.Text==szNoise) {
                if(OOControl.instinfo->dSmpMaxAwg<200000)
                    Frequency.MinMax(0.0001, OOControl.instinfo->dSmpMaxAwg);
                else
                    Frequency.MinMax(0.0001, OOControl.instinfo->dSmpMaxAwg/4);
            } else {
                Frequency.MinMax(0.0001, OOControl.instinfo->dSmpMaxAwg/10);
            }
        }
    }

    unsafe void OnEventConfig() {
        if(TypeMode==null) // instance not created yet
            return;

	TypeMode.Enabled=Enabled.Checked;
	Type.Enabled=Enabled.Checked;
        Custom.Enabled=Enabled.Checked;
        // Frequency is disabled for a Standard type whose text starts with szOsc.
        Frequency.Enabled=Enabled.Checked && !(TypeMode.Index==0 && Type.Text.StartsWith(szOsc));
	Amplitude.Enabled=Enabled.Checked;
	Offset.Enabled=Enabled.Checked;

	if(fCarrier)
	{
	    // Phase
	    Phase.Enabled=Enabled.Checked && ((TypeMode.Index==0 && Type.Text!=szNoise) || TypeMode.Index==1);

	    // Symmetry
	    Symmetry.Enabled=Enabled.Checked && TypeMode.Index==0 && Type.Text!=szNoise;
	}
	else
	{
	    // Phase
	    Phase.Enabled=Enabled.Checked && ((TypeMode.Index==0 && Type.Text!=szNoise && !Type.Text.StartsWith(szOsc)) || TypeMode.Index==1);

	    // Symmetry
	    Symmetry.Enabled=Enabled.Checked && TypeMode.Index==0 && (Type.Text!=szNoise && (Type.Text!=szSine || !OOControl.IsEE)) && !Type.Text.StartsWith(szOsc);
	}

	// first check for device limitations and adjust valid ranges before setting the values
	OnEventDeviceConfig();

    // general

        // typemode
	if(TypeMode.Index==2) { // player
	    pcfgawgnode->rgbType[0]=31;
        } else if(TypeMode.Index==1) { // custom
	    pcfgawgnode->rgbType[0]=30;
    	    // Copies the selected custom waveform only when Custom.Index is a valid preset index;
    	    // otherwise it writes Custom.Size zeros so the struct still carries a buffer of that
    	    // length.
    	    if(Custom.Preset.Count != 0 && Custom.Index >= 0 && Custom.Index < Custom.Preset.Count) {
                pcfgawgnode->cCustom=Custom.Buffer[Custom.Index].Size;
		Utils.memcpy((void*)pcfgawgnode->pdataCustom, Custom.Buffer[Custom.Index].Data, pcfgawgnode->cCustom*sizeof(double));
	    } else {
		pcfgawgnode->cCustom=Custom.Size;
		Utils.memset((void*)pcfgawgnode->pdataCustom, 0, pcfgawgnode->cCustom*sizeof(double));
	    }
	} else { // standard
	    if (Type.Text.StartsWith("Scope")) {
		// Scope sources map to codes counting up from 20: for "Scope3", the text after the first
		// five characters parses to 3, giving 3+20-1=22. Other standard types use their preset
		// index plus one, so Sine (index 0) is 1 and Noise (index 5) is 6.
		pcfgawgnode->rgbType[0] = (byte)(Convert.ToInt32(Type.Text.Substring(5)) + 20 - 1);
	    } else {
	        pcfgawgnode->rgbType[0]=(byte)(Type.Index+1);
	    }
	}

        // enabled
	pcfgawgnode->fEnabled = Enabled.Checked?1:0;

        // frequency
        pcfgawgnode->dFreq=Frequency.Value;

    // AM/FM

        // amplitude
	pcfgawgnode->dAmplitude=Amplitude.Value;
	// AM/FM amplitude and offset are stored as fractions, so 50 % becomes 0.5; phase below is
	// likewise stored as a fraction of a turn, 90 deg becoming 0.25.
	if(!fCarrier) // percent of carrier
	    pcfgawgnode->dAmplitude/=100.0;

        // Offset
	pcfgawgnode->dOffset=Offset.Value;
	if(!fCarrier) // percent of carrier
	    pcfgawgnode->dOffset/=100.0;

        // phase
	pcfgawgnode->dPhase=Phase.Value/360.0;

        // symmetry
        double dSymmetry;
	// A disabled symmetry control writes 0.5 rather than its stored value, so a hidden setting has
	// no effect on the waveform.
	if(Symmetry.Enabled)
	    dSymmetry=Symmetry.Value/100.0;
	else
	    dSymmetry=0.5;
	pcfgawgnode->dSymmetry=dSymmetry;

	// The delegate is copied before the null check so an unsubscribe between check and call cannot
	// leave it null.
	SimpleEvent handler=EventConfig;
	if(handler!=null)
	    handler();
    }
    
    /// <summary>
    /// Each value is stored under szKey plus a dot and the value's own key name.
    /// </summary>
    public override void SaveSettings(AppSettings cfg, string szKey)
    {
	szKey=szKey+'.';
	Type.SaveSettings(cfg, szKey+"type");
	Custom.SaveSettings(cfg, szKey+"custom");
	Frequency.SaveSettings(cfg, szKey+"frequency");
	Amplitude.SaveSettings(cfg, szKey+"amplitude");
	Offset.SaveSettings(cfg, szKey+"offset");
	Symmetry.SaveSettings(cfg, szKey+"symmetry");
	Phase.SaveSettings(cfg, szKey+"phase");
        TypeMode.SaveSettings(cfg, szKey+"typemode");
	Enabled.SaveSettings(cfg, szKey+"enabled");
    }

    /// <summary>
    /// Reads back the keys SaveSettings writes, starting with TypeMode.
    /// </summary>
    public override void LoadSettings(AppSettings cfg, string szKey)
    {
	szKey=szKey+'.';
        TypeMode.LoadSettings(cfg, szKey+"typemode");
	Type.LoadSettings(cfg, szKey+"type");
	Custom.LoadSettings(cfg, szKey+"custom");
	Frequency.LoadSettings(cfg, szKey+"frequency");
	Amplitude.LoadSettings(cfg, szKey+"amplitude");
	Offset.LoadSettings(cfg, szKey+"offset");
	Symmetry.LoadSettings(cfg, szKey+"symmetry");
	Phase.LoadSettings(cfg, szKey+"phase");
	Enabled.LoadSettings(cfg, szKey+"enabled");
    }

    // frees the custom sample buffer and the values built by the constructor
    unsafe void FreeResources()
    {
	// The null check covers a node whose pointer was never set; after release the buffer pointer
	// is cleared so the struct no longer refers to freed memory.
	if(pcfgawgnode!=null) {
	    Module1.delete((void*)pcfgawgnode->pdataCustom);
	    pcfgawgnode->pdataCustom=null;
	}
	// Null entries are skipped, since Dispose may run on a node whose values were not all created.
	OOValue[] rgValue={ Enabled, TypeMode, Type, Custom, Frequency, Amplitude, Offset, Phase, Symmetry };
	for(int i=0; i<rgValue.Length; i++) {
	    if(rgValue[i]!=null)
		rgValue[i].Dispose();
	}
    }

    /// <summary>
    /// Managed disposal frees native and child resources first; the finally ensures base disposal
    /// runs even if that throws, while the finalizer path only calls the base.
    /// </summary>
    override unsafe protected void Dispose(bool fDisposing)
    {
	if(fDisposing)
	    try {
		FreeResources();
	    } finally {
		base.Dispose(true);
	    }
	else
	    base.Dispose(false);
    }

}

/// <summary>
/// AWG Modulation
/// </summary>
public partial class OOAwgMod: OOBat
{
    /// <summary>
    /// The carrier writes into pcfgawgnOut, AM into pcfgawgnAmp and FM into pcfgawgnPhase, all
    /// inside pcfgawg.
    /// </summary>
    public OOAwgModNode Carrier, AM, FM;
    public OODrawStyle DrawStyle;
    public OOAwgTWRR twrr;
    private int Channel;
    public unsafe _CFGAWG* pcfgawg;
    /// <summary>
    /// Holds the same three nodes in the order carrier, AM, FM, and is used for disposal.
    /// </summary>
    public OOAwgModNode[] Nodes;

    public event SimpleEvent EventConfig;

    private SimpleEvent pEventConfig;

    public unsafe OOAwgMod(int Channel, OODrawStyle DrawStyle)
    {
	bool fOk=false;

	try {
	    this.Channel=Channel;
	    this.DrawStyle=DrawStyle;
	    Name="Advanced";
	    LName=Name;
    
	    // The block lives in unmanaged memory, so the node pointers into it stay fixed; it is
	    // zeroed before cb and the other fields are set.
	    pcfgawg=(_CFGAWG*)Marshal.AllocHGlobal(sizeof(_CFGAWG)).ToPointer();
	    Utils.memset(pcfgawg, 0, sizeof(_CFGAWG));

	    // main
	    pcfgawg->cb=sizeof(_CFGAWG);
	    pcfgawg->dModType=2;
            pcfgawg->fCustomUpdate=1;

	    pEventConfig=new SimpleEvent(OnEventConfig);

	    Carrier=new OOAwgModNode(&pcfgawg->pcfgawgnOut, true, "awg.advanced.carrier", DrawStyle);
	    Carrier.Name="Carrier";
	    Carrier.LName=Carrier.Name;
	    // These overwrite the node defaults: carrier 20 kHz, AM 1 kHz, FM 2 kHz.
	    Carrier.Frequency.Value=20000.0;

	    AM=new OOAwgModNode(&pcfgawg->pcfgawgnAmp, false, "awg.advanced.am", DrawStyle);
	    AM.Name="AM";
	    AM.LName=AM.Name;
	    AM.Frequency.Value=1000.0;

	    FM=new OOAwgModNode(&pcfgawg->pcfgawgnPhase, false, "awg.advanced.fm", DrawStyle);
	    FM.Name="FM";
	    FM.LName=FM.Name;
	    FM.Frequency.Value=2000.0;

	    Nodes=new OOAwgModNode[3];
	    Nodes[0]=Carrier;
	    Nodes[1]=AM;
	    Nodes[2]=FM;

	    twrr=new OOAwgTWRR("advanced");
	    BAdd(twrr);
	    BAdd(Carrier);
	    BAdd(AM);
	    BAdd(FM);

	    twrr.Event+=pEventConfig;
	    Carrier.EventConfig+=pEventConfig;
	    AM.EventConfig+=pEventConfig;
	    FM.EventConfig+=pEventConfig;
	    // Initial sync of trigger settings into pcfgawg, done after all subscriptions are
	    // attached.
	    OnEventConfig();
	    
	    fOk=true;
	} finally {
	    if(!fOk)
		base.Dispose(true);
	}
    }

    public void OnEventDeviceConfig()
    {
	Carrier.OnEventDeviceConfig();
	AM.OnEventDeviceConfig();
	FM.OnEventDeviceConfig();
    }

    /// <summary>
    /// When the carrier's TypeMode value equals 2, the FM amplitude range is limited to 100;
    /// otherwise it allows 200. Then twrr's trigger source, delay, run time and repeat count are
    /// copied into the block. Replay is truncated to an int, so 2.9 becomes 2.
    /// </summary>
    unsafe void OnEventConfig()
    {
	if(Carrier.TypeMode.Value==2) {
	    FM.Amplitude.MinMax(0.0, 100.0, 10);
	} else {
	    FM.Amplitude.MinMax(0.0, 200.0, 10);
	}

	pcfgawg->trigsrc=twrr.trigsrc;
        pcfgawg->dDelaySec=twrr.DelayTime.Value;
        pcfgawg->dRunSec=twrr.RunTime.Value;
        pcfgawg->cRepeat=(int)twrr.Replay.Value;

	SimpleEvent handler=EventConfig;
	if(handler!=null)
	    handler();
    }

    public override void SaveSettings(AppSettings cfg, string szKey)
    {
	// The prefix becomes szKey plus ".advanced."; twrr uses it as is, and each node appends its
	// name and its own dot. With "awg", the carrier type lands at awg.advanced.carrier.type,
	// matching the keys the constructor built.
	szKey=szKey+".advanced.";

	twrr.SaveSettings(cfg, szKey);
	Carrier.SaveSettings(cfg, szKey+"carrier");
	AM.SaveSettings(cfg, szKey+"am");
	FM.SaveSettings(cfg, szKey+"fm");
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
	szKey=szKey+".advanced.";

	twrr.LoadSettings(cfg, szKey);
	Carrier.LoadSettings(cfg, szKey+"carrier");
	AM.LoadSettings(cfg, szKey+"am");
	FM.LoadSettings(cfg, szKey+"fm");
    }

    // frees the nodes and the native block
    unsafe void FreeResources()
    {
	// Nodes are disposed before the block is freed, because each node reaches its pdataCustom
	// through a pointer into pcfgawg.
	for(int i=0; Nodes!=null && i<Nodes.Length; i++) {
	    if(Nodes[i]!=null)
		Nodes[i].Dispose();
	}
	if(twrr!=null)
	    twrr.Dispose();
	if(pcfgawg!=null) {
	    Marshal.FreeHGlobal((IntPtr)pcfgawg);
	    pcfgawg=null;
	}
    }

    /// <summary>
    /// Same pattern as the node: free children and native memory, then always dispose the base.
    /// </summary>
    override unsafe protected void Dispose(bool fDisposing)
    {
	if(fDisposing)
	    try {
		FreeResources();
	    } finally {
		base.Dispose(true);
	    }
	else
	    base.Dispose(false);
    }
}

}
