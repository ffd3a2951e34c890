/*
 * Converts between script values and .NET types. IsNumeric scans text character by character for
 * number forms of the current culture. ParseDouble refuses any text IsNumeric rejects, and Coerce
 * and CoerceDouble use both methods to turn text into numbers before casting to a target type.
 * Failures caught in these methods end in null, NaN or -2. ParseDouble instead throws
 * InvalidCastException for text IsNumeric rejects.
 */
using System;
using System.ComponentModel;
using System.Globalization;
namespace C1.TalleRen.Util
{
    internal class Types
    {
        // ** Type class
        internal static bool IsNumeric(string s)
        {
            if (s == null || s.Length==0)
                return false;
            // Only the first character of the group and decimal separators is compared. The
            // currency symbol is matched in full and without regard to case.
            NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
            string cs = nfi.CurrencySymbol;
            string cts = nfi.CurrencyGroupSeparator;
            string cds = nfi.CurrencyDecimalSeparator;
            bool first = true;
            bool isNumber = false;
            bool isEnded = false;
            bool hasSign = false;
            bool hasDecimal = false;
            bool hasLeftParen = false;
            bool hasRightParen = false;
            bool hasE = false;
            bool hasSymbol = false;
            bool hasAfterE = false;
            // first stays true until a digit or decimal separator is seen. isEnded is set by ')',
            // a trailing '%' or a currency symbol after digits, and after that no more digits are
            // allowed. For example, "(12)" passes, and so does "-1,234.5" in a culture with ','
            // groups and '.' decimals.
            for (int i=0; i<s.Length; i++)
            {
                char ch = s[i];
                if (ch>='0' && ch<='9')
                {
                    if (isEnded) return false;
                    first = false;
                    isNumber = hasAfterE = true;
                }
                else if (cts.Length>0 && ch==cts[0])
                {
                    if (first || isEnded) return false;
                }
                else if (cds.Length>0 && ch==cds[0])
                {
                    if (isEnded || hasDecimal || hasE) return false;
                    hasDecimal = true;
                    first = false;
                }
                else if (ch=='+' || ch=='-')
                {
                    if (isEnded || !first || hasSign) return false;
                    hasSign = true;
                }
                else if (ch=='(')
                {
                    if (isEnded || !first || hasSign) return false;
                    hasSign = hasLeftParen = true;
                }
                else if (ch==')')
                {
                    if (!hasLeftParen || hasRightParen) return false;
                    hasRightParen = isEnded = true;
                }
                else if (ch==' ' || ch=='\t')
                {
                    // Whitespace is allowed only before the number starts or just before a
                    // currency symbol. For example, "12 $" passes in a culture whose symbol is
                    // "$".
                    if (!first && !(cs.Length>0 && i<s.Length-1 && s[i+1]==cs[0]))
                        return false;
                }
                else if (ch=='E' || ch=='e')
                {
                    if (first || isEnded) return false;
                    if (hasE) return false;
                    hasE = true;
                    hasAfterE = false;
                    // A sign right after E is skipped as part of the exponent. So "1e-5" passes,
                    // while "1e" alone fails the hasAfterE check at the end.
                    if (i<s.Length-1)
                    {
                        if (s[i+1]=='+' || s[i+1]=='-')
                            i++;
                    }
                }
                else if (ch=='%' && i==s.Length-1)
                {
                    isEnded = true;
                }
                else if (string.Compare(s, i, cs, 0, cs.Length, true, CultureInfo.CurrentCulture)==0)
                {
                    if (hasSymbol) return false;
                    hasSymbol = true;
                    if (!first) isEnded = true;
                    i += cs.Length-1;
                }
                else return false;
            }
            // A valid number needs at least one digit and balanced parentheses. After an E it also
            // needs at least one digit.
            if (!isNumber) return false;
            if (hasLeftParen!=hasRightParen) return false;
            if (hasE && !hasAfterE) return false;
            return true;
        }
		internal static double ParseDouble(string s)
		{
			if (!IsNumeric(s))
				throw new InvalidCastException("Not a number");
			// A trailing percent is scaled down, so "50%" gives 0.5. Parsing uses the current
			// culture, the same one the IsNumeric check used.
			int p = s.IndexOf('%');
			if (p<0)
				return double.Parse(s, NumberStyles.Any, CultureInfo.CurrentCulture);
			s = s.Substring(0, p);
			return double.Parse(s, NumberStyles.Any, CultureInfo.CurrentCulture)/100.0;
		}

