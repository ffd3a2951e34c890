using System;
using System.ComponentModel;

namespace C1.TalleRen
{
	/// <summary>
	/// Collection of <see cref="Group" /> objects. 
	/// </summary>
	public class GroupCollection : System.Collections.ICollection
	{
		internal TalleRen _ownerReport;

		internal GroupCollection(TalleRen report)
		{
			_ownerReport = report;
		}

		internal int GetIndex(string name, bool throwOnError)
		{
			for(int i=0; i < _ownerReport._groups.Count; i++)
			{
				Group g = (Group)_ownerReport._groups[i];
				// Name lookup ignores case under the current culture, and the first match wins.
				if (String.Compare(name, g.Name, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
				{
					return i;
				}
			}
			if (throwOnError) throw new System.ArgumentException(string.Format(C1.FenleVel.Strings.GroupCollection.Errors.GroupNotFound, name));
			return -1;
		}
		internal int GetIndex(string name)
		{
			return GetIndex(name, true);
		}

		internal void OnPropertyChanged()
		{
			if (_ownerReport != null) _ownerReport.IsDirty = true;
		}

		/// <summary>
		/// Adds a new <see cref="Group"/> to the end of the collection.
		/// </summary>
		/// <param name="name">Name of the group.</param>
		/// <param name="groupBy">Expression or field to group by.</param>
		/// <param name="sort">Value of <see cref="SortEnum"/> to specify sorting direction.</param>
		/// <returns>The new group.</returns>
		public Group Add(string name, string groupBy, SortEnum sort)
		{
			Group g  = new Group(_ownerReport);
			g.Name = name;
			g.GroupBy = groupBy;
			g.Sort = sort;
			_ownerReport._groups.Add( g );
			// Normalize runs after the group is added to the list.
			_ownerReport.Normalize();
			OnPropertyChanged();
			return g;
		}

		/// <summary>
		/// Removes a <see cref="Group" /> object and its header and footer 
		/// sections from the collection, using the index of the group in the collection.
		/// </summary>
		/// <param name="index">Index of the group to remove.</param>
		public void Remove(int index)
		{
			// An out-of-range index throws from the indexer before anything is removed.
			Remove(_ownerReport.Groups[index]);
			OnPropertyChanged();
		}
		/// <summary>
		/// Removes a <see cref="Group" /> object and its header and footer 
		/// sections from the collection, using its name.
		/// </summary>
		/// <param name="name">Name of the group to remove.</param>
		public void Remove(string name)
		{	
			Remove(_ownerReport.Groups[name]);
			OnPropertyChanged();
		}
		/// <summary>
		/// Removes a <see cref="Group" /> object and its header and footer 
		/// sections from the collection.
		/// </summary>
		/// <param name="group">Group object to remove.</param>
		public void Remove(Group group)
		{
			// find index of group
			int groupIndex = _ownerReport._groups.IndexOf(group);

			// calculate the sections
			int headerSect = (int)SectionTypeEnum.GroupHeader1 + 2 * groupIndex;
			int footerSect = headerSect + 1;

			// remove fields in this group and shift fields of the following groups
			int fieldCount = _ownerReport._fields.Count;
			for (int i=0; i<fieldCount; i++)
			{
				Field f = (Field)_ownerReport._fields[i];
				int sect = (int)f._section;
				// Fields of later groups move down two section slots to follow the removed header
				// and footer.
				if (sect > footerSect)
				{
					f._section = (SectionTypeEnum)(sect - 2);
				}
				else if (sect == headerSect || sect == footerSect)
				{
					_ownerReport._fields.RemoveAt(i);
					fieldCount--;
					// The loop index and count are adjusted so the field that moves into the
					// removed slot is still checked.
					i--;
				}
			}

			// remove sections for these groups
			_ownerReport._sections.RemoveAt(footerSect);
			_ownerReport._sections.RemoveAt(headerSect);

			// finally, remove group
			_ownerReport._groups.Remove(group);

			// make sure indices get normalized and section count is enough
			_ownerReport.Normalize();

			OnPropertyChanged();
		}

		/// <summary>
		/// Indicates whether the specified <see cref="Group" /> object is within the collection. 
		/// </summary>
		/// <param name="name">Name of the group to search.</param>
		/// <returns>True if the specified object is in the collection, otherwise - false.</returns>
		public bool Contains(string name)
		{
			int index = GetIndex(name, false);
			return (index > -1);
		}
		/// <summary>
		/// Indicates whether the specified <see cref="Group" /> object is within the collection. 
		/// </summary>
		/// <param name="g">Group object to search.</param>
		/// <returns>True if the specified object is in the collection, otherwise - false.</returns>
		public bool Contains(Group g)
		{
			return _ownerReport._groups.Contains(g);
		}

		/// <summary>Returns the <see cref="Group" /> object at the specified index.</summary>
		public Group this[int index]
		{
			get { return (Group)_ownerReport._groups[index]; }
		}
		/// <summary>Returns the <see cref="Group" /> object with the specified name.</summary>
		public Group this[string name]
		{
			get { return this[GetIndex(name)]; }
		}

		/// <summary>
		/// Gets the number of groups in the collection.
		/// </summary>
		[
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) 
		]
		public int Count
		{
			get { return _ownerReport._groups.Count; }
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return _ownerReport._groups.IsSynchronized; }
		}
		object System.Collections.ICollection.SyncRoot
		{
			get { return _ownerReport._groups.SyncRoot; }
		}
		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			_ownerReport._groups.CopyTo(array, index);
		}

		// over-load CopyTo for Visual Basic (pass a strongly-typed array instead of a weakly-typed one)
		/// <summary>
		/// Copies the values of the collection to a one-dimensional 
		/// <see cref="T:C1.TalleRen.Group" /> array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:C1.TalleRen.Group" /> array that is 
		/// the destination of the values copied from the <see cref="T:C1.TalleRen.GroupCollection" />.</param>
		/// <param name="index">The index in the <var>array</var> at which copying begins.</param>
		public void CopyTo(Group[] array, int index)
		{
			_ownerReport._groups.CopyTo(array, index);
		}

		// IEnumerator for report groups
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _ownerReport._groups.GetEnumerator();
		}
	}
}
