using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using C1.TalleRen.Design;

namespace C1.TalleRen
{
	///<summary>
	///Comparer for Fields used for sorting.
	///</summary>
	internal class FieldComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			if ( object.Equals( x, y ) )
			{
				return 0;
			}

			Field fx = (Field) x;
			Field fy = (Field) y;

			// Fields of different sections never interleave; the section enum value alone decides
			// their order.
			int cf = (int)fx.Section - (int)fy.Section;
			if (0 != cf) return cf;

			// Two fields overlap vertically when either top lies within the other's span, edges
			// included. Example: tops 100 and 300 with the first 200 high overlap, because 300 is
			// within 100..300.
			bool fOverlap = ( ( fx.Top >= fy.Top && fx.Top <= fy.Top + fy.Height ) ||
				( fy.Top >= fx.Top && fy.Top <= fx.Top + fx.Height ) );

			// Within a vertical overlap, keep-together and z-order outrank the top position, so a
			// later ZOrder draws after an earlier one even when it sits higher.
			if (fOverlap)
			{
				// smarter processing for same keep-together group
				if (!fx.ParentSection.KeepTogether && 
					fx.KeepTogether != fy.KeepTogether)
				{
					// Keep-together fields come first when the section itself is not kept
					// together.
					return fx.KeepTogether ? -1 : 1;
				}

				cf = fx.ZOrder - fy.ZOrder;
				if (0 != cf) return cf;
			}
			// Positions are scaled by 100 before truncating to int, so differences under 0.01 twip
			// count as equal. Example: tops 10.004 and 10.001 give (int)0.3 = 0.
			cf = (int)(fx.Top*100 - fy.Top*100);
			if (0 != cf) return cf;

			cf = (int)fx.Anchor - (int)fy.Anchor;
			if (0 != cf) return cf;

			// if top, height, and anchor are the same, process transparent fields first,
			// so that fields with backgrounds don't cover other fields up
			if (fx.BackColor != fy.BackColor && 
				fx.Bounds.IntersectsWith(fy.Bounds))
			{
				// Transparent fields sort before opaque ones they intersect, so backgrounds do not
				// hide them.
				if (fx.BackColor == C1.FenleVel.Utils.TransparentColor) return 1;
				if (fy.BackColor == C1.FenleVel.Utils.TransparentColor) return -1;
			}

			// Left position is the last tie-breaker, with the same 0.01 twip resolution; an exact
			// tie returns 0, leaving the order to the sort.
			cf = (int)(fx.Left*100 - fy.Left*100);

