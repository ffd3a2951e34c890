using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using C1.TalleRen.Design;

namespace C1.TalleRen
{
	/// <summary>
	/// Implements a grouping level on a report's object.  Provides group definition and
	/// use of the group.
	/// </summary>
	[
	ClassInterface(ClassInterfaceType.AutoDual),
	DefaultProperty("GroupBy"),
	Guid("9D15A1DF-E086-4b7f-9729-C330205FDEAA")
	]
	public class Group
	{
		#region ** fields
		private string			_name;
		private string			_groupBy;
		private SortEnum		_sort;
		private KeepTogetherEnum _keepTogether;

		internal TalleRen			_ownerReport;
		internal int				_index;
		internal string				_groupByExpr;
		internal object				_tag;
		//
		// for internal use only
		internal System.Collections.ArrayList _pageCounts;
		/// <summary>
		/// True between the start of Render and the end of a group that is not cancelled.
		/// </summary>
		internal bool				_countingPages;
		#endregion ** fields

		#region ** constructors
		internal Group(TalleRen r)
		{
			_ownerReport = r;
			_index = -1;
			_pageCounts = new System.Collections.ArrayList();
		}
		#endregion ** constructors

		#region ** utilities
		// clear last field values so we don't repeat values at the start of groups
		private void ClearLastFieldValues()
		{
			// catch as can probably happen sometimes (and we had a report about it)
			if (_ownerReport == null) return;

			Section sectionPageHeader = GetHeaderSection(false);

			// iterate over all the report's fields
			for(int i=0; i < _ownerReport._fields.Count; i++)
			{
				// if they are "lower level" than this one, clear them
				Field f = (Field)_ownerReport._fields[i];
				// Clears fields in Detail or in group sections below this group's header, skipping
				// sections at or above that header. The header is looked up whether or not it is
				// visible.
				if( f._section == SectionTypeEnum.Detail || 
					((int)f._section <= (int)SectionTypeEnum.Detail || (int)f._section >= (int)SectionTypeEnum.GroupHeader1)  && 
					(sectionPageHeader == null || (int)f._section > sectionPageHeader._index))
				{
					// turns out that when we clear SumOverAll fields, we don't
					// sum up anything at all, so don't clear SumOverAll fields...
					if(f._runningSum != RunningSumEnum.SumOverAll)
					{
						// Null values mark the fields so that a value seen in the previous group
						// is not repeated at this group's start.
						f._value = f._lastValue = null;
						f._isDirty = true;
					}
				}
			}
		}

		// gets the height of this group, sans header/footer
		// keepCursor determines if we reset the cursor back to its current position,
		// or if we leave it at the end of the data
		private double GetHeight(bool keepCursor)
		{
			// when _ownerReport is null (after removing a group in VS ide) a new group 
			// has been added after last Normalize,
			// still we need the group height after adding it.
			if (_ownerReport == null)
				return 0;
			Layout layout = _ownerReport.GetLayout( );
			DataSource datasource = _ownerReport._dataSource;
			// Measuring moves the data cursor forward, and the cursor is moved back here only when
			// keepCursor is set.
			int nCurrentBookmark = keepCursor ? datasource.GetBookmark( ) : -1;
			double height = 0;

			Section sectionHeader = GetHeaderSection( );
			if(sectionHeader != null) height += sectionHeader.GetHeightCG();

			Group child = null;
			// The child is the first deeper group with a visible header or footer; deeper groups
			// without one are skipped.
			for(int i=_index+1; i < _ownerReport._groups.Count; i++)
			{
				child = (Group)_ownerReport._groups[i];
				if(child.GetHeaderSection( ) != null || child.GetFooterSection( ) != null)
				{
					break;
				}
				child = null;
			}

			// evaluate the group by expression and set the symbols
			object groupByValue = _ownerReport._script.Evaluate(_groupByExpr);

			// for the record, add a group header
			RenderGroup rg = new RenderGroup(this, datasource.GetBookmark( ), groupByValue);
			// A temporary render record is pushed so IsGroupBreak can compare against this group's
			// value while measuring. It is popped before return.
			layout._renderGroup.Add( rg );

			if (child != null)
			{
				// loop over all child records, adding up their height
				while (!datasource.EOF())
				{
					height += child.GetHeight(false);
					// Measuring stops once a page height is reached, since more height cannot
					// change any page-break decision.
					if (height >= layout._pageHeight || datasource.EOF() || layout.IsGroupBreak()) // page full, out of data or end of group
					{
						break;
					}
				}
			}
			else
			{
				// loop over all detail records, adding up their height
				while (!datasource.EOF())
				{
					// Detail height is added per record, so a group of 3 records with a 200-high
					// detail section gives 600.
					sectionHeader = (Section)_ownerReport._sections[(int)SectionTypeEnum.Detail]; 
					if(sectionHeader != null) height += sectionHeader.GetHeightCG();

					if (height >= layout._pageHeight) break;

					datasource.MoveNext();

					if (datasource.EOF() || layout.IsGroupBreak()) // out of data or end of group
					{
						break;
					}
				}
			}

			// add group footer
			sectionHeader = GetFooterSection();
			if(sectionHeader != null)
			{
				int bkmkPos = datasource.GetBookmark( );
				// The footer is measured on the last record of the group, not on the first record
				// of the next group. The bookmark is restored afterwards.
				datasource.MovePrevious( );
				height += sectionHeader.GetHeightCG();
				datasource.SetBookmark( bkmkPos );
			}

			// we're done with the group - remove the group header rendering record
			layout._renderGroup.RemoveAt( layout._renderGroup.Count-1 );

			//set cursor to it's current position
			if(keepCursor) datasource.SetBookmark(nCurrentBookmark);

			return height;
		}
		#endregion

