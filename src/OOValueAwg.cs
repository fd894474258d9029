using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public partial class OOValueAwg : OOValue
	{
		public BindingList<OOAwgBuffer> Buffer;

		protected int iSize;

		public void PresetAdd(OOAwgBuffer p)
		{
			if (p == null)
				return;
			// Limited to 16 presets. A buffer beyond that is dropped without being added or
			// disposed.
			if (Preset.Count >= 16)
				return;
			// Starts at 1 and rescans after each clash until no buffer uses the value. With
			// indices 2 and 1 present the result is 3.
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
			// The buffer just added becomes the selected one.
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
			// Keeps the selection in range. It becomes -1 when the list is empty.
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
			// SaveData 0 saves nothing, 1 saves only the selected buffer as slot 0, and higher
			// values save all of them.
			if (cfg.SaveData == 0)
				return;
			// Keys get a double dot, such as "key..count". LoadSettings builds them the same way.
			szKey += ".";
			int c = Preset.Count;
			if (cfg.SaveData == 1)
				c = Math.Min(1, c);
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
			// Existing buffers are disposed before loading.
			PresetClear();

			cfg = Utils.WhichSettings(cfg2, "awg.load.data", true);

			int c = cfg.Get(szKey + ".count", 0);
			for (int i = 0; i < c; i++)
			{
				Utils.frmLoader.AddLog(".");
				int n = cfg.Get(szKey + ".size." + i, 0);
				// Entries with size 0 or unreadable data are skipped. A stored index of 0 is
				// renumbered by PresetAdd.
				if (n <= 0)
					continue;
				p = new OOAwgBuffer(n);
				p.RawName = cfg.Get(szKey + ".rawname." + i, "Edit");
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
				iSize = value;
				// Changing Size resizes every buffer, not just the selected one.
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
			// Only the first buffer is reached through BData.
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
			PresetAdd(new OOAwgBuffer(Size));
		}

		public override string this[string sz]
		{
			get
			{
				if (SzEq(sz, "Normalize"))
				{
					Buffer[0].DoNorm();
					DoEvent();
					return "True";
				}
				else
					return "False";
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
