/*
 * Acts as a group over the owning GridView's data: item count and child items come from the view's
 * Count and AvailableData, level offset is zero, and it never reports the bottom level.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using C1.WPF.C1DataGrid;
using GridView = C1.WPF.C1DataGrid.GridView;

internal class GridViewSubGroup : GridViewGroupBase
{
	// constructors

	internal GridViewSubGroup(GridView owner)
		: base("", owner)
	{
		// Runs after the base constructor has received an empty name and the owner, so child
		// groups are built during construction.
		Init();
	}

	// override properies and methods 

	public override bool IsBottomLevel
	{
		get
		{
			return false;
		}
	}

	protected override int GetItemCount()
	{
		return OwnerView.Count;
	}

	protected override ReadOnlyObservableCollection<object> GetChildItems()
	{
		return OwnerView.AvailableData;
	}

	protected override int GetLevelOffset()
	{
		return 0;
	}

	private void Init()
	{
		BuildChildGroups();
	}
}
