using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;

namespace C1.FenleVel
{
  public static partial class Utils
  {
    /// <summary>
    /// Invariant number format used when floats are written to and read from strings.
    /// </summary>
    public static readonly NumberFormatInfo FloatFormatInfo = NumberFormatInfo.InvariantInfo;

    /// <summary>
    /// Empty argument list for reflection lookups of parameterless constructors and methods.
    /// </summary>
    public static readonly Type[] EmptyTypeArray = Type.EmptyTypes;

    // Properties, not static fields: a WPF-typed field would load PresentationCore with Utils.
    public static System.Windows.Media.Color TransparentColor
    {
      get { return System.Windows.Media.Colors.Transparent; }
    }

    public static System.Windows.Media.Color WhiteColor
    {
      get { return System.Windows.Media.Colors.White; }
    }

    public static System.Windows.Media.Color BlackColor
    {
      get { return System.Windows.Media.Colors.Black; }
    }

    /// <summary>
    /// Float comparison precision for each UnitTypeEnum value (indexed by the enum's numeric value):
    /// 1/100000 inch expressed in that unit. The Pixel entry is in inches and is multiplied by the
    /// dpi by the caller; font-relative units (Em, Ex, LineSpacing) use the value for points.
    /// </summary>
    public static readonly double[] s_comparePrecisions =
    {
      0.00001,        // Default
      0.00001,        // Document
      0.00001,        // Inch
      0.000254,       // Mm
      0.00006,        // Pica
      0.00001,        // Pixel (per inch, scaled by dpi)
      0.00072,        // Point
      0.0144,         // Twip
      0.001,          // InHs
      0.001,          // Display
      0.0000254,      // Cm
      0.00072,        // Em
      0.00072,        // Ex
      0.00072,        // LineSpacing
    };

