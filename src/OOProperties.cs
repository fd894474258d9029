/*
 * Connects a scope control and a waveform-generator control to a property grid by wrapping them in
 * settings classes whose properties read and write the live model on every access, holding no
 * copies. OOPropColorss, OOPropDisplay, OOPropAcq and OOAwgPropColors expose fixed properties
 * whose attributes supply labels, help text and defaults. Per-channel rows come from OOPropColors
 * and OOPropFilters, which implement ICustomTypeDescriptor and hand the grid one OOPropColor or
 * OOPropFilter descriptor per channel, built once in their constructors. These bags appear as
 * expandable children of Colors and Acquisition_Filters, so channels added later show only in a
 * newly built wrapper.
 */
using Instrumentation;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Instrumentation {
    /// <summary>
    /// Describes one grid row that edits a channel color; the row's name is the label passed to the
    /// constructor, the value is read from Draw, and Draw2 is kept in step on writes.
    /// </summary>
    public class OOPropColor :System.ComponentModel.PropertyDescriptor {
        /// <summary>
        /// Source of the value the row shows and of the default color used by reset.
        /// </summary>
        public OODraw Draw;
        /// <summary>
        /// Optional second draw object that receives the same color on every accepted write; when
        /// it is null, only Draw changes.
        /// </summary>
        public OODraw Draw2;

        /// <summary>
        /// Passing null attributes gives the descriptor no attributes of its own, so the grid
        /// relies on the name and the overrides below.
        /// </summary>
        public OOPropColor(string Name, OODraw Draw, OODraw Draw2) :base(Name, null) {
            this.Draw = Draw;
            this.Draw2 = Draw2;
        }
        public override Type ComponentType {
            // Returns the descriptor's own runtime type, not the type of the wrapper that owns the
            // row.
            get { return GetType(); }
        }
        public override bool IsReadOnly {
            get {return false;}
        }
        public override Type PropertyType {
            // Declaring Color lets the grid use its standard color picker and the Color converter
            // for this row.
            get {return typeof(System.Drawing.Color);}
        }
        public override Object GetEditor(Type editorBaseType) {
            return base.GetEditor(editorBaseType);
        }
        /// <summary>
        /// Ignores the component argument and reads straight from Draw, so the row shows Draw's
        /// current color even if Draw2 was changed elsewhere.
        /// </summary>
        public override Object GetValue(Object o) {
            return Draw.Color;
        }
        /// <summary>
        /// Writes only when the value is exactly a Color; a value of any other type leaves both
        /// draw objects unchanged and raises no error.
        /// </summary>
        public override void SetValue(Object o, Object v) {
            if (v.GetType() == typeof(System.Drawing.Color)) {
                Draw.Color = (System.Drawing.Color)v;
                // With the channel's text and plot draw objects passed in, both switch to the same
                // color in one edit.
                if (Draw2 != null) Draw2 .Color = (System.Drawing.Color)v;
            };
        }
        public override void ResetValue(Object o) {
            // Reset sends Draw's colorDef through SetValue, so Draw2 also receives Draw's default
            // rather than a default of its own.
            SetValue(null, Draw.colorDef); 
        }
        public override bool CanResetValue(Object o) {
            // Always true, which keeps the grid's Reset command enabled for every channel color.
            return true;
        }
        public override bool ShouldSerializeValue(Object o) {
            // Returning false means the grid never shows these values in bold as changed, whatever
            // color is set.
            return false;
        }        
    }
}

namespace Instrumentation {
    /// <summary>
    /// Property bag for per-channel colors: the grid sees one OOPropColor row per scope channel
    /// instead of reflected members.
    /// </summary>
    public class OOPropColors : System.ComponentModel.ICustomTypeDescriptor {
	    private OOScopeControl Model;
        /// <summary>
        /// One descriptor per channel, in channel order; sized from the channel count at
        /// construction and never resized afterwards.
        /// </summary>
        private OOPropColor[] rgChannel;

