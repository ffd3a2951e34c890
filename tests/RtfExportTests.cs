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
	}
}
