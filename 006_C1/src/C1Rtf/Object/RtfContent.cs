/*
 * Turns RTF elements into content objects and holds them. The static Read overloads hand one
 * element to ReadContent, which returns a finished object, RtfEmpty when the element was already
 * placed, or null when it is not content. Callers that loop carry a paragraph content between
 * calls, so text and inline items join the current paragraph, while block items are added to the
 * content and change or clear that paragraph. RtfInnerContent is the concrete collection,
 * accepting only IContent items.
 */
using System;
using System.Collections;
using System.Xml;

namespace C1.C1Rtf.Object
{
	internal abstract class RtfContent : RtfCollection, IRtfContent, IEnumerable
	{
		internal RtfContent(RtfObject owner)
			: base(owner)
		{
		}
	
#region ** reader

		internal override void Read(RtfReader reader)
		{
		}
		
		internal override void Write(RtfWriter writer)
		{
			foreach (RtfObject elem in this)
			{
				// Empty items are left out of the output.
				if (elem.IsEmpty)
				{
					continue;
				}

				elem.Write(writer);
			}
		}

		internal override void Read(XmlReader reader)
		{
		}

		internal override void Write(XmlWriter writer)
		{
			foreach (RtfObject elem in this)
			{
				if (elem.IsEmpty)
				{
					continue;
				}

				elem.Write(writer);
			}			
		}

		internal static bool Read(RtfReader reader, IRtfContent content, ref RtfParagraphContent paragraphContent)
		{
			RtfObject obj = ReadContent(reader, content, ref paragraphContent);
			
			// False tells the caller the element is not content, so it can handle it itself.
			if (obj == null)
			{
				return false;
			}

			// RtfEmpty means ReadContent already placed the result.
			if (!(obj is RtfEmpty))
			{
				// Inline items join the open paragraph; anything else is added to the content and
				// sets the open paragraph to its own, or to none.
				if (paragraphContent != null && obj is IParagraphContent)
				{
					paragraphContent.Add(obj);
				}
				else
				{
					paragraphContent = null;
					content.Add(obj);

					if (obj is RtfParagraph)
					{
						paragraphContent = ((RtfParagraph)obj).Content;
					}

					// After list text, following inline items go into the list text's paragraph.
					if (obj is RtfListText)
					{
						paragraphContent = ((RtfListText)obj).Paragraph.Content;
					}
				}
			}
			return true;
		}
		
		internal static RtfObject Read(RtfReader reader, IRtfContent content)
		{
			// No paragraph is carried in, so each call starts without an open paragraph.
			RtfParagraphContent paragraphContent = null;
			RtfObject obj = ReadContent(reader, content, ref paragraphContent);
			return obj;
		}
		
