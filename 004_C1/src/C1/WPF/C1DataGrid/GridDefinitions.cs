/*
 * Declares the grid's shared public vocabulary. It holds enums that pick arithmetic and logical
 * operators, edit-commit timing, export format, row and indicator roles, text alignment and
 * placements. It also holds two interfaces that a bound item or a totals holder may implement, and
 * the delegate signatures for cell-change, new-row and row add, delete and edit events. Nothing
 * here holds state or runs logic.
 */
using System.ComponentModel;

namespace C1.WPF.C1DataGrid
{
	/// <summary>
	/// Values are numbered explicitly from zero, so Add is what an unset field of this type holds.
	/// </summary>
	public enum ArithmeticOperationEnum
	{
		Add = 0,
		Subtract = 1,
		Multiply = 2,
		Divide = 3,
		Modulus = 4
	}

	public delegate void CellValueChangingEventHandler(object sender, CellValueChangingEventArgs e);

	public enum CommitValueMode
	{
		OnEndEdit = 0,
		Immediate = 1
	}

	public enum ExcelFormat
	{
		Excel97 = 0,
		Excel2007 = 1
	}

	public enum GridItemIndicatorSemantics
	{
		GridItem = 0,
		NewItem = 1,
		CaptionItem = 2,
		FilterItem = 3,
		TotalItem = 4
	}

	public enum GridTextAlignment
	{
		General = 0,
		Left = 1,
		Right = 2,
		Center = 3,
		Justify = 4
	}

	public enum HorizontalItemAnchor
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum HorizontalScrollbarPlacement
	{
		None = 0,
		Top = 1,
		Bottom = 2
	}

	/// <summary>
	/// Adds one boolean beside IDataErrorInfo's Error string and per-column indexer, so a caller
	/// can test for any error without probing each column.
	/// </summary>
	public interface IQuickDataErrorInfo : IDataErrorInfo
	{
		bool HasErrors
		{
			get;
		}
	}

	public interface ITotalsContext
	{
		TotalRow TotalRow
		{
			get;
		}
	}

	public enum LogicalOperationEnum
	{
		Or = 0,
		And = 1
	}

	public delegate void NewRowEventHandler(object sender, NewRowEventArgs e);

	public enum NewRowPlacement
	{
		None = 0,
		InHeader = 1,
		InFooter = 2,
		FirstItem = 3,
		LastItem = 4
	}

	public delegate void RowAddedEventHandler(object sender, RowAddedEventArgs e);

	public delegate void RowAddingEventHandler(object sender, RowAddingEventArgs e);

	public delegate void RowDeletedEventHandler(object sender, RowDeletedEventArgs e);

	public delegate void RowDeletingEventHandler(object sender, RowDeletingEventArgs e);

	public delegate void RowEditingFinishedEventHandler(object sender, RowEditingFinishedEventArgs e);

	public delegate void RowEditingFinishingEventHandler(object sender, RowEditingFinishingEventArgs e);

	public delegate void RowEditingStartedEventHandler(object sender, RowEditingStartedEventArgs e);

	public delegate void RowEditingStartingEventHandler(object sender, RowEditingStartingEventArgs e);
}
