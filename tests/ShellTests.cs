/*
 * Smoke tests for the application shell and its helpers: the main window and its instrument
 * toolbar, numbered instrument windows listed in the shared Windows menu, a settings file round
 * trip, the 1-2-5 rounding and unit formatting in Utils, and the Module1 allocator. The UI tests
 * reach the running main form through App, touch forms only inside App.Ui, and read private
 * controls by name with App.Field.
 */
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

public class ShellTests
{
    [Fact]
    public void StartShowsMainWindowConnectedToDemoDevice()
    {
        FrmMain2 f = App.Main;
        App.Ui(() =>
        {
            Assert.True(f.Visible);
            Assert.Equal("Connected to " + OOControl.DeviceName + " SN:" + OOControl.DeviceSN, App.Field<ToolStripStatusLabel>(f, "lblSts").Text);
            Assert.Contains(OOControl.DeviceName, f.Text);
            Assert.Contains(App.Field<ToolStrip>(f, "tsAnalog").Items.Cast<ToolStripItem>(), i => i.Text == "Scope");
            Assert.Contains(App.Field<ToolStrip>(f, "tsAnalog").Items.Cast<ToolStripItem>(), i => i.Text == "Wavegen");
        });
    }

    [Fact]
    public void InstrumentButtonOpensNumberedWindowsListedInWindowMenu()
    {
        // Two opens of the same instrument get consecutive numbers, so this expects no other
        // Wavegen window to be open. The finally closes both even when an assertion fails, and the
        // check after it shows that closing removes the entry from ctxWindows.
        Form f1 = App.Open("Wavegen");
        Form f2 = App.Open("Wavegen");
        try
        {
            App.Ui(() =>
            {
                Assert.Equal("Wavegen 1", f1.Text);
                Assert.Equal("Wavegen 2", f2.Text);
                Assert.Contains(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Wavegen 2");
            });
        }
        finally
        {
            App.Ui(() => { f1.Close(); f2.Close(); });
        }
        App.Ui(() => Assert.DoesNotContain(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Wavegen 2"));
    }

    [Fact]
    public void SettingsAreWrittenAndReadBack()
    {
        // A new GUID file name keeps a run from reading an earlier run's file, and the second
        // AppSettings on the same path shows the values came back from disk.
        string sz = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
        AppSettings cfg = new AppSettings(sz);
        cfg.Set("a.int", 42);
        cfg.Set("a.bool", true);
        cfg.Set("a.double", 1.5e-3);
        cfg.Set("a.color", Color.FromArgb(10, 20, 30));
        cfg.Set("a.text", "x, y");
        Assert.True(cfg.Save());
        cfg.Close();

        cfg = new AppSettings(sz);
        Assert.Equal(42, cfg.Get("a.int", 0));
        Assert.True(cfg.Get("a.bool", false));
        Assert.Equal(1.5e-3, cfg.Get("a.double", 0.0));
        // Colors are compared through ToArgb because Color equality also weighs the name, not only
        // the channel values.
        Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), cfg.Get("a.color", Color.Empty).ToArgb());
        Assert.Equal("x, y", cfg.Get("a.text", ""));
        Assert.Equal(7, cfg.Get("a.missing", 7));
        cfg.Close();
    }

    [Fact]
    public void NumbersAreFormattedAndRoundedToTheSeries()
    {
        // Find125 moves a value up to the next 1-2-5 step and keeps its sign: 3.3 becomes 5 and
        // -0.4 becomes -0.5, while an exact step such as 2 stays.
        Assert.Equal(5, Utils.Find125(3.3));
        Assert.Equal(-0.5, Utils.Find125(-0.4));
        Assert.Equal(2, Utils.Find125(2));
        Assert.Equal(60, Utils.Find125Time(55));
        Assert.Equal(1.235, Utils.NiceValue(1.23456, 0.002));
        Assert.Equal(1230, Utils.NiceValueN(1234.5, 3));
        string sz = Utils.NiceValue(0.0012346, 1e-6, "V");
        // The expected text uses the program's own decimal separator, so the check holds under any
        // culture, and ParseValue must read the milli prefix back to within 9 decimal places.
        Assert.Equal("1" + Utils.NumberFormat.NumberFormat.NumberDecimalSeparator + "235 mV", sz);
        Assert.Equal(1.235e-3, Utils.ParseValue(sz), 9);
    }

    [Fact]
    public unsafe void AllocatorHandsOutZeroedBlocksBelowTwoGigabytes()
    {
        byte* p = (byte*)Module1.@new(4096);
        Assert.True((ulong)p != 0 && (ulong)p < 0x80000000UL);
        for (int i = 0; i < 4096; i++) Assert.Equal(0, p[i]);
        Module1.memset(p, 0xAB, 4096);
        Module1.delete(p);
        // This block must again be all zeros, even though the freed block was filled with 0xAB
        // first.
        byte* q = (byte*)Module1.@new(4096);
        for (int i = 0; i < 4096; i++) Assert.Equal(0, q[i]);
        Module1.delete(q);
    }
}
