using System;
using System.IO;
using System.Collections;

namespace C1.C1Excel
{
	/// <summary>
	/// Represents a worksheet in an Excel workbook: its rows, columns, cells, merged ranges,
	/// shapes and print settings.
	/// </summary>
	internal class XLSheet
	{
		internal C1XLBook _book;
		private string _name;
		private bool _visible = true;
		private XLRowCollection _rows;
		private XLColumnCollection _cols;
		private XLCellRangeCollection _mergedCells;
		private ShapeCollection _shapes;
		private XLPrintSettings _printSettings;
		/// <summary>
		/// Default row height in twips (12.75 points).
		/// </summary>
		internal int _defRowHeight = 255;
		/// <summary>
		/// The ROW record flags of a row that needs no ROW record of its own.
		/// </summary>
		internal int _defRowHeightFlags = 0x0100;
		/// <summary>
		/// Default column width in 1/256 of a character (8.43 characters).
		/// </summary>
		internal int _defColWidth = 2158;
		/// <summary>
		/// Sheet records kept as they are (drawings, objects, notes) to be written back.
		/// </summary>
		internal OpaqueRecordList _opaqueTable;
		/// <summary>
		/// Position of this sheet's BOF record in the Workbook stream (stored in BOUNDSHEET).
		/// </summary>
		private int _streamPos;
		/// <summary>
		/// Sheet type from BOUNDSHEET: 0 is a worksheet; charts and macro sheets are skipped.
		/// </summary>
		private byte _sheetType;

		/// <summary>
		/// Initializes a new empty sheet, named "SheetN" with the first N not used in the book.
		/// </summary>
		public XLSheet(C1XLBook book)
		{
			_book = book;
			_rows = new XLRowCollection(this);
			_cols = new XLColumnCollection(this);
			_mergedCells = new XLCellRangeCollection(this);
			_shapes = new ShapeCollection(this);
			_printSettings = new XLPrintSettings();
			int n = 1;
			while (book != null && book.Sheets != null && book.Sheets.Contains("Sheet" + n))
			{
				n++;
			}
			_name = "Sheet" + n;
		}

		/// <summary>
		/// Reads a BOUNDSHEET record: stream position, visibility, sheet type and name.
		/// </summary>
		internal XLSheet(C1XLBook book, BiffReader br) : this(book)
		{
			_streamPos = br.ReadInt32();
			_visible = br.ReadByte() == 0;
			_sheetType = br.ReadByte();
			_name = br.ReadString(true);
		}

		#region ** public

		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that owns this sheet.
		/// </summary>
		public C1XLBook Book
		{
			get { return _book; }
		}

		/// <summary>
		/// Gets or sets the name of this sheet (shown on its tab).
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets whether the sheet's tab is shown.
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		/// <summary>
		/// Gets the rows of this sheet.
		/// </summary>
		public XLRowCollection Rows
		{
			get { return _rows; }
		}

		/// <summary>
		/// Gets the columns of this sheet.
		/// </summary>
		public XLColumnCollection Columns
		{
			get { return _cols; }
		}

		/// <summary>
		/// Gets the merged cell ranges of this sheet.
		/// </summary>
		public XLCellRangeCollection MergedCells
		{
			get { return _mergedCells; }
		}

		/// <summary>
		/// Gets the shapes (pictures, text boxes...) on this sheet.
		/// </summary>
		public ShapeCollection Shapes
		{
			get { return _shapes; }
		}

		/// <summary>
		/// Gets the print settings of this sheet.
		/// </summary>
		public XLPrintSettings PrintSettings
		{
			get { return _printSettings; }
		}

		/// <summary>
		/// Gets or sets the default row height, in twips.
		/// </summary>
		public int DefaultRowHeight
		{
			get { return _defRowHeight; }
			set { _defRowHeight = value; }
		}

		/// <summary>
		/// Gets or sets the default column width, in twips.
		/// </summary>
		public int DefaultColumnWidth
		{
			get { return (int)Math.Round(_defColWidth * TwipsPerChar / 256f); }
			set { _defColWidth = (int)Math.Round(value * 256f / TwipsPerChar); }
		}

