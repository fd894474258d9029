/*
 * A menu item shows a battery-like object's first alias, or "NONAME" when that alias is null.
 * Unless the object reports NoValue, it gets a disabled combo box as a drop-down item.
 */
using System.Windows.Forms;

namespace Instrumentation {
    public class UCBatMnu : ToolStripMenuItem {
        OOBat b;

        ToolStripComboBox m;

        public UCBatMnu(OOBat b) {
            this.b = b;
            this.Text = (b.Alias0 != null ? b.Alias0 : "NONAME");

            // Objects with NoValue get no drop-down, so HasDropDownItems is false when disposing.
            if (b.NoValue) return;

            m = new ToolStripComboBox();
            m.Enabled = false;
            this.DropDownItems.Add(m);
        }

        void DestroyStuff()
        {
            b = null;
            // The drop-down is disposed only if items were added.
            if (HasDropDownItems) DropDown.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
             
                base.Dispose(false);
            }
        }
    }
}
