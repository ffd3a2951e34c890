/*
 * Column-level table settings on top of the shared row/column base: a serialized stretch value,
 * data binding taken from column groups first and then from the table, and the column's place on a
 * rendered page. Width simply reads and writes the base Size, and the indexer reaches cells
 * through the owning collection's table.
 */
using System.ComponentModel;
using C1.FenleVel.DataBinding;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	/// <summary>
	/// Holds report table column properties.
	/// </summary>
	public class TableCol : TableVector, IScriptContext
	{
		#region Constants

		internal const int c_flgMaxTableCol =
			TableVector.c_flgMax;

		internal const StretchColumnEnum c_DefStretch =
			StretchColumnEnum.Default;
		
		#endregion

		#region Serialized members

		[XmlAttribute("Stretch")]
		[DefaultValue(StretchColumnEnum.Default)]
		private StretchColumnEnum _stretch;

		#endregion

		#region Non-public members

		internal TableCol()
		{
		}

		internal TableCol(TableVectorCollection owner, int ordinal) : base(owner, ordinal){}

		/// <summary>
		/// A column group covering this ordinal supplies its binding if it has one; only when none
		/// does is the table's own active binding used, so group bindings take precedence.
		/// </summary>
		internal override C1DataBinding GetActiveDataBinding()
		{
			C1DataBinding attachedGroup = this.Table.ColGroups.GetDataBinding(this.Ordinal);
			if(attachedGroup != null)
			{
				return attachedGroup;
			}

			return this.Table.GetActiveDataBinding();
		}

		/// <summary>
		/// The table is asked for the span of one column starting at this ordinal. On failure the
		/// method returns false and rf stays null; on success the rectangle starts at 0 vertically
		/// and covers the fragment's full inner height.
		/// </summary>
		internal override bool GetDocumentLocation(ref RenderTableFragment rf, ref RectangleD bounds) 
		{
			rf = null;
			double x1 = 0;
			double x2 = 0;
			if (!this.Table.GetColRangePosition(this.Ordinal, 1, ref rf, ref x1, ref x2))
			{
				return false;
			}

			bounds = new RectangleD(x1, 0, x2, rf.InnerHeight);
			return true;
		}

		internal override string GetDocumentLocationDescription() 
		{
			RenderTableFragment rf = null;
			RectangleD bounds = RectangleD.Empty;

			if (this.GetDocumentLocation(ref rf, ref bounds))
			{
				// Ordinal is zero-based, so column 0 is reported as column 1 together with the
				// fragment's page number.
				return string.Format(C1.FenleVel.Strings.DocumentLocation.TableCol, Ordinal + 1, rf.Page.PageNo);
			}
			else
			{
				return string.Empty;
			}
		}

		internal override StretchVectorEnum GetStretch()
		{
			// A numeric cast between the two enums, so the stored value passes through unchanged.
			return (StretchVectorEnum) _stretch;
		}

		#endregion

		#region Public members

		/// <summary>
		/// Base settings are copied first. Stretch is copied only when the source is also a
		/// TableCol; otherwise this column keeps its current value.
		/// </summary>
		public override void AssignFrom(TableVector source)
		{
			base.AssignFrom(source);
			TableCol source2 = source as TableCol;
			if(source2 != null)
			{ // handle null reference exception
				_stretch = source2._stretch;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets parent column collection.
		/// </summary>
		public new TableColCollection Owner
		{
			get { return (TableColCollection)base.Owner;}
		}
		
		/// <summary>
		/// Gets or sets column width.
		/// </summary>
		public Unit Width
		{
			get { return this.Size;}
			set 
			{
				this.Size = value;
			}
		}

		public StretchColumnEnum Stretch
		{
			get { return _stretch; }
			set { _stretch = value; }
		}
		#endregion

		#region Indexer

		public TableCell this[int row]
		{
			get 
			{
				// Cells are indexed [row, column], so this column's ordinal goes in the second
				// position.
				return this.Owner.Owner.Cells[row, this.Ordinal];
			}
		}
		#endregion
	}
}
