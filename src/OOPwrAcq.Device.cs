using System;
using System.Windows.Forms;
using System.Drawing;

namespace Instrumentation {

	/// <summary>
	/// Indexes of the supply window's channels in OOPwrAcq.Draw, the same order as the device's
	/// power table (instinfo->pwrinfo): Vcc, VP+, VP-, the two references, then the voltmeters.
	/// </summary>
	public enum ADDraws {
		AdjD = 0,
		AdjP = 1,
		AdjN = 2,
		AdjRef1 = 3,
		AdjRef2 = 4,
		Vmtr1 = 5,
		Vmtr2 = 6,
		Vmtr3 = 7,
		Vmtr4 = 8,
	}

	/// <summary>
	/// Channel indexes of the device's power table read by OOPwrValue/OOPwrValue2/OOPwrChannel.
	/// </summary>
	public enum ADParam {
		Vcc = 0,
		VPP = 1,
		VPN = 2,
		Ref1 = 3,
		Ref2 = 4,
		Vmtr1 = 5,
		Vmtr2 = 6,
		Vmtr3 = 7,
		Vmtr4 = 8,
	}

	/// <summary>
	/// The engine part of the supplies: the configuration sent to the device, the status read
	/// from it at each acquisition tick, and the ownership of VP+/VP- shared with wavegen
	/// channels 3 and 4 (OOControl.MasterAwgs[2/3]).
	/// </summary>
	public partial class OOPwrAcq {

		private int iAcqInterval = 1000;

		/* ---------------------------------------------------------------- */
		// acquisition
		/* ---------------------------------------------------------------- */

		/// <summary>
		/// Acquisition interval in milliseconds, 100 to 10000.
		/// </summary>
		public int AcqInterval {
			get {
				return iAcqInterval;
			}
			set {
				if(value < 100) value = 100;
				if(value > 10000) value = 10000;
				if(value == iAcqInterval) return;
				iAcqInterval = value;
				if(tmrAcq != null) tmrAcq.Interval = value;
				// The plots size their history from the interval.
				raise_EventConfig();
			}
		}

		/// <summary>
		/// Reads the readings of every supply and voltmeter into pstspwr, which the OOPwrRead
		/// script readings and the readouts point into.
		/// </summary>
		private unsafe void tmrAcq_Tick(object sender, EventArgs e) {
			if(OOControl.StopAll || OOControl.IsNotConnected) {
				iPwrSts = TPwrSts.Stop;
				return;
			}
			if(Module1.FDinstPwrSts(1, pstspwr) == 0) {
				iPwrSts = TPwrSts.Error;
			}
			else {
				iPwrSts = Run.Checked ? TPwrSts.Run : TPwrSts.Stop;
			}
			raise_EventAcq();
		}

		private void OnEventRun() {
			if(tmrAcq != null) tmrAcq.Enabled = Run.Checked;
			iPwrSts = Run.Checked ? TPwrSts.Run : TPwrSts.Stop;
		}

		/* ---------------------------------------------------------------- */
		// configuration
		/* ---------------------------------------------------------------- */

		/// <summary>
		/// A setting changed: the configuration goes to the device after 100 ms, so a run of
		/// changes (a dragged track bar) is sent once. Without a form it goes at once.
		/// </summary>
		private void OnEventConfig() {
			if(tmrCfg != null) {
				tmrCfg.Stop();
				tmrCfg.Start();
			}
			else {
				DoConfig();
			}
		}

		/// <summary>
		/// VP+ and VP- are shared with wavegen channels 3 and 4: switching one on takes it over,
		/// switching it off gives it back.
		/// </summary>
		private void OnEventConfigOn() {
			Claim(2, AdjPOn);
			Claim(3, AdjNOn);
			OnEventConfig();
		}

		private void Claim(int ch, OOLogic on) {
			if(on.Checked && OOControl.MasterAwgs[ch] != this) {
				OOControl.MasterAwgs[ch] = this;
				OOControl.DoEventMaster(this);
			}
			else if(!on.Checked && !on.Indeterminate && OOControl.MasterAwgs[ch] == this) {
				OOControl.MasterAwgs[ch] = null;
				OOControl.DoEventMaster(this);
			}
		}

		/// <summary>
		/// Vcc is 3.3 V when Adj533V is on, else 5 V; AdjDV follows it.
		/// </summary>
		private void OnEventConfigAdj533V() {
			AdjDV.Value = Adj533V.Checked ? 3.3 : 5;
			OnEventConfig();
		}

		/// <summary>
		/// Another instrument took VP+ or VP-: its switch shows Busy, and the window sends its
		/// configuration again.
		/// </summary>
		private void OnEventMaster(object o) {
			if(o == this) return;
			if(OOControl.MasterAwgs[2] != null && OOControl.MasterAwgs[2] != this && AdjPOn.Checked) AdjPOn.Indeterminate = true;
			if(OOControl.MasterAwgs[3] != null && OOControl.MasterAwgs[3] != this && AdjNOn.Checked) AdjNOn.Indeterminate = true;
			if(!OOControl.StopAll && wrk == null) OnEventConfig();
		}

		private void tmrCfg_Tick(object sender, EventArgs e) {
			tmrCfg.Stop();
			DoConfig();
		}

