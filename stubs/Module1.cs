// Stand-in for the device's native engine library and its C runtime helpers (Module1: @new, delete,
// malloc, memset, memcpy, SetForegroundWindow and the FDinst* entry points).
//
// They share one allocator, LowHeap: it hands out ZEROED memory below 2 GB, because the
// program keeps block addresses in 4-byte slots of the native blocks (see DeviceBlocks.cs). On
// x86-64 Linux it maps memory with MAP_32BIT; elsewhere (arm64) it maps with address hints below
// 2 GB and checks the result. Small blocks come from 16-byte size classes carved out of 4 MB chunks.
//
// The FDinst* functions forward to the demo device in DemoDevice.cs. They return 1 on success and 0
// on a bad device index, channel or size.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Instrumentation;

/// <summary>The native engine's C runtime helpers and FDinst* entry points.</summary>
public static unsafe partial class Module1
{
	/* ---- memory ---- */
	public static void* @new(long cb) { return LowHeap.Alloc(cb); }
	public static void* malloc(long cb) { return LowHeap.Alloc(cb); }
	public static void delete(void* p) { LowHeap.Free(p); }
	public static void free(void* p) { LowHeap.Free(p); }
	public static void* memset(void* p, int v, long cb) { LowHeap.Fill(p, (byte)v, cb); return p; }
	public static void* memset(IntPtr p, int v, long cb) { LowHeap.Fill((void*)p, (byte)v, cb); return (void*)p; }
	public static void* memcpy(void* pDst, void* pSrc, long cb) { LowHeap.Copy(pDst, pSrc, cb); return pDst; }

	/* ---- windows ---- */
	[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
	static extern int SetForegroundWindowWin32(IntPtr hwnd);

	/// <summary>
	/// Brings the window forward. user32 exists only on Windows; elsewhere the form that owns the
	/// handle (or the main form when the handle is unknown) is activated.
	/// </summary>
	public static int SetForegroundWindow(IntPtr hwnd)
	{
		if (Environment.OSVersion.Platform == PlatformID.Win32NT && hwnd != IntPtr.Zero)
			return SetForegroundWindowWin32(hwnd);
		Form frm = hwnd != IntPtr.Zero ? Control.FromHandle(hwnd) as Form : null;
		if (frm == null) frm = OOControl.frmMain;
		if (frm == null && Application.OpenForms.Count > 0) frm = Application.OpenForms[0];
		if (frm == null) return 0;
		frm.Activate();
		return 1;
	}

	/* ---- device engine ---- */
	public static int FDinstDevCfg(int idev, _CFGDEV* pcfg) { return DemoDevice.DevCfg(idev, pcfg); }

	public static int FDinstOscCfg(int idev, _CFGOSC* pcfg, int fStart) { return DemoDevice.OscCfg(idev, pcfg, fStart); }
	public static int FDinstOscCfg(int idev, int pcfg, int fStart) { return DemoDevice.OscCfg(idev, (_CFGOSC*)(uint)pcfg, fStart); }
	public static int FDinstOscSts(int idev, _STSOSC* psts, _DATOSC* pdat) { return DemoDevice.OscSts(idev, psts, pdat); }

	public static int FDinstLogCfg(int idev, _CFGLOG* pcfg, int fStart) { return DemoDevice.LogCfg(idev, pcfg, fStart); }
	public static int FDinstLogCfg(int idev, int pcfg, int fStart) { return DemoDevice.LogCfg(idev, (_CFGLOG*)(uint)pcfg, fStart); }
	public static int FDinstLogSts(int idev, _STSLOG* psts, _DATLOG* pdat) { return DemoDevice.LogSts(idev, psts, pdat); }

	public static int FDinstAwgCfg(int idev, uint ch, _CFGAWG* pcfg, int fStart) { return DemoDevice.AwgCfg(idev, ch, pcfg, fStart); }
	public static int FDinstAwgCfg(int idev, uint ch, uint pcfg, int fStart) { return DemoDevice.AwgCfg(idev, ch, (_CFGAWG*)pcfg, fStart); }
	public static int FDinstAwgSts(int idev, uint ch, _STSAWG* psts) { return DemoDevice.AwgSts(idev, ch, psts); }

	public static int FDinstPwrCfg(int idev, _CFGPWR* pcfg) { return DemoDevice.PwrCfg(idev, pcfg); }
	public static int FDinstPwrCfg(int idev, int pcfg) { return DemoDevice.PwrCfg(idev, (_CFGPWR*)(uint)pcfg); }
	public static int FDinstPwrSts(int idev, _STSPWR* psts) { return DemoDevice.PwrSts(idev, psts); }

	public static int FDinstNumCfg(int idev, _CFGNUM* pcfg, int fStart) { return DemoDevice.NumCfg(idev, pcfg, fStart); }
	public static int FDinstNumCfg(int idev, int pcfg, int fStart) { return DemoDevice.NumCfg(idev, (_CFGNUM*)(uint)pcfg, fStart); }
	public static int FDinstNumSts(int idev, _STSNUM* psts) { return DemoDevice.NumSts(idev, psts); }

	public static int FDinstSioCfg(int idev, _CFGSIO* pcfg) { return DemoDevice.SioCfg(idev, pcfg); }
	public static int FDinstSioCfg(int idev, int pcfg) { return DemoDevice.SioCfg(idev, (_CFGSIO*)(uint)pcfg); }
	public static int FDinstSioSts(int idev, _STSSIO* psts) { return DemoDevice.SioSts(idev, psts); }

	public static int FDinstCalibrate(int idev, float* pIn, float* pOut, int cb, int id) { return DemoDevice.Calibrate(idev, pIn, pOut, cb, id); }
	public static int FDinstUseCalibration(int idev, int fs) { return DemoDevice.UseCalibration(idev, fs); }
}

namespace Instrumentation
{
	/* ------------------------------------------------------------ */
	/// <summary>Zeroed native memory below 2 GB, shared by every memory host.</summary>
	public static unsafe class LowHeap
	{
		const long cbChunk = 4L << 20;
		const int cClass = 13;              // 16 .. 65536 bytes
		const long cbLimit = 0x80000000L;   // 2 GB

