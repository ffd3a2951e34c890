/*
 * Keeps RTF bookmarks in order, with a name-to-index table for lookup by name. Only bookmarks that
 * pass Validate are stored; an end bookmark is never stored but is linked to the start already
 * registered under its name, so a start must be added first. Insert and the removals rebuild the
 * name table through Reindex so that shifted positions stay correct.
 */
using System;
using System.Collections;

namespace C1.C1Rtf.Object
{
	internal class RtfBookmarkCollection : IEnumerable
	{
		ArrayList _list;
		/// <summary>
		/// Maps a name to its position in _list; when two stored bookmarks share a name, Add leaves
		/// the later index.
		/// </summary>
		Hashtable _hash;

		internal RtfBookmarkCollection()
		{
			_list = new ArrayList();
			_hash = new Hashtable();
		}

		#region IEnumerable
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		#endregion

		public int Count
		{
			get { return _list.Count; }
		}

		public virtual RtfBookmark this[int index]
		{
			get { return (RtfBookmark)_list[index]; }
			set 
			{
				if ((value != _list[index]) && Validate(value))
				{
					_hash[value.Name] = index;
					_list[index] = value; 
				}
			}
		}

		public virtual RtfBookmark this[string name]
		{
			get 
			{
				if (_hash.ContainsKey(name))
				{
					return (RtfBookmark)_list[(int)_hash[name]];
				}
				return null;
			}
		}
		
		public int Add(RtfBookmark obj)
		{
			// For an end bookmark, Validate pairs it and the start's index comes back, e.g. start
			// "a" added at 0, then end "a" returns 0 and Count stays 1.
			if (!Validate(obj))
			{
				return (int)_hash[obj.Name];
			}
			int ret = _list.Add(obj);
			_hash[obj.Name] = ret;
			return ret;
		}

		public void Clear()
		{
			_list.Clear();
			_hash.Clear();
		}

		public bool Contains(RtfBookmark obj)
		{
			return _list.Contains(obj);
		}

		public bool Contains(string name)
		{
			return _hash.ContainsKey(name);
		}

		public int IndexOf(RtfBookmark obj)
		{
			return _list.IndexOf(obj);
		}

		public int IndexOf(string name)
		{
			if (_hash.ContainsKey(name))
			{
				return (int)_hash[name];
			}
			return -1;
		}

		public void Insert(int index, RtfBookmark obj)
		{
			if (Validate(obj))
			{
				_list.Insert(index, obj); 
				Reindex();
			}
		}

		public void Remove(RtfBookmark obj)
		{
			_hash.Remove(obj.Name);
			_list.Remove(obj); 
			Reindex();
		}

		public void RemoveAt(int index)
		{
			_hash.Remove(((RtfBookmark)_list[index]).Name);
			_list.RemoveAt(index);
			Reindex();
		}

		/// <summary>
		/// Clears and refills the table from the list, so indexes moved by Insert or removal match
		/// again; null names get no entry.
		/// </summary>
		private void Reindex()
		{
			_hash.Clear();
			for (int i = 0; i < _list.Count; i++)
			{
				string name = ((RtfBookmark)_list[i]).Name;
				if (name != null)
				{
					_hash[name] = i;
				}
			}
		}

		/// <summary>
		/// Returns true for bookmarks to store; for an end bookmark it links both halves and
		/// returns false, throwing FormatException if no start has that name or either side is
		/// already paired.
		/// </summary>
		private bool Validate(RtfBookmark value)
		{
			if (value is RtfBookmarkEnd)
			{
				if (!_hash.ContainsKey(value.Name))
				{
					throw new FormatException("Try add end bookmark without start bookmark.");
				}
				int index = (int)_hash[value.Name];
				RtfBookmarkStart obj = (RtfBookmarkStart)_list[index];
				if (obj.Pair != null || value.Pair != null)
				{
					throw new FormatException("Try add end bookmark some once.");
				}
				obj.PairInternal = value;
				value.PairInternal = obj;
				return false;
			}
			return true;
		}
	}
}
