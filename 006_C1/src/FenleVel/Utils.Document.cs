using System;
using System.Collections;
using System.Drawing.Imaging;
using System.IO;
using C1.C1Zip;

namespace C1.FenleVel
{
  public static partial class Utils
  {
    public static bool IsC1PrintDocument(object obj)
    {
      return obj is C1PrintDocument;
    }

    public static C1PrintDocument AsC1PrintDocument(object obj)
    {
      return obj as C1PrintDocument;
    }

    public static bool IsC1PrintDocumentType(Type type)
    {
      return type != null && typeof(C1PrintDocument).IsAssignableFrom(type);
    }

    /// <summary>
    /// Copies a document by saving it into memory and loading it back.
    /// </summary>
    public static C1PrintDocument CloneC1PrintDocument(C1PrintDocument document)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        document.Save(ms, C1DocumentFormatEnum.C1d);
        ms.Position = 0;
        return C1PrintDocument.FromStream(ms, C1DocumentFormatEnum.C1d);
      }
    }

    /// <summary>
    /// Whether obj is a list of metafiles (the pages of a document); an empty list is one. For
    /// anything else this returns false, or throws when throwException is set.
    /// </summary>
    public static bool ObjectIsMetafileList(object obj, bool throwException)
    {
      IEnumerable list = obj as IEnumerable;
      bool result = list != null && !(obj is string);
      if (result)
      {
        foreach (object item in list)
        {
          if (!(item is Metafile))
          {
            result = false;
            break;
          }
        }
      }
      if (!result && throwException)
        throw new ArgumentException("obj");
      return result;
    }

    /// <summary>
    /// Reads a packed part of a document package into memory.
    /// </summary>
    internal static MemoryStream Decompress(C1ZipEntry entry)
    {
      MemoryStream ms = new MemoryStream();
      using (Stream s = entry.OpenReader())
        CopyStream(s, ms);
      ms.Position = 0;
      return ms;
    }
  }
}
