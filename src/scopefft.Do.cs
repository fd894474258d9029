using System;
using System.Drawing;

namespace Instrumentation
{
	public partial class OOScopeFftView
	{
		/// <summary>
		/// The window weights over the transform input, for drawing the window over the time
		/// plot; WindowMax is their largest value.
		/// </summary>
		void InitEnvelope()
		{
			double[] rgEqu = FftConfig.EquTable;
			WindowMax = 0;
			if( rgEqu == null ) { rgEnvelope = null; return; }
			rgEnvelope = new double[rgEqu.Length];
			for( int i = 0; i < rgEqu.Length; i++ )
			{
				rgEnvelope[i] = rgEqu[i];
				if( rgEqu[i] > WindowMax ) WindowMax = rgEqu[i];
			}
			Done = true;
		}

		void Cleanup()
		{
			if( ViewOn != null ) ViewOn.EventView -= Update;
			if( FftConfig != null && pEventConfig != null ) FftConfig.EventUpdate -= pEventConfig;
			BClear();
			if( FftZoom != null ) { FftZoom.Event -= Update2; FftZoom.Dispose(); FftZoom = null; }
			if( FftPos != null ) { FftPos.Event -= Update2; FftPos.Dispose(); FftPos = null; }
			if( LogHzs != null ) { LogHzs.Event -= Update2; LogHzs.Dispose(); LogHzs = null; }
			if( ManualScale != null ) { ManualScale.Event -= Update2; ManualScale.Dispose(); ManualScale = null; }
			if( ManualScaleRange != null ) { ManualScaleRange.Event -= Update2; ManualScaleRange.Dispose(); ManualScaleRange = null; }
			if( Scaling != null ) { Scaling.Event -= Update2; Scaling.Dispose(); Scaling = null; }
			if( Average != null ) { Average.Event -= UpdateAverage; Average.Dispose(); Average = null; }
			if( AverageSize != null ) { AverageSize.Event -= Update2; AverageSize.Dispose(); AverageSize = null; }
			if( dB != null ) { dB.Event -= UpdatedB; dB.Dispose(); dB = null; }
			EventUpdate = null;
			rgEnvelope = null;
			FftConfig = null;
			ViewOn = null;
		}
	}