		static readonly object lck = new object();
		static readonly Stack<long>[] rgFree = new Stack<long>[cClass];
		static readonly Dictionary<long, int> rgClassOf = new Dictionary<long, int>();
		static readonly Dictionary<long, long> rgLarge = new Dictionary<long, long>();
		static long pChunk, pChunkEnd;
		static long pHint = 0x10000000L;

		[DllImport("libc", EntryPoint = "mmap", SetLastError = true)]
		static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
		[DllImport("libc", EntryPoint = "munmap", SetLastError = true)]
		static extern int munmap(IntPtr addr, UIntPtr length);
		[DllImport("kernel32.dll", EntryPoint = "VirtualAlloc", SetLastError = true)]
		static extern IntPtr VirtualAlloc(IntPtr addr, UIntPtr size, uint type, uint protect);
		[DllImport("kernel32.dll", EntryPoint = "VirtualFree", SetLastError = true)]
		static extern int VirtualFree(IntPtr addr, UIntPtr size, uint type);

		const int PROT_RW = 3;
		const int MAP_PRIVATE_ANON = 0x22;
		const int MAP_32BIT = 0x40;

		/// <summary>Returns cb zeroed bytes (at least 16) at an address below 2 GB.</summary>
		public static void* Alloc(long cb)
		{
			if (cb < 1) cb = 1;
			lock (lck) {
				byte* p;
				int cls = ClassOf(cb);
				if (cls < 0) {
					long cbMap = (cb + 0xFFFF) & ~0xFFFFL;
					p = Map(cbMap);
					rgLarge[(long)p] = cbMap;
					return p;
				}
				long cbBlock = 16L << cls;
				if (rgFree[cls] != null && rgFree[cls].Count > 0) {
					p = (byte*)rgFree[cls].Pop();
				} else {
					if (pChunk + cbBlock > pChunkEnd) {
						pChunk = (long)Map(cbChunk);
						pChunkEnd = pChunk + cbChunk;
					}
					p = (byte*)pChunk;
					pChunk += cbBlock;
				}
				rgClassOf[(long)p] = cls;
				Fill(p, 0, cbBlock);
				return p;
			}
		}