			return cf;
		}
	}

	/// <summary>
	/// Holds a field's text and position for one page, with the field's _topCG and _heightCG copied
	/// when it is created.
	/// </summary>
	internal class FieldOverlay
	{
		internal Field _field;
		internal string _text;
		internal int _page;
		internal double _x, _y, _topCG, _heightCG;

		internal FieldOverlay(Field f, string text, int page, double x, double y)
		{
			_field = f;
			_text = text;
			_page = page;
			_x = x;
			_y = y;
			_topCG = f._topCG;
			_heightCG = f._heightCG;
		}
	}

	/// <summary>
	/// Collection of <see cref="T:C1.TalleRen.Field" /> objects.
	/// </summary>
	public class FieldCollection : System.Collections.ICollection
	{
		/// <summary>
		/// Every field lives in the report's single _fields list; a section-bound collection is a
		/// filtered view of that list.
		/// </summary>
		TalleRen	_ownerReport;		// report that owns the collection
		Section		_ownerSection;		// section that limits the collection to its own fields

		#region ** constructors
		///<summary>Initialization of a <see cref="T:C1.TalleRen.FieldCollection" /> class.</summary>
		///<param name="report">Related <see cref="TalleRen" />.</param>
		internal FieldCollection(TalleRen report)
		{
			_ownerReport = report;
			_ownerSection = null;
		}

		///<summary>Initialization of a <see cref="T:C1.TalleRen.FieldCollection" /> class.</summary>
		///<param name="section">Related <see cref="Section" />.</param>
		internal FieldCollection(Section section)
		{
			_ownerReport = section._ownerReport;
			_ownerSection = section;
		}
		#endregion

		private Field AddClone(Field sourceField)
		{
			// The clone is bound to this report and section, so the source field keeps its own
			// owner.
			Field f = (Field)sourceField.Clone( );

			// bind the new field
			if (_ownerSection != null) f._section = (SectionTypeEnum)_ownerSection._index;
			f._ownerReport = _ownerReport;

			// add the field...
			_ownerReport._fields.Add(f);

			// signal the change
			_ownerReport.IsDirty = true;

			// return the field
			return f;
		}

		/// <summary>
		/// Throws IndexOutOfRangeException when the index is out of range.
		/// </summary>
		internal int GetIndex(int index)
		{
			return GetIndex(index, true);
		}

		/// <summary>
		/// Maps a section-relative index to a position in the report's field list. Example: section
		/// fields at report positions 2 and 5 give 1 -&gt; 5. A report-level collection returns the
		/// index unchanged and does not check it.
		/// </summary>
		internal int GetIndex(int index, bool throwOnError)
		{
			if (_ownerSection == null)
			{
				return index;
			}

			// convert collection index into report index
			int sectionIndex = 0;
			for (int i = 0; i < _ownerReport._fields.Count; i++)
			{
				Field f = (Field)_ownerReport._fields[i];
				if ((int)f._section == _ownerSection._index)
				{
					if (sectionIndex == index)
					{
						return i;
					}
					sectionIndex++;
				}
			}
			if (throwOnError) throw new System.IndexOutOfRangeException(string.Format(C1.FenleVel.Strings.FieldCollection.Errors.InvalidFieldIndex, index));
			return -1;
		}

		internal int GetIndex(string name)
		{
			return GetIndex(name, true);
		}

		/// <summary>
		/// Name matching ignores case under the current culture; with duplicate names the first one
		/// in report order wins. The index returned is the report index, not the section index.
		/// </summary>
		internal int GetIndex(string name, bool throwOnError)
		{
			for (int i = 0; i < _ownerReport._fields.Count; i++)
			{
				Field f = (Field)_ownerReport._fields[i];
				if (_ownerSection == null || (int)f._section == _ownerSection._index)
				{
					if (String.Compare(f._name, name, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
					{
						return i;
					}
				}
			}
			if (throwOnError) throw new System.ArgumentException(string.Format(C1.FenleVel.Strings.FieldCollection.Errors.FieldNotFound, name));
			return -1;
		}

		///<summary>
		///The indexer gets a <see cref="T:C1.TalleRen.Field"/> object from the collection
		///by its index.
		///</summary>
		public Field this[int index]
		{
			get 
			{
				return (Field)_ownerReport._fields[GetIndex(index)];
			}
		}
		///<summary>
		///The indexer gets a <see cref="T:C1.TalleRen.Field"/> object from the collection by its name.
		///</summary>
		public Field this[string name]
		{
			get 
			{
				return (Field)_ownerReport._fields[GetIndex(name)];
			}
		}

		#region ** public
		/// <summary>
		/// Returns the number of fields in the collection. If the collection belongs 
		/// to a section, only the fields of that section are counted.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Count
		{
			get
			{
				if (_ownerSection == null)
				{
					return _ownerReport._fields.Count;
				}
				int count = 0;
				for (int i = 0; i < _ownerReport._fields.Count; i++)
				{
					Field f = (Field)_ownerReport._fields[i];
					if ((int)f._section == _ownerSection._index)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Creates a new instance of a <see cref="Field" /> object, adds it to the collection
		/// and sets its name, text, position, and size within the report.
		/// </summary>
		/// <param name="name">String with the new <see cref="Field" />'s name.</param>
		/// <param name="text">String that contains the <see cref="Field" />'s text.</param>
		/// <param name="left">Left position of the rectangle in twips.</param>
		/// <param name="top">Top position of the rectangle in twips.</param>
		/// <param name="width">Width of the rectangle in twips.</param>
		/// <param name="height">Height of the rectangle in twips.</param>
		public Field Add(string name, string text, double left, double top, double width, double height)
		{
			// Negative position or size is rejected before any field is created.
			if(left<0 || top<0 || width<0 || height<0)
				throw new System.ArgumentException(C1.FenleVel.TalleRenStrings.InvalidFieldDimensions);
			// create new field and sets its properties
			Field f = new Field(_ownerReport);
			f.Name = name;
			f.Text = text;
			f.Left = left;
			f.Top = top;
			f.Width = width;
			f.Height = height;
			f.Font = _ownerReport.Font;
			// A report-level collection stores section -1, which matches no section index.
			f._section = (SectionTypeEnum)(_ownerSection != null ? _ownerSection._index : -1);
			_ownerReport._fields.Add(f);
			_ownerReport.IsDirty = true;

			return f;
		}

		/// <summary>
		/// Creates a new instance of a <see cref="Field" /> object, adds it to the collection
		/// using the <see cref="FieldCollection.Add(string, string, double, double, double, double)" /> method, and 
		/// sets its name, text, position, and size within the report.
		/// </summary>
		/// <param name="name">String with the new <see cref="Field" />'s name.</param>
		/// <param name="text">String that contains the <see cref="Field" />'s text.</param>
		/// <param name="rc">Additional set of four parameters.</param>
		public Field Add(string name, string text, Rectangle rc)
		{
			return Add(name, text, rc.Left, rc.Top, rc.Width, rc.Height);
		}

		/// <summary>
		/// Adds a <see cref="Field" /> to this collection. If the field already 
		/// belongs to a report, a clone of it is added. Otherwise the field 
		/// itself is bound to this report and added.
		/// </summary> 
		/// <param name="field"> Field to copy </param>
		public Field Add(Field field)
		{
			// A field that already has an owner report is never shared; it is cloned, so the same
			// instance is never in two reports.
			if (field._ownerReport != null)
			{ // if the field belongs to a report, add a clone
				return AddClone(field);
			}
			else
			{ // no ownerReport, just add to this collection
				// bind the field
				field._ownerReport = _ownerReport;
				// add the field 
				_ownerReport._fields.Add(field);
				// Keeps a caller-set font and falls back to the report font only when none is set.
				if (field.Font == null)
				{
					field.Font = _ownerReport.Font;
				}
				// With a report-level collection, the field keeps whatever section it already had.
				if (_ownerSection != null)
				{
					field._section = (SectionTypeEnum)_ownerSection._index;
				}
				_ownerReport.IsDirty = true;
				return field;
			}
		}

		/// <summary>
		/// Removes a <see cref="Field" /> from the collection.
		/// </summary>
		/// <param name="index">Index of the field to be removed.</param>
		public void RemoveAt(int index)
		{
			Remove(index);
		}
		/// <summary>
		/// Removes a <see cref="Field" /> from the collection.
		/// </summary>
		/// <param name="index">Index of the field to be removed.</param>
		public void Remove(int index)
		{
			_ownerReport._fields.RemoveAt(GetIndex(index));
			_ownerReport.IsDirty = true;
		}
		/// <summary>
		/// Removes a <see cref="Field" /> from the collection.
		/// </summary>
		/// <param name="name">Name of the field to be removed.</param>
		public void Remove(string name)
		{
			_ownerReport._fields.RemoveAt(GetIndex(name));
			_ownerReport.IsDirty = true;
		}
		/// <summary>
		/// Removes a <see cref="Field" /> from the collection.
		/// </summary>
		/// <param name="f">Field object to be removed.</param>
		public void Remove(Field f)
		{
			// A field that is not in the list is ignored by ArrayList.Remove, but the report is
			// still marked dirty.
			_ownerReport._fields.Remove(f);
			_ownerReport.IsDirty = true;
		}

		/// <summary>
		/// Indicates whether a specified <see cref="Field" /> object is in the collection.
		/// </summary>
		/// <param name="name">Field name to be searched.</param>
		/// <returns>True if field is found, otherwise -false.</returns>
		public bool Contains(string name)
		{
			int index = GetIndex(name, false);
			return (index > -1);
		}

		/// <summary>
		/// Indicates whether a specified <see cref="Field" /> object is in the collection.
		/// </summary>
		/// <param name="f">Field object to be searched.</param>
		/// <returns>True if field is found, otherwise -false.</returns>
		public bool Contains(Field f)
		{
			// A field counts as contained only if it is in the report and, for a section view, in
			// this section.
			if (!_ownerReport._fields.Contains(f))
			{
				return false;
			}
			if (_ownerSection != null && (int)f._section != _ownerSection._index)
			{
				return false;
			}
			return true;
		}
		#endregion ** public

		#region ** ICollection
		/// <summary>
		/// A section view returns a snapshot list, so changes made during enumeration do not affect
		/// it. Each step rescans the report, so the cost is quadratic.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			if (_ownerSection != null)
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				for (int i = 0; i < Count; i++)
				{
					list.Add(this[i]);
				}
				return list.GetEnumerator();
			}
			else
			{
				return _ownerReport._fields.GetEnumerator();
			}
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return _ownerReport._fields.IsSynchronized; }
		}
		object System.Collections.ICollection.SyncRoot
		{
			get { return _ownerReport._fields.SyncRoot; }
		}
		/// <summary>
		/// A section view copies only its own fields, through the same index mapping that the
		/// indexer uses.
		/// </summary>
		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			if (_ownerSection != null)
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				for (int i = 0; i < Count; i++)
				{
					list.Add(this[i]);
				}
				list.CopyTo(array, index);
			}
			else
			{
				_ownerReport._fields.CopyTo(array, index);
			}
		}
		#endregion

		#region ** automation
		// over-load CopyTo for Visual Basic (pass a strongly-typed array instead of a weakly-typed one)
		/// <summary>
		/// Copies the values of the collection to a one-dimensional 
		/// <see cref="T:C1.TalleRen.Field" /> array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:C1.TalleRen.Field" /> array that is 
		/// the destination of the values copied from the <see cref="T:C1.TalleRen.FieldCollection" />.</param>
		/// <param name="index">The index in the <var>array</var> at which copying begins.</param>
		public void CopyTo(Field[] array, int index)
		{
			((System.Collections.ICollection)this).CopyTo(array, index);
		}
		#endregion
	}
}
