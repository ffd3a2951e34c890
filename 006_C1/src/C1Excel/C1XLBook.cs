using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using System.Text;
using C1.Util.Localization;

namespace C1.C1Excel
{
	/// <summary>
	/// Represents an Excel workbook.
	/// </summary>
	internal class C1XLBook
	{
		internal const int FIRSTUSERFORMAT = 176;
		internal const int MAXBIFFLEN = 8224;
		internal const bool SAVESST = true;

        //--------------------------------------------------------------------
        #region ** fields

        internal XLSheetCollection _sheets;
		internal ListDictionary _formats;
		internal SharedStringTable _sst;
		internal ArrayList _styles;
		internal ArrayList _nStyles;
		internal ArrayList _extSheets;
		internal ArrayList _fonts;
		internal XLFont _defaultFont;
		internal int _twipsPerChar;
		internal string _author;
		internal bool _use1904DateSystem;
        internal CompatibilityMode _compatibilityMode;
        internal bool _keepFormulas;
		
		private OpaqueRecordList _linkTable;
        private OpaqueRecordList _opaqueTable;
		private string _xmlMapInfo;
        internal ArrayList _images;
        internal ArrayList _hfImages;
        #endregion
        //--------------------------------------------------------------------
        #region ** interop methods for text size estimations

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        internal static extern bool GetTextExtentPoint32(IntPtr hdc,
            string lpString,
            int cbString,
            ref Size lpSize);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

        [DllImport("gdi32.dll")]
        internal static extern int DeleteObject(IntPtr obj);


