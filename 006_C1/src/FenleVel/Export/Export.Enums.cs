/*
 * Export page layout and page mode options; ViewerDefault and Automatic are each 0, the default.
 */
namespace C1.FenleVel.Export
{
	public enum PageLayoutEnum
	{
		ViewerDefault,
		SinglePage,
		OneColumn,
		TwoColumnLeft,
		TwoColumnRight,
	}

	public enum PageModeEnum
	{
		Automatic,
		UseNone,
		UseOutlines,
		UseThumbs,
		FullScreen,
	}
}
