/*
 * Sets up a spectrum trace and turns a captured time record into an averaged magnitude spectrum
 * with measurements. SetData stores the samples and calls Compute. Compute windows them with
 * MakeWindow, optionally removes the mean, and transforms them with Fft, Dft or Czt according to
 * Conf.Algorithm. It then folds each bin's power into DAvg under the chosen averaging mode and
 * writes DMag in dB. DoMeasure reads DMag once per spectrum for the DC lobe, fundamental,
 * harmonics and noise. Fft and Czt share the tables DRev, DCos, DSin, DReal2 and DImag2, which are
 * rebuilt when fRedoCosSin is set or a length changes; CopyData and LoadData fill a trace without
 * transforming.
 */
using System;
using System.Drawing;

namespace Instrumentation
{
	/// <summary>
	/// The trace's construction, its transforms (FFT, CZT from 0 or over start..stop, DFT) with
	/// the window and averaging its fields name, and the measurements MeasureText reads.
	/// </summary>
	public partial class OOSpectrumChannel
	{
		/// <summary>
		/// Compute, CopyData and LoadData clear this flag and DoMeasure sets it, so the
		/// measurements run once for each new spectrum.
		/// </summary>
		bool fMeasured ;

		public OOSpectrumChannel(int Index, OOSpectrumConfig Conf)
		{
			// If any step throws, finally disposes the base, so a half-built trace releases what
			// it holds.
			bool fSuccess = false ;
			try {
				this.Index = Index ;
				this.Conf  = Conf ;
				Name  = "Trace " + (Index + 1) ;
				LName = Name ;
				string sz = "spectrum.channel" + Index ;

				// The default source wraps with the trace number, so trace 5 starts on input 1.
				Channel = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", sz + ".channel", "" + (Index % 4 + 1)) ;
				Channel.Name = "Source" ;
				Channel.PresetAdd("Hold") ;

				// The window presets follow TSpectrumWindow, so Window.Index is the enum value.
				Window = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", sz + ".window", "Hann") ;
				Window.Name = "Window" ;
				foreach(string szw in Enum.GetNames(typeof(TSpectrumWindow))) Window.PresetAdd(szw.Replace('_', ' ')) ;
				// The configured default window overrides the "Hann" default given above.
				Window.Index = (int) Conf.DefWindow ;

				WindowBeta = new OOValue(TValueStyle.Full, TPresetStep.Step1, "", sz + ".window.beta", "10") ;
				WindowBeta.Name = "Beta" ;
				WindowBeta.MinMax(0.0, 50.0, 1.0, 0.1) ;
				WindowBeta.Value = 10.0 ;

				// Indices 2 and 4 to 8 take a size; 7 and 8 take it as a weight.
				Average = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", sz + ".average", "Disabled") ;
				Average.Name = "Average" ;
				Average.PresetAdd("Disabled") ;          // 0
				Average.PresetAdd("Linear") ;            // 1 all captures
				Average.PresetAdd("Linear Count") ;      // 2 restarts after Count
				Average.PresetAdd("Peak Hold") ;         // 3
				Average.PresetAdd("Peak Hold Count") ;   // 4
				Average.PresetAdd("Min Hold Count") ;    // 5
				Average.PresetAdd("Moving") ;            // 6 last Count captures
				Average.PresetAdd("Exponential") ;       // 7
				Average.PresetAdd("Exponential Peak") ;  // 8
				Average.Index = 0 ;

				AverageSize = new OOValue(TValueStyle.Full, TPresetStep.Step125, "", sz + ".average.size", "10") ;
				AverageSize.Name = "Count" ;
				AverageSize.MinMax(1.0, 1000.0, 1.0, 1.0) ;
				AverageSize.Value = 10.0 ;

				Draw = new OODraw(Conf.DrawStyle, Color.DarkOrange, true, sz + ".draw") ;

				Harmonics      = new double[50] ;
				HarmonicsAlias = new double[50] ;
				HarmonicsMag   = new double[50] ;
				// A value of -1 or NaN marks a harmonic that was not found.
				for(int i = 0; i < Harmonics.Length; i++) { Harmonics[i] = -1 ; HarmonicsAlias[i] = -1 ; HarmonicsMag[i] = double.NaN ; }

				MVal    = new string[0] ;
				HLP     = new PointF[8] ;
				HLS     = new SizeF[8] ;
				HLPoint = new PointF[4] ;
				HLText  = new string[4] ;

				iTrackThr  = double.NaN ;
				iSearchThr = double.NaN ;
				Min = IMin = Spur = ISpur = NH = INH = SINAD = SNR = NF = AVG = THD = double.NaN ;
				DC = -1 ;
				// Starting with this flag set makes the first transform build its tables.
				fRedoCosSin = true ;

				pEventConfig  = OnEventConfig ;
				pEventAverage = OnEventAverage ;
				Window.Event      += OnEventWindow ;
				WindowBeta.Event  += OnEventWindow ;
				Average.Event     += pEventAverage ;
				AverageSize.Event += pEventConfig ;
				Channel.Event     += pEventConfig ;
				Conf.EventConfig  += OnEventConfConfig ;

				BAdd(Channel) ;
				BAdd(Window) ;
				BAdd(WindowBeta) ;
				BAdd(Average) ;
				BAdd(AverageSize) ;

				OnEventWindow() ;
				OnEventAverage() ;
				OnEventDevice() ;
				fSuccess = true ;
			} finally {
				// Only a failed construction gets here with fSuccess still false.
				if(!fSuccess) base.Dispose(true) ;
			}
		}

