/*
 * A combo box that can show a dirty state in inverted system colors and pushes its content through
 * CboSetGet when focus leaves. Dirty sets fdirty and switches ForeColor and BackColor between the
 * stored defaults and the Window/WindowText pair. The default-color setters reapply Dirty, so a
 * new default shows at once. The constructor captures the base colors as defaults and binds three
 * SimpleEvent delegates for outside notifications.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
	public partial class ComboBox2 : ComboBox
	{
		// Fields
		public OOValue Value;
		public SimpleEvent pEvent;
		public SimpleEvent pEventMinMax;
		public SimpleEvent pEventEnabled;
		public bool iExtraEnabled;
		private Color iDefaultForeColor;
		private Color iDefaultBackColor;
		protected bool fMyIndexChange;
		protected bool fdirty;
		private bool fMyChange;
		protected bool fdropdown;

		// Methods
		public ComboBox2()
		{
			this.iExtraEnabled = true;
			this.pEvent = new SimpleEvent(this.DoEvent);
			this.pEventMinMax = new SimpleEvent(this.DoEventMinMax);
			this.pEventEnabled = new SimpleEvent(this.DoEventEnabled);
			Color foreColor = base.ForeColor;
			this.DefaultForeColor = foreColor;
			foreColor = base.BackColor;
			this.DefaultBackColor = foreColor;
		}

		/// <summary>
		/// Drop-down-list style can never be dirty. When dirty, the foreground becomes
		/// SystemColors.Window and the background SystemColors.WindowText, which inverts the usual
		/// scheme. Each color is assigned only when it differs from the current one.
		/// </summary>
		private void Dirty([MarshalAs(UnmanagedType.U1)] bool f)
		{
			if (base.DropDownStyle == ComboBoxStyle.DropDownList)
			{
				f = false;
			}
			this.fdirty = f;
			Color defaultForeColor = f ? SystemColors.Window : this.DefaultForeColor;
			if (base.ForeColor != defaultForeColor)
			{
				defaultForeColor = f ? SystemColors.Window : this.DefaultForeColor;
				base.ForeColor = defaultForeColor;
			}
			defaultForeColor = f ? SystemColors.WindowText : this.DefaultBackColor;
			if (base.BackColor != defaultForeColor)
			{
				defaultForeColor = f ? SystemColors.WindowText : this.DefaultBackColor;
				base.BackColor = defaultForeColor;
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			// Either a pending edit or an open drop-down is committed on focus loss.
			if (this.fdirty || this.fdropdown)
			{
				this.CboSetGet();
			}
		}

		public Color DefaultForeColor
		{
			get
			{
				Color iDefaultForeColor = this.iDefaultForeColor;
				return iDefaultForeColor;
			}
			set
			{
				this.iDefaultForeColor = value;
				// Reapplies the current dirty state, so a clean control shows the new default
				// immediately.
				this.Dirty(this.fdirty);
			}
		}

		public Color DefaultBackColor
		{
			get
			{
				Color iDefaultBackColor = this.iDefaultBackColor;
				return iDefaultBackColor;
			}
			set
			{
				this.iDefaultBackColor = value;
				this.Dirty(this.fdirty);
			}
		}

		public bool ExtraEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool iExtraEnabled = this.iExtraEnabled;
				return iExtraEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// The value is stored first, so both handlers see the new state.
				this.iExtraEnabled = value;
				this.DoEventEnabled();
				this.DoEventMinMax();
			}
		}
	}
}
