/*
 * A generic options dialog gets a title, tab names and one page object per tab. The constructor
 * builds a PropertyGrid for each page object, points the grid at it and adds it as a tab. The
 * dialog keeps no copy of the values, so whatever the page setters do happens while the user
 * edits. OK is both the accept and the cancel button, so it only closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// An instrument's options: its property pages in one tab each, with the tab names given, and
    /// an OK button. Edits apply at once through the pages. The grids are expanded so the colour
    /// groups show every colour at once.
    /// </summary>
    public partial class FrmOptions : Form
    {
        private TabControl tab;
        private PropertyGrid[] rgPgd;
        private Panel pnlBottom;
        private Button btnOk;
        private IContainer components = null;

        public FrmOptions(string szText, string[] rgszTab, object[] rgPage)
        {
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                Text = szText;
                Icon = Utils.imgList.DigiIcon;
                // rgszTab needs at least as many names as rgPage has pages. If there are fewer,
                // the name lookup throws and the finally block disposes the form.
                rgPgd = new PropertyGrid[rgPage.Length];
                for (int i = 0; i < rgPage.Length; i++)
                {
                    rgPgd[i] = new PropertyGrid();
                    rgPgd[i].Dock = DockStyle.Fill;
                    rgPgd[i].ToolbarVisible = false;
                    rgPgd[i].SelectedObject = rgPage[i];
                    // Expanding has to follow SelectedObject, because before that the grid has no
                    // items to expand.
                    rgPgd[i].ExpandAllGridItems();
                    TabPage page = new TabPage(rgszTab[i]);
                    page.Controls.Add(rgPgd[i]);
                    tab.TabPages.Add(page);
                }
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        private void InitializeComponent()
        {
            this.tab = new TabControl();
            this.pnlBottom = new Panel();
            this.btnOk = new Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab
            // 
            this.tab.Dock = DockStyle.Fill;
            this.tab.Name = "tab";
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnOk);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Size = new Size(384, 36);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(297, 6);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // FrmOptions
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 461);
            this.Controls.Add(this.tab);
            this.Controls.Add(this.pnlBottom);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmOptions";
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /* ---------------------------------------------------------------- */

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The grids are not disposed here one by one: each sits in a tab page inside
                    // tab, so disposing the form disposes them with its control tree.
                    if (components != null) components.Dispose();
                    Utils.DelIco(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
