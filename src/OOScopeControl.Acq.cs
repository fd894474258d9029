using System;
using System.Drawing;
using System.Threading;
using static Module1;
namespace Instrumentation
{
	//---------------------------------------------------------------------------
	// The status, settings and AutoSet part of the scope model.
	public unsafe partial class OOScopeControl {

		/// <summary>
		/// The State value follows the ACQ2 order of its presets (Ready, Busy, Armed, Config, Trig,
		/// Auto, Done, Scan, Stop, Error); a change is told to the EventState listeners, which show
		/// the status.
		/// </summary>
		private void GoStatus(ACQ2 acq) {
			if (acqStatus == acq) return;
			acqStatus = acq;
			if (State != null) State.Index = (int)acq;
			SimpleEvent evState = EventState;
			if (evState != null) evState();
		}

		/// <summary>
		/// Only one view's selection is active at a time: activating one deactivates the others.
		/// </summary>
		public void OnEventActivate(object o) {
			OOScopeViewOnSelection pSelection = o as OOScopeViewOnSelection;
			if (pSelection == null || !pSelection.Active || rgView == null) return;
			for (int i = 0; i < rgView.Count; i++) {
				if (rgView[i].pSelection != pSelection) {
					rgView[i].pSelection.Active = false;
				}
			}
		}

		/// <summary>
		/// Reads back what SaveSettings writes. Capture is stopped first, and the channels are
		/// loaded with page 0 selected, as they were saved.
		/// </summary>
		public override void LoadSettings(AppSettings cfg, string szKey) {
			Stop();
			AcqInterval = cfg.Get(szKey + ".acq.timer", 10);
			ScanInterval = cfg.Get(szKey + ".acq.scantimer", 10);
			AutoTimeout = cfg.Get(szKey + ".acq.autotimeout", 2.0);
			DatCfgBuffers.LoadSettings(cfg, szKey);
			for (int i = 0; i < DatCfgBuffers.NCh; i++) {
				DatCfgBuffers[i] = cfg.Get(szKey + ".filters.channel" + i, DatCfgBuffers[i]);
			}
			Pers.LoadSettings(cfg, szKey);
			pDatCfgPages.Index = 0;
			pChannels.SetDatCfg(Selected);
			pChannels.LoadSettings(cfg, szKey);
			if (rgView.Count > 0) {
				PointF pLoc = cfg.Get(szKey + ".view." + rgView[0].Index + ".selection.location", rgView[0].pSelection.pLoc);
				SizeF pSize = cfg.Get(szKey + ".view." + rgView[0].Index + ".selection.size", rgView[0].pSelection.pSize);
				rgView[0].pSelection.SetLocSize(pLoc, pSize);
			}
			pChannels.CfgChange = true;
			CheckDevice();
		}

		/// <summary>
		/// Releases the device if this instance holds it, unhooks the shared events, and frees
		/// the views, the data buffers, the channels and the status blocks.
		/// </summary>
		private void FreeResources() {
			if (tmrAcq != null) {
				tmrAcq.Enabled = false;
				tmrAcq.Tick -= new EventHandler(DoTimerTick);
				tmrAcq.Dispose();
				tmrAcq = null;
			}
			if (frmMain != null) {
				frmMain.GotFocus -= new EventHandler(DoFrmGotFocus);
			}
			if (OOControl.MasterOsc == (object)this) {
				if (IsRunning && OOControl.IsConnected) {
					FDinstOscCfg(1, DatCfgBuffers.pCfg, 0);
				}
				OOControl.MasterOsc = null;
			}
			if (OOControl.MasterLana == (object)this) {
				OOControl.MasterLana = null;
			}
			if (pEventDevice != null) {
				OOControl.EventDevice -= pEventDevice;
				pEventDevice = null;
			}
			if (pEventMaster != null) {
				OOControl.EventMaster -= pEventMaster;
				pEventMaster = null;
			}
			pDatCfg = null;
			if (rgView != null) {
				while (rgView.Count > 0) {
					OOScopeView view = rgView[rgView.Count - 1];
					rgView.RemoveAt(rgView.Count - 1);
					view.Dispose();
				}
				rgView = null;
			}
			// The visible and full view modes own the view ranges they were built on.
			if (ViewVisible != null) { OOScopeViewOn v = ViewVisible.ViewOn; ViewVisible.Dispose(); v.Dispose(); ViewVisible = null; }
			if (ViewFull != null) { OOScopeViewOn v = ViewFull.ViewOn; ViewFull.Dispose(); v.Dispose(); ViewFull = null; }
			if (Pers != null) { Pers.Dispose(); Pers = null; }
			if (pDatCfgPages != null) { pDatCfgPages.Dispose(); pDatCfgPages = null; }
			if (Current != null) { Current.Dispose(); Current = null; }
			if (pChannels != null) {
				pChannels.EventConfig -= new SimpleEvent(OnConfigChange);
				pChannels.SetDatCfg(null);
			}
			if (DatCfgBuffers != null) { DatCfgBuffers.Dispose(); DatCfgBuffers = null; }
			if (pChannels != null) { pChannels.Dispose(); pChannels = null; }
			if (State != null) { State.Dispose(); State = null; }
			if (Sts != null) { delete(Sts); Sts = null; }
			if (LogSts != null) { delete(LogSts); LogSts = null; }
		}

