/*
 * Exposes settings of several instrument controls to a property grid through small adapter
 * classes, one per settings page. Each adapter keeps the control or channels object passed to its
 * constructor and holds no values of its own. Most getters read the matching member of that object
 * and most setters write it straight back, so an edit changes the live object at once. The time
 * position units and timebase style properties map or cast values on the way through. The
 * attributes give the grid its label, help text and default, and OpacityConverter shows
 * transparencies as percentages. OODigColors instead implements ICustomTypeDescriptor and gives
 * the grid a list of per-pin color descriptors built in its constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace Instrumentation
{
    /// <summary>
    /// Display page for a Bode plot. Every property forwards to Bode.DrawStyle, so the grid edits
    /// the plot's drawing style in place and nothing is copied.
    /// </summary>
    public class OOBodePropDisplay
    {
        /// <summary>
        /// Plot whose DrawStyle these properties read and write. It is set once by the constructor
        /// and not checked, so a null argument is accepted there and fails only when the grid first
        /// reads a property.
        /// </summary>
        private OOBode Bode;
        public OOBodePropDisplay(OOBode Bode)
        {
            this.Bode = Bode;
        }
        // Transparency of the represented waveforms
        [DefaultValue(0.1)]
        [Description("Transparency of the represented waveforms")]
        [DisplayName("Plot transparency")]
        [TypeConverter(typeof(OpacityConverter))]
        public Double Plot_Transparency
        {
            // OpacityConverter shows this double as a percentage in the grid. The default 0.1
            // appears as 10%, and typing 25% stores 0.25 in DrawStyle.Transparency.
            set
            {
                Bode.DrawStyle.Transparency = value;
            }

            // Reads DrawStyle each time rather than caching, so a transparency set elsewhere on
            // the plot shows up the next time the grid refreshes.
            get
            {
                Double Plot_Transparency = default;
                Plot_Transparency = Bode.DrawStyle.Transparency;
                return Plot_Transparency;
            }
        }
        // Thickness of the grid lines.
        [DisplayName("Grid thickness")]
        [Description("Thickness of the grid lines.")]
        [DefaultValue(1.0)]
        public Double Grid_thickness
        {
            // DefaultValue(1.0) does not initialise GridWidth. It only tells the grid which value
            // to show in normal type and which value Reset restores. Any other width is shown in
            // bold.
            get
            {
                Double Grid_thickness = default;
                Grid_thickness = Bode.DrawStyle.GridWidth;
                return Grid_thickness;
            }

            set
            {
                Bode.DrawStyle.GridWidth = value;
            }
        }
        // Thickness of the represented waveforms.
        [DisplayName("Plot thickness")]
        [DefaultValue(2.0)]
        [Description("Thickness of the represented waveforms.")]
        public Double Plot_thickness
        {
            // The grid treats 2.0 as this property's default, while the other display pages in
            // this file use 1.0 for their own plot thickness.
            get
            {
                Double Plot_thickness = default;
                Plot_thickness = Bode.DrawStyle.LineWidth;
                return Plot_thickness;
            }

            set
            {
                Bode.DrawStyle.LineWidth = value;
            }
        }
        // Plot style of the represented waveforms.
        [Description("Plot style of the represented waveforms.")]
        [DisplayName("Plot style")]
        [DefaultValue(TPlotStyle.Curve)]
        public TPlotStyle Plot_Style
        {
            // The enum value passes through unchanged, so the grid's drop-down offers every
            // TPlotStyle member, including Curve, the declared default.
            get
            {
                TPlotStyle Plot_Style = default;
                Plot_Style = Bode.DrawStyle.PlotStyle;
                return Plot_Style;
            }

            set
            {
                Bode.DrawStyle.PlotStyle = value;
            }
        }
        // Graphics optimization adjusts the balance between quality and speed
        [DisplayName("Graphics optimization")]
        [Description("Graphics optimization adjusts the balance between quality and speed")]
        [DefaultValue(TDrawOpt.Quality)]
        public TDrawOpt Graphics_Optimization
        {
            // For the Bode page the default is Quality, while the pattern and analog display pages
            // declare Balanced as theirs.
            get
            {
                TDrawOpt Graphics_Optimization = default;
                Graphics_Optimization = Bode.DrawStyle.Optimization;
                return Graphics_Optimization;
            }

            set
            {
                Bode.DrawStyle.Optimization = value;
            }
        }
        // Selects the font to be used in the plot area.
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt, style=Bold")]
        [DisplayName("Graphics font")]
        [Description("Selects the font to be used in the plot area.")]
        public Font Graphics_Font
        {
            // The default string is converted to a Font by the Font type converter, so a bold
            // 8.25pt Microsoft Sans Serif font counts as unchanged and is not bolded in the grid.
            get
            {
                Font Graphics_Font = default;
                Graphics_Font = Bode.DrawStyle.PlotFont;
                return Graphics_Font;
            }

            set
            {
                Bode.DrawStyle.PlotFont = value;
            }
        }
        // Selects the font for the toolbars
        [Description("Selects the font for the toolbars")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        [DisplayName("Toolbar font")]
        public Font Toolbar_Font
        {
            // The toolbar font goes to DrawStyle.Font, while the plot area font above goes to
            // DrawStyle.PlotFont. These are two separate members of the same style object.
            get
            {
                Font Toolbar_Font = default;
                Toolbar_Font = Bode.DrawStyle.Font;
                return Toolbar_Font;
            }

            set
            {
                Bode.DrawStyle.Font = value;
            }
        }
    }
    /// <summary>
    /// General measurement page for the same Bode object. It covers the FFT window, the minimum
    /// period count and the settle time, and each is read from and written to Bode itself rather
    /// than to its DrawStyle.
    /// </summary>
    public class OOBodePropGeneral
    {
        /// <summary>
        /// Same kind of reference as in the display page. The two pages can wrap one Bode object,
        /// and edits on either page land on that shared object.
        /// </summary>
        private OOBode Bode;
        public OOBodePropGeneral(OOBode Bode)
        {
            this.Bode = Bode;
        }
        // Type of the FFT window.\nOptions include: Rectangular, Triangular, Hamming, Hann, Cosine...
        [Description("Type of the FFT window.\nOptions include: Rectangular, Triangular, Hamming, Hann, Cosine...")]
        [DisplayName("FFT window")]
        [DefaultValue(TFftWindow.Flat_Top)]
        public TFftWindow FFT_Window
        {
            // The declared default is Flat_Top, even though the help text lists other windows
            // first. The grid bolds any window other than Flat_Top.
            get
            {
                TFftWindow FFT_Window = default;
                FFT_Window = Bode.Window;
                return FFT_Window;
            }

            set
            {
                Bode.Window = value;
            }
        }
        // Adjust the minimum number of periods to be captured.
        [DisplayName("Minimum period")]
        [DefaultValue(4)]
        [Description("Adjust the minimum number of periods to be captured.")]
        public int MinPeriod
        {
            get
            {
                int MinPeriod = default;
                MinPeriod = Bode.MinPeriod;
                return MinPeriod;
            }

            // No range check is made here: zero, negative or very large counts are passed to
            // Bode.MinPeriod exactly as typed.
            set
            {
                Bode.MinPeriod = value;
            }
        }
        // Adjust the time required for the filter to settle.\nThis time will wait after changing the frequency step and before taking the measurement.
        [DisplayName("Settle time (ms)")]
        [DefaultValue(10)]
        [Description("Adjust the time required for the filter to settle.\nThis time will wait after changing the frequency step and before taking the measurement.")]
        public int Settle
        {
            get
            {
                int Settle = default;
                Settle = Bode.Settle;
                return Settle;
            }

            // The value is in milliseconds, per the display name. Like MinPeriod, it is stored
            // without bounds, so zero or negative values reach Bode.Settle unchanged.
            set
            {
                Bode.Settle = value;
            }
        }
    }
    /// <summary>
    /// Editor options page for OOBatCtrl. Every property reads and writes bat.ctx, so that context
    /// object must exist before the grid first reads this wrapper.
    /// </summary>
    public class OOBatOptions
    {
        private OOBatCtrl bat;
        public OOBatOptions(OOBatCtrl bat)
        {
            this.bat = bat;
        }
        // Automatically suggest code.
        [DefaultValue(true)]
        [Description("Automatically suggest code.")]
        [DisplayName("Auto completion")]
        public bool AutoCompletion
        {
            // MarshalAs U1 makes the bool cross to unmanaged code as a single byte, 1 for true and
            // 0 for false. It has no effect on ordinary managed calls from the grid.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool AutoCompletion = default;
                AutoCompletion = bat.ctx.AutoCompletion;
                return AutoCompletion;
            }

            // The setter's parameter carries the same one-byte marshalling as the getter's return
            // value, so both directions agree on the bool's size.
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                bat.ctx.AutoCompletion = value;
            }
        }
        // Automatically insert tabs or spaces on a new line in such a way to replicate the initial spaces of the previous line.
        [Description("Automatically insert tabs or spaces on a new line in such a way to replicate the initial spaces of the previous line.")]
        [DefaultValue(true)]
        [DisplayName("Auto indent")]
        public bool AutoIndent
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool AutoIndent = default;
                AutoIndent = bat.ctx.AutoIndent;
                return AutoIndent;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                bat.ctx.AutoIndent = value;
            }
        }
        // Keep tab characters or replace with space.
        [DefaultValue(TTab.Insert_3_spaces)]
        [DisplayName("Tabs")]
        [Description("Keep tab characters or replace with space.")]
        public TTab Tabs
        {
            // The default is Insert_3_spaces, so the grid shows keeping tab characters as a
            // changed setting.
            get
            {
                TTab Tabs = default;
                Tabs = bat.ctx.Tabs;
                return Tabs;
            }

            set
            {
                bat.ctx.Tabs = value;
            }
        }
        // Font for the code.
        [Description("Font for the code.")]
        [DefaultValue(typeof(Font), "Courier New, 10pt")]
        [DisplayName("Font")]
        public Font _Font
        {
            // The property is named _Font, but DisplayName shows it as Font in the grid. Its
            // default, Courier New 10pt, is converted from the string in the same way as the other
            // font defaults.
            get
            {
                Font _Font = default;
                _Font = bat.ctx.Font;
                return _Font;
            }

            set
            {
                bat.ctx.Font = value;
            }
        }
    }
    // Wrapper class for colors
    public class OODigColors : ICustomTypeDescriptor
    {
        // reference to our channels object
        private OODigChannels channels;
        // inner list of properties
        private OODigPinColor[] rg;
        /// <summary>
        /// Builds one color descriptor for each bus and pin, in normal and alternate form, and
        /// stores them for GetProperties. For each channel, j = 0 adds the bus itself, then j = 1
        /// up to Pins.Count adds the pins. Each of those is added twice, for k = 0 and k = 1. A
        /// channel with 3 pins therefore gives 8 entries, and a channel whose Pins is null gives 2.
        /// </summary>
        public OODigColors(OODigChannels channels)
        {
            int i, j, k;
            byte alt;
            BindingList<OODigPinColor> pl = default;
            OODigPin pin;
            OODigPinColor pinColor = default;
            this.channels = channels;
            // The BindingList is used only as a growing buffer. Its contents are copied to a fixed
            // array at the end, once the total count is known.
            pl = new BindingList<OODigPinColor>();
            // step through each channel and add properties that describe it and its pins
            for (i = 0; i < channels.Count; i++)
            {
                // add always for the whole bus, then for each pin
                for (j = 0; j == 0 || (channels.rgChannels[i].Pins != null && j <= channels.rgChannels[i].Pins.Count); j++)
                {
                    // k = 0 gives the normal color entry and k = 1 the alternate one, so each bus
                    // or pin gets two consecutive descriptors, normal first.
                    for (k = 0; k < 2; k++)
                    {
                        if (k == 1)
                        {
                            alt = 0x1;
                        }
                        else
                        {
                            alt = 0x0;
                        }
                        // j = 0 stands for the bus itself. The loop condition lets j = 0 run even
                        // when Pins is null, so a channel without pins still adds its two bus
                        // entries.
                        if (j == 0)
                        {
                            // entire bus
                            pin = channels.rgChannels[i];
                        }
                        else
                        {
                            // Pins are taken from last to first. With 3 pins, j = 1, 2, 3 picks
                            // Pins[2], Pins[1], Pins[0], so the grid lists the highest index first
                            // after the bus.
                            pin = channels.rgChannels[i].Pins[channels.rgChannels[i].Pins.Count - j];
                        }
                        // Each descriptor gets the channels object, the owning channel and the
                        // chosen pin. For a bus entry, pin and channel are the same object, and
                        // alt carries k as a bool.
                        pinColor = new OODigPinColor(channels, channels.rgChannels[i], pin, alt != 0);
                        pl.Add(pinColor);
                    }
                }
            }
            // The list is built once. Channels or pins added after this constructor runs do not
            // appear until a new OODigColors is created.
            rg = new OODigPinColor[pl.Count];
            pl.CopyTo(rg, 0);
        }
        #region ICustomTypeDescriptorImpl
        /// <summary>
        /// These members pass noCustomTypeDesc as true, so TypeDescriptor reads this class by
        /// reflection instead of calling back into these same methods and recursing.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            AttributeCollection GetAttributes = default;
            GetAttributes = TypeDescriptor.GetAttributes(this, true);
            return GetAttributes;
        }
        public string GetClassName()
        {
            string GetClassName = default;
            GetClassName = TypeDescriptor.GetClassName(this, true);
            return GetClassName;
        }

        public string GetComponentName()
        {
            string GetComponentName = default;
            GetComponentName = TypeDescriptor.GetComponentName(this, true);
            return GetComponentName;
        }
        public TypeConverter GetConverter()
        {
            TypeConverter GetConverter = default;
            GetConverter = TypeDescriptor.GetConverter(this, true);
            return GetConverter;
        }
        public EventDescriptor GetDefaultEvent()
        {
            EventDescriptor GetDefaultEvent = default;
            GetDefaultEvent = TypeDescriptor.GetDefaultEvent(this, true);
            return GetDefaultEvent;
        }
        public PropertyDescriptor GetDefaultProperty()
        {
            PropertyDescriptor GetDefaultProperty = default;
            GetDefaultProperty = TypeDescriptor.GetDefaultProperty(this, true);
            return GetDefaultProperty;
        }

        public object GetEditor(Type t)
        {
            object GetEditor = default;
            GetEditor = TypeDescriptor.GetEditor(this, t, true);
            return GetEditor;
        }
        public EventDescriptorCollection GetEvents(Attribute[] t)
        {
            EventDescriptorCollection GetEvents = default;
            GetEvents = TypeDescriptor.GetEvents(this, t, true);
            return GetEvents;
        }

        public EventDescriptorCollection GetEvents()
        {
            EventDescriptorCollection GetEvents = default;
            GetEvents = TypeDescriptor.GetEvents(this, true);
            return GetEvents;
        }
        /// <summary>
        /// This overload ignores the attribute filter t and wraps the descriptors built in the
        /// constructor. The overload without arguments still returns the reflected public members
        /// of the class, so the two overloads give different lists.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] t)
        {
            PropertyDescriptorCollection GetProperties = default;
            GetProperties = new PropertyDescriptorCollection(rg);
            return GetProperties;
        }

        /// <summary>
        /// Returns the reflected property set, which does not contain the per-pin color descriptors
        /// returned by the filtered overload.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection GetProperties = default;
            GetProperties = TypeDescriptor.GetProperties(this, true);
            return GetProperties;
        }
        /// <summary>
        /// Every descriptor from GetProperties is reported as owned by this wrapper, so the grid
        /// passes this object as the component when it reads or sets a pin color.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            object GetPropertyOwner = default;
            GetPropertyOwner = this;
            return GetPropertyOwner;
        }
        /// <summary>
        /// Returns an empty string, so wherever the grid shows this object as a value, it shows no
        /// text instead of the type name.
        /// </summary>
        public override string ToString()
        {
            string ToString = default;
            ToString = "";
            return ToString;
        }
        #endregion
    }
    // Wrapper class for colors
    public class OODigColor
    {
        // reference to our channels object
        private OODigChannels channels;
        /// <summary>
        /// Color settings shared by all channels. The two selection colors call DoEventColor after
        /// storing the new value. Grid, foreground and background only set the Color of DrawGrid,
        /// DrawFore and DrawBack.
        /// </summary>
        public OODigColor(OODigChannels channels)
        {
            this.channels = channels;
        }
        // Color mode
        [Description("Color mode")]
        [DefaultValue(TColorMode.Alternating)]
        [DisplayName("Color mode")]
        public TColorMode Color_Mode
        {
            get
            {
                TColorMode Color_Mode = default;
                Color_Mode = channels.ColorMode;
                return Color_Mode;
            }

            set
            {
                channels.ColorMode = value;
            }
        }
        // Selection foreground color
        [DisplayName("Selection foreground")]
        [Description("Selection foreground color")]
        [DefaultValue(typeof(Color), "HighlightText")]
        public Color SelectionFore
        {
            get
            {
                Color SelectionFore = default;
                SelectionFore = channels.SelectionForeColor;
                return SelectionFore;
            }

            // The value is stored before DoEventColor runs, so whatever that call does sees the
            // new selection foreground color.
            set
            {
                channels.SelectionForeColor = value;
                channels.DoEventColor();
            }
        }
        // Selection background color
        [DisplayName("Selection background")]
        [DefaultValue(typeof(Color), "Highlight")]
        [Description("Selection background color")]
        public Color SelectionBack
        {
            get
            {
                Color SelectionBack = default;
                SelectionBack = channels.SelectionBackColor;
                return SelectionBack;
            }

            // Same order as the foreground: store the back color first, then call DoEventColor.
            set
            {
                channels.SelectionBackColor = value;
                channels.DoEventColor();
            }
        }
        // Grid color
        [DefaultValue(typeof(Color), "WindowFrame")]
        [Description("Grid color")]
        [DisplayName("Grid")]
        public Color Grid
        {
            get
            {
                Color Grid = default;
                Grid = channels.DrawGrid.Color;
                return Grid;
            }

            // Unlike the selection colors, no DoEventColor call follows here. The new color is
            // written into the Color of the DrawGrid object.
            set
            {
                channels.DrawGrid.Color = value;
            }
        }
        // Foreground color
        [Description("Foreground color")]
        [DisplayName("Foreground")]
        [DefaultValue(typeof(Color), "WindowText")]
        public Color Fore
        {
            get
            {
                Color Fore = default;
                Fore = channels.DrawFore.Color;
                return Fore;
            }

            // Writes DrawFore.Color in place. The DrawFore object itself is kept, only its color
            // changes.
            set
            {
                channels.DrawFore.Color = value;
            }
        }
        // Background color
        [Description("Background color")]
        [DefaultValue(typeof(Color), "Window")]
        [DisplayName("Background")]
        public Color Background
        {
            get
            {
                Color Background = default;
                Background = channels.DrawBack.Color;
                return Background;
            }

            set
            {
                channels.DrawBack.Color = value;
            }
        }
        // Color theme
        [DefaultValue(TColorTheme.System)]
        [DisplayName("Color theme")]
        [Description("Color theme")]
        public TColorTheme Color_Theme
        {
            get
            {
                TColorTheme Color_Theme = default;
                Color_Theme = channels.ColorTheme;
                return Color_Theme;
            }

            // Only the ColorTheme member is written here. Any effect the theme has on the
            // individual colors above happens inside the channels object.
            set
            {
                channels.ColorTheme = value;
            }
        }
    }
    // Wrapper class for colors
    public class OODigColori
    {
        // reference to our channels object
        private OODigChannels channels;
        /// <summary>
        /// Colors used for alternating mode. Both setters store IntForeColor or IntBackColor and
        /// then call DoEventColor, in the same order as the selection colors on OODigColor.
        /// </summary>
        public OODigColori(OODigChannels channels)
        {
            this.channels = channels;
        }

        // AlternatingFore color
        [DisplayName("Alternating foreground")]
        [Description("Alternating foreground color")]
        [DefaultValue(typeof(Color), "InfoText")]
        public Color AlternatingFore
        {
            get
            {
                Color AlternatingFore = default;
                AlternatingFore = channels.IntForeColor;
                return AlternatingFore;
            }

            set
            {
                channels.IntForeColor = value;
                channels.DoEventColor();
            }
        }

        // AleternatingBackground color
        [Description("Alternating background color")]
        [DisplayName("Alternating background")]
        [DefaultValue(typeof(Color), "Info")]
        public Color AleternatingBackground
        {
            // The property name spells Aleternating as it stands, while the grid shows the
            // DisplayName "Alternating background".
            get
            {
                Color AleternatingBackground = default;
                AleternatingBackground = channels.IntBackColor;
                return AleternatingBackground;
            }

            set
            {
                channels.IntBackColor = value;
                channels.DoEventColor();
            }
        }
    }
    /// <summary>
    /// Display page for the pattern control. It works like the Bode display page but goes through
    /// ctrl.Channels.DrawStyle, and ctrl.Channels is read again on every access.
    /// </summary>
    public class OOPatDisplay
    {
        private OOPatCtrl ctrl;
        public OOPatDisplay(OOPatCtrl ctrl)
        {
            this.ctrl = ctrl;
        }
        // Thickness of the grid lines.
        [DefaultValue(1.0)]
        [DisplayName("Grid thickness")]
        [Description("Thickness of the grid lines.")]
        public Double Grid_thickness
        {
            get
            {
                Double Grid_thickness = default;
                Grid_thickness = ctrl.Channels.DrawStyle.GridWidth;
                return Grid_thickness;
            }

            set
            {
                ctrl.Channels.DrawStyle.GridWidth = value;
            }
        }
        // Thickness of the represented waveforms.
        [DisplayName("Plot thickness")]
        [Description("Thickness of the represented waveforms.")]
        [DefaultValue(1.0)]
        public Double Plot_thickness
        {
            get
            {
                Double Plot_thickness = default;
                Plot_thickness = ctrl.Channels.DrawStyle.LineWidth;
                return Plot_thickness;
            }

            set
            {
                ctrl.Channels.DrawStyle.LineWidth = value;
            }
        }
        // Graphics optimization adjusts the balance between quality and speed.
        [Description("Graphics optimization adjusts the balance between quality and speed.")]
        [DisplayName("Graphics optimization")]
        [DefaultValue(TDrawOpt.Balanced)]
        public TDrawOpt Graphics_Optimization
        {
            // The default here is Balanced, unlike the Bode display page, which declares Quality.
            get
            {
                TDrawOpt Graphics_Optimization = default;
                Graphics_Optimization = ctrl.Channels.DrawStyle.Optimization;
                return Graphics_Optimization;
            }

            set
            {
                ctrl.Channels.DrawStyle.Optimization = value;
            }
        }
        // Font for the graphics
        [Description("Font for the graphics")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        [DisplayName("Graphics font")]
        public Font Graphics_Font
        {
            // Plot font and toolbar font below go to separate DrawStyle members, PlotFont and
            // Font, and share the same default string.
            get
            {
                Font Graphics_Font = default;
                Graphics_Font = ctrl.Channels.DrawStyle.PlotFont;
                return Graphics_Font;
            }

            set
            {
                ctrl.Channels.DrawStyle.PlotFont = value;
            }
        }
        // Font for the toolbars
        [DisplayName("Toolbar font")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        [Description("Font for the toolbars")]
        public Font Toolbar_Font
        {
            get
            {
                Font Toolbar_Font = default;
                Toolbar_Font = ctrl.Channels.DrawStyle.Font;
                return Toolbar_Font;
            }

            set
            {
                ctrl.Channels.DrawStyle.Font = value;
            }
        }
    }
    /// <summary>
    /// Display page for the analog control. Besides the shared style settings it has pushpin
    /// defaults, selection transparency, the time position units and the timebase style. All of
    /// them are reached through ctrl.Channels.
    /// </summary>
    public class OOAnaDisplay
    {
        private OOAnaCtrl ctrl;
        public OOAnaDisplay(OOAnaCtrl ctrl)
        {
            this.ctrl = ctrl;
        }
        // Default option for pushpin auto hide
        [DefaultValue(false)]
        [DisplayName("PushPin auto hide")]
        [Description("Default option for pushpin auto hide")]
        public bool PushPinAutoHide
        {
            // Same one-byte bool marshalling as the other flag properties. The value is
            // DrawStyle.PushPinAutoHide, with false as the grid default.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool PushPinAutoHide = default;
                PushPinAutoHide = ctrl.Channels.DrawStyle.PushPinAutoHide;
                return PushPinAutoHide;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                ctrl.Channels.DrawStyle.PushPinAutoHide = value;
            }
        }
        // Default option for pushpin auto size
        [DisplayName("PushPin auto size")]
        [DefaultValue(true)]
        [Description("Default option for pushpin auto size")]
        public bool PushPinAutoSize
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool PushPinAutoSize = default;
                PushPinAutoSize = ctrl.Channels.DrawStyle.PushPinAutoSize;
                return PushPinAutoSize;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                ctrl.Channels.DrawStyle.PushPinAutoSize = value;
            }
        }
        // Sets the selection rectangle transparency.
        [TypeConverter(typeof(OpacityConverter))]
        [DefaultValue(0.5)]
        [DisplayName("Selection transparency")]
        [Description("Sets the selection rectangle transparency.")]
        public double Selection_Transparency
        {
            // OpacityConverter shows this as a percentage, so the default 0.5 appears as 50%. The
            // value is stored as DrawStyle.ZoomTransparency.
            set
            {
                ctrl.Channels.DrawStyle.ZoomTransparency = value;
            }

            get
            {
                Double Selection_Transparency = default;
                Selection_Transparency = ctrl.Channels.DrawStyle.ZoomTransparency;
                return Selection_Transparency;
            }
        }
        // Thickness of the grid lines.
        [Description("Thickness of the grid lines.")]
        [DisplayName("Grid thickness")]
        [DefaultValue(1.0)]
        public Double Grid_thickness
        {
            get
            {
                Double Grid_thickness = default;
                Grid_thickness = ctrl.Channels.DrawStyle.GridWidth;
                return Grid_thickness;
            }

            set
            {
                ctrl.Channels.DrawStyle.GridWidth = value;
            }
        }
        // Thickness of the represented waveforms.
        [Description("Thickness of the represented waveforms.")]
        [DefaultValue(1.0)]
        [DisplayName("Plot thickness")]
        public Double Plot_thickness
        {
            get
            {
                Double Plot_thickness = default;
                Plot_thickness = ctrl.Channels.DrawStyle.LineWidth;
                return Plot_thickness;
            }

            set
            {
                ctrl.Channels.DrawStyle.LineWidth = value;
            }
        }
        // Plot style of the represented waveforms.
        [DefaultValue(TDigPlotStyle.Ramp)]
        [DisplayName("Plot style")]
        [Description("Plot style of the represented waveforms.")]
        public TDigPlotStyle Plot_Style
        {
            // This page uses the TDigPlotStyle enum and DrawStyle.DigPlotStyle, with Ramp as
            // default. The Bode page uses TPlotStyle and PlotStyle instead.
            get
            {
                TDigPlotStyle Plot_Style = default;
                Plot_Style = ctrl.Channels.DrawStyle.DigPlotStyle;
                return Plot_Style;
            }

            set
            {
                ctrl.Channels.DrawStyle.DigPlotStyle = value;
            }
        }
        // Graphics optimization adjusts the balance between quality and speed.
        [DefaultValue(TDrawOpt.Balanced)]
        [DisplayName("Graphics optimization")]
        [Description("Graphics optimization adjusts the balance between quality and speed.")]
        public TDrawOpt Graphics_Optimization
        {
            get
            {
                TDrawOpt Graphics_Optimization = default;
                Graphics_Optimization = ctrl.Channels.DrawStyle.Optimization;
                return Graphics_Optimization;
            }

            set
            {
                ctrl.Channels.DrawStyle.Optimization = value;
            }
        }
        // Time position units: time or division.
        [Description("Time position units: time or division.")]
        [DisplayName("Time position units")]
        [DefaultValue(TTimePosStyle.Time)]
        public TTimePosStyle TimePos_Units
        {
            get
            {
                TTimePosStyle TimePos_Units = default;
                // TimePosition is cast through object, so the compiler accepts the cast whatever
                // its declared type. At run time it must really be an OODigTimePosition, or an
                // InvalidCastException is thrown. DivMode true maps to Division and false maps to
                // Time.
                if (((OODigTimePosition)(object)ctrl.Channels.TimePosition).DivMode)
                {
                    TimePos_Units = TTimePosStyle.Division;
                }
                else
                {
                    TimePos_Units = TTimePosStyle.Time;
                }

                return TimePos_Units;
            }

            set
            {
                byte DivMode = default;
                // Only Division sets DivMode. Time, or any other number cast to the enum, clears
                // it, so reading the value back after an undefined value was set gives Time.
                if (value == TTimePosStyle.Division)
                {
                    DivMode = 0x1;
                }
                else
                {
                    DivMode = 0x0;
                }
                ((OODigTimePosition)(object)ctrl.Channels.TimePosition).DivMode = DivMode != 0;
            }
        }
        // Timebase style
        [DefaultValue(TRangeStyle.PerDivision)]
        [DisplayName("Timebase style")]
        [Description("Timebase style")]
        public TRangeStyle Timebase_Style
        {
            get
            {
                TRangeStyle Timebase_Style = default;
                // The timebase stores a TValueStyle, and this cast converts by the underlying
                // number. A TRangeStyle member reads back under its own name only if TValueStyle
                // uses the same number, and numbers with no matching name pass through unchanged.
                Timebase_Style = (TRangeStyle)ctrl.Channels.TimeBase.Style;
                return Timebase_Style;
            }

            set
            {
                // The reverse cast also goes by number, so choosing PerDivision writes whichever
                // TValueStyle member shares its underlying value.
                ctrl.Channels.TimeBase.Style = (TValueStyle)value;
            }
        }
        // Font for the graphics
        [DisplayName("Graphics font")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        [Description("Font for the graphics")]
        public Font Graphics_Font
        {
            get
            {
                Font Graphics_Font = default;
                Graphics_Font = ctrl.Channels.DrawStyle.PlotFont;
                return Graphics_Font;
            }

            set
            {
                ctrl.Channels.DrawStyle.PlotFont = value;
            }
        }
        // Font for the toolbars
        [Description("Font for the toolbars")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        [DisplayName("Toolbar font")]
        public Font Toolbar_Font
        {
            get
            {
                Font Toolbar_Font = default;
                Toolbar_Font = ctrl.Channels.DrawStyle.Font;
                return Toolbar_Font;
            }

            set
            {
                ctrl.Channels.DrawStyle.Font = value;
            }
        }
    }
    /// <summary>
    /// Acquisition page for the analog control. It reaches three objects: the trigger beep lives in
    /// ctrl.Channels.DrawStyle, noise and buffer count in ctrl.Buffers, and the delays and auto
    /// timeout in ctrl.Trigger.
    /// </summary>
    public class OOAnaAcq
    {
        private OOAnaCtrl ctrl;
        public OOAnaAcq(OOAnaCtrl ctrl)
        {
            this.ctrl = ctrl;
        }
        // Play the sound of a beep through the PC speaker on triggered acquisition.
        [DisplayName("Trigger beep")]
        [Description("Play the sound of a beep through the PC speaker on triggered acquisition.")]
        [DefaultValue(false)]
        public bool Trigger_Beep
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool Trigger_Beep = default;
                // The beep flag is stored with the drawing style, not with the trigger, even
                // though it concerns triggered acquisition.
                Trigger_Beep = ctrl.Channels.DrawStyle.TriggerBeep;
                return Trigger_Beep;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                ctrl.Channels.DrawStyle.TriggerBeep = value;
            }
        }
        // Use half of the device buffer to store noise.
        [DefaultValue(true)]
        [Description("Use half of the device buffer to store noise.")]
        [DisplayName("Noise")]
        public bool Noise
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool Noise = default;
                // The grid default is true, so turning noise storage off is shown as a changed
                // setting.
                Noise = ctrl.Buffers.Noise;
                return Noise;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                ctrl.Buffers.Noise = value;
            }
        }
        // Acquisition delay (ms) for scan-screen and scan-shift modes.
        [DefaultValue(10)]
        [Description("Acquisition delay (ms) for scan-screen and scan-shift modes.")]
        [DisplayName("Scan delay")]
        public int Scan_Delay
        {
            get
            {
                int Scan_Delay = default;
                // Scan delay and acquisition delay are separate Trigger members, ScanInterval and
                // AcqInterval. Both are in milliseconds with a default of 10.
                Scan_Delay = ctrl.Trigger.ScanInterval;
                return Scan_Delay;
            }

            set
            {
                ctrl.Trigger.ScanInterval = value;
            }
        }
        // Acquisition delay (ms) for repeated mode.
        [DisplayName("Acquisition delay")]
        [Description("Acquisition delay (ms) for repeated mode.")]
        [DefaultValue(10)]
        public int Acquisition_Delay
        {
            get
            {
                int Acquisition_Delay = default;
                Acquisition_Delay = ctrl.Trigger.AcqInterval;
                return Acquisition_Delay;
            }

            set
            {
                ctrl.Trigger.AcqInterval = value;
            }
        }
        // Automatic trigger timeout expressed in seconds.
        [DefaultValue(2.0)]
        [DisplayName("Auto trigger timeout")]
        [Description("Automatic trigger timeout expressed in seconds.")]
        public Double AutoTriggerTimeout
        {
            get
            {
                Double AutoTriggerTimeout = default;
                // Unlike the two delays, this value is in seconds and is a double, so the default
                // 2.0 means two seconds and fractions such as 0.5 are kept.
                AutoTriggerTimeout = ctrl.Trigger.AutoTimeout;
                return AutoTriggerTimeout;
            }

            set
            {
                ctrl.Trigger.AutoTimeout = value;
            }
        }
        // Number of PC buffers
        [Description("Number of PC buffers")]
        [DisplayName("Number of buffers")]
        [DefaultValue(100)]
        public int Number_Of_Buffers
        {
            get
            {
                int Number_Of_Buffers = default;
                Number_Of_Buffers = ctrl.Buffers.Count;
                return Number_Of_Buffers;
            }

            set
            {
                // The count is written to Buffers.Count as typed, with no bound applied here. The
                // grid bolds any count other than 100.
                ctrl.Buffers.Count = value;
            }
        }
    }
}
