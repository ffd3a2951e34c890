/*
 * Pairs a record type with its payload; only records built from type and data are temporary, and
 * WriteRecords drops them after writing.
 */
using System;

internal class Record
{
	public readonly ExcelRecordType Type;

	public readonly byte[] Data;

	public readonly bool IsTemporary;

	internal Record(ExcelRecordType inType, byte[] inData)
	{
		this.IsTemporary = true;
		this.Type = inType;
		this.Data = inData;
	}

	public Record(BiffReader inOffice11)
	{
		this.IsTemporary = false;
		this.Type = inOffice11.l();
		this.Data = inOffice11.c();
	}
}
