/*
 * Static helpers for XPS export: turning names into identifiers of letters, digits and
 * underscores, formatting numbers and colors as invariant strings, and rendering pages of an XPS
 * document to BMP images at 96 DPI.
 */
#region Using directives

using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using WMI = System.Windows.Media.Imaging;

#endregion

namespace C1.FenleVel.Export.Xps
{
  internal static class XpsUtil
  {
    public const int XpsDefaultDpi = 96;

    /// <summary>
    /// Matches any single character that is neither a Unicode letter nor a Unicode digit.
    /// </summary>
    static System.Text.RegularExpressions.Regex s_rxNameBody = new System.Text.RegularExpressions.Regex(
      "[^\\p{L}\\p{N}]",
      System.Text.RegularExpressions.RegexOptions.Compiled |
        System.Text.RegularExpressions.RegexOptions.IgnoreCase |
        System.Text.RegularExpressions.RegexOptions.Singleline);
        /// <summary>
        /// Each such character becomes an underscore, and the result gets a leading underscore.
        /// "Sec 1.2" becomes "_Sec_1_2", and a name starting with a digit still starts with an
        /// underscore.
        /// </summary>
        public static string MakeNormalizedName(string name)
    {
      // 4.1.1.12 x:Name, page 120
      name = s_rxNameBody.Replace(name, "_");
      return "_" + name;
    }

    /// <summary>
    /// Fixed-point format with the invariant culture's two decimals and a period: 1.5 gives "1.50"
    /// and 2 gives "2.00".
    /// </summary>
    public static string NumberToString(double n)
    {
      return n.ToString("F", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Alpha comes first: A 255, R 0, G 128, B 255 gives "#FF0080FF".
    /// </summary>
    public static string ColorToXpsColor(System.Windows.Media.Color color)
    {
      return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
    }

    public static string ColorToXpsColor(System.Drawing.Color color)
    {
      if(color.IsEmpty)
      {
        throw new Exception("tbd");
      }
      // ToArgb packs the channels in the same alpha-first order, so the eight hex digits match the
      // other overload.
      return "#" + color.ToArgb().ToString("X8");
    }

    public static void PageToBitmap(
      FixedDocumentSequence docSeq, int pageIndex, Stream pageOutStream)
    {
      DocumentPage page = docSeq.DocumentPaginator.GetPage(pageIndex);
      // The bitmap size is the page size rounded to whole pixels at 96 DPI.
      RenderTargetBitmap bmp = new RenderTargetBitmap(
        (int)Math.Round(page.Size.Width),
        (int)Math.Round(page.Size.Height), XpsDefaultDpi, XpsDefaultDpi, System.Windows.Media.PixelFormats.Pbgra32);
      bmp.Render(page.Visual);
      BitmapEncoder enc = new BmpBitmapEncoder();
      enc.Frames.Add(BitmapFrame.Create(bmp));
      // Writes the BMP data to the caller's stream and leaves the stream open.
      enc.Save(pageOutStream);
    }

    public static void PageToBitmap(
      XpsDocument xpsDocument, int pageIndex, Stream pageOutStream)
    {
      PageToBitmap(xpsDocument.GetFixedDocumentSequence(), pageIndex, pageOutStream);
    }

    public static void PageToBitmap(
      string xpsFileName, int pageIndex, Stream pageOutStream)
    {
      XpsDocument xpsDocument = new XpsDocument(xpsFileName, FileAccess.Read);
      PageToBitmap(xpsDocument, pageIndex, pageOutStream);
    }

    public static void DocumentToBitmaps(string xpsFileName)
    {
      XpsDocument xpsDocument = new XpsDocument(xpsFileName, FileAccess.Read);
      // Output files take the zero-based page number, e.g. report.xps.Page0.bmp.
      DocumentToBitmaps(xpsDocument, xpsFileName + ".Page{0}.bmp");
    }

    public static void DocumentToBitmaps(XpsDocument xpsDocument, string bmpFileFmt)
    {
      FixedDocumentSequence docSeq = xpsDocument.GetFixedDocumentSequence();
      // The page count comes from the first fixed document in the sequence only.
      int pageCount = docSeq.References[0].GetDocument(false).Pages.Count;
      for (int i = 0; i < pageCount; i++)
      {
        FileStream outStm = new FileStream(string.Format(bmpFileFmt, i), FileMode.Create, FileAccess.Write);
        PageToBitmap(docSeq, i, outStm);
        outStm.Close();
      }
    }

  }
}
