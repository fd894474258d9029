/*
 * Tests the patterns window end to end. Each test opens it with App.Open and builds signal or bus
 * channels on its OOPatCtrl from the UI thread through App.Ui. It then runs the generator and
 * reads the demo device's logic inputs back as timed words of pin bits. Sample takes the last n·dt
 * seconds, Bits and Rising pull one pin and its rising edges out of those words, and Steps reads a
 * bus value once per step, so timing checks are counted in 10 µs samples. Every test clears its
 * channels and closes the window in finally, because the window keeps its settings from one
 * opening to the next.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The patterns window: opened from the main window, driven through OOPatCtrl as the window joins
/// it, and checked on the demo device's logic inputs (what the analyzer and the scope read).
/// </summary>
public class PatternTests
{
    /* ---- helpers ---- */

    static FrmPat Open() { return (FrmPat)App.Open("Patterns"); }

    static void Close(FrmPat frm) { App.Ui(() => frm.Close()); }

    /// <summary>
    /// Builds a one-pin channel on the UI thread, as every control access here does, and returns it
    /// so the test can set more of its values.
    /// </summary>
    static OOPatChannel Signal(FrmPat frm, int pin, string szType, double hz)
    {
        return App.Ui(() =>
        {
            OOPatChannel ch = (OOPatChannel)frm.ctrl.Channels.Insert(-1, pin);
            ch.PatType.Text = szType;
            ch.Freq.Value = hz;
            return ch;
        });
    }

    /// <summary>
    /// The bus is created empty and gets its pins in the order of rgPin, so the first pin becomes
    /// bit 0 of the value that Steps reads back. The pattern type and rate then apply to the whole
    /// bus.
    /// </summary>
    static OOPatChannel Bus(FrmPat frm, int[] rgPin, string szType, double hz)
    {
        return App.Ui(() =>
        {
            OOPatChannel ch = (OOPatChannel)frm.ctrl.Channels.InsertBus(-1);
            foreach (int pin in rgPin)
                ch.Insert(-1, pin);
            ch.PatType.Text = szType;
            ch.Freq.Value = hz;
            return ch;
        });
    }

    /// <summary>The Run/Stop button of the trigger panel.</summary>
    static void ClickRun(FrmPat frm)
    {
        // The button is a private field of the trigger panel and is fetched by name. One click
        // starts a run and the next stops it, which the clock and counter test relies on.
        App.Ui(() => App.Field<OOBtn>(frm.ucTrigger, "btnRun").PerformClick());
    }

    static string State(FrmPat frm) { return App.Ui(() => frm.ctrl.State.Text); }

    /// <summary>n samples of the logic pins, dt apart, over the last n * dt seconds.</summary>
    static uint[] Sample(double dt, int n)
    {
        return App.Ui(() =>
        {
            // The window ends at DemoDevice.Now, so it covers only the past. With dt = 1e-5 and n
            // = 2000, t0 lies 20 ms back and rg[i] is the pin word at t0 + i·10 µs.
            double t0 = DemoDevice.Now - n * dt;
            uint[] rg = new uint[n];
            for (int i = 0; i < n; i++)
                rg[i] = DemoDevice.DigitalIn(t0 + i * dt);
            return rg;
        });
    }

    /// <summary>
    /// Bit pin of each word as 0 or 1; for example pin 3 of 0b1010 gives 1.
    /// </summary>
    static int[] Bits(uint[] rg, int pin) { return rg.Select(v => (int)((v >> pin) & 1)).ToArray(); }

    /// <summary>
    /// Returns the index of the first 0-to-1 step at or after from, or -1 if there is none. The
    /// loop starts no lower than 1 because each sample is compared with the one before it.
    /// </summary>
    static int Rising(int[] rg, int from)
    {
        for (int i = Math.Max(1, from); i < rg.Length; i++)
            if (rg[i] == 1 && rg[i - 1] == 0) return i;
        return -1;
    }

    /// <summary>The values of the bus on the given pins (first = LSB), one per step, read in the middle of each step.</summary>
    static int[] Steps(uint[] rg, int[] rgPin, int perStep, int c)
    {
        // val packs the bus pins into a number, with pin rgPin[i] going to bit i. For rgPin {1, 2,
        // 3} and a word with pins 1 and 3 high, the value is 1 + 4 = 5.
        Func<uint, int> val = v => rgPin.Select((p, i) => (int)((v >> p) & 1) << i).Sum();
        // start becomes the first sample whose bus value differs from the one before it, which is
        // the first step boundary in the buffer.
        int start = 1;
        while (start < rg.Length && val(rg[start]) == val(rg[start - 1])) start++;
        int[] rgv = new int[c];
        for (int k = 0; k < c; k++)
            rgv[k] = val(rg[start + perStep / 2 + k * perStep]);
        return rgv;
    }

    /* ---- jobs ---- */

    [Fact]
    public void OpenListsTheWindowAndKeepsItsSettings()
    {
        FrmPat frm = Open();
        Assert.StartsWith("Patterns ", App.Ui(() => frm.Text));
        Assert.Equal("Ready", State(frm));
        // The window list of the main window must show an entry for the patterns window.
        Assert.Contains(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList()), s => s.StartsWith("Patterns"));
        // A wait time and a pin-5 channel are changed so the reopened window can be checked for
        // both.
        App.Ui(() => { frm.ctrl.Trigger.Wait.Value = 0.002; frm.ctrl.Channels.Insert(-1, 5); });
        Close(frm);

        frm = Open();
        try
        {
            // The window is reopened after Close, and both changes must come back.
            Assert.Equal(0.002, App.Ui(() => frm.ctrl.Trigger.Wait.Value), 6);
            Assert.Equal(5, App.Ui(() => frm.ctrl.Channels[0].Pin));
        }
        finally
        {
            // Wait and channels are reset because they persist and would otherwise carry into the
            // other tests.
            App.Ui(() => { frm.ctrl.Trigger.Wait.Value = 0; frm.ctrl.Channels.Clear(); });
            Close(frm);
        }
    }

    [Fact]
    public void RunDrivesClockAndCounterOnTheLogicInputsAndStopReturnsToIdle()
    {
        FrmPat frm = Open();
        try
        {
            App.Ui(() => frm.ctrl.Channels.Clear());
            OOPatChannel clk = Signal(frm, 0, "Clock", 1000);
            OOPatChannel cnt = Bus(frm, new[] { 1, 2, 3 }, "Binary Counter", 1000);
            // The clock idles high and the counter idles low, so the check after Stop can tell the
            // two apart.
            App.Ui(() => { clk.Idle.Text = "High"; cnt.Idle.Text = "Low"; });
            ClickRun(frm);
            // WaitFor polls until the state text reads Running, for up to 2000.
            Assert.True(App.WaitFor(() => frm.ctrl.State.Text == "Running", 2000));
            // The output gets time to run before sampling, because Sample reads only the past.
            App.Wait(30);

            uint[] rg = Sample(1e-5, 2000);            // 20 ms
            int[] b0 = Bits(rg, 0);
            int r1 = Rising(b0, 1), r2 = Rising(b0, r1 + 1);
            // At 1 kHz and 10 µs per sample, one period is 100 samples; one sample of edge jitter
            // either way is allowed.
            Assert.InRange(r2 - r1, 99, 101);           // 1 ms period
            // Of the 1000 samples, 10 periods, after the first rising edge, about half must be
            // high.
            Assert.InRange(b0.Skip(r1).Take(1000).Sum(), 490, 510);

            // Each counter step lasts 100 samples at 1 kHz. Twelve steps are read, and each must
            // be the previous one plus one, wrapping from 7 to 0 on three bits.
            int[] rgv = Steps(rg, new[] { 1, 2, 3 }, 100, 12);
            for (int k = 1; k < rgv.Length; k++)
                Assert.Equal((rgv[k - 1] + 1) % 8, rgv[k]);

            ClickRun(frm);
            Assert.Equal("Stop", State(frm));
            // n = 1 reads one word 1 ms back. With pin 0 high and pins 1 to 3 low, the low four
            // bits give 1.
            uint v = Sample(1e-3, 1)[0];
            Assert.Equal(1u, v & 0xF);                   // clock idles high, counter low
        }
        finally
        {
            App.Ui(() => frm.ctrl.Channels.Clear());
            Close(frm);
        }
    }

    [Fact]
    public void CustomPatternComesFromACsvFileAndABadFileIsRefused()
    {
        FrmPat frm = Open();
        string szGood = System.IO.Path.GetTempFileName(), szBad = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(szGood, "a,b\n1,0\n0,1\n1,1\n1,0\n");
        System.IO.File.WriteAllText(szBad, "a,b\n1,0\n0,x\n");
        try
        {
            OOPatChannel ch = Signal(frm, 4, "Constant", 1000);
            using (OOBatWrk wrk = new OOBatWrk())
            {
                string szLog = "";
                wrk.EventLog += (i, sz) => szLog += sz;
                // BFunc returns 0 when the file is refused, and the type stays as it was. The
                // second argument picks the column, counted from 0: column 1 of the bad file
                // reaches the x, and column 0 of the good file gives 1, 0, 1, 1.
                Assert.Equal(0, App.Ui(() => ch.BFunc(wrk, "Open", new[] { szBad, "1" })));
                Assert.Contains("line 3, column 2", szLog);
                Assert.Equal("Constant", App.Ui(() => ch.PatType.Text));

                // A good file is accepted with 1 and switches the type to Custom.
                Assert.Equal(1, App.Ui(() => ch.BFunc(wrk, "Open", new[] { szGood, "0" })));
            }
            Assert.Equal("Custom", App.Ui(() => ch.PatType.Text));
            // The four data rows under the header make a buffer of 4.
            Assert.Equal(4, App.Ui(() => ch.BufferSize.Value));
            App.Ui(() => frm.ctrl.Run());
            App.Wait(30);
            // On a single pin, each step value is that pin's bit, read once per 1 ms step.
            int[] steps = Steps(Sample(1e-5, 2000), new[] { 4 }, 100, 12);
            // The pattern repeats, so sampling can catch it at any of its four phases. k0 is the
            // offset where 1, 0, 1, 1 first appears, and every step is then compared with the
            // pattern shifted by k0.
            int k0 = Enumerable.Range(0, 4).First(k => steps.Skip(k).Take(4).SequenceEqual(new[] { 1, 0, 1, 1 }));
            for (int k = 0; k < steps.Length; k++)
                Assert.Equal(new[] { 1, 0, 1, 1 }[(k - k0 + 4) % 4], steps[k]);
        }
        finally
        {
            App.Ui(() => { frm.ctrl.Stop(true); frm.ctrl.Channels.Clear(); });
            Close(frm);
            // The temporary files are removed whatever the outcome.
            System.IO.File.Delete(szGood);
            System.IO.File.Delete(szBad);
        }
    }

    [Fact]
    public void TypeIsPickedInTheGridWithoutTheRowsBeingRebuilt()
    {
        FrmPat frm = Open();
        try
        {
            OOPatChannel ch = Signal(frm, 6, "Constant", 1000);
            App.Ui(() =>
            {
                DataGridView dgv = App.Field<DataGridView>(frm.doc, "dgv");
                DataGridViewRow row = dgv.Rows[1];
                dgv.CurrentCell = row.Cells[6];           // selects the row, as a click does
                // The grid row object must be the same after selection, which shows that selecting
                // did not rebuild the rows.
                Assert.Same(row, dgv.Rows[1]);
                dgv.BeginEdit(false);
                ((ComboBox)dgv.EditingControl).SelectedItem = "Clock";
                dgv.EndEdit();
            });
            Assert.Equal("Clock", App.Ui(() => ch.PatType.Text));

            // a click in a parameter box selects its row and leaves the box in place
            App.Ui(() => { frm.ctrl.Channels.Show.Show[5].Checked = true; frm.ctrl.Channels.ClearSelection(); });
            App.Wait(300);                                // the preview's update rebuilds the rows first
            // Picks the parameter row whose Tag is 1, the same index as the grid row used above.
            UCPatDocTlpRow tr = App.Ui(() => frm.doc.pnlParam.Controls.OfType<UCPatDocTlpRow>().First(r => Equals(r.Tag, 1)));
            App.Ui(() =>
            {
                // the focus enters the row, then its box (as a click gives them under a window manager)
                System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // OnEnter and OnGotFocus are protected, so reflection calls them to stand in for
                // real focus changes, in the order a click produces.
                typeof(Control).GetMethod("OnEnter", bf).Invoke(tr, new object[] { EventArgs.Empty });
                typeof(Control).GetMethod("OnGotFocus", bf).Invoke(tr.rgParam[0].cbo, new object[] { EventArgs.Empty });
            });
            // The row must survive the focus change, and its channel must become selected.
            Assert.False(App.Ui(() => tr.IsDisposed));
            Assert.True(App.Ui(() => ch.Selected));
        }
        finally
        {
            App.Ui(() => frm.ctrl.Channels.Clear());
            Close(frm);
        }
    }

    [Fact]
    public void TypeChangeKeepsTheFocusedParameterBoxAndShowsTheNewParameters()
    {
        FrmPat frm = Open();
        try
        {
            OOPatChannel ch = Signal(frm, 6, "Constant", 1000);
            App.Ui(() => frm.ctrl.Channels.Show.Show[5].Checked = true);
            App.Ui(() =>
            {
                // the type's edit is open when a click in the row's box takes the focus and ends it
                // (one call: the preview's timer rebuilds the rows between calls)
                DataGridView dgv = App.Field<DataGridView>(frm.doc, "dgv");
                UCPatDocTlpRow tr = frm.doc.pnlParam.Controls.OfType<UCPatDocTlpRow>().First(r => Equals(r.Tag, 1));
                dgv.CurrentCell = dgv.Rows[1].Cells[6];
                dgv.BeginEdit(false);
                ((ComboBox)dgv.EditingControl).SelectedItem = "Clock";
                // The focus moves into the parameter box before EndEdit, so the type change lands
                // while that box holds the focus.
                tr.rgParam[0].cbo.Focus();
                dgv.EndEdit();
                Assert.False(tr.IsDisposed || tr.rgParam[0].cbo.IsDisposed);
                // After the change to Clock, the three boxes must edit the channel's Freq, Duty
                // and Phase, in that order. Each box's private pValue field shows which value it
                // edits.
                Assert.Equal(new OOValue[] { ch.Freq, ch.Duty, ch.Phase },
                    tr.rgParam.Select(p => (OOValue)App.Field<OOValueMinMax>(p, "pValue")).ToArray());
                Assert.True(tr.rgParam[0].Visible);
            });
        }
        finally
        {
            App.Ui(() => frm.ctrl.Channels.Clear());
            Close(frm);
        }
    }

    /* ---- rules ---- */

    [Fact]
    public void EachPatternTypeGivesItsBitsOverTime()
    {
        FrmPat frm = Open();
        try
        {
            App.Ui(() => frm.ctrl.Channels.Clear());
            OOPatChannel a = Signal(frm, 0, "Clock", 1000);
            OOPatChannel b = Signal(frm, 1, "Clock", 1000);
            // Both clocks run at 25 % duty, and b is shifted by 90 degrees.
            App.Ui(() => { a.Duty.Value = 25; b.Duty.Value = 25; b.Phase.Value = 90; });
            Signal(frm, 2, "Random", 100000);
            int[] rgJ = { 3, 4, 5 }, rgG = { 6, 7, 8 }, rgW = { 9, 10, 11, 12 };
            Bus(frm, rgJ, "Johnson Counter", 1000);
            Bus(frm, rgG, "Gray Counter", 1000);
            OOPatChannel w = Bus(frm, rgW, "Walking 1", 1000);
            // A walk length of 1 moving left over four pins gives a single one that moves up a bit
            // each step.
            App.Ui(() => { w.WalkLen.Value = 1; w.WalkDir.Text = "Left"; });
            App.Ui(() => frm.ctrl.Run());
            App.Wait(30);
            uint[] rg = Sample(1e-5, 2000);

            int[] ba = Bits(rg, 0), bb = Bits(rg, 1);
            int ra = Rising(ba, 1);
            Assert.InRange(ba.Skip(ra).Take(1000).Sum(), 240, 260);      // 25 % duty
            int rb = Rising(bb, ra);
            // The modulo folds the edge distance into one 100-sample period. 75 samples is three
            // quarters of a period, counted forward from a's edge to b's next one.
            Assert.InRange((rb - ra + 100) % 100, 74, 76);              // 90 degrees: a quarter period apart

            // 20 to 180 highs out of 200 samples only rules out a pin stuck at one level.
            Assert.InRange(Bits(rg, 2).Take(200).Sum(), 20, 180);          // random is not constant

            int[] j = Steps(rg, rgJ, 100, 12);
            // A 3-bit Johnson counter cycles through six values. The first value read fixes the
            // phase, and each later step must follow in the cycle.
            int[] rgJohnson = { 0, 1, 3, 7, 6, 4 };
            int ij = Array.IndexOf(rgJohnson, j[0]);
            for (int k = 0; k < j.Length; k++)
                Assert.Equal(rgJohnson[(ij + k) % 6], j[k]);

            int[] g = Steps(rg, rgG, 100, 12);
            // fromGray XORs every right shift of x into n, turning Gray code into binary: 6 gives
            // 6 ^ 3 ^ 1 = 4.
            Func<int, int> fromGray = x => { int n = 0; for (; x != 0; x >>= 1) n ^= x; return n; };
            for (int k = 1; k < g.Length; k++)
                Assert.Equal((fromGray(g[k - 1]) + 1) % 8, fromGray(g[k]));

            int[] wk = Steps(rg, rgW, 100, 8);
            for (int k = 1; k < wk.Length; k++)
            {
                Assert.Contains(wk[k], new[] { 1, 2, 4, 8 });
                // Moving left, the single one doubles each step and wraps from 8 back to 1.
                Assert.Equal(wk[k - 1] == 8 ? 1 : wk[k - 1] << 1, wk[k]);
            }
        }
        finally
        {
            App.Ui(() => { frm.ctrl.Stop(true); frm.ctrl.Channels.Clear(); });
            Close(frm);
        }
    }

    [Fact]
    public void WaitRunAndRepeatShapeTheOutputAndEndInDone()
    {
        FrmPat frm = Open();
        try
        {
            OOPatChannel ch = Signal(frm, 5, "Constant", 1000);
            // t0 is read just before Run in the same UI call, so the sample times below count from
            // the start of the run.
            double t0 = App.Ui(() =>
            {
                ch.PatValue.Text = "1";
                ch.Idle.Text = "Low";
                frm.ctrl.Trigger.Wait.Value = 0.002;
                frm.ctrl.Trigger.Run.Value = 0.003;
                frm.ctrl.Trigger.Repeat.Value = 1;
                double t = DemoDevice.Now;
                frm.ctrl.Run();
                return t;
            });
            // With Repeat 1 the run ends by itself, and the state must reach Done within 3000.
            Assert.True(App.WaitFor(() => frm.ctrl.State.Text == "Done", 3000));
            // 3000 samples, 10 µs apart, cover the 30 ms after t0. They are read directly instead
            // of through Sample so that they begin at the run rather than end at Now.
            int[] b = App.Ui(() => Enumerable.Range(0, 3000).Select(i => (int)((DemoDevice.DigitalIn(t0 + i * 1e-5) >> 5) & 1)).ToArray());
            int first = Array.IndexOf(b, 1);
            Assert.True(first >= 200);                         // 2 ms wait after the start, then the run
            Assert.InRange(b.Sum(), 299, 301);                 // one run of 3 ms, then idle
        }
        finally
        {
            App.Ui(() =>
            {
                // Wait and Run go back to 0 because trigger settings persist between openings.
                frm.ctrl.Trigger.Wait.Value = 0;
                frm.ctrl.Trigger.Run.Value = 0;
                frm.ctrl.Stop(true);
                frm.ctrl.Channels.Clear();
            });
            Close(frm);
        }
    }

    [Fact]
    public void OpenDrainLeavesAOneUndriven()
    {
        FrmPat frm = Open();
        try
        {
            OOPatChannel ch = Signal(frm, 7, "Constant", 1000);
            // In push-pull the constant 1 is driven, and the pin reads high.
            App.Ui(() => { ch.PatValue.Text = "1"; ch.Output.Text = "PP"; frm.ctrl.Run(); });
            Assert.Equal(1u, (Sample(1e-3, 1)[0] >> 7) & 1);
            // Run is called again so the new output mode takes effect. In open drain the 1 is left
            // undriven, and the pin must read 0.
            App.Ui(() => { ch.Output.Text = "OD"; frm.ctrl.Run(); });
            Assert.Equal("OD", App.Ui(() => ch.Output.Text));
            Assert.Equal(0u, (Sample(1e-3, 1)[0] >> 7) & 1);
        }
        finally
        {
            App.Ui(() => { frm.ctrl.Stop(true); frm.ctrl.Channels.Clear(); });
            Close(frm);
        }
    }

    [Fact]
    public void ZeroFrequencyIsHeldAtTheMinimum()
    {
        FrmPat frm = Open();
        try
        {
            OOPatChannel clk = Signal(frm, 0, "Clock", 1000);
            // A frequency of zero must be held at some positive value, and the clock must still
            // reach Running.
            App.Ui(() => clk.Freq.Value = 0);
            Assert.True(App.Ui(() => clk.Freq.Value) > 0);
            App.Ui(() => frm.ctrl.Run());
            Assert.True(App.WaitFor(() => frm.ctrl.State.Text == "Running", 2000));
        }
        finally
        {
            App.Ui(() => { frm.ctrl.Stop(true); frm.ctrl.Channels.Clear(); });
            Close(frm);
        }
    }

    [Fact]
    public void WaitRunAndRepeatBoxesAreLaidOutWideEnoughForTheirValues()
    {
        FrmPat frm = Open();
        try
        {
            foreach (string sz in new[] { "cboTriggerWait", "cboTriggerRun", "cboTriggerRepeat" })
            {
                // Each trigger box is the combo box inside a private OOMagicCboLbl. WaitFor gives
                // the layout up to 2000 to widen it, and on failure the message names the box, its
                // width and its text.
                ComboBox2 cbo = App.Ui(() => App.Field<OOMagicCboLbl>(frm.ucTrigger, sz).cbo);
                // the box holds its value's text beside the arrow
                Assert.True(App.WaitFor(() => cbo.Width >= TextRenderer.MeasureText(cbo.Text, cbo.Font).Width + SystemInformation.VerticalScrollBarWidth, 2000),
                    App.Ui(() => sz + " is " + cbo.Width + " px for \"" + cbo.Text + "\""));
            }
        }
        finally { Close(frm); }
    }
}
