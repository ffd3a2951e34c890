using System;
using System.ComponentModel;
using C1.TalleRen;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Specialized exporter performing export to plain text format (Text, TextSinglePage).
    /// </summary>
    public class TalleRenTextExporter : TalleRenExporter
    {
        /// <summary>
        /// False by default, so FileFormat reports Text until this flag is set.
        /// </summary>
        bool _singlePage;

        /// <summary>
        /// Initializes a new instance of the <see cref="TalleRenTextExporter"/> class.
        /// </summary>
        public TalleRenTextExporter()
            : base(FileFormatEnum.Text)
        {
        }

        /// <summary>
        /// Used determine whether to produce one txt file or multiple
        /// pages in given node.
        /// </summary>
        public override FileFormatEnum FileFormat
        {
            get
            {
                // TextSinglePage is selected only by this flag. MakeFilter then builds a
                // TextFilter with Paged set to false.
                if (SinglePage)
                    return FileFormatEnum.TextSinglePage;
                else
                    return FileFormatEnum.Text;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is "single page" format.
        /// </summary>
        public bool SinglePage
        {
            get { return _singlePage; }
            set { _singlePage = value; }
        }

        /// <summary>
        /// INTERNAL: sets properties from options form by its subclass.
        /// </summary>
        /// <param name="f">Options form.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CopyPropertiesToOptionsForm(
            C1.FenleVel.Export.ExportOptionsFormBase f)
        {
            base.CopyPropertiesToOptionsForm(f);
            ReportTextOptionsForm formSpec = (ReportTextOptionsForm)f;
            // Pushes the current variant into the form so the dialog opens showing it.
            formSpec.FileFormat = FileFormat;
        }


        /// <summary>
        /// INTERNAL: sets properties from options form by its subclass.
        /// </summary>
        /// <param name="f">Options form, containing user options.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CopyPropertiesFromOptionsForm(
            C1.FenleVel.Export.ExportOptionsFormBase f)
        {
            base.CopyPropertiesFromOptionsForm(f);
            ReportTextOptionsForm formSpec = (ReportTextOptionsForm)f;
            // The form's choice is mapped onto the one flag. Only Text and TextSinglePage are
            // accepted.
            switch (formSpec.FileFormat)
            {
                case FileFormatEnum.Text:
                    this.SinglePage = false;
                    break;
                case FileFormatEnum.TextSinglePage:
                    this.SinglePage = true;
                    break;
                default:
                    // Any format other than the two text variants is rejected rather than ignored.
                    throw new InvalidOperationException();
            }
        }
    }
}
