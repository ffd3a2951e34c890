/*
 * Keeps an ordered list of BIFF records that are stored without being interpreted, with a cursor
 * used by OpaqueParser.Parse through CurrentRecord, PeekNextRecord, NextRecord and DeleteRecord.
 * Read appends records from a reader, Add inserts generated records before a link record, and Save
 * writes every record and then drops the generated ones.
 */
using System;
using System.IO;
using System.Collections;

namespace C1.C1Excel
{
	/// <summary>
	/// Summary description for OpaqueRecordList.
	/// </summary>
	internal class OpaqueRecordList : ArrayList
	{
		private ArrayList _used;
		internal int _currentIndex;

		internal OpaqueRecordList()
		{
			_used = new ArrayList();
		}

		new public OpaqueRecord this[int index]
		{
			get
			{
				return (OpaqueRecord)base[index];
			}
			set
			{
				base[index] = value;
			}
		}

		internal void Read(BiffReader br)
		{
			base.Add(new OpaqueRecord(br));
			if(br.PeekCode() == BiffCode.BOF)
			{
				// When the next record is BOF, the record just added and the one before it are
				// removed (Count 5 removes indices 3 and 4, Count 1 removes only index 0), and the
				// reader runs on to EOF.
				RemoveRange(Math.Max(0, Count - 2), Math.Min(2, Count));
				while (br.Code!=BiffCode.EOF)
					br.Read();
				return;
			}
			while (br.PeekCode() == BiffCode.CONTINUE)
			{
				br.Read();
				base.Add(new OpaqueRecord(br));
			}
		}

		internal void Save(BiffWriter bw)
		{
			foreach (OpaqueRecord record in this)
			{
				bw.Open(record.Code);
				bw.Write(record.Buffer);
				bw.Close();
			}

			for (int i = 0; i < Count; )
			{
				// Records made by the internal constructor are written once and then removed, so a
				// later Save again starts from the records built from a BiffReader.
				OpaqueRecord record = this[i];
				if (record.Internal)
					RemoveAt(i);
				else
					i++;
			}
		}

		internal OpaqueRecord CurrentRecord
		{
			get
			{
				if(_currentIndex < 0 || _currentIndex >= Count)
					return null;
				return this[_currentIndex];
			}
		}

		internal OpaqueRecord PeekNextRecord
		{
			get
			{
				if(_currentIndex + 1 >= Count)
					return null;
				return this[_currentIndex + 1];
			}
		}

		internal OpaqueRecord NextRecord()
		{
			_currentIndex++;
			return CurrentRecord;
		}

		// Used to delete MSODRAWINGGROUP/MSODRAWING/MSODRAWINGEX continued Records
		// when we removed an AutoShape from the file.
		internal OpaqueRecord DeleteRecord()
		{
			// Walks back from the cursor and removes the records chained to it: paired
			// MSODRAWINGGROUP or MSODRAWINGEX records, and CONTINUE records unless their first
			// four bytes are 0xf004000f before an OBJ or 0xf00d0000 before a TXO. The record where
			// the walk stops is removed as well. For [A, MSODRAWING, CONTINUE, CONTINUE] with the
			// cursor at 3, only A remains and CurrentRecord is null.
			int i = _currentIndex;

			for (; 0 < i; i--)
			{
				BiffCode currentCode = this[i].Code;
				BiffCode prevCode = this[i-1].Code;
				if (0 < i && 
					BiffCode.MSODRAWINGGROUP == currentCode &&
					BiffCode.MSODRAWINGGROUP == prevCode)
				{
					// Continue
				}
				else if (0 < i && 
					BiffCode.MSODRAWINGEX == currentCode &&
					BiffCode.MSODRAWINGEX == prevCode)
				{
					// Continue
				}
				else if (BiffCode.CONTINUE == currentCode && 
					i+1 < Count)
				{
					byte[] arr = this[i].Buffer;
					uint ver = 0;
					if (arr.Length >= 4)
						ver = (((uint)arr[3]<<24) + ((uint)arr[2]<<16) + ((uint)arr[1]<<8)  + arr[0]);
					if (BiffCode.OBJ == this[i+1].Code && 0xf004000f == ver)
					{
						// Delete itself and stop
						break;
					}
					else if (BiffCode.TXO == this[i+1].Code && 0xf00d0000 == ver) 
					{
						break;
					}
					else
					{
						// Continue
					}
				}
				else if (BiffCode.CONTINUE != currentCode)
				{
					break;
				}
				// delete record
				RemoveAt(i);
			}
			_currentIndex = i;
			RemoveAt(_currentIndex);
			return CurrentRecord;
		}

