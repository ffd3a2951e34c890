using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Media;
using System.Reflection;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Serialization;
using C1.FenleVel.Export;
using C1.FenleVel.Export.Xps;
using C1.FenleVel.Scripting;
using C1.Util.Win;

using System.Collections.Generic;
using System.Windows;
using Reflection = System.Reflection;
using Xml = System.Xml;
using Expression = C1.FenleVel.DataBinding.Expression;


namespace C1.FenleVel
{
	/// <summary>
	/// Provides client access to VelteNor C1PrintDocument.
 	/// Represents a document that can be previewed, printed or exported to an external format.
	/// </summary>
	[C1.FenleVel.Localization.C1Description(typeof(Strings), "C1PrintDocument",
	"VelteNor Document. Represents a document that can be previewed, printed or exported to an external format.")]
	[System.ComponentModel.LicenseProvider]
	[C1.FenleVel.Serialization.C1OpenXmlSerialization("/document/document.xml")]
	[System.ComponentModel.Designer(typeof(C1.FenleVel.Design.C1PrintDocumentDesigner))]
	[ToolboxBitmap(typeof(C1PrintDocument), "C1PrintDocument.png")]
	public class C1PrintDocument : Component, IStyleOwner, ICollectionOwner, IDocumentLocation,
	C1.FenleVel.Serialization.IC1FormatVersionProvider, C1.FenleVel.Serialization.IC1SerializableObject, IScriptContext
	{
		#region constants
		/// <summary>
		/// Document format version written with saved documents; the static constructor combines it
		/// with c_AssemblyVersion into s_FormatVersion.
		/// </summary>
		internal const string c_DocumentVersion = "2.5";
		/// <summary>
		/// Must equal the version of the loaded assembly. The static constructor compares it with
		/// AssemblyVersion and throws when they differ, which makes type initialization fail.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public const string c_AssemblyVersion = "3.6.20093.53207";
		#endregion constants

		/// <summary>
		/// Bit masks for the _flags field, read and written through GetFlag and SetFlag. Each
		/// boolean option such as ThrowExceptionOnError or DoEvents maps to one bit, and
		/// SetPropertiesToDefault leaves only c_flgReflowable set.
		/// </summary>
		internal const int c_flgThrowExceptionOnError = 0x00000001;
		internal const int c_flgAllowNonReflowableDocs = 0x00000002;
		internal const int c_flgReflowable = 0x00000004;
		internal const int c_flgDisableUserReflow = 0x00000010;
		internal const int c_flgClipPage = 0x00000020;
		internal const int c_flgDoEvents = 0x00000040;
		internal const int c_flgUseGdiPlusTextRendering = 0x00000080;
		internal const int c_flgAddWarningsWhenErrorInScript = 0x00000100;
		internal const int c_flgShowTagsInputDialog = 0x00000200;


		/// <summary>
		/// Default tag delimiters. The ShouldSerializeTag methods write a delimiter only when it
		/// differs from these.
		/// </summary>
		internal const string c_DefTagOpenParen = "[";
		internal const string c_DefTagCloseParen = "]";
		internal const string c_DefTagEscapeString = "\\";
		internal const EmfType c_DefEmfType = System.Drawing.Imaging.EmfType.EmfPlusOnly;
		internal const StackingRulesEnum c_DefStacking = StackingRulesEnum.BlockTopToBottom;
		internal const UnitTypeEnum c_DefDefaultUnit = UnitTypeEnum.Inch;
		internal const UnitTypeEnum c_DefResolvedUnit = UnitTypeEnum.Document;
		/// <summary>
		/// -1 means no page limit; see MaxPages and the checks in Generate and AddPage.
		/// </summary>
		internal const int c_DefMaxPages = -1;
		internal const FontHandling c_DefFontHandling = C1.FenleVel.FontHandling.None;
		internal const FormsKeyActionEnterEnum c_DefFormsKeyActionEnter = FormsKeyActionEnterEnum.None;
		internal const FormsKeyActionTabEnum c_DefFormsKeyActionTab = FormsKeyActionTabEnum.MoveAccrossDocOut;
		internal const FormsStyleEnum c_DefFormsStyle = FormsStyleEnum.Acrobat;
		/// <summary>
		/// Smallest change in completion fraction between two progress reports from
		/// GenerateProgressEvent. This gives at most about one report per 0.9 percent, plus the
		/// report when the count reaches its maximum.
		/// </summary>
		internal const double c_ProgressStep = 0.009;
		/// <summary>
		/// Keys under which the warning forms remember that a warning was turned off.
		/// </summary>
		internal const string c_RegKeyDisableNoPrintersWarning = @"Software\VelteNor\C1PrintDocument\DisableNoPrintersWarning";
		internal const string c_RegKeyDisableDuplicateFontNameWarning = @"Software\VelteNor\C1PrintDocument\DisableDuplicateFontWarning";
		/// <summary>
		/// Border widths below this many device pixels are not drawn; see GetDrawBorderWidth.
		/// </summary>
		internal const double c_MinVisibleBorderWidth = 0.1;
		/// <summary>
		/// AddWarning stops storing warnings once the collection holds this many, but it still
		/// throws when ThrowExceptionOnError is set.
		/// </summary>
		internal const int c_MaxWarningCount = 100;

		#region static fields
		/// <summary>
		/// Built once by the static constructor from c_DocumentVersion and c_AssemblyVersion.
		/// </summary>
		static private C1.FenleVel.Serialization.C1FormatVersion s_FormatVersion;
		/// <summary>
		/// Page-count thresholds that OnPageAdded uses as a moving progress maximum in
		/// StartDoc/EndDoc mode, where the final page count is unknown.
		/// </summary>
		static private int[] s_VirtualProgressSteps = new int[]{10, 100, 300, 500, 1000, 2000, 5000, 10000, 100000};
		/// <summary>
		/// Object types the serializer counts toward progress; they match the items
		/// CreateSerializer adds to ProgressMax.
		/// </summary>
		static private Type[] s_SerializeProgressTypes = new Type[]{typeof(RenderObject), typeof(RenderFragment), typeof(C1Page)};
		/// <summary>
		/// Type-to-name table that CreateSerializerStatic registers into every serializer.
		/// </summary>
		static private Alias[] s_Aliases;
		/// <summary>
		/// Measurement device state shared by every document in the process. s_MeasurementGraphics
		/// also marks initialization: the static accessors call InitMeasurementDevice while it is
		/// null.
		/// </summary>
		static private string s_MeasurementPrinterName;
		static private MeasurementDeviceEnum s_MeasurementDevice = MeasurementDeviceEnum.Printer;
		static private Graphics s_MeasurementGraphics;
		static private IntPtr s_MeasurementDc;
		static private float s_MeasurementDpi;
		/// <summary>
		/// True until a device is first chosen or a measurement property is set. While it is true,
		/// InitMeasurementDevice only selects the best printer, and only that first selection may
		/// show the no-printers warning.
		/// </summary>
		static private bool s_MeasurementFirst = true;
		/// <summary>
		/// Lets UpdatePrinterPaperSize ask the default printer for the paper size; when false, the
		/// locale default is used instead.
		/// </summary>
		static private bool s_UsePrinterForDefaultPageSettings = true;
		/// <summary>
		/// Captured once, so IsUserInteractive does not query Environment each time.
		/// </summary>
		static private bool s_isUserInteractive;
		#endregion static fields

		#region static constructor
		static C1PrintDocument()
		{
			// The names given here identify types in serialized documents. CreateSerializerStatic
			// registers each pair with every serializer, so renaming an entry changes what Save
			// writes and what Load looks for.
			System.Collections.Generic.List<Alias> aliases = new List<Alias>();
			aliases.Add(new Alias(typeof(C1PrintDocument), "C1PrintDocument"));
			aliases.Add(new Alias(typeof(SystemInfo), "SystemInfo"));
			aliases.Add(new Alias(typeof(DocumentInfo), "DocumentInfo"));
			aliases.Add(new Alias(typeof(PageLayout), "PageLayout"));
			aliases.Add(new Alias(typeof(C1PageSettings), "PageSettings"));
			// Some aliases differ from the type names, such as ColDef, Col, Page and Range. The
			// serializer uses the alias, not the type name.
			aliases.Add(new Alias(typeof(PageColumnDef), "ColDef"));
			aliases.Add(new Alias(typeof(Style), "Style"));
			aliases.Add(new Alias(typeof(Tag), "Tag"));
			aliases.Add(new Alias(typeof(UnitPoint), "UnitPoint"));
			aliases.Add(new Alias(typeof(TabPosition), "TabPosition"));
			aliases.Add(new Alias(typeof(RenderEmpty), "RenderEmpty"));
			aliases.Add(new Alias(typeof(RenderImage), "RenderImage"));
			aliases.Add(new Alias(typeof(RenderArea), "RenderArea"));
			aliases.Add(new Alias(typeof(RenderText), "RenderText"));
			aliases.Add(new Alias(typeof(RenderParagraph), "RenderParagraph"));
			aliases.Add(new Alias(typeof(RenderTable), "RenderTable"));
			aliases.Add(new Alias(typeof(RenderRichText), "RenderRichText"));
			aliases.Add(new Alias(typeof(RenderLine), "RenderLine"));
			aliases.Add(new Alias(typeof(RenderPolygon), "RenderPolygon"));
			aliases.Add(new Alias(typeof(RenderRectangle), "RenderRectangle"));
			aliases.Add(new Alias(typeof(RenderEllipse), "RenderEllipse"));
			aliases.Add(new Alias(typeof(RenderArc), "RenderArc"));
			aliases.Add(new Alias(typeof(RenderPie), "RenderPie"));
			aliases.Add(new Alias(typeof(RenderRoundRectangle), "RenderRoundRectangle"));
			aliases.Add(new Alias(typeof(RenderGraphics), "RenderGraphics"));
			aliases.Add(new Alias(typeof(RenderToc), "RenderToc"));
			aliases.Add(new Alias(typeof(RenderTocItem), "RenderTocItem"));
			aliases.Add(new Alias(typeof(ParagraphText), "ParagraphText"));
			aliases.Add(new Alias(typeof(ParagraphImage), "ParagraphImage"));
			aliases.Add(new Alias(typeof(RenderInputButton), "RenderInputButton"));
			aliases.Add(new Alias(typeof(RenderInputCheckBox), "RenderInputCheckBox"));
			aliases.Add(new Alias(typeof(RenderInputRadioButton), "RenderInputRadioButton"));
			aliases.Add(new Alias(typeof(RenderInputText), "RenderInputText"));
			aliases.Add(new Alias(typeof(RenderInputComboBox), "RenderInputComboBox"));
			aliases.Add(new Alias(typeof(RenderInputFragment), "RenderInputFragment"));
			aliases.Add(new Alias(typeof(ActionHandlerLink), "ActionHandlerLink"));
			aliases.Add(new Alias(typeof(ActionHandlerFileOpen), "ActionHandlerFileOpen"));
			aliases.Add(new Alias(typeof(ActionHandlerFileSave), "ActionHandlerFileSave"));
			aliases.Add(new Alias(typeof(ActionHandlerHistoryNext), "ActionHandlerHistoryNext"));
			aliases.Add(new Alias(typeof(ActionHandlerHistoryPrev), "ActionHandlerHistoryPrev"));
			aliases.Add(new Alias(typeof(ActionHandlerPageSetup), "ActionHandlerPageSetup"));
			aliases.Add(new Alias(typeof(ActionHandlerPageView), "ActionHandlerPageView"));
			aliases.Add(new Alias(typeof(ActionHandlerPrint), "ActionHandlerPrint"));
			aliases.Add(new Alias(typeof(ActionHandlerReflow), "ActionHandlerReflow"));
			aliases.Add(new Alias(typeof(InputAction), "InputAction"));
			aliases.Add(new Alias(typeof(RenderInputComboBoxItem), "RenderInputComboBoxItem"));
			aliases.Add(new Alias(typeof(TableCol), "TableCol"));
			aliases.Add(new Alias(typeof(TableRow), "TableRow"));
			aliases.Add(new Alias(typeof(TableVectorGroup), "TableVectorGroup"));
			aliases.Add(new Alias(typeof(TableCell), "TableCell"));
			aliases.Add(new Alias(typeof(UserCellGroup), "UserCellGroup"));
			aliases.Add(new Alias(typeof(UsageInfo), "UsageInfo"));
			aliases.Add(new Alias(typeof(PageColumn), "Col"));
			aliases.Add(new Alias(typeof(C1Page), "Page"));
			aliases.Add(new Alias(typeof(PointD), "PointD"));
			aliases.Add(new Alias(typeof(RenderImageFragment), "RenderImageFragment"));
			aliases.Add(new Alias(typeof(RenderAreaFragment), "RenderAreaFragment"));
			aliases.Add(new Alias(typeof(RenderTextFragment), "RenderTextFragment"));
			aliases.Add(new Alias(typeof(RenderParagraphFragment), "RenderParagraphFragment"));
			aliases.Add(new Alias(typeof(RenderTableFragment), "RenderTableFragment"));
			aliases.Add(new Alias(typeof(RenderRichTextFragment), "RenderRichTextFragment"));
			aliases.Add(new Alias(typeof(RenderGraphicsFragment), "RenderGraphicsFragment"));
			aliases.Add(new Alias(typeof(RenderLineFragment), "RenderLineFragment"));
			aliases.Add(new Alias(typeof(RenderRectangleFragment), "RenderRectangleFragment"));
			aliases.Add(new Alias(typeof(RenderRoundRectangleFragment), "RenderRoundRectangleFragment"));
			aliases.Add(new Alias(typeof(RenderC1Printable), "RenderC1Printable"));
			aliases.Add(new Alias(typeof(RenderC1PrintableFragment), "RenderC1PrintableFragment"));
			aliases.Add(new Alias(typeof(RenderEmptyFragment), "RenderEmptyFragment"));
			aliases.Add(new Alias(typeof(RenderTocItemFragment), "RenderTocItemFragment"));
			aliases.Add(new Alias(typeof(DataSource), "DataSource"));
			aliases.Add(new Alias(typeof(DataSet), "DataSet"));
			aliases.Add(new Alias(typeof(Expression), "Expression"));
			aliases.Add(new Alias(typeof(SortExpression), "SortExpression"));
			aliases.Add(new Alias(typeof(Field), "Field"));
			aliases.Add(new Alias(typeof(QueryParameter), "QueryParameter"));
			aliases.Add(new Alias(typeof(DataSetField), "DataSetField"));
			aliases.Add(new Alias(typeof(Aggregate), "Aggregate"));
			aliases.Add(new Alias(typeof(RenderField), "RenderField"));
			aliases.Add(new Alias(typeof(RenderSection), "RenderSection"));
			aliases.Add(new Alias(typeof(RenderFieldFragment), "RenderFieldFragment"));
			aliases.Add(new Alias(typeof(RenderSectionFragment), "RenderSectionFragment"));
			aliases.Add(new Alias(typeof(RenderBarCode), "RenderBarCode"));
			aliases.Add(new Alias(typeof(RenderBarCodeFragment), "RenderBarCodeFragment"));
			aliases.Add(new Alias(typeof(DocumentFont), "DocumentFont"));
			aliases.Add(new Alias(typeof(DocumentFontCollection), "DocumentFontCollection"));
			aliases.Add(new Alias(typeof(LayoutChangeNewPage), "LayoutChangeNewPage"));
			aliases.Add(new Alias(typeof(LayoutChangeNewColumn), "LayoutChangeNewColumn"));
			aliases.Add(new Alias(typeof(LayoutChangeNewLine), "LayoutChangeNewLine"));
			aliases.Add(new Alias(typeof(LayoutChangeNoBreak), "LayoutChangeNoBreak"));
			aliases.Add(new Alias(typeof(OutlineNode), "OutlineNode"));
			aliases.Add(new Alias(typeof(DictionaryIcon), "DictionaryIcon"));
			aliases.Add(new Alias(typeof(DictionaryImage), "DictionaryImage"));
			aliases.Add(new Alias(typeof(C1Anchor), "C1Anchor"));
			aliases.Add(new Alias(typeof(C1AnchorText), "C1AnchorText"));
			aliases.Add(new Alias(typeof(C1Hyperlink), "C1Hyperlink"));
			aliases.Add(new Alias(typeof(C1HyperlinkTextAttrs), "C1HyperlinkTextAttrs"));
			aliases.Add(new Alias(typeof(C1LinkTargetUser), "C1LinkTargetUser"));
			aliases.Add(new Alias(typeof(C1LinkTargetAnchor), "C1LinkTargetAnchor"));
			aliases.Add(new Alias(typeof(C1LinkTargetExternalAnchor), "C1LinkTargetExternalAnchor"));
			aliases.Add(new Alias(typeof(C1LinkTargetFile), "C1LinkTargetFile"));
			aliases.Add(new Alias(typeof(C1LinkTargetPage), "C1LinkTargetPage"));
			aliases.Add(new Alias(typeof(C1LinkTargetDocumentLocation), "C1LinkTargetDocumentLocation"));
			aliases.Add(new Alias(typeof(EmbeddedFont), "EmbeddedFont"));
			aliases.Add(new Alias(typeof(EmbeddedFontCollection), "EmbeddedFontCollection"));
			aliases.Add(new Alias(typeof(C1FontSubSet.CodeRange), "Range"));
            aliases.Add(new Alias(typeof(TagListInputParams), "TagListInputParams"));
            aliases.Add(new Alias(typeof(TagBoolInputParams), "TagBoolInputParams"));
            aliases.Add(new Alias(typeof(TagDateTimeInputParams), "TagDateTimeInputParams"));
            aliases.Add(new Alias(typeof(TagNumericInputParams), "TagNumericInputParams"));
            aliases.Add(new Alias(typeof(TagStringInputParams), "TagStringInputParams"));
            aliases.Add(new Alias(typeof(TagListInputParamsItem), "TagListInputParamsItem"));
			aliases.Add(new Alias(typeof(RenderIndex), "RenderIndex"));
			aliases.Add(new Alias(typeof(IndexEntry), "IndexEntry"));
			aliases.Add(new Alias(typeof(IndexEntryOccurrence), "IndexEntryOccurrence"));
			aliases.Add(new Alias(typeof(IndexEntryCollection), "IndexEntryCollection"));
			aliases.Add(new Alias(typeof(RenderVerticalText), "RenderVerticalText"));
			aliases.Add(new Alias(typeof(RenderVerticalParagraph), "RenderVerticalParagraph"));
			aliases.Add(new Alias(typeof(RenderVerticalTextFragment), "RenderVerticalTextFragment"));
			aliases.Add(new Alias(typeof(RenderVerticalParagraphFragment), "RenderVerticalParagraphFragment"));
			s_Aliases = aliases.ToArray();

			// Read once when the type is initialized; later changes in the environment are not
			// seen.
			s_isUserInteractive = Environment.UserInteractive;

			// Throws when the constant differs from the version of the assembly that defines this
			// class, so s_FormatVersion never records a different assembly version.
			if (c_AssemblyVersion != AssemblyVersion)
				throw new Exception("Client AssemblyVersion does not equal real assembly version, please set C1PrintDocument.c_AssemblyVersion constant as AssemblyVersion of C1.FenleVel.2.dll");

			s_FormatVersion = new C1.FenleVel.Serialization.C1FormatVersion(c_DocumentVersion, c_AssemblyVersion);
			// The XmlSerializer for C1MetafileInfo is created once here and shared.
			C1MetafileInfo.s_serializer = new System.Xml.Serialization.XmlSerializer(typeof(C1MetafileInfo));
			}
		#endregion static constructor

		#region constructors
		/// <summary>
		/// Initialize a new instance of the C1PrintDocument and initiazlies measurement characteristics.
		/// </summary>
		public C1PrintDocument()
		{
			// Validates the license for this type. When the provider reports no license, the
			// notice overlay is added during generation. InitDocument then builds all member
			// objects.
			C1.WPF.TalleRen.ProviderInfoWPF.Validate(typeof(C1PrintDocument), this);
			_addNagWatermark = !C1.WPF.TalleRen.ProviderInfoWPF.IsLicensed;
			InitDocument();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PrintDocument(string info)
		{
			// This variant validates against the calling assembly with the supplied info string,
			// keeps the string for GetRuntimeSupportInfo, and shows the notice when the returned
			// license info asks for it.
			C1.Util.Licensing.LicenseInfo licenseInfo = C1.Util.Licensing.ProviderInfo.Validate(typeof(C1PrintDocument), this, Assembly.GetCallingAssembly(), info);
			_addNagWatermark = licenseInfo.ShouldNag;
			_runTimeSupportInfo = info;
			InitDocument();
		}
		#endregion constructors

		#region public serialization properties
		/// <summary>
		/// Set only while Save runs, so system details are written with the document; it is reset
		/// to null afterwards.
		/// </summary>
		[System.Xml.Serialization.XmlElement("SystemInfo")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		private SystemInfo _systemInfo;

		DocumentBody _body;

		OutlineNodeCollection _outlines;

		Dictionary _dictionary;

		DocumentInfo _documentInfo;

		DocumentPageLayouts _pageLayouts;

		StackingRulesEnum _stacking;

		/// <summary>
		/// Unit used for lengths whose unit is Default.
		/// </summary>
		UnitTypeEnum _defaultUnit;

		/// <summary>
		/// Unit in which all resolved sizes and coordinates are stored. Changing it through
		/// SetResolvedUnit also updates the comparison precision of _fc.
		/// </summary>
		UnitTypeEnum _resolvedUnit;

		TagCollection _tags;

		FontHandling _fontHandling;

		EmbeddedFontCollection _embeddedFonts;

		Style _style;

		string _tagOpenParen;

		/// <summary>
		/// Holds the closing tag delimiter exposed as TagCloseParen.
		/// </summary>
		string _tagCloseParent;

		string _tagEscapeString;
		EmfType _emfType;

		/// <summary>
		/// Bit set of the c_flg options.
		/// </summary>
		int _flags;

		/// <summary>
		/// Whether the last generation ran through Generate or through StartDoc/EndDoc.
		/// IsStartEndDocMode reads it to permit the RenderBlock and RenderDirect calls.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("CreationMode")]
		[DefaultValue(DocumentCreationMode.Unknown)]
		private DocumentCreationMode _creationMode;

		/// <summary>
		/// Changed only through SetBusyState, which raises BusyStateChanged; IsGenerating and the
		/// Check guards read it.
		/// </summary>
		BusyStateEnum _busyState;

		FormsKeyActionTabEnum _formsKeyActionTab;

		FormsKeyActionEnterEnum _formsKeyActionEnter;

		FormsStyleEnum _formsStyle;

		/// <summary>
		/// Holds the dialog Type itself; TagsInputDialogClassName converts it to and from its full
		/// name.
		/// </summary>
		Type _tagsInputDialogClassName;

		private LongOperationEventHandler _longOperation;
		private EventHandler _busyStateChanged;
		private EventHandler _resolvedUnitChanged;
		private EventHandler _defaultUnitChanged;
		private UsageInfo _usageInfo;
		/// <summary>
		/// Floating-point comparer whose precision follows the resolved unit; layout code compares
		/// through FC.EQ and FC.GEQ.
		/// </summary>
		private Utils.FC _fc;
		private DocumentHeader _header;
		private DocumentFooter _footer;
		private DocumentOverlay _overlay;
		private DocumentWatermark _waterMark;
		/// <summary>
		/// Set when a LongOperation handler asks to stop or when Cancel is set to true.
		/// GenerationStopped reports it together with _maxPossiblePages.
		/// </summary>
		private bool _cancel;
		/// <summary>
		/// Set by AddPage when MaxPages pages already exist and another page is requested.
		/// </summary>
		private bool _maxPossiblePages;
		/// <summary>
		/// Layout for the page being added, rebuilt by RebuildCurrentPageLayout.
		/// _savedCurrentPageLayout is its copy from the last rebuild and is used to detect edits
		/// made since then.
		/// </summary>
		private PageLayout _currentPageLayout;
		private PageLayout _savedCurrentPageLayout;
		/// <summary>
		/// Layout from NewPage and from PageConfigure results. It is mixed into every later page
		/// layout until ClearTemporaryInfo clears it.
		/// </summary>
		private PageLayout _userPageLayout;
		/// <summary>
		/// Layout contributed by render objects being generated. Copies saved under a key are kept
		/// in _renderObjectPageLayoutsStack for RestoreRenderObjectPageLayout.
		/// </summary>
		private PageLayout _renderObjectPageLayout;
		private Hashtable _renderObjectPageLayoutsStack;
		/// <summary>
		/// True while ProcessLastPageLayout runs, so RebuildCurrentPageLayout uses the LastPage
		/// pattern.
		/// </summary>
		private bool _processLastPageLayout;
		/// <summary>
		/// Most recent page whose PageAdded event has not been raised yet. The event fires when the
		/// next page starts or when generation ends.
		/// </summary>
		private C1Page _lastAddedPage;
		/// <summary>
		/// Header, footer, watermark and overlay objects of the page layouts that pages used, kept
		/// so they are serialized with the pages. AdditionalObjects creates the list when first
		/// needed.
		/// </summary>
		private ArrayList _additionalObjects;
		private C1PageCollection _pages;
		private WarningCollection _warnings;
		private SystemTagCollection _systemTags;
		private DocumentFontCollection _documentFonts;
		/// <summary>
		/// Index of the first page of the current page-numbering run; see ChangePageNumbering and
		/// UpdatePageCount.
		/// </summary>
		private int _resetPageIndex;
		/// <summary>
		/// Number given to the last added page; AddPage increments it before creating a page.
		/// </summary>
		private int _curPageNo;
		/// <summary>
		/// Set only while AddPage configures a new page, so CurrentPage returns that page to
		/// PageConfigure handlers and to scripts.
		/// </summary>
		private C1Page _currentPage;
		/// <summary>
		/// Progress counters. _progressCur counts placed fragments and _progressMax the estimated
		/// total; _progressObjs holds fragment estimates for objects that are still being split.
		/// </summary>
		private int _progressMax;
		private int _progressCur;
		private ProgressObjectInfoCollection _progressObjs;
		/// <summary>
		/// Completion fraction of the last reported progress event.
		/// </summary>
		private double _progressPriorComplete;
		private ScriptingOptions _scriptingOptions;
		private CompatibilityOptions _compatibilityOptions;
		private C1DataSchema _dataSchema;
		/// <summary>
		/// Paper size from the printer or the locale, in resolved units, filled by
		/// UpdatePrinterPaperSize when generation starts.
		/// </summary>
		private double _printerPaperWidth;
		private double _printerPaperHeight;
		private ScriptEngineBase _scriptEngine;
		private EventHandler _documentStarting;
		private EventHandler _documentEnded;
		private PageConfigureEventHandler _pageConfigure;
		private PageEventHandler _pageAdded;
		private PageEventHandler _pageUpdated;
		private PageEventHandler _pageChanged;
		private PageEventHandler _pageDeleted;
		private EventHandler _pagesClear;
		private EventHandler _beforePagesClear;
		private EventHandler _generateDocument;
		private InputValueChangedEventHandler _inputValueChanged;
		private EventHandler _formsStyleChanged;
		/// <summary>
		/// Script source run at document start, at document end, for each page and on script
		/// errors; null and empty both mean no script.
		/// </summary>
		private string _documentStartingScript;
		private string _documentEndedScript;
		private string _pageConfigureScript;
		private string _errorScript;
		/// <summary>
		/// When true, AddNagOverlay puts a notice overlay on the pages.
		/// </summary>
		internal bool _addNagWatermark;

		/// <summary>
		/// Serialization hook. It writes the current creation DPI, but on load it only stores the
		/// value in _deserializedCreationDpi, which AfterDeserialization uses to rebuild the
		/// creation graphics.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("CreationDpi")]
		private float SerializeCreationDpi
		{
			get { return _creationDpi; }
			set { _deserializedCreationDpi = value; }
		}
		#endregion public protected members

		#region serialization "ShouldSerializeXXX" methods
		/// <summary>
		/// The ShouldSerialize methods follow the System.ComponentModel naming pattern and tell
		/// serializers and the designer whether a property differs from its default. AutoEmbedFonts
		/// is never written, because FontHandling carries the same setting.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeAutoEmbedFonts()
		{
			return false;
		}

		/// <summary>
		/// The root style is written only when it has its own values or child styles.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeStyle()
		{
			return _style != null && (!_style.IsEmpty() || _style.ChildCount > 0);
		}

		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTagOpenParen()
		{
			return _tagOpenParen != c_DefTagOpenParen;
		}

		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTagCloseParen()
		{
			return _tagCloseParent != c_DefTagCloseParen;
		}

		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTagEscapeString()
		{
			return _tagEscapeString != c_DefTagEscapeString;
		}

		/// <summary>
		/// The dialog is stored by type name; the Type-valued TagsInputDialogClass itself is never
		/// written.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTagsInputDialogClassName()
		{
			return _tagsInputDialogClassName != null;
		}

		[Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTagsInputDialogClass()
		{
			return false;
		}

		protected internal bool ShouldSerializeAdditionalObjects()
		{
			return _additionalObjects != null && _additionalObjects.Count > 0;
		}

		/// <summary>
		/// _dataSchema, _scriptingOptions and _documentInfo each decide whether they hold
		/// non-default data.
		/// </summary>
		protected internal bool ShouldSerializeDataSchema()
		{
			return _dataSchema.ShouldSerialize();
		}

		protected internal bool ShouldSerializeScriptingOptions()
		{
			return _scriptingOptions.ShouldSerialize();
		}

		protected internal bool ShouldSerializeTags()
		{
			// Tags are written only when the collection is not empty.
			return _tags.Count > 0;
		}

		protected internal bool ShouldSerializeDocumentInfo()
		{
			return _documentInfo.ShouldSerialize();
		}

		/// <summary>
		/// Script properties are written only when they contain text.
		/// </summary>
		protected internal bool ShouldSerializeDocumentStartingScript()
		{
			return _documentStartingScript != null && _documentStartingScript.Length > 0;
		}

		protected internal bool ShouldSerializeDocumentEndedScript()
		{
			return _documentEndedScript != null && _documentEndedScript.Length > 0;
		}

		protected internal bool ShouldSerializePageConfigureScript()
		{
			return _pageConfigureScript != null && _pageConfigureScript.Length > 0;
		}

		protected internal bool ShouldSerializeErrorScript()
		{
			return _errorScript != null && _errorScript.Length > 0;
		}
		#endregion serialization "ShouldSerializeXXX" methods

		#region private functions
		/// <summary>
		/// Releases the creation graphics only when this document created them; graphics supplied
		/// through CreationGraphics stay with the caller. The Graphics is disposed before its
		/// device context is deleted.
		/// </summary>
		private void DisposeCreationGraphics()
		{
			if (_creationGraphicsShouldBeDisposed)
			{
				if (_creationGraphics != null)
				{
					_creationGraphics.Dispose();
					_creationGraphics = null;
				}
				if (_creationDc != IntPtr.Zero)
				{
					Win32.DeleteDC(_creationDc);
					_creationDc = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Replaces the creation graphics, releasing any previous owned pair first, and takes
		/// CreationDpi from the horizontal DPI of the new graphics. shouldBeDisposed tells
		/// DisposeCreationGraphics whether this document owns the pair.
		/// </summary>
		private void SetCreationGraphics(Graphics graphics, IntPtr dc, bool shouldBeDisposed)
		{
			DisposeCreationGraphics();
			_creationGraphics = graphics;
			_creationDc = dc;
			_creationDpi = _creationGraphics.DpiX;
			_creationGraphicsShouldBeDisposed = shouldBeDisposed;
		}

		/// <summary>
		/// Sets the resolved unit and sets the comparison precision of _fc from the per-unit table.
		/// Pixel precision is scaled by CreationDpi because the size of a pixel depends on
		/// resolution, so the creation graphics must exist before this runs.
		/// </summary>
		private void SetResolvedUnit(UnitTypeEnum value)
		{
			_resolvedUnit = value;
			if (_resolvedUnit == UnitTypeEnum.Pixel)
			{
				_fc.ComparePrecision = Utils.s_comparePrecisions[(int)UnitTypeEnum.Pixel] * CreationDpi;
			}
			else
			{
				_fc.ComparePrecision = Utils.s_comparePrecisions[(int)_resolvedUnit];
			}
		}

		/// <summary>
		/// Resets the scalar settings to their defaults. The flags become c_flgReflowable alone,
		/// which clears ThrowExceptionOnError, DoEvents and the other options. _fc and
		/// _scriptingOptions must already exist; InitDocument ensures this by calling this method
		/// last.
		/// </summary>
		private void SetPropertiesToDefault()
		{
			_stacking = c_DefStacking;
			_defaultUnit = c_DefDefaultUnit;
			SetResolvedUnit(c_DefResolvedUnit);
			_flags = c_flgReflowable;
			_tagOpenParen = c_DefTagOpenParen;
			_tagCloseParent = c_DefTagCloseParen;
			_tagEscapeString = c_DefTagEscapeString;
			_emfType = c_DefEmfType;
			_formsKeyActionTab = c_DefFormsKeyActionTab;
			_formsKeyActionEnter = c_DefFormsKeyActionEnter;
			_formsStyle = c_DefFormsStyle;

			_creationMode = DocumentCreationMode.Unknown;
			_deserializedCreationDpi = 0;

			_scriptingOptions.Reset();
			_maxPages = c_DefMaxPages;
			_fontHandling = c_DefFontHandling;
		}

		/// <summary>
		/// Always throws, wrapping the serializer error. When the serializer has read a format
		/// version, the message also names the format and assembly versions of that file.
		/// </summary>
		private static void ThrowDeserializeError(
			C1.FenleVel.Serialization.Serializer s, Exception e)
		{
			if (s.FormatVersion == null)
				throw new Exception(string.Format(Strings.C1PrintDocument.Errors.DeserializeError1, e.Message));
			throw new Exception(string.Format(Strings.C1PrintDocument.Errors.DeserializeError2,
				e.Message, s.FormatVersion.FormatVersion.ToString(),
				s.FormatVersion.AssemblyVersion.ToString()));
		}

		private bool GetFlag(int flagMask)
		{
			return Utils.GetFlag(_flags, flagMask);
		}

		private void SetFlag(int flagMask, bool value)
		{
			Utils.SetFlag(ref _flags, flagMask, value);
		}

		/// <summary>
		/// Forwards serializer progress to LongOperation subscribers; CreateSerializer attaches it
		/// only when there are subscribers.
		/// </summary>
		private void SerializeLongOperation(object sender, LongOperationEventArgs e)
		{
			OnLongOperation(e.Complete, e.CanCancel);
		}

		/// <summary>
		/// The script engine is bound to this document at each generation start, and its temporary
		/// data is cleared at the end.
		/// </summary>
		private void InitializeScriptEngine()
		{
			_scriptEngine.Initialize(this);
		}

		private void FinalizeScriptEngine()
		{
			_scriptEngine.ClearTemporaryInfo();
		}

		private void UpdatePrinterPaperSize()
		{
			// Sets _printerPaperWidth and _printerPaperHeight in resolved units. It tries three
			// sources in turn: the measurement printer's own paper, then the default printer (only
			// when UsePrinterForDefaultPageSettings is set), then the locale's default paper.
			// Landscape swaps width and height.
			bool printerFlag = false;
			bool landscape = false;
			PaperKind paperKind = PaperKind.Custom;
			int paperLength = 0;
			int paperWidth = 0;
			// Reading MeasurementPrinterName can itself initialize the measurement device.
			string printerName = MeasurementPrinterName;
			if (printerName != null && printerName.Length > 0 &&
				PrinterUtil.GetPrinterParams(printerName, ref printerFlag, ref paperKind, ref paperLength, ref paperWidth, ref landscape))
			{
				// Custom or unrecognized paper kinds use the raw sizes reported by the printer;
				// known kinds use the size table of C1PageSettings.
				if (paperKind == PaperKind.Custom || C1PageSettings.PaperByKind(paperKind) == null)
				{
					if (landscape)
					{
						// The printer values are divided by 10 and tagged as millimetres, so they
						// are treated as tenths of a millimetre. The integer division turns 2970
						// into 297.
						_printerPaperWidth = GetLengthAbsValue(new LengthAbs((double)(paperLength / 10), UnitTypeEnum.Mm), this.Style, this);
						_printerPaperHeight = GetLengthAbsValue(new LengthAbs((double)(paperWidth / 10), UnitTypeEnum.Mm), this.Style, this);
					}
					else
					{
						_printerPaperWidth = GetLengthAbsValue(new LengthAbs((double)(paperWidth / 10), UnitTypeEnum.Mm), this.Style, this);
						_printerPaperHeight = GetLengthAbsValue(new LengthAbs((double)(paperLength / 10), UnitTypeEnum.Mm), this.Style, this);
					}
					return;
				}
				C1PageSettings.Paper paper = C1PageSettings.PaperByKind(paperKind);
				if (landscape)
				{
					_printerPaperWidth = GetLengthAbsValue((LengthAbs)paper.Height.AsUnit, this.Style, this);
					_printerPaperHeight = GetLengthAbsValue((LengthAbs)paper.Width.AsUnit, this.Style, this);
				}
				else
				{
					_printerPaperWidth = GetLengthAbsValue((LengthAbs)paper.Width.AsUnit, this.Style, this);
					_printerPaperHeight = GetLengthAbsValue((LengthAbs)paper.Height.AsUnit, this.Style, this);
				}
				return;
			}

			// PaperSize reports hundredths of an inch, hence UnitTypeEnum.InHs below.
			PrinterSettings printerSettings = new PrinterSettings();
			try
			{
				if (s_UsePrinterForDefaultPageSettings && printerSettings.IsDefaultPrinter && printerSettings.IsValid)
				{
					PaperSize paperSize = printerSettings.DefaultPageSettings.PaperSize;
					if (paperSize.Kind == PaperKind.Custom || C1PageSettings.PaperByKind(paperSize.Kind) == null)
					{
						if (printerSettings.DefaultPageSettings.Landscape)
						{
							_printerPaperHeight = GetLengthAbsValue(new LengthAbs((double)paperSize.Width, UnitTypeEnum.InHs), this.Style, this);
							_printerPaperWidth = GetLengthAbsValue(new LengthAbs((double)paperSize.Height, UnitTypeEnum.InHs), this.Style, this);
						}
						else
						{
							_printerPaperHeight = GetLengthAbsValue(new LengthAbs((double)paperSize.Height, UnitTypeEnum.InHs), this.Style, this);
							_printerPaperWidth = GetLengthAbsValue(new LengthAbs((double)paperSize.Width, UnitTypeEnum.InHs), this.Style, this);
						}
					}
					else
					{
						C1PageSettings.Paper paper = C1PageSettings.PaperByKind(paperSize.Kind);
						if (printerSettings.DefaultPageSettings.Landscape)
						{
							_printerPaperWidth = GetLengthAbsValue((LengthAbs)paper.Height.AsUnit, this.Style, this);
							_printerPaperHeight = GetLengthAbsValue((LengthAbs)paper.Width.AsUnit, this.Style, this);
						}
						else
						{
							_printerPaperWidth = GetLengthAbsValue((LengthAbs)paper.Width.AsUnit, this.Style, this);
							_printerPaperHeight = GetLengthAbsValue((LengthAbs)paper.Height.AsUnit, this.Style, this);
						}
					}
					return;
				}
			}
			catch
			{
			}
			finally
			{
				// Runs whether or not the printer query threw. An exception is swallowed, and the
				// method falls through to the locale default below.
				Win32.FixFPU();
			}

			// Reached when no printer supplied a size.
			UnitTypeEnum localeUnit;
			double localeWidth, localeHeight, localeOther;
			C1PageSettings.GetCurrentLocaleDefaultPaperSize(out localeWidth, out localeHeight, out localeOther, out localeUnit);
			_printerPaperWidth = GetLengthAbsValue(new LengthAbs(localeWidth, localeUnit), this.Style, this);
			_printerPaperHeight = GetLengthAbsValue(new LengthAbs(localeHeight, localeUnit), this.Style, this);
		}

		/// <summary>
		/// Adds each object once and ignores null.
		/// </summary>
		private void AddAdditionalObject(RenderObject ro)
		{
			if (ro != null && AdditionalObjects.IndexOf(ro) == -1)
				AdditionalObjects.Add(ro);
		}

		private void UpdatePageCount()
		{
			// Gives every page of the current numbering run the same PageCount. The value stored
			// at _resetPageIndex is the run's starting number, so the result is the number of the
			// run's last page. For a run starting at 1 at index 3, with 6 pages in total, pages 3
			// to 5 get 1 + 6 - 3 - 1 = 3.
			int pageCount = _pages[_resetPageIndex].PageCount + _pages.Count - _resetPageIndex - 1;
			for (int i = _resetPageIndex; i < _pages.Count; i++)
				_pages[i].PageCount = pageCount;
		}

		private void CorrectCoord(RenderFragment rf, ref double coord, double objectSize, double parentAreaSize)
		{
			// Turns an aligned coordinate back into the flow start on the axis across the stacking
			// direction, so generation can start again where the aligned object began. With a
			// parent of 100 and an object of 40, Center maps 30 to 30 - 30 = 0 and Far maps 60 to
			// 60 - 100 + 40 = 0. An object as large as its parent area is left alone, and other
			// alignments need no change.
			FlowAlignEnum flowAlign = rf.RenderObject.Style.GetFlowAlign(rf);
			// The object's own flow alignment is used first; otherwise the document style's
			// default for children applies.
			if (flowAlign == FlowAlignEnum.Default)
				flowAlign = this.Style.GetFlowAlignChildren(rf);
			switch (flowAlign)
			{
				case FlowAlignEnum.Center:
					if (FC.GEQ(objectSize, parentAreaSize))
						return;
					coord = coord - (parentAreaSize - objectSize) / 2;
					break;
				case FlowAlignEnum.Far:
					if (FC.GEQ(objectSize, parentAreaSize))
						return;
					coord = coord - parentAreaSize + objectSize;
					break;
			}
		}

		private void ProcessLastPageLayout()
		{
			// After the flow ends, rebuilds the layout for the last page with the LastPage
			// pattern. If that changes anything, only the body objects with fragments on that page
			// are generated again under the new page settings.
			if (Pages.Count <= 0)
				return;
			_processLastPageLayout = true;
			try
			{
				RebuildCurrentPageLayout();
				// Nothing needs to be redone when the layout gets no fields from the LastPage
				// pattern and headers and footers both stay on the last page.
				if (!_currentPageLayout.HasFieldsFrom(PageLayouts.LastPage) && PageLayouts.PrintFooterOnLastPage && PageLayouts.PrintHeaderOnLastPage)
					return;

				// Cleared so that a page added while regenerating below can be detected and
				// reported.
				_lastAddedPage = null;
				C1Page lastPage = Pages[Pages.Count - 1];
				List<RenderObject> objects = new List<RenderObject>();
				RenderObject firstAutoPosObject = null;
				// Collects each body object on the last page once and notes the first
				// auto-positioned one, which marks where the flow continues.
				foreach (RenderFragment rf in lastPage.Fragments)
				{
					RenderObject ro = rf.RenderObject;
					if (ro.DocumentPart == Body)
					{
						if (ro.ResolvedInfo.IsAutoPos && firstAutoPosObject == null)
							firstAutoPosObject = ro;
						if (objects.IndexOf(ro) == -1)
							objects.Add(ro);
					}
				}

				DocPoint startPoint = null;
				if (firstAutoPosObject != null)
				{
					RenderFragment firstFragment = firstAutoPosObject.FirstFragment;
					// An object that began on an earlier page continues from its original position
					// across the stacking axis, with alignment undone by CorrectCoord. Otherwise
					// generation starts again at the top-left of the page's first body column.
					if (firstFragment != null && firstFragment.Page != lastPage)
					{
						double x = firstFragment.Bounds.Left;
						double y = firstFragment.Bounds.Top;
						switch (Stacking)
						{
							case StackingRulesEnum.BlockLeftToRight:
								CorrectCoord(firstFragment, ref y, firstFragment.Bounds.Height, firstFragment.PageArea.Bounds.Height);
								break;
							case StackingRulesEnum.BlockTopToBottom:
								CorrectCoord(firstFragment, ref x, firstFragment.Bounds.Width, firstFragment.PageArea.Bounds.Width);
								break;
						}
						startPoint = new DocPoint((PageColumn)firstFragment.PageArea, x, y);
					}
				}
				// The objects and the page drop their resolved state, so the page is resolved
				// again with the last-page settings.
				foreach (RenderObject ro in objects)
					ro.PrepareForReresolving();
				lastPage.PrepareForReresolving(_currentPageLayout.PageSettings);
				lastPage.Resolve();
				if (startPoint == null)
					startPoint = new DocPoint(lastPage.ResolvedPage.Body[0], lastPage.ResolvedPage.Body[0].Bounds.Left, lastPage.ResolvedPage.Body[0].Bounds.Top);
				Body.Generate(startPoint, (IEnumerable)objects);
				// Reports a page that the regeneration added after the old last page.
				if (_lastAddedPage != null)
					OnPageAdded(_lastAddedPage);
			}
			finally
			{
				// Reset in finally, so later layout rebuilds stop using the LastPage pattern even
				// after an exception.
				_processLastPageLayout = false;
			}
		}

		private void DeleteGeneratedOutlines(OutlineNodeCollection nodes)
		{
			// Removes generated outline nodes at every level and keeps user nodes. The index
			// advances only past kept nodes, because RemoveAt shifts the next node into position
			// i.
			int i = 0;
			while (i < nodes.Count)
			{
				if (nodes[i].Generated)
				{
					nodes.RemoveAt(i);
				}
				else
				{
					DeleteGeneratedOutlines(nodes[i].Children);
					i++;
				}
			}
		}

		private void ClearTemporaryInfo()
		{
			// Drops per-generation working state: progress counters, layout copies and keyed
			// layout copies, the pending PageAdded page, per-page and per-part temporary data, and
			// the font subset cache. The generated pages remain.
			_progressCur = 0;
			_progressMax = 0;
			_progressObjs.Clear();
			_progressPriorComplete = 0;
			_maxPossiblePages = false;
			_savedCurrentPageLayout.Clear();
			_userPageLayout.Clear();
			_currentPageLayout.Clear();
			_renderObjectPageLayout.Clear();
			_renderObjectPageLayoutsStack.Clear();
			_lastAddedPage = null;
			foreach (C1Page page in _pages)
				page.ClearTemporaryInfo();
			_body.ClearTemporaryInfo();
			_header.ClearTemporaryInfo();
			_footer.ClearTemporaryInfo();
			_overlay.ClearTemporaryInfo();
			_waterMark.ClearTemporaryInfo();
			_dataSchema.ClearTemporaryInfo();
			C1FontSubSet.ResetFontsCache();
		}

		private void ReflowIfEmpty()
		{
			// Export and Print generate the document first when it has no pages.
			if (Pages.Count == 0)
				Reflow();
		}

		private void BuildEmbeddedFonts()
		{
			// Rebuilds the embedded font set from DocumentFonts when FontHandling embeds fonts. A
			// family seen for the first time gets the Basic Latin range plus the glyphs recorded
			// for it; existing entries only gain glyphs. ClearExceptInitialized keeps entries
			// marked as initialized.
			if (this.FontHandling != FontHandling.EmbedFonts && this.FontHandling != FontHandling.EmbedActualFonts)
				return;
			_embeddedFonts.ClearExceptInitialized();
			foreach (DocumentFont documentFont in _documentFonts)
			{
				string familyName = documentFont.FontFamilyName;
				EmbeddedFont embeddedFont = EmbeddedFontCollection.FindFont(_embeddedFonts, familyName, int.MinValue, documentFont.CoreFontBold, documentFont.CoreFontItalic);
				if (embeddedFont == null)
				{
					embeddedFont = new EmbeddedFont(familyName, (byte)1, documentFont.Bold, documentFont.Italic);
					_embeddedFonts.Add(embeddedFont);
					embeddedFont.AddGlyphs(UnicodeRangeEnum.BasicLatin);
				}
				if (documentFont.HasGlyphs)
					embeddedFont.AddGlyphs(new string(documentFont.Glyphs), false);
			}
		}

		private void UpdateDates()
		{
			// Stamps the generation and revision times. The creation time is set only while it is
			// still DateTime.MinValue, so it records the first generation.
			this.UsageInfo.GeneratedDateTime = DateTime.Now;
			_documentInfo.RevisionTime = DateTime.Now;
			if (_documentInfo.CreationTime == DateTime.MinValue)
				_documentInfo.CreationTime = _documentInfo.RevisionTime;
		}

		private void GenerateProgressEvent(RenderFragment rf)
		{
			GenerateProgressEvent(rf.RenderObject);
		}

		private void GenerateProgressEvent(RenderObject ro)
		{
			// Reports progress as _progressCur / _progressMax, but only when the fraction moved by
			// more than c_ProgressStep since the last report, or reached the end. A move from 0.50
			// to 0.505 is skipped; a move to 0.51 is reported. Only top-level objects (no Parent)
			// offer cancellation, and a handler's refusal sets _cancel.
			double complete = _progressMax == 0 ? 0 : (double)_progressCur / (double)_progressMax;
			if (Math.Abs(complete - _progressPriorComplete) > c_ProgressStep || _progressMax == _progressCur)
			{
				_progressPriorComplete = complete;
				if (!OnLongOperation(complete, ro.Parent == null))
					_cancel = true;
			}
		}

		private RenderText BuildRenderText(string text, object width, object height)
		{
			// Width defaults to the parent's width and height to auto. Vertical splitting is
			// allowed, so long text can flow onto following pages.
			RenderText rt = new RenderText(this);
			rt.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
			if (width == null)
				rt.Width = new Unit(LengthRef.Predefined.ParentWidth);
			else
				rt.Width = Unit.FromObject(width);
			if (height == null)
				rt.Height = Unit.Auto;
			else
				rt.Height = Unit.FromObject(height);
			rt.Text = text;
			return rt;
		}

		private bool RenderInlineBegin(object width, object height, Style style, bool force)
		{
			// Starts an inline paragraph for the RenderInline calls. With force, any open
			// paragraph is closed first. Without it, an open paragraph is reused and width, height
			// and style are ignored, so consecutive RenderInline calls add to the same paragraph.
			CheckCanRenderBlock();
			if (force)
				RenderInlineEnd();
			if (IsInlineStarted())
				return true;
			RenderParagraph rp = new RenderParagraph(this);
			rp.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
			if (width == null)
				rp.Width = new Unit(LengthRef.Predefined.ParentWidth);
			else
				rp.Width = Unit.FromObject(width);
			if (height == null)
				rp.Height = Unit.Auto;
			else
				rp.Height = Unit.FromObject(height);
			if (style != null)
				rp.Style.AssignNonInheritedFrom(style);
			return _body.RenderInlineBegin(rp);
		}

		private RenderPolygon CreateRenderPolygon(IEnumerable points, bool closed)
		{
			// Builds a polygon placed at the bounding box of the points, with the points made
			// relative to that box, all in millimetres. For points (10,20) and (30,50) mm the
			// polygon sits at (10,20), is 20 by 30, and holds (0,0) and (20,30). Every coordinate
			// must be absolute, and points is enumerated twice, so it must yield the same points
			// both times.
			int count = 0;
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			foreach (UnitPoint point in points)
			{
				if (!point.X.IsAbs || !point.Y.IsAbs)
					throw new Exception(Strings.C1PrintDocument.Errors.RenderDirectPolygon);
				double x = ConvertUnit(point.X, UnitTypeEnum.Mm, CreationDpi);
				double y = ConvertUnit(point.Y, UnitTypeEnum.Mm, CreationDpi);
				minX = Math.Min(minX, x);
				minY = Math.Min(minY, y);
				maxX = Math.Max(maxX, x);
				maxY = Math.Max(maxY, y);
				count++;
			}

			UnitPoint[] relativePoints = new UnitPoint[count];
			count = 0;
			foreach (UnitPoint point in points)
			{
				double x = ConvertUnit(point.X, UnitTypeEnum.Mm, CreationDpi);
				double y = ConvertUnit(point.Y, UnitTypeEnum.Mm, CreationDpi);
				relativePoints[count++] = new UnitPoint(new Unit(x - minX, UnitTypeEnum.Mm), new Unit(y - minY, UnitTypeEnum.Mm));
			}

			RenderPolygon polygon = new RenderPolygon(this);
			polygon.X = new Unit(minX, UnitTypeEnum.Mm);
			polygon.Y = new Unit(minY, UnitTypeEnum.Mm);
			polygon.Width = new Unit(maxX - minX, UnitTypeEnum.Mm);
			polygon.Height = new Unit(maxY - minY, UnitTypeEnum.Mm);
			polygon.Line.Points = relativePoints;
			polygon.Line.Closed = closed;
			return polygon;
		}

		private void pm_LongOperation(object sender, LongOperationEventArgs e)
		{
			// Passes print progress to LongOperation and returns the handler's cancel decision to
			// the print manager.
			e.Cancel = !OnLongOperation(e.Complete, e.CanCancel);
		}
		#endregion private functions

		#region protected functons
		protected override void Dispose(bool disposing)
		{
			// Releases the creation graphics when this document owns them.
			base.Dispose(disposing);
			DisposeCreationGraphics();
		}

		protected virtual void OnDefaultUnitChanged()
		{
			if (_defaultUnitChanged != null)
				_defaultUnitChanged(this, EventArgs.Empty);
		}

		protected virtual void OnResolvedUnitChanged()
		{
			if (_resolvedUnitChanged != null)
				_resolvedUnitChanged(this, EventArgs.Empty);
		}

		protected virtual void OnBusyStateChanged()
		{
			if (_busyStateChanged != null)
				_busyStateChanged(this, EventArgs.Empty);
		}

		protected virtual bool OnLongOperation(double complete, bool canCancel)
		{
			// Returns true to continue and false when a handler set Cancel. With DoEvents set,
			// window messages are pumped first. A handler that throws is ignored, and the
			// operation continues.
			if (this.DoEvents)
				System.Windows.Forms.Application.DoEvents();
			if (_longOperation != null)
			{
				try
				{
					LongOperationEventArgs e = new LongOperationEventArgs(complete, canCancel);
					_longOperation(this, e);
					return !e.Cancel;
				}
				catch
				{
					return true;
				}
			}
			return true;
		}

		protected internal virtual void OnInputValueChanged(RenderInputBase renderObject)
		{
			if (_inputValueChanged != null)
				_inputValueChanged(this, new InputValueChangedEventArgs(renderObject));
		}

		protected virtual void OnFormsStyleChanged()
		{
			if (_formsStyleChanged != null)
				_formsStyleChanged(this, EventArgs.Empty);
		}

		protected virtual void OnGenerateDocument()
		{
			if (_generateDocument != null)
				_generateDocument(this, EventArgs.Empty);
		}

		protected virtual PageLayout OnPageConfigure(C1Page page)
		{
			// A handler that supplies a PageLayout makes the document non-reflowable;
			// CheckAllowNonReflowableDocs throws here unless AllowNonReflowableDocs is set.
			if (_pageConfigure != null)
			{
				PageConfigureEventArgs e = new PageConfigureEventArgs(page, null);
				_pageConfigure(this, e);
				if (e.PageLayout != null)
				{
					CheckAllowNonReflowableDocs();
					return e.PageLayout;
				}
			}
			return null;
		}

		protected virtual void OnPageAdded(C1Page page)
		{
			if (_pageAdded != null)
				_pageAdded(this, new PageEventArgs(page));
			// In StartDoc/EndDoc mode the final count is unknown, so progress uses the next
			// threshold above the page count as its maximum. 150 pages pass 10 and 100 and stop at
			// 300, giving 0.5. Past the last threshold the maximum is int.MaxValue.
			if (IsStartEndDocMode)
			{
				int step = 0;
				while (step < s_VirtualProgressSteps.Length && _pages.Count >= s_VirtualProgressSteps[step])
					step++;
				int virtualMax = step >= s_VirtualProgressSteps.Length ? int.MaxValue : s_VirtualProgressSteps[step];
				OnLongOperation((double)_pages.Count / (double)virtualMax, false);
			}
		}

		protected virtual void OnPageUpdated(C1Page page)
		{
			if (_pageUpdated != null)
				_pageUpdated(this, new PageEventArgs(page));
		}

		protected virtual void OnPageChanged(C1Page page)
		{
			if (_pageChanged != null)
				_pageChanged(this, new PageEventArgs(page));
		}

		protected virtual void OnPageDeleted(C1Page page)
		{
			if (_pageDeleted != null)
				_pageDeleted(this, new PageEventArgs(page));
		}

		protected virtual void OnBeforePagesClear()
		{
			if (_beforePagesClear != null)
				_beforePagesClear(this, EventArgs.Empty);
		}

		protected virtual void OnPagesClear()
		{
			if (_pagesClear != null)
				_pagesClear(this, EventArgs.Empty);
		}

		protected virtual void DoDocumentStarting()
		{
			// DoDocumentStarting and DoDocumentEnded raise the events; OnDocumentStarting and
			// OnDocumentEnded run the matching scripts through the script engine.
			if (_documentStarting != null)
				_documentStarting(this, EventArgs.Empty);
		}

		protected virtual void OnDocumentStarting()
		{
			ScriptEngine.Execute(_documentStartingScript, this);
		}

		protected virtual void DoDocumentEnded()
		{
			if (_documentEnded != null)
				_documentEnded(this, EventArgs.Empty);
		}

		protected virtual void OnDocumentEnded()
		{
			ScriptEngine.Execute(_documentEndedScript, this);
		}

		/// <summary>
		/// Initialize the document before generation process.
		/// </summary>
		protected virtual void InitDocument()
		{
			// The creation graphics come first because SetPropertiesToDefault reads CreationDpi
			// through SetResolvedUnit. _fc and _scriptingOptions must also exist before that call,
			// and CreateScriptEngine reads the scripting language, so the order of these steps
			// matters.
			Graphics graphics;
			IntPtr dc;
			CloneMeasurementGraphics(out graphics, out dc);
			SetCreationGraphics(graphics, dc, true);
			_fc = new Utils.FC();
			_warnings = new WarningCollection();
			_progressObjs = new ProgressObjectInfoCollection();
			_header = new DocumentHeader(this);
			_footer = new DocumentFooter(this);
			_overlay = new DocumentOverlay(this);
			_waterMark = new DocumentWatermark(this);
			_pages = new C1PageCollection(this);
			// Four working layouts used by RebuildCurrentPageLayout, each bound to this document.
			_currentPageLayout = new PageLayout();
			_currentPageLayout.SetDocument(this);
			_savedCurrentPageLayout = new PageLayout();
			_savedCurrentPageLayout.SetDocument(this);
			_renderObjectPageLayout = new PageLayout();
			_renderObjectPageLayout.SetDocument(this);
			_userPageLayout = new PageLayout();
			_userPageLayout.SetDocument(this);
			_renderObjectPageLayoutsStack = new Hashtable();
            _scriptingOptions = new ScriptingOptions(this);
			_compatibilityOptions = new CompatibilityOptions();
			_usageInfo = new UsageInfo();
			_systemTags = new SystemTagCollection(this);
			_documentFonts = new DocumentFontCollection(this);
			_style = Style.CreateInlineStyle(this);
			_pageLayouts = new DocumentPageLayouts(this);
			_body = new DocumentBody(this);
			_documentInfo = new DocumentInfo();
			_tags = new TagCollection(this);
			_embeddedFonts = new EmbeddedFontCollection();
			_outlines = new OutlineNodeCollection((ICollectionOwner)this);
			_dictionary = new Dictionary((ICollectionOwner)this);
			_dataSchema = new C1DataSchema(this);
			this.CreateScriptEngine();
			this.SetPropertiesToDefault();
		}

		internal void SetBusyState(BusyStateEnum value)
		{
			// Raises BusyStateChanged only on an actual change.
			if (_busyState == value)
				return;
			_busyState = value;
			OnBusyStateChanged();
		}

		internal C1.FenleVel.Serialization.Serializer CreateSerializer()
		{
			C1.FenleVel.Serialization.Serializer serializer =  C1PrintDocument.CreateSerializerStatic();
			// Adds progress reporting only when LongOperation has subscribers. The maximum counts
			// layout objects, each body child with its owned objects, every page, and every
			// fragment at every nesting level; these match the types in s_SerializeProgressTypes.
			if (_longOperation != null)
			{
				int max = _pageLayouts.GetRenderObjectCount();
				if (_body.HasChildren)
				{
					foreach (RenderObject ro in _body.Children)
						max += 1 + ro.GetOwnedObjectCount();
				}
				max += _pages.Count;
				foreach (C1Page p in _pages)
				{
					if (p.HasFragments)
						CalcFragments(p.Fragments, ref max);
				}
				serializer.ProgressMax = max;
				serializer.ProgressTypes = s_SerializeProgressTypes;
				serializer.LongOperation += new LongOperationEventHandler(SerializeLongOperation);
			}
			return serializer;
		}

	

		internal Font[] GetFonts()
		{
			UniqueFonts uf = GetUniqueFonts();
			return uf.GetFonts();
		}

		internal UniqueFonts GetUniqueFonts()
		{
			// Collects fonts from the default font, the style tree, the Default, FirstPage,
			// OddPages and EvenPages layouts, and the body objects, grouped by name in
			// UniqueFonts.
			UniqueFonts uf = new UniqueFonts();
			uf.AddFont(this.Style.GetDefaultPropValue(Style.c_propFont) as Font);
			if (_style != null)
				uf.AddStyle(_style);
			if (_pageLayouts.Default != null)
				uf.AddPageLayout(_pageLayouts.Default);
			if (_pageLayouts.FirstPage != null)
				uf.AddPageLayout(_pageLayouts.FirstPage);
			if (_pageLayouts.OddPages != null)
				uf.AddPageLayout(_pageLayouts.OddPages);
			if (_pageLayouts.EvenPages != null)
				uf.AddPageLayout(_pageLayouts.EvenPages);
			if (_body.HasChildren)
				uf.AddRenderObjectCollection(_body.Children);
			return uf;
		}
		#endregion protected functons

		#region internal static functions
		internal static void CreateGraphicsForDpi(float dpi, out Graphics graphics, out IntPtr dc)
		{
			// Finds graphics with the given resolution, comparing integer DPI values. Zero or
			// negative DPI returns null graphics. The measurement DPI clones the measurement
			// device, and the screen DPI uses screen graphics. Otherwise installed printers are
			// tried for one whose horizontal and vertical DPI both equal the request. When none
			// matches, graphics is null and dc is zero; a returned dc belongs to the caller.
			if ((int)dpi <= 0)
			{
				graphics = null;
				dc = IntPtr.Zero;
				return;
			}

			if ((int)dpi == (int)MeasurementDpi)
			{
				CloneMeasurementGraphics(out graphics, out dc);
				return;
			}

			if ((int)dpi == (int)GraphicsUtils.ScreenDpiX)
			{
				graphics = Graphics.FromHwnd(IntPtr.Zero);
				dc = IntPtr.Zero;
				return;
			}

			dc = IntPtr.Zero;
			graphics = null;
			PointF dcDpi;
			foreach (string printerName in PrinterSettings.InstalledPrinters)
			{
				dc = PrinterUtil.CreatePrinterIC(printerName);
				if (dc == IntPtr.Zero)
					continue;
				dcDpi = PrinterUtil.GetDcDpi(dc);
				if ((int)dcDpi.X == (int)dcDpi.Y && (int)dcDpi.X == (int)dpi)
				{
					graphics = Graphics.FromHdc(dc);
					break;
				}
				Win32.DeleteDC(dc);
				dc = IntPtr.Zero;
			}
		}

		internal static double GetLengthAbsValue(LengthAbs length, Font font, UnitTypeEnum documentDefaultUnit, UnitTypeEnum documentResolvedUnit, float documentCreationDpi)
		{
			// Converts an absolute length to the resolved unit. Default lengths use the document's
			// default unit. Em, Ex and LineSpacing are multiples of a font metric and need a font;
			// without one they throw ArgumentException. All other units convert directly. Source
			// and target DPI are both the creation DPI.
			switch (length.Units)
			{
				case UnitTypeEnum.Default:
					return Utils.ConvertUnits(length.Value, documentDefaultUnit, documentResolvedUnit, documentCreationDpi, documentCreationDpi);
				case UnitTypeEnum.Em:
				case UnitTypeEnum.Ex:
				case UnitTypeEnum.LineSpacing:
					if (font == null)
						throw new ArgumentException(Strings.C1PrintDocument.Errors.NoFont, "font");
					return length.Value * GraphicsUtils.GetFontMetric(documentResolvedUnit, documentCreationDpi, font, length.Units);
				default:
					return Utils.ConvertUnits(length.Value, length.Units, documentResolvedUnit, documentCreationDpi, documentCreationDpi);
			}
		}

		internal static double GetLengthAbsValue(LengthAbs length, Style style, IScriptContext context, UnitTypeEnum documentDefaultUnit, UnitTypeEnum documentResolvedUnit, float documentCreationDpi)
		{
			// Fetches the style's font only for the font-relative units and disposes the font
			// reference after use. A null style leaves those units without a font, so they throw.
			if (style == null)
				return GetLengthAbsValue(length, (Font)null, documentDefaultUnit, documentResolvedUnit, documentCreationDpi);
			if (length.Units == UnitTypeEnum.Em || length.Units == UnitTypeEnum.Ex || length.Units == UnitTypeEnum.LineSpacing)
			{
				using (Style.FontRef fontRef = style.GetFont(context))
				{
					return GetLengthAbsValue(length, (Font)fontRef, documentDefaultUnit, documentResolvedUnit, documentCreationDpi);
				}
			}
			return GetLengthAbsValue(length, (Font)null, documentDefaultUnit, documentResolvedUnit, documentCreationDpi);
		}
		#endregion internal static functions

		#region internal functions
		internal static Serialization.Serializer CreateSerializerStatic()
		{
			// Each serializer gets every alias from s_Aliases, so documents read and written by
			// any of them use the same names.
			C1.FenleVel.Serialization.Serializer serializer = new C1.FenleVel.Serialization.Serializer();
			for (int i = 0; i < s_Aliases.Length; i++)
			{
				serializer.RegisterTypeAlias(s_Aliases[i].Type, s_Aliases[i].Name);
			}
			return serializer;
		}

		internal static void CloneMeasurementGraphics(out Graphics graphics, out IntPtr dc)
		{
			// Returns new graphics on the measurement device and initializes the device on first
			// use. For a printer, a fresh information context is made for the caller; when that
			// fails, screen graphics with a zero dc are returned. Devices other than Screen and
			// Printer throw NotImplementedException.
			if (s_MeasurementGraphics == null)
				InitMeasurementDevice();
			switch (s_MeasurementDevice)
			{
				case MeasurementDeviceEnum.Screen:
					graphics = Graphics.FromHwnd(IntPtr.Zero);
					dc = IntPtr.Zero;
					break;
				case MeasurementDeviceEnum.Printer:
					dc = PrinterUtil.CreatePrinterIC(s_MeasurementPrinterName);
					if (dc == IntPtr.Zero)
					{
						graphics = Graphics.FromHwnd(IntPtr.Zero);
						return;
					}
					graphics = Graphics.FromHdc(dc);
					break;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Rebuilds the shared measurement graphics for s_MeasurementDevice. The first call only
		/// selects the best printer. Later calls release the old graphics and device context, then
		/// use the screen or the named printer; a printer device with no name set falls back to
		/// SelectBestMeasurementDevice.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		internal static void InitMeasurementDevice()
		{
			if (s_MeasurementFirst)
			{
				SelectBestMeasurementDevice();
				s_MeasurementFirst = false;
				return;
			}

			if (s_MeasurementGraphics != null)
			{
				s_MeasurementGraphics.Dispose();
				s_MeasurementGraphics = null;
			}
			if (s_MeasurementDc != IntPtr.Zero)
			{
				Win32.DeleteDC(s_MeasurementDc);
				s_MeasurementDc = IntPtr.Zero;
			}

			switch (s_MeasurementDevice)
			{
				case MeasurementDeviceEnum.Screen:
					s_MeasurementDc = IntPtr.Zero;
					s_MeasurementGraphics = Graphics.FromHwnd(IntPtr.Zero);
					s_MeasurementDpi = s_MeasurementGraphics.DpiX;
					break;
				case MeasurementDeviceEnum.Printer:
					{
						if (s_MeasurementPrinterName == null || s_MeasurementPrinterName == string.Empty)
						{
							SelectBestMeasurementDevice();
							return;
						}
						// The named printer must open, pass the capability bit test below, and
						// have equal horizontal and vertical DPI of at least 300. Each failure
						// deletes the context and throws, leaving the graphics null, so the next
						// access tries again.
						IntPtr dc = PrinterUtil.CreatePrinterIC(s_MeasurementPrinterName);
						if (dc == IntPtr.Zero)
							throw new Exception(string.Format(Strings.C1PrintDocument.Errors.PrinterIsInvalid, s_MeasurementPrinterName));
						int isDT3 = Win32.GetDeviceCaps(dc, 38);
						if ((isDT3 & 1) == 0)
						{
							Win32.DeleteDC(dc);
							throw new Exception(string.Format(Strings.C1PrintDocument.Errors.PrinterCantBeUsedAsMeasurementDevice, s_MeasurementPrinterName));
						}
						PointF dpi = PrinterUtil.GetDcDpi(dc);
						if (dpi.X != dpi.Y || dpi.X < 300)
						{
							Win32.DeleteDC(dc);
							throw new Exception(string.Format(Strings.C1PrintDocument.Errors.PrinterCantBeUsedAsMeasurementDevice, s_MeasurementPrinterName));
						}
						s_MeasurementDc = dc;
						s_MeasurementGraphics = Graphics.FromHdc(s_MeasurementDc);
						s_MeasurementDpi = s_MeasurementGraphics.DpiX;
					}
					break;
			}
		}

		internal ScriptEngineBase CreateScriptEngine()
		{
			// VB and CSharp share one engine type; a language with no case leaves _scriptEngine
			// null.
			switch (_scriptingOptions.Language)
			{
				case ScriptLanguageEnum.VB:
				case ScriptLanguageEnum.CSharp:
					_scriptEngine = new NetScriptEngine();
					break;
				case ScriptLanguageEnum.TalleRen:
					_scriptEngine = new TalleRenScriptEngine();
					break;
				default:
					_scriptEngine = null;
					break;
			}
			return _scriptEngine;
		}

		internal void ClearGeneratedInfo(bool clearCopies, bool clearCalculatedValues)
		{
			// Discards the results of the last generation: pages, warnings, page numbering and
			// additional objects. clearCopies also removes generated outline nodes and is passed
			// on to the layouts and body objects; clearCalculatedValues clears computed style
			// values. Generate derives both from its RefreshModeEnum.
			_additionalObjects = null;
			_warnings.Clear();
			_pages.Clear();
			_curPageNo = 0;
			_resetPageIndex = 0;
			_pageLayouts.ClearGeneratedInfo(clearCopies, clearCalculatedValues);
			if (clearCopies)
				DeleteGeneratedOutlines(_outlines);
			if (clearCalculatedValues)
				this.Style.ClearCalculatedValues(clearCopies);
			if (_body.HasChildren)
			{
				foreach (RenderObject ro in _body.Children)
					ro.ClearGeneratedInfo(clearCopies, clearCalculatedValues);
			}
			_embeddedFonts.ClearExceptInitialized();
			_scriptEngine.ClearTemporaryInfo();
		}

		internal void HandleFont(string s, string fontName, byte fontCharSet, System.Drawing.FontStyle fontStyle)
		{
			// Records the glyphs of s for the named font and its bold and italic style in
			// DocumentFonts.
			FindFonts(s, fontName, (fontStyle & System.Drawing.FontStyle.Bold) != 0, (fontStyle & System.Drawing.FontStyle.Italic) != 0, true);
		}

		internal FontGlyphRange[] FindFonts(string s, string fontName, bool fontBold, bool fontItalic, bool updateDocumentFonts)
		{
			// Splits s into runs according to which font can draw them, and records the glyphs
			// used. Returns one FontGlyphRange per run, in order, each with the run length and the
			// font file and family chosen for it. updateDocumentFonts controls whether new fonts
			// join DocumentFonts.
			if (s == null)
				s = string.Empty;
			DocumentFont font = _documentFonts.FindByName(fontName, fontBold, fontItalic);
			if (font == null)
				font = new DocumentFont(fontName, fontBold, fontItalic);

			// When document fonts are built or embedded, or the font is font-specific, the whole
			// string stays with the requested font as one range.
			if (_fontHandling == FontHandling.BuildDocumentFonts || _fontHandling == FontHandling.EmbedFonts || font.FontSubSet.IsFontSpecific)
			{
				font.AddGlyphs(s);
				// The Owner test keeps a font that already belongs to a collection from being
				// added again.
				if (updateDocumentFonts && font.Owner == null)
					_documentFonts.Add(font);
				return new FontGlyphRange[] { new FontGlyphRange(s.Length, font.FontFileName, font.FontFamilyName) };
			}

			// Otherwise the font's subset splits the string by metrics; a single part means the
			// font covers all of it.
			string[] parts = font.FontSubSet.SplitByMetrics(s);
			if (parts.Length == 1)
			{
				font.AddGlyphs(s);
				if (updateDocumentFonts && font.Owner == null)
					_documentFonts.Add(font);
				return new FontGlyphRange[] { new FontGlyphRange(s.Length, font.FontFileName, font.FontFamilyName) };
			}

			// Candidate substitutes are the valid subsets of fonts already in the document.
			List<FontGlyphRange> ranges = new List<FontGlyphRange>();
			List<C1FontSubSet> subSets = new List<C1FontSubSet>();
			foreach (DocumentFont documentFont in _documentFonts)
			{
				if (!documentFont.FontSubSet.IsInvalid)
					subSets.Add(documentFont.FontSubSet);
			}
			// Even-indexed parts belong to the requested font. Odd ones go to an alternative font
			// when one is found, and otherwise back to the requested font. For the parts ab, XY
			// and c, this yields ranges of lengths 2, 2 and 1, with the middle one naming the
			// alternative.
			for (int i = 0; i < parts.Length; i++)
			{
				if (i % 2 == 0)
				{
					font.AddGlyphs(parts[i]);
					if (updateDocumentFonts && font.Owner == null)
						_documentFonts.Add(font);
					ranges.Add(new FontGlyphRange(parts[i].Length, font.FontFileName, font.FontFamilyName));
				}
				else
				{
					C1FontSubSet alternative = C1FontSubSet.GetAlternativeFont(parts[i], font.FontSubSet, subSets.ToArray(), !updateDocumentFonts);
					if (alternative != null && !alternative.IsInvalid)
					{
						DocumentFont alternativeFont = _documentFonts.FindByFamilyName(alternative.FamilyName, fontBold, fontItalic);
						if (alternativeFont == null)
						{
							alternativeFont = new DocumentFont(fontName, alternative.FamilyName, fontBold, fontItalic, alternative);
							if (updateDocumentFonts)
								_documentFonts.Add(alternativeFont);
						}
						alternativeFont.AddGlyphs(parts[i]);
						ranges.Add(new FontGlyphRange(parts[i].Length, alternativeFont.FontFileName, alternativeFont.FontFamilyName));
					}
					else
					{
						font.AddGlyphs(parts[i]);
						if (updateDocumentFonts && font.Owner == null)
							_documentFonts.Add(font);
						ranges.Add(new FontGlyphRange(parts[i].Length, font.FontFileName, font.FontFamilyName));
					}
				}
			}
			return ranges.ToArray();
		}

		internal int GetDrawBorderWidth(double value, float dpi)
		{
			// Converts a border width to whole device pixels at dpi. Below c_MinVisibleBorderWidth
			// it vanishes; a thinner but visible width becomes 1 so it still draws; otherwise the
			// value is truncated. 0.05 gives 0, 0.4 gives 1, and 2.7 gives 2.
			double width = Utils.ConvertUnits(value, _resolvedUnit, UnitTypeEnum.Pixel, CreationDpi, dpi);
			if (width < c_MinVisibleBorderWidth)
				return 0;
			if (width < 1)
				return 1;
			return (int)width;
		}

		internal OffsetsI GetDrawBorderWidth(OffsetsD value, float dpiX, float dpiY)
		{
			return new OffsetsI(GetDrawBorderWidth(value.Left, dpiX), GetDrawBorderWidth(value.Top, dpiY),
				GetDrawBorderWidth(value.Right, dpiX), GetDrawBorderWidth(value.Bottom, dpiY));
		}

		internal object GetTagValue(string tagName, object defaultValue)
		{
			// Returns defaultValue when the tag is missing, or when defaultValue is not null and
			// the tag's value is not of a compatible type. A default of 0 with a tag holding text
			// returns 0.
			Tag tag = Tags[tagName];
			if (tag == null)
				return defaultValue;
			if (defaultValue != null && !defaultValue.GetType().IsAssignableFrom(tag.Value.GetType()))
				return defaultValue;
			return tag.Value;
		}

		internal void SetTagValue(string tagName, object tagValue)
		{
			// Creates the tag when it does not exist yet.
			Tag tag = Tags[tagName];
			if (tag == null)
			{
				tag = new Tag(tagName, tagValue);
				Tags.Add(tag);
				return;
			}
			tag.Value = tagValue;
		}

		internal void CalcFragments(RenderFragmentCollection rfc, ref int count)
		{
			// Adds the fragments of rfc and all their descendants to count.
			count += rfc.Count;
			foreach (RenderFragment rf in rfc)
			{
				if (rf.HasChildren)
					CalcFragments(rf.Children, ref count);
			}
		}

		internal void OnPutFragment(RenderFragment rf)
		{
			// Keeps the progress estimate current as fragments are placed. The starting maximum
			// counts each object once, so only extra fragments enlarge it. An object split so far
			// gets an entry with its expected fragment total, and the maximum grows by the
			// difference from the previous estimate: an estimate of 3 adds 2, and a later estimate
			// of 5 adds 2 more. When the object's main fragment is placed, the real count replaces
			// the estimate and the entry is removed. StartDoc/EndDoc mode skips all this.
			if (IsStartEndDocMode)
				return;
			int index = _progressObjs.IndexByRenderObject(rf.RenderObject);
			ProgressObjectInfo info = index >= 0 ? _progressObjs[index] : null;
			if (rf.RenderObject.MainFragmentInt == rf)
			{
				if (info == null)
				{
					_progressMax += rf.RenderObject.Fragments.Count - 1;
				}
				else
				{
					_progressMax += rf.RenderObject.Fragments.Count - info.LastFragmentCount;
					_progressObjs.RemoveAt(index);
				}
			}
			else
			{
				int fragmentCount = rf.RenderObject.Fragments.Count + rf.RenderObject.GetApproximateCountOfFragmentsToProcess();
				if (info == null)
				{
					info = new ProgressObjectInfo(rf.RenderObject, fragmentCount);
					_progressObjs.Add(info);
					_progressMax += info.LastFragmentCount - 1;
				}
				else
				{
					_progressMax += fragmentCount - info.LastFragmentCount;
					info.LastFragmentCount = fragmentCount;
				}
			}
			_progressCur++;
			GenerateProgressEvent(rf);
		}

		internal void OnReresolveRenderObject(RenderObject ro)
		{
			// Removes the progress an object counted before it is laid out again. Placed fragments
			// leave _progressCur and the object's extra fragments leave _progressMax, for the
			// object and all its children. A top-level object counts only fragments that are still
			// on their pages.
			if (IsStartEndDocMode)
				return;
			int fragmentCount = 0;
			if (ro.HasFragments)
			{
				if (ro.Parent != null)
				{
					fragmentCount = ro.Fragments.Count;
				}
				else
				{
					foreach (RenderFragment rf in ro.Fragments)
					{
						if (rf.Page != null && rf.Page.HasFragments && rf.Page.Fragments.IndexOf(rf) != -1)
							fragmentCount++;
					}
				}
			}
			_progressCur -= fragmentCount;
			int index = _progressObjs.IndexByRenderObject(ro);
			if (index >= 0)
			{
				ProgressObjectInfo info = _progressObjs[index];
				_progressMax -= info.LastFragmentCount - 1;
				_progressObjs.RemoveAt(index);
			}
			else
			{
				_progressMax -= fragmentCount - 1;
			}
			if (ro.HasChildren)
			{
				foreach (RenderObject child in ro.Children)
					OnReresolveRenderObject(child);
			}
			GenerateProgressEvent(ro);
		}

		internal void OnPageChangedInt(C1Page page)
		{
			// PageUpdated fires for every change; PageChanged fires only during generation, and
			// not for the page whose PageAdded is still pending.
			OnPageUpdated(page);
			if (IsGenerating && page != _lastAddedPage)
				OnPageChanged(page);
		}

		internal void AddWarning(GenerateErrorEnum code, IDocumentLocation location, string description)
		{
			// Stored warnings stop at c_MaxWarningCount, but ThrowExceptionOnError throws for
			// every warning, stored or not.
			if (_warnings.Count < c_MaxWarningCount)
				_warnings.Add(new Warning(code, description, (object)location));
			if (ThrowExceptionOnError)
				throw new Exception(string.Format(Strings.C1PrintDocument.Errors.SetErrorException, code, description, location));
		}

		internal void ChangePageNumbering(int pageIndex, PageNumberingChange pageNumberingChange)
		{
			// Starts a new page-numbering run at pageIndex. The pages of the ending run get the
			// number of its last page, computed as in UpdatePageCount: a run from index 0 that
			// starts at 1 and ends before index 4 gives 1 + 4 - 0 - 1 = 4. The page at pageIndex
			// then gets the number chosen by pageNumberingChange, stored in both PageNo and
			// PageCount so later counts start from it.
			int pageCount = _pages[_resetPageIndex].PageCount + pageIndex - _resetPageIndex - 1;
			for (int i = _resetPageIndex; i < pageIndex; i++)
				_pages[i].PageCount = pageCount;
			_curPageNo = pageNumberingChange.GetPageNo(_pages[pageIndex].PageNo);
			_pages[pageIndex].PageNo = _curPageNo;
			_pages[pageIndex].PageCount = _curPageNo;
			_resetPageIndex = pageIndex;
		}

		internal C1Page AddPage(int pageX, int pageY)
		{
			// Returns the page at (pageX, pageY) and creates it when missing. Returns null and
			// sets GenerationStopped when MaxPages pages already exist. The previous page's
			// PageAdded is raised here, once that page is complete. The new page's layout is
			// rebuilt, PageConfigure handlers and the page-configure script may change it, and the
			// page copies the final settings before it is resolved.
			C1Page page = _pages.Find(pageX, pageY);
			if (page != null)
				return page;
			if (MaxPages > 0 && _pages.Count >= MaxPages)
			{
				_maxPossiblePages = true;
				return null;
			}
			if (_lastAddedPage != null)
				OnPageAdded(_lastAddedPage);
			_curPageNo++;
			RebuildCurrentPageLayout();
			page = new C1Page(pageX, pageY, _currentPageLayout.PageSettings, _curPageNo, _curPageNo);
			_pages.Add(page);
			// Exposed through CurrentPage while the handlers and the script run.
			_currentPage = page;
			PageLayout userLayout = OnPageConfigure(page);
			// Parts of a handler's layout are recorded for serialization and mixed into
			// _userPageLayout, so they also apply to later pages.
			if (userLayout != null)
			{
				AddAdditionalObject(userLayout.PageFooter);
				AddAdditionalObject(userLayout.PageHeader);
				AddAdditionalObject(userLayout.Watermark);
				AddAdditionalObject(userLayout.Overlay);
				_userPageLayout.MixWith(userLayout);
				RebuildCurrentPageLayout();
			}
			if (_pageConfigureScript != null && _pageConfigureScript.Length > 0)
				ScriptEngine.Execute(_pageConfigureScript, this);
			page.PageSettings.AssignFrom(_currentPageLayout.PageSettings);
			_lastAddedPage = page;
			page.Resolve();
			_currentPage = null;
			return page;
		}

		internal C1Page FindPageByXY(int pageX, int pageY)
		{
			return _pages.Find(pageX, pageY);
		}

		internal C1Page FindPageByPageNo(int pageNo)
		{
			return _pages.Find(pageNo);
		}

		internal void CheckGenerating()
		{
			// Guards used by the public calls: generation must be running or not running, and the
			// RenderBlock and RenderDirect calls also need StartDoc/EndDoc mode.
			if (!IsGenerating)
				throw new Exception(Strings.C1PrintDocument.Errors.GenerationIsNotStarted);
		}

		internal void CheckNotGenerating()
		{
			if (IsGenerating)
				throw new Exception(Strings.C1PrintDocument.Errors.GenerationAlreadyStarted);
		}

		internal void CheckCanRenderBlock()
		{
			CheckGenerating();
			if (!IsStartEndDocMode)
				throw new Exception(Strings.C1PrintDocument.Errors.RenderBlock);
		}

		internal void CheckCanRenderDirect()
		{
			CheckGenerating();
			if (!IsStartEndDocMode)
				throw new Exception(Strings.C1PrintDocument.Errors.RenderDirect);
		}

		internal void CheckStartEndDocMode()
		{
			if (!IsStartEndDocMode)
				throw new Exception(Strings.C1PrintDocument.Errors.StartEndDocMode);
		}

		internal void CheckAllowNonReflowableDocs()
		{
			// Clears the Reflowable flag before checking, so the document stays marked
			// non-reflowable even when this throws.
			SetFlag(c_flgReflowable, false);
			if (AllowNonReflowableDocs)
				return;
			throw new Exception(Strings.C1PrintDocument.Errors.NonReflowableDocsNotAllowed);
		}

		internal void RebuildCurrentPageLayout()
		{
			// Prepares _currentPageLayout for the page numbered _curPageNo. If it no longer equals
			// the copy saved by the previous rebuild, it was edited in the meantime
			// (CurrentPageLayout exposes it during generation). In that case the edits are kept
			// and only its new header, footer, watermark and overlay are recorded. Otherwise it is
			// rebuilt from the Default pattern, one page pattern, then the render-object and user
			// layouts, and a copy is saved.
			if (!_currentPageLayout.Compare(_savedCurrentPageLayout))
			{
				if (_currentPageLayout.PageHeader != _savedCurrentPageLayout.PageHeader && _currentPageLayout.PageHeader != null)
					AddAdditionalObject(_currentPageLayout.PageHeader);
				if (_currentPageLayout.PageFooter != _savedCurrentPageLayout.PageFooter && _currentPageLayout.PageFooter != null)
					AddAdditionalObject(_currentPageLayout.PageFooter);
				if (_currentPageLayout.Watermark != _savedCurrentPageLayout.Watermark && _currentPageLayout.Watermark != null)
					AddAdditionalObject(_currentPageLayout.Watermark);
				if (_currentPageLayout.Overlay != _savedCurrentPageLayout.Overlay && _currentPageLayout.Overlay != null)
					AddAdditionalObject(_currentPageLayout.Overlay);
				return;
			}

			_currentPageLayout.AssignFrom(PageLayouts.Default, false, false);
			// Page 1 takes FirstPage when it is defined; otherwise an odd page number such as 1 or
			// 3 uses OddPages and an even one uses EvenPages.
			if (_curPageNo == 1 && PageLayouts.FirstPage != null)
				_currentPageLayout.MixWith(PageLayouts.FirstPage);
			else if (_processLastPageLayout)
				_currentPageLayout.MixWith(PageLayouts.LastPage);
			else if (_curPageNo % 2 == 0)
				_currentPageLayout.MixWith(PageLayouts.EvenPages);
			else
				_currentPageLayout.MixWith(PageLayouts.OddPages);
			_currentPageLayout.MixWith(_renderObjectPageLayout);
			_currentPageLayout.MixWith(_userPageLayout);
			// The first and last pages drop the header or footer when the matching
			// Print-on-first-page or Print-on-last-page setting is off.
			if (_curPageNo == 1)
			{
				if (!PageLayouts.PrintHeaderOnFirstPage)
					_currentPageLayout.PageHeader = null;
				if (!PageLayouts.PrintFooterOnFirstPage)
					_currentPageLayout.PageFooter = null;
			}
			else if (_processLastPageLayout)
			{
				if (!PageLayouts.PrintHeaderOnLastPage)
					_currentPageLayout.PageHeader = null;
				if (!PageLayouts.PrintFooterOnLastPage)
					_currentPageLayout.PageFooter = null;
			}
			_savedCurrentPageLayout.AssignFrom(_currentPageLayout, false, false);
		}

		internal void RestoreRenderObjectPageLayout(object pageLayoutKey)
		{
			// Restores the render-object layout saved under pageLayoutKey by
			// MixWithRenderObjectPageLayout and removes the saved copy; an unknown key does
			// nothing.
			if (!_renderObjectPageLayoutsStack.Contains(pageLayoutKey))
				return;
			_renderObjectPageLayout.AssignFrom((PageLayout)_renderObjectPageLayoutsStack[pageLayoutKey], false, false);
			_renderObjectPageLayoutsStack.Remove(pageLayoutKey);
		}

		internal void MixWithRenderObjectPageLayout(PageLayout pageLayout, object pageLayoutKey)
		{
			// With a key, a copy of the current render-object layout is saved first, so
			// RestoreRenderObjectPageLayout can undo this mix; with a null key the mix cannot be
			// undone.
			if (pageLayoutKey != null)
				_renderObjectPageLayoutsStack[pageLayoutKey] = _renderObjectPageLayout.Clone(false);
			_renderObjectPageLayout.MixWith(pageLayout);
		}
		#endregion internal functions

		#region internal properties
		internal DocumentHeader Header
		{
			get { return _header; }
		}

		internal DocumentFooter Footer
		{
			get { return _footer; }
		}

		internal DocumentOverlay Overlay
		{
			get { return _overlay; }
		}

		internal DocumentWatermark WaterMark
		{
			get { return _waterMark; }
		}

		internal Utils.FC FC
		{
			get { return _fc; }
		}

		internal double MinResolvedUnit
		{
			get { return _fc.ComparePrecision * 1000; }
		}

		internal int ProgressMax
		{
			get { return _progressMax; }
			set { _progressMax = value; }
		}

		/// <summary>
		/// Created on first access. ShouldSerializeAdditionalObjects skips it while it is empty,
		/// and ClearGeneratedInfo resets it to null.
		/// </summary>
		[System.Xml.Serialization.XmlElement("AdditionalObjects")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[C1.FenleVel.Serialization.C1CollectionSerialization(false, true)]
		internal ArrayList AdditionalObjects
		{
			get
			{
				if (_additionalObjects == null)
					_additionalObjects = new ArrayList();
				return _additionalObjects;
			}
		}

		/// <summary>
		/// Paper size from UpdatePrinterPaperSize, in resolved units.
		/// </summary>
		internal double PrinterPaperWidth
		{
			get { return _printerPaperWidth; }
		}

		internal double PrinterPaperHeight
		{
			get { return _printerPaperHeight; }
		}

		internal bool GenerationStopped
		{
			// True once MaxPages stopped page creation or a cancel was requested.
			get { return _maxPossiblePages || _cancel; }
		}

		internal ScriptEngineBase ScriptEngine
		{
			get { return _scriptEngine; }
		}

		internal static bool IsUserInteractive
		{
			get { return s_isUserInteractive; }
		}
		#endregion internal properties

		#region public functions
		/// <summary>
		/// Clears the document's attributes and collections.
		/// </summary>
		public void Clear()
		{
			// Not allowed during generation. Restores defaults and empties content, layouts,
			// scripts, options and pages; the warning list and the creation graphics are kept.
			CheckNotGenerating();
			SetPropertiesToDefault();
			_documentInfo = new DocumentInfo();
			_embeddedFonts.ClearExceptInitialized();
			_style.Clear();
			_body.Clear();
			_outlines.Clear();
			_dictionary.Clear();
			_tags.Clear();
			_pageLayouts.Clear();
            _scriptingOptions.Reset();
			_compatibilityOptions.Reset();
			_pages.Clear();
			_additionalObjects = null;
			_documentStartingScript = null;
			_documentEndedScript = null;
			_pageConfigureScript = null;
			_errorScript = null;
			_dataSchema.Clear();
			_usageInfo.Clear();
			_documentFonts.Clear();
		}

		/// <summary>
		/// Saves the document to the file.
		/// </summary>
		/// <param name="fileName">Name of file to save a document to.</param>
		public void Save(string fileName)
		{
			// Serializer.GetFormat picks the format from the file name.
			Save(fileName, C1.FenleVel.Serialization.Serializer.GetFormat(fileName));
		}

        /// <summary>
        /// Saves the document to the file in the specified data format.
        /// </summary>
        /// <param name="fileName">Name of file to save a document to.</param>
	    /// <param name="documentFormat">The format of the document</param>
        public void Save(string fileName, C1DocumentFormatEnum documentFormat)
        {
            // The busy state is Saving while this runs and returns to Ready in finally, even when
            // serialization throws.
            SetBusyState(BusyStateEnum.Saving);
            try
            {
                // System information exists only while serializing, so it is written into the file
                // but not kept on the document.
                _systemInfo = new SystemInfo();
                _systemInfo.Initialize();
                CreateSerializer().Serialize(fileName, this, documentFormat);
                // Recorded only after a successful write.
                _usageInfo.LastFileName = fileName;
            }
            finally
            {
                _systemInfo = null;
                SetBusyState(BusyStateEnum.Ready);
            }
        }

		/// <summary>
		/// Saves the document to the stream in .c1d (xml) data format.
		/// </summary>
		/// <param name="stream">Stream instance to save into.</param>
		public void Save(Stream stream)
		{
			Save(stream, C1DocumentFormatEnum.C1d);
		}

		/// <summary>
		/// Saves the document to the stream in the specified data format.
		/// </summary>
		/// <param name="stream">Stream instance to save into.</param>
	    /// <param name="documentFormat">The format of the document to be saved into the stream.</param>
        public void Save(Stream stream, C1DocumentFormatEnum documentFormat)
        {
            SetBusyState(BusyStateEnum.Saving);
            try
            {
                _systemInfo = new SystemInfo();
                _systemInfo.Initialize();
                CreateSerializer().Serialize(stream, this, documentFormat);
            }
            finally
            {
                _systemInfo = null;
                SetBusyState(BusyStateEnum.Ready);
            }
        }

		/// <summary>
		/// Loads the document from the stream in .c1d (xml) data format. 
		/// </summary>
		/// <param name="stream">Stream instance to load from.</param>
		public void Load(Stream stream)
		{
			Load(stream, C1DocumentFormatEnum.C1d);
		}

		/// <summary>
		/// Loads the document from the stream in the specified data format.
		/// </summary>
		/// <param name="stream">Stream instance to load from.</param>
	    /// <param name="documentFormat">The data format of the serialized document in the stream.</param>
        public void Load(Stream stream, C1DocumentFormatEnum documentFormat)
        {
            SetBusyState(BusyStateEnum.Loading);
            try
            {
				// Cleared first so loaded data does not merge into existing content. A failed load
				// clears again, so no partial document remains, and then rethrows with version
				// details.
				this.Clear();
                Serialization.Serializer serializer = CreateSerializerStatic();
                try
                {
                    serializer.Deserialize(stream, this, documentFormat);
                }
                catch (Exception e)
                {
                    this.Clear();
                    ThrowDeserializeError(serializer, e);
                }
            }
            finally
            {
                SetBusyState(BusyStateEnum.Ready);
            }
        }

		/// <summary>
		/// Loads the document from the file that is in .c1d (xml) data format.
		/// </summary>
		/// <param name="fileName">Name of the file to load the document from.</param>
        public void Load(string fileName)
        {
            this.Load(fileName, Serialization.Serializer.GetFormat(fileName));
        }

		/// <summary>
		/// Loads the document from the file in the specified data format.
		/// </summary>
		/// <param name="fileName">Name of the file to load the document from.</param>
	    /// <param name="documentFormat">The data format of the serialized document in the file.</param>
        public void Load(string fileName, C1DocumentFormatEnum documentFormat)
        {
            SetBusyState(BusyStateEnum.Loading);
            try
            {
                this.Clear();
                Serialization.Serializer serializer = CreateSerializerStatic();
                try
                {
                    serializer.Deserialize(fileName, this, documentFormat);
                    // Recorded only when loading succeeds.
                    _usageInfo.LastFileName = fileName;
                }
                catch (Exception e)
                {
                    this.Clear();
                    ThrowDeserializeError(serializer, e);
                }
            }
            finally
            {
                SetBusyState(BusyStateEnum.Ready);
            }
        }

        /// <summary>
        /// Imports the document from the file in the specified data format.
        /// </summary>
        /// <param name="fileName">Name of the file to load the document from.</param>
        /// <param name="documentFormat">The data format of the serialized document in the file.</param>
        /// <returns>Document</returns>
        public static C1PrintDocument FromFile(string fileName, C1DocumentFormatEnum documentFormat)
        {
            Serialization.Serializer serializer = CreateSerializerStatic();
            try
            {
                // A null target lets the serializer create the document.
                return (C1.FenleVel.C1PrintDocument)serializer.Deserialize(fileName, null, documentFormat);
            }
            catch (Exception e)
            {
                ThrowDeserializeError(serializer, e);
                // Never reached, because ThrowDeserializeError always throws.
                return null;
            }
        }

        /// <summary>
        /// Imports the document from the file in .c1d (xml) data format.
        /// </summary>
        /// <param name="fileName">Name of the file to load the document from.</param>
        /// <returns>Document</returns>
        public static C1PrintDocument FromFile(string fileName)
        {
            return FromFile(fileName, Serialization.Serializer.GetFormat(fileName));
        }

        /// <summary>
        /// Imports the document from the stream in the specified format.
        /// </summary>
        /// <param name="stream">Stream instance to load from.</param>
        /// <param name="documentFormat">The data format of the serialized document in the stream..</param>
        /// <returns>Document</returns>
        public static C1PrintDocument FromStream(Stream stream, C1DocumentFormatEnum documentFormat)
        {
            Serialization.Serializer serializer = CreateSerializerStatic();
            try
            {
                return (C1.FenleVel.C1PrintDocument)serializer.Deserialize(stream, null, documentFormat);
            }
            catch (Exception e)
            {
                ThrowDeserializeError(serializer, e);
                return null;
            }
        }

        /// <summary>
        /// Imports the document from the stream in .c1d (xml) data format.
        /// </summary>
        /// <param name="stream">Stream instance to load from.</param>
        /// <returns>Document</returns>
        public static C1PrintDocument FromStream(Stream stream)
        {
            return FromStream(stream, C1DocumentFormatEnum.C1d);
        }

		/// <summary>
		/// Searches for the best printer to be used as measurement device (see MeasurementDevice property).
		/// The best printer is usualy a printer with maximum resolution.
		/// If no printers found at all, measurement device is switched to screen ( see MeasurementDevice property)
		/// and the warning message is displayed.
		/// </summary>
		public static void SelectBestMeasurementDevice()
		{
			// Releases the current shared device, then picks the best printer by passing 300 to
			// FindBestPrinter. When there is no printer, or its context cannot be created, screen
			// graphics are used. The no-printers warning appears only on the first selection and
			// only when it is not turned off. MeasurementDpi follows the chosen graphics.
			if (s_MeasurementGraphics != null)
			{
				s_MeasurementGraphics.Dispose();
				s_MeasurementGraphics = null;
			}
			if (s_MeasurementDc != IntPtr.Zero)
			{
				Win32.DeleteDC(s_MeasurementDc);
				s_MeasurementDc = IntPtr.Zero;
			}

			s_MeasurementPrinterName = PrinterUtil.FindBestPrinter(300);
			if (s_MeasurementPrinterName == null)
			{
				if (s_MeasurementFirst && ! Forms.WarningForm.IsWarningDisabled(c_RegKeyDisableNoPrintersWarning))
                    Forms.WarningForm.ShowWarning(Strings.C1PrintDocument.NoPrintersWarning, c_RegKeyDisableNoPrintersWarning);
				s_MeasurementDevice = MeasurementDeviceEnum.Screen;
				s_MeasurementGraphics = Graphics.FromHwnd(IntPtr.Zero);
				s_MeasurementDc = IntPtr.Zero;
			}
			else
			{
				s_MeasurementDc = PrinterUtil.CreatePrinterIC(s_MeasurementPrinterName);
				if (s_MeasurementDc == IntPtr.Zero)
				{
					s_MeasurementPrinterName = null;
					s_MeasurementDevice = MeasurementDeviceEnum.Screen;
					s_MeasurementGraphics = Graphics.FromHwnd(IntPtr.Zero);
				}
				else
				{
					s_MeasurementDevice = MeasurementDeviceEnum.Printer;
					s_MeasurementGraphics = Graphics.FromHdc(s_MeasurementDc);
				}
			}
			s_MeasurementDpi = s_MeasurementGraphics.DpiX;
		}

		public double FromRU(double value, UnitTypeEnum destType, float destDpi)
		{
			// The FromRU overloads convert values from the resolved unit to another unit at a
			// target DPI, using CreationDpi as the source DPI; overloads without a DPI use
			// CreationDpi for both.
			return Utils.ConvertUnits(value, _resolvedUnit, destType, CreationDpi, destDpi);
		}

		public RectangleD FromRU(RectangleD value, UnitTypeEnum destType, float destDpiX, float destDpiY)
		{
			return new RectangleD(FromRU(value.X, destType, destDpiX), FromRU(value.Y, destType, destDpiY),
				FromRU(value.Width, destType, destDpiX), FromRU(value.Height, destType, destDpiY));
		}

		public void FromRU(Region region, UnitTypeEnum destType, float destDpiX, float destDpiY)
		{
			// Scales the region in place, on each axis, by the ratio of one resolved unit to the
			// destination unit.
			float scaleX = (float)Utils.ConvertUnits(1, _resolvedUnit, destType, CreationDpi, destDpiX);
			float scaleY = (float)Utils.ConvertUnits(1, _resolvedUnit, destType, CreationDpi, destDpiY);
			using (System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix(scaleX, 0, 0, scaleY, 0, 0))
			{
				region.Transform(matrix);
			}
		}

		public OffsetsD FromRU(OffsetsD value, UnitTypeEnum destType, float destDpiX, float destDpiY)
		{
			return new OffsetsD(FromRU(value.Left, destType, destDpiX), FromRU(value.Top, destType, destDpiY),
				FromRU(value.Right, destType, destDpiX), FromRU(value.Bottom, destType, destDpiY));
		}

		public double FromRU(double value, UnitTypeEnum destType)
		{
			return FromRU(value, destType, CreationDpi);
		}

		public RectangleD FromRU(RectangleD value, UnitTypeEnum destType)
		{
			return FromRU(value, destType, CreationDpi, CreationDpi);
		}

		public OffsetsD FromRU(OffsetsD value, UnitTypeEnum destType)
		{
			return FromRU(value, destType, CreationDpi, CreationDpi);
		}

		public PointD FromRU(PointD value, UnitTypeEnum destType, float destDpiX, float destDpiY)
		{
			return new PointD(FromRU(value.X, destType, destDpiX), FromRU(value.Y, destType, destDpiY));
		}

		public int FromRU(double value, float destDpi, bool truncate)
		{
			// Converts to device pixels, truncating or rounding.
			if (truncate)
				return (int)Utils.ConvertUnits(value, _resolvedUnit, UnitTypeEnum.Pixel, CreationDpi, destDpi);
			return Utils.Round(Utils.ConvertUnits(value, _resolvedUnit, UnitTypeEnum.Pixel, CreationDpi, destDpi));
		}

		public System.Drawing.Rectangle FromRU(RectangleD value, float destDpiX, float destDpiY)
		{
			return FromRU(value, destDpiX, destDpiY, false);
		}

		public System.Drawing.Rectangle FromRU(RectangleD value, float destDpiX, float destDpiY, bool truncate)
		{
			// Converts a rectangle to device pixels. When a non-zero extent rounds to a single
			// pixel edge, the far edge moves out by one so the rectangle stays at least one pixel
			// wide. Left 10.2 and Right 10.4 both round to 10, Right becomes 11, and the width is
			// max(0, 1) = 1. Width and height are never smaller than the edge difference.
			int left = FromRU(value.Left, destDpiX, truncate);
			int top = FromRU(value.Top, destDpiY, truncate);
			int right = FromRU(value.Right, destDpiX, truncate);
			int bottom = FromRU(value.Bottom, destDpiY, truncate);
			int width = FromRU(value.Width, destDpiX, truncate);
			int height = FromRU(value.Height, destDpiY, truncate);
			if (left == right && !FC.EQ(value.Left, value.Right))
				right++;
			if (top == bottom && !FC.EQ(value.Top, value.Bottom))
				bottom++;
			height = Math.Max(height, bottom - top);
			width = Math.Max(width, right - left);
			return new System.Drawing.Rectangle(left, top, width, height);
		}

		public OffsetsI FromRU(OffsetsD value, float destDpiX, float destDpiY, bool truncate)
		{
			return new OffsetsI(FromRU(value.Left, destDpiX, truncate), FromRU(value.Top, destDpiY, truncate),
				FromRU(value.Right, destDpiX, truncate), FromRU(value.Bottom, destDpiY, truncate));
		}

		public double ToRU(double value, UnitTypeEnum srcType, float srcDpi)
		{
			// The ToRU overloads convert in the other direction, into the resolved unit, with
			// CreationDpi as the target DPI.
			return Utils.ConvertUnits(value, srcType, _resolvedUnit, srcDpi, CreationDpi);
		}

		public RectangleD ToRU(RectangleD value, UnitTypeEnum srcType, float srcDpiX, float srcDpiY)
		{
			return new RectangleD(ToRU(value.X, srcType, srcDpiX), ToRU(value.Y, srcType, srcDpiY),
				ToRU(value.Width, srcType, srcDpiX), ToRU(value.Height, srcType, srcDpiY));
		}

		public double ToRU(double value, UnitTypeEnum srcType)
		{
			return ToRU(value, srcType, CreationDpi);
		}

		public RectangleD ToRU(RectangleD value, UnitTypeEnum srcType)
		{
			return ToRU(value, srcType, CreationDpi, CreationDpi);
		}

		public double ConvertUnit(Unit source, UnitTypeEnum destUnitType)
		{
			// Converts an absolute Unit and reads Default as DefaultUnit. This overload rejects
			// Pixel as the target because it passes no destination DPI; the next overload takes
			// one.
			LengthAbs length = source.AsUnit as LengthAbs;
			if (length == null)
				throw new Exception(Strings.Unit.Errors.UnitIsNotAbs);
			if (destUnitType == UnitTypeEnum.Pixel)
				throw new Exception(Strings.Unit.Errors.CantConvertFromPixels);
			UnitTypeEnum srcUnit = length.Units == UnitTypeEnum.Default ? _defaultUnit : length.Units;
			return Utils.ConvertUnits(length.Value, srcUnit, destUnitType, CreationDpi, 0);
		}

		public double ConvertUnit(Unit source, UnitTypeEnum destUnitType, float destDpi)
		{
			LengthAbs length = source.AsUnit as LengthAbs;
			if (length == null)
				throw new Exception(Strings.Unit.Errors.UnitIsNotAbs);
			UnitTypeEnum srcUnit = length.Units == UnitTypeEnum.Default ? _defaultUnit : length.Units;
			return Utils.ConvertUnits(length.Value, srcUnit, destUnitType, CreationDpi, destDpi);
		}

		public bool EditTags()
		{
			// Returns false without a dialog when there are no tags, or when no tag is both shown
			// in the dialog and has input parameters; otherwise returns the dialog's result.
			if (_tags == null || _tags.Count <= 0)
				return false;
			bool hasEditableTags = false;
			foreach (Tag tag in _tags)
			{
				if (tag.ShowInDialog && tag.GetInputParams() != null)
				{
					hasEditableTags = true;
					break;
				}
			}
			if (!hasEditableTags)
				return false;
			return Forms.TagsInputFormBase.DoEditTags(this);
		}

		public bool Reflow()
		{
			// A GenerateDocument handler replaces the built-in generation, and Reflow then returns
			// true whatever warnings occur.
			if (_generateDocument == null)
				return Generate();
			OnGenerateDocument();
			return true;
		}

		public bool Generate()
		{
			return Generate(RefreshModeEnum.RefreshCalculatedValues);
		}

		public bool Generate(RefreshModeEnum refreshMode)
		{
			// Runs a full generation: events, script engine and starting script, the optional tags
			// dialog, body layout from the first page, last-page layout, page counts and embedded
			// fonts. Returns true when no warnings were recorded. The finally part always clears
			// working state, stamps dates, runs the ended script and returns to Ready before
			// DocumentEnded is raised.
			CheckNotGenerating();
			// DocumentStarting is raised before the busy state changes, so handlers still see the
			// previous state.
			DoDocumentStarting();
			SetBusyState(BusyStateEnum.Generating);
			_cancel = false;
			_creationMode = DocumentCreationMode.Generate;
			SetFlag(c_flgReflowable, true);
			try
			{
				// RefreshDataBinding selects clearing of generated copies, and
				// RefreshCalculatedValues selects clearing of calculated style values.
				ClearGeneratedInfo((refreshMode & RefreshModeEnum.RefreshDataBinding) != 0, (refreshMode & RefreshModeEnum.RefreshCalculatedValues) != 0);
				InitializeScriptEngine();
				OnDocumentStarting();
				AddNagOverlay();
				// With ShowTagsInputDialog set, generation continues only when EditTags returns
				// true.
				if (!ShowTagsInputDialog || EditTags())
				{
					// A MaxPages of 0 produces no pages; a negative value means unlimited.
					if (MaxPages < 0 || MaxPages > 0)
					{
						UpdatePrinterPaperSize();
						// The starting progress maximum is the number of nested body objects;
						// OnPutFragment refines it.
						if (_body.HasChildren)
							_progressMax = _body.Children.GetNestedObjectCount();
						else
							_progressMax = 0;
						Style.ResolveStyleProperties(this, this.Style, this.Style);
						C1Page firstPage = AddPage(0, 0);
						_body.Generate(firstPage);
						// The final page's PageAdded is still pending after the body is generated.
						if (_lastAddedPage != null)
							OnPageAdded(_lastAddedPage);
						ProcessLastPageLayout();
						UpdatePageCount();
						BuildEmbeddedFonts();
					}
				}
				return _warnings.Count <= 0;
			}
			finally
			{
				FinalizeScriptEngine();
				ClearTemporaryInfo();
				UpdateDates();
				OnDocumentEnded();
				SetBusyState(BusyStateEnum.Ready);
				DoDocumentEnded();
			}
		}

		public void NewPage(PageLayout pageLayout, PageDirectionEnum direction)
		{
			// Forces a page break during generation. This makes the document non-reflowable, which
			// throws unless AllowNonReflowableDocs is set. A given layout replaces the user layout
			// for the following pages.
			CheckGenerating();
			CheckAllowNonReflowableDocs();
			if (pageLayout != null)
				_userPageLayout.AssignFrom(pageLayout, false, false);
			C1Page page;
			Body.NewPage(direction, null, out page);
		}

		public void NewPage(PageLayout pageLayout)
		{
			NewPage(pageLayout, PageDirectionEnum.Default);
		}

		public void NewPage()
		{
			NewPage((PageLayout)null, PageDirectionEnum.Default);
		}

		public void NewColumn()
		{
			CheckGenerating();
			CheckAllowNonReflowableDocs();
			PageColumn column;
			Body.NewColumn(null, out column);
		}

		public void NewLine()
		{
			CheckGenerating();
			CheckAllowNonReflowableDocs();
			// Line breaks exist only in inline left-to-right stacking.
			if (Stacking != StackingRulesEnum.InlineLeftToRight)
				throw new Exception(string.Format(Strings.DocumentBody.Errors.NewInlineLineCanBeUsedOnlyInInlineFlow, Stacking));
			Body.NewLine();
		}

		public bool StartDoc()
		{
			// Opens step-by-step generation: the document stays in the Generating state until
			// EndDoc, and content is added through the RenderBlock, RenderInline and RenderDirect
			// methods. Unlike Generate, the starting script runs before previous results are
			// cleared, everything is always cleared, and the first page is created immediately.
			CheckNotGenerating();
			DoDocumentStarting();
			SetBusyState(BusyStateEnum.Generating);
			_creationMode = DocumentCreationMode.StartEndDoc;
			SetFlag(c_flgReflowable, true);
			InitializeScriptEngine();
			OnDocumentStarting();
			ClearGeneratedInfo(true, true);
			ClearTemporaryInfo();
			UpdatePrinterPaperSize();
			AddNagOverlay();
			Style.ResolveStyleProperties(this, this.Style, this.Style);
			C1Page firstPage = AddPage(0, 0);
			_body.StartDoc(firstPage);
			return true;
		}

		public bool EndDoc()
		{
			// Finishes StartDoc mode with the same closing steps as Generate, then reports
			// progress 1 and returns to Ready. Returns true when there are no warnings.
			CheckGenerating();
			_body.EndDoc();
			if (_lastAddedPage != null)
				OnPageAdded(_lastAddedPage);
			ProcessLastPageLayout();
			UpdatePageCount();
			BuildEmbeddedFonts();
			UpdateDates();
			OnDocumentEnded();
			FinalizeScriptEngine();
			ClearTemporaryInfo();
			OnLongOperation(1, false);
			SetBusyState(BusyStateEnum.Ready);
			DoDocumentEnded();
			return _warnings.Count <= 0;
		}

		public bool CanRenderBlock()
		{
			return IsGenerating && IsStartEndDocMode;
		}

		public bool CanRenderDirect()
		{
			return IsGenerating && IsStartEndDocMode;
		}

		public bool IsInlineStarted()
		{
			return IsGenerating && _body.CurrentInlineInfo != null;
		}

		public bool RenderBlock(RenderObject ro)
		{
			// Closes any open inline paragraph and any open block or direct graphics first, so
			// content keeps the order of the calls.
			CheckCanRenderBlock();
			RenderInlineEnd();
			RenderBlockGraphicsEnd();
			RenderDirectGraphicsEnd();
			return _body.RenderBlock(ro);
		}

		public bool RenderDirect(Unit x, Unit y, RenderObject ro)
		{
			CheckCanRenderDirect();
			RenderInlineEnd();
			RenderBlockGraphicsEnd();
			RenderDirectGraphicsEnd();
			ro.X = x;
			ro.Y = y;
			return _body.RenderDirect(ro);
		}

		/// <summary>
		/// A null width or height means auto here, unlike the RenderBlock helpers, where a null
		/// width means the parent's width.
		/// </summary>
		public bool RenderDirect(Unit x, Unit y, RenderObject ro, object width, object height)
		{
			if (width == null)
				ro.Width = Unit.Auto;
			else
				ro.Width = Unit.FromObject(width);
			if (height == null)
				ro.Height = Unit.Auto;
			else
				ro.Height = Unit.FromObject(height);
			return RenderDirect(x, y, ro);
		}

		public void AddAnchor(string name, string description, object userData)
		{
			// Needs StartDoc/EndDoc mode; the body records the anchor.
			CheckStartEndDocMode();
			_body.AddAnchor(name, description, userData);
		}

		public void AddAnchor(string name, string description)
		{
			AddAnchor(name, description, null);
		}

		public void AddAnchor(string name)
		{
			AddAnchor(name, null, null);
		}

		/// <summary>
		/// A null width means the parent's width and a null height means auto. Vertical splitting
		/// is allowed, and a style's non-inherited values are copied onto the object.
		/// </summary>
		public bool RenderBlockRichText(string rtf, object width, object height, Style style)
		{
			RenderRichText rrt = new RenderRichText(this);
			rrt.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
			if (width == null)
				rrt.Width = new Unit(LengthRef.Predefined.ParentWidth);
			else
				rrt.Width = Unit.FromObject(width);
			if (height == null)
				rrt.Height = Unit.Auto;
			else
				rrt.Height = Unit.FromObject(height);
			if (style != null)
				rrt.Style.AssignNonInheritedFrom(style);
			rrt.Rtf = rtf;
			return _body.RenderBlock(rrt);
		}

		public bool RenderBlockRichText(string rtf, object width)
		{
			return RenderBlockRichText(rtf, width, null, null);
		}

		public bool RenderBlockRichText(string rtf)
		{
			return RenderBlockRichText(rtf, null, null, null);
		}

		public bool RenderBlockImage(System.Drawing.Image image, object width, object height, Style style)
		{
			RenderImage ri = new RenderImage(this);
			if (width == null)
				ri.Width = new Unit(LengthRef.Predefined.ParentWidth);
			else
				ri.Width = Unit.FromObject(width);
			if (height == null)
				ri.Height = Unit.Auto;
			else
				ri.Height = Unit.FromObject(height);
			if (style != null)
				ri.Style.AssignNonInheritedFrom(style);
			ri.Image = image;
			return _body.RenderBlock(ri);
		}

		/// <summary>
		/// This overload sets only the image alignment instead of a whole style.
		/// </summary>
		public bool RenderBlockImage(System.Drawing.Image image, object width, object height, ImageAlign imageAlign)
		{
			RenderImage ri = new RenderImage(this);
			if (width == null)
				ri.Width = new Unit(LengthRef.Predefined.ParentWidth);
			else
				ri.Width = Unit.FromObject(width);
			if (height == null)
				ri.Height = Unit.Auto;
			else
				ri.Height = Unit.FromObject(height);
			ri.Style.ImageAlign = imageAlign;
			ri.Image = image;
			return _body.RenderBlock(ri);
		}

		public bool RenderBlockImage(System.Drawing.Image image)
		{
			return RenderBlockImage(image, null, null, (Style)null);
		}

		/// <summary>
		/// The RenderBlockText overloads build text through BuildRenderText. In the font overloads
		/// a null font keeps the inherited one, while the color and alignment arguments are always
		/// applied.
		/// </summary>
		public bool RenderBlockText(string text)
		{
			return _body.RenderBlock(BuildRenderText(text, null, null));
		}

		public bool RenderBlockText(string text, Style style)
		{
			RenderText rt = BuildRenderText(text, null, null);
			if (style != null)
				rt.Style.AssignNonInheritedFrom(style);
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, Font font, System.Windows.Media.Color textColor, AlignHorzEnum horzAlign)
		{
			RenderText rt = BuildRenderText(text, null, null);
			if (font != null)
				rt.Style.Font = font;
			rt.Style.TextColor = textColor;
			rt.Style.TextAlignHorz = horzAlign;
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, Font font)
		{
			RenderText rt = BuildRenderText(text, null, null);
			if (font != null)
				rt.Style.Font = font;
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, Font font, System.Windows.Media.Color textColor)
		{
			RenderText rt = BuildRenderText(text, null, null);
			if (font != null)
				rt.Style.Font = font;
			rt.Style.TextColor = textColor;
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, Font font, AlignHorzEnum horzAlign)
		{
			RenderText rt = BuildRenderText(text, null, null);
			if (font != null)
				rt.Style.Font = font;
			rt.Style.TextAlignHorz = horzAlign;
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, AlignHorzEnum horzAlign)
		{
			RenderText rt = BuildRenderText(text, null, null);
			rt.Style.TextAlignHorz = horzAlign;
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, System.Windows.Media.Color textColor)
		{
			RenderText rt = BuildRenderText(text, null, null);
			rt.Style.TextColor = textColor;
			return _body.RenderBlock(rt);
		}

		public bool RenderBlockText(string text, object width, object height, Style style)
		{
			RenderText rt = BuildRenderText(text, width, height);
			if (style != null)
				rt.Style.AssignNonInheritedFrom(style);
			return _body.RenderBlock(rt);
		}

		/// <summary>
		/// Always starts a new inline paragraph and closes any open one.
		/// </summary>
		public bool RenderInlineBegin(Style style, object width, object height)
		{
			return RenderInlineBegin(width, height, style, true);
		}

		public void RenderInlineEnd()
		{
			if (_body.CurrentInlineInfo != null)
				_body.RenderInlineEnd();
		}

		/// <summary>
		/// Adds to the open inline paragraph, or starts one with width and height. The style goes
		/// to the paragraph object, not to the paragraph.
		/// </summary>
		public bool RenderInline(ParagraphObject po, object width, object height, Style style)
		{
			RenderInlineBegin(width, height, null, false);
			if (style != null)
				po.Style.AssignNonInheritedFrom(style);
			return _body.RenderInline(po);
		}

		public bool RenderInlineText(string text, Style style)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphText pt = new ParagraphText(text);
			if (style != null)
				pt.Style.AssignNonInheritedFrom(style);
			return _body.RenderInline(pt);
		}

		public bool RenderInlineText(string text, Font font, System.Windows.Media.Color textColor)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphText pt = new ParagraphText(text);
			if (font != null)
				pt.Style.Font = font;
			pt.Style.TextColor = textColor;
			return _body.RenderInline(pt);
		}

		public bool RenderInlineText(string text, Font font)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphText pt = new ParagraphText(text);
			if (font != null)
				pt.Style.Font = font;
			return _body.RenderInline(pt);
		}

		public bool RenderInlineText(string text, System.Windows.Media.Color textColor)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphText pt = new ParagraphText(text);
			pt.Style.TextColor = textColor;
			return _body.RenderInline(pt);
		}

		/// <summary>
		/// The new font is the open paragraph's font with fontStyle applied; the RenderInlineBegin
		/// call above makes sure that paragraph exists.
		/// </summary>
		public bool RenderInlineText(string text, System.Drawing.FontStyle fontStyle)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphText pt = new ParagraphText(text);
			pt.Style.Font = new Font((Font)_body.CurrentInlineParagraph.Style.GetFont(null), fontStyle);
			return _body.RenderInline(pt);
		}

		public bool RenderInlineText(string text)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphText pt = new ParagraphText(text);
			return _body.RenderInline(pt);
		}

		public bool RenderInlineImage(System.Drawing.Image image)
		{
			RenderInlineBegin(null, null, null, false);
			return _body.RenderInline(new ParagraphImage(image));
		}

		public bool RenderInlineImage(System.Drawing.Image image, Style style)
		{
			RenderInlineBegin(null, null, null, false);
			ParagraphImage pi = new ParagraphImage(image);
			if (style != null)
				pi.Style.AssignNonInheritedFrom(style);
			return _body.RenderInline(pi);
		}

		public bool RenderBlockGraphicsBegin()
		{
			// Only one block graphics object may be open at a time.
			CheckCanRenderBlock();
			if (CurrentBlockRenderGraphics != null)
				throw new Exception(Strings.C1PrintDocument.Errors.RenderBlockGraphicsBegin);
			return _body.RenderBlockGraphicsBegin();
		}

		public bool RenderBlockGraphicsEnd()
		{
			return _body.RenderBlockGraphicsEnd();
		}

		/// <summary>
		/// Shape helpers set the shape's own size and angles. Passing a style copies its
		/// non-inherited values, while the LineDef overloads set the line and the fill.
		/// </summary>
		public bool RenderBlockArc(Unit width, Unit height, float startAngle, float sweepAngle, Style style)
		{
			RenderArc ra = new RenderArc(this);
			ra.Arc.Width = width;
			ra.Arc.Height = height;
			ra.Arc.StartAngle = startAngle;
			ra.Arc.SweepAngle = sweepAngle;
			ra.Style.AssignNonInheritedFrom(style);
			return RenderBlock(ra);
		}

		public bool RenderBlockArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderArc ra = new RenderArc(this);
			ra.Arc.Width = width;
			ra.Arc.Height = height;
			ra.Arc.StartAngle = startAngle;
			ra.Arc.SweepAngle = sweepAngle;
			ra.Style.ShapeLine = line;
			ra.Style.ShapeFillColor = fillColor;
			return RenderBlock(ra);
		}

		public bool RenderBlockArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderArc ra = new RenderArc(this);
			ra.Arc.Width = width;
			ra.Arc.Height = height;
			ra.Arc.StartAngle = startAngle;
			ra.Arc.SweepAngle = sweepAngle;
			ra.Style.ShapeLine = line;
			ra.Style.ShapeFillBrush = fillBrush;
			return RenderBlock(ra);
		}

		/// <summary>
		/// Overloads without a fill use a transparent fill.
		/// </summary>
		public bool RenderBlockArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line)
		{
			return RenderBlockArc(width, height, startAngle, sweepAngle, line, Utils.TransparentColor);
		}

		public bool RenderBlockArc(Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			return RenderBlockArc(width, height, startAngle, sweepAngle, new LineDef(lineThickness, lineColor), fillColor);
		}

		public bool RenderBlockArc(Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			return RenderBlockArc(width, height, startAngle, sweepAngle, lineColor, lineThickness, Utils.TransparentColor);
		}

		public bool RenderBlockEllipse(Unit width, Unit height, Style style)
		{
			RenderEllipse re = new RenderEllipse(this);
			re.Ellipse.Width = width;
			re.Ellipse.Height = height;
			re.Style.AssignNonInheritedFrom(style);
			return RenderBlock(re);
		}

		public bool RenderBlockEllipse(Unit width, Unit height, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderEllipse re = new RenderEllipse(this);
			re.Ellipse.Width = width;
			re.Ellipse.Height = height;
			re.Style.ShapeLine = line;
			re.Style.ShapeFillColor = fillColor;
			return RenderBlock(re);
		}

		public bool RenderBlockEllipse(Unit width, Unit height, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderEllipse re = new RenderEllipse(this);
			re.Ellipse.Width = width;
			re.Ellipse.Height = height;
			re.Style.ShapeLine = line;
			re.Style.ShapeFillBrush = fillBrush;
			return RenderBlock(re);
		}

		public bool RenderBlockEllipse(Unit width, Unit height, LineDef line)
		{
			return RenderBlockEllipse(width, height, line, Utils.TransparentColor);
		}

		public bool RenderBlockEllipse(Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			return RenderBlockEllipse(width, height, new LineDef(lineThickness, lineColor), fillColor);
		}

		public bool RenderBlockEllipse(Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			return RenderBlockEllipse(width, height, lineColor, lineThickness, Utils.TransparentColor);
		}

		public bool RenderBlockPie(Unit width, Unit height, float startAngle, float sweepAngle, Style style)
		{
			RenderPie rp = new RenderPie(this);
			rp.Pie.Width = width;
			rp.Pie.Height = height;
			rp.Pie.StartAngle = startAngle;
			rp.Pie.SweepAngle = sweepAngle;
			rp.Style.AssignNonInheritedFrom(style);
			return RenderBlock(rp);
		}

		public bool RenderBlockPie(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderPie rp = new RenderPie(this);
			rp.Pie.Width = width;
			rp.Pie.Height = height;
			rp.Pie.StartAngle = startAngle;
			rp.Pie.SweepAngle = sweepAngle;
			rp.Style.ShapeLine = line;
			rp.Style.ShapeFillColor = fillColor;
			return RenderBlock(rp);
		}

		public bool RenderBlockPie(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderPie rp = new RenderPie(this);
			rp.Pie.Width = width;
			rp.Pie.Height = height;
			rp.Pie.StartAngle = startAngle;
			rp.Pie.SweepAngle = sweepAngle;
			rp.Style.ShapeLine = line;
			rp.Style.ShapeFillBrush = fillBrush;
			return RenderBlock(rp);
		}

		public bool RenderBlockPie(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line)
		{
			return RenderBlockPie(width, height, startAngle, sweepAngle, line, System.Windows.Media.Colors.Transparent);
		}

		public bool RenderBlockPie(Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			return RenderBlockPie(width, height, startAngle, sweepAngle, new LineDef(lineThickness, lineColor), fillColor);
		}

		public bool RenderBlockPie(Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			return RenderBlockPie(width, height, startAngle, sweepAngle, lineColor, lineThickness, Utils.TransparentColor);
		}

		public bool RenderBlockRectangle(Unit width, Unit height, Style style)
		{
			RenderRectangle rr = new RenderRectangle(this);
			rr.Rectangle.Width = width;
			rr.Rectangle.Height = height;
			rr.Style.AssignNonInheritedFrom(style);
			return RenderBlock(rr);
		}

		public bool RenderBlockRectangle(Unit width, Unit height, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderRectangle rr = new RenderRectangle(this);
			rr.Rectangle.Width = width;
			rr.Rectangle.Height = height;
			rr.Style.ShapeLine = line;
			rr.Style.ShapeFillColor = fillColor;
			return RenderBlock(rr);
		}

		public bool RenderBlockRectangle(Unit width, Unit height, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderRectangle rr = new RenderRectangle(this);
			rr.Rectangle.Width = width;
			rr.Rectangle.Height = height;
			rr.Style.ShapeLine = line;
			rr.Style.ShapeFillBrush = fillBrush;
			return RenderBlock(rr);
		}

		public bool RenderBlockRectangle(Unit width, Unit height, LineDef line)
		{
			return RenderBlockRectangle(width, height, line, System.Windows.Media.Colors.Transparent);
		}

		public bool RenderBlockRectangle(Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			return RenderBlockRectangle(width, height, new LineDef(lineThickness, lineColor), fillColor);
		}

		public bool RenderBlockRectangle(Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			return RenderBlockRectangle(width, height, lineColor, lineThickness, Utils.TransparentColor);
		}

		/// <summary>
		/// Horizontal line: its height equals the line width, and it runs at the vertical center
		/// from X1, left as Unit.Empty, to the object's own width.
		/// </summary>
		public bool RenderBlockHorzLine(Unit width, LineDef line)
		{
			RenderLine rl = new RenderLine(this);
			rl.Width = width;
			rl.Height = line.Width;
			rl.Line.X1 = Unit.Empty;
			rl.Line.Y1 = new Unit(LengthExp.Predefined.VertCenter);
			rl.Line.X2 = new Unit(LengthRef.Predefined.SelfWidth);
			rl.Line.Y2 = new Unit(LengthExp.Predefined.VertCenter);
			rl.Style.ShapeLine = line;
			return RenderBlock(rl);
		}

		/// <summary>
		/// Vertical counterpart, centered horizontally and spanning the object's own height.
		/// </summary>
		public bool RenderBlockVertLine(Unit height, LineDef line)
		{
			RenderLine rl = new RenderLine(this);
			rl.Height = height;
			rl.Width = line.Width;
			rl.Line.X1 = new Unit(LengthExp.Predefined.HorzCenter);
			rl.Line.Y1 = Unit.Empty;
			rl.Line.X2 = new Unit(LengthExp.Predefined.HorzCenter);
			rl.Line.Y2 = new Unit(LengthRef.Predefined.SelfHeight);
			rl.Style.ShapeLine = line;
			return RenderBlock(rl);
		}

		/// <summary>
		/// The RenderDirect helpers build the object and place it at (x, y) through RenderDirect,
		/// which also checks StartDoc mode.
		/// </summary>
		public void RenderDirectRichText(Unit x, Unit y, string rtf, object width, object height, Style style)
		{
			RenderRichText rrt = new RenderRichText(this);
			rrt.Rtf = rtf;
			if (style != null)
				rrt.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, rrt, width, height);
		}