		private void ReleaseChannel() {
			if(Conf != null) Conf.EventConfig -= OnEventConfConfig ;
			Conf = null ;
		}

		#region Transform
		/// <summary>
		/// A new capture of the trace's source: NTime samples at FreqTime Hz, input range and
		/// resolution; the spectrum is computed and averaged into DMag.
		/// </summary>
		public void SetData(double[] rgTime, double hzTime, double range, int bits)
		{
			// The FFT tables depend on the length and the chirp depends on the rate, so a change
			// in either rebuilds them.
			if(NTime != rgTime.Length || FreqTime != hzTime) fRedoCosSin = true ;
			DTime    = rgTime ;
			NTime    = rgTime.Length ;
			FreqTime = hzTime ;
			Range    = range ;
			Bits     = bits ;
			Over     = false ;
			// Over is set when any sample reaches half the range; with a range of 2 V, a sample of
			// 1.0 V sets it.
			for(int i = 0; i < NTime; i++)
				if(Math.Abs(DTime[i]) >= range / 2) { Over = true ; break ; }
			Compute() ;
		}

		/// <summary>Window, transform per Conf.Algorithm, then averaging; fills DMag in dBV (RMS).</summary>
		public void Compute()
		{
			// Fewer than two samples leave the previous spectrum as it is.
			if(DTime == null || NTime < 2) return ;
			int n = NTime ;
			// The window is rebuilt when it has been marked stale or the length has changed.
			if(!fWindowOk || DWindow == null || DWindow.Length != n) MakeWindow(n) ;

			double mean = 0 ;
			// The mean is taken out before windowing, so a DC level does not leak through the
			// window into the low bins.
			if(Conf.CutDC.Checked) {
				for(int i = 0; i < n; i++) mean += DTime[i] ;
				mean /= n ;
			}
			if(DTimeW == null || DTimeW.Length != n) DTimeW = new double[n] ;
			for(int i = 0; i < n; i++) DTimeW[i] = (DTime[i] - mean) * DWindow[i] ;

			FreqMagz = FreqTime / 2 ;
			NMagz    = n ;
			string alg = Conf.Algorithm.Text ;
			double hzStart, hzStop ;
			int    cBins ;
			// CZT takes start and stop in either order. DFT runs from 0 up to the lower of
			// FreqSpectum and Nyquist. FFT gives n/2 + 1 bins up to Nyquist, for example 4097 bins
			// for 8192 samples.
			if(alg == "CZT") {
				hzStart = Math.Min(Conf.FreqStart.Value, Conf.FreqStop.Value) ;
				hzStop  = Math.Max(Conf.FreqStart.Value, Conf.FreqStop.Value) ;
				cBins   = (int) Conf.FreqPoints.Value ;
			} else {
				hzStart = 0 ;
				hzStop  = Math.Min(Conf.FreqSpectum, FreqTime / 2) ;
				cBins   = alg == "FFT" ? n / 2 + 1 : (int) Conf.FreqPoints.Value ;
				if(alg == "FFT") hzStop = FreqTime / 2 ;
			}
			if(cBins < 2) cBins = 2 ;
			// An empty span is widened to one FFT bin, FreqTime / n.
			if(hzStop <= hzStart) hzStop = hzStart + FreqTime / n ;

			if(DReal == null || DReal.Length != cBins) { DReal = new double[cBins] ; DImag = new double[cBins] ; }
			// A length that is not a power of two falls through to Czt on the same grid. For n =
			// 1000, 501 bins from 0 gives a step of 0.5 / 500 = 1/n cycles per sample.
			if(alg == "FFT" && (n & (n - 1)) == 0) Fft(DTimeW, DReal, DImag) ;
			else if(alg == "DFT") Dft(DTimeW, hzStart / FreqTime, (hzStop - hzStart) / FreqTime / (cBins - 1), DReal, DImag) ;
			else Czt(DTimeW, hzStart / FreqTime, (hzStop - hzStart) / FreqTime / (cBins - 1), DReal, DImag) ;
			fRedoCosSin = false ;

			// Averaging restarts whenever the bin grid changes, because old bins would not line up
			// with new ones.
			if(NMag != cBins || FreqMag0 != hzStart || FreqMag != hzStop || DAvg == null || DAvg.Length != cBins) CAvg = 0 ;
			NMag     = cBins ;
			FreqMag0 = hzStart ;
			FreqMag  = hzStop ;
			if(DAvg == null || DAvg.Length != cBins) DAvg = new double[cBins] ;
			double[] mag = DMag != null && DMag.Length == cBins ? DMag : new double[cBins] ;

			// RMS of each bin: a tone of peak A gives |X| = A * sum(w) / 2 away from DC.
			int    ia  = Average.Index ;
			int    cnt = (int) AverageSize.Value ;
			if(cnt < 1) cnt = 1 ;
			// Modes 2, 4 and 5 restart after Count captures; with a Count of 10, captures 1 to 10
			// are combined and the 11th starts over.
			if((ia == 2 || ia == 4 || ia == 5) && CAvg >= cnt) CAvg = 0 ;
			for(int k = 0; k < cBins; k++) {
				// For example a 1 V peak tone gives a = 0.5 and p = 0.5 V², about -3.01 dBV. A 1 V
				// DC level gives a = 1, p = 1 and 0 dBV.
				double a = Math.Sqrt(DReal[k] * DReal[k] + DImag[k] * DImag[k]) / WindowMax ;
				double p = (I2Hz(k) == 0) ? a * a : a * a * 2 ;
				double o = DAvg[k] ;
				// The first capture after a reset is taken as it is, whatever the mode.
				if(CAvg == 0) o = p ;
				else switch(ia) {
					case 1: case 2: o = (o * CAvg + p) / (CAvg + 1) ; break ;
					case 3: case 4: o = Math.Max(o, p) ; break ;
					case 5: o = Math.Min(o, p) ; break ;
					// The weight stops at cnt - 1; with a Count of 10 the third capture counts
					// 1/3, and from the tenth on each counts 1/10.
					case 6: { int c = Math.Min(CAvg, cnt - 1) ; o = (o * c + p) / (c + 1) ; break ; }
					case 7: o = o + (p - o) / cnt ; break ;
					// Exponential peak follows a rise at once and decays exponentially, like mode
					// 7.
					case 8: o = Math.Max(p, o + (p - o) / cnt) ; break ;
					default: o = p ; break ;
				}
				DAvg[k] = o ;
				// Clamping at 1e-20 keeps the log finite, so empty bins read -200 dB.
				mag[k]  = 10 * Math.Log10(Math.Max(o, 1e-20)) ;
			}
			// With averaging disabled CAvg stays at 1, so every capture replaces the last one.
			if(ia != 0) CAvg++ ; else CAvg = 1 ;
			DMag = mag ;
			iTrackThr  = double.NaN ;
			iSearchThr = double.NaN ;
			fMeasured  = false ;
		}

