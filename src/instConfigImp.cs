using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// Configuration for the ImpScale, basically the Top and Bottom Scale setting
    /// </summary>
    public class OOImpScale : OOBat {
        #region Private
        SimpleEvent Event00;
        #endregion

        public event SimpleEvent Event { add { lock (this) { Event00 += value; } } remove { lock (this) { Event00 -= value; } } }

        /// <summary>
        /// The delegate is copied under the lock and invoked outside it, so handlers can
        /// unsubscribe during the call without deadlock or a null race.
        /// </summary>
        protected void raise_Event() { SimpleEvent ev=null; lock (this) { ev = Event00; }; if (ev!=null) ev(); }

        #region Public
        /// <summary>
        /// Value for the Top of the Scale
        /// </summary>
        public OOValue Top;
        /// <summary>
        /// Value for the Range of the scale
        /// </summary>
        public OOValue Range;
        /// <summary>
        /// External minimum value 
        /// </summary>
        public double min;
        /// <summary>
        /// External maximum value
        /// </summary>
        public double max;
        /// <summary>
        /// Step size for the scale
        /// </summary>
        public double small;
        /// <summary>
        /// Object to change the drawing display for this Scale
        /// </summary>
        public OODraw Draw;
        /// <summary>
        /// Flag, if the scale is linear or logarithmic
        /// </summary>
        public bool Log;
        /// <summary>
        /// Note that in the AutoMax is returned in case the Top is set to Auto, 
        /// the real used Top value will be returned by the TopValue
        /// </summary>
        public double AutoMax;
        /// <summary>
        /// To initialize the object
        /// </summary>
        /// <param name="min">External minimum value </param>
        /// <param name="max">External maximum value</param>
        /// <param name="small">Step size for the scale</param>
        /// <param name="prec">Precision i.e. number of digits of accuracy needed</param>
        /// <param name="szUnit">Symbol for the type of the numbers displayed, e.g. Hz, s etc</param>
        /// <param name="szCfg">Entry name used to save the value to the application configuration</param>
        /// <param name="szDefTop">Default Top entry</param>
        /// <param name="szDefRange">Default Range entry</param>
        /// <param name="Draw">Object to change the drawing display for this Scale</param>
        /// <param name="ds">Object used to configure the colors of an AOGram</param>
        /// <param name="szType">Name of the display type, e.g. Cap., Ind. etc.</param>
        /// <param name="fLog">Flag, if the scale is linear or logarithmic</param>
        public OOImpScale(double min, double max, double small, double prec, string szUnit
           , string szCfg, string szDefTop, string szDefRange, OODraw Draw, OODrawStyle ds, string szType, bool fLog) {
           Init(min, max, small, prec, szUnit, szCfg, szDefTop, szDefRange, Draw, ds, szType, fLog);
        }
        /// <summary>
        /// To initialize the object
        /// </summary>
        /// <param name="min">External minimum value </param>
        /// <param name="max">External maximum value</param>
        /// <param name="small">Step size for the scale</param>
        /// <param name="prec">Precision i.e. number of digits of accuracy needed</param>
        /// <param name="szUnit">Symbol for the type of the numbers displayed, e.g. Hz, s etc</param>
        /// <param name="szCfg">Entry name used to save the value to the application configuration</param>
        /// <param name="szDefTop">Default Top entry</param>
        /// <param name="szDefRange">Default Range entry</param>
        /// <param name="Draw">Object to change the drawing display for this Scale</param>
        /// <param name="ds">Object used to configure the colors of an AOGram</param>
        /// <param name="szType">Name of the display type, e.g. Cap., Ind. etc.</param>
        public OOImpScale(double min, double max, double small, double prec, string szUnit
           , string szCfg, string szDefTop, string szDefRange, OODraw Draw, OODrawStyle ds, string szType) {
           Init(min, max, small, prec, szUnit, szCfg, szDefTop, szDefRange, Draw, ds, szType, false);
        }
        /// <summary>
        /// Initialize all members
        /// </summary>
        /// <param name="min">External minimum value </param>
        /// <param name="max">External maximum value</param>
        /// <param name="small">Step size for the scale</param>
        /// <param name="prec">Precision i.e. number of digits of accuracy needed</param>
        /// <param name="szUnit">Symbol for the type of the numbers displayed, e.g. Hz, s etc</param>
        /// <param name="szCfg">Entry name used to save the value to the application configuration</param>
        /// <param name="szDefTop">Default Top entry</param>
        /// <param name="szDefRange">Default Range entry</param>
        /// <param name="Draw">Object to change the drawing display for this Scale</param>
        /// <param name="ds">Object used to configure the colors of an AOGram</param>
        /// <param name="szType">Name of the display type, e.g. Cap., Ind. etc.</param>
        /// <param name="fLog">Flag, if the scale is linear or logarithmic</param>
        public void Init(double min, double max, double small, double prec, string szUnit
           , string szCfg, string szDefTop, string szDefRange, OODraw Draw, OODrawStyle ds, string szType, bool fLog)
        {
            this.min   = min;
            this.max   = max;
            this.small = small;
            this.Draw  = Draw;

            Name       = szType;
            Log        = fLog;

            Top       = new OOValue(TValueStyle.Full, (min == 0) ? ((max > 1000) ? TPresetStep.Step10 : TPresetStep.Step125) : TPresetStep.StepSmall, szUnit, szCfg + ".top", szDefTop);
            Top.SpecialValue = Double.MaxValue;
            Top.SpecialText  = "Auto";
            Top.Name         = "Top";
            // A scale that starts at zero cannot have a top of zero, so the lowest top is one
            // step.
            Top.MinMax(min == 0 ? small : min, max, small, (double)(prec));
            // Log scales use the fixed range 1..10 set below, so they always take the small step.
            Range     = new OOValue(TValueStyle.Full, (Log == true) ? TPresetStep.StepSmall : ((min == 0) ? ((max > 1000) ? TPresetStep.Step10 : TPresetStep.Step125) : TPresetStep.StepSmall), szUnit, szCfg + ".range", szDefRange);
            // "All" (Range value 0) only makes sense for linear scales that start at zero, see
            // RangeValue.
            if (min == 0 && Log == false) {
                Range.SpecialValue = 0;
                Range.SpecialText  = "All";
            }
            Range.Name = "Range";
            if (Log == true)
                Range.MinMax(1, 10);
            else
                Range.MinMax(prec,max - min, small, prec);

            // Handlers are attached after both values are built. Attaching them earlier could
            // raise OnEventTop while Range is still null.
            Top.Event   += new SimpleEvent(OnEventTop  );
            Range.Event += new SimpleEvent(OnEventRange);
        }
        /// <summary>
        /// React on a change of the Top scale, the Range cannot be bigger the Top scale, so
        /// update the Range constrains
        /// </summary>
        public void OnEventTop() {
            // Only zero-based linear scales offer "All", which spans from the top to zero, so the
            // range may not exceed the current top value.
            if (min == 0 && Log == false)
                Range.MinMax(small, TopValue, small);
            raise_Event();
        }
        /// <summary>
        /// React on a change of the Range scale, so ask the forms to redraw
        /// </summary>
        public void OnEventRange() {
            raise_Event();
        }
        /// <summary>
        /// Returns the value for the top of the scale
        /// </summary>
        public double TopValue {
            get {
                // Top.SpecialValue is Double.MaxValue and means "Auto", so the caller-supplied
                // AutoMax is used in its place.
                return (Top.Value == Top.SpecialValue) ? AutoMax : Top.Value;
            }
        }
        /// <summary>
        /// Returns the value for the range of the scale
        /// </summary>
        public double RangeValue {
            get {
                // A disabled Range spans twice the top, which in linear mode covers -Top down to
                // +Top. The special value ("All") spans from the top down to zero, otherwise the
                // chosen range is used.
                return (Range.Enabled == false) ? 2 * TopValue : ((Range.Value == Range.SpecialValue) ? TopValue : Range.Value);
            }
        }
        /// <summary>
        /// Saves the data for the Top and BottomScale
        /// </summary>
        /// <param name="cfg">Object that holds the settings</param>
        public override void SaveSettings(AppSettings cfg) {
            Top.SaveSettings(cfg);
            Range.SaveSettings(cfg);
        }
        /// <summary>
        /// Loads the data for the Top and BottomScale
        /// </summary>
        /// <param name="cfg">Object that holds the settings</param>
        public override void LoadSettings(AppSettings cfg) {
            Top.LoadSettings(cfg);
            Range.LoadSettings(cfg);
        }
        #endregion
    }
    /// <summary>
    /// Object to hold some internal values needed for the calculation of the Impedance
    /// </summary>
    public class OOImpComp0 {
        public double F1;           // Previous impedance at the start of the scan, used to copmpare and determine if the impedance is a Capactior or Inductor
        public double F2;           // Previous impedance at the end of the scan, used to copmpare and determine if the impedance is a Capactior or Inductor
        public double[][] rg;       // Arrays to hold the arguments and return values for the calculations
        public double Log;          // Used for Logarithmic scaling
        public double Steps;         // Used for Logarithmic scaling
        public double Amp;          // Used for Logarithmic scaling
        public double Off;          // Used for Logarithmic scaling
        /// <summary>
        /// Initialize the members
        /// </summary>
        public OOImpComp0() {
            rg = new double[3][];
        }
        /// <summary>
        /// Get sepcific array element
        /// </summary>
        /// <param name="i">index to the argument or return value array</param>
        /// <returns>array</returns>
        public double[] this[int i] { get { return rg[i]; } }
        /// <summary>
        /// Sizes the three arrays (frequency, resistance, reactance) for n steps.
        /// </summary>
        public void Prepare(int n) {
            for (int j = 0; j < rg.Length; j++)
                if (rg[j] == null || rg[j].Length != n) rg[j] = new double[n];
        }
    }
    /// <summary>
    /// Object to describe the internal structures needed for the Impedance calculation
    /// </summary>
    public class OOImpComp {
        public double Value;        // Resistor value
        public double Res;          // Holds the resitance value for: Input, Mag, (Imp + 20dB), Imp
        public OOImpComp0[] rg;     // hold the arrays for the calculations

        public double LRes;         // Used for Open/Short calculation
        public double LCap;         // Used for Open/Short calculation
        /// <summary>
        /// Initialize  the members
        /// </summary>
        public OOImpComp() {
            rg = new OOImpComp0[3] { new OOImpComp0(), new OOImpComp0(), new OOImpComp0() };
        }
        /// <summary>
        /// Get a specific object from the array
        /// </summary>
        /// <param name="i">Index in the object array</param>
        /// <returns>object element</returns>
        public OOImpComp0 this[int i] { get { return rg[i]; } }
    }
    /// <summary>
    /// This object implements the Reference or Resitor value in Ohm, when the Preset gets update 
    /// (change with PreseAdd, PresetRemove or PresetClear) then the Comps also need to update. Use the overwritten
    /// functions to make that sure
    /// </summary>
    public class OOImpRefRes : OOValue {
        /// <summary>
        /// Object to hold the collection of the Objects
        /// in the Comp list box control
        /// </summary>
        public BindingList<OOImpComp> Comps;
        /// <summary>
        /// The currently active OOImpComp object
        /// </summary>
        public OOImpComp Comp;
        /// <summary>
        /// Constructor is used to initialize all members
        /// </summary>
        public OOImpRefRes() : base(TValueStyle.Full, TPresetStep.StepNone, "Ω", "imp.refres", "1k") {
            Name = "Resistor";
            SpecialValue = 0;
            SpecialText = "None";
            MinMax(1e-3, 1e6);
            Comps = new BindingList<OOImpComp>();
        }
        /// <summary>
        /// Overwritten function, for safety when Presets are added also the Comp gets 
        /// updated
        /// </summary>
        /// <param name="d">Value to add to the Preset</param>
        public override void PresetAdd(double d) {
            string s = "";
            OOImpComp c;
            // The special value is stored under its text ("None") and is not rounded.
            if (!String.IsNullOrEmpty(SpecialText) && d == SpecialValue)
                s = SpecialText;
            else {
                // Round to precision
                if (Precision != 0 && !double.IsNaN(d))
                    d = Precision * Math.Round(d / Precision);
                // Convert to string
                s = NiceValue(d, Style, Type, Culture);
            }
            // Duplicate texts are ignored, so Comps and the preset list stay the same length and
            // keep the same index order. CompUpdate relies on that.
            if (rgPreset.Contains(s))
                return;
            // The Comp is added before the base preset, so both lists grow together and CompUpdate
            // can find it.
            c      = new OOImpComp();
            c.Res  = d;
            Comps.Add(c);
            base.PresetAdd(s);
            CompUpdate();
            // Views are notified only after Comps and Comp are consistent.
            DoEventPreset();
        }
        /// <summary>
        /// Overwritten function, for safety when Presets are removed also the Comp gets updated
        /// </summary>
        /// <param name="i">Index of Preset to remove</param>
        public override void PresetRemove(int i) {
            // Comps and the presets are removed at the same index to keep them aligned.
            Comps.RemoveAt(i);
            base.PresetRemove(i);
            CompUpdate();
        }
        /// <summary>
        /// Overwritten function, for safety when Presets are cleared also the Comp gets updated
        /// </summary>
        public override void PresetClear() {
            // The base constructor may call PresetClear before Comps is created, so it must
            // tolerate null.
            if (Comps == null)
                return;
            Comps.Clear();
            base.PresetClear();
            CompUpdate();
        }
        /// <summary>
        /// Selects the Comp that belongs to the current Preset text
        /// </summary>
        public void CompUpdate() {
            // Comp stays null when the current text matches no preset.
            Comp = null;
            for (int i=0;i < Preset.Count;i++)
                if (Text == Preset[i]) {
                    // This relies on Comps[i] belonging to Preset[i].
                    Comp = Comps[i];
                    break;
                }
        }
    }
    /// <summary>
    /// Configuration for the Impedance Meter
    /// </summary>
    public partial class OOImpConfig : OOBat {
        #region Private
        SimpleEvent EventConfig0;
        SimpleEvent EventView0;
        #endregion

        public event SimpleEvent EventConfig { add { lock (this) { EventConfig0 += value; } } remove { lock (this) { EventConfig0 -= value; } } }

        protected void raise_EventConfig() { SimpleEvent ev=null; lock (this) { ev = EventConfig0; }; if (ev!=null) ev(); }

        public event SimpleEvent EventView { add { lock (this) { EventView0 += value; } } remove { lock (this) { EventView0 -= value; } } }

        protected void raise_EventView() { SimpleEvent ev=null; lock (this) { ev = EventView0; }; if (ev!=null) ev(); }

        #region Public
        /// <summary>
        /// Some main configuration
        /// </summary>
        public OOValue Freq, FreqScale, FreqStart, FreqStop, Steps, Amplitude, Offset;
        /// <summary>
        /// Flag, chaange between just one frequency, or a scan
        /// </summary>
        public OOLogic PlotMode;
        /// <summary>
        /// Flag, if during a scan the data points needs to be averaged.
        /// </summary>
        public OOLogic PlotAverage;
        /// <summary>
        /// Value for the calculation model, series or parallel
        /// </summary>
        public OOValue Approx;
        /// <summary>
        /// Hold the value for the type of impedance, either Inductor, Capacitor or resistor
        /// </summary>
        public OOValue TypeImp;
        /// <summary>
        /// Flag if an Auto Detect of the impenace type shall happen
        /// </summary>
        public OOLogic TypeAuto;
        /// <summary>
        /// Object to hold the reference resistor or value
        /// </summary>
        public OOImpRefRes RefRes;
        /// <summary>
        /// Cable Capacitor value
        /// </summary>
        public OOValue CabCap;
        /// <summary>
        /// The mode of display, e.g. Cimp&Res, Impedance, cap&q etc
        /// </summary>
        public OOValue ReImMode;
        /// <summary>
        /// How fast the main form shall read and update the calculation result, note that
        /// a smaller value will lead to a complete used CPU, and will prevent an update of the main form
        /// </summary>
        public OOValue Rate;
        /// <summary>
        /// Configuration for the Scales in Farad
        /// </summary>
        public OOImpScale ScaleFahrad;
        /// <summary>
        /// Configurations for the Scales in Henry
        /// </summary>
        public OOImpScale ScaleHenry;
        /// <summary>
        /// Configuration for the Scales in Degree
        /// </summary>
        public OOImpScale ScaleDegree;
        /// <summary>
        /// Configuration for the Scales in Q or D
        /// </summary>
        public OOImpScale ScaleQD;
        /// <summary>
        /// Configuration for the Scales in Ohms
        /// </summary>
        public OOImpScale ScaleR;
        /// <summary>
        /// Calibration Open Short Flags and Value; the compensation is the one kept for the
        /// reference resistor's value (RefRes.Comp), where SaveCompesate stores it
        /// </summary>
        public OOImpComp Comp { get { return RefRes.Comp; } }
        public int fComp;
        public OOLogic CompShort;
        public OOLogic CompOpen;
        public OOLogic CompLoad;
        public OOValue LRes;
        public OOValue LCap;
        /// <summary>
        /// Array of OOImpScale objects that hold the configuration of the scales,
        /// e.g. Farad Top and Range value
        /// </summary>
        public OOImpScale[] Scale;
        /// <summary>
        /// For each display type ImpMeter/ReImMode value two entries in the Scales list are needed
        /// and stored in that array
        /// </summary>
        public OOImpScale[][] Scales;
        /// <summary>
        /// Called for display colors for all different traces, 0 Magnitude, 1 Phase, 2 Imag, 3 Real
        /// </summary>
        public OODraw[] Draws;

        /// <summary>
        /// Initialize the members
        /// </summary>
        /// <param name="ds">Object to configure the drawing colors</param>
        public OOImpConfig(OODrawStyle ds) {
            int i;
            Draws = new OODraw[] {new OODraw(ds, Color.DarkOrange, true, "imp.draw.value")
                               ,  new OODraw(ds, Color.Blue      , true, "imp.draw.phase")
                               ,  new OODraw(ds, Color.Green     , true, "imp.draw.imag" )
                               ,  new OODraw(ds, Color.DeepPink  , true, "imp.draw.real" )};
            // Scale every scale sets only one horizontal line, bt we need currently 4 in the case of both, Real/Imag and Mag/Phase
            // Imp.              Mag                                       Phase
            // Farad/Henry       Real/Imag                                 R/Phase
            // Q/D               Real/Imag                                 Q/D/Phase
            // First Horizontal  Second Horizontal
            Scales = new OOImpScale[7][];
            // Every row holds the two scales drawn together, the first and second horizontal.
            for (i = 0;i < Scales.Length;i++) Scales[i] = new OOImpScale[2];
            // These shared scales are placed into rows 4..6 below and swapped between Farad and
            // Henry in OnEventReImMode.
            ScaleFahrad = new OOImpScale(0    ,    1, 1e-12, 1e-12,  "F", "imp.fahrad", "Auto", "All" , Draws[0], ds, "Cap.");
            ScaleHenry  = new OOImpScale(0    ,    1, 1e-12, 1e-12,  "H", "imp.henry" , "Auto", "All" , Draws[0], ds, "Ind.");
            ScaleDegree = new OOImpScale(-180 ,  180,    15,     1,  "°", "imp.phase" , "90" , "180" , Draws[1], ds, "Phase");
            ScaleQD     = new OOImpScale(0    , 1000, 0.001, 0.001,  "", "imp.qd"    , "1"  , "0"   , Draws[1], ds, "Q"    );
            ScaleR      = new OOImpScale(0    ,  1e9, 1e-9 , 1e-9 , "Ω", "imp.res"   , "Auto", "All" , Draws[1], ds, "Res"  );
            // Gain.          Phase
            Scales[0][0] = new OOImpScale(-90  ,   10,   10,     1, "dB", "imp.raw.gain" ,  "10 dB",   "100 dB", Draws[0], ds, "Gain"      );
            Scales[0][1] = new OOImpScale(-180 ,  180,   15,     1,  "°", "imp.raw.phase",  "90"  ,      "180", Draws[1], ds, "Phase"     );
            // Imag                Real
            Scales[1][0] = new OOImpScale(0    , 1e9, 1e-9, 1e-9,  "Ω", "imp.imag",       "Auto",      "All", Draws[2], ds, "Imag"      );
            Scales[1][1] = new OOImpScale(0    , 1e9, 1e-9, 1e-9,  "Ω", "imp.real",       "Auto",      "All", Draws[3], ds, "Real"      );
            // Imag    in dB      Real     in dB
            Scales[2][0] = new OOImpScale(-200 , 200, 10   , 1  , "dB", "imp.imagdb",     "100",     "200",   Draws[2], ds, "Imag"      );
            Scales[2][1] = new OOImpScale(-200 , 200, 10   , 1  , "dB", "imp.realdb",     "100",     "200",   Draws[3], ds, "Real"      );
            // Imp.                Phase
            Scales[3][0] = new OOImpScale(0   ,  1e9, 1e-9, 1e-9,  "Ω", "imp.mag",       "Auto",      "All", Draws[0], ds, "Imp."      );
            Scales[3][1] = new OOImpScale(-180, 180 ,   15,     1,  "°", "imp.magphase",  "90" ,      "180" , Draws[1], ds, "Phase"     );
            // Cap./Ind.           Res.
            Scales[4][0] = ScaleFahrad;
            Scales[4][1] = ScaleR;
            // Cap./Ind.           Phase
            Scales[5][0] = ScaleFahrad;
            Scales[5][1] = ScaleDegree;
            // Cap./Ind.           Q/D
            Scales[6][0] = ScaleFahrad;
            Scales[6][1] = ScaleQD;

            PlotMode      = new OOLogic("imp.plotmode", false);
            PlotAverage   = new OOLogic("imp.plotaverage", false);
            PlotAverage.Name = "Average";
            PlotAverage.TextOn = "Enabled";
            PlotAverage.TextOff = "Disabled";

            Freq      = new OOValue(TValueStyle.Full  , TPresetStep.Step10  , "Hz", "imp.freq" , "Auto");
            Freq.SpecialValue = 0;
            Freq.SpecialText  = "Auto";
            Freq.Name  = "Frequency";
            Freq.MinMax(1e-3, 2e6);
            Freq.Value = 1e3;

            FreqScale = new OOValue(TValueStyle.Preset, TPresetStep.Step125, ""  , "imp.freq.scale" , "Logarithmic");
            FreqScale.Name  = "Scale";
            FreqScale.PresetAdd("Linear"     );
            FreqScale.PresetAdd("Logarithmic");

            FreqStart = new OOValue(TValueStyle.Full  , TPresetStep.Step125, "Hz", "imp.freq.start", "10" );
            FreqStart.Name  = "Start";
            FreqStart.MinMax(1e-3, 2e6);
            FreqStart.Value = 10;

            FreqStop  = new OOValue(TValueStyle.Full  , TPresetStep.Step125, "Hz", "imp.freq.stop" , "1 MHz");
            FreqStop.Name  = "Stop";
            FreqStop.MinMax(1e2, 4e6);
            FreqStop.Value = 1e6;

            Steps     = new OOValue(TValueStyle.Full  , TPresetStep.Step125, ""  , "imp.steps"     , "100"  );
            Steps.Name  = "Steps";
            Steps.MinMax(5, 1000, 1, 1);
            Steps.Value = 100;

            Amplitude = new OOValue(TValueStyle.Full  , TPresetStep.Step125, "V", "imp.amplitude" , "1 V"  );
            Amplitude.Name  = "Amplitude";
            Amplitude.MinMax(1e-3, 2.0, 1e-3);
            Amplitude.Value = 1;

            Offset    = new OOValue(TValueStyle.Full  , TPresetStep.Step125, "V", "imp.offset"    , "0 V"  );
            Offset.SpecialValue = 999;
            Offset.SpecialText  = "Amplitude";
            Offset.Name  = "Offset";
            Offset.MinMax(-2, 2.0, 1e-3);
            Offset.Value= 0;
            Offset.Precision = 1e-3;

            Approx    = new OOValue(TValueStyle.Preset, TPresetStep.Step125, ""  , "imp.approx"  , "Series"       );
            Approx.Name  = "Approx" ;
            Approx.PresetAdd("Series");
            Approx.PresetAdd("Parallel");

            TypeImp   = new OOValue(TValueStyle.Preset, TPresetStep.Step125, ""  , "imp.typeimp", "Polarized Capacitor");
            TypeImp.Name  = "Type";
            TypeImp.PresetAdd("Resistor"         );
            TypeImp.PresetAdd("Capacitor"        );
            TypeImp.PresetAdd("Inductor"         );

            TypeAuto  = new OOLogic("imp.typeauto", true);
            TypeAuto.Name = "Auto";
            TypeAuto.TextOn = "ON";
            TypeAuto.TextOff= "OFF";

            ReImMode  = new OOValue(TValueStyle.Preset, TPresetStep.Step125, ""  , "imp.reim.mode", "Cap&Q"       );
            ReImMode.Name = "Type";
            ReImMode.PresetAdd("Input"           );
            ReImMode.PresetAdd("Impedance"       );
            ReImMode.PresetAdd("Imp. 20*dB"      );
            ReImMode.PresetAdd("Mag&Phase"       );
            ReImMode.PresetAdd("Cap&Res"         );
            ReImMode.PresetAdd("Cap&Phase"       );
            ReImMode.PresetAdd("Cap&Q"           );

            RefRes    = new OOImpRefRes();

            CabCap    = new OOValue(TValueStyle.Full  , TPresetStep.Step10  , "F" , "imp.refres"   , "1k"       );
            CabCap.Name = "CabCap";
            CabCap.SpecialValue = 0;
            CabCap.SpecialText  = "None";
            CabCap.MinMax(1e-12, 1e-9);
            CabCap.Value = 24E-12;

            Rate      = new OOValue(TValueStyle.Full  , TPresetStep.Step125, "sec", "imp.rate"     , "1"        );
            Rate.Name = "Update Rate";
            Rate.MinMax(0.1, 60.0);

            CompShort = new OOLogic("imp.comp.short", false);
            CompShort.Name = "Short";
            CompOpen  = new OOLogic("imp.comp.open" , false);
            CompOpen.Name = "Open";
            CompLoad  = new OOLogic("imp.comp.load" , false);
            CompLoad.Name = "Load";

            LRes      = new OOValue(TValueStyle.Full  , TPresetStep.Step10  , "Ω" , "imp.load.res",  "1k"      );
            LRes.Name = "Load Res" ; 
            // Load resistance is limited to the reference resistor's range, with its minimum as
            // the step and precision.
            LRes.MinMax(0, RefRes.Max, RefRes.Min, RefRes.Min);
            LCap      = new OOValue(TValueStyle.Full  , TPresetStep.Step10  , "F" , "imp.load.cap",  "10n"     );
            LCap.Name = "Load Cap" ; LCap.MinMax(0, ScaleHenry.max, ScaleHenry.min, ScaleHenry.min);

            Freq.Event           += new SimpleEvent(OnEventConfig);
            FreqScale.Event      += new SimpleEvent(OnEventConfig);
            FreqStart.Event      += new SimpleEvent(OnEventConfig);
            FreqStop.Event       += new SimpleEvent(OnEventConfig);
            Steps.Event          += new SimpleEvent(OnEventConfig);
            Amplitude.Event      += new SimpleEvent(OnEventConfig);
            Offset.Event         += new SimpleEvent(OnEventConfig);
            Approx.Event         += new SimpleEvent(OnEventApprox);
            TypeImp.Event        += new SimpleEvent(OnEventTypeImp);
            TypeAuto.Event       += new SimpleEvent(OnEventTypeImp);
            RefRes.Event         += new SimpleEvent(OnEventConfig);

            PlotMode.Event       += new SimpleEvent(OnEventConfig);
            PlotAverage.Event    += new SimpleEvent(OnEventConfig);
            ReImMode.Event       += new SimpleEvent(OnEventReImMode);

            CompShort.Event      += new SimpleEvent(OnEventConfig);
            CompOpen.Event       += new SimpleEvent(OnEventConfig);
            CompLoad.Event       += new SimpleEvent(OnEventConfig);

            Rate.Event           += new SimpleEvent(OnEventConfig);
            // Only rows 0..3 own their scales. Rows 4..6 alias the shared scales, which are wired
            // once below so they do not raise events twice.
            for (i = 0;i < Scales.Length-3;i++) {
                Scales[i][0].Event   += new SimpleEvent(OnEventView);
                Scales[i][1].Event   += new SimpleEvent(OnEventView);
            }
            ScaleFahrad.Event    += new SimpleEvent(OnEventView);
            ScaleHenry.Event     += new SimpleEvent(OnEventView);
            ScaleDegree.Event    += new SimpleEvent(OnEventView);
            ScaleQD.Event        += new SimpleEvent(OnEventView);
            ScaleR.Event         += new SimpleEvent(OnEventView);
            // Called once to pick the initial Scale row before any view subscribes.
            OnEventReImMode();
        }
        /// <summary>
        /// Add a Value to the Preset list without showing the value, e.g. during an automatic reading event
        /// </summary>
        public void CompAdd() {
            // Adds the current reference value as a preset, which also creates its Comp entry.
            RefRes.PresetAdd(RefRes.Value);
        }
        /// <summary>
        /// Called when the event Config is raised to notify forms and other class objects
        /// to take special action, e.g. redraw.
        /// </summary>
        public void OnEventConfig() {
            raise_EventConfig();
        }
        /// <summary>
        /// Called when the event Config is raised to notify forms and other class objects
        /// to take special action, e.g. redraw.
        /// </summary>
        public void OnEventView() {
            raise_EventView();
        }
        /// <summary>
        /// Called when a configuration change raised the Event Config or when a change of the calcualtion
        /// model occured e.g. from series to parallel. Forwards that event.
        /// </summary>
        public void OnEventApprox() {
            OnEventConfig();
        }
        /// <summary>
        /// Called when a change of the impedance type occured or when a configuration change raised the Event Config,
        /// Configures the display mode (ReImMode) and forwards the event.
        /// </summary>
        public void OnEventTypeImp() {
            // Resistor has no Cap/Ind modes, so the list is cut back to the first four entries.
            // The three removals at index 4 each take the entry that has moved into that slot.
            if (TypeImp.Index == 0) {
                if (ReImMode.Preset.Count != 4) {
                    ReImMode.PresetRemove(4);
                    ReImMode.PresetRemove(4);
                    ReImMode.PresetRemove(4);
                }
                // Assigning the value to itself re-validates it against the shortened list.
                ReImMode.Value = ReImMode.Value;
                // With Range disabled, RangeValue for the Imag scale becomes twice the top, so the
                // scale is centred on zero.
                Scales[1][0].Range.Enabled = false;
            } else if (TypeImp.Index == 1) {
                // Entries 4..6 are added if missing, otherwise renamed, so the indices match
                // Scales rows 4..6 for either component.
                if (ReImMode.Preset.Count == 4) {
                    ReImMode.PresetAdd("Cap&Res");
                    ReImMode.PresetAdd("Cap&Phase");
                    ReImMode.PresetAdd("Cap&D");
                } else {
                    ReImMode.Preset[4] = "Cap&Res";
                    ReImMode.Preset[5] = "Cap&Phase";
                    ReImMode.Preset[6] = "Cap&D";
                }
                ScaleQD.Name = "D";
                Scales[1][0].Range.Enabled = true;
            } else if (TypeImp.Index == 2) {
                if (ReImMode.Preset.Count == 4) {
                    ReImMode.PresetAdd("Ind&Res");
                    ReImMode.PresetAdd("Ind&Phase");
                    ReImMode.PresetAdd("Ind&Q");
                } else {
                    ReImMode.Preset[4] = "Ind&Res";
                    ReImMode.Preset[5] = "Ind&Phase";
                    ReImMode.Preset[6] = "Ind&Q";
                }
                ScaleQD.Name = "Q";
                Scales[1][0].Range.Enabled = true;
            }
            // Views are told that the preset list changed before they are told about the value.
            ReImMode.DoEventMinMax();
            ReImMode.DoEvent();
            raise_EventConfig();
        }
        /// <summary>
        /// Called when a change of the display type occured (ReImMode), selects the scales and forwards the event
        /// </summary>
        public void OnEventReImMode() {
            // f is false only for Inductor (Index 2), so rows 4..6 then show Henry, otherwise
            // Farad.
            bool   f  = this.TypeImp.Index == 2 ? false : true;

            Scales[4][0] = f == false ? ScaleHenry : ScaleFahrad;
            Scales[5][0] = f == false ? ScaleHenry : ScaleFahrad;
            Scales[6][0] = f == false ? ScaleHenry : ScaleFahrad;
            // ReImMode.Index selects the Scales row, so the order of ReImMode presets must match
            // the Scales rows 0..6.
            Scale = Scales[ReImMode.Index];
            raise_EventConfig();
        }
        /// <summary>
        /// Converts the X (horizontal screen) to 
        /// the Hz value for the scale
        /// </summary>
        /// <param name="x">Coordinate on the X axis in screen pixel</param>
        /// <param name="w">width of the screen area in pixel</param>
        /// <returns>X coordinate converted to Hz, using the configuration</returns>
        public double X2Hz(double x, double w) {
            return X2Hz(x, w, FreqStart.Value, FreqStop.Value);
        }
        /// <summary>
        /// Converts the X (horizontal screen) to 
        /// the Hz value for the scale
        /// </summary>
        /// <param name="x">Coordinate on the X axis in screen pixel</param>
        /// <param name="w">width of the screen area in pixel</param>
        /// <param name="s">Start frequency</param>
        /// <param name="e">Stop frequency</param>
        /// <returns>X koordinate converted to Hz</returns>
        public double X2Hz(double x, double w, double s, double e) {
            // Linear when FreqScale.Index is 0, else logarithmic: x = 0 maps to s and x = w-1 maps
            // to e. Example, log with s = 10, e = 1e6, w = 101: x = 50 gives 1e6 * 10^((0.5-1)*5)
            // = 1e6 * 10^-2.5, about 3162 Hz, the geometric middle of the sweep.
            return FreqScale.Index == 0 ? (s + x * (e - s) / (w - 1)) : (e * Math.Pow(10, +1 *(((x / (w - 1)) - 1) * Math.Log10(e / s))));
        }
        /// <summary>
        /// Converts the Hz scale to the X (horizontal screen) value
        /// </summary>
        /// <param name="hz">Frequency Hz value</param>
        /// <param name="w">width of the screen area in pixel</param>
        /// <returns>Converts the Hz value to the X (horizontal screen) in pixel</returns>
        public double Hz2X(double hz, double w) {
            return Hz2X(hz, w, FreqStart.Value, FreqStop.Value);
        }
        /// <summary>
        /// Converts the Hz scale to the X (horizontal screen) value
        /// </summary>
        /// <param name="hz">Frequency Hz value</param>
        /// <param name="w">width of the screen area in pixel</param>
        /// <param name="s">Start frequency</param>
        /// <param name="e">Stop frequency</param>
        /// <returns>Converts the Hz value to the X (horizontal screen) in pixel</returns>
        public double Hz2X(double hz, double w, double s, double e) {
            // A zero-width span would divide by zero, so points below, above or on the single
            // frequency are placed left of, right of or at the left edge of the area.
            if (s == e) {
                if (hz < s)
                    return -100;
                else if (hz > s)
                    return w + 100;
                else
                    return 0;
            } else
                return FreqScale.Index == 0 ? ((hz - s) * (w - 1) / (e - s)) : ((w - 1) * (1 + (Math.Log10(hz/e) / Math.Log10(e/s))));
        }
        /// <summary>
        /// Converts the V (value volt coordinate) to the Y (vertical screen) value
        /// </summary>
        /// <param name="s">Scale to be used</param>
        /// <param name="y">Volt coordinate</param>
        /// <param name="h">height of the screen area in pixel</param>
        /// <returns>Y koordinate converted to pixel coordinate</returns>
        public double V2Y(OOImpScale s, double y, double h) {
            double t = s.TopValue;
            double r = s.RangeValue;
            // Linear mode puts the top value t at pixel 0 and t - r at pixel h-1. Example: t = 90,
            // r = 180, h = 201: y = 0 gives (90-0)*200/180 = 100, the middle row.
            return s.Log ? 1 * (h - 1) * Math.Log10(Math.Pow( t/y, Math.Log(t/r))) : 1 * (t - y) * (h - 1) / (r);
        }
        /// <summary>
        /// Converts the Y (vertical screen) to the V (value volt coordinate) value
        /// </summary>
        /// <param name="s">Fahrad or Henry Scale</param>
        /// <param name="v">pixel coordinate</param>
        /// <param name="h">heighth of the screen area in pixel</param>
        /// <returns>Y koordinate converted to pixel</returns>
        public double Y2V(OOImpScale s, double v, double h) {
            double t = s.TopValue;
            double r = s.RangeValue;
            // Linear mode divides by h, while V2Y uses h-1, so a round trip through V2Y and Y2V
            // drifts slightly towards the bottom edge.
            return s.Log ? Math.Pow(10, v * Math.Log(t/r) / (h - 1)) / t: t - v * r / (h);
        }
        /// <summary>
        /// Convert the scale value to the proper string including type
        /// </summary>
        /// <param name="s">Fahrad or Henry Scale</param>
        /// <param name="v">Value to convert</param>
        /// <returns>Value as text including the type</returns>
        public string V2T(OOImpScale s, double v) {
            return s.min != 0 ? ((double)v).ToString("F3") + " " + s.Top.Type : Utils.NiceValue(v, 3, s.Top.Type);
        }
        /// <summary>
        /// Save all entries to the configuration
        /// </summary>
        /// <param name="cfg">Object that holds the settings</param>
        public override void SaveSettings(AppSettings cfg) {
            int i;
            Rate.       SaveSettings(cfg);
            PlotMode.   SaveSettings(cfg);
            PlotAverage.SaveSettings(cfg);

            Freq.       SaveSettings(cfg);
            FreqScale.  SaveSettings(cfg);
            FreqStart.  SaveSettings(cfg);
            FreqStop.   SaveSettings(cfg);
            Steps.      SaveSettings(cfg);
            Amplitude.  SaveSettings(cfg);
            Offset.     SaveSettings(cfg);

            Approx.     SaveSettings(cfg);
            TypeImp.    SaveSettings(cfg);
            TypeAuto.   SaveSettings(cfg);
            Approx.     SaveSettings(cfg);

            RefRes.     SaveSettings(cfg);
            ReImMode.   SaveSettings(cfg);
            // Aliased rows 4..6 are skipped here and saved once through the named scales below.
            for (i = 0;i < Scales.Length-3;i++) {
                Scales[i][0].SaveSettings(cfg);
                Scales[i][1].SaveSettings(cfg);
            }
            ScaleFahrad.SaveSettings(cfg);
            ScaleHenry. SaveSettings(cfg);
            ScaleDegree.SaveSettings(cfg);
            ScaleQD.    SaveSettings(cfg);
            ScaleR.     SaveSettings(cfg);
            for (i = 0;i < Draws.Length  ;i++)
                Draws[i].SaveSettings(cfg);
            CompShort.  SaveSettings(cfg);
            CompOpen.   SaveSettings(cfg);
            LRes.       SaveSettings(cfg);
            LCap.       SaveSettings(cfg);
        }
        /// <summary>
        /// Load all entries from the configuration
        /// /// <param name="cfg">Object that holds the settings</param>
        /// </summary>
        public override void LoadSettings(AppSettings cfg) {
            int i;
            Rate.       LoadSettings(cfg);
            PlotMode.   LoadSettings(cfg);
            PlotAverage.LoadSettings(cfg);

            Freq.       LoadSettings(cfg);
            FreqScale.  LoadSettings(cfg);
            FreqStart.  LoadSettings(cfg);
            FreqStop.   LoadSettings(cfg);
            Steps.      LoadSettings(cfg);
            Amplitude.  LoadSettings(cfg);
            Offset.     LoadSettings(cfg);

            Approx.     LoadSettings(cfg);
            // TypeImp is loaded before ReImMode, so the preset list already matches the loaded
            // type when ReImMode is restored.
            TypeImp.    LoadSettings(cfg);
            TypeAuto.   LoadSettings(cfg);

            RefRes.     LoadSettings(cfg);
            ReImMode.   LoadSettings(cfg);
            for (i = 0;i < Scales.Length-3;i++) {
                Scales[i][0].LoadSettings(cfg);
                Scales[i][1].LoadSettings(cfg);
            }
            ScaleFahrad.LoadSettings(cfg);
            ScaleHenry. LoadSettings(cfg);
            ScaleDegree.LoadSettings(cfg);
            ScaleQD.    LoadSettings(cfg);
            ScaleR.     LoadSettings(cfg);
            for (i = 0;i < Draws.Length  ;i++) 
                Draws[i].LoadSettings(cfg);
            CompShort.  LoadSettings(cfg);
            CompOpen.   LoadSettings(cfg);
            LRes.       LoadSettings(cfg);
            LCap.       LoadSettings(cfg);
        }
        /// <summary>
        /// Saves some internal data when the application closes
        /// /// <param name="cfg">Object that holds the settings</param>
        /// <param name="sz">Name to use</param>
        /// </summary>
        public void SaveData(AppSettings cfg, string sz) {
            int i, j, k, n;
            string s;
            OOImpComp c;

            sz += ".";
            // Lengths first: the count of reference resistors, then per slot the steps, so
            // LoadData sizes the arrays before reading them; arrays only when there is data.
            cfg.Set(sz + "Count", RefRes.Comps.Count);
            for (i = 0; i < RefRes.Comps.Count; i++) {
                c = RefRes.Comps[i];
                cfg.Set(sz + i + ".Res", c.Res); cfg.Set(sz + i + ".LRes", c.LRes); cfg.Set(sz + i + ".LCap", c.LCap);
                for (j = 0; j < c.rg.Length; j++) {
                    s = sz + i + "." + j + ".";
                    cfg.Set(s + "Length", n = ((c[j][0] != null) ? c[j][0].Length : 0));
                    cfg.Set(s + "F1", c[j].F1); cfg.Set(s + "F2", c[j].F2); cfg.Set(s + "Log", c[j].Log);
                    cfg.Set(s + "Steps", c[j].Steps); cfg.Set(s + "Amp", c[j].Amp); cfg.Set(s + "Off", c[j].Off);
                    for (k = 0; k < c[j].rg.Length && n != 0; k++) cfg.SetBin(s + "rg" + k, c[j].rg[k]);
                }
            }
        }
        /// <summary>
        /// Loads some internal data for open and short comparison
        /// /// <param name="cfg">Object that holds the settings</param>
        /// <param name="sz">Name to use</param>
        /// </summary>
        public void LoadData(AppSettings cfg, string sz) {
            int i, j, k, n;
            string s;
            OOImpComp c;

            sz += ".";
            // Each saved resistor is added as a preset again, which creates its Comp and selects
            // the one for the current resistor.
            RefRes.PresetClear();
            for (i = 0; i < cfg.Get(sz + "Count", 0); i++) {
                RefRes.PresetAdd(cfg.Get(sz + i + ".Res", 0.0));
                c = RefRes.Comps[RefRes.Comps.Count - 1];
                c.LRes = cfg.Get(sz + i + ".LRes", 0.0); c.LCap = cfg.Get(sz + i + ".LCap", 0.0);
                for (j = 0; j < c.rg.Length; j++) {
                    s = sz + i + "." + j + ".";
                    if ((n = cfg.Get(s + "Length", 0)) != 0) c[j].Prepare(n);
                    c[j].F1 = cfg.Get(s + "F1", 0.0); c[j].F2 = cfg.Get(s + "F2", 0.0); c[j].Log = cfg.Get(s + "Log", 0.0);
                    c[j].Steps = cfg.Get(s + "Steps", 0.0); c[j].Amp = cfg.Get(s + "Amp", 0.0); c[j].Off = cfg.Get(s + "Off", 0.0);
                    for (k = 0; k < c[j].rg.Length && n != 0; k++) cfg.GetBin(s + "rg" + k, c[j].rg[k]);
                }
            }
        }
        /// <summary>
        /// Unhooks the handlers the constructor attached to the values.
        /// </summary>
        void OnDestroy() {
            ReImMode.Event -= new SimpleEvent(OnEventReImMode);
            TypeImp.Event  -= new SimpleEvent(OnEventTypeImp);
            TypeAuto.Event -= new SimpleEvent(OnEventTypeImp);
            Approx.Event   -= new SimpleEvent(OnEventApprox);
        }
        /// <summary>
        /// Called when the object is closed
        /// </summary>
        /// <param name="a">Boolean if this resulted from destruction</param>
        protected override void Dispose(bool a) {
            // When disposing, OnDestroy runs first, and the finally block releases the base even
            // if OnDestroy throws.
            if (a) {
                try {
                    OnDestroy();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
        #endregion
    }
}
