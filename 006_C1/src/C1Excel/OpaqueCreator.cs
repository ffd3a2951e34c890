/*
 * Writes a workbook's drawings as raw BIFF records into an OpaqueRecordList. For a book owner,
 * Create rebuilds the MSODRAWINGGROUP record, and adds an HFPICTURE record when a sheet has header
 * or footer pictures. For a sheet owner, it writes an MSODRAWING and an OBJ record per shape (plus
 * a ClientTextbox MSODRAWING when needed), and one HFPICTURE record for header and footer
 * pictures. Container lengths that are not yet known are written as placeholders with their
 * offsets recorded. They are filled in later by SetPositions for sheet records and by the loop at
 * the end of CreateDrawingGroup for the group. XLSheetEscher and ObjectWrite both read _shape, and
 * image lookups go through the lists CreateDrawingGroup stores on the book.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using C1.C1Zip;

namespace C1.C1Excel
{
	internal class OpaqueCreator
	{
		/// <summary>
		/// Record list that receives the generated records; Create does nothing when it is null.
		/// </summary>
		private OpaqueRecordList _opaqueTable;
		/// <summary>
		/// Either a C1XLBook or an XLSheet; its type picks the branch of Create, and any other
		/// object makes Book and Sheet null.
		/// </summary>
		private object _owner;
		/// <summary>
		/// Shape currently being written; Create sets it before each XLSheetEscher or ObjectWrite
		/// call, and it keeps the last one afterwards, which the Shape property exposes.
		/// </summary>
		private XLShape _shape;
		/// <summary>
		/// Highest shape id seen by this instance; CreateDrawingGroup raises it for the book, and
		/// the sheet branch of Create raises it before handing out new ids.
		/// </summary>
		private int _maxShapeId = 0;

		internal OpaqueCreator(OpaqueRecordList opaqueTable, object owner)
		{
			_opaqueTable = opaqueTable;
			_owner = owner;
		}

		/// <summary>
		/// Resolves the book through a sheet owner as well, so CreateDrawingGroup and XLSheetEscher
		/// work for either owner kind.
		/// </summary>
		internal C1XLBook Book
		{
			get
			{
				if (_owner is C1XLBook)
					return (C1XLBook)_owner;
				else if (_owner is XLSheet)
					return ((XLSheet)_owner).Book;
				else
					return null;
			}
		}

		internal XLSheet Sheet
		{
			get
			{
				if (_owner is XLSheet)
					return (XLSheet)_owner;
				else
					return null;
			}
		}

		internal XLShape Shape
		{
			get { return _shape; }
		}

		internal void Create()
		{
			if (_opaqueTable == null)
				return;

			if (_owner is C1XLBook)
			{
				// First pass over the sheets: count shape objects, count existing MSODRAWING
				// records, and note whether any sheet needs header or footer pictures.
				int count = 0;
				int drawingCount = 0;
				bool hasDrawingEx = false;

				foreach (XLSheet childSheet in ((C1XLBook)_owner).Sheets)
				{
					if (childSheet._opaqueTable != null)
						foreach (OpaqueRecord rec in childSheet._opaqueTable)
							if (rec.Code == BiffCode.MSODRAWING)
							  drawingCount++;

					if (childSheet.HasDrawingEx)
						hasDrawingEx = true;

					count += childSheet.Shapes.Count;
				}

				// With no shape objects but drawings still present in the sheets, an existing
				// MSODRAWINGGROUP is kept: clearing drawingCount skips the rebuild below.
				if (count == 0 && drawingCount > 0)
					foreach (OpaqueRecord rec in _opaqueTable)
						if (rec.Code == BiffCode.MSODRAWINGGROUP)
							drawingCount = 0;

				if (count > 0 || drawingCount > 0)
				{
					// Only the first MSODRAWINGGROUP is removed, and the break also ends
					// enumeration right after the collection is changed.
					foreach (OpaqueRecord rec in _opaqueTable)
						if (rec.Code == BiffCode.MSODRAWINGGROUP)
						{
							_opaqueTable.Remove(rec);
							break;
						}

					using (MemoryStream ms = new MemoryStream())
					{
						using (BinaryWriter bw = new BinaryWriter(ms))
						{
							CreateDrawingGroup(bw, false);
							_opaqueTable.Add(BiffCode.MSODRAWINGGROUP, ms.ToArray(), null);
						}
					}
				}

				if (hasDrawingEx)
				{
					using (MemoryStream ms = new MemoryStream())
					{
						using (BinaryWriter bw = new BinaryWriter(ms))
						{
							bw.Write((ushort)BiffCode.HFPICTURE); // FRT Header
							bw.Write(0); // FRT Reserved
							bw.Write(0); // FRT Reserved
							bw.Write((ushort)0); // FRT Reserved

							// The book-level HFPICTURE payload carries 2 here where the
							// sheet-level one carries 1, and it is followed by a drawing group
							// built in extended mode.
							bw.Write((ushort)2);
							CreateDrawingGroup(bw, true);
							_opaqueTable.Add(BiffCode.HFPICTURE, ms.ToArray(), BiffCode.MSODRAWINGGROUP);
						}
					}
				}
			}
			else if (_owner is XLSheet)
			{
				XLSheet sheet = (XLSheet)_owner;

				if (sheet.HasDrawingEx)
				{
					int temp = 0;
					SortedList positions = new SortedList();
					ArrayList pics = new ArrayList();

					// add pictures for Headers & Footers
					XLPrintSettings prset = sheet.PrintSettings;
					// Pictures are gathered in a fixed order (header left, center, right, then
					// footer left, center, right), keeping only those that hold an image; that
					// order sets their ids 1, 2, 3 and so on.
					if (prset != null)
					{
						if (prset.HeaderPictureLeft is XLPictureShape && ((XLPictureShape)prset.HeaderPictureLeft).Image != null)
							pics.Add(prset.HeaderPictureLeft);

						if (prset.HeaderPictureCenter is XLPictureShape && ((XLPictureShape)prset.HeaderPictureCenter).Image != null)
							pics.Add(prset.HeaderPictureCenter);

						if (prset.HeaderPictureRight is XLPictureShape && ((XLPictureShape)prset.HeaderPictureRight).Image != null)
							pics.Add(prset.HeaderPictureRight);

						if (prset.FooterPictureLeft is XLPictureShape && ((XLPictureShape)prset.FooterPictureLeft).Image != null)
							pics.Add(prset.FooterPictureLeft);

						if (prset.FooterPictureCenter is XLPictureShape && ((XLPictureShape)prset.FooterPictureCenter).Image != null)
							pics.Add(prset.FooterPictureCenter);

						if (prset.FooterPictureRight is XLPictureShape && ((XLPictureShape)prset.FooterPictureRight).Image != null)
							pics.Add(prset.FooterPictureRight);
					}

					using (MemoryStream ms = new MemoryStream())
					{
						using (BinaryWriter bw = new BinaryWriter(ms))
						{
							// The same 14-byte prefix as the book record: code, three reserved
							// fields, then a ushort, here 1.
							bw.Write((ushort)BiffCode.HFPICTURE);
							bw.Write(0);
							bw.Write(0);
							bw.Write((ushort)0); 
							bw.Write((ushort)1);

							// All pictures share one buffer and one offset list. Only the first
							// writes the DgContainer and SpgrContainer headers, whose lengths
							// SetPositions later extends to the end of this record.
							ArrayList al = new ArrayList();
							for (int i = 0; i < pics.Count; i++)
							{
								_shape = (XLShape)pics[i];
								_shape._id = 1 + i;
								XLSheetEscher(bw, al, i == 0, true);
							}

							// The key is the index GetNextIndex reports just before Add, so
							// SetPositions can read this record back; temp then holds the whole
							// record length.
							positions.Add(_opaqueTable.GetNextIndex(null), al);
							temp += (int)ms.Length;
							_opaqueTable.Add(BiffCode.HFPICTURE, ms.ToArray(), null);
						}
					}

					SetPositions(positions, temp);
				}

				if (sheet.Shapes.Count > 0)
				{
					int length = 0;
					SortedList positions = new SortedList();

					// New ids must exceed every id already in use, so the maximum is taken over
					// all shapes before any id is assigned.
					foreach (XLShape existing in sheet.Shapes)
						_maxShapeId = Math.Max(existing.Id, _maxShapeId);

					for (int i = 0; i < sheet.Shapes.Count; i++)
					{
						_shape = sheet.Shapes[i];
						// Only shapes with no id (-1) get a new one, continuing above the largest
						// existing id. Books supply that value through CreateDrawingGroup; a
						// sheet-owned creator takes it from the sheet's shapes.
						if (_shape.Id == -1)
						{
							_maxShapeId++;
							_shape._id = _maxShapeId;
						}

						using (MemoryStream ms = new MemoryStream())
						{
							using (BinaryWriter bw = new BinaryWriter(ms))
							{
								// Each shape's drawing data goes into its own MSODRAWING record,
								// and positions maps that record's index to the offsets of its
								// placeholder lengths.
								ArrayList al = new ArrayList();
								XLSheetEscher(bw, al, i == 0, false);
								positions.Add(_opaqueTable.GetNextIndex(_shape.LinkRecord), al);

								// length sums only MSODRAWING bytes and never OBJ bytes, because
								// the container lengths filled in later cover drawing data alone.
								length += (int)ms.Length;
								_opaqueTable.Add(BiffCode.MSODRAWING, ms.ToArray(), _shape.LinkRecord);
							}
						}

						using (MemoryStream ms = new MemoryStream())
						{
							using (BinaryWriter bw = new BinaryWriter(ms))
							{
								ObjectWrite(bw);
								_opaqueTable.Add(BiffCode.OBJ, ms.ToArray(), _shape.LinkRecord);
							}
						}

						if (_shape.IsClientTextbox)
						{
							using (MemoryStream ms = new MemoryStream())
							{
								using (BinaryWriter bw = new BinaryWriter(ms))
								{
									// An 8-byte ClientTextbox header with zero length; those 8
									// bytes are what the -2 marker adds to the shape's SpContainer
									// length in SetPositions.
									bw.Write((ushort)0);
									bw.Write((ushort)DrawingRecord.ClientTextbox);
									bw.Write(0);
									length += (int)ms.Length;
									_opaqueTable.Add(BiffCode.MSODRAWING, ms.ToArray(), _shape.LinkRecord);
								}
							}
						}
					}

					SetPositions(positions, length);
				}
			}
		}

		/// <summary>
		/// Fills the placeholder lengths recorded by XLSheetEscher. dic yields record indexes in
		/// ascending order, and length starts as the total bytes of all those drawing records.
		/// length shrinks by each record's size, so it always counts the bytes from the current
		/// record to the end. A -1 becomes the bytes left in this record after the field, and -2
		/// becomes the same plus 8 for the ClientTextbox record. Any other value (0) becomes the
		/// bytes left to the end of all drawing records. Example: total 300, field at offset 2 of
		/// the first record: 300 - 2 - 4 = 294.
		/// </summary>
		private void SetPositions(SortedList dic, int length)
		{
			foreach (int index in dic.Keys)
			{
				ArrayList al = (ArrayList)dic[index];
				OpaqueRecord or = _opaqueTable[index];

				// The stream wraps the record's own buffer, so the writes change the record in
				// place.
				using (MemoryStream ms = new MemoryStream(or.Buffer))
				using (BinaryReader br = new BinaryReader(ms))
				using (BinaryWriter bw = new BinaryWriter(ms))
				{
					foreach (int pos in al)
					{
						br.BaseStream.Position = pos;
						int temp = br.ReadInt32();
						bw.BaseStream.Position = pos;
						if (temp == -1)
							bw.Write((int)ms.Length - pos - 4);
						else if (temp == -2)
							bw.Write((int)ms.Length - pos + 4);
						else
							bw.Write(length - pos - 4 + temp);
					}
					length -= (int)ms.Length;
				}
			}
		}

		/// <summary>
		/// Writes the OBJ record body from _shape, so _shape must be set first. It starts with a
		/// subrecord headed 0x0015 with length 0x12, whose 18 bytes are type 2, id 2, flags 2,
		/// extended flags 8 and reserved 4. Any per-kind subrecords and a 4-byte terminator follow.
		/// </summary>
		internal void ObjectWrite(BinaryWriter bw)
		{
			bw.Write((ushort)0x0015);
			bw.Write((ushort)0x0012);

			switch (_shape.ShapeType)
			{
				case ShapeType.Rectangle:
				case ShapeType.RoundRectangle:
				case ShapeType.TextBox:
					// Rectangle-like shapes become notes when comment-anchored and text boxes
					// otherwise; any shape type not listed is written as an opaque object.
					if (_shape.AnchorType == AnchorType.Comment)
						bw.Write((ushort)ObjectType.Note);
					else
						bw.Write((ushort)ObjectType.TextBox);
					break;
				case ShapeType.PictureFrame:
					bw.Write((ushort)ObjectType.PictureFrame);
					break;
				default:
					bw.Write((ushort)ObjectType.OpaqueObject);
					break;
			}

			bw.Write((ushort)_shape.Id);

			bw.Write((ushort)_shape.ObjectOptionFlags);

			// The 64-bit flags are written high half first, then low half.
			long optFlags = _shape.ObjectOptionExFlags;
			bw.Write((int)(optFlags >> 32));
			bw.Write((int)(optFlags & 0xFFFFFFFF));

			bw.Write(0); //Reserved

			if (_shape is XLPictureShape)
			{
				bw.Write((ushort)ObjectSubType.Image);
				bw.Write((ushort)0x02);
				bw.Write((ushort)0xFFFF);

				bw.Write((ushort)ObjectSubType.PictFormat);
				bw.Write((ushort)0x0002);
				// A 1-based index into Book._images as built by CreateDrawingGroup; an image
				// missing from that list yields 0.
				bw.Write((ushort)(1 + Book._images.IndexOf(((XLPictureShape)_shape).Image)));
			}
			else if (_shape is XLOpaqueShape)
			{
				// Opaque shapes replay their stored subrecords, each as id, byte length and bytes,
				// in hash table order.
				Hashtable ht = ((XLOpaqueShape)_shape).SubTypes;
				foreach (ObjectSubType objSubType in ht.Keys)
				{
					byte[] bytes = (byte[])ht[objSubType];
					bw.Write((ushort)objSubType);
					bw.Write((ushort)bytes.Length);
					bw.Write(bytes);
				}
			}

			bw.Write(0); //ftEnd
		}

		/// <summary>
		/// Builds the drawing-group container for the book. In ordinary mode it counts every
		/// sheet's shape objects and existing MSODRAWING records and collects distinct picture
		/// images; extended mode collects header and footer images instead. It then writes the Dgg
		/// record, a picture store with one entry per distinct image, the trailing records, and
		/// stores the image list on the book before filling the lengths.
		/// </summary>
		private void CreateDrawingGroup(BinaryWriter bw, bool extended)
		{
			int shapesCount = extended ? 1 : 0;
			int sheetsCount = 0;
			ArrayList arPos = new ArrayList();
			Hashtable htCounts = new Hashtable();
			Hashtable htImages = new Hashtable();
			ArrayList images = new ArrayList();

			foreach (XLSheet sheet in Book.Sheets)
			{
				// Sheets with nothing counted do not advance sheetsCount, so htCounts is indexed
				// by position among contributing sheets, and an empty sheet's slot is reused by
				// the next sheet.
				htCounts[sheetsCount] = 0;
				if (!extended)
				{
					foreach (XLShape shape in sheet.Shapes)
					{
						_maxShapeId = Math.Max(shape.Id, _maxShapeId);

						// Images are deduplicated by object reference. htImages counts uses, and
						// images keeps first-seen order, which is both the store order and the
						// 1-based index ObjectWrite uses.
						if (shape is XLPictureShape && ((XLPictureShape)shape).Image != null)
						{
							if (htImages.ContainsKey(((XLPictureShape)shape).Image))
								htImages[((XLPictureShape)shape).Image] = (int)htImages[((XLPictureShape)shape).Image] + 1;
							else
							{
								images.Add(((XLPictureShape)shape).Image);
								htImages.Add(((XLPictureShape)shape).Image, 1);
							}
						}

						htCounts[sheetsCount] = (int)htCounts[sheetsCount] + 1;
						shapesCount++;
					}

					if (sheet._opaqueTable != null)
					{
						foreach (OpaqueRecord rec in sheet._opaqueTable)
						{
							if (rec.Code == BiffCode.MSODRAWING)
							{
								htCounts[sheetsCount] = (int)htCounts[sheetsCount] + 1;
								shapesCount++;
							}
						}
					}
				}
				else
				{
					XLPrintSettings prset = sheet.PrintSettings;
					if (prset != null)
					{
						ArrayList pics = new ArrayList();

						if (prset.HeaderPictureLeft is XLPictureShape && ((XLPictureShape)prset.HeaderPictureLeft).Image != null)
						{
							pics.Add(((XLPictureShape)prset.HeaderPictureLeft).Image);
							// pics.Count is included so the maximum is at least the number of
							// header and footer pictures on the sheet, matching the ids 1..n the
							// sheet branch of Create assigns.
							_maxShapeId = Math.Max(Math.Max(((XLPictureShape)prset.HeaderPictureLeft).Id, pics.Count), _maxShapeId);
						}
						if (prset.HeaderPictureCenter is XLPictureShape && ((XLPictureShape)prset.HeaderPictureCenter).Image != null)
						{
							pics.Add(((XLPictureShape)prset.HeaderPictureCenter).Image);
							_maxShapeId = Math.Max(Math.Max(((XLPictureShape)prset.HeaderPictureCenter).Id, pics.Count), _maxShapeId);
						}
						if (prset.HeaderPictureRight is XLPictureShape && ((XLPictureShape)prset.HeaderPictureRight).Image != null)
						{
							pics.Add(((XLPictureShape)prset.HeaderPictureRight).Image);
							_maxShapeId = Math.Max(Math.Max(((XLPictureShape)prset.HeaderPictureRight).Id, pics.Count), _maxShapeId);
						}
						if (prset.FooterPictureLeft is XLPictureShape && ((XLPictureShape)prset.FooterPictureLeft).Image != null)
						{
							pics.Add(((XLPictureShape)prset.FooterPictureLeft).Image);
							_maxShapeId = Math.Max(Math.Max(((XLPictureShape)prset.FooterPictureLeft).Id, pics.Count), _maxShapeId);
						}
						if (prset.FooterPictureCenter is XLPictureShape && ((XLPictureShape)prset.FooterPictureCenter).Image != null)
						{
							pics.Add(((XLPictureShape)prset.FooterPictureCenter).Image);
							_maxShapeId = Math.Max(Math.Max(((XLPictureShape)prset.FooterPictureCenter).Id, pics.Count), _maxShapeId);
						}
						if (prset.FooterPictureRight is XLPictureShape && ((XLPictureShape)prset.FooterPictureRight).Image != null)
						{
							pics.Add(((XLPictureShape)prset.FooterPictureRight).Image);
							_maxShapeId = Math.Max(Math.Max(((XLPictureShape)prset.FooterPictureRight).Id, pics.Count), _maxShapeId);
						}

						foreach (Image img in pics)
						{
							if (htImages.ContainsKey(img))
								htImages[img] = (int)htImages[img] + 1;
							else
							{
								images.Add(img);
								htImages.Add(img, 1);
							}

							htCounts[sheetsCount] = (int)htCounts[sheetsCount] + 1;
						}
					}
				}

				if ((int)htCounts[sheetsCount] > 0)
					sheetsCount++;
			}

			bw.Write((ushort)0x000F);
			bw.Write((ushort)DrawingRecord.DggContainer);
			arPos.Add((int)bw.BaseStream.Position);
			// Not a length: 50 is an adjustment that the final loop turns into all - pos - 4, the
			// bytes from after this field to the end of the stream.
			bw.Write(50);
			bw.Write((ushort)0);
			bw.Write((ushort)DrawingRecord.Dgg);

			using (MemoryStream ms = new MemoryStream())
			{
				using (BinaryWriter bw2 = new BinaryWriter(ms))
				{
					// Dgg body: the larger of the max id and shape count, 1 + drawing count,
					// shapes plus drawings, drawing count, then for each drawing its 1-based
					// number and 1 + its shape count. Example: two sheets with 3 and 2 shapes give
					// max(_maxShapeId, 5), 3, 7, 2, then 1, 4 and 2, 3.
					bw2.Write((int)Math.Max(_maxShapeId, shapesCount));
					bw2.Write((int)(1 + sheetsCount));
					bw2.Write((int)(shapesCount + sheetsCount));
					bw2.Write((int)sheetsCount);
					for (int i = 0; i < sheetsCount; i++)
					{
						bw2.Write((int)(1 + i));
						bw2.Write((int)(1 + (int)htCounts[i]));
					}
				}
				// closing the writer closed the stream: its length is read from the bytes
				byte[] dgg = ms.ToArray();
				bw.Write(dgg.Length);
				bw.Write(dgg);
			}

			if (images.Count > 0)
			{
				// The image count goes into the upper bits. The adjustment written next (26
				// extended, 0 otherwise) becomes the bytes to the end minus 24 or minus 50, the
				// sizes of the trailing records outside this container.
				bw.Write((ushort)((images.Count << 4) | 0xF));
				bw.Write((ushort)DrawingRecord.BstoreContainer);
				arPos.Add((int)bw.BaseStream.Position);
				bw.Write(extended ? 26 : 0); //0x1A
				foreach (Image img in images)
				{
					int pos = (int)bw.BaseStream.Position;
					ImageFormat format = OpaqueParser.GetImageFormat(GetBlipType(img.RawFormat));
					byte[] buffer = ImageToBuffer(img, format);
					int sizeWmf = buffer.Length;
					int canWmf = buffer.Length;
					if (format == ImageFormat.Emf || format == ImageFormat.Wmf)
						using (MemoryStream ms = new MemoryStream())
						using (C1ZStreamWriter zsw = new C1ZStreamWriter(ms))
							sizeWmf = buffer.Length + 33;

					bw.Write((ushort)((GetBlipType(format) << 4) | 0x2));
					bw.Write((ushort)DrawingRecord.Bse);
					arPos.Add((int)bw.BaseStream.Position);
					// Negative values mark these fields for the final loop, which turns -sizeWmf -
					// pos into sizeWmf + pos - fieldPos + 65, where pos is the start of this
					// entry.
					bw.Write((int)(-sizeWmf - pos));
					
					bw.Write(GetBlipType(format));
					bw.Write(GetBlipType(format));

					Guid guid = Guid.NewGuid();
					bw.Write(guid.ToByteArray());
					bw.Write((ushort)0xFF);
					arPos.Add((int)bw.BaseStream.Position);
					bw.Write((int)(-sizeWmf - pos + 0xC));
					bw.Write((int)(htImages[img]));
					bw.Write(0);
					bw.Write((byte)0);
					bw.Write((byte)0);
					
					// Bit 0x02 is set for non-metafile formats, and 0x04 for an image used by more
					// than one shape.
					byte flags = 0;
					if (format != ImageFormat.Emf && format != ImageFormat.Wmf)
						flags |= 0x02;
					if ((int)htImages[img] > 1)
						flags |= 0x04;
					bw.Write(flags);
					
					bw.Write((byte)0);
					bw.Write(GetBlipCode(GetBlipType(format)));
					bw.Write((ushort)(0xF018 | GetBlipType(format)));

					// Metafile entries write more fields before the image bytes than raster
					// entries, hence the size adjustments 0x32 and 0x11.
					if (format == ImageFormat.Emf || format == ImageFormat.Wmf)
					{
						bw.Write(buffer.Length + 0x32);
						bw.Write(guid.ToByteArray());
						bw.Write(canWmf);
						bw.Write(0);
						bw.Write(0);
						bw.Write(0xF0);
						bw.Write(0xB4);
						bw.Write(2784240);
						bw.Write(2109240);
						bw.Write(buffer.Length);
						if (canWmf == buffer.Length)
							bw.Write((byte)0xFE);
						else
							bw.Write((byte)0x00);
						bw.Write((byte)0xFE);
					}else
					{
						bw.Write(buffer.Length + 0x11);
						bw.Write(guid.ToByteArray());
						bw.Write((byte)0xFF);
					}
					bw.Write(buffer);
				}
			}

			// Only the ordinary group gets this Opt record with three 6-byte properties (18
			// bytes); with its header, its 26 bytes are part of the 50 left out of the store
			// length.
			if (!extended)
			{
				bw.Write((ushort)((3 << 4) | 0x3));
				bw.Write((ushort)DrawingRecord.Opt);
				bw.Write(18);
				bw.Write((ushort)0x00BF);
				bw.Write(0x00080008);
				bw.Write((ushort)0x0181);
				bw.Write(0x08000041);
				bw.Write((ushort)0x01C0);
				bw.Write(0x08000040);
			}

			bw.Write((ushort)((4 << 4) | 0x0));
			bw.Write((ushort)DrawingRecord.SplitMenuColors);
			bw.Write(16);

			if (extended)
			{
				bw.Write(0x0000FFFF);
				bw.Write(0);
				bw.Write(0x00808080);
			}
			else
			{
				bw.Write(0x0800000D);
				bw.Write(0x0800000C);
				bw.Write(0x08000017);
			}

			bw.Write(0x100000F7);

			// The book keeps the list for later lookups: ObjectWrite indexes _images, and the
			// extended XLSheetEscher path swaps _hfImages in temporarily.
			if (extended)
				Book._hfImages = images;
			else
				Book._images = images;

			// all is the full stream length; a negative marker becomes (-num) - pos + 65, and a
			// non-negative adjustment becomes all - pos - 54 + num.
			int all = (int)bw.BaseStream.Length;
			foreach (int pos in arPos)
			{
				int num;
				// The reader is not disposed, which keeps the shared stream open for the writer.
				BinaryReader br = new BinaryReader(bw.BaseStream);
				br.BaseStream.Position = pos;
				num = br.ReadInt32();
				bw.BaseStream.Position = pos;
				bw.Write(num < 0 ? (num * -1) - pos + 65 : all - pos - 54 + num);
			}
		}

		/// <summary>
		/// Writes one shape's drawing data into bw. With first set, it opens the drawing with a
		/// DgContainer, Dg record, SpgrContainer and the group shape. Unknown lengths become
		/// placeholders whose offsets go into positions for SetPositions; in extended mode only the
		/// DgContainer and SpgrContainer need them. When _shape is null, only the opening records
		/// are written.
		/// </summary>
		private void XLSheetEscher(BinaryWriter bw, ArrayList positions, bool first, bool extended)
		{
			XLSheet sheet = _owner as XLSheet;
			int shapesCount = extended ? sheet.DrawingExCount : sheet.Shapes.Count;
			int sheetsCount = Book.Sheets.Count;
			int sheetNum = Book.Sheets.IndexOf(sheet);
			// Example: with 3 sheets, sheet 0 and 2 shapes, the ordinary value is 0x400 * 3 + 2 =
			// 0xC02, and extended mode gives 0x403.
			int maxid = extended ? 0x400 + sheetsCount : 0x400 * (sheetsCount - sheetNum) + shapesCount;
			int propcount = 0;
			byte[] buffer = null;
			SortedList dic = new SortedList();

			if (_shape != null)
			{
				if (extended)
				{
					ArrayList oldList = Book._images;
					Book._images = Book._hfImages;
					_shape.CreateProperties(dic);
					Book._images = oldList;

					if (!dic.ContainsKey((ushort)0x007F))
						dic.Add((ushort)0x007F, 0x01000100);
				}
				else
					_shape.CreateProperties(dic);

				if (_shape.LineWidth > 0 && !(_shape is XLOpaqueShape))
					dic.Add((ushort)0x01FF, _shape.LineWidth > 0 ? 0x00180018 : 0x00180010);

				// Complex properties (file name, name, description, hyperlink) store their data's
				// byte length as the value, and propcount sums those bytes. Strings take 2 bytes
				// per char plus a 2-byte terminator: a 5-char name gives 12.
				if (_shape is XLPictureShape)
				{
					int length = 2 * (1 + ((XLPictureShape)_shape).FileName.Length);
					dic.Add((ushort)0x0105, length);
					propcount += length;
				}

				if (_shape.Name != string.Empty)
				{
					int length = 2 * (1 + _shape.Name.Length);
					dic.Add((ushort)0x0380, length);
					propcount += length;
				}

				if (!extended && _shape.Description != string.Empty)
				{
					int length = 2 * (1 + _shape.Description.Length);
					dic.Add((ushort)0x0381, length);
					propcount += length;
				}

				if (_shape.Hyperlink != string.Empty)
				{
					buffer = XLHyperlink.GetLinkBuffer(_shape.Hyperlink);
					propcount += buffer.Length;

					ushort property = 0x0382;
					dic.Add(property, buffer.Length);
					dic.Add((ushort)0x03BF, 0x080008);
				}
			}

			if (first)
			{
				bw.Write((ushort)0x000F);
				bw.Write((ushort)DrawingRecord.DgContainer);
				positions.Add((int)bw.BaseStream.Position);
				bw.Write(0);

				// The ushort holds a drawing number shifted left by 4. In ordinary mode, sheet n
				// uses n + 2 when more sheets follow it, and the last sheet uses 1; with 3 sheets,
				// sheet 0 gives 32 and sheet 2 gives 16.
				if (extended)
					bw.Write((ushort)(16));
				else
					bw.Write((ushort)(16 * (sheetsCount > sheetNum + 1 ? sheetNum + 2 : 1)));

				bw.Write((ushort)DrawingRecord.Dg);
				bw.Write(8);
				// Dg body: the shape count including the group shape, then maxid.
				bw.Write((int)(1 + shapesCount));
				bw.Write((int)maxid);
				bw.Write((ushort)0x000F);
				bw.Write((ushort)DrawingRecord.SpgrContainer);
				positions.Add((int)bw.BaseStream.Position);
				bw.Write(0);
			}

			bw.Write((ushort)0x000F);
			bw.Write((ushort)DrawingRecord.SpContainer);

			// For the first shape, this SpContainer belongs to the group shape, whose body is a
			// 24-byte Spgr plus a 16-byte Fsp, 40 bytes in all. Its length field sits at offset 36
			// in an ordinary buffer (36 + 4) and at 50 after the 14-byte extended prefix (50 -
			// 10).
			if (first)
			{
				if (extended)
					bw.Write((int)(bw.BaseStream.Position - 10));
				else
					bw.Write((int)((int)bw.BaseStream.Position + 4));
			}
			else
				if (extended)
					bw.Write((int)(40 + propcount + dic.Count * 6));
				else
				{
					// -2 tells SetPositions to make room for the separate ClientTextbox record,
					// while -1 covers just this record.
					positions.Add((int)bw.BaseStream.Position);
					bw.Write(_shape != null && _shape.IsClientTextbox ? -2 : -1);
				}

			// write FirstSpgr
			if (first)
			{
				bw.Write((ushort)0x0001);
				bw.Write((ushort)DrawingRecord.Spgr);
				bw.Write(16);
				for (int i = 0; i < 16; i++)
					bw.Write((byte)0);

				bw.Write((ushort)0x0002);
				bw.Write((ushort)DrawingRecord.Fsp);
				bw.Write(8);
				bw.Write((ushort)0x0400);
				bw.Write(0x50000);
				bw.Write((ushort)0);

				if (_shape != null)
				{
					bw.Write((ushort)0x000F);
					bw.Write((ushort)DrawingRecord.SpContainer);
					if (extended)
						bw.Write((int)(40 + propcount + dic.Count * 6));
					else
					{
						positions.Add((int)bw.BaseStream.Position);
						bw.Write(_shape.IsClientTextbox ? -2 : -1);
					}
				}
			}

			if (_shape == null)
				return;

			// The shape's Fsp: shape type in the upper bits, and the id ORed into 0x400 as for the
			// group shape.
			bw.Write((ushort)((int)_shape.ShapeType << 4 | 0x2));
			bw.Write((ushort)DrawingRecord.Fsp);
			bw.Write(8);
			bw.Write((ushort)(0x400 | _shape.Id));
			bw.Write(0x0A000000);
			bw.Write((ushort)0);

			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter bw2 = new BinaryWriter(ms))
			{
				// SortedList keys come out in ascending property id, so the complex data written
				// after the table follows the same order: file name, name, description, hyperlink.
				foreach (ushort property in dic.Keys)
				{
					switch (property)
					{
						case 0x0104:
							bw2.Write((ushort)(property | 0x4000));
							break;
						case 0x0105:
						case 0x0380:
						case 0x0381:
						case 0x0382:
							bw2.Write((ushort)(property | 0xC000));
							break;
						default:
							bw2.Write(property);
							break;
					}
					bw2.Write((int)dic[property]);
				}

				if (_shape is XLPictureShape)
				{
					bw2.Write(System.Text.Encoding.Unicode.GetBytes(((XLPictureShape)_shape).FileName));
					bw2.Write((ushort)0);
				}

				if (_shape.Name != string.Empty)
				{
					bw2.Write(System.Text.Encoding.Unicode.GetBytes(_shape.Name));
					bw2.Write((ushort)0);
				}

				if (!extended && _shape.Description != string.Empty)
				{
					bw2.Write(System.Text.Encoding.Unicode.GetBytes(_shape.Description));
					bw2.Write((ushort)0);
				}

				if (buffer != null && buffer.Length > 0)
					bw2.Write(buffer);

				int length = (int)ms.Length;
				// Each fixed property entry takes 6 bytes, so the property count is (length -
				// complex bytes)/6. Description bytes are not written in extended mode, matching
				// propcount, which leaves them out there.
				bw.Write((ushort)((length - propcount) / 6 << 4 | 0x3));
				bw.Write((ushort)DrawingRecord.Opt);
				bw.Write(length);
				bw.Write(ms.ToArray());
			}

			bw.Write((ushort)0);
			bw.Write((ushort)DrawingRecord.ClientAnchor);

			if (extended)
			{
				// Extended anchors store only the size, converted from twips to pixels.
				Rectangle rect = _shape.Rectangle;

				bw.Write(8);
				bw.Write(C1XLBook.TwipsToPixels(rect.Width));
				bw.Write(C1XLBook.TwipsToPixels(rect.Height));
			}
			else
			{
				// Found rows and columns are clamped to the book's limits, or to 32767 when the
				// sheet has no book.
				int maxRow = sheet.Book != null ? sheet.Book.MaxRows - 1 : 32767;
				int maxCol = sheet.Book != null ? sheet.Book.MaxColumns - 1 : 32767;
				// The width of the shape's own column and the height of its row are added to both
				// points before searching from column and row 0. The end point then drops the
				// start cell's size, and its search resumes from the start cell. Each search's out
				// value is the offset inside the found cell, which GetDeltaX and GetDeltaY scale.
				int width = sheet.GetColumnWidth(_shape.Column);
				int height = sheet.GetRowHeight(_shape.Row);

				int repX = _shape.EndPoint.X + width;
				int repY = _shape.EndPoint.Y + height;

				ushort col = (ushort)Math.Min(sheet.GetColumnForWidth(0, _shape.StartPoint.X + width, out width), maxCol);
				ushort row = (ushort)Math.Min(sheet.GetRowForHeight(0, _shape.StartPoint.Y + height, out height), maxRow);
				ushort dx = GetDeltaX(sheet, col, width);
				ushort dy = GetDeltaY(sheet, row, height);

				repX -= sheet.GetColumnWidth(col);
				repY -= sheet.GetRowHeight(row);

				ushort col2 = (ushort)Math.Min(sheet.GetColumnForWidth(col, repX, out width), maxCol);
				ushort row2 = (ushort)Math.Min(sheet.GetRowForHeight(row, repY, out height), maxRow);
				ushort dx2 = GetDeltaX(sheet, col2, width);
				ushort dy2 = GetDeltaY(sheet, row2, height);

				bw.Write(18);
				bw.Write((short)_shape.AnchorType);
				bw.Write(col);
				bw.Write(dx);
				bw.Write(row);
				bw.Write(dy);
				bw.Write(col2);
				bw.Write(dx2);
				bw.Write(row2);
				bw.Write(dy2);
			}

			// ClientData follows only in ordinary mode; the extended SpContainer length of 40 + …
			// leaves it out.
			if (!extended)
			{
				bw.Write((ushort)0);
				bw.Write((ushort)DrawingRecord.ClientData);
				bw.Write(0);
			}
		}

		/// <summary>
		/// Converts an offset into column col to 1/1024ths of the column width, using the default
		/// width when the column's width is -1. Example: width 1000, dx 500 gives 499.5 * 1024 /
		/// 1000 = 511.49, rounded to 511.
		/// </summary>
		internal static ushort GetDeltaX(XLSheet sheet, int col, int dx)
		{
			float deltax = 1024;
			int width = sheet.Columns[col].Width;
			if (width == -1)
				width = sheet.DefaultColumnWidth;
			return (ushort)Math.Round((dx - 0.5f) * deltax / width);
		}

		/// <summary>
		/// Same conversion for rows, in 1/256ths of the height. Example: height 300, dy 150 gives
		/// 149.5 * 256 / 300 = 127.57, rounded to 128.
		/// </summary>
		internal static ushort GetDeltaY(XLSheet sheet, int row, int dy)
		{
			float deltay = 256;
			int height = sheet.Rows[row].Height;
			if (height == -1)
				height = sheet.DefaultRowHeight;
			return (ushort)Math.Round((dy - 0.5f) * deltay / height);
		}

		/// <summary>
		/// Maps a blip type to the ushort written in each store entry; unlisted types throw
		/// ArgumentException. GetBlipType only yields 2, 3, 5 and 6.
		/// </summary>
		internal static ushort GetBlipCode(byte blipType)
		{
			switch (blipType)
			{
				case 0:
					return 0;
				case 2:
					return 0x3D40;
				case 3:
					return 0x2160;
				case 4:
					return 0x5420;
				case 5:
					return 0x46A0;
				case 6:
					return 0x6E00;
				case 7:
					return 0x7A80;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// ImageFormat == compares references, so a format instance not shared with the static
		/// properties falls through to the Guid checks. Any format that is not Emf, Wmf or Jpeg
		/// maps to 6, as Png does.
		/// </summary>
		internal static byte GetBlipType(ImageFormat format)
		{
			if (format == ImageFormat.Emf)
				return 2;
			else if (format == ImageFormat.Wmf)
				return 3;
			else if (format == ImageFormat.Jpeg)
				return 5;
			else if (format == ImageFormat.Png)
				return 6;
			else
			{
				if (format.Guid.Equals(ImageFormat.Emf.Guid))
					return 2;
				else if (format.Guid.Equals(ImageFormat.Wmf.Guid))
					return 3;
				else if (format.Guid.Equals(ImageFormat.Jpeg.Guid))
					return 5;
				else if (format.Guid.Equals(ImageFormat.Png.Guid))
					return 6;
				return 6;
			}
		}

		/// <summary>
		/// Returns metafiles unchanged; otherwise it records the image into a new EMF created
		/// against a screen device context and sized to the image in pixels. The device context is
		/// released even when drawing throws.
		/// </summary>
		private static Metafile ImageToMetafile(Image img)
		{
			if (img is Metafile)
				return (Metafile)img;

			Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
			IntPtr hdc = graphics.GetHdc();
			try
			{
				RectangleF rect = new RectangleF(0F, 0F, img.Width, img.Height);
				Metafile metafile = new Metafile(hdc, rect, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
				using (Graphics ghandled = Graphics.FromImage(metafile))
					ghandled.DrawImage(img, rect);
				return metafile;
			}
			finally
			{
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
			}
		}

		/// <summary>
		/// Re-records a metafile into an in-memory EMF and returns its bytes. The drawing target is
		/// the header's bounds, or the full size when the header has no bounds.
		/// </summary>
		internal static byte[] MetafileToBuffer(Metafile mf)
		{
			byte[] buffer;
			using (MemoryStream mstream = new MemoryStream())
			{
				using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
				{
					IntPtr hdc = graphics.GetHdc();
					MetafileHeader header = mf.GetMetafileHeader();
					Rectangle destRect = (header == null || header.Bounds.IsEmpty) ? new Rectangle(0, 0, mf.Width, mf.Height) : header.Bounds;
					RectangleF srcRect = new RectangleF(0, 0, mf.Width, mf.Height);
					Metafile metafile = new Metafile(mstream, hdc, srcRect, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
					using (Graphics g = Graphics.FromImage(metafile)) 
						g.DrawImage(mf, destRect.X, destRect.Y, destRect.Width, destRect.Height);

					graphics.ReleaseHdc(hdc);
					mstream.Flush();
				}
				buffer = mstream.ToArray();
			}

			return buffer;
		}

		/// <summary>
		/// Picks the output format from the image's own format through GetBlipType, so an
		/// unrecognized format is saved as whatever blip type 6 maps to.
		/// </summary>
		internal static byte[] ImageToBuffer(Image img)
		{
			return ImageToBuffer(img, OpaqueParser.GetImageFormat(GetBlipType(img.RawFormat)));
		}

		/// <summary>
		/// Metafile formats go through MetafileToBuffer, and other formats are saved with
		/// Image.Save. For BMP, the 14-byte file header is dropped, leaving the bitmap header and
		/// pixels.
		/// </summary>
		internal static byte[] ImageToBuffer(Image img, ImageFormat imgf)
		{
			if (imgf == ImageFormat.Emf ||
				imgf == ImageFormat.Wmf)
					return MetafileToBuffer(img as Metafile);
			
			using (MemoryStream mstream = new MemoryStream())
			{
				img.Save(mstream, imgf);
				byte[] buffer = mstream.ToArray();
				if (imgf == ImageFormat.Bmp)
				{
					byte[] resbuffer = new byte[buffer.Length - 14];
					Array.Copy(buffer, 14, resbuffer, 0, resbuffer.Length);
					buffer = resbuffer;
				}
				return buffer;
			}
		}
	}
}