		/// <summary>
		/// The window function, its coherent sum (WindowMax) and its equivalent noise bandwidth in
		/// bins (WindowNENBW).
		/// </summary>
		void MakeWindow(int n)
		{
			DWindow = new double[n] ;
			double s = 0, s2 = 0 ;
			double beta = WindowBeta.Value ;
			for(int i = 0; i < n; i++) {
				// The angle runs over i / n rather than i / (n - 1), so the window is the periodic
				// form.
				double x = 2 * Math.PI * i / n, w ;
				switch((TSpectrumWindow) Window.Index) {
					case TSpectrumWindow.Triangular:      w = 1 - Math.Abs(2.0 * i / n - 1) ; break ;
					case TSpectrumWindow.Hamming:         w = 0.54 - 0.46 * Math.Cos(x) ; break ;
					case TSpectrumWindow.Hann:            w = 0.5 - 0.5 * Math.Cos(x) ; break ;
					case TSpectrumWindow.Cosine:          w = Math.Sin(Math.PI * i / n) ; break ;
					case TSpectrumWindow.Blackman_Harris: w = 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x) ; break ;
					case TSpectrumWindow.Flat_Top:        w = 0.21557895 - 0.41663158 * Math.Cos(x) + 0.277263158 * Math.Cos(2 * x) - 0.083578947 * Math.Cos(3 * x) + 0.006947368 * Math.Cos(4 * x) ; break ;
					case TSpectrumWindow.Kaiser: {
						// r runs from -1 up to just below 1; at r = 0 the ratio is exactly 1, so
						// the centre sample is 1.
						double r = 2.0 * i / n - 1 ;
						w = bi0(beta * Math.Sqrt(Math.Max(0, 1 - r * r))) / bi0(beta) ;
						break ;
					}
					default: w = 1 ; break ;
				}
				DWindow[i] = w ;
				s  += w ;
				s2 += w * w ;
			}
			WindowMax   = s ;
			// For a rectangular window this gives 1 bin; for Hann, sum(w) = n/2 and sum(w²) =
			// 3n/8, which gives 1.5 bins.
			WindowNENBW = n * s2 / (s * s) ;
			fWindowOk   = true ;
		}

