/*
 * Builds a zoom view for one scope view and ties it into the parent window. The constructor
 * creates the selection form, registers the view in Stick, adds a Window menu entry, places a dock
 * manager in the center panel and binds each tool of rgMag to that dock manager and its toolbar
 * item. Activating the view's selection focuses this form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
    public partial class FrmOsc2View
    {
        UCDockManager ucDockManager;
        public OOScopeControl Ctrl;
        public ToolStripMenuItem mnuW;
        public ToolStripMenuItem mnu;
        public OOScopeView pView;
        public OOMagMag rgMag;
        public FrmOsc2Select pSelect;
        Control pnlPlot;
        Form frmParent;

        FormWindowState fWindowState;
        public FrmOsc2View(OOScopeControl Ctrl, OOScopeView pView, Form frmParent, Control pnlPlot, Control pnlPlotDig )
        {
            bool badExit = false;
            // badExit becomes true only after the last step, so if any step throws, the finally
            // disposes the base form before the exception leaves the constructor.
            try
            {
                this.Ctrl = Ctrl;
                this.pView = pView;
                this.frmParent = frmParent;
                this.pnlPlot = pnlPlot;
                InitializeComponent();
                pSelect = new FrmOsc2Select(pView, this, frmParent, pnlPlot, pnlPlotDig);

                FrmOsc2View.Stick.Add(this);
                Utils.Helper.Add(this, null, frmParent);
                Icon = Utils.imgList.DigiIcon;
                // For view index 2 the name is "Zoom 2" and the title is "<parent title> - Zoom
                // 2"; the same name labels the menu entry and rgMag.
                Name = "Zoom " + pView.Index;
                mnuW = new ToolStripMenuItem(Name);
                mnuW.Name = "View#" + pView.Index;
                mnuW.Text = Name;
                Text = frmParent.Text + " - " + Name;
                // The Window drop-down is the shared OOControl.ctxWindows, to which each view adds
                // its own entry.
                mnuWindow.DropDown = OOControl.ctxWindows;
                OOControl.ctxWindows.Items.Add(mnuW);
                mnu = new ToolStripMenuItem("Zoom Window", null, this.OnWindowMnuClick);
                mnuW.DropDownItems.Add(mnu);
                ucDockManager = new UCDockManager(this, false);
                pnlCenter.Controls.Add(ucDockManager);
                pnlCenter.BringToFront();

                // Every tool is handed this view's window menu entry; the measure and data tools
                // also get Ctrl.
                rgMag = new OOMagMag(this.Name, this);
                rgMag.magZoom = new OOMagZoom(ucDockManager, mnuW, pView, mnuZoom, null);
                rgMag.magXYs = new OOMagXYs(ucDockManager, mnuW, pView, mnuXY, null);
                rgMag.magHist = new OOMagHist(ucDockManager, mnuW, pView, mnuHistogram, null);
                rgMag.magMeasure = new OOMagMeasure(Ctrl, ucDockManager, mnuW, pView, mnuMeasure, null);
                rgMag.magData = new OOMagData(ucDockManager, mnuW, Ctrl, pView, mnuData, null);
                rgMag.magDigEvents = new OOMagDigEvents(ucDockManager, mnuW, pView, mnuEvents, null);
                rgMag.magCursor = new OOMagCursor(ucDockManager, mnuW, pView, mnuCursor, null);
                rgMag.magFft = new OOMagFft(ucDockManager, mnuW, pView, mnuFFT, null);

                pView.pSelection.EventActivate += this.OnEventActive;
                mnuZoom.Image = Utils.imgList["XT"];
                mnuCursor.Image = Utils.imgList["cursor"];
                mnuHistogram.Image = Utils.imgList["histogram"];
                mnuMeasure.Image = Utils.imgList["measure"];
                mnuXY.Image = Utils.imgList["xy"];
                mnuFFT.Image = Utils.imgList["fft"];
                mnuData.Image = Utils.imgList["data"];
                mnuEvents.Image = Utils.imgList["events"];

                // The Events item is shown only when pView.pChannels.UseLog is set.
                mnuEvents.Visible = pView.pChannels.UseLog;
                
                Utils.Helper.frmHelp = null;
                badExit = true;
            }
            finally
            {
                if (!badExit)
                    base.Dispose(true);
            }
        }
    }
}
