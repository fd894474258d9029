using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    public partial class OOBatDoc: IDisposable
    {
        /// <summary>
        /// Characters a name may contain. CheckName lowercases a name before it looks each
        /// character up here, so upper-case letters pass too.
        /// </summary>
        public static String szNameAccept = "_0123456789qwertyuiopasdfghjklzxcvbnm";
        /// <summary>
        /// Globals is built from ctx.batTop, and Funcs is handed Func as its pEvent, so code
        /// holding Funcs can start this document's interpreter at a given line index. The
        /// collections start empty, and CmdLine -1 means nothing is executing.
        /// </summary>
        public OOBatDoc(BindingList<OOBatDoc> Docs, OOBatContext ctx) {
            this.Docs = Docs;
            this.ctx = ctx;

            Globals = new OOBatVars(ctx.batTop);
            CmdLine = -1;

            lines = new BindingList<OOBatLine>();
            Break = new BindingList<int>();
            Funcs = new OOBatFuncs(Globals);
            Funcs.pEvent = Func;
            FuncStack = new Stack<int>();
            PatChannels = new BindingList<OOBatDigChannel>();
            AnaChannels = new BindingList<OOBatDigChannel>();
        }

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null test and the
        /// call can't make the call hit null.
        /// </summary>
        protected void raise_EventBreak() {
            var ev = this.EventBreak;
            if (ev != null) { ev(); }
        }
        public event SimpleEvent EventBreak;
        public OOBatContext ctx;
        /// <summary>
        /// The built program. After Build, each entry's index is what jTrue, jFalse and the
        /// function Start/End values refer to, so once jumps exist, entries must be added or
        /// removed only through Insert and Remove.
        /// </summary>
        public BindingList<OOBatLine> lines;
        /// <summary>
        /// Source line numbers (0-based) that carry a breakpoint, kept in ascending order by
        /// BreakLine; Func matches them against each executed line's source line.
        /// </summary>
        public BindingList<int> Break;
        public OOBatFuncs Funcs;
        /// <summary>
        /// Index into lines of the line being executed, -1 when idle. Run uses it to say where an
        /// error happened.
        /// </summary>
        public int CmdLine;
        /// <summary>
        /// Set from another thread to end a pause in Func. Step over then stops only at a different
        /// line at the same or a shallower call depth; step into, with BreakAll set, stops at the
        /// next executed line.
        /// </summary>
        public Boolean BreakStepOver;
        public Boolean BreakStepInto;
        /// <summary>
        /// Build sets it only when it finishes with no errors recorded.
        /// </summary>
        public Boolean Built;
        public OOBatVars Globals;
        /// <summary>
        /// Holds the caller's CmdLine for each active Func frame. Its Count is the call depth used
        /// for step over and for the 512-frame limit.
        /// </summary>
        public Stack<int> FuncStack;
        public String Name;
        /// <summary>
        /// Raw text of this document. AddLines reads it through Docs, also when another document
        /// includes this one by Name.
        /// </summary>
        public String[] rgszSrc;

        /// <summary>
        /// Shared list of open documents; an include name is resolved by matching a document's
        /// Name.
        /// </summary>
        public BindingList<OOBatDoc> Docs;
        /// <summary>
        /// Channels gathered from Add commands during the last Build's decode pass, replayed by
        /// AddDig.
        /// </summary>
        public BindingList<OOBatDigChannel> PatChannels;
        public BindingList<OOBatDigChannel> AnaChannels;

        /// <summary>
        /// True while breakpoints are checked. Run sets it, and so does each resume after a pause,
        /// from ctx.RunMode Index 0.
        /// </summary>
        public Boolean fdebug;
        /// <summary>
        /// pCode, pStack and pSrcFile record the source line, call depth and file of the last
        /// pause, so that Func doesn't stop again at the same place right after resuming. Run
        /// resets them to -1, 0 and null.
        /// </summary>
        public int pCode;
        public int pStack;
        /// <summary>
        /// Source line and file of the line about to run, refreshed only while debugging or while
        /// BreakAll is on.
        /// </summary>
        public int iCode;
        public String pSrcFile;
        public String iSrcFile;
        /// <summary>
        /// Set when step over was chosen at the last pause.
        /// </summary>
        public Boolean fStepOver;

        
        public void BreakLine(int line) {
            for (int i=0; ;i++) {
                if (i == Break.Count || Break[i] > line) {
                    Break.Insert(i, line);
                    DoEventBreak();
                } else
                    if (Break[i] == line) {
                        Break.RemoveAt(i);
                        DoEventBreak();
                    } else
                        continue;
                // Reached after an insert or a remove; the continue above skips it while smaller
                // entries are passed over.
                break;
            }
        }
        public void DoEventBreak() {
            raise_EventBreak();
        }

        /// <summary>
        /// Appends the trimmed, comment-free lines of the document named srcFile to lines, each
        /// with its 0-based source line and a jump to the next entry. Include lines are not
        /// expanded here but queued in Funcs.Includes for Build to load afterwards. A file already
        /// in Funcs.Included is skipped, so repeated or circular includes load once.
        /// </summary>
        public void AddLines(String srcFile) {
            String sz = null;
            int i, j;
            Boolean fC = false;
            String[] rgsz = null;
            for(int iFile=0;iFile<Funcs.Included.Count;iFile++) {
                if (OOBat.SzEq(Funcs.Included[iFile], srcFile))
                    return;
            }

            // The text comes from the open document whose Name matches.
            for (int j2=0; j2<Docs.Count;j2++) {
                if (OOBat.SzEq(Docs[j2].Name, srcFile)) {
                    rgsz = Docs[j2].rgszSrc;
                    break;
                }
            }
            if (rgsz == null) {
                BuildError(-1, "", "Include file \"" + srcFile + "\" not found.");
                return;

            }
            // Recorded before the lines are read, so an include of this same file from inside it
            // returns at the check above.
            Funcs.Included.Add(srcFile);
            for (int iLine = 0; iLine < rgsz.Length; iLine++) {
                sz = rgsz[iLine].Trim();
                // fCode marks a line where code comes before a block comment that stays open, so
                // that code is kept even though fC is now set.
                Boolean fCode = false;
                {
                    for (;;) {
                        j = sz.IndexOf("/*");
                        i = sz.IndexOf("*/");
                        if (j > i && (i >= 0 || j == 0))
                            fC = true;
                        if (j > 0  && i > 0 &&j < i &&  !fC) {
                            sz = sz.Substring(0, j).Trim()+sz.Substring(i+2).Trim();
                        } else if (j > 0  && i > 0 && j > i &&  !fC) {
                            sz = sz.Substring(i+2, j).Trim();
                            fC = true;
                        } else if (j > 0 && !fC) {
                            sz = sz.Substring(0, j).Trim();
                            fC = true;
                            fCode = true;
                        } else if (i >= 0) {
                            sz = sz.Substring(i+2).Trim();
                            fC = false;
                        }else
                            break;
                    }
                };
                // A line wholly inside a block comment is dropped.
                if (fC && !fCode)
                    continue;

                // Line comments are cut after block comments have been handled.
                i = sz.IndexOf("//");
                if (i >= 0)
                    sz = sz.Substring(0, i).Trim();
                if (String.IsNullOrEmpty(sz))
                    continue;

                if (OOBat.SzEqSw(sz, "include")) {
                    // Drops the seven letters of include, then any leading or trailing characters
                    // from OOBatCmd.rgqu, leaving the file name.
                    sz = sz.Substring(7).Trim().Trim(OOBatCmd.rgqu);
                    if (String.IsNullOrEmpty(sz))
                        continue;
                    Funcs.Includes.Add(sz);
                    continue;
                }


                // Count+1 is evaluated before the append, so it is the index just after the new
                // line: the default jump falls through to the next entry.
                Insert(-1, srcFile, iLine, sz, Count+1);
            }
        }

        /// <summary>
        /// Fills cIf, cLoop and cFunc for each line from iLine on, each line starting with the
        /// previous line's values. Function and loop openers (for, switch, while, do) raise their
        /// counter on their own line and recurse. The recursion returns the index of the matching
        /// end or until, which carries the lowered outer level, and the continue steps past it. If
        /// lines are counted in cOpenIf and closed within the same frame. Returns Count when input
        /// runs out, or -i-1 for an end at line i that has nothing to close.
        /// </summary>
        Int32 CheckLevels(int iLine) {
            int cOpenIf = 0;
            for(int i=iLine; i < Count; i++) {
                // Example: the lines "if a", "x", "end" get cIf 1, 1 and 0, so the closing line
                // carries the outer level.
                this[i].cIf = i==0? 0 : this[i-1].cIf;
                this[i].cLoop = i==0? 0 : this[i-1].cLoop;
                this[i].cFunc = i==0? 0 : this[i-1].cFunc;
                if (OOBat.SzEqSw(this[i].szCode, "function")) {
                    this[i].cFunc++;
                    i = CheckLevels(i+1);
                    // Passes both the -i-1 code and running out of lines up from the nested frame.
                    if (i<0 || i >= Count)
                        return i;
                    continue;
                }
                    
                if (OOBat.SzEqSw(this[i].szCode, "for") ||
                    OOBat.SzEqSw(this[i].szCode, "switch") ||
                    OOBat.SzEqSw(this[i].szCode, "while") ||
                    OOBat.SzEqSw(this[i].szCode, "do")) {
                    this[i].cLoop++;
                    i = CheckLevels(i+1);
                    if (i<0 || i >= Count)
                        return i;
                    continue;
                }
                if (OOBat.SzEqSw(this[i].szCode, "if")) {
                    this[i].cIf++;
                    cOpenIf++;
                    continue;
                }
                // An end first closes an if opened in this frame, then the frame's loop, then its
                // function; until goes through the same checks.
                if (OOBat.SzEqSw(this[i].szCode, "end") || OOBat.SzEqSw(this[i].szCode, "until")) {
                    if (cOpenIf == 0) {
                        if (this[i].cLoop == 0) {
                            if (this[i].cFunc == 0)
                                return -i-1;
                            this[i].cFunc--;
                            return i;
                        }
                        this[i].cLoop--;
                        return i;
                    }
                    this[i].cIf--;
                    cOpenIf--;
                }
            }
            return Count;
        }
        public Int32 LineForCodeLine(int l) {
            for(int i=0; i<Count; i++) {
                if (l <= this[i].line)
                    return i;
            }
            return -1;
        }

        void BuildError(int i, String szError, String szMess) {
            BuildError(true, i, szError, szMess);
        }
        /// <summary>
        /// Formats and logs a build message. Only with i &gt;= 0 is an OOBatError added to
        /// Funcs.Errors and the file and 1-based line appended. The message text goes on the
        /// following lines, with every line break followed by a tab so continuation lines are
        /// indented. An empty szError becomes Error or Warning, depending on fError.
        /// </summary>
        void BuildError([MarshalAs(UnmanagedType.U1)] Boolean fError, int i, String szError, String szMess) {
            if (String.IsNullOrEmpty(szError))
                if (fError)
                    szError = "Error";
                else
                    szError = "Warning";
            if (i >= 0) {
                var t = fError ? TError.Error : TError.Warning;
                Funcs.Errors.Add(new OOBatError(t, this[i].srcFile, this[i].line, szMess));
                szError = szError + " in file: \"" + this[i].srcFile + "\" line: " + (this[i].line+1);
            }
            if (!String.IsNullOrEmpty(szMess)) {
                szError = szError + Environment.NewLine + szMess;
                szError = szError.Replace(Environment.NewLine, Environment.NewLine + "\t");
            }
            var t2 = fError ? TLog.Error : TLog.Warning;
            ctx.wrk.LLog(t2, szError);


        }

        /// <summary>
        /// A name for a variable, function or define: letters, digits and underscore (compared in
        /// lower case), not starting with a digit, and no operator word. A bad name is reported as
        /// a build error on line i.
        /// </summary>
        Boolean CheckName(int i, String szName) {
            // For example, "_x1" and "Ab" pass the character checks, while "1x" fails on its
            // leading digit and "a-b" fails on the hyphen.
            Boolean f = !String.IsNullOrEmpty(szName) && !Char.IsDigit(szName[0]);
            if (f) {
                foreach (Char c in szName.ToLowerInvariant()) {
                    if (szNameAccept.IndexOf(c) < 0) {
                        f = false;
                        break;
                    }
                }
            }
            // GetTop is asked last, and only for names that passed the character checks.
            if (f && OOBatCmd.GetTop(szName) > 0)
                f = false;
            if (!f)
                BuildError(i, "", "Invalid name \"" + szName + "\"");
            return f;
        }

        /// <summary>
        /// Runs the built document from its first line on the worker thread. Exit ends the run
        /// normally and logs its text; an error is logged with the file and line where it
        /// happened. Returns false after an error or a stop request.
        /// </summary>
        public Boolean Run() {
            String sz = null;
            // Clears state left by an earlier run, including frames left behind when Func was left
            // by a throw, since Func pops only on Return.
            FuncStack.Clear();
            CmdLine = -1;
            // Breakpoints are checked only when RunMode is set and its Index is 0; BreakAll can
            // still pause a run otherwise.
            fdebug = ctx.RunMode != null && ctx.RunMode.Index == 0;
            fStepOver = false;
            BreakStepOver = false;
            BreakStepInto = false;
            // The values -1, 0 and null match no real position, so the first breakpoint reached is
            // never taken for the place just resumed from.
            pCode = -1;
            pStack = 0;
            pSrcFile = null;
            try {
                Func(0, ref sz);
            } catch (ExitException e) {
                if (!String.IsNullOrEmpty(e.szExit))
                    ctx.wrk.LLog(TLog.Info, "Exit: " + e.szExit);
            } catch (Exception e) {
                String szAt = "";
                // CmdLine still holds the failing line, because Func assigns the next index only
                // after Do returns.
                if (CmdLine >= 0 && CmdLine < Count)
                    szAt = "file: \"" + this[CmdLine].srcFile + "\" line: " + (this[CmdLine].line + 1) + Environment.NewLine + "\t";
                ctx.wrk.LLog(TLog.Error, szAt + e.Message);
            }
            CmdLine = -1;
            ctx.wrk.Execute = false;
            // Success needs an error count of zero and no cancellation request on the worker.
            return ctx.wrk.Errors == 0 && !ctx.wrk.wrk.CancellationPending;
        }

        /// <summary>
        /// Disposes every built line, then Funcs, and drops all EventBreak handlers so the document
        /// keeps no subscribers.
        /// </summary>
        void DisposeManaged() {
            for (int i = 0; i < lines.Count; i++)
                lines[i].Dispose();
            lines.Clear();
            if (Funcs != null)
                Funcs.Dispose();
            EventBreak = null;
        }

        /// <summary>
        /// Pushes the channels found by the last Build onto ctx.pat and ctx.ana, clearing each list
        /// first so repeated calls don't add duplicates. A null target is skipped.
        /// </summary>
        public void AddDig() {
            if (ctx.pat != null) {
                ctx.pat.Channels.Clear();
                for (int i=0; i<PatChannels.Count; i++) {
                    ctx.pat.Channels.Add(PatChannels[i].type, PatChannels[i].szName);
                }
            }
            if (ctx.ana != null) {
                ctx.ana.Channels.Clear();
                for (int i = 0; i < AnaChannels.Count; i++) {
                    ctx.ana.Channels.Add(AnaChannels[i].type, AnaChannels[i].szName);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean Build() {
            Int32 i, j, k, x1, x2, x3, cif, idx;
            OOBatLine l;
            String[] rgsz;
            String szLine;
            String szFor, szEnd, szIncrement, szInit, szVar;
            String szLabel;
            String szCond;
            String szParam;
            String[] rgParam;
            OOBatFunc func;

            String szValue;
            String szName;

            String[] fq = null;

            try {
                // Everything from an earlier build is dropped, so Build can be called again on
                // changed text.
                lines.Clear();
                Funcs.Clear();
                PatChannels.Clear();
                AnaChannels.Clear();

                ctx.wrk.Errors = 0;
                ctx.wrk.Warnings = 0;
                if (ctx.wrk.Errors == 0) {
                    // Loads this document, then each queued include. The loop reads Includes.Count
                    // on every pass, so includes named inside included files are loaded as well.
                    AddLines(Name);
                    if (Funcs.Includes.Count != 0) {
                        // Placed after the main file's lines and before any included code, with a
                        // source line one past the main file's last line, so that a return ends
                        // the main body ahead of the included code.
                        Insert(-1, this.Name, this.rgszSrc.Length, "return", -1);
                        for(int iF=0; iF<Funcs.Includes.Count; iF++) {
                            AddLines(Funcs.Includes[iF]);
                        }

                    }
                }
                if (ctx.wrk.Errors == 0) {
                    // Takes each define out of the program: "define N = 5" splits into N and 5,
                    // which go to ctx.Funcs.DefAdd. The line is removed only when its name is
                    // valid.
                    for (i = 0; ctx.wrk.Errors < 20 && i < this.Count; i++) {
                        if (!OOBat.SzEqSw(this[i].szCode, "define"))
                            continue;
                        var rgs = new string[] {"define ", "="};
                        // Expects exactly two parts: the name and the value.
                        fq = OOBat.SzScanf(this[i].szCode, rgs);
                        if (fq == null || fq.Length != 2) {
                            BuildError(i, "", "Invalid define.");
                            continue;
                        }
                        szName = fq[0].Trim();
                        szValue = fq[1].Trim();
                        if (CheckName(i, szName)) {
                           if(!ctx.Funcs.DefAdd(szName, szValue)) {
                               BuildError(i, "", "Invalid define name or redefinition of \"" + szName + "\"");

                            }
                            // Remove shifts the later lines down, so i-- makes the loop look at
                            // the line that moved into this index.
                            Remove(i);
                            i--;
                        }

                    }
                }
                
                if (ctx.wrk.Errors == 0) {
                    // Splits one-line forms at the first colon outside quotes. "case 3: x = 1"
                    // becomes case 3, x = 1 and break, and "if a: x = 1" becomes if a, x = 1 and
                    // end. No end is added when the next line is elseif or else, so the chain
                    // carries on. Other lines with a colon, such as labels, are left as they are.
                    for (i = 0; ctx.wrk.Errors < 20 && i < this.Count; i++) {
                        szLine = this[i].szCode;
                        if (!szLine.Contains(":"))
                            continue;
                        idx = -1;
                        // Skips quoted text: when an opening quote comes before the next colon, x1
                        // moves past the matching closing quote. In if s == "a:b": y = 1, the
                        // colon at index 10 lies inside the string, so the search resumes at 13
                        // and finds the colon there.
                        for (x1=0; x1 < szLine.Length; ) {
                            x2 = szLine.IndexOfAny(OOBatCmd.rgqu, x1);
                            x3 = szLine.IndexOf(':', x1);
                            if (x2>0 && x2<x3) {
                                x3 = -1;
                                var chQu = szLine[x2];
                                x1 = x2+1;
                                if (x1 >= szLine.Length)
                                    break;
                                x2 = szLine.IndexOf(chQu, x1);
                                if (x2 < 0)
                                    break;
                                x1 = x2 + 1;
                                continue;
                            }
                            idx=x3;
                            break;
                        }
                        if (idx < 0)
                            continue;
                        szCond = szLine.Substring(0, idx).Trim();
                        szLabel  = szLine.Substring(idx+1).Trim();
                        if (OOBat.SzEqSw(szLine, "case") || OOBat.SzEqSw(szLine, "default")) {
                            this[i].szCode = szCond;
                            i++;
                            // The four-argument Insert records Name as the source file and uses
                            // the source line of the line being split.
                            Insert(i, this[i-1].line, szLabel, i+1);
                            i++;
                            Insert(i, this[i-1].line, "break", i+1);
                        } else if (OOBat.SzEqSw(szLine, "if") || OOBat.SzEqSw(szLine, "elseif") || OOBat.SzEqSw(szLine, "else") ) {
                            this[i].szCode = szCond;
                            i++;
                            Insert(i, this[i-1].line, szLabel, i+1);
                            // Line i is now the inserted statement, so i+1 is the original next
                            // line.
                            if (i<Count-1 && (OOBat.SzEqSw(this[i+1].szCode, "elseif") || OOBat.SzEqSw(this[i+1].szCode, "else")))
                                continue;
                            i++;
                            Insert(i, this[i-1].line, "end", i+1);
                        }
                    }

                }
                if (ctx.wrk.Errors == 0 && Count != 0) {
                    // A negative result encodes the index of an unmatched end; any level still
                    // open at the last line means a block was never closed.
                    cif = CheckLevels(0);
                    if (cif<0)
                        BuildError(-cif-1, "", "End?");
                    else if (cif != this.Count || this[cif-1].cIf != 0 || this[cif-1].cLoop != 0 || this[cif-1].cFunc != 0)
                        BuildError(-1, "", "Functions, conditions or loops are not closed.");
                }
                if (ctx.wrk.Errors == 0) {
                    for (i = 0; ctx.wrk.Errors < 20 && i < this.Count; i++) {
                        if (this[i].cFunc == 0)
                            continue;
                        x1 = i;
                        while (ctx.wrk.Errors < 20 && i < this.Count && this[i].cFunc > 0)
                            i++;
                        if (i >= Count) {
                            BuildError(-1, "", "Functions are not closed.");
                            continue;
                        }
                        if (i >= Count) {
                            BuildError(i, "", "Function redefinition or invalid name.");
                            continue;
                        }
                        this[i].szCode = "Return";
                        szParam = this[x1].szCode.Substring(9).Trim();
                        rgParam = szParam.Split(OOBat.rgsep, StringSplitOptions.RemoveEmptyEntries);
                        if (rgParam.Length == 0) {
                            BuildError(x1, "Systax error", "Expecting function name and parameters.");
                            continue;
                        }

                        if(CheckName(i, rgParam[0])) {
                            func = Funcs.Add(rgParam[0], x1, i, rgParam.Length - 1);
                            for (j = 1; j < rgParam.Length; j++)
                                if (CheckName(i, rgParam[j]))
                                    func.Locals.Add(rgParam[j]);
                            // szCode is cleared because the line is now represented by cmd.
                            this[x1].szCode = null;
                            this[x1].cmd = new OOBatCmd(this.ctx, 0, 0, this.Name, i);
                            this[x1].cmd.op = TOp.FuncDef;
                            this[x1].cmd.Func = func;
                            this[x1].jFalse = i+1;
                            this[x1].jTrue = i+1;
                        }
                    }
                }

                if (ctx.wrk.Errors == 0) {
                    for (i = 0; ctx.wrk.Errors < 20 && i < this.Count; i++) {
                        // The goto target is searched among lines of the same function. Inside a
                        // function, x1 walks back to the first line with that function's cFunc,
                        // and the search stops where cFunc changes. At top level the whole program
                        // is scanned, but only lines with cFunc 0 can match. The goto line jumps
                        // to the label line itself.
                        if (OOBat.SzEqSw(this[i].szCode, "goto")) {
                            szName = this[i].szCode.Substring(4).Trim();
                            this[i].szCode = null;
                            if (String.IsNullOrEmpty(szName)) {
                                BuildError(i, "Syntax error", "If condition: " + OOBatCmd.rgState[1]);
                                continue;
                            }
                            x1 = this[i].cFunc == 0 ? 0 : i;
                            while (x1 > 0 && this[x1].cFunc == this[i].cFunc)
                                x1--;
                            if (this[x1].cFunc != this[i].cFunc)
                                x1++;
                            var fFound = false;
                            for ( ; x1<Count && (this[i].cFunc == 0 || this[x1].cFunc == this[i].cFunc); x1++) {
                                if (this[x1].cFunc == this[i].cFunc && OOBat.SzEq(this[x1].szCode, ":" + szName)) {
                                    this[i].jFalse = x1;
                                    this[i].jTrue = x1;
                                    fFound = true;
                                    break;
                                }
                            }
                            if (fFound == false)
                                BuildError(i, "", "Label \"" + szName + "\" not found");
                        } else if (OOBat.SzEqSw(this[i].szCode, "if")) {
                            x3 = i+1;
                            while (x3 < Count && this[x3].cIf >= this[i].cIf)
                                x3++;
                            x2 = x3;
                            j = 0;
                            this[i].szCode = this[i].szCode.Substring(2).Trim();
                            for (x1=i; x1<x3;x1++) {
                                if (this[x1].cIf != this[i].cIf)
                                    continue;
                                if (OOBat.SzEq(this[x1].szCode, "else")) {
                                    if (j != 0)
                                        BuildError(false, x1, "", "Unreachable code, multiple else.");
                                    j++;
                                }
                            }

                            for (x1 = x3-1; x1 > i;x1--) {
                                if (this[x1].cIf != this[i].cIf)
                                    continue;
                                if (OOBat.SzEqSw(this[x1].szCode, "elseif")) {
                                    this[x1-1].jTrue = x3;
                                    this[x1-1].jFalse = x3;
                                    this[x1].jFalse = x2;
                                    this[x1].szCode = this[x1].szCode.Substring(6).Trim();
                                    x2 = x1;
                                } else if(OOBat.SzEq(this[x1].szCode, "else")) {
                                    this[x1-1].jTrue = x3;
                                    this[x1-1].jFalse = x3;
                                    this[x1].szCode = null;
                                    this[x1].jTrue = x2;
                                    this[x1].jFalse = x2;
                                    x2 = x1+1;
                                }
                            }
                            this[x3].szCode = null;
                            this[i].jFalse = x2;
                        }
                    }
                }

                if (ctx.wrk.Errors == 0) {
                    // Rewrites loops. A for becomes var i = start, followed by an inserted
                    // condition line i<=limit; its end line becomes the step i = i + step and
                    // jumps back to the condition, which exits to the line after the end. A while
                    // keeps its condition on the header line, and its end line is emptied. A do
                    // line is emptied, and its until keeps only the condition, whose jTrue goes
                    // back to the do.
                    for (i = 0, j=0; ctx.wrk.Errors < 20 && i < this.Count; i++) {
                        k = 0;
                        if (OOBat.SzEqSw(this[i].szCode, "for"))
                            k = 1;
                        else
                            if (OOBat.SzEqSw(this[i].szCode, "while"))
                            k = 2;
                        else
                          if (OOBat.SzEqSw(this[i].szCode, "do"))
                                k = 3;
                        if (k == 0)
                            continue;
                        szIncrement = "";
                        szEnd = "0";
                        szInit = "0";
                        szFor = "1";

                        j++;
                        if (k == 1) {
                            rgsz = null;
                            // "for i = 1 : 10" scans to i, 1, 10 with step 1, and "for i = 0 : 2 :
                            // 10" scans to i, 0, 2, 10, where the third part is the step.
                            var rg = new string[] { "for ", "=", ":", ":" };
                            rgsz = OOBat.SzScanf(this[i].szCode, rg);
                            if (rgsz != null) {
                                if (rgsz.Length < 3 || String.IsNullOrEmpty(rgsz[0]) || String.IsNullOrEmpty(rgsz[1]) || String.IsNullOrEmpty(rgsz[2]) ||
                                    rgsz.Length == 4 && String.IsNullOrEmpty(rgsz[3])) {
                                    BuildError(i, "Systax error", "For loop: " + OOBatCmd.rgState[5]);
                                    continue;
                                }
                                // szIncrement receives the loop variable, szEnd the start value,
                                // szInit the limit and szFor the step.
                                szIncrement = rgsz[0];
                                szEnd = rgsz[1];
                                if (rgsz.Length == 4) {
                                    szInit = rgsz[3];
                                    szFor = rgsz[2];
                                } else
                                    szInit = rgsz[2];
                            }

                            this[i].szCode = "var " + szIncrement + " = " + szEnd;
                            i++;
                            // i now indexes the inserted condition line. It copied the raised
                            // cLoop from the header, so the end search below works from it.
                            Insert(i, this[i-1].line, szIncrement + "<=" + szInit, i+1);
                        } else if (k == 2) {
                            szIncrement = this[i].szCode.Substring(5);
                            this[i].szCode = szIncrement;
                        } else if (k == 3) {
                            this[i].szCode = null;
                        }
                        // x2 is the loop's closing end or until line: the first line whose cLoop
                        // falls below the header's.
                        for(x2=i+1; x2<Count && this[x2].cLoop >= this[i].cLoop;x2++)
                            ;
                        if (k == 1 || k == 2) {
                            this[i].jFalse = x2 + 1;
                            if (k == 1)
                                this[x2].szCode = szIncrement + " = " + szIncrement + " + " + szFor;
                            else if (k == 2)
                                this[x2].szCode = null;
                            this[x2].jTrue = i;
                            this[x2].jFalse = i;
                            // The end line takes the header's source line, so stepping shows the
                            // loop header while the step and the jump back run.
                            this[x2].line = this[i].line;

                        } else if (k == 3) {
                            this[x2].jTrue = i;
                            this[x2].szCode = this[x2].szCode.Substring(5).Trim();
                        }
                        // Resolves continue and break at this loop's own level; deeper ones are
                        // handled with their own loop. A continue goes to the step line for for,
                        // to the condition for while and to the until test for do. A break n goes
                        // past the closing line of the n-th enclosing level: break 2 at cLoop 2
                        // jumps past the first line whose cLoop is 0.
                        for(x1=i+1; x1<x2; x1++) {
                            if (this[x1].cLoop != this[i].cLoop)
                                continue;
                            if (OOBat.SzEqSw(this[x1].szCode, "continue")) {
                                this[x1].szCode = null;
                                if (k == 1) {
                                    this[x1].jTrue = x2;
                                    this[x1].jFalse = x2;
                                } else if (k == 2) {
                                    this[x1].jTrue = i;
                                    this[x1].jFalse = i;
                                } else if (k == 3) {
                                    this[x1].jTrue = x2;
                                    this[x1].jFalse = x2;
                                }
                            } else if (OOBat.SzEqSw(this[x1].szCode, "break")) {
                                j = 0;
                                if (OOBat.SzEq(this[x1].szCode, "break"))
                                    j = 1;
                                else
                                    j = (int)OOBatCmd.Parse(this[x1].szCode.Substring(5).Trim());
                                // The level must name an open loop or switch around the break.
                                if (j < 1 || j > this[x1].cLoop) {
                                    BuildError(x1, "", "Break level should be between 1 and " + this[x1].cLoop);
                                    continue;
                                }
                                for(x3=x1; x3<Count && this[x3].cLoop > this[x1].cLoop - j;x3++)
                                    ;
                                this[x1].szCode = null;
                                this[x1].jTrue = x3 + 1;
                                this[x1].jFalse = x3 + 1;
                            }
                        }
                    }
                }
                if (ctx.wrk.Errors == 0) {
                    // Rewrites switch. The switch and end lines are emptied, and the switch line
                    // jumps to the end. Each case line is replaced by a comparison szCond ==
                    // value, inserted at j in front of the old switch line; Insert's jump argument
                    // x2+1 is the case body once the case line is removed, and jFalse is the next
                    // comparison. Jumps that targeted the switch now land on the first comparison.
                    // Case bodies run on into each other, apart from the break added to one-line
                    // cases.
                    for (i=0,j=0; ctx.wrk.Errors < 20 && i<this.Count; i++) {
                        if (!OOBat.SzEqSw(this[i].szCode, "switch"))
                            continue;
                        szCond = this[i].szCode.Substring(7).Trim();
                        x3 = i;
                        while(x3 < Count && this[x3].cLoop >= this[i].cLoop)
                            x3++;
                        this[x3].szCode = null;
                        this[i].szCode = null;
                        this[i].jFalse = x3;
                        this[i].jTrue = x3;
                        this[i].line = this[x3].line;
                        j = i;
                        

                        for(x2=i+1; x2<x3;x2++) {
                            if (this[x2].cLoop != this[i].cLoop)
                                continue;
                            if (OOBat.SzEqSw(this[x2].szCode, "continue")) {
                                this[x2].szCode = null;
                                this[x2].jTrue = i;
                                this[x2].jFalse = i;
                            }else if (OOBat.SzEqSw(this[x2].szCode, "break")) {
                                k = 0;
                                if (OOBat.SzEq(this[x2].szCode, "break"))
                                    k = 1;
                                else
                                    k = (int)OOBatCmd.Parse(this[x2].szCode.Substring(5).Trim());
                                if (k < 1 || k > this[x2].cLoop) {
                                    BuildError(x2, "", "Break level should be between 1 and " + this[x2].cLoop);
                                    continue;
                                }
                                for(x1=x2; x1<Count && this[x1].cLoop > this[x2].cLoop - k;x1++)
                                    ;
                                this[x2].szCode = null;
                                this[x2].jTrue = x1 + 1;
                                this[x2].jFalse = x1 + 1;
                            } else if (OOBat.SzEqSw(this[x2].szCode, "case")) {
                                szLine = this[x2].szCode.Substring(4).Trim();
                                // Insert followed by Remove keeps the line count, so x2 and x3
                                // stay valid, and after the continue the loop examines the first
                                // statement of this case.
                                Insert(j, this[x2].line, szCond + " == " + szLine, x2+1);
                                this[j].jFalse = j+1;
                                // The comparison takes its levels from the line after it, because
                                // Insert copied them from the line before, which at j = i sits
                                // outside the switch.
                                this[j].cIf = this[j+1].cIf;
                                this[j].cLoop = this[j+1].cLoop;
                                this[j].cFunc = this[j+1].cFunc;
                                j++;
                                this.Remove(x2+1);
                                continue;
                            }
                                
                        }
                        // Only one default is accepted. It becomes an empty line placed after the
                        // comparisons, whose jump argument is the default body.
                        var fDefault = false;
                        for(x1=i; x1<x3; x1++) {
                            if (this[x1].cLoop != this[i].cLoop)
                                continue;
                            if (OOBat.SzEqSw(this[x1].szCode, "default")) {
                                if (fDefault) {
                                    BuildError(x1, "Syntax error", "One default block is expected is switch statement.");
                                    continue;
                                }
                                fDefault = true;
                                Insert(j, this[x1].line, null, x1+1);
                                this[j].jFalse = j+1;
                                this[j].cIf = this[j+1].cIf;
                                this[j].cLoop = this[j+1].cLoop;
                                this[j].cFunc = this[j+1].cFunc;
                                j++;
                                this.Remove(x1+1);

                            }
                        }

                    }
                }

                if (ctx.wrk.Errors == 0) {
                    // Labels are blanked only now, after goto has matched them by their text.
                    for (i = 0; i < this.Count;i++) {
                        if (this[i].szCode != null) {
                            if (this[i].szCode.StartsWith(":"))
                                this[i].szCode = null;
                        }
                    }
                }

                if (ctx.wrk.Errors == 0) {
                    // Declares variables. Each var name is added to Funcs.Locals as set by
                    // SetLocalsForLine(i), or to ctx.Funcs.Globals when that is null, and the line
                    // keeps only the name = value part for Decode. The var lines made from for
                    // loops are declared here too. A second declaration only warns.
                    for (i=0; i<this.Count; i++) {
                        if (!OOBat.SzEqSw(this[i].szCode, "var"))
                            continue;
                        rgsz = new String[]  {"var ", "="};
                        szVar = null;
                        OOBatVars varLocal = null;
                        fq = OOBat.SzScanf(this[i].szCode, rgsz);
                        if (fq != null && fq.Length >= 1) {
                            szVar  = fq[0].Trim();
                            if (!CheckName(i, szVar))
                                continue;
                            Funcs.SetLocalsForLine(i);
                            varLocal = Funcs.Locals;
                            if (ctx.Funcs.Locals != null && ctx.Funcs.Globals[szVar] != null)
                                BuildError(false, i, "", "Global variable exists also with local variable name \""+ szVar + "\"");
                            
                            if (varLocal == null)
                                varLocal = ctx.Funcs.Globals;
                            if (varLocal[szVar] != null)
                                BuildError(false, i, "", "Redefinition of variable \""  + szVar + "\"");
                            else if (varLocal.Add(szVar) == null) 
                                BuildError(i, "", "Invalid variable name \"" + szVar + "\"");  
                            this[i].szCode = this[i].szCode.Substring(4).Trim();
                        }
                    }
                }

                if (ctx.wrk.Errors == 0) {
                    // Decodes each line after selecting the locals for its position. A Custom Add
                    // command whose target is ctx.pat.Channels or ctx.ana.Channels (tested by
                    // reference through the object casts) adds channels: the first argument is
                    // paired with each later one up to the first null. Each pair goes both to
                    // PatChannels or AnaChannels and to the target list. A failing line is
                    // reported and the loop goes on.
                    for (i=0; i<Count;i++) {
                        try {
                            l = this[i];
                            Funcs.SetLocalsForLine(i);
                            l.Decode();
                            if (l.cmd!=null && l.cmd.op == TOp.Custom && OOBat.SzEq("Add", l.cmd.szCustom)) {
                                
                                if (ctx.pat != null && (object)l.cmd.bParam == (object)ctx.pat.Channels) {
                                    szName = l.cmd.N[0].SzData;
                                    for (j = 1; j<l.cmd.N.Length;j++) {
                                        if (l.cmd.N[j] == null)
                                            break;
                                        var ch = new OOBatDigChannel(szName, l.cmd.N[j].SzData);
                                        PatChannels.Add(ch);
                                        ctx.pat.Channels.Add(ch.type, ch.szName);
                                    }
                                } else if (ctx.ana != null && (object)l.cmd.bParam == (object)ctx.ana.Channels) {
                                    szName = l.cmd.N[0].SzData;
                                    for (j = 1; j < l.cmd.N.Length; j++) {
                                        if (l.cmd.N[j] == null)
                                            break;
                                        var ch = new OOBatDigChannel(szName, l.cmd.N[j].SzData);
                                        AnaChannels.Add(ch);
                                        ctx.ana.Channels.Add(ch.type, ch.szName);
                                    }
                                }
                            }
                        } catch (Exception e) {
                            BuildError(i, "", e.Message);
                        }
                    }
                }
                Funcs.SetLocalsForLine(-1);
            }
            catch (Exception e) {
                // An exception outside the per-line decode ends the build and is logged without a
                // line.
                BuildError(-1, "Unexpected error.", e.Message);
            }
            if (ctx.wrk.Errors == 0) {
                Built = true;
                return true;
            }
            return false;
        }

        public Int32 Count { get { return lines.Count; } }
        public OOBatLine this[int i] { get { return lines[i]; } }

        /// <summary>
        /// With idx &lt; 0 the line is simply appended and nothing is renumbered. Otherwise every
        /// jTrue, jFalse and function Start or End above idx moves up by one before the insert. A
        /// target equal to idx is left alone, so it now reaches the new line. The new line copies
        /// cIf, cLoop and cFunc from the line before it; at index 0 it keeps what OOBatLine gives
        /// it.
        /// </summary>
        void Insert(int idx, String srcFile, int line, String sz, int jump) {
            if (idx < 0)
                lines.Add(new OOBatLine(ctx, srcFile, line, sz, jump));
            else {
                for (int i=0; i<lines.Count; i++) {
                    if (lines[i].jTrue > idx)
                        lines[i].jTrue++;
                    if (lines[i].jFalse > idx)
                        lines[i].jFalse++;
                }
                for(int i=0; i<Funcs.rg.Count; i++) {
                    if (Funcs.rg[i].Start > idx)
                        Funcs.rg[i].Start++;
                    if (Funcs.rg[i].End > idx)
                        Funcs.rg[i].End++;
                }
                lines.Insert(idx, new OOBatLine(ctx, srcFile, line, sz, jump));
                if (idx != 0) {
                    lines[idx].cIf = lines[idx-1].cIf;
                    lines[idx].cLoop = lines[idx-1].cLoop;
                    lines[idx].cFunc = lines[idx-1].cFunc;
                }
            }
        }
        /// <summary>
        /// Lines made by Build's passes use this overload, which records the document's Name as
        /// their source file.
        /// </summary>
        void Insert(int idx, int line, String sz, int jump) {
            Insert(idx, Name, line, sz, jump);
        }

        /// <summary>
        /// Mirror of Insert: targets above idx move down by one, so a jump to the removed line now
        /// reaches the line that follows it.
        /// </summary>
        void Remove(int idx) {
            for (int i=0; i < lines.Count; i++) {
                if (lines[i].jTrue > idx)
                    lines[i].jTrue--;
                if (lines[i].jFalse > idx)
                    lines[i].jFalse--;
            }
            for(int i=0; i<Funcs.rg.Count; i++) {
                if (Funcs.rg[i].Start > idx)
                    Funcs.rg[i].Start--;
                if (Funcs.rg[i].End > idx)
                    Funcs.rg[i].End--;
            }
            lines.RemoveAt(idx);
        }

        /// <summary>
        /// Runs lines from index line until a Return, an Exit, a jump outside the program or
        /// cancellation. Each ordinary line's Do gives the next index. The caller's CmdLine is
        /// pushed first and restored on Return, so a nested call resumes the caller's position.
        /// More than 512 saved frames raises an error instead of overflowing the stack.
        /// </summary>
        public void Func(int line, ref String sz) {
            if (FuncStack.Count > 512)
                throw new Exception("Excessively deep or infinite function recursion.");
            FuncStack.Push(CmdLine);
            CmdLine = line;
            while (!ctx.wrk.wrk.CancellationPending && CmdLine >= 0 && CmdLine < Count) {
                // A pause happens in three cases. With step over (BreakAll and fStepOver), it
                // comes once the source line or file differs from the last pause and the call
                // depth is no deeper. With BreakAll and no step over, it comes at every line.
                // While debugging, it comes at a breakpoint on this source line, unless line, file
                // and depth equal the last pause, so several built lines from one source line
                // don't stop repeatedly.
                if (ctx.wrk.BreakAll ||  fdebug) {
                    iCode = this[CmdLine].line;
                    iSrcFile = this[CmdLine].srcFile;
                    if ((ctx.wrk.BreakAll && fStepOver && ((pCode != iCode || pSrcFile != iSrcFile) && FuncStack.Count <= pStack)) ||
                        ((ctx.wrk.BreakAll && fStepOver==false) || (fdebug && (Break.Contains(iCode) && (pCode != iCode || pSrcFile != iSrcFile || FuncStack.Count != pStack))))
                        ) {
                        // Reports 3 to the worker's progress handler, then polls every millisecond
                        // until another thread sets BreakStepOver or BreakStepInto or cancellation
                        // is requested. After resuming it reports 2.
                        ctx.wrk.wrk.ReportProgress(3);
                        fStepOver = false;
                        while (!ctx.wrk.wrk.CancellationPending) {
                            if (BreakStepOver) {
                                BreakStepOver = false;
                                fStepOver = true;
                                break;
                            }
                            if (BreakStepInto) {
                                BreakStepInto = false;
                                fStepOver = false;
                                break;
                            }
                            Thread.Sleep(1);
                        }
                        // RunMode is read again because it may have changed during the pause; the
                        // position stored here is what the next pause is compared with.
                        fdebug = ctx.RunMode.Index==0 ? true:false;
                        pStack = FuncStack.Count;
                        pSrcFile = iSrcFile;
                        pCode = iCode;
                        ctx.wrk.wrk.ReportProgress(2);
                        
                    }
                }
                // Execute is true only while a line runs; it is cleared after Do, on leaving the
                // loop, and in Run.
                ctx.wrk.Execute = true;
                // Exit is thrown rather than returned, so every nested frame unwinds up to Run.
                if (this[CmdLine].cmd != null && this[CmdLine].cmd.op == TOp.Exit) {
                    throw new ExitException(this[CmdLine].cmd.SzData);
                }
                // Return hands its text back through sz and restores the CmdLine that was current
                // when this frame began.
                if (this[CmdLine].cmd != null && this[CmdLine].cmd.op == TOp.Return) {

                    sz  = this[CmdLine].cmd.SzData;
                    CmdLine = FuncStack.Pop();
                    return;
                }
                CmdLine = this[CmdLine].Do();
                ctx.wrk.Execute = false;
            }
            // Reached when the index leaves the program or on cancellation; CmdLine -1 marks that
            // nothing is running.
            CmdLine = -1;
            ctx.wrk.Execute = false;

        }
        /// <summary>
        /// Stores Break under bat.doc.&lt;sz&gt;.break, where sz is a key part supplied by the
        /// caller.
        /// </summary>
        public void SaveSettings(AppSettings cfg, String sz) {
            sz = "bat.doc." + sz + ".";
            cfg.SetArray(sz + "break", Break);

        }
        /// <summary>
        /// Reads the same key back into Break. BreakLine expects the list in ascending order, as it
        /// was when saved.
        /// </summary>
        public void LoadSettings(AppSettings cfg, String sz) {
            sz  = "bat.doc." + sz + ".";
            cfg.GetArray(sz + "break", Break);
        }
        /// <summary>
        /// Only managed clean-up exists, so a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean a) {
            if (a)
                DisposeManaged();
        }
        /// <summary>
        /// Releases managed state and tells the GC that no finalization is needed.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