		/// <summary>Radix-2 transform of x (length a power of two) into bins 0..n/2.</summary>
		void Fft(double[] x, double[] re, double[] im)
		{
			int n = x.Length, bits = 0 ;
			while((1 << bits) < n) bits++ ;
			// Czt uses the same DRev, DCos and DSin at its own length, so switching algorithms is
			// caught by the length check.
			if(fRedoCosSin || DRev == null || DRev.Length != n) {
				DRev = new int[n] ;
				DSin = new double[n / 2] ;
				DCos = new double[n / 2] ;
				for(int i = 0; i < n; i++) DRev[i] = ReverseBits(i, bits) ;
				for(int i = 0; i < n / 2; i++) { DCos[i] = Math.Cos(2 * Math.PI * i / n) ; DSin[i] = Math.Sin(2 * Math.PI * i / n) ; }
			}
			if(DReal2 == null || DReal2.Length != n) { DReal2 = new double[n] ; DImag2 = new double[n] ; }
			// The input is placed in bit-reversed order with a zero imaginary part, as Butterflies
			// needs.
			for(int i = 0; i < n; i++) { DReal2[DRev[i]] = x[i] ; DImag2[DRev[i]] = 0 ; }
			Butterflies(DReal2, DImag2, DCos, DSin, n, -1) ;
			// Only the first re.Length bins are kept, which for an FFT is 0 to n/2.
			for(int k = 0; k < re.Length && k < n; k++) { re[k] = DReal2[k] ; im[k] = DImag2[k] ; }
		}

