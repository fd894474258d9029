using System;
using System.Windows.Forms;
using System.ComponentModel;

using System.Drawing;
using System.Threading;

namespace Instrumentation
{
	public partial class FrmLoader: IDisposable
	{
		private BackgroundWorker bw;
		private FrmLoad frmLoad;
		private ManualResetEvent evLoad = new ManualResetEvent(false);
		// Set once the splash has gone; the log box is then the main thread's own.
		private bool fHidden;

		public FrmLoader()
		{
			// The worker starts as soon as this object is built. While frmLoad is null, every call
			// below does nothing and the getters return false.
			bw = new BackgroundWorker();
			bw.WorkerSupportsCancellation = true;
			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			bw.RunWorkerAsync();
			// The splash is up before start-up goes on, so no early call is lost.
			evLoad.WaitOne();
		}
	
		void CloseLoader()
		{
			if (frmLoad != null) {
				// Invoke runs the call on the thread that owns the form and waits for it to
				// return.
				frmLoad.Invoke((Delegate)frmLoad.CloseLog);
			}
		}

		/// <summary>
		/// The splash gets its own STA thread with its own message loop, so it keeps painting while
		/// the main thread is busy starting up. frmLoad is published only once the window handle
		/// exists, because Invoke needs it.
		/// </summary>
		private void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			Thread t = new Thread(new ThreadStart(RunLoad));
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Name = "Loader";
			t.Start();
		}

		void RunLoad()
		{
			try {
				FrmLoad frm = new FrmLoad();
				frm.HandleCreated += delegate { frmLoad = frm; evLoad.Set(); };
				Application.Run(frm);
			} finally {
				evLoad.Set();
			}
		}

		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (bw != null) {
                if (bw != null) bw.Dispose();
			}
		}

		public void AddLog(String sz)
		{
			if (frmLoad != null) {
				object[] o = new object[] { sz };
				frmLoad.Invoke((Delegate)frmLoad.AddLog, o);
			}
		}

		public void Show(Form frmParent, bool fCancel, String sz, ContentAlignment ca)
		{
			// After start-up the log box is made again on the calling (main) thread, with no
			// second message loop.
			if (frmLoad == null && fHidden) {
				frmLoad = new FrmLoad();
				IntPtr h = frmLoad.Handle;
				frmLoad.VisibleLog(false);
			}
			if (frmLoad != null) {
				// Without a parent form, an empty location and size are passed on.
				object[] o = new object[] { sz, fCancel, (frmParent != null) ? frmParent.Location : Point.Empty, (frmParent != null) ? frmParent.Size : Size.Empty, ca };
				frmLoad.Invoke((Delegate)frmLoad.ShowLog, o);
			}
		}

		public void Show(Form frmParent, bool fCancel, String sz)
		{
			Show(frmParent, fCancel, sz, ContentAlignment.TopLeft);
		}

		public void Show(Form frmParent, String sz, ContentAlignment ca)
		{
			Show(frmParent, false, sz, ca);
		}

		public void Show(Form frmParent, String sz)
		{
			Show(frmParent, sz, ContentAlignment.TopLeft);
		}

		public bool Visible
		{
			set
			{
				if (frmLoad != null)
				{
					object[] o = new object[] { value };
					frmLoad.Invoke((Delegate)frmLoad.VisibleLog, o);
				}
			}
			get
			{
				return (frmLoad != null) ? (bool)frmLoad.Invoke((Delegate)frmLoad.IsVisibleLog) : false;
			}
		}

		public void Hide()
		{
			// The last log line is written before the window is hidden.
			AddLog("done");
			Visible = false;
			// Mono's X11 driver reads the events of every window through one connection, so a
			// second message loop left running takes events the main thread waits for, and the
			// main thread hangs. The loader's loop ends once the splash is hidden.
			if (frmLoad != null && !fHidden) {
				frmLoad.Invoke(new MethodInvoker(Application.ExitThread));
				frmLoad = null;
			}
			fHidden = true;
		}

		public bool Cancel()
		{
			return (frmLoad != null) ? (bool)frmLoad.Invoke((Delegate)frmLoad.CancelLog) : false;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				CloseLoader();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
