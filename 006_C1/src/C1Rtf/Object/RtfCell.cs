/*
 * Models one table cell: its content, its own width, its right edge, paddings, text flow and merge
 * span, and it reads and writes both the cell's definition control words and its content. Read
 * consumes the definition until cellx (the right edge) or a row word, while ReadContent consumes
 * paragraphs, fields, bookmarks and nested tables until cell or nestcell. In a merge, the top-left
 * cell keeps the span in _rows and _cols, and each covered cell points back to it through _merged
 * and reports zero width and height. Before writing, BeforeWrite copies the spanning cell's
 * borders and filling into the covered cells; then Write emits the definition and WriteContent
 * emits the content, for visible cells only.
 */
using System;
using System.Drawing;
using System.Xml;

namespace C1.C1Rtf.Object
{
	internal class RtfCell : RtfTableObject
	{		
#region ** fields

		/// <summary>
		/// Only the FixedWidth bit is used; the Width setter sets it and WriteInternal-style
		/// setters (WidthInternal) leave it alone.
		/// </summary>
		private CellTypeFlags	_flags;
		/// <summary>
		/// Created lazily by Content; null until first asked for, and WriteContent and BeforeWrite
		/// skip it while null.
		/// </summary>
		private RtfInnerContent	_store;

		/// <summary>
		/// The cell's own width in points, not counting the cells it spans; Reset sets it to 112.
		/// </summary>
		private float			_width;
		/// <summary>
		/// Right edge in points; -1 (set by Reset) means not yet known, which makes Right ask the
		/// row to calculate it.
		/// </summary>
		private float			_right;

		private float			_cellLeftPadding;
		private float			_cellTopPadding;
		private float			_cellRightPadding;
		private float			_cellBottomPadding;

		private RtfTextFlowEnum		_textFlow;

		/// <summary>
		/// Span of this cell when it is the top-left cell of a merge; 1 by 1 means not merged.
		/// </summary>
		private int				_rows;
		private int				_cols;
		
		/// <summary>
		/// The spanning cell that covers this one; null means this cell is visible and owns its own
		/// content.
		/// </summary>
		private RtfCell			_merged;
		/// <summary>
		/// Merge kind as read from the cell's RTF merge words; SetMerged and MergeAdd set it back
		/// to None.
		/// </summary>
		private	RtfMergeCellEnum	_readMerge;
		#endregion

		internal RtfCell(RtfCellCollection collection)
			: base(collection)
		{
		}

#region ** properties

		public int Index
		{
			// Linear search through the row's cells on every call.
			get { return Row.Cells.IndexOf(this); }
		}

		public RtfInnerContent Content
		{
			get
			{
				if (_store == null)
				{
					_store = new RtfInnerContent(this);
				}

				return _store;
			}
		}

		public float Height
		{
			get
			{
				// Covered cells take no space; the spanning cell's height includes theirs.
				if (_merged != null)
				{
					return 0F;
				}

				float res = Row.Height;

				// Adds each further spanned row with its cell spacing, e.g. _rows = 2, own row 10,
				// next row 12 with top and bottom spacing 1 each: 10 + 1 + 12 + 1 = 24. The span
				// must not reach past the table's last row.
				if (_rows > 1)
				{
					int index = Row.Index;
					RtfTable table = Table;

					for (int k = 1; k < _rows; k++)				
					{
						RtfRow row1 = table.Rows[index + k];
						res += row1.TopCellSpacing;
						res += row1.Height;
						res += row1.BottomCellSpacing;
					}
				}
	
				return res;
			}
		}

		public float Width
		{
			get
			{
				if (_merged != null)
				{
					return 0;
				}

				// For a span, adds each following cell's own width and the row's spacing, e.g.
				// _cols = 2, widths 50 and 60, left spacing 2, right spacing 3: 50 + 2 + 60 + 3 =
				// 115.
				if (_cols <= 1)
				{
					return _width;
				}

				RtfRow row = Row;
				int index = Index;

				float res = _width;
				
				for (int k = 1; k < _cols; k++)
				{
					RtfCell cell = row.Cells[index + k];

					res += row.LeftCellSpacing;
					res += cell._width;
					res += row.RightCellSpacing;
				}
				
				return res;
			}
			set
			{
				// Setting through this property marks the width as fixed (see IsFixedWidth);
				// WidthInternal sets it without the mark.
				_flags |= CellTypeFlags.FixedWidth;
				_width = value;
			}
		}

