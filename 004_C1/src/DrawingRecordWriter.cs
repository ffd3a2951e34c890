/*
 * Turns a workbook's or worksheet's shapes and pictures into binary drawing records and inserts
 * them into a RecordCollection. The owner given to the constructor picks the path. A workbook gets
 * one group record from WriteDrawingGroup, plus a second for header/footer pictures; that method
 * also publishes the distinct images as the workbook's ExternalLinks or Templates list. A
 * worksheet gets, per shape, a container from WriteShapeContainer and an object record from
 * WriteObjectRecord, plus one record holding all its header/footer pictures. Lengths that depend
 * on later bytes are first written as placeholder ints and filled in afterwards, either by the end
 * of WriteDrawingGroup or by FixupOffsets. The shared state is currentShape and the running
 * maxShapeId.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using C1.C1Excel;

/// <summary>
/// WriteDrawing is the entry point; WriteObjectRecord and WriteShapeContainer read currentShape
/// rather than a parameter, so callers must set it first.
/// </summary>
internal class DrawingRecordWriter
{
  /// <summary>
  /// Target list; WriteDrawing returns at once when it is null.
  /// </summary>
  private RecordCollection records;
  /// <summary>
  /// Either a Workbook or a Worksheet; any other object makes WriteDrawing do nothing and
  /// GetDrawingGroup return null.
  /// </summary>
  private object owner;
  /// <summary>
  /// Shape being written, set by WriteDrawing before each call to WriteShapeContainer and
  /// WriteObjectRecord.
  /// </summary>
  private Shape currentShape;
  /// <summary>
  /// Highest shape id seen by this instance; WriteDrawingGroup raises it while scanning, and the
  /// worksheet path numbers shapes with id -1 upward from it.
  /// </summary>
  private int maxShapeId;
  internal DrawingRecordWriter(RecordCollection records, object owner)
  {
    this.records = records;
    this.owner = owner;
  }

  /// <summary>
  /// Resolves the workbook for either owner kind, through GetWorkbook for a sheet.
  /// </summary>
  internal Workbook GetDrawingGroup()
  {
    if (this.owner is Workbook)
      return (Workbook) this.owner;
    if (this.owner is Worksheet)
      return ((Worksheet) this.owner).GetWorkbook();
    return (Workbook) null;
  }

  internal Worksheet GetSheet()
  {
    if (this.owner is Worksheet)
      return (Worksheet) this.owner;
    return (Worksheet) null;
  }

  internal Shape GetCurrentShape() => this.currentShape;

  /// <summary>
  /// Each record is built completely in its own MemoryStream before InsertRecord takes ToArray, so
  /// every offset recorded while writing is a position inside that record's data.
  /// </summary>
  internal void WriteDrawing()
  {
    if (this.records == null)
      return;
    if (this.owner is Workbook)
    {
      // num1 counts shapes on all sheets, num2 counts ObjectCell records in their ObjectRecords,
      // and flag notes whether any sheet has header/footer pictures.
      int num1 = 0;
      int num2 = 0;
      bool flag = false;
      foreach (Worksheet sheet in (IEnumerable) ((Workbook) this.owner).Sheets())
      {
        if (sheet.ObjectRecords != null)
        {
          foreach (Record record in sheet.ObjectRecords)
          {
            if (record.Type == ExcelRecordType.ObjectCell)
              ++num2;
          }
        }
        if (sheet.HasHeaderFooterPictures())
          flag = true;
        num1 += sheet.Shapes().Count;
      }
      // With no shapes but some object cells, an existing ObjectProperties record zeroes num2 and
      // so suppresses the group record; for example 0 shapes, 3 object cells and one such record
      // write nothing here.
      if (num1 == 0 && num2 > 0)
      {
        foreach (Record record in this.records)
        {
          if (record.Type == ExcelRecordType.ObjectProperties)
            num2 = 0;
        }
      }
      if (num1 > 0 || num2 > 0)
      {
        // Only the first ObjectProperties record is removed, because the loop breaks right after
        // the removal.
        foreach (Record record in this.records)
        {
          if (record.Type == ExcelRecordType.ObjectProperties)
          {
            this.records.Remove((object) record);
            break;
          }
        }
        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (BinaryWriter writer = new BinaryWriter((Stream) memoryStream))
          {
            // Writing the normal group also sets the workbook's ExternalLinks, which
            // WriteObjectRecord indexes when the sheets are written.
            this.WriteDrawingGroup(writer, false);
            this.records.InsertRecord(ExcelRecordType.MsoDrawingGroup, memoryStream.ToArray(), (Record) null);
          }
        }
      }
      if (!flag)
        return;
      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (BinaryWriter writer = new BinaryWriter((Stream) memoryStream))
        {
          // Fixed 14-byte prefix (ushort, two ints, two ushorts) ending in 2. WriteDrawingGroup
          // locates its placeholders by absolute position in this same stream, so these bytes are
          // accounted for.
          writer.Write((ushort) 2150);
          writer.Write(0);
          writer.Write(0);
          writer.Write((ushort) 0);
          writer.Write((ushort) 2);
          this.WriteDrawingGroup(writer, true);
          // Placed after the record of type MsoDrawingGroup rather than at a computed index.
          this.records.AddRecordAfterType(ExcelRecordType.HeaderFooterDrawing, memoryStream.ToArray(), ExcelRecordType.MsoDrawingGroup);
        }
      }
    }
    else
    {
      if (!(this.owner is Worksheet sheet))
        return;
      if (sheet.HasHeaderFooterPictures())
      {
        int num = 0;
        // sortedList maps the index the record will take to the placeholder offsets inside it; num
        // totals the record bytes for FixupOffsets.
        SortedList sortedList = new SortedList();
        ArrayList pictures = new ArrayList();
        // Candidates are kept in a fixed order (left, center and right header, then left, center
        // and right footer) and only if they are PictureShapes with a picture. WriteDrawingGroup
        // filters them the same way, so positions here match the ids it assumes.
        ShapeSet headerFooter = sheet.GetHeaderFooterShapes();
        if (headerFooter != null)
        {
          if (headerFooter.LeftHeader() is PictureShape && ((PictureShape) headerFooter.LeftHeader()).GetPicture() != null)
            pictures.Add(headerFooter.LeftHeader());
          if (headerFooter.CenterHeader() is PictureShape && ((PictureShape) headerFooter.CenterHeader()).GetPicture() != null)
            pictures.Add(headerFooter.CenterHeader());
          if (headerFooter.RightHeader() is PictureShape && ((PictureShape) headerFooter.RightHeader()).GetPicture() != null)
            pictures.Add(headerFooter.RightHeader());
          if (headerFooter.LeftFooter() is PictureShape && ((PictureShape) headerFooter.LeftFooter()).GetPicture() != null)
            pictures.Add(headerFooter.LeftFooter());
          if (headerFooter.CenterFooter() is PictureShape && ((PictureShape) headerFooter.CenterFooter()).GetPicture() != null)
            pictures.Add(headerFooter.CenterFooter());
          if (headerFooter.RightFooter() is PictureShape && ((PictureShape) headerFooter.RightFooter()).GetPicture() != null)
            pictures.Add(headerFooter.RightFooter());
        }
        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (BinaryWriter writer = new BinaryWriter((Stream) memoryStream))
          {
            // Same 14-byte prefix, ending in 1; the first container length in WriteShapeContainer
            // is derived from the stream position and relies on this prefix length.
            writer.Write((ushort) 2150);
            writer.Write(0);
            writer.Write(0);
            writer.Write((ushort) 0);
            writer.Write((ushort) 1);
            ArrayList arrayList = new ArrayList();
            for (int index = 0; index < pictures.Count; ++index)
            {
              // Ids are positional (1 for the first kept picture, 2 for the next) and overwrite
              // any earlier id. Only index 0 writes the outer headers.
              this.currentShape = (Shape) pictures[index];
              this.currentShape.Id = 1 + index;
              this.WriteShapeContainer(writer, arrayList, index == 0, true);
            }
            // All pictures share one record, so sortedList gets one entry carrying every
            // placeholder offset in that record.
            sortedList.Add((object) this.records.FindInsertIndex((Record) null), (object) arrayList);
            num += (int) memoryStream.Length;
            this.records.InsertRecord(ExcelRecordType.HeaderFooterDrawing, memoryStream.ToArray(), (Record) null);
          }
        }
        this.FixupOffsets(sortedList, num);
      }
      if (sheet.Shapes().Count <= 0)
        return;
      // num1 sums only the drawing records, object records excluded, so FixupOffsets spans drawing
      // bytes alone.
      int num1 = 0;
      SortedList sortedList1 = new SortedList();
      for (int index = 0; index < sheet.Shapes().Count; ++index)
      {
        this.currentShape = sheet.Shapes().GetAt(index);
        // Shapes with id -1 get ids after maxShapeId; with maxShapeId 4, two such shapes become 5
        // and 6.
        if (this.currentShape.GetShapeId() == -1)
        {
          ++this.maxShapeId;
          this.currentShape.Id = this.maxShapeId;
        }
        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (BinaryWriter writer = new BinaryWriter((Stream) memoryStream))
          {
            ArrayList offsets = new ArrayList();
            // Only the first shape writes the outer container headers; later shapes carry just
            // their own container.
            this.WriteShapeContainer(writer, offsets, index == 0, false);
            // The key is the index taken before InsertRecord. SortedList keys must be unique, so
            // two records reported at the same index would make Add throw.
            sortedList1.Add((object) this.records.FindInsertIndex(this.currentShape.GetAnchorRecord()), (object) offsets);
            num1 += (int) memoryStream.Length;
            // The drawing record, the object record and any text-frame record are each inserted
            // relative to the shape's anchor record.
            this.records.InsertRecord(ExcelRecordType.MsoDrawing, memoryStream.ToArray(), this.currentShape.GetAnchorRecord());
          }
        }
        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (BinaryWriter writer = new BinaryWriter((Stream) memoryStream))
          {
            this.WriteObjectRecord(writer);
            this.records.InsertRecord(ExcelRecordType.ObjectRecord, memoryStream.ToArray(), this.currentShape.GetAnchorRecord());
          }
        }
        if (this.currentShape.HasTextFrame())
        {
          using (MemoryStream memoryStream = new MemoryStream())
          {
            using (BinaryWriter binaryWriter = new BinaryWriter((Stream) memoryStream))
            {
              // An 8-byte record with an empty body follows a shape that has a text frame. It
              // counts toward num1, and the shape's -2 placeholder makes its container length
              // include these 8 bytes.
              binaryWriter.Write((ushort) 0);
              binaryWriter.Write((ushort) 61453);
              binaryWriter.Write(0);
              num1 += (int) memoryStream.Length;
              this.records.InsertRecord(ExcelRecordType.MsoDrawing, memoryStream.ToArray(), this.currentShape.GetAnchorRecord());
            }
          }
        }
      }
      this.FixupOffsets(sortedList1, num1);
    }
  }

  /// <summary>
  /// Fills in the placeholders that WriteShapeContainer left, record by record in ascending index
  /// order. totalLength starts as the combined length of the batch and shrinks by each record's
  /// length after it is handled, so at each record it counts the bytes from that record's start to
  /// the end of the batch. A -1 becomes the bytes after it to the end of its own record, and -2
  /// adds 8 more for the following text-frame record. Any other value v becomes totalLength -
  /// offset - 4 + v, reaching to the end of the batch.
  /// </summary>
  private void FixupOffsets(SortedList offsetsByRecord, int totalLength)
  {
    foreach (int key in offsetsByRecord.Keys)
    {
      ArrayList arrayList = (ArrayList) offsetsByRecord[(object) key];
      Record record = this.records.GetRecord(key);
      // A MemoryStream over record.Data writes into that array, so each 4-byte overwrite changes
      // the stored record in place without changing its length.
      using (MemoryStream memoryStream = new MemoryStream(record.Data))
      {
        using (BinaryReader binaryReader = new BinaryReader((Stream) memoryStream))
        {
          using (BinaryWriter binaryWriter = new BinaryWriter((Stream) memoryStream))
          {
            foreach (int num in arrayList)
            {
              binaryReader.BaseStream.Position = (long) num;
              int int32 = binaryReader.ReadInt32();
              binaryWriter.BaseStream.Position = (long) num;
              // Example: in a 100-byte record, a -1 at offset 50 becomes 46 and a -2 becomes 54; a
              // 0 at offset 2 with totalLength 300 becomes 294.
              if (int32 == -1)
                binaryWriter.Write((int) memoryStream.Length - num - 4);
              else if (int32 == -2)
                binaryWriter.Write((int) memoryStream.Length - num + 4);
              else
                binaryWriter.Write(totalLength - num - 4 + int32);
            }
            totalLength -= (int) memoryStream.Length;
          }
        }
      }
    }
  }

  /// <summary>
  /// Writes the object record body for currentShape as sub-records, each an id ushort, a length
  /// ushort and that many bytes, followed by a zero int. The 18 matches the bytes after it: a kind
  /// ushort, the id, a flags ushort and three ints. Rectangle, RoundRectangle and TextBox share one
  /// kind and int pair, split only on a comment anchor; PictureFrame and other types have their
  /// own.
  /// </summary>
  internal void WriteObjectRecord(BinaryWriter writer)
  {
    writer.Write((ushort) 21);
    writer.Write((ushort) 18);
    switch (this.currentShape.GetShapeType())
    {
      case ShapeType.Rectangle:
      case ShapeType.RoundRectangle:
        if (this.currentShape.GetAnchorType() == AnchorType.Comment)
        {
          writer.Write((ushort) 25);
          break;
        }
        writer.Write((ushort) 6);
        break;
      case ShapeType.PictureFrame:
        writer.Write((ushort) 8);
        break;
      default:
        if (this.currentShape.GetShapeType() == ShapeType.TextBox)
        {
          if (this.currentShape.GetAnchorType() == AnchorType.Comment)
          {
            writer.Write((ushort) 25);
            break;
          }
          writer.Write((ushort) 6);
          break;
        }
        writer.Write((ushort) 30);
        break;
    }
    // The shape id is cut to 16 bits.
    writer.Write((ushort) this.currentShape.GetShapeId());
    writer.Write((ushort) 24593);
    switch (this.currentShape.GetShapeType())
    {
      case ShapeType.Rectangle:
      case ShapeType.RoundRectangle:
        if (this.currentShape.GetAnchorType() == AnchorType.Comment)
        {
          writer.Write(89923920);
          writer.Write(87033568);
          break;
        }
        writer.Write(22562896);
        writer.Write(19864388);
        break;
      case ShapeType.PictureFrame:
        writer.Write(0);
        writer.Write(19860828);
        break;
      default:
        if (this.currentShape.GetShapeType() == ShapeType.TextBox)
        {
          if (this.currentShape.GetAnchorType() == AnchorType.Comment)
          {
            writer.Write(89923920);
            writer.Write(87033568);
            break;
          }
          writer.Write(22562896);
          writer.Write(19864388);
          break;
        }
        writer.Write(0);
        writer.Write(19859168);
        break;
    }
    writer.Write(0);
    // A picture adds two 2-byte sub-records. The second holds the picture's 1-based position in
    // ExternalLinks, so the workbook's group record must be written first; a picture missing from
    // the list gives 1 + -1 = 0.
    switch (this.currentShape)
    {
      case PictureShape _:
        writer.Write((ushort) 7);
        writer.Write((ushort) 2);
        writer.Write(ushort.MaxValue);
        writer.Write((ushort) 8);
        writer.Write((ushort) 2);
        writer.Write((ushort) (1 + this.GetDrawingGroup().ExternalLinks.IndexOf((object) ((PictureShape) this.currentShape).GetPicture())));
        break;
      case DrawingShape _:
        // DrawingShape child properties are written as key, byte length and bytes, in the
        // hashtable's enumeration order.
        Hashtable properties = ((DrawingShape) this.currentShape).GetChildProperties();
        foreach (BorderStyle2 key in properties.Keys)
        {
          byte[] numArray = (byte[]) properties[(object) key];
          writer.Write((ushort) key);
          writer.Write((ushort) numArray.Length);
          writer.Write(numArray);
        }
        break;
    }
    writer.Write(0);
  }

  /// <summary>
  /// Scans every sheet first to gather item counts and distinct images, then writes a counting
  /// header, an image store and trailing records. Length placeholders go into arrayList1 and are
  /// filled in at the end against the final stream length. With headerFooter set it counts
  /// header/footer pictures and stores the image list in Templates; otherwise it counts shapes and
  /// ObjectCell records and stores it in ExternalLinks.
  /// </summary>
  private void WriteDrawingGroup(BinaryWriter writer, bool headerFooter)
  {
    Guid guid = Guid.Empty;
    // num1 totals counted items, starting at 1 for header/footer; num2 counts sheets with at least
    // one item.
    int num1 = headerFooter ? 1 : 0;
    int num2 = 0;
    // arrayList1 holds placeholder positions, hashtable1 maps a drawing slot to its item count,
    // hashtable2 counts uses per Image, and arrayList2 keeps distinct Images in first-seen order.
    ArrayList arrayList1 = new ArrayList();
    Hashtable hashtable1 = new Hashtable();
    Hashtable hashtable2 = new Hashtable();
    ArrayList arrayList2 = new ArrayList();
    foreach (Worksheet sheet in (IEnumerable) this.GetDrawingGroup().Sheets())
    {
      // Each sheet starts slot num2 at zero; a sheet that adds nothing leaves num2 unchanged, so
      // the next sheet reuses and resets that slot.
      hashtable1[(object) num2] = (object) 0;
      if (!headerFooter)
      {
        foreach (Shape shape in sheet.Shapes())
        {
          this.maxShapeId = Math.Max(shape.GetShapeId(), this.maxShapeId);
          if (shape is PictureShape picture && picture.GetPicture() != null)
          {
            // Images are hashtable keys, so a picture reached by several shapes is stored once
            // along with a use count.
            if (hashtable2.ContainsKey((object) picture.GetPicture()))
              hashtable2[(object) picture.GetPicture()] = (object) (1 + (int) hashtable2[(object) picture.GetPicture()]);
            else
            {
              arrayList2.Add((object) picture.GetPicture());
              hashtable2.Add((object) picture.GetPicture(), (object) 1);
            }
          }
          hashtable1[(object) num2] = (object) (1 + (int) hashtable1[(object) num2]);
          ++num1;
        }
        if (sheet.ObjectRecords != null)
        {
          foreach (Record record in sheet.ObjectRecords)
          {
            if (record.Type == ExcelRecordType.ObjectCell)
            {
              hashtable1[(object) num2] = (object) (1 + (int) hashtable1[(object) num2]);
              ++num1;
            }
          }
        }
      }
      else
      {
        ShapeSet shapes = sheet.GetHeaderFooterShapes();
        if (shapes != null)
        {
          ArrayList arrayList3 = new ArrayList();
          if (shapes.LeftHeader() is PictureShape && ((PictureShape) shapes.LeftHeader()).GetPicture() != null)
          {
            arrayList3.Add((object) ((PictureShape) shapes.LeftHeader()).GetPicture());
            // WriteDrawing gives header/footer pictures ids 1, 2, … by position, so the running
            // count is folded into the maximum alongside each shape's current id.
            this.maxShapeId = Math.Max(Math.Max(((PictureShape) shapes.LeftHeader()).GetShapeId(), arrayList3.Count), this.maxShapeId);
          }
          if (shapes.CenterHeader() is PictureShape && ((PictureShape) shapes.CenterHeader()).GetPicture() != null)
          {
            arrayList3.Add((object) ((PictureShape) shapes.CenterHeader()).GetPicture());
            this.maxShapeId = Math.Max(Math.Max(((PictureShape) shapes.CenterHeader()).GetShapeId(), arrayList3.Count), this.maxShapeId);
          }
          if (shapes.RightHeader() is PictureShape && ((PictureShape) shapes.RightHeader()).GetPicture() != null)
          {
            arrayList3.Add((object) ((PictureShape) shapes.RightHeader()).GetPicture());
            this.maxShapeId = Math.Max(Math.Max(((PictureShape) shapes.RightHeader()).GetShapeId(), arrayList3.Count), this.maxShapeId);
          }
          if (shapes.LeftFooter() is PictureShape && ((PictureShape) shapes.LeftFooter()).GetPicture() != null)
          {
            arrayList3.Add((object) ((PictureShape) shapes.LeftFooter()).GetPicture());
            this.maxShapeId = Math.Max(Math.Max(((PictureShape) shapes.LeftFooter()).GetShapeId(), arrayList3.Count), this.maxShapeId);
          }
          if (shapes.CenterFooter() is PictureShape && ((PictureShape) shapes.CenterFooter()).GetPicture() != null)
          {
            arrayList3.Add((object) ((PictureShape) shapes.CenterFooter()).GetPicture());
            this.maxShapeId = Math.Max(Math.Max(((PictureShape) shapes.CenterFooter()).GetShapeId(), arrayList3.Count), this.maxShapeId);
          }
          if (shapes.RightFooter() is PictureShape && ((PictureShape) shapes.RightFooter()).GetPicture() != null)
          {
            arrayList3.Add((object) ((PictureShape) shapes.RightFooter()).GetPicture());
            this.maxShapeId = Math.Max(Math.Max(((PictureShape) shapes.RightFooter()).GetShapeId(), arrayList3.Count), this.maxShapeId);
          }
          foreach (Image key in arrayList3)
          {
            if (hashtable2.ContainsKey((object) key))
              hashtable2[(object) key] = (object) (1 + (int) hashtable2[(object) key]);
            else
            {
              arrayList2.Add((object) key);
              hashtable2.Add((object) key, (object) 1);
            }
            hashtable1[(object) num2] = (object) (1 + (int) hashtable1[(object) num2]);
          }
        }
      }
      if ((int) hashtable1[(object) num2] > 0)
        ++num2;
    }
    writer.Write((ushort) 15);
    writer.Write((ushort) 61440);
    // The outer length is written as placeholder 50 and filled in at the end.
    arrayList1.Add((object) (int) writer.BaseStream.Position);
    writer.Write(50);
    writer.Write((ushort) 0);
    writer.Write((ushort) 61446);
    using (MemoryStream memoryStream = new MemoryStream())
    {
      using (BinaryWriter binaryWriter = new BinaryWriter((Stream) memoryStream))
      {
        // Writes four ints, then a pair per slot. For example, two sheets holding 3 and 2 items
        // with maxShapeId 4 give 5, 3, 7, 2, then (1, 4) and (2, 3).
        binaryWriter.Write(Math.Max(this.maxShapeId, num1));
        binaryWriter.Write(1 + num2);
        binaryWriter.Write(num1 + num2);
        binaryWriter.Write(num2);
        for (int index = 0; index < num2; ++index)
        {
          binaryWriter.Write(1 + index);
          binaryWriter.Write(1 + (int) hashtable1[(object) index]);
        }
        writer.Write((int) memoryStream.Length);
        writer.Write(memoryStream.ToArray());
      }
    }
    if (arrayList2.Count > 0)
    {
      // The image count sits above the low 4 bits. The length placeholder is 0 normally and 26 for
      // header/footer; see the loop at the end.
      writer.Write((ushort) (arrayList2.Count << 4 | 15));
      writer.Write((ushort) 61441);
      arrayList1.Add((object) (int) writer.BaseStream.Position);
      writer.Write(headerFooter ? 26 : 0);
      foreach (Image image in arrayList2)
      {
        // position marks the start of this entry and is folded into its negative placeholders, so
        // the final loop can recover the entry's sizes.
        long position = writer.BaseStream.Position;
        // The code comes from GetImageFormatCode on the raw format. Since that method falls back
        // to 6, any format other than EMF, WMF and JPEG is written under code 6.
        ImageFormat imageFormat = DrawingReader.GetImageFormat(DrawingRecordWriter.GetImageFormatCode(image.RawFormat));
        byte[] buffer = DrawingRecordWriter.ImageToBytesAs(image, imageFormat);
        int num3 = buffer.Length;
        int length = buffer.Length;
        // For metafiles num3 is 33 larger than the payload, because their 50-byte pre-payload
        // header is 33 bytes longer than the 17 bytes used for other images.
        if (imageFormat == ImageFormat.Emf || imageFormat == ImageFormat.Wmf)
        {
          using (MemoryStream memoryStream = new MemoryStream())
          {
            using (EmfWriter emfWriter = new EmfWriter((Stream) memoryStream))
              num3 = buffer.Length + 33;
          }
        }
        writer.Write((ushort) ((int) DrawingRecordWriter.GetImageFormatCode(imageFormat) << 4 | 2));
        writer.Write((ushort) 61447);
        arrayList1.Add((object) (int) writer.BaseStream.Position);
        // Placeholder -num3 - position, later turned into num3 + 61. That is the entry's length
        // after this field: 36 bytes of fixed fields, an 8-byte record header, then 17 bytes and
        // the payload (non-metafile) or 50 bytes and the payload (metafile).
        writer.Write(-num3 - (int) position);
        writer.Write(DrawingRecordWriter.GetImageFormatCode(imageFormat));
        writer.Write(DrawingRecordWriter.GetImageFormatCode(imageFormat));
        guid = Guid.NewGuid();
        writer.Write(guid.ToByteArray());
        writer.Write((ushort) 255);
        arrayList1.Add((object) (int) writer.BaseStream.Position);
        // Later turned into num3 + 25, the embedded picture record's size including its 8-byte
        // header.
        writer.Write((int) (-num3 - position) + 12);
        writer.Write((int) hashtable2[(object) image]);
        writer.Write(0);
        writer.Write((byte) 0);
        writer.Write((byte) 0);
        // Bit 2 is set for non-metafiles and bit 4 when more than one shape uses the image.
        byte num4 = 0;
        if (imageFormat != ImageFormat.Emf && imageFormat != ImageFormat.Wmf)
          num4 |= (byte) 2;
        if ((int) hashtable2[(object) image] > 1)
          num4 |= (byte) 4;
        writer.Write(num4);
        writer.Write((byte) 0);
        writer.Write(DrawingRecordWriter.ToPictureTypeFlags(DrawingRecordWriter.GetImageFormatCode(imageFormat)));
        writer.Write((ushort) (61464 | (int) DrawingRecordWriter.GetImageFormatCode(imageFormat)));
        // For metafiles the 50 bytes before the payload are the GUID (16), eight ints (32) and two
        // bytes; other images use the GUID and one byte, hence +17.
        if (imageFormat == ImageFormat.Emf || imageFormat == ImageFormat.Wmf)
        {
          writer.Write(buffer.Length + 50);
          writer.Write(guid.ToByteArray());
          writer.Write(length);
          writer.Write(0);
          writer.Write(0);
          writer.Write(240);
          writer.Write(180);
          writer.Write(2784240);
          writer.Write(2109240);
          writer.Write(buffer.Length);
          if (length == buffer.Length)
            writer.Write((byte) 254);
          else
            writer.Write((byte) 0);
          writer.Write((byte) 254);
          writer.Write(buffer);
        }
        else
        {
          writer.Write(buffer.Length + 17);
          writer.Write(guid.ToByteArray());
          writer.Write((byte) byte.MaxValue);
          writer.Write(buffer);
        }
      }
    }
    // Only the normal group adds this 26-byte record, which is why the header/footer image store
    // placeholder is 26 rather than 0.
    if (!headerFooter)
    {
      writer.Write((ushort) 51);
      writer.Write((ushort) 61451);
      writer.Write(18);
      writer.Write((ushort) 191);
      writer.Write(524296);
      writer.Write((ushort) 385);
      writer.Write(134217793);
      writer.Write((ushort) 448);
      writer.Write(134217792);
    }
    // A 24-byte record that ends both cases, with different values in each.
    writer.Write((ushort) 64);
    writer.Write((ushort) 61726);
    writer.Write(16);
    if (headerFooter)
    {
      writer.Write(65535);
      writer.Write(0);
      writer.Write(8421504);
    }
    else
    {
      writer.Write(134217741);
      writer.Write(134217740);
      writer.Write(134217751);
    }
    writer.Write(268435703);
    // WriteObjectRecord looks pictures up in ExternalLinks, and WriteShapeContainer swaps
    // Templates in while header/footer shapes write their properties.
    if (headerFooter)
      this.GetDrawingGroup().Templates = arrayList2;
    else
      this.GetDrawingGroup().ExternalLinks = arrayList2;
    // num5 is the whole stream length, including any prefix the caller wrote. A negative
    // placeholder v becomes -v - offset + 65, giving the entry sizes above. A non-negative p
    // becomes num5 - offset - 4 - (50 - p): 50 on the outer container reaches the end, 0 on the
    // image store stops before the 50 trailing bytes of the normal case, and 26 stops before the
    // 24 trailing bytes of the header/footer case.
    int num5 = (int) writer.BaseStream.Length;
    foreach (int num6 in arrayList1)
    {
      BinaryReader binaryReader = new BinaryReader(writer.BaseStream);
      binaryReader.BaseStream.Position = (long) num6;
      int int32 = binaryReader.ReadInt32();
      writer.BaseStream.Position = (long) num6;
      writer.Write(int32 < 0 ? -int32 - num6 + 65 : num5 - num6 - 54 + int32);
    }
  }

  /// <summary>
  /// Writes currentShape's container and appends placeholder positions to offsets for FixupOffsets;
  /// the owner must be a Worksheet. With first set it also writes the enclosing headers. With
  /// headerFooter set, inner lengths are computed directly and the anchor holds only a size.
  /// </summary>
  private void WriteShapeContainer(BinaryWriter writer, ArrayList offsets, bool first, bool headerFooter)
  {
    Worksheet sheet = this.owner as Worksheet;
    int num1 = headerFooter ? sheet.GetHeaderFooterPictureCount() : sheet.Shapes().Count;
    int sheetCount = this.GetDrawingGroup().Sheets().GetCount();
    int sheetIndex = this.GetDrawingGroup().Sheets().IndexOf(sheet);
    // Example: 3 sheets, sheet index 0 and 4 shapes give 1024*3 + 4 = 3076; header/footer with 3
    // sheets gives 1027.
    int num2 = headerFooter ? 1024 + sheetCount : 1024 * (sheetCount - sheetIndex) + num1;
    int num3 = 0;
    byte[] numArray = (byte[]) null;
    // Keyed by property id, so entries are written in ascending id order below.
    SortedList properties = new SortedList();
    if (this.currentShape != null)
    {
      // For header/footer shapes, ExternalLinks is replaced by Templates while WriteProperties
      // runs, so anything it reads there sees the header/footer images; the original list is then
      // put back.
      if (headerFooter)
      {
        ArrayList arrayList = this.GetDrawingGroup().ExternalLinks;
        this.GetDrawingGroup().ExternalLinks = this.GetDrawingGroup().Templates;
        this.currentShape.WriteProperties((IDictionary) properties);
        this.GetDrawingGroup().ExternalLinks = arrayList;
        properties.Add((object) (ushort) 127, (object) 16777472);
      }
      else
        this.currentShape.WriteProperties((IDictionary) properties);
      if ((double) this.currentShape.GetLineWidth() > 0.0 && !(this.currentShape is DrawingShape))
        properties.Add((object) (ushort) 511, (object) ((double) this.currentShape.GetLineWidth() > 0.0 ? 1572888 : 1572880));
      if (this.currentShape is PictureShape)
      {
        // Text values are UTF-16 byte counts plus a 2-byte terminator ("Pic" gives 2*(1+3) = 8),
        // and num3 totals them. Keys added here must not already be present, since SortedList.Add
        // throws on a duplicate.
        int num4 = 2 * (1 + ((PictureShape) this.currentShape).GetAlternativeText().Length);
        properties.Add((object) (ushort) 261, (object) num4);
        num3 += num4;
      }
      if (this.currentShape.GetName() != string.Empty)
      {
        int num5 = 2 * (1 + this.currentShape.GetName().Length);
        properties.Add((object) (ushort) 896, (object) num5);
        num3 += num5;
      }
      // Description is left out of the property table for header/footer, and its text is not
      // appended below either.
      if (!headerFooter && this.currentShape.GetDescription() != string.Empty)
      {
        int num6 = 2 * (1 + this.currentShape.GetDescription().Length);
        properties.Add((object) (ushort) 897, (object) num6);
        num3 += num6;
      }
      if (this.currentShape.GetHyperlink() != string.Empty)
      {
        // The encoded bytes' length is the value of key 898, and the bytes are appended as the
        // last extra data.
        numArray = ShapeTextReader.EncodeHyperlink(this.currentShape.GetHyperlink());
        num3 += numArray.Length;
        ushort key = 898;
        properties.Add((object) key, (object) numArray.Length);
        properties.Add((object) (ushort) 959, (object) 524296);
      }
    }
    // Outer headers: two containers with 0 placeholders, which FixupOffsets turns into spans to
    // the end of the batch, and a record of 1 + item count and num2.
    if (first)
    {
      writer.Write((ushort) 15);
      writer.Write((ushort) 61442);
      offsets.Add((object) (int) writer.BaseStream.Position);
      writer.Write(0);
      if (headerFooter)
        writer.Write((ushort) 16);
      else
        writer.Write((ushort) (16 * (sheetCount > sheetIndex + 1 ? sheetIndex + 2 : 1)));
      writer.Write((ushort) 61448);
      writer.Write(8);
      writer.Write(1 + num1);
      writer.Write(num2);
      writer.Write((ushort) 15);
      writer.Write((ushort) 61443);
      offsets.Add((object) (int) writer.BaseStream.Position);
      writer.Write(0);
    }
    writer.Write((ushort) 15);
    writer.Write((ushort) 61444);
    // Derived from position: after the 14-byte prefix the header/footer position here is 50, and
    // the normal position is 36. Both yield 40, the size of the two fixed records that follow.
    if (first)
    {
      if (headerFooter)
        writer.Write((int) writer.BaseStream.Position - 10);
      else
        writer.Write((int) writer.BaseStream.Position + 4);
    }
    else if (headerFooter)
    {
      // Header/footer containers have no trailing record, so the size is known: 16 (shape record)
      // + 8 (property header) + 16 (size record) = 40, plus num3 and 6 per property.
      writer.Write(40 + num3 + properties.Count * 6);
    }
    else
    {
      offsets.Add((object) (int) writer.BaseStream.Position);
      // -2 when a text-frame record will follow, so FixupOffsets adds its 8 bytes.
      writer.Write(this.currentShape != null && this.currentShape.HasTextFrame() ? -2 : -1);
    }
    if (first)
    {
      writer.Write((ushort) 1);
      writer.Write((ushort) 61449);
      writer.Write(16);
      for (int index = 0; index < 16; ++index)
        writer.Write((byte) 0);
      writer.Write((ushort) 2);
      writer.Write((ushort) 61450);
      writer.Write(8);
      writer.Write((ushort) 1024);
      writer.Write(327680);
      writer.Write((ushort) 0);
      if (this.currentShape != null)
      {
        writer.Write((ushort) 15);
        writer.Write((ushort) 61444);
        if (headerFooter)
        {
          writer.Write(40 + num3 + properties.Count * 6);
        }
        else
        {
          offsets.Add((object) (int) writer.BaseStream.Position);
          writer.Write(this.currentShape.HasTextFrame() ? -2 : -1);
        }
      }
    }
    if (this.currentShape == null)
      return;
    // The type sits above the low 4 bits; the id goes in the low bits of 1024, so id 5 writes
    // 1029.
    writer.Write((ushort) (((int) (ushort) this.currentShape.GetShapeType() << 4) + 2));
    writer.Write((ushort) 61450);
    writer.Write(8);
    writer.Write((ushort) (1024 | (int) (ushort) this.currentShape.GetShapeId()));
    writer.Write(167772160);
    writer.Write((ushort) 0);
    using (MemoryStream memoryStream = new MemoryStream())
    {
      using (BinaryWriter propertyWriter = new BinaryWriter((Stream) memoryStream))
      {
        // Entries are 6 bytes each (ushort id, then int). Ids whose values count extra bytes (261,
        // 896, 897, 898) get 49152, and 260 gets 16384. Extra data follows in alt text, name,
        // description, hyperlink order, which is their ascending key order.
        foreach (ushort key in properties.Keys)
        {
          switch (key)
          {
            case 260:
              propertyWriter.Write((ushort) ((uint) key | 16384U));
              break;
            case 261:
            case 896:
              propertyWriter.Write((ushort) ((uint) key | 49152U));
              break;
            case 897:
              propertyWriter.Write((ushort) ((uint) key | 49152U));
              break;
            case 898:
              propertyWriter.Write((ushort) ((uint) key | 49152U));
              break;
            default:
              propertyWriter.Write(key);
              break;
          }
          propertyWriter.Write((int) properties[(object) key]);
        }
        if (this.currentShape is PictureShape)
        {
          propertyWriter.Write(Encoding.Unicode.GetBytes(((PictureShape) this.currentShape).GetAlternativeText()));
          propertyWriter.Write((ushort) 0);
        }
        if (this.currentShape.GetName() != string.Empty)
        {
          propertyWriter.Write(Encoding.Unicode.GetBytes(this.currentShape.GetName()));
          propertyWriter.Write((ushort) 0);
        }
        if (!headerFooter && this.currentShape.GetDescription() != string.Empty)
        {
          propertyWriter.Write(Encoding.Unicode.GetBytes(this.currentShape.GetDescription()));
          propertyWriter.Write((ushort) 0);
        }
        if (numArray != null && numArray.Length > 0)
          propertyWriter.Write(numArray);
        int length = (int) memoryStream.Length;
        // The entry count is recovered as (length - num3) / 6; three entries and an 8-byte name
        // give (26 - 8)/6 = 3, so the header value is 51.
        writer.Write((ushort) ((length - num3) / 6 << 4 | 3));
        writer.Write((ushort) 61451);
        writer.Write(length);
        writer.Write(memoryStream.ToArray());
      }
    }
    writer.Write((ushort) 0);
    writer.Write((ushort) 61456);
    // The header/footer anchor is a size only: the bounds' width and height passed through
    // Workbook.TwipsToPixels.
    if (headerFooter)
    {
      Rectangle rectangle = this.currentShape.GetBounds();
      writer.Write(8);
      writer.Write(Workbook.TwipsToPixels((double) rectangle.Width));
      writer.Write(Workbook.TwipsToPixels((double) rectangle.Height));
    }
    else
    {
      // Cells are clamped to the workbook's last row and column, or to short.MaxValue when the
      // sheet has no workbook.
      int num7 = sheet.GetWorkbook() != null ? sheet.GetWorkbook().MaxRows() - 1 : (int) short.MaxValue;
      int num8 = sheet.GetWorkbook() != null ? sheet.GetWorkbook().MaxColumns() - 1 : (int) short.MaxValue;
      int columnOffset;
      // Both start and end offsets are added to the left edge and top of the shape's own cell to
      // get absolute positions.
      int columnLeft = sheet.GetColumnLeft(this.currentShape.GetColumn());
      int rowOffset;
      int rowTop = sheet.GetRowTop(this.currentShape.GetRow());
      int num10 = this.currentShape.GetEndOffset().X + columnLeft;
      int num11 = this.currentShape.GetEndOffset().Y + rowTop;
      // The start cell is searched from 0, with the remainder returned through the out parameter.
      // The end is then searched from the start cell, using its distance from that cell's edge.
      ushort startColumn = (ushort) Math.Min(sheet.GetColumnAt(0, this.currentShape.GetStartOffset().X + columnLeft, out columnOffset), num8);
      ushort startRow = (ushort) Math.Min(sheet.GetRowAt(0, this.currentShape.GetStartOffset().Y + rowTop, out rowOffset), num7);
      ushort startColumnOffset = DrawingRecordWriter.ToColumnUnits(sheet, (int) startColumn, columnOffset);
      ushort startRowOffset = DrawingRecordWriter.ToRowUnits(sheet, (int) startRow, rowOffset);
      int x1 = num10 - sheet.GetColumnLeft((int) startColumn);
      int y1 = num11 - sheet.GetRowTop((int) startRow);
      ushort endColumn = (ushort) Math.Min(sheet.GetColumnAt((int) startColumn, x1, out columnOffset), num8);
      ushort endRow = (ushort) Math.Min(sheet.GetRowAt((int) startRow, y1, out rowOffset), num7);
      ushort endColumnOffset = DrawingRecordWriter.ToColumnUnits(sheet, (int) endColumn, columnOffset);
      ushort endRowOffset = DrawingRecordWriter.ToRowUnits(sheet, (int) endRow, rowOffset);
      // 18 bytes: the anchor type as a short, then eight ushorts.
      writer.Write(18);
      writer.Write((short) (ushort) this.currentShape.GetAnchorType());
      writer.Write(startColumn);
      writer.Write(startColumnOffset);
      writer.Write(startRow);
      writer.Write(startRowOffset);
      writer.Write(endColumn);
      writer.Write(endColumnOffset);
      writer.Write(endRow);
      writer.Write(endRowOffset);
    }
    if (headerFooter)
      return;
    // Normal containers close with this empty 8-byte record, which the -1/-2 lengths include.
    writer.Write((ushort) 0);
    writer.Write((ushort) 61457);
    writer.Write(0);
  }

  /// <summary>
  /// Converts an offset within a column into 1/1024ths of its width, falling back to the default
  /// width when the column reports -1. Offset 33 in width 64 gives round(32.5*1024/64) = 520.
  /// </summary>
  internal static ushort ToColumnUnits(Worksheet sheet, int column, int offset)
  {
    int num = sheet.Columns().GetColumn(column).GetWidth();
    if (num == -1)
      num = sheet.GetDefaultColumnWidth();
    return (ushort) Math.Round((double) (((float) offset - 0.5f) * 1024f / (float) num));
  }

  /// <summary>
  /// Same as ToColumnUnits but in 1/256ths of the row height; offset 10 in height 20 gives
  /// round(121.6) = 122.
  /// </summary>
  internal static ushort ToRowUnits(Worksheet sheet, int row, int offset)
  {
    int num = sheet.Rows().GetRow(row).GetHeight();
    if (num == -1)
      num = sheet.GetDefaultRowHeight();
    return (ushort) Math.Round((double) (((float) offset - 0.5f) * 256f / (float) num));
  }

  /// <summary>
  /// Code 1 and codes above 7 throw ArgumentException; GetImageFormatCode only yields 2, 3, 5 or 6.
  /// </summary>
  internal static ushort ToPictureTypeFlags(byte formatCode)
  {
    switch (formatCode)
    {
      case 0:
        return 0;
      case 2:
        return 15680;
      case 3:
        return 8544;
      case 4:
        return 21536;
      case 5:
        return 18080;
      case 6:
        return 28160;
      case 7:
        return 31360;
      default:
        throw new ArgumentException();
    }
  }

  /// <summary>
  /// Compares against the static ImageFormat instances first and then by Guid, since a RawFormat
  /// value need not be the same instance. Unmatched formats, BMP or GIF among them, get 6.
  /// </summary>
  internal static byte GetImageFormatCode(ImageFormat format)
  {
    if (format == ImageFormat.Emf)
      return 2;
    if (format == ImageFormat.Wmf)
      return 3;
    if (format == ImageFormat.Jpeg)
      return 5;
    if (format == ImageFormat.Png)
      return 6;
    Guid guid1 = format.Guid;
    if (guid1.Equals(ImageFormat.Emf.Guid))
      return 2;
    Guid guid2 = format.Guid;
    if (guid2.Equals(ImageFormat.Wmf.Guid))
      return 3;
    Guid guid3 = format.Guid;
    if (guid3.Equals(ImageFormat.Jpeg.Guid))
      return 5;
    return format.Guid.Equals(ImageFormat.Png.Guid) ? (byte) 6 : (byte) 6;
  }

  /// <summary>
  /// Returns a metafile as is. Otherwise it records the image into a new EMF-only metafile with a
  /// pixel frame of the image's size, using the screen's device context, which is released in
  /// finally even if drawing fails.
  /// </summary>
  private static Metafile ToMetafile(Image image)
  {
    if (image is Metafile)
      return (Metafile) image;
    Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
    IntPtr hdc = graphics.GetHdc();
    try
    {
      RectangleF destRect = new RectangleF(0.0f, 0.0f, (float) image.Width, (float) image.Height);
      Metafile metafile = new Metafile(hdc, destRect, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
      using (Graphics graphics1 = Graphics.FromImage((Image) metafile))
        graphics1.DrawImage(image, destRect);
      return metafile;
    }
    finally
    {
      graphics.ReleaseHdc(hdc);
      graphics.Dispose();
    }
  }

  /// <summary>
  /// Replays the source into a new EMF-only metafile recorded into a stream. The drawing target is
  /// the header Bounds, or (0, 0, Width, Height) when the header is null or its bounds are empty;
  /// the frame is 0, 0, Width, Height in pixels.
  /// </summary>
  internal static byte[] MetafileToBytes(Metafile metafileSource)
  {
    byte[] buffer;
    using (MemoryStream stream = new MemoryStream())
    {
      using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
      {
        IntPtr hdc = graphics.GetHdc();
        MetafileHeader metafileHeader = metafileSource.GetMetafileHeader();
        Rectangle destRect = metafileHeader == null || metafileHeader.Bounds.IsEmpty ? new Rectangle(0, 0, metafileSource.Width, metafileSource.Height) : metafileHeader.Bounds;
        RectangleF rectangleF = new RectangleF(0.0f, 0.0f, (float) metafileSource.Width, (float) metafileSource.Height);
        Metafile metafile = new Metafile((Stream) stream, hdc, rectangleF, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
        Graphics graphics1 = Graphics.FromImage((Image) metafile);
        try
        {
          graphics1.DrawImage((Image) metafileSource, destRect.X, destRect.Y, destRect.Width, destRect.Height);
        }
        finally
        {
          // The recording Graphics is disposed before ToArray so its drawing has reached the
          // stream.
          graphics1?.Dispose();
        }
        graphics.ReleaseHdc(hdc);
        stream.Flush();
      }
      buffer = stream.ToArray();
    }
    return buffer;
  }

  /// <summary>
  /// Chooses the format the same way WriteDrawingGroup does, so the bytes match the image store's
  /// payload.
  /// </summary>
  internal static byte[] ImageToBytes(Image image) => DrawingRecordWriter.ImageToBytesAs(image, DrawingReader.GetImageFormat(DrawingRecordWriter.GetImageFormatCode(image.RawFormat)));

  /// <summary>
  /// Metafile formats require the image to be a Metafile, since the as-cast yields null otherwise;
  /// other formats go through Image.Save.
  /// </summary>
  internal static byte[] ImageToBytesAs(Image image, ImageFormat format)
  {
    if (format == ImageFormat.Emf || format == ImageFormat.Wmf)
      return DrawingRecordWriter.MetafileToBytes(image as Metafile);
    using (MemoryStream memoryStream = new MemoryStream())
    {
      image.Save((Stream) memoryStream, format);
      byte[] buffer = memoryStream.ToArray();
      // BMP output drops its first 14 bytes, the file header.
      if (format == ImageFormat.Bmp)
      {
        byte[] destinationArray = new byte[buffer.Length - 14];
        Array.Copy((Array) buffer, 14, (Array) destinationArray, 0, destinationArray.Length);
        buffer = destinationArray;
      }
      return buffer;
    }
  }
}
