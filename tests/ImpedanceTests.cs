using System;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

public class ImpedanceTests
{
    /* ---- helpers ---- */

    /// <summary>Opens the window as More Instruments does, set to a 100 Hz..100 kHz sweep over 1 kOhm.</summary>
    static FrmImp Open(int steps = 13)
    {
        FrmImp frm = (FrmImp)App.Open("Impedance");
        App.Ui(() =>
        {
            OOImpConfig cf = frm.Imp.Conf;
            cf.PlotMode.Checked = true;
            cf.FreqScale.Index = 1;
            cf.FreqStart.Value = 100;
            cf.FreqStop.Value = 100e3;
            cf.Steps.Value = steps;
            cf.Amplitude.Value = 1;
            cf.Offset.Value = 0;
            cf.RefRes.Text = "1 kΩ";
            cf.TypeImp.Index = 1;
            cf.Approx.Index = 0;
            cf.PlotAverage.Checked = false;
            cf.CompShort.Checked = false;
            cf.CompOpen.Checked = false;
            cf.CompLoad.Checked = false;
        });
        return frm;
    }

    static void Close(FrmImp frm) { App.Ui(() => frm.Close()); }

    /// <summary>Runs until one whole sweep is done (the next sweep has started), then stops.</summary>
    static void Sweep(FrmImp frm)
    {
        int cmp = App.Ui(() => frm.Imp.Channel0.CMP);
        App.Ui(() => { if (!frm.Imp.Running) frm.Imp.Run(); });
        Assert.True(App.WaitFor(() => frm.Imp.Channel0.CMP > cmp, 60000), "the sweep did not end");
        App.Ui(() => frm.Imp.Stop());
    }

    /// <summary>Step i of the live sweep in the quantities of ReImMode index mode.</summary>
    static double[] At(FrmImp frm, int mode, int i)
    {
        return App.Ui(() =>
        {
            frm.Imp.Conf.ReImMode.Index = mode;
            OOImpChannel c = frm.Imp.Channel0;
            return new double[] { c.FMP[0][i], c.Plot[0][i], c.Plot[1][i] };
        });
    }

    /* ---- jobs ---- */

    [Fact]
    public void SweepShowsTheDemoCapacitor()
    {
        FrmImp frm = Open();
        try
        {
            Assert.Equal("Impedance 1", App.Ui(() => frm.Text));
            Sweep(frm);
            // 13 log steps from 100 Hz: step 4 is 1 kHz, steps 0/12 are 100 Hz / 100 kHz.
            double[] z = At(frm, 3, 4);
            Assert.Equal(1000, z[0], 0);
            Assert.InRange(z[1], 950, 1050);
            double[] z0 = At(frm, 3, 0), z1 = At(frm, 3, 12);
            // 20 dB per decade: |Z| falls by 1000 over three decades.
            Assert.InRange(z0[1] / z1[1], 900, 1100);
            for (int i = 0; i < 13; i++)
            {
                double[] c = At(frm, 4, i);
                Assert.InRange(c[1], 150e-9, 168e-9);
            }
        }
        finally { Close(frm); }
    }
}
