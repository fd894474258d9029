using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// Tab 0 is the live buffer, the others the kept pages; a kept page's tab carries a close
	/// mark, and its name and description are edited from the tab's context menu.
	/// </summary>
	public partial class UCAnaPages
	{
		ContextMenuStrip ctxTab;

		/// <summary>
		/// The tab follows the page the model shows.
		/// </summary>
		void DoEvent()
		{
			int idx = ctrl.Pages.Index;
			if (idx < 0 || idx >= TabCount || idx == SelectedIndex)
				return;
			this.fmychange = true;
			SelectedIndex = idx;
			this.fmychange = false;
		}

		protected override void CloseTab(int i)
		{
			if (ctrl == null || i < 1)
				return;
			ctrl.Pages.PresetRemove(i);
		}

		void TabEditClick(object o, EventArgs e)
		{
			int i = ctrl.Pages.Index;
			if (i < 1)
				return;
			using (FrmAnaPageName frm = new FrmAnaPageName(ctrl.Pages, i))
			{
				frm.ShowDialog(this.TopLevelControl as Form);
			}
		}

		Rectangle CloseRect(int i)
		{
			Rectangle r = GetTabRect(i);
			return new Rectangle(r.Right - imgClose.Width - 4, r.Top + (r.Height - imgClose.Height) / 2, imgClose.Width, imgClose.Height);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			if (e.Index < 0 || e.Index >= TabCount)
				return;
			Rectangle r = e.Bounds;
			using (SolidBrush b = new SolidBrush(e.Index == SelectedIndex ? SystemColors.Window : SystemColors.Control))
				e.Graphics.FillRectangle(b, r);
			TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text.TrimEnd(), Font, new Rectangle(r.Left + 2, r.Top, r.Width - (e.Index > 0 ? imgClose.Width + 6 : 2), r.Height),
				SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			if (e.Index > 0 && imgClose != null)
				e.Graphics.DrawImage(imgClose, CloseRect(e.Index));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			downindex = -1;
			for (int i = 1; i < TabCount; i++)
				if (CloseRect(i).Contains(e.Location)) downindex = i;
			base.OnMouseDown(e);
		}

		/// <summary>
		/// A left click on the close mark removes the page; a right click on a kept page's tab
		/// selects it and offers to edit its name.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int i = downindex;
			downindex = -1;
			if (i > 0 && i < TabCount && e.Button == MouseButtons.Left && CloseRect(i).Contains(e.Location))
			{
				CloseTab(i);
				return;
			}
			if (e.Button != MouseButtons.Right)
				return;
			for (i = 1; i < TabCount; i++)
			{
				if (!GetTabRect(i).Contains(e.Location))
					continue;
				SelectedIndex = i;
				if (ctxTab == null)
				{
					ctxTab = new ContextMenuStrip();
					ctxTab.Items.Add(mnuTabEdit);
				}
				ctxTab.Show(this, e.Location);
				break;
			}
		}

		void OnDispose()
		{
			if (ctxTab != null)
			{
				ctxTab.Dispose();
				ctxTab = null;
			}
			if (ctrl == null)
				return;
			if (ctrl.Pages != null)
			{
				ctrl.Pages.EventPreset -= pEventPreset;
				ctrl.Pages.Event -= pEvent;
			}
			ctrl = null;
		}
	}
}