		internal void OnPropertyChanged()
		{
			if (_ownerReport != null) _ownerReport.IsDirty = true;
		}

		// gets the header or footer section from a group, or null for none
		internal Section GetSection(bool header)
		{
			if (_ownerReport == null)
				return null;

			// find the section
			int pos = (int)SectionTypeEnum.GroupHeader1 + 2*_index;
			if (!header) pos++;
			// Null when the section list has not yet grown to cover this group.
			if (pos >= _ownerReport._sections.Count) return null;
			return (Section)_ownerReport._sections[pos];
		}

		// gets the header section from a group, or null for none
		internal Section GetHeaderSection(bool visible)
		{
			Section sect = GetSection(true);
			if (visible && sect != null && !sect._visible) return null;
			return sect;
		}

		// gets the footer section from a group, or null for none
		internal Section GetFooterSection(bool visible)
		{
			Section sect = GetSection(false);
			if (visible && sect != null && !sect._visible) return null;
			return sect;
		}

		internal Section GetHeaderSection()
		{
			return GetHeaderSection(true);
		}

		internal Section GetFooterSection()
		{
			return GetFooterSection(true);
		}

		// calculates how much space is needed by this group in order for it to get rendered on
		// a page without being split into multiple pages.
		internal double GetSpaceNeeded()
		{
			// Keep-with-detail-style values need this header, the headers of all deeper groups and
			// one detail record to fit on the page.
			switch (_keepTogether)
			{
			case KeepTogetherEnum.KeepNothing:
				return 0;
			case KeepTogetherEnum.KeepWholeGroup:
				// Measures the whole group by walking its records; the cursor is restored.
				return GetHeight();
			default:
				double h = 0;
				Group gb;
				Section sect;

				// calculate height of all relevant group headers
				for (int i=_index; i<_ownerReport._groups.Count; i++)
				{
					gb = (Group)_ownerReport._groups[i];
					sect = gb.GetHeaderSection();
					if (sect != null) h += sect.GetHeightCG();
				}

				// add detail section's height
				sect = (Section)_ownerReport._sections[(int)SectionTypeEnum.Detail];
				if (sect != null) h += sect.GetHeightCG();

				// all done
				return h;
			}
		}

