using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation{
	/// <summary>
	/// The measurement loop of OOImpedance: per step wavegen channel 1 drives the reference
	/// resistor and the device under test, scope channel 1 reads the generator side and scope
	/// channel 2 the node between the resistor and the device. Both phasors come from Goertzel;
	/// the ratio over the resistor, H = (V1 - V2) / V1, is stored in Channel0 (FMP 0..4) and
	/// OOImpChannel.DoI turns it into the impedance.
	/// </summary>
	public partial class OOImpedance{
		// 0: configure the step and wait Settle, 1: start the capture, 2: wait for the capture
		private int iPhase;
		private unsafe double* pbuf;
		private int cbuf;

		/* ---------------------------------------------------------------- */

		public bool Running{
			get{
				return fRun;
			}
		}

		/// <summary>
		/// The frequency of step i: across Start..Stop by FreqScale in sweep mode, else the single
		/// Freq (Auto takes the best step DoMeasure found in the last sweep).
		/// </summary>
		public double StepHz(int i) {
			if(Conf.PlotMode.Checked){
				return Conf.X2Hz(i, Steps0, Conf.FreqStart.Value, Conf.FreqStop.Value);
			}
			if(Conf.Freq.Value != Conf.Freq.SpecialValue){
				return Conf.Freq.Value;
			}
			return (hzTarget > 0.0) ? hzTarget : 1000.0;
		}

		private int Steps0{
			get{
				return (int)Conf.Steps.Value;
			}
		}

		/// <summary>
		/// Takes the scope and wavegen channel 1 and starts at step 0. The data of the last run is
		/// kept when the steps are the same, so Average can go on with it.
		/// </summary>
		public unsafe void Run() {
			if(OOControl.StopAll || !OOControl.IsConnected){
				DoEventStatus("Busy");
				return;
			}
			bool fChange;
			fChange = OOControl.MasterOsc != (object)this || OOControl.MasterAwgs[0] != (object)this;
			OOControl.MasterOsc = this;
			OOControl.MasterAwgs[0] = this;
			if(fChange){
				OOControl.DoEventMaster(this);
			}
			int n;
			n = Steps0;
			if(Channel0.FMP[0] == null || Channel0.FMP[0].Length != n || Channel0.FMP[0][0] != StepHz(0)){
				Channel0.Prepare(n);
			}
			Channel0.IStep = 0;
			IBest = -1;
			fRun = true;
			iPhase = 0;
			DoEventStatus("Running");
			tmrRun.Interval = 1;
			tmrRun.Start();
		}

		/// <summary>
		/// Stops the loop and, when this instance owns them, the generator and the scope. The data
		/// stays, so the plot holds the last results.
		/// </summary>
		public unsafe void Stop() {
			bool f;
			f = fRun;
			fRun = false;
			tmrRun.Stop();
			if(f && OOControl.MasterAwgs[0] == (object)this){
				Module1.FDinstAwgCfg(1, 0u, (_CFGAWG*)null, 0);
			}
			if(f && OOControl.MasterOsc == (object)this){
				Module1.FDinstOscCfg(1, (_CFGOSC*)null, 0);
			}
			DoEventStatus("Stop");
		}

		/// <summary>
		/// One tick of the loop. The next tick is timed from the end of this one: Settle after a
		/// new step, Rate between single-frequency records, else at once.
		/// </summary>
		private unsafe void OnTimer(object o, EventArgs e) {
			tmrRun.Stop();
			if(!fRun){
				return;
			}
			if(OOControl.StopAll || !OOControl.IsConnected || OOControl.MasterOsc != (object)this || OOControl.MasterAwgs[0] != (object)this){
				fRun = false;
				DoEventStatus("Busy");
				return;
			}
			int ms;
			ms = 1;
			if(iPhase == 0){
				if(!DoConfig()){
					fRun = false;
					DoEventStatus("Error");
					return;
				}
				DoEventStatus("Config");
				iPhase = 1;
				ms = Math.Max(1, Settle);
			}else if(iPhase == 1){
				if(Module1.FDinstOscCfg(1, pcfgosc, 1) == 0){
					fRun = false;
					DoEventStatus("Error");
					return;
				}
				iPhase = 2;
				ms = 10;
			}else{
				if(Module1.FDinstOscSts(1, pstsosc, pdatosc) == 0){
					fRun = false;
					DoEventStatus("Error");
					return;
				}
				if(pstsosc->state != 2){
					ms = 10;
				}else{
					DoStep();
					iPhase = 0;
					if(!Conf.PlotMode.Checked){
						ms = (int)Math.Max(1.0, Conf.Rate.Value * 1000.0);
					}
				}
			}
			if(fRun){
				tmrRun.Interval = ms;
				tmrRun.Start();
			}
		}

		/// <summary>
		/// Sends the step's frequency, Amplitude and Offset to wavegen channel 1 (started), and a
		/// capture of at least MinPeriod whole periods of it on scope channels 1 and 2 (not started).
		/// </summary>
		private unsafe bool DoConfig() {
			int n;
			n = Steps0;
			if(Channel0.FMP[0] == null || Channel0.FMP[0].Length != n){
				Channel0.Prepare(n);
			}
			int i;
			i = Channel0.IStep;
			double hz;
			hz = StepHz(i);
			// A changed sweep (Start, Stop, Scale, Steps) starts the data again.
			if(Channel0.FMP[0][i] != 0.0 && Channel0.FMP[0][i] != hz && Conf.PlotMode.Checked){
				Channel0.Prepare(n);
			}
			double amp;
			double off;
			amp = Conf.Amplitude.Value;
			off = Conf.Offset.Value;
			if(off == Conf.Offset.SpecialValue){
				off = amp;
			}
			pcfgawg->trigsrc = 0;
			pcfgawg->dRunSec = 0.0;
			pcfgawg->cRepeat = 0;
			pcfgawg->awgenable[1] = 1;
			pcfgawg->waveform[1] = 1;
			pcfgawg->frequency[0] = hz;
			pcfgawg->offset[1] = off;
			pcfgawg->vpp = amp;
			pcfgawg->percentsym = 0.5;
			if(Module1.FDinstAwgCfg(1, 0u, pcfgawg, 1) == 0){
				return false;
			}
			// Sample rate: a division of the scope clock that puts MinPeriod periods in the buffer;
			// the capture is then cut to whole periods.
			int cmax;
			cmax = OOControl.instinfo->cOscBuffer;
			if(cmax <= 0){
				cmax = 8192;
			}
			double hzClock;
			hzClock = OOControl.instinfo->hzOscClock;
			if(hzClock <= 0.0){
				hzClock = 100e6;
			}
			double div;
			div = Math.Max(1.0, Math.Ceiling(hzClock * MinPeriod / (hz * cmax)));
			double fs;
			fs = hzClock / div;
			DataPeriod = (int)Math.Floor(cmax * hz / fs);
			iAcqSamples = Math.Max(16, Math.Min(cmax, (int)Math.Round(DataPeriod * fs / hz)));
			if(pbuf == null || cbuf < 2 * cmax){
				if(pbuf != null){
					Module1.delete(pbuf);
				}
				cbuf = 2 * cmax;
				pbuf = (double*)Module1.@new(8L * cbuf);
			}
			double range;
			range = Math.Max(OOControl.instinfo->RangeMin, 2.2 * (Math.Abs(off) + amp));
			int ch;
			ch = 0;
			while(ch < 4){
				_CFGOSCCH* pc;
				pc = &pcfgosc->rgdc[ch];
				pc->fEn = (byte)((ch < 2) ? 1 : 0);
				pc->vrange = range;
				pc->voffset = 0.0;
				pc->vAttenuant = 1.0;
				ch += 1;
			}
			pcfgosc->hzAcq = fs;
			pcfgosc->trigmode = 1;
			pcfgosc->trigsrcAcq = 0;
			pcfgosc->acqmode = 0;
			pcfgosc->fRecord = 0;
			pcfgosc->sTrig = 0.0;
			pcfgosc->nSamples = iAcqSamples;
			pcfgosc->nAcq = iAcqSamples;
			pdatosc->cChannels = 2;
			pdatosc->cSamples = iAcqSamples;
			pdatosc->cSamplesMinMax = 0;
			pdatosc->rgdc[0].rgddata = pbuf;
			pdatosc->rgdc[1].rgddata = pbuf + cmax;
			return Module1.FDinstOscCfg(1, pcfgosc, 0) != 0;
		}

		/// <summary>
		/// The capture is done: both phasors, the ratio over the reference resistor, the step's
		/// impedance, and on to the next step.
		/// </summary>
		private unsafe void DoStep() {
			int n;
			n = iAcqSamples;
			int k;
			k = 0;
			while(k < 2){
				if(Data[k] == null || Data[k].Length != n){
					Data[k] = new double[n];
				}
				double* p;
				p = pdatosc->rgdc[k].rgddata;
				int j;
				j = 0;
				while(j < n){
					Data[k][j] = p[j];
					j += 1;
				}
				k += 1;
			}
			if(Window == null || Window.Length != n){
				Window = new double[n];
				int j;
				j = 0;
				while(j < n){
					Window[j] = 0.5 - 0.5 * Math.Cos(2.0 * Math.PI * j / n);
					j += 1;
				}
			}
			double[,] g;
			g = Goertzel(1);
			int i;
			i = Channel0.IStep;
			SetStep(Channel0, i, pcfgawg->frequency[0], g[0, 0], g[0, 1], g[1, 0], g[1, 1], Conf.PlotAverage.Checked);
			if(Conf.PlotMode.Checked){
				DoMeasure(i);
			}else if(Conf.TypeAuto.Checked){
				DoAutoType(i, i + 1);
			}
			i += 1;
			if(i > Channel0.CStep){
				Channel0.CStep = Math.Min(i, Channel0.FMP[0].Length);
			}
			if(i >= Channel0.FMP[0].Length){
				i = 0;
				Channel0.CMP += 1;
				if(Conf.PlotMode.Checked && IBest >= 0 && IBest < Channel0.FMP[0].Length){
					hzTarget = Channel0.FMP[0][IBest];
				}
				if(Conf.PlotMode.Checked && Conf.TypeAuto.Checked){
					DoAutoType(0, Channel0.FMP[0].Length);
				}
				if(Conf.fComp != 0 && Conf.RefRes.Comp == null){
					Conf.CompAdd();
				}
				if(Conf.fComp != 0){
					SaveCompesate();
					OnEventConfig();
				}
			}
			Channel0.IStep = i;
			fDoneScale = false;
			DoScale();
			DoEventStatus("Running");
		}

		/// <summary>
		/// Auto type: the kind most of steps i0..i1-1 show by their series values, a resistor
		/// where R outweighs X (phase within 45 degrees), else a capacitor or an inductor by the
		/// reactance's sign (positive for a capacitor in OOImpChannel.ReIm).
		/// </summary>
		private void DoAutoType(int i0, int i1) {
			int[] rg;
			rg = new int[3];
			int i;
			i = i0;
			while(i < i1){
				double r;
				double x;
				r = Channel0.FMP[5][i];
				x = Channel0.FMP[6][i];
				if(Channel0.FMP[0][i] > 0.0 && !double.IsNaN(r) && !double.IsNaN(x)){
					rg[(Math.Abs(r) >= Math.Abs(x)) ? 0 : ((x > 0.0) ? 1 : 2)] += 1;
				}
				i += 1;
			}
			int t;
			t = (rg[1] > rg[0]) ? 1 : 0;
			if(rg[2] > rg[t]){
				t = 2;
			}
			if(rg[t] > 0 && Conf.TypeImp.Index != t){
				Conf.TypeImp.Index = t;
			}
		}

		/// <summary>
		/// Stores step i of c from the generator phasor (re1, im1) and the device phasor (re2,
		/// im2): H = (V1 - V2) / V1 as gain, phase, real and imaginary part. With fAverage a step
		/// already measured at the same frequency is averaged over the sweeps (CMP).
		/// </summary>
		public static void SetStep(OOImpChannel c, int i, double hz, double re1, double im1, double re2, double im2, bool fAverage) {
			double b;
			b = re1 * re1 + im1 * im1;
			double re;
			double im;
			re = ((re1 - re2) * re1 + (im1 - im2) * im1) / b;
			im = ((im1 - im2) * re1 - (re1 - re2) * im1) / b;
			if(fAverage && c.CMP > 0 && c.FMP[0][i] == hz){
				re = (c.FMP[3][i] * c.CMP + re) / (c.CMP + 1);
				im = (c.FMP[4][i] * c.CMP + im) / (c.CMP + 1);
			}
			c.FMP[0][i] = hz;
			c.FMP[1][i] = Math.Sqrt(re * re + im * im);
			c.FMP[2][i] = Math.Atan2(im, re);
			c.FMP[3][i] = re;
			c.FMP[4][i] = im;
			c.DoI(i);
		}

		/* ---------------------------------------------------------------- */

		/// <summary>
		/// A setting changed: the reference resistor's compensation follows its value, the live
		/// steps are worked out again (resistor, compensation, series or parallel, type), the
		/// snapshots keep their impedance and only show it by the new type.
		/// </summary>
		public void OnEventConfig() {
			Conf.RefRes.CompUpdate();
			int k;
			k = 0;
			while(Channel0.FMP[0] != null && k < Channel0.FMP[0].Length){
				if(Channel0.FMP[0][k] > 0.0){
					Channel0.DoI(k);
				}
				k += 1;
			}
			int i;
			i = 1;
			while(i < Channel.Count){
				Channel[i].OnEventCompute();
				i += 1;
			}
			fDoneScale = false;
			DoScale();
			raise_EventConfig();
		}

		/// <summary>
		/// A scale changed: the views draw again. (DoScale's own scale changes come here too,
		/// so it is not run from here.)
		/// </summary>
		public void OnEventView() {
			raise_EventConfig();
		}

		/// <summary>
		/// Works out which preset theme the current colours match, as the other instruments do.
		/// </summary>
		public void DoEventColor() {
			if(fMyTheme){
				return;
			}
			int i;
			i = 0;
			while(i < 5){
				if(DrawBack.Color == rgColorTheme[i, 0] && DrawText.Color == rgColorTheme[i, 1] && DrawAxis.Color == rgColorTheme[i, 2] && Conf.Draws[0].Color == rgColorTheme[i, 3] && Conf.Draws[1].Color == rgColorTheme[i, 4] && Conf.Draws[3].Color == rgColorTheme[i, 5] && Conf.Draws[2].Color == rgColorTheme[i, 6]){
					iColorTheme = (TColorTheme)i;
					raise_EventConfig();
					return;
				}
				i += 1;
			}
			iColorTheme = TColorTheme.Custom;
			raise_EventConfig();
		}

		/// <summary>
		/// Another instrument took the scope or wavegen channel 1: the loop stops and shows Busy.
		/// </summary>
		public void OnEventMaster(object o) {
			if(o == this){
				return;
			}
			if(fRun && (OOControl.MasterOsc != (object)this || OOControl.MasterAwgs[0] != (object)this)){
				fRun = false;
				tmrRun.Stop();
				DoEventStatus("Busy");
			}
		}

		public void OnEventDevice() {
			if(!OOControl.IsConnected && fRun){
				Stop();
			}
			raise_EventStatus();
		}

		public void DoEventStatus(string sz) {
			State.Text = sz;
			raise_EventStatus();
		}

		/// <summary>
		/// Releases what the constructor took: the timer, the device and master events, the blocks
		/// and the capture buffer.
		/// </summary>
		private unsafe void ReleaseResources() {
			if(tmrRun != null){
				Stop();
				tmrRun.Tick -= new EventHandler(OnTimer);
				tmrRun.Dispose();
				tmrRun = null;
			}
			if(OOControl.MasterOsc == (object)this){
				OOControl.MasterOsc = null;
			}
			if(OOControl.MasterAwgs[0] == (object)this){
				OOControl.MasterAwgs[0] = null;
			}
			OOControl.EventMaster -= pEventMaster;
			OOControl.EventDevice -= pEventDevice;
			DrawBack.EventColor -= pEventColor;
			DrawText.EventColor -= pEventColor;
			DrawAxis.EventColor -= pEventColor;
			if(pbuf != null){
				Module1.delete(pbuf);
				pbuf = null;
			}
			Module1.delete(pcfgawg);
			Module1.delete(pstsawg);
			Module1.delete(pstsosc);
			Module1.delete(pcfgosc);
			Module1.delete(pdatosc);
			pcfgawg = null;
			pstsawg = null;
			pstsosc = null;
			pcfgosc = null;
			pdatosc = null;
		}
	}
}
