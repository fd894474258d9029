/*
 * Holds one spectrum channel's magnitude data in DMag, with its frequency axis of NMag bins from
 * FreqMag0 to FreqMag, and turns it into bins, frequencies, plot positions and text. The
 * coordinate helpers map between bin index, Hz and plot fractions, and I2M, Hz2M and X2M linearly
 * interpolate DMag between neighbouring bins. TrackThr and SearchThr derive automatic thresholds
 * from DMag and cache them in iTrackThr and iSearchThr while those hold a number. MeasureText
 * answers a named measurement, calling DoMeasure first for most of them, and leaves overlay
 * geometry in HLP, HLS, HLPoint and HLText for drawing. Settings are stored under a per-channel
 * key prefix built from Index.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation
{
	public partial class OOSpectrumChannel : OOLogic
	{
		#region Data
		public  string[]      MVal       ;

		// internal
		public   OOValue 			 Window     ;
		public   OOValue 			 WindowBeta ;
		public   OOValue 			 Average    ;
		public   OOValue 			 AverageSize;
		public   OOValue 			 Channel    ;
		public   OODraw  			 Draw       ;

		public   int     			 Index      ;
		public   int     			 Order      ;

		public   double[] 		 DWindow     ;
		public   double[] 		 DTime       ;
		public   double[] 		 DTimeW      ;
		/// <summary>
		/// Magnitude per bin in dB: M2Rms turns these values into linear amplitude with 10^(dB/20).
		/// </summary>
		public   double[] 		 DMag        ;
		public   double[] 		 DAvg        ;

		public   double[] 		 DReal       ;
		public   double[] 		 DImag       ;
		public   double[] 		 DReal2      ;
		public   double[] 		 DImag2      ;
		public   int[]    		 DRev        ;
		public   double[] 		 DSin        ;
		public   double[] 		 DCos        ;
		public   double[] 		 DSin2       ;
		public   double[] 		 DCos2       ;

		public   double 			 WindowMax   ;
		/// <summary>
		/// Equivalent noise bandwidth factor of the window. While it is 0, the ENBW, RBW and
		/// Resolution measurements return an empty string.
		/// </summary>
		public   double 			 WindowNENBW ;

		public   int    			 NTime       ;

		public   int    			 NMag        ;
		public   int    			 NMagz       ;
		/// <summary>
		/// Bins 0 to NMag-1 span FreqMag0 to FreqMag linearly; Hz2I, I2Hz and Resolution all use
		/// this mapping.
		/// </summary>
		public   double 			 FreqMag0    ;
		public   double 			 FreqMag     ;
		public   double 			 FreqTime    ;
		public   double 			 FreqMagz    ;

		/// <summary>
		/// MeasureText returns an empty string for every measurement while this is 0 or negative.
		/// </summary>
		public   double 			 Range       ;
		public   int    			 Bits        ;
		public   bool   			 Over        ;
		public   int    			 CAvg        ;

		public   OOSpectrumConfig Conf				  ;


		// semi-static
		public   PointF[]    HLP        ;
		/// <summary>
		/// MeasureText clears HLP and HLS in one loop bounded by HLP.Length, so HLS must be at
		/// least as long as HLP. The measurements write entries up to index 2.
		/// </summary>
		public   SizeF[]     HLS        ;
		/// <summary>
		/// Cleared in a loop bounded by HLText.Length, so HLPoint must be at least as long as
		/// HLText.
		/// </summary>
		public   PointF[]    HLPoint    ;
		public   string[]    HLText     ;



		public   event SimpleEvent     EventConfig    ;
		private     SimpleEvent     pEventAverage  ;
		private     SimpleEvent     pEventConfig   ;

		/// <summary>
		/// Set to true whenever OnEventConfConfig runs.
		/// </summary>
		private bool      fRedoCosSin     ;
		/// <summary>
		/// NaN means TrackThr recomputes the automatic threshold on its next read.
		/// </summary>
		public  double    iTrackThr       ;
		/// <summary>
		/// NaN means SearchThr recomputes on its next read; OnEventConfConfig resets it to NaN.
		/// </summary>
		public  double    iSearchThr      ;
		public  bool      fWindowOk       ;

		public  double    Min             ;
		public  double    IMin            ;
		public  double    Spur            ;
		public  double    ISpur           ;
		public  double    NH              ;
		public  double    INH             ;
		public  double    SINAD           ;
		public  double    SNR             ;
		public  double    NF              ;
		public  double    AVG             ;
		public  double    THD             ;
		public  int       BINs            ;
		/// <summary>
		/// Bin index; MeasureText treats a negative value as nothing found.
		/// </summary>
		public  int       DC              ;

		/// <summary>
		/// Fractional bin positions with the fundamental at index 0; a negative entry means that
		/// harmonic was not found.
		/// </summary>
		public  double[]  Harmonics       ;
		/// <summary>
		/// Frequencies in Hz, passed straight to Hz2T; a negative entry means the harmonic has no
		/// alias.
		/// </summary>
		public  double[]  HarmonicsAlias  ;
		public  double[]  HarmonicsMag    ;

		public  bool[]    rgPeakBins      ;
		#endregion

		#region Events
		protected  void On_EventConfig() {
			// The handler is copied to a local first, so it cannot turn null between the check and
			// the call.
			SimpleEvent er = EventConfig ;
			if(null != er) er() ;
		}

		private void OnEventConfConfig(){
			// Invalidates the cached search threshold and Min so that they are rebuilt from the
			// next data.
			iSearchThr     =  double.NaN    ;
			Min            =  double.NaN    ;
			fRedoCosSin    =  true          ;
		}

		/// <summary>
		/// Rebuilds the channel choices as "Hold" followed by 1..vin. The current text is captured
		/// before the clear and assigned back after the list is rebuilt.
		/// </summary>
		public unsafe void OnEventDevice() {

			string sz ;
			sz = Channel.Text ;
			Channel.PresetClear() ;
			Channel.PresetAdd("Hold") ;
			for(int i = 0; i < OOControl.instinfo->vin; i++)
			Channel.PresetAdd(""+(i+1)) ;
			Channel.Text = sz ;
		}



		/// <summary>
		/// Returns the configured level converted by U2M unless it equals SpecialValue. In that
		/// case the level is derived from DMag between TrackMinHz and TrackMaxHz as 2*mean - floor.
		/// The floor is the smallest max(DMag[i], DMag[i-1]). Example: mean -100 dB and floor -110
		/// dB give -90 dB. If the range holds no bins, the division is 0/0 and the result is NaN.
		/// </summary>
		public double TrackThr {
			get {
				if(Conf.TrackThr.Value != Conf.TrackThr.SpecialValue) {
					return Conf.U2M(Conf.TrackThr.Value) ;
				} else {
					if(Double.IsNaN(iTrackThr) && null != DMag) {
						double sum  = 0.0f ;
						double min  = double.MaxValue ;
						double max  = double.MinValue ;
						int    idx1 = (int) Hz2I(Conf.TrackMinHz);
						int    idx2 = (int) Hz2I(Conf.TrackMaxHz) + 1 ;
						// Starting at bin 1 keeps DMag[i-1] inside the array.
						idx1 = Math.Max(1, idx1) ;
						idx2 = Math.Min(DMag.Length, idx2) ;
						for(int i = idx1; i < idx2; i++) {
							sum += DMag[i] ;
							min = Math.Min(min, Math.Max(DMag[i], DMag[i-1])) ;
							max = Math.Max(max, DMag[i]) ;
						}
						sum /= (double)(idx2-idx1) ;
						iTrackThr  = 2.0f*sum - min ;
					}
					return iTrackThr ;
				}
			}
		}

		/// <summary>
		/// Returns the configured level unless it equals SpecialValue. Otherwise it starts from the
		/// floored peak between FreqStart and FreqStop, swapped if reversed, and lowers the level 1
		/// dB at a time until more than a tenth of the bins reach it. The loop stops at -200 dB.
		/// Only this automatic path adds SearchExcursion.
		/// </summary>
		public double SearchThr {
			get {
				if(Conf.SearchThr.Value != Conf.SearchThr.SpecialValue) {
					return Conf.U2M(Conf.SearchThr.Value);
				} else {
					if(Double.IsNaN(iSearchThr) && null != DMag) {
						double max  = double.MinValue ;
						int    idx1 = (int) Hz2I(Conf.FreqStart.Value) ;
						int    idx2 = (int) Hz2I(Conf.FreqStop.Value) + 1 ;
						if(idx1 > idx2) {
							int tmp = idx1 ;
							idx1 = idx2 ;
							idx2 = tmp ;
						}
						idx1 = Math.Max(1, idx1) ;
						idx2 = Math.Min(DMag.Length, idx2) ;
						int    Len  = idx2 - idx1 ;

						int     i, cnt;
						for(i = idx1; i < idx2; i++) {
							max = Math.Max(max, DMag[i]) ;
						}
						max = Math.Floor(max) ;
						while( max > -200 ) {
							cnt  = 0;
							for(i = idx1; i < idx2; i++) {
								if(DMag[i] >= max) cnt++;
							}
							// Integer division: with 100 bins, 11 must reach the level; with fewer
							// than 10 bins, one is enough.
							if(cnt>Len/10) break;
							max -= 1;
						}

						iSearchThr = max ;
					}
					return iSearchThr + Conf.SearchExcursion.Value;
				}
			}
		}

		private void OnEventWindow(){

			// The beta field is only usable for window preset 7; fWindowOk is cleared so the
			// window counts as not ready.
			WindowBeta.Enabled = (Window.Index == 7) ;
			fWindowOk = false ;
			OnEventConfig() ;
		}


		private void OnEventAverage(){


			// The size field applies to averaging modes 2 and 4 through 8. Modes 7 and 8 label it
			// Weight, the others Count.
			AverageSize.Enabled = 
				Average.Index == 2 || 
				Average.Index == 4 || 
				Average.Index == 5 || 
				Average.Index == 6 || 
				Average.Index == 7 || 
				Average.Index == 8 ;

			AverageSize.Name = 
				(Average.Index == 7 || Average.Index == 8) ?
				"Weight"
				:
				"Count"
					;
			OnEventConfig() ;
		}
		private void OnEventConfig(){

			On_EventConfig() ;
		}
		public override bool Enabled 
		{
			set {
				base.Enabled = value ;
				// Update runs after every assignment, so enabling or disabling takes effect at
				// once.
				Update() ;
			}
		}
		#endregion
		#region Math

		/// <summary>
		/// Returns -nom/den, two polynomials in x squared; x == 0 short-cuts to 1 without
		/// evaluating them.
		/// </summary>
		private double bi0(	double x) {
			double t ;

			if(0.0f == x) t = 1.0f ;
			else {
			double xx = x*x ;
			double nom= (((((((((((((    2.10580722890567e-23 * xx
														  +  3.80715242345326e-20) * xx
															 +  4.794402575483e-17) * xx
																+  4.35125971262668e-14) * xx
																   +  3.0093112711296e-11) * xx
																	  +  1.60224679395361e-08) * xx
																		  +  6.54858370096785e-06) * xx
																			  +  0.00202591084143397) * xx
																				  +  0.463076284721) * xx
																					  + 75.4337328948189) * xx
																						  + 8307.92541809429) * xx
																							  + 571661.130563785) * xx
																								  +     21641557.2361227) * xx
																									  +    356644482.244025) * xx
																										  +   1440482982.27235 ;

			double den= ((   xx 
												   -    3076.46912682801) * xx 
													+    3476263.32405882) * xx 
														-  1440482982.27235 ;
			t = -  nom / den ;
			}
			return t ;
		}

		/// <summary>
		/// Converts dB to a linear amplitude ratio: -20 dB gives 0.1, and 0 dB gives 1.
		/// </summary>
		public static double M2Rms(double db) {

			double dbr = Math.Pow(10.0, db / 20.0) ;

			return dbr ;
		}


		/// <summary>
		/// Refines a peak near bin pidx to the amplitude-weighted mean frequency of the bins within
		/// cbw-1 of it, converted back to a fractional bin in pi. It sets pm to the interpolated
		/// level at the rounded bin. If pidx rounds outside DMag, pi and pm are left unchanged.
		/// </summary>
		public void ExactPeak(double	pidx,
									 ref double	pi,
									 ref double	pm)	{

			int	idx  = (int) Math.Round(pidx) ;

			if(idx < 0 || idx >= DMag.Length)
			return ;

			// Example: FreqMagz 24000, NMag 1025, span 24000 and NMagz 2048 give 1 + 5 = 6, so
			// bins idx-5..idx+5 are used.
			int	cbw  = (int) (1 + 10*FreqMagz*(NMag-1)/(FreqMag-FreqMag0)/NMagz) ;

			double wgt = M2Rms(DMag[idx]) ;
			double avg = M2Rms(DMag[idx]) * I2Hz(idx) ;
			
			for(int off = 1; off < cbw; off++) {
				for(int dir = 1; dir >= -1; dir-=2) {
					int	i	=	idx + off * dir ;
					if(i < 0 || i >= DMag.Length)	break ;
					double m =  M2Rms(DMag[i]) ;
					wgt		+=  m ;
					avg		+=  m * I2Hz(i) ;
				}
			}
			pi	=  avg / wgt;
			pi	=  Hz2I(pi) ;
			pm	=	I2M(Math.Round(pi)) ;
		}


		#endregion

		#region Measure
		public int    CBW        {
			get {

				int cbw;
				// Same form as in ExactPeak but with 14; the example numbers there give 1 + 7 = 8
				// bins.
				cbw  = (int) (1 + 14*FreqMagz*(NMag-1)/(FreqMag-FreqMag0)/NMagz) ;

				return cbw ;
			}
		}
		public double Resolution {
			get {
				double res ;
				// Hz per bin: a 24000 Hz span over 1025 bins gives about 23.4 Hz.
				res  = (FreqMag-FreqMag0) / (NMag-1) ;

				return res ;
			}
		}
		public double RBW        {
			get {
				double rbw ;
								 rbw  = FreqTime / NTime ;

				return rbw ;
			}
		}

		/// <summary>
		/// All overlay entries are cleared first, so a measurement that fails leaves no markers and
		/// returns an empty string. Names that need analysed values call DoMeasure before reading
		/// Spur, SINAD, Harmonics and the like.
		/// </summary>
		public string MeasureText(string sz) {

			// pt to data
			// a: absolute -> [0,1]
			// s: size -> [0,1]
			// pt: fix point

			for(int i = 0; i < HLP.Length; i++) {
				HLP[i].X		 = -1 ;
				HLP[i].Y		 =  0 ;
				HLS[i].Width = 0 ;
				HLS[i].Height= 0 ;
			}
			for(int i = 0; i < HLText.Length; i++) {
				HLPoint[i].X	 = -1 ;
				HLPoint[i].Y	 =  0 ;
				HLText[i]		 = null;
			}


			// fix name
			if(OOBat.SzEq(sz, "Peak") || OOBat.SzEq(sz, "FF")) 
				sz ="1st";



			if(Range <= 0.0f) return "" ;


			string ret ;

			if(OOBat.SzEq(sz, "ENBW")) {
				if(WindowNENBW != 0.0f) {
					ret  = Conf.V2T(WindowNENBW, "") ;
					return ret ;
				}
			} else if(OOBat.SzEq(sz, "Bits")) {
				if(Bits != 0) {
					ret  = "" + Bits ;
					return ret ;
				}
			} else if(OOBat.SzEq(sz, "Samples")) {
				if(NMagz != 0) {
					// Shows the sample count and 2*FreqMagz.
					ret = "" + NMagz + " @ " + Utils.NiceValue2(2*FreqMagz, 3, "Hz") ;
					return ret ;
				}
			} else if(OOBat.SzEq(sz, "Bins")) {
				DoMeasure() ;
				ret = "" + BINs  ;
				return ret ;

			} else if(OOBat.SzEq(sz, "RBW")) {
				if(WindowNENBW != 0.0f) {
					double rbw ;
					// Example: NENBW 1.5, FreqMagz 24000 and NMagz 2048 give about 35.2 Hz. Two
					// vertical markers are drawn, at the bin under mid-plot and rbw Hz above it.
					rbw  = 2 * WindowNENBW * FreqMagz/NMagz ;
					int    x   = (int) Math.Floor((double)X2I(50.0f, 100.0f)) ;

					HLP[0].X		= (float) I2P(x) ;
					HLP[1].X		= (float) I2P(Hz2I(I2Hz(x)+rbw)) ;
					HLP[0].Y		= 0.01f ;
					HLP[1].Y		= 0.01f ;
					HLS[0].Height = 0.98f ;
					HLS[1].Height = 0.98f ;

					HLPoint[0].X	= HLP[0].X ;
					HLText[0]		= Utils.NiceValue(rbw, 3, "Hz");
					return HLText[0] ;
				}
			} else if(OOBat.SzEq(sz, "Resolution")) {
				if(WindowNENBW != 0.0f) {
					double res  = Resolution;
					int    x    = (int) Math.Floor((double)X2I(50.0f, 100.0f)) ;
					HLP[0].X		= (float) I2P(x) ;
					HLP[1].X		= (float) I2P(Hz2I(I2Hz(x)+res)) ;
					HLP[0].Y		= 0.01f ;
					HLP[1].Y		= 0.01f ;
					HLS[0].Height = 0.98f ;
					HLS[1].Height = 0.98f ;

					HLPoint[0].X	= HLP[0].X ;
					HLText[0]		= Utils.NiceValue(res, 3, "Hz");
					return HLText[0] ;
				}
			} else if(OOBat.SzEq(sz, "FS")) {
				if(Range != 0.0f) {
					// Range is halved and divided by sqrt(2) to give an RMS level in dB; a Range
					// of 2 gives about -3.01.
					double fs  = 20*Math.Log10(Range / 2/Math.Sqrt(2)) ;

					HLP[0].X		= 0.0f ;
					HLP[0].Y		= (float) Conf.M2P(fs) ;
					HLS[0].Width = 1.0f ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 
					return Conf.U2T(Conf.M2U(fs)) ;
				}
			} else if(OOBat.SzEq(sz, "DNR")) {

				if(NMag != 0) {
					// With 16 Bits and NMag 1025 this is about 98.1 + 30.1 = 128.2 dB. Lines are
					// drawn at full scale and at full scale minus DNR, joined by a vertical bar at
					// mid-plot.
					double dnr  = 20*Math.Log10(Math.Pow(2, Bits)*Math.Sqrt(1.5)) 
									 + 10*Math.Log10(NMag-1);
					double fsm  = 20*Math.Log10(Range / 2/Math.Sqrt(2)) ;
					double fs   = Conf.M2P(fsm) ;
	
					HLP[1].X		= 0.0f ;
					HLP[1].Y		= (float) fs ;
					HLS[1].Width = 1.0f ;
					HLP[0].X		= 0.0f ;
					HLP[0].Y		= (float) Conf.M2P(fsm-dnr) ;
					HLS[0].Width = 1.0f ;
					HLP[2].X		= (float) 0.50f ;
					HLP[2].Y		= HLP[1].Y ;
					HLS[2].Height= (float)(HLP[0].Y - HLP[1].Y) ;

					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 
					return Conf.V2T(dnr, "dBFS");
				}
			} else if(OOBat.SzEq(sz, "WoSpur")) {
				DoMeasure() ;
				if(!Double.IsNaN(Spur)) {
					HLP[0].X		= 0.0f ;
					HLP[0].Y		= (float) Conf.M2P(Spur) ;
					HLS[0].Width = 1.0f ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 
					// ISpur is a bin, converted with I2Hz; IMin below is formatted as a frequency
					// directly.
					return Conf.M2T(Spur) +" @ "+ 
							 Hz2T(I2Hz(ISpur));
				}
			} else if(OOBat.SzEq(sz, "Min")) {
				DoMeasure() ;
				if(!Double.IsNaN(Min)) {
					HLP[0].X		= 0.0f ;
					HLP[0].Y		= (float) Conf.M2P(Min) ;
					HLS[0].Width = 1.0f ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 
					return Conf.M2T(Min)+  " @ " + 
							 Hz2T(IMin);
				}
			} else if(OOBat.SzEq(sz, "NH")) {
				DoMeasure() ;
				HLP[0].X		= 0.0f ;
				HLP[0].Y		= (float) Conf.M2P(NH) ;
				HLS[0].Width = 1.0f ;
				
				HLPoint[0].X	= HLP[0].X ; 
				HLPoint[0].Y	= HLP[0].Y ; 
				return Conf.M2T(NH);
			} else if(OOBat.SzEq(sz, "SFDR")) {
				DoMeasure() ;
				if(!Double.IsNaN(Spur) &&
					Harmonics[0] >= 0
				) {
					HLP[0].X		= (float) I2P(Harmonics[0]) ;
					HLP[0].Y		= (float) Conf.M2P(I2M(Harmonics[0])) ;
					HLP[1].X		= (float) (HLP[0].X - 0.02) ;
					HLS[1].Width = 0.04f ;
					HLP[1].Y		= HLP[0].Y;
					HLP[2].X		= (float) 0.01f ;
					HLS[2].Width = 0.98f ;
					HLP[2].Y		= (float) Conf.M2P(Spur) ;
					HLS[0].Height= (float) (HLP[2].Y-HLP[1].Y) ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[2].Y ; 
					return Conf.V2T(I2M(Harmonics[0])-Spur, "dBc");
				}
			} else if(OOBat.SzEq(sz, "SFDRFS")) {
				DoMeasure() ;
				if(!Double.IsNaN(Spur)) {
					double fs ;
					// Full-scale level; the result is full scale minus the worst spur.
					fs   = 20*Math.Log10(Range / 2/Math.Sqrt(2));

					HLP[0].X		= (float) 0.50f ;
					HLP[0].Y		= (float) Conf.M2P(fs) ;
					HLP[1].X		= (float) 0.00f ;
					HLS[1].Width = 1.00f ;
					HLP[1].Y		= HLP[0].Y;
					HLP[2].X		= (float) 0.01f ;
					HLS[2].Width = 0.98f ;
					HLP[2].Y		= (float) Conf.M2P(Spur) ;
					HLS[0].Height= (float) (HLP[2].Y-HLP[1].Y) ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[2].Y ; 
					return Conf.V2T(fs-Spur, "dBFS");
				}
			} else if(OOBat.SzEq(sz, "ENOB")) {
				DoMeasure() ;
				if(!Double.IsNaN(SINAD)) {
					// Example: a SINAD of 74 dB gives (74 - 1.76) / 6.02 = 12.0 bits.
					double enob = (SINAD - 1.76)  / 6.02*1  ;//bits
					return "" + Conf.V2T(enob, "") ;
				}
			} else if(OOBat.SzEq(sz, "SINAD")) {
				DoMeasure() ;
				if(!Double.IsNaN(SINAD)) {
					double m0m   = I2M(Harmonics[0]) ;

					HLP[0].X		= (float) I2P(Harmonics[0]) ;
					HLP[0].Y		= (float) Conf.M2P(m0m) ;
					HLP[1].X		= (float) (HLP[0].X - 0.02) ;
					HLS[1].Width = 0.04f ;
					HLP[1].Y		= HLP[0].Y;
					HLP[2].X		= (float) 0.01f ;
					HLS[2].Width = 0.98f ;
					HLP[2].Y		= (float) Conf.M2P(m0m-SINAD) ;
					HLS[0].Height= (float) (HLP[2].Y-HLP[1].Y) ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[2].Y ; 
					return Conf.V2T(SINAD, "dBc");
				}
			} else if(OOBat.SzEq(sz, "SNR")) {
				DoMeasure() ;
				if(!Double.IsNaN(SNR) &&
					Harmonics[0] >= 0) {
					double m0m   = I2M(Harmonics[0]);

					HLP[0].X		= (float) I2P(Harmonics[0]) ;
					HLP[0].Y		= (float) Conf.M2P(m0m) ;
					HLP[1].X		= (float) (HLP[0].X - 0.02) ;
					HLS[1].Width = 0.04f ;
					HLP[1].Y		= HLP[0].Y;
					HLP[2].X		= (float) 0.01f ;
					HLS[2].Width = 0.98f ;
					HLP[2].Y		= (float) Conf.M2P(m0m-SNR) ;
					HLS[0].Height= (float) (HLP[2].Y-HLP[1].Y) ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[2].Y ; 
					return Conf.V2T(SNR, "dBc");
				}
			} else if(OOBat.SzEq(sz, "SNRFS")) {
				DoMeasure() ;
				if(!Double.IsNaN(SNR)) {
					double fs   = 20*Math.Log10(Range / 2/Math.Sqrt(2)) ;
					double m0m  = I2M(Harmonics[0]) ;

					HLP[0].X		= (float) I2P(Harmonics[0]) ;
					HLP[0].Y		= (float) Conf.M2P(fs) ;
					HLP[1].X		= (float) 0.00f ;
					HLS[1].Width = 1.00f ;
					HLP[1].Y		= HLP[0].Y;
					HLP[2].X		= (float) 0.01f ;
					HLS[2].Width = 0.98f ;
					HLP[2].Y		= (float) Conf.M2P(m0m-SNR) ;
					HLS[0].Height= (float) (HLP[2].Y-HLP[1].Y) ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[2].Y ; 
					// Moves SNR from carrier to full-scale reference: SNR 90, fundamental -10 and
					// full scale -3 give 83 dBFS.
					return Conf.V2T(SNR - HarmonicsMag[0] + fs, "dBFS");
				}
			}else if(OOBat.SzEq(sz, "THD")) {
				double m0m   = I2M(Harmonics[0]);
				DoMeasure() ;
				// Infinite THD is rejected along with NaN, so no marker is placed at an infinite
				// height.
				if(
					!Double.IsNaN(THD) &&
					!Double.IsInfinity(THD)
				) {

					HLP[0].X		= (float) I2P(Harmonics[0]) ;
					HLP[0].Y		= (float) Conf.M2P(m0m) ;
					HLP[1].X		= (float) (HLP[0].X - 0.02) ;
					HLS[1].Width = 0.04f ;
					HLP[1].Y		= HLP[0].Y;
					HLP[2].X		= (float) 0.01f ;
					HLS[2].Width = 0.98f ;
					HLP[2].Y		= (float) Conf.M2P(m0m+THD) ;
					HLS[0].Height= (float) (HLP[2].Y-HLP[1].Y) ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 

					return Conf.V2T(THD, "dBc");
				}
			} else if(OOBat.SzEq(sz, "DC")) {
				DoMeasure() ;
				if(DC >= 0) {
					HLP[0].X		=  0.0f ;
					HLP[0].Y		= (float) Conf.M2P(I2M(0)) ;
					HLS[0].Width =  0.99f ;

					HLP[1].X		= (float) I2P(DC) ;
					HLP[1].Y		=  0.01f ;
					HLS[1].Height=  0.98f ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 
					// Shows the level at bin 0 and the span from 0 Hz to the frequency of bin DC.
					return Conf.V2T(I2M(0),"dB") +" 0 to "+Hz2T(I2Hz(DC)) ;
				}
			} else if(OOBat.SzEq(sz, "NF")) {
				DoMeasure() ;
				if(!Double.IsNaN(NF)) {
					HLP[0].X		= 0.0f ;
					HLP[0].Y		= (float) Conf.M2P(NF) ;
					HLS[0].Width = 1.0f ;
					
					HLPoint[0].X	= HLP[0].X ; 
					HLPoint[0].Y	= HLP[0].Y ; 
					return Conf.M2T(NF);
				}
			}else if(OOBat.SzEq(sz, "AVG")) {
				DoMeasure() ;
				HLP[0].X		= 0.0f ;
				HLP[0].Y		= (float) Conf.M2P(AVG) ;
				HLS[0].Width = 1.0f ;
				
				HLPoint[0].X	= HLP[0].X ; 
				HLPoint[0].Y	= HLP[0].Y ; 
				return Conf.M2T(AVG);
			}else if(sz.EndsWith("st") ||
				sz.EndsWith("nd") || 
				sz.EndsWith("rd") || 
				sz.EndsWith("th") || 
				sz.StartsWith("Har")
			) {

				int		 hdx     = 0 ;
				// After "Har" is stripped, two spaces keep Substring(0,2) in range. "Har3" becomes
				// "3  ", "10th" parses 10, and "2nd" fails on two characters but parses 2 from
				// one.
				if(sz.StartsWith("Har")) sz = sz.Substring(3)+"  " ;
				if( int.TryParse(sz.Substring(0,2), out hdx) ||
					 int.TryParse(sz.Substring(0,1), out hdx)

				) {
					// hdx is 1-based, so harmonic n is read from index n-1.
					if(Harmonics						!= null 
					&& hdx >= 1 
					&& hdx <= Harmonics.Length) {
						DoMeasure() ;

						double hm = Harmonics[hdx-1] ;
						if(hm >= 0) {

							double hf = I2Hz(hm);
							double hmm= HarmonicsMag[hdx-1] ;

							// A small cross, 0.02 wide and 0.02 tall, is centred on the harmonic.
							HLPoint[0].X = (float) Conf.Hz2X(hf, 2) ;
							HLPoint[0].Y = (float) Conf.M2P(hmm);
							HLP[0].X		 = (float) (HLPoint[0].X - 0.01) ;
							HLP[0].Y		 = HLPoint[0].Y ;
							HLS[0].Width = 0.02f ;

							HLP[1].X		 = HLPoint[0].X ;
							HLP[1].Y		 = (float) (HLPoint[0].Y - 0.01) ;
							HLS[1].Height= 0.02f ;

							string sz_h ="";
							// The fundamental is shown as an absolute level, the others in dBc
							// relative to it.
							if(hdx==1)
								sz_h = Conf.M2T(hmm) + " @ " + Hz2T(hf) ;
							else
								sz_h = Conf.V2T(hmm-I2M(Harmonics[0]), "dBc") 
										 + " @ " + Hz2T(hf) ;

							if(HarmonicsAlias[hdx-1] >= 0) {
								sz_h += " alias of " +
								Hz2T(HarmonicsAlias[hdx-1]);
							}
							return sz_h;
						}
					} 
				}
			}

			return "" ;
		}


		#endregion

		#region Design & Load
		/// <summary>
		/// Reverses the lowest bits bits of x; x=6 (110) with bits=3 gives 3 (011). Bits above that
		/// count are dropped.
		/// </summary>
		private int ReverseBits(int x, int bits) {

			int r = 0 ;
			for(int i = 0; i < bits; i++) {
				r = r<<1 
					|	x&1 ;
				x >>= 1 ;
			}
			return r ;
		}

	
		#endregion

		#region Coord conversion
		/// <summary>
		/// These wrappers pass this channel's bin count and frequency span to the Conf conversions.
		/// </summary>
		public double I2X(double i, double w) {
			return Conf.I2X(i, NMag-1, FreqMag0, FreqMag, w) ;
		}
		public double X2I(double x, double w) {
			return Conf.X2I(x, w, NMag-1, FreqMag0, FreqMag) ;
		}
		public double P2I(double x) {
			return Conf.P2I(x, NMag-1, FreqMag0, FreqMag) ;
		}
		public double I2P(double i) {
			return Conf.I2P(i, NMag-1, FreqMag0, (int)FreqMag) ;
		}

		/// <summary>
		/// Same interpolation as I2M, starting from a plot x position of width w.
		/// </summary>
		public double X2M(double x, double w) {
			double  i = X2I(x, w) ;
			int		i0 = (int) i ;
			int		i1 = (int) (i+1) ;
			if(null == DMag || double.IsNaN(i) || i0 < 0 || i0 >= DMag.Length) return double.NaN;
			else {
				if(i1 <    0          ) i1 = 0      ;
				if(i1 > DMag.Length-1 ) i1 = DMag.Length-1;
				double t = DMag[i0] ;
				if(i0 != i1)
				t += (DMag[i1] - DMag[i0]) * (i - i0) ;
				return t ;
			}
		}
		/// <summary>
		/// Example: FreqMag0 0, FreqMag 24000 and NMag 1025 map 1000 Hz to bin 1000*1024/24000 =
		/// 42.67.
		/// </summary>
		public double Hz2I(double hz) {
			return 1.0f * (hz - FreqMag0) * (NMag-1) / (FreqMag - FreqMag0);
		}
		public double I2Hz(double i) {

			return FreqMag0 + (FreqMag - FreqMag0) * i / (NMag-1);
		}
		public double P2M(double p) {
			return I2M(X2I(p,2)) ;
		}
		public double Hz2M(double hz) {
			double i  = Hz2I(hz) ;
			int		i0 = (int) i ;
			int		i1 = (int) (i+1) ;
			if(null == DMag || double.IsNaN(i) || i0 < 0 || i0 >= DMag.Length) return double.NaN;
			else {
				if(i1 <    0          ) i1 = 0      ;
				if(i1 > DMag.Length-1 ) i1 = DMag.Length-1;
				double t = DMag[i0] ;
				if(i0 != i1)
				t += (DMag[i1] - DMag[i0]) * (i - i0) ;
				return t ;
			}
		}
		/// <summary>
		/// Linear interpolation: i = 10.25 gives DMag[10] + 0.25*(DMag[11]-DMag[10]). The last bin
		/// is returned as it is, and indexes outside DMag, NaN or a null DMag give NaN.
		/// </summary>
		public double I2M(double i) {
			int		i0 = (int) i ;
			int		i1 = (int) (i+1) ;
			if(null == DMag || double.IsNaN(i) || i0 < 0 || i0 >= DMag.Length) return double.NaN;
			else {
				if(i1 <    0          ) i1 = 0      ;
				if(i1 > DMag.Length-1 ) i1 = DMag.Length-1;
				double t = DMag[i0] ;
				if(i0 != i1)
				t += (DMag[i1] - DMag[i0]) * (i - i0) ;
				return t ;
			}
		}
		/// <summary>
		/// Converts a plot position to a height out of h. Unit indexes 0 and 1 scale against MagTop
		/// alone; the others scale inside the MagTop and MagRange window. Example: top 0, range 100
		/// and value -30 give 0.3*h. NaN passes through unchanged.
		/// </summary>
		public double P2Y(double p, int h) {
			double r = P2M(p) ;
			if(double.IsNaN(r)) return r;


			r =   Conf.M2U(r) ;

			if(Conf.MagUnits.Index  <= 1)
				r = 1.0f-r/Conf.MagTop.Value;
			else
				r =  1.0f-(r-Conf.MagTop.Value+Conf.MagRange.Value)/Conf.MagRange.Value;
				// (r-MagTop+MagRange)/MagRange;
			r *= h ;
			return r ;
		}
		public double P2U(double p) {
			double r = P2M(p) ;
			r =   Conf.M2U(r) ;
			return r ;
		}
		public string P2T(double p) {
			string r = null ;
			double v = P2U(p) ;
			r = Conf.U2T(v) ;
			return r ;
		}

		public string Hz2T(double p) {
			// Frequencies are formatted to a precision of one hundredth of NENBW times the bin
			// width.
			return Utils.NiceValue(p , WindowNENBW*Resolution/100 , "Hz");
		}

		#endregion

		#region Config


		public override void SaveSettings(AppSettings cfg, string sz) {

			sz += "." ;
			cfg.Set(sz+"Enabled", Enabled);
			// A disabled channel stores only its Enabled flag.
			if(!Enabled) return ;

			cfg.Set    (sz+"show",					     Checked    ) ;
			cfg.Set    (sz+"order",				        Order      ) ;
			cfg.Set    (sz+"WindowNENBW",				  WindowNENBW) ;
			Channel      . SaveSettings (cfg, sz+"channel"      ) ;


			Draw         . SaveSettings (cfg, sz+"draw"         ) ;


			Window       . SaveSettings (cfg, sz+"window"       ) ;
			WindowBeta   . SaveSettings (cfg, sz+"window.beta"  ) ;
			Average      . SaveSettings (cfg, sz+"average"      ) ;
			AverageSize  . SaveSettings (cfg, sz+"average.size" ) ;

		}
		public override void SaveSettings(AppSettings cfg) {
			SaveSettings(cfg, "spectrum.channel"+Index) ;
		}

		public override unsafe void LoadSettings(AppSettings cfg, string sz) {

			sz += "." ; 

			AppSettings c = Utils.WhichSettings(cfg, "spectrum.load.channels", true) ;
			// Channels with an index below the device's input count default to shown and enabled.
			Checked    = c.Get    (sz+"show",			(Index < OOControl.instinfo->vin));
			Enabled    = c.Get    (sz+"Enabled",		(Index < OOControl.instinfo->vin));
			Order      = c.Get    (sz+"order",			Index			  );
			WindowNENBW= c.Get    (sz+"WindowNENBW",	0.0		  );

			// The default input wraps Index over the input count, numbered from 1.
			Channel    .szDef = ""+((Index % OOControl.instinfo->vin) + 1) ;
			Channel    . LoadSettings(c, sz+"channel"     );

			Window     .szDef= Window.Preset[(int) Conf.DefWindow] ;
			Window     . LoadSettings(c, sz+"window"       );

			WindowBeta . LoadSettings(c, sz+"window.beta"  );
			Average    . LoadSettings(c, sz+"average"      );
			AverageSize. LoadSettings(c, sz+"average.size" );

			AppSettings d = Utils.WhichSettings(cfg, "spectrum.load.design", true) ;
			// Drawing settings are loaded only when the chosen design source is not Utils.cfgTemp.
			if(d != Utils.cfgTemp)
			Draw       . LoadSettings (d, sz+"draw"         );

		}
		public override void LoadSettings(AppSettings cfg) {
			LoadSettings(cfg, "spectrum.channel"+Index) ;
		}


		/// <summary>
		/// Writes the raw time data, the magnitudes and the axis parameters that the conversions
		/// depend on.
		/// </summary>
		public void SaveData(AppSettings cfg, string sz) {
			sz += "." ; 
			cfg.Set    (sz+"FreqTime",				FreqTime);
			cfg.Set    (sz+"NTime",					NTime);
			cfg.Set    (sz+"CAvg",					CAvg);
			cfg.SetBin (sz+"DTime",					DTime);
			cfg.Set    (sz+"FreqMagz",				FreqMagz);
			cfg.Set    (sz+"FreqMag",				FreqMag);
			cfg.Set    (sz+"FreqMag0",				FreqMag0);
			cfg.Set    (sz+"NMag",						NMag);
			cfg.Set    (sz+"NMagz",					NMagz);
			cfg.Set    (sz+"range",					Range);
			cfg.Set    (sz+"bits",					Bits);
			cfg.SetBin (sz+"DMag",					DMag);
		}
		#endregion
		#region External
		public override string get_Text(string sz) {
			
				return MeasureText(sz) ;
			
		}
		public override double get_Value(string sz) {
			// Parses the text that MeasureText returns for the same name.
			return Utils.ParseValue(get_Text(sz)) ;
		}
		public override double get_BData(int i) {

			if(null != DMag 
				&& i>=0 
				&& i < DMag.Length
			)
				return DMag[i] ;
			else
				return  double.NaN;
		}
		/// <summary>
		/// Indexing by bin returns that bin's frequency in Hz.
		/// </summary>
		public override double this[int i] {
			get {
				return  I2Hz(i)  ;

			}
		}
		public override int    BLength   {
			get {
				if(null != DMag)
					return DMag.Length ;
				else
					return 0;
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				// ReleaseChannel sits inside try so that base.Dispose still runs if it throws.
				try {
					ReleaseChannel() ;
				} finally {
					base.Dispose(true) ;
				}
			} else {
				base.Dispose(false) ;
			}
		}

		#endregion
	}

}
