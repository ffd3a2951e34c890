using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.FenleVel
{
	/// <summary>
	/// Provides base type converter for handling of a model data of different types.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class TypeConverterBase : TypeConverter
	{
		/// <summary>
		/// Should provide conversion from the string (the format depends on the implementing control).
		/// </summary>
		/// <param name="str">The input string, which is a conterpart of an object.</param>
		/// <returns>The object - one needed to be converted from the string - the object type also depends on the implementing control.</returns>
		protected abstract object ObjFromString(string str);

		/// <summary>
		/// Should provide backward conversion - from the object to the string (the format depends on the implementing control).
		/// </summary>
		/// <param name="o">The object - one that needed to be converted to a string.</param>
		/// <returns>The string representing (in some way) the object. The format string created for some type will never be used in a conversion of another type.</returns>
		protected abstract string StringFromObj(object o);

		/// <overload>CanConvertFrom, CanConvertTo, ConvertFrom, ConvertTo</overload>
		/// <summary>
		/// Determines if the available conversions allows the conversion from sourceType format.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="sourceType">The type of the source that is being evaluated for conversion.</param>
		/// <returns>true if this converter can convert from string; otherwise, false.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Besides what the base converter supports, only string sources are added.
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Determines if the available conversions allows the conversion to destinationType format.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="type">The type of the source that is being evaluated for conversion.</param>
		/// <returns>true if this converter can convert to string; otherwise, false.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
		{
			return type == typeof(string) || base.CanConvertTo(context, type);
		}

		/// <summary>
		/// Converts a model from string to some specified format (internal implementation in a type converter).
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="culture">The culture.</param>
		/// <param name="value">The model data read as a string.</param>
		/// <returns>An object converted from the model data stored as a string.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Strings go to ObjFromString without the context or culture, so implementations parse
			// with culture-independent rules.
			if (value is string) return ObjFromString((string)value); 
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts a model from some specified format to string (internal implementation in a type converter).
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="culture">The culture.</param>
		/// <param name="value">The model data read as some specified format.</param>
		/// <param name="type">The type of the destination.</param>
		/// <returns>A string converted from the object.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
		{
			// A null value is passed on to the base converter, so StringFromObj never receives
			// null.
			if (type == typeof(string) && value != null) return StringFromObj(value);
			return base.ConvertTo(context, culture, value, type);
		}
	}
}
