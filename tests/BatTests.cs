/*
 * Tests the script window end to end through its own controls. A shared fixture opens one Script
 * window for the whole class. Each test types lines into the selected document's editor, clicks
 * Run, and polls the script context until it ends. Results come from the log text box, and Echoed
 * cuts that log down to what echo wrote. Control access always goes through App.Ui, and state a
 * test changes on the shared window (breakpoints, extra windows, supply outputs) is undone in
 * finally blocks, because the next test runs on the same window and device.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// One script window for the script tests, opened from More Instruments.
/// </summary>
public class BatFixture : IDisposable
{
    /// <summary>
    /// Created once by xUnit and handed to every BatTests instance, so all tests in the class share
    /// this window and its selected document.
    /// </summary>
    public FrmBat Frm;

    public BatFixture() { Frm = (FrmBat)App.Open("Script"); }

    public void Dispose()
    {
        // Closing runs on the UI thread, as every control access in these tests does.
        App.Ui(() => Frm.Close());
    }
}

public class BatTests : IClassFixture<BatFixture>
{
    readonly FrmBat frm;

    public BatTests(BatFixture f) { frm = f.Frm; }

    /* ---- helpers ---- */

    static RichTextBox Editor(FrmBat frm)
    {
        // The editor is the first control on the selected tab of the private tabDocs, so helpers
        // always act on whichever document is selected at the time.
        return (RichTextBox)App.Field<TabControl>(frm, "tabDocs").SelectedTab.Controls[0];
    }

    /// <summary>
    /// PerformClick raises the button's Click handler as a user click would; the button is looked
    /// up by its private field name.
    /// </summary>
    static void Click(FrmBat frm, string szButton)
    {
        App.Ui(() => App.Field<ToolStripButton>(frm, szButton).PerformClick());
    }

    static string Log(FrmBat frm) { return App.Ui(() => App.Field<TextBox>(frm, "txtLog").Text); }

    /// <summary>Types the script into the selected document and runs it as the Run button does; the log when it ends.</summary>
    string Run(params string[] lines)
    {
        Start(lines);
        // A script counts as ended only when the state index is back at 0 and the context is no
        // longer busy; the 20 s limit fails the test instead of hanging it.
        Assert.True(App.WaitFor(() => frm.Bat.ctx.State.Index == 0 && !frm.Bat.ctx.IsBusy, 20000), "the script did not end");
        return Log(frm);
    }

    void Start(params string[] lines)
    {
        // Lines are joined with "\n", so array item k becomes script line k+1, which assertions
        // such as "line: 3" rely on.
        App.Ui(() => Editor(frm).Text = string.Join("\n", lines));
        Click(frm, "btnRun");
    }

    /// <summary>The lines the script wrote with echo, without the Info lines.</summary>
    string[] Echoed(string szLog)
    {
        // Any log line containing "> " is treated as an Info line and dropped, and
        // RemoveEmptyEntries also drops empty lines, so an echoed value that is empty or contains
        // "> " would not appear.
        return szLog.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(s => !s.Contains("> ")).ToArray();
    }

    /* ---- jobs ---- */

    [Fact]
    public void LoopOfTenPrintsZeroToNine()
    {
        Assert.StartsWith("Script ", App.Ui(() => frm.Text));
        // The range 0 : 9 includes both ends, giving ten values.
        Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }, Echoed(Run("for i = 0 : 9", "  echo(i)", "end")));
    }

    [Fact]
    public void UserFunctionSquaresItsArgument()
    {
        // fact recurses until n <= 1, so fact(5) = 5·4·3·2·1 = 120, and sq(7) = 49.
        Assert.Equal(new[] { "49", "120" }, Echoed(Run("function sq(x)", "  return x * x", "end",
            "function fact(n)", "  if n <= 1", "    return 1", "  end", "  return n * fact(n - 1)", "end",
            "echo(sq(7))", "echo(fact(5))")));
    }

    [Fact]
    public void SyntaxErrorIsReportedWithItsLineAndDoesNotRun()
    {
        string sz = Run("echo(\"before\")", "var x = 1", "x = = 2");
        Assert.Contains("line: 3", sz);
        Assert.DoesNotContain("before", sz);
        Assert.DoesNotContain("Started", sz);
    }

    [Fact]
    public void ScriptSetsWavegenAndMeasuresOnScope()
    {
        string[] rg = Echoed(Run(
            "WaveGen.1.Basic.Standard = \"Sine\"",
            "WaveGen.1.Basic.Frequency = 1kHz",
            "WaveGen.1.Basic.Amplitude = 1V",
            "WaveGen.1.Run",
            "Scope.Channels.C1.Range = 10V",
            "Scope.Time.Base = 10ms",
            "Scope.Run",
            "Scope.Wait",
            "echo(Scope.Measure.C1.Pk2Pk)",
            "echo(Scope.Measure.C1.AvgFrequency)",
            "WaveGen.1.Stop"));
        Assert.Equal(2, rg.Length);
        // A 1 V amplitude sine swings from −1 V to +1 V, so its peak-to-peak is 2 V, allowed ±0.1
        // V; the frequency must be within 1% of 1 kHz.
        Assert.InRange(double.Parse(rg[0]), 1.9, 2.1);
        Assert.InRange(double.Parse(rg[1]), 990, 1010);
    }

    [Fact]
    public void ScriptSetsASupplyAndReadsItBack()
    {
        string[] rg = Echoed(Run(
            "Voltage.Control.All = 1",
            "Voltage.Control.VPP = 1",
            "Voltage.Control.VPP.Voltage = 3.3V",
            "Voltage.Sample",
            "echo(Voltage.Reading.VPP.Voltage)",
            "Voltage.Control.VPP = 0",
            "Voltage.Sample",
            "echo(Voltage.Reading.VPP.Voltage)"));
        Assert.Equal(2, rg.Length);
        // A reading must come after Voltage.Sample; 3.3 V must read back within 0.1 V, and near 0
        // V once VPP is switched off.
        Assert.InRange(double.Parse(rg[0]), 3.2, 3.4);
        Assert.InRange(double.Parse(rg[1]), -0.1, 0.1);
    }

    [Fact]
    public void OpeningAScriptLeavesTheDeviceToTheSuppliesAndStaticIOWindows()
    {
        Form pwr = App.Open("Supplies");
        FrmBat frm2 = null;
        FrmSio sio = null;
        try
        {
            OOPwrAcq m = App.Field<OOPwrAcq>(pwr, "PwrAcq");
            // The supply is turned on at 4 V from the Supplies window before any script window
            // exists, and the half-second wait lets it settle.
            App.Ui(() => { m.AdjOn.Checked = true; m.AdjPOn.Checked = true; m.AdjPV.Value = 4; });
            App.Wait(500);
            frm2 = (FrmBat)App.Open("Script");
            // Execute runs single lines without Run; reading back about 4 V shows that opening the
            // script window left the supply's output as it was.
            App.Ui(() => { frm2.Bat.Execute("Voltage.Sample"); frm2.Bat.Execute("echo(Voltage.Reading.VPP.Voltage)"); });
            Assert.InRange(double.Parse(Echoed(Log(frm2)).Last()), 3.9, 4.1);
            // a static I/O window opened after the script takes the pins
            sio = (FrmSio)App.Open("Static I/O");
            // The Static I/O window opened last becomes MasterSio, taking the pins from the
            // script.
            Assert.Same(sio.ctrl, App.Ui(() => OOControl.MasterSio));
        }
        finally
        {
            if (sio != null) App.Ui(() => sio.Close());
            if (frm2 != null) App.Ui(() => frm2.Close());
            // The supply output is switched off before its window closes, so later tests start
            // with it off.
            App.Ui(() => { App.Field<OOPwrAcq>(pwr, "PwrAcq").AdjOn.Checked = false; pwr.Close(); });
        }
    }

    [Fact]
    public void StopEndsAScriptThatSleepsInALoop()
    {
        // An endless loop: only Stop can end it.
        Start("while 1", "  Sleep(0.1)", "end");
        Assert.True(App.WaitFor(() => frm.Bat.ctx.IsBusy, 5000));
        // Lets the loop run through several 0.1 s sleeps before Stop is pressed.
        App.Wait(300);
        Click(frm, "btnStop");
        Assert.True(App.WaitFor(() => !frm.Bat.ctx.IsBusy && frm.Bat.ctx.State.Index == 0, 3000), "Stop did not end the script");
    }

    [Fact]
    public void BreakpointHaltsAtItsLineAndStepOverMovesOneLine()
    {
        App.Ui(() => Editor(frm).Text = "var a = 1\na = 2\na = 3\necho(a)");
        App.Ui(() =>
        {
            RichTextBox rtb = Editor(frm);
            rtb.Select(rtb.GetFirstCharIndexFromLine(1), 0);
            App.Field<ToolStripButton>(frm, "btnBreak").PerformClick();
        });
        try
        {
            Click(frm, "btnRun");
            // The test takes state index 3 as the halted state.
            Assert.True(App.WaitFor(() => frm.Bat.ctx.State.Index == 3, 5000), "no halt at the breakpoint");
            // iCode is the 0-based line where execution halted; a is still 1 because the halt
            // comes before "a = 2" runs.
            Assert.Equal(1, App.Ui(() => frm.Bat.Doc.iCode));
            Assert.Equal("1", App.Ui(() => frm.Bat.Doc.Globals["a"].Text));
            Click(frm, "btnStepOver");
            Assert.True(App.WaitFor(() => frm.Bat.ctx.State.Index == 3 && frm.Bat.Doc.iCode == 2, 5000), "Step Over did not halt on the next line");
            Assert.Equal("2", App.Ui(() => frm.Bat.Doc.Globals["a"].Text));
            // the window's Variables list shows the value at the halt
            Assert.Contains("a = 2", App.Ui(() => App.Field<ListBox>(frm, "lstVars").Items.Cast<string>().ToArray()));
            Click(frm, "btnStop");
            Assert.True(App.WaitFor(() => !frm.Bat.ctx.IsBusy, 3000));
        }
        finally
        {
            // Breakpoints and Break All are cleared because the shared window would otherwise halt
            // scripts in later tests.
            App.Ui(() => { frm.Bat.Doc.Break.Clear(); App.Field<ToolStripButton>(frm, "btnBreakAll").Checked = false; });
        }
    }

    [Fact]
    public void DocumentsAreKeptWhenTheWindowCloses()
    {
        FrmBat frm2 = (FrmBat)App.Open("Script");
        // Rename, edit and close happen in one UI call; the next Script window must show the same
        // name and text.
        App.Ui(() => { frm2.RenameDoc("keep"); Editor(frm2).Text = "echo(\"kept\")"; frm2.Close(); });
        FrmBat frm3 = (FrmBat)App.Open("Script");
        try
        {
            Assert.Equal("keep", App.Ui(() => frm3.Bat.Doc.Name));
            Assert.Equal("echo(\"kept\")", App.Ui(() => Editor(frm3).Text));
        }
        finally
        {
            App.Ui(() => frm3.Close());
        }
    }

    /* ---- the evaluator's rules ---- */

    [Fact]
    public void OperatorsBindByPriorityAndGroupFromTheLeft()
    {
        // Traces: 10 − 4 − 3 groups from the left as (10 − 4) − 3 = 3, not 10 − 1 = 9; !(1 == 1)
        // || 2 < 1 is 0 || 0 = 0; 2 << 3 = 16.
        Assert.Equal(new[] { "7", "9", "3", "7", "1", "0", "1", "16" },
            Echoed(Run("echo(1 + 2 * 3)", "echo((1 + 2) * 3)", "echo(10 - 4 - 3)", "echo(2 * 3 + 1)",
                "echo(1 < 2 && 3 > 2)", "echo(!(1 == 1) || 2 < 1)", "echo(-2 + 3)", "echo(2 << 3)")));
    }

    [Fact]
    public void AssignmentFormsStoreTheirResult()
    {
        // x goes 5, 15 after *= 3, 14 after -= 1; ++x echoes the new 15; x++ echoes 15 and leaves
        // 16; += on text joins "a" and "b".
        Assert.Equal(new[] { "5", "15", "14", "15", "15", "16", "ab" },
            Echoed(Run("var x = 5", "echo(x)", "x *= 3", "echo(x)", "x -= 1", "echo(x)", "echo(++x)", "echo(x++)", "echo(x)",
                "var s = \"a\"", "s += \"b\"", "echo(s)")));
    }

    [Fact]
    public void NumbersTakeUnitsAndTextStaysText()
    {
        // Unit suffixes scale, so 1kHz is 1000 and 10ms is 0.01 in the current culture's format;
        // "a" + 1 joins as text but "3" + 4 adds to 7; "abc" == "ABC" is 1, so text compares
        // without case.
        Assert.Equal(new[] { "1000", (0.01).ToString(CultureInfo.CurrentCulture), "a1", "7", "1", "0" },
            Echoed(Run("echo(1kHz)", "echo(10ms)", "echo(\"a\" + 1)", "echo(\"3\" + 4)", "echo(\"abc\" == \"ABC\")", "echo(IsNumber(\"x\"))")));
    }

    [Fact]
    public void BlockCommentAfterCodeKeepsTheCodeAndEndsAtItsCloser()
    {
        Assert.Equal(new[] { "1", "2" }, Echoed(Run("echo(1) /* note", " * more", " */", "echo(2)")));
    }

    [Fact]
    public void GotoFindsALabelAfterAFunction()
    {
        // goto jumps forward past echo(1) and over the function body to the label.
        Assert.Equal(new[] { "2" }, Echoed(Run("goto skip", "echo(1)", "function f(x)", "  return x", "end", ":skip", "echo(2)")));
    }

    [Fact]
    public void UnknownNameIsRefusedWithAMessage()
    {
        string sz = Run("echo(1)", "echo(nosuch.thing)");
        Assert.Contains("Unknown identifier: \"nosuch.thing\"", sz);
        Assert.Contains("line: 2", sz);
        // Execute also reports an unknown function called on a single line.
        App.Ui(() => frm.Bat.Execute("foo(1)"));
        Assert.Contains("Unknown identifier: \"foo\"", Log(frm));
    }
}
