/*
 * Wraps plot and acquisition objects in classes whose attributed properties a property browser can
 * show and edit; each getter and setter forwards straight to the wrapped object's draw-style,
 * color or acquisition fields, so no value is stored here. Per-channel colors are offered as a
 * dynamic list: a custom type descriptor hands out one PropertyDescriptor per channel, and each
 * descriptor reads and writes that channel's Color. The channel count and, for the power case, the
 * channel names are read from unmanaged memory at OOControl.instinfo. Color changes are followed
 * by DrawStyle.DoEventStyle() so the owner can redraw.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Drawing.Design;



namespace Instrumentation
{
    /// <summary>
    /// Browsable view of an OOAwgControls drawing style; every property reads or writes
    /// AwgCtrl.DrawStyle directly.
    /// </summary>
    public class OOAwgPropDisplay
    {
        /// <summary>
        /// Target of every getter and setter; it must be non-null before the grid reads any
        /// property.
        /// </summary>
        private OOAwgControls AwgCtrl;

        public OOAwgPropDisplay(OOAwgControls AwgCtrl)
        {
            this.AwgCtrl = AwgCtrl;
        }

        /// <summary>
        /// OpacityConverter shows the double as a percentage, so the default 0.1 appears as 10%.
        /// DefaultValue lets the browser offer Reset and show non-default values in bold.
        /// </summary>
        [Description("Transparency of the represented waveforms")]
        [DisplayName("Plot transparency")]
        [DefaultValue(0.1)]
        [TypeConverterAttribute(typeof(OpacityConverter))]
        public Double Plot_Transparency
        {
            get
            {
                Double Value;

                Value = AwgCtrl.DrawStyle.Transparency;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.Transparency = value;
            }
        }

        [Description("Thickness of the grid lines.")]
        [DisplayName("Grid thickness")]
        [DefaultValue(1d)]
        public Double Grid_thickness
        {
            get
            {
                Double Value;

                Value = AwgCtrl.DrawStyle.GridWidth;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.GridWidth = value;
            }
        }

        [Description("Thickness of the represented waveforms.")]
        [DisplayName("Plot thickness")]
        [DefaultValue(2d)]
        public Double Plot_thickness
        {
            get
            {
                Double Value;

                Value = AwgCtrl.DrawStyle.LineWidth;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.LineWidth = value;
            }
        }

        [Description("Plot style of the represented waveforms.")]
        [DisplayName("Plot style")]
        [DefaultValue(TPlotStyle.Curve)]
        public TPlotStyle Plot_Style
        {
            get
            {
                TPlotStyle Value;

                Value = AwgCtrl.DrawStyle.PlotStyle;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.PlotStyle = value;
            }
        }
      
        /// <summary>
        /// The enum value is stored as-is; how it trades quality against speed is up to the
        /// DrawStyle code.
        /// </summary>
        [Description("Graphics optimization adjusts the balance between quality and speed")]
        [DisplayName("Graphics optimization")]
        [DefaultValue(TDrawOpt.Quality)]
        public TDrawOpt Graphics_Optimization
        {
            get
            {
                TDrawOpt Value;

                Value = AwgCtrl.DrawStyle.Optimization;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.Optimization = value;
            }
        }

        /// <summary>
        /// The default is a string that the Font type converter parses into a Font; reset applies
        /// the DefaultValue only when the current font differs from that parsed one.
        /// </summary>
        [Description("Selects the font to be used in the plot area.")]
        [DisplayName("Graphics font")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt, style=Bold")]
        public Font Graphics_Font
        {
            get
            {
                Font Value;

                Value = AwgCtrl.DrawStyle.PlotFont;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.PlotFont = value;
            }
        }

        /// <summary>
        /// This default is 8.25pt regular, while the power display's toolbar font default is 9pt
        /// bold.
        /// </summary>
        [Description("Selects the font for the toolbars")]
        [DisplayName("Toolbar font")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        public Font Toolbar_Font
        {
            get
            {
                Font Value;

                Value = AwgCtrl.DrawStyle.Font;

                return Value;
            }
            set
            {
                AwgCtrl.DrawStyle.Font = value;
            }
        }

        
    }

    /// <summary>
    /// Dynamic property for one power channel's color, identified by position idx in PwrAcq.Draw.
    /// Its display name comes from unmanaged memory rather than from a declared property.
    /// </summary>
    public class OOPwrPropColor: System.ComponentModel.PropertyDescriptor
    {
        /// <summary>
        /// Holds the channel draw objects and the style object whose event is raised on change.
        /// </summary>
        public OOPwrAcq PwrAcq;
        /// <summary>
        /// Zero-based channel index; it must be a valid index into PwrAcq.Draw.
        /// </summary>
        public int idx;

        /// <summary>
        /// The name is a null-terminated 8-bit string read with new String(sbyte*) at offset 784
        /// plus idx times 1340 from instinfo, so consecutive channels are 1340 bytes apart. For
        /// example, idx 2 reads at offset 784 + 2680 = 3464. No attributes are passed, so the row
        /// has no description or category.
        /// </summary>
        public unsafe OOPwrPropColor(OOPwrAcq PwrAcq, int idx)
            : base((new String((System.SByte*)OOControl.instinfo + 784 + idx * 1340)), null)
        {
            this.PwrAcq = PwrAcq;
            this.idx = idx;
        }

        /// <summary>
        /// Editable, so the grid opens the Color editor and calls SetValue.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                Boolean Value = false;

                return Value;
            }
        }

        public override Type PropertyType
        {
            get
            {
                Type Value;
                Value = typeof(Color);

                return Value;
            }
        }

        /// <summary>
        /// Reports the descriptor's own type rather than the component's type.
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                Type Value;

                Value = this.GetType();

                return Value;
            }
        }

        /// <summary>
        /// Defers to the base lookup, which finds the editor registered for PropertyType Color.
        /// </summary>
        public override object GetEditor(Type editorBaseType)
        {
            Object Value;

            Value = base.GetEditor(editorBaseType);

            return Value;
        }

        /// <summary>
        /// Ignores o and reads through the stored PwrAcq and idx; the Color struct is boxed for the
        /// grid.
        /// </summary>
        public override object GetValue(object o)
        {
            Object Value;

            Value = PwrAcq.Draw[idx].Color;

            return Value;
        }

        /// <summary>
        /// Ignores o as well, so ResetValue can pass null for it.
        /// </summary>
        public override void SetValue(object o, object v)
        {
            

            // An exact type check: any value that is not a Color leaves the channel unchanged and
            // raises no event.
            if (v.GetType() == typeof(Color))
            {
                Boolean fChanged;

                // The change is computed before the assignment because afterwards the two values
                // would always be equal.
                fChanged = PwrAcq.Draw[idx].Color != (Color)v;

                PwrAcq.Draw[idx].Color = (Color)v;

                // Setting the same color again raises no style event, so repeated reset or
                // re-selection does not trigger a redraw.
                if (fChanged)
                {
                    PwrAcq.DrawStyle.DoEventStyle();
                }
            }
        }

        /// <summary>
        /// The default is taken from DrawTextV.colorDef of the same draw entry. It is routed
        /// through SetValue so the type check and change-only event apply.
        /// </summary>
        public override void ResetValue(object o)
        {
            SetValue(null, PwrAcq.Draw[idx].DrawTextV.colorDef);
        }

        /// <summary>
        /// Reset is always offered, even when the color already equals its default.
        /// </summary>
        public override Boolean CanResetValue(object o)
        {
            Boolean fCanReset = true;

            return fCanReset;
        }

        /// <summary>
        /// Returning false keeps these rows from being shown as modified and from being persisted
        /// as set values.
        /// </summary>
        public override Boolean ShouldSerializeValue(object o)
        {
            Boolean Value = false;

            return Value;
        }

    } /* OOPwrPropColor */

    /// <summary>
    /// Type descriptor that makes the grid list the per-channel color descriptors as child rows.
    /// Most members delegate to TypeDescriptor with noCustomTypeDesc true, which skips this
    /// interface and so avoids recursing back into it.
    /// </summary>
    public class OOPwrPropColorss : ICustomTypeDescriptor
    {
        OOPwrAcq PwrAcq;
        /// <summary>
        /// Built once in the constructor; later changes to the channel count are not picked up.
        /// </summary>
        OOPwrPropColor[] rg;

        public unsafe OOPwrPropColorss(OOPwrAcq PwrAcq)
        {
            this.PwrAcq = PwrAcq;

            // The count is the byte at offset 2 of instinfo, so it ranges from 0 to 255. A value
            // of 0 yields an empty array and no channel rows.
            rg = new OOPwrPropColor[*((byte*)OOControl.instinfo + 2)];

            for (int i = 0; i < rg.Length; i++)
            {
                rg[i] = new OOPwrPropColor(PwrAcq, i);
            }
        }

        /// <summary>
        /// Uses the reflected attributes of this class rather than custom ones.
        /// </summary>
        public virtual AttributeCollection GetAttributes()
        {
            AttributeCollection Attr;

            Attr = TypeDescriptor.GetAttributes(this, true);
            return Attr;
        }

        public virtual string GetClassName()
        {
            string Name;

            Name = TypeDescriptor.GetClassName(this, true);

            return Name;
        }

        public virtual string GetComponentName()
        {
            string Name;

            Name = TypeDescriptor.GetComponentName(this, true);

            return Name;
        }

        public virtual TypeConverter GetConverter()
        {
            TypeConverter Converter;

            Converter = TypeDescriptor.GetConverter(this, true);

            return Converter;
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            EventDescriptor Event;

            Event = TypeDescriptor.GetDefaultEvent(this, true);

            return Event;
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            PropertyDescriptor Prop;

            Prop = TypeDescriptor.GetDefaultProperty(this, true);

            return Prop;
        }

        public virtual object GetEditor(Type t)
        {
            object Value;

            Value = TypeDescriptor.GetEditor(this, t, true);

            return Value;
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] t)
        {
            EventDescriptorCollection Collection;

            Collection = TypeDescriptor.GetEvents(this, t, true);

            return Collection;
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            EventDescriptorCollection Collection;

            Collection = TypeDescriptor.GetEvents(this, true);

            return Collection;
        }

        /// <summary>
        /// Ignores the attribute filter and always returns all channel descriptors; this is the
        /// overload that the expandable row's converter uses to list children.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] t)
        {
            PropertyDescriptorCollection Collection;

            Collection = new PropertyDescriptorCollection(rg);

            return Collection;
        }

        /// <summary>
        /// Without attributes it returns the class's reflected properties, not the channel
        /// descriptors.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection Collection;

            Collection = TypeDescriptor.GetProperties(this, true);

            return Collection;
        }

        /// <summary>
        /// Returns this object as the owner, which the grid passes back as o to GetValue and
        /// SetValue; the descriptors ignore it anyway.
        /// </summary>
        public virtual Object GetPropertyOwner(PropertyDescriptor pd)
        {
            Object Owner;

            Owner = this;

            return Owner;
        }

        /// <summary>
        /// The empty string is the text shown beside the collapsed Channels row.
        /// </summary>
        public override String ToString()
        {
            String Address;

            Address = "";

            return Address;
        }


    } /* OOPwrPropColors */

    /// <summary>
    /// Color page for a power acquisition: an expandable Channels node plus grid, foreground,
    /// background and theme settings.
    /// </summary>
    public class OOPwrPropColors
    {
        private OOPwrAcq PwrAcq;
        OOPwrPropColorss rgColor;

        public OOPwrPropColors(OOPwrAcq PwrAcq)
        {
            this.PwrAcq = PwrAcq;

            // The channel descriptors are created once, using the channel count read at this
            // moment.
            rgColor = new OOPwrPropColorss(PwrAcq);
        }

        /// <summary>
        /// ExpandableObjectConverter makes the row expand into the descriptors returned by
        /// OOPwrPropColorss.GetProperties.
        /// </summary>
        [Description("Channels")]
        [DisplayName("Channels")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OOPwrPropColorss Colors
        {
            get
            {
                OOPwrPropColorss Value;

                Value = rgColor;

                return Value;
            }
        }

        /// <summary>
        /// Defaults are named system colors, so Reset follows the current Windows palette.
        /// </summary>
        [Description("Grid Color")]
        [DisplayName("Grid")]
        [DefaultValue(typeof(Color), "WindowFrame")]
        public Color Grid
        {
            get
            {
                Color Value;

                Value = PwrAcq.DrawAxis.Color;

                return Value;
            }
            // Unlike the channel descriptors, this setter raises the style event even when the
            // color is unchanged.
            set
            {
                PwrAcq.DrawAxis.Color = value;
                PwrAcq.DrawStyle.DoEventStyle();
            }
        }

        [Description("Foreground Color")]
        [DisplayName("Foreground")]
        [DefaultValue(typeof(Color), "WindowText")]
        public Color Foreground
        {
            get
            {
                Color Value;

                Value = PwrAcq.DrawText.Color;

                return Value;
            }
            set
            {
                PwrAcq.DrawText.Color = value;
                PwrAcq.DrawStyle.DoEventStyle();
            }
        }

        [Description("Background Color")]
        [DisplayName("Background")]
        [DefaultValue(typeof(Color), "Window")]
        public Color Background
        {
            get
            {
                Color Value;

                Value = PwrAcq.DrawBack.Color;

                return Value;
            }
            set
            {
                PwrAcq.DrawBack.Color = value;
                PwrAcq.DrawStyle.DoEventStyle();
            }
        }

        /// <summary>
        /// The theme is only assigned; this setter raises no style event itself.
        /// </summary>
        [Description("Color theme consists of a set of colors.")]
        [DefaultValue(TPwrColorTheme.System)]
        [DisplayName("Color theme")]
        public TPwrColorTheme Color_Theme
        {
            get
            {
                TPwrColorTheme Value;

                Value = PwrAcq.ColorTheme;

                return Value;
            }
            set
            {
                PwrAcq.ColorTheme = value;
            }
        }
    }

    /// <summary>
    /// Same display settings as OOAwgPropDisplay, but forwarding to PwrAcq.DrawStyle. Its toolbar
    /// font default differs.
    /// </summary>
    public class OOPwrPropDisplay
    {
        private OOPwrAcq PwrAcq;

        public OOPwrPropDisplay(OOPwrAcq PwrAcq)
        {
            this.PwrAcq = PwrAcq;
        }
        
        /// <summary>
        /// OpacityConverter shows the double as a percentage, so the default 0.1 appears as 10%.
        /// </summary>
        [Description("Transparency of the represented waveforms")]
        [DisplayName("Plot transparency")]
        [TypeConverter(typeof(OpacityConverter))]
        [DefaultValue(0.1)]
        public Double Plot_Transparency
        {
            get
            {
                Double Value;

                Value = PwrAcq.DrawStyle.Transparency;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.Transparency = value;
            }
        }

        [Description("Thickness of the grid lines.")]
        [DisplayName("Grid thickness")]
        [DefaultValue(1d)]
        public Double Grid_Width
        {
            get
            {
                Double Value;

                Value = PwrAcq.DrawStyle.GridWidth;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.GridWidth = value;
            }
        }

        [Description("Thickness of the represented waveforms.")]
        [DisplayName("Plot thickness")]
        [DefaultValue(2d)]
        public Double Plot_Width
        {
            get
            {
                Double Value;

                Value = PwrAcq.DrawStyle.LineWidth;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.LineWidth = value;
            }
        }

        [Description("Plot style of the represented waveforms.")]
        [DisplayName("Plot style")]
        [DefaultValue(TPlotStyle.Curve)]
        public TPlotStyle Plot_Style
        {
            get
            {
                TPlotStyle Value;

                Value = PwrAcq.DrawStyle.PlotStyle;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.PlotStyle = value;
            }
        }

        [Description("Graphics optimization adjusts the balance between quality and speed")]
        [DisplayName("Graphics optimization")]
        [DefaultValue(TDrawOpt.Quality)]
        public TDrawOpt Graphics_Optimization
        {
            get
            {
                TDrawOpt Value;

                Value = PwrAcq.DrawStyle.Optimization;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.Optimization = value;
            }
        }

        [Description("Font for the graphics")]
        [DisplayName("Graphics font")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt, style=Bold")]
        public Font Graphics_Font
        {
            get
            {
                Font Value;

                Value = PwrAcq.DrawStyle.PlotFont;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.PlotFont = value;
            }
        }

        /// <summary>
        /// The default is 9pt bold, unlike the 8.25pt regular font in the AWG view.
        /// </summary>
        [Description("Font for the toolbars")]
        [DisplayName("Toolbar font")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 9pt, style=Bold")]
        public Font Toolbar_Font
        {
            get
            {
                Font Value;

                Value = PwrAcq.DrawStyle.Font;

                return Value;
            }
            set
            {
                PwrAcq.DrawStyle.Font = value;
            }
        }
    }


    /// <summary>
    /// Acquisition timing settings, forwarded to PwrAcq.
    /// </summary>
    public class OOPwrProp
    {
        private OOPwrAcq PwrAcq;

        public OOPwrProp(OOPwrAcq PwrAcq)
        {
            this.PwrAcq = PwrAcq;
        }

        /// <summary>
        /// The value is passed through unchecked, so zero or negative input reaches AcqInterval as
        /// is.
        /// </summary>
        [Description("Acquisition interval expressed in milliseconds (ms)")]
        [DisplayName("Acquisition interval")]
        [DefaultValue(1000)]
        public Int32 Acquisition_Interval
        {
            get
            {
                Int32 Value;

                Value = PwrAcq.AcqInterval;

                return Value;
            }
            set
            {
                PwrAcq.AcqInterval = value;
            }
        }

        /// <summary>
        /// The getter reports ArchiveTime, which the setter clamps to at least 10 seconds.
        /// </summary>
        [Description("Default history time expressed in seconds")]
        [DisplayName("History time")]
        [DefaultValue(60)]
        public Int32 History_Time
        {
            get
            {
                Int32 Value;

                Value = PwrAcq.ArchiveTime;

                return Value;
            }
            set
            {
                // Input below 10 is raised to 10: 5 or -3 stores 10, while 10 and 60 are kept.
                // Other code may still set ArchiveTime lower directly.
                if (value < 10)
                {
                    value = 10;
                }
                PwrAcq.ArchiveTime = value;
            }
        }


    } /* OOPwrProp */



    /// <summary>
    /// Dynamic color property for one Bode channel. Unlike the power version, it holds the channel
    /// object itself rather than an index.
    /// </summary>
    public class OOBodePropColor : PropertyDescriptor
    {
        public OOBode Bode;
        public OOBodeChannel Channel;

        /// <summary>
        /// The grid label is the channel's Name at construction time; renaming the channel later
        /// does not change it.
        /// </summary>
        public OOBodePropColor(OOBode Bode, OOBodeChannel Channel)
            : base(Channel.Name, null)
        {
            this.Bode = Bode;
            this.Channel = Channel;
        }

        public override Type PropertyType
        {
            get
            {
                Type value;
                value = typeof(Color);

                return value;
            }
        }

        public override Boolean IsReadOnly
        {
            get
            {
                Boolean Value = false;

                return Value;
            }
        }

        public override Type ComponentType
        {
            get
            {
                Type Value;

                Value = this.GetType();

                return Value;
            }
        }

        public override object GetEditor(Type editorBaseType)
        {
            Object Value;

            Value = base.GetEditor(editorBaseType);

            return Value;
        }

        /// <summary>
        /// Reads Channel.Draw.Color and ignores o.
        /// </summary>
        public override Object GetValue(object o)
        {
            Object Value;

            Value = Channel.Draw.Color;

            return Value;
        }

        /// <summary>
        /// Same pattern as the power channel: only Color values are applied, and DoEventStyle runs
        /// only when the color actually changes.
        /// </summary>
        public override void SetValue(object o, object v)
        {
            if (v.GetType() == typeof(Color))
            {
                Boolean fChanged;

                fChanged = Channel.Draw.Color != (Color)v;

                Channel.Draw.Color = (Color)v;

                if (fChanged)
                {
                    Bode.DrawStyle.DoEventStyle();
                }
            }
        }

        /// <summary>
        /// Uses Channel.Draw.colorDef as the default and goes through SetValue, so resetting an
        /// unchanged color raises no event.
        /// </summary>
        public override void ResetValue(object o)
        {
            SetValue(null, Channel.Draw.colorDef);
        }

        public override Boolean CanResetValue(object o)
        {
            Boolean fCanReset = true;

            return fCanReset;
        }

        /// <summary>
        /// Returning false keeps channel colors from being shown as modified and from being
        /// persisted as set values.
        /// </summary>
        public override Boolean ShouldSerializeValue(object o)
        {
            Boolean Value = false;

            return Value;
        }

    } /* OOBodePropColor */

    /// <summary>
    /// Type descriptor listing one color descriptor per Bode channel; its delegation pattern
    /// matches OOPwrPropColorss.
    /// </summary>
    public class OOBodePropColorss : ICustomTypeDescriptor
    {
        OOBode Bode;
        OOBodePropColor[] rg;

        public unsafe OOBodePropColorss(OOBode Bode)
        {
            this.Bode = Bode;

            // The count is the first byte of instinfo, not the offset-2 byte used by the power
            // version. Bode.Channel must have at least that many entries, or the loop fails on
            // indexing.
            rg = new OOBodePropColor[*(byte*)OOControl.instinfo];

            for (int i = 0; i < rg.Length; i++)
            {
                // Each descriptor keeps a reference to the channel object, so it follows later
                // changes to that channel's Draw color.
                rg[i] = new OOBodePropColor(Bode, Bode.Channel[i]);
            }
        }

        public virtual AttributeCollection GetAttributes()
        {
            AttributeCollection Attr;

            Attr = TypeDescriptor.GetAttributes(this, true);
            return Attr;
        }

        public virtual string GetClassName()
        {
            string Name;

            Name = TypeDescriptor.GetClassName(this, true);

            return Name;
        }

        public virtual string GetComponentName()
        {
            string Name;

            Name = TypeDescriptor.GetComponentName(this, true);

            return Name;
        }

        public virtual TypeConverter GetConverter()
        {
            TypeConverter Converter;

            Converter = TypeDescriptor.GetConverter(this, true);

            return Converter;
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            EventDescriptor Event;

            Event = TypeDescriptor.GetDefaultEvent(this, true);

            return Event;
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            PropertyDescriptor Prop;

            Prop = TypeDescriptor.GetDefaultProperty(this, true);

            return Prop;
        }

        public virtual object GetEditor(Type t)
        {
            object Value;

            Value = TypeDescriptor.GetEditor(this, t, true);

            return Value;
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] t)
        {
            EventDescriptorCollection Collection;

            Collection = TypeDescriptor.GetEvents(this, t, true);

            return Collection;
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            EventDescriptorCollection Collection;

            Collection = TypeDescriptor.GetEvents(this, true);

            return Collection;
        }

        /// <summary>
        /// Returns all channel descriptors regardless of the attribute filter; this is what the
        /// Channels row expands into.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] t)
        {
            PropertyDescriptorCollection Collection;

            Collection = new PropertyDescriptorCollection(rg);

            return Collection;
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection Collection;

            Collection = TypeDescriptor.GetProperties(this, true);

            return Collection;
        }

        /// <summary>
        /// Returns this object; the descriptors ignore the owner they receive.
        /// </summary>
        public virtual Object GetPropertyOwner(PropertyDescriptor pd)
        {
            Object Owner;

            Owner = this;

            return Owner;
        }

        /// <summary>
        /// Returns an empty string, so the collapsed Channels row shows no value text.
        /// </summary>
        public override String ToString()
        {
            String Address;

            Address = "";

            return Address;
        }
    } /* OOBodePropColors */

    /// <summary>
    /// Color page for a Bode plot, mirroring OOPwrPropColors but using the Bode theme enum.
    /// </summary>
    public class OOBodePropColors
    {
        private OOBode Bode;
        OOBodePropColorss rgColor;

        /// <summary>
        /// rgColor is built from the parameter, so it does not matter that this.Bode is assigned
        /// afterwards.
        /// </summary>
        public OOBodePropColors(OOBode Bode)
        {
            rgColor = new OOBodePropColorss(Bode);

            this.Bode = Bode;
        }

        [Description("Channels")]
        [DisplayName("Channels")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OOBodePropColorss Colors
        {
            get
            {
                OOBodePropColorss Value;

                Value = rgColor;

                return Value;
            }
        }

        /// <summary>
        /// Without DisplayName the grid labels these rows with the property names Grid, Foreground
        /// and Background.
        /// </summary>
        [Description("Grid")]
        [DefaultValue(typeof(Color), "WindowFrame")]
        public Color Grid
        {
            get
            {
                Color Value;

                Value = Bode.DrawAxis.Color;

                return Value;
            }
            // This setter raises the style event on every assignment, whether or not the color
            // changed.
            set
            {
                Bode.DrawAxis.Color = value;
                Bode.DrawStyle.DoEventStyle();
            }
        }

        [Description("Foreground Color")]
        [DefaultValue(typeof(Color), "WindowText")]
        public Color Foreground
        {
            get
            {
                Color Value;

                Value = Bode.DrawText.Color;

                return Value;
            }
            set
            {
                Bode.DrawText.Color = value;
                Bode.DrawStyle.DoEventStyle();
            }
        }

        [Description("Background Color")]
        [DefaultValue(typeof(Color), "Window")]
        public Color Background
        {
            get
            {
                Color Value;

                Value = Bode.DrawBack.Color;

                return Value;
            }
            set
            {
                Bode.DrawBack.Color = value;
                Bode.DrawStyle.DoEventStyle();
            }
        }

        /// <summary>
        /// The theme is only assigned; this setter raises no style event itself.
        /// </summary>
        [Description("Color theme")]
        [DefaultValue(TColorTheme.System)]
        [DisplayName("Color theme")]
        public TColorTheme Color_Theme
        {
            get
            {
                TColorTheme Value;

                Value = Bode.ColorTheme;

                return Value;
            }
            set
            {
                Bode.ColorTheme = value;
            }
        }
    }
}
