using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

namespace C1.FenleVel
{
  public static partial class Utils
  {
    /// <summary>
    /// Text of a colour as the serializer writes it: empty for Color.Empty, the name of a named
    /// colour, "#AARRGGBB" otherwise.
    /// </summary>
    public static string ColorToString(Color color)
    {
      if (color.IsEmpty)
        return string.Empty;
      if (color.IsNamedColor)
        return color.Name;
      return "#" + color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads the text ColorToString writes ("#RRGGBB" is taken as opaque); returns false, with
    /// Color.Empty, for text that is no colour.
    /// </summary>
    public static bool ColorFromString(string s, out Color color)
    {
      color = Color.Empty;
      if (string.IsNullOrEmpty(s))
        return true;
      s = s.Trim();
      if (s.StartsWith("#"))
      {
        uint argb;
        if (!uint.TryParse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
          return false;
        if (s.Length == 7)
          argb |= 0xFF000000;
        else if (s.Length != 9)
          return false;
        color = Color.FromArgb((int)argb);
        return true;
      }
      color = Color.FromName(s);
      if (color.IsKnownColor)
        return true;
      color = Color.Empty;
      return false;
    }

    /// <summary>
    /// Text of a WPF colour: "#AARRGGBB".
    /// </summary>
    public static string ColorToString(System.Windows.Media.Color color)
    {
      return color.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads a WPF colour from a name or "#[AA]RRGGBB"; returns false, with transparent black,
    /// for text that is no colour.
    /// </summary>
    public static bool ColorFromString(string s, out System.Windows.Media.Color color)
    {
      color = new System.Windows.Media.Color();
      if (string.IsNullOrEmpty(s))
        return false;
      try
      {
        color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(s.Trim());
        return true;
      }
      catch (FormatException)
      {
        return false;
      }
    }

    /// <summary>
    /// Numbers in the invariant culture separated by ';'; null for a null array.
    /// </summary>
    public static string FloatArrayToString(float[] values)
    {
      if (values == null)
        return null;
      string[] items = new string[values.Length];
      for (int i = 0; i < values.Length; i++)
        items[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
      return string.Join(";", items);
    }

    public static float[] FloatArrayFromString(string s)
    {
      if (s == null)
        return null;
      if (s.Length == 0)
        return new float[0];
      string[] items = s.Split(';');
      float[] values = new float[items.Length];
      for (int i = 0; i < items.Length; i++)
        values[i] = float.Parse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture);
      return values;
    }

    /// <summary>
    /// Colours as ColorToString writes them, separated by ';'; null for a null array.
    /// </summary>
    public static string ColorArrayToString(Color[] colors)
    {
      if (colors == null)
        return null;
      string[] items = new string[colors.Length];
      for (int i = 0; i < colors.Length; i++)
        items[i] = ColorToString(colors[i]);
      return string.Join(";", items);
    }

    public static Color[] ColorArrayFromString(string s)
    {
      if (s == null)
        return null;
      if (s.Length == 0)
        return new Color[0];
      string[] items = s.Split(';');
      Color[] colors = new Color[items.Length];
      for (int i = 0; i < items.Length; i++)
        ColorFromString(items[i], out colors[i]);
      return colors;
    }

    public static string PointFToString(PointF point)
    {
      return FloatArrayToString(new float[] { point.X, point.Y });
    }

    public static PointF PointFFromString(string s)
    {
      float[] v = FloatArrayFromString(s);
      return (v == null || v.Length < 2) ? PointF.Empty : new PointF(v[0], v[1]);
    }

    public static string RectangleFToString(RectangleF rect)
    {
      return FloatArrayToString(new float[] { rect.X, rect.Y, rect.Width, rect.Height });
    }

    public static RectangleF RectangleFFromString(string s)
    {
      float[] v = FloatArrayFromString(s);
      return (v == null || v.Length < 4) ? RectangleF.Empty : new RectangleF(v[0], v[1], v[2], v[3]);
    }

    /// <summary>
    /// Makes a type name usable as an XML element name (generic, nested and assembly-qualified
    /// names have characters XML names can not hold); DecodeTypeName reverses it.
    /// </summary>
    public static string EncodeTypeName(string typeName)
    {
      return XmlConvert.EncodeLocalName(typeName);
    }

    public static string DecodeTypeName(string name)
    {
      return XmlConvert.DecodeName(name);
    }

    /// <summary>
    /// A part name of a package: '/' separated, without the leading '/'.
    /// </summary>
    public static string RemoveLeadingSlash(string path)
    {
      if (path == null)
        return null;
      return path.Replace('\\', '/').TrimStart('/');
    }

    /// <summary>
    /// Copies source, from its current position to its end, into dest.
    /// </summary>
    public static void CopyStream(Stream source, Stream dest)
    {
      byte[] buffer = new byte[81920];
      int read;
      while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
        dest.Write(buffer, 0, read);
    }

    /// <summary>
    /// Puts a data field or table name in brackets when it is no plain identifier (it has spaces
    /// or other signs, or starts with a digit); a bracketed name is returned as it is.
    /// </summary>
    public static string Bracket(string name)
    {
      if (string.IsNullOrEmpty(name) || (name.StartsWith("[") && name.EndsWith("]")))
        return name;
      bool plain = !char.IsDigit(name[0]);
      foreach (char c in name)
        if (!char.IsLetterOrDigit(c) && c != '_')
          plain = false;
      return plain ? name : "[" + name + "]";
    }

    /// <summary>
    /// Compares two field names, case-insensitively, with or without brackets.
    /// </summary>
    public static bool BracketEqual(string name1, string name2)
    {
      return string.Equals(RemoveBrackets(name1), RemoveBrackets(name2), StringComparison.OrdinalIgnoreCase);
    }

    private static string RemoveBrackets(string name)
    {
      if (name != null && name.Length >= 2 && name.StartsWith("[") && name.EndsWith("]"))
        return name.Substring(1, name.Length - 2);
      return name;
    }

    /// <summary>
    /// Orders data values: null and DBNull first, numbers by value, values of one comparable type
    /// by their own order, anything else by its text.
    /// </summary>
    public static int CompareObjects(object a, object b)
    {
      bool aNull = a == null || a is DBNull;
      bool bNull = b == null || b is DBNull;
      if (aNull || bNull)
        return aNull ? (bNull ? 0 : -1) : 1;
      if (IsNumber(a) && IsNumber(b) && a.GetType() != b.GetType())
      {
        if (a is decimal || b is decimal)
          return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
        return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
      }
      IComparable ca = a as IComparable;
      if (ca != null && a.GetType() == b.GetType())
        return ca.CompareTo(b);
      return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
    }

    /// <summary>
    /// Whether two lists hold equal values in the same order; two nulls are equal.
    /// </summary>
    public static bool IsListsEqual(IList a, IList b)
    {
      if (a == null || b == null)
        return a == b;
      if (a.Count != b.Count)
        return false;
      for (int i = 0; i < a.Count; i++)
        if (!AreEqual(a[i], b[i]))
          return false;
      return true;
    }

    public static string[] StringCollectionToArray(StringCollection strings)
    {
      if (strings == null)
        return null;
      string[] result = new string[strings.Count];
      strings.CopyTo(result, 0);
      return result;
    }

    /// <summary>
    /// Whether the collection and the array hold the same strings in the same order; null counts
    /// as empty.
    /// </summary>
    public static bool CompareStringCollectionAndArray(StringCollection strings, string[] array)
    {
      int count = strings == null ? 0 : strings.Count;
      if (count != (array == null ? 0 : array.Length))
        return false;
      for (int i = 0; i < count; i++)
        if (strings[i] != array[i])
          return false;
      return true;
    }
  }
}
