/*
 * Hosts a Bode view with a magnitude plot and a phase plot, each framed by label panels, plus a
 * top strip of channel check boxes. OnUpdate copies each channel's Checked and Enabled state from
 * Bode onto its check box and then refreshes every panel. ShowPointsX builds hover labels for one
 * x position from the Bode tables, then sorts and merges them per panel and shows them through a
 * fixed pool of tooltips.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using Instrumentation;

namespace Instrumentation
{
    public partial class UCBodePlot : OODock
    {
        public OOBode Bode;
        public OOPushPins pushPins;
        public ToolStripMenuItem chkHotTrack;
        public OOCursor[] rgCursor;

        protected ToolStrip tstrip;
        protected SimpleEvent pEventUpdate;
        protected SimpleEvent pEventStyle;
        protected SimpleEvent pEventStatus;
        protected SimpleEvent pEventPreset;



        protected SplitContainer spl;//lower - upper part
        protected PnlPlot pnlPlot;//plot
        protected PnlPlot pnlPlot2;//plot2
        protected PnlPlot pnlLeft;//left side labels
        protected PnlPlot pnlRight;//right side labels
        protected PnlPlot pnlLeft2;//left side labels
        protected PnlPlot pnlRight2;//right side labels
        protected PnlPlot pnlTop;//channel marker
        protected PnlPlot pnlBottom;//frequency axis pnl
        protected PointF[] rgPoints;

        protected Label lblSts;

        protected double dX, dY;// analyze direction
        protected double ddX, ddY;// draging direction

        /// <summary>
        /// Tooltip display time in milliseconds, as ToolTip.Show takes it, so 20 seconds.
        /// </summary>
        static private int timeoutHL = 20000;
        protected ToolTip tip;
        /// <summary>
        /// The tooltip pool's length caps how many hover labels ShowPointsX can show at once.
        /// </summary>
        protected PnlSolid[] rgpnlHL;
        protected ToolTip[] rgTipHL;

        protected ToolStripDropDownButton splBtn;
        protected LockHL lockHL;
        protected Timer tmrHL;
        private double ddrag;
        private int countHL;

        private Point pHL;
        protected double pRulerPos, pRulerId;



        public void OnUpdate()
        {
            int n;
            CheckBox chk = null;
            for (n = 0; n < pnlTop.Controls.Count; n++)
            {
                
                // Only CheckBox children are touched; each box's TabIndex serves as its index into
                // Bode.Channel.
                if (pnlTop.Controls[n].GetType() != typeof(CheckBox))
                {
                    continue;
                }
                chk = (CheckBox)pnlTop.Controls[n];
                int y = chk.TabIndex;
                chk.Checked = Bode.Channel[y].Checked;
                chk.Visible = Bode.Channel[y].Enabled;
            }
            // Update Plot
            if (pnlPlot != null) pnlPlot.Update();
            if (pnlPlot2 != null) pnlPlot2.Update();
            if (pnlTop != null) pnlTop.Update();
            if (pnlBottom != null) pnlBottom.Update();
            if (pnlLeft != null) pnlLeft.Update();
            if (pnlRight != null) pnlRight.Update();
            if (pnlLeft2 != null) pnlLeft2.Update();
            if (pnlRight2 != null) pnlRight2.Update();
        }

        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }
        protected void DrawPlot2(Graphics g, Size s)
        {
            DrawPlot2(g, s.Width, s.Height);
        }
        protected void DrawTop(Graphics g, int w, int h)
        {
            
        }
        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }
        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }
        protected void DrawLeft2(Graphics g, Size s)
        {
            DrawLeft2(g, s.Width, s.Height);
        }
        protected void DrawRight2(Graphics g, Size s)
        {
            DrawRight2(g, s.Width, s.Height);
        }
        #region "High Lights"

        /// <summary>
        /// Pads s with two spaces for each character it falls short of l, so "ab" with l = 5 gets
        /// six spaces; strings already at or past l come back unchanged.
        /// </summary>
        private string SzFill(string s, int l)
        {
            int n;
            l = l - s.Length;
            for (n = 0; n < l * 2; n++)
                s = s + " ";
            return s;
        }
        /// <summary>
        /// x is a pixel column on pnlPlot; the table lookups receive the plot width along with it.
        /// </summary>
        private void ShowPointsX(BindingList<HT> rgHT, double x, int y)
        {
            int xI, n;
            int chn;
            OOBodeTab tab;
            double m;
            OOBodeTab tab2;
            double p2;
            string szC;
            double yt;
            double yt2;
            int chn2;
            double yph;

            yt = this.pnlPlot.Height;
            xI = this.pnlPlot.Width;

            yt2 = this.pnlPlot2.Height;

            for (chn = 0; chn < Bode.Channel.Length; chn++)
            {
                
                // Each checked and enabled channel gets up to two magnitude labels, one per table
                // from Bode.Tabz(0) and Tabz(1), marked S and C; missing tables and NaN values are
                // skipped.
                if (!Bode.Channel[chn].Checked || !Bode.Channel[chn].Enabled) continue;
                for (n = 0; n < 2; n++)
                {
                    
                    tab = Bode.Tabz(n);
                    if (tab == null) continue;
                    m = tab.MagAtX(chn, x, xI);
                    
                    if (double.IsNaN(m)) continue;
                   
                    // With Reference checked, each channel other than 0 is shown relative to
                    // channel 0 in the same table.
                    if (Bode.Reference.Checked)
                        if(chn != 0)
                            m = m - tab.MagAtX(0, x, xI);
                    // Maps MagTop to row 0 and MagTop - MagRange to the bottom; with top 10, range
                    // 60 and a 300-pixel plot, -20 dB lands at 300 * (1 - 30 / 60) = 150.
                    yph = yt * (1 - (m - Bode.MagTop.Value + Bode.MagRange.Value) / Bode.MagRange.Value);
                    if (n == 0) szC = "S";
                    else szC = "C";
                    rgHT.Add(new HT(this.pnlPlot, (int)(x + 2), (int)yph, szC + (chn + 1) + ": " + Math.Round(m, 2) + " dB"));
                }
            }


            // Phase labels appear only while Reference is checked, and only for channels from 1
            // up; they go on pnlPlot2, mapped through PhaseTop and PhaseRange the same way.
            for (chn2 = 1; chn2 < Bode.Channel.Length; chn2++)
            {
                
                if (!Bode.Channel[chn2].Checked || !Bode.Channel[chn2].Enabled || Bode.Reference.Checked == false) continue;
                for (n = 0; n < 2; n++)
                {
                    
                    tab2 = Bode.Tabz(n);
                    if (tab2 == null) continue;
                    
               
                    p2 = tab2.PhaseAtX(chn2, x, xI);

                    if (double.IsNaN(p2)) continue;
                    
                    yph = yt2 * (1 - (p2 - Bode.PhaseTop.Value + Bode.PhaseRange.Value) / Bode.PhaseRange.Value);
                    if (n == 0) szC = "S";
                    else szC = "C";
                    rgHT.Add(new HT(this.pnlPlot2, (int)(x + 2), (int)(yph), szC + (chn2 + 1) + ": " + Math.Round(p2, 2) + " deg"));

                    

                }
            }

            HT ht;
            // Magnitude entries were all added before phase entries, so each panel's labels form
            // one run. From the second entry on, labels outside their panel's height are dropped,
            // and same-panel neighbours out of order by y are swapped; each swap restarts the
            // scan, giving a bubble sort from top to bottom.
            for (n = 1; n < rgHT.Count; n++)
            {
                if (rgHT[n].pnl == pnlPlot)
                {
                    if (rgHT[n].y < 0 || rgHT[n].y > yt)
                    {
                        rgHT.RemoveAt(n);
                        n--;
                        continue;
                    }
                }
                if (rgHT[n].pnl == pnlPlot2)
                {
                    if (rgHT[n].y < 0 || rgHT[n].y > yt2)
                    {
                        rgHT.RemoveAt(n);
                        n--;
                        continue;
                    }
                }
                if (rgHT[n].pnl == rgHT[n - 1].pnl && rgHT[n].y < rgHT[n - 1].y)
                {
                    ht = rgHT[n];
                    rgHT[n] = rgHT[n - 1];
                    rgHT[n - 1] = ht;
                    n = 0;
                }
            }
            // A label whose top sits above the previous label's y on the same panel is folded into
            // it as an extra line, and that label's count n grows; the scan restarts after each
            // merge.
            for (n = 1; n < rgHT.Count; n++)
            {
                if (rgHT[n].pnl == rgHT[n - 1].pnl && rgHT[n].top < rgHT[n - 1].y)
                {
                    rgHT[n - 1].txt += Environment.NewLine + rgHT[n].txt;
                    rgHT[n - 1].n++;
                    rgHT.RemoveAt(n);
                    n = 0;
                }
            }
            // Only as many labels show as rgTipHL holds; each tip is shown briefly, activated,
            // then shown again at the same spot for timeoutHL.
            for (n = 0; n < rgHT.Count && n<rgTipHL.Length; n++)
            {
                rgTipHL[n].Show(rgHT[n].txt, rgHT[n].pnl, rgHT[n].x, rgHT[n].top, 1);
                rgTipHL[n].Active = true;
                rgTipHL[n].Show(rgHT[n].txt, rgHT[n].pnl, rgHT[n].x, rgHT[n].top, timeoutHL);
            }
        }
        #endregion

        /// <summary>
        /// The finally block makes base disposal run even if ReleaseResources throws.
        /// </summary>
        protected override void Dispose(bool b)
        {
            if (b)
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
