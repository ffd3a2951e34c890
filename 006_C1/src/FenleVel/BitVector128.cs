using System;

namespace C1.FenleVel
{
	/// <summary>
	/// Holds bit flags.
	/// </summary>
	internal struct BitVector128
	{
		/// <summary>
		/// _flags1 holds the low bits, _flags2 the high ones.
		/// </summary>
		private ulong _flags1;
		private ulong _flags2;

		/// <summary>
		/// Overloaded.
		/// Gets a represented string.
		/// </summary>
		/// <returns>A represented string.</returns>
		public override string ToString()
		{
			// The text is the decimal from GetValue, not a bit pattern.
			return GetValue().ToString();
		}

		/// <summary>
		/// Clears bit values to false.
		/// </summary>
		public void Clear()
		{
			_flags1 = (ulong)0;
			_flags2 = (ulong)0;
		}

		/// <summary>
		/// Checks whether a bit is set.
		/// </summary>
		/// <param name="bit">Specifies the bit.</param>
		/// <returns>True if the bit is set, false otherwise.</returns>
		public bool IsBitSet(int bit)
		{
			if (bit >= 64)
				return ((long)_flags2 & (1L << (bit - 64))) != 0;
			else
				return ((long)_flags1 & (1L << (bit))) != 0;
		}

		/// <summary>
		/// Sets bit value.
		/// </summary>
		/// <param name="bit">Specifies the bit.</param>
		/// <param name="value">Value to set.</param>
		public void SetBit(int bit, bool value)
		{
			if (bit >= 64)
			{
				if (value)
					_flags2 |= ((ulong)1 << (bit - 64));
				else
					_flags2 &= ~((ulong)1 << (bit - 64));
			}
			else
			{
				if (value)
					_flags1 |= ((ulong)1 << bit);
				else
					_flags1 &= ~((ulong)1 << bit);
			}
		}

		/// <summary>
		/// Gets bit flags.
		/// </summary>
		/// <returns>Bit flags of type decimal.</returns>
		public decimal GetValue()
		{
			// GetValue multiplies by the same divisor that SetValue splits by, so the two must
			// change together to round-trip.
			if (_flags2 > 0)
				return (decimal)_flags2 * new decimal(0, 0, 1, false, 0) + (decimal)_flags1;
			else
				return (decimal)_flags1;
		}

		/// <summary>
		/// Sets bit flags.
		/// </summary>
		/// <param name="value">Flags value to set.</param>
		public void SetValue(decimal value)
		{
			// A value below the divisor, 2^64, fits in _flags1 alone; a negative value makes the
			// ulong cast throw OverflowException.
			decimal temp = new decimal(0, 0, 1, false, 0);
			if (value >= temp)
			{
				_flags2 = (ulong)(value / temp);
				_flags1 = (ulong)(value % temp);
			}
			else
			{
				_flags2 = (ulong)0;
				_flags1 = (ulong)value;
			}
		}
	}
}
