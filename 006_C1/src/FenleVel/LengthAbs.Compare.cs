using System;
using System.Drawing;

namespace C1.FenleVel
{
	public partial class LengthAbs
	{
		/// <summary>
		/// Compares this length with other after bringing both to inches, and returns a
		/// CompareResult value as int. Default units are taken as the document's default unit,
		/// pixels use the document's creation dpi and font-relative units (em, ex, line spacing)
		/// need font; without it such a pair is Incompatible unless both have the same unit.
		/// </summary>
		public int Compare(LengthAbs other, C1PrintDocument document, Font font)
		{
			if (other == null)
				return (int)CompareResult.Incompatible;
			double a, b;
			if (_units == other._units)
			{
				a = _value;
				b = other._value;
			}
			else
			{
				try
				{
					UnitTypeEnum defaultUnit = document != null ? document.DefaultUnit : UnitTypeEnum.Inch;
					float dpi = document != null ? document.CreationDpi : 0f;
					a = C1PrintDocument.GetLengthAbsValue(this, font, defaultUnit, UnitTypeEnum.Inch, dpi);
					b = C1PrintDocument.GetLengthAbsValue(other, font, defaultUnit, UnitTypeEnum.Inch, dpi);
				}
				catch (Exception)
				{
					return (int)CompareResult.Incompatible;
				}
			}
			if (a < b)
				return (int)CompareResult.Less;
			if (a > b)
				return (int)CompareResult.Greater;
			return (int)CompareResult.Equal;
		}
	}
}
