/*
 * Static helpers used by Unit and its relatives: null-tolerant string ordering and equality,
 * numeric type detection, tolerance comparisons and a conversion table between length units that
 * Unit.ConvertUnit calls. The file also declares two small coordinate structs and UnitPoint, a
 * pair of Units with comma-separated parsing. UnitPoint's converter writes "x,y" so that Parse can
 * read it back, while ToString produces a braced display form that Parse would reject.
 */
using System;
using System.Globalization;

namespace C1.FenleVel
{
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public static partial class Utils
  {
    /// <summary>
    /// Keeps the text after the last colon, e.g. "a:b:c" gives "c"; without a colon the string is
    /// returned unchanged, and null stays null.
    /// </summary>
    public static string RemoveCid(string value)
    {
      if (value == null) {
        return null;
      }
      int colon = value.LastIndexOf(":");
      return (colon == -1) ? value : value.Substring(colon + 1);
    }

    // compare strings that may be "wake with null"
    public static int CompareNullStrings(string strA, string strB)
    {
      // Two nulls compare equal; for non-null strings CompareTo uses the current culture, not
      // ordinal order.
      if (strA == null) {
        // we suppose "null" < any value
        return (strB == null) ? 0 : -1;
      } else if (strB == null) {
        return 1;
      } else {
        return strA.CompareTo(strB);
      }
    }
    /// <summary>
    /// Same null ordering as CompareNullStrings, with case ignored under the current culture.
    /// </summary>
    public static int CompareNullStringsIgnoreCase(string strA, string strB)
    {
      if (strA == null) {
        // we suppose "null" < any value
        return (strB == null) ? 0 : -1;
      } else if (strB == null) {
        return 1;
      } else {
        return String.Compare(strA, strB, StringComparison.CurrentCultureIgnoreCase);
      }
    }

    /// <summary>
    /// Null-safe equality: two nulls are equal, and one null never equals a value, so Equals is
    /// only called on a non-null value1.
    /// </summary>
    public static bool AreEqual(object value1, object value2)
    {
      if (value1 == null) {
        return value2 == null;
      } else if (value2 == null) {
        return false;
      }
      return value1.Equals(value2);
    }

    /// <summary>
    /// TypeCode values from SByte to Decimal cover the integer types plus Single, Double and
    /// Decimal; Boolean and Char fall below that range. The argument must be non-null, as
    /// FromObject checks before calling.
    /// </summary>
    public static bool IsNumber(object obj)
    {
      Type type = obj.GetType();
      TypeCode code = Type.GetTypeCode(type);
      return code >= TypeCode.SByte && code <= TypeCode.Decimal;
    }

    /// <summary>
    /// Goes through IConvertible with the current culture, so boxed numbers of any type become a
    /// double.
    /// </summary>
    public static double AsNumber(object obj)
    {
      return (double)Convert.ChangeType(obj, typeof(double), CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// float.Epsilon is the smallest positive float, so only a zero difference counts as equal; a
    /// NaN operand fails both tests and yields 1.
    /// </summary>
    public static int CompareFloats(float a, float b)
    {
      if (Math.Abs(a - b) < float.Epsilon) {
        return 0;
      } else if (a < b) {
        return -1;
      } else {
        return 1;
      }
    }

    public static int CompareDoubles(double a, double b)
    {
      if (Math.Abs(a - b) < double.Epsilon) {
        return 0;
      } else if (a < b) {
        return -1;
      } else {
        return 1;
      }
    }

    /// <summary>
    /// Document is treated as inches and Twip as 1/1440 inch. Pixels use sourceDpi when
    /// converting from pixels and destDpi when converting to them, e.g. 2 in at destDpi 96 gives
    /// 192 px. Both DPI values are ignored when neither side is Pixel.
    /// </summary>
    public static double ConvertUnits(double value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit, float sourceDpi, float destDpi)
    { 
      // The five units handled here return directly. Other combinations break out to the per-inch
      // path below, e.g. 10 Mm to Point is 10 / 25.4 * 72, about 28.35.
      switch (sourceUnit)
      {
        case UnitTypeEnum.Document:
        case UnitTypeEnum.Inch:
          switch (destUnit)
          {
            case UnitTypeEnum.Document:
            case UnitTypeEnum.Inch:
              return value;
            case UnitTypeEnum.Twip:
              return value * 1440;
            case UnitTypeEnum.Mm:
              return value * 25.4;
            case UnitTypeEnum.Point:
              return value * 72;
            case UnitTypeEnum.Pixel:
              return value * destDpi;
          } 
          break;
        case UnitTypeEnum.Twip:
          switch (destUnit)
          {
            case UnitTypeEnum.Document:
            case UnitTypeEnum.Inch:
              return value / 1440;
            case UnitTypeEnum.Twip:
              return value;
            case UnitTypeEnum.Mm:
              return value / 1440 * 25.4;
            case UnitTypeEnum.Point:
              return value / 1440 * 72;
            case UnitTypeEnum.Pixel:
              return value / 1440 * destDpi;
          } 
          break;
        case UnitTypeEnum.Mm:
          switch (destUnit)
          {
            case UnitTypeEnum.Document:
            case UnitTypeEnum.Inch:
              return value / 25.4;
            case UnitTypeEnum.Twip:
              return value / 25.4 * 1440;
            case UnitTypeEnum.Mm:
              return value;
            case UnitTypeEnum.Point:
              return value / 25.4 * 72;
            case UnitTypeEnum.Pixel:
              return value / 25.4 * destDpi;
          } 
          break;
        case UnitTypeEnum.Point:
          switch (destUnit)
          {
            case UnitTypeEnum.Document:
            case UnitTypeEnum.Inch:
              return value / 72;
            case UnitTypeEnum.Twip:
              return value / 72 * 1440;
            case UnitTypeEnum.Mm:
              return value / 72 * 25.4;
            case UnitTypeEnum.Point:
              return value;
            case UnitTypeEnum.Pixel:
              return value / 72 * destDpi;
          } 
          break;
        // Dividing by sourceDpi means the caller must supply a nonzero source DPI; Pixel to Pixel
        // returns the value unchanged, whatever the DPIs.
        case UnitTypeEnum.Pixel:
          switch (destUnit)
          {
            case UnitTypeEnum.Document:
            case UnitTypeEnum.Inch:
              return value / sourceDpi;
            case UnitTypeEnum.Twip:
              return value / sourceDpi * 1440;
            case UnitTypeEnum.Mm:
              return value / sourceDpi * 25.4;
            case UnitTypeEnum.Point:
              return value / sourceDpi * 72;
            case UnitTypeEnum.Pixel:
              return value;
          } 
          break;
      } 
      // The other units with a fixed size (cm, pica, hundredths of an inch, display) go through
      // inches.
      double sourcePerInch = UnitsPerInch(sourceUnit, sourceDpi);
      // A non-positive rate on either side marks a unit with no fixed size and falls through to
      // the exception.
      double destPerInch = UnitsPerInch(destUnit, destDpi);
      if (sourcePerInch > 0 && destPerInch > 0)
        return value / sourcePerInch * destPerInch;
      // Reached for Default and the font-relative units.
      throw new Exception("Operation not supported.");
    }

    /// <summary>
    /// True when the horizontal and vertical values are the configured document DPI.
    /// </summary>
    public static bool IsDefaultDocDpi(float hor, float ver)
    { 
      // Matches the configured values exactly within float.Epsilon, so only an identical DPI pair
      // returns true.
      return (Math.Abs(hor - Config.DefaultDocHorDpi) < float.Epsilon) && (Math.Abs(ver - Config.DefaultDocVerDpi) < float.Epsilon);
    }

    public static bool IsDefaultScrDpi(float hor, float ver)
    { 
      return (Math.Abs(hor - Config.DefaultScrHorDpi) < float.Epsilon) && (Math.Abs(ver - Config.DefaultScrVerDpi) < float.Epsilon);
    }

    /// <summary>
    /// The runtime type of a selects the branch, and b must then box the same type, since a
    /// mismatched b makes .Value throw. The numeric branches treat differences within Config.Diff
    /// as equal; other types fall back to AreEqual.
    /// </summary>
    public static bool IsSignificantDiffer(object a, object b)
    { 
      float? afloat = a as float?;
      if (afloat.HasValue) {
        float? bfloat = b as float?;
        return Math.Abs((double)afloat.Value - (double)bfloat.Value) > Config.Diff;
      }
      double? adouble = a as double?;
      if (adouble.HasValue) {
        double? bdouble = b as double?;
        return Math.Abs(adouble.Value - bdouble.Value) > (double)Config.Diff;
      }
      decimal? adecimal = a as decimal?;
      if (adecimal.HasValue) {
        decimal? bdecimal = b as decimal?;
        return Math.Abs(adecimal.Value - bdecimal.Value) > (decimal)Config.Diff;
      }
      return !Utils.AreEqual(a, b);
    }
  }

  // Small versions of documented structures Point and PointF
  public struct IPoint
  {
    /// <summary>
    /// Public mutable fields; ToString prints them as "x, y".
    /// </summary>
    public int x, y;
    public override string ToString()
    {
      return string.Format("{0}, {1}", x, y);
    }
  }

  // Small versions of system structures Point and PointF
  public struct FPoint
  {
    public float x, y;
    public override string ToString()
    {
      return string.Format("{0}, {1}", x, y);
    }
  }

  /// <summary>
  /// A pair of Units whose designer converter round-trips the "x,y" text form.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(UnitPoint.TypeConverter))]
  public struct UnitPoint
  {
    public UnitPoint(Unit x, Unit y)
    {
      _x = x;
      _y = y;
    }
    
    public override string ToString()
    {
      return string.Format("{{X={0}, Y={1}}}", _x.ToString(), _y.ToString());
    }

    /// <summary>
    /// Needs exactly one comma, so "1,2" splits while "1,2,3" fails. Each half is parsed with
    /// LengthBase.Parse, where a null result means failure. On failure result stays Empty, and the
    /// exception is thrown only when throwException is set.
    /// </summary>
    public static bool Parse(string s, out UnitPoint result, bool throwException)
    {
      result = UnitPoint.Empty;
      var coords = s.Split(new char[] { ',' });
      if (coords.Length != 2) {
        if (throwException) {
          throw new Exception(string.Format(Strings.InvalidString, s, typeof(UnitPoint).Name));
        } else {
          return false;
        }
      }

      var exp1 = LengthBase.Parse(coords[0], false);
      if (exp1 != null) {
        var exp2 = LengthBase.Parse(coords[1], false);
        if (exp2 != null) {
          result.X = new Unit(exp1);
          result.Y = new Unit(exp2);
          return true;
        }
      }
      if (throwException) {
        throw new Exception(string.Format(Strings.InvalidString, s, typeof(UnitPoint).Name));
      } else {
        return false;
      }
    }

    public static UnitPoint Empty
    {
      get
      { 
        return s_Empty;
      }
    }
    /// <summary>
    /// Reading Unit.Empty runs Unit's static constructor first, so both coordinates are initialized
    /// here.
    /// </summary>
    static UnitPoint s_Empty = new UnitPoint(Unit.Empty, Unit.Empty);

    private Unit _x, _y;
    public Unit X
    { 
      get
      { 
        return _x;
      }
      set
      { 
        _x = value;
      }
    }

    public Unit Y
    { 
      get
      { 
        return _y;
      }
      set
      { 
        _y = value;
      }
    }

    public class TypeConverter : TypeConverterBase
    { 
      /// <summary>
      /// Passing true makes a bad string throw, so the ignored bool result never hides a failure.
      /// </summary>
      protected override object ObjFromString(string str)
      {
        UnitPoint point;
        UnitPoint.Parse(str, out point, true);
        return point;
      }

      /// <summary>
      /// Writes plain "x,y" without braces or spaces, unlike ToString, so the output splits back
      /// cleanly in Parse.
      /// </summary>
      protected override string StringFromObj(object o)
      { 
        UnitPoint point = (UnitPoint)o;
        return string.Format("{0},{1}", point.X.ToString(), point.Y.ToString());
      }
    }
  }

}
