/*
 * Defines groups of table rows or columns and groups of arbitrary cell ranges, each able to carry
 * its own Style and CellStyle. A TableVectorGroup covers Count consecutive vectors starting at
 * Position and can also act as a page or column header or footer and hold a data binding.
 * TableVectorGroupCollection holds the groups for one vector collection: it finds or creates
 * groups by (position, count), shifts or trims their ranges when vectors are inserted or deleted,
 * and resolves style values and data bindings by position. UserCellGroup covers rectangles of
 * cells, and both group kinds report their laid-out page, bounds and description through
 * IDocumentLocation.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel;
using C1.FenleVel.Serialization;
using C1.FenleVel.Util;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Scripting;

namespace C1.FenleVel {
	#region TableVectorGroup Page Layout
	//
	// Page Layout
	//
	[C1ClassSerialization(true)]
	public class TableVectorGroup: IComparable, IStyleOwner, IDocumentLocation, IDataBindingOwner, IScriptContext {
		/// <summary>
		/// Parameterless constructor used when deserializing; owner, position and count are then
		/// filled from the serialized fields.
		/// </summary>
		internal TableVectorGroup() {
		}

		/// <summary>
		/// Binds the group to its collection, which must be set before Table, the header/footer
		/// setters or the location members are used, since all of them go through _owner.
		/// </summary>
		internal TableVectorGroup(TableVectorGroupCollection owner, int startNumber, int count) {
			_owner = owner;
			_position = startNumber;
			_count = count;
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeStyle() {
			// Serializes the style only if it has been created and carries its own values or
			// children, so a style created just by reading Style is not written out.
			return (this._style != null && (!_style.IsEmpty() || _style.ChildCount > 0));
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeCellStyle() {
			return (_cellStyle != null && (!_cellStyle.IsEmpty() || _cellStyle.ChildCount > 0));
		}

		internal void SetCount(int count) {
			_count = count;
		}

		/// <summary>
		/// Registers fonts only from styles that already exist, without creating them through the
		/// lazy Style or CellStyle getters.
		/// </summary>
		internal void GetFonts(C1PrintDocument.UniqueFonts fonts) {
			if (_style != null) {
				fonts.AddStyle(_style);
			}
			if (_cellStyle != null) {
				fonts.AddStyle(_cellStyle);
			}
		}

		//
		// Fields
		//
		[C1ParentReference]
		TableVectorGroupCollection _owner;

		/// <summary>
		/// _position is the index of the first row or column in the group; it is serialized as
		/// StartNumber.
		/// </summary>
		[XmlAttribute("StartNumber")]
		int _position;

		[XmlAttribute("Count")]
		int _count;

		/// <summary>
		/// Bit masks packed into _flags; a group can hold several roles at once, such as both
		/// PageHeader and ColumnHeader.
		/// </summary>
		internal const int c_flgCanSplit = 0x0001;
		internal const int c_flgPageHeader = 0x0002;
		internal const int c_flgPageFooter = 0x0004;
		internal const int c_flgColumnHeader = 0x0008;
		internal const int c_flgColumnFooter = 0x0010;
		/// <summary>
		/// New groups start with only CanSplit set, so they may break across pages until that is
		/// turned off.
		/// </summary>
		internal const int c_DefFlags = c_flgCanSplit;

		[XmlAttribute("Flags")]
		[System.ComponentModel.DefaultValue((int)(c_DefFlags))]
		int _flags = c_DefFlags;

		/// <summary>
		/// Minimum number of vectors wanted before and after this group; these are only stored and
		/// copied here.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		[XmlAttribute("MinVectorsBefore")]
		int _minVectorsBefore;

		[System.ComponentModel.DefaultValue(0)]
		[XmlAttribute("MinVectorsAfter")]
		int _minVectorsAfter;

		/// <summary>
		/// Style and CellStyle stay null until first read through their properties, which create
		/// inline styles owned by this group.
		/// </summary>
		[C1ReferenceDest]
		[XmlElement("Style")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		Style _style;

		[C1ReferenceDest]
		[XmlElement("CellStyle")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		Style _cellStyle;

		/// <summary>
		/// Created on first read of DataBinding; while it is null, DataBindingMode reports None.
		/// </summary>
		[C1ReferenceDest]
		[XmlElement("DataBinding")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		C1DataBinding _dataBinding;


		/// <summary>
		/// Internal setters used by the collection to move or resize the group without any checks.
		/// </summary>
		internal int StartNumberInt {
			get {
				return _position;
			}
			set {
				_position = value;
			}
		}

		internal int CountInt {
			get {
				return _count;
			}
			set {
				_count = value;
			}
		}

		//
		// Methods
		//
		public void AssignFrom(TableVectorGroup source) {
			// Copies formatting and roles only; position, count and data binding are not copied.
			// Flags are copied directly, so the one-header-per-collection checks in the setters
			// are not run.
			_flags = source._flags;
			_minVectorsAfter = source._minVectorsAfter;
			_minVectorsBefore = source._minVectorsBefore;
			// Reading this.Style creates the target style if needed before copying; a null source
			// style resets the target to null.
			if (source._style != null) {
				this.Style.AssignNonInheritedFrom(source.Style);
			} else {
				_style = null;
			}
			if (source._cellStyle != null) {
				this.CellStyle.AssignNonInheritedFrom(source.CellStyle);
			} else {
				_cellStyle = null;
			}
		}

		//
		// Properties
		//
		public TableVectorGroupCollection Owner {
			get {
				return this._owner;
			}
		}

		public RenderTable Table {
			get {
				return _owner.Table;
			}
		}

		public int Position {
			get {
				return this._position;
			}
		}

		public int Count {
			get {
				return this._count;
			}
		}

		/// <summary>
		/// Index of the last vector in the group, inclusive: Position 3 and Count 4 give 6.
		/// </summary>
		public int LastPosition {
			get {
				return this._position + this._count - 1;
			}
		}

		public bool CanSplit {
			get {
				return Utils.GetFlag(_flags, c_flgCanSplit);
			}
			set {
				Utils.SetFlag(ref _flags, c_flgCanSplit, value);
			}
		}

		public bool PageHeader {
			get {
				return Utils.GetFlag(_flags, c_flgPageHeader);
			}
			set {
				// Setting the current value returns early, which also prevents a group that
				// already is the page header from failing the uniqueness check against itself.
				if (PageHeader == value)
					return;
				// Only one group in the collection may be the page header; turning it off is
				// always allowed.
				if (value && _owner.GetPageHeader() != null)
					throw new Exception(Strings.TableVectorGroup.Errors.PageHeaderDefinedAlready);
				Utils.SetFlag(ref _flags, c_flgPageHeader, value);
			}
		}

		public bool PageFooter {
			get {
				return Utils.GetFlag(_flags, c_flgPageFooter);
			}
			set {
				if (PageFooter == value)
					return;
				if (value && _owner.GetPageFooter() != null)
					throw new Exception(Strings.TableVectorGroup.Errors.PageFooterDefinedAlready);
				Utils.SetFlag(ref _flags, c_flgPageFooter, value);
			}
		}

		public bool ColumnHeader {
			get {
				return Utils.GetFlag(_flags, c_flgColumnHeader);
			}
			set {
				if (ColumnHeader == value)
					return;
				if (value && _owner.GetColumnHeader() != null)
					throw new Exception(Strings.TableVectorGroup.Errors.ColumnHeaderDefinedAlready);
				Utils.SetFlag(ref _flags, c_flgColumnHeader, value);
			}
		}

		public bool ColumnFooter {
			get {
				return Utils.GetFlag(_flags, c_flgColumnFooter);
			}
			set {
				if (ColumnFooter == value)
					return;
				if (value && _owner.GetColumnFooter() != null)
					throw new Exception(Strings.TableVectorGroup.Errors.ColumnFooterDefinedAlready);
				Utils.SetFlag(ref _flags, c_flgColumnFooter, value);
			}
		}

		public TableHeaderEnum Header {
			get {
				TableHeaderEnum ret = TableHeaderEnum.None;
				if (this.PageHeader) {
					ret |= TableHeaderEnum.Page;
				}
				if (this.ColumnHeader) {
					ret |= TableHeaderEnum.Column;
				}
				return ret;
			}
			// Applies PageHeader first and ColumnHeader second, so if the column-header check
			// throws, the page-header change has already been made.
			set {
				this.PageHeader = (value & TableHeaderEnum.Page) != 0;
				this.ColumnHeader = (value & TableHeaderEnum.Column) != 0;
			}
		}

		public TableFooterEnum Footer {
			get {
				TableFooterEnum ret = TableFooterEnum.None;
				if (this.PageFooter) {
					ret |= TableFooterEnum.Page;
				}
				if (this.ColumnFooter) {
					ret |= TableFooterEnum.Column;
				}
				return ret;
			}
			set {
				this.PageFooter = (value & TableFooterEnum.Page) != 0;
				this.ColumnFooter = (value & TableFooterEnum.Column) != 0;
			}
		}

		public int MinVectorsBefore {
			get {
				return _minVectorsBefore;
			}
			set {
				_minVectorsBefore = value;
			}
		}

		public int MinVectorsAfter {
			get {
				return _minVectorsAfter;
			}
			set {
				_minVectorsAfter = value;
			}
		}

		/// <summary>
		/// Lazily creates an inline style owned by this group; reading this property alone makes
		/// HasStyle true.
		/// </summary>
		public Style Style {
			get {
				if (null == _style) {
					_style = Style.CreateInlineStyle(this);
				}
				return _style;
			}
		}

		public Style CellStyle {
			get {
				if (null == _cellStyle) {
					_cellStyle = Style.CreateInlineStyle(this);
				}
				return _cellStyle;
			}
		}

		[Obsolete("Use Position instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public int StartNumber {
			get {
				return _position;
			}
		}

		[Obsolete("Use LastPosition instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public int LastNumber {
			get {
				return LastPosition;
			}
		}

		#region IComparable Members

		/// <summary>
		/// Orders by Position ascending, then by Count descending, so an enclosing group sorts
		/// before the smaller groups that start at the same place. A Point (X = position, Y =
		/// count) is also accepted, matching the keys built by FindGroup and the two-argument
		/// indexer.
		/// </summary>
		int IComparable.CompareTo(object obj) {
			Point gr;
			TableVectorGroup group = obj as TableVectorGroup;
			if(group != null) {
				gr = new Point(group._position, group._count);
			} else {
				gr = (Point)obj;
			}
			// For example, this group (2, 5) against key (2, 3): d is 0, so 3 - 5 = -2 and this
			// group sorts first.
			int d = _position - gr.X;
			if(d == 0) {
				return gr.Y - _count;
			}
			return d;
		}

		#endregion

		#region IStyleOwner Members

		/// <summary>
		/// Group styles resolve no values from the group itself; ambient values come from
		/// AmbientParent, which is the table.
		/// </summary>
		object IStyleOwner.GetProp(int propKey, IScriptContext context) {
			return null;
		}

		object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context) {
			return null;
		}

		object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context) {
			return null;
		}

		Style IStyleOwner.Style {
			get {
				return Style;
			}
		}

		IStyleOwner IStyleOwner.AmbientParent {
			get {
				return Table;
			}
		}

		Dictionary IStyleOwner.Dictionary {
			get {
				return ((IStyleOwner)Table).Dictionary;
			}
		}

		EmbeddedFontCollection IStyleOwner.EmbeddedFonts {
			get {
				return ((IStyleOwner)Table).EmbeddedFonts;
			}
		}
		#endregion

		/// <summary>
		/// Internal method for finding parent group.
		/// </summary>
		/// <returns>Returns null if not found.</returns>
		internal TableVectorGroup GetParent() {
			// Scans backwards from the entry just before this one and returns the nearest earlier
			// group whose range fully contains this group's range.
			int group = Owner.IndexOf(this)-1;
			while(group >= 0) {
				// Equal ranges also match, so a duplicate range earlier in the list counts as a
				// parent.
				if(Owner[group].Position <= Position && Owner[group].LastPosition >= LastPosition) {
					break;
				} else {
					--group;
				}
			}
			if(group < 0) {
				return null;
			} else {
				return Owner[group];
			}
		}

		/// <summary>
		/// Internal method for finding active data binding group.
		/// </summary>
		internal C1DataBinding GetActiveDataBinding() {
			// Walks from this group up through its parents and returns the first binding whose
			// mode has the List bit set; groups with other modes are skipped.
			for(TableVectorGroup group = this; group != null; group = group.GetParent()) {
				if((group.DataBindingMode & DataBindingModeEnum.List) != 0) {
					return group.DataBinding;
				}
			}
			return null;
		}

		internal bool HasStyle {
			get {
				return this._style != null;
			}
		}

		internal bool HasCellStyle {
			get {
				return this._cellStyle != null;
			}
		}

		#region IDataBinding Members
		public C1DataBinding DataBinding {
			get {
				if(_dataBinding == null) {
					_dataBinding = new C1DataBinding(this);
				}
				return _dataBinding;
			}
		}

		/// <summary>
		/// Reads the mode without creating a binding, unlike DataBinding, which allocates one.
		/// </summary>
		public bool DataBindingDefined {
			get {
				return DataBindingMode != DataBindingModeEnum.None;
			}
		}

		public DataBindingModeEnum DataBindingMode {
			get {
				if(_dataBinding != null) {
					return _dataBinding.Mode;
				} else {
					return DataBindingModeEnum.None;
				}
			}
		}

		#endregion
		#region IDocumentLocation Members

		C1Page IDocumentLocation.Page {
			get {
				// Whether the group stands for columns or rows is found by comparing the owner
				// with the table's ColGroups and RowGroups; an owner that is neither has no
				// location.
				if(Owner == Table.ColGroups) {
					RenderTableFragment fragment = null;
					double col = 0;
					double width = 0;
					// A false result means the range has no position in the laid-out table, and
					// the group then reports no page.
					if(Table.GetColRangePosition(Position, Count, ref fragment, ref col, ref width) == false) {
						return null;
					}
					return fragment.Page;
				} else if(Owner == Table.RowGroups) {
					RenderTableFragment fragment = null;
					double row = 0;
					double height = 0;
					if(Table.GetRowRangePosition(Position, Count, ref fragment, ref row, ref height) == false) {
						return null;
					}
					return fragment.Page;
				}
				return null;
			}
		}

		RectangleD IDocumentLocation.Location {
			get {
				RectangleD pos;
				RenderTableFragment fragment = null;
				if(Owner == Table.ColGroups) {
					double col = 0;
					double width = 0;
					if(Table.GetColRangePosition(Position, Count, ref fragment, ref col, ref width) == false) {
						return RectangleD.Empty;
					}
					// A column group spans the full inner height of its fragment, and a row group
					// below spans its full inner width.
					pos = new RectangleD(col, 0, width, fragment.InnerHeight);
				} else if(Owner == Table.RowGroups) {
					double row = 0;
					double height = 0;
					if(Table.GetRowRangePosition(Position, Count, ref fragment, ref row, ref height) == false) {
						return RectangleD.Empty;
					}
					pos = new RectangleD(0, row, fragment.InnerWidth, height);
				} else {
					return RectangleD.Empty;
				}
				// Converts from fragment-inner coordinates to page coordinates: first by the
				// fragment's inner offset, then by the fragment's top-left on the page.
				pos.Offset(fragment.InnerLeft, fragment.InnerTop);
				pos.Offset(fragment.BoundsOnPage.TopLeft);
				return pos;
			}
		}

		string IDocumentLocation.Description {
			get {
				RenderTableFragment fragment = null;
				double pos = 0;
				double length = 0;
				string fmt = string.Empty;
				if(Owner == Table.ColGroups) {
					if(Table.GetColRangePosition(Position, Count, ref fragment, ref pos, ref length) == false) {
						return string.Empty;
					}
					fmt = Strings.DocumentLocation.TableCol;
				} else if(Owner == Table.RowGroups) {
					if(Table.GetRowRangePosition(Position, Count, ref fragment, ref pos, ref length) == false) {
						return string.Empty;
					}
					fmt = Strings.DocumentLocation.TableRow;
				}
				else return string.Empty;
				// Reports a 1-based vector number, so Position 0 is shown as 1, along with the
				// page number of the fragment found.
				return string.Format(fmt, Position + 1, fragment.Page.PageNo);
			}
		}

		UnitTypeEnum IDocumentLocation.LocationUnit {
			get {
				return Table.Document.ResolvedUnit;
			}
		}

		float IDocumentLocation.LocationDpi {
			get {
				return Table.Document.CreationDpi;
			}
		}

		#endregion
		#region IDataBindingOwner Members

		C1PrintDocument IDataBindingOwner.GetDocument() {
			return Table.Document;
		}

		C1DataBinding IDataBindingOwner.GetParentDataBinding(C1DataBinding child) {
			// Starts from the parent rather than this group and accepts any mode other than None;
			// if no ancestor group is bound, the table's own parent binding lookup is used.
			for(TableVectorGroup group = GetParent(); group != null; group = group.GetParent()) {
				if(group.DataBindingMode != DataBindingModeEnum.None) {
					return group.DataBinding;
				}
			}
			return ((IDataBindingOwner)Owner.Table).GetParentDataBinding(child);
		}

		IDocumentLocation IDataBindingOwner.GetDocumentLocation() {
			return this;
		}
		#endregion
		#region IScriptContext Members

		C1PrintDocument IScriptContext.Document {
			get { return Table.Document; }
		}

		/// <summary>
		/// Scripts evaluated for a group get no page, no hyperlink and no substitution of dependent
		/// values.
		/// </summary>
		bool IScriptContext.SubstituteDependedValues {
			get { return false; }
		}

		C1Page IScriptContext.Page {
			get { return null; }
		}

		C1DataBinding IScriptContext.GetActiveDataBinding() {
			return GetActiveDataBinding();
		}

		C1Hyperlink IScriptContext.Hyperlink {
			get { return null; }
		}

		#endregion
	}

	[C1ClassSerialization(true)]
	public class TableVectorGroupCollection: Util.FastList {
		/// <summary>
		/// Vector collection this group list belongs to; Table reaches the RenderTable through its
		/// owner.
		/// </summary>
		TableVectorCollection _vectors;

		//
		// Constructors
		//
		internal TableVectorGroupCollection() {
		}

		internal TableVectorGroupCollection(TableVectorCollection vectors) {
			this._vectors = vectors;
		}

		//
		// Methods
		//
		internal void Delete(int position, int count) {
			// last is exclusive: deleting position 4 with count 2 removes vectors 4 and 5, and
			// last is 6.
			int last = position+count;
			int i = 0;
			while(i < InnerList.Count) {
				TableVectorGroup group = this[i];
				// Group starts before the deleted range; it changes only if it reaches into that
				// range.
				if(group.Position < position) {
					if(group.LastPosition >= position) {
						if(group.LastPosition < last) {
							// Ends inside the range, so it is cut back to end just before it:
							// group 2..5 with 4..5 deleted becomes 2..3.
							group.CountInt = position - group.Position;
						} else {
							// Spans the whole deleted range and shrinks by count: group 2..8 with
							// 4..5 deleted becomes 2..6.
							group.CountInt -= count;
						}
					}
				} else if(group.Position < last) {
					// Group starts inside the deleted range; if it runs past the range, its
					// surviving tail is moved to start at position.
					if(group.LastPosition >= last) {
						// Group 5..8 with 4..6 deleted (last 7): count becomes 8 - 7 + 1 = 2 and
						// start becomes 4, giving 4..5.
						group.CountInt = group.LastPosition - last + 1;
						group.StartNumberInt = position;
					} else {
						// Group lies entirely inside the deleted range and is removed; continue
						// skips ++i because the next group has moved into slot i.
						InnerList.RemoveAt(i);
						continue;
					}
				} else {
					// Group lies wholly after the deleted range and moves back by count.
					group.StartNumberInt -= count;
				}
				++i;
			}
		}

		internal void Insert(int position, int count) {
			// Groups that end before position are untouched; a group starting exactly at position
			// is shifted rather than grown, so new vectors go before it.
			foreach(TableVectorGroup group in InnerList) {
				if(group.LastPosition >= position) {
					// Group 3..5 with 2 vectors inserted at 4 grows to 3..7, while a group
					// starting at 4 moves to 6.
					if(group.Position < position) {
						group.CountInt += count;
					} else {
						group.StartNumberInt += count;
					}
				}
			}
		}

		internal object GetPropValueNoDefTable(int position, int propKey, IScriptContext context) {
			// First group in list order that covers position and has a non-null value wins.
			// Reading group.Style creates an empty inline style on each covering group that has
			// none.
			foreach(TableVectorGroup group in InnerList) {
				if(group.Position <= position && group.LastPosition >= position) {
					object val;
					if((val = group.Style.GetPropValueNoDefTable(propKey, context)) != null) {
						return val;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same lookup as GetPropValueNoDefTable, but against each covering group's CellStyle.
		/// </summary>
		internal object GetPropValueNoDefTableFromCellStyle(int position, int propKey, IScriptContext context) {
			foreach(TableVectorGroup group in InnerList) {
				if(group.Position <= position && group.LastPosition >= position) {
					object val;
					if((val = group.CellStyle.GetPropValueNoDefTable(propKey, context)) != null) {
						return val;
					}
				}
			}
			return null;
		}

		internal int Count {
			get {
				return InnerList.Count;
			}
		}

		internal TableVectorGroup this[int index] {
			get {
				return (TableVectorGroup)InnerList[index];
			}
		}

		public void AssignFrom(TableVectorGroupCollection source) {
			// Clears existing groups and rebuilds with new instances owned by this collection,
			// each copying the source group's position, count, flags and styles.
			Clear();
			foreach(TableVectorGroup group in (IEnumerable)source) {
				TableVectorGroup d = new TableVectorGroup(this, group.Position, group.Count);
				d.AssignFrom(group);
				InnerList.Add(d);
			}
		}

		/// <summary>
		/// Returns the first group flagged as page header; the PageHeader setter keeps there from
		/// being more than one.
		/// </summary>
		public TableVectorGroup GetPageHeader() {
			foreach(TableVectorGroup group in InnerList) {
				if(group.PageHeader == true)
					return group;
			}
			return null;
		}

		public TableVectorGroup GetPageFooter() {
			foreach(TableVectorGroup group in InnerList) {
				if(group.PageFooter == true)
					return group;
			}
			return null;
		}

		public TableVectorGroup GetColumnHeader() {
			foreach(TableVectorGroup group in InnerList) {
				if(group.ColumnHeader == true)
					return group;
			}
			return null;
		}

		public TableVectorGroup GetColumnFooter() {
			foreach(TableVectorGroup group in InnerList) {
				if(group.ColumnFooter == true)
					return group;
			}
			return null;
		}

		/// <summary>
		/// One past the highest last position of any group, or 0 when there are none: groups 0..2
		/// and 5..7 give 8.
		/// </summary>
		public int GetBound() {
			int lastPos = -1;

			foreach(TableVectorGroup group in InnerList) {
				lastPos = Math.Max(lastPos, group.LastPosition);
			}
			++lastPos;
			return lastPos;
		}

		public TableVectorGroup FindGroup(int position, int count) {
			Point item = new Point(position, count);
			int index;
			// Exact lookup by (position, count); unlike the two-argument indexer, it never creates
			// a group.
			if(FindObjectIndex(item, out index) == true) {
				return (TableVectorGroup)InnerList[index];
			} else {
				return null;
			}
		}

		public ArrayList FindGroupsAtPos(int position) {
			// Returns null for an empty collection, but an empty list when groups exist and none
			// covers position.
			if(InnerList.Count == 0) {
				return null;
			}
			ArrayList list = new ArrayList();
			foreach(TableVectorGroup group in InnerList) {
				if(group.Position <= position && group.LastPosition >= position) {
					list.Add(group);
				}
			}
			return list;
		}

		//
		// Properties
		//
		public RenderTable Table {
			get {
				return this._vectors.Owner;
			}
		}

		public TableVectorGroup this[int position, int count] {
			get {
				// A non-positive count throws ArgumentException before any lookup.
				if(count <= 0) {
					throw new ArgumentException();
				}
				Point item = new Point(position, count);
				int index;
				if(FindObjectIndex(item, out index) == true) {
					return this[index];
				} else {
					TableVectorGroup v = new TableVectorGroup(this, position, count);
					// No group with this range exists, so a new one is created and inserted at the
					// index FindObjectIndex returned.
					InnerList.Insert(index, v);
					return v;
				}
			}
		}

		#region IDataBinding Members
		internal C1DataBinding GetParentGroupDataBinding(int position, C1DataBinding dataBinding) {
			// Scans from the end of the list so later entries take precedence; a match must cover
			// position, be bound, share the data source and have grouping defined.
			for(int i = InnerList.Count - 1; i >= 0; --i) {
				TableVectorGroup group = this[i];
				if(group.Position <= position && group.LastPosition >= position && group.DataBindingMode != DataBindingModeEnum.None &&
					group.DataBinding.DataSource == dataBinding.DataSource && group.DataBinding.Grouping.Defined) {
					return group.DataBinding;
				}
			}
			return null;
		}

		internal C1DataBinding GetDataBinding(int position) {
			for(int i = InnerList.Count - 1; i >= 0; --i) {
				TableVectorGroup group = this[i];
				if(group.Position <= position && group.LastPosition >= position && group.DataBindingMode != DataBindingModeEnum.None) {
					return group.DataBinding;
				}
			}
			return null;
		}

		/// <summary>
		/// Appends through Add rather than inserting at a searched index like the two-argument
		/// indexer.
		/// </summary>
		internal TableVectorGroup AddGroup(int ordinal, int count) {
			TableVectorGroup group = new TableVectorGroup(this, ordinal, count);
			Add(group);
			return group;
		}

		public bool DataBindingDefined {
			get {
				return DataBindingMode != DataBindingModeEnum.None;
			}
		}

		public DataBindingModeEnum DataBindingMode {
			get {
				bool has = false;
				// Reports List when any group is bound as List; groups in Internal mode or unbound
				// are ignored, so they alone give None.
				foreach(TableVectorGroup g in (IEnumerable)this) {
					switch(g.DataBindingMode) {
						case DataBindingModeEnum.List:
							has = true;
							break;
						case DataBindingModeEnum.Internal:
							break;
					}
				}
				if(!has) {
					return DataBindingModeEnum.None;
				}
				return DataBindingModeEnum.List;
			}
		}

		#endregion
	}
	#endregion

	#region UserCellGroups
	//
	// TableCellGroups
	//
	[C1ClassSerialization(true)]
	public class UserCellGroup : IStyleOwner, IDocumentLocation {
		/// <summary>
		/// Set through OwnerInt; while it is null, Table is null.
		/// </summary>
		[C1ParentReference]
		UserCellGroupCollection _owner;

		/// <summary>
		/// Each rectangle covers cells with X as column and Y as row, as ContainsCell and the Point
		/// constructors show.
		/// </summary>
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("Ranges")]
		Rectangle[] _ranges;

		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("Style")]
		[C1ReferenceDest]
		Style _style;

		[C1ReferenceDest]
		[XmlElement("CellStyle")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		Style _cellStyle;

		internal UserCellGroup() {
		}

		public UserCellGroup(Rectangle range) {
			// A single range with Width and Height as the number of columns and rows.
			_ranges = new Rectangle[]{range};
		}

		public UserCellGroup(Point cell) {
			_ranges = new Rectangle[]{ new Rectangle(cell.X, cell.Y, 1, 1) };
		}

		public UserCellGroup(params Rectangle[] ranges) {
			// The array is cloned, so later changes to the caller's array do not affect the group.
			_ranges = (Rectangle[])ranges.Clone();
		}

		public UserCellGroup(params Point[] cells) {
			_ranges = new Rectangle[cells.Length];
			for(int i = 0; i < cells.Length; ++i) {
				_ranges[i] = new Rectangle(cells[i].X, cells[i].Y, 1, 1);
			}
		}

		public UserCellGroup(params object[] areas) {
			_ranges = new Rectangle[areas.Length];
			for(int i = 0; i < areas.Length; ++i) {
				// Elements that are neither Rectangle nor Point leave their slot as an empty
				// rectangle, which ContainsCell never matches.
				if(areas[i] is Rectangle) {
					_ranges[i] = (Rectangle)areas[i];
				} else if(areas[i] is Point) {
					Point pt = (Point)areas[i];
					_ranges[i] = new Rectangle(pt.X, pt.Y, 1, 1);
				}
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeStyle() {
			// Same serialization rule as for vector groups: only created styles with values or
			// children are written.
			return (this._style != null && (!_style.IsEmpty() || _style.ChildCount > 0));
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeCellStyle() {
			return (this._cellStyle != null && (!_cellStyle.IsEmpty() || _cellStyle.ChildCount > 0));
		}

		internal void GetFonts(C1PrintDocument.UniqueFonts fonts) {
			if (_style != null) {
				fonts.AddStyle(_style);
			}
			if (_cellStyle != null) {
				fonts.AddStyle(_cellStyle);
			}
		}

		internal UserCellGroupCollection OwnerInt {
			get {
				return _owner;
			}
			set {
				_owner = value;
			}
		}

		internal Rectangle[] RangesInt {
			get {
				return _ranges;
			}
			set {
				_ranges = value;
			}
		}

		/// <summary>
		/// Copies only the two styles; ranges and owner are not copied.
		/// </summary>
		public void AssignFrom(UserCellGroup source) {
			if(source._style != null) {
				this.Style.AssignNonInheritedFrom(source.Style);
			} else {
				_style = null;
			}
			if (source._cellStyle != null) {
				this.CellStyle.AssignNonInheritedFrom(source.CellStyle);
			} else {
				_cellStyle = null;
			}
		}

		public bool ContainsCell(int row, int col) {
			for(int i = 0; i < _ranges.Length; ++i) {
				// Rectangle.Contains takes x then y, so col goes first: a range at (2, 1) of size
				// 3x2 contains row 2, col 4.
				if(_ranges[i].Contains(col, row)) {
					return true;
				}
			}
			return false;
		}

		#region Public Properties
		public UserCellGroupCollection Owner {
			get {
				return _owner;
			}
		}

		public RenderTable Table {
			get {
				// Without an owner there is no table, and the IStyleOwner and IDocumentLocation
				// members that dereference Table need one set.
				if(_owner != null) {
					return _owner.Owner;
				} else {
					return null;
				}
			}
		}

		public Style Style {
			get {
				if(null == _style) {
					_style = Style.CreateInlineStyle(this);
				}
				return _style;
			}
		}

		public Style CellStyle {
			get {
				if(null == _cellStyle) {
					_cellStyle = Style.CreateInlineStyle(this);
				}
				return _cellStyle;
			}
		}

		public Rectangle[] Ranges {
			get {
				return _ranges;
			}
		}
		#endregion
		#region IStyleOwner Members

		object IStyleOwner.GetProp(int propKey, IScriptContext context) {
			return null;
		}

		object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context) {
			return null;
		}

		object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context) {
			return null;
		}

		Style IStyleOwner.Style {
			get {
				return Style;
			}
		}

		IStyleOwner IStyleOwner.AmbientParent {
			get {
				return Table;
			}
		}

		Dictionary IStyleOwner.Dictionary {
			get {
				return ((IStyleOwner)Table).Dictionary;
			}
		}

		EmbeddedFontCollection IStyleOwner.EmbeddedFonts {
			get {
				return ((IStyleOwner)Table).EmbeddedFonts;
			}
		}
		#endregion

		internal bool HasStyle {
			get {
				return _style != null;
			}
		}

		internal bool HasCellStyle {
			get {
				return _cellStyle != null;
			}
		}
		#region IDocumentLocation Members

		C1Page IDocumentLocation.Page {
			get {
				// An empty group has no page; otherwise the first range that has laid-out bounds
				// decides the page.
				if(_ranges == null || _ranges.Length == 0) {
					return null;
				}
				for(int i = 0; i < _ranges.Length; ++i) {
					RenderTableFragment fragment = null;
					RectangleD loc = RectangleD.Empty;
					// Ranges are tried in order, and those without bounds in the rendered table
					// are skipped.
					if(Table.GetCellRangeBounds(_ranges[i].Left, _ranges[i].Top, _ranges[i].Width, _ranges[i].Height, ref fragment, ref loc)) {
						return fragment.Page;
					}
				}
				return null;
			}
		}

		RectangleD IDocumentLocation.Location {
			get {
				if(_ranges == null || _ranges.Length == 0) {
					return RectangleD.Empty;
				}
				for(int i = 0; i < _ranges.Length; ++i) {
					RenderTableFragment fragment = null;
					RectangleD loc = RectangleD.Empty;
					if(Table.GetCellRangeBounds(_ranges[i].Left, _ranges[i].Top, _ranges[i].Width, _ranges[i].Height, ref fragment, ref loc)) {
						// Moves the bounds from fragment-inner coordinates to page coordinates, as
						// for vector groups.
						loc.Offset(fragment.InnerLeft, fragment.InnerTop);
						loc.Offset(fragment.BoundsOnPage.TopLeft);
						return loc;
					}
				}
				return RectangleD.Empty;
			}
		}

		string IDocumentLocation.Description {
			get {
				if(_ranges == null || _ranges.Length == 0) {
					return null;
				}
				for(int i = 0; i < _ranges.Length; ++i) {
					RenderTableFragment fragment = null;
					RectangleD loc = RectangleD.Empty;
					if(Table.GetCellRangeBounds(_ranges[i].Left, _ranges[i].Top, _ranges[i].Width, _ranges[i].Height, ref fragment, ref loc)) {
						// Column and row are shown 1-based, column first, for the first range that
						// has bounds, with its page number.
						return string.Format(Strings.DocumentLocation.TableCell, (_ranges[i].Left + 1), (_ranges[i].Top + 1), fragment.Page.PageNo);
					}
				}
				// Returns an empty string when ranges exist but none is laid out, whereas a group
				// with no ranges gives null above.
				return string.Empty;
			}
		}

		UnitTypeEnum IDocumentLocation.LocationUnit {
			get {
				return Table.Document.ResolvedUnit;
			}
		}

		float IDocumentLocation.LocationDpi {
			get {
				return Table.Document.CreationDpi;
			}
		}
		#endregion
	}
	#endregion
}
