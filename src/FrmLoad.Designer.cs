using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using System.Resources;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    partial class FrmLoad
    {
        private IContainer components;
        private ProgressBar pbar;
        private Panel pnl;
        private TextBox txt;
        private Timer tmr;
        private ToolStrip ts;
        private ToolStripButton chkCancel;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmLoad));
            this.components = new System.ComponentModel.Container();
            this.pbar = new System.Windows.Forms.ProgressBar();
            this.txt = new System.Windows.Forms.TextBox();
            this.tmr = new System.Windows.Forms.Timer(this.components);
            this.pnl = new System.Windows.Forms.Panel();
            this.ts = new System.Windows.Forms.ToolStrip();
            this.chkCancel = new System.Windows.Forms.ToolStripButton();
            this.ts.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbar
            // 
            this.pbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.pbar.Location = new System.Drawing.Point(0, 0);
            this.pbar.MarqueeAnimationSpeed = 20;
            this.pbar.Name = "pbar";
            this.pbar.Size = new System.Drawing.Size(330, 30);
            this.pbar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbar.TabIndex = 0;
            // 
            // txt
            // 
            this.txt.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txt.Location = new System.Drawing.Point(0, 230);
            this.txt.Multiline = true;
            this.txt.Name = "txt";
            this.txt.ReadOnly = true;
            this.txt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txt.Size = new System.Drawing.Size(330, 90);
            this.txt.TabIndex = 1;
            this.txt.TabStop = false;
            this.txt.Text = "Starting application...\r\n";
            // 
            // tmr
            // 
            this.tmr.Interval = 20;
            this.tmr.Tick += new System.EventHandler(this.tmr_Tick);
            // 
            // pnl
            // 
            this.pnl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnl.BackgroundImage")));
            this.pnl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl.Location = new System.Drawing.Point(0, 30);
            this.pnl.Name = "pnl";
            this.pnl.Size = new System.Drawing.Size(330, 220);
            this.pnl.TabIndex = 2;
            // 
            // ts
            // 
            this.ts.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ts.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chkCancel});
            this.ts.Location = new System.Drawing.Point(0, 299);
            this.ts.Name = "ts";
            this.ts.Size = new System.Drawing.Size(312, 25);
            this.ts.TabIndex = 3;
            this.ts.Text = "toolStrip2";
            this.ts.Visible = false;
            // 
            // chkCancel
            // 
            this.chkCancel.CheckOnClick = true;
            this.chkCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.chkCancel.Image = ((System.Drawing.Image)(resources.GetObject("chkCancel.Image")));
            this.chkCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.chkCancel.Name = "chkCancel";
            this.chkCancel.Size = new System.Drawing.Size(90, 22);
            this.chkCancel.Text = "Cancel process";
            this.chkCancel.CheckedChanged += new System.EventHandler(this.chkCancel_CheckedChanged);
            // 
            // FrmLoad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(330, 340);
            this.ControlBox = false;
            this.Controls.Add(this.pnl);
            this.Controls.Add(this.txt);
            this.Controls.Add(this.pbar);
            this.Controls.Add(this.ts);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLoad";
            this.Opacity = 0D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Calritor WaveForms";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.FrmLoad_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmLoad_FormClosing);
            this.ts.ResumeLayout(false);
            this.ts.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing) { 
            if(bDisposing) { 
                try { 
                    if(components != null) components.Dispose(); 
                } finally { 
                    base.Dispose(true);
                } 
            } else 
                base.Dispose(false);
        }
    }
}
