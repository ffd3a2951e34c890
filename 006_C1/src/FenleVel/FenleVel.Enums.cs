using System;
using System.ComponentModel;
using System.Reflection;

namespace C1.FenleVel
{
	#region public enums

	public enum ImageAlignHorzEnum
	{
		Left,
		Center,
		Right,
	}

	public enum ImageAlignVertEnum
	{
		Top,
		Center,
		Bottom,
	}

	public enum MeasurementDeviceEnum
	{
		Printer,
		Screen,
		/// <summary>
		/// No measurement device has been initialized yet.
		/// </summary>
		None,
	}

	public enum OutputRangeTypeEnum
	{
		All,
		PageList,
		PageRange,
	}

	public enum PageDirectionEnum
	{
		Default,
		Vertical,
		Horizontal,
	}

	public enum PageJumpTypeEnum
	{
		First,
		Previous,
		Next,
		Last,
		Absolute,
		Relative,
	}

	public enum PageLayoutKindEnum
	{
		None,
		Default,
		FirstPage,
		LastPage,
		EvenPages,
		OddPages,
	}

	public enum PageNumberingChangeModeEnum
	{
		Set,
		Increment,
	}

	public enum PageScalingEnum
	{
		None,
		FitToPaper,
		ReduceToPaper,
	}

	/// <summary>
	/// Flag values combine per corner, so Top, Bottom, Left and Right are two-corner masks and All
	/// covers all four corners.
	/// </summary>
	[Flags]
	internal enum RectangleCornerFlags
	{
		None = 0,
		TopLeft = 1,
		TopRight = 2,
		BottomRight = 4,
		BottomLeft = 8,
		Top = TopLeft | TopRight,
		Bottom = BottomRight | BottomLeft,
		Left = TopLeft | BottomLeft,
		Right = TopRight | BottomRight,
		/// <summary>
		/// All is the union of Top and Bottom, which already includes every corner bit, so it
		/// equals 15.
		/// </summary>
		All = Top | Bottom,
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ReferenceEnum
	{
		Parent,
		Next,
		Prev,
		Self,
		Name,
		Page,
		Column,
		Id,
		PageIndex,
	}

	/// <summary>
	/// Flags enum: both refresh kinds can be requested together as 3, and NoRefresh must stay zero.
	/// </summary>
	[Flags]
	public enum RefreshModeEnum
	{
		NoRefresh = 0,
		RefreshDataBinding = 1,
		RefreshCalculatedValues = 2,
	}

	/// <summary>
	/// Flags enum with no zero member, so a default value of this type matches no named mode.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Flags]
	public enum ReresolvingModeEnum
	{
		SplitVert = 1,
		SplitHorz = 2,
	}

	/// <summary>
	/// Member names are kept unrenamed, so they can be persisted or looked up by name; renaming one
	/// changes what is stored.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal enum SectionTypeEnum
	{
		/// <summary>
		/// Undefined is -1 so that Detail starts at zero and the remaining sections keep
		/// consecutive values.
		/// </summary>
		Undefined = -1,
		Detail,
		Header,
		Footer,
		PageHeader,
		PageFooter,
		/// <summary>
		/// Group levels alternate header then footer, so level n's header is 2n+3 and its footer
		/// 2n+4, e.g. level 2 gives 7 and 8.
		/// </summary>
		GroupHeader1,
		GroupFooter1,
		GroupHeader2,
		GroupFooter2,
		GroupHeader3,
		GroupFooter3,
		GroupHeader4,
		GroupFooter4,
		/// <summary>
		/// A section that holds a top-level control of an imported report.
		/// </summary>
		TopLevelControl,
	}

	public enum SplitBehaviorEnum
	{
		Never,
		SplitIfNeeded,
		SplitIfLarge,
		SplitNewPage,
	}

	public enum StackingRulesEnum
	{
		BlockTopToBottom,
		BlockLeftToRight,
		InlineLeftToRight,
	}

	public enum StretchColumnEnum
	{
		Default,
		Yes,
		No,
		IfLastOnPage,
	}

	public enum StretchRowEnum
	{
		Default,
		Yes,
		No,
		IfLastOnPage,
	}

