/*
 * Tests the oscilloscope window against the demo device. Open loads the factory settings and sets
 * channel 1 to a noiseless 1 kHz sine. The tests then drive menus, buttons and protected handlers
 * as user input would, and read back the model, OOScopeControl, and its views. Private controls
 * are fetched by field name with App.Field, protected handlers are reached through Call, and every
 * control access runs on the UI thread via App.Ui. Single starts one capture and waits until the
 * model stops with status Done, so most checks read a finished acquisition through Data.
 */
using System;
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
            // Load Defaults runs first so that settings saved by an earlier window change neither
            // the demo signal nor the scales.
            Item(f, "loadDefaultsToolStripMenuItem").PerformClick();
            OOOsc2Channel strip = Strip(f, 0);
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoType").cbo.cbo, "Sine");
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoFreq").cbo.cbo, "1 kHz");
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoAmp").cbo.cbo, "1 V");
            // Each entry goes through Pick, which fails the test if the entry isn't offered. Noise
            // 0 % lets the amplitude checks use tight ranges.
            Pick(App.Field<UCTSCboLbl>(strip, "cboDemoNoise").cbo.cbo, "0 %");
        });
        return f;
    }

    static void Close(Form f) { App.Ui(() => f.Close()); }

    static OOScopeControl Model(FrmOsc2 f) { return App.Field<OOScopeControl>(f, "pModel"); }

    static ToolStripMenuItem Item(Form f, string szName) { return App.Field<ToolStripMenuItem>(f, szName); }

    static OOOsc2Channel Strip(FrmOsc2 f, int iCh)
    {
        // The strip is matched by the model channel it shows, compared by reference, not by its
        // position among the trigger panel's controls.
        OOScopeChannel ch = Model(f).pChannels[iCh];
        OOOsc2Trigger tr = App.Field<OOOsc2Trigger>(f, "tsTrigger");
        return tr.tsChannels.Controls.OfType<OOOsc2Channel>().First(s => s.pChannel == ch);
    }

    /// <summary>The box of the window that edits v.</summary>
    static ComboBox2 Box(Control root, OOValue v)
    {
        // Searches the control tree depth first for the ComboBox2 whose Value is v, compared by
        // reference, and returns null if no box edits v.
        foreach (Control c in root.Controls)
        {
            ComboBox2 cbo = c as ComboBox2;
            if (cbo != null && cbo.Value == v) return cbo;
            cbo = Box(c, v);
            if (cbo != null) return cbo;
        }
        return null;
    }

    /// <summary>Chooses an entry of a value's drop-down as the user does.</summary>
    static void Pick(ComboBox2 cbo, string sz)
    {
        // The entry text must match exactly; on a miss, the message lists every offered entry
        // separated by |.
        int i = cbo.Items.IndexOf(sz);
        Assert.True(i >= 0, sz + " is not offered: " + string.Join("|", cbo.Items.Cast<object>()));
        cbo.SelectedIndex = i;
    }

    /// <summary>Calls a handler of o that the user's input would run.</summary>
    static void Call(object o, string szName, params object[] rg)
    {
        // The loop walks from the runtime type up through its base types, because DeclaredOnly
        // finds only methods declared on the type asked. The first match is invoked, so a
        // subclass's method wins over its base, and a name found nowhere throws
        // MissingMethodException.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.MethodInfo mi = t.GetMethod(szName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            if (mi != null) { mi.Invoke(o, rg); return; }
        }
        throw new MissingMethodException(szName);
    }

    /// <summary>Types a text into a value's box and presses Enter.</summary>
    static void Type(ComboBox2 cbo, string sz)
    {
        // Setting Text alone commits nothing. OnTextUpdate and an Enter key-down follow, in the
        // order typing produces.
        cbo.Text = sz;
        Call(cbo, "OnTextUpdate", EventArgs.Empty);
        Call(cbo, "OnKeyDown", new KeyEventArgs(Keys.Enter));
    }

    /// <summary>Presses Single and waits for the capture.</summary>
    static void Single(FrmOsc2 f)
    {
        OOScopeControl m = Model(f);
        App.Ui(() => Item(f, "mnuEditSingle").PerformClick());
        // WaitFor allows up to 5000 for IsRunning to clear, and the status must then be Done, not
        // merely stopped.
        Assert.True(App.WaitFor(() => !m.IsRunning, 5000), "no capture");
        Assert.Equal(ACQ2.Done, m.acqStatus);
    }

    static OOMagMag Mags(FrmOsc2 f) { return App.Field<OOMagMags>(f, "MagMags")[0]; }

    static OOToolStripTools Tools(FrmOsc2 f) { return App.Field<OOToolStripTools>(f, "tsTools"); }

    static TreeNode Find(TreeNodeCollection nodes, string szName)
    {
        foreach (TreeNode n in nodes)
        {
            // Only leaf nodes match, so a category node with the same name is passed over. The
            // first matching leaf found depth first is returned.
            if (n.Name == szName && n.Nodes.Count == 0) return n;
            TreeNode r = Find(n.Nodes, szName);
            if (r != null) return r;
        }
        return null;
    }

    static double[] Data(OOScopeChannel ch)
    {
        // Copies samples 0 to ValidSamples - 1 through the channel's indexer.
        return App.Ui(() => Enumerable.Range(0, ch.ValidSamples).Select(i => ch[i]).ToArray());
    }

    /// <summary>The first number of a value text such as "2.01 V" or "1.000 kHz".</summary>
    static double Num(string sz) { return Utils.ParseValue(sz); }

    /* ---- jobs ---- */

    [Fact]
    public void ScopeButtonOpensScopeInWindowListAndFileNewOpensAnother()
    {
        // The window is opened directly, without Open, so no defaults are loaded; the first scope
        // must be titled Scope 1.
        FrmOsc2 f1 = (FrmOsc2)App.Open("Scope");
        Form f2 = null;
        try
        {
            App.Ui(() =>
            {
                Assert.Equal("Scope 1", f1.Text);
                Assert.Contains(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Scope 1");
                // File › New must open a second FrmOsc2 titled Scope 2, found among the
                // application's open forms.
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
        // Once closed, Scope 1 must leave the window list.
        App.Ui(() => Assert.DoesNotContain(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), i => i.Text == "Scope 1"));
    }

    [Fact]
    public void RunShowsTheDemoSineStopHoldsItSingleTakesOneCapture()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            OOScopeChannel c1 = App.Ui(() => m.pChannels[0]);
            App.Ui(() =>
            {
                // The rulers' texts: 1 V/div and 1 ms/div are 10 V and 10 ms across the screen.
                Assert.Equal("1 V/div", c1.Range.Text);
                Assert.Equal(10, c1.Range.Value);
                Assert.Equal("1 ms/div", m.pChannels.ChannelTime.TimeBase.Text);
                Assert.Equal(0.01, m.pChannels.ChannelTime.TimeBase.Value, 9);
                // The Run button is a private field of the trigger panel, and the model must
                // report running at once.
                App.Field<OOOsc2ButtonRun>(App.Field<OOOsc2Trigger>(f, "tsTrigger"), "btnRun").PerformClick();
                Assert.True(m.IsRunning);
            });
            Assert.True(App.WaitFor(() => c1.ValidSamples > 0, 5000), "Run shows no capture");
            string szFirst = App.Ui(() => m.Selected.SzTime);
            // A changing SzTime on the selected capture shows that Run keeps acquiring.
            Assert.True(App.WaitFor(() => m.Selected.SzTime != szFirst, 5000), "Run takes no further captures");
            App.Ui(() =>
            {
                OOScopeChannelTime ct = m.pChannels.ChannelTime;
                // TimeOf(0) and TimeOf(Display) are -5 ms and +5 ms, so the 10 ms screen is
                // centred on the trigger at t = 0.
                Assert.Equal(-0.005, ct.TimeOf(0), 6);
                Assert.Equal(0.005, ct.TimeOf(ct.Display), 6);
                Item(f, "mnuEditStop").PerformClick();
                Assert.False(m.IsRunning);
            });
            double[] rg = Data(c1);
            // One period of 1 kHz at 800 kHz is 800 samples; the sine of 1 V crosses 0 V rising
            // at the trigger in the middle.
            Assert.InRange(rg.Max(), 0.95, 1.05);
            Assert.InRange(rg.Min(), -1.05, -0.95);
            // Display / 2 is the middle sample, where the trigger lies.
            int iTrig = App.Ui(() => m.pChannels.ChannelTime.Display / 2);
            Assert.InRange(rg[iTrig], -0.05, 0.05);
            // At 800 samples per period, 200 samples are a quarter period. They land near the
            // crest after the rising crossing and near the trough before it.
            Assert.True(rg[iTrig + 200] > 0.9 && rg[iTrig - 200] < -0.9);
            string szStop = App.Ui(() => m.Selected.SzTime);
            App.Wait(100);
            // Once stopped, the capture's time stamp must not change within 100.
            Assert.Equal(szStop, App.Ui(() => m.Selected.SzTime));

            Single(f);
            string szSingle = App.Ui(() => m.Selected.SzTime);
            // Single must take a new capture and then hold it.
            Assert.NotEqual(szStop, szSingle);
            App.Wait(100);
            Assert.Equal(szSingle, App.Ui(() => m.Selected.SzTime));
        }
        finally { Close(f); }
    }

    [Fact]
    public void TriggerLevelMovesTheCapturedWave()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            foreach (double v in new[] { 0.5, -0.5 })
            {
                // The level is typed with the current culture's decimal separator and a V unit,
                // then committed with Enter.
                App.Ui(() => Type(Box(f, m.pChannels.TriggerLevel), v.ToString(CultureInfo.CurrentCulture) + " V"));
                Assert.Equal(v, App.Ui(() => m.pChannels.TriggerLevel.Value), 6);
                Single(f);
                double[] rg = Data(App.Ui(() => m.pChannels[0]));
                int iTrig = App.Ui(() => m.pChannels.ChannelTime.Display / 2);
                // The trigger is the rising crossing of the level (within its hysteresis).
                Assert.InRange(rg[iTrig], v - 0.15, v + 0.15);
                // The samples 20 before and 20 after the trigger point must show the wave rising
                // through it.
                Assert.True(rg[iTrig + 20] > rg[iTrig - 20]);
            }
        }
        finally { Close(f); }
    }

    [Fact]
    public void NormalTriggerWaitsArmedAutoAndNoneComplete()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            // A level above the 1 V sine is never crossed.
            App.Ui(() =>
            {
                m.pChannels.TriggerLevel.Value = 2;
                m.pChannels.TriggerMode.Text = OOScopeValueTriggerMode.szNormal;
                Item(f, "mnuEditSingle").PerformClick();
            });
            // After 300, a normal trigger on an uncrossed level is still waiting: running and
            // Armed.
            App.Wait(300);
            App.Ui(() =>
            {
                Assert.True(m.IsRunning);
                Assert.Equal(ACQ2.Armed, m.acqStatus);
                m.Stop();
                // The capture is stopped and AutoTimeout shortened before switching to Auto, so
                // Single can finish even though the level is still never crossed.
                m.AutoTimeout = 0.1;
                m.pChannels.TriggerMode.Text = OOScopeValueTriggerMode.szAuto;
            });
            Single(f);
            App.Ui(() =>
            {
                // With None the capture must also complete without a trigger.
                m.pChannels.TriggerMode.Text = OOScopeValueTriggerMode.szNone;
            });
            Single(f);
        }
        finally { Close(f); }
    }

    [Fact]
    public void MeasurementsViewReportsFrequencyPeakToPeakAndDuty()
    {
        FrmOsc2 f = Open();
        try
        {
            Single(f);
            App.Ui(() =>
            {
                // The view opens with its add window while its list is empty.
                Tools(f).btnMeasure.PerformClick();
                UCOsc2Measurements uc = ((OOPlotMeasure)Mags(f).magMeasure.ucDock).ucMeasure;
                FrmOsc2MeasureAdd add = App.Field<FrmOsc2MeasureAdd>(uc, "frmAdd");
                Assert.True(add.Visible);
                // Index 1 of the channel box gives rows labelled C1, and index 2 gives C2, as the
                // checks below confirm.
                add.cboChannel.SelectedIndex = 1;
                TreeView tree = add.treeType;
                foreach (string sz in new[] { "Peak to Peak", "Frequency Avg.", "Pos Duty Avg." })
                {
                    if (sz == "Pos Duty Avg.")
                        add.cboChannel.SelectedIndex = 2;
                    // Find returns leaves only, so each name selects a measurement, not a
                    // category.
                    tree.SelectedNode = Find(tree.Nodes, sz);
                    App.Field<ToolStripButton>(add, "btnAdd").PerformClick();
                }
                add.Close();
                // The three rows appear in the order they were added.
                Assert.Equal(3, uc.dgv.Rows.Count);
                Assert.Equal("C1", uc.dgv.Rows[0].Cells[UCOsc2Measurements.ColCh].Value);
                // The 1 V sine swings 2 V peak to peak.
                Assert.InRange(Num((string)uc.dgv.Rows[0].Cells[UCOsc2Measurements.ColValue].Value), 1.95, 2.05);
                string szHz = (string)uc.dgv.Rows[1].Cells[UCOsc2Measurements.ColValue].Value;
                Assert.EndsWith("Hz", szHz);
                Assert.InRange(Num(szHz), 990, 1010);
                // Channel 2's demo rectangle is high half of each period.
                Assert.Equal("C2", uc.dgv.Rows[2].Cells[UCOsc2Measurements.ColCh].Value);
                Assert.InRange(Num((string)uc.dgv.Rows[2].Cells[UCOsc2Measurements.ColValue].Value), 48, 52);
            });
        }
        finally { Close(f); }
    }

    [Fact]
    public void ViewsShowTheSameCapture()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            Single(f);
            double[] rg = Data(App.Ui(() => m.pChannels[0]));
            App.Ui(() =>
            {
                OOToolStripTools ts = Tools(f);
                OOMagMag mag = Mags(f);

                // XY: C1 against C2, the samples of the capture.
                ts.btnXY.PerformClick();
                OOPlotXY xy = (OOPlotXY)mag.magXYs[0].ucDock;
                // The XY view's context menu is closed before its data is read.
                xy.mnuContext.Close();
                OOHeaderData hdXY = xy.ToText(CultureInfo.InvariantCulture);
                // SampleFirst is the first visible sample, so XY row 100 must equal the capture at
                // first + 100.
                int first = (int)Math.Round(m.rgView[0].ViewVisible.ViewOn.SampleFirst);
                Assert.Equal("C1 (V)", hdXY.Header[0, 0]);
                Assert.Equal(rg[first + 100], hdXY.Data[0, 100]);

                // FFT: the strongest bin of C1 is its 1 kHz.
                ts.btnFft.PerformClick();
                OOScopeChannelFft fft = ((OOPlotFft)mag.magFft.ucDock).ViewMode["C1"].Fft;
                double[] rgFft = fft.Data;
                int iMax = Array.IndexOf(rgFft, rgFft.Max());
                // Idx2Hz turns the index of the strongest bin into a frequency, which must be
                // within 100 Hz of 1 kHz.
                Assert.InRange(fft.Idx2Hz(iMax), 900, 1100);

                // Zoom: the selection of the main view, here its whole width.
                ts.btnTime.PerformClick();
                OOPlot zoom = (OOPlot)mag.magZoom.ucDock;
                Assert.InRange(zoom.ViewMode["C1"].Peak2Peak, 1.95, 2.05);

                // Cursors: the time cursors at -1.25 ms and 1.25 ms read the sine's -1 V and 1 V.
                Item(f, "mnuViewCursor").PerformClick();
                OOPlotXT xt = mag.dockTime;
                // dPos is a fraction of the 10 ms screen. 0.375 and 0.625 lie 1.25 ms either side
                // of the centre, a quarter period around the trigger.
                xt.rgCursor[0].dPos = 0.375;
                xt.rgCursor[1].dPos = 0.625;
                // DoRuler is called directly so the cursor panel picks up the moved cursors.
                Call(xt, "DoRuler", xt.rgCursor[1]);
                DataGridView dgvCur = App.Field<DataGridView>(mag.magCursor.ucDock, "dgv");
                DataGridViewRow rowC1 = dgvCur.Rows.Cast<DataGridViewRow>().First(r => (string)r.HeaderCell.Value == "C1");
                DataGridViewRow rowT = dgvCur.Rows.Cast<DataGridViewRow>().First(r => (string)r.HeaderCell.Value == "Time");
                Assert.InRange(Num((string)rowC1.Cells[0].Value), -1.05, -0.95);
                Assert.InRange(Num((string)rowC1.Cells[1].Value), 0.95, 1.05);
                // Column 2 of the Time row holds the 2.5 ms between the two cursors.
                Assert.InRange(Num((string)rowT.Cells[2].Value), 2.49e-3, 2.51e-3);

                // Data: one row per sample shown, C1 in the third column.
                ts.btnData.PerformClick();
            });
            // The data view is read after a pause and in a separate UI call, not in the call that
            // opened it.
            App.Wait(200);
            App.Ui(() =>
            {
                DataGridView dgv = ((OOPlotData)Mags(f).magData.ucDock).ucData.dgv;
                int first = (int)Math.Round(m.rgView[0].ViewVisible.ViewOn.SampleFirst);
                // The grid holds one row per visible sample.
                Assert.Equal((int)Math.Round(m.rgView[0].ViewVisible.ViewOn.SampleRange), dgv.RowCount);
                // Column 2 holds C1 as current-culture text. The values are compared to 3 decimals
                // because the grid shows rounded text.
                Assert.Equal(rg[first + 10], double.Parse((string)dgv.Rows[10].Cells[2].Value, CultureInfo.CurrentCulture), 3);
            });
        }
        finally { Close(f); }
    }

    [Fact]
    public void MathChannelC1Times2DoublesChannel1()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            OOScopeChannel math = App.Ui(() =>
            {
                // Add Channel › Add Mathematic Channel › Custom, then the formula in its strip.
                OOOsc2Trigger tr = App.Field<OOOsc2Trigger>(f, "tsTrigger");
                // Item 1 of the math menu is passed to the protected click handler, as a menu
                // click would pass it.
                Call(tr, "OnMathMnuClick", tr.mnuMath, new ToolStripItemClickedEventArgs(tr.mnuMath.Items[1]));
                OOScopeChannel ch = m.pChannels.MathChannels[0];
                OOCtrlMath ctrl = App.Field<OOCtrlMath>(Strip(f, m.pChannels.IndexOf(ch)), "ctrlMath");
                App.Field<Button>(ctrl, "btnMode").PerformClick();
                App.Field<TextBox>(ctrl, "txtFormula").Text = "C1*2";
                // Enter in the formula box commits the text through DoFormulaKey.
                Call(ctrl, "DoFormulaKey", null, new KeyEventArgs(Keys.Enter));
                // The stored formula is normalised, with spaces around the operator.
                Assert.Equal("C1 * 2", ((OOScopeChannelMath)ch).CustomFunction.Text.Trim());
                return ch;
            });
            Single(f);
            double[] rg1 = Data(App.Ui(() => m.pChannels[0]));
            double[] rgM = Data(math);
            for (int i = 0; i < rg1.Length; i += 97)
                Assert.Equal(2 * rg1[i], rgM[i], 9);
        }
        finally { Close(f); }
    }

    [Fact]
    public void SavedProjectOpensWithItsChannels()
    {
        // A unique name in the temp folder keeps runs from colliding; the file is deleted in
        // finally.
        string sz = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".oscprj");
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            OOOsc2Save save = App.Field<OOOsc2Save>(f, "pSave");
            App.Ui(() =>
            {
                // Three changes are made, a math channel, an offset and a disabled channel, so the
                // reopened project can be checked for each.
                m.pChannels.MathChannels.Add(true);
                m.pChannels[0].Offset.VValue = 1.5;
                m.pChannels[1].Enabled = false;
            });
            Single(f);
            double[] rg = Data(App.Ui(() => m.pChannels[0]));
            App.Ui(() =>
            {
                Assert.True(save.SaveProject(sz));
                Item(f, "loadDefaultsToolStripMenuItem").PerformClick();
                // Load Defaults must undo the changes first, so that the later checks prove the
                // project restored them.
                Assert.Equal(0, m.pChannels.MathChannels.Count);
                Assert.NotEqual(1.5, m.pChannels[0].Offset.VValue);
                save.DoOpen(sz);
                Assert.Equal(1, m.pChannels.MathChannels.Count);
                Assert.Equal(1.5, m.pChannels[0].Offset.VValue);
                Assert.False(m.pChannels[1].Enabled);
                Assert.True(m.pChannels[0].Enabled);
            });
            // The acquisition comes back with the project.
            Assert.Equal(rg, Data(App.Ui(() => m.pChannels[0])));
        }
        finally { Close(f); File.Delete(sz); }
    }

    [Fact]
    public void ExportWritesTheSamplesToCsv()
    {
        string szDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(szDir);
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            Single(f);
            double[] rg = Data(App.Ui(() => m.pChannels[0]));
            App.Ui(() => Item(f, "mnuFileExport").PerformClick());
            // The dialog opens modal from a timer; its loop runs these steps.
            Assert.True(App.WaitFor(() => Application.OpenForms.OfType<FrmOsc2Save>().Any(x => x.Visible), 3000), "no export dialog");
            App.Ui(() =>
            {
                FrmOsc2Save dlg = Application.OpenForms.OfType<FrmOsc2Save>().First();
                App.Field<ComboBox>(dlg, "cboDir").Text = szDir;
                App.Field<ComboBox>(dlg, "cboFile").Text = "c.csv";
                // The folder and file name are typed into the dialog's boxes before Save is
                // pressed.
                App.Field<Button>(dlg, "btnSave").PerformClick();
            });
            Assert.True(App.WaitFor(() => !Application.OpenForms.OfType<FrmOsc2Save>().Any(x => x.Visible), 3000));
            // Lines starting with # are dropped before the header row is checked.
            string[] rgsz = File.ReadAllLines(Path.Combine(szDir, "c.csv")).Where(x => !x.StartsWith("#")).ToArray();
            Assert.Equal("Time (s),C1 (V),C2 (V),C3 (V),C4 (V)", rgsz[0]);
            int first = App.Ui(() => (int)Math.Round(m.rgView[0].ViewVisible.ViewOn.SampleFirst));
            // Beyond the header there must be one row per visible sample.
            Assert.Equal(App.Ui(() => (int)Math.Round(m.rgView[0].ViewVisible.ViewOn.SampleRange)), rgsz.Length - 1);
            string[] rgCol = rgsz[1 + 50].Split(',');
            // Row 1 + 50 holds sample first + 50. Column 1 is C1, parsed with the invariant
            // culture because the file separates values with commas.
            Assert.Equal(rg[first + 50], double.Parse(rgCol[1], CultureInfo.InvariantCulture), 9);
        }
        finally { Close(f); Directory.Delete(szDir, true); }
    }

    [Fact]
    public void AutoSetFitsTimeBaseRangeAndTrigger()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            App.Ui(() =>
            {
                // Only channel 1 stays on, and its scales and the trigger level are set far from
                // the sine, so AutoSet must change each of them.
                for (int i = 1; i < 4; i++) m.pChannels[i].Enabled = false;
                m.pChannels[0].Range.Text = "5 V/div";
                m.pChannels[0].Offset.VValue = 4;
                m.pChannels.ChannelTime.TimeBase.Text = "100 us/div";
                m.pChannels.TriggerLevel.Value = 3;
                App.Field<OOOsc2Trigger>(f, "tsTrigger").btnAuto.PerformClick();
            });
            // AutoSet must leave the scope running.
            Assert.True(App.WaitFor(() => m.IsRunning, 5000));
            App.Ui(() =>
            {
                // Two periods of 1 kHz, the 2 V swing on 0.5 V/div centred, the level in the middle.
                Assert.Equal("200 us/div", m.pChannels.ChannelTime.TimeBase.Text);
                Assert.Equal("500 mV/div", m.pChannels[0].Range.Text);
                Assert.InRange(m.pChannels[0].Offset.VValue, -0.1, 0.1);
                Assert.Equal(0, m.pChannels.TriggerChannel.Index);
                Assert.InRange(m.pChannels.TriggerLevel.Value, -0.1, 0.1);
                // The run is stopped before the window closes.
                m.Stop();
            });
        }
        finally { Close(f); }
    }

    [Fact]
    public void ClosingSavesTheSettingsTheNextScopeOpensWith()
    {
        FrmOsc2 f = Open();
        App.Ui(() => Model(f).pChannels[0].Offset.VValue = 2.5);
        Close(f);
        // This window is opened directly, without Open, so Load Defaults does not hide the offset
        // saved when the first window closed.
        f = (FrmOsc2)App.Open("Scope");
        try
        {
            App.Ui(() => Assert.Equal(2.5, Model(f).pChannels[0].Offset.VValue));
        }
        finally { Close(f); }
    }

    /* ---- rules ---- */

    [Fact]
    public void MeasurementsOfSineAndRectangle()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            // Channel 2's demo rectangle: 500 Hz between -1 V and 1 V, half of each period high.
            App.Ui(() => Pick(App.Field<UCTSCboLbl>(Strip(f, 1), "cboDemoNoise").cbo.cbo, "0 %"));
            Single(f);
            App.Ui(() =>
            {
                OOScopeViewMode vm = m.rgView[0].ViewVisible;
                OOScopeChannelView sine = vm["C1"], rect = vm["C2"];
                // The AC RMS of a 1 V sine is 1/√2 ≈ 0.707.
                Assert.InRange(sine.ACRMS, 0.70, 0.715);
                Assert.InRange(sine.Average, -0.01, 0.01);
                // A 10 ms screen holds about 10 periods of 1 ms.
                Assert.InRange(sine.Cycles, 9, 11);
                Assert.InRange(sine.Period, 0.99e-3, 1.01e-3);

                Assert.InRange(rect.High, 0.99, 1.01);
                Assert.InRange(rect.Low, -1.01, -0.99);
                Assert.InRange(rect.Amplitude, 0.99, 1.01);
                Assert.InRange(rect.Middle, -0.01, 0.01);
                // A rectangle between -1 V and 1 V has an RMS of 1.
                Assert.InRange(rect.DCRMS, 0.99, 1.01);
                Assert.InRange(rect.Frequency, 495, 505);
                Assert.InRange(rect.PosDuty, 0.49, 0.51);
                // The rectangle's edges rise within 5 µs.
                Assert.InRange(rect.RiseTime, 0, 5e-6);
            });
        }
        finally { Close(f); }
    }

    [Fact]
    public void FftTopKeepsItsLevelAcrossMagnitudeUnits()
    {
        FrmOsc2 f = Open();
        try
        {
            App.Ui(() =>
            {
                Tools(f).btnFft.PerformClick();
                ContextMenuStrip mnu = ((OOPlotFft)Mags(f).magFft.ucDock).mnuContext;
                Func<string, ToolStripComboBox2> opt = sz => (ToolStripComboBox2)mnu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == sz).DropDownItems[0];
                ToolStripComboBox2 unit = opt("Magnitude:"), top = opt("Top:");
                opt("Scaling:").SelectedIndex = 2;
                // Unit entry 1 with a top of 20 dBV is committed as typed text plus Enter; 20 dBV
                // is 10 V.
                unit.SelectedIndex = 1;
                top.Text = "20 dBV";
                Call(top, "OnTextUpdate", EventArgs.Empty);
                Call(top, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                unit.SelectedIndex = 0;
                // Switching to unit 0 must show the same level as 10, and switching back must give
                // 20 again.
                Assert.Equal(10, Num(top.Text), 6);
                unit.SelectedIndex = 1;
                Assert.Equal(20, Num(top.Text), 6);
            });
        }
        finally { App.Ui(() => Item(f, "loadDefaultsToolStripMenuItem").PerformClick()); Close(f); }
    }

    [Fact]
    public void CursorPanelHidesAndShowsAColumn()
    {
        FrmOsc2 f = Open();
        try
        {
            App.Ui(() =>
            {
                Item(f, "mnuViewCursor").PerformClick();
                OODock dock = Mags(f).magCursor.ucDock;
                DataGridView dgv = App.Field<DataGridView>(dock, "dgv");
                ToolStripButton btn = App.Field<ToolStripButton>(dock, "tsHideColumn");
                dgv.CurrentCell = dgv.Rows[0].Cells[1];
                btn.PerformClick();
                // Hiding narrows the current column below 10 px, and a second click restores it.
                Assert.True(dgv.Columns[1].Width < 10);
                btn.PerformClick();
                Assert.True(dgv.Columns[1].Width >= 10);
            });
        }
        finally { Close(f); }
    }

    [Fact]
    public void RectangleTimingsClearWhenTheSignalTurnsFlat()
    {
        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            UCTSCboLbl type = App.Ui(() => App.Field<UCTSCboLbl>(Strip(f, 0), "cboDemoType"));
            App.Ui(() => Pick(type.cbo.cbo, "Rectangle"));
            Single(f);
            // A rectangle has edges, so RiseTime is a number. After switching to DC it must become
            // NaN, not keep the old value.
            Assert.False(double.IsNaN(App.Ui(() => m.rgView[0].ViewVisible["C1"].RiseTime)));
            App.Ui(() => Pick(type.cbo.cbo, "DC"));
            Single(f);
            Assert.True(double.IsNaN(App.Ui(() => m.rgView[0].ViewVisible["C1"].RiseTime)));
        }
        finally { Close(f); }
    }

    [Fact]
    public void BadFormulaIsRefusedAndTheChannelKeepsItsOwn()
    {
        // Decode returns an error string for an unclosed parenthesis, a missing operator or empty
        // text. It returns a node tree for a valid formula, where ';' separates function
        // arguments.
        Assert.IsType<string>(OOScopeMathNode.Decode("C1 * (2"));
        Assert.IsType<string>(OOScopeMathNode.Decode("C1 2"));
        Assert.IsType<string>(OOScopeMathNode.Decode(""));
        Assert.IsType<OOScopeMathNode>(OOScopeMathNode.Decode("Max(C1; -C2) / 2 + Abs C3"));

        FrmOsc2 f = Open();
        OOScopeControl m = Model(f);
        try
        {
            App.Ui(() =>
            {
                OOScopeChannelMath ch = m.pChannels.MathChannels.Add(true);
                string szBefore = ch.CustomFunction.Text;
                OOCtrlMath ctrl = App.Field<OOCtrlMath>(Strip(f, m.pChannels.IndexOf(ch)), "ctrlMath");
                App.Field<Button>(ctrl, "btnMode").PerformClick();
                TextBox txt = App.Field<TextBox>(ctrl, "txtFormula");
                // The incomplete formula is refused: the channel keeps its earlier text, and the
                // formula box stays open.
                txt.Text = "C1 *";
                Call(ctrl, "DoFormulaKey", null, new KeyEventArgs(Keys.Enter));
                Assert.Equal(szBefore, ch.CustomFunction.Text);
                Assert.True(txt.Visible);
            });
        }
        finally { Close(f); }
    }
}
