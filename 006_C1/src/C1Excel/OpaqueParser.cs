using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using C1.C1Zip;

namespace C1.C1Excel
{
	/// <summary>
	/// Summary description for OpaqueParser.
	/// </summary>
	internal class OpaqueParser
	{
		private OpaqueRecordList _opaqueTable;
		private Hashtable _subTypes;
		private object _owner;
		private XLShape _shape;

		internal OpaqueParser(OpaqueRecordList opaqueTable, object owner)
		{
			_opaqueTable = opaqueTable;
			_subTypes = new Hashtable();
			_owner = owner;
		}

		/// <summary>
		/// This is the owner itself or the owning sheet's book, and null for any other owner.
		/// </summary>
		internal C1XLBook Book
		{
			get
			{
				if (_owner is C1XLBook)
					return (C1XLBook)_owner;
				if (_owner is XLSheet)
					return ((XLSheet)_owner).Book;
				return null;
			}
		}

		/// <summary>
		/// This is null unless the owner is a sheet, so every branch that touches Sheet assumes
		/// sheet-owned records.
		/// </summary>
		internal XLSheet Sheet
		{
			get
			{
				if (_owner is XLSheet)
					return (XLSheet)_owner;
				return null;
			}
		}

		internal XLShape Shape
		{
			get
			{
				return _shape;
			}
		}

