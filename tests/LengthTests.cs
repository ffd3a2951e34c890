/*
 * Tests parse length strings into Unit values and check how they print back. The inputs cover
 * plain lengths, references to other objects, auto, and arithmetic expressions that compile to
 * postfix element lists. The tests also check conversion between absolute units, rejection of bad
 * input, and copying of shape properties.
 */
using System;
using C1.FenleVel;
using Xunit;

namespace C1.Tests
{
	public class LengthTests
	{
		[Fact]
		public void UnitParsesAbsoluteReferenceAndAutoLengths()
		{
			Unit u = new Unit("2.5mm");
			Assert.Equal(2.5, u.Value);
			Assert.Equal(UnitTypeEnum.Mm, u.Units);
			// ToString gives the value and unit with no space between them, the same text it was
			// parsed from.
			Assert.Equal("2.5mm", u.ToString());
			Assert.True(new Unit("parent.width").IsParentWidth);
			Assert.True(new Unit("auto").IsAuto);
			Assert.Equal("{X=1in, Y=2cm}", new UnitPoint(new Unit("1in"), new Unit("2cm")).ToString());
		}

		[Fact]
		public void UnitParsesAnExpressionIntoPostfixElementsAndPrintsItBack()
		{
			Unit u = new Unit("prev.right+2mm");
			LengthExp exp = Assert.IsType<LengthExp>(u.AsUnit);
			// Postfix order puts both operands before the operator: the reference, then 2mm, then
			// Add.
			Assert.Equal(3, exp.Elements.Length);
			LengthRef r = Assert.IsType<LengthRef>(exp.Elements[0]);
			Assert.Equal(ReferenceEnum.Prev, r.Elements[0].Source);
			Assert.Equal(DimensionEnum.Right, r.Dimension);
			// LengthAbs is compared by value, while operators are shared instances and are checked
			// with Same.
			Assert.Equal(new LengthAbs(2, UnitTypeEnum.Mm), exp.Elements[1]);
			Assert.Same(LengthExp.Add, exp.Elements[2]);
			Assert.Equal("prev.right+2mm", u.ToString());
		}

		[Fact]
		public void ExpressionsKeepPrecedenceFunctionsAndPercentages()
		{
			// "50%parent.width" is what the percent constructor of Unit builds
			Assert.Equal(new Unit(50, DimensionEnum.Width), new Unit("50%parent.width"));

			LengthExp exp = (LengthExp)new Unit("max(self.height, 1cm) - (2pt - 1pt) * 2").AsUnit;
			// The function's arguments come before an OpFunction that holds the function and its
			// argument count, 2. The subtraction in parentheses comes before the multiply, and the
			// bare number 2 is kept as a double.
			Assert.Equal(new object[] {
				LengthRef.Predefined.SelfHeight, new LengthAbs(1, UnitTypeEnum.Cm), new LengthExp.OpFunction(LengthExp.Max, 2),
				new LengthAbs(2, UnitTypeEnum.Point), new LengthAbs(1, UnitTypeEnum.Point), LengthExp.Sub, 2.0, LengthExp.Mul,
				LengthExp.Sub }, exp.Elements);
			// Printing and then reparsing must give an equal Unit, so ToString keeps the
			// precedence that the elements carry.
			Assert.Equal(new Unit(exp), new Unit(exp.ToString()));

			// "pageindex-1" is one reference step, not a subtraction
			LengthRef pi = (LengthRef)((LengthExp)new Unit("pageindex-1.left+1in").AsUnit).Elements[0];
			Assert.Equal(ReferenceEnum.PageIndex, pi.Elements[0].Source);
			// The -1 is kept as the reference step's SourceNo.
			Assert.Equal(-1, pi.Elements[0].SourceNo);
		}

		[Fact]
		public void InvalidExpressionsAreRejected()
		{
			object[] elements;
			string error;
			// Compile returns false with an error instead of throwing, for an unclosed call, an
			// unknown function, a missing operand, and an unknown unit.
			Assert.False(LengthExp.Compiler.Compile("min(1mm,2mm", out elements, out error));
			Assert.False(LengthExp.Compiler.Compile("foo(1mm)", out elements, out error));
			Assert.False(LengthExp.Compiler.Compile("1mm+", out elements, out error));
			Assert.False(LengthExp.Compiler.Compile("2xy*3", out elements, out error));
			// The Unit constructor throws on the same kind of input.
			Assert.Throws<Exception>(() => new Unit("(1mm"));
		}

		[Fact]
		public void UnitConvertsBetweenAbsoluteUnits()
		{
			// The third argument is the number of decimal places the comparison rounds to.
			Assert.Equal(72, new Unit("1in").ConvertUnit(UnitTypeEnum.Point), 6);
			Assert.Equal(10, new Unit("1cm").ConvertUnit(UnitTypeEnum.Mm), 6);
			// Half an inch converts to 50 InHs.
			Assert.Equal(50, new Unit("0.5in").ConvertUnit(UnitTypeEnum.InHs), 6);
			// em depends on a font, so it has no fixed ratio to points and converting it throws.
			Assert.Throws<Exception>(() => new Unit("2em").ConvertUnit(UnitTypeEnum.Point));
			Assert.True(Utils.IsDefaultDocDpi(300, 300));
			Assert.True(Utils.IsDefaultScrDpi(96, 96));
		}

		[Fact]
		public void ShapeCoordinatesAcceptOnlyResolvableLengths()
		{
			RoundRectangleProps props = new RoundRectangleProps();
			// the default corner is "5%width": 5 percent of the shape's own width
			LengthExp corner = Assert.IsType<LengthExp>(props.EllipseWidth.AsUnit);
			Assert.Equal(new object[] { 5.0, LengthRef.Predefined.SelfWidth, LengthExp.Percent }, corner.Elements);
			props.EllipseHeight = new Unit("parent.height-1cm");
			// Auto can't be resolved to a corner size, so setting it throws, while
			// parent.height-1cm is accepted.
			Assert.Throws<Exception>(() => props.EllipseHeight = Unit.Auto);

			RoundRectangleProps copy = new RoundRectangleProps();
			// AssignFrom copies the corner sizes and also the base properties, such as Width.
			copy.AssignFrom(props);
			Assert.Equal(props.EllipseHeight, copy.EllipseHeight);
			Assert.Equal(props.Width, copy.Width);
		}
	}
}
