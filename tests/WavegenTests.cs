/*
 * Tests the wavegen window against the demo device by measuring its output on a scope window that
 * every test in the class shares. Each test opens the wavegen through Open, sets up one or two
 * channels inside App.Ui, starts them, and calls Capture for one 10 ms trace of scope inputs 1 and
 * 2. Rising and Periods turn that trace into crossing indexes and periods in seconds, which the
 * asserts compare with the chosen settings. Some tests also read DemoDevice.AwgOutput directly,
 * and each closes its wavegen window in finally. The scope is left open between tests, so Capture
 * sets its time base, range and offset again on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// One scope for the wavegen tests; it reads what the wavegen outputs on its inputs 1 and 2.
/// </summary>
public class ScopeFixture : IDisposable
{
    /// <summary>
    /// Opened once for the whole class and read by every test through the constructor below.
    /// </summary>
    public FrmOsc2 Osc;

    /// <summary>
    /// Opens the scope window once, before the first test of the class runs.
    /// </summary>
    public ScopeFixture() { Osc = (FrmOsc2)App.Open("Scope"); }

    public void Dispose()
    {
        // The close goes through App.Ui, as every other form access in these tests does.
        App.Ui(() => Osc.Close());
    }
}

/// <summary>
/// unsafe is needed because Capture reads the scope's captured data through a _DATOSC pointer.
/// </summary>
public unsafe class WavegenTests : IClassFixture<ScopeFixture>
{
    readonly FrmOsc2 osc;

    /// <summary>
    /// xUnit hands the same fixture instance to each test, so all the tests measure on one scope
    /// window.
    /// </summary>
    public WavegenTests(ScopeFixture f) { osc = f.Osc; }

    /* ---- helpers ---- */

    /// <summary>Opens the window as its button does and selects channel 1 alone, in basic standard mode.</summary>
    static FrmAwg Open(out OOAwgControl c)
    {
        // Open resets channel 1 every time, so a test does not depend on what an earlier test left
        // set. Later tests switch Mode.Index to 1 for sweep and to 2 for modulation, and switch
        // TypeMode.Index to 1 for a custom shape or to 2 for the player.
        FrmAwg frm = (FrmAwg)App.Open("Wavegen");
        OOAwgControl c1 = App.Ui(() => frm.AwgControls.AwgControl[0]);
        App.Ui(() =>
        {
            frm.AwgControls.AwgControl[1].Selected = false;
            frm.AwgControls.Sync.Index = 0;
            c1.Selected = true;
            c1.Mode.Index = 0;
            c1.Basic.TypeMode.Index = 0;
        });
        c = c1;
        return frm;
    }

    static void Close(FrmAwg frm) { App.Ui(() => frm.Close()); }

    /// <summary>
    /// Basic sets control values without going through App.Ui, so callers run it inside App.Ui.
    /// Symmetry defaults to 50 and phase to 0.
    /// </summary>
    static void Basic(OOAwgControl c, string szType, double hz, double amp, double off, double sym = 50, double phase = 0)
    {
        c.Basic.Type.Text = szType;
        c.Basic.Frequency.Value.Value = hz;
        c.Basic.Amplitude.Value.Value = amp;
        c.Basic.Offset.Value.Value = off;
        c.Basic.Symmetry.Value.Value = sym;
        c.Basic.Phase.Value.Value = phase;
    }

    /// <summary>The channel's Run/Stop button on its panel.</summary>
    static void ClickRun(OOAwgControl c)
    {
        // btnRun is read from the panel's private field through App.Field. One click starts the
        // channel and the next click stops it, so the first test uses this helper for both.
        App.Ui(() => App.Field<OOTSChkBtn>(c.ucAwg, "btnRun").btn.PerformClick());
    }

    /// <summary>One capture of scope inputs 1 and 2: 10 ms, ±5 V, triggered on input 1 rising at 0 V.</summary>
    double[][] Capture(out double hz)
    {
        App.Wait(250); // the wavegen sends a change 100 ms after it
        // Time base 0.01 gives a 10 ms trace, which holds ten periods at 1 kHz. Range 10 with
        // offset 0 gives ±5 V.
        App.Ui(() =>
        {
            OOScopeChannels chs = osc.pModel.pChannels;
            chs.ChannelTime.TimeBase.Value = 0.01;
            for (int ch = 0; ch < 2; ch++)
            {
                ((OOValue)chs[ch].Range).Value = 10;
                chs[ch].Offset.Value = 0;
            }
            // Single takes one capture. The wait below polls IsRunning until that capture
            // finishes, for at most 5 s.
            osc.pModel.Single();
        });
        Assert.True(App.WaitFor(() => !osc.pModel.IsRunning, 5000), "the scope did not capture");
        // An out parameter cannot be used inside a lambda, so the rate goes through the local h
        // first.
        double h = 0;
        double[][] rg = App.Ui(() =>
        {
            // The samples are copied into managed arrays while still inside App.Ui, so the
            // analysis afterwards does not touch the scope's data.
            _DATOSC* p = osc.pModel.Selected.pDat;
            // hzAcq is the sample rate that Periods uses to turn sample counts into seconds.
            h = p->hzAcq;
            double[][] r = new double[2][];
            for (int ch = 0; ch < 2; ch++)
            {
                r[ch] = new double[p->cSamples];
                for (int i = 0; i < p->cSamples; i++)
                    r[ch][i] = p->rgdc[ch].rgddata[i];
            }
            return r;
        });
        hz = h;
        return rg;
    }

    /// <summary>Sample indexes where rg rises through level.</summary>
    static List<int> Rising(double[] rg, double level)
    {
        List<int> rgi = new List<int>();
        // Starting at 1 allows comparing each sample with the one before it. A sample exactly at
        // the level counts as the crossing: for rg = {-1, 0, 1} at level 0 the result is {1}. An
        // array with fewer than two samples gives an empty list.
        for (int i = 1; i < rg.Length; i++)
            if (rg[i - 1] < level && rg[i] >= level)
                rgi.Add(i);
        return rgi;
    }

    static double[] Periods(double[] rg, double level, double hz)
    {
        List<int> rgi = Rising(rg, level);
        // Each gap between consecutive rising crossings is divided by the sample rate. For
        // example, crossings at 100 and 140 at 40000 Hz give 0.001 s. With no crossing, Range gets
        // a count of -1 and throws. With one crossing the array is empty, and the callers'
        // Average, Min or Max throws.
        return Enumerable.Range(1, rgi.Count - 1).Select(i => (rgi[i] - rgi[i - 1]) / hz).ToArray();
    }

    /* ---- jobs ---- */

    [Fact]
    public void BasicSineRunsOnScopeInputAndStopEndsIt()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                Assert.StartsWith("Wavegen ", frm.Text);
                // the demo device has two wavegen channels: no panel and no selection for VP+/VP-
                Assert.NotNull(App.Field<OOAwgDock[]>(frm, "rgDock")[1]);
                Assert.Null(App.Field<OOAwgDock[]>(frm, "rgDock")[2]);
                // Setting Selected on the third control does not stick, as the next assert checks.
                frm.AwgControls.AwgControl[2].Selected = true;
                Assert.False(frm.AwgControls.AwgControl[2].Selected);
                // Amplitude 2 around offset 0.5 gives the expected peaks of 2.5 and -1.5 and the
                // mean of 0.5 checked below.
                Basic(c, "Sine", 1000, 2, 0.5);
            });
            ClickRun(c);
            Assert.True(App.WaitFor(() => c.State.Text == "Running", 2000), "state " + App.Ui(() => c.State.Text));

            double hz;
            double[] rg = Capture(out hz)[0];
            Assert.InRange(rg.Max(), 2.45, 2.55);
            Assert.InRange(rg.Min(), -1.55, -1.45);
            Assert.InRange(rg.Average(), 0.45, 0.55);
            // Periods are measured at the 0.5 V offset, where a 1 kHz sine rises once per 1 ms.
            Assert.InRange(Periods(rg, 0.5, hz).Average(), 0.00099, 0.00101);

            ClickRun(c);
            App.Wait(700); // past a status poll
            App.Ui(() =>
            {
                Assert.Equal("Stop", c.State.Text);
                Assert.False(c.Running);
                // A stopped channel reads as NaN on the demo device.
                Assert.True(double.IsNaN(DemoDevice.AwgOutput(0, DemoDevice.Now)));
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void SweepGoesFromStartToEndFrequency()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                // Mode 1 is the sweep. It runs from 1 kHz to 5 kHz over 0.01 s, the same length as
                // one capture.
                c.Mode.Index = 1;
                OOAwgSweep s = c.Sweep;
                s.Type.Text = "Sine";
                s.Frequency.Value = 1000;
                s.SweepFrequency.Value = 5000;
                s.SweepTime.Value = 0.01;
                s.Amplitude.Value = 1;
                s.Offset.Value = 0;
                s.Sweep.Checked = true;
                s.Damp.Checked = false;
                c.Start();
            });
            double hz;
            double[] rgT = Periods(Capture(out hz)[0], 0, hz);
            // periods from 1 ms down to 0.2 ms within one sweep
            Assert.InRange(rgT.Max(), 0.0007, 0.0011);
            Assert.InRange(rgT.Min(), 0.00018, 0.0003);
        }
        finally { Close(frm); }
    }

    [Fact]
    public void AmplitudeModulationShapesTheCarrier()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                // Mode 2 is the modulation mode. The AM amplitude of 50 is the depth, and it moves
                // the 1 V carrier between 0.5 V and 1.5 V.
                c.Mode.Index = 2;
                OOAwgMod m = c.Advanced;
                m.Carrier.TypeMode.Index = 0;
                m.Carrier.Type.Text = "Sine";
                m.Carrier.Frequency.Value = 10000;
                m.Carrier.Amplitude.Value = 1;
                m.Carrier.Offset.Value = 0;
                m.FM.Enabled.Checked = false;
                m.AM.Enabled.Checked = true;
                m.AM.TypeMode.Index = 0;
                m.AM.Type.Text = "Sine";
                m.AM.Frequency.Value = 1000;
                m.AM.Amplitude.Value = 50;
                m.AM.Offset.Value = 0;
                c.Start();
            });
            double hz;
            double[] rg = Capture(out hz)[0];
            // the peak of each carrier period follows 1 V * (1 ± 50 %)
            List<int> rgi = Rising(rg, 0);
            // For each carrier period between two rising zero crossings, this takes the highest
            // sample, which is that period's peak.
            double[] rgPeak = Enumerable.Range(1, rgi.Count - 1).Select(i => rg.Skip(rgi[i - 1]).Take(rgi[i] - rgi[i - 1]).Max()).ToArray();
            Assert.InRange(rgPeak.Max(), 1.45, 1.55);
            Assert.InRange(rgPeak.Min(), 0.5, 0.6);
            // A 10 kHz carrier has a 0.1 ms period, and AM does not change that period.
            Assert.InRange(Periods(rg, 0, hz).Average(), 0.000098, 0.000102);
        }
        finally { Close(frm); }
    }

    [Fact]
    public void CustomShapeFromCsvFileIsPlayedAndBadFileIsRefused()
    {
        // A new GUID names the temporary files, and the bad and long files take their names from
        // it.
        string sz = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
        string szBad = sz + ".bad.csv";
        string szLong = sz + ".long.csv";
        // a quarter at the top, the rest at the bottom
        File.WriteAllLines(sz, new[] { "Time,Value" }.Concat(Enumerable.Range(0, 100).Select(i => (i * 1e-5) + "," + (i < 25 ? 3 : -1))));
        File.WriteAllLines(szBad, new[] { "1", "2", "three" });
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                OOValueAwg cu = c.Basic.Custom;
                cu.PresetClear();
                Assert.Contains("Line 3", cu.PresetAddFile(szBad));
                // A missing file also returns a non-null error text. Assert.Empty then checks that
                // neither failed load added a preset.
                Assert.NotNull(cu.PresetAddFile(sz + ".missing"));
                Assert.Empty(cu.Preset);
                // null means the load succeeded, and the shape's name then starts with the file
                // name.
                Assert.Null(cu.PresetAddFile(sz));
                Assert.StartsWith(Path.GetFileNameWithoutExtension(sz), cu.Text);
                Basic(c, "Sine", 1000, 2, 0);
                // TypeMode 1 plays the custom shape in place of the sine. The 1 kHz frequency and
                // amplitude 2 set by Basic still apply.
                c.Basic.TypeMode.Index = 1;
                c.Start();
            });
            double hz;
            double[] rg = Capture(out hz)[0];
            // the file is stretched to -1..1, then scaled by the amplitude
            Assert.InRange(rg.Max(), 1.95, 2.05);
            Assert.InRange(rg.Min(), -2.05, -1.95);
            Assert.InRange(rg.Count(v => v > 0) / (double)rg.Length, 0.23, 0.27);
            Assert.InRange(Periods(rg, 0, hz).Average(), 0.00099, 0.00101);

            // a long file is shortened to the buffer's size with the same shape
            File.WriteAllLines(szLong, Enumerable.Range(0, 600000).Select(i => i < 150000 ? "3" : "-1"));
            App.Ui(() =>
            {
                OOValueAwg cu = c.Basic.Custom;
                Assert.Null(cu.PresetAddFile(szLong));
                // The buffer just added is the last one in the list.
                OOAwgBuffer b = cu.Buffer[cu.Buffer.Count - 1];
                int n = 0;
                for (int i = 0; i < b.Size; i++) if (b.Data[i] > 0) n++;
                Assert.Equal(b.Size / 4, n);
            });
        }
        finally
        {
            // Clearing the custom presets here keeps the loaded files out of later tests.
            App.Ui(() => c.Basic.Custom.PresetClear());
            Close(frm);
            File.Delete(sz);
            File.Delete(szBad);
            File.Delete(szLong);
        }
    }

    [Fact]
    public void EditorFillWritesOnlyTheChosenRange()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                OOAwgPrefill p = c.Prefill;
                using (OOAwgBuffer b = new OOAwgBuffer(c.Basic.Custom.Size))
                {
                    // Index 0 is set as a marker. Since the fill starts at 50, this sample must
                    // stay -1.
                    b.Data[0] = -1;
                    p.Type.Text = "Constant";
                    // A start and length of 50 cover the second half of the buffer, and offset 50
                    // writes 0.5 there, as the asserts show.
                    p.Start.Value = 50;
                    p.Length.Value = 50;
                    p.Offset.Value = 50;
                    p.Generate(b);
                    Assert.Equal(-1, b.Data[0]);
                    Assert.Equal(0.5, b.Data[b.Size / 2]);
                    Assert.Equal(0.5, b.Data[b.Size - 1]);
                }
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void PlayerPlaysWavFileAtItsSampleRate()
    {
        string sz = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
        // This writes 40000 samples at 40 kHz, which is one second of a 500 Hz tone.
        WriteWav(sz, 40000, 500, 40000);
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                Basic(c, "Sine", 1000, 1, 0);
                // TypeMode 2 is the player. Loading the file sets the channel frequency to the
                // file's sample rate, which the assert checks.
                c.Basic.TypeMode.Index = 2;
                Assert.True(c.Player.AddFile(sz));
                Assert.Equal(40000, c.Basic.Frequency.Value.Value);
                c.Start();
            });
            // the file is read on the worker first, then the channel starts
            Assert.True(App.WaitFor(() => c.State.Text == "Running", 5000), "state " + App.Ui(() => c.State.Text + " " + c.PlayerError));
            double hz;
            double[] rg = Capture(out hz)[0];
            // The tone is 0.9 of full scale, and at amplitude 1 it peaks near 0.9 V.
            Assert.InRange(rg.Max(), 0.85, 0.95);
            // A 500 Hz tone has a 2 ms period.
            Assert.InRange(Periods(rg, 0, hz).Average(), 0.00198, 0.00202);
        }
        finally
        {
            App.Ui(() => { c.Player.PresetClear(); c.Basic.TypeMode.Index = 0; });
            Close(frm);
            File.Delete(sz);
        }
    }

    /// <summary>16-bit mono: a sine of hzTone at 0.9 of full scale.</summary>
    static void WriteWav(string sz, int hzRate, double hzTone, int n)
    {
        using (BinaryWriter bw = new BinaryWriter(File.Create(sz)))
        {
            // This writes the standard RIFF WAVE header. The RIFF size is 36 plus the 2·n data
            // bytes. The format chunk is 16 bytes: PCM format 1, one channel, the rate, a byte
            // rate of 2·rate, block align 2 and 16 bits. The data chunk of 2·n bytes follows.
            bw.Write(0x46464952); bw.Write(36 + 2 * n); bw.Write(0x45564157);
            bw.Write(0x20746D66); bw.Write(16); bw.Write((short)1); bw.Write((short)1);
            bw.Write(hzRate); bw.Write(2 * hzRate); bw.Write((short)2); bw.Write((short)16);
            bw.Write(0x61746164); bw.Write(2 * n);
            for (int i = 0; i < n; i++)
                bw.Write((short)Math.Round(0.9 * 32768 * Math.Sin(2 * Math.PI * hzTone * i / hzRate)));
        }
    }

    [Fact]
    public void SynchronisedChannelsStartTogetherAndStop()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        OOAwgControl c2 = App.Ui(() => frm.AwgControls.AwgControl[1]);
        try
        {
            App.Ui(() =>
            {
                Basic(c, "Sine", 1000, 1, 0);
                c2.Selected = true;
                c2.Mode.Index = 0;
                c2.Basic.TypeMode.Index = 0;
                // Channel 2 differs only by its 90° phase, which puts it at its top where channel
                // 1 rises through zero.
                Basic(c2, "Sine", 1000, 1, 0, 50, 90);
                Assert.True(frm.AwgControls.Sync.Enabled);
                frm.AwgControls.Sync.Text = "Synchronized";
                // The window-level Run button, rather than a channel's own button, starts both
                // channels.
                App.Field<OOTSChkBtn>(frm, "btnRun").btn.PerformClick();
            });
            Assert.True(App.WaitFor(() => c.State.Text == "Running" && c2.State.Text == "Running", 2000));
            double hz;
            double[][] rg = Capture(out hz);
            // channel 2 starts with channel 1, a quarter period ahead: at each rising zero of
            // channel 1 it is at its top
            foreach (int i in Rising(rg[0], 0))
                Assert.InRange(rg[1][i], 0.98, 1.0);

            // A second click of the window button stops both channels. The check that follows runs
            // without waiting.
            App.Ui(() => App.Field<OOTSChkBtn>(frm, "btnRun").btn.PerformClick());
            App.Ui(() =>
            {
                Assert.False(c.Running || c2.Running);
                Assert.True(double.IsNaN(DemoDevice.AwgOutput(1, DemoDevice.Now)));
            });

            // Independent, with both selected: both wait for one PC trigger
            App.Ui(() =>
            {
                // In Independent mode both channels still start together, so the same phase check
                // applies.
                frm.AwgControls.Sync.Text = "Independent";
                App.Field<OOTSChkBtn>(frm, "btnRun").btn.PerformClick();
            });
            Assert.True(App.WaitFor(() => c.State.Text == "Running" && c2.State.Text == "Running", 2000), "states " + App.Ui(() => c.State.Text + " " + c2.State.Text));
            rg = Capture(out hz);
            foreach (int i in Rising(rg[0], 0))
                Assert.InRange(rg[1][i], 0.98, 1.0);
        }
        finally
        {
            // Restores the sync mode and deselects channel 2, so later tests start with channel 1
            // alone.
            App.Ui(() => { frm.AwgControls.Sync.Index = 0; c2.Selected = false; });
            Close(frm);
        }
    }

    /* ---- the demo device's wave evaluation ---- */

    [Fact]
    public void SymmetrySetsTheShareOfTheFirstHalfAndPhaseShiftsTheStart()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() => { Basic(c, "Square", 1000, 1, 0, 25); c.Start(); });
            double hz;
            double[] rg = Capture(out hz)[0];
            // With symmetry 25, the square spends about a quarter of each period above zero.
            Assert.InRange(rg.Count(v => v > 0) / (double)rg.Length, 0.2, 0.3);

            App.Ui(() => Basic(c, "Triangle", 1000, 1, 0, 75));
            rg = Capture(out hz)[0];
            // rising for 75 % of the period: the rise is three times slower than the fall
            double up = rg.Skip(1).Select((v, i) => v - rg[i]).Where(d => d > 0).Average();
            double dn = rg.Skip(1).Select((v, i) => v - rg[i]).Where(d => d < 0).Average();
            Assert.InRange(-dn / up, 2.8, 3.2);

            // the run starts at the phase: 90 degrees of a sine starts at the top
            App.Ui(() => { Basic(c, "Sine", 1, 1, 0, 50, 90); c.Stop(true); c.Start(); Assert.InRange(DemoDevice.AwgOutput(0, DemoDevice.Now), 0.9, 1.0); });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void FrequencyModulationDepthSetsTheFrequencySwing()
    {
        OOAwgControl c;
        FrmAwg frm = Open(out c);
        try
        {
            App.Ui(() =>
            {
                c.Mode.Index = 2;
                OOAwgMod m = c.Advanced;
                m.Carrier.TypeMode.Index = 0;
                m.Carrier.Type.Text = "Sine";
                m.Carrier.Frequency.Value = 10000;
                m.Carrier.Amplitude.Value = 1;
                m.Carrier.Offset.Value = 0;
                m.AM.Enabled.Checked = false;
                m.FM.Enabled.Checked = true;
                m.FM.TypeMode.Index = 0;
                // A square modulator makes the frequency jump between 15 kHz and 5 kHz. At 500 Hz,
                // the 10 ms capture holds five modulator periods, so both frequencies appear.
                m.FM.Type.Text = "Square";
                m.FM.Frequency.Value = 500;
                m.FM.Amplitude.Value = 50;
                m.FM.Offset.Value = 0;
                c.Start();
            });
            double hz;
            double[] rgT = Periods(Capture(out hz)[0], 0, hz);
            // 10 kHz ± 50 %: periods of 1/15 ms and 1/5 ms
            Assert.InRange(rgT.Min(), 0.000064, 0.00007);
            Assert.InRange(rgT.Max(), 0.00019, 0.00021);
        }
        finally { Close(frm); }
    }
}
