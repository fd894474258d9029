/*
 * Runs an oscilloscope, optionally paired with the logic analyzer, as a polled state machine over
 * unmanaged status and configuration blocks that it reads and patches at fixed byte offsets. The
 * constructor builds the channels, views, data buffers and a timer, then registers the object and
 * its Run, Stop, Wait and State commands with the OOBat layer. Each timer tick calls
 * DoState(ACQ.None). That call reads device status, updates acqStatus, moves finished captures
 * into persistence and, on a start or a config change, prepares the next buffer's configuration
 * and sends it. DoState touches the device only while this instance holds OOControl.MasterOsc (and
 * MasterLana when logic is used) and StopAll is clear, so Single, Run and OnConfigChange claim
 * those roles first. Shared state is acqState, pDatCfg and pChannels.CfgChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Drawing.Drawing2D;
using static Module1;
namespace Instrumentation
{
	//---------------------------------------------------------------------------
	public unsafe partial class OOScopeControl: OOBat {
		// structure sizes and version
		private const int STSOSC_SIZE = 329;
		/// <summary>
		/// Sizes are stamped into the cb field of each block, and CFGLOG_SIZE is also the byte
		/// count cleared and copied for a logic configuration.
		/// </summary>
		private const int STSLOG_SIZE = 31;
		private const int CFGLOG_SIZE = 69;
		private const int CFG_VERSION = 2;

		// oscilloscope status
		private const int STSOSC_STATE = 8;
		private const int STSOSC_AUTO = 29;

		// logic analyzer status
		private const int STSLOG_AUTO = 9;
		private const int STSLOG_SIO_PINS = 19;
		private const int STSLOG_SIO = 23;
		private const int STSLOG_SIO_CHANGE = 27;

		// oscilloscope configuration
		private const int CFGOSC_CHANNELS = 8;
		/// <summary>
		/// Channel blocks are CFGOSC_CHANNEL_SIZE bytes each, starting at CFGOSC_CHANNELS, and
		/// CHANNEL_RANGE and CHANNEL_OFFSET are relative to a block. For example, channel 1's
		/// offset double sits at 8 + 69 + 16 = 93.
		/// </summary>
		private const int CFGOSC_CHANNEL_SIZE = 69;
		private const int CHANNEL_RANGE = 8;
		private const int CHANNEL_OFFSET = 16;
		private const int CFGOSC_FREQUENCY = 284;
		private const int CFGOSC_TRIG_TYPE = 292;
		private const int CFGOSC_TRIG_SRC = 293;
		private const int CFGOSC_ACQ_MODE = 294;
		private const int CFGOSC_TRIG_POS = 298;
		private const int CFGOSC_AUTO_TIMEOUT = 314;
		private const int CFGOSC_BUFFER = 322;
		private const int CFGOSC_TRIG_CHANNEL = 338;
		private const int CFGOSC_TRIG_COND = 350;
		private const int CFGOSC_TRIG_LOW = 354;
		private const int CFGOSC_TRIG_HIGH = 362;
		private const int CFGOSC_RECORD = 382;
		private const int CFGOSC_TRIG_HYST = 386;
		private const int CFGOSC_TRIG_LEVEL = 394;
		private const int CFGOSC_TRIG_ONESIDED = 402;

		// logic analyzer configuration
		private const int CFGLOG_TRIG_SRC = 8;
		private const int CFGLOG_OSC_TRIG_SRC = 9;
		private const int CFGLOG_DIVIDER = 10;
		private const int CFGLOG_TRIG_POS = 18;
		private const int CFGLOG_CLOCK_SRC = 26;
		private const int CFGLOG_AUTO_TIMEOUT = 31;
		private const int CFGLOG_BUFFER = 39;
		private const int CFGLOG_FLAGS = 43;
		private const int CFGLOG_ACQ_MODE = 44;
		private const int CFGLOG_TRIG_TYPE = 48;
		private const int CFGLOG_TRIG_RISE = 49;
		private const int CFGLOG_TRIG_FALL = 53;
		private const int CFGLOG_TRIG_LOW = 57;
		private const int CFGLOG_TRIG_HIGH = 61;
		private const int CFGLOG_HOLDOFF = 65;

		// logic analyzer data
		private const int DATLOG_BUFFER = 49;

		// instrument information
		private const int INFO_OSC_CHANNELS = 0;
		/// <summary>
		/// Offsets into the byte block at OOControl.instinfo. CheckBuffer and DoState read a byte,
		/// an int or a double at these positions.
		/// </summary>
		private const int INFO_LOG_PINS = 4;
		private const int INFO_OSC_BUFFER = 11;
		private const int INFO_OSC_BUFFER2 = 16;
		private const int INFO_OSC_CLOCK = 21;
		private const int INFO_LOG_BUFFER = 22224;
		private const int INFO_LOG_CLOCK = 22228;

		/// <summary>
		/// Filled by FDinstOscSts on every poll, and DoState reads its state byte and auto flag by
		/// offset.
		/// </summary>
		public _STSOSC* Sts;
		public _STSLOG* LogSts;
		/// <summary>
		/// Set through GoState, which raises EventState on change. The exception is a config change
		/// that switches the scan mode, which writes None directly so the same call restarts
		/// acquisition.
		/// </summary>
		public ACQ acqState;
		public ACQ2 acqStatus;
		public OOScopeDatCfgBuffers DatCfgBuffers;
		public BindingList<OOScopeView> rgView;
		public OOScopeDatCfgPages pDatCfgPages;
		public OOScopeChannels pChannels;
		public Form frmMain;
		public HelpHover helpHover;
		public OOValue State;
		public OOBatWrk wrk;
		public OOScopePers Pers;
		public OOScopeCurrent Current;
		/// <summary>
		/// Grows by the timer interval in milliseconds on each poll that finds the device armed
		/// while running, and is reset to 0 on a trigger or a config change.
		/// </summary>
		public int WarningNoTrigger;
		private string szLastData;
		private double iAutoTimeout;
		private int iAcqInterval;
		private int iScanInterval;
		private System.Windows.Forms.Timer tmrAcq;
		private OOScopeViewMode ViewFull;
		private OOScopeViewMode ViewVisible;
		private SimpleEvent pEventDevice;
		private SimpleEventObject pEventMaster;
		/// <summary>
		/// The buffer the device is currently filling, or null when nothing is pending. While the
		/// config is unchanged it is passed as the data target of the status read.
		/// </summary>
		private OOScopeDatCfg pDatCfg;

		public event SimpleEvent EventState;
		public event SimpleEvent EventStatus;

		/// <summary>
		/// If any step throws, fSuccess stays false and the finally block disposes the base object.
		/// </summary>
		public OOScopeControl(Form frm, OOBatWrk wrk) {
			bool fSuccess = false;
			try {
				this.wrk = wrk;
				frmMain = frm;

				// Each status block is zeroed and then stamped with its size and version before
				// any device call uses it.
				Sts = (_STSOSC*) malloc(STSOSC_SIZE);
				memset(Sts, 0, STSOSC_SIZE); 
				Sts->cb = STSOSC_SIZE;
				Sts->ver = CFG_VERSION;

				LogSts = (_STSLOG*) malloc(STSLOG_SIZE);
				memset(LogSts, 0, STSLOG_SIZE); 
				LogSts->cb = STSLOG_SIZE;
				LogSts->ver = CFG_VERSION;

				pChannels = new OOScopeChannels(frm, 4, wrk);
				ViewFull = new OOScopeViewMode(pChannels, 
					new OOScopeViewOnFull(pChannels.ChannelTime, null));
				ViewVisible = new OOScopeViewMode(pChannels, new OOScopeViewOnVisible(
					(OOScopeViewOnFull) ViewFull.ViewOn,
					new OODigView(pChannels.IntChannels, 0)));
				rgView = new BindingList<OOScopeView>();

				DatCfgBuffers = new OOScopeDatCfgBuffers(pChannels, 2, 4, 0);
				pDatCfgPages = new OOScopeDatCfgPages(DatCfgBuffers);
				Pers = new OOScopePers();
				
				iAcqInterval = 10;
				iScanInterval = 10;
				// Polling exists only when a form is given, and the first interval is 1000 ms.
				// DoState sets AcqInterval or ScanInterval once an acquisition starts.
				if (frmMain != null) {
					tmrAcq = new System.Windows.Forms.Timer();
					tmrAcq.Interval = 1000;
					tmrAcq.Enabled = true;
					tmrAcq.Tick += new EventHandler(DoTimerTick);
				}
				if (frmMain != null) {
					frmMain.GotFocus += new EventHandler(DoFrmGotFocus);
				}
				State = new OOValue(); 
				State.ReadOnly = true;
				State.Name = "State";
				State.LName = State.Name;
				State.PresetAdd("Ready");
				State.PresetAdd("Busy");
				State.PresetAdd("Armed");
				State.PresetAdd("Config");
				State.PresetAdd("Trig");
				State.PresetAdd("Auto");
				State.PresetAdd("Done");
				State.PresetAdd("Scan");
				State.PresetAdd("Stop");
				State.PresetAdd("Error");
			
				// Current wraps the same Sts block, so it sees each status read in place.
				Current = new OOScopeCurrent(Sts);
				pEventDevice = new SimpleEvent(CheckDevice);
				OOControl.EventDevice += pEventDevice;
				pEventMaster = new SimpleEventObject(OnEventMaster);
				OOControl.EventMaster += pEventMaster;
				pChannels.EventConfig += new SimpleEvent(OnConfigChange);
				// Runs once now so the buffers and channels match whatever device is already
				// connected.
				CheckDevice();
				
				// First poll. If another control holds the master roles, this only sets the status
				// to Busy.
				DoState(ACQ.None);

						// default single view
				NewView();

				// Registers the name, alias, child objects and command names that get_Text
				// answers.
				Name = "Oscilloscope";
				LName = Name;
				Alias = "Scope";
				BAdd(pChannels);
				BAdd(pChannels.ChannelTime);
				BAdd(pChannels.Trigger);
				BAdd(Current);
				BAdd(ViewVisible.whatData);
				BAdd(ViewVisible.whatMeasure);
				BAdd(ViewVisible.whatSpectrum);
				BAdd(ViewVisible.whatHistogram);
				BAddCmd("Run");
				BAddCmd("Stop");
				BAddCmd("Wait");
				BAddCmd("State");
				fSuccess = true;
			} finally {
				if (!fSuccess) base.Dispose(true);
			}
		}

		private void DoFrmGotFocus(object o, EventArgs e) {
		}

		/// <summary>
		/// Only a change made by another control matters, and then this one just redraws.
		/// </summary>
		public void OnEventMaster(object o) {
			if (o != this) {
				pChannels.DoEventPlot();
			}
		}

		/// <summary>
		/// Marks the config as changed so the next DoState sends a fresh one. Buffers are resized
		/// only while idle and with no presets loaded.
		/// </summary>
		public void CheckDevice() {
			if (DatCfgBuffers == null) return;
			if (OOControl.IsNotConnected) {
				pChannels.DoEventPlot();
				return;
			}
			pChannels.CfgChange = true;
			if (!IsRunning && DatCfgBuffers.Preset.Count == 0) {
				CheckBuffer();
			}
			Current.CheckDevice();
			pChannels.SetDatCfg(Selected);
			pChannels.DoEventDevice();
			pChannels.DoEventPlot();
		}

		/// <summary>
		/// Sizes the buffers from the device info block and returns early when the channel count
		/// byte is zero. With a shared clock the buffer is the smaller of the scope and logic
		/// sizes, halved for digital noise. For example, scope 8192, logic 4096 and noise give
		/// cBuffer 4096 and cSamples 2048, and a second scope size of 16384 scales to 2048 * 16384
		/// / 8192 = 4096.
		/// </summary>
		public void CheckBuffer() {
			byte* info = (byte*) OOControl.instinfo;
			if (info[INFO_OSC_CHANNELS] == 0) return;
			if (pChannels.UseLog && pChannels.LogUseScopeClock) {
				int cBuffer = Math.Min(*(int*)(info + INFO_OSC_BUFFER), *(int*)(info + INFO_LOG_BUFFER));
				int cDiv = pChannels.DigitalNoise ? 2 : 1;
				int cSamples = cBuffer / cDiv;
				DatCfgBuffers.Config(info[INFO_OSC_CHANNELS], cSamples,
					(int)((uint)(cSamples * *(int*)(info + INFO_OSC_BUFFER2)) / (uint)(*(int*)(info + INFO_OSC_BUFFER))),
					cBuffer);
			} else {
				DatCfgBuffers.Config(info[INFO_OSC_CHANNELS], *(int*)(info + INFO_OSC_BUFFER),
					*(int*)(info + INFO_OSC_BUFFER2), *(int*)(info + INFO_LOG_BUFFER));
			}
		}

		/// <summary>
		/// Hooks activation of the new view's selection to OnEventActivate before returning it.
		/// </summary>
		public OOScopeView NewView(int idx) {
			OOScopeView view = new OOScopeView(ViewFull, ViewVisible, idx);
			rgView.Add(view);
			view.pSelection.EventActivate += new SimpleEventObject(OnEventActivate);
			return view;
		}

		/// <summary>
		/// Finds the smallest index no view uses, restarting the scan on each match. For indexes
		/// {0,2,1}, idx climbs 0 to 1 to 2 to 3 and returns 3.
		/// </summary>
		public OOScopeView NewView() {
			int idx = 0;
			int i = 0;
			while (i < rgView.Count) {
				if (rgView[i].Index == idx) {
					idx++;
					i = 0;
				} else {
					i++;
				}
			}
			return NewView(idx);
		}

		public void DelView(OOScopeView o) {
			if (rgView != null) {
				rgView.Remove(o);
			}
		}

		/// <summary>
		/// Stops acquisition first. Page index 0 is forced while the channels save, then restored,
		/// so channel settings come from the first page. Only the first view's selection is stored,
		/// which relies on the view the constructor creates.
		/// </summary>
		public override void SaveSettings(AppSettings cfg, string szKey) {
			Stop();
			cfg.Set(szKey + ".acq.timer", AcqInterval);
			cfg.Set(szKey + ".acq.scantimer", ScanInterval);
			cfg.Set(szKey + ".acq.autotimeout", AutoTimeout);
			for (int i = 0; i < DatCfgBuffers.NCh; i++) {
				cfg.Set(szKey + ".filters.channel" + i, DatCfgBuffers[i]);
			}
			DatCfgBuffers.SaveSettings(cfg, szKey);
			pDatCfgPages.SaveSettings(cfg, szKey);
			Pers.SaveSettings(cfg, szKey);
			int idxPage = pDatCfgPages.Index;
			pDatCfgPages.Index = 0;
			pChannels.SaveSettings(cfg, szKey);
			pDatCfgPages.Index = idxPage;
			cfg.Set(szKey + ".view." + rgView[0].Index + ".selection.location", rgView[0].pSelection.pLoc);
			cfg.Set(szKey + ".view." + rgView[0].Index + ".selection.size", rgView[0].pSelection.pSize);
			Utils.frmLoader.AddLog(", persistence" + Environment.NewLine);
		}

		/// <summary>
		/// A page selection, when present, takes precedence over the buffer selection.
		/// </summary>
		public OOScopeDatCfg Selected {
			get {
				if (pDatCfgPages.Selected == null) {
					return DatCfgBuffers.Selected;
				}
				return pDatCfgPages.Selected;
			}
		}

		/// <summary>
		/// Claims the scope role, and the logic role when logic is used. EventMaster is raised only
		/// if ownership changed, so other controls redraw once.
		/// </summary>
		public void Single() {
			bool fChange = OOControl.MasterOsc != (object)this || (pChannels.UseLog && OOControl.MasterLana != (object)this);
			OOControl.MasterOsc = this;
			if (pChannels.UseLog) {
				OOControl.MasterLana = this;
			}
			if (fChange) {
				OOControl.DoEventMaster(this);
			}
			DoState(ACQ.Single);
		}

		/// <summary>
		/// An acquisition already running is stopped first, so the repeated start rebuilds and
		/// resends its configuration.
		/// </summary>
		public void Run() {
			bool fChange = OOControl.MasterOsc != (object)this || (pChannels.UseLog && OOControl.MasterLana != (object)this);
			OOControl.MasterOsc = this;
			if (pChannels.UseLog) {
				OOControl.MasterLana = this;
			}
			if (fChange) {
				OOControl.DoEventMaster(this);
			}
			if (IsRunning) {
				DoState(ACQ.Stop);
			}
			DoState(ACQ.Repeated);
		}

		public void Stop() {
			if (IsRunning) {
				DoState(ACQ.Stop);
			}
		}

		public bool IsRunning {
			get {
				return acqState != ACQ.None && acqState != ACQ.Stop;
			}
		}

		public void DoTimerTick(object o, EventArgs e) {
			// The next tick counts from the end of this one: Mono fires an overdue timer before
			// the window's other events, so a poll longer than the interval kept it from painting.
			tmrAcq.Stop();
			try {
				DoState(ACQ.None);
			} finally {
				if (tmrAcq != null) tmrAcq.Start();
			}
		}

		/// <summary>
		/// Claims only free master roles, except that a running control using logic takes the logic
		/// role from another. Status becomes Busy when it still lacks a role or StopAll is set, and
		/// Ready when it owns both and is idle.
		/// </summary>
		public void OnConfigChange() {
			if (pEventDevice == null) return;
			if (OOControl.MasterOsc == null) {
				OOControl.MasterOsc = this;
			}
			if (OOControl.MasterLana == null && pChannels.UseLog) {
				OOControl.MasterLana = this;
			}
			if (pChannels.UseLog && IsRunning && OOControl.MasterLana != (object)this) {
				OOControl.MasterLana = this;
			}
			if (OOControl.StopAll || OOControl.MasterOsc != (object)this || (pChannels.UseLog && OOControl.MasterLana != (object)this)) {
				GoStatus(ACQ2.Busy);
			} else if (!IsRunning) {
				GoStatus(ACQ2.Ready);
			}
		}

		public void DoState(ACQ acq) {
			// Without ownership, or under StopAll, the device is left alone and the state drops to
			// None.
			if (OOControl.MasterOsc != (object)this || OOControl.StopAll || (pChannels.UseLog && OOControl.MasterLana != (object)this)) {
				GoState(ACQ.None);
				GoStatus(ACQ2.Busy);
				return;
			}
			byte* info = (byte*) OOControl.instinfo;
			byte* sts = (byte*) Sts;
			byte* logSts = (byte*) LogSts;

			if (acq == ACQ.None) {
				// Captured data is read into pDatCfg only while the config is unchanged, because a
				// pending config change discards that buffer.
				_DATOSC* pDat = (pDatCfg != null && !pChannels.CfgChange) ? pDatCfg.pDat : null;
				if (FDinstOscSts(1, Sts, pDat) == 0) {
					GoState(ACQ.Stop);
					GoStatus(ACQ2.Error);
					return;
				}
				SimpleEvent evStatus = EventStatus;
				if (evStatus != null) evStatus();

				// When idle with a pending change, the poll only sends the new configuration
				// without a start flag and returns.
				if (!IsRunning && pChannels.CfgChange) {
					pDatCfg = null;
					if (FDinstOscCfg(1, DatCfgBuffers.pCfg, 0) == 0) {
						GoState(ACQ.Stop);
						GoStatus(ACQ2.Error);
						return;
					}
					pChannels.CfgChange = false;
					Pers.Clear(false);
					return;
				}

				// The logic status block is reset each poll, and its auto flag is ORed into the
				// scope's so Auto status reflects either instrument.
				memset(LogSts, 0, STSLOG_SIZE);
				LogSts->cb = STSLOG_SIZE;
				LogSts->ver = CFG_VERSION;
				if (pChannels.UseLog) {
					FDinstLogSts(1, LogSts, null);
					*(int*)(sts + STSOSC_AUTO) |= *(int*)(logSts + STSLOG_AUTO);
					pChannels.IntChannels.SioPins = (uint)(*(int*)(logSts + STSLOG_SIO_PINS));
					pChannels.IntChannels.dwSio = (uint)(*(int*)(logSts + STSLOG_SIO));
					pChannels.IntChannels.dwSioChange = (uint)(*(int*)(logSts + STSLOG_SIO_CHANGE));
					pChannels.IntChannels.DoEventSio();
				}

				// Maps the raw state byte to a status. Armed while running adds to
				// WarningNoTrigger, and a capture in progress or finished clears it.
				if (sts[STSOSC_STATE] == 4 || sts[STSOSC_STATE] == 5) {
					GoStatus(ACQ2.Config);
				} else if (sts[STSOSC_STATE] == 1) {
					GoStatus(ACQ2.Armed);
					if (IsRunning && tmrAcq != null) {
						WarningNoTrigger += tmrAcq.Interval;
					}
				} else if ((IsRunning && sts[STSOSC_STATE] == 3) || (sts[STSOSC_STATE] == 2 && (acqState == ACQ.Repeated || acqState == ACQ.Continous))) {
					WarningNoTrigger = 0;
					if (acqState == ACQ.Continous) {
						GoStatus(ACQ2.Scan);
					} else if (*(int*)(sts + STSOSC_AUTO) != 0) {
						GoStatus(ACQ2.Auto);
					} else {
						GoStatus(ACQ2.Trig);
					}
				}
			}

			// Collection step. In Single and Repeated mode it runs once state byte 2 is seen, and
			// in Continous mode it runs on every poll.
			if (acq == ACQ.None && !pChannels.CfgChange) {
				if (acqState == ACQ.Single) {
					if (sts[STSOSC_STATE] == 2) {
						if (pChannels.UseLog && pDatCfg != null && pDatCfg.pLogDat != null) {
							FDinstLogSts(1, LogSts, pDatCfg.pLogDat);
						}
						// Advances the buffer ring and hands the finished buffer and first view to
						// persistence. Single then drops to None with Done status.
						DatCfgBuffers.NextDone();
						Pers.Add(pDatCfg, rgView[0]);
						pDatCfg = null;
						GoState(ACQ.None);
						GoStatus(ACQ2.Done);
						szLastData = "last acq. " + Selected.SzTime;
					}
				} else if (acqState == ACQ.Repeated) {
					if (sts[STSOSC_STATE] == 2) {
						if (pChannels.UseLog && pDatCfg != null && pDatCfg.pLogDat != null) {
							FDinstLogSts(1, LogSts, pDatCfg.pLogDat);
						}
						DatCfgBuffers.NextDone();
						Pers.Add(pDatCfg, rgView[0]);
						szLastData = "last acq. " + Selected.SzTime;
						// Writes the BEL character to the console after each repeated capture.
						Console.WriteLine("\u0007");
					}
				} else if (acqState == ACQ.Continous) {
					if (pChannels.UseLog && pDatCfg != null && pDatCfg.pLogDat != null) {
						FDinstLogSts(1, LogSts, pDatCfg.pLogDat);
					}
					pChannels.SetDatCfg(Selected);
					szLastData = "last acq. " + Selected.SzTime;
				}
			}

			// When the config changed in a mode that no longer matches AcqMode, the state is
			// cleared and acq becomes Repeated, so the code below restarts in the right mode.
			if (pChannels.CfgChange) {
				WarningNoTrigger = 0;
				Pers.Clear(false);
				if ((acqState == ACQ.Continous && (!pChannels.AcqMode.Enabled || pChannels.AcqMode.Index == 0))
					|| (acqState == ACQ.Repeated && pChannels.AcqMode.Enabled && pChannels.AcqMode.Index != 0)) {
					acq = ACQ.Repeated;
					acqState = ACQ.None;
				}
			}

			// Stop resends the current config with no start flag.
			if (acq == ACQ.Stop) {
				pDatCfg = null;
				if (FDinstOscCfg(1, DatCfgBuffers.pCfg, 0) == 0) {
					GoState(ACQ.Stop);
					GoStatus(ACQ2.Error);
				} else {
					GoState(ACQ.None);
					GoStatus(ACQ2.Stop);
				}
			} else if (acq != ACQ.None || pChannels.CfgChange || (acqState == ACQ.Repeated && sts[STSOSC_STATE] == 2)) {
				CheckBuffer();
				pDatCfg = DatCfgBuffers.Selected;
				if (acqState == ACQ.Continous && acq != ACQ.Single) {
					pDatCfg = DatCfgBuffers.Prepare;
				} else {
					pDatCfg = DatCfgBuffers.Next;
				}
				if (pDatCfg == null) return;

				_CFGOSC* pCfg = pDatCfg.pCfg;
				byte* cfg = (byte*) pCfg;
				*(double*)(cfg + CFGOSC_AUTO_TIMEOUT) = AutoTimeout;

				// trigger window from level and hysteresis
				if (*(int*)(cfg + CFGOSC_TRIG_ONESIDED) != 0) {
					// The window is built from the trigger level and hysteresis. With level 1.0
					// and hysteresis 0.1, one-sided condition 0 gives low 0.8 and high 1.0,
					// condition nonzero gives 1.0 and 1.2, and two-sided gives 0.9 and 1.1.
					if (*(int*)(cfg + CFGOSC_TRIG_COND) == 0) {
						*(double*)(cfg + CFGOSC_TRIG_LOW) = *(double*)(cfg + CFGOSC_TRIG_LEVEL) - 2d * *(double*)(cfg + CFGOSC_TRIG_HYST);
						*(double*)(cfg + CFGOSC_TRIG_HIGH) = *(double*)(cfg + CFGOSC_TRIG_LEVEL);
					} else {
						*(double*)(cfg + CFGOSC_TRIG_LOW) = *(double*)(cfg + CFGOSC_TRIG_LEVEL);
						*(double*)(cfg + CFGOSC_TRIG_HIGH) = *(double*)(cfg + CFGOSC_TRIG_LEVEL) + 2d * *(double*)(cfg + CFGOSC_TRIG_HYST);
					}
				} else {
					*(double*)(cfg + CFGOSC_TRIG_LOW) = *(double*)(cfg + CFGOSC_TRIG_LEVEL) - *(double*)(cfg + CFGOSC_TRIG_HYST);
					*(double*)(cfg + CFGOSC_TRIG_HIGH) = *(double*)(cfg + CFGOSC_TRIG_LEVEL) + *(double*)(cfg + CFGOSC_TRIG_HYST);
				}

				// round the sample rate to a clock divider
				double hzRequested = *(double*)(cfg + CFGOSC_FREQUENCY);
				// With a clock of 100e6 and a request of 30e6, the divider 3.33 rounds up to 4 and
				// the rate becomes 25e6, never above the request.
				double divider = *(double*)(info + INFO_OSC_CLOCK) / *(double*)(cfg + CFGOSC_FREQUENCY);
				divider = Math.Ceiling(divider);
				*(double*)(cfg + CFGOSC_FREQUENCY) = *(double*)(info + INFO_OSC_CLOCK) / divider;

				// A single acquisition never records.
				if (acq == ACQ.Single || acqState == ACQ.Single) {
					*(int*)(cfg + CFGOSC_RECORD) = 0;
				}
				if (*(int*)(cfg + CFGOSC_RECORD) == 0) {
					// Limits pre-trigger time to half the buffer by lowering the rate, and
					// hzRequested follows so the logic divider uses it. With buffer 1000, 1000 Hz
					// and position -1 s, the first step gives 666.67 Hz and the second gives 1 /
					// (0.0015 + 0.001) = 400 Hz, which holds 400 samples before the trigger.
					if (*(double*)(cfg + CFGOSC_TRIG_POS) * *(double*)(cfg + CFGOSC_FREQUENCY) < -*(int*)(cfg + CFGOSC_BUFFER) / 2) {
						*(double*)(cfg + CFGOSC_FREQUENCY) = 1d / (-*(double*)(cfg + CFGOSC_TRIG_POS) + *(int*)(cfg + CFGOSC_BUFFER) / *(double*)(cfg + CFGOSC_FREQUENCY) / 2d) * *(int*)(cfg + CFGOSC_BUFFER);
						hzRequested = *(double*)(cfg + CFGOSC_FREQUENCY);
					}
					if (*(double*)(cfg + CFGOSC_TRIG_POS) < 0d && -*(double*)(cfg + CFGOSC_FREQUENCY) * *(double*)(cfg + CFGOSC_TRIG_POS) > *(int*)(cfg + CFGOSC_BUFFER) / 2) {
						*(double*)(cfg + CFGOSC_FREQUENCY) = 1d / (1d / *(double*)(cfg + CFGOSC_FREQUENCY) - *(double*)(cfg + CFGOSC_TRIG_POS) / *(int*)(cfg + CFGOSC_BUFFER));
						hzRequested = *(double*)(cfg + CFGOSC_FREQUENCY);
					}
					// widen the trigger channel range to cover the trigger levels
					int idxTrigCh = *(int*)(cfg + CFGOSC_TRIG_CHANNEL);
					// Applies only to trigger channels 0 to 3, since the uint cast rejects
					// negative indexes. With offset 0, range 2, high 1.5 and low 0.5, the span
					// becomes -1 to 1.5, giving offset 0.25 and range 2.5.
					if (cfg[CFGOSC_TRIG_TYPE] != 2 && cfg[CFGOSC_TRIG_SRC] == 2 && (uint)idxTrigCh < 4u) {
						byte* ch = cfg + CFGOSC_CHANNELS + idxTrigCh * CFGOSC_CHANNEL_SIZE;
						double vOffset = *(double*)(ch + CHANNEL_OFFSET);
						double vRange = *(double*)(ch + CHANNEL_RANGE);
						double vTop = vOffset + vRange / 2d;
						double vBottom = vOffset - vRange / 2d;
						double vHigh = *(double*)(cfg + CFGOSC_TRIG_HIGH);
						double vLow = *(double*)(cfg + CFGOSC_TRIG_LOW);
						if (vHigh > vTop || vLow < vBottom) {
							vHigh = Math.Max(vHigh, vTop);
							vLow = Math.Min(vLow, vBottom);
							*(double*)(ch + CHANNEL_OFFSET) = (vHigh + vLow) / 2d;
							*(double*)(ch + CHANNEL_RANGE) = vHigh - vLow;
						}
					}
				}

				_CFGLOG* pLogCfg = pDatCfg.pLogCfgCur;
				byte* log = (byte*) pLogCfg;
				// The logic configuration is rebuilt from zero on every start, so no trigger bits
				// from an earlier run survive.
				if (pDatCfg.pLogDat != null && pLogCfg != null) {
					memset(pLogCfg, 0, CFGLOG_SIZE);
					pLogCfg->cb = CFGLOG_SIZE;
					pLogCfg->ver = CFG_VERSION;
					log[CFGLOG_CLOCK_SRC] = (byte)(pChannels.LogUseScopeClock ? 2 : 0);
					double hzClock = pChannels.LogUseScopeClock ? *(double*)(info + INFO_OSC_CLOCK) : *(double*)(info + INFO_LOG_CLOCK);
					*(int*)(log + CFGLOG_BUFFER) = *(int*)((byte*)pDatCfg.pLogDat + DATLOG_BUFFER);
					// Digital noise sets flag bit 1 and halves the logic buffer. The flag is
					// cleared and the buffer doubled back below if the divider comes out 0.
					if (pChannels.DigitalNoise) {
						log[CFGLOG_FLAGS] = 1;
						*(int*)(log + CFGLOG_BUFFER) = *(int*)(log + CFGLOG_BUFFER) / 2;
					}
					*(double*)(log + CFGLOG_AUTO_TIMEOUT) = *(double*)(cfg + CFGOSC_AUTO_TIMEOUT);

					// Each usable pin adds its bit to one mask per trigger value 1 to 4, and value
					// 5 sets both rise and fall. Pins with FreePins 0, or with other values, add
					// nothing.
					int cPins = info[INFO_LOG_PINS];
					for (int i = 0; i < cPins; i++) {
						if (pChannels.IntChannels.FreePins[i] == 0) continue;
						switch (pChannels.IntChannels.Triggers[i]) {
						case 1:
							*(int*)(log + CFGLOG_TRIG_LOW) |= 1 << i;
							break;
						case 2:
							*(int*)(log + CFGLOG_TRIG_HIGH) |= 1 << i;
							break;
						case 3:
							*(int*)(log + CFGLOG_TRIG_RISE) |= 1 << i;
							break;
						case 4:
							*(int*)(log + CFGLOG_TRIG_FALL) |= 1 << i;
							break;
						case 5:
							*(int*)(log + CFGLOG_TRIG_RISE) |= 1 << i;
							*(int*)(log + CFGLOG_TRIG_FALL) |= 1 << i;
							break;
						}
					}

					// With its own clock and scope source 3, the logic side gets source 3, the
					// scope source becomes 5 and the logic copies the scope trigger type.
					// Otherwise the logic source is 4, and a source-3 setup with no pin bits gets
					// logic type 2, mirrored onto the scope when logic is used.
					if (!pChannels.LogUseScopeClock && cfg[CFGOSC_TRIG_SRC] == 3
						&& (*(int*)(cfg + CFGOSC_RECORD) == 0 || *(int*)(cfg + CFGOSC_ACQ_MODE) == 0)) {
						log[CFGLOG_TRIG_SRC] = 3;
						cfg[CFGOSC_TRIG_SRC] = 5;
						log[CFGLOG_TRIG_TYPE] = cfg[CFGOSC_TRIG_TYPE];
					} else {
						if (cfg[CFGOSC_TRIG_SRC] == 3 && *(int*)(log + CFGLOG_TRIG_LOW) == 0 && *(int*)(log + CFGLOG_TRIG_HIGH) == 0
							&& *(int*)(log + CFGLOG_TRIG_RISE) == 0 && *(int*)(log + CFGLOG_TRIG_FALL) == 0) {
							log[CFGLOG_TRIG_TYPE] = 2;
						}
						if (pChannels.UseLog && log[CFGLOG_TRIG_TYPE] == 2) {
							cfg[CFGOSC_TRIG_TYPE] = 2;
						}
						log[CFGLOG_TRIG_SRC] = 4;
					}
					// The logic side records the scope's final source, with 0 replaced by 1.
					log[CFGLOG_OSC_TRIG_SRC] = cfg[CFGOSC_TRIG_SRC];
					if (log[CFGLOG_OSC_TRIG_SRC] == 0) {
						log[CFGLOG_OSC_TRIG_SRC] = 1;
					}

					// In record mode 2 the logic buffer is cut to its display sample count before
					// the divider uses it.
					if (*(int*)(cfg + CFGOSC_RECORD) != 0 && *(int*)(cfg + CFGOSC_ACQ_MODE) == 2) {
						*(int*)(log + CFGLOG_BUFFER) = OOScopeDatCfg.DisplaySamples(*(int*)(log + CFGLOG_BUFFER));
					}
					*(int*)(log + CFGLOG_ACQ_MODE) = *(int*)(cfg + CFGOSC_RECORD) != 0 ? *(int*)(cfg + CFGOSC_ACQ_MODE) : 0;
					*(double*)(log + CFGLOG_DIVIDER) = Math.Ceiling(hzClock * *(int*)(cfg + CFGOSC_BUFFER) / hzRequested / OOScopeDatCfg.DisplaySamples(*(int*)(log + CFGLOG_BUFFER)) - 1d);
					// The divider is ceil(hzClock * scopeBuffer / hzRequested / displaySamples -
					// 1). For example, 100e6 * 1000 / 1e6 / 1000 - 1 gives 99.
					if ((log[CFGLOG_FLAGS] & 1) != 0 && *(double*)(log + CFGLOG_DIVIDER) == 0d) {
						log[CFGLOG_FLAGS] = (byte)(log[CFGLOG_FLAGS] & ~1);
						*(int*)(log + CFGLOG_BUFFER) = *(int*)(log + CFGLOG_BUFFER) * 2;
					}
					*(double*)(log + CFGLOG_TRIG_POS) = hzClock * *(double*)(cfg + CFGOSC_TRIG_POS) / (*(double*)(log + CFGLOG_DIVIDER) + 1d)
						- OOScopeDatCfg.DisplaySamples(*(int*)(log + CFGLOG_BUFFER)) / 2 + *(int*)(log + CFGLOG_BUFFER);
					*(double*)(log + CFGLOG_TRIG_POS) = Math.Floor(*(double*)(log + CFGLOG_TRIG_POS));
					*(uint*)(log + CFGLOG_HOLDOFF) = (uint)(2d * *(double*)(log + CFGLOG_DIVIDER));
					// Trigger position, floored and in divided clock samples shifted by buffer
					// minus half the display samples, and holdoff of twice the divider are now
					// final. The working copy is then copied into pLogCfg.
					memcpy(pDatCfg.pLogCfg, pLogCfg, CFGLOG_SIZE);
				}

				// A repeated start in record mode with a nonzero acquisition mode runs as
				// Continous.
				if (acq == ACQ.Repeated && *(int*)(cfg + CFGOSC_RECORD) != 0 && *(int*)(cfg + CFGOSC_ACQ_MODE) != 0) {
					acq = ACQ.Continous;
				}
				if (acq == ACQ.Continous) {
					DatCfgBuffers.NextDone();
				}
				// A repeated capture with an unchanged config restarts without resending it.
				if (acqState == ACQ.Repeated && !pChannels.CfgChange) {
					pCfg = null;
				}
				// No start flag is sent only for a plain poll while idle.
				bool fStart = !(acq == ACQ.None && acqState == ACQ.None);
				if (acq != ACQ.None) {
					if (tmrAcq != null) {
						if (acq == ACQ.Continous) {
							tmrAcq.Interval = ScanInterval;
						} else {
							tmrAcq.Interval = AcqInterval;
						}
					}
					GoState(acq);
				}
				GoStatus(ACQ2.Config);
				if (fStart || pCfg != null) {
					// When the logic source is 4, logic is configured before the scope. Otherwise
					// it follows the scope after a 1 ms sleep, and any failure stops with Error.
					if (pChannels.UseLog && pLogCfg != null && log[CFGLOG_TRIG_SRC] == 4) {
						if (FDinstLogCfg(1, pCfg != null ? pLogCfg : null, fStart ? 1 : 0) == 0) {
							GoState(ACQ.Stop);
							GoStatus(ACQ2.Error);
							return;
						}
					}
					if (FDinstOscCfg(1, pCfg, fStart ? 1 : 0) == 0) {
						GoState(ACQ.Stop);
						GoStatus(ACQ2.Error);
						return;
					}
					if (pChannels.UseLog && pLogCfg != null && log[CFGLOG_TRIG_SRC] != 4) {
						Thread.Sleep(1);
						if (FDinstLogCfg(1, pCfg != null ? pLogCfg : null, fStart ? 1 : 0) == 0) {
							GoState(ACQ.Stop);
							GoStatus(ACQ2.Error);
							return;
						}
					}
				}
				pChannels.CfgChange = false;
			}
		}

		/// <summary>
		/// EventState is raised only on an actual change.
		/// </summary>
		private void GoState(ACQ acq) {
			if (acqState == acq) return;
			acqState = acq;
			SimpleEvent evState = EventState;
			if (evState != null) evState();
		}

		/// <summary>
		/// The getter also clamps the stored field, so the unset default of 0 reads as 0.1 seconds.
		/// </summary>
		public double AutoTimeout {
			get {
				if (iAutoTimeout < 0.1) iAutoTimeout = 0.1;
				if (iAutoTimeout > 10d) iAutoTimeout = 10d;
				return iAutoTimeout;
			}
			set {
				if (value < 0.1) value = 0.1;
				if (value > 10d) value = 10d;
				iAutoTimeout = value;
			}
		}

		/// <summary>
		/// Milliseconds between polls in single and repeated mode, kept within 10 to 10000.
		/// </summary>
		public int AcqInterval {
			get {
				if (iAcqInterval < 10) iAcqInterval = 10;
				if (iAcqInterval > 10000) iAcqInterval = 10000;
				return iAcqInterval;
			}
			set {
				if (value < 10) value = 10;
				if (value > 10000) value = 10000;
				iAcqInterval = value;
			}
		}

		/// <summary>
		/// Milliseconds between polls in Continous mode, kept within 1 to 50.
		/// </summary>
		public int ScanInterval {
			get {
				if (iScanInterval < 1) iScanInterval = 1;
				if (iScanInterval > 50) iScanInterval = 50;
				return iScanInterval;
			}
			set {
				if (value < 1) value = 1;
				if (value > 50) value = 50;
				iScanInterval = value;
			}
		}

		public string SzStatus {
			get {
				switch (acqStatus) {
				case ACQ2.Ready: return "Ready";
				case ACQ2.Busy: return "Busy";
				case ACQ2.Armed: return "Armed";
				case ACQ2.Config: return "Config";
				case ACQ2.Trig: return "Trig'd";
				case ACQ2.Auto: return "Auto";
				case ACQ2.Done: return "Done";
				case ACQ2.Scan: return "Scan";
				case ACQ2.Stop: return "Stop";
				default: return "Error";
				}
			}
		}

		/// <summary>
		/// Script command dispatch. "Run" calls Single here, as "Single" does. "Wait" polls every
		/// millisecond until stopped or cancelled, and "Wait" and "State" return the State text.
		/// Device actions happen only when wrk.Execute is set, and any other key returns "1".
		/// </summary>
		public override string get_Text(string szk) {
			
				if (OOBat.SzEq("Run", szk) || OOBat.SzEq("Single", szk)) {
					if (wrk.Execute) {
						Single();
					}
				} else if (OOBat.SzEq("Stop", szk)) {
					if (wrk.Execute) {
						Stop();
					}
				} else if (OOBat.SzEq("Wait", szk)) {
					if (wrk.Execute) {
						while (!wrk.Cancel && IsRunning) {
							DoState(ACQ.None);
							Thread.Sleep(1);
						}
					}
					return State.Text;
				} else if (OOBat.SzEq("State", szk)) {
					if (wrk.Execute) {
						DoState(ACQ.None);
					}
					return State.Text;
				}
				return "1";
			
		}

		/// <summary>
		/// On explicit disposal, native resources are freed first, and the finally block makes sure
		/// the base is disposed even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing){ 
			if (disposing) {
				try {
					FreeResources();
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose(disposing);
			}
		}
	}
}
