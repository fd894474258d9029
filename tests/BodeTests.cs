/*
 * Tests the network analyzer window against the demo device's RC low-pass. Each test opens its own
 * window and closes it in finally. Sweep drives a run the way the Run button does: the first
 * OnRunClick starts it, the test polls until tab 0 has counted every step, and a second OnRunClick
 * stops it. Results are read from the tab's arrays indexed [channel][step], channel 0 being the
 * reference. The static GainPhase and Wrap are also checked against sines built by Sine, with no
 * device involved.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The network analyzer, opened from More Instruments. Sweeps run over the demo device's RC
/// low-pass (wavegen 1 into 1 kΩ and 159 nF, scope 2 on the capacitor, corner near 1 kHz).
/// </summary>
public class BodeTests
{
    /* ---- helpers ---- */

    static FrmBode Open() { return (FrmBode)App.Open("Network"); }

    static void Close(FrmBode frm) { App.Ui(() => frm.Close()); }

    /// <summary>Runs one sweep from s to e in n steps with the Run button, and stops at its end.</summary>
    static OOBodeTab Sweep(FrmBode frm, double s, double e, int n)
    {
        OOBode b = frm.Bode;
        App.Ui(() =>
        {
            // Stop is set before start because a start above the current stop is refused; this
            // order lets a range that lies entirely above the old one go through.
            b.FreqStop.Value = e;
            b.FreqStart.Value = s;
            b.Steps.Value = n;
            frm.OnRunClick(null, null);
            // IsRunning must already be true straight after the click.
            Assert.True(b.IsRunning);
        });
        // CSteps counts finished steps; the failure message carries how far the sweep got.
        Assert.True(App.WaitFor(() => b.Tabs[0].CSteps == n, 60000), "the sweep did not end: " + App.Ui(() => b.Tabs[0].CSteps));
        // A second OnRunClick stops the sweep instead of starting a new one.
        App.Ui(() => frm.OnRunClick(null, null));
        return App.Ui(() => b.Tabs[0]);
    }

    static double[] Sine(int n, double f, double amp, double deg)
    {
        double[] rg = new double[n];
        // f is in cycles per sample and deg is a phase in degrees; with f = 4/1024, 1024 samples
        // hold exactly four periods.
        for (int i = 0; i < n; i++) rg[i] = amp * Math.Cos(2 * Math.PI * f * i + deg * Math.PI / 180);
        return rg;
    }

    /* ---- jobs ---- */

    [Fact]
    public void NetworkOpensFromMoreInstrumentsAndKeepsItsSettings()
    {
        FrmBode frm = Open();
        App.Ui(() =>
        {
            Assert.Equal("Network 1", frm.Text);
            // An open window is listed in ctxWindows under its title.
            Assert.Contains(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Network 1");
            frm.Bode.FreqStop.Value = 20e3;
            frm.Bode.Steps.Value = 50;
        });
        Close(frm);
        frm = Open();
        try
        {
            App.Ui(() =>
            {
                // Values set before closing must still be there in a newly opened window.
                Assert.Equal(20e3, frm.Bode.FreqStop.Value);
                Assert.Equal(50, frm.Bode.Steps.Value);
            });
        }
        finally
        {
            Close(frm);
        }
    }

    [Fact]
    public void SweepMeasuresTheDemoLowPassAndTheViewsShowIt()
    {
        FrmBode frm = Open();
        try
        {
            // 100 Hz to 100 kHz in 31 steps: step 10 is 1 kHz, the corner, step 30 100 kHz.
            OOBodeTab t = Sweep(frm, 100, 100e3, 31);
            App.Ui(() =>
            {
                Assert.False(frm.Bode.IsRunning);
                // Channel 0 is the reference at about 0 dB (checked to one decimal place); the
                // filter's gain is channel 1 minus channel 0.
                Assert.Equal(0, t.BodeMag[0][0], 1);
                Assert.InRange(t.BodeMag[1][0] - t.BodeMag[0][0], -0.2, 0.05);
                // For an RC low-pass the phase is −atan(f/fc): at 100 Hz, −atan(0.1) ≈ −5.7°; at
                // the corner, −45° and −3 dB; two decades above it, −40 dB and about −90°.
                Assert.InRange(t.BodePhase[1][0], -8, -4);
                Assert.InRange(t.BodeMag[1][10] - t.BodeMag[0][10], -3.3, -2.7);
                Assert.InRange(t.BodePhase[1][10], -47, -43);
                Assert.InRange(t.BodeMag[1][30] - t.BodeMag[0][30], -41, -39);
                Assert.InRange(t.BodePhase[1][30], -91, -88);

                // impedance of channel 2 after the 1 kΩ resistor: the capacitor, X = -1/(2 pi f C)
                Assert.InRange(t.BodeX[1][10], -1050, -950);
                Assert.InRange(Math.Abs(t.BodeR[1][10]), 0, 50);

                // the time view holds the last step's two signals: 1 V on C1, 10 mV on C2
                double a0, a1, d;
                // The frequency is turned into cycles per sample, the unit GainPhase takes, as in
                // the Theory test.
                double f = frm.Bode.hzLast / frm.Bode.hzAcqLast;
                double[] w = OOScopeFftConfig.WindowTable((int)TFftWindow.Flat_Top, frm.Bode.rgdLast[0].Length);
                OOBode.GainPhase(frm.Bode.rgdLast[0], w, f, out a0, out d);
                OOBode.GainPhase(frm.Bode.rgdLast[1], w, f, out a1, out d);
                Assert.InRange(a0, 0.98, 1.02);
                // C2 is 40 dB below C1 at the last step (100 kHz), so 1 V becomes 10 mV.
                Assert.InRange(a1, 0.009, 0.011);

                // Nyquist and Nichols draw the corner's point where its gain and phase put it
                frm.Mags.magNyquist.btn_Click(null, null);
                frm.Mags.magNichols.btn_Click(null, null);
                UCBodePlotNyquist ny = (UCBodePlotNyquist)frm.Mags.magNyquist.ucDock;
                UCBodePlotNichols ni = (UCBodePlotNichols)frm.Mags.magNichols.ucDock;
                double m = t.BodeMag[1][10] - t.BodeMag[0][10], p = t.BodePhase[1][10];
                // The corner's gain, 0.707 at −45°, is 0.5 − 0.5j as a complex number; in a 400 ×
                // 400 area it must land near (300, 300).
                PointF pt = ny.Point(m, p, 400, 400);
                Assert.InRange(pt.X, 295, 305);
                Assert.InRange(pt.Y, 295, 305);
                pt = ni.Point(m, p, 360, 70);
                Assert.InRange(pt.X, 133, 137);
                Assert.InRange(pt.Y, 12.5, 13.5);
            });
        }
        finally
        {
            Close(frm);
        }
    }

    [Fact]
    public void SnapshotKeepsTheCurveWhileAnotherSweepRunsAndCloses()
    {
        FrmBode frm = Open();
        try
        {
            OOBodeTab t = Sweep(frm, 100, 10e3, 5);
            OOBodeTab s = App.Ui(() =>
            {
                OOBodeTabs tabs = frm.Bode.Tabs;
                // A snapshot adds a second tab named "Snapshot 1"; Tabz(1) stays null until that
                // tab is selected and then returns it.
                frm.OnSnapshotClick(null, null);
                Assert.Equal(2, tabs.Count);
                Assert.Equal("Snapshot 1", tabs.Preset[1]);
                Assert.Null(frm.Bode.Tabz(1));
                frm.tsTabs.SelectedIndex = 1;
                Assert.Same(tabs[1], frm.Bode.Tabz(1));
                return tabs[1];
            });
            // The snapshot's step-4 value is kept so it can be compared after a sweep over a
            // different range.
            double m = App.Ui(() => s.BodeMag[1][4]);
            Sweep(frm, 1e3, 50e3, 5);
            App.Ui(() =>
            {
                // The snapshot keeps its curve and its 100 Hz start, while the live tab's value
                // has changed.
                Assert.Equal(m, s.BodeMag[1][4]);
                Assert.Equal(100, s.BodeFreqStart);
                Assert.NotEqual(m, t.BodeMag[1][4]);
                // the live sweep is never removed; the snapshot is
                frm.Bode.Tabs.PresetRemove("Main");
                frm.Bode.Tabs.PresetRemove("Snapshot 1");
                Assert.Equal(1, frm.Bode.Tabs.Count);
                Assert.Null(frm.Bode.Tabz(1));
            });
        }
        finally
        {
            Close(frm);
        }
    }

    [Fact]
    public void StopEndsTheSweepAndAnotherMasterOfTheScopeStopsIt()
    {
        FrmBode frm = Open();
        FrmOsc2 osc = null;
        try
        {
            OOBode b = frm.Bode;
            App.Ui(() =>
            {
                // 200 steps keep the sweep running long enough to stop it partway; while it runs
                // it owns the scope and the first wavegen.
                b.Steps.Value = 200;
                frm.OnRunClick(null, null);
                Assert.Same(b, OOControl.MasterOsc);
                Assert.Same(b, OOControl.MasterAwgs[0]);
            });
            Assert.True(App.WaitFor(() => b.Tabs[0].CSteps >= 2, 10000));
            App.Ui(() => frm.OnRunClick(null, null));
            // The step count read right after Stop must not grow during the next half second.
            int c = App.Ui(() => b.Tabs[0].CSteps);
            App.Wait(500);
            App.Ui(() =>
            {
                Assert.False(b.IsRunning);
                Assert.Equal("Stop", b.State.Text);
                Assert.Equal(c, b.Tabs[0].CSteps);
                frm.OnRunClick(null, null);
            });
            osc = (FrmOsc2)App.Open("Scope");
            App.Ui(() =>
            {
                // Running a scope window takes the scope, and the restarted sweep must end within
                // 2 s.
                osc.pModel.Run();
            });
            Assert.True(App.WaitFor(() => !b.IsRunning, 2000), "the sweep kept running");
        }
        finally
        {
            if (osc != null) App.Ui(() => osc.Close());
            Close(frm);
        }
    }

    [Fact]
    public void FrequencyLabelsStandUnderTheirGridLines()
    {
        FrmBode frm = Open();
        try
        {
            OOBodeTab t = Sweep(frm, 1e3, 100e3, 5);
            App.Ui(() =>
            {
                // the bottom panel drawn into a bitmap: each label's ink is centred on its line
                UCBodePlot p = frm.Mags.bodePlot;
                PnlPlot plot = App.Field<PnlPlot>(p, "pnlPlot"), bottom = App.Field<PnlPlot>(p, "pnlBottom");
                using (Bitmap bmp = new Bitmap(bottom.Width, bottom.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                        typeof(UCBodePlot).GetMethod("DrawBottom", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(Graphics), typeof(int), typeof(int) }, null).Invoke(p, new object[] { g, bmp.Width, bmp.Height });
                    // The bottom-left pixel is taken as the background colour.
                    Color back = bmp.GetPixel(0, bmp.Height - 1);
                    // Keeps every column that has any pixel differing from the background.
                    var rgx = Enumerable.Range(0, bmp.Width).Where(x => Enumerable.Range(0, bmp.Height).Any(y => bmp.GetPixel(x, y) != back)).ToList();
                    var rgc = new System.Collections.Generic.List<double>();
                    for (int i = 0, j; i < rgx.Count; i = j)
                    {
                        // Columns less than 8 px apart join one label, and its centre is the
                        // midpoint of its first and last column: columns 10–30 and 45–60 give
                        // centres 20 and 52.5.
                        for (j = i + 1; j < rgx.Count && rgx[j] - rgx[j - 1] < 8; j++) ;
                        rgc.Add((rgx[i] + rgx[j - 1]) / 2.0);
                    }
                    // Hz2X gives a position inside the plot panel, so the plot's offset within the
                    // bottom panel, measured in screen coordinates, is added.
                    int x0 = plot.PointToScreen(Point.Empty).X - bottom.PointToScreen(Point.Empty).X;
                    // A 1–2–5 sequence from 1 kHz to 100 kHz gives seven grid lines, each expected
                    // to carry one label.
                    double[] rghz = { 1e3, 2e3, 5e3, 10e3, 20e3, 50e3, 100e3 };
                    Assert.Equal(rghz.Length, rgc.Count);
                    for (int i = 0; i < rghz.Length; i++)
                    {
                        double x = x0 + t.Hz2X(rghz[i], plot.Width, 1e3, 100e3);
                        Assert.InRange(rgc[i], x - 3, x + 3);
                    }
                }
            });
        }
        finally
        {
            Close(frm);
        }
    }

    /* ---- rules ---- */

    [Fact]
    public void StartAboveStopIsRefused()
    {
        FrmBode frm = Open();
        try
        {
            App.Ui(() =>
            {
                OOBode b = frm.Bode;
                b.FreqStop.Value = 100e3;
                b.FreqStart.Value = 200e3;
                // A start above the stop ends up equal to the stop (100 kHz), and a stop below the
                // start ends up equal to the start (1 kHz).
                Assert.Equal(100e3, b.FreqStart.Value);
                b.FreqStart.Value = 1e3;
                b.FreqStop.Value = 500;
                Assert.Equal(1e3, b.FreqStop.Value);
            });
        }
        finally
        {
            Close(frm);
        }
    }

    [Theory]
    [InlineData(TFftWindow.Rectangular, 4.0, 0.5, -30.0, 60.0)]
    [InlineData(TFftWindow.Flat_Top, 4.3, 0.1, 100.0, -120.0)]
    [InlineData(TFftWindow.Hann, 4.3, 2.0, -170.0, 170.0)]
    public void GainAndPhaseOfBuiltSinePairsWrapPast180(TFftWindow win, double periods, double gain, double degRef, double degOut)
    {
        // a window lets a part period (4.3 in 1024 samples) measure as well as whole periods
        double f = periods / 1024;
        double[] w = OOScopeFftConfig.WindowTable((int)win, 1024);
        double a0, p0, a1, p1;
        OOBode.GainPhase(Sine(1024, f, 1.0, degRef), w, f, out a0, out p0);
        OOBode.GainPhase(Sine(1024, f, gain, degOut), w, f, out a1, out p1);
        // Both the measured and the built phase differences are wrapped, so the Hann case's 340°
        // must come back inside ±180°, for example as −20°.
        double dPhase = OOBode.Wrap(p1 - p0), dExpected = OOBode.Wrap(degOut - degRef);
        Assert.InRange(dExpected, -180, 180);
        // Gain is compared in dB within 0.1 dB; a gain of 0.1 should read −20 dB.
        Assert.InRange(20 * Math.Log10(a1 / a0), 20 * Math.Log10(gain) - 0.1, 20 * Math.Log10(gain) + 0.1);
        Assert.InRange(dPhase, dExpected - 1, dExpected + 1);
    }
}
