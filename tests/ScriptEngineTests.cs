/*
 * Tests the report script engine, which evaluates expressions and runs statements against one
 * engine instance. Objects registered with AddScriptObject are read by name inside expressions.
 * Variables set by Execute stay on that engine, so the tests read them back with Evaluate. Bad
 * input raises ScriptException when executed or parsed.
 */
using System;
using C1.TalleRen.Util.ScriptEngine;
using Xunit;

namespace C1.Tests
{
	public class ScriptEngineTests
	{
		// Report field expressions: operators, precedence, VB functions and data fields.
		[Theory]
		[InlineData("1+2*3", 7.0)]
		[InlineData("2^3 - 7 \\ 2", 5.0)]
		[InlineData("17 Mod 5 + Int(2.7)", 4.0)]
		[InlineData("\"Total: \" & Format(1234.5, \"#,##0.00\")", "Total: 1,234.50")]
		[InlineData("IIf(Qty > 10, \"bulk\", \"single\")", "bulk")]
		[InlineData("Left(Name, 3) & Len(Name)", "Wid6")]
		[InlineData("Year(#2020-03-04#) + Month(#2020-03-04#)", 2023.0)]
		[InlineData("UCase(Trim(\"  ab \")) = \"AB\" And Not (Qty < 5)", true)]
		[InlineData("CInt(2.7) + CLng(3.5)", 7.0)]
		[InlineData("Err.Message.Length", 4.0)]
		internal void EvaluatesReportExpressions(string expr, object expected)
		{
			ScriptEngine se = new ScriptEngine();
			// Qty 12 makes the IIf case give "bulk" and Not (Qty < 5) true; Name "Widget" gives
			// "Wid" & 6.
			se.AddScriptObject("Qty", 12);
			se.AddScriptObject("Name", "Widget");
			// Expressions can reach members of a registered object: Err.Message is "boom", so its
			// Length is 4.
			se.AddScriptObject("Err", new ArgumentException("boom"));
			object value = se.Evaluate(expr);
			// Results are compared by number, so a numeric result type passes the double cases.
			// True cases only need a nonzero value.
			if (expected is double)
				Assert.Equal((double)expected, Convert.ToDouble(value), 6);
			else if (expected is bool)
				Assert.Equal((bool)expected, Convert.ToDouble(value) != 0);
			else
				Assert.Equal(expected, value);
		}

		// Event scripts: statements with variables, If/ElseIf/Else, loops and colon-separated lines.
		[Fact]
		internal void ExecutesStatements()
		{
			ScriptEngine se = new ScriptEngine();
			// The For loop adds 1, 4, 7 and 10. The While loop leaves n at 4, so the single-line
			// If sets flag.
			se.Execute(
				"Dim total\r\n" +
				"total = 0 : n = 0\r\n" +
				"For i = 1 To 10 Step 3\r\n" +
				"  total = total + i\r\n" +
				"Next\r\n" +
				"While n < 4\r\n  n = n + 1\r\nWend\r\n" +
				"If total > 100 Then\r\n  size = \"big\"\r\nElseIf total > 20 Then\r\n  size = \"mid\"\r\nElse\r\n  size = \"small\"\r\nEnd If\r\n" +
				"If n = 4 Then flag = 1\r\n" +
				"m = 0\r\nFor j = 1 To 10\r\n  m = m + 1\r\n  If j = 2 Then j = 10\r\nNext\r\n");
			Assert.Equal(22.0, Convert.ToDouble(se.Evaluate("total")));	// 1+4+7+10
			Assert.Equal("mid", se.Evaluate("size"));
			Assert.Equal(1.0, Convert.ToDouble(se.Evaluate("flag")));
			Assert.Equal(2.0, Convert.ToDouble(se.Evaluate("m")));	// the body's j = 10 ends the loop
		}

		// Constants refuse assignment; malformed text fails to parse.
		[Fact]
		internal void RejectsBadScripts()
		{
			ScriptEngine se = new ScriptEngine();
			// Const defines Rate on this engine, so the later assignment to it must throw.
			se.Execute("Const Rate = 5");
			Assert.Equal(5.0, Convert.ToDouble(se.Evaluate("Rate")));
			Assert.Throws<ScriptException>(() => se.Execute("Rate = 6"));
			// Two operands with no operator between them do not parse.
			Assert.Throws<ScriptException>(() => se.ParseExpression("1 2"));
			Assert.Throws<ScriptException>(() => se.ParseStatement("If 1 Then x = 2\r\nElse"));
			Assert.Throws<ScriptException>(() => se.ParseExpression("(1 + 2"));
		}
	}
}
