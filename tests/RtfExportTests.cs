using System.Drawing;
using C1.C1Rtf.Object;
using C1.FenleVel;
using C1.FenleVel.Export;
using Xunit;

namespace C1.Tests
{
	public class RtfExportTests
	{
		// The flowing RTF/DOCX export takes page sizes, margins, column widths and borders in
		// points through ComplexExporter.GetUnitValue.
		[Fact]
		public void ExportLengthsKeepTheirOwnUnitsAndFallBackForAutoAndRelativeOnes()
		{
			// A unit's own type overrides the one given; one in document units takes it.
			Assert.Equal(72, ComplexExporter.GetUnitValue(new Unit("1in"), UnitTypeEnum.Mm, UnitTypeEnum.Point, -1), 6);
			Assert.Equal(360, ComplexExporter.GetUnitValue(new Unit(5, UnitTypeEnum.Document), UnitTypeEnum.Inch, UnitTypeEnum.Point, -1), 6);
			// Auto and relative lengths give the default.
			Assert.Equal(-1, ComplexExporter.GetUnitValue(Unit.Auto, UnitTypeEnum.Inch, UnitTypeEnum.Point, -1));
			Assert.Equal(-1, ComplexExporter.GetUnitValue(new Unit(50, DimensionEnum.Width), UnitTypeEnum.Inch, UnitTypeEnum.Point, -1));
			// Document units as the target are pixels at 96 dpi.
			Assert.Equal(96, ComplexExporter.GetUnitValue(UnitTypeEnum.Inch, UnitTypeEnum.Document, 1), 6);
		}

		// Shape properties ({\sp{\sn name}{\sv value}}) are parsed back from what ToString writes:
		// colours as blue-green-red numbers, arrays after an element size and a count.
		[Fact]
		public void ShapePropertiesParseBackAsWritten()
		{
			Assert.Equal(Color.FromArgb(255, 0, 0), RtfParamCollection.Parse("fillColor", "255"));
			Color c = Color.FromArgb(0x33, 0x66, 0x99);
			Assert.Equal(c, RtfParamCollection.Parse("lineColor", RtfParamCollection.ToString(c)));
			Assert.Equal(new[] { 3, 4 }, (int[])RtfParamCollection.Parse("pSegmentInfo", RtfParamCollection.ToString(new[] { 3, 4 })));
			Assert.Equal(new[,] { { 1, 2 }, { 3, 4 } }, (int[,])RtfParamCollection.Parse("pVerticies", "8;2;(1,2);(3,4)"));
		}

		// A page-count field's result text is read back as its count; text that is no whole
		// number leaves the count as it was.
		[Fact]
		public void PageCountFieldResultIsReadAsItsCount()
		{
			RtfNumPagesField field = new RtfNumPagesField();
			field.ValueText = "1,234";
			Assert.Equal(1234, field.DefaultCount);
			field.ValueText = "";
			Assert.Equal(1234, field.DefaultCount);
		}
	}
}
