using System;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// The network analyzer's Settings menu: Options opens FrmBodeOptions over the model; its
	/// configuration buttons save the settings as the default and load the factory ones.
	/// </summary>
	public partial class FrmBode
	{
		partial void AddOptions()
		{
			ToolStripMenuItem mnuSettings = new ToolStripMenuItem("&Settings");
			ToolStripMenuItem mnuSettingsOptions = new ToolStripMenuItem("O&ptions", Utils.imgList["options"], mnuOptions_Click);
			mnuSettingsOptions.ShortcutKeys = Keys.Control | Keys.P;
			mnuSettings.DropDownItems.Add(mnuSettingsOptions);
			menuStrip1.Items.Insert(menuStrip1.Items.IndexOf(mnuWindow), mnuSettings);
		}

		private void mnuOptions_Click(object sender, EventArgs e)
		{
			using (FrmBodeOptions frm = new FrmBodeOptions(Bode))
			{
				frm.btnCfgSave.Click += delegate { Bode.SaveSettings(Utils.cfgDefault); };
				frm.btnCfgRestore.Click += delegate { Bode.LoadSettings(Utils.cfgFactory); };
				frm.ShowDialog(this);
			}
		}
	}
}