	/// <summary>
	/// Obsolete members alias the newer ones, so AllColumns equals 1 and LastColumnOnPage equals 2,
	/// and old stored values still parse.
	/// </summary>
	public enum StretchTableEnum
	{
		None = 0,
		AllVectors = 1,
		[Obsolete("Use AllVectors instead")]
		AllColumns = AllVectors,
		LastVectorOnPage = 2,
		[Obsolete("Use LastVectorOnPage instead")]
		LastColumnOnPage = LastVectorOnPage,
	}

	internal enum StretchVectorEnum
	{
		Default,
		Yes,
		No,
		IfLastOnPage,
	}

	public enum TabAlignmentEnum
	{
		Left,
		Center,
		Right,
	}

	/// <summary>
	/// Flags: All is Page plus Column, which is 3.
	/// </summary>
	[Flags]
	public enum TableFooterEnum
	{
		None = 0,
		Page = 1,
		Column = 2,
		All = Page | Column,
	}

	[Flags]
	public enum TableHeaderEnum
	{
		None = 0,
		Page = 1,
		Column = 2,
		All = Page | Column,
	}

	public enum TableSizingModeEnum
	{
		Default,
		Fixed,
		Auto,
	}

	public enum TagListInputParamsTypeEnum
	{
		ListBox,
		ComboBox,
	}

	public enum TextPositionEnum
	{
		Normal,
		Subscript,
		Superscript,
	}

	public enum ThreeStateEnum
	{
		Undefined,
		True,
		False,
	}

	/// <summary>
	/// Values are explicit and unordered, so code must not rely on declaration order or treat the
	/// values as a contiguous range.
	/// </summary>
	public enum UnicodeRangeEnum
	{
		AlphabeticPresentationForms = 62,
		ArabicPresentationFormsA = 63,
		ArabicPresentationFormsB = 67,
		Armenian = 10,
		Arrows = 37,
		BasicArabic = 13,
		BasicGeorgian = 26,
		BasicGreek = 7,
		BasicHebrew = 11,
		BasicLatin = 0,
		Bengali = 16,
		BlockElements = 44,
		Bopomofo = 151,
		BoxDrawing = 43,
		Braille = 82,
		CanadianAboriginalSyllabics = 77,
		Cherokee = 76,
		ChineseJapaneseAndKoreanSymbolsAndPunctuation = 48,
		CJKCompatibility = 55,
		CJKCompatibilityForms = 65,
		CJKCompatibilityIdeographs = 61,
		CJKMiscellaneous = 53,
		CJKRadicalsSupplement = 59,
		CJKUnifiedIdeographExtensionA = 103,
		CJKUnifiedIdeographs = 104,
		CombiningDiacriticalMarks = 6,
		CombiningDiacriticalMarksForSymbols = 34,
		CombiningHalfMarks = 64,
		ControlPictures = 40,
		CurrencySymbols = 33,
		Cyrillic = 9,
		Devanagari = 15,
		Dingbats = 47,
		EnclosedAlphanumerics = 42,
		EnclosedCJKLettersAndMonths = 54,
		Ethiopic = 75,
		ExtendedBopomofo = 152,
		GeneralPunctuation = 31,
		GeometricShapes = 45,
		GreekExtended = 30,
		Gujarati = 18,
		Gurmukhi = 17,
		HalfwidthAndFullwidthForms = 68,
		Hangul = 56,
		HangulCompatibilityJamo = 52,
		HangulJamo = 28,
		Hiragana = 49,
		IdeographicDescription = 102,
		IPAExtensions = 4,
		KangxiRadicals = 101,
		Kannada = 22,
		Katakana = 50,
		Khmer = 80,
		Lao = 25,
		Latin1Supplement = 1,
		LatinExtendedA = 2,
		LatinExtendedAdditional = 29,
		LatinExtendedB = 3,
		LetterLikeSymbols = 35,
		Malayalam = 23,
		MathematicalOperators = 38,
		MiscellaneousSymbols = 46,
		MiscellaneousTechnical = 39,
		Mongolian = 81,
		Myanmar = 74,
		NumberForms = 36,
		Ogham = 78,
		OpticalCharacterRecognition = 41,
		Oriya = 19,
		PrivateUseArea = 60,
		Runic = 79,
		Sinhala = 73,
		SmallFormVariants = 66,
		SpacingModifierLetters = 5,
		Specials = 69,
		SubscriptsAndSuperscripts = 32,
		Surrogates = 57,
		Syriac = 71,
		Tamil = 20,
		Telugu = 21,
		Thaana = 72,
		Thai = 24,
		Tibetan = 70,
		Yi = 83,
	}