		/// <summary>
		/// Compare to objects.
		/// Expression evaluator operates on doubles (DBNull throws an exception).
		/// This function handles generic objects. 
		/// </summary>
		/// <param name="o1">The 1st object.</param>
		/// <param name="o2">The 2nd object.</param>
		/// <returns>0 if the objects are equal.</returns>
		internal static int Compare(object o1, object o2)
		{
			// Null and DBNull compare as empty strings, so two nulls compare as equal.
			if (o1 == DBNull.Value || o1 == null) o1 = string.Empty;
			if (o2 == DBNull.Value || o2 == null) o2 = string.Empty;
			try {
				if (o1 is IComparable) {
					return ((IComparable)o1).CompareTo(o2);
				}
			}
			catch {}
			// Reached when o1 is not IComparable or CompareTo throws. For example, comparing the
			// int 1 with a string fails because Int32.CompareTo rejects a non-Int32 argument.
			return -2; // return a different value than CompareTo does
		}

		// coerce a value to a type using a type converter
		internal static object Coerce(object data, Type type)
		{
			// Returns the data unchanged when it is null, when the type is null, or when the type
			// already matches exactly.
			if (data == null || type == null || data.GetType() == type)
				return data;
			// try any registered converter
			TypeConverter conv = TypeDescriptor.GetConverter(type);
			// A converter that cannot handle the input throws, and the catch sends the value on to
			// the numeric fallback below.
			try {
				return conv.ConvertFrom(data);
			}
			catch {}
			// accept any numeric values
			string s = data.ToString();
			// Text that is not numeric gives null. Otherwise the double is cast to the target's
			// type code. For example, "3.7" to Int32 gives 3 in a culture that uses '.' for
			// decimals, because the cast truncates. Type codes not listed give null.
			if (!IsNumeric(s)) return null;
			double val = ParseDouble(s);
			try {
				switch (Type.GetTypeCode(type)) {
					case TypeCode.Boolean:	return val != 0;
					case TypeCode.Byte:		return (byte)val;
					case TypeCode.Decimal:	return (decimal)val;
					case TypeCode.Double:	return (double)val;
					case TypeCode.Int16:	return (short)val;
					case TypeCode.Int32:	return (int)val;
					case TypeCode.Int64:	return (long)val;
					case TypeCode.SByte:	return (sbyte)val;
					case TypeCode.Single:	return (float)val;
					case TypeCode.UInt16:	return (ushort)val;
					case TypeCode.UInt32:	return (uint)val;
					case TypeCode.UInt64:	return (ulong)val;
				}
			}
			catch {}
			return null;
		}
		// convert any value to a double
		internal static double CoerceDouble(object data)
		{
			// Strings go through IsNumeric and ParseDouble, so "50%" becomes 0.5 and "abc" becomes
			// NaN. Other values are unboxed by their type code. Bool, DateTime and other
			// non-numeric types give NaN.
			if (data is string) {
				string str = data.ToString();
				if (!IsNumeric(str)) return double.NaN;
				return ParseDouble(str);
			}
			try {
				switch (Type.GetTypeCode(data.GetType())) {
					case TypeCode.Byte:		return (byte)data;
					case TypeCode.Decimal:	return (double)(decimal)data;
					case TypeCode.Double:	return (double)data;
					case TypeCode.Int16:	return (short)data;
					case TypeCode.Int32:	return (int)data;
					case TypeCode.Int64:	return (long)data;
					case TypeCode.SByte:	return (sbyte)data;
					case TypeCode.Single:	return (float)data;
					case TypeCode.UInt16:	return (ushort)data;
					case TypeCode.UInt32:	return (uint)data;
					case TypeCode.UInt64:	return (ulong)data;
				}
			}
			catch {}
			return double.NaN;
		}
        // convert from string to a type using a type converter
        internal static object FromString(string data, Type type)
        {
            TypeConverter conv = TypeDescriptor.GetConverter(type);
            try {
                // Parses with the invariant culture, unlike IsNumeric and ParseDouble, which use
                // the current culture. A failed conversion returns null.
                return conv.ConvertFromString(null, CultureInfo.InvariantCulture, data);
            }
            catch {}
            return null;
        }
        // convert from type to string using a type converter
        public static string ToString(object data)
        {
            // ConvertToString with no culture argument formats with the current culture. A
            // converter that throws gives null.
            TypeConverter conv = TypeDescriptor.GetConverter(data.GetType());
            try {
				return conv.ConvertToString(data);
            }
            catch {}
            return null;
        }
    }
}
