/*
 * Exposes the spectrum control's settings to a PropertyGrid through small adapter classes that
 * each hold an OOSpectrum and forward their properties to its Conf settings, its Rate or its
 * ColorTheme. Channel colours appear as an expandable list: OOSpectrumPropColorss builds one
 * OOSpectrumPropColor for each entry of Ctrl.Channel, and each descriptor reads and writes that
 * channel's Draw.Color directly. The grid, foreground and background setters call DoEventStyle
 * after storing the colour, while the channel colour setter raises no event of its own.
 */
using System;

using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.ComponentModel.Design;

namespace Instrumentation
{
	public class OOSpectrumPropColor: PropertyDescriptor {
		public OOSpectrum Ctrl;
		/// <summary>
		/// Edits go to this channel object itself, not to an index into the control's channel
		/// array.
		/// </summary>
		public OOSpectrumChannel Channel;
		/// <summary>
		/// The channel's Name at construction becomes the displayed label; renaming the channel
		/// later does not relabel this entry.
		/// </summary>
		public OOSpectrumPropColor( OOSpectrum Ctrl, OOSpectrumChannel Channel ) : base( Channel.Name, null) {
			this.Ctrl= Ctrl; this.Channel = Channel; 
			}

        public override Type ComponentType { 
			// Reports the descriptor's own type rather than the owner's.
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

		public override object GetValue( object o )
			{ return Channel.Draw.Color; }

        public override void SetValue( object o, object v )
			{
			// Only exact Color values are stored; anything else leaves the channel unchanged, and
			// no event is raised in either case.
			if( v.GetType() == typeof( Color ) )
				Channel.Draw.Color= (Color)v;
			}

        public override void ResetValue( object o )
			{
		 	// Reset restores the channel's colorDef through SetValue, so the same type check
		 	// applies.
		 	SetValue( null, Channel.Draw.colorDef );
			}
        public override bool CanResetValue( object o )
			{ return true; }
        /// <summary>
        /// False keeps the grid from showing the colour as changed from a default.
        /// </summary>
        public override bool ShouldSerializeValue( object o )
			{ return false; }
		}

	public class OOSpectrumPropColors {
		OOSpectrum Ctrl;

		OOSpectrumPropColorss rgColor;

		public OOSpectrumPropColors( OOSpectrum Ctrl ) {
		   // The list is built from the control's channels as they are now; channels added later
		   // need a new OOSpectrumPropColors.
		   rgColor = new OOSpectrumPropColorss( Ctrl );
		   this.Ctrl = Ctrl;
			}
    
		[DisplayName("Channels")]
		[Description("Channels")]
		[TypeConverter( typeof( ExpandableObjectConverter ) )] 
		public OOSpectrumPropColorss Colors { 
			get { return rgColor; }
			}

		/// <summary>
		/// Grid, Foreground and Background carry no DisplayName, so the grid labels them by their
		/// property names.
		/// </summary>
		[Description("Grid")]
		[DefaultValue( typeof( Color ), "WindowFrame" )]
		public Color Grid {
			get { return Ctrl.Conf.DrawAxis.Color; }
         		set { 
				 Ctrl.Conf.DrawAxis.Color = value; 
				 Ctrl.Conf.DrawStyle.DoEventStyle();
				 }
	     	}

		[Description("Foreground Color")]
		[DefaultValue( typeof( Color ), "WindowText" )]
		public Color Foreground {
			get { return Ctrl.Conf.DrawText.Color; }
         		set { 
				 Ctrl.Conf.DrawText.Color = value; 
				 Ctrl.Conf.DrawStyle.DoEventStyle();
				 }
	     	}

