using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Shows a length stored in twips in inches, or in centimetres where the region is metric,
	/// and reads back a number with an optional unit: in (or "), cm, mm, pt or tw (twips). A
	/// number without a unit is in the shown unit.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PageUnitConverter : DoubleConverter
	{
		const double TwipsPerInch = 1440;
		const double TwipsPerCm = 1440 / 2.54;

		static bool IsMetric
		{
			get { return RegionInfo.CurrentRegion.IsMetric; }
		}

		public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(ctx, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s == null)
				return base.ConvertFrom(ctx, culture, value);
			if (culture == null)
				culture = CultureInfo.CurrentCulture;

			s = s.Trim().ToLowerInvariant();
			double factor = IsMetric ? TwipsPerCm : TwipsPerInch;
			string[] units = { "twips", "tw", "in", "\"", "cm", "mm", "pt" };
			double[] factors = { 1, 1, TwipsPerInch, TwipsPerInch, TwipsPerCm, TwipsPerCm / 10, 20 };
			for (int i = 0; i < units.Length; i++)
			{
				if (s.EndsWith(units[i]))
				{
					s = s.Substring(0, s.Length - units[i].Length).Trim();
					factor = factors[i];
					break;
				}
			}
			return double.Parse(s, NumberStyles.Float | NumberStyles.AllowThousands, culture) * factor;
		}

		public override object ConvertTo(ITypeDescriptorContext ctx, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string) || !(value is double))
				return base.ConvertTo(ctx, culture, value, destinationType);
			if (culture == null)
				culture = CultureInfo.CurrentCulture;

			double twips = (double)value;
			return IsMetric
				? Math.Round(twips / TwipsPerCm, 2).ToString(culture) + " cm"
				: Math.Round(twips / TwipsPerInch, 3).ToString(culture) + " in";
		}
	}
}
