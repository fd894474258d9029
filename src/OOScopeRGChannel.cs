using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Instrumentation
{
	public abstract partial class OOScopeRGChannel : IDisposable
	{
		private SimpleEvent eventConfig;
		/// <summary>
		/// Event which is raised when the configuration changes.
		/// </summary>
		public event SimpleEvent EventConfig
		{
			add
			{
				eventConfig = (SimpleEvent)Delegate.Combine(eventConfig, value);
			}
			remove
			{
				eventConfig = (SimpleEvent)Delegate.Remove(eventConfig, value);
			}
		}
		
		/// <summary>
		/// The event which is raised when the configuration changes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventConfig()
		{
			SimpleEvent handler = null;
			// The handler is copied first so that an unsubscribe between the null check and the
			// call cannot leave a null delegate to invoke.
			handler = eventConfig;
			if (!(handler == null))
			{
				handler.Invoke();
			}
		}
		
		private SimpleEvent eventEnable;
		/// <summary>
		/// Event which is raised when a channel is enabled.
		/// </summary>
		public event SimpleEvent EventEnable
		{
			add
			{
				eventEnable = (SimpleEvent)Delegate.Combine(eventEnable, value);
			}
			remove
			{
				eventEnable = (SimpleEvent)Delegate.Remove(eventEnable, value);
			}
		}
		
		/// <summary>
		/// The event which is raised when a channel is enabled.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventEnable()
		{
			SimpleEvent handler = null;
			handler = eventEnable;
			if (!(handler == null))
			{
				handler.Invoke();
			}
		}
		
		private SimpleEventString eventAdd;
		/// <summary>
		/// Event which is raised when a new channel is added to the scope.
		/// </summary>
		public event SimpleEventString EventAdd
		{
			add
			{
				eventAdd = (SimpleEventString)Delegate.Combine(eventAdd, value);
			}
			remove
			{
				eventAdd = (SimpleEventString)Delegate.Remove(eventAdd, value);
			}
		}
		
		/// <summary>
		/// The event which is raised when a new channel is added to the scope.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventAdd(System.String name)
		{
			SimpleEventString handler = null;
			handler = eventAdd;
			if (!(handler == null))
			{
				handler(name);
			}
		}
		
		private SimpleEventString eventRemove;
		/// <summary>
		/// Event which is raised when a channel requests to be removed.
		/// </summary>
		public event SimpleEventString EventRemove
		{
			add
			{
				eventRemove = (SimpleEventString)Delegate.Combine(eventRemove, value);
			}
			remove
			{
				eventRemove = (SimpleEventString)Delegate.Remove(eventRemove, value);
			}
		}
		
		/// <summary>
		/// The event which is raised when a channel requests to be removed.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventRemove(System.String name)
		{
			SimpleEventString handler = null;
			handler = eventRemove;
			if (!(handler == null))
			{
				handler(name);
			}
		}
		
		private SimpleEvent eventColor;
		/// <summary>
		/// Event which is raised when the color of a channel changes.
		/// </summary>
		public event SimpleEvent EventColor
		{
			add
			{
				eventColor = (SimpleEvent)Delegate.Combine(eventColor, value);
			}
			remove
			{
				eventColor = (SimpleEvent)Delegate.Remove(eventColor, value);
			}
		}
		
		/// <summary>
		/// The event which is raised when the color of a channel changes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_EventColor()
		{
			SimpleEvent handler = null;
			handler = eventColor;
			if (!(handler == null))
			{
				handler.Invoke();
			}
		}
		
		/// <summary>
		/// List containing our channels
		/// </summary>
		protected BindingList<OOScopeChannel> rgChannel;
		/// <summary>
		/// The DrawStyle being used for the current scope display
		/// </summary>
		protected OODrawStyle DrawStyle;

		/// <summary>
		/// The default constructor, passing the draw style in and initializing the event handlers.
		/// </summary>
		/// <param name="DrawStyle">
		/// The DrawStyle class from the main scope object.
		/// </param>
		public OOScopeRGChannel(OODrawStyle DrawStyle)
		{
			this.DrawStyle = DrawStyle;
			// The handlers are created once here so that Add attaches the same delegates to every
			// channel.
			pEventConfig = new SimpleEvent(DoEventConfig);
			pEventEnable = new SimpleEvent(DoEventEnable);
			pEventRemove = new SimpleEventString(DoEventRemove);
			pEventColor = new SimpleEvent(DoEventColor);
			rgChannel = new BindingList<OOScopeChannel>();
			rgChannel.AllowNew = true;
			rgChannel.AllowRemove = true;
		}

		/// <summary>
		/// Event handlers - for easier typing
		/// </summary>
		protected SimpleEvent pEventConfig;
		/// <summary>
		/// Event handlers - for easier typing
		/// </summary>
		protected SimpleEvent pEventEnable;
		/// <summary>
		/// Event handlers - for easier typing
		/// </summary>
		protected SimpleEventString pEventRemove;
		/// <summary>
		/// Event handlers - for easier typing
		/// </summary>
		protected SimpleEvent pEventColor;

		/// <summary>
		/// The number of channels in the list
		/// </summary>
		public int Count
		{
			get
			{
				int count;
				// A missing list counts as empty, so the loops that go by Count do nothing.
				if (rgChannel == null)
				{
					count = 0;
				}
				else
				{
					count = rgChannel.Count;
				}
				return count;
			}

		}

		/// <summary>
		/// Index into the list by name.
		/// </summary>
		public virtual OOScopeChannel this[string sz]
		{
			get
			{
				int index = 0;
				// This is a linear search in list order. It returns the first channel whose AreYou
				// accepts the name, or null when none does.
				while (index < this.Count)
				{
					if (this[index].AreYou(sz))
					{
						return this[index];
					}
					else
					{
						index++;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Index into the list by Index.
		/// </summary>
		public virtual OOScopeChannel this[int i]
		{
			get
			{
				// An out-of-range position gives null rather than an exception, so callers must
				// check the result.
				if (i < 0 || i >= Count)
				{
					return null;
				}
				else
				{
					return rgChannel[i];
				}
			}
		}

		/// <summary>
		/// Add a new channel to the list.
		/// </summary>
		/// <param name="o">
		/// The new channel to be added to our database.
		/// </param>
		protected void Add(OOScopeChannel o)
		{
			int index = 0;
			// This finds the first channel with a higher number. The new channel goes in after
			// every channel with an equal or lower number, so the list stays ascending by iCh and
			// duplicates keep their insertion order.
			while (index < rgChannel.Count)
			{
				if (rgChannel[index].iCh > o.iCh)
				{
					break;
				}
				index++;
			}
			rgChannel.Insert(index, o);

			// The same handler instances from the constructor are attached to every channel, so
			// all channel events arrive at this list's Do* handlers.
			o.EventColor += pEventColor;
			o.EventConfig += pEventConfig;
			o.EventEnabled += pEventEnable;
			o.EventRemove += pEventRemove;

			// Listeners get the new name first. The configuration event follows once the channel
			// is already in the list and wired.
			raise_EventAdd(o.Name);
			raise_EventConfig();
		}

		/// <summary>
		/// Return the index of a given channel.
		/// </summary>
		/// <param name="o">
		/// The channel to lookup.
		/// </param>
		public int IndexOf(OOScopeChannel o)
		{
			int index = rgChannel.IndexOf(o);
			return index;
		}

		/// <summary>
		/// Check if this list contains a specific channel.
		/// </summary>
		/// <param name="o">
		/// The channel to check for.
		/// </param>
		protected bool Contains(OOScopeChannel o)
		{
			bool found = rgChannel.Contains(o);
			return found;
		}

		/// <summary>
		/// Remove all channels from the list.
		/// </summary>
		public void RemoveAll()
		{
			// The loop ends only when Count reaches zero, so each channel's Remove must take it
			// out of this list.
			while (Count != 0)
			{
				this[0].Remove();
			}
		}

		/// <summary>
		/// Handler for configuration changes.
		/// </summary>
		public virtual void DoEventConfig()
		{
			raise_EventConfig();
		}

		/// <summary>
		/// Handler for color changes.
		/// </summary>
		public void DoEventColor()
		{
			raise_EventColor();
		}

		/// <summary>
		/// Handler for enable events.
		/// </summary>
		public void DoEventEnable()
		{
			raise_EventEnable();
		}

		/// <summary>
		/// Handler for remove events.
		/// </summary>
		public void DoEventRemove(string sz)
		{
			// Listeners are told before the channel leaves the list, so they can still look it up
			// by name. Only the first channel matching the name is removed.
			raise_EventRemove(sz);
			this.Remove(this[sz]);
		}

		/// <summary>
		/// Set the Acquisition configuration of the channels.
		/// </summary>
		/// <param name="pDatCfg">
		/// The data acquisition configuration.
		/// </param>
		public virtual void SetDatCfg(OOScopeDatCfg pDatCfg)
		{
			int index = 0;
			// Every channel gets the same acquisition configuration, in list order.
			while (index < Count)
			{
				this[index].SetDatCfg(pDatCfg);
				index++;
			}
		}

		/// <summary>
		/// Saves the configuration to the AppSettings object.
		/// </summary>
		/// <param name="cfg">
		/// The AppSettings object.
		/// </param>
		/// <param name="szKey">
		/// The key for data.
		/// </param>
		public abstract void SaveSettings(AppSettings cfg, string szKey);

		/// <summary>
		/// Load the configuration from the AppSettings object.
		/// </summary>
		/// <param name="cfg">
		/// The AppSettings to load from.
		/// </param>
		/// <param name="szKey">
		/// The Key for this data.
		/// </param>
		/// <param name="cfgValue">
		/// The key for enumerated data.
		/// </param>
		/// <param name="cfgStyle">
		/// The key for enumerated styles.
		/// </param>
		public abstract void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgValue, AppSettings cfgStyle);

		/// <summary>
		/// Returns the current channels as an array.
		/// </summary>
		public OOScopeChannel[] Array
		{
			get
			{
				int index;
				OOScopeChannel[] rgo = null;
				// This is a new array each call, in list order, so changing it does not change the
				// list.
				rgo = new OOScopeChannel[Count];
				index = 0;
				while (index < Count)
				{
					rgo[index] = this[index];
					index++;
				}
				return rgo;
			}

		}

		/// <summary>
		/// Returns a string array of all our Label names.
		/// </summary>
		public string[] LNames
		{
			get
			{
				int index;
				string[] rgo = null;
				rgo = new string[Count];
				index = 0;
				while (index < Count)
				{
					rgo[index] = this[index].LName;
					index++;
				}
				return rgo;
			}
		}

		/// <summary>
		///  Return an array of all indices.
		/// </summary>
		public int[] Indices
		{
			get
			{
				int index;
				int[] rgo = null;
				rgo = new int[Count];
				index = 0;
				while (index < Count)
				{
					// These are channel numbers, not list positions. They come out ascending
					// because Add keeps the list sorted.
					rgo[index] = this[index].iCh;
					index++;
				}
				return rgo;
			}
		}


		/// <summary>
		/// Returns the next free channel number available. Relies on the list
		/// being ordered by channel.
		/// </summary>
		public int FreeNumber
		{
			get
			{
				int index;
				int iNum = 0;
				index = 0;
				while (index < Count)
				{
					if (this[index].iCh == iNum)
					{
						iNum++;
						// Restarting at the first channel after each hit lets this find the lowest
						// unused number in any order. For channels numbered 0, 1 and 3 it returns
						// 2, and for an empty list it returns 0.
						index = 0;
					}
					else
					{
						index++;
					}
				}
				return iNum;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeChannels();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// No finalizer work is left once disposal has run.
			GC.SuppressFinalize(this);
		}
	}
}
