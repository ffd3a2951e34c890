/*
 * Row-level table settings on top of the shared row/column base: a serialized stretch value, data
 * binding taken from row groups first and then from the table, and the row's place on a rendered
 * page. Height simply reads and writes the base Size, and the indexer reaches cells through the
 * owning collection's table.
 */
using System.ComponentModel;
using C1.FenleVel.DataBinding;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	/// <summary>
	/// Holds report table row properties.
	/// </summary>
	public class TableRow : TableVector, IScriptContext
	{
		#region Constants

		internal const StretchRowEnum c_DefStretch =
			StretchRowEnum.Default;
		
		#endregion

		#region Serialized members

		[DefaultValue(StretchRowEnum.Default)]
		[XmlAttribute("Stretch")]
		private StretchRowEnum _stretch;

		#endregion

		#region Non-public members

		internal TableRow()
		{
		}

		internal TableRow(TableVectorCollection owner, int ordinal) : base(owner, ordinal)
		{
		}

		/// <summary>
		/// A row group covering this ordinal supplies its binding if it has one; only when none
		/// does is the table's own active binding used.
		/// </summary>
		internal override C1DataBinding GetActiveDataBinding()
		{
			C1DataBinding attachedGroup = this.Table.RowGroups.GetDataBinding(this.Ordinal);
			if(attachedGroup != null)
			{
				return attachedGroup;
			}

			return this.Table.GetActiveDataBinding();
		}

		/// <summary>
		/// The table is asked for the span of one row starting at this ordinal. On failure the
		/// method returns false and rf stays null; on success the rectangle starts at 0
		/// horizontally and covers the fragment's full inner width.
		/// </summary>
		internal override bool GetDocumentLocation(ref RenderTableFragment rf, ref RectangleD bounds) 
		{
			rf = null;
			double x1 = 0;
			double x2 = 0;
			if (!this.Table.GetRowRangePosition(this.Ordinal, 1, ref rf, ref x1, ref x2))
			{
				return false;
			}

			bounds = new RectangleD(0, x1, rf.InnerWidth, x2);
			return true;
		}

		internal override string GetDocumentLocationDescription() 
		{
			RenderTableFragment rf = null;
			RectangleD bounds = RectangleD.Empty;

			if (this.GetDocumentLocation(ref rf, ref bounds))
			{
				// Ordinal is zero-based, so row 0 is reported as row 1 together with the
				// fragment's page number.
				return string.Format(C1.FenleVel.Strings.DocumentLocation.TableRow, Ordinal + 1, rf.Page.PageNo);
			}
			else
			{
				return string.Empty;
			}
		}

		internal override StretchVectorEnum GetStretch()
		{
			return (StretchVectorEnum) _stretch;
		}

		#endregion

		#region Public members

		/// <summary>
		/// Base settings are copied first. Stretch is copied only when the source is also a
		/// TableRow; otherwise this row keeps its current value.
		/// </summary>
		public override void AssignFrom(TableVector source)
		{
			base.AssignFrom(source);
			TableRow source2 = source as TableRow;
			if(source2 != null)
			{ // handle null reference exception
				_stretch = source2._stretch;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets parent row collection. 
		/// </summary>
		public new TableRowCollection Owner
		{
			get { return (TableRowCollection)base.Owner;}
		}

		/// <summary>
		/// Gets or sets row height.
		/// </summary>
		public Unit Height
		{
			get { return this.Size;}
			set { this.Size = value;}
		}

		/// <summary>
		/// Gets or sets whether the row keeps its size during page break.
		/// </summary>
		public StretchRowEnum Stretch
		{
			get { return _stretch;}
			set { _stretch = value ;}
		}
		#endregion

		#region Indexer

		public TableCell this[int col]
		{
			get 
			{
				// Cells are indexed [row, column], so this row's ordinal goes first.
				return this.Owner.Owner.Cells[this.Ordinal, col];
			}
		}
		#endregion
	}
}
