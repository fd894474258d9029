/*
 * Renders the network analyzer's views onto PnlPlot panels; each panel calls back one Draw method
 * with its graphics and size. BodeDraw holds the shared geometry: the log mapping between hertz
 * and pixels, the 1-2-5 ticks, ruler labels, point lines and pens. Curve views loop n from 1 down
 * to 0 over Bode.Tabz(n), so the snapshot is drawn first and the live sweep lies on top. The time
 * and spectrum views draw the last step's samples instead. Dragging a ruler writes the Bode's top
 * or gain values, and hovering shows a tip worked out from the pixel under the mouse.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// Drawing shared by the network analyzer's views: background and grid, the log frequency axis
	/// of the sweep, and the scale labels.
	/// </summary>
	static class BodeDraw
	{
		public static void Back(Graphics g, OOBode Bode, int w, int h)
		{
			Bode.DrawStyle.Apply(g);
			g.Clear(Bode.DrawBack.color);
		}

		/// <summary>Ten divisions each way; with fLogX the verticals sit at the 1-2-5 frequencies.</summary>
		public static void Grid(Graphics g, OOBode Bode, int w, int h, bool fLogX)
		{
			Pen pen = Bode.DrawAxis.pen;
			// The axis pen is shared, so its width is set on every call to follow the style's grid
			// width.
			pen.Width = (float)Bode.DrawStyle.GridWidth;
			// Nine inner lines sit at tenths of the size: for h 200 the horizontal lines fall at y
			// 20, 40 and so on to 180. The border is drawn separately.
			for (int i = 1; i < 10; i++)
			{
				float y = (float)(1.0 * h * i / 10);
				g.DrawLine(pen, 0, y, w, y);
				if (!fLogX)
				{
					float x = (float)(1.0 * w * i / 10);
					g.DrawLine(pen, x, 0, x, h);
				}
			}
			// In log mode the vertical lines follow Ticks, so their count and spacing change with
			// the sweep.
			if (fLogX)
				foreach (double hz in Ticks(Bode))
				{
					float x = (float)HzX(Bode, hz, w);
					g.DrawLine(pen, x, 0, x, h);
				}
			// Using width and height less one keeps the right and bottom border lines inside the
			// panel.
			g.DrawRectangle(pen, 0, 0, w - 1, h - 1);
		}

		/// <summary>
		/// S and E put the sweep's ends in order, so a sweep entered from high to low maps the same
		/// as one from low to high.
		/// </summary>
		public static double S(OOBode Bode) { return Math.Min(Bode.FreqStart.Value, Bode.FreqStop.Value); }
		public static double E(OOBode Bode) { return Math.Max(Bode.FreqStart.Value, Bode.FreqStop.Value); }

		public static double HzX(OOBode Bode, double hz, int w)
		{
			double s = S(Bode), e = E(Bode);
			// A sweep of a single frequency has no log span, so every frequency maps to the centre
			// instead of dividing by zero.
			if (s == e) return w / 2.0;
			// Example: s 10 Hz, e 10 kHz and w 301 give x = 300 · log10(100/10) / 3 = 100 for 100
			// Hz. Frequencies outside the sweep map below 0 or past w − 1.
			return (w - 1) * Math.Log10(hz / s) / Math.Log10(e / s);
		}

		public static double XHz(OOBode Bode, double x, int w)
		{
			// The inverse of HzX: with the same sweep, x 100 gives 10 · 1000^(100/300) = 100 Hz.
			// Max(1, w − 1) keeps the divisor above zero on panels one pixel wide or less.
			return S(Bode) * Math.Pow(E(Bode) / S(Bode), x / Math.Max(1, w - 1));
		}

		/// <summary>The 1, 2 and 5 of each decade within the sweep.</summary>
		public static double[] Ticks(OOBode Bode)
		{
			BindingList<double> rg = new BindingList<double>();
			double s = S(Bode), e = E(Bode);
			// Starts at the decade at or below the start. For s 30 that decade is 10, so 10 and 20
			// are skipped and 50 is the first tick, followed by 100, 200, 500 and so on up to e.
			// No new decade starts once 60 ticks exist.
			for (double d = Math.Pow(10, Math.Floor(Math.Log10(s))); d <= e && rg.Count < 60; d *= 10)
				foreach (double k in new double[] { 1, 2, 5 })
					if (d * k >= s && d * k <= e) rg.Add(d * k);
			// The growable list is copied into an array of the exact count.
			double[] r = new double[rg.Count];
			rg.CopyTo(r, 0);
			return r;
		}

		public static void FreqAxis(Graphics g, OOBode Bode, int w, int h, int xOff)
		{
			g.Clear(Bode.DrawBack.color);
			Font f = Bode.DrawStyle.PlotFont;
			foreach (double hz in Ticks(Bode))
			{
				string sz = Utils.NiceValue(hz, hz / 100, "Hz");
				// xOff shifts each label by the left ruler's width, because the axis panel also
				// spans the ruler; each label is centred on its grid line's x.
				float x = (float)HzX(Bode, hz, w) + xOff;
				SizeF sf = g.MeasureString(sz, f);
				g.DrawString(sz, f, Bode.DrawText.brush, x - sf.Width / 2, 2);
			}
		}

		/// <summary>Labels of ten vertical divisions from top down by range.</summary>
		public static void Scale(Graphics g, OOBode Bode, int w, int h, double top, double range, string szUnit, bool fRight)
		{
			g.Clear(Bode.DrawBack.color);
			Font f = Bode.DrawStyle.PlotFont;
			// Eleven labels, one per division line: top 20 and range 100 give 20, 10, 0 and so on
			// down to −80.
			for (int i = 0; i <= 10; i++)
			{
				string sz = Utils.NiceValue(top - range * i / 10, range / 100, szUnit);
				SizeF sf = g.MeasureString(sz, f);
				float y = (float)(1.0 * (h - 1) * i / 10) - sf.Height / 2;
				// Each label is centred on its line, then clamped so the first and last labels
				// stay fully inside the panel.
				y = Math.Max(0, Math.Min(h - sf.Height, y));
				// On a right-hand ruler the labels hug its left edge; on a left ruler they end 2
				// px before its right edge, next to the plot.
				g.DrawString(sz, f, Bode.DrawText.brush, fRight ? 2 : w - sf.Width - 2, y);
			}
		}

		public static void Line(Graphics g, Pen pen, PointF[] rg, int c)
		{
			// Only the first c points are used because the buffer may be longer than the curve. A
			// single point is drawn as a small circle, and zero points draw nothing.
			if (c >= 2)
			{
				PointF[] r = new PointF[c];
				Array.Copy(rg, r, c);
				g.DrawLines(pen, r);
			}
			else if (c == 1)
				g.DrawEllipse(pen, rg[0].X - 2, rg[0].Y - 2, 4, 4);
		}

		/// <summary>Magnitude of channel c at step i as the plots show it: against channel 1 with the reference on, then the channel's gain and offset.</summary>
		public static double Mag(OOBode Bode, OOBodeTab t, int c, int i)
		{
			double m = t.BodeMag[c][i];
			// With the reference on, another channel shows its difference from channel 1: −6 dB
			// against −1 dB gives −5 dB, which is then scaled by BodeGain and shifted by
			// BodeOffset. Channel 1 itself is never referenced.
			if (Bode.Reference.Checked && c != 0) m -= t.BodeMag[0][i];
			return m * Bode.Channel[c].BodeGain + Bode.Channel[c].BodeOffset;
		}

		public static bool Shown(OOBode Bode, int c)
		{
			// A channel must be both checked and enabled to be drawn or listed in a tip.
			return Bode.Channel[c].Checked && Bode.Channel[c].Enabled;
		}

		public static Pen PenOf(OOBode Bode, int c, int n)
		{
			// The snapshot is drawn wider and faint under the live sweep.
			OODraw d = Bode.Channel[c].Draw;
			// The live pen's width follows LineWidth on each call. The snapshot pen becomes the
			// channel colour at alpha 96, solid and three times as wide.
			if (n == 0)
			{
				d.pen.Width = (float)Bode.DrawStyle.LineWidth;
				return d.pen;
			}
			d.pen3.Color = Color.FromArgb(96, d.Color);
			d.pen3.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			d.pen3.Width = (float)(3 * Bode.DrawStyle.LineWidth);
			return d.pen3;
		}
	}

	/* ================================================================ */
	/// <summary>The Bode plot: magnitude above, phase below, over the log frequency axis.</summary>
	public partial class UCBodePlot
	{
		private ToolStripMenuItem mnuReference;
		/// <summary>
		/// Holds 0 when no ruler drag is under way, 1 for the magnitude ruler and 2 for the phase
		/// ruler.
		/// </summary>
		private int ddragPnl;

		public UCBodePlot(OOBode Bode) : base(null, "Bode")
		{
			// If any step throws, the finally disposes the base control, and the exception still
			// reaches the caller.
			bool fSuccess = false;
			try
			{
				this.Bode = Bode;
				spl = new SplitContainer();
				spl.Dock = DockStyle.Fill;
				spl.Orientation = Orientation.Horizontal;
				pnlPlot = new PnlPlot(DrawPlot, Bode.DrawStyle);
				pnlPlot2 = new PnlPlot(DrawPlot2, Bode.DrawStyle);
				pnlLeft = new PnlPlot(DrawLeft, Bode.DrawStyle);
				pnlRight = new PnlPlot(DrawRight, Bode.DrawStyle);
				pnlLeft2 = new PnlPlot(DrawLeft2, Bode.DrawStyle);
				pnlRight2 = new PnlPlot(DrawRight2, Bode.DrawStyle);
				pnlTop = new PnlPlot(DrawTop, Bode.DrawStyle);
				pnlBottom = new PnlPlot(DrawBottom, Bode.DrawStyle);
				Utils.Helper.Add(pnlPlot, "bode.plot.mag");
				Utils.Helper.Add(pnlPlot2, "bode.plot.phase");
				pnlPlot.Dock = pnlPlot2.Dock = DockStyle.Fill;
				pnlLeft.Dock = pnlLeft2.Dock = DockStyle.Left;
				pnlLeft.Size = pnlLeft2.Size = new Size(Utils.WRuler, 20);
				pnlRight.Dock = pnlRight2.Dock = DockStyle.Right;
				pnlRight.Size = pnlRight2.Size = new Size(20, 20);
				pnlBottom.Dock = DockStyle.Bottom;
				pnlBottom.Size = new Size(20, 22 * Utils.dpi / 96);
				pnlTop.Dock = DockStyle.Top;
				pnlTop.Size = new Size(20, 22 * Utils.dpi / 96);
				pnlLeft.Cursor = pnlLeft2.Cursor = Cursors.NoMoveVert;
				// The plots and both left rulers share the mouse handlers, which tell them apart
				// by the sender.
				foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlPlot2, pnlLeft, pnlLeft2 })
				{
					p.MouseMove += new MouseEventHandler(MouseMove);
					p.MouseDown += new MouseEventHandler(MouseDown);
					p.MouseUp += new MouseEventHandler(MouseUp);
				}

				// channel check boxes; their TabIndex is the channel index (OnUpdate)
				for (int c = Bode.Channel.Length - 1; c >= 0; c--)
				{
					// The boxes are added last channel first. With left docking the last control
					// added ends up outermost, so channel 1 is leftmost.
					CheckBox chk = new CheckBox();
					chk.Text = Bode.Channel[c].LName;
					chk.TabIndex = c;
					chk.AutoSize = true;
					chk.Dock = DockStyle.Left;
					chk.ForeColor = Bode.Channel[c].Draw.Color;
					chk.CheckedChanged += OnChannelCheck;
					pnlTop.Controls.Add(chk);
					// Any change on a channel redraws the whole view through OnUpdate.
					Bode.Channel[c].Event += OnChannelEvent;
				}

				tstrip = new ToolStrip();
				tstrip.Padding = Padding.Empty;
				tstrip.Dock = DockStyle.Right;
				tstrip.AutoSize = true;
				tstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
				tstrip.GripStyle = ToolStripGripStyle.Hidden;
				pnlTop.Controls.Add(tstrip);
				mnuContext = new ContextMenuStrip();
				splBtn = new ToolStripDropDownButton(Utils.imgList["Options"]);
				splBtn.DropDown = mnuContext;
				tstrip.Items.Add(splBtn);
				mnuReference = new ToolStripMenuItem("Reference: C1");
				mnuReference.CheckOnClick = true;
				mnuReference.Checked = Bode.Reference.Checked;
				// Pushes the menu state into the Bode, and OnEventPreset writes it back. The round
				// trip stops because setting Checked to its current value raises no
				// CheckedChanged.
				mnuReference.CheckedChanged += delegate { Bode.Reference.Checked = mnuReference.Checked; };
				mnuContext.Items.Add(mnuReference);
				chkHotTrack = new ToolStripMenuItem("Hot track");
				chkHotTrack.CheckOnClick = true;
				// Hot track starts on; MouseMove shows values only while it stays checked.
				chkHotTrack.Checked = true;
				mnuContext.Items.Add(chkHotTrack);
				pushPins = new OOPushPins(pnlPlot, Bode.DrawStyle);
				mnuContext.Items.Add(pushPins.mnuPushPin);
				mnuContext.Items.Add(pushPins.mnuPushPinDel);

				tip = new ToolTip();
				rgTipHL = new ToolTip[8];
				for (int i = 0; i < rgTipHL.Length; i++) rgTipHL[i] = new ToolTip();

				spl.Panel1.Controls.Add(pnlPlot);
				spl.Panel1.Controls.Add(pnlLeft);
				spl.Panel1.Controls.Add(pnlRight);
				spl.Panel2.Controls.Add(pnlPlot2);
				spl.Panel2.Controls.Add(pnlLeft2);
				spl.Panel2.Controls.Add(pnlRight2);
				Controls.Add(spl);
				Controls.Add(pnlBottom);
				Controls.Add(pnlTop);

				// Each subscription has its own delegate field, though all of them run OnUpdate,
				// so each can be removed on its own.
				pEventUpdate = new SimpleEvent(OnUpdate);
				pEventStyle = new SimpleEvent(OnUpdate);
				pEventStatus = new SimpleEvent(OnUpdate);
				pEventPreset = new SimpleEvent(OnEventPreset);
				Bode.DrawStyle.EventStyle += pEventStyle;
				Bode.EventConfig += pEventUpdate;
				Bode.EventStatus += pEventStatus;
				Bode.Reference.Event += pEventPreset;
				// Draws the view once with the current state before any event arrives.
				OnUpdate();
				fSuccess = true;
			}
			finally
			{
				if (!fSuccess) base.Dispose(true);
			}
		}

		void OnEventPreset()
		{
			mnuReference.Checked = Bode.Reference.Checked;
		}

		void OnChannelCheck(object o, EventArgs e)
		{
			CheckBox chk = (CheckBox)o;
			// TabIndex carries the channel index set in the constructor.
			Bode.Channel[chk.TabIndex].Checked = chk.Checked;
		}

		void OnChannelEvent()
		{
			OnUpdate();
		}

		void ReleaseResources()
		{
			// Bode is nulled at the end, so a second call returns here.
			if (Bode == null) return;
			Bode.DrawStyle.EventStyle -= pEventStyle;
			Bode.EventConfig -= pEventUpdate;
			Bode.EventStatus -= pEventStatus;
			Bode.Reference.Event -= pEventPreset;
			if (Bode.Channel != null)
				foreach (OOBodeChannel c in Bode.Channel) c.Event -= OnChannelEvent;
			for (int i = 0; rgTipHL != null && i < rgTipHL.Length; i++) rgTipHL[i].Dispose();
			if (tip != null) tip.Dispose();
			if (pushPins != null) pushPins.Dispose();
			Bode = null;
		}

		/// <summary>Magnitude (n 0) or phase (n 1) curves of the live sweep and the selected snapshot.</summary>
		void DrawCurves(Graphics g, int w, int h, bool fPhase)
		{
			BodeDraw.Back(g, Bode, w, h);
			BodeDraw.Grid(g, Bode, w, h, true);
			double top = fPhase ? Bode.PhaseTop.Value : Bode.MagTop.Value;
			double range = fPhase ? Bode.PhaseRange.Value : Bode.MagRange.Value;
			for (int n = 1; n >= 0; n--)
			{
				OOBodeTab t = Bode.Tabz(n);
				if (t == null || t.BodeMag == null) continue;
				for (int c = Bode.Channel.Length - 1; c >= 0; c--)
				{
					// Channel 1 has no phase curve. Channels beyond the data's own channel count
					// are skipped as well.
					if (!BodeDraw.Shown(Bode, c) || c >= t.BodeMag.Length || (fPhase && c == 0)) continue;
					// Points prepares the style's rgp buffer for CSteps points; only its first k
					// entries are drawn.
					Bode.DrawStyle.Points(t.CSteps);
					PointF[] rg = Bode.DrawStyle.rgp;
					int k = 0;
					for (int i = 0; i < t.CSteps; i++)
					{
						double v = fPhase ? t.BodePhase[c][i] : BodeDraw.Mag(Bode, t, c, i);
						// Steps with no finite value are left out, so the line joins the nearest
						// valid neighbours.
						if (double.IsNaN(v) || double.IsInfinity(v)) continue;
						rg[k].X = (float)t.I2X(i, w);
						// The top value maps to y 0 and top − range maps to h: top 0, range 100
						// and h 200 put −25 dB at y 50. Clamping to ±10 000 keeps far-off values
						// from reaching the drawing call as huge coordinates.
						rg[k].Y = (float)Math.Max(-1e4, Math.Min(1e4, h * (top - v) / range));
						k++;
					}
					BodeDraw.Line(g, BodeDraw.PenOf(Bode, c, n), rg, k);
				}
			}
		}

		protected void DrawPlot(Graphics g, int w, int h) { DrawCurves(g, w, h, false); }
		protected void DrawPlot2(Graphics g, int w, int h) { DrawCurves(g, w, h, true); }
		/// <summary>
		/// The bottom panel also runs under the left ruler, so the plot's width is used and the
		/// labels are shifted by the ruler width.
		/// </summary>
		protected void DrawBottom(Graphics g, int w, int h) { BodeDraw.FreqAxis(g, Bode, pnlPlot.Width, h, Utils.WRuler); }
		protected void DrawLeft(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.MagTop.Value, Bode.MagRange.Value, "dB", false); }
		protected void DrawLeft2(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.PhaseTop.Value, Bode.PhaseRange.Value, "°", false); }
		protected void DrawRight(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }
		protected void DrawRight2(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }

		/// <summary>
		/// Dragging a scale moves its top; over the plots, with hot track on, the values of every
		/// shown curve at the mouse are shown beside it.
		/// </summary>
		protected new void MouseDown(object o, MouseEventArgs e)
		{
			ddY = e.Y;
			// Only the left rulers start a drag. For any other sender ddragPnl is 0, and MouseMove
			// ignores the left button.
			ddragPnl = o == pnlLeft ? 1 : (o == pnlLeft2 ? 2 : 0);
			// The dragged value is stored at the press, so the drag moves it relative to where it
			// started.
			ddrag = ddragPnl == 1 ? Bode.MagTop.Value : Bode.PhaseTop.Value;
		}

		protected new void MouseUp(object o, MouseEventArgs e)
		{
			ddragPnl = 0;
		}

		protected new void MouseMove(object o, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && ddragPnl != 0)
			{
				OOValue top = ddragPnl == 1 ? Bode.MagTop : Bode.PhaseTop;
				OOValue range = ddragPnl == 1 ? Bode.MagRange : Bode.PhaseRange;
				// Moving down raises the top by the dragged pixels times range per height. For
				// example, range 100 dB, height 200 px and 20 px down give +10 dB, so the curves
				// slide down with the mouse.
				top.Value = ddrag + (e.Y - ddY) * range.Value / Math.Max(1, ((Control)o).Height);
				return;
			}
			if ((o != pnlPlot && o != pnlPlot2) || !chkHotTrack.Checked) return;
			// Repeated moves to the same pixel do no work.
			if (e.X == pHL.X && e.Y == pHL.Y) return;
			pHL = e.Location;
			for (int i = 0; i < rgTipHL.Length; i++) rgTipHL[i].Hide(this);
			ShowPointsX(new BindingList<HT>(), e.X, e.Y);
			Bode.DoHL(e.X);
		}
	}

	/* ================================================================ */
	/// <summary>The last step's samples of each shown channel over time.</summary>
	public partial class UCBodePlotTime
	{
		void OnEventStyle() { OnUpdate(); }

		void OnUpdate()
		{
			foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom })
				if (p != null) p.Update();
		}

		/// <summary>Volts per division: the wavegen amplitude and offset fill eight divisions.</summary>
		double VDiv { get { return Math.Max(1e-3, Math.Abs(Bode.Amplitude.Value)) / 4; } }

		protected void DrawPlot(Graphics g, int w, int h)
		{
			BodeDraw.Back(g, Bode, w, h);
			BodeDraw.Grid(g, Bode, w, h, false);
			// Nothing is drawn until a step has left samples and a positive acquisition rate.
			if (Bode.rgdLast == null || Bode.hzAcqLast <= 0) return;
			double vDiv = VDiv, off = Bode.Offset.Value;
			for (int c = Bode.Channel.Length - 1; c >= 0; c--)
			{
				double[] rg = Bode.rgdLast[c];
				// Fewer than two samples would give no line and a zero divisor in the x spacing.
				if (rg == null || !BodeDraw.Shown(Bode, c) || rg.Length < 2) continue;
				PointF[] rgp = new PointF[rg.Length];
				for (int i = 0; i < rg.Length; i++)
				{
					rgp[i].X = (float)(1.0 * (w - 1) * i / (rg.Length - 1));
					// The offset sits at mid-height and each vDiv spans a tenth of h: with h 200,
					// vDiv 0.5 V and offset 0, 1 V lands at y 60.
					rgp[i].Y = (float)(h / 2.0 - (rg[i] - off) / vDiv * h / 10);
				}
				BodeDraw.Line(g, BodeDraw.PenOf(Bode, c, 0), rgp, rgp.Length);
			}
		}

		protected void DrawTop(Graphics g, int w, int h)
		{
			g.Clear(Bode.DrawBack.color);
			if (Bode.rgdLast == null) return;
			string sz = Utils.NiceValue(Bode.hzLast, Bode.hzLast / 1000, "Hz") + "   " + Utils.NiceValue(VDiv, VDiv / 100, "V") + "/div";
			g.DrawString(sz, Bode.DrawStyle.PlotFont, Bode.DrawText.brush, 2, 2);
		}

		protected void DrawBottom(Graphics g, int w, int h)
		{
			g.Clear(Bode.DrawBack.color);
			if (Bode.rgdLast == null || Bode.hzAcqLast <= 0) return;
			int n = 0;
			// n ends up as the length of the last channel that has samples.
			foreach (double[] rg in Bode.rgdLast) if (rg != null) n = rg.Length;
			// Seconds per division are the record's duration over ten: 1000 samples at 100 kHz
			// give 1 ms per division.
			double sDiv = n / Bode.hzAcqLast / 10;
			for (int i = 0; i <= 10; i += 2)
			{
				string sz = Utils.NiceValue(sDiv * i, sDiv / 100, "s");
				// Every second division is labelled across the width left between the left ruler
				// and a 20 px margin. Each label is centred on its division and kept from running
				// off the left edge.
				float x = Utils.WRuler + (float)(1.0 * (w - Utils.WRuler - 20) * i / 10) - g.MeasureString(sz, Bode.DrawStyle.PlotFont).Width / 2;
				g.DrawString(sz, Bode.DrawStyle.PlotFont, Bode.DrawText.brush, Math.Max(0, x), 2);
			}
		}

		protected void DrawLeft(Graphics g, int w, int h)
		{
			double vDiv = VDiv;
			// The top is offset + 5 divisions and the range is ten divisions, so the offset falls
			// on the middle line.
			BodeDraw.Scale(g, Bode, w, h, Bode.Offset.Value + 5 * vDiv, 10 * vDiv, "V", false);
		}

		protected void DrawRight(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }

		/// <summary>The tip shows the time and the value of the first shown channel under the mouse.</summary>
		protected new void MouseMove(object o, MouseEventArgs e)
		{
			if (o != pnlPlot || Bode.rgdLast == null || Bode.hzAcqLast <= 0) return;
			for (int c = 0; c < Bode.Channel.Length; c++)
			{
				double[] rg = Bode.rgdLast[c];
				if (rg == null || !BodeDraw.Shown(Bode, c)) continue;
				// Picks the sample under the mouse: x is scaled from the panel width to the
				// record's indices, then clamped to the record.
				int i = Math.Max(0, Math.Min(rg.Length - 1, (int)Math.Round(1.0 * e.X * (rg.Length - 1) / Math.Max(1, pnlPlot.Width - 1))));
				if (tip == null) tip = new ToolTip();
				tip.Show(Utils.NiceValue(i / Bode.hzAcqLast, 1e-9, "s") + "  " + Bode.Channel[c].LName + ": " + Utils.NiceValue(rg[i], 1e-4, "V"), pnlPlot, e.X + 8, e.Y - 24);
				// Only the first shown channel is reported.
				return;
			}
		}
		protected new void MouseDown(object o, MouseEventArgs e) { }
		protected new void MouseUp(object o, MouseEventArgs e) { }
	}

	/* ================================================================ */
	/// <summary>Spectrum of the last step's samples: magnitude (dBV) above, phase below.</summary>
	public partial class UCBodePlotFFT
	{
		void OnEventStyle() { OnUpdate(); }

		void OnUpdate()
		{
			foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlPlot2, pnlLeft, pnlRight, pnlLeft2, pnlRight2, pnlTop, pnlBottom })
				if (p != null) p.Update();
		}

		void DrawSpectrum(Graphics g, int w, int h, bool fPhase)
		{
			BodeDraw.Back(g, Bode, w, h);
			BodeDraw.Grid(g, Bode, w, h, false);
			double[][] rgd = fPhase ? Bode.rgdFftPhase : Bode.rgdFftMag;
			if (rgd == null) return;
			// Phase uses a fixed span from 180 down to −180 degrees; magnitude follows the
			// magnitude top and range.
			double top = fPhase ? 180 : Bode.MagTop.Value, range = fPhase ? 360 : Bode.MagRange.Value;
			for (int c = Bode.Channel.Length - 1; c >= 0; c--)
			{
				double[] rg = rgd[c];
				if (rg == null || !BodeDraw.Shown(Bode, c) || rg.Length < 2) continue;
				PointF[] rgp = new PointF[rg.Length];
				for (int i = 0; i < rg.Length; i++)
				{
					rgp[i].X = (float)(1.0 * (w - 1) * i / (rg.Length - 1));
					rgp[i].Y = (float)Math.Max(-1e4, Math.Min(1e4, h * (top - rg[i]) / range));
				}
				BodeDraw.Line(g, BodeDraw.PenOf(Bode, c, 0), rgp, rgp.Length);
			}
		}

		protected void DrawPlot(Graphics g, int w, int h) { DrawSpectrum(g, w, h, false); }
		protected void DrawPlot2(Graphics g, int w, int h) { DrawSpectrum(g, w, h, true); }
		protected void DrawTop(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }
		protected void DrawLeft(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.MagTop.Value, Bode.MagRange.Value, "dBV", false); }
		protected void DrawLeft2(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, 180, 360, "°", false); }
		protected void DrawRight(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }
		protected void DrawRight2(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }

		/// <summary>
		/// Half the acquisition rate, the highest frequency on the spectrum's axis.
		/// </summary>
		double HzMax { get { return Bode.hzAcqLast / 2; } }

		protected void DrawBottom(Graphics g, int w, int h)
		{
			g.Clear(Bode.DrawBack.color);
			if (Bode.rgdFftMag == null) return;
			for (int i = 0; i <= 10; i += 2)
			{
				// Labels run from 0 to HzMax, one every second division.
				string sz = Utils.NiceValue(HzMax * i / 10, HzMax / 1000, "Hz");
				float x = Utils.WRuler + (float)(1.0 * (w - Utils.WRuler - 20) * i / 10) - g.MeasureString(sz, Bode.DrawStyle.PlotFont).Width / 2;
				g.DrawString(sz, Bode.DrawStyle.PlotFont, Bode.DrawText.brush, Math.Max(0, x), 2);
			}
		}

		/// <summary>The tip shows the frequency and the magnitude or phase of the first shown channel.</summary>
		protected new void MouseMove(object o, MouseEventArgs e)
		{
			if ((o != pnlPlot && o != pnlPlot2) || Bode.rgdFftMag == null) return;
			Control p = (Control)o;
			// The panel under the mouse decides whether the tip reads magnitude or phase.
			double[][] rgd = o == pnlPlot ? Bode.rgdFftMag : Bode.rgdFftPhase;
			for (int c = 0; c < Bode.Channel.Length; c++)
			{
				double[] rg = rgd[c];
				if (rg == null || !BodeDraw.Shown(Bode, c)) continue;
				int i = Math.Max(0, Math.Min(rg.Length - 1, (int)Math.Round(1.0 * e.X * (rg.Length - 1) / Math.Max(1, p.Width - 1))));
				if (tip == null) tip = new ToolTip();
				// The bin's frequency is HzMax times the bin's share of the last index.
				tip.Show(Utils.NiceValue(HzMax * i / (rg.Length - 1), 1, "Hz") + "  " + Bode.Channel[c].LName + ": " + Math.Round(rg[i], 2) + (o == pnlPlot ? " dBV" : " °"), p, e.X + 8, e.Y - 24);
				return;
			}
		}
		protected new void MouseDown(object o, MouseEventArgs e) { }
		protected new void MouseUp(object o, MouseEventArgs e) { }
	}

	/* ================================================================ */
	/// <summary>Resistance (solid) and reactance (dotted) of each channel over frequency.</summary>
	public partial class UCBodePlotRX
	{
		void OnEventStyle() { OnUpdate(); }

		void OnUpdate()
		{
			foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom })
				if (p != null) p.Update();
		}

		protected void DrawPlot(Graphics g, int w, int h)
		{
			BodeDraw.Back(g, Bode, w, h);
			BodeDraw.Grid(g, Bode, w, h, true);
			OOBodeTab t = Bode.Tabz(0);
			double sr = Bode.ImpScaleR.Value, sx = Bode.ImpScaleX.Value;
			for (int n = 1; n >= 0; n--)
			{
				t = Bode.Tabz(n);
				if (t == null || t.BodeR == null) continue;
				// Channel 1 is skipped, so R and X are drawn only for channels 2 onward.
				for (int c = Math.Min(t.BodeR.Length, Bode.Channel.Length) - 1; c >= 1; c--)
				{
					if (!BodeDraw.Shown(Bode, c)) continue;
					for (int k = 0; k < 2; k++)
					{
						double[] rgv = k == 0 ? t.BodeR[c] : t.BodeX[c];
						double s = k == 0 ? sr : sx;
						PointF[] rgp = new PointF[t.CSteps];
						int j = 0;
						for (int i = 0; i < t.CSteps; i++)
						{
							if (double.IsNaN(rgv[i]) || double.IsInfinity(rgv[i])) continue;
							rgp[j].X = (float)t.I2X(i, w);
							// R runs from 0 at the bottom to its scale at the top; X is centred.
							rgp[j].Y = (float)Math.Max(-1e4, Math.Min(1e4, k == 0 ? h * (1 - rgv[i] / s) : h * (0.5 - rgv[i] / s / 2)));
							j++;
						}
						// pen draws R and pen2 draws X; the snapshot, n 1, uses half the line
						// width.
						Pen pen = k == 0 ? Bode.Channel[c].Draw.pen : Bode.Channel[c].Draw.pen2;
						pen.Width = (float)Bode.DrawStyle.LineWidth * (n == 0 ? 1 : 0.5f);
						BodeDraw.Line(g, pen, rgp, j);
					}
				}
			}
			// A vertical line marks the highlighted column while it lies inside the plot.
			if (Bode.XHL >= 0 && Bode.XHL < w)
				g.DrawLine(Bode.DrawText.pen2, (float)Bode.XHL, 0, (float)Bode.XHL, h);
		}

		protected void DrawTop(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }
		protected void DrawBottom(Graphics g, int w, int h) { BodeDraw.FreqAxis(g, Bode, pnlPlot.Width, h, Utils.WRuler); }
		/// <summary>
		/// R's ruler runs from ImpScaleR at the top to 0 at the bottom.
		/// </summary>
		protected void DrawLeft(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.ImpScaleR.Value, Bode.ImpScaleR.Value, "Ω", false); }
		/// <summary>
		/// X's ruler runs from +ImpScaleX to −ImpScaleX, with its labels set against the plot on
		/// the right.
		/// </summary>
		protected void DrawRight(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.ImpScaleX.Value, 2 * Bode.ImpScaleX.Value, "Ω", true); }

		/// <summary>The tip shows R and X of each shown channel at the frequency under the mouse; the plots follow it.</summary>
		protected new void MouseMove(object o, MouseEventArgs e)
		{
			if (o != pnlPlot) return;
			// The highlight follows the mouse before any data check, so the line moves even when
			// there is nothing to list.
			Bode.DoHL(e.X);
			OOBodeTab t = Bode.Tabz(0);
			if (t == null || t.BodeR == null || t.CSteps == 0) return;
			// Takes the step nearest the mouse; outside the sweep no tip is shown.
			int i = (int)Math.Round(t.X2I(e.X, pnlPlot.Width));
			if (i < 0 || i >= t.CSteps) return;
			string sz = Utils.NiceValue(BodeDraw.XHz(Bode, e.X, pnlPlot.Width), 1, "Hz");
			for (int c = 1; c < Math.Min(t.BodeR.Length, Bode.Channel.Length); c++)
				if (BodeDraw.Shown(Bode, c))
					sz += Environment.NewLine + Bode.Channel[c].LName + ": R " + Utils.NiceValue(t.BodeR[c][i], 1e-3, "Ω") + "  X " + Utils.NiceValue(t.BodeX[c][i], 1e-3, "Ω");
			if (tip == null) tip = new ToolTip();
				tip.Show(sz, pnlPlot, e.X + 8, e.Y - 24);
		}
		protected new void MouseDown(object o, MouseEventArgs e) { }
		protected new void MouseUp(object o, MouseEventArgs e) { }
	}

	/* ================================================================ */
	/// <summary>Gain against channel 1 as a complex value, real right and imaginary up.</summary>
	public partial class UCBodePlotNyquist
	{
		void OnEventStyle() { OnUpdate(); }

		void OnUpdate()
		{
			foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom })
				if (p != null) p.Update();
		}

		void Release()
		{
			// Bode is nulled at the end, so a second call returns here.
			if (Bode == null) return;
			Bode.DrawStyle.EventStyle -= pEventStyle;
			Bode.EventConfig -= pEventUpdate;
			Bode.EventStatus -= pEventUpdate;
			Bode.EventHL -= pEventUpdate;
			if (pushPins != null) pushPins.Dispose();
			Bode = null;
		}

		/// <summary>Pixel of gain g at phase p (degrees): the plot spans NyquistGain each way.</summary>
		public PointF Point(double gdB, double p, int w, int h)
		{
			// Example: −6 dB is a gain of about 0.5. At 90° with span s 1 on a 200 px square it
			// lands at x 100, y about 50, halfway up from the centre.
			double g = Math.Pow(10, gdB / 20), s = Bode.NyquistGain.Value, a = p * Math.PI / 180;
			return new PointF((float)(w / 2.0 * (1 + g * Math.Cos(a) / s)), (float)(h / 2.0 * (1 - g * Math.Sin(a) / s)));
		}

		protected void DrawPlot(Graphics g, int w, int h)
		{
			BodeDraw.Back(g, Bode, w, h);
			BodeDraw.Grid(g, Bode, w, h, false);
			for (int n = 1; n >= 0; n--)
			{
				OOBodeTab t = Bode.Tabz(n);
				if (t == null || t.BodeMag == null) continue;
				for (int c = Math.Min(t.BodeMag.Length, Bode.Channel.Length) - 1; c >= 1; c--)
				{
					if (!BodeDraw.Shown(Bode, c)) continue;
					PointF[] rgp = new PointF[t.CSteps];
					int j = 0;
					for (int i = 0; i < t.CSteps; i++)
					{
						// Gain is taken relative to channel 1 by subtracting its magnitude in dB,
						// which divides the linear gains.
						double m = t.BodeMag[c][i] - t.BodeMag[0][i], p = t.BodePhase[c][i];
						if (double.IsNaN(m) || double.IsNaN(p) || double.IsInfinity(m)) continue;
						rgp[j++] = Point(m, p, w, h);
					}
					BodeDraw.Line(g, BodeDraw.PenOf(Bode, c, n), rgp, j);
				}
			}
		}

		protected void DrawTop(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }
		protected void DrawBottom(Graphics g, int w, int h)
		{
			g.Clear(Bode.DrawBack.color);
			double s = Bode.NyquistGain.Value;
			for (int i = 0; i <= 10; i += 2)
			{
				// Labels run from −s to s: for s 2 they read −2, −1.2, −0.4, 0.4, 1.2 and 2.
				string sz = Utils.NiceValue(s * (i - 5) / 5, s / 100, "");
				float x = Utils.WRuler + (float)(1.0 * (w - Utils.WRuler - 20) * i / 10) - g.MeasureString(sz, Bode.DrawStyle.PlotFont).Width / 2;
				g.DrawString(sz, Bode.DrawStyle.PlotFont, Bode.DrawText.brush, Math.Max(0, x), 2);
			}
		}
		/// <summary>
		/// A top of s and a range of 2s put 0 on the middle line.
		/// </summary>
		protected void DrawLeft(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.NyquistGain.Value, 2 * Bode.NyquistGain.Value, "", false); }
		protected void DrawRight(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }

		/// <summary>The tip shows the gain and phase under the mouse; dragging a ruler zooms.</summary>
		protected new void MouseMove(object o, MouseEventArgs e)
		{
			Control p = (Control)o;
			// Only ruler drags zoom: ddrag is set on press and cleared on release, and a drag on
			// the plot itself never zooms.
			if (e.Button == MouseButtons.Left && o != pnlPlot && ddrag > 0)
			{
				double d = o == pnlLeft || o == pnlRight ? e.Y - ddY : e.X - ddX;
				// Every 100 px doubles the span: 100 px down, or right on the bottom ruler, gives
				// ×2, and 100 px back gives ×0.5.
				Bode.NyquistGain.Value = ddrag * Math.Pow(2, d / 100);
				return;
			}
			if (o != pnlPlot) return;
			double s = Bode.NyquistGain.Value;
			// Inverts Point's axes: the centre is 0, the edges are ±s, and up is the positive
			// imaginary direction.
			double re = s * (2.0 * e.X / p.Width - 1), im = s * (1 - 2.0 * e.Y / p.Height);
			if (tip == null) tip = new ToolTip();
				// The tip shows the point's distance from the centre in dB and its angle in
				// degrees.
				tip.Show(Math.Round(20 * Math.Log10(Math.Sqrt(re * re + im * im)), 2) + " dB  " + Math.Round(Math.Atan2(im, re) * 180 / Math.PI, 1) + " °", pnlPlot, e.X + 8, e.Y - 24);
		}
		protected new void MouseDown(object o, MouseEventArgs e) { ddX = e.X; ddY = e.Y; ddrag = Bode.NyquistGain.Value; }
		protected new void MouseUp(object o, MouseEventArgs e) { ddrag = 0; }
	}

	/* ================================================================ */
	/// <summary>Gain against channel 1 (dB, up) over its phase (degrees, right).</summary>
	public partial class UCBodePlotNichols
	{
		void OnEventStyle() { OnUpdate(); }

		void OnUpdate()
		{
			foreach (PnlPlot p in new PnlPlot[] { pnlPlot, pnlLeft, pnlRight, pnlTop, pnlBottom })
				if (p != null) p.Update();
		}

		void Release()
		{
			if (Bode == null) return;
			Bode.DrawStyle.EventStyle -= pEventStyle;
			Bode.EventConfig -= pEventUpdate;
			Bode.EventStatus -= pEventUpdate;
			Bode.EventHL -= pEventUpdate;
			if (pushPins != null) pushPins.Dispose();
			Bode = null;
		}

		public PointF Point(double gdB, double p, int w, int h)
		{
			// The left edge is PhaseTop − PhaseRange: top 0 and range 360 put −180° at w/2.
			double l = Bode.PhaseTop.Value - Bode.PhaseRange.Value;
			return new PointF((float)(w * (p - l) / Bode.PhaseRange.Value), (float)(h * (Bode.MagTop.Value - gdB) / Bode.MagRange.Value));
		}

		protected void DrawPlot(Graphics g, int w, int h)
		{
			BodeDraw.Back(g, Bode, w, h);
			BodeDraw.Grid(g, Bode, w, h, false);
			for (int n = 1; n >= 0; n--)
			{
				OOBodeTab t = Bode.Tabz(n);
				if (t == null || t.BodeMag == null) continue;
				for (int c = Math.Min(t.BodeMag.Length, Bode.Channel.Length) - 1; c >= 1; c--)
				{
					if (!BodeDraw.Shown(Bode, c)) continue;
					PointF[] rgp = new PointF[t.CSteps];
					int j = 0;
					for (int i = 0; i < t.CSteps; i++)
					{
						double m = t.BodeMag[c][i] - t.BodeMag[0][i], p = t.BodePhase[c][i];
						if (double.IsNaN(m) || double.IsNaN(p) || double.IsInfinity(m)) continue;
						PointF pt = Point(m, p, w, h);
						// Clamped to ±10 000 px like the other plots, since values off the scale
						// can map far outside the panel.
						rgp[j].X = Math.Max(-1e4f, Math.Min(1e4f, pt.X));
						rgp[j++].Y = Math.Max(-1e4f, Math.Min(1e4f, pt.Y));
					}
					BodeDraw.Line(g, BodeDraw.PenOf(Bode, c, n), rgp, j);
				}
			}
		}

		protected void DrawTop(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }
		protected void DrawBottom(Graphics g, int w, int h)
		{
			g.Clear(Bode.DrawBack.color);
			double l = Bode.PhaseTop.Value - Bode.PhaseRange.Value;
			for (int i = 0; i <= 10; i += 2)
			{
				// Phase labels run from the left edge to PhaseTop, one every second division.
				string sz = Utils.NiceValue(l + Bode.PhaseRange.Value * i / 10, 0.1, "°");
				float x = Utils.WRuler + (float)(1.0 * (w - Utils.WRuler - 20) * i / 10) - g.MeasureString(sz, Bode.DrawStyle.PlotFont).Width / 2;
				g.DrawString(sz, Bode.DrawStyle.PlotFont, Bode.DrawText.brush, Math.Max(0, x), 2);
			}
		}
		protected void DrawLeft(Graphics g, int w, int h) { BodeDraw.Scale(g, Bode, w, h, Bode.MagTop.Value, Bode.MagRange.Value, "dB", false); }
		protected void DrawRight(Graphics g, int w, int h) { g.Clear(Bode.DrawBack.color); }

		/// <summary>The tip shows the gain and phase under the mouse; dragging the left ruler moves the magnitude top.</summary>
		protected new void MouseMove(object o, MouseEventArgs e)
		{
			Control p = (Control)o;
			if (e.Button == MouseButtons.Left && o == pnlLeft)
			{
				// As on the Bode plot, pulling the ruler down raises MagTop by the dragged share
				// of the range.
				Bode.MagTop.Value = ddrag + (e.Y - ddY) * Bode.MagRange.Value / Math.Max(1, p.Height);
				return;
			}
			if (o != pnlPlot) return;
			double l = Bode.PhaseTop.Value - Bode.PhaseRange.Value;
			// The tip inverts Point: x gives the phase from the left edge, and y gives the
			// magnitude down from MagTop.
			double ph = l + Bode.PhaseRange.Value * e.X / p.Width, m = Bode.MagTop.Value - Bode.MagRange.Value * e.Y / p.Height;
			if (tip == null) tip = new ToolTip();
				tip.Show(Math.Round(m, 2) + " dB  " + Math.Round(ph, 1) + " °", pnlPlot, e.X + 8, e.Y - 24);
		}
		protected new void MouseDown(object o, MouseEventArgs e) { ddY = e.Y; ddrag = Bode.MagTop.Value; }
		protected new void MouseUp(object o, MouseEventArgs e) { }
	}
}