        public OOPropColors(OOScopeControl Model) {    
            this.Model = Model;
            // For example, a model with four channels gives four rows, each named by that
            // channel's LName; zero channels gives an expandable node with no children.
            rgChannel= new OOPropColor[Model.pChannels.Count];
            for (int i = 0; i < Model.pChannels.Count; i++) {
                // Each row gets the channel's text draw as primary and its plot draw as secondary,
                // so one edit recolors both the channel label and its trace.
                rgChannel[i]= new OOPropColor(Model.pChannels[i].LName, Model.pChannels[i].DrawText, Model.pChannels[i].DrawPlot);
            }
        }
        virtual public System.ComponentModel.AttributeCollection GetAttributes() {
            // These TypeDescriptor calls pass true to skip this custom descriptor, which keeps
            // them from calling back into this class and recursing.
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }
        virtual public string GetClassName() {
            return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
        }
        virtual public string GetComponentName() {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
        }
        virtual public System.ComponentModel.TypeConverter GetConverter() {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }
        virtual public System.ComponentModel.EventDescriptor GetDefaultEvent() {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }
        virtual public System.ComponentModel.PropertyDescriptor GetDefaultProperty() {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }
        virtual public object GetEditor(System.Type t) {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, t, true);
        }
        virtual public System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] t) {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, t, true);
        }
        virtual public System.ComponentModel.EventDescriptorCollection GetEvents() {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }
        /// <summary>
        /// The grid asks for properties with an attribute filter; the filter is ignored and the
        /// prebuilt per-channel descriptors are returned as they are.
        /// </summary>
        virtual public System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] t) {
            return new System.ComponentModel.PropertyDescriptorCollection(rgChannel);
        }
        /// <summary>
        /// The parameterless overload goes through reflection with the custom descriptor skipped,
        /// so it does not return the channel rows.
        /// </summary>
        virtual public System.ComponentModel.PropertyDescriptorCollection GetProperties() {
            return System.ComponentModel.TypeDescriptor.GetProperties(this, true);
        }
        /// <summary>
        /// The wrapper itself is the owner passed to GetValue and SetValue; the descriptors ignore
        /// it and use the objects they stored.
        /// </summary>
        virtual public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd) {
            return this;
        }
        override public string ToString() {
            // An empty string keeps the expandable parent row's value blank instead of showing the
            // class name.
            return "";
        }
	}
}

namespace Instrumentation {
    /// <summary>
    /// Grid row that edits one real channel's acquisition filter, named by that channel's LName.
    /// </summary>
    public class OOPropFilter :System.ComponentModel.PropertyDescriptor {
        public OOScopeChannelReal Channel;

        /// <summary>
        /// Channel must be non-null, since its LName is read while calling the base constructor.
        /// </summary>
        public OOPropFilter(OOScopeChannelReal Channel)  :base(Channel.LName, null) {
            this.Channel = Channel;
        }
        public override Type ComponentType {
            get { return GetType(); }
        }
        public override bool IsReadOnly {
            get {return false;}
        }
        public override Type PropertyType {
            get {return typeof(TAcqFilter);}
        }
        public override Object GetEditor(Type editorBaseType) {
            return base.GetEditor(editorBaseType);
        }
        public override Object GetValue(Object o) {
            // Reads the channel's filter directly, so the row always reflects the current setting.
            return Channel.AcqFilter;
        }
        public override void SetValue(Object o, Object v) {
            // Only a TAcqFilter value is applied; values of other types are silently ignored.
            if (v.GetType() == typeof(TAcqFilter)) {
                Channel.AcqFilter = (TAcqFilter)v;
            };
        }
        public override void ResetValue(Object o) {
            // Reset always selects Average, whatever filter the channel had before.
            SetValue(null, TAcqFilter.Average); 
        }
        public override bool CanResetValue(Object o) {
            return true;
        }
        public override bool ShouldSerializeValue(Object o) {
            // Never marked as changed in the grid, matching OOPropColor.
            return false;
        }        
    }
}

