/*
 * Shows the analyzer start-up choices held in AppSettings and writes them back when OK is clicked.
 * The constructor copies the stored values into the two checklists and the check box, and the OK
 * handler copies them back under the same keys. The ItemCheck handler keeps the two load options
 * mutually exclusive.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    public partial class FrmAnaAsk : Form {

        AppSettings cfg;
        /// <summary>
        /// Set while lstCfgLoad_ItemCheck changes the other item itself, so the ItemCheck raised by
        /// that SetItemChecked call returns at once instead of recursing.
        /// </summary>
        bool fmychange = false;


        public FrmAnaAsk(AppSettings cfg) {

            this.cfg = cfg;

            InitializeComponent();

            Icon = Utils.imgList.DigiIcon;

            // The stored flag means "ask at start" and the box means the opposite, so the value is
            // negated here and again on save.
            chkDontAsk.Checked = !cfg.Get("ana.load.ask", false);
            lstCfgLoad.SetItemChecked(0, cfg.Get("ana.load.default", false));
            // Item 1 always gets the inverse of item 0, so exactly one load option starts checked.
            lstCfgLoad.SetItemChecked(1, !cfg.Get("ana.load.default", false));
            
            lstCfgSave.SetItemChecked(0, cfg.Get("ana.load.design", true));
            lstCfgSave.SetItemChecked(1, cfg.Get("ana.load.channels", true));
            lstCfgSave.SetItemChecked(2, cfg.Get("ana.load.data", true));
            lstCfgSave.SetItemChecked(3, cfg.Get("ana.load.location", true));

        }

        private void button1_Click(object sender, EventArgs e) {

            if (!this.Visible)
                return;

            // Only item 0 is stored; item 1 is implied as its opposite, which the ItemCheck
            // handler keeps true.
            cfg.Set("ana.load.default", lstCfgLoad.GetItemChecked(0));

            cfg.Set("ana.load.design", lstCfgSave.GetItemChecked(0));
            cfg.Set("ana.load.channels", lstCfgSave.GetItemChecked(1));
            cfg.Set("ana.load.data", lstCfgSave.GetItemChecked(2));
            cfg.Set("ana.load.location", lstCfgSave.GetItemChecked(3));
            cfg.Set("ana.load.ask", !chkDontAsk.Checked);
        }
        void DisposeComponents() {
            if (this.components != null) {
                System.ComponentModel.IContainer container = this.components;
                if (container != null)
                    container.Dispose();
            }
        }
        protected override void Dispose(bool disposing) {
            if (!disposing) { 
                base.Dispose(false); 
            } else { 
                // The container is disposed inside try, so base.Dispose(true) still runs if that
                // throws.
                try { DisposeComponents(); } finally { base.Dispose(true); }
            }
        }
        private void lstCfgLoad_ItemCheck(object sender, ItemCheckEventArgs e) {

            if (fmychange)
                return;

            fmychange = true;

            // ItemCheck fires before the item changes, so e.NewValue is the coming state while
            // GetItemChecked on the other index is still current. Checking one item unchecks the
            // other, and unchecking one checks the other.
            if (lstCfgLoad.GetItemChecked(e.Index == 0 ? 1 : 0) && e.NewValue == CheckState.Checked)
                lstCfgLoad.SetItemChecked(e.Index == 0 ? 1 : 0, false);

            if (!lstCfgLoad.GetItemChecked(e.Index == 0 ? 1 : 0) && e.NewValue == CheckState.Unchecked)
                lstCfgLoad.SetItemChecked(e.Index == 0 ? 1 : 0, true);

            fmychange = false;

        }
    }
}