        #endregion
        //--------------------------------------------------------------------
        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1XLBook"/> class.
        /// </summary>
        public C1XLBook()
		{
			Clear();
            _keepFormulas = true;
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** public

		/// <summary>
		/// Gets the <see cref="XLSheetCollection"/> that contains the sheets in this workbook.
		/// </summary>
		[Browsable(false)]
		public XLSheetCollection Sheets
		{
			get { return _sheets; }
		}

		/// <summary>
		/// Gets or sets the font used by default for new worksheets.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public Font DefaultFont
		{
			get { return _defaultFont.Font; }
			set
			{
				if (value == null)
				{
					value = new Font("Arial", 10);
				}

				// remember old font
                XLFont oldFont = _defaultFont;

				// set new default font
				_defaultFont = new XLFont(value, Color.Black);

				// update twipsPerChar
                int oldTwipsPerChar = _twipsPerChar;
				try
				{
					_twipsPerChar = GetTwipsPerChar(value);
				}
				catch
				{
					// Fallback used when the GDI measurement fails: 0.55 of the em size. For
					// example, 10 pt gives 10*20*0.55 = 110 twips.
					_twipsPerChar = (int)Math.Round(value.SizeInPoints * 20 * .55);
				}

				// update column sizes
				if (oldTwipsPerChar > 0 && oldTwipsPerChar != _twipsPerChar)
				{
                    foreach (XLSheet xlSheet in this.Sheets)
					{
						// columns
						for (int columnIndex = 0; columnIndex < xlSheet.Columns.Count; columnIndex++)
						{
							int w = xlSheet.Columns[columnIndex]._width;
							if (w > 0)
							{
							    xlSheet.Columns[columnIndex]._width = w * oldTwipsPerChar / _twipsPerChar;
							}
						}

						// cells
						for (int rowIndex = 0; rowIndex < xlSheet.Rows.Count; rowIndex++)
						{
							for (int columnIndex = 0; columnIndex < xlSheet.Columns.Count; columnIndex++)
							{
								XLCell cell = xlSheet[rowIndex, columnIndex];
								if (cell != null)
								{
									XLStyle style = cell.Style;
									// Compared by reference, so only styles that share the exact
									// old default Font object are switched to the new one.
									if (style != null && (object)style.Font == (object)oldFont.Font)
									{
										style.Font = _defaultFont.Font;
									}
								}
							}
						}
					}
				}
                
			}
		}

		/// <summary>
		/// Gets a value that specifies whether the component should preserve formulas when loading and saving XLS/XLSX files.
		/// </summary>
		/// <remarks>
		/// The <see cref="KeepFormulas"/> property determines whether the <see cref="C1XLBook"/> component 
		/// should try to preserve the following extra data when loading and saving XLS/XLSX files:
		/// <list type="bullet">
		/// <item><description>External links.</description></item>
		/// <item><description>Macro functions and commands (old Excel 4.0 macros).</description></item>
		/// <item><description>User-defined functions.</description></item>
		/// </list>
		/// These data are usually stored in a section of the file called the 
		/// 'link table'. Set the <see cref="KeepFormulas"/> property to false if you 
		/// want to eliminate the link table and the extra data it may contain, thus 
		/// ensuring that loaded workbooks are free of potentially corrupted external 
		/// links and macros.
		/// <para>
		/// Not all files contain extra data to be preserved. Also, <see cref="C1XLBook"/> 
		/// supports basic Excel 4.0 and user-defined functions, but does
		/// not support external links or macro commands. For these types of files, it is 
		/// safer to set the <see cref="KeepFormulas"/> property to false so the extra data 
		/// will be lost without risk of sheet corruption.
		/// </para>
		/// </remarks>
		[C1Description("Specifies whether the component should preserve formulas when loading and saving XLS/XLSX files.")]
		[DefaultValue(true)]
		public bool KeepFormulas
		{
			get { return _keepFormulas; }
			set { _keepFormulas = value; }
		}
			
		// resets the C1XLBook to an empty XLS file containing one sheet
		/// <summary>
		/// Clears this workbook.
		/// </summary>
		public void Clear()
		{
			// reset workbook
			Reset();

			// add a sheet
			Sheets.Add();
		}

		/// <summary>
		/// Gets or sets the author of this workbook.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Author
		{
			get { return _author; }
			set { _author = value; }
		}

        /// <summary>
        /// Gets or sets limits on sheet size and number of styles allowed per workbook.
        /// </summary>
        /// <remarks>
        /// The <see cref="CompatibilityMode"/> property determines whether the <see cref="C1XLBook"/> component 
        /// should enforce limits on worksheet size and the total number of styles allowed in a workbook.
        /// <para>
        /// When the <see cref="CompatibilityMode"/> property is set to <see cref="CompatibilityMode.Excel2007"/>, 
        /// files that exceed the limits imposed by Excel 2007 are not saved correctly by Excel, and
        /// will not save correctly in C1XLBook either.
        /// </para>
        /// <para>
        /// When the <see cref="CompatibilityMode"/> property is set to <see cref="CompatibilityMode.Excel2003"/>, 
        /// file size is further limited by the 16 bit record size limit in Excel Biff8 (.xls) file format.
        /// </para>
        /// </remarks>
        [C1Description("Gets or sets limits on sheet size and number of styles allowed per workbook.")]
        [DefaultValue(CompatibilityMode.Excel2003)]
        public CompatibilityMode CompatibilityMode
        {
            get { return _compatibilityMode; }
            set { _compatibilityMode = value; }
        }

        internal int MaxRows
        {
            get 
			{
				return this.GetMaxRows(this.CompatibilityMode); 
			}
        }
        internal int MaxColumns
        {
            get 
			{ 
				return this.GetMaxColumns(this.CompatibilityMode); 
			}
        }
        internal int MaxStyles
        {
            get 
			{ 
				return this.GetMaxStyles(this.CompatibilityMode); 
			}
        }
		private int GetMaxRows(CompatibilityMode mode)
		{
			switch (mode)
			{
				case CompatibilityMode.Excel2003:
					return 65536;
				case CompatibilityMode.Excel2007:
					return 1048576;
				default:
					return Int32.MaxValue;
			}
		}
		private int GetMaxColumns(CompatibilityMode mode)
		{
			switch (mode)
			{
				case CompatibilityMode.Excel2003:
					return 256;
				case CompatibilityMode.Excel2007:
					return 18278; // 'ZZZ'
				default:
					return Int32.MaxValue;
			}
		}
		private int GetMaxStyles(CompatibilityMode mode)
		{
			switch (mode)
			{
				case CompatibilityMode.Excel2003:
					return 4050;
				case CompatibilityMode.Excel2007:
					return 65536;
				default:
					return Int32.MaxValue;
			}
		}

		// check CompatibilityMode limits for number of rows, columns and styles
		private bool CheckLimits(CompatibilityMode mode)
		{
			return CheckLimits(this.GetMaxRows(mode), this.GetMaxColumns(mode), this.GetMaxStyles(mode));
		}
		private bool CheckLimits(int maxRows, int maxCols, int maxStyles)
		{
			// check number of styles in workbook (styles are collected the same way as when saving)
			int styleCount;
			try
			{
				StartSave();
				styleCount = this._styles.Count;
			}
			finally
			{
				FinishSave();
			}
			if (styleCount > maxStyles)
			{
                throw new ArgumentException(C1Localizer.GetString("Cannot save this book using this format, it has too many styles."));
			}
			// check rows/columns on each worksheet
			foreach (XLSheet sheet in this.Sheets)
			{
				if (sheet.Rows.Count > maxRows)
				{
					throw new ArgumentException(C1Localizer.GetString("Cannot save this book using this format, at least one sheet has too many rows."));
				}
				if (sheet.Columns.Count > maxCols)
				{
					throw new ArgumentException(C1Localizer.GetString("Cannot save this book using this format, at least one sheet has too many columns."));
				}
			}
			return true;
		}
		private bool CheckLimits(FileFormat format)
		{
			CompatibilityMode maximumCompatibility;
			if (this.CompatibilityMode == CompatibilityMode.NoLimits)
			{
				maximumCompatibility = CompatibilityMode.NoLimits;
			}
			else
			{
				// Outside NoLimits, the limits come from the target format, not from the setting:
				// OpenXml uses the 2007 limits and Biff8 uses the 2003 limits.
				maximumCompatibility = (format == FileFormat.OpenXml) ? CompatibilityMode.Excel2007 : CompatibilityMode.Excel2003;
			}
			return CheckLimits(maximumCompatibility);
		}

        // ** load/save files
        
        /// <summary>
		/// Loads this workbook from a file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the workbook.</param>
		public void Load(string fileName)
		{
			Load(fileName, GetFileFormat(fileName), true);
		}

		/// <summary>
		/// Loads this workbook from a file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the workbook.</param>
		/// <param name="fillSheets">Indicates whether the sheets are loaded.</param>
		public void Load(string fileName, bool fillSheets)
		{
			Load(fileName, GetFileFormat(fileName), fillSheets);
		}
		
		/// <summary>
		/// Loads this workbook from a file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the workbook.</param>
		/// <param name="format">File format.</param>
		public void Load(string fileName, FileFormat format)
		{
			Load(fileName, format, true);
		}

		/// <summary>
		/// Loads this workbook from a file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the workbook.</param>
		/// <param name="format">File format.</param>
		/// <param name="fillSheets">Indicates whether the sheets are loaded.</param>
		public void Load(string fileName, FileFormat format, bool fillSheets)
		{
			switch (format)
			{
				case FileFormat.OpenXml:
					this.LoadInternalOpenXml(fileName, fillSheets);
					break;

				case FileFormat.Biff8:
					this.LoadInternalBiff(fileName, fillSheets);
					break;
			}
		}

		/// <summary>
		/// Saves this workbook to a file.
		/// </summary>
		/// <param name="fileName">Name of the file to be created.</param>
		public void Save(string fileName)
		{
			Save(fileName, GetFileFormat(fileName));
		}

		/// <summary>
		/// Saves this workbook to a file.
		/// </summary>
		/// <param name="fileName">Name of the file to be created.</param>
		/// <param name="format">Format for the new file.</param>
		public void Save(string fileName, FileFormat format)
		{
			this.CheckLimits(format);
			switch (format)
			{
				case FileFormat.OpenXml:
					this.SaveInternalOpenXml(fileName);
					break;

				case FileFormat.Biff8:
					this.SaveInternalBiff(fileName);
					break;
			}
		}

		/// <summary>
		/// Loads this workbook from a stream.
		/// </summary>
		/// <param name="stream">Stream containing the workbook.</param>
		public void Load(Stream stream)
		{
			Load(stream, FileFormat.Biff8, true);
		}

		/// <summary>
		/// Loads this workbook from a stream.
		/// </summary>
		/// <param name="stream">Stream containing the workbook.</param>
		/// <param name="fillSheets">Indicates whether the sheets are loaded.</param>
		public void Load(Stream stream, bool fillSheets)
		{
			Load(stream, FileFormat.Biff8, fillSheets);
		}

		/// <summary>
		/// Loads this workbook from a stream.
		/// </summary>
		/// <param name="stream">Stream containing the workbook.</param>
		/// <param name="format">File format.</param>
		public void Load(Stream stream, FileFormat format)
		{
			Load(stream, format, true);
		}

		/// <summary>
		/// Loads this workbook from a stream.
		/// </summary>
		/// <param name="stream">Stream containing the workbook.</param>
		/// <param name="format">File format.</param>
		/// <param name="fillSheets">Indicates whether the sheets are loaded.</param>
		public void Load(Stream stream, FileFormat format, bool fillSheets)
		{
			switch (format)
			{
				case FileFormat.OpenXml:
					this.LoadInternalOpenXml(stream, fillSheets);
					break;

				case FileFormat.Biff8:
					this.LoadInternalBiff(stream, fillSheets);
					break;
			}
		}

		/// <summary>
		/// Saves this workbook to a stream.
		/// </summary>
		/// <param name="stream">Stream where the workbook is written.</param>
		public void Save(Stream stream)
		{
			Save(stream, FileFormat.Biff8);
		}

		/// <summary>
		/// Saves this workbook to a stream.
		/// </summary>
		/// <param name="stream">Stream where the workbook is written.</param>
		/// <param name="format">Format for the new file.</param>
		public void Save(Stream stream, FileFormat format)
		{
			this.CheckLimits(format);
			switch (format)
			{
				case FileFormat.OpenXml:
					this.SaveInternalOpenXml(stream);
					break;

				case FileFormat.Biff8:
					this.SaveInternalBiff(stream);
					break;
			}
		}

		// ** utilities

		/// <summary>
		/// Converts pixels (1/96 inch) to twips (1/1440 inch).
		/// </summary>
		public static int PixelsToTwips(double pix)
		{
			PointF dpi = GetDpi();
			// At 96 DPI, one pixel is 15 twips.
			return (int)(pix * 1440 / dpi.X);
		}
			
		/// <summary>
		/// Converts twips to pixels.
		/// </summary>
		public static int TwipsToPixels(double twip)
		{
			PointF dpi = GetDpi();
			return (int)(twip / 1440 * dpi.X);
		}
		static PointF _dpi = System.Drawing.Point.Empty;
		private static PointF GetDpi()
		{
			// The screen DPI is measured once and cached. The first call needs a window handle to
			// create a Graphics.
			if (_dpi.X == 0)
			{
				using (Control ctl = new Control())
				{
					using (Graphics g = ctl.CreateGraphics())
					{
						_dpi = new PointF(g.DpiX, g.DpiY);
					}
				}
			}
			return _dpi;
		}

		internal void Reset()
		{
			// reset data
			_sst = new SharedStringTable();
			_styles = new ArrayList();
			_nStyles = new ArrayList();
			_extSheets = new ArrayList();
            _images = new ArrayList();
            _hfImages = new ArrayList();
            _linkTable = null;
			_opaqueTable = null;

			// reset workbook
			_sheets = new XLSheetCollection(this);
			_use1904DateSystem = false;
			DefaultFont = new Font("Arial", 10);
			_formats = new ListDictionary();
			IDictionary d = BuiltInFormats.GetFormats();
			foreach (short key in d.Keys)
			{
                _formats[key] = d[key];
			}
			_fonts = new ArrayList();
			_fonts.Add(_defaultFont);
		}

		internal int TwipsPerChar
		{
			get { return _twipsPerChar; }
		}

		internal static void Throw(string msg)
		{
			Throw(msg, false);
		}
		internal static void Throw(string msg, bool badArgument)
		{
			msg = C1Localizer.GetString(msg);
			if (badArgument) throw new ArgumentException(msg);
			throw new ApplicationException(msg);
		}

		private static FileFormat GetFileFormat(string fileName)
		{
			// Only .xlsx and .zip are treated as OpenXml. Every other extension is read as Biff8.
			switch (Path.GetExtension(fileName).ToLower())
			{
				case ".xlsx":
				case ".zip":
					return FileFormat.OpenXml;
			}
			return FileFormat.Biff8;
		}

        private void LoadInternalBiff(string fileName, bool fillSheets)
        {
            // load data
            try
            {
				using (C1OleStorage stor = C1OleStorage.Open(fileName))
				{
					this.LoadFromStg(stor, fillSheets);
				}
            }
            catch (COMException cex)
            {
                // 0x80030002 is reported when a stream or file is not found. If the file exists,
                // the error means the storage did not hold the expected stream, so it is reported
                // as an invalid format. Otherwise the original exception is rethrown.
                if (cex.ErrorCode == unchecked((int)0x80030002) && File.Exists(fileName))
                {
                    // looks like a bad file format - bail...
                    Throw("Invalid file format.");
                }

                // not bad format, let it go
                throw;
            }
        }
		private void LoadInternalBiff(Stream stream, bool fillSheets)
		{
			// load data
			using (C1OleStorage stor = C1OleStorage.Open(stream))
			{
				this.LoadFromStg(stor, fillSheets);
			}
		}
		private void LoadInternalOpenXml(string fileName, bool fillSheets)
		{
			OpenXmlReader reader = new OpenXmlReader(this);
			reader.Load(fileName, fillSheets);
		}
		private void LoadInternalOpenXml(Stream stream, bool fillSheets)
		{
			OpenXmlReader reader = new OpenXmlReader(this);
			reader.Load(stream, fillSheets);
		}

        private void LoadFromStg(C1OleStorage stg, bool fillSheets)
        {
            // start loading
            StartLoad();

            // read file
			using (C1OleStream stream = stg.OpenStream("Workbook"))
			{
				LoadFromStgStream(stream, fillSheets);
			}

			// retrieve xml mapping
            if (fillSheets && _xmlMapInfo != null)
			{
				try
				{
					using (C1OleStream xmlStream = stg.OpenStream("XML"))
					{
						using (StreamReader streamReader = new StreamReader(xmlStream, Encoding.UTF8))
						{
							// read stream and validate contents: (work around: xml reference is longer than the file...)
							//   try to create an xml document out of the data in the stream
							//   keep trying to add more data in the stream until valid xml document is found
							StringBuilder strBuilder = new StringBuilder();
							// Lines are read until the text parses as XML. Only "Unexpected ..."
							// parse errors mean more data is needed. Any other error, or reaching
							// the end of the stream, throws COMException, and the catch below sets
							// _xmlMapInfo to null.
							while (true)
							{
								string str = streamReader.ReadLine();
								if (str == null)
								{
									// end of stream without a valid xml document
									throw new COMException();
								}
								strBuilder.Append(str);
								XmlDocument xmlDoc = new XmlDocument();
								xmlDoc.XmlResolver = null;
								try
								{
									xmlDoc.LoadXml(strBuilder.ToString());
									// found valid xml document, stop reading the stream
									break;
								}
								catch (XmlException xmlEx)
								{
									if (!xmlEx.Message.StartsWith("Unexpected "))
									{
										// unexpected error
										throw new COMException();
									}
								}
							}
							_xmlMapInfo = strBuilder.ToString();
						}
					}
				}
				catch (COMException)
				{
					_xmlMapInfo = null;
				}
			}

            // finish loading
            if (fillSheets)
                FinishLoad();
        }
		private void LoadFromStgStream(Stream stream, bool fillSheets)
		{
			// read 'Workbook' stream
			BiffReader reader = new BiffReader(stream);

			// initialize resets the reader
			reader.Read();

			// see if we need to bail...
			if (reader.Code != BiffCode.BOF)
			{
				Throw("Invalid file format.");
			}

			// check BOF and version
			BiffRecordBOF bof = new BiffRecordBOF(reader);
			if (bof.StreamType != StreamType.GLOBALS || !bof.IsExcel97)
			{
				Throw("Invalid file format.");
			}

			// load workbook records
			while (true)
			{
				reader.Read();
				if (reader.Code == BiffCode.EOF)
				{
					break;
				}

				// When sheets are not filled, only BOUNDSHEET records are handled, so sheet names
				// are still available for a quick open.
				if (!fillSheets)
				{
					if (reader.Code != BiffCode.BOUNDSHEET)
					{
						continue;
					}
				}

				switch (reader.Code)
				{
					case BiffCode.FILEPASS:
						string msg = "This file cannot be read because it is password-protected.";
						msg = C1Localizer.GetString(msg);
						throw new FileLoadException(msg);

					case BiffCode.WRITEACCESS:
						// Only a 112-byte record is read. The first word is a string length and
						// the next byte is a flag, and both must pass the check before the name is
						// read from the start again.
						if (reader.Size == 112)
						{
							int pos = reader.ReadInt16();
							byte ch = reader.ReadByte();
							if (pos < reader.Size && ch == 0)
							{
								reader.Position = 0;
								_author = reader.ReadString().TrimEnd(new char[] {});
							}
						}
						break;

					case BiffCode.FONT:
						XLFont font = new XLFont(reader);
						_fonts.Add(font);
						// A fifth slot is inserted here to match the gap the writer leaves at
						// index 4 (see SaveToStgStream), so later FONT records keep their stored
						// indexes.
						if (_fonts.Count == 5)
						{
							_fonts.Add(font);
						}
						break;

					case BiffCode.FORMAT:
						short ifmt = reader.ReadInt16();
						string format = reader.ReadString();
                        _formats[ifmt] = format;
                        break;

                    case BiffCode.XF:
						XLStyle style = new XLStyle(this, reader);
						_styles.Add(style);
						// The first XF is the normal style, and its font becomes the default font.
						if (_styles.Count == 1)
						{
							XLStyle normal = (XLStyle)_styles[0];
							DefaultFont = normal.Font;
						}
						break;

					case BiffCode.STYLE:
						BiffRecordStyle nstyle = new BiffRecordStyle(reader);
						_nStyles.Add(nstyle);
						break;

					case BiffCode.SST:
						_sst.Load(reader);
						break;

					case BiffCode.BOUNDSHEET:
						XLSheet sheet = new XLSheet(this, reader);
						if (sheet.IsWorkSheet)
						{
							_sheets.Add(sheet);
						}
						// if it is not a worksheet (i.e. it is a chart or datasheet), skip it
						break;

					// skip all records to EOF
					case BiffCode.BOF:
						while (true)
						{
							reader.Read();
							if (reader.Code == BiffCode.EOF)
							{
								break;
							}
						}
						break;

					case BiffCode.DATEMODE:
						_use1904DateSystem = reader.ReadInt16() == 1;
						break;

					case BiffCode.SUPBOOK:
						reader.ReadInt16();
						reader.ReadUInt16();
						break;
					
					case BiffCode.EXTERNSHEET:
						int c = reader.ReadUInt16();
						for (int i = 0; i < c; i++)
						{
							_extSheets.Add(new BiffExtSheet(reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16()));
						}
						break;

                    case BiffCode.EXTERNNAME:
                    case BiffCode.XCT:
					case BiffCode.CRN:
						if (_linkTable == null)
						{
							_linkTable = new OpaqueRecordList();
						}
						_linkTable.Read(reader);
						break;

                    case BiffCode.UNK_1:
                    case BiffCode.UNK_2:
                    case BiffCode.UNK_XML_BOOK_1:
                    case BiffCode.UNK_XML_BOOK_2:
                    case BiffCode.NAME:
                    case BiffCode.NAMECOMMENT:
                    case BiffCode.MSODRAWINGGROUP:
                    case BiffCode.MSODRAWINGSELECTION:
                    case BiffCode.MSODRAWINGEX:
						if (reader.Code == BiffCode.UNK_XML_BOOK_2)
						{
							_xmlMapInfo = string.Empty;
						}
						if (_opaqueTable == null)
						{
							_opaqueTable = new OpaqueRecordList();
						}
						_opaqueTable.Read(reader);
						break;

					default:
						break;
					}
			}

			OpaqueAnalyze();

			// Load sheets
			if (fillSheets)
			{
                foreach (XLSheet sheet in _sheets)
				{
					sheet.Load(stream);
				}

			}
		}
		private void StartLoad()
		{
			// reset data
			Reset();

			// clear variables
			_fonts.Clear();
			_sst.Clear();
			_styles.Clear();
			_nStyles.Clear();
		}
		private void FinishLoad()
		{
			// load default font
            XLStyle normal = (XLStyle)_styles[0];
			DefaultFont = normal.Font;

			// all done
			_fonts.Clear();
			_formats.Clear();
			_sst.Clear();
			_styles.Clear();
			_nStyles.Clear();
		}

		internal void OpaqueCreate()
		{
			if (_opaqueTable == null)
			{
				_opaqueTable = new OpaqueRecordList();
			}

			OpaqueCreator creator = new OpaqueCreator(_opaqueTable, this);
			creator.Create();

			if (_opaqueTable.Count == 0)
			{
				_opaqueTable = null;
			}
		}

		internal void OpaqueAnalyze()
		{
			if (_opaqueTable != null && _opaqueTable.Count > 0)
			{
				OpaqueParser parser = new OpaqueParser(_opaqueTable, this);
				parser.Parse();
			}
		}

		private void SaveInternalBiff(string fileName)
		{
			// initialize save
			StartSave();

			// write file
			//
			// first write the Workbook stream, then write the file. this way we know
			// all the SST data when the Workbook stream is written.
			// note that the SST stuff is only done if SAVESST is true. if SAVESST is false,
			// all strings are written with unicode characters, which inflates the size of the file.
            using (C1OleStorage stg = C1OleStorage.Create(fileName))
            {
                // save workbook stream (and sst)
                using (C1OleStream stream = stg.CreateStream("Workbook"))
                {
                    SaveToStgStream(stream);
                }

                // save other streams
                if (!string.IsNullOrEmpty(_xmlMapInfo))
                {
                    using (C1OleStream xmlMapStream = stg.CreateStream("XML"))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            byte[] data = Encoding.UTF8.GetBytes(_xmlMapInfo);
                            xmlMapStream.Write(data, 0, data.Length);
                        }
                    }
                }
            }

