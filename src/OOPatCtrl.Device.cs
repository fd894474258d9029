using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Instrumentation
{
	// The device side of the pattern generator: the _CFGNUM block built from the channels, the
	// preview of what it produces, and the device and master events.
	//
	// Every pin of a channel runs on the pattern clock divided by rgDivider[pin], in one of three
	// kinds (see _CFGNUM): a pulse (rgCountLow ticks low, rgCountHigh ticks high, the first level
	// rgfInitHigh held for rgCountInit ticks), custom (bit pin of the custom words, one word per
	// tick) or random. Clocks, counters and walking patterns are all pulses: each pin of them is
	// periodic, high for a run of steps in every period.
	public partial class OOPatCtrl
	{
		const byte NUM_PULSE = 0;
		const byte NUM_CUSTOM = 1;
		const byte NUM_RANDOM = 2;

		// the longest custom buffer when the custom channels' lengths have no common multiple below it
		const int CUSTOM_MAX = 1 << 20;

		// per pin, for the preview: the output type (0 PP, 1 OD, 2 OS, 3 TS), a constant Z and an
		// idle Z
		int[] rgOutput = new int[32];
		bool[] rgfConstZ = new bool[32];
		bool[] rgfIdleZ = new bool[32];
		// Z bits of the custom words (TS outputs), for the preview
		unsafe uint* rgdwCustomZ;

		// called 100 ms after a change of the design or the view, and at once by Run and Stop:
		// the configuration and the preview are built again, and the configuration goes to the
		// device when it changed and this instance may use the device
		unsafe void OnTimerConfig(object o, EventArgs e)
		{
			if (tmrCfg != null)
				tmrCfg.Stop();

			DoConfig();
			DoPreview();

			if (!fConfigChanged || OOControl.StopAll)
				return;
			if (null == OOControl.MasterDsg)
				OOControl.MasterDsg = this;
			// another instrument holds the device: the change is sent when this one takes it back
			if (OOControl.MasterDsg != this)
				return;

			fConfigChanged = false;
			// a stopped generator keeps its configuration, so its pins show the idle levels
			if (Module1.FDinstNumCfg(1, pcfg, Running ? 1 : 0) == 0)
			{
				Running = false;
				psts->bStatus = 8;
				DoEventStatus();
				return;
			}
			if (Running && tmrSts != null)
				tmrSts.Start();
			OnTimerStatus(null, null);
		}

		// the custom words of the last configuration
		unsafe void FreeCustom()
		{
			if (pcfg->rgdwCustom != null)
				Marshal.FreeHGlobal((IntPtr)pcfg->rgdwCustom);
			pcfg->rgdwCustom = null;
			pcfg->cCustom = 0;
			if (rgdwCustomZ != null)
				Marshal.FreeHGlobal((IntPtr)rgdwCustomZ);
			rgdwCustomZ = null;
		}

		static int Gcd(int a, int b)
		{
			while (b != 0)
			{
				int t = a % b;
				a = b;
				b = t;
			}
			return a;
		}

		// steps of `ticks` clock periods each, limited to what a 32-bit counter holds
		static uint Ticks(ulong steps, ulong ticks)
		{
			if (ticks != 0 && steps > uint.MaxValue / ticks)
				return uint.MaxValue;
			return (uint)(steps * ticks);
		}

		// the device pin of pin p of a channel, or -1
		static int DevicePin(OOPatChannel ch, int p)
		{
			int pin = (ch.Pins != null) ? ch.Pins[p].Pin : ch.Pin;
			return (pin >= 0 && pin < 32) ? pin : -1;
		}

		/// <summary>
		/// Builds the _CFGNUM block from the trigger and the channels. The custom channels share
		/// one buffer of custom words, as long as a common multiple of their lengths, so each
		/// pin reads its own channel's sample at every tick.
		/// </summary>
		unsafe void DoConfig()
		{
			int i, p, k, cPin, cCustom;
			OOPatChannel ch;

			FreeCustom();
			byte* pb = (byte*)pcfg;
			for (i = 0; i < sizeof(_CFGNUM); i++)
				pb[i] = 0;
			pcfg->cb = (int)sizeof(_CFGNUM);
			pcfg->bConfigVersion = 2;

			pcfg->trigsrc = OOControl.TrigSrcFromText(Trigger.Source.Text);
			pcfg->secWait = Trigger.Wait.Value;
			pcfg->secRun = Trigger.Run.Value;
			pcfg->cRepeat = (int)Trigger.Repeat.Value;

			cCustom = 0;
			for (i = 0; i < Channels.Count; i++)
			{
				ch = Channels[i];
				int c = (int)ch.BufferSize.Value;
				if (ch.PatType.Text != "Custom" || c < 1)
					continue;
				if (cCustom == 0)
					cCustom = c;
				else
				{
					long l = (long)cCustom / Gcd(cCustom, c) * c;
					cCustom = (l <= CUSTOM_MAX) ? (int)l : Math.Max(cCustom, c);
				}
			}
			if (cCustom > 0)
			{
				pcfg->rgdwCustom = (uint*)AllocZero(cCustom * sizeof(uint));
				rgdwCustomZ = (uint*)AllocZero(cCustom * sizeof(uint));
				pcfg->cCustom = cCustom;
			}

			for (i = 0; i < 32; i++)
			{
				rgOutput[i] = 0;
				rgfConstZ[i] = false;
				rgfIdleZ[i] = false;
			}

			for (i = 0; i < Channels.Count; i++)
			{
				ch = Channels[i];
				cPin = (ch.Pins != null) ? ch.Pins.Count : 1;
				for (p = 0; p < cPin; p++)
				{
					int pin = DevicePin(ch, p);
					if (pin < 0)
						continue;
					// value bit of the pin, in the order DoInt reads a bus back
					int bit = (ch.Pins == null || ch.Bus.Endianness == 0) ? p : cPin - p - 1;
					DoConfigPin(ch, pin, bit, cPin);
					if (ch.PatType.Text == "Custom")
					{
						int c = (int)ch.BufferSize.Value;
						uint[] rgv = ch.Custom, rgz = ch.CustomZ;
						for (k = 0; c > 0 && k < cCustom; k++)
						{
							int idx = k % c;
							if (idx < rgv.Length && ((rgv[idx] >> bit) & 1) != 0)
								pcfg->rgdwCustom[k] |= 1u << pin;
							if (ch.Output.Index == 3 && idx < rgz.Length && ((rgz[idx] >> bit) & 1) != 0)
								rgdwCustomZ[k] |= 1u << pin;
						}
						pcfg->rgfInitHigh[pin] = (byte)((pcfg->rgdwCustom[0] >> pin) & 1);
						if (ch.Idle.Index == 0)
						{
							pcfg->rgfIdleHigh[pin] = pcfg->rgfInitHigh[pin];
							rgfIdleZ[pin] = ((rgdwCustomZ[0] >> pin) & 1) != 0;
						}
					}
				}
			}
		}

		// a constant level
		unsafe void SetLevel(int pin, bool fHigh)
		{
			pcfg->rgType[pin] = NUM_PULSE;
			pcfg->rgDivider[pin] = 1;
			pcfg->rgfInitHigh[pin] = (byte)(fHigh ? 1 : 0);
		}

		/// <summary>
		/// A periodic level: steps of `ticks` periods of the divided clock, high for H steps from
		/// step a of every P steps, starting at step k0. For example P=4, H=2, a=1 is 0110.
		/// </summary>
		unsafe void SetPulse(int pin, uint div, ulong ticks, ulong P, ulong H, ulong a, ulong k0)
		{
			ulong r = (k0 % P + P - a % P) % P;
			bool fHigh = r < H;
			pcfg->rgType[pin] = NUM_PULSE;
			pcfg->rgDivider[pin] = div;
			pcfg->rgCountHigh[pin] = Ticks(H, ticks);
			pcfg->rgCountLow[pin] = Ticks(P - H, ticks);
			pcfg->rgCountInit[pin] = Ticks((fHigh ? H : P) - r, ticks);
			pcfg->rgfInitHigh[pin] = (byte)(fHigh ? 1 : 0);
		}

		/// <summary>
		/// One pin of a channel: pin is the device pin, bit its bit in the channel's value and
		/// cBits the channel's width.
		/// </summary>
		unsafe void DoConfigPin(OOPatChannel ch, int pin, int bit, int cBits)
		{
			uint count, div;
			ulong n, P, H, A, W, L;
			bool fZ = false;

			pcfg->fsEnable |= 1u << pin;
			rgOutput[pin] = ch.Output.Index;
			pcfg->rgOutput[pin] = (byte)ch.Output.Index;

			switch (ch.PatType.Text)
			{
			case "Constant":
				fZ = (ch.PatValue.Text == "Z");
				SetLevel(pin, ch.PatValue.Text == "1");
				break;
			case "Constant Number":
				n = (ulong)Math.Max(0, ch.Number.Value);
				SetLevel(pin, ((n >> bit) & 1) != 0);
				break;
			case "Clock":
				// count clock periods make one period of the pin; duty and phase in those periods
				GetCountDiv(ch.Freq.Value, false, &count, &div);
				if (count < 1)
					count = 1;
				H = (ulong)Math.Round(count * ch.Duty.Value / 100.0);
				SetPulse(pin, div, 1, count, Math.Min(H, count), 0, (ulong)Math.Round(count * ch.Phase.Value / 360.0));
				break;
			case "Random":
				GetCountDiv(ch.Freq.Value, true, &count, &div);
				pcfg->rgType[pin] = NUM_RANDOM;
				pcfg->rgDivider[pin] = Ticks(div, count);
				break;
			case "Custom":
				GetCountDiv(ch.Freq.Value, true, &count, &div);
				pcfg->rgType[pin] = NUM_CUSTOM;
				pcfg->rgDivider[pin] = Ticks(div, count);
				break;
			case "Binary Counter":
				// bit b toggles every 2^b steps, from the initial value on
				GetCountDiv(ch.Freq.Value, true, &count, &div);
				n = (ulong)Math.Max(0, ch.Number.Value);
				P = 1UL << (bit + 1);
				H = 1UL << bit;
				SetPulse(pin, div, count, P, H, H, n % P);
				break;
			case "Gray Counter":
				// bit b of n ^ (n >> 1) is high for 2^(b+1) steps from step 2^b of every 2^(b+2);
				// the top bit is the top bit of the count
				GetCountDiv(ch.Freq.Value, true, &count, &div);
				n = (ulong)Math.Max(0, ch.Number.Value);
				if (bit < cBits - 1)
				{
					P = 1UL << (bit + 2);
					H = 1UL << (bit + 1);
					A = 1UL << bit;
				}
				else
				{
					P = 1UL << (bit + 1);
					H = 1UL << bit;
					A = H;
				}
				SetPulse(pin, div, count, P, H, A, n % P);
				break;
			case "Johnson Counter":
				// 2W states from all zeros: bit b is high in the states b+1 .. b+W
				GetCountDiv(ch.Freq.Value, true, &count, &div);
				W = (ulong)cBits;
				SetPulse(pin, div, count, 2 * W, W, (ulong)bit + 1, 0);
				break;
			case "Walking 1":
			case "Walking 0":
				// a group of L ones (or zeros) moves one bit per step: to the left from bit 0, or
				// to the right from the top bit
				GetCountDiv(ch.Freq.Value, true, &count, &div);
				W = (ulong)cBits;
				L = (ulong)Math.Max(0, Math.Min(W, ch.WalkLen.Value));
				n = (ch.WalkDir.Text == "Left") ? (ulong)bit : W - 1 - (ulong)bit;
				A = (n + W - L + 1) % W;
				H = L;
				if (ch.PatType.Text == "Walking 0")
				{
					A = (A + L) % W;
					H = W - L;
				}
				SetPulse(pin, div, count, W, H, A, 0);
				break;
			}

			rgfConstZ[pin] = fZ;
			// Idle: Initial value, Low, Tri-state, High
			switch (ch.Idle.Index)
			{
			case 0:
				pcfg->rgfIdleHigh[pin] = pcfg->rgfInitHigh[pin];
				rgfIdleZ[pin] = fZ;
				break;
			case 3:
				pcfg->rgfIdleHigh[pin] = 1;
				break;
			case 2:
				rgfIdleZ[pin] = true;
				break;
			}
		}

		// a random level per tick and pin, the same on every preview
		static bool RandomBit(ulong tick, int pin)
		{
			ulong x = tick * 0x9E3779B97F4A7C15UL + (ulong)(pin + 1) * 0xBF58476D1CE4E5B9UL;
			x ^= x >> 31;
			x *= 0x94D049BB133111EBUL;
			x ^= x >> 29;
			return (x & 1) != 0;
		}

		// the level of a running pin tau seconds after its start; fZ tells a Z level
		unsafe bool PinLevel(int pin, double tau, double hzBase, out bool fZ)
		{
			double hz = hzBase / Math.Max(1u, pcfg->rgDivider[pin]);
			ulong tick = (ulong)Math.Floor(Math.Max(0.0, tau) * hz);
			bool f;

			fZ = rgfConstZ[pin];
			if (pcfg->rgType[pin] == NUM_CUSTOM && pcfg->cCustom > 0)
			{
				int k = (int)(tick % (ulong)pcfg->cCustom);
				fZ = ((rgdwCustomZ[k] >> pin) & 1) != 0;
				f = ((pcfg->rgdwCustom[k] >> pin) & 1) != 0;
			}
			else if (pcfg->rgType[pin] == NUM_RANDOM)
				f = RandomBit(tick, pin);
			else
			{
				ulong lo = pcfg->rgCountLow[pin], hi = pcfg->rgCountHigh[pin];
				f = pcfg->rgfInitHigh[pin] != 0;
				if (lo + hi != 0 && tick >= pcfg->rgCountInit[pin])
				{
					// after the first level the pin changes, then alternates
					ulong r = (tick - pcfg->rgCountInit[pin]) % (lo + hi);
					f = f ? r >= lo : r < hi;
				}
			}
			return f;
		}

		/// <summary>
		/// Fills the preview block with what the configuration produces over the view (time
		/// position and time base): idle levels during the wait and after a limited run, the
		/// pattern in between. OD outputs show a 1 as Z, OS outputs a 0. The channels then read
		/// the block again.
		/// </summary>
		unsafe void DoPreview()
		{
			if (pdat == null)
				return;

			uint* rgv = (uint*)pdat->sbData;
			uint* rgz = (uint*)pdat->rgibChannel;
			int sc = pdat->cchDataAlloc;
			double t0 = Channels.TimePosition.VValue;
			double tb = Channels.TimeBase.Value;
			double hzBase = OOControl.instinfo->freqGenMultFreq;
			if (0 == hzBase)
				hzBase = 100000000;

			for (int i = 0; i < sc; i++)
			{
				double t = t0 + tb * i / sc;
				bool fRun = t >= pcfg->secWait && (pcfg->secRun == 0 || t < pcfg->secWait + pcfg->secRun);
				uint v = 0, z = 0;
				for (int pin = 0; pin < 32; pin++)
				{
					if ((pcfg->fsEnable & (1u << pin)) == 0)
						continue;
					bool f, fZ;
					if (fRun)
						f = PinLevel(pin, t - pcfg->secWait, hzBase, out fZ);
					else
					{
						f = pcfg->rgfIdleHigh[pin] != 0;
						fZ = rgfIdleZ[pin];
					}
					if ((rgOutput[pin] == 1 && f) || (rgOutput[pin] == 2 && !f))
						fZ = true;
					if (f)
						v |= 1u << pin;
					if (fZ)
						z |= 1u << pin;
				}
				rgv[i] = v;
				rgz[i] = z;
			}
			pdat->sc = sc;
			Channels.SetData(pdat);
		}

		// follows the connected device: trigger sources, channel ranges and custom buffers; the
		// configuration is sent again
		void OnEventDevice()
		{
			Trigger.Source.OnEventDevice();
			Channels.EventDevice();
			fConfigChanged = true;
			OnEventPreview();
		}

		// another instrument took the device or gave it back: the status shows it
		void OnEventMaster(object o)
		{
			if (o == this)
				return;
			OnTimerStatus(null, null);
		}

		/// <summary>
		/// Stops the timers, releases the device if this instance holds it, unhooks the events,
		/// and frees the objects and blocks the constructor built.
		/// </summary>
		unsafe void ReleaseResources()
		{
			if (tmrCfg != null)
			{
				tmrCfg.Stop();
				tmrCfg.Tick -= new EventHandler(OnTimerConfig);
				tmrCfg.Dispose();
				tmrCfg = null;
			}
			if (tmrSts != null)
			{
				tmrSts.Stop();
				tmrSts.Tick -= new EventHandler(OnTimerStatus);
				tmrSts.Dispose();
				tmrSts = null;
			}
			if (pEventDevice != null)
			{
				OOControl.EventDevice -= pEventDevice;
				pEventDevice = null;
			}
			if (pEventMaster != null)
			{
				OOControl.EventMaster -= pEventMaster;
				pEventMaster = null;
			}
			if (OOControl.MasterDsg == this)
			{
				Module1.FDinstNumCfg(1, 0, 0);
				OOControl.MasterDsg = null;
				OOControl.DoEventMaster(this);
			}
			Running = false;

			if (Trigger != null)
			{
				Trigger.Source.Event -= pEventConfig;
				Trigger.Wait.Event -= pEventConfig;
				Trigger.Run.Event -= pEventConfig;
				Trigger.Repeat.Event -= pEventConfig;
				Trigger.Mode.Event -= pEventConfig;
				Trigger.Dispose();
				Trigger = null;
			}
			if (TimeMode != null)
			{
				TimeMode.Event -= pEventPreview;
				TimeMode.Dispose();
				TimeMode = null;
			}
			if (Channels != null)
			{
				Channels.EventConfig -= pEventConfig;
				Channels.EventView -= pEventView;
				OOValue timePosition = Channels.TimePosition;
				OOValue timeBase = Channels.TimeBase;
				timePosition.Event -= pEventPreview;
				timeBase.Event -= pEventPreview;
				Channels.Clear();
				Channels.Dispose();
				Channels = null;
				timePosition.Dispose();
				timeBase.Dispose();
			}
			if (State != null)
			{
				State.Dispose();
				State = null;
			}

			if (pcfg != null)
			{
				FreeCustom();
				Marshal.FreeHGlobal((IntPtr)pcfg);
				pcfg = null;
			}
			if (psts != null)
			{
				Marshal.FreeHGlobal((IntPtr)psts);
				psts = null;
			}
			if (pdat != null)
			{
				Marshal.FreeHGlobal((IntPtr)pdat->sbData);
				Marshal.FreeHGlobal((IntPtr)pdat->rgibChannel);
				Marshal.FreeHGlobal((IntPtr)pdat->prglgibFail);
				Marshal.FreeHGlobal((IntPtr)pdat);
				pdat = null;
			}
			frm = null;
		}
	}
}
