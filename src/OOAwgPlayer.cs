/*
 * Plays back samples from a WAV or CSV file chosen from a preset list, and Channel lists what the
 * opened file offers to pick from. Update probes the selected file under lock(this): it sets
 * Samples and rebuilds Channel. OnEventChannel takes the same lock to reset the running range.
 * LoadSettings sets IsLoadSettings so that files are only listed while loading and are probed
 * once, by the Update call at its end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public partial class OOAwgPlayer : OOValue
	{
		public OOValue Channel;
		public double Offset;
		public double Scale;
		public int Samples;
		/// <summary>
		/// SMin starts at double.MaxValue and SMax at double.MinValue, which marks an empty range.
		/// </summary>
		public double SMin;		// lowest value
		public double SMax;
		public int Position;
		public int CsvHeaders;	// Csv File
		public UInt32 WavHeader;	// Wav File
		public UInt32 WavSize;
		public UInt32 WavFmtSize;
		public UInt32 WavFmtCode;
		public UInt32 WavChannels;
		public UInt32 WavSamplesPerSec;
		public UInt32 WavAvgBytesPerSec;
		public UInt32 WavBlockAlign;
		public UInt32 WavBitsPerSamples;
		public UInt32 WavExtensionSize;
		public UInt32 WavChunkSize;
		public UInt32 WavDataChunkSize;
		public UInt32 WavDataChunkSamples;

		protected StreamReader streamplay;
		protected BinaryReader binaryplay;
		protected bool IsLoadSettings;

		/// <summary>
		/// If any step throws, fHand is still true and the finally block runs base.Dispose(true).
		/// </summary>
		public OOAwgPlayer()
			: base(TValueStyle.Preset, TPresetStep.StepSmall, "awg.play", "")
		{
			bool fHand = true;
			try 
			{
				Min = 0;
				Max = -1;
				dVal = -1;

				TextWidth = 500;
				IsLoadSettings = false;
				Channel = new OOValue(TValueStyle.Preset, "");
				Channel.Event += new SimpleEvent(OnEventChannel);
				fHand = false;
			}
			finally
			{
				if (fHand)
					base.Dispose(true);
			}
		}

		// adds a playback file and selects it
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AddFile(string sz)
		{
			// Samples is checked right after Text is set. Outside a settings load a count of 0
			// removes the entry again and returns false. During a load Update leaves Samples at 0,
			// so the files are kept.
			if (Preset.Contains(sz))
				Text = sz;
			else
			{
				PresetAdd(sz);
				Text = sz;
			}
			if (Samples == 0 && !IsLoadSettings)
			{
				PresetRemove(sz);
				return false;
			}
			return true;
		}

		// path of the selected file
		public string SzFile
		{
			get
			{
				// Entries starting with a backslash are relative to the files folder under
				// Utils.cfgLast.szZipDir.
				if (!string.IsNullOrEmpty(Text) && Text.StartsWith("\\"))
					return Utils.cfgLast.szZipDir + "\\files\\" + Text;
				else
					return Text;
			}
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			// The file list is written only when SaveData is above 1.
			if (cfg.SaveData <= 1)
				return;
			szKey += ".play.";
			string[] sz = new string[Preset.Count];
			Preset.CopyTo(sz, 0);
			for (int i = 0; i < sz.Length; i++)
			{
				if ((sz[i]).StartsWith("\\"))
				{
					// When the target zip directory differs from the current one, each entry is
					// replaced by what cfg.AddFile returns for it.
					if (cfg.szZipDir != Utils.cfgLast.szZipDir)
						sz[i] = cfg.AddFile(Utils.cfgLast.szZipDir + "\\files" + sz[i]);
				}
				else if (cfg.szZipDir != Utils.cfgLast.szZipDir)
				{
					sz[i] = cfg.AddFile(sz[i]);
				}
			}
			cfg.SetArray(szKey + "files", sz);
			Channel.SaveSettings(cfg, szKey + "channel");
			base.SaveSettings(cfg, szKey + "selected");
		}

		public override void LoadSettings(AppSettings cfg, string szKey)
		{
			// Stays true until the end so that each AddFile keeps its entry without probing; the
			// final Update probes the selection once.
			IsLoadSettings = true;
			szKey += ".play.";
			PresetClear();

			string[] sz = cfg.GetArray(szKey + "files");
			if (sz != null)
			{
				for (int i = 0; i < sz.Length; i++)
				{
					Utils.frmLoader.AddLog(".");
					if ((sz[i]).StartsWith("\\"))
					{
						// Relative entries from another zip directory are copied when "awg.load.data"
						// is set and skipped otherwise. Entries from the same zip directory are kept.
						if (cfg.szZipDir != Utils.cfgLast.szZipDir && Utils.cfgLast.Get("awg.load.data", true))
							sz[i] = Utils.cfgLast.AddFile(cfg.szZipDir + "\\files" + sz[i]);
						else if (cfg.szZipDir != Utils.cfgLast.szZipDir)
							continue;
					}
					// Skips entries for which cfgLast.AddFile returned null.
					if (sz[i] == null)
						continue;
					// Only files present on disk are listed, and relative ones are looked up under
					// the current zip directory.
					if (File.Exists((sz[i].StartsWith("\\") ? Utils.cfgLast.szZipDir + "\\files" : "") + sz[i]))
						AddFile(sz[i]);
				}
			}
			Channel.LoadSettings(cfg, szKey + "channel");
			base.LoadSettings(cfg, szKey + "selected");
			IsLoadSettings = false;
			Update();
		}

		private void OnEventChannel()
		{
			lock (this)
			{
				// A channel change returns the range to empty before listeners are told through
				// DoEvent.
				SMin = double.MaxValue;
				SMax = double.MinValue;
			}
			DoEvent();
		}

		protected override void Update()
		{
			bool fStream;

			lock (this)
			{
				// Remembered before IClose so the end of Update can act on it.
				fStream = (streamplay != null) || (binaryplay != null);
				IClose();
				SMin = double.MaxValue;
				SMax = double.MinValue;
				Samples = 0;
				WavSamplesPerSec = 0;
				// During a load nothing is probed and Samples stays 0.
				if (IsLoadSettings)
					return;

					bool fOK = true;
					Channel.PresetClear();
					// Samples becomes the WAV data chunk sample count for a .wav file and -1 for
					// anything read as CSV.
					if (SzFile.EndsWith("wav", StringComparison.OrdinalIgnoreCase))
					{
						if (!OpenWav())
							fOK = false;
						if (fOK)
							Samples = (int)WavDataChunkSamples;
					}
					else
					{
						if (!OpenCsv())
							fOK = false;
						if (fOK)
							Samples = -1;
					}
					if (fOK && Channel.Preset.Count == 0)
						fOK = false;
					// When the first entry is named time and more entries exist, the second is
					// selected.
					if (fOK && Channel.Preset.Count > 1 && Channel.Text.StartsWith("time", StringComparison.OrdinalIgnoreCase))
						Channel.Index = 1;
					if (!fOK)
						Channel.PresetClear();

					// With a stream open before this call Rewind is called; otherwise IClose is
					// called again.
					if (fStream)
						Rewind();
					else
						IClose();
			}
		}

		public void Close()
		{
			lock (this)
			{
				IClose();
			}
		}


		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool a)
		{
			if (a == true)
			{
				try
				{
					DisposeManaged();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

	}
}
