/*
 * Managed teardown for several plot windows: each detaches the handlers it attached, disposes what
 * it owns, and clears its references and dock manager, while the audio plot also hands every data
 * update to its player.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
	public partial class OOPlotDigEvents
	{
		void ReleaseManaged()
		{
			if (ucData != null)
			{
				ucData.Dispose();
				ucData = null;
			}
			dockmanager = null;
		}
	}

	public partial class OOPlotCursor
	{
		void ReleaseManaged()
		{
			if (pView != null)
			{
				if (pEventChannelAdd != null) pView.pChannels.EventChannelAdd -= pEventChannelAdd;
				if (pEventChannelRemove != null) pView.pChannels.EventChannelRemove -= pEventChannelRemove;
			}
			dockmanager = null;
		}
	}

	public partial class OOPlotCurrent
	{
		void ReleaseManaged()
		{
			if (Ctrl != null && pEventStatus != null)
			{
				Ctrl.EventStatus -= pEventStatus;
				// The one status handler listens to both EventStatus and EventState, so it is
				// removed from both.
				Ctrl.EventState -= pEventStatus;
			}
			Ctrl = null;
			dockmanager = null;
		}
	}

	public partial class OOPlotAudio
	{
		/// <summary>
		/// New data goes to the player, which plays it when it is on.
		/// </summary>
		protected override void OnUpdate()
		{
			if (pAudio != null)
				pAudio.OnData();
		}

		void ReleaseManaged()
		{
			if (pAudio != null)
			{
				pAudio.Dispose();
				pAudio = null;
			}
			Ctrl = null;
			dockmanager = null;
		}
	}
}
