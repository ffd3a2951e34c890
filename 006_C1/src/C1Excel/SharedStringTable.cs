using System;
using System.Collections;

namespace C1.C1Excel
{
	/// <summary>
	/// The workbook's shared string table (SST record): each distinct cell string is stored once,
	/// and LABELSST cells refer to it by index.
	/// </summary>
	internal class SharedStringTable
	{
		private ArrayList _list;
		private Hashtable _index;
		/// <summary>
		/// Number of references to the table (every Add counts, duplicates included).
		/// </summary>
		private int _total;

		internal SharedStringTable()
		{
			_list = new ArrayList();
			_index = new Hashtable();
		}

		internal int Count
		{
			get { return _list.Count; }
		}

		internal string this[int index]
		{
			get { return (string)_list[index]; }
		}

		/// <summary>
		/// Adds a string (once) and returns its index.
		/// </summary>
		internal int Add(string s)
		{
			_total++;
			object i = _index[s];
			if (i != null)
			{
				return (int)i;
			}
			_index[s] = _list.Count;
			_list.Add(s);
			return _list.Count - 1;
		}

		/// <summary>
		/// Returns the index of a string, or -1 when it is not in the table.
		/// </summary>
		internal int IndexOf(object s)
		{
			object i = (s == null) ? null : _index[s];
			return (i == null) ? -1 : (int)i;
		}

		internal void Clear()
		{
			_list.Clear();
			_index.Clear();
			_total = 0;
		}

		/// <summary>
		/// Reads an SST record (and its CONTINUE records, which the reader joins).
		/// </summary>
		internal void Load(BiffReader br)
		{
			Clear();
			_total = br.ReadInt32();
			int count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string s = br.ReadString();
				// Loaded indexes must stay as in the file, so duplicates are kept in the list.
				if (!_index.ContainsKey(s))
				{
					_index[s] = _list.Count;
				}
				_list.Add(s);
			}
		}

		/// <summary>
		/// Writes the SST record; the writer opens CONTINUE records for long tables.
		/// </summary>
		internal void Save(BiffWriter bw)
		{
			bw.Open(BiffCode.SST);
			bw.Write(_total);
			bw.Write(_list.Count);
			foreach (string s in _list)
			{
				bw.Write(s);
			}
			bw.Close();
		}
	}
}
