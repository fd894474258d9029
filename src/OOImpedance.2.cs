using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel; 
using System.Drawing.Design;

namespace Instrumentation
{
    /// <summary>
    /// Property-grid adapter for the display settings: every property reads and writes
    /// Ctrl.DrawStyle directly, so an edit in the grid takes effect on the instrument with no
    /// separate apply step.
    /// </summary>
    public class OOImpedancePropDisplay
    {
        OOImpedance Ctrl;

        public OOImpedancePropDisplay(OOImpedance Ctrl)
        {
            this.Ctrl = Ctrl;
        }
        /// <summary>
        /// DefaultValue only tells the PropertyGrid when to show the value in bold and what Reset
        /// restores; it never sets the value, so these numbers must match what DrawStyle actually
        /// starts with.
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
        /// The Font default is parsed from this string by the Font type converter; if the text does
        /// not match the real initial font exactly, the grid treats the font as always changed.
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
    /// Property-grid adapter for the capture settings, passing straight through to Ctrl with no
    /// range checks of its own.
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
        /// <summary>
        /// The value is in milliseconds, as the display name states; 10 means a 10 ms wait after
        /// each frequency step before the measurement.
        /// </summary>
        [DisplayName("Settle time (ms)")]
        [DefaultValue(10)]
        [Description("Adjust the time required for the filter to settle.\nThis time will wait after changing the frequency step and before taking the measurement.")]
        public int Settle { 
            get { return Ctrl.Settle; } 
            set { Ctrl.Settle = value; }
        }
    }
}
