/*
 * Ordered lists of page actions. The static constructor builds three shared single-action lists: a
 * new column, and an always-new page in the vertical or horizontal direction, each with a null
 * page layout. Every caller gets the same instances, so adding to one changes it for all users.
 */
using System.Collections.Generic;

namespace C1.FenleVel
{
	internal class PageActions : List<PageActionBase>
	{
		private static PageActions s_NewColumn;
		private static PageActions s_NewVertPageAlways;
		private static PageActions s_NewHorzPageAlways;

		static PageActions()
		{
			s_NewColumn = new PageActions();
            s_NewColumn.Add(new PageActionNewColumn());

			s_NewVertPageAlways = new PageActions();
            s_NewVertPageAlways.Add(new PageActionNewPageAlways(PageDirectionEnum.Vertical, null));

			s_NewHorzPageAlways = new PageActions();
            s_NewHorzPageAlways.Add(new PageActionNewPageAlways(PageDirectionEnum.Horizontal, null));
		}

		public static PageActions NewColumn
		{
			get { return s_NewColumn; }
		}
		public static PageActions NewVertPageAlways
		{
			get { return s_NewVertPageAlways; }
		}
		public static PageActions NewHorzPageAlways
		{
			get { return s_NewHorzPageAlways; }
		}
	}
}
