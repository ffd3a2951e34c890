using System.Xml;
using C1.TalleRen;
using Xunit;

namespace C1.Tests
{
	// Parts of the report engine that need no WPF: the list of reports in a definition, the
	// parameter clause of a record source or filter, and the plain text that text, HTML and Excel
	// exports take from RTF fields.
	public class TalleRenTests
	{
		[Fact]
		internal void ListsTheReportsOfADefinition()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Reports><Report><Name>Sales</Name></Report><Report><Name>Labels</Name></Report></Reports>");
			Assert.Equal(new[] { "Sales", "Labels" }, C1.TalleRen.TalleRen.GetReportList(doc));
			doc.LoadXml("<Reports />");
			Assert.Null(C1.TalleRen.TalleRen.GetReportList(doc));
		}

		[Theory]
		[InlineData("SELECT * FROM Orders", "SELECT * FROM Orders")]
		[InlineData("PARAMETERS [Start Date] DateTime '1/1/2020', [Country] Text 'Spain'; SELECT Country FROM Orders WHERE OrderDate >= [Start Date] AND Country = [Country]",
			"SELECT Country FROM Orders WHERE OrderDate >= #1/1/2020# AND Country = 'Spain'")]
		[InlineData("PARAMETERS MinQty Long 5; SELECT MinQty FROM T WHERE Qty > MinQty", "SELECT MinQty FROM T WHERE Qty > 5")]
		[InlineData("PARAMETERS [Ids] List '1,2'; Id IN (Ids)", "Id IN (1,2)")]
		[InlineData("PARAMETERS [Name] Text 'O'; Name = [Name] OR Note = '[Name]'", "Name = 'O' OR Note = '[Name]'")]
		internal void ParameterClauseTakesDefaultValuesWhenQuiet(string text, string expected)
		{
			Assert.Equal(expected, new ParamQuery(text).PromptParameters(null, true));
		}

		[Fact]
		internal void RtfFieldTextBecomesPlainText()
		{
			string rtf = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fnil Arial;}}{\colortbl;\red0\green0\blue0;}" +
				@"\uc1\pard\f0\fs20 Hello \b bold\b0\par Caf\'e9 \u8364? \{x\}\tab y{\*\generator z;}\par}";
			Assert.Equal("Hello bold\r\nCafé € {x}\ty", RtfUtil.RtfToPlainText(rtf));
			Assert.Equal("not rtf", RtfUtil.RtfToPlainText("not rtf"));
			Assert.Equal(@"a\{b\}\\c \u233?\tab ", RtfUtil.EscapeRtf("a{b}\\c é\t"));
		}
	}
}
