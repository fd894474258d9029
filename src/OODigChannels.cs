/*
 * Keeps an ordered list of digital channels, some of which are buses holding their own Pins, and
 * handles their selection, hiding, colouring, insertion, removal and drag and drop. Colours come
 * from a static table of five themes with nine colour slots each, and DoEventColor works out which
 * theme, if any, matches the current colours. Channel events are forwarded through delegates bound
 * once in the constructor, and pin events are turned into channel-index notifications. The draw
 * objects exist only for the "ana" and "pat" keys when no worker is passed, so the theme setter,
 * LoadSettings and SaveSettings depend on that constructor path.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using System.Windows.Forms;

namespace Instrumentation
{
	public abstract partial class OODigChannels : OOBat
	{
		/// <summary>
		/// Fills the theme table and the IM1 pin palette once per type. The row index of the theme
		/// table is cast to and from TColorTheme by the ColorTheme setter and DoEventColor, so the
		/// order of the rows must match the enum values 0 to 4.
		/// </summary>
		static OODigChannels()
		{
			Color[,] crgColorTheme = null;
			Color[] rgIM1PinColor = null;

			crgColorTheme = new Color[5, 9]
				{
					//	Back,
					//	Fore,
					//	Axis,
					//	Select Back,
					//	Select Fore,
					//	Int Back,
					//	Int Fore,
					//	Pin Back,
					//	Pin Fore
					
					// Windows Color Scheme
					{	SystemColors.Window,
						SystemColors.WindowText,
						SystemColors.WindowFrame,
						SystemColors.Highlight,
						SystemColors.HighlightText,
						SystemColors.Info,
						SystemColors.InfoText,
						SystemColors.Window,
						SystemColors.WindowText		},
					// White Color Scheme
					{	Color.White,		
						Color.Black,
						Color.Gray,
						Color.RoyalBlue,
						Color.White,
						Color.WhiteSmoke,
						Color.Black,
						Color.White,
						Color.Black				},
					// Black Color Scheme
					{	Color.Black,
						Color.Lime,
						Color.Crimson,
						Color.RoyalBlue,
						Color.Black,
						Color.DarkSlateGray,
						Color.Lime,
						Color.Black,
						Color.Lime					},
					// Gray Color Scheme
					{	Color.Gainsboro,	
						Color.Black,		
						Color.DimGray,
						Color.SteelBlue,
						Color.White,
						Color.WhiteSmoke,
						Color.Black,
						Color.Gainsboro,
						Color.Black				},
					// IM1 Color Scheme
					{	Color.DarkGreen,
						Color.Yellow,
						Color.LimeGreen,
						Color.DarkOrange,
						Color.White,
						Color.Green,
						Color.Yellow,
						Color.DarkGreen,
						Color.Yellow			} };
			rgColorTheme = crgColorTheme;

			// The second group of eight entries is a lighter shade of the first group, and each
			// group repeats the same four hues twice. The PinColor indexer serves these colours
			// for indices 0 to 15.
			rgIM1PinColor = new Color[16]
			{	Color.DeepPink,
				Color.DarkGreen,
				Color.Purple,
				Color.Brown,
				Color.DeepPink,
				Color.DarkGreen,
				Color.Purple,
				Color.Brown,
				
				Color.LightPink,
				Color.LimeGreen,
				Color.MediumPurple,
				Color.SandyBrown,
				Color.LightPink,
				Color.LimeGreen,
				Color.MediumPurple,
				Color.SandyBrown,
			};
			IM1PinColor = rgIM1PinColor;
		}
		
		#region Var
		/// <summary>
		/// These delegates are bound once in the constructor, and the same instance is used for
		/// every subscription, both on the draw objects and on each inserted channel.
		/// </summary>
		protected SimpleEvent pEventConfig;
		protected SimpleEvent pEventView;
		protected SimpleEvent pEventColor;
		protected SimpleEventObjInt pEventPinRem;
		protected SimpleEventObjInt pEventPinAdd;

		/// <summary>
		/// Set to Alternating by the constructor. LoadSettings falls back to mode value 1 when no
		/// mode is stored.
		/// </summary>
		protected TColorMode iColorMode;

		public OOValue	 TimeBase;
		public OOValue	 TimePosition;

		public OODigShow Show;

		public int[] FreePins;

		public uint SioPins;

		/// <summary>
		/// Rows are themes and columns are the nine slots listed in the static constructor: back,
		/// fore, axis, selection back and fore, int back and fore, and pin back and fore.
		/// </summary>
		protected static Color[,] rgColorTheme;
		private static Color[] IM1PinColor;
		protected OOBatWrk gv;
		#endregion

		#region Public Event
		/// <summary>
		/// The position of a channel in this list is the channel index passed to EventAdd and
		/// EventRem, and it is also the index used in the settings keys.
		/// </summary>
		public BindingList<OODigChannel> rgChannels;

		public event SimpleEvent EventView;
		/// <summary>
		/// Each raise_ method copies the event to a local before the null check, so an unsubscribe
		/// between the check and the call cannot leave a null delegate to invoke.
		/// </summary>
		protected void raise_EventView()
		{
			SimpleEvent a = EventView;
			if(a != null)
				a();
		}

		public event SimpleEvent EventSelection;
		protected void raise_EventSelection()
		{
			SimpleEvent a = EventSelection;
			if(a != null)
				a();
		}

		public event SimpleEvent EventConfig;
		protected void raise_EventConfig()
		{
			SimpleEvent a = EventConfig;
			if(a != null)
				a();
		}

		/// <summary>
		/// The first argument is the channel index. The second is a pin index from a channel's pin
		/// event, or -1 or -2 when Insert adds a whole channel.
		/// </summary>
		public event SimpleEventInt2 EventAdd;
		protected void raise_EventAdd(int value0, int value1)
		{
			SimpleEventInt2 a = EventAdd;
			if(a != null)
				a(value0, value1);
		}

		public event SimpleEventInt2 EventRem;
		protected void raise_EventRem(int value0, int value1)
		{
			SimpleEventInt2 a = EventRem;
			if(a != null)
				a(value0, value1);
		}

		public event SimpleEvent EventColor;
		protected void raise_EventColor()
		{
			SimpleEvent a = EventColor;
			if(a != null)
				a();
		}
		#endregion

		#region Themes
		public OODrawStyle DrawStyle;
		
		public OODraw DrawBack;

		public OODraw DrawGrid;

		public OODraw DrawFore;

		public TColorTheme iColorTheme;
		
		public Color IntBackColor;
		
		public Color IntForeColor;

		public Color SelectionForeColor;

		public Color SelectionBackColor;
		#endregion

		#region Properties
		public abstract double TimeOfSample(double i);

		public abstract unsafe bool DataInfo(double* hzBase, double* zoom, double* vf, double* vr, 
			int* sc, int* sf, int* sr);

		/// <summary>
		/// Stops at the first channel that is selected itself or that reports AnySelected. An empty
		/// list gives false.
		/// </summary>
		public bool AnySelected
		{
			get
			{
				for(int i = 0; i < rgChannels.Count; i++)
				{
					if(rgChannels[i].Selected)
						return true;
					if(rgChannels[i].AnySelected)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Counts only top-level channels that are selected and whose IsGroup equals fGroup; pins
		/// are not counted. For example, two selected groups and one selected plain channel give 2
		/// for true and 1 for false.
		/// </summary>
		public int SelectedCount(bool fGroup)
		{
			int c = 0;

			for(int i = 0; i < rgChannels.Count; i++)
			{
				if(rgChannels[i].Selected && rgChannels[i].IsGroup == fGroup)
					c++;
			}

			return c;
		}

		public int Count
		{
			get
			{
				return rgChannels.Count;
			}
		}

		public TColorMode ColorMode
		{
			get
			{
				return iColorMode;
			}
			set
			{
				iColorMode = value;
			}
		}
		#endregion

		#region Create a New Channel
		public abstract OODigChannel NewChannel();
		#endregion

		#region Constructor
		/// <summary>
		/// DrawStyle, DrawBack, DrawGrid and DrawFore are created only when szKey is "ana" or "pat"
		/// and wrk is null. Otherwise they stay null, so the ColorTheme setter and LoadSettings
		/// return without doing anything. TimeBase is set only for those two keys.
		/// </summary>
		public OODigChannels(string szKey, OOBatWrk wrk): base()
		{
			gv = wrk;

			Name = "Channels";
			FreePins = new int[32];
			rgChannels = new BindingList<OODigChannel>();
			
			pEventConfig =	DoEventConfig;
			pEventView =	DoEventView;
			pEventColor =	DoEventColor;
			
			pEventPinAdd = DoEventPinAdd;
			pEventPinRem = DoEventPinRem;
				
			if(szKey == "ana" || szKey == "pat")
			{
				TimeBase = new OODigTimeBase(szKey);
				TimePosition = new OODigTimePosition(szKey, TimeBase);
				
				if(wrk == null)
				{
					DrawStyle = new OODrawStyle(szKey);

					Color i = SystemColors.Window;
					DrawBack = new OODraw(DrawStyle, i, false);
					// The config names are built from the key, for example
					// "pat.colors.background".
					DrawBack.szCfg = szKey + ".colors.background";
					
					i = SystemColors.WindowFrame;
					DrawGrid = new OODraw(DrawStyle, i, false);
					DrawGrid.szCfg = szKey + ".colors.axis";

					i = SystemColors.ControlText;
					DrawFore = new OODraw(DrawStyle, i, false);
					DrawFore.szCfg = szKey + ".colors.text";
					
					ConnectEventColor();
				}
			}

			iColorMode = TColorMode.Alternating;
		}
		/// <summary>
		/// Subscribes DoEventColor to each draw object that exists. Delegate += adds a new entry on
		/// every call, so a second call would make DoEventColor run twice per change.
		/// </summary>
		public void ConnectEventColor()
		{
			if(DrawStyle != null)
				DrawStyle.EventStyle += pEventColor;			
			if(DrawBack != null)
				DrawBack.EventColor += pEventColor;		
			if(DrawFore != null)
				DrawFore.EventColor += pEventColor;		
			if(DrawGrid != null)
				DrawGrid.EventColor += pEventColor;		
		}
		#endregion

		/// <summary>
		/// When fMyTheme is set, the ColorTheme setter is in the middle of applying colours, so the
		/// event is only passed on. Otherwise each of the five themes is tried in order. A theme
		/// matches when the back, fore and axis colours match (this check is skipped for configs
		/// starting with "osc"), the selection and int colours match, and every channel and pin
		/// matches the pin colours. The first match is stored. For example, if every colour equals
		/// row 2, iColorTheme becomes (TColorTheme)2; if no row matches, it becomes Custom.
		/// </summary>
		public void DoEventColor()
		{
			if(fMyTheme)
			{
				raise_EventColor();
				return;
			}
			
			for(int i = 0; i < 5; i++)
			{
				bool fSame = true;

				if(!TimeBase.szCfg.StartsWith("osc"))
				{
					if(	DrawBack.Color !=	rgColorTheme[i,0] ||
						DrawFore.Color !=	rgColorTheme[i,1] ||
						DrawGrid.Color !=	rgColorTheme[i,2])
						fSame = false;
				}

				if(	SelectionBackColor !=	rgColorTheme[i,3] ||
					SelectionForeColor !=	rgColorTheme[i,4] ||
					IntBackColor !=			rgColorTheme[i,5] ||
					IntForeColor !=			rgColorTheme[i,6])
					fSame = false;
						
				for(int c = 0; fSame && c < Count; c++)
				{
					// Step j == 0 checks the channel itself as an OODigPin, and steps 1 to Count
					// check Pins[j-1]. A channel with null Pins is checked at step 0 only.
					for(int j = 0; fSame && (j == 0 || rgChannels[c].Pins != null && j <= rgChannels[c].Pins.Count); j++)
					{
						OODigPin p = rgChannels[c];
						if(j > 0)
							p = rgChannels[c].Pins[j-1];

						if(	p.BackColor !=	rgColorTheme[i,7] ||
							p.ForeColor !=	rgColorTheme[i,8])
							fSame = false;
					}
				}

				if(fSame)
				{
					iColorTheme = (TColorTheme)i;
					raise_EventColor();
					return;
				}
			}
			
			iColorTheme = TColorTheme.Custom;
			raise_EventColor();
		}

        /// <summary>
        /// The hue of the last colour from RandColor, kept in the range 0 to 1 after the first
        /// call.
        /// </summary>
        public double prnd = 0;
        /// <summary>
        /// Adds a random step to the previous hue and wraps the result into the range up to 1. If
        /// the new hue is within .30 of the old one, it is pushed on by .33 and wrapped again. For
        /// example, with prnd .5 and a step of .1, d is .6; the difference .1 is under .30, so d
        /// becomes .93. Saturation is drawn from .8 to 1.0, and lightness is the argument l.
        /// </summary>
        public Color RandColor(double l)
        {
            double d = prnd + Utils.Rnd.NextDouble();
            while (d > 1)
                d = d - 1;
            if (Math.Abs(prnd - d) < .30)
                d = d + .33;
            while (d > 1)
                d = d - 1;
            prnd = d;

            Color c = Utils.HSL2RGB(prnd, .8 + .2 * Utils.Rnd.NextDouble(), l);
            return c;
        }

		#region Insert Channels
		public abstract OODigChannel Insert(int idx, int l);

		public abstract OODigChannel InsertBus(int idx);

		protected abstract void Inserted(OODigChannel p);

		public abstract void CloneSelected(int ch);

		/// <summary>
		/// True only while the ColorTheme setter writes colours, so that DoEventColor does not try
		/// to match the half-applied state.
		/// </summary>
		public bool fMyTheme;
		/// <summary>
		/// The setter returns early when there are no draw objects, and it ignores Custom so the
		/// current colours stay. Values 0 to 4 copy their row into every slot and into every
		/// channel and pin. The setter ends with DoEventColor, which sets iColorTheme again from
		/// the colours now in place.
		/// </summary>
		public TColorTheme ColorTheme
		{
			set
			{
				if(DrawStyle == null)
					return;
					
				if(value == TColorTheme.Custom)
				{					
					return;
				}

				iColorTheme = value;

				int i = (int)value;
				if(i >= 0 && i < 5)
				{
					fMyTheme = true;
					// For configs starting with "osc", the back, fore and axis colours are left
					// alone, which matches how DoEventColor skips them.
					if(!TimeBase.szCfg.StartsWith("osc"))
					{						
						DrawBack.Color =	rgColorTheme[i,0];
						DrawFore.Color =	rgColorTheme[i,1];
						DrawGrid.Color =	rgColorTheme[i,2];
					}
					SelectionBackColor =	rgColorTheme[i,3];
					SelectionForeColor =	rgColorTheme[i,4];
					IntBackColor =			rgColorTheme[i,5];
					IntForeColor =			rgColorTheme[i,6];
						
					for(int c = 0; c < Count; c++)
					{
						for(int j = 0; j == 0 || (rgChannels[c].Pins != null && j <= rgChannels[c].Pins.Count); j++)
						{
							OODigPin p = rgChannels[c];
							if(j > 0)
								p = rgChannels[c].Pins[j-1];
							p.BackColor =	rgColorTheme[i,7];
							p.ForeColor =	rgColorTheme[i,8];								
						}
					}

					fMyTheme = false;
				}

				DrawStyle.DoEventStyle();
				DoEventColor();
			}
			get
			{
				return iColorTheme;
			}
		}
		
		/// <summary>
		/// Counts entries that are -1 or greater, so any value below -1 is not counted. For
		/// example, {3, -1, -2} gives 2. The base version does not look at ch; subclasses may
		/// override this.
		/// </summary>
		public virtual int CanAddPins(int[] rg, OODigChannel ch)
		{				
			int c = 0;
			for(int i = 0; i < rg.Length; i++)
			{
				if(rg[i] >= -1)
					c++;
			}
			
			return c;
		}
		
		/// <summary>
		/// Determine whether the maximum number of channels/busses/interpreters has been created
		/// </summary>
		/// <param name="n">number to create</param>
		/// <param name="fshow">whether to display a warning to the user if the maximum number is about to be exceeded</param>
		/// <returns>whether we can create the requested number of channels/busses/interpreters</returns>
		public bool CanAdd(int n, bool fshow)
		{
			// Asking for zero or fewer always succeeds without counting or showing anything.
			if(n <= 0)
				return true;
				
			int i = CountOf(-1, -1, -1, 1);
			// The limit applies to the total number of elements counted with the four-argument
			// CountOf, and it is 1000 or 100 depending on the Utils flag. For example, 98 existing
			// plus 3 requested is 101, which is over 100, so the call returns false and shows the
			// box when fshow is true.
			int iMax = (Utils.AttilaTheHun ? 1000 : 100);
			
			bool f = (i + n) <= iMax;
				
			if(!f && fshow) 
				MessageBox.Show("The maximum number of total elements is " + iMax  + "." + Environment.NewLine + 
					"The existing number of elements (signal, bus, interpreter) is "+ i	+ "." + Environment.NewLine + 
					"You cannot add " + n + " more.", "Addition is not allowed", 
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					
			return f;
		}
		
		/// <summary>
		/// Determine whether the maximum number of channels/busses/interpreters has been created
		/// </summary>
		/// <returns>whether we can create any channels/busses/interpreters</returns>
		public bool CanAdd()
		{
			return CanAdd(1, true);
		}
		
		/// <summary>
		/// For each filter, a negative value means no filter, 0 requires the flag to be false, and
		/// any other value requires it to be true. Pins are visited only when fPins is nonzero, and
		/// the group filter is not applied to them. When fPins is negative, a pin whose own
		/// selection fails the filter still counts if its channel's selection passes. The first
		/// item counted is written to *ich and *ipin, with *ipin set to -1 for a channel. When
		/// nothing matches, the pointers are not written, so the caller must set them first.
		/// </summary>
		public unsafe int CountOf(int fGroup, int fSelected, int fHide, int fPins, int* ich, int* ipin)
		{
			int c = 0;
			for(int i = 0; i < rgChannels.Count; i++)
			{
				if(!(	fGroup >= 0 && rgChannels[i].IsGroup != (fGroup != 0)	||
					fSelected >= 0 && rgChannels[i].Selected != (fSelected != 0)||
					fHide >= 0 && rgChannels[i].Hide != (fHide != 0)			))
				{
					if(c == 0)
					{
						*ich = i;
						*ipin = -1;
					}
					
					c++;
				}
	
				for(int j = 0;	fPins != 0 && rgChannels[i].Pins != null && 
						j < rgChannels[i].Pins.Count; j++)
				{
					if(	fSelected >= 0 && (rgChannels[i].Pins[j].Selected != (fSelected != 0))	&&
						(fPins >= 0 || rgChannels[i].Selected != (fSelected != 0))				||
						fHide >= 0 && (rgChannels[i].Pins[j].Hide != (fHide != 0))				)
						continue;
						
					if(c == 0)
					{
						*ich = i;
						*ipin = j;
					}
	
					c++;
				}
			}
			
			return c;
		}

		/// <summary>
		/// A null channel is returned without any change. A negative idx appends the channel. Any
		/// other idx must be between 0 and Count, because the Inserted hook and the subscriptions
		/// run before the list insert. The second EventAdd argument is -2 when the channel being
		/// pushed down is a bus, and -1 otherwise.
		/// </summary>
		public OODigChannel Insert(int idx, OODigChannel p)
		{			
			if(p != null)
			{
				Inserted(p);
				
				p.EventConfig += pEventConfig;
				p.EventView += pEventView;
				
				p.EventPinAdd += pEventPinAdd;
				p.EventPinRem += pEventPinRem;
				
				if(idx < 0)
					idx = rgChannels.Count;
				
				int i = -1;
				if(idx < rgChannels.Count && rgChannels[idx].Pins != null)
					i = -2;

				rgChannels.Insert(idx, p);
				raise_EventAdd(idx, i);
				
				DoEventConfig();
				DoEventView();
				
				BAdd(p);
			}

			return p;
		}

		/// <summary>
		/// Turns a channel's pin event into a channel index. The index is -1 if the channel is not
		/// in this list, and the cast fails for anything that is not an OODigChannel.
		/// </summary>
		protected void DoEventPinAdd(object obj, int pin)
		{
			int i = rgChannels.IndexOf((OODigChannel)obj);
			raise_EventAdd(i, pin);
		}
		
		protected void DoEventPinRem(object obj, int pin)
		{
			int i = rgChannels.IndexOf((OODigChannel)obj);
			raise_EventRem(i, pin);
		}

		public void DoEventView()
		{
			raise_EventView();
		}

		/// <summary>
		/// IndexerName gives this indexer the CLR name PinColor instead of Item. Outside IM1 mode,
		/// or for an index outside 0 to 15, it returns Transparent.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PinColor")]
		public Color this[int i]
		{
			get
			{
				if(OOControl.IsIM1 && i >= 0 && i < 16)
					return IM1PinColor[i];
				
				return Color.Transparent;
			}
		}
		#endregion

		public abstract void DoEventConfig();

		#region Remove Channels
		/// <summary>
		/// Checks the bounds and returns null for an index out of range instead of throwing.
		/// </summary>
		public OODigChannel get_Item(int i)
		{
			if(i < 0 || i >= rgChannels.Count)
				return null;

			return rgChannels[i];
		}

		/// <summary>
		/// Removing index 0 over and over ends only because each Rem(0, true) takes an entry out of
		/// the list.
		/// </summary>
		public void Clear()
		{
			while(rgChannels.Count != 0)
				Rem(0, true);
		}

		/// <summary>
		/// A channel found in the list is removed by its index. Anything else, including a channel
		/// that is not in the list, is searched for in each bus's Pins, and the first match is
		/// removed from its bus. If nothing is found, nothing changes.
		/// </summary>
		public void Rem(OODigPin p, bool fdel)
		{
			if(p == null)
				return;

			if(typeof(OODigChannel).IsAssignableFrom(p.GetType()))
			{
				int i = rgChannels.IndexOf((OODigChannel)p);
				if(i >= 0)
				{
					Rem(i, fdel);
					return;
				}
			}
		
			for(int i = 0; i < rgChannels.Count; i++)
			{
				if(rgChannels[i].Pins == null)
					continue;
				
				int j = rgChannels[i].Pins.IndexOf(p);
				if(j >= 0)
				{
					rgChannels[i].Rem(j, fdel);
					return;
				}
			}
		}

		/// <summary>
		/// i moves on only when nothing was removed at i, because a removal shifts the next channel
		/// into position i. Channels that are not selected remove their own selected pins.
		/// </summary>
		public void RemSelected()
		{
			for(int i = 0; i < rgChannels.Count;)
			{
				if(rgChannels[i].Selected)
					Rem(i, true);
				else
				{
					rgChannels[i].RemSelected();
					i++;
				}
			}
		}
		#endregion

		public void HideAll(bool f)
		{
			for(int i = 0; i < rgChannels.Count; i++)
			{
				rgChannels[i].Hide = f;

				for(int j = 0; rgChannels[i].Pins != null && j < rgChannels[i].Pins.Count; j++)
				{
					rgChannels[i].Pins[j].Hide = f;
				}
			}

			raise_EventView();
		}

		/// <summary>
		/// pin -2 sets AnalogSelected and pin -1 sets Selected. The following loop starts at ch
		/// itself, so it runs only when ch is hidden. It then carries the selection through the run
		/// of hidden channels that follow, including all their pins. For example, if channels 2 and
		/// 3 are hidden and 4 is visible, Select(2, -1, true) selects 2 and 3. No event is raised.
		/// </summary>
		public void Select(int ch, int pin, bool f)
		{
			if(ch < 0 || ch >= rgChannels.Count)
				return;

			if(pin == -2)
				rgChannels[ch].AnalogSelected = f;
			if(pin == -1)
				rgChannels[ch].Selected = f;

			if(	pin == -1 || pin == -2)
			{
				for(int i = ch; i < rgChannels.Count && rgChannels[i].Hide; i++)
				{
					rgChannels[i].Selected = f;

					for(int j = 0; rgChannels[i].Pins != null && j < rgChannels[i].Pins.Count; j++)
					{
						rgChannels[i].Pins[j].Selected = f;
					}
				}
			}
			else if(rgChannels[ch].Pins != null && pin >= 0 && pin < rgChannels[ch].Pins.Count)
			{
				rgChannels[ch].Pins[pin].Selected = f;
				
				// Walks backward from the chosen pin while the pins are hidden, so a hidden pin
				// also selects the hidden pins just before it.
				for(int i = pin; i >= 0 && rgChannels[ch].Pins[i].Hide; i--)
				{
					rgChannels[ch].Pins[i].Selected = f;
				}
			}
		}

		/// <summary>
		/// Both branches do the same walk, setting Hide to f on each selected channel and each
		/// selected pin. No view event is raised.
		/// </summary>
		public void HideSelected(bool f)
		{
			if(f)
			{
				for(int i = 0; i < rgChannels.Count; i++)
				{
					if(rgChannels[i].Selected)
						rgChannels[i].Hide = f;

					for(int j = 0; rgChannels[i].Pins != null && j < rgChannels[i].Pins.Count; j++)
					{
						if(rgChannels[i].Pins[j].Selected)
							rgChannels[i].Pins[j].Hide = f;
					}
				}
			}
			else
			{
				for(int i = 0; i < rgChannels.Count; i++)
				{
					if(rgChannels[i].Selected)
						rgChannels[i].Hide = f;

					for(int j = 0; rgChannels[i].Pins != null && j < rgChannels[i].Pins.Count; j++)
					{
						if(rgChannels[i].Pins[j].Selected)
							rgChannels[i].Pins[j].Hide = f;
					}
				}
			}
		}

		/// <summary>
		/// A pin is coloured only if it is selected itself, whether or not its channel is selected.
		/// Only EventView is raised, so the theme is not matched again here.
		/// </summary>
		public void ColorSelected(Color c, bool fFore)
		{
			for(int i = 0; i < rgChannels.Count; i++)
			{
				if(rgChannels[i].Selected)
					if(fFore)
						rgChannels[i].ForeColor = c;
					else
						rgChannels[i].BackColor = c;

				for(int j = 0; rgChannels[i].Pins != null && j < rgChannels[i].Pins.Count; j++)
				{
					if(rgChannels[i].Pins[j].Selected)
						if(fFore)
							rgChannels[i].Pins[j].ForeColor = c;
						else
							rgChannels[i].Pins[j].BackColor = c;
				}
			}

			raise_EventView();
		}

		public void ClearSelection()
		{
			for(int i = 0; i < rgChannels.Count; i++)
			{		
				rgChannels[i].ClearSelection();		
			}
			
			DoEventView();
		}
		
		/// <summary>
		/// When there is no worker, a space is put between the base and the number. A match
		/// increments n and sets i to -1, so the scan starts again from channel 0. For example,
		/// with "Bus 0" and "Bus 1" present and no worker, GetFreeName("Bus") returns "Bus 2".
		/// </summary>
		public string GetFreeName(string sz)
		{
			int n = 0;
			if(gv == null)
				sz += " ";

			for(int i = 0; i < rgChannels.Count; i++)
			{
				if(SzEq(rgChannels[i].Name, sz + n))
				{
					n++;
					i = -1;
				}
			}

			return sz + n;
		}

		public void EventDevice()
		{
			for(int i = 0; i < rgChannels.Count; i++)
				rgChannels[i].EventDevice();
		}

		/// <summary>
		/// The base version returns null; subclasses may override this.
		/// </summary>
		public virtual string DataTime()
		{
			return null;
		}

		
		/// <summary>
		/// Clears all drag and drop marks, then marks selected channels and selected pins, or all
		/// pins of a selected bus, as dragged. Static pins are deselected and not marked. When
		/// chAdd is given, the marked items are cloned into that bus. Otherwise they become
		/// channels in chdest. When fcopy is false, every source item marked as dropped is removed
		/// at the end. After each insert, idxAdd moves forward if it is not negative, so the next
		/// item goes after the previous one; a negative idxAdd appends each item.
		/// </summary>
		public static void DragDrop(OODigChannels chsrc, OODigChannels chdest, OODigChannel chAdd, int idxAdd, bool fcopy)
		{
			OODigChannel ch = null;
			OODigPin pinClone = null;
			OODigChannel chClone = null;
			OODigChannel chPin = null;
			OODigChannel pin = null;

			for(int i = 0; i < chsrc.Count; i++)
			{
				chsrc.get_Item(i).MarkDrag = false;
				chsrc.get_Item(i).MarkDrop = false;
				
				for(int j = 0; chsrc.get_Item(i).Pins != null && j < chsrc.get_Item(i).Pins.Count; j++)
				{
					chsrc.get_Item(i).Pins[j].MarkDrop = false;
					chsrc.get_Item(i).Pins[j].MarkDrag = false;
				}
			}

			for(int i = 0; i < chsrc.Count; i++)
			{
				if(chsrc.get_Item(i).Selected)
					chsrc.get_Item(i).MarkDrag = true;
				
				for(int j = 0; chsrc.get_Item(i).Pins != null && j < chsrc.get_Item(i).Pins.Count; j++)
				{
					if(chsrc.get_Item(i).MarkDrag || chsrc.get_Item(i).Pins[j].Selected)
					{
						if(chsrc.get_Item(i).Pins[j].Static)
							chsrc.get_Item(i).Pins[j].Selected = false;
						else
							chsrc.get_Item(i).Pins[j].MarkDrag = true;
					}
				}
			}
			
			chsrc.ClearSelection();

			if(chAdd != null)
			{
				// A plain dragged channel becomes a cloned pin in chAdd if chAdd accepts it. An
				// empty dragged bus is only marked, so a move removes it. Pins of a bus are copied
				// one by one until chAdd refuses.
				for(int i = chsrc.Count - 1; i >= 0; i--)
				{
					ch = chsrc.get_Item(i);
					if(ch.MarkDrag && !ch.MarkDrop && ch.Pins == null && chAdd.CanInsert())
					{
						ch.MarkDrop = true;
						pinClone = new OODigPin();
						pinClone.DoClone(ch, false);
						chAdd.Insert(idxAdd, pinClone);
						if(idxAdd >= 0)
							idxAdd++;
					}
					else if(ch.MarkDrag && !ch.MarkDrop && ch.Pins != null && ch.Pins.Count == 0)
					{
						ch.MarkDrop = true;
					}
					else if(ch.Pins != null)
					{
						for(int j = 0; j < ch.Pins.Count; j++)
						{
							// Moving within the same bus goes ahead even when CanInsert refuses,
							// because every pin is removed from its old place afterwards.
							if(chAdd.CanInsert() || !fcopy && chAdd == ch)
							{
								if(ch.Pins[j].MarkDrag && !ch.Pins[j].MarkDrop)
								{
									ch.Pins[j].MarkDrop = true;
									pinClone = new OODigPin();
									pinClone.DoClone(ch.Pins[j], false);
									chAdd.Insert(idxAdd, pinClone);
									if(idxAdd >= 0)
										idxAdd++;
								
									// The dragged bus itself is marked dropped only when its last
									// pin is dropped, so a move then removes the whole bus.
									if(ch.MarkDrag && j == ch.Pins.Count - 1)
										ch.MarkDrop = true;
								}							
							}
							else
								break;
						}
					}
				}
			}
			else
			{
				for(int i = 0; i < chsrc.Count; i++)
				{					
					if(chsrc.get_Item(i).MarkDrag)
					{
						if(!chsrc.get_Item(i).MarkDrop)
						{
							chsrc.get_Item(i).MarkDrop = true;
							// A source channel that has Pins is turned into a bus before cloning,
							// so that the clone has a Pins list to receive the cloned pins.
							chClone = chdest.NewChannel();
							if(chsrc.get_Item(i).Pins != null)
								chClone.MakeBus();
							chClone.DoClone(chsrc.get_Item(i), true);
							chdest.Insert(idxAdd, chClone);				
							if(idxAdd >= 0)
								idxAdd++;
						}
					}
					else if(chsrc.get_Item(i).Pins != null)
					{
						chPin = chsrc.get_Item(i);
						for(int j = chPin.Pins.Count - 1; j >= 0; j--)
						{						
							if(chPin.Pins[j].MarkDrag && !chPin.Pins[j].MarkDrop)
							{
								chPin.Pins[j].MarkDrop = true;
								
								// A pin dragged out of a bus becomes a new channel made by
								// Insert(int, int) from its pin number. It is named, for example,
								// "DIO 5", or "DIO ND" when the pin number is negative.
								pin = chdest.Insert(idxAdd, chPin.Pins[j].Pin);
								pin.DoClone(chPin.Pins[j], false);
								pin.Name = "DIO " + (pin.Pin < 0 ? "ND" : "" + pin.Pin);

								if(idxAdd >= 0)
									idxAdd++;
							}
						}
					}
				}
			}

			if(!fcopy)
			{
				for(int i = 0; i < chsrc.Count; i++)
				{					
					// After a removal, i or j is decremented so the item shifted into that place
					// is checked next.
					if(chsrc.get_Item(i).MarkDrop) // Delete channel
					{
						chsrc.Rem(i, true);
						i--;
					}
					else
					{
						for(int j = 0; chsrc.get_Item(i).Pins != null && j < chsrc.get_Item(i).Pins.Count; j++)
						{
							if(chsrc.get_Item(i).Pins[j].MarkDrop)
							{
								chsrc.get_Item(i).Rem(j, true);
								j--;
							}		
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs Show, DrawBack, DrawFore, DrawGrid and DrawStyle to be non-null. Channel entries
		/// are written as szKey.i.isgroup followed by the channel's own keys. This class's
		/// LoadSettings reads back only the display and colour keys. Show is written twice under
		/// the same key.
		/// </summary>
		public override void SaveSettings(AppSettings cfg, string szKey)
		{			
			Show.SaveSettings(cfg, szKey + ".show");
			cfg.Set(szKey + ".count", rgChannels.Count);
			for(int i = 0; i < rgChannels.Count; i++)
			{
				cfg.Set(szKey + "." + i + ".isgroup", rgChannels[i].IsGroup);                
				rgChannels[i].SaveSettings(cfg, szKey + "." + i);
			}

			Color back = DrawBack.Color;
			cfg.Set(szKey + ".back.color", back);
			Color fore = DrawFore.Color;
			cfg.Set(szKey + ".fore.color", fore);
			Color axis = DrawGrid.Color;
			cfg.Set(szKey + ".axis.color", axis);
			cfg.Set(szKey + ".selection.back.color", SelectionBackColor);
			cfg.Set(szKey + ".selection.fore.color", SelectionForeColor);
			cfg.Set(szKey + ".int.back.color", IntBackColor);
			cfg.Set(szKey + ".int.fore.color", IntForeColor);
			cfg.Set(szKey + ".int.color.mode", (int)ColorMode);

			Show.SaveSettings(cfg, szKey + ".show");

			DrawStyle.SaveSettings(cfg, szKey + ".drawstyle");
		}

		/// <summary>
		/// Reads every value from cfgStyle and does nothing when DrawStyle is null. Each colour
		/// falls back to its system colour. For the "osc" config, the back, fore and axis colours
		/// and DrawStyle are not loaded. The final DoEventColor works out the theme again from the
		/// loaded colours.
		/// </summary>
		public virtual void LoadSettings(AppSettings cfg, string szKey, AppSettings cfgStyle)
		{			
			if(DrawStyle != null)
			{
				Show.LoadSettings(cfgStyle, szKey + ".show");

				if(DrawStyle.szCfg != "osc")
				{
					Color back = SystemColors.Window;
					back = cfgStyle.Get(szKey + ".back.color", back);
					DrawBack.Color = back;
					Color fore = SystemColors.WindowText;
					fore = cfgStyle.Get(szKey + ".fore.color", fore);
					DrawFore.Color = fore;

					Color axis = SystemColors.WindowFrame;
					axis = cfgStyle.Get(szKey + ".axis.color", axis);
					DrawGrid.Color = axis;
				}
				
				Color selectionBack = SystemColors.Highlight;
				selectionBack = cfgStyle.Get(szKey + ".selection.back.color", selectionBack);
				SelectionBackColor = selectionBack;

				Color selectionFore = SystemColors.HighlightText;
				selectionFore = cfgStyle.Get(szKey + ".selection.fore.color", selectionFore);
				SelectionForeColor = selectionFore;
				
				Color intBack = SystemColors.Info;
				intBack = cfgStyle.Get(szKey + ".int.back.color", intBack);
				IntBackColor = intBack;

				Color intFore = SystemColors.InfoText;
				intFore = cfgStyle.Get(szKey + ".int.fore.color", intFore);
				IntForeColor = intFore;

				// With no stored value, the mode becomes the value 1 of TColorMode.
				ColorMode = (TColorMode)cfgStyle.Get(szKey + ".int.color.mode", 1);

				if(DrawStyle.szCfg != "osc")
					DrawStyle.LoadSettings(cfgStyle, szKey + ".drawstyle");				

				Show.LoadSettings(cfgStyle, szKey + ".show");
				
				DoEventColor();
			}
		}
		
        public override void LoadSettings(AppSettings cfg, string szKey)
        {
			// Uses the same store for both the settings and the style values.
			LoadSettings(cfg, szKey, cfg);
        }

		/// <summary>
		/// Returns 1 whatever the arguments are.
		/// </summary>
		public override double BFunc(OOBatWrk wrk, string szCustom, string[] rg)
		{
			return 1;
		}
	}
}
