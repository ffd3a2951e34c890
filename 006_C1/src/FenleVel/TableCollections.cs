/*
 * Defines a table's row and column collections and its cells. TableRowCollection and
 * TableColCollection share one TableVectorCollection base; each turns a row or column ordinal into
 * the matching axis of the cell grid, so the same code can insert, delete and measure along either
 * axis. TableCell holds a cell's position, spans, content object and styles. It resolves inherited
 * style values through the table's groups, rows and columns. TableCellCollection keeps cells in
 * row-then-column order, creates them on demand, and tracks MaxCol/MaxRow, which
 * BuildVisibleCellsList needs to size its occupancy grid.
 */
using System;
using System.ComponentModel;
using C1.FenleVel;

namespace C1.FenleVel
{
	/// <summary>
	/// Maps row operations onto the row axis of Cells and UserGroups. The column arguments are
	/// passed as 0 and 0, so columns stay untouched.
	/// </summary>
	public class TableRowCollection : TableVectorCollection
	{
		internal TableRowCollection()
		{
		}

		internal TableRowCollection(RenderTable owner)
			: base(owner)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void DeleteCells(int ordinal, int count)
		{
			// Arguments are (col, colCount, row, rowCount), so this removes count rows starting at
			// ordinal.
			Cells.Delete(0, 0, ordinal, count);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void DeleteUserCellGroups(int ordinal, int count)
		{
			UserGroups.Delete(0, 0, ordinal, count);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override int GetMaxCell()
		{
			// Height is MaxRow + 1, the number of rows the cells reach after overlapped cells are
			// discarded.
			return Cells.GetRightBottomBounds().Height;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override int GetMaxUserCellGroup()
		{
			return UserGroups.GetRightBottomBounds().Height;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override TableVector CreateVector(int ordinal)
		{
			return new TableRow(this, ordinal);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InsertCells(int ordinal, int count)
		{
			// With colCount 0 every cell passes the column test in Insert but shifts by 0, so only
			// rows move.
			Cells.Insert(0, 0, ordinal, count);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InsertUserCellGroups(int ordinal, int count)
		{
			UserGroups.Insert(0, 0, ordinal, count);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override TableSizingModeEnum GetDefaultSizingMode()
		{
			// A table-level RowSizingMode overrides the default unless it is the enum's zero
			// value; rows otherwise default to Auto, while columns default to Fixed.
			if (Owner.RowSizingMode != 0)
				return Owner.RowSizingMode;
			return TableSizingModeEnum.Auto;
		}

		public TableRow FindRow(int index)
		{
			// Callers such as GetAmbientPropValue test this result for null, so use it where a
			// missing row must not be created.
			return (TableRow)FindVector(index);
		}

		public override TableVectorGroupCollection Groups
		{
			get
			{
				return Owner.RowGroups;
			}
		}

		public TableRow this[int index]
		{
			get
			{
				// The indexer goes through FindOrCreateVector, unlike FindRow, so reading rows[i]
				// may add a row object.
				return (TableRow)FindOrCreateVector(index);
			}
		}
	}

	/// <summary>
	/// Mirror of TableRowCollection for the column axis: ordinals go into the first pair of the
	/// (col, colCount, row, rowCount) arguments.
	/// </summary>
	public class TableColCollection : TableVectorCollection
	{
		internal TableColCollection()
		{
		}

		internal TableColCollection(RenderTable owner)
			: base(owner)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void DeleteCells(int ordinal, int count)
		{
			Cells.Delete(ordinal, count, 0, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void DeleteUserCellGroups(int ordinal, int count)
		{
			UserGroups.Delete(ordinal, count, 0, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override int GetMaxCell()
		{
			// Width is MaxCol + 1, measured over the cells that survive overlap removal.
			return Cells.GetRightBottomBounds().Width;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override int GetMaxUserCellGroup()
		{
			return UserGroups.GetRightBottomBounds().Width;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override TableVector CreateVector(int ordinal)
		{
			return new TableCol(this, ordinal);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InsertCells(int ordinal, int count)
		{
			Cells.Insert(ordinal, count, 0, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InsertUserCellGroups(int ordinal, int count)
		{
			UserGroups.Insert(ordinal, count, 0, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override TableSizingModeEnum GetDefaultSizingMode()
		{
			if (Owner.ColumnSizingMode != 0)
				return Owner.ColumnSizingMode;
			return TableSizingModeEnum.Fixed;
		}

		public TableCol FindCol(int index)
		{
			return (TableCol)FindVector(index);
		}

		public override TableVectorGroupCollection Groups
		{
			get
			{
				return Owner.ColGroups;
			}
		}

		public TableCol this[int index]
		{
			get
			{
				return (TableCol)FindOrCreateVector(index);
			}
		}
	}

}
namespace C1.FenleVel
{
	[C1.FenleVel.Serialization.C1ClassSerialization(true)]
	public class TableCell : IComparable, IStyleOwner, IDocumentLocation, C1.FenleVel.Scripting.IScriptContext
	{
		/// <summary>
		/// Defaults that the DefaultValue attributes on the split and grid-line fields refer to.
		/// </summary>
		internal const CellSplitBehaviorEnum c_DefSplitBehavior = CellSplitBehaviorEnum.Split;
		internal const ThreeStateEnum c_DefRepeatGridLines = ThreeStateEnum.Undefined;

		[C1.FenleVel.Serialization.C1ParentReference]
		private TableCellCollection _owner;
		[System.Xml.Serialization.XmlAttribute("RowNo")]
		private int _row;
		[System.Xml.Serialization.XmlAttribute("ColNo")]
		private int _col;

		[C1.FenleVel.Serialization.C1Reference]
		[System.Xml.Serialization.XmlAttribute("RenderObject")]
		private RenderObject _renderObject;

		[C1.FenleVel.Serialization.C1ReferenceDest]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[System.Xml.Serialization.XmlElement("Style")]
		private Style _style;
		[C1.FenleVel.Serialization.C1ReferenceDest]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[System.Xml.Serialization.XmlElement("CellStyle")]
		private Style _cellStyle;

		private object _tag;

		[System.ComponentModel.DefaultValue(c_DefSplitBehavior)]
		[System.Xml.Serialization.XmlAttribute("VertSplitBehavior")]
		private CellSplitBehaviorEnum _vertSplitBehavior;
		[System.ComponentModel.DefaultValue(c_DefSplitBehavior)]
		[System.Xml.Serialization.XmlAttribute("HorzSplitBehavior")]
		private CellSplitBehaviorEnum _horzSplitBehavior;
		[System.ComponentModel.DefaultValue(c_DefRepeatGridLines)]
		[System.Xml.Serialization.XmlAttribute("RepeatGridLinesVert")]
		private ThreeStateEnum _repeatGridLinesVert;
		[System.ComponentModel.DefaultValue(c_DefRepeatGridLines)]
		[System.Xml.Serialization.XmlAttribute("RepeatGridLinesHorz")]
		private ThreeStateEnum _repeatGridLinesHorz;
		[System.ComponentModel.DefaultValue(1)]
		[System.Xml.Serialization.XmlAttribute("SpanRows")]
		private int _spanRows = 1;
		[System.ComponentModel.DefaultValue(1)]
		[System.Xml.Serialization.XmlAttribute("SpanCols")]
		private int _spanCols = 1;

		internal TableCell()
		{
		}

		internal TableCell(TableCellCollection owner, int row, int col)
		{
			// Growing the owner's MaxCol/MaxRow here keeps them covering every cell origin;
			// BuildVisibleCellsList sizes its grid from them.
			_owner = owner;
			_row = row;
			_col = col;
			if (_col > _owner.MaxCol)
				_owner.MaxCol = _col;
			if (_row > _owner.MaxRow)
				_owner.MaxRow = _row;
		}

		[System.Xml.Serialization.XmlAttribute("SplitVertBehavior")]
		private CellSplitBehaviorEnum SerializeSplitVertBehavior
		{
			get
			{
				return _vertSplitBehavior;
			}
			set
			{
				_vertSplitBehavior = value;
			}
		}
		[System.Xml.Serialization.XmlAttribute("SplitHorzBehavior")]
		private CellSplitBehaviorEnum SerializeSplitHorzBehavior
		{
			get
			{
				return _horzSplitBehavior;
			}
			set
			{
				_horzSplitBehavior = value;
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSplitVertBehavior()
		{
			// Returning false means the alias is never written, so output carries only the primary
			// attribute name.
			return false;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool ShouldSerializeSplitHorzBehavior()
		{
			return false;
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeStyle()
		{
			// A style is written only when it has own values or child styles; an untouched lazily
			// created style is skipped.
			return (_style != null) && ((!_style.IsEmpty()) || (_style.ChildCount > 0));
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCellStyle()
		{
			return (_cellStyle != null) && ((!_cellStyle.IsEmpty()) || (_cellStyle.ChildCount > 0));
		}

		internal void GetFonts(C1.FenleVel.C1PrintDocument.UniqueFonts fonts)
		{
			if (_style != null)
				fonts.AddStyle(_style);
			if (_cellStyle != null)
				fonts.AddStyle(_cellStyle);
		}

		/// <summary>
		/// Copies spans and split behaviours, then styles. Styles are copied with
		/// AssignNonInheritedFrom into this cell's own style, which the Style getter creates if
		/// needed. A source without a style clears ours. Content is cloned only when assignChildren
		/// is set, and assigning through the RenderObject setter registers the clone in
		/// Table.Children.
		/// </summary>
		internal void AssignFrom(TableCell source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink)
		{
			_spanCols = source._spanCols;
			_spanRows = source._spanRows;
			_vertSplitBehavior = source._vertSplitBehavior;
			_horzSplitBehavior = source._horzSplitBehavior;
			if (source._style != null)
				Style.AssignNonInheritedFrom(source.Style);
			else
				_style = null;
			if (source._cellStyle != null)
				CellStyle.AssignNonInheritedFrom(source.CellStyle);
			else
				_cellStyle = null;
			if (assignChildren)
			{
				if (source._renderObject == null)
					RenderObject = null;
				else
					RenderObject = source.RenderObject.Clone(assignDataBinding, assignChildren, assignAnchors, assignHyperlink);
			}
		}

		/// <summary>
		/// The internal position and span setters skip the validation and MaxCol/MaxRow upkeep of
		/// SpanCols/SpanRows; Delete and Insert maintain the maxima themselves.
		/// </summary>
		internal int ColInt
		{
			get
			{
				return _col;
			}
			set
			{
				_col = value;
			}
		}
		internal int RowInt
		{
			get
			{
				return _row;
			}
			set
			{
				_row = value;
			}
		}
		internal int SpanColsInt
		{
			get
			{
				return _spanCols;
			}
			set
			{
				_spanCols = value;
			}
		}
		internal int SpanRowsInt
		{
			get
			{
				return _spanRows;
			}
			set
			{
				_spanRows = value;
			}
		}


		public void AssignFrom(TableCell source)
		{
			AssignFrom(source, true, true, true, true);
		}

		/// <summary>
		/// A cell counts as visible when at least one column and at least one row it spans are
		/// visible. For example, a cell over columns 1..2 with column 1 hidden still passes on
		/// column 2.
		/// </summary>
		public bool IsVisible()
		{
			bool colVisible = false;
			for (int c = Col; c <= LastCol; c++)
			{
				if (Table.Cols.GetVectorVisible(c))
				{
					colVisible = true;
					break;
				}
			}
			if (!colVisible)
				return false;
			for (int r = Row; r <= LastRow; r++)
			{
				if (Table.Rows.GetVectorVisible(r))
					return true;
			}
			return false;
		}

		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		public TableCellCollection Owner
		{
			get
			{
				return _owner;
			}
		}
		public RenderTable Table
		{
			get
			{
				return _owner.Owner;
			}
		}

		public int Row
		{
			get
			{
				return _row;
			}
		}
		public int Col
		{
			get
			{
				return _col;
			}
		}
        [Obsolete("Use Row instead.", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public int RowNo
		{
			get
			{
				return _row;
			}
		}
		[Obsolete("Use Col instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ColNo
		{
			get
			{
				return _col;
			}
		}
		
		public int SpanCols
		{
			get
			{
				return _spanCols;
			}
			set
			{
				// Zero or negative spans are rejected before any state changes.
				if (value <= 0)
					throw new System.Exception(string.Format(Strings.TableCell.Errors.SpanCols, value));
				_spanCols = value;
				// The maximum only grows here; shrinking a span leaves MaxCol as it was until a
				// recalculation.
				if (LastCol > _owner.MaxCol)
					_owner.MaxCol = LastCol;
			}
		}
		public int SpanRows
		{
			get
			{
				return _spanRows;
			}
			set
			{
				if (value <= 0)
					throw new System.Exception(string.Format(Strings.TableCell.Errors.SpanRows, value));
				_spanRows = value;
				if (LastRow > _owner.MaxRow)
					_owner.MaxRow = LastRow;
			}
		}
		public int LastCol
		{
			get
			{
				// Inclusive last index: Col 2 with SpanCols 3 gives 2 + 3 - 1 = 4.
				return _col + _spanCols - 1;
			}
		}
		public int LastRow
		{
			get
			{
				return _row + _spanRows - 1;
			}
		}

		public RenderObject RenderObject
		{
			get
			{
				return _renderObject;
			}
			set
			{
				// Assigning the current object again returns early, so it is not removed from and
				// re-added to Table.Children.
				if (value == _renderObject)
					return;
				if (_renderObject != null)
				{
					// The old object is unlinked from this cell and from the table's children
					// before the new one is attached.
					_renderObject.TableCellInt = null;
					Table.Children.Remove(_renderObject);
				}
				_renderObject = value;
				if (_renderObject != null)
				{
					Table.Children.Add(_renderObject);
					_renderObject.TableCellInt = this;
				}
			}
		}
		public string Text
		{
			get
			{
				RenderText t = _renderObject as RenderText;
				if (t == null)
					return string.Empty;
				return t.Text;
			}
			set
			{
				// When the content is not a RenderText, a new one is built. It copies the old
				// object's properties, gets the text, and replaces the old object through the
				// RenderObject setter, which detaches it.
				RenderText t = _renderObject as RenderText;
				if (t == null)
				{
					t = new RenderText(Table.Document);
					if (_renderObject != null)
						t.AssignFrom(_renderObject);
					t.Text = value;
					RenderObject = t;
				}
				else
					t.Text = value;
			}
		}
		public System.Drawing.Image Image
		{
			get
			{
				// Returns null when the content is not a RenderImage; it does not convert the
				// content.
				RenderImage i = _renderObject as RenderImage;
				if (i == null)
					return null;
				return i.Image;
			}
			set
			{
				RenderImage i = _renderObject as RenderImage;
				if (i == null)
				{
					i = new RenderImage(Table.Document);
					if (_renderObject != null)
						i.AssignFrom(_renderObject);
					i.Image = value;
					RenderObject = i;
				}
				else
					i.Image = value;
			}
		}
		public RenderArea Area
		{
			get
			{
				// Reading Area has a side effect: any non-area content is replaced by a RenderArea
				// that copies its properties.
				RenderArea a = _renderObject as RenderArea;
				if (a != null)
					return a;
				a = new RenderArea(Table.Document);
				if (_renderObject != null)
					a.AssignFrom(_renderObject);
				RenderObject = a;
				return a;
			}
		}
		public Style Style
		{
			get
			{
				// Created on first access; use HasStyle to test for a style without creating one.
				if (_style == null)
					_style = Style.CreateInlineStyle(this);
				return _style;
			}
		}
		public Style CellStyle
		{
			get
			{
				if (_cellStyle == null)
					_cellStyle = Style.CreateInlineStyle(this);
				return _cellStyle;
			}
		}
		public System.Drawing.Rectangle Bounds
		{
			get
			{
				// X and Y hold column and row, Width and Height hold the spans; Delete edits cells
				// through this rectangle.
				return new System.Drawing.Rectangle(_col, _row, _spanCols, _spanRows);
			}
		}
		public CellSplitBehaviorEnum HorzSplitBehavior
		{
			get
			{
				return _horzSplitBehavior;
			}
			set
			{
				_horzSplitBehavior = value;
			}
		}
		public CellSplitBehaviorEnum VertSplitBehavior
		{
			get
			{
				return _vertSplitBehavior;
			}
			set
			{
				_vertSplitBehavior = value;
			}
		}
		public ThreeStateEnum RepeatGridLinesVert
		{
			get
			{
				return _repeatGridLinesVert;
			}
			set
			{
				_repeatGridLinesVert = value;
			}
		}
		public ThreeStateEnum RepeatGridLinesHorz
		{
			get
			{
				return _repeatGridLinesHorz;
			}
			set
			{
				_repeatGridLinesHorz = value;
			}
		}

		/// <summary>
		/// Orders cells row-major by their origin. The argument may be a TableCell or a Point whose
		/// X is the column and Y the row, which is how FindCell and the indexer search. For
		/// example, row 1, col 5 against row 2, col 0 gives 1 - 2 = -1, so it sorts first.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			System.Drawing.Point p;
			TableCell c = obj as TableCell;
			if (c != null)
				p = new System.Drawing.Point(c._col, c._row);
			else
				p = (System.Drawing.Point)obj;
			int rc = _row - p.Y;
			if (rc == 0)
				return _col - p.X;
			return rc;
		}

		object IStyleOwner.GetProp(int propKey, C1.FenleVel.Scripting.IScriptContext context)
		{
			return null;
		}
		/// <summary>
		/// Inherited values are looked up in order: user cell groups, the column's own style,
		/// column groups, the row's own style, then row groups. Column settings therefore take
		/// precedence over row settings. Null means no table part sets the property.
		/// </summary>
		object IStyleOwner.GetAmbientPropValue(int propKey, C1.FenleVel.Scripting.IScriptContext context)
		{
			object val;
			val = Table.UserCellGroups.GetPropValueNoDefTable(_row, _col, propKey, context);
			if (val != null)
				return val;
			TableCol col = Table.Cols.FindCol(_col);
			if (col != null)
			{
				val = col.Style.GetPropValueNoDefTable(propKey, context);
				if (val != null)
					return val;
			}
			val = Table.ColGroups.GetPropValueNoDefTable(_col, propKey, context);
			// A value found on a column group ends the search with that value, so row styles and
			// row groups are not consulted for that property.
			if (val != null)
				return val;
			TableRow row = Table.Rows.FindRow(_row);
			if (row != null)
			{
				val = row.Style.GetPropValueNoDefTable(propKey, context);
				if (val != null)
					return val;
			}
			val = Table.RowGroups.GetPropValueNoDefTable(_row, propKey, context);
			// A value on a row group also ends the search with that value.
			if (val != null)
				return val;
			return null;
		}
		object IStyleOwner.GetNonAmbientPropValue(int propKey, C1.FenleVel.Scripting.IScriptContext context)
		{
			return null;
		}

		Style IStyleOwner.Style
		{
			get
			{
				return Style;
			}
		}
		IStyleOwner IStyleOwner.AmbientParent
		{
			get
			{
				return Table;
			}
		}
		Dictionary IStyleOwner.Dictionary
		{
			get
			{
				return ((IStyleOwner)Table).Dictionary;
			}
		}
		EmbeddedFontCollection IStyleOwner.EmbeddedFonts
		{
			get
			{
				return ((IStyleOwner)Table).EmbeddedFonts;
			}
		}

		internal bool GetRepeatGridLinesVert()
		{
			// Undefined defers to the table's setting; True or False on the cell overrides it.
			if (RepeatGridLinesVert == ThreeStateEnum.Undefined)
				return Owner.Owner.RepeatGridLinesVert;
			else
				return RepeatGridLinesVert == ThreeStateEnum.True;
		}
		internal bool GetRepeatGridLinesHorz()
		{
			if (RepeatGridLinesHorz == ThreeStateEnum.Undefined)
				return Owner.Owner.RepeatGridLinesHorz;
			else
				return RepeatGridLinesHorz == ThreeStateEnum.True;
		}

		/// <summary>
		/// The binding comes from the column groups covering this cell's column; GetRowDataBinding
		/// does the same for rows.
		/// </summary>
		internal C1.FenleVel.DataBinding.C1DataBinding GetColDataBinding()
		{
			return Table.ColGroups.GetDataBinding(Col);
		}
		internal C1.FenleVel.DataBinding.C1DataBinding GetRowDataBinding()
		{
			return Table.RowGroups.GetDataBinding(Row);
		}
		internal bool HasStyle
		{
			get
			{
				return _style != null;
			}
		}
		internal bool HasCellStyle
		{
			get
			{
				return _cellStyle != null;
			}
		}

		#region IDocumentLocation Members

		C1Page IDocumentLocation.Page
		{
			get
			{
				RenderTableFragment fragment = null;
				RectangleD rc = RectangleD.Empty;
				// GetCellRangeBounds takes column before row. A false result (range not laid out)
				// yields no page.
				if (!Table.GetCellRangeBounds(Col, Row, SpanCols, SpanRows, ref fragment, ref rc))
					return null;
				return fragment.Page;
			}
		}

		C1.FenleVel.RectangleD IDocumentLocation.Location
		{
			get
			{
				RenderTableFragment fragment = null;
				RectangleD rc = RectangleD.Empty;
				if (!Table.GetCellRangeBounds(Col, Row, SpanCols, SpanRows, ref fragment, ref rc))
					return RectangleD.Empty;
				// rc is relative to the fragment's inner area; adding the inner offset and then
				// the fragment's position on the page gives page coordinates.
				rc.Offset(fragment.InnerLeft, fragment.InnerTop);
				rc.Offset(fragment.BoundsOnPage.TopLeft);
				return rc;
			}
		}

		string IDocumentLocation.Description
		{
			get
			{
				RenderTableFragment fragment = null;
				RectangleD rc = RectangleD.Empty;
				if (Table.GetCellRangeBounds(Col, Row, SpanCols, SpanRows, ref fragment, ref rc))
					return string.Format(Strings.DocumentLocation.TableCell, Row + 1, Col + 1, fragment.Page.PageNo);
				return string.Empty;
			}
		}

		C1.FenleVel.UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get
			{
				return Table.Document.ResolvedUnit;
			}
		}

		float IDocumentLocation.LocationDpi
		{
			get
			{
				return Table.Document.CreationDpi;
			}
		}

		#endregion

		#region IScriptContext Members

		C1PrintDocument C1.FenleVel.Scripting.IScriptContext.Document
		{
			get
			{
				return Table.Document;
			}
		}

		C1.FenleVel.DataBinding.C1DataBinding C1.FenleVel.Scripting.IScriptContext.GetActiveDataBinding()
		{
			C1.FenleVel.DataBinding.C1DataBinding b;
			// Column group binding wins over row group binding, and the table's own binding is the
			// last fallback.
			b = GetColDataBinding();
			if (b != null)
				return b;
			b = GetRowDataBinding();
			if (b != null)
				return b;
			return Table.GetActiveDataBinding();
		}

		bool C1.FenleVel.Scripting.IScriptContext.SubstituteDependedValues
		{
			get
			{
				return false;
			}
		}

		C1Page C1.FenleVel.Scripting.IScriptContext.Page
		{
			get
			{
				return null;
			}
		}
		C1Hyperlink C1.FenleVel.Scripting.IScriptContext.Hyperlink
		{
			get
			{
				return null;
			}
		}

		#endregion
	}

	/// <summary>
	/// List of cells kept in CompareTo order. MaxCol/MaxRow are extents that must cover every
	/// cell's last row and column for BuildVisibleCellsList to index safely.
	/// </summary>
	[C1.FenleVel.Serialization.C1ClassSerialization(true)]
	public class TableCellCollection : C1.FenleVel.Util.FastList, C1.FenleVel.Serialization.IC1SerializableObject
	{
		private int _maxCol, _maxRow;
		private RenderTable _owner;

		internal TableCellCollection()
		{
		}

		internal TableCellCollection(RenderTable owner)
		{
			_owner = owner;
		}

		internal void AssignFrom(TableCellCollection source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink)
		{
			// The source is already in sorted order, so adding in sequence keeps this list sorted.
			// The maxima grown by the TableCell constructor are then overwritten with the source's
			// values.
			Clear();
			foreach (TableCell cell in source)
			{
				TableCell res = new TableCell(this, cell.Row, cell.Col);
				res.AssignFrom(cell, assignDataBinding, assignChildren, assignAnchors, assignHyperlink);
				InnerList.Add(res);
			}
			_maxCol = source._maxCol;
			_maxRow = source._maxRow;
		}
		internal void RecalcMaxColRow()
		{
			// With no cells both maxima end at 0.
			_maxRow = 0;
			_maxCol = 0;
			foreach (TableCell cell in InnerList)
			{
				_maxCol = System.Math.Max(_maxCol, cell.LastCol);
				_maxRow = System.Math.Max(_maxRow, cell.LastRow);
			}
		}
		internal void Delete(int col, int colCount, int row, int rowCount)
		{
			// The maxima are rebuilt from the surviving cells during this single pass.
			int i = 0;
			_maxCol = 0;
			_maxRow = 0;
			while (i < Count)
			{
				TableCell cell = this[i];
				System.Drawing.Rectangle rc = cell.Bounds;
				// Cells whose rectangle keeps a part outside the removed band are kept and moved
				// or shrunk to the rectangle CutPartOfRect returns.
				if (Utils.CutPartOfRect(ref rc, col, colCount, row, rowCount))
				{
					cell.ColInt = rc.Left;
					cell.RowInt = rc.Top;
					cell.SpanColsInt = rc.Width;
					cell.SpanRowsInt = rc.Height;
					_maxCol = System.Math.Max(_maxCol, cell.LastCol);
					_maxRow = System.Math.Max(_maxRow, cell.LastRow);
					i++;
				}
				else
				{
					// Detaching the content also removes it from the table's children; i is not
					// advanced because RemoveAt shifts the next cell into slot i.
					cell.RenderObject = null;
					InnerList.RemoveAt(i);
				}
			}
		}
		internal void Insert(int col, int colCount, int row, int rowCount)
		{
			foreach (TableCell cell in InnerList)
			{
				// Cells ending before col are untouched. A cell starting before col and reaching
				// it widens; a cell starting at or after col shifts. For example, inserting 2
				// columns at 3 turns a cell over 1..3 into 1..5 and moves a cell at 3 to 5.
				if (cell.LastCol >= col)
				{
					if (cell.Col < col)
						cell.SpanColsInt += colCount;
					else
						cell.ColInt += colCount;
					_maxCol = System.Math.Max(_maxCol, cell.LastCol);
				}
				if (cell.LastRow >= row)
				{
					if (cell.Row < row)
						cell.SpanRowsInt += rowCount;
					else
						cell.RowInt += rowCount;
					_maxRow = System.Math.Max(_maxRow, cell.LastRow);
				}
			}
		}

		/// <summary>
		/// Walks cells in list order. The first cell is always kept; any later cell whose area
		/// touches an already kept cell is dropped, so in row-major order the earlier cell wins.
		/// For example, a 2x2 cell at (0,0) hides a cell at (1,1). flags marks the occupied grid
		/// positions of kept cells.
		/// </summary>
		internal System.Collections.Generic.List<TableCell> BuildVisibleCellsList(out bool[,] flags)
		{
			System.Collections.Generic.List<TableCell> res = new System.Collections.Generic.List<TableCell>();
			flags = null;
			if (Count == 0)
				return res;
			// The grid is sized from the current maxima, which is why constructors and span
			// setters keep them covering every cell.
			flags = new bool[_maxRow + 1, _maxCol + 1];
			TableCell cell = this[0];
			res.Add(cell);
			// From here the maxima are recomputed over kept cells only, so this call can shrink
			// MaxCol/MaxRow.
			_maxCol = cell.LastCol;
			_maxRow = cell.LastRow;
			for (int r = cell.Row; r <= cell.LastRow; r++)
			{
				for (int c = cell.Col; c <= cell.LastCol; c++)
				{
					flags[r, c] = true;
				}
			}
			for (int i = 1; i < Count; i++)
			{
				cell = this[i];
				bool overlaps = false;
				for (int r = cell.Row; r <= cell.LastRow && !overlaps; r++)
				{
					for (int c = cell.Col; c <= cell.LastCol; c++)
					{
						if (flags[r, c])
						{
							overlaps = true;
							break;
						}
					}
				}
				if (overlaps)
					continue;
				res.Add(cell);
				_maxCol = System.Math.Max(_maxCol, cell.LastCol);
				_maxRow = System.Math.Max(_maxRow, cell.LastRow);
				for (int r = cell.Row; r <= cell.LastRow; r++)
				{
					for (int c = cell.Col; c <= cell.LastCol; c++)
					{
						flags[r, c] = true;
					}
				}
			}
			return res;
		}
		internal int Count
		{
			get
			{
				return InnerList.Count;
			}
		}
		internal TableCell this[int index]
		{
			get
			{
				return (TableCell)InnerList[index];
			}
		}
		internal int MaxCol
		{
			get
			{
				return _maxCol;
			}
			set
			{
				_maxCol = value;
			}
		}
		internal int MaxRow
		{
			get
			{
				return _maxRow;
			}
			set
			{
				_maxRow = value;
			}
		}

		public TableCell FindCell(int row, int col)
		{
			// The Point is built as (col, row) to match CompareTo; null means no cell starts at
			// that position.
			int i = IndexOf(new System.Drawing.Point(col, row));
			if (i == -1)
				return null;
			return this[i];
		}
		public System.Drawing.Size GetRightBottomBounds()
		{
			bool[,] flags;
			// Called for its side effect of recomputing the maxima from the non-overlapped cells.
			// With no cells the maxima are left as they are, so a fresh collection reports 1 by 1.
			BuildVisibleCellsList(out flags);
			return new System.Drawing.Size(_maxCol + 1, _maxRow + 1);
		}
		public void AssignFrom(TableCellCollection source)
		{
			AssignFrom(source, true, true, true, true);
		}
		public RenderTable Owner
		{
			get
			{
				return _owner;
			}
		}
		public TableCell this[int row, int col]
		{
			get
			{
				int pos;
				// Reading an absent cell creates it and inserts it at the position FindObjectIndex
				// reports, which keeps the list ordered.
				if (FindObjectIndex(new System.Drawing.Point(col, row), out pos))
					return this[pos];
				TableCell cell = new TableCell(this, row, col);
				InnerList.Insert(pos, cell);
				return cell;
			}
		}

		void C1.FenleVel.Serialization.IC1SerializableObject.SetParent(object parent)
		{
		}
		void C1.FenleVel.Serialization.IC1SerializableObject.AfterDeserialization()
		{
			// The extents are rebuilt from the loaded cells so that BuildVisibleCellsList has a
			// correctly sized grid.
			RecalcMaxColRow();
		}
	}
}
