using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The script options (OOBatOptions, src/Option.cs) in a property grid, from the window's
    /// Options menu. Edits apply at once to the context; the model saves them with the window.
    /// </summary>
    public partial class FrmBat
    {
        partial void AddOptions()
        {
            ToolStripMenuItem mnuOptions = new ToolStripMenuItem("&Options...", Utils.imgList["options"], OnOptionsClick);
            mnuFile.DropDownItems.Insert(mnuFile.DropDownItems.IndexOf(mnuFileExit) - 1, mnuOptions);
        }

        private void OnOptionsClick(object sender, EventArgs e)
        {
            using (Form frm = new Form())
            {
                PropertyGrid pgd = new PropertyGrid();
                pgd.Dock = DockStyle.Fill;
                pgd.SelectedObject = new OOBatOptions(Bat);
                frm.Text = "Script Options";
                frm.Icon = Utils.imgList.DigiIcon;
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.ClientSize = new Size(360, 260);
                frm.Controls.Add(pgd);
                frm.ShowDialog(this);
                frm.Icon = null;
            }
        }
    }
}
