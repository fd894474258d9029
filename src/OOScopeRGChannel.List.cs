using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Instrumentation
{
	public abstract partial class OOScopeRGChannel
	{
		/// <summary>
		/// Takes a channel out of the list, unhooks the handlers Add attached and frees it.
		/// </summary>
		/// <param name="o">
		/// The channel to remove; null or a channel not in the list is ignored.
		/// </param>
		protected void Remove(OOScopeChannel o)
		{
			if (o == null || !rgChannel.Contains(o))
			{
				return;
			}
			rgChannel.Remove(o);
			o.EventColor -= pEventColor;
			o.EventConfig -= pEventConfig;
			o.EventEnabled -= pEventEnable;
			o.EventRemove -= pEventRemove;
			o.Dispose();
			raise_EventConfig();
		}

		/// <summary>
		/// Frees every channel of the list without the remove events, which are for channels
		/// leaving a list that lives on.
		/// </summary>
		private void DisposeChannels()
		{
			if (rgChannel == null)
			{
				return;
			}
			while (rgChannel.Count != 0)
			{
				OOScopeChannel o = rgChannel[rgChannel.Count - 1];
				rgChannel.RemoveAt(rgChannel.Count - 1);
				o.EventColor -= pEventColor;
				o.EventConfig -= pEventConfig;
				o.EventEnabled -= pEventEnable;
				o.EventRemove -= pEventRemove;
				o.Dispose();
			}
		}
	}
}