		/// <summary>
		/// Writes every supply's enable, voltage (Vcc's from Adj533V) and current limit (nodes 0, 1, 2 of the device's
		/// power table, in its channel order) and the master enable, and sends them.
		/// </summary>
		private unsafe void DoConfig() {
			if(pcfgpwr == null) return;
			SetNode((int)ADParam.Vcc, AdjDOn.Checked, Adj533V.Checked ? 3.3 : 5, AdjDA.Value);
			SetNode((int)ADParam.VPP, AdjPOn.Checked && OOControl.MasterAwgs[2] == this, AdjPV.Value, AdjPA.Value);
			SetNode((int)ADParam.VPN, AdjNOn.Checked && OOControl.MasterAwgs[3] == this, AdjNV.Value, AdjNA.Value);
			SetNode((int)ADParam.Ref1, Ref1On.Checked, Ref1.Value, 0);
			SetNode((int)ADParam.Ref2, Ref2On.Checked, Ref2.Value, 0);
			pcfgpwr->fMaster = (byte)(AdjOn.Checked ? 1 : 0);
			if(!OOControl.StopAll && !OOControl.IsNotConnected) {
				if(Module1.FDinstPwrCfg(1, pcfgpwr) == 0) iPwrSts = TPwrSts.Error;
			}
			raise_EventConfig();
		}

		private unsafe void SetNode(int ch, bool fOn, double v, double a) {
			pcfgpwr->rgdSet[ch * 16 + 0] = fOn ? 1 : 0;
			pcfgpwr->rgdSet[ch * 16 + 1] = v;
			pcfgpwr->rgdSet[ch * 16 + 2] = a;
		}

		/// <summary>
		/// Follows the connected device: the voltage and current ranges of VP+ and VP- come from
		/// its power table, and the window's configuration is sent again (a script's model sends
		/// its own with its commands).
		/// </summary>
		public unsafe void CheckDevice() {
			if(!OOControl.IsNotConnected && OOControl.instinfo != null) {
				_INSTINFO* pi = OOControl.instinfo;
				if(pi->cPwr > (int)ADParam.VPN) {
					_PWRINFONODE* n = &pi->pwrinfo[(int)ADParam.VPP].node[1];
					AdjPV.MinMax(n->Min, n->Max, 0.01);
					n = &pi->pwrinfo[(int)ADParam.VPP].node[2];
					AdjPA.MinMax(n->Min, n->Max, 0.01);
					n = &pi->pwrinfo[(int)ADParam.VPN].node[1];
					AdjNV.MinMax(n->Min, n->Max, 0.01);
					n = &pi->pwrinfo[(int)ADParam.VPN].node[2];
					AdjNA.MinMax(n->Min, n->Max, 0.01);
				}
			}
			if(AdjPOn.Checked && OOControl.MasterAwgs[2] == null) OOControl.MasterAwgs[2] = this;
			if(AdjNOn.Checked && OOControl.MasterAwgs[3] == null) OOControl.MasterAwgs[3] = this;
			if(wrk == null) OnEventConfig();
		}

		/* ---------------------------------------------------------------- */
		// colours
		/* ---------------------------------------------------------------- */

		/// <summary>
		/// Themes 0 to 4 copy their row of rgColorTheme into the drawers; Custom keeps the colours.
		/// </summary>
		private void SetColorTheme(TPwrColorTheme value) {
			if(DrawStyle == null) return;
			iColorTheme = value;
			int n = (int)value;
			if(n >= 0 && n < 5) {
				fMyTheme = true;
				DrawBack.Color = rgColorTheme[n, 0];
				DrawText.Color = rgColorTheme[n, 1];
				DrawAxis.Color = rgColorTheme[n, 2];
				for(int ch = 0; ch < Draw.Length; ch++) {
					Draw[ch].Color = rgColorTheme[n, ch + 3];
				}
				fMyTheme = false;
			}
			OnEventColor();
			DrawStyle.DoEventStyle();
		}

		/// <summary>
		/// A colour changed: the theme is the row that matches every colour, else Custom.
		/// </summary>
		private void OnEventColor() {
			if(DrawStyle == null || fMyTheme) return;
			for(int i = 0; i < 5; i++) {
				bool f = DrawBack.Color == rgColorTheme[i, 0] && DrawText.Color == rgColorTheme[i, 1] && DrawAxis.Color == rgColorTheme[i, 2];
				for(int ch = 0; f && ch < Draw.Length; ch++) {
					f = Draw[ch].Color == rgColorTheme[i, ch + 3];
				}
				if(f) {
					iColorTheme = (TPwrColorTheme)i;
					raise_EventColor();
					return;
				}
			}
			iColorTheme = TPwrColorTheme.Custom;
			raise_EventColor();
		}

		/* ---------------------------------------------------------------- */
		// release
		/* ---------------------------------------------------------------- */

		/// <summary>
		/// Stops the timers, gives VP+/VP- back and leaves the device events. The pstspwr block
		/// stays: the OOPwrRead readings point into it.
		/// </summary>
		private void ReleaseResources() {
			if(tmrAcq != null) {
				tmrAcq.Stop();
				tmrAcq.Dispose();
				tmrAcq = null;
			}
			if(tmrCfg != null) {
				tmrCfg.Stop();
				tmrCfg.Dispose();
				tmrCfg = null;
			}
			if(EventDevice != null) {
				OOControl.EventDevice -= EventDevice;
				EventDevice = null;
			}
			if(EventMaster != null) {
				OOControl.EventMaster -= EventMaster;
				EventMaster = null;
			}
			for(int ch = 2; ch < 4; ch++) {
				if(OOControl.MasterAwgs[ch] == this) {
					OOControl.MasterAwgs[ch] = null;
					OOControl.DoEventMaster(this);
				}
			}
		}
	}
}
