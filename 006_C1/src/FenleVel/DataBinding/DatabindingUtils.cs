using System;
using System.Text;
using System.Data;
using System.IO;
using System.Xml;
using System.Globalization;
using System.ComponentModel;
using System.Data.Common;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Utility methods for different databinding purposes.
  /// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class DatabindingUtils
	{
    /// <summary>
    /// Checks wherether the value specified belongs to a database null.
    /// </summary>
    /// <param name="value">Source value.</param>
    /// <returns>True if the value represents a database NULL. False otherwise.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsNull(object value)
		{
			return (value == null || value is DBNull);
		}

    /// <summary>
    /// Gets field value from a <see cref="System.Data.DataRowView"/> object.
    /// </summary>
    /// <param name="dataRowView">Source data row view.</param>
    /// <param name="fieldName">Field name.</param>
    /// <returns>Value of the field specified, or null if the field doesn't exist.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object GetFieldValue(DataRowView dataRowView, string fieldName)
		{
			// A column that is missing gives null, while a column holding a database NULL gives
			// DBNull, so use IsNull to treat both the same.
			if (dataRowView.Row.Table.Columns.IndexOf(fieldName) == -1)
				return null;
			else
				return dataRowView[fieldName];
		}

    /// <summary>
    /// Gets field value from a <see cref="System.Data.DataRow"/> object.
    /// </summary>
    /// <param name="dataRow">Source data row</param>
    /// <param name="fieldName">Field name.</param>
    /// <returns>Value of the field specified, or null if the field doesn't exist.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object GetFieldValue(DataRow dataRow, string fieldName)
		{
			if (dataRow.Table.Columns.IndexOf(fieldName) == -1)
				return null;
			else
				return dataRow[fieldName];
		}

    /// <summary>
    /// Gets field value from a <see cref="System.Data.Common.DbDataReader"/> object.
    /// </summary>
    /// <param name="dataReader">Source data reader.</param>
    /// <param name="fieldName">Field name.</param>
    /// <returns>Value of the field specified, or null if the field was not found.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public static object GetFieldValue(DbDataReader dataReader, string fieldName)
		{
			// Names are compared case-sensitively and the first match wins, so duplicate column
			// names return the leftmost value.
			for (int i = 0; i < dataReader.FieldCount; i++)
				if (dataReader.GetName(i) == fieldName)
					return dataReader.GetValue(i);
			return null;
		}

    // read the specified xml file, supress all XHTML elements 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Stream PrepareXml(string fileName)
		{
			try
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Open))
				{
					using (XmlTextReader xtr = new XmlTextReader(fs))
					{
						// With a null resolver no external DTDs or entities are fetched while the
						// file is read.
						xtr.XmlResolver = null;
						bool ok = false;
						MemoryStream outStream = new MemoryStream();
						XmlTextWriter xtw = null;
						bool skipped = false;
						try
						{
							while (skipped ? !xtr.EOF : xtr.Read())
							{
								skipped = false;
								// The writer is created lazily, after the first Read, because the
								// reader's Encoding is only known once the reader has started.
								if (xtw == null)
									xtw = new XmlTextWriter(outStream, xtr.Encoding);

								switch (xtr.NodeType)
								{
									case XmlNodeType.CDATA:
										xtw.WriteCData(xtr.Value);
										break;
									case XmlNodeType.Comment:
										xtw.WriteComment(xtr.Value);
										break;
									case XmlNodeType.EntityReference:
									case XmlNodeType.Entity:
									case XmlNodeType.Document:
									case XmlNodeType.DocumentType:
									case XmlNodeType.DocumentFragment:
									case XmlNodeType.Notation:
									case XmlNodeType.SignificantWhitespace:
									case XmlNodeType.EndEntity:
										// Markup that cannot be copied faithfully makes the method
										// return null. The caller then reads the original file
										// directly.
										return null;
                  case XmlNodeType.None:
                    return null;
                  case XmlNodeType.Element:
										string prefix = xtr.Prefix;
										string localName = xtr.LocalName;
										string namespaceUri = xtr.NamespaceURI;
										bool isEmpty = xtr.IsEmptyElement;
										bool xhtml = false;
										while (xtr.MoveToNextAttribute())
										{
											string name = xtr.Name.ToLower();
											string value = xtr.Value.ToLower();
											if (name == "xmlns" && value.Contains("xhtml"))
											{
												xhtml = true;
												break;
											}
										}
										if (xhtml)
										{
											// Skip moves past the element and its whole subtree,
											// so the XHTML content never reaches the output.
											xtr.Skip();
											skipped = true;
										}
										else
										{
											// Returning to the first attribute lets
											// WriteAttributes copy all of them again after the
											// scan above moved the reader forward.
											xtr.MoveToFirstAttribute();
											xtw.WriteStartElement(prefix, localName, namespaceUri);
											xtw.WriteAttributes(xtr, true);
											// A self-closing element gets no EndElement node from
											// the reader, so it is closed here.
											if (isEmpty)
												xtw.WriteEndElement();
										}
										break;
									case XmlNodeType.EndElement:
										xtw.WriteEndElement();
										break;
									case XmlNodeType.ProcessingInstruction:
										xtw.WriteProcessingInstruction(xtr.Name, xtr.Value);
										break;
									case XmlNodeType.Text:
										xtw.WriteString(xtr.Value);
										break;
									case XmlNodeType.Whitespace:
										xtw.WriteWhitespace(xtr.Value);
										break;
									case XmlNodeType.XmlDeclaration:
										xtw.WriteRaw(string.Format("<?{0} {1}?>", xtr.Name, xtr.Value));
										break;
									default:
										return null;
								}
							}
							// The stream is rewound so callers read from the beginning. The writer
							// is not disposed, because that would close the returned stream.
							xtw.Flush();
							ok = true;
							outStream.Seek(0, SeekOrigin.Begin);
							return outStream;
						}
						finally
						{
							// On every early return or exception the buffer is released. Only a
							// fully written stream is handed to the caller.
							if (!ok)
								outStream.Dispose();
						}
					}
				}
			}
			catch
			{
				// Any failure, for example a missing file or bad XML, gives null and the caller
				// falls back to reading the file itself.
				return null;
			}
		}

    // create a new Dataset
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static System.Data.DataSet CreateDataSet()
		{
			// The locale ends up as CurrentCulture, because the second assignment overrides the
			// first.
			System.Data.DataSet ds = new System.Data.DataSet();
			// ensure we're reading the file in invariant mode to avoif problems with number and date formatting
			ds.Locale = CultureInfo.InvariantCulture;

			// ensure calculated columns are output in the current locale
			ds.Locale = CultureInfo.CurrentCulture;

			// disable constraints to allow loading external data, as relations are
			// read with Relations.Add(), so constraints are enforced anyway
			ds.EnforceConstraints = false;

			return ds;
		}

    // read the XML in the specified file into a Dataset
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static System.Data.DataSet ReadXmlDataSet(string fileName)
		{
			System.Data.DataSet ds = CreateDataSet();

			Stream stream = PrepareXml(fileName);
			// Null means the file could not be filtered, so it is read unfiltered, and errors from
			// that read reach the caller.
			if (stream == null)
				ds.ReadXml(fileName);
			else
				ds.ReadXml(stream);

			return ds;
		}

    // read a schema into a dataset
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static System.Data.DataSet ReadXmlSchema(string fileName)
		{
			System.Data.DataSet ds = CreateDataSet();

			Stream stream = PrepareXml(fileName);
			if (stream == null)
				ds.ReadXmlSchema(fileName);
			else
				ds.ReadXmlSchema(stream);

			return ds;
		}
	}
}
