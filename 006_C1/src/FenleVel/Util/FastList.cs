/*
 * Keeps objects in ascending order in one List and finds them by binary search, so items must
 * implement IComparable against each other. Adds go to the sorted position and reject duplicates,
 * while IList.Insert and the indexer setter throw to keep that order; subclasses may insert into
 * InnerList at an index FindObjectIndex returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.FenleVel.Util
{
	public class FastList : System.Collections.IList
	{
		private List<object> _list = new List<object>();

		/// <summary>
		/// Returns true with the match index, or false with the insertion point. Example: searching
		/// 6 in [2,5,9] probes index 1 (5 &lt; 6), then index 2 (9 &gt; 6), and ends with index 2.
		/// </summary>
		protected bool FindObjectIndex(object obj, out int index)
		{
			if (_list.Count == 0)
			{
				index = 0;
				return false;
			}

			int minIndex = 0;
			int maxIndex = _list.Count - 1;

			do
			{
				index = (maxIndex - minIndex) / 2 + minIndex;

				int compareResult = ((IComparable)_list[index]).CompareTo(obj);
				if (compareResult == 0)
				{
					//found equal
					return true;
				}
				else
				{
					if (compareResult < 0)
					{
						minIndex = index + 1;
					}
					else
					{
						maxIndex = index - 1;
					}
				}

			} while (minIndex <= maxIndex);

			index = minIndex;
			return false;
		}

		protected int Add(IComparable obj)
		{
			int index;
			if (FindObjectIndex(obj, out index))
			{
				throw new Exception("Same object already exists.");
			}
			_list.Insert(index, obj);

			return index;
		}
		protected void RemoveAt(int index)
		{
			_list.RemoveAt(index);
		}
		protected void Remove(object obj)
		{
			int index;

			if (FindObjectIndex(obj, out index))
			{
				RemoveAt(index);
			}
		}
		protected List<object> InnerList
		{
			get { return _list; }
		}

		#region IList Members

		public void Clear()
		{
			_list.Clear();
		}
		public int IndexOf(object obj)
		{
			int index;

			if (FindObjectIndex(obj, out index))
				return index;

			return -1;
		}

		#endregion
		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		#endregion
		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			_list.CopyTo((object[])array, index);
		}

		int ICollection.Count
		{
			get { return _list.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return ((ICollection)_list).IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return ((ICollection)_list).SyncRoot; }
		}

		#endregion
		#region IList Members

		int IList.Add(object value)
		{
			return Add((IComparable)value);
		}
		void IList.Clear()
		{
			Clear();
		}
		/// <summary>
		/// Contains uses List equality and a linear scan rather than the binary search.
		/// </summary>
		bool IList.Contains(object value)
		{
			return _list.Contains(value);
		}
		int IList.IndexOf(object value)
		{
			return IndexOf(value);
		}
		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		void IList.Remove(object value)
		{
			Remove(value);
		}

		void IList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		object IList.this[int index]
		{
			get
			{
				return _list[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion
	}
}
