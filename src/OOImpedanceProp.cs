/*
 * Exposes an OOImpedance control's settings to a property grid through small adapter objects that
 * hold only a reference to the control and read or write its fields directly, so edits take effect
 * at once. The display and general wrappers forward each property to Ctrl.DrawStyle or to Ctrl
 * itself. Colors go through OOImpedancePropColors, whose Colors property is a custom type
 * descriptor that supplies one PropertyDescriptor per channel draw in Ctrl.Conf.Draws. The color
 * setters call Ctrl.DrawStyle.DoEventStyle after changing a color.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel; 
using System.Drawing.Design;

namespace Instrumentation
{
    /// <summary>
    /// Drawing settings for the grid; every property forwards to Ctrl.DrawStyle, so reads and
    /// writes act on the control's live style and nothing is copied here.
    /// </summary>
    public class OOImpedancePropDisplay
    {
        OOImpedance Ctrl;

        public OOImpedancePropDisplay(OOImpedance Ctrl)
        {
            this.Ctrl = Ctrl;
        }
        /// <summary>
        /// OpacityConverter shows this double as a percentage in the grid; DefaultValue only
        /// decides bolding and what Reset restores.
        /// </summary>
        [DefaultValue(0.1)]
        [TypeConverter(typeof(OpacityConverter))]
        [Description("Transparency of the represented waveforms")]
        [DisplayName("Plot transparency")]
        public double Plot_Transparency { 
            set {
                Ctrl.DrawStyle.Transparency = value;
            }
            get {
                return Ctrl.DrawStyle.Transparency;
            }
        }
        [Description("Thickness of the grid lines.")]
        [DefaultValue(1.0)]
        [DisplayName("Grid thickness")]
        public double Grid_thickness
        {
            get {
                return Ctrl.DrawStyle.GridWidth;
            }
            set {
                Ctrl.DrawStyle.GridWidth = value;
            }
        }
        [DisplayName("Plot thickness")]
        [Description("Thickness of the represented waveforms.")]
        [DefaultValue(2.0)]
        public double Plot_thickness
        {
            get {
                return Ctrl.DrawStyle.LineWidth;
            }
            set {
                Ctrl.DrawStyle.LineWidth = value;
            }
        }
        [Description("Plot style of the represented waveforms.")]
        [DefaultValue(TPlotStyle.Curve)]
        [DisplayName("Plot style")]
        public TPlotStyle Plot_Style
        {
            get {
                return Ctrl.DrawStyle.PlotStyle;
            }
            set {
                Ctrl.DrawStyle.PlotStyle = value;
            }
        }
        [Description("Graphics optimization adjusts the balance between quality and speed")]
        [DisplayName("Graphics optimization")]
        [DefaultValue(TDrawOpt.Quality)]
        public TDrawOpt Graphics_Optimization
        {
            get {
                return Ctrl.DrawStyle.Optimization;
            }
            set {
                Ctrl.DrawStyle.Optimization = value;
            }
        }
        /// <summary>
        /// The string default is parsed through Font's TypeConverter; the grid compares the current
        /// font against it to decide whether the value shows as changed.
        /// </summary>
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt, style=Bold")]
        [Description("Selects the font to be used in the plot area.")]
        [DisplayName("Graphics font")]
        public Font Graphics_Font
        {
            get {
                return Ctrl.DrawStyle.PlotFont;
            }
            set {
                Ctrl.DrawStyle.PlotFont = value;
            }
        }
        [Description("Selects the font for the toolbars")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt")]
        [DisplayName("Toolbar font")]
        public Font Toolbar_Font
        {
            get {
                return Ctrl.DrawStyle.Font;
            }
            set {
                Ctrl.DrawStyle.Font = value;
            }
        }
    }

    /// <summary>
    /// Acquisition settings forwarded straight to the control; no range checks are made here, so
    /// any bounds on these values are left to OOImpedance.
    /// </summary>
    public class OOImpedancePropGeneral
    {
        OOImpedance Ctrl;
        public OOImpedancePropGeneral(OOImpedance Ctrl)
        {
            this.Ctrl = Ctrl;
        }
        [Description("Adjust the minimum number of periods to be captured.")]
        [DisplayName("Minimum period")]
        [DefaultValue(4)]
        public int MinPeriod
        {
            get { return Ctrl.MinPeriod; }
            set { Ctrl.MinPeriod = value; }
        }
        [DisplayName("Settle time (ms)")]
        [DefaultValue(10)]
        [Description("Adjust the time required for the filter to settle.\nThis time will wait after changing the frequency step and before taking the measurement.")]
        public int Settle { 
            get { return Ctrl.Settle; } 
            set { Ctrl.Settle = value; }
        }
    }
	/// <summary>
	/// Descriptor for one channel's color, bound to a single OODraw, so the grid edits Draw.Color
	/// rather than a property on a component object.
	/// </summary>
	public class OOImpedancePropColor: PropertyDescriptor {
		public OOImpedance Ctrl;
		public OODraw Draw;

		public OOImpedancePropColor( OOImpedance Ctrl, string szName, OODraw Draw ) : base( szName, null ) {
			this.Ctrl= Ctrl; this.Draw = Draw; 
			}

        /// <summary>
        /// Returns the descriptor's own type; the component argument is ignored by GetValue and
        /// SetValue anyway.
        /// </summary>
        public override Type ComponentType { 
			get { return this.GetType(); } 
			}
        public override bool IsReadOnly { 
			get { return false; }
			}
        public override Type PropertyType { 
			get { return typeof( Color ); } 
			}
       
        public override object GetEditor( Type editorBaseType )
      		{
      		return base.GetEditor( editorBaseType );
      		}

		/// <summary>
		/// The object argument is ignored; the value always comes from the bound Draw.
		/// </summary>
		public override object GetValue( object o )
			{ return Draw.Color; }

        /// <summary>
        /// Only a Color is applied; a value of any other type is dropped without error.
        /// </summary>
        public override void SetValue( object o, object v )
			{
			if( v.GetType() == typeof( Color ) ) {
				// Compared before assigning so that DoEventStyle fires only on a real change, e.g.
				// setting Red over Red triggers no restyle.
				bool bChanged = Draw.Color != (Color)v;

				Draw.Color= (Color)v;
				if( bChanged ) {
					 Ctrl.DrawStyle.DoEventStyle();
					}
			   }	
			}

        public override void ResetValue( object o )
			{
		 	// Passes Draw.colorDef through SetValue so a reset also raises the style event; null
		 	// is acceptable as the component because SetValue ignores it.
		 	SetValue( null, Draw.colorDef );
			}
        public override bool CanResetValue( object o )
			{ return true; }
        /// <summary>
        /// Returning false means the grid never shows these colors as modified and designer
        /// serialization skips them.
        /// </summary>
        public override bool ShouldSerializeValue( object o )
			{ return false; }
		}

     /// <summary>
     /// Custom descriptor that lets the grid expand a set of per-channel colors; apart from the
     /// properties, each member delegates to TypeDescriptor's reflection-based lookup.
     /// </summary>
     public class OOImpedancePropColorss: ICustomTypeDescriptor {
		OOImpedance Ctrl;
		OOImpedancePropColor[] rg;

		public OOImpedancePropColorss( OOImpedance Ctrl ) {
			this.Ctrl = Ctrl;
			// Needs at least four draws; the labels map by index: 0 Value, 1 Phase, 2 Imag, 3
			// Real.
			this.rg = new OOImpedancePropColor[ Ctrl.Conf.Draws.Length ];
			rg[0] = new OOImpedancePropColor(  Ctrl, "Value", Ctrl.Conf.Draws[0] );
			rg[1] = new OOImpedancePropColor(  Ctrl, "Phase", Ctrl.Conf.Draws[1] );
			rg[2] = new OOImpedancePropColor(  Ctrl, "Imag", Ctrl.Conf.Draws[2] );
			rg[3] = new OOImpedancePropColor(  Ctrl, "Real", Ctrl.Conf.Draws[3] );
			}
	
		public virtual AttributeCollection GetAttributes() { 
			// Passing true makes TypeDescriptor use reflection instead of calling back into this
			// ICustomTypeDescriptor, which would recurse.
			AttributeCollection properties = TypeDescriptor.GetAttributes( this, true );	    
			return properties;
			}

		public virtual string GetClassName() { 
			return TypeDescriptor.GetClassName( this, true ); 
			}

		public virtual string GetComponentName() { 
			return TypeDescriptor.GetComponentName( this, true ); 
			}

		public virtual TypeConverter GetConverter() { 
			return TypeDescriptor.GetConverter( this, true ); 
			}

		public virtual EventDescriptor GetDefaultEvent() { 
			return TypeDescriptor.GetDefaultEvent( this, true ); 
			}

		public virtual PropertyDescriptor GetDefaultProperty() { 
			return TypeDescriptor.GetDefaultProperty( this, true ); 
			}

		public virtual object GetEditor( Type t ) { 
			return TypeDescriptor.GetEditor( this, t, true ); 
			}

		public virtual EventDescriptorCollection GetEvents( Attribute[] t ) { 
			return TypeDescriptor.GetEvents( this, t, true ); 
			}

		public virtual EventDescriptorCollection GetEvents() { 
			return TypeDescriptor.GetEvents( this, true ); 
			}
	
		/// <summary>
		/// The filtered overload returns the channel descriptors and ignores the attribute filter;
		/// each call wraps the same descriptor instances in a new collection.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties( Attribute[] t ) {	
			PropertyDescriptorCollection properties = new PropertyDescriptorCollection( rg );	    
			return properties;
			}
	
		/// <summary>
		/// The unfiltered overload returns this class's reflected properties, not the channel
		/// colors, so the two overloads give different sets.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties() {	
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( this, true );	    
			return properties;
			}
	
		/// <summary>
		/// The channel descriptors do not use the owner, so returning this is enough.
		/// </summary>
		public virtual object GetPropertyOwner( PropertyDescriptor pd ) { 
			return this; 
			}
	
		/// <summary>
		/// An empty string keeps the value text of the expandable Channels row blank.
		/// </summary>
		public override string ToString() { 
			return "";
			}
    	}

	/// <summary>
	/// Top-level color page: it holds the channel color descriptor and forwards the fixed grid,
	/// text and background colors to the control's draw objects.
	/// </summary>
	public class OOImpedancePropColors {
		OOImpedance Ctrl;

		/// <summary>
		/// Created once in the constructor, so every read of Colors returns the same descriptor
		/// instance.
		/// </summary>
		OOImpedancePropColorss rgColor;

		public OOImpedancePropColors( OOImpedance Ctrl ) {
		   rgColor = new OOImpedancePropColorss( Ctrl );
		   this.Ctrl = Ctrl;
			}
    
		[DisplayName("Channels")]
		[Description("Channels")]
		[TypeConverter( typeof( ExpandableObjectConverter ) )] 
		public OOImpedancePropColorss Colors { 
			get { return rgColor; }
			}

		[Description("Grid")]
		[DefaultValue( typeof( Color ), "WindowFrame" )]
		public Color Grid {
			get { return Ctrl.DrawAxis.Color; }
         		// Unlike the channel colors, this setter raises DoEventStyle on every assignment,
         		// even when the color is unchanged.
         		set { 
				 Ctrl.DrawAxis.Color = value; 
				 Ctrl.DrawStyle.DoEventStyle();
				 }
	     	}

		[Description("Foreground Color")]
		[DefaultValue( typeof( Color ), "WindowText" )]
		public Color Foreground {
			get { return Ctrl.DrawText.Color; }
         		set { 
				 Ctrl.DrawText.Color = value; 
				 Ctrl.DrawStyle.DoEventStyle();
				 }
	     	}

		[Description("Background Color")]
			[DefaultValue( typeof( Color ), "Window" )]
			public Color Background {
			get { return Ctrl.DrawBack.Color; }
         		set { 
				 Ctrl.DrawBack.Color = value; 
				 Ctrl.DrawStyle.DoEventStyle();
				 }
	     	}	 

		[DisplayName("Color theme")]
		[Description("Color theme")]
		[DefaultValue( TColorTheme.System )]
		public TColorTheme Color_Theme {
			get { return Ctrl.ColorTheme; }
			set { Ctrl.ColorTheme = value; }
         	}

		}
}
