/*
 * Holds the state of the script engine. OOBatFuncs keeps the functions found in a script by their
 * line ranges, along with each function's local variables, the defines, the build errors and the
 * include lists. OOBatContext owns the background worker, the object tree rooted at batTop (the
 * instruments and Config) and the editor style settings. Progress reports from the worker pass
 * through wrk_ProgressChanged, which forwards them to the log, build and debug handlers and
 * updates State. GetBat resolves dotted names by walking that tree. Name lookups for functions and
 * defines go through OOBat.SzEq, and the first match wins.
 */
#pragma warning disable 1591

namespace Instrumentation
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using System.Drawing;

    #region " Functions "

    /// <summary>
    /// A script function covering lines Start to End inclusive and taking CParam parameters. Its
    /// Event forwards (value, ref name) calls to whatever handler OOBatFuncs.Add attached.
    /// </summary>
    public class OOBatFunc : IDisposable
    {
        public event SimpleEventFunc Event;
        public void RaiseEvent(int Value, ref string name)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave it null. With no subscriber, name is left
            // unchanged.
            SimpleEventFunc handler = this.Event;

            if (handler != null)
            {
                handler(Value, ref name);
            }
        }

        public string Name = null;
        public int Start;
        public int End;
        public int CParam;
        public OOBatVars Locals;
        public OOBatVars Globals;

        public OOBatFunc(OOBatVars Globals, int Start, int End, string Name, int CParam)
        {
            this.Globals = Globals;
            this.Start = Start;
            this.End = End;
            this.Name = Name;
            this.CParam = CParam;

            // Each function gets its own variable set on the same batTop as the globals, so
            // OOBatFuncs.Reset can reset every function's locals separately.
            this.Locals = new OOBatVars(this.Globals.batTop);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A key/value define, looked up through the Def indexer of OOBatFuncs.
    /// </summary>
    public class OOBatDef
    {
        public string key;
        public string value;

        public OOBatDef(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }

    /// <summary>
    /// A build diagnostic. HasError compares only error, file and line, so two entries that differ
    /// only in text count as the same error.
    /// </summary>
    public class OOBatError
    {
        public TError error;
        public string file;
        public int line;

        public string text;

        public OOBatError(TError error, string file, int line, string text)
        {
            this.error = error;
            this.file = file;
            this.line = line;

            this.text = text;
        }
    }


    /// <summary>
    /// Holds the results of a build: the functions, defines, errors and include lists, and the
    /// Locals of the function at the current line.
    /// </summary>
    public class OOBatFuncs : IDisposable
    {
        /// <summary>
        /// Functions are kept in the order they were added. Every lookup scans this list from the
        /// start and returns the first match.
        /// </summary>
        public BindingList<OOBatFunc> rg = null;
        /// <summary>
        /// pEvent is attached to a function only when Add creates it, so assigning pEvent later
        /// does not reach functions that already exist.
        /// </summary>
        public SimpleEventFunc pEvent = null;

        public OOBatVars Globals = null;
        public OOBatVars Locals = null;

        public BindingList<OOBatError> Errors = null;
        public BindingList<string> Includes = null;
        public BindingList<string> Included = null;

        public OOBatFuncs(OOBatVars Globals)
        {
            // Globals is the caller's object, and Clear empties it in place.
            this.Globals = Globals;

            this.rg = new BindingList<OOBatFunc>();
            this.Defs = new BindingList<OOBatDef>();

            this.Errors = new BindingList<OOBatError>();
            this.Includes = new BindingList<string>();
            this.Included = new BindingList<string>();
            
        }


        /// <summary>
        /// Returns null when a function with the same name already exists, leaving the first one in
        /// place. When pEvent is null, the += adds nothing and the new function's event stays
        /// empty.
        /// </summary>
        public OOBatFunc Add(string name, int Start, int End, int cparam)
        {
            OOBatFunc ff = this.get_Item(name);

            if (ff != null)
            {
                return null;
            }

            ff = new OOBatFunc(this.Globals, Start, End, name, cparam);
            ff.Event += this.pEvent;
            this.rg.Add(ff);

            return ff;
        }

        public OOBatFunc get_Item(string sz)
        {
            for (int i = 0; i < this.rg.Count; i++)
            {
                if (OOBat.SzEq(this.rg[i].Name, sz))
                {
                    return this.rg[i];
                }
            }

            return null;
        }



        public OOBatFunc GetFunctionForLine(int l)
        {
            for (int i = 0; i < this.rg.Count; i++)
            {
                if (l >= this.rg[i].Start && l <= this.rg[i].End)
                {
                    return this.rg[i];
                }
            }

            return null;
        }

        public void SetLocalsForLine(int l)
        {
            // Locals is cleared first, so a line outside every function does not keep the locals
            // left over from the previous lookup.
            this.Locals = null;

            OOBatFunc ff = this.GetFunctionForLine(l);

            if (ff != null)
            {
                this.Locals = ff.Locals;
            }
        }

        #region "defines"

        BindingList<OOBatDef> Defs = null;

        /// <summary>
        /// Returns false and keeps the existing value when the key is already defined, so the first
        /// definition wins.
        /// </summary>
        public bool DefAdd(string szkey, string szval)
        {
            if (this[szkey] != null)
            {
                return false;
            }

            this.Defs.Add(new OOBatDef(szkey, szval));
            return true;
        }

        /// <summary>
        /// IndexerName makes the indexer appear as Def instead of Item to other .NET languages. It
        /// returns null when no key matches.
        /// </summary>
        [IndexerName("Def")]
        public OOBatDef this[string szkey]
        {
            get
            {
                for (int i = 0; i < this.Defs.Count; i++)
                {
                    if (OOBat.SzEq(this.Defs[i].key, szkey))
                    {
                        return this.Defs[i];
                    }
                }

                return null;
            }
        }


        #endregion "defines"

        /// <summary>
        /// Empties what a build fills: the functions, defines, errors and include lists and the
        /// variables, so a new build declares them again.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < this.rg.Count; i++)
            {
                this.rg[i].Dispose();
            }
            this.rg.Clear();
            this.Defs.Clear();
            this.Errors.Clear();
            this.Includes.Clear();
            this.Included.Clear();
            this.Locals = null;
            this.Globals.Clear();
        }

        /// <summary>
        /// Unlike Clear, Reset keeps the functions and defines and only resets the variables: the
        /// globals and then each function's locals.
        /// </summary>
        public void Reset()
        {
            this.Globals.Reset();

            for (int i = 0; i < this.rg.Count; i++)
            {
                this.rg[i].Locals.Reset();
            }

        }



        /// <summary>
        /// Lets a caller check whether the same error was already recorded at that file and line
        /// before adding it again.
        /// </summary>
        public bool HasError(string file, int line, TError error)
        {
            OOBatError e = null;
            for (int i = 0; i < this.Errors.Count; i++)
            {
                e = this.Errors[i];
                if (e.error == error && OOBat.SzEq(e.file, file) && e.line == line)
                {
                    return true;
                }
            }

            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
    #endregion " Functions "


    #region " Context "

    public partial class OOBatContext : IDisposable
    {
        /// <summary>
        /// Raised by the Font, ColorText and ColorBack setters so the editor can restyle.
        /// </summary>
        public event SimpleEvent EventStyle;
        protected void RaiseEventStyle()
        {
            SimpleEvent handler = EventStyle;

            if (handler != null)
            {
                handler();
            }
        }


        /// <summary>
        /// Functions
        /// </summary>
        public OOBatFuncs Funcs = null;


        /// <summary>
        /// The main OOBat which is responsible for our system
        /// </summary>
        public OOBat batTop = null;

        public Font iFont = null;
        public Color iColorText;
        public Color iColorBack;

        public OOValue RunMode = null;
        /// <summary>
        /// If this worker is busy, it means we are doing either alize, build or run
        /// </summary>
        public OOBatWrk wrk = null;

        public TTab Tabs;
        public OOScopeControl scope = null;
        public OOPwrAcq pwr = null;
        public OOAwgControls awgs = null;
        public OOAnaCtrl ana = null;
        public OOPatCtrl pat = null;
        public OOSioCtrl sio = null;
        public OOSpectrum spectrum = null;
        public OODevice dev = null;
        public OOValue State = null;
        public Random rnd = null;

        /// <summary>
        /// Builds the worker and the script's tree: batTop holds the instrument models in their
        /// script form, with no window and this worker (null, wrk), the device and Config. The
        /// variables start in an empty function list until a document's list takes its place.
        /// </summary>
        public OOBatContext()
        {
            // If any step below throws, the finally block releases whatever was already created,
            // and the exception still propagates.
            bool fSuccess = false;
            try
            {
                this.wrk = new OOBatWrk();
                // Routes the worker's progress reports to wrk_ProgressChanged. ReleaseResources
                // removes this subscription.
                this.wrk.wrk.ProgressChanged += new ProgressChangedEventHandler(wrk_ProgressChanged);
                this.batTop = new OOBat();
                this.batTop.Name = "Script";
                this.Funcs = new OOBatFuncs(new OOBatVars(this.batTop));
                this.rnd = new Random();

                this.iFont = new Font("Courier New", 10);
                this.iColorText = SystemColors.WindowText;
                this.iColorBack = SystemColors.Window;
                this.Tabs = TTab.Insert_3_spaces;

                // 0 ready, 1 build or run asked, 2 running, 3 halted at a break
                this.State = new OOValue();
                this.State.ReadOnly = true;
                this.State.Name = "State";
                this.State.PresetAdd("Ready");
                this.State.PresetAdd("Busy");
                this.State.PresetAdd("Running");
                this.State.PresetAdd("Break");

                // Debug (index 0) halts at the breakpoints, Release runs through them.
                this.RunMode = new OOValue(TValueStyle.Preset, "", "bat.runmode", "Debug");
                this.RunMode.Name = "Run mode";
                this.RunMode.PresetAdd("Debug");
                this.RunMode.PresetAdd("Release");

                this.SaveX = new OOLogic("bat.savex", false);
                this.SaveX.Name = "SaveX";
                this.SaveX.Event += new SimpleEvent(OnSaveX);
                this.SaveSeparator = new OOValue(TValueStyle.Preset, "", "bat.saveseparator", ",");
                this.SaveSeparator.Name = "SaveSeparator";
                this.SaveSeparator.PresetAdd(",");
                this.SaveSeparator.PresetAdd(";");
                this.SaveSeparator.PresetAdd("\t");
                this.SaveSeparator.Event += new SimpleEvent(OnSaveSeparator);
                this.Config = new OOBat();
                this.Config.Name = "Config";
                this.Config.BAdd(this.SaveX);
                this.Config.BAdd(this.SaveSeparator);
                // The worker keeps its own copies of these two settings. OnSaveX and
                // OnSaveSeparator update them each time the values change.
                this.wrk.SaveX = this.SaveX.Checked;
                this.wrk.SaveSeparator = this.SaveSeparator.Text;

                this.scope = new OOScopeControl(null, this.wrk);
                this.pwr = new OOPwrAcq("pwr", this.wrk);
                this.awgs = new OOAwgControls(null, this.wrk);
                this.ana = new OOAnaCtrl(null, this.wrk, 0);
                this.pat = new OOPatCtrl(null, this.wrk);
                this.sio = new OOSioCtrl(null, this.wrk);
                this.spectrum = new OOSpectrum(this.wrk);
                this.dev = new OODevice();
                this.batTop.BAdd(this.scope);
                this.batTop.BAdd(this.pwr);
                this.batTop.BAdd(this.awgs);
                this.batTop.BAdd(this.ana);
                this.batTop.BAdd(this.pat);
                this.batTop.BAdd(this.sio);
                this.batTop.BAdd(this.spectrum);
                this.batTop.BAdd(this.dev);
                this.batTop.BAdd(this.Config);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    this.ReleaseResources();
                }
            }
        }

        public void Reset()
        {
            // Clears the worker's error and warning counts and drops WriteBat before the tree
            // reloads its factory settings and resets.
            wrk.Errors = wrk.Warnings = 0;
            wrk.WriteBat = null;


            batTop.LoadSettings(Utils.cfgFactory, "");
            batTop.LoadSettings(Utils.cfgFactory);

            batTop.Reset();
        }

        public Font Font
        {
            get
            {
                Font i = this.iFont;
                return i;
            }
            set
            {
                // Sizes outside 6 to 12.25 points are ignored without raising EventStyle. For
                // example, a 14 pt font leaves the current font in place.
                if (value.SizeInPoints < 6 || value.SizeInPoints > 12.25)
                    return;

                this.iFont = value;
                RaiseEventStyle();
            }
        }

        public Color ColorText
        {
            get
            {
                Color i = this.iColorText;
                return i;
            }
            set
            {
                this.iColorText = value;
                RaiseEventStyle();
            }
        }

        public Color ColorBack
        {
            get
            {
                Color i = this.iColorBack;
                return i;
            }
            set
            {
                this.iColorBack = value;
                RaiseEventStyle();
            }
        }


        public bool AutoIndent;
        public bool AutoCompletion;
        public bool Highlighting;

        public bool BuildAuto;

        public bool IsBusy
        {
            get
            {
                // A context without a worker, such as one already disposed, reports that it is not
                // busy.
                if (this.wrk == null)
                    return false;

                return this.wrk.IsBusy;
            }
        }


        public OOBat Config = null;
        public OOLogic SaveX = null;
        public OOValue SaveSeparator = null;

        private void wrk_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Codes 0 and 4 to 9 do nothing here. For example, code 12 writes the UserState text
            // as log entry 2.
            if (this.State == null)
                return;

            // shift the event log to 10
            if (e.ProgressPercentage >= 10)
                this.wrk.DoEventLog(e.ProgressPercentage - 10, e.UserState.ToString());

            if (e.ProgressPercentage == 1)
                this.wrk.DoEventBuild();

            if (e.ProgressPercentage == 2)
            {
                // Index 2 is the Running preset and index 3 is Break. Only a break also calls
                // DoEventDebug.
                this.State.Index = 2;
            }

            if (e.ProgressPercentage == 3)
            {
                this.State.Index = 3;
                this.wrk.DoEventDebug();
            }
        }


        /// <summary>
        /// Walks the dotted path from batTop one child at a time. On the last segment, if the
        /// current object takes that segment as a command, szCmd receives the command and the loop
        /// stops, so the parent object is returned. For a path a.b.c where c is a command of b, the
        /// method returns b and appends alias(a).b's alias to szNice. An unknown segment makes cur
        /// null, which ends the loop and returns null.
        /// </summary>
        public OOBat GetBat(string sz, ref string szCmd, ref string szNice)
        {
            OOBat cur = null;
            int i;
            String[] v = null;

            // szCmd stays null unless the last segment is a command. szNice is never reset, so
            // aliases are appended to whatever the caller passed in.
            szCmd = null;

            if (String.IsNullOrEmpty(sz))
                return null;

            v = sz.Split('.');

            cur = this.batTop;

            for (i = 0; cur != null && i < v.Length; i++)
            {
                if (i == (v.Length - 1) && cur.IsYourCommand(v[i]) != null)
                {
                    szCmd = cur.IsYourCommand(v[i]);
                    break;
                }

                cur = cur.get_B(v[i]);
                if (cur != null)
                {
                    // Adds a dot before every alias except the first segment's, giving
                    // alias1.alias2.
                    if (i != 0)
                        szNice += ".";
                    szNice += cur.Alias0;
                }
            }

            return cur;
        }


        /// <summary>
        /// Keeps the worker's copy of SaveX in step with the setting.
        /// </summary>
        private void OnSaveX()
        {
            this.wrk.SaveX = this.SaveX.Checked;
        }
        private void OnSaveSeparator()
        {
            this.wrk.SaveSeparator = this.SaveSeparator.Text;
        }

        /// <summary>
        /// Disposes the script's own instrument models and its worker.
        /// </summary>
        private void ReleaseResources()
        {
            // Each non-null item is disposed once. The fields are then set to null, so a second
            // call skips them. batTop is only set to null and is not disposed here.
            IDisposable[] rg = { scope, pwr, awgs, ana, pat, sio, spectrum, dev, State, RunMode, SaveX, SaveSeparator, Config };
            foreach (IDisposable d in rg)
            {
                if (d != null)
                    d.Dispose();
            }
            scope = null; pwr = null; awgs = null; ana = null; pat = null; sio = null; spectrum = null; dev = null;
            State = null; RunMode = null; SaveX = null; SaveSeparator = null; Config = null;
            batTop = null;
            if (wrk != null)
            {
                // The subscription is removed before the worker is disposed, so no late progress
                // report reaches this context.
                if (wrk.wrk != null)
                    wrk.wrk.ProgressChanged -= wrk_ProgressChanged;
                wrk.Dispose();
                wrk = null;
            }
            // Dropping the EventStyle subscribers keeps editors from being held by the disposed
            // context.
            EventStyle = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose(false) releases nothing, because every resource here is a managed object.
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion " Context "

}

#pragma warning restore 1591
