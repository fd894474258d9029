/*
 * Wraps a BackgroundWorker that reports progress and supports cancellation, and routes log text
 * from it. Log prefixes the text by level and counts errors and warnings. While the worker is
 * busy, the text goes through ReportProgress; otherwise EventLog is raised directly. Dispose frees
 * the worker and clears every handler.
 */
using System;
using System.ComponentModel;

namespace Instrumentation
{
	public partial class OOBatWrk : IDisposable
	{
		public OOBatWrk()
		{
			wrk = new BackgroundWorker();
			wrk.WorkerReportsProgress = true;
			wrk.WorkerSupportsCancellation = true;
		}

		public bool IsBusy
		{
			get
			{
				bool result;
				// Reads false once Dispose has set the worker to null.
				if (wrk == null)
				{
					result = false;
				}
				else
				{
					result = wrk.IsBusy;
				}
				return result;
			}
		}

		public event SimpleEventIntString EventLog;

		public void DoEventLog(int i, string sz)
		{
			// Copying the delegate to a local means a handler removed on another thread between
			// the null check and the call cannot cause a null invocation.
			SimpleEventIntString eventLog = this.EventLog;
			if (eventLog != null)
			{
				eventLog(i, sz);
			}
		}

		public event SimpleEvent EventBuild;

		public void DoEventBuild()
		{
			SimpleEvent eventBuild = this.EventBuild;
			if (eventBuild != null)
			{
				eventBuild();
			}
		}

		public event SimpleEvent EventDebug;

		public void DoEventDebug()
		{
			SimpleEvent eventDebug = this.EventDebug;
			if (eventDebug != null)
			{
				eventDebug();
			}
		}

		public void LLog(TLog level, string sz)
		{
			// LLog appends the line end; Log itself adds none.
			this.Log(level, sz + Environment.NewLine);
		}

		public void LLog(string sz)
		{
			this.LLog(TLog.Info, sz);
		}

		public void Log(TLog level, string sz)
		{
			if (level == TLog.Error)
			{
				this.Errors++;
				sz = "Error> " + sz;
			}
			if (level == TLog.Warning)
			{
				this.Warnings++;
				sz = "Warning> " + sz;
			}
			if (level == TLog.Info)
			{
				sz = "Info> " + sz;
			}
			if (level == TLog.Cmd)
			{
				sz = "Execute> " + sz;
			}
			if (this.wrk.IsBusy)
			{
				// The progress value is the level plus 10, so a level of 2 is reported as 12; the
				// prefixed text travels as UserState.
				this.wrk.ReportProgress((int)level + 10, sz);
				_ = System.Threading.Thread.CurrentThread;
				// Sleep(0) gives the rest of the time slice to other ready threads.
				System.Threading.Thread.Sleep(0);
				return;
			}
			// With no work running, the event fires on the calling thread with the unshifted
			// level.
			this.DoEventLog((int)level, sz);
		}

		public void Log(string sz)
		{
			this.LLog(TLog.Info, sz);
		}

		public bool Cancel
		{
			get
			{
				bool result;
				// In Serial mode Cancel reads true whatever the worker state.
				if (this.Serial)
				{
					result = true;
				}
				else
				{
					result = this.wrk.CancellationPending;
				}
				return result;
			}
		}

		/// <summary>
		/// Frees the worker and drops the handlers.
		/// </summary>
		private void DisposeManaged()
		{
			if (this.wrk != null)
			{
				this.wrk.Dispose();
				this.wrk = null;
			}
			this.EventLog = null;
			this.EventBuild = null;
			this.EventDebug = null;
			this.WriteBat = null;
		}

		protected virtual void Dispose(bool disposing)
		{
			// A call with disposing false does nothing.
			if (disposing)
			{
				this.DisposeManaged();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public BackgroundWorker wrk;

		public int Errors;

		public int Warnings;

		public bool SaveX;

		public string SaveSeparator;

		public bool Execute;

		public bool Serial;

		public bool BreakAll;

		public object WriteBat;

		public int WriteIndex;

		public int WriteCount;
	}
}