			// clean up
			FinishSave();
		}
		private void SaveInternalBiff(Stream stream)
		{
			// initialize save
			StartSave();

			// write file
			using (C1OleStorage stg = C1OleStorage.Create(stream))
			{
				// save workbook stream (and sst)
				using (C1OleStream stm = stg.CreateStream("Workbook"))
				{
					SaveToStgStream(stm);
				}
			}
			// clean up
			FinishSave();
		}

		private void SaveInternalOpenXml(string fileName)
		{
			// initialize save
			this.StartSave();

			// write file
			OpenXmlWriter writer = new OpenXmlWriter(this);
			writer.Save(fileName);

			// clean up
			this.FinishSave();
		}
		private void SaveInternalOpenXml(Stream stream)
		{
			// initialize save
			this.StartSave();

			// write file
			OpenXmlWriter writer = new OpenXmlWriter(this);
			writer.Save(stream);

			// clean up
			this.FinishSave();
		}

        private void SaveToStgStream(Stream stream)
        {
			if (Sheets.Count == 0)
			{
				Throw("Cannot save empty book (need at least one sheet).", true);
			}

			BiffWriter writer = new BiffWriter(stream);

			// write workbook BOF
			BiffRecordBOF bof = new BiffRecordBOF(StreamType.GLOBALS);
			bof.Save(writer);

			// write write-access record
			if (_author != null && _author.Length > 0)
			{
				writer.Open(BiffCode.WRITEACCESS);
				string s = _author;
				// WRITEACCESS is padded with spaces to 0x6D characters. On load, the record is
				// only read when its size is 112 bytes.
				if (s.Length < 0x6D)
					s += new String(' ', 0x6D - s.Length);
				writer.Write(s);
				writer.Close();
			}

			// write window1 record
			short firstVisible = 0; 
			// Advances to the first visible sheet but stops at the last index, so the value always
			// stays in range even when no sheet is visible.
			while (firstVisible < this.Sheets.Count - 1 && !Sheets[firstVisible].Visible)
			{
				firstVisible++;
			}
			// The selected tab is never before the first visible sheet. A SelectedIndex of -1
			// becomes firstVisible.
			short selectedTab = (short)Math.Max(firstVisible, this.Sheets.SelectedIndex);
			writer.Open(BiffCode.WINDOW1);
			writer.Write((short)100); // x
			writer.Write((short)100); // y
			writer.Write((short)9000);// width
			writer.Write((short)8000);// height
			// Sets 0x38 for the visible, horizontal scroll, vertical scroll and tab flags.
			writer.Write((short)0x38);// flags: VISIBLE+HSCROLL+VSCROLL+TABS
			writer.Write(selectedTab);// SELECTED TAB
			writer.Write(firstVisible);
			writer.Write((short)1);
			writer.Write((short)600);
			writer.Close();

			// write 2, 4 or 5 fonts
			int iFont;
			// Font index 4 is never written. The loader adds a duplicate entry when it reaches the
			// fifth font, so indexes written after the gap still line up when the file is read
			// back.
			for (iFont = 0; iFont < _fonts.Count; iFont++)
			{
				if (iFont != 4)
				{
                    XLFont font = (XLFont)_fonts[iFont];
					font.Save(writer);
				}
			}

			// write user-defined number formats
            foreach (short ifmt in _formats.Keys)
			{
                if (ifmt >= FIRSTUSERFORMAT)
				{
					writer.Open(BiffCode.FORMAT);
					writer.Write(ifmt);
					writer.Write((string)_formats[ifmt]);
					writer.Close();
				}
			}

			// write XF records:
            // - 1 normal and 15 styles for book
            // - 1 normal + porperties for each sheet
            foreach (XLStyle style in _styles)
            {
                style.Save(writer);
            }

            // write named styles records
            foreach (BiffRecordStyle nstyle in _nStyles)
            {
                nstyle.Save(writer);
            }

			// read back catalog etc
			long startDataPos = stream.Position;

			// ** first-pass writing to stream: necessary to update of some properties

			// read back SupBook records
			foreach (XLSheet sheet in this._sheets)
			{
				sheet.SaveCatalog(writer);
			}
			if (this.KeepFormulas && _linkTable != null)
			{
				// re-write all extern name records to file
				_linkTable.Save(writer);
			}
			// Opaque records are rebuilt from the current workbook before they are written. If
			// nothing is produced, the table is set back to null, so no empty block is written.
			OpaqueCreate();
			if (_opaqueTable != null)
			{
				// re-write opaque records to file
				_opaqueTable.Save(writer);
			}
			
			// write self-referencing Supbook (0x0401 marks the own workbook)
            writer.Open(BiffCode.SUPBOOK);
			// The record holds the sheet count and 0x0401, which together mark this workbook.
			writer.Write((short)_sheets.Count);
            writer.Write((ushort)0x0401);
            writer.Close();

			// write extcount and sheet references
			if (_extSheets.Count > 0)
			{
				writer.Open(BiffCode.EXTERNSHEET);
				writer.Write((ushort)_extSheets.Count);
				foreach (BiffExtSheet es in _extSheets)
				{
					writer.Write(es.SubBookIndex);
					writer.Write(es.FirstIndex);
					writer.Write(es.LastIndex);
				}
				writer.Close();
			}

			// write sst after everything else
			if (_sst.Count > 0)
			{
				_sst.Save(writer);
			}
	        
			// write book EOF
			writer.Open(BiffCode.EOF);
			writer.Close();

            // write sheets, catalog is now updated on each sheet
			foreach (XLSheet sheet in _sheets)
			{
				sheet.Save(stream);
			}

			// ** second-pass writing to stream: to catalog with updated data

			stream.Position = startDataPos;
			foreach (XLSheet sheet in _sheets)
			{
				sheet.SaveCatalog(writer);
			}
            foreach (XLSheet sheet in _sheets)
            {
                int i = 0;
                // Picture shapes that came from cell values are removed from the shape list once
                // the sheets are written. Removal does not advance i, so the next shape moves into
                // the same slot.
                while (i < sheet.Shapes.Count)
                {
                    XLShape shape = (XLShape)sheet.Shapes[i];
                    if (shape is XLPictureShape)
                    {
                        XLCell cell = sheet.GetCell(shape.Row, shape.Column);
                        if (cell != null)
                        {
                            if (cell.Value as XLShape == shape || 
                                cell.Value as Image == ((XLPictureShape)shape).Image)
                            {
                                sheet.Shapes.Remove(shape);
                                continue;
                            }
                        }
                    }
                    i++;
                }
            }
        }
		private void StartSave()
		{
			if (Sheets.Count == 0)
			{
				Throw("Cannot save empty book (need at least one sheet).", true);
			}
			bool isVisible = false;
			foreach (XLSheet xlSheet in this.Sheets)
			{
				if (xlSheet.Visible)
				{
					isVisible = true;
					break;
				}
			}
			if (!isVisible)
			{
				Throw("Cannot save book without any visible sheets.", true);
			}

			// reset formats/styles
			_formats.Clear();
            IDictionary d = BuiltInFormats.GetFormats();
			foreach (short key in d.Keys)
			{
				_formats[key] = d[key];
			}

			// Five copies of the default font fill the reserved slots 0 to 4. Fonts added later
			// start at index 5.
			_fonts.Clear();
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);