		/// <summary>In-place radix-2 butterflies on bit-reversed input; sign -1 forward, +1 inverse.</summary>
		static void Butterflies(double[] re, double[] im, double[] cos, double[] sin, int n, int sign)
		{
			for(int len = 2; len <= n; len <<= 1) {
				// step scales the n/2-entry table to this stage, so cos[j*step] is the twiddle at
				// angle 2*pi*j/len.
				int half = len >> 1, step = n / len ;
				for(int i = 0; i < n; i += len) {
					for(int j = 0; j < half; j++) {
						double wr = cos[j * step], wi = sign * sin[j * step] ;
						int a = i + j, b = a + half ;
						double tr = re[b] * wr - im[b] * wi ;
						double ti = re[b] * wi + im[b] * wr ;
						re[b] = re[a] - tr ; im[b] = im[a] - ti ;
						re[a] += tr ; im[a] += ti ;
					}
				}
			}
		}

		/// <summary>Direct transform at the frequencies f0 + k*df (in cycles per sample).</summary>
		static void Dft(double[] x, double f0, double df, double[] re, double[] im)
		{
			int n = x.Length ;
			for(int k = 0; k < re.Length; k++) {
				// Each sample rotates (cr, ci) by w instead of calling Cos and Sin, and the sums
				// give the transform of x at angle -w*i.
				double w = 2 * Math.PI * (f0 + k * df), sr = 0, si = 0 ;
				double c = Math.Cos(w), s = Math.Sin(w), cr = 1, ci = 0 ;
				for(int i = 0; i < n; i++) {
					sr += x[i] * cr ;
					si -= x[i] * ci ;
					double t = cr * c - ci * s ;
					ci = cr * s + ci * c ;
					cr = t ;
				}
				re[k] = sr ;
				im[k] = si ;
			}
		}

