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
		/// <summary>
		/// Reads a comment record of a page metafile. The comments this engine writes start with a
		/// marker: 0x88880001 (anchor "%PDFName|...", or outline "%PDFHdr|level|caption"),
		/// 0x88880002 (begin of a hyperlink) and the report engine's 0x88776601 (link "%PDFLink|..."
		/// or anchor), each followed by a rectangle (left, top, right, bottom) and a tag; 0x88776604
		/// and 0x88880004 (C1MetafileInfo) with a tag only; 0x88880003 (end of a hyperlink). A tag
		/// is a character count and UTF-16 text. GDI comment records carry the comment size before
		/// the comment; GDI+ comment records hold the comment alone. Returns false for any other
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
			try
			{
				using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
				{
					if (recordType == EmfPlusRecordType.EmfGdiComment)
						reader.ReadUInt32();
					uint marker = reader.ReadUInt32();
					switch (marker)
					{
						case 0x88880001u:
						case 0x88776601u:
							rect = ReadRect(reader);
							tag = ReadTag(reader);
							type = GetTagType(tag);
							break;
						case 0x88776604u:
							tag = ReadTag(reader);
							type = GetTagType(tag);
							break;
						case 0x88880002u:
							rect = ReadRect(reader);
							tag = ReadTag(reader);
							type = CommentRecordTypeEnum.C1DocumentLinkBegin;
							break;
						case 0x88880003u:
							type = CommentRecordTypeEnum.C1DocumentLinkEnd;
							break;
						case 0x88880004u:
							tag = ReadTag(reader);
							type = CommentRecordTypeEnum.C1MetafileInfo;
							break;
					}
				}
			}
			catch (EndOfStreamException)
			{
				type = CommentRecordTypeEnum.Unknown;
			}
			return type != CommentRecordTypeEnum.Unknown;
		}

		private static Rectangle ReadRect(BinaryReader reader)
		{
			int left = reader.ReadInt32();
			int top = reader.ReadInt32();
			int right = reader.ReadInt32();
			int bottom = reader.ReadInt32();
			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		private static string ReadTag(BinaryReader reader)
		{
			int count = (int)reader.ReadUInt32();
			byte[] text = reader.ReadBytes(2 * count);
			if (text.Length != 2 * count)
				throw new EndOfStreamException();
			return Encoding.Unicode.GetString(text);
		}

		private static CommentRecordTypeEnum GetTagType(string tag)
		{
			if (tag.StartsWith("%PDFLink|"))
				return CommentRecordTypeEnum.TalleRenLink;
			if (tag.StartsWith("%PDFName|"))
				return CommentRecordTypeEnum.TalleRenAnchor;
			if (tag.StartsWith("%PDFHdr|"))
				return CommentRecordTypeEnum.TalleRenOutline;
			return CommentRecordTypeEnum.Unknown;
		}

		/// <summary>
		/// Gets the bounds of a drawing record of an enhanced metafile: the records whose data
		/// starts with their bounding (or box) rectangle. Returns false for other records and for
		/// records with empty bounds.
		/// </summary>
		internal static unsafe bool GetEmfRecordRect(EmfPlusRecordType recordType, IntPtr data, ref Rectangle rect)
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
				case EmfPlusRecordType.EmfPolyDraw16:
				case EmfPlusRecordType.EmfEllipse:
				case EmfPlusRecordType.EmfRectangle:
				case EmfPlusRecordType.EmfRoundRect:
				case EmfPlusRecordType.EmfArcTo:
				case EmfPlusRecordType.EmfChord:
				case EmfPlusRecordType.EmfPie:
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
					int* bounds = (int*)data.ToPointer();
					if (bounds[2] < bounds[0] || bounds[3] < bounds[1])
						return false;
					rect = Rectangle.FromLTRB(bounds[0], bounds[1], bounds[2], bounds[3]);
					return true;
			}
			return false;
		}
	}
}
