/*
 * Lays out the zoom view form: a menu strip with a Window entry, a disabled divider item and eight
 * tool items, each with its own Ctrl shortcut, above a panel docked to fill the rest. The form is
 * an MDI container with key preview, and InitializeComponent hooks the form and strip event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Instrumentation
{
    partial class FrmOsc2View : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MenuStrip tsTools;
        private System.Windows.Forms.Panel pnlCenter;
        private System.Windows.Forms.ToolStripMenuItem mnuXY;
        private System.Windows.Forms.ToolStripMenuItem mnuHistogram;
        private System.Windows.Forms.ToolStripMenuItem mnuFFT;
        private System.Windows.Forms.ToolStripMenuItem mnuMeasure;
        private System.Windows.Forms.ToolStripMenuItem mnuData;
        public System.Windows.Forms.ToolStripMenuItem mnuEvents;
        private System.Windows.Forms.ToolStripMenuItem mnuCursor;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuZoom;
        private System.Windows.Forms.ToolStripMenuItem mnuWindow;

        private System.ComponentModel.IContainer components = null;
        protected void InitializeComponent()
        {
            this.tsTools = new System.Windows.Forms.MenuStrip();
            this.mnuWindow = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuXY = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHistogram = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFFT = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMeasure = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCursor = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlCenter = new System.Windows.Forms.Panel();
            this.tsTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsTools
            // 
            this.tsTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuWindow,
                this.toolStripMenuItem1,
                this.mnuZoom,
                this.mnuXY,
                this.mnuHistogram,
                this.mnuFFT,
                this.mnuData,
                this.mnuMeasure,
                this.mnuEvents,
                this.mnuCursor});
            this.tsTools.Location = new System.Drawing.Point(0, 0);
            this.tsTools.Name = "tsTools";
            this.tsTools.Size = new System.Drawing.Size(870, 24);
            this.tsTools.TabIndex = 1;
            this.tsTools.Text = "menuStrip1";
            this.tsTools.Resize += new System.EventHandler(this.tsTools_Resize);
            // 
            // mnuWindow
            // 
            this.mnuWindow.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(63, 20);
            this.mnuWindow.Text = "&Window";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItem1.Enabled = false;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(22, 20);
            this.toolStripMenuItem1.Text = "|";
            // 
            // mnuZoom
            // 
            this.mnuZoom.Name = "mnuZoom";
            this.mnuZoom.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuZoom.ShortcutKeys = System.Windows.Forms.Keys.T | System.Windows.Forms.Keys.Control;
            this.mnuZoom.Size = new System.Drawing.Size(81, 20);
            this.mnuZoom.Text = "Zoom &Time";
            // 
            // mnuXY
            // 
            this.mnuXY.Name = "mnuXY";
            this.mnuXY.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuXY.ShortcutKeys = System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control;
            this.mnuXY.Size = new System.Drawing.Size(58, 20);
            this.mnuXY.Text = "Add &XY";
            // 
            // mnuHistogram
            // 
            this.mnuHistogram.Name = "mnuHistogram";
            this.mnuHistogram.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuHistogram.ShortcutKeys = System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Control;
            this.mnuHistogram.Size = new System.Drawing.Size(75, 20);
            this.mnuHistogram.Text = "&Histogram";
            // 
            // mnuFFT
            // 
            this.mnuFFT.Name = "mnuFFT";
            this.mnuFFT.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuFFT.ShortcutKeys = System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control;
            this.mnuFFT.Size = new System.Drawing.Size(38, 20);
            this.mnuFFT.Text = "&FFT";
            // 
            // mnuData
            // 
            this.mnuData.Name = "mnuData";
            this.mnuData.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuData.ShortcutKeys = System.Windows.Forms.Keys.D | System.Windows.Forms.Keys.Control;
            this.mnuData.Size = new System.Drawing.Size(43, 20);
            this.mnuData.Text = "&Data";
            // 
            // mnuMeasure
            // 
            this.mnuMeasure.Name = "mnuMeasure";
            this.mnuMeasure.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuMeasure.ShortcutKeys = System.Windows.Forms.Keys.M | System.Windows.Forms.Keys.Control;
            this.mnuMeasure.Size = new System.Drawing.Size(64, 20);
            this.mnuMeasure.Text = "&Measure";
            // 
            // mnuEvents
            // 
            this.mnuEvents.Name = "mnuEvents";
            this.mnuEvents.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuEvents.ShortcutKeys = System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Control;
            this.mnuEvents.Size = new System.Drawing.Size(53, 20);
            this.mnuEvents.Text = "&Events";
            // 
            // mnuCursor
            // 
            this.mnuCursor.Name = "mnuCursor";
            this.mnuCursor.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.mnuCursor.ShortcutKeys = System.Windows.Forms.Keys.U | System.Windows.Forms.Keys.Control;
            this.mnuCursor.Size = new System.Drawing.Size(54, 20);
            this.mnuCursor.Text = "C&ursor";
            // 
            // pnlCenter
            // 
            this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCenter.Location = new System.Drawing.Point(0, 24);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(870, 438);
            this.pnlCenter.TabIndex = 3;
            
            // 
            // FrmOsc2View
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(870, 462);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.tsTools);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MainMenuStrip = this.tsTools;
            this.Name = "FrmOsc2View";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FrmOsc2View";
            Shown += new EventHandler(FrmOsc2View_Shown);
            Activated += new EventHandler(FrmOsc2View_Activated);
            this.VisibleChanged += new EventHandler(FrmOsc2View_VisibleChanged);
            this.FormClosed += new FormClosedEventHandler(FrmOsc2View_FormClosed);
            this.Resize += new EventHandler(FrmOsc2View_Resize);
            this.tsTools.ResumeLayout(false);
            this.tsTools.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
