using System.Drawing;
using C1.FenleVel;
using Xunit;

namespace C1.Tests
{
	public class PrintingTests
	{
		[Fact]
		public void PageCentredOnPaperKeepsItsContentInsideThePrintableArea()
		{
			// A 500x1000 page sits centred on 1000x1000 paper at X 250; its content is the right
			// half of the page, so it ends at the page's right edge, beyond the printable right 700.
			PointF location;
			double zoom;
			bool rotate;
			PrintingUtil.LayoutPrintPage(new SizeF(1000, 1000), new RectangleF(0, 0, 700, 1000), 90,
				new SizeF(500, 1000), new RectangleF(250, 0, 250, 1000), new C1PrintOptions(),
				out location, out zoom, out rotate);

			Assert.False(rotate);
			Assert.InRange(location.X + 500 * zoom, 0, 700.01);
		}
	}
}