		/// <summary>
		/// Chirp-z transform (Bluestein) at f0 + k*df (cycles per sample), through radix-2
		/// convolution of length a power of two at least n + m - 1.
		/// </summary>
		void Czt(double[] x, double f0, double df, double[] re, double[] im)
		{
			int n = x.Length, m = re.Length, l = 1, bits = 0 ;
			// l is the smallest power of two that is at least n + m - 1; n = 1000 and m = 401 give
			// l = 2048.
			while(l < n + m - 1) { l <<= 1 ; bits++ ; }
			if(fRedoCosSin || DSin2 == null || DSin2.Length != l || DRev == null || DRev.Length != l) {
				DRev = new int[l] ;
				DSin = new double[l / 2] ;
				DCos = new double[l / 2] ;
				for(int i = 0; i < l; i++) DRev[i] = ReverseBits(i, bits) ;
				for(int i = 0; i < l / 2; i++) { DCos[i] = Math.Cos(2 * Math.PI * i / l) ; DSin[i] = Math.Sin(2 * Math.PI * i / l) ; }
				// chirp exp(-j*pi*df*i^2) and its transform
				DCos2 = new double[l] ;
				DSin2 = new double[l] ;
				// The chirp is needed for m output terms forward and n - 1 terms backward.
				int cmax = Math.Max(n, m) ;
				double[] cr = new double[cmax], ci = new double[cmax] ;
				for(int i = 0; i < cmax; i++) {
					double a = Math.PI * df * (double) i * i ;
					cr[i] = Math.Cos(a) ; ci[i] = -Math.Sin(a) ;
				}
				double[] br = new double[l], bi = new double[l] ;
				for(int i = 0; i < m; i++) { br[i] = cr[i] ; bi[i] = -ci[i] ; }
				// Negative lags wrap to the end of the array. Since l >= n + m - 1 the two parts
				// never overlap, so the circular convolution matches the linear one.
				for(int i = 1; i < n; i++) { br[l - i] = cr[i] ; bi[l - i] = -ci[i] ; }
				for(int i = 0; i < l; i++) { DCos2[DRev[i]] = br[i] ; DSin2[DRev[i]] = bi[i] ; }
				Butterflies(DCos2, DSin2, DCos, DSin, l, -1) ;
				DReal2 = new double[l] ; DImag2 = new double[l] ;
			}
			double[] ar = DReal2, ai = DImag2 ;
			// The work arrays are cleared on every call, giving the zero padding past n.
			for(int i = 0; i < l; i++) { ar[i] = 0 ; ai[i] = 0 ; }
			for(int i = 0; i < n; i++) {
				// x[i] * exp(-j*2pi*f0*i) * exp(-j*pi*df*i^2)
				double a = -2 * Math.PI * f0 * i - Math.PI * df * (double) i * i ;
				ar[DRev[i]] = x[i] * Math.Cos(a) ;
				ai[DRev[i]] = x[i] * Math.Sin(a) ;
			}
			Butterflies(ar, ai, DCos, DSin, l, -1) ;
			// Multiplying point by point with the kernel's transform performs the convolution.
			for(int i = 0; i < l; i++) {
				double t = ar[i] * DCos2[i] - ai[i] * DSin2[i] ;
				ai[i] = ar[i] * DSin2[i] + ai[i] * DCos2[i] ;
				ar[i] = t ;
			}
			// inverse: swap into bit-reversed order, transform with +1, scale 1/l
			double[] rr = new double[l], ri = new double[l] ;
			for(int i = 0; i < l; i++) { rr[DRev[i]] = ar[i] ; ri[DRev[i]] = ai[i] ; }
			Butterflies(rr, ri, DCos, DSin, l, 1) ;
			for(int k = 0; k < m; k++) {
				// Multiplying the result by the chirp again gives the transform at f0 + k*df.
				double a = -Math.PI * df * (double) k * k ;
				double yr = rr[k] / l, yi = ri[k] / l ;
				re[k] = yr * Math.Cos(a) - yi * Math.Sin(a) ;
				im[k] = yr * Math.Sin(a) + yi * Math.Cos(a) ;
			}
		}
		#endregion

		#region Measure
		/// <summary>The window's noise bandwidth in this spectrum's bins (WindowNENBW counts bins of 2*FreqMagz/NMagz).</summary>
		double BinsNENBW { get { return WindowNENBW * 2 * FreqMagz / NMagz / Resolution ; } }

		/// <summary>
		/// Power (V² RMS) of a tone around bin i: the bins within CBW of it, through the
		/// window's noise bandwidth; the peak bin is returned in ipk.
		/// </summary>
		double LobePower(double i, int cbw, bool[] rgUsed, out int ipk)
		{
			// The peak is searched within cbw of the rounded bin, and the lobe is then centred on
			// that peak.
			int i0 = Math.Max(0, (int) Math.Round(i) - cbw), i1 = Math.Min(DMag.Length - 1, (int) Math.Round(i) + cbw) ;
			ipk = -1 ;
			double max = double.MinValue ;
			for(int k = i0; k <= i1; k++) if(DMag[k] > max) { max = DMag[k] ; ipk = k ; }
			if(ipk < 0) return 0 ;
			i0 = Math.Max(0, ipk - cbw) ; i1 = Math.Min(DMag.Length - 1, ipk + cbw) ;
			double p = 0 ;
			for(int k = i0; k <= i1; k++) {
				// rgUsed keeps a bin from being counted in two lobes and keeps lobe bins out of
				// the noise sum.
				if(rgUsed[k]) continue ;
				rgUsed[k] = true ;
				p += Math.Pow(10, DMag[k] / 10) ;
			}
			// Dividing by the noise bandwidth turns the summed bin powers into the tone's power;
			// Hann spreads a tone to about 1.5 times its power.
			return p / BinsNENBW ;
		}

