using C1.FenleVel.Export;
using Xunit;

namespace C1.Tests
{
	public class ExportTests
	{
		class BookmarkExporter : HtmlExporter
		{
			public string Link(int pageNo) { return GetExistPageBookmark(pageNo, -1); }
			public string Page(int pageNo, int pageIdx) { return GetNewPageBookmark(pageNo, pageIdx); }
		}

		[Fact]
		public void PageBookmarkMatchesLinksMadeBeforeAndAfterThePage()
		{
			BookmarkExporter e = new BookmarkExporter();
			// A link to page 3 written on page 1 names the bookmark before page 3 is exported.
			Assert.Equal("page3", e.Link(3));
			Assert.Equal("page3", e.Page(3, 2));
			Assert.Equal("page3", e.Link(3));
			// A second page numbered 3 gets its own key.
			Assert.Equal("page3_5", e.Page(3, 5));
		}
	}
}
