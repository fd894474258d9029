/*
 * Keeps the drawing styles, archive-time and plot-scale settings, color-theme table and
 * acquisition interval for a meter view tied to a DataGridView, and raises EventUpdate when a
 * redraw is requested. The constructor builds three draw objects on one shared style and name
 * prefix, sends ArchiveTime changes to DoHistory and PlotScale changes to DoUpdate, subscribes
 * OnDevice to the static OOControl.EventDevice and calls it once. Setting a new AcqInterval runs
 * Clear and then DoHistory, and Dispose runs Destroy.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class OOMtrCtrl : IDisposable
    {
        // events
        public event SimpleEvent EventUpdate;
        public event SimpleEvent EventColor;
          
        // public members
        public OODrawStyle DrawStyle;
        public OODraw DrawBack;
        public OODraw DrawAxis;
        public OODraw DrawText;

        public OOValue ArchiveTime;
        public OOLogic PlotScale;

        public DataGridView dgv;
        
        // color themes
        public TColorTheme iColorTheme;
        /// <summary>
        /// Each row is one theme of eight colors in the header's column order; the first three
        /// columns line up with the SystemColors defaults given to DrawBack, DrawText and DrawAxis.
        /// </summary>
        public static Color[,] rgColorTheme = 
        {//Window          WindowText     WindowFrame    orange         blue           magenta        green          red
            { SystemColors.Window, SystemColors.WindowText, SystemColors.WindowFrame, Color.DarkOrange, Color.Blue,     Color.DeepPink,    Color.Green,  Color.DarkRed  }, // cms - LCD
            { Color.White,         Color.Black,             Color.Gray,              Color.DarkOrange, Color.Blue,     Color.DeepPink,    Color.Green,  Color.DarkRed  }, // cms - CRT
            { Color.Black,         Color.White,             Color.Crimson,           Color.Yellow,     Color.Aqua,     Color.Magenta,     Color.Lime,   Color.Red      }, // cms
            { Color.Gainsboro,     Color.Black,             Color.DimGray,           Color.Peru,       Color.MidnightBlue,     Color.Crimson, Color.ForestGreen,   Color.Fuchsia   }, // osc
            { Color.DarkGreen,     Color.Yellow,            Color.LimeGreen,         Color.Gold,       Color.Cyan,     Color.HotPink,     Color.Lime,   Color.Tomato   }, // osc
        };
        private bool fMyTheme;
      
        // fields
        private int iAcqInterval;
        private SimpleEvent pEventDevice;

        public OOMtrCtrl(DataGridView dgv)
        {
            this.dgv = dgv;

            // Set on the field, not the property, so Clear and DoHistory do not run during
            // construction; 1000 lies inside the setter's 100 to 10000 range.
            iAcqInterval = 1000;

            // The prefix gives the draw objects the names "mtr.background", "mtr.axis" and
            // "mtr.text".
            string key = "mtr";

            DrawStyle = new OODrawStyle(key);
            DrawBack = new OODraw(DrawStyle, SystemColors.Window,     false, key + ".background");
            DrawAxis = new OODraw(DrawStyle, SystemColors.WindowFrame,false, key + ".axis");
            DrawText = new OODraw(DrawStyle, SystemColors.WindowText, false, key + ".text");

            ArchiveTime = new OOValue(TValueStyle.Full, "s");
            ArchiveTime.MinMax(10, 3600, 10);
            // Assigned before the handler is attached, so this default does not call DoHistory.
            ArchiveTime.Value = 60;
            ArchiveTime.Event += new SimpleEvent(DoHistory);

            PlotScale = new OOLogic();
            PlotScale.TextOn = "Auto scale";
            PlotScale.TextOff = "Full scale";
            PlotScale.Event += new SimpleEvent(DoUpdate);
            
            // system
            pEventDevice = new SimpleEvent(this.OnDevice);
            OOControl.EventDevice += pEventDevice;
            // Calling the handler directly runs its work once now, and again on each EventDevice.
            OnDevice();
         }

        public void DoUpdate()
        {
            // With no subscribers the event is null and nothing is raised.
            if (EventUpdate != null) EventUpdate();
        }

        public TColorTheme ColorTheme
        {
            get
            {
                return iColorTheme;
            }
            set
            {
                SetColorTheme(value);
            }
        }

        public Int32 AcqInterval
        {
            get
            {
                return iAcqInterval;
            }
            set
            {
                // The value is clamped, so 50 becomes 100 and 20000 becomes 10000. An unchanged
                // value returns early, so Clear and DoHistory run only on a real change.
                if (value < 100) value = 100;
                if (value >= 10000) value = 10000;
                if (value == iAcqInterval) return;

                iAcqInterval = value;
                Clear();
                DoHistory();
            }
        }

        // methods
        protected virtual void Dispose(bool disposing)
        {
            // Destroy runs only on the explicit Dispose path, where disposing is true.
            if (disposing)
            {
                // get rid of managed resources
                Destroy();
            }            
        }

        public void Dispose()
        {
 	        Dispose(true);
            // Tells the garbage collector that no finalizer needs to run for this object.
            GC.SuppressFinalize(this);	        
        }
    }
}
