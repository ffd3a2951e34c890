/*
 * Keeps an ordered list of UserCellGroup objects for a RenderTable and points each group's
 * OwnerInt back at this collection as groups are added, replaced or removed. Delete and Insert
 * rewrite the groups' rectangles when table rows or columns are removed or inserted, so the ranges
 * follow the shifted grid. Property lookups scan the groups in list order and return the first
 * non-null value, so earlier groups take precedence over later ones.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using C1.FenleVel;
using C1.FenleVel.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel {

	[C1ClassSerialization(true)]
	public class UserCellGroupCollection : CollectionBase {
    /// <summary>
    /// Set only by the RenderTable constructor overload; it stays null when the parameterless
    /// constructor is used.
    /// </summary>
    private RenderTable _owner;
    #region Constructors
    internal UserCellGroupCollection()
      : base() {
    }
    internal UserCellGroupCollection(RenderTable owner)
      : base() {
      _owner = owner;
    }
    #endregion

    #region OnSet\OnInsert\OnRemove\OnClear
    [EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnRemoveComplete(int index, object value) {
			((UserCellGroup)value).OwnerInt = null;
			base.OnRemoveComplete (index, value);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnSetComplete(int index, object oldValue, object newValue) {
			base.OnSetComplete (index, oldValue, newValue);
			((UserCellGroup)oldValue).OwnerInt = null;
			((UserCellGroup)newValue).OwnerInt = this;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnInsertComplete(int index, object value) {
			((UserCellGroup)value).OwnerInt = this;
			base.OnInsert (index, value);
		}
    #endregion

    /// <summary>
    /// Rectangles use X for columns and Y for rows. right and bottom are exclusive ends of the
    /// deleted block: col 2 with colCount 3 gives right 5.
    /// </summary>
    internal void Delete(int col, int colCount, int row, int rowCount) {
      int right = col + colCount;
      int bottom = row + rowCount;
      // i advances only when a group is kept, because RemoveAt shifts the next group into slot i.
      for (int i = 0; i < Count; ) {
        UserCellGroup ucs = this[i];
        int num = 0;//Удаляем пересекающиеся интервалы целиком
        for (int j = 0; j < ucs.Ranges.Length; j++) {
          // A range is counted only if it reaches outside the deleted columns and also outside the
          // deleted rows.
          if (ucs.Ranges[j].Left < col || ucs.Ranges[j].Right > right) {
            if (ucs.Ranges[j].Top < row || ucs.Ranges[j].Bottom > bottom) {
              num++;
            }
          }
        }
        // A group with no counted ranges is removed straight from InnerList, so OnRemoveComplete
        // does not run for it.
        if (num == 0) {
          InnerList.RemoveAt(i);
        }
        else {
          Rectangle[] rs = new Rectangle[num];
          // Ranges are copied in order and trimmed by Utils.CutPartOfRect. j advances only when
          // that call returns true, so the next range overwrites a rejected slot, and copying
          // stops once num slots are filled.
          for (int j = 0, k = 0; k < ucs.Ranges.Length && j < rs.Length; k++) {
            rs[j] = ucs.Ranges[k];
            if (Utils.CutPartOfRect(ref rs[j], col, colCount, row, rowCount)) {
              j++;
            }
          }
          ucs.RangesInt = rs;
          i++;
        }
      }
    }
    /// <summary>
    /// A range that ends after col grows by colCount when col falls strictly inside it, and moves
    /// right when it starts at or after col; rows are handled the same way. For example, inserting
    /// 2 columns at col 2 widens a range with X 1 and Width 3 to Width 5, moves a range at X 3 to X
    /// 5, and leaves a range ending at column 2 unchanged.
    /// </summary>
    internal void Insert(int col, int colCount, int row, int rowCount) {
      foreach (UserCellGroup ucs in InnerList) {
        for (int i = 0; i < ucs.Ranges.Length; i++) {
          if (ucs.Ranges[i].Right > col) {
            if (ucs.Ranges[i].Left < col) {
              ucs.Ranges[i].Width += colCount;
            }
            else {
              ucs.Ranges[i].X += colCount;
            }
          }
          if (ucs.Ranges[i].Bottom > row) {
            if (ucs.Ranges[i].Top < row) {
              ucs.Ranges[i].Height += rowCount;
            }
            else {
              ucs.Ranges[i].Y += rowCount;
            }
          }
        }
      }
    }
    /// <summary>
    /// Returns the first non-null propKey value from the Style of each group that contains the
    /// cell, in list order, or null when no group supplies one.
    /// </summary>
    internal object GetPropValueNoDefTable(int row, int col, int propKey, IScriptContext context) {
      foreach (UserCellGroup ucs in InnerList) {
        if (ucs.ContainsCell(row, col)) {
          object res = ucs.Style.GetPropValueNoDefTable(propKey, context);
          if (res != null) {
            return res;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Same search as above, but it reads each group's CellStyle instead of its Style.
    /// </summary>
    internal object GetPropValueNoDefTableFromCellStyle(int row, int col, int propKey, IScriptContext context) {
      foreach (UserCellGroup ucs in InnerList) {
        if (ucs.ContainsCell(row, col)) {
          object res = ucs.CellStyle.GetPropValueNoDefTable(propKey, context);
          if (res != null) {
            return res;
          }
        }
      }
      return null;
    }

    public void AssignFrom(UserCellGroupCollection source) {
      // Each source group is rebuilt from its Ranges and copied with UserCellGroup.AssignFrom; Add
      // then makes this collection its owner.
      Clear();
      foreach (UserCellGroup ucs in source) {
        UserCellGroup cellGroup = new UserCellGroup(ucs.Ranges);
        cellGroup.AssignFrom(ucs);
        Add(cellGroup);
      }
    }

    /// <summary>
    /// Adds a <see cref="UserCellGroup"/> at the end of the <see cref="UserCellGroupCollection"/>.
    /// </summary>
    /// <param name="cellGroup"> The <see cref="UserCellGroup"/> to be added to the end of <see cref="UserCellGroupCollection"/>.</param>
    /// <returns>The index at which the value has been added.</returns>
    public int Add (UserCellGroup cellGroup) {
      // The new index is the count before insertion. OnInsertComplete then sets the group's
      // OwnerInt to this collection.
      int res = Count;
      OnInsert (res, cellGroup);
      InnerList.Add (cellGroup);
      OnInsertComplete (res, cellGroup);
      return res;
    }

    /// <summary>
    /// Веррнуть ArrayList групп пересекающихся со строкой/столбцом row/col или null, если таких групп нет.
    /// </summary>
    public ArrayList FindGroupsAtPos(int row, int col) {
      // Returns null rather than an empty list when the collection is empty or when no group
      // contains the cell.
      if (InnerList.Count == 0)
        return null;
      ArrayList ret = new ArrayList();
      foreach (UserCellGroup ucs in InnerList) {
        if (ucs.ContainsCell(row, col)) {
          ret.Add(ucs);
        }
      }
      if (ret.Count > 0)
        return ret;
      else
        return null;
    }

    ///<summary>
    /// Максимальный размер с отсчетом от левого верхнего угла RenderTable.
    ///</summary>
    public Size GetRightBottomBounds() {
      // Starting from 0,0 makes an empty collection yield an empty size. For example, ranges
      // (0,0,2,3) and (4,1,1,1) give Width 5 and Height 3.
      Size size = new Size(0, 0);
      foreach (UserCellGroup ucs in InnerList) {
        for (int i = 0; i < ucs.Ranges.Length; i++) {
          size.Width = Math.Max (size.Width, ucs.Ranges[i].Right);
          size.Height = Math.Max (size.Height, ucs.Ranges[i].Bottom);
        }
      }
      return size;
    }
    public RenderTable Owner {
      get {
        return _owner;
      }
    }
    /// <summary>
    /// Read-only typed access that casts each stored item back to UserCellGroup.
    /// </summary>
    public UserCellGroup this[int index] {
      get {
        return (UserCellGroup)InnerList[index];
      }
    }
	}
}
