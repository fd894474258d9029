using System;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCAnaTrigger
	{
		/// <summary>
		/// Run starts repeated captures, or stops them when a capture runs.
		/// </summary>
		void OnRunClick(object o, EventArgs e)
		{
			ctrl.RunStop();
		}

		void OnSingleClick(object o, EventArgs e)
		{
			ctrl.Single();
		}

		/// <summary>
		/// Keeps the capture shown as a named page.
		/// </summary>
		void OnAddTabClick(object o, EventArgs e)
		{
			ctrl.Pages.AddTab();
		}

		/// <summary>
		/// The per-pin trigger dialog; its OK writes the pins' trigger conditions.
		/// </summary>
		void OnTriggerClick(object o, EventArgs e)
		{
			using (FrmAnaTrigger frm = new FrmAnaTrigger(ctrl.Channels))
			{
				frm.ShowDialog(this.TopLevelControl as Form);
			}
		}

		/// <summary>
		/// The rows follow the font: two rows of a combo box high.
		/// </summary>
		void OnDrawStyle()
		{
			if (ctrl.Channels.DrawStyle.Font != null)
				btnTrigger.Font = ctrl.Channels.DrawStyle.Font;
			rh = Math.Max(cboBase.cbo.PreferredHeight, btnTrigger.Font.Height + 8);
			this.Height = 2 * rh + Padding.Vertical;
		}

		/// <summary>
		/// Run shows Stop while a capture runs; Single waits until it is over.
		/// </summary>
		void OnEventStatus()
		{
			btnRun.SetWhich(!ctrl.IsRunning);
			btnSingle.Enabled = !ctrl.IsRunning;
		}

		/// <summary>
		/// A page can be added from the live buffer once it holds a capture.
		/// </summary>
		void OnEventPages()
		{
			btnAddTab.Enabled = ctrl.Pages.Index == 0 && ctrl.Buffers.Max >= 0;
			OnEventConfig();
		}

		void OnDispose()
		{
			if (ctrl == null)
				return;
			if (ctrl.Channels != null && ctrl.Channels.DrawStyle != null)
				ctrl.Channels.DrawStyle.EventStyle -= this.pEventDrawStyle;
			ctrl.EventStatus -= OnEventStatus;
			ctrl.EventConfig -= OnEventConfig;
			if (ctrl.Pages != null)
				ctrl.Pages.Event -= OnEventPages;
			if (ctrl.Buffers != null)
				ctrl.Buffers.EventPreset -= OnEventPages;
			ctrl = null;
		}
	}
}