		/// <summary>
		/// Gets the cell at the given row and column, creating it (and the rows and columns up to
		/// it) if needed.
		/// </summary>
		public XLCell this[int rowIndex, int colIndex]
		{
			get
			{
				XLRow row = _rows[rowIndex];
				XLColumn col = _cols[colIndex];
				if (row._cells == null)
				{
					row._cells = new ArrayList();
				}
				while (row._cells.Count <= colIndex)
				{
					row._cells.Add(null);
				}
				XLCell cell = (XLCell)row._cells[colIndex];
				if (cell == null)
				{
					cell = new XLCell();
					row._cells[colIndex] = cell;
				}
				return cell;
			}
		}

		/// <summary>
		/// Gets the cell at the given row and column, or null if there is none (nothing is created).
		/// </summary>
		public XLCell GetCell(int rowIndex, int colIndex)
		{
			if (rowIndex < 0 || rowIndex >= _rows.Count || colIndex < 0 || colIndex >= _cols.Count)
			{
				return null;
			}
			ArrayList cells = _rows[rowIndex]._cells;
			if (cells == null || colIndex >= cells.Count)
			{
				return null;
			}
			return (XLCell)cells[colIndex];
		}

		#endregion

		#region ** geometry (twips)

		private int TwipsPerChar
		{
			get { return (_book == null) ? 110 : _book.TwipsPerChar; }
		}

		private int ColumnWidth(int col)
		{
			int w = (col < _cols.Count) ? _cols[col].Width : -1;
			return (w < 0) ? DefaultColumnWidth : w;
		}

		private int RowHeight(int row)
		{
			int h = (row < _rows.Count) ? _rows[row].Height : -1;
			return (h < 0) ? DefaultRowHeight : h;
		}

		/// <summary>
		/// Returns the distance from the left edge of the sheet to the left edge of a column.
		/// </summary>
		internal int GetColumnWidth(int col)
		{
			int x = 0;
			for (int i = 0; i < col; i++)
			{
				x += ColumnWidth(i);
			}
			return x;
		}

		/// <summary>
		/// Returns the distance from the top of the sheet to the top of a row.
		/// </summary>
		internal int GetRowHeight(int row)
		{
			int y = 0;
			for (int i = 0; i < row; i++)
			{
				y += RowHeight(i);
			}
			return y;
		}

		/// <summary>
		/// Starting at a column, finds the column that contains the point at the given distance,
		/// and the remaining offset inside that column.
		/// </summary>
		internal int GetColumnForWidth(int col, int width, out int rest)
		{
			int w = ColumnWidth(col);
			while (width >= w && (w > 0 || col < _cols.Count))
			{
				width -= w;
				w = ColumnWidth(++col);
			}
			rest = width;
			return col;
		}

		/// <summary>
		/// Starting at a row, finds the row that contains the point at the given distance, and the
		/// remaining offset inside that row.
		/// </summary>
		internal int GetRowForHeight(int row, int height, out int rest)
		{
			int h = RowHeight(row);
			while (height >= h && (h > 0 || row < _rows.Count))
			{
				height -= h;
				h = RowHeight(++row);
			}
			rest = height;
			return row;
		}

		#endregion

		#region ** drawings

		internal bool IsWorkSheet
		{
			get { return _sheetType == 0; }
		}

		/// <summary>
		/// True if the header or footer holds pictures (written as header/footer drawings).
		/// </summary>
		internal bool HasDrawingEx
		{
			get { return DrawingExCount > 0; }
		}

		internal int DrawingExCount
		{
			get { return _printSettings.DrawingExCount; }
		}

		#endregion

		#region ** BIFF load/save

