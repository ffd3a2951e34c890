/*
 * A sparse list of row or column vectors: InnerList holds only vectors that were created, in
 * ordinal order, and the lookup methods return defaults for ordinals that have none. Derived
 * classes supply the vector factory and the cell and user-group operations. Insert, Delete and the
 * Count setter renumber or drop stored vectors, then pass the same position and count to cells,
 * groups and user cell groups so that all of them stay aligned. Count is the largest extent
 * reported by any of these sources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Serialization;
using System.Xml.Serialization;
using C1.FenleVel.Util;

namespace C1.FenleVel
{
	/// <summary>
	/// Holds report table row or column collection.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class TableVectorCollection : FastList
	{
		#region Non-public members

		/// <summary>
		/// -1 means no explicit count is set. Insert and Delete adjust this value only when it is
		/// not -1.
		/// </summary>
		private int _count = -1;

		private RenderTable _owner;

		internal TableVectorCollection(){}

		internal TableVectorCollection(RenderTable owner)
		{
			_owner = owner;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract void DeleteCells(int ordinal, int count);

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract void DeleteUserCellGroups(int ordinal, int count);

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract void InsertCells(int ordinal, int count);

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract void InsertUserCellGroups(int ordinal, int count);

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract int GetMaxCell();

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract int GetMaxUserCellGroup();

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected TableCellCollection Cells
		{
			get { return _owner.Cells;}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected UserCellGroupCollection UserGroups
		{
			get { return _owner.UserCellGroups;}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract TableVector CreateVector(int ordinal);
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal abstract TableSizingModeEnum GetDefaultSizingMode();

		#endregion

		#region Non-public methods

		/// <summary>
		/// Returns the vector already stored at this ordinal, or creates one through the derived
		/// factory and inserts it at the index FindObjectIndex reported, keeping the list in
		/// ordinal order.
		/// </summary>
		internal TableVector FindOrCreateVector(int index)
		{
			int j;
			if (this.FindObjectIndex(index, out j))
			{
				return (TableVector) this.InnerList[j];
			}

			TableVector newVector = CreateVector(index);
				
			InnerList.Insert(j, newVector);
			return newVector;
		}

		/// <summary>
		/// Returns one past the highest stored ordinal, which is an extent rather than an index:
		/// vectors at 0 and 4 give 5. An empty list gives -1.
		/// </summary>
		internal int GetMaxVectorOrdinal()
		{
			if (this.InnerList.Count == 0)
				return -1;

			TableVector last = (TableVector) this.InnerList[this.InnerList.Count - 1];
			return last.Ordinal + 1;
		}

		/// <summary>
		/// An explicit, non-Auto Size always means not auto-sized. Otherwise the vector's sizing
		/// mode decides, with Default replaced by the collection's default; an ordinal with no
		/// vector uses the collection default directly.
		/// </summary>
		internal bool IsVectorAutoSize(int ordinal)
		{
			TableVector v = FindVector(ordinal);
			if (v == null)
				return GetDefaultSizingMode() == TableSizingModeEnum.Auto;
			if (!v.Size.IsAuto)
				return false;
			TableSizingModeEnum sm = v.SizingMode;
			if (sm == TableSizingModeEnum.Default)
				sm = GetDefaultSizingMode();
			return sm == TableSizingModeEnum.Auto;
		}
		#endregion

		#region Internal properties

		internal int CountInt
		{
			get { return _count; }
			set { _count = value; }
		}
		#endregion

		#region Public methods

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TableVector FindVector(int ordinal)
		{
			int j;
			if (this.FindObjectIndex(ordinal, out j))
			{
				return (TableVector) this.InnerList[j];
			}

			return null;
		}

		public LengthBase GetVectorSize(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
				return LengthBase.Auto;

			return vector.Size.AsUnit;
		}


		public bool GetVectorCanSplit(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
				return false;

			return vector.CanSplit;
		}

		public bool GetVectorVisible(int index)
		{
			TableVector vector = FindVector(index);
			// An ordinal with no stored vector counts as visible.
			if (vector == null)
				return true;

			return vector.Visible;
		}

		public PageBreakBehaviorEnum GetVectorPageBreakBehavior(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
				return PageBreakBehaviorEnum.Default;

			return vector.PageBreakBehavior;
		}

		/// <summary>
		/// A stored vector whose mode is Default defers to the collection's default, the same
		/// result as having no vector at all.
		/// </summary>
		public TableSizingModeEnum GetVectorSizingMode(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
				return GetDefaultSizingMode();

			if (vector.SizingMode != TableSizingModeEnum.Default)
				return vector.SizingMode;

			return GetDefaultSizingMode();
		}
		

		/// <summary>
		/// Each source vector is re-created by this collection's own factory at the same ordinal
		/// and then copies the source's settings, so the new vectors belong to this collection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void AssignFrom(TableVectorCollection source)
		{
			Clear();

			_count = source._count;

			foreach( TableVector v in source )
			{
				TableVector newVector = this.CreateVector(v.Ordinal);
				newVector.AssignFrom(v);
				InnerList.Add(newVector);			
			}
		}

		/// <summary>
		/// position must lie inside the current Count, so inserting at Count throws. Every stored
		/// vector at or after position moves up by count: inserting 2 at position 3 renumbers
		/// vector 5 as 7.
		/// </summary>
		public void Insert(int position, int count)
		{
			int count0 = Count;

			if (position < 0 || position >= count0)
				throw new ArgumentException();

			int j;
			FindObjectIndex(position, out j);

			if (_count != -1)
			{
				_count += count;
			}

			while (j < InnerList.Count)
			{
				((TableVector) InnerList[j]).OrdinalInt += count;
				j++;
			}

			this.InsertCells(position, count);
			this.Groups.Insert(position, count);
			this.InsertUserCellGroups(position, count);
		}

		/// <summary>
		/// Stored vectors whose ordinals fall in [position, position + count) are removed, and
		/// later ones move down by count. Deleting 2 at position 1 drops vectors 1 and 2 and
		/// renumbers vector 5 as 3.
		/// </summary>
		public void Delete(int position, int count)
		{
			int count0 = Count;

			if (position < 0 || position + count > count0)
				throw new ArgumentException();

			if (_count != -1)
			{
				_count -= count;
			}

			int j;
			FindObjectIndex(position, out j);

			while (j < InnerList.Count)
			{
				// The scan starts at the first vector at or after position, so an ordinal below
				// position + count lies inside the deleted range.
				if (((TableVector) InnerList[j]).Ordinal < position + count) 
				{
					InnerList.RemoveAt(j);
				}
				else
				{
					((TableVector) InnerList[j]).OrdinalInt -= count;
					j++;
				}
			}

			this.DeleteCells(position, count);
			this.Groups.Delete(position, count);
			this.DeleteUserCellGroups(position, count);
		}

		public void Delete(int position)
		{
			Delete(position, 1);
		}

		public void Insert(int position)
		{
			Insert(position, 1);
		}
		#endregion

		#region Public properties

		public RenderTable Owner
		{
			get { return _owner; }
		}


		public int Count
		{
			// The maximum over the user groups, group bound, cells, _count and stored vectors, so
			// a small explicit count does not shrink Count while any other source reaches further.
			get { return Math.Max(GetMaxUserCellGroup(), Math.Max(Groups.GetBound(), Math.Max(GetMaxCell(), Math.Max(_count, GetMaxVectorOrdinal())))); }
			set 
			{ 
				if (value == _count)
					return;

				// -1 only drops the explicit count; nothing is deleted.
				if (value == -1)
				{
					_count = value;
					return;
				}

				int j;
				FindObjectIndex(value, out j);

				while (j < InnerList.Count)
				{
					InnerList.RemoveAt(j);
				}

				// The count passed is int.MaxValue - value, so everything from value onward is
				// removed without overflowing.
				this.DeleteCells(value, int.MaxValue - value);
				this.DeleteUserCellGroups(value, int.MaxValue - value);
				this.Groups.Delete(value, int.MaxValue - value);
				_count = value;
			}
		}

		public int VectorCount
		{
			get { return InnerList.Count; }
		}

		public abstract TableVectorGroupCollection Groups { get; }

		/// <summary>
		/// Only stored vectors can be hidden, so ordinals that have no vector are never listed.
		/// </summary>
		internal List<int> GetNotVisibleOrdinals()
		{
			List<int> result = new List<int>();
			foreach (TableVector v in InnerList)
			{
				if (!v.Visible)
				{
					result.Add(v.Ordinal);
				}
			}

			return result;
		}

		internal StretchVectorEnum GetVectorStretch(int ordinal)
		{
			TableVector vector = FindVector(ordinal);
			if (vector == null)
				return StretchVectorEnum.Default;

			return vector.GetStretch();
		}
		#endregion
	}
}
