/*
 * Provides a borderless, semi-transparent overlay form owned by the main analyzer window of mags0,
 * tied to the zoom view in mags. The constructor subscribes handlers to the parent form's moves
 * and visibility, the plot panel's moves and resizes, and the zoom view's zoom, active, colour and
 * style events. All of these route to location, visibility and colour updates. The delegates are
 * kept in fields so that ReleaseResources removes these same subscriptions on dispose. The form
 * starts hidden, and a timer keeps rechecking visibility against the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmAnaSelect : Form
    {
        public int xDown = 0;

        private Timer tmrVisible;
        private ContextMenuStrip ctx;
        private ToolStripMenuItem mnuShow;
        private ToolStripMenuItem mnuClose;
        private IContainer components;
        /// <summary>
        /// Each delegate is kept so that ReleaseResources can remove exactly the instance it added.
        /// </summary>
        private EventHandler pEventParentLocation;
        private EventHandler pEventParentVisible;
        private SimpleEvent pEventLocation;
        private SimpleEvent pEventColor;
        private SimpleEventObject pEventActive;
        private UCAnaMags mags0;
        private UCAnaMags mags;

        public FrmAnaSelect(UCAnaMags mags0, UCAnaMags mags)
            : base()
        {
            try
            {
                this.mags0 = mags0;
                this.mags = mags;
                Utils.Helper.Add(this, (ToolStripLabel)null, mags0.frm);
                InitializeComponent();
                Icon = Utils.imgList.DigiIcon;

                this.ContextMenuStrip = ctx;
                SetStyle(ControlStyles.ResizeRedraw, true);
                // As an owned form, the overlay is kept above its owner and is minimized and
                // closed with it.
                Owner = mags0.frm;
                BackColor = Color.White;
                Utils.Helper.Add(this, "ana.selection");

                // The form paints itself through a buffered surface and repaints fully on every
                // resize, so moving or resizing the overlay does not flicker.
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.Opaque, false);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.DoubleBuffer, false);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);

                pEventParentLocation = new EventHandler(OnParentLocation);
                // Moving the parent form, or moving or resizing its plot panel, all lead to
                // OnLocation, so the overlay tracks the plot on screen.
                mags0.frm.LocationChanged += pEventParentLocation;
                mags0.plotMain.pnlPlot.LocationChanged += pEventParentLocation;
                mags0.plotMain.pnlPlot.Resize += pEventParentLocation;
                pEventParentVisible = new EventHandler(OnParentVisible);
                mags0.frm.VisibleChanged += pEventParentVisible;
                pEventLocation = new SimpleEvent(OnLocation);
                mags.view.EventZoom += pEventLocation;
                pEventColor = new SimpleEvent(OnEventColor);
                mags.ctrl.Channels.EventColor += pEventColor;
                pEventActive = new SimpleEventObject(OnEventActive);
                mags.view.EventActive += pEventActive;
                mags.ctrl.Channels.DrawStyle.EventStyle += pEventColor;
                // Calling the handler once applies the current channel colours and style now,
                // without waiting for the first event.
                OnEventColor();

                // The form starts hidden; later visibility comes from OnParentVisible through the
                // parent's VisibleChanged event and the timer ticks.
                Visible = false;
                Utils.Helper.frmHelp = null;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void ReleaseResources()
        {
            if (components != null)
            {
                components.Dispose();
            }
            // Both references are cleared below, so this check makes a second dispose skip the
            // unsubscription.
            if (mags0 != null)
            {
                mags0.frm.LocationChanged -= pEventParentLocation;
                mags0.plotMain.pnlPlot.LocationChanged -= pEventParentLocation;
                mags0.plotMain.pnlPlot.Resize -= pEventParentLocation;
                mags0.frm.VisibleChanged -= pEventParentVisible;
                mags.view.EventZoom -= pEventLocation;
                mags.ctrl.Channels.EventColor -= pEventColor;
                mags.view.EventActive -= pEventActive;
                mags.ctrl.Channels.DrawStyle.EventStyle -= pEventColor;
            }
            mags0 = null;
            mags = null;
        }

        /// <summary>
        /// The timer starts enabled at the WinForms default interval of 100 ms and calls
        /// OnParentVisible on each tick. Pink pixels are shown as transparent and the rest at 70%
        /// opacity.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrVisible = new System.Windows.Forms.Timer(this.components);
            this.ctx = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuShow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.ctx.SuspendLayout();
            this.SuspendLayout();
            // 
            // tmrVisible
            // 
            this.tmrVisible.Enabled = true;
            this.tmrVisible.Tick += new System.EventHandler(this.OnParentVisible);
            // 
            // ctx
            // 
            this.ctx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuShow,
            this.mnuClose});
            this.ctx.Name = "ctx";
            this.ctx.Size = new System.Drawing.Size(186, 70);
            // 
            // mnuShow
            // 
            this.mnuShow.Name = "mnuShow";
            this.mnuShow.Size = new System.Drawing.Size(185, 22);
            this.mnuShow.Text = "Show Zoom Window";
            this.mnuShow.Click += new System.EventHandler(this.mnuShow_Click);
            // 
            // mnuClose
            // 
            this.mnuClose.Name = "mnuClose";
            this.mnuClose.Size = new System.Drawing.Size(185, 22);
            this.mnuClose.Text = "Close";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // FrmAnaSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(160, 137);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmAnaSelect";
            this.Opacity = 0.7D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FrmAnaSelect";
            this.TransparencyKey = System.Drawing.Color.Pink;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrmAnaSelect_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmAnaSelect_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAnaSelect_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmAnaSelect_MouseMove);
            this.ctx.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Adapts the EventHandler signature of the parent form and panel events to the
        /// parameterless OnLocation.
        /// </summary>
        private void OnParentLocation(Object o, EventArgs e)
        {
            OnLocation();
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes the base disposal run even if unsubscribing throws.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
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