namespace Instrumentation {
    /// <summary>
    /// Property bag that lists one OOPropFilter row per real channel, shown under the acquisition
    /// settings.
    /// </summary>
    public class OOPropFilters : System.ComponentModel.ICustomTypeDescriptor {
        private OOScopeControl Model;
        private OOPropFilter[] rgChannel;

        public OOPropFilters(OOScopeControl Model) {    
            this.Model = Model;
            // Only RealChannels are listed, so this bag can hold fewer rows than the full channel
            // list used for colors.
            rgChannel= new OOPropFilter[Model.pChannels.RealChannels.Count];
            for (int i = 0; i < Model.pChannels.RealChannels.Count; i++) {
                // Every entry of RealChannels must be an OOScopeChannelReal; any other type makes
                // this cast throw and the constructor fail.
                rgChannel[i]= new OOPropFilter((OOScopeChannelReal)Model.pChannels.RealChannels[i]);
            }
        }
        /// <summary>
        /// Same delegation pattern as OOPropColors, with true skipping this descriptor to avoid
        /// recursion.
        /// </summary>
        virtual public System.ComponentModel.AttributeCollection GetAttributes() {
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }
        virtual public string GetClassName() {
            return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
        }
        virtual public string GetComponentName() {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
        }
        virtual public System.ComponentModel.TypeConverter GetConverter() {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }
        virtual public System.ComponentModel.EventDescriptor GetDefaultEvent() {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }
        virtual public System.ComponentModel.PropertyDescriptor GetDefaultProperty() {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }
        virtual public object GetEditor(System.Type t) {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, t, true);
        }
        virtual public System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] t) {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, t, true);
        }
        virtual public System.ComponentModel.EventDescriptorCollection GetEvents() {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }
        virtual public System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] t) {
            // Returns the real-channel filter rows, ignoring the attribute filter.
            return new System.ComponentModel.PropertyDescriptorCollection(rgChannel);
        }
        virtual public System.ComponentModel.PropertyDescriptorCollection GetProperties() {
            // Reflection only, with the custom descriptor skipped, so the filter rows are not
            // included here.
            return System.ComponentModel.TypeDescriptor.GetProperties(this, true);
        }
        virtual public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd) {
            return this;
        }
        override public string ToString() {
            // Blank text for the expandable parent row, as in OOPropColors.
            return "";
        }
    }
}

namespace Instrumentation {
    /// <summary>
    /// Top-level color settings for the scope; holds a channel color bag built once from the model
    /// at construction.
    /// </summary>
    public class OOPropColorss {
        OOPropColors rgColor;
        private OOScopeControl Model;

        public OOPropColorss(OOScopeControl Model) {
            this.Model = Model;
            // Built here, so the channel rows match the channels present when this object is
            // created.
            rgColor= new OOPropColors(Model);
        }