		/// <summary>
		/// Returns the insertion index. With a link, this is the link's position, which is also
		/// noted in _used. Without one, it is the first UNK_XML_BOOK_1 record, unused TXO or NOTE.
		/// If nothing matches, it is Count, so the insert appends.
		/// </summary>
		internal int GetNextIndex(OpaqueRecord linkRecord)
		{
			int counter = this.Count;
			for (int i = 0; i < counter; i++)
			{
				OpaqueRecord record = (OpaqueRecord)this[i];
				if (null != linkRecord)
				{
					if (Object.ReferenceEquals(record, linkRecord))
					{
						if (!_used.Contains(record))
							_used.Add(record);
						counter = i;
						break;
					}
				}
				else if (record.Code == BiffCode.UNK_XML_BOOK_1)
				{
					counter = i;
					break;
				}
				else if (record.Code == BiffCode.TXO && !_used.Contains(record))
				{
					counter = i;
					break;
				}
				else if (record.Code == BiffCode.NOTE)
				{
					counter = i;
					break;
				}
			}
			return counter;
		}

		/// <summary>
		/// Inserts before the first record whose code is nextCode, or uses the unlinked search when
		/// there is none.
		/// </summary>
		internal void Add(BiffCode code, byte[] buffer, BiffCode nextCode)
		{
			OpaqueRecord next = null;
			for (int i = 0; i < this.Count; i++)
			{
				OpaqueRecord underPins = (OpaqueRecord)this[i];
				if (underPins.Code  == nextCode)
				{
					next = underPins;
					break;
				}
			}
			Add(code, buffer, next);
		}

		// Highly customized method for writing Escher records with limited length(8224)
		internal void Add(BiffCode code, byte[] buffer, OpaqueRecord linkRecord)
		{
			int index = GetNextIndex(linkRecord);
			if (buffer.Length <= C1XLBook.MAXBIFFLEN)
			{
				OpaqueRecord record = new OpaqueRecord(code, buffer);
				Insert(index, record);
			}
			else
			{
				int length = buffer.Length;
				while (0 < length)
				{
					using(MemoryStream stream = new MemoryStream())
					{
						using(BinaryWriter writer = new BinaryWriter(stream))
						{
							int size = Math.Min(C1XLBook.MAXBIFFLEN, length);
							// if continued record
							if (length != buffer.Length && BiffCode.MSODRAWINGEX == code)
							{
								// Later MSODRAWINGEX chunks get a 14-byte header and at most 8210
								// data bytes, so such a chunk totals 8224 bytes.
								writer.Write((ushort)0x866);
								writer.Write((int)0);
								writer.Write((int)0);
								writer.Write((ushort)0);
								writer.Write((ushort)6);
								size = Math.Min(8210, length);
							}
							byte[] tmp = new byte[size];
							Array.Copy(buffer, buffer.Length-length, tmp, 0, tmp.Length);
							writer.Write(tmp);
							OpaqueRecord record = new OpaqueRecord(code, stream.ToArray());
							Insert(index, record);
							index++;
							// MSODRAWINGGROUP keeps its code for the first two chunks and
							// MSODRAWINGEX for all chunks. Any other code keeps it only for the
							// first chunk, and the rest become CONTINUE.
							if (buffer.Length-length > 0 || code != BiffCode.MSODRAWINGGROUP)
							{
								code = (code == BiffCode.MSODRAWINGEX) ? BiffCode.MSODRAWINGEX : BiffCode.CONTINUE;
							}
							length -= size;
						}
					}
				}
			}
		}

		public override Object Clone() 
		{ 
			OpaqueRecordList list = new OpaqueRecordList();
			list.AddRange(this);
			// Records are shared, but _used is copied, so records marked used in the clone do not
			// affect the original.
			list._used = new ArrayList(_used);
			list._currentIndex = _currentIndex;
			return list; 
		}
	}
}
