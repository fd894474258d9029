using System;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class ComboBox2
	{
		/// <summary>
		/// Binds the box to v: the list shows v's presets and the box its text. A Preset style value
		/// only offers its list; other values may also be typed. Passing null unbinds the box.
		/// </summary>
		public void SetValue(OOValue v)
		{
			if (this.Value != null)
			{
				this.Value.Event -= this.pEvent;
				this.Value.EventMinMax -= this.pEventMinMax;
				this.Value.EventEnabled -= this.pEventEnabled;
			}
			this.Value = v;
			if (this.Value == null)
			{
				return;
			}
			this.Value.Tip(this);
			this.Value.Event += this.pEvent;
			this.Value.EventMinMax += this.pEventMinMax;
			this.Value.EventEnabled += this.pEventEnabled;
			this.DropDownStyle = (this.Value.Style == TValueStyle.Preset || this.Value.ReadOnly) ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			if (this.Value.TextWidth > 0)
			{
				this.DropDownWidth = this.Value.TextWidth;
			}
			this.DoEventEnabled();
			this.DoEventMinMax();
		}

		/// <summary>
		/// Shows the value's text: its entry in the list, or the text itself when no entry matches.
		/// </summary>
		public void DoEvent()
		{
			if (this.Value == null)
			{
				return;
			}
			this.fMyChange = true;
			this.fMyIndexChange = true;
			try
			{
				int i;
				string sz = this.Value.Text;
				if (this.Value.Style == TValueStyle.Preset)
				{
					i = (this.Value.Index >= 0 && this.Value.Index < base.Items.Count) ? this.Value.Index : -1;
				}
				else
				{
					i = base.FindStringExact(sz);
				}
				if (base.SelectedIndex != i)
				{
					base.SelectedIndex = i;
				}
				if (i < 0 && base.DropDownStyle != ComboBoxStyle.DropDownList && this.Text != sz)
				{
					this.Text = sz;
				}
			}
			finally
			{
				this.fMyIndexChange = false;
				this.fMyChange = false;
			}
			this.Dirty(false);
		}

		/// <summary>
		/// Fills the list again from the value's presets and shows the value.
		/// </summary>
		public void DoEventMinMax()
		{
			if (this.Value == null)
			{
				return;
			}
			this.fMyChange = true;
			this.fMyIndexChange = true;
			try
			{
				base.BeginUpdate();
				base.Items.Clear();
				foreach (string sz in this.Value.Preset)
				{
					base.Items.Add(sz);
				}
				base.EndUpdate();
			}
			finally
			{
				this.fMyIndexChange = false;
				this.fMyChange = false;
			}
			this.DoEvent();
		}

		public void DoEventEnabled()
		{
			bool f = this.iExtraEnabled && (this.Value == null || (this.Value.Enabled && !this.Value.ReadOnly));
			if (base.Enabled != f)
			{
				base.Enabled = f;
			}
		}

		/// <summary>
		/// Hands the chosen entry or the typed text to the value and shows what the value made of
		/// it. Text the value can't read is dropped and the value's own text comes back.
		/// </summary>
		protected void CboSetGet()
		{
			if (this.Value == null || this.fMyChange)
			{
				return;
			}
			this.fdropdown = false;
			try
			{
				if (!this.fdirty && base.SelectedIndex >= 0)
				{
					if (this.Value.Style == TValueStyle.Preset)
					{
						this.Value.Index = base.SelectedIndex;
					}
					else
					{
						this.Value.Text = (string)base.Items[base.SelectedIndex];
					}
				}
				else if (this.fdirty)
				{
					this.Value.Text = this.Text;
				}
			}
			catch (Exception)
			{
			}
			this.DoEvent();
		}

		/// <summary>
		/// The box lets go of its value, which usually lives longer than the box.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.SetValue(null);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			// While the list is open the choice is taken when it closes.
			if (this.fMyIndexChange || this.fdropdown)
			{
				return;
			}
			this.Dirty(false);
			this.CboSetGet();
		}

		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			this.fdropdown = true;
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed(e);
			if (this.fdropdown)
			{
				this.Dirty(false);
				this.CboSetGet();
			}
		}

		protected override void OnTextUpdate(EventArgs e)
		{
			base.OnTextUpdate(e);
			if (!this.fMyChange)
			{
				this.Dirty(true);
			}
		}

		/// <summary>
		/// The width that shows the widest entry of the list beside the arrow.
		/// </summary>
		public int WidthForItems()
		{
			int w = 0;
			foreach (object o in base.Items)
			{
				w = Math.Max(w, TextRenderer.MeasureText(o.ToString(), this.Font).Width + SystemInformation.VerticalScrollBarWidth);
			}
			return w;
		}

		/// <summary>
		/// A typed value has no entry of its own: before a step (Down when fDown, else Up) the list
		/// is set, unseen, on the entry next to the value against the step, so the step lands on
		/// the next entry in the step's direction.
		/// </summary>
		private void StepFrom(bool fDown)
		{
			if (this.Value == null || base.SelectedIndex >= 0 || base.DroppedDown || this.Value.Style == TValueStyle.Preset)
			{
				return;
			}
			float f = this.Value.FindIndex;
			this.fMyChange = true;
			this.fMyIndexChange = true;
			base.SelectedIndex = (int)(fDown ? Math.Floor(f) : Math.Ceiling(f));
			this.fMyIndexChange = false;
			this.fMyChange = false;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			this.StepFrom(e.Delta < 0);
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Enter applies the typed text and Escape drops it.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
			{
				this.StepFrom(e.KeyCode == Keys.Down);
			}
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Enter)
			{
				this.CboSetGet();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape && this.fdirty)
			{
				this.DoEvent();
				e.Handled = true;
			}
		}
	}
}