        /// <summary>
        /// DefaultValue lets the grid show a non-default color in bold and reset the property to
        /// the named system color, which the Color converter parses from the string.
        /// </summary>
        [System.ComponentModel.DisplayName("Selection foreground"), System.ComponentModel.Description("Selection foreground")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "HighlightText")]
        public Color SelectionFore {
            get {return Model.pChannels.IntChannels.SelectionForeColor;}
            set {
                // The color is stored before DoEventColor runs, so anything reacting to that call
                // reads the updated value.
                Model.pChannels.IntChannels.SelectionForeColor = value;
                Model.pChannels.IntChannels.DoEventColor();
            }
        }
        [System.ComponentModel.DisplayName("Selection background"), System.ComponentModel.Description("Selection background")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Highlight")]
        public Color SelectionBack {
            get {return Model.pChannels.IntChannels.SelectionBackColor;}
            // Same store-then-notify order as SelectionFore.
            set {Model.pChannels.IntChannels.SelectionBackColor = value;
                 Model.pChannels.IntChannels.DoEventColor();
            }
        }

        /// <summary>
        /// Unlike the selection colors, setting the mode raises no color event from here.
        /// </summary>
        [System.ComponentModel.DisplayName("Digital color mode")]
        [System.ComponentModel.Description("Digital color mode")]
        [System.ComponentModel.DefaultValue(TColorMode.Alternating)]
        public TColorMode Color_Mode {
            get {return Model.pChannels.IntChannels.ColorMode;}
            set {Model.pChannels.IntChannels.ColorMode = value;}
        }
    
        /// <summary>
        /// Read-only; ExpandableObjectConverter lets the grid open the bag and list its per-channel
        /// rows.
        /// </summary>
        [System.ComponentModel.DisplayName("Analog colors")]
        [System.ComponentModel.Description("Analog colors"), System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        public OOPropColors Colors { get {return rgColor;} }
    
        /// <summary>
        /// Grid, Fore and Back write straight to the draw objects with no event call, unlike the
        /// selection colors.
        /// </summary>
        [System.ComponentModel.DisplayName("Grid"), System.ComponentModel.Description("Grid")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "WindowFrame")]
        public Color Grid { 
            get {return Model.pChannels.DrawAxis.Color;}
            set {Model.pChannels.DrawAxis.Color = value;} 
        }
    
        [System.ComponentModel.DisplayName("Foreground"), System.ComponentModel.Description("Foreground")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "WindowText")]
        public Color Fore { 
            get {return Model.pChannels.DrawText.Color;}
            set {Model.pChannels.DrawText.Color = value;} 
        }

        [System.ComponentModel.DisplayName("Background"), System.ComponentModel.Description("Background")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Window")]
        public Color Back { 
            get {return Model.pChannels.DrawBack.Color;}
            set {Model.pChannels.DrawBack.Color = value;} 
        }

        [System.ComponentModel.DisplayName("Color theme")]
        [System.ComponentModel.Description("Color theme")]
        [System.ComponentModel.DefaultValue(TColorTheme.System)]
        public TColorTheme Color_Theme {
            // Stores the theme on the channel collection; this wrapper does not update the other
            // colors itself.
            get {return Model.pChannels.ColorTheme;}
            set {Model.pChannels.ColorTheme = value;}
        }
    }
}
namespace Instrumentation {
    /// <summary>
    /// Display and formatting settings for the scope; each property maps directly to a member of
    /// DrawStyle or of the channel collection.
    /// </summary>
    public class OOPropDisplay {
        private OOScopeControl Model;

        public OOPropDisplay(OOScopeControl Model) {
            this.Model = Model;
        }

        /// <summary>
        /// DefaultValue serves the grid only for bolding and reset; it does not initialize the
        /// model value.
        /// </summary>
        [System.ComponentModel.DisplayName("PushPin auto hide")]
        [System.ComponentModel.Description("Default option for pushpin auto hide")]
        [System.ComponentModel.DefaultValue(false)]
        public bool PushPinAutoHide { 
            get {return Model.pChannels.DrawStyle.PushPinAutoHide;}
            set {Model.pChannels.DrawStyle.PushPinAutoHide = value;}
        }
    
        [System.ComponentModel.DisplayName("PushPin auto size")]
        [System.ComponentModel.Description("Default option for pushpin auto size")]
        [System.ComponentModel.DefaultValue(true)]
        public bool PushPinAutoSize { 
            get {return Model.pChannels.DrawStyle.PushPinAutoSize;}
            set {Model.pChannels.DrawStyle.PushPinAutoSize = value;}
        }
    
