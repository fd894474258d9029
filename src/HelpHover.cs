/*
 * Sends mouse hover on a form's controls and tool-strip items to a status label and balloon
 * tooltips. Hovering a control raises EventObject2 with the hover and that control, hovering a
 * tool-strip item shows the first line of its tooltip text in the label, and leaving puts the
 * stored status text back. A hover built with a parent reuses the parent's enter and leave
 * handlers. Dispose frees the tooltip and clears frm, after which the tip and hover methods return
 * early.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Instrumentation
{
	public partial class HelpHover: IDisposable
	{
		public Form frm;
		public ToolStripLabel lblSts;
		public EventHandler pEnter;
		public EventHandler pLeave;
		public HelpHover hoverParent;

		string szStatus;
		string szStatus2;
		public ToolTip pTip;

		SimpleEventObject2 et;
		public event SimpleEventObject2 EventObject2 {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { et = (SimpleEventObject2) Delegate.Combine(et, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { et = (SimpleEventObject2) Delegate.Remove(et, value); }
		}
		protected void raise_EventObject2(object value0, object value1)
		{
			SimpleEventObject2 ev;
			// The delegate is copied to a local first, so a remove on another thread between the
			// null check and the call cannot leave a null to invoke.
			ev = et;
			if (ev != null) ev(value0, value1);
		}

		public HelpHover(Form frm, ToolStripLabel lblSts, HelpHover hoverParent)
		{
			this.frm = frm;
			this.lblSts = lblSts;
			this.hoverParent = hoverParent;
			
			pTip = new ToolTip();
			pTip.IsBalloon = true;
			pTip.ToolTipIcon = ToolTipIcon.Info;
			pTip.ToolTipTitle = "";
			pTip.AutomaticDelay = 2000;
			// Because a child takes the parent's delegates, hover events run the parent's OnEnter
			// and OnLeave, with the parent's frm, label and subscribers.
			if (hoverParent != null) {
				pEnter = hoverParent.pEnter;
				pLeave = hoverParent.pLeave;
			} else {
				pEnter = new EventHandler(OnEnter);
				pLeave = new EventHandler(OnLeave);
			}

		}

		internal void AddCtrl(Control c, string sztip)
		{
			if ((c == null) || (frm == null))
				return;

			c.MouseEnter += pEnter;
			c.MouseLeave += pLeave;

			// A DataGridView still raises hover events but gets no balloon tip.
			if (!typeof(DataGridView).IsAssignableFrom(c.GetType())) {
				sztip += Environment.NewLine + Environment.NewLine + "Tooltips can be disabled under Help menu";
				pTip.SetToolTip(c, sztip);
			}
		}

		internal void AddCtrl(ToolStripItem c, string sztip)
		{
			if (frm == null)
				return;

			c.MouseEnter += pEnter;
			c.MouseLeave += pLeave;
		}


		private void OnEnter(object o, EventArgs e)
		{
			if ((o == null) || (frm == null))
				return;

			if (typeof(Control).IsAssignableFrom(o.GetType()))
				raise_EventObject2(this, o);
			else if (typeof(ToolStripItem).IsAssignableFrom(o.GetType()))
				DoEventCtrlString(null, ((ToolStripItem)o).ToolTipText);
		}

		private void OnLeave(object o, EventArgs e)
		{
			if ((o == null) || (frm == null))
				return;

			if (lblSts != null) {
				lblSts.ToolTipText = "";
				// The text is rebuilt from the two parts, so "Ready" with "COM3" gives "Ready  |
				// COM3", and a null or empty second part gives just "Ready".
				lblSts.Text = szStatus + ((string.IsNullOrEmpty(szStatus2)) ? "" : ("  |  " + szStatus2));
			}
		}

		public void DoEventCtrlString(Control c, String sz)
		{
			if (frm == null)
				return;

			if ((lblSts != null) && (sz != null)) {
				lblSts.ToolTipText = " ";
				// Only the first line reaches the label, so "Start\r\nDetails" on Windows shows
				// "Start".
				lblSts.Text = (sz.Contains(Environment.NewLine)) ? sz.Substring(0, sz.IndexOf(Environment.NewLine)) : sz;
			}
		}

        public bool TipActive
		{
			set
			{
				if (frm == null)
					return;

				pTip.Active = value;
			}
            get { return (frm == null) ? false : pTip.Active; }
		}

		public string Status
		{
			get { return szStatus; }
			set
			{
				szStatus = value;
				if (lblSts != null)
					lblSts.Text = szStatus + ((string.IsNullOrEmpty(szStatus2)) ? "" : ("  |  " + szStatus2));
			}
		}

        public void ShowTip(Control ctrl, string sz, double s)
		{
			if (frm == null)
				return;

			// s is in seconds, so 2.5 gives a 2500 ms tip, placed at the control's bottom-right
			// corner.
			pTip.Show(sz, ctrl, ctrl.Width, ctrl.Height, (int)(s * 1000f));
		}

		/// <summary>
		/// Drops the tips; the hover then does nothing more for its form.
		/// </summary>
		void ReleaseResources()
		{
			if (pTip != null)
				pTip.Dispose();
			frm = null;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				ReleaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}


}