    /// <summary>
    /// Rounds to the nearest integer, halves away from zero.
    /// </summary>
    public static int Round(double value)
    {
      return (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    public static int Round(float value)
    {
      return (int)Math.Round((double)value, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Rounds each edge of the rectangle to the nearest integer.
    /// </summary>
    public static Rectangle Round(RectangleD value)
    {
      return value.ToRectangle();
    }

    public static bool GetFlag(int flags, int flagMask)
    {
      return (flags & flagMask) != 0;
    }

    public static void SetFlag(ref int flags, int flagMask, bool value)
    {
      if (value)
        flags |= flagMask;
      else
        flags &= ~flagMask;
    }

    public static bool GetFlag(byte flags, byte flagMask)
    {
      return (flags & flagMask) != 0;
    }

    public static void SetFlag(ref byte flags, byte flagMask, bool value)
    {
      if (value)
        flags = (byte)(flags | flagMask);
      else
        flags = (byte)(flags & ~flagMask);
    }

    public static void Swap<T>(ref T a, ref T b)
    {
      T t = a;
      a = b;
      b = t;
    }

    /// <summary>
    /// Parses an integer in the invariant culture; an optional leading sign is allowed.
    /// </summary>
    public static bool TryParseInt(string s, out int value)
    {
      return int.TryParse(s, NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out value);
    }

    /// <summary>
    /// Brings an angle in degrees into the range [0, 360).
    /// </summary>
    public static double NormalizeAngle(double angle)
    {
      angle = angle % 360;
      if (angle < 0)
        angle += 360;
      return angle;
    }

    public static float NormalizeAngle(float angle)
    {
      return (float)NormalizeAngle((double)angle);
    }

    /// <summary>
    /// Returns a copy of array without the count elements starting at index.
    /// </summary>
    public static T[] CutArray<T>(T[] array, int index, int count)
    {
      if (array == null || index < 0 || count <= 0 || index >= array.Length)
        return array;
      count = Math.Min(count, array.Length - index);
      T[] result = new T[array.Length - count];
      Array.Copy(array, 0, result, 0, index);
      Array.Copy(array, index + count, result, index, array.Length - index - count);
      return result;
    }

    /// <summary>
    /// Element-by-element comparison; two nulls are equal.
    /// </summary>
    public static bool IsArraysEqual<T>(T[] a, T[] b)
    {
      if (a == null || b == null)
        return a == b;
      if (a.Length != b.Length)
        return false;
      for (int i = 0; i < a.Length; i++)
        if (!AreEqual(a[i], b[i]))
          return false;
      return true;
    }

    /// <summary>
    /// Cuts the band of columns [col, col + colCount) and rows [row, row + rowCount) out of the cell
    /// range rc and closes the band up. Returns false when nothing of the range is left.
    /// </summary>
    public static bool CutPartOfRect(ref Rectangle rc, int col, int colCount, int row, int rowCount)
    {
      int left = CutBand(rc.Left, col, colCount);
      int right = CutBand(rc.Right, col, colCount);
      int top = CutBand(rc.Top, row, rowCount);
      int bottom = CutBand(rc.Bottom, row, rowCount);
      if (right <= left || bottom <= top)
        return false;
      rc = Rectangle.FromLTRB(left, top, right, bottom);
      return true;
    }

    private static int CutBand(int pos, int start, int count)
    {
      if (count <= 0 || pos <= start)
        return pos;
      if (pos >= start + count)
        return pos - count;
      return start;
    }

    /// <summary>
    /// Estimates how many more fragments an object will produce, from the characters rendered by
    /// the fragments made so far.
    /// </summary>
    public static int GetApproximateCountOfFragmentsToProcess(int textLength, int lastCharIndex, int fragmentCount)
    {
      int processed = lastCharIndex + 1;
      if (processed <= 0 || fragmentCount <= 0)
        return 1;
      int remaining = textLength - processed;
      if (remaining <= 0)
        return 0;
      return (int)Math.Ceiling((double)remaining * fragmentCount / processed);
    }

    /// <summary>
    /// Unit type of a GDI+ unit. GDI+ Document units (1/300 inch) have no unit type and throw;
    /// world units are taken as pixels.
    /// </summary>
    public static UnitTypeEnum GraphicsUnitToUnitTypeEnum(GraphicsUnit unit)
    {
      switch (unit)
      {
        case GraphicsUnit.Display:
          return UnitTypeEnum.Display;
        case GraphicsUnit.Inch:
          return UnitTypeEnum.Inch;
        case GraphicsUnit.Millimeter:
          return UnitTypeEnum.Mm;
        case GraphicsUnit.Point:
          return UnitTypeEnum.Point;
        case GraphicsUnit.World:
        case GraphicsUnit.Pixel:
          return UnitTypeEnum.Pixel;
      }
      throw new ArgumentException("unit");
    }

    /// <summary>
    /// Converts with one dpi for both sides (used when converting from or to pixels).
    /// </summary>
    public static double ConvertUnits(double value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit, float dpi)
    {
      return ConvertUnits(value, sourceUnit, destUnit, dpi, dpi);
    }

    /// <summary>
    /// Converts a point; X uses the horizontal and Y the vertical dpi values.
    /// </summary>
    public static PointD ConvertUnits(PointD value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit,
      float sourceDpiX, float sourceDpiY, float destDpiX, float destDpiY)
    {
      return new PointD(
        ConvertUnits(value.X, sourceUnit, destUnit, sourceDpiX, destDpiX),
        ConvertUnits(value.Y, sourceUnit, destUnit, sourceDpiY, destDpiY));
    }

    /// <summary>
    /// Converts a rectangle; X and Width use the horizontal, Y and Height the vertical dpi values.
    /// </summary>
    public static RectangleD ConvertUnits(RectangleD value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit,
      float sourceDpiX, float sourceDpiY, float destDpiX, float destDpiY)
    {
      return new RectangleD(
        ConvertUnits(value.X, sourceUnit, destUnit, sourceDpiX, destDpiX),
        ConvertUnits(value.Y, sourceUnit, destUnit, sourceDpiY, destDpiY),
        ConvertUnits(value.Width, sourceUnit, destUnit, sourceDpiX, destDpiX),
        ConvertUnits(value.Height, sourceUnit, destUnit, sourceDpiY, destDpiY));
    }

    /// <summary>
    /// How many of the unit make an inch, for the units with a fixed size (pixels by dpi);
    /// 0 for Default and the font-relative units. Display units are 1/75 inch.
    /// </summary>
    public static double UnitsPerInch(UnitTypeEnum unit, float dpi)
    {
      switch (unit)
      {
        case UnitTypeEnum.Document:
        case UnitTypeEnum.Inch:
          return 1;
        case UnitTypeEnum.Mm:
          return 25.4;
        case UnitTypeEnum.Cm:
          return 2.54;
        case UnitTypeEnum.Pica:
          return 6;
        case UnitTypeEnum.Point:
          return 72;
        case UnitTypeEnum.Twip:
          return 1440;
        case UnitTypeEnum.InHs:
          return 100;
        case UnitTypeEnum.Display:
          return 75;
        case UnitTypeEnum.Pixel:
          return dpi;
      }
      return 0;
    }

    public static Color FromWpfColor(System.Windows.Media.Color color)
    {
      Color c = Color.FromArgb(color.A, color.R, color.G, color.B);
      // transparent and white come back as the known colours, which comparisons with
      // Color.Transparent and Color.White (a value and its name) expect
      if (c.ToArgb() == Color.Transparent.ToArgb())
        return Color.Transparent;
      if (c.ToArgb() == Color.White.ToArgb())
        return Color.White;
      return c;
    }

    public static System.Windows.Media.Color ToWpfColor(Color color)
    {
      return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Builds the GDI+ brush that paints like the WPF brush: solid colour and linear gradient
    /// brushes are converted; null (and any other kind) gives null.
    /// </summary>
    public static Brush FromWpfBrush(System.Windows.Media.Brush brush)
    {
      System.Windows.Media.SolidColorBrush solid = brush as System.Windows.Media.SolidColorBrush;
      if (solid != null)
        return new SolidBrush(FromWpfColor(solid.Color));
      System.Windows.Media.LinearGradientBrush linear = brush as System.Windows.Media.LinearGradientBrush;
      if (linear != null && linear.GradientStops.Count > 0)
      {
        PointF p1 = new PointF((float)linear.StartPoint.X, (float)linear.StartPoint.Y);
        PointF p2 = new PointF((float)linear.EndPoint.X, (float)linear.EndPoint.Y);
        if (p1 == p2)
          p2 = new PointF(p1.X + 1, p1.Y);
        System.Windows.Media.GradientStop[] stops = new System.Windows.Media.GradientStop[linear.GradientStops.Count];
        linear.GradientStops.CopyTo(stops, 0);
        Array.Sort(stops, (a, b) => a.Offset.CompareTo(b.Offset));
        System.Drawing.Drawing2D.LinearGradientBrush result = new System.Drawing.Drawing2D.LinearGradientBrush(
          p1, p2, FromWpfColor(stops[0].Color), FromWpfColor(stops[stops.Length - 1].Color));
        if (stops.Length > 2 || stops[0].Offset != 0 || stops[stops.Length - 1].Offset != 1)
        {
          System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(stops.Length + 2);
          blend.Colors[0] = FromWpfColor(stops[0].Color);
          blend.Positions[0] = 0;
          for (int i = 0; i < stops.Length; i++)
          {
            blend.Colors[i + 1] = FromWpfColor(stops[i].Color);
            blend.Positions[i + 1] = (float)Math.Min(1, Math.Max(0, stops[i].Offset));
          }
          blend.Colors[stops.Length + 1] = FromWpfColor(stops[stops.Length - 1].Color);
          blend.Positions[stops.Length + 1] = 1;
          result.InterpolationColors = blend;
        }
        return result;
      }
      return null;
    }

    /// <summary>
    /// Builds the WPF brush that paints like the GDI+ brush: solid and linear gradient brushes are
    /// converted; null (and any other kind) gives null.
    /// </summary>
    public static System.Windows.Media.Brush ToWpfBrush(Brush brush)
    {
      SolidBrush solid = brush as SolidBrush;
      if (solid != null)
        return new System.Windows.Media.SolidColorBrush(ToWpfColor(solid.Color));
      System.Drawing.Drawing2D.LinearGradientBrush linear = brush as System.Drawing.Drawing2D.LinearGradientBrush;
      if (linear != null)
      {
        RectangleF r = linear.Rectangle;
        System.Windows.Media.GradientStopCollection stops = new System.Windows.Media.GradientStopCollection();
        System.Drawing.Drawing2D.ColorBlend blend = null;
        try { blend = linear.InterpolationColors; }
        catch (ArgumentException) { }
        if (blend != null && blend.Colors.Length > 1)
        {
          for (int i = 0; i < blend.Colors.Length; i++)
            stops.Add(new System.Windows.Media.GradientStop(ToWpfColor(blend.Colors[i]), blend.Positions[i]));
        }
        else
        {
          stops.Add(new System.Windows.Media.GradientStop(ToWpfColor(linear.LinearColors[0]), 0));
          stops.Add(new System.Windows.Media.GradientStop(ToWpfColor(linear.LinearColors[1]), 1));
        }
        return new System.Windows.Media.LinearGradientBrush(stops,
          new System.Windows.Point(r.Left, r.Top), new System.Windows.Point(r.Right, r.Top));
      }
      return null;
    }

    /// <summary>
    /// True when s starts with a URI scheme (http:, https:, ftp:, mailto:, file: ...). A single
    /// letter before the colon is a drive letter, not a scheme.
    /// </summary>
    public static bool IsUrlString(string s)
    {
      if (string.IsNullOrEmpty(s))
        return false;
      int colon = s.IndexOf(':');
      if (colon < 2)
        return false;
      for (int i = 0; i < colon; i++)
      {
        char c = s[i];
        if (!(char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.'))
          return false;
      }
      return char.IsLetter(s[0]);
    }

    /// <summary>
    /// Finds a type by its (assembly-qualified or full) name, searching the loaded assemblies when
    /// Type.GetType cannot resolve it. Returns null when there is no such type.
    /// </summary>
    public static Type FindType(string typeName)
    {
      if (string.IsNullOrEmpty(typeName))
        return null;
      Type type = Type.GetType(typeName, false);
      if (type != null)
        return type;
      string name = typeName;
      int comma = name.IndexOf(',');
      if (comma >= 0)
        name = name.Substring(0, comma).Trim();
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        type = assembly.GetType(name, false);
        if (type != null)
          return type;
      }
      return null;
    }

    /// <summary>
    /// Loads an image from a file (relative paths are resolved against directory) or a URL. The
    /// image is read into memory so that the file is not kept open. Returns null on failure.
    /// </summary>
    public static Image LoadImage(string path, string directory)
    {
      if (string.IsNullOrEmpty(path))
        return null;
      try
      {
        byte[] data;
        if (IsUrlString(path))
        {
          Uri uri = new Uri(path);
          if (uri.IsFile)
            data = File.ReadAllBytes(uri.LocalPath);
          else
            using (WebClient client = new WebClient())
              data = client.DownloadData(uri);
        }
        else
        {
          string fileName = path;
          if (!Path.IsPathRooted(fileName) && !string.IsNullOrEmpty(directory))
            fileName = Path.Combine(directory, fileName);
          if (!File.Exists(fileName))
            return null;
          data = File.ReadAllBytes(fileName);
        }
        return LoadFromByteArray(data);
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Creates an image from its file bytes; returns null when the bytes are not an image.
    /// </summary>
    public static Image LoadFromByteArray(byte[] data)
    {
      if (data == null || data.Length == 0)
        return null;
      try
      {
        return Image.FromStream(new MemoryStream(data));
      }
      catch (ArgumentException)
      {
        return null;
      }
    }

    //*************************************************************************
    #region Class FC

    /// <summary>
    /// Compares doubles with a tolerance: values closer than ComparePrecision are equal.
    /// </summary>
    public class FC
    {
      private double _comparePrecision;

      public FC()
        : this(s_comparePrecisions[(int)UnitTypeEnum.Document])
      {
      }

      public FC(double comparePrecision)
      {
        _comparePrecision = comparePrecision;
      }

      public double ComparePrecision
      {
        get { return _comparePrecision; }
        set { _comparePrecision = value; }
      }

      /// <summary>a == b within the precision.</summary>
      public bool EQ(double a, double b)
      {
        return Math.Abs(a - b) <= _comparePrecision;
      }

      /// <summary>a &lt; b by more than the precision.</summary>
      public bool L(double a, double b)
      {
        return a < b - _comparePrecision;
      }

      /// <summary>a &gt; b by more than the precision.</summary>
      public bool G(double a, double b)
      {
        return a > b + _comparePrecision;
      }

      /// <summary>a &lt;= b within the precision.</summary>
      public bool LEQ(double a, double b)
      {
        return a <= b + _comparePrecision;
      }

      /// <summary>a &gt;= b within the precision.</summary>
      public bool GEQ(double a, double b)
      {
        return a >= b - _comparePrecision;
      }
    }

    #endregion
  }
}
