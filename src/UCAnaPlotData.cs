/*
 * Two dock panels, "Data" and "Events", each holding one analog control built from the view and
 * added to the panel's controls. The events panel also turns its text export into a call to the
 * overload that takes an argument, passing null.
 */
using System.Windows.Forms;

namespace Instrumentation
{
    // ********************************************************************
    // UCAnaPlotData
    // Data
    // ********************************************************************
    public partial class UCAnaPlotData : UCDock2
    {
        public UCAnaData ucData;

        /// <summary>
        /// The dock configuration name and the title are both "Data".
        /// </summary>
        public UCAnaPlotData(OOAnaCtrl ctrl, OODigView view)
            : base("Data")
        {
            Title = "Data";
            this.ucData = new UCAnaData(view);
            this.Controls.Add(this.ucData);
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    DisposeMembers();
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }

    // ********************************************************************
    // UCAnaPlotEvents
    // Events
    // ********************************************************************
    public partial class UCAnaPlotEvents : UCDock2
    {
        public UCAnaEvents ucData;

        public UCAnaPlotEvents(OOAnaCtrl ctrl, OODigView view)
            : base("Events")
        {
            Title = "Events";
            this.ucData = new UCAnaEvents(view);
            this.Controls.Add(this.ucData);
        }

        // **********************************************************************
        public override OOHeaderData ToText()
        {
            // Goes through the overload with a null argument.
            return ToText(null);
        }

        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    DisposeMembers();
                }
                finally
                {
                    base.Dispose(fDisposing);
                }
            }
            else
                base.Dispose(fDisposing);
        }
    }
}
