/*
 * Keeps a list of batch documents in step with the base preset list, so one index selects both a
 * name in Preset and an OOBatDoc in Docs, and builds or runs the selected document on the
 * BackgroundWorker in ctx.wrk.wrk. Build and Run set fBuild or fRun, and Do marks ctx.State and
 * starts the worker. wrk_DoWork builds if needed, runs and logs the duration, and
 * wrk_RunWorkerCompleted clears the flags and reselects the document. While nothing is busy,
 * Execute and ExecuteSer run single lines on the calling thread through the shared line1.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Reflection.Emit;
using System.CodeDom.Compiler;

namespace Instrumentation {
    /// <summary>
    /// OOBatCtrl
    /// </summary>
    public partial class OOBatCtrl : OOValue {
        /// <summary>
        /// Compared with Preset.Count in PresetAdd, so a request past this count is dropped without
        /// error; being static, it applies to every instance.
        /// </summary>
        public static Int32 MaxDocs = 64;
        // context
        new public OOBatContext ctx;
        //
        public BindingList<OOBatDoc> Docs;
        public HelpHover helpHover;
        //
        public OOBatDoc Doc;
        /// <summary>
        /// Kept so DisposeManaged can remove this handler; a static event still holding it would
        /// keep the control reachable after disposal.
        /// </summary>
        public SimpleEvent pEventDevice;
        public SimpleEventObject pEventMaster;

        public OOBatCtrl() {
            bool done = false;
            try {
                ctx = new OOBatContext();
                Docs = new BindingList<OOBatDoc>();
                // A scratch line with empty code that Execute and ExecuteSer refill, decode and
                // run for each command.
                line1 = new OOBatLine(ctx, "", 0, "", 0);
                ctx.wrk.wrk.DoWork += new DoWorkEventHandler(wrk_DoWork);
                ctx.wrk.wrk.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wrk_RunWorkerCompleted);
                pEventDevice = new SimpleEvent(OnEventDevice);
                OOControl.EventDevice += pEventDevice;
                pEventMaster = new SimpleEventObject(OnEventMaster);
                OOControl.EventMaster += pEventMaster;
                //
                Min = 0;
                Max = -1;   // no tracks      
                OnEventDevice();
                done = true;
            } finally {
                if (!done)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// Returns true when a stop was requested; Stop only asks the worker to cancel, so the
        /// script may still be ending when this returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IfBusyStop() {
            if (ctx.IsBusy) {
                Stop();
                return true;
            } else
                return false;
        }
        //
        // push build stop on thread
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Build() {
            // Acts as a toggle: while a script is busy a second call stops it and returns false.
            // fBuild makes wrk_DoWork rebuild even a document that is already built.
            if (ctx.IsBusy) {
                Stop();
                return false;
            } else {
                fBuild = true;
                return Do();
            }
        }
        //
        // execute device layer command
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(String sz) {
            // Runs one command synchronously and refuses while ctx.IsBusy. The command is logged
            // before decoding, so a line that fails still shows in the log ahead of its error, and
            // any exception becomes false.
            Exception e = null;
            if (ctx.IsBusy)
                return false;
            ctx.wrk.LLog(TLog.Cmd,sz);
            try {
                line1.Clear();
                line1.szCode = sz;
                line1.Decode();
                ctx.wrk.Execute = true;
                line1.Do();
                ctx.wrk.Execute = false;
            } catch (Exception e1) {
                e = e1;
                ctx.wrk.LLog(TLog.Error,e.Message);
                return false;
            }
            return true;
        }
        //
        // execute device layer command
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExecuteSer(String sz) {
            OOBat wb = null;
            Exception e = null;
            if (ctx.IsBusy)
                return false;
            try {
                // Three cases in order: a line matching Reset by OOBat.SzEq after trimming, so "
                // Reset " also counts, resets the context; a pending ctx.wrk.WriteBat takes the
                // whole line as data; anything else is decoded and run like Execute, without the
                // command log entry.
                if(OOBat.SzEq(sz.Trim(),"Reset")) {
                    ctx.Reset();
                } else if(ctx.wrk.WriteBat!=null) {
                    wb = (OOBat)ctx.wrk.WriteBat;
                    // WriteBat is cleared before DoWrite, so it receives exactly one line, and a
                    // throwing DoWrite does not leave it set for the next call.
                    ctx.wrk.WriteBat = null;
                    wb.DoWrite(ctx.wrk, sz);
                } else {
                    line1.Clear();
                    line1.szCode = sz;
                    line1.Decode();
                    ctx.wrk.Execute = true;
                    line1.Do();
                    ctx.wrk.Execute = false;
                }
            } catch (Exception e1) {
                e = e1;
                ctx.wrk.LLog(TLog.Error,e.Message);
                return false;
            }
            return true;
        }
        //
        // push execution of the batch on a thread
        //  - the batch is not compiled
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Run() {
            if (ctx.IsBusy) {
                Stop();
                return false;
            } else {
                // Unlike Build this leaves fBuild false, so wrk_DoWork rebuilds only a document
                // that is not yet built.
                fRun = true;
                return Do();
            }
        }
        //
        //  stop execution of the batch
        //      - if waiting for a pulse it will also stop
        //      - if batch is stopped terminate the thread
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Stop() {            
            if (!ctx.IsBusy)
                return false;
            // CancelAsync only sets the cancellation request; the worker ends later and
            // wrk_RunWorkerCompleted does the cleanup.
            ctx.wrk.wrk.CancelAsync();
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool StepOver() {
            // Needs Doc to be set by Update; with no document selected this throws a
            // NullReferenceException.
            Doc.BreakStepOver = true;
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool StepInto() {
            Doc.BreakStepInto = true;
            return true;
        }
        //
        public bool BreakAll {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                Boolean f = ctx.wrk.BreakAll;
                return f;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                ctx.wrk.BreakAll = value;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        bool Do() {
            // State.Index stays 1 until wrk_RunWorkerCompleted sets it back to 0. Build and Run
            // reach this only after checking ctx.IsBusy; RunWorkerAsync itself throws
            // InvalidOperationException on a worker that is already running.
            ctx.State.Index = 1;
            ctx.wrk.wrk.RunWorkerAsync();
            return true;
        }
        protected override void Update() {
            // Skipped while busy so the running script keeps its Doc and ctx.Funcs;
            // wrk_RunWorkerCompleted calls it again afterwards. An Index outside Docs, such as -1
            // with an empty list, leaves Doc null.
            if (ctx == null || ctx.IsBusy)
                return;
            Doc = null;
            if (Index >= 0 && Index < Docs.Count) {
                Doc = Docs[Index];
                ctx.Funcs = Docs[Index].Funcs;
            }
        }        
        //
        //
        // event DoWork - logic
        //
        void wrk_DoWork(object sender, DoWorkEventArgs e) {
            // Runs on the worker thread. An exception thrown here, for instance from a null Doc,
            // ends the work and reaches wrk_RunWorkerCompleted as e.Error, which logs it.
            String msg = null;
            DateTime time;
            int ok;
            String s = null;

            ctx.wrk.LLog(TLog.Cls,"");
            ctx.Reset();
            // Need build?
            if (!Doc.Built || fBuild) {
                ctx.wrk.LLog(TLog.Info,"Build started: "+Text);
                Doc.Build();
                ctx.wrk.LLog(TLog.Info,"Build: "+ctx.wrk.Errors+" errors, "+ctx.wrk.Warnings+" warnings");
                ctx.wrk.wrk.ReportProgress(1);
            }
            // Only run if the script is ok
            if (fRun && Doc.Built) {
                // Cancel stop build errors
                ctx.wrk.Errors = 0;

                time = System.DateTime.Now;
                ctx.wrk.LLog(TLog.Info,"Started \""+Text+"\" at "+time.ToString("yyyy-MM-dd H:mm:ss.fff"));                
                ctx.wrk.wrk.ReportProgress(2);
                // The clock is read again so the logged time covers only Doc.Run, not the log
                // entry and progress report before it.
                time = System.DateTime.Now;
                // Run the document in the thread                
                if (Doc.Run())
                    ok = 1;
                else
                    ok = 0;
                TimeSpan diff = (System.DateTime.Now - time);
                if (ok!=0)
                    msg = "Done in ";
                else
                    msg = "Failed after ";
                s = "";
                // The largest non-zero unit picks the format, with no zero padding: 2 min 5 s 30
                // ms gives "Done in 2:5.30", and 5 s 30 ms gives "Done in 5.30 sec".
                if (diff.Days != 0) {
                    msg += diff.Days+" days "+diff.Hours + ":" + diff.Minutes + ":" + diff.Seconds+"."+diff.Milliseconds;
                } else if (diff.Hours != 0) {
                    msg += diff.Hours + ":" + diff.Minutes + ":" + diff.Seconds + "." + diff.Milliseconds;
                } else if (diff.Minutes != 0) {
                    msg += diff.Minutes + ":" + diff.Seconds + "." + diff.Milliseconds;
                } else {
                    msg += diff.Seconds + "." + diff.Milliseconds + " sec";
                }
                ctx.wrk.LLog(TLog.Info,msg);
            }
        }
        //
        // event Done/Cancel
        //
        void wrk_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Returns at once when ctx is null, the state DisposeManaged leaves behind.
            if (ctx == null)
                return;
            Int32 I;
            fRun = false;
            fBuild = false;
            ctx.State.Index = 0;
            if (e.Error != null)
                ctx.wrk.LLog(TLog.Error, e.Error.Message);
            // The selection is restored from Doc's position in Docs; IndexOf gives -1 when Doc is
            // no longer listed, and Index then stays as it is. Update applies what it skipped
            // while busy.
            I = Docs.IndexOf(Doc);                
            if (I >= 0)
                Index = I;
            Update();                
        }

        public override void PresetAdd(String sz) {
            // Preset and Docs grow together so one index names and selects the same document; a
            // duplicate name is renamed by GetFreeName rather than rejected.
            if (ctx.IsBusy)
                return;
            if (Preset.Count < MaxDocs) {
                OOBatDoc pd = new OOBatDoc(Docs, ctx);
                pd.Name = GetFreeName(sz);
                Docs.Add(pd);
                base.PresetAdd(pd.Name);
                if (!ctx.IsBusy)
                    Text = pd.Name;
            }
        }
        /// <summary>
        /// Adds a document with the next free default name.
        /// </summary>
        public void PresetAdd() {
            PresetAdd((String)null);
        }
        /// <summary>
        /// Returns sz unchanged when it is non-empty and unused; otherwise appends the smallest
        /// number that gives a free name, with Bat as the base for an empty one. Setting i to -1
        /// restarts the scan after each hit because Preset is unordered: with Bat1 and Bat2
        /// present, a null name tries Bat1, then Bat2, and settles on Bat3.
        /// </summary>
        public String GetFreeName(String sz) {
            int i, I;
            // Default name
            if (String.IsNullOrEmpty(sz) || Preset.Contains(sz)) {
                if (String.IsNullOrEmpty(sz))
                    sz = "Bat";
                int ii = 1;
                for (i = 0; i < Preset.Count; i++) {
                    if (Preset[i] == (sz + ii)) {
                        i = -1; ii++;
                    }
                }
                sz = sz + ii;
            }
            return sz;
        }
        //
        // Save the current settings
        //
        public override void SaveSettings(AppSettings c) {
            int j;
            c.SetArray("bat.docs", Preset);
            c.Set("bat.docs.selected", Index);
            c.Set("bat.docs.tabs", (int)ctx.Tabs);
            // Each document's settings use its index as the key suffix, so LoadSettings matches
            // them up only while Preset and Docs keep the same order.
            for (j = 0; j < Docs.Count; j++)
                Docs[j].SaveSettings(c, "" + j);
            c.Set("bat.docs.AutoCompletion", ctx.AutoCompletion);
            c.Set("bat.docs.AutoIndent", ctx.AutoIndent);
            c.Set("bat.docs.Highlighting", ctx.Highlighting);
            c.Set("bat.docs.BuildAuto", ctx.BuildAuto);
            c.Set("bat.docs.tabs", (int)ctx.Tabs);
        }
        // Load the settings
        public override void LoadSettings(AppSettings cfg) {
            // Names and the selection come from cfg, document contents from the set
            // Utils.WhichSettings picks for bat.load.data, and editor options from the one it
            // picks for bat.load.design, each defaulting to true and tabs to 3. A missing or empty
            // name array still yields one default document.
            AppSettings mc = null, cd = null;
            int j;
            String[] a = null;
            // Use Global settings
            PresetClear();
            mc = Utils.WhichSettings(cfg, "bat.load.data", true);
            a = cfg.GetArray("bat.docs");
            if (a == null || a.Length == 0) {
                PresetAdd();   // Default size
            } else {
                for (j = 0; j < a.Length; j++)
                    PresetAdd(a[j]);
            }
            Index = cfg.Get("bat.docs.selected", 0);
            for (j = 0; j < Docs.Count; j++)
                Docs[j].LoadSettings(mc, "" + j);
            cd = Utils.WhichSettings(cfg, "bat.load.design", true);
            ctx.AutoCompletion = cd.Get("bat.docs.AutoCompletion", true);
            ctx.AutoIndent = cd.Get("bat.docs.AutoIndent", true);
            ctx.Highlighting = cd.Get("bat.docs.Highlighting", true);
            ctx.BuildAuto = cd.Get("bat.docs.BuildAuto", true);
            ctx.Tabs = (TTab)cd.Get("bat.docs.tabs", 3);
        }
        /// <summary>
        /// Without a device a running script stops: its instruments have nothing to command.
        /// </summary>
        void OnEventDevice() {
            if (ctx != null && OOControl.IsNotConnected)
                IfBusyStop();
        }
        /// <summary>
        /// A window took a part of the device. The script's own models let go of it through their
        /// own EventMaster handlers and take it back on their next command, so nothing is kept here.
        /// </summary>
        void OnEventMaster(object o) {
        }

        /// <summary>
        /// fRun and fBuild are set on the calling thread before RunWorkerAsync, read in wrk_DoWork
        /// and cleared in wrk_RunWorkerCompleted.
        /// </summary>
        public Boolean fRun;
        public OOBatLine line1;
        public Boolean fBuild;

        /// <summary>
        /// Stops a running script and lets go of the device events, the documents and the context.
        /// </summary>
        void DisposeManaged() {
            // Static event handlers go first so no device event reaches a control being torn down.
            // The worker handlers are removed with new delegates, which works because removal
            // matches on target and method. The context is disposed last, after the documents and
            // line1 that were built with it.
            if (pEventDevice != null)
                OOControl.EventDevice -= pEventDevice;
            if (pEventMaster != null)
                OOControl.EventMaster -= pEventMaster;
            if (ctx != null) {
                IfBusyStop();
                if (ctx.wrk != null && ctx.wrk.wrk != null) {
                    ctx.wrk.wrk.DoWork -= new DoWorkEventHandler(wrk_DoWork);
                    ctx.wrk.wrk.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(wrk_RunWorkerCompleted);
                }
            }
            for (int i = 0; Docs != null && i < Docs.Count; i++)
                Docs[i].Dispose();
            if (Docs != null)
                Docs.Clear();
            Doc = null;
            if (line1 != null)
                line1.Dispose();
            line1 = null;
            if (ctx != null)
                ctx.Dispose();
            ctx = null;
        }

        /// <summary>
        /// Same pattern as the dialogs: managed cleanup only when disposing, and base.Dispose(true)
        /// in finally so it runs even if DisposeManaged throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing) { 
            if (!disposing) {
                base.Dispose(false); 
                return;
            }             
            try {
                DisposeManaged();
            }
            finally {
                base.Dispose(true);
            }          
        }
    }
}
