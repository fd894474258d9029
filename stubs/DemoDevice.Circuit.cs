// Stand-in for the circuit wired to the demo device's inputs, the one thing the network and impedance
// analyzers measure: while wavegen channel 2 is off, scope channel 2 reads wavegen channel 1's output
// through a resistor into a capacitor to ground (an RC low-pass, corner 1 / (2 pi R C), near 1 kHz);
// scope channel 1 reads wavegen channel 1 directly, as the other inputs do.
// The capacitor voltage at time t is computed from the past wavegen output: dv/dt = (in - v) / RC,
// integrated exactly for an input taken as linear between points of a fixed time grid, starting a
// few time constants back (or from the last point computed, when the call moves forward in time).
using System;

namespace Instrumentation
{
	public static unsafe partial class DemoDevice
	{
		/* ---- the demo circuit: its values ---- */
		public const double RcOhm = 1e3;        // series resistor
		public const double RcFarad = 159e-9;   // capacitor to ground
		public const int RcIn = 0;              // wavegen channel driving the circuit (channel 1)
		public const int RcOut = 1;             // scope channel reading the capacitor (channel 2)
		const double rcTaus = 10;               // time constants of past input taken

		static double rcH, rcStart, rcY = double.NaN;
		static long rcK;
		static readonly byte[] rgbRcCfg = new byte[228];

		/// <summary>Capacitor voltage at time t, or NaN while wavegen channel 1 does not drive the circuit.</summary>
		static double RcVolts(double t, int depth)
		{
			if (double.IsNaN(AwgOutput(RcIn, t, depth))) return double.NaN;
			double tau = RcOhm * RcFarad;
			Awg a = rgAwg[RcIn];
			double hz = Math.Abs(D(a.cfg, ibOut + 5));
			// The grid resolves both the time constant and the wavegen period.
			double h = tau / 64;
			if (hz > 0) h = Math.Max(1 / hzClock, Math.Min(h, 1 / (32 * hz)));
			long k = (long)Math.Floor(t / h);
			long cBack = (long)Math.Ceiling(rcTaus * tau / h);
			bool fSame = h == rcH && rcStart == a.tStart && !double.IsNaN(rcY);
			for (int i = 0; fSame && i < rgbRcCfg.Length; i++) fSame = rgbRcCfg[i] == a.cfg[i];
			long k0;
			double y;
			if (fSame && rcK <= k && k - rcK <= cBack) {
				k0 = rcK;
				y = rcY;
			} else {
				k0 = k - cBack;
				y = RcInput(k0 * h, depth);
			}
			double x0 = RcInput(k0 * h, depth);
			for (long i = k0; i < k; i++) {
				double x1 = RcInput((i + 1) * h, depth);
				y = RcStep(y, x0, x1, h, tau);
				x0 = x1;
			}
			rcH = h; rcStart = a.tStart; rcK = k; rcY = y;
			Array.Copy(a.cfg, rgbRcCfg, rgbRcCfg.Length);
			double dt = t - k * h;
			return dt > 0 ? RcStep(y, x0, RcInput(t, depth), dt, tau) : y;
		}

		static double RcInput(double t, int depth)
		{
			double v = AwgOutput(RcIn, t, depth + 1);
			return double.IsNaN(v) ? 0 : v;
		}

		/// <summary>Capacitor voltage after dt, from y, for an input going linearly from x0 to x1.</summary>
		static double RcStep(double y, double x0, double x1, double dt, double tau)
		{
			double e = Math.Exp(-dt / tau), kt = (x1 - x0) / dt * tau;
			return x1 - kt + (y - x0 + kt) * e;
		}
	}
}
