/*
 * Stores records in an ArrayList with a cursor, CurrentIndex, that DrawingReader moves with
 * MoveNext and RemoveCurrentObject. ReadRecords fills the list from a reader. InsertRecord places
 * new records before a chosen record or a default anchor type and splits large payloads into
 * several records. WriteRecords writes every record, then drops temporary ones. usedRecords
 * remembers which records were already used as insert targets, so FindInsertIndex can pass over
 * them.
 */
using System;
using System.Collections;
using System.IO;

internal class RecordCollection : ArrayList
{
	private ArrayList usedRecords;

	/// <summary>
	/// May run past the end, and Current() then returns null.
	/// </summary>
	internal int CurrentIndex;

	public new Record this[int index]
	{
		get
		{
			return (Record)base[index];
		}
		set
		{
			base[index] = value;
		}
	}

	internal Record Current()
	{
		if (this.CurrentIndex < 0 || this.CurrentIndex >= base.Count)
		{
			return null;
		}
		return this[this.CurrentIndex];
	}

	internal Record Next()
	{
		if (this.CurrentIndex + 1 >= base.Count)
		{
			return null;
		}
		return this[this.CurrentIndex + 1];
	}

	internal RecordCollection()
	{
		this.usedRecords = new ArrayList();
	}

	/// <summary>
	/// Always stores the current record. If e() gives BeginSheet, it calls f() until l() gives
	/// EndSheet and keeps only that closing record; otherwise it stores each following record while
	/// e() gives ContinueBlock.
	/// </summary>
	internal void ReadRecords(BiffReader inOffice11)
	{
		base.Add(new Record(inOffice11));
		if (inOffice11.e() == ExcelRecordType.BeginSheet)
		{
			while (inOffice11.l() != ExcelRecordType.EndSheet)
			{
				inOffice11.f();
				if (inOffice11.l() == ExcelRecordType.EndSheet)
				{
					base.Add(new Record(inOffice11));
				}
			}
			return;
		}
		while (inOffice11.e() == ExcelRecordType.ContinueBlock)
		{
			inOffice11.f();
			base.Add(new Record(inOffice11));
		}
	}

	internal void WriteRecords(RecordWriter inStream)
	{
		foreach (Record record in this)
		{
			inStream.a(record.Type);
			inStream.a(record.Data);
			inStream.a();
		}
		// Temporary records are removed in a second pass so the foreach above never sees the list
		// change; the index only advances when nothing is removed.
		int index = 0;
		while (index < base.Count)
		{
			if (this[index].IsTemporary)
			{
				base.RemoveAt(index);
			}
			else
			{
				index++;
			}
		}
	}

	internal Record MoveNext()
	{
		this.CurrentIndex++;
		return this.Current();
	}

	/// <summary>
	/// Removes the current record and, if it is a continuation part, the parts before it plus their
	/// head record. Parts are an ObjectProperties or ImageData after one of the same type, or a
	/// ContinueBlock outside the two header pairings. With [A, ObjProps, ObjProps] and cursor 2,
	/// both ObjProps go and the cursor stays at 1.
	/// </summary>
	internal Record RemoveCurrentObject()
	{
		int index;
		for (index = this.CurrentIndex; index > 0; index--)
		{
			Record record = this[index];
			ExcelRecordType previousType = this[index - 1].Type;
			bool isPart;
			if ((record.Type == ExcelRecordType.ObjectProperties && previousType == ExcelRecordType.ObjectProperties) || (record.Type == ExcelRecordType.ImageData && previousType == ExcelRecordType.ImageData))
			{
				isPart = true;
			}
			else if (record.Type == ExcelRecordType.ContinueBlock && index + 1 < base.Count && record.Data != null && record.Data.Length >= 4)
			{
				byte[] data = record.Data;
				uint header = ((uint)data[3] << 24) + ((uint)data[2] << 16) + ((uint)data[1] << 8) + data[0];
				ExcelRecordType nextType = this[index + 1].Type;
				isPart = !((nextType == ExcelRecordType.TextProperties && header == 4026793999u) || (nextType == ExcelRecordType.FormulaRecordArea && header == 4027383808u));
			}
			else
			{
				isPart = record.Type == ExcelRecordType.ContinueBlock;
			}
			if (!isPart)
			{
				break;
			}
			base.RemoveAt(index);
		}
		this.CurrentIndex = index;
		base.RemoveAt(this.CurrentIndex);
		return this.Current();
	}

