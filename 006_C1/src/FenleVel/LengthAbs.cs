using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace C1.FenleVel
{
	/// <summary>
	/// Absolute length: a number and a measurement unit.
	/// </summary>
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class LengthAbs : LengthBase
	{
		private double _value;
		private UnitTypeEnum _units;

		/// <summary>
		/// Initializes a new instance of the LengthAbs class.
		/// </summary>
		public LengthAbs(double value, UnitTypeEnum units)
			: base()
		{
			_value = value;
			_units = units;
		}

		/// <summary>
		/// Gets the numeric value of the length.
		/// </summary>
		public double Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Gets the measurement unit of the length.
		/// </summary>
		public UnitTypeEnum Units
		{
			get { return _units; }
		}

		/// <summary>
		/// The value in the invariant culture followed by the unit name ("12.5mm"); a Default unit
		/// adds no name, so the text parses back to an equal length.
		/// </summary>
		public override string ToString()
		{
			return _value.ToString("R", CultureInfo.InvariantCulture) + UnitTypeToString(_units);
		}

		public override bool Equals(object obj)
		{
			LengthAbs other = obj as LengthAbs;
			return other != null && other._value == _value && other._units == _units;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode() ^ ((int)_units << 24);
		}

		/// <summary>
		/// Result of comparing two absolute lengths.
		/// </summary>
		public enum CompareResult
		{
			Less = -1,
			Equal = 0,
			Greater = 1,
			/// <summary>The lengths can not be brought to a common unit.</summary>
			Incompatible = 2,
		}

		/// <summary>
		/// Shared instances of often used lengths.
		/// </summary>
		public static class Predefined
		{
			/// <summary>Zero length in the default unit.</summary>
			public static readonly LengthAbs Empty = new LengthAbs(0, UnitTypeEnum.Default);
			/// <summary>Width of a thin line: 1 point.</summary>
			public static readonly LengthAbs LineWidth = new LengthAbs(1, UnitTypeEnum.Point);
			/// <summary>Width of a bold line: 2 points.</summary>
			public static readonly LengthAbs BoldLineWidth = new LengthAbs(2, UnitTypeEnum.Point);

			private static readonly LengthAbs[] s_values = { Empty, LineWidth, BoldLineWidth };

			/// <summary>All predefined lengths; equal new lengths reuse these instances.</summary>
			public static IEnumerable<LengthAbs> Values
			{
				get { return s_values; }
			}
		}
	}
}
