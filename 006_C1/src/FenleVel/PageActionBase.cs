/*
 * Base for page actions; Execute passes back the area where layout continues.
 */
namespace C1.FenleVel
{
	internal abstract class PageActionBase
	{
		public abstract void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea);
	}
}