		/// <summary>
		/// Fundamental and harmonics (Harmonics in bins, HarmonicsMag in dBV), THD, SNR, SINAD,
		/// noise floor, spur, minimum, average and the DC lobe, once per spectrum.
		/// </summary>
		public void DoMeasure()
		{
			// A spectrum already measured, too short, or lacking a built window is left alone.
			if(fMeasured || DMag == null || DMag.Length < 4 || WindowNENBW == 0) return ;
			fMeasured = true ;
			int n = DMag.Length, cbw = Math.Max(2, CBW) ;
			bool[] rgUsed = new bool[n] ;
			rgPeakBins = rgUsed ;
			for(int i = 0; i < Harmonics.Length; i++) { Harmonics[i] = -1 ; HarmonicsAlias[i] = -1 ; HarmonicsMag[i] = double.NaN ; }

			// DC lobe: from bin 0 while the level falls, when the spectrum starts at 0 Hz
			DC = -1 ;
			if(FreqMag0 == 0) {
				DC = 0 ;
				while(DC + 1 < n && DMag[DC + 1] < DMag[DC]) DC++ ;
				for(int k = 0; k <= DC; k++) rgUsed[k] = true ;
			}

			int imax = -1 ;
			double max = double.MinValue, sum = 0 ;
			Min = double.MaxValue ;
			for(int k = 0; k < n; k++) {
				sum += Math.Pow(10, DMag[k] / 10) ;
				if(DMag[k] < Min) { Min = DMag[k] ; IMin = I2Hz(k) ; }
				// The fundamental is the highest bin above the DC lobe.
				if(k > DC && DMag[k] > max) { max = DMag[k] ; imax = k ; }
			}
			AVG = 10 * Math.Log10(sum / n) ;
			if(imax < 0) return ;

			double pi = imax, pm = max ;
			ExactPeak(imax, ref pi, ref pm) ;
			int ipk ;
			double p1 = LobePower(imax, cbw, rgUsed, out ipk) ;
			Harmonics[0]    = pi ;
			// The fundamental's level is its lobe power, not its peak bin.
			HarmonicsMag[0] = 10 * Math.Log10(p1) ;
			double hz1 = I2Hz(pi), fs = FreqTime, ph = 0 ;

			int cH = Math.Min(Harmonics.Length, (int) Conf.MeasureHarmonics.Value) ;
			for(int h = 2; h <= cH; h++) {
				double hz = hz1 * h ;
				if(hz > fs / 2) {
					if(!Conf.MeasureAlias.Checked || fs <= 0) continue ;
					// Harmonics above Nyquist fold back when MeasureAlias is on; with fs = 48 kHz,
					// 30 kHz lands at 18 kHz and 50 kHz at 2 kHz. HarmonicsAlias keeps the true
					// frequency.
					double hza = hz % fs ;
					if(hza > fs / 2) hza = fs - hza ;
					HarmonicsAlias[h - 1] = hz ;
					hz = hza ;
				}
				double ih = Hz2I(hz) ;
				// Harmonics outside the spectrum's span are skipped, and they use a narrower
				// half-width, 3 bins when cbw is 4.
				if(ih < 0 || ih > n - 1) { HarmonicsAlias[h - 1] = -1 ; continue ; }
				double p = LobePower(ih, cbw / 2 + 1, rgUsed, out ipk) ;
				if(ipk < 0) continue ;
				double pih = ipk, pmh = 0 ;
				ExactPeak(ipk, ref pih, ref pmh) ;
				Harmonics[h - 1]    = pih ;
				HarmonicsMag[h - 1] = 10 * Math.Log10(Math.Max(p, 1e-30)) ;
				ph += p ;
			}

			// noise: every bin not in the DC, fundamental or harmonic lobes
			double pn = 0 ;
			BINs = 0 ;
			Spur = double.NaN ; ISpur = -1 ;
			for(int k = 0; k < n; k++) {
				// The spur is the highest bin outside the DC lobe and outside ±cbw of the
				// fundamental; harmonic bins can be the spur.
				if(k > DC && (k < imax - cbw || k > imax + cbw) && (double.IsNaN(Spur) || DMag[k] > Spur)) { Spur = DMag[k] ; ISpur = k ; }
				if(rgUsed[k]) continue ;
				pn += Math.Pow(10, DMag[k] / 10) ;
				BINs++ ;
			}
			// pnb is the mean noise per free bin, and it is NaN when the lobes took every bin.
			double pnb = BINs > 0 ? pn / BINs : double.NaN ;
			pn /= BinsNENBW ;
			// the noise in the bins taken by the lobes counts as the mean noise bin
			pn += pnb * (n - BINs) / BinsNENBW ;
			// For example p1 = 1 and ph = 0.01 give a THD of -20 dB.
			THD   = 10 * Math.Log10(ph / p1) ;
			SNR   = 10 * Math.Log10(p1 / pn) ;
			SINAD = 10 * Math.Log10(p1 / (pn + ph)) ;
			NF    = 10 * Math.Log10(pnb) ;
			NH    = 10 * Math.Log10(pn + ph) ;
			INH   = BINs ;
		}