		public float Right
		{
			get
			{
				// A negative edge is filled in by Row.Calculate; with no document it stays
				// negative.
				if (_right < 0)
				{
					C1RtfDocument document = Document;
					if (document != null)
					{
						Row.Calculate(document);
					}
				}
				
				return _right;
			}
		}

		public float LeftPadding
		{
			get { return _cellLeftPadding; }
			set { _cellLeftPadding = value; }
		}

		public float TopPadding
		{
			get { return _cellTopPadding; }
			set { _cellTopPadding = value; }
		}

		public float RightPadding
		{
			get { return _cellRightPadding; }
			set { _cellRightPadding = value; }
		}

		public float BottomPadding
		{
			get { return _cellBottomPadding; }
			set { _cellBottomPadding = value; }
		}

		public RtfTextFlowEnum TextFlow
		{
			get { return _textFlow; }
			set { _textFlow = value; }
		}

		public RtfMergeCellEnum Merge
		{
			get
			{
				// A visible cell's kind comes from its own span, both directions taking precedence
				// over one.
				if (_merged == null)
				{
					if (_rows > 1 && _cols > 1)
					{
						return RtfMergeCellEnum.BothFirst;
					}
					
					if (_cols > 1)
					{
						return RtfMergeCellEnum.HorizontalFirst;
					}

					if (_rows > 1)
					{
						return RtfMergeCellEnum.VerticalFirst;
					}

					return RtfMergeCellEnum.None;
				}

				// A covered cell's kind comes from the span of the cell covering it; a covering
				// cell with a 1 by 1 span is an inconsistent state and raises FormatException.
				if (_merged._rows > 1 && _merged._cols > 1)
				{
					return RtfMergeCellEnum.BothPrevious;
				}
					
				if (_merged._cols > 1)
				{
					return RtfMergeCellEnum.HorizontalPrevious;
				}

				if (_merged._rows > 1)
				{
					return RtfMergeCellEnum.VerticalPrevious;
				}

				throw new FormatException("Incorrect merged cell.");
			}
		}

		public RtfCell MergedCell
		{
			get { return _merged; }
		}

		public bool IsVisible
		{
			get { return _merged == null; }
		}

		public bool IsMerged
		{
			get { return _rows > 1 || _cols > 1; }
		}

		public int MergedRows
		{
			get { return _rows; }
		}

		public int MergedColumns
		{
			get { return _cols; }
		}

#endregion

#region ** private

		internal RtfRow Row
		{
			// A cell sits in its row's cell collection, so the row is the owner of that
			// collection.
			get { return Owner.Owner as RtfRow; }
		}

		internal RtfTable Table
		{
			get
			{
				if (Row == null)
				{
					return null;
				}

				// The same step one level up: the row's collection is owned by the table; null
				// when the cell has no row.
				return Row.Owner.Owner as RtfTable;
			}
		}

		internal bool IsFixedWidth
		{
			get { return (_flags & CellTypeFlags.FixedWidth) != 0; }
		}

		internal float WidthInternal
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}

		internal float RightInternal
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
			}
		}

		internal RtfMergeCellEnum ReadMerge
		{
			get { return _readMerge; }
		}
#endregion

