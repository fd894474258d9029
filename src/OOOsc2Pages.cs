/*
 * Tab-style strip for an oscilloscope control that follows the preset list in the control's page
 * configuration. The constructor subscribes four handlers to pDatCfgPages events and replays the
 * presets already present through DoEventPresetAdd. Dispose calls UnhookValue only when disposing.
 */
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;

namespace Instrumentation {
    public partial class OOOsc2Pages : Instrumentation.UCToolPages {
        public OOOsc2Pages(OOScopeControl pValue) {
            this.pValue = pValue;

            AutoSize = false;
            Dock = DockStyle.Top;
            Margin = new Padding(1);
            Padding = new System.Drawing.Point(0, 0);
            Alignment = TabAlignment.Top;
            AutoSize = false;
            Multiline = false;
            ShowToolTips = true;
            Visible = false;

            // Each handler is kept in a field, so the exact delegate instance subscribed here
            // stays reachable after construction.
            pEventPreset = new SimpleEvent(DoEventPreset);
            pValue.pDatCfgPages.EventPreset += pEventPreset;
            pEventPresetAdd = new SimpleEventString(DoEventPresetAdd);
            pValue.pDatCfgPages.EventPresetAdd += pEventPresetAdd;
            pEventPresetRemove = new SimpleEventString(DoEventPresetRemove);
            pValue.pDatCfgPages.EventPresetRemove += pEventPresetRemove;
            pEvent = new SimpleEvent(DoEvent);
            pValue.pDatCfgPages.Event += pEvent;

            // The subscriptions come first, and then this loop feeds the existing presets through
            // the same add handler. The control starts in step with the list.
            for (int a = 0; a < pValue.pDatCfgPages.Preset.Count; a++) DoEventPresetAdd(pValue.pDatCfgPages.Preset[a]);

            DoEventEnabled();
        }
        OOScopeControl pValue;
        SimpleEvent pEventPreset;
        SimpleEventString pEventPresetAdd;
        SimpleEventString pEventPresetRemove;
        SimpleEvent pEvent;
        void DoEventEnabled() {
        }
        /// <summary>
        /// The finally block makes base disposal run even if UnhookValue throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    UnhookValue();
                }
                finally {
                    base.Dispose(disposing);
                }
            }
            else base.Dispose(disposing);
        }
    }
}