			_nStyles.Clear();
			_nStyles.Add(new BiffRecordStyle(0xFFFF8010u, 3, 0xFF));
			_nStyles.Add(new BiffRecordStyle(0xFFFF8011u, 6, 0xFF));
			_nStyles.Add(new BiffRecordStyle(0xFFFF8012u, 4, 0xFF));
			_nStyles.Add(new BiffRecordStyle(0xFFFF8013u, 7, 0xFF));
			_nStyles.Add(new BiffRecordStyle(0xFFFF8000u, 0, 0xFF));
			_nStyles.Add(new BiffRecordStyle(0xFFFF8014u, 5, 0xFF));

			// Fixed XF table with 21 entries: the normal style, 14 style entries and one default
			// cell entry, then the 5 entries referenced by the built-in named styles above. Sheet
			// styles are appended after these by CreateBookStyles.
			_styles.Clear();
			_styles.Add(new XLStyle(this, 0, 0, -11, 252));
			_styles.Add(new XLStyle(this, 1, 0, -11, 8));
			_styles.Add(new XLStyle(this, 1, 0, -11, 8));
			_styles.Add(new XLStyle(this, 2, 0, -11, 8));
			_styles.Add(new XLStyle(this, 2, 0, -11, 8));
			for (int i = 5; i <= 14; i++)
			{
				_styles.Add(new XLStyle(this, 0, 0, -11, 8));
			}
			_styles.Add(new XLStyle(this, 0, 0, 1, 0));
			_styles.Add(new XLStyle(this, 1, 43, -11, 4));
			_styles.Add(new XLStyle(this, 1, 41, -11, 4));
			_styles.Add(new XLStyle(this, 1, 44, -11, 4));
			_styles.Add(new XLStyle(this, 1, 42, -11, 4));
			_styles.Add(new XLStyle(this, 1, 9, -11, 4));