		/// <summary>Releases a block from Alloc; null is ignored.</summary>
		public static void Free(void* pv)
		{
			if (pv == null) return;
			lock (lck) {
				long p = (long)pv;
				int cls;
				long cb;
				if (rgClassOf.TryGetValue(p, out cls)) {
					rgClassOf.Remove(p);
					if (rgFree[cls] == null) rgFree[cls] = new Stack<long>();
					rgFree[cls].Push(p);
				} else if (rgLarge.TryGetValue(p, out cb)) {
					rgLarge.Remove(p);
					Unmap((IntPtr)p, cb);
				}
			}
		}

		public static void Fill(void* pv, byte b, long cb)
		{
			if (pv == null || cb <= 0) return;
			byte* p = (byte*)pv;
			ulong q = b * 0x0101010101010101UL;
			while (cb >= 8) { *(ulong*)p = q; p += 8; cb -= 8; }
			while (cb > 0) { *p++ = b; cb--; }
		}

		public static void Copy(void* pDst, void* pSrc, long cb)
		{
			if (pDst == null || pSrc == null || cb <= 0) return;
			Buffer.MemoryCopy(pSrc, pDst, cb, cb);
		}

		static int ClassOf(long cb)
		{
			int cls = 0;
			while ((16L << cls) < cb) {
				cls++;
				if (cls >= cClass) return -1;
			}
			return cls;
		}

		static byte* Map(long cb)
		{
			IntPtr p;
			if (IntPtr.Size == 4) {
				p = Marshal.AllocHGlobal((IntPtr)cb);
				return (byte*)p;
			}
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
				for (; pHint + cb < cbLimit; pHint += 0x10000) {
					p = VirtualAlloc((IntPtr)pHint, (UIntPtr)(ulong)cb, 0x3000, 4);
					if (p != IntPtr.Zero) { pHint += cb; return (byte*)p; }
				}
				throw new OutOfMemoryException("no address space below 2 GB");
			}
			// x86-64: the kernel places MAP_32BIT mappings below 2 GB. On other architectures the
			// flag is ignored, and the address check sends the request to the hinted search.
			p = mmap(IntPtr.Zero, (UIntPtr)(ulong)cb, PROT_RW, MAP_PRIVATE_ANON | MAP_32BIT, -1, IntPtr.Zero);
			if (p != (IntPtr)(-1)) {
				if ((long)p + cb <= cbLimit) return (byte*)p;
				munmap(p, (UIntPtr)(ulong)cb);
			}
			for (; pHint + cb <= cbLimit; pHint += cb) {
				p = mmap((IntPtr)pHint, (UIntPtr)(ulong)cb, PROT_RW, MAP_PRIVATE_ANON, -1, IntPtr.Zero);
				if (p == (IntPtr)(-1)) continue;
				if ((long)p + cb <= cbLimit) { pHint = (long)p + cb; return (byte*)p; }
				munmap(p, (UIntPtr)(ulong)cb);
			}
			throw new OutOfMemoryException("no address space below 2 GB");
		}

		static void Unmap(IntPtr p, long cb)
		{
			if (IntPtr.Size == 4) Marshal.FreeHGlobal(p);
			else if (Environment.OSVersion.Platform == PlatformID.Win32NT) VirtualFree(p, UIntPtr.Zero, 0x8000);
			else munmap(p, (UIntPtr)(ulong)cb);
		}
	}
}
