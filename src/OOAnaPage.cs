/*
 * Keeps a 57-byte unmanaged record in pdat, zeroed with its first int set to 57 and the int at
 * offset 4 set to 2, and fills it from another record when one is given; Dispose releases it
 * through ReleaseData.
 */
namespace Instrumentation
{
    using System;
    using System.Runtime.InteropServices;

	public partial class OOAnaPage : IDisposable
	{
		public unsafe _DATLOG* pdat;

		public double TimeBase;

		public double TimePosition;

		public unsafe OOAnaPage(_DATLOG* pd)
		{
			_DATLOG* buffer;
			nint field;
			pdat = (_DATLOG*)Module1.@new(57u);
			buffer = pdat;
			Module1.memset(buffer, 0, 57u);
			*(int*)pdat = 57;
			field = (nint)pdat + 4;
			*(int*)field = 2;
			if (pd != null)
			{
				Module1.memcpy(pdat, pd, 57u);
				// Clears the pointer copied at offset 53 so pdat does not share the source's
				// block.
				field = (nint)pdat + 53;
				*(int*)field = 0;
				Alloc();
				if (*(int*)((nint)pd + 53) != 0)
				{
					// Copies (int at offset 49) × 4 bytes from the source's block at offset 53
					// into pdat's.
					Module1.memcpy((void*)*(int*)((nint)pdat + 53), (void*)*(int*)((nint)pd + 53), (uint)(*(int*)((nint)pdat + 49) * 4));
				}
			}
		}

		/// <summary>
		/// With disposing false, nothing is released.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseData();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
