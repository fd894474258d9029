/*
 * Drives the shared main window through its non-public handlers, found by reflection, and checks
 * what a user would see: the windows restored, message boxes, grid values, status text and the
 * files written. A handler that shows a modal window is posted with BeginInvoke. The test thread
 * then waits for that window among the open forms, acts on it through App.Ui, closes it and calls
 * EndInvoke on the posted call. All tests share the one main window and Utils.cfgLast. Most of
 * them therefore start and end by closing every instrument window, and they put back any option or
 * device setting they change.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

/// <summary>
/// The main window's own jobs: workspace and last session, options, help in the browser,
/// feedback, updates, device manager, device settings, trigger board and calibration.
/// </summary>
public class MainWindowTests
{
    /* ---- helpers ---- */

    /// <summary>Calls a handler of o that the user's input would run.</summary>
    static object Call(object o, string szName, params object[] rg)
    {
        // Walks from the runtime type up through its bases, because DeclaredOnly looks at one
        // type's own members only; a private handler declared on a base class is found this way.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.MethodInfo mi = t.GetMethod(szName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            // The match nearest the runtime type wins. The arguments must fit the handler's
            // parameters in number and type, or Invoke throws.
            if (mi != null) return mi.Invoke(o, rg);
        }
        // Reached only when no type in the chain declares the name, so a renamed handler fails the
        // test here.
        throw new MissingMethodException(szName);
    }

    static Form Find(string szType)
    {
        // Only visible forms count, matched on the short type name. With several visible forms of
        // that type, the first in OpenForms is returned.
        return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == szType && f.Visible);
    }

    /// <summary>
    /// Starts a on the UI thread, waits for the modal window of type szType it opens, runs
    /// check on it there, and closes it.
    /// </summary>
    static void Modal(Action a, string szType, Action<Form> check)
    {
        // Posted rather than invoked, since the modal window's own loop keeps the UI thread inside
        // a until the window closes; the test thread stays free to look for it.
        IAsyncResult ar = App.Main.BeginInvoke(a);
        Assert.True(App.WaitFor(() => Find(szType) != null, 10000), szType + " did not open");
        // Closing the window ends its loop so that a returns; EndInvoke then waits for that and
        // rethrows anything a threw.
        App.Ui(() => { Form f = Find(szType); check(f); f.Close(); });
        App.Main.EndInvoke(ar);
    }

    static string Temp(string szExt)
    {
        // A fresh GUID name keeps repeated runs from sharing a file. Callers that pass an empty
        // szExt use the path as a folder.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + szExt);
    }

    static OOInstItems Items { get { return App.Field<OOInstItems>(App.Main, "Items"); } }

    /// <summary>
    /// Flattens every item's rgfrm keys into one array of instrument windows, read on the UI
    /// thread.
    /// </summary>
    static Form[] Windows() { return App.Ui(() => Items.rgItem.SelectMany(i => i.rgfrm.Keys).ToArray()); }

    /// <summary>
    /// CloseAll must report success, so a test never starts on windows left by another.
    /// </summary>
    static void CloseAll() { App.Ui(() => Assert.True(Items.CloseAll())); }

    static void Drop(string szFile)
    {
        // The same data a file dropped from the shell carries: the FileDrop format holding an
        // array of one path.
        DataObject d = new DataObject(DataFormats.FileDrop, new string[] { szFile });
        // The zeros are the key state and the drop position; copy is passed as both the allowed
        // and the chosen effect.
        Call(App.Main, "FrmMain2_DragDrop", App.Main, new DragEventArgs(d, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
    }

    /* ---- workspace and last session ---- */

    [Fact]
    public void WorkspaceBringsBackScopeWavegenAndLogicWithTheirSettings()
    {
        CloseAll();
        FrmOsc2 osc = (FrmOsc2)App.Open("Scope");
        App.Open("Wavegen");
        // A window whose settings take a key of their own, as most instruments' do.
        Form ana = App.Open("Logic");
        // The raw range value 20 is read back as text after the workspace comes back.
        App.Ui(() => App.Field<OOScopeControl>(osc, "pModel").pChannels[0].Range.Value = 20);
        App.Ui(() => ana.Size = new System.Drawing.Size(640, 480));
        string sz = Temp(".dwfwork");
        // Passes only if SaveWorkspace reports success.
        Assert.True(App.Ui(() => App.Main.SaveWorkspace(sz, 2)));
        CloseAll();
        // The last settings differ from the workspace's.
        App.Ui(() => { Utils.cfgLast.RemoveKeys("osc."); Utils.cfgLast.RemoveKeys("ana."); });

        App.Ui(() => Drop(sz));
        Form[] rgfrm = Windows();
        // Sorting the titles makes the check independent of the order of restoring. Each title
        // ends in 1 because no earlier window remains.
        Assert.Equal(new[] { "Logic 1", "Scope 1", "Wavegen 1" }, rgfrm.Select(f => f.Text).OrderBy(s => s).ToArray());
        osc = (FrmOsc2)rgfrm.First(f => f is FrmOsc2);
        Assert.Equal("2 V/div", App.Ui(() => App.Field<OOScopeControl>(osc, "pModel").pChannels[0].Range.Text));
        Assert.Equal(new System.Drawing.Size(640, 480), App.Ui(() => rgfrm.First(f => f is FrmAna).Size));

        // Opening it again replaces the windows rather than adding to them.
        App.Ui(() => App.Main.OpenWorkspace(sz));
        // Three windows after a second load of the same file, not six.
        Assert.Equal(3, Windows().Length);
        CloseAll();
    }

    [Fact]
    public void FileThatIsNoWorkspaceIsRefused()
    {
        CloseAll();
        App.Open("Wavegen");
        string sz = Temp(".txt");
        File.WriteAllText(sz, "not a workspace");
        // A text file with another extension must bring a box titled Warning, which Modal closes
        // after the check.
        Modal(() => Drop(sz), "MessageBoxForm", f => Assert.Equal("Warning", f.Text));
        // The present windows stay.
        Assert.Single(Windows());
        CloseAll();
    }

    [Fact]
    public void LastSessionListsTheOpenWindowsForTheNextStart()
    {
        CloseAll();
        App.Open("Scope");
        App.Open("Wavegen");
        // Saved while the windows are open. The assertion after CloseAll shows that closing them
        // leaves main.windows as it was.
        App.Ui(() => Items.SaveSettings(Utils.cfgLast, false));
        CloseAll();
        // The list holds instrument names without instance numbers.
        Assert.Equal(new[] { "Scope", "Wavegen" }, App.Ui(() => Utils.cfgLast.GetArray("main.windows")));
        // Loading from the same config reopens one window per name, numbered from 1 again.
        App.Ui(() => Items.LoadSettings(Utils.cfgLast, false));
        Assert.Equal(new[] { "Scope 1", "Wavegen 1" }, Windows().Select(f => f.Text).OrderBy(s => s).ToArray());
        CloseAll();
    }

    /* ---- device manager, device settings, trigger board ---- */

    [Fact]
    public void DeviceManagerListsClosesAndOpensTheDemoDevice()
    {
        CloseAll();
        FrmOsc2 osc = (FrmOsc2)App.Open("Scope");
        OOScopeControl m = App.Field<OOScopeControl>(osc, "pModel");
        // The scope is left running, so closing the device must stop it; that is checked after the
        // dialog.
        App.Ui(() => m.Run());
        Modal(() => Call(App.Main, "mnuDevice_Click", null, EventArgs.Empty), "FrmDeviceManager", f =>
        {
            ListView lvw = App.Field<ListView>(f, "lvw");
            // The first row must read Demo, DEMO0001 and Open across its sub-items.
            Assert.Equal(new[] { "Demo", "DEMO0001", "Open" }, lvw.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text).ToArray());
            App.Field<Button>(f, "btnClose").PerformClick();
            // After Close, the same row reads Free and the calibration button is disabled.
            Assert.Equal("Free", lvw.Items[0].SubItems[2].Text);
            Assert.False(App.Field<Button>(f, "btnCalib").Enabled);
        });
        Assert.Equal("Not Connected", App.Ui(() => App.Field<ToolStripStatusLabel>(App.Main, "lblSts").Text));
        // Polled for up to five seconds rather than checked at once.
        Assert.True(App.WaitFor(() => !m.IsRunning, 5000), "the scope still runs");
        Modal(() => Call(App.Main, "mnuDevice_Click", null, EventArgs.Empty), "FrmDeviceManager", f =>
        {
            App.Field<Button>(f, "btnOpen").PerformClick();
            Assert.Equal("Open", App.Field<ListView>(f, "lvw").Items[0].SubItems[2].Text);
        });
        // Only the start of the status text is checked, so whatever follows the device name does
        // not matter.
        App.Ui(() => Assert.StartsWith("Connected to Demo", App.Field<ToolStripStatusLabel>(App.Main, "lblSts").Text));
        CloseAll();
    }

    [Fact]
    public void DeviceSettingsAreAppliedAndShownAgain()
    {
        // Edits the grid's object directly and applies it. The second opening must show the
        // applied values, then sets Watchdog back on and T1 back to Input for later tests.
        Modal(() => Call(App.Main, "mnuDeviceSettings_Click", null, EventArgs.Empty), "FrmSelectTriggers", f =>
        {
            OODvcConfigEE cfg = (OODvcConfigEE)App.Field<PropertyGrid>(f, "pgd").SelectedObject;
            cfg.Watchdog = false;
            cfg.T1 = TTrigPinEE.Oscilloscope;
            App.Field<Button>(f, "btnApply").PerformClick();
        });
        Modal(() => Call(App.Main, "mnuDeviceSettings_Click", null, EventArgs.Empty), "FrmSelectTriggers", f =>
        {
            OODvcConfigEE cfg = (OODvcConfigEE)App.Field<PropertyGrid>(f, "pgd").SelectedObject;
            Assert.False(cfg.Watchdog);
            Assert.Equal(TTrigPinEE.Oscilloscope, cfg.T1);
            cfg.Watchdog = true;
            cfg.T1 = TTrigPinEE.Input;
            App.Field<Button>(f, "btnApply").PerformClick();
        });
    }

    /// <summary>Opens the device settings through the menu's handler, runs a on them, and closes them.</summary>
    static void Settings(Action<Form> a)
    {
        // Unlike Modal, a runs on the test thread, because Pick posts clicks and waits for the
        // drop-down. Waiting like that inside App.Ui would block the UI thread that must open it.
        IAsyncResult ar = App.Main.BeginInvoke((Action)(() => Call(App.Main, "mnuDeviceSettings_Click", null, EventArgs.Empty)));
        Assert.True(App.WaitFor(() => Find("FrmSelectTriggers") != null, 10000), "FrmSelectTriggers did not open");
        Form f = App.Ui(() => Find("FrmSelectTriggers"));
        a(f);
        // Closing the dialog ends the modal loop the posted handler runs in, so EndInvoke returns.
        App.Ui(() => f.Close());
        App.Main.EndInvoke(ar);
    }

    /// <summary>
    /// Picks szValue in the grid row szLabel as the user does: the row's drop-down button opens the
    /// list, which must hold the keyboard; the value is chosen there and Enter takes it.
    /// </summary>
    static void Pick(Form f, string szLabel, string szValue)
    {
        PropertyGrid pgd = App.Field<PropertyGrid>(f, "pgd");
        Button btn = App.Ui(() =>
        {
            // Selects the sibling row with that label under the current row's parent category.
            pgd.SelectedGridItem = pgd.SelectedGridItem.Parent.GridItems[szLabel];
            // Reaches the button through the private fields property_grid_view, grid_textbox and
            // dropdown_button. A grid whose fields are named otherwise fails here.
            return App.Field<Button>(App.Field<Control>(App.Field<Control>(pgd, "property_grid_view"), "grid_textbox"), "dropdown_button");
        });
        // the list keeps the UI thread in a loop of its own until it closes, and closes on the dialog's own
        // activation or repaint: those the dialog's showing or the last list's closing queued go first
        App.Wait(300);
        // Posted, as the list's loop holds the UI thread until the list closes; the test thread
        // finds the list among the open forms.
        IAsyncResult ar = App.Main.BeginInvoke((Action)btn.PerformClick);
        Assert.True(App.WaitFor(() => Find("PropertyGridDropDown") != null, 5000), szLabel + " did not drop down");
        bool fKeys = App.Ui(() =>
        {
            ListBox lst = (ListBox)Find("PropertyGridDropDown").Controls[0];
            // Focus is read before selecting, so it shows the state the click left.
            bool fFocused = lst.Focused;
            // FindStringExact gives -1 for a value not in the list, which clears the selection
            // instead of picking another entry.
            lst.SelectedIndex = lst.FindStringExact(szValue);
            // OnKeyDown is protected, so Call reaches it by reflection through the ListBox's base
            // types.
            Call(lst, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            return fFocused;
        });
        App.Main.EndInvoke(ar);
        // Asserted only after EndInvoke, so the list is closed and the UI thread is free even when
        // this fails.
        Assert.True(fKeys, szLabel + ": the drop-down list takes no keys");
    }

    [Fact]
    public void DeviceSettingsTakeChangedValuesOnTheSecondOpening()
    {
        // The first opening sets T1 and Watchdog, and the second only T2 and T4. The last read
        // therefore shows whether the first opening's values outlived a second apply.
        Settings(f =>
        {
            Pick(f, "Trigger pin T1", "Oscilloscope");
            Pick(f, "Watchdog", "False");
            App.Ui(() => App.Field<Button>(f, "btnApply").PerformClick());
        });
        Settings(f =>
        {
            Pick(f, "Trigger pin T2", "Analyzer");
            Pick(f, "Trigger pin T4", "Patterns");
            App.Ui(() => App.Field<Button>(f, "btnApply").PerformClick());
        });
        Modal(() => Call(App.Main, "mnuDeviceSettings_Click", null, EventArgs.Empty), "FrmSelectTriggers", f =>
        {
            OODvcConfigEE cfg = (OODvcConfigEE)App.Field<PropertyGrid>(f, "pgd").SelectedObject;
            Assert.Equal(new[] { TTrigPinEE.Oscilloscope, TTrigPinEE.Analyzer, TTrigPinEE.Patterns }, new[] { cfg.T1, cfg.T2, cfg.T4 });
            Assert.False(cfg.Watchdog);
        });
    }

    [Fact]
    public void TriggerBoardStartsScopeArmedOnThePcTrigger()
    {
        CloseAll();
        FrmOsc2 osc = (FrmOsc2)App.Open("Scope");
        OOScopeControl m = App.Field<OOScopeControl>(osc, "pModel");
        string szSource = null, szMode = null;
        App.Ui(() =>
        {
            // The present source and mode are kept and put back at the end. PC source in normal
            // mode makes the single capture wait for that trigger alone.
            szSource = m.pChannels.TriggerChannel.Text;
            szMode = m.pChannels.TriggerMode.Text;
            m.pChannels.TriggerChannel.Text = OOControl.szTSPC;
            m.pChannels.TriggerMode.Text = OOScopeValueTriggerMode.szNormal;
            m.Single();
        });
        // Half a second with no trigger: the scope must still be running, so nothing was captured.
        App.Wait(500);
        Assert.True(App.Ui(() => m.IsRunning), "captured with no trigger");
        // The main window's PC trigger button must then end the single capture within five
        // seconds.
        App.Ui(() => Call(App.Main, "btnTrigPC_Click", null, EventArgs.Empty));
        Assert.True(App.WaitFor(() => !m.IsRunning, 5000), "the PC trigger did not start the capture");
        // the next scope opens with what this one saves on close
        App.Ui(() => { m.pChannels.TriggerChannel.Text = szSource; m.pChannels.TriggerMode.Text = szMode; });
        CloseAll();
    }

    /* ---- calibration ---- */

    static FrmCalib OpenCalib()
    {
        // Shown modeless, so the test thread goes on at once.
        FrmCalib f = App.Ui(() => { FrmCalib frm = new FrmCalib(); frm.Show(); return frm; });
        // The rows arrive after showing. Waiting for at least one keeps Additive from indexing an
        // empty grid.
        Assert.True(App.WaitFor(() => App.Field<DataGridView>(f, "dgvCalib").Rows.Count > 0, 5000), "no parameters");
        return f;
    }

    /// <summary>The additive correction of the first parameter row, as the grid shows it.</summary>
    static DataGridViewCell Additive(FrmCalib f) { return App.Field<DataGridView>(f, "dgvCalib").Rows[0].Cells[0]; }

    /// <summary>
    /// Parsed with Utils.NumberFormat, not the host culture.
    /// </summary>
    static float Value(FrmCalib f) { return float.Parse((string)Additive(f).Value, Utils.NumberFormat); }

    static void Edit(FrmCalib f, string sz)
    {
        Additive(f).Value = sz;
        // Runs the validating handler by name for column 0, row 0, the cell just set, as ending
        // the edit would.
        Call(f, "dgvCalib_CellValidating", null, new DataGridViewCellEventArgs(0, 0));
    }

    [Fact]
    public void CalibrationIsAppliedBackedUpResetAndRestored()
    {
        FrmCalib f = OpenCalib();
        // The factory value must not be 0, so that a reset to 0 and a return to factory can be
        // told apart below.
        float fFactory = App.Ui(() => Value(f));
        Assert.NotEqual(0f, fFactory);
        App.Ui(() =>
        {
            Edit(f, "0.5");
            Call(f, "btnApply_Click", null, EventArgs.Empty);
            // Applying, closing and reopening shows the applied 0.5 outlives the window.
            f.Close();
        });
        f = OpenCalib();
        string sz = Temp(".dcb");
        App.Ui(() =>
        {
            Assert.Equal(0.5f, Value(f));
            // Trace: the backup holds 0.5, reset all gives 0, opening the backup gives 0.5 again,
            // factory gives the value read first. The final apply leaves the factory value in
            // place for other tests.
            f.SaveBackup(sz);
            Call(f, "btnResetAll_Click", null, EventArgs.Empty);
            Assert.Equal(0f, Value(f));
            f.OpenBackup(sz);
            Assert.Equal(0.5f, Value(f));
            Call(f, "btnFactory_Click", null, EventArgs.Empty);
            Assert.Equal(fFactory, Value(f));
            Call(f, "btnApply_Click", null, EventArgs.Empty);
            f.Close();
        });
    }

    [Fact]
    public void CalibrationRefusesValueThatIsNoNumberAndBackupOfAnotherKind()
    {
        FrmCalib f = OpenCalib();
        float fValue = App.Ui(() => Value(f));
        // Non-numeric text must bring a warning and leave the cell at its old value.
        Modal(() => Edit(f, "abc"), "MessageBoxForm", m => Assert.Equal("Warning", m.Text));
        Assert.Equal(fValue, App.Ui(() => Value(f)));
        string sz = Temp(".dcb");
        File.WriteAllText(sz, "not a backup");
        // A file whose text is no backup is likewise refused without touching the grid.
        Modal(() => f.OpenBackup(sz), "MessageBoxForm", m => Assert.Equal("Warning", m.Text));
        Assert.Equal(fValue, App.Ui(() => Value(f)));
        App.Ui(() => f.Close());
    }

    /* ---- options, help, feedback, updates ---- */

    static IAsyncResult Begin(Action a) { return App.Main.BeginInvoke(a); }

    static Form WaitForm(string szType)
    {
        Assert.True(App.WaitFor(() => Find(szType) != null, 10000), szType + " did not open");
        return App.Ui(() => Find(szType));
    }

    /// <summary>Answers the message box shown with the button szButton.</summary>
    static void Answer(string szButton)
    {
        Form f = WaitForm("MessageBoxForm");
        App.Ui(() =>
        {
            // Button texts are compared without the & mnemonic marker. If no button has that text,
            // the box is just closed, so the test does not hang on it.
            Button btn = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == szButton);
            if (btn != null) btn.PerformClick(); else f.Close();
        });
        // Waits until no message box is visible, so the next Answer cannot find this one again.
        Assert.True(App.WaitFor(() => Find("MessageBoxForm") == null, 5000));
    }

    [Fact]
    public void OptionsTurnSnappingOffAndKeepIt()
    {
        // Setting the grid object's properties is enough: the checks after the dialog closes show
        // the options took effect at once.
        Modal(() => Call(App.Main, "btnSettings_Click", null, EventArgs.Empty), "FrmMainOptions", f =>
        {
            OOMainOptions o = (OOMainOptions)App.Field<PropertyGrid>(f, "pgd").SelectedObject;
            o.Sticky = false;
            o.NumberFormat = TNumberFormat.EnglishUS;
        });
        App.Ui(() =>
        {
            // Stick is found by its full name through reflection; its static Enabled must read
            // false once snapping is off.
            Type tStick = typeof(FrmMain2).Assembly.GetType("Instrumentation.Stick");
            Assert.False((bool)tStick.GetProperty("Enabled").GetValue(null));
            Assert.Equal("1.5 V", Utils.NiceValue(1.5, 0.1, "V"));
            // Closing the main window keeps it for the next start.
            tStick.GetMethod("SaveSettings").Invoke(null, new object[] { Utils.cfgLast });
            // Get defaults to true here, so false shows SaveSettings wrote the key.
            Assert.False(Utils.cfgLast.Get("main.sticky", true));
            // Set back through new instances, since the dialog's instance is gone.
            new OOMainOptions().Sticky = true;
            new OOMainOptions().NumberFormat = TNumberFormat.System;
        });
    }

    [Fact]
    public void HelpInBrowserWritesThePageAndStartsTheBrowserOnIt()
    {
        // A stand-in browser that notes what it was asked to open.
        string szDir = Temp("");
        Directory.CreateDirectory(szDir);
        string szLog = Path.Combine(szDir, "opened.txt");
        string szBrowser = Path.Combine(szDir, "xdg-open");
        // The script writes its first argument, the page to open, into opened.txt.
        File.WriteAllText(szBrowser, "#!/bin/sh\necho \"$1\" > " + szLog + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + szBrowser).WaitForExit();
        // Putting the folder first on PATH makes this xdg-open the one found.
        Environment.SetEnvironmentVariable("PATH", szDir + ":" + Environment.GetEnvironmentVariable("PATH"));
        App.Ui(() => Call(App.Main, "mnuHelpBrowse_Click", null, EventArgs.Empty));
        // Polled, since the browser runs as a separate process.
        Assert.True(App.WaitFor(() => File.Exists(szLog) && File.ReadAllText(szLog).Trim().Length > 0, 5000), "no browser started");
        string szPage = File.ReadAllText(szLog).Trim();
        // The log names the written page, which must hold the main help text.
        Assert.Contains(App.Ui(() => Utils.Helper["main"]), File.ReadAllText(szPage));
        // An instrument window's Help menu opens its own help key's page.
        File.Delete(szLog);
        FrmOsc2 frmOsc = (FrmOsc2)App.Open("Scope");
        App.Ui(() => frmOsc.mnuHelp.mnuHelpBrowse.PerformClick());
        Assert.True(App.WaitFor(() => File.Exists(szLog) && File.ReadAllText(szLog).Trim().Length > 0, 5000), "no browser started for the scope");
        // The same page path is written again, now titled with the osc key and holding its text.
        Assert.Contains("<title>Help - osc</title>", File.ReadAllText(szPage));
        Assert.Contains(App.Ui(() => Utils.Helper["osc"]), File.ReadAllText(szPage));
        App.Ui(() => frmOsc.Close());
    }

    [Fact]
    public void FeedbackIsRefusedWhenEmptyAndWrittenToTheFeedbackFolder()
    {
        string szDir = Temp("");
        Directory.CreateDirectory(szDir);
        // The trailing slash makes the file URI name the folder itself.
        App.Ui(() => Utils.cfgLast.Set("main.feedback.address", new Uri(szDir + "/").AbsoluteUri));
        IAsyncResult ar = Begin(() => Call(App.Main, "btnFeedback_Click", null, EventArgs.Empty));
        FrmMainFeedback f = (FrmMainFeedback)WaitForm("FrmMainFeedback");
        // Send is posted too, because the warning it shows for empty text is modal. Answer closes
        // that warning, and no file may be written.
        IAsyncResult arSend = Begin(() => App.Field<Button>(f, "btnSend").PerformClick());
        Answer("OK");
        App.Main.EndInvoke(arSend);
        Assert.Empty(Directory.GetFiles(szDir));
        App.Ui(() =>
        {
            App.Field<TextBox>(f, "txt").Text = "The scope is fine.";
            // EndInvoke of ar below returns only once this send has closed the feedback dialog.
            App.Field<Button>(f, "btnSend").PerformClick();
        });
        App.Main.EndInvoke(ar);
        // Single fails unless exactly one file was written.
        Assert.Equal("The scope is fine.", File.ReadAllText(Directory.GetFiles(szDir).Single()));
    }

    /// <summary>An update folder whose latest version is szVersion, with its file.</summary>
    static string UpdateFolder(string szVersion, int cb)
    {
        string szDir = Temp("");
        Directory.CreateDirectory(szDir);
        // The bytes count up and wrap every 256, so any misplaced part of the download shows in
        // the comparison.
        File.WriteAllBytes(Path.Combine(szDir, "setup.bin"), Enumerable.Range(0, cb).Select(i => (byte)i).ToArray());
        // Key=value lines naming the version, the file, its size and the notes.
        File.WriteAllText(Path.Combine(szDir, "latest.txt"), "version=" + szVersion + "\nfile=setup.bin\nsize=" + cb + "\nwhatsnew=Faster scope.\n");
        App.Ui(() => Utils.cfgLast.Set("main.update.address", new Uri(Path.Combine(szDir, "latest.txt")).AbsoluteUri));
        return szDir;
    }

    [Fact]
    public void UpdateCheckDownloadsANewerVersionAndSaysWhenCurrent()
    {
        string szDir = UpdateFolder("99.1", 300000);
        App.Ui(() => Call(App.Main, "mnuCheckUpdates_Click", null, EventArgs.Empty));
        // Yes takes the download and OK closes the box after it. The file must then match
        // setup.bin byte for byte and the progress bar must stand at 100.
        Answer("Yes");
        Answer("OK");
        Assert.Equal(File.ReadAllBytes(Path.Combine(szDir, "setup.bin")), File.ReadAllBytes(FrmMain2.fdoupdateonexit));
        Assert.Equal(100, App.Ui(() => App.Field<ToolStripProgressBar>(App.Main, "pbar").Value));
        // Cleared so later tests do not see this download path.
        FrmMain2.fdoupdateonexit = "";

        // Offering the running assembly's own version must end in a box titled Check for Updates
        // rather than a download.
        UpdateFolder(typeof(FrmMain2).Assembly.GetName().Version.ToString(), 10);
        App.Ui(() => Call(App.Main, "mnuCheckUpdates_Click", null, EventArgs.Empty));
        Assert.Equal("Check for Updates", WaitForm("MessageBoxForm").Text);
        Answer("OK");

        // With updates disabled, the check shows a warning; the option is set back afterwards.
        App.Ui(() => new OOMainOptions().Updates = TUpdateMode.Disabled);
        Modal(() => Call(App.Main, "mnuCheckUpdates_Click", null, EventArgs.Empty), "MessageBoxForm", m => Assert.Equal("Warning", m.Text));
        App.Ui(() => new OOMainOptions().Updates = TUpdateMode.Enabled);
    }

    [Fact]
    public void VersionsCompareByTheirParts()
    {
        // 3.10 is newer than 3.9 because the parts compare as numbers, 10 > 9, not as text. An
        // equal version is not newer, and text that is no version never is.
        Assert.True(FrmMain2.FNewer("3.10", new Version(3, 9)));
        Assert.False(FrmMain2.FNewer("3.9", new Version(3, 10)));
        Assert.False(FrmMain2.FNewer("3.9", new Version(3, 9)));
        Assert.False(FrmMain2.FNewer("latest", new Version(3, 9)));
    }
}