		/// <summary>
		/// Each branch either deletes the current record, which leaves the cursor on what followed
		/// it, or advances the cursor. The loop therefore always progresses and ends once
		/// CurrentRecord runs past the end.
		/// </summary>
		internal void Parse()
		{
			if (_opaqueTable == null || _opaqueTable.Count == 0)
				return;

			// OBJ and CONTINUE records are consumed only after a drawing record was parsed, and
			// any unhandled record code resets this flag.
			bool escherParsed = false;

			// opaqueTable for each sheet
			while (_opaqueTable.CurrentRecord != null)
			{
				OpaqueRecord record = _opaqueTable.CurrentRecord;

				// read the MemoryStream in the opaque record with a BiffReader
				using (MemoryStream ms = new MemoryStream(_opaqueTable.CurrentRecord.Buffer))
				{
					BiffReader br = new BiffReader(ms, _opaqueTable);
					switch (br.Code)
					{
						case BiffCode.OBJ:
							// The OBJ is dropped only when it was read into the preceding shape;
							// otherwise it is kept for writing back.
							if (escherParsed && ObjectRead(br))
								_opaqueTable.DeleteRecord();
							else
								_opaqueTable.NextRecord();
							break;
						case BiffCode.CONTINUE:
						case BiffCode.MSODRAWINGGROUP:
						case BiffCode.MSODRAWING:
						case BiffCode.MSODRAWINGEX:
							if (br.Code == BiffCode.CONTINUE)
							{
								if (!escherParsed)
								{
									_opaqueTable.NextRecord();
									break;
								}

								// After a parsed drawing, a CONTINUE is read as drawing data only
								// if it is last, shorter than 4 bytes, or its marker matches the
								// OBJ or TXO that follows it. Any other CONTINUE is passed over.
								if(_opaqueTable.PeekNextRecord!=null && 4 <= record.Buffer.Length)
								{
									byte[] arr = record.Buffer;
									OpaqueRecord nextRecord = _opaqueTable.PeekNextRecord;
									// This is the first four bytes read little-endian, so bytes 0F
									// 00 04 F0 give 0xf004000f.
									uint ver = (((uint)arr[3]<<24) + ((uint)arr[2]<<16) + ((uint)arr[1]<<8) + arr[0]);
									if (!(nextRecord.Code == BiffCode.OBJ && ver == 0xf004000f) &&
										!(nextRecord.Code == BiffCode.TXO && ver == 0xf00d0000))
									{
										_opaqueTable.NextRecord();
										break;
									}
								}
							}
							// MSODRAWINGEX data goes to the header/footer image list instead of
							// the book images.
							if (EscherRead(br, br.Code == BiffCode.MSODRAWINGEX))
							{
								_opaqueTable.DeleteRecord();
								escherParsed = true;
							}
							else
							{
								// One following OBJ is also passed over, so it is not read by the
								// OBJ case against this unparsed drawing.
								_opaqueTable.NextRecord();
								// read OBJ record for 0xf00a shape with form field data
								record = _opaqueTable.CurrentRecord;
								if (record != null && record.Code == BiffCode.OBJ)
									_opaqueTable.NextRecord();
							}
							break;
						case BiffCode.IMDATA:
							// read image for 0xf007
							br.ReadInt16();
							br.ReadInt16();
							// A negative length reads nothing and adds no image.
							int len = br.ReadInt32();
							Image img = null;
							if (len >= 0)
							{
								byte[] buffer = br.ReadBytes(len);
								MemoryStream stream = new MemoryStream(buffer);
								try
								{
									img = Image.FromStream(stream);
								}
								catch
								{
									if(stream != null)
										((IDisposable)stream).Dispose();
									// The stream is only disposed on failure, because an Image
									// created with Image.FromStream needs its stream for as long
									// as the image lives.
									throw;
								}
							}
							if(img != null)
							{
								Book._images.Add(img);
								if (_shape is XLPictureShape)
								{
									((XLPictureShape)_shape)._img = img;
									// A shape that an earlier record already added is not added
									// twice.
									if(!Sheet.Shapes.Contains(_shape))
										Sheet.Shapes.Add(_shape);
								}
							}
							_opaqueTable.NextRecord();
							break;
						case BiffCode.MSODRAWINGSELECTION:
							// We don't read this currently!
							_opaqueTable.DeleteRecord();
							break;
						default:
							_opaqueTable.NextRecord();
							// Any other record ends the current drawing group.
							escherParsed = false;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Reads OBJ subrecords, each a 16-bit type and a 16-bit length, until End. It returns true
		/// when common data was applied to the current shape or a cell-anchored picture was built,
		/// and false for ListBoxData. Unsupported subrecords are kept as raw bytes.
		/// </summary>
		internal bool ObjectRead(BiffReader br)
		{
			bool returnValue = false;

			// Clearing first keeps raw subrecords of a previous OBJ out of this shape.
			_subTypes.Clear();

			try
			{
				// there can't be more than one subrecords of the same type
				while (true)
				{
					// A repeated unsupported subtype makes Hashtable.Add throw, and the finally
					// block still runs.
					ObjectSubType subType = (ObjectSubType)br.ReadInt16();
					int length = br.ReadInt16();
					// Every subrecord ends at beginPos + length however much its case read, which
					// realigns the reader after partial or ignored data.
					long beginPos = br.Position;
					switch (subType)
					{
						case ObjectSubType.End:
							return returnValue;
						case ObjectSubType.CommonObjectData:
						{
							br.ReadInt16();
							// Without a shape the remaining fields are not read, and the
							// reposition below skips them.
							if (_shape != null)
							{
								_shape._id = br.ReadInt16();
								_shape.ObjectOptionFlags = (ObjectOptionFlags)br.ReadInt16();
								// The first 32-bit value becomes the high half.
								_shape.ObjectOptionExFlags = ((long)br.ReadInt32()<<32) + br.ReadInt32();
								returnValue = true;
							}
							break;
						}
						case ObjectSubType.Button:
						{
							// A zero-length Button subrecord is read as a cell-anchored block that
							// returns true immediately, so End and any later subrecords are never
							// reached.
							if (length == 0)
							{
								// Reading cell and loci data

								// This block of records describes objects anchored by a single cell. For drop-down and see-through objects, 
								// this is the only mandatory block of records. This record is always mandatory because it describes 
								// cell-anchored position; even if this may not be relevant for special objects like drop-down cells 
								// and see-through drawing pages, this record group provides the required top-left cell for these objects. 
								// If a drop-down object does not have a specific place of associated cell (i.e. the drop-down object is 
								// located as a separate band at the top of the sheet), the zero value must be written in the Column, X1, 
								// Row and Y1 fields.

								ObjectType objectType = (ObjectType)(byte)br.ReadInt16();

								br.ReadInt16(); // optionFlags

								br.ReadInt16();

								// cell for side of sheet
								short col = br.ReadInt16();
								short dx = br.ReadInt16();
								short row = br.ReadInt16();
								short dy = br.ReadInt16();

								short col2 = br.ReadInt16();
								short dx2 = br.ReadInt16();
								short row2 = br.ReadInt16();
								short dy2 = br.ReadInt16();

								br.ReadInt16();

								if (objectType == ObjectType.Picture)
								{
									// the part read below is the same as in the MSODRAWING::XLSpContainer for a Picture.
									// MSODRAWING is only readable if the same type is used on the same sheet!
									// here the backgroundimage is read because MSODRAWING gives the multiform-background picture
									XLSheet s = _owner as XLSheet;
									// The picture takes the most recently loaded book image, or
									// none if no image has been loaded yet.
									int len = Book._images.Count;
									Image img = null;
									if (len > 0)
										img = (Image)Book._images[len - 1];
									_shape = new XLPictureShape(Sheet, img);
									// Ids are one more than the sheet's shape count before adding,
									// so the first shape gets 1.
									_shape._id = 1 + Sheet.Shapes.Count;
									Sheet.Shapes.Add(_shape);
									// NOTE cell = column, row
									_shape._col = col;
									_shape._row = row;
									_shape.StartPoint = new Point(dx, dy);
									// end point: width and height in twips
									int endCol = s.GetColumnWidth(col2) - s.GetColumnWidth(col);
									int endRow = s.GetRowHeight(row2) - s.GetRowHeight(row);
									endCol += dx2;
									endRow += dy2;
									_shape.EndPoint = new Point(endCol, endRow);
									br.Position += 6; // unknown2 and reserved1

									// Fill colors are read only to advance the reader.
									XLStyle.ColorFromIndex(br.ReadByte());
									XLStyle.ColorFromIndex(br.ReadByte());
									br.ReadByte(); // fmla

									br.ReadByte(); // internal flags

									((XLPictureShape)_shape).LineColor = 
										XLStyle.ColorFromIndex(br.ReadByte());

									((XLPictureShape)_shape).DashedLineStyle = 
										(XLShapeDashedLineStyleEnum)br.ReadByte();

									((XLPictureShape)_shape).LineWidth = br.ReadByte();

									br.ReadByte(); // unknown3

									// At this point, the exporting product might store some additional 
									// information about the object in custom records. These custom records 
									// may appear later in the object record group, i.e. after the current 
									// reference position. A record multi-list is used to exchange this 
									// custom records. The list is stored in the end of the object record 
									// group. 

									br.ReadInt16();// dbCustomMenuEdit;
									br.ReadInt16();// dbCustomComboBoxEdit;
								}
								return true;
							}
							else
							{
								// We don't support these yet!
								_subTypes.Add(subType, br.ReadBytes(length));
							}
							break;
						}
						case ObjectSubType.Macro:
						case ObjectSubType.GroupMarker:
						case ObjectSubType.CheckBox:
						case ObjectSubType.RadioButton:
						case ObjectSubType.ScrollBar:
						case ObjectSubType.Note:
						case ObjectSubType.ScrollBarFormula:
						case ObjectSubType.GroupBoxData:
						case ObjectSubType.EditControlData:
						case ObjectSubType.RadioButtonData:
						case ObjectSubType.CheckBoxData:
						case ObjectSubType.CheckBoxFormula:
						{
							// We don't support these yet!
							_subTypes.Add(subType, br.ReadBytes(length));
							break;
						}
						case ObjectSubType.ListBoxData:
							return false;
					}
					br.Position = beginPos + length;
				}
			}
			finally
			{
				// Raw subrecords go to an opaque shape only if it has none yet, so it keeps the
				// first OBJ's data. Otherwise they wait in _subTypes until the next call clears
				// them.
				if (_subTypes.Count > 0 && _shape is XLOpaqueShape && 
					((XLOpaqueShape)_shape).SubTypes.Count == 0)
				{
					foreach (ObjectSubType subType in _subTypes.Keys)
					{
						((XLOpaqueShape)_shape).SubTypes.Add(subType, _subTypes[subType]);
					}
					_subTypes.Clear();
				}
			}
		}

		/// <summary>
		/// Walks records with an 8-byte header (16-bit version, 16-bit type, 32-bit length) inside
		/// the current record, and leftSize tracks its unread bytes. It returns true once an image
		/// or property table was taken or a text box matched. It returns false for records under 8
		/// bytes, HostControl shapes and client data. _shape is reset on entry.
		/// </summary>
		private bool EscherRead(BiffReader br, bool extended)
		{
			if (br.Size < 8)
				return false;
			int leftSize = br.Size;
			bool escherParsed = false;
			// Image data seen before any FBSE is decoded as PNG.
			ImageFormat imageFormat = ImageFormat.Png;
			_shape = null;

			while (leftSize > 0 && br.Position < br.Size)
			{
				ushort shortVer = br.ReadUInt16();
				ushort type = br.ReadUInt16();
				int len = br.ReadInt32();
				leftSize -= 8;
				// The range 0xF018 to 0xF117 holds image data, which starts with a 16-byte UID.
				if (61464 <= type && type <= 61719)
				{
					bool useZlibReader = false;
					// Image data
					br.ReadBytes(16); // UID
					// For metafiles a further 34-byte header (4 + 24 + 4 + 1 + 1) is subtracted,
					// so len 1000 leaves 950 bytes. Other formats subtract one byte.
					int imgLength = len - 16;
					OpaqueRecord currentRecord = _opaqueTable.CurrentRecord;

					if (imageFormat == ImageFormat.Emf ||
						imageFormat == ImageFormat.Wmf)
					{
						br.ReadInt32();//BOUNDS Rect
						br.Position += 24;

						br.ReadInt32();
						byte compression = br.ReadByte();//compression
						br.ReadByte();//filter
						// Any compression byte other than 0xfe is read through the zlib reader.
						if (compression != 0xfe)
							useZlibReader = true;
						imgLength -= 34;
					}
					else
					{
						br.ReadByte();
						imgLength--;
					}
					// A negative length means the record is too short, and parsing of this record
					// stops.
					if (imgLength < 0)
						break;
					byte[] buffer = br.ReadBytes(imgLength);
					// 36 bytes are needed to read the header size at offset 0 and the used-color
					// count at offset 32.
					if (imageFormat == ImageFormat.Bmp && buffer.Length < 36)
						break;
					MemoryStream ms = new MemoryStream();

					// The stored bitmap lacks the 14-byte file header, so it is rebuilt here. A
					// 40-byte header with 0 colors gives a pixel offset of 54, and one with 256
					// colors gives 40 + 1024 + 14 = 1078.
					if (imageFormat == ImageFormat.Bmp)
					{
						// magic stuff so that bitmap stream readable
						ms.WriteByte((byte)'B');
						ms.WriteByte((byte)'M');

						int fullLength = imgLength + 14;
						//0, isBigEndian==false
						ms.WriteByte((byte)(fullLength & 0xff));
						ms.WriteByte((byte)((fullLength>>8) & 0xff));
						ms.WriteByte((byte)((fullLength>>16) & 0xff));
						ms.WriteByte((byte)((fullLength>>24) & 0xff));
						ms.WriteByte((byte)0);
						ms.WriteByte((byte)0);
						ms.WriteByte((byte)0);
						ms.WriteByte((byte)0);

						int cbHeader = buffer[0] + ((buffer[1]<<8)) + ((buffer[2]<<16)) + ((buffer[3]<<24));
						int cbClrUsed = buffer[32] + ((buffer[33]<<8)) + ((buffer[34]<<16)) + ((buffer[35]<<24));

						int offBits = cbHeader + cbClrUsed*4 + 14;

						ms.WriteByte((byte)(offBits & 0xff));
						ms.WriteByte((byte)((offBits>>8) & 0xff));
						ms.WriteByte((byte)((offBits>>16) & 0xff));
						ms.WriteByte((byte)((offBits>>24) & 0xff));
					}

					ms.Write(buffer, 0, buffer.Length);
					ms.Position = 0;
					Image newImage = null;

					if(imageFormat == ImageFormat.Emf ||
						imageFormat == ImageFormat.Wmf)
					{
						if(useZlibReader)
						{
							// Zlib stream occurs here
							C1ZStreamReader reader = new C1ZStreamReader(ms);
							//this will create new memoryStream
							newImage = Image.FromStream(reader);
						}
						else
							newImage = Image.FromStream(ms);
					}
					else
						newImage = Image.FromStream(ms);

					// Image.FromStream throws on undecodable data, so a failure leaves this method
					// rather than reaching here.
					escherParsed = true;
					if (newImage != null)
					{
						// The FBSE reserved a null slot, which the image fills if it is still
						// empty; otherwise the image is appended. This keeps list positions
						// aligned with FBSE entries.
						if (extended)
						{
							if (0 < Book._hfImages.Count &&
								Book._hfImages[Book._hfImages.Count-1] == null)
								Book._hfImages[Book._hfImages.Count-1] = newImage;
							else
								Book._hfImages.Add(newImage);
						}
						else
						{
							if (0 < Book._images.Count &&
								Book._images[Book._images.Count-1] == null)
								Book._images[Book._images.Count-1] = newImage;
							else
								Book._images.Add(newImage);
							// Only a picture shape that has no image yet receives this one.
							if (_shape is XLPictureShape && 
								((XLPictureShape)_shape).Image == null)
								((XLPictureShape)_shape)._img = newImage;
						}
					}
				}
				else
				{

					// An FBSE sets the format for the image data that follows and reserves a null
					// list slot. Its 36 header bytes are consumed, and len is set to 0 so the
					// embedded image record is read next rather than skipped.
					if (61447 == type && 36 <= leftSize && 36 <= len)
					{
						// 0xf007: FBSE
						long oldPos = br.Position;

						ImageFormat IMAGEP_TYPE = GetImageFormat(br.ReadByte());
						ImageFormat IMAGEF_TYPE = GetImageFormat(br.ReadByte());

						imageFormat = IMAGEP_TYPE;

						br.ReadBytes(16);	// UID, BSE related
						br.ReadInt16();// cRef
						br.ReadInt32();// foDelay;
						br.ReadInt32();// unused1, reserved in v5
						br.ReadInt32();// cbName
						br.ReadByte();// unused2;
						br.ReadByte();// unused3;

						byte bLpWord = br.ReadByte();// nameData;
						br.ReadByte();// unused4;

						/*
						_images is used in K4BIFF
						For 0xf007 this is null
						*/
						if(extended)
							Book._hfImages.Add(null);
						else
							Book._images.Add(null);
						leftSize -= (int)(br.Position - oldPos);
						len = 0;
					}
					else if (61456 == type && leftSize >= len && 18 <= len)
					{
						// 0xf010: Client Anchor
						long oldPos = br.Position;
						XLSheet sheet = _owner as XLSheet;

						short flags = br.ReadInt16();
						if (_shape is XLOpaqueShape)
							((XLOpaqueShape)_shape).SetAnchorType((AnchorType)(ushort)flags);
						int col1 = br.ReadInt16();
						int dx1 = br.ReadInt16();
						int row1 = br.ReadInt16();
						int dy1 = br.ReadInt16();
						int col2 = br.ReadInt16();
						int dx2 = br.ReadInt16();
						int row2 = br.ReadInt16();
						int dy2 = br.ReadInt16();
						if (_shape != null)
						{
							_shape._col = col1;
							_shape._row = row1;
							int newX1 = GetDeltaX(sheet, col1, dx1);
							int newY1 = GetDeltaY(sheet, row1, dy1);
							_shape.StartPoint = new Point(newX1, newY1);
							int newX2 = sheet.GetColumnWidth(col2) - sheet.GetColumnWidth(col1);
							int newY2 = sheet.GetRowHeight(row2) - sheet.GetRowHeight(row1);
							newX2 += GetDeltaX(sheet, col2, dx2);
							newY2 += GetDeltaY(sheet, row2, dy2);
							_shape.EndPoint = new Point(newX2, newY2);
						}
						long deltaPos = br.Position - oldPos;
						leftSize -= (int)deltaPos;
						len -= (int) deltaPos;
					}
					else if (61456 == type && leftSize >= len && 8 == len) // 0xf010: Client Anchor
					{
						long oldPos = br.Position;
						int x = br.ReadInt32(); // left
						int y = br.ReadInt32(); // top
						if (_shape != null)
						{
							_shape.StartPoint = new Point(0, 0);
							_shape.EndPoint = new Point(C1XLBook.PixelsToTwips(x), C1XLBook.PixelsToTwips(y));
						}
						long deltaPos = br.Position - oldPos;
						leftSize -= (int)deltaPos;
						len -= (int) deltaPos;
					}
					else if (61455 == type && 24 <= leftSize && 16 <= len) // 0xf00f: Client Data
					{
						// Client data stops parsing with false after removing the current shape
						// from the sheet.
						Sheet.Shapes.Remove(_shape);
						return false;
					}
					else if (61451 == type || 61730 == type) // 0xf00b, 0xf122: Object Property Table
					{
						// Entries are 6 bytes: a 16-bit id and a 32-bit value. When the id's high
						// bit is set, the value is the byte length of data stored after all
						// entries. cur sums those lengths, so the loop stops where that data
						// begins, and name lengths add to size while the hyperlink length goes to
						// linkSize.
						int size = 0;
						int cur = 0;
						int linkSize = 0;
						Hashtable properties = new Hashtable();
						while (len >= (6 + cur) && leftSize >= (6 + cur))
						{
							ushort keyVal = br.ReadUInt16();
							len -= 6;
							leftSize -= 6;
							if ((keyVal & 0x8000) == 0)
							{
								// simple property indicated by high bit of property number = 0
								int val = br.ReadInt32();
								properties.Add(keyVal, val);
							}
							else
							{
								int val = br.ReadInt32();
								if ((keyVal & 0x0fff) == 0x105 || // PictureFileName 261
									(keyVal & 0x0fff) == 0x380 || // StringName 896
									(keyVal & 0x0fff) == 0x381)  // StringDescription 897     
								{
									size += val;
								}
								else if ((keyVal & 0x0fff) == 0x382) // StringHyperlink 898
								{
									linkSize = val;
								}
								cur += val;
							}
						}
	
						if (null != _shape && 61451 == type) // 0xf00b
						{
							if (extended)
							{
								// fix for K4BIFF writing when 0xf122 comes before 0xf00a in 0xf003 spContainer
								ArrayList tmpList = Book._images;
								Book._images = Book._hfImages; // Private-stream is readed now
								_shape.ParseProperties(properties);
								Book._images = tmpList;
							}
							else
							{
								_shape.ParseProperties(properties);
							}
							escherParsed = true;
						}
							
						// Trailing data is taken in chunks capped at the bytes left in this
						// record, and the position always moves to the chunk end. size counts
						// bytes, so size/2 characters are read and split on NUL. For pictures the
						// parts are file name, name and description; for other shapes they are
						// name and description.
						while (cur > 0 && leftSize > 0)
						{
							int size2 = (cur > leftSize) ? leftSize : cur;
							long pos = br.Position + size2;
							if (size2 % 2 == 0)
							{
								if (0 < size)
								{
									string fullName = br.ReadText(true, size/2);
									string[] name = fullName.Split((char)0);
									if (_shape is XLPictureShape)
									{
										((XLPictureShape)_shape).FileName = name[0];
										_shape.Name = (name.Length>=2)?name[1]:String.Empty;
										_shape.Description = (name.Length>=3)?name[2]:String.Empty;
									}
									else if (null != _shape)
									{
										_shape.Description = (name.Length>=2)?name[1]:String.Empty;
										_shape.Name = (name.Length>=1)?name[0]:String.Empty;
									}
								}
								if (null != _shape && linkSize > 0)
								{
									_shape.Hyperlink = XLHyperlink.GetLoadedLink(br);
								}
							}
							// For 0xf122 the chunk is kept raw on the shape.
							if (_shape is XLOpaqueShape && type == 0xf122)
								((XLOpaqueShape)_shape).UDefPropData = br.ReadBytes(size2);
							br.Position = pos;
							cur -= size2;
							len -= size2;
							leftSize -= size2;
						}
						// Header/footer pictures go to print settings, not to the sheet's shapes.
						if (null != _shape && extended)
						{
							if (Sheet.PrintSettings.SetPicture((_shape as XLPictureShape)))
							{
								/* nothing to do */
							}
						}
						else if (null != _shape)
						{
							if(!Sheet.Shapes.Contains(_shape))
								Sheet.Shapes.Add(_shape);
						}
					}
					else if (61450 == type) // 0xf00a: Shape
					{
						// we don't handle groups
						ShapeType shapeType = (ShapeType)(shortVer >> 4);
						switch (shapeType)
						{
							case ShapeType.PictureFrame:
								_shape = new XLPictureShape(Sheet, null);
								break;
							case ShapeType.HostControl:
								return false;
							case ShapeType.None:
								_shape = null;
								break;
							default:
								_shape = new XLOpaqueShape(Sheet);
								((XLOpaqueShape)_shape).SetShapeType(shapeType);
								if (_shape.IsClientTextbox)
								{
									// Find the textbox's linkRecord after this OBJ record
									// and keep the reference. It will be set back before the
									// file gets written sans parsing existing stuff!
									for (int i = _opaqueTable._currentIndex+1;i < _opaqueTable.Count;i++)
									{
										if (_opaqueTable[i].Code == BiffCode.TXO)
										{
											_shape.LinkRecord = _opaqueTable[i];
											break;
										}
									}
								}
								break;
						}

						// The remaining 8 bytes of the shape record are skipped. The id is
						// assigned from the sheet's shape count, not read, and len is reduced so
						// those bytes are not skipped twice.
						br.ReadUInt16();
						if (_shape != null)
							_shape._id = 1 + Sheet.Shapes.Count;
						br.ReadInt32();
						br.ReadUInt16();
						len -= 8;
						leftSize -= 8;
					}
					else if (61453 == type) // 0xf00d: Text Box
					{
						// A text box counts as parsed only when the sheet's last shape is a text
						// box.
						int count = Sheet.Shapes.Count;
						if (0 < count && 
							ShapeType.TextBox == Sheet.Shapes[count-1].ShapeType)
							escherParsed = true;
					}
					else if (61458 == type) // 0xf012: User Defined(UDefProp)
					{
						len -= 24;
						leftSize -= 24;
					}
					// Headers with version 15 are containers and are not skipped, so their
					// children are read next. For other records the remaining bytes are skipped,
					// capped at what is left of this record.
					if ((shortVer & 15) == 15 && leftSize >= 0) // continued record
					{
					}
					else if (leftSize >= 0) // skip
					{
						int size = (len > leftSize) ? leftSize : len;
						if (0 < size)
						{
							br.Position += size;
							leftSize -= size;
						}
					}
				}
			}
			return escherParsed;
		}

		/// <summary>
		/// dx is in 1/1024 of the column width, and a column with no entry or a width of -1 uses
		/// the sheet default. With dx 100 and width 1000, 97.66 + 0.5 rounds to 98.
		/// </summary>
		static internal ushort GetDeltaX(XLSheet sheet, int col, int dx)
		{
			int columnWidth = -1;
			if(col < sheet.Columns.Count)
				columnWidth = sheet.Columns[col].Width;
			if (columnWidth == -1)
				columnWidth = sheet.DefaultColumnWidth;
			return (ushort)Math.Round((float)dx * columnWidth/1024 + 0.5f);
		}

		/// <summary>
		/// dy is in 1/256 of the row height, with the default used when the row has no height. With
		/// dy 100 and height 300, 117.19 + 0.5 rounds to 118.
		/// </summary>
		static internal ushort GetDeltaY(XLSheet sheet, int row, int dy)
		{
			int rowHeight = -1;
			if (row < sheet.Rows.Count)
				rowHeight = sheet.Rows[row].Height;
			if (rowHeight == -1)
				rowHeight = sheet.DefaultRowHeight;
			return (ushort)Math.Round((float)dy * rowHeight/256 + 0.5f);
		}

		/// <summary>
		/// Any unlisted type byte falls back to GIF.
		/// </summary>
		static internal ImageFormat GetImageFormat(byte type)
		{
			switch (type)
			{
				case 2: return ImageFormat.Emf;
				case 3: return ImageFormat.Wmf;
				case 5: return ImageFormat.Jpeg;
				case 6: return ImageFormat.Png;
				case 7: return ImageFormat.Bmp;
				default: return ImageFormat.Gif;
			}
		}
	}
}
