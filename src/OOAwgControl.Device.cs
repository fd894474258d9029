using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Instrumentation
{
	/// <summary>
	/// The device side of a wavegen channel: configuration, status polling and the player. The
	/// _CFGAWG block is used with its raw offsets (see OOAwgBasic): the carrier node at 61, the FM
	/// node at 114 and the AM node at 167, each 53 bytes with fEnabled at +0, the type code at +4,
	/// the sample count at +45 and the 4-byte slot of the sample buffer at +49. Two free bytes at
	/// the end carry the idle output (220) and the repeat trigger (221). A node of type 31 (player)
	/// plays the samples in its buffer, one per period of its frequency, in a loop: the player
	/// reads them from the file on the worker thread before the channel starts.
	/// </summary>
	public unsafe partial class OOAwgControl
	{
		// the sample buffer of every node holds 524288 bytes
		const int PLAY_MAX = 524288 / sizeof(double);
		const int STS_STATE = 8;

		// the samples read for the player, and the file and column they came from
		private double[] rgPlayData;
		private string szPlayData;

		/// <summary>
		/// The node that plays the file: 0 carrier, 1 FM, 2 AM, or -1 when no enabled node has the
		/// player type (31).
		/// </summary>
		int PlayNode()
		{
			if (pcfgawg == null)
				return -1;
			for (int i = 0; i < 3; i++)
			{
				_CFGAWGNODE* pn = &pcfgawg->pcfgawgnOut + i;
				if (pn->fEnabled != 0 && pn->rgbType[0] == (byte)FUNCAWG.Play)
					return i;
			}
			return -1;
		}

		// the player's file and channel, which decide whether rgPlayData can be used again
		string PlayKey
		{
			get { return Player.SzFile + "|" + Player.Channel.Index; }
		}

		/// <summary>
		/// Copies the player samples into the node's buffer.
		/// </summary>
		void FillPlayNode(int node)
		{
			_CFGAWGNODE* pn = &pcfgawg->pcfgawgnOut + node;
			double* pd = pn->pdataCustom;
			if (pd == null || rgPlayData == null)
				return;
			int c = Math.Min(rgPlayData.Length, PLAY_MAX);
			for (int i = 0; i < c; i++)
				pd[i] = rgPlayData[i];
			pn->cCustom = c;
		}

		/// <summary>
		/// Sends the selected panel's block to the device and starts or stops the channel. Only
		/// the owner of the channel talks to the device. With the output disabled the channel is
		/// released. A channel that starts with a player node first has the file read by the
		/// worker (OnTimerPlay); OnPlayerCompleted then starts it.
		/// </summary>
		public void DoConfig()
		{
			if (pcfgawg == null || OOControl.StopAll || OOControl.MasterAwgs[Channel] != this)
				return;
			fConfigChanged = false;
			byte* cfg = (byte*)pcfgawg;
			cfg[220] = (byte)Math.Max(IdleOutput.Index, 0);
			cfg[221] = (byte)Math.Max(RepeatTrigger.Index, 0);

			if (!EnableOutput.Checked)
			{
				Running = false;
				StopPlayer();
				Module1.FDinstAwgCfg(1, (uint)Channel, 0u, 0);
				if (tmrSts != null)
					tmrSts.Stop();
				DoEventStatus();
				return;
			}

			int node = PlayNode();
			if (Running && node >= 0)
			{
				if (Player.Preset.Count == 0 || Player.Index < 0)
				{
					// The player has nothing to play: the channel is not started.
					PlayerError = "Add a file to the player list first.";
					Running = false;
				}
				else if (rgPlayData == null || szPlayData != PlayKey)
				{
					// The file is read first; the channel starts when it has been.
					if (!tmrPlay.IsBusy)
					{
						PlayerError = null;
						tmrPlay.RunWorkerAsync(PlayKey);
					}
					*(sbyte*)((byte*)pstsawg + STS_STATE) = 4;
					DoEventStatus();
					return;
				}
				else
				{
					FillPlayNode(node);
				}
			}
			else if (!Running)
			{
				StopPlayer();
			}

			// A synchronized slave is armed on its master channel, which starts last; the block
			// keeps the panel's own trigger.
			byte trigsrc = cfg[8];
			OOAwgControl master = (Master >= 0 && Master != Channel) ? OOControl.MasterAwgs[Master] as OOAwgControl : null;
			if (master != null)
				cfg[8] = master.trigsrcMy;
			int fOk = Module1.FDinstAwgCfg(1, (uint)Channel, pcfgawg, Running ? 1 : 0);
			cfg[8] = trigsrc;
			if (fOk == 0)
			{
				Running = false;
				StopPlayer();
				*(sbyte*)((byte*)pstsawg + STS_STATE) = 8;
				DoEventStatus();
				return;
			}

			// A stopped channel is not polled, so the Stop state the user set stays shown.
			if (tmrSts != null && Running)
				tmrSts.Start();
			else if (tmrSts != null)
				tmrSts.Stop();
			OnTimerStatus(null, null);
			raise_EventConfig();
		}

		void StopPlayer()
		{
			if (tmrPlay != null && tmrPlay.IsBusy)
				tmrPlay.CancelAsync();
		}

		/// <summary>
		/// Polls the device state. A channel owned by another control, or under a global stop,
		/// reads Busy (9) and stops polling. A run that ended (Ready, Done, Error, Stop) clears
		/// Running. Listeners are told only when the state changed.
		/// </summary>
		public void OnTimerStatus(object o, EventArgs e)
		{
			// While the player file is read the channel shows Config and is not polled.
			if (pstsawg == null || (tmrPlay != null && tmrPlay.IsBusy))
				return;
			sbyte* psts = (sbyte*)((byte*)pstsawg + STS_STATE);
			sbyte old = *psts;
			if (OOControl.StopAll || OOControl.MasterAwgs[Channel] != this)
			{
				if (OOControl.StopAll || OOControl.MasterAwgs[Channel] != null)
					*psts = 9;
				if (tmrSts != null)
					tmrSts.Stop();
				if (Running)
				{
					Running = false;
					StopPlayer();
					raise_EventStatus();
				}
			}
			else
			{
				pstsawg->cb = sizeof(_STSAWG);
				pstsawg->ver = 2;
				if (Module1.FDinstAwgSts(1, (uint)Channel, pstsawg) == 0)
					*psts = 8;
				if (Running && (*psts == 0 || *psts == 2 || *psts == 5 || *psts == 8 || *psts == 10))
				{
					Running = false;
					StopPlayer();
					if (tmrSts != null)
						tmrSts.Stop();
					// The run ended without a state change, e.g. a repeat that ended in Done
					// again: the listeners still learn that Running was cleared.
					if (old == *psts)
						DoEventStatus();
				}
			}
			if (old != *psts)
				DoEventStatus();
		}

		/// <summary>
		/// On the worker thread: reads the samples of the selected file channel, as many as a
		/// node's buffer holds, from the start of the file. The result is the sample array; an
		/// error is left in PlayerError.
		/// </summary>
		private void OnTimerPlay(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = (BackgroundWorker)sender;
			double[] rgd = new double[PLAY_MAX];
			int n = 0;
			Player.Rewind();
			fixed (double* pd = rgd)
			{
				while (n < rgd.Length && !bw.CancellationPending)
				{
					int c = Player.Read(pd + n, Math.Min(4096, rgd.Length - n));
					if (c == 0)
						break;
					n += c;
				}
			}
			Player.Close();
			if (bw.CancellationPending)
			{
				e.Cancel = true;
				return;
			}
			if (n == 0)
			{
				PlayerError = "The file holds no samples for the selected channel.";
				return;
			}
			Array.Resize(ref rgd, n);
			PlayerBufferSize = PLAY_MAX;
			PlayerBufferUsage = n;
			PlayerBufferCount = n;
			PlayerBufferTotal = n;
			e.Result = new object[] { e.Argument, rgd };
		}

		/// <summary>
		/// On the UI thread once the file has been read: the samples are kept and, if the channel
		/// is still to run, it is configured and started. An error stops the channel and shows as
		/// the Error state; the text stays in PlayerError.
		/// </summary>
		private void OnPlayerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
				PlayerError = e.Error.Message;
			if (e.Cancelled || pstsawg == null)
				return;
			if (PlayerError == null && e.Result != null)
			{
				object[] rg = (object[])e.Result;
				szPlayData = (string)rg[0];
				rgPlayData = (double[])rg[1];
				if (Running)
					DoConfig();
				return;
			}
			if (Running)
			{
				Running = false;
				if (OOControl.MasterAwgs[Channel] == this && !OOControl.StopAll)
					Module1.FDinstAwgCfg(1, (uint)Channel, pcfgawg, 0);
			}
			*(sbyte*)((byte*)pstsawg + STS_STATE) = 8;
			DoEventStatus();
		}

		/// <summary>
		/// Follows the connected device: a channel it does not have is disabled and deselected,
		/// and the trigger sources and frequency ranges are rebuilt.
		/// </summary>
		public void CheckDevice()
		{
			bool fExists = OOControl.IsConnected && Channel < *((byte*)OOControl.instinfo + 1);
			for (int i = 0; wrrs != null && i < wrrs.Length; i++)
			{
				if (wrrs[i] != null)
					wrrs[i].OnEventDevice();
			}
			if (Basic != null)
				Basic.OnEventDeviceConfig();
			if (Advanced != null)
				Advanced.OnEventDeviceConfig();
			Mode.Enabled = fExists;
			if (!fExists && Selected)
				Selected = false;
			// A device change invalidates what the device had: the config is sent again.
			fConfigChanged = true;
			if (fExists && Selected)
				OnEventConfig2();
			DoEventStatus();
		}

		/// <summary>
		/// Stops the timers and the player, releases the channel if this control owns it, and
		/// frees the device blocks and the objects the constructor built.
		/// </summary>
		private void ReleaseResources()
		{
			if (tmrCfg != null)
			{
				tmrCfg.Stop();
				tmrCfg.Dispose();
				tmrCfg = null;
			}
			if (tmrSts != null)
			{
				tmrSts.Stop();
				tmrSts.Dispose();
				tmrSts = null;
			}
			if (tmrPlay != null)
			{
				if (tmrPlay.IsBusy)
				{
					tmrPlay.CancelAsync();
					// The feed uses the blocks freed below: wait for it to end.
					while (tmrPlay.IsBusy)
					{
						Application.DoEvents();
						Thread.Sleep(1);
					}
				}
				tmrPlay.Dispose();
				tmrPlay = null;
			}
			if (pEventDevice != null)
			{
				OOControl.EventDevice -= pEventDevice;
				pEventDevice = null;
			}
			if (pEventMaster != null)
			{
				OOControl.EventMaster -= pEventMaster;
				pEventMaster = null;
			}
			if (OOControl.MasterAwgs[Channel] == this)
			{
				Module1.FDinstAwgCfg(1, (uint)Channel, 0u, 0);
				OOControl.MasterAwgs[Channel] = null;
				OOControl.DoEventMaster(this);
			}
			pcfgawg = null;
			IDisposable[] rg = new IDisposable[] { Basic, Sweep, Advanced, Player, Prefill, Enabled, EnableOutput, Mode, State,
				IdleOutput, RepeatTrigger, IsPreview, PreviewMode, DisplayRange, DisplayStart, DisplayPrcRange, DisplayPrcOffset,
				DisplayVoltRange, DisplayVoltOffset, PwgMode, PwgLimit };
			for (int i = 0; i < rg.Length; i++)
			{
				if (rg[i] != null)
					rg[i].Dispose();
			}
			Module1.delete(play);
			Module1.delete(pstsawg);
			Module1.delete(pdatawg);
			play = null;
			pstsawg = null;
			pdatawg = null;
		}
	}
}
