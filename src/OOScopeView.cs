using System;
using System.Windows;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// A view of the scope object. It holds three view modes over the same
	/// channels: the full view, the visible view and the selection view.
	/// The selection view is created here on top of the visible view.
	/// </summary>
	public partial class OOScopeView:IDisposable
	{
        public OOScopeViewMode ViewSelection;//...S
        public OOScopeViewMode ViewVisible;//...V
        public OOScopeViewMode ViewFull;//..F
        public OOScopeViewOnSelection pSelection;
        public OOScopeViewOnVisible pVisible;
        public OOScopeViewOnFull pFull;
	    public OOScopeChannels pChannels;
		public bool Top;
		public int Index;
		public string Name;
        // histogram settings
        public OOValue HistScaleMode;
        public OOValue HistFixedScale;
		// public methods

		/// <summary>
		/// Creates the scope view object.
		/// </summary>
		/// <param name="ViewFull">The full view mode</param>
		/// <param name="ViewVisible">The visible view mode</param>
		/// <param name="Index">Index of the view, 0 is the top view</param>
		public OOScopeView(OOScopeViewMode ViewFull, OOScopeViewMode ViewVisible, int Index)
		{
			this.Top = Index == 0 ;
			this.Index = Index;
			this.ViewFull = ViewFull;
			this.ViewVisible = ViewVisible;
			Name = "#" + Index + " View";
            // Histogram settings
            HistFixedScale = new OOValue(TValueStyle.Full, TPresetStep.Step1, "%");
            HistFixedScale.MinMax(0.1, 100.0, 0.1);
            HistFixedScale.Value = 5.0;
            HistScaleMode = new OOValue();
            HistScaleMode.PresetAdd("Auto scale");
            HistScaleMode.PresetAdd("Manual scaling");
            HistScaleMode.Event += OnEventHistScaleMode;
			pChannels = ViewFull.pChannels;
			// These casts throw InvalidCastException if ViewOn is not the expected type.
			pFull = (OOScopeViewOnFull)ViewFull.ViewOn;
			pVisible = (OOScopeViewOnVisible)ViewVisible.ViewOn;
			// The top view passes -1 to the digital view in place of its index; every other view
			// passes its own index.
			pSelection = new OOScopeViewOnSelection(pVisible, new OODigView(pChannels.IntChannels, Index == 0 ? -1 : Index));
			ViewSelection = new OOScopeViewMode(pChannels, pSelection);
            // Runs once here so the enabled state of the fixed scale matches the initial preset
            // before any event fires.
            OnEventHistScaleMode();
		}

        void OnEventHistScaleMode()
        {
            // Index 1 is "Manual scaling", the second preset added, so the fixed percentage can
            // only be edited in manual mode.
            HistFixedScale.Enabled = HistScaleMode.Index == 1;
        }

        public OOScopeViewMode this[string sz]
        {
            get { 
                // Any key other than "S" or "V", null included, gives the full view.
                if (sz == "S") return ViewSelection; 
                else if (sz == "V") return ViewVisible; 
                else return ViewFull; 
            }
        }

        public OOScopeViewMode this[int i]
        {
            get
            {
                // Keys 0, 1 and 2 follow the order S, V, F; any other key returns null.
                if (i == 0) return ViewSelection;
                else if (i == 1) return ViewVisible;
                else if (i == 2) return ViewFull;
                else return null;
            }
        }

        public void DoHighLight(string szMode, string szChannel, string szType)
        {
            if (this[szMode] != null) this[szMode].DoHighLight(szChannel, szType);
        }

        // destroy
        protected virtual void Dispose(bool a)
        {
            // With a false argument nothing is released.
            if (a)
                DestroyView();
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
