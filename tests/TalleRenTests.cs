/*
 * Runs without WPF by reaching the RTF filter's private members through reflection and building
 * its objects uninitialized, so no constructor runs. The other tests call public entry points:
 * GetReportList on a definition document, ParamQuery on PARAMETERS text, and RecordsetWrapper on
 * an empty table.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using C1.TalleRen;
using Xunit;

namespace C1.Tests
{
	// Parts of the report engine that need no WPF: the list of reports in a definition and the
	// parameter clause of a record source or filter.
	public class TalleRenTests
	{
		[Fact]
		internal void ListsTheReportsOfADefinition()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Reports><Report><Name>Sales</Name></Report><Report><Name>Labels</Name></Report></Reports>");
			// The names come back in document order; a definition with no Report element gives
			// null, not an empty array.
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
			// With true as the second argument, each parameter takes the default from its clause
			// and the clause is removed: a DateTime value is wrapped in #, a Text value in quotes,
			// and Long and List values go in bare. A name inside quotes, as in '[Name]', is left
			// as it is.
			Assert.Equal(expected, new ParamQuery(text).PromptParameters(null, true));
		}

		[Fact]
		internal void EmptyRecordsetIsAtEndAfterMoveLast()
		{
			DataTable t = new DataTable();
			t.Columns.Add("Name", typeof(string));
			RecordsetWrapper rs = new RecordsetWrapper(t, 0);
			// MoveLast on zero rows leaves the wrapper at EOF, and reading field 0 there gives
			// null instead of throwing.
			rs.MoveLast();
			Assert.True(rs.EOF());
			Assert.Null(rs.GetFieldValue(0));
		}

		// A field's link goes into the RTF HYPERLINK instruction, and the report's title into the
		// document info. The buffer is built without its report field, which needs WPF.
		[Fact]
		internal void RtfLinkAndTitleFromDataAreEscaped()
		{
			BindingFlags nonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms);
			// Only _sw, the writer the filter renders into, is set on the uninitialized filter.
			object filter = FormatterServices.GetUninitializedObject(typeof(RtfFilter));
			typeof(RtfFilter).GetField("_sw", nonPublic).SetValue(filter, sw);
			Type bufferType = typeof(RtfFilter).GetNestedType("FieldBuffer", BindingFlags.NonPublic);
			object buffer = FormatterServices.GetUninitializedObject(bufferType);
			bufferType.GetField("_owner", nonPublic).SetValue(buffer, filter);
			bufferType.GetField("_strFont", nonPublic).SetValue(buffer, @"\f0");
			bufferType.GetField("_text", nonPublic).SetValue(buffer, "Go");
			// The link holds a quote, two braces and a backslash. In the expected output the quote
			// becomes \\", each brace gets a backslash and the backslash becomes a forward slash.
			bufferType.GetField("_linkValue", nonPublic).SetValue(buffer, "x.htm\"}{\\par");
			bufferType.GetMethod("Render", nonPublic).Invoke(buffer, null);
			sw.Flush();
			Assert.Equal(@"{\f0 {\field{\*\fldinst{HYPERLINK ""x.htm\\""\}\{/par""}}{\fldrslt{Go}}}}",
				System.Text.Encoding.ASCII.GetString(ms.ToArray()));

			// Emptying the stream means only the output of WriteInfo is compared next.
			ms.SetLength(0);
			// In A}\par the brace becomes \} and the backslash is doubled, so neither one closes
			// the title group or starts a control word.
			typeof(RtfFilter).GetMethod("WriteInfo", nonPublic).Invoke(filter, new object[] { "title", @"A}\par" });
			sw.Flush();
			Assert.Equal(@"  {\title A\}\\par}", System.Text.Encoding.ASCII.GetString(ms.ToArray()).TrimEnd());
		}
	}
}
