using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF.C1DataGrid
{
	/// <summary>
	/// The data a grid shows: its items, and the descriptions its groups are built by, one a level.
	/// </summary>
	public class GridView
	{
		private readonly ObservableCollection<object> _items = new ObservableCollection<object>();
		private readonly ReadOnlyObservableCollection<object> _availableData;
		private readonly ObservableCollection<GroupDescription> _groupDescriptions = new ObservableCollection<GroupDescription>();

		public GridView(IEnumerable<object> items)
		{
			_availableData = new ReadOnlyObservableCollection<object>(_items);
			if (items != null)
				foreach (object item in items)
					_items.Add(item);
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public ReadOnlyObservableCollection<object> AvailableData
		{
			get { return _availableData; }
		}

		public ObservableCollection<GroupDescription> GroupDescriptions
		{
			get { return _groupDescriptions; }
		}
	}

	/// <summary>
	/// A group of a grid view's items. A group that is not at the bottom level is split into child
	/// groups by the view's group description of its level.
	/// </summary>
	public abstract class GridViewGroupBase
	{
		private readonly string _name;
		private readonly GridView _ownerView;
		private readonly ObservableCollection<GridViewGroupBase> _childGroups = new ObservableCollection<GridViewGroupBase>();

		protected GridViewGroupBase(string name, GridView owner)
		{
			_name = name;
			_ownerView = owner;
		}

		public string Name
		{
			get { return _name; }
		}

		public GridView OwnerView
		{
			get { return _ownerView; }
		}

		public abstract bool IsBottomLevel
		{
			get;
		}

		public ObservableCollection<GridViewGroupBase> ChildGroups
		{
			get { return _childGroups; }
		}

		protected abstract int GetItemCount();

		protected abstract ReadOnlyObservableCollection<object> GetChildItems();

		protected abstract int GetLevelOffset();

		/// <summary>
		/// Splits this group's items by the group description of its level, in the order the names
		/// first appear.
		/// </summary>
		protected void BuildChildGroups()
		{
			_childGroups.Clear();
			int level = GetLevelOffset();
			if (IsBottomLevel || level >= _ownerView.GroupDescriptions.Count)
				return;
			GroupDescription description = _ownerView.GroupDescriptions[level];
			Dictionary<object, ObservableCollection<object>> byName = new Dictionary<object, ObservableCollection<object>>();
			List<object> names = new List<object>();
			foreach (object item in GetChildItems())
			{
				object name = description.GroupNameFromItem(item, level, CultureInfo.CurrentCulture) ?? string.Empty;
				ObservableCollection<object> items;
				if (!byName.TryGetValue(name, out items))
				{
					byName.Add(name, items = new ObservableCollection<object>());
					names.Add(name);
				}
				items.Add(item);
			}
			foreach (object name in names)
				_childGroups.Add(new GridViewGroup(name.ToString(), _ownerView, level + 1, byName[name]));
		}
	}

	/// <summary>
	/// A group below the top one: it holds the items of one group name.
	/// </summary>
	internal class GridViewGroup : GridViewGroupBase
	{
		private readonly int _level;
		private readonly ReadOnlyObservableCollection<object> _items;

		internal GridViewGroup(string name, GridView owner, int level, ObservableCollection<object> items)
			: base(name, owner)
		{
			_level = level;
			_items = new ReadOnlyObservableCollection<object>(items);
			BuildChildGroups();
		}

		public override bool IsBottomLevel
		{
			get { return _level >= OwnerView.GroupDescriptions.Count; }
		}

		protected override int GetItemCount()
		{
			return _items.Count;
		}

		protected override ReadOnlyObservableCollection<object> GetChildItems()
		{
			return _items;
		}

		protected override int GetLevelOffset()
		{
			return _level;
		}
	}

	/// <summary>
	/// The row of a grid that shows the results of its columns' totals.
	/// </summary>
	public class TotalRow
	{
	}
}
