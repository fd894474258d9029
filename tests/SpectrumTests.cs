/*
 * End-to-end tests of the spectrum analyzer window, driven through the live application: captures
 * of a wavegen signal read on scope input 1, settings and markers that survive closing and
 * reopening, inputs shared with the scope, and the menus and disposal of the trace strips. Helpers
 * open the window in a fixed FFT setup, configure wavegen channel 1, run one capture and find
 * peaks. Built makes sample arrays that go straight into a channel through SetData, so the
 * transform and measurement tests need no live signal. Every form access goes through App.Ui, and
 * private buttons, fields and handlers are reached by name through App.Field and Call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The spectrum analyzer, opened from More Instruments, reading wavegen channel 1 on scope input 1.
/// </summary>
public class SpectrumTests
{
    /* ---- helpers ---- */

    static FrmSpectrum Open()
    {
        // Settings carry from one window to the next, so each test first forces the range,
        // transform, frequency mode, units, DC handling, window and averaging it relies on. A Flat
        // Top window keeps the sine's level close even when its frequency falls between bins.
        FrmSpectrum frm = (FrmSpectrum)App.Open("Spectrum");
        App.Ui(() =>
        {
            OOSpectrumConfig c = frm.Spectrum.Conf;
            c.FreqLimit.Index = 3;          // 10 kHz range: 1024 samples at 20 kHz
            c.Algorithm.Text = "FFT";
            // FreqStart and FreqStop are set under FreqMode index 1, while the zoom test switches
            // to index 0 to set FreqSpan.
            c.FreqMode.Index = 1;
            c.FreqStart.Value = 0;
            c.FreqStop.Value = 10000;
            c.MagUnits.Text = "dBV";
            c.CutDC.Checked = false;
            frm.Spectrum.Channel[0].Window.Text = "Flat Top";
            frm.Spectrum.Channel[0].Average.Index = 0;
        });
        return frm;
    }

    /// <summary>Wavegen channel 1 runs shape szType at hz with amplitude amp.</summary>
    static FrmAwg Wavegen(string szType, double hz, double amp)
    {
        FrmAwg frm = (FrmAwg)App.Open("Wavegen");
        App.Ui(() =>
        {
            OOAwgControl c = frm.AwgControls.AwgControl[0];
            // Channel 2 is deselected so the settings below apply to channel 1 alone, and Start
            // runs only when the channel is not already running. The 250 ms wait lets the new
            // output reach the input before any capture.
            frm.AwgControls.AwgControl[1].Selected = false;
            frm.AwgControls.Sync.Index = 0;
            c.Selected = true;
            c.Mode.Index = 0;
            c.Basic.TypeMode.Index = 0;
            c.Basic.Type.Text = szType;
            c.Basic.Frequency.Value.Value = hz;
            c.Basic.Amplitude.Value.Value = amp;
            c.Basic.Offset.Value.Value = 0;
            c.Basic.Symmetry.Value.Value = 50;
            if (!c.Running) c.Start();
        });
        App.Wait(250);
        return frm;
    }

    static void Close(Form frm) { App.Ui(() => frm.Close()); }

    /// <summary>One capture through the window's Single button.</summary>
    static OOSpectrumChannel Single(FrmSpectrum frm)
    {
        // WaitFor polls for up to 5 s for the Done state, and the failure message reads the state
        // again so a stuck capture reports where it stopped.
        App.Ui(() => App.Field<ToolStripButton>(frm, "btnSingle").PerformClick());
        Assert.True(App.WaitFor(() => frm.Spectrum.State.Text == "Done", 5000), "state " + App.Ui(() => frm.Spectrum.State.Text));
        return App.Ui(() => frm.Spectrum.Channel[0]);
    }

    static int Peak(double[] d, int from)
    {
        // Returns the index of the first largest value at or after from. The strict comparison
        // keeps the earliest of equal values, so {5,1,4,4} from 1 gives 2, and a from at or past
        // the end comes back unchanged.
        int imax = from;
        for (int i = from; i < d.Length; i++) if (d[i] > d[imax]) imax = i;
        return imax;
    }

    /* ---- jobs ---- */

    [Fact]
    public void SpectrumOpensAndShowsTheWavegenSineAtItsFrequencyAndLevel()
    {
        FrmAwg awg = Wavegen("Sine", 1000, 1);
        FrmSpectrum frm = Open();
        try
        {
            App.Ui(() =>
            {
                Assert.Equal("Spectrum 1", frm.Text);
                Assert.Contains(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Spectrum 1");
            });
            OOSpectrumChannel ch = Single(frm);
            App.Ui(() =>
            {
                // Searching from bin 3 skips the DC end, which Open leaves uncut. A 1 V amplitude
                // sine is 0.707 V rms, and 20·log10(0.707) is about -3.01 dBV, hence the -3.3 to
                // -2.7 band. The bins are 19.53 Hz apart, so the peak must land within 20 Hz of 1
                // kHz.
                int i = Peak(ch.DMag, 3);
                Assert.InRange(ch.I2Hz(i), 980, 1020);
                Assert.InRange(ch.DMag[i], -3.3, -2.7);
                Assert.Equal((object)frm.Spectrum, OOControl.MasterOsc);
            });
            // The wavegen is retuned while it runs, and the second capture must follow it to 2
            // kHz.
            App.Ui(() => awg.AwgControls.AwgControl[0].Basic.Frequency.Value.Value = 2000);
            App.Wait(250);
            ch = Single(frm);
            App.Ui(() => Assert.InRange(ch.I2Hz(Peak(ch.DMag, 3)), 1980, 2020));
        }
        finally { Close(frm); Close(awg); }
    }

    [Fact]
    public void ClosingSavesTheSettingsTheNextSpectrumOpensWith()
    {
        FrmSpectrum frm = Open();
        App.Ui(() =>
        {
            // These values differ from Open's setup, so finding them after reopening shows that
            // Close saved them. The measure dock is switched off again at the end so it does not
            // carry into later windows.
            frm.Spectrum.Conf.FreqLimit.Index = 2;
            frm.Spectrum.Conf.MagUnits.Text = "dBu";
            frm.Spectrum.Channel[1].Window.Text = "Blackman Harris";
            frm.Mags.measure.Enable = true;
        });
        Close(frm);
        frm = (FrmSpectrum)App.Open("Spectrum");
        try
        {
            App.Ui(() =>
            {
                Assert.Equal(2, frm.Spectrum.Conf.FreqLimit.Index);
                Assert.Equal("dBu", frm.Spectrum.Conf.MagUnits.Text);
                Assert.Equal("Blackman Harris", frm.Spectrum.Channel[1].Window.Text);
                Assert.True(frm.Mags.measure.Enable);
                frm.Mags.measure.Enable = false;
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void CaptureTakesRateAndLengthFromFrequencySettingsAndSharesInputsWithScope()
    {
        FrmSpectrum frm = Open();
        FrmOsc2 osc = null;
        try
        {
            App.Ui(() =>
            {
                frm.Spectrum.Conf.FreqLimit.Index = 2;      // 100 kHz
                frm.Spectrum.Conf.FreqPoints.Value = 1025;
            });
            OOSpectrumChannel ch = Single(frm);
            App.Ui(() =>
            {
                // A 100 kHz limit captures at 200 kHz, and 1025 frequency points need 2048
                // samples, so the last point, index 1024, is 100 kHz.
                Assert.Equal(200000, ch.FreqTime);
                Assert.Equal(2048, ch.NTime);
                Assert.Equal(1025, ch.NMag);
                Assert.Equal(100000, ch.I2Hz(ch.NMag - 1));
                App.Field<ToolStripButton>(frm, "btnRun").PerformClick();
                Assert.True(frm.Spectrum.Running);
            });
            // the scope takes the inputs: the running spectrum lets go
            osc = (FrmOsc2)App.Open("Scope");
            // A scope capture takes the shared inputs. The running spectrum must stop within 2 s,
            // show Busy and leave MasterOsc to the scope model, and its next Single takes the
            // inputs back.
            App.Ui(() => osc.pModel.Single());
            Assert.True(App.WaitFor(() => !frm.Spectrum.Running, 2000), "the spectrum kept running");
            App.Ui(() =>
            {
                Assert.Equal("Busy", frm.Spectrum.State.Text);
                Assert.Equal((object)osc.pModel, OOControl.MasterOsc);
            });
            Single(frm);
            App.Ui(() => Assert.Equal((object)frm.Spectrum, OOControl.MasterOsc));
        }
        finally { if (osc != null) Close(osc); Close(frm); }
    }

    static object Call(object o, string szMethod, params object[] rg)
    {
        // Invokes a public or non-public instance method by name, so event handlers can be driven
        // without real clicks. GetMethod returns null for a name it cannot find, which fails here
        // as a NullReferenceException, and an overloaded name throws AmbiguousMatchException.
        return o.GetType().GetMethod(szMethod, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(o, rg);
    }

    [Fact]
    public void AddedReferenceTraceHoldsWhilePeakHoldCollectsAndStopKeepsTheTrace()
    {
        FrmAwg awg = Wavegen("Sine", 1000, 1);
        FrmSpectrum frm = Open();
        try
        {
            OOSpectrumChannel ch = Single(frm);
            OOSpectrumChannel chRef = App.Ui(() =>
            {
                // Add Reference Trace of trace 1 from the strip's add menu
                ContextMenuStrip ctx = App.Field<ContextMenuStrip>(frm.ucChannels, "ctxAdd");
                // The handlers run in the order a user would trigger them: the menu opens, trace 1
                // is picked in Ref, then item 4 is clicked. The new reference is expected in
                // channel slot 4, enabled, labelled Hold and carrying trace 1's magnitudes.
                Call(frm.ucChannels, "ctxAdd_Opening", ctx, new System.ComponentModel.CancelEventArgs());
                App.Field<OOValue>(frm.ucChannels, "Ref").Text = "Trace 1";
                Call(frm.ucChannels, "ctxAdd_ItimeClicked", ctx, new ToolStripItemClickedEventArgs(ctx.Items[4]));
                OOSpectrumChannel r = frm.Spectrum.Channel[4];
                Assert.True(r.Enabled && r.Checked);
                Assert.Equal("Hold", r.Channel.Text);
                Assert.Equal(ch.DMag, r.DMag);
                ch.Average.Text = "Peak Hold";
                App.Field<ToolStripButton>(frm, "btnRun").PerformClick();
                return r;
            });
            // The test waits for at least one peak-hold pass, then moves the tone to 3 kHz and
            // waits for three more passes so both tones are in the held trace.
            Assert.True(App.WaitFor(() => ch.CAvg >= 1, 3000));
            App.Ui(() => awg.AwgControls.AwgControl[0].Basic.Frequency.Value.Value = 3000);
            int c = App.Ui(() => ch.CAvg);
            Assert.True(App.WaitFor(() => ch.CAvg >= c + 3, 5000));
            App.Ui(() => App.Field<ToolStripButton>(frm, "btnRun").PerformClick());
            // A copy is taken right after Stop and compared 600 ms later, which shows a stopped
            // window keeps its trace. The reference, made before the move, must show 1 kHz but
            // stay below -60 dBV at 3 kHz.
            double[] rgHeld = App.Ui(() => (double[])ch.DMag.Clone());
            App.Wait(600);
            App.Ui(() =>
            {
                Assert.Equal("Stop", frm.Spectrum.State.Text);
                Assert.Equal(rgHeld, ch.DMag);
                // peak hold keeps both tones; the reference only the first
                Assert.True(ch.Hz2M(1000) > -10 && ch.Hz2M(3000) > -10);
                Assert.True(chRef.Hz2M(1000) > -10 && chRef.Hz2M(3000) < -60);
                // its close button closes the trace
                App.Field<ToolStripButton>(frm.ucChannels.tlp.Controls.OfType<UCSpectrumChannel>().First(u => u.Index == 4), "btnClose").PerformClick();
                Assert.False(chRef.Enabled);
            });
        }
        finally { Close(frm); Close(awg); }
    }

    [Fact]
    public void ZoomTransformSpanAndAutoScale()
    {
        FrmAwg awg = Wavegen("Sine", 1000, 1);
        FrmSpectrum frm = Open();
        try
        {
            App.Ui(() =>
            {
                OOSpectrumConfig c = frm.Spectrum.Conf;
                // CZT from 900 to 1100 Hz over 201 points gives exactly 1 Hz per point, so point 0
                // is 900 Hz, point 200 is 1100 Hz, and the 1 kHz peak must fall within a hertz of
                // it.
                c.Algorithm.Text = "CZT";
                c.FreqStart.Value = 900;
                c.FreqStop.Value = 1100;
                c.FreqPoints.Value = 201;
                frm.Spectrum.Channel[0].Window.Text = "Hann";     // the flat top's top is flat to a few Hz
            });
            OOSpectrumChannel ch = Single(frm);
            App.Ui(() =>
            {
                OOSpectrumConfig c = frm.Spectrum.Conf;
                Assert.Equal(201, ch.NMag);
                Assert.Equal(900, ch.I2Hz(0));
                Assert.Equal(1100, ch.I2Hz(200));
                int i = Peak(ch.DMag, 0);
                Assert.InRange(ch.I2Hz(i), 999, 1001);
                Assert.InRange(ch.DMag[i], -3.2, -2.8);
                // a zero span is refused: the span keeps its smallest step
                c.FreqMode.Index = 0;
                c.FreqSpan.Value = 0;
                Assert.True(c.FreqSpan.Value > 0);
                Assert.True(c.FreqStop.Value > c.FreqStart.Value);
                // Auto Scale from the level strip's menu: peak volts to a 1-2-5 top
                c.MagUnits.Text = "Vpeak";
                UCSpectrumLevel lvl = frm.ucChannels.tlp.Controls.OfType<UCSpectrumLevel>().First();
                // Auto Scale runs through its handler. In Vpeak the 1 V peak gives a top of 1, and
                // in dBV the top must reach the peak while top minus range reaches the trace's
                // lowest value.
                Call(lvl, "OnAutoScaleClick", null, EventArgs.Empty);
                Assert.Equal(1, c.MagTop.Value, 6);
                Assert.InRange(c.M2U(ch.DMag[i]), 0.97, 1.03);
                c.MagUnits.Text = "dBV";
                Call(lvl, "OnAutoScaleClick", null, EventArgs.Empty);
                Assert.True(c.MagTop.Value >= ch.DMag[i] && c.MagTop.Value - c.MagRange.Value <= ch.DMag.Min());
            });
        }
        finally { Close(frm); Close(awg); }
    }

    [Fact]
    public void PeakMarkerMeasurementsAndTimeViewOfSineAndSquare()
    {
        FrmAwg awg = Wavegen("Sine", 1000, 1);
        FrmSpectrum frm = Open();
        try
        {
            OOSpectrumChannel ch = Single(frm);
            double thdSine = App.Ui(() =>
            {
                // Markers, measurements and the time view are all switched on, so one capture
                // serves the marker row, THD and the time trace. The added marker is expected on
                // the 1 kHz peak, and its values are read from the row's Tag by reflection.
                frm.Mags.markers.Enable = true;
                frm.Mags.measure.Enable = true;
                frm.Mags.time.Enable = true;
                UCSpectrumMarkers uc = ((UCSpectrumPlotMarkers)frm.Mags.markers.ucDock).ucMarkers;
                Call(uc, "btnAdd_Click", null, EventArgs.Empty);
                DataGridViewRow row = uc.dgv.Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                double hz = (double)row.Tag.GetType().GetProperty("Frequency").GetValue(row.Tag);
                double db = (double)row.Tag.GetType().GetProperty("Magnitude").GetValue(row.Tag);
                Assert.InRange(hz, 998, 1002);
                Assert.InRange(db, -3.3, -2.7);
                // The last column holds the magnitude text, and its first four characters must
                // read -3.0.
                Assert.Equal("-" + "3.0", ((string)row.Cells[uc.dgv.Columns.Count - 1].Value).Substring(0, 4));
                // the time view draws the captured samples
                Assert.NotNull(frm.Mags.time.ucDock);
                // DTime holds the captured samples in volts, so a 1 V amplitude sine peaks near 1.
                Assert.InRange(ch.DTime.Max(), 0.97, 1.01);
                return Thd(frm);
            });
            // Only the shape changes, with 1 kHz and 1 V kept, so the two THD values compare a
            // sine against a square.
            App.Ui(() => awg.AwgControls.AwgControl[0].Basic.Type.Text = "Square");
            App.Wait(250);
            Single(frm);
            double thdSquare = App.Ui(() => Thd(frm));
            Assert.True(thdSine < -40, "sine THD " + thdSine);
            Assert.InRange(thdSquare, -10, -5);   // 3rd to 9th harmonic of 1/3 .. 1/9: -7.4 dBc
        }
        finally { Close(frm); Close(awg); }
    }

    /// <summary>
    /// Reads a marker's Frequency from its row's Tag by reflection.
    /// </summary>
    static double Hz(DataGridViewRow row) { return (double)row.Tag.GetType().GetProperty("Frequency").GetValue(row.Tag); }

    [Fact]
    public void PeakRightFromAPeakOnAFlatTopTraceMovesOnToTheHarmonics()
    {
        FrmAwg awg = Wavegen("Square", 1000, 1);
        FrmSpectrum frm = Open();
        try
        {
            Single(frm);
            App.Ui(() =>
            {
                frm.Mags.markers.Enable = true;
                UCSpectrumMarkers uc = ((UCSpectrumPlotMarkers)frm.Mags.markers.ucDock).ucMarkers;
                Call(uc, "btnAdd_Click", null, EventArgs.Empty);
                DataGridViewRow row = uc.dgv.Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                double hz = Hz(row);
                Assert.InRange(hz, 998, 1002);
                var rg = new System.Collections.Generic.List<double>();
                // Each Peak Right must move on by more than 1 Hz, and the stepping ends past 8990
                // Hz or after 8 steps, which bounds the loop. A square wave has only odd
                // harmonics, so 3, 5, 7 and 9 kHz must all be among the stops.
                while (hz < 8990 && rg.Count < 8)
                {
                    App.Field<ToolStripButton>(uc, "btnSearchRight").PerformClick();
                    Assert.True(Hz(row) > hz + 1, "Peak Right stays at " + Hz(row));
                    rg.Add(hz = Hz(row));
                }
                foreach (double f in new[] { 3000.0, 5000, 7000, 9000 })
                    Assert.Contains(rg, x => Math.Abs(x - f) < 2);
            });
        }
        finally { Close(frm); Close(awg); }
    }

    [Fact]
    public void AFrequencyCommittedInAMarkersCellMovesTheMarker()
    {
        FrmSpectrum frm = Open();
        try
        {
            UCSpectrumMarkers uc = null;
            DataGridViewRow row = null;
            App.Ui(() =>
            {
                frm.Mags.markers.Enable = true;
                uc = ((UCSpectrumPlotMarkers)frm.Mags.markers.ucDock).ucMarkers;
                // Clearing removes markers restored from earlier windows, so row 0 is the new one.
                // With Edit checked, the second-to-last column accepts a frequency with a unit,
                // and 1.5 kHz becomes about 1500 Hz.
                Call(uc, "btnClear_Click", null, EventArgs.Empty);
                Call(uc, "btnAdd_Click", null, EventArgs.Empty);
                App.Field<ToolStripButton>(uc, "btnEdit").Checked = true;
                row = uc.dgv.Rows[0];
                uc.dgv.CurrentCell = row.Cells[uc.dgv.Columns.Count - 2];
                uc.dgv.BeginEdit(true);
                uc.dgv.EditingControl.Text = "1.5 kHz";
                uc.dgv.EndEdit();
                Assert.InRange(Hz(row), 1490, 1510);
                row.Tag.GetType().GetProperty("Type").SetValue(row.Tag, 2);
            });
            // A fixed marker's amplitude opens once its row has followed the type.
            Assert.True(App.WaitFor(() => !row.Cells[uc.dgv.Columns.Count - 1].ReadOnly, 5000));
            App.Ui(() =>
            {
                uc.dgv.CurrentCell = row.Cells[uc.dgv.Columns.Count - 1];
                uc.dgv.BeginEdit(true);
                uc.dgv.EditingControl.Text = "-20 dBV";
                uc.dgv.EndEdit();
                // The typed -20 dBV is stored and shown with three decimals.
                Assert.Equal("-20.000 dBV", row.Tag.GetType().GetProperty("MagnitudeText").GetValue(row.Tag));
                App.Field<ToolStripButton>(uc, "btnEdit").Checked = false;
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void ReopenedSpectrumHasTwoDistinctMarkersWhereTheyWere()
    {
        FrmSpectrum frm = Open();
        App.Ui(() =>
        {
            frm.Mags.markers.Enable = true;
            UCSpectrumMarkers uc = ((UCSpectrumPlotMarkers)frm.Mags.markers.ucDock).ucMarkers;
            Call(uc, "btnClear_Click", null, EventArgs.Empty);
            Call(uc, "btnAdd_Click", null, EventArgs.Empty);
            Call(uc, "btnAdd_Click", null, EventArgs.Empty);
            // The frequencies are set on the Tags directly, so the saved positions are exact.
            // After reopening, the rows must be separate objects, in order, numbered 1 and 2, at
            // 1000 and 3000 Hz.
            uc.dgv.Rows[0].Tag.GetType().GetProperty("Frequency").SetValue(uc.dgv.Rows[0].Tag, 1000.0);
            uc.dgv.Rows[1].Tag.GetType().GetProperty("Frequency").SetValue(uc.dgv.Rows[1].Tag, 3000.0);
        });
        Close(frm);
        frm = (FrmSpectrum)App.Open("Spectrum");
        try
        {
            App.Ui(() =>
            {
                UCSpectrumMarkers uc = ((UCSpectrumPlotMarkers)frm.Mags.markers.ucDock).ucMarkers;
                DataGridViewRow[] rg = uc.dgv.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToArray();
                Assert.Equal(2, rg.Length);
                Assert.NotSame(rg[0].Tag, rg[1].Tag);
                Assert.Equal(new[] { 0, 1 }, rg.Select(r => r.Index));
                Assert.Equal(new[] { "1", "2" }, rg.Select(r => (string)r.Cells[0].Value));
                Assert.Equal(new[] { 1000.0, 3000.0 }, rg.Select(Hz));
            });
        }
        finally { Close(frm); }
    }

    /// <summary>The THD row of the measurements dock, in dBc.</summary>
    static double Thd(FrmSpectrum frm)
    {
        UCSpectrumMeasurements m = ((UCSpectrumMeasure)frm.Mags.measure.ucDock).ucMeasure;
        // OnUpdate refreshes the table before it is read. First throws if there is no THD row, and
        // the dBc suffix is stripped before ParseValue.
        m.OnUpdate();
        DataGridViewRow row = m.dgv.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "THD");
        return Utils.ParseValue(((string)row.Cells[1].Value).Replace(" dBc", ""));
    }

    /* ---- transforms and measurement maths ---- */

    /// <summary>1024 samples at 20 kHz of amp * sin at bin k, plus harmonics h3 and h5 and noise of rms sigma.</summary>
    static double[] Built(int k, double amp, double h3, double h5, double sigma)
    {
        // Seed 1 gives the same noise on every run. Bin k is k whole cycles over 1024 samples, so
        // at 20 kHz it sits at k·19.53 Hz: k = 50 is 976.6 Hz and k = 100 is 1953 Hz.
        Random rnd = new Random(1);
        double[] rg = new double[1024];
        for (int i = 0; i < rg.Length; i++)
        {
            double x = 2 * Math.PI * k * i / rg.Length;
            // A uniform value in [-0.5, 0.5) has a variance of 1/12, so scaling it by √12·sigma
            // gives noise of rms sigma.
            rg[i] = amp * Math.Sin(x) + h3 * Math.Sin(3 * x) + h5 * Math.Sin(5 * x) + sigma * Math.Sqrt(12) * (rnd.NextDouble() - 0.5);
        }
        return rg;
    }

    [Fact]
    public void EachTransformAndWindowGivesTheSineItsBinAndLevel()
    {
        FrmSpectrum frm = Open();
        try
        {
            App.Ui(() =>
            {
                OOSpectrumChannel ch = frm.Spectrum.Channel[0];
                // 513 points match the bins of a 1024-sample transform from 0 to 10 kHz. For every
                // algorithm and every preset window, the 1 V sine must peak at bin 50 at -3.0103
                // dB, which is 20·log10(1/√2).
                frm.Spectrum.Conf.FreqPoints.Value = 513;
                foreach (string alg in new[] { "FFT", "CZT0", "CZT" })
                {
                    frm.Spectrum.Conf.Algorithm.Text = alg;
                    frm.Spectrum.Conf.FreqStart.Value = 0;
                    frm.Spectrum.Conf.FreqStop.Value = 10000;
                    for (int w = 0; w < ch.Window.Preset.Count; w++)
                    {
                        ch.Window.Index = w;
                        ch.SetData(Built(50, 1, 0, 0, 0), 20000, 10, 14);
                        string sz = alg + " " + ch.Window.Text;
                        Assert.True(ch.NMag == 513, sz + " bins " + ch.NMag);
                        Assert.True(Peak(ch.DMag, 1) == 50, sz + " peak bin " + Peak(ch.DMag, 1));
                        Assert.True(Math.Abs(ch.DMag[50] + 3.0103) < 0.01, sz + " level " + ch.DMag[50]);
                    }
                }
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void ThdSnrAndSinadOfABuiltSignal()
    {
        FrmSpectrum frm = Open();
        try
        {
            App.Ui(() =>
            {
                OOSpectrumChannel ch = frm.Spectrum.Channel[0];
                ch.Window.Text = "Hann";
                // 10 % third and 1 % fifth harmonic: THD 20*log10(sqrt(0.01 + 0.0001))
                ch.SetData(Built(100, 1, 0.1, 0.01, 0), 20000, 10, 14);
                ch.DoMeasure();
                Assert.InRange(ch.THD, -20.1, -19.85);
                // The third harmonic of bin 100 is bin 300, and 300 · 19.53 is about 5859 Hz. The
                // sixth would be bin 600, beyond the 512 bins, so its slot is -1.
                Assert.InRange(ch.I2Hz(ch.Harmonics[2]), 5855, 5865);
                Assert.Equal(-1, ch.Harmonics[5]);      // 6th harmonic above Nyquist
                // the fundamental's level is its own, also on the CZT's finer bins
                Assert.InRange(ch.HarmonicsMag[0], -3.1, -2.9);
                // 4097 CZT points over the same 0 to 10 kHz give four points per FFT bin, and the
                // fundamental's level and the THD must match the FFT results.
                frm.Spectrum.Conf.Algorithm.Text = "CZT";
                frm.Spectrum.Conf.FreqPoints.Value = 4097;
                ch.SetData(Built(100, 1, 0.1, 0.01, 0), 20000, 10, 14);
                ch.DoMeasure();
                Assert.InRange(ch.HarmonicsMag[0], -3.1, -2.9);
                Assert.InRange(ch.THD, -20.1, -19.85);
                frm.Spectrum.Conf.Algorithm.Text = "FFT";
                // noise of 10 mV rms under a 1 V sine: SNR 10*log10(0.5 / 1e-4)
                ch.SetData(Built(100, 1, 0.1, 0, 0.01), 20000, 10, 14);
                ch.DoMeasure();
                Assert.InRange(ch.SNR, 36.0, 38.0);
                // With a 10 % third harmonic the distortion outweighs the noise, so SINAD is about
                // 20·log10(1/0.1) = 20 dB.
                Assert.InRange(ch.SINAD, 19.8, 20.1);
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void PeakSearchWithLimitsOverASpanPastTheTraceFindsNothing()
    {
        FrmSpectrum frm = Open();
        try
        {
            App.Ui(() =>
            {
                OOSpectrumChannel ch = frm.Spectrum.Channel[0];
                // The data's bins stop at 1 kHz, while the search is limited to 5000 Hz up to the
                // 10000 Hz stop set by Open, so no peak is found and the marker lands at 7500, the
                // middle of that span.
                ch.SetData(Built(50, 1, 0, 0, 0), 2000, 10, 14);     // bins up to 1 kHz
                frm.Spectrum.Conf.FreqStart.Value = 5000;
                frm.Spectrum.Conf.SearchLimits.Checked = true;
                frm.Mags.markers.Enable = true;
                UCSpectrumMarkers uc = ((UCSpectrumPlotMarkers)frm.Mags.markers.ucDock).ucMarkers;
                Call(uc, "btnClear_Click", null, EventArgs.Empty);
                Call(uc, "btnAdd_Click", null, EventArgs.Empty);
                Assert.Equal(7500, Hz(uc.dgv.Rows[0]));
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void MinimumMeasurementOfABuiltSignal()
    {
        FrmSpectrum frm = Open();
        try
        {
            App.Ui(() =>
            {
                OOSpectrumChannel ch = frm.Spectrum.Channel[0];
                ch.SetData(Built(100, 1, 0, 0, 0), 20000, 10, 14);
                // The Min text must give a value and its frequency, joined by " @ ".
                Assert.Contains(" @ ", ch.MeasureText("Min"));
            });
        }
        finally { Close(frm); }
    }

    /// <summary>
    /// The strips' option menus, once opened, go with the window: their boxes were left to the
    /// finalizer, which at the program's exit raised in Mono's display code.
    /// </summary>
    [Fact]
    public void OpenedStripMenusGoWithTheWindowAndLeaveTheFinalizerNothing()
    {
        FrmSpectrum frm = Open();
        int n = 0, nUi = 0, nFinalizer = 0;
        App.Ui(() =>
        {
            int idUi = Environment.CurrentManagedThreadId;
            // Only strips with an Index of -2 or more are used. Showing each option menu, pumping
            // messages and hiding it again creates its boxes, and a Disposed handler on each box
            // then counts which thread disposed it.
            foreach (UCSpectrumGroup g in frm.ucChannels.tlp.Controls.OfType<UCSpectrumGroup>().Where(u => u.Index >= -2))
            {
                ToolStripDropDownButton btn = App.Field<ToolStripDropDownButton>(g, "btnOpt");
                btn.ShowDropDown();
                Application.DoEvents();
                btn.HideDropDown();
                foreach (UCTSCboLbl cbo in btn.DropDownItems.OfType<UCTSCboLbl>())
                {
                    n++;
                    cbo.Control.Disposed += delegate { if (Environment.CurrentManagedThreadId == idUi) nUi++; else nFinalizer++; };
                }
            }
        });
        Close(frm);
        frm = null;
        // The forced collection and the finalizer wait run any finalizer still pending after
        // Close. Every box must have been disposed on the thread App.Ui ran on, and none by the
        // finalizer.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.Equal(0, nFinalizer);
        Assert.Equal(n, nUi);
    }

    /// <summary>
    /// Types sz and Return into the box for v in btn's menu, with the pointer on its item, as
    /// Mono's message loop hands keys on while a menu is open: the menu's key processing first,
    /// then the box's, then the box itself.
    /// </summary>
    static void Type(ToolStripDropDownButton btn, OOValue v, string sz)
    {
        btn.ShowDropDown();
        UCTSCboLbl item = btn.DropDownItems.OfType<UCTSCboLbl>().First(u => u.cbo.cbo.Value == v);
        ComboBox2 c = item.cbo.cbo;
        // The item is selected and its box focused with all text selected, so the typed characters
        // replace the old value.
        item.Select();
        c.Focus();
        c.SelectAll();
        foreach (char ch in sz + "\r")
        {
            // Each character, Return included, goes first to the drop-down's preprocessing, then,
            // addressed to the box, to the box's own. Only if both pass it on is it delivered to
            // the box, followed by a second message carrying the same character.
            Message m = Message.Create(btn.DropDown.Handle, 0x100, (IntPtr)ch, IntPtr.Zero);
            if (btn.DropDown.PreProcessControlMessage(ref m) == PreProcessControlState.MessageProcessed) continue;
            m.HWnd = c.Handle;
            if (c.PreProcessMessage(ref m)) continue;
            c.WindowTarget.OnMessage(ref m);
            m = Message.Create(c.Handle, 0x102, (IntPtr)ch, IntPtr.Zero);
            c.WindowTarget.OnMessage(ref m);
        }
        btn.HideDropDown();
    }

    /// <summary>
    /// A key typed into a box of a menu went from the box to Mono's menu shortcut check, which
    /// takes the drop-down for a form, and ended the program; Return was taken by the menu as a
    /// click on the box's item and closed a menu such as Impedance's Compensation uncommitted.
    /// </summary>
    [Fact]
    public void KeysTypedIntoABoxInATraceMenuReachTheBox()
    {
        FrmSpectrum frm = Open();
        FrmImp imp = null;
        try
        {
            App.Ui(() =>
            {
                OOSpectrumChannel ch = frm.Spectrum.Channel[0];
                // Kaiser is chosen so the beta box appears in trace 1's option menu, and beta is
                // set to 10 first so typing 5 must change it.
                ch.Window.Text = "Kaiser";
                ch.WindowBeta.Value = 10;
                Type(App.Field<ToolStripDropDownButton>(frm.ucChannels.tlp.Controls.OfType<UCSpectrumChannel>().First(u => u.Index == 0), "btnOpt"), ch.WindowBeta, "5");
                Assert.Equal(5, ch.WindowBeta.Value);
            });
            imp = (FrmImp)App.Open("Impedance");
            App.Ui(() =>
            {
                // The Compensation menu of Impedance is the second case: Return there must commit
                // 100 before the menu closes.
                Type(App.Field<ToolStripDropDownButton>(imp, "btnComp"), imp.Imp.Conf.LRes, "100");
                Assert.Equal(100, imp.Imp.Conf.LRes.Value);
            });
        }
        finally
        {
            if (imp != null) Close(imp);
            Close(frm);
        }
    }
}
