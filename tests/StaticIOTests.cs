/*
 * Drives the static I/O window and checks the result on the demo device. Each test opens the
 * window with Open and changes controls on the UI thread through App.Ui, sometimes firing private
 * mouse handlers by reflection. It then reads the device's input word with Pins, or the byte a
 * panel shows with Shown. View modes and bit control kinds outlive the window, so tests that
 * change them set them back in finally blocks, leaving later tests with bit panels. BitRules
 * checks the Utils bit helpers alone, with no window open.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The static I/O window: opened from the main window, its bit, 7-segment and slider views driven
/// as the user drives them, and the pins read on the demo device's logic inputs.
/// </summary>
public class StaticIOTests
{
    /* ---- helpers ---- */

    static FrmSio Open() { return (FrmSio)App.Open("Static I/O"); }

    /// <summary>
    /// Closes on the UI thread, like every other touch of a form in these tests.
    /// </summary>
    static void Close(FrmSio frm) { App.Ui(() => frm.Close()); }

    /// <summary>
    /// Invokes a method by name, public or not, so a test can fire a control's private mouse
    /// handler as a click would; for an unknown name GetMethod returns null and the Invoke call
    /// throws NullReferenceException.
    /// </summary>
    static object Call(object o, string szMethod, params object[] rg)
    {
        return o.GetType().GetMethod(szMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, rg);
    }

    /// <summary>
    /// A single left click at (x, y) with no wheel delta.
    /// </summary>
    static MouseEventArgs Left(int x, int y) { return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0); }

    /// <summary>The bit control of DIO pin on its byte's bit panel (the panel shows bit 7 first).</summary>
    static UCSDIOBitCtrl Bit(FrmSio frm, int pin)
    {
        // Each byte of pins has its own panel, so pin 10 is on panel 10 / 8 = 1 at index 7 - 10 %
        // 8 = 5, since the array runs from bit 7 down.
        UCSDIOChannelBits bits = (UCSDIOChannelBits)frm.rgctl[pin / 8];
        return App.Field<UCSDIOBitCtrl[]>(bits, "rgpBitCtrls")[7 - pin % 8];
    }

    /// <summary>
    /// Reads the demo device's input word at its current time, where bit n is DIO n.
    /// </summary>
    static uint Pins() { return App.Ui(() => DemoDevice.DigitalIn(DemoDevice.Now)); }

    /// <summary>Lets the read timer run, then gives the input byte the bit panel of byte k shows.</summary>
    static byte Shown(FrmSio frm, int k)
    {
        // The wait lets the window's read timer refresh the panel before its value is taken.
        App.Wait(250);
        return App.Ui(() => ((UCSDIOChannelBits)frm.rgctl[k]).BIValue());
    }

    /* ---- jobs ---- */

    [Fact]
    public void OpenShowsOnePanelPerByteAndKeepsTheViews()
    {
        FrmSio frm = Open();
        Assert.StartsWith("Static I/O ", App.Ui(() => frm.Text));
        // 16 pins give two byte panels.
        Assert.Equal(2, App.Ui(() => frm.rgctl.Length));       // 16 pins
        Assert.Contains(App.Ui(() => OOControl.ctxWindows.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList()), s => s.StartsWith("Static I/O"));
        // A per-byte view mode and a per-bit control kind are both changed, so the reopen below
        // can check that each is kept.
        App.Ui(() => { frm.SetMode(1, FrmSio.kSlider); Bit(frm, 2).SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl0Z1); });
        Close(frm);

        frm = Open();
        try
        {
            Assert.IsType<UCSDIOChannelSlider>(App.Ui(() => frm.rgctl[1]));
            Assert.Equal((int)FDIOCTRLTPECONSTS.ctrl0Z1, App.Ui(() => Bit(frm, 2).LCtrlType()));
        }
        finally
        {
            // Both bytes go back to bit panels because the mode outlives the window and later
            // tests index into bit panels.
            App.Ui(() => { frm.SetMode(1, FrmSio.kBits); frm.SetMode(0, FrmSio.kBits); });
            Close(frm);
        }
    }

    [Fact]
    public void SwitchesDriveThePinsAndLedsShowThePatternGenerator()
    {
        FrmSio frm = Open();
        FrmPat pat = (FrmPat)App.Open("Patterns");
        try
        {
            // Values for pins 0 to 7: pins 0, 2 and 7 are set, so the low byte is 0x01 + 0x04 +
            // 0x80 = 0x85.
            int[] rgv = { 1, 0, 1, 0, 0, 0, 0, 1 };
            App.Ui(() =>
            {
                for (int pin = 0; pin < 8; pin++)
                {
                    Bit(frm, pin).SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl01);
                    Bit(frm, pin).SetBitOValue(rgv[pin], true);
                }
            });
            // With push-pull switches, the driven levels read back both on the device inputs and
            // on byte 0's panel.
            Assert.Equal(0x85u, Pins() & 0xFF);
            Assert.Equal(0x85, Shown(frm, 0));

            // a click on the upper half of DIO 1's switch turns it to 1
            App.Ui(() => Call(App.Field<Control>(Bit(frm, 1), "pUCOutput"), "UCSDIOSwitch_MouseDown", null, Left(20, 2)));
            // Pin 1 joins the pattern: 0x85 | 0x02 = 0x87.
            Assert.Equal(0x87u, Pins() & 0xFF);

            // LEDs on DIO 8-15 read what the pattern generator drives there
            App.Ui(() =>
            {
                // The pattern channel is inserted for DIO 9, which is bit 1 of byte 1, so panel 1
                // shows 0x02 once the generator runs.
                OOPatChannel ch = (OOPatChannel)pat.ctrl.Channels.Insert(-1, 9);
                ch.PatValue.Text = "1";
                pat.ctrl.Run();
            });
            Assert.True(App.WaitFor(() => pat.ctrl.State.Text == "Running", 2000));
            Assert.Equal(0x02, Shown(frm, 1));
        }
        finally
        {
            // Stopping the generator and clearing its channels leaves DIO 9 undriven for other
            // tests.
            App.Ui(() => { pat.ctrl.Stop(true); pat.ctrl.Channels.Clear(); });
            App.Ui(() => pat.Close());
            Close(frm);
        }
    }

    [Fact]
    public void RestoredSwitchesLeaveZUndrivenAndDriveAsShown()
    {
        FrmSio frm = Open();
        App.Ui(() =>
        {
            // Pin 7 becomes a three-state switch and pin 0 a push-pull switch; the close and
            // reopen then show how each comes back.
            Bit(frm, 7).SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl0Z1);
            Bit(frm, 0).SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl01);
        });
        Close(frm);

        frm = Open();
        try
        {
            Assert.Equal(2, App.Ui(() => App.Field<int>(App.Field<Control>(Bit(frm, 7), "pUCOutput"), "m_lOValue")));   // Z
            // In the output-enable mask, bit n is DIO n. Masking with 0x81 keeps pins 0 and 7:
            // only pin 0 is driven, and pin 7's Z leaves its bit clear.
            Assert.Equal(0x01u, App.Ui(() => (uint)frm.ctrl.OE.Value) & 0x81);
            App.Ui(() => Call(App.Field<Control>(Bit(frm, 0), "pUCOutput"), "UCSDIOSwitch_MouseDown", null, Left(20, 2)));
            // Clicking pin 0 to 1 changes its level but not the enable mask.
            Assert.Equal(0x01u, App.Ui(() => (uint)frm.ctrl.OE.Value) & 0x81);
            Assert.Equal(1u, Pins() & 1);
        }
        finally
        {
            // Kind 0 is set back on both bits because the kinds are kept across windows.
            App.Ui(() => { Bit(frm, 7).SetCtrlType(0); Bit(frm, 0).SetCtrlType(0); });
            Close(frm);
        }
    }

    [Fact]
    public void PushButtonReadsOneOnlyWhilePressed()
    {
        FrmSio frm = Open();
        try
        {
            // Pin 8 is bit 0 of byte 1's panel and bit 8 of the input word.
            App.Ui(() => Bit(frm, 8).SetCtrlType((int)FDIOCTRLTPECONSTS.ctrlPushBut));
            Control btn = App.Ui(() => App.Field<Control>(Bit(frm, 8), "pUCOutput"));
            // Press and release are fired separately so the pin can be read between them.
            App.Ui(() => Call(btn, "UCSDIOPushButton_MouseDown", btn, Left(5, 5)));
            Assert.Equal(1u, (Pins() >> 8) & 1);
            App.Ui(() => Call(btn, "UCSDIOPushButton_MouseUp", btn, Left(5, 5)));
            Assert.Equal(0u, (Pins() >> 8) & 1);
        }
        finally
        {
            Close(frm);
        }
    }

    [Fact]
    public void SliderWritesTheByteThatTheSevenSegmentViewShows()
    {
        FrmSio frm = Open();
        try
        {
            App.Ui(() => frm.SetMode(1, FrmSio.kSlider));
            // Reaches byte 1's slider through its private field.
            UCSDIOSlider sld = App.Ui(() => App.Field<UCSDIOSlider>(frm.rgctl[1], "m_pUCSDIOSlider"));
            App.Ui(() =>
            {
                // LValue2X maps a byte value to the slider's x position, so a press there sets the
                // byte to 0x5B, seen on pins 8 to 15 as (Pins() >> 8) & 0xFF.
                int x = (int)Call(sld, "LValue2X", 0x5B);
                Call(sld, "UCSDIOSlider_MouseDown", sld, Left(x, 5));
            });
            Assert.Equal(0x5Bu, (Pins() >> 8) & 0xFF);

            App.Ui(() => frm.SetMode(1, FrmSio.k7Seg));
            // The 7-segment view reads its byte on the timer, so the test waits before checking
            // it.
            App.Wait(250);
            UCSDIOChannel7SegDisplay seg = App.Ui(() => (UCSDIOChannel7SegDisplay)frm.rgctl[1]);
            Assert.Equal(0x5B, App.Ui(() => seg.BValue()));            // the digit 2: a b d e g
            UCSDIO7SegDisplay disp = App.Ui(() => App.Field<UCSDIO7SegDisplay>(seg, "m_pUCSDIO7SegDisplay"));
            // The display control holds 8 child controls.
            Assert.Equal(8, App.Ui(() => disp.Controls.Count));
        }
        finally
        {
            // Back to bit panels, which the other tests expect.
            App.Ui(() => frm.SetMode(1, FrmSio.kBits));
            Close(frm);
        }
    }

    /* ---- rules ---- */

    [Fact]
    public void BitRules()
    {
        // LGetBit(value, n) gives bit n of value; 0x80 has only bit 7 set.
        Assert.Equal(1, Utils.LGetBit(0x80, 7));
        Assert.Equal(0, Utils.LGetBit(0x80, 6));
        // DWSetBit(value, bit value, n): setting bit 0 of 0x80 gives 0x81, and clearing bit 7 of
        // 0x81 gives 0x01.
        Assert.Equal(0x81u, Utils.DWSetBit(0x80, 1, 0));
        Assert.Equal(0x01u, Utils.DWSetBit(0x81, 0, 7));
        // switch value (0, 1, Z=2) carried from one output kind (0 PP, 1 OD, 2 OS, 3 TS) to another
        Assert.Equal(2, Utils.LReplaceValueOnOutputChange(3, 3, 2));
        // The arguments are the old kind, the new kind and the switch value, as the pairs here
        // show.
        Assert.Equal(1, Utils.LReplaceValueOnOutputChange(1, 0, 2));   // released open drain reads high
        Assert.Equal(0, Utils.LReplaceValueOnOutputChange(2, 0, 2));   // released open source reads low
        Assert.Equal(-1, Utils.LReplaceValueOnOutputChange(3, 0, 2));  // a floating Z has no push-pull level
        Assert.Equal(2, Utils.LReplaceValueOnOutputChange(0, 1, 1));   // open drain cannot drive 1
        Assert.Equal(2, Utils.LReplaceValueOnOutputChange(0, 2, 0));   // open source cannot drive 0
    }

    [Fact]
    public void SwitchAtZLeavesThePinUndriven()
    {
        FrmSio frm = Open();
        try
        {
            App.Ui(() =>
            {
                // A three-state switch at 1 drives the pin, so enable bit 8 (1 << 3) is set and
                // the pin reads 1.
                Bit(frm, 3).SetCtrlType((int)FDIOCTRLTPECONSTS.ctrl0Z1);
                Bit(frm, 3).SetBitOValue(1, true);
            });
            Assert.Equal(1u, (Pins() >> 3) & 1);
            Assert.Equal(8u, App.Ui(() => (uint)frm.ctrl.OE.Value) & 8);
            // Value 2 is Z: the enable bit clears and the undriven pin reads 0 on the demo device.
            App.Ui(() => Bit(frm, 3).SetBitOValue(2, true));
            Assert.Equal(0u, App.Ui(() => (uint)frm.ctrl.OE.Value) & 8);
            Assert.Equal(0u, (Pins() >> 3) & 1);
        }
        finally
        {
            Close(frm);
        }
    }
}
