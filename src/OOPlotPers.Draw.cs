using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
  /// <summary>
  /// Persistence view: how often each screen point was hit over the acquisitions counted by the
  /// model (OOScopePers), one colour map per real channel over the main time view. Counting runs
  /// while the view is open; Clear starts over.
  /// </summary>
  public partial class OOPlotPers
  {
    protected SimpleEvent pEventAcq;

    public OOPlotPers(OOScopeControl Ctrl)
      : base(Ctrl.rgView[0], null, "Persistence")
    {
      Boolean fOK = false;
      try
      {
        this.Ctrl = Ctrl;
        Title = "Persistence";
        Utils.Helper.Add(pnlPlot, "osc.view.persistence");

        btnClear = new ToolStripButton("Clear");
        btnClear.DisplayStyle = ToolStripItemDisplayStyle.Text;
        btnClear.Click += new EventHandler(OnClearClick);
        tstrip.Items.Insert(0, btnClear);

        pEventAcq = new SimpleEvent(OnUpdate);
        Ctrl.Pers.EventAcq += pEventAcq;
        Ctrl.Pers.Enabled = true;
        Ctrl.Pers.Clear(true);
        OnEventColor();
        fOK = true;
      }
      finally
      {
        if (!fOK) base.Dispose(true);
      }
    }

    void OnClearClick(object o, EventArgs e)
    {
      Ctrl.Pers.Clear(true);
      OnUpdate();
    }

    protected override void DrawPlot(Graphics g, Int32 w, Int32 h)
    {
      base.DrawPlot(g, w, h);
      if (g == null || Ctrl == null) return;
      OOScopePers pers = Ctrl.Pers;
      pers.DoBmps();
      if (pers.cPers == 0 || pers.xPers <= 0) return;
      Rectangle src = new Rectangle(0, 0, pers.xPers, OOScopePers.yPers);
      for (int ch = pers.Bmps.Length - 1; ch >= 0; ch--)
      {
        OOScopeChannel c = Ctrl.pChannels.RealChannels[ch];
        if (c == null || !c.Enabled || pers.Bmps[ch] == null || pers.DataMax[ch] == 0) continue;
        g.DrawImage(pers.Bmps[ch], new Rectangle(0, 0, w, h), src, GraphicsUnit.Pixel);
      }
      // The colour legend: rare hits at the bottom, the most frequent at the top.
      if (pers.BmpPalette != null && w > 20)
        g.DrawImage(pers.BmpPalette, new Rectangle(w - 8, 4, 4, Math.Max(1, h - 8)));
    }

    protected override void DrawTop(Graphics g, Int32 w, Int32 h)
    {
      string sz = "Persistence: " + Ctrl.Pers.cPers + " acquisitions";
      if (Ctrl.Pers.cPers > 1)
        sz += " in " + Utils.NiceValue(new TimeSpan(Ctrl.Pers.tickLast - Ctrl.Pers.tickFirst).TotalSeconds, 0.1, "s");
      Utils.DrawString(g, sz, pView.pChannels.DrawStyle.PlotFont, pView.pChannels.DrawText.brush, 2, 2);
    }

    protected void DisposeResources()
    {
      if (Ctrl != null)
      {
        if (pEventAcq != null) Ctrl.Pers.EventAcq -= pEventAcq;
        Ctrl.Pers.Enabled = false;
      }
      if (btnClear != null)
        btnClear.Click -= new EventHandler(OnClearClick);
      if (tip != null) tip.Dispose();
      if (tip2 != null) tip2.Dispose();
    }
  }
}