		/// <summary>A reference trace: a copy of another trace's capture and spectrum.</summary>
		public void CopyData(OOSpectrumChannel src)
		{
			// The arrays are cloned so the source's later captures do not change the copy.
			DTime    = src.DTime == null ? null : (double[]) src.DTime.Clone() ;
			NTime    = src.NTime ;
			FreqTime = src.FreqTime ;
			FreqMagz = src.FreqMagz ;
			FreqMag  = src.FreqMag ;
			FreqMag0 = src.FreqMag0 ;
			NMag     = src.NMag ;
			NMagz    = src.NMagz ;
			Range    = src.Range ;
			Bits     = src.Bits ;
			DMag     = (double[]) src.DMag.Clone() ;
			DAvg     = src.DAvg == null ? null : (double[]) src.DAvg.Clone() ;
			CAvg     = src.CAvg ;
			// The copied spectrum is measured again when it is next read.
			fMeasured = false ;
			WindowBeta.Value = src.WindowBeta.Value ;
			Window.Index     = src.Window.Index ;
		}

		/// <summary>Reads what SaveData stored and recomputes the measurements on it.</summary>
		public void LoadData(AppSettings cfg, string sz)
		{
			sz += "." ;
			int nTime = cfg.Get(sz + "NTime", 0) ;
			int nMag  = cfg.Get(sz + "NMag", 0) ;
			// With fewer than two stored bins, the trace keeps what it has.
			if(nMag < 2) return ;
			double[] rgT = new double[Math.Max(nTime, 0)] ;
			double[] rgM = new double[nMag] ;
			if(nTime > 0) cfg.GetBin(sz + "DTime", rgT) ;
			// Fields are assigned only after DMag reads back, so a failed read leaves the trace
			// unchanged.
			if(!cfg.GetBin(sz + "DMag", rgM)) return ;
			FreqTime = cfg.Get(sz + "FreqTime", 0.0) ;
			NTime    = nTime ;
			// Without stored samples DTime is null, so Compute returns early and the loaded
			// spectrum stays.
			DTime    = nTime > 0 ? rgT : null ;
			CAvg     = cfg.Get(sz + "CAvg", 0) ;
			FreqMagz = cfg.Get(sz + "FreqMagz", 0.0) ;
			FreqMag  = cfg.Get(sz + "FreqMag", 0.0) ;
			FreqMag0 = cfg.Get(sz + "FreqMag0", 0.0) ;
			NMag     = nMag ;
			NMagz    = cfg.Get(sz + "NMagz", 0) ;
			Range    = cfg.Get(sz + "range", 0.0) ;
			Bits     = cfg.Get(sz + "bits", 0) ;
			DMag     = rgM ;
			fMeasured = false ;
		}
		#endregion
	}
}
