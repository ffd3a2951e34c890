/*
 * Adds boolean resolution state to a fragment's resolved info. Each property stores its value as
 * one bit of a long flag word through the inherited GetFlag and SetFlag, so a setter changes only
 * its own bit and leaves the others as they were.
 */
using System.Drawing.Design;
using System.ComponentModel;
using C1.FenleVel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

namespace C1.FenleVel
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FieldResolvedInfo : FragmentResolvedInfo, ITextResolvedInfo, IAreaResolvedInfo
	{
		/// <summary>
		/// Each constant is a distinct single bit, from bit 30 up to bit 36, so no two properties
		/// share storage. The values from 0x100000000 up do not fit an int, which is why every
		/// constant here is declared long.
		/// </summary>
		internal const long c_flgIsTabPositionsResolved = 0x40000000L;
		internal const long c_flgIsTextIndentResolved = 0x80000000L;
		internal const long c_flgIsLinesDirectionResolved = 0x100000000L;
		internal const long c_flgChildrenProcessing = 0x200000000L;
		internal const long c_flgAutoSizeRequested = 0x400000000L;

		/// <summary>
		/// This pair of bits is kept apart from AutoSizeRequested, so the height and the width can
		/// each be marked resolved on their own.
		/// </summary>
		internal const long c_flgAutoHeightResolved = 0x800000000L;
		internal const long c_flgAutoWidthResolved = 0x1000000000L;

		/// <exclude/>
		public bool IsTabPositionsResolved
		{
			get { return GetFlag(c_flgIsTabPositionsResolved); }
			set { SetFlag(c_flgIsTabPositionsResolved, value); }
		}

		/// <exclude/>
		public bool IsTextIndentResolved
		{
			get { return GetFlag(c_flgIsTextIndentResolved); }
			set { SetFlag(c_flgIsTextIndentResolved, value); }
		}

		/// <exclude/>
		public bool IsLinesDirectionResolved
		{
			get { return GetFlag(c_flgIsLinesDirectionResolved); }
			set { SetFlag(c_flgIsLinesDirectionResolved, value); }
		}

		/// <exclude/>
		public bool IsChildrenProcessing
		{
			// Reading this property tests one bit of the flag word. Setting it to false clears
			// only that bit.
			get { return GetFlag(c_flgChildrenProcessing); }
			set { SetFlag(c_flgChildrenProcessing, value); }
		}

		/// <exclude/>
		public bool AutoSizeRequested
		{
			get { return GetFlag(c_flgAutoSizeRequested); }
			set { SetFlag(c_flgAutoSizeRequested, value); }
		}

		/// <exclude/>
		public bool AutoHeightResolved
		{
			get { return GetFlag(c_flgAutoHeightResolved); }
			set { SetFlag(c_flgAutoHeightResolved, value); }
		}

		/// <exclude/>
		public bool AutoWidthResolved
		{
			get { return GetFlag(c_flgAutoWidthResolved); }
			set { SetFlag(c_flgAutoWidthResolved, value); }
		}
	}
}
