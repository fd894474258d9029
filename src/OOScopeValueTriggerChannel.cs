/*
 * Holds the trigger source as a preset list and encodes the choice into the configuration block.
 * OnEventDevice rebuilds the list from the device channels, an optional Digital entry and further
 * trigger names, and keeps the current Text. Update writes a source-kind byte and, for a real
 * channel, the channel index. SetDatCfg decodes the same bytes back into Text or Index. DoEnabled
 * makes Enabled follow TriggerMode after every mode change and after SetDatCfg.
 * Channel-configuration events from RealChannels are re-raised through EventChannelConfig.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	public class OOScopeValueTriggerChannel : OOScopeValue
	{
		public event SimpleEvent EventChannelConfig;
		public OOScopeRGChannel RealChannels;
		public OOScopeValueTriggerMode TriggerMode;

		public static string szDig = "Digital";

		public OOScopeValueTriggerChannel(OOScopeValueTriggerMode TriggerMode, OOScopeRGChannel RealChannels) : base(TValueStyle.Preset, "")
		{
			this.RealChannels = RealChannels;
			this.TriggerMode = TriggerMode;
			szCfg = "osc.trigger.source";
			szTip = szCfg;
			szDef = "Channel 1";
			Name = "Source";
			LName = Name;
			Min = 0;
			Max = -1;
			Small = 1;
			Value = -1;

			TriggerMode.Event +=  new SimpleEvent(this.DoEnabled);
			TriggerMode.EventEnabled += new SimpleEvent(this.DoEnabled);
			RealChannels.EventConfig += new SimpleEvent(this.DoEventChannelConfig);

			return;
		}

		private void OnDispose()
		{
			RealChannels = null;
			TriggerMode = null;

			return;
		}

		public OOScopeChannel Channel
		{
			get
			{
				// Index is passed straight to RealChannels. The Digital entry and the added
				// trigger entries come after the channel names, so they have no matching channel.
				OOScopeChannel Channel = RealChannels[Index];

				return Channel;
			}
		}

		protected void DoEventChannelConfig()
		{
			if(EventChannelConfig != null)
			{
				EventChannelConfig();
			}

			return;
		}

		protected unsafe override void Update()
		{
			if(pDatCfg != null && pDatCfg.pCfgCur != null && pDatCfg.fMyCfgCur == false)
			{
				*(sbyte *)((Int64)pDatCfg.pCfgCur + 293) = 0;
				// The kind byte is cleared and then chosen in this order. An index below the
				// channel count byte at instinfo is a channel: kind 2, with the index at the
				// second offset. The Digital text gives kind 3. Any other text is converted by
				// TrigSrcFromText. For example, with a count of 4, Index 2 writes kind 2 and index
				// 2.
				if(Index < *(byte*)OOControl.instinfo)
				{
					*(sbyte *)((Int64)pDatCfg.pCfgCur + 293) = 2;
					*(int *)((Int64)pDatCfg.pCfgCur + 338) = Index;
				}
				else if(OOBat.SzEq(Text, szDig))
				{
					*(sbyte *)((Int64)pDatCfg.pCfgCur + 293) = 3;
				}
				else
				{
					*(byte *)((Int64)pDatCfg.pCfgCur + 293) =  OOControl.TrigSrcFromText(Text);
				}
			}

			return;
		}
		public unsafe override void SetDatCfg(OOScopeDatCfg pDatCfg)
		{
			base.SetDatCfg(pDatCfg);
			if(pDatCfg != null && pDatCfg.pCfgCur != null)
			{
				// A name from TrigSrcToText takes priority, then kind 3 restores Digital. The
				// stored index is used only if, read as unsigned, it is below the channel count.
				// In any other case Index stays as it was.
				string sz = OOControl.TrigSrcToText(*(byte*)((Int64)pDatCfg.pCfgCur + 293));
				if(!string.IsNullOrEmpty(sz))
				{
					Text = sz;
				}
				else if(*(byte*)((Int64)pDatCfg.pCfgCur + 293) == 3)
				{
					Text = szDig;
				}
				else if(((uint*)((Int64)pDatCfg.pCfgCur + 338))[0] < *(byte*)OOControl.instinfo)
				{
					Index = *(int *)((Int64)pDatCfg.pCfgCur + 338);
				}
			}
			DoEnabled();

			return;
		}

		public unsafe void OnEventDevice()
		{
			int iTemp;
			string szName;
			string szText = null;

			// Nothing is rebuilt while the channel count is zero. Text is saved before PresetClear
			// and assigned again afterwards, so the selection returns if the same name is added
			// again.
			if(*(byte*)OOControl.instinfo != 0)
			{
				szText = Text;
				PresetClear();
				for(iTemp = 0; iTemp < RealChannels.Count; iTemp++)
				{
					if(RealChannels[0].DrawStyle != null)
					{
						szName = RealChannels[iTemp].LName;
					}
					else
					{
						szName = RealChannels[iTemp].Name;
					}
					PresetAdd(szName);
				}
				// Digital is added only if channels exist, the first channel has a DrawStyle, and
				// the byte at instinfo offset 4 is nonzero.
				if(RealChannels.Count > 0 && RealChannels[0].DrawStyle != null && ((byte*)OOControl.instinfo)[4] != 0)
				{
					PresetAdd(szDig);
				}

				PresetAddTriggers(4);
				Text = szText;
			}

			return;
		}

		private void DoEnabled()
		{
			// Enabled requires three things: the mode is enabled, the mode's Text is not the
			// szNone instance, and no block is marked fMyCfgCur.
			if(TriggerMode.Enabled == true && !object.ReferenceEquals(TriggerMode.Text, OOScopeValueTriggerMode.szNone) && (pDatCfg == null || pDatCfg.fMyCfgCur == false))
			{
				Enabled = true;
			}
			else
			{
				Enabled = false;
			}

			return;
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			base.SaveSettings(cfg, szKey + ".trigger.channel");

			return;
		}
		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			base.LoadSettings(cfg, szKey + ".trigger.channel");

			return;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDispose)

		{
			if(fDispose)
			{
				try
				{
					OnDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}

			return;
		}
	}
}
