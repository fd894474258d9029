/*
 * Holds one impedance channel's per-frequency data and derives two plot traces from it. DoI passes
 * a point's reading (FMP rows 3 and 4) through ReIm to get series resistance and reactance,
 * applies any enabled short/open/load correction from Conf.Comp, stores series and parallel forms
 * in rows 5–8, then calls ReDoI to fill Plot from Conf's display settings. Prepare must run first
 * because it allocates the rows. OnEventCompute reruns ReDoI on every point with positive
 * frequency whenever Conf.ReImMode raises its event.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Instrumentation {
	public class OOImpChannel:OOBat {
		/// <summary>
		/// Rows by point: 0 is frequency in Hz, 1 and 2 are the values shown in display mode 0 (2
		/// in radians), 3 and 4 are the ReIm inputs, 5 and 6 are series resistance and reactance,
		/// and 7 and 8 are their parallel equivalents.
		/// </summary>
		public double[][] FMP;
		public double[][] Plot;
		public double FS;
		/// <summary>
		/// CStep limits the points that Hz2I searches, and Prepare and Clear0 zero all three
		/// counters.
		/// </summary>
		public int CMP, IStep, CStep;

		public OOImpConfig Conf;

		public OOImpChannel(OOImpConfig Conf) {
			// Rows are allocated later by Prepare; on failure the instance calls Dispose(true) and
			// rethrows.
			try {
				this.Conf = Conf;
				FMP = new double[9][];
				Plot = new double[2][];
				Conf.ReImMode.Event += OnEventCompute;
			}
			catch {
				Dispose(true); throw;
			}
		}
		public OOImpChannel Clone() {
			OOImpChannel oo = null;

			oo = new OOImpChannel(Conf);
			// Requires FMP[0] to be allocated, and CStep is the only counter copied.
			oo.Prepare(FMP[0].Length);
			for (int k = 0; FMP != null && k < FMP.Length; k++) {
				FMP[k].CopyTo(oo.FMP[k], 0);
			}
			for (int k = 0; Plot != null && k < Plot.Length; k++) {
				Plot[k].CopyTo(oo.Plot[k], 0);
			}
			oo.CStep = CStep;
			return oo;
		}
		public void OnEventCompute() {
			for (int k = 0; FMP[0] != null && k < FMP[0].Length; k++) {
				// Skips cleared slots, which Prepare leaves at frequency 0.
				if (FMP[0][k] <= 0) continue;
				ReDoI(k);
			}
		}
		public void Clear0() {
			for (int i = 0; i < FMP.Length; i++) FMP[i][0] = 0;
			CStep = 0; IStep = 0; CMP = 0;
		}
		public void Prepare(int n) {
			// Reallocates only when the point count changes; otherwise the existing rows are
			// cleared in place.
			if (FMP[0] == null || FMP[0].Length != n) {
				for (int j = 0; j < FMP.Length; j++) FMP[j] = new double[n];
				for (int i = 0; i < 2; i++) Plot[i] = new double[n];
			}
			for (int i = 0; i < FMP.Length; i++) Array.Clear(FMP[i], 0, n);
			for (int i = 0; i < 2; i++) Array.Clear(Plot[i], 0, n);
			CStep = 0; IStep = 0; CMP = 0;
		}
		/// <summary>
		/// With no OOControl flag set, cap is 0, so d = 0 and a = 1, and the result reduces to rc =
		/// rin·(re/b − 1) and xc = rin·im/b; for re = 0.5, im = 0 and res = 1000 this gives b =
		/// 0.25, rc = 1000 and xc = 0.
		/// </summary>
		public void ReIm(double f, double re, double im, double res, ref double rc, ref double xc) {
			double x, d, cap = 0, rin = Double.PositiveInfinity;

			if (OOControl.IsIM1 || OOControl.IsAD2) { cap = Conf.CabCap.Value; rin = 1.041e+6; }
			else if (OOControl.IsEE) { cap = 1e-11; rin = 1e+6; }
			// Puts res in parallel with rin, so 1000 and 1e6 give about 999.0; the infinity test
			// avoids ∞/∞ = NaN.
			if (res != 0) rin = Double.IsPositiveInfinity(rin) ? res : res * rin / (res + rin);

			x = 2 * Math.PI * f;
			d = x * cap;
			double a = 1 + d * d * rin * rin;
			double b = re * re + im * im;

			rc = ((re / b - 1.0) * rin) / a - ((im / b) * d * rin * rin) / a;
			xc = ((re / b - 1.0) * d * rin * rin) / a + ((im / b) * rin) / a;
		}
		public void DoI(int i) {
			double f, e = 0, g, h, j, k, l, m, n, o, p, q, s, t, bw, by, rc = 0, xc = 0;
			int a, b, c;
			bool x, y, z;

			ReIm(FMP[0][i], FMP[3][i], FMP[4][i], Conf.RefRes.Value, ref rc, ref xc);
			// Comp[0], Comp[1] and Comp[2] are the short, open and load tables, each with
			// frequency, real and imaginary rows, and a table is used only when it is loaded and
			// its box is checked.
			x = (Conf.Comp != null && Conf.Comp[0][0] != null && Conf.CompShort.Checked);
			y = (Conf.Comp != null && Conf.Comp[1][0] != null && Conf.CompOpen.Checked);
			z = (Conf.Comp != null && Conf.Comp[2][0] != null && Conf.CompLoad.Checked);
			if (Conf.fComp == 0 && (x || y || z)) {
				p = Double.PositiveInfinity; o = 0;
				if (x) {
					c = i;
					// Uses index i when the table matches the sweep; otherwise it clamps the start
					// and walks up until the table frequency exceeds the target, or down until it
					// falls below it.
					if (Conf.Comp[0][0].Length != FMP[0].Length || Conf.Comp[0][0][c] != FMP[0][i]) {
						if (c < 0) c = 0; if (c > Conf.Comp[0][0].Length - 1) c = Conf.Comp[0][0].Length - 1;
						if (Conf.Comp[0][0][c] < FMP[0][i]) {
							for (; c < Conf.Comp[0][0].Length - 1; c++) if (Conf.Comp[0][0][c] > FMP[0][i]) break;
						}
						else {
							for (; c > 0; c--) if (Conf.Comp[0][0][c] < FMP[0][i]) break;
						}
					}
					if (c < 0) c = 0; if (c > Conf.Comp[0][0].Length - 1) c = Conf.Comp[0][0].Length - 1;
					p = Conf.Comp[0][1][c]; o = Conf.Comp[0][2][c];
				}
				k = 0; l = 0;
				if (y) {
					b = i;
					if (Conf.Comp[1][0].Length != FMP[0].Length || Conf.Comp[1][0][b] != FMP[0][i]) {
						if (b < 0) b = 0; if (b > Conf.Comp[1][0].Length - 1) b = Conf.Comp[1][0].Length - 1;
						if (Conf.Comp[1][0][b] < FMP[0][i]) {
							for (; b < Conf.Comp[1][0].Length - 1; b++) if (Conf.Comp[1][0][b] > FMP[0][i]) break;
						}
						else {
							for (; b > 0; b--) if (Conf.Comp[1][0][b] < FMP[0][i]) break;
						}
					}
					if (b < 0) b = 0; if (b > Conf.Comp[1][0].Length - 1) b = Conf.Comp[1][0].Length - 1;
					k = Conf.Comp[1][1][b]; l = Conf.Comp[1][2][b];
				}
				bw = by = 0; m = n = 0;
				if (z) {
					a = i;
					if (Conf.Comp[2][0].Length != FMP[0].Length || Conf.Comp[2][0][a] != FMP[0][i]) {
						if (a < 0) a = 0; if (a > Conf.Comp[2][0].Length - 1) a = Conf.Comp[2][0].Length - 1;
						if (Conf.Comp[2][0][a] < FMP[0][i]) {
							for (; a < Conf.Comp[2][0].Length - 1; a++) if (Conf.Comp[2][0][a] > FMP[0][i]) break;
						}
						else {
							for (; a > 0; a--) if (Conf.Comp[2][0][a] < FMP[0][i]) break;
						}
					}
					if (a < 0) a = 0; if (a > Conf.Comp[2][0].Length - 1) a = Conf.Comp[2][0].Length - 1;
					by = Conf.Comp[2][1][a]; bw = Conf.Comp[2][2][a];
					// The load standard's known value is resistance LRes with reactance 1/(2π f
					// LCap).
					n = Conf.Comp.LRes; m = 1 / (2 * Math.PI * Conf.Comp[2][0][a] * Conf.Comp.LCap);
				}
				if (z && y) { // k,l - open, by,bw,m,n - load, p,o - short
					j = by - p; h = k - rc; g = l - xc; f = o - bw;
					double dcx = k - by, dsc = rc - p;
					double dol = bw - l, dlo = xc - o;

					e = (j * j + f * f) * (h * h + g * g); // denominator same for matrix inversion
					rc = ((dcx * dsc + dlo * dol) *
						(n * (j * h + g * f) - m * (f * h - j * g)) +
						(dcx * dlo - dol * dsc) *
						(n * (j * g - f * h) - m * (j * h - g * f)));
					rc /= e;
					xc = ((dcx * dsc + dlo * dol) *
						(m * (j * h + g * f) + n * (f * h - j * g)) +
						(dcx * dlo - dol * dsc) *
						(m * (j * g - f * h) + n * (j * h - g * f)));
					xc /= e;
				}
				else if (x && y) { // p,o - short, k,l - open
					// Here q + j·s = (Zs − Zm)·conj(Zm − Zo) and t = |Zm − Zo|², so the result is
					// Zo·(Zs − Zm)/(Zm − Zo), with Zm = rc + j·xc, Zs = p + j·o and Zo = k + j·l.
					q = (p - rc) * (rc - k) + (o - xc) * (xc - l);
					s = (o - xc) * (rc - k) - (p - rc) * (xc - l);
					t = (rc - k) * (rc - k) + (xc - l) * (xc - l);
					rc = (k * q - l * s) / t;
					xc = (l * q + k * s) / t;
				}
				else if (x) { // p,o - short
					rc = rc - p; xc = xc - o;
				}
				else if (y) { // k,l - open
					// Uses the same formula with Zs = 0, which gives Zo·Zm/(Zo − Zm).
					q = (0 - rc) * (rc - k) + (0 - xc) * (xc - l);
					s = (0 - xc) * (rc - k) - (0 - rc) * (xc - l);
					t = (rc - k) * (rc - k) + (xc - l) * (xc - l);
					rc = (k * q - l * s) / t;
					xc = (l * q + k * s) / t;
				}
			}
			FMP[5][i] = rc;
			FMP[6][i] = xc;
			// The parallel forms are (rc² + xc²)/rc and (rc² + xc²)/xc, so rc = xc = 100 gives 200
			// and 200.
			FMP[7][i] = rc * (1 + (xc * xc) / (rc * rc));
			FMP[8][i] = ((rc * rc) + (xc * xc)) / xc;

			ReDoI(i);
		}
		public void ReDoI(int i) {
			double a, b, c, f;
			bool d;
			int k, l;

			// Approx index 0 picks series rows 5 and 6, and any other index picks parallel rows 7
			// and 8; a is the reactance, negated when TypeImp.Index is 2.
			k = (Conf.Approx.Index == 0) ? 5 : 7;
			b = FMP[k][i];
			l = (Conf.Approx.Index == 0) ? 6 : 8;
			a = FMP[l][i];
			f = FMP[0][i];
			c = 2 * Math.PI * f;
			d = (Conf.TypeImp.Index != 2);
			if (!d) a = -a;
			switch (Conf.ReImMode.Index) {
			case 0:
				Plot[0][i] = 20 * Math.Log10(FMP[1][i]);
				Plot[1][i] = -FMP[2][i] * 180 / Math.PI;
				break;
			case 1:
				Plot[0][i] = a;
				Plot[1][i] = b;
				break;
			case 2:
				Plot[0][i] = 20 * Math.Log10(Math.Abs(a));
				Plot[1][i] = 20 * Math.Log10(Math.Abs(b));
				break;
			case 3:
				Plot[0][i] = Math.Sqrt(b * b + a * a);
				Plot[1][i] = Math.Atan2(a, b) * 180 / Math.PI;
				if (Plot[1][i] > 180) Plot[1][i] -= 360;
				if (Plot[1][i] < -180) Plot[1][i] += 360;
				break;
			case 4:
				if (d) {
					// 1/(a·ω) is the capacitance and a/ω the inductance for reactance a; a =
					// 159.15 at 1000 Hz gives about 1.0e-6 and 0.0253.
					Plot[0][i] = 1 / a / c; Plot[1][i] = b;
				}
				else {
					Plot[0][i] = a / c; Plot[1][i] = b;
				}
				break;
			case 5:
				if (d) {
					Plot[0][i] = 1 / a / c; Plot[1][i] = Math.Atan2(a, b) * 180 / Math.PI;
				}
				else {
					Plot[0][i] = a / c; Plot[1][i] = Math.Atan2(a, b) * 180 / Math.PI;
				}
				if (Plot[1][i] > 180) Plot[1][i] -= 360;
				if (Plot[1][i] < -180) Plot[1][i] += 360;
				break;
			case 6:
				if (d) {
					// Uses series rows 5 and 6 whatever Approx selects.
					Plot[0][i] = 1 / a / c; Plot[1][i] = Math.Abs(FMP[5][i] / FMP[6][i]);
				}
				else {
					Plot[0][i] = a / c; Plot[1][i] = Math.Abs(FMP[6][i] / FMP[5][i]);
				}
				break;
			}
		}
		/// <summary>
		/// Returns a point index for hz, or -1. Equal first two frequencies mark a fixed-frequency
		/// run: hz must match, and the fraction ix picks the index (n = 101 with ix = 0.5 gives
		/// 50). Otherwise it returns the first of the first CStep points whose frequency is at
		/// least hz.
		/// </summary>
		public double Hz2I(double hz, double ix) {
			double a;
			int i, j;

			if (FMP[0] == null) a = -1;
			else {
				int n = FMP[0].Length;
				if (FMP[0][0] == FMP[0][1]) {
					if (FMP[0][0] != hz) a = -1;
					else {
						i = (int)(ix * (n - 1)); if (i < 0 || i >= n) a = -1.0; else a = i;
					}
				}
				else {
					a = -1;
					for (j = 0; j < n && j < CStep; j++) if (FMP[0][j] >= hz) { a = j; break; }
				}
			}
			return a;
		}
		public void SaveData(AppSettings cfg, string sz) {
			int i, n;

			sz += ".";
			// Keys are sz plus "." plus the field name, and rows are written only when the length
			// is nonzero.
			cfg.Set(sz + "Length", n = ((FMP[0] != null) ? FMP[0].Length : 0));
			cfg.Set(sz + "CMP", CMP);
			cfg.Set(sz + "IStep", IStep); cfg.Set(sz + "CStep", CStep);
			for (i = 0; i < FMP.Length && n != 0; i++) cfg.SetBin(sz + "FMP" + i, FMP[i]);
		}
		public void LoadData(AppSettings cfg, string sz) {
			int i, n;

			sz += ".";
			// Sizes the rows before GetBin fills them; Plot is not stored, so OnEventCompute
			// rebuilds it.
			Prepare(n = cfg.Get(sz + "Length", 0));
			CMP = cfg.Get(sz + "CMP", 0);
			IStep = cfg.Get(sz + "IStep", 0); CStep = cfg.Get(sz + "CStep", 0);
			for (i = 0; i < FMP.Length && n != 0; i++) cfg.GetBin(sz + "FMP" + i, FMP[i]);
			OnEventCompute();
		}
	}
}
