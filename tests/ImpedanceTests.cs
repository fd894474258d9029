using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The impedance analyzer on the demo device's circuit: wavegen channel 1 through 1 kOhm into
/// 159 nF, scope channel 1 on the generator, scope channel 2 on the capacitor.
/// </summary>
public class ImpedanceTests
{
    const double C = 159e-9;

    /* ---- helpers ---- */

    /// <summary>Opens the window as More Instruments does, set to a 13-step 100 Hz..100 kHz sweep over 1 kOhm.</summary>
    static FrmImp Open()
    {
        FrmImp frm = (FrmImp)App.Open("Impedance");
        App.Ui(() =>
        {
            OOImpConfig cf = frm.Imp.Conf;
            cf.PlotMode.Checked = true;
            cf.FreqScale.Index = 1;
            cf.FreqStart.Value = 100;
            cf.FreqStop.Value = 100e3;
            cf.Steps.Value = 13;
            cf.Amplitude.Value = 1;
            cf.Offset.Value = 0;
            cf.RefRes.Text = "1 kΩ";
            cf.TypeImp.Index = 1;
            cf.TypeAuto.Checked = false;
            cf.Approx.Index = 0;
            cf.PlotAverage.Checked = false;
            cf.CompShort.Checked = false;
            cf.CompOpen.Checked = false;
            cf.CompLoad.Checked = false;
        });
        return frm;
    }

    static void Close(FrmImp frm) { App.Ui(() => frm.Close()); }

    /// <summary>Runs until one more whole sweep is done, then stops.</summary>
    static void Sweep(FrmImp frm)
    {
        int cmp = App.Ui(() => frm.Imp.Channel0.CMP);
        App.Ui(() => { if (!frm.Imp.Running) frm.Imp.Run(); });
        Assert.True(App.WaitFor(() => frm.Imp.Channel0.CMP > cmp, 60000), "the sweep did not end");
        App.Ui(() => frm.Imp.Stop());
    }

    /// <summary>The two plotted quantities of step i of channel c in ReImMode index mode.</summary>
    static double[] At(FrmImp frm, OOImpChannel c, int mode, int i)
    {
        return App.Ui(() =>
        {
            frm.Imp.Conf.ReImMode.Index = mode;
            return new double[] { c.Plot[0][i], c.Plot[1][i] };
        });
    }

    /// <summary>Within 0.5 %: the demo device's scope input (1 MOhm, 10 pF) beside the resistor
    /// shifts the results a little.</summary>
    static void Near(double expected, double actual)
    {
        Assert.InRange(actual, expected - 0.005 * Math.Abs(expected), expected + 0.005 * Math.Abs(expected));
    }

    static double Zc(double hz) { return 1 / (2 * Math.PI * hz * C); }

    /// <summary>A model with no window, for the maths on built values.</summary>
    static OOImpChannel Built(out OOImpedance imp, int n)
    {
        OOImpedance m = App.Ui(() => new OOImpedance());
        OOImpChannel c = App.Ui(() =>
        {
            m.Conf.RefRes.Text = "1 kΩ";
            m.Conf.TypeImp.Index = 1;
            m.Conf.Approx.Index = 0;
            m.Conf.CompShort.Checked = false;
            m.Conf.CompOpen.Checked = false;
            m.Conf.CompLoad.Checked = false;
            m.Channel0.Prepare(n);
            return m.Channel0;
        });
        imp = m;
        return c;
    }

    /// <summary>Step i measured on a divider: generator 1 V, device z over a reference resistor r.</summary>
    static void Measure(OOImpChannel c, int i, double hz, double r, System.Numerics.Complex z)
    {
        System.Numerics.Complex v2 = z / (z + r);
        OOImpedance.SetStep(c, i, hz, 1, 0, v2.Real, v2.Imaginary, false);
    }

    /* ---- jobs ---- */

