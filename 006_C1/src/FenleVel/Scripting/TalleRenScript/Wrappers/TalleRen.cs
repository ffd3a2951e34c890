/*
 * Wraps a print document, or a render report nested in one, as a scriptable report object. It
 * builds its sections, groups and fields by walking the render object tree. FromDocument and
 * FromRenderReport are the entry points: each creates a wrapper, parses sections and areas into
 * Section, Group and Field wrappers, and sorts sections and fields with the nested comparers. A
 * field that carries a subreport gets a child wrapper whose parent is the current one, so the
 * wrappers form a tree that follows the tree of reports. Most properties forward to whichever
 * backing object is set, keeping document-level values as document tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using C1.FenleVel.Scripting;
using C1.FenleVel.Scripting.TalleRenScript.Wrappers;
using C1.FenleVel.Import;
using C1.FenleVel.DataBinding;
using C1.Util.Win;

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class TalleRen
    {
        /// <summary>
        /// Exactly one of _renderReport and _document is set, depending on the constructor used;
        /// every property that tests _document == null branches on which backing object this
        /// wrapper has.
        /// </summary>
        RenderReport _renderReport;
        /// <summary>
        /// Null for a wrapper built from a document; for a subreport it holds the enclosing
        /// wrapper.
        /// </summary>
        TalleRen _parentReport;
        C1PrintDocument _document;
        ReportInfo _reportInfo;
        FontHolder _font;
        /// <summary>
        /// Sorted with FieldsComparer once parsing is done, and exposed through FieldList.
        /// </summary>
        List<Field> _fieldList;

        FieldCollection _fields;
        SectionCollection _sections;
        GroupCollection _groups;
        Layout _layout;
        DataSource _dataSource;
        /// <summary>
        /// Printer information context owned by this wrapper while the document's creation graphics
        /// is drawn from it; ReleasePrinterIC frees it.
        /// </summary>
        IntPtr _printerIC;

        /// <summary>
        /// Shared setup for both other constructors; the collections and helpers receive this
        /// wrapper before any parsing runs.
        /// </summary>
        TalleRen()
        {
            _reportInfo = new ReportInfo(this);
            _fieldList = new List<Field>();
            _fields = new FieldCollection(this);
            _sections = new SectionCollection();
            _groups = new GroupCollection();
            _layout = new Layout(this);
            _dataSource = new DataSource(this);
        }

        TalleRen(RenderReport renderReport, TalleRen parentReport)
            : this()
        {
            _renderReport = renderReport;
            _parentReport = parentReport;
            // The font wraps the style of the backing object: the report here, the document in the
            // other constructor.
            _font = new FontHolder(renderReport.Style, null);
        }

        TalleRen(C1PrintDocument document) 
            : this()
        {
            _document = document;         
            _font = new FontHolder(document.Style, null);
        }
        
        void ParseRenderField(RenderField renderField, Section section)
        {
            // A field with a subreport parses it at once into a child wrapper whose parent is this
            // one, so parsing recurses through nested reports.
            TalleRen subReport = null;
            if (renderField.SubReport != null)
                subReport = FromRenderReport(renderField.SubReport, this);
            Field field = new Field(renderField, section, subReport);
            _fields.Add(field);
        }

        void ParseRenderSection(RenderSection renderSection)
        {
            Section section = new Section(renderSection, this);

            _sections.Add(section);

            // A section with no children still gets a Section wrapper, only without fields.
            if (!renderSection.HasChildren)
                return;

            // Every child is cast to RenderField, so a section's children are expected to be
            // fields only.
            for (int i = 0; i < renderSection.Children.Count; i++)
                ParseRenderField((RenderField)renderSection.Children[i], section);
        }

        void ParseRenderArea(RenderArea renderArea)
        {
            // Each area becomes a Group that is added before its nested areas are visited, so
            // groups are listed depth-first, outer before inner.
            Group group = new Group(renderArea, this);
            _groups.Add(group);
        
            foreach (RenderObject robj in renderArea.Children)
            {
                RenderSection renderSection = robj as RenderSection;
                if (renderSection != null)
                {
                    // Only the detail section and the four levels of group headers and footers are
                    // taken here; any other section type inside an area is skipped.
                    switch (renderSection.Type)
                    {
                        case SectionTypeEnum.Detail:
                        case SectionTypeEnum.GroupHeader1:
                        case SectionTypeEnum.GroupFooter1:
                        case SectionTypeEnum.GroupHeader2:
                        case SectionTypeEnum.GroupFooter2:
                        case SectionTypeEnum.GroupHeader3:
                        case SectionTypeEnum.GroupFooter3:
                        case SectionTypeEnum.GroupHeader4:
                        case SectionTypeEnum.GroupFooter4:
                            ParseRenderSection(renderSection);
                            break;
                    }
                }
                else
                    ParseRenderArea((RenderArea) robj);
            }
        }

        void ParseRenderReport(RenderReport renderReport)
        {
            // Report-level pass: detail, header and footer sections are parsed and other section
            // types are skipped. Any child that is not a section is treated as an area and parsed
            // recursively.
            foreach (RenderObject ro in renderReport.Children)
            {
                RenderSection renderSection = ro as RenderSection;
                if (renderSection != null)
                {
                    switch (renderSection.Type)
                    {
                        case SectionTypeEnum.Detail:
                        case SectionTypeEnum.Header:
                        case SectionTypeEnum.Footer:
                            ParseRenderSection(renderSection);
                            break;
                    }
                }
                else
                    ParseRenderArea((RenderArea)ro);
            }

            // Sorting runs only after every section and field, including those from nested areas,
            // has been collected, so the final order does not depend on tree order.
            _sections.Sort(SectionsComparer.Instance);
            _fieldList.Sort(FieldsComparer.Instance);

            // Need to link render report wrapper with itself
            renderReport.Wrapper = this;
        }

        /// <summary>
        /// Unlike ParseRenderReport, this also takes page header sections from the body and the
        /// default page layout's footer, and it links no wrapper back onto a render object.
        /// </summary>
        internal static TalleRen FromDocument(C1PrintDocument document)
        {
            TalleRen talleRen = new TalleRen(document);

            foreach (RenderObject ro in document.Body.Children)
            {
                RenderSection renderSection = ro as RenderSection;
                if (renderSection != null)
                {
                    switch (renderSection.Type)
                    {
                        case SectionTypeEnum.Detail:
                        case SectionTypeEnum.Header:
                        case SectionTypeEnum.Footer:
                        case SectionTypeEnum.PageHeader:
                            talleRen.ParseRenderSection(renderSection);
                            break;
                    }
                }
                else
                    talleRen.ParseRenderArea((RenderArea)ro);
            }

            // The page footer is not a body child, so it is parsed separately. It is added before
            // sorting so that it takes its place by section type.
            if (document.PageLayouts.Default.PageFooter != null)
                talleRen.ParseRenderSection((RenderSection)document.PageLayouts.Default.PageFooter);

            talleRen._sections.Sort(SectionsComparer.Instance);
            talleRen._fieldList.Sort(FieldsComparer.Instance);

            return talleRen;
        }

        internal static TalleRen FromRenderReport(RenderReport renderReport, TalleRen parentReport)
        {
            TalleRen talleRen = new TalleRen(renderReport, parentReport);
            talleRen.ParseRenderReport(renderReport);
            return talleRen;
        }

        internal RenderReport RenderReport { get { return _renderReport; } }
        /// <summary>
        /// A subreport wrapper has no document of its own and reaches it through its render report,
        /// so the document-wide settings below act on the shared document.
        /// </summary>
        internal C1PrintDocument Document
        {
            get
            {
                return _document != null ? _document : _renderReport.Document;
            }
        }

        internal List<Field> FieldList { get { return _fieldList; } }

        public string ReportName 
        { 
            get 
            { 
                // For a document, the name lives in the ImportedDataName tag and reads as an empty
                // string when the tag is unset.
                return _document == null ? _renderReport.Name : (string)_document.GetTagValue("ImportedDataName", string.Empty); 
            }
            set
            {
                if (_document == null)
                    _renderReport.Name = value;
                else
                    _document.SetTagValue("ImportedDataName", value);
            }
        }

        public ReportInfo ReportInfo { get { return _reportInfo; } }

        public DataSource DataSource { get { return _dataSource; } }

        public Layout Layout { get { return _layout; } }

        public FontHolder Font { get { return _font; } }

        public int MaxPages 
        { 
            get
            {
                // Non-positive document values read as 0. Together with the setter, setting 0
                // stores -1 and reads back 0, while setting 5 stores and reads 5.
                return  Document.MaxPages > 0 ? Document.MaxPages : 0;
            }
            set
            {
                Document.MaxPages = value <= 0 ? -1 : value;
            }
        }

        public bool DoEvents
        {
            get
            {
                return Document.DoEvents;
            }
            set
            {
                Document.DoEvents = value;
            }
        }

        public string OnOpen
        {
            get 
            { 
                // For a report, OnOpen maps to the data processing start script; for a document,
                // it maps to the document start script. OnClose mirrors this with the finish and
                // end scripts.
                return _document == null ? 
                    _renderReport.DataProcessingStartingScript : _document.DocumentStartingScript; 
            }
            set
            {
                if (_document == null)
                    _renderReport.DataProcessingStartingScript = value;
                else
                    _document.DocumentStartingScript = value;
            }
        }

        public string OnClose
        {
            get 
            { 
                return _document == null ? 
                    _renderReport.DataProcessingFinishedScript : _document.DocumentEndedScript; 
            }
            set
            {
                if (_document == null)
                    _renderReport.DataProcessingFinishedScript = value;
                else
                    _document.DocumentEndedScript = value;
            }
        }

        public int Page
        {
            // Page reads and writes the document resolved through the Document property.
            get { return Document.CurrentPage.PageNo; }
            set
            {
                // With no current page the setter does nothing. Otherwise it sets page numbering,
                // starting at the current page's index, to the given number.
                C1Page currPage = Document.CurrentPage;
                if (currPage != null)
                    Document.ChangePageNumbering(currPage.Index, new PageNumberingChange(PageNumberingChangeModeEnum.Set, value));
            }
        }

        public bool Cancel 
        { 
            get 
            {
                return Document.Cancel;
            } 
            set
            {
                Document.Cancel = value;
            }
        }

        public bool IsBusy
        {
            get 
            { 
                // Any busy state other than Ready counts as busy.
                return (Document.BusyState != BusyStateEnum.Ready);
            }            
        }

        public object Tag
        {
            get
            {
                // Document-level values are kept in the ImportedDataTag tag and read as null when
                // it is unset.
                return _document == null ?
                    _renderReport.UserData : _document.GetTagValue("ImportedDataTag", null);
            }
            set
            {
                if (_document == null)
                    _renderReport.UserData = value;
                else
                    _document.SetTagValue("ImportedDataTag", value);
            }
        }

        public TalleRen ParentReport { get { return _parentReport; } }

        public GroupCollection Groups { get { return _groups; } }

        public SectionCollection Sections { get { return _sections; } }

        public FieldCollection Fields { get { return _fields; } }

        public bool UsePrinterResolution
        {
            get 
            {
                // Getter and setter both work on the UsePrinterPaperSize flag of the default page
                // layout's page settings.
                return Document.PageLayouts.Default.PageSettings.UsePrinterPaperSize; 
            }
            set
            {
                Document.PageLayouts.Default.PageSettings.UsePrinterPaperSize = value;

                if (value)
                {
                    // The creation graphics switches to the printer only when a printer is found
                    // and its information context is created; if creating the context fails,
                    // nothing changes.
                    string bestPrinter = PrinterUtil.FindBestPrinter(300);

                    if (bestPrinter != null)
                    {
                        IntPtr printerIC = PrinterUtil.CreatePrinterIC(bestPrinter);
                        if (printerIC != IntPtr.Zero)
                        {
                            Document.CreationGraphics = System.Drawing.Graphics.FromHdc(printerIC);
                            // The information context is kept alive while the Graphics object
                            // created from it is in use; the previous one is deleted.
                            ReleasePrinterIC();
                            _printerIC = printerIC;
                        }
                    }
                    else
                    {
                        // When no printer is found, or when the flag is switched off, layout uses
                        // graphics built from a null window handle and any held printer context is
                        // released.
                        Document.CreationGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                        ReleasePrinterIC();
                    }
                }
                else
                {
                    Document.CreationGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                    ReleasePrinterIC();
                }
            }
        }

        /// <summary>
        /// Zeroing the field after deletion makes a second call do nothing.
        /// </summary>
        private void ReleasePrinterIC()
        {
            if (_printerIC != IntPtr.Zero)
            {
                Win32.DeleteDC(_printerIC);
                _printerIC = IntPtr.Zero;
            }
        }

        public bool ExposeScriptObjects
        {
            get
            {
                // For a document, the flag reads as true when its tag is unset.
                return _document == null ? _renderReport.ExposeScriptObjects :
                    (bool)_document.GetTagValue("ImportedDataExposeScriptObjects", true);
            }
            set
            {
                if (_document == null)
                    _renderReport.ExposeScriptObjects = value;
                else
                    _document.SetTagValue("ImportedDataExposeScriptObjects", value);
            }
        }
        /// <summary>
        /// Orders sections by the numeric value of their type, so section order follows the values
        /// of the enum members.
        /// </summary>
        class SectionsComparer : IComparer<Section>
        {
            public static SectionsComparer Instance = new SectionsComparer();
            int IComparer<Section>.Compare(Section x, Section y)
            {
                return (int)x.Type - (int)y.Type;
            }
        }

        class FieldsComparer : IComparer<Field>
        {
            public static FieldsComparer Instance = new FieldsComparer();
            int IComparer<Field>.Compare(Field x, Field y)
            {
                // Fields in different sections order by section value first; every key below only
                // breaks ties within one section.
                int cmp = (int)x.Section - (int)y.Section;

                if (cmp != 0)
                    return cmp;

                // Vertical ranges overlap inclusively: x with Top 10 and Height 5 collides with y
                // at Top 15, since 15 <= 10 + 5.
                bool areColliding = (x.Top >= y.Top && x.Top <= y.Top + y.Height) || (y.Top >= x.Top && y.Top <= x.Top + x.Height);

                if (areColliding)
                {
                    // For colliding fields in a section that is not itself kept together, a field
                    // with KeepTogether sorts before one without it; otherwise z-order decides.
                    if (!x.ParentSection.KeepTogether && x.KeepTogether != y.KeepTogether)
                    {
                        if (!x.KeepTogether)
                            return 1;
                        else
                            return -1;
                    }

                    cmp = x.ZOrder - y.ZOrder;
                    if (cmp != 0)
                        return cmp;                    
                }

                // Positions compare in hundredths truncated to int: tops of 1.234 and 1.23 give
                // (int)0.4 = 0 and fall through to the next key.
                cmp = (int)(x.Top * 100 - y.Top * 100);
                if (cmp != 0)
                    return cmp;

                cmp = (int)x.Anchor - (int)y.Anchor;
                if (cmp != 0)
                    return cmp;

                // When back colors differ, a transparent field sorts after a non-transparent one;
                // two different non-transparent colors fall through to the left position.
                if (x.BackColor != y.BackColor)
                {
                
                    if (x.BackColor == Utils.TransparentColor)
                        return 1;
                
                    if (y.BackColor == Utils.TransparentColor)
                       return -1;
                }

                cmp = (int)(x.Left * 100 - y.Left * 100);

                return cmp;
            }
        }
    }

    /// <summary>
    /// Exposes a report's data settings. Connection string and record source are kept in document
    /// tags keyed by report name, while filter, record limit and timeout go straight to the detail
    /// section's data set.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DataSource
    {
        private TalleRen _report;

        internal DataSource(TalleRen report)
        {
            _report = report;
        }

        private string ReportName
        {

            get
            {
                // A document-level wrapper reads its name from the ImportedDataName tag, null when
                // unset. String concatenation below treats that null as empty, giving keys such as
                // ImportedDataConnectionString; a report named Sales gives
                // ImportedDataSalesConnectionString.
                if (_report.RenderReport == null)
                    return (string)_report.Document.GetTagValue("ImportedDataName", null);

                return _report.RenderReport.Name;
            }
        }

        private C1.FenleVel.DataBinding.DataSet DataSet
        {
            get
            {
                // Requires a detail section backed by a render section. The binding's data source
                // is cast with as, so any other source type yields null.
                System.Diagnostics.Debug.Assert(_report.Sections.Detail != null && _report.Sections.Detail.RenderSection != null);
                return _report.Sections.Detail.RenderSection.DataBinding.DataSource as C1.FenleVel.DataBinding.DataSet;
            }
        }

        public string ConnectionString
        {
            get { return (string)_report.Document.GetTagValue("ImportedData" + ReportName + "ConnectionString", string.Empty); }
            set
            {
                // Each of the two setters stores its own value, reads the other one back from the
                // tags and passes both to the importer, so the data set is updated with the pair.
                _report.Document.SetTagValue("ImportedData" + ReportName + "ConnectionString", value);
                string recordSource = (string)_report.Document.GetTagValue("ImportedData" + ReportName + "RecordSource", string.Empty);
                TalleRenImporter.SetConnectionStringAndRecordSource(DataSet, value, recordSource);
            }
        }

        public string RecordSource
        {
            get { return (string)_report.Document.GetTagValue("ImportedData" + ReportName + "RecordSource", string.Empty); }
            set
            {
                _report.Document.SetTagValue("ImportedData" + ReportName + "RecordSource", value);
                string connectionStiring = (string)_report.Document.GetTagValue("ImportedData" + ReportName + "ConnectionString", string.Empty);
                TalleRenImporter.SetConnectionStringAndRecordSource(DataSet, connectionStiring, value);
            }
        }

        public string Filter
        {
            // Filter, MaxRecords and CommandTimeOut are not kept in tags; they read and write the
            // data set directly on each access.
            get { return DataSet.RowFilter; }
            set { DataSet.RowFilter = value; }
        }

        public int MaxRecords
        {
            get { return DataSet.MaxRecords; }
            set { DataSet.MaxRecords = value; }
        }

        public int CommandTimeOut
        {
            get
            { 
                return DataSet.Query.Timeout;
            }
            set
            {
                DataSet.Query.Timeout = value;
            }
        }

        public TalleRen ParentReport
        {
            get
            {
                return _report;
            }
        }
    }

    /// <summary>
    /// Refers to one field of a data binding by its index.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DbField
    {
        internal C1DataBinding DataBinding;
        internal int FieldIndex;

        internal DbField(C1DataBinding dataBinding, int fieldIndex)
        {
            DataBinding = dataBinding;
            FieldIndex = fieldIndex;
        }

        public object Value
        {
            get
            {
                // The value is looked up again on every read, so it shows whatever the binding's
                // field holds at that moment.
                return DataBinding.Fields[FieldIndex].Value;
            }
        }
    }
}
