using System;
using System.ComponentModel;

namespace Instrumentation
{
	public abstract partial class OODigChannels
	{
		/// <summary>
		/// The count alone, for callers that do not need the first match.
		/// </summary>
		public unsafe int CountOf(int fGroup, int fSelected, int fHide, int fPins)
		{
			int ich = -1, ipin = -1;
			return CountOf(fGroup, fSelected, fHide, fPins, &ich, &ipin);
		}

		/// <summary>
		/// Removes channel idx: its handlers are unhooked, listeners are told (pin -1 means a
		/// whole channel), and the channel is freed when fdel is set.
		/// </summary>
		public void Rem(int idx, bool fdel)
		{
			if(idx < 0 || idx >= rgChannels.Count)
				return;

			OODigChannel p = rgChannels[idx];
			rgChannels.RemoveAt(idx);
			BRem(p);
			p.EventConfig -= pEventConfig;
			p.EventView -= pEventView;
			p.EventPinAdd -= pEventPinAdd;
			p.EventPinRem -= pEventPinRem;
			raise_EventRem(idx, -1);

			DoEventConfig();
			DoEventView();

			if(fdel)
				p.Dispose();
		}
	}
}