		/// <summary>
		/// Loads the sheet's records from the Workbook stream, starting at its BOF.
		/// </summary>
		internal void Load(Stream stream)
		{
			stream.Position = _streamPos;
			BiffReader br = new BiffReader(stream);
			br.Read();
			if (br.Code != BiffCode.BOF)
			{
				C1XLBook.Throw("Invalid file format.");
			}
			bool frozen = false;
			for (br.Read(); br.Code != BiffCode.EOF; br.Read())
			{
				switch (br.Code)
				{
					case BiffCode.LABELSST:
					case BiffCode.BLANK:
					case BiffCode.NUMBER:
					case BiffCode.LABEL:
					case BiffCode.BOOLERR:
					case BiffCode.RK:
					case BiffCode.FORMULA:
					case BiffCode.MULRK:
					case BiffCode.MULBLANK:
						XLCell.Read(this, br);
						break;

					case BiffCode.ROWINFO:
						_rows.Load(br);
						break;

					case BiffCode.COLINFO:
						_cols.Load(br);
						break;

					case BiffCode.DEFCOLWIDTH:
						_defColWidth = br.ReadUInt16() * 256;
						break;

					case BiffCode.DEFAULTROWHEIGHT:
						br.ReadUInt16();
						_defRowHeight = br.ReadUInt16();
						break;

					case BiffCode.MERGEDCELLS:
						int count = br.ReadUInt16();
						for (int i = 0; i < count; i++)
						{
							int rowFirst = br.ReadUInt16();
							int rowLast = br.ReadUInt16();
							int colFirst = br.ReadUInt16();
							int colLast = br.ReadUInt16();
							_mergedCells.Add(new XLCellRange(rowFirst, rowLast, colFirst, colLast));
						}
						break;

					case BiffCode.HLINK:
						// The link goes to every cell of its range; the cells keep their values.
						XLHyperlink link = new XLHyperlink(br);
						for (int r = link._rowFirst; r <= link._rowLast; r++)
						{
							for (int c = link._colFirst; c <= link._colLast; c++)
							{
								this[r, c]._link = link._link;
							}
						}
						break;

					case BiffCode.HORIZONTALPAGEBREAKS:
					case BiffCode.VERTICALPAGEBREAKS:
						// Each break stores the first row (column) after it, with a 16-bit range.
						bool rowBreaks = br.Code == BiffCode.HORIZONTALPAGEBREAKS;
						int breaks = br.ReadUInt16();
						for (int i = 0; i < breaks; i++)
						{
							int index = br.ReadUInt16();
							br.ReadUInt16();
							br.ReadUInt16();
							if (index > 0 && rowBreaks)
								_rows[index - 1].PageBreak = true;
							else if (index > 0)
								_cols[index - 1].PageBreak = true;
						}
						break;

					case BiffCode.WINDOW2:
						// bit 3: panes are frozen
						frozen = (br.ReadUInt16() & 0x0008) != 0;
						break;

					case BiffCode.PANE:
						if (frozen)
						{
							_cols.Frozen = br.ReadUInt16();
							_rows.Frozen = br.ReadUInt16();
						}
						break;

					case BiffCode.HEADER:
					case BiffCode.FOOTER:
					case BiffCode.LEFTMARGIN:
					case BiffCode.RIGHTMARGIN:
					case BiffCode.TOPMARGIN:
					case BiffCode.BOTTOMMARGIN:
					case BiffCode.PRINTHEADERS:
					case BiffCode.PRINTGRIDLINES:
					case BiffCode.HCENTER:
					case BiffCode.VCENTER:
					case BiffCode.WSBOOL:
					case BiffCode.SETUP:
						_printSettings.Read(br);
						break;

					case BiffCode.MSODRAWING:
					case BiffCode.MSODRAWINGSELECTION:
					case BiffCode.MSODRAWINGEX:
					case BiffCode.OBJ:
					case BiffCode.TXO:
					case BiffCode.NOTE:
					case BiffCode.IMDATA:
					case BiffCode.CONTINUE:
						if (_opaqueTable == null)
						{
							_opaqueTable = new OpaqueRecordList();
						}
						_opaqueTable.Read(br);
						break;

					case BiffCode.BOF:
						// embedded substream (e.g. a chart): skip it
						while (br.Code != BiffCode.EOF)
						{
							br.Read();
						}
						break;
				}
			}

			// turn the drawing records into shapes
			if (_opaqueTable != null && _opaqueTable.Count > 0)
			{
				OpaqueParser parser = new OpaqueParser(_opaqueTable, this);
				parser.Parse();
			}
		}

