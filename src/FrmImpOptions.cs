using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The impedance analyzer's options: the pages of OOImpedance.2.cs (general, display, colors)
    /// in one tab each. Edits apply at once through the pages.
    /// </summary>
    public partial class FrmImpOptions : Form
    {
        private OOImpedance pModel;
        private TabControl tab;
        private TabPage tabAcq;
        private TabPage tabDisplay;
        private TabPage tabColors;
        private PropertyGrid pgdAcq;
        private PropertyGrid pgdDisplay;
        private PropertyGrid pgdColors;
        private Panel pnlBottom;
        private Button btnOk;
        private IContainer components = null;

        public FrmImpOptions(OOImpedance pModel)
        {
            bool fSuccess = false;
            try
            {
                this.pModel = pModel;
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                pgdAcq.SelectedObject = new OOImpedancePropGeneral(pModel);
                pgdDisplay.SelectedObject = new OOImpedancePropDisplay(pModel);
                pgdColors.SelectedObject = new OOImpedancePropColors(pModel);
                // The colour groups are expanded so every colour shows at once.
                pgdColors.ExpandAllGridItems();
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
            this.tabAcq = new TabPage();
            this.tabDisplay = new TabPage();
            this.tabColors = new TabPage();
            this.pgdAcq = new PropertyGrid();
            this.pgdDisplay = new PropertyGrid();
            this.pgdColors = new PropertyGrid();
            this.pnlBottom = new Panel();
            this.btnOk = new Button();
            this.tab.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabAcq);
            this.tab.Controls.Add(this.tabDisplay);
            this.tab.Controls.Add(this.tabColors);
            this.tab.Dock = DockStyle.Fill;
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            // 
            // tabAcq
            // 
            this.tabAcq.Controls.Add(this.pgdAcq);
            this.tabAcq.Name = "tabAcq";
            this.tabAcq.Text = "General";
            this.pgdAcq.Dock = DockStyle.Fill;
            this.pgdAcq.ToolbarVisible = false;
            // 
            // tabDisplay
            // 
            this.tabDisplay.Controls.Add(this.pgdDisplay);
            this.tabDisplay.Name = "tabDisplay";
            this.tabDisplay.Text = "Display";
            this.pgdDisplay.Dock = DockStyle.Fill;
            this.pgdDisplay.ToolbarVisible = false;
            // 
            // tabColors
            // 
            this.tabColors.Controls.Add(this.pgdColors);
            this.tabColors.Name = "tabColors";
            this.tabColors.Text = "Colors";
            this.pgdColors.Dock = DockStyle.Fill;
            this.pgdColors.ToolbarVisible = false;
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
            // FrmImpOptions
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
            this.Name = "FrmImpOptions";
            this.Text = "Impedance Analyzer - Options";
            this.tab.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null) components.Dispose();
                    pModel = null;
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