	/// <summary>
	/// Returns inSearch's position when given, else the first AxisLine, unused FormulaRecordArea or
	/// ChartCustom; with no match it returns Count, meaning append.
	/// </summary>
	internal int FindInsertIndex(Record inSearch)
	{
		int count = base.Count;
		for (int i = 0; i < count; i++)
		{
			Record record = this[i];
			if (inSearch != null)
			{
				if (record == inSearch)
				{
					if (!this.usedRecords.Contains(record))
					{
						this.usedRecords.Add(record);
					}
					count = i;
					break;
				}
			}
			else if (record.Type == ExcelRecordType.AxisLine)
			{
				count = i;
				break;
			}
			else if (record.Type == ExcelRecordType.FormulaRecordArea && !this.usedRecords.Contains(record))
			{
				count = i;
				break;
			}
			else if (record.Type == ExcelRecordType.ChartCustom)
			{
				count = i;
				break;
			}
		}
		return count;
	}

	/// <summary>
	/// Inserts before the first record of inType2, or at FindInsertIndex's default spot when none
	/// exists.
	/// </summary>
	internal void AddRecordAfterType(ExcelRecordType inType1, byte[] inData, ExcelRecordType inType2)
	{
		Record found = null;
		for (int i = 0; i < base.Count; i++)
		{
			Record record = this[i];
			if (record.Type == inType2)
			{
				found = record;
				break;
			}
		}
		this.InsertRecord(inType1, inData, found);
	}

	/// <summary>
	/// Payloads over 8224 bytes are split into 8224-byte records, and later ImageData chunks carry
	/// a 14-byte prefix plus 8210 bytes. A 20000-byte ObjectProperties payload becomes
	/// ObjectProperties, ObjectProperties and ContinueBlock of 8224, 8224 and 3552 bytes.
	/// </summary>
	internal void InsertRecord(ExcelRecordType inType, byte[] inData, Record inBeforeBiff8Rec)
	{
		int index = this.FindInsertIndex(inBeforeBiff8Rec);
		if (inData.Length <= 8224)
		{
			Insert(index, new Record(inType, inData));
			return;
		}
		int left = inData.Length;
		while (left > 0)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
				{
					int size = Math.Min(8224, left);
					if (left != inData.Length && inType == ExcelRecordType.ImageData)
					{
						binaryWriter.Write((ushort)2150);
						binaryWriter.Write(0);
						binaryWriter.Write(0);
						binaryWriter.Write((ushort)0);
						binaryWriter.Write((ushort)6);
						size = Math.Min(8210, left);
					}
					byte[] chunk = new byte[size];
					Array.Copy(inData, inData.Length - left, chunk, 0, chunk.Length);
					binaryWriter.Write(chunk);
					Record value = new Record(inType, memoryStream.ToArray());
					Insert(index, value);
					index++;
					if (inData.Length - left > 0 || inType != ExcelRecordType.ObjectProperties)
					{
						inType = ((inType == ExcelRecordType.ImageData) ? inType : ExcelRecordType.ContinueBlock);
					}
					left -= size;
				}
			}
		}
	}

	/// <summary>
	/// The copy shares the same Record objects but has its own list, usedRecords list and cursor.
	/// </summary>
	public override object Clone()
	{
		RecordCollection copy = new RecordCollection();
		copy.AddRange(this);
		copy.usedRecords = (ArrayList)this.usedRecords.Clone();
		copy.CurrentIndex = this.CurrentIndex;
		return copy;
	}
}