		/// <summary>
		/// Writes the sheet's substream (BOF to EOF) at the current position of the stream and
		/// remembers that position for the BOUNDSHEET record.
		/// </summary>
		internal void Save(Stream stream)
		{
			_streamPos = (int)stream.Position;
			BiffWriter bw = new BiffWriter(stream);

			BiffRecordBOF bof = new BiffRecordBOF(StreamType.WORKSHEET);
			bof.Save(bw);

			// default row height, page breaks, print settings
			bw.Open(BiffCode.DEFAULTROWHEIGHT);
			bw.Write((ushort)0);
			bw.Write((ushort)_defRowHeight);
			bw.Close();
			SavePageBreaks(bw, true);
			SavePageBreaks(bw, false);
			_printSettings.Write(bw);

			// default width and columns
			bw.Open(BiffCode.DEFCOLWIDTH);
			bw.Write((ushort)(_defColWidth / 256));
			bw.Close();
			_cols.Save(bw);

			// used range
			bw.Open(BiffCode.DIMENSIONS);
			bw.Write(0);
			bw.Write(_rows.Count);
			bw.Write((ushort)0);
			bw.Write((ushort)_cols.Count);
			bw.Write((ushort)0);
			bw.Close();

			// rows, then cells; the cells' link records (HLINK) follow the merged ranges, where
			// BIFF8 has them
			_rows.Save(bw);
			MemoryStream cells = new MemoryStream();
			BiffWriter cw = new BiffWriter(cells);
			for (int r = 0; r < _rows.Count; r++)
			{
				for (int c = 0; c < _cols.Count; )
				{
					c += XLCell.WriteRecord(this, cw, r, c);
				}
			}
			MemoryStream links = new MemoryStream();
			byte[] data = cells.ToArray();
			for (int p = 0; p < data.Length; )
			{
				int length = 4 + BitConverter.ToUInt16(data, p + 2);
				(BitConverter.ToUInt16(data, p) == (ushort)BiffCode.HLINK ? links : stream).Write(data, p, length);
				p += length;
			}

			// drawings and kept records
			OpaqueRecordList table = new OpaqueRecordList();
			if (_opaqueTable != null)
			{
				table.AddRange(_opaqueTable);
			}
			OpaqueCreator creator = new OpaqueCreator(table, this);
			creator.Create();
			table.Save(bw);

			// window: frozen panes
			bool frozen = _rows.Frozen > 0 || _cols.Frozen > 0;
			bw.Open(BiffCode.WINDOW2);
			// gridlines, headers, zeros, auto grid color, outline symbols (+ frozen, no split)
			bw.Write((ushort)(0x00B6 | (frozen ? 0x0108 : 0) | (_book.Sheets.IndexOf(this) == _book.Sheets.SelectedIndex ? 0x0600 : 0)));
			bw.Write((ushort)0);
			bw.Write((ushort)0);
			bw.Write(0x40);
			bw.Write((ushort)0);
			bw.Write((ushort)0);
			bw.Write(0);
			bw.Close();
			if (frozen)
			{
				bw.Open(BiffCode.PANE);
				bw.Write((ushort)_cols.Frozen);
				bw.Write((ushort)_rows.Frozen);
				bw.Write((ushort)_rows.Frozen);
				bw.Write((ushort)_cols.Frozen);
				bw.Write((ushort)0);
				bw.Close();
			}

			// merged cells, at most 1027 ranges a record
			for (int i = 0; i < _mergedCells.Count; i += 1027)
			{
				int n = Math.Min(1027, _mergedCells.Count - i);
				bw.Open(BiffCode.MERGEDCELLS);
				bw.Write((ushort)n);
				for (int j = i; j < i + n; j++)
				{
					XLCellRange cr = _mergedCells[j];
					bw.Write((ushort)cr.RowFrom);
					bw.Write((ushort)cr.RowTo);
					bw.Write((ushort)cr.ColumnFrom);
					bw.Write((ushort)cr.ColumnTo);
				}
				bw.Close();
			}
			links.WriteTo(stream);

			bw.Open(BiffCode.EOF);
			bw.Close();
		}

		private void SavePageBreaks(BiffWriter bw, bool rows)
		{
			ArrayList breaks = new ArrayList();
			int count = rows ? _rows.Count : _cols.Count;
			for (int i = 0; i < count; i++)
			{
				if (rows ? _rows[i].PageBreak : _cols[i].PageBreak)
				{
					breaks.Add(i + 1);
				}
			}
			if (breaks.Count == 0)
			{
				return;
			}
			bw.Open(rows ? BiffCode.HORIZONTALPAGEBREAKS : BiffCode.VERTICALPAGEBREAKS);
			bw.Write((ushort)breaks.Count);
			foreach (int index in breaks)
			{
				bw.Write((ushort)index);
				bw.Write((ushort)0);
				bw.Write((ushort)(rows ? 0x00FF : 0xFFFF));
			}
			bw.Close();
		}

		/// <summary>
		/// Writes this sheet's BOUNDSHEET record (written twice: before and after the sheet
		/// streams, when their positions are known).
		/// </summary>
		internal void SaveCatalog(BiffWriter bw)
		{
			bw.Open(BiffCode.BOUNDSHEET);
			bw.Write(_streamPos);
			bw.Write((byte)(_visible ? 0 : 1));
			bw.Write(_sheetType);
			bw.WriteShortString(_name);
			bw.Close();
		}

		#endregion
	}
}
