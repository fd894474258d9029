using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Instrumentation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program once, as Main does, on its own STA thread with its message loop; the tests
/// run their steps on that thread through Ui. Settings go to a fresh folder.
/// </summary>
static class App
{
    static FrmMain2 frm;

    public static FrmMain2 Main
    {
        get
        {
            lock (typeof(App))
            {
                if (frm == null)
                {
                    string szDir = Path.Combine(Path.GetTempPath(), "inst-tests-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(szDir);
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", szDir);
                    ManualResetEvent evShown = new ManualResetEvent(false);
                    Thread th = new Thread(() =>
                    {
                        // Xvfb starts the pointer in the middle of the screen, over the windows the tests open:
                        // where hover help resizes the status line under it, enter and leave repeat without end.
                        Cursor.Position = System.Drawing.Point.Empty;
                        FrmMain2 f = Program.Start(new string[0]);
                        f.Shown += delegate { frm = f; evShown.Set(); };
                        Application.Run(f);
                    });
                    th.SetApartmentState(ApartmentState.STA);
                    th.IsBackground = true;
                    th.Start();
                    Assert.True(evShown.WaitOne(60000), "the main window did not show");
                }
                return frm;
            }
        }
    }

    public static T Ui<T>(Func<T> f) { return (T)Main.Invoke(f); }

    public static void Ui(Action a) { Main.Invoke(a); }

    /// <summary>Lets the UI thread run (timers, paints) for about ms milliseconds.</summary>
    public static void Wait(int ms) { Thread.Sleep(ms); Ui(() => Application.DoEvents()); }

    /// <summary>Polls f on the UI thread until it is true or ms milliseconds pass.</summary>
    public static bool WaitFor(Func<bool> f, int ms)
    {
        DateTime tEnd = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < tEnd)
        {
            if (Ui(f)) return true;
            Thread.Sleep(50);
        }
        return Ui(f);
    }

    public static T Field<T>(object o, string szName)
    {
        return (T)o.GetType().GetField(szName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
    }

    /// <summary>Opens an instrument as its button on the main window does.</summary>
    public static Form Open(string szName)
    {
        return Ui(() =>
        {
            OOInstItems items = Field<OOInstItems>(Main, "Items");
            return items.New(items.rgItem.Find(i => i.szName == szName));
        });
    }
}