		/*-------------------------------------------------------------------------*/
		/* AutoSet                                                                 */
		/*-------------------------------------------------------------------------*/

		/// <summary>
		/// Sets the time base, the range and offset of the enabled real channels and the trigger
		/// from acquisitions of the present signals: the channels are first opened to their full
		/// range, the time base is stepped by decades until the strongest signal shows between 2
		/// and 40 periods, then each channel is fitted to its peak-to-peak and the trigger is put
		/// on the strongest channel at its middle level, in Auto mode. The scope is left running.
		/// </summary>
		public void AutoSet() {
			int i, iTry;
			int iTrig = -1;
			double sPeriod = double.NaN;
			OOScopeChannelTime pTime = pChannels.ChannelTime;
			double[] rgMin = new double[pChannels.RealChannels.Count];
			double[] rgMax = new double[pChannels.RealChannels.Count];

			if (OOControl.IsNotConnected) return;
			Stop();
			pDatCfgPages.Index = 0;

			for (i = 0; i < pChannels.RealChannels.Count; i++) {
				OOScopeChannel ch = pChannels.RealChannels[i];
				if (!ch.Enabled) continue;
				ch.Range.Value = ch.Range.Max;
				ch.Offset.VValue = 0;
			}
			// The trial captures take no trigger, so a level off the signals costs no waiting.
			if (pChannels.TriggerMode.Preset.Contains(OOScopeValueTriggerMode.szNone)) {
				pChannels.TriggerMode.Text = OOScopeValueTriggerMode.szNone;
			}
			pTime.TimePosition.VValue = 0;

			for (iTry = 0; iTry < 8; iTry++) {
				if (!AutoSetAcquire()) return;
				AutoSetMinMax(rgMin, rgMax);
				// The trigger channel is the enabled channel with the largest swing.
				iTrig = -1;
				for (i = 0; i < rgMin.Length; i++) {
					if (double.IsNaN(rgMin[i])) continue;
					if (iTrig < 0 || rgMax[i] - rgMin[i] > rgMax[iTrig] - rgMin[iTrig]) iTrig = i;
				}
				if (iTrig < 0) break;

				int cCross, idxFirst, idxLast;
				AutoSetCrossings(pChannels.RealChannels[iTrig], rgMin[iTrig], rgMax[iTrig], out cCross, out idxFirst, out idxLast);
				double sBase = pTime.TimeBase.Value;
				if (cCross < 3) {
					// Fewer than two whole periods: a longer time base, up to 1 s/div.
					if (sBase >= 10d) break;
					pTime.TimeBase.Value = Math.Min(10d, sBase * 10d);
					continue;
				}
				sPeriod = (pTime.TimeOf(idxLast) - pTime.TimeOf(idxFirst)) / (cCross - 1);
				if (cCross > 41 && sBase / 10d >= pTime.TimeBase.Min) {
					// Too many periods to measure them well: a shorter time base.
					pTime.TimeBase.Value = sBase / 10d;
					continue;
				}
				break;
			}

			// Each enabled channel is centred and its range fitted to 1.2 times its swing.
			for (i = 0; i < rgMin.Length; i++) {
				if (double.IsNaN(rgMin[i])) continue;
				OOScopeChannel ch = pChannels.RealChannels[i];
				double vSwing = rgMax[i] - rgMin[i];
				double vDiv = Ceil125(Math.Max(vSwing * 1.2, ch.Range.Min) / 10d);
				ch.Range.Value = Math.Min(vDiv * 10d, ch.Range.Max);
				ch.Offset.VValue = -(rgMax[i] + rgMin[i]) / 2d;
			}
			// Two periods on screen.
			if (!double.IsNaN(sPeriod) && sPeriod > 0) {
				pTime.TimeBase.Value = Ceil125(2d * sPeriod / 10d) * 10d;
			}
			if (iTrig >= 0) {
				pChannels.TriggerChannel.Index = iTrig;
				pChannels.TriggerLevel.Value = (rgMax[iTrig] + rgMin[iTrig]) / 2d;
			}
			if (pChannels.TriggerMode.Preset.Contains(OOScopeValueTriggerMode.szAuto)) {
				pChannels.TriggerMode.Text = OOScopeValueTriggerMode.szAuto;
			}
			Run();
		}

