using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The oscilloscope as the main window opens it: FrmOsc2 over OOScopeControl and the demo device.
/// Each test starts from the factory settings (Settings › Load Defaults), sets channel 1's demo
/// signal to a 1 kHz sine of 1 V amplitude (2 V peak to peak) through its channel strip, and
/// closes its window at the end.
/// </summary>
public class ScopeTests
{
    /* ---- helpers ---- */

    static FrmOsc2 Open()
    {
        FrmOsc2 f = (FrmOsc2)App.Open("Scope");
        App.Ui(() =>
        {
            Item(f, "loadDefaultsToolStripMenuItem").PerformClick();
            OOOsc2Channel strip = Strip(f, 0);
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoType").cbo.cbo, "Sine");
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoFreq").cbo.cbo, "1 kHz");
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoAmp").cbo.cbo, "1 V");
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoNoise").cbo.cbo, "0 %");
        });
        return f;
    }

    static void Close(Form f) { App.Ui(() => f.Close()); }

    static OOScopeControl Model(FrmOsc2 f) { return App.Field<OOScopeControl>(f, "pModel"); }

    static ToolStripMenuItem Item(Form f, string szName) { return App.Field<ToolStripMenuItem>(f, szName); }

    static OOOsc2Channel Strip(FrmOsc2 f, int iCh)
    {
        OOScopeChannel ch = Model(f).pChannels[iCh];
        OOOsc2Trigger tr = App.Field<OOOsc2Trigger>(f, "tsTrigger");
        return tr.tsChannels.Controls.OfType<OOOsc2Channel>().First(s => s.pChannel == ch);
    }

    /// <summary>Chooses an entry of a value's drop-down as the user does.</summary>
    static void Pick(ComboBox2 cbo, string sz)
    {
        int i = cbo.Items.IndexOf(sz);
        Assert.True(i >= 0, sz + " is not offered: " + string.Join("|", cbo.Items.Cast<object>()));
        cbo.SelectedIndex = i;
    }

    /// <summary>Types a text into a value's box and presses Enter.</summary>
    static void Type(ComboBox2 cbo, string sz)
    {
        cbo.Focus();
        cbo.Text = sz;
        typeof(ComboBox2).GetField("fdirty", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(cbo, true);
        typeof(ComboBox2).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(cbo, new object[] { new KeyEventArgs(Keys.Enter) });
    }

    /// <summary>Presses Single and waits for the capture.</summary>
    static void Single(FrmOsc2 f)
    {
        OOScopeControl m = Model(f);
        App.Ui(() => Item(f, "mnuEditSingle").PerformClick());
        Assert.True(App.WaitFor(() => !m.IsRunning, 5000), "no capture");
        Assert.Equal(ACQ2.Done, m.acqStatus);
    }

    static double[] Data(OOScopeChannel ch)
    {
        return App.Ui(() => Enumerable.Range(0, ch.ValidSamples).Select(i => ch[i]).ToArray());
    }

    /// <summary>The first number of a value text such as "2.01 V" or "1.000 kHz".</summary>
    static double Num(string sz) { return Utils.ParseValue(sz); }

    /* ---- jobs ---- */

    [Fact]
    public void ScopeButtonOpensScopeInWindowListAndFileNewOpensAnother()
    {
        FrmOsc2 f1 = (FrmOsc2)App.Open("Scope");
        Form f2 = null;
        try
        {
            App.Ui(() =>
            {
                Assert.Equal("Scope 1", f1.Text);
                Assert.Contains(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Scope 1");
                Item(f1, "mnuFileNew").PerformClick();
                f2 = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text == "Scope 2");
                Assert.NotNull(f2);
                Assert.IsType<FrmOsc2>(f2);
            });
        }
        finally
        {
            App.Ui(() => { f1.Close(); if (f2 != null) f2.Close(); });
        }
        App.Ui(() => Assert.DoesNotContain(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Scope 1"));
    }
}
