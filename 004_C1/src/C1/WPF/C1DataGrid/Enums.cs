/*
 * Option enums for the data grid: string matching modes, time units, vertical anchoring, scrollbar
 * side and a three-way setting.
 */
namespace C1.WPF.C1DataGrid
{
	public enum StringComparisonOptions
	{
		Exact = 0,
		WildChars = 1,
		StartsWith = 2,
		AnyEntry = 3,
	}

	public enum TimePartsEnum
	{
		/// <summary>
		/// Values rise with unit size, from Tick up to Week.
		/// </summary>
		Tick = 0,
		Millisecond = 1,
		Second = 2,
		Minute = 3,
		Hour = 4,
		Day = 5,
		Week = 6,
	}

	public enum VerticalItemAnchor
	{
		Top = 0,
		Center = 1,
		Bottom = 2,
	}

	public enum VerticalScrollbarPlacement
	{
		None = 0,
		Left = 1,
		Right = 2,
	}

	public enum YesNoAuto
	{
		/// <summary>
		/// Auto is zero, so it is the default value.
		/// </summary>
		Auto = 0,
		Yes = 1,
		No = 2,
	}
}
