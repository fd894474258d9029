namespace Instrumentation
{
    using System;

	public partial class OOAnaPage
	{
		/// <summary>
		/// Gives the page its own sample block: the word count at offset 49 times 4 bytes, twice
		/// that with bit 0 of the flags at offset 16 set (noise), as OOAnaPages.Add reads it. The
		/// block goes in the 4-byte slot at offset 53, so it comes from the allocator that stays
		/// below 2 GB.
		/// </summary>
		unsafe void Alloc()
		{
			nint field;
			int c = *(int*)((nint)pdat + 49);
			if ((*(byte*)((nint)pdat + 16) & 1) != 0)
				c *= 2;
			field = (nint)pdat + 53;
			*(int*)field = (c > 0) ? (int)(nint)Module1.@new((long)c * 4) : 0;
		}

		/// <summary>
		/// Frees the sample block and the header.
		/// </summary>
		unsafe void ReleaseData()
		{
			if (pdat == null)
				return;
			Module1.delete((void*)*(uint*)((nint)pdat + 53));
			Module1.delete(pdat);
			pdat = null;
		}
	}
}
