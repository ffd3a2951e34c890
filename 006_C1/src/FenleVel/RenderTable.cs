/*
 * Defines a printable grid whose rows, columns, cells, row and column groups and user cell groups
 * each carry their own styles and content. A style lookup for a child placed in a cell walks the
 * cell, user groups, column, column group, row and row group before falling back to the base
 * chain. Building a fragment works out the effective grid size, lists the visible row and column
 * ordinals, fragments each cell's content and decides which row or column boundaries repeat grid
 * lines across page splits. When groups or cell contents are data bound, a nested resolver walks a
 * tree of row and column vectors, repeats each list-bound group once per data record and writes a
 * new table with copied cells, vectors and groups whose style expressions are resolved. Position
 * and bounds queries ask each produced fragment in turn.
 */
namespace C1.FenleVel
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Reflection;
	using System.ComponentModel;
	using System.Xml;
	using System.Xml.Serialization;
	using C1.FenleVel.Scripting;
	using C1.FenleVel.Serialization;
	using C1.FenleVel.DataBinding;

	// RenderTable is a general purpose render table object. The table can contain
	// an arbitrary number of rows (RenderTable.Rows) and columns (RenderTable.Cols).
	// Cells are created on demand with RenderTable.Cells[x, y] accessor.
	#region RenderTable ==============================================
	/// <summary>
	/// Represents the table to be rendered.
	/// </summary>
	public class RenderTable : RenderObject
	{
		#region Constants
		///<exclude/>
		internal const int
			c_flgVertPageHeaderOnFirstPage = 0x0010,
			c_flgHorzPageHeaderOnFirstPage = 0x0020,
			c_flgVertPageFooterOnLastPage = 0x0040,
			c_flgHorzPageFooterOnLastPage = 0x0080,
			c_flgRepeatGridLinesVert = 0x0100,
			c_flgRepeatGridLinesHorz = 0x0200,
			c_flgMaxRenderTable = 0x0400;

		///<exclude/>
		internal const StretchTableEnum c_DefStretchColumns = StretchTableEnum.None;
		///<exclude/>
		internal const StretchTableEnum c_DefStretchRows = StretchTableEnum.None;
		///<exclude/>
		internal const TableSizingModeEnum c_DefRowSizingMode = TableSizingModeEnum.Default;
		///<exclude/>
		internal const TableSizingModeEnum c_DefColumnSizingMode = TableSizingModeEnum.Default;
		#endregion
		#region Serialized fields
		/// <summary>
		/// Table-wide style applied to cells; created lazily by the CellStyle getter, so it stays
		/// null until first read or until AssignFrom copies a source cell style.
		/// </summary>
		[XmlElement("CellStyle")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1ReferenceDest]
		private Style _cellStyle;
		/// <summary>
		/// Row definitions; the row groups collection is built over this instance in
		/// InitRenderObject, so it must exist first.
		/// </summary>
		[XmlElement("Rows")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private TableRowCollection _rows;
		[XmlElement("Cols")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private TableColCollection _cols;
		/// <summary>
		/// Cell store, filled on demand through the Cells indexer; each cell links back to the
		/// child render object it hosts.
		/// </summary>
		[XmlElement("Cells")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private TableCellCollection _cells;
		/// <summary>
		/// Row groups span ranges of row ordinals; list-bound groups are repeated per data record
		/// by DataBindingResolver.
		/// </summary>
		[XmlElement("RowGroups")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private TableVectorGroupCollection _rowGroups;
		[XmlElement("ColGroups")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private TableVectorGroupCollection _colGroups;
		/// <summary>
		/// User cell groups cover arbitrary rectangles of cells and rank just below the cell itself
		/// in style lookups.
		/// </summary>
		[XmlElement("UserGroups")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private UserCellGroupCollection _userCellGroups;
		/// <summary>
		/// Serialized under the attribute name "Stretch", matching the obsolete Stretch property
		/// that shares this field with StretchColumns.
		/// </summary>
		[XmlAttribute("Stretch")]
		[DefaultValue(StretchTableEnum.None)]
		private StretchTableEnum _stretchColumns;
		[XmlAttribute("StretchRows")]
		[DefaultValue(StretchTableEnum.None)]
		private StretchTableEnum _stretchRows;
		[XmlAttribute("RowSizingMode")]
		[DefaultValue(TableSizingModeEnum.Default)]
		private TableSizingModeEnum _rowSizingMode;
		[XmlAttribute("ColumnSizingMode")]
		[DefaultValue(TableSizingModeEnum.Default)]
		private TableSizingModeEnum _columnSizingMode;
		#endregion
		#region Constructors
		/// <summary>
		/// Creates new instance of RenderTable class.
		/// </summary>
		public RenderTable() : this((C1PrintDocument)null)
		{
		}

		/// <overload>Initializes a new instance of RenderTable class.</overload>
		/// <summary>
		/// Creates new instance of RenderTable class.
		/// </summary>
		/// <param name="rowCount">Row count.</param>
		/// <param name="colCount">Column count.</param>
		public RenderTable(int rowCount, int colCount) : this((C1PrintDocument)null, rowCount, colCount)
		{
		}

		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderTable(C1PrintDocument document) : base(document)
		{
		}

		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderTable(C1PrintDocument document, int rowCount, int colCount) : this(document)
		{
			// Setting the counts after the base constructor has run InitRenderObject, which is
			// where the row and column collections are created.
			Rows.Count = rowCount;
			Cols.Count = colCount;
		}
		#endregion
		#region Serialization support
		[System.Reflection.Obfuscation(Exclude=true)]
		///<exclude/>
		protected bool ShouldSerializeCellStyle()
		{
			// Serialize the cell style only when it holds set properties or has child styles, so
			// an accessed but unchanged style adds nothing to the output.
			return (_cellStyle != null && (!_cellStyle.IsEmpty() || _cellStyle.ChildCount > 0));
		}

		[XmlAttribute("ColCount")]
		[DefaultValue(-1)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected int SerializeColCount
		{
			// Round-trips the column collection's raw count; with DefaultValue(-1) the XML
			// serializer omits the attribute when that raw value is -1.
			get { return _cols.CountInt; }
			set	{ _cols.CountInt = value; }
		}

		[XmlAttribute("RowCount")]
		[DefaultValue(-1)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected int SerializeRowCount
		{
			get { return _rows.CountInt; }
			set	{ _rows.CountInt = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected internal override void OnChildRemove(RenderObject child)
		{
			// Clearing the cell's back reference keeps the cell from pointing at content that is
			// no longer a child of this table.
			base.OnChildRemove(child);
			if (child.TableCellInt != null)
			{
				child.TableCellInt.RenderObject = null;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override void InitRenderObject()
		{
			base.InitRenderObject();
			_stretchColumns = c_DefStretchColumns;
			_stretchRows = c_DefStretchRows;
			// Order matters: the row and column group collections take the row and column
			// collections as arguments, so those are created first.
			_rows = new TableRowCollection(this);
			_cols = new TableColCollection(this);
			_cells = new TableCellCollection(this);
			_rowGroups = new TableVectorGroupCollection(_rows);
			_colGroups = new TableVectorGroupCollection(_cols);
			_userCellGroups = new UserCellGroupCollection(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override Unit GetDefaultWidth()
		{
			// By default the table is as wide as its parent.
			return new Unit(LengthRef.Predefined.ParentWidth);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override int GetDefaultFlags()
		{
			// Adds bit 1 to whatever default flags the base class supplies.
			return base.GetDefaultFlags() | 1;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override SplitBehaviorEnum GetDefaultSplitVertBehavior()
		{
			// Tables may be split across pages vertically when they do not fit.
			return SplitBehaviorEnum.SplitIfNeeded;
		}
		#endregion
		#region Ambient properties propagation
		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override object GetAmbientPropValueForChild(
			RenderObject roChild,
			int propKey,
			IScriptContext context)
		{
			// The ambient chain for a cell child, first non-null wins: cell Style, user cell
			// groups, column, column group, row, row group, then the base (table and its parents).
			// Columns rank above rows, so a font set on column 2 beats one set on row 5 for cell
			// (5, 2).
			TableCell tableCell = roChild.TableCellInt;

			// Children which are not placed in a cell are handled by the base class
			if (tableCell == null) return base.GetAmbientPropValueForChild(roChild, propKey, context);

			// Then, TableCell environment
			object value = tableCell.Style.GetPropValueNoDefTable(propKey, context);
			// A null result means "not set at this level", so the search moves one level outward.
			if (value != null)	return value;

			// User cell groups
			value = _userCellGroups.GetPropValueNoDefTable(tableCell.Row, tableCell.Col, propKey, context);
			if (value != null)	return value;

			// FindCol returns null for columns that were never given a definition, in which case
			// only column groups are consulted.
			TableCol col = _cols.FindCol(tableCell.Col);
			if (col != null)
			{
				// Col environment
				value = col.Style.GetPropValueNoDefTable(propKey, context);
				if (value != null)	return value;
			}
			// ColGroup
			value = _colGroups.GetPropValueNoDefTable(tableCell.Col, propKey, context);
			if (value != null)	return value;

			TableRow row = _rows.FindRow(tableCell.Row);
			if (row != null)
			{
				// Row environment
				value = row.Style.GetPropValueNoDefTable(propKey, context);
				if (value != null)	return value;
			}
			// RowGroup
			value = _rowGroups.GetPropValueNoDefTable(tableCell.Row, propKey, context);
			if (value != null)	return value;

			// Nothing set at any table level; continue with the table's own ambient chain.
			return base.GetAmbientPropValueForChild(roChild, propKey, context);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override object GetNonAmbientPropValueForChild(
			RenderObject roChild,
			int propKey,
			IScriptContext context)
		{
			// Non-ambient lookup mirrors the ambient one but reads each level's CellStyle, and
			// adds the table's CellStyle before the base fallback.
			TableCell tableCell = roChild.TableCellInt;

			if (tableCell == null) return base.GetNonAmbientPropValueForChild(roChild, propKey, context);

			// The strongest is CellStyle
			object value = tableCell.CellStyle.GetPropValueNoDefTable(propKey, context);
			if (value != null)	return value;

			// then user cell groups
			value = _userCellGroups.GetPropValueNoDefTableFromCellStyle(tableCell.Row,
				tableCell.Col, propKey, context);
			if (value != null)	return value;

			TableCol col = _cols.FindCol(tableCell.Col);
			if (col != null)
			{
				// Col environment
				value = col.CellStyle.GetPropValueNoDefTable(propKey, context);
				if (value != null)	return value;
			}
			// ColGroup
			value = _colGroups.GetPropValueNoDefTableFromCellStyle(tableCell.Col, propKey, context);
			if (value != null)	return value;

			TableRow row = _rows.FindRow(tableCell.Row);
			if (row != null)
			{
				// Row environment
				value = row.CellStyle.GetPropValueNoDefTable(propKey, context);
				if (value != null)	return value;
			}
			// RowGroup
			value = _rowGroups.GetPropValueNoDefTableFromCellStyle(tableCell.Row, propKey, context);
			if (value != null)	return value;

			// Then, Table
			value = CellStyle.GetPropValueNoDefTable(propKey, context);
			if (value != null)	return value;

			return base.GetNonAmbientPropValueForChild(roChild, propKey, context);
		}
		#endregion
		#region Intentional forcing no Style assignment
		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override bool GetAssignChildren()
		{
			/* We intentionally decided not to support inline style assignment for
			 * RenderTable to propagate properly - therefore, we happily suppress
			 * default implementation */
			return false;
		}
		#endregion

		/// <summary>
		/// Returns the content hosted by the cell at (row, col), or null when no cell object exists
		/// there or it hosts nothing.
		/// </summary>
		internal RenderObject GetCellRenderObject(int row, int col)
		{
			// Find the cell
			TableCell cell = Cells.FindCell(row, col);
			if (cell != null) return cell.RenderObject;
			return null;
		}

		/// <summary>
		/// Unlike the lookups above, returns the Style object of the first level that exists at
		/// this position, whether or not the wanted property is set on it. When several groups
		/// cover the position, the first one FindGroupsAtPos returns is used.
		/// </summary>
		internal Style GetCellStyle(int row, int col)
		{
			// Find a cell
			TableCell cell = _cells.FindCell(row, col);
			if (cell != null) return cell.Style;

			// Find a UserCellGroup
			ArrayList groups = _userCellGroups.FindGroupsAtPos(row, col);
			if (groups != null) return ((UserCellGroup)groups[0]).Style;

			// Find a TableCol
			TableCol tableCol = _cols.FindCol(col);
			if (tableCol != null) return tableCol.Style;

			// Find a column group
			groups = _colGroups.FindGroupsAtPos(col);
			if (groups != null) return ((TableVectorGroup)groups[0]).Style;

			// Find a TableRow
			TableRow tableRow = _rows.FindRow(row);
			if (tableRow != null) return tableRow.Style;

			// Find a row group
			groups = _rowGroups.FindGroupsAtPos(row);
			if (groups != null) return ((TableVectorGroup)groups[0]).Style;
			return this.Style;
		}

		/// <summary>
		/// Collects fonts from every style the table owns: its own, the cell style, each cell, row,
		/// column, row group, column group and user cell group.
		/// </summary>
		internal override void GetFonts(C1PrintDocument.UniqueFonts fonts)
		{
			base.GetFonts(fonts);
			if (_cellStyle != null)
				fonts.AddStyle(_cellStyle);

			foreach (TableCell cell in _cells)
				cell.GetFonts(fonts);
			foreach (TableVector row in _rows)
				row.GetFonts(fonts);
			foreach (TableVector col in _cols)
				col.GetFonts(fonts);
			foreach (TableVectorGroup group in _rowGroups)
				group.GetFonts(fonts);
			foreach (TableVectorGroup group in _colGroups)
				group.GetFonts(fonts);
			foreach (UserCellGroup group in _userCellGroups)
				group.GetFonts(fonts);
		}

		///<exclude/>
		public virtual void AssignFrom(RenderObject source,
			bool assignDataBinding, bool assignChildren, bool assignAnchors,
			bool assignHyperlink, bool assignElements, bool assignName, bool assignStyle)
		{
			// Base copy runs first; it does not take assignElements, which only controls the
			// table-specific collections below.
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);

			RenderTable source2 = source as RenderTable;
			if (source2 != null)
			{
				_stretchColumns = source2._stretchColumns;
				_stretchRows = source2._stretchRows;
				_rowSizingMode = source2._rowSizingMode;
				_columnSizingMode = source2._columnSizingMode;
				// Copying via the CellStyle getters creates both inline styles when needed; when
				// the source has none, ours is dropped so both match.
				if (source2._cellStyle != null)
				{
					CellStyle.AssignNonInheritedFrom(source2.CellStyle);
				}
				else
				{
					_cellStyle = null;
				}
				// With assignElements false only table-level settings are copied, which is how
				// DataBindingResolver starts an empty result table.
				if (assignElements)
				{
					Rows.AssignFrom(source2.Rows);
					Cols.AssignFrom(source2.Cols);
					Cells.AssignFrom(source2.Cells, assignDataBinding, assignChildren, assignAnchors, assignHyperlink);
					RowGroups.AssignFrom(source2.RowGroups);
					ColGroups.AssignFrom(source2.ColGroups);
					UserCellGroups.AssignFrom(source2.UserCellGroups);
				}
			}
		}

		///<exclude/>
		public override void AssignFrom(RenderObject source,
			bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink,
			bool assignName, bool assignStyle)
		{
			// The base-signature overload copies the table elements too, by passing assignElements
			// as true.
			AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, true,
				assignName, assignStyle);
		}

		#region Public properties
		///<exclude/>
		public TableSizingModeEnum RowSizingMode
		{
			get { return _rowSizingMode;}
			set { _rowSizingMode = value;}
		}

		///<exclude/>
		public TableSizingModeEnum ColumnSizingMode
		{
			get { return _columnSizingMode;}
			set { _columnSizingMode = value;}
		}

		/// <summary>Returns a collection of rows.</summary>
		public TableRowCollection Rows
		{
			get { return _rows; }
		}

		/// <summary>Returns a collection of columns.</summary>
		public TableColCollection Cols
		{
			get { return _cols; }
		}

		/// <summary>Returns a collection of table row groups.</summary>
		public TableVectorGroupCollection RowGroups
		{
			get { return _rowGroups; }
		}

		/// <summary>Returns a collection of column groups.</summary>
		public TableVectorGroupCollection ColGroups
		{
			get { return _colGroups; }
		}

		/// <summary>
		/// Collection of table cells.
		/// Each individual cell can be accessed by calling RenderTable.Cells[x, y].
		/// </summary>
		public TableCellCollection Cells
		{
			get { return _cells; }
		}

		/// <summary>
		/// Collection of user cell groups. See UserCellGroup documentation for
		/// details.
		/// </summary>
		public UserCellGroupCollection UserCellGroups
		{
			get { return _userCellGroups; }
		}

		/// <summary>Obsolete. Use StretchColumns instead</summary>
		[Obsolete("Use StretchColumns instead.")]
		public StretchTableEnum Stretch
		{
			get { return _stretchColumns; }
			set	{ _stretchColumns = value; }
		}

		/// <summary>Indicates whether stretch is needed or not.</summary>
		public StretchTableEnum StretchColumns
		{
			get { return _stretchColumns; }
			set	{ _stretchColumns = value; }
		}

		/// <summary>Indicates whether rows stretch is needed or not.</summary>
		public StretchTableEnum StretchRows
		{
			get { return _stretchRows; }
			set	{ _stretchRows = value; }
		}

		/// <summary>Gets the table cell style.</summary>
		public Style CellStyle
		{
			get
			{
				if (_cellStyle == null) _cellStyle = Style.CreateInlineStyle(this);
				return _cellStyle;
			}
		}

		/// <summary>
		/// Indicates whether to print top header rows on the first page.
		/// Default is true.
		/// </summary>
		public bool VertPageHeaderOnFirstPage
		{
			// The bit stores the inverse: a clear bit means headers do print on the first page, so
			// a cleared flag word gives true.
			get { return !GetFlag(c_flgVertPageHeaderOnFirstPage); }
			set { SetFlag(c_flgVertPageHeaderOnFirstPage, !value); }
		}

		/// <summary>
		/// Indicates whether to print left header columns on the first page.
		/// Default is true.
		/// </summary>
		public bool HorzPageHeaderOnFirstPage
		{
			get { return !GetFlag(c_flgHorzPageHeaderOnFirstPage); }
			set { SetFlag(c_flgHorzPageHeaderOnFirstPage, !value); }
		}

		/// <summary>
		/// Indicates whether to print bottom rows only on the last page.
		/// Default is true.
		/// </summary>
		public bool VertPageFooterOnLastPage
		{
			// Same inverted storage as the header flags: a set bit turns the footer-on-last-page
			// behaviour off.
			get { return !GetFlag(c_flgVertPageFooterOnLastPage); }
			set { SetFlag(c_flgVertPageFooterOnLastPage, !value); }
		}

		/// <summary>
		/// Indicates whether to print right columns only on the last page.
		/// Default is true.
		/// </summary>
		public bool HorzPageFooterOnLastPage
		{
			get { return !GetFlag(c_flgHorzPageFooterOnLastPage); }
			set { SetFlag(c_flgHorzPageFooterOnLastPage, !value); }
		}

		/// <summary>
		/// Indicates whether to repeat grid lines for the vertical page split.
		/// </summary>
		public bool RepeatGridLinesVert
		{
			// Unlike the header and footer flags, these two bits are stored directly: set means
			// repeat.
			get { return GetFlag(c_flgRepeatGridLinesVert); }
			set { SetFlag(c_flgRepeatGridLinesVert, value); }
		}

		/// <summary>
		/// Indicates whether to repeat grid lines for the horizontal page split.
		/// </summary>
		public bool RepeatGridLinesHorz
		{
			get { return GetFlag(c_flgRepeatGridLinesHorz); }
			set { SetFlag(c_flgRepeatGridLinesHorz, value); }
		}
		#endregion
		#region Rendering
		/// <summary>
		/// Besides the children, a row or column group counts as containing the aggregate when its
		/// data binding is the aggregate's binding.
		/// </summary>
		internal override bool ChildrenContainsAggregate(DataBinding.Aggregate aggregate)
		{
			if (base.ChildrenContainsAggregate(aggregate))
				return true;

			foreach (TableVectorGroup group in RowGroups)
				if (group.DataBindingDefined && group.DataBinding == aggregate.DataBinding)
					return true;

			foreach (TableVectorGroup group in ColGroups)
				if (group.DataBindingDefined && group.DataBinding == aggregate.DataBinding)
					return true;

			return false;
		}

		/// <summary>
		/// Builds the main fragment: computes the grid size, records visible row and column
		/// ordinals, fragments each visible cell's content and resolves which vectors repeat grid
		/// lines.
		/// </summary>
		internal override RenderFragment InternalBuildFragment()
		{
			RenderTableFragment fragment = new RenderTableFragment(this);
			//perform merge
			bool[,] matrixOfCells;
			// matrixOfCells is indexed [row, col] in the checks below and may come back null,
			// which skips the grid-line boundary checks entirely.
			List<TableCell> cells = Cells.BuildVisibleCellsList(out matrixOfCells);

			Size maxLocation = UserCellGroups.GetRightBottomBounds();
			// The grid is as large as the furthest thing that refers to it: user groups, column
			// groups, the highest cell column plus one, the declared count or the highest defined
			// column ordinal.
			int colCount = Math.Max(maxLocation.Width, Math.Max(ColGroups.GetBound(),
				Math.Max(Cells.MaxCol + 1, Math.Max(Cols.CountInt, Cols.GetMaxVectorOrdinal()))));
			int rowCount = Math.Max(maxLocation.Height, Math.Max(RowGroups.GetBound(),
				Math.Max(Cells.MaxRow + 1, Math.Max(Rows.CountInt, Rows.GetMaxVectorOrdinal()))));

			// Example: rowCount 5 with rows 1 and 3 hidden gives RowsOrdinals [0, 2, 4].
			List<int> notVisibleRows = Rows.GetNotVisibleOrdinals();
			List<int> allowPrintRows = new List<int>(rowCount);
			for (int i = 0; i < rowCount; i++)
				if (!notVisibleRows.Contains(i))
					allowPrintRows.Add(i);
			fragment.RowsOrdinals = allowPrintRows.ToArray();

			List<int> notVisibleCols = Cols.GetNotVisibleOrdinals();
			// The list is reused here for column ordinals and ends up as ColsOrdinals.
			allowPrintRows = new List<int>(colCount);
			for (int i = 0; i < colCount; i++)
				if (!notVisibleCols.Contains(i))
					allowPrintRows.Add(i);
			fragment.ColsOrdinals = allowPrintRows.ToArray();

			if (HasChildren)
			{
				List<int> repeatGridLinesCols = new List<int>();
				List<int> repeatGridLinesRows = new List<int>();

				foreach (TableCell cell in cells)
				{
					// Collects the column range (horizontal) and row range (vertical) of each cell
					// whose setting differs from the table's; see
					// AnalyseVectorsForRepeatedGridLines.
					AnalyseVectorsForRepeatedGridLines(this.RepeatGridLinesHorz, cell.RepeatGridLinesHorz, cell.Col, cell.LastCol, repeatGridLinesCols);
					AnalyseVectorsForRepeatedGridLines(this.RepeatGridLinesVert, cell.RepeatGridLinesVert, cell.Row, cell.LastRow, repeatGridLinesRows);

					if (cell.RenderObject == null) continue;

					// if the cell is in a hidden col, we don't want to fragment the object:
					// an object fragmented by only one col defines the corresponding
					// RenderObjectFragment.Visible set to false;
					// fragmented by more than one col cannot have any fragment equal to empty
					// except RenderObject.Fragments[0], otherwise, that empty fragment will
					// throw an exception when RenderStyle will try to draw it.
					// the same is for cells in the hide rows.
					if (notVisibleCols.Count > 0)
					{
						int col;
						// Advances past hidden columns from the cell's first column; ending past
						// LastCol means every spanned column is hidden. Example: a cell on columns
						// 2..3 with both hidden ends at 4 and is skipped.
						for (col = cell.Col; col <= cell.LastCol && notVisibleCols.Contains(col); col++) { }
						if (col > cell.LastCol) continue;
					}
					if (notVisibleRows.Count > 0)
					{
						int row;
						// Same test for rows: content whose rows are all hidden gets no fragment.
						for (row = cell.Row; row <= cell.LastRow && notVisibleRows.Contains(row); row++) { }
						if (row > cell.LastRow) continue;
					}

					// fragmentation
					BuildMainFragmentForChild(fragment, cell.RenderObject);
				}

				if (matrixOfCells != null)
				{
					if (RepeatGridLinesHorz)
					{
						// check boundaries
						if (matrixOfCells.GetLength(0) != fragment.RowsOrdinals.Length)
						{
							repeatGridLinesCols.Clear();
						}
						else
						{
							// i advances only when the entry is kept, because RemoveAt shifts the
							// next candidate into slot i.
							for (int i = 0; i < repeatGridLinesCols.Count; /* none */)
							{
								int j;
								// Scans every row of the candidate column; stopping before the end
								// means some row holds false there.
								for (j = 0; j < matrixOfCells.GetLength(0) && matrixOfCells[j, repeatGridLinesCols[i]]; j++) { }
								if (j < matrixOfCells.GetLength(0))
								{
									// horz grid lines are broken -> splitting col in row direction cannot be repeated
									repeatGridLinesCols.RemoveAt(i);
								}
								else
								{
									i++;
								}
							}
						}
						if (repeatGridLinesCols.Count > 0)
						{
							// Cells that force repeating grid lines remove the columns from Col up
							// to LastCol - 1 from the list.
							foreach (TableCell cell in cells)
							{
								if (cell.RepeatGridLinesHorz == ThreeStateEnum.True)
								{
									for (int col = cell.Col; col < cell.LastCol; col++)
										repeatGridLinesCols.Remove(col);
								}
								if (repeatGridLinesCols.Count <= 0) break;
							}
						}
					}
					if (RepeatGridLinesVert)
					{
						// and check boundaries
						if (matrixOfCells.GetLength(1) != fragment.ColsOrdinals.Length)
						{
							repeatGridLinesRows.Clear();
						}
						else
						{
							// and the same
							for (int i = 0; i < repeatGridLinesRows.Count; /* none */)
							{
								int j;
								for (j = 0; j < matrixOfCells.GetLength(1) && matrixOfCells[repeatGridLinesRows[i], j]; j++) { }
								if (j < matrixOfCells.GetLength(1))
								{
									// vert grid lines are broken -> splitting row in col direction cannot be repeated
									repeatGridLinesRows.RemoveAt(i);
								}
								else
								{
									i++;
								}
							}
						}
						if (repeatGridLinesRows.Count > 0)
						{
							foreach (TableCell cell in cells)
							{
								if (cell.RepeatGridLinesVert == ThreeStateEnum.True)
								{
									for (int row = cell.Row; row < cell.LastRow; row++)
										repeatGridLinesRows.Remove(row);
								}
								if (repeatGridLinesRows.Count <= 0) break;
							}
						}
					}
				}

				// Empty lists are stored as null.
				ResolvedInfo.RepeatGridLinesCols = repeatGridLinesCols.Count == 0 ? null : repeatGridLinesCols;
				ResolvedInfo.RepeatGridLinesRows = repeatGridLinesRows.Count == 0 ? null : repeatGridLinesRows;
			}
			return fragment;
		}

		internal override FragmentResolvedInfo CreateResolvedInfo()
		{
			return new TableResolvedInfo();
		}
		#endregion

		/// <summary>
		/// Asks each fragment in order and reports the first that contains the column range,
		/// returning its position and size through x and size.
		/// </summary>
		internal bool GetColRangePosition(int colNo, int colCount, ref RenderTableFragment rf,
			ref double x, ref double size)
		{
			if (!HasFragments)
				return false;

			foreach (RenderTableFragment fragment in Fragments)
				if (fragment.GetColRangePosition(colNo, colCount, ref x, ref size))
				{
					rf = fragment;
					return true;
				}

			return false;
		}

		internal bool GetRowRangePosition(int rowNo, int rowCount, ref RenderTableFragment rf,
			ref double y, ref double size)
		{
			if (!HasFragments) return false;
			foreach (RenderTableFragment fragment in Fragments)
				if (fragment.GetRowRangePosition(rowNo, rowCount, ref y, ref size))
				{
					rf = fragment;
					return true;
				}
			return false;
		}

		/// <summary>
		/// Same search for a rectangular cell range; rf and bounds are only written on success.
		/// </summary>
		internal bool GetCellRangeBounds(int colNo, int rowNo, int colCount, int rowCount, ref RenderTableFragment rf, ref RectangleD bounds)
		{
			if (!HasFragments) return false;
			foreach (RenderTableFragment fragment in Fragments)
				if (fragment.GetCellRangeBounds(colNo, rowNo, colCount, rowCount, ref bounds))
				{
					rf = fragment;
					return true;
				}
			return false;
		}

		internal TableResolvedInfo ResolvedInfo
		{
			get { return (TableResolvedInfo)base.ResolvedInfo; }
		}

		public override DataBindingModeEnum DataBindingMode
		{
			// The table resolves binding internally when any row or column group is bound, or when
			// any child resolves internally; the base mode bits are added in either case.
			get
			{
				DataBindingModeEnum result = DataBindingModeEnum.None;

				if (ColGroups.DataBindingMode != DataBindingModeEnum.None || RowGroups.DataBindingMode != DataBindingModeEnum.None)
				{
					result = DataBindingModeEnum.Internal;
				}
				else if (HasChildren)
				{
					foreach (RenderObject child in Children)
					{
						if ((child.DataBindingMode & DataBindingModeEnum.Internal) != 0)
						{
							result = DataBindingModeEnum.Internal;
							break;
						}
					}
				}

				return result | base.DataBindingMode;
			}
		}

		/// <summary>
		/// Expands a bound table into a new table. Rows and Cols hold trees of vectors (plain spans
		/// or groups); walking them writes output rows and columns at CurrentRow and CurrentCol,
		/// repeating list-bound groups once per data record.
		/// </summary>
		private class DataBindingResolver
		{
			public RenderTable Original,
				Result;
			public VectorList Rows,
				Cols;
			/// <summary>
			/// Output cursors: CurrentRow grows across the whole walk, CurrentCol restarts at 0 for
			/// every plain row vector; MaxCurrentCol keeps the widest row produced.
			/// </summary>
			public int CurrentRow,
				CurrentCol,
				MaxCurrentCol;
			/// <summary>
			/// Highest output column and row that received a copied cell; Resolve compares them
			/// with the cursors to set final counts.
			/// </summary>
			public int MaxCellsCol,
				MaxCellsRow;
			/// <summary>
			/// Output column indices whose column definition was already copied, so repeated rows
			/// do not copy it again.
			/// </summary>
			public List<int> ProcessedCols;
			/// <summary>
			/// Maps each original user cell group to its single copy in the result table, so ranges
			/// from many blocks are merged into one group.
			/// </summary>
			public Dictionary<UserCellGroup, UserCellGroup> UserCellGroups;

			public DataBindingResolver(RenderTable original)
			{
				Original = original;
				Rows = new VectorList(null);
				Cols = new VectorList(null);
				ProcessedCols = new List<int>();
				UserCellGroups = new Dictionary<UserCellGroup, UserCellGroup>();
			}

			///<exclude/>
			public class Vector
			{
				/// <summary>
				/// A span of original ordinals [Position, Position + Count - 1]; Group is null for
				/// a plain span, and Children holds its nested spans.
				/// </summary>
				public int Position;
				public int Count;
				public TableVectorGroup Group;
				public VectorList Children;
				public VectorList Owner;
				public List<RenderObject> RenderObjects;

				public Vector()
				{
					Children = new VectorList(this);
					RenderObjects = new List<RenderObject>();
				}

				public Vector Parent
				{
					// The parent is the vector owning the list that holds this one; top-level
					// lists have no owner, so this yields null.
					get { return Owner == null ? null : Owner.Owner; }
				}
			}

			///<exclude/>
			public class VectorList : List<Vector>
			{
				public Vector Owner;

				public VectorList(Vector owner)
				{
					Owner = owner;
				}

				private Vector AddVector(int position, int count, TableVectorGroup group)
				{
					Vector result = new Vector();

					result.Position = position;
					result.Count = count;
					result.Owner = this;
					result.Group = group;

					Add(result);
					return result;
				}

				/// <summary>
				/// Splits [startPosition, endPosition] into vectors: each group directly under
				/// parentGroup that lies inside the range becomes a group vector with its own
				/// children, and gaps become plain vectors. Example: range 0..9 with one group at
				/// 2..4 gives (0, 2, plain), (2, 3, group), (5, 5, plain).
				/// </summary>
				public void Prepare(int startPosition, int endPosition, TableVectorGroupCollection groups, TableVectorGroup parentGroup)
				{
					int position = startPosition;
					for (int i = 0; i < groups.Count; i++)
					{
						TableVectorGroup group = groups[i];
						// Only direct children of parentGroup are taken here; deeper groups are
						// picked up by the recursive call on the group's own range.
						if (group.Position >= startPosition && group.LastPosition <= endPosition && group.GetParent() == parentGroup)
						{
							if (group.Position > position)
								AddVector(position, group.Position - position, null);

							Vector vector = AddVector(group.Position, group.Count, group);
							vector.Children.Prepare(group.Position, group.LastPosition, groups, group);
							// Gaps are computed from the previous position, so groups are handled
							// in the order they appear in the collection.
							position = group.LastPosition + 1;
						}
					}
					if (position <= endPosition)
						AddVector(position, endPosition - position + 1, null);
				}
			}

			/// <summary>
			/// Plain row vectors are written once; group vectors go through GenerateRowGroup, which
			/// may repeat their children.
			/// </summary>
			private void WriteRowVectors(VectorList rows, OutlineNode parentOutline)
			{
				foreach (Vector row in rows)
				{
					if (row.Group == null)
						WriteRow(row, parentOutline);
					else
						GenerateRowGroup(row, parentOutline);
				}
			}

			private void WriteColVectors(Vector row, VectorList cols, OutlineNode parentOutline)
			{
				foreach (Vector col in cols)
				{
					if (col.Group == null)
						WriteCol(row, col, parentOutline);
					else
						GenerateColGroup(row, col, parentOutline);
				}
			}

			/// <summary>
			/// Between records of a bound group, group-running aggregates on this binding or a
			/// binding nested under it are reset, and document-running aggregates are reset when
			/// some collected cell content uses them.
			/// </summary>
			private void ResetLinkedAggregates(DataBinding.C1DataBinding dataBinding, List<RenderObject> renderObjects)
			{
				foreach (DataBinding.Aggregate aggregate in dataBinding.Document.DataSchema.Aggregates)
				{
					switch (aggregate.Running)
					{
						case RunningEnum.Group:
							if (aggregate.DataBinding == dataBinding || dataBinding.IsParentFor(aggregate.DataBinding))
								aggregate.ResetValue();
							break;

						case RunningEnum.Document:
							foreach (RenderObject child in renderObjects)
								if (child.ChildrenContainsAggregate(aggregate))
									aggregate.ResetValue();
							break;
					}
				}
			}

			/// <summary>
			/// Writes a column group for the current row vector: a list-bound group repeats its
			/// child columns once per record, then a result column group is created over the
			/// columns written.
			/// </summary>
			private void GenerateColGroup(Vector row, Vector col, OutlineNode parentOutline)
			{
				int curCol = CurrentCol;
				DataBindingModeEnum DataBindingMode = col.Group.DataBindingMode;
				if ((DataBindingMode & DataBindingModeEnum.List) != 0)
				{
					DataBinding.IDataHandler dataHandler = col.Group.DataBinding.DataHandler;
					try
					{
						// Content of the cells under this group within the current row vector,
						// used to decide document-running aggregate resets.
						List<RenderObject> objects = new List<RenderObject>();

						for (int i = 0; i < row.Count; i++)
						{
							for (int j = 0; j < col.Count; j++)
							{
								TableCell mergedCell = Original.Cells.FindCell(row.Position + i, col.Position + j);
								if (mergedCell != null && mergedCell.RenderObject != null)
									objects.Add(mergedCell.RenderObject);
							}
						}

						dataHandler.BeginDataEnumeration();
						bool first = true;
						while (dataHandler.MoveNext())
						{
							// The first record starts from the aggregates' current values; each
							// later record resets the linked ones first.
							if (!first) ResetLinkedAggregates(col.Group.DataBinding, objects);
							first = false;

							OutlineNode outline = col.Group.DataBinding.GenerateOutline(parentOutline);

							int curCol2 = CurrentCol;
							WriteColVectors(row, col.Children, (outline == null) ? parentOutline : outline);
							// The outline node points at the first output column written for this
							// record, captured before writing.
							if (outline != null) outline.Location = Result.Cols[curCol2];
						}
					}
					finally
					{
						// Enumeration is ended even if writing throws.
						dataHandler.EndDataEnumeration();
					}
				}
				else
				{
					WriteColVectors(row, col.Children, parentOutline);
				}

				// Spans from the column where the group started to the current cursor.
				TableVectorGroup resultGroup = Result.ColGroups[curCol, CurrentCol - curCol];

				// Style expressions are evaluated in the context of the original table and written
				// into the result group's styles.
				resultGroup.AssignFrom(col.Group);
				if (col.Group.HasStyle && col.Group.Style.HasExprs)
					Style.ResolveStyleProperties(Original, col.Group.Style, resultGroup.Style);
				if (col.Group.HasCellStyle && col.Group.CellStyle.HasExprs)
					Style.ResolveStyleProperties(Original, col.Group.CellStyle, resultGroup.CellStyle);
			}

			/// <summary>
			/// Row counterpart of GenerateColGroup; the cell content collected for aggregate resets
			/// covers every original column of the group's rows.
			/// </summary>
			private void GenerateRowGroup(Vector row, OutlineNode parentOutline)
			{
				int curRow = CurrentRow;
				DataBindingModeEnum DataBindingMode = row.Group.DataBindingMode;
				if ((DataBindingMode & DataBindingModeEnum.List) != 0)
				{
					DataBinding.IDataHandler dataHandler = row.Group.DataBinding.DataHandler;
					try
					{
						List<RenderObject> objects = new List<RenderObject>();

						int colCount = Original.Cols.Count;
						for (int i = 0; i < row.Count; i++)
						{
							for (int j = 0; j < colCount; j++)
							{
								TableCell mergedCell = Original.Cells.FindCell(row.Position + i, j);
								if (mergedCell != null && mergedCell.RenderObject != null)
									objects.Add(mergedCell.RenderObject);
							}
						}

						dataHandler.BeginDataEnumeration();
						bool first = true;
						while (dataHandler.MoveNext())
						{
							if (!first) ResetLinkedAggregates(row.Group.DataBinding, objects);
							first = false;

							OutlineNode outline = row.Group.DataBinding.GenerateOutline(parentOutline);

							int curRow2 = CurrentRow;
							// Children are written once per record, so a group of 2 template rows
							// over 3 records yields 6 output rows.
							WriteRowVectors(row.Children, (outline == null) ? parentOutline : outline);
							if (outline != null) outline.Location = Result.Rows[curRow2];
						}
					}
					finally
					{
						dataHandler.EndDataEnumeration();
					}
				}
				else
				{
					WriteRowVectors(row.Children, parentOutline);
				}

				// A result row group is created only when at least one row was produced, so an
				// empty data source leaves no group behind.
				if (CurrentRow > curRow)
				{
					TableVectorGroup resultGroup = Result.RowGroups[curRow, CurrentRow - curRow];

					resultGroup.AssignFrom(row.Group);
					if (row.Group.HasStyle && row.Group.Style.HasExprs)
						Style.ResolveStyleProperties(Original, row.Group.Style, resultGroup.Style);
					if (row.Group.HasCellStyle && row.Group.CellStyle.HasExprs)
						Style.ResolveStyleProperties(Original, row.Group.CellStyle, resultGroup.CellStyle);
				}
			}

			/// <summary>
			/// Copies the original cells of the block starting at (row, col) to the output block
			/// starting at (CurrentRow, CurrentCol); the cursors are not moved here.
			/// </summary>
			private void WriteCells(int row, int col, int rowCount, int colCount, OutlineNode parentOutline)
			{
				for (int i = 0; i < rowCount; i++)
				{
					for (int j = 0; j < colCount; j++)
					{
						TableCell cell = Original.Cells.FindCell(row + i, col + j);
						if (cell != null)
						{
							MaxCellsCol = Math.Max(MaxCellsCol, j + CurrentCol);
							MaxCellsRow = Math.Max(MaxCellsRow, i + CurrentRow);

							TableCell resultCell = Result.Cells[i + CurrentRow, j + CurrentCol];
							// Copies cell settings, passing true only for the last flag; content
							// is copied separately below.
							resultCell.AssignFrom(cell, false, false, false, true);
							if (cell.HasStyle && cell.Style.HasExprs)
								Style.ResolveStyleProperties(cell, cell.Style, resultCell.Style);
							if (cell.HasCellStyle && cell.CellStyle.HasExprs)
								Style.ResolveStyleProperties(cell, cell.CellStyle, resultCell.CellStyle);

							if (cell.RenderObject != null)
							{
								// List-bound content inside a cell is reported as a document
								// warning, and its copy is still added.
								if ((cell.RenderObject.DataBindingMode & DataBindingModeEnum.List) != 0)
									Original.Document.AddWarning(GenerateErrorEnum.DataBinding, cell.RenderObject, Strings.RenderObject.Errors.DataBindingInCell);

								// The content's data-bound copy is placed into the result cell.
								cell.RenderObject.AddDataBindingCopy(null, resultCell, parentOutline);
							}
						}
					}
				}
			}

			/// <summary>
			/// Copies the parts of user cell groups that overlap the current block, shifted to the
			/// output position and merged with ranges already written for the same group.
			/// </summary>
			private void WriteUserCellGroups(int row, int col, int rowCount, int colCount)
			{
				Rectangle currentArea = new Rectangle(col, row, colCount, rowCount);

				foreach (UserCellGroup group in Original.UserCellGroups)
					for (int i = 0; i < group.Ranges.Length; i++)
					{
						if (group.Ranges[i].IntersectsWith(currentArea))
						{
							UserCellGroup resultGroup;
							if (UserCellGroups.ContainsKey(group))
							{
								resultGroup = UserCellGroups[group];
							}
							else
							{
								resultGroup = new UserCellGroup();
								resultGroup.AssignFrom(group);

								UserCellGroups.Add(group, resultGroup);
								Result.UserCellGroups.Add(resultGroup);

								// resolve exprs in style
								IScriptContext owner = null;
								// Style expressions of a new group copy are evaluated in the
								// context of the owner of the column group binding at this column,
								// else the row group binding at this row, else the original table.
								DataBinding.C1DataBinding binding = Original.ColGroups.GetDataBinding(col);
								if (binding != null)
								{
									owner = binding.Owner as IScriptContext;
								}
								else
								{
									binding = Original.RowGroups.GetDataBinding(row);
									if (binding != null)
										owner = binding.Owner as IScriptContext;
								}
								if (owner == null) owner = Original;

								if (group.HasStyle && group.Style.HasExprs)
									Style.ResolveStyleProperties(owner, group.Style, resultGroup.Style);
								if (group.HasCellStyle && group.CellStyle.HasExprs)
									Style.ResolveStyleProperties(owner, group.CellStyle, resultGroup.CellStyle);
							}

							// add offset to group range
							Rectangle resultRange = Rectangle.Intersect(currentArea, group.Ranges[i]);
							resultRange.Offset(CurrentCol - col, CurrentRow - row);

							// compacting added group ranges if need
							bool rangeCompacted = false;
							if (resultGroup.Ranges != null)
							{
								// A range merges into an existing one sharing the same column span
								// and touching it above or below, or sharing the same row span and
								// touching it left or right. Example: (X 0, Y 0, W 2, H 1) plus (X
								// 0, Y 1, W 2, H 1) becomes height 2.
								for (int j = 0; j < resultGroup.Ranges.Length; j++)
								{
									if (resultGroup.Ranges[j].Width == resultRange.Width && resultGroup.Ranges[j].X == resultRange.X)
									{
										if (resultGroup.Ranges[j].Y == resultRange.Bottom)
										{
											resultGroup.Ranges[j].Y -= resultRange.Height;
											resultGroup.Ranges[j].Height += resultRange.Height;
											rangeCompacted = true;
											break;
										}
										else if (resultGroup.Ranges[j].Bottom == resultRange.Top)
										{
											resultGroup.Ranges[j].Height += resultRange.Height;
											rangeCompacted = true;
											break;
										}
									}
									if (resultGroup.Ranges[j].Height == resultRange.Height && resultGroup.Ranges[j].Y == resultRange.Y)
									{
										if (resultGroup.Ranges[j].X == resultRange.Right)
										{
											resultGroup.Ranges[j].X -= resultRange.Width;
											resultGroup.Ranges[j].Width += resultRange.Width;
											rangeCompacted = true;
											break;
										}
										else if (resultGroup.Ranges[j].Right == resultRange.Left)
										{
											resultGroup.Ranges[j].Width += resultRange.Width;
											rangeCompacted = true;
											break;
										}
									}
								}
								// No neighbour matched, so the ranges array grows by one and the
								// new range fills the last slot below.
								if (!rangeCompacted)
								{
									Rectangle[] ranges = resultGroup.Ranges;
									Array.Resize(ref ranges, ranges.Length + 1);
									resultGroup.RangesInt = ranges;
								}
							}
							else
							{
								resultGroup.RangesInt = new Rectangle[1];
							}

							// a compacted range needs no new slot
							if (rangeCompacted)
								continue;

							resultGroup.Ranges[resultGroup.Ranges.Length - 1] = resultRange;
						}
					}

			}
			/// <summary>
			/// Writes one block of the current row vector, copies each column definition once per
			/// output column index, then moves CurrentCol past the block.
			/// </summary>
			private void WriteCol(Vector row, Vector col, OutlineNode parentOutline)
			{
				WriteCells(row.Position, col.Position, row.Count, col.Count, parentOutline);
				WriteUserCellGroups(row.Position, col.Position, row.Count, col.Count);

				for (int i = 0; i < col.Count; i++)
	            {
					// Column definitions are copied by the first row that reaches an output
					// column; later rows skip it.
					if (!ProcessedCols.Contains(CurrentCol + i))
					{
						ProcessedCols.Add(CurrentCol + i);

						TableCol originalCol = Original.Cols.FindCol(col.Position + i);
						if (originalCol != null)
						{
							Result.Cols[CurrentCol + i].AssignFrom(originalCol);
							if (originalCol.HasStyle && originalCol.Style.HasExprs)
								Style.ResolveStyleProperties(originalCol, originalCol.Style, Result.Cols[CurrentCol + i].Style);
							if (originalCol.HasCellStyle && originalCol.CellStyle.HasExprs)
								Style.ResolveStyleProperties(originalCol, originalCol.CellStyle, Result.Cols[CurrentCol + i].CellStyle);
						}
					}
				}

				CurrentCol += col.Count;
				MaxCurrentCol = Math.Max(MaxCurrentCol, CurrentCol);
			}

			private void WriteRow(Vector row, OutlineNode parentOutline)
			{
				// Every plain row vector starts its columns at output column 0.
				CurrentCol = 0;
				WriteColVectors(row, Cols, parentOutline);

				for (int i = 0; i < row.Count; i++)
				{
					TableRow originalRow = Original.Rows.FindRow(row.Position + i);
					if (originalRow != null)
					{
						// Row definitions are copied for every output row, with expressions
						// resolved against the original row.
						Result.Rows[CurrentRow + i].AssignFrom(originalRow);
						if (originalRow.HasStyle && originalRow.Style.HasExprs)
							Style.ResolveStyleProperties(originalRow, originalRow.Style, Result.Rows[CurrentRow + i].Style);
						if (originalRow.HasCellStyle && originalRow.CellStyle.HasExprs)
							Style.ResolveStyleProperties(originalRow, originalRow.CellStyle, Result.Rows[CurrentRow + i].CellStyle);
					}
				}

				CurrentRow += row.Count;
			}

			/// <summary>
			/// Entry point: builds the vector trees, makes an empty result table with the
			/// original's table-level settings, writes all rows, then widens the counts when the
			/// cursors went past the last copied cell.
			/// </summary>
			public void Resolve(OutlineNode parentOutline)
			{
				int rowCount = Original.Rows.Count;
				int colCount = Original.Cols.Count;

				// With no rows or columns, endPosition is -1 and Prepare adds no vectors, so
				// nothing is written.
				Rows.Prepare(0, rowCount - 1, Original.RowGroups, null);
				Cols.Prepare(0, colCount - 1, Original.ColGroups, null);

				Result = new RenderTable(Original.Document);
				// Copies with assignHyperlink true and all other flags false, including
				// assignElements, so the result starts with no rows, columns, cells or groups.
				Result.AssignFrom(Original, false, false, false, true, false, false, false);

				WriteRowVectors(Rows, parentOutline);

				// Counts are set only when blocks produced more columns or rows than the highest
				// copied cell implies.
				if (MaxCurrentCol > MaxCellsCol + 1)
					Result.Cols.Count = MaxCurrentCol;
				if (CurrentRow > MaxCellsRow + 1)
					Result.Rows.Count = CurrentRow;
			}
		}
		#region Fragmentation
		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override RenderObject CreateDataBindingCopy(OutlineNode parentOutline)
		{
			// Tables without internally resolved binding are copied by the base class.
			if ((DataBindingMode & DataBindingModeEnum.Internal) == 0)
				return base.CreateDataBindingCopy(parentOutline);

			DataBindingResolver resolver = new DataBindingResolver(this);
			resolver.Resolve(parentOutline);

			if (HasChildren)
			{
				// Each extra copy of a child adds to the document's progress maximum.
				foreach (RenderObject child in Children)
					if (child.Copies != null)
						Document.ProgressMax += child.Copies.Count - 1;
			}
			return resolver.Result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override void ResolveChildrenDataBinding(RenderObject copiesParent, OutlineNode parentOutline)
		{
			// With internal binding the resolver already copied the cell content through
			// AddDataBindingCopy, so the base step runs only otherwise.
			if ((DataBindingMode & DataBindingModeEnum.Internal) == 0)
				base.ResolveChildrenDataBinding(copiesParent, parentOutline);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override DataBinding.C1DataBinding GetDataBindingForChild(RenderObject child)
		{
			// For a child in a cell, a column group binding at its column is preferred to a row
			// group binding at its row.
			if (child.TableCellInt == null)
				return base.GetDataBindingForChild(child);

			DataBinding.C1DataBinding dataBinding = ColGroups.GetDataBinding(child.TableCellInt.Col);
			if (dataBinding != null)
				return dataBinding;

			dataBinding = RowGroups.GetDataBinding(child.TableCellInt.Row);
			if (dataBinding != null)
				return dataBinding;

			return base.GetDataBindingForChild(child);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		protected override void InternalResetLayoutDimensions(RefDim dimensions)
		{
			base.InternalResetLayoutDimensions(dimensions);

			// reset layouting dimensions
			TableResolvedInfo resolvedInfo = ResolvedInfo;
			resolvedInfo.GridLinesResolved = false;
			resolvedInfo.ColsResolved = false;
			resolvedInfo.RowsResolved = false;
			resolvedInfo.VertHeadersResolved = false;
			resolvedInfo.HorzHeadersResolved = false;
		}

		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override int GetApproximateCountOfFragmentsToProcess()
		{
			// Estimates pages as the main fragment's visible rows divided by the average rows per
			// produced fragment, rounded up. Example: 60 rows over 3 fragments averages 20; a main
			// fragment of 50 rows gives 2 remainder 10, so 3.
			int rowsCount = 0;
			for (int i = 0; i < this.Fragments.Count; i++)
			{
				rowsCount += ((RenderTableFragment)Fragments[i]).RowsOrdinals.Length;
			}
			int rowsCountOfMainFragment = ((RenderTableFragment)this.MainFragmentInt).RowsOrdinals.Length;
			// No rows in any fragment yields an estimate of 1.
			if (rowsCount == 0) return 1;
			rowsCount = rowsCount / this.Fragments.Count; // aproximate count of rows on the regular page
			int approximateFragments = rowsCountOfMainFragment / rowsCount;
			if (rowsCountOfMainFragment % rowsCount != 0) approximateFragments++;
			return approximateFragments;
		}
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		///<exclude/>
		private void AnalyseVectorsForRepeatedGridLines(bool tableRepeatGridLines, ThreeStateEnum cellRepeatGridLines, int cellStart, int cellEnd, List<int> vectors)
		{
			// When the table repeats grid lines, the list gets the ordinals of cells that set
			// False; when it does not, the ordinals of cells that set True. Each ordinal from
			// cellStart to cellEnd is added once.
			if (tableRepeatGridLines)
			{
				if (cellRepeatGridLines == ThreeStateEnum.False)
				{
					for (int i = cellStart; i <= cellEnd; i++)
					{
						if (!vectors.Contains(i)) vectors.Add(i);
					}
				}
			}
			else if (cellRepeatGridLines == ThreeStateEnum.True)
			{
				for (int i = cellStart; i <= cellEnd; i++)
				{
					if (!vectors.Contains(i)) vectors.Add(i);
				}
			}
		}
	}
	#endregion
}
