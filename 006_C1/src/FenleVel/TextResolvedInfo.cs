/*
 * Adds three text resolution flags to FragmentResolvedInfo, each stored as one bit through the
 * base GetFlag and SetFlag methods.
 */
using System.ComponentModel;

namespace C1.FenleVel
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TextResolvedInfo : FragmentResolvedInfo, ITextResolvedInfo
	{
		/// <summary>
		/// These are bits 30, 31 and 32, typed as long so that values above the int range stay
		/// exact positive masks.
		/// </summary>
		internal const long c_flgIsTabPositionsResolved = 0x40000000L;
		internal const long c_flgIsTextIndentResolved = 0x80000000L;
		internal const long c_flgIsLinesDirectionResolved = 0x100000000L;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsTabPositionsResolved
		{
			get { return GetFlag(c_flgIsTabPositionsResolved); }
			set { SetFlag(c_flgIsTabPositionsResolved, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsTextIndentResolved
		{
			get { return GetFlag(c_flgIsTextIndentResolved); }
			set { SetFlag(c_flgIsTextIndentResolved, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsLinesDirectionResolved
		{
			get { return GetFlag(c_flgIsLinesDirectionResolved); }
			set { SetFlag(c_flgIsLinesDirectionResolved, value); }
		}
	}
}