#region ** public function

		/// <summary>
		/// Returns false for a covered cell. Cells covered by the old span are released first, then
		/// every cell in the new span is covered; rows = cols = 1 therefore unmerges. The whole
		/// span must lie inside the table, since Table[row, col] is used for every cell, e.g. a 2
		/// by 2 merge at (1, 1) covers (1, 2) as right, (2, 1) as bottom and (2, 2) as both.
		/// </summary>
		public bool SetMerged(int rows, int cols)
		{
			if (!IsVisible)
			{
				return false;
			}

			int row = Row.Index;
			int col = Index;

			if (IsMerged)
			{
				for (int i = 0; i < _rows; i++)
				for (int k = 0; k < _cols; k++)
				{
					if (i == 0 && k == 0)
					{
						continue;
					}

					MergeDelete(Table[row + i, col + k]);
				}
			}

			for(int i = 0; i < rows; i++)
			for(int k = 0; k < cols; k++)
			{
				if (i == 0 && k == 0)
				{
					continue;
				}

				MergeAdd(Table[row + i, col + k], k > 0, i > 0);				
			}
			
			_readMerge = RtfMergeCellEnum.None;
			_rows = rows;
			_cols = cols;

			return true;
		}

		/// <summary>
		/// A covered cell in a later column passes a non-zero right border to this cell, and one in
		/// a later row passes its bottom border; cells are visited row by row, so the last such
		/// cell wins.
		/// </summary>
		private void MergeAdd(RtfCell cell, bool right, bool bottom)
		{
			if (right && cell.RightBorderWidth > 0)
			{
				RightBorderStyle = cell.RightBorderStyle;
				RightBorderWidth = cell.RightBorderWidth;
				RightBorderColor = cell.RightBorderColor;
			}

			if (bottom && cell.BottomBorderWidth > 0)
			{
				BottomBorderStyle = cell.BottomBorderStyle;
				BottomBorderWidth = cell.BottomBorderWidth;
				BottomBorderColor = cell.BottomBorderColor;
			}

			// Cells below this one take its own width so the column edges of the merge line up.
			if (bottom)
			{
				cell.WidthInternal = _width;
			}

			RtfTable table = Table;

			// Content is moved only when the table asks for content merging; otherwise the covered
			// cell keeps it, but WriteContent skips it.
			if (table != null && table.IsContentMerge)
			{
				foreach (RtfObject obj in cell.Content)
				{
					// Content creates the store when needed. A line break separates content taken
					// from different cells.
					if (Content.Count > 0)
					{
						Content.Add(new RtfLineBreak());
					}
					Content.Add(obj);
				}
			}

			cell._readMerge = RtfMergeCellEnum.None;
			cell._merged = this;
		}

		private void MergeDelete(RtfCell cell)
		{
			// Only the link is cleared; borders and content taken by MergeAdd stay in this cell.
			cell._merged = null;
		}

		internal float GetCalculatedWidth()
		{
			int index = Index;
			RtfRow row = Row;
			// The left edge is the row's left padding for the first cell, else the previous cell's
			// right edge. E.g. previous right 100, own right 160, spacing 2 and 3, borders 1 and
			// 1: 60 - 2 - 1 - 1 - 3 = 53.
			float left = (index == 0) ? row.LeftCellPadding : row.Cells[index - 1]._right;
			float res =  _right - left;
			res -= row.LeftCellSpacing;
			res -= LeftBorderWidth;
			res -= RightBorderWidth;
			res -= row.RightCellSpacing;
			return res;
		}

#endregion

