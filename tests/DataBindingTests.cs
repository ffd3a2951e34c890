/*
 * Tests cover reading an XML file into a DataSet, building a SQL connection from connection
 * properties, looking up fields on rows and views, walking an iterator data source, falling back
 * to default string text, and finding export providers by extension. Each test builds its own
 * input. The XML test writes to a temporary file and deletes it in a finally block.
 */
using System;
using System.Data;
using System.IO;
using C1.FenleVel;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Export;
using Xunit;

namespace C1.Tests
{
	public class DataBindingTests
	{
		[Fact]
		public void XmlDataFileIsReadWithoutItsXhtmlParts()
		{
			// GetTempFileName creates the file, so the finally block removes it even when an
			// assertion fails.
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file,
					"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
					"<Products>\n" +
					"  <Product><Name>Tea</Name><Price>1.5</Price></Product>\n" +
					"  <Product><Name>Coffee</Name><Price>2.25</Price>" +
					"<Note xmlns=\"http://www.w3.org/1999/xhtml\"><b>strong</b></Note></Product>\n" +
					"</Products>\n");

				System.Data.DataSet ds = DatabindingUtils.ReadXmlDataSet(file);

				DataTable t = ds.Tables["Product"];
				Assert.Equal(2, t.Rows.Count);
				Assert.Equal("Coffee", t.Rows[1]["Name"]);
				// The values come back as strings, so the columns inferred from the file are text
				// columns.
				Assert.Equal("2.25", t.Rows[1]["Price"]);
				// The XHTML element and its content are dropped before the data set reads the file.
				Assert.Null(ds.Tables["Note"]);
				// Constraints are left off on the data set this method returns.
				Assert.False(ds.EnforceConstraints);

				// A sibling that follows the XHTML element is kept, and its parent is not closed early.
				File.WriteAllText(file,
					"<Products><Product><Name>Tea</Name><Note xmlns=\"http://www.w3.org/1999/xhtml\"><b>x</b></Note>" +
					"<Price>1.5</Price></Product></Products>");
				// This file places the XHTML element between two siblings. If skipping it used up
				// the closing tag of Product, Price would not be read into the same row.
				t = DatabindingUtils.ReadXmlDataSet(file).Tables["Product"];
				Assert.Equal("1.5", t.Rows[0]["Price"]);
				Assert.Null(t.DataSet.Tables["Note"]);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void SqlConnectionGetsTheConnectStringWithItsSecuritySetting()
		{
			ConnectionProperties cp = new ConnectionProperties();
			cp.ConnectString = "Data Source=db1;Initial Catalog=Sales";
			cp.IntegratedSecurity = false;
			// The builder parses the string held by the created connection, so the test checks
			// what actually reaches the connection.
			var cs = new System.Data.SqlClient.SqlConnectionStringBuilder(cp.CreateConnection().ConnectionString);
			Assert.Equal("db1", cs.DataSource);
			// With IntegratedSecurity false, the connection string must not switch integrated
			// security on.
			Assert.False(cs.IntegratedSecurity);
		}

		[Fact]
		public void MissingFieldGivesNullAndNullFieldGivesDBNull()
		{
			DataTable t = new DataTable();
			t.Columns.Add("Name", typeof(string));
			t.Rows.Add(DBNull.Value);

			// A column the row lacks gives null, and a column that exists but is empty gives
			// DBNull, so callers can tell the two cases apart.
			Assert.Null(DatabindingUtils.GetFieldValue(t.Rows[0], "Price"));
			Assert.Equal(DBNull.Value, DatabindingUtils.GetFieldValue(t.Rows[0], "Name"));
			// The lookup also accepts a DataRowView, and IsNull treats the null from a missing
			// column as null.
			Assert.True(DatabindingUtils.IsNull(DatabindingUtils.GetFieldValue(t.DefaultView[0], "Price")));
		}

		[Fact]
		public void IteratorDataSourceIsEnumeratedAndRestarted()
		{
			RenderText t = new RenderText();
			// The source is a lazy sequence from a yield method, so the handler has to walk it and
			// can't index into it.
			t.DataBinding.DataSource = Words();
			IDataHandler h = t.DataBinding.DataHandler;
			h.BeginDataEnumeration();
			Assert.True(h.MoveNext());
			Assert.False(h.IsOnLastRecord());
			Assert.Equal(1, h.GetValue("Length"));
			// After First, the next MoveNext lands on the first record again. Two calls reach
			// "bc", whose Length is 2 and which is the last record.
			h.First();
			Assert.True(h.MoveNext());
			Assert.True(h.MoveNext());
			Assert.Equal(2, h.GetValue("Length"));
			Assert.True(h.IsOnLastRecord());
			h.EndDataEnumeration();
		}

		/// <summary>
		/// Yields two strings; the handler reads their Length property as a field by name.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<string> Words()
		{
			yield return "a";
			yield return "bc";
		}

		[Fact]
		public void StringWithoutTranslationFallsBackToItsDefaultText()
		{
			// No resource holds the string, so the lookup by the property's key returns the text
			// written in the code.
			Assert.Equal("Export to {0}", C1.FenleVel.Strings.ProgressForm.ExportToFile);
		}

		[Fact]
		public void ExportProviderIsFoundByExtensionAndMakesItsExporter()
		{
			// Extensions are looked up in the case written here, and an unknown extension gives
			// null instead of throwing.
			ExportProvider docx = ExportProviders.RegisteredProviders["DOCX"];
			RtfExporter rtf = Assert.IsType<RtfExporter>(docx.NewExporter());
			// DOCX is written by the RTF exporter switched to Open XML output, and the exporter
			// keeps a reference to the provider that created it.
			Assert.True(rtf.OpenXmlDocument);
			Assert.Same(docx, rtf.ExportProvider);

			C1dExporter c1d = Assert.IsType<C1dExporter>(ExportProviders.RegisteredProviders["c1d"].NewExporter());
			Assert.Equal(C1DocumentFormatEnum.C1d, c1d.C1DocumentFormat);
			Assert.Same(ExportProviders.XlsxExportProvider, ((XlsExporter)ExportProviders.RegisteredProviders["xlsx"].NewExporter()).ExportProvider);
			Assert.Null(ExportProviders.RegisteredProviders["abc"]);
		}
	}
}
