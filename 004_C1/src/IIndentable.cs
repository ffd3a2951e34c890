/*
 * Lets an item report its grid frame and an optional indent orientation.
 */
using System;
using System.Windows.Controls;
using System.Windows;

internal interface IIndentable
{
	C1.WPF.C1DataGrid.C1GridFrame GetGridFrame();

	Nullable<System.Windows.Controls.Orientation> IndentDirection
	{
		get;
	}
}