#region ** reader

		internal void ReadContent(RtfReader reader)
		{
			// Set when the current element begins paragraph text; the element is pushed back with
			// Repeat so paragraph.Read sees it first.
			bool access;
			// The paragraph a field was added to: the text after the field goes on in it.
			RtfParagraph open = null;

			do
			{
				access = false;

				switch (reader.ElementType)
				{
					case RtfElementType.TextAttribute:
					{
						// Empty text is skipped rather than starting an empty paragraph.
						if (reader.Value != "")
						{
							reader.Repeat();
							access = true;
						}
					}
					break;

					case RtfElementType.NameAttribute:
					{
						switch (reader.Name)
						{
							case "row":
							case "trowd":
							case "nesttableprops":
							{
								// Row words belong to the caller; they are pushed back and reading
								// stops without counting a cell.
								reader.Repeat();
								return;
							}

							case "cell":
							case "nestcell":
							{
								if (Row != null)
								{
									// Each cell end is counted on the row, then the cell's content
									// reading stops.
									Row.CompleteCells = Row.CompleteCells + 1;
								}
								
								return;
							}

							case "pard":
							{
								// pard resets the document's current formatting and closes the
								// paragraph left open by a field, so the next text starts a new
								// paragraph.
								Document.CurrentReset();
								access = true;
								open = null;
							}
							break;

							// A field (a link, a page number) stands in the paragraph it is read in,
							// as in a section.
							case "field":
							{
								// The last item is reused only when it is a paragraph; otherwise a
								// new one is added to hold the field.
								open = (Content.Count > 0 ? Content[Content.Count - 1] : null) as RtfParagraph;
								if (open == null)
								{
									open = new RtfParagraph(this);
									Content.Add(open);
								}
								RtfField field = RtfField.ReadField(reader, open);
								if (field != null)
									open.Add(field);
							}
							break;

							// A bookmark before the cell's first paragraph stands in the cell, as
							// it does in a section.
							case "bkmkstart":
							{
								RtfBookmarkStart bookmark = new RtfBookmarkStart(this);
								bookmark.Read(reader);
								Document.MainSection.Bookmarks.Add(bookmark);
								Content.Add(bookmark);
							}
							break;

							case "bkmkend":
							{
								RtfBookmarkEnd bookmark = new RtfBookmarkEnd(this);
								bookmark.Read(reader);
								Content.Add(bookmark);
							}
							break;

							default:
							{
								reader.Repeat();
								access = true;
							}
							break;
						}
					}
					break;

					case RtfElementType.NumberAttribute:
					{
						reader.Repeat();
						access = true;
					}
					break;

					case RtfElementType.NewLine:
						break;

					case RtfElementType.OrdinaryGroup:
						break;

					case RtfElementType.SpecificGroup:
						break;

					default:
					{
						// Any other element is handed to RtfInnerDocument.RtfFormat.
						RtfInnerDocument.RtfFormat(reader);
					}
					break;
				}

				if (access)
				{	
					// Saved so the reader can be rewound if this text turns out to belong to a
					// nested table.
					int pos = reader.Position;

					RtfParagraph paragraph = open ?? new RtfParagraph(this);
					paragraph.Read(reader);

					int level = Table.NestedLevel;
					// A paragraph deeper than this cell's table is read again, from the saved
					// position, as a nested table, and the paragraph just read is dropped.
					if (paragraph.TableLevel > level)
					{
						reader.SetPosition(pos);
						RtfTable table = new RtfTable(Content);
						table.NestedRead(reader);
						Content.Add(table);
					}
					else if (paragraph != open)
					{
						Content.Add(paragraph);
					}
				}
			}
			while (reader.Read());
		}

		internal void WriteContent(RtfWriter writer)
		{
			// Covered cells write no content but still write a cell terminator, so the row keeps
			// one terminator per cell.
			if (_store != null && _merged == null)
			{
				_store.Write(writer);
			}

			// nestcell is written when CellOwner is set, cell otherwise.
			if (CellOwner != null)
			{
				writer.WriteName("nestcell");
			}
			else
			{
				writer.WriteName("cell");
			}
		}
		
		/// <summary>
		/// Returns true when the element was one of the cell words handled here, so Read only
		/// passes unknown words on.
		/// </summary>
		internal bool ReadAttribute(RtfReader reader)
		{
			if (ReadFilling(reader, "cl"))
			{
				return true;
			}

			if (ReadPattern(reader, "cl"))
			{
				return true;
			}

            if (reader.Element is RtfNumberElement)
            {
                RtfNumberElement elem = reader.Element as RtfNumberElement;
				switch (reader.Name)
				{
					// Unit words for width and paddings are consumed without being stored; values
					// are always read as twips.
					case "clftsWidth":						
					case "clpadfl":
					case "clpadft":
					case "clpadfr":
					case "clpadfb":
                    {
                        return true;
                    }
                    case "clwWidth":
                        // Twips divided by 20 gives points, e.g. 2880 becomes 144.
                        _width = elem.Number / 20f;
                        return true;
                    // The cell's pattern color word is consumed without being stored.
                    case "clcbpat":
                        return true;
                    case "clpadl":
                        _cellLeftPadding = elem.Number / 20f;
                        return true;
                    case "clpadt":
                        _cellTopPadding = elem.Number / 20f;
                        return true;
                    case "clpadr":
                        _cellRightPadding = elem.Number / 20f;
                        return true;
                    case "clpadb":
                        _cellBottomPadding = elem.Number / 20f;
                        return true;
                }
		    }
		    else if (reader.Element is RtfNameElement)
		    {
				switch (reader.Name)
				{
					// Merge words only record _readMerge; the span itself is set later through
					// SetMerged.
					case "clmgf":
					{
						_readMerge = RtfMergeCellEnum.HorizontalFirst;
						return true;
					}
					case "clvmgf":
					{
						_readMerge = RtfMergeCellEnum.VerticalFirst;
						return true;
					}
					case "clmrg":
					{
						_readMerge = RtfMergeCellEnum.HorizontalPrevious;
						return true;
					}
					case "clvmrg":
					{
						_readMerge = RtfMergeCellEnum.VerticalPrevious;
						return true;
					}
					case "clvertalt":
					{
						// The vertical words change only the vertical part and keep the horizontal
						// one, e.g. MiddleCenter with clvertalb becomes BottomCenter; a value
						// already at that position is left unchanged.
						switch (Alignment)
						{
							case ContentAlignment.MiddleLeft:
							case ContentAlignment.BottomLeft:
							{
								Alignment = ContentAlignment.TopLeft;
							}
							break;

							case ContentAlignment.MiddleCenter:
							case ContentAlignment.BottomCenter:
							{
								Alignment = ContentAlignment.TopCenter;
							}
							break;

							case ContentAlignment.MiddleRight:
							case ContentAlignment.BottomRight:
							{
								Alignment = ContentAlignment.TopRight;
							}
							break;
						}
						
						return true;
					}
					case "clvertalc":
					{
						switch (Alignment)
						{
							case ContentAlignment.TopLeft:
							case ContentAlignment.BottomLeft:
							{
								Alignment = ContentAlignment.MiddleLeft;
							}
							break;

							case ContentAlignment.TopCenter:
							case ContentAlignment.BottomCenter:
							{
								Alignment = ContentAlignment.MiddleCenter;
							}
							break;

							case ContentAlignment.TopRight:
							case ContentAlignment.BottomRight:
							{
								Alignment = ContentAlignment.MiddleRight;
							}
							break;
						}
						return true;
					}
					case "clvertalb":
					{
						switch (Alignment)
						{
							case ContentAlignment.TopLeft:
							case ContentAlignment.MiddleLeft:
							{
								Alignment = ContentAlignment.BottomLeft;
							}
							break;

							case ContentAlignment.TopCenter:
							case ContentAlignment.MiddleCenter:
							{
								Alignment = ContentAlignment.BottomCenter;
							}
							break;

							case ContentAlignment.TopRight:
							case ContentAlignment.MiddleRight:
							{
								Alignment = ContentAlignment.BottomRight;
							}
							break;
						}
						return true;
					}
					case "cltxlrtb":
					{
						TextFlow = RtfTextFlowEnum.LeftToRight;
						return true;
					}
					case "cltxbtlr":
					{
						TextFlow = RtfTextFlowEnum.BottomToTop;
						return true;
					}
					case "cltxtbrl":
					{
						TextFlow = RtfTextFlowEnum.TopToBottom;
						return true;
					}
				    case "clshdrawnil":
				        return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Reads one cell definition: cellx sets the right edge and ends it, and a row word ends it
		/// without setting the edge.
		/// </summary>
		internal override void Read(RtfReader reader)
		{
			do
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NameAttribute:
					{
						switch (reader.Name)
						{
							// brdrnone is consumed here and has no effect on the cell.
							case "brdrnone":
							{
							}
							break;

							case "clbrdrt":
							case "clbrdrl":
							case "clbrdrr":
							case "clbrdrb":
							{
								// The border word's name picks which side ReadBorder fills.
								ReadBorder(reader, reader.Name);
							}
							break;

							case "nestrow":
							case "row":
							{
								return;
							}

							default:
							{
								if (!ReadAttribute(reader))
								{
									RtfInnerDocument.RtfFormat(reader);
								}
							}
							break;
						}
					}
					break;

					case RtfElementType.NumberAttribute:
					{
						RtfNumberElement number = (RtfNumberElement)reader.Element;

						string str = reader.Name;

						if (str != null)
						{
							if (str == "cellx")
							{
								_right = number.Number / 20f;

								return;
							}		
						}

						if (!ReadAttribute(reader))
						{
							RtfInnerDocument.RtfFormat(reader);
						}
					}
					break;

					case RtfElementType.NewLine:
						break;

					case RtfElementType.OrdinaryGroup:
						break;

					case RtfElementType.SpecificGroup:
						break;

					case RtfElementType.TextAttribute:
						break;

					default:
					{
						RtfInnerDocument.RtfFormat(reader);
					}
					break;
				}
			}
			while(reader.Read());
		}		
#endregion

#region ** writer

		internal override void Write(RtfWriter writer)
		{
			// A merge in both directions is written with the vertical word only.
			RtfMergeCellEnum merge = Merge;
			switch (merge)
			{
				case RtfMergeCellEnum.HorizontalFirst:
				{
					writer.WriteName("clmgf");
				}
				break;

				case RtfMergeCellEnum.VerticalFirst:
				case RtfMergeCellEnum.BothFirst:
				{
					writer.WriteName("clvmgf");
				}
				break;

				case RtfMergeCellEnum.HorizontalPrevious:
				{
					writer.WriteName("clmrg");
				}
				break;

				case RtfMergeCellEnum.VerticalPrevious:
				case RtfMergeCellEnum.BothPrevious:
				{
					writer.WriteName("clvmrg");
				}
				break;			
			}
			
			// Only the vertical part of the alignment is written; the horizontal part is not part
			// of the cell definition.
			ContentAlignment ver = Alignment;
			
			switch (ver)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
				{
					writer.WriteName("clvertalt");
				}
				break;

				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
				{
					writer.WriteName("clvertalc");
				}
				break;

				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
				{
					writer.WriteName("clvertalb");
				}
				break;
			}
		
			WriteBorder(writer, "clbrdrt");
			WriteBorder(writer, "clbrdrl");
			WriteBorder(writer, "clbrdrr");
			WriteBorder(writer, "clbrdrb");

			WriteFilling(writer, "cl");
			WritePattern(writer, "cl");

			switch (TextFlow)
			{
				case RtfTextFlowEnum.LeftToRight:
				{
					writer.WriteName("cltxlrtb");
				}
				break;

				case RtfTextFlowEnum.BottomToTop:
				{
					writer.WriteName("cltxbtlr");
				}
				break;

				case RtfTextFlowEnum.TopToBottom:
				{
					writer.WriteName("cltxtbrl");
				}
				break;
			}

			writer.WriteNumber("clftsWidth", 3);
			// A negative own width is written as -1; otherwise the spanned Width is written, so a
			// merge's full width reaches the file.
			writer.WriteNumber("clwWidth", (_width >= 0) ? Width : -1);  

			// Paddings are written all together, and only when at least one of them is positive.
			if (_cellLeftPadding > 0 || _cellTopPadding > 0 ||
				_cellRightPadding > 0 || _cellBottomPadding > 0)
			{
				writer.WriteNumber("clpadl", _cellLeftPadding);  
				writer.WriteNumber("clpadt", _cellTopPadding);  
				writer.WriteNumber("clpadr", _cellRightPadding);  
				writer.WriteNumber("clpadb", _cellBottomPadding);  

				writer.WriteNumber("clpadfl", 3);  
				writer.WriteNumber("clpadft", 3);  
				writer.WriteNumber("clpadfr", 3);  
				writer.WriteNumber("clpadfb", 3);  
			}

			// cellx ends the definition, so it comes after every other cell word.
			writer.WriteNumber("cellx", _right);             
			writer.WriteSpace();
		}	

		internal override void Read(XmlReader reader)
		{
		} 

		internal override void Write(XmlWriter writer)
		{
		} 
