/*
 * Holds a document's fonts and finds one by name or by family name together with its bold and
 * italic flags, using a linear scan that returns the first match or null.
 */
namespace C1.FenleVel
{
 public class DocumentFontCollection : OwnedCollection
 {
  internal DocumentFontCollection(ICollectionOwner owner): base(owner)
  {
  }

  internal int Add(DocumentFont documentFont)
  {
   return AddInt(documentFont);
  }

  internal void Remove(DocumentFont documentFont)
  {
   RemoveInt(documentFont);
  }

  public DocumentFont FindByName(string fontName, bool bold, bool italic)
  {
   for (int i = 0; i < Count; i++)
   {
    // String == is ordinal and case-sensitive, and FontName is never null, so a null fontName
    // finds nothing.
    if (this[i].FontName == fontName && this[i].Bold == bold && this[i].Italic == italic)
    {
     return this[i];
    }
   }
   return null;
  }

  public DocumentFont FindByFamilyName(string familyName, bool bold, bool italic)
  {
   for (int i = 0; i < Count; i++)
   {
    if (this[i].FontFamilyName == familyName && this[i].Bold == bold && this[i].Italic == italic)
    {
     return this[i];
    }
   }
   return null;
  }

  public new DocumentFont this[int index]
  {
   get
   {
    return (DocumentFont)InnerList[index];
   }
  }
 }
}