        /// <summary>
        /// The grid shows this as Hidden features, while the model member is ZenlatraFeatures.
        /// </summary>
        [System.ComponentModel.DisplayName("Hidden features")]
        [System.ComponentModel.Description("Hidden features include selection rectangle for main window and options for main views to represent selected, visible or entire acquisition data.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Hidden_Features {
            get {return Model.pChannels.DrawStyle.ZenlatraFeatures;}
            set {Model.pChannels.DrawStyle.ZenlatraFeatures = value;}
        }

        /// <summary>
        /// OpacityConverter shows the fraction as a percentage, so the default 0.5 appears as 50%.
        /// </summary>
        [System.ComponentModel.DisplayName("Selection transparency")]
        [System.ComponentModel.Description("Sets the selection rectangle transparency.")]
        [System.ComponentModel.DefaultValue(0.5)]
        [System.ComponentModel.TypeConverter(typeof(OpacityConverter))]
        public double Selection_Transparency {
            get {return Model.pChannels.DrawStyle.ZoomTransparency;}
            set {Model.pChannels.DrawStyle.ZoomTransparency = value;}
        }    

        [System.ComponentModel.DisplayName("Noise plot style")]
        [System.ComponentModel.Description("Noise plot style")]
        [System.ComponentModel.DefaultValue(TNoisePlotStyle.Band)]
        public TNoisePlotStyle Noise_Plot_Style {
            get {return Model.pChannels.DrawStyle.NoisePlotStyle;}
            set {Model.pChannels.DrawStyle.NoisePlotStyle = value;}
        }    

        /// <summary>
        /// Value is in seconds per the description, so the default 10.0 means ten seconds.
        /// </summary>
        [System.ComponentModel.DisplayName("Persistence")]
        [System.ComponentModel.Description("Drawing persistence expressed in seconds.\nIt can be separately enabled for each view.")]
        [System.ComponentModel.DefaultValue(10.0)]
        public double Persistence {
            get {return Model.pChannels.DrawStyle.Persistence;}
            set {Model.pChannels.DrawStyle.Persistence = value;}
        }

        /// <summary>
        /// Same percentage display as Selection_Transparency; the default 0.1 shows as 10%.
        /// </summary>
        [System.ComponentModel.DisplayName("Plot transparency")]
        [System.ComponentModel.Description("Transparency of the represented waveforms")]
        [System.ComponentModel.DefaultValue(0.1)]
        [System.ComponentModel.TypeConverter(typeof(OpacityConverter))]
        public double Plot_Transparency {
            get {return Model.pChannels.DrawStyle.Transparency;}
            set {Model.pChannels.DrawStyle.Transparency = value;}
        }
    
        /// <summary>
        /// Passed straight to GridWidth, with no range check in this class.
        /// </summary>
        [System.ComponentModel.DisplayName("Grid thickness")]
        [System.ComponentModel.Description("Thickness of the grid lines.")]
        [System.ComponentModel.DefaultValue(1.0)]
        public double Grid_thickness {
            get {return Model.pChannels.DrawStyle.GridWidth;}
            set {Model.pChannels.DrawStyle.GridWidth = value;}
        }

        [System.ComponentModel.DisplayName("Plot thickness")]
        [System.ComponentModel.Description("Thickness of the represented waveforms.")]
        [System.ComponentModel.DefaultValue(1.0)]
        public double Plot_thickness {
            get {return Model.pChannels.DrawStyle.LineWidth;}
            set {Model.pChannels.DrawStyle.LineWidth = value;}
        }
    
        [System.ComponentModel.DisplayName("XY dots")]
        [System.ComponentModel.Description("XY view samples represented by dots.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool XY_Dots { 
            get {return Model.pChannels.DrawStyle.XYDots;}
            set {Model.pChannels.DrawStyle.XYDots = value;}
        }

        [System.ComponentModel.DisplayName("Digital plot style")]
        [System.ComponentModel.Description("Plot style of the represented digital waveforms.")]
        [System.ComponentModel.DefaultValue(TDigPlotStyle.Ramp)]
        public TDigPlotStyle Digital_Plot_Style {
            get {return Model.pChannels.DrawStyle.DigPlotStyle;}
            set {Model.pChannels.DrawStyle.DigPlotStyle = value;}
        }

        [System.ComponentModel.DisplayName("Plot style")]
        [System.ComponentModel.Description("Plot style of the represented waveforms.")]
        [System.ComponentModel.DefaultValue(TPlotStyle.Curve)]
        public TPlotStyle Plot_Style {
            get {return Model.pChannels.DrawStyle.PlotStyle;}
            set {Model.pChannels.DrawStyle.PlotStyle = value;}
        }

        [System.ComponentModel.DisplayName("Graphics optimization")]
        [System.ComponentModel.Description("Graphics optimization adjusts the balance between quality and speed.")]
        [System.ComponentModel.DefaultValue(TDrawOpt.Balanced)]
        public TDrawOpt Graphics_Optimization {
            get {return Model.pChannels.DrawStyle.Optimization;}
            set {Model.pChannels.DrawStyle.Optimization = value;}
        }

        [System.ComponentModel.DisplayName("Offset units")]
        [System.ComponentModel.Description("Offset units: voltage or division.")]
        [System.ComponentModel.DefaultValue(TOffsetStyle.Voltage)]
        public TOffsetStyle Offset_Units {
            get {return Model.pChannels.OffsetStyle;}
            set {Model.pChannels.OffsetStyle = value;}
        }

        [System.ComponentModel.DisplayName("Range style")]
        [System.ComponentModel.Description("Range style")]
        [System.ComponentModel.DefaultValue(TRangeStyle.PerDivision)]
        public TRangeStyle Range_Style {
            get {return Model.pChannels.RangeStyle;}
            set {Model.pChannels.RangeStyle = value;}
        }

        [System.ComponentModel.DisplayName("Time position units")]
        [System.ComponentModel.Description("Time position units: time or division.")]
        [System.ComponentModel.DefaultValue(TTimePosStyle.Time)]
        public TTimePosStyle TimePos_Units {
            get {return Model.pChannels.TimePosStyle;}
            set {Model.pChannels.TimePosStyle = value;}
        }

        /// <summary>
        /// Uses the same TRangeStyle enum as Range_Style but stores into the separate TimeBaseStyle
        /// member.
        /// </summary>
        [System.ComponentModel.DisplayName("Timebase style")]
        [System.ComponentModel.Description("Timebase style")]
        [System.ComponentModel.DefaultValue(TRangeStyle.PerDivision)]
        public TRangeStyle Timebase_Style {
            get {return Model.pChannels.TimeBaseStyle;}
            set {Model.pChannels.TimeBaseStyle = value;}
        }

        /// <summary>
        /// The default is a string that the Font converter parses; a font equal to it is shown
        /// unbolded, and Reset restores it.
        /// </summary>
        [System.ComponentModel.DisplayName("Graphics font"), System.ComponentModel.Description("Font for the graphics")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Font), "Microsoft Sans Serif, 8.25pt, style=Bold")]
        public Font Graphics_Font {
            get {return Model.pChannels.DrawStyle.PlotFont;}
            set {Model.pChannels.DrawStyle.PlotFont = value;} 
        }