		/// <summary>
		/// One single capture, polled here because the window's timer does not run while this
		/// waits. Gives up after the auto timeout plus twice the capture time and a second.
		/// </summary>
		private bool AutoSetAcquire() {
			DateTime tEnd = DateTime.Now.AddSeconds(AutoTimeout + 2d * pChannels.ChannelTime.TimeBase.Value + 1d);
			Single();
			while (IsRunning && DateTime.Now < tEnd) {
				DoState(ACQ.None);
				Thread.Sleep(1);
			}
			if (IsRunning) {
				Stop();
				return false;
			}
			return acqStatus == ACQ2.Done;
		}

		/// <summary>
		/// Minimum and maximum of each enabled real channel over its valid samples; NaN for a
		/// disabled channel or one without data.
		/// </summary>
		private void AutoSetMinMax(double[] rgMin, double[] rgMax) {
			for (int i = 0; i < rgMin.Length; i++) {
				OOScopeChannel ch = pChannels.RealChannels[i];
				int cValid = ch.ValidSamples;
				rgMin[i] = double.NaN;
				rgMax[i] = double.NaN;
				if (ch == null || !ch.Enabled || !ch.IsData || ch.rgData == null || cValid <= 0) continue;
				double vMin = double.MaxValue, vMax = double.MinValue;
				for (int j = 0; j < cValid; j++) {
					double v = ch.rgData[j];
					if (v < vMin) vMin = v;
					if (v > vMax) vMax = v;
				}
				rgMin[i] = vMin;
				rgMax[i] = vMax;
			}
		}

		/// <summary>
		/// Rising crossings of the middle level, with a hysteresis of a fifth of the swing so noise
		/// does not count; gives their number and the sample index of the first and the last.
		/// </summary>
		private void AutoSetCrossings(OOScopeChannel ch, double vMin, double vMax, out int cCross, out int idxFirst, out int idxLast) {
			double vMid = (vMax + vMin) / 2d;
			double vHyst = (vMax - vMin) / 10d;
			bool fLow = false;
			cCross = 0;
			idxFirst = -1;
			idxLast = -1;
			if (vMax - vMin <= 0 || ch.rgData == null) return;
			int cValid = ch.ValidSamples;
			for (int j = 0; j < cValid; j++) {
				double v = ch.rgData[j];
				if (v < vMid - vHyst) {
					fLow = true;
				} else if (fLow && v >= vMid) {
					fLow = false;
					if (idxFirst < 0) idxFirst = j;
					idxLast = j;
					cCross++;
				}
			}
		}

		/// <summary>
		/// The smallest value of the 1-2-5 series at or above d, e.g. 0.3 gives 0.5 and 2 gives 2.
		/// </summary>
		private static double Ceil125(double d) {
			if (!(d > 0)) return d;
			double p = Math.Pow(10, Math.Floor(Math.Log10(d)));
			double m = d / p;
			// A small tolerance keeps exact series values, which the logarithm may round just above.
			if (m <= 1.000001) return p;
			if (m <= 2.000001) return 2 * p;
			if (m <= 5.000001) return 5 * p;
			return 10 * p;
		}
	}
}
