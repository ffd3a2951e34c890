/*
 * Holds page dimensions, margins, orientation, paper kind and printer options for a print
 * document, and converts them to and from System.Drawing.Printing.PageSettings. Width, height and
 * paper kind stay linked: setting a size searches the static PaperSizes table and re-derives the
 * kind and orientation, while setting a kind copies the table's size, rotated when Landscape is
 * set. CreateDefaultPageSettings builds defaults from a named printer, then the system default
 * printer, then the system locale. A nested type converter lets designers rebuild an instance as a
 * call to one of two string-based constructors, chosen by whether the kind is Custom.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Printing;
using System.Globalization;
using C1.Util.Win;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	[C1ClassSerialization(true, true)]
	[TypeConverter(typeof(C1PageSettings.PageSettingsTypeConverter))]
	public class C1PageSettings
	{
		//
		// Defaults
		//

		internal const bool c_DefColor = true;
		/// <summary>
		/// Default option values; c_DefColor, this one and c_DefPaperSourceKind equal the initial
		/// values of _color, _usePrinterPaperSize and _paperSourceKind below.
		/// </summary>
		internal const bool c_DefUsePrinterPaperSize = false;
		internal const PaperSourceKind c_DefPaperSourceKind = PaperSourceKind.Upper;
		internal const PrinterResolutionKind c_DefPrinterResolutionKind = PrinterResolutionKind.Custom;

		/// <summary>
		/// Locale information types passed to Win32.GetLocaleInfo by
		/// GetCurrentLocaleDefaultPaperSize; the paper size entry is read first, and the country
		/// abbreviation below is read only when that first query returns a length of one or less.
		/// </summary>
		private const uint c_LocaleIPaperSize = 0x100A;
		private const uint c_LocaleSAbbrevCtryName = 0x0007;

		//
		// Fields
		//

		private static string s_CurrentLocaleDefaultPaperSizeDescr;
		/// <summary>
		/// Owning layout, set only through SetPageLayout and not serialized. The parameterless
		/// ToPageSettings takes its document from here, and AssignFrom does not copy it, so copies
		/// start without one.
		/// </summary>
		private PageLayout _pageLayout;
		[DefaultValue(false)]
		[XmlAttribute("UsePrinterPaperSize")]
		private bool _usePrinterPaperSize;
		[XmlAttribute("Landscape")]
		private bool _landscape;
		[XmlAttribute("PrinterResolutionKind")]
		private PrinterResolutionKind _printerResolutionKind;
		[DefaultValue(true)]
		[XmlAttribute("Color")]
		private bool _color = true;
		/// <summary>
		/// The initial state is portrait Letter, 8.5 by 11 inches with one-inch margins, which
		/// agrees with the Letter entry in PaperSizes, so a new instance is consistent without
		/// running UpdatePaperSize.
		/// </summary>
		[XmlAttribute("PaperKind")]
		private PaperKind _paperKind = PaperKind.Letter;
		[XmlAttribute("Width")]
		private Unit _width = new Unit(8.5, UnitTypeEnum.Inch);
		[XmlAttribute("Height")]
		private Unit _height = new Unit(11d, UnitTypeEnum.Inch);
		[XmlAttribute("LeftMargin")]
		private Unit _leftMargin = new Unit(1d, UnitTypeEnum.Inch);
		[XmlAttribute("TopMargin")]
		private Unit _topMargin = new Unit(1d, UnitTypeEnum.Inch);
		[XmlAttribute("RightMargin")]
		private Unit _rightMargin = new Unit(1d, UnitTypeEnum.Inch);
		[XmlAttribute("BottomMargin")]
		private Unit _bottomMargin = new Unit(1d, UnitTypeEnum.Inch);
		[XmlAttribute("PaperSourceKind")]
		private PaperSourceKind _paperSourceKind = PaperSourceKind.Upper;

		//
		// Constructors
		//

		public C1PageSettings()
		{
		}

		/// <summary>
		/// Copies every field except the page layout through AssignFrom, without going through any
		/// setter validation.
		/// </summary>
		public C1PageSettings(C1PageSettings source)
		{
			AssignFrom(source);
		}

		/// <summary>
		/// Copies source, then sets Landscape through its setter, so a different orientation swaps
		/// width with height and the margin pairs; an unchanged orientation leaves the copy as is.
		/// </summary>
		public C1PageSettings(C1PageSettings source, bool landscape)
		{
			AssignFrom(source);
			Landscape = landscape;
		}

		/// <summary>
		/// See AssignFrom(PageSettings) for how custom and table paper sizes are read.
		/// </summary>
		public C1PageSettings(PageSettings source)
		{
			AssignFrom(source);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PageSettings(PaperKind paperSize, bool landscape, string leftMargin, string topMargin, string rightMargin, string bottomMargin)
		{
			// Custom is rejected explicitly because PaperSizes has a Custom entry, so the
			// PaperByKind test alone would accept it.
			if (paperSize == PaperKind.Custom || PaperByKind(paperSize) == null)
				throw new ArgumentException("paperSize");
			// Orientation is stored before the kind so the PaperKind setter writes the table size
			// already rotated; margins are parsed from their string form by the Unit cast.
			_landscape = landscape;
			PaperKind = paperSize;
			LeftMargin = (Unit)leftMargin;
			TopMargin = (Unit)topMargin;
			RightMargin = (Unit)rightMargin;
			BottomMargin = (Unit)bottomMargin;
		}

		/// <summary>
		/// Each of Width and Height runs UpdatePaperSize, which may pick a table kind and set the
		/// orientation; the final line then forces the kind to Custom while keeping whatever
		/// orientation UpdatePaperSize settled on.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PageSettings(string width, string height, string leftMargin, string topMargin, string rightMargin, string bottomMargin)
		{
			Width = (Unit)width;
			Height = (Unit)height;
			LeftMargin = (Unit)leftMargin;
			TopMargin = (Unit)topMargin;
			RightMargin = (Unit)rightMargin;
			BottomMargin = (Unit)bottomMargin;
			_paperKind = PaperKind.Custom;
		}

		/// <summary>
		/// Constructor that PageSettingsTypeConverter targets for every non-custom kind; it behaves
		/// like the kind constructor above and also stores the printer paper size flag directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PageSettings(bool usePrinterPaperSize, PaperKind paperSize, bool landscape, string leftMargin, string topMargin, string rightMargin, string bottomMargin)
		{
			if (paperSize == PaperKind.Custom || PaperByKind(paperSize) == null)
				throw new ArgumentException("paperSize");
			_usePrinterPaperSize = usePrinterPaperSize;
			_landscape = landscape;
			PaperKind = paperSize;
			LeftMargin = (Unit)leftMargin;
			TopMargin = (Unit)topMargin;
			RightMargin = (Unit)rightMargin;
			BottomMargin = (Unit)bottomMargin;
		}

		/// <summary>
		/// Constructor that PageSettingsTypeConverter targets when PaperKind is Custom; same
		/// sequence as the string size constructor above, with the printer paper size flag stored
		/// first.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PageSettings(bool usePrinterPaperSize, string width, string height, string leftMargin, string topMargin, string rightMargin, string bottomMargin)
		{
			_usePrinterPaperSize = usePrinterPaperSize;
			Width = (Unit)width;
			Height = (Unit)height;
			LeftMargin = (Unit)leftMargin;
			TopMargin = (Unit)topMargin;
			RightMargin = (Unit)rightMargin;
			BottomMargin = (Unit)bottomMargin;
			_paperKind = PaperKind.Custom;
		}

		//
		// Private
		//

		private int ToInHs(C1PrintDocument document, Unit value, string propName)
		{
			// Converts a length to an integer count of InHs for PageSettings. Default and Pixel
			// units depend on a document, so without one this throws with the property name and
			// value in the message. Default is resolved through the document's DefaultUnit and
			// Pixel through its CreationDpi as source resolution; the int cast truncates, so 99.9
			// becomes 99.
			LengthAbs absValue = (LengthAbs)value.AsUnit;
			if ((absValue.Units == UnitTypeEnum.Pixel || absValue.Units == UnitTypeEnum.Default) && document == null)
				throw new Exception(string.Format(Strings.C1PageSettings.Errors.InvalidUnits, propName, value));
			UnitTypeEnum fromUnits = absValue.Units;
			float fromDpi = 0;
			switch (fromUnits)
			{
				case UnitTypeEnum.Default:
					fromUnits = document.DefaultUnit;
					break;
				case UnitTypeEnum.Pixel:
					fromDpi = document.CreationDpi;
					break;
			}
			return (int)Utils.ConvertUnits(absValue.Value, fromUnits, UnitTypeEnum.InHs, fromDpi, 0);
		}

		private void CheckSize(LengthBase size)
		{
			// Every size and margin setter calls this, so only absolute lengths are stored through
			// them; any other length throws with the offending value in the message.
			if (!size.IsAbs)
				throw new Exception(string.Format(Strings.C1PageSettings.Errors.InvalidSize, size));
		}

		private bool FindPaperSize(bool landscape, ref PaperKind kind)
		{
			// Looks up the current width and height in PaperSizes, swapped first when landscape is
			// true.
			return FindPaperSize(landscape, _width, _height, ref kind);
		}

		private void UpdatePaperSize()
		{
			// Update paper kind.
			PaperKind kind = PaperKind.Custom;
			// Portrait is tried before landscape, so a size that is itself a rotated table entry
			// stays portrait: 11 by 8.5 inches matches LetterRotated in portrait before Letter
			// could match in landscape. On a match the PaperKind setter rewrites width and height
			// from the table entry.
			if (FindPaperSize(false, ref kind))
			{
				// Portrait.
				_landscape = false;
				PaperKind = kind;
			}
			else if (FindPaperSize(true, ref kind))
			{
				// Landscape.
				_landscape = true;
				PaperKind = kind;
			}
			else
			{
				// No table entry fits in either orientation: mark the kind Custom and take
				// orientation from width greater than height; when CompareUnit cannot compare the
				// units, _landscape keeps its previous value.
				_paperKind = PaperKind.Custom;
				// Landscape?
				CompareUnit((LengthAbs)_width.AsUnit, (LengthAbs)_height.AsUnit, ref _landscape);
			}
		}

		internal void SetPageLayout(PageLayout pageLayout)
		{
			_pageLayout = pageLayout;
		}

		/// <summary>
		/// Writes whether v1 is greater than v2 into compareResult and returns whether the
		/// comparison was possible. Equal units compare raw values; differing units where either
		/// side is Default or Pixel return false and leave compareResult untouched; other units are
		/// converted to Mm, so 8.5 inches against 200 mm becomes 215.9 &gt; 200 and yields true.
		/// </summary>
		internal static bool CompareUnit(LengthAbs v1, LengthAbs v2, ref bool compareResult)
		{
			if (v1.Units == v2.Units)
			{
				compareResult = v1.Value > v2.Value;
				return true;
			}
			if (v1.Units == UnitTypeEnum.Default || v1.Units == UnitTypeEnum.Pixel ||
				v2.Units == UnitTypeEnum.Default || v2.Units == UnitTypeEnum.Pixel)
				return false;
			compareResult = Utils.ConvertUnits(v1.Value, v1.Units, UnitTypeEnum.Mm, 0, 0) > Utils.ConvertUnits(v2.Value, v2.Units, UnitTypeEnum.Mm, 0, 0);
			return true;
		}

		/// <summary>
		/// Swaps the two values; Landscape rotates width/height and margin pairs with it, and
		/// FindPaperSize rotates its local pair.
		/// </summary>
		internal static void Swap(ref Unit v1, ref Unit v2)
		{
			Unit temp = v1;
			v1 = v2;
			v2 = temp;
		}

		/// <summary>
		/// Linear search of PaperSizes by Unit equality on width and height. Several entries share
		/// a size, so the first in table order wins: 210 by 297 mm returns A4 rather than A4Small
		/// or A4Transverse, and 8.5 by 13 inches returns Folio. The landscape swap only touches the
		/// local parameters, not the caller's values.
		/// </summary>
		internal static bool FindPaperSize(bool landscape, Unit width, Unit height, ref PaperKind kind)
		{
			if (landscape)
				Swap(ref width, ref height);
			foreach (Paper paper in PaperSizes)
			{
				if (paper.Width == width && paper.Height == height)
				{
					kind = paper.Kind;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first entry of the given kind or null. Because PaperSizes contains a Custom
		/// entry with empty sizes, PaperByKind(PaperKind.Custom) is not null, which is why callers
		/// test for Custom separately before treating a kind as a table size.
		/// </summary>
		internal static Paper PaperByKind(PaperKind paperKind)
		{
			foreach (Paper paper in PaperSizes)
			{
				if (paper.Kind == paperKind)
					return paper;
			}
			return null;
		}

		/// <summary>
		/// When UsePrinterForDefaultPageSettings is on, tries the named measurement printer's
		/// parameters, then the system default printer's page settings; if both fail, or the option
		/// is off, it uses the sizes from GetCurrentLocaleDefaultPaperSize.
		/// </summary>
		public static C1PageSettings CreateDefaultPageSettings()
		{
			UnitTypeEnum defUnit;
			if (C1PrintDocument.UsePrinterForDefaultPageSettings)
			{
				string printerName = C1PrintDocument.MeasurementPrinterName;
				// An empty or null name, or GetPrinterParams returning false, falls through to the
				// system default printer.
				if (printerName != null && printerName.Length > 0)
				{
					bool color = false;
					bool landscape = false;
					PaperKind kind = PaperKind.Custom;
					int width = 0;
					int height = 0;
					if (PrinterUtil.GetPrinterParams(printerName, ref color, ref kind, ref width, ref height, ref landscape))
					{
						C1PageSettings ret = new C1PageSettings();
						ret.Color = color;
						// A kind missing from PaperSizes would make the PaperKind setter throw, so
						// such kinds, and Custom itself, are stored as Custom with explicit
						// dimensions in InHs instead.
						if (kind == PaperKind.Custom || PaperByKind(kind) == null)
						{
							ret._paperKind = PaperKind.Custom;
							if (landscape)
							{
								ret.Width = new Unit(Utils.ConvertUnits((double)(width / 10), UnitTypeEnum.Mm, UnitTypeEnum.InHs, 0, 0), UnitTypeEnum.InHs);
								ret.Height = new Unit(Utils.ConvertUnits((double)(height / 10), UnitTypeEnum.Mm, UnitTypeEnum.InHs, 0, 0), UnitTypeEnum.InHs);
							}
							else
							{
								ret.Height = new Unit(Utils.ConvertUnits((double)(width / 10), UnitTypeEnum.Mm, UnitTypeEnum.InHs, 0, 0), UnitTypeEnum.InHs);
								ret.Width = new Unit(Utils.ConvertUnits((double)(height / 10), UnitTypeEnum.Mm, UnitTypeEnum.InHs, 0, 0), UnitTypeEnum.InHs);
							}
						}
						else
						{
							// Orientation is stored before the kind so the PaperKind setter writes
							// the table size already rotated.
							ret._landscape = landscape;
							ret.PaperKind = kind;
						}
						// Margins are one inch expressed in the width's unit: a Letter width in
						// Inch gives 1, an A4 width in Mm gives 25.4.
						defUnit = ret.Width.Units;
						ret.LeftMargin = new Unit(Utils.ConvertUnits(1, UnitTypeEnum.Inch, defUnit, 0, 0), defUnit);
						ret.TopMargin = new Unit(Utils.ConvertUnits(1, UnitTypeEnum.Inch, defUnit, 0, 0), defUnit);
						ret.RightMargin = new Unit(Utils.ConvertUnits(1, UnitTypeEnum.Inch, defUnit, 0, 0), defUnit);
						ret.BottomMargin = new Unit(Utils.ConvertUnits(1, UnitTypeEnum.Inch, defUnit, 0, 0), defUnit);
						return ret;
					}
				}
				// Second attempt: the system default printer. Any exception while querying it is
				// swallowed so the locale defaults still apply, and Win32.FixFPU runs in finally
				// whether or not the query threw.
				PrinterSettings printer = new PrinterSettings();
				try
				{
					if (printer.IsDefaultPrinter && printer.IsValid)
						return new C1PageSettings(printer.DefaultPageSettings);
				}
				catch {}
				finally
				{
					Win32.FixFPU();
				}
			}
			// Width and Height go through their setters, so a locale size that equals a table
			// entry, such as 210 by 297 mm, can pick up that kind once both sides are set.
			double width_, height_, margin;
			GetCurrentLocaleDefaultPaperSize(out width_, out height_, out margin, out defUnit);
			C1PageSettings retval = new C1PageSettings();
			retval.Width = new Unit(width_, defUnit);
			retval.Height = new Unit(height_, defUnit);
			retval.LeftMargin = new Unit(margin, defUnit);
			retval.TopMargin = new Unit(margin, defUnit);
			retval.RightMargin = new Unit(margin, defUnit);
			retval.BottomMargin = new Unit(margin, defUnit);
			return retval;
		}

		//
		// Public
		//

		public bool UsePrinterPaperSize
		{ 
			// Only stored here; it changes what Compare checks, and AssignFrom(PageSettings)
			// resets it to false.
			get { return _usePrinterPaperSize; }
			set { _usePrinterPaperSize = value; }
		}
		[Browsable(false)]
		public PageLayout PageLayout
		{
			get { return _pageLayout; }
		}

		/// <summary>
		/// Rotates the page in place: width swaps with height, left margin with top, right with
		/// bottom. Portrait Letter with margins 1, 2, 3, 4 inches (left, top, right, bottom)
		/// becomes 11 by 8.5 with margins 2, 1, 4, 3. The paper kind is kept and UpdatePaperSize is
		/// not run; the early return on an unchanged value prevents a second swap from undoing the
		/// first.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public bool Landscape
		{
			get { return _landscape; }
			set
			{
				if (_landscape == value)
					return;
				_landscape = value;
				Swap(ref _width, ref _height);
				Swap(ref _leftMargin, ref _topMargin);
				Swap(ref _rightMargin, ref _bottomMargin);
			}
		}

		/// <summary>
		/// An equal value returns before validation. Otherwise a non-absolute length throws through
		/// CheckSize, and UpdatePaperSize re-derives kind and orientation, which can rewrite both
		/// Width and Height from the matched table entry.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public Unit Width
		{
			get { return _width; }
			set
			{
				if (_width == value)
					return;
				CheckSize(value.AsUnit);
				_width = value;
				UpdatePaperSize();
			}
		}

		/// <summary>
		/// Same as Width: validation, then UpdatePaperSize against the new height and the current
		/// width.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public Unit Height
		{
			get { return _height; }
			set
			{
				if (_height == value)
					return;
				CheckSize(value.AsUnit);
				_height = value;
				UpdatePaperSize();
			}
		}

		/// <summary>
		/// Custom only records the kind and leaves the size alone. Any other kind must be in
		/// PaperSizes or ArgumentException is thrown; its size is copied, rotated when Landscape is
		/// already true, so A4 in landscape gives width 297 mm and height 210 mm. Margins and
		/// orientation are not touched.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public PaperKind PaperKind
		{
			get { return _paperKind; }
			set
			{
				_paperKind = value;
				if (_paperKind == PaperKind.Custom)
					return;
				Paper paper = PaperByKind(_paperKind);
				if (paper == null)
					throw new ArgumentException(string.Format(Strings.C1PageSettings.Errors.InvalidPaperKind, value));
				if (_landscape)
				{
					_height = paper.Width;
					_width = paper.Height;
				}
				else
				{
					_width = paper.Width;
					_height = paper.Height;
				}
			}
		}

		[DefaultValue(true)]
		public bool Color
		{
			get { return _color; }
			set { _color = value; }
		}

		/// <summary>
		/// Margins are validated like sizes but never affect paper kind or orientation; the four
		/// margin setters share this pattern.
		/// </summary>
		public Unit LeftMargin
		{
			get { return _leftMargin; }
			set
			{
				if (_leftMargin == value)
					return;
				CheckSize(value.AsUnit);
				_leftMargin = value;
			}
		}

		public Unit TopMargin
		{
			get { return _topMargin; }
			set
			{
				if (_topMargin == value)
					return;
				CheckSize(value.AsUnit);
				_topMargin = value;
			}
		}

		public Unit RightMargin
		{
			get { return _rightMargin; }
			set
			{
				if (_rightMargin == value)
					return;
				CheckSize(value.AsUnit);
				_rightMargin = value;
			}
		}

		public Unit BottomMargin
		{
			get { return _bottomMargin; }
			set
			{
				if (_bottomMargin == value)
					return;
				CheckSize(value.AsUnit);
				_bottomMargin = value;
			}
		}

		/// <summary>
		/// Matched by kind against the printer's paper sources in ToPageSettings; a kind the
		/// printer lacks leaves the PageSettings with its own source.
		/// </summary>
		public PaperSourceKind PaperSourceKind
		{
			get { return _paperSourceKind; }
			set { _paperSourceKind = value; }
		}

		/// <summary>
		/// Matched by kind against the printer's resolutions in ToPageSettings; a kind the printer
		/// lacks leaves the PageSettings with its own resolution.
		/// </summary>
		public PrinterResolutionKind PrinterResolutionKind
		{
			get { return _printerResolutionKind; }
			set { _printerResolutionKind = value; }
		}

		/// <summary>
		/// Field-by-field equality, false for a null other. When both use the printer paper size,
		/// landscape, width and height are skipped. Paper kind and page layout are never compared,
		/// so a Custom page and a table page whose sizes are equal compare equal.
		/// </summary>
		public bool Compare(C1PageSettings other)
		{
			if (other == null)
				return false;

			if (_usePrinterPaperSize != other._usePrinterPaperSize)
				return false;

			bool res = _color == other._color &&
						_leftMargin == other._leftMargin &&
						_topMargin == other._topMargin &&
						_rightMargin == other._rightMargin &&
						_bottomMargin == other._bottomMargin &&
						_paperSourceKind == other._paperSourceKind &&
						_printerResolutionKind == other._printerResolutionKind;
			if (res && !_usePrinterPaperSize)
			{
				res = _landscape == other._landscape &&
						_width == other._width &&
						_height == other._height;
			}
			return res;
		}

		public C1PageSettings Clone()
		{
			return new C1PageSettings(this);
		}

		/// <summary>
		/// Copies fields directly, bypassing the setters: no CheckSize, no UpdatePaperSize and no
		/// rotation, so the target takes the source's kind, size and orientation exactly as they
		/// are. A null source throws NullReferenceException on the first line.
		/// </summary>
		public void AssignFrom(C1PageSettings source)
		{
			_usePrinterPaperSize = source._usePrinterPaperSize;
			_paperKind = source._paperKind;
			_landscape = source.Landscape;
			_color = source.Color;
			_width = source.Width;
			_height = source.Height;
			_leftMargin = source.LeftMargin;
			_topMargin = source.TopMargin;
			_rightMargin = source.RightMargin;
			_bottomMargin = source.BottomMargin;
			_paperSourceKind = source.PaperSourceKind;
			_printerResolutionKind = source.PrinterResolutionKind;
		}

		/// <summary>
		/// Reads framework settings whose sizes and margins are in InHs. The printer paper size
		/// flag is cleared, and a paper source kind that is not a defined PaperSourceKind value
		/// falls back to Upper.
		/// </summary>
		public void AssignFrom(PageSettings source)
		{
			_usePrinterPaperSize = false;
			_color = source.Color;
			if (Enum.IsDefined(typeof(PaperSourceKind), source.PaperSource.Kind))
				_paperSourceKind = source.PaperSource.Kind;
			else
				_paperSourceKind = PaperSourceKind.Upper;
			_printerResolutionKind = source.PrinterResolution.Kind;
			// Custom or untabled kinds keep raw InHs values. Margins go straight to the fields,
			// then the sizes go through the setters, so UpdatePaperSize runs twice and may still
			// settle on a table kind and orientation from the final pair. In landscape the
			// framework's paper width becomes Height.
			if (source.PaperSize.Kind == PaperKind.Custom || PaperByKind(source.PaperSize.Kind) == null)
			{
				_paperKind = PaperKind.Custom;
				_leftMargin = new Unit(source.Margins.Left, UnitTypeEnum.InHs);
				_topMargin = new Unit(source.Margins.Top, UnitTypeEnum.InHs);
				_rightMargin = new Unit(source.Margins.Right, UnitTypeEnum.InHs);
				_bottomMargin = new Unit(source.Margins.Bottom, UnitTypeEnum.InHs);
				if (source.Landscape)
				{
					Height = new Unit(source.PaperSize.Width, UnitTypeEnum.InHs);
					Width = new Unit(source.PaperSize.Height, UnitTypeEnum.InHs);
				}
				else
				{
					Width = new Unit(source.PaperSize.Width, UnitTypeEnum.InHs);
					Height = new Unit(source.PaperSize.Height, UnitTypeEnum.InHs);
				}
			}
			else
			{
				// Table kinds: orientation first, so the PaperKind setter stores the rotated table
				// size, then each margin is converted from InHs into that size's unit, Mm for A4
				// or Inch for Letter.
				_landscape = source.Landscape;
				PaperKind = source.PaperSize.Kind;
				UnitTypeEnum defUnit = Width.Units;
				LeftMargin = new Unit(Utils.ConvertUnits(source.Margins.Left, UnitTypeEnum.InHs, defUnit, 0, 0), defUnit);
				TopMargin = new Unit(Utils.ConvertUnits(source.Margins.Top, UnitTypeEnum.InHs, defUnit, 0, 0), defUnit);
				RightMargin = new Unit(Utils.ConvertUnits(source.Margins.Right, UnitTypeEnum.InHs, defUnit, 0, 0), defUnit);
				BottomMargin = new Unit(Utils.ConvertUnits(source.Margins.Bottom, UnitTypeEnum.InHs, defUnit, 0, 0), defUnit);
			}
		}

		/// <summary>
		/// Builds a framework PageSettings bound to printerSettings when one is given. Paper source
		/// and resolution take the first printer entry with a matching kind. Every length passes
		/// through ToInHs, so a Default or Pixel length with a null document throws.
		/// </summary>
		public PageSettings ToPageSettings(C1PrintDocument document, PrinterSettings printerSettings)
		{
			PageSettings settings = printerSettings == null ? new PageSettings() : new PageSettings(printerSettings);
			settings.Color = _color;
			foreach (PaperSource paperSource in settings.PrinterSettings.PaperSources)
			{
				if (paperSource.Kind == _paperSourceKind)
				{
					settings.PaperSource = paperSource;
					break;
				}
			}
			foreach (PrinterResolution printerResolution in settings.PrinterSettings.PrinterResolutions)
			{
				if (printerResolution.Kind == _printerResolutionKind)
				{
					settings.PrinterResolution = printerResolution;
					break;
				}
			}
			settings.Margins.Left = ToInHs(document, _leftMargin, "LeftMargin");
			settings.Margins.Top = ToInHs(document, _topMargin, "TopMargin");
			settings.Margins.Right = ToInHs(document, _rightMargin, "RightMargin");
			settings.Margins.Bottom = ToInHs(document, _bottomMargin, "BottomMargin");
			settings.Landscape = _landscape;
			// The PaperSize gets width and height in portrait order and Landscape carries the
			// rotation: a landscape page of 11 by 8.5 inches is passed as 8.5 by 11 with Landscape
			// true.
			if (_landscape)
				settings.PaperSize = new PaperSize(String.Empty, ToInHs(document, _height, "Height"), ToInHs(document, _width, "Width"));
			else
				settings.PaperSize = new PaperSize(String.Empty, ToInHs(document, _width, "Width"), ToInHs(document, _height, "Height"));
			return settings;
		}

		public PageSettings ToPageSettings(C1PrintDocument document)
		{
			return ToPageSettings(document, null);
		}

		public PageSettings ToPageSettings()
		{
			// Uses the owning layout's document when there is one; without a layout the document
			// is null and Default or Pixel lengths throw.
			return ToPageSettings(_pageLayout == null ? null : _pageLayout.Document, null);
		}

		/// <summary>
		/// Two nulls are equal, exactly one null is not, and otherwise the instance Compare
		/// decides.
		/// </summary>
		public static bool Compare(C1PageSettings v1, C1PageSettings v2)
		{
			if (v1 != null)
				return v1.Compare(v2);
			else if (v2 != null)
				return false;
			return true;
		}

		//
		// Paper sizes
		//

		internal static Paper[] PaperSizes = new Paper[]
		{
			new Paper(PaperKind.A2, new Unit(420d, UnitTypeEnum.Mm), new Unit(594d, UnitTypeEnum.Mm), "A2 paper (420 mm by 594 mm)."),
			new Paper(PaperKind.A3, new Unit(297d, UnitTypeEnum.Mm), new Unit(420d, UnitTypeEnum.Mm), "A3 paper (297 mm by 420 mm)."),
			new Paper(PaperKind.A3Extra, new Unit(322d, UnitTypeEnum.Mm), new Unit(445d, UnitTypeEnum.Mm), "A3 extra paper (322 mm by 445 mm)."),
			new Paper(PaperKind.A3ExtraTransverse, new Unit(322d, UnitTypeEnum.Mm), new Unit(445d, UnitTypeEnum.Mm), "A3 extra transverse paper (322 mm by 445 mm)."),
			new Paper(PaperKind.A3Rotated, new Unit(420d, UnitTypeEnum.Mm), new Unit(297d, UnitTypeEnum.Mm), "A3 rotated paper (420 mm by 297 mm)."),
			new Paper(PaperKind.A3Transverse, new Unit(297d, UnitTypeEnum.Mm), new Unit(420d, UnitTypeEnum.Mm), "A3 transverse paper (297 mm by 420 mm)."),
			new Paper(PaperKind.A4, new Unit(210d, UnitTypeEnum.Mm), new Unit(297d, UnitTypeEnum.Mm), "A4 paper (210 mm by 297 mm)."),
			new Paper(PaperKind.A4Extra, new Unit(236d, UnitTypeEnum.Mm), new Unit(322d, UnitTypeEnum.Mm), "A4 extra paper (236 mm by 322 mm). This value is specific to the PostScript driver and is used only by Linotronic printers to help save paper."),
			new Paper(PaperKind.A4Plus, new Unit(210d, UnitTypeEnum.Mm), new Unit(330d, UnitTypeEnum.Mm), "A4 plus paper (210 mm by 330 mm)."),
			new Paper(PaperKind.A4Rotated, new Unit(297d, UnitTypeEnum.Mm), new Unit(210d, UnitTypeEnum.Mm), "A4 rotated paper (297 mm by 210 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.A4Small, new Unit(210d, UnitTypeEnum.Mm), new Unit(297d, UnitTypeEnum.Mm), "A4 small paper (210 mm by 297 mm)."),
			new Paper(PaperKind.A4Transverse, new Unit(210d, UnitTypeEnum.Mm), new Unit(297d, UnitTypeEnum.Mm), "A4 transverse paper (210 mm by 297 mm)."),
			new Paper(PaperKind.A5, new Unit(148d, UnitTypeEnum.Mm), new Unit(210d, UnitTypeEnum.Mm), "A5 paper (148 mm by 210 mm)."),
			new Paper(PaperKind.A5Extra, new Unit(174d, UnitTypeEnum.Mm), new Unit(235d, UnitTypeEnum.Mm), "A5 extra paper (174 mm by 235 mm)."),
			new Paper(PaperKind.A5Rotated, new Unit(210d, UnitTypeEnum.Mm), new Unit(148d, UnitTypeEnum.Mm), "A5 rotated paper (210 mm by 148 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.A5Transverse, new Unit(148d, UnitTypeEnum.Mm), new Unit(210d, UnitTypeEnum.Mm), "A5 transverse paper (148 mm by 210 mm)."),
			new Paper(PaperKind.A6, new Unit(105d, UnitTypeEnum.Mm), new Unit(148d, UnitTypeEnum.Mm), "A6 paper (105 mm by 148 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.A6Rotated, new Unit(148d, UnitTypeEnum.Mm), new Unit(105d, UnitTypeEnum.Mm), "A6 rotated paper (148 mm by 105 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.APlus, new Unit(227d, UnitTypeEnum.Mm), new Unit(356d, UnitTypeEnum.Mm), "SuperA/SuperA/A4 paper (227 mm by 356 mm)."),
			new Paper(PaperKind.B4, new Unit(250d, UnitTypeEnum.Mm), new Unit(353d, UnitTypeEnum.Mm), "B4 paper (250 mm by 353 mm)."),
			new Paper(PaperKind.B4Envelope, new Unit(250d, UnitTypeEnum.Mm), new Unit(353d, UnitTypeEnum.Mm), "B4 envelope (250 mm by 353 mm)."),
			new Paper(PaperKind.B4JisRotated, new Unit(364d, UnitTypeEnum.Mm), new Unit(257d, UnitTypeEnum.Mm), "JIS B4 rotated paper (364 mm by 257 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.B5, new Unit(176d, UnitTypeEnum.Mm), new Unit(250d, UnitTypeEnum.Mm), "B5 paper (176 mm by 250 mm)."),
			new Paper(PaperKind.B5Envelope, new Unit(176d, UnitTypeEnum.Mm), new Unit(250d, UnitTypeEnum.Mm), "B5 envelope (176 mm by 250 mm)."),
			new Paper(PaperKind.B5Extra, new Unit(201d, UnitTypeEnum.Mm), new Unit(276d, UnitTypeEnum.Mm), "ISO B5 extra paper (201 mm by 276 mm)."),
			new Paper(PaperKind.B5JisRotated, new Unit(257d, UnitTypeEnum.Mm), new Unit(182d, UnitTypeEnum.Mm), "JIS B5 rotated paper (257 mm by 182 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.B5Transverse, new Unit(182d, UnitTypeEnum.Mm), new Unit(257d, UnitTypeEnum.Mm), "JIS B5 transverse paper (182 mm by 257 mm)."),
			new Paper(PaperKind.B6Envelope, new Unit(176d, UnitTypeEnum.Mm), new Unit(125d, UnitTypeEnum.Mm), "B6 envelope (176 mm by 125 mm)."),
			new Paper(PaperKind.B6Jis, new Unit(128d, UnitTypeEnum.Mm), new Unit(182d, UnitTypeEnum.Mm), "JIS B6 paper (128 mm by 182 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.B6JisRotated, new Unit(182d, UnitTypeEnum.Mm), new Unit(128d, UnitTypeEnum.Mm), "JIS B6 rotated paper (182 mm by 128 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.BPlus, new Unit(305d, UnitTypeEnum.Mm), new Unit(487d, UnitTypeEnum.Mm), "SuperB/SuperB/A3 paper (305 mm by 487 mm)."),
			new Paper(PaperKind.C3Envelope, new Unit(324d, UnitTypeEnum.Mm), new Unit(458d, UnitTypeEnum.Mm), "C3 envelope (324 mm by 458 mm)."),
			new Paper(PaperKind.C4Envelope, new Unit(229d, UnitTypeEnum.Mm), new Unit(324d, UnitTypeEnum.Mm), "C4 envelope (229 mm by 324 mm)."),
			new Paper(PaperKind.C5Envelope, new Unit(162d, UnitTypeEnum.Mm), new Unit(229d, UnitTypeEnum.Mm), "C5 envelope (162 mm by 229 mm)."),
			new Paper(PaperKind.C65Envelope, new Unit(114d, UnitTypeEnum.Mm), new Unit(229d, UnitTypeEnum.Mm), "C65 envelope (114 mm by 229 mm)."),
			new Paper(PaperKind.C6Envelope, new Unit(114d, UnitTypeEnum.Mm), new Unit(162d, UnitTypeEnum.Mm), "C6 envelope (114 mm by 162 mm)."),
			new Paper(PaperKind.CSheet, new Unit(17d, UnitTypeEnum.Inch), new Unit(22d, UnitTypeEnum.Inch), "C paper (17 in. by 22 in.)."),
			new Paper(PaperKind.Custom, Unit.Empty, Unit.Empty, "The paper size is defined by the user."),
			new Paper(PaperKind.DLEnvelope, new Unit(110d, UnitTypeEnum.Mm), new Unit(220d, UnitTypeEnum.Mm), "DL envelope (110 mm by 220 mm)."),
			new Paper(PaperKind.DSheet, new Unit(22d, UnitTypeEnum.Inch), new Unit(34d, UnitTypeEnum.Inch), "D paper (22 in. by 34 in.)."),
			new Paper(PaperKind.ESheet, new Unit(34d, UnitTypeEnum.Inch), new Unit(44d, UnitTypeEnum.Inch), "E paper (34 in. by 44 in.)."),
			new Paper(PaperKind.Executive, new Unit(7.25, UnitTypeEnum.Inch), new Unit(10.5, UnitTypeEnum.Inch), "Executive paper (7.25 in. by 10.5 in.)."),
			new Paper(PaperKind.Folio, new Unit(8.5, UnitTypeEnum.Inch), new Unit(13d, UnitTypeEnum.Inch), "Folio paper (8.5 in. by 13 in.)."),
			new Paper(PaperKind.GermanLegalFanfold, new Unit(8.5, UnitTypeEnum.Inch), new Unit(13d, UnitTypeEnum.Inch), "German legal fanfold (8.5 in. by 13 in.)."),
			new Paper(PaperKind.GermanStandardFanfold, new Unit(8.5, UnitTypeEnum.Inch), new Unit(12d, UnitTypeEnum.Inch), "German standard fanfold (8.5 in. by 12 in.)."),
			new Paper(PaperKind.InviteEnvelope, new Unit(220d, UnitTypeEnum.Mm), new Unit(220d, UnitTypeEnum.Mm), "Invite envelope (220 mm by 220 mm)."),
			new Paper(PaperKind.IsoB4, new Unit(250d, UnitTypeEnum.Mm), new Unit(353d, UnitTypeEnum.Mm), "ISO B4 (250 mm by 353 mm)."),
			new Paper(PaperKind.ItalyEnvelope, new Unit(110d, UnitTypeEnum.Mm), new Unit(230d, UnitTypeEnum.Mm), "Italy envelope (110 mm by 230 mm)."),
			new Paper(PaperKind.JapaneseDoublePostcard, new Unit(200d, UnitTypeEnum.Mm), new Unit(148d, UnitTypeEnum.Mm), "Japanese double postcard (200 mm by 148 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseDoublePostcardRotated, new Unit(148d, UnitTypeEnum.Mm), new Unit(200d, UnitTypeEnum.Mm), "Japanese rotated double postcard (148 mm by 200 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeChouNumber3, new Unit(120d, UnitTypeEnum.Mm), new Unit(235d, UnitTypeEnum.Mm), "Japanese Chou #3 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeChouNumber3Rotated, new Unit(235d, UnitTypeEnum.Mm), new Unit(120d, UnitTypeEnum.Mm), "Japanese rotated Chou #3 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeChouNumber4, new Unit(90d, UnitTypeEnum.Mm), new Unit(205d, UnitTypeEnum.Mm), "Japanese Chou #4 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeChouNumber4Rotated, new Unit(205d, UnitTypeEnum.Mm), new Unit(90d, UnitTypeEnum.Mm), "Japanese rotated Chou #4 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeKakuNumber2, new Unit(240d, UnitTypeEnum.Mm), new Unit(332d, UnitTypeEnum.Mm), "Japanese Kaku #2 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeKakuNumber2Rotated, new Unit(332d, UnitTypeEnum.Mm), new Unit(240d, UnitTypeEnum.Mm), "Japanese rotated Kaku #2 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeKakuNumber3, new Unit(216d, UnitTypeEnum.Mm), new Unit(270d, UnitTypeEnum.Mm), "Japanese Kaku #3 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeKakuNumber3Rotated, new Unit(270d, UnitTypeEnum.Mm), new Unit(216d, UnitTypeEnum.Mm), "Japanese rotated Kaku #3 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeYouNumber4, new Unit(105d, UnitTypeEnum.Mm), new Unit(235d, UnitTypeEnum.Mm), "Japanese You #4 envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapaneseEnvelopeYouNumber4Rotated, new Unit(235d, UnitTypeEnum.Mm), new Unit(105d, UnitTypeEnum.Mm), "Japanese You #4 rotated envelope. Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.JapanesePostcard, new Unit(100d, UnitTypeEnum.Mm), new Unit(148d, UnitTypeEnum.Mm), "Japanese postcard (100 mm by 148 mm)."),
			new Paper(PaperKind.JapanesePostcardRotated, new Unit(148d, UnitTypeEnum.Mm), new Unit(100d, UnitTypeEnum.Mm), "Japanese rotated postcard (148 mm by 100 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Ledger, new Unit(17d, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Ledger paper (17 in. by 11 in.)."),
			new Paper(PaperKind.Legal, new Unit(8.5, UnitTypeEnum.Inch), new Unit(14d, UnitTypeEnum.Inch), "Legal paper (8.5 in. by 14 in.)."),
			new Paper(PaperKind.LegalExtra, new Unit(9.275, UnitTypeEnum.Inch), new Unit(15d, UnitTypeEnum.Inch), "Legal extra paper (9.275 in. by 15 in.). This value is specific to the PostScript driver and is used only by Linotronic printers in order to conserve paper."),
			new Paper(PaperKind.Letter, new Unit(8.5, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Letter paper (8.5 in. by 11 in.)."),
			new Paper(PaperKind.LetterExtra, new Unit(9.275, UnitTypeEnum.Inch), new Unit(12d, UnitTypeEnum.Inch), "Letter extra paper (9.275 in. by 12 in.). This value is specific to the PostScript driver and is used only by Linotronic printers in order to conserve paper."),
			new Paper(PaperKind.LetterExtraTransverse, new Unit(9.275, UnitTypeEnum.Inch), new Unit(12d, UnitTypeEnum.Inch), "Letter extra transverse paper (9.275 in. by 12 in.)."),
			new Paper(PaperKind.LetterPlus, new Unit(8.5, UnitTypeEnum.Inch), new Unit(12.69, UnitTypeEnum.Inch), "Letter plus paper (8.5 in. by 12.69 in.)."),
			new Paper(PaperKind.LetterRotated, new Unit(11d, UnitTypeEnum.Inch), new Unit(8.5, UnitTypeEnum.Inch), "Letter rotated paper (11 in. by 8.5 in.)."),
			new Paper(PaperKind.LetterSmall, new Unit(8.5, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Letter small paper (8.5 in. by 11 in.)."),
			new Paper(PaperKind.LetterTransverse, new Unit(8.275, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Letter transverse paper (8.275 in. by 11 in.)."),
			new Paper(PaperKind.MonarchEnvelope, new Unit(3.875, UnitTypeEnum.Inch), new Unit(7.5, UnitTypeEnum.Inch), "Monarch envelope (3.875 in. by 7.5 in.)."),
			new Paper(PaperKind.Note, new Unit(8.5, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Note paper (8.5 in. by 11 in.)."),
			new Paper(PaperKind.Number10Envelope, new Unit(4.125, UnitTypeEnum.Inch), new Unit(9.5, UnitTypeEnum.Inch), "#10 envelope (4.125 in. by 9.5 in.)."),
			new Paper(PaperKind.Number11Envelope, new Unit(4.5, UnitTypeEnum.Inch), new Unit(10.375, UnitTypeEnum.Inch), "#11 envelope (4.5 in. by 10.375 in.)."),
			new Paper(PaperKind.Number12Envelope, new Unit(4.75, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "#12 envelope (4.75 in. by 11 in.)."),
			new Paper(PaperKind.Number14Envelope, new Unit(5d, UnitTypeEnum.Inch), new Unit(11.5, UnitTypeEnum.Inch), "#14 envelope (5 in. by 11.5 in.)."),
			new Paper(PaperKind.Number9Envelope, new Unit(3.875, UnitTypeEnum.Inch), new Unit(8.875, UnitTypeEnum.Inch), "#9 envelope (3.875 in. by 8.875 in.)."),
			new Paper(PaperKind.PersonalEnvelope, new Unit(3.625, UnitTypeEnum.Inch), new Unit(6.5, UnitTypeEnum.Inch), "6 3/4 envelope (3.625 in. by 6.5 in.)."),
			new Paper(PaperKind.Prc16K, new Unit(146d, UnitTypeEnum.Mm), new Unit(215d, UnitTypeEnum.Mm), "People's Republic of China 16K paper (146 mm by 215 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Prc16KRotated, new Unit(146d, UnitTypeEnum.Mm), new Unit(215d, UnitTypeEnum.Mm), "People's Republic of China 16K rotated paper (146 mm by 215 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Prc32K, new Unit(97d, UnitTypeEnum.Mm), new Unit(151d, UnitTypeEnum.Mm), "People's Republic of China 32K paper (97 mm by 151 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Prc32KBig, new Unit(97d, UnitTypeEnum.Mm), new Unit(151d, UnitTypeEnum.Mm), "People's Republic of China 32K big paper (97 mm by 151 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Prc32KBigRotated, new Unit(97d, UnitTypeEnum.Mm), new Unit(151d, UnitTypeEnum.Mm), "People's Republic of China 32K big rotated paper (97 mm by 151 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Prc32KRotated, new Unit(97d, UnitTypeEnum.Mm), new Unit(151d, UnitTypeEnum.Mm), "People's Republic of China 32K rotated paper (97 mm by 151 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber1, new Unit(102d, UnitTypeEnum.Mm), new Unit(165d, UnitTypeEnum.Mm), "People's Republic of China #1 envelope (102 mm by 165 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber10, new Unit(324d, UnitTypeEnum.Mm), new Unit(458d, UnitTypeEnum.Mm), "People's Republic of China #10 envelope (324 mm by 458 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber10Rotated, new Unit(458d, UnitTypeEnum.Mm), new Unit(324d, UnitTypeEnum.Mm), "People's Republic of China #10 rotated envelope (458 mm by 324 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber1Rotated, new Unit(165d, UnitTypeEnum.Mm), new Unit(102d, UnitTypeEnum.Mm), "People's Republic of China #1 rotated envelope (165 mm by 102 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber2, new Unit(102d, UnitTypeEnum.Mm), new Unit(176d, UnitTypeEnum.Mm), "People's Republic of China #2 envelope (102 mm by 176 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber2Rotated, new Unit(176d, UnitTypeEnum.Mm), new Unit(102d, UnitTypeEnum.Mm), "People's Republic of China #2 rotated envelope (176 mm by 102 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber3, new Unit(125d, UnitTypeEnum.Mm), new Unit(176d, UnitTypeEnum.Mm), "People's Republic of China #3 envelope (125 mm by 176 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber3Rotated, new Unit(176d, UnitTypeEnum.Mm), new Unit(125d, UnitTypeEnum.Mm), "People's Republic of China #3 rotated envelope (176 mm by 125 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber4, new Unit(110d, UnitTypeEnum.Mm), new Unit(208d, UnitTypeEnum.Mm), "People's Republic of China #4 envelope (110 mm by 208 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber4Rotated, new Unit(208d, UnitTypeEnum.Mm), new Unit(110d, UnitTypeEnum.Mm), "People's Republic of China #4 rotated envelope (208 mm by 110 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber5, new Unit(110d, UnitTypeEnum.Mm), new Unit(220d, UnitTypeEnum.Mm), "People's Republic of China #5 envelope (110 mm by 220 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber5Rotated, new Unit(220d, UnitTypeEnum.Mm), new Unit(110d, UnitTypeEnum.Mm), "People's Republic of China Envelope #5 rotated envelope (220 mm by 110 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber6, new Unit(120d, UnitTypeEnum.Mm), new Unit(230d, UnitTypeEnum.Mm), "People's Republic of China #6 envelope (120 mm by 230 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber6Rotated, new Unit(230d, UnitTypeEnum.Mm), new Unit(120d, UnitTypeEnum.Mm), "People's Republic of China #6 rotated envelope (230 mm by 120 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber7, new Unit(160d, UnitTypeEnum.Mm), new Unit(230d, UnitTypeEnum.Mm), "People's Republic of China #7 envelope (160 mm by 230 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber7Rotated, new Unit(230d, UnitTypeEnum.Mm), new Unit(160d, UnitTypeEnum.Mm), "People's Republic of China #7 rotated envelope (230 mm by 160 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber8, new Unit(120d, UnitTypeEnum.Mm), new Unit(309d, UnitTypeEnum.Mm), "People's Republic of China #8 envelope (120 mm by 309 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber8Rotated, new Unit(309d, UnitTypeEnum.Mm), new Unit(120d, UnitTypeEnum.Mm), "People's Republic of China #8 rotated envelope (309 mm by 120 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber9, new Unit(229d, UnitTypeEnum.Mm), new Unit(324d, UnitTypeEnum.Mm), "People's Republic of China #9 envelope (229 mm by 324 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.PrcEnvelopeNumber9Rotated, new Unit(324d, UnitTypeEnum.Mm), new Unit(229d, UnitTypeEnum.Mm), "People's Republic of China #9 rotated envelope (324 mm by 229 mm). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Quarto, new Unit(215d, UnitTypeEnum.Mm), new Unit(275d, UnitTypeEnum.Mm), "Quarto paper (215 mm by 275 mm)."),
			new Paper(PaperKind.Standard10x11, new Unit(10d, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Standard paper (10 in. by 11 in.)."),
			new Paper(PaperKind.Standard10x14, new Unit(10d, UnitTypeEnum.Inch), new Unit(14d, UnitTypeEnum.Inch), "Standard paper (10 in. by 14 in.)."),
			new Paper(PaperKind.Standard11x17, new Unit(11d, UnitTypeEnum.Inch), new Unit(17d, UnitTypeEnum.Inch), "Standard paper (11 in. by 17 in.)."),
			new Paper(PaperKind.Standard12x11, new Unit(12d, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Standard paper (12 in. by 11 in.). Requires Windows 98, Windows NT 4.0, or later."),
			new Paper(PaperKind.Standard15x11, new Unit(15d, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Standard paper (15 in. by 11 in.)."),
			new Paper(PaperKind.Standard9x11, new Unit(9d, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "Standard paper (9 in. by 11 in.)."),
			new Paper(PaperKind.Statement, new Unit(5.5, UnitTypeEnum.Inch), new Unit(8.5, UnitTypeEnum.Inch), "Statement paper (5.5 in. by 8.5 in.)."),
			new Paper(PaperKind.Tabloid, new Unit(11d, UnitTypeEnum.Inch), new Unit(17d, UnitTypeEnum.Inch), "Tabloid paper (11 in. by 17 in.)."),
			new Paper(PaperKind.TabloidExtra, new Unit(11.69, UnitTypeEnum.Inch), new Unit(18d, UnitTypeEnum.Inch), "Tabloid extra paper (11.69 in. by 18 in.). This value is specific to the PostScript driver and is used only by Linotronic printers in order to conserve paper."),
			new Paper(PaperKind.USStandardFanfold, new Unit(14.875, UnitTypeEnum.Inch), new Unit(11d, UnitTypeEnum.Inch), "US standard fanfold (14.875 in. by 11 in.)."),
		};

		//
		// Class Paper
		//

		internal class Paper
		{
			/// <summary>
			/// One PaperSizes entry. Width and Height are stored as listed, so rotated kinds such
			/// as A4Rotated are wider than tall and match a portrait page of that shape in
			/// FindPaperSize.
			/// </summary>
			public PaperKind Kind;
			public Unit Width;
			public Unit Height;
			public string Description;

			public Paper(PaperKind kind, Unit width, Unit height, string description)
			{
				Kind = kind;
				Width = width;
				Height = height;
				Description = description;
			}

			/// <summary>
			/// Text in the form Kind: Width x Height, using Unit's own string form.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0}: {1} x {2}", Kind, Width, Height);
			}
		}

		//
		// Class PageSettingsTypeConverter
		//

		public class PageSettingsTypeConverter : ExpandableObjectConverter
		{
			/// <summary>
			/// Adds InstanceDescriptor as a target so designers can write an instance as a
			/// constructor call; other targets go to ExpandableObjectConverter.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
			{
				if (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, type);
			}

			/// <summary>
			/// Picks the constructor by kind: Custom goes to the flag-plus-six-strings constructor,
			/// because the kind constructors reject Custom; other kinds go to the flag, kind and
			/// orientation constructor, which rebuilds the size from the table. Lengths travel as
			/// their ToString text and are read back by the Unit string cast. If reflection finds
			/// no matching constructor, the base conversion runs.
			/// </summary>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
			{
				if (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				{
					C1PageSettings pageSettings = (C1PageSettings)value;
					if (pageSettings.PaperKind == PaperKind.Custom)
					{
						System.Reflection.ConstructorInfo constructInfo = typeof(C1PageSettings).GetConstructor(
							new Type[] {
                                typeof(bool),
								typeof(string),
								typeof(string),
								typeof(string),
								typeof(string),
								typeof(string),
								typeof(string) 
							});
						if (constructInfo != null)
						{
							return new InstanceDescriptor(constructInfo, new object[] { 
                                pageSettings.UsePrinterPaperSize,
								pageSettings.Width.ToString(),
								pageSettings.Height.ToString(),
								pageSettings.LeftMargin.ToString(),
								pageSettings.TopMargin.ToString(),
								pageSettings.RightMargin.ToString(),
								pageSettings.BottomMargin.ToString() });
						}
					}
					else
					{
						System.Reflection.ConstructorInfo constructInfo = typeof(C1PageSettings).GetConstructor(
							new Type[] {
                                typeof(bool),
								typeof(PaperKind),
								typeof(bool),
								typeof(string),
								typeof(string),
								typeof(string),
								typeof(string) 
							});
						if (constructInfo != null)
						{
							return new InstanceDescriptor(constructInfo, new object[] { 
                                pageSettings.UsePrinterPaperSize,
								pageSettings.PaperKind, 
								pageSettings.Landscape, 
								pageSettings.LeftMargin.ToString(),
								pageSettings.TopMargin.ToString(),
								pageSettings.RightMargin.ToString(),
								pageSettings.BottomMargin.ToString() });
						}
					}
				}
				return base.ConvertTo(context, culture, value, type);
			}
		}

		/// <summary>
		/// Returns page width, height, one margin for all sides, and their unit for the system
		/// default locale. The locale string is fetched once and cached in the static
		/// s_CurrentLocaleDefaultPaperSizeDescr for the rest of the process, so later locale
		/// changes are not seen.
		/// </summary>
		public static void GetCurrentLocaleDefaultPaperSize(out double width, out double height, out double margin, out UnitTypeEnum units)
		{
			if (s_CurrentLocaleDefaultPaperSizeDescr == null)
			{
				// Localization: Must be culture-independent!
				int len = Win32.GetLocaleInfo(Win32.LOCALE.LOCALE_SYSTEM_DEFAULT, c_LocaleIPaperSize, (string)null, 0);
				// A GetLocaleInfo call with a null buffer and zero size returns the needed length
				// including the terminator; more than one means a value exists, which is then read
				// into a buffer of that length and stripped of trailing NUL characters.
				if (len > 1)
				{
					string buffer = new string(' ', len);
					len = Win32.GetLocaleInfo(Win32.LOCALE.LOCALE_SYSTEM_DEFAULT, c_LocaleIPaperSize, buffer, len);
					s_CurrentLocaleDefaultPaperSizeDescr = buffer.TrimEnd('\0');
				}
				else
				{
					// Otherwise the country abbreviation is read the same way, so the cache can
					// hold either kind of string and the switch below accepts both.
					len = Win32.GetLocaleInfo(Win32.LOCALE.LOCALE_SYSTEM_DEFAULT, c_LocaleSAbbrevCtryName, (string)null, 0);
					string buffer = new string(' ', len);
					len = Win32.GetLocaleInfo(Win32.LOCALE.LOCALE_SYSTEM_DEFAULT, c_LocaleSAbbrevCtryName, buffer, len);
					s_CurrentLocaleDefaultPaperSizeDescr = buffer.TrimEnd('\0');
				}
			}

			// "1" or one of the listed abbreviations gives 8.5 by 11 inches with 1-inch margins,
			// "5" gives 8.5 by 14 inches, "8" gives 297 by 420 mm with 10 mm margins, and any
			// other value gives 210 by 297 mm with 10 mm margins.
			switch (s_CurrentLocaleDefaultPaperSizeDescr)
			{
				case "1":
				case "USA":
				case "US":
				case "CAN":
				case "CA":
					width = 8.5d;
					height = 11.0d;
					margin = 1.0d;
					units = UnitTypeEnum.Inch;
					return;
				case "5":
					width = 8.5d;
					height = 14.0d;
					margin = 1.0d;
					units = UnitTypeEnum.Inch;
					return;
				case "8":
					width = 297.0d;
					height = 420.0d;
					margin = 10.0d;
					units = UnitTypeEnum.Mm;
					return;
				default:
					width = 210.0d;
					height = 297.0d;
					margin = 10.0d;
					units = UnitTypeEnum.Mm;
					return;
			}
		}
	}
}
