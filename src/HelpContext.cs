/*
 * Holds one script line: its source text, file and line, the command tree that OOBatCmd.Decode
 * builds from the text, and two jump targets that Do chooses between after evaluating the tree. A
 * new line starts with both targets equal, so it goes on to that one place until they are set
 * apart; Recode marks a line with differing targets by putting "if " in front. Clear and Dispose
 * free the tree but keep the text, so Decode can run again. OOBatDigChannel turns a channel type
 * name into a TIntType.
 */
namespace Instrumentation {
    using System;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Media;
    using Instrumentation;

    public partial class OOBatLine : IDisposable {
        /// <summary>
        /// Backing delegate for EventLog; add and remove lock the instance through
        /// MethodImplOptions.Synchronized, so two subscribers joining at once don't overwrite each
        /// other's combined delegate.
        /// </summary>
        private SimpleEventIntString evEventLog; // Event EventLog

        public OOBatLine(OOBatContext ctx, string srcFile, int line, string szCode, int jump) {
            this.ctx = ctx;
            this.srcFile = srcFile;
            this.line = line;
            this.szCode = szCode;
            this.jTrue = jump;
            this.jFalse = jump;
            // cmd is still null here, so Clear only resets the counters.
            Clear();
        }

        public string szCode;
        public string srcFile;
        public int line;
        public int jTrue;
        public int jFalse;
        public OOBatCmd cmd;
        public OOBatContext ctx;
        public int cIf;
        public int cLoop;
        public int cFunc;
        private int iNewDef;

        // Event: EventLog
        public event SimpleEventIntString EventLog {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                evEventLog = (SimpleEventIntString)Delegate.Combine(evEventLog, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                evEventLog = (SimpleEventIntString)Delegate.Remove(evEventLog, value);
            }
        }

        protected void raise_EventLog(int value0, string value1) {
            SimpleEventIntString ev = null;
            // Copied to a local first, so a handler removed on another thread between the check
            // and the call can't leave a null delegate to invoke.
            ev = this.evEventLog;
            if (ev != null) {
                ev(value0, value1);
            }
        }

        /// <summary>
        /// Drops the decoded command and the nesting counters; the code text, source place and
        /// jumps stay, so a line can be decoded again or reused for new code.
        /// </summary>
        public void Clear() {
            if (this.cmd != null) {
                this.cmd.Dispose();
            }
            this.cmd = null;
            this.cIf = 0;
            this.cLoop = 0;
            this.cFunc = 0;
            this.iNewDef = 0;
        }

        private void DisposeManaged() {
            Clear();
        }

        public bool Decode() {
            // Empty text leaves cmd untouched, and Do then steps to jTrue. Syntax errors are
            // thrown by OOBatCmd.Decode, so the true result carries no information.
            if (string.IsNullOrEmpty(szCode)) {
                return true;
            }
            this.cmd = OOBatCmd.Decode(this.ctx, this.szCode, this.srcFile, this.line);
            return true;
        }

        public int Do() {
            double d = double.NaN;
            string sz = null;

            d = double.NaN;
            sz = null;

            if (this.cmd != null) {
                // Data is read before SzData. When the result is text, Data leaves it waiting in
                // szData and SzData hands it back, so the command runs once.
                d = this.cmd.Data;
                if (Double.IsNaN(d)) {
                    sz = this.cmd.SzData;
                }
            } else {
                return jTrue;
            }
            // A number is true unless it is 0, and text is true unless it equals "false". For
            // example, 3 gives jTrue, while 0 or "false" gives jFalse.
            if ((!Double.IsNaN(d) && d != 0) || (Double.IsNaN(d) && !OOBat.SzEq(sz, "false"))) {
                return this.jTrue;
            }
            return this.jFalse;
        }

        public string Recode() {
            string sz = "";

            if (jTrue != jFalse) {
                sz += "if ";
            }
            if (cmd != null) {
                sz += cmd.Text;
            }
            return sz;
        }
        protected virtual void Dispose(bool fDisposing) {
            if (fDisposing) {
                this.DisposeManaged();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }


    public class OOBatDigChannel {
        public TIntType type;
        public string szName;

        public OOBatDigChannel(string szType, string szName) {
            // A name that matches none of these leaves type at its default, and no error is
            // raised.
            if (OOBat.SzEq(szType, "Signal")) {
                type = TIntType.Signal;
            } else if (OOBat.SzEq(szType, "Bus")) {
                type = TIntType.Bus;
            } else if (OOBat.SzEq(szType, "Parallel")) {
                type = TIntType.Parallel;
            } else if (OOBat.SzEq(szType, "SPI")) {
                type = TIntType.SPI;
            } else if (OOBat.SzEq(szType, "I2C")) {
                type = TIntType.I2C;
            } else if (OOBat.SzEq(szType, "UART")) {
                type = TIntType.UART;
            }
            this.szName = szName;
        }
    }
}
