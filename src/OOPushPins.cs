/*
 * Manages note pins placed on one or two plot panels. The constructor creates the add and delete
 * menu items and an empty bound list. The menu handlers and LoadSettings fill or clear that list.
 * SaveSettings and LoadSettings move each pin's text, note offset, size, relative location and
 * menu check states to and from an AppSettings store, under keys built from one prefix.
 * LoadSettings needs pnlPlots or pnlPlot to be set before it runs, because each pin is created on
 * one of those panels.
 */
namespace Instrumentation
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public partial class OOPushPins : IDisposable
    {
        public ToolStripMenuItem mnuPushPin;     // menu items
        public ToolStripMenuItem mnuPushPinDel;
        
        /// <summary>
        /// Pins are kept in creation order, and a pin's index here is the number in each of its
        /// saved keys, so save and load use the same order.
        /// </summary>
        public BindingList<PushPin> rgPushPins;         // list with data  
        
        public Control pnlPlot;                 // parents
        /// <summary>
        /// Two slots. SaveSettings records a pin whose parent is slot 1 as panel 1 and any other
        /// pin as panel 0.
        /// </summary>
        public Control[] pnlPlots;                  // plots
        public OODrawStyle ds;                     // properties
        public int ddX, ddY;                        // variables

        // constructors
        public OOPushPins(Control pnlPlot, OODrawStyle ds)   // constructor, set variables, and initialize
        {
            this.pnlPlot = pnlPlot;
            this.ds = ds;
            this.pnlPlots = new Control[2];

            this.mnuPushPin = new ToolStripMenuItem("Add PushPin");
            this.mnuPushPin.Click += mnuPushPin_Click;
            this.mnuPushPinDel = new ToolStripMenuItem("Delete PushPins");
            this.mnuPushPinDel.Click += mnuPushPinDel_Click;

            this.rgPushPins = new BindingList<PushPin>();
        }
      
        // events
        public void mnuPushPinDel_Click(object o, EventArgs e)
        {
            this.PushPinsClear();
        }

        // transfer data
        public void SaveSettings(AppSettings cfg, string szKey)
        {
            int i;
            int iPanel;
            int cPushPins = this.PushPinsCount();

            // Keys are the prefix plus a suffix. With prefix "pins", the count goes under
            // "pins.count" and pin 2's text under "pins2.text".
            cfg.Set(szKey + ".count", cPushPins);            
            for (i = 0; i < cPushPins; i++)
            {
                    // This is a reference comparison with the second plot, so a pin whose parent
                    // matches neither slot is still saved as panel 0.
                    if (this.pnlPlots[1] == this.rgPushPins[i].Parent)
                    {
                        iPanel = 1;
                    }
                    else
                    {
                        iPanel = 0;
                    }
                    cfg.Set(szKey + i + ".panel", iPanel);
                    cfg.Set(szKey + i + ".text", this.rgPushPins[i].lbl.Text);
                    cfg.Set(szKey + i + ".offset", this.rgPushPins[i].NoteOffset);     
                    Size sSize = this.rgPushPins[i].lbl.Size;
                    cfg.Set(szKey + i + ".size", sSize);
                    cfg.Set(szKey + i + ".location", this.rgPushPins[i].pLoc);
                    cfg.Set(szKey + i + ".lock", this.rgPushPins[i].mnuLock.Checked);
                    cfg.Set(szKey + i + ".autosize", this.rgPushPins[i].mnuAutoSize.Checked);
                    cfg.Set(szKey + i + ".autohide", this.rgPushPins[i].mnuAutoHide.Checked);
            }
        }

        public void LoadSettings(AppSettings cfg, string szKey)
        {
            int i;
            PushPin pin = null;
            // Existing pins are cleared first, so loading replaces the list instead of appending
            // to it.
            this.PushPinsClear();

            int cPushPins = cfg.Get(szKey + ".count", 0);

            // At most 16 pins are read, whatever count is stored; a zero or negative count reads
            // none.
            for (i = 0; i < cPushPins && i < 16; i++)
            {
                    int iPanel = cfg.Get(szKey + i + ".panel", 0);
                    if (iPanel < 0)
                        iPanel = 0;
                    if (iPanel > 1)
                        iPanel = 1;                    
                    // When the chosen slot is null, pnlPlot keeps its current value, possibly the
                    // panel of the previous pin. The assignment changes the field itself, so it
                    // lasts after loading.
                    if(pnlPlots[iPanel] != null)
                        pnlPlot = pnlPlots[iPanel];
                    if(pnlPlot == null)
                        continue;
                    pin = new PushPin(pnlPlot, ds);
                    this.rgPushPins.Add(pin);
                    pin.lbl.Text = cfg.Get(szKey + i + ".text", "Notes...");
					Point point = new Point(16, -16);
					Point noteOffset = cfg.Get(szKey + i + ".offset", point);
					pin.NoteOffset = noteOffset;
					Size size = cfg.Get(szKey + i + ".size", new Size(60, 20));
					pin.lbl.Size = size;
					// The default location staggers pins along the diagonal in sixteenths, so pin
					// 4 defaults to (0.25, 0.25).
					PointF pointF = new PointF((float)(1.0 * (double)i / 16.0), (float)(1.0 * (double)i / 16.0));
					PointF location = cfg.Get(szKey + i + ".location", pointF);
					pin.pLoc = location;
					// pLoc is a fraction of the panel size. On a 400 by 200 panel, (0.25, 0.25)
					// gives the pixel point (100, 50), with the cast truncating toward zero.
					Point pt = new Point((int)((double)pin.pLoc.X * (double)this.pnlPlot.Width), (int)((double)pin.pLoc.Y * (double)this.pnlPlot.Height));            
					pin.SetLocation(pt, false);
					bool flag = cfg.Get(szKey + i + ".lock", false);
            pin.mnuLock.Checked = flag;
					bool flag2 = cfg.Get(szKey + i + ".autosize", false);
            pin.mnuAutoSize.Checked = flag2;
					bool flag3 = cfg.Get(szKey + i + ".autohide", false);
            pin.mnuAutoHide.Checked = flag3;
            }
        }

        // cleanup      
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) { if (disposing){Destroy();return;} }
        /// <summary>
        /// Dispose(true) calls Destroy and then suppresses finalization; the false path does
        /// nothing.
        /// </summary>
        public void Dispose(){this.Dispose(true);GC.SuppressFinalize(this);return;}
    }
}