			// reset sst, styles, sheets
			_sst.Clear();
			// Must run after the fixed styles are added, because style indexes are assigned by
			// position in _styles. Strings are gathered into the SST here, so the SST is complete
			// before the Workbook stream is written.
			CreateBookStyles();
			_extSheets.Clear();
			for (int i = 0; i < this.Sheets.Count; i++)
			{
				// The EXTERNSHEET list is rebuilt as one entry per sheet in the own workbook,
				// pointing at supbook 0.
				_extSheets.Add(new BiffExtSheet(0, (short)i, (short)i));
			}

			// update selected sheet to make sure it is visible
			int selectedIndex = this.Sheets.SelectedIndex;
			if (selectedIndex > -1 && selectedIndex < this.Sheets.Count && !this.Sheets[selectedIndex].Visible)
			{
				for (int iSheet = 0; iSheet < this.Sheets.Count; iSheet++)
				{
					if (this.Sheets[iSheet].Visible)
					{
						this.Sheets.SelectedIndex = iSheet;
						break;
					}
				}
			}

			// fix the name/sheet association of the images and controls: they need to be reconstructed
			foreach (XLSheet xlSheet in this._sheets)
			{
				XLPrintSettings printSettings = xlSheet.PrintSettings;
				if (printSettings != null)
				{
					if (printSettings.HeaderPictureLeft is XLPictureShape)
					{
						((XLPictureShape)printSettings.HeaderPictureLeft).Name = "LH";
						((XLPictureShape)printSettings.HeaderPictureLeft)._sheet = xlSheet;
					}
					if (printSettings.HeaderPictureCenter is XLPictureShape)
					{
						((XLPictureShape)printSettings.HeaderPictureCenter).Name = "CH";
						((XLPictureShape)printSettings.HeaderPictureCenter)._sheet = xlSheet;
					}
					if (printSettings.HeaderPictureRight is XLPictureShape)
					{
						((XLPictureShape)printSettings.HeaderPictureRight).Name = "RH";
						((XLPictureShape)printSettings.HeaderPictureRight)._sheet = xlSheet;
					}
					if (printSettings.FooterPictureLeft is XLPictureShape)
					{
						((XLPictureShape)printSettings.FooterPictureLeft).Name = "LF";
						((XLPictureShape)printSettings.FooterPictureLeft)._sheet = xlSheet;
					}
					if (printSettings.FooterPictureCenter is XLPictureShape)
					{
						((XLPictureShape)printSettings.FooterPictureCenter).Name = "CF";
						((XLPictureShape)printSettings.FooterPictureCenter)._sheet = xlSheet;
					}
					if (printSettings.FooterPictureRight is XLPictureShape)
					{
						((XLPictureShape)printSettings.FooterPictureRight).Name = "RF";
						((XLPictureShape)printSettings.FooterPictureRight)._sheet = xlSheet;
					}
				}

				// shapes and images held in cell values are added to the shape collection for saving
				for (int rowIndex = 0; rowIndex < xlSheet.Rows.Count; rowIndex++)
				{
					for (int colIndex = 0; colIndex < xlSheet.Columns.Count; colIndex++)
					{
						XLCell cell = xlSheet.GetCell(rowIndex, colIndex);
						if (cell != null)
						{
							if (cell.Value is XLShape)
							{
								// The cell's shape is cloned so the shape that belongs to the cell
								// is left unchanged. Tagging the clone with the _fonts list marks
								// it as temporary, and FinishSave removes every shape with that
								// tag.
								XLShape cellShape = ((XLShape)cell.Value).Clone();
								cellShape.Tag = this._fonts;
								// A shape at (0,0) is taken to have no position and is placed at
								// the cell that holds it.
								if (cellShape._row == 0 && cellShape._col == 0)
								{
									cellShape._row = rowIndex;
									cellShape._col = colIndex;
								}
								xlSheet.Shapes.Add(cellShape);
							}
							else if (cell.Value is Image)
							{
								XLPictureShape cellShape = new XLPictureShape((Image)cell.Value);
								cellShape.Tag = this._fonts;
								cellShape._row = rowIndex;
								cellShape._col = colIndex;
								xlSheet.Shapes.Add(cellShape);
							}
						}
					}
				}
			}
		}
		private void FinishSave()
		{
			// finish save
			_fonts.Clear();
			_formats.Clear();
			_sst.Clear();
			_styles.Clear();
			_nStyles.Clear();

            foreach (XLSheet sheet in _sheets)
            {
                for (int i = 0; i < sheet.Shapes.Count; i++)
                {
                    XLShape shape = sheet.Shapes[i];
                    // The test is by reference against the _fonts list used as the tag in
                    // StartSave, so user shapes whose Tag is any other object are kept.
                    if (shape.Tag == _fonts)
                    {
                        // Step back after RemoveAt so the element that moved into slot i is not
                        // skipped.
                        sheet.Shapes.RemoveAt(i);
                        i--;
                    }
                }
            }
		}
		// creates XF page for each sheet in the workbook
		private void CreateBookStyles()
		{
			// ask each sheet to create the appropriate styles in the book
			foreach (XLSheet xlSheet in this.Sheets)
			{
				// ** columns
				for (int i = 0; i < xlSheet.Columns.Count; i++)
				{
					XLColumn column = xlSheet.Columns[i];
					if (column != null)
					{
						column._ixfe = GetStyleIndex(column.Style);
					}
				}
				
				// ** rows
				for (int iRow = 0; iRow < xlSheet.Rows.Count; iRow++)
				{
					XLRow row = xlSheet.Rows[iRow];
					if (row != null)
					{
						row._ixfe = GetStyleIndex(row.Style);
						// cells
						if (row._cells != null)
						{
							for (int iCol = 0; iCol < row._cells.Count; iCol++)
							{
								XLCell cell = (XLCell)row._cells[iCol];
								if (cell != null)
								{
									cell._ixfe = GetStyleIndex(cell.Style);
									if (cell.Value != null && cell.Value is string && ((string)cell.Value).Length > 0)
									{
										_sst.Add((string)(cell.Value));
									}
								}
							}
						}
					}
				}
			}
		}
		// returns the xf index for a style, adding the style if it is not there yet.
		private int GetStyleIndex(XLStyle style)
		{
			// see if it exists
			int index = GetExistingStyleIndex(style);
			if (index >= 0) return index;

            // no, add it
            _styles.Add(style);
            return _styles.Count - 1;
		}
		// searches for an existing style, returns -1 if not found.
		private int GetExistingStyleIndex(XLStyle style)
		{
			if (style == null)
			{
				// A null style maps to XF 0, the normal style.
				return 0;
			}

			// update biff data
			style.UpdateBiff(this);

			// search in places data is cached
			for (int i = 0; i < _styles.Count; i++)
			{
                if (style.Equals(_styles[i])) return i;
			}

			// not found
			return -1;
		}

		// get the number of twips for a '0' character in the given font
		private int GetTwipsPerChar(Font font)
		{
			int charCount = 10;
			int twipsPerChar = (int)Math.Round(font.SizeInPoints * 20 * .55);
			using (Control ctl = new Control())
			{
				using (Graphics g = ctl.CreateGraphics())
				{
					string s = new String('0', charCount);
					IntPtr hDC = g.GetHdc();
					try
					{
						IntPtr hFont = font.ToHfont();
						IntPtr hOld = SelectObject(hDC, hFont);
						Size sz = new Size();
						if (GetTextExtentPoint32(hDC, s, s.Length, ref sz))
						{
							// The width of ten '0' glyphs is converted to twips and divided by 10,
							// which gives the average digit width. If the measurement fails, the 0.55
							// em estimate is kept.
							twipsPerChar = C1XLBook.PixelsToTwips(sz.Width)/s.Length;
						}
						// The previous GDI object is restored before the font handle is deleted, and
						// the HDC is released last, whatever happens.
						SelectObject(hDC, hOld);
						DeleteObject(hFont);
					}
					finally
					{
						g.ReleaseHdc(hDC);
					}
				}
			}
			return twipsPerChar;
		}
		#endregion
	}
}