		[Description("Background Color")]
        [DefaultValue( typeof( Color ), "Window" )]
        public Color Background {
			get { return Ctrl.Conf.DrawBack.Color; }
         		set { 
				 Ctrl.Conf.DrawBack.Color = value; 
				 Ctrl.Conf.DrawStyle.DoEventStyle();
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

	public class OOSpectrumPropDisplay {
		OOSpectrum Ctrl;

		public OOSpectrumPropDisplay( OOSpectrum Ctrl ) 
			{ this.Ctrl = Ctrl; }

		[DisplayName("Plot transparency")]
		[Description("Transparency of the represented waveforms")]
		[TypeConverter(typeof( OpacityConverter ))]
	   	[DefaultValue( 0.1 ) ]
		public double Plot_Transparency {
			// OpacityConverter shows this double as a percentage, so 0.1 reads as 10%.
			set {  Ctrl.Conf.DrawStyle.Transparency = value; }
			get { return Ctrl.Conf.DrawStyle.Transparency; }
     			}

        [DisplayName("Grid thickness")]
		[Description("Thickness of the grid lines.")]
	   	[DefaultValue(1.0) ]
		public double Grid_thickness {
			get { return Ctrl.Conf.DrawStyle.GridWidth; }
			set { Ctrl.Conf.DrawStyle.GridWidth= value; }
        		}

        [DisplayName("Plot thickness")]
		[Description("Thickness of the represented waveforms.")]
	   	[DefaultValue(1.0)]
		public double Plot_thickness {
			get { return Ctrl.Conf.DrawStyle.LineWidth; }
			set { Ctrl.Conf.DrawStyle.LineWidth = value; }
        		}

        [DisplayName("Plot style")]
		[DefaultValue( TPlotStyle.Curve )]
		[Description("Plot style of the represented waveforms.")]
	   	public TPlotStyle Plot_Style {
			get { return Ctrl.Conf.DrawStyle.PlotStyle; }
         	set { Ctrl.Conf.DrawStyle.PlotStyle = value; }
			}

		[DisplayName("Graphics optimization")]
		[DefaultValue( TDrawOpt.Quality )]
		[Description("Graphics optimization adjusts the balance between quality and speed")]
	   	public TDrawOpt Graphics_Optimization {
			get { return Ctrl.Conf.DrawStyle.Optimization; }
			set { Ctrl.Conf.DrawStyle.Optimization = value; }
			}

		[DisplayName("Graphics font")]
		[Description("Selects the font to be used in the plot area.")]
		[DefaultValue( typeof( Font ), "Microsoft Sans Serif, 8.25pt, style=Bold" )]
	   	public Font Graphics_Font {
			get { return Ctrl.Conf.DrawStyle.PlotFont; }
         		set { Ctrl.Conf.DrawStyle.PlotFont = value; }
	     	}

		[DisplayName("Toolbar font")]
		[Description("Selects the font for the toolbars")]
		[DefaultValue( typeof( Font ), "Microsoft Sans Serif, 8.25pt")]
	   	public Font Toolbar_Font {
			get { return Ctrl.Conf.DrawStyle.Font; }
         		set { Ctrl.Conf.DrawStyle.Font = value; }
	     	}
		}

	public class OOSpectrumPropGeneral {
		OOSpectrum Ctrl;

		public OOSpectrumPropGeneral( OOSpectrum Ctrl ) 
			{ this.Ctrl = Ctrl; }

       	[DisplayName("Sampling Mode")]
		[Description("Acquisition sampling mode.")]
	   	[DefaultValue( TTrigFilter.Decimate )]
		public TTrigFilter SamplingMode {
			// The setter passes the mode to Conf with no check or change event here.
			get { return Ctrl.Conf.Sampling; }
			set { Ctrl.Conf.Sampling = value; }
        		}				 

       	[DisplayName("Default Window")]
		[Description("Default window function when adding new channels.")]
	   	[DefaultValue( TSpectrumWindow.Hann )]
		public TSpectrumWindow Default_Window {
			get { return Ctrl.Conf.DefWindow; }
			set { Ctrl.Conf.DefWindow = value; }
        		}				 

		[DisplayName("Acquisition delay")]
		[Description("Acquisition delay (ms) for repeated mode.")]
		[DefaultValue( 10 )]
		public int Acquisition_Delay {
			// The delay is stored in the control's Rate; the setter passes the value through
			// unchanged, with no range check.
			get { return Ctrl.Rate; }
			set { Ctrl.Rate = value; }
        		}
		}

	/// <summary>
	/// The trace colours as one expandable list: a colour descriptor per trace.
	/// </summary>
	public class OOSpectrumPropColorss: ICustomTypeDescriptor {
		OOSpectrum Ctrl;
		OOSpectrumPropColor[] rg;

		public OOSpectrumPropColorss( OOSpectrum Ctrl ) {
			this.Ctrl = Ctrl;
			// The array length matches Ctrl.Channel at construction, with one descriptor per
			// channel in the same order.
			this.rg = new OOSpectrumPropColor[ Ctrl.Channel.Length ];
			for( int i = 0; i < rg.Length; i++ )
				rg[i] = new OOSpectrumPropColor( Ctrl, Ctrl.Channel[i] );
			}

		/// <summary>
		/// These members defer to TypeDescriptor with noCustomTypeDesc set to true, giving the
		/// default reflection-based answers without calling back into this class.
		/// </summary>
		public virtual AttributeCollection GetAttributes() { 
			return TypeDescriptor.GetAttributes( this, true );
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
		/// Ignores the attribute filter and returns the channel descriptors; the expandable
		/// converter on Colors reaches them through this overload.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties( Attribute[] t ) {	
			return new PropertyDescriptorCollection( rg );
			}

		/// <summary>
		/// Returns the reflected members, not the channel descriptors.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties() {	
			return TypeDescriptor.GetProperties( this, true );
			}

		/// <summary>
		/// The channel descriptors ignore their component argument, so this instance serves as
		/// owner.
		/// </summary>
		public virtual object GetPropertyOwner( PropertyDescriptor pd ) { 
			return this; 
			}

		/// <summary>
		/// Blank text keeps the collapsed Channels row from showing the class name.
		/// </summary>
		public override string ToString() { 
			return "";
			}
		}
	}
