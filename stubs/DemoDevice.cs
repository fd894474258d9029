// Stand-in for the device's native engine and for the device itself: a demo device that lives in
// the process, with no threads. It opens as a connected demo device, keeps every configuration it is
// sent, and answers status and data calls with values computed from those configurations and from
// the wall clock (a Stopwatch started when the device opens):
// - scope inputs read the wavegen output of the same channel (AWG k -> scope k) while that wavegen
//   channel runs, else the channel's demo signal (type, frequency, amplitude, noise of the scope
//   configuration); scope input 2 reads the demo circuit (DemoDevice.Circuit.cs) while wavegen
//   channel 2 is off; the scope conditions them to its range, offset and resolution;
// - logic pins read the static I/O outputs, then the pattern generator; other pins read low;
// - supplies read back their set values, voltmeters read the scope inputs;
// - calibration images are kept per model and id for the session.
//
// Public API (Module1.FDinst* forward here; every call returns 1, or 0 for a bad device, channel
// or size):
//   void   Open(_DINSTINFO* pdi, _STSINST* psts)   fill the device/instrument info and status
//   double Now                                     seconds since the device opened
//   int    DevCfg(int idev, _CFGDEV* pcfg)
//   int    OscCfg(int idev, _CFGOSC* pcfg, int fStart)       null config: last one; fStart 0: stop
//   int    OscSts(int idev, _STSOSC* psts, _DATOSC* pdat)    data is filled in the call that first
//                                                            reports Done (state 2), or each call
//                                                            while scanning
//   int    LogCfg(int idev, _CFGLOG* pcfg, int fStart)
//   int    LogSts(int idev, _STSLOG* psts, _DATLOG* pdat)    states as the scope; trigger source 4
//                                                            follows the scope, which is how the
//                                                            scope drives it; data once triggered
//   int    AwgCfg(int idev, uint ch, _CFGAWG* pcfg, int fStart)   fStart 1 start, 0 stop, other:
//                                                            keep the run state; null: release
//   int    AwgSts(int idev, uint ch, _STSAWG* psts)          state @8: 0 Ready, 1 Armed, 2 Done,
//                                                            3 Running, 7 Waiting
//   double AwgOutput(int ch, double t)             wavegen output at time t (NaN when not driven)
//   double AnalogIn(int ch, double t)              scope input at time t
//   uint   DigitalIn(double t)                     logic pins at time t
//   int    PwrCfg(int idev, _CFGPWR* pcfg) / PwrSts(int idev, _STSPWR* psts)
//   int    NumCfg(int idev, _CFGNUM* pcfg, int fStart) / NumSts(int idev, _STSNUM* psts)
//   int    SioCfg(int idev, _CFGSIO* pcfg) / SioSts(int idev, _STSSIO* psts)
//   int    Calibrate(int idev, float* pIn, float* pOut, int cb, int id)   in -> image id (and the
//                                                            image in use), image id -> out
//   int    UseCalibration(int idev, int fs)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public static unsafe partial class DemoDevice
	{
		/* ---- device ---- */
		const int cAin = 4, cAwg = 2, cPins = 16, cPwr = 9;
		const double hzClock = 100e6;
		const int cBits = 14;
		const int modelEE = 1;

		static Stopwatch sw;
		static int model = modelEE;
		static byte[] rgbDevCfg = new byte[64];
		static readonly List<double> rgtPC = new List<double>();
		static readonly List<double> rgtScope = new List<double>();
		static readonly List<double> rgtLogic = new List<double>();

		public static double Now {
			get {
				if (sw == null) sw = Stopwatch.StartNew();
				return sw.Elapsed.TotalSeconds;
			}
		}

		static void SetSz(sbyte* psz, string sz, int cch)
		{
			int i;
			for (i = 0; i < cch - 1 && i < sz.Length; i++) psz[i] = (sbyte)sz[i];
			for (; i < cch; i++) psz[i] = 0;
		}

		static void SetNode(_PWRINFO* p, int i, string szName, byte analogio, string szUnits, double min, double max)
		{
			_PWRINFONODE* n = &p->node[i];
			SetSz(n->name, szName, 32);
			n->analogio = analogio;
			SetSz(n->ext, szUnits, 28);
			n->npts = 1000;
			n->Min = min;
			n->Max = max;
			if (p->cNodes < i + 1) p->cNodes = i + 1;
		}

		static _PWRINFO* SetPwr(_INSTINFO* pi, int ch, string szName, string szLabel)
		{
			_PWRINFO* p = &pi->pwrinfo[ch];
			SetSz(p->name, szName, 20);
			SetSz(p->label, szLabel, 20);
			p->cNodes = 0;
			return p;
		}

		/// <summary>Opens the demo device: fills the device and instrument information and the device status.</summary>
		public static void Open(_DINSTINFO* pdi, _STSINST* psts)
		{
			double t = Now;
			pdi->cb = (uint)sizeof(_DINSTINFO);
			pdi->ver = 2;
			pdi->dev = -model;
			pdi->fConnected = 1;
			pdi->VID = 0;
			SetSz(pdi->szDeviceName, "Demo", 32);
			SetSz(pdi->szUserName, "Demo", 32);
			SetSz(pdi->szSerial, "DEMO0001", 32);
			pdi->awgCalib = 0;
			pdi->cPatternLines = cPins;
			pdi->cLogicLines = cPins;

			_INSTINFO* pi = &pdi->info;
			pi->vin = cAin;
			pi->cAwg = cAwg;
			pi->cPwr = cPwr;
			pi->cTrig = 4;
			pi->cchdata = cPins;
			pi->cTrigIn = 2;
			pi->fLog = 1;
			pi->fTrigEdge = 1;
			pi->fTrigPulse = 1;
			pi->fTrigTrans = 1;
			pi->fGen = 1;
			pi->cOscBuffer = 8192;
			pi->fWixEnabled = 1;
			pi->cOscBufferMinMax = 1024;
			pi->fPoD = false;
			pi->hzOscClock = hzClock;
			pi->bits = cBits;
			pi->RangeMin = 0.5;
			pi->RangeMax = 50;
			pi->OffsetMin = -25;
			pi->OffsetMax = 25;
			pi->dwAnalogIn = 1;
			pi->dwDigitalIn = 1;
			pi->dwDigitalOut = 1;
			// Base clocks of the logic analyzer, pattern generator and wavegen: one period is the
			// finest time step.
			pi->minAnalogInFrequency = hzClock;
			pi->minAnalogOutFrequency = hzClock;
			pi->minAwgFreq = hzClock;
			for (int i = 0; i < cAwg; i++) {
				_AWGINFO* pa = &pi->rgszAWG[i];
				SetSz(pa->szLabel, "AWG " + (i + 1), 16);
				SetSz(pa->szAWG, "AWG " + (i + 1), 32);
				pa->cNodes = 3;
				pa->hzMin = 1e-3;
				pa->hzMax = 20e6;
				pa->vOffsetMin = -5;
				pa->vOffsetMax = 5;
				pa->vAmplitudeMin = 0;
				pa->vAmplitudeMax = 5;
				pa->cCustomMax = 4096;
				pa->hzSampleMax = hzClock;
			}
			_PWRINFO* pp;
			pp = SetPwr(pi, 0, "Fixed supply", "VCC");
			SetNode(pp, 0, "Enable", 1, "", 0, 1);
			SetNode(pp, 1, "Voltage", 2, "V", 3.3, 5);
			SetNode(pp, 2, "Current", 3, "A", 0, 1);
			pp = SetPwr(pi, 1, "Positive supply", "VP+");
			SetNode(pp, 0, "Enable", 1, "", 0, 1);
			SetNode(pp, 1, "Voltage", 2, "V", 0, 9);
			SetNode(pp, 2, "Current", 3, "A", 0, 1.5);
			pp = SetPwr(pi, 2, "Negative supply", "VP-");
			SetNode(pp, 0, "Enable", 1, "", 0, 1);
			SetNode(pp, 1, "Voltage", 2, "V", -9, 0);
			SetNode(pp, 2, "Current", 3, "A", -1.5, 0);
			for (int i = 0; i < 2; i++) {
				pp = SetPwr(pi, 3 + i, "Reference " + (i + 1), "VREF" + (i + 1));
				SetNode(pp, 0, "Enable", 1, "", 0, 1);
				SetNode(pp, 1, "Voltage", 2, "V", -10, 10);
			}
			for (int i = 0; i < 4; i++) {
				pp = SetPwr(pi, 5 + i, "Voltmeter " + (i + 1), "VMTR");
				SetNode(pp, 0, "VMTR" + (i + 1), 2, "V", -20, 20);
			}
			pi->cdatmax = 16384;
			pi->fsmax = hzClock;
			pi->freqGenMultFreq = hzClock;
			pi->cPatternCustom = 1024;
			pi->PatternFrequencyMin = 0.1;

			psts->cb = (uint)sizeof(_STSINST);
			psts->ver = 2;
			psts->fOff = 0;
			psts->fClkOk = 1;
			psts->fVioOK = 1;
			psts->fOC = 0;
			psts->fUSBPower = 0;
			pstsinst = psts;
			UpdateUsb();
		}

		static _STSINST* pstsinst;

		/// <summary>USB supply readings: the device draws 0.25 A plus the power of its supplies from 5 V.</summary>
		static void UpdateUsb()
		{
			if (pstsinst == null) return;
			double w = 0;
			for (int ch = 0; ch < 3; ch++) {
				double v = PwrReading(ch, 1), a = PwrReading(ch, 2);
				w += Math.Abs(v * a);
			}
			pstsinst->Vusb = 5.0 - 0.1 * (0.25 + w / 5.0);
			pstsinst->Iusb = 0.25 + w / 5.0;
			pstsinst->Temp = 30 + 4 * pstsinst->Iusb;
		}

		/* ---- device configuration ---- */
		public static int DevCfg(int idev, _CFGDEV* pcfg)
		{
			if (idev != 1 || pcfg == null) return 0;
			int cb = sizeof(_CFGDEV);
			Marshal.Copy((IntPtr)pcfg, rgbDevCfg, 0, cb);
			double t = Now;
			// Byte 12 is a one-shot software (PC) trigger.
			if (pcfg->fTriggerPC != 0) {
				Remember(rgtPC, t);
				pcfg->fTriggerPC = 0;
			}
			// Stopping the clock without resuming stops every instrument.
			if (pcfg->fStopClock != 0 && pcfg->fResume == 0) {
				oscMode = OscIdle;
				logMode = OscIdle;
				for (int i = 0; i < rgAwg.Length; i++) rgAwg[i].fRun = false;
				numRun = false;
			}
			UpdateUsb();
			return 1;
		}

		static void Remember(List<double> rgt, double t)
		{
			rgt.Add(t);
			if (rgt.Count > 64) rgt.RemoveAt(0);
		}

		/* ---- helpers ---- */
		static double Frac(double x) { return x - Math.Floor(x); }

		static double Hash(long k, int seed)
		{
			ulong z = (ulong)k * 0x9E3779B97F4A7C15UL + (ulong)(uint)seed * 0xD1B54A32D192ED03UL;
			z ^= z >> 30; z *= 0xBF58476D1CE4E5B9UL;
			z ^= z >> 27; z *= 0x94D049BB133111EBUL;
			z ^= z >> 31;
			return (z >> 11) * (2.0 / (1UL << 53)) - 1.0;
		}

		static double D(byte[] rgb, int ib) { return BitConverter.ToDouble(rgb, ib); }
		static int I(byte[] rgb, int ib) { return BitConverter.ToInt32(rgb, ib); }

		/* ================================================================ */
		/* ---- wavegen ---- */
		const int ibOut = 61, ibFM = 114, ibAM = 167;

		sealed class Awg
		{
			public byte[] cfg = new byte[228];
			public double[][] rgCustom = new double[3][];
			public double[] rgFM;       // antiderivative of the FM shape over one period
			public bool fCfg, fRun, fTrig;
			public double tStart, tTrig;
		}

		static readonly Awg[] rgAwg = { new Awg(), new Awg(), new Awg(), new Awg() };

		public static int AwgCfg(int idev, uint ch, _CFGAWG* pcfg, int fStart)
		{
			if (idev != 1 || ch >= rgAwg.Length) return 0;
			Awg a = rgAwg[ch];
			if (pcfg == null) {
				if (fStart == 1 && a.fCfg) {
					a.fRun = true; a.fTrig = false; a.tStart = Now;
				} else {
					a.fRun = false;
					if (fStart == 0) a.fCfg = false;
				}
				return 1;
			}
			Marshal.Copy((IntPtr)pcfg, a.cfg, 0, 228);
			int[] rgib = { ibOut, ibFM, ibAM };
			for (int i = 0; i < 3; i++) {
				// The samples are copied only for nodes that play them, since the slot of the
				// other nodes may hold anything.
				byte* node = (byte*)pcfg + rgib[i];
				byte type = node[4];
				int c = *(int*)(node + 45);
				double* pd = ((_CFGAWGNODE*)node)->pdataCustom;
				if ((type == 30 || type == 31) && c > 0 && pd != null) {
					a.rgCustom[i] = new double[c];
					Marshal.Copy((IntPtr)pd, a.rgCustom[i], 0, c);
				} else {
					a.rgCustom[i] = null;
				}
			}
			a.rgFM = null;
			if (I(a.cfg, ibFM) != 0) {
				const int cTable = 1024;
				double[] rg = new double[cTable + 1];
				byte type = a.cfg[ibFM + 4];
				double sym = D(a.cfg, ibFM + 37);
				double s = 0, prev = Shape(type, 0, sym, a.rgCustom[1], 0);
				for (int i = 1; i <= cTable; i++) {
					double v = Shape(type, (double)i / cTable, sym, a.rgCustom[1], 0);
					s += (prev + v) / 2 / cTable;
					rg[i] = s;
					prev = v;
				}
				a.rgFM = rg;
			}
			a.fCfg = true;
			if (fStart == 1) {
				a.fRun = true; a.fTrig = false; a.tStart = Now;
			} else if (fStart == 0) {
				a.fRun = false;
			}
			return 1;
		}

		public static int AwgSts(int idev, uint ch, _STSAWG* psts)
		{
			if (idev != 1 || ch >= rgAwg.Length || psts == null) return 0;
			double t = Now;
			ResolveAwg((int)ch, t, 0);
			double tRun;
			psts->state = AwgState(rgAwg[ch], t, out tRun);
			return 1;
		}

		static void ResolveAwg(int ch, double tNow, int depth)
		{
			Awg a = rgAwg[ch];
			if (!a.fCfg || !a.fRun || a.fTrig) return;
			byte src = a.cfg[8];
			if (src == 0) {
				a.fTrig = true;
				a.tTrig = a.tStart;
				return;
			}
			double t = FirstEvent(src, a.tStart, tNow, depth + 1, ch, -1);
			if (!double.IsNaN(t)) {
				a.fTrig = true;
				a.tTrig = t;
			}
		}

		/// <summary>State at time t, and the start of the current run when running.</summary>
		static sbyte AwgState(Awg a, double t, out double tRun)
		{
			tRun = 0;
			if (!a.fCfg || !a.fRun) return 0;
			if (!a.fTrig || t < a.tTrig) return 1;
			return Schedule(t - a.tTrig, D(a.cfg, 9), D(a.cfg, 25), I(a.cfg, 33), a.tTrig, out tRun);
		}

		/// <summary>Wait, run and repeat after a trigger: 7 waiting, 3 running, 2 done.</summary>
		static sbyte Schedule(double rel, double secWait, double secRun, int cRepeat, double tTrig, out double tRun)
		{
			tRun = 0;
			if (secWait < 0) secWait = 0;
			if (secRun <= 0) {
				if (rel < secWait) return 7;
				tRun = tTrig + secWait;
				return 3;
			}
			double p = secWait + secRun;
			double k = Math.Floor(rel / p);
			if (cRepeat > 0 && k >= cRepeat) return 2;
			if (rel - k * p < secWait) return 7;
			tRun = tTrig + k * p + secWait;
			return 3;
		}

		/// <summary>First run start in [t1, t2] of a schedule, or NaN.</summary>
		static double NextRunStart(double tTrig, double secWait, double secRun, int cRepeat, double t1, double t2)
		{
			if (secWait < 0) secWait = 0;
			double t0 = tTrig + secWait;
			double t;
			if (secRun <= 0) {
				t = t0;
			} else {
				double p = secWait + secRun;
				double k = Math.Max(0, Math.Ceiling((t1 - t0) / p));
				if (cRepeat > 0 && k >= cRepeat) return double.NaN;
				t = t0 + k * p;
			}
			return (t >= t1 && t <= t2) ? t : double.NaN;
		}

		/// <summary>First trigger event of a source in [t1, t2], or NaN when none (or never).</summary>
		static double FirstEvent(byte src, double t1, double t2, int depth, int selfAwg, int selfPat)
		{
			if (depth > 4) return double.NaN;
			switch (src) {
			case 1:
				foreach (double t in rgtPC) if (t >= t1 && t <= t2) return t;
				return double.NaN;
			case 4:
				foreach (double t in rgtScope) if (t >= t1 && t <= t2) return t;
				return double.NaN;
			case 5:
				foreach (double t in rgtLogic) if (t >= t1 && t <= t2) return t;
				return double.NaN;
			case 6:
				if (selfPat >= 0) return double.NaN;
				ResolveNum(t2, depth);
				if (!numCfg || !numRun || !numTrig) return double.NaN;
				return NextRunStart(numTrigT, numWait, numRunSec, numRepeat, t1, t2);
			case 7:
			case 8:
			case 9:
			case 10:
				int k = src - 7;
				if (k == selfAwg) return double.NaN;
				ResolveAwg(k, t2, depth);
				Awg a = rgAwg[k];
				if (!a.fCfg || !a.fRun || !a.fTrig) return double.NaN;
				return NextRunStart(a.tTrig, D(a.cfg, 9), D(a.cfg, 25), I(a.cfg, 33), t1, t2);
			}
			return double.NaN;
		}

		/// <summary>One period of a waveform type at phase x (x in turns), -1..1.</summary>
		static double Shape(byte type, double x, double sym, double[] rgCustom, int seed)
		{
			double f = Frac(x);
			double s = Math.Min(0.999, Math.Max(0.001, sym));
			switch (type) {
			case 1: // sine; symmetry sets the share of the positive half
				return f < s ? Math.Sin(Math.PI * f / s) : -Math.Sin(Math.PI * (f - s) / (1 - s));
			case 2: // square
				return f < s ? 1 : -1;
			case 3: // triangle, starting at 0 rising
				return Triangle(f, s);
			case 4: // ramp up
				return -1 + 2 * f;
			case 5: // ramp down
				return 1 - 2 * f;
			case 6: // noise, a new value each period
				return Hash((long)Math.Floor(x), seed);
			case 7: // trapezium
				return Math.Max(-1, Math.Min(1, 2 * Triangle(f, s)));
			case 8: { // sine power; symmetry -1..1 sets the exponent 10..0.1
				double v = Math.Sin(2 * Math.PI * f);
				double e = Math.Pow(10, -Math.Max(-1, Math.Min(1, sym)));
				return Math.Sign(v) * Math.Pow(Math.Abs(v), e);
			}
			case 30: // custom, one buffer per period
				if (rgCustom == null || rgCustom.Length == 0) return 0;
				return rgCustom[Math.Min(rgCustom.Length - 1, (int)(f * rgCustom.Length))];
			case 31: { // player, one sample per period
				if (rgCustom == null || rgCustom.Length == 0) return 0;
				long i = (long)Math.Floor(x) % rgCustom.Length;
				if (i < 0) i += rgCustom.Length;
				return rgCustom[i];
			}
			}
			return 0;
		}

		static double Triangle(double f, double s)
		{
			double g = Frac(f + s / 2);
			return g < s ? -1 + 2 * g / s : 1 - 2 * (g - s) / (1 - s);
		}

		/// <summary>Modulator value m of a node at time tau since the run start.</summary>
		static double Modulator(Awg a, int ib, int iNode, double tau, int depth, double tAbs)
		{
			byte type = a.cfg[ib + 4];
			double off = D(a.cfg, ib + 13), amp = D(a.cfg, ib + 21);
			double v;
			if (type >= 20 && type <= 23)
				v = AnalogIn(type - 20, tAbs, depth + 1);
			else
				v = Shape(type, D(a.cfg, ib + 5) * tau + D(a.cfg, ib + 29), D(a.cfg, ib + 37), a.rgCustom[iNode], 1000 + iNode);
			return off + amp * v;
		}

		static double FMIntegral(Awg a, double x)
		{
			double[] rg = a.rgFM;
			int c = rg.Length - 1;
			double fl = Math.Floor(x);
			double p = (x - fl) * c;
			int i = Math.Min(c - 1, (int)p);
			return fl * rg[c] + rg[i] + (rg[i + 1] - rg[i]) * (p - i);
		}

		/// <summary>Output of a configured channel at time tau after the start of its run.</summary>
		static double AwgWave(Awg a, int ch, double tau, int depth, double tAbs)
		{
			byte[] cfg = a.cfg;
			byte type = cfg[ibOut + 4];
			double hz = D(cfg, ibOut + 5), off = D(cfg, ibOut + 13), amp = D(cfg, ibOut + 21);
			if (I(cfg, ibOut) == 0 || type == 0) return off;
			// FM: the phase integrates hz * (1 + m(t)).
			double x = hz * tau;
			if (I(cfg, ibFM) != 0 && a.rgFM != null) {
				double hzm = D(cfg, ibFM + 5), phm = D(cfg, ibFM + 29);
				double offm = D(cfg, ibFM + 13), ampm = D(cfg, ibFM + 21);
				double integral = offm * tau;
				if (hzm > 0)
					integral += ampm * (FMIntegral(a, hzm * tau + phm) - FMIntegral(a, phm)) / hzm;
				else
					integral += ampm * Shape(cfg[ibFM + 4], phm, D(cfg, ibFM + 37), a.rgCustom[1], 1001) * tau;
				x = hz * (tau + integral);
			}
			double v;
			if (type >= 20 && type <= 23)
				v = AnalogIn(type - 20, tAbs, depth + 1);
			else
				v = Shape(type, x + (type == 31 ? 0 : D(cfg, ibOut + 29)), D(cfg, ibOut + 37), a.rgCustom[0], 100 + ch);
			// AM: the amplitude is scaled by 1 + m(t).
			if (I(cfg, ibAM) != 0)
				amp *= 1 + Modulator(a, ibAM, 2, tau, depth, tAbs);
			return off + amp * v;
		}

		/// <summary>Output of wavegen channel ch at time t, or NaN while the channel is not driven.</summary>
		public static double AwgOutput(int ch, double t)
		{
			return AwgOutput(ch, t, 0);
		}

		static double AwgOutput(int ch, double t, int depth)
		{
			if (ch < 0 || ch >= rgAwg.Length) return double.NaN;
			Awg a = rgAwg[ch];
			if (!a.fCfg || !a.fRun) return double.NaN;
			ResolveAwg(ch, Math.Max(t, Now), depth);
			double tRun;
			sbyte st = AwgState(a, t, out tRun);
			if (st != 3) return D(a.cfg, ibOut + 13);
			return AwgWave(a, ch, t - tRun, depth, t);
		}

		/* ================================================================ */
		/* ---- scope inputs ---- */
		const int OscIdle = 0, OscArmed = 1, OscTrig = 3, OscDone = 2;

		static byte[] oscCfg = new byte[426];
		static bool fOscCfg;
		static int oscMode = OscIdle;
		static bool oscScan, oscAuto, oscDelivered;
		static double oscArmT, oscTrigT, oscSearchT, oscLastTrigT = double.NegativeInfinity, oscScanT;
		static int oscLevel, oscPins;
		static double oscEnterT, oscLastT;
		static readonly Dictionary<long, long> rgSummary = new Dictionary<long, long>();

		/// <summary>Scope input ch at time t.</summary>
		public static double AnalogIn(int ch, double t)
		{
			return AnalogIn(ch, t, 0);
		}

		static double AnalogIn(int ch, double t, int depth)
		{
			if (ch < 0 || ch >= cAin) return 0;
			if (ch < cAwg && depth < 3) {
				double v = AwgOutput(ch, t, depth);
				if (!double.IsNaN(v)) return v;
				if (ch == RcOut && !double.IsNaN(v = RcVolts(t, depth))) return v;
			}
			if (!fOscCfg) return 0;
			int ib = 8 + ch * 69;
			sbyte type = (sbyte)oscCfg[ib + 36];
			double hz = D(oscCfg, ib + 37), noise = D(oscCfg, ib + 45), amp = D(oscCfg, ib + 53);
			double x = hz * t, s;
			switch (type) {
			case 0: s = 1; break;
			case 1: s = Math.Sin(2 * Math.PI * x); break;
			case 2: s = Frac(x) < 0.5 ? 1 : -1; break;
			case 3: s = Triangle(Frac(x), 0.5); break;
			case 4: s = Frac(x / 10) < 0.5 ? Math.Sin(2 * Math.PI * x) : 0; break;
			default: s = 0; break;
			}
			double v2 = amp * s;
			if (noise != 0) {
				// A new noise value every 10 ns, triangular in -1..1, noise % of the amplitude.
				long k = (long)Math.Floor(t * 1e8);
				v2 += Math.Abs(amp) * noise / 100 * (Hash(k, 10 + ch) + Hash(k, 20 + ch)) / 2;
			}
			return v2;
		}

		/* ---- scope ---- */
		public static int OscCfg(int idev, _CFGOSC* pcfg, int fStart)
		{
			if (idev != 1) return 0;
			if (pcfg != null) {
				Marshal.Copy((IntPtr)pcfg, oscCfg, 0, 426);
				fOscCfg = true;
			}
			if (fStart != 0 && fOscCfg) {
				double t = Now;
				oscMode = OscArmed;
				oscArmT = t;
				oscSearchT = t;
				oscAuto = false;
				oscDelivered = false;
				oscLevel = 0;
				oscPins = -1;
				oscScan = I(oscCfg, 382) != 0 && I(oscCfg, 294) != 0;
				if (oscScan) {
					oscMode = OscTrig;
					oscScanT = t;
				}
			} else {
				oscMode = OscIdle;
				oscScan = false;
			}
			return 1;
		}

		static double OscHz { get { double hz = D(oscCfg, 284); return hz > 0 ? hz : hzClock; } }
		static int OscN { get { int n = I(oscCfg, 326); return n > 0 ? n : 8192; } }

		static void UpdateOsc(double tNow)
		{
			if (oscMode != OscArmed && oscMode != OscTrig) return;
			if (oscScan) return;
			double hz = OscHz, n = OscN, sTrig = D(oscCfg, 298);
			double pre = Math.Max(0, n / 2 / hz - sTrig);
			if (oscMode == OscArmed) {
				double t1 = Math.Max(oscArmT + pre, oscLastTrigT + Math.Max(0, D(oscCfg, 306)));
				byte mode = oscCfg[292];
				double t = double.NaN;
				if (mode == 2) {
					if (tNow >= t1) t = t1;
				} else if (tNow > t1) {
					t = SearchTrigger(Math.Max(t1, oscSearchT), tNow);
					oscSearchT = tNow;
					if (double.IsNaN(t) && mode == 1) {
						double tAuto = t1 + Math.Max(0.001, D(oscCfg, 314));
						if (tNow >= tAuto) { t = tAuto; oscAuto = true; }
					}
				}
				if (!double.IsNaN(t)) {
					oscMode = OscTrig;
					oscTrigT = t;
					oscLastTrigT = t;
					Remember(rgtScope, t);
				}
			}
			if (oscMode == OscTrig && tNow >= oscTrigT + Math.Max(0, n / 2 / hz + sTrig))
				oscMode = OscDone;
		}

		/// <summary>First trigger of the configured source in [t1, t2], or NaN.</summary>
		static double SearchTrigger(double t1, double t2)
		{
			byte src = oscCfg[293];
			double hz = OscHz;
			double wMax = Math.Max(1, 4 * OscN / hz);
			if (t2 - t1 > wMax) t1 = t2 - wMax;
			double dt = 1 / hz;
			if ((t2 - t1) / dt > 65536) dt = (t2 - t1) / 65536;
			if (src == 2) return SearchAnalog(I(oscCfg, 338), t1, t2, dt);
			if (src == 3) return SearchDigital(t1, t2, dt, ref oscPins);
			if (src == 0 || src == 4) return t1;
			if (src == 5) UpdateLog(t2);
			return FirstEvent(src, t1, t2, 0, -1, -1);
		}

		static double SearchAnalog(int ch, double t1, double t2, double dt)
		{
			if (ch < 0 || ch >= cAin) ch = 0;
			double vL = D(oscCfg, 354), vH = D(oscCfg, 362);
			int type = I(oscCfg, 346);
			bool fNeg = I(oscCfg, 350) != 0;
			double len = D(oscCfg, 370);
			bool fMore = I(oscCfg, 378) != 0;
			for (double t = t1; t <= t2; t += dt) {
				double v = AnalogIn(ch, t);
				int lv = v < vL ? -1 : (v > vH ? 1 : 0);
				if (lv == 0) continue;
				if (oscLevel == 0) { oscLevel = lv; oscEnterT = t; oscLastT = t; continue; }
				if (lv == oscLevel) { oscLastT = t; continue; }
				bool fRise = lv > 0;
				// The crossing of the level just reached, between the last two samples.
				double tx = Refine(ch, t - dt, t, fRise ? vH : vL, fRise);
				bool fire = false;
				if (type == 1) {
					// Pulse: a positive pulse ends falling, a negative one rising.
					double w = tx - oscEnterT;
					fire = fRise == fNeg && (fMore ? w > len : w < len);
				} else if (type == 2) {
					// Transition: time from leaving one level to reaching the other.
					double w = tx - oscLastT;
					fire = fRise != fNeg && (fMore ? w > len : w < len);
				} else {
					fire = fRise != fNeg;
				}
				oscLevel = lv;
				oscEnterT = tx;
				oscLastT = t;
				if (fire) return tx;
			}
			return double.NaN;
		}

		static double Refine(int ch, double ta, double tb, double v, bool fRise)
		{
			for (int i = 0; i < 40 && tb - ta > 1e-12; i++) {
				double tm = (ta + tb) / 2;
				bool fAbove = AnalogIn(ch, tm) > v;
				if (fAbove == fRise) tb = tm; else ta = tm;
			}
			return tb;
		}

		/// <summary>First time in [t1, t2] that the pins meet the analyzer's trigger masks.</summary>
		static double SearchDigital(double t1, double t2, double dt, ref int pins)
		{
			uint low = (uint)I(logCfg, 57), high = (uint)I(logCfg, 61);
			uint rise = (uint)I(logCfg, 49), fall = (uint)I(logCfg, 53);
			if ((low | high | rise | fall) == 0) return t1;
			for (double t = t1; t <= t2; t += dt) {
				uint v = DigitalIn(t);
				if (pins < 0) { pins = (int)v; continue; }
				uint prev = (uint)pins;
				pins = (int)v;
				if ((v & low) != 0 || (~v & high) != 0) continue;
				uint edges = ((~prev & v) & rise) | ((prev & ~v) & fall);
				if ((rise | fall) == 0 || edges != 0) return t;
			}
			return double.NaN;
		}

		/// <summary>Scope input conditioned by the channel's range, offset and resolution.</summary>
		static double Condition(int ch, double v)
		{
			int ib = 8 + ch * 69;
			double range = D(oscCfg, ib + 8), off = D(oscCfg, ib + 16);
			if (range <= 0) return v;
			v = Math.Max(off - range / 2, Math.Min(off + range / 2, v));
			double q = range / (1 << cBits);
			return Math.Round(v / q) * q;
		}

		static double Sample(int ch, double t, int cSub, double hz)
		{
			if (cSub <= 1) return Condition(ch, AnalogIn(ch, t));
			double s = 0;
			for (int j = 0; j < cSub; j++) s += AnalogIn(ch, t + j / (hz * cSub));
			return Condition(ch, s / cSub);
		}

		static int SubSamples(int ch, double hz)
		{
			// Average (filter 1) takes several samples per period, which reduces the noise.
			if (I(oscCfg, 8 + ch * 69 + 4) != 1) return 1;
			return Math.Max(1, Math.Min(8, (int)(hzClock / hz)));
		}

		static int OscChannels(_DATOSC* pdat)
		{
			return Math.Min(Math.Min(pdat->cChannels, 4), cAin);
		}

		static void FillMinMax(_DATOSC* pdat, int ch, int n)
		{
			_DATOSCCH* pc = &pdat->rgdc[ch];
			double* rg = pc->rgddata, rgMin = pc->rgdmin, rgMax = pc->rgdmax;
			int m = pdat->cSamplesMinMax;
			if (rg == null || rgMin == null || rgMax == null || m <= 0 || pdat->cSamples <= 0) return;
			int block = Math.Max(1, pdat->cSamples / m);
			for (int b = 0; b < m; b++) {
				double lo = double.NaN, hi = double.NaN;
				for (int i = b * block; i < (b + 1) * block && i < n; i++) {
					if (!(rg[i] >= lo)) lo = rg[i];
					if (!(rg[i] <= hi)) hi = rg[i];
				}
				rgMin[b] = double.IsNaN(lo) ? 0 : lo;
				rgMax[b] = double.IsNaN(hi) ? 0 : hi;
			}
		}

		static void FillHeader(_DATOSC* pdat, double hz)
		{
			pdat->hzAcq = hz;
			pdat->sTrig = D(oscCfg, 298);
			pdat->tsAcq = _SYSTEMTIME.FromDateTime(DateTime.Now);
			for (int ch = 0; ch < OscChannels(pdat); ch++) {
				int ib = 8 + ch * 69;
				_DATOSCCH* pc = &pdat->rgdc[ch];
				pc->drange = D(oscCfg, ib + 8);
				pc->doffset = D(oscCfg, ib + 16);
				pc->dPrecision = pc->drange > 0 ? pc->drange / (1 << cBits) : 0.001;
			}
		}

		static void FillOsc(_DATOSC* pdat)
		{
			int n = pdat->cSamples;
			if (n <= 0) return;
			double hz = OscHz, sTrig = D(oscCfg, 298);
			// The trigger sits in the middle of the samples shown (display count @322); the
			// buffer's extra samples follow them.
			int cDisplay = I(oscCfg, 322) > 0 ? Math.Min(I(oscCfg, 322), n) : n;
			for (int ch = 0; ch < OscChannels(pdat); ch++) {
				double* rg = pdat->rgdc[ch].rgddata;
				if (rg == null || I(oscCfg, 8 + ch * 69) == 0) continue;
				int cSub = SubSamples(ch, hz);
				for (int i = 0; i < n; i++)
					rg[i] = Sample(ch, oscTrigT + (i - cDisplay / 2) / hz + sTrig, cSub, hz);
				FillMinMax(pdat, ch, n);
			}
			pdat->cntValid = n;
			pdat->idxWrite = 0;
			FillHeader(pdat, hz);
		}

		/// <summary>Scan: appends the samples since the last call; mode 2 writes round, mode 1 shifts.</summary>
		static void ScanOsc(_DATOSC* pdat, double tNow)
		{
			int cDisplay = I(oscCfg, 322);
			int l = Math.Min(cDisplay > 0 ? cDisplay : pdat->cSamples, pdat->cSamples);
			if (l <= 0) return;
			double hz = OscHz;
			long k = (long)Math.Floor((tNow - oscScanT) * hz);
			if (k <= 0) return;
			if (k > l) { oscScanT = tNow - (double)l / hz; k = l; }
			bool fScreen = I(oscCfg, 294) == 2;
			int cnt = Math.Max(0, Math.Min(l, pdat->cntValid));
			int idx = pdat->idxWrite < 0 ? 0 : pdat->idxWrite % l;
			int nch = OscChannels(pdat);
			int shift = (!fScreen && cnt + k > l) ? (int)(cnt + k - l) : 0;
			for (int ch = 0; ch < nch; ch++) {
				double* rg = pdat->rgdc[ch].rgddata;
				if (rg == null) continue;
				int cSub = SubSamples(ch, hz);
				if (shift > 0) Buffer.MemoryCopy(rg + shift, rg, (long)l * 8, (long)(cnt - shift) * 8);
				for (long j = 0; j < k; j++) {
					double v = Sample(ch, oscScanT + (j + 1) / hz, cSub, hz);
					if (fScreen) rg[(idx + j) % l] = v;
					else rg[cnt - shift + j] = v;
				}
			}
			oscScanT += k / hz;
			if (fScreen) {
				pdat->idxWrite = (int)((idx + k) % l);
				pdat->cntValid = (int)Math.Min(l, cnt + k);
			} else {
				pdat->cntValid = (int)(cnt - shift + k);
				pdat->idxWrite = pdat->cntValid;
			}
			for (int ch = 0; ch < nch; ch++) FillMinMax(pdat, ch, pdat->cntValid);
			FillHeader(pdat, hz);
		}

		/// <summary>Live levels of the inputs over the last capture length, and the trigger frequency.</summary>
		static void OscLevels(_STSOSC* psts, double tNow)
		{
			if (!fOscCfg) return;
			double w = Math.Min(0.5, OscN / OscHz);
			for (int ch = 0; ch < cAin; ch++) {
				int ib = 8 + ch * 69;
				double range = D(oscCfg, ib + 8), off = D(oscCfg, ib + 16);
				double lo = double.MaxValue, hi = double.MinValue, s = 0;
				const int c = 256;
				for (int i = 0; i < c; i++) {
					double v = Condition(ch, AnalogIn(ch, tNow - w + w * i / c));
					s += v;
					if (v < lo) lo = v;
					if (v > hi) hi = v;
				}
				psts->rgvAvg[ch] = s / c;
				psts->rgvMin[ch] = lo;
				psts->rgvMax[ch] = hi;
				psts->rgvLimitMin[ch] = off - range / 2;
				psts->rgvLimitMax[ch] = off + range / 2;
			}
			long key = (long)psts, pSum;
			if (!rgSummary.TryGetValue(key, out pSum) || psts->STS.VStsRng._pSummary == 0) {
				pSum = (long)LowHeap.Alloc(4 * sizeof(_STSSUMMARY));
				rgSummary[key] = pSum;
				psts->STS.VStsRng.pSummary = (_STSSUMMARY*)pSum;
			}
			_STSSUMMARY* rgs = (_STSSUMMARY*)pSum;
			for (int ch = 0; ch < cAin; ch++) {
				rgs[ch].mMinimum = psts->rgvLimitMin[ch];
				rgs[ch].mMaximum = psts->rgvLimitMax[ch];
				rgs[ch].mM1 = psts->rgvMin[ch];
				rgs[ch].mM2 = psts->rgvMax[ch];
				rgs[ch].pSetRngMinMax[0] = psts->rgvMin[ch];
				rgs[ch].pSetRngMinMax[1] = psts->rgvAvg[ch];
			}
			// Trigger frequency: rising crossings of the trigger window over one capture length.
			int chTrig = oscCfg[293] == 2 ? I(oscCfg, 338) : 0;
			if (chTrig < 0 || chTrig >= cAin) chTrig = 0;
			double vL = D(oscCfg, 354), vH = D(oscCfg, 362);
			if (vH < vL) { double x = vL; vL = vH; vH = x; }
			double wf = OscN / OscHz;
			int level = 0, cCross = 0;
			double tFirst = 0, tLast = 0;
			const int cf = 4096;
			for (int i = 0; i <= cf; i++) {
				double t = tNow - wf + wf * i / cf;
				double v = AnalogIn(chTrig, t);
				int lv = v < vL ? -1 : (v > vH ? 1 : 0);
				if (lv == 0) continue;
				if (lv > 0 && level < 0) {
					if (cCross == 0) tFirst = t;
					tLast = t;
					cCross++;
				}
				level = lv;
			}
			psts->STS.VStsRng.dTriggerFrequency = (cCross >= 2 && tLast > tFirst) ? (cCross - 1) / (tLast - tFirst) : 0;
		}

		public static int OscSts(int idev, _STSOSC* psts, _DATOSC* pdat)
		{
			if (idev != 1 || psts == null) return 0;
			double t = Now;
			UpdateOsc(t);
			psts->state = (byte)oscMode;
			psts->fAuto = oscAuto ? 1 : 0;
			if (pdat != null) {
				if (oscMode == OscDone && !oscDelivered) {
					FillOsc(pdat);
					oscDelivered = true;
				} else if (oscScan && oscMode == OscTrig) {
					ScanOsc(pdat, t);
				}
			}
			OscLevels(psts, t);
			return 1;
		}

		/* ================================================================ */
		/* ---- logic analyzer ---- */
		// The analyzer has the scope's states (1 armed, 3 triggered, 2 done). With trigger source 4
		// it takes the scope's trigger, which is how the scope drives it; the scope's source 5
		// takes the analyzer's trigger in turn.
		static byte[] logCfg = new byte[69];
		static int logMode = OscIdle;
		static bool logScan, logAuto, fInLog;
		static double logArmT, logTrigT, logSearchT;
		static int logPins;

		public static int LogCfg(int idev, _CFGLOG* pcfg, int fStart)
		{
			if (idev != 1) return 0;
			if (pcfg != null) Marshal.Copy((IntPtr)pcfg, logCfg, 0, 69);
			if (fStart != 0) {
				double t = Now;
				logMode = OscArmed;
				logArmT = t;
				logSearchT = t;
				logAuto = false;
				logPins = -1;
				logScan = I(logCfg, 44) != 0;
				if (logScan) logMode = OscTrig;
			} else {
				logMode = OscIdle;
				logScan = false;
			}
			return 1;
		}

		// The scope clock (source 2) and the logic clock are both 100 MHz.
		static double LogDt { get { return (Math.Max(0, D(logCfg, 10)) + 1) / hzClock; } }
		static int LogN { get { return Math.Max(1, I(logCfg, 39)); } }
		static int LogAfter { get { return (int)Math.Max(0, Math.Min(LogN, D(logCfg, 18))); } }

		static void UpdateLog(double tNow)
		{
			if (logScan || (logMode != OscArmed && logMode != OscTrig) || fInLog) return;
			fInLog = true;
			try {
				if (logMode == OscArmed) {
					byte src = logCfg[8];
					sbyte mode = (sbyte)logCfg[48];
					double t1 = logArmT + (LogN - LogAfter) * LogDt;
					double t = double.NaN;
					if (src == 4) {
						UpdateOsc(tNow);
						t = FirstEvent(4, logArmT, tNow, 0, -1, -1);
					} else if (mode == 2 || src == 0) {
						if (tNow >= t1) t = t1;
					} else if (tNow > t1) {
						double ta = Math.Max(t1, logSearchT);
						if (src == 3) {
							double dt = LogDt;
							if (tNow - ta > 1) ta = tNow - 1;
							if ((tNow - ta) / dt > 65536) dt = (tNow - ta) / 65536;
							t = SearchDigital(ta, tNow, dt, ref logPins);
						} else {
							t = FirstEvent(src, ta, tNow, 0, -1, -1);
						}
						logSearchT = tNow;
						if (double.IsNaN(t) && mode == 1) {
							double tAuto = t1 + Math.Max(0.001, D(logCfg, 31));
							if (tNow >= tAuto) { t = tAuto; logAuto = true; }
						}
					}
					if (!double.IsNaN(t)) {
						logMode = OscTrig;
						logTrigT = t;
						Remember(rgtLogic, t);
					}
				}
				if (logMode == OscTrig && tNow >= logTrigT + LogAfter * LogDt)
					logMode = OscDone;
			} finally {
				fInLog = false;
			}
		}

		public static int LogSts(int idev, _STSLOG* psts, _DATLOG* pdat)
		{
			if (idev != 1 || psts == null) return 0;
			double t = Now;
			UpdateLog(t);
			psts->state = (byte)logMode;
			psts->fAuto = logAuto ? 1 : 0;
			psts->fsSioPins = (int)sioOE;
			psts->fsSio = (int)DigitalIn(t);
			psts->fsSioChange = 0;
			// A scan shows the samples up to now; a capture is read once it has its trigger.
			if (pdat != null && logScan)
				FillLog(pdat, t - LogAfter * LogDt);
			else if (pdat != null && (logMode == OscDone || logMode == OscTrig))
				FillLog(pdat, logTrigT);
			return 1;
		}

		static void FillLog(_DATLOG* pdat, double tTrig)
		{
			uint* rg = pdat->rgdwData;
			if (rg == null || pdat->cdwDataAlloc <= 0) return;
			bool fNoise = (logCfg[43] & 1) != 0;
			int c = LogN;
			int cMax = fNoise ? pdat->cdwDataAlloc / 2 : pdat->cdwDataAlloc;
			if (c > cMax) c = cMax;
			double dt = LogDt;
			int after = Math.Min(c, LogAfter);
			for (int j = 0; j < c; j++) {
				uint v = DigitalIn(tTrig + (j - c + after) * dt);
				// With noise on, the noise words follow the c sample words.
				rg[j] = v;
				if (fNoise) rg[c + j] = 0;
			}
			pdat->countSamples = c;
			pdat->countData = c;
			pdat->fNoise = (byte)(fNoise ? 1 : 0);
			pdat->dwDiv = (int)Math.Max(0, D(logCfg, 10));
			pdat->hzBase = (int)hzClock;
			pdat->dwAfter = after;
			pdat->sysTime = _SYSTEMTIME.FromDateTime(DateTime.Now);
			pdat->idxWrite = (uint)c;
		}

		/// <summary>Logic pins at time t.</summary>
		public static uint DigitalIn(double t)
		{
			// A pin no instrument drives reads low.
			uint v = 0;
			if (numCfg) {
				double tRun;
				sbyte st = NumState(t, out tRun);
				for (int i = 0; i < cPins; i++) {
					if ((numEnable & (1u << i)) == 0) continue;
					bool f = st == 3 ? PatternPin(i, t - tRun) : numIdle[i] != 0;
					if (numOutput[i] == 1) f = false;	// an open drain 1 is undriven
					if (f) v |= 1u << i; else v &= ~(1u << i);
				}
			}
			v = (v & ~sioOE) | (sioOut & sioOE);
			return v & ((1u << cPins) - 1);
		}

		/* ================================================================ */
		/* ---- pattern generator ---- */
		static bool numCfg, numRun, numTrig;
		static double numStartT, numTrigT, numWait, numRunSec;
		static int numRepeat;
		static byte numSrc;
		static uint numEnable;
		static byte[] numType = new byte[32], numInit = new byte[32], numIdle = new byte[32], numOutput = new byte[32];
		static uint[] numDiv = new uint[32], numLow = new uint[32], numHigh = new uint[32], numCount = new uint[32];
		static uint[] numCustom;

		public static int NumCfg(int idev, _CFGNUM* pcfg, int fStart)
		{
			if (idev != 1) return 0;
			if (pcfg != null) {
				numSrc = pcfg->trigsrc;
				numWait = pcfg->secWait;
				numRunSec = pcfg->secRun;
				numRepeat = pcfg->cRepeat;
				numEnable = pcfg->fsEnable;
				for (int i = 0; i < 32; i++) {
					numType[i] = pcfg->rgType[i];
					numDiv[i] = pcfg->rgDivider[i];
					numLow[i] = pcfg->rgCountLow[i];
					numHigh[i] = pcfg->rgCountHigh[i];
					numCount[i] = pcfg->rgCountInit[i];
					numInit[i] = pcfg->rgfInitHigh[i];
					numIdle[i] = pcfg->rgfIdleHigh[i];
					numOutput[i] = pcfg->rgOutput[i];
				}
				numCustom = null;
				if (pcfg->cCustom > 0 && pcfg->rgdwCustom != null) {
					numCustom = new uint[pcfg->cCustom];
					for (int i = 0; i < numCustom.Length; i++) numCustom[i] = pcfg->rgdwCustom[i];
				}
				numCfg = true;
			} else if (fStart == 0) {
				numCfg = false;
			}
			numRun = fStart != 0 && numCfg;
			numTrig = false;
			numStartT = Now;
			return 1;
		}

		static void ResolveNum(double tNow, int depth)
		{
			if (!numCfg || !numRun || numTrig) return;
			if (numSrc == 0) { numTrig = true; numTrigT = numStartT; return; }
			double t = FirstEvent(numSrc, numStartT, tNow, depth + 1, -1, 0);
			if (!double.IsNaN(t)) { numTrig = true; numTrigT = t; }
		}

		static sbyte NumState(double t, out double tRun)
		{
			tRun = 0;
			if (!numCfg || !numRun) return 0;
			ResolveNum(Math.Max(t, Now), 0);
			if (!numTrig || t < numTrigT) return 1;
			return Schedule(t - numTrigT, numWait, numRunSec, numRepeat, numTrigT, out tRun);
		}

		static bool PatternPin(int i, double tau)
		{
			double hz = hzClock / Math.Max(1u, numDiv[i]);
			long tick = (long)Math.Floor(Math.Max(0, tau) * hz);
			switch (numType[i]) {
			case 1:
				if (numCustom == null || numCustom.Length == 0) return numIdle[i] != 0;
				return ((numCustom[tick % numCustom.Length] >> i) & 1) != 0;
			case 2:
				return Hash(tick, 200 + i) > 0;
			}
			bool fHigh = numInit[i] != 0;
			long lo = numLow[i], hi = numHigh[i];
			if (lo + hi == 0) return fHigh;
			long first = numCount[i] != 0 ? numCount[i] : (fHigh ? hi : lo);
			if (tick < first) return fHigh;
			long r = (tick - first) % (lo + hi);
			// After the first segment the level flips, then alternates.
			return fHigh ? r >= lo : r < hi;
		}

		public static int NumSts(int idev, _STSNUM* psts)
		{
			if (idev != 1 || psts == null) return 0;
			double t = Now, tRun;
			psts->bStatus = NumState(t, out tRun);
			psts->prgIOstate[0] = sioOE;
			psts->prgIOstate[1] = DigitalIn(t);
			return 1;
		}

		/* ================================================================ */
		/* ---- static I/O ---- */
		static uint sioOE, sioOut;

		public static int SioCfg(int idev, _CFGSIO* pcfg)
		{
			if (idev != 1) return 0;
			sioOE = pcfg != null ? pcfg->fsOE : 0;
			sioOut = pcfg != null ? pcfg->fsOut : 0;
			return 1;
		}

		public static int SioSts(int idev, _STSSIO* psts)
		{
			if (idev != 1 || psts == null) return 0;
			psts->fsIn = DigitalIn(Now);
			psts->fsOE = sioOE;
			return 1;
		}

		/* ================================================================ */
		/* ---- supplies and voltmeters ---- */
		static byte[] pwrCfg = new byte[2057];
		static bool fPwrCfg;
		const double ohmLoad = 100;

		public static int PwrCfg(int idev, _CFGPWR* pcfg)
		{
			if (idev != 1) return 0;
			fPwrCfg = pcfg != null;
			if (pcfg != null) Marshal.Copy((IntPtr)pcfg, pwrCfg, 0, 2057);
			UpdateUsb();
			return 1;
		}

		static double PwrSet(int ch, int node) { return D(pwrCfg, 8 + (ch * 16 + node) * 8); }

		/// <summary>Reading of a supply node: the set voltage while enabled, the current into a 100 ohm load up to the limit.</summary>
		static double PwrReading(int ch, int node)
		{
			if (ch >= 5) {
				// Voltmeters: the mean of scope input ch - 5 over 10 ms.
				double s = 0, t = Now;
				for (int i = 0; i < 32; i++) s += AnalogIn(ch - 5, t - 0.01 * i / 32);
				return node == 0 ? s / 32 : 0;
			}
			if (!fPwrCfg || pwrCfg[2056] == 0 || PwrSet(ch, 0) == 0) return 0;
			if (node == 0) return 1;
			double v = PwrSet(ch, 1);
			if (node == 1) return v;
			if (node == 2 && ch < 3) {
				double a = v / ohmLoad, lim = Math.Abs(PwrSet(ch, 2));
				if (lim > 0 && Math.Abs(a) > lim) a = Math.Sign(a) * lim;
				return a;
			}
			return 0;
		}

		public static int PwrSts(int idev, _STSPWR* psts)
		{
			if (idev != 1 || psts == null) return 0;
			for (int ch = 0; ch < cPwr; ch++)
				for (int node = 0; node < 3; node++)
					psts->rgdValue[ch * 16 + node] = PwrReading(ch, node);
			psts->fMaster = fPwrCfg ? pwrCfg[2056] : (byte)0;
			psts->cReadings++;
			UpdateUsb();
			return 1;
		}

		/* ================================================================ */
		/* ---- calibration ---- */
		static readonly Dictionary<long, byte[]> rgCal = new Dictionary<long, byte[]>();
		static int fsUseCal = 1;

		static int CalSize(int m)
		{
			switch (m) {
			case 1: return sizeof(_CALIBDEE);
			case 2: return sizeof(_CALIBIM1);
			case 3: return sizeof(_CALIBAD2);
			case 4: return sizeof(_CALIBAE1);
			}
			return 0;
		}

		static byte[] CalImage(int id)
		{
			long key = ((long)model << 32) | (uint)id;
			byte[] rgb;
			// A fresh image holds the factory calibration.
			if (!rgCal.TryGetValue(key, out rgb)) {
				rgb = CalFactory();
				rgCal[key] = rgb;
			}
			return rgb;
		}

		public static int Calibrate(int idev, float* pIn, float* pOut, int cb, int id)
		{
			if (idev != 1 || cb != CalSize(model)) return 0;
			if (pIn != null) {
				Marshal.Copy((IntPtr)pIn, CalImage(id), 0, cb);
				// Writing a stored image also loads it; image 0 is the one in use.
				if (id != 0) Marshal.Copy((IntPtr)pIn, CalImage(0), 0, cb);
			}
			if (pOut != null) Marshal.Copy(CalImage(id), 0, (IntPtr)pOut, cb);
			return 1;
		}

		public static int UseCalibration(int idev, int fs)
		{
			if (idev != 1) return 0;
			fsUseCal = fs;
			return 1;
		}
	}
}