		//--------------------------------------------------------------------------
		// Render (internal)
		internal void Render()
		{
			if (_ownerReport == null)
				return;
			Section sect;
			Layout lt = _ownerReport.GetLayout();
			DataSource ds = _ownerReport._dataSource;

			// if we are not at the top of the page and the space required for this
			// group's keep together option doesn't exist, then break here
			if (lt._currY > lt._pageTop && GetSpaceNeeded() > lt.GetSpaceLeft()) 
				lt.NewPage(1, true);

			if (_ownerReport.Cancel)
				return;

			// Must run before the group-by value is evaluated and the header is rendered.
			ClearLastFieldValues();

			// evaluate the group by expression and set the symbols
			object groupByValue = _ownerReport._script.Evaluate(_groupByExpr);

			// create a renderGroup object
			RenderGroup rg = new RenderGroup(this, ds.GetBookmark(), groupByValue);

			// and add it to the layout's renderGroup list
			lt._renderGroup.Add(rg);

			// start counting pages 
			_countingPages = true;

			// print header section
			sect = GetHeaderSection(false);
			// The header is fetched whether or not it is visible, so hidden headers still render
			// and take part in the layout.
			if (sect != null) sect.Render(false, this); // false: don't print page header if not at home
			if (_ownerReport.Cancel) return;
			// sect is null when the group has no header section; then nothing repeats.
			rg._repeat = sect != null && sect.Repeat;

			// calculate the group footer
			sect = GetFooterSection(false);
			if (sect != null)
			{
				// The footer is calculated before any child or detail rendering.
				sect.Calculate();
			}
			if (_ownerReport.Cancel)
				return;

			// find first child group that has a header and/or footer
			Group child = null;
			for(int i=_index+1; i < _ownerReport._groups.Count; i++)
			{
				child = (Group)_ownerReport._groups[i];
				if(child.GetHeaderSection() != null || 
					child.GetFooterSection() != null) break;
				child = null;
			}

			// render the child group, or if the group has no child, print the records within
			if(child != null)
			{
				// loop through all records in the group
				while (!ds.EOF())
				{
					// process child group
					child.Render();
					// test if we need to cancel
					if (_ownerReport.Cancel) return;

					// break for end of group due to data, keep-header/together, or count
					if (ds.EOF() || lt.IsGroupBreak()) break;
				}
			}
			else
			{
				ds.GetBookmark( );

				// keep track of how many records printed on this page
				int cRenderedRecords = 0;
				// A value of 0 or less never matches the count, so no forced page breaks happen.
				int nRecordsPerPage = _ownerReport.RecordsPerPage; // max. # of records/page
				while(!_ownerReport.Cancel && !ds.EOF() && !lt.IsGroupBreak())
				{
					sect = _ownerReport.Sections.Detail;
					sect.Render();
					cRenderedRecords++;
					ds.MoveNext( );
					if(cRenderedRecords == nRecordsPerPage)
					{
						lt.NewPage();
						cRenderedRecords = 0;
					}
				}

				// render blank lines for the unused records 
				// when RecordsPerPage>0
				if(cRenderedRecords < nRecordsPerPage)
				{
					int currentRecord = ds.GetBookmark( );
					ds.SetBookmark( int.MaxValue ); // set EOF
					for(;cRenderedRecords<nRecordsPerPage && !_ownerReport.Cancel;cRenderedRecords++)
					{
						sect.Render();
					}
					// restore DataSource.Bookmark
					ds.SetBookmark( currentRecord );
				}
			}

			// render group footer
			sect = GetFooterSection(false);
			if (sect != null)
			{
				int nPos = ds.GetBookmark( );
				// The footer renders against the group's last record, then the cursor returns to
				// the next group's first record.
				ds.MovePrevious( );
				sect.Render();
				ds.SetBookmark( nPos );
			}

			// test if we need to cancel
			if (_ownerReport.Cancel) return;

			// we're done with the group - remove the group header rendering record
			lt._renderGroup.RemoveAt( lt._renderGroup.Count-1 );

			// stop counting pages 
			_countingPages = false;
		}

		/// <summary>
		/// Gets the height of the group, including headers and footers.
		/// </summary>
		/// <returns>Height of a group, including headers and footers.</returns>
		internal double GetHeight()
		{
			return GetHeight(true);
		}

		// trim the group by expression and strip a leading '='
		internal void UpdateExpression()
		{
			// Example: "  = Country " becomes "Country".
			_groupByExpr = _groupBy;
			if (_groupBy != null && _groupBy.Length > 0)
			{
				_groupByExpr = _groupBy.Trim();
				if (_groupByExpr.Length > 0 && _groupByExpr[0] == '=')
					_groupByExpr = _groupByExpr.Substring(1).Trim();
			}
		}

		///<summary>
		/// Moves the group to a new position in the collection of the groups, readjusting
		/// the group' sections and header/footer fields. 
		///</summary>
		///<param name="newIndex">New index of the group in the collection.</param>
		///<param name="adjustSections">Indicates whether to adjust sections of the group of fields it contains.</param>
		public void Move(int newIndex, bool adjustSections)
		{
			//
			// validate parameters
			//
			System.Collections.ArrayList groups = _ownerReport._groups;
			int groupsCount = groups.Count;
			// newIndex must be an existing position; moving a group onto its own position does
			// nothing.
			if (newIndex < 0 || newIndex >= groupsCount)
			{
				throw new ArgumentException(C1.FenleVel.TalleRenStrings.InvalidNewIndexForGroup);
			}
			int groupIndex = groups.IndexOf(this);
			if (groupIndex < 0)
			{
				throw new ArgumentException(C1.FenleVel.TalleRenStrings.InvalidCurrentIndexForGroup);
			}
			if (groupIndex == newIndex)
			{
				return;
			}

			//
			// move this group in collection
			//
			groups.RemoveAt(groupIndex);
			groups.Insert(newIndex, this);

			if (adjustSections)
			{
				//
				// adjust sections of the moved group
				//
				System.Collections.ArrayList sections = _ownerReport._sections;
				// Section indices are worked out from the group indices before the move and apply
				// only while sections still mirror the group order.
				int oldHeaderIndex = (int)SectionTypeEnum.GroupHeader1 + 2*groupIndex;
				int newHeaderIndex = (int)SectionTypeEnum.GroupHeader1 + 2*newIndex;
				Section gh = (Section)sections[oldHeaderIndex];
				Section gf = (Section)sections[oldHeaderIndex + 1];
				sections.Remove(gh);
				sections.Remove(gf);
				// Inserting the footer first and then the header at the same index leaves the
				// header before the footer.
				sections.Insert(newHeaderIndex, gf);
				sections.Insert(newHeaderIndex, gh);

				//
				// adjust fields that belongs to all shifted groups
				//
				System.Collections.ArrayList fields = _ownerReport._fields;			// Fields
				// Each field is remapped through the section's old _index to the new list
				// position. This relies on _index still holding the value from before the move,
				// until Normalize runs.
				for (int i = 0; i < fields.Count; i++)
				{
					Field field = (Field)fields[i];
					for (int j = 0; j < sections.Count; j++)
					{
						Section section = (Section)sections[j];
						if (section._index == (int)field._section)
						{
							field._section = (SectionTypeEnum)j;
							break;
						}
					}
				}
			}

			// Normalize refreshes the indices after the moves above.
			_ownerReport.Normalize();
			OnPropertyChanged();
		}

