/*
 * Wraps one report render section for scripts and mirrors each change to up to two more objects.
 * One is a twin page header in another page layout (AdditionalSection, page headers only), and the
 * other is the section's rendered fragment once one is assigned. Setters write the primary section
 * first and then copy the same value to the others. SectionCollection holds the wrappers and finds
 * them by index, section type or case-insensitive name, throwing when a type or name is absent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C1.TalleRen;
using C1.FenleVel.Import;
using C1.FenleVel;
using System.Windows.Media;

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class Section
	{
		RenderSection _renderSection;
		TalleRen _report;
		/// <summary>
		/// Assigned from outside; when not null, Visible, Height, KeepTogether and BackColor also
		/// update it, and ForcePageBreak assignments are ignored.
		/// </summary>
		RenderSectionFragment _renderFragment;
		FieldCollection _fields;

		internal Section(RenderSection renderSection, TalleRen report)
		{
			_renderSection = renderSection;
			_report = report;
			// One field collection is created per wrapper and given this section.
			_fields = new FieldCollection(this);
		}

		internal RenderSection RenderSection
		{
			get
			{
				return _renderSection;
			}
		}

		internal RenderSection AdditionalSection
		{
			get
			{
				// Only page headers have a twin; for every other type this returns null, so
				// setters skip the mirroring.
				if (_renderSection.Type != SectionTypeEnum.PageHeader)
					return null;
				// With no copies, the twin is the page header of the LayoutChangeNoBreak after
				// this section; otherwise the first copy's layout change supplies it.
				if (_renderSection.Copies == null || _renderSection.Copies.Count < 1)
					return (RenderSection)((LayoutChangeNoBreak)_renderSection.LayoutChangeAfter).PageLayout.PageHeader;

				return (RenderSection)((LayoutChangeNoBreak)((RenderSection)_renderSection.Copies[0]).LayoutChangeAfter).PageLayout.PageHeader;
			}
		}

		internal RenderSectionFragment RenderFragment
		{
			get
			{
				return _renderFragment;
			}
			set
			{
				_renderFragment = value;
			}
		}

		public string Name
		{
			get
			{
				return _renderSection.Name;
			}
			set
			{
				_renderSection.Name = value;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.Name = value;
			}
		}

		public bool Visible
		{
			get
			{
				return _renderSection.Visibility == VisibilityEnum.Visible;
			}
			set
			{
				// The section and its twin use Hidden, while the rendered fragment uses Collapse
				// when turned off.
				_renderSection.Visibility = value ? VisibilityEnum.Visible : VisibilityEnum.Hidden;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.Visibility = _renderSection.Visibility;
				if (_renderFragment != null)
					_renderFragment.RenderObject.Visibility = (value ? VisibilityEnum.Visible : VisibilityEnum.Collapse);
			}
		}

		public SectionTypeEnum Type
		{
			get
			{
				return _renderSection.Type;
			}
		}

		public FieldCollection Fields
		{
			get
			{
				return _fields;
			}
		}

		public object Tag
		{
			get
			{
				return _renderSection.UserData;
			}
			set
			{
				_renderSection.UserData = value;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.UserData = value;
			}
		}

		public TalleRen ParentReport
		{
			get
			{
				return _report;
			}
		}

		public double Height
		{
			get
			{
				return _renderSection.Height.Value;
			}
			set
			{
				// Negative heights are clamped to 0 and stored in twips, e.g. -50 becomes 0; the
				// fragment's bounds keep their X, Y and width and take the assigned height.
				_renderSection.Height = new Unit(Math.Max(0, value), UnitTypeEnum.Twip);
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.Height = _renderSection.Height;
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(_renderFragment.Bounds.X, _renderFragment.Bounds.Y, _renderFragment.Bounds.Width, value);
			}
		}

		public double RenderHeight
		{
			get
			{
				// Zero until a fragment is assigned; after that, the height the fragment has.
				return (_renderFragment != null ? _renderFragment.Bounds.Height : 0);
			}
		}

		public bool KeepTogether
		{
			get
			{
				// Keep-together is derived from the vertical split behavior by the importer's
				// conversion helpers, which are also used in the reverse direction.
				return TalleRenImporter.SectionSplitBehaviorToKeepTogether(_renderSection.SplitVertBehavior);
			}
			set
			{
				_renderSection.SplitVertBehavior = TalleRenImporter.SectionKeepTogetherToSplitBehavior(value);
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.SplitVertBehavior = _renderSection.SplitVertBehavior;
				if (_renderFragment != null)
					_renderFragment.RenderObject.SplitVertBehavior = _renderSection.SplitVertBehavior;
			}
		}

		public ForcePageBreakEnum ForcePageBreak
		{
			get
			{
				return TalleRenImporter.LayoutChangeToForcePageBreak(_renderSection.LayoutChangeBefore, _renderSection.LayoutChangeAfter);
			}
			set
			{
				// Ignored once a fragment is assigned.
				if (_renderFragment != null)
					return;
				LayoutChangeBase before, after;
				TalleRenImporter.ForcePageBreakToLayoutChange(value, out before, out after);
				_renderSection.LayoutChangeBefore = before;
				_renderSection.LayoutChangeAfter = after;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
				{
					// The twin gets clones, so the two sections do not hold the same layout-change
					// instances.
					addSection.LayoutChangeBefore = before.Clone();
					addSection.LayoutChangeAfter = after.Clone();
				}
			}
		}

		public bool CanGrow
		{
			get
			{
				return _renderSection.CanGrow;
			}
			set
			{
				_renderSection.CanGrow = value;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.CanGrow = value;
			}
		}

		public bool CanShrink
		{
			get
			{
				return _renderSection.CanShrink;
			}
			set
			{
				_renderSection.CanShrink = value;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.CanShrink = value;
			}
		}

		public bool Repeat
		{
			get
			{
				RenderArea ra = _renderSection.Parent as RenderArea;
				// Repeat means the parent area's HeaderVert is this very section; a section whose
				// parent is not a render area reports false.
				return ra != null && ra.HeaderVert == _renderSection;
			}
			set
			{
				RenderArea ra = _renderSection.Parent as RenderArea;
				// Setting false clears HeaderVert even if it held another section, and the twin's
				// parent area is handled the same way.
				if (ra != null)
					ra.HeaderVert = value ? _renderSection : null;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
				{
					ra = addSection.Parent as RenderArea;
					if (ra != null)
						ra.HeaderVert = value ? addSection : null;
				}
			}
		}

		public Color BackColor
		{
			get
			{
				return _renderSection.Style.GetBackColor(null);
			}
			set
			{
				_renderSection.Style.BackColor = value;
				RenderSection addSection = AdditionalSection;
				if (addSection != null)
					addSection.Style.BackColor = value;
				if (_renderFragment != null)
					_renderFragment.RenderObject.Style.BackColor = value;
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class SectionCollection : System.Collections.ICollection
	{
		/// <summary>
		/// Sections in insertion order unless Sort reorders them; lookup by type returns the first
		/// match in this order.
		/// </summary>
		private List<Section> _list;

		internal SectionCollection()
		{
			_list = new List<Section>();
		}

		internal void Add(Section item)
		{
			_list.Add(item);
		}

		internal void Sort(IComparer<Section> comparer)
		{
			_list.Sort(comparer);
		}

		/// <summary>
		/// Returns null when absent, unlike the type indexer, which throws.
		/// </summary>
		internal Section FindBySectionType(SectionTypeEnum sectionType)
		{
			foreach (Section s in _list)
				if (s.Type == sectionType)
					return s;
			return null;
		}

		public bool Contains(Section s)
		{
			return _list.Contains(s);
		}

		public Section this[int index]
		{
			get
			{
				return _list[index];
			}
		}

		public Section this[SectionTypeEnum index]
		{
			get
			{
				Section s = FindBySectionType(index);
				if (s != null)
					return s;
				// A missing type throws a general Exception with a formatted message.
				throw new Exception(string.Format(C1.FenleVel.Strings.SectionCollection.Errors.SectionNotExists, index));
			}
		}

		public Section this[string name]
		{
			get
			{
				// Names compare case-insensitively under the current culture, and the first match
				// wins.
				foreach (Section s in _list)
                    if (string.Compare(s.Name, name, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                        return s;
				throw new Exception(string.Format(C1.FenleVel.Strings.SectionCollection.Errors.SectionNotFound, name));
			}
		}

		public Section Detail
		{
			get
			{
				// This and the following shortcuts throw when the report has no section of that
				// type.
				return this[SectionTypeEnum.Detail];
			}
		}

		public Section Header
		{
			get
			{
				return this[SectionTypeEnum.Header];
			}
		}

		public Section Footer
		{
			get
			{
				return this[SectionTypeEnum.Footer];
			}
		}

		public Section PageHeader
		{
			get
			{
				return this[SectionTypeEnum.PageHeader];
			}
		}

		public Section PageFooter
		{
			get
			{
				return this[SectionTypeEnum.PageFooter];
			}
		}

		#region Support for ICollection interface

		public int Count
		{
			get
			{
				return _list.Count;
			}
		}

		#region ICollection Members

		/// <summary>
		/// Interface members forward to the list, so enumeration yields Section objects in their
		/// current order.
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
