using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace C1.FenleVel
{
	internal static partial class HyperlinksHelper
	{
		// Markers written at the start of the comment records (see the Encode methods and
		// C1Page's outlines and C1MetafileInfo).
		private const uint c_CommentPublic = 0x88880001;
		private const uint c_CommentLinkBegin = 0x88880002;
		private const uint c_CommentLinkEnd = 0x88880003;
		private const uint c_CommentMetafileInfo = 0x88880004;

		private static bool IsCommentMarker(uint value)
		{
			return value >= c_CommentPublic && value <= c_CommentMetafileInfo;
		}

		/// <summary>
		/// Reads a comment record written by this library. The data of an EMF comment record
		/// starts with the byte count of the comment, the data of an EMF+ comment with the comment
		/// itself; both are accepted. The comment is a marker, then for links, anchors and
		/// outlines the rectangle (left, top, right, bottom) and the tag (character count and
		/// UTF-16 characters); the metafile info has only the tag, a link end only the marker. The
		/// kind of a public record follows from the prefix of its tag. Returns false for any other
		/// comment.
		/// </summary>
		internal static bool ParseCommentRecord(IntPtr data, int dataSize, EmfPlusRecordType recordType,
			out CommentRecordTypeEnum type, out string tag, out Rectangle rect)
		{
			type = CommentRecordTypeEnum.Unknown;
			tag = null;
			rect = Rectangle.Empty;
			if (data == IntPtr.Zero || dataSize < 4)
				return false;
			byte[] bytes = new byte[dataSize];
			Marshal.Copy(data, bytes, 0, dataSize);
			int offset;
			if (IsCommentMarker(BitConverter.ToUInt32(bytes, 0)))
				offset = 0;
			else if (dataSize >= 8 && IsCommentMarker(BitConverter.ToUInt32(bytes, 4)))
				offset = 4;
			else
				return false;

			BinaryReader reader = new BinaryReader(new MemoryStream(bytes, offset, dataSize - offset));
			try
			{
				uint marker = reader.ReadUInt32();
				switch (marker)
				{
					case c_CommentLinkEnd:
						type = CommentRecordTypeEnum.C1DocumentLinkEnd;
						return true;
					case c_CommentMetafileInfo:
						tag = ReadTag(reader);
						type = CommentRecordTypeEnum.C1MetafileInfo;
						return true;
				}
				int left = reader.ReadInt32();
				int top = reader.ReadInt32();
				int right = reader.ReadInt32();
				int bottom = reader.ReadInt32();
				rect = Rectangle.FromLTRB(left, top, right, bottom);
				tag = ReadTag(reader);
				if (marker == c_CommentLinkBegin)
				{
					type = CommentRecordTypeEnum.C1DocumentLinkBegin;
					return true;
				}
				if (tag.StartsWith("%PDFLink|") || tag.StartsWith("Link|"))
					type = CommentRecordTypeEnum.TalleRenLink;
				else if (tag.StartsWith("%PDFName|") || tag.StartsWith("Name|"))
					type = CommentRecordTypeEnum.TalleRenAnchor;
				else if (tag.StartsWith("%PDFHdr|"))
					type = CommentRecordTypeEnum.TalleRenOutline;
				else
					return false;
				return true;
			}
			catch (EndOfStreamException)
			{
				// A record cut short is not one of ours.
				type = CommentRecordTypeEnum.Unknown;
				tag = null;
				rect = Rectangle.Empty;
				return false;
			}
		}

		private static string ReadTag(BinaryReader reader)
		{
			uint length = reader.ReadUInt32();
			byte[] chars = reader.ReadBytes((int)Math.Min(2L * length, reader.BaseStream.Length - reader.BaseStream.Position));
			return Encoding.Unicode.GetString(chars);
		}

		/// <summary>
		/// Gets the bounds (in device units) of an EMF drawing record whose data starts with its
		/// bounding rectangle: lines, curves, polygons, paths, regions, bitmaps, text and
		/// gradients. Returns false for other records and for records with empty bounds.
		/// </summary>
		internal static bool GetEmfRecordRect(EmfPlusRecordType recordType, IntPtr data, ref Rectangle r)
		{
			if (data == IntPtr.Zero)
				return false;
			switch (recordType)
			{
				case EmfPlusRecordType.EmfPolyBezier:
				case EmfPlusRecordType.EmfPolygon:
				case EmfPlusRecordType.EmfPolyline:
				case EmfPlusRecordType.EmfPolyBezierTo:
				case EmfPlusRecordType.EmfPolyLineTo:
				case EmfPlusRecordType.EmfPolyPolyline:
				case EmfPlusRecordType.EmfPolyPolygon:
				case EmfPlusRecordType.EmfPolyBezier16:
				case EmfPlusRecordType.EmfPolygon16:
				case EmfPlusRecordType.EmfPolyline16:
				case EmfPlusRecordType.EmfPolyBezierTo16:
				case EmfPlusRecordType.EmfPolylineTo16:
				case EmfPlusRecordType.EmfPolyPolyline16:
				case EmfPlusRecordType.EmfPolyPolygon16:
				case EmfPlusRecordType.EmfPolyDraw:
				case EmfPlusRecordType.EmfPolyDraw16:
				case EmfPlusRecordType.EmfFillPath:
				case EmfPlusRecordType.EmfStrokeAndFillPath:
				case EmfPlusRecordType.EmfStrokePath:
				case EmfPlusRecordType.EmfFillRgn:
				case EmfPlusRecordType.EmfFrameRgn:
				case EmfPlusRecordType.EmfInvertRgn:
				case EmfPlusRecordType.EmfPaintRgn:
				case EmfPlusRecordType.EmfBitBlt:
				case EmfPlusRecordType.EmfStretchBlt:
				case EmfPlusRecordType.EmfMaskBlt:
				case EmfPlusRecordType.EmfPlgBlt:
				case EmfPlusRecordType.EmfSetDIBitsToDevice:
				case EmfPlusRecordType.EmfStretchDIBits:
				case EmfPlusRecordType.EmfExtTextOutA:
				case EmfPlusRecordType.EmfPolyTextOutA:
				case EmfPlusRecordType.EmfPolyTextOutW:
				case EmfPlusRecordType.EmfAlphaBlend:
				case EmfPlusRecordType.EmfTransparentBlt:
				case EmfPlusRecordType.EmfGradientFill:
					break;
				default:
					return false;
			}
			int left = Marshal.ReadInt32(data, 0);
			int top = Marshal.ReadInt32(data, 4);
			int right = Marshal.ReadInt32(data, 8);
			int bottom = Marshal.ReadInt32(data, 12);
			// Bounds that were not collected are stored as an empty (inverted) rectangle.
			if (right < left || bottom < top)
				return false;
			r = Rectangle.FromLTRB(left, top, right, bottom);
			return true;
		}
	}
}
