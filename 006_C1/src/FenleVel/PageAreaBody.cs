using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// The body of a resolved page: the area between the page header and footer, divided into
	/// one or more <see cref="PageColumn"/> objects in which the document body flows.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PageAreaBody : ChildPageArea
	{
		[C1ReferenceDest, C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		[XmlElement("Columns")]
		private PageColumn[] _columns;

		internal PageAreaBody()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageAreaBody"/> class.
		/// </summary>
		/// <param name="parent">The page area (normally a <see cref="ResolvedPage"/>) the body belongs to.</param>
		public PageAreaBody(PageArea parent)
			: base(parent)
		{
		}

		/// <summary>
		/// Gets the number of columns of the body.
		/// </summary>
		public override int ColumnCount
		{
			get { return _columns == null ? 0 : _columns.Length; }
		}

		/// <summary>
		/// Gets the column with the specified index.
		/// </summary>
		public override PageColumn this[int index]
		{
			get
			{
				if (_columns == null || index < 0 || index >= _columns.Length)
					throw new ArgumentException("index");
				return _columns[index];
			}
		}

		/// <summary>
		/// Returns the index of the column in the body, or -1 if it is not a column of this body.
		/// </summary>
		internal int IndexOfColumn(PageColumn column)
		{
			if (_columns == null)
				return -1;
			return Array.IndexOf(_columns, column);
		}

		/// <summary>
		/// Replaces the columns of the body.
		/// </summary>
		internal void SetColumns(PageColumn[] columns)
		{
			_columns = columns;
		}

		internal override void InternalClearTemporaryInfo()
		{
			if (_columns != null)
			{
				foreach (PageColumn column in _columns)
					column.ClearTemporaryInfo();
			}
		}
	}
}
