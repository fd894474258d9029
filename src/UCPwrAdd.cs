using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// The channel picker of a plot's Add drop-down: a reading of the device's power table, or
	/// two readings joined by +, - or X, added to the plot's view.
	/// </summary>
	public partial class UCPwrAdd : UserControl
	{
		public event EventHandler EventClose;

		private OOPwrView View;
		private ComboBox cboChannel, cboOp, cboChannel2;
		private Button btnAdd, btnClose;
		// Channel and node of each list entry.
		private List<int> rgch = new List<int>(), rgnode = new List<int>();
		private List<string> rgext = new List<string>();

		public UCPwrAdd(OOPwrView View)
		{
			bool fSuccess = false;
			try
			{
				this.View = View;
				TableLayoutPanel tlp = new TableLayoutPanel();
				tlp.ColumnCount = 2;
				tlp.RowCount = 4;
				tlp.AutoSize = true;
				tlp.Dock = DockStyle.Fill;
				cboChannel = NewCbo();
				cboOp = NewCbo();
				cboChannel2 = NewCbo();
				cboOp.Items.AddRange(new object[] { "", "+", "-", "X" });
				cboOp.SelectedIndex = 0;
				cboOp.SelectedIndexChanged += OnOpChanged;
				btnAdd = new Button();
				btnAdd.Text = "Add";
				btnAdd.Click += OnAddClick;
				btnClose = new Button();
				btnClose.Text = "Close";
				btnClose.Click += OnCloseClick;
				tlp.Controls.Add(NewLbl("Channel:"), 0, 0);
				tlp.Controls.Add(cboChannel, 1, 0);
				tlp.Controls.Add(NewLbl("Operation:"), 0, 1);
				tlp.Controls.Add(cboOp, 1, 1);
				tlp.Controls.Add(NewLbl("Channel:"), 0, 2);
				tlp.Controls.Add(cboChannel2, 1, 2);
				tlp.Controls.Add(btnAdd, 0, 3);
				tlp.Controls.Add(btnClose, 1, 3);
				Controls.Add(tlp);
				Size = new Size(260, 120);
				FillChannels();
				OnOpChanged(null, null);
				fSuccess = true;
			}
			finally
			{
				if (!fSuccess) base.Dispose(true);
			}
		}

		private static ComboBox NewCbo()
		{
			ComboBox cbo = new ComboBox();
			cbo.DropDownStyle = ComboBoxStyle.DropDownList;
			cbo.Width = 160;
			return cbo;
		}

		private static Label NewLbl(string sz)
		{
			Label lbl = new Label();
			lbl.Text = sz;
			lbl.AutoSize = true;
			lbl.Anchor = AnchorStyles.Left;
			return lbl;
		}

		/// <summary>
		/// The voltage and current readings of the device's power table.
		/// </summary>
		private unsafe void FillChannels()
		{
			cboChannel.Items.Clear();
			cboChannel2.Items.Clear();
			rgch.Clear();
			rgnode.Clear();
			rgext.Clear();
			if (OOControl.IsNotConnected) return;
			_INSTINFO* pi = OOControl.instinfo;
			for (int ch = 0; ch < pi->cPwr; ch++)
			{
				_PWRINFO* p = &pi->pwrinfo[ch];
				for (int node = 0; node < p->cNodes; node++)
				{
					_PWRINFONODE* n = &p->node[node];
					if (n->analogio != 2 && n->analogio != 3) continue;
					string szLabel = new string(p->label);
					string szNode = new string(n->name);
					string sz = (szLabel == "VMTR" || szLabel == "AMTR") ? szNode : szLabel + " " + szNode;
					rgch.Add(ch);
					rgnode.Add(node);
					rgext.Add(new string(n->ext));
					cboChannel.Items.Add(sz);
					cboChannel2.Items.Add(sz);
				}
			}
			if (cboChannel.Items.Count > 0)
			{
				cboChannel.SelectedIndex = 0;
				cboChannel2.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Mono looks up the window's menu shortcuts from the drop-down the picker sits in, which
		/// is no Form, and fails: keys typed in the picker stay in it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			return false;
		}

		private void OnOpChanged(object o, EventArgs e)
		{
			cboChannel2.Enabled = cboOp.SelectedIndex > 0;
		}

		/// <summary>
		/// Adds the chosen reading, joined with the second one when an operation is chosen.
		/// </summary>
		public void Add(int i, int op, int i2)
		{
			if (i < 0 || i >= rgch.Count) return;
			if (op < 0 || i2 < 0 || i2 >= rgch.Count)
			{
				View.Add(rgch[i], rgnode[i]);
				return;
			}
			// A product of a voltage and a current is a power.
			string ext = rgext[i];
			if (op == 2) ext = (rgext[i] == "V" && rgext[i2] == "A") || (rgext[i] == "A" && rgext[i2] == "V") ? "W" : rgext[i] + rgext[i2];
			View.Add(rgch[i], rgnode[i], rgch[i2], rgnode[i2], op, ext);
		}

		private void OnAddClick(object o, EventArgs e)
		{
			Add(cboChannel.SelectedIndex, cboOp.SelectedIndex - 1, cboChannel2.SelectedIndex);
			OnCloseClick(o, e);
		}

		private void OnCloseClick(object o, EventArgs e)
		{
			if (EventClose != null) EventClose(this, e);
		}
	}
}