    [Fact]
    public void OpensFromMoreInstrumentsInTheWindowListAndKeepsItsSettings()
    {
        FrmImp frm = Open();
        string sz = App.Ui(() => frm.Text);
        Assert.StartsWith("Impedance ", sz);
        Assert.Contains(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList()), s => s == sz);
        Assert.True(App.Ui(() => App.Field<UCImpMagPlot>(frm, "magPlot").ucDock is UCImpPlot));
        App.Ui(() => { frm.Imp.Conf.Steps.Value = 27; frm.Imp.Settle = 25; });
        Close(frm);
        Assert.DoesNotContain(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList()), s => s == sz);
        frm = (FrmImp)App.Open("Impedance");
        try
        {
            Assert.Equal(27, App.Ui(() => frm.Imp.Conf.Steps.Value));
            Assert.Equal(25, App.Ui(() => frm.Imp.Settle));
        }
        finally { App.Ui(() => frm.Imp.Settle = 10); Close(frm); }
    }

    [Fact]
    public void SweepShowsTheDemoCapacitorAndStopHoldsIt()
    {
        FrmImp frm = Open();
        try
        {
            // Auto type finds the capacitor, whatever type was chosen.
            App.Ui(() => { frm.Imp.Conf.TypeImp.Index = 2; frm.Imp.Conf.TypeAuto.Checked = true; });
            Sweep(frm);
            Assert.Equal(1, App.Ui(() => frm.Imp.Conf.TypeImp.Index));
            OOImpChannel c = App.Ui(() => frm.Imp.Channel0);
            // 13 log steps: step 4 is 1 kHz, steps 0 and 12 are 100 Hz and 100 kHz.
            Assert.Equal(1000, App.Ui(() => c.FMP[0][4]), 6);
            double[] z = At(frm, c, 3, 4);
            Assert.InRange(z[0], 0.97 * Zc(1000), 1.03 * Zc(1000));
            Assert.InRange(Math.Abs(z[1]), 88, 92);
            // 20 dB per decade: 60 dB over the three decades.
            double[] dB0 = At(frm, c, 2, 0), dB1 = At(frm, c, 2, 12);
            Assert.InRange(dB0[0] - dB1[0], 59.5, 60.5);
            for (int i = 0; i < 13; i++)
                Assert.InRange(At(frm, c, 4, i)[0], 0.97 * C, 1.03 * C);
            // Stopped: the wavegen and scope are released, the plot holds.
            double v = App.Ui(() => c.Plot[0][6]);
            App.Wait(300);
            Assert.Equal("Stop", App.Ui(() => frm.Imp.State.Text));
            Assert.Equal(13, App.Ui(() => c.CStep));
            Assert.Equal(v, App.Ui(() => c.Plot[0][6]));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void ReopenedAfterASweepShowsItOnTheScaleItHad()
    {
        FrmImp frm = Open();
        double top;
        try
        {
            Sweep(frm);
            top = App.Ui(() => frm.Imp.Conf.Scale[0].AutoMax);
            Assert.True(top > 0);
        }
        finally { Close(frm); }
        frm = (FrmImp)App.Open("Impedance");
        try { Assert.Equal(top, App.Ui(() => frm.Imp.Conf.Scale[0].AutoMax)); }
        finally { Close(frm); }
    }

    [Fact]
    public void TypeChangedAfterASweepShowsItOnTheScaleOfTheNewType()
    {
        FrmImp frm = Open();
        try
        {
            App.Ui(() => frm.Imp.Conf.ReImMode.Index = 4);
            Sweep(frm);
            // Impedance: the reactance, up to Zc(100 Hz), on the next 1-2-5 top.
            App.Ui(() => frm.Imp.Conf.ReImMode.Index = 1);
            double top = App.Ui(() => Utils.Find125(frm.Imp.Channel0.Plot[0].Max()));
            Assert.InRange(top, 0.9 * Zc(100), 2.1 * Zc(100));
            Assert.Equal(top, App.Ui(() => frm.Imp.Conf.Scale[0].AutoMax));
        }
        finally { App.Ui(() => frm.Imp.Conf.ReImMode.Index = 3); Close(frm); }
    }

    [Fact]
    public void SingleFrequencyRecordsAtTheSetRateAndAnotherInstrumentTakingTheScopeStopsIt()
    {
        FrmImp frm = Open();
        try
        {
            App.Ui(() =>
            {
                frm.Imp.Conf.PlotMode.Checked = false;
                frm.Imp.Conf.Freq.Value = 2000;
                frm.Imp.Conf.Rate.Value = 0.1;
                frm.Imp.Run();
            });
            Assert.True(App.WaitFor(() => frm.Imp.Channel0.CStep >= 3, 20000), "no records");
            OOImpChannel c = App.Ui(() => frm.Imp.Channel0);
            Assert.All(App.Ui(() => c.FMP[0].Take(3).ToArray()), hz => Assert.Equal(2000, hz));
            Assert.InRange(At(frm, c, 3, 1)[0], 0.97 * Zc(2000), 1.03 * Zc(2000));
            // The scope window's Run takes the scope: the analyzer stops and shows Busy.
            object other = new object();
            App.Ui(() => { OOControl.MasterOsc = other; OOControl.DoEventMaster(other); });
            Assert.True(App.WaitFor(() => !frm.Imp.Running, 5000), "still running");
            Assert.Equal("Busy", App.Ui(() => frm.Imp.State.Text));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void ShortCompensationTakenAppliesAndClearsAndSnapshotsKeepTheirCurve()
    {
        FrmImp frm = Open();
        try
        {
            Sweep(frm);
            OOImpChannel c = App.Ui(() => frm.Imp.Channel0);
            double z0 = At(frm, c, 3, 4)[0];
            // A snapshot, then the next sweep against a 2 kOhm reference doubles the live |Z| only.
            App.Ui(() => frm.Imp.ChannelAdd());
            OOImpChannel snap = App.Ui(() => frm.Imp.GetCh(1));
            App.Ui(() => frm.Imp.Conf.RefRes.Text = "2 kΩ");
            Sweep(frm);
            Assert.InRange(At(frm, c, 3, 4)[0], 1.9 * z0, 2.1 * z0);
            Assert.InRange(At(frm, snap, 3, 4)[0], 0.99 * z0, 1.01 * z0);
            App.Ui(() => frm.Imp.Conf.RefRes.Text = "1 kΩ");
            App.Ui(() => frm.Imp.ChannelRem(1));
            Assert.Null(App.Ui(() => frm.Imp.GetCh(1)));

            // Taking the capacitor itself as the short: applied, the rest is about 0 Ohm.
            App.Ui(() => frm.Imp.Conf.fComp = 1);
            Sweep(frm);
            Assert.Equal(0, App.Ui(() => frm.Imp.Conf.fComp));
            Assert.True(App.Ui(() => frm.Imp.Conf.CompShort.Enabled));
            App.Ui(() => frm.Imp.Conf.CompShort.Checked = true);
            Assert.InRange(At(frm, c, 3, 4)[0], 0, 0.02 * z0);
            Sweep(frm);
            Assert.InRange(At(frm, c, 3, 4)[0], 0, 0.02 * z0);
            // Cleared: the capacitor again.
            App.Ui(() => frm.Imp.Conf.CompShort.Checked = false);
            Assert.InRange(At(frm, c, 3, 4)[0], 0.97 * z0, 1.03 * z0);
        }
        finally { Close(frm); }
    }

    [Fact]
    public void ShortCompensationTakenComesBackWhenTheWindowOpensAgain()
    {
        FrmImp frm = Open();
        OOImpComp0 s0;
        double z;
        try
        {
            App.Ui(() => frm.Imp.Conf.fComp = 1);
            Sweep(frm);
            App.Ui(() => frm.Imp.Conf.CompShort.Checked = true);
            s0 = App.Ui(() => frm.Imp.Conf.Comp[0]);
            z = At(frm, App.Ui(() => frm.Imp.Channel0), 3, 4)[0];
        }
        finally { Close(frm); }
        frm = (FrmImp)App.Open("Impedance");
        try
        {
            OOImpComp0 s1 = App.Ui(() => frm.Imp.Conf.Comp[0]);
            for (int j = 0; j < 3; j++)
                Assert.Equal(s0[j], s1[j]);
            Assert.Equal(new[] { s0.F1, s0.F2, s0.Log, s0.Steps, s0.Amp, s0.Off }, new[] { s1.F1, s1.F2, s1.Log, s1.Steps, s1.Amp, s1.Off });
            Assert.Equal(z, At(frm, App.Ui(() => frm.Imp.Channel0), 3, 4)[0]);
        }
        finally { App.Ui(() => { frm.Imp.Conf.CompShort.Checked = false; frm.Imp.Conf.RefRes.PresetClear(); }); Close(frm); }
    }

    [Fact]
    public void HotTrackMarksTheNearestStepAndOptionsThemeSetsTheColours()
    {
        FrmImp frm = Open();
        try
        {
            Sweep(frm);
            UCImpPlot plot = App.Ui(() => (UCImpPlot)App.Field<UCImpMagPlot>(frm, "magPlot").ucDock);
            var fnIndex = typeof(UCImpPlot).GetMethod("IndexHL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // The mouse a little right of step 4 (1 kHz): step 4; left of the middle of 4..5: still 4.
            int w = 1201;
            App.Ui(() => frm.Imp.DoHL(4.2 / 12));
            Assert.Equal(4, App.Ui(() => (int)fnIndex.Invoke(plot, new object[] { w })));
            App.Ui(() => frm.Imp.DoHL(4.6 / 12));
            Assert.Equal(5, App.Ui(() => (int)fnIndex.Invoke(plot, new object[] { w })));
            App.Ui(() => frm.Imp.DoHL(-1));
            Assert.Equal(-1, App.Ui(() => (int)fnIndex.Invoke(plot, new object[] { w })));

            // Options: a theme copies its colours; a colour of one's own makes it Custom.
            App.Ui(() =>
            {
                using (FrmOptions f = new FrmOptions("Impedance Analyzer - Options", new string[] { "Colors" }, new object[] { new OOImpedancePropColors(frm.Imp) }))
                {
                    PropertyGrid pgd = App.Field<PropertyGrid[]>(f, "rgPgd")[0];
                    OOImpedancePropColors p = (OOImpedancePropColors)pgd.SelectedObject;
                    p.Color_Theme = TColorTheme.Black;
                    Assert.Equal(Color.Black, frm.Imp.DrawBack.Color);
                    Assert.Equal(Color.Yellow, frm.Imp.Conf.Draws[0].Color);
                    Assert.Equal(TColorTheme.Black, frm.Imp.ColorTheme);
                    p.Background = Color.Navy;
                    Assert.Equal(TColorTheme.Custom, frm.Imp.ColorTheme);
                    p.Color_Theme = TColorTheme.System;
                }
            });
        }
        finally { Close(frm); }
    }

    /* ---- maths on built values ---- */

    [Fact]
    public void PhasorsGiveTheImpedanceAndItsCapacitanceOrInductanceSeriesOrParallel()
    {
        OOImpedance imp;
        OOImpChannel c = Built(out imp, 3);
        try
        {
            App.Ui(() =>
            {
                OOImpConfig cf = imp.Conf;
                // 100 Ohm in series with 1 uF at 1 kHz: R 100, X -159.2.
                double x = -1 / (2 * Math.PI * 1000 * 1e-6);
                Measure(c, 0, 1000, 1000, new System.Numerics.Complex(100, x));
                c.CStep = 1;
                cf.ReImMode.Index = 3;
                Near(Math.Sqrt(100 * 100 + x * x), c.Plot[0][0]);
                cf.ReImMode.Index = 4;
                Near(1e-6, c.Plot[0][0]);
                Near(100, c.Plot[1][0]);
                cf.ReImMode.Index = 6;
                Near(100 / Math.Abs(x), c.Plot[1][0]);
                // Parallel: Rp = R (1 + X²/R²), Cp from Xp = (R² + X²) / X.
                cf.Approx.Index = 1;
                cf.ReImMode.Index = 4;
                double xp = (100 * 100 + x * x) / x;
                Near(-1 / (2 * Math.PI * 1000 * xp), c.Plot[0][0]);
                Near(100 * (1 + x * x / 1e4), c.Plot[1][0]);
                cf.Approx.Index = 0;
                // 10 mH: the inductor type shows L.
                Measure(c, 1, 1000, 1000, new System.Numerics.Complex(5, 2 * Math.PI * 1000 * 10e-3));
                cf.TypeImp.Index = 2;
                cf.ReImMode.Index = 4;
                Near(10e-3, c.Plot[0][1]);
            });
        }
        finally { App.Ui(() => imp.Dispose()); }
    }

    [Fact]
    public void OpenAndShortCompensationRemoveTheFixtureAndAZeroResistorIsRefused()
    {
        OOImpedance imp;
        OOImpChannel c = Built(out imp, 1);
        try
        {
            App.Ui(() =>
            {
                OOImpConfig cf = imp.Conf;
                cf.CompAdd();
                OOImpComp comp = cf.RefRes.Comp;
                Assert.NotNull(comp);
                // Fixture: 2 Ohm + j3 Ohm in series (short), 50 kOhm in parallel (open), DUT 1 kOhm.
                System.Numerics.Complex zs = new System.Numerics.Complex(2, 3), zo = 50e3, zd = 1000;
                foreach (int k in new[] { 0, 1 })
                {
                    System.Numerics.Complex zm = k == 0 ? zs : zs + zo;
                    Measure(c, 0, 1000, 1000, zm);
                    comp[k].Prepare(1);
                    comp[k][0][0] = 1000;
                    comp[k][1][0] = c.FMP[5][0];
                    comp[k][2][0] = c.FMP[6][0];
                }
                cf.ReImMode.Index = 3;
                System.Numerics.Complex zmd = zs + zo * zd / (zo + zd);
                Measure(c, 0, 1000, 1000, zmd);
                Near(zmd.Magnitude, c.Plot[0][0]);
                cf.CompShort.Checked = true;
                cf.CompOpen.Checked = true;
                Measure(c, 0, 1000, 1000, zmd);
                Near(1000, c.Plot[0][0]);
                // Short alone takes off the series part only.
                cf.CompOpen.Checked = false;
                Measure(c, 0, 1000, 1000, zmd);
                Near((zo * zd / (zo + zd)).Magnitude, c.Plot[0][0]);
                cf.CompShort.Checked = false;

                // 0 Ohm is no resistor: the value class turns it into None, below its minimum it
                // is held at 1 mOhm.
                cf.RefRes.Text = "0";
                Assert.Equal("None", cf.RefRes.Text);
                Measure(c, 0, 1000, 1000, zd);
                Assert.False(double.IsNaN(c.Plot[0][0]) || double.IsInfinity(c.Plot[0][0]));
                cf.RefRes.Value = -5;
                Assert.Equal(1e-3, cf.RefRes.Value);
            });
        }
        finally { App.Ui(() => imp.Dispose()); }
    }
}
