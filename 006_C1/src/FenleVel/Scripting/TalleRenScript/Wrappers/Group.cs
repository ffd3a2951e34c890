/*
 * Wraps a report group's render area so script code can read and set the group's name, grouping
 * expression, sort direction, keep-together mode and tag. It also finds the group's header and
 * footer sections in the report. The render area holds all the state. KeepTogether maps to the
 * area's vertical split behavior plus a link from a group header section to the data object after
 * it. SetHeaderDataLink and RemoveHeaderDataLink set or clear that link through nested group
 * areas, and both use GetSections. GroupCollection keeps groups in insertion order, and
 * SectionHeader and SectionFooter use that order to pick a section type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using C1.FenleVel.Import;
using C1.TalleRen;
using C1.FenleVel;
using SortEnum = C1.TalleRen.SortEnum;
using KeepTogetherEnum = C1.TalleRen.KeepTogetherEnum;

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class Group
	{
		/// <summary>
		/// The area this group describes; every property reads or writes it, so the wrapper keeps
		/// no separate copy of group settings.
		/// </summary>
		private RenderArea _renderArea;
		/// <summary>
		/// The owning report, used to find this group's position in its Groups collection and to
		/// look up header and footer sections.
		/// </summary>
		private TalleRen _report;

		internal Group(RenderArea renderArea, TalleRen report)
		{
			_renderArea = renderArea;
			_report = report;
		}

		//belirli bir katmandaki Keep Together ve SectionHeader/Footer-Keep together'i bulup onlari temizliyor
		private void RemoveHeaderDataLink(RenderArea ra)
		{
			RenderSection header, footer;
			RenderObject data;
			// Only the header found here is used; the footer output is ignored.
			GetSections(ra, out header, out data, out footer);

			//header'daki "KeepTogether" ozelligini temizlemek icin
			if (header != null)
				header.KeepTogether = null;

			//ve istenirse daha derinliklere inebilmek icin
			RenderArea raData = data as RenderArea;
			// Recursion stops at the first level whose data object is not a render area, so each
			// nested group area down to a plain detail object is cleared.
			if (raData != null)
				RemoveHeaderDataLink(raData);
		}


		//belirli bir katmandaki Keep Together ozelligini ayarliyor
		private void SetHeaderDataLink(RenderArea ra)
		{
			RenderSection header, footer;
			RenderObject data;
			GetSections(ra, out header, out data, out footer);

			//header'daki "KeepTogether" ozelligini doldurmak icin
			if (header != null && data != null)
			{
				// The header's KeepTogether names the object it must stay with, and only the first
				// data object found by GetSections is linked.
				header.KeepTogether = data;
			}

			//ve istenirse daha derinliklere inebilmek icin
			RenderArea raData = data as RenderArea;
			// Same stopping rule as in RemoveHeaderDataLink: recursion continues only while the
			// data object is itself a render area.
			if (raData != null)
				SetHeaderDataLink(raData);
		}

		//Data Group'undaki Header, Data, Footer bilgilerini geri veriyor
		private void GetSections(RenderArea area, out RenderSection header, out RenderObject data, out RenderSection footer)
		{
			// All outputs start null, so a childless area, or one without a header or footer,
			// reports null for the missing parts.
			header = null;
			data = null;
			footer = null;
			if (area.HasChildren)
			{
				foreach (RenderObject ro in area.Children)
				{
					RenderSection section = ro as RenderSection;
					// Any of the four group header levels counts; if several header sections are
					// present the last one in child order wins, and the same holds for footers.
					if (section != null &&
						(section.Type == SectionTypeEnum.GroupHeader1 ||
						section.Type == SectionTypeEnum.GroupHeader2 ||
						section.Type == SectionTypeEnum.GroupHeader3 ||
						section.Type == SectionTypeEnum.GroupHeader4))
					{
						header = section;
					}
					else if (section != null &&
						(section.Type == SectionTypeEnum.GroupFooter1 ||
						section.Type == SectionTypeEnum.GroupFooter2 ||
						section.Type == SectionTypeEnum.GroupFooter3 ||
						section.Type == SectionTypeEnum.GroupFooter4))
					{
						footer = section;
					}
					else if (data == null)
					{
						// Data is the first child that is not a group header or footer section,
						// which includes sections of any other type; later such children are
						// ignored.
						data = ro;
					}
				}
			}
		}

		//According to documentation this string represents a Group name.
		//But there is no such field in a RenderArea class. So group name is
		//faked using .Name property.
		public string Name
		{
			get
			{
				return _renderArea.Name;
			}
			set
			{
				_renderArea.Name = value;
			}
		}

		public string GroupBy
		{
			get
			{
				// Only the first grouping expression is exposed; with no binding or no grouping
				// defined the result is an empty string.
				if (_renderArea.DataBindingDefined && _renderArea.DataBinding.Grouping.Defined)
					return _renderArea.DataBinding.Grouping.Expressions[0].Text;
				return string.Empty;
			}
			set
			{
				// An existing first grouping expression is replaced in place; otherwise the value
				// is added as a new expression.
				if (_renderArea.DataBinding.Grouping.Defined)
					_renderArea.DataBinding.Grouping.Expressions[0].Text = value;
				else
					_renderArea.DataBinding.Grouping.Expressions.Add(value);

				// When a sort is already defined, its first expression takes the same text so the
				// group sorts on what it groups by; with no sort defined, nothing is added here.
				if (_renderArea.DataBinding.Sorting.Defined)
					_renderArea.DataBinding.Sorting.Expressions[0].ExpressionText = value;
			}
		}

		public SortEnum Sort
		{
			get
			{
				if (_renderArea.DataBindingDefined && _renderArea.DataBinding.Sorting.Defined)
				{
					// Any direction other than ascending or descending falls through to NoSort.
					switch (_renderArea.DataBinding.Sorting.Expressions[0].Direction)
					{
						case DataBinding.SortDirectionEnum.Ascending:
							return SortEnum.Ascending;
						case DataBinding.SortDirectionEnum.Descending:
							return SortEnum.Descending;
					}
				}
				return SortEnum.NoSort;
			}
			set
			{
				switch (value)
				{
					case SortEnum.NoSort:
						// NoSort removes every sort expression, not only the first.
						_renderArea.DataBinding.Sorting.Expressions.Clear();
						break;
					case SortEnum.Ascending:
					case SortEnum.Descending:
						DataBinding.SortDirectionEnum direction = (value == SortEnum.Ascending ? DataBinding.SortDirectionEnum.Ascending : DataBinding.SortDirectionEnum.Descending);
						// If a sort exists, only the direction of its first expression changes;
						// otherwise an expression with empty text is added, which a later GroupBy
						// assignment fills in through its sort update.
						if (_renderArea.DataBinding.Sorting.Defined)
						{
							_renderArea.DataBinding.Sorting.Expressions[0].Direction = direction;
						}
						else
						{
							_renderArea.DataBinding.Sorting.Expressions.Add(string.Empty, direction);
						}
						break;
				}
			}
		}

		public KeepTogetherEnum KeepTogether
		{
			get
			{
				SplitBehaviorEnum behavior = _renderArea.SplitVertBehavior;
				// Page splitting to a new page means the whole group is kept together, and this
				// check runs before the header link check.
				if (behavior == SplitBehaviorEnum.SplitNewPage)
					return KeepTogetherEnum.KeepWholeGroup;

				RenderSection header, footer;
				RenderObject data;
				GetSections(_renderArea, out header, out data, out footer);
				
				// KeepFirstDetail is recognised only from the top-level header and data; nested
				// levels are not inspected.
				if (header != null && data != null && header.KeepTogether == data)
					return KeepTogetherEnum.KeepFirstDetail;

				return KeepTogetherEnum.KeepNothing;
			}
			set
			{
				switch (value)
				{
					case KeepTogetherEnum.KeepFirstDetail:
						// The area may split where needed, but each header is tied to its data at
						// every nested level.
						_renderArea.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
						SetHeaderDataLink(_renderArea);
						break;
					case KeepTogetherEnum.KeepNothing:
					case KeepTogetherEnum.KeepWholeGroup:
						// KeepNothing and KeepWholeGroup differ only in split behavior; both clear
						// header links at all levels so a previous KeepFirstDetail setting does
						// not remain.
						SplitBehaviorEnum behavior = (value == KeepTogetherEnum.KeepNothing ? SplitBehaviorEnum.SplitIfNeeded : SplitBehaviorEnum.SplitNewPage);
						_renderArea.SplitVertBehavior = behavior;
						RemoveHeaderDataLink(_renderArea);
						break;
				}
			}
		}

		public Section SectionHeader
		{
			get
			{
				int idx = _report.Groups.IndexOf(this);
				// The type is GroupHeader1 plus twice this group's index in the report's Groups,
				// e.g. index 1 gives GroupHeader1 + 2; a group not in the collection gets index -1
				// and an offset of -2.
				SectionTypeEnum headerSectionType = (SectionTypeEnum)(SectionTypeEnum.GroupHeader1 + (idx * 2));
				Section headerSection = _report.Sections.FindBySectionType(headerSectionType);
				// A hidden section is reported as absent, the same as a missing one.
				if (headerSection == null || !headerSection.Visible)
					return null;
				return headerSection;
			}
		}

		public Section SectionFooter
		{
			get
			{
				int idx = _report.Groups.IndexOf(this);
				// Same scheme starting from GroupFooter1, e.g. index 2 gives GroupFooter1 + 4.
				SectionTypeEnum footerSectionType = (SectionTypeEnum)(SectionTypeEnum.GroupFooter1 + (idx * 2));
				Section footerSection = _report.Sections.FindBySectionType(footerSectionType);
				if (footerSection == null || !footerSection.Visible)
					return null;
				return footerSection;
			}
		}

		public object Tag
		{
			get
			{
				return _renderArea.UserData;
			}
			set
			{
				_renderArea.UserData = value;
			}
		}

		public TalleRen ParentReport
		{
			get
			{
				return _report;
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class GroupCollection : System.Collections.ICollection
	{
		/// <summary>
		/// Groups in insertion order; this order is the index that Group.SectionHeader and
		/// SectionFooter rely on.
		/// </summary>
		private List<Group> _list;

		internal GroupCollection()
		{
			_list = new List<Group>();
		}

		private int GetIndex(string name, bool throwOnError)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				// Names compare case-insensitively under the current culture, and when names
				// repeat the first match wins.
				if (string.Compare(name, _list[i].Name, true, CultureInfo.CurrentCulture) == 0)
				{
					return i;
				}
			}
			// With throwOnError false, a missing name yields -1 instead of an exception.
			if (throwOnError)
				throw new ArgumentException(string.Format(C1.FenleVel.Strings.GroupCollection.Errors.GroupNotFound, name));
			return -1;
		}

		private int GetIndex(string name)
		{
			return GetIndex(name, true);
		}

		#region Support for ICollection interface

		/// <summary>
		/// Add is internal, so scripts can read groups but not change the list; duplicates are not
		/// checked.
		/// </summary>
		internal void Add(Group item)
		{
			_list.Add(item);
		}

		internal int IndexOf(Group item)
		{
			// Group does not override Equals, so this finds the same wrapper instance and returns
			// -1 for any other.
			return _list.IndexOf(item);
		}

		
		public Group this[int index]
		{
			get
			{
				return _list[index];
			}
		}

		public Group this[string name]
		{
			get
			{
				// An unknown name throws inside GetIndex before the list is indexed.
				return this[GetIndex(name)];
			}
		}

	

		public int Count
		{
			get 
			{
				return _list.Count;
			}
		}

        #region ICollection Members

        /// <summary>
        /// The non-generic interface members forward to the list, so enumeration yields Group
        /// objects in insertion order.
        /// </summary>
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)_list).CopyTo(array, index);
        }

        int System.Collections.ICollection.Count
        {
            get { return _list.Count; }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return ((System.Collections.ICollection)_list).IsSynchronized; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { return ((System.Collections.ICollection)_list).SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)_list).GetEnumerator();
        }

        #endregion

        #endregion

    }
}
