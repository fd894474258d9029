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
        FrmSpectrum frm = (FrmSpectrum)App.Open("Spectrum");
        App.Ui(() =>
        {
            OOSpectrumConfig c = frm.Spectrum.Conf;
            c.FreqLimit.Index = 3;          // 10 kHz range: 1024 samples at 20 kHz
            c.Algorithm.Text = "FFT";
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
        App.Ui(() => App.Field<ToolStripButton>(frm, "btnSingle").PerformClick());
        Assert.True(App.WaitFor(() => frm.Spectrum.State.Text == "Done", 5000), "state " + App.Ui(() => frm.Spectrum.State.Text));
        return App.Ui(() => frm.Spectrum.Channel[0]);
    }

    static int Peak(double[] d, int from)
    {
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
                int i = Peak(ch.DMag, 3);
                Assert.InRange(ch.I2Hz(i), 980, 1020);
                Assert.InRange(ch.DMag[i], -3.3, -2.7);
                Assert.Equal((object)frm.Spectrum, OOControl.MasterOsc);
            });
            App.Ui(() => awg.AwgControls.AwgControl[0].Basic.Frequency.Value.Value = 2000);
            App.Wait(250);
            ch = Single(frm);
            App.Ui(() => Assert.InRange(ch.I2Hz(Peak(ch.DMag, 3)), 1980, 2020));
        }
        finally { Close(frm); Close(awg); }
    }
}