        /// <summary>
        /// The same face and size without bold serves as the toolbar default.
        /// </summary>
        [System.ComponentModel.DisplayName("Toolbar font"), System.ComponentModel.Description("Font for the toolbars")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Font), "Microsoft Sans Serif, 8.25pt")]
        public Font Toolbar_Font {
            get {return Model.pChannels.DrawStyle.Font;}
            set {Model.pChannels.DrawStyle.Font = value;} 
        }
    }
}

namespace Instrumentation {
    /// <summary>
    /// Acquisition settings for the scope; also owns a filter bag built from the real channels at
    /// construction.
    /// </summary>
    public class OOPropAcq {
        private OOScopeControl Model;
        private OOPropFilters propfilters;

        public OOPropAcq(OOScopeControl Model) {
            this.Model = Model;
            // Built once here, so the filter rows match the real channels present at this point.
            this.propfilters= new OOPropFilters(Model);
        }
        [System.ComponentModel.DisplayName("FFT window type")]
        [System.ComponentModel.Description("Type of the FFT window.\nOptions include: Rectangular, Triangular, Hamming, Hann, Cosine")]
        [System.ComponentModel.DefaultValue(TFftWindow.Hann)]
        public TFftWindow FFT_Window {
            // The window is stored as an index, so TFftWindow member values must follow that index
            // order; an index of 3 reads back as the member whose value is 3.
            get {return (TFftWindow)Model.pChannels.FftConfig.Window.Index;}
            set {Model.pChannels.FftConfig.Window.Index = (int)value;}
        }

