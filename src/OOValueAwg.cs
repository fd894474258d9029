/*
 * Keeps up to 16 custom AWG waveforms as OOAwgBuffer objects in Buffer, in step with the base
 * class preset names. Entry i of Buffer belongs to preset i, and each add, remove and clear
 * updates both lists and disposes the removed buffers. Waveforms come from files (PresetAddFile),
 * from settings (LoadSettings) or as new buffers (Reset), and all of them pass through PresetAdd,
 * which gives each one a unique Index. Size applies to every buffer. The BData accessors and
 * Normalize act only on the first buffer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Instrumentation
{
	public partial class OOValueAwg : OOValue
	{
		public BindingList<OOAwgBuffer> Buffer;

		protected int iSize;

		public OOValueAwg(string szCfg)
			: base(szCfg)
		{
			bool fSuccess = false;
			try
			{
				Buffer = new BindingList<OOAwgBuffer>();
				// Every custom waveform of this value holds this many samples.
				iSize = 4096;
				Name = "Custom";
				LName = Name;
				fSuccess = true;
			}
			finally
			{
				if (!fSuccess)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Reads a custom waveform from a CSV or text file, one sample per line. Lines starting with
		/// # and the header lines before the first number are skipped. With two or more columns the
		/// second is used when the first is a time column or there is no header. The samples are
		/// stretched to -1..1 and resampled to Size. Returns null on success, otherwise the reason
		/// the file was refused.
		/// </summary>
		public unsafe string PresetAddFile(string szFile)
		{
			List<double> rg = new List<double>();
			string[] rgHeader = null;
			int col = -1;
			int line = 0;
			double d;
			// The same limit of 16 that PresetAdd enforces.
			if (Preset.Count >= 16)
				return "The list already holds 16 custom waveforms. Remove one first.";
			try
			{
				char sep = OOAwgPlayer.FindSeparator(szFile);
				using (StreamReader sr = new StreamReader(szFile))
				{
					string sz;
					while ((sz = sr.ReadLine()) != null)
					{
						line++;
						sz = sz.Trim();
						if (sz.Length == 0 || sz.StartsWith("#"))
							continue;
						string[] rgsz = OOAwgPlayer.SplitLine(sz, sep);
						if (col < 0)
						{
							// Non-numeric lines before the first number are kept as the header,
							// and the last one wins; the first numeric line fixes the column.
							if (!OOAwgPlayer.ParseNumber(rgsz[0], out d))
							{
								rgHeader = rgsz;
								continue;
							}
							// Example: a header 'time,volt' followed by '0,0.5' picks column 1,
							// lines of '0,0.5' with no header also pick column 1, and a header
							// 'volt,current' picks column 0.
							col = (rgsz.Length > 1 && (rgHeader == null || rgHeader[0].StartsWith("time", StringComparison.OrdinalIgnoreCase))) ? 1 : 0;
						}
						// Every line after that must hold a finite number in the chosen column, or
						// the whole file is refused with that line number.
						if (col >= rgsz.Length || !OOAwgPlayer.ParseNumber(rgsz[col], out d) || double.IsNaN(d) || double.IsInfinity(d))
							return "Line " + line + " does not hold a valid number.";
						rg.Add(d);
					}
				}
			}
			catch (Exception e)
			{
				return e.Message;
			}
			if (rg.Count < 2)
				return "The file holds no waveform samples.";

			OOAwgBuffer pFile = new OOAwgBuffer(rg.Count);
			for (int i = 0; i < rg.Count; i++)
				pFile.Data[i] = rg[i];
			// pFile only feeds Clone, which makes a copy with Size samples, and is disposed
			// afterwards.
			OOAwgBuffer p = pFile.Clone(Size);
			pFile.Dispose();
			p.DoNorm();
			p.RawName = Path.GetFileNameWithoutExtension(szFile);
			PresetAdd(p);
			return null;
		}

		/// <summary>
		/// Writes the selected waveform, one sample per line after a # line with its name and size.
		/// fUS picks '.' and ','; otherwise the current culture is used. fTab separates with tabs.
		/// The separator in the # line lets PresetAddFile tell a decimal comma from a separator.
		/// </summary>
		public unsafe void SaveFile(string szFile, bool fUS, bool fTab)
		{
			if (Index < 0 || Index >= Buffer.Count)
				return;
			// InvariantCulture writes '.' as the decimal point, which matches the ',' separator
			// chosen for fUS.
			CultureInfo ci = fUS ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
			OOAwgBuffer p = Buffer[Index];
			using (StreamWriter sw = new StreamWriter(szFile))
			{
				sw.WriteLine("#" + p.Name + (fTab ? "\t" : (fUS ? "," : ci.TextInfo.ListSeparator)) + p.Size);
				for (int i = 0; i < p.Size; i++)
					sw.WriteLine(p.Data[i].ToString("R", ci));
			}
		}

		/// <summary>
		/// Disposes the buffers.
		/// </summary>
		void DisposeManaged()
		{
			if (Buffer == null)
				return;
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i] != null)
					Buffer[i].Dispose();
			}
			Buffer.Clear();
		}

		public void PresetAdd(OOAwgBuffer p)
		{
			if (p == null)
				return;
			if (Preset.Count >= 16)
				return;
			// An Index of 0 or less gets the lowest free number counting from 1, and each
			// collision restarts the scan. Example: with Indexes 1 and 2 taken, 1 collides, then 2
			// collides, and 3 is kept.
			if (p.Index <= 0)
			{
				p.Index = 1;
				for (int i = 0; i < Buffer.Count; i++)
				{
					if (p.Index == Buffer[i].Index)
					{
						p.Index = Buffer[i].Index + 1;
						i = -1;
					}
				}
			}
			p.DoChop();
			Buffer.Add(p);
			base.PresetAdd(p.Name);
			// The new waveform becomes the selection.
			Index = Preset.Count - 1;
		}

		public override void PresetRemove(int i)
		{
			if (Buffer == null || i < 0 || i >= Buffer.Count)
				return;

			if (Buffer[i] != null)
				Buffer[i].Dispose();
			Buffer.RemoveAt(i);
			base.PresetRemove(i);
			// Removing the last entry moves the selection to the new last one, or to -1 when none
			// are left.
			if (Index >= Preset.Count)
				Index = Preset.Count - 1;
		}

		public override void PresetClear()
		{
			if (Buffer == null)
				return;
			while (Buffer.Count != 0)
			{
				if (Buffer[0] != null)
					Buffer[0].Dispose();
				Buffer.RemoveAt(0);
			}

			base.PresetClear();
			Index = -1;
		}

		public override void SaveSettings(AppSettings cfg, string szKey)
		{
			if (cfg.SaveData == 0)
				return;
			szKey += ".";
			int c = Preset.Count;
			// SaveData 1 stores only the selected waveform, as entry 0; higher levels store all of
			// them.
			if (cfg.SaveData == 1)
				c = Math.Min(1, c);
			// Keys are szKey plus '.' followed by '.count', '.size.i' and so on, and LoadSettings
			// builds them the same way.
			cfg.Set(szKey + ".count", c);
			if (cfg.SaveData == 1)
			{
				if (c > 0)
				{
					int i2 = Buffer[Index].Size;
					cfg.Set(szKey + ".size.0", i2);
					cfg.Set(szKey + ".rawname.0", Buffer[Index].RawName);
					cfg.Set(szKey + ".index.0", Buffer[Index].Index);
					unsafe
					{
						cfg.SetArray(szKey + ".data.0", Buffer[Index].Data, i2);
					}
				}
			}
			else
			{
				for (int i = 0; i < c; i++)
				{
					Utils.frmLoader.AddLog(".");
					int i2 = Buffer[i].Size;
					cfg.Set(szKey + ".size." + i, i2);
					cfg.Set(szKey + ".rawname." + i, Buffer[i].RawName);
					cfg.Set(szKey + ".index." + i, Buffer[i].Index);
					unsafe
					{
						cfg.SetArray(szKey + ".data." + i, Buffer[i].Data, i2);
					}
				}
			}
			base.SaveSettings(cfg, szKey + ".selected");
		}

		public override void LoadSettings(AppSettings cfg2, string szKey)
		{
			AppSettings cfg = null;
			OOAwgBuffer p = null;

			szKey += ".";
			PresetClear();

			cfg = Utils.WhichSettings(cfg2, "awg.load.data", true);

			int c = cfg.Get(szKey + ".count", 0);
			for (int i = 0; i < c; i++)
			{
				Utils.frmLoader.AddLog(".");
				int n = cfg.Get(szKey + ".size." + i, 0);
				// Entries with no size or unreadable data are skipped, so the loaded list can be
				// shorter than the stored count.
				if (n <= 0)
					continue;
				p = new OOAwgBuffer(n);
				p.RawName = cfg.Get(szKey + ".rawname." + i, "Edit");
				// PresetAdd keeps a stored Index above 0 and assigns a new one for 0.
				p.Index = cfg.Get(szKey + ".index." + i, 0);
				unsafe
				{
					if (!cfg.GetArray(szKey + ".data." + i, p.Data, n))
						continue;
				}
				p.DoImage();
				PresetAdd(p);
			}

			base.LoadSettings(cfg, szKey + ".selected");
		}

		public int Size
		{
			set
			{
				// Resizes every buffer already held, and later buffers use the new size too.
				iSize = value;
				for (int i = 0; i < Buffer.Count; i++)
					Buffer[i].Size = value;
			}
			get
			{
				return iSize;
			}
		}

		public override unsafe void set_BData(int i, double d)
		{
			// Only the first buffer is read or written; an out-of-range index is ignored on write
			// and reads back as NaN.
			if (i < 0 || i >= Size || Buffer.Count == 0 || Buffer[0].Data == null)
				return;
			Buffer[0].Data[i] = d;
		}
		public override unsafe double get_BData(int i)
		{
			if (i < 0 || i >= Size || Buffer.Count == 0 || Buffer[0].Data == null)
				return double.NaN;
			return Buffer[0].Data[i];
		}
		public override int BLength
		{
			get
			{
				return Size;
			}
		}

		public override void Reset()
		{
			// Appends a new buffer of Size samples and selects it, leaving the existing ones
			// unchanged.
			PresetAdd(new OOAwgBuffer(Size));
		}

		public override string get_Text(string sz)
		{
			
				// Normalize runs DoNorm on the first buffer, raises the event and answers True;
				// any other name answers False.
				if (SzEq(sz, "Normalize"))
				{
					Buffer[0].DoNorm();
					DoEvent();
					return "True";
				}
				else
					return "False";
			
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
