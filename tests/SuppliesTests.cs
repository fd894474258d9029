/*
 * Exercises the power supplies and the voltmeter against the demo device. Open shows the supplies
 * window and sets its reading interval to 100 ms. PowerOn switches the supplies on through the
 * same controls a user checks. Reading and ReadBack, polled with App.WaitFor, then give the device
 * status block the acquisition object points at, or the text boxes that display it. Supply
 * settings and plots are kept across windows, so tests that switch power on turn the master off
 * again in finally. The class is unsafe because the status block is read through a pointer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

public unsafe class SuppliesTests
{
    /* ---- helpers ---- */

    /// <summary>Opens the supplies as the Analog bar's button does; readings every 100 ms.</summary>
    static FrmPwr Open(out OOPwrAcq acq)
    {
        FrmPwr frm = (FrmPwr)App.Open("Supplies");
        // The acquisition object is a private field of the form.
        OOPwrAcq a = App.Field<OOPwrAcq>(frm, "PwrAcq");
        // A short interval lets several readings fit within the waits below, which last one to
        // three seconds.
        App.Ui(() => a.AcqInterval = 100);
        acq = a;
        return frm;
    }

    static void Close(Form frm) { App.Ui(() => frm.Close()); }

    /// <summary>
    /// Gives the read-back text box beside a value box, such as cboAdjPV2 beside cboAdjPV.
    /// </summary>
    static string ReadBack(FrmPwr frm, string szField) { return App.Ui(() => App.Field<OOPwrValue2>(frm, szField).txt.Text); }

    /// <summary>The device's reading of node n of power channel ch, as the last status call left it.</summary>
    static double Reading(OOPwrAcq acq, int ch, int n) { return App.Ui(() => acq.pstspwr->rgdValue[ch * 16 + n]); }

    /// <summary>Master on, VP+ at v+ and VP- at v-, both enabled.</summary>
    static void PowerOn(OOPwrAcq acq, string szVP, string szVN)
    {
        // The master switch is checked last, after both supplies are enabled and set.
        App.Ui(() =>
        {
            acq.AdjPOn.Checked = true;
            acq.AdjNOn.Checked = true;
            acq.AdjPV.Text = szVP;
            acq.AdjNV.Text = szVN;
            acq.AdjOn.Checked = true;
        });
    }

    /* ---- jobs ---- */

    [Fact]
    public void SuppliesOpenFromAnalogBarInWindowListAndKeepTheirSettings()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        App.Ui(() =>
        {
            Assert.Equal("Supplies 1", frm.Text);
            Assert.Contains(OOControl.ctxWindows.Items.Cast<ToolStripItem>(), it => it.Text == "Supplies 1");
            // A voltage and an extra plot are set so the reopened window can show that both are
            // kept.
            acq.AdjPV.Text = "3.5 V";
            App.Field<Button>(frm, "btnPlot").PerformClick();
        });
        // The plot count before closing, compared after the reopen.
        int cPlot = App.Ui(() => App.Field<OOPwrMag>(frm, "PwrMag").Count);
        Close(frm);
        // Closing the window removes its entry from the shared window list.
        Assert.DoesNotContain(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Select(it => it.Text).ToArray()), sz => sz == "Supplies 1");
        frm = Open(out acq);
        try
        {
            Assert.Equal(3.5, App.Ui(() => acq.AdjPV.Value));
            // the plot comes back with its channels
            OOPwrMag mag = App.Field<OOPwrMag>(frm, "PwrMag");
            // After the reopen the plot list has the same length, and its last plot holds 6
            // channels.
            Assert.Equal(cPlot, App.Ui(() => mag.Count));
            Assert.Equal(6, App.Ui(() => mag[cPlot - 1].View.Count));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void SuppliesOpenWithTheirSlidersBesideTheValueBoxes()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        try
        {
            App.Ui(() =>
            {
                // The trackbars menu item starts checked, and the VP+ slider is visible with a
                // nonzero width.
                Assert.True(App.Field<ToolStripMenuItem>(frm, "mnuTrackBars").Checked);
                UCTrack track = App.Field<UCTrack>(App.Field<OOMagicCbo>(frm, "cboAdjPV"), "track");
                Assert.True(track.Visible && track.Width > 0, "slider width " + track.Width);
            });
        }
        finally { Close(frm); }
    }

    [Fact]
    public void VoltmeterRowsAreNumberedOneToFour()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        try
        {
            // The four voltmeter labels read 1 to 4 in order.
            Assert.Equal(new[] { "1", "2", "3", "4" }, App.Ui(() => App.Field<OOLbl[]>(frm, "lblVmtr").Select(l => l.Text).ToArray()));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void EnabledSuppliesReadBackTheirVoltagesUntilTheMasterGoesOff()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        try
        {
            PowerOn(acq, "3 V", "-2 V");
            Assert.True(App.WaitFor(() => ReadBack(frm, "cboAdjPV2") == "3.000 V" && ReadBack(frm, "cboAdjNV2") == "-2.000 V", 3000),
                ReadBack(frm, "cboAdjPV2") + " / " + ReadBack(frm, "cboAdjNV2"));
            // the script readings point at the same status block
            Assert.Equal(3.0, App.Ui(() => acq.rdVPPV.Value));
            // The script reading object answers to the name VPP.
            Assert.NotNull(App.Ui(() => acq.Reading.get_B("VPP")));

            App.Ui(() => acq.AdjOn.Checked = false);
            // With the master off, node 1 of channels 1 and 2 (the VP+ and VP- voltages) drops to
            // 0.
            Assert.True(App.WaitFor(() => Reading(acq, 1, 1) == 0 && Reading(acq, 2, 1) == 0, 3000));
            // an inactive supply shows no reading, unless the window asks for inactive readings
            Assert.True(App.WaitFor(() => ReadBack(frm, "cboAdjPV2") == "", 1000));
            // Switched back afterwards so the next test starts with inactive readings hidden.
            App.Ui(() => acq.InactiveReadings = true);
            Assert.Equal("0.000 V", ReadBack(frm, "cboAdjPV2"));
            App.Ui(() => acq.InactiveReadings = false);
        }
        finally { Close(frm); }
    }

    [Fact]
    public void DownFromATypedVoltageGoesToTheNextLowerEntry()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        try
        {
            // 3.3 V lies between list entries. Down is sent by calling the combo's protected
            // OnKeyDown through reflection.
            PowerOn(acq, "3.3 V", "-2 V");
            // 3.3 V is no entry of the list (... 4 V, 3 V ...): Down over the box holding it
            App.Ui(() => typeof(ComboBox2).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(App.Field<OOMagicCbo>(frm, "cboAdjPV").cbo, new object[] { new KeyEventArgs(Keys.Down) }));
            // Down from a value between entries lands on the next lower entry, 3 V.
            Assert.Equal(3.0, App.Ui(() => acq.AdjPV.Value));
            Assert.True(App.WaitFor(() => ReadBack(frm, "cboAdjPV2") == "3.000 V", 3000), ReadBack(frm, "cboAdjPV2"));
        }
        finally
        {
            App.Ui(() => acq.AdjOn.Checked = false);
            Close(frm);
        }
    }

    [Fact]
    public void SupplyRulesRangeEnableAndCurrentLimit()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        try
        {
            PowerOn(acq, "3 V", "-2 V");
            // a voltage past the device's range is refused as the value classes refuse it
            App.Ui(() => acq.AdjPV.Text = "20 V");
            // After 20 V is typed, the value stands at 9 V.
            Assert.Equal(9.0, App.Ui(() => acq.AdjPV.Value));
            // Reading(acq, 1, 2) reads status index 1 × 16 + 2 = 18, the VP+ current; 3 V over 100
            // Ω gives 0.03 A under the 1 A limit.
            App.Ui(() => { acq.AdjPV.Text = "3 V"; acq.AdjPA.Text = "1 A"; });
            // 3 V into the demo's 100 ohm load draws 30 mA, under the limit
            Assert.True(App.WaitFor(() => Math.Abs(Reading(acq, 1, 2) - 0.03) < 1e-9, 3000), "current " + Reading(acq, 1, 2));
            App.Ui(() => acq.AdjPA.Text = "10 mA");
            // With the limit at 10 mA, below the 30 mA the load would draw, the current reads the
            // limit, 0.01 A.
            Assert.True(App.WaitFor(() => Math.Abs(Reading(acq, 1, 2) - 0.01) < 1e-9, 3000), "limited current " + Reading(acq, 1, 2));
            // a supply switched off reads 0 V while the other keeps its voltage
            App.Ui(() => acq.AdjPOn.Checked = false);
            // Channel 2 is VP-, which keeps its -2 V while VP+ is off.
            Assert.True(App.WaitFor(() => Reading(acq, 1, 1) == 0 && Reading(acq, 2, 1) == -2, 3000));
            // Vcc: 3.3 V or 5 V
            App.Ui(() => { acq.AdjDOn.Checked = true; acq.Adj533V.Checked = true; });
            // Channel 0 is Vcc, enabled by AdjDOn; Adj533V checked gives 3.3 V and unchecked gives
            // 5 V.
            Assert.True(App.WaitFor(() => Reading(acq, 0, 1) == 3.3, 3000), "Vcc " + Reading(acq, 0, 1));
            App.Ui(() => acq.Adj533V.Checked = false);
            Assert.True(App.WaitFor(() => Reading(acq, 0, 1) == 5, 3000), "Vcc " + Reading(acq, 0, 1));
        }
        finally
        {
            App.Ui(() => acq.AdjOn.Checked = false);
            Close(frm);
        }
    }

    [Fact]
    public void AddPlotShowsTheHistoryAndExportWritesIt()
    {
        OOPwrAcq acq;
        FrmPwr frm = Open(out acq);
        // A GUID gives each run its own export file in the temp folder, deleted in finally.
        string szFile = Path.Combine(Path.GetTempPath(), "pwr-export-" + Guid.NewGuid().ToString("N") + ".csv");
        try
        {
            PowerOn(acq, "2 V", "-2 V");
            // Waits for VP+ to read 2 V so the plot's history starts at that level.
            Assert.True(App.WaitFor(() => Reading(acq, 1, 1) == 2, 3000));
            OOPwrMag mag = App.Field<OOPwrMag>(frm, "PwrMag");
            App.Ui(() => App.Field<Button>(frm, "btnPlot").PerformClick());
            // The click appends a dock to the plot list; its first view channel is VP+.
            OOPwrDock dock = App.Ui(() => mag[mag.Count - 1]);
            OOPwrChannel ch = App.Ui(() => dock.View[0]);
            Assert.Equal("VP+", App.Ui(() => ch.Label));
            // Valid counts the stored samples, and the newest is at index Valid - 1.
            Assert.True(App.WaitFor(() => ch.Valid > 0 && ch[ch.Valid - 1] == 2, 3000));
            App.Ui(() => acq.AdjPV.Text = "5 V");
            Assert.True(App.WaitFor(() => ch[ch.Valid - 1] == 5, 3000));
            App.Ui(() =>
            {
                // The history spans 2 V before the change and 5 V after it.
                Assert.Equal(5, ch.Max);
                Assert.Equal(2, ch.Min);
                FrmPwrSave frmSave = App.Field<FrmPwrSave>(App.Field<OOPwrSave>(frm, "PwrSave"), "frm");
                // Init gives the save form the dock, and Save writes its channels to the CSV file.
                frmSave.Init(dock);
                frmSave.Save(szFile);
            });
            string[] rgsz = File.ReadAllLines(szFile);
            string[] rgHead = rgsz[0].Split(',');
            Assert.Equal("Time (s)", rgHead[0]);
            // The VP+ column is found by header text; column 0 is time, so a found column has an
            // index above 0.
            int iVP = Array.IndexOf(rgHead, "VP+ (V)");
            Assert.True(iVP > 0, rgsz[0]);
            // Empty cells are skipped, and the invariant culture parses the decimal point the same
            // in any locale.
            double[] rgv = rgsz.Skip(1).Select(sz => sz.Split(',')[iVP]).Where(sz => sz != "").Select(sz => double.Parse(sz, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(2, rgv.First());
            Assert.Equal(5, rgv.Last());
            // The last row has time 0, and its VP+ value is the newest, 5 V.
            Assert.Equal("0", rgsz.Last().Split(',')[0]);
        }
        finally
        {
            App.Ui(() => acq.AdjOn.Checked = false);
            Close(frm);
            File.Delete(szFile);
        }
    }

    [Fact]
    public void VoltmeterReadsTheWavegenOnItsInputWithMinAndMax()
    {
        // The wavegen's output feeds the voltmeter's input in this test.
        FrmAwg awg = (FrmAwg)App.Open("Wavegen");
        FrmMtr frm = (FrmMtr)App.Open("Voltmeter");
        OOAwgControl c = App.Ui(() => awg.AwgControls.AwgControl[0]);
        try
        {
            OOMtrCtrl mtr = frm.MtrCtrl;
            App.Ui(() =>
            {
                Assert.Equal("Voltmeter 1", frm.Text);
                Assert.Equal(4, mtr.rgChannel.Count);
                // 100 ms readings keep the waits short.
                mtr.AcqInterval = 100;
                // Only wavegen channel 1 stays selected, and its own Run button starts it.
                awg.AwgControls.AwgControl[1].Selected = false;
                c.Selected = true;
                c.Mode.Index = 0;
                c.Basic.TypeMode.Index = 0;
                c.Basic.Type.Text = "DC";
                // DC with a 1.5 V offset gives a constant level.
                c.Basic.Offset.Value.Value = 1.5;
            });
            App.Ui(() => App.Field<OOTSChkBtn>(c.ucAwg, "btnRun").btn.PerformClick());
            Assert.True(App.WaitFor(() => Math.Abs(mtr.rgChannel[0].Value - 1.5) < 0.01, 3000), "voltmeter 1 " + App.Ui(() => mtr.rgChannel[0].Value));
            // Clear resets min and max while the output is still 1.5 V, so after the move to 2 V
            // the minimum stays 1.5 and the maximum becomes 2.
            App.Ui(() => mtr.Clear());
            App.Ui(() => c.Basic.Offset.Value.Value = 2);
            Assert.True(App.WaitFor(() => Math.Abs(mtr.rgChannel[0].Max - 2) < 0.01, 3000), "max " + App.Ui(() => mtr.rgChannel[0].Max));
            App.Ui(() =>
            {
                Assert.Equal(1.5, mtr.rgChannel[0].Min, 2);
                // The grid's max column shows the value with three decimals and its unit.
                Assert.Equal("2.000 V", frm.Controls.OfType<DataGridView>().First().Rows[0].Cells["colMax"].Value);
            });
        }
        finally
        {
            Close(awg);
            Close(frm);
        }
    }
}
