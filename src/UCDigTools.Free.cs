using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCDigTools
	{
		/// <summary>
		/// The Show list stays open while its entries are toggled.
		/// </summary>
		void OnShowClosing(object o, ToolStripDropDownClosingEventArgs e)
		{
			if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
				e.Cancel = true;
		}

		void OnDispose()
		{
			if (mnuShow != null)
				mnuShow.DropDown.Closing -= OnShowClosing;
		}
	}
}
