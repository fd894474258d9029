using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The logic analyzer window: its pins read what the demo device's digital outputs hold (the
/// static I/O outputs, then the pattern generator), set here as those instruments would.
/// </summary>
public unsafe class LogicTests
{
    /* ---- helpers ---- */

    /// <summary>Opens the window as its button does, with no signals and no pin triggers (a window keeps those of the last one).</summary>
    static FrmAna Open()
    {
        FrmAna frm = (FrmAna)App.Open("Logic");
        App.Ui(() =>
        {
            frm.ctrl.Channels.Clear();
            Array.Clear(frm.ctrl.Channels.Triggers, 0, 32);
        });
        return frm;
    }

    static void Close(FrmAna frm) { App.Ui(() => frm.Close()); }

    /// <summary>The static I/O drives the pins of mask oe with the bits of v.</summary>
    static void Sio(uint oe, uint v)
    {
        _CFGSIO cfg = new _CFGSIO();
        cfg.fsOE = oe;
        cfg.fsOut = v;
        DemoDevice.SioCfg(1, &cfg);
    }

    /// <summary>
    /// The pattern generator runs on the pins of mask en: a clock of the given high and low
    /// counts at 100 MHz / div, or (rgdw given) the custom words at 100 MHz / div.
    /// </summary>
    static void Pattern(uint en, uint div, uint low, uint high, uint[] rgdw = null)
    {
        _CFGNUM cfg = new _CFGNUM();
        cfg.fsEnable = en;
        uint* p = rgdw == null ? null : (uint*)Module1.@new(rgdw.Length * 4);
        for (int i = 0; rgdw != null && i < rgdw.Length; i++) p[i] = rgdw[i];
        for (int i = 0; i < 32; i++)
        {
            cfg.rgType[i] = (byte)(rgdw == null ? 0 : 1);
            cfg.rgDivider[i] = div;
            cfg.rgCountLow[i] = low;
            cfg.rgCountHigh[i] = high;
            cfg.rgfIdleHigh[i] = 1;
        }
        cfg.cCustom = rgdw == null ? 0 : rgdw.Length;
        cfg.rgdwCustom = p;
        DemoDevice.NumCfg(1, &cfg, en != 0 ? 1 : 0);
        if (p != null) Module1.delete(p);
    }

    /// <summary>Signals DIO pins, each on its own row, as the Add Signals dialog adds them.</summary>
    static void AddSignals(FrmAna frm, params int[] rgPin)
    {
        App.Ui(() => { foreach (int l in rgPin) frm.ctrl.Channels.Insert(-1, l); });
    }

    /// <summary>One capture from the Single button, until the status reads Done.</summary>
    static void Single(FrmAna frm)
    {
        App.Ui(() => App.Field<OOBtn>(frm.ucTrigger, "btnSingle").PerformClick());
        Assert.True(App.WaitFor(() => frm.ctrl.State.Text == "Done", 10000), "no capture");
    }

