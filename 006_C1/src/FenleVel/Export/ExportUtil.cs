/*
 * Resolves page counts, page numbers and page images for three kinds of source: a C1PrintDocument,
 * a PrintDocument, or an enumerable of metafiles. Methods that take the document as object test
 * its kind in turn. Unless a page list is supplied, they throw the ErrorUnknownDocType message for
 * any other kind. GetPages links the methods. For a C1PrintDocument it returns null and reports
 * only the count, and the page methods read a null pages list as "take pages from the document".
 * For the other kinds it returns a list that callers pass back as pages. Page numbers are
 * one-based; only GetPageMetafile(document, pageIdx) and the two index-conversion methods take
 * zero-based indices.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Collections;
using System.Drawing;
using C1.FenleVel.Export;
using System.Drawing.Printing;

#endregion

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Encapsulates the methods used for file exporting.
    /// </summary>
    public class ExportUtil
    {
        /// <summary>
        /// pageNo is one-based. With a page list it must lie in 1..pages.Count: for 3 pages, 1 to 3
        /// give true and 0 or 4 give false. Without a list, the document must be a C1PrintDocument
        /// and its Pages.Count is the bound. The list is checked first, so document is ignored
        /// whenever pages is given.
        /// </summary>
        public static bool PageExists(int pageNo, IList pages, object document)
        {
            if (pages != null)
            {
                return pageNo > 0 && pageNo - 1 < pages.Count;
            }
            else
            {
                C1PrintDocument c1PrintDocument = Utils.AsC1PrintDocument(document);
                if (c1PrintDocument != null)
                {
                    return pageNo > 0 && pageNo - 1 < c1PrintDocument.Pages.Count;
                }
                else
                {
                    throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
                }
            }
        }

        /// <summary>
        /// Takes page pageNo (one-based) from the list when there is one, otherwise renders it from
        /// the C1PrintDocument. A list entry that is not a Metafile gives null, and so does a
        /// pageNo above the document's page count; a pageNo outside the list's range throws from
        /// the list.
        /// </summary>
        public static Metafile GetPageMetafile(int pageNo, IList pages, object document)
        {
            Metafile metafile = null;
            if (pages != null)
            {
                metafile = pages[pageNo - 1] as Metafile;
            }
            else
            {
                C1PrintDocument doc = Utils.AsC1PrintDocument(document);
                if (doc == null)
                {
                    throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
                }
                else if (pageNo <= doc.Pages.Count)
                {
                    metafile = doc.Pages[pageNo - 1].AsMetafile();
                }
            }
            return metafile;
        }

        /// <summary>
        /// Converts a C1PrintDocument page to a metafile.
        /// </summary>
        /// <param name="document">A C1PrintDocument.</param>
        /// <param name="pageIdx">Index of the page to transform.</param>
        public static Metafile GetPageMetafile(C1PrintDocument document, int pageIdx)
        {
            // Unlike the other overloads, pageIdx is a zero-based index into Pages.
            C1Page page = document.Pages[pageIdx];
            if (page != null)
                return page.AsMetafile();
            return null;
        }

        /// <summary>
        /// Retrieves metafile corresponding to the page number. Unless a page list is given,
        /// requires C1PrintDocument or PrintDocument as document arg.
        /// </summary>
        /// <param name="refGraphics">Graphics object for metafile wrapping.</param>
        /// <param name="pageNo">The number of the requested page.</param>
        /// <param name="document">C1PrintDocument or PrintDocument.</param>
        public static Metafile GetPageMetafile(Graphics refGraphics, int pageNo, IList pages, object document)
        {
            // Tries three sources in order: a given page list, then a C1PrintDocument rendered
            // against refGraphics as EMF+ only, then a PrintDocument. A pageNo outside 1..Count on
            // the C1PrintDocument gives null rather than an exception.
            Metafile metafile = null;
            if (pages != null)
            {
                metafile = pages[pageNo - 1] as Metafile;
            }
            else
                if (Utils.IsC1PrintDocument(document))
            {
                C1PrintDocument doc = Utils.AsC1PrintDocument(document);
                if (pageNo > 0 && pageNo <= doc.Pages.Count)
                {
                    metafile = doc.Pages[pageNo - 1].AsMetafile(refGraphics,
                        EmfType.EmfPlusOnly, false, true);
                }
            }
            else
                    if (document is PrintDocument)
                    {
                        // Prints the whole PrintDocument into a metafile list on every call and
                        // keeps one entry, so fetching n pages this way renders the document n
                        // times; GetPages builds the list once so it can be passed in as pages.
                        ArrayList pageMetafiles = C1PrintController.MakePageImageList((PrintDocument)document);
                        metafile = pageMetafiles[pageNo - 1] as Metafile;
                    }
                    else
                        throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);

            return metafile;
        }

        public static IList GetPages(object document, out int pageCount)
        {
            // pageCount is set on every path that returns; it stays 0 only when the kind is
            // unknown and the method throws.
            pageCount = 0;
            if (Utils.IsC1PrintDocument(document))
            {
                pageCount = Utils.AsC1PrintDocument(document).Pages.Count;
                return null; // no extracted pages
            }
            else
                if (document is PrintDocument)
                {
                    ArrayList pageMetafiles = C1PrintController.MakePageImageList((PrintDocument)document);
                    pageCount = pageMetafiles.Count;
                    return pageMetafiles;
                }
                else
                    if (Utils.ObjectIsMetafileList(document, false))
                    {
                        // Copies the enumerable into an ArrayList so callers get indexed, counted
                        // access; the items are the same metafile objects.
                        ArrayList items = new ArrayList();
                        foreach (object item in (IEnumerable)document)
                        {
                            items.Add(item);
                        }
                        pageCount = items.Count;
                        return items;
                    }
                    else
                        throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
        }

        /// <summary>
        /// Returns the lowest page number in the document.
        /// </summary>
        /// <param name="document">A C1PrintDocument or a Printdocument or an ArrayList of metafiles.</param>
        public static int GetMinPageNumber(object document)
        {
            // A C1PrintDocument reports its own lowest number, which is not fixed at 1. A
            // PrintDocument always starts at 1. A metafile list gives 1 as soon as it finds one
            // item and 0 when it is empty, without counting the rest.
            if (Utils.IsC1PrintDocument(document))
            {
                return Utils.AsC1PrintDocument(document).Pages.MinPageNo;
            }
            else
            {
                if (document is PrintDocument)
                {
                    return 1;
                }
                else
                {
                    if (Utils.ObjectIsMetafileList(document, false))
                    {
                        foreach (object item in (IEnumerable)document)
                        {
                            return 1; // as soon as we found an item
                        }
                        return 0;
                    }
                    else
                        throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
                }
            }
        }

        /// <summary>
        /// Returns the total number of pages in the document.
        /// </summary>
        /// <param name="document">A C1PrintDocument or a Printdocument or an ArrayList of metafiles.</param>
        public static int GetMaxPageNumber(object document, int pageCount)
        {
            // int.MaxValue in pageCount means the count is unknown. A C1PrintDocument ignores
            // pageCount and returns Pages.Count. For a PrintDocument, a known count is returned as
            // is, and an unknown one gives the fixed value 32000 without rendering anything. For a
            // metafile list, an unknown count is found by enumerating: 5 items with int.MaxValue
            // give 5, and 5 items with pageCount 3 give 3.
            if (Utils.IsC1PrintDocument(document))
            {
                return Utils.AsC1PrintDocument(document).Pages.Count;
            }
            else
            {
                if (document is PrintDocument)
                {
                    if (pageCount != int.MaxValue)
                        return pageCount;
                    else
                        return 32000;
                }
                else
                {
                    if (Utils.ObjectIsMetafileList(document, false))
                    {
                        if (pageCount != int.MaxValue)
                            return pageCount;
                        else
                        {
                            int pages = 0;
                            foreach (object item in (IEnumerable)document)
                            {
                                pages++;
                            }
                            return pages;
                        }
                    }
                    else
                        throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
                }
            }
        }

        public static int GetMaxPageNumber(object document)
        {
            // Passes the int.MaxValue sentinel, so a PrintDocument yields 32000 and a metafile
            // list is counted.
            return GetMaxPageNumber(document, int.MaxValue);
        }

        /// <summary>
        /// Maps zero-based indices to page numbers, keeping order and length; an empty array gives
        /// an empty result. A C1PrintDocument supplies each page's own PageNo. The other kinds
        /// number pages from 1, so indices {0, 2} become {1, 3}.
        /// </summary>
        public static int[] PageIndicesToPageNumbers(int[] pageIndices, object document)
        {
            List<int> pageNumbers = new List<int>();
            if (Utils.IsC1PrintDocument(document))
            {
                C1PrintDocument doc = Utils.AsC1PrintDocument(document);
                for (int i = 0; i < pageIndices.Length; i++)
                    pageNumbers.Add(doc.Pages[pageIndices[i]].PageNo);
            }
            else
                if (document is PrintDocument || Utils.ObjectIsMetafileList(document, false))
            {
                for (int i = 0; i < pageIndices.Length; i++)
                    pageNumbers.Add(pageIndices[i] + 1);
            }
            else
                throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
            return pageNumbers.ToArray();
        }

        /// <summary>
        /// Single-index form of PageIndicesToPageNumbers with the same rules; e.g. index 4 of a
        /// PrintDocument is page 5.
        /// </summary>
        public static int PageIndexToPageNumber(int pageIndex, object document)
        {
            if (Utils.IsC1PrintDocument(document))
            {
                C1PrintDocument doc = Utils.AsC1PrintDocument(document);
                return doc.Pages[pageIndex].PageNo;
            }
            else
                if (document is PrintDocument || Utils.ObjectIsMetafileList(document, false))
            {
                return pageIndex + 1;
            }
            else
                throw new Exception(C1.FenleVel.Strings.Export.ErrorUnknownDocType);
        }

        /// <summary>
        /// Writes a 32-bit integer to the stream, low byte first (the length prefixes of a stream
        /// export).
        /// </summary>
        internal static void WriteInt(System.IO.Stream stream, int value)
        {
            // BitConverter.GetBytes on an int returns exactly 4 bytes, so the count of 4 writes
            // the whole value.
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }
    }
}
