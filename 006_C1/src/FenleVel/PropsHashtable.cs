using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// A small map from property keys (the Style.c_prop* indexes, below 128) to values, kept as two
	/// parallel arrays in the order the keys were added, with a bit set for each key present.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PropsHashtable<T>
	{
		private int[] _keys;
		private T[] _values;
		private BitVector128 _flags;

		/// <summary>
		/// Gets or sets the keys; Values holds the value of Keys[i] at i.
		/// </summary>
		public int[] Keys
		{
			get { return _keys; }
			set { _keys = value; }
		}

		/// <summary>
		/// Gets or sets the values, parallel to Keys.
		/// </summary>
		public T[] Values
		{
			get { return _values; }
			set { _values = value; }
		}

		/// <summary>
		/// Bit i is set when key i is present.
		/// </summary>
		internal BitVector128 Flags
		{
			get { return _flags; }
			set { _flags = value; }
		}

		/// <summary>
		/// Gets the number of keys.
		/// </summary>
		public int Count
		{
			get { return _keys == null ? 0 : _keys.Length; }
		}

		public bool IsEmpty()
		{
			return Count == 0;
		}

		public void Clear()
		{
			_keys = null;
			_values = null;
			_flags.Clear();
		}

		public bool IsPropExists(int propKey)
		{
			return _flags.IsBitSet(propKey);
		}

		/// <summary>
		/// Gets the index of propKey in Keys, or -1.
		/// </summary>
		public int GetPropIndex(int propKey)
		{
			if (!_flags.IsBitSet(propKey))
				return -1;
			return Array.IndexOf(_keys, propKey);
		}

		/// <summary>
		/// Sets the value of propKey, adding the key when it is not present.
		/// </summary>
		public void SetPropValue(int propKey, T value)
		{
			int index = GetPropIndex(propKey);
			if (index != -1)
			{
				_values[index] = value;
				return;
			}
			int count = Count;
			int[] keys = new int[count + 1];
			T[] values = new T[count + 1];
			if (count > 0)
			{
				Array.Copy(_keys, keys, count);
				Array.Copy(_values, values, count);
			}
			keys[count] = propKey;
			values[count] = value;
			_keys = keys;
			_values = values;
			_flags.SetBit(propKey, true);
		}

		/// <summary>
		/// Removes propKey and its value; nothing happens when the key is not present.
		/// </summary>
		public virtual void DeletePropValue(int propKey)
		{
			int index = GetPropIndex(propKey);
			if (index == -1)
				return;
			int count = Count;
			if (count == 1)
			{
				_keys = null;
				_values = null;
			}
			else
			{
				int[] keys = new int[count - 1];
				T[] values = new T[count - 1];
				Array.Copy(_keys, 0, keys, 0, index);
				Array.Copy(_values, 0, values, 0, index);
				Array.Copy(_keys, index + 1, keys, index, count - index - 1);
				Array.Copy(_values, index + 1, values, index, count - index - 1);
				_keys = keys;
				_values = values;
			}
			_flags.SetBit(propKey, false);
		}
	}
}