	public enum UnitTypeEnum
	{
		Default,
		Document,
		Inch,
		Mm,
		Pica,
		Pixel,
		Point,
		Twip,
		InHs,
		Display,
		Cm,
		Em,
		Ex,
		LineSpacing,
	}

	public enum UserActionEnum
	{
		Click,
		MouseUp,
		MouseDown,
		MouseEnter,
		MouseLeave,
		Enter,
		Leave,
	}

	public enum VisibilityEnum
	{
		Visible,
		Hidden,
		Collapse,
	}

	#endregion

	#region layout and document enums

	/// <summary>
	/// Horizontal alignment of text and content.
	/// </summary>
	public enum AlignHorzEnum
	{
		Left,
		Center,
		Right,
		Justify,
	}

	/// <summary>
	/// Vertical alignment of text and content.
	/// </summary>
	public enum AlignVertEnum
	{
		Top,
		Center,
		Bottom,
		Justify,
	}

	/// <summary>
	/// Alignment of an object within a flow of objects (inline or block).
	/// </summary>
	public enum FlowAlignEnum
	{
		Default,
		Near,
		Center,
		Far,
	}

	/// <summary>
	/// How the borders of an object split across pages are drawn at the split.
	/// </summary>
	public enum BordersSplitMode
	{
		None,
		Keep,
		Square,
		Round,
	}

	/// <summary>
	/// Break that occurs before or after a render object.
	/// </summary>
	public enum BreakEnum
	{
		None,
		Line,
		Column,
		Page,
	}

	/// <summary>
	/// What happens to a table cell whose content is split across pages.
	/// </summary>
	public enum CellSplitBehaviorEnum
	{
		Default,
		Split,
		Grow,
		Copy,
		Cut,
	}

	/// <summary>
	/// Preference for a page break between objects.
	/// </summary>
	public enum PageBreakBehaviorEnum
	{
		Default,
		NoBreak,
		PreferredBreak,
		MustBreak,
	}

	/// <summary>
	/// What the document is busy with.
	/// </summary>
	public enum BusyStateEnum
	{
		Ready,
		Generating,
		Loading,
		Saving,
	}

	/// <summary>
	/// File format of a saved document.
	/// </summary>
	public enum C1DocumentFormatEnum
	{
		/// <summary>The XML format (.c1d).</summary>
		C1d,
		/// <summary>The packaged (zipped) format (.c1dx).</summary>
		C1dx,
	}

	/// <summary>
	/// How the content of the document was created.
	/// </summary>
	public enum DocumentCreationMode
	{
		Unknown,
		/// <summary>By a call of Generate on the object tree.</summary>
		Generate,
		/// <summary>Between StartDoc and EndDoc.</summary>
		StartEndDoc,
	}

	/// <summary>
	/// Flags that control how a fragment is drawn.
	/// </summary>
	[Flags]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum DrawingFlagsEnum
	{
		UseGdiDrawing = 0x01,
		OwnsChildDrawing = 0x02,
		BeginHyperlink = 0x04,
		SetClipping = 0x08,
		ContentIsEmpty = 0x10,
		UseRenderTextFragmentBounds = 0x20,
	}

	/// <summary>
	/// Kind of a problem found while the document is generated.
	/// </summary>
	public enum GenerateErrorEnum
	{
		None,
		ResolvingDimension,
		CyclicReference,
		AutoSizeNotSupported,
		AutoWidthNotSupproted,
		AutoHeightNotSupproted,
		DataBinding,
		Scripting,
		LayoutChange,
		ImportTalleRen,
	}

	/// <summary>
	/// Hyphenation of words.
	/// </summary>
	public enum HyphenationModeEnum
	{
		None,
	}

	/// <summary>
	/// How fonts are stored with the document and embedded into exports.
	/// </summary>
	public enum FontHandling
	{
		/// <summary>Fonts are not collected.</summary>
		None,
		/// <summary>The fonts of the document's styles are collected.</summary>
		BuildDocumentFonts,
		/// <summary>Only the fonts actually used in the document are collected.</summary>
		BuildActualDocumentFonts,
		/// <summary>The fonts of the document's styles are embedded.</summary>
		EmbedFonts,
		/// <summary>Only the fonts actually used in the document are embedded.</summary>
		EmbedActualFonts,
	}

