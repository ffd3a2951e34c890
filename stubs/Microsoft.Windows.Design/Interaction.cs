// Stand-in for Visual Studio's WPF designer API (assembly Microsoft.Windows.Design), which cannot be had here:
// the context menu types of Microsoft.Windows.Design.Interaction (PrimarySelectionContextMenuProvider, MenuBase,
// MenuAction, MenuGroup, MenuActionEventArgs, Selection), only the members the design parts call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.Interaction
{
	/// <summary>
	/// An entry of a designer context menu.
	/// </summary>
	public abstract class MenuBase
	{
		private string _name;

		protected MenuBase(string name)
		{
			_name = name;
		}

		/// <summary>The text (or group name) of the entry.</summary>
		public string Name
		{
			get { return _name; }
		}
	}

	/// <summary>
	/// A context menu command; the designer raises Execute when it is chosen.
	/// </summary>
	public class MenuAction : MenuBase
	{
		private bool _enabled = true;

		public MenuAction(string displayName)
			: base(displayName)
		{
		}

		public event EventHandler<MenuActionEventArgs> Execute;

		public Uri ImageUri { get; set; }
		public bool Checkable { get; set; }
		public bool Checked { get; set; }

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}
	}

	/// <summary>
	/// A group of context menu entries, shown inline or as a submenu.
	/// </summary>
	public class MenuGroup : MenuBase
	{
		private ObservableCollection<MenuBase> _items = new ObservableCollection<MenuBase>();

		public MenuGroup(string groupName)
			: base(groupName)
		{
		}

		public bool HasDropDown { get; set; }

		public ObservableCollection<MenuBase> Items
		{
			get { return _items; }
		}
	}

	/// <summary>
	/// The designer's selection.
	/// </summary>
	public class Selection
	{
		private ModelItem _primary;

		public Selection(params ModelItem[] selectedObjects)
		{
			if (selectedObjects != null && selectedObjects.Length > 0)
				_primary = selectedObjects[0];
		}

		/// <summary>The first selected item, or null.</summary>
		public ModelItem PrimarySelection
		{
			get { return _primary; }
		}
	}

	/// <summary>
	/// Event data of MenuAction.Execute and UpdateItemStatus: the selection the menu was opened on.
	/// </summary>
	public class MenuActionEventArgs : EventArgs
	{
		private Selection _selection;

		public MenuActionEventArgs(Selection selection)
		{
			_selection = selection;
		}

		public Selection Selection
		{
			get { return _selection; }
		}
	}

	/// <summary>
	/// A feature that adds entries to the context menu of the primary selection; the designer raises
	/// UpdateItemStatus before it shows the menu.
	/// </summary>
	public abstract class PrimarySelectionContextMenuProvider
	{
		private ObservableCollection<MenuBase> _items = new ObservableCollection<MenuBase>();

		public ObservableCollection<MenuBase> Items
		{
			get { return _items; }
		}

		public event EventHandler<MenuActionEventArgs> UpdateItemStatus;
	}
}