    /// <summary>Runs a handler of o (or of its base classes) as the user's input would.</summary>
    static void Call(object o, string szName, params object[] rg)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            var mi = t.GetMethod(szName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            if (mi != null) { mi.Invoke(o, rg); return; }
        }
        throw new MissingMethodException(szName);
    }

    /// <summary>The value of channel ch at sample i, as the document draws it.</summary>
    static uint Value(OODigChannel chn, int i)
    {
        uint d, m;
        Assert.True(chn.DataMask(i, &d, &m));
        return d;
    }

    /// <summary>The words the channel decodes, in sample order, one per run of equal samples.</summary>
    static List<string> Words(OODigChannel chn)
    {
        List<string> rg = new List<string>();
        uint dPrev = 0, mPrev = 0;
        for (int i = 0; i < chn.cdwData; i++)
        {
            uint d, m;
            if (!chn.DataMask(i, &d, &m)) continue;
            if ((d != dPrev || m != mPrev) && m != 0) rg.Add(chn.Data2Text(d, m));
            dPrev = d;
            mPrev = m;
        }
        return rg;
    }

    /// <summary>
    /// A capture built here: the sample words rg at hz samples a second, shown on the channel
    /// as the capture's data block would be.
    /// </summary>
    static void Frame(OODigChannel chn, uint[] rg, int hz)
    {
        _DATLOG* p = (_DATLOG*)Module1.@new(57);
        p->cbStruct = 57;
        p->rgdwData = (uint*)Module1.@new(rg.Length * 4);
        for (int i = 0; i < rg.Length; i++) p->rgdwData[i] = rg[i];
        p->cdwData = p->cdwDataValid = p->cdwDataAlloc = rg.Length;
        p->hzBase = hz;
        App.Ui(() => ((OOAnaChannel)chn).SetData(p));
    }

    /// <summary>An interpreter over the given lines, in the order of its pin slots.</summary>
    static OODigChannel Interpreter(FrmAna frm, TIntType t, params int[] rgPin)
    {
        return App.Ui(() =>
        {
            frm.ctrl.Channels.Add(t, t.ToString());
            OODigChannel chn = frm.ctrl.Channels.rgChannels[frm.ctrl.Channels.Count - 1];
            if (t == TIntType.Parallel) ((OOAnaChannel)chn).ParallelCount(rgPin.Length - 2);
            for (int i = 0; i < rgPin.Length; i++) chn.Pins[i].Pin = rgPin[i];
            chn.DoPinNames();
            return chn;
        });
    }

    /// <summary>UART frames of the bytes on bit 0, idle high, n samples a bit, 8N1.</summary>
    static uint[] Uart(int n, params byte[] rgb)
    {
        List<uint> rg = new List<uint>();
        for (int k = 0; k < 3 * n; k++) rg.Add(1);
        foreach (byte b in rgb)
        {
            int[] rgBit = new int[10];
            rgBit[0] = 0;
            for (int j = 0; j < 8; j++) rgBit[j + 1] = (b >> j) & 1;
            rgBit[9] = 1;
            foreach (int bit in rgBit) for (int k = 0; k < n; k++) rg.Add((uint)bit);
            for (int k = 0; k < 2 * n; k++) rg.Add(1);
        }
        return rg.ToArray();
    }

    /* ---- the jobs ---- */

    [Fact]
    public void LogicButtonOpensLogic1InWindowListAndFileNewOpensAnother()
    {
        FrmAna frm = Open();
        try
        {
            Assert.Equal("Logic 1", App.Ui(() => frm.Text));
            Assert.True(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Any(i => i.Text == "Logic 1")));
            App.Ui(() => App.Field<ToolStripMenuItem>(frm, "mnuFileNew").PerformClick());
            FrmAna frm2 = App.Ui(() => Application.OpenForms.OfType<FrmAna>().FirstOrDefault(f => f.Text == "Logic 2"));
            Assert.NotNull(frm2);
            Close(frm2);
            Assert.False(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Any(i => i.Text == "Logic 2")));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void RunShowsThePinsChangingSingleTakesOneCaptureStopHoldsIt()
    {
        FrmAna frm = Open();
        try
        {
            Pattern(0, 1, 0, 0);
            AddSignals(frm, 0, 1);
            Sio(3, 1);
            Single(frm);
            OODigChannel ch0 = App.Ui(() => frm.ctrl.Channels.rgChannels[0]), ch1 = App.Ui(() => frm.ctrl.Channels.rgChannels[1]);
            Assert.Equal(1u, App.Ui(() => Value(ch0, 10)));
            Assert.Equal(0u, App.Ui(() => Value(ch1, 10)));
            Assert.False(App.Ui(() => frm.ctrl.IsRunning));

            App.Ui(() => App.Field<OOBtn>(frm.ucTrigger, "btnRun").PerformClick());
            Assert.True(App.Ui(() => frm.ctrl.IsRunning));
            Sio(3, 2);
            Assert.True(App.WaitFor(() => Value(ch1, 10) == 1 && Value(ch0, 10) == 0, 10000), "the pins did not change");
            App.Ui(() => App.Field<OOBtn>(frm.ucTrigger, "btnRun").PerformClick());
            Assert.Equal("Stop", App.Ui(() => frm.ctrl.State.Text));
            Sio(3, 1);
            App.Wait(500);
            Assert.Equal(1u, App.Ui(() => Value(ch1, 10)));
        }
        finally { Sio(0, 0); Close(frm); }
    }

    [Fact]
    public void BusOfDio0To3ShowsTheHexValue()
    {
        FrmAna frm = Open();
        try
        {
            Pattern(0, 1, 0, 0);
            Sio(0xF, 0xA);
            OODigChannel bus = App.Ui(() =>
            {
                OODigChannel b = frm.ctrl.Channels.InsertBus(-1);
                for (int l = 0; l < 4; l++) b.Insert(-1, l);
                b.Bus.Format = TPatFormat.Hexadecimal;
                b.DoPinNames();
                frm.ctrl.Channels.DoEventConfig();
                return b;
            });
            Single(frm);
            Assert.Equal("hA", App.Ui(() => bus.Data2Text(10)));
        }
        finally { Sio(0, 0); Close(frm); }
    }

    [Fact]
    public void BusDialogTakesTheLsbTypedBeforeOk()
    {
        FrmAna frm = Open();
        try
        {
            App.Ui(() =>
            {
                using (FrmPatGroup dlg = new FrmPatGroup(frm.ctrl.Channels, null, -1))
                {
                    dlg.Show();
                    ListBox lst = App.Field<ListBox>(dlg, "lstBus2");
                    for (int i = 1; i <= 3; i++) lst.SetSelected(lst.Items.Count - i, true);
                    Call(dlg, "btnBusAdd_Click", null, EventArgs.Empty);
                    // typed into the box's text field, with no Return
                    App.Field<NumericUpDown>(dlg, "numLSB").Controls.OfType<TextBox>().First().Text = "5";
                    Call(dlg, "button2_Click", null, EventArgs.Empty);
                    dlg.Close();
                }
            });
            Assert.Equal(5, App.Ui(() => frm.ctrl.Channels.rgChannels[0].Bus.LSB));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void InterpretersDecodeParallelSpiI2cAndUartFrames()
    {
        FrmAna frm = Open();
        try
        {
            // a new parallel interpreter has its 32 data slots before its clock and enable
            App.Ui(() =>
            {
                frm.ctrl.Channels.Add(TIntType.Parallel, "P");
                OOAnaChannel p = frm.ctrl.Channels[frm.ctrl.Channels.Count - 1];
                Assert.Equal(32, p.IntBits);
                Assert.Same(p.ParallelClock, p.Pins[32]);
                Assert.Same(p.ParallelEnable, p.Pins[33]);
            });
            // parallel: data lines 0-3, clock on 4 (a word on each clock edge leaving low), no enable
            OODigChannel par = Interpreter(frm, TIntType.Parallel, 0, 1, 2, 3, 4, -1);
            Frame(par, new uint[] { 0x3, 0x13, 0x13, 0x9, 0x19, 0x19, 0xC, 0x1C, 0x1C }, 1000000);
            Assert.Equal(new[] { "b0011", "b1001", "b1100" }, App.Ui(() => Words(par)));

            // SPI: CS on 0 (low), SCLK on 1 (bits taken on its rising edge), SDIO on 2, LSB first
            OODigChannel spi = Interpreter(frm, TIntType.SPI, 2, 1, 0);
            List<uint> rg = new List<uint> { 3, 3 };
            foreach (byte b in new byte[] { 0xA5, 0x3C })
                for (int j = 0; j < 8; j++)
                {
                    uint d = (uint)((b >> j) & 1) << 2;
                    rg.Add(d);
                    rg.Add(d | 2);
                }
            rg.Add(0);
            rg.Add(3);
            rg.Add(3);
            Frame(spi, rg.ToArray(), 1000000);
            Assert.Equal(new[] { "hA5", "h3C" }, App.Ui(() => Words(spi)));

            // I2C: SDA on 0, SCL on 1; start, address 0x50 to write, ACK, 0x5A, NACK, stop
            OODigChannel i2c = Interpreter(frm, TIntType.I2C, 1, 0);
            rg = new List<uint> { 3, 3, 2, 2, 0, 0 };
            int[] rgBit = { 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 1, 0, 1, 1, 0, 1, 0, 1 };
            foreach (int bit in rgBit)
            {
                rg.Add((uint)bit);
                rg.Add((uint)bit | 2);
                rg.Add((uint)bit | 2);
                rg.Add((uint)bit);
            }
            rg.AddRange(new uint[] { 0, 2, 2, 3, 3, 3 });
            Frame(i2c, rg.ToArray(), 1000000);
            Assert.Equal(new[] { "Start", "h50 WR", "ACK", "h5A", "NACK", "Stop" }, App.Ui(() => Words(i2c)));

            // UART on 0 at 9600 baud, 1 MHz sampling: 104 samples a bit
            OODigChannel uart = Interpreter(frm, TIntType.UART, 0);
            Frame(uart, Uart(104, 0x41, 0x0F), 1000000);
            Assert.Equal(new[] { "h41[A]", "h0F" }, App.Ui(() => Words(uart)));
        }
        finally { Close(frm); }
    }

    [Fact]
    public void UartInterpreterReadsTheBytesThePinCarries()
    {
        FrmAna frm = Open();
        try
        {
            // the pattern generator plays one UART bit a word at 9600 baud on DIO 0
            uint[] rgdw = Uart(1, 0x55, 0x31, 0x7E).Concat(Enumerable.Repeat(1u, 10)).ToArray();
            Pattern(1, 10417, 0, 0, rgdw);
            OODigChannel uart = Interpreter(frm, TIntType.UART, 0);
            Single(frm);
            string sz = string.Join(" ", App.Ui(() => Words(uart)));
            Assert.Contains("h55[U] h31[1] h7E", sz);
        }
        finally { Pattern(0, 1, 0, 0); Close(frm); }
    }

    [Fact]
    public void EdgeTriggerOnDio0PutsTheEdgeAtTheTriggerPosition()
    {
        FrmAna frm = Open();
        try
        {
            // a 1 kHz square wave on DIO 0
            Pattern(1, 100, 500, 500);
            AddSignals(frm, 0);
            OODigChannel ch0 = App.Ui(() => frm.ctrl.Channels.rgChannels[0]);
            App.Ui(() =>
            {
                frm.ctrl.Trigger.Mode.Index = 0;
                frm.ctrl.Trigger.Source.Index = 0;
            });
            // Rising Edge (R), then Falling Edge (F), from the document's trigger menu on the selected row
            foreach (int it in new[] { 3, 4 })
            {
                App.Ui(() =>
                {
                    ch0.Selected = true;
                    ContextMenuStrip ctx = frm.mags.plotMain.ctxTrigger;
                    Call(frm.mags.plotMain, "OnCtxTriggerItimeClicked", ctx, new ToolStripItemClickedEventArgs(ctx.Items[it]));
                });
                Assert.Equal(it, App.Ui(() => frm.ctrl.Channels.Triggers[0]));
                Single(frm);
                int t = App.Ui(() => frm.ctrl.Buffers.pdat->countSamples - frm.ctrl.Buffers.pdat->trigSample);
                uint v = it == 3 ? 1u : 0u;
                Assert.Equal(v, App.Ui(() => Value(ch0, t)));
                Assert.Equal(1 - v, App.Ui(() => Value(ch0, t - 1)));
                Assert.Equal(0.0, App.Ui(() => frm.mags.view.TimeOfSample(t)), 9);
            }
            // the position moves the captured window: the first sample shown is 5 ms before it
            App.Ui(() => frm.ctrl.Channels.TimePosition.Value = 0.002);
            Single(frm);
            Assert.Equal(-0.003, App.Ui(() =>
            {
                double hz, zoom, vf, vr; int sc, sf, sr;
                frm.mags.view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &sf, &sr);
                return frm.mags.view.TimeOfSample(sf);
            }), 4);
            App.Ui(() => frm.ctrl.Channels.TimePosition.Value = 0);
            // Normal waits for a trigger that never comes (DIO 0 held low), None takes the capture at once
            Sio(1, 0);
            App.Ui(() => App.Field<OOBtn>(frm.ucTrigger, "btnSingle").PerformClick());
            App.Wait(500);
            Assert.Equal("Armed", App.Ui(() => frm.ctrl.State.Text));
            App.Ui(() => frm.ctrl.Trigger.Mode.Index = 2);
            Assert.True(App.WaitFor(() => frm.ctrl.State.Text == "Done", 5000), "None did not complete");
            Assert.Equal("Trigger Mode is None", App.Ui(() => App.Field<Button>(frm.ucTrigger, "btnTrigger").Text));
            App.Ui(() => frm.ctrl.Trigger.Mode.Index = 0);
            // the trigger dialog sets every pin at once; OK writes them and the button tells them
            App.Ui(() =>
            {
                using (FrmAnaTrigger dlg = new FrmAnaTrigger(frm.ctrl.Channels))
                {
                    dlg.Show();
                    App.Field<ComboBox>(dlg, "cboSetAll").SelectedIndex = 5;
                    App.Field<Button>(dlg, "btnClear").PerformClick();
                    App.Field<Button>(dlg, "btnOk").PerformClick();
                    dlg.Close();
                }
            });
            Assert.Equal(5, App.Ui(() => frm.ctrl.Channels.Triggers[0]));
            Assert.Equal("Trigger: DIO0=Edge", App.Ui(() => App.Field<Button>(frm.ucTrigger, "btnTrigger").Text));
        }
        finally { Pattern(0, 1, 0, 0); Sio(0, 0); Close(frm); }
    }

    [Fact]
    public void KeptPageAndCaptureHistoryKeepEarlierCaptures()
    {
        FrmAna frm = Open();
        try
        {
            Pattern(0, 1, 0, 0);
            AddSignals(frm, 0);
            OODigChannel ch0 = App.Ui(() => frm.ctrl.Channels.rgChannels[0]);
            Sio(1, 1);
            Single(frm);
            double iFirst = App.Ui(() => frm.ctrl.Buffers.Max);
            App.Ui(() => App.Field<OOBtn>(frm.ucTrigger, "btnAddTab").PerformClick());
            Assert.Equal(2, App.Ui(() => frm.ucPages.TabCount));
            Assert.True(App.Ui(() => frm.ucPages.Visible));
            Sio(1, 0);
            double tb = App.Ui(() => frm.ctrl.Channels.TimeBase.Value);
            App.Ui(() => frm.ctrl.Channels.TimeBase.Value = tb * 2);
            Single(frm);
            Assert.Equal(0u, App.Ui(() => Value(ch0, 10)));
            // the kept page shows the first capture with its time base, the buffer tab the last one
            App.Ui(() => frm.ucPages.SelectedIndex = 1);
            Assert.Equal(1u, App.Ui(() => Value(ch0, 10)));
            Assert.Equal(tb, App.Ui(() => frm.ctrl.Channels.TimeBase.Value));
            App.Ui(() => frm.ucPages.SelectedIndex = 0);
            Assert.Equal(0u, App.Ui(() => Value(ch0, 10)));
            Assert.Equal(tb * 2, App.Ui(() => frm.ctrl.Channels.TimeBase.Value));
            // the history holds both captures
            Assert.Equal(iFirst + 1, App.Ui(() => frm.ctrl.Buffers.Max));
            App.Ui(() => frm.ctrl.Buffers.Index = (int)iFirst);
            Assert.Equal(1u, App.Ui(() => Value(ch0, 10)));
        }
        finally { Sio(0, 0); Close(frm); }
    }

    [Fact]
    public void DataAndEventsViewsAndZoomWindowShowTheCapture()
    {
        FrmAna frm = Open();
        try
        {
            Pattern(1, 100, 500, 500);
            AddSignals(frm, 0);
            OODigChannel ch0 = App.Ui(() => frm.ctrl.Channels.rgChannels[0]);
            Single(frm);
            App.Ui(() => frm.tsToolbar.btnData.PerformClick());
            App.Ui(() => frm.tsToolbar.btnEvents.PerformClick());
            App.Wait(300);
            DataGridView dgvData = App.Ui(() => ((UCAnaPlotData)frm.mags.magData.ucDock).ucData.dgv);
            int sf = 0, sr = 0;
            App.Ui(() =>
            {
                double hz, zoom, vf, vr; int sc, f, r;
                frm.mags.view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &f, &r);
                sf = f; sr = r;
            });
            Assert.Equal(sr, App.Ui(() => dgvData.RowCount));
            for (int i = 0; i < sr; i += 97)
                Assert.Equal(App.Ui(() => Value(ch0, sf + i).ToString()), App.Ui(() => dgvData.Rows[i].Cells[2].Value.ToString()));
            // 10 ms of a 1 kHz square: about 20 edges, rising and falling in turn
            DataGridView dgvEvents = App.Ui(() => ((UCAnaPlotEvents)frm.mags.magEvents.ucDock).ucData.dgv);
            int c = App.Ui(() => dgvEvents.RowCount);
            Assert.InRange(c, 18, 22);
            Assert.NotEqual(App.Ui(() => dgvEvents.Rows[0].Cells[3].Value), App.Ui(() => dgvEvents.Rows[1].Cells[3].Value));

            // a zoom window shows a tenth of the main view
            App.Ui(() => frm.tsToolbar.btnZoom.PerformClick());
            Assert.Equal(1, App.Ui(() => frm.zooms.Count));
            FrmAnaZoom zoom = App.Ui(() => frm.zooms[0]);
            Assert.Equal("Logic 1 - Zoom1", App.Ui(() => zoom.Text));
            int srZoom = App.Ui(() =>
            {
                double hz, zoomf, vf, vr; int sc, f, r;
                zoom.mags.view.DataInfo(&hz, &zoomf, &vf, &vr, &sc, &f, &r);
                return r;
            });
            Assert.InRange(srZoom, sr / 10 - 3, sr / 10 + 3);
            App.Ui(() => zoom.Close());
            Assert.Equal(0, App.Ui(() => frm.zooms.Count));
        }
        finally { Pattern(0, 1, 0, 0); Close(frm); }
    }

    [Fact]
    public void ClosedWindowReopensWithItsSignalsAndCapture()
    {
        FrmAna frm = Open();
        App.Ui(() =>
        {
            frm.ctrl.Channels.Insert(-1, 2);
            frm.ctrl.Channels.Add(TIntType.UART, "Rx");
            frm.ctrl.Channels.rgChannels[1].Pins[0].Pin = 5;
        });
        Pattern(0, 1, 0, 0);
        Sio(4, 4);
        Single(frm);
        Sio(0, 0);
        Close(frm);
        frm = (FrmAna)App.Open("Logic");
        try
        {
            Assert.Equal(2, App.Ui(() => frm.ctrl.Channels.Count));
            Assert.Equal("DIO 2", App.Ui(() => frm.ctrl.Channels.rgChannels[0].Name));
            Assert.Equal(2, App.Ui(() => frm.ctrl.Channels.rgChannels[0].Pin));
            Assert.Equal("Rx", App.Ui(() => frm.ctrl.Channels.rgChannels[1].Name));
            Assert.Equal(TIntType.UART, App.Ui(() => frm.ctrl.Channels.rgChannels[1].IntType));
            Assert.Equal(5, App.Ui(() => frm.ctrl.Channels.rgChannels[1].Pins[0].Pin));
            // and with the last capture
            Assert.Equal(1u, App.Ui(() => Value(frm.ctrl.Channels.rgChannels[0], 10)));
            Close(frm);
            // asked to start from the default settings, the next window has no signals
            App.Ui(() => Utils.cfgLast.Set("ana.load.default", true));
            frm = (FrmAna)App.Open("Logic");
            Assert.Equal(0, App.Ui(() => frm.ctrl.Channels.Count));
        }
        finally
        {
            App.Ui(() => Utils.cfgLast.Set("ana.load.default", false));
            Close(frm);
        }
    }

    [Fact]
    public void OptionsButtonOpensThePagesAndASignalColourReachesTheDocument()
    {
        FrmAna frm = Open();
        AddSignals(frm, 0);
        try
        {
            App.Main.BeginInvoke(new Action(() => frm.tsToolbar.btnOptions.PerformClick()));
            Assert.True(App.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "Logic - Options" && f.Visible), 3000), "no options");
            App.Ui(() =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().First(f => f.Text == "Logic - Options");
                // the Signals page, as its grid sets it: the pin's colour, and the document's row
                PropertyGrid pgd = dlg.Controls.OfType<TabControl>().First().TabPages[4].Controls.OfType<PropertyGrid>().First();
                Assert.IsType<OODigColors>(pgd.SelectedObject);
                System.ComponentModel.TypeDescriptor.GetProperties(pgd.SelectedObject, new Attribute[0])["DIO 0 background"].SetValue(pgd.SelectedObject, System.Drawing.Color.Khaki);
                Assert.Equal(System.Drawing.Color.Khaki, frm.ctrl.Channels.rgChannels[0].BackColor);
                Assert.Equal(System.Drawing.Color.Khaki, frm.mags.plotMain.dgv.Rows[1].DefaultCellStyle.BackColor);
                ((Button)dlg.AcceptButton).PerformClick();
            });
            Assert.True(App.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.Text == "Logic - Options"), 3000), "the options stay open");
        }
        finally { Close(frm); }
    }

    [Fact]
    public void ExportWritesTheCapturedSamplesOfASignalAndABus()
    {
        FrmAna frm = Open();
        string szFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ana-export-" + Guid.NewGuid().ToString("N") + ".csv");
        try
        {
            // a 1 kHz clock on DIO 0, DIO 1..3 held at 101: the bus of DIO 0..3 reads 10 and 11 in turn
            Pattern(1, 100, 500, 500);
            Sio(0xE, 0xA);
            AddSignals(frm, 0);
            OODigChannel ch0 = App.Ui(() => frm.ctrl.Channels.rgChannels[0]);
            OODigChannel bus = App.Ui(() =>
            {
                OODigChannel b = frm.ctrl.Channels.InsertBus(-1);
                for (int l = 0; l < 4; l++) b.Insert(-1, l);
                b.DoPinNames();
                frm.ctrl.Channels.DoEventConfig();
                return b;
            });
            Single(frm);
            // the save dialog opens modal; its loop runs these steps, as the user names the file
            IAsyncResult ar = App.Main.BeginInvoke(new Action(() => Call(frm, "btnExport_Click", null, EventArgs.Empty)));
            Assert.True(App.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "DialogForm" && f.Visible), 5000), "no save dialog");
            App.Ui(() =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "DialogForm");
                dlg.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = szFile;
                dlg.Controls.OfType<Button>().First(c => c.Text == "Save").PerformClick();
            });
            App.Main.EndInvoke(ar);
            string[] rgsz = System.IO.File.ReadAllLines(szFile).Where(sz => !sz.StartsWith("#")).ToArray();
            Assert.Equal("Time (s),DIO 0,Bus 0", rgsz[0]);
            int sf = 0, sr = 0;
            App.Ui(() =>
            {
                double hz, zoom, vf, vr; int sc, f, r;
                frm.mags.view.DataInfo(&hz, &zoom, &vf, &vr, &sc, &f, &r);
                sf = f; sr = r;
            });
            Assert.Equal(sr, rgsz.Length - 1);
            for (int i = 0; i < sr; i++)
                Assert.Equal(App.Ui(() => Value(ch0, sf + i) + "," + Value(bus, sf + i)), rgsz[i + 1].Substring(rgsz[i + 1].IndexOf(',') + 1));
            Assert.Equal(new[] { "0,10", "1,11" }, rgsz.Skip(1).Select(sz => sz.Substring(sz.IndexOf(',') + 1)).Distinct().OrderBy(sz => sz));
        }
        finally { Pattern(0, 1, 0, 0); Sio(0, 0); Close(frm); System.IO.File.Delete(szFile); }
    }

    [Fact]
    public void ReducedSaveKeepsTheSelectedCaptureOfAWrappedHistory()
    {
        FrmAna frm = Open();
        AppSettings cfg = new AppSettings(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config"));
        int c = App.Ui(() => frm.ctrl.Buffers.Count);
        try
        {
            Pattern(0, 1, 0, 0);
            AddSignals(frm, 0);
            App.Ui(() => frm.ctrl.Buffers.Count = 2);
            foreach (uint v in new uint[] { 1, 0, 1 })
            {
                Sio(1, v);
                Single(frm);
            }
            // two pages kept: the oldest, the second capture, is selected and saved Reduced
            App.Ui(() => frm.ctrl.Buffers.Index = 0);
            Assert.Equal(0u, App.Ui(() => Value(frm.ctrl.Channels.rgChannels[0], 10)));
            cfg.SaveData = 1;
            App.Ui(() => frm.SaveSettings(cfg));
            App.Ui(() => frm.ctrl.Buffers.Index = 1);
            App.Ui(() => frm.LoadSettings(cfg));
            Assert.Equal(0u, App.Ui(() => Value(frm.ctrl.Channels.rgChannels[0], 10)));
        }
        finally { Sio(0, 0); App.Ui(() => frm.ctrl.Buffers.Count = c); cfg.Close(); Close(frm); }
    }
}
