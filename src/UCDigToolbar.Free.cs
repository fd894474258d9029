/*
 * Unhooks the help button's click handler when the toolbar is disposed.
 */
namespace Instrumentation
{
	public partial class UCDigToolbar
	{
		void OnDispose()
		{
			if (btnHelp != null)
				btnHelp.Click -= OnHelp;
		}
	}
}