	public partial class OOScopeChannelFftComp
	{
		/// <summary>
		/// The spectrum of the channel: FftConfig.Samples samples from the first sample of the
		/// view, resampled to Size2 points, weighted by the window, transformed, and given as
		/// the amplitude of each bin below half the rate in the unit of FftView.DB (RMS volts,
		/// dBV, dBu, or dBFS against half the range), averaged as FftView.Average says. Also
		/// finds Max, MaxNice (the top of an auto scale), Mean and the strongest components.
		/// </summary>
		void Do()
		{
			Done = false;
			OOScopeFftConfig cfg = FftView.FftConfig;
			int n = cfg.Size2, s = cfg.Samples;
			int cValid = pChannel.ValidSamples;
			if( n < 2 || s <= 0 || cValid <= 0 || cfg.RevTable == null || cfg.RevTable.Length != n
				|| cfg.EquTable == null || cfg.EquTable.Length != n )
				return;
			unsafe { if( pChannel.rgData == null ) return; }

			if( rgReal == null || rgReal.Length != n ) { rgReal = new double[n]; rgImag = new double[n]; }
			if( rgData == null || rgData.Length != n / 2 ) { rgData = new double[n / 2]; NAverage = 0; CAverage = 0; }

			//	input: resampled, DC removed on request, windowed, in bit-reversed order

			double first = FftView.ViewOn.SampleFirst;
			double step = (double)s / n;
			double dMean = 0, dWin = 0;
			for( int k = 0; k < n; k++ )
			{
				double pos = first + k * step;
				if( pos > cValid - 1 ) pos = cValid - 1;
				double v = pChannel[pos];
				rgImag[k] = v;
				dMean += v;
				dWin += cfg.EquTable[k];
			}
			dMean /= n;
			if( dWin <= 0 ) dWin = n;
			for( int k = 0; k < n; k++ )
			{
				double v = rgImag[k];
				if( FftView.CutDc ) v -= dMean;
				rgReal[cfg.RevTable[k]] = v * cfg.EquTable[k];
			}
			for( int k = 0; k < n; k++ ) rgImag[k] = 0;

			//	radix-2 transform

			for( int len = 2; len <= n; len <<= 1 )
			{
				int half = len >> 1, tstep = n / len;
				for( int i = 0; i < n; i += len )
				{
					for( int j = 0; j < half; j++ )
					{
						double wr = cfg.CosTable[j * tstep], wi = -cfg.SinTable[j * tstep];
						int a = i + j, b = a + half;
						double tr = rgReal[b] * wr - rgImag[b] * wi;
						double ti = rgReal[b] * wi + rgImag[b] * wr;
						rgReal[b] = rgReal[a] - tr; rgImag[b] = rgImag[a] - ti;
						rgReal[a] += tr; rgImag[a] += ti;
					}
				}
			}

			//	peak amplitude of each bin, corrected for the window gain, then averaged

			int m = n / 2;
			if( rgDataAvg == null || rgDataAvg.Length != m ) { rgDataAvg = new double[m]; rgDataAvg2 = new double[m]; NAverage = 0; CAverage = 0; }
			int iAvg = FftView.Average.Index;
			int nAvg = iAvg == 2 ? (int)FftView.AverageSize.Value : 0;
			double fExp = iAvg == 3 ? FftView.AverageSize.Value : 0;
			for( int i = 0; i < m; i++ )
			{
				double amp = Math.Sqrt(rgReal[i] * rgReal[i] + rgImag[i] * rgImag[i]) / dWin;
				if( i != 0 ) amp *= 2;
				double p = amp * amp;
				if( iAvg == 1 )
				{
					if( NAverage == 0 || p > rgDataAvg[i] ) rgDataAvg[i] = p;
				}
				else if( iAvg == 2 )
				{
					// Linear: the running mean, over at most the last AverageSize frames (all
					// frames when infinite).
					int c = nAvg > 0 ? Math.Min(NAverage, nAvg - 1) : NAverage;
					rgDataAvg[i] = NAverage == 0 ? p : (rgDataAvg[i] * c + p) / (c + 1);
				}
				else if( iAvg == 3 )
				{
					rgDataAvg[i] = NAverage == 0 ? p : rgDataAvg[i] * fExp + p * (1 - fExp);
				}
				else rgDataAvg[i] = p;
			}
			if( iAvg != 0 )
			{
				NAverage++;
				CAverage = NAverage;
			}

			//	unit

			double vFull = Math.Abs(pChannel.Range.Real) / 2;
			if( vFull <= 0 ) vFull = 1;
			Max = double.MinValue; Mean = 0;
			for( int i = 0; i < m; i++ )
			{
				double amp = Math.Sqrt(Math.Max(0, rgDataAvg[i]));
				double rms = i == 0 ? amp : amp / Math.Sqrt(2);
				double v;
				switch( FftView.DB )
				{
				case 0: v = rms; break;
				case 1: v = 20 * Math.Log10(Math.Max(rms, 1e-12)); break;
				case 2: v = 20 * Math.Log10(Math.Max(rms / 0.775, 1e-12)); break;
				default: v = 20 * Math.Log10(Math.Max(amp / vFull, 1e-12)); break;
				}
				rgData[i] = v;
				Mean += v;
				if( v > Max ) Max = v;
			}
			Mean /= m;
			if( FftView.DB == 0 )
				MaxNice = NiceUp(Max);
			else
				MaxNice = 10 * Math.Ceiling(Max / 10);

			//	strongest local maxima, DC excluded

			iComponentsCount = 0;
			for( int i = 1; i < m; i++ )
			{
				double v = rgData[i];
				if( (i > 1 && rgData[i - 1] > v) || (i < m - 1 && rgData[i + 1] >= v) ) continue;
				int j = iComponentsCount < cntComponents ? iComponentsCount++ : cntComponents;
				if( j == cntComponents )
				{
					if( v <= rgData[rgComponents[cntComponents - 1]] ) continue;
					j = cntComponents - 1;
				}
				while( j > 0 && rgData[rgComponents[j - 1]] < v ) { rgComponents[j] = rgComponents[j - 1]; j--; }
				rgComponents[j] = i;
			}
			Done = true;
		}

		/// <summary>
		/// The smallest 1-2-5 value at or above d.
		/// </summary>
		static double NiceUp(double d)
		{
			if( !(d > 0) ) return 1;
			double p = Math.Pow(10, Math.Floor(Math.Log10(d)));
			double r = d / p;
			return (r <= 1 ? 1 : r <= 2 ? 2 : r <= 5 ? 5 : 10) * p;
		}

		void Cleanup()
		{
			rgData = null; rgDataAvg = null; rgDataAvg2 = null;
			rgReal = null; rgImag = null;
			FftView = null;
			pChannel = null;
		}
	}

	public partial class OOScopeChannelFft
	{
		void Cleanup()
		{
			if( pChannel != null ) pChannel.EventData -= pEventData;
			if( FftView != null ) FftView.EventUpdate -= pEventUpdate;
			BClear();
			if( Comp != null ) { Comp.Dispose(); Comp = null; }
			EventUpdate = null;
			pChannel = null;
			FftView = null;
		}
	}

	public partial class OOScopeChannelHistogram
	{
		void Cleanup()
		{
			if( ViewOn != null ) ViewOn.EventView -= pEventUpdate;
			if( pChannel != null ) pChannel.EventData -= pEventUpdate;
			rgData = null;
			ViewOn = null;
			pChannel = null;
		}
	}
}