	/// <summary>
	/// Kind of a change of an EventCollection.
	/// </summary>
	public enum EventCollectionChangeTypeEnum
	{
		InsertItem,
		DeleteItem,
		SetItem,
		Reset,
	}

	/// <summary>
	/// What created a metafile.
	/// </summary>
	public enum C1MetafileCreator
	{
		Unknown,
		C1PrintDocument,
	}

	/// <summary>
	/// State of a hyperlink, selecting its display attributes.
	/// </summary>
	public enum C1HyperlinkStateEnum
	{
		Normal,
		Visited,
		Hover,
		Active,
	}

	/// <summary>
	/// State of an input control, as flags.
	/// </summary>
	[Flags]
	public enum ControlStateEnum
	{
		Normal = 0x000,
		Hot = 0x001,
		Pushed = 0x002,
		Disabled = 0x004,
		Focused = 0x008,
		Default = 0x010,
		Checked = 0x020,
		Unchecked = 0x040,
		Indeterminate = 0x080,
		ReadOnly = 0x100,
	}

	/// <summary>
	/// Look of the input controls of a document, one per painter.
	/// </summary>
	public enum FormsStyleEnum
	{
		Acrobat,
		Standard,
		WinXp,
		InfoPath,
	}

	/// <summary>
	/// What Tab does in the last input control of a document.
	/// </summary>
	public enum FormsKeyActionTabEnum
	{
		MoveAccrossDocOut,
	}

	/// <summary>
	/// What Enter does in an input control.
	/// </summary>
	public enum FormsKeyActionEnterEnum
	{
		None,
	}

	/// <summary>
	/// Dimension of a referenced object, as given in a length reference ("parent.width").
	/// </summary>
	public enum DimensionEnum
	{
		Default,
		Left,
		Top,
		Right,
		Bottom,
		Width,
		Height,
	}

	/// <summary>
	/// The fields of DocumentInfo, as flags: the fields an export format can store.
	/// </summary>
	[Flags]
	public enum DocumentInfoFields
	{
		None = 0,
		Title = 0x0001,
		Author = 0x0002,
		Operator = 0x0004,
		CreationTime = 0x0008,
		RevisionTime = 0x0010,
		Subject = 0x0020,
		Producer = 0x0040,
		Creator = 0x0080,
		Company = 0x0100,
		Keywords = 0x0200,
		Manager = 0x0400,
		Comment = 0x0800,
		All = Title | Author | Operator | CreationTime | RevisionTime | Subject | Producer | Creator |
			Company | Keywords | Manager | Comment,
	}

	/// <summary>
	/// A resolved dimension of a fragment: its position and size, the position relative to the
	/// parent, the extent of the children, the spacing, border, padding and corner radii, and the
	/// auto size. The values are bit flags, so a set of dimensions is reset in one call.
	/// </summary>
	[Flags]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum RefDim
	{
		None = 0,
		Left = 1 << 0,
		Top = 1 << 1,
		Right = 1 << 2,
		Bottom = 1 << 3,
		Width = 1 << 4,
		Height = 1 << 5,
		RelLeft = 1 << 6,
		RelTop = 1 << 7,
		RelRight = 1 << 8,
		RelBottom = 1 << 9,
		ChildRight = 1 << 10,
		ChildBottom = 1 << 11,
		SpacingLeft = 1 << 16,
		SpacingTop = 1 << 17,
		SpacingRight = 1 << 18,
		SpacingBottom = 1 << 19,
		BorderLeft = 1 << 12,
		BorderTop = 1 << 13,
		BorderRight = 1 << 14,
		BorderBottom = 1 << 15,
		PaddingLeft = 1 << 24,
		PaddingTop = 1 << 25,
		PaddingRight = 1 << 26,
		PaddingBottom = 1 << 27,
		RadiusX = 1 << 22,
		RadiusY = 1 << 23,
		AutoWidth = 1 << 20,
		AutoHeight = 1 << 21,
	}

	#endregion
}