		#region ** public
		/// <summary>
		/// Specifies the name of this <see cref="Group"/> object.
		/// </summary>
		[
		DefaultValue( null ),
		ParenthesizePropertyName( true ),
		MergableProperty( false )
		]
		public string Name
		{
			get { return _name; }
			set 
			{
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged();
				}
			}
		}

		///<summary>
		/// Indicates an expression that the <see cref="Group"/> class
		/// uses for grouping values of a field within a report.
		///</summary>
		[
			DefaultValue( "" ),
			Editor( typeof( TextFieldEditor ), typeof( System.Drawing.Design.UITypeEditor ) )
		]
		public string GroupBy
		{
			get { return _groupBy; }
			set
			{
				if (_groupBy != value)
				{
					_groupBy = value;
					UpdateExpression();
					OnPropertyChanged();
				}
			}
		}

		///<summary>
		/// Specifies a sort direction for the data in a <see cref="Group" />.<br/>
		/// The Sort property can be set to any value in the <see cref="T:C1.TalleRen.SortEnum" />
		/// enumeration.
		///</summary>
		[
		DefaultValue( SortEnum.NoSort )
		]
		public SortEnum Sort
		{
			get { return _sort; }
			set 
			{
				if (_sort != value)
				{
					_sort = value;
					OnPropertyChanged();
				}
			}
		}
 
		///<summary>
		/// Indicates whether all <see cref="Section" />s for this group should,
		/// if possible, be kept together on one page of output.
		///</summary>
		[
		DefaultValue( KeepTogetherEnum.KeepNothing )
		]
		public KeepTogetherEnum KeepTogether
		{
			get { return _keepTogether; }
			set 
			{
				if (_keepTogether != value)
				{
					_keepTogether = value;
					OnPropertyChanged();
				}
			}
		}

		///<summary>
		/// Contains a <see cref="Section" /> object that represents the header section for a group.
		///</summary>
		public Section SectionHeader
		{
			get { return GetHeaderSection(false); }
		}
		///<summary>
		/// Contains a <see cref="Section" /> object that represents the footer section for a group.
		///</summary>
		public Section SectionFooter
		{
			get { return GetFooterSection(false); }
		}

		/// <summary>
		/// Contains a string that may be used to store user information for the group, 
		/// and gets implicitly serialized with it.
		/// </summary>
		[
		TypeConverter(typeof(System.ComponentModel.StringConverter)),
		DefaultValue(null)
		]
		public object Tag
		{
			get { return _tag; }
			set 
			{
				if (_tag != value)
				{
					_tag = value;
					OnPropertyChanged();
				}
			}
		}
		///<summary>
		/// Returns a reference to a <see cref="TalleRen" /> object that represents the report that owns 
		/// the Group. 
		/// </summary>
		[
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) 
		]
		public TalleRen ParentReport
		{
			get { return _ownerReport; }
		}
		#endregion ** public
	}

	internal class RenderGroup
	{
		internal Group			_group;			// group that generated the info
		internal int			_bkmk;			// bookmark to row that started group
		internal object			_value;			// value that defines group (used to split cols)
		internal bool			_repeat;		// repeat this group's header section on top of each part

		internal RenderGroup(Group group, int bkmk, object groupBy)
		{
			_group = group;
			_bkmk = bkmk;
			_value = groupBy;
			_repeat = false;
			// A null group-by value is stored as an empty string.
			if (_value == null) _value = string.Empty;
		}
	}
}
