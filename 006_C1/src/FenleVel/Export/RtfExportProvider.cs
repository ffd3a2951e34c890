/*
 * Describes RTF export and, through a subclass, DOCX export, both carried out by RtfExporter. The
 * RTF provider accepts every output range, can write to a stream, shows an options form and lists
 * the document info fields it supports. The DOCX provider inherits all of that. It differs only in
 * accepting C1PrintDocument sources alone, in its ordinal, name, extension and options form, and
 * in setting OpenXmlDocument on the exporter.
 */
using System;

namespace C1.FenleVel.Export
{

    public class RtfExportProvider : ComplexExportProvider
    {
        public override Exporter NewExporter()
        {
            return new RtfExporter();
        }

        /// <summary>
        /// Returns true whatever range value is passed, so this provider refuses no range.
        /// </summary>
        public override bool CanExportRange(OutputRangeTypeEnum range)
        { return true; }

        public override int PreferredOrdinal
        {
            get
            {
                return 30;
            }
        }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.RtfFormatName; }
        }

        public override string DefaultExtension
        {
            get
            {
                return "rtf";
            }
        }

        public override DocumentInfoFields SupportedDocumentInfoFields
        {
            get
            {
                // Eleven info fields combined as bit flags; DocxExportProvider inherits the same
                // set unchanged.
                return DocumentInfoFields.Title | DocumentInfoFields.Author | DocumentInfoFields.Operator | DocumentInfoFields.Manager |
                    DocumentInfoFields.Company | DocumentInfoFields.Subject | DocumentInfoFields.Comment | DocumentInfoFields.CreationTime |
                    DocumentInfoFields.RevisionTime | DocumentInfoFields.Creator | DocumentInfoFields.Keywords;
            }
        }
        public override bool CanExportToStream { get { return true; } }

        public override bool CanShowOptions { get { return true; } }

        public override Type DefaultOptionsFormClass { get { return typeof(RtfOptionsForm); } }
        protected internal override bool ShouldEnsureGeneratedDocument { get { return false; } }
    }

    public class DocxExportProvider : RtfExportProvider
    {

        /// <summary>
        /// Accepts an object only when Utils recognises it as a C1PrintDocument and refuses every
        /// other kind; CanExportType applies the same test to a type.
        /// </summary>
        public override bool CanExportObject(object obj)
        {
            if (Utils.IsC1PrintDocument(obj)) return true;
            return false;
        }

        public override bool CanExportType(Type documentType)
        {
            return Utils.IsC1PrintDocumentType(documentType);
        }

        public override Exporter NewExporter()
        {
            // Uses the same exporter class as the RTF provider and differs only by setting
            // OpenXmlDocument to true on the RtfExporter it returns.
            return new RtfExporter(){ OpenXmlDocument = true};
        }

        public override int PreferredOrdinal
        {
            get
            {
                return 31;
            }
        }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.DocxFormatName; }
        }

        public override string DefaultExtension
        {
            get
            {
                return "docx";
            }
        }

        public override Type DefaultOptionsFormClass
        {
            get { return typeof(DocxOptionsForm); }
        }

    }
}
