/*
 * Application-wide options are edited in a property grid. OOMainOptions has no fields: its getters
 * and setters read and write the shared state in Stick, Utils and the last settings directly, so
 * each edit in the grid takes effect at once. FrmMainOptions only hosts the grid, gives it a fresh
 * OOMainOptions and closes with OK. OK is also the cancel button, so no edit is undone when the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def OOMainOptions
    /// <summary>
    /// The application-wide options. Sticky windows are kept by Stick (main.sticky); the number
    /// format and the update mode under main.numberformat and main.update.mode in the last
    /// settings.
    /// </summary>
    public class OOMainOptions
    {
        /// <summary>
        /// The PropertyGrid uses these attributes for the label and help text. DefaultValue only
        /// decides whether a value is drawn as changed; it never sets one.
        /// </summary>
        [DisplayName("Sticky windows")]
        [Description("Windows snap to the edges of the other windows when moved or resized.")]
        [DefaultValue(true)]
        public bool Sticky
        {
            // The value lives in Stick, so the grid shows the current state even when it was
            // changed elsewhere.
            get { return Stick.Enabled; }
            set { Stick.Enabled = value; }
        }

        [DisplayName("Number format")]
        [Description("Numbers are shown and typed in the English (US) format or in the system's.")]
        [DefaultValue(TNumberFormat.System)]
        public TNumberFormat NumberFormat
        {
            // Utils.FNumberFormat set to true means English (US); set to false, it means the
            // system format.
            get { return Utils.FNumberFormat ? TNumberFormat.EnglishUS : TNumberFormat.System; }
            set
            {
                Utils.FNumberFormat = value == TNumberFormat.EnglishUS;
                // The live flag is changed first, and the enum's integer is also written to the
                // last settings.
                Utils.cfgLast.Set("main.numberformat", (int)value);
            }
        }

        [DisplayName("Updates")]
        [Description("Check for Updates looks for a newer version, or is disabled.")]
        [DefaultValue(TUpdateMode.Enabled)]
        public TUpdateMode Updates
        {
            // The mode is stored as an int, and a missing key gives Enabled.
            get { return (TUpdateMode)Utils.cfgLast.Get("main.update.mode", (int)TUpdateMode.Enabled); }
            set { Utils.cfgLast.Set("main.update.mode", (int)value); }
        }
    }
    /// end OOMainOptions

    /// def FrmMainOptions
    public partial class FrmMainOptions : Form
    {
        private PropertyGrid pgd;
        private Panel pnlBottom;
        private Button btnOk;
        private IContainer components = null;

        public FrmMainOptions()
        {
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;
                // A new instance is cheap because it holds no state and reads the current values
                // on each get.
                pgd.SelectedObject = new OOMainOptions();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess) base.Dispose(true);
            }
        }

        private void InitializeComponent()
        {
            this.pgd = new PropertyGrid();
            this.pnlBottom = new Panel();
            this.btnOk = new Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgd
            // 
            this.pgd.Dock = DockStyle.Fill;
            this.pgd.Name = "pgd";
            this.pgd.ToolbarVisible = false;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnOk);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Height = 36;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(297, 6);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            // 
            // FrmMainOptions
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 240);
            this.Controls.Add(this.pgd);
            this.Controls.Add(this.pnlBottom);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmMainOptions";
            this.Text = "Options";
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
    /// end FrmMainOptions
}
