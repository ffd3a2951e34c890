/*
 * Holds nineteen process-wide static tables that map string keys to integers, grouped by kind such
 * as colors, fonts, sheets, formulas and tokens.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using C1.WPF.C1DataGrid.Decorators;
using System.Windows;
using C1.WPF.C1DataGrid.Filters;
using System.Linq.Expressions;

internal class NameTables
{
	/// <summary>
	/// No initializer or constructor assigns these fields, so each one stays null until other code
	/// sets it, and a lookup before then throws NullReferenceException. Dictionary does not support
	/// concurrent writes, so filling the tables from several threads needs outside locking.
	/// </summary>
	internal static Dictionary<string, int> ColorNames;

	internal static Dictionary<string, int> FontNames;

	internal static Dictionary<string, int> StyleNames;

	internal static Dictionary<string, int> SheetNames;

	internal static Dictionary<string, int> NameIndex;

	internal static Dictionary<string, int> FormatNames;

	internal static Dictionary<string, int> ErrorNames;

	internal static Dictionary<string, int> BorderNames;

	internal static Dictionary<string, int> ChartNames;

	internal static Dictionary<string, int> FormulaNames;

	internal static Dictionary<string, int> ValueNames;

	internal static Dictionary<string, int> PropertyNames;

	internal static Dictionary<string, int> TokenNames;

	internal static Dictionary<string, int> ShapeNames;

	internal static Dictionary<string, int> TitleNames;

	internal static Dictionary<string, int> UnitNames;

	internal static Dictionary<string, int> TagNames;

	internal static Dictionary<string, int> KeyNames;

	internal static Dictionary<string, int> LabelNames;
}
