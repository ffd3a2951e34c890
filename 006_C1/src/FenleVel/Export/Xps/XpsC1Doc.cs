/*
 * Exports a C1PrintDocument to an XPS package through an XpsDoc writer. Commit does the whole
 * export in a fixed order: it opens the document sequence and the document, adds outline entries,
 * and builds the per-page font and image plans. It then commits one XpsC1DocPage per page while
 * reporting progress, closes the document and the sequence, writes package properties and commits
 * the package. The Fonts, Images and AnchorMap dictionaries live here, so each page object sees
 * what earlier pages added and can reuse it. Coordinates are pixels at the document's creation
 * DPI.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Media;

using DRC = System.Drawing;
using WMI = System.Windows.Media.Imaging;

using System.IO.Packaging;
using System.Globalization;

using C1.FenleVel.Util;
using C1.FenleVel.Scripting;

using C1.FenleVel.Export;
using C1.FenleVel.Export.Xps;


#endregion

namespace C1.FenleVel.Export.Xps{
  public class XpsC1Doc{
    #region object model

    // **************************
    private LongOperationEventHandler             _longOperationEventHandler;
    /// <summary>
    /// Sender passed to progress callbacks. Both constructors default it to this, and it can be
    /// replaced through LongOperationEventSender.
    /// </summary>
    private object                                _longOperationEventSender;

    public XpsC1Doc(C1PrintDocument c1doc){
      _c1doc = c1doc;
      _xpsDoc = new XpsDoc();

      _longOperationEventSender = this;
    }
    public XpsC1Doc(C1PrintDocument c1doc, string filename)
    {
      _c1doc = c1doc;
      _xpsDoc = new XpsDoc(filename);

      _longOperationEventSender = this;
    }

    public C1PrintDocument                         Document{
      get{ return _c1doc; }
    }

    /// <summary>
    /// Export DPI is the document's creation DPI, so fragment rectangles keep that resolution. Each
    /// page canvas scales back to 96 DPI with a transform.
    /// </summary>
    public float                                   XpsDpi{
      get{ return _c1doc.CreationDpi; }
    }

    public XpsDocument                             XpsDocument{
      get{ return _xpsDoc.ReadableDocument; }
    }

    public LongOperationEventHandler               LongOperationEventHandler{
      get{ return _longOperationEventHandler; }
      set{ _longOperationEventHandler = value; }
    }
    public object                                  LongOperationEventSender{
      get{ return _longOperationEventSender; }
      set{ _longOperationEventSender = value; }
    }

    public double UnitToXpsPixel(Unit unit){
      return Document.ConvertUnit(unit, UnitTypeEnum.Pixel, XpsDpi);
    }

    public double RuToXpsPixel(double ru){
      return Document.FromRU(ru, UnitTypeEnum.Pixel, XpsDpi);
    }

    /// <summary>
    /// Refuses to run while the document is generating; the check comes before anything is added to
    /// the package.
    /// </summary>
    public void Commit(){
      if(_c1doc.IsGenerating)
        throw new Exception("Cannot commit while the document is generating.");

      _xpsDoc.AddFixedDocumentSequence();
      _xpsDoc.AddFixedDocument();

      // Outline entries are added before any page is written, starting at level 1. A null or empty
      // outline collection adds nothing.
      if(_c1doc.Outlines != null && _c1doc.Outlines.Count > 0)
        _addOutlineNodes(_c1doc.Outlines, 1);

      // Created anew on each Commit and read by each XpsC1DocPage to learn which fonts and images
      // are new on its page and which an earlier page already added.
      _xpsPagedFonts = new XpsPagedFonts(_c1doc);
      _xpsPagedImages = new XpsPagedImages(_c1doc);

      for(int p=0; p<_c1doc.Pages.Count; p++){
        if(_longOperationEventHandler != null){
          // Progress is the fraction of pages finished before this one: p = 2 of 4 pages reports
          // 0.5. The second argument is false only for the first page.
          double progress = (1.0 * p) / _c1doc.Pages.Count;
          LongOperationEventArgs args = new LongOperationEventArgs(progress, p > 0);
          _longOperationEventHandler(_longOperationEventSender, args);
          // Cancelling stops writing further pages, but the pages already written are still
          // committed into a finished package, and the final 1.0 event is still raised.
          if(args.Cancel)
            break;
        }

        // A fresh page object is made for each page; all state shared across pages is held in this
        // object's dictionaries.
        XpsC1DocPage xc1dp = new XpsC1DocPage(this, p);
        xc1dp.Commit();
      }

      // Closing mirrors the opening order: the fixed document first, then the sequence, then the
      // properties, then the package.
      _xpsDoc.CommitFixedDocument();
      _xpsDoc.CommitFixedDocumentSequence();

      _writePackageProperties();

      _xpsDoc.Commit();

      // complete
      if(_longOperationEventHandler != null){
        // Raised with progress 1.0 whenever a handler is set, including after a cancel.
        _longOperationEventHandler(_longOperationEventSender,
          new LongOperationEventArgs(1.0, false));
      }
    }

    #endregion
    // ***********************************
    #region module's internals

    internal XpsDoc                                XpsDoc{
      get{ return _xpsDoc; }
    }

    internal XpsPagedFonts                         XpsPagedFonts{
      get{ return _xpsPagedFonts; }
    }

    internal XpsPagedImages                        XpsPagedImages{
      get{ return _xpsPagedImages; }
    }

    internal Dictionary<EmbeddedFont, XpsFont>     Fonts{
      get{ return _fonts; }
    }

    internal Dictionary<object, XpsImageInfo>      Images{
      get{ return _images; }
    }

    internal Dictionary<string, string>            AnchorMap{
      get{ return _anchorMap; }
    }

    /// <summary>
    /// Returns the XPS name registered for a C1 anchor and removes the entry, so a second call with
    /// the same name returns null. An unknown name also returns null.
    /// </summary>
    internal string PopAnchor(string c1anchorName){
      if(_anchorMap.ContainsKey(c1anchorName)){
        string retval = _anchorMap[c1anchorName];
        _anchorMap.Remove(c1anchorName);
        return retval;
      }

      return null;
    }

    #endregion
    // **************************

    private C1PrintDocument   _c1doc;
    private XpsDoc            _xpsDoc;

    private XpsPagedFonts     _xpsPagedFonts;
    private XpsPagedImages    _xpsPagedImages;

    /// <summary>
    /// Maps each embedded font to the XPS font added for it. Pages fill it the first time a font is
    /// used and read it when later pages reuse that font.
    /// </summary>
    private Dictionary<EmbeddedFont, XpsFont>
                              _fonts = new Dictionary<EmbeddedFont, XpsFont>();
    /// <summary>
    /// Keyed by the image key from XpsPagedImages, with the same rule: added once, reused by later
    /// pages.
    /// </summary>
    private Dictionary<object, XpsImageInfo>
                              _images = new Dictionary<object, XpsImageInfo>();
    /// <summary>
    /// Maps a C1 anchor name to its normalized XPS name. Pages add entries while scanning anchors
    /// and check it so that no name is registered twice.
    /// </summary>
    private Dictionary<string, string>
                              _anchorMap = new Dictionary<string, string>();

    /// <summary>
    /// Depth-first walk: each node is written before its children, which sit one level deeper. Each
    /// entry points to the index of the page the node's location is on.
    /// </summary>
    private void _addOutlineNodes(OutlineNodeCollection nodes, int level){
      foreach(OutlineNode node in nodes){
        _xpsDoc.AddOutlineEntry(level, node.Caption, node.Location.Page.Index);
        if (node.HasChildren)
          _addOutlineNodes(node.Children, level + 1);
      }
    }

    /// <summary>
    /// Fills the XPS core properties from DocumentInfo first, then lets UserData entries overwrite
    /// them.
    /// </summary>
    private void _writePackageProperties()
    {
      PackageProperties xpsProps = _xpsDoc.WritableDocument.CoreDocumentProperties;

      DocumentInfo c1dcInfo = _c1doc.DocumentInfo;

      // Comment fills both ContentType and Description.
      xpsProps.ContentType = c1dcInfo.Comment;
      xpsProps.Created = c1dcInfo.CreationTime;
      // Author is used when it is non-empty; otherwise Creator is used, even if it is empty too.
      xpsProps.Creator = !string.IsNullOrEmpty(c1dcInfo.Author) ?
        c1dcInfo.Author :
        c1dcInfo.Creator;
      xpsProps.Description = c1dcInfo.Comment;
      // Keywords are joined with single spaces: {"a", "b"} becomes "a b", and an empty array gives
      // an empty string.
      StringBuilder keywords = new StringBuilder();
      for (int i = 0; i < c1dcInfo.Keywords.Length; i++)
      {
        keywords.Append(c1dcInfo.Keywords[i]);
        if (i < c1dcInfo.Keywords.Length - 1)
          keywords.Append(' ');
      }
      xpsProps.Keywords = keywords.ToString();
      xpsProps.LastModifiedBy = c1dcInfo.Operator;
      xpsProps.Modified = c1dcInfo.RevisionTime;
      xpsProps.Subject = c1dcInfo.Subject;
      xpsProps.Title = c1dcInfo.Title;

      // user properties, override values above
      if (c1dcInfo.UserData != null)
      {
        Dictionary<string, string> userData = c1dcInfo.UserData;
        if (userData.ContainsKey("Category"))
          xpsProps.Category = userData["Category"];
        if (userData.ContainsKey("ContentStatus"))
          xpsProps.ContentStatus = userData["ContentStatus"];
        if (userData.ContainsKey("ContentType"))
          xpsProps.ContentType = userData["ContentType"];
        DateTime dateTime;
        // Date entries apply only when they parse under the invariant culture. An unparsable value
        // leaves the earlier setting in place.
        if (userData.ContainsKey("Created") &&
            DateTime.TryParse(userData["Created"], CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
          xpsProps.Created = dateTime;
        if (userData.ContainsKey("Creator"))
          xpsProps.Creator = userData["Creator"];
        if (userData.ContainsKey("Description"))
          xpsProps.Description = userData["Description"];
        if (userData.ContainsKey("Identifier"))
          xpsProps.Identifier = userData["Identifier"];
        if (userData.ContainsKey("Keywords"))
          xpsProps.Keywords = userData["Keywords"];
        if (userData.ContainsKey("Language"))
          xpsProps.Language = userData["Language"];
        if (userData.ContainsKey("LastModifiedBy"))
          xpsProps.LastModifiedBy = userData["LastModifiedBy"];
        if (userData.ContainsKey("LastPrinted") &&
            DateTime.TryParse(userData["LastPrinted"], CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
          xpsProps.LastPrinted = dateTime;
        if (userData.ContainsKey("Modified") &&
            DateTime.TryParse(userData["Modified"], CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
          xpsProps.Modified = dateTime;
        if (userData.ContainsKey("Revision"))
          xpsProps.Revision = userData["Revision"];
        if (userData.ContainsKey("Subject"))
          xpsProps.Subject = userData["Subject"];
        if (userData.ContainsKey("Version"))
          xpsProps.Version = userData["Version"];
        if (userData.ContainsKey("Title"))
          xpsProps.Title = userData["Title"];
      }
    }
  }
}
