using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    // ***********************************************************************
    // OODock: members the designer-side part above calls
    // ***********************************************************************
    public abstract partial class OODock
    {
        // **********************************************************************
        void DisposeMembers()
        {
            // The context menu is not a child control, so it is not disposed with the panel.
            if (mnuContext != null)
            {
                mnuContext.Dispose();
                mnuContext = null;
            }
            mnuPersistence = null;
            mnuW = null;
        }
    }

    // ***********************************************************************
    // OODock1
    // ***********************************************************************
    public abstract partial class OODock1
    {
        // **********************************************************************
        void DisposeMembers()
        {
            // The same delegate instances that the constructor attached are removed again.
            if (pView == null)
                return;
            pView.pChannels.EventConfig -= pEventConfig;
            pView.ViewSelection.ViewOn.EventView -= pEventSelection;
            pView.ViewVisible.ViewOn.EventView -= pEventVisible;
            pView.ViewFull.ViewOn.EventView -= pEventUpdate;
            pView.pChannels.DrawStyle.EventStyle -= pEventColor;
            pView.pChannels.EventColor -= pEventColor;
            pView.pChannels.EventData -= pEventUpdate;
            pView.pChannels.EventPlot -= pEventUpdate;
            pView.pChannels.EventOrder -= pEventUpdate;
            pView = null;
            ViewMode = null;
        }
    }

    // ***********************************************************************
    // OONotes
    // ***********************************************************************
    public partial class OONotes
    {
        // **********************************************************************
        void OnEventTextChanged(object o, EventArgs e)
        {
            // The notes live in the channel list, so they are saved with the scope settings.
            if (pView != null)
                pView.pChannels.SzNotes = txt.Text;
        }

        // **********************************************************************
        void DisposeMembers()
        {
            if (txt != null)
                txt.TextChanged -= OnEventTextChanged;
            pView = null;
        }
    }

    // ***********************************************************************
    // OOPlot: drawing, mouse, rulers, hot track, context menu and persistence
    // ***********************************************************************
    public partial class OOPlot
    {
        // **********************************************************************
        // Size wrappers for the PnlPlot draw delegates
        // **********************************************************************
        protected void DrawPlot(Graphics g, Size s)
        {
            DrawPlot(g, s.Width, s.Height);
        }

        protected void DrawLeft(Graphics g, Size s)
        {
            DrawLeft(g, s.Width, s.Height);
        }

        protected void DrawRight(Graphics g, Size s)
        {
            DrawRight(g, s.Width, s.Height);
        }

        protected void DrawTop(Graphics g, Size s)
        {
            DrawTop(g, s.Width, s.Height);
        }

        protected void DrawBottom(Graphics g, Size s)
        {
            DrawBottom(g, s.Width, s.Height);
        }

        // **********************************************************************
        /// <summary>
        /// Background and grid: ten divisions each way. With persistence on, the old picture is
        /// faded by a translucent background instead of cleared, so earlier traces stay visible.
        /// </summary>
        protected virtual void DrawPlot(Graphics g, int w, int h)
        {
            if (g == null || pView == null)
                return;
            OOScopeChannels chs = pView.pChannels;
            chs.DrawStyle.Apply(g);
            if (pnlPlot.Persistence && !pnlPlot.PersistenceDisable)
            {
                // Persistence 0..1: the larger it is, the less of the old picture is covered.
                int alpha = (int)(255 * (1 - chs.DrawStyle.Persistence));
                if (alpha < 8) alpha = 8;
                if (alpha > 255) alpha = 255;
                using (SolidBrush b = new SolidBrush(Color.FromArgb(alpha, chs.DrawBack.color)))
                    g.FillRectangle(b, 0, 0, w, h);
            }
            else
                g.Clear(chs.DrawBack.color);

            Pen pen = chs.DrawAxis.pen;
            for (int i = 1; i < 10; i++)
            {
                float x = (float)(1.0 * w * i / 10);
                float y = (float)(1.0 * h * i / 10);
                g.DrawLine(pen, x, 0, x, h);
                g.DrawLine(pen, 0, y, w, y);
            }
            g.DrawRectangle(pen, 0, 0, w - 1, h - 1);
        }

        // **********************************************************************
        /// <summary>
        /// Draws the channels in the given order from the back, so the first entry (the front
        /// channel) ends on top. The pixel points of each trace are kept in the channel view for
        /// hit testing and hot tracking.
        /// </summary>
        protected virtual unsafe void DrawPlot(Graphics g, int w, int h, OOScopeChannel[] rgChannel)
        {
            if (g == null || rgChannel == null || ViewMode == null || w < 2 || h < 2)
                return;
            OODrawStyle pds = pView.pChannels.DrawStyle;
            for (int n = rgChannel.Length - 1; n >= 0; n--)
            {
                OOScopeChannel c = rgChannel[n];
                if (c == null)
                    continue;
                OOScopeChannelView cv = ViewMode[c.Name];
                if (cv == null)
                    continue;
                cv.rgpTime = null;
                if (!c.Enabled || !c.IsData)
                    continue;
                OOScopeViewOn vo = cv.ViewOn;
                double vr = vo.VirtualRange;
                if (vr <= 0)
                    continue;
                // One sample before the left edge is drawn too, so the trace reaches the border.
                int first = (int)Math.Floor(vo.SampleFirst) - 1;
                if (first < 0) first = 0;
                int last = (int)Math.Ceiling(vo.SampleLastUp);
                if (last > c.ValidSamples - 1) last = c.ValidSamples - 1;
                int cnt = last - first + 1;
                if (cnt < 2)
                    continue;
                pds.Points(cnt);
                for (int i = 0; i < cnt; i++)
                {
                    pds.rgp[i].X = (float)vo.IdxW2X(first + i, w);
                    pds.rgp[i].Y = (float)c.VH2Y(c[first + i], h, vo.SY, vo.PY);
                }
                PointF[] rgp = c.PlotAnalog(g, cnt, 1.0 * w / vr, false);
                // The draw style reuses its point array for every trace, so the view keeps a copy.
                if (rgp != null)
                {
                    cv.rgpTime = new PointF[Math.Min(cnt, rgp.Length)];
                    Array.Copy(rgp, cv.rgpTime, cv.rgpTime.Length);
                }

                // Peak detect: the min/max pairs are drawn as an envelope over the trace.
                int dpm = c.DataPerMinMax;
                if (c.MinMaxDisplay && dpm > 0 && c.rgMin != null && c.rgMax != null)
                    DrawMinMax(g, w, h, c, vo, dpm);
            }
        }

        // **********************************************************************
        unsafe void DrawMinMax(Graphics g, int w, int h, OOScopeChannel c, OOScopeViewOn vo, int dpm)
        {
            OODrawStyle pds = pView.pChannels.DrawStyle;
            int m = c.DisplayMinMax;
            int kFirst = (int)Math.Floor(vo.SampleFirst / dpm) - 1;
            int kLast = (int)Math.Ceiling(vo.SampleLastUp / dpm) + 1;
            if (kFirst < 0) kFirst = 0;
            if (kLast > m - 1) kLast = m - 1;
            int cnt = kLast - kFirst + 1;
            if (cnt < 2)
                return;
            PointF[] rgMin = new PointF[cnt];
            PointF[] rgMax = new PointF[cnt];
            for (int i = 0; i < cnt; i++)
            {
                float x = (float)vo.IdxW2X((kFirst + i) * (double)dpm, w);
                rgMin[i].X = x;
                rgMax[i].X = x;
                rgMin[i].Y = (float)c.VH2Y(c.rgMin[kFirst + i], h, vo.SY, vo.PY);
                rgMax[i].Y = (float)c.VH2Y(c.rgMax[kFirst + i], h, vo.SY, vo.PY);
            }
            pds.PlotMinMax(g, c.DrawPlot.pen, c.DrawPlot.brush, rgMin, rgMax, cnt, false, false);
        }

        // **********************************************************************
        /// <summary>
        /// The dock content changed: all strips of the plot are drawn again.
        /// </summary>
        protected override void OnUpdate()
        {
            DoRedraw(pnlPlot);
            DoRedraw(pnlLeft);
            DoRedraw(pnlRight);
            DoRedraw(pnlTop);
            DoRedraw(pnlBottom);
        }

        // **********************************************************************
        protected static void DoRedraw(PnlPlot p)
        {
            if (p == null || p.IsDisposed)
                return;
            p.Update();
            p.Invalidate();
        }

        // **********************************************************************
        protected override void OnEventColor()
        {
            if (pView == null)
                return;
            Color c = pView.pChannels.DrawBack.color;
            pnlPlot.BackColor = c;
            // The rulers sit on the plot background too, and do not take the splitter's colour.
            pnlLeft.BackColor = c;
            pnlRight.BackColor = c;
            pnlTop.BackColor = c;
            pnlBottom.BackColor = c;
            if (tstrip != null)
                tstrip.BackColor = pnlTop.BackColor;
            if (splInt != null)
                splInt.BackColor = pView.pChannels.DrawAxis.color;
            DoDigVisible();
            DoAnaLayout();
            OnUpdate();
        }

        // **********************************************************************
        /// <summary>
        /// The digital plot below lines up with this plot, which starts after the left ruler.
        /// </summary>
        void DoAnaLayout()
        {
            if (pnlAna == null || pnlLeft == null)
                return;
            pnlAna.wpnlLeft = pnlLeft.Width;
            pnlAna.spl_Resize(null, null);
        }

        // **********************************************************************
        protected override void OnEventConfig()
        {
            if (pView == null)
                return;
            DoDigVisible();
            OnUpdate();
        }

        // **********************************************************************
        /// <summary>
        /// The digital panel below the main and zoom plots is shown only with logic channels.
        /// </summary>
        void DoDigVisible()
        {
            if (splInt == null)
                return;
            bool fDig = pView.pChannels.UseLog;
            if (splInt.Panel2Collapsed == fDig)
                splInt.Panel2Collapsed = !fDig;
        }

        // **********************************************************************
        // mouse
        // **********************************************************************
        /// <summary>
        /// fsHV records the drag kind: 1 pan and 4 zoom on the time rulers, 2 offset and 8 range on
        /// the level rulers, 16 a drag on the plot itself. dX and dY hold the last mouse position.
        /// </summary>
        protected void MouseDown(Object o, MouseEventArgs e)
        {
            dX = e.X;
            dY = e.Y;
            fsHV = 0;
            Control ctrl = o as Control;
            if (ctrl != null && ctrl.CanFocus)
                ctrl.Focus();
            if (e.Button == MouseButtons.Left)
            {
                if (o == pnlTop || o == pnlBottom)
                    fsHV = 1;
                else if (o == pnlLeft || o == pnlRight)
                    fsHV = 2;
                else
                    fsHV = 16;
                // A click on a trace brings that channel to the front.
                if (o == pnlPlot && ViewMode != null)
                {
                    OOScopeChannelView cv = ViewMode.HitTest(pnlPlot.Width, pnlPlot.Height, e.X, e.Y, 6, true);
                    if (cv != null && cv.pChannel.ZetOrder != 0)
                        pView.pChannels.BringToFront(cv.pChannel);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (o == pnlTop || o == pnlBottom)
                    fsHV = 4;
                else if (o == pnlLeft || o == pnlRight)
                    fsHV = 8;
                else if (mnuContext != null && ctrl != null)
                {
                    // The plot menu opens where the mouse is, so an added push pin lands there.
                    fContextPlot = true;
                    pHL = e.Location;
                    if (pushPins != null)
                    {
                        pushPins.pnlPlot = ctrl;
                        pushPins.ddX = e.X;
                        pushPins.ddY = e.Y;
                    }
                    mnuContext.Show(ctrl, e.Location);
                }
            }
        }

        // **********************************************************************
        protected void MouseUp(Object o, MouseEventArgs e)
        {
            fsHV = 0;
        }

        // **********************************************************************
        protected void MouseMove(Object o, MouseEventArgs e)
        {
            if (fsHV == 0 || e.Button == MouseButtons.None)
            {
                fsHV = 0;
                if (o == pnlPlot && chkHotTrack != null && chkHotTrack.Checked)
                    DoHotTrack(e.X, e.Y);
                return;
            }
            MouseMove(o, e.X, e.Y);
        }

        // **********************************************************************
        /// <summary>
        /// The default drag: the zoom view moves and sizes the selection, the main view moves and
        /// scales the time base and the front channel; the other views have their own or none.
        /// </summary>
        protected void DoDragView(Object o, int x, int y)
        {
            dX -= x;
            dY -= y;
            int w = Math.Max(1, pnlPlot.Width);
            int h = Math.Max(1, pnlPlot.Height);
            if (szCfg == "Zoom" && ViewMode != null && ViewMode.ViewOn is OOScopeViewOnSelection)
            {
                OOScopeViewOnSelection sel = (OOScopeViewOnSelection)ViewMode.ViewOn;
                PointF loc = sel.pLoc;
                SizeF siz = sel.pSize;
                // Dragging right by a plot width moves the selection left by its own width, so
                // the picture follows the mouse.
                if ((fsHV & (1 | 16)) != 0)
                    loc.X += (float)(dX / w * siz.Width);
                if ((fsHV & (2 | 16)) != 0)
                    loc.Y += (float)(dY / h * siz.Height);
                if ((fsHV & 4) != 0)
                {
                    float d = (float)(dX / w * siz.Width);
                    siz.Width += d;
                    loc.X -= d / 2;
                }
                if ((fsHV & 8) != 0)
                {
                    float d = (float)(-dY / h * siz.Height);
                    siz.Height += d;
                    loc.Y -= d / 2;
                }
                sel.SetLocSize(loc, siz);
            }
            else if (szCfg == "Main" && pView != null)
            {
                OOScopeChannelTime ct = pView.pChannels.ChannelTime;
                if ((fsHV & 1) != 0 && ct.Offset.Enabled)
                    ct.Offset.VValue += dX / w * ct.Range.Value;
                if ((fsHV & 4) != 0 && ct.Range.Enabled)
                    ct.Range.Value += dX / w * ct.Range.Value;
                OOScopeChannel ch = pView.pChannels.FrontChannel;
                if (ch != null && ch.Offset != null && ch.Range != null)
                {
                    if ((fsHV & 2) != 0 && ch.Offset.Enabled)
                        ch.Offset.VValue += dY / h * ch.Range.Value;
                    if ((fsHV & 8) != 0 && ch.Range.Enabled)
                        ch.Range.Value -= dY / h * ch.Range.Value;
                }
            }
            dX = x;
            dY = y;
        }

        // **********************************************************************
        // hot track
        // **********************************************************************
        void DoHotTrack(int x, int y)
        {
            if (ViewMode == null || rgpnlHL == null || (lockHL != null && lockHL.Visible))
                return;
            pHL = new Point(x, y);
            double xx = x;
            // The front trace is searched around the mouse for the point closest to its height,
            // so the marker snaps onto the curve.
            OOScopeChannel front = pView.pChannels.FrontChannel;
            if (front != null)
            {
                OOScopeChannelView cv = ViewMode[front.Name];
                if (cv != null && cv.rgpTime != null)
                {
                    double xh = HotTrackX(cv, x - 10, x + 10, y, 5);
                    if (xh >= 0)
                        xx = xh;
                }
            }
            HideHL();
            ShowPointsX(xx, y, null);
        }

        // **********************************************************************
        /// <summary>
        /// Marks each channel's level at plot column x and labels it. fAll also takes traces far
        /// from yMouse, fTime adds the time of the column to the labels; szy, when given, is shown
        /// at the mouse.
        /// </summary>
        protected void ShowPointsX(double x, int yMouse, String szy, bool fAll, bool fTime)
        {
            if (ViewMode == null || rgpnlHL == null || rgTipHL == null)
                return;
            int w = pnlPlot.Width;
            int h = pnlPlot.Height;
            if (x < 0 || x > w)
                return;
            OOScopeChannel[] rg = pView.pChannels.ChannelOrder;
            string szTime = "";
            if (fTime)
            {
                double t = pView.pChannels.ChannelTime.TimeOf(ViewMode.ViewOn.XW2Idx(x, w));
                szTime = Utils.NiceValue(t, pView.pChannels.ChannelTime.Precision, "s");
            }
            int k = 0;
            for (int i = 0; i < rg.Length && k < rgpnlHL.Length && k < rgTipHL.Length - 1; i++)
            {
                OOScopeChannel c = rg[i];
                if (c == null || !c.Enabled || !c.IsData)
                    continue;
                OOScopeChannelView cv = ViewMode[c.Name];
                if (cv == null)
                    continue;
                double y = cv.YAtX(x, w, h);
                if (double.IsNaN(y) || y < 0 || y > h)
                    continue;
                if (!fAll && Math.Abs(y - yMouse) > 10)
                    continue;
                double v = cv.VAtX(x, w, h);
                string sz = c.LName + ": " + Utils.NiceValue(v, c.Range.Value / 1000, c.Units);
                if (fTime)
                    sz += Environment.NewLine + szTime;
                int d = (int)Math.Max(4, pView.pChannels.DrawStyle.LineWidth + 3);
                rgpnlHL[k].BackColor = c.DrawText.color;
                rgpnlHL[k].Location = new Point((int)x - d / 2, (int)y - d / 2);
                rgpnlHL[k].Size = new Size(d, d);
                rgpnlHL[k].Visible = true;
                rgTipHL[k].Active = true;
                rgTipHL[k].Show(sz, pnlPlot, (int)x + d, (int)y - 2 * d, timeoutHL);
                k++;
            }
            if (!string.IsNullOrEmpty(szy))
            {
                rgTipHL[rgTipHL.Length - 1].Active = true;
                rgTipHL[rgTipHL.Length - 1].Show(szy, pnlPlot, (int)x + 8, yMouse + 8, timeoutHL);
            }
            if (k > 0 || !string.IsNullOrEmpty(szy))
                StartTimerHL();
        }

        // **********************************************************************
        protected void HideHL()
        {
            if (tmrHL != null)
                tmrHL.Stop();
            countHL = 0;
            if (rgpnlHL != null)
                for (int i = 0; i < rgpnlHL.Length; i++)
                    if (rgpnlHL[i].Visible)
                        rgpnlHL[i].Visible = false;
            if (rgTipHL != null)
                for (int i = 0; i < rgTipHL.Length; i++)
                {
                    rgTipHL[i].Hide(pnlPlot);
                    rgTipHL[i].Active = false;
                }
        }

        // **********************************************************************
        protected void StartTimerHL()
        {
            countHL = 0;
            if (tmrHL != null && !tmrHL.Enabled)
                tmrHL.Start();
        }

        // **********************************************************************
        void OnTimerHL(object o, EventArgs e)
        {
            // The markers go away after timeoutHL, or at once when the mouse has left the plot
            // while hot tracking.
            countHL += tmrHL.Interval;
            bool fOut = chkHotTrack != null && chkHotTrack.Checked &&
                !pnlPlot.ClientRectangle.Contains(pnlPlot.PointToClient(Control.MousePosition));
            if (countHL >= timeoutHL || fOut)
                HideHL();
        }

        // **********************************************************************
        void OnHotTrackCheckedChanged(object o, EventArgs e)
        {
            if (!chkHotTrack.Checked)
                HideHL();
        }

        // **********************************************************************
        // cursors
        // **********************************************************************
        /// <summary>
        /// The two time cursors give the left and right edges of the selection, the two level
        /// cursors its top and bottom; a cursor not placed yet leaves that edge as it was.
        /// </summary>
        void DoRuler(object o)
        {
            if (rgCursor == null || pView == null)
                return;
            OOCursor cur = o as OOCursor;
            if (cur != null)
            {
                pRulerId = Array.IndexOf(rgCursor, cur);
                pRulerPos = cur.dPos;
            }
            PointF loc = pView.pSelection.pLoc;
            SizeF siz = pView.pSelection.pSize;
            double x1 = rgCursor[0].dPos, x2 = rgCursor[1].dPos;
            double y1 = rgCursor[2].dPos, y2 = rgCursor[3].dPos;
            if (x1 >= 0 && x2 >= 0)
            {
                loc.X = (float)Math.Min(x1, x2);
                siz.Width = (float)Math.Abs(x2 - x1);
            }
            else if (x1 >= 0 || x2 >= 0)
                loc.X = (float)Math.Max(x1, x2);
            if (y1 >= 0 && y2 >= 0)
            {
                loc.Y = (float)Math.Min(y1, y2);
                siz.Height = (float)Math.Abs(y2 - y1);
            }
            else if (y1 >= 0 || y2 >= 0)
                loc.Y = (float)Math.Max(y1, y2);
            pView.pSelection.SetLocSize(loc, siz);
        }

        // **********************************************************************
        void DoRulerClick(object o)
        {
            DoRedraw(pnlPlot);
            if (pnlAna != null)
                DoRedraw(pnlAna.pnlPlot);
        }

        // **********************************************************************
        // context menu
        // **********************************************************************
        void mnuContext_Opening(object o, CancelEventArgs e)
        {
            // Opened from the options button, a new push pin goes to the middle of the plot.
            if (!fContextPlot && pushPins != null)
            {
                pushPins.pnlPlot = pnlPlot;
                pushPins.ddX = pnlPlot.Width / 2;
                pushPins.ddY = pnlPlot.Height / 2;
            }
            if (pushPins != null)
                pushPins.mnuPushPinDel.Enabled = pushPins.PushPinsCount() > 0;
            mnuPersistence.Enabled = !pnlPlot.PersistenceDisable;
        }

        // **********************************************************************
        void mnuContext_Closing(object o, ToolStripDropDownClosingEventArgs e)
        {
            // Toggling an option keeps the menu open, so several options can be set in a row.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked &&
                ((chkHotTrack != null && chkHotTrack.Selected) || mnuPersistence.Selected))
            {
                e.Cancel = true;
                return;
            }
            fContextPlot = false;
        }

        // **********************************************************************
        void mnuPersistence_CheckedChanged(object o, EventArgs e)
        {
            pnlPlot.Persistence = mnuPersistence.Checked;
            DoRedraw(pnlPlot);
        }

        // **********************************************************************
        // data as text
        // **********************************************************************
        public override OOHeaderData ToText()
        {
            return ToText(CultureInfo.CurrentCulture);
        }

        public override OOHeaderData ToText(CultureInfo culture)
        {
            return ViewData(ViewMode, culture);
        }

        /// <summary>
        /// The samples a view mode shows: a time column and one column per enabled channel that
        /// holds data. Null when there is nothing to show.
        /// </summary>
        public static unsafe OOHeaderData ViewData(OOScopeViewMode vm, CultureInfo culture)
        {
            if (vm == null)
                return null;
            OOScopeChannels chs = vm.pChannels;
            List<OOScopeChannel> rg = new List<OOScopeChannel>();
            for (int i = 0; i < chs.Count; i++)
            {
                OOScopeChannel c = chs[i];
                if (c != null && c.Enabled && c.IsData && vm[c.Name] != null)
                    rg.Add(c);
            }
            OOScopeViewOn vo = vm.ViewOn;
            int first = (int)Math.Round(vo.SampleFirst);
            int last = (int)Math.Round(vo.SampleLast);
            int n = last - first + 1;
            if (rg.Count == 0 || n <= 0)
                return null;
            OOHeaderData hd = new OOHeaderData(rg.Count + 1, 1, n);
            if (culture != null)
            {
                hd.Culture = culture;
                hd.szListSeparator = culture.TextInfo.ListSeparator;
            }
            hd.HasLabel = 1;
            hd.Header[0, 0] = "Time (s)";
            for (int j = 0; j < rg.Count; j++)
                hd.Header[j + 1, 0] = rg[j].Name + " (" + rg[j].Units + ")";
            for (int i = 0; i < n; i++)
            {
                hd.Data[0, i] = chs.ChannelTime.TimeOf(first + i);
                for (int j = 0; j < rg.Count; j++)
                    hd.Data[j + 1, i] = rg[j][first + i];
            }
            hd.CommentsAdd();
            if (chs.pDatCfg != null && chs.pDatCfg.pDat != null)
                hd.Comments.Add("Date Time", chs.pDatCfg.SzTime);
            hd.Comments.Add("Sample rate", Utils.NiceValue(chs.ChannelTime.TimeBase.RealFreq, 1, "Hz"));
            hd.Comments.Add("Samples", n.ToString(CultureInfo.InvariantCulture));
            hd.Range = n;
            return hd;
        }

        // **********************************************************************
        // settings
        // **********************************************************************
        public virtual void LoadSettings(AppSettings cfg, String szKey)
        {
            if (chkHotTrack != null)
            {
                chkHotTrack.Checked = cfg.Get(szKey + ".hottrack", false);
            }
            if (rgCursor != null)
            {
                for (int i = 0; i < rgCursor.Length; i++)
                {
                    rgCursor[i].dPos = cfg.Get(szKey + ".ruler" + i, -1.0);
                    rgCursor[i].PnlPlotResize(null, null);
                }
                DoRuler(null);
            }
            if (splInt != null)
            {
                // Stored as a fraction of the height, see SaveSettings.
                double d = cfg.Get(szKey + ".splitter.digital", 0.7);
                int dist = (int)(d * splInt.Height);
                if (dist > splInt.Panel1MinSize && dist < splInt.Height - splInt.Panel2MinSize - splInt.SplitterWidth)
                    splInt.SplitterDistance = dist;
            }
            pushPins.LoadSettings(cfg, szKey + ".pushpin");
            if (pnlAna != null)
            {
                pnlAna.LoadSettings(cfg, szKey + ".ana");
            }
        }

        // **********************************************************************
        void DisposeMembers()
        {
            if (tmrHL != null)
            {
                tmrHL.Stop();
                tmrHL.Dispose();
                tmrHL = null;
            }
            if (rgTipHL != null)
            {
                for (int i = 0; i < rgTipHL.Length; i++)
                    rgTipHL[i].Dispose();
                rgTipHL = null;
            }
            if (pushPins != null)
            {
                pushPins.Dispose();
                pushPins = null;
            }
            rgCursor = null;
            Ctrl = null;
        }
    }
}
