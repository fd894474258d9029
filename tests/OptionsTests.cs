/*
 * Opens an instrument's options dialog through its own menu item or toolbar button and finds the
 * property grid that shows a given kind of object. It sets a property through TypeDescriptor, as
 * the grid itself would, and checks that the instrument's drawing model changed at once. The
 * dialog is modal, so the click is posted to the UI thread and the test waits for a visible form
 * with the expected title. OK is pressed through the dialog's AcceptButton, and the instrument
 * window is closed in finally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

public class OptionsTests
{
    /* ---- helpers ---- */

    /// <summary>The visible dialog of that title, opened modal by a menu click posted to the UI thread.</summary>
    static Form OpenDialog(ToolStripItem mnu, string szText)
    {
        // Posted, because the modal dialog's loop holds the UI thread until it closes.
        App.Main.BeginInvoke(new Action(() => mnu.PerformClick()));
        Assert.True(App.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == szText && f.Visible), 3000), "no " + szText);
        return App.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.Text == szText));
    }

    static PropertyGrid Grid<T>(Control c)
    {
        // Depth-first: returns the first grid whose selected object is a T, or null when there is
        // none. A null selected object never matches, even for Grid<object>.
        if (c is PropertyGrid && ((PropertyGrid)c).SelectedObject is T)
            return (PropertyGrid)c;
        foreach (Control c2 in c.Controls)
        {
            PropertyGrid pgd = Grid<T>(c2);
            if (pgd != null) return pgd;
        }
        return null;
    }

    /* ---- jobs ---- */

    [Fact]
    public void SuppliesOptionsEditTheWindowsOwnModel()
    {
        FrmPwr frm = (FrmPwr)App.Open("Supplies");
        OOPwrAcq acq = App.Field<OOPwrAcq>(frm, "PwrAcq");
        try
        {
            Form dlg = OpenDialog(App.Field<ToolStripMenuItem>(frm, "optionsToolStripMenuItem"), "Supplies - Options");
            App.Ui(() =>
            {
                // a colour set on the Colors page, as the grid sets it, is the plots' background
                PropertyGrid pgd = Grid<OOPwrPropColors>(dlg);
                // Set through the descriptor, so any converter or change handling runs as it does
                // in the grid.
                TypeDescriptor.GetProperties(pgd.SelectedObject)["Background"].SetValue(pgd.SelectedObject, Color.Khaki);
                Assert.Equal(Color.Khaki, acq.DrawBack.Color);
                ((Button)dlg.AcceptButton).PerformClick();
            });
            Assert.True(App.WaitFor(() => !dlg.Visible, 3000), "the options stay open");
        }
        finally { App.Ui(() => frm.Close()); }
    }

    [Fact]
    public void TriggerBeepCanBeSwitchedInScopeAndLogicOptions()
    {
        FrmOsc2 osc = (FrmOsc2)App.Open("Scope");
        FrmAna ana = (FrmAna)App.Open("Logic");
        try
        {
            // Each tuple gives the item that opens the options, the dialog's title, and the draw
            // style whose TriggerBeep the General page sets.
            foreach (var t in new[] {
                Tuple.Create((ToolStripItem)App.Field<ToolStripMenuItem>(osc, "mnuSettingsOptions"), "Oscilloscope - Options", osc.pModel.pChannels.DrawStyle),
                Tuple.Create((ToolStripItem)ana.tsToolbar.btnOptions, "Logic - Options", ana.ctrl.Channels.DrawStyle) })
            {
                Form dlg = OpenDialog(t.Item1, t.Item2);
                App.Ui(() =>
                {
                    // the General page, as its grid sets it
                    PropertyGrid pgd = Grid<object>(dlg);
                    // Must be writable. Both true and false are set, so a setter stuck on one
                    // value fails.
                    PropertyDescriptor pd = TypeDescriptor.GetProperties(pgd.SelectedObject)["Trigger_Beep"];
                    Assert.False(pd.IsReadOnly);
                    pd.SetValue(pgd.SelectedObject, true);
                    Assert.True(t.Item3.TriggerBeep);
                    pd.SetValue(pgd.SelectedObject, false);
                    Assert.False(t.Item3.TriggerBeep);
                    ((Button)dlg.AcceptButton).PerformClick();
                });
                Assert.True(App.WaitFor(() => !dlg.Visible, 3000), "the options stay open");
            }
        }
        finally { App.Ui(() => { osc.Close(); ana.Close(); }); }
    }
}
