using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	/// <summary>
	/// File side of the player: WAV and CSV readers that deliver the samples of the selected
	/// channel, scaled to -1..1 for WAV and as written for CSV.
	/// </summary>
	public partial class OOAwgPlayer
	{
		// byte position of the first WAV sample, where Rewind returns to
		protected long lWavData;

		// column separator of the open CSV file
		protected char chCsvSeparator = ',';

		/// <summary>
		/// The separator of a text file: a tab or ';' if any of the first lines holds one,
		/// otherwise ','. With ';' or a tab the decimal separator may be a comma.
		/// </summary>
		internal static char FindSeparator(string szFile)
		{
			char sep = ',';
			using (StreamReader sr = new StreamReader(szFile))
			{
				string sz;
				for (int i = 0; i < 20 && (sz = sr.ReadLine()) != null; i++)
				{
					if (sz.IndexOf('\t') >= 0)
						return '\t';
					if (sz.IndexOf(';') >= 0)
						sep = ';';
				}
			}
			return sep;
		}

		internal static string[] SplitLine(string sz, char sep)
		{
			string[] rgsz = sz.Split(sep);
			for (int i = 0; i < rgsz.Length; i++)
				rgsz[i] = rgsz[i].Trim().Trim('"').Trim();
			return rgsz;
		}

		/// <summary>
		/// Accepts '.' or ',' as the decimal separator.
		/// </summary>
		internal static bool ParseNumber(string sz, out double d)
		{
			return double.TryParse(sz.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		protected void IClose()
		{
			if (streamplay != null)
			{
				streamplay.Dispose();
				streamplay = null;
			}
			if (binaryplay != null)
			{
				binaryplay.Dispose();
				binaryplay = null;
			}
		}

		/// <summary>
		/// Reads the RIFF header and leaves the reader at the first sample. PCM with 8, 16, 24 or
		/// 32 bits and IEEE float with 32 or 64 bits are accepted.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool OpenWav()
		{
			try
			{
				binaryplay = new BinaryReader(File.OpenRead(SzFile));
				WavHeader = binaryplay.ReadUInt32();
				WavSize = binaryplay.ReadUInt32();
				// "RIFF" and "WAVE"
				if (WavHeader != 0x46464952 || binaryplay.ReadUInt32() != 0x45564157)
				{
					IClose();
					return false;
				}
				WavFmtSize = 0;
				WavDataChunkSize = 0;
				while (binaryplay.BaseStream.Position + 8 <= binaryplay.BaseStream.Length)
				{
					uint id = binaryplay.ReadUInt32();
					WavChunkSize = binaryplay.ReadUInt32();
					long next = binaryplay.BaseStream.Position + WavChunkSize + (WavChunkSize & 1);
					if (id == 0x20746D66) // "fmt "
					{
						WavFmtSize = WavChunkSize;
						WavFmtCode = binaryplay.ReadUInt16();
						WavChannels = binaryplay.ReadUInt16();
						WavSamplesPerSec = binaryplay.ReadUInt32();
						WavAvgBytesPerSec = binaryplay.ReadUInt32();
						WavBlockAlign = binaryplay.ReadUInt16();
						WavBitsPerSamples = binaryplay.ReadUInt16();
						WavExtensionSize = (WavFmtSize >= 18) ? binaryplay.ReadUInt16() : 0u;
						// WAVE_FORMAT_EXTENSIBLE names the real format in its sub-format GUID.
						if (WavFmtCode == 0xFFFE && WavExtensionSize >= 22)
						{
							binaryplay.ReadUInt16();
							binaryplay.ReadUInt32();
							WavFmtCode = binaryplay.ReadUInt16();
						}
					}
					else if (id == 0x61746164) // "data"
					{
						WavDataChunkSize = WavChunkSize;
						lWavData = binaryplay.BaseStream.Position;
						break;
					}
					binaryplay.BaseStream.Position = next;
				}
				bool fPcm = WavFmtCode == 1 && (WavBitsPerSamples == 8 || WavBitsPerSamples == 16 || WavBitsPerSamples == 24 || WavBitsPerSamples == 32);
				bool fFloat = WavFmtCode == 3 && (WavBitsPerSamples == 32 || WavBitsPerSamples == 64);
				if (WavFmtSize == 0 || WavDataChunkSize == 0 || WavChannels == 0 || WavSamplesPerSec == 0 || (!fPcm && !fFloat)
					|| WavBlockAlign < WavChannels * (WavBitsPerSamples / 8))
				{
					IClose();
					return false;
				}
				// A data chunk longer than the file is cut to what is there.
				WavDataChunkSamples = (uint)(Math.Min((long)WavDataChunkSize, binaryplay.BaseStream.Length - lWavData) / WavBlockAlign);
				if (WavDataChunkSamples == 0)
				{
					IClose();
					return false;
				}
				// 8-bit samples are unsigned around 128; the others are signed.
				Offset = (fPcm && WavBitsPerSamples == 8) ? -128.0 : 0.0;
				Scale = fPcm ? 1.0 / Math.Pow(2, WavBitsPerSamples - 1) : 1.0;
				for (int i = 0; i < WavChannels; i++)
				{
					if (WavChannels == 2)
						Channel.PresetAdd(i == 0 ? "Left" : "Right");
					else
						Channel.PresetAdd("Channel " + (i + 1));
				}
				Position = 0;
				return true;
			}
			catch (Exception)
			{
				IClose();
				return false;
			}
		}

		/// <summary>
		/// Counts the header lines before the first number and names the channels after the last
		/// of them, or "Column n" without a header.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool OpenCsv()
		{
			try
			{
				string[] rgHeader = null;
				string sz;
				double d;
				chCsvSeparator = FindSeparator(SzFile);
				streamplay = new StreamReader(SzFile);
				CsvHeaders = 0;
				while ((sz = streamplay.ReadLine()) != null)
				{
					string[] rgsz = SplitLine(sz, chCsvSeparator);
					if (sz.Trim().Length == 0 || sz.TrimStart().StartsWith("#") || !ParseNumber(rgsz[0], out d))
					{
						CsvHeaders++;
						if (sz.Trim().Length != 0 && !sz.TrimStart().StartsWith("#"))
							rgHeader = rgsz;
						continue;
					}
					for (int i = 0; i < rgsz.Length; i++)
					{
						if (rgHeader != null && i < rgHeader.Length && rgHeader[i].Length != 0)
							Channel.PresetAdd(rgHeader[i]);
						else
							Channel.PresetAdd("Column " + (i + 1));
					}
					break;
				}
				// no data line at all
				if (sz == null)
				{
					IClose();
					return false;
				}
				Offset = 0.0;
				Scale = 1.0;
				Rewind();
				return streamplay != null;
			}
			catch (Exception)
			{
				IClose();
				return false;
			}
		}

		/// <summary>
		/// Returns to the first sample: the start of the WAV data, or the line after the CSV
		/// header, which means reopening the file.
		/// </summary>
		public void Rewind()
		{
			lock (this)
			{
				try
				{
					if (binaryplay == null && streamplay == null)
					{
						// Nothing open yet: open the selected file.
						if (SzFile.EndsWith("wav", StringComparison.OrdinalIgnoreCase))
						{
							if (WavDataChunkSamples != 0)
							{
								binaryplay = new BinaryReader(File.OpenRead(SzFile));
							}
						}
						else if (!string.IsNullOrEmpty(Text))
						{
							streamplay = new StreamReader(SzFile);
						}
					}
					if (binaryplay != null)
					{
						binaryplay.BaseStream.Position = lWavData;
					}
					else if (streamplay != null)
					{
						streamplay.Dispose();
						streamplay = new StreamReader(SzFile);
						for (int i = 0; i < CsvHeaders; i++)
							streamplay.ReadLine();
					}
				}
				catch (Exception)
				{
					IClose();
				}
				Position = 0;
			}
		}

		/// <summary>
		/// Reads up to c samples of the selected channel into rg and returns how many were read: 0
		/// at the end of the file or when no file is open. CSV lines that do not hold a number in
		/// the channel's column are skipped. SMin and SMax follow the samples.
		/// </summary>
		public unsafe int Read(double* rg, int c)
		{
			lock (this)
			{
				int n = 0;
				int ch = Math.Max(Channel.Index, 0);
				double d;
				try
				{
					if (binaryplay != null)
					{
						int cb = (int)WavBitsPerSamples / 8;
						while (n < c && Position < WavDataChunkSamples)
						{
							byte[] rgb = binaryplay.ReadBytes((int)WavBlockAlign);
							if (rgb.Length < WavBlockAlign)
								break;
							int i = ch * cb;
							if (WavFmtCode == 3)
								d = (cb == 4) ? BitConverter.ToSingle(rgb, i) : BitConverter.ToDouble(rgb, i);
							else if (cb == 1)
								d = rgb[i];
							else if (cb == 2)
								d = BitConverter.ToInt16(rgb, i);
							else if (cb == 3)
								d = (rgb[i] | (rgb[i + 1] << 8) | ((sbyte)rgb[i + 2] << 16));
							else
								d = BitConverter.ToInt32(rgb, i);
							rg[n++] = Sample(d);
							Position++;
						}
					}
					else if (streamplay != null)
					{
						string sz;
						while (n < c && (sz = streamplay.ReadLine()) != null)
						{
							string[] rgsz = SplitLine(sz, chCsvSeparator);
							if (ch >= rgsz.Length || !ParseNumber(rgsz[ch], out d) || double.IsNaN(d) || double.IsInfinity(d))
								continue;
							rg[n++] = Sample(d);
							Position++;
						}
					}
				}
				catch (Exception)
				{
					IClose();
				}
				return n;
			}
		}

		double Sample(double d)
		{
			d = (d + Offset) * Scale;
			if (d < SMin)
				SMin = d;
			if (d > SMax)
				SMax = d;
			return d;
		}

		/// <summary>
		/// Closes the file and disposes the channel list.
		/// </summary>
		void DisposeManaged()
		{
			lock (this)
			{
				IClose();
			}
			if (Channel != null)
				Channel.Dispose();
		}
	}
}
