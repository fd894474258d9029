/*
 * Exposes the meter control's settings to a PropertyGrid through small adapter objects: OOMtrProp,
 * OOMtrPropDisplay and OOMtrPropColors each hold an OOMtrCtrl and forward their properties to it,
 * while the attributes give the names, descriptions and defaults the grid uses for display and
 * Reset. Channel colours come from a DataGridView: OOMtrPropColorss builds one OOMtrPropColor
 * descriptor per row and hands them to the grid as its child properties. Each descriptor reads and
 * writes the back colour of its row's colColor cell. Colour setters call DoEventStyle or
 * DoEventColor on the control after the new value is stored.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	/// <summary>
	/// Presents the rows of a DataGridView as a set of colour properties; the descriptors are made
	/// once, so rows added or removed later are not reflected until a new instance is built.
	/// </summary>
	public class OOMtrPropColorss: ICustomTypeDescriptor {
		DataGridView dgv;
		OOMtrPropColor[] rg;

		public OOMtrPropColorss(OOMtrCtrl Ctrl, DataGridView dgv ) {
			this.dgv = dgv;
			// Sized from RowCount at construction; each row's first cell must hold a non-null
			// value, because OOMtrPropColor takes its display name from it.
			this.rg = new OOMtrPropColor[ dgv.RowCount ];
			for( int i = 0; i < rg.Length; i++ )
				rg[i] = new OOMtrPropColor(  Ctrl, dgv, i );
			}
	
		/// <summary>
		/// These members defer to TypeDescriptor with noCustomTypeDesc set to true, which gives the
		/// default reflection-based answers without calling back into this class.
		/// </summary>
		public virtual AttributeCollection GetAttributes() { 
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
		/// Ignores the attribute filter and returns the row descriptors; an expandable converter
		/// asks for properties through this overload, so these become the entries listed under
		/// Channels.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties( Attribute[] t ) {	
			PropertyDescriptorCollection properties = new PropertyDescriptorCollection( rg );	    
			return properties;
			}
	
		/// <summary>
		/// Unlike the filtered overload, this returns the class's reflected members, not the row
		/// descriptors.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties() {	
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( this, true );	    
			return properties;
			}
	
		/// <summary>
		/// The row descriptors ignore their component argument, so returning this instance is
		/// enough.
		/// </summary>
		public virtual object GetPropertyOwner( PropertyDescriptor pd ) { 
			return this; 
			}
	
		/// <summary>
		/// An empty string leaves the collapsed Channels entry blank instead of showing the type
		/// name.
		/// </summary>
		public override string ToString() { 
			return "";
			}
    	}

	public class OOMtrPropColors {
		OOMtrCtrl Ctrl;

		OOMtrPropColorss rgColor;

		public OOMtrPropColors( OOMtrCtrl Ctrl, DataGridView dgv ) {
		   this.Ctrl = Ctrl;
      	   rgColor = new OOMtrPropColorss( Ctrl, dgv );
			}

		/// <summary>
		/// Expandable, so the grid lists one colour entry per row under this heading.
		/// </summary>
		[DisplayName("Channels")]
		[Description("Channels")]
		[TypeConverter( typeof( ExpandableObjectConverter ) )] 
		public OOMtrPropColorss Colors { 
			get { return rgColor; }
			}

		[DisplayName("Grid")]
		[Description("Grid Color")]
		[DefaultValue( typeof( Color ), "WindowFrame" )]
		public Color Grid {
			get { return Ctrl.DrawAxis.Color; }
         	set { 
				 // Each colour setter stores the value first and only then calls DoEventStyle, so
				 // the signal goes out with the new colour already in place.
				 Ctrl.DrawAxis.Color = value; 
				 Ctrl.DrawStyle.DoEventStyle();
				 }
	     	}

		[DisplayName("Foreground")]
		[Description("Foreground Color")]
		[DefaultValue( typeof( Color ), "WindowText" )]
		public Color Foreground {
			get { return Ctrl.DrawText.Color; }
         		set { 
				 Ctrl.DrawText.Color = value; 
				 Ctrl.DrawStyle.DoEventStyle();
				 }
	     	}

		[DisplayName("Background")]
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
		[Description("Color theme consists of a set of colors.")]
		[DefaultValue( TColorTheme.System )]
		public TColorTheme Color_Theme {
			// The theme goes straight to the control, without a DoEventStyle call here.
			get { return Ctrl.ColorTheme; }
			set { Ctrl.ColorTheme = value; }
         	}

		}

  	public class OOMtrPropDisplay {
		OOMtrCtrl Ctrl;

		public OOMtrPropDisplay( OOMtrCtrl Ctrl ) 
			{ this.Ctrl = Ctrl; }

		/// <summary>
		/// OpacityConverter shows this double as a percentage, so the default 0.1 appears as 10%.
		/// </summary>
		[DisplayName("Plot transparency")]
		[Description("Transparency of the represented waveforms")]
		[DefaultValue( 0.1 ) ]
		[TypeConverter(typeof( OpacityConverter ))]
		public double Plot_Transparency {
			set {  Ctrl.DrawStyle.Transparency = value; }
			get { return Ctrl.DrawStyle.Transparency; }
     			}

		[DisplayName("Grid thickness")]
		[Description("Thickness of the grid lines.")]
		[DefaultValue(1.0) ]
		public double Grid_Width {
			get { return Ctrl.DrawStyle.GridWidth; }
			set { Ctrl.DrawStyle.GridWidth= value; }
        		}

		[DisplayName("Plot thickness")]
		[Description("Thickness of the represented waveforms.")]
		[DefaultValue(2.0)]
		public double Plot_Width {
			get { return Ctrl.DrawStyle.LineWidth; }
			set { Ctrl.DrawStyle.LineWidth = value; }
        		}

		[DisplayName("Plot style")]
		[DefaultValue( TPlotStyle.Curve )]
		[Description("Plot style of the represented waveforms.")]
		public TPlotStyle Plot_Style {
			get { return Ctrl.DrawStyle.PlotStyle; }
         		set { Ctrl.DrawStyle.PlotStyle = value; }
			}

		[Description("Graphics optimization adjusts the balance between quality and speed")]
		[DefaultValue( TDrawOpt.Quality )]
		[DisplayName("Graphics optimization")]
		public TDrawOpt Graphics_Optimization {
			get { return Ctrl.DrawStyle.Optimization; }
			set { Ctrl.DrawStyle.Optimization = value; }
			}

		[DisplayName("Graphics font")]
		[DefaultValue( typeof( Font ), "Microsoft Sans Serif, 8.25pt, style=Bold" )]
		[Description("Font for the graphics")]
		public Font Graphics_Font {
			get { return Ctrl.DrawStyle.PlotFont; }
         		set { Ctrl.DrawStyle.PlotFont = value; }
	     	}

		[DisplayName("Grid font")]
		[DefaultValue( typeof( Font ), "Microsoft Sans Serif, 12pt, style=Bold")]
		[Description("Font for the toolbars")]
		public Font Toolbar_Font {
			get { return Ctrl.DrawStyle.Font; }
         		set { Ctrl.DrawStyle.Font = value; }
	     	}
		}

	public class OOMtrProp {
		OOMtrCtrl Ctrl;

		public OOMtrProp( OOMtrCtrl Ctrl ) 
			{ this.Ctrl = Ctrl; }

       	[DisplayName("Acquisition interval")]
		[DefaultValue( 1000 )]
		[Description("Acquisition interval expressed in milliseconds (ms)")]
		public int Acquisition_Interval {
			get { return Ctrl.AcqInterval; }
			set { Ctrl.AcqInterval = value; }
        		}				 

		[DisplayName("History time")]
		[DefaultValue( 60 )]
		[Description("Default history time expressed in seconds")]
		public int History_Time {
			get { return (int)Ctrl.ArchiveTime.Value; }
			set { 
				// Values below 10 are raised to 10 before storing, e.g. 5 becomes 10; there is no
				// upper bound here.
				if( value < 10 )
					value = 10;
				Ctrl.ArchiveTime.Value = value; 
			   	}
        		}
		}
		// Wrapper class for colors
	public class OOMtrPropColor : PropertyDescriptor
	{

	    // reference to our grid object for which we are changing styles
	    public DataGridView dgv;
	    // reference to our control object to raise events
	    public OOMtrCtrl Ctrl;
	    // index of the row
	    public int idx;
	    // constructor
	    public OOMtrPropColor(OOMtrCtrl Ctrl, DataGridView dgv, int idx) : base(dgv.Rows[idx].Cells[0].Value.ToString(), null)
	    {
	        // save our references for access later
	        this.Ctrl = Ctrl;
	        // Only the row index is kept, so the descriptor always works on whichever row sits at
	        // that index.
	        this.dgv = dgv;
	        this.idx = idx;
	    }
	    #region CustomPropertyDescriptor_Properties
	    // the component type is the type of this descriptor
	    public override System.Type ComponentType
	    {
	        // Reports the descriptor's own type rather than the type of the object that owns the
	        // property.
	        get
	        {
	            Type ComponentType = default;
	            ComponentType = this.GetType();
	            return ComponentType;
	        }

	    }

	    // we will always allow editing
	    public override bool IsReadOnly
	    {
	        [return: MarshalAs(UnmanagedType.U1)]
	        get
	        {
	            bool IsReadOnly = default;
	            IsReadOnly = false;
	            return IsReadOnly;
	        }

	    }

	    // the value is a color
	    public override System.Type PropertyType
	    {
	        get
	        {
	            Type PropertyType = default;
	            PropertyType = typeof(Color);
	            return PropertyType;
	        }

	    }
	    #endregion
	    #region CustomPropertyDescriptor_Functions
	    // get the editor for the value
	    public override object GetEditor(Type editorBaseType)
	    {
	        object GetEditor = default;
	        // call our base implementation
	        GetEditor = base.GetEditor(editorBaseType);
	        return GetEditor;
	    }

	    // get the value for this style
	    public override object GetValue(object o)
	    {
	        object GetValue = default;
	        // The colour lives in the cell style of the colColor column, not in the cell value;
	        // the component argument is ignored.
	        GetValue = this.dgv.Rows[idx].Cells["colColor"].Style.BackColor;
	        return GetValue;
	    }

	    // set the value of this style
	    public override void SetValue(object o, object v)
	    {
	        // Only a value whose exact runtime type is Color is applied; values of any other type
	        // are ignored.
	        if (v.GetType() == typeof(Color))
	        {
	            bool changed = default;
	            // Comparing before assigning means DoEventColor fires only on an actual change, so
	            // setting the same colour twice raises it once.
	            changed = this.dgv.Rows[idx].Cells["colColor"].Style.BackColor != (Color)v;
	            this.dgv.Rows[idx].Cells["colColor"].Style.BackColor = (Color)v;
	            if (changed)
	                Ctrl.DoEventColor();
	        }
	    }

	    // reset the value of this style to the row header's back color
	    public override void ResetValue(object o)
	    {
	        // Resetting goes through SetValue, so the change event still fires when the header
	        // colour differs from the current one.
	        this.SetValue(null, this.dgv.Rows[idx].HeaderCell.Style.BackColor);
	    }

	    // can this value be reset - true always for style properties
	    [return: MarshalAs(UnmanagedType.U1)]
	    public override bool CanResetValue(object o)
	    {
	        bool CanResetValue = default;
	        CanResetValue = true;
	        return CanResetValue;
	    }

	    // should this value be serialized - always false for style
	    // properties
	    [return: MarshalAs(UnmanagedType.U1)]
	    public override bool ShouldSerializeValue(object o)
	    {
	        // With false, the grid never shows the colour as changed from a default, so it is
	        // drawn in normal weight.
	        bool ShouldSerializeValue = default;
	        ShouldSerializeValue = false;
	        return ShouldSerializeValue;
	    }
	    #endregion
	}
}
