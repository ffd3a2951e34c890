/*
 * Tests save workbooks to memory and load them back, write single BIFF records and whole sheets
 * and then scan the record stream, and reach into the XLS export's cell placement and text typing.
 * SaveAndLoad is the shared round trip through an Open XML stream. The export tests set private
 * fields and call private methods by reflection, because the export book can't be constructed
 * without a printer. The culture test changes the thread culture and puts it back in a finally
 * block.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using C1.C1Excel;
using C1.FenleVel.Export;
using C1.FenleVel.Export.Xls;
using Xunit;

namespace C1.Tests
{
	public class ExcelTests
	{
		/// <summary>
		/// Saves as Open XML and loads the stream into a new book. With fillSheets false, the
		/// loader reads the sheet list without cell contents, as
		/// LoadWithoutFillingSheetsReadsOnlyNames checks.
		/// </summary>
		private static C1XLBook SaveAndLoad(C1XLBook book, bool fillSheets)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				book.Save(ms, FileFormat.OpenXml);
				// The stream is rewound here; otherwise Load would start reading at its end.
				ms.Position = 0;
				C1XLBook loaded = new C1XLBook();
				loaded.Load(ms, FileFormat.OpenXml, fillSheets);
				return loaded;
			}
		}

		[Fact]
		public void XlsxRoundTripKeepsValuesStyleAndMergedRange()
		{
			C1XLBook book = new C1XLBook();
			XLSheet sheet = book.Sheets[0];
			sheet.Name = "Data";
			sheet[0, 0].Value = "Title";
			sheet[1, 0].Value = 42;
			sheet[1, 1].Value = 2.5;
			sheet[2, 0].Value = true;
			// The same text goes into a second cell, so both places must read it back.
			sheet[2, 1].Value = "Title";
			XLStyle style = new XLStyle(book);
			style.Font = new Font("Arial", 12, FontStyle.Bold);
			style.BackColor = Color.Yellow;
			style.AlignHorz = XLAlignHorzEnum.Center;
			style.Format = "0.00";
			sheet[1, 1].Style = style;
			XLStyle date = new XLStyle(book);
			date.Format = "yyyy-mm-dd";
			// The date is stored with a date format style, and the reload must give back a
			// DateTime instead of a plain number.
			sheet[3, 0].SetValue(new DateTime(2024, 2, 29), date);
			// a merge over a smaller one takes its place
			sheet.MergedCells.Add(0, 0, 1, 2);
			// Both ranges start at cell 0,0, and the second spans more columns. The reload shows
			// one range with ColumnTo 2, so the last argument acts as a count here: three columns
			// starting at 0 end at column 2.
			sheet.MergedCells.Add(0, 0, 1, 3);
			sheet.Rows[1].Height = 600;
			// Freezes the top row, and the reload keeps Frozen at 1.
			sheet.Rows.Frozen = 1;
			// This cell gets only a hyperlink and no value, and it reads back with the link text
			// as its value.
			sheet[4, 0].Hyperlink = "http://example.com/";
			// The formula is stored with its leading equals sign and comes back in that form.
			sheet[4, 1].Formula = "=A2*2";
			// The vertical tab and the underscore sequence must both survive the text escaping on
			// write and on read.
			sheet[5, 0].Value = "a\vb_x0041_";
			// NaN can't be stored as a number, so it reads back as an Exception whose message is
			// #NUM!.
			sheet[6, 0].Value = float.NaN;
			// The second sheet is hidden. A save needs at least one visible sheet, as
			// SaveRefusesBookWithoutVisibleSheets shows.
			book.Sheets.Add("Hidden").Visible = false;
			Bitmap bmp = new Bitmap(8, 4);
			sheet.Shapes.Add(new XLPictureShape(bmp, 100, 50, 1500, 600));
			sheet.Shapes[0].Hyperlink = "http://example.com/pic";
			// The picture's anchor cell is set through the fields _row and _col, and Row and
			// Column must report it after the reload.
			sheet.Shapes[0]._row = 2;
			sheet.Shapes[0]._col = 1;

			C1XLBook loaded = SaveAndLoad(book, true);

			Assert.Equal(2, loaded.Sheets.Count);
			XLSheet s = loaded.Sheets["Data"];
			Assert.False(loaded.Sheets["Hidden"].Visible);
			Assert.Equal("Title", s[0, 0].Value);
			Assert.Equal(42.0, s[1, 0].Value);
			Assert.Equal(2.5, s[1, 1].Value);
			Assert.Equal(true, s[2, 0].Value);
			Assert.Equal("Title", s[2, 1].Value);
			Assert.Equal(new DateTime(2024, 2, 29), s[3, 0].Value);
			Assert.Equal(600, s.Rows[1].Height);
			Assert.Equal(1, s.Rows.Frozen);
			Assert.Equal("http://example.com/", s[4, 0].Hyperlink);
			Assert.Equal("http://example.com/", s[4, 0].Value);
			Assert.Equal("=A2*2", s[4, 1].Formula);
			Assert.Equal("a\vb_x0041_", s[5, 0].Value);
			// IsType requires exactly Exception, not a subclass.
			Assert.Equal("#NUM!", Assert.IsType<Exception>(s[6, 0].Value).Message);

			XLStyle st = s[1, 1].Style;
			Assert.NotNull(st);
			Assert.True(st.Font.Bold);
			Assert.Equal(12f, st.Font.SizeInPoints);
			// Colors are compared by ARGB, because a loaded Color does not equal a named Color
			// even when the components match.
			Assert.Equal(Color.Yellow.ToArgb(), st.BackColor.ToArgb());
			Assert.Equal(XLAlignHorzEnum.Center, st.AlignHorz);
			Assert.Equal("0.00", st.Format);

			Assert.Equal(1, s.Shapes.Count);
			XLPictureShape pic = (XLPictureShape)s.Shapes[0];
			Assert.Equal(new Size(8, 4), pic.Image.Size);
			Assert.Equal(new Rectangle(100, 50, 1500, 600), pic.Rectangle);
			Assert.Equal(2, pic.Row);
			Assert.Equal(1, pic.Column);
			Assert.Equal("http://example.com/pic", pic.Hyperlink);

			// Only the wider merge remains.
			Assert.Equal(1, s.MergedCells.Count);
			XLCellRange range = s.MergedCells[0];
			Assert.Equal(0, range.RowFrom);
			Assert.Equal(0, range.ColumnFrom);
			Assert.Equal(2, range.ColumnTo);
		}

		[Fact]
		public void XlsxRoundTripKeepsLinkIntoTheBookBordersAndColumnWidth()
		{
			C1XLBook book = new C1XLBook();
			XLSheet sheet = book.Sheets[0];
			sheet.Columns[1].Width = 1440;
			sheet[0, 0].Value = "Page 2";
			// A link starting with # points to a place inside the book: the sheet name, !, and a
			// cell. It must come back unchanged, and the cell keeps its own text as its value.
			sheet[0, 0].Hyperlink = "#" + sheet.Name + "!A3";
			XLStyle style = new XLStyle(book);
			style.BorderLeft = XLLineStyleEnum.Medium;
			style.BorderColorLeft = Color.Red;
			sheet[0, 1].Style = style;

			XLSheet s = SaveAndLoad(book, true).Sheets[0];

			Assert.Equal("#" + sheet.Name + "!A3", s[0, 0].Hyperlink);
			Assert.Equal("Page 2", s[0, 0].Value);
			Assert.Equal(1440, s.Columns[1].Width);
			Assert.Equal(XLLineStyleEnum.Medium, s[0, 1].Style.BorderLeft);
			Assert.Equal(Color.Red.ToArgb(), s[0, 1].Style.BorderColorLeft.ToArgb());
			// Only the left border was set, so the right border stays None after the reload.
			Assert.Equal(XLLineStyleEnum.None, s[0, 1].Style.BorderRight);
		}

		[Fact]
		public void BiffRecordsKeepLinksInPlaceAndBuildDrawingGroup()
		{
			// the location of a link goes without its '#', which the reader puts back
			MemoryStream ms = new MemoryStream();
			BiffWriter bw = new BiffWriter(ms);
			// The hyperlink record is written between Open and Close, then read back with one Read
			// before XLHyperlink parses it.
			bw.Open(BiffCode.HLINK);
			new XLHyperlink(4, 0, "#Sheet1!A2").Save(bw);
			bw.Close();
			ms.Position = 0;
			BiffReader br = new BiffReader(ms);
			br.Read();
			Assert.Equal("#Sheet1!A2", new XLHyperlink(br).Link);

			// a sheet's link records follow its merged ranges, not its cells; a link below a
			// wider range of the same link gets its own record
			C1XLBook linked = new C1XLBook();
			XLSheet sheet = linked.Sheets[0];
			sheet[0, 0].Value = "x";
			// Cell 1,0 lies inside the merged range added below, while 0,0 and 0,1 are plain
			// cells. The scan expects two link records for them.
			sheet[0, 0].Hyperlink = sheet[0, 1].Hyperlink = sheet[1, 0].Hyperlink = "http://example.com/";
			sheet[2, 0].Value = float.NaN;
			sheet.MergedCells.Add(1, 0, 1, 2);
			// In Excel header codes, &L starts the left section and && is a literal ampersand. The
			// assertion after Save checks that writing the sheet left the property unchanged.
			sheet.PrintSettings.Header = "&LTom && Jerry";
			ms = new MemoryStream();
			sheet.Save(ms);
			Assert.Equal("&LTom && Jerry", sheet.PrintSettings.Header);
			byte[] data = ms.ToArray();
			int merged = -1, hlink = -1, hlinks = 0;
			// Each BIFF record starts with a 16-bit code and a 16-bit data length, so p moves 4
			// bytes plus that length to reach the next record.
			for (int p = 0; p < data.Length; p += 4 + BitConverter.ToUInt16(data, p + 2))
			{
				if (BitConverter.ToUInt16(data, p) == (ushort)BiffCode.MERGEDCELLS)
					merged = p;
				if (BitConverter.ToUInt16(data, p) == (ushort)BiffCode.HLINK)
				{
					hlink = p;
					hlinks++;
				}
			}
			// merged > 0 means the merged-cells record is not the first one, and the last link
			// record must come after it.
			Assert.True(merged > 0 && hlink > merged);
			Assert.Equal(2, hlinks);

			// a formula read with no cached value and no style is written back, also next to an
			// empty cell
			C1XLBook formulas = new C1XLBook();
			sheet = formulas.Sheets[0];
			// The formula is set with no value and no style, as a loaded one would be. Its token
			// bytes are taken as they stand.
			sheet[0, 0]._formula = new BiffFormula(formulas);
			sheet[0, 0]._formula.Data = new byte[] { 3, 0, 0x1E, 2, 0 };
			sheet[0, 1].Value = 1;
			// Cell 1,0 shares the same formula object and has the empty cell 1,1 beside it. Both
			// formulas must be written, which means two FORMULA records.
			sheet[1, 0]._formula = sheet[0, 0]._formula;
			ms = new MemoryStream();
			sheet.Save(ms);
			data = ms.ToArray();
			int formulaCount = 0;
			for (int p = 0; p < data.Length; p += 4 + BitConverter.ToUInt16(data, p + 2))
			{
				if (BitConverter.ToUInt16(data, p) == (ushort)BiffCode.FORMULA)
					formulaCount++;
			}
			Assert.Equal(2, formulaCount);

			// a book with a picture gets its drawing group record
			C1XLBook book = new C1XLBook();
			book.Sheets[0].Shapes.Add(new XLPictureShape(new Bitmap(4, 4), 0, 0, 300, 300));
			// Record.Exception returns null when the action throws nothing, so this checks only
			// that OpaqueCreate runs for a book with a picture.
			Assert.Null(Record.Exception(() => book.OpaqueCreate()));

			// a picture added after a save gets an id of its own
			book.Sheets[0].Save(new MemoryStream());
			book.Sheets[0].Shapes.Add(new XLPictureShape(new Bitmap(4, 4), 0, 0, 300, 300));
			// The saves on either side of the second Add check that an id given out by the first
			// save is not handed out again.
			book.Sheets[0].Save(new MemoryStream());
			Assert.NotEqual(book.Sheets[0].Shapes[0].Id, book.Sheets[0].Shapes[1].Id);
		}

		[Fact]
		public void XlsExportTypesOnlyTextsThatReadAsTheCultureWritesThem()
		{
			// The thread culture changes below. The saved culture is restored in finally so that
			// later tests don't run under it.
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				string format;
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				// In en-US the grouped text gives 1234.5, together with a format that has grouping
				// and two decimals, taken from the text.
				Assert.Equal(1234.5, Typed("1,234.50", out format));
				Assert.Equal("#,##0.00", format);
				// A percent text becomes its fraction: 12.5% gives 0.125 with a one-decimal
				// percent format.
				Assert.Equal(0.125, Typed("12.5%", out format));
				Assert.Equal("0.0%", format);
				Assert.Equal(1234.5, Typed("$1,234.50", out format));
				Assert.Equal(XlsExporter.GetCurrencyFormat(NumberFormatInfo.CurrentInfo), format);
				// 007 stays text, since as a number it would show as 7.
				Assert.Null(Typed("007", out format));
				// a text whose separators do not stand between groups of three digits is no number (not 15)
				Assert.Null(Typed("1,5", out format));
				// A space before % is not how en-US writes a percent, so this text stays text as
				// well.
				Assert.Null(Typed("12,5 %", out format));
				// "D" without a precision writes integers with no leading zeros
				Assert.Equal("0", XLStyle.FormatDotNetToXL("D", typeof(int)));

				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				// de-DE puts the day first and separates with dots, so this text gives a DateTime
				// while the US order stays text. In 2.25 the dot, which de-DE uses as its group
				// separator, comes before only two digits, so that text is no number.
				Assert.Equal(new DateTime(2024, 3, 1), Typed("01.03.2024", out format));
				Assert.Null(Typed("3/1/2024", out format));
				Assert.Null(Typed("2.25", out format));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void XlsExportPlacesAlignedFieldInItsOwnCell()
		{
			// the book's constructor reads the printer's margins, which needs a printer: the
			// search is run on a bare book over a grid of two 20 x 100 pt rows and columns
			XlsMetaBook book = (XlsMetaBook)FormatterServices.GetUninitializedObject(typeof(XlsMetaBook));
			XLSheet sheet = new C1XLBook().Sheets[0];
			sheet.Rows[0].Height = sheet.Rows[1].Height = 400;
			// A height of 400 and a width of 2000 are the 20 and 100 pt given above, counted in
			// twips (twenty per point).
			sheet.Columns[0].Width = sheet.Columns[1].Width = 2000;
			typeof(XlsMetaBook).GetField("_sheet", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(book, sheet);
			typeof(XlsMetaBook).GetField("_tolerance", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(book, 4);
			XlsField field = new XlsField(book);
			field.Width = 100;
			field.Height = 20;

			// a field that fills the first cell, aligned to its bottom and to its right
			field.Align = XlsFieldAlignEnum.LeftBottom;
			// The field's bottom edge lies on the line between rows 0 and 1, and bottom alignment
			// must still pick row 0.
			Assert.Equal(0, Nearest(book, "GetNearestRow", field));
			field.Align = XlsFieldAlignEnum.RightTop;
			// In the same way, the right edge lies on the line between columns 0 and 1, and right
			// alignment must still pick column 0.
			Assert.Equal(0, Nearest(book, "GetNearestColumn", field));

			// a drawn text wraps unless its format forbids it
			typeof(XlsMetaBook).GetField("_fields", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(book, new XlsFieldCollection(book));
			RectangleF rc = new RectangleF(0, 0, 100, 20);
			Assert.True(book.DrawString("a", SystemFonts.DefaultFont, Brushes.Black, rc).WordWrap);
			Assert.False(book.DrawString("a", SystemFonts.DefaultFont, Brushes.Black, rc, new StringFormat(StringFormatFlags.NoWrap)).WordWrap);
		}

		private static object Nearest(XlsMetaBook book, string method, XlsField field)
		{
			// Calls the private method by name with the field, 0 and null as its three arguments.
			// The result comes back boxed, so callers compare it with an int.
			return typeof(XlsMetaBook).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(book, new object[] { field, 0, null });
		}

		// A cell text typed as both XLS exports type it: its value, or null where it stays text.
		private static object Typed(string text, out string format)
		{
			// A field with no book is enough for TranslateFormat to type its text.
			XlsField field = new XlsField(null);
			field.Value = text;
			// TranslateFormat with true may replace field.Value with the typed value. It returns
			// the Excel format, or null when the text stays text.
			format = XlsMetaBook.TranslateFormat(field, true);
			return format == null ? null : field.Value;
		}

		[Fact]
		public void LoadWithoutFillingSheetsReadsOnlyNames()
		{
			C1XLBook book = new C1XLBook();
			book.Sheets[0][0, 0].Value = "x";
			book.Sheets.Add("Second");

			C1XLBook loaded = SaveAndLoad(book, false);

			Assert.Equal(2, loaded.Sheets.Count);
			Assert.Equal("Second", loaded.Sheets[1].Name);
			// With fillSheets false, the sheets exist by name but hold no cells, so GetCell gives
			// null.
			Assert.Null(loaded.Sheets[0].GetCell(0, 0));
		}

		[Fact]
		public void SaveRefusesBookWithoutVisibleSheets()
		{
			C1XLBook book = new C1XLBook();
			book.Sheets[0].Visible = false;
			Assert.Throws<ArgumentException>(() => book.Save(new MemoryStream(), FileFormat.OpenXml));
		}
	}
}
