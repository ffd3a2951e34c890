/*
 * Walks a RecordCollection of sheet or workbook records and turns embedded drawing data into Shape
 * objects and images. ReadDrawingRecords moves a cursor over the collection and, depending on
 * record type, hands the record bytes to ReadObjectRecords or ReadDrawingContainer. Records those
 * methods consume are removed from the collection, and all others are stepped past. The shape
 * field carries the shape being built from one record to the next, so anchor, property, text and
 * link records that arrive later apply to the most recently created shape. Decoded images go into
 * the workbook's ExternalLinks or Templates lists, where a null placeholder added by one entry can
 * be filled in by a later one.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using C1.C1Excel;

/// <summary>
/// One instance reads one record collection for one owner; its fields are reused across calls, so
/// calls on the same instance depend on one another's state.
/// </summary>
internal class DrawingReader
{
	private RecordCollection records;

	/// <summary>
	/// Raw property bytes keyed by entry id, gathered during one ReadObjectRecords call and handed
	/// to a DrawingShape in its finally block.
	/// </summary>
	private Hashtable properties;

	/// <summary>
	/// Either a Workbook or a Worksheet; Pictures and Sheet return null for anything else, and
	/// several shape paths call members of Sheet() without a null check.
	/// </summary>
	private object owner;

	/// <summary>
	/// Shape under construction: created by ReadObjectRecords or by a 61450 entry, reset at each
	/// ReadDrawingContainer start, and still read afterwards by ObjectLink records.
	/// </summary>
	private Shape shape;

	/// <summary>
	/// Resolves the workbook holding the image lists: the owner itself, or what g() returns for a
	/// worksheet owner.
	/// </summary>
	internal Workbook Pictures()
	{
		if (this.owner is Workbook)
		{
			return (Workbook)this.owner;
		}
		if (this.owner is Worksheet)
		{
			return ((Worksheet)this.owner).g();
		}
		return null;
	}

	internal Worksheet Sheet()
	{
		if (this.owner is Worksheet)
		{
			return (Worksheet)this.owner;
		}
		return null;
	}

	internal Shape CurrentShape()
	{
		return this.shape;
	}

	internal DrawingReader(RecordCollection inBiffRecords, object excel)
	{
		this.records = inBiffRecords;
		this.properties = new Hashtable();
		this.owner = excel;
	}

	/// <summary>
	/// Runs from the collection's current cursor until Current() returns null. Each branch either
	/// removes the current record, which leaves the cursor on the record that followed it, or calls
	/// MoveNext, so every pass advances.
	/// </summary>
	internal void ReadDrawingRecords()
	{
		if (this.records == null || this.records.Count == 0)
		{
			return;
		}
		// Set once a drawing container has been consumed and cleared by any record type handled in
		// the default branch; a ContinueBlock is treated as drawing data only while it is set.
		bool inDrawing = false;
		while (this.records.Current() != null)
		{
			Record record = this.records.Current();
			using (MemoryStream memoryStream = new MemoryStream(record.Data))
			{
				BiffReader reader = new BiffReader(memoryStream, this.records);
				switch (reader.l())
				{
				case ExcelRecordType.TextProperties:
					if (this.ReadObjectRecords(reader))
					{
						this.records.RemoveCurrentObject();
					}
					else
					{
						this.records.MoveNext();
					}
					break;
				case ExcelRecordType.ContinueBlock:
				case ExcelRecordType.ObjectProperties:
				case ExcelRecordType.ObjectCell:
				case ExcelRecordType.ImageData:
					if (reader.l() == ExcelRecordType.ContinueBlock)
					{
						if (!inDrawing)
						{
							this.records.MoveNext();
							break;
						}
						// A ContinueBlock of at least four bytes is passed over unless its first
						// four bytes, with data[0] as the low byte, match one of two fixed values
						// paired with the type of the next record. With no next record or fewer
						// than four bytes, it goes straight to ReadDrawingContainer.
						if (this.records.Next() != null && record.Data.Length >= 4)
						{
							byte[] data = record.Data;
							Record next = this.records.Next();
							uint header = ((uint)data[3] << 24) + ((uint)data[2] << 16) + ((uint)data[1] << 8) + data[0];
							if ((next.Type != ExcelRecordType.TextProperties || header != 4026793999u) && (next.Type != ExcelRecordType.FormulaRecordArea || header != 4027383808u))
							{
								this.records.MoveNext();
								break;
							}
						}
					}
					// ImageData records are read with inPictMasked true, which routes their images
					// into Templates instead of ExternalLinks.
					if (this.ReadDrawingContainer(reader, reader.l() == ExcelRecordType.ImageData))
					{
						this.records.RemoveCurrentObject();
						inDrawing = true;
					}
					else
					{
						// When the container is not consumed, a TextProperties record directly
						// after it is stepped over as well, so it is not parsed as an object on
						// its own.
						this.records.MoveNext();
						record = this.records.Current();
						if (record != null && record.Type == ExcelRecordType.TextProperties)
						{
							this.records.MoveNext();
						}
					}
					break;
				case ExcelRecordType.Theme:
					this.records.RemoveCurrentObject();
					break;
				// The payload after the two leading fields is decoded with Image.FromStream and
				// appended to ExternalLinks; a current PictureShape takes it and is added via b()
				// when d() returns false for it. Bytes that are not a valid image make
				// Image.FromStream throw, which ends the whole loop.
				case ExcelRecordType.ObjectLink:
				{
					reader.o();
					reader.o();
					int size = reader.d();
					Image image = null;
					byte[] imageData = reader.c(size);
					MemoryStream imageStream = new MemoryStream(imageData);
					image = Image.FromStream(imageStream);
					if (image != null)
					{
						this.Pictures().ExternalLinks.Add(image);
						if (this.shape is PictureShape)
						{
							((PictureShape)this.shape).Picture = image;
							if (!this.Sheet().sc().d(this.shape))
							{
								this.Sheet().sc().b(this.shape);
							}
						}
					}
					this.records.MoveNext();
					break;
				}
				default:
					this.records.MoveNext();
					inDrawing = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reads entries, each opening with an id and a length, until id None (returns whether a
	/// Level21 entry was seen) or Level19 (returns false). A zero-length Level5 entry describes an
	/// anchored object and returns true at once; other listed ids store their bodies in properties,
	/// and unlisted ids are just skipped.
	/// </summary>
	internal bool ReadObjectRecords(BiffReader inOffice11)
	{
		bool found = false;
		// Cleared so only this call's entries reach the shape in the finally block.
		this.properties.Clear();
		try
		{
			while (true)
			{
				BorderStyle2 id = (BorderStyle2)inOffice11.o();
				int length = inOffice11.o();
				// Start of the entry body; the a(position + length) call at the loop end moves
				// past whatever a case left unread.
				long position = inOffice11.g();
				switch (id)
				{
				case BorderStyle2.Level21:
					inOffice11.o();
					inOffice11.o();
					inOffice11.o();
					found = true;
					break;
				case BorderStyle2.Level5:
					if (length == 0)
					{
						// The fields after kind are two corners, each as column, x offset, row and
						// y offset.
						ObjectKind kind = (ObjectKind)((byte)inOffice11.o());
						inOffice11.o();
						inOffice11.o();
						short col1 = inOffice11.o();
						short dx1 = inOffice11.o();
						short row1 = inOffice11.o();
						short dy1 = inOffice11.o();
						short col2 = inOffice11.o();
						short dx2 = inOffice11.o();
						short row2 = inOffice11.o();
						short dy2 = inOffice11.o();
						inOffice11.o();
						// Kind i builds a PictureShape from the most recently added ExternalLinks
						// image, or null when that list is empty.
						if (kind == ObjectKind.i)
						{
							Worksheet sheet = this.owner as Worksheet;
							int count = this.Pictures().ExternalLinks.Count;
							Image image = null;
							if (count > 0)
							{
								image = (Image)this.Pictures().ExternalLinks[count - 1];
							}
							PictureShape picture = new PictureShape(this.Sheet(), image);
							this.shape = picture;
							// Numbered before b() adds it, so a collection already holding 3
							// shapes gives this one 4.
							this.shape.le = 1 + this.Sheet().sc().Count;
							this.Sheet().sc().b(this.shape);
							this.shape.lg = col1;
							this.shape.lf = row1;
							this.shape.b(new System.Drawing.Point((int)dx1, (int)dy1));
							// Size is the difference of d() or e() values at the two corners plus
							// the far offsets, added unconverted here: d(col2)=300, d(col1)=100
							// and dx2=20 give width 220.
							int width = sheet.d((int)col2) - sheet.d((int)col1);
							int height = sheet.e((int)row2) - sheet.e((int)row1);
							width += (int)dx2;
							height += (int)dy2;
							this.shape.a(new System.Drawing.Point(width, height));
							inOffice11.a(inOffice11.g() + 6L);
							CellStyle.ColorFromIndex((int)inOffice11.k());
							CellStyle.ColorFromIndex((int)inOffice11.k());
							inOffice11.k();
							inOffice11.k();
							((Shape)picture).b(CellStyle.ColorFromIndex((int)inOffice11.k()));
							((Shape)picture).a((TextAlignment)inOffice11.k());
							((Shape)picture).d((float)inOffice11.k());
							inOffice11.k();
							inOffice11.o();
							inOffice11.o();
						}
						// Any zero-length Level5 entry returns true whatever its kind, so
						// ReadDrawingRecords removes the record.
						return true;
					}
					this.properties.Add(id, inOffice11.c(length));
					break;
				case BorderStyle2.Level4:
				case BorderStyle2.Level6:
				case BorderStyle2.Level10:
				case BorderStyle2.Level11:
				case BorderStyle2.Level12:
				case BorderStyle2.Level13:
				case BorderStyle2.Level14:
				case BorderStyle2.Level15:
				case BorderStyle2.Level16:
				case BorderStyle2.Level17:
				case BorderStyle2.Level18:
				case BorderStyle2.Level20:
					this.properties.Add(id, inOffice11.c(length));
					break;
				case BorderStyle2.Level19:
					return false;
				case BorderStyle2.None:
					return found;
				}
				inOffice11.a(position + (long)length);
			}
		}
		finally
		{
			// Runs on every exit, exceptions included. Properties are copied only into a
			// DrawingShape whose child properties are still empty, so a shape keeps the first set
			// it receives; otherwise they stay until the next call clears them.
			if (this.properties.Count > 0 && this.shape is DrawingShape && ((DrawingShape)this.shape).GetChildProperties().Count == 0)
			{
				foreach (BorderStyle2 key in this.properties.Keys)
				{
					((DrawingShape)this.shape).GetChildProperties().Add(key, this.properties[key]);
				}
				this.properties.Clear();
			}
		}
	}

	/// <summary>
	/// Parses nested entries from a record body. Each opens with header, recordType and length,
	/// counted as 8 bytes against remaining, which every consuming step reduces; the loop ends when
	/// remaining reaches zero or g() reaches a(). Returns true once image bytes, shape properties
	/// or a TextBox marker were handled, and false early on a HostControl shape or a 61455 entry.
	/// </summary>
	private bool ReadDrawingContainer(BiffReader inOffice11, bool inPictMasked)
	{
		// A body whose a() is below 8 cannot hold one entry header as counted below.
		if (inOffice11.a() < 8)
		{
			return false;
		}
		int remaining = inOffice11.a();
		bool result = false;
		// Png until a 61447 entry sets it; that entry must precede the image entry for the
		// matching decoding path to be chosen.
		ImageFormat format = ImageFormat.Png;
		// Anchor, property and text entries in this body can only affect a shape created within
		// it.
		this.shape = null;
		while (remaining > 0 && inOffice11.g() < (long)inOffice11.a())
		{
			ushort header = inOffice11.b();
			ushort recordType = inOffice11.b();
			int length = inOffice11.d();
			remaining -= 8;
			// Entries typed 61464 to 61719 carry image bytes. After 16 skipped bytes, Emf/Wmf have
			// fields totalling 34 bytes and other formats one byte, all taken off dataLength.
			if ((int)recordType >= 61464 && (int)recordType <= 61719)
			{
				bool needsHeader = false;
				inOffice11.c(16);
				int dataLength = length - 16;
				if (format == ImageFormat.Emf || format == ImageFormat.Wmf)
				{
					inOffice11.d();
					inOffice11.a(inOffice11.g() + 24L);
					inOffice11.d();
					byte compression = inOffice11.k();
					inOffice11.k();
					// Any compression byte other than 254 sends the data through EmfHeaderStream
					// before decoding.
					if (compression != 254)
					{
						needsHeader = true;
					}
					dataLength -= 34;
				}
				else
				{
					inOffice11.k();
					dataLength--;
				}
				if (dataLength < 0)
				{
					dataLength = 0;
				}
				MemoryStream imageStream = new MemoryStream();
				byte[] data = inOffice11.c(dataLength);
				// Bmp data gets a 14-byte file header: signature, total size dataLength + 14, four
				// zero bytes, then the offset to the pixel bits. With infoSize 40 and colorCount
				// 256 that offset is 40 + 1024 + 14 = 1078. Data under 36 bytes is passed through
				// unchanged.
				if (format == ImageFormat.Bmp && data.Length >= 36)
				{
					imageStream.WriteByte((byte)66);
					imageStream.WriteByte((byte)77);
					int fileSize = dataLength + 14;
					imageStream.WriteByte((byte)(fileSize & 255));
					imageStream.WriteByte((byte)(fileSize >> 8 & 255));
					imageStream.WriteByte((byte)(fileSize >> 16 & 255));
					imageStream.WriteByte((byte)(fileSize >> 24 & 255));
					imageStream.WriteByte(0);
					imageStream.WriteByte(0);
					imageStream.WriteByte(0);
					imageStream.WriteByte(0);
					int infoSize = (int)data[0] + ((int)data[1] << 8) + ((int)data[2] << 16) + ((int)data[3] << 24);
					int colorCount = (int)data[32] + ((int)data[33] << 8) + ((int)data[34] << 16) + ((int)data[35] << 24);
					int bitsOffset = infoSize + 4 * colorCount + 14;
					imageStream.WriteByte((byte)(bitsOffset & 255));
					imageStream.WriteByte((byte)(bitsOffset >> 8 & 255));
					imageStream.WriteByte((byte)(bitsOffset >> 16 & 255));
					imageStream.WriteByte((byte)(bitsOffset >> 24 & 255));
				}
				imageStream.Write(data, 0, data.Length);
				imageStream.Position = 0L;
				Image image = null;
				if (format == ImageFormat.Emf || format == ImageFormat.Wmf)
				{
					if (needsHeader)
					{
						EmfHeaderStream headerStream = new EmfHeaderStream(imageStream);
						image = Image.FromStream(headerStream);
					}
					else
					{
						image = Image.FromStream(imageStream);
					}
				}
				else
				{
					image = Image.FromStream(imageStream);
				}
				// Set only after decoding returns without throwing.
				result = true;
				if (image != null)
				{
					// A trailing null is a placeholder pushed by a 61447 entry; filling it in
					// place keeps list positions aligned, and otherwise the image is appended.
					if (inPictMasked)
					{
						int count = this.Pictures().Templates.Count;
						if (count > 0 && this.Pictures().Templates[count - 1] == null)
						{
							this.Pictures().Templates[count - 1] = image;
						}
						else
						{
							this.Pictures().Templates.Add(image);
						}
					}
					else
					{
						int count = this.Pictures().ExternalLinks.Count;
						if (count > 0 && this.Pictures().ExternalLinks[count - 1] == null)
						{
							this.Pictures().ExternalLinks[count - 1] = image;
						}
						else
						{
							this.Pictures().ExternalLinks.Add(image);
						}
						// Only a PictureShape with no picture yet takes this image.
						if (this.shape is PictureShape && ((PictureShape)this.shape).GetPicture() == null)
						{
							((PictureShape)this.shape).Picture = image;
						}
					}
				}
			}
			else
			{
				// Takes format from the first type byte (the second is read and ignored), and the
				// later kind byte pushes a null placeholder to ExternalLinks for 0 or Templates
				// for 4. Zeroing length stops the skip below, so the bytes after these fields are
				// parsed as the next entry.
				if ((int)recordType == 61447 && 36 <= remaining && 36 <= length)
				{
					long start = inOffice11.g();
					ImageFormat blipFormat = DrawingReader.GetImageFormat(inOffice11.k());
					DrawingReader.GetImageFormat(inOffice11.k());
					format = blipFormat;
					inOffice11.c(16);
					inOffice11.o();
					inOffice11.d();
					inOffice11.d();
					inOffice11.d();
					inOffice11.k();
					inOffice11.k();
					byte blipKind = inOffice11.k();
					inOffice11.k();
					switch (blipKind)
					{
					case 0:
						this.Pictures().ExternalLinks.Add(null);
						break;
					case 4:
						this.Pictures().Templates.Add(null);
						break;
					}
					remaining -= (int)(inOffice11.g() - start);
					length = 0;
				}
				else if ((int)recordType == 61456 && remaining >= length && 18 <= length)
				{
					long start = inOffice11.g();
					Worksheet sheet = this.owner as Worksheet;
					short flags = inOffice11.o();
					if (this.shape is DrawingShape)
					{
						((DrawingShape)this.shape).SetAnchorType((AnchorType)(ushort)flags);
					}
					int col1 = (int)inOffice11.o();
					int dx1 = (int)inOffice11.o();
					int row1 = (int)inOffice11.o();
					int dy1 = (int)inOffice11.o();
					int col2 = (int)inOffice11.o();
					int dx2 = (int)inOffice11.o();
					int row2 = (int)inOffice11.o();
					int dy2 = (int)inOffice11.o();
					if (this.shape != null)
					{
						this.shape.lg = col1;
						this.shape.lf = row1;
						int x = DrawingReader.ColumnOffsetToPixels(sheet, col1, dx1);
						int y = DrawingReader.RowOffsetToPixels(sheet, row1, dy1);
						this.shape.b(new System.Drawing.Point(x, y));
						x = sheet.d(col2) - sheet.d(col1);
						y = sheet.e(row2) - sheet.e(row1);
						x += (int)DrawingReader.ColumnOffsetToPixels(sheet, col2, dx2);
						y += (int)DrawingReader.RowOffsetToPixels(sheet, row2, dy2);
						this.shape.a(new System.Drawing.Point(x, y));
					}
					long read = inOffice11.g() - start;
					remaining -= (int)read;
					length -= (int)read;
				}
				else if ((int)recordType == 61456 && remaining >= length && 8 == length)
				{
					long start = inOffice11.g();
					int width = inOffice11.d();
					int height = inOffice11.d();
					this.shape.b(new System.Drawing.Point(0, 0));
					this.shape.a(new System.Drawing.Point(Workbook.PixelsToTwips((double)width), Workbook.PixelsToTwips((double)height)));
					long read = inOffice11.g() - start;
					remaining -= (int)read;
					length -= (int)read;
				}
				else if ((int)recordType == 61455 && 24 <= remaining && 16 <= length)
				{
					this.Sheet().sc().a(this.shape);
					return false;
				}
				else if ((int)recordType == 61451 || (int)recordType == 61730)
				{
					int textLength = 0;
					int complexLength = 0;
					int textboxLength = 0;
					Hashtable options = new Hashtable();
					// Reserving complexLength bytes stops the table loop before the complex data
					// that trails it.
					while (length >= 6 + complexLength && remaining >= 6 + complexLength)
					{
						ushort key = inOffice11.b();
						length -= 6;
						remaining -= 6;
						if ((key & 32768) == 0)
						{
							options.Add(key, inOffice11.d());
						}
						else
						{
							int size = inOffice11.d();
							if ((key & 4095) == 261 || (key & 4095) == 896 || (key & 4095) == 897)
							{
								textLength += size;
							}
							else if ((key & 4095) == 898)
							{
								textboxLength = size;
							}
							complexLength += size;
						}
					}
					if (this.shape != null && (int)recordType == 61451)
					{
						// ExternalLinks is swapped for Templates during ReadProperties so image
						// lookups use the template list, then restored.
						if (inPictMasked)
						{
							ArrayList savedImages = this.Pictures().ExternalLinks;
							this.Pictures().ExternalLinks = this.Pictures().Templates;
							this.shape.ReadProperties(options);
							this.Pictures().ExternalLinks = savedImages;
						}
						else
						{
							this.shape.ReadProperties(options);
						}
						result = true;
					}
					// Complex data is consumed in chunks capped by remaining; each pass ends at
					// nextPosition however much the text or textbox readers took.
					while (complexLength > 0 && remaining > 0)
					{
						int chunk = (complexLength > remaining) ? remaining : complexLength;
						long nextPosition = inOffice11.g() + (long)chunk;
						if (chunk % 2 == 0)
						{
							if (textLength > 0)
							{
								// Reads textLength/2 characters split on NUL. A PictureShape gets
								// part 0 as alternative text and parts 1 and 2 through b() and
								// d(); other shapes get part 0 through b() and part 1 through d(),
								// with empty strings for missing parts.
								string text = inOffice11.b(true, textLength / 2);
								string[] parts = text.Split(new char[]
								{
									'\0'
								});
								if (this.shape is PictureShape)
								{
									((PictureShape)this.shape).SetAlternativeText(parts[0]);
									this.shape.b((parts.Length >= 2) ? parts[1] : string.Empty);
									this.shape.d((parts.Length >= 3) ? parts[2] : string.Empty);
								}
								else if (this.shape != null)
								{
									this.shape.d((parts.Length >= 2) ? parts[1] : string.Empty);
									this.shape.b((parts.Length >= 1) ? parts[0] : string.Empty);
								}
							}
							if (this.shape != null && textboxLength > 0)
							{
								this.shape.c(ShapeTextReader.a(inOffice11));
							}
						}
						// For 61730 tables the chunk is stored raw as the DrawingShape's image
						// data.
						if (this.shape is DrawingShape && (int)recordType == 61730)
						{
							((DrawingShape)this.shape).SetImageData(inOffice11.c(chunk));
						}
						inOffice11.a(nextPosition);
						complexLength -= chunk;
						length -= chunk;
						remaining -= chunk;
					}
					// Shapes from ImageData bodies go to c() via a(); others are added to sc()
					// when d() does not already find them.
					if (this.shape != null && inPictMasked)
					{
						this.Sheet().c().a(this.shape as PictureShape);
					}
					else if (this.shape != null && !this.Sheet().sc().d(this.shape))
					{
						this.Sheet().sc().b(this.shape);
					}
				}
				else if ((int)recordType == 61450)
				{
					ShapeType type = (ShapeType)(ushort)(header >> 4);
					switch (type)
					{
					case ShapeType.PictureFrame:
						this.shape = new PictureShape(this.Sheet(), (Image)null);
						break;
					case ShapeType.HostControl:
						return false;
					case ShapeType.None:
						this.shape = null;
						break;
					default:
						DrawingShape drawing = new DrawingShape(this.Sheet());
						this.shape = drawing;
						drawing.SetShapeType(type);
						if (this.shape.HasTextFrame())
						{
							for (int index = this.records.CurrentIndex + 1; index < this.records.Count; index++)
							{
								if (this.records[index].Type == ExcelRecordType.FormulaRecordArea)
								{
									this.shape.a(this.records[index]);
									break;
								}
							}
						}
						break;
					}
					inOffice11.b();
					if (this.shape != null)
					{
						this.shape.le = 1 + this.Sheet().sc().Count;
					}
					inOffice11.d();
					inOffice11.b();
					length -= 8;
					remaining -= 8;
				}
				else if ((int)recordType == 61453)
				{
					int count = this.Sheet().sc().Count;
					if (count > 0 && this.Sheet().sc().c(count - 1).GetShapeType() == ShapeType.TextBox)
					{
						result = true;
					}
				}
				else if ((int)recordType == 61458)
				{
					// Takes 24 bytes off length and remaining without reading, so the skip below
					// moves 24 bytes less than the declared length.
					length -= 24;
					remaining -= 24;
				}
				// An entry with all four low header bits set has its body left unskipped, so its
				// child entries are read next; other entries skip what remains of length, capped
				// by remaining.
				if ((header & 15) != 15 && remaining >= 0)
				{
					int skip = (length > remaining) ? remaining : length;
					if (skip > 0)
					{
						inOffice11.a(inOffice11.g() + (long)skip);
						remaining -= skip;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns inDX times the column width over 1024, plus 0.5, rounded by Math.Round; v() is the
	/// width when the column has no entry or f() gives -1. inDX 300 and width 100 give 29.30 + 0.5,
	/// rounded to 30.
	/// </summary>
	internal static ushort ColumnOffsetToPixels(Worksheet inSheet, int inCol, int inDX)
	{
		int width = -1;
		if (inCol < inSheet.s().a())
		{
			width = inSheet.s().c(inCol).f();
		}
		if (width == -1)
		{
			width = inSheet.v();
		}
		return (ushort)Math.Round((double)((float)inDX * (float)width / 1024f + 0.5f));
	}

	/// <summary>
	/// Same as the column case, but it divides by 256, with b() as the fallback height; inDY 100
	/// and height 20 give 7.81 + 0.5, rounded to 8.
	/// </summary>
	internal static ushort RowOffsetToPixels(Worksheet inSheet, int inRow, int inDY)
	{
		int height = -1;
		if (inRow < inSheet.k().a())
		{
			height = inSheet.k().c(inRow).e();
		}
		if (height == -1)
		{
			height = inSheet.b();
		}
		return (ushort)Math.Round((double)((float)inDY * (float)height / 256f + 0.5f));
	}

	/// <summary>
	/// Maps the type byte of a 61447 entry to a decoding format; unlisted values such as 0, 1 and 4
	/// fall back to Gif.
	/// </summary>
	internal static ImageFormat GetImageFormat(byte inType)
	{
		switch (inType)
		{
		case 2:
			return ImageFormat.Emf;
		case 3:
			return ImageFormat.Wmf;
		case 5:
			return ImageFormat.Jpeg;
		case 6:
			return ImageFormat.Png;
		case 7:
			return ImageFormat.Bmp;
		default:
			return ImageFormat.Gif;
		}
	}
}