		public void RenderDirectRichText(Unit x, Unit y, string rtf, object width)
		{
			RenderDirectRichText(x, y, rtf, width, null, null);
		}

		public void RenderDirectImage(Unit x, Unit y, System.Drawing.Image image, object width, object height, Style style)
		{
			RenderImage ri = new RenderImage(this);
			ri.Image = image;
			if (style != null)
				ri.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, ri, width, height);
		}

		public void RenderDirectImage(Unit x, Unit y, System.Drawing.Image image, object width, object height, ImageAlign imageAlign)
		{
			RenderImage ri = new RenderImage(this);
			ri.Image = image;
			ri.Style.ImageAlign = imageAlign;
			RenderDirect(x, y, ri, width, height);
		}

		public void RenderDirectImage(Unit x, Unit y, System.Drawing.Image image)
		{
			RenderImage ri = new RenderImage(this);
			ri.Image = image;
			RenderDirect(x, y, ri, null, null);
		}

		public void RenderDirectText(Unit x, Unit y, string text, object width, object height, Style style)
		{
			RenderText rt = new RenderText(this);
			rt.Text = text;
			if (style != null)
				rt.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, rt, width, height);
		}

		public void RenderDirectText(Unit x, Unit y, string text, object width, Font font, System.Windows.Media.Color textColor, AlignHorzEnum horzAlign)
		{
			RenderText rt = new RenderText(this);
			rt.Text = text;
			rt.Style.Font = font;
			rt.Style.TextAlignHorz = horzAlign;
			rt.Style.TextColor = textColor;
			RenderDirect(x, y, rt, width, null);
		}

		public void RenderDirectGraphicsBegin(Unit x, Unit y)
		{
			// Only one direct graphics object may be open at a time.
			CheckCanRenderDirect();
			if (CurrentDirectRenderGraphics != null)
				throw new Exception(Strings.C1PrintDocument.Errors.RenderDirectGraphicsBegin);
			_body.RenderDirectGraphicsBegin(x, y);
		}

		public void RenderDirectGraphicsEnd()
		{
			_body.RenderDirectGraphicsEnd();
		}

		/// <summary>
		/// Direct shapes get Unit.Auto as the object size; the drawn size comes from the shape's
		/// own width and height.
		/// </summary>
		public void RenderDirectArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, Style style)
		{
			RenderArc ra = new RenderArc(this);
			ra.Arc.Width = width;
			ra.Arc.Height = height;
			ra.Arc.StartAngle = startAngle;
			ra.Arc.SweepAngle = sweepAngle;
			ra.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, ra, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderArc ra = new RenderArc(this);
			ra.Arc.Width = width;
			ra.Arc.Height = height;
			ra.Arc.StartAngle = startAngle;
			ra.Arc.SweepAngle = sweepAngle;
			ra.Style.ShapeLine = line;
			ra.Style.ShapeFillColor = fillColor;
			RenderDirect(x, y, ra, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderArc ra = new RenderArc(this);
			ra.Arc.Width = width;
			ra.Arc.Height = height;
			ra.Arc.StartAngle = startAngle;
			ra.Arc.SweepAngle = sweepAngle;
			ra.Style.ShapeLine = line;
			ra.Style.ShapeFillBrush = fillBrush;
			RenderDirect(x, y, ra, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef line)
		{
			RenderDirectArc(x, y, width, height, startAngle, sweepAngle, line, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			RenderDirectArc(x, y, width, height, startAngle, sweepAngle, new LineDef(lineThickness, lineColor), fillColor);
		}

		public void RenderDirectArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			RenderDirectArc(x, y, width, height, startAngle, sweepAngle, lineColor, lineThickness, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectEllipse(Unit x, Unit y, Unit width, Unit height, Style style)
		{
			RenderEllipse re = new RenderEllipse(this);
			re.Ellipse.Width = width;
			re.Ellipse.Height = height;
			re.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, re, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectEllipse(Unit x, Unit y, Unit width, Unit height, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderEllipse re = new RenderEllipse(this);
			re.Ellipse.Width = width;
			re.Ellipse.Height = height;
			re.Style.ShapeLine = line;
			re.Style.ShapeFillColor = fillColor;
			RenderDirect(x, y, re, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectEllipse(Unit x, Unit y, Unit width, Unit height, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderEllipse re = new RenderEllipse(this);
			re.Ellipse.Width = width;
			re.Ellipse.Height = height;
			re.Style.ShapeLine = line;
			re.Style.ShapeFillBrush = fillBrush;
			RenderDirect(x, y, re, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectEllipse(Unit x, Unit y, Unit width, Unit height, LineDef line)
		{
			RenderDirectEllipse(x, y, width, height, line, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectEllipse(Unit x, Unit y, Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			RenderDirectEllipse(x, y, width, height, new LineDef(lineThickness, lineColor), fillColor);
		}

		public void RenderDirectEllipse(Unit x, Unit y, Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			RenderDirectEllipse(x, y, width, height, lineColor, lineThickness, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, Style style)
		{
			RenderPie rp = new RenderPie(this);
			rp.Pie.Width = width;
			rp.Pie.Height = height;
			rp.Pie.StartAngle = startAngle;
			rp.Pie.SweepAngle = sweepAngle;
			rp.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, rp, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderPie rp = new RenderPie(this);
			rp.Pie.Width = width;
			rp.Pie.Height = height;
			rp.Pie.StartAngle = startAngle;
			rp.Pie.SweepAngle = sweepAngle;
			rp.Style.ShapeLine = line;
			rp.Style.ShapeFillColor = fillColor;
			RenderDirect(x, y, rp, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderPie rp = new RenderPie(this);
			rp.Pie.Width = width;
			rp.Pie.Height = height;
			rp.Pie.StartAngle = startAngle;
			rp.Pie.SweepAngle = sweepAngle;
			rp.Style.ShapeLine = line;
			rp.Style.ShapeFillBrush = fillBrush;
			RenderDirect(x, y, rp, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef line)
		{
			RenderDirectPie(x, y, width, height, startAngle, sweepAngle, line, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			RenderDirectPie(x, y, width, height, startAngle, sweepAngle, new LineDef(lineThickness, lineColor), fillColor);
		}

		public void RenderDirectPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			RenderDirectPie(x, y, width, height, startAngle, sweepAngle, lineColor, lineThickness, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectRectangle(Unit x, Unit y, Unit width, Unit height, Style style)
		{
			RenderRectangle rr = new RenderRectangle(this);
			rr.Rectangle.Width = width;
			rr.Rectangle.Height = height;
			rr.Style.AssignNonInheritedFrom(style);
			RenderDirect(x, y, rr, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectRectangle(Unit x, Unit y, Unit width, Unit height, LineDef line, System.Windows.Media.Color fillColor)
		{
			RenderRectangle rr = new RenderRectangle(this);
			rr.Rectangle.Width = width;
			rr.Rectangle.Height = height;
			rr.Style.ShapeLine = line;
			rr.Style.ShapeFillColor = fillColor;
			RenderDirect(x, y, rr, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectRectangle(Unit x, Unit y, Unit width, Unit height, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderRectangle rr = new RenderRectangle(this);
			rr.Rectangle.Width = width;
			rr.Rectangle.Height = height;
			rr.Style.ShapeLine = line;
			rr.Style.ShapeFillBrush = fillBrush;
			RenderDirect(x, y, rr, Unit.Auto, Unit.Auto);
		}

		public void RenderDirectRectangle(Unit x, Unit y, Unit width, Unit height, LineDef line)
		{
			RenderDirectRectangle(x, y, width, height, line, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectRectangle(Unit x, Unit y, Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			RenderDirectRectangle(x, y, width, height, new LineDef(lineThickness, lineColor), fillColor);
		}

		public void RenderDirectRectangle(Unit x, Unit y, Unit width, Unit height, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			RenderDirectRectangle(x, y, width, height, lineColor, lineThickness, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectLine(Unit fromX, Unit fromY, Unit toX, Unit toY, LineDef line)
		{
			// Requires absolute endpoints. GetRenderLineParams computes the object's position and
			// size and the endpoints relative to it.
			if (!fromX.IsAbs || !fromY.IsAbs || !toX.IsAbs || !toY.IsAbs)
				throw new Exception(Strings.C1PrintDocument.Errors.RenderDirectLine);
			RenderLine rl = new RenderLine(this);
			rl.Style.ShapeLine = line;
			Unit x, y, width, height, x1, y1, x2, y2;
			RenderLine.GetRenderLineParams(this, rl.Style, fromX, fromY, toX, toY, line, out x, out y, out width, out height, out x1, out y1, out x2, out y2);
			rl.Width = width;
			rl.Height = height;
			rl.Line.X1 = x1;
			rl.Line.Y1 = y1;
			rl.Line.X2 = x2;
			rl.Line.Y2 = y2;
			RenderDirect(x, y, rl);
		}

		public void RenderDirectLine(Unit fromX, Unit fromY, Unit toX, Unit toY, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			RenderDirectLine(fromX, fromY, toX, toY, new LineDef(lineThickness, lineColor));
		}

		public void RenderDirectPolygon(IEnumerable points, bool closed, Style style)
		{
			// With a style, the caller decides whether the outline is closed.
			RenderPolygon polygon = CreateRenderPolygon(points, closed);
			polygon.Style.AssignNonInheritedFrom(style);
			RenderDirect(polygon.X, polygon.Y, polygon);
		}

		public void RenderDirectPolygon(IEnumerable points, LineDef line, System.Windows.Media.Color fillColor)
		{
			// The outline is closed when the fill color is not empty; the brush overload closes it
			// when a brush is given.
			RenderPolygon polygon = CreateRenderPolygon(points, !GraphicsUtils.IsColorEmpty(fillColor));
			polygon.Style.ShapeLine = line;
			polygon.Style.ShapeFillColor = fillColor;
			RenderDirect(polygon.X, polygon.Y, polygon);
		}

		public void RenderDirectPolygon(IEnumerable points, LineDef line, System.Windows.Media.Brush fillBrush)
		{
			RenderPolygon polygon = CreateRenderPolygon(points, fillBrush != null);
			polygon.Style.ShapeLine = line;
			polygon.Style.ShapeFillBrush = fillBrush;
			RenderDirect(polygon.X, polygon.Y, polygon);
		}

		public void RenderDirectPolygon(IEnumerable points, LineDef line)
		{
			RenderDirectPolygon(points, line, System.Windows.Media.Colors.Transparent);
		}

		public void RenderDirectPolygon(IEnumerable points, System.Windows.Media.Color lineColor, Unit lineThickness, System.Windows.Media.Color fillColor)
		{
			RenderDirectPolygon(points, new LineDef(lineThickness, lineColor), fillColor);
		}

		public void RenderDirectPolygon(IEnumerable points, System.Windows.Media.Color lineColor, Unit lineThickness)
		{
			RenderDirectPolygon(points, lineColor, lineThickness, System.Windows.Media.Colors.Transparent);
		}

		public void ImportTalleRen(string fileName, string reportName)
		{
			// Importer warnings go straight into Warnings with no location, so they neither count
			// against c_MaxWarningCount nor throw.
			Import.TalleRenImporter importer = new Import.TalleRenImporter();
			importer.Document = this;
			importer.Import(fileName, reportName);
			if (importer.Warnings != null)
			{
				foreach (string warning in importer.Warnings)
					Warnings.Add(new Warning(GenerateErrorEnum.ImportTalleRen, warning, null));
			}
		}

		public void Export(string fileName, OutputRange outputRange, bool showProgress)
		{
			this.Export(fileName, (ExportProvider)null, outputRange, showProgress);
		}

		public void Export(string fileName, bool showProgress)
		{
			this.Export(fileName, (ExportProvider)null, (OutputRange)null, showProgress);
		}

		public void Export(string fileName)
		{
			this.Export(fileName, (ExportProvider)null, (OutputRange)null, false);
		}

		public void Export(Stream stream, ExportProvider exportProvider, bool showProgress)
		{
			this.Export(stream, exportProvider, (OutputRange)null, showProgress);
		}

		public void Export(Stream stream, ExportProvider exportProvider)
		{
			this.Export(stream, exportProvider, (OutputRange)null, false);
		}

		public void Export(string fileName, ExportProvider exportProvider, OutputRange outputRange, bool showProgress)
		{
			// Without a provider, the file extension without its dot chooses one: report.pdf looks
			// up pdf. Unknown extensions throw. The document is generated first if it has no
			// pages, and export options are not shown.
			if (exportProvider == null)
			{
				string extension = Path.GetExtension(fileName);
				if (extension.Length > 0)
					extension = extension.Substring(1);
				exportProvider = ExportProviders.RegisteredProviders[extension];
				if (exportProvider == null)
					throw new Exception(string.Format(Strings.C1PrintDocument.Errors.CantDetermineExportProvider, extension));
			}
			ReflowIfEmpty();
			Exporter exporter = exportProvider.NewExporter();
			exporter.Document = this;
			exporter.Range = outputRange == null ? OutputRange.All : outputRange;
			exporter.ShowOptions = false;
			if (showProgress)
			{
				Forms.ProgressForm.DoExport(exporter, fileName);
				return;
			}
			exporter.Export(fileName);
		}

		public void Export(Stream stream, ExportProvider exportProvider, OutputRange outputRange, bool showProgress)
		{
			// The stream form needs an explicit provider.
			ReflowIfEmpty();
			Exporter exporter = exportProvider.NewExporter();
			exporter.Document = this;
			exporter.Range = outputRange == null ? OutputRange.All : outputRange;
			exporter.ShowOptions = false;
			if (showProgress)
			{
				Forms.ProgressForm.DoExport(exporter, stream);
				return;
			}
			exporter.Export(stream);
		}

		public void Print()
		{
			Print(new PrinterSettings(), (System.Drawing.Printing.PageSettings)null, (OutputRange)null, false);
		}

		public void Print(PrinterSettings printerSettings)
		{
			Print(printerSettings, (System.Drawing.Printing.PageSettings)null, (OutputRange)null, false);
		}

		public void Print(PrinterSettings printerSettings, bool showProgress)
		{
			Print(printerSettings, (System.Drawing.Printing.PageSettings)null, (OutputRange)null, showProgress);
		}

		public void Print(PrinterSettings printerSettings, OutputRange outputRange)
		{
			Print(printerSettings, (System.Drawing.Printing.PageSettings)null, outputRange, false);
		}

		public void Print(PrinterSettings printerSettings, OutputRange outputRange, bool showProgress)
		{
			Print(printerSettings, (System.Drawing.Printing.PageSettings)null, outputRange, showProgress);
		}

		public void Print(PrinterSettings printerSettings, System.Drawing.Printing.PageSettings defaultPageSettings, OutputRange outputRange)
		{
			Print(printerSettings, defaultPageSettings, outputRange, false);
		}

		public void Print(PrinterSettings printerSettings, System.Drawing.Printing.PageSettings defaultPageSettings, bool showProgress)
		{
			Print(printerSettings, defaultPageSettings, (OutputRange)null, showProgress);
		}

		public void Print(PrinterSettings printerSettings, System.Drawing.Printing.PageSettings defaultPageSettings, OutputRange outputRange, bool showProgress)
		{
			// Print progress flows through pm_LongOperation, so LongOperation handlers can cancel
			// printing. A null range prints all pages.
			ReflowIfEmpty();
			C1PrintManager printManager = new C1PrintManager();
			printManager.LongOperation += new LongOperationEventHandler(pm_LongOperation);
			printManager.Document = this;
			printManager.Range = outputRange == null ? OutputRange.All : outputRange;
			if (showProgress)
			{
				Forms.ProgressForm.DoPrint(printManager, printerSettings, defaultPageSettings);
				return;
			}
			printManager.Print(printerSettings, defaultPageSettings);
		}

		public bool PrintDialog()
		{
			// Opens the print dialog without selection support and prints with progress.
			return PrintDialog((PrinterSettings)null, (int[])null, true);
		}

		public bool PrintDialog(PrinterSettings printerSettings, int[] selectedPageNumbers, bool showProgress)
		{
			// Shows the print dialog and prints the chosen range. Returns false when the document
			// is busy, the dialog is cancelled, or the chosen range kind has no case below.
			if (BusyState != BusyStateEnum.Ready)
				return false;
			// Kept to detect whether the dialog changed the page settings.
			C1PageSettings savedPageSettings = this.PageLayout.PageSettings.Clone();
			if (printerSettings == null)
				printerSettings = new PrinterSettings();
			PrintDocument printDocument = new PrintDocument();
			printDocument.PrinterSettings = (PrinterSettings)printerSettings.Clone();
			System.Drawing.Printing.PageSettings pageSettings = this.PageLayout.PageSettings.ToPageSettings(this, printDocument.PrinterSettings);
			PrintingUtil.AdjustPaperSize(pageSettings, printDocument.PrinterSettings);
			printDocument.DefaultPageSettings = pageSettings;

			System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog();
			dialog.Document = printDocument;
			dialog.PrinterSettings.MinimumPage = 1;
			// With no pages yet, the upper bound of the allowed range is 32000. Earlier From and
			// To values are clamped into range, and zero counts as unset.
			dialog.PrinterSettings.MaximumPage = Pages.Count > 0 ? Pages.Count : 32000;
			if (dialog.PrinterSettings.FromPage == 0)
				dialog.PrinterSettings.FromPage = dialog.PrinterSettings.MinimumPage;
			else
				dialog.PrinterSettings.FromPage = Math.Max(dialog.PrinterSettings.FromPage, dialog.PrinterSettings.MinimumPage);
			if (dialog.PrinterSettings.ToPage == 0)
				dialog.PrinterSettings.ToPage = dialog.PrinterSettings.MaximumPage;
			else
				dialog.PrinterSettings.ToPage = Math.Min(dialog.PrinterSettings.ToPage, dialog.PrinterSettings.MaximumPage);
			dialog.AllowPrintToFile = true;
			dialog.AllowSelection = selectedPageNumbers != null && selectedPageNumbers.Length > 0;
			dialog.AllowSomePages = true;
			// A 64-bit process uses the extended dialog.
			if (IntPtr.Size == 8)
				dialog.UseEXDialog = true;
			if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return false;

			C1PageSettings newPageSettings = new C1PageSettings(dialog.Document.DefaultPageSettings);
			// Changed page settings on a reflowable document become the default layout's settings,
			// and the document is reflowed before printing.
			if (!newPageSettings.Compare(savedPageSettings) && Reflowable)
			{
				this.PageLayout.PageSettings = newPageSettings;
				Reflow();
			}
			OutputRange range;
			switch (dialog.PrinterSettings.PrintRange)
			{
				case PrintRange.AllPages:
					range = OutputRange.All;
					break;
				case PrintRange.Selection:
					range = new OutputRange(selectedPageNumbers);
					break;
				case PrintRange.SomePages:
					range = new OutputRange(dialog.PrinterSettings.FromPage, dialog.PrinterSettings.ToPage);
					break;
				default:
					return false;
			}
			Print(dialog.PrinterSettings, dialog.PrinterSettings.DefaultPageSettings, range, showProgress);
			return true;
		}

		public void AdvanceBlockFlow(Unit distance)
		{
			// Moves the block flow down by distance using an empty, splittable area; distance must
			// be absolute.
			if (!distance.IsAbs)
				throw new ArgumentException();
			CheckStartEndDocMode();
			RenderArea ra = new RenderArea(this);
			ra.Width = Unit.Empty;
			ra.Height = distance;
			ra.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
			_body.RenderBlock(ra);
		}

		public Metafile PageAsMetafile(int pageNo)
		{
			// pageNo is a page number, not an index; returns null when no page has it.
			C1Page page = FindPageByPageNo(pageNo);
			if (page == null)
				return null;
			return page.AsMetafile(CreationGraphics, EmfType, true, true);
		}

		public double GetLengthAbsValue(LengthAbs length, Font font)
		{
			return GetLengthAbsValue(length, font, DefaultUnit, ResolvedUnit, CreationDpi);
		}

		public double GetLengthAbsValue(LengthAbs length, Style style, IScriptContext context)
		{
			return GetLengthAbsValue(length, style, context, DefaultUnit, ResolvedUnit, CreationDpi);
		}

		/// <summary>
		/// Same as the LengthAbs form, for a length read from a Unit (Unit.AsUnit); the length
		/// must be absolute.
		/// </summary>
		public double GetLengthAbsValue(LengthBase length, Style style, IScriptContext context)
		{
			return GetLengthAbsValue((LengthAbs)length, style, context);
		}

		public C1AnchorInfo FindAnchor(string anchorName)
		{
			// Finds the first fragment that contains the anchor and converts the anchor's top-left
			// corner to page coordinates by adding each enclosing fragment's position and inner
			// offset up to the root. Returns null when the body has no such anchor or no fragment
			// holds it.
			if (!_body.HasChildren)
				return null;
			C1Anchor anchor;
			RenderObject ro = _body.Children.FindByAnchorName(anchorName, out anchor);
			if (ro == null || !ro.HasFragments)
				return null;
			foreach (RenderFragment fragment in ro.Fragments)
			{
				RectangleD anchorRect = RectangleD.Empty;
				bool found = false;
				fragment.GetAnchorRect(anchor, ref anchorRect, ref found);
				if (found)
				{
					RenderFragment rf = fragment;
					PointD position = anchorRect.TopLeft;
					do
					{
						position.Offset(rf.Bounds.Left + rf.InnerLeft, rf.Bounds.Top + rf.InnerTop);
						rf = rf.Parent;
					}
					while (rf != null);
					return new C1AnchorInfo(anchor, fragment.PageArea.Page.Index, position);
				}
			}
			return null;
		}

		public RenderInputFragment FindInputFragment(int startPageIndex, bool forward)
		{
			// Scans pages from startPageIndex forward or backward. Moving forward, it returns the
			// first input fragment of the first page that has any; moving backward, it returns the
			// last one.
			if (forward)
			{
				for (int i = startPageIndex; i < Pages.Count; i++)
				{
					RenderInputFragment[] fragments = Pages[i].GetInputFragments(true);
					if (fragments.Length > 0)
						return fragments[0];
				}
			}
			else
			{
				for (int i = startPageIndex; i >= 0; i--)
				{
					RenderInputFragment[] fragments = Pages[i].GetInputFragments(true);
					if (fragments.Length > 0)
						return fragments[fragments.Length - 1];
				}
			}
			return null;
		}
		#endregion public functions

		#region public serialization properties
		/// <summary>
		/// Gets or sets a value that indicates how to handle fonts when the document is exported
		/// to a XAML or XPS document. (This property does not affect the preview.)
		/// </summary>
		[Xml.Serialization.XmlAttribute("FontHandling")]
		[DefaultValue(FontHandling.None)]
		public FontHandling FontHandling
		{
			get { return _fontHandling; }
			set { _fontHandling = value; }
		}

		/// <summary>
		/// Gets the collection of <see cref="C1.FenleVel.EmbeddedFont"/> objects
		/// representing all fonts used in the C1PrintDocument.
		/// </summary>
		[Browsable(false),
		C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content),
		C1.FenleVel.Serialization.C1OpenXmlSerialization("embeddedfonts.xml")]
		public EmbeddedFontCollection EmbeddedFonts
		{
			get { return _embeddedFonts; }
		}

		/// <summary>
		/// Gets or sets a value which indicates does C1PrintDocument try to embed 
		/// fonts used in the document when exporting to XPS or XAML.
		/// </summary>
		[Browsable(false)]
		[Obsolete("Use FontHandling instead.")]
		[Xml.Serialization.XmlAttribute("AutoEmbedFonts")]
		public bool AutoEmbedFonts
		{
			// Reads true only for EmbedFonts; writing false resets FontHandling to None whatever
			// it was before.
			get { return _fontHandling == FontHandling.EmbedFonts; }
			set { _fontHandling = value ? FontHandling.EmbedFonts : FontHandling.None; }
		}

		/// <summary>
		/// Gets or sets a value that indicates the maximum number of pages that will be produced during document generation.
		/// If this attribute is set to -1, infinite number of pages can be generated.
		/// This value can be useful during debugging: it allows you to suppress endless generation.
		/// In this case, C1PrintDocument method Reflow generates only MaxPages number of pages.
		/// </summary>
		[Xml.Serialization.XmlAttribute("MaxPages")]
		[DefaultValue(-1)]
		public int MaxPages
		{
			// -1 means unlimited, 0 makes Generate produce no pages, and a positive value makes
			// AddPage stop at that count.
			get { return _maxPages; }
			set { _maxPages = value; }
		}
		#endregion public serialization properties

		#region public properties
		/// <summary>
		/// Gets the current creation mode, which is applied to the document.
		/// </summary>
		[Xml.Serialization.XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public DocumentCreationMode CreationMode { get { return _creationMode; } }

		/// <summary>
		/// DPI read from a loaded document and applied in AfterDeserialization.
		/// </summary>
		private float _deserializedCreationDpi;
		private Graphics _creationGraphics;
		private IntPtr _creationDc;
		private float _creationDpi;
		private bool _creationGraphicsShouldBeDisposed;

		/// <summary>
		/// Gets or sets DPI for which document reports should be created.
		/// All the measurements in the document are suitable to the given resolution.
		/// If you try to change this property, this will cause an exception.
		/// </summary>
		[Xml.Serialization.XmlIgnore]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public float CreationDpi
		{
			get
			{
				return _creationDpi;
			}
			set
			{
				// Compares integer parts, so 300 and 300.4 count as equal. Throws when no device
				// with the requested DPI exists; the new graphics are owned by this document.
				if ((int)_creationDpi == (int)value)
					return;
				Graphics graphics;
				IntPtr dc;
				CreateGraphicsForDpi(value, out graphics, out dc);
				if (graphics == null)
					throw new Exception(string.Format(Strings.C1PrintDocument.Errors.CreationGraphicsNotFound, value));
				SetCreationGraphics(graphics, dc, true);
			}
		}

		/// <summary>
		/// Gets or sets graphics calculating the size of the document.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Graphics CreationGraphics
		{
			get { return _creationGraphics; }
			set
			{
				// This document does not dispose graphics supplied by the caller; CreationDpi
				// follows their DPI.
				if (value == null)
					throw new ArgumentException();
				SetCreationGraphics(value, IntPtr.Zero, false);
			}
		}


		/// <summary>
		/// Gets the current <see cref="C1.FenleVel.BusyStateEnum"/> of the <see cref="C1.FenleVel.C1PrintDocument"/>.
		/// </summary>
		[Xml.Serialization.XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public BusyStateEnum BusyState { get { return _busyState; } }

		/// <summary>
		/// Gets or sets the type of emfs that will be produced during document processing.
		/// It is usefull when exporting C1PrintDocument to XAML.
		/// In this case w/o EMFs nested EMF images can be produced.
		/// If you have some issues with the image quality of XML and XAML, try to select EmfPlusOnly mode.
		/// </summary>
		[DefaultValue(EmfType.EmfPlusOnly)]
		[Xml.Serialization.XmlAttribute("EmfType")]
		[System.ComponentModel.Browsable(true)]
		public EmfType EmfType
		{
			get { return _emfType; }
			set { _emfType = value; }
		}

		/// <summary>
		/// Gets or sets additional information about the document. 
		/// This information is used when document is exported to XPS document.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter)),
		System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1.FenleVel.Serialization.C1OpenXmlSerialization("documentinfo.xml")]
		public DocumentInfo DocumentInfo
		{
			get { return _documentInfo; }
			set { _documentInfo = value; }
		}
	
		/// <summary>
		/// Gets or sets unit for the document : A document creates and stores all the sizes and coordinates in this unit.
		/// </summary>
		[Xml.Serialization.XmlAttribute("ResolvedUnit")]
		[DefaultValue(UnitTypeEnum.Document)]
		public UnitTypeEnum ResolvedUnit
		{
			get { return _resolvedUnit; }
			set
			{
				// Cannot change during generation; a change updates the comparison precision and
				// raises ResolvedUnitChanged.
				if (IsGenerating)
					throw new Exception(Strings.C1PrintDocument.Errors.ResolvedUnitTypeCanNotBeChanged);
				if (_resolvedUnit == value)
					return;
				SetResolvedUnit(value);
				OnResolvedUnitChanged();
			}
		}
		

		/// <summary>
		/// Gets or sets default PageLayout for the documents reports.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
		[System.ComponentModel.Editor(typeof(C1.FenleVel.Design.PageLayoutEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PageLayout PageLayout
		{
			get { return _pageLayouts.Default; }
			set { _pageLayouts.Default = value; }
		}

		/// <summary>
		/// Gets page layout patterns which are applied to document's pages depending on their location on the document.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1.FenleVel.Serialization.C1OpenXmlSerialization("documentpagelayouts.xml"),
		C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content)]
		public DocumentPageLayouts PageLayouts
		{
			get { return _pageLayouts; }
		}

		/// <summary>
		/// Gets or sets stacking rules that determine position of the renderObjects, 
		/// which do not have defined position in flow. 
		/// </summary>
		[Xml.Serialization.XmlAttribute("Stacking")]
		[DefaultValue(StackingRulesEnum.BlockTopToBottom)]
		public StackingRulesEnum Stacking
		{
			get { return _stacking; }
			set { _stacking = value; }
		}

		/// <summary>
		/// Gets or sets default unit for document: This unit is used for measurment  and parsing of unspecified units.
		/// </summary>
		[DefaultValue(UnitTypeEnum.Inch)]
		[Xml.Serialization.XmlAttribute("DefaultUnit")]
		public UnitTypeEnum DefaultUnit
		{
			get { return _defaultUnit; }
			set
			{
				if (_defaultUnit == value)
					return;
				// Default cannot be the default unit, since Default lengths resolve through it.
				if (value == UnitTypeEnum.Default)
					throw new ArgumentException(Strings.C1PrintDocument.Errors.DefaultCantBeDefaultUnit);
				_defaultUnit = value;
				OnDefaultUnitChanged();
			}
		}
		
		/// <summary>
		/// Gets document body object. The document body represents an instance of RenderArea class
		/// that generats all the content of the document when calling Generate method.
		/// </summary>
		[System.ComponentModel.Browsable(false),
		C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content),
		Xml.Serialization.XmlElement("Body")]
		public DocumentBody Body
		{
			get { return _body; }
		}


		/// <summary>
		/// Gets document tags. Tags are alternative way to set initial values of reports sections.
		/// Tags may be set before document is generated, than tagged objects are replaced by text of the tags.
		/// For example, you can create a document with [myDate] paragraph. And set its value to Today or Yesterday as your input needs.
		/// </summary>
		[Browsable(true)]
		[Xml.Serialization.XmlElement("Tags"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content),
		C1.FenleVel.Serialization.C1OpenXmlSerialization("tags.xml")]
		public TagCollection Tags
		{
			get { return _tags; }
		}

		/// <summary>
		/// Gets or sets open parentheses string that determine the border between plain text and tag start. 
		/// </summary>
		[Xml.Serialization.XmlAttribute("TagOpenParen"),
		Browsable(true)]
		public string TagOpenParen
		{
			get { return _tagOpenParen; }
			set 
			{
				// Delimiters must be non-empty.
				if (value == null || value.Length == 0) 
					throw new Exception(Strings.C1PrintDocument.Errors.TagPrefixString);
				_tagOpenParen = value;
			}
		}
		
		/// <summary>
		/// Gets or sets close parentheses string that determine the border between plain text and tag end. 
		/// </summary>
		[Xml.Serialization.XmlAttribute("TagCloseParen"),
		Browsable(true)]
		public string TagCloseParen
		{
			get { return _tagCloseParent; }
			set 
			{
				if (value == null || value.Length == 0) 
					throw new Exception(Strings.C1PrintDocument.Errors.TagPrefixString);
				_tagCloseParent = value;
			}
		}

		/// <summary>
		/// Gets or sets escape symbol, which used to suppress tag recognition.
		/// </summary>
		[Browsable(true)]
		[Xml.Serialization.XmlAttribute("TagEscapeString")]
		public string TagEscapeString
		{
			get { return _tagEscapeString; }
			set 
			{
				if (value == null || value.Length == 0) 
					throw new Exception(Strings.C1PrintDocument.Errors.TagEscapeString);
				_tagEscapeString = value;
			}
		}
		
		/// <summary>
		/// Gets or sets value that determine how C1PrintDocument will react on errors: 
		///		if you want to throw exception on warning then ThrowExceptionOnError should be true,
		///		otherwise warning is added into Warnings collection and document generation will continue.
		/// </summary>
		[DefaultValue(false)]
		[Xml.Serialization.XmlAttribute("ThrowExceptionOnError")]
		public bool ThrowExceptionOnError
		{
			// These options are bits in _flags.
			get { return GetFlag(c_flgThrowExceptionOnError); }
			set { SetFlag(c_flgThrowExceptionOnError, value); }
		}

		/// <summary>
		/// Gets or sets value that determine whether reports, that are not reflowable are allowed.
		/// </summary>
		[DefaultValue(false)]
		[Xml.Serialization.XmlAttribute("AllowNonReflowableDocs")]
		public bool AllowNonReflowableDocs
		{
			get { return GetFlag(c_flgAllowNonReflowableDocs); }
			set { SetFlag(c_flgAllowNonReflowableDocs, value); }
		}

		/// <summary>
		/// Gets or sets value that determine whether some render object is clipped correctly when its width is
		/// greater than its right position . Because of performance issue clipping is turned off by default.
		/// </summary>
		[DefaultValue(false)]
		[Xml.Serialization.XmlAttribute("ClipPage")]
		public bool ClipPage
		{
			get { return GetFlag(c_flgClipPage); }
			set { SetFlag(c_flgClipPage, value); }
		}

		/// <summary>
		/// Gets or sets value that determine whether user is allowed to change document's page size
		/// at the Print Setup dialog.
		/// </summary>
		[DefaultValue(false)]
		[Xml.Serialization.XmlAttribute("DisableUserReflow")]
		public bool DisableUserReflow
		{
			get { return GetFlag(c_flgDisableUserReflow); }
			set { SetFlag(c_flgDisableUserReflow, value); }
		}

		/// <summary>
		/// Gets or sets value that determines whether text in C1GraphicsEx objects will be rendered through GDI+
		/// instead GraphicsEx routines.
		/// </summary>
		[Xml.Serialization.XmlAttribute("UseGdiPlusTextRendering")]
		[DefaultValue(false)]
		public bool UseGdiPlusTextRendering
		{
			get { return GetFlag(c_flgUseGdiPlusTextRendering); }
			set { SetFlag(c_flgUseGdiPlusTextRendering, value); }
		}

		[DefaultValue(false)]
		[Xml.Serialization.XmlAttribute("DoEvents")]
		public bool DoEvents
		{
			// When set, OnLongOperation pumps window messages at each progress report.
			get { return GetFlag(c_flgDoEvents); }
			set { SetFlag(c_flgDoEvents, value); }
		}
		#endregion public properties

		#region public properties
		/// <summary>
		/// Gets the root Style object of document styles tree. Document styles use inheritance mechanism.
		/// </summary>
		[Browsable(false)]
		[C1.FenleVel.Serialization.C1ReferenceDest]
		[Xml.Serialization.XmlElement("Style")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content)]
		public Style Style
		{
			get { return _style; }
		}
		
		/// <summary>
		/// Gets document outlines that can be exported to XPS documents.
		/// </summary>
		[Browsable(false)]
		[Xml.Serialization.XmlElement("Outlines")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content),
		C1.FenleVel.Serialization.C1CollectionSerialization(false, true),
		C1.FenleVel.Serialization.C1OpenXmlSerialization("outlines.xml")]
		public OutlineNodeCollection Outlines
		{
			get { return _outlines; }
		}
		
		/// <summary>
		/// Gets document dictionary that can be used to add some additional metadata to the document.
		/// </summary>
		[Browsable(false)]
		[Xml.Serialization.XmlElement("Dictionary")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content),
		C1.FenleVel.Serialization.C1OpenXmlSerialization("dictionary.xml")]
		public Dictionary Dictionary
		{
			get { return _dictionary; }
		}


		/// <summary>
		/// Gets or sets the focus action when the user presses the TAB key during interacting with FenleVel. 
		/// </summary>
		[Xml.Serialization.XmlAttribute("FormsKeyActionTab")]
		[DefaultValue(FormsKeyActionTabEnum.MoveAccrossDocOut)]
		public FormsKeyActionTabEnum FormsKeyActionTab
		{
			get { return _formsKeyActionTab; }
			set { _formsKeyActionTab = value; }
		}

		/// <summary>
		/// Gets or sets the focus action that occurs after the user presses the enter key.
		/// </summary>
		[Xml.Serialization.XmlAttribute("FormsKeyActionEnter")]
		[DefaultValue(FormsKeyActionEnterEnum.None)]
		public FormsKeyActionEnterEnum FormsKeyActionEnter
		{
			get { return _formsKeyActionEnter; }
			set { _formsKeyActionEnter = value; }
		}

		/// <summary>
		/// Gets or sets the forms style, used in the document.
		/// </summary>
		[Xml.Serialization.XmlAttribute("FormsStyle")]
		[DefaultValue(FormsStyleEnum.Acrobat)]
		public FormsStyleEnum FormsStyle
		{
			get { return _formsStyle; }
			set
			{
				if (_formsStyle == value)
					return;
				_formsStyle = value;
				OnFormsStyleChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether the error warnings will be shown in case of the error occur.
		/// </summary>
		[Xml.Serialization.XmlAttribute("AddWarningsWhenErrorInScript")]
		[DefaultValue(false)]
		public bool AddWarningsWhenErrorInScript
		{
			get { return GetFlag(c_flgAddWarningsWhenErrorInScript); }
			set { SetFlag(c_flgAddWarningsWhenErrorInScript, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the values for tags should be set inside the dialog before processing of the document.
		/// </summary>
		[Xml.Serialization.XmlAttribute("ShowTagsInputDialog")]
		[DefaultValue(false)]
		public bool ShowTagsInputDialog
		{
			get { return GetFlag(c_flgShowTagsInputDialog); }
			set { SetFlag(c_flgShowTagsInputDialog, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating the tag input dialog which will be invoked
		/// </summary>
		[Xml.Serialization.XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public Type TagsInputDialogClass
		{
			get
			{
				return this._tagsInputDialogClassName;
			}
			set
			{
				// Only form types derived from TagsInputFormBase are accepted; null resets to no
				// dialog class.
				if (value != null && !typeof(Forms.TagsInputFormBase).IsAssignableFrom(value))
					throw new Exception(string.Format(Strings.InvalidClass, value, typeof(Forms.TagsInputFormBase)));
				_tagsInputDialogClassName = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating the tag input dialog which will be invoked
		/// </summary>
		[Xml.Serialization.XmlAttribute("TagsInputDialogClassName")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Editor(typeof(TagsInputClassNameDropDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string TagsInputDialogClassName
		{
			get
			{
				if (_tagsInputDialogClassName != null)
					return _tagsInputDialogClassName.FullName;
				return string.Empty;
			}
			set
			{
				// An empty name clears the class; any other name is resolved by Utils.FindType.
				if (value == null || value.Length <= 0)
				{
					_tagsInputDialogClassName = null;
				}
				else
				{
					_tagsInputDialogClassName = Utils.FindType(value);
				}
			}
		}

		/// <summary>
		/// Get or sets whether the computer's first default printer should be used to obtain the default paper size
		/// in the case when that paper size is not specified at the document level.
		/// You can set it to false in order to speed up the page generation. The document's page size in this case will be
		/// determined by country-based default (from Windows regional settings).
		/// </summary>
		public static bool UsePrinterForDefaultPageSettings
		{
			get { return s_UsePrinterForDefaultPageSettings; }
			set { s_UsePrinterForDefaultPageSettings = value; }
		}

		[Xml.Serialization.XmlElement("DocumentFonts")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.Content)]
		[Browsable(false)]
		public DocumentFontCollection DocumentFonts
		{
			get { return _documentFonts; }
		}

		[Browsable(false)]
		public SystemTagCollection SystemTags
		{
			get { return _systemTags; }
		}

		[Xml.Serialization.XmlElement("UsageInfo")]
		[Browsable(false)]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		public UsageInfo UsageInfo
		{
			get { return _usageInfo; }
		}

		[Browsable(false)]
		public bool HasGenerateDocumentHandler
		{
			get { return _generateDocument != null; }
		}

		[Browsable(false)]
		public ExportProviders ExportProviders
		{
			get { return ExportProviders.RegisteredProviders; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Xml.Serialization.XmlIgnore]
		[Browsable(false)]
		public PageLayout CurrentPageLayout
		{
			get
			{
				// Available only while generating.
				if (IsGenerating)
					return _currentPageLayout;
				return null;
			}
		}

		[Browsable(false)]
		public RenderInputButton AcceptButton
		{
			get
			{
				// Returns the first accept button found in page order.
				foreach (C1Page page in _pages)
				{
					RenderInputButton button = page.AcceptButton;
					if (button != null)
						return button;
				}
				return null;
			}
		}

		[Browsable(false)]
		public RenderGraphics CurrentBlockRenderGraphics
		{
			get { return _body.CurrentBlockRenderGraphics; }
		}

		[Browsable(false)]
		public Graphics CurrentBlockGraphics
		{
			get { return _body.CurrentBlockGraphics; }
		}

		[Browsable(false)]
		public RenderGraphics CurrentDirectRenderGraphics
		{
			get { return _body.CurrentDirectRenderGraphics; }
		}

		[Browsable(false)]
		public Graphics CurrentDirectGraphics
		{
			get { return _body.CurrentDirectGraphics; }
		}

		[Browsable(false)]
		public bool IsGenerating
		{
			get { return _busyState == BusyStateEnum.Generating; }
		}

		[Browsable(false)]
		public bool IsStartEndDocMode
		{
			get { return _creationMode == DocumentCreationMode.StartEndDoc; }
		}

		[Browsable(false)]
		public bool Reflowable
		{
			get { return GetFlag(c_flgReflowable); }
		}

		[Browsable(false)]
		public WarningCollection Warnings
		{
			get { return _warnings; }
		}

		[Browsable(false)]
		[Obsolete("Use Warnings instead")]
		public GenerateErrorEnum ErrorCode
		{
			get
			{
				if (_warnings.Count > 0)
					return _warnings[0].Code;
				return GenerateErrorEnum.None;
			}
		}

		[Obsolete("Use Warnings instead")]
		[Browsable(false)]
		public string ErrorDesc
		{
			get
			{
				if (_warnings.Count > 0)
					return _warnings[0].Description;
				return string.Empty;
			}
		}

		[Browsable(false)]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		public C1PageCollection Pages
		{
			get { return _pages; }
		}

		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[Browsable(false)]
		public C1DataSchema DataSchema
		{
			get { return _dataSchema; }
		}

		[Xml.Serialization.XmlIgnore]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Cancel
		{
			get { return _cancel; }
			set
			{
				// Only true is acted on, and only during generation; false is ignored. Generate
				// resets the flag itself.
				if (value)
				{
					if (_busyState != BusyStateEnum.Generating)
						throw new Exception(Strings.C1PrintDocument.Errors.DocumentNotInGeneratingState);
					_cancel = value;
				}
			}
		}

		[Browsable(false)]
		public C1Page CurrentPage
		{
			get
			{
				// While AddPage configures a page, this is the new page. Otherwise it is the page
				// of the body's current flow point, or the first page before any point exists.
				if (!IsGenerating)
					return null;
				if (_currentPage != null)
					return _currentPage;
				if (_body.CurDocPoint == null)
					return _pages[0];
				return _body.CurDocPoint.Page;
			}
		}

		[Browsable(false)]
		public PageAreaBase CurrentPageArea
		{
			get
			{
				if (!IsGenerating)
					return null;
				if (_body.CurDocPoint != null)
					return _body.CurDocPoint.Column;
				return null;
			}
		}

		[Browsable(false)]
		public double AvailableBlockFlowHeight
		{
			get
			{
				// -1 means not generating or no current flow position.
				if (!IsGenerating || _body.CurDocPoint == null)
					return -1;
				return _body.CurDocPoint.AvailHeight;
			}
		}

		[Browsable(false)]
		public double AvailableBlockFlowWidth
		{
			get
			{
				if (!IsGenerating || _body.CurDocPoint == null)
					return -1;
				return _body.CurDocPoint.AvailWidth;
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		public ScriptingOptions ScriptingOptions
		{
			get { return _scriptingOptions; }
		}

		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public CompatibilityOptions CompatibilityOptions
		{
			get { return _compatibilityOptions; }
		}

		[Xml.Serialization.XmlIgnore]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DocumentFileName
		{
			get { return _usageInfo.LastFileName; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string DocumentDirectoryName
		{
			get
			{
				// Empty when no file is known or the path cannot be parsed.
				if (DocumentFileName.Length <= 0)
					return string.Empty;
				try
				{
					return Path.GetDirectoryName(DocumentFileName);
				}
				catch
				{
					return string.Empty;
				}
			}
		}

		[C1.FenleVel.Localization.C1Description(typeof(Strings), "C1PrintDocument.DocumentStartingScript", "Gets or sets the script that is executed when the current document starts generating.")]
		[C1.FenleVel.Localization.C1Category(typeof(Strings), "C1PrintDocument.Script")]
		[Xml.Serialization.XmlAttribute("DocumentStartingScript")]
		public string DocumentStartingScript
		{
			get
			{
				// Null is stored for no script but is read as an empty string.
				if (_documentStartingScript != null)
					return _documentStartingScript;
				return string.Empty;
			}
			set { _documentStartingScript = value; }
		}

		[C1.FenleVel.Localization.C1Category(typeof(Strings), "C1PrintDocument.Script")]
		[Xml.Serialization.XmlAttribute("DocumentEndedScript")]
		[C1.FenleVel.Localization.C1Description(typeof(Strings), "C1PrintDocument.DocumentEndedScript", "Gets or sets the script that is executed when the current document has finished generating.")]
		public string DocumentEndedScript
		{
			get
			{
				if (_documentEndedScript != null)
					return _documentEndedScript;
				return string.Empty;
			}
			set { _documentEndedScript = value; }
		}

		[Xml.Serialization.XmlAttribute("PageConfigureScript")]
		[C1.FenleVel.Localization.C1Category(typeof(Strings), "C1PrintDocument.Script")]
		[C1.FenleVel.Localization.C1Description(typeof(Strings), "C1PrintDocument.PageConfigureScript", "Gets or sets the script that is executed when a new page is added to the document.")]
		public string PageConfigureScript
		{
			get
			{
				if (_pageConfigureScript != null)
					return _pageConfigureScript;
				return string.Empty;
			}
			set { _pageConfigureScript = value; }
		}

		[Xml.Serialization.XmlAttribute("ErrorScript")]
		[C1.FenleVel.Localization.C1Category(typeof(Strings), "C1PrintDocument.Script")]
		[C1.FenleVel.Localization.C1Description(typeof(Strings), "C1PrintDocument.ErrorScript", "Gets or sets the script that is executed when an error occurs in a script attached to the document.")]
		public string ErrorScript
		{
			get
			{
				if (_errorScript != null)
					return _errorScript;
				return string.Empty;
			}
			set { _errorScript = value; }
		}
		#endregion public properties

		#region static readonly properties
		/// <summary>
		/// Returns document format version of current version. Can be used to
		/// determine whether c1d file can be imported by current version.  
		/// </summary>
		public static string DocumentFormatVersion
		{
			get { return s_FormatVersion.FormatVersion.ToString(); }
		}
		
		/// <summary>
		/// Gets instance of C1.FenleVel.Serialization.C1FormatVersion which identifies
		/// assembly version and document format version of the program that saved current C1.FenleVel.C1PrintDocument file. 
		/// </summary>
		public static C1.FenleVel.Serialization.C1FormatVersion FormatVersion
		{
			get { return s_FormatVersion; }
		}

		/// <summary>
		/// Gets dpi of the device, which is used to perform text and other measurements.
		/// </summary>
		public static float MeasurementDpi { get { return s_MeasurementDpi; } }

		/// <summary>
		/// Version of the assembly that defines this class; the static constructor compares it with
		/// c_AssemblyVersion.
		/// </summary>
		public static string AssemblyVersion
		{
			get { return typeof(C1PrintDocument).Assembly.GetName().Version.ToString(); }
		}
		#endregion static readonly properties
		
		#region static properties
		/// <summary>
		/// Gets or sets printer which is used as measurement device. If empty string is used than printer will be removed and default screen device will be used.
		/// </summary>
		public static string MeasurementPrinterName
		{
			get
			{
				// Initializes the device when needed; returns an empty string when no printer is
				// in use.
				if (s_MeasurementGraphics == null)
					InitMeasurementDevice();
				if (s_MeasurementPrinterName != null)
					return s_MeasurementPrinterName;
				return string.Empty;
			}
			set
			{
				s_MeasurementFirst = false;
				if (value == s_MeasurementPrinterName)
					return;
				s_MeasurementPrinterName = value;
				// A new name takes effect at once when no device is active or a printer is the
				// device. Otherwise it applies on the next device initialization.
				if (s_MeasurementDevice == MeasurementDeviceEnum.None || s_MeasurementDevice == MeasurementDeviceEnum.Printer)
					InitMeasurementDevice();
			}
		}
		
		/// <summary>
		/// Gets or sets measurement device, which is used by program to perform text and other measurements.
		/// </summary>
		public static MeasurementDeviceEnum MeasurementDevice
		{
			get 
			{
				if (s_MeasurementGraphics == null)
					InitMeasurementDevice();
				return s_MeasurementDevice;
			}
			set 
			{
				// Setting a device counts as a choice, so the automatic first selection no longer
				// happens.
				s_MeasurementFirst = false;
				if (value == s_MeasurementDevice)
					return;
				s_MeasurementDevice = value;
				InitMeasurementDevice();
			}
		}

		/// <summary>
		/// Gets and account Graphics instance for document generation.
		/// </summary>
		public static Graphics MeasurementGraphics
		{
			get 
			{
				// Initializes the device on first access.
				if (s_MeasurementGraphics == null)
					InitMeasurementDevice();
				return s_MeasurementGraphics;
			}
		}
		#endregion static properties

		#region public serialization events
		/// <summary>
		/// Occurs when default unit changed.
		/// </summary>
		public event EventHandler DefaultUnitChanged
		{
			// Events use explicit accessors over private delegate fields, which the On methods
			// invoke.
			add { _defaultUnitChanged += value; }
			remove { _defaultUnitChanged -= value; }
		}
		
		/// <summary>
		/// Occurs when resolved unit changed.
		/// </summary>
		public event EventHandler ResolvedUnitChanged
		{
			add { _resolvedUnitChanged += value; }
			remove { _resolvedUnitChanged -= value; }
		}

		/// <summary>
		/// Occurs when long time opeartion started/ended/progressed e.g. when generation, storing or loading document.
		/// </summary>
		public event LongOperationEventHandler LongOperation
		{
			add { _longOperation += value; }
			remove { _longOperation -= value; }
		}

		/// <summary>
		/// Occurs when document BusyState changed.
		/// </summary>
		public event EventHandler BusyStateChanged
		{
			add { _busyStateChanged += value; }
			remove { _busyStateChanged -= value; }
		}

		public event EventHandler DocumentStarting
		{
			add { _documentStarting += value; }
			remove { _documentStarting -= value; }
		}

		public event EventHandler DocumentEnded
		{
			add { _documentEnded += value; }
			remove { _documentEnded -= value; }
		}

		public event PageConfigureEventHandler PageConfigure
		{
			add { _pageConfigure += value; }
			remove { _pageConfigure -= value; }
		}

		public event PageEventHandler PageAdded
		{
			add { _pageAdded += value; }
			remove { _pageAdded -= value; }
		}

		public event PageEventHandler PageUpdated
		{
			add { _pageUpdated += value; }
			remove { _pageUpdated -= value; }
		}

		public event PageEventHandler PageChanged
		{
			add { _pageChanged += value; }
			remove { _pageChanged -= value; }
		}

		public event PageEventHandler PageDeleted
		{
			add { _pageDeleted += value; }
			remove { _pageDeleted -= value; }
		}

		public event EventHandler PagesClear
		{
			add { _pagesClear += value; }
			remove { _pagesClear -= value; }
		}

		public event EventHandler BeforePagesClear
		{
			add { _beforePagesClear += value; }
			remove { _beforePagesClear -= value; }
		}

		public event EventHandler GenerateDocument
		{
			add { _generateDocument += value; }
			remove { _generateDocument -= value; }
		}

		public event InputValueChangedEventHandler InputValueChanged
		{
			add { _inputValueChanged += value; }
			remove { _inputValueChanged -= value; }
		}

		public event EventHandler FormsStyleChanged
		{
			add { _formsStyleChanged += value; }
			remove { _formsStyleChanged -= value; }
		}
		#endregion public serialization events

		#region implementations

		 #region IStyleOwner
		/// <summary>
		/// As the root of the style tree, the document supplies no properties and has no ambient
		/// parent.
		/// </summary>
		object IStyleOwner.GetProp(int propKey, IScriptContext context)
		{
			return null;
		}
		
		object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context)
		{
			return null;
		}
		
		object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context)
		{
			return null;
		}		
		
		IStyleOwner IStyleOwner.AmbientParent
		{
			[Reflection.Obfuscation(Exclude = true)]
			get { return null; }
		}
		
		Style IStyleOwner.Style
		{
			[Reflection.Obfuscation(Exclude = true)]
			get { return _style; }
		}
		#endregion IStyleOwner

		#region ICollectionOwner
		void ICollectionOwner.OnClear(object sender)
		{
			// Only changes to the page collection become events; other collections owned by the
			// document are ignored.
			if (sender == _pages)
				OnBeforePagesClear();
		}
		
		void ICollectionOwner.OnClearComplete(object sender)
		{
			if (sender == _pages)
				OnPagesClear();
		}
		
		void ICollectionOwner.OnInsert(object sender, int index, object item)
		{
		}
		
		void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
		{
		}
		
		void ICollectionOwner.OnRemove(object sender, int index, object item)
		{
		}
		
		void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
		{
			if (sender == _pages)
				OnPageDeleted((C1Page)item);
		}
		
		void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
		{
		}
		
		void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
		{
		}
		#endregion ICollectionOwner

		#region IC1FormatVersionProvider
		C1.FenleVel.Serialization.C1FormatVersion C1.FenleVel.Serialization.IC1FormatVersionProvider.GetFormatVersion()
		{
			return FormatVersion;
		}
		#endregion IC1FormatVersionProvider

		#region IDocumentLocation
		C1Page IDocumentLocation.Page
		{
			get
			{
				// As a location, the document is its first page and that page's bounds; Location
				// throws when there is no resolved page.
				if (_pages.Count > 0)
					return _pages[0];
				return null;
			}
		}

		RectangleD IDocumentLocation.Location
		{
			get
			{
				if (_pages.Count <= 0 || _pages[0].ResolvedPage == null)
					throw new Exception(Strings.C1PrintDocument.Errors.DocumentHasNoPages);
				return _pages[0].ResolvedPage.Bounds;
			}
		}

		string IDocumentLocation.Description
		{
			get { return "Document"; }
		}

		UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get { return ResolvedUnit; }
		}

		float IDocumentLocation.LocationDpi
		{
			get { return CreationDpi; }
		}
		#endregion IDocumentLocation

		#endregion implementations

		/// <summary>
		/// Gets a System.Windows.Documents.FixedDocumentSequence with the content of the C1PrintDocument.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public System.Windows.Documents.FixedDocumentSequence FixedDocumentSequence
		{
			get
			{
				// Produces an XPS fixed document. When FontHandling differs from what XPS export
				// needs, it is switched and the generated pages are cleared, so Generate runs
				// again with that handling. The original handling is restored afterwards, but the
				// pages generated here remain.
				FontHandling initialFontHandling = FontHandling;
				if (FontHandling != XpsExportProvider.RequiredFontHandling)
				{
					FontHandling = XpsExportProvider.RequiredFontHandling;
					ClearGeneratedInfo(false, false);
				}
				try
				{
					if (Pages.Count == 0)
					{
						Generate();
					}
					C1.FenleVel.Export.Xps.XpsC1Doc doc = new C1.FenleVel.Export.Xps.XpsC1Doc(this);
					// Progress of building the XPS document goes to the same LongOperation
					// handlers.
					if (_longOperation != null)
					{
						doc.LongOperationEventHandler = _longOperation;
						doc.LongOperationEventSender = this;
					}
					doc.Commit();
					return doc.XpsDocument.GetFixedDocumentSequence();
				}
				finally
				{
					if (FontHandling != initialFontHandling)
					{
						FontHandling = initialFontHandling;
					}
				}
			}
		}

		/// <summary>
		/// Returns the info string given to the second constructor, or none when the default
		/// constructor was used.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetRuntimeSupportInfo()
		{
			return _runTimeSupportInfo;
		}
		private string _runTimeSupportInfo = "none";
		private int _maxPages = -1;

		private static string NagTitle
		{
			// Product title from the assembly attributes; its hash code marks the notice overlay.
			get { return ((AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product; }
		}

		/// <summary>
		/// The paragraph of the nag that <see cref="AddNagOverlay"/> put on the pages as the page
		/// layout's overlay, or null where the document carries none. The flowing exports, which
		/// leave overlays out, write it at the top of the flow.
		/// </summary>
		internal RenderParagraph NagParagraph
		{
			get
			{
				RenderObject ra = this.PageLayout.Overlay;
				if (!_addNagWatermark || ra == null || (ra.UserData as string) != NagTitle.GetHashCode().ToString())
					return null;
				return ra.Children[ra.Children.Count - 1] as RenderParagraph;
			}
		}

		private void AddNagOverlay()
		{
			// Puts the notice into the default layout's overlay. The overlay carries the title's
			// hash in UserData, so repeated generations find it and add nothing. A user overlay is
			// kept as the first child of the new area, and the notice paragraph is added last,
			// where NagParagraph looks for it.
			if (!_addNagWatermark) return;
			string title = NagTitle;
			string h = title.GetHashCode().ToString();
			RenderArea ra = null;
			if (this.PageLayout.Overlay != null)
			{
				string title2 = this.PageLayout.Overlay.UserData as string;
				if (title2 == h) return;
				ra = new RenderArea();
				RenderObject ois = this.PageLayout.Overlay;
				this.PageLayout.Overlay = null;
				ra.Children.Add(ois);
			}
			else
			{
				ra = new RenderArea();
			}
			ra.UserData = h;
			this.PageLayout.Overlay = ra;
			RenderParagraph rp = new RenderParagraph();
			rp.X = new Unit(0, UnitTypeEnum.Default);
			rp.Y = new Unit(0, UnitTypeEnum.Default);
			rp.Width = new Unit("100%parent");
			rp.Height = new Unit("100%parent");

			Unit u = this.PageLayout.PageSettings.Width;
			double w = u.ConvertUnit(UnitTypeEnum.Mm);
			double hh = this.PageLayout.PageSettings.Height.ConvertUnit(UnitTypeEnum.Mm);
			// Tilts the text along the page diagonal. The angle is asin(height / diagonal) in
			// degrees, so a 210 by 297 mm page gives asin(297 / 363.7), about 54.7 degrees.
			double a = System.Math.Asin(hh / System.Math.Sqrt(hh * hh + w * w)) * 180.0 / System.Math.PI;
			rp.Style.TextAngle = (float)a;
			rp.Style.FontName = "Arial";
			rp.Style.TextAlignHorz = AlignHorzEnum.Center;
			rp.Style.TextAlignVert = AlignVertEnum.Center;
			ParagraphText pt = new ParagraphText(title);
			pt.Style.FontSize = 36f;
			pt.Style.FontBold = true;
			pt.Style.TextColor = System.Windows.Media.Color.FromArgb(105, 102, 204, 204);
			rp.Content.Add(pt);
			ParagraphText pt2 = new ParagraphText("\r\n(this will not show if a fully licensed version of " + title + " is used)");
			pt2.Style.FontSize = 12f;
			pt2.Style.TextColor = System.Windows.Media.Color.FromArgb(150, 51, 102, 102);
			rp.Content.Add(pt2);
			ra.Children.Add(rp);
		}

		#region IC1SerializableObject implementation
		void C1.FenleVel.Serialization.IC1SerializableObject.SetParent(object parent)
		{
		}

		void C1.FenleVel.Serialization.IC1SerializableObject.AfterDeserialization()
		{
			// Rebuilds the creation graphics for the DPI stored in the file. When none was stored
			// or no device has that DPI, it falls back to the measurement device. Then it creates
			// the script engine for the loaded scripting language.
			Graphics graphics;
			IntPtr dc;
			CreateGraphicsForDpi(_deserializedCreationDpi, out graphics, out dc);
			if (graphics == null)
				CloneMeasurementGraphics(out graphics, out dc);
			SetCreationGraphics(graphics, dc, true);
			this.CreateScriptEngine();
		}

		#region IScriptContext implementation
		/// <summary>
		/// The document acts as the document-level script context: it has no data binding or
		/// hyperlink, and Page is the current page.
		/// </summary>
		C1PrintDocument IScriptContext.Document
		{
			[Reflection.Obfuscation(Exclude = true)]
			get { return this; }
		}
		bool IScriptContext.SubstituteDependedValues
		{
			[Reflection.Obfuscation(Exclude = true)]
			get { return false; }
		}
		C1Page IScriptContext.Page
		{
			[Reflection.Obfuscation(Exclude = true)]
			get { return this.CurrentPage; }
		}
		C1DataBinding IScriptContext.GetActiveDataBinding()
		{
			return null;
		}
		C1Hyperlink IScriptContext.Hyperlink { get { return null; } }
		#endregion IScriptContext
		#endregion
		#region internal structures
		/// <summary>
		/// Pairs a type with its serialization alias.
		/// </summary>
		private struct Alias
		{
			public Type Type;
			public string Name;
			public Alias(Type type, string name)
			{
				Type = type;
				Name = name;
			}
		}

		/// <summary>
		/// Collects fonts grouped by name, for listing and matching the fonts a document uses.
		/// </summary>
		internal class UniqueFonts
		{
			private Hashtable _fonts = new Hashtable();

			public UniqueFonts()
			{
			}

			public Font FindFont(string fontName, float fontSize, bool bold, bool italic)
			{
				return FindFont(fontName, fontSize, bold, italic, false, false);
			}

			public Font FindFont(string fontName, float fontSize, bool bold, bool italic, bool underline, bool strikeout)
			{
				// Picks the closest size among fonts of the same name with equal bold and italic.
				// A differing underline or strikeout adds 0.3 to the size difference, and only
				// totals under 0.6 qualify. For 10 pt, a plain 10.5 pt font scores 0.5 and an
				// underlined 10 pt font scores 0.3, so the underlined one wins. Returns null when
				// nothing qualifies.
				if (!_fonts.Contains(fontName))
					return null;
				ArrayList fonts = (ArrayList)_fonts[fontName];
				float bestDistance = float.MaxValue;
				Font bestFont = null;
				foreach (Font font in fonts)
				{
					float distance = Math.Abs(font.Size - fontSize);
					if (bold == font.Bold && italic == font.Italic)
					{
						if (underline != font.Underline || strikeout != font.Strikeout)
							distance += 0.3f;
						if (bestDistance > distance && distance < 0.6f)
						{
							bestFont = font;
							bestDistance = distance;
						}
					}
				}
				return bestFont;
			}

			public void AddFont(Font font)
			{
				// Adds a font once to its name's list. Any exception, including the one from a
				// null font, is swallowed, so callers may pass null.
				try
				{
					if (_fonts.Contains(font.Name))
					{
						ArrayList fonts = (ArrayList)_fonts[font.Name];
						if (!fonts.Contains(font))
							fonts.Add(font);
					}
					else
					{
						ArrayList fonts = new ArrayList();
						fonts.Add(font);
						_fonts.Add(font.Name, fonts);
					}
				}
				catch
				{
				}
			}

			public void AddStyle(Style style)
			{
				// Only fonts set on the style itself count, not defaults; child styles are walked
				// recursively.
				Font font = style.GetPropValueNoDef(Style.c_propFont, null) as Font;
				if (font != null)
					AddFont(font);
				if (style.HasChildren)
				{
					foreach (Style child in style.Children)
						AddStyle(child);
				}
			}

			public void AddRenderObject(RenderObject ro)
			{
				ro.GetFonts(this);
			}

			public void AddRenderObjectCollection(RenderObjectCollection roc)
			{
				foreach (RenderObject ro in roc)
					AddRenderObject(ro);
			}

			public void AddPageLayout(PageLayout pageLayout)
			{
				if (pageLayout.PageHeader != null)
					AddRenderObject(pageLayout.PageHeader);
				if (pageLayout.Overlay != null)
					AddRenderObject(pageLayout.Overlay);
				if (pageLayout.PageFooter != null)
					AddRenderObject(pageLayout.PageFooter);
				if (pageLayout.Watermark != null)
					AddRenderObject(pageLayout.Watermark);
			}

			public Font[] GetFonts()
			{
				// The order follows the hash table and is not defined.
				ArrayList result = new ArrayList();
				foreach (ArrayList fonts in _fonts.Values)
					result.AddRange(fonts);
				return (Font[])result.ToArray(typeof(Font));
			}
		}

		/// <summary>
		/// One run of text and the font that draws it, as returned by FindFonts.
		/// </summary>
		internal struct FontGlyphRange
		{
			public int Length;
			public string FontFileName;
			public string FontFamilyName;

			public FontGlyphRange(int length, string fontFileName, string fontFamilyName)
			{
				Length = length;
				FontFileName = fontFileName;
				FontFamilyName = fontFamilyName;
			}

			/// <summary>
			/// Uses the same name as both file and family.
			/// </summary>
			public FontGlyphRange(int length, string fontName)
				: this(length, fontName, fontName)
			{
			}
		}

		/// <summary>
		/// Fragment total last estimated for an object that is still being split, as used by
		/// OnPutFragment.
		/// </summary>
		private class ProgressObjectInfo
		{
			public RenderObject RenderObject;
			public int LastFragmentCount;

			public ProgressObjectInfo(RenderObject renderObject, int lastFragmentCount)
			{
				this.RenderObject = renderObject;
				LastFragmentCount = lastFragmentCount;
			}
		}

		private class ProgressObjectInfoCollection : CollectionBase
		{
			public ProgressObjectInfoCollection()
			{
			}

			public int Add(ProgressObjectInfo poi)
			{
				return InnerList.Add(poi);
			}

			public int IndexByRenderObject(RenderObject ro)
			{
				// Linear search by reference; returns -1 when absent.
				for (int i = 0; i < Count; i++)
				{
					if (this[i].RenderObject == ro)
						return i;
				}
				return -1;
			}

			public ProgressObjectInfo this[int index]
			{
				get { return (ProgressObjectInfo)InnerList[index]; }
			}
		}

		/// <summary>
		/// Design-time editor that offers form classes derived from TagsInputFormBase for
		/// TagsInputDialogClassName.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class TagsInputClassNameDropDownEditor : C1.FenleVel.Design.DropDownFormClassNameEditor
		{
			public TagsInputClassNameDropDownEditor()
			{
			}

			protected override string GetBaseFormClassNameEx(ITypeDescriptorContext context, IServiceProvider provider, object instance)
			{
				return typeof(Forms.TagsInputFormBase).FullName;
			}
		}
		#endregion
	}
}
