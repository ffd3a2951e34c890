using C1.FenleVel;
using C1.FenleVel.Export;
using Xunit;

namespace C1.Tests
{
	public class HtmlExportTests
	{
		private class BookmarkProbe : HtmlExporter
		{
			public string Link(int pageNo, int pageIdx) { return GetExistPageBookmark(pageNo, pageIdx); }
			public string Page(int pageNo, int pageIdx) { return GetNewPageBookmark(pageNo, pageIdx); }
		}

		// The flowing export writes a page's anchor when its content begins; links written before
		// (a table of contents) or after must name the same anchor, also when page numbers repeat.
		[Fact]
		public void PageAnchorsAndLinksToThemAgree()
		{
			BookmarkProbe e = new BookmarkProbe();
			Assert.Equal("page2", e.Link(2, 1));
			Assert.Equal("page2", e.Page(2, 1));
			Assert.Equal("page2_3", e.Page(2, 3));
			Assert.Equal("page2_3", e.Link(2, 3));
			Assert.Equal("page1", e.Page(1, 0));
			// A link by page number only (index -1), written before its page, names the page's anchor.
			Assert.Equal("page4", e.Link(4, -1));
			Assert.Equal("page4", e.Page(4, 5));
		}

		// Only the pages of the output range are written.
		[Fact]
		public void OutputRangeHoldsListedPagesAndIntervals()
		{
			OutputRange range = new OutputRange("5,2-3");
			Assert.False(range.Contains(1));
			Assert.True(range.Contains(2));
			Assert.True(range.Contains(3));
			Assert.False(range.Contains(4));
			Assert.True(range.Contains(5));
			Assert.False(range.Contains(6));

			// The page-range dialog shows a range above its boxes' initial maximum of 100.
			using (C1.FenleVel.Forms.OutputRangeForm f = new C1.FenleVel.Forms.OutputRangeForm())
			{
				f.SetOutputRange(new OutputRange(150, 160));
				range = f.BuildOutputRange();
				Assert.Equal(OutputRangeTypeEnum.PageRange, range.Type);
				Assert.True(range.Contains(150));
				Assert.True(range.Contains(160));
				Assert.False(range.Contains(161));
			}
		}
	}
}