        /// <summary>
        /// Read-only expandable node; the grid labels it with its display name rather than the
        /// member name.
        /// </summary>
        [System.ComponentModel.DisplayName("Sample mode"), System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        [System.ComponentModel.Description("Acquisition sample mode.")]
        public OOPropFilters Acquisition_Filters {
            get {return propfilters;}
        }

        /// <summary>
        /// This property has a getter and a setter, so the grid shows it as editable.
        /// </summary>
        [System.ComponentModel.DisplayName("Trigger beep")]
        [System.ComponentModel.Description("Play the sound of a beep through the PC speaker on triggered acquisition.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Trigger_Beep { 
            get {return Model.pChannels.DrawStyle.TriggerBeep;}
            set {Model.pChannels.DrawStyle.TriggerBeep = value;}
        }

        [System.ComponentModel.DisplayName("Use scope clock for digital")]
        [System.ComponentModel.Description("Logic Analyzer will use the Oscilloscope clock.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Digital_Clock {
            get {return Model.pChannels.LogUseScopeClock;}
            set {Model.pChannels.LogUseScopeClock = value;}
        }

        [System.ComponentModel.DisplayName("Digital noise")]
        [System.ComponentModel.Description("Use half of the Logic Analyzer buffer to store noise.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Digital_Noise {
            get {return Model.pChannels.DigitalNoise;}
            set {Model.pChannels.DigitalNoise = value;}
        }

        [System.ComponentModel.DisplayName("Trigger sample")]
        [System.ComponentModel.Description("Trigger sample mode.")]
        [System.ComponentModel.DefaultValue(TTrigFilter.Average)]
        public TTrigFilter Trigger_Filter {
            // Same index-to-enum mapping as FFT_Window, so TTrigFilter values must follow the
            // TriggerFilter index order.
            get {return (TTrigFilter)Model.pChannels.TriggerFilter.Index;}
            set {Model.pChannels.TriggerFilter.Index = (int)value;}
        }

        [System.ComponentModel.DisplayName("Scan delay")]
        [System.ComponentModel.Description("Acquisition delay (ms) for scan-screen and scan-shift modes.")]
        [System.ComponentModel.DefaultValue(10)]
        public int Scan_Delay { 
            // Milliseconds per the description; stored on the control as ScanInterval with no
            // bounds check here.
            get {return Model.ScanInterval;}
            set {Model.ScanInterval = value;}
        }

        [System.ComponentModel.DisplayName("Acquisition delay")]
        [System.ComponentModel.Description("Minimum acquisition delay (ms) for repeated mode.")]
        [System.ComponentModel.DefaultValue(10)]
        public int Acquisition_Delay { 
            // Stored as AcqInterval; the description calls it the minimum delay for repeated mode.
            get {return Model.AcqInterval;}
            set {Model.AcqInterval = value;}
        }

        [System.ComponentModel.DisplayName("Auto trigger timeout")]
        [System.ComponentModel.Description("Automatic trigger timeout expressed in seconds.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double AutoTriggerTimeout { 
            // Seconds, kept as a double on the control as AutoTimeout.
            get {return Model.AutoTimeout;}
            set {Model.AutoTimeout = value;}
        }

        [System.ComponentModel.DisplayName("Number of buffers")]
        [System.ComponentModel.Description("Number of PC buffers")]
        [System.ComponentModel.DefaultValue(16)]
        public int Number_Of_Buffers { 
            // Reading returns the buffer collection's current Count, so the row shows the live
            // number rather than a cached one.
            get {return Model.DatCfgBuffers.Count;}
            set {Model.DatCfgBuffers.Count = value;}
        }
    }
}



namespace Instrumentation {
    /// <summary>
    /// Color settings for the waveform generator; each color setter stores the value and then calls
    /// DrawStyle.DoEventStyle to announce the change.
    /// </summary>
    public class OOAwgPropColors {
	    private OOAwgControls AwgCtrl;

        public OOAwgPropColors(OOAwgControls AwgCtrl) { this.AwgCtrl = AwgCtrl; }
    
        /// <summary>
        /// Without a DisplayName, the grid labels these rows with the property names themselves.
        /// </summary>
        [System.ComponentModel.Description("Output signal color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Orange")]
        public System.Drawing.Color Output { 
            get { return AwgCtrl.DrawOutput.Color;}
            // The color is assigned before DoEventStyle, so anything reacting to that call sees
            // the new value.
            set { AwgCtrl.DrawOutput.Color = value; AwgCtrl.DrawStyle.DoEventStyle(); }
        }
        [System.ComponentModel.Description("Carrier color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Red")]
        public System.Drawing.Color Carrier { 
            get { return AwgCtrl.DrawCarrier.Color;}
            set { AwgCtrl.DrawCarrier.Color = value; AwgCtrl.DrawStyle.DoEventStyle(); }
        }
        [System.ComponentModel.Description("AM - Amplitude Modulator waveform color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Green")]
        public System.Drawing.Color AM { 
            get { return AwgCtrl.DrawAM.Color;}
            set { AwgCtrl.DrawAM.Color = value; AwgCtrl.DrawStyle.DoEventStyle(); }
        }
        [System.ComponentModel.Description("FM - Frequency Modulator waveform color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Blue")]
        public System.Drawing.Color FM { 
            get { return AwgCtrl.DrawFM.Color;} 
            set { AwgCtrl.DrawFM.Color = value; AwgCtrl.DrawStyle.DoEventStyle(); }
        }
        [System.ComponentModel.Description("Grid color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "WindowFrame")]
        public System.Drawing.Color Grid { 
            get { return AwgCtrl.DrawAxis.Color;} 
            set { AwgCtrl.DrawAxis.Color = value; AwgCtrl.DrawStyle.DoEventStyle(); }
        }
        [System.ComponentModel.Description("Foreground color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "WindowText")]
        public System.Drawing.Color Foreground { 
            get {return AwgCtrl.DrawText.Color;} 
            set {AwgCtrl.DrawText.Color = value; AwgCtrl.DrawStyle.DoEventStyle();} 
        }
        [System.ComponentModel.Description("Background color")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Window")]
        public System.Drawing.Color Background { 
            get {return AwgCtrl.DrawBack.Color;} 
            set {AwgCtrl.DrawBack.Color = value; AwgCtrl.DrawStyle.DoEventStyle();} 
        }

        [System.ComponentModel.DisplayName("Color theme")]
        [System.ComponentModel.Description("Color theme")]
        [System.ComponentModel.DefaultValue(TAwgColorTheme.System)]
        public TAwgColorTheme Color_Theme {
            // Unlike the color setters, changing the theme raises no style event from this class.
            get { return AwgCtrl.ColorTheme; }
            set { AwgCtrl.ColorTheme = value; }
        }
    }
}