		private static RtfObject ReadContent(RtfReader reader, IRtfContent content, ref RtfParagraphContent paragraphContent)
		{
			RtfObject obj = content as RtfObject;

			// When the target is a paragraph or hyperlink, text goes straight into its content.
			if (paragraphContent == null)
			{
				if (content is RtfParagraph)
				{
					paragraphContent = ((RtfParagraph)content).Content;
				}
				else if (content is RtfHyperlink)
				{
					paragraphContent = ((RtfHyperlink)content).Content;
				}
			}

			if (reader.IsTextContent)
			{
				if (paragraphContent == null)
				{
					RtfParagraph paragraph = new RtfParagraph(obj);
					// A paragraph started by text takes the document's current alignment; the one
					// started by par does not.
					paragraph.Alignment = obj.Document.CurrentAlignment;

					paragraphContent = paragraph.Content;
					content.Add(paragraph);
				}

				RtfString str = new RtfString(paragraphContent);
				str.Read(reader);
				
				// Empty strings are not added.
				if (str.Text.Length > 0)
				{
					paragraphContent.Add(str);
				}

				return new RtfEmpty();
			}
			else
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NameAttribute:
					{
						switch (reader.Name)
						{
							case "line":
							{
								return new RtfLineBreak(obj);
							}
							case "column":
							{
								return new RtfColumnBreak(obj);
							}
							case "page":
							{
								return new RtfPageBreak(obj);
							}
							case "pict":
							{
								RtfPicture picture = new RtfPicture(obj);
								picture.Read(reader);
								return picture;
							}
							case "shppict":
							{
								RtfPictureShape picture = new RtfPictureShape(obj);
								picture.Read(reader);
								return picture;
							}
							// The fallback copy written beside a shppict group is skipped, as the
							// shape picture has already been read.
							case "nonshppict":
							{
								GroupIgnore(reader);
								return new RtfEmpty();
							}
							case "listtext":
							{
								RtfListText listText = new RtfListText(obj);
								listText.Read(reader);
								return listText;
							}
							case "pard":
							{
								RtfParagraph paragraph = new RtfParagraph(obj);
								reader.Document.CurrentReset();
								paragraph.Read(reader);

								return paragraph;
							}
							case "par":
							{
								if (paragraphContent == null)
								{
									RtfParagraph paragraph = new RtfParagraph(obj);
									paragraphContent = paragraph.Content;
									content.Add(paragraph);
								}

								// par appends an empty RtfString to the paragraph content and
								// keeps it open.
								RtfString str = new RtfString(paragraphContent);
								paragraphContent.Add(str);
								return new RtfEmpty();								
							}
							case "bkmkstart":
							{
								RtfBookmarkStart res = new RtfBookmarkStart(obj);

								res.Read(reader);

								// A bookmark start is also listed in the main section's bookmarks.
								obj.Document.MainSection.Bookmarks.Add(res);
							
								return res;
							}
							case "bkmkend":
							{
								RtfBookmarkEnd res = new RtfBookmarkEnd(obj);
								res.Read(reader);
								return res;
							}
							case "field":
							{
								return RtfField.ReadField(reader, obj);
							}
							case "trowd":
							{
								RtfTable table = new RtfTable(obj);
								table.Read(reader);
								return table;
							}
						}
					}
					break;
				}	
			}
			return null;
		}
		
		internal static void GroupIgnore(RtfReader reader)
		{
			// Stops at the first closed group after which the depth is below its value here; inner
			// groups that close at this depth or deeper are read past.
			int level = reader.Depth;
			
			while(reader.Read())
			{
				if (reader.ElementType == RtfElementType.OrdinaryGroup ||
					reader.ElementType == RtfElementType.SpecificGroup)
				{
					RtfGroupElement group = (RtfGroupElement)reader.Element;

					if (level > reader.Depth && group.Closed)
					{
						break;
					}
				}
			}
		}
#endregion
	}

	internal class RtfInnerContent : RtfContent
	{
		internal RtfInnerContent(RtfObject owner)
			: base(owner)
		{
		}

		public bool IsParagraph
		{
			get
			{
				// True for an empty collection.
				foreach (RtfObject obj in this)
				{
					if (!(obj is IParagraphContent) && !(obj is RtfParagraph))
					{
						return false;
					}
				}

				return true;
			}
		}

		public void CopyTo(RtfParagraph paragraph)
		{
			foreach (RtfObject obj in this)
			{
				if ((obj is IParagraphContent) || (obj is RtfParagraph))
				{
					paragraph.Add(obj);
				}
				else
				{
					// Items copied before the first unsuitable one stay in the paragraph.
					throw new FormatException("Not IParagraphContent object.");
				}
			}
		}

		public void CopyTo(IRtfContent content)
		{
			foreach (RtfObject obj in this)
			{
				content.Add(obj);
			}
		}

		internal IContent GetNext(IContent content)
		{
			int pos = List.IndexOf((RtfObject)content);
			// Null when the item is last or not in the collection.
			if (pos != -1 && pos + 1 < List.Count)
			{
				return (IContent)List[pos+1];
			}
			return null;
		}

		internal override RtfCollection Clone(RtfObject owner)
		{
			RtfInnerContent res = new RtfInnerContent(owner);

			for (int k = 0; k < Count; k++)
			{
				// Each item is cloned, so the copy shares no items with this collection.
				RtfObject obj = this[k].Clone();
				res.Add(obj);
			}

			return res;
		}

		internal override bool OnValidate(RtfObject value)
		{			
			if (!(value is IContent))
			{
				throw new ArgumentException("Collection for only content's objects.");
			}

			return base.OnValidate(value);
		}
	}
}