#endregion

		public override Color ForeFilling
		{
			get
			{
				// The cell's own color wins, then the row's, then the table's; Transparent means
				// unset at each level.
				if (base.ForeFilling != Color.Transparent)
				{
					return base.ForeFilling;
				}

				if (Row.ForeFilling != Color.Transparent)
				{
					return Row.ForeFilling;
				}

				if (Table.ForeFilling != Color.Transparent)
				{
					return Table.ForeFilling;
				}

				return Color.Transparent;
			}
			set
			{
				// Only the cell's own value is set, so the getter can still fall back to the row
				// or the table.
				base.ForeFilling = value;
			}
		}

		public override Color BackFilling
		{
			get
			{
				if (base.BackFilling != Color.Transparent)
				{
					return base.BackFilling;
				}

				if (Row.BackFilling != Color.Transparent)
				{
					return Row.BackFilling;
				}

				if (Table.BackFilling != Color.Transparent)
				{
					return Table.BackFilling;
				}

				return Color.Transparent;
			}
			set
			{
				base.BackFilling = value;
			}
		}

		public override RtfPatternTypeEnum Pattern
		{
			get
			{
				// Same fallback as the fillings, with Automatic meaning unset.
				if (base.Pattern != RtfPatternTypeEnum.Automatic)
				{
					return base.Pattern;
				}

				if (Row.Pattern != RtfPatternTypeEnum.Automatic)
				{
					return Row.Pattern;
				}

				if (Table.Pattern != RtfPatternTypeEnum.Automatic)
				{
					return Table.Pattern;
				}

				return RtfPatternTypeEnum.Automatic;
			}
			set
			{
				base.Pattern = value;
			}
		}

		internal override void Reset()
		{
			base.Reset();
			
			_textFlow = RtfTextFlowEnum.LeftToRight;
			_readMerge = RtfMergeCellEnum.None;
			_rows = _cols = 1;
			_width = 112f;
			// -1 marks the right edge as not yet calculated (see Right).
			_right = -1;
		}

		internal override void BeforeWrite(C1RtfDocument document)
		{
			// Covered cells get the spanning cell's borders and resolved fill, including any fill
			// inherited from the row or the table, so the merged area is written with one
			// appearance.
			if (IsMerged)
			{
				int row = Row.Index;
				int col = Index;

				for (int i = 0; i < _rows; i++)
				for (int k = 0; k < _cols; k++)
				{
					if (i == 0 && k == 0)
					{
						continue;
					}

					RtfCell cell = Table[row + i, col + k];

					cell.LeftBorderColor = LeftBorderColor;
					cell.LeftBorderStyle = LeftBorderStyle;
					cell.LeftBorderWidth = LeftBorderWidth;

					cell.TopBorderColor = TopBorderColor;
					cell.TopBorderStyle = TopBorderStyle;
					cell.TopBorderWidth = TopBorderWidth;

					cell.RightBorderColor = RightBorderColor;
					cell.RightBorderStyle = RightBorderStyle;
					cell.RightBorderWidth = RightBorderWidth;

					cell.BottomBorderColor = BottomBorderColor;
					cell.BottomBorderStyle = BottomBorderStyle;
					cell.BottomBorderWidth = BottomBorderWidth;

					cell.ForeFilling = ForeFilling;
					cell.BackFilling = BackFilling;
					cell.Pattern = Pattern;
				}
			}

			// Content goes next, then the base class, after the covered cells have been updated.
			if (_store != null)
			{
				_store.BeforeWrite(document);
			}

			base.BeforeWrite(document);
		}
#region ** flags
		[Flags]
		private enum CellTypeFlags : byte
		{
			FixedWidth		= 0x01
		}
#endregion
	}
}
